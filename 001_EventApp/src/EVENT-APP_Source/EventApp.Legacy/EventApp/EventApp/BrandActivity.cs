/*
 * Shows a portrait screen that lists brand entries for the event whose id, code and auth token are
 * read from secure storage, under a header themed from Utils colours and images. OnCreate wires
 * the views and, when an event is stored, looks the event up locally and prefetches programs and
 * custom categories in the background behind a loading dialog. Each OnResume (unless returning
 * from a detail screen) calls RefreshIfGreaterThan15, which calls setValues. setValues either
 * shows the cached brand table or forces a network reload, depending on the age of the stored
 * brand timestamp or a push launch. AddValuesToDatabase shows cached rows at once, then calls
 * GetBrandList and rebuilds the list from the database on success. A tapped row opens a detail
 * activity chosen by its content URL or its brand type name.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using EventApp.Models;
using EventApp.RateTheApp;
using RenleDex.Forms.Models;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using Color = Android.Graphics.Color;
using Orientation = Android.Widget.Orientation;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BrandActivity : BaseActivity
    {
        #region Fields
        /// <summary>
        /// Backing list handed to the adapter. SetValuesFromDatabase clears and refills it, so
        /// OnListItemClick indexes it with the same positions the ListView shows.
        /// </summary>
        private readonly List<BrandBaseClass> tableItems = new List<BrandBaseClass>();
        
        ListView listView;
        /// <summary>
        /// Set once OnWindowFocusChanged has toggled the menu for an "AddEvent" launch, so later
        /// focus changes on the same instance don't toggle it again.
        /// </summary>
        public bool loaded;
        private RelativeLayout RelativeTopNav, rltEventNameStatus, rltSelectEvent;
        private RelativeLayout LytHeader;
        private TextView emptyList;
        private TextView txtSliderIcon, txtEventName, txtEventStatus, lblheader, txtSelectEvent, txtRightArrow, txtSelectEventIcon;
        private RelativeLayout linearBackground;
        private ImageView imgBgImage, imgLogo;
        /// <summary>
        /// Target brand id taken from the launching intent's "BrandId" extra; used only to find the
        /// row to open after a push.
        /// </summary>
        private string BrandId = "";
        /// <summary>
        /// Row index to open automatically after a push launch; -1 means none.
        /// SetValuesFromDatabase resets it to -1 before clicking, so the click happens once per
        /// match.
        /// </summary>
        private int pushPosition = -1;
        BrandListAdapter Adapter;
        SwipeRefreshLayout refresher;
        /// <summary>
        /// Keeps AddValuesToDatabase from starting the pull-to-refresh spinner again while a load
        /// is running; every completion path clears it.
        /// </summary>
        bool refreshInProgress;
        List<Programs> ProgramsList;
        List<CustomCategories> CustomCategoryList;
        private List<Brand> Brand;
        MenuEvents MenuEvents;
        private string AuthToken;
        private string GlobleEventCode;
        /// <summary>
        /// Raw stored event id string. OnCreate parses it into GlobleEventId, and null or empty
        /// becomes 0.
        /// </summary>
        private string EventIdNull;
        /// <summary>
        /// 0 means no event is selected. The event header and prefetch need a non-zero value, and
        /// the background sync in OnWindowFocusChanged needs a positive one.
        /// </summary>
        private int GlobleEventId;
        /// <summary>
        /// Static, so the count is shared by every instance of this activity. AddValuesToDatabase
        /// retries silently while it is at most 2 and shows a Retry/Cancel dialog once it is above
        /// 2.
        /// </summary>
        private static int retryCount;
        bool backstackloss;
        #endregion


        #region Default

        /// <summary>
        /// Both paths return false without calling the base implementation, so this activity adds
        /// nothing to accessibility events dispatched to it.
        /// </summary>
        public override bool DispatchPopulateAccessibilityEvent(AccessibilityEvent e)
        {
            try
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Static flag that OnListItemClick sets before opening a detail screen. The next OnResume
        /// skips the refresh check once and clears it, so coming back from a detail screen doesn't
        /// reload the list.
        /// </summary>
        public static bool isBackFromDetails;
        /// <summary>
        /// Captured once in OnCreate. OnCreate's prefetch and OnWindowFocusChanged's sync both test
        /// connectivity as it was at creation; AddValuesToDatabase queries its own fresh copy
        /// instead.
        /// </summary>
        ConnectivityManager cm;
        NetworkInfo activeConnection;
        /// <summary>
        /// async void: Android regains control at the first await (the launcher instance lookup),
        /// so the rest of the setup, the dialogs and the chat navigation finish later on the UI
        /// thread.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.BrandActivity);
            SlidingMenu.Mode = SlidingMenuSharp.MenuMode.Left;
            SlidingMenu.TouchModeAbove = SlidingMenuSharp.TouchMode.Margin;
            // .Result blocks the UI thread until the id is read. The id prefixes every
            // secure-storage key read below through GetFormattedAppString.
            int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;

            try
            {
                cm = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                activeConnection = cm.ActiveNetworkInfo;

                this.AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken")).Result;
                this.EventIdNull = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result;

                // A missing id maps to 0. A non-numeric string makes Convert.ToInt32 throw, which
                // jumps to the outer catch and skips the rest of the view setup.
                GlobleEventId = string.IsNullOrEmpty(EventIdNull) ? 0 : Convert.ToInt32(EventIdNull);
                this.GlobleEventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode")).Result;

                LytHeader = FindViewById<RelativeLayout>(Resource.Id.mainLayout);

                txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
                txtEventName = FindViewById<TextView>(Resource.Id.txtEventName);
                txtEventStatus = FindViewById<TextView>(Resource.Id.txtEventStatus);
                lblheader = FindViewById<TextView>(Resource.Id.lblheader);

                imgBgImage = FindViewById<ImageView>(Resource.Id.imgBgHeader);
                imgLogo = FindViewById<ImageView>(Resource.Id.pageImgSentBy);
                listView = FindViewById<ListView>(Resource.Id.lstConversation);

                emptyList = FindViewById<TextView>(Resource.Id.txtEmptyList);
                linearBackground = FindViewById<RelativeLayout>(Resource.Id.mainBackground);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeHeader);
                txtSelectEvent = FindViewById<TextView>(Resource.Id.txtSelectEvent);
                txtRightArrow = FindViewById<TextView>(Resource.Id.iconRightArrow);
                txtSelectEventIcon = FindViewById<TextView>(Resource.Id.txtSelectEventIcon);
                rltEventNameStatus = FindViewById<RelativeLayout>(Resource.Id.llEventDisplay);
                rltSelectEvent = FindViewById<RelativeLayout>(Resource.Id.rltSelectEvent);

                // Colour parsing has its own catch, so an unparseable Utils colour only shows a
                // toast and setup continues with default colours.
                try
                {
                    lblheader.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    txtSliderIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtSelectEvent.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtRightArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtSelectEventIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtEventName.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtEventStatus.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, "color :" + ex.Message, ToastLength.Short).Show();
                }

                // The icon text views need the FontAwesome typeface for the private-use code
                // points assigned below to render as glyphs.
                txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtRightArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtSelectEventIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtSelectEvent.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtEventName.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtEventStatus.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                

                emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                lblheader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                lblheader.Text = Utils.introductionText;

                txtRightArrow.Text = "\uF105";
                txtSliderIcon.Text = "\uF0C9";
                txtSliderIcon.ContentDescription = "Menu";
                txtSelectEventIcon.Text = "\uF0EC";

                var imgTopbackground = FindViewById<ImageView>(Resource.Id.imgTopBackground);

                // The top background strip is sized to the navigation bar size's Y value, read
                // from the application context.
                Point nav_bar_size = Util.GetNavigationBarSize(Android.App.Application.Context);
                imgTopbackground.LayoutParameters.Height = nav_bar_size.Y;
                
                    try
                    {
                        // With no brand page image, the text header and logo stay visible over an
                        // empty drawable, and the background takes the top-nav colour. With an
                        // image, Picasso loads it through the shared cache and both are hidden.
                        if (string.IsNullOrEmpty(Utils.brandPageImageUri))
                        {
                            lblheader.Visibility = ViewStates.Visible;
                            imgLogo.Visibility = ViewStates.Visible;
                            imgBgImage.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.EmptyBackground);
                            linearBackground.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                        }
                        else
                        {
                            MyApp.picassoWithCache.Load(Utils.brandPageImageUri).Placeholder(Resource.Drawable.EmptyBackground).Into(imgBgImage);
                            lblheader.Visibility = ViewStates.Gone;
                            imgLogo.Visibility = ViewStates.Gone;
                        }
                        // The logo falls back to the empty drawable when no logo URI is
                        // configured; otherwise Picasso loads it with the same placeholder.
                        if (string.IsNullOrEmpty(Utils.logoUri))
                        {
                            imgLogo.Background = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.EmptyBackground);
                        }
                        else
                        {
                            MyApp.picassoWithCache.Load(Utils.logoUri).Placeholder(Resource.Drawable.EmptyBackground).Into(imgLogo);
                        }

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }

                    // The header height scales with the screen width. For example, 1080 px wide
                    // with a ratio of 0.5 gives Convert.ToInt32(540.0) = 540 px. On tablets it is
                    // fixed at 540 px whatever the width.
                    ViewGroup.LayoutParams relativeParams = LytHeader.LayoutParameters;
                    int screenWidth = this.Resources.DisplayMetrics.WidthPixels;
                    relativeParams.Height = Convert.ToInt32((screenWidth * (Utils.BrandScreenImageAspectRatio)));

                    if (Util.IsTablet(this))
                    {
                        relativeParams.Height = 540;
                    }

                    LytHeader.LayoutParameters = relativeParams;

                    if (GlobleEventId != 0)
                    {
                        // The event's display row comes from the local menu-event table. For a
                        // launcher app with no local row, instance information is fetched for the
                        // stored event code and the table is read again.
                        MenuEvents = SQLClient.getInstance().GetItemFromMenuEventList(this.GlobleEventId);

                        if (Utils.IsLauncherApp() == true && MenuEvents == null)
                        {
                            await APIClient.getInstance().GetCurrentInstanceInformation(AuthToken, GlobleEventCode, string.Empty);
                            MenuEvents = SQLClient.getInstance().GetItemFromMenuEventList(this.GlobleEventId);
                        }

                        // An event that still can't be found shows an empty name, but the
                        // name/status area still replaces the select-event prompt.
                        txtEventName.Text = MenuEvents != null ? MenuEvents.Name : string.Empty;
                        rltEventNameStatus.Visibility = ViewStates.Visible;
                        rltSelectEvent.Visibility = ViewStates.Gone;
                        txtSelectEventIcon.Visibility = ViewStates.Visible;

                        // The loading dialog and the prefetch only run when the connection
                        // captured at creation was up.
                        if (activeConnection != null && activeConnection.IsConnected)
                        {
                            CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.loading_data),
                            maskType: CustomAndHudDialog.MaskType.Black);

                        try
                        {
                            // Started without awaiting. When no programs are cached for the event,
                            // it fetches them; on "success" it then fetches custom categories if
                            // none are cached. Every branch ends by dismissing the loading dialog.
                            _ = Task.Run(async () =>
                            {
                                ProgramsList = SQLClient.getInstance().GetProgramList(this.GlobleEventId);
                                if (ProgramsList.Count == 0)
                                {
                                    await APIClient.getInstance().GetPrograms(this.AuthToken, this.GlobleEventId, "brand").ContinueWith(t1 =>
                                    {
                                        if (t1.Result == "success")
                                        {
                                            CustomCategoryList = SQLClient.getInstance().GetCustomCategoryList(this.GlobleEventId);
                                            if (CustomCategoryList.Count == 0)
                                            {
                                                APIClient.getInstance().GetCustomCategories(this.AuthToken, this.GlobleEventId).ContinueWith(t2 =>
                                                {
                                                    if (t2.Result == "success")
                                                    {
                                                        CustomAndHudDialog.Shared.Dismiss();
                                                    }
                                                    else
                                                    {
                                                        CustomAndHudDialog.Shared.Dismiss();
                                                    }
                                                });
                                            }
                                            else
                                            {
                                                CustomAndHudDialog.Shared.Dismiss();
                                            }
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                        }

                                    });
                                }
                                else
                                {
                                    // When the sliding menu is about to be shown, the dismissal
                                    // waits 500 ms.
                                    if (Utils.showSlider)
                                    {
                                        await Task.Delay(500);
                                    }
                                    CustomAndHudDialog.Shared.Dismiss();
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // Only an exception thrown while starting the task reaches this catch;
                            // failures inside the background lambda don't come here.
                            CustomAndHudDialog.Shared.Dismiss();
                            Console.WriteLine(ex.Message);
                        }
                            CustomAndHudDialog.Shared.Dismiss();
                        }
                    }
                    else
                    {
                        // With no event stored, only the select-event prompt shows, and both its
                        // row and nothing else lead to AddEventActivity.
                        rltSelectEvent.Visibility = ViewStates.Visible;
                        txtSelectEventIcon.Visibility = ViewStates.Gone;
                        rltEventNameStatus.Visibility = ViewStates.Gone;
                    }

                    refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.rltCarScheduleRefresher);
                    refresher.SetColorSchemeColors(Resource.Color.color_1, Resource.Color.color_3, Resource.Color.color_2, Resource.Color.color_4);
                    // Pull-to-refresh and row taps are wired only after the views exist;
                    // HandleRefresh forces a network reload.
                    refresher.Refresh += HandleRefresh;
                    listView.ItemClick += OnListItemClick;

                    // The menu icon calls OnBackPressed, which this class overrides to toggle the
                    // sliding menu.
                    txtSliderIcon.Click += (sender, e) =>
                    {
                        OnBackPressed();
                    };

                    txtSelectEventIcon.Click += (sender, e) =>
                    {
                        StartActivity(typeof(AddEventActivity));
                        OverridePendingTransition(Resource.Animation.slide_in_down, Resource.Animation.slide_out_down);
                    };

                    rltSelectEvent.Click += (sender, e) =>
                    {
                        StartActivity(typeof(AddEventActivity));
                        OverridePendingTransition(Resource.Animation.slide_in_down, Resource.Animation.slide_out_down);
                    };

                    // A pending change-app click is used up here: it marks chat initialisation as
                    // approved and clears the flag before the chat start message is sent.
                    if (BaseActivityHelper.isChangeAppClicked)
                    {
                        ChatHelperDroid.isInitApproved = true;
                        BaseActivityHelper.isChangeAppClicked = false;
                    }
                    ChatHelperDroid.isAppStarted = true;
                    Xamarin.Forms.MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // Cleared so the first OnResume after creation performs the refresh check.
                isBackFromDetails = false;

                // Launcher apps with a pending close notice from the splash screen show a
                // non-cancelable dialog built from two resource strings around that notice.
                if (Utils.IsLauncherApp() == true && !string.IsNullOrEmpty(SplashActivity.ShowAppDialog))
                {
                    ShowOkDialog(this.Resources.GetString(Resource.String.App_will_close_soon) + SplashActivity.ShowAppDialog + this.Resources.GetString(Resource.String.App_will_close_soon_bottom_text));
                }
                
                // The app-rating check runs only when stored application info exists and enables
                // the rating feature.
                if(SQLClient.getInstance().GetApplicationInfo() != null && SQLClient.getInstance().GetApplicationInfo().EnableAppRatingFeature == true)
                {
                    AndroidPlaystoreAudit.Instance.Run(this);
                }

                // A chat push opened the app: the chat start message is sent, and after 1 s the
                // flag is cleared and the chat page is opened, titled from resources.
                if (MyDialog.ChatPushClicked)
                {
                    Xamarin.Forms.MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                    await Task.Delay(1000);
                    MyDialog.ChatPushClicked = false;
                    Util.NavigateAndroid<RenleDex.Forms.Pages.ChatMainPage>(this, new RenleDex.Forms.PageModels.ChatMainPageModel
                    {
                        Title = this.Resources.GetString(Resource.String.Account_Section_Tilte),
                        OverrideBackButton = false,
                        OverrideRightButton = -1
                    });
                }

                // Deep-link state is used up once: the static fields are emptied and the stored
                // "FirebaseDeepLink" value is overwritten without awaiting the write.
                if(Utils.FromFireBaseDeepLink == true)
                {
                    Utils.FromFireBaseDeepLink = false;
                    Utils.FireBaseDeepLinkAppEncodedName = string.Empty;
                    Utils.FireBaseDeepLinkEventID = string.Empty;
                    Utils.FireBaseDeepLinkEventAccessCode = string.Empty;
                    Utils.FireBaseDeepLinkUserHash = string.Empty;
                    _ = AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "FirebaseDeepLink"), string.Empty);
                }
        }

        /// <summary>
        /// Runs the refresh check unless returning from a detail screen, then shows one-shot
        /// notices. Each notice flag is cleared after use, so a notice appears once per time it is
        /// set.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                if (!isBackFromDetails)
                {
                    RefreshIfGreaterThan15();
                }
                isBackFromDetails = false;

                // The welcome-points toast needs both gamification enabled for the current event
                // and the static ShowWelcomePoints flag.
                if(GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId) && GamificationClass.ShowWelcomePoints)
                {
                    CustomToastMessageRewards.DisplayRewardsToast(this, "\uf091", this.Resources.GetString(Resource.String.welcome_points_msg));
                    GamificationClass.ShowWelcomePoints = false;
                }

                // The hosting announcement joins two resource strings around the event name, or
                // around nothing when MenuEvents wasn't found.
                if(EventDetailsActivity.speakJoinEvent == true)
                {
                    Util.AnnounceTheEvent(this,this.Resources.GetString(Resource.String.your_hosting) + (MenuEvents != null ? MenuEvents.Name : string.Empty) + this.Resources.GetString(Resource.String.your_hosting_bottom_text));
                    EventDetailsActivity.speakJoinEvent = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Chooses between showing the cache and forcing a reload. For example, with
        /// menuRefreshTime 15 and a stored brand time 20 minutes before now, 20 &gt; 15 gives
        /// setValues(2); at 5 minutes it gives setValues(1). An empty utility table counts as five
        /// years old, so it always reloads.
        /// </summary>
        private void RefreshIfGreaterThan15()
        {
            try
            {
                // Reads the "ComeFrom" extra, a different key from the "CameFrom" extra read in
                // OnWindowFocusChanged. A push launch applies the theme and always forces a
                // reload.
                string Isfrom = Intent.GetStringExtra("ComeFrom");
                Console.WriteLine("come from :- " + Isfrom);
                if (Isfrom == "Push")
                {
                    Utils.SetTheme(false);
                }

                DateTime SqlLastTime;
                List<Utility> ut = SQLClient.getInstance().GetUtility();
                if (ut.Count > 0)
                {
                    SqlLastTime = Convert.ToDateTime(ut[0].BrandDatetime);
                }
                else
                {
                    SqlLastTime = DateTime.Now.AddYears(-5);
                }
                Console.Error.WriteLine("DateTime.Now : " + DateTime.Now.ToUniversalTime().ToString());
                Console.Error.WriteLine("SqlLastTime : " + SqlLastTime.ToString());

                // Compares UTC now with the stored brand time as Convert.ToDateTime parsed it; an
                // unparseable value throws into the silent catch and nothing loads.
                if ((DateTime.Now.ToUniversalTime() - SqlLastTime).TotalMinutes > Utils.menuRefreshTime || Isfrom == "Push")
                {
                    setValues(2);
                }
                else
                {
                    setValues(1);
                }

                // SetValuesFromDatabase returns at its first await, so this check sees
                // pushPosition as an earlier finished load left it, not the load just started.
                if (Isfrom == "Push" && pushPosition > -1)
                {
                    Intent.RemoveExtra("ComeFrom");
                    listView.PerformItemClick(listView.Adapter.GetView(pushPosition, null, null), pushPosition, pushPosition);
                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// An "AddEvent" launch toggles the menu the first time focus changes. Otherwise a pending
        /// showSlider flag opens the menu, clears the flag and starts a background sync for the
        /// event.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            try
            {
                base.OnWindowFocusChanged(hasFocus);

                string Isfrom = Intent.GetStringExtra("CameFrom");
                if (Isfrom == "AddEvent" && !loaded)
                {
                    Toggle();
                    loaded = true;
                }
                else if (Utils.showSlider)
                {
                    SlidingMenu.ShowMenu();
                    Utils.showSlider = false;

                    Task.Run(async () =>
                   {
                       // The sync needs the creation-time connection and a positive event id.
                       if (activeConnection != null && activeConnection.IsConnected && GlobleEventId > 0)
                       {
                           // With state sync enabled, the stored user state's LastModified is
                           // blanked and saved before the server state is fetched at the end of
                           // this block.
                           if(Utils.SyncStateWithStateManagement == true)
                           {
                               var userstate = await SQLClient.getInstance().getUserStateStore(GlobleEventId);
                               if(userstate != null)
                               {
                                   userstate.LastModified = string.Empty;
                                   SQLClient.getInstance().SetUserStateStore(userstate);
                               }
                           }
                           // A null ProgramsList makes null != 0 evaluate true, so programs are
                           // refetched both when the list is null and when it is non-empty.
                           if (ProgramsList?.Count != 0)
                               await APIClient.getInstance().GetPrograms(this.AuthToken, GlobleEventId, string.Empty);

                           await APIClient.getInstance().GetNotifications(this.AuthToken, GlobleEventId);

                           // A new state manager over the local user-state database and the
                           // user-state base URL is built for each sync, then it pulls the event's
                           // state entity from the server.
                           IUserStateManagement stateManager = new StateManager(new StateManagerParams(
                               new UserStateLocalDB(),
                               APIClient.UserStateBaseUrl,
                               "YOUR_STATE_API_KEY"));

                           await stateManager.GetStateEntityFromServer(AuthToken, GlobleEventId);
                       }
                   });
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "OnWindowFocusChanged" + ex.Message, ToastLength.Short).Show();
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// state 1 shows the cached brand table, or loads from the network when the table is empty;
        /// state 2 always loads from the network. Any other value only re-reads the table.
        /// </summary>
        public void setValues(int state)
        {
            try
            {
                Brand = SQLClient.getInstance().GetBrandList();
                if (state == 1)
                {
                    if (Brand.Count > 0)
                    {
                        SetValuesFromDatabase();
                    }
                    else
                    {
                        AddValuesToDatabase();
                    }
                }
                else if (state == 2)
                {
                    AddValuesToDatabase();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "setValues" + ex.Message, ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// async void. The brand table is read off the UI thread; when called on the UI thread, the
        /// rest resumes there to rebuild tableItems, replace the adapter and toggle the empty-list
        /// view.
        /// </summary>
        public async void SetValuesFromDatabase()
        {
            try
            {
                await Task.Run(() =>
                {
                    Brand = SQLClient.getInstance().GetBrandList();
                });
                
                List<BrandBaseClass> BrandList = new List<BrandBaseClass>();
                for (int i = 0; i < Brand.Count; i++)
                {
                    BrandList.Add(new BrandBaseClass { BrandId = Brand[i].brandId, BrandTitle = Brand[i].Title, BrandTypeName = Brand[i].BrandTypeName, ContentUrl = Brand[i].ContentUrl });
                }
                tableItems.Clear();
                tableItems.AddRange(BrandList);

                string Isfrom = Intent.GetStringExtra("ComeFrom");
                BrandId = Intent.GetStringExtra("BrandId");
                
                // A blank id or "0" means no target row. int.Parse throws on a non-numeric id,
                // which ends in the catch toast, and FindIndex gives -1 when no row matches, so
                // nothing is clicked.
                if (Isfrom == "Push" && !string.IsNullOrWhiteSpace(BrandId) && BrandId != "0")
                {
                    pushPosition = tableItems.FindIndex(x => x.BrandId == int.Parse(BrandId));
                }

                Adapter = new BrandListAdapter(this, tableItems);
                listView.Adapter = Adapter;

                if (Adapter.IsEmpty)
                {
                    listView.Visibility = ViewStates.Gone;
                    emptyList.Visibility = ViewStates.Visible;
                }
                else
                {
                    listView.Visibility = ViewStates.Visible;
                    emptyList.Visibility = ViewStates.Gone;
                }

                // The index is copied and reset, and the extra removed, before the synthetic
                // click, so a later reload doesn't open the same row again.
                if (pushPosition > -1)
                {
                    int position = pushPosition;
                    pushPosition = -1;
                    Intent.RemoveExtra("ComeFrom");
                    listView.PerformItemClick(listView.Adapter.GetView(position, null, null), position, position);
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "set value from database" + ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Back never leaves the activity through this override; it only opens or closes the
        /// sliding menu.
        /// </summary>
        public override void OnBackPressed()
        {
            Toggle();
        }

        /// <summary>
        /// Shows the cached rows first, then starts the spinner unless a load is already running,
        /// and fetches the brand list if a fresh connectivity check shows a connection.
        /// </summary>
        public void AddValuesToDatabase()
        {
            SetValuesFromDatabase();
            if (!refreshInProgress)
            {
                refreshInProgress = true;
                refresher.Refreshing = true;
            }

            try
            {
                ConnectivityManager cm = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                NetworkInfo activeConnection = cm.ActiveNetworkInfo;
                if (activeConnection != null && activeConnection.IsConnected)
                {
                    _ = Task.Run(async () =>
                    {
                        // The continuation switches to the UI thread because it touches the list
                        // and the spinner. On "success" the list is rebuilt from the freshly saved
                        // table.
                        await APIClient.getInstance().GetBrandList(this.AuthToken).ContinueWith(t2 =>
                        {
                            RunOnUiThread(() =>
                            {
                                try
                                {
                                    if (t2.Result == "success")
                                    {
                                        SetValuesFromDatabase();
                                    }
                                    else if (t2.Result == "failed" || t2.Result == "retry")
                                    {
                                        // Retry count: the first three "failed" or "retry" results
                                        // (count 0, 1, 2) each call HandleService(true) again and
                                        // increment. The fourth, with count 3, shows the
                                        // Retry/Cancel dialog.
                                        if (retryCount > 2)
                                        {
                                            // The dialog's callback is HandleService: true reloads
                                            // from the network, false shows the cached rows again.
                                            DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService, false);
                                        }
                                        else
                                        {
                                            HandleService(true);
                                            retryCount++;
                                        }
                                    }
                                    else
                                    {
                                        // Any result other than success, failed or retry skips the
                                        // counter and goes straight to the dialog.
                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService, false);
                                    }
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                }
                                catch (System.Exception ex)
                                {
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                    SetValuesFromDatabase();
                                    Console.WriteLine(ex.Message);
                                }
                            });
                        });
                    });
                }
                else
                {
                    // Offline: a toast, the spinner stops, and the cached rows are shown again.
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.no_internet_connection_available), ToastLength.Short).Show();
                    refreshInProgress = false;
                    refresher.Refreshing = false;
                    SetValuesFromDatabase();
                }
            }
            catch (System.Exception ex)
            {
                refreshInProgress = false;
                refresher.Refreshing = false;
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Pull-to-refresh always forces a network reload, whatever the brand timestamp's age.
        /// </summary>
        private void HandleRefresh(object sender, EventArgs e)
        {
            setValues(2);
        }
        /// <summary>
        /// A non-empty content URL takes precedence over the type and opens the web view. Otherwise
        /// the type name picks the screen; TextAction and TextMultipleAnswersOption open the same
        /// text screen. An unmatched type starts nothing but still gets the transition.
        /// </summary>
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {

                var clickedList = tableItems[e.Position];

                if (!string.IsNullOrEmpty(clickedList.ContentUrl))
                {
                    var webViewActivity = new Intent(this, typeof(WebviewActivity));
                    webViewActivity.PutExtra("BrandId", clickedList.BrandId.ToString());
                    webViewActivity.PutExtra("textUrl", clickedList.ContentUrl);
                    webViewActivity.PutExtra("textTitle", clickedList.BrandTitle.ToString());
                    // Set before each start so the OnResume after returning skips the reload.
                    BrandActivity.isBackFromDetails = true;
                    StartActivity(webViewActivity);
                }
                else if (clickedList.BrandTypeName == "TextAction")
                {
                    var intent = new Intent(this, typeof(BrandTextActionActivity));
                    // Detail screens receive the brand id under the "NotificationId" key, along
                    // with an icon glyph for their dialog.
                    intent.PutExtra("NotificationId", clickedList.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uF086");
                    BrandActivity.isBackFromDetails = true;
                    StartActivity(intent);
                }
                else if (clickedList.BrandTypeName == "TextMultipleAnswersOption")
                {
                    var intent = new Intent(this, typeof(BrandTextActionActivity));
                    intent.PutExtra("NotificationId", clickedList.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uF086");
                    BrandActivity.isBackFromDetails = true;
                    StartActivity(intent);
                }
                else if (clickedList.BrandTypeName == "ChoiceAction")
                {
                    var intent = new Intent(this, typeof(BrandChoiceActionActivity));
                    intent.PutExtra("NotificationId", clickedList.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uF080");
                    BrandActivity.isBackFromDetails = true;
                    StartActivity(intent);
                }
                else if (clickedList.BrandTypeName == "MultipleChoiceAction")
                {
                    var intent = new Intent(this, typeof(BrandMultipleChoiceActionActivity));
                    intent.PutExtra("NotificationId", clickedList.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uF080");
                    BrandActivity.isBackFromDetails = true;
                    StartActivity(intent);
                }
                else if (clickedList.BrandTypeName == "NoAction")
                {
                    var intent = new Intent(this, typeof(BrandNoActionActivity));
                    intent.PutExtra("NotificationId", clickedList.BrandId.ToString());
                    intent.PutExtra("DialogTextIcon", "\uF05A");
                    BrandActivity.isBackFromDetails = true;
                    StartActivity(intent);
                }
                OverridePendingTransition(Resource.Animation.slide_in_down, Resource.Animation.slide_out_down);
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "brand list click : " + ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Used as the retry dialog callback and for silent retries: true goes to
        /// AddValuesToDatabase (network), false to SetValuesFromDatabase (cache only).
        /// </summary>
        public void HandleService(bool isClick)
        {
            if (isClick)
            {
                AddValuesToDatabase();
            }
            else
            {
                SetValuesFromDatabase();
            }

        }

        /// <summary>
        /// Builds a non-cancelable alert on CrossCurrentActivity's current activity rather than on
        /// this instance. Its OK button hides and cancels the alert and dismisses the loading
        /// dialog on the UI thread.
        /// </summary>
        private async void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;
            adDialog = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity).Create();
            adDialog.SetTitle(this.Resources.GetString(Resource.String.Alert));
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);

            adDialog.SetButton(this.Resources.GetString(Resource.String.OK), (s, args) =>
            {
                RunOnUiThread(() =>
                {
                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHudDialog.Shared.Dismiss();
                });
            });

            adDialog.Show();
        }

        #endregion
    }


}
