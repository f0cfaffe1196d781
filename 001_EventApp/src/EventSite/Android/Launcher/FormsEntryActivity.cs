/*
 * Hosts the Xamarin.Forms app in an Android activity wrapped in a sliding side menu. In launcher
 * mode, OnCreate first switches to the app id passed in the intent, repointing the database file
 * and recreating the SQL clients before base.OnCreate. It then builds the menu, status bar and
 * MessagingCenter subscriptions, initializes Forms and image loading, and loads the page type
 * named in the intent. OnKeyUp routes the back key through popups, pages that override back,
 * accessibility redirects and a double-press exit. Permission and activity results feed the
 * check-in scanner and the image-pick task, and AttachBaseContext caps the font scale.
 */
namespace EventApp
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Reflection;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.OS;
    using Android.Provider;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Views.Accessibility;
    using Android.Widget;
    using EventApp.Core.HelperClasses;
    using EventApp.HelperClasses;
    using FFImageLoading;
    using FFImageLoading.Config;
    using FFImageLoading.Forms.Droid;
    using RenleDex.ChatLib;
    using RenleDex.Forms;
    using RenleDex.Forms.Interfaces;
    using RenleDex.Forms.Models;
    using RenleDex.Forms.PageModels;
    using RenleDex.Forms.Pages;
    using RenleDex.LauncherLib;
    using Plugin.CurrentActivity;
    using Plugin.Permissions;
    using Rg.Plugins.Popup;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using SlidingMenuSharp;
    using SlidingMenuSharp.App;
    using Xamarin.Android.Net;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using Xamarin.Forms.Platform.Android;
    using Application = Xamarin.Forms.Application;
    using File = Java.IO.File;
    using View = Android.Views.View;

    /// <summary>
    /// Declaring ScreenSize in ConfigurationChanges makes the activity handle that change itself
    /// instead of being destroyed and recreated.
    /// </summary>
    [Activity(Label = "",
               ScreenOrientation = ScreenOrientation.Portrait,
               ConfigurationChanges = ConfigChanges.ScreenSize,
               Theme = "@android:style/Theme.Holo.Light",
               Exported = true
        )]
    public class FormsEntryActivity : FormsApplicationActivity, SlidingMenuSharp.App.ISlidingActivity, ILeftMenuManager
    {
        /// <summary>
        /// Static field for keyboard height value.
        /// </summary>
        public static int KeyboardHeight = 0;

        /// <summary>
        /// Request code matched in OnRequestPermissionsResult; a full grant opens the check-in
        /// scanner page.
        /// </summary>
        private const int CHECK_IN_REQUEST = 3;
        /// <summary>
        /// Static flag for the double-press exit. The first back press sets it and a handler clears
        /// it 500 ms later; a second press within that window exits.
        /// </summary>
        private static bool IsBackButtonPressedOnce = false;
        /// <summary>
        /// Request code for image picking; OnActivityResult completes PickImageTaskCompletionSource
        /// when a result arrives with this code.
        /// </summary>
        public static readonly int PickImageId = 1000;

        /// <summary>
        /// The sliding menu.
        /// </summary>
        private readonly SlidingActivityHelper _helper;

        /// <summary>
        /// The type that we want to push
        /// on top of our NavigationPage
        /// </summary>
        private Type _pageName;

        private bool menuShown;
        /// <summary>
        /// brandId and comeFrom are read from intent extras in OnCreate and forwarded to
        /// BrandActivity by the "GoNext" handler.
        /// </summary>
        private string brandId;
        private string comeFrom;
        private string appId;
        /// <summary>
        /// Read from the "IsFirebasePush" extra; when true, opening the chat page sets
        /// ChatHelperDroid.IsAPNPush.
        /// </summary>
        private bool IsFCMPush = false;

        private Context ctx;

        /// <summary>
        /// Set in OnStop and checked with IsMessaginCenterInvoked in OnStart, so that a "GoNext"
        /// already handled before backgrounding is sent again on return. OnStart clears both flags
        /// after the send.
        /// </summary>
        private bool IsAppInBackGround = false;
        private bool IsMessaginCenterInvoked = false;

        /// <summary>
        /// Static page model handed to the Forms App in OnCreate. It is replaced only when the chat
        /// page is requested and otherwise keeps whatever value it last held.
        /// </summary>
        public static object BindingContext { get; set; }

        /// <summary>
        /// Completed by OnActivityResult with the picked image stream, or with null when the pick
        /// is cancelled or returns no data.
        /// </summary>
        public TaskCompletionSource<Stream> PickImageTaskCompletionSource { get; set; }

        public FormsEntryActivity()
        {
            // The helper must exist before any lifecycle call, because OnCreate, OnPostCreate,
            // OnSaveInstanceState and the content-view overrides all forward to it.
            _helper = new SlidingActivityHelper(this);
        }

        /// <summary>
        /// The permissions plugin sees every result first. For CHECK_IN_REQUEST, a single Denied
        /// entry shows a toast; otherwise, including an empty grant array, the scanner page opens.
        /// Any other code goes to the base implementation.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == CHECK_IN_REQUEST)
            {
                bool isPermissionGranted = true;

                foreach (var value in grantResults)
                {
                    if (value == Permission.Denied)
                    {
                        isPermissionGranted = false;
                    }
                }

                if (isPermissionGranted)
                {
                    var loadingIndicatorLabel = Resources.GetString(Resource.String.loadingIndicatorLabel);
                    // The page model carries the localized loading label as its title.
                    Util.NavigateAndroid<CheckInScannerPage>(this, new BasePageModel() { Title = loadingIndicatorLabel, OverrideBackButton = false, OverrideRightButton = -1 });
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.PermissionRequiredMessage), ToastLength.Short).Show();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// Measures the gap between the root view's bottom and the visible display frame. For
        /// example, a root height of 1920 and a visible bottom of 1200 give 720, which covers an
        /// open keyboard plus any navigation bar. Below Lollipop it always returns 0.
        /// </summary>
        private int getSoftbuttonsbarHeight(IWindowManager windowManager)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Rect r = new Rect();
                View v = ((ViewGroup)FindViewById(Android.Resource.Id.Content)).GetChildAt(0);
                v.GetWindowVisibleDisplayFrame(r);
                return v.RootView.Height - r.Bottom;
            }

            return 0;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Both flags are needed: only an activity that went through OnStop after a "GoNext"
            // was handled replays it.
            if (IsAppInBackGround && IsMessaginCenterInvoked)
            {
                MessagingCenter.Send(new ChatStartMessage(), "GoNext");
                IsAppInBackGround = false;
                IsMessaginCenterInvoked = false;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Sent on every resume so subscribers can reset keyboard-dependent layout.
            MessagingCenter.Send(new ChatStartMessage(), "KeyboardReset");
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // This block runs before base.OnCreate so that the database file and theme are
            // switched before the Forms app is loaded below.
            if (Utils.IsLauncherApp())
            {
                appId = Intent.GetStringExtra("ApplicationId");
                if (!string.IsNullOrEmpty(appId))
                {
                    // Only runs when the passed id differs from the stored current id. A
                    // non-numeric id makes Int32.Parse throw.
                    if (!appId.Equals(LauncherPreferences.getInstance().GetCurrentAppId().ToString()))
                    {
                        LauncherApp.getInstance().SwitchAppOnPushReceive(appId);

                        LauncherPreferences.getInstance().SetCurrentAppId(Int32.Parse(appId));
                        // The file name embeds the DB version and the new app id, e.g. version 3
                        // and app 42 give "EventApp_3_42.sqlite"; the id must be stored before
                        // this line.
                        DBFactory.db_file = string.Format("EventApp_{0}_{1}.sqlite", DBFactory.DBVersion, LauncherPreferences.getInstance().GetCurrentAppId());

                        // Disposes the existing client before getInstance is called again, so
                        // APIClient receives the client obtained after the file name changed.
                        if (SQLClient.getInstance() != null)
                        {
                            SQLClient.DisposeSQLClient(false);
                        }

                        APIClient.getInstance()._sqlClient = SQLClient.getInstance();

                        if (EventApp.Core.HelperClasses.ChatSQLClient.getInstance() != null)
                        {
                            EventApp.Core.HelperClasses.ChatSQLClient.DisposeSQLClient(false);
                        }

                        // Calls getInstance again after the dispose; the returned value is not
                        // kept here.
                        EventApp.Core.HelperClasses.ChatSQLClient.getInstance();

                        // Reapplies the theme for the newly selected app.
                        Utils.SetTheme(true);
                    }
                }
            }

            base.OnCreate(savedInstanceState);

            // Helper setup follows base.OnCreate, and the behind view is set after it.
            _helper.OnCreate(savedInstanceState);

            SetBehindContentView(Resource.Layout.menu);

            // Resize mode lets the window shrink for the keyboard, which getSoftbuttonsbarHeight
            // then measures.
            this.Window.SetSoftInputMode(SoftInput.AdjustResize);

            SetTabletFontScaling();

            IsAppInBackGround = false;
            IsMessaginCenterInvoked = false;

            #region FFImageLoading

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                this.Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
                // Uses reflection to zero the private _statusBarHeight field of
                // FormsAppCompatActivity, but only when the field exists and this instance is of
                // its declaring type; otherwise nothing is changed.
                var statusBarHeight = typeof(FormsAppCompatActivity).GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                if (statusBarHeight != null && statusBarHeight.DeclaringType.IsInstanceOfType(this))
                {
                    statusBarHeight.SetValue(this, 0);
                }

                // Fixed status bar colour with RGB 18, 52, 86.
                Window.SetStatusBarColor(new Android.Graphics.Color(18, 52, 86));
            }

            #endregion FFImageLoading

            KeyboardHeight = 0;
            MessagingCenter.Subscribe<ChatStartMessage>(this, "KeyboardHeight", (message) =>
            {
                KeyboardHeight = getSoftbuttonsbarHeight(this.WindowManager);
            });

            // Opens BrandActivity and passes ComeFrom and BrandId only when they are non-blank.
            // Setting IsMessaginCenterInvoked lets OnStart replay this message after the app
            // returns from the background. Failures appear as a toast instead of propagating.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "GoNext", (message) =>
            {
                try
                {
                    IsMessaginCenterInvoked = true;
                    Intent i = new Intent(this, typeof(BrandActivity));

                    if (!string.IsNullOrWhiteSpace(this.comeFrom))
                    {
                        i.PutExtra("ComeFrom", this.comeFrom);
                    }

                    if (!string.IsNullOrWhiteSpace(this.brandId))
                    {
                        i.PutExtra("BrandId", this.brandId);
                    }

                    this.StartActivity(i);
                }
                catch (Exception e)
                {
                    Toast.MakeText(this, e.Message, ToastLength.Short).Show();
                }
            });

            // Both scanner messages close this activity; a successful scan also sets a flag that
            // shows an OK dialog once the scanner closes.
            MessagingCenter.Subscribe<RenleDex.Forms.Pages.WebAccessScannerPage>(this, "CloseSettingActivity", (message) =>
            {
                this.Finish();
            });

            MessagingCenter.Subscribe<RenleDex.Forms.Pages.WebAccessScannerPage>(this, "OnWebScanSuccess", (message) =>
            {
                this.Finish();
                Util.IsShowOkDialogOnScannerClose = true;
            });

            // Configures the sliding menu for this activity.
            var BaseActivityHelper = new BaseActivityHelper(this, this.SlidingMenu);
            BaseActivityHelper.OnCreateHelper();
            
            // These extras drive startup: pageName picks the first page, and the others feed
            // "GoNext" and the chat setup.
            string pageName = Intent.GetStringExtra("pageName");
            comeFrom = Intent.GetStringExtra("ComeFrom");
            brandId = Intent.GetStringExtra("BrandId");
            IsFCMPush = Intent.GetBooleanExtra("IsFirebasePush", false);

            //// Create asumbly qualified type name, because we are not referring type itsel at design time
            _pageName = Type.GetType(string.Format("{0}, RenleDex.Forms", pageName));

            // Forms must be initialized and dependencies registered before LoadApplication.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            FormsDependencies.Register();
            CachedImageRenderer.Init();
            // Image loading is configured once here, with upscaling, bitmap optimizations and
            // callbacks on the UI thread.
            var cachingConfiguration = new Configuration
            {
                AllowUpscale = true,
                BitmapOptimizations = true,
                ExecuteCallbacksOnUIThread = true,
            };

            // Overide default channel to use Xamarin.Android.Net.AndroidClientHandler
            cachingConfiguration.HttpClient = new HttpClient(new AndroidClientHandler());

            ImageService.Instance.Initialize(cachingConfiguration);

            // The chat page gets a fresh model with a localized title, overwriting the static
            // BindingContext before it is passed to the App.
            if (_pageName == typeof(ChatMainPage))
            {
                if (IsFCMPush)
                {
                    ChatHelperDroid.IsAPNPush = true;
                }

                FormsEntryActivity.BindingContext = new ChatMainPageModel()
                {
                    Title = Resources.GetString(Resource.String.Chat),
                    OverrideBackButton = false,
                    OverrideRightButton = -1,
                };
            }

            // The App receives the resolved page type, which is null when the name does not
            // resolve, together with the current static binding context.
            LoadApplication(new RenleDex.Forms.App(_pageName, FormsEntryActivity.BindingContext));
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.UseWindowSoftInputModeAdjust(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(),
              WindowSoftInputModeAdjust.Resize);

            Util.StatusBarColor(this);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Marks the activity as backgrounded for the replay check in OnStart.
            IsAppInBackGround = true;
        }

        private void txtBackIcon_Click(object sender, EventArgs e)
        {
            // Opens the menu through Toggle.
            Toggle();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            _helper.OnPostCreate(savedInstanceState);
        }

        public override View FindViewById(int id)
        {
            // Views not found in the activity's own hierarchy are looked up through the sliding
            // menu helper.
            var view = base.FindViewById(id);
            return view ?? _helper.FindViewById(id);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            _helper.OnSaveInstanceState(outState);
        }

        public override void SetContentView(int layoutResId)
        {
            // All SetContentView overloads end in the three-argument one. An inflated view gets
            // MatchParent in both dimensions.
            this.SetContentView(this.LayoutInflater.Inflate(layoutResId, null));
        }

        public override void SetContentView(View view)
        {
            this.SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            // Registering with the helper makes the view the menu's above content, alongside the
            // base call.
            base.SetContentView(view, @params);
            _helper.RegisterAboveContentView(view, @params);
        }

        public void SetBehindContentView(View view, ViewGroup.LayoutParams layoutParams)
        {
            // The behind-content overloads work the same way, ending in the helper's
            // SetBehindContentView with MatchParent defaults.
            _helper.SetBehindContentView(view, layoutParams);
        }

        public void SetBehindContentView(View view)
        {
            this.SetBehindContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void SetBehindContentView(int layoutResId)
        {
            this.SetBehindContentView(this.LayoutInflater.Inflate(layoutResId, null));
        }

        public SlidingMenuSharp.SlidingMenu SlidingMenu
        {
            get
            {
                return _helper.SlidingMenu;
            }
        }

        public void Toggle()
        {
            // Delegates to ShowMenu, so calling it opens the menu rather than switching state.
            ShowMenu();
        }

        public void ShowContent()
        {
            _helper.ShowContent();
        }

        public void ShowMenu()
        {
            _helper.ShowMenu();
        }

        public void ShowSecondaryMenu()
        {
            _helper.ShowSecondaryMenu();
        }

        public void SetSlidingActionBarEnabled(bool enabled)
        {
            _helper.SlidingActionBarEnabled = enabled;
        }

        /// <summary>
        /// Checks run in a fixed order: scanner page, Single-post like-list popup, open popups,
        /// pages that override back, old SDKs, non-back keys, then the double-press exit. Any
        /// exception, such as a top page that is not a TemplatedBasePage, is swallowed and the key
        /// is reported as handled.
        /// </summary>
        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            try
            {
                // The top page is the last entry of the main page's navigation stack.
                int count = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                var topPage = Application.Current.MainPage.Navigation.NavigationStack[count] as TemplatedBasePage;
                if (keyCode == Keycode.Back && topPage.GetType() == typeof(WebAccessScannerPage))
                {
                    this.Finish();
                    return true;
                }
                else if (keyCode == Keycode.Back && topPage.GetType() == typeof(SinglePostPage))
                {
                    var handledPopHandler = topPage as SinglePostPage;
                    // A like list marked open, with the popup back handler returning false, only
                    // clears the flag and consumes the key.
                    if (handledPopHandler.isLikeListPopUpOpened && !Popup.SendBackPressed(OnBackPressed))
                    {
                        handledPopHandler.isLikeListPopUpOpened = false;
                        return true;
                    }
                }

                // While any popup is shown, the key goes to the base handler.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    return base.OnKeyUp(keyCode, e);
                }

                if (topPage.OverrideBackButton && keyCode == Keycode.Back)
                {
                    var parentTopPage = topPage.Parent as NavigationPage;

                    // An open keyboard only clears the helper flag; the key is consumed without
                    // navigating.
                    if (KeyboardHelper.isOpen)
                    {
                        KeyboardHelper.isOpen = false;
                        return true;
                    }

                    var am = Util.currentContext.GetSystemService(Context.AccessibilityService) as AccessibilityManager;

                    // With touch exploration on, back from ChatPage or SinglePostPage pushes the
                    // messaging list or the activity feed instead of popping. Any other page, or
                    // touch exploration off, pops.
                    if (am != null && am.IsEnabled && am.IsTouchExplorationEnabled)
                    {
                        if (topPage.GetType() == typeof(ChatPage))
                        {
                            if (IsFCMPush)
                            {
                                ChatHelperDroid.IsAPNPush = true;
                            }

                            // Before pushing, the chat is marked read through MakeCHatReadStatus.
                            var viewModel = new ChatMainPageModel()
                            {
                                Title = DependencyService.Get<ITranslationManager>().GetText("Messaging"),
                                OverrideBackButton = false,
                                OverrideRightButton = -1,
                            };

                            var page = new ChatMainPage();
                            page.BindingContext = viewModel;

                            (topPage as ChatPage).MakeCHatReadStatus();

                            parentTopPage.PushAsync(page);
                            return true;
                        }
                        else if (topPage.GetType() == typeof(SinglePostPage))
                        {
                            var viewModel = new ActivityFeedPageModel()
                            {
                                Title = DependencyService.Get<ITranslationManager>().GetText("Slider_ActivityFeed"),
                                OverrideBackButton = false,
                                OverrideRightButton = 2,
                                IsPosting = DependencyService.Get<IDeviceInfo>().ActivityFeedPostingStatus,
                            };

                            var page = new ActivityFeedPage();
                            page.BindingContext = viewModel;

                            parentTopPage.PushAsync(page);
                            return true;
                        }
                    }

                    parentTopPage.PopAsync();
                    return true;
                }

                // API level 15 and below skip the menu and exit handling.
                if ((int)Build.VERSION.SdkInt <= 15)
                {
                    return base.OnKeyUp(keyCode, e);
                }

                if (keyCode != Keycode.Back)
                {
                    return base.OnKeyUp(keyCode, e);
                }

                // A second back press within 500 ms calls OnBackPressed and then FinishAffinity,
                // which closes this task's activity stack. The first press opens the menu and arms
                // the flag.
                if (IsBackButtonPressedOnce)
                {
                    OnBackPressed();
                    FinishAffinity();
                    return true;
                }

                Toggle();
                IsBackButtonPressedOnce = true;
                new Handler().PostDelayed(() =>
                {
                    RunOnUiThread(() =>
                    {
                        IsBackButtonPressedOnce = false;
                    });
                }, 500);
                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        private void ResetBackButtonPressedOnce()
        {
            RunOnUiThread(() => { IsBackButtonPressedOnce = false; });
        }

        /// <summary>
        /// Used to toggle the app menu.
        /// </summary>
        public void ToggleMenu()
        {
            // Acts on whichever activity Forms.Context holds, which must be a FormsEntryActivity
            // for the cast to succeed.
            var mainAct = (FormsEntryActivity)Xamarin.Forms.Forms.Context;
            mainAct.Toggle();
        }

        /// <summary>
        /// Above API 22 the outer check is true for PickImageId whatever the location permission
        /// state, so both branches handle image picks the same way. Other request codes are ignored
        /// after the base call.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            if ((int)Build.VERSION.SdkInt > 22)
            {
                if (CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Permission.Granted || requestCode == PickImageId)
                {
                    if (requestCode == PickImageId)
                    {
                        if ((resultCode == Result.Ok) && (intent != null))
                        {
                            Android.Net.Uri uri = intent.Data;
                            // The stream opened through ContentResolver goes to whoever awaits the
                            // task, and that caller owns and disposes it.
                            Stream stream = ContentResolver.OpenInputStream(uri);

                            PickImageTaskCompletionSource.SetResult(stream);
                        }
                        else
                        {
                            PickImageTaskCompletionSource.SetResult(null);
                        }
                    }
                }
            }
            else
            {
                if (requestCode == PickImageId)
                {
                    if ((resultCode == Result.Ok) && (intent != null))
                    {
                        Android.Net.Uri uri = intent.Data;
                        Stream stream = ContentResolver.OpenInputStream(uri);

                        PickImageTaskCompletionSource.SetResult(stream);
                    }
                    else
                    {
                        PickImageTaskCompletionSource.SetResult(null);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the base context with a capped font scale before the activity uses it.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Tablets are capped at TabFontScaleFactor and other devices at
        /// MobileThresholdScaleFactor. For example, with a cap of 1.2 and a user scale of 1.3, the
        /// new context uses 1.2. At or below the cap, a context with the current configuration is
        /// returned.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;

                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;

                    return context.CreateConfigurationContext(configuration);
                }
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }

        /// <summary>
        /// Only below Android N, on tablets, and when the scale exceeds 1.5 is the scale clamped to
        /// 1.5. ScaledDensity is then recomputed, e.g. density 2.0 gives 3.0, and the updated
        /// configuration is pushed into the base context's Resources.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = this.Resources.Configuration;
            float fontScale = this.Resources.Configuration.FontScale;

            if (Build.VERSION.SdkInt < BuildVersionCodes.N && Util.IsTablet(this) && fontScale > 1.5)
            {
                configuration.FontScale = 1.5f;

                // Since our base context already used the old scaling value,
                // we must also scale the Resources instance using our updated config.
                Android.Util.DisplayMetrics displayMetrics = this.Resources.DisplayMetrics;
                this.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);

                // Next, we need to update density (DPI) based on the new scale factor.
                displayMetrics.ScaledDensity = configuration.FontScale * displayMetrics.Density;

                // Updates the metrics based on our Resources configuration.
                this.BaseContext.Resources.UpdateConfiguration(configuration, displayMetrics);
            }
        }
    }
}
