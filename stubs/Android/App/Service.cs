// Stand-in for Mono.Android's Android.App.Service and ActivityManager (not served by NuGet here): the device creates a
// service when an intent starts it (see Android.Runtime.DeviceHost) and runs OnCreate, OnStartCommand and OnDestroy;
// the activity manager tells whether the app is in the foreground.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        None = 0,
        Redelivery = 1,
        Retry = 2,
    }

    public abstract class Service : ContextWrapper
    {
        protected Service() : base((Context)null)
        {
        }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
        public abstract IBinder OnBind(Intent intent);

        public void StopSelf() => DeviceHost.StopService(new Intent(this, GetType()));
    }

    public enum Importance
    {
        Foreground = 100,
        Cached = 400,
    }

    public class ActivityManager : Java.Lang.Object
    {
        public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo>
        {
            new RunningAppProcessInfo
            {
                Importance = DeviceHost.CurrentActivity != null && DeviceHost.CurrentActivity.LifecycleState == Activity.State.Resumed ? Importance.Foreground : Importance.Cached,
                PkgList = new[] { DeviceHost.PackageName },
            },
        };

        public IList<RunningTaskInfo> GetRunningTasks(int maxNum)
        {
            var top = DeviceHost.CurrentActivity;
            var tasks = new List<RunningTaskInfo>();
            if (top != null)
                tasks.Add(new RunningTaskInfo { TopActivity = new ComponentName(top, top.GetType()) });
            return tasks;
        }

        public IList<RunningServiceInfo> GetRunningServices(int maxNum)
        {
            var list = new List<RunningServiceInfo>();
            foreach (var type in DeviceHost.RunningServiceTypes)
                list.Add(new RunningServiceInfo { Service = new ComponentName(DeviceHost.Application, type) });
            return list;
        }

        public class RunningServiceInfo : Java.Lang.Object
        {
            public ComponentName Service { get; set; }
        }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
            public IList<string> PkgList { get; set; }
        }

        public class RunningTaskInfo : Java.Lang.Object
        {
            public ComponentName TopActivity { get; set; }
        }
    }
}

namespace Android.App
{
    public enum AppOpsManagerMode
    {
        Allowed = 0,
        Ignored = 1,
    }

    public class AppOpsManager : Java.Lang.Object
    {
        public AppOpsManagerMode CheckOpNoThrow(string op, int uid, string packageName) => AppOpsManagerMode.Allowed;
    }

    // Downloads what it is given into the folder the request names, off the main loop.
    public class DownloadManager : Java.Lang.Object
    {
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        static long nextId;

        public long Enqueue(Request request)
        {
            long id = System.Threading.Interlocked.Increment(ref nextId);
            System.Threading.Tasks.Task.Run(async () =>
            {
                var bytes = await client.GetByteArrayAsync(request.Uri.ToString());
                System.IO.File.WriteAllBytes(request.Destination ?? System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path, request.Uri.LastPathSegment ?? "download"), bytes);
            });
            return id;
        }

        public class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            internal Android.Net.Uri Uri { get; }
            internal string Destination { get; private set; }

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                Destination = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(dirType).Path, subPath);
                return this;
            }

            public Request SetTitle(string title) => this;
            public void AllowScanningByMediaScanner() { }
            public Request SetDescription(string description) => this;
            public Request SetMimeType(string mimeType) => this;
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request AddRequestHeader(string header, string value) => this;
        }
    }

    public enum DownloadVisibility
    {
        Visible = 0,
        VisibleNotifyCompleted = 1,
    }
}
