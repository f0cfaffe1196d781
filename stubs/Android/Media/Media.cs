// Stand-in for Mono.Android's media pieces: Android.Media's MediaPlayer and the video view and media controller of
// Android.Widget (not served by NuGet here). This device plays nothing: a video view keeps its address, is "prepared"
// on the next turn of the main loop, and plays or pauses as it is told.
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        public bool IsPlaying { get; internal set; }
        public int VideoWidth { get; internal set; } = 1280;
        public int VideoHeight { get; internal set; } = 720;

        public void Start() => IsPlaying = true;
        public void Pause() => IsPlaying = false;
        public void Stop() => IsPlaying = false;
        public void Release() => IsPlaying = false;

        public interface IOnPreparedListener : Java.Lang.IJavaObject
        {
            void OnPrepared(MediaPlayer mp);
        }

        public interface IOnCompletionListener : Java.Lang.IJavaObject
        {
            void OnCompletion(MediaPlayer mp);
        }

        public interface IOnVideoSizeChangedListener : Java.Lang.IJavaObject
        {
            void OnVideoSizeChanged(MediaPlayer mp, int width, int height);
        }
    }
}

namespace Android.Media
{
    public enum ThumbnailKind
    {
        MiniKind = 1,
        FullScreenKind = 2,
    }

    public static class ThumbnailUtils
    {
        // This device decodes no video: like Android when it cannot, it gives no thumbnail.
        public static Android.Graphics.Bitmap CreateVideoThumbnail(string filePath, ThumbnailKind kind) => null;
    }
}

namespace Android.Widget
{
    public interface IMediaPlayerControl : Java.Lang.IJavaObject
    {
        void Start();
        void Pause();
        bool IsPlaying { get; }
    }

    public class VideoView : FrameLayout, IMediaPlayerControl
    {
        readonly Android.Media.MediaPlayer player = new Android.Media.MediaPlayer();
        Android.Media.MediaPlayer.IOnPreparedListener preparedListener;
        Android.Media.MediaPlayer.IOnCompletionListener completionListener;

        public VideoView(Context context) : base(context)
        {
        }

        public VideoView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Android.Net.Uri VideoUri { get; private set; }
        public bool IsPlaying => player.IsPlaying;

        public event EventHandler Prepared;

        public void SetOnPreparedListener(Android.Media.MediaPlayer.IOnPreparedListener listener) => preparedListener = listener;
        public void SetOnCompletionListener(Android.Media.MediaPlayer.IOnCompletionListener listener) => completionListener = listener;
        public void SetMediaController(MediaController controller) => controller?.SetMediaPlayer(this);
        public void SetZOrderOnTop(bool onTop) { }

        public void SetVideoURI(Android.Net.Uri uri)
        {
            VideoUri = uri;
            Android.OS.Looper.MainLooper.Post(() =>
            {
                preparedListener?.OnPrepared(player);
                Prepared?.Invoke(player, EventArgs.Empty);
            });
        }

        public void Start() => player.Start();
        public void Pause() => player.Pause();
        public void Resume() => player.Start();
        public bool CanPause() => true;

        public void StopPlayback()
        {
            player.Stop();
            completionListener?.OnCompletion(player);
        }
    }

    public class MediaController : FrameLayout
    {
        public MediaController(Context context) : base(context)
        {
        }

        public MediaController(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MediaController(Context context, bool useFastForward) : base(context)
        {
        }

        internal IMediaPlayerControl Player { get; private set; }

        public void SetMediaPlayer(IMediaPlayerControl player) => Player = player;
        public void SetAnchorView(View view) { }
        public virtual void Show() => Visibility = ViewStates.Visible;
        public virtual void Show(int timeout) => Show();
        public virtual void Hide() => Visibility = ViewStates.Gone;
    }
}

namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class Contacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/contacts");
            public const string ContentType = "vnd.android.cursor.dir/contact";
        }

        public static class Intents
        {
            public static class Insert
            {
                public const string Name = "name";
                public const string Phone = "phone";
                public const string Email = "email";
                public const string Notes = "notes";
            }
        }
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1,
        ForPrint = 2,
    }

    // Opens the PDF file; draws no pixels. Its pages have A4's size in points.
    public sealed class PdfRenderer : Java.Lang.Object
    {
        public PdfRenderer(Android.OS.ParcelFileDescriptor input)
        {
            var text = System.Text.Encoding.ASCII.GetString(System.IO.File.ReadAllBytes(input.Path));
            if (!text.StartsWith("%PDF"))
                throw new Java.IO.IOException("file not in PDF format or corrupted");
        }

        public Page OpenPage(int index) => new Page();

        public void Close() { }

        public sealed class Page : Java.Lang.Object
        {
            public int Width => 595;
            public int Height => 842;
            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode) { }
            public void Close() { }
        }
    }
}

namespace Android.Graphics
{
    public class Matrix : Java.Lang.Object
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class SearchView : Android.Widget.LinearLayout
    {
        string query = "";

        public SearchView(Context context) : base(context)
        {
        }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Query => query;

        // What is typed into its text field is its query.
        protected override void OnFinishInflate()
        {
            foreach (var field in Children.OfType<SearchAutoComplete>())
                field.TextChanged += (sender, e) => SetQuery(field.Text, false);
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        // As Android's, it tells a listener only of a query that differs from the last one.
        public void SetQuery(string text, bool submit)
        {
            if (query == (text ?? ""))
                return;
            query = text ?? "";
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, query));
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                NewText = newText;
            }

            public string NewText { get; }
        }

        public class SearchAutoComplete : Android.Widget.EditText
        {
            public SearchAutoComplete(Context context) : base(context)
            {
            }

            public SearchAutoComplete(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }
        }
    }
}
