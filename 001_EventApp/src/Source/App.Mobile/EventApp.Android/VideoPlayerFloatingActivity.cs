/*
 * Plays an event's stream or virtual meeting inside a WebView and can shrink into a
 * picture-in-picture window. OnCreate reads the event id and code from secure storage and looks up
 * the live streaming record. It then picks what to load from the "virtualmeetingType" extra: a
 * bundled YouTube page, Vimeo markup, or an iframe pointing at PlayerHost that carries the auth
 * token, program id and language. The lifecycle callbacks share the fields set there. OnStart and
 * OnStop pair the kill broadcast receiver and, for vonage, reload or blank the iframe, while
 * orientation and PiP changes hide or show the controls. The cast button leads, after a camera
 * permission check, to the web access scanner page.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using Android.Webkit;
using EventApp.HelperClasses;
using RenleDex.Forms.Pages;
using System.Collections.Generic;
using EventApp.Models;

namespace EventApp
{
    /// <summary>
    /// SingleTask with its own TaskAffinity and exclusion from recents keeps the player in a
    /// separate task, so its PiP window stands apart from the main one. The listed
    /// ConfigurationChanges send rotation and size changes to OnConfigurationChanged instead of
    /// recreating the activity, which would reload the WebView.
    /// </summary>
    [Activity(Label = "", SupportsPictureInPicture = true, AutoRemoveFromRecents = true,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTask, ParentActivity = typeof(BrandActivity),
         Theme = "@style/Theme.MyAppTheme", TaskAffinity = "com.cyvafen.picureinpicture", ExcludeFromRecents = true, ResizeableActivity = true, AllowTaskReparenting = true, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class VideoPlayerFloatingActivity : AppCompatActivity, Android.Views.View.IOnClickListener, ICustomTouchListener
    {

        /// <summary>
        /// One builder lives as long as the activity and is shared with the swipe listener, so both
        /// paths enter PiP through the same parameters object.
        /// </summary>
        PictureInPictureParams.Builder pictureInPictureParamsBuilder = new PictureInPictureParams.Builder();
        WebView mWebview;
        TextView pip, txtVideoClose;
        RelativeLayout rel_ControlLayout;
        TextView mTxtChromeCast;
        string youtube_videoID;
        /// <summary>
        /// Created once in OnCreate, registered in each OnStart and unregistered in each OnStop.
        /// </summary>
        EventApp.HelperClasses.PIPKillReciever reciever;
        EventApp.Models.LiveStreaming liveDtoObj;
        /// <summary>
        /// Set only when the intent carries a meeting link; it forces the cast button hidden
        /// whatever the streaming record says.
        /// </summary>
        bool hidechromecast = false;
        /// <summary>
        /// Request code that OnRequestPermissionsResult matches to recognise the camera request.
        /// </summary>
        const int SCANNER_REQUEST = 7;
        int Event_id;
        string privateEventCode, virtualMeetingType;
        /// <summary>
        /// True only between a vonage load in OnCreate and the next OnStop, so the first OnStart
        /// does not reload a page that was just loaded.
        /// </summary>
        bool fromOnCreate;
        /// <summary>
        /// Read once per process; the environment variable overrides the built-in host, which
        /// serves as both the iframe origin and the base URL.
        /// </summary>
        static readonly string PlayerHost = System.Environment.GetEnvironmentVariable("EVENTAPP_SERVER") ?? "https://manage.cyvafen.com";

        /// <summary>
        /// OnCreate is async void, so it returns to Android at the first await. Event_id,
        /// privateEventCode, liveDtoObj and virtualMeetingType may therefore still be unset when
        /// OnStart and later callbacks first run.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            reciever = new HelperClasses.PIPKillReciever();

            // The layout must be inflated before InitializeViews looks up views, and the four
            // setup calls after it use the fields InitializeViews fills, so this order is
            // required.
            SetContentView(Resource.Layout.popup_video_player);

            InitializeViews();
            HandleClickOnViews();
            SetTypeFaceforViews();
            SetTextColorforViews();
            SetFontAwesomeforViews();

            youtube_videoID = Intent.GetStringExtra("videoUrl");

            mWebview.Settings.JavaScriptEnabled = true;
            mWebview.Settings.LoadWithOverviewMode = true;
            mWebview.Settings.UseWideViewPort = true;

            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            var evtId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            // Convert.ToInt32 turns a null stored id into 0 and throws FormatException on
            // non-numeric text.
            Event_id = System.Convert.ToInt32(evtId);

            privateEventCode = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"));

            // May return null; each later read of liveDtoObj checks for that first.
            liveDtoObj = SQLClient.getInstance().GetLiveStreamingInfoForEvent(Event_id);

            mWebview.Settings.MediaPlaybackRequiresUserGesture = false;

            var code = string.Empty;
            // A meeting link from the intent takes precedence over the stored stream data and
            // hides the cast button. Otherwise the trimmed LiveStreamData is used, or an empty
            // string when the record or its data is missing.
            if (Intent.HasExtra("virtualmeetinglink"))
            {
                code = Intent.GetStringExtra("virtualmeetinglink");
                hidechromecast = true;
            }
            else
            {
                code = liveDtoObj != null && liveDtoObj.LiveStreamData != null ? liveDtoObj.LiveStreamData.Trim() : string.Empty;
            }
            // Must run after hidechromecast and liveDtoObj are settled, since it reads both.
            HandleChromecastVisiblity();

            // An extra that is missing or matches none of the branches leaves the WebView with
            // nothing loaded.
            virtualMeetingType = Intent.GetStringExtra("virtualmeetingType");
            if (virtualMeetingType == "youtube")
            {
                // The code becomes the videoId query value of the bundled player page.
                mWebview.LoadUrl("file:///android_asset/youtubeplayer.html?videoId=" + code);
            }
            else if (virtualMeetingType == "vimeo")
            {
                var finalData = Core.HelperClasses.VimeoHelper.ReturnVimeoUrl(code);
                // Codes containing "event" get the Vimeo site as base URL, so relative references
                // in the markup resolve against it, and zoom controls are enabled; other codes
                // load with no base URL.
                if (code.Contains("event"))
                {
                    mWebview.LoadDataWithBaseURL("https://vimeo.com", finalData, "text/html", "UTF-8", null);
                    mWebview.Settings.BuiltInZoomControls = true;
                }
                else
                    mWebview.LoadData(finalData, "text/html", "UTF-8");
            }
            else if (virtualMeetingType == "vonage")
            {
                var authTokenStr = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                var programItemId = Intent.GetStringExtra(nameof(RenleDex.Forms.PageModels.VonageVideoDetailPageModel.ProgramItemId));
                // Locale.Default.Language gives a language code such as "en"; an empty value falls
                // back to "en".
                var lang = Java.Util.Locale.Default.Language;
                if (string.IsNullOrEmpty(lang))
                {
                    lang = "en";
                }
                // A full-size iframe whose query string carries the auth token, program id and
                // language. Its id 'vonageframe' is what OnStop looks up to blank the source.
                var url = "<html><meta name='viewport' content='width=device-width, initial-scale=1.0'><iframe src='" + PlayerHost + "/vonageplayer.html?auth=" + authTokenStr + "&programId=" + programItemId + "&lang=" + lang + "\'width='100%' height='100%' frameborder='0' id='vonageframe' style='position: absolute; top: 0; left: 0; width: 100 %; height: 100 %;'></iframe></html>";
                mWebview.LoadDataWithBaseURL(PlayerHost, url, "text/html", "UTF-8", null);
                // Marks this load as fresh, so the OnStart that follows skips its reload.
                fromOnCreate = true;
            }
            else if (virtualMeetingType == "mux")
            {
                var authTokenStr = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                var programItemId = Intent.GetStringExtra(nameof(RenleDex.Forms.PageModels.VonageVideoDetailPageModel.ProgramItemId));
                var userHash = SQLClient.getInstance().GetParticipantInformation().UserHash;
                // DateTime.Now.Ticks counts 100-nanosecond units and changes on every open, so the
                // ts value makes each iframe URL differ from the previous one.
                var ticks = System.DateTime.Now.Ticks;
                var lang = Java.Util.Locale.Default.Language;
                if (string.IsNullOrEmpty(lang))
                {
                    lang = "en";
                }
                // Same iframe shape as the vonage branch, but pointing at the VOD player with the
                // user hash, a fixed player name and the timestamp added.
                var url = "<html><meta name='viewport' content='width=device-width, initial-scale=1.0'><iframe src='" + PlayerHost + "/vodplayer.html?auth=" + authTokenStr + "&programId=" + programItemId + "&userhash=" + userHash + "&lang=" + lang + "&playername=android&ts=" + ticks + "\'width='100%' height='100%' frameborder='0' id='vonageframe' style='position: absolute; top: 0; left: 0; width: 100 %; height: 100 %;'></iframe></html>";
                mWebview.LoadDataWithBaseURL(PlayerHost, url, "text/html", "UTF-8", null);
            }
            else if (virtualMeetingType == "rtmp")
            {
                var authTokenStr = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                var programItemId = Intent.GetStringExtra(nameof(RenleDex.Forms.PageModels.VonageVideoDetailPageModel.ProgramItemId));
                var userHash = SQLClient.getInstance().GetParticipantInformation().UserHash;
                var ticks = System.DateTime.Now.Ticks;
                var lang = Java.Util.Locale.Default.Language;
                if (string.IsNullOrEmpty(lang))
                {
                    lang = "en";
                }
                var url = "<html><meta name='viewport' content='width=device-width, initial-scale=1.0'><iframe src='" + PlayerHost + "/vodplayer.html?auth=" + authTokenStr + "&programId=" + programItemId + "&userhash=" + userHash + "&lang=" + lang + "&playername=android&ts=" + ticks + "\'width='100%' height='100%' frameborder='0' id='vonageframe' style='position: absolute; top: 0; left: 0; width: 100 %; height: 100 %;'></iframe></html>";
                // rtmp builds the same URL as mux, so both types play through the same page.
                mWebview.LoadDataWithBaseURL(PlayerHost, url, "text/html", "UTF-8", null);
            }
        }

        /// <summary>
        /// Blanking the page before clearing the cache stops any media still playing and drops
        /// cached player files; the null check covers a failed view lookup.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (mWebview != null)
            {
                mWebview.LoadUrl("about:blank");
                mWebview.ClearCache(true);
            }
        }

        private void HandleChromecastVisiblity()
        {
            // && binds tighter than ||, so this reads as (record present and web access off) or a
            // meeting link given. For example, no record and no link shows the button, while a
            // record with EnableWebAccessToStream false hides it.
            if (liveDtoObj != null && !liveDtoObj.EnableWebAccessToStream || hidechromecast)
                mTxtChromeCast.Visibility = ViewStates.Gone;
            else
                mTxtChromeCast.Visibility = ViewStates.Visible;
        }



        /// <summary>
        /// Each view shows a single glyph from the icon typeface that SetTypeFaceforViews applies.
        /// </summary>
        private void SetFontAwesomeforViews()
        {
            mTxtChromeCast.Text = "\uF108";
            txtVideoClose.Text = "\uF00D";
            pip.Text = "\uF078";

        }

        private void SetTextColorforViews()
        {
            mTxtChromeCast.SetTextColor(Color.White);
            txtVideoClose.SetTextColor(Color.White);
            pip.SetTextColor(Color.White);
        }

        private void SetTypeFaceforViews()
        {
            // All three views get the same icon typeface, so every glyph set in
            // SetFontAwesomeforViews renders from one font.
            pip.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            txtVideoClose.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            mTxtChromeCast.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
        }

        private void HandleClickOnViews()
        {
            mTxtChromeCast.SetOnClickListener(this);
            pip.SetOnClickListener(this);
            txtVideoClose.SetOnClickListener(this);
            // Touches on the video go to OnSwipeTouchListener, which receives this activity and
            // the shared PiP builder; onSwipeDown below enters PiP when it is called.
            mWebview.SetOnTouchListener(new EventApp.HelperClasses.OnSwipeTouchListener(this, pictureInPictureParamsBuilder, this));
        }

        /// <summary>
        /// These ids must exist in popup_video_player; a missing id leaves its field null, and the
        /// setup calls that follow then throw.
        /// </summary>
        private void InitializeViews()
        {
            pip = FindViewById<TextView>(Resource.Id.pip);
            txtVideoClose = FindViewById<TextView>(Resource.Id.txtVideoClose);
            rel_ControlLayout = FindViewById<RelativeLayout>(Resource.Id.rel_ControlLayout);
            mTxtChromeCast = FindViewById<TextView>(Resource.Id.txtChrome);
            mWebview = FindViewById<WebView>(Resource.Id.webview);
        }
        /// <summary>
        /// Registering on each start lets the kill broadcast reach the player while it is visible
        /// or in PiP; OnStop removes the registration.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            IntentFilter filter = new IntentFilter("com.renledexevent.killpip");
            RegisterReceiver(reciever, filter);
            // After an OnStop has blanked the vonage iframe, reloading restores the stream on
            // return; fromOnCreate skips this on the first start.
            if (virtualMeetingType == "vonage" && !fromOnCreate)
            {
                mWebview.Reload();
            }
        }

        /// <summary>
        /// Runs when the user leaves by choice, such as pressing Home, so playback continues in
        /// PiP; the check avoids re-entering PiP when it is already active.
        /// </summary>
        protected override void OnUserLeaveHint()
        {
            base.OnUserLeaveHint();
            if (!this.IsInPictureInPictureMode)
            {
                pictureInPictureMode();
            }
        }

        public override void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Android.Content.Res.Configuration newConfig)
        {
            base.OnPictureInPictureModeChanged(isInPictureInPictureMode, newConfig);
            // The controls are hidden in the small window, and the shared Utils flag lets other
            // code see that a PiP window is showing.
            if (this.IsInPictureInPictureMode)
            {
                pip.Visibility = ViewStates.Gone;
                txtVideoClose.Visibility = ViewStates.Gone;
                rel_ControlLayout.Visibility = ViewStates.Gone;
                Utils.isinpicturemode = true;

            }
            else
            {
                pip.Visibility = ViewStates.Visible;
                txtVideoClose.Visibility = ViewStates.Visible;
                rel_ControlLayout.Visibility = ViewStates.Visible;
                Utils.isinpicturemode = false;
            }

        }

        /// <summary>
        /// Left empty, so relaunching this SingleTask activity with new extras keeps the current
        /// video, and Intent keeps its original value.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {

        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            // if the orientation is setted to landscape
            // hide system ui
            if (hasFocus &&
                this.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                hideSystemUI();
            }
            else
            {
                // Losing focus, or gaining it in portrait, restores the system bars.
                showSystemUI();
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Runs instead of recreation because the attribute lists orientation changes, so the
            // loaded page survives rotation; only control visibility changes here.
            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                // the device is in landscape mode
                pip.Visibility = ViewStates.Gone;
                txtVideoClose.Visibility = ViewStates.Gone;
                rel_ControlLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                // the device is in portrait mode
                pip.Visibility = ViewStates.Visible;
                txtVideoClose.Visibility = ViewStates.Visible;
                rel_ControlLayout.Visibility = ViewStates.Visible;

            }
        }

        private void hideSystemUI()
        {
            // Immersive keeps the bars hidden while the user touches the screen, and the Layout
            // flags let content draw where the bars were, so the video does not shift when they
            // reappear.
            const StatusBarVisibility visibility =
                (StatusBarVisibility)(SystemUiFlags.Immersive | SystemUiFlags.LayoutFullscreen |
                SystemUiFlags.LayoutStable | SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation);
            Window.DecorView.SystemUiVisibility = visibility;
        }

        private void showSystemUI()
        {
            // Dropping every flag except LayoutStable brings the bars back while keeping stable
            // layout insets.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LayoutStable;
        }

        private bool CheckPIPPermissions()
        {
            // Reads the PiP app-op for this process uid and package. CheckOpNoThrow returns a mode
            // instead of throwing, and only Allowed passes, so every other mode counts as denied.
            var mode = ((AppOpsManager)GetSystemService(AppOpsService)).CheckOpNoThrow("android:picture_in_picture", Android.OS.Process.MyUid(), ApplicationContext.PackageName);
            return mode == AppOpsManagerMode.Allowed;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Clears the PiP flag because a stopped activity shows no window, then unregisters the
        /// receiver added in OnStart; unregistering a receiver that is not registered throws.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            Utils.isinpicturemode = false;
            UnregisterReceiver(reciever);

            if (virtualMeetingType == "vonage")
            {
                // Emptying the iframe source stops the vonage session while the activity is
                // stopped; resetting fromOnCreate lets the next OnStart reload it.
                var javascript = "var videos = document.getElementById('vonageframe').setAttribute('src','')";
                mWebview.EvaluateJavascript(javascript, null);
                fromOnCreate = false;
            }
        }

        /// <summary>
        /// Base is not called, so back never closes the activity directly: it enters PiP, or
        /// finishes when PiP is not allowed.
        /// </summary>
        public override void OnBackPressed()
        {
            pictureInPictureMode();
        }

        private void pictureInPictureMode()
        {
            if (CheckPIPPermissions())
            {
                // 200:110 is about 1.82:1, a window wider than tall.
                Android.Util.Rational aspectRatio = new Android.Util.Rational(200, 110);
                // The builder keeps the ratio set here, so the Build call on the next line carries
                // it.
                pictureInPictureParamsBuilder.SetAspectRatio(aspectRatio).Build();
                EnterPictureInPictureMode(pictureInPictureParamsBuilder.Build());

            }
            else
            {
                // Without the app-op the player closes instead of staying full screen.
                Toast.MakeText(this, "Please enable Picture mode from app settings", ToastLength.Long).Show();
                Finish();
            }
        }

        public void OnClick(Android.Views.View v)
        {
            switch (v.Id)
            {
                case Resource.Id.pip:
                    {
                        pictureInPictureMode();
                        break;
                    }
                case Resource.Id.txtChrome:
                    {
                        // With camera access granted, the player closes and opens the scanner
                        // page. The two page models differ only in EventCode, which is empty when
                        // no private code is stored.
                        if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                        {
                            Finish();
                            if (string.IsNullOrEmpty(privateEventCode))
                            {
                                var pageModel = new RenleDex.Forms.PageModels.WebAccessPageModel
                                {
                                    EntityId = 0,
                                    EventId = Event_id,
                                    EventCode = "",
                                    WebAccessModule = "EventWatchLive",
                                    Title = Resources.GetString(Resource.String.activity_physical_lable),
                                    OverrideBackButton = true,
                                    OverrideRightButton = -1
                                };
                                Util.NavigateAndroid<WebAccessScannerPage>(this, pageModel);
                            }
                            else
                            {
                                var pageModel = new RenleDex.Forms.PageModels.WebAccessPageModel
                                {
                                    EntityId = 0,
                                    EventId = Event_id,
                                    EventCode = privateEventCode,
                                    WebAccessModule = "EventWatchLive",
                                    Title = Resources.GetString(Resource.String.activity_physical_lable),
                                    OverrideBackButton = true,
                                    OverrideRightButton = -1
                                };
                                Util.NavigateAndroid<WebAccessScannerPage>(this, pageModel);
                            }
                        }
                        else
                        {
                            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                                //Permission has already been denied. Ask the user to go to settings
                                SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.set_camera_permission));
                            else
                            {
                                // Reached only when camera access is missing, so the list always
                                // holds the camera permission; the answer arrives in
                                // OnRequestPermissionsResult under SCANNER_REQUEST.
                                var requiredPermissions = new List<string>();

                                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                                    requiredPermissions.Add(Android.Manifest.Permission.Camera);

                                ActivityCompat.RequestPermissions(this, requiredPermissions.ToArray(), SCANNER_REQUEST);
                            }
                        }
                        break;
                    }
                case Resource.Id.txtVideoClose:
                    {
                        // Same teardown as OnDestroy, done before Finish so playback stops at once
                        // instead of when destruction runs.
                        if (mWebview != null)
                        {
                            mWebview.LoadUrl("about:blank");
                            mWebview.ClearCache(true);
                        }

                        Finish();
                        break;
                    }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == SCANNER_REQUEST)
            {
                // Any Denied entry blocks the scanner and sends the user to settings; an empty
                // grantResults array leaves the flag true.
                var passedEverything = true;
                foreach (var grantResult in grantResults)
                {
                    if (grantResult == Android.Content.PM.Permission.Denied)
                        passedEverything = false;
                }

                if (passedEverything)
                {
                    // Finish only schedules closing, so this activity is still a valid context for
                    // the navigation call that follows.
                    Finish();
                    if (string.IsNullOrEmpty(privateEventCode))
                    {
                        var pageModel = new RenleDex.Forms.PageModels.WebAccessPageModel
                        {
                            EntityId = 0,
                            EventId = Event_id,
                            EventCode = "",
                            WebAccessModule = "EventWatchLive",
                            Title = Resources.GetString(Resource.String.activity_physical_lable),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        };
                        Util.NavigateAndroid<WebAccessScannerPage>(this, pageModel);
                    }
                    else
                    {
                        var pageModel = new RenleDex.Forms.PageModels.WebAccessPageModel
                        {
                            EntityId = 0,
                            EventId = Event_id,
                            EventCode = privateEventCode,
                            WebAccessModule = "EventWatchLive",
                            Title = Resources.GetString(Resource.String.activity_physical_lable),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        };
                        Util.NavigateAndroid<WebAccessScannerPage>(this, pageModel);
                    }
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.set_camera_permission));
                }
            }
            else
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        /// <summary>
        /// Swipe-down callback; enters PiP through the same app-op check as the PiP button and the
        /// back key.
        /// </summary>
        public void onSwipeDown()
        {
            pictureInPictureMode();
        }
    }
}
