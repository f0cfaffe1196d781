using System;

namespace RenleDex.Forms.ViewModels
{
    /// <summary>
    /// A like or a comment on a post, with who made it and when.
    /// </summary>
    public class LikeCommentViewModel
    {
        public int CommentId { get; set; }
        public int ParticipantId { get; set; }
        public string ParticipantName { get; set; }
        public string ParticipantImage { get; set; }
        public string ParticipantInitials { get; set; }
        public bool HasNoParticipantImage { get; set; }
        public string Subtext { get; set; }
        public string Timestamp { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool IsMyComment { get; set; }
        public string firebaseId { get; set; }
    }
}
