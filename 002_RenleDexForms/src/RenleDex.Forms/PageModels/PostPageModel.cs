using System.Collections.Generic;
using RenleDex.Forms.ViewModels;

namespace RenleDex.Forms.PageModels
{
    /// <summary>
    /// A new post, an edited post, or a new or edited comment on feedModel.
    /// </summary>
    public class PostPageModel : BasePageModel
    {
        public bool Attach { get; set; }
        public string SubmitButton { get; set; }
        public string EditText { get; set; }
        public bool IsComment { get; set; }
        public bool IsCommentUpdate { get; set; }
        public bool IsEditPost { get; set; }
        public ActivityFeedViewModel feedModel { get; set; }
        public LikeCommentViewModel cmntModel { get; set; }
        public List<LikeCommentViewModel> CommentList { get; set; }
    }
}
