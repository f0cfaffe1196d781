using System;

namespace RenleDex.Forms.ViewModels
{
    public class ChatMessageViewModel
    {
        public string Key { get; set; }
        public string AuthorName { get; set; }
        public string Text { get; set; }
        public DateTime Timestamp { get; set; }
        public bool IsMine { get; set; }
    }
}
