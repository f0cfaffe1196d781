/*
 * Plays a video or virtual-meeting stream full screen in a VideoView, with a play/pause toggle, a
 * close button and a button that leads to a camera-based scanner page. OnCreate reads the current
 * app id, event id and event code from secure storage, wires the views, and then picks the source.
 * A "virtualmeetinglink" extra hides the scanner button; otherwise the "videoUrl" extra is played.
 * When the player is prepared, OnPrepared keeps the MediaPlayer in mp so that setAspectRatio can
 * refit the view after rotation, which this activity handles itself instead of being recreated.
 * OnClick and OnRequestPermissionsResult share SCANNER_REQUEST and end in the same
 * WebAccessScannerPage navigation once camera access is granted.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.App;
using RenleDex.ChatLib;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using Uri = Android.Net.Uri;

namespace EventApp
{
    /// <summary>
    /// ConfigurationChanges covers orientation and screen size, so a rotation calls
    /// OnConfigurationChanged on this same instance instead of recreating it, and the playing video
    /// and the stored MediaPlayer survive the turn.
    /// </summary>
    [Activity(Label = "NonPictureinPictureActivity", Theme = "@style/Theme.MyAppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class NonPictureinPictureActivity : AndroidX.AppCompat.App.AppCompatActivity, MediaPlayer.IOnPreparedListener, View.IOnClickListener
    {
        VideoView vv;
        TextView pip, txtVideoClose, mTxtChromeCast, play_pauseControl;
        /// <summary>
        /// Replaced only when the chosen extra holds a non-empty URL; otherwise it keeps its
        /// previous value, which is null on first load, and that value is still handed to
        /// SetVideoURI.
        /// </summary>
        Uri videoUri;
        ProgressBar progressBar;
        ConstraintLayout rootConstraintLayout;
        /// <summary>
        /// Null until OnPrepared runs. setAspectRatio does nothing while it is null, so a rotation
        /// before preparation leaves the layout as the XML defines it.
        /// </summary>
        MediaPlayer mp;
        /// <summary>
        /// Request code passed to RequestPermissions in OnClick and matched in
        /// OnRequestPermissionsResult; results carrying any other code go to the base class.
        /// </summary>
        private const int SCANNER_REQUEST = 7;
        /// <summary>
        /// Event_id and privateEventCode are filled from secure storage in OnCreate and copied into
        /// the scanner page model by both navigation paths.
        /// </summary>
        int Event_id;
        private string privateEventCode;
        /// <summary>
        /// Called by the VideoView once the source set in OnCreate is ready. Playback starts
        /// without a tap, the loading spinner is hidden, and the view is resized to the video's
        /// proportions.
        /// </summary>
        public void OnPrepared(MediaPlayer mp)
        {
            this.mp = mp;
            mp.Start();
            progressBar.Visibility = ViewStates.Gone;
            setAspectRatio(mp);
        }

        /// <summary>
        /// OnCreate is async void, so at the first await control returns to the framework. The
        /// storage reads finish later, and the click listeners, fonts, prepared listener and video
        /// source below are set only after all three reads complete.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.PipVideoPlayer);
            InitializeViews();
            // Both keys are formatted with the app id, so each app id reads its own event id and
            // event code.
            int appId = await HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();
            var eventId = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            Event_id = Convert.ToInt32(eventId);
            privateEventCode = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"));
            HandleClickOnViews();
            SetTypeFaceforViews();
            SetTextColorforViews();
            SetFontAwesomeforViews();

            // Registered before SetVideoURI below, so the listener is already attached when
            // preparation of the chosen source begins.
            vv.SetOnPreparedListener(this);
            // This player offers no picture-in-picture, so the pip control from the shared
            // PipVideoPlayer layout is hidden and gets no click listener.
            pip.Visibility = ViewStates.Gone;

            // A meeting link takes priority over videoUrl. With a meeting, the scanner button is
            // made Invisible, so it keeps its layout space but cannot be seen.
            if (Intent.HasExtra("virtualmeetinglink"))
            {
                mTxtChromeCast.Visibility = ViewStates.Invisible;
                SetVirtualMeetingView(Intent);
            }
            else
            {
                mTxtChromeCast.Visibility = ViewStates.Visible;
                setVideoView(Intent);
            }
        }

        /// <summary>
        /// An empty or missing link leaves videoUri unchanged, and SetVideoURI is still called with
        /// whatever it holds.
        /// </summary>
        private void SetVirtualMeetingView(Intent intent)
        {
            var url = Intent.GetStringExtra("virtualmeetinglink");
            if (!string.IsNullOrEmpty(url))
            {
                videoUri = Uri.Parse(url);
            }
            vv.SetVideoURI(videoUri);
        }

        /// <summary>
        /// Assigns icon-font glyph codes. They render as symbols only with the typeface applied by
        /// SetTypeFaceforViews, which OnCreate calls before this method.
        /// </summary>
        private void SetFontAwesomeforViews()
        {
            mTxtChromeCast.Text = "\uf108";
            txtVideoClose.Text = "\uf00d";
            pip.Text = "\uf078";
            play_pauseControl.Text = "\uf04c";
        }

        private void SetTextColorforViews()
        {
            mTxtChromeCast.SetTextColor(Color.White);
            txtVideoClose.SetTextColor(Color.White);
            pip.SetTextColor(Color.White);
            play_pauseControl.SetTextColor(Color.White);
        }

        private void SetTypeFaceforViews()
        {
            mTxtChromeCast.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            pip.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtVideoClose.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            play_pauseControl.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
        }
        /// <summary>
        /// All four views share this activity as their listener, and OnClick tells them apart by
        /// view id.
        /// </summary>
        private void HandleClickOnViews()
        {
            txtVideoClose.SetOnClickListener(this);
            rootConstraintLayout.SetOnClickListener(this);
            play_pauseControl.SetOnClickListener(this);
            mTxtChromeCast.SetOnClickListener(this);
        }

        private void InitializeViews()
        {
            vv = FindViewById<VideoView>(Resource.Id.vv);
            rootConstraintLayout = FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.constraintLayout2);
            mTxtChromeCast = FindViewById<TextView>(Resource.Id.chromecast);
            pip = FindViewById<TextView>(Resource.Id.pip);
            txtVideoClose = FindViewById<TextView>(Resource.Id.videoClose);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            play_pauseControl = FindViewById<TextView>(Resource.Id.plpaseControl);
        }

        /// <summary>
        /// Uses the same fallback as the meeting path: the "videoUrl" extra replaces videoUri only
        /// when it is non-empty.
        /// </summary>
        private void setVideoView(Intent i)
        {
            var url = i.GetStringExtra("videoUrl");
            if (!string.IsNullOrEmpty(url))
            {
                videoUri = Uri.Parse(url);
            }
            vv.SetVideoURI(videoUri);
        }

        /// <summary>
        /// Fits the video inside the screen while keeping its proportions. The side that is
        /// relatively wider is pinned to the screen and the other side is scaled. Example: a
        /// 1920x1080 video (1.78) on a 1080x2340 portrait screen (0.46) takes the first branch and
        /// gets 1080x607; on a 2340x1080 landscape screen (2.17) it takes the second branch and
        /// gets 1920x1080.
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

                    Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics();
                    // The display size is read at call time, so a call from OnConfigurationChanged
                    // uses the rotated width and height.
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
                    // Assigning LayoutParameters back to the view makes it lay out again with the
                    // new size; changing lp alone would not.
                    vv.LayoutParameters = lp;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only a playing video is stopped here; a paused one is left as it is.
        /// </summary>
        protected override void OnStop()
        {
            if (vv.IsPlaying)
            {
                vv.StopPlayback();
            }
            base.OnStop();
        }

        /// <summary>
        /// Landscape hides the status and navigation bars, and portrait restores them. Any other
        /// orientation value leaves the current flags untouched, and nothing changes while focus is
        /// lost.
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
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            setAspectRatio(mp);
        }

        private void hideSystemUI()
        {
            // Non-sticky Immersive keeps the bars hidden until the user swipes from an edge. After
            // that they stay visible until this method runs again on the next focus gain.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.HideNavigation
                    | (StatusBarVisibility)SystemUiFlags.Fullscreen
                    | (StatusBarVisibility)SystemUiFlags.LayoutStable
                    | (StatusBarVisibility)SystemUiFlags.LayoutFullscreen
                    | (StatusBarVisibility)SystemUiFlags.Immersive;
        }
        private void showSystemUI()
        {
            // Only LayoutStable is kept, so the bars return while the content layout stays the
            // same size as in the full-screen state.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LayoutStable;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.plpaseControl:
                    {
                        // The label switches between two glyph codes. The one set on resume
                        // matches the initial label from SetFontAwesomeforViews, so the label and
                        // the playing state stay in step.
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
                // A tap anywhere on the root layout shows or hides the play/pause control.
                case Resource.Id.constraintLayout2:
                    {
                        if (play_pauseControl.Visibility == ViewStates.Gone)
                        {
                            play_pauseControl.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            play_pauseControl.Visibility = ViewStates.Gone;
                        }
                        break;
                    }
                case Resource.Id.chromecast:
                    {
                        // If the camera permission is already held, the activity finishes and
                        // opens the scanner page. The two calls differ only in EventCode, so a
                        // null or empty privateEventCode is sent as an empty string.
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
                            // sent to the settings helper instead of being asked again, and no
                            // request is made.
                            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                            {
                                EventApp.HelperClasses.SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.canceled_and_do_not_ask_again));
                                return;
                            }
                            // The inner check repeats the outer condition, so in this branch the
                            // array holds just the camera permission.
                            List<string> permissionsRequired = new List<string>();
                            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                            {
                                permissionsRequired.Add(Android.Manifest.Permission.Camera);
                            }

                            ActivityCompat.RequestPermissions(this, permissionsRequired.ToArray(), SCANNER_REQUEST);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// A single Denied entry blocks navigation and sends the user to the settings helper. An
        /// empty grantResults array leaves granted true, so the scanner page opens. The granted
        /// path repeats OnClick's navigation, including the empty-string EventCode rule.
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
    }


}
