using System;

namespace RenleDex.ChatLib
{
    /// <summary>
    /// A chat message as the chat service delivers it.
    /// </summary>
    public class ChatMessage
    {
        public string Key { get; set; }
        public int FrPId { get; set; }
        public string FrPNameDen { get; set; }
        public int ToPId { get; set; }
        public string Msg { get; set; }
        public DateTime Time { get; set; }
        public string ClientGuid { get; set; }
        public string AppId { get; set; }
    }
}
