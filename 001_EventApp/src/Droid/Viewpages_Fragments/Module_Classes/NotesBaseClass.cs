/*
 * Holds one note's ids, text, timestamp and read flag; the read flag chooses bold or regular text.
 */
using System;
namespace EventApp
{
    public class NotesBaseClass
    {
        public int NoteId { get; set; }
        public int EventId { get; set; }
        public int ParticipantId { get; set; }
        public DateTime CurrentDate { get; set; }
        public string NoteDescription { get; set; }
        public bool IsRead { get; set; }
    }
}
