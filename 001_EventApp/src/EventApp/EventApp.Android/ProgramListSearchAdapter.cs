/*
 * A section-headed Android list of an event's programs, read from the local SQL store and filtered
 * by tags, where each program row has a toggle that marks it as one of "my programs". Construction
 * reads the app id, auth token and event id from secure storage and then fills the adapter:
 * programs are grouped under a header row for each "dd MMM" start date, giving a flat list of
 * SECTION and ITEM entries. GetView draws a header or a program row, and sizes rows by font scale
 * and tablet layout. A toggle tap writes to SQL, raises the static RefreshProgramCount event and,
 * when online, posts user state with the stored token and event id.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using System.Collections.Generic;
using Square.Picasso;
using Android.Widget;
using EventApp.Models;
using Android.Text.Format;
using Android.App;
using EventApp.HelperClasses;
using Android.Content;
using Android.Content.Res;
using Android.Util;

using Android.Graphics.Drawables;
using Android.Graphics;
using EventApp.Core.HelperClasses.UserStateAPI;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using EventApp.Core.HelperClasses;
using Android.Net;
using static Android.Graphics.Paint;

namespace EventApp
{
    /// <summary>
    /// Header entries report SECTION as their view type, which lets the pinned-section list keep
    /// the current date header stuck at the top.
    /// </summary>
    public class ProgramListSearchAdapter : ArrayAdapter<ProgramItem>, PinnedSectionListView.PinnedSectionListAdapter
    {
        /// <summary>
        /// Set in SetValues before any other use; used for inflating views, fonts, resources and
        /// date-format checks.
        /// </summary>
        private Activity _context;

        /// <summary>
        /// Source rows from the last database query; rebuilt on every SetValuesFromDatabase call.
        /// </summary>
        private List<Programs> listItems;

        /// <summary>
        /// Event whose programs are listed, and the event whose state is posted to the server; 0 if
        /// storage returned null.
        /// </summary>
        private int GlobleEventId;

        /// <summary>
        /// Static, so every subscriber hears toggles from any adapter instance; it is raised with
        /// "cnt" after each toggle.
        /// </summary>
        public static event Action<string> RefreshProgramCount;

        /// <summary>
        /// Token read from secure storage at construction and sent with each state post.
        /// </summary>
        private string AuthToken;

        /// <summary>
        /// All loading happens here through SetValues, so a new adapter holds data as soon as it is
        /// built, or stays empty if loading fails.
        /// </summary>
        public ProgramListSearchAdapter(Activity context, int state, string filterTags)
            : base(context, state)
        {
            SetValues(context, filterTags);
        }

        /// <summary>
        /// Empty hook; nothing in this class calls it.
        /// </summary>
        protected void prepareSections(int sectionsNumber)
        {
        }

        /// <summary>
        /// Empty hook, called once for each header just before it is added.
        /// </summary>
        protected void onSectionAdded(ProgramItem section, int sectionPosition)
        {
        }
        
        /// <summary>
        /// Both row kinds share one layout, and each bind shows either the header block or the
        /// program block. A recycled convertView keeps the click handler it got when it was first
        /// inflated. Any exception is swallowed, and the view is returned as far as it was filled.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            try
            {
                var item = GetItem(position);
                // Inflates only when there is no recycled view to reuse.
                view = view ?? _context.LayoutInflater.Inflate(Resource.Layout.view_list_item_program, null);

                var header = view.FindViewById<LinearLayout>(Resource.Id.header);
                var layProgram = view.FindViewById<LinearLayout>(Resource.Id.layProgram);
                var llProgramCount = view.FindViewById<LinearLayout>(Resource.Id.llProgramCount);

                var layProgramHeight = view.FindViewById<LinearLayout>(Resource.Id.layProgramItemHeigt);

                var imgImage = view.FindViewById<ImageView>(Resource.Id.imgImage);
                var lblFavIcon = view.FindViewById<TextView>(Resource.Id.lblFavIcon);
                var lblClickstatus = view.FindViewById<TextView>(Resource.Id.lblClickstatus);

                TextView dateTime = view.FindViewById<TextView>(Resource.Id.DateTime);
                dateTime.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
                var FavIconInCeleTab = view.FindViewById<TextView>(Resource.Id.FavIconInCeleTab);
                FavIconInCeleTab.SetTextColor(Util.GetColorEx(_context, Resource.Color.programIconColor));
                FavIconInCeleTab.SetTypeface(FontFactory.GetFontAwesome(_context), TypefaceStyle.Normal);
                // Font Awesome glyph for the badge shown when a program has no image.
                FavIconInCeleTab.Text = "\uF017";
                FavIconInCeleTab.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                FavIconInCeleTab.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                // Oval badge that follows the top-nav colours: oval in the background colour with
                // foreground text; when the background is light, the roles swap so the badge stays
                // visible.
                GradientDrawable shape = new GradientDrawable();
                shape.SetShape(ShapeType.Oval);
                shape.SetCornerRadius(100);
                shape.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                shape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    shape.SetColor(Color.ParseColor(Utils.topNavForegroundColor));
                    shape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                    FavIconInCeleTab.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                }
                FavIconInCeleTab.SetBackgroundDrawable(shape);

                // set this single text view in the list item all the time
                if (item.type == ProgramItem.SECTION)
                {
                    // Header rows show only the date text in text1 and hide the program block.
                    header.Visibility = ViewStates.Visible;
                    layProgram.Visibility = ViewStates.Gone;
                    view.FindViewById<TextView>(Resource.Id.text1).Text = item.text;

                    var dateDate = view.FindViewById<TextView>(Resource.Id.text1);
                    dateDate.SetTypeface(FontFactory.GetFontMedium(_context), TypefaceStyle.Normal);
                    // Dark nav background: the date is drawn in that colour; light background: in
                    // the foreground colour.
                    if (Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        dateDate.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    }
                    else
                    {
                        dateDate.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    }
                }
                else
                {
                    var fontScale = _context.Resources.Configuration.FontScale;
                    var displayMetrics = _context.Resources.DisplayMetrics;

                    // Above Util.FontScaleFactor the row grows with the font. On a phone at
                    // fontScale 1.3, CalculateProgramHeight gives 93 dp, which is then converted
                    // to pixels.
                    if (fontScale > Util.FontScaleFactor)
                    {
                        var height = CalculateProgramHeight(fontScale);

                        int setHeightFloat = (int)Util.DipToPixels(_context, height);

                        // Tablets ignore CalculateProgramHeight and use three steps: above
                        // TabThresholdScaleFactor 100 dp, above 1.19 88 dp, otherwise 75 dp.
                        if (Util.IsTablet(_context, displayMetrics)){

                            if(fontScale > Util.TabThresholdScaleFactor) { 
                                setHeightFloat = (int)Util.DipToPixels(_context, 100);
                            }
                            else if (fontScale > 1.19f)
                            {
                                setHeightFloat = (int)Util.DipToPixels(_context, 88);
                            } 
                            else
                            {
                                setHeightFloat = (int)Util.DipToPixels(_context, 75);
                            }
                        }

                        // Both the outer row and the program block get the same height so they
                        // stay aligned.
                        layProgramHeight.LayoutParameters.Height = setHeightFloat;
                        layProgram.LayoutParameters.Height = setHeightFloat;
                    } else
                    {
                        // At normal font scale a fixed height is used: 70 dp on phones, 85 dp on
                        // tablets.
                        var normalHeight = (int)Util.DipToPixels(_context, 70);
                        if (Util.IsTablet(_context, displayMetrics))
                        {
                            normalHeight = (int)Util.DipToPixels(_context, 85);
                        }

                        layProgramHeight.LayoutParameters.Height = normalHeight;
                        layProgram.LayoutParameters.Height = normalHeight;
                    }

                    // The count strip shows only when NoOfItems has text, and then the toggle is
                    // hidden. Rows built by SetValuesFromDatabase are given an empty NoOfItems.
                    if (string.IsNullOrEmpty(item.NoOfItems))
                        llProgramCount.Visibility = ViewStates.Gone;
                    else
                    {
                        llProgramCount.Visibility = ViewStates.Visible;
                        lblFavIcon.Visibility = ViewStates.Gone;
                    }

                    header.Visibility = ViewStates.Gone;
                    layProgram.Visibility = ViewStates.Visible;

                    var Title = view.FindViewById<TextView>(Resource.Id.Title);
                    Title.Text = item.title;
                    // The 12-hour format is longer ("hh:mm tt"), so the time text is shrunk to
                    // twelve_dp to fit.
                    if (!DateFormat.Is24HourFormat(_context))
                        view.FindViewById<TextView>(Resource.Id.Time).SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.twelve_dp));

                    view.FindViewById<TextView>(Resource.Id.Time).Text = item.StartDate;
                    view.FindViewById<TextView>(Resource.Id.programCount).Text = item.NoOfItems + " Items";
                    view.FindViewById<TextView>(Resource.Id.Time).SetTypeface(FontFactory.GetFontMedium(_context), TypefaceStyle.Normal);
                    Title.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
                    view.FindViewById<TextView>(Resource.Id.programCount).SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
                    lblFavIcon.SetTypeface(FontFactory.GetFontAwesome(_context), TypefaceStyle.Normal);

                    // Parses the item's stored start and end strings using the current culture,
                    // and passes them to the duration helper to get the localized duration text.
                    var localStart = Convert.ToDateTime(item.FullDateStartDate);
                    var localEnd = Convert.ToDateTime(item.EndDate);

                    var programDurationHelper = EventApp.Core.HelperClasses.ProgramDurationHelper.DurationHelper(localStart, localEnd);

                    dateTime.Text = EventApp.HelperClasses.ProgramDurationLocalization.GetLocalization(_context, programDurationHelper);

                    // When HideEndTimeDuration is set, the duration line is removed from layout
                    // rather than left blank.
                    if (item.HideEndTimeDuration) {
                        dateTime.Visibility = ViewStates.Gone;
                    } else {
                        dateTime.Visibility = ViewStates.Visible;
                    }

                    // Position goes in a keyed tag on every bind, so the click handler, attached
                    // once, always resolves the item the recycled view now shows.
                    lblFavIcon.Tag = item.Id;
                    lblFavIcon.SetTag(Resource.Id.lblFavIcon, position);

                    // lblClickstatus carries the toggle state: its Tag is 1 or 0 and is read by
                    // the click handler.
                    lblClickstatus.Text = item.myProgramStatus;

                    lblFavIcon.Text = "\uF005";

                    // With EnableMyProgram off, the toggle is hidden and lblClickstatus.Tag is not
                    // updated on this bind.
                    if (Utils.EnableMyProgram)
                    {
                        lblFavIcon.Visibility = ViewStates.Visible;
                        // Status "1" means selected. Any other value, including empty, is drawn
                        // and tagged as unselected.
                        if (item.myProgramStatus == "1")
                        {
                            lblFavIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.heartselectedcolor));
                            lblClickstatus.Tag = 1;

                        }
                        else
                        {
                            lblFavIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.heartunselectedcolor));
                            lblClickstatus.Tag = 0;

                        }
                    }
                    else
                    {
                        lblFavIcon.Visibility = ViewStates.Gone;
                    }


                    // Handlers are added only to freshly inflated views. Adding one on every bind
                    // would stack handlers on recycled views, and a single tap would then toggle
                    // several times.
                    if (convertView == null) // as we loading views for first time only, so no need to set event again as it is already set
                    {
                        lblFavIcon.Click += delegate (object sender, EventArgs e)
                        {
                            var tagidineventtapped = ((TextView)sender).Tag.ToString();
                            // Looks up the current item through the position tag, not the position
                            // captured when the handler was attached.
                            var tappedItem = GetItem((int)((TextView)sender).GetTag(Resource.Id.lblFavIcon));
                            // Tag "0" means not selected, so the tap selects; any other value
                            // deselects.
                            if (lblClickstatus.Tag.ToString() == "0") // set as my program
                            {
                                lblClickstatus.Tag = 1;
                                // Persists the choice locally first. Updating
                                // tappedItem.myProgramStatus means later rebinds of this position
                                // draw the new colour without a reload.
                                SQLClient.getInstance().IsMyProgram(Convert.ToInt32(tappedItem.programItemId), 1, Convert.ToInt32(tappedItem.eventId));
                                lblFavIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.heartselectedcolor));
                                tappedItem.myProgramStatus = "1";
                                // Subscribers get the same "cnt" string for both directions and
                                // must re-query to learn the new count.
                                RefreshProgramCount?.Invoke("cnt");
                            }
                            else
                            {
                                lblClickstatus.Tag = 0;
                                SQLClient.getInstance().IsMyProgram(Convert.ToInt32(tappedItem.programItemId), 0, Convert.ToInt32(tappedItem.eventId));
                                lblFavIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.heartunselectedcolor));
                                tappedItem.myProgramStatus = "0";
                                RefreshProgramCount?.Invoke("cnt");
                            }

                            // State is posted only when a connected network is reported. Offline,
                            // the change exists only in the local SQL store.
                            NetworkInfo activeConnection = ((ConnectivityManager)this.Context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                            if (activeConnection != null && activeConnection.IsConnected)
                            {
                                // POST STATE TO SERVER ON MY PROGRAM CHANGE
                                IUserStateManagement userState =
                                new StateManager(new StateManagerParams(new UserStateLocalDB(),
                                APIClient.UserStateBaseUrl,
                                "YOUR_STATE_APP_ID"));
                                // Posts the user state for the stored event with the token read at
                                // construction.
                                userState.PostStateEntityToServer(AuthToken, GlobleEventId);
                            }
                        };

                    }

                    // With no media URL the badge stands in for the image. With a URL the badge
                    // becomes Invisible, keeping its space, and Picasso loads the image with a
                    // placeholder.
                    if (string.IsNullOrEmpty(item.MainMediaUrl))
                    {
                        FavIconInCeleTab.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        FavIconInCeleTab.Visibility = ViewStates.Invisible;
                        MyApp.picassoWithCache.Load(item.MainMediaUrl).Placeholder(Resource.Drawable.ic_ed_thumb_text).Into(imgImage);
                    }
                }
            }
            catch (Exception ex) { }

            // Returned even after a caught exception.
            return view;
        }

        /// <summary>
        /// Phone row height in dp by font scale, with strict thresholds: 1.25 gives 93, 1.2 gives
        /// 85, 1.15 gives 77, and 1.14 or below gives 70.
        /// </summary>
        private int CalculateProgramHeight(float scale)
        {
            if (scale > 1.24f)
            {
                return 93;
            } else if (scale > 1.19f)
            {
                return 85;
            } else if (scale > 1.14f) 
            {
                return 77;
            } else
            {
                return 70;
            }
        }

        #region overrides
        public override int ViewTypeCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Row ids are list positions, so ids change whenever the list is rebuilt.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns SECTION or ITEM from the entry itself.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return GetItem(position).type;
        }

        /// <summary>
        /// Only header rows are pinned.
        /// </summary>
        public bool isItemViewTypePinned(int viewType)
        {
            return viewType == ProgramItem.SECTION;
        }
        #endregion
        #region data

        /// <summary>
        /// Rebuilds the whole adapter for filterTags, so it can be called again to refilter. Any
        /// exception stops the build and leaves the rows added so far.
        /// </summary>
        public void SetValuesFromDatabase(string filterTags)
        {
            try
            {
                // A failing query throws before Clear, so the previous rows stay.
                listItems = SQLClient.getInstance().GetMyProgramByTagsList(GlobleEventId, filterTags);

                var sectionPosition = 0;
                int position = 0;
                int count = 1;
                // Clears existing rows so repeated calls don't duplicate entries.
                Clear();

                bool dateCloseToToday = false;

                // Read once for the event's IANA time zone, used when local-time display is on.
                var menuEventItem = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);

                for (int i = 0; i < listItems.Count; i++)
                {
                    // Converts the source rows' dates in place, so section grouping, times and
                    // stored strings all use the converted values.
                    if (Utils.ShowProgramsInLocalTimeZone)
                    {
                        listItems[i].StartDate = TimeZoneHelper.GetLocalDateTime(listItems[i].StartDate, menuEventItem.TimeZoneIanaName);
                        listItems[i].EndDate = TimeZoneHelper.GetLocalDateTime(listItems[i].EndDate, menuEventItem.TimeZoneIanaName);
                    }

                    var date = listItems[i].StartDate;

                    // Grouping key is day and month only, so the same day in different years falls
                    // into one section.
                    var sectionDate = date.ToString("dd MMM");

                    string ID = string.Empty;

                    string IndexInloop = string.Empty;

                    string ProgramItemId = string.Empty;

                    string EventId = string.Empty;

                    string Title = string.Empty;

                    string Description = string.Empty;

                    string Time = string.Empty;

                    string EndTime = string.Empty;

                    string ApiTime = string.Empty;

                    string modified = string.Empty;

                    string Thumbnail = string.Empty;

                    string Address = string.Empty;
                    string City = string.Empty;
                    string lat = string.Empty;
                    string lon = string.Empty;
                    string Location = string.Empty;

                    string NoOfItems = string.Empty;
                    string myProgramStatus = string.Empty;

                    DateTime dt;

                    bool hideEndTimeDuration = false;

                    // 1-based index among program rows, not counting headers.
                    IndexInloop = count.ToString();
                    ProgramItemId = listItems[i].programItemId.ToString();
                    EventId = listItems[i].eventId.ToString();
                    Title = listItems[i].Title;
                    Description = listItems[i].Description;
                    // Shown time follows the device's 12/24-hour setting at load time; later
                    // changes need a reload.
                    Time = DateFormat.Is24HourFormat(_context) ? listItems[i].StartDate.ToString("HH:mm") : listItems[i].StartDate.ToString("hh:mm tt");
                    EndTime = listItems[i].EndDate.ToString();
                    ApiTime = listItems[i].StartDate.ToString();
                    modified = listItems[i].Modified;
                    Thumbnail = listItems[i].MainMediaUrl;

                    Address = listItems[i].Address;
                    City = listItems[i].City;
                    lat = listItems[i].Latitude.ToString();
                    lon = listItems[i].Longitude.ToString();
                    Location = listItems[i].Location;

                    // Always empty here, so these rows never show the count strip.
                    NoOfItems = string.Empty;
                    myProgramStatus = listItems[i].MyProgram.ToString();

                    hideEndTimeDuration = listItems[i].HideEndTimeDuration;


                    // The first program always opens a section. Its header does not touch
                    // Utils.MyprogramPos.
                    if (i == 0)
                    {
                        var sec = new ProgramItem(ProgramItem.SECTION, sectionDate, Resource.Drawable.ic_ed_thumb_text);
                        sec.sectionPosition = sectionPosition;
                        sec.listPosition = position++;
                        onSectionAdded(sec, sectionPosition);
                        Add(sec);

                        //Creates new custom class and it contains all the attributes of the row
                        ProgramItem item = new ProgramItem(ProgramItem.ITEM, IndexInloop, ProgramItemId, EventId, Title, Description, Time, ApiTime, EndTime, modified, Thumbnail, Address, City, lat, lon, Location, NoOfItems, myProgramStatus, hideEndTimeDuration);
                        item.sectionPosition = sectionPosition;
                        item.listPosition = position++;
                        Add(item);
                        count++;
                    }
                    else
                    {
                        // A header is inserted when this row's "dd MMM" differs from the previous
                        // row's. This assumes the query returns rows ordered by start date;
                        // otherwise a date can get several headers.
                        var sectionDatePrev = listItems[i - 1].StartDate.ToString("dd MMM");

                        // Compared as "dd MMM" text, so only day and month must match.
                        var today = DateTime.Now.ToString("dd MMM");

                        if (sectionDate != sectionDatePrev)
                        {
                            // When a new section's date is today, MyprogramPos takes that header's
                            // position and later sections stop moving it.
                            if (sectionDate == today)
                            {
                                //This is to get the positon of ToDays Date as an index value for my Programs on load
                                Utils.MyprogramPos = position;
                                dateCloseToToday = true;
                            }

                            // Until today is found, each new section moves MyprogramPos forward.
                            // With headers at 0, 3 and 6 and today at 3, it ends as 3. If today
                            // never appears, it ends as 6. With a single section, it keeps its
                            // previous value.
                            if (dateCloseToToday == false)
                            {
                                //This is to get the positon of ToDays Date as an index value for my Programs on load
                                Utils.MyprogramPos = position;
                            }

                            var sec = new ProgramItem(ProgramItem.SECTION, sectionDate, Resource.Drawable.ic_ed_thumb_text);
                            sec.sectionPosition = sectionPosition;
                            sec.listPosition = position++;
                            onSectionAdded(sec, sectionPosition);
                            Add(sec);
                        }

                        Title = listItems[i].Title;
                        dt = listItems[i].StartDate;
                        Time = DateFormat.Is24HourFormat(_context) ? dt.ToString("HH:mm") : dt.ToString("hh:mm tt");
                        Thumbnail = listItems[i].MainMediaUrl;

                        //Creates new custom class and it contains all the attributes of the row
                        ProgramItem item = new ProgramItem(ProgramItem.ITEM, IndexInloop, ProgramItemId, EventId, Title, Description, Time, ApiTime, EndTime, modified, Thumbnail, Address, City, lat, lon, Location, NoOfItems, myProgramStatus, hideEndTimeDuration);
                        item.sectionPosition = sectionPosition;
                        item.listPosition = position++;
                        Add(item);
                        count++;
                    }

                    // Advances once per source program, so each header and item carries the index
                    // of the program that produced it.
                    sectionPosition++;

                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Reads the app id, then the app-specific keys for the token and event id, blocking on
        /// each storage call. A null event id string becomes 0. Any exception, such as a
        /// non-numeric id, is swallowed before loading, and the adapter stays empty.
        /// </summary>
        public void SetValues(Activity context, string filterTags)
        {
            try
            {
                _context = context;

                // CONCATENATE APP ID
                int appId = EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                // Keys are built from appId so values from different apps don't collide in
                // storage.
                AuthToken = EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken")).Result;

                var eventIdString = EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result;
                GlobleEventId = Convert.ToInt32(eventIdString);
                // Loads only after GlobleEventId is set, since the query and the time-zone lookup
                // both use it.
                SetValuesFromDatabase(filterTags);
            }
            catch (Exception ex) { }
            
        }


        #endregion
    }
}
