// Stand-in for the image loaders that 001 uses (not served by NuGet here): Square.Picasso with its OkHttp3 cache and
// downloader (Square.OkHttp3, JakeWharton.Picasso) and Bumptech.Glide. This device fetches and decodes no images:
// an image view shows the placeholder at once and then, on the main loop as a finished load would, records the URL,
// file or resource it was given (ImageView.ImageUri / Drawable.ResourceId). A file that is not there fails the load.
// A target (which needs the decoded bitmap) gets the bytes of a file, and a failure for what it cannot decode.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;

namespace Square.OkHttp3
{
    public class Cache : Java.Lang.Object
    {
        public Cache(Java.IO.File directory, long maxSize)
        {
        }
    }

    public class OkHttpClient : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder Cache(Square.OkHttp3.Cache cache)
            {
                return this;
            }

            public OkHttpClient Build()
            {
                return new OkHttpClient();
            }
        }
    }
}

namespace JakeWharton.Picasso
{
    public class OkHttp3Downloader : Java.Lang.Object, Square.Picasso.IDownloader
    {
        public OkHttp3Downloader(Square.OkHttp3.OkHttpClient client)
        {
        }
    }
}

namespace Square.Picasso
{
    public interface IDownloader : Java.Lang.IJavaObject
    {
    }

    public interface ITarget : Java.Lang.IJavaObject
    {
        void OnBitmapFailed(Drawable errorDrawable);
        void OnBitmapLoaded(Bitmap bitmap, Picasso.LoadedFrom from);
        void OnPrepareLoad(Drawable placeHolderDrawable);
    }

    public class Picasso : Java.Lang.Object
    {
        readonly Context context;

        Picasso(Context context)
        {
            this.context = context;
        }

        public enum LoadedFrom
        {
            Memory,
            Disk,
            Network
        }

        public RequestCreator Load(string path)
        {
            return new RequestCreator(context, string.IsNullOrWhiteSpace(path) ? null : path, null, 0);
        }

        public RequestCreator Load(Java.IO.File file)
        {
            return new RequestCreator(context, null, file, 0);
        }

        public RequestCreator Load(int resourceId)
        {
            return new RequestCreator(context, null, null, resourceId);
        }

        // Nothing to forget: this stand-in keeps no images in memory.
        public void Invalidate(Java.IO.File file)
        {
        }

        // The load still waiting for this view does not land in it.
        public void CancelRequest(ImageView view)
        {
            RequestCreator.Pending.Remove(view);
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder Downloader(IDownloader downloader)
            {
                return this;
            }

            public Picasso Build()
            {
                return new Picasso(context);
            }
        }
    }

    public class RequestCreator : Java.Lang.Object
    {
        readonly Context context;
        readonly string url;
        readonly Java.IO.File file;
        readonly int resourceId;
        int placeholderId;
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ImageView, RequestCreator> Pending = new System.Runtime.CompilerServices.ConditionalWeakTable<ImageView, RequestCreator>();

        internal RequestCreator(Context context, string url, Java.IO.File file, int resourceId)
        {
            this.context = context;
            this.url = url;
            this.file = file;
            this.resourceId = resourceId;
        }

        bool HasImage
        {
            get { return url != null || file != null || resourceId != 0; }
        }

        public RequestCreator Placeholder(int placeholderResId)
        {
            placeholderId = placeholderResId;
            return this;
        }

        public void Into(ImageView target)
        {
            Into(target, null, null);
        }

        public void Into(ImageView target, Action onSuccess, Action onError)
        {
            if (placeholderId != 0)
            {
                target.SetImageResource(placeholderId);
            }
            if (!HasImage)
            {
                return;
            }
            Pending.AddOrUpdate(target, this);
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (!Pending.TryGetValue(target, out var pending) || pending != this)
                {
                    return;
                }
                Pending.Remove(target);
                if (file != null && !file.Exists())
                {
                    onError?.Invoke();
                    return;
                }
                if (resourceId != 0)
                {
                    target.SetImageResource(resourceId);
                }
                else
                {
                    target.SetImageURI(file != null ? Android.Net.Uri.FromFile(file) : Android.Net.Uri.Parse(url));
                }
                onSuccess?.Invoke();
            });
        }

        public void Into(ITarget target)
        {
            target.OnPrepareLoad(placeholderId != 0 ? context.Resources.GetDrawable(placeholderId) : null);
            if (!HasImage)
            {
                return;
            }
            new Handler(Looper.MainLooper).Post(() =>
            {
                var bitmap = file != null ? BitmapFactory.DecodeFile(file.Path) : null;
                if (bitmap != null)
                {
                    target.OnBitmapLoaded(bitmap, Picasso.LoadedFrom.Disk);
                }
                else
                {
                    target.OnBitmapFailed(null);
                }
            });
        }
    }
}

namespace Bumptech.Glide
{
    public class Glide : Java.Lang.Object
    {
        public static RequestManager With(Context context)
        {
            return new RequestManager();
        }
    }

    public class RequestManager : Java.Lang.Object
    {
        public RequestBuilder Load(int resourceId)
        {
            return new RequestBuilder(resourceId);
        }
    }

    public class RequestBuilder : Java.Lang.Object
    {
        readonly int resourceId;

        internal RequestBuilder(int resourceId)
        {
            this.resourceId = resourceId;
        }

        public void Into(ImageView view)
        {
            new Handler(Looper.MainLooper).Post(() => view.SetImageResource(resourceId));
        }
    }
}
