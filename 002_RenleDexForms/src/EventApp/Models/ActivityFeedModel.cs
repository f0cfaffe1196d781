using System;
using System.Collections.Generic;
using RenleDex.Forms.Models;

namespace EventApp.Models
{
    public class ActivityFeedModel
    {
        public int ParticipantId { get; set; }
        public string Comment { get; set; }
        public string ImageUrl { get; set; }
        public string SmallImageUrl { get; set; }
        public string FirebaseId { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool IsApproved { get; set; }
        public int ActivityFeedPostTypeId { get; set; }
        public int ActivityFeedLikeCounts { get; set; }
        public int ActivityFeedCommentsCount { get; set; }
        public int ActivityFeedInteractionsCount { get; set; }
        public List<CommentModel> ActivityFeedCommentsDtos { get; set; }
        public int ApplicationInstanceId { get; set; }
        public string ImageRotationOrientation { get; set; }
        public int Height { get; set; }
    }
}
