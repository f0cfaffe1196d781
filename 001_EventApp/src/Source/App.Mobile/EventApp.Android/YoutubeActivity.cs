/*
 * Plays one YouTube video in a chromeless player and moves the activity into picture-in-picture
 * mode when the user presses back or leaves the app. OnCreate sets the layout and starts player
 * initialization with this activity as the listener. On success, OnInitializationSuccess stores
 * the player, registers this activity for fullscreen, state and playback events, and loads the
 * video. OnLoaded then starts playback. The stored player is shared with the picture-in-picture
 * callback, which releases it once the window enters that mode.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using YouTube.Player;
using static Android.App.PictureInPictureParams;

namespace EventApp
{
    /// <summary>
    /// Single-task launch with picture-in-picture support, resizable, and kept out of the recents
    /// list.
    /// </summary>
    [Activity(Label = "", SupportsPictureInPicture = true, AutoRemoveFromRecents = true,
    LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
    TaskAffinity = "com.cyvafen.renledexgo", AllowTaskReparenting = true, ResizeableActivity = true, Theme = "@style/Theme.NoOverlay", ExcludeFromRecents = true)]
    public class YoutubeActivity : YouTube.Player.YouTubeBaseActivity, IYouTubePlayerOnInitializedListener, View.IOnClickListener,
        YouTube.Player.IYouTubePlayerPlayerStateChangeListener, IYouTubePlayerPlaybackEventListener, IYouTubePlayerOnFullscreenListener
    {
        YouTube.Player.YouTubePlayerView mYoutubePlayer;
        LinearLayout linear_rootlayout;
        TextView txtMinimizevideo, txtCloseVideo;
        PictureInPictureParams.Builder pictureInPictureParamsBuilder = new Builder();
        /// <summary>
        /// Assigned only in OnInitializationSuccess, so OnLoaded and OnPictureInPictureModeChanged
        /// depend on initialization having succeeded first.
        /// </summary>
        YouTube.Player.IYouTubePlayer youtubevideo;

        bool isbackbuttonpress;

        public void OnInitializationFailure(IYouTubePlayerProvider p0, YouTubeInitializationResult p1)
        { }

        public void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer player, bool p2)
        {
            youtubevideo = player;
            youtubevideo.SetOnFullscreenListener(this);
            youtubevideo.SetPlayerStateChangeListener(this);
            youtubevideo.SetPlaybackEventListener(this);
            youtubevideo.SetPlayerStyle(YouTubePlayerPlayerStyle.Chromeless);
            youtubevideo.FullscreenControlFlags = 8;
            youtubevideo.LoadVideo("9Auq9mYxFEE");
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.popup_video_player);
            mYoutubePlayer.Initialize("YOUR_YOUTUBE_API_KEY", this);

        }

        public override void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Android.Content.Res.Configuration newConfig)
        {
            base.OnPictureInPictureModeChanged(isInPictureInPictureMode, newConfig);

            // On entering the mode, the player is released and the window goes fullscreen; leaving
            // the mode takes no action here.
            if (IsInPictureInPictureMode)
            {

                youtubevideo.Release();
                this.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);

            }
        }

        /// <summary>
        /// The base method is not called, so back does not finish the activity; it shrinks into
        /// picture-in-picture instead.
        /// </summary>
        public override void OnBackPressed()
        {
            pictureInPictureMode();
        }

        protected override void OnUserLeaveHint()
        {
            base.OnUserLeaveHint();
            // The guard avoids requesting picture-in-picture again when the activity is already
            // floating.
            if (!this.IsInPictureInPictureMode)
            {
                pictureInPictureMode();
            }
        }

        private void pictureInPictureMode()
        {
            isbackbuttonpress = true;

            // A width-to-height ratio of 200:110, about 1.82:1, sets the shape of the floating
            // window.
            Android.Util.Rational aspectRatio = new Rational(200, 110);
            pictureInPictureParamsBuilder.SetAspectRatio(aspectRatio).Build();
            // Builds the parameters with the ratio set above and asks the system to shrink the
            // activity into a floating window.
            EnterPictureInPictureMode(pictureInPictureParamsBuilder.Build());
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }
        public void OnClick(View v)
        {
            switch (v.Id)
            {
            }
        }


        public void OnBuffering(bool p0)
        { }


        public void OnPaused()
        { }

        public void OnPlaying()
        { }


        public void OnSeekTo(int p0)
        { }


        public void OnStopped()
        { }


        public void OnAdStarted()
        { }


        public void OnError(YouTubePlayerErrorReason p0)
        { }


        /// <summary>
        /// Runs after LoadVideo finishes, so the video starts without user input.
        /// </summary>
        public void OnLoaded(string p0)
        {
            youtubevideo.Play();


        }

        public void OnLoading()
        { }


        public void OnVideoEnded()
        { }


        public void OnVideoStarted()
        { }


        public void OnFullscreen(bool p0)
        { }
    }
}
