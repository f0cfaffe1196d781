using System;

namespace RenleDex.Forms.Models
{
    public class ChatMessageDTO
    {
        public int ToPId { get; set; }
        public string Msg { get; set; }
        public DateTime Time { get; set; }
        public string ClientGuid { get; set; }
    }
}
