using System;

namespace RenleDex.Forms.Models
{
    public class CommentModel
    {
        public int Id { get; set; }
        public string Comment { get; set; }
        public string FireBaseId { get; set; }
        public int participantId { get; set; }
        public string CommentType { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
