/*
 * Builds rows for a list of titled links or program entries from parallel lists of titles, icon
 * URLs and, for programs, start times, all read by row position. Count follows the title list, so
 * the icon list must have at least as many entries. When isProgram is set, the date list must have
 * at least as many entries too. GetView inflates a fresh row on every call and stores the child
 * views it finds in adapter fields, which the next call overwrites. Program rows show a start time
 * and date, which can be shifted into the event's time zone; other rows show a second title line
 * instead.
 */
namespace EventApp.Adapter
{



#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.Models;

#endregion

    public class MediaListAdapter : BaseAdapter
    {
        #region Private variables

        /// <summary>
        /// Entry i of mListTitle, mListIconUrl and mListDT all belong to row i.
        /// </summary>
        List<string> mListTitle;
        List<string> mListIconUrl;
        /// <summary>
        /// Only the second constructor sets this list. Program rows read it by position, so with
        /// the first constructor it stays null.
        /// </summary>
        List<DateTime> mListDT;
        Context ctx;
        TextView mTxtTitle;
        TextView mTxtTitleTwo;
        ImageView mImgIcon;
        bool isProgram;

        LinearLayout mLinDateTime;
        TextView mTxtDate, mTxtTime;
        TextView lblPlaceholdeIcon;
        FrameLayout frameimgLayout;
        /// <summary>
        /// The event id is kept as text and converted to a number on each GetView call.
        /// </summary>
        string eventId;

        #endregion

        #region MediaListAdapter Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EventApp.Adapter.MediaListAdapter"/> class.
        /// </summary>
        /// <param name="ctx">Context.</param>
        /// <param name="mListTitle">M list title.</param>
        /// <param name="mListIconUrl">M list icon URL.</param>
        public MediaListAdapter(Context ctx, List<string> mListTitle, List<string> mListIconUrl, string eventId, bool isProgram = false)
        {
            this.ctx = ctx;
            this.mListTitle = mListTitle;
            this.mListIconUrl = mListIconUrl;
            this.isProgram = isProgram;
            this.eventId = eventId;
        }

        public MediaListAdapter(Context ctx, List<string> mListTitle, List<string> mListIconUrl, List<DateTime> mListDT, string eventId, bool isProgram = false)
        {
            this.ctx = ctx;
            this.mListTitle = mListTitle;
            this.mListIconUrl = mListIconUrl;
            this.mListDT = mListDT;
            this.isProgram = isProgram;
            this.eventId = eventId;
        }

        #endregion

        public override int Count
        {
            get
            {
                // A null title list yields an empty list rather than an exception.
                if (mListTitle == null)
                {
                    return 0;
                }
                return mListTitle.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Rows expose no item object or id; GetView reads its data from the lists by position.
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            // This conversion runs for every row, program or not, although the value is used only
            // for the time-zone lookup. Convert.ToInt32 gives 0 for null and throws for text that
            // is not a number.
            int eventID = Convert.ToInt32(eventId);

            // convertView is ignored, so every call inflates and returns a new row view.
            View mView = ((LayoutInflater)ctx.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.LinkListRow,null,false);
            mTxtTitle = mView.FindViewById<TextView>(Resource.Id.txtelement_name);
            mTxtTitleTwo = mView.FindViewById<TextView>(Resource.Id.txtelement_name_two);
            mImgIcon = mView.FindViewById<ImageView>(Resource.Id.imgelement_icon);
            mLinDateTime = mView.FindViewById<LinearLayout>(Resource.Id.datetime);
            mTxtTime = mView.FindViewById<TextView>(Resource.Id.time_textview);
            mTxtDate = mView.FindViewById<TextView>(Resource.Id.date_textview);
            frameimgLayout = mView.FindViewById<FrameLayout>(Resource.Id.frameimgLayout);

            lblPlaceholdeIcon = mView.FindViewById<TextView>(Resource.Id.elementplaceholdericon);

            // The placeholder is a glyph from the FontAwesome typeface, drawn on an oval in the
            // navigation colours. Its text is set again below when a row has no icon.
            lblPlaceholdeIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
            lblPlaceholdeIcon.Text = "\uF017";
            lblPlaceholdeIcon.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
            lblPlaceholdeIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            var shape_initials = new GradientDrawable();
            shape_initials.SetShape(ShapeType.Oval);
            shape_initials.SetCornerRadius(100);
            shape_initials.SetColor((int)Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
            shape_initials.SetStroke(1, Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
            // The oval drawable replaces the plain background colour that was set just above.
            lblPlaceholdeIcon.SetBackgroundDrawable(shape_initials);

            // Non-program rows hide the date and time block and use the second title view.
            if (!isProgram)
            {
                mLinDateTime.Visibility = ViewStates.Gone;
                mTxtTitleTwo.Visibility = ViewStates.Visible;

            }
            else
            {

                mTxtTime.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                mTxtDate.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);

                mLinDateTime.Visibility = ViewStates.Visible;

                // The stored DateTime is turned into text, passed through
                // DateHelper.CorrectEstonianDateInJava, and parsed back using the current culture.
                DateTime programStartTime = Convert.ToDateTime(DateHelper.CorrectEstonianDateInJava(mListDT.ElementAt(position).ToString()));

                // When the app shows programs in local time, the start time is converted using the
                // IANA time-zone name of the event, which is looked up in the local database by
                // event id.
                if(Utils.ShowProgramsInLocalTimeZone)
                {
                    MenuEvents menuEvent = SQLClient.getInstance().GetItemFromMenuEventList(eventID);
                    programStartTime = TimeZoneHelper.GetLocalDateTime(programStartTime, menuEvent.TimeZoneIanaName);
                }

                // Follows the device's 24-hour setting. For example, 14:05 shows as "14:05", or
                // otherwise as "02:05" followed by the culture's AM/PM designator.
                mTxtTime.Text = Android.Text.Format.DateFormat.Is24HourFormat(ctx) ? programStartTime.ToString("HH:mm") : programStartTime.ToString("hh:mm tt");
                // Shows the day name, abbreviated month, two-digit day and year in the current
                // culture, after a leading colon.
                mTxtDate.Text = ": " + programStartTime.ToString("dddd, MMM dd, yyyy");
                mTxtTitleTwo.Visibility = ViewStates.Gone;

            }

            // Both title views get the same text; which one shows depends on the row kind chosen
            // above.
            mTxtTitle.Text = mListTitle.ElementAt(position);
            mTxtTitle.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
            mTxtTitleTwo.Text = mListTitle.ElementAt(position);
            mTxtTitleTwo.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
            if (!string.IsNullOrEmpty(mListIconUrl.ElementAt(position)))
            {
                mImgIcon.Visibility = ViewStates.Visible;
                lblPlaceholdeIcon.Visibility = ViewStates.Gone;

                // The stored URL is URL-decoded before loading, and the empty-photo drawable shows
                // until the image arrives.
                MyApp.picassoWithCache.Load(WebUtility.UrlDecode(mListIconUrl.ElementAt(position))).Placeholder(Resource.Drawable.emptyPhoto).Into(mImgIcon);

            }
            else
            {
                mImgIcon.Visibility = ViewStates.Gone;
                lblPlaceholdeIcon.Visibility = ViewStates.Visible;

                // Program rows without an icon keep the first placeholder glyph, while other rows
                // get a different glyph.
                if (isProgram)
                {
                    lblPlaceholdeIcon.Text = "\uF017";
                }
                else
                {
                    lblPlaceholdeIcon.Text = "\uF05A";
                }

            }
            return mView;

        }


    }





}
