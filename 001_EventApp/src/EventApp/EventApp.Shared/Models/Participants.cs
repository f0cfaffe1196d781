using System;
using SQLite;

namespace EventApp.Models
{
    public class ParticipantInterest
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EventId { get; set; }
        public int participantId { get; set; }
        public string title { get; set; }
    }

    public class Interests
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EventId { get; set; }
        public string Name { get; set; }
    }

    public class Notes
    {
        [PrimaryKey, AutoIncrement]
        public int NoteId { get; set; }
        public int EventId { get; set; }
        public int ParticipantId { get; set; }
        public string NoteDescription { get; set; }
        public DateTime CurrentDate { get; set; }
        public bool IsRead { get; set; }
    }
}
