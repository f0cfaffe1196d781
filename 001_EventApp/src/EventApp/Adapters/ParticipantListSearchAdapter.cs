/*
 * ArrayAdapter for a participant list with search, where the list shows a swappable subset of the
 * participants. AllItems holds the full set and MatchItems the shown subset, and Count, GetItem
 * and GetView all read MatchItems. The filter chosen at construction either matches text in memory
 * against name, company and title, or asks the local database for participants by interest in the
 * current event. Each filter stores its matches in _pendingItems during PerformFiltering, then
 * either swaps them into MatchItems or restores the full list in PublishResults, and finally
 * notifies the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EventApp.Models;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Android.Graphics.Drawables;
using Square.Picasso;
using static Android.Resource;

namespace EventApp
{
    public class ParticipantListSearchAdapter : ArrayAdapter, IFilterable
    {
        private LayoutInflater inflater;
        /// <summary>
        /// Chosen once in the constructor and returned by the Filter property.
        /// </summary>
        private Filter filter;

        /// <summary>
        /// The full participant set, used by ResetSearch and the in-memory filter.
        /// </summary>
        public ParticipantBaseClass[] AllItems;
        /// <summary>
        /// The rows currently shown. It starts as the same array reference as AllItems.
        /// </summary>
        public ParticipantBaseClass[] MatchItems;
        /// <summary>
        /// Holds the most recently bound row view.
        /// </summary>
        private View view;

        protected readonly Android.App.Activity _context;

        // Constructor
        public ParticipantListSearchAdapter(Android.App.Activity context, int txtViewResourceId, ParticipantBaseClass[] items, int interestSearch=0)
            : base(context, txtViewResourceId, items)
        {
           

            
            _context = context;

            //  Fetch Inflater object from context
            inflater = context.LayoutInflater;

            // An interestSearch of 0, the default, selects name and company matching; any other
            // value selects the database interest search.
            if (interestSearch == 0)
            {
                filter = new SuggestionsFilter(this);
            }
            else
            {
                filter = new InterestFilter(this);
            }

            
            AllItems = items;
            MatchItems = items;
        }
        public override int Count
        {
            get
            {
                // Overridden so the list length follows the filtered array, not the items given to
                // the base adapter.
                return MatchItems.Length;
            }
        }
        

        public override Java.Lang.Object GetItem(int position)
        {
            // Only the first name is returned, not the participant object.
            return MatchItems[position].FirstName;
        }

        /// <summary>
        /// Reuses convertView when the list recycles a row, and inflates a ParticipantRowList row
        /// otherwise.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            view = convertView;

            if (view == null)
                view = inflater.Inflate(Resource.Layout.ParticipantRowList, null);
            

            // Any exception while binding is swallowed, and the view is returned as it stands.
            try
            {
                TextView txtFullName = view.FindViewById<TextView>(Resource.Id.contactMatch_firstLastName);
                TextView txtFirstName = view.FindViewById<TextView>(Resource.Id.contactMatch_firstName);
                TextView txtLastName = view.FindViewById<TextView>(Resource.Id.contactMatch_lastName);
                TextView txtCompanyName = view.FindViewById<TextView>(Resource.Id.contactMatch_booth);
                TextView txtTItleName = view.FindViewById<TextView>(Resource.Id.contactMatch_Title);

                ImageView ImgIcon = view.FindViewById<ImageView>(Resource.Id.contactMatch_img);

                txtFirstName.Text = MatchItems[position].FirstName;
                txtLastName.Text = MatchItems[position].LastName;

                txtFullName.SetTypeface(FontFactory.GetFontMedium(_context), TypefaceStyle.Normal);
                txtFullName.Text = MatchItems[position].FirstName + " " + MatchItems[position].LastName;

                txtCompanyName.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
                txtCompanyName.Text = MatchItems[position].Company;

                txtTItleName.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
                txtTItleName.Text = MatchItems[position].Title;

                var row = view.FindViewById<TextView>(Resource.Id.contactMatch_logo);
                row.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);

                // Above the font scale threshold, the top layout gets a fixed 90dp height instead
                // of its layout height.
                if (_context.Resources.Configuration.FontScale > Util.FontScaleFactor)
                {
                    int height = (int)Util.DipToPixels(_context, 90);
                    var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
                    var ll = view.FindViewById<LinearLayout>(Resource.Id.participant_top_ll);

                    ll.LayoutParameters = layoutParams;
                }

                // Without an icon URL, a circular badge shows the participant's initials in the
                // navigation bar colors. With a URL, the badge is hidden and the image loads
                // through the cached Picasso instance.
                if (string.IsNullOrEmpty(MatchItems[position].IconUrl))
                {
                    row.Visibility = ViewStates.Visible;
                    row.Text = Utils.getUserFirstandLastChar(MatchItems[position].FirstName, MatchItems[position].LastName);
                    row.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                    //  Create a new layout to draw the circle
                    GradientDrawable backgroundDrawable = new GradientDrawable();
                    backgroundDrawable.SetShape(ShapeType.Oval);
                    backgroundDrawable.SetCornerRadius(100);
                    backgroundDrawable.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                    backgroundDrawable.SetStroke(1, Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));

                    // On a light nav background the colors are swapped. The badge is then filled
                    // with the foreground color and the initials are drawn in the background
                    // color, so they stay readable.
                    if (!Util.IsColorDark(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        backgroundDrawable.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                        backgroundDrawable.SetStroke(1, Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                        row.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                    }

                    row.SetBackgroundDrawable(backgroundDrawable);
                }
                else
                {
                    // Invisible, not Gone, so the badge keeps its space in the row layout.
                    row.Visibility = ViewStates.Invisible;
                    MyApp.picassoWithCache.Load(MatchItems[position].IconUrl).Into(ImgIcon);
                }


            }
            catch (System.Exception ex)
            {
            }

            return view;
        }

        public override Filter Filter
        {
            get { return filter; }
        }

        public void ResetSearch()
        {
            try
            {
                // Puts back the full array reference; callers then refresh the list with
                // NotifyDataSetChanged.
                MatchItems = AllItems;

            }
            catch (Exception ex)
            {
                Toast.MakeText(_context, ex.Message, ToastLength.Short).Show();
            }
        }

        private class SuggestionsFilter : Filter
        {
            private readonly ParticipantListSearchAdapter _adapter;

            /// <summary>
            /// Passes the matches from PerformFiltering to PublishResults, because PublishResults
            /// reads this field and ignores results.Values.
            /// </summary>
            private ParticipantBaseClass[] _pendingItems;

            public SuggestionsFilter(ParticipantListSearchAdapter adapter)
            {
                _adapter = adapter;
            }

            /// <summary>
            /// Android runs this on a worker thread and then calls PublishResults on the UI thread.
            /// MatchItems is changed only in PublishResults.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                var returnObj = new FilterResults();

                // Empty or whitespace-only text counts as no search and restores the full list.
                if (!string.IsNullOrEmpty(constraint.ToString()) && !string.IsNullOrWhiteSpace(constraint.ToString()))
                {
                    var searchFor = constraint.ToString().Trim();

                    var matchList = new List<ParticipantBaseClass>();
                    // A case-insensitive substring match in any of four fields, so "ann" matches a
                    // first name of "Joanne" or a company of "Annex".
                    foreach (var item in _adapter.AllItems.Where(i => i.FirstName.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0 || i.LastName.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0 || i.Company.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0
                    || i.Title.IndexOf(searchFor, StringComparison.OrdinalIgnoreCase) >= 0))
                        matchList.Add(item);

                    _pendingItems = matchList.ToArray();

                    // The first names are placed in FilterResults for the framework, and Count
                    // holds the number of matches.
                    var firstNames = new Java.Lang.Object[matchList.Count];
                    for (int i = 0; i < matchList.Count; i++)
                        firstNames[i] = new Java.Lang.String(matchList[i].FirstName);

                    returnObj.Values = firstNames;
                    returnObj.Count = matchList.Count;
                }
                else
                {
                    // Null tells PublishResults to reset to AllItems instead of showing an empty
                    // result.
                    _pendingItems = null;
                }

                return returnObj;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                if (_pendingItems != null)
                    _adapter.MatchItems = _pendingItems;
                else
                    _adapter.ResetSearch();
                _adapter.NotifyDataSetChanged();
            }
        }

        private class InterestFilter : Filter
        {
            private readonly ParticipantListSearchAdapter _adapter;

            private ParticipantBaseClass[] _pendingItems;

            public InterestFilter(ParticipantListSearchAdapter adapter)
            {
                _adapter = adapter;
            }

            /// <summary>
            /// The app id and event id are read from storage on every filter pass, so results
            /// follow the current event.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                int AppId = HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;

                int globaleventId = Convert.ToInt32(HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result);
                var returnObj = new FilterResults();

                if (!string.IsNullOrEmpty(constraint.ToString()) && !string.IsNullOrWhiteSpace(constraint.ToString()))
                {
                    var searchFor = constraint.ToString().Trim();
                    
                    var matchList = new List<ParticipantBaseClass>();
                    // The trimmed text is passed to the database query, which does the matching
                    // itself.
                    foreach (var item in SQLClient.getInstance().GetParticipantsByInterests(globaleventId,searchFor))
                        matchList.Add(item);

                    _pendingItems = matchList.ToArray();

                    var firstNames = new Java.Lang.Object[matchList.Count];
                    for (int i = 0; i < matchList.Count; i++)
                        firstNames[i] = new Java.Lang.String(matchList[i].FirstName);

                    returnObj.Values = firstNames;
                    returnObj.Count = matchList.Count;
                }
                else
                {
                    _pendingItems = null;
                }

                // The activity is told the filter is finished while still on the worker thread,
                // before PublishResults updates the list.
                if(_adapter._context is ParticipantActivity activity1)
                {
                    activity1.FilteringFinished();
                }

                return returnObj;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                // Same handoff as in SuggestionsFilter: the matches are swapped in, or the full
                // list is restored, and then the list is redrawn.
                if (_pendingItems != null)
                    _adapter.MatchItems = _pendingItems;
                else
                    _adapter.ResetSearch();
                _adapter.NotifyDataSetChanged();
            }
        }
    }
}
