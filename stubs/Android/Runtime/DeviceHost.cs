// The device-facing surface of the Android stand-in (Mono.Android is not served by NuGet here): what the device
// program (stubs/Device) and the tests use to start the app, pump its main loop, read its screen (activity stack,
// dialogs, context menu, last toast, views and their resource ids) and act on it. It also keeps what Android's
// system services would: the activity stack, running services, registered receivers and granted permissions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
    public static class DeviceHost
    {
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<Exception> crashes = new List<Exception>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();
        static readonly HashSet<string> granted = new HashSet<string>();
        static readonly Dictionary<int, Notification> notifications = new Dictionary<int, Notification>();
        static readonly string[] dangerousPermissions =
        {
            "android.permission.CAMERA", "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE",
            "android.permission.ACCESS_FINE_LOCATION", "android.permission.ACCESS_COARSE_LOCATION", "android.permission.RECORD_AUDIO",
            "android.permission.READ_CALENDAR", "android.permission.WRITE_CALENDAR", "android.permission.READ_CONTACTS",
            "android.permission.CALL_PHONE", "android.permission.READ_PHONE_STATE",
        };
        static string dataFolder;
        static int startId;

        // ---- the app and its data folder ----

        // The app's data folder (files, cache, shared_prefs, sdcard); set before Start.
        public static string DataFolder
        {
            get => dataFolder ?? (dataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "eventapp-device"));
            set => dataFolder = value;
        }

        // The assembly of the app's Application class: its Resource class and embedded resource files.
        public static Assembly AppAssembly { get; set; }

        public static Application Application { get; private set; }

        public static string PackageName => "com." + (AppAssembly?.GetName().Name ?? "app").ToLowerInvariant();

        public static Version AppVersion => AppAssembly?.GetName().Version ?? new Version(1, 0);

        // Whether the device has a network connection (ConnectivityManager reports it); a change is broadcast, as
        // Android does.
        public static bool NetworkConnected
        {
            get { return networkConnected; }
            set
            {
                if (networkConnected == value)
                    return;
                networkConnected = value;
                SendBroadcast(new Intent(Android.Net.ConnectivityManager.ConnectivityAction));
            }
        }

        static bool networkConnected = true;

        // The phone's time zone (an IANA id such as America/New_York) is changed; Android broadcasts the change.
        public static void SetTimeZone(string id)
        {
            System.Environment.SetEnvironmentVariable("TZ", id);
            TimeZoneInfo.ClearCachedData();
            SendBroadcast(new Intent(Intent.ActionTimezoneChanged));
        }

        internal static Java.IO.File DataFolderFile(string path)
        {
            var full = System.IO.Path.Combine(DataFolder, path);
            System.IO.Directory.CreateDirectory(full);
            return new Java.IO.File(full);
        }

        // Starts the app of the given assembly as Android does: the thread that calls this becomes the main thread;
        // the [Application] class is made through its (IntPtr, JniHandleOwnership) constructor and gets OnCreate,
        // then the MainLauncher activity is launched (it runs when the loop is pumped); a link the app is opened with
        // is the launch intent's data.
        public static Application Start(Assembly appAssembly, bool launch = true, string link = null)
        {
            Reset();
            AppAssembly = appAssembly;
            var appType = appAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            Application = appType == null ? new Application()
                : (Application)Activator.CreateInstance(appType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
            Application.OnCreate();
            if (launch)
            {
                var launcher = appAssembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                var intent = new Intent(Intent.ActionMain);
                intent.AddCategory(Intent.CategoryLauncher);
                intent.AddFlags(ActivityFlags.NewTask);
                intent.SetClass(Application, launcher);
                if (link != null)
                    intent.SetAction(Intent.ActionView).SetData(Android.Net.Uri.Parse(link));
                StartActivity(Application, intent, -1, null);
            }
            return Application;
        }

        static void Reset()
        {
            Looper.MainLooper.BindToCurrentThread();
            Looper.MainLooper.Clear();
            activities.Clear();
            dialogs.Clear();
            crashes.Clear();
            services.Clear();
            receivers.Clear();
            granted.Clear();
            notifications.Clear();
            Menu = null;
            LastToast = null;
            LastExternalIntent = null;
        }

        // ---- the main loop ----

        public static void Post(Action action) => Looper.MainLooper.Post(action);

        // Runs what is due on the main loop (call it from the thread that called Start); returns how many ran.
        public static int RunDue() => Looper.MainLooper.RunDue();

        // Waits up to the given milliseconds for something to be posted to the main loop.
        public static void WaitForPost(int millis) => Looper.MainLooper.WaitForPost(millis);

        // Milliseconds until the next queued item is due (0: now), or null when nothing is queued.
        public static long? NextDueIn => Looper.MainLooper.NextDueIn();

        // What the app threw on the main loop (Android would have shown "the app has stopped").
        public static IReadOnlyList<Exception> Crashes => crashes;

        internal static void ReportCrash(Exception ex)
        {
            crashes.Add(ex);
            Console.Error.WriteLine("FATAL EXCEPTION: main\n" + ex);
        }

        // ---- the screen ----

        public static IReadOnlyList<Activity> Activities => activities;

        public static Activity CurrentActivity => activities.LastOrDefault();

        public static IReadOnlyList<Dialog> Dialogs => dialogs;

        public static ContextMenu Menu { get; private set; }

        // The last toast shown; the device clears it once it has printed it, so that each toast prints.
        public static string LastToast { get; set; }

        // The last intent that no activity of the app handles (a browser, dialer, mail or share target).
        public static Intent LastExternalIntent { get; private set; }

        internal static IWindowManager WindowManager { get; } = new Android.Views.WindowManager();

        // The notifications posted and not yet opened or cancelled, by id.
        public static IReadOnlyDictionary<int, Notification> Notifications => notifications;

        // Opening a notification sends its content intent (and takes it away if it cancels itself).
        public static void OpenNotification(int id)
        {
            var notification = notifications[id];
            if (notification.AutoCancel)
                notifications.Remove(id);
            notification.ContentIntent?.Send();
        }

        // The alarms set and not yet gone off: when (milliseconds since 1970) and the intent each sends.
        public static IEnumerable<(long TriggerAtMillis, Intent Intent)> Alarms => AlarmManager.Alarms.Select(a => (a.TriggerAtMillis, a.Operation.Intent));

        internal static void PostNotification(int id, Notification notification) => notifications[id] = notification;

        internal static void CancelNotification(int id) => notifications.Remove(id);

        internal static void ShowToast(string text) => LastToast = text;

        internal static void ShowDialog(Dialog dialog)
        {
            if (!dialogs.Contains(dialog))
                dialogs.Add(dialog);
        }

        internal static void HideDialog(Dialog dialog) => dialogs.Remove(dialog);

        internal static void ShowMenu(ContextMenu menu) => Menu = menu;

        public static void ChooseMenuItem(int index)
        {
            var menu = Menu;
            Menu = null;
            menu.OnSelected(menu.Items[index]);
        }

        // The back key: the open menu or dialog first, then the current activity.
        public static void Back()
        {
            if (Menu != null)
                Menu = null;
            else if (dialogs.Count > 0)
                dialogs[dialogs.Count - 1].Back();
            else
                CurrentActivity?.OnKeyUp(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back));
        }

        // ---- views ----

        // The resource name of a view id ("btnLogin"), from the app's Resource class.
        public static string IdName(int id) => id == View.NoId ? null : ResourceTable.Name(id);

        // A group's children; lists, grids, recycler views and pagers make their item views from their adapters
        // (a pager shows its current page only).
        public static IReadOnlyList<View> Children(View view)
        {
            if (view is AndroidX.ViewPager.Widget.ViewPager pager)
                return pager.CurrentPageView == null ? new View[0] : new[] { pager.CurrentPageView };
            if (!(view is ViewGroup group))
                return new View[0];
            group.EnsureLayout();
            return group.Children.ToArray();
        }

        // A tap on a view: a link in its text, else the nearest clickable view from it up acts (a row of a list makes an
        // item click).
        public static bool Tap(View view)
        {
            // a text whose links the movement method follows: the tap is on its (first) link
            if (view is TextView text && text.MovementMethod is Android.Text.Method.LinkMovementMethod && text.TextFormatted is Android.Text.ISpanned spanned)
            {
                var link = spanned.GetSpans(0, spanned.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.ClickableSpan))).FirstOrDefault() as Android.Text.Style.ClickableSpan;
                if (link != null)
                {
                    link.OnClick(view);
                    return true;
                }
            }
            for (var target = view; target != null; target = target.Parent as View)
            {
                if (target.Parent is AdapterView list && !target.HasClickHandlers)
                {
                    int position = list.IndexOfChild(target);
                    return list.PerformItemClick(target, position, list.RawAdapter.GetItemId(position));
                }
                if (target.HasClickHandlers || target.Clickable)
                    return target.Enabled && target.PerformClick();
            }
            return false;
        }

        // A long press opens the context menu of the view (or of the list whose row it is) registered for one.
        public static bool LongPress(View view)
        {
            for (var target = view; target != null && CurrentActivity != null; target = target.Parent as View)
            {
                if (target.Parent is AdapterView list)
                {
                    int position = list.IndexOfChild(target);
                    return CurrentActivity.OpenContextMenu(list, new AdapterView.AdapterContextMenuInfo(target, position, list.RawAdapter.GetItemId(position)));
                }
                if (CurrentActivity.OpenContextMenu(target, null))
                    return true;
            }
            return false;
        }

        // Typing into a text field: it takes the focus and its watchers and TextChanged handlers see the new text.
        public static void TypeText(TextView view, string text)
        {
            view.RequestFocus();
            view.Text = text;
        }

        // The n-th item of a list, grid, recycler view or pager's page: clicked as a tap on its row would be.
        public static bool ClickItem(View list, int position)
        {
            var row = Children(list).ElementAtOrDefault(position);
            if (row == null)
                return false;
            if (list is AdapterView adapterView)
                return adapterView.PerformItemClick(row, position, adapterView.RawAdapter.GetItemId(position));
            return Tap(row);
        }

        // Sliding a seek bar to a value: a touch goes down on it, moves to the value and lets go.
        public static void Slide(Android.Widget.SeekBar bar, int progress)
        {
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Move, MotionEventActions.Up })
                bar.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, progress, 0, 0));
        }

        // Dragging a row of a recycler view to another place, where the list lets its rows be moved (ranking).
        public static bool DragItem(View list, int from, int to)
        {
            return list is AndroidX.RecyclerView.Widget.RecyclerView recycler
                && AndroidX.RecyclerView.Widget.ItemTouchHelper.Attached.TryGetValue(recycler, out var helper)
                && helper.Drag(recycler, from, to);
        }

        // ---- activities ----

        internal static void StartActivity(Context from, Intent intent, int requestCode, Activity resultTo, Android.App.Fragment resultFragment = null)
        {
            var caller = from as Activity;
            Post(() => Launch(caller, new Intent(intent), requestCode, resultTo, resultFragment));
        }

        static void Launch(Activity caller, Intent intent, int requestCode, Activity resultTo, Android.App.Fragment resultFragment)
        {
            var type = intent.Component?.Type;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                // no activity of the app handles it: nothing on this device does, the caller gets "canceled"
                LastExternalIntent = intent;
                if (requestCode >= 0)
                    DeliverResult(resultTo, resultFragment, requestCode, Result.Canceled, null);
                return;
            }
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var flags = intent.Flags;
            var launchMode = attribute?.LaunchMode ?? LaunchMode.Multiple;
            bool singleTop = flags.HasFlag(ActivityFlags.SingleTop) || launchMode == LaunchMode.SingleTop;
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
            {
                foreach (var old in activities.ToArray())
                    FinishNow(old, false);
            }
            var existing = activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if (existing != null && (flags.HasFlag(ActivityFlags.ClearTop) || launchMode == LaunchMode.SingleTask))
            {
                foreach (var above in activities.Skip(activities.IndexOf(existing) + 1).ToArray())
                    FinishNow(above, false);
                if (singleTop || launchMode == LaunchMode.SingleTask)
                {
                    NewIntent(existing, intent);
                    return;
                }
                FinishNow(existing, false);
            }
            else if (singleTop && CurrentActivity != null && CurrentActivity.GetType() == type)
            {
                NewIntent(CurrentActivity, intent);
                return;
            }
            var previous = CurrentActivity;
            if (previous != null && previous.LifecycleState == Activity.State.Resumed)
                previous.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.RequestCode = requestCode;
            activity.ResultTo = resultTo;
            activity.ResultFragment = resultFragment;
            activity.Attach(Application);
            activities.Add(activity);
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                activity.PerformResume();
            }
            if (previous != null && activities.Contains(previous))
            {
                if (previous.LifecycleState == Activity.State.Paused)
                    previous.PerformStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true || previous.Intent?.Flags.HasFlag(ActivityFlags.NoHistory) == true)
                    FinishNow(previous, false);
            }
        }

        static void NewIntent(Activity activity, Intent intent)
        {
            bool resumed = activity.LifecycleState == Activity.State.Resumed;
            if (resumed)
                activity.PerformPause();
            activity.PerformNewIntent(intent);
            if (activity.LifecycleState == Activity.State.Stopped)
                activity.PerformStart();
            activity.PerformResume();
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            Post(() => FinishNow(activity, true));
        }

        internal static void FinishAll()
        {
            foreach (var activity in activities.ToArray())
                Finish(activity);
        }

        static void FinishNow(Activity activity, bool resumeNext)
        {
            if (!activities.Contains(activity))
                return;
            activity.IsFinishing = true;
            bool wasTop = activity == CurrentActivity;
            if (activity.LifecycleState == Activity.State.Resumed)
                activity.PerformPause();
            activities.Remove(activity);
            foreach (var dialog in dialogs.Where(d => d.Context == activity).ToArray())
                dialogs.Remove(dialog);
            if (activity.RequestCode >= 0 && activities.Contains(activity.ResultTo))
                DeliverResult(activity.ResultTo, activity.ResultFragment, activity.RequestCode, activity.ResultCode, activity.ResultData);
            var next = CurrentActivity;
            if (wasTop && resumeNext && next != null && next.LifecycleState != Activity.State.Resumed)
            {
                if (next.LifecycleState == Activity.State.Stopped)
                    next.PerformStart();
                next.PerformResume();
            }
            if (activity.LifecycleState == Activity.State.Paused || activity.LifecycleState == Activity.State.Started)
                activity.PerformStop();
            if (activity.LifecycleState != Activity.State.Initialized)
                activity.PerformDestroy();
        }

        static void DeliverResult(Activity activity, Android.App.Fragment fragment, int requestCode, Result resultCode, Intent data)
        {
            if (fragment != null)
                fragment.OnActivityResult(requestCode, resultCode, data);
            else
                activity?.PerformActivityResult(requestCode, resultCode, data);
        }

        // ---- permissions ----

        internal static Permission CheckPermission(string permission) =>
            !dangerousPermissions.Contains(permission) || granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        // The device's user grants what the app asks for; the answer comes on the main loop.
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode, Android.App.Fragment fragment = null)
        {
            Post(() =>
            {
                foreach (var permission in permissions)
                    granted.Add(permission);
                var results = permissions.Select(p => Permission.Granted).ToArray();
                if (fragment != null)
                    fragment.OnRequestPermissionsResult(requestCode, permissions, results);
                else
                    activity.PerformRequestPermissionsResult(requestCode, permissions, results);
            });
        }

        // ---- services and broadcasts ----

        internal static Java.Lang.Object GetSystemService(Context context, string name)
        {
            switch (name)
            {
                case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
                case Context.WindowService: return (Java.Lang.Object)WindowManager;
                case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case Context.LayoutInflaterService: return LayoutInflater.From(context);
                case Context.ActivityService: return new ActivityManager();
                case Context.DownloadService: return new DownloadManager();
                case Context.AccessibilityService: return new Android.Views.Accessibility.AccessibilityManager();
                case Context.AppOpsService: return new AppOpsManager();
                case Context.AlarmService: return new AlarmManager();
                case Context.NotificationService: return new NotificationManager();
                default: return null;
            }
        }

        static Service RunningService(Intent intent)
        {
            var type = intent.Component?.Type;
            if (type == null)
                return null;
            if (!services.TryGetValue(type, out var service))
            {
                service = (Service)Activator.CreateInstance(type, true);
                service.Attach(Application);
                services[type] = service;
                service.OnCreate();
            }
            return service;
        }

        internal static IEnumerable<Type> RunningServiceTypes => services.Keys.ToArray();

        internal static void StartService(Intent intent) => Post(() => RunningService(intent)?.OnStartCommand(intent, StartCommandFlags.None, ++startId));

        // A job intent service's work runs off the main loop, as Android's job scheduler runs it.
        internal static void EnqueueWork(Type type, Intent work)
        {
            work.SetClass(Application, type);
            Post(() =>
            {
                var service = (AndroidX.Core.App.JobIntentService)RunningService(work);
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        service.HandleWork(work);
                    }
                    catch (Exception ex)
                    {
                        Post(() => ReportCrash(ex));
                    }
                });
            });
        }

        internal static bool StopService(Intent intent)
        {
            var type = intent.Component?.Type;
            if (type == null || !services.TryGetValue(type, out var service))
                return false;
            services.Remove(type);
            Post(service.OnDestroy);
            return true;
        }

        internal static void RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter) => receivers.Add((context, receiver, filter));

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
        }

        // Delivers a broadcast to the receivers registered for its action, to the app's manifest receivers whose
        // intent filters name it, or to the receiver class it names.
        public static void SendBroadcast(Intent intent)
        {
            Post(() =>
            {
                var explicitType = intent.Component?.Type;
                if (explicitType != null)
                {
                    if (typeof(BroadcastReceiver).IsAssignableFrom(explicitType))
                        ((BroadcastReceiver)Activator.CreateInstance(explicitType, true)).OnReceive(Application, intent);
                    return;
                }
                foreach (var registered in receivers.Where(r => r.Filter.HasAction(intent.Action)).ToArray())
                    registered.Receiver.OnReceive(registered.Context, intent);
                foreach (var type in AppAssembly?.GetTypes() ?? new Type[0])
                {
                    if (typeof(BroadcastReceiver).IsAssignableFrom(type) && type.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                        && type.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)))
                        ((BroadcastReceiver)Activator.CreateInstance(type, true)).OnReceive(Application, intent);
                }
            });
        }
    }
}
