/*
 * Shows the user's own event programs as a list, with a pinned header for each day, and lets the
 * user star or unstar each program. SetValues(Activity, ...) reads the app id, auth token and
 * event id from secure storage. SetValuesFromDatabase then loads the saved programs from the local
 * SQLite client, sorts them, flattens them into header and item rows, and records each program's
 * row position. GetView builds each row and wires a star toggle that writes the flag locally,
 * schedules or cancels a reminder, raises RefreshProgramCount and, when online, posts user state.
 * SetValues(int) and AddValuesToDatabase fetch from the API in the background, fetch user state on
 * the UI thread, and then rebuild the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using EventApp.Models;
using EventApp.HelperClasses;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using Android.Net;
using EventApp.Core.HelperClasses.APICalls;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;
using EventApp.Core.HelperClasses.UserStateAPI;
using System.Text;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using EventApp.Core.HelperClasses;
using Android.Text.Format;
using EventApp.CustomAndHud;
using Android.Content.Res;

namespace EventApp
{
    /// <summary>
    /// Every row is a ProgramItem whose type is either SECTION, a day header, or ITEM, a program;
    /// the PinnedSectionListAdapter side only answers which view type stays pinned.
    /// </summary>
    public class ProgramTabMyProgram : ArrayAdapter<ProgramItem>, PinnedSectionListView.PinnedSectionListAdapter
    {
        /// <summary>
        /// Assigned at the start of SetValues and used for inflating views, reading resources and
        /// reaching the UI thread.
        /// </summary>
        private Activity _context;
        /// <summary>
        /// The programs last read from the database, sorted by date and title; GetView and the star
        /// handler look up IsManuallyAdded here by programItemId.
        /// </summary>
        private List<Models.Programs> listItems;
        /// <summary>
        /// Parsed from secure storage in SetValues; it stays zero until those awaits finish.
        /// </summary>
        private int GlobleEventId;
        private string AuthToken;
        /// <summary>
        /// Maps a program item id to its adapter row. The first position seen wins, and only
        /// SetValues(Activity, ...) clears it, so a reload through SetValuesFromDatabase alone
        /// keeps entries for ids already present.
        /// </summary>
        private Dictionary<int, int> positionIdDict = new Dictionary<int, int>();
        /// <summary>
        /// A fresh read of the saved list taken just after starring, used only to find the
        /// reminder's index and start date.
        /// </summary>
        private List<Models.Programs> myProgramItemList;

        /// <summary>
        /// Static, so it is shared by all instances; it is raised with "cnt" after every star
        /// toggle so that subscribers can refresh a count.
        /// </summary>
        public static event Action<string> RefreshProgramCount;
        /// <summary>
        /// SetValues is async void, so the constructor returns before any rows exist; rows are
        /// added later, when SetValuesFromDatabase runs after the storage reads.
        /// </summary>
        public ProgramTabMyProgram(Activity context, int state, int state2) : base(context, state, state2)
        {
            SetValues(context, state, state2);
        }

        protected void prepareSections(int sectionsNumber)
        {

        }

        /// <summary>
        /// Has no body; SetValuesFromDatabase calls it once for each header it adds, so it
        /// currently has no effect.
        /// </summary>
        protected void onSectionAdded(ProgramItem section, int sectionPosition)
        {
        }

        /// <summary>
        /// Picks the layout by item.type: a header row shows HeaderMainLL, and a program row shows
        /// SubMainLL with title, time, duration, star and icon.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ProgramTabMyProgramItemHolder holder = null;
            View view = convertView;
            var item = GetItem(position);
            if (view != null)
            {
                holder = view.Tag as ProgramTabMyProgramItemHolder;
            }
            if (holder == null)
            {
                holder = new ProgramTabMyProgramItemHolder();
                // Inflated with a null parent, so the row's own layout parameters are changed
                // directly further down.
                view = _context.LayoutInflater.Inflate(Resource.Layout.ProgramTabMyProgramItemRow, null);
                holder.HeaderMainLL = view.FindViewById<LinearLayout>(Resource.Id.header_main_ll);
                holder.SubMainLL = view.FindViewById<LinearLayout>(Resource.Id.subitem_main_ll);
                holder.trackLayout = view.FindViewById<LinearLayout>(Resource.Id.trackLayout);
                holder.Listimageview = view.FindViewById<ImageView>(Resource.Id.list_imageview);
                holder.txtFavIcon = view.FindViewById<TextView>(Resource.Id.txtFavIcon);
                holder.ClickStatus = view.FindViewById<TextView>(Resource.Id.ClickStatus);
                holder.headertxtvw = view.FindViewById<TextView>(Resource.Id.headertxtvw);
                holder.tracktext = view.FindViewById<TextView>(Resource.Id.tracktext);
                holder.ListHeaderTxt = view.FindViewById<TextView>(Resource.Id.list_HeadertTxt);
                holder.listdate = view.FindViewById<TextView>(Resource.Id.list_datetxt);
                holder.durationtxt = view.FindViewById<TextView>(Resource.Id.durationtxt);
                holder.LinMainItemLayout = view.FindViewById<LinearLayout>(Resource.Id.LinMainItemLayout);
                holder.lblProgramIcon = view.FindViewById<TextView>(Resource.Id.lblProgramIcon);
                holder.lblProgramIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.eventappheadertextcolor));
                holder.lblProgramIcon.SetTypeface(FontFactory.GetFontAwesome(_context), TypefaceStyle.Normal);
                holder.lblProgramIcon.Text = "\uf017";

                // The clock glyph takes its colours from the nav bar colours held in Utils, which
                // Color.ParseColor parses on every bind.
                holder.lblProgramIcon.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                holder.lblProgramIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                // The oval is filled and stroked with the nav background colour. When that colour
                // is not dark, fill and stroke switch to the foreground colour and the glyph to
                // the background colour, so glyph and oval keep contrasting colours.
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetShape(ShapeType.Oval);
                gradientDrawable.SetCornerRadius(100f);
                gradientDrawable.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                gradientDrawable.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    gradientDrawable.SetColor(Color.ParseColor(Utils.topNavForegroundColor));
                    gradientDrawable.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                    holder.lblProgramIcon.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                }
                holder.lblProgramIcon.SetBackgroundDrawable(gradientDrawable);
                // Header row: it shows the day label and uses the nav background colour for text
                // when that colour is dark, otherwise the foreground colour.
                if (item.type == ProgramItem.SECTION)
                {
                    holder.HeaderMainLL.Visibility = ViewStates.Visible;
                    holder.SubMainLL.Visibility = ViewStates.Gone;
                    holder.headertxtvw.Text = item.text;
                    holder.headertxtvw.SetTypeface(FontFactory.GetFontMedium(_context), TypefaceStyle.Normal);
                    if(Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor))){
                        holder.headertxtvw.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    }else{
                        holder.headertxtvw.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    }

                }
                else
                {
                    // Row height depends on the system font scale. Above Util.FontScaleFactor,
                    // phones use CalculateProgramHeight (for example, scale 1.2 gives 85 dp).
                    // Tablets use 100 dp above TabThresholdScaleFactor, 88 dp above 1.19 and 75 dp
                    // otherwise. At or below the factor, rows are 70 dp on phones and 85 dp on
                    // tablets.
                    float currentFontScale = _context.Resources.Configuration.FontScale;
                    var displayMetrics = _context.Resources.DisplayMetrics;
                    if (currentFontScale > Util.FontScaleFactor)
                    {
                        var calHeight = CalculateProgramHeight(currentFontScale);
                        var pixels = (int)Util.DipToPixels(_context, calHeight);
                        if (Util.IsTablet(_context, displayMetrics))
                        {                            
                            if (currentFontScale > Util.TabThresholdScaleFactor)
                            {
                                pixels = (int)Util.DipToPixels(_context, 100);
                            }else if(currentFontScale>1.19f){
                                pixels = (int)Util.DipToPixels(_context, 88);
                            }
                            else
                            {
                                pixels = (int)Util.DipToPixels(_context, 75);
                            }
                        }

                        // Both the outer item layout and SubMainLL get the same pixel height so
                        // that they stay aligned.
                        holder.LinMainItemLayout.LayoutParameters.Height = pixels;
                        holder.SubMainLL.LayoutParameters.Height = pixels;
                    }
                    else
                    {
                        int pixels = (int)Util.DipToPixels(_context,70);
                        if (Util.IsTablet(_context, displayMetrics))
                        {
                            pixels = (int)Util.DipToPixels(_context, 85.000000f);
                        }

                        holder.LinMainItemLayout.LayoutParameters.Height = pixels;
                        holder.SubMainLL.LayoutParameters.Height = pixels;
                    }

                    // The track count shows only when NoOfItems is set, and it hides the star. The
                    // EnableMyProgram check further down sets the star's visibility again, so that
                    // later check decides it.
                    if (string.IsNullOrEmpty(item.NoOfItems))
                    {
                        holder.trackLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.trackLayout.Visibility = ViewStates.Visible;
                        holder.txtFavIcon.Visibility = ViewStates.Gone;
                    }
                    if (item.HideEndTimeDuration)
                    {
                        holder.durationtxt.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        holder.durationtxt.Visibility = ViewStates.Visible;
                    }
                    holder.HeaderMainLL.Visibility = ViewStates.Gone;
                    holder.SubMainLL.Visibility = ViewStates.Visible;

                    holder.ListHeaderTxt.Text = item.title;

                    // Only in 12-hour mode is the time text resized from the ListHeaderTxtSize
                    // dimension; 24-hour mode keeps the layout's size.
                    if (!DateFormat.Is24HourFormat(_context))
                    {
                        holder.listdate.SetTextSize(ComplexUnitType.Px, _context.Resources.GetDimension(Resource.Dimension.ListHeaderTxtSize));
                    }
                    holder.listdate.Text = item.StartDate;
                    // For example, NoOfItems "3" gives "3 Items"; when NoOfItems is empty the
                    // track layout is already gone.
                    holder.tracktext.Text = item.NoOfItems + " Items";
                    holder.listdate.SetTypeface(FontFactory.GetFontMedium(_context), TypefaceStyle.Normal);
                    holder.ListHeaderTxt.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
                    holder.tracktext.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
                    holder.txtFavIcon.SetTypeface(FontFactory.GetFontAwesome(_context), TypefaceStyle.Normal);
                    holder.txtFavIcon.ContentDescription = _context.Resources.GetString(Resource.String.Fav_Icon); ;
                    holder.durationtxt.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
                    // The star's Tag carries the item Id, while ClickStatus.Tag carries the 0 or 1
                    // state that the click handler toggles.
                    holder.txtFavIcon.Tag = item.Id;
                    holder.ClickStatus.Text = item.myProgramStatus;

                    //Convert Time
                    holder.txtFavIcon.Text = "\uF005";
                    // Duration comes from the full start and end dates; an empty result leaves the
                    // duration text blank instead of localizing it.
                    DateTime startdate = Convert.ToDateTime(item.FullDateStartDate);
                    DateTime enddate = Convert.ToDateTime(item.EndDate);
                    string duration = ProgramDurationHelper.DurationHelper(startdate, enddate);

                    if (string.IsNullOrEmpty(duration))
                    {
                        holder.durationtxt.Text = "";
                    }
                    else
                    {
                        holder.durationtxt.Text = HelperClasses.ProgramDurationLocalization.GetLocalization(_context, duration);
                    }
                    // The star is shown only when EnableMyProgram is set. Status "1" gets the
                    // favourite colour and Tag 1; any other value gets FavIconColor and Tag 0.
                    if (Utils.EnableMyProgram)
                    {
                        holder.txtFavIcon.Visibility = ViewStates.Visible;
                        if (item.myProgramStatus == "1")
                        {
                            holder.txtFavIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.eventappfavouriteiconcolor));
                            holder.ClickStatus.Tag = 1;
                        }
                        else
                        {
                            holder.txtFavIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.FavIconColor));
                            holder.ClickStatus.Tag = 0;
                        }
                    }
                    else
                    {
                        holder.txtFavIcon.Visibility = ViewStates.Gone;
                    }

                    // The toggle reads its current state from ClickStatus.Tag rather than from
                    // item, so each tap flips between the add and remove branches.
                    holder.txtFavIcon.Click += (sender, e) =>
                    {
                        var programItemId = ((TextView)sender).Tag.ToString();
                        if (holder.ClickStatus.Tag.ToString() == "0")
                        {
                            holder.ClickStatus.Tag = 1;
                            // Adding writes flag 1 for this program, then rereads the saved list.
                            // The reminder uses the program's index and start date from that new
                            // list, so the program must be in the list after the write.
                            SQLClient.getInstance().IsMyProgram(Convert.ToInt32(item.programItemId), 1, Convert.ToInt32(item.eventId));
							myProgramItemList = SQLClient.getInstance().GetMyProgramList(GlobleEventId);
                            RemindersHelperClass.AddReminder(_context, myProgramItemList.FindIndex(x => x.programItemId == Convert.ToInt32(item.programItemId)),myProgramItemList.FirstOrDefault(x => x.programItemId == Convert.ToInt32(item.programItemId)).StartDate,item.title, Convert.ToInt32(item.programItemId), "MyProgramReminder");

                            holder.txtFavIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.eventappfavouriteiconcolor));
                            item.myProgramStatus = "1";
                            // After the add come analytics, then the count event, then an
                            // accessibility announcement.
                            AnalyticsClient.Instance.TrackAddToMyProgram(int.Parse(item.programItemId), AuthToken);
							if(RefreshProgramCount != null){
                                RefreshProgramCount("cnt");
							}
                            Util.AnnounceTheEvent(_context, _context.Resources.GetString(Resource.String.myprogramadd));
                        }
                        else
                        {
                            // Removing writes flag 0 and cancels the reminder keyed by
                            // programItemId.
                            holder.ClickStatus.Tag = 0;
                            SQLClient.getInstance().IsMyProgram(Convert.ToInt32(item.programItemId), 0, Convert.ToInt32(item.eventId));
                            holder.txtFavIcon.SetTextColor(Util.GetColorEx(_context, Resource.Color.FavIconColor));
                            item.myProgramStatus = "0";
                            RemindersHelperClass.CancelReminder(_context, Convert.ToInt32(item.programItemId));
                            // A manually added program is also deleted outright, and the rows are
                            // rebuilt from the database.
                            if (listItems.FirstOrDefault(x => x.programItemId == Convert.ToInt32(item.programItemId)).IsManuallyAdded)
                            {
                                SQLClient.getInstance().deleteProgram(Convert.ToInt32(item.programItemId));
                                SetValuesFromDatabase();
                            }
                            AnalyticsClient.Instance.TrackRemoveFromMyProgram(int.Parse(item.programItemId), AuthToken);
							if (RefreshProgramCount != null)
							{
                                RefreshProgramCount("cnt");
							}
                            Util.AnnounceTheEvent(_context, _context.Resources.GetString(Resource.String.myprogramremove));
                        }
                        // After either branch, user state is posted to the server only while a
                        // connected network is active; offline, the change stays in the local
                        // database.
                        ConnectivityManager connectivityManager = (ConnectivityManager)Context.GetSystemService(Context.ConnectivityService);
                        NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                        bool isOnline = activeNetworkInfo != null && activeNetworkInfo.IsConnected;
                        if (isOnline)
                        {
                            StateManager stateManager = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_DEVICE_KEY"));
                            stateManager.PostStateEntityToServer(AuthToken, GlobleEventId);
                        }
                    };
                    // Icon choice: a manually added program gets the bookmark drawable when
                    // SelfAddProgram is on. A program with no media URL shows the clock glyph.
                    // Otherwise the glyph is made invisible, keeping its space, and Picasso loads
                    // the image over a placeholder.
                    if (Utils.SelfAddProgram && listItems != null && listItems.Count > 0 && listItems.FirstOrDefault(x => x.programItemId == Convert.ToInt32(item.programItemId)).IsManuallyAdded)
                    {
                        holder.Listimageview.SetImageResource(Resource.Drawable.addbookmarkprogram);
                    }
                    else if (string.IsNullOrEmpty(item.MainMediaUrl))
                    {
                        holder.lblProgramIcon.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        holder.lblProgramIcon.Visibility = ViewStates.Invisible;

                        MyApp.picassoWithCache.Load(item.MainMediaUrl)
                                                      .Placeholder(Resource.Drawable.circlebackgroundred)
                                                      .Into(holder.Listimageview);
                    }

                }
            }

            return view;
        }


        /// <summary>
        /// Steps the row height in dp by font scale: 1.25 gives 93, 1.2 gives 85, 1.15 gives 77,
        /// and anything else gives 70. GetView calls it only when the scale exceeds
        /// Util.FontScaleFactor.
        /// </summary>
        private int CalculateProgramHeight(float scale)
        {
            if (scale > 1.24f)
            {
                return 93;
            }
            else if (scale > 1.19f)
                return 85;
            else if (scale > 1.14f)
                return 77;
            else
                return 70;

        }

        /// <summary>
        /// ListView expects GetItemViewType to return values from 0 to ViewTypeCount - 1, so
        /// SECTION and ITEM have to fall in that range.
        /// </summary>
        public override int ViewTypeCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// The id is just the row position, so ids move whenever the rows are rebuilt.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the row's type, SECTION or ITEM.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return GetItem(position).type;
        }

        public bool isItemViewTypePinned(int viewType)
        {
            // Only header rows are pinned.
            return viewType == ProgramItem.SECTION;
        }


        /// <summary>
        /// Rebuilds every row from the database. It sorts by dateTime, then by Title, and labels
        /// each program's day as "ddd dd MMM". The first program always gets a header, and each
        /// later program gets one when its label differs from the previous program's. For example,
        /// programs on Mon 9:00, Mon 11:00 and Tue 10:00 give rows header 0, item 1, item 2, header
        /// 3, item 4.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            try
            {
                #region Load From Database
                listItems = SQLClient.getInstance().GetMyProgramList(GlobleEventId);
                listItems = listItems.OrderBy(x => x.dateTime).ThenBy(x => x.Title).ToList();
                int sectionCount = 0;
                int listPosition = 0;
                int cnt = 1;
                // Old rows are removed before rebuilding, so the adapter never holds two copies of
                // a day.
                Clear();
                bool isLivetimeset = false;
                // The event's menu entry is read only for its TimeZoneIanaName, which is used when
                // ShowProgramsInLocalTimeZone is set.
                var menuItem = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);
                for (int i = 0; i < listItems.Count; ++i)
                {
                    if (Utils.ShowProgramsInLocalTimeZone)
                    {
                        // The conversion happens in place before the label is made, so the
                        // previous program's label, read next time round, already uses the
                        // converted time.
                        listItems[i].StartDate = TimeZoneHelper.GetLocalDateTime(listItems[i].StartDate, menuItem.TimeZoneIanaName);
                        listItems[i].EndDate = TimeZoneHelper.GetLocalDateTime(listItems[i].EndDate, menuItem.TimeZoneIanaName);
                    }
                    DateTime d = Convert.ToDateTime(listItems[i].StartDate);
                    

                    string section = d.ToString("ddd dd MMM");


                    var Programitemid = string.Empty;
                    var eventId = string.Empty;
                    var ClickStatus = string.Empty;
                    var id = string.Empty;
                    var title = string.Empty;
                    var desc = string.Empty;
                    var time = string.Empty;
                    var timestamp = string.Empty;
                    var endTime = string.Empty;
                    var modified = string.Empty;
                    var mainMediaUrl = string.Empty;
                    var address = string.Empty;
                    var city = string.Empty;
                    var latitude = string.Empty;
                    var longitude = string.Empty;
                    var location = string.Empty;
                    var endTimeDuration = string.Empty;
                    var HideEndTimeDuration = false;
                    // A running id starting at 1 and counted per program, not per row.
                    id = cnt.ToString();
                    Programitemid = listItems[i].programItemId.ToString();
                    eventId = listItems[i].eventId.ToString();
                    title = listItems[i].Title;
                    desc = listItems[i].Description;
                    // Time follows the device's 24-hour setting, for example "14:30" or "02:30
                    // PM".
                    time = Android.Text.Format.DateFormat.Is24HourFormat(_context) ? listItems[i].StartDate.ToString("HH:mm") : listItems[i].StartDate.ToString("hh:mm tt") ;
                    endTime = listItems[i].EndDate.ToString();
                    HideEndTimeDuration = listItems[i].HideEndTimeDuration;
                    timestamp = listItems[i].StartDate.ToString();
                    modified = listItems[i].Modified;
                    mainMediaUrl = listItems[i].MainMediaUrl;
                    address = listItems[i].Address;
                    city = listItems[i].City;
                    latitude = listItems[i].Latitude.ToString();
                    longitude = listItems[i].Longitude.ToString();
                    location = listItems[i].Location;
                    ClickStatus = listItems[i].MyProgram.ToString();
                    // Only the first program can set Utils.programPos, and only when its day is
                    // today; the value is 0, the header's row.
                    if (i == 0)
                    {
                        string today = DateTime.Now.ToString("ddd dd MMM");
                        if (section == today)
                        {
                            Utils.programPos = listPosition;
                        }
    
                        ProgramItem sectionItem = new ProgramItem(ProgramItem.SECTION, section, Resource.Drawable.headerbackground);
                        sectionItem.sectionPosition = sectionCount;
                        sectionItem.listPosition = listPosition++;
                        onSectionAdded(sectionItem, sectionCount);
                        Add(sectionItem);


                        ProgramItem item = new ProgramItem(ProgramItem.ITEM, id, Programitemid, eventId, title,
                                                     desc, time, timestamp, endTime, modified, mainMediaUrl, address, city, latitude, longitude, location, endTimeDuration, ClickStatus, HideEndTimeDuration);

                        item.sectionPosition = sectionCount;
                        item.listPosition = listPosition++;


                        Add(item);
                        // If an id appears twice, its first row is kept.
                        if (!positionIdDict.ContainsKey(Convert.ToInt32(Programitemid)))
                        {
                            positionIdDict.Add(Convert.ToInt32(Programitemid), item.listPosition);
                        }
                        cnt++;
                    }
                    else
                    {
                        string previous = listItems[i - 1].StartDate.ToString("ddd dd MMM");

                        if (section != previous)
                        {
                            ProgramItem sectionItem = new ProgramItem(ProgramItem.SECTION, section, Resource.Drawable.headerbackground);
                            sectionItem.sectionPosition = sectionCount;
                            sectionItem.listPosition = listPosition++;
                            onSectionAdded(sectionItem, sectionCount);
                            Add(sectionItem);
                        }
                           

                        // For later programs that have already started, MyprogramPos is set to
                        // listPosition - 1, the row just before this item (its new header, or the
                        // previous item). This stops once a program that is still running is
                        // found. For example, with header 0, a finished item 1 and a running item
                        // 2, MyprogramPos ends at 1.
                        if (d < DateTime.Now && !isLivetimeset)
                        {
                            Utils.MyprogramPos = (listPosition - 1);
                            if(DateTime.Now < listItems[i].EndDate){
                                isLivetimeset = true;
                            }
                        }

                        title = listItems[i].Title;
                        DateTime d1 = Convert.ToDateTime(listItems[i].StartDate);
                        time = Android.Text.Format.DateFormat.Is24HourFormat(_context) ? d1.ToString("HH:mm") : d1.ToString("hh:mm tt");
                        mainMediaUrl = listItems[i].MainMediaUrl;
                        ProgramItem item = new ProgramItem(ProgramItem.ITEM, id, Programitemid, eventId, title,
                                                    desc, time, timestamp, endTime, modified, mainMediaUrl, address, city, latitude, longitude, location, endTimeDuration, ClickStatus, HideEndTimeDuration);

                        item.sectionPosition = sectionCount;
                        item.listPosition = listPosition++;

                        Add(item);
                        if (!positionIdDict.ContainsKey(Convert.ToInt32(Programitemid)))
                        {
                            positionIdDict.Add(Convert.ToInt32(Programitemid), item.listPosition);
                        }
                        cnt++;
                    }
                    // sectionCount rises once per program, not per header, so sectionPosition
                    // equals the program's index in the sorted list.
                    sectionCount++;

                }
                // If the last program has already ended, MyprogramPos goes back to 0.
                if (listItems.Count != 0)
                {
                    if (listItems[listItems.Count - 1].EndDate.Ticks < DateTime.Now.Ticks)
                    {
                        Utils.MyprogramPos = 0;
                    }
                    
                }
                #endregion
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// An unknown id returns 0, the same as the first row.
        /// </summary>
        public int GetProgramItemPosition(int programItemId)
        {
            if (!positionIdDict.ContainsKey(programItemId))
            {
                return 0;
            }
            else
            {
                return positionIdDict[programItemId];
            }
        }


        /// <summary>
        /// Runs from the constructor. The app id is read first because the token and event id keys
        /// are formatted per app. The position map is cleared before loading. Any exception is
        /// swallowed, which leaves the list as it was.
        /// </summary>
        public async void SetValues(Activity context, int s1, int s2)
        {
            try
            {
                _context = context;
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                string globleeventid = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                // Convert.ToInt32 turns a null string into 0.
                GlobleEventId = Convert.ToInt32(globleeventid);
                positionIdDict.Clear();
                SetValuesFromDatabase();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// State 1 reloads from the database, and state 2 refreshes from the API when online.
        /// Offline, it reloads local rows, closes the HUD and shows the offline toast; any other
        /// state does nothing.
        /// </summary>
        public void SetValues(int state)
        {
            if (state == 1)
            {
                SetValuesFromDatabase();
            }
            else if (state == 2)
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)Context.GetSystemService(Context.ConnectivityService);
                NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                bool isOnline = activeNetworkInfo != null && activeNetworkInfo.IsConnected;
                if (isOnline)
                {
                    // Not awaited, so SetValues returns before the fetch starts.
                    AddValuesToDatabase();
                }
                else
                {
                    SetValuesFromDatabase();
                    CustomAndHudDialog.Shared.Dismiss();
                    Toast.MakeText(_context, _context.Resources.GetString(Resource.String.offline), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Checks connectivity again because it can be called without SetValues. The catch covers
        /// only starting the work.
        /// </summary>
        public async Task AddValuesToDatabase()
        {
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)Context.GetSystemService(Context.ConnectivityService);
                NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                bool isOnline = activeNetworkInfo != null && activeNetworkInfo.IsConnected;
                if (isOnline)
                {
                    // Task.Run is not awaited, so this method finishes before the API call does.
                    Task.Run(() => GetProgramsFromAPI());
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Toast.MakeText(_context, _context.Resources.GetString(Resource.String.offline), ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                System.Console.WriteLine(ex.Message);
            }
        }


        #region Add data into Database from API
        /// <summary>
        /// Fetches "AllProgram" for the event and moves handling onto the UI thread. Only "success"
        /// leads to a reload; every other result just closes the HUD.
        /// </summary>
        private async Task GetProgramsFromAPI()
        {
            await APIClient.getInstance().GetPrograms(AuthToken, GlobleEventId, "AllProgram").ContinueWith((Task<string> t) =>
            {
                _context.RunOnUiThread(async () =>
                {
                    if (t.Result == "success")
                    {
                        #region UserState GET
                        CustomAndHudDialog.Shared.Dismiss();
                        StateManager stateManager = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_DEVICE_KEY"));
                        // The user-state fetch is awaited, so the rows are rebuilt only after it
                        // completes.
                        await stateManager.GetStateEntityFromServer(AuthToken, GlobleEventId);

                        #endregion
                        // Assumes _context is a ProgramActivity, which is asked to add reminders
                        // after the rows are rebuilt.
                        SetValuesFromDatabase();
                        ((ProgramActivity)_context).AddReminderToMyProgram();
                    }
                    else if (t.Result == "failed" || t.Result == "retry")
                    {
                        CustomAndHudDialog.Shared.Dismiss();
                    }
                    else
                    {
                        CustomAndHudDialog.Shared.Dismiss();
                    }
                });

            });
        }
        #endregion
    }
}
