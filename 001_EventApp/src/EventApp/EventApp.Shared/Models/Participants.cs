using System;
using SQLite;

namespace EventApp.Models
{
    // Stands here until helper "forms" adds it to 002 (which reads it too); then this copy goes.
    public class Participants
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ParticipantId { get; set; }
        public int eventId { get; set; }
        public string OwningUserId { get; set; }
        public string ModifiedUtc { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }
        public string PhotoUrl { get; set; }
        public string IconUrl { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string TwitterHandle { get; set; }
        public string FacebookProfileId { get; set; }
        public string LinkedInPublicProfileUrl { get; set; }
        public string Instagram { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
        public bool IsFavorite { get; set; }
        public string Note { get; set; }
        [Ignore]
        public string Headerkey { get; set; }
    }

    // Stands here until helper "forms" adds it to 002 (which reads it too); then this copy goes.
    public class ParticipantInfo
    {
        [PrimaryKey]
        public int participantId { get; set; }
        public string OwningUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string Title { get; set; }
        public string IconUrl { get; set; }
        public string PhotoUrl { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string TwitterHandle { get; set; }
        public string FacebookProfileId { get; set; }
        public string LinkedInPublicProfileUrl { get; set; }
        public string Notes { get; set; }
        public string Instagram { get; set; }
        public string Website { get; set; }
        public string LinkedInId { get; set; }
        public string LinkedInToken { get; set; }
        public string UserHash { get; set; }
    }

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
