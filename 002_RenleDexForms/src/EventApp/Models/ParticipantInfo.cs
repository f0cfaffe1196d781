using SQLite;

namespace EventApp.Models
{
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
        public string LinkedInId { get; set; }
        public string LinkedInToken { get; set; }
        public string Instagram { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
        public string UserHash { get; set; }
    }
}
