// Stand-in for the Android side of the Forms libraries (not served by NuGet here): their Init calls, the
// permission requests of Plugin.Permissions (asked of the device through the current activity), Rg.Plugins.Popup's
// back key, and Plugin.Media on a device with no camera and no photo gallery.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidPermission = Android.Content.PM.Permission;
using Android.OS;
using Plugin.Permissions.Abstractions;

namespace FFImageLoading.Forms.Droid
{
    public static class CachedImageRenderer
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    // The stand-in scanner asks for no permission of its own, so no request of it waits for an answer.
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
        }
    }
}

namespace Rg.Plugins.Popup
{
    using Rg.Plugins.Popup.Services;

    public static class Popup
    {
        public static Context Context { get; private set; }

        public static void Init(Context context, Bundle bundle)
        {
            Context = context;
        }

        // The back key closes the top popup (unless the popup handles it); with no popup it goes to the handler.
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count == 0)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!popups[popups.Count - 1].SendBackButtonPressed())
            {
                PopupNavigation.Instance.PopAsync();
            }
            return true;
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation : IPermissions
    {
        readonly Dictionary<int, TaskCompletionSource<PermissionStatus>> requests = new Dictionary<int, TaskCompletionSource<PermissionStatus>>();
        int lastRequestCode = 2400;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        static string[] AndroidPermissions(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera:
                    return new[] { "android.permission.CAMERA" };
                case Permission.Photos:
                case Permission.Storage:
                    return new[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" };
                default:
                    return new string[0];
            }
        }

        static Activity Activity
        {
            get { return Xamarin.Forms.Platform.Android.ContextExtensions.GetActivity(Xamarin.Forms.Forms.Context); }
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            var granted = AndroidPermissions(new T().Permission).All(p => Activity.CheckSelfPermission(p) == AndroidPermission.Granted);
            return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            var request = new TaskCompletionSource<PermissionStatus>();
            int requestCode;
            lock (requests)
            {
                requestCode = ++lastRequestCode;
                requests[requestCode] = request;
            }
            Activity.RequestPermissions(AndroidPermissions(new T().Permission), requestCode);
            return request.Task;
        }

        // The device's answer to a request: granted when all its permissions are.
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
            TaskCompletionSource<PermissionStatus> request;
            lock (requests)
            {
                if (!requests.TryGetValue(requestCode, out request))
                {
                    return;
                }
                requests.Remove(requestCode);
            }
            request.TrySetResult(grantResults.All(r => r == AndroidPermission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    // The stand-in device has no camera and no photo gallery: nothing can be taken or picked.
    public class MediaImplementation : IMedia
    {
        public bool IsCameraAvailable
        {
            get { return false; }
        }

        public bool IsTakePhotoSupported
        {
            get { return false; }
        }

        public bool IsPickPhotoSupported
        {
            get { return false; }
        }

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return Task.FromResult<MediaFile>(null);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }
    }
}
