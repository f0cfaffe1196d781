// Stand-in for Mono.Android's Android.Content (not served by NuGet here): contexts of the one app the device runs,
// intents with their extras, shared preferences stored for real in the app's data folder, receivers and services
// that the device delivers intents to (see Android.Runtime.DeviceHost).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string WindowService = "window";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string ActivityService = "activity";
        public const string DownloadService = "download";
        public const string AccessibilityService = "accessibility";
        public const string AppOpsService = "appops";
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual Context ApplicationContext => DeviceHost.Application;
        public virtual Resources Resources => Resources.App;
        public virtual string PackageName => DeviceHost.PackageName;
        public virtual Resources.Theme Theme => Resources.App.NewTheme();
        public virtual Looper MainLooper => Looper.MainLooper;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual Java.IO.File CacheDir => DeviceHost.DataFolderFile("cache");
        public virtual Java.IO.File GetExternalFilesDir(string type) => DeviceHost.DataFolderFile(type == null ? "sdcard/Android/data/files" : "sdcard/Android/data/files/" + type);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name) => DeviceHost.GetSystemService(this, name);

        // Android 10 refuses to start an activity from outside an activity unless it is a new task.
        public virtual void StartActivity(Intent intent)
        {
            if (!intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag. Is this really what you want?");
            DeviceHost.StartActivity(this, intent, -1, null);
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent intent)
        {
            DeviceHost.StartService(intent);
            return intent.Component;
        }

        public virtual bool StopService(Intent intent) => DeviceHost.StopService(intent);

        public virtual void SendBroadcast(Intent intent) => DeviceHost.SendBroadcast(intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            DeviceHost.RegisterReceiver(this, receiver, filter);
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => DeviceHost.UnregisterReceiver(receiver);

        public virtual Permission CheckCallingOrSelfPermission(string permission) => DeviceHost.CheckPermission(permission);

        public virtual Permission CheckSelfPermission(string permission) => DeviceHost.CheckPermission(permission);

        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) => new ConfigurationContext(this, overrideConfiguration);

        sealed class ConfigurationContext : ContextWrapper
        {
            readonly Resources resources;

            public ConfigurationContext(Context baseContext, Configuration configuration) : base(baseContext)
            {
                resources = new Resources(configuration);
            }

            public override Resources Resources => resources;
        }
    }

    public class ContextWrapper : Context
    {
        Context baseContext;

        public ContextWrapper(Context baseContext)
        {
            this.baseContext = baseContext;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context BaseContext => baseContext;

        protected virtual void AttachBaseContext(Context @base)
        {
            baseContext = @base;
        }

        internal void Attach(Context @base) => AttachBaseContext(@base);

        public override Resources Resources => baseContext != null && baseContext != this ? baseContext.Resources : base.Resources;

        public override void StartActivity(Intent intent)
        {
            if (baseContext != null && baseContext != this)
                baseContext.StartActivity(intent);
            else
                base.StartActivity(intent);
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        FromBackground = 4,
        RequireNonBrowser = 1024,
        MultipleTask = 134217728,
        NewTask = 268435456,
        SingleTop = 536870912,
        ClearTop = 67108864,
        ClearTask = 32768,
        NoHistory = 1073741824,
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type)
        {
            Type = type;
        }

        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            this.className = className;
        }

        readonly string className;
        public Type Type { get; }
        public string PackageName { get; } = DeviceHost.PackageName;
        public string ClassName => Type?.FullName ?? className;
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionTimeSet = "android.intent.action.TIME_SET";
        public const string ActionTimeTick = "android.intent.action.TIME_TICK";
        public const string ActionTimezoneChanged = "android.intent.action.TIMEZONE_CHANGED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";

        readonly Bundle extras = new Bundle();
        readonly List<string> categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Flags = other.Flags;
            Component = other.Component;
            extras.PutAll(other.extras);
            categories.AddRange(other.categories);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        public ICollection<string> Categories => categories;
        public Bundle Extras => extras.IsEmpty ? null : new Bundle(extras);

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }
        public Intent SetClass(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); return this; }
        public Intent SetClassName(string packageName, string className) { Component = new ComponentName(packageName, className); return this; }
        public ClipData ClipData { get; set; }

        public Intent PutExtras(Bundle bundle) { extras.PutAll(bundle); return this; }
        public void RemoveExtra(string name) { extras.Remove(name); }
        public Intent PutExtras(Intent src) { extras.PutAll(src.extras); return this; }
        public Intent PutExtra(string name, string value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, double value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable[] value) { extras.Put(name, value); return this; }

        public bool HasExtra(string name) => extras.ContainsKey(name);
        public string GetStringExtra(string name) => extras.Get<string>(name, null);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.Get(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => extras.Get(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => extras.Get(name, defaultValue);

        public ComponentName ResolveActivity(PackageManager packageManager) => Component ?? (Action != null ? new ComponentName("android", Action) : null);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            actions.Add(action);
        }

        public bool HasAction(string action) => actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IServiceConnection : Java.Lang.IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        ContentResolver()
        {
        }

        // file:// and the app's own content:// addresses (FileProvider's) are files under the data folder.
        public System.IO.Stream OpenInputStream(Android.Net.Uri uri)
        {
            string path = uri.Scheme == "content" ? System.IO.Path.Combine(DeviceHost.DataFolder, uri.Path.TrimStart('/')) : uri.Path;
            if (!System.IO.File.Exists(path))
                throw new Java.IO.FileNotFoundException(uri.ToString());
            return System.IO.File.OpenRead(path);
        }
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();

        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }

    public interface ISharedPreferences : Java.Lang.IJavaObject
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        bool GetBoolean(string key, bool defValue);
        bool Contains(string key);
        IDictionary<string, object> All { get; }
    }

    public interface ISharedPreferencesEditor : Java.Lang.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    // Preferences kept in <data folder>/shared_prefs/<name>.xml in Android's own format.
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string path;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        SharedPreferences(string path)
        {
            this.path = path;
            if (!System.IO.File.Exists(path))
                return;
            foreach (var element in XDocument.Load(path).Root.Elements())
            {
                string key = (string)element.Attribute("name");
                string value = (string)element.Attribute("value");
                switch (element.Name.LocalName)
                {
                    case "string": values[key] = element.Value; break;
                    case "int": values[key] = int.Parse(value); break;
                    case "long": values[key] = long.Parse(value); break;
                    case "boolean": values[key] = value == "true"; break;
                    case "float": values[key] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                }
            }
        }

        internal static SharedPreferences Open(string name)
        {
            var path = System.IO.Path.Combine(DeviceHost.DataFolderFile("shared_prefs").Path, name + ".xml");
            lock (open)
            {
                if (!open.TryGetValue(path, out var prefs))
                    open[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (values)
                return values.TryGetValue(key, out var value) && value is T t ? t : defValue;
        }

        public string GetString(string key, string defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public bool Contains(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (values)
                    return new Dictionary<string, object>(values);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Save(Dictionary<string, object> changes, bool clear)
        {
            lock (values)
            {
                if (clear)
                    values.Clear();
                foreach (var change in changes)
                {
                    if (change.Value == null)
                        values.Remove(change.Key);
                    else
                        values[change.Key] = change.Value;
                }
                var root = new XElement("map");
                foreach (var pair in values)
                {
                    switch (pair.Value)
                    {
                        case string s: root.Add(new XElement("string", new XAttribute("name", pair.Key), s)); break;
                        case int i: root.Add(new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", i))); break;
                        case long l: root.Add(new XElement("long", new XAttribute("name", pair.Key), new XAttribute("value", l))); break;
                        case bool b: root.Add(new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", b ? "true" : "false"))); break;
                        case float f: root.Add(new XElement("float", new XAttribute("name", pair.Key), new XAttribute("value", f.ToString(System.Globalization.CultureInfo.InvariantCulture)))); break;
                    }
                }
                new XDocument(root).Save(path);
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            bool clear;

            public Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            public bool Commit()
            {
                owner.Save(changes, clear);
                return true;
            }

            public void Apply() => Commit();
        }
    }

    public interface IDialogInterface : Java.Lang.IJavaObject
    {
        void Dismiss();
        void Cancel();
    }

    public interface IDialogInterfaceOnClickListener : Java.Lang.IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnDismissListener : Java.Lang.IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnCancelListener : Java.Lang.IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnKeyListener : Java.Lang.IJavaObject
    {
        bool OnKey(IDialogInterface dialog, Android.Views.Keycode keyCode, Android.Views.KeyEvent e);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4,
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16,
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenLayout = 256,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        FontScale = 1073741824,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; internal set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536,
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ComponentName Component { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        // What handles an intent: the activity it names, else the device's handler of implicit intents (browser,
        // dialer, share sheet), which takes any intent with an action (see DeviceHost.LastExternalIntent).
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var component = intent.ResolveActivity(this);
            return component == null ? new List<ResolveInfo>() : new List<ResolveInfo> { new ResolveInfo { Component = component } };
        }

        // Only this app is installed on the device.
        public Intent GetLaunchIntentForPackage(string packageName) => null;

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var version = DeviceHost.AppVersion;
            return new PackageInfo { VersionCode = version.Major * 10000 + version.Minor * 100 + Math.Max(version.Build, 0) };
        }
    }
}
