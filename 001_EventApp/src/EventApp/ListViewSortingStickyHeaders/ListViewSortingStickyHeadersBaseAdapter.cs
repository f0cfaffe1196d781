/*
 * View-holder classes that hold references to a list row's child views, so they need not be looked
 * up again. Both derive from Java.Lang.Object so that an instance can be stored in a view's Tag,
 * which only accepts Java objects.
 */
using Android.Content;
using Android.Views;
using StickyListHeaders;
using Android.App;
using Android.Widget;
using System;
using Android.Content.Res;
using Android.Util;
using AndroidX.Fragment.App;

namespace EventApp
{
    #region ViewHolder Classes
    public class HeaderViewHolder : Java.Lang.Object
    {
        public TextView Text1 { get; set; }
    }

    public class ViewHolder : Java.Lang.Object
    {
        public TextView headertxtvw { get; set; }
        public TextView ListHeaderTxt { get; set; }

        public TextView txtCompanyName { get; set; }
        public TextView txtparticipantTitle { get; set; }
        public ImageView Listimageview { get; set; }
        public LinearLayout HeaderMainLL { get; set; }
        public LinearLayout SubMainLL { get; set; }
        public TextView initialsView { get; set; }
        public LinearLayout ListLinearLayout { get;set; }
    }
    #endregion
}
