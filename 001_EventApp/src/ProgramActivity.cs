/*
 * Runs the event's program screen. It has an All list and an optional My Program list in two
 * frames that swap, each with pull-to-refresh, plus tag filtering, a time-zone selector and
 * reminder deep links. OnCreate reads the app id, auth token and event id from secure storage,
 * finds and styles the views, wires the handlers and restores any saved tag filter. OnResume then
 * rebuilds the adapters through Refresh unless isBackFromProgram is set. Three pieces of filter
 * state must stay in step: filterOrAll ("A" or "F"), the per-tag "0"/"1" list filterTags, and the
 * quoted comma-separated SelectedTags string kept in storage. ProgramButtonFormat switches tabs,
 * and static RefreshProgramCount events, subscribed in OnCreate and removed in OnDestroy, keep the
 * My Program count label current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using Plugin.CurrentActivity;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Net;
using Android.Runtime;
using Android.Views.InputMethods;
using Square.Picasso;
using FFImageLoading;
using System.Threading.Tasks;
using EventApp.HelperClasses;
using EventApp.CustomAndHud;
using Xamarin.Essentials;
using static EventApp.HelperClasses.AndroidSecureStorage;
using RenleDex.ChatLib;
using RenleDex.Forms.Models;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Models;

namespace EventApp
{
    /// <summary>
    /// Locked to portrait, so the saved list positions and the measured filter text are never reset
    /// by a rotation restart.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.NoOverlay", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProgramActivity : BaseActivity, ProgramTabAll.IUpdateProgramTags, ITimeZoneSelection
    {
        /// <summary>
        /// Re-entry guards for the two pull-to-refresh handlers. A swipe that arrives while its
        /// flag is true is ignored. The All flag is cleared only in StopReferesh, and the My
        /// Program flag at the end of its own handler.
        /// </summary>
        private bool refreshInProgressAll = false;
        private bool refreshInProgressMyProgram = false;

        private TextView txtSliderIcon, txtHeading;
        private PinnedSectionListView AllProgram, MyProgram;
        private TextView emptyAllList, emptyMyProgramList, txtFilterIcon, txtFilterCount, txtFilterIconRed, clearAllFilterText, clearAllFilterLink, mTxtAddProgIcon;
        private TextView txtselecttimezone, timezoneclosebtn, txtglobetimezoneicon, txttimezoneupicon;
        private ConstraintLayout relativetimezoneselect;
        private SwipeRefreshLayout refresherAll, refresherMyProgram;
        private Button MyProgramBtn, Allbtn;
        private ProgramTabAll ProgramTabAll;
        private ProgramTabMyProgram ProgramTabMyProgram;
        /// <summary>
        /// The event id parsed from secure storage in OnCreate. It keys every SQLClient query, the
        /// time-zone checks and the advertisement.
        /// </summary>
        private int GlobleEventId;
        private ImageView imgAdvertise;
        /// <summary>
        /// Set in OnCreate to the current local time with the seconds dropped by a round trip
        /// through the en-US "f" pattern. For example, 10:15:42 becomes 10:15:00.
        /// </summary>
        DateTime CurrentTime;
        /// <summary>
        /// EnableProgram keeps the raw intent extra as text. Refresh compares it with the exact
        /// string "False", so null or any other value counts as enabled.
        /// </summary>
        string EnableProgram, AuthToken;
        /// <summary>
        /// Last program sync time read from the utility table. If no row exists it keeps its
        /// previous value, which is DateTime.MinValue on first use.
        /// </summary>
        DateTime SqlLastTime;
        System.Globalization.DateTimeFormatInfo fmt;
        EventApp.Models.MenuEvents eventDetails;
        GradientDrawable MyProgramBtnbackgroundGradient, AllbtnbackgroundGradient;
        LinearLayout RltTabMenu, linearLayoutbottom, rltFilterView, RelativeTopNav1;
        RelativeLayout RelativeTopNav2, mRelAddProg;
        RelativeLayout RelativeTopNav;
        FrameLayout frameAll, frameMyProgram;
        FrameLayout programTimezonefragment;
        /// <summary>
        /// One "0"/"1" entry per tag, in the same order as listTags, marking which tags are
        /// selected. The filter dialog uses it to pre-check its boxes and rebuilds it when its
        /// length no longer matches listTags.
        /// </summary>
        List<string> filterTags = new List<string>();
        /// <summary>
        /// "A" shows the full All list through ProgramTabAll; "F" shows the tag-filtered list
        /// through programListSearchAdapter. Refresh, tab switching, item clicks and time-zone
        /// changes all branch on it.
        /// </summary>
        string filterOrAll = "A";
        /// <summary>
        /// Returns false without calling the base implementation, so no view text is added to
        /// accessibility events dispatched through the activity.
        /// </summary>
        public override bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e)
        {
            return false;
        }
        /// <summary>
        /// Adapter for filtered mode. It is built again from the stored SelectedTags string each
        /// time the filtered list is shown, refreshed or clicked, so it only stays until the next
        /// rebuild.
        /// </summary>
        ProgramListSearchAdapter programListSearchAdapter;

        /// <summary>
        /// Localised prefix placed in front of the selected tag names in the filter banner.
        /// </summary>
        string displayingItems = "";

        /// <summary>
        /// Only pushPosition gets -1 here; allIndex, allTop, myIndex and myTop start at the field
        /// default 0. The index/top pairs hold the first visible row and its pixel offset for each
        /// list, saved when leaving a tab or opening an item.
        /// </summary>
        int allIndex, allTop, myIndex, myTop, pushPosition = -1;
        /// <summary>
        /// Static, so the flag is shared with other screens. When true, the next OnResume skips
        /// rebuilding the lists; OnResume then sets it back to false.
        /// </summary>
        public static bool isBackFromProgram;
        public static bool isMyProgramShown;

        /// <summary>
        /// programId, item and statusMyProg remember the last tapped row.
        /// OnProgramFragmentRefreshProgramCount uses them to send an add or remove analytics call
        /// and to flip the status.
        /// </summary>
        private int programId;
        private ProgramItem item;
        private string statusMyProg;
        /// <summary>
        /// Tags for the current event. Their index order defines the filterTags positions and the
        /// integer tags on the dialog checkboxes.
        /// </summary>
        private List<ApplicationInstanceTags> listTags;
        private List<Programs> myProgramItemList;
        private List<Programs> myProgramItemRemindersList;
        /// <summary>
        /// Kept so that OnResume can pass it to Xamarin.Forms.Init when a reminder deep link starts
        /// the chat.
        /// </summary>
        private Bundle _savedInstanceState;
        private int appId;

        /// <summary>
        /// Async void: at the first await, Android carries on to OnStart and OnResume, so
        /// everything after the storage reads finishes later than the lifecycle calls that follow.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.program);
            _savedInstanceState = savedInstanceState;
            SlidingMenu.Mode = SlidingMenuSharp.MenuMode.Left;
            SlidingMenu.TouchModeAbove = SlidingMenuSharp.TouchMode.Fullscreen;
            isBackFromProgram = false;
            // Releases any My Program frame, adapter and list this instance holds and sets them to
            // null before they are looked up again further down.
            if(frameMyProgram!=null)
                            frameMyProgram.Dispose();

                        frameMyProgram = null;

                        if(this.ProgramTabMyProgram!=null)
                            this.ProgramTabMyProgram.Dispose();

                        this.ProgramTabMyProgram = null;

                        if(MyProgram!=null)
                            MyProgram.Dispose();

                        MyProgram = null;

                        // Clearing both come-back positions makes the selection logic in
                        // ProgramButtonFormat and the adapter initialisers fall back to
                        // Utils.programPos and Utils.MyprogramPos.
                        Utils.programComeBackPosition = 0;
                        Utils.MyProgramComeBackPosition = 0;

            #region Code Block
            try
            {
                EnableProgram = Intent.GetStringExtra("EnableProgram");

                // A launch from a reminder carries a ProgramId extra and CameFromReminder equal to
                // "true". OnResume checks the same extras later to open that program's detail
                // page.
                if (!string.IsNullOrEmpty(Intent.GetStringExtra("ProgramId")) && !string.IsNullOrEmpty(Intent.GetStringExtra("CameFromReminder")) && Intent.GetStringExtra("CameFromReminder") == "true")
                {
                    // Convert.ToBoolean returns false for null and throws for text other than
                    // "True" or "False"; the outer catch then shows the message and skips the rest
                    // of the setup.
                    Utils.EnableMyProgram = Convert.ToBoolean(EnableProgram);
                    RemindersHelperClass.SetCameFromReminder(Convert.ToInt32(Intent.GetStringExtra("ProgramId")), true);
                }

                // The current app id is part of every storage key used here, through
                // GetFormattedAppString, so settings stay separate per app instance.
                appId = await GetInstance().GetCurrentAppId();

                AuthToken = await GetInstance().GetString(GetFormattedAppString(appId, "AuthToken"));

                string globleEventId = await GetInstance().GetString(GetFormattedAppString(appId, "GlobalEventId"));

                // Convert.ToInt32 gives 0 for a null string and throws on non-numeric text, which
                // ends the setup through the outer catch.
                GlobleEventId = Convert.ToInt32(globleEventId);

                fmt = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
                DateTime nowTime = DateTime.Now;
                // The "f" pattern has no seconds, so parsing it back gives a minute-precision
                // time.
                CurrentTime = Convert.ToDateTime(nowTime.ToString("f", fmt), fmt);

                txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                emptyAllList = FindViewById<TextView>(Resource.Id.emptyAllList);
                emptyMyProgramList = FindViewById<TextView>(Resource.Id.emptyMyProgramList);

                emptyAllList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                emptyMyProgramList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                imgAdvertise = FindViewById<ImageView>(Resource.Id.imgAdvertise);

                MyProgramBtn = FindViewById<Button>(Resource.Id.MyProgramBtn);
                Allbtn = FindViewById<Button>(Resource.Id.Allbtn);
                AllProgram = FindViewById<PinnedSectionListView>(Resource.Id.AllProgram);
                MyProgram = FindViewById<PinnedSectionListView>(Resource.Id.MyProgram);

                AllProgram.ImportantForAccessibility = ImportantForAccessibility.No;
                MyProgram.ImportantForAccessibility = ImportantForAccessibility.No;

                frameAll = FindViewById<FrameLayout>(Resource.Id.frameAll);
                frameMyProgram = FindViewById<FrameLayout>(Resource.Id.frameMyProgram);

                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                RelativeTopNav1 = FindViewById<LinearLayout>(Resource.Id.RelativeTopNav1);
                RelativeTopNav2 = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav2);

                RltTabMenu = FindViewById<LinearLayout>(Resource.Id.RltTabMenu);
                linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.linearLayoutbottom);
                refresherAll = FindViewById<SwipeRefreshLayout>(Resource.Id.refresherAll);
                refresherMyProgram = FindViewById<SwipeRefreshLayout>(Resource.Id.refresherMyProgram);

                // Icon glyphs on this screen are private-use code points, drawn by the FontAwesome
                // typefaces set on the same views.
                txtSliderIcon.Text = "\uF0C9";
                txtFilterIcon = FindViewById<TextView>(Resource.Id.txtFilterIcon);
                txtFilterIconRed = FindViewById<TextView>(Resource.Id.txtFilterIconRed);
                txtFilterCount = FindViewById<TextView>(Resource.Id.txtFilterCount);

                txtFilterIcon.Text = "\uF0B0";
                txtFilterIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtFilterIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                clearAllFilterText = FindViewById<TextView>(Resource.Id.clearAllFilterText);
                rltFilterView = FindViewById<LinearLayout>(Resource.Id.rltFilterView);
                txtFilterCount = FindViewById<TextView>(Resource.Id.txtFilterCount);
                displayingItems = Resources.GetString(Resource.String.str_Displaing_programs);


                mTxtAddProgIcon = FindViewById<TextView>(Resource.Id.mTxtAddProgIcon);
                mRelAddProg = FindViewById<RelativeLayout>(Resource.Id.mRelAddProg);

                // Order matters: InitTimeZoneViews fills the fields that the typeface and text
                // steps then use. Called in another order, they would hit null fields.
                InitTimeZoneViews();
                SetTypefaceforTimezoneViews();
                SetTextForTimeZoneViews();

                // The chevron is shown only when TimeZoneHelper reports that the event's zone
                // differs from the device zone. The click handler below returns early in the
                // opposite case.
                if(!TimeZoneHelper.IsEqualsToLocalTimeZone(GlobleEventId))
                    txttimezoneupicon.Visibility = ViewStates.Visible;
                else
                    txttimezoneupicon.Visibility = ViewStates.Gone;

                relativetimezoneselect.Click += Relativetimezoneselect_Click;

                mTxtAddProgIcon.Text = "\uF067";
                mTxtAddProgIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                mTxtAddProgIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                Allbtn.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                MyProgramBtn.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));

                txtSliderIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                ImageView bm = FindViewById<ImageView>(Resource.Id.left_drawer_button);
                // The drawer button takes the navigation bar's vertical size from Util as its
                // height.
                Point size = Util.GetNavigationBarSize(Android.App.Application.Context);

                bm.LayoutParameters.Height = size.Y;

                // The advertisement uses the same event id and auth token as the rest of the
                // screen; the second argument is passed as null.
                Util.GenerateAdvertisement(this, null, GlobleEventId, imgAdvertise, linearLayoutbottom, AuthToken);

                #region RefreshSetter

                refresherAll.SetColorSchemeColors(Resource.Color.color_track, Resource.Color.color_trackandroid, Resource.Color.color_program, Resource.Color.color_programandroid);
                // Both refresh layouts get the same colour scheme, and each one has its own
                // handler and re-entry flag.
                refresherAll.Refresh += HandleRefreshAll;

                refresherMyProgram.SetColorSchemeColors(Resource.Color.color_track, Resource.Color.color_trackandroid, Resource.Color.color_program, Resource.Color.color_programandroid);
                refresherMyProgram.Refresh += HandleRefreshMyProgram;

                #endregion

                // The button backgrounds must be GradientDrawable shapes. A failed cast is
                // swallowed, the gradient fields stay null and the buttons keep their layout
                // styling.
                try
                {
                    MyProgramBtnbackgroundGradient = (GradientDrawable)MyProgramBtn.Background;
                    AllbtnbackgroundGradient = (GradientDrawable)Allbtn.Background;

                    // The All button starts out selected. On a dark top bar it uses the bar
                    // colour, otherwise the bar's foreground colour. My Program gets fixed grey
                    // fill and text. ProgramButtonFormat repeats this rule when tabs change.
                    if (Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        AllbtnbackgroundGradient.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                        Allbtn.SetTextColor(Color.White);

                        MyProgramBtnbackgroundGradient.SetColor((int)Color.ParseColor("#D8D8D8"));
                        MyProgramBtn.SetTextColor(Color.ParseColor("#727272"));
                    }
                    else
                    {
                        AllbtnbackgroundGradient.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
                        Allbtn.SetTextColor(Color.White);

                        MyProgramBtnbackgroundGradient.SetColor((int)Color.ParseColor("#D8D8D8"));
                        MyProgramBtn.SetTextColor(Color.ParseColor("#727272"));
                    }
                }
                catch (Exception)
                {

                }


                try
                {
                    AllProgram.ItemClick += OnAllListItemClick;
                    MyProgram.ItemClick += OnMyProgramListItemClick;
                    // ProgramButtonFormat branches only on the number: 1 is the All tab and 5 is
                    // the My Program tab. The string argument is not read.
                    Allbtn.Click += delegate {
                        ProgramButtonFormat(1, "AllProgram");
                    };
                    MyProgramBtn.Click += delegate {
                        ProgramButtonFormat(5, "MyProgram");
                    };
                    txtSliderIcon.Click += delegate
                    {
                        Toggle();
                    };

                    // Static events keep a reference to this activity until the handlers are
                    // removed. Every subscription here has a matching removal in OnDestroy, and
                    // the two lists must stay in step.
                    ProgramTabAll.RefreshProgramCount += OnRefreshProgramCount;
                    EventApp.ProgramTabMyProgram.RefreshProgramCount += OnRefreshProgramCount;
                    ProgramFragment.RefreshProgramCount += OnProgramFragmentRefreshProgramCount;
                    TrackItemAdapter.RefreshProgramCount += OnRefreshProgramCount;
                    ProgramListSearchAdapter.RefreshProgramCount += OnRefreshProgramCount;

                    int findTagsCount = 0;
                    // With no tags for the event, the filter icon is hidden, so the filter dialog
                    // cannot be opened.
                    listTags = SQLClient.getInstance().GetAllTagsForEvent(GlobleEventId);
                    if (listTags.Count == 0)
                        txtFilterIcon.Visibility = ViewStates.Gone;
                    else
                        txtFilterIcon.Visibility = ViewStates.Visible;

                    // SelectedTags has the form written by the dialog's OK handler, for example
                    // "'12','20'". An empty or missing value means no saved filter.
                    string findTagsCheck = await GetInstance().GetString(GetFormattedAppString(appId, "SelectedTags"));

                    if (!string.IsNullOrEmpty(findTagsCheck))
                    {
                        string[] tagIds = findTagsCheck.Split(',');
                        filterTags.Clear();
                        // Builds filterTags from the saved ids. For tags 12, 15, 20 and saved
                        // "'12','20'", the result is ["1","0","1"] and findTagsCount is 2. Saved
                        // ids that are not among the event's tags are not counted.
                        for (int i = 0; i < listTags.Count; i++)
                        {
                            string v = "0";
                            for (int j = 0; j < tagIds.Length; j++)
                            {
                                string aString = tagIds[j].ToString().Replace("'", "").Trim();
                                if (listTags[i].Id.ToString() == aString)
                                {
                                    v = "1";
                                    findTagsCount++;
                                }
                            }
                            filterTags.Add(v);
                        }

                        rltFilterView.Visibility = ViewStates.Visible;
                        txtFilterCount.Visibility = ViewStates.Visible;
                        txtFilterIconRed.Visibility = ViewStates.Visible;
                        txtFilterCount.Text = findTagsCount.ToString();
                        Allbtn.Text = Resources.GetString(Resource.String.str_All_Filtered);

                        var filteredTagsName = new StringBuilder("");
                        var tagsnamechk = findTagsCheck.Replace("'", "");
                        // Quotes are removed before splitting, so each part is compared as plain
                        // digits with Id.ToString(). Ids with no matching tag add an empty name
                        // followed by a separator.
                        string[] tagIds1 = tagsnamechk.Split(',');
                        for (int i = 0; i < tagIds1.Length; i++)
                        {
                            var a = listTags.Where(x => x.Id.ToString() == tagIds1[i]).ToList();
                            filteredTagsName.Append((listTags.FirstOrDefault(x => x.Id.ToString() == tagIds1[i]) != null ? listTags.FirstOrDefault(x => x.Id.ToString() == tagIds1[i]).TagName : string.Empty));
                            filteredTagsName.Append(" , ");
                        }
                        // Remove(Length - 3, 2) takes out the " ," of the last separator. For
                        // example, "A , B , " becomes "A , B ".
                        if (filteredTagsName.ToString().EndsWith(" , "))
                        {
                            filteredTagsName.Remove(filteredTagsName.Length - 3, 2);
                        }
                        clearAllFilterText.Text = displayingItems + " " + filteredTagsName.ToString();

                        // Long banner text wraps to at most two lines and is cut with an ellipsis
                        // at the end.
                        clearAllFilterText.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
                        clearAllFilterText.SetSingleLine(false);
                        clearAllFilterText.SetMaxLines(2);
                    }

                    var clicktext = Resources.GetString(Resource.String.str_clear);
                    clearAllFilterLink = FindViewById<TextView>(Resource.Id.clearAllFilterLink);
                    SpannableString content = new SpannableString(clicktext);
                    clearAllFilterLink.TextFormatted = content;

                    Android.Graphics.Color toapbarbackgroundcolor = Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor);
                    if (!Util.IsColorDark(toapbarbackgroundcolor))
                    {
                        toapbarbackgroundcolor = Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor);
                    }
                    CustomClickableSpan Clickablefilteritem = new CustomClickableSpan(toapbarbackgroundcolor);
                    // The underline covers the whole localised "clear" text. UserShift is the span
                    // flag used here.
                    content.SetSpan(new UnderlineSpan(), 0, clicktext.Length, SpanTypes.UserShift);
                    clearAllFilterLink.SetTypeface(null, TypefaceStyle.BoldItalic);
                    clearAllFilterLink.TextFormatted = content;
                    clearAllFilterLink.Visibility = ViewStates.Visible;
                    // Clearing the filter hides the banner, count and red icon, puts the full list
                    // back, shows the time-zone bar only if a zone is assigned and the list has
                    // rows, and stores an empty SelectedTags. findTagsCheck is a captured local,
                    // so setting it here also changes what the dialog's OK handler starts from.
                    clearAllFilterLink.Click += delegate
                    {
                        rltFilterView.Visibility = ViewStates.Gone;
                        Allbtn.Text = Resources.GetString(Resource.String.str_all);
                        txtFilterCount.Visibility = ViewStates.Gone;
                        txtFilterIconRed.Visibility = ViewStates.Gone;
                        for (int i = 0; i < listTags.Count; i++)
                        {
                            filterTags.Add("0");
                        }
                        ProgramTabAll.SetValues(this, 2);
                        AllProgram.Adapter = ProgramTabAll;
                        if (TimeZoneHelper.HasTimeZoneAssigned(GlobleEventId))
                        {
                            if (!ProgramTabAll.IsEmpty)
                                relativetimezoneselect.Visibility = ViewStates.Visible;
                        }
                        filterOrAll = "A";
                        findTagsCheck = "";
                        int currentAppId = GetInstance().GetCurrentAppId().Result;

                        GetInstance().SetString(GetFormattedAppString(currentAppId, "SelectedTags"), findTagsCheck);
                    };

                    // The filter dialog is built in code each time it opens: a vertical scroll of
                    // one checkbox per tag, then an underlined Clear link, then OK and Cancel.
                    txtFilterIcon.Click += delegate (object sender, EventArgs e)
                    {
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);

                        LinearLayout layoutContainer = new LinearLayout(this);

#pragma warning disable CS0618 // Type or member is obsolete
                        builder.SetTitle(Resources.GetString(Resource.String.str_filterby));
#pragma warning restore CS0618 // Type or member is obsolete

                        layoutContainer.Orientation = Orientation.Vertical;
                        LinearLayout.LayoutParams parametersScrollCheck = new LinearLayout.LayoutParams(
                            ViewGroup.LayoutParams.MatchParent,
                            ViewGroup.LayoutParams.MatchParent);
                        parametersScrollCheck.TopMargin = 40;
                        LinearLayout layoutTag = new LinearLayout(this);
                        layoutTag.Id = 2000;
                        layoutTag.Orientation = Orientation.Vertical;
                        ScrollView checkBoxScrollView = new ScrollView(this);
                        checkBoxScrollView.LayoutParameters = parametersScrollCheck;
                        // If filterTags is missing or its length differs from listTags, for
                        // example after the tag list changed, it is reset to all "0" so that the
                        // index lookups below stay in range.
                        if (filterTags == null || filterTags.Count != listTags.Count)
                        {
                            filterTags.Clear();
                            for (int i = 0; i < listTags.Count; i++)
                            {
                                filterTags.Add("0");
                            }
                        }
                        for (int i = 0; i < listTags.Count; i++)
                        {
                            CheckBox checkbox = new CheckBox(this);

                            // where text box is the text to display in the control.
                            checkbox.Text = listTags[i].TagName;
                            // Each box carries its listTags index as its tag. The Clear and OK
                            // handlers find the box for tag i through FindViewWithTag(i).
                            checkbox.Tag = i;
                            checkbox.SetTextSize(ComplexUnitType.Sp, 18);
                            checkbox.SetPadding(5, 5, 5, 8);

                            // add the check box to the content view.
                            layoutTag.AddView(checkbox);
                            if (filterTags != null && filterTags.Count == listTags.Count)
                            {
                                // Boxes are pre-checked from filterTags, so the dialog opens with
                                // the current selection.
                                if (filterTags[i] == "1")
                                    checkbox.Checked = true;
                                else
                                    checkbox.Checked = false;
                            }
                        }

                        LinearLayout layout = new LinearLayout(this);
                        LinearLayout.LayoutParams parameters = new LinearLayout.LayoutParams(
                               ViewGroup.LayoutParams.MatchParent,
                              ViewGroup.LayoutParams.MatchParent);
                        parameters.TopMargin = 40;
                        parameters.BottomMargin = 40;
                        parameters.LeftMargin = 60;
                        layout.LayoutParameters = parameters;

                        TextView textView = new TextView(this);
                        SpannableString clearContent = new SpannableString(clicktext);
                        clearContent.SetSpan(new UnderlineSpan(), 0, clicktext.Length, 0);
                        textView.SetTypeface(null, TypefaceStyle.BoldItalic);
                        textView.SetTextColor(Color.White);
                        textView.TextFormatted = clearContent;
                        textView.TextSize = 18;
                        textView.Top = 100;
                        textView.Bottom = 100;
                        layout.AddView(textView);

                        // The in-dialog Clear only unchecks the boxes and zeroes filterTags.
                        // Nothing is stored until OK is pressed.
                        textView.Click += (object sndr, EventArgs evnt) =>
                        {
                            for (int i = 0; i < listTags.Count; i++)
                            {
                                var listData = layoutTag.FindViewWithTag(i) as CheckBox;
                                filterTags[i] = "0";
                                if (listData != null)
                                    listData.Checked = false;
                            }
                        };

                        layoutTag.AddView(layout);
                        checkBoxScrollView.AddView(layoutTag);
                        layoutContainer.AddView(checkBoxScrollView);
                        builder.SetView(layoutContainer);
                        // OK rebuilds the selection from the checked boxes. For boxes 0 and 2 with
                        // ids 12 and 20, findTagsCheck becomes "'12','20'," and then "'12','20'"
                        // once the trailing comma is cut, count is 2, and filterTags becomes
                        // ["1","0","1"].
                        builder.SetPositiveButton(Resources.GetString(Resource.String.str_ok), delegate (object sndr, DialogClickEventArgs evnt)
                        {
                            filterOrAll = "F";
                            rltFilterView.Visibility = ViewStates.Visible;
                            Allbtn.Text = Resources.GetString(Resource.String.str_All_Filtered);
                            txtFilterCount.Visibility = ViewStates.Visible;
                            txtFilterIconRed.Visibility = ViewStates.Visible;
                            int count = 0;
                            findTagsCheck = string.Empty;
                            for (int i = 0; i < listTags.Count; i++)
                            {
                                filterTags[i] = "0";
                                var listData = layoutTag.FindViewWithTag(i) as CheckBox;
                                if (listData != null && listData.Checked)
                                {
                                    findTagsCheck += "'" + listTags.ElementAt(i).Id.ToString() + "',";
                                    count++;
                                    filterTags[i] = "1";
                                }
                            }
                            txtFilterCount.Text = count.ToString();
                            if (findTagsCheck.EndsWith(","))
                            {
                                findTagsCheck = findTagsCheck.Remove(findTagsCheck.Length - 1);
                            }
                            // Only a non-empty selection builds a new search adapter and hides the
                            // My Program list. The time-zone bar then follows that adapter's row
                            // count.
                            if (!string.IsNullOrWhiteSpace(findTagsCheck))
                            {
                                programListSearchAdapter = new ProgramListSearchAdapter(this, 0, findTagsCheck);
                                AllProgram.Adapter = programListSearchAdapter;
                                AllProgram.Visibility = ViewStates.Visible;
                                MyProgram.Visibility = ViewStates.Gone;
                                // set the visibility of Time Zone view
                                HandleTimeZoneVisibilityforFilteredList();
                            }
                            var filteredTagsStr = new StringBuilder("");
                            var tagsnamechk = findTagsCheck.Replace("'", "");
                            string[] tagIdsLst = tagsnamechk.Split(',');
                            for (int i = 0; i < tagIdsLst.Length; i++)
                            {
                                var a = listTags.Where(x => x.Id.ToString() == tagIdsLst[i]).ToList();
                                filteredTagsStr.Append((listTags.FirstOrDefault(x => x.Id.ToString() == tagIdsLst[i]) != null ? listTags.FirstOrDefault(x => x.Id.ToString() == tagIdsLst[i]).TagName : string.Empty));
                                filteredTagsStr.Append(" , ");
                            }
                            if (filteredTagsStr.ToString().EndsWith(" , "))
                            {
                                filteredTagsStr.Remove(filteredTagsStr.Length - 3, 2);
                            }
                            clearAllFilterText.Text = displayingItems + " " + filteredTagsStr.ToString();

                            clearAllFilterText.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
                            clearAllFilterText.SetSingleLine(false);
                            clearAllFilterText.SetMaxLines(2);
                            // The selection is stored under the current app id, so the next
                            // OnCreate or refresh reads the same filter back.
                            int currentAppId = GetInstance().GetCurrentAppId().Result;

                            GetInstance().SetString(GetFormattedAppString(currentAppId, "SelectedTags"), findTagsCheck);
                            // Pressing OK with no box checked undoes the filtered view: banner and
                            // counters are hidden, filterTags is filled with "0" entries, the full
                            // list is restored and filterOrAll goes back to "A".
                            if (count == 0)
                            {
                                rltFilterView.Visibility = ViewStates.Gone;
                                Allbtn.Text = Resources.GetString(Resource.String.str_all);
                                txtFilterCount.Visibility = ViewStates.Gone;
                                txtFilterIconRed.Visibility = ViewStates.Gone;
                                for (int i = 0; i < listTags.Count; i++)
                                {
                                    filterTags.Add("0");
                                }
                                ProgramTabAll.SetValues(this, 2);
                                AllProgram.Adapter = ProgramTabAll;
                                filterOrAll = "A";
                            }
                            // Announces the filter change for accessibility services after the
                            // list has been swapped.
                            Util.AnnounceTheEvent(this, Resources.GetString(Resource.String.announce_filterby));
                        });
                        // Cancel leaves the stored selection and the shown list as they were.
                        builder.SetNegativeButton(Resources.GetString(Resource.String.str_cancel), delegate
                        {
                        });
                        builder.Show();
                    };

                    // Starts in filtered mode when a saved selection exists. The filtered adapter
                    // replaces ProgramTabAll on the All list straight away.
                    if (!string.IsNullOrEmpty(findTagsCheck))
                    {
                        programListSearchAdapter = new ProgramListSearchAdapter(this, 0, findTagsCheck);
                        AllProgram.Adapter = programListSearchAdapter;
                        AllProgram.Visibility = ViewStates.Visible;
                        MyProgram.Visibility = ViewStates.Gone;
                        filterOrAll = "F";
                    }

                    // Screen-view analytics runs on a pool thread and is not awaited, so a slow
                    // call does not hold up the UI.
                    Task.Run(() =>
                    {
                        AnalyticsClient.Instance.TrackViewAppear("Program", GlobleEventId, AuthToken);
                    });
                }
                catch (Exception)
                {
                }

                mRelAddProg.Click += OpenAddMyProgramScreen;
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                System.Console.WriteLine("oncreate program : " + ex.Message);
            }

            #endregion
        }

        //For filted list we need to check the adapter's list later
        private void HandleTimeZoneVisibilityforFilteredList()
        {
            if(!TimeZoneHelper.HasTimeZoneAssigned(GlobleEventId))
            {
                relativetimezoneselect.Visibility = ViewStates.Gone;
            }
            else
            {
                if(programListSearchAdapter != null && programListSearchAdapter.Count == 0)
                    relativetimezoneselect.Visibility = ViewStates.Gone;
                else
                    relativetimezoneselect.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Builds the bar caption from the localised prefix, a zone name and the localised "time"
        /// suffix. Utils.ShowProgramsInLocalTimeZone chooses between the device zone and the
        /// event's IANA display name. It is called again after every zone change.
        /// </summary>
        private void SetTextForTimeZoneViews()
        {
            txtselecttimezone = FindViewById<TextView>(Resource.Id.txtselecttimezone);
            var eventdetails = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);

            //We only support iana timezone names
            string eventTimeZoneName = Resources.GetString(Resource.String.str_display_programs_in) + " " + eventdetails.TimeZoneIanaDisplayName + " " + Resources.GetString(Resource.String.str_time);
            // Underscores in the device zone id become spaces. For example, "America/New_York" is
            // shown as "America/New York".
            string timeZoneName = TimeZoneInfo.Local.Id.Replace('_', ' ');
            string localTimeZoneName = Resources.GetString(Resource.String.str_display_programs_in) + " " + timeZoneName + " " + Resources.GetString(Resource.String.str_time);
            if (Utils.ShowProgramsInLocalTimeZone)
                txtselecttimezone.Text = localTimeZoneName;
            else
                txtselecttimezone.Text = eventTimeZoneName;

            txtglobetimezoneicon.Text = "\uF0AC";
            txttimezoneupicon.Text = "\uF078";
        }

        private void SetTypefaceforTimezoneViews()
        {
            txtselecttimezone.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
            txtglobetimezoneicon.SetTypeface(FontFactory.GetFontAwesomeFive(this), TypefaceStyle.Normal);
            txttimezoneupicon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
        }

        /// <summary>
        /// Must run before SetTypefaceforTimezoneViews and SetTextForTimeZoneViews, which use these
        /// fields.
        /// </summary>
        private void InitTimeZoneViews()
        {
            relativetimezoneselect = FindViewById<ConstraintLayout>(Resource.Id.relativetimezoneselect);
            programTimezonefragment = FindViewById<FrameLayout>(Resource.Id.programTimezonefragment);
            txtselecttimezone = FindViewById<TextView>(Resource.Id.txtselecttimezone);
            txtglobetimezoneicon = FindViewById<TextView>(Resource.Id.txtglobetimezoneicon);
            txttimezoneupicon = FindViewById<TextView>(Resource.Id.txttimezoneupicon);
        }

        /// <summary>
        /// Does nothing when the event zone equals the device zone. Otherwise it opens the overlay
        /// with this activity as its ITimeZoneSelection, and the overlay's choice comes back
        /// through onSelectedEventTimeZone or onSelectedLocalTimeZone.
        /// </summary>
        private void Relativetimezoneselect_Click(object sender, EventArgs e)
        {
            if (TimeZoneHelper.IsEqualsToLocalTimeZone(GlobleEventId))
                return;
            var overlayFragment = new ProgramOverlayFragment(this, relativetimezoneselect, programTimezonefragment, this, GlobleEventId);
            overlayFragment.SetStyle((int)DialogFragmentStyle.Normal, Resource.Style.DialogFragmentTheme);
            overlayFragment.Show(SupportFragmentManager.BeginTransaction(), "mydialog");
        }

        /// <summary>
        /// The add-program entry point is visible only on the My Program tab and only when
        /// Utils.SelfAddProgram is set.
        /// </summary>
        private void OpenAddMyProgramScreen(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(AddMyProgramActivity));
            this.StartActivity(intent);
        }

        /// <summary>
        /// The string argument is ignored. Every source event just makes the My Program count be
        /// read again.
        /// </summary>
        void OnRefreshProgramCount(string xxx)
        {
            IncrementMyProgramCount();
        }

        /// <summary>
        /// Raised after a program is toggled in the detail fragment. It clears both back flags so
        /// that the next resume rebuilds the lists, then sends an add or remove analytics call for
        /// the last tapped program based on statusMyProg and flips it. For example, "1" sends a
        /// removal and becomes "0"; any other value sends an add and becomes "1".
        /// </summary>
        void OnProgramFragmentRefreshProgramCount(string xxx)
        {
            IncrementMyProgramCount();

            isBackFromProgram = false;
            TrackItemActivity.isBack = false;

            if (statusMyProg == "1")
            {
                EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackRemoveFromMyProgram(programId, AuthToken);
                statusMyProg = "0";
            }
            else
            {
                EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackAddToMyProgram(programId, AuthToken);
                statusMyProg = "1";
            }
        }

        /// <summary>
        /// Removes every static subscription made in OnCreate, so the static events stop holding
        /// this instance.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ProgramTabAll.RefreshProgramCount -= OnRefreshProgramCount;
            EventApp.ProgramTabMyProgram.RefreshProgramCount -= OnRefreshProgramCount;
            ProgramFragment.RefreshProgramCount -= OnProgramFragmentRefreshProgramCount;
            TrackItemAdapter.RefreshProgramCount -= OnRefreshProgramCount;
            ProgramListSearchAdapter.RefreshProgramCount -= OnRefreshProgramCount;
        }

        /// <summary>
        /// Despite the name, it counts from scratch: the My Program rows for the event are read
        /// from the database and shown as the localised label followed by " (n)". For example,
        /// three saved items give " (3)". Errors leave the label unchanged.
        /// </summary>
        public void IncrementMyProgramCount()
        {
            try
            {
                List<Programs> mylist = SQLClient.getInstance().GetMyProgramList(GlobleEventId);
                MyProgramBtn.Text = Resources.GetString(Resource.String.str_my_program3) + " (" + mylist.Count().ToString() + ")";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lists are rebuilt on each resume unless isBackFromProgram was set elsewhere; the flag is
        /// then cleared so that only one resume is skipped.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            try
            {
                if (!isBackFromProgram)
                    await Refresh();
                ProgramActivity.isBackFromProgram = false;

                int lineCount = 0;
                var lo = clearAllFilterText.Layout;
                if (lo != null)
                {
                    lineCount = lo.LineCount;
                    if (lineCount > 0)
                    {
                        int ellipsisCount = lo.GetEllipsisCount(lineCount - 1);
                    }
                }

                var mFilterLayoutWidth = rltFilterView.Width;

                var mEllipsize = clearAllFilterText.Ellipsize;

                // Deep link from a reminder: switch to My Program, order the user's items by time
                // and then title, and open the detail pager at that item.
                if (RemindersHelperClass.GetCameFromProgram(Convert.ToInt32(Intent.GetStringExtra("ProgramId"))) && !string.IsNullOrEmpty(Intent.GetStringExtra("CameFromReminder")) && Intent.GetStringExtra("CameFromReminder") == "true")
                {
                    ProgramButtonFormat(5, "MyProgram");

                    int mProgramItemId = Convert.ToInt32(Intent.GetStringExtra("ProgramId"));
                    List<Programs> myPrograms = SQLClient.getInstance().GetMyProgramList(GlobleEventId);

                    myPrograms = myPrograms.OrderBy(x => x.dateTime).ThenBy(x => x.Title).ToList();

                    Intent intent = new Intent(this, typeof(ProgramDetailsSlideActivity));
                    // IndexId is 1-based. For items at 9:00 "B", 9:00 "A" and 10:00 "C", the
                    // sorted order is A, B, C and item C is sent as "3". An id not in the list
                    // gives FindIndex -1, so "0" is sent and the Title lookup below throws into
                    // the catch.
                    intent.PutExtra("IndexId", (myPrograms.FindIndex(x => x.programItemId == mProgramItemId) + 1).ToString());
                    intent.PutExtra("ProgramId", mProgramItemId.ToString());
                    intent.PutExtra("ActivityType", "MyProgram");
                    intent.PutExtra("Title", myPrograms.FirstOrDefault(x => x.programItemId == mProgramItemId).Title);
                    intent.PutExtra("StartDate", myPrograms.FirstOrDefault(x => x.programItemId == mProgramItemId).StartDate.ToString());
                    intent.PutExtra("CameFromReminder", "true");
                    StartActivity(intent);

                    // Clearing the reminder flag stops later resumes from opening the same detail
                    // page again.
                    RemindersHelperClass.SetCameFromReminder(mProgramItemId, false);

                    // Xamarin.Forms is started only if needed, before the chat start message is
                    // published through MessagingCenter.
                    if (!Xamarin.Forms.Forms.IsInitialized)
                    {
                        Xamarin.Forms.Forms.Init(this, _savedInstanceState);
                    }

                    ChatHelperDroid.isAppStarted = true;
                    Xamarin.Forms.MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Enable Program or not :" + ex.Message);
            }
        }

        /// <summary>
        /// The pool-thread lambda only chooses a branch. All adapter and view work is posted back
        /// with RunOnUiThread, and the await finishes without waiting for those posted actions to
        /// run.
        /// </summary>
        async Task Refresh()
        {
            try
            {
                await Task.Run(() =>
                {
                    // When EnableProgram is exactly "False", only the All list is built, the tab
                    // bar is hidden and the All list scrolls back to the saved allIndex and
                    // allTop. Otherwise both lists are built and the My Program count is
                    // refreshed.
                    if (EnableProgram == "False")
                    {
                        RunOnUiThread(() =>
                        {
                            initializeAllAdapter();
                            RltTabMenu.Visibility = ViewStates.Gone;
                            AllProgram.SetSelectionFromTop(allIndex, allTop);
                        });
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            initializeMyProgramAdapter();
                            initializeAllAdapter();
                            RltTabMenu.Visibility = ViewStates.Visible;
                            IncrementMyProgramCount();
                        });
                    }
                });
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Pull-to-refresh for My Program. The list is reloaded in mode 2, the empty-state view is
        /// swapped, and the spinner stays on for at least 500 ms before both the spinner and the
        /// re-entry flag are cleared.
        /// </summary>
        async void HandleRefreshMyProgram(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgressMyProgram)
                {
                    refreshInProgressMyProgram = true;
                    refresherMyProgram.Refreshing = true;

                    this.ProgramTabMyProgram.SetValues(2);
                    MyProgram.Adapter = this.ProgramTabMyProgram;
                    if (ProgramTabMyProgram.IsEmpty)
                    {

                        MyProgram.Visibility = ViewStates.Gone;
                        emptyMyProgramList.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        MyProgram.Visibility = ViewStates.Visible;
                        emptyMyProgramList.Visibility = ViewStates.Gone;
                    }


                    MyProgram.EmptyView = emptyMyProgramList;
                    MyProgram.InvalidateViews();
                    ProgramTabMyProgram.NotifyDataSetChanged();

                    await Task.Delay(500);
                    refreshInProgressMyProgram = false;
                    if (refresherMyProgram != null)
                        refresherMyProgram.Refreshing = false;
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Pull-to-refresh for All. The spinner and the re-entry flag stay set here and are cleared
        /// in StopReferesh. In filtered mode ProgramTabAll is still reloaded before a new search
        /// adapter is built from the stored tags.
        /// </summary>
        async void HandleRefreshAll(object sender, EventArgs e)
        {
            try
            {
                if (!refreshInProgressAll)
                {
                    refreshInProgressAll = true;
                    refresherAll.Refreshing = true;
                    if (filterOrAll == "A")
                    {
                        await this.ProgramTabAll.SetValues(this, 2);
                        AllProgram.Adapter = this.ProgramTabAll;
                    }
                    else
                    {
                        await this.ProgramTabAll.SetValues(this, 2);
                        var findTags = await GetInstance().GetString(GetFormattedAppString(appId, "SelectedTags"));

                        programListSearchAdapter = new ProgramListSearchAdapter(this, 0, findTags);
                        AllProgram.Adapter = programListSearchAdapter;
                    }
                    AllProgram.EmptyView = emptyAllList;
                    AllProgram.InvalidateViews();
                    ProgramTabAll.NotifyDataSetChanged();

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ends the All refresh: clears the flag and spinner, then sets the time-zone bar from
        /// whichever adapter is showing. In mode "A" that is ProgramTabAll being non-empty; in mode
        /// "F" it is the search adapter's row count. Both also need an assigned zone.
        /// </summary>
        public void StopReferesh()
        {
            refreshInProgressAll = false;
            if (refresherAll != null)
                refresherAll.Refreshing = false;
            //also see if all the elements of view have been loaded, and hide the time zone selector view if no elements will show
            if(filterOrAll == "A")
            {
                if(TimeZoneHelper.HasTimeZoneAssigned(GlobleEventId) && !ProgramTabAll.IsEmpty)
                    relativetimezoneselect.Visibility = ViewStates.Visible;
                else
                    relativetimezoneselect.Visibility = ViewStates.Gone;
            }
            else
            {
                if(TimeZoneHelper.HasTimeZoneAssigned(GlobleEventId))
                    if(programListSearchAdapter.Count > 0)
                        relativetimezoneselect.Visibility = ViewStates.Visible;
                    else
                        relativetimezoneselect.Visibility = ViewStates.Gone;
                else
                    relativetimezoneselect.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Async void tab switch. Any BtnId other than 1 or 5 does nothing, and errors inside are
        /// swallowed.
        /// </summary>
        public async void ProgramButtonFormat(int BtnId, String BtnType)
        {
            try
            {
                if (BtnId == 1)
                {
                    // Saves the outgoing list's position as first visible index plus pixel offset.
                    // For example, row 7 with its top at -20 and no padding gives myIndex 7 and
                    // myTop -20. An empty list gives an offset of 0.
                    myIndex = MyProgram.FirstVisiblePosition;
                    View v = MyProgram.GetChildAt(0);
                    myTop = (v == null) ? 0 : (v.Top - MyProgram.PaddingTop);

                    frameMyProgram.Visibility = ViewStates.Gone;
                    frameAll.Visibility = ViewStates.Visible;
                    RelativeTopNav.Visibility = ViewStates.Visible;
                    RelativeTopNav2.Visibility = ViewStates.Visible;

                    if (Utils.SelfAddProgram)
                        mRelAddProg.Visibility = ViewStates.Gone;

                    if (Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        AllbtnbackgroundGradient.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                        Allbtn.SetTextColor(Color.White);

                        MyProgramBtnbackgroundGradient.SetColor((int)Color.ParseColor("#D8D8D8"));
                        MyProgramBtn.SetTextColor(Color.ParseColor("#727272"));
                    }
                    else
                    {
                        AllbtnbackgroundGradient.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
                        Allbtn.SetTextColor(Color.White);

                        MyProgramBtnbackgroundGradient.SetColor((int)Color.ParseColor("#D8D8D8"));
                        MyProgramBtn.SetTextColor(Color.ParseColor("#727272"));
                    }

                    // In filtered mode the All frame shows a new search adapter built from the
                    // stored tags; otherwise it shows ProgramTabAll reloaded in mode 1, with the
                    // banner hidden.
                    if (filterOrAll == "F")
                    {
                        rltFilterView.Visibility = ViewStates.Visible;
                        var findTags = await GetInstance().GetString(GetFormattedAppString(appId, "SelectedTags"));

                        programListSearchAdapter = new ProgramListSearchAdapter(this, 0, findTags);
                        AllProgram.Adapter = programListSearchAdapter;
                    }
                    else
                    {
                        rltFilterView.Visibility = ViewStates.Gone;
                        await this.ProgramTabAll.SetValues(this, 1);
                        AllProgram.Adapter = this.ProgramTabAll;
                    }

                    // The empty state is chosen from ProgramTabAll even when the search adapter is
                    // showing. The filtered-mode call below then sets the time-zone bar again from
                    // the search adapter.
                    if (ProgramTabAll.IsEmpty)
                    {
                        AllProgram.Visibility = ViewStates.Gone;
                        emptyAllList.Visibility = ViewStates.Visible;
                        relativetimezoneselect.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        AllProgram.Visibility = ViewStates.Visible;
                        emptyAllList.Visibility = ViewStates.Gone;
                    }
                    if (filterOrAll == "F")
                    {
                        //Search list
                        HandleTimeZoneVisibilityforFilteredList();
                    }

                    AllProgram.EmptyView = emptyAllList;
                    AllProgram.InvalidateViews();
                    ProgramTabAll.NotifyDataSetChanged();

                    isMyProgramShown = false;

                    // Restores the position: a come-back value of 1 means the top, any other
                    // non-zero value is used as the row index. With no come-back value,
                    // Utils.programPos is used, moved up one row when isItemNotFirstInTrack
                    // reports that row as not first in its track. For example, 5 becomes 4.
                    if (Utils.programComeBackPosition != 0)
                    {
                        if (Utils.programComeBackPosition == 1)
                            AllProgram.SetSelection(0);
                        else
                            AllProgram.SetSelection(Utils.programComeBackPosition);
                    }
                    else
                    {
                        if (Utils.programPos != 0)
                        {
                            if (ProgramTabAll.isItemNotFirstInTrack(Utils.programPos))
                                AllProgram.SetSelection(Utils.programPos - 1);
                            else
                                AllProgram.SetSelection(Utils.programPos);
                        }
                        else
                            AllProgram.SetSelection(Utils.programPos);
                    }
                    if (TimeZoneHelper.HasTimeZoneAssigned(GlobleEventId) && !ProgramTabAll.IsEmpty)
                        relativetimezoneselect.Visibility = ViewStates.Visible;
                    else
                        relativetimezoneselect.Visibility = ViewStates.Gone;
                }
                else if (BtnId == 5)
                {
                    // Leaving All saves allIndex and allTop. Refresh uses them to scroll back when
                    // the tab bar is hidden.
                    allIndex = AllProgram.FirstVisiblePosition;
                    View v = AllProgram.GetChildAt(0);
                    allTop = (v == null) ? 0 : (v.Top - AllProgram.PaddingTop);

                    frameMyProgram.Visibility = ViewStates.Visible;
                    frameAll.Visibility = ViewStates.Gone;
                    RelativeTopNav2.Visibility = ViewStates.Gone;
                    rltFilterView.Visibility = ViewStates.Gone;

                    if (Utils.SelfAddProgram)
                        mRelAddProg.Visibility = ViewStates.Visible;

                    // Same colour rule as the All branch with the roles swapped: My Program gets
                    // the bar or foreground colour and All turns grey.
                    if (Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        AllbtnbackgroundGradient.SetColor((int)Color.ParseColor("#D8D8D8"));
                        Allbtn.SetTextColor(Color.ParseColor("#727272"));

                        MyProgramBtnbackgroundGradient.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                        MyProgramBtn.SetTextColor(Color.White);
                    }
                    else
                    {
                        AllbtnbackgroundGradient.SetColor((int)Color.ParseColor("#D8D8D8"));
                        Allbtn.SetTextColor(Color.ParseColor("#727272"));

                        MyProgramBtnbackgroundGradient.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
                        MyProgramBtn.SetTextColor(Color.White);
                    }

                    // The My Program adapter is reloaded before it is attached. Its empty state
                    // then decides whether the list or the empty text is shown, and also whether
                    // the time-zone bar appears.
                    this.ProgramTabMyProgram.SetValues(this, 0, 0);
                    MyProgram.Adapter = this.ProgramTabMyProgram;
                    if (ProgramTabMyProgram.IsEmpty)
                    {
                        MyProgram.Visibility = ViewStates.Gone;
                        emptyMyProgramList.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        MyProgram.Visibility = ViewStates.Visible;
                        emptyMyProgramList.Visibility = ViewStates.Gone;
                    }

                    MyProgram.EmptyView = emptyMyProgramList;
                    MyProgram.InvalidateViews();
                    ProgramTabMyProgram.NotifyDataSetChanged();

                    isMyProgramShown = true;
                    // Come-back position 1 means the top and any other non-zero value is a row
                    // index; otherwise Utils.MyprogramPos is used with no track adjustment.
                    if (Utils.MyProgramComeBackPosition != 0)
                    {
                        if (Utils.MyProgramComeBackPosition == 1)
                            MyProgram.SetSelection(0);
                        else
                            MyProgram.SetSelection(Utils.MyProgramComeBackPosition);
                    }
                    else
                        MyProgram.SetSelection(Utils.MyprogramPos);
                    if (TimeZoneHelper.HasTimeZoneAssigned(GlobleEventId))
                    {
                        if (!ProgramTabMyProgram.IsEmpty)
                            relativetimezoneselect.Visibility = ViewStates.Visible;
                        else
                            relativetimezoneselect.Visibility = ViewStates.Gone;
                    }
                    else
                        relativetimezoneselect.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Rebuilds ProgramTabAll, choosing mode 2 when the last sync is older than
        /// Utils.refreshTime minutes and mode 1 otherwise. The current time is taken as UTC, so the
        /// stored sync time is compared as UTC. If refreshTime were 10, a sync 12 minutes ago would
        /// give mode 2. With no utility row, SqlLastTime can still be MinValue, which always gives
        /// mode 2.
        /// </summary>
        public void initializeAllAdapter()
        {
            try
            {
                var findSqlLastTime = SQLClient.getInstance().GetUtility(GlobleEventId);
                if (findSqlLastTime.Count > 0)
                {
                    SqlLastTime = findSqlLastTime[0].ProgramDatetime;
                }

                System.Console.Error.WriteLine("DateTime.Now : " + DateTime.Now.ToUniversalTime().ToString());
                System.Console.Error.WriteLine("SqlLastTime : " + SqlLastTime.ToString());

                if ((DateTime.Now.ToUniversalTime() - SqlLastTime).TotalMinutes > Utils.refreshTime)
                {
                    emptyAllList.Visibility = ViewStates.Gone;
                    this.ProgramTabAll = new ProgramTabAll(this, 2);
                }
                else
                {
                    this.ProgramTabAll = new ProgramTabAll(this, 1);
                    System.Console.WriteLine("Less than 15");
                    // Mode 1 dismisses the shared progress HUD here.
                    CustomAndHudDialog.Shared.Dismiss();
                }

                // In filtered mode the new ProgramTabAll is built but the list shows a search
                // adapter made from the stored tags.
                if (filterOrAll == "A")
                {
                    AllProgram.Adapter = this.ProgramTabAll;
                }
                else
                {
                    var findTags = GetInstance().GetString(GetFormattedAppString(appId, "SelectedTags")).Result;

                    programListSearchAdapter = new ProgramListSearchAdapter(this, 0, findTags);
                    AllProgram.Adapter = programListSearchAdapter;
                }

                if (ProgramTabAll.IsEmpty)
                {
                    AllProgram.Visibility = ViewStates.Gone;
                    emptyAllList.Visibility = ViewStates.Visible;
                    relativetimezoneselect.Visibility = ViewStates.Gone;
                }
                else
                {
                    // The time-zone bar needs an assigned zone, and it is hidden whenever
                    // programListSearchAdapter exists and is empty, whatever the current mode.
                    if(!TimeZoneHelper.HasTimeZoneAssigned(GlobleEventId) || (programListSearchAdapter != null && programListSearchAdapter.Count == 0))
                        relativetimezoneselect.Visibility = ViewStates.Gone;
                    else
                        relativetimezoneselect.Visibility = ViewStates.Visible;
                    AllProgram.Visibility = ViewStates.Visible;
                    emptyAllList.Visibility = ViewStates.Gone;
                }

                AllProgram.EmptyView = emptyAllList;
                AllProgram.InvalidateViews();
                ProgramTabAll.NotifyDataSetChanged();

                // Same position restore as the All branch of ProgramButtonFormat, run after each
                // rebuild.
                if (Utils.programComeBackPosition != 0)
                {
                    if (Utils.programComeBackPosition == 1)
                        AllProgram.SetSelection(0);
                    else
                        AllProgram.SetSelection(Utils.programComeBackPosition);
                }
                else
                {
                    if (Utils.programPos != 0)
                    {
                        if (ProgramTabAll.isItemNotFirstInTrack(Utils.programPos))
                            AllProgram.SetSelection(Utils.programPos - 1);
                        else
                            AllProgram.SetSelection(Utils.programPos);
                    }
                    else
                        AllProgram.SetSelection(Utils.programPos);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates a new My Program adapter every time, attaches it, swaps in the empty text when
        /// it has no rows and restores the saved position. It is only called from the enabled
        /// branch of Refresh, so ProgramTabMyProgram can stay null when EnableProgram is "False".
        /// </summary>
        public void initializeMyProgramAdapter()
        {
            try
            {
                this.ProgramTabMyProgram = new EventApp.ProgramTabMyProgram(this, 0, 0);

                MyProgram.Adapter = this.ProgramTabMyProgram;
                if (ProgramTabMyProgram.IsEmpty)
                {
                    MyProgram.Visibility = ViewStates.Gone;
                    emptyMyProgramList.Visibility = ViewStates.Visible;
                }
                else
                {
                    MyProgram.Visibility = ViewStates.Visible;
                    emptyMyProgramList.Visibility = ViewStates.Gone;
                }

                if (Utils.MyProgramComeBackPosition != 0)
                {
                    if (Utils.MyProgramComeBackPosition == 1)
                        MyProgram.SetSelection(0);
                    else
                        MyProgram.SetSelection(Utils.MyProgramComeBackPosition);
                }
                else
                {
                    MyProgram.SetSelection(Utils.MyprogramPos);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the All list's position before leaving, maps the tapped position to an item from
        /// the adapter that is showing, and records it for later analytics. Rows with an empty
        /// title open nothing. Rows without NoOfItems open the single-program pager; rows with
        /// NoOfItems open the track's item list.
        /// </summary>
        public void OnAllListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {

                allIndex = AllProgram.FirstVisiblePosition;
                View v = AllProgram.GetChildAt(0);
                allTop = (v == null) ? 0 : (v.Top - AllProgram.PaddingTop);

                ProgramItem item = this.ProgramTabAll.GetItem(0);
                // In filtered mode a search adapter is built again from the stored tags so that
                // e.Position refers to the same filtered rows the user tapped.
                if (filterOrAll == "F")
                {
                    var findTags = GetInstance().GetString(GetFormattedAppString(appId, "SelectedTags")).Result;

                    programListSearchAdapter = new ProgramListSearchAdapter(this, 0, findTags);
                    item = programListSearchAdapter.GetItem(e.Position);
                    programId = Int32.Parse(item.programItemId);
                    this.item = item;
                    statusMyProg = this.item.myProgramStatus;
                }
                else
                {
                    item = this.ProgramTabAll.GetItem(e.Position);
                    // Rows with no item or no programItemId are left without opening anything;
                    // Int32.Parse throws on non-numeric ids, and the catch swallows it.
                    if (item == null || item.programItemId == null)
                        return;
                    programId = Int32.Parse(item.programItemId);
                    this.item = item;
                    statusMyProg = this.item.myProgramStatus;
                }
                if (!string.IsNullOrEmpty(item.title))
                {
                    if (string.IsNullOrEmpty(item.NoOfItems))
                    {
                        Intent intent = new Intent(this, typeof(ProgramDetailsSlideActivity));
                        intent.PutExtra("IndexId", item.Id);
                        intent.PutExtra("ProgramId", item.programItemId);
                        // ActivityType tells the detail pager which list the index belongs to: the
                        // filtered list or the main list.
                        if (filterOrAll == "F")
                        {
                            intent.PutExtra("ActivityType", "ProgramFiltered");
                        }
                        else
                        {
                            intent.PutExtra("ActivityType", "ProgramMain");
                        }

                        intent.PutExtra("Title", item.title);
                        intent.PutExtra("StartDate", item.FullDateStartDate);
                        StartActivity(intent);
                    }
                    else
                    {
                        Intent intent = new Intent(this, typeof(TrackItemActivity));
                        intent.PutExtra("Title", item.title);
                        intent.PutExtra("NoOfItems", item.NoOfItems);
                        intent.PutExtra("StartDate", item.FullDateStartDate);
                        StartActivity(intent);
                    }
                }
                // A fade animation is applied after the click whether or not a screen was started.
                OverridePendingTransition(Resource.Animation.activityFadein, Resource.Animation.activityFadeout);
            }
            catch (Exception)
            {
            }
            return;
        }

        /// <summary>
        /// Section header rows in the My Program list are ignored. Other rows open the detail pager
        /// with ActivityType "MyProgram", or the track list when NoOfItems is set.
        /// </summary>
        protected void OnMyProgramListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                ProgramItem item = this.ProgramTabMyProgram.GetItem(e.Position);
                if (item.type == ProgramItem.SECTION)
                    return;
                programId = Int32.Parse(item.programItemId);
                this.item = item;
                statusMyProg = this.item.myProgramStatus;
                if (!string.IsNullOrEmpty(item.title))
                {
                    if (string.IsNullOrEmpty(item.NoOfItems))
                    {
                        Intent intent = new Intent(this, typeof(ProgramDetailsSlideActivity));
                        intent.PutExtra("IndexId", item.Id);
                        intent.PutExtra("ProgramId", item.programItemId);
                        intent.PutExtra("ActivityType", "MyProgram");
                        intent.PutExtra("Title", item.title);
                        intent.PutExtra("StartDate", item.FullDateStartDate);
                        StartActivity(intent);
                    }

                    else
                    {
                        Intent intent = new Intent(this, typeof(TrackItemActivity));
                        intent.PutExtra("Title", item.title);
                        intent.PutExtra("NoOfItems", item.NoOfItems);
                        intent.PutExtra("StartDate", item.FullDateStartDate);
                        StartActivity(intent);
                    }
                }

                OverridePendingTransition(Resource.Animation.activityFadein, Resource.Animation.activityFadeout);

            }
            catch (Exception)
            {
            }
        }

        #region Multiple Program Filter
        /// <summary>
        /// Called through IUpdateProgramTags when the event's tags may have changed. It reloads the
        /// tags, drops saved ids that no longer exist, rebuilds filterTags and stores the cleaned
        /// selection. With no saved selection, only the filter icon's visibility is updated.
        /// </summary>
        public void UpdateProgramTagsList()
        {
            try
            {
                int count = 0;
                listTags = SQLClient.getInstance().GetAllTagsForEvent(GlobleEventId);
                List<string> newAssignTagId = new List<string>();
                if (listTags.Count == 0)
                    txtFilterIcon.Visibility = ViewStates.Gone;
                else
                    txtFilterIcon.Visibility = ViewStates.Visible;

                string selectedTags = GetInstance().GetString(GetFormattedAppString(appId, "SelectedTags")).Result;

                if (!string.IsNullOrEmpty(selectedTags))
                {
                    string[] participantTagsArr1 = selectedTags.Split(',');
                    for (int i = 0; i < participantTagsArr1.Length; i++)
                    {
                        participantTagsArr1[i] = participantTagsArr1[i].Replace("'", "");
                    }

                    // Keeps only saved ids that are still event tags. For example, saved
                    // "'12','99'" with tags 12 and 15 leaves ["12"].
                    for (int i = 0; i < participantTagsArr1.Length; i++)
                    {
                        var result = listTags.FirstOrDefault(x => x.Id.ToString() == participantTagsArr1[i]);
                        if (result != null)
                        {
                            newAssignTagId.Add(participantTagsArr1[i]);
                        }
                    }

                    string[] spliting = newAssignTagId.ToArray();
                    filterTags.Clear();
                    selectedTags = string.Empty;
                    // Builds the selection again in listTags order rather than saved order, so the
                    // result is filterTags ["1","0"], count 1 and selectedTags "'12'" for the
                    // example above.
                    for (int i = 0; i < listTags.Count; i++)
                    {
                        string v = "0";
                        for (int j = 0; j < spliting.Length; j++)
                        {
                            string aString = spliting[j].ToString().Replace("'", "").Trim();
                            if (listTags[i].Id.ToString() == aString)
                            {
                                v = "1";
                                count++;
                                selectedTags = selectedTags + "'" + aString + "',";
                            }
                        }
                        filterTags.Add(v);
                    }

                    txtFilterCount.Text = count.ToString();

                    if (selectedTags.EndsWith(","))
                    {
                        selectedTags = selectedTags.Remove(selectedTags.Length - 1);
                    }
                    // A non-empty cleaned selection shows the filtered list at once and hides the
                    // My Program list.
                    if (!string.IsNullOrWhiteSpace(selectedTags))
                    {
                        programListSearchAdapter = new ProgramListSearchAdapter(this, 0, selectedTags);
                        AllProgram.Adapter = programListSearchAdapter;
                        AllProgram.Visibility = ViewStates.Visible;
                        MyProgram.Visibility = ViewStates.Gone;
                    }


                    StringBuilder filteredTagsName = new StringBuilder("");
                    var tagsnamechk = selectedTags.Replace("'", "");
                    string[] tagIds1 = tagsnamechk.Split(',');
                    for (int i = 0; i < tagIds1.Length; i++)
                    {
                        var a = listTags.Where(x => x.Id.ToString() == tagIds1[i]).ToList();
                        filteredTagsName.Append((listTags.FirstOrDefault(x => x.Id.ToString() == tagIds1[i]) != null ? listTags.FirstOrDefault(x => x.Id.ToString() == tagIds1[i]).TagName : string.Empty));
                        filteredTagsName.Append(" , ");
                    }
                    if (filteredTagsName.ToString().EndsWith(" , "))
                    {
                        filteredTagsName.Remove(filteredTagsName.Length - 3, 2);
                    }
                    clearAllFilterText.Text = displayingItems + " " + filteredTagsName.ToString();

                    clearAllFilterText.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
                    clearAllFilterText.SetSingleLine(false);
                    clearAllFilterText.SetMaxLines(2);
                    int currentAppId = GetInstance().GetCurrentAppId().Result;

                    GetInstance().SetString(GetFormattedAppString(currentAppId, "SelectedTags"), selectedTags);

                    // If none of the saved tags survive, the screen goes back to the unfiltered
                    // All list and mode "A", the same way as pressing OK with nothing checked.
                    if (count == 0)
                    {
                        rltFilterView.Visibility = ViewStates.Gone;
                        Allbtn.Text = Resources.GetString(Resource.String.str_all);
                        txtFilterCount.Visibility = ViewStates.Gone;
                        txtFilterIconRed.Visibility = ViewStates.Gone;
                        for (int i = 0; i < listTags.Count; i++)
                        {
                            filterTags.Add("0");
                        }
                        this.ProgramTabAll.SetValues(this, 2);
                        AllProgram.Adapter = this.ProgramTabAll;
                        filterOrAll = "A";
                    }


                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Program Addtion to My-Program List if In Reminders

        /// <summary>
        /// Schedules a reminder for each My Program item that starts later than the current local
        /// time. The index passed is the item's position in the full My Program list, not in the
        /// future-only list.
        /// </summary>
        public void AddReminderToMyProgram()
        {
            try
            {
                myProgramItemList = SQLClient.getInstance().GetMyProgramList(GlobleEventId);
                myProgramItemRemindersList = new List<Programs>();

                myProgramItemRemindersList = myProgramItemList.Where(x => x.dateTime > System.DateTime.Now).ToList();

                foreach (var item in myProgramItemRemindersList)
                {
                    RemindersHelperClass.AddReminder(this, myProgramItemList.FindIndex(x => x.programItemId == item.programItemId), item.dateTime, item.Title, item.programItemId, "MyProgramReminder");
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Both time-zone callbacks run the same rebuild. The stored preference the caption reads
        /// is expected to be changed before the callback.
        /// </summary>
        public void onSelectedEventTimeZone()
        {
            RefreshtheListToTimeZone();
        }

        /// <summary>
        /// Updates the caption first, then reloads the visible All or filtered adapter in place and
        /// notifies it. The My Program adapter is reloaded only if it exists, since it is null when
        /// programs are disabled or before it was first built.
        /// </summary>
        private void RefreshtheListToTimeZone()
        {
            SetTextForTimeZoneViews();
            if (filterOrAll == "A")
            {
                this.ProgramTabAll.SetValues(this, 1);
                this.ProgramTabAll.NotifyDataSetChanged();
                if (ProgramTabMyProgram != null)
                {
                    this.ProgramTabMyProgram.SetValues(1);
                    this.ProgramTabMyProgram.NotifyDataSetChanged();
                }
            }
            else
            {
                // The filtered adapter is reloaded with the stored selection rather than built
                // again, so the list keeps its adapter instance.
                var findTags = GetInstance().GetString(GetFormattedAppString(appId, "SelectedTags")).Result;
                programListSearchAdapter.SetValues(this, findTags);
                programListSearchAdapter.NotifyDataSetChanged();
                if (ProgramTabMyProgram != null)
                {
                    this.ProgramTabMyProgram.SetValues(1);
                    this.ProgramTabMyProgram.NotifyDataSetChanged();
                }
            }
        }

        public void onSelectedLocalTimeZone()
        {
            RefreshtheListToTimeZone();
        }
    }
}
