/*
 * Renders PopUpOptionBaseClass items inside a dialog, showing each option's title and a check
 * glyph when it is selected. The dialogue type decides which of two containers in the row is
 * visible. The Selected text decides whether the glyph is drawn. Items that are not selected get
 * their Selected reset to "false". The adapter holds the caller's list itself, so those resets
 * change the caller's items.
 */
namespace EventApp.Adapter
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using System.Collections.Generic;

    public class PopUpOptionListAdapter : BaseAdapter<PopUpOptionBaseClass>
    {
        #region Public Method

        /// <summary>
        /// The same list object the caller passed in; GetView writes to its items.
        /// </summary>
        readonly List<PopUpOptionBaseClass> items;
        readonly Dialog context;
        public PopUpOptionListAdapter(Dialog context, List<PopUpOptionBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override PopUpOptionBaseClass this[int index]
        {
            get { return items[index]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            PopUpOptionBaseClass item = items[position];
            // Reuses convertView when one is given; otherwise it inflates the row from the
            // dialog's inflater without a parent.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.RestAPIPopupLayout, null);
            RelativeLayout rlMultiContainer = view.FindViewById<RelativeLayout>(Resource.Id.multicontainer);
            RelativeLayout rlSingleSelectContainer = view.FindViewById<RelativeLayout>(Resource.Id.container);
            // view Typeface
            var titleTV = view.FindViewById<TextView>(Resource.Id.txtDialogTitle);
            // Fonts and colours are applied on every bind, so recycled rows get them too.
            titleTV.SetTypeface(FontFactory.GetFontRegular(context.Context), TypefaceStyle.Normal);
            titleTV.Text = item.OptionTitle;
            TextView multiSelectionIV = view.FindViewById<TextView>(Resource.Id.lblChkEvent);
            TextView singleSelectionIV = view.FindViewById<TextView>(Resource.Id.lblmulfunction);
            multiSelectionIV.SetTypeface(FontFactory.GetFontAwesome(context.Context), TypefaceStyle.Normal);
            singleSelectionIV.SetTypeface(FontFactory.GetFontAwesome(context.Context), TypefaceStyle.Normal);

            titleTV.SetTextColor(Color.Black);
            multiSelectionIV.SetTextColor(Color.White);
            singleSelectionIV.SetTextColor(Color.White);

            // The comparison is case-sensitive. "Single" shows multicontainer and "Multi" shows
            // container; any other type leaves the containers and glyphs as the view last had
            // them.
            if (item.DialogueType == "Single")
            {
                rlMultiContainer.Visibility = ViewStates.Visible;
                rlSingleSelectContainer.Visibility = ViewStates.Gone;
                // Only the exact text "true" counts as selected. Anything else, including null,
                // clears the glyph and changes Selected to "false".
                if(item.Selected == "true")
                {
                    singleSelectionIV.Text = "\uF00C";
                }
                else
                {
                    singleSelectionIV.Text = string.Empty;
                    item.Selected = "false";
                }
            }
            else if (item.DialogueType == "Multi")
            {
                rlMultiContainer.Visibility = ViewStates.Gone;
                rlSingleSelectContainer.Visibility = ViewStates.Visible;
                if (item.Selected == "true")
                {
                    multiSelectionIV.Text = "\uF00C";
                }
                else
                {
                    multiSelectionIV.Text = string.Empty;
                    item.Selected = "false";
                }
            }
          
            return view;
        }
        #endregion
    }

}
