using SQLite;

namespace EventApp.Models
{
    public class Participants
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int eventId { get; set; }
        public int ParticipantId { get; set; }
        public string OwningUserId { get; set; }
        public string ModifiedUtc { get; set; }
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
        public string Instagram { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
        public bool IsFavorite { get; set; }
        public string Note { get; set; }
        [Ignore]
        public string Headerkey { get; set; }
    }
}
