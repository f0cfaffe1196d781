/*
 * Plays an event's live stream or a virtual-meeting link in a VideoView, and moves into
 * picture-in-picture when the user leaves, presses back, taps the pip button or swipes down.
 * OnCreate loads the event id and code from secure storage and reads the event's LiveStreaming
 * record from SQLClient. It then plays the "virtualmeetinglink" extra if one is present, or
 * otherwise the stream URL in that record. Because the activity is single-task, later launches
 * arrive in OnNewIntent and change the source only when nothing is playing. PiP state is copied
 * into Utils.isinpicturemode, a PIPKillReciever listens for a broadcast action between OnStart and
 * OnStop, and the scanner button follows a camera-permission flow that ends in
 * WebAccessScannerPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.App;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using static Android.Views.View;
using Uri = Android.Net.Uri;

namespace EventApp
{
    /// <summary>
    /// SupportsPictureInPicture and ResizeableActivity enable PiP. SingleTask with its own
    /// TaskAffinity keeps one instance in a separate task, so a second launch goes to OnNewIntent.
    /// The ConfigurationChanges list sends rotation and PiP resizing to OnConfigurationChanged
    /// instead of recreating the activity, and ExcludeFromRecents with AutoRemoveFromRecents keeps
    /// that task out of the recents list.
    /// </summary>
    [Activity(Label = "PictureinPictureActivity", ResizeableActivity = true,Theme= "@style/Theme.MyAppTheme", TaskAffinity = "com.renledexevent.picureinpicture", AllowTaskReparenting = true, ParentActivity = typeof(BrandActivity), AutoRemoveFromRecents = true, ExcludeFromRecents = true, LaunchMode = LaunchMode.SingleTask, SupportsPictureInPicture = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class PictureinPictureActivity : AndroidX.AppCompat.App.AppCompatActivity, IOnClickListener, MediaPlayer.IOnPreparedListener, MediaPlayer.IOnVideoSizeChangedListener, ICustomTouchListener, MediaPlayer.IOnCompletionListener
    {
        VideoView vv;
        TextView pip, txtVideoClose, play_pauseControl;
        Uri videoUri;
        ProgressBar progressBar;
        ConstraintLayout rootConstraintLayout;
        TextView mTxtChromeCast;
        /// <summary>
        /// Loaded in OnCreate for Event_id. When it is null, setVideoView gets an empty URL, and
        /// the scanner button stays visible unless a meeting link hides it.
        /// </summary>
        LiveStreaming mLiveDto;
        MediaPlayer mp;
        /// <summary>
        /// True when OnCreate opened a meeting link. It also decides the scanner button's
        /// visibility when the activity leaves PiP.
        /// </summary>
        private bool hidechromecast;
        /// <summary>
        /// A single builder, reused by every pictureInPictureMode call and handed to
        /// HlsSwipeListener, so the aspect ratio stored on it persists between PiP entries.
        /// </summary>
        PictureInPictureParams.Builder pictureInPictureParamsBuilder = new PictureInPictureParams.Builder();
        private const int SCANNER_REQUEST = 7;
        /// <summary>
        /// Created in OnCreate before any await, so it already exists when OnStart registers it.
        /// </summary>
        PIPKillReciever reciever;
        int Event_id;
        private string privateEventCode;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            reciever = new PIPKillReciever();
            SetContentView(Resource.Layout.PipVideoPlayer);
            InitializeViews();
            HandleClickOnViews();
            SetTypeFaceforViews();
            SetTextColorforViews();
            SetFontAwesomeforViews();

            // With SetZOrderOnTop(false) the video surface sits behind the window, so the overlay
            // controls in the layout are drawn above it.
            vv.SetZOrderOnTop(false);
            vv.SetOnCompletionListener(this);
            vv.SetOnPreparedListener(this);

            // The code after this await runs once storage answers. Until then, Event_id and
            // privateEventCode keep their defaults of 0 and null, while the listeners set above
            // are already active.
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            var eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            Event_id = Convert.ToInt32(eventId);
            privateEventCode = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"));
            // The stream record is looked up by the parsed event id. It drives both the stream URL
            // and the scanner button's visibility.
            mLiveDto = SQLClient.getInstance().GetLiveStreamingInfoForEvent(Event_id);

            // The pip button is offered only in portrait, and OnConfigurationChanged keeps this
            // rule after later rotations.
            if (Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                pip.Visibility = ViewStates.Gone;
            }
            else
            {
                pip.Visibility = ViewStates.Visible;
            }
            if (Intent.HasExtra("virtualmeetinglink"))
            {
                SetVirtualMeetingView(Intent);
                hidechromecast = true;
            }
            else
            {
                hidechromecast = false;
                setVideoView(Intent);
            }
            // Runs after hidechromecast is set in both branches, since the visibility test reads
            // it.
            HandleChromecastVisiblity();
        }

        private void SetVirtualMeetingView(Intent intent)
        {
            var url = intent.GetStringExtra("virtualmeetinglink");
            if (!string.IsNullOrEmpty(url))
            {
                videoUri = Uri.Parse(url);
            }
            vv.SetVideoURI(videoUri);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the button hides when a meeting link is open, or
        /// when a stream record exists and has web access disabled. Example: with mLiveDto null and
        /// hidechromecast false, the button is shown; with EnableWebAccessToStream false and
        /// hidechromecast false, it is hidden.
        /// </summary>
        private void HandleChromecastVisiblity()
        {
            if (mLiveDto != null && !mLiveDto.EnableWebAccessToStream || hidechromecast)
            {
                mTxtChromeCast.Visibility = ViewStates.Invisible;
            }
            else
            {
                mTxtChromeCast.Visibility = ViewStates.Visible;
            }
        }

        private void InitializeViews()
        {
            vv = FindViewById<VideoView>(Resource.Id.vv);
            rootConstraintLayout = FindViewById<ConstraintLayout>(Resource.Id.constraintLayout2);
            pip = FindViewById<TextView>(Resource.Id.pip);
            txtVideoClose = FindViewById<TextView>(Resource.Id.videoClose);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            mTxtChromeCast = FindViewById<TextView>(Resource.Id.chromecast);
            play_pauseControl = FindViewById<TextView>(Resource.Id.plpaseControl);
        }

        private void SetFontAwesomeforViews()
        {
            txtVideoClose.Text = "\uf00d";
            play_pauseControl.Text = "\uf04c";
            pip.Text = "\uf078";
            mTxtChromeCast.Text = "\uf108";
        }
        private void SetTextColorforViews()
        {
            txtVideoClose.SetTextColor(Color.White);
            play_pauseControl.SetTextColor(Color.White);
            pip.SetTextColor(Color.White);
            mTxtChromeCast.SetTextColor(Color.White);
        }
        private void SetTypeFaceforViews()
        {
            pip.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtVideoClose.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            play_pauseControl.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            mTxtChromeCast.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
        }

        private void HandleClickOnViews()
        {
            pip.SetOnClickListener(this);
            txtVideoClose.SetOnClickListener(this);
            mTxtChromeCast.SetOnClickListener(this);
            play_pauseControl.SetOnClickListener(this);
            // Touches on the root layout go to HlsSwipeListener, which is given this activity as
            // its ICustomTouchListener, the shared PiP builder and the play/pause view. Unlike the
            // non-PiP player, the root layout here has no click listener.
            rootConstraintLayout.SetOnTouchListener(new HlsSwipeListener(this, pictureInPictureParamsBuilder, play_pauseControl, this));
        }
        /// <summary>
        /// Registered here and unregistered in OnStop, so the receiver is active only while the
        /// activity is started. A PiP window keeps the activity paused rather than stopped, so the
        /// receiver stays registered during PiP.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            IntentFilter filter = new IntentFilter("com.renledexevent.killpip");
            RegisterReceiver(reciever, filter);
        }
        /// <summary>
        /// The stream URL comes from mLiveDto's LiveStreamData with surrounding whitespace trimmed,
        /// not from an intent extra. An empty or missing URL keeps the previous videoUri.
        /// </summary>
        void setVideoView(Intent i)
        {
            var url = mLiveDto != null && mLiveDto.LiveStreamData != null ? mLiveDto.LiveStreamData.Trim() : string.Empty;
            if (!string.IsNullOrEmpty(url))
            {
                videoUri = Uri.Parse(url);
            }
            vv.SetVideoURI(videoUri);
        }

        /// <summary>
        /// Runs when the user leaves by their own action, such as pressing Home. It enters PiP
        /// unless the activity is already in PiP.
        /// </summary>
        protected override void OnUserLeaveHint()
        {
            base.OnUserLeaveHint();
            if (!IsInPictureInPictureMode)
            {
                pictureInPictureMode();
            }
        }

        /// <summary>
        /// While in PiP, the pip, close and scanner buttons are hidden and the shared
        /// Utils.isinpicturemode flag is set. On leaving PiP, pip and close return, the scanner
        /// button follows hidechromecast, and the flag is cleared.
        /// </summary>
        public override void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Configuration newConfig)
        {
            base.OnPictureInPictureModeChanged(isInPictureInPictureMode, newConfig);
            if (IsInPictureInPictureMode)
            {
                pip.Visibility = ViewStates.Gone;
                txtVideoClose.Visibility = ViewStates.Invisible;
                mTxtChromeCast.Visibility = ViewStates.Invisible;
                Utils.isinpicturemode = true;
            }
            else
            {
                pip.Visibility = ViewStates.Visible;
                txtVideoClose.Visibility = ViewStates.Visible;
                if (hidechromecast)
                {
                    mTxtChromeCast.Visibility = ViewStates.Invisible;
                }
                else
                {
                    mTxtChromeCast.Visibility = ViewStates.Visible;
                }
                Utils.isinpicturemode = false;
            }
        }
        /// <summary>
        /// A new launch of the existing single-task instance arrives here. A playing video ignores
        /// the new intent entirely. Otherwise the spinner is shown and the new meeting link or
        /// stored stream URL is loaded, and the next OnPrepared hides the spinner again.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            if (vv != null && vv.IsPlaying)
            {
                return;
            }
            else
            {
                progressBar.Visibility = ViewStates.Visible;
            }
            if (intent.HasExtra("virtualmeetinglink"))
            {
                SetVirtualMeetingView(intent);
                return;
            }
            setVideoView(intent);
        }
        /// <summary>
        /// Also runs when the PiP window is dismissed. It clears the shared PiP flag and
        /// unregisters the receiver registered in OnStart, which keeps each registration paired
        /// with one unregistration.
        /// </summary>
        protected override void OnStop()
        {
            if (vv.IsPlaying)
            {
                vv.StopPlayback();
            }
            Utils.isinpicturemode = false;
            UnregisterReceiver(reciever);
            base.OnStop();
        }

        /// <summary>
        /// Enters PiP only when the app-ops check allows it; otherwise it shows a toast and
        /// finishes. As a result, back, leaving the app, the pip button and a swipe-down all close
        /// the activity when PiP is disabled.
        /// </summary>
        void pictureInPictureMode()
        {
            if (CheckPIPPermissions())
            {
                mTxtChromeCast.Visibility = ViewStates.Invisible;
                // 200:110 is about 1.82:1, inside the 1:2.39 to 2.39:1 range Android accepts for
                // PiP. SetAspectRatio stores the ratio on the shared builder, so the Build passed
                // to EnterPictureInPictureMode includes it.
                Rational ratio = new Rational(200, 110);
                var pipBuilder = pictureInPictureParamsBuilder.SetAspectRatio(ratio).Build();
                EnterPictureInPictureMode(pictureInPictureParamsBuilder.Build());
            }
            else
            {
                Toast.MakeText(this, "Please enable Picture mode from app settings", ToastLength.Long).Show();
                Finish();
            }
        }

        /// <summary>
        /// Asks AppOpsManager whether the picture-in-picture operation is allowed for this app's
        /// uid and package. CheckOpNoThrow returns a mode instead of throwing, and any mode other
        /// than Allowed counts as not permitted.
        /// </summary>
        bool CheckPIPPermissions()
        {
            return ((AppOpsManager)GetSystemService(Context.AppOpsService)).CheckOpNoThrow("android:picture_in_picture", Android.OS.Process.MyUid(), ApplicationContext.PackageName) == AppOpsManagerMode.Allowed;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.plpaseControl:
                    {
                        // The label switches between two glyph codes, and the code set on resume
                        // matches the initial label from SetFontAwesomeforViews.
                        if (vv.IsPlaying)
                        {
                            play_pauseControl.Text = "\uf144";
                            vv.Pause();
                        }
                        else
                        {
                            vv.Start();
                            progressBar.Visibility = ViewStates.Gone;
                            play_pauseControl.Text = "\uf04c";
                        }
                        break;
                    }
                case Resource.Id.videoClose:
                    {
                        vv.StopPlayback();
                        Finish();
                        break;
                    }
                // The pip button enters PiP through the same permission check used by back,
                // leaving the app and swipe-down.
                case Resource.Id.pip:
                    {
                        pictureInPictureMode();
                        break;
                    }
                case Resource.Id.chromecast:
                    {
                        // If the camera permission is already held, the activity finishes and
                        // opens the scanner page. A null or empty privateEventCode is sent as an
                        // empty EventCode.
                        if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
                        {
                            Finish();
                            if (string.IsNullOrEmpty(privateEventCode))
                            {
                                Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel
                                {
                                    EntityId = 0,
                                    EventId = Event_id,
                                    EventCode = "",
                                    WebAccessModule = "EventWatchLive",
                                    Title = Resources.GetString(Resource.String.scanForAccess),
                                    OverrideBackButton = true,
                                    OverrideRightButton = -1
                                });
                            }
                            else
                            {
                                Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel
                                {
                                    EntityId = 0,
                                    EventId = Event_id,
                                    EventCode = privateEventCode,
                                    WebAccessModule = "EventWatchLive",
                                    Title = Resources.GetString(Resource.String.scanForAccess),
                                    OverrideBackButton = true,
                                    OverrideRightButton = -1
                                });
                            }

                        }
                        else
                        {
                            // When Android reports that a rationale should be shown, the user is
                            // sent to the settings helper and no request is made.
                            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                            {
                                EventApp.HelperClasses.SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.canceled_and_do_not_ask_again));
                                return;
                            }
                            List<string> permissionsRequired = new List<string>();
                            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                            {
                                permissionsRequired.Add(Android.Manifest.Permission.Camera);
                            }

                            // The result returns to OnRequestPermissionsResult with
                            // SCANNER_REQUEST.
                            ActivityCompat.RequestPermissions(this, permissionsRequired.ToArray(), SCANNER_REQUEST);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// A single Denied entry sends the user to the settings helper instead of the scanner. An
        /// empty grantResults array leaves granted true, so navigation proceeds. Other request
        /// codes go to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == SCANNER_REQUEST)
            {
                bool granted = true;
                foreach (var item in grantResults)
                {
                    if (item == Permission.Denied)
                    {
                        granted = false;
                    }
                }
                if (granted)
                {
                    Finish();
                    if (string.IsNullOrEmpty(privateEventCode))
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel
                        {
                            EntityId = 0,
                            EventId = Event_id,
                            EventCode = "",
                            WebAccessModule = "EventWatchLive",
                            Title = Resources.GetString(Resource.String.scanForAccess),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        });
                    }
                    else
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel
                        {
                            EntityId = 0,
                            EventId = Event_id,
                            EventCode = privateEventCode,
                            WebAccessModule = "EventWatchLive",
                            Title = Resources.GetString(Resource.String.scanForAccess),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        });
                    }
                }
                else
                {
                    EventApp.HelperClasses.SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.canceled_and_do_not_ask_again));

                }
                return;
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }
        /// <summary>
        /// Starts playback when the source is ready, hides the spinner, and keeps the player in mp
        /// so that later rotations can refit the view.
        /// </summary>
        public void OnPrepared(MediaPlayer mp)
        {
            this.mp = mp;
            mp.Start();
            progressBar.Visibility = ViewStates.Gone;
            setAspectRatio(mp);
        }

        public void OnVideoSizeChanged(MediaPlayer mp, int width, int height)
        {
        }
        /// <summary>
        /// Back never pops the activity directly. It enters PiP, or finishes through
        /// pictureInPictureMode when PiP is not permitted.
        /// </summary>
        public override void OnBackPressed()
        {
            pictureInPictureMode();
        }
        /// <summary>
        /// Landscape hides the system bars and portrait restores them; other orientation values
        /// leave the flags as they are.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            if (hasFocus && Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                hideSystemUI();
            }
            if (hasFocus && Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                showSystemUI();
            }
        }
        /// <summary>
        /// Rotation and PiP resizing arrive here because of ConfigurationChanges. Each orientation
        /// shows or hides the pip button and refits the video; undefined orientation values change
        /// nothing.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            switch (newConfig.Orientation)
            {
                case Android.Content.Res.Orientation.Landscape:
                    {
                        pip.Visibility = ViewStates.Gone;
                        setAspectRatio(mp);
                        break;
                    }
                case Android.Content.Res.Orientation.Portrait:
                    {
                        pip.Visibility = ViewStates.Visible;
                        setAspectRatio(mp);
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Fits the video inside the display while keeping its proportions. Example: a 640x480
        /// video (1.33) on a 2340x1080 screen (2.17) takes the second branch and gets 1440x1080; on
        /// a 1080x2340 screen (0.46) it takes the first branch and gets 1080x810. The method does
        /// nothing until OnPrepared has stored mp.
        /// </summary>
        void setAspectRatio(MediaPlayer mp)
        {
            try
            {
                if (mp != null)
                {
                    int videoWidth = mp.VideoWidth;
                    int videoHeight = mp.VideoHeight;
                    float videoProportion = (float)videoWidth / (float)videoHeight;

                    DisplayMetrics metrics = new DisplayMetrics();
                    WindowManager.DefaultDisplay.GetMetrics(metrics);
                    int screenWidth = metrics.WidthPixels;
                    int screenHeight = metrics.HeightPixels;
                    float screenProportion = (float)screenWidth / (float)screenHeight;
                    ViewGroup.LayoutParams lp = vv.LayoutParameters;

                    if (videoProportion > screenProportion)
                    {
                        lp.Width = screenWidth;
                        lp.Height = (int)((float)screenWidth / videoProportion);
                    }
                    else
                    {
                        lp.Width = (int)(videoProportion * (float)screenHeight);
                        lp.Height = screenHeight;
                    }
                    vv.LayoutParameters = lp;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void hideSystemUI()
        {
            // ImmersiveSticky lets bars that are swiped into view hide again automatically while
            // the flags stay set.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.HideNavigation
                    | (StatusBarVisibility)SystemUiFlags.Fullscreen | (StatusBarVisibility)SystemUiFlags.LayoutStable
                     | (StatusBarVisibility)SystemUiFlags.LayoutFullscreen
                    | (StatusBarVisibility)SystemUiFlags.ImmersiveSticky;
        }
        private void showSystemUI()
        {
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LayoutStable;
        }

        /// <summary>
        /// Callback of ICustomTouchListener, which this activity passes to HlsSwipeListener. It
        /// enters PiP the same way as the pip button.
        /// </summary>
        public void onSwipeDown()
        {
            pictureInPictureMode();
        }

        /// <summary>
        /// Registered in OnCreate. Reaching the end of the video leaves the activity open and does
        /// not restart playback.
        /// </summary>
        public void OnCompletion(MediaPlayer mp)
        {
            vv.CanPause();
        }
    }
}
