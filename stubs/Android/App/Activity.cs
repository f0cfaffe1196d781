// Stand-in for Mono.Android's Android.App.Application and Activity (not served by NuGet here): the device creates the
// application, then runs each activity's lifecycle (OnCreate, OnStart, OnResume, OnPause, OnStop, OnDestroy) as the
// activity stack changes (see Android.Runtime.DeviceHost); the content view is built from the layout XML.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() : base((Context)null)
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static Context Context => DeviceHost.Application;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Remove(callback);

        internal void ForEachCallback(Action<IActivityLifecycleCallbacks> action)
        {
            foreach (var callback in callbacks.ToArray())
                action(callback);
        }

        public interface IActivityLifecycleCallbacks : Java.Lang.IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base((Context)null)
        {
        }

        public ContextThemeWrapper(Context context, int themeResId) : base(context)
        {
        }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetTheme(int resid) { }
    }

    public class Activity : ContextThemeWrapper
    {
        internal enum State { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

        Window window;
        FragmentManager fragmentManager;
        internal readonly List<FragmentManager> FragmentManagers = new List<FragmentManager>();
        readonly List<(View View, IContextMenuContextMenuInfo Info)> contextMenuViews = new List<(View, IContextMenuContextMenuInfo)>();

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal State LifecycleState { get; private set; }
        internal int RequestCode { get; set; } = -1;
        internal Activity ResultTo { get; set; }
        internal Fragment ResultFragment { get; set; }
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }

        public Intent Intent { get; set; }
        public Window Window => window ?? (window = new Window(this));
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public IWindowManager WindowManager => DeviceHost.WindowManager;
        public bool IsFinishing { get; internal set; }
        public string Title { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public bool IsInPictureInPictureMode { get; private set; }

        public FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(this));

        protected virtual void OnCreate(Bundle savedInstanceState) => Called();
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() => Called();
        protected virtual void OnRestart() { }
        protected virtual void OnResume() => Called();
        protected virtual void OnPause() => Called();
        protected virtual void OnStop() => Called();
        protected virtual void OnDestroy() => Called();
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnUserLeaveHint() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        // The back key's release makes the back press, unless the activity takes it first.
        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
                return false;
            OnBackPressed();
            return true;
        }
        public virtual void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Configuration newConfig) { }
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnContextItemSelected(IMenuItem item) => false;
        public virtual bool DispatchPopulateAccessibilityEvent(Android.Views.Accessibility.AccessibilityEvent e) => false;

        // The base lifecycle methods mark that a subclass called through to them, as Android requires.
        bool called;
        void Called() => called = true;

        void Run(Action step, string name)
        {
            called = false;
            step();
            if (!called)
                throw new Android.Util.AndroidRuntimeException("Activity " + GetType().FullName + " did not call through to super." + name + "()");
        }

        public virtual void OnBackPressed() => Finish();

        internal void PerformCreate(Bundle savedInstanceState)
        {
            Run(() => OnCreate(savedInstanceState), "onCreate");
            LifecycleState = State.Created;
            DeviceHost.Application?.ForEachCallback(c => c.OnActivityCreated(this, savedInstanceState));
            OnPostCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            if (LifecycleState == State.Stopped)
                OnRestart();
            Run(OnStart, "onStart");
            LifecycleState = State.Started;
            DeviceHost.Application?.ForEachCallback(c => c.OnActivityStarted(this));
            foreach (var manager in FragmentManagers.ToArray())
                manager.HostStateChanged();
        }

        internal void PerformResume()
        {
            Run(OnResume, "onResume");
            LifecycleState = State.Resumed;
            DeviceHost.Application?.ForEachCallback(c => c.OnActivityResumed(this));
            foreach (var manager in FragmentManagers.ToArray())
                manager.HostStateChanged();
            OnWindowFocusChanged(true);
        }

        internal void PerformPause()
        {
            foreach (var manager in FragmentManagers.ToArray())
                manager.HostStateChanged(State.Paused);
            Run(OnPause, "onPause");
            LifecycleState = State.Paused;
            DeviceHost.Application?.ForEachCallback(c => c.OnActivityPaused(this));
        }

        internal void PerformStop()
        {
            foreach (var manager in FragmentManagers.ToArray())
                manager.HostStateChanged(State.Stopped);
            Run(OnStop, "onStop");
            LifecycleState = State.Stopped;
            DeviceHost.Application?.ForEachCallback(c => c.OnActivityStopped(this));
        }

        internal void PerformDestroy()
        {
            foreach (var manager in FragmentManagers.ToArray())
                manager.HostStateChanged(State.Destroyed);
            Run(OnDestroy, "onDestroy");
            LifecycleState = State.Destroyed;
            DeviceHost.Application?.ForEachCallback(c => c.OnActivityDestroyed(this));
        }

        internal void PerformUserLeaving() => OnUserLeaveHint();
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) => OnRequestPermissionsResult(requestCode, permissions, grantResults);

        public virtual void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
        }

        public virtual void SetContentView(View view) => Window.SetContentView(view, null);

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);

        public virtual View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public override void StartActivity(Intent intent) => DeviceHost.StartActivity(this, intent, -1, null);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => DeviceHost.StartActivity(this, intent, requestCode, this);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish() => DeviceHost.Finish(this);

        public void FinishAffinity() => DeviceHost.FinishAll();

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public bool RequestWindowFeature(WindowFeatures featureId) => Window.RequestFeature(featureId);

        // The device grants what the app asks for; the answer comes on the main loop, as Android's does.
        public void RequestPermissions(string[] permissions, int requestCode) => DeviceHost.RequestPermissions(this, permissions, requestCode);

        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public void RegisterForContextMenu(View view)
        {
            contextMenuViews.Add((view, null));
        }

        // A long press on a registered view (or an item of a registered list) opens its context menu.
        internal bool OpenContextMenu(View view, IContextMenuContextMenuInfo info)
        {
            if (!contextMenuViews.Exists(v => v.View == view))
                return false;
            var menu = new ContextMenu(info, OnContextItemSelected);
            OnCreateContextMenu(menu, view, info);
            if (menu.Size() > 0)
                DeviceHost.ShowMenu(menu);
            return true;
        }

        public bool EnterPictureInPictureMode(PictureInPictureParams @params)
        {
            IsInPictureInPictureMode = true;
            OnPictureInPictureModeChanged(true, Resources.Configuration);
            return true;
        }
    }

    public class PictureInPictureParams : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder SetAspectRatio(Android.Util.Rational aspectRatio) => this;
            public PictureInPictureParams Build() => new PictureInPictureParams();
        }
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message)
        {
        }
    }

    public sealed class Rational : Java.Lang.Object
    {
        public Rational(int numerator, int denominator)
        {
        }
    }
}
