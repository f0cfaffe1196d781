/*
 * Plays an event's video stream or a virtual meeting link in a WebView that loads a bundled HTML
 * player page, with close and scanner icons overlaid. OnCreate wires the views, reads the current
 * event id and code from secure storage, loads the event's stored live-streaming record and
 * chooses what to play. The scanner icon checks the camera permission before finishing this screen
 * and opening WebAccessScannerPage. When that permission must be requested,
 * OnRequestPermissionsResult finishes the same flow. Rotation is handled in place: landscape hides
 * the overlay controls and system bars, and portrait restores them.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.App;
using RenleDex.Forms;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using EventApp.HelperClasses;
using EventApp.Models;
namespace EventApp
{
    /// <summary>
    /// Listing orientation and screen-size changes keeps the activity from being recreated on
    /// rotation, so OnConfigurationChanged runs instead and the WebView keeps playing.
    /// </summary>
    [Activity(Label = "YoutubeNonFloatingActivity", Theme = "@style/Theme.MyAppTheme", ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize))]
    public class YoutubeNonFloatingActivity : AndroidX.AppCompat.App.AppCompatActivity, View.IOnClickListener
    {
        private WebView mWebview;
        private TextView pip;
        private TextView txtVideoClose;
        private TextView mTxtChromeCast;
        private string youtube_videoID;
        private LiveStreaming liveDtoObj;
        private RelativeLayout rel_ControlLayout;
        private bool hidechromecast;
        /// <summary>
        /// Request code that OnRequestPermissionsResult matches to tell the camera request made by
        /// OnClick apart from other permission results.
        /// </summary>
        const int SCANNER_REQUEST = 7;
        int Event_id;
        string privateEventCode;
        /// <summary>
        /// The listener is attached in HandleClickOnViews, and the switch on the view's resource id
        /// decides the action. Ids with no case here fall to default and do nothing.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.txtChromeCast:
                    {
                        // With the camera already granted, the activity finishes and the scanner
                        // page opens at once. An empty or null event code is sent as an empty
                        // string, so the page model never gets null.
                        if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
                        {
                            this.Finish();
                            if (string.IsNullOrEmpty(privateEventCode))
                            {
                                Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel() { EntityId = 0, EventId = Event_id, EventCode = "", WebAccessModule = "EventWatchLive", Title = Resources.GetString(Resource.String.scanstreaming), OverrideBackButton = true, OverrideRightButton = -1 });
                            }
                            else
                            {
                                Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel() { EntityId = 0, EventId = Event_id, EventCode = privateEventCode, WebAccessModule = "EventWatchLive", Title = Resources.GetString(Resource.String.scanstreaming), OverrideBackButton = true, OverrideRightButton = -1 });
                            }
                        }
                        else if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                        {
                            // When Android says a rationale should be shown, the user is sent to
                            // settings with a message rather than being prompted again.
                            SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.permissioncameramessage));
                        }
                        else
                        {
                            // Only the camera is requested. The check repeats the one above, so
                            // the array holds exactly one entry here.
                            List<string> permissionsarray = new List<string>();
                            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                                permissionsarray.Add(Android.Manifest.Permission.Camera);
                            ActivityCompat.RequestPermissions(this, permissionsarray.ToArray(), SCANNER_REQUEST);
                        }
                        break;
                    }
                case Resource.Id.txtVideoClose:
                    {
                        this.Finish();
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Any single Denied entry in grantResults blocks the scanner. With all entries granted,
        /// the flow matches the granted branch in OnClick.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == SCANNER_REQUEST)
            {
                bool hasPermissions = true;
                foreach (var permission in grantResults)
                {
                    if (permission == Permission.Denied)
                    {
                        hasPermissions = false;
                    }
                }
                if (hasPermissions)
                {
                    this.Finish();
                    if (string.IsNullOrEmpty(privateEventCode))
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel() { EntityId = 0, EventId = Event_id, EventCode = "", WebAccessModule = "EventWatchLive", Title = Resources.GetString(Resource.String.scanstreaming), OverrideBackButton = true, OverrideRightButton = -1 });
                    }
                    else
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel() { EntityId = 0, EventId = Event_id, EventCode = privateEventCode, WebAccessModule = "EventWatchLive", Title = Resources.GetString(Resource.String.scanstreaming), OverrideBackButton = true, OverrideRightButton = -1 });
                    }
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.permissioncameramessage));
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }
        /// <summary>
        /// OnCreate is async void, so it returns to Android at the first await. The views are set
        /// up before that point, and the event data and video load later. Until the awaits finish,
        /// Event_id is 0 and privateEventCode is null.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LiveViewControlLayout);
            InitializeViews();
            HandleClickOnViews();
            SetTypeFaceforViews();
            SetTextColorforViews();
            SetFontAwesomeforViews();
            pip.Visibility = ViewStates.Gone;
            // Stored keys are scoped per app id through GetFormattedAppString, so the event id and
            // code are read for the current app only.
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            string EvendIdString = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            // Convert.ToInt32 gives 0 for a null string, so a missing stored event id becomes
            // event 0.
            Event_id = Convert.ToInt32(EvendIdString);
            privateEventCode = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"));
            Event_id = Convert.ToInt32(EvendIdString);
            // The live-streaming record is looked up in the local SQL store by event id and may be
            // null. HandleChromecastVisiblity and the source choice below both check for that.
            liveDtoObj = SQLClient.getInstance().GetLiveStreamingInfoForEvent(Event_id);
            HandleChromecastVisiblity();
            youtube_videoID = Intent.GetStringExtra("videoUrl");
            mWebview.Settings.JavaScriptEnabled = true;
            mWebview.Settings.LoadWithOverviewMode = true;
            mWebview.Settings.UseWideViewPort = true;
            // With no user gesture needed for media, the player page can start playback on its own
            // after loading.
            mWebview.Settings.MediaPlaybackRequiresUserGesture = false;

            // A virtualmeetinglink extra takes priority over the event's stream and hides the
            // scanner icon. Otherwise the trimmed LiveStreamData is used, or an empty string when
            // the record or its data is null.
            if (Intent.HasExtra("virtualmeetinglink"))
            {
                youtube_videoID = Intent.GetStringExtra("virtualmeetinglink");
                mTxtChromeCast.Visibility = ViewStates.Invisible;
            }
            else
            {
                mTxtChromeCast.Visibility = ViewStates.Visible;
                youtube_videoID = liveDtoObj != null && liveDtoObj.LiveStreamData != null ? liveDtoObj.LiveStreamData.Trim() : string.Empty;
            }

            // With an empty id the WebView is left blank. Otherwise the id goes to the bundled
            // player page as the videoId query parameter, for example
            // "...youtubeplayer.html?videoId=abc".
            if (!string.IsNullOrEmpty(youtube_videoID))
            {
                mWebview.LoadUrl("file:///android_asset/youtubeplayer.html?videoId=" + youtube_videoID);
            }
        }
        /// <summary>
        /// The icon is hidden only when a record exists and has EnableWebAccessToStream set to
        /// false. A null record leaves it visible.
        /// </summary>
        private void HandleChromecastVisiblity()
        {
            if (liveDtoObj != null && !liveDtoObj.EnableWebAccessToStream)
            {
                mTxtChromeCast.Visibility = ViewStates.Gone;
            }
            else
            {
                mTxtChromeCast.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// These are glyph code points, and they only render as icons because SetTypeFaceforViews
        /// gives each view the FontAwesome typeface.
        /// </summary>
        private void SetFontAwesomeforViews()
        {
            txtVideoClose.Text = "\uF00D";
            pip.Text = "\uF078";
            mTxtChromeCast.Text = "\uF108";
        }

        private void SetTextColorforViews()
        {
            txtVideoClose.SetTextColor(Color.White);
            pip.SetTextColor(Color.White);
            mTxtChromeCast.SetTextColor(Color.White);
        }

        private void SetTypeFaceforViews()
        {
            pip.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtVideoClose.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            mTxtChromeCast.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
        }
        private void HandleClickOnViews()
        {
            pip.SetOnClickListener(this);
            txtVideoClose.SetOnClickListener(this);
            mTxtChromeCast.SetOnClickListener(this);
            txtVideoClose.SetOnClickListener(this);
        }
        private void InitializeViews()
        {
            pip = FindViewById<TextView>(Resource.Id.txtPip);
            txtVideoClose = FindViewById<TextView>(Resource.Id.txtVideoClose);
            mTxtChromeCast = FindViewById<TextView>(Resource.Id.txtChromeCast);
            mWebview = FindViewById<WebView>(Resource.Id.webview);
            rel_ControlLayout = FindViewById<RelativeLayout>(Resource.Id.rel_ControlLayout);
        }
        /// <summary>
        /// System bars are hidden only while the window has focus in landscape. Losing focus or
        /// being in portrait restores them.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus && Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                hideSystemUI();
            else
                showSystemUI();
        }
        /// <summary>
        /// In landscape the close icon and the control layout are hidden so the video fills the
        /// screen. Portrait shows them again.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                txtVideoClose.Visibility = ViewStates.Gone;
                rel_ControlLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                txtVideoClose.Visibility = ViewStates.Visible;
                rel_ControlLayout.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// These flags lay the content out behind the status and navigation bars and hide both.
        /// Immersive keeps them hidden until the user swipes in from a screen edge.
        /// </summary>
        private void hideSystemUI()
        {
            this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable
                   | SystemUiFlags.LayoutFullscreen
                   | SystemUiFlags.HideNavigation
                   | SystemUiFlags.Fullscreen
                   | SystemUiFlags.Immersive);
        }
        private void showSystemUI()
        {
            // Leaving only LayoutStable clears the hide flags, so both bars show again while the
            // layout stays put.
            this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable);
        }
    }
}
