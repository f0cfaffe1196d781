using System.Collections.Generic;
using RenleDex.Forms.ViewModels;

namespace RenleDex.Forms.PageModels
{
    public class SinglePostPageModel : BasePageModel
    {
        public ActivityFeedViewModel Post { get; set; }
        public List<LikeCommentViewModel> LikeList { get; set; }
        public List<LikeCommentViewModel> CommentList { get; set; }
        public string LargeImageUrl { get; set; }
    }
}
