namespace RenleDex.Forms.ViewModels
{
    /// <summary>
    /// A line of the recent activity page: who liked or commented on which post, and when.
    /// </summary>
    public class RecentActivityViewModel
    {
        public string InteractionString { get; set; }
        public string ParticipantImage { get; set; }
        public string ParticipantInitials { get; set; }
        public bool HasNoParticipantImage { get; set; }
        public string TimeSinceLastPost { get; set; }
        public string PostId { get; set; }
    }
}
