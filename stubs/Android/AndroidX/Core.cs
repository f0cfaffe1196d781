// Stand-in for AndroidX.Core (not served by NuGet here): the compat helpers the app calls, on the device's activities
// and resources, and JobIntentService, whose work the device runs off the main loop.
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => activity.ShouldShowRequestPermissionRationale(permission);
    }

    public abstract class JobIntentService : Service
    {
        protected JobIntentService()
        {
        }

        protected JobIntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected abstract void OnHandleWork(Intent work);

        internal void HandleWork(Intent work) => OnHandleWork(work);

        public override IBinder OnBind(Intent intent) => null;

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work) => DeviceHost.EnqueueWork(cls.Type, work);

        public static void EnqueueWork(Context context, Type type, int jobId, Intent work) => DeviceHost.EnqueueWork(type, work);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }

    // Content URIs for the app's own files ("content://<authority>/<path under the data folder>").
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var relative = System.IO.Path.GetRelativePath(DeviceHost.DataFolder, file.AbsolutePath).Replace('\\', '/');
            return Android.Net.Uri.Parse("content://" + authority + "/" + relative);
        }
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id);
    }
}
