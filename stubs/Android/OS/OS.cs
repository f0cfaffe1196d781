// Stand-in for Mono.Android's Android.OS (not served by NuGet here): Bundle keeps values, Build describes the device
// (Android 10), Environment's folders lie under the app's data folder, and Looper/Handler run on the one main loop
// that the device pumps (see Android.Runtime.DeviceHost).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object, IParcelable
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            PutAll(other);
        }

        public void PutAll(Bundle other)
        {
            if (other == null)
                return;
            foreach (var pair in other.Values)
                Values[pair.Key] = pair.Value;
        }

        public bool ContainsKey(string key) => Values.ContainsKey(key);
        public void Remove(string key) => Values.Remove(key);
        public bool IsEmpty => Values.Count == 0;
        public int Size() => Values.Count;
        public Java.Lang.Object Get(string key) => Java.Lang.Object.FromValue(Get<object>(key, null));

        internal void Put(string key, object value) => Values[key] = value;

        internal T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;
        }

        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);

        public string GetString(string key) => Get<string>(key, null);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public long GetLong(string key) => Get(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key, defaultValue);
        public bool GetBoolean(string key) => Get(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
        public double GetDouble(string key) => Get(key, 0d);
        public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
        public string[] GetStringArray(string key) => Get<string[]>(key, null);
    }

    public interface IParcelable : Java.Lang.IJavaObject
    {
    }

    public interface IBinder : Java.Lang.IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public enum BuildVersionCodes
    {
        IceCreamSandwich = 14,
        JellyBeanMr1 = 17,
        KitkatWatch = 20,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
    }

    public static class Build
    {
        public static string Model => "Device";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
            public static string Sdk => ((int)SdkInt).ToString();
            public static string Release => "10";
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File ExternalStorageDirectory => DeviceHost.DataFolderFile("sdcard");

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory, type);
    }

    public static class Process
    {
        public static int MyUid() => 10001;
    }

    public static class SystemClock
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static long UptimeMillis() => clock.ElapsedMilliseconds;
    }

    // The main loop: one queue of due actions, posted from any thread, run by the thread that pumps it.
    public sealed class Looper : Java.Lang.Object
    {
        sealed class Item
        {
            public long Due;
            public long Seq;
            public Action Action;
            public object Token;
        }

        static readonly Looper main = new Looper();
        readonly List<Item> queue = new List<Item>();
        long seq;
        int threadId = -1;

        Looper()
        {
        }

        public static Looper MainLooper => main;

        public static Looper MyLooper() => main.IsCurrentThread ? main : null;

        internal bool IsCurrentThread => threadId == -1 || threadId == Thread.CurrentThread.ManagedThreadId;

        internal void BindToCurrentThread()
        {
            threadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainLoopSynchronizationContext());
        }

        internal void Post(Action action, long delayMillis = 0, object token = null)
        {
            lock (queue)
            {
                queue.Add(new Item { Due = SystemClock.UptimeMillis() + Math.Max(0, delayMillis), Seq = seq++, Action = action, Token = token });
                Monitor.PulseAll(queue);
            }
        }

        // Sleeps until an action is posted or the time has passed, unless one is due now (as Android's looper waits).
        internal void WaitForPost(int millis)
        {
            lock (queue)
            {
                if (!queue.Exists(i => i.Due <= SystemClock.UptimeMillis()))
                    Monitor.Wait(queue, millis);
            }
        }

        internal void Clear()
        {
            lock (queue)
                queue.Clear();
        }

        internal void Remove(object token)
        {
            lock (queue)
            {
                queue.RemoveAll(i => ReferenceEquals(i.Token, token));
            }
        }

        // Runs what is due now, including what those actions post for now; returns how many ran.
        internal int RunDue()
        {
            int count = 0;
            while (true)
            {
                Item next = null;
                lock (queue)
                {
                    long now = SystemClock.UptimeMillis();
                    foreach (var item in queue)
                    {
                        if (item.Due <= now && (next == null || item.Due < next.Due || (item.Due == next.Due && item.Seq < next.Seq)))
                            next = item;
                    }
                    if (next == null)
                        return count;
                    queue.Remove(next);
                }
                count++;
                try
                {
                    next.Action();
                }
                catch (Exception ex)
                {
                    DeviceHost.ReportCrash(ex);
                }
            }
        }

        // Milliseconds until the next queued action is due (0 if one is due now), or null if the queue is empty.
        internal long? NextDueIn()
        {
            lock (queue)
            {
                if (queue.Count == 0)
                    return null;
                long due = long.MaxValue;
                foreach (var item in queue)
                    due = Math.Min(due, item.Due);
                return Math.Max(0, due - SystemClock.UptimeMillis());
            }
        }
    }

    sealed class MainLoopSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => Looper.MainLooper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Looper.MainLooper.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        public Handler() : this(Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            this.looper = looper ?? Looper.MainLooper;
        }

        public Looper Looper => looper;

        public bool Post(Action action)
        {
            looper.Post(action, 0, this);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            looper.Post(action, delayMillis, this);
            return true;
        }
    }

    public enum ParcelFileMode
    {
        ReadOnly = 268435456,
    }

    public sealed class ParcelFileDescriptor : Java.Lang.Object
    {
        ParcelFileDescriptor(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
        {
            if (!file.Exists())
                throw new Java.IO.FileNotFoundException(file.Path);
            return new ParcelFileDescriptor(file.Path);
        }

        public void Close()
        {
        }
    }
}
