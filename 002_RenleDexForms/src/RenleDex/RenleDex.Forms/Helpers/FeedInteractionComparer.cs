/*
 * Sorts recent activity entries by timestamp, newest first.
 */
using RenleDex.Forms.Models;
using System;
using System.Collections.Generic;

namespace RenleDex.Forms.Helpers
{
    internal class FeedInteractionComparer : System.Collections.Generic.IComparer<RecentActivityModel>
    {
        public int Compare(RecentActivityModel x, RecentActivityModel y)
        {
            // Comparing y to x reverses the usual order, so the later timestamp sorts first.
            return y.TimeStamp.CompareTo(x.TimeStamp);
        }
    }
}
