/*
 * Shows the details of one event read from the local database and lets the user join it,
 * optionally with an access code. OnCreate loads the event by the "id" intent extra, colours the
 * screen from the theme values in Utils, and fills the header, date range, location and map
 * sections. Tapping the join button sends the event id and code to the server. The reply string
 * picks the outcome: a success path that stores the new token and moves on, or a dialog whose
 * callback clears stored event state. The map fragment is created once and filled in OnMapReady
 * after SetupMapIfNeeded asks for it.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using EventApp.Core.Model;
using EventApp.Core.Gamification;
using EventApp.CustomAndHud;
using EventApp.Models;
using Android.Content;
using EventApp.HelperClasses;
using System.Globalization;

namespace EventApp
{
    /// <summary>
    /// The screen is locked to portrait, and the empty label leaves the title text empty.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EventDetailsActivity : Activity, IOnMapReadyCallback
    {
        /// <summary>
        /// View references are looked up once in OnCreate and then recoloured, filled and shown or
        /// hidden from the event record.
        /// </summary>
        TextView lblHeader, lblSubheader, txtStartEndDate, txtLocation, txtAddress, txtCodeIcon, edtRequireCode, txtBackArrow, lblCalendarIcon, lblLocation, txtArrow, BtnContinue;
        ImageView imgBgImage, imgBgBlur, ImgEventIcon;
        RelativeLayout relativeMain, rltMap;
        LinearLayout LytEventTitleDetails, linearStartDate, lytEventAddressLocation, linearMap, linearRequireCode, linearcalendarIconlayout;
        FrameLayout LytEventIcon;
        /// <summary>
        /// The database row for the shown event; OnMapReady also reads its Address for the marker
        /// title.
        /// </summary>
        AllEvents EventListItems;
        /// <summary>
        /// RequiresApplicationCode holds the bool flag as text ("True" or "False"), and the join
        /// handler compares it to "True".
        /// </summary>
        string RequiresApplicationCode, GlobleEventCode, startdate, enddate;
        /// <summary>
        /// The event id parsed from the intent extra, used for the database lookups, the join
        /// request and the cleanup callbacks.
        /// </summary>
        int Listid;
        string AuthToken;
        /// <summary>
        /// The tag under which the map fragment is added, so a later lookup by the same tag finds
        /// it instead of adding a second one.
        /// </summary>
        const string MAP_FRAGMENT_TAG = "map";
        FrameLayout map;
        /// <summary>
        /// Stays null until OnMapReady runs; SetupMapIfNeeded uses the null to decide whether to
        /// request the map again.
        /// </summary>
        GoogleMap _map;
        CustomView.TouchableMapFragment _mapFragment;
        /// <summary>
        /// Set only when the event has non-zero coordinates, before the map is requested, because
        /// OnMapReady places the marker and camera here.
        /// </summary>
        LatLng eventLocation;
        LinearLayout mLinBtnJoin;
        ScrollView mScrollView;
        /// <summary>
        /// Raised to true after a successful join; nothing in this class sets it back to false.
        /// </summary>
        public static bool speakJoinEvent = false;

        /// <summary>
        /// Runs as async void, so the awaits inside let the system continue with OnStart and
        /// OnResume before this method finishes.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Every secure-storage key below is scoped to this app id through
            // GetFormattedAppString.
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

            // The title feature has to be removed before SetContentView inflates the layout.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();
            SetContentView(Resource.Layout.EventDetailsView);
            Util.StatusBarColor(this);
            try
            {
                // The token read here is read again inside the join handler, so a token stored in
                // between is picked up.
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                // Resets the stored filter choice and clears the saved interests and tags each
                // time this screen opens.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "ChooseFilter"), "1");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "SelectedInterests"), "");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "SelectedTags"), "");

                // The extra arrives as a string. A null extra converts to 0, and non-numeric text
                // throws, which is caught below and shown as a toast.
                Listid = Convert.ToInt32(Intent.GetStringExtra("id"));
                // If no row matches the id, the later reads of EventListItems throw, and the outer
                // catch shows the message.
                EventListItems = SQLClient.getInstance().GetItem(Listid);

                lblHeader = FindViewById<TextView>(Resource.Id.lblHeader);
                lblSubheader = FindViewById<TextView>(Resource.Id.lblSubheader);
                txtStartEndDate = FindViewById<TextView>(Resource.Id.txtStartEndDate);
                txtLocation = FindViewById<TextView>(Resource.Id.txtLocation);
                edtRequireCode = FindViewById<TextView>(Resource.Id.edtEventPass);
                txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                txtAddress = FindViewById<TextView>(Resource.Id.txtAddress);
                txtCodeIcon = FindViewById<TextView>(Resource.Id.txtCodeIcon);
                lblLocation = FindViewById<TextView>(Resource.Id.lblLocation);
                mScrollView = FindViewById<ScrollView>(Resource.Id.mainScrollView);
                BtnContinue = FindViewById<TextView>(Resource.Id.BtnContinue);
                txtArrow = FindViewById<TextView>(Resource.Id.txtArrow);

                imgBgImage = FindViewById<ImageView>(Resource.Id.imgBgImage);
                imgBgBlur = FindViewById<ImageView>(Resource.Id.imgBgBlur);
                ImgEventIcon = FindViewById<ImageView>(Resource.Id.ImgEventIcon);

                linearStartDate = FindViewById<LinearLayout>(Resource.Id.linearStartDate);
                lytEventAddressLocation = FindViewById<LinearLayout>(Resource.Id.lytEventAddressLocation);
                linearMap = FindViewById<LinearLayout>(Resource.Id.linearMap);
                linearRequireCode = FindViewById<LinearLayout>(Resource.Id.linearRequireCode);
                linearcalendarIconlayout = FindViewById<LinearLayout>(Resource.Id.linearcalendarIconlayout);
                LytEventIcon = FindViewById<FrameLayout>(Resource.Id.LytEventIcon);
                LytEventTitleDetails = FindViewById<LinearLayout>(Resource.Id.LytEventTitleDetails);
                relativeMain = FindViewById<RelativeLayout>(Resource.Id.relativeMain);
                lblCalendarIcon = FindViewById<TextView>(Resource.Id.txtCalendarIcon);
                mLinBtnJoin = FindViewById<LinearLayout>(Resource.Id.linBtnJoin);
                map = FindViewById<FrameLayout>(Resource.Id.map);
                rltMap = FindViewById<RelativeLayout>(Resource.Id.rltMap);
                // With no background image, the plain start colours are used, the blur overlay is
                // hidden, and the text takes the start foreground colour. With an image, the text
                // is white over a dark gradient.
                if (string.IsNullOrEmpty(Utils.startBackgroundImageUri))
                {
                    imgBgImage.SetBackgroundColor(Color.ParseColor(Utils.startBackgroundColor));
                    imgBgBlur.Visibility = ViewStates.Gone;

                    string startForegroundColor = Utils.startForegroundColor;
                    // Inserts an alpha byte after the '#'. For example, "#333333" becomes
                    // "#CC333333", the same colour at about 80% opacity for the code hint. This
                    // needs the colour string to start with '#'.
                    string Transparency = startForegroundColor.Insert(1, "CC");
                    edtRequireCode.SetHintTextColor(Color.ParseColor(Transparency));
                    lblHeader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    lblSubheader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtStartEndDate.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtLocation.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtAddress.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    lblLocation.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    edtRequireCode.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtCodeIcon.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtBackArrow.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    relativeMain.SetBackgroundColor(Color.ParseColor(Utils.startBackgroundColor));
                    txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    BtnContinue.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    lblCalendarIcon.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                }
                else
                {
                    // A failed image load is only logged; the placeholder drawable and the
                    // gradient still apply.
                    try {
                        MyApp.picassoWithCache.Load(Utils.startBackgroundImageUri).Placeholder(Resource.Drawable.eventsbackground).Into(imgBgImage);
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine(e.Message);
                    }
                    imgBgBlur.SetImageResource(Resource.Drawable.bg_gradient_black);

                    edtRequireCode.SetHintTextColor(Util.GetColorEx(this, Resource.Color.white50alpha));
                    lblHeader.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    lblSubheader.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    txtStartEndDate.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    txtLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    txtAddress.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    lblLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    edtRequireCode.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    txtCodeIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    txtBackArrow.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    lblCalendarIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    txtArrow.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    BtnContinue.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                }
                // These four views are recoloured after both branches, so the default text colours
                // replace the branch colours for them.
                lblLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.default_textcolor));
                lblSubheader.SetTextColor(Util.GetColorEx(this, Resource.Color.default_subtextcolor));
                txtAddress.SetTextColor(Util.GetColorEx(this, Resource.Color.default_subtextcolor));
                txtLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.default_subtextcolor));
                // These escapes are glyphs in the icon fonts set below; they render only with
                // those typefaces.
                txtBackArrow.Text = "\uf104";
                txtArrow.Text = "\uf52b";
                txtCodeIcon.Text = "\uf084";
                lblCalendarIcon.Text = "\uf073";
                // The navigation-coloured controls start with the foreground colour on the
                // background fill. When the top-nav background is light, the two colours swap so
                // the icons and the button text keep their contrast.
                txtBackArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                lblCalendarIcon.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                BtnContinue.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                // IsColorDark decides which of the two nav colours serves as the fill and which as
                // the text. The check is repeated below for the drawables.
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    txtArrow.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    BtnContinue.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    txtBackArrow.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    lblCalendarIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                }

                // The join button's rounded background is filled with the top-nav background by
                // default, so its text takes the top-nav foreground.
                GradientDrawable RequiredCodeGradientDrawable = new GradientDrawable();
                RequiredCodeGradientDrawable.SetShape(ShapeType.Rectangle);
                RequiredCodeGradientDrawable.SetCornerRadius(15f);
                RequiredCodeGradientDrawable.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                RequiredCodeGradientDrawable.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                // The drawable is edited again further down after being attached; the same
                // instance is shown, so those later colour changes still apply.
                mLinBtnJoin.SetBackgroundDrawable(RequiredCodeGradientDrawable);

                GradientDrawable roundIconGradientDrawable = new GradientDrawable();
                roundIconGradientDrawable.SetShape(ShapeType.Rectangle);
                // A radius of 100 rounds the calendar icon's background into a circle or pill for
                // any small layout size.
                roundIconGradientDrawable.SetCornerRadius(100f);
                roundIconGradientDrawable.SetColor(Color.ParseColor(Utils.topNavForegroundColor));
                roundIconGradientDrawable.SetStroke(3, Color.ParseColor(Utils.topNavForegroundColor));
                linearcalendarIconlayout.SetBackgroundDrawable(roundIconGradientDrawable);

                // On a light nav background, the circle takes the background colour and the join
                // button takes the foreground colour, matching the text colours swapped above.
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    roundIconGradientDrawable.SetStroke(3, Color.ParseColor(Utils.topNavBackgroundColor));
                    roundIconGradientDrawable.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    RequiredCodeGradientDrawable.SetStroke(3, Color.ParseColor(Utils.topNavForegroundColor));
                    RequiredCodeGradientDrawable.SetColor(Color.ParseColor(Utils.topNavForegroundColor));

                }

                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                lblCalendarIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtArrow.SetTypeface(FontFactory.GetFontAwesomeFive(this), TypefaceStyle.Normal);
                txtCodeIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                lblHeader.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                lblSubheader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtStartEndDate.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtAddress.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                lblLocation.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtLocation.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                edtRequireCode.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                BtnContinue.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                // Fills the code field with the last stored event code, so a user who joined
                // before does not need to type it again.
                GlobleEventCode = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"));
                edtRequireCode.Text = GlobleEventCode;

                try
                {
                    lblHeader.Text = EventListItems.Name;
                    LytEventIcon.ContentDescription = EventListItems.Name;
                    lblSubheader.Text = EventListItems.Description;
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("erro " + exc.Message);
                }


                if (!string.IsNullOrEmpty(EventListItems.ListLogoUrl))
                {
                    if (EventListItems.ListLogoUrl.Contains("https://"))
                    {

                        linearcalendarIconlayout.Visibility = ViewStates.Gone;
                        LytEventIcon.Visibility = ViewStates.Visible;
                        ImgEventIcon.Visibility = ViewStates.Visible;
                        lblHeader.Gravity = GravityFlags.Center;
                        lblSubheader.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                        
                        // When this check fails, Picasso loads the logo over the same placeholder
                        // used for the background.
                        if (string.IsNullOrEmpty(EventListItems.ListLogoUrl))
                        {
                            ImgEventIcon.SetImageResource(Resource.Drawable.eventsbackground);
                        }
                        else
                        {
                            try {
                                MyApp.picassoWithCache.Load(EventListItems.ListLogoUrl).Placeholder(Resource.Drawable.eventsbackground).Into(ImgEventIcon);
                            }
                            catch (Exception e)
                            {
                                System.Console.WriteLine(e.Message);
                            }
                        }
                    }
                    else
                    {
                        ImgEventIcon.Visibility = ViewStates.Gone;
                        linearcalendarIconlayout.Visibility = ViewStates.Visible;
                        lblHeader.Gravity = GravityFlags.Center;
                        lblSubheader.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                    }
                }
                else
                {
                    ImgEventIcon.Visibility = ViewStates.Gone;
                    linearcalendarIconlayout.Visibility = ViewStates.Visible;
                    lblHeader.Gravity = GravityFlags.Center;
                    lblSubheader.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                }

                // The default locale string chooses the date pattern below; config is not read
                // again.
                var config = Resources.Configuration;
                string langString = Java.Util.Locale.Default.ToString();

                startdate = string.Empty;
                enddate = string.Empty;


                if (string.IsNullOrEmpty(EventListItems.Description))
                {
                    lblSubheader.Visibility = ViewStates.Gone;
                }
                else
                {
                    lblSubheader.Visibility = ViewStates.Visible;
                }
                // DateTime.MinValue serves as the "no date" value. Either missing date leaves its
                // string empty, and that hides the whole date line.
                if (string.IsNullOrEmpty(EventListItems.StartDate.ToString()))
                {
                    startdate = string.Empty;
                }
                else
                {
                    if (EventListItems.StartDate.Equals(DateTime.MinValue))
                    {
                        startdate = string.Empty;
                    }
                    else
                    {
                        // When langString equals "en-US", dates use year-abbreviated month-day,
                        // such as "yyyy-MMM-dd". Any other locale string gives "MMM dd, yyyy".
                        // Month names follow the current culture.
                        startdate = langString == "en-US" ? EventListItems.StartDate.ToString("yyyy-MMM-dd") : EventListItems.StartDate.ToString("MMM dd, yyyy");
                    }
                }
                if (string.IsNullOrEmpty(EventListItems.EndDate.ToString()))
                {
                    enddate = string.Empty;
                }
                else
                {
                    if (EventListItems.EndDate.Equals(DateTime.MinValue))
                    {
                        enddate = string.Empty;
                    }
                    else
                    {
                        enddate = langString == "en-US" ? EventListItems.EndDate.ToString("yyyy-MMM-dd") : EventListItems.EndDate.ToString("MMM dd, yyyy");
                    }
                }

                // The range is shown only when both ends exist; a lone start or end date is not
                // displayed.
                if (string.IsNullOrEmpty(startdate) || string.IsNullOrEmpty(enddate))
                {
                    txtStartEndDate.Text = string.Empty;
                    txtStartEndDate.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtStartEndDate.Visibility = ViewStates.Visible;
                    txtStartEndDate.Text = startdate + " - " + enddate;
                }

                lblLocation.Text = Resources.GetString(Resource.String.event_detail_location_lbl).ToUpper();

                if (!string.IsNullOrEmpty(EventListItems.Address))
                {
                    txtAddress.Text = EventListItems.Address;
                    txtAddress.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtAddress.Text = string.Empty;
                    txtAddress.Visibility = ViewStates.Gone;
                }

                if (!string.IsNullOrEmpty(EventListItems.City))
                {
                    txtLocation.Text = EventListItems.City;
                    txtLocation.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtLocation.Text = string.Empty;
                    txtLocation.Visibility = ViewStates.Gone;
                }
                // The "LOCATION" caption stays visible if either the address or the city is
                // present, and disappears only when both are empty.
                if (!string.IsNullOrEmpty(EventListItems.Address) || !string.IsNullOrEmpty(EventListItems.City))
                {
                    lblLocation.Visibility = ViewStates.Visible;
                }
                else
                {
                    lblLocation.Visibility = ViewStates.Gone;
                }

                // A bool becomes "True" or "False" here, so the code section and the join check
                // work on these exact strings.
                RequiresApplicationCode = EventListItems.RequiresApplicationCode.ToString();

                if (RequiresApplicationCode == "True")
                {
                    linearRequireCode.Visibility = ViewStates.Visible;
                }
                else
                {
                    linearRequireCode.Visibility = ViewStates.Gone;
                }

                txtBackArrow.Text = "\uf104";

                // Convert.ToInt32 rounds each coordinate to the nearest integer before the check.
                // For example, 12.97 and 77.59 become 13 and 78, so the map is shown, but a
                // longitude of 0.3 rounds to 0, so the map is hidden.
                if (Convert.ToInt32(EventListItems.Longitude) != 0 && Convert.ToInt32(EventListItems.Latitude) != 0)
                {
                    rltMap.Visibility = ViewStates.Visible;
                    map.Visibility = ViewStates.Visible;
                    // The fragment must exist before SetupMapIfNeeded, and eventLocation must be
                    // set before OnMapReady can fire.
                    InitMapFragment();

                    eventLocation = new LatLng(EventListItems.Latitude, EventListItems.Longitude);
                    SetupMapIfNeeded();
                }
                else
                {
                    rltMap.Visibility = ViewStates.Gone;
                    map.Visibility = ViewStates.Visible;
                }

                // The back glyph goes through OnBackPressed, so it gets the same finish animation
                // as the hardware back key.
                txtBackArrow.Click += (sender, e) => {
                    OnBackPressed();
                };

                // The join handler shows a blocking loading HUD first. Every exit path below,
                // including the catch, dismisses it.
                mLinBtnJoin.Click += (object sender, EventArgs e) => {
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading), maskType: CustomAndHudDialog.MaskType.Black, isLoading: true);
                    try
                    {
                        Utils.ShowProgramsInLocalTimeZone = false;// to reset false in case if event is not updated
                        // A null ActiveNetworkInfo or a disconnected network stops the join with a
                        // toast before any request is sent.
                        var activeConnection = ((ConnectivityManager)GetSystemService(ConnectivityService)).ActiveNetworkInfo;
                        if ((activeConnection != null) && activeConnection.IsConnected)
                        {
                            // On API levels above 25 a custom broadcast is sent before joining;
                            // its receiver is outside this class.
                            if ((int)Build.VERSION.SdkInt > 25)
                            {
                                Intent intent = new Intent("com.renledexevent.killpip");
                                this.SendBroadcast(intent);
                            }
                            // These reads block on the secure-storage tasks with .Result, unlike
                            // the awaited reads in OnCreate.
                            AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken")).Result;
                            string globalEventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result;
                            // The request goes ahead when no code is needed or when a code was
                            // entered. When a code is required and the field is empty, only a
                            // toast appears.
                            if ((RequiresApplicationCode == "True" && !string.IsNullOrEmpty(edtRequireCode.Text)) || RequiresApplicationCode != "True")
                            {
                                // The request runs on a pool thread. The continuation below
                                // handles the single result string returned by ChangeInstance.
                                Task.Run(async () =>
                                {
                                    await APIClient.getInstance().ChangeInstance(AuthToken, Listid, edtRequireCode.Text, DeviceType.AndroidFCM.ToString()).ContinueWith(t =>
                                    {
                                        // "success" is the only result that stores state and moves
                                        // on; each error string maps to its own dialog and cleanup
                                        // callback.
                                        if (t.Result == "success")
                                        {
                                            // Local state is saved only when the server returned a
                                            // new token in Utils.NewAuthToken. Without one, the
                                            // gamification and interests steps still run.
                                            if (!string.IsNullOrEmpty(Utils.NewAuthToken))
                                            {
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"), Utils.NewAuthToken);

                                                // In the launcher build, the new token is also
                                                // written to the launcher's app table under this app
                                                // id.
                                                if (Utils.IsLauncherApp())
                                                    RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(Convert.ToString(appId), Utils.NewAuthToken);

                                                // Records this event as the current one, so later
                                                // screens and the error callbacks work on the same
                                                // id.
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"), Listid.ToString());
                                                // In Case of BCAST Events or if RequiresApplicationCode is false then remove any old values from it since it can cause any unknown error
                                                if (string.IsNullOrEmpty(edtRequireCode.Text))
                                                {
                                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"), string.Empty);
                                                }

                                                // The refresh time is formatted with the en-US "f"
                                                // pattern (long date plus short time), so the stored
                                                // text does not depend on the device culture.
                                                DateTimeFormatInfo provider = new CultureInfo("en-US").DateTimeFormat;
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", provider));

                                                // Creates one Utility row for the event only if none
                                                // exists yet, so joining again adds no duplicate.
                                                if (SQLClient.getInstance().GetUtility(Listid).Count == 0)
                                                {
                                                    Utility utility = new Utility() { eventId = Listid };
                                                    SQLClient.getInstance().SaveUtility(utility);
                                                }

                                                // Resets the saved list and scroll positions so the
                                                // next screens start from the top for the newly
                                                // joined event.
                                                Utils.programComeBackPosition = 0;
                                                Utils.MyProgramComeBackPosition = 0;
                                                Utils.programPos = 0;
                                                Utils.MyprogramPos = 0;
                                                Utils.DialogueComeBackPosition = 0;
                                            }
                                            // Welcome points are awarded only when gamification is
                                            // on for this event.
                                            if (GamificationClass.Instance.GetIfGamificationEnabled(Listid))
                                            {
                                                var GamificationRules = SQLClient.getInstance().GetEventGamificationRules(Listid);
                                                var welcomeRule = GamificationRules.Where(x => x.RuleId == (int)GamificationRule.WelcomePoints).ToList();
                                                EventGamificationRule welcomePointRule = null;
                                                if (welcomeRule != null && welcomeRule.Count > 0)
                                                {
                                                    welcomePointRule = welcomeRule.FirstOrDefault();
                                                    // A rule with frequency "1" that already has a
                                                    // stored participant point turns the award off; any
                                                    // other frequency turns it on. If the event has no
                                                    // welcome rule, ShowWelcomePoints keeps its earlier
                                                    // static value.
                                                    if (welcomePointRule != null && welcomePointRule.Frequency.Trim() == "1" && SQLClient.getInstance().GetParticipantEventPoint((int)GamificationRule.WelcomePoints, Listid) != null)
                                                    {
                                                        GamificationClass.ShowWelcomePoints = false;
                                                    }
                                                    else
                                                    {
                                                        GamificationClass.ShowWelcomePoints = true;
                                                    }
                                                }

                                                // When awarding, the points are saved locally under
                                                // the new token for the WelcomePoints rule with a
                                                // count of 1.
                                                if (GamificationClass.ShowWelcomePoints)
                                                {
                                                    GamificationClass.Instance.SavePointsToDB((int)GamificationRule.WelcomePoints, Listid, Utils.NewAuthToken, true, 1);
                                                }
                                            }
                                            // The next screen depends on the event's interests.
                                            // With none, the start page opens with the slider flag
                                            // set; otherwise the interests screen opens first.
                                            APIClient.getInstance().Interests(Utils.NewAuthToken, Listid).ContinueWith(t1 =>
                                            {
                                                if (t1.Result.Count == 0)
                                                {
                                                    Utils.showSlider = true;
                                                    this.StartActivity(Util.NavigateStartPage(this, "AddEvent", ""));
                                                    OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
                                                }
                                                else
                                                {
                                                    this.StartActivity(typeof(InterestActivity));
                                                    OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
                                                }
                                            });
                                            // These two steps run right after the interests
                                            // request starts, without waiting for it, so the HUD
                                            // closes before the next screen opens.
                                            speakJoinEvent = true;
                                            CustomAndHudDialog.Shared.Dismiss();
                                        }
                                        else if (t.Result == "Auth_InvalidAppCode")
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // Confirming this dialog calls InvalidAppCode, which
                                            // removes the event and its menu and returns to adding
                                            // an event.
                                            DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.invalid_app_code), InvalidAppCode, false);
                                        }
                                        else if (t.Result == "Auth_InvalidCredentials")
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // Bad credentials lead to InvalidCredentials, which
                                            // wipes the local database and goes back to
                                            // MainActivity.
                                            DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.invalid_credentials), InvalidCredentials, false);
                                        }
                                        else if (t.Result == "Auth_InvalidInstance")
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // An unknown instance shares the InvalidInstance
                                            // cleanup with the two limit results below.
                                            DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.invalid_instance), InvalidInstance, false);
                                        }
                                        else if (t.Result == "Participant_LimitReach")
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // Both limit results clear the deep-link flag before
                                            // showing the limit dialog, with its own title in
                                            // place of "OK".
                                            Utils.FromFireBaseDeepLink = false;
                                            DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.error_title_attendee_limit_reach), Resources.GetString(Resource.String.error_msg_participant_limit_reach), InvalidInstance, false);
                                        }
                                        else if (t.Result == "Attendee_LimitReach_Application")
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            Utils.FromFireBaseDeepLink = false;
                                            DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.error_title_attendee_limit_reach), Resources.GetString(Resource.String.error_msg_attendee_limit_reach), InvalidInstance, false);
                                        }
                                        else if (t.Result == "failed" || t.Result == "retry")
                                        {
                                            // "failed" and "retry" get the same generic message as
                                            // any unrecognised result; UnknownErrorHandle just
                                            // returns to adding an event.
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.error_something_wrong), UnknownErrorHandle, false);
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.error_something_wrong), UnknownErrorHandle, false);
                                        }
                                    });
                                });
                            }
                            else
                            {
                                // Reached only when a code is required and the field is empty; no
                                // request is sent.
                                CustomAndHudDialog.Shared.Dismiss();
                                Toast.MakeText(this, Resources.GetString(Resource.String.invalid_app_code), ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            Toast.MakeText(this, Resources.GetString(Resource.String.internet_connection), ToastLength.Short).Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions thrown on the UI thread, such as a failed synchronous storage
                        // read, end here. Exceptions inside the Task.Run body do not reach this
                        // catch.
                        CustomAndHudDialog.Shared.Dismiss();
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };
            }
            catch (Exception ex)
            {
                // Any failure during setup, such as a bad id or a missing event row, shows only a
                // toast; the activity stays open with whatever was already set up.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }

        }
        /// <summary>
        /// Clamps the font scale on tablets only for API levels below 24. For example, with scale
        /// 2.0 and density 2.0, the scale becomes 1.5 and ScaledDensity becomes 1.5 × 2.0 = 3.0.
        /// </summary>
        private void SetTabletFontScaling() {
            var configuration = Resources.Configuration;
            float scaleFactor = Resources.Configuration.FontScale;
            if ((int)Android.OS.Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && scaleFactor > 1.5)
            {
                configuration.FontScale = 1.5f;
                var metrics = Resources.DisplayMetrics;
                var windowManager = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                windowManager.DefaultDisplay.GetMetrics(metrics);
                // ScaledDensity has to be recomputed from the clamped scale, or text sized in sp
                // would still use the old scale.
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }
        /// <summary>
        /// Dialog callback: isClick is false when the dialog closes without confirmation, and then
        /// nothing changes.
        /// </summary>
        public async void InvalidAppCode(bool isClick)
        {
            if (isClick)
            {
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

                this.StartActivity(typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
                // The navigation starts first, then the event row, the stored id and code, and all
                // menu events are removed, so a later join does not reuse stale data.
                SQLClient.getInstance().deleteEvent(Listid);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"), "");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"), "");
                SQLClient.getInstance().deleteMenuEvents();
            }
        }
        /// <summary>
        /// On confirmation, SQLClient.delete() clears local data, not just this event, the app
        /// returns to MainActivity, and the stored event id and code are cleared.
        /// </summary>
        public async void InvalidCredentials(bool isClick)
        {
            if (isClick)
            {
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

                SQLClient.getInstance().delete();
                this.StartActivity(typeof(MainActivity));
                OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"), "");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"), "");
            }
        }
        /// <summary>
        /// Same steps as InvalidAppCode; it is also the callback for both participant and attendee
        /// limit dialogs.
        /// </summary>
        public async void InvalidInstance(bool isClick)
        {
            if (isClick)
            {
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

                this.StartActivity(typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
                SQLClient.getInstance().deleteEvent(Listid);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"), "");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"), "");
                SQLClient.getInstance().deleteMenuEvents();
            }
        }
        /// <summary>
        /// Only navigates back to adding an event; no stored state is touched.
        /// </summary>
        public void UnknownErrorHandle(bool isClick)
        {
            if (isClick)
            {
                this.StartActivity(typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animation.push_left_in, Resource.Animation.push_left_out);
            }
        }
        /// <summary>
        /// Finishes with the pull animations, the reverse of the push animations used when moving
        /// forward.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.pull_left_in, Resource.Animation.pull_left_out);
        }
        /// <summary>
        /// Adds the map fragment only when none is found under the tag, so a recreated activity
        /// reuses the fragment the FragmentManager restored.
        /// </summary>
        private void InitMapFragment() {

            try {
                _mapFragment = FragmentManager.FindFragmentByTag(MAP_FRAGMENT_TAG) as CustomView.TouchableMapFragment;
                if (_mapFragment == null)
                {
                    var mapOptions = new GoogleMapOptions()
                                    .InvokeMapType(GoogleMap.MapTypeNormal)
                                    .InvokeZoomControlsEnabled(false)
                                    .InvokeCompassEnabled(true);

                    var fragTx = FragmentManager.BeginTransaction();

                    // The fragment is added into the map frame; the options object built above is
                    // not passed to it, so OnMapReady sets the same settings on the map.
                    _mapFragment = new CustomView.TouchableMapFragment();
                    fragTx.Add(Resource.Id.map, _mapFragment, MAP_FRAGMENT_TAG);
                    fragTx.Commit();

                    // Touches on the map must not scroll the page. TouchDown stops the ScrollView
                    // from intercepting, and TouchUp gives scrolling back once the finger lifts.
                    _mapFragment.TouchUp += (sender, args) =>
                    {
                        mScrollView.RequestDisallowInterceptTouchEvent(false);
                    };
                    _mapFragment.TouchDown += (sender, args) =>
                    {
                        mScrollView.RequestDisallowInterceptTouchEvent(true);
                    };
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Google Map:-" + e.Message);
            }
        }
        protected override void OnResume()
        {

            base.OnResume();
            SetupMapIfNeeded();
        }
        /// <summary>
        /// Called from OnCreate after the fragment exists and from OnResume. Because OnCreate
        /// awaits, OnResume can run before the fragment exists, and then nothing is requested here.
        /// </summary>
        void SetupMapIfNeeded()
        {
            try
            {

                // Asks for the map only while none has been received, so a map that is already set
                // up is not set up again on resume.
                if (_map == null && _mapFragment != null)
                {
                    _mapFragment.GetMapAsync(this);
                }
            }
            catch (Exception e) {
                System.Console.WriteLine("Google Map:-" + e.Message);
            }
           
        }
      
        /// <summary>
        /// Sets the map type, zoom controls and compass, adds a single marker titled with the
        /// address, and moves the camera.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            try
            {
                _map = googleMap;
                if (_map != null)
                {
                    _map.MapType = GoogleMap.MapTypeNormal;
                    _map.UiSettings.ZoomControlsEnabled = false;
                    _map.UiSettings.CompassEnabled = true;

                    var markerOpt = new MarkerOptions();

                    // Uses eventLocation and EventListItems from OnCreate, which were set before
                    // the map was requested.
                    markerOpt.SetPosition(eventLocation);
                    markerOpt.SetTitle(EventListItems.Address);
                    _map.AddMarker(markerOpt);

                    // Zoom level 17 centres the camera closely on the marker. MoveCamera jumps
                    // straight there, with no animation.
                    var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(eventLocation, 17);
                    _map.MoveCamera(cameraUpdate);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Runs before OnCreate, so the clamped font scale from useCustomConfig already applies
        /// when the layout is inflated.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Returns a context whose font scale is capped by Util.TabFontScaleFactor on tablets and
        /// Util.MobileThresholdScaleFactor on phones. A scale at or below the cap keeps the current
        /// configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            var displayMetrics = context.Resources.DisplayMetrics;
            // The new Configuration sets only FontScale, and CreateConfigurationContext overrides
            // just that field on top of the base configuration.
            if (Util.IsTablet(context, displayMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    var cfg = new Android.Content.Res.Configuration();
                    cfg.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(cfg);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    var cfg = new Android.Content.Res.Configuration();
                    cfg.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(cfg);
                }
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
       
        }
    }
}
