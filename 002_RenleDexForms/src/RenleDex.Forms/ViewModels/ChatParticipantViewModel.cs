namespace RenleDex.Forms.ViewModels
{
    /// <summary>
    /// A conversation of the chat's main page: with whom, and whether it has messages not read yet.
    /// </summary>
    public class ChatParticipantViewModel
    {
        public int ParticipantId { get; set; }
        public string Name { get; set; }
        public bool HasUnreadMessages { get; set; }
        public bool Blocked { get; set; }
    }
}
