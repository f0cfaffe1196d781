/*
 * Shows an event's participant directory with three tabs: all participants, favourites and, when
 * gamification is enabled, a leaderboard overlay. OnCreate reads the app id, auth token and event
 * id from secure storage, draws from the local SQL store and refreshes from the API when online.
 * AddValuesToDatabase always redraws from the cache first and again after a successful download.
 * Two lists share the screen, a sticky-header list and a flat search list, swapped by typing, the
 * interest filter dialog and FormatButton. The filter choice and interests persist in secure
 * storage so OnCreate can restore them. AddLeaderBoardView must run before SetGamificationView.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using SlidingMenuSharp.App;
using Android.Views;
using EventApp.Adapter;
using EventApp.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.Models;
using Android.Text.Method;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using StickyListHeaders;
using System.Collections.Generic;
using SlidingMenuSharp;
using Android.Net;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;
using EventApp.Core.Gamification;
using EventApp.Core.Model;
using RenleDex.Forms.Models;
using EventApp.Core.HelperClasses;
using SQLite;
using static EventApp.CustomAndHud.CustomAndHudDialog;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Core.HelperClasses.APICalls;

namespace EventApp
{
    /// <summary>
    /// Portrait-locked activity built on BaseActivity, whose SlidingMenu and Toggle drive the side
    /// menu. Most state lives in fields that several handlers share. CurrentBtnId selects which
    /// list initializeAdapter builds. filterOrSearch and filterChoose decide which bar and adapter
    /// FormatButton and OnCreate restore. refreshInProgress keeps overlapping refreshes from
    /// re-disabling the profile link.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ParticipantActivity : BaseActivity
    {
        readonly List<Participants> tableItems = new List<Participants>();
        List<DialogOptionBaseClass> tableItemsD = new List<DialogOptionBaseClass>();
        List<DialogOptionBaseClass> tableItemsAll = new List<DialogOptionBaseClass>();
        /// <summary>
        /// Request code passed to StartActivityForResult by the leaderboard's profile links.
        /// OnActivityResult matches it, and a Result.Ok reply rebuilds the leaderboard overlay.
        /// </summary>
        readonly public int PROFILE_UPDATE_REQUESTCODE = 1010;
        /// <summary>
        /// Read once in OnCreate from GamificationClass for the current event. When false,
        /// LeaderboardbackgroundGradient is never assigned, so the FormatButton branches for tabs 1
        /// and 5 check this flag before recoloring that gradient.
        /// </summary>
        bool IsLeaderBoardEnable;

        TextView txtHeading;
        TextView txtSliderIcon, emptyList, addOrEditProfile, txtFilterIcon, clearAllFilterText, clearAllFilterLink;
        TextView txtFilterCount, txtFilterIconRed, txtparticipantScore, txtparticipantRankheader;
        TextView txtparticipantPointsheader, txtparticipantRank, txtheader, txtupperheader;
        EditText editSearch;
        RelativeLayout RelativeTopNav, rltSearchView;
        LinearLayout rltFilterView, linearupperlayout, linearmiddlelayout;

        LinearLayout RltTabMenu;
        Button AllBtn, FavoritesBtn, LeaderboardBtn;
        ParticipantListAdapter MainListadapter;
        GamificationParticipantListAdapter GamificationlistAdapter;
        /// <summary>
        /// Search-side adapter built over a copy of SearchTableItems. It is replaced, not updated,
        /// whenever a filter is applied or cleared. Throughout this class the last constructor
        /// argument is 0 for the unfiltered list and 1 when an interest filter is applied.
        /// </summary>
        ParticipantListSearchAdapter adapter;
        GradientDrawable FavoritesBtnbackgroundGradient, AllBtnbackgroundGradient;
        GradientDrawable LeaderboardbackgroundGradient;

        ListView listParticipantSearch, gamificationlistview;
        StickyListHeadersListView listView;
        List<Participants> SearchListItems;
        /// <summary>
        /// Flattened copies of the event's participants, with ParticipantId turned into a string,
        /// rebuilt by PopulateSearchTableItems. Each search adapter is built from
        /// SearchTableItems.ToArray(), so it holds its own array and does not see a later rebuild
        /// until a new adapter is made.
        /// </summary>
        List<ParticipantBaseClass> SearchTableItems = new List<ParticipantBaseClass>();

        SwipeRefreshLayout refresher;
        SwipeRefreshLayout gamificationrefresher;
        /// <summary>
        /// True while a refresh cycle owns the spinner and the disabled profile link.
        /// AddValuesToDatabase sets these only when the flag is false; initializeAdapter, the API
        /// callback, the offline path and the error path clear it.
        /// </summary>
        bool refreshInProgress;


        string AuthToken;
        int ParticipantId;
        int GlobleEventId;
        /// <summary>
        /// filterOrSearch is "S" while the search bar is shown and "F" while the filter bar is
        /// shown. filterChoose mirrors the checked radio in the filter dialog: "1" all
        /// participants, "2" participants matched on the user's own interests, "3" interests ticked
        /// by hand. It is loaded from and saved to the ChooseFilter key.
        /// </summary>
        string filterOrSearch = "S", filterChoose = "1";
        /// <summary>
        /// One "1" or "0" flag per interest, in the order of the interest list from SQLClient,
        /// marking which checkboxes are ticked. Example: interests [Music, Art] with only Art
        /// stored give ["0","1"]. The dialog rebuilds it as all "0" whenever its length no longer
        /// matches the interest count.
        /// </summary>
        List<string> filterInterests = new List<string>();
        LinearLayout linearLayoutbottom;
        ImageView imgAdvertise;
        private const string LIST_STATE = "listState";
        /// <summary>
        /// Event interests read in OnCreate. An empty list hides the filter icon, and
        /// FormatButton(1) also hides it when the first interest has Id 0.
        /// </summary>
        List<Interests> listItems;
        public static List<string> selectedRows = new List<string>();
        /// <summary>
        /// Selected tab: 1 for all participants, 5 for favourites, 6 for the leaderboard, matching
        /// the values the three buttons pass to FormatButton. initializeAdapter builds the
        /// favourites adapter only for 5 and the full list otherwise.
        /// </summary>
        int CurrentBtnId = 1;
        FrameLayout mFrameMain;

        View LeaderBoardView;
        View segmentSeparator;
        /// <summary>
        /// Set when AddLeaderBoardView has added the inflated overlay to mFrameMain. It stops a
        /// second copy from being added and tells RemoveLeaderBoardView whether there is a view to
        /// detach.
        /// </summary>
        bool isLeaderBoardShown;
        int AppId;
        public Action FilteringFinished;

        public ParticipantActivity()
        {
            FilteringFinished += FilteringFinishedAction;
        }
        void FilteringFinishedAction()
        {
            RunOnUiThread(delegate
            {

            });
        }
        /// <summary>
        /// Builds the screen in order: layout, stored credentials, view lookups, tab styling,
        /// profile link, list and search wiring, the filter dialog, the restored filter state and
        /// the first data load. The awaits on secure storage can hand control back to Android, so
        /// the rest may run after OnCreate has returned. Any exception ends the method silently in
        /// the catch, leaving whatever was already set up.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {

                isFavouritesOpen = false;
                SetContentView(Resource.Layout.ParticipantActivity);

                // The side menu opens from the left and can be dragged from anywhere on the
                // screen.
                SlidingMenu.Mode = MenuMode.Left;
                SlidingMenu.TouchModeAbove = TouchMode.Fullscreen;

                // Every stored value is keyed per app through GetFormattedAppString(AppId, name),
                // so AppId has to be read before the token and event id.
                AppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(
                   AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));
                var eventIdText = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));
                // Convert.ToInt32 turns a null string into 0, so a missing event id yields event
                // 0. A non-numeric value throws, and the outer catch abandons the rest of the
                // setup.
                GlobleEventId = Convert.ToInt32(eventIdText);
                RltTabMenu = FindViewById<LinearLayout>(Resource.Id.RltTabMenu);
                txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
                txtFilterIcon = FindViewById<TextView>(Resource.Id.txtFilterIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);

                // The three tab buttons; their click handlers below pass 1, 5 and 6 to
                // FormatButton.
                AllBtn = FindViewById<Button>(Resource.Id.a);
                FavoritesBtn = FindViewById<Button>(Resource.Id.b);
                LeaderboardBtn = FindViewById<Button>(Resource.Id.c);

                editSearch = FindViewById<EditText>(Resource.Id.SearchText);
                listView = FindViewById<StickyListHeadersListView>(Resource.Id.lstContent);
                listParticipantSearch = FindViewById<ListView>(Resource.Id.listParticipantSearch);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                rltSearchView = FindViewById<RelativeLayout>(Resource.Id.SearchView);
                rltFilterView = FindViewById<LinearLayout>(Resource.Id.rltFilterView);
                emptyList = FindViewById<TextView>(Resource.Id.emptyList);
                emptyList.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                imgAdvertise = FindViewById<ImageView>(Resource.Id.imgAdvertise);
                clearAllFilterText = FindViewById<TextView>(Resource.Id.clearAllFilterText);
                txtFilterIconRed = FindViewById<TextView>(Resource.Id.txtFilterIconRed);
                txtFilterCount = FindViewById<TextView>(Resource.Id.txtFilterCount);
                addOrEditProfile = FindViewById<TextView>(Resource.Id.addOrEditProfile);
                mFrameMain = FindViewById<FrameLayout>(Resource.Id.mFrameMain);
                segmentSeparator = FindViewById<View>(Resource.Id.segmentSeparator);
                addOrEditProfile.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
                AllBtn.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                FavoritesBtn.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                LeaderboardBtn.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);

                IsLeaderBoardEnable = GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId);
                // Larger system font scales get a taller tab bar: 67dp instead of 53dp once
                // FontScale exceeds Util.FontScaleFactor, converted to pixels for the screen
                // density.
                if (this.Resources.Configuration.FontScale > Util.FontScaleFactor)
                {
                    int px = (int)Util.DipToPixels(this, 67f);
                    RltTabMenu.LayoutParameters.Height = px;
                }
                else
                {
                    int px = (int)Util.DipToPixels(this, 53f);
                    RltTabMenu.LayoutParameters.Height = px;
                }

                // With the leaderboard enabled the buttons share the row in thirds. All and
                // Favourites get zero width with weight 0.33, Favourites switches to the split
                // rounded background, and the separator is shown.
                if (IsLeaderBoardEnable)
                {
                    LeaderboardBtn.Text = this.Resources.GetString(Resource.String.LeaderBoard);
                    LeaderboardBtn.Visibility = ViewStates.Visible;
                    FavoritesBtn.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.roundcorner_split);
                    LeaderboardbackgroundGradient = (GradientDrawable)LeaderboardBtn.Background;
                    Android.Widget.LinearLayout.LayoutParams pm = new Android.Widget.LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, 0.33f);
                    Android.Widget.LinearLayout.LayoutParams pm1 = new Android.Widget.LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, 0.33f);
                    pm.Weight = 0.33f;
                    pm1.Weight = 0.33f;
                    AllBtn.LayoutParameters = pm;
                    FavoritesBtn.LayoutParameters = pm1;
                    segmentSeparator.Visibility = ViewStates.Visible;
                }
                ParticipantInfo myParticipantInfo = SQLClient.getInstance().GetParticipantInformation();
                MenuEvents allEvents = SQLClient.getInstance().GetAllMenuEvents();
                // The profile link appears only when the event's menu settings allow user-edited
                // participants. Its upper-cased label reads Create when there is no local profile
                // or no first name, and Update otherwise. Its color is the top-nav background when
                // that is dark and the top-nav foreground otherwise. Without the setting the whole
                // profile layout is hidden.
                if (allEvents != null && allEvents.EnableUserEditedParticipant)
                {
                    var text = this.Resources.GetString(Resource.String.UpdateProfile).ToUpper();
                    if (myParticipantInfo == null || string.IsNullOrWhiteSpace(myParticipantInfo.FirstName))
                    {
                        text = this.Resources.GetString(Resource.String.CreateProfile).ToUpper();
                    }
                    SpannableString ss = new SpannableString(text);
                    var foreColor = Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor);
                    if (!Util.IsColorDark(foreColor))
                    {
                        foreColor = Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor);
                    }
                    var clickableSpan = new CustomClickableSpan(foreColor);
                    clickableSpan.Click += ClickableSpanClick;
                    // The span covers the whole label, 0 to text.Length. LinkMovementMethod is
                    // what lets the TextView deliver touches to it.
                    ss.SetSpan(clickableSpan, 0, text.Length, SpanTypes.ExclusiveExclusive);
                    addOrEditProfile.TextFormatted = ss;
                    addOrEditProfile.MovementMethod = new LinkMovementMethod();
                }
                else
                {
                    var addOrEditProfileLayout = FindViewById<LinearLayout>(Resource.Id.addOrEditProfileLayout);
                    addOrEditProfileLayout.Visibility = ViewStates.Gone;
                }

                // These casts assume the button backgrounds are GradientDrawables, which SetColor
                // then recolors in place for the active and inactive tab look.
                AllBtnbackgroundGradient = (GradientDrawable)AllBtn.Background;
                FavoritesBtnbackgroundGradient = (GradientDrawable)FavoritesBtn.Background;

                // Start with All as the active tab. The leaderboard and favourites buttons take
                // the fixed inactive background and text colors, and All takes the theme color
                // picked by whether the top-nav background is dark.
                if (IsLeaderBoardEnable)
                {
                    LeaderboardbackgroundGradient.SetVisible(true, true);
                    LeaderboardbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                    LeaderboardBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                    segmentSeparator.Visibility = ViewStates.Visible;
                }

                if (Util.IsColorDark(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    AllBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                    AllBtn.SetTextColor(Android.Graphics.Color.White);
                    FavoritesBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                    FavoritesBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                }
                else
                {

                    AllBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    AllBtn.SetTextColor(Android.Graphics.Color.White);
                    FavoritesBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                    FavoritesBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                }
                AllBtn.Click += delegate
                 {
                     FormatButton(1);
                 };
                FavoritesBtn.Click += delegate
                {
                    FormatButton(5);
                };
                LeaderboardBtn.Click += delegate
                {
                    FormatButton(6);
                };
                linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.linearLayoutbottom);
                // Util.GenerateAdvertisement fills imgAdvertise and the bottom bar for this event,
                // using the auth token.
                Util.GenerateAdvertisement(this, null, GlobleEventId, imgAdvertise, linearLayoutbottom, AuthToken);

                // Glyph codes, rendered in the icon typeface that is set on these views below.
                txtSliderIcon.Text = "\uf0c9";
                txtFilterIcon.Text = "\uf0b0";
                // The status-bar spacer gets the Y value from Util.GetNavigationBarSize as its
                // height.
                ImageView imgStatusBar = FindViewById<ImageView>(Resource.Id.imgStatusBar);
                var dm = Util.GetNavigationBarSize(Android.App.Application.Context);
                imgStatusBar.LayoutParameters.Height = dm.Y;
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
                editSearch.SetTypeface(FontFactory.GetFontLight(this), Android.Graphics.TypefaceStyle.Normal);

                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txtSliderIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtFilterIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txtFilterIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                // Pull-to-refresh on the main list calls HandleRefresh, which runs
                // AddValuesToDatabase again.
                refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
                refresher.SetColorSchemeColors(Resource.Color.xam_dark_blue, Resource.Color.xam_purple,
                    Resource.Color.xam_gray,
                    Resource.Color.xam_yellow);
                refresher.Refresh += HandleRefresh;
                listView.ItemClick += OnMainListItemClick;
                listView.ImportantForAccessibility = ImportantForAccessibility.No;


                // Typing drives SearchHandleClick, which swaps between the sticky list and the
                // search list. Taps on the two lists use separate handlers because the search
                // list's positions index the adapter's MatchItems.
                editSearch.TextChanged += SearchHandleClick;
                listParticipantSearch.ItemClick += OnListItemClick;

                // The slider icon and the back key both toggle the side menu.
                txtSliderIcon.Click += delegate
                {
                    this.Toggle();
                };


                #region FilterClickEvent
                List<string> participantInterestsList = new List<string>();




                // findInterest holds the filter's interests as quoted names joined by commas, for
                // example 'Music','Art'; this is the string passed to the search adapter's filter
                // and saved under SelectedInterests. findInterestCount is the number shown on the
                // filter badge. Both are captured by the dialog lambdas below, so their values
                // carry over between openings of the dialog.
                string findInterest = string.Empty;
                int findInterestCount = 0;
                listItems = SQLClient.getInstance().GetAllInterest(GlobleEventId);


                if (listItems.Count == 0)
                {
                    txtFilterIcon.Visibility = ViewStates.Gone;
                }
                // Restore the saved filter. The stored interest string is split on commas, each
                // part is stripped of quotes and trimmed, and every event interest whose Name
                // matches gets a "1". Example: stored 'Art' with interests [Music, Art] gives
                // flags ["0","1"] and a count of 1. Nothing is restored when no choice was saved.
                var filterChoose1 = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "ChooseFilter"));
                var findInterest1 = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "SelectedInterests"));
                if (!string.IsNullOrEmpty(filterChoose1))
                {
                    filterChoose = filterChoose1;
                    if (!string.IsNullOrEmpty(findInterest1))
                    {
                        string[] interests = findInterest1.Split(',');
                        filterInterests.Clear();
                        for (int i = 0; i < listItems.Count; i++)
                        {
                            string bCheck = "0";
                            for (int k = 0; k < interests.Length; k++)
                            {
                                String itm = interests[k].ToString().Replace("'", "").Trim();
                                if (listItems[i].Name == itm)
                                {
                                    bCheck = "1";
                                    findInterestCount += 1;

                                }
                            }
                            filterInterests.Add(bCheck);
                        }
                    }
                }


                // The clear-filter link text. Its clickable span and color are added when the
                // dialog's OK button applies a filter.
                string textClear = this.Resources.GetString(Resource.String.ClearFilter);
                clearAllFilterLink = FindViewById<TextView>(Resource.Id.clearAllFilterLink);
                SpannableString spannableStringF = new SpannableString(textClear);



                clearAllFilterLink.TextFormatted = spannableStringF;
                clearAllFilterLink.TextFormatted = spannableStringF;

                // Clearing the filter returns to the plain search state: the search bar replaces
                // the filter bar, the badge and All label reset, and the stored choice becomes "1"
                // with no interests. Setting editSearch.Text fires SearchHandleClick against the
                // old adapter before a fresh unfiltered one replaces it, and initializeAdapter
                // then rebuilds the main list.
                clearAllFilterLink.Click += delegate
                {
                    rltSearchView.Visibility = ViewStates.Visible;
                    rltFilterView.Visibility = ViewStates.Gone;
                    clearAllFilterText.Visibility = ViewStates.Gone;
                    clearAllFilterLink.Visibility = ViewStates.Gone;
                    AllBtn.Text = this.Resources.GetString(Resource.String.AllBtn);
                    txtFilterCount.Visibility = ViewStates.Gone;
                    txtFilterIconRed.Visibility = ViewStates.Gone;

                    AndroidSecureStorage.GetInstance().SetString(
                               AndroidSecureStorage.GetFormattedAppString(AppId, "ChooseFilter"),
                               "1");
                    AndroidSecureStorage.GetInstance().SetString(
                               AndroidSecureStorage.GetFormattedAppString(AppId, "SelectedInterests"),
                               string.Empty);

                    adapter.ResetSearch();
                    editSearch.Text = "";
                    adapter = new ParticipantListSearchAdapter(this, Resource.Layout.ListRowParticipants, SearchTableItems.ToArray(), 0);
                    listParticipantSearch.Adapter = adapter;
                    listParticipantSearch.Visibility = ViewStates.Gone;
                    listView.Visibility = ViewStates.Visible;
                    initializeAdapter();
                    filterOrSearch = "S";
                };
                // Builds the filter dialog in code on every tap of the icon: a radio group with
                // three choices (ids 10, 11, 12), then a scrollable list of interest checkboxes
                // shown only for the hand-picked choice. filterOrSearch becomes "F" as soon as the
                // dialog opens, before the user confirms.
                txtFilterIcon.Click += delegate
                {
                    Android.App.AlertDialog.Builder alert = new AlertDialog.Builder(this);


                    filterOrSearch = "F";
                    LinearLayout layout = new LinearLayout(this);

                    alert.SetTitle(this.Resources.GetString(Resource.String.FilterSearch));

                    layout.Orientation = Android.Widget.Orientation.Vertical;


                    LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent)
                    {
                        BottomMargin = 20,
                        TopMargin = 5
                    };


                    RadioGroup rg = new RadioGroup(this);
                    rg.LayoutParameters = layoutParams;


                    RadioButton showAllParticipants = new RadioButton(this);
                    // Each radio is checked from the current filterChoose, so reopening the dialog
                    // shows the last choice, including one restored from storage.
                    if (filterChoose == "1")
                    {
                        showAllParticipants.Checked = true;
                    }
                    else
                    {
                        showAllParticipants.Checked = false;
                    }
                    showAllParticipants.Id = 10;
                    showAllParticipants.SetTextSize(Android.Util.ComplexUnitType.Sp, 18);
                    showAllParticipants.LayoutParameters = layoutParams;
                    showAllParticipants.Text = this.Resources.GetString(Resource.String.ShowAllParticipants);
                    rg.AddView(showAllParticipants);


                    // ParticipantId comes from the local profile, or 0 when there is none. The
                    // matching option is disabled when that participant has no stored interests.
                    var MyParticipantInfo = SQLClient.getInstance().GetParticipantInformation();

                    ParticipantId = (MyParticipantInfo == null) ? 0 : MyParticipantInfo.participantId;
                    var participantIntrestsList = SQLClient.getInstance().GetParticipantIntrest(ParticipantId, GlobleEventId);



                    RadioButton showParticipantsLikeMe = new RadioButton(this);
                    if (filterChoose == "2")
                    {
                        showParticipantsLikeMe.Checked = true;
                    }
                    else
                    {
                        showParticipantsLikeMe.Checked = false;
                    }
                    showParticipantsLikeMe.Id = 11;
                    showParticipantsLikeMe.SetTextSize(Android.Util.ComplexUnitType.Sp, 18);
                    showParticipantsLikeMe.LayoutParameters = layoutParams;
                    showParticipantsLikeMe.Text = this.Resources.GetString(Resource.String.ShowParticipantsLikeMe);
                    if (participantIntrestsList == null || participantIntrestsList.Count == 0)
                    {
                        showParticipantsLikeMe.Enabled = false;
                    }
                    rg.AddView(showParticipantsLikeMe);


                    RadioButton selectIndividualFilterSettings = new RadioButton(this);
                    if (filterChoose == "3")
                    {
                        selectIndividualFilterSettings.Checked = true;
                        findInterest = string.Empty;
                    }
                    else
                    {
                        selectIndividualFilterSettings.Checked = false;
                    }
                    selectIndividualFilterSettings.Id = 12;
                    selectIndividualFilterSettings.SetTextSize(Android.Util.ComplexUnitType.Sp, 18);
                    selectIndividualFilterSettings.LayoutParameters = layoutParams;
                    selectIndividualFilterSettings.Text = this.Resources.GetString(Resource.String.FilterSearchByInterests);
                    rg.AddView(selectIndividualFilterSettings);

                    LinearLayout layoutInterest = new LinearLayout(this);
                    layoutInterest.Id = 2000;
                    layoutInterest.Orientation = Android.Widget.Orientation.Vertical;

                    ScrollView scrollView = new ScrollView(this);
                    scrollView.LayoutParameters = layoutParams;



                    // The interest list is re-read for each dialog. filterInterests is reset to
                    // all "0" when its length differs, so the index-based reads and writes below
                    // stay within it.
                    List<Interests> interestList = SQLClient.getInstance().GetAllInterest(GlobleEventId);

                    if (filterInterests == null || filterInterests.Count != interestList.Count)
                    {
                        filterInterests.Clear();
                        for (int i = 0; i < interestList.Count; i++)
                        {
                            filterInterests.Add("0");
                        }
                    }
                    // Each checkbox is tagged with its index so the OK handler can find it again
                    // with FindViewWithTag(i) and write the matching slot of filterInterests.
                    for (int i = 0; i < interestList.Count; i++)
                    {
                        CheckBox checkBox = new CheckBox(this);
                        checkBox.Text = interestList[i].Name;
                        checkBox.Tag = i;
                        checkBox.SetTextSize(Android.Util.ComplexUnitType.Sp, 18);
                        layoutInterest.AddView(checkBox);
                        if (filterInterests != null && filterInterests.Count == interestList.Count)
                        {
                            if (filterInterests[i] == "1")
                            {
                                checkBox.Checked = true;
                            }
                            else
                            {
                                checkBox.Checked = false;
                            }
                        }
                    }
                    layoutInterest.LayoutParameters = layoutParams;
                    // The checkbox list starts visible only when the saved choice is "3"; the
                    // radio click handlers toggle it afterwards.
                    if (filterChoose == "3")
                        layoutInterest.Visibility = ViewStates.Visible;
                    else
                        layoutInterest.Visibility = ViewStates.Gone;
                    scrollView.AddView(layoutInterest);

                    layout.AddView(rg);
                    layout.AddView(scrollView);

                    alert.SetView(layout);


                    showAllParticipants.Click += (object sender11, EventArgs e11) =>
                    {
                        layoutInterest.Visibility = ViewStates.Gone;
                        filterChoose = "1";
                    };
                    // Choosing this option starts a background refresh of the participant's info.
                    // Its result replaces MyParticipantInfo only later on the UI thread, so the
                    // string below is built from the value the dialog already had. The titles
                    // become the quoted, comma-joined findInterest: titles A and B give 'A','B'
                    // once the trailing comma is removed, with a count of 2.
                    showParticipantsLikeMe.Click += (object sender12, EventArgs e12) =>
                    {
                        layoutInterest.Visibility = ViewStates.Gone;
                        filterChoose = "2";

                        Task.Run(async () =>
                        {
                            await APIClient.getInstance().GetParticipantInfo(AuthToken, GlobleEventId).ContinueWith(t2 =>
                            {
                                RunOnUiThread(() =>
                                {
                                    // Only a "success" result re-reads the profile from the local
                                    // store.
                                    if (t2.Result == "success")
                                    {
                                        MyParticipantInfo = SQLClient.getInstance().GetParticipantInformation();
                                    }
                                });
                            });

                        });

                        ParticipantId = (MyParticipantInfo == null) ? 0 : MyParticipantInfo.participantId;
                        var likeMeInterestsList = SQLClient.getInstance().GetParticipantIntrest(ParticipantId, GlobleEventId);
                        findInterest = string.Empty;
                        findInterestCount = 0;
                        for (int i = 0; i < likeMeInterestsList.Count; i++)
                        {
                            participantInterestsList.Add(likeMeInterestsList[i].title);
                            findInterest += "\'" + likeMeInterestsList[i].title + "\',";

                            findInterestCount += 1;
                        }
                        if (findInterest.EndsWith(","))
                        {
                            findInterest = findInterest.Remove(findInterest.Length - 1);
                        }
                    };
                    // Picking interests by hand shows the checkbox list and clears findInterest;
                    // the string is rebuilt from the ticked boxes only when OK is pressed.
                    selectIndividualFilterSettings.Click += (object sender13, EventArgs e13) =>
                     {
                         layoutInterest.Visibility = ViewStates.Visible;
                         findInterest = string.Empty;
                         filterChoose = "3";
                     };
                    // OK saves the choice first, then recomputes findInterest for it, from the
                    // participant's interests for "2" or from the ticked boxes for "3". A new
                    // filter-mode search adapter is filtered by that string, the string is saved
                    // under SelectedInterests, and the filter bar with its count badge replaces
                    // the search bar. For choice "1" all of that is undone at the end.
                    alert.SetPositiveButton(this.Resources.GetString(Resource.String.OkBtnText), async (sndr, evnt) =>
                    {
                        await AndroidSecureStorage.GetInstance().SetString(
                           AndroidSecureStorage.GetFormattedAppString(AppId, "ChooseFilter"),
                           filterChoose);
                        if (filterChoose == "1")
                        {
                            showAllParticipants.Checked = true;
                        }
                        if (filterChoose == "2")
                        {
                            showParticipantsLikeMe.Checked = true;
                            // For "2" the string is rebuilt from the database with the
                            // ParticipantId set when the dialog opened or when the option was
                            // tapped, replacing any string the click handler built.
                            var participantIntrestsList1 = SQLClient.getInstance().GetParticipantIntrest(ParticipantId, GlobleEventId);
                            findInterest = string.Empty;
                            findInterestCount = 0;
                            for (int i = 0; i < participantIntrestsList1.Count; i++)
                            {
                                participantInterestsList.Add(participantIntrestsList1[i].title);
                                findInterest = findInterest + "\'" + participantIntrestsList1[i].title + "\',";
                                findInterestCount += 1;
                            }
                            if (findInterest.EndsWith(","))
                            {
                                findInterest = findInterest.Remove(findInterest.Length - 1);
                            }

                        }
                        if (filterChoose == "3")
                        {
                            selectIndividualFilterSettings.Checked = true;
                            layoutInterest.Visibility = ViewStates.Visible;
                            findInterest = string.Empty;

                        }

                        AllBtn.Text = this.Resources.GetString(Resource.String.filteredBtn);
                        var foreColor = Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor);
                        if (!Util.IsColorDark(foreColor))
                        {
                            foreColor = Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor);
                        }
                        // Worked example: interests [Music, Art, Food] with Music and Food ticked
                        // give findInterest 'Music','Food', flags ["1","0","1"] and a badge count
                        // of 2.
                        if (selectIndividualFilterSettings.Checked == true)
                        {
                            findInterest = string.Empty;
                            findInterestCount = 0;
                            for (int i = 0; i < interestList.Count; i++)
                            {
                                CheckBox checkBox = (CheckBox)layoutInterest.FindViewWithTag(i);
                                if (checkBox != null && checkBox.Checked == true)
                                {
                                    findInterest = findInterest + "\'" + checkBox.Text + "\',";
                                    filterInterests[i] = "1";
                                    findInterestCount += 1;
                                }
                                else
                                {
                                    filterInterests[i] = "0";
                                }
                            }
                            if (findInterest.EndsWith(","))
                            {
                                findInterest = findInterest.Remove(findInterest.Length - 1);
                            }

                        }

                        // Colors the clear-filter text with the same readable theme color used for
                        // the profile link.
                        var clickableSpan = new CustomClickableSpan(foreColor);
                        spannableStringF.SetSpan(clickableSpan, 0,
                             textClear.Length,
                         SpanTypes.UserShift);
                        rltSearchView.Visibility = ViewStates.Gone;
                        rltFilterView.Visibility = ViewStates.Visible;
                        clearAllFilterText.Visibility = ViewStates.Visible;
                        clearAllFilterLink.Visibility = ViewStates.Visible;
                        clearAllFilterText.Text = this.Resources.GetString(Resource.String.FilteredBy);

                        adapter = new ParticipantListSearchAdapter(this, Resource.Layout.ListRowParticipants, SearchTableItems.ToArray(), 1);

                        // A blank string is never passed to the filter, so an OK with no interests
                        // does not invoke it at all.
                        if (!string.IsNullOrWhiteSpace(findInterest))
                        {
                            adapter.Filter.InvokeFilter(findInterest.Trim());
                        }
                        await AndroidSecureStorage.GetInstance().SetString(
                           AndroidSecureStorage.GetFormattedAppString(AppId, "SelectedInterests"),
                           findInterest);

                        listParticipantSearch.Adapter = adapter;
                        listParticipantSearch.Visibility = ViewStates.Visible;
                        listView.Visibility = ViewStates.Gone;

                        txtFilterCount.Visibility = ViewStates.Visible;
                        txtFilterIconRed.Visibility = ViewStates.Visible;
                        txtFilterCount.Text = findInterestCount.ToString();
                        // Choice "1" means no filter: reverse the filter UI, reset the search and
                        // go back to the main list with filterOrSearch set to "S", the same state
                        // the clear-filter link produces.
                        if (showAllParticipants.Checked == true)
                        {
                            rltSearchView.Visibility = ViewStates.Visible;
                            rltFilterView.Visibility = ViewStates.Gone;
                            clearAllFilterText.Visibility = ViewStates.Gone;
                            clearAllFilterLink.Visibility = ViewStates.Gone;
                            AllBtn.Text = this.Resources.GetString(Resource.String.AllBtn);
                            txtFilterCount.Visibility = ViewStates.Gone;
                            txtFilterIconRed.Visibility = ViewStates.Gone;
                            adapter.ResetSearch();
                            editSearch.Text = "";
                            adapter = new ParticipantListSearchAdapter(this, Resource.Layout.ListRowParticipants, SearchTableItems.ToArray(), 0);
                            listParticipantSearch.Adapter = adapter;
                            listParticipantSearch.Visibility = ViewStates.Gone;
                            listView.Visibility = ViewStates.Visible;
                            initializeAdapter();
                            filterOrSearch = "S";
                        }
                        // Util.AnnounceTheEvent receives the saved-filter message after every OK,
                        // whichever choice was made.
                        Util.AnnounceTheEvent(this, this.Resources.GetString(Resource.String.filterSavedText));
                    });
                    alert.SetNegativeButton(this.Resources.GetString(Resource.String.CancelButtonText), (sndr, evnt) =>
                    {
                    });
                    alert.Show();
                };
                // Build the search items before any search adapter is made, because each adapter
                // copies SearchTableItems when constructed.
                PopulateSearchTableItems();


                // Recreate the view matching the restored filter. Choice "1" starts on the main
                // list with the search bar; any other choice starts on the search list with the
                // filter bar, filtering by the stored SelectedInterests and showing the count
                // parsed above.
                if (filterChoose == "1")
                {
                    adapter = new ParticipantListSearchAdapter(this, Resource.Layout.ListRowParticipants, SearchTableItems.ToArray(), 0);
                    listParticipantSearch.Visibility = ViewStates.Gone;
                    listView.Visibility = ViewStates.Visible;
                    filterOrSearch = "S";
                }
                else
                {
                    AllBtn.Text = this.Resources.GetString(Resource.String.filteredBtn);
                    adapter = new ParticipantListSearchAdapter(this, Resource.Layout.ListRowParticipants, SearchTableItems.ToArray(), 1);
                    findInterest1 = AndroidSecureStorage.GetInstance().GetString(
                          AndroidSecureStorage.GetFormattedAppString(AppId, "SelectedInterests")).Result;
                    adapter.Filter.InvokeFilter(findInterest1.Trim());
                    rltSearchView.Visibility = ViewStates.Gone;
                    rltFilterView.Visibility = ViewStates.Visible;
                    clearAllFilterText.Visibility = ViewStates.Visible;
                    clearAllFilterLink.Visibility = ViewStates.Visible;
                    clearAllFilterText.Text = this.Resources.GetString(Resource.String.FilteredBy);
                    txtFilterCount.Visibility = ViewStates.Visible;
                    txtFilterIconRed.Visibility = ViewStates.Visible;
                    txtFilterCount.Text = findInterestCount.ToString();
                    listParticipantSearch.Visibility = ViewStates.Visible;
                    listView.Visibility = ViewStates.Gone;
                    filterOrSearch = "F";
                }
                listParticipantSearch.Adapter = adapter;
                #endregion

                // Online, the data is downloaded again in the background and blocked chat
                // participants are synced; offline, the lists are drawn from the local database
                // only. Either way the screen view is reported to analytics on a background
                // thread.
                var networkStatus = (ConnectivityManager)GetSystemService(ConnectivityService);
                var networkInfo = networkStatus.ActiveNetworkInfo;
                if (networkInfo != null && networkInfo.IsConnected)

                {
                    _ = RefreshIfGreaterThan15();


                    UpdteChatBlockedParticipants(allEvents, myParticipantInfo.participantId);
                }
                else
                {
                    SetValuesFromDatabase(AuthToken, GlobleEventId);
                }
                _ = Task.Run(() =>
                {
                    AnalyticsClient.Instance.TrackViewAppear("Participant", GlobleEventId, AuthToken);
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pull-to-refresh on the leaderboard. AddValuesToDatabase downloads participants and, when
        /// gamification is enabled, awaits the leaderboard request, so SetGamificationView reads
        /// the new rows afterwards. The spinner is shown for the whole cycle.
        /// </summary>
        private async void HandleGamificationRefresh(object sender, EventArgs e)
        {
            gamificationrefresher.Refreshing = true;
            await AddValuesToDatabase(AuthToken, GlobleEventId);
            SetGamificationView();
            gamificationrefresher.Refreshing = false;
        }

        /// <summary>
        /// Redraws the leaderboard overlay from the local store. It writes to the views bound by
        /// AddLeaderBoardView, so it must run only after that method has inflated the overlay. Each
        /// leaderboard row gets name, company, title and icon copied from the participant with the
        /// same id; rows with no match keep what they had.
        /// </summary>
        void SetGamificationView()
        {
            // GetParticipants with false gives the full list; the true form is the one counted on
            // the favourites button.
            List<Participants> ParticipantsList = SQLClient.getInstance().GetParticipants(GlobleEventId, false);
            EventLeaderboard eventLeaderboard = SQLClient.getInstance().GetEventLeaderBoard(GlobleEventId);
            var myRank = 0;
            int MyTotalPointsForEvent = 0;
            List<LeaderboardParticipant> leaderboardParticipants = new List<LeaderboardParticipant>();
            ParticipantInfo MyInfo = SQLClient.getInstance().GetParticipantInformation();
            // A missing leaderboard or a missing MyRank leaves rank 0 and an empty row list, which
            // selects the empty-state branches below.
            if (eventLeaderboard != null)
            {
                if (eventLeaderboard.MyRank != null)
                    myRank = eventLeaderboard.MyRank.MyRank;
                leaderboardParticipants = eventLeaderboard.LeaderboardParticipants;
            }
            MyTotalPointsForEvent = GamificationClass.Instance.GetMyTotalPointsForEvent(GlobleEventId);
            foreach (var lbp in leaderboardParticipants)
            {
                var matchingParticipant = ParticipantsList.Where(x => x.ParticipantId == lbp.ParticipantId).ToList().FirstOrDefault();
                if (matchingParticipant != null)
                {
                    lbp.FirstName = matchingParticipant.FirstName;
                    lbp.LastName = matchingParticipant.LastName;
                    lbp.Company = matchingParticipant.Company;
                    lbp.Title = matchingParticipant.Title;
                    lbp.IconUrl = matchingParticipant.IconUrl;
                }
            }

            GamificationlistAdapter = new GamificationParticipantListAdapter(this, leaderboardParticipants, false);
            gamificationlistview.Adapter = GamificationlistAdapter;
            GamificationlistAdapter.NotifyDataSetChanged();

            gamificationlistview.ImportantForAccessibility = ImportantForAccessibility.No;

            txtupperheader.SetTextColor(Android.Graphics.Color.Black);
            txtparticipantRankheader.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
            txtparticipantRankheader.Text = this.Resources.GetString(Resource.String.Rank);
            txtparticipantRankheader.SetTextColor(Android.Graphics.Color.ParseColor("#C6C6C6"));
            txtparticipantPointsheader.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
            txtparticipantPointsheader.Text = this.Resources.GetString(Resource.String.Score);
            txtparticipantPointsheader.SetTextColor(Android.Graphics.Color.ParseColor("#C6C6C6"));

            txtparticipantScore.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
            // The "0,0" custom format with the invariant culture groups thousands with commas and
            // prints at least two digits: 1234 gives "1,234", 5 gives "05", 0 gives "00".
            txtparticipantScore.Text = MyTotalPointsForEvent.ToString("0,0", CultureInfo.InvariantCulture);
            txtparticipantScore.SetTextColor(Android.Graphics.Color.ParseColor("#787878"));
            txtparticipantRank.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
            txtparticipantRank.Text = myRank.ToString();
            txtparticipantRank.SetTextColor(Android.Graphics.Color.ParseColor("#787878"));

            // A message is picked by rank, points and row count, tested in this order: nothing at
            // all shows the get-started text; points but no rows shows a complete-profile link; a
            // rank with exactly one row that is the user shows the challenge text; rows but no
            // points shows dashes and a sub-heading; points and rows with an empty name shows a
            // complete-profile link above the list. Other combinations show the plain list.
            if (myRank == 0 && MyTotalPointsForEvent == 0 && leaderboardParticipants.Count == 0)
            {
                txtparticipantScore.Text = "-";
                txtparticipantRank.Text = "-";
                gamificationlistview.Visibility = ViewStates.Gone;
                linearmiddlelayout.Visibility = ViewStates.Visible;
                txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                txtheader.Text = this.Resources.GetString(Resource.String.GetStartedText);
            }
            else if (myRank == 0 && MyTotalPointsForEvent > 0 && leaderboardParticipants.Count == 0)
            {
                txtparticipantScore.Text = MyTotalPointsForEvent.ToString("0,0", CultureInfo.InvariantCulture);
                txtparticipantRank.Text = "-";
                gamificationlistview.Visibility = ViewStates.Gone;
                linearmiddlelayout.Visibility = ViewStates.Visible;
                var text = this.Resources.GetString(Resource.String.LetsCompete);
                var part1 = this.Resources.GetString(Resource.String.CompleteProfile);
                // The link covers the CompleteProfile phrase where it appears in the message; for
                // a phrase of 8 characters at index 10 the span runs from 10 to 18. The phrase
                // must be present, because IndexOf returns -1 otherwise.
                var startpos = text.IndexOf(part1);

                var end = part1.Length;
                var finalPos = startpos + end;
                SpannableStringBuilder sb = SpannableStringBuilder.ValueOf(text);

                var recyclingClickableSpan = new MyClickableSpan();

                // The link opens the profile screen for a result only when online, so
                // OnActivityResult can rebuild the overlay after a saved profile; offline it shows
                // a toast.
                recyclingClickableSpan.Click += v => {
                    var networkStatus = (ConnectivityManager)GetSystemService(ConnectivityService);
                    var networkInfo = networkStatus.ActiveNetworkInfo;
                    if (networkInfo != null && networkInfo.IsConnected)
                    {
                        CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.Loading), -1, MaskType.Black);
                        Intent intent = new Intent(this, typeof(ProfileListActivity));
                        intent.PutExtra("needbackpress", "true");
                        StartActivityForResult(intent, PROFILE_UPDATE_REQUESTCODE);
                    }
                    else
                        Toast.MakeText(this, this.Resources.GetString(Resource.String.MsgWhenOffline), ToastLength.Short).Show();
                };
                txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                sb.SetSpan(recyclingClickableSpan, startpos, finalPos, SpanTypes.ExclusiveExclusive);
                txtheader.TextFormatted = sb;
                txtheader.MovementMethod = LinkMovementMethod.Instance;
            }
            else if (myRank > 0 && leaderboardParticipants.Count == 1 && MyInfo != null && MyInfo.participantId == leaderboardParticipants[0].ParticipantId)
            {
                txtparticipantScore.Text = MyTotalPointsForEvent.ToString("0,0", CultureInfo.InvariantCulture);
                txtparticipantRank.Text = myRank.ToString();
                gamificationlistview.Visibility = ViewStates.Gone;
                linearmiddlelayout.Visibility = ViewStates.Visible;
                txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                txtheader.Text = this.Resources.GetString(Resource.String.CreateChallenge);
            }
            else if (leaderboardParticipants.Count > 0 && MyTotalPointsForEvent == 0)
            {
                txtparticipantScore.Text = "-";
                txtparticipantRank.Text = "-";
                linearupperlayout.Visibility = ViewStates.Visible;
                txtupperheader.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtupperheader.Text = this.Resources.GetString(Resource.String.LetsCompeteSubText);
            }
            else if (MyTotalPointsForEvent > 0 && MyInfo != null && string.IsNullOrEmpty(MyInfo.FirstName) &&
                string.IsNullOrEmpty(MyInfo.LastName) && leaderboardParticipants.Count > 0)
            {
                var text = this.Resources.GetString(Resource.String.ProfileNeedsToBeCreatedText);
                var part1 = this.Resources.GetString(Resource.String.CompleteProfile);
                var startpos = text.IndexOf(part1);

                var end = part1.Length;
                var finalPos = startpos + end;
                SpannableStringBuilder sb = SpannableStringBuilder.ValueOf(text);
                var recyclingClickableSpan = new MyClickableSpan();

                recyclingClickableSpan.Click += v => {
                    var networkStatus = (ConnectivityManager)GetSystemService(ConnectivityService);
                    var networkInfo = networkStatus.ActiveNetworkInfo;
                    if (networkInfo != null && networkInfo.IsConnected)
                    {
                        CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.Loading), -1, MaskType.Black);
                        Intent intent = new Intent(this, typeof(ProfileListActivity));
                        intent.PutExtra("needbackpress", "true");
                        StartActivityForResult(intent, PROFILE_UPDATE_REQUESTCODE);
                    }
                    else
                        Toast.MakeText(this, this.Resources.GetString(Resource.String.MsgWhenOffline), ToastLength.Short).Show();
                };
                sb.SetSpan(recyclingClickableSpan, startpos, finalPos, SpanTypes.ExclusiveExclusive);
                txtupperheader.TextFormatted = sb;
                txtupperheader.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtupperheader.MovementMethod = LinkMovementMethod.Instance;
                txtparticipantRank.Text = "-";
                txtparticipantScore.Text = MyTotalPointsForEvent.ToString("0,0", CultureInfo.InvariantCulture);
                linearupperlayout.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Handler for the top profile link: shows the loading HUD and opens the profile screen
        /// with needbackpress set. It uses StartActivity, so no result comes back; OnResume
        /// relabels the link when this screen returns.
        /// </summary>
        private void ClickableSpanClick(View obj)
        {
            CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.Loading), -1, MaskType.Black);
            Intent intent = new Intent(this, typeof(ProfileListActivity));
            intent.PutExtra("needbackpress", "true");
            StartActivity(intent);
        }

        /// <summary>
        /// Keeps the sticky list's scroll state in a static field, so it outlives this instance and
        /// is applied by the next OnResume of this activity type.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle state)
        {
            base.OnSaveInstanceState(state);

            mListState = listView.OnSaveInstanceState();
        }
        static IParcelable mListState = null;
        /// <summary>
        /// Static flag set by FormatButton: true only while the favourites tab is selected.
        /// </summary>
        public static bool isFavouritesOpen = false;
        /// <summary>
        /// Refreshes what may change while another screen is open: the favourites count in the tab
        /// label and the create or update profile label, now with a span that has no underline. If
        /// OnCreate hid the profile layout, the label is still rebuilt but stays hidden. A saved
        /// list state is restored once and then cleared, so later resumes keep the current scroll.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                FavoritesBtn.Text = string.Format("{0} ({1})",
                    this.Resources.GetString(Resource.String.FavBtn),
                     SQLClient.getInstance().GetParticipants(GlobleEventId, true).Count);
                ParticipantInfo myParticipantInfo = SQLClient.getInstance().GetParticipantInformation();
                MenuEvents allEvents = SQLClient.getInstance().GetAllMenuEvents();
                var text = this.Resources.GetString(Resource.String.UpdateProfile).ToUpper();
                if (myParticipantInfo == null || string.IsNullOrWhiteSpace(myParticipantInfo.FirstName))
                {
                    text = this.Resources.GetString(Resource.String.CreateProfile).ToUpper();
                }
                SpannableString ss = new SpannableString(text);
                var foreColor = Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor);
                if (!Util.IsColorDark(foreColor))
                {
                    foreColor = Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor);
                }
                var clickableSpan = new CustomClickableSpanWithoutUnderline(foreColor);
                clickableSpan.Click += ClickableSpanClick;
                ss.SetSpan(clickableSpan, 0, text.Length, SpanTypes.ExclusiveExclusive);
                addOrEditProfile.TextFormatted = ss;
                addOrEditProfile.MovementMethod = new LinkMovementMethod();
                if (mListState != null)
                {
                    listView.OnRestoreInstanceState(mListState);
                }
                mListState = null;

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Reads the last participant refresh time from the utility table, falling back to five
        /// years ago when there is none, writes both times to the error console and then calls
        /// setValues(2), which downloads the participants.
        /// </summary>
        private async Task RefreshIfGreaterThan15()
        {
            try
            {
                List<Utility> utilityItems = SQLClient.getInstance().GetUtility(GlobleEventId);
                DateTime lastRefreshTime;
                if (utilityItems.Count > 0)
                {
                    lastRefreshTime = utilityItems[0].ParticipantDatetime;
                }
                else
                {
                    lastRefreshTime = DateTime.Now.AddYears(-5);
                }

                Console.Error.WriteLine("DateTime.Now : " + DateTime.Now.ToUniversalTime().ToString());
                Console.Error.WriteLine("SqlLastTime : " + lastRefreshTime.ToString());
                await setValues(2);
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// State 1 draws from the local database when it already has participants for the event and
        /// downloads only when it has none; state 2 always downloads; any other value does nothing.
        /// Failures show a toast prefixed with the method name.
        /// </summary>
        public async Task setValues(int state)
        {
            try
            {
                var ParticipantCheck = SQLClient.getInstance().GetParticipants(GlobleEventId, false);
                if (state == 1)
                {
                    if (ParticipantCheck.Count > 0)
                    {
                        SetValuesFromDatabase(AuthToken, GlobleEventId);
                    }
                    else
                    {
                        await AddValuesToDatabase(AuthToken, GlobleEventId, true);
                    }
                }
                else if (state == 2)
                {
                    await AddValuesToDatabase(AuthToken, GlobleEventId, true);
                }
            }
            catch (Exception exp)
            {
                Toast.MakeText(this, "setValues" + exp.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Redraws from the local store; the parameters hide the fields of the same names. On the
        /// All tab the search items are rebuilt first. initializeAdapter then builds the list for
        /// the current tab, and the favourites label takes the current favourite count, e.g. three
        /// favourites give "label (3)".
        /// </summary>
        public void SetValuesFromDatabase(string AuthToken, int GlobleEventId)
        {
            try
            {
                if (CurrentBtnId == 1)
                {
                    emptyList.Text = this.Resources.GetString(Resource.String.noParticipantFound);
                    PopulateSearchTableItems();
                }
                initializeAdapter();
                FavoritesBtn.Text = string.Format("{0} ({1})",
                    this.Resources.GetString(Resource.String.FavBtn),
                    SQLClient.getInstance().GetParticipants(GlobleEventId, true).Count);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Clearing before copying keeps repeated calls from duplicating rows. Any exception is
        /// swallowed, leaving whatever SearchTableItems held at that point.
        /// </summary>
        private void PopulateSearchTableItems()
        {
            try
            {
                SearchListItems = SQLClient.getInstance().GetParticipants(GlobleEventId, false);
                SearchTableItems.Clear();
                for (int i = 0; i < SearchListItems.Count; i++)
                {
                    SearchTableItems.Add(new ParticipantBaseClass { FirstName = SearchListItems[i].FirstName, LastName = SearchListItems[i].LastName, ParticipantId = SearchListItems[i].ParticipantId.ToString(), Company = SearchListItems[i].Company, IconUrl = SearchListItems[i].IconUrl, Title = SearchListItems[i].Title });
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Shows cached data at once, then, when online, downloads the event's participants and
        /// redraws on success. The download runs on a worker thread and its continuation brings the
        /// result back with RunOnUiThread. "success" fetches the user state and redraws; "failed",
        /// "retry" and any other result offer a retry dialog wired to HandleService.
        /// </summary>
        public async Task AddValuesToDatabase(string AuthToken, int GlobleEventId, bool showLoaderScreen = false)
        {
            SetValuesFromDatabase(AuthToken, GlobleEventId);
            // Only the first of overlapping callers takes over the spinner and disables the
            // profile link, so the link is not disabled a second time while a refresh is running.
            if (refreshInProgress == false)
            {
                refreshInProgress = true;
                refresher.Refreshing = true;
                addOrEditProfile.Enabled = false;
                addOrEditProfile.Clickable = false;
            }
            try
            {
                var networkStatus = (ConnectivityManager)GetSystemService(ConnectivityService);
                var networkInfo = networkStatus.ActiveNetworkInfo;
                if (networkInfo != null && networkInfo.IsConnected)

                {
                    await Task.Run(async () =>
                    {
                        // The in-progress flag on the shared API client is cleared before each
                        // participant request.
                        APIClient.getInstance().GetParticipantsInProgress = false;
                        await APIClient.getInstance().GetParticipants(AuthToken, GlobleEventId).ContinueWith(t2 =>
                        {
                            // RunOnUiThread queues this callback, so the outer await can finish
                            // and the leaderboard request below can start before the result is
                            // handled. Every outcome ends by clearing refreshInProgress, stopping
                            // the spinner and re-enabling the profile link.
                            RunOnUiThread(async () =>
                            {
                                if (t2.Result == "success")
                                {
                                    CustomAndHudDialog.Shared.Dismiss(null);
                                    await UserStateManager.GetInstance().GetStateEntityFromServer(AuthToken, GlobleEventId);

                                    SetValuesFromDatabase(AuthToken, GlobleEventId);

                                    CustomAndHudDialog.Shared.Dismiss(null);
                                }
                                else if (t2.Result == "failed" || t2.Result == "retry")
                                {
                                    CustomAndHudDialog.Shared.Dismiss(null);
                                    DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService);
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss(null);
                                    DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService);
                                }

                                refreshInProgress = false;
                                refresher.Refreshing = false;
                                addOrEditProfile.Enabled = true;
                                addOrEditProfile.Clickable = true;
                            });
                        });
                    });

                    // Leaderboard data is fetched only for events with gamification on, and is
                    // awaited so that HandleGamificationRefresh redraws with it.
                    if (GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
                    {
                        await Task.Run(async () => await APIClient.getInstance().GetEventLeaderBoard(AuthToken, GlobleEventId));
                    }
                }
                else
                {
                    // Offline: toast, release the refresh state and the HUD, and fall back to the
                    // local data.
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.MsgWhenOffline), ToastLength.Short).Show();
                    refreshInProgress = false;
                    refresher.Refreshing = false;

                    addOrEditProfile.Enabled = true;
                    addOrEditProfile.Clickable = true;
                    CustomAndHudDialog.Shared.Dismiss(null);
                    SetValuesFromDatabase(AuthToken, GlobleEventId);
                }

            }

            catch (Exception exp)
            {
                // Any exception releases the same refresh state and HUD as the offline path and
                // shows its message.
                refreshInProgress = false;
                refresher.Refreshing = false;
                addOrEditProfile.Enabled = true;
                addOrEditProfile.Clickable = true;
                CustomAndHudDialog.Shared.Dismiss(null);
                Toast.MakeText(this, exp.Message, ToastLength.Short).Show();

            }
        }

        /// <summary>
        /// Callback of the retry dialog: true runs the whole refresh again, false leaves the screen
        /// as it is.
        /// </summary>
        public async void HandleService(bool isClick)
        {
            if (isClick)
            {
                await AddValuesToDatabase(AuthToken, GlobleEventId);
            }
        }
        /// <summary>
        /// Builds a fresh main adapter for the current tab: the favourites adapter for tab 5, the
        /// full list otherwise. On the full list, a non-blank search text keeps the search list in
        /// front; otherwise the empty message replaces an empty list. It also ends any refresh
        /// state, which is how AddValuesToDatabase's redraw stops the spinner.
        /// </summary>
        private void initializeAdapter()
        {
            try
            {
                if (CurrentBtnId == 5)
                {
                    emptyList.Text = this.Resources.GetString(Resource.String.noFavFound);

                    MainListadapter = new ParticipantListAdapter(this, true);
                    if (MainListadapter.IsEmpty)
                    {
                        listView.Visibility = ViewStates.Gone;
                        emptyList.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        listView.Visibility = ViewStates.Visible;
                        emptyList.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    emptyList.Text = this.Resources.GetString(Resource.String.noParticipantFound);
                    MainListadapter = new ParticipantListAdapter(this, false);
                    if (editSearch.Text != null && !string.IsNullOrWhiteSpace(editSearch.Text.ToString()))
                    {
                        listParticipantSearch.Visibility = ViewStates.Visible;
                        listView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        if (MainListadapter.IsEmpty)
                        {
                            listView.Visibility = ViewStates.Gone;
                            emptyList.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            listView.Visibility = ViewStates.Visible;
                            emptyList.Visibility = ViewStates.Gone;
                        }
                    }
                }
                listView.Adapter = MainListadapter;
                MainListadapter.NotifyDataSetChanged();
                refresher.Refreshing = false;
                refreshInProgress = false;

            }
            catch (Exception exp)
            {
                Console.WriteLine("Error: " + exp.Message);
            }
        }
        /// <summary>
        /// Reads the tapped row's Instance property by reflection to get the Participants object,
        /// then opens the detail slider with the row position, that participant's id and SlideType
        /// "WithOutSearch". A row without that property gives a null participant, and the resulting
        /// exception is swallowed, so nothing opens.
        /// </summary>
        protected void OnMainListItemClick(object sender, ListView.ItemClickEventArgs e)
        {
            try
            {

                var value = MainListadapter.GetItem(e.Position);
                Type type = value.GetType();
                var propInfo = type.GetProperty("Instance");
                var participant = propInfo == null ? null : propInfo.GetValue(value, null) as Participants;

                Intent intent = new Intent(this, typeof(ParticipantDetailsSlideActivity));
                intent.PutExtra("IndexId", e.Position.ToString());
                intent.PutExtra("ParticipantId", participant.ParticipantId.ToString());
                intent.PutExtra("SlideType", "WithOutSearch");
                StartActivity(intent);
                this.OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Positions here index the search adapter's MatchItems, the currently matched subset, so
        /// the id is read from there; the slider is told "WithSearch".
        /// </summary>
        protected void OnListItemClick(object sender, ListView.ItemClickEventArgs e)
        {
            try
            {
                string id = adapter.MatchItems[e.Position].ParticipantId;
                Intent intent = new Intent(this, typeof(ParticipantDetailsSlideActivity));
                intent.PutExtra("IndexId", e.Position.ToString());
                intent.PutExtra("ParticipantId", id);
                intent.PutExtra("SlideType", "WithSearch");
                StartActivity(intent);
                this.OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);


            }
            catch (Exception exp)
            {
                Toast.MakeText(this, exp.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Blank or whitespace text resets the search adapter and returns to the main list, hiding
        /// the empty message; other text shows the search list and filters by the trimmed text.
        /// Clearing editSearch in code also lands here, which the clear-filter paths rely on.
        /// </summary>
        public void SearchHandleClick(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty((e.Text).ToString()) || string.IsNullOrWhiteSpace(e.Text.ToString()))
                {
                    adapter.ResetSearch();
                    listParticipantSearch.Visibility = ViewStates.Gone;
                    listView.Visibility = ViewStates.Visible;
                    emptyList.Visibility = ViewStates.Gone;
                }
                else
                {
                    listParticipantSearch.Visibility = ViewStates.Visible;
                    listView.Visibility = ViewStates.Gone;
                    adapter.Filter.InvokeFilter(e.Text.ToString().Trim());
                }
            }
            catch (Exception exp)
            {
                Toast.MakeText(this, exp.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Pull-to-refresh starts AddValuesToDatabase without awaiting it; the refresh code stops
        /// the spinner itself.
        /// </summary>
        private void HandleRefresh(object sender, EventArgs e)
        {
            AddValuesToDatabase(AuthToken, GlobleEventId);
        }
        /// <summary>
        /// Back opens or closes the side menu instead of leaving the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Toggle();
        }

        /// <summary>
        /// Switches tabs: updates the favourites count, stores BtnId in CurrentBtnId, gives the
        /// chosen button the theme color and the others the fixed inactive colors, and swaps the
        /// visible content. Tabs 1 and 5 first remove the leaderboard overlay; tab 6 hides the
        /// lists, bars, profile link and advert area and adds it. Any other id only updates the
        /// count and CurrentBtnId. Errors show a toast.
        /// </summary>
        private void FormatButton(int BtnId)
        {
            try
            {
                FavoritesBtn.Text = string.Format("{0} ({1})",
                    this.Resources.GetString(Resource.String.FavBtn),
                    SQLClient.getInstance().GetParticipants(GlobleEventId, true).Count);
                CurrentBtnId = BtnId;
                if (BtnId == 1)
                {
                    isFavouritesOpen = false;
                    RemoveLeaderBoardView();
                    if (Util.IsColorDark(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        if (IsLeaderBoardEnable)
                        {
                            LeaderboardbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                            LeaderboardBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        }
                        AllBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                        AllBtn.SetTextColor(Android.Graphics.Color.White);
                        FavoritesBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                        FavoritesBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        segmentSeparator.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        if (IsLeaderBoardEnable)
                        {
                            LeaderboardbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                            LeaderboardBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        }
                        AllBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                        AllBtn.SetTextColor(Android.Graphics.Color.White);
                        FavoritesBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                        FavoritesBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        segmentSeparator.Visibility = ViewStates.Visible;
                    }
                    MainListadapter = new ParticipantListAdapter(this, false);

                    listView.Adapter = MainListadapter;
                    MainListadapter.NotifyDataSetChanged();
                    // Returning to All restores whichever bar was active: the search bar in "S"
                    // mode, or the filter bar with its red icon and count in "F" mode.
                    if (filterOrSearch == "S")
                    {
                        rltSearchView.Visibility = ViewStates.Visible;
                        rltFilterView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        rltSearchView.Visibility = ViewStates.Gone;
                        rltFilterView.Visibility = ViewStates.Visible;
                        txtFilterIconRed.Visibility = ViewStates.Visible;
                        txtFilterCount.Visibility = ViewStates.Visible;
                    }

                    // The filter icon is hidden when there are no interests or the first one has
                    // Id 0, and shown otherwise.
                    if (listItems.Count == 0 || listItems.FirstOrDefault().Id == 0)
                    {
                        txtFilterIcon.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        txtFilterIcon.Visibility = ViewStates.Visible;
                    }
                    emptyList.Text = this.Resources.GetString(Resource.String.noParticipantFound);
                    // The main list is shown only with no search text in search mode; a search
                    // text or an active filter keeps the search list in front.
                    if ((editSearch.Text == null || string.IsNullOrWhiteSpace(editSearch.Text.ToString())) && filterOrSearch == "S")
                    {
                        if (MainListadapter.IsEmpty)
                        {
                            listView.Visibility = ViewStates.Gone;
                            emptyList.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            listView.Visibility = ViewStates.Visible;
                            emptyList.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        listParticipantSearch.Visibility = ViewStates.Visible;
                        listView.Visibility = ViewStates.Gone;
                    }
                }
                else if (BtnId == 5)
                {
                    isFavouritesOpen = true;
                    RemoveLeaderBoardView();
                    if (Util.IsColorDark(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        if (IsLeaderBoardEnable)
                        {
                            LeaderboardbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                            LeaderboardBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        }
                        AllBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                        AllBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        FavoritesBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                        FavoritesBtn.SetTextColor(Android.Graphics.Color.White);
                        segmentSeparator.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        if (IsLeaderBoardEnable)
                        {
                            LeaderboardbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                            LeaderboardBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        }
                        AllBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                        AllBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        FavoritesBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                        FavoritesBtn.SetTextColor(Android.Graphics.Color.White);
                        segmentSeparator.Visibility = ViewStates.Visible;
                    }

                    // Favourites hide the search and filter bars and the filter icon, so no filter
                    // applies on this tab; the filter state itself is kept for when All is chosen
                    // again.
                    MainListadapter = new ParticipantListAdapter(this, true);

                    listView.Adapter = MainListadapter;
                    MainListadapter.NotifyDataSetChanged();
                    rltSearchView.Visibility = ViewStates.Gone;
                    txtFilterIcon.Visibility = ViewStates.Gone;
                    rltFilterView.Visibility = ViewStates.Gone;
                    txtFilterIconRed.Visibility = ViewStates.Gone;
                    txtFilterCount.Visibility = ViewStates.Gone;
                    emptyList.Text = this.Resources.GetString(Resource.String.noFavFound);
                    listParticipantSearch.Visibility = ViewStates.Gone;
                    if (MainListadapter.IsEmpty)
                    {
                        listView.Visibility = ViewStates.Gone;
                        emptyList.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        listView.Visibility = ViewStates.Visible;
                        emptyList.Visibility = ViewStates.Gone;
                    }
                }
                else if (BtnId == 6)
                {
                    // The leaderboard tab hides every list-related view, including the profile
                    // link and advert area, which RemoveLeaderBoardView restores when another tab
                    // is chosen.
                    isFavouritesOpen = false;


                    if (Util.IsColorDark(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        AllBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                        AllBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        FavoritesBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                        FavoritesBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        LeaderboardbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                        LeaderboardBtn.SetTextColor(Android.Graphics.Color.White);
                    }
                    else
                    {
                        AllBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                        AllBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        FavoritesBtnbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor("#D8D8D8"));
                        FavoritesBtn.SetTextColor(Android.Graphics.Color.ParseColor("#727272"));
                        LeaderboardbackgroundGradient.SetColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                        LeaderboardBtn.SetTextColor(Android.Graphics.Color.White);
                    }
                    rltSearchView.Visibility = ViewStates.Gone;
                    txtFilterIcon.Visibility = ViewStates.Gone;
                    rltFilterView.Visibility = ViewStates.Gone;
                    txtFilterIconRed.Visibility = ViewStates.Gone;
                    txtFilterCount.Visibility = ViewStates.Gone;
                    listView.Visibility = ViewStates.Gone;
                    addOrEditProfile.Visibility = ViewStates.Gone;
                    emptyList.Visibility = ViewStates.Gone;
                    linearLayoutbottom.Visibility = ViewStates.Gone;
                    listParticipantSearch.Visibility = ViewStates.Gone;

                    AddLeaderBoardView();
                }
            }
            catch (Exception exp)
            {
                Toast.MakeText(this, exp.Message, ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Inflates the leaderboard overlay, binds the fields SetGamificationView reuses later,
        /// fills it from the local leaderboard and adds it to mFrameMain once. Rank and points are
        /// read before the isLeaderBoardShown check, but nothing is built when the overlay is
        /// already shown. Exceptions go to the console and leave isLeaderBoardShown false.
        /// </summary>
        void AddLeaderBoardView()
        {
            try
            {
                EventLeaderboard eventLeaderboard = SQLClient.getInstance().GetEventLeaderBoard(GlobleEventId);
                var myRank = 0;
                int MyTotalPointsForEvent = 0;
                List<LeaderboardParticipant> leaderboardParticipants = new List<LeaderboardParticipant>();
                ParticipantInfo MyInfo = SQLClient.getInstance().GetParticipantInformation();
                if (eventLeaderboard != null)
                {
                    if (eventLeaderboard.MyRank != null)
                        myRank = eventLeaderboard.MyRank.MyRank;
                    leaderboardParticipants = eventLeaderboard.LeaderboardParticipants;
                }
                MyTotalPointsForEvent = GamificationClass.Instance.GetMyTotalPointsForEvent(GlobleEventId);
                if (isLeaderBoardShown)
                {
                    return;
                }
                // Inflated without a parent; mFrameMain.AddView at the end attaches it.
                LeaderBoardView = this.LayoutInflater.Inflate(Resource.Layout.LeaderBoardFragmentLayout, null, false);
                LinearLayout mainView = LeaderBoardView.FindViewById<LinearLayout>(Resource.Id.mainView);
                // This local txtHeading is the overlay's own view and hides the activity field of
                // the same name.
                TextView txtHeading = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtHeading);
                TextView txtIcon = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtIcon);
                txtparticipantScore = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtParticipantScore);
                txtparticipantRankheader = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtParticipantRankHeader);
                txtparticipantPointsheader = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtParticipantScoreheader);
                txtparticipantRank = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtParticipantRank);

                txtheader = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtheader);
                gamificationlistview = LeaderBoardView.FindViewById<ListView>(Resource.Id.gamificationlistview);
                linearmiddlelayout = LeaderBoardView.FindViewById<LinearLayout>(Resource.Id.linearmiddlelayout);
                linearupperlayout = LeaderBoardView.FindViewById<LinearLayout>(Resource.Id.linearupperlayout);
                txtupperheader = LeaderBoardView.FindViewById<TextView>(Resource.Id.txtupperheader);
                gamificationrefresher = LeaderBoardView.FindViewById<SwipeRefreshLayout>(Resource.Id.gamificationrefresher);
                gamificationrefresher.SetColorSchemeColors(Resource.Color.xam_dark_blue, Resource.Color.xam_purple,
                    Resource.Color.xam_gray,
                    Resource.Color.xam_yellow);
                // Each inflation wires a handler onto its own new refresher.
                gamificationrefresher.Refresh += HandleGamificationRefresh;
                listView.Visibility = ViewStates.Gone;
                List<Participants> ParticipantsList =SQLClient.getInstance().GetParticipants(GlobleEventId, false);
                // Name, company, title and icon are copied onto the leaderboard rows from the
                // participants table by id; rows whose id is not found there keep their own
                // values.
                foreach (var lbp in leaderboardParticipants)
                {
                    var matchingParticipant = ParticipantsList.Where(x => x.ParticipantId == lbp.ParticipantId).ToList().FirstOrDefault();
                    if (matchingParticipant!=null)
                    {
                        lbp.FirstName = matchingParticipant.FirstName;
                        lbp.LastName = matchingParticipant.LastName;
                        lbp.Company = matchingParticipant.Company;
                        lbp.Title = matchingParticipant.Title;
                        lbp.IconUrl = matchingParticipant.IconUrl;
                    }
                }
         
                GamificationlistAdapter = new GamificationParticipantListAdapter(this, leaderboardParticipants, false);
                gamificationlistview.Adapter = GamificationlistAdapter;
                GamificationlistAdapter.NotifyDataSetChanged();

                // Tapping a row opens that entry's page; the position indexes the same
                // leaderboardParticipants list given to the adapter.
                gamificationlistview.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
                {
                    Intent intent = new Intent(this, typeof(LeaderBoardParticipantActivity));
                    intent.PutExtra("ParticipantId", leaderboardParticipants.ElementAt(e.Position).ParticipantId.ToString());
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
                };

                // Glyph codes shown in the icon typeface. The heading glyph takes the top-nav
                // background color when that is dark, or the foreground color when the background
                // is light.
                txtIcon.Text = "\uF091";
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txtIcon.SetTextColor(Android.Graphics.Color.ParseColor("#C6C6C6"));
                txtHeading.Text = "\uF138";
                txtHeading.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                if (Util.IsColorDark(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                }
                else
                {
                    txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                }

                // Tapping the overlay's main view opens the user's own points screen.
                mainView.Click += LinearLeaderboardView_Click;

                txtupperheader.SetTextColor(Android.Graphics.Color.Black);
                txtparticipantRankheader.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
                txtparticipantRankheader.Text = this.Resources.GetString(Resource.String.Rank);
                txtparticipantRankheader.SetTextColor(Android.Graphics.Color.ParseColor("#C6C6C6"));
                txtparticipantPointsheader.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
                txtparticipantPointsheader.Text = this.Resources.GetString(Resource.String.Score);
                txtparticipantPointsheader.SetTextColor(Android.Graphics.Color.ParseColor("#C6C6C6"));

                txtparticipantScore.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtparticipantScore.Text = MyTotalPointsForEvent.ToString("0,0", CultureInfo.InvariantCulture);
                txtparticipantScore.SetTextColor(Android.Graphics.Color.ParseColor("#787878"));
                txtparticipantRank.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
                txtparticipantRank.Text = myRank.ToString();
                txtparticipantRank.SetTextColor(Android.Graphics.Color.ParseColor("#787878"));

                // Same message selection as SetGamificationView, in the same order; keep the two
                // in step when changing either.
                if (myRank == 0 && MyTotalPointsForEvent == 0 && leaderboardParticipants.Count == 0)
                {
                    txtparticipantScore.Text = "-";
                    txtparticipantRank.Text = "-";
                    gamificationlistview.Visibility = ViewStates.Gone;
                    linearmiddlelayout.Visibility = ViewStates.Visible;
                    txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                    txtheader.Text = this.Resources.GetString(Resource.String.GetStartedText);
                }
                else if (myRank == 0 && MyTotalPointsForEvent > 0 && leaderboardParticipants.Count == 0)
                {
                    txtparticipantScore.Text = MyTotalPointsForEvent.ToString("0,0", CultureInfo.InvariantCulture);
                    txtparticipantRank.Text = "-";
                    gamificationlistview.Visibility = ViewStates.Gone;
                    linearmiddlelayout.Visibility = ViewStates.Visible;
                    var text = this.Resources.GetString(Resource.String.LetsCompete);
                    var part1 = this.Resources.GetString(Resource.String.CompleteProfile);
                    var startpos = text.IndexOf(part1);

                    var end = part1.Length;
                    var finalPos = startpos + end;
                    SpannableStringBuilder sb = SpannableStringBuilder.ValueOf(text);
                    var recyclingClickableSpan = new MyClickableSpan();

                    recyclingClickableSpan.Click += v => {
                        var networkStatus = (ConnectivityManager)GetSystemService(ConnectivityService);
                        var networkInfo = networkStatus.ActiveNetworkInfo;
                        if (networkInfo != null && networkInfo.IsConnected)
                        {
                            CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.Loading), -1, MaskType.Black);
                            Intent intent = new Intent(this, typeof(ProfileListActivity));
                            intent.PutExtra("needbackpress", "true");
                            StartActivityForResult(intent, PROFILE_UPDATE_REQUESTCODE);
                        }
                        else
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.MsgWhenOffline), ToastLength.Short).Show();
                    };
                    txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                    sb.SetSpan(recyclingClickableSpan, startpos, finalPos, SpanTypes.ExclusiveExclusive);
                    txtheader.TextFormatted = sb;
                    txtheader.MovementMethod = LinkMovementMethod.Instance;
                }
                else if (myRank > 0 && leaderboardParticipants.Count == 1 && MyInfo != null && MyInfo.participantId == leaderboardParticipants[0].ParticipantId)
                {
                    txtparticipantScore.Text = MyTotalPointsForEvent.ToString("0,0", CultureInfo.InvariantCulture);
                    txtparticipantRank.Text = myRank.ToString();
                    gamificationlistview.Visibility = ViewStates.Gone;
                    linearmiddlelayout.Visibility = ViewStates.Visible;
                    txtheader.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                    txtheader.Text = this.Resources.GetString(Resource.String.CreateChallenge);
                }
                else if (leaderboardParticipants.Count > 0 && MyTotalPointsForEvent == 0)
                {
                    txtparticipantScore.Text = "-";
                    txtparticipantRank.Text = "-";
                    linearupperlayout.Visibility = ViewStates.Visible;
                    txtupperheader.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
                    txtupperheader.Text = this.Resources.GetString(Resource.String.LetsCompeteSubText);
                }
                else if (MyTotalPointsForEvent > 0 && MyInfo !=null && string.IsNullOrEmpty(MyInfo.FirstName) && 
                    string.IsNullOrEmpty(MyInfo.LastName) && leaderboardParticipants.Count > 0)
                {
                    var text = this.Resources.GetString(Resource.String.ProfileNeedsToBeCreatedText);
                    var part1 = this.Resources.GetString(Resource.String.CompleteProfile);
                    var startpos = text.IndexOf(part1);

                    var end = part1.Length;
                    var finalPos = startpos + end;
                    SpannableStringBuilder sb = SpannableStringBuilder.ValueOf(text);
                    var recyclingClickableSpan = new MyClickableSpan();

                    recyclingClickableSpan.Click += v => {
                        var networkStatus = (ConnectivityManager)GetSystemService(ConnectivityService);
                        var networkInfo = networkStatus.ActiveNetworkInfo;
                        if (networkInfo != null && networkInfo.IsConnected)
                        {
                            CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.Loading), -1, MaskType.Black);
                            Intent intent = new Intent(this, typeof(ProfileListActivity));
                            intent.PutExtra("needbackpress", "true");
                            StartActivityForResult(intent, PROFILE_UPDATE_REQUESTCODE);
                        }
                        else
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.MsgWhenOffline), ToastLength.Short).Show();
                    };
                    sb.SetSpan(recyclingClickableSpan, startpos, finalPos, SpanTypes.ExclusiveExclusive);
                    txtupperheader.TextFormatted = sb;
                    txtupperheader.SetTypeface(FontFactory.GetFontRegular(this), Android.Graphics.TypefaceStyle.Normal);
                    txtupperheader.MovementMethod = LinkMovementMethod.Instance;
                    txtparticipantRank.Text = "-";
                    txtparticipantScore.Text = MyTotalPointsForEvent.ToString("0,0", CultureInfo.InvariantCulture);
                    linearupperlayout.Visibility = ViewStates.Visible;
                }
                // The overlay is attached and the flag set only after everything above has run, so
                // a failure earlier adds nothing to mFrameMain.
                mFrameMain.AddView(LeaderBoardView);

                isLeaderBoardShown = true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception", e);
            }
        }

        /// <summary>
        /// A successful return from the profile screen opened by the leaderboard links rebuilds the
        /// overlay: it is removed, the flag is reset so AddLeaderBoardView does not return early,
        /// and a new one is inflated with fresh data. Other results just go on to the base class.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                if (requestCode == PROFILE_UPDATE_REQUESTCODE && resultCode == Result.Ok)
                {
                    mFrameMain.RemoveView(LeaderBoardView);
                    isLeaderBoardShown = false;
                    AddLeaderBoardView();
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception", e);
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }
        /// <summary>
        /// Opens the user's points screen with the same slide-in animation the list taps use.
        /// </summary>
        void LinearLeaderboardView_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(MyPointViewActivity));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
        }
        /// <summary>
        /// Detaches the overlay when one is showing and resets isLeaderBoardShown either way. It
        /// also hides the filter bar, which FormatButton(1) shows again in "F" mode. The bottom
        /// advert area is shown unless Utils.getRandom, given the event's advert count, returns a
        /// negative value, and the profile link is made visible again.
        /// </summary>
        void RemoveLeaderBoardView()
        {
            if (IsLeaderBoardEnable && LeaderBoardView != null && isLeaderBoardShown)
            {
                mFrameMain.RemoveView(LeaderBoardView);
            }
            rltFilterView.Visibility = ViewStates.Gone;
            isLeaderBoardShown = false;
            var IntGet = Utils.getRandom(
                    SQLClient.getInstance().GetAllEventAdvertisement(
                        GlobleEventId.ToString()).Count);
            try
            {
                if (IntGet < 0)
                {
                    linearLayoutbottom.Visibility = ViewStates.Gone;
                }
                else
                {
                    linearLayoutbottom.Visibility = ViewStates.Visible;
                }
                addOrEditProfile.Visibility = ViewStates.Visible;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When messaging is enabled, syncs the blocked flag of local chat participants with the
        /// server on a worker thread. A null reply leaves local flags untouched. Otherwise every
        /// local record is first set to unblocked, then each id in the server list is set to
        /// blocked, creating a record with just Id and Blocked for ids not stored yet. The reset
        /// comes first so participants no longer blocked lose the flag.
        /// </summary>
        void UpdteChatBlockedParticipants(MenuEvents allEvents, int participantId)
        {
            if (allEvents.EnableMessaging)
            {
                _ = Task.Run(async () =>
                {
                    try
                    {
                        var blockedParticipants = await ChatAPIClient.Instance.ListBlockedParticipants(AuthToken, participantId);
                        if (blockedParticipants == null)
                        {
                            return;
                        }

                        var chatParticipants = ChatSQLClient.getInstance().ListChatParticipants();
                        if (chatParticipants != null && chatParticipants.Any())
                        {
                            // Reset the blocked state of every locally stored chat participant
                            foreach (var chatParticipant in chatParticipants)
                            {
                                chatParticipant.Blocked = false;
                                ChatSQLClient.getInstance().UpdateChatParticipant(chatParticipant);
                            }
                        }

                        // A null or empty block list marks nothing, so after the reset above every
                        // local chat participant ends up unblocked.
                        if (blockedParticipants.ListOfChatBlocks?.Any() == true)
                        {
                            // Now for each blocked participant, update them in local DB
                            foreach (var blockedParticipant in blockedParticipants.ListOfChatBlocks)
                            {
                                var chatParticipant = ChatSQLClient.getInstance().GetChatParticipantById(blockedParticipant.BlockedParticipantId);
                                if (chatParticipant != null)
                                {
                                    // Chat participant already exists in local DB, just update Blocked value
                                    chatParticipant.Blocked = true;
                                    ChatSQLClient.getInstance().UpdateChatParticipant(chatParticipant);
                                }
                                else
                                {
                                    // Chat participant does not exist in local DB, create it with Blocked = true and save in local DB
                                    var blockedChatParticipant = new ChatParticipant
                                    {
                                        Id = blockedParticipant.BlockedParticipantId,
                                        Blocked = true
                                    };
                                    ChatSQLClient.getInstance().SaveChatParticipant(blockedChatParticipant);
                                }
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        Console.WriteLine("Error: " + exp.Message);
                    }
                });
            }
        }

        /// <summary>
        /// ClickableSpan that forwards taps to the Click delegate; with no delegate set, a tap does
        /// nothing.
        /// </summary>
        class MyClickableSpan : ClickableSpan
        {
            public Action<View> Click;

            public override void OnClick(View widget)
            {
                Click?.Invoke(widget);
            }

        }
    }
}
