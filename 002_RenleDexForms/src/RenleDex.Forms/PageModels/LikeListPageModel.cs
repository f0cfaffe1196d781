using System.Collections.Generic;
using RenleDex.Forms.ViewModels;

namespace RenleDex.Forms.PageModels
{
    public class LikeListPageModel
    {
        public List<LikeCommentViewModel> LikeList { get; set; }
    }
}
