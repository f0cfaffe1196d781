/*
 * Feeds a view pager one fragment per dialogue in the given list, building each page through
 * DialogueFactory from that dialogue's notification type and id.
 */
using AndroidX.Fragment.App;
using System.Collections.Generic;
using System.Linq;
using EventApp.HelperClasses;
using EventApp.Models;
namespace EventApp.Adapter
{
    public class DialoguesPagerAdapter : FragmentStatePagerAdapter
    {
        /// <summary>
        /// Held by reference, so the page count follows later changes to the caller's list.
        /// </summary>
        List<Dialogue> mList;

        public DialoguesPagerAdapter(FragmentManager fm, List<Dialogue> mList) : base(fm)
        {
            this.mList = mList;
        }

        public override int Count
        {
            get
            {
                return mList.Count;
            }
        }

        public override global::AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            // A new fragment is built on each call; the notification id is passed as a string.
            return new DialogueFactory().GetDialogFragment(mList.ElementAt(position).NotificationType, mList.ElementAt(position).NotificationId.ToString());
        }
    }
}
