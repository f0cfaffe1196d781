/*
 * Builds and wires the sliding drawer menu, header bar and drawer footer for an Android activity
 * of the event app. OnCreateHelper caches the app id, finds the header views, themes everything
 * from the Utils colour strings, attaches the click handlers and then calls CheckTimer. CheckTimer
 * compares the stored last-refresh time with Utils.menuRefreshTime and either refreshes event data
 * from the server or goes straight to AddMenuLayout. AddMenuLayout rebuilds the drawer list from
 * the local database, using List(0) for the event section and appending the footer last. Menu_Open
 * refreshes the unread dialogue badge each time the drawer opens. All methods share the view
 * fields, which the Initialize methods must fill before any method touches them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.Core.App;
using AndroidX.Core.Content;

using EventApp.Core.Gamification;
using EventApp.Models;

using SlidingMenuSharp;

using ApplicationInfo = EventApp.Models.ApplicationInfo;
using File = Java.IO.File;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// Works entirely through the activity and SlidingMenu passed to its constructor. Every
    /// FindViewById, StartActivity, toast and RunOnUiThread call goes through that activity, so the
    /// helper must not outlive it. OnCreateHelper is the entry point; the other public methods
    /// assume it has already found the header and footer views.
    /// </summary>
    public class BaseActivityHelper
    {
        #region Private members
        private TextView Addnewevent;
        private TextView ChangeApp;
        private TextView txtIconChangeEvent;
        private TextView txtChangeApp;
        private TextView txtIconChat;
        private TextView txtIconChatCounter;
        private TextView lblMyInformation;
        private TextView txtIconMyInformation;
        private TextView txtIconActivityFeed;
        private TextView lblActivityFeed;
        private TextView mTxtCheckIn;
        private TextView mTxtIconCheckIn;
        private TextView mTxtLicenceDetails;
        private TextView txticonVideo;
        private ImageView imgLogoIcon;
        private View footerView;
        private LinearLayout linearlistlayout;
        private LinearLayout linearFirstLayout;
        private LinearLayout linearHeaderLayout;
        private LinearLayout relativeChangeEvent;
        private LinearLayout poweredByContainer;
        private LinearLayout relativeChangeApp;
        private LinearLayout linear_webaccess_counter;
        /// <summary>
        /// The current event's menu record. AddMenuLayout reloads it from the local database before
        /// calling List, and the List click handlers read its Enable flags and streaming data when
        /// tapped, not when built. The unread-counter subscription reloads it by event id if it is
        /// null at that moment.
        /// </summary>
        private MenuEvents listItems;
        /// <summary>
        /// Both times are set together in OnCreateHelper only when a last-refresh string is stored.
        /// Otherwise both stay at the DateTime default, so CheckTimer sees a difference of 0
        /// minutes. With a positive Utils.menuRefreshTime it then builds the menu from local data
        /// without calling the server.
        /// </summary>
        private DateTime LastRefreshMenuTime;
        private DateTime CurrentTime;
        /// <summary>
        /// US English date format, used both to write the refresh time with the "f" pattern and to
        /// parse it back. This makes the stored string round-trip whatever the device culture is;
        /// parsing with another culture could fail or misread the day and month order.
        /// </summary>
        private DateTimeFormatInfo fmt;
        private ImageView loadingIcon;
        private ImageView poweredBy;
        private FrameLayout menu_frame;
        private EditText searchEditText;
        private TextView imageSearchIcon;
        private RelativeLayout relativeMyInformation;
        private RelativeLayout relativeActivityFeed;
        private RelativeLayout mRelativeCheckIn;
        private RelativeLayout relativeSearchView;
        private RelativeLayout relativeVideoLayout;
        private RelativeLayout relativeWebAccess;
        private LinearLayout linsearchlayout;
        private AndroidX.CardView.Widget.CardView cardView;
        private ApplicationInfo applicationInfo;
        /// <summary>
        /// Event id resolved by CheckTimer from secure storage, or 0 when none is stored. Later
        /// HandleClicked, EventModeChanged, the web access navigation and the gamification sync
        /// read this field, so it reflects the last CheckTimer run that reached the online branch.
        /// </summary>
        private int GlobleEventId;
        public static ChatHelperDroid chatHelper;
        private TextView txtIconWebAccess;
        private TextView txtWebAccess;
        private TextView lblwebaccessCounter;
        private LinearLayout mLinWebAccessCounter;
        #endregion

        #region Public members
        /// <summary>
        /// List sets this from its index argument: true for index 0, false otherwise.
        /// </summary>
        public bool EventToggle = true;
        /// <summary>
        /// These static flags are shared by every instance of the class and outlive any one
        /// activity. This class sets isLicenceSlicked just before asking for storage permissions
        /// and isChangeAppClicked when the user switches app. It raises dialogCountInProgress while
        /// notifications are fetched, and Menu_Open's finally block clears it.
        /// </summary>
        public static bool IsBackButtonPressedOnce = false;
        public static long PreviousExitAttemptTick = DateTime.Now.Ticks;
        public static bool isLicenceSlicked = false;
        public static bool isChangeAppClicked = false;
        public static bool dialogCountInProgress = false;
        #endregion

        #region Private Constants
        /// <summary>
        /// Request code passed to ActivityCompat.RequestPermissions when the web access scanner
        /// needs the camera. Android hands this number back to the activity's permission-result
        /// callback, which is how that callback tells this request apart from StORAGE_REQUEST and
        /// CHECK_IN_REQUEST.
        /// </summary>
        private const int SCANNER_REQUEST = 7;
        #endregion

        #region Public Static members
        /// <summary>
        /// Static so that upDateDialogCount and ProvideOvalShapeToDialogueCounter can reach the
        /// dialogue badge of the menu most recently built. InitializeMenuItems reassigns both badge
        /// fields each time List inflates a new menu view, so earlier menu views stop receiving
        /// updates.
        /// </summary>
        public static TextView mLblCount;
        public static LinearLayout mLinCount;
        public static TextView txtIconProfile;
        #endregion

        #region Private linerarLayout variables
        private Activity _activity;
        private SlidingMenu _slidingMenu;
        #endregion

        /// <summary>
        /// Only stores the activity and sliding menu. No views are looked up here because the
        /// activity's layout may not be set yet; lookups wait for OnCreateHelper.
        /// </summary>
        public BaseActivityHelper(Activity activity, SlidingMenu slidingMenu)
        {
            _activity = activity;
            _slidingMenu = slidingMenu;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. The code after the first await resumes
        /// later, while the activity keeps running. Most of the body sits in a try block whose
        /// failures only show a toast, and the launcher app-switch block at the end still runs
        /// afterwards.
        /// </summary>
        public async void OnCreateHelper()
        {
            // Every secure-storage key below is built by GetFormattedAppString from this id, so
            // values are kept per app. The id is copied into the AppId field for the other methods
            // and handlers, which read it rather than asking storage again.
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            AppId = appId;
            // Header views are found before anything else because loadingIcon, txtIconProfile and
            // menu_frame are used further down. A missing id leaves the field null and the outer
            // catch turns the resulting exception into a toast.
            InitialiZeHeaderViews();
            fmt = new CultureInfo("en-US").DateTimeFormat;
            try
            {
                // The theme is applied before any Utils colour string is parsed below.
                Utils.SetTheme(false);
                string strEventID;
                try
                {
                    // The last menu-refresh time is stored as text in the "f" pattern of the US
                    // format, so it is read as a string and parsed with the same fmt.
                    string lastTimedepth = await AndroidSecureStorage.GetInstance()
                                                    .GetString(AndroidSecureStorage.
                                                    GetFormattedAppString(appId, StaticVariables.LastRefreshMenuTime));
                    if (!string.IsNullOrEmpty(lastTimedepth))
                    {

                        // CurrentTime is built by formatting now with "f" and parsing it back.
                        // This drops the seconds, so both values have the minute precision of the
                        // stored string. For example, 2:37:52 PM becomes 2:37:00 PM before
                        // CheckTimer subtracts the two.
                        LastRefreshMenuTime = Convert.ToDateTime(lastTimedepth, fmt);
                        CurrentTime = Convert.ToDateTime(DateTime.Now.ToString("f", fmt), fmt);
                    }
                    else
                    {
                        // First run for this app: the current time is saved as the last refresh.
                        // The two fields stay at their defaults, so this CheckTimer call sees zero
                        // elapsed minutes and builds the menu from local data.
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.
                                            GetFormattedAppString(appId, StaticVariables.LastRefreshMenuTime),
                                             DateTime.Now.ToString("f", fmt));
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure is only logged. The time fields keep whatever they held, and
                    // setup continues.
                    Console.WriteLine("error" + ex.Message);
                }

                // The stored event id is normalised to a string: missing gives "0", otherwise it
                // is parsed and turned back into text. A non-numeric value throws here and ends in
                // the outer catch's toast.
                string EvendIdString = await AndroidSecureStorage.GetInstance()
                                                    .GetString(AndroidSecureStorage.
                                                    GetFormattedAppString(appId, StaticVariables.GlobalEventId));
                if (string.IsNullOrEmpty(EvendIdString))
                {
                    strEventID = 0.ToString();
                }
                else
                {
                    strEventID = Convert.ToInt32(EvendIdString).ToString();
                }
                // The loading spinner shows only when an event is selected. AddMenuLayout hides it
                // again once the drawer list is rebuilt.
                if (Convert.ToInt32(strEventID) == 0)
                {
                    loadingIcon.Visibility = ViewStates.Gone;
                }
                else
                {
                    loadingIcon.Visibility = ViewStates.Visible;
                }
                // Application settings come from the local database. When none are stored, they
                // are requested from the API for the launcher's current app id and read again, and
                // the theme is reapplied in case the stored colours changed.
                applicationInfo = SQLClient.getInstance().GetApplicationInfo();
                if (applicationInfo == null)
                {
                    APIClient.getInstance().GetApplicationInfo(LauncherPreferences.getInstance().GetCurrentAppId().ToString());
                    applicationInfo = SQLClient.getInstance().GetApplicationInfo();
                    Utils.SetTheme(false);
                }
                // The drawer's visible width uses the tablet dimension when either tablet check
                // passes, and the phone dimension otherwise.
                _slidingMenu.BehindWidthRes = Util.IsTablet(_activity) || Util.IsTablet(_activity, _activity.Resources.DisplayMetrics)
                                            ? Resource.Dimension.slidingmenu_offset_Tablet
                                            : Resource.Dimension.slidingmenu_offset;
                _slidingMenu.ShadowWidthRes = Resource.Dimension.shadow_width;
                _slidingMenu.TouchModeAbove = TouchMode.Margin;
                // Subscribing here makes every drawer open refresh the unread dialogue badge and,
                // when due, the notifications from the server.
                _slidingMenu.Opened += Menu_Open;
                // Icon glyphs in this class are single code points shown through the Font Awesome
                // typeface set on the same view. Each glyph needs its text and typeface set
                // together, or it renders as an unknown character.
                txtIconProfile.Text = "\uf007";
                txtIconProfile.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                linearFirstLayout.SetBackgroundColor(Color.ParseColor(Utils.menuBackgroundColor));
                linearHeaderLayout.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtIconProfile.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                // The footer is inflated without a parent. It is attached to linearlistlayout only
                // by AddMenuLayout, which always removes all children first so the footer can be
                // added again.
                footerView = ((LayoutInflater)_activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.drawerfooterview, null);
                // Footer views are searched inside footerView, not in the activity, so this must
                // follow the inflate above.
                InitializeFooterViews();
                // Styling the web access badge needs lblwebaccessCounter and mLinWebAccessCounter,
                // which InitializeFooterViews has just found.
                ProvideOvalShapeToWebAccess();
                transimg.SetBackgroundColor(Color.ParseColor(Utils.menuBackgroundColor));
                // The spacer at the bottom of the footer takes the height of the system navigation
                // bar and the menu background colour.
                Point navBarSize = Util.GetNavigationBarSize(Application.Context);
                transimg.LayoutParameters.Height = navBarSize.Y;
                menu_frame.SetBackgroundColor(Color.ParseColor(Utils.menuBackgroundColor));
                relativeChangeEvent.SetBackgroundColor(Color.ParseColor(Utils.menuBackgroundColor));
                relativeWebAccess.SetBackgroundColor(Color.ParseColor(Utils.menuBackgroundColor));
                relativeChangeApp.SetBackgroundColor(Color.ParseColor(Utils.menuBackgroundColor));
                // The Change App row only appears in launcher builds; other builds hide it.
                if (Utils.IsLauncherApp())
                {
                    relativeChangeApp.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeChangeApp.Visibility = ViewStates.Gone;
                }
                poweredByContainer.SetBackgroundColor(Color.ParseColor(Utils.menuBackgroundColor));
                //Set the powered-by logo color in drawer menu according to menu background color.
                if (!Util.IsColorDark(Color.ParseColor(Utils.menuBackgroundColor)))
                {
                    poweredBy.SetImageResource(Resource.Drawable.poweredbyrenledex);
                }
                else
                {
                    poweredBy.SetImageResource(Resource.Drawable.poweredbyrenledexwhite);
                }
                // The powered-by logo shows only when the application setting allows it and an
                // event is selected (event id not 0). Otherwise it is hidden and gets no click
                // handler.
                if (applicationInfo.DisplayPoweredByRenleDex && Convert.ToInt32(strEventID) != 0)
                {
                    poweredBy.Visibility = ViewStates.Visible;
                    // Tapping the logo sends an ACTION_VIEW intent for a web address, which
                    // Android hands to the user's browser.
                    poweredBy.Click += (sender, e) =>
                    {
                        //Open external link on clicking the powered-by logo.
                        string websiteUrl = @"https://www.eventvendor.example/?utm_source=eventapp";
                        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(websiteUrl));
                        _activity.StartActivity(intent);
                    };
                }
                else
                {
                    poweredBy.Visibility = ViewStates.Gone;
                }
                // The licence link is drawn as underlined text in the menu colours. Tapping it
                // calls OpenLicencePDFfile, which either opens the PDF or asks for storage
                // permission first.
                if (Utils.ShowLicenceLink)
                {
                    mTxtLicenceDetails.SetBackgroundColor(Color.ParseColor(Utils.menuBackgroundColor));
                    mTxtLicenceDetails.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                    mTxtLicenceDetails.PaintFlags = PaintFlags.UnderlineText;
                    mTxtLicenceDetails.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
                    mTxtLicenceDetails.Click += (s,e) =>
                    {
                        OpenLicencePDFfile();
                    };
                    mTxtLicenceDetails.Visibility = ViewStates.Visible;
                }
                else
                {
                    mTxtLicenceDetails.Visibility = ViewStates.Gone;
                }
                // Chat and change-event glyphs use the Font Awesome typeface. The chat icon sits
                // in the header, so it takes the top navigation colour, while the footer icons
                // take the menu foreground colour.
                txtIconChat.Text = "\uf01c";
                txtIconChat.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtIconChat.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                txtIconChangeEvent.Text = "\uf0ec";
                txtIconChangeEvent.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                txtIconChangeEvent.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                txtChangeApp.Text = "\uf08b";
                txtChangeApp.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                txtChangeApp.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                Addnewevent.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
                Addnewevent.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                ChangeApp.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
                ChangeApp.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));

                // The web access row follows the same pattern as the other footer rows: a glyph,
                // then a label read from string resources.
                txtIconWebAccess.Text = "\uf108";
                txtIconWebAccess.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                txtIconWebAccess.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                txtWebAccess.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
                txtWebAccess.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                txtWebAccess.Text = _activity.Resources.GetString(Resource.String.webaccesslabel);


                try
                {
                    // Without a configured logo URI the bundled header drawable is used. Otherwise
                    // Picasso loads the URI into the image and shows the same drawable while
                    // loading and on failure.
                    if (string.IsNullOrEmpty(Utils.logoUri))
                    {
                        imgLogoIcon.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(_activity, Resource.Drawable.headerlogo);
                    }
                    else
                    {
                        MyApp.picassoWithCache.Load(Utils.logoUri).Placeholder(Resource.Drawable.headerlogo).Into(imgLogoIcon);
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(_activity, ex.Message, ToastLength.Short).Show();
                }
                // Tapping the logo opens the start page from any activity except
                // FormsEntryActivity, which opens BrandActivity instead. Both paths use a fade
                // transition, and a failure only shows a toast.
                imgLogoIcon.Click += (sender, e) =>
                    {
                        try
                        {
                            if (_activity.GetType() != typeof(FormsEntryActivity))
                            {
                              _activity.StartActivity(Util.NavigateStartPage(_activity, string.Empty,string.Empty));
                            }
                            else
                            {
                                _activity.StartActivity(typeof(BrandActivity));
                            }
                            _activity.OverridePendingTransition(Resource.Animation.fade_in,Resource.Animation.fade_out);
                        }
                        catch(Exception ex)
                        {
                            Toast.MakeText(_activity, "TOast on Logo CLick " + ex.Message,ToastLength.Short).Show();
                        }
                    };
                // Clicking the profile icon turns off its own clickable state, then opens
                // ProfileListActivity. The "PId" extra is the participant id when a participant
                // record exists with a non-zero id, and "0" otherwise.
                txtIconProfile.Click += (sender, e) =>
                {
                    txtIconProfile.Clickable = false;
                    ParticipantInfo participants = SQLClient.getInstance().GetParticipantInformation();
                    if (participants != null)
                    {
                        Console.Error.WriteLine("part Id"+participants.participantId+"-----");
                        if (participants.participantId != 0)
                        {
                            Intent intent = new Intent(_activity, typeof(ProfileListActivity));
                            intent.PutExtra("PId", participants.participantId.ToString());
                            _activity.StartActivity(intent);
                            _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                        }
                        else
                        {
                            Intent intent = new Intent(_activity, typeof(ProfileListActivity));
                            intent.PutExtra("PId", "0");
                            _activity.StartActivity(intent);
                            _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                        }
                    }
                    else
                    {
                        // With no participant record, a reminder toast appears only in the
                        // auto-created credentials mode when details were not requested at
                        // registration. The profile screen opens either way.
                        if (Utils.authenticationMode == "AutoCreateUsernameAndPassword" && !Utils.AskForParticipantDetailsUponRegistration)
                        {
                            Toast.MakeText(_activity, "Please update your profile...", ToastLength.Short).Show();
                        }
                        Intent intent = new Intent(_activity, typeof(ProfileListActivity));
                        intent.PutExtra("PId", "0");
                        _activity.StartActivity(intent);
                        _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                    }
                };

                txtIconProfile.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);

                // Chat opens only for a participant with non-blank first and last names. Anyone
                // else gets a dialog whose positive button leads to the profile screen; the cancel
                // button does nothing.
                txtIconChat.Click += (sender, e) =>
                {
                    ParticipantInfo participants = SQLClient.getInstance().GetParticipantInformation();
                    if (participants != null && !string.IsNullOrWhiteSpace(participants.FirstName) && !string.IsNullOrWhiteSpace(participants.LastName))
                    {
                        Util.NavigateAndroid<RenleDex.Forms.Pages.ChatMainPage>(_activity, new RenleDex.Forms.PageModels.ChatMainPageModel() { Title = _activity.Resources.GetString(Resource.String.msg_title_message),OverrideBackButton=false,
                            OverrideRightButton=-1 });
                    }
                    else
                    {
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(_activity);
                        builder.SetMessage(_activity.GetString(Resource.String.msg_navigate_nonregistered_user));
                        builder.SetPositiveButton(_activity.GetString(Resource.String.lbl_profile_title), (s, args) =>
                        {
                            _activity.StartActivity(typeof(ProfileListActivity));
                        });
                        builder.SetNegativeButton(_activity.GetString(Resource.String.app_alert_dialog_cancel), (s, args) =>
                        {
                        });
                        builder.Create().Show();
                    }
                };
                // Clearing FromFireBaseDeepLink marks this event change as made by hand before
                // AddEventActivity opens.
                relativeChangeEvent.Click += (sender, e) =>
                {
                    Utils.FromFireBaseDeepLink = false; //Save status for manual deeplink
                    _activity.StartActivity(typeof(AddEventActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                // Switching app tears down the current session before returning to
                // WelcomeActivity. It dismisses the progress HUD, stops chat, resets the chat
                // flags and disposes both database clients. The order matters: the chat flags and
                // clients are reset before the new task starts, so the next app begins with fresh
                // ones.
                relativeChangeApp.Click += (sender, e) =>
                {
                    try
                    {
                        // Dismissing the HUD may fail when none is showing; that failure is
                        // deliberately ignored.
                        CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                    }
                    catch (Exception)
                    {
                    }
                    Utils.FromFireBaseDeepLink = false;//Save status for manual deeplink
                    isChangeAppClicked = true;
                    // The "ChatStopMessage" message is sent with a ChatStartMessage payload.
                    // Subscribers pick it out by the message name, not by the payload type.
                    Xamarin.Forms.MessagingCenter.Send(new RenleDex.Forms.Models.ChatStartMessage(), "ChatStopMessage");
                    ChatHelperDroid.isInitApproved = false;
                    ChatHelperDroid.IsChatInitialized = false;
                    ChatHelperDroid.IsChatInitializing = false;
                    SQLClient.DisposeSQLClient(true);
                    Core.HelperClasses.ChatSQLClient.DisposeSQLClient(true);
                    // SdkInt above 25 means API 26 or newer, where picture-in-picture exists. Only
                    // there is the broadcast sent to close a floating player before the app is
                    // switched.
                    if ((int)Build.VERSION.SdkInt > 25)
                    {
                        Intent i = new Intent("com.renledexevent.killpip");
                        _activity.SendBroadcast(i);
                    }
                    // NewTask together with ClearTask empties the back stack, so Back from
                    // WelcomeActivity cannot return to the previous app's screens. Finish then
                    // closes this activity as well.
                    var intent = new Intent(_activity, typeof(WelcomeActivity));
                    intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                    _activity.StartActivity(intent);
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                    _activity.Finish();
                };

                // CheckTimer runs last because its AddMenuLayout call appends footerView, which
                // must already be inflated, found and styled above.
                CheckTimer();
            }
            catch (Exception ex)
            {
                // Any failure in the setup above is shown as a toast with a fixed prefix. The
                // launcher app-switch block below runs regardless.
                Toast.MakeText(_activity, "base activity screen"+ex.Message, ToastLength.Short).Show();
            }

            // After a launcher app switch, the instance information is fetched again for the
            // stored event and the menu record is reloaded. The flag is then cleared so this
            // happens only once per switch; with no stored event, only the flag is cleared.
            if (Utils.IsLauncherApp() && AppSplachActivity.isSwitchApp)
            {
                string EvendIdString = await AndroidSecureStorage.GetInstance()
                                                    .GetString(AndroidSecureStorage.
                                                    GetFormattedAppString(AppId, StaticVariables.GlobalEventId));
                if (!string.IsNullOrEmpty(EvendIdString))
                {
                    string eventCode = await AndroidSecureStorage.GetInstance()
                                                    .GetString(AndroidSecureStorage.
                                                    GetFormattedAppString(AppId, StaticVariables.GlobalEventCode));
                    string AuthToken = await AndroidSecureStorage.GetInstance()
                                                   .GetString(AndroidSecureStorage.
                                                   GetFormattedAppString(AppId, StaticVariables.AuthToken));
                    // The fetch is awaited, so the menu record read on the next line reflects the
                    // server response stored by the API client.
                    await APIClient.getInstance().GetCurrentInstanceInformation(AuthToken, eventCode, string.Empty);
                    listItems = SQLClient.getInstance().GetItemFromMenuEventList(Convert.ToInt32(EvendIdString));
                }
                AppSplachActivity.isSwitchApp = false;
            }
        }

        /// <summary>
        /// Styles the footer's web access badge as a pill that stands out from the menu background.
        /// Identical colour strings are compared exactly, so "#FFFFFF" and "#ffffff" count as
        /// different and fall through to the darkness test.
        /// </summary>
        private void ProvideOvalShapeToWebAccess()
        {
            GradientDrawable shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            // A corner radius of 100 px on a rectangle gives fully round ends for any badge up to
            // 200 px tall.
            shape.SetCornerRadius(100);
            // When the menu background equals the top-bar foreground, the pill is filled with the
            // top-bar background and the text uses the foreground colour. This keeps the pill
            // visible against the drawer.
            if (Utils.menuBackgroundColor.Equals(Utils.topNavForegroundColor))
            {
                lblwebaccessCounter.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                shape.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                shape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
            }
            else if (Utils.menuBackgroundColor.Equals(Utils.topNavBackgroundColor))
            {
                lblwebaccessCounter.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                shape.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
                shape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
            }
            else
            {
                // When neither colour matches the menu background, the pill's fill depends on how
                // dark the top-bar background is. A dark top bar gives a top-bar-coloured pill
                // with foreground text; a light one swaps the two colours.
                if (Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    lblwebaccessCounter.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    shape.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                    shape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                }
                else
                {
                    lblwebaccessCounter.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    shape.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
                    shape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                }
            }
            // The badge label comes from a string resource, not from a live count.
            lblwebaccessCounter.Text = _activity.Resources.GetString(Resource.String.webaccesscounter);
            mLinWebAccessCounter.SetBackgroundDrawable(shape);
        }

        #region Initiliaze menu views
        /// <summary>
        /// Initialize header views
        /// </summary>
        private void InitialiZeHeaderViews()
        {
            // These lookups search the activity's own content view, so they must run after the
            // activity has set its layout. An id not present in that layout gives null.
            linearlistlayout = _activity.FindViewById<LinearLayout>(Resource.Id.linearlistlayout);
            linearFirstLayout = _activity.FindViewById<LinearLayout>(Resource.Id.linearFirstLayout);
            linearHeaderLayout = _activity.FindViewById<LinearLayout>(Resource.Id.linearHeaderLayout);
            txtIconChat = _activity.FindViewById<TextView>(Resource.Id.txtIconChat);
            txtIconChatCounter = _activity.FindViewById<TextView>(Resource.Id.txtIconChatCounter);
            txtIconProfile = _activity.FindViewById<TextView>(Resource.Id.txtIconProfile);
            imgLogoIcon = _activity.FindViewById<ImageView>(Resource.Id.imgLogoIcon);
            loadingIcon = _activity.FindViewById<ImageView>(Resource.Id.loadingIcon);
            menu_frame = _activity.FindViewById<FrameLayout>(Resource.Id.menu_frame);
        }
        /// <summary>
        /// Initialize footer view
        /// </summary>
        private void InitializeFooterViews()
        {
            // Footer views live in the separately inflated footerView, which is why these lookups
            // go through it and not through the activity.
            transimg = footerView.FindViewById<View>(Resource.Id.transimg);
            relativeChangeEvent = footerView.FindViewById<LinearLayout>(Resource.Id.relativeChangeEvent);
            relativeChangeApp = footerView.FindViewById<LinearLayout>(Resource.Id.relativeChangeApp);
            Addnewevent = footerView.FindViewById<TextView>(Resource.Id.Addnewevent);
            ChangeApp = footerView.FindViewById<TextView>(Resource.Id.ChangeApp);
            txtIconChangeEvent = footerView.FindViewById<TextView>(Resource.Id.txtIconChangeEvent);
            txtChangeApp = footerView.FindViewById<TextView>(Resource.Id.txtChangeApp);
            mTxtLicenceDetails = footerView.FindViewById<TextView>(Resource.Id.mTxtLicenceDetails);
            relativeWebAccess = footerView.FindViewById<RelativeLayout>(Resource.Id.relativeWebAccess);
            txtIconWebAccess = footerView.FindViewById<TextView>(Resource.Id.txtIconWebAccess);
            txtWebAccess = footerView.FindViewById<TextView>(Resource.Id.txtWebAccess);
            mLinWebAccessCounter = footerView.FindViewById<LinearLayout>(Resource.Id.linear_webaccess_counter);
            lblwebaccessCounter = footerView.FindViewById<TextView>(Resource.Id.lblwebaccessCounter);
            poweredByContainer = footerView.FindViewById<LinearLayout>(Resource.Id.poweredByContainer);
            poweredBy = footerView.FindViewById<ImageView>(Resource.Id.poweredBy);
        }

        /// <summary>
        /// Updates the unread dialogue count.
        /// </summary>
        private async void upDateDialogCount()
        {
            // Exceptions are swallowed, so a missing or non-numeric event id leaves the badge
            // unchanged. Being async void, callers fire it and move on without waiting.
            try
            {
                string EvendIdString = await AndroidSecureStorage.GetInstance()
                                                        .GetString(AndroidSecureStorage.
                                                        GetFormattedAppString(AppId, StaticVariables.GlobalEventId));
                if (!string.IsNullOrEmpty(EvendIdString))
                {
                    int eventId = int.Parse(EvendIdString);
                    List<Dialogue> dialogList = SQLClient.getInstance().GetUnreadItemsFromDialogue(eventId);
                    // The badge shows the number of unread dialogue rows for the event, and "0"
                    // for a null or empty list. For example, three unread rows give "3".
                    string strunread = dialogList != null && dialogList.Count > 0 ? dialogList.Count.ToString() : "0";
                    if (mLblCount != null)
                    {
                        mLblCount.Text = strunread;
                    }
                }
            }
            catch (Exception e) { }
        }

       
        /// <summary>
        /// Runs when the drawer opens. The work moves to a thread-pool task, and every view update
        /// is posted back with RunOnUiThread. The finally block clears dialogCountInProgress even
        /// if the fetch throws, so the flag cannot stay raised.
        /// </summary>
        private async void Menu_Open(object sender, EventArgs e)
        {
            try
            {
            // The badge is refreshed right away from local data, then again after the server fetch
            // if one is needed.
            await Task.Run(new Func<Task>(async () =>
            {
                _activity.RunOnUiThread(() => 
                {
                    upDateDialogCount();
                });

                string EvendIdString = await AndroidSecureStorage.GetInstance()
                                                     .GetString(AndroidSecureStorage.
                                                     GetFormattedAppString(AppId, StaticVariables.GlobalEventId));
                if (!string.IsNullOrEmpty(EvendIdString))
                {
                    int eventId = int.Parse(EvendIdString);
                    string AuthToken = await AndroidSecureStorage.GetInstance()
                                                    .GetString(AndroidSecureStorage.
                                                    GetFormattedAppString(AppId, StaticVariables.AuthToken));
                    // The first utility row holds the last notification time. With no rows,
                    // SqlLastTime keeps its previous value, which is DateTime.MinValue the first
                    // time, so the elapsed time is huge and a fetch follows.
                    List<Utility> utilities = SQLClient.getInstance().GetUtility(eventId);
                    if (utilities.Count > 0)
                    {
                        SqlLastTime = utilities[0].NotificationDatetime;
                    }

                    Console.Error.WriteLine($"DateTime.Now : " + DateTime.Now.ToUniversalTime());
                    Console.Error.WriteLine("SqlLastTime : " + SqlLastTime.ToString());
                    // Both sides are compared in UTC. With Utils.refreshTime of 5, a last fetch at
                    // 10:00 and a current time of 10:07, 7 minutes is more than 5, so
                    // notifications are fetched. At 10:04 only the local badge is refreshed.
                    if ((DateTime.Now.ToUniversalTime() - SqlLastTime).TotalMinutes > Utils.refreshTime)
                    {

                        // The flag is raised only for the length of the notification fetch. It is
                        // cleared again here and in the finally block.
                        dialogCountInProgress = true;
                        await APIClient.getInstance().GetNotifications(AuthToken, eventId);
                        _activity.RunOnUiThread(() => { upDateDialogCount(); });
                        dialogCountInProgress = false;
                        // Expired Firebase tokens are renewed only on the fetch path, so not on
                        // every drawer open.
                        await ChatHelperDroid.GetNewFirebaseTokenIfExpired();
                    }
                    else
                    {
                        _activity.RunOnUiThread(() => { upDateDialogCount(); });
                    }
                }
            }));
            }
            catch (Exception ex)
            {
                Console.WriteLine("error" + ex.Message);
            }
            finally
            {
                dialogCountInProgress = false;
            }
        }
         

        /// <summary>
        /// Kept between drawer openings, so a later open with no utility rows compares against the
        /// last value seen, not against MinValue.
        /// </summary>
        private DateTime SqlLastTime;

        /// <summary>
        /// Refreshes the menu from the server when the refresh interval has passed.
        /// </summary>
        public void CheckTimer()
        {
            try
            {
                // Elapsed minutes since the last stored refresh decide the path. At or below
                // Utils.menuRefreshTime, or when offline, the menu is rebuilt from local data with
                // "normal". Above it, with a connection, the server is asked for the current
                // instance first.
                if ((CurrentTime - LastRefreshMenuTime).TotalMinutes > Utils.menuRefreshTime)
                {                   
                    //check for internet connectivity
                    NetworkInfo networkInfo = ((ConnectivityManager)_activity
                                                .GetSystemService(Context.ConnectivityService))
                                                .ActiveNetworkInfo;
                    // The connection check uses ConnectivityManager.ActiveNetworkInfo; null means
                    // no active network.
                    if (networkInfo != null && networkInfo.IsConnected)
                    {
                        // These storage reads block on .Result, because the method is synchronous
                        // and needs the token, event code and event id before it can start the
                        // request.
                        int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                        Console.WriteLine("greate than 5");
                        string AuthToken = AndroidSecureStorage.GetInstance()
                                                   .GetString(AndroidSecureStorage.
                                                   GetFormattedAppString(AppId, StaticVariables.AuthToken)).Result;
                        string GlobleEventCode = AndroidSecureStorage.GetInstance()
                                            .GetString(AndroidSecureStorage.
                                            GetFormattedAppString(AppId, StaticVariables.GlobalEventCode)).Result;

                        string EventId = AndroidSecureStorage.GetInstance()
                                                     .GetString(AndroidSecureStorage
                                                     .GetFormattedAppString(AppId, StaticVariables.GlobalEventId)).Result;

                        // A missing or zero event id means no event is selected, so there is
                        // nothing to refresh and the local menu is built.
                        if (string.IsNullOrEmpty(EventId) || Convert.ToInt32(EventId) == 0)
                        {
                            GlobleEventId = 0;
                            AddMenuLayout("normal");
                        }
                        else
                        {
                            GlobleEventId = Convert.ToInt32(EventId);
                            // The request is sent with the "RefreshMenu" marker. Its result string
                            // picks the branch, and the continuation posts all handling to the UI
                            // thread because it touches views and dialogs.
                            APIClient.getInstance().GetCurrentInstanceInformation(AuthToken, GlobleEventCode, "RefreshMenu").ContinueWith((CurrentInstance) =>
                            {
                                _activity.RunOnUiThread(() =>
                                {
                                    //status for current instance
                                    if (CurrentInstance.Result == "success")
                                    {
                                        // On "success" the refresh time is stored with the same US
                                        // "f" format that OnCreateHelper parses. The event list is
                                        // then fetched in the background, and
                                        // AddMenuLayout("timeStamp") runs right away without
                                        // waiting for that list.
                                        fmt = new CultureInfo("en-US").DateTimeFormat;
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.
                                                             GetFormattedAppString(AppId, StaticVariables.LastRefreshMenuTime),
                                                             DateTime.Now.ToString("f", fmt));
                                        //get events
                                        Task.Run(async () =>
                                        {
                                            // When the event list arrives, the current event's
                                            // record is reloaded. A public event only clears the
                                            // selected entry in visitedEvents. An event that
                                            // requires an application code is checked again, using
                                            // its stored code when one exists.
                                            await APIClient.getInstance().GetAllEvents(AuthToken).ContinueWith((TaskGetAllEvent) => _activity.RunOnUiThread(() =>
                                            {
                                                //status for events
                                                if (TaskGetAllEvent.Result == "success")
                                                {
                                                    listItems = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);
                                                    if (listItems != null)
                                                    {
                                                        listItems.LiveStreamingDto = SQLClient.getInstance().GetLiveStreamingInfoForEvent(listItems.Id);
                                                        // The Id check guards both branches, so a record for
                                                        // a different event changes nothing here.
                                                        if (!listItems.RequiresApplicationCode && listItems.Id == GlobleEventId)
                                                        {
                                                            Console.Error.WriteLine("private code goes to in general");
                                                            Utils.visitedEvents[Utils.selectedItemId] = string.Empty;
                                                        }
                                                        else if (listItems.RequiresApplicationCode && listItems.Id == GlobleEventId)
                                                        {
                                                            // With a stored code, the event is looked up by that
                                                            // code. "failed" shows the event-mode-changed
                                                            // dialog, which leads to HandleClicked, and "retry"
                                                            // rebuilds the local menu.
                                                            if (!string.IsNullOrEmpty(GlobleEventCode))
                                                            {
                                                                APIClient.getInstance().GetEventByEventCode(AuthToken, GlobleEventCode)
                                                                .ContinueWith((TaskGetEventByCode) =>
                                                                {
                                                                    _activity.RunOnUiThread(() =>
                                                                    {
                                                                        //status for event code
                                                                        if (TaskGetEventByCode.Result == "failed")
                                                                        {
                                                                            DialogHelper.ShowSuccessMsg(_activity, "OK",
                                                                                        _activity.Resources.GetString(Resource.String.app_event_mode_changed),
                                                                                                            HandleClicked, false);
                                                                        }
                                                                        if (TaskGetEventByCode.Result == "retry")
                                                                        {
                                                                            AddMenuLayout("normal");
                                                                            return;
                                                                        }
                                                                        Console.Error.WriteLine($"code {GlobleEventCode}----:---");
                                                                    });
                                                                });
                                                            }
                                                            else
                                                            {
                                                                // Without a stored code the private event can no
                                                                // longer be opened. It is removed from
                                                                // visitedEvents, its code key is deleted, and
                                                                // EventModeChanged runs on the main thread to clear
                                                                // the event and return to event selection.
                                                                Utils.visitedEvents.Remove(Utils.selectedItemId);

                                                                AndroidSecureStorage.GetInstance()
                                                                .RemovePreferenceByKey(AndroidSecureStorage.
                                                                GetFormattedAppString(AppId, StaticVariables.GlobalEventCode));

                                                                //Navigate
                                                                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(EventModeChanged);
                                                            }
                                                        }

                                                        Console.Error.WriteLine($"code{GlobleEventCode}----:---");
                                                    }
                                                }
                                                else
                                                {
                                                    //add menu layout
                                                    AddMenuLayout("normal");
                                                }
                                            }));
                                        });
                                        // Analytics are pushed in a background task whose result
                                        // is discarded. The drawer is then rebuilt right away with
                                        // the "timeStamp" marker.
                                        _ = Task.Run(async () =>
                                        {
                                            await Core.HelperClasses.APICalls.AnalyticsClient.Instance.PushData().ConfigureAwait(false);
                                        });
                                        //add menu layout
                                        AddMenuLayout("timeStamp");
                                    }
                                    else
                                    {
                                        // "removed" means the event was withdrawn. The event's
                                        // reminder counter is reset to "0" and a dialog explains
                                        // the removal; confirming it runs HandleClicked. Any other
                                        // result just builds the local menu.
                                        if (CurrentInstance.Result == "removed")
                                        {
                                            // This key uses GetFormattedEventString, so the value
                                            // is kept per app and per event, not per app only.
                                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.
                                                GetFormattedEventString(AppId, Convert.ToString(GlobleEventId), StaticVariables.MyProgramReminders), 0.ToString());
                                            DialogHelper.ShowSuccessMsg(_activity, _activity.Resources
                                            .GetString(Resource.String.app_shared_continue_text),
                                                                        _activity.Resources.GetString
                                                                        (Resource.String.event_id_removed),
                                                                         HandleClicked, false);
                                        }
                                        else
                                        {
                                            //add menu layout
                                            AddMenuLayout("normal");
                                        }
                                    }
                                });
                            });
                            // Gamification points are synced in a separate task as soon as the
                            // instance request starts, whatever its result, and only when
                            // gamification is enabled for the event.
                            if (GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
                            {
                                Task.Run(async () =>
                                {
                                    await GamificationClass.Instance.SyncPointsToServer(AuthToken, GlobleEventId);
                                });
                            }
                        }
                    }
                    else
                    {
                        //add menu layout
                        AddMenuLayout("normal");
                    }
                }
                else
                {
                     
                    //add menu layout
                    AddMenuLayout("normal");
                    Console.WriteLine("Less than 5");
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including a failed blocking storage read, becomes a toast,
                // and no menu is built on that call.
                Toast.MakeText(_activity, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Used for clear menu and current event.
        /// </summary>
        private void EventModeChanged()
        {
            // Runs on the main thread when a private event's code is gone. It opens event
            // selection, then deletes the event and all menu events locally and resets the stored
            // id to "0" and the code to empty. Unlike HandleClicked it also clears the menu-event
            // table and needs no confirmation.
            _activity.StartActivity(typeof(AddEventActivity));
            _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
            Toast.MakeText(_activity.ApplicationContext, Resource.String.app_event_mode_changed, ToastLength.Long).Show();
            SQLClient.getInstance().deleteEvent(GlobleEventId);
            SQLClient.getInstance().deleteMenuEvents();
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.
                                                         GetFormattedAppString(AppId, StaticVariables.GlobalEventId), 0.ToString());
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.
                                                         GetFormattedAppString(AppId, StaticVariables.GlobalEventCode), string.Empty);
        }

        /// <summary>
        /// Used to Dialog Button clickHanling
        /// </summary>
        /// <param name="isClick"></param>
        public void HandleClicked(bool isClick)
        {
            // Called by the dialogs with the user's choice; only a positive click acts. It opens
            // event selection, deletes the current event and resets the stored event id and code,
            // but leaves the menu-event table in place.
            if (isClick)
            {
                _activity.StartActivity(typeof(AddEventActivity));
                _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                SQLClient.getInstance().deleteEvent(GlobleEventId);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.
                                                             GetFormattedAppString(AppId, StaticVariables.GlobalEventId), 0.ToString());
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.
                                                             GetFormattedAppString(AppId, StaticVariables.GlobalEventCode), string.Empty);
            }
        }

        /// <summary>
        /// Adds the menu of the current event and the footer to the drawer.
        /// </summary>
        public async void  AddMenuLayout(string ComeFrm)
        {
            // The "timeStamp" marker only causes an extra clear right before the event view is
            // added; "normal" and "timeStamp" otherwise follow the same path. Being async void,
            // failures surface only as toasts.
            try
            {
                // Removing every child first detaches footerView as well. Android refuses to add a
                // view that already has a parent, so this step is what lets the footer be appended
                // again on each rebuild.
                linearlistlayout.RemoveAllViews();
                listItems = SQLClient.getInstance().GetAllMenuEvents();
                if (listItems != null)
                {
                    relativeWebAccess.Visibility = ViewStates.Visible;
                    
                    listItems.LiveStreamingDto = SQLClient.getInstance().GetLiveStreamingInfoForEvent(listItems.Id);
                    string EventId = AndroidSecureStorage.GetInstance()
                                                         .GetString(AndroidSecureStorage.
                                                         GetFormattedAppString(AppId, StaticVariables.GlobalEventId)).Result;
                    // Any non-empty stored id builds the event section, including "0". With no
                    // menu record at all, only the footer is added.
                    if (!string.IsNullOrEmpty(EventId))
                    {
                        if (ComeFrm == "timeStamp")
                        {
                            linearlistlayout.RemoveAllViews();
                        }
                        linearlistlayout.AddView(List(0));
                    }

                }
                // The footer is appended after the event section, so it always sits at the bottom
                // of the drawer list.
                linearlistlayout.AddView(footerView);

                loadingIcon.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                Toast.MakeText(_activity, ex.Message, ToastLength.Short).Show();
            }
        }



        /// <summary>
        /// List method are generates dynamic menu from evntinfo table.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public View List(int i)
        {
            // Builds the whole event section from drawergridlayout. Every field bound by
            // InitializeMenuItems is overwritten, so the click handlers and badges refer to the
            // newest inflated view. Failures anywhere produce a "Method List Error" toast, and the
            // view is still returned, partly filled.
            View view = _activity.LayoutInflater.Inflate(Resource.Layout.drawergridlayout, null);
            try
            {
                string strrowone = string.Empty;
                string strrowtwo = string.Empty;
                string strdate = string.Empty;
                // All the helpers called below (badge shape, glyphs, colours, fonts, search) use
                // the fields bound here, so this must come first.
                InitializeMenuItems(view);

                // Application settings are read again for this view. When missing, the same API
                // fallback as OnCreateHelper is used before the ticket check further down reads
                // AuthenticationMode.
                ApplicationInfo appInfo = SQLClient.getInstance().GetApplicationInfo();
                if (appInfo == null)
                {
                    APIClient.getInstance().GetApplicationInfo(LauncherPreferences.getInstance().GetCurrentAppId().ToString());
                    appInfo = SQLClient.getInstance().GetApplicationInfo();
                }
                // The dialogue badge is shaped and then filled with the unread count right after
                // its views are bound, so a rebuilt menu never shows the layout's placeholder
                // text.
                ProvideOvalShapeToDialogueCounter();
                upDateDialogCount();     
                SetMenuFontAwesomeIcons();

                #region Event date
                // A start or end date equal to DateTime.MinValue counts as unset and gives an
                // empty part.
                if (string.IsNullOrEmpty(listItems.StartDate.ToString()))
                {
                    strrowone = string.Empty;
                }
                else if (listItems.StartDate.Equals(DateTime.MinValue))
                {
                    strrowone = string.Empty;
                }
                else
                {
                    strrowone = listItems.StartDate.ToString("MMM dd");
                }

                if (string.IsNullOrEmpty(listItems.EndDate.ToString()))
                {
                    strrowtwo = string.Empty;
                }
                else if (listItems.EndDate.Equals(DateTime.MinValue))
                {
                    strrowtwo = string.Empty;
                }
                else
                {
                    strrowtwo = listItems.EndDate.ToString("MMM dd, yyyy");

                }

                // Either part missing hides the date label. Equal start and end values show one
                // "MMM dd, yyyy" date. Otherwise the label reads "MMM dd - MMM dd, yyyy", the year
                // taken from the end date. Equals compares the full DateTime, so two times on the
                // same day still give a range.
                if (string.IsNullOrEmpty(strrowone) || string.IsNullOrEmpty(strrowtwo))
                {
                    strdate = string.Empty;
                    lbleventDate.Visibility = ViewStates.Gone;
                }
                else
                {
                    if (listItems.StartDate.Equals(listItems.EndDate))
                    {
                        strdate = listItems.StartDate.ToString("MMM dd, yyyy");
                        lbleventDate.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        strdate = strrowone + " - " + strrowtwo;
                        lbleventDate.Visibility = ViewStates.Visible;
                    }

                }
                #endregion
                lbleventDate.Text = strdate;
                lbleventDate.Focusable = true;
                lblEventname.Text = listItems.Name;
                lblEventname.Focusable = true;
                lbleventLocation.Text = listItems.City;
                lbleventLocation.Focusable = true;

                // The event logo is loaded only for a URL starting with "http", which also covers
                // "https". Otherwise the logo is hidden and a calendar glyph is shown on an oval
                // in the top-bar background colour.
                if (!string.IsNullOrEmpty(listItems.ListLogoUrl) && listItems.ListLogoUrl.StartsWith("http"))
                {
                    ImgEventIconUrl.Visibility = ViewStates.Visible;
                    ImgEventIconUrl.Focusable = true;
                    ImgEventIconUrl.ContentDescription = listItems.Name;
                    mTxtCalenderIcon.Visibility = ViewStates.Invisible;
                    MyApp.picassoWithCache.Load(listItems.ListLogoUrl).Placeholder(Resource.Drawable.event_placeholder).Into(ImgEventIconUrl);
                }
                else
                {
                    // An oval shape in the top-bar background colour sits behind the calendar
                    // glyph, which SetMenuItemsColors paints in the top-bar foreground colour so
                    // the two contrast.
                    GradientDrawable calendarShape = new GradientDrawable();
                    calendarShape.SetShape(ShapeType.Oval);
                    calendarShape.SetCornerRadius(100);
                    calendarShape.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                    calendarShape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                    mTxtCalenderIcon.SetBackgroundDrawable(calendarShape);
                    ImgEventIconUrl.Visibility = ViewStates.Invisible;
                    mTxtCalenderIcon.Visibility = ViewStates.Visible;
                }

                SetMenuItemsColors();

                SetMenuItemsTypeFace();

                SetUpSearchView();

                // The search row is built and styled in any case, then hidden when full-text
                // search is turned off.
                if (!Utils.EnableFTS)
                {
                    relativeSearchView.Visibility = ViewStates.Gone;
                }

                #region Check In
                // Self check-in state decides which of two rows shows: the check-in row when not
                // yet checked in, the checked-in indicator when done. With self check-in off, both
                // are hidden.
                if (listItems.EnableParticipantSelfCheckIn)
                {
                    string EventId = AndroidSecureStorage.GetInstance()
                                                     .GetString(AndroidSecureStorage.
                                                     GetFormattedAppString(AppId, StaticVariables.GlobalEventId)).Result;
                    string eventCheckIn = AndroidSecureStorage.GetInstance()
                                                     .GetString(AndroidSecureStorage
                                                     .GetFormattedEventString(AppId, EventId, StaticVariables.IsCheckIn)).Result;
                    // The per-event IsCheckIn key in secure storage takes priority. Only when it
                    // is empty is the older "IsCheckedIn_" plus event id setting read.
                    eventCheckIn = string.IsNullOrEmpty(eventCheckIn) ? UserSettingsManager.getInstance().GetString("IsCheckedIn_" + EventId) : eventCheckIn;

                    // The comparison ignores case, so "True" and "true" both count as checked in;
                    // null or any other text counts as not checked in.
                    if (eventCheckIn != null && eventCheckIn.ToLower() == "true".ToLower())
                    {
                        mRelativeCheckIn.Visibility = ViewStates.Gone;
                        mLinCheckedIn.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        mRelativeCheckIn.Visibility = ViewStates.Visible;
                        mLinCheckedIn.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    mRelativeCheckIn.Visibility = ViewStates.Gone;
                    mLinCheckedIn.Visibility = ViewStates.Gone;
                }
                // The event code is read when the row is tapped, not when the menu is built. No
                // code opens the scanner in "PublicEvent" mode with an empty code; a stored code
                // opens it in "PrivateEvent" mode with that code.
                relativeWebAccess.Click += async(sender, e) =>
                {
                    privateEventCode = await AndroidSecureStorage.GetInstance()
                                                     .GetString(AndroidSecureStorage.
                                                     GetFormattedAppString(AppId, StaticVariables.GlobalEventCode));
                    // CheckCallingOrSelfPermission tests whether this app holds the camera
                    // permission right now, so a permission granted after the menu was built is
                    // respected.
                    if (_activity.CheckCallingOrSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
                    {
                        if (string.IsNullOrEmpty(privateEventCode))
                        {
                            Util.NavigateAndroid<RenleDex.Forms.Pages.WebAccessScannerPage>(_activity, new RenleDex.Forms.PageModels.WebAccessPageModel() { EntityId = 0, EventId = GlobleEventId, EventCode = "", WebAccessModule = "PublicEvent", Title = _activity.Resources.GetString(Resource.String.webaccessscanner), OverrideBackButton = true,
                                OverrideRightButton = -1 });
                        }
                        else
                        {
                            Util.NavigateAndroid<RenleDex.Forms.Pages.WebAccessScannerPage>(_activity, new RenleDex.Forms.PageModels.WebAccessPageModel() { EntityId = 0, EventId = GlobleEventId, EventCode = privateEventCode, WebAccessModule = "PrivateEvent",Title = _activity.Resources.GetString(Resource.String.webaccessscanner), OverrideBackButton = true,
                                OverrideRightButton = -1 });
                        }
                    }
                    else
                    {
                        // ShouldShowRequestPermissionRationale is true after an earlier denial. In
                        // that case the user is sent to the settings helper with an explanation;
                        // otherwise the system permission dialog is requested with
                        // SCANNER_REQUEST.
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(_activity, Manifest.Permission.Camera))
                        {
                            SettingHelper.GotoSetting(_activity, _activity.Resources.GetString(Resource.String.app_camera_permission));
                        }
                        else
                        {
                            // The permission is checked again before it is added, so in practice
                            // the list holds only the camera permission when the request is made.
                            List<string> lstPermissionsNeeded = new List<string>();
                            if (_activity.CheckCallingOrSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
                            {
                                lstPermissionsNeeded.Add(Manifest.Permission.Camera);
                            }
                            ActivityCompat.RequestPermissions(_activity, lstPermissionsNeeded.ToArray(), SCANNER_REQUEST);
                        }
                    }
                };
                // Self check-in needs a participant with non-blank first and last names and the
                // camera permission. It follows the same rationale-or-request path as web access,
                // but with CHECK_IN_REQUEST so the activity can reopen the right scanner.
                mRelativeCheckIn.Click += delegate
                {
                    ParticipantInfo participants = SQLClient.getInstance().GetParticipantInformation();
                    if (participants != null && !string.IsNullOrWhiteSpace(participants.FirstName) && !string.IsNullOrWhiteSpace(participants.LastName))
                    {
                        if (_activity.CheckCallingOrSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
                        {
                            Util.NavigateAndroid<RenleDex.Forms.Pages.CheckInScannerPage>(_activity, new RenleDex.Forms.PageModels.BasePageModel() { Title = _activity.Resources.GetString(Resource.String.app_name), OverrideBackButton = false,
                                        OverrideRightButton = -1 });
                        }
                        else
                        {
                            if (ActivityCompat.ShouldShowRequestPermissionRationale(_activity, Manifest.Permission.Camera))
                            {
                                SettingHelper.GotoSetting(_activity, _activity.Resources.GetString(Resource.String.app_camera_permission));
                            }
                            else
                            {
                                List<string> lstPermissionsNeeded = new List<string>();
                                if (_activity.CheckCallingOrSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
                                {
                                    lstPermissionsNeeded.Add(Manifest.Permission.Camera);
                                }
                                ActivityCompat.RequestPermissions(_activity, lstPermissionsNeeded.ToArray(), CHECK_IN_REQUEST);
                            }
                        }
                    }
                    else
                    {
                        Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(_activity);
                        builder.SetMessage(_activity.GetString(Resource.String.msg_navigate_nonregistered_user_checkin));
                        builder.SetPositiveButton(_activity.GetString(Resource.String.lbl_profile_title), (s, args) =>
                        {
                            _activity.StartActivity(typeof(ProfileListActivity));
                        });
                        builder.SetNegativeButton(_activity.GetString(Resource.String.app_alert_dialog_cancel), (s, args) =>
                        {
                        });
                        builder.Create().Show();
                    }
                };

                // The My Information row depends only on the event flag; its click handler is
                // attached either way.
                if (listItems.EnableMyInformation)
                {
                    relativeMyInformation.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeMyInformation.Visibility = ViewStates.Gone;
                }

                relativeMyInformation.Click += (sender, e) =>
                {
                    _activity.StartActivity(typeof(MyInformationActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };

                // The chat icon needs messaging turned on both for the application and for the
                // event. Turning it off in either place hides it.
                if (applicationInfo.EnableMessaging && listItems.EnableMessaging)
                {
                    txtIconChat.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtIconChat.Visibility = ViewStates.Gone;
                }

                txtIconChatCounter.SetTextColor(Color.White);
                // The chat badge shows the unread message count in white, and only when chat is
                // enabled and the count is above 0. For example, 0 unread hides the badge even
                // though its text is set to "0".
                int count = Core.HelperClasses.ChatSQLClient.getInstance().UnreadMessageCount();
                txtIconChatCounter.Text = count.ToString();
                if (applicationInfo.EnableMessaging && listItems.EnableMessaging && count > 0)
                {
                    txtIconChatCounter.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtIconChatCounter.Visibility = ViewStates.Gone;
                }
                // Each "UnreadMessageCounter" message recounts unread chat messages on the UI
                // thread and applies the same visibility rule. Exceptions inside are ignored, so a
                // bad stored id only skips that update.
                Xamarin.Forms.MessagingCenter.Subscribe<RenleDex.Forms.Models.ChatStartMessage>(this, "UnreadMessageCounter", (message) =>
                {
                    _activity.RunOnUiThread(() =>
                    {
                        try
                        {
                            string id = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.
                                                         GetFormattedAppString(AppId, StaticVariables.GlobalEventId)).Result;
                            count = Core.HelperClasses.ChatSQLClient.getInstance().UnreadMessageCount();
                            txtIconChatCounter.Text = count.ToString();
                            // When the menu record has not been loaded yet, it is read by the
                            // stored event id before its messaging flag is checked.
                            if (listItems == null)
                            {
                                listItems = SQLClient.getInstance().GetItemFromMenuEventList(Convert.ToInt32(id));
                            }
                            if (applicationInfo.EnableMessaging && listItems.EnableMessaging && count > 0)
                            {
                                txtIconChatCounter.Visibility = ViewStates.Visible;
                            }
                            else
                            {
                                txtIconChatCounter.Visibility = ViewStates.Gone;
                            }
                        }
                        catch (Exception) { }
                    });
                }, null);

                // The activity feed row needs the feed enabled for both the application and the
                // event.
                if (applicationInfo.EnableActivityFeed && listItems.EnableActivityFeeds)
                {
                    relativeActivityFeed.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeActivityFeed.Visibility = ViewStates.Gone;
                }
                // Tapping the activity feed disposes the chat database client, if one exists,
                // before the feed page opens, then navigates with the page's posting setting taken
                // from Utils.
                relativeActivityFeed.Click += (sender, e) =>
                {
                    ShowProfileHelper.isOpeningProfile = false;
                    if (Core.HelperClasses.ChatSQLClient.getInstance() != null)
                    {
                        Core.HelperClasses.ChatSQLClient.DisposeSQLClient(false);
                    }
                    Util.NavigateAndroid<RenleDex.Forms.Pages.ActivityFeedPage>(_activity, new RenleDex.Forms.PageModels.ActivityFeedPageModel() { Title = _activity.Resources.GetString(Resource.String.msg_activityfeed_title), OverrideBackButton = false, OverrideRightButton = 2 ,IsPosting =Utils.isActivityFeedPosting});
                   
                };

                // The check-in button shows only for events that require check-in and whose start
                // and end dates include today's UTC date. For example, an event on days 3 to 5
                // shows it on day 5 but not on day 6; only the date parts are compared.
                DateTime now = DateTime.Now.ToUniversalTime();
                if (listItems.RequireEventCheckIn)
                {
                    if (listItems.StartDate.Date <= now.Date)
                    {
                        if (listItems.EndDate.Date >= now.Date)
                        {
                            Task<string> Checkin = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.
                                                                         GetFormattedAppString(AppId, StaticVariables.CheckInStatus));
                            // The stored status text is parsed as a bool. A missing or unreadable
                            // value leaves currentCheckedInStatus false, so the button starts in
                            // its check-in state.
                            bool.TryParse(Checkin.Result, out bool currentCheckedInStatus);
                            checkInContainer.Visibility = ViewStates.Visible;
                            checkInButton.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                            SetButtonState(checkInButton, currentCheckedInStatus);
                            // The handler captures currentCheckedInStatus, so the updated value is
                            // seen by the next tap on the same button. It acts only while not
                            // checked in, needs a network connection and reports each failure with
                            // a toast.
                            checkInButton.Click += async (sender, e) =>
                            {
                                if (currentCheckedInStatus == false)
                                {
                                    try
                                    {
                                        NetworkInfo networkInfo = ((ConnectivityManager)_activity
                                                                   .GetSystemService(Context.ConnectivityService))
                                                                   .ActiveNetworkInfo;
                                        if (networkInfo != null && networkInfo.IsConnected)
                                        {
                                            string AuthToken = await AndroidSecureStorage.GetInstance().
                                                                     GetString(AndroidSecureStorage.
                                                                     GetFormattedAppString(AppId, StaticVariables.AuthToken));
                                            // Only a true result from the server flips the local
                                            // state, repaints the button and stores "True" under
                                            // CheckInStatus. A false result leaves everything as
                                            // it was.
                                            var result = await APIClient.getInstance().SetCheckInStatus(AuthToken, true);
                                            if (result)
                                            {
                                                currentCheckedInStatus = true;
                                                SetButtonState((Button)sender, currentCheckedInStatus);
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.
                                                                                               GetFormattedAppString(AppId, StaticVariables.CheckInStatus),
                                                                                               currentCheckedInStatus.ToString());
                                            }
                                            else
                                            {
                                                Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.msg_error_occurred_try_again), ToastLength.Short).Show();
                                            }
                                        }
                                        else
                                        {
                                            Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.app_no_internet), ToastLength.Short).Show();
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.msg_error_occurred_try_again), ToastLength.Short).Show();
                                    }
                                }
                            };
                        }
                    }
                }
                #endregion
                // The ticket row appears only under "Confirmedemail" authentication, for an event
                // that has a ticket that can be scanned.
                if (appInfo.AuthenticationMode == "Confirmedemail" && listItems.HasTicket && listItems.IsTicketScannable)
                {
                    relativeTicket.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeTicket.Visibility = ViewStates.Gone;
                }
                if (listItems.EnableParticipantList)
                {
                    relativeParticipant.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeParticipant.Visibility = ViewStates.Gone;
                }
                if (listItems.EnableInformation)
                {
                    relativeInformation.Visibility = ViewStates.Visible;
                    relativePinned.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeInformation.Visibility = ViewStates.Gone;
                    relativePinned.Visibility = ViewStates.Gone;
                }

                // Pinned folders are added as rows built in code under the information row. The
                // rows form a vertical chain inside relativePinned, each 50 dp tall with a 15 dp
                // left margin, and they appear only when information is enabled.
                if (listItems.EnableInformation)
                {
                    List<PinnedFolder> pinnedFolders = SQLClient.getInstance().GetAllPinnedFolders();
                    List<RelativeLayout> pinnedLayout = new List<RelativeLayout>();
                    // With no pinned folders the loop does not run and only the static information
                    // row remains.
                    for (int j = 0; j < pinnedFolders.Count; j++)
                    {
                        RelativeLayout relativePinnedFolders = new RelativeLayout(_activity);//Creating relativeLayout Dynamically
                        // Rows get ids 1, 2, 3 and so on so that each Below rule can refer to the
                        // row before it. The Tag carries the folder's database id, which
                        // relativePinnedFolders_Click reads back.
                        relativePinnedFolders.Id = j + 1;
                        relativePinnedFolders.Tag = pinnedFolders[j].Id;
                        relativePinnedFolders.Background = AndroidX.Core.Content.Resources.ResourcesCompat.
                                                           GetDrawable(_activity.Resources, Resource.Drawable.selector_one, null);

                        RelativeLayout.LayoutParams relativePinnedFoldersparams;//Setting relativeLayout parameters
                        relativePinnedFoldersparams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                                       (int)Util.DipToPixels(_activity, 50));
                        relativePinnedFoldersparams.LeftMargin = (int)Util.DipToPixels(_activity, 15);//Setting left margin
                        // The first row is placed below the information row, and every later row
                        // below the previous row in pinnedLayout.
                        if (j == 0)
                        {
                            relativePinnedFoldersparams.AddRule(LayoutRules.Below, relativeInformation.Id);
                        }
                        else
                        {
                            relativePinnedFoldersparams.AddRule(LayoutRules.Below, pinnedLayout[j - 1].Id);
                        }

                        relativePinnedFolders.LayoutParameters = relativePinnedFoldersparams;

                        relativePinnedFolders.Click += relativePinnedFolders_Click;
                        pinnedLayout.Add(relativePinnedFolders);

                        TextView txtIconPinned = new TextView(_activity);
                        // Each folder icon is stored as a hex string and turned into text, then
                        // drawn with the Font Awesome typeface at 25 dp, converted to pixels.
                        txtIconPinned.Text = Core.TextCleaning.ConvertHexStringToString(pinnedFolders[j].Icon);
                        txtIconPinned.SetTextSize(Android.Util.ComplexUnitType.Px, Util.DipToPixels(_activity, 25));
                        txtIconPinned.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                        txtIconPinned.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                        RelativeLayout.LayoutParams txtIconPinnedparams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        txtIconPinnedparams.LeftMargin = (int)Util.DipToPixels(_activity, 10);
                        txtIconPinnedparams.AddRule(LayoutRules.AlignParentLeft);
                        txtIconPinnedparams.AddRule(LayoutRules.CenterVertical);
                        txtIconPinned.LayoutParameters = txtIconPinnedparams;

                        TextView lblPinned = new TextView(_activity);
                        lblPinned.Text = pinnedFolders[j].Name;
                        // The folder name is limited to one line, cut off with an ellipsis at the
                        // end. Its 50 dp left margin keeps it clear of the icon placed 10 dp from
                        // the left.
                        lblPinned.SetTextSize(Android.Util.ComplexUnitType.Px, Util.DipToScalablePixels(_activity, 18));
                        lblPinned.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                        lblPinned.SetMaxLines(1);
                        lblPinned.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                        lblPinned.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
                        RelativeLayout.LayoutParams lblPinnedparams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        lblPinnedparams.LeftMargin = (int)Util.DipToPixels(_activity, 50);
                        lblPinnedparams.RightMargin = (int)Util.DipToPixels(_activity, 25);
                        lblPinnedparams.AddRule(LayoutRules.AlignParentLeft);
                        lblPinnedparams.AddRule(LayoutRules.CenterVertical);
                        lblPinned.LayoutParameters = lblPinnedparams;

                        RelativeLayout.LayoutParams txtIconPinnedparams1 = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        txtIconPinnedparams1.RightMargin = (int)Util.DipToPixels(_activity, 10);
                        txtIconPinnedparams1.AddRule(LayoutRules.AlignParentRight);
                        txtIconPinnedparams1.AddRule(LayoutRules.CenterVertical);
                        relativePinnedFolders.AddView(txtIconPinned);
                        relativePinnedFolders.AddView(lblPinned);
                        // A plain view in the menu foreground colour is added after each folder
                        // row.
                        View viewPinnedFolder = new View(_activity);
                        viewPinnedFolder.SetBackgroundColor(Color.ParseColor(Utils.menuForegroundColor));
                        relativePinned.AddView(relativePinnedFolders);
                        relativePinned.AddView(viewPinnedFolder);
                    }
                }

                // The polls row follows the event's dialogue flag, and the remaining rows each
                // follow their own event flag.
                if (listItems.EnableDialogue)
                {
                    relativePolls.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativePolls.Visibility = ViewStates.Gone;
                }
                if (listItems.EnableProgram)
                {
                    relativeProgram.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeProgram.Visibility = ViewStates.Gone;
                }

                // The video row needs streaming data to be attached and streaming to be enabled; a
                // record without streaming data hides it.
                if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming)
                {
                    relativeVideoLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeVideoLayout.Visibility = ViewStates.Gone;
                }
                if (listItems.EnableNewsFeeds)
                {
                    relativeSocial.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeSocial.Visibility = ViewStates.Gone;
                }
                if (listItems.EnableNotes)
                {
                    relativeNotes.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeNotes.Visibility = ViewStates.Gone;
                }
                if (listItems.EnableImageArchive)
                {
                    relativeImageGallery.Visibility = ViewStates.Visible;
                }
                else
                {
                    relativeImageGallery.Visibility = ViewStates.Gone;
                }
                relativeTicket.Click += (sender, e) =>
                {
                    _activity.StartActivity(typeof(MyTicketActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                // The program screen receives the event's My Program flag both through
                // Utils.EnableMyProgram and as a "True" or "False" string extra. ClearTop reuses
                // an existing program screen already in the stack.
                relativeProgram.Click += (sender, e) =>
                {
                    Intent intent = new Intent(_activity, typeof(ProgramActivity));
                    Utils.EnableMyProgram = listItems.EnableMyProgram;
                    intent.PutExtra("EnableProgram", listItems.EnableMyProgram.ToString());
                    intent.SetFlags(ActivityFlags.ClearTop);
                    _activity.StartActivity(intent);
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                relativeInformation.Click += (sender, e) =>
                {
                    Utils.EnableMyProgram = listItems.EnableMyProgram;
                    _activity.StartActivity(typeof(InformationActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                relativeParticipant.Click += (sender, e) =>
                {
                    _activity.StartActivity(typeof(ParticipantActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                relativePolls.Click += (sender, e) =>
                {
                    _activity.StartActivity(typeof(DialogActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                relativeSocial.Click += (sender, e) =>
                {
                    _activity.StartActivity(typeof(SocialMediaActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                relativeSettings.Click += (sender, e) =>
                {
                    _activity.StartActivity(typeof(SettingActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                relativeNotes.Click += (sender, e) =>
                {
                    _activity.StartActivity(typeof(NotesActivity));
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                };
                relativeImageGallery.Click += (sender, e) =>
                {
                    _activity.StartActivity(typeof(ImageGalleryActivity));
                };
                // Video playback needs a network connection. The stream type is compared in lower
                // case, so "YouTube" and "youtube" are treated the same. Supported players are
                // picked per type, and any other type goes to the virtual meeting helper.
                relativeVideoLayout.Click += async (sender, e) =>
                {
                    NetworkInfo networkInfo = ((ConnectivityManager)_activity.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                    if (networkInfo != null && networkInfo.IsConnected)
                    {
                        // YouTube and Vimeo open the floating player on API 26 and newer and the
                        // non-floating player below that. Both receive the stream URL and the type
                        // name.
                        if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming
                                && listItems.LiveStreamingDto.LiveStreamType != null
                                && listItems.LiveStreamingDto.LiveStreamType.ToLower().Equals("youtube"))
                        {
                            if ((int)Build.VERSION.SdkInt > 25)
                            {
                                Intent intent = new Intent(_activity, typeof(VideoPlayerFloatingActivity));
                                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                intent.PutExtra("virtualmeetingType", "youtube");
                                intent.PutExtra("videoUrl", listItems.LiveStreamingDto.LiveStreamData);
                                _activity.StartActivity(intent);
                            }
                            else
                            {
                                Intent intent = new Intent(_activity, typeof(YoutubeNonFloatingActivity));
                                intent.PutExtra("videoUrl", listItems.LiveStreamingDto.LiveStreamData);
                                intent.PutExtra("virtualmeetingType", "youtube");
                                _activity.StartActivity(intent);
                            }
                        }
                        else if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming
                                  && listItems.LiveStreamingDto.LiveStreamType != null
                                  && listItems.LiveStreamingDto.LiveStreamType.ToLower().Equals("hls"))
                        {
                            // HLS streams use the picture-in-picture activity on API 26 and newer
                            // and the plain player below that.
                            if ((int)Build.VERSION.SdkInt > 25)
                            {
                                Intent intent = new Intent(_activity, typeof(PictureinPictureActivity));
                                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                intent.PutExtra("videoUrl", listItems.LiveStreamingDto.LiveStreamData);
                                _activity.StartActivity(intent);

                            }
                            else
                            {
                                Intent intent = new Intent(_activity, typeof(NonPictureinPictureActivity));
                                intent.PutExtra("videoUrl", listItems.LiveStreamingDto.LiveStreamData);
                                _activity.StartActivity(intent);
                            }
                        }
                        else if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming
                                && listItems.LiveStreamingDto.LiveStreamType != null
                                && listItems.LiveStreamingDto.LiveStreamType.ToLower().Equals("vimeo"))
                        {
                            if ((int)Build.VERSION.SdkInt > 25)
                            {
                                Intent intent = new Intent(_activity, typeof(VideoPlayerFloatingActivity));
                                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                intent.PutExtra("virtualmeetingType", "vimeo");
                                intent.PutExtra("videoUrl", listItems.LiveStreamingDto.LiveStreamData);
                                _activity.StartActivity(intent);
                            }
                            else
                            {
                                Intent intent = new Intent(_activity, typeof(YoutubeNonFloatingActivity));
                                intent.PutExtra("virtualmeetingType", "vimeo");
                                intent.PutExtra("videoUrl", listItems.LiveStreamingDto.LiveStreamData);
                                _activity.StartActivity(intent);
                            }
                        }
                        else if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming
                                && listItems.LiveStreamingDto.LiveStreamType != null
                                && listItems.LiveStreamingDto.LiveStreamType.ToLower().Equals("vonage"))
                        {
                            // Vonage meetings need a participant with a full name. They always use
                            // the floating player, with the program item id set to "0"; anyone
                            // else gets the profile dialog.
                            ParticipantInfo participants = SQLClient.getInstance().GetParticipantInformation();
                            if (participants != null && !string.IsNullOrWhiteSpace(participants.FirstName) && !string.IsNullOrWhiteSpace(participants.LastName))
                            {
                                Intent intent = new Intent(_activity, typeof(VideoPlayerFloatingActivity));
                                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                                intent.PutExtra("virtualmeetingType", "vonage");
                                intent.PutExtra(StaticVariables.ProgramItemId, "0");
                                intent.PutExtra("videoUrl", listItems.LiveStreamingDto.LiveStreamData);
                                _activity.StartActivity(intent);
                            }
                            else
                            {
                                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(_activity);
                                builder.SetMessage(_activity.GetString(Resource.String.msg_navigate_nonregistered_user_meeting));
                                builder.SetPositiveButton(_activity.GetString(Resource.String.lbl_profile_title), (s, args) =>
                                {
                                    _activity.StartActivity(typeof(ProfileListActivity));
                                });
                                builder.SetNegativeButton(_activity.GetString(Resource.String.app_alert_dialog_cancel), (s, args) =>
                                {
                                });
                                builder.Create().Show();
                            }
                        }
                        else
                        {
                            // For any other meeting type the helper activity gets the meeting URL,
                            // type, admin link and access code together with the current event id
                            // and the stored event code.
                            string code = await AndroidSecureStorage.GetInstance().GetString
                                                                ( AndroidSecureStorage.GetFormattedAppString(AppId, 
                                                                  StaticVariables.GlobalEventCode));
                            Intent intent = new Intent(_activity, typeof(VirtualMeetingHelperActivity));
                            intent.PutExtra(StaticVariables.MeetingUrl, listItems.LiveStreamingDto.LiveStreamData);
                            intent.PutExtra(StaticVariables.MeetingType, listItems.LiveStreamingDto.LiveStreamType);
                            intent.PutExtra(StaticVariables.MeetingUrlAdmin, listItems.LiveStreamingDto.LiveStreamBaseLink);
                            intent.PutExtra(StaticVariables.MeetingCode, listItems.LiveStreamingDto.LiveStreamingAccessCode);
                            intent.PutExtra(StaticVariables.GlobleEventId, GlobleEventId);
                            intent.PutExtra(StaticVariables.GlobleEventcode, code);
                            _activity.StartActivity(intent);
                        }
                    }
                    else
                    {
                        Toast.MakeText(_activity, _activity.Resources.GetString(Resource.String.app_no_internet), ToastLength.Short).Show();
                    }
                };

                #region MaX
                // The index is stored in the Tag. Tapping the event name opens the about screen
                // with the event's coordinates, address and title.
                linearEventName.Tag = i;
                linearEventName.Click += (sender, e) =>
                {
                    Intent intent = new Intent(_activity, typeof(AboutTheEventActivity));
                    Bundle bundle = new Bundle();
                    bundle.PutDouble("Long", listItems.Longitude);
                    bundle.PutDouble("Lat", listItems.Latitude);
                    bundle.PutString("Address", listItems.Address);
                    bundle.PutString("Title", listItems.Name);
                    intent.PutExtras(bundle);
                    _activity.StartActivity(intent);
                    _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                    
                };

                #endregion
                #region Change made to Toggle detail
                try
                {
                    // Index 0 marks the event as expanded, showing its details and date.
                    // AddMenuLayout always passes 0, so a rebuilt menu shows the details.
                    if (i == 0)
                    {
                        EventToggle = true;
                        linearEventDetail.Visibility = ViewStates.Visible;
                        lbleventDate.Visibility = Android.Views.ViewStates.Visible;
                    }
                    else
                    {
                        EventToggle = false;
                        linearEventDetail.Visibility = ViewStates.Gone;
                        lbleventDate.Visibility = Android.Views.ViewStates.Gone;
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(_activity, ex.Message, ToastLength.Short).Show();
                }
                #endregion
            }
            catch (Exception ex)
            {
                Toast.MakeText(_activity, "Method List Error: " + ex.Message, ToastLength.Short).Show();
            }
            return view;
        }

        /// <summary>
        /// The search box does not accept typing here. Tapping either it or its row opens
        /// FullTextSearchActivity, and the hidden cursor keeps it from looking like an editable
        /// field.
        /// </summary>
        private void SetUpSearchView()
        {
            relativeSearchView.Click += RelativeSearchView_Click;
            searchEditText.Click += SearchEditText_Click;
            searchEditText.SetCursorVisible(false);
            imageSearchIcon.Text = "\uf002";
            imageSearchIcon.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            searchEditText.SetHintTextColor(Color.ParseColor(Utils.menuForegroundColor));
            SetupSearchViewBackground();
            imageSearchIcon.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            searchEditText.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
        }

        private void SetupSearchViewBackground()
        {
            // The search box gets a rounded background with a 30 px corner radius.
            GradientDrawable shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            int red = Color.GetRedComponent(Color.ParseColor(Utils.menuForegroundColor));
            int blue = Color.GetBlueComponent(Color.ParseColor(Utils.menuForegroundColor));
            int green = Color.GetGreenComponent(Color.ParseColor(Utils.menuForegroundColor));            
            // The fill is the menu foreground colour at alpha 26 of 255, about 10 percent. For
            // example, a white foreground gives ARGB(26, 255, 255, 255), a faint light tint on the
            // menu background.
            shape.SetColor(Color.Argb(26,red, green, blue));
            shape.SetCornerRadius(30);
            searchEditText.SetBackgroundDrawable(shape);            
        }

        /// <summary>
        /// Both search handlers open the same screen with the same fade, so tapping the box or its
        /// surrounding row behaves alike.
        /// </summary>
        private void SearchEditText_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(_activity, typeof(FullTextSearchActivity));
            _activity.StartActivity(intent);
            _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        private void RelativeSearchView_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(_activity, typeof(FullTextSearchActivity));
            _activity.StartActivity(intent);
            _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        private void InitializeMenuItems(View view)
        {
            // All lookups search the freshly inflated menu view, so a missing id yields null only
            // for this view. Each List call rebinds every field, including the static badge
            // fields.
            relativeParticipant = view.FindViewById<RelativeLayout>(Resource.Id.relative_Participant);
            relativePolls = view.FindViewById<RelativeLayout>(Resource.Id.relative_Polls);
            relativeSocial = view.FindViewById<RelativeLayout>(Resource.Id.relative_Social);
            relativeSettings = view.FindViewById<RelativeLayout>(Resource.Id.relative_Settings);
            relativeInformation = view.FindViewById<RelativeLayout>(Resource.Id.relative_Information);
            relativeTicket = view.FindViewById<RelativeLayout>(Resource.Id.relative_Ticket);
            relativeProgram = view.FindViewById<RelativeLayout>(Resource.Id.relative_Program);
            relativeNotes = view.FindViewById<RelativeLayout>(Resource.Id.relativeNotes);
            relativeImageGallery = view.FindViewById<RelativeLayout>(Resource.Id.relativeImageGallery);
            relativePinned = view.FindViewById<RelativeLayout>(Resource.Id.pinned);

            //Event Name Detail Fature
            linearEventDetail = view.FindViewById<LinearLayout>(Resource.Id.linearEventDetail);
            linearEventName = view.FindViewById<LinearLayout>(Resource.Id.linearEventName);

            //event check in
            checkInContainer = view.FindViewById<LinearLayout>(Resource.Id.checkInContainer);

            // mLinCount and mLblCount are static, so these assignments move the shared dialogue
            // badge to this newest menu view.
            mLinCount = view.FindViewById<LinearLayout>(Resource.Id.mLinCount);
            mLblCount = view.FindViewById<TextView>(Resource.Id.mLblCount);
            mRelativeCheckIn = view.FindViewById<RelativeLayout>(Resource.Id.RelativeCheckIn);
            mLinCheckedIn = view.FindViewById<LinearLayout>(Resource.Id.linCheckedIn);
            mTxtCheckedInIcon = view.FindViewById<TextView>(Resource.Id.mTxtCheckedInIcon);
            mTxtLabelCheckedIn = view.FindViewById<TextView>(Resource.Id.mTxtLabelCheckedIn);

            //Side menu text view
            txtIconTicket = view.FindViewById<TextView>(Resource.Id.txtIconTicket);
            txtIconProgram = view.FindViewById<TextView>(Resource.Id.txtIconProgram);
            txtIconInformation = view.FindViewById<TextView>(Resource.Id.txtIconInformation);
            txtIconParticipant = view.FindViewById<TextView>(Resource.Id.txtIconParticipant);
            txtIconPolls = view.FindViewById<TextView>(Resource.Id.txtIconPolls);
            txtIconSocial = view.FindViewById<TextView>(Resource.Id.txtIconSocial);
            txtIconSetting = view.FindViewById<TextView>(Resource.Id.txtIconSetting);
            txtIconNotes = view.FindViewById<TextView>(Resource.Id.txtIconNotes);
            txtIconImageGallery = view.FindViewById<TextView>(Resource.Id.txtIconImageGallery);
            mTxtIconCheckIn = view.FindViewById<TextView>(Resource.Id.mTxtIconCheckIn);

            //Side menu label
            lblParticipants = view.FindViewById<TextView>(Resource.Id.lblParticipants);
            lblPolls = view.FindViewById<TextView>(Resource.Id.lblPolls);
            lblSocial = view.FindViewById<TextView>(Resource.Id.lblSocial);
            txtSettings = view.FindViewById<TextView>(Resource.Id.txtSettings);
            txtNotes = view.FindViewById<TextView>(Resource.Id.lblNotes);
            txtImageGallery = view.FindViewById<TextView>(Resource.Id.lblImageGallery);
            mTxtCheckIn = view.FindViewById<TextView>(Resource.Id.mTxtCheckIn);

            lblInformation = view.FindViewById<TextView>(Resource.Id.lblInformation);
            lblTicket = view.FindViewById<TextView>(Resource.Id.lblTicket);
            lblProgram = view.FindViewById<TextView>(Resource.Id.lblProgram);

            //Additional Infomation
            lbleventDate = view.FindViewById<TextView>(Resource.Id.lbleventDate);
            lblEventname = view.FindViewById<TextView>(Resource.Id.lblEventname);
            lbleventLocation = view.FindViewById<TextView>(Resource.Id.lbleventLocation);
            ImgEventIconUrl = view.FindViewById<ImageView>(Resource.Id.ImgEventIconUrl);
            mTxtCalenderIcon = view.FindViewById<TextView>(Resource.Id.txtIconCalendar);
            checkInButton = view.FindViewById<Button>(Resource.Id.checkinButton);

            relativeMyInformation = view.FindViewById<RelativeLayout>(Resource.Id.relativeProfile);
            txtIconMyInformation = view.FindViewById<TextView>(Resource.Id.txticonProfile);
            lblMyInformation = view.FindViewById<TextView>(Resource.Id.lblProfile);

            relativeActivityFeed = view.FindViewById<RelativeLayout>(Resource.Id.relativeActivityFeed);
            txtIconActivityFeed = view.FindViewById<TextView>(Resource.Id.txtIconActivityFeed);
            lblActivityFeed = view.FindViewById<TextView>(Resource.Id.lblActivityFeed);

            txticonVideo=view.FindViewById<TextView>(Resource.Id.txticonVideo);           
            lblVideo = view.FindViewById<TextView>(Resource.Id.lblVideo);

            //Search Fields
            relativeSearchView = view.FindViewById<RelativeLayout>(Resource.Id.relativeSearchView);
            searchEditText = view.FindViewById<EditText>(Resource.Id.searchEditText);
            imageSearchIcon = view.FindViewById<TextView>(Resource.Id.imageSearchIcon);
            relativeVideoLayout = view.FindViewById<RelativeLayout>(Resource.Id.relativeVideoLayout);
        }

        /// <summary>
        /// Used to Pro0vide round shape for ithe dialoguecounter.
        /// </summary>
        private void ProvideOvalShapeToDialogueCounter()
        {
            // Uses the same colour choice as the web access badge, applied to the dialogue
            // counter. mLblCount and mLinCount must already be bound by InitializeMenuItems.
            GradientDrawable shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            shape.SetCornerRadius(100);
            // Exact string equality decides the first two branches, so the same colour written in
            // a different case falls through to the darkness test.
            if (Utils.menuBackgroundColor.Equals(Utils.topNavForegroundColor))
            {
                mLblCount.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                shape.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                shape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
            }
            else if (Utils.menuBackgroundColor.Equals(Utils.topNavBackgroundColor))
            {
                mLblCount.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                shape.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
                shape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
            }
            else
            {
                if (Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    mLblCount.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    shape.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                    shape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                }
                else
                {
                    mLblCount.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    shape.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
                    shape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                }
            }
            
            mLinCount.SetBackgroundDrawable(shape);
        }

        /// <summary>
        /// Sets the glyph code points for the menu icons. Their Font Awesome typeface comes from
        /// SetMenuItemsTypeFace, except the video icon, whose typeface is set here per stream type.
        /// </summary>
        private void SetMenuFontAwesomeIcons()
        {
            //Side menu Icons
            txtIconTicket.Text = "\uf145";
            txtIconProgram.Text = "\uf017";
            txtIconInformation.Text = "\uf05a";
            txtIconParticipant.Text = "\uf0c0";
            txtIconPolls.Text = "\uf086";
            txtIconSocial.Text = "\uf099";
            txtIconSetting.Text = "\uf013";
            txtIconNotes.Text = "\uf044";
            txtIconImageGallery.Text = "\uf03e";

            mTxtIconCheckIn.Text = "\uf029";
            mTxtCheckedInIcon.Text = "\uf058";
            mTxtCalenderIcon.Text = "\uf073";

            txtIconMyInformation.Text = "\uf2bd";
            txtIconActivityFeed.Text = "\uf022";
            // Known stream types (YouTube, HLS, Vimeo, Vonage) get a Font Awesome glyph and the
            // live stream label. Any other enabled type uses the Font Awesome Five typeface and
            // the virtual meeting label. With streaming off, the icon and label keep their layout
            // values.
            if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming && listItems.LiveStreamingDto.LiveStreamType != null && listItems.LiveStreamingDto.LiveStreamType.ToLower().Equals("youtube"))
            {
                txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                txticonVideo.Text = "\uf167";
                lblVideo.Text = _activity.Resources.GetString(Resource.String.label_live_stream);
            }
            else if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming && listItems.LiveStreamingDto.LiveStreamType != null && listItems.LiveStreamingDto.LiveStreamType.ToLower().Equals("hls"))
            {
                txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                txticonVideo.Text = "\uf03d";
                lblVideo.Text = _activity.Resources.GetString(Resource.String.label_live_stream);
            }
            else if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming && listItems.LiveStreamingDto.LiveStreamType != null && listItems.LiveStreamingDto.LiveStreamType.ToLower().Equals("vimeo"))
            {
                txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                txticonVideo.Text = "\uf27d";
                lblVideo.Text = _activity.Resources.GetString(Resource.String.label_live_stream);
            }
            else if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming && listItems.LiveStreamingDto.LiveStreamType != null && listItems.LiveStreamingDto.LiveStreamType.ToLower().Equals("vonage"))
            {
                txticonVideo.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
                txticonVideo.Text = "\uf03d";
                lblVideo.Text = _activity.Resources.GetString(Resource.String.label_live_stream);
            }
            else if (listItems.LiveStreamingDto != null && listItems.LiveStreamingDto.EnableLiveStreaming && listItems.LiveStreamingDto.LiveStreamType != null)
            {
                txticonVideo.SetTypeface(FontFactory.GetFontAwesomeFive(_activity), TypefaceStyle.Normal);
                txticonVideo.Text = "\uf500";
                lblVideo.Text = _activity.Resources.GetString(Resource.String.app_virtual_meeting);

            }
        }

        /// <summary>
        /// Used to Side menu items Colors
        /// </summary>
        private void SetMenuItemsColors()
        {
            //Side Menu Label
            lblTicket.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            // Every menu label and icon takes the menu foreground colour, so they stay readable on
            // the menu background set in OnCreateHelper.
            lblParticipants.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            lblPolls.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            lblSocial.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            lblInformation.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            lblProgram.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));

            //Additional Info
            lbleventDate.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            lblEventname.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            lbleventLocation.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));

            txtSettings.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtNotes.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtImageGallery.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            mTxtCheckIn.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            mTxtCheckedInIcon.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            mTxtLabelCheckedIn.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));

            //Side Menu Icon
            txtIconTicket.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconProgram.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconInformation.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconParticipant.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconPolls.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconSocial.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconSetting.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconNotes.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconImageGallery.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            mTxtIconCheckIn.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));

            // The calendar glyph is the exception: it sits on the oval drawn in the top-bar
            // background colour, so it uses the top-bar foreground colour.
            mTxtCalenderIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

            lblMyInformation.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconMyInformation.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));

            lblActivityFeed.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            txtIconActivityFeed.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));

            txticonVideo.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
            lblVideo.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
        }

        /// <summary>
        /// Used to sidemenu Items TypeFace.
        /// </summary>
        private void SetMenuItemsTypeFace()
        {

            // Icon views need the Font Awesome typeface, or the code points set in
            // SetMenuFontAwesomeIcons will not render as icons. Text labels use the regular app
            // font.
            txtIconTicket.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconProgram.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconInformation.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconParticipant.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconPolls.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconSocial.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconSetting.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconNotes.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            txtIconImageGallery.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            mTxtIconCheckIn.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            mTxtCheckedInIcon.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            mTxtCalenderIcon.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);

            lblTicket.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            // The event name alone uses the bold font, so it stands out above the location and
            // date.
            lblEventname.SetTypeface(FontFactory.GetFontBold(_activity), TypefaceStyle.Normal);
            lbleventLocation.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lbleventDate.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblPolls.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblSocial.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblProgram.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblParticipants.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            lblInformation.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            txtSettings.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            txtNotes.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            txtImageGallery.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            mTxtCheckIn.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
            mTxtLabelCheckedIn.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);


            txtIconMyInformation.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            lblMyInformation.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);

            txtIconActivityFeed.SetTypeface(FontFactory.GetFontAwesome(_activity), TypefaceStyle.Normal);
            lblActivityFeed.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
           
            lblVideo.SetTypeface(FontFactory.GetFontRegular(_activity), TypefaceStyle.Normal);
        }

        /// <summary>
        /// A checked-in button is filled with the menu foreground colour and its text uses the menu
        /// background colour. A button not yet checked in is the reverse: a menu-background fill
        /// with a foreground outline and text.
        /// </summary>
        private void SetButtonState(Button checkInButton, bool currentCheckedInStatus)
        {
            if (currentCheckedInStatus)
            {
                // The label starts with a Font Awesome glyph followed by two spaces, which is why
                // the button is given that typeface before this is called.
                checkInButton.Text = "\uF041  " + _activity.Resources.GetString(Resource.String.app_check_out);
                checkInButton.SetTextColor(Color.ParseColor(Utils.menuBackgroundColor));
                GradientDrawable gD = new GradientDrawable();
                gD.SetColor((int)Color.ParseColor(Utils.menuForegroundColor));
                // Radius and stroke are given in dp and converted to pixels. The stroke is cut to
                // an int, so 1.5 dp at density 3 gives 4.5 px, drawn as 4 px.
                gD.SetCornerRadius(Util.DipToPixels(_activity.ApplicationContext, 4));
                gD.SetStroke((int)Util.DipToPixels(_activity.ApplicationContext, 1.5f), Color.ParseColor(Utils.menuForegroundColor));
                checkInButton.Background = gD;
            }
            else
            {
                checkInButton.Text = "\uF041  " + _activity.Resources.GetString(Resource.String.app_check_in);
                checkInButton.SetTextColor(Color.ParseColor(Utils.menuForegroundColor));
                GradientDrawable gD = new GradientDrawable();
                gD.SetColor((int)Color.ParseColor(Utils.menuBackgroundColor));
                gD.SetCornerRadius(Util.DipToPixels(_activity.ApplicationContext, 4));
                gD.SetStroke((int)Util.DipToPixels(_activity.ApplicationContext, 1.5f), Color.ParseColor(Utils.menuForegroundColor));
                checkInButton.Background = gD;
            }
        }

        /// <summary>
        /// Handles a tap on a pinned folder row built in List. The row's Tag holds the folder id,
        /// and the current event id and token are read from secure storage, blocking on .Result.
        /// </summary>
        private void relativePinnedFolders_Click(object sender, EventArgs e)
        {
            RelativeLayout relativelayout = (RelativeLayout)sender;
            if (relativelayout != null)
            {
                string EventId = AndroidSecureStorage.GetInstance()
                                                     .GetString(AndroidSecureStorage.
                                                     GetFormattedAppString(AppId, StaticVariables.GlobalEventId)).Result;
                string AuthToken = AndroidSecureStorage.GetInstance()
                                                     .GetString(AndroidSecureStorage.
                                                     GetFormattedAppString(AppId, StaticVariables.AuthToken)).Result;
                // The Tag set in List is cast back to an int to load the folder. A folder no
                // longer in the database makes the tap do nothing.
                PinnedFolder item = SQLClient.getInstance().GetPinnedFolder((int)relativelayout.Tag);
                if (item != null)
                {
                    List<CustomCategories> folderItem = SQLClient.getInstance().GetFolderItemFromCustomCategories(item.Id, Convert.ToInt32(EventId));
                    if (folderItem != null)
                    {
                        // An empty item list triggers a fetch of custom categories for the event,
                        // and the list is read again afterwards.
                        if (folderItem.Count == 0)
                        {
                            APIClient.getInstance().GetCustomCategories(AuthToken, Convert.ToInt32(EventId));
                            folderItem = SQLClient.getInstance().GetFolderItemFromCustomCategories(item.Id, Convert.ToInt32(EventId));
                        }
                        // A folder with exactly one item opens that item directly in the detail
                        // slide screen. Zero or several items open the folder list screen with the
                        // folder id and name.
                        if (folderItem.Count == 1)
                        {
                            try
                            {
                                CustomCategories firstItem = folderItem[0];
                                // "ExternalUrl" items pass the item's URL to the detail screen to
                                // show. "Normal" items may first refresh the categories cache,
                                // then open the same screen in folder-normal mode.
                                if (firstItem.ContentType == "ExternalUrl")
                                {
                                    Intent intent = new Intent(_activity, typeof(InformationDetailsSlideActivity));
                                    intent.PutExtra(StaticVariables.subId, item.Id.ToString());
                                    intent.PutExtra(StaticVariables.IndexId, "1");
                                    intent.PutExtra(StaticVariables.InfoTitle, folderItem[0].Name);
                                    intent.PutExtra(StaticVariables.ActivityType, StaticVariables.FolderExternalUrl);
                                    intent.PutExtra(StaticVariables.ExternalUrl, folderItem[0].ContentUrl);
                                    intent.PutExtra(StaticVariables.FromLeftMenu, true);
                                    _activity.StartActivity(intent);
                                }
                                else if (firstItem.ContentType == "Normal")
                                {
                                    DateTime CheckCustomCategoryDatetime;

                                    int GlobleEventId = Convert.ToInt32(EventId);
                                    List<Utility> utilities = SQLClient.getInstance().GetUtility(GlobleEventId);
                                    if (utilities.Count > 0)
                                    {
                                        CheckCustomCategoryDatetime = utilities[0].customCategoryDatetime;
                                    }
                                    else
                                    {
                                        // With no utility row, the last refresh is set five years
                                        // back. The elapsed time then always exceeds
                                        // Utils.refreshTime, so the categories are fetched when
                                        // online.
                                        CheckCustomCategoryDatetime = DateTime.Now.AddYears(-5);
                                    }
                                    // Both times are compared as UTC minutes. For example, with a
                                    // refreshTime of 5 and the last fetch 12 minutes ago, the
                                    // categories are requested again before the screen opens.
                                    if ((DateTime.Now.ToUniversalTime() - CheckCustomCategoryDatetime).TotalMinutes > Utils.refreshTime)
                                    {
                                        //check for internet connectivity
                                        NetworkInfo networkInfo = ((ConnectivityManager)_activity
                                                                    .GetSystemService(Context.ConnectivityService))
                                                                    .ActiveNetworkInfo;
                                        if (networkInfo != null && networkInfo.IsConnected)
                                        {
                                            APIClient.getInstance().GetCustomCategories(AuthToken, GlobleEventId);
                                        }
                                    }
                                    Intent intent = new Intent(_activity, typeof(InformationDetailsSlideActivity));
                                    intent.PutExtra(StaticVariables.subId, item.Id.ToString());
                                    intent.PutExtra(StaticVariables.IndexId, "1");
                                    intent.PutExtra(StaticVariables.InfoTitle, folderItem[0].Name);
                                    intent.PutExtra(StaticVariables.ActivityType, StaticVariables.FolderNormal);
                                    intent.PutExtra(StaticVariables.FromLeftMenu, true);
                                    _activity.StartActivity(intent);
                                }
                                _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);

                            }
                            catch (Exception ex)
                            {
                                Toast.MakeText(_activity, ex.Message, ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            // Folders with zero or several items open the list screen.
                            // FromLeftMenu tells that screen the drawer opened it.
                            Intent intent = new Intent(_activity, typeof(InformationSpeakerActivity));
                            intent.PutExtra(StaticVariables.subId, item.Id.ToString());
                            intent.PutExtra(StaticVariables.FolderName, item.Name);
                            intent.PutExtra(StaticVariables.FromLeftMenu, true);
                            _activity.StartActivity(intent);
                            _activity.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used to open licensedetails pdffile.
        /// </summary>
        private void OpenLicencePDFfile()
        {
            // The PDF is written to storage, so both read and write permissions are needed before
            // anything happens.
            if (_activity.CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted
                && _activity.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
            {
                string filename = "licencedetails.pdf";
                // The bundled asset is copied to the app's external files directory on every tap,
                // replacing any earlier copy, because a viewer app cannot read files inside the
                // APK's assets.
                string filePath = System.IO.Path.Combine(_activity.ApplicationContext.GetExternalFilesDir(null).AbsolutePath, filename);
                using (var streamReader = new StreamReader(_activity.Assets.Open(filename)))
                {
                    using (var memstream = new MemoryStream())
                    {
                        streamReader.BaseStream.CopyTo(memstream);
                        var arrayStream = memstream.ToArray();
                        System.IO.File.WriteAllBytes(filePath, arrayStream);
                    }
                }
                // FileProvider turns the file into a content URI under the package name plus
                // ".fileprovider". That authority must match a provider declared in the manifest,
                // or GetUriForFile throws.
                Android.Net.Uri path = FileProvider.GetUriForFile(_activity, _activity.ApplicationContext.
                                                               PackageName + ".fileprovider", new File(filePath));
                var intent = new Intent(Intent.ActionView);
                // GrantReadUriPermission lets the chosen PDF viewer read the content URI. Without
                // it, the viewer is denied access to this app's file.
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(path, "application/pdf");
                try
                {
                    _activity.StartActivity(intent);
                }
                catch (ActivityNotFoundException e)
                {
                    Toast.MakeText(_activity, "No PDF Viewer installed in phone", ToastLength.Short).Show();
                }

            }
            else
            {
                // The settings route is taken only when Android asks for a rationale for both
                // permissions. Otherwise the system dialog is requested.
                if (ActivityCompat.ShouldShowRequestPermissionRationale(_activity, Manifest.Permission.ReadExternalStorage)
                    && ActivityCompat.ShouldShowRequestPermissionRationale(_activity, Manifest.Permission.WriteExternalStorage))
                {
                    SettingHelper.GotoSetting(_activity, _activity.Resources.GetString(Resource.String.app_camera_storage_permission));
                }
                else
                {
                    // The flag is raised before the request so the permission result can be tied
                    // back to the licence link.
                    isLicenceSlicked = true;
                    List<string> lstPermissionsNeeded = new List<string>();
                    if (_activity.CheckCallingOrSelfPermission(Manifest.Permission.ReadExternalStorage) != Permission.Granted
                    || _activity.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                    {
                        // Both storage permissions are requested together whenever either one is
                        // missing.
                        lstPermissionsNeeded.AddRange(new List<string>() { Manifest.Permission.WriteExternalStorage, Manifest.Permission.ReadExternalStorage });
                    }

                    if (lstPermissionsNeeded.Count > 0)
                    {
                        ActivityCompat.RequestPermissions(_activity, lstPermissionsNeeded.ToArray(), StORAGE_REQUEST);
                    }
                }
            }
        }
        #endregion

        #region Private Constants
        private const int CAMERA_REQUEST = 1;
        /// <summary>
        /// Request codes are distinct so the activity's permission callback can tell the storage
        /// request apart from the check-in and scanner camera requests.
        /// </summary>
        private const int StORAGE_REQUEST = 2;
        private const int CHECK_IN_REQUEST = 3;
        #endregion

        #region Private members
        private TextView mTxtCalenderIcon;
        /// <summary>
        /// A bottom spacer in the footer, sized to the navigation bar in OnCreateHelper.
        /// </summary>
        private View transimg;
        /// <summary>
        /// Filled from secure storage each time web access is tapped. An empty value selects the
        /// public-event scanner mode.
        /// </summary>
        private string privateEventCode;
        /// <summary>
        /// Copied from secure storage in OnCreateHelper. It is used to build every app-scoped
        /// storage key in the handlers and in the other methods.
        /// </summary>
        private int AppId;
        #endregion

        #region Private MenuItems private members
        //SideMenu Icons
        private TextView txtIconTicket;
        private TextView txtIconProgram;
        private TextView txtIconInformation;
        private TextView txtIconParticipant;
        private TextView txtIconPolls;
        private TextView txtIconSocial;
        private TextView txtIconSetting;
        private TextView lblTicket;
        private TextView lblParticipants;
        private TextView lblPolls;
        private TextView lblSocial;
        private TextView txtSettings;
        private TextView lblInformation;
        private TextView lblProgram;
        // Additional Info
        private TextView lbleventDate;
        private TextView lblEventname;
        private TextView lbleventLocation;
        private TextView lblVideo;

        /// <summary>
        /// Shows the event logo when the menu record has an http or https URL. Otherwise it is
        /// hidden in favour of the calendar glyph.
        /// </summary>
        private ImageView ImgEventIconUrl;
        //Event Name Detail Fature
        private LinearLayout linearEventDetail;
        private LinearLayout linearEventName;

        //event check in
        private LinearLayout checkInContainer;

        private RelativeLayout relativeParticipant;
        private RelativeLayout relativePolls;
        private RelativeLayout relativeSocial;
        private RelativeLayout relativeSettings;
        private RelativeLayout relativeInformation;
        private RelativeLayout relativeProgram;
        private RelativeLayout relativePinned;
        private RelativeLayout relativeTicket;
        private RelativeLayout relativeNotes;
        private RelativeLayout relativeImageGallery;

        private TextView txtIconNotes;
        private TextView txtNotes;
        private TextView txtIconImageGallery;
        private TextView txtImageGallery;
        /// <summary>
        /// Bound per menu build. Its label and colours are set by SetButtonState from the stored
        /// check-in status.
        /// </summary>
        private Button checkInButton;
        private LinearLayout mLinCheckedIn;
        private TextView mTxtCheckedInIcon;
        private TextView mTxtLabelCheckedIn;
        #endregion
    }
}
