// Stand-in for the YouTube Android Player API (YouTube.Player, not served by NuGet here): this device plays no video.
// The player view hands its player to the listener on the main loop; the player records the video it was asked to
// play and tells its listeners as a player would (loading, loaded, playing, stopped on release).
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace YouTube.Player
{
    public enum YouTubePlayerPlayerStyle
    {
        Default = 0,
        Minimal = 1,
        Chromeless = 2
    }

    public enum YouTubeInitializationResult
    {
        Success = 0
    }

    public enum YouTubePlayerErrorReason
    {
        UnknownError = 0
    }

    public interface IYouTubePlayerProvider : Java.Lang.IJavaObject
    {
    }

    public interface IYouTubePlayerOnInitializedListener : Java.Lang.IJavaObject
    {
        void OnInitializationFailure(IYouTubePlayerProvider provider, YouTubeInitializationResult result);
        void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer player, bool wasRestored);
    }

    public interface IYouTubePlayerPlayerStateChangeListener : Java.Lang.IJavaObject
    {
        void OnAdStarted();
        void OnError(YouTubePlayerErrorReason reason);
        void OnLoaded(string videoId);
        void OnLoading();
        void OnVideoEnded();
        void OnVideoStarted();
    }

    public interface IYouTubePlayerPlaybackEventListener : Java.Lang.IJavaObject
    {
        void OnBuffering(bool isBuffering);
        void OnPaused();
        void OnPlaying();
        void OnSeekTo(int newPositionMillis);
        void OnStopped();
    }

    public interface IYouTubePlayerOnFullscreenListener : Java.Lang.IJavaObject
    {
        void OnFullscreen(bool isFullscreen);
    }

    public interface IYouTubePlayer : Java.Lang.IJavaObject
    {
        int FullscreenControlFlags { get; set; }
        void SetOnFullscreenListener(IYouTubePlayerOnFullscreenListener listener);
        void SetPlayerStateChangeListener(IYouTubePlayerPlayerStateChangeListener listener);
        void SetPlaybackEventListener(IYouTubePlayerPlaybackEventListener listener);
        void SetPlayerStyle(YouTubePlayerPlayerStyle style);
        void LoadVideo(string videoId);
        void Play();
        void Release();
    }

    public class YouTubeBaseActivity : Activity
    {
    }

    public class YouTubePlayerView : FrameLayout, IYouTubePlayerProvider
    {
        public YouTubePlayerView(Context context) : base(context)
        {
        }

        public YouTubePlayerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public YouTubePlayer Player { get; private set; }

        public void Initialize(string developerKey, IYouTubePlayerOnInitializedListener listener)
        {
            Player = new YouTubePlayer();
            new Handler(Looper.MainLooper).Post(() => listener.OnInitializationSuccess(this, Player, false));
        }
    }

    public class YouTubePlayer : Java.Lang.Object, IYouTubePlayer
    {
        IYouTubePlayerPlayerStateChangeListener stateListener;
        IYouTubePlayerPlaybackEventListener playbackListener;

        public string VideoId { get; private set; }
        public bool IsPlaying { get; private set; }
        public YouTubePlayerPlayerStyle Style { get; private set; }
        public int FullscreenControlFlags { get; set; }

        public void SetOnFullscreenListener(IYouTubePlayerOnFullscreenListener listener)
        {
        }

        public void SetPlayerStateChangeListener(IYouTubePlayerPlayerStateChangeListener listener)
        {
            stateListener = listener;
        }

        public void SetPlaybackEventListener(IYouTubePlayerPlaybackEventListener listener)
        {
            playbackListener = listener;
        }

        public void SetPlayerStyle(YouTubePlayerPlayerStyle style)
        {
            Style = style;
        }

        public void LoadVideo(string videoId)
        {
            VideoId = videoId;
            stateListener?.OnLoading();
            new Handler(Looper.MainLooper).Post(() => stateListener?.OnLoaded(videoId));
        }

        public void Play()
        {
            IsPlaying = true;
            playbackListener?.OnPlaying();
            stateListener?.OnVideoStarted();
        }

        public void Release()
        {
            if (IsPlaying)
            {
                IsPlaying = false;
                playbackListener?.OnStopped();
            }
        }
    }
}
