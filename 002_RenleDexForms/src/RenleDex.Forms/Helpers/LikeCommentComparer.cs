/*
 * Orders like and comment view models by CreatedOn ascending, so the earliest come first when a
 * list is sorted.
 */
using System;
using System.Collections.Generic;
using RenleDex.Forms.ViewModels;

namespace RenleDex.Forms.Helpers
{
    internal class LikeCommentComparer : System.Collections.Generic.IComparer<LikeCommentViewModel>
    {

        public int Compare(LikeCommentViewModel x, LikeCommentViewModel y)
        {
            return x.CreatedOn.CompareTo(y.CreatedOn);
        }
    }
}
