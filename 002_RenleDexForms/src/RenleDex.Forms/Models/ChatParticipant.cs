using System;
using SQLite;

namespace RenleDex.Forms.Models
{
    public class ChatParticipant
    {
        [PrimaryKey]
        public int Id { get; set; }
        public DateTime LastMessageReceived { get; set; }
        public DateTime LastMessageRead { get; set; }
        public bool Blocked { get; set; }
    }
}
