using System;
using SQLite;

namespace RenleDex.Forms.Models
{
    public class ChatMessage
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Key { get; set; }
        public int FromPId { get; set; }
        public int ToPId { get; set; }
        public DateTime Timestamp { get; set; }
        public string Body { get; set; }
        public string ClientGuid { get; set; }
    }
}
