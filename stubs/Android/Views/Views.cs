// Stand-in for Mono.Android's Android.Views (not served by NuGet here): the window that holds an activity's or a
// dialog's content, the device's display, key and touch events, context menus, the input method (there is no
// on-screen keyboard on this device) and accessibility events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        readonly Android.Widget.FrameLayout content;

        internal Window(Context context)
        {
            Context = context;
            content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            var decor = new Android.Widget.FrameLayout(context);
            DecorView = decor;
            decor.AddView(content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public Context Context { get; }
        public View DecorView { get; }
        internal Android.Widget.FrameLayout Content => content;
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public WindowManagerFlags Flags { get; private set; }
        public int StatusBarColor { get; private set; }

        internal void SetContentView(View view, ViewGroup.LayoutParams layoutParams)
        {
            content.RemoveAllViews();
            content.AddView(view, layoutParams ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public View FindViewById(int id) => DecorView.FindViewById(id);

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetStatusBarColor(Color color) => StatusBarColor = color.ToArgb();
        public void SetSoftInputMode(SoftInput mode) { }
        public void SetLayout(int width, int height) { }
        public void SetBackgroundDrawable(Drawable drawable) => DecorView.Background = drawable;
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public GravityFlags Gravity { get; set; }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
        Fullscreen = 1024,
        TranslucentStatus = 67108864,
        DrawsSystemBarBackgrounds = int.MinValue,
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum SoftInput
    {
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        HideNavigation = 2,
        Fullscreen = 4,
        LayoutStable = 256,
        LayoutHideNavigation = 512,
        LayoutFullscreen = 1024,
        Immersive = 2048,
        ImmersiveSticky = 4096,
        LightStatusBar = 8192,
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Top = 48,
        Bottom = 80,
        Center = 17,
        Start = 8388611,
        End = 8388613,
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
        public void AddView(View view, ViewGroup.LayoutParams @params) { }
        public void RemoveView(View view) { }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.CopyFrom(DisplayMetrics.Device);
        public void GetRealMetrics(DisplayMetrics outMetrics) => outMetrics.CopyFrom(DisplayMetrics.Device);

        public void GetSize(Point outSize)
        {
            outSize.X = DisplayMetrics.Device.WidthPixels;
            outSize.Y = DisplayMetrics.Device.HeightPixels;
        }

        public void GetRealSize(Point outSize) => GetSize(outSize);

        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
        public int Width => DisplayMetrics.Device.WidthPixels;
        public int Height => DisplayMetrics.Device.HeightPixels;
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    // The device has no hardware keys: back and menu are on screen.
    public class ViewConfiguration : Java.Lang.Object
    {
        public static ViewConfiguration Get(Context context) => new ViewConfiguration();
        public bool HasPermanentMenuKey => false;
    }

    public static class KeyCharacterMap
    {
        public static bool DeviceHasKey(Keycode keyCode) => false;
    }

    public enum Keycode
    {
        Back = 4,
        Enter = 66,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
        }

        public KeyEventActions Action { get; }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            ActionMasked = action;
            X = x;
            Y = y;
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);

        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked { get; }
        public float X { get; }
        public float Y { get; }
        public float GetX() => X;
        public float GetY() => Y;
    }

    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        public GestureDetector(IOnGestureListener listener)
        {
            this.listener = listener;
        }

        // Down then up in one place is a tap.
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down: return listener.OnDown(e);
                case MotionEventActions.Up: return listener.OnSingleTapUp(e);
                default: return false;
            }
        }

        public interface IOnGestureListener : Java.Lang.IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
        }
    }

    public interface IMenuItem : Java.Lang.IJavaObject
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
    }

    public interface IMenu : Java.Lang.IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        int Size();
        IMenuItem GetItem(int index);
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(string title);
    }

    public interface IContextMenuContextMenuInfo : Java.Lang.IJavaObject
    {
    }

    // A menu shown on the device's screen (a view's context menu); its items can be chosen.
    public sealed class ContextMenu : Java.Lang.Object, IContextMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();
        readonly IContextMenuContextMenuInfo menuInfo;

        internal ContextMenu(IContextMenuContextMenuInfo menuInfo, Func<IMenuItem, bool> onSelected)
        {
            this.menuInfo = menuInfo;
            OnSelected = onSelected;
        }

        public string HeaderTitle { get; private set; }
        public IReadOnlyList<IMenuItem> Items => items;
        internal Func<IMenuItem, bool> OnSelected { get; }

        public IContextMenu SetHeaderTitle(string title)
        {
            HeaderTitle = title;
            return this;
        }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(groupId, itemId, title, menuInfo);
            items.Add(item);
            return item;
        }

        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];

        sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int groupId, int itemId, string title, IContextMenuContextMenuInfo menuInfo)
            {
                ItemId = itemId;
                TitleFormatted = title;
                MenuInfo = menuInfo;
            }

            public int ItemId { get; }
            public string TitleFormatted { get; }
            public IContextMenuContextMenuInfo MenuInfo { get; }
            public override string ToString() => TitleFormatted;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
    }

    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    public enum ShowSoftInputFlags
    {
        None = 0,
        Implicit = 1,
        Forced = 2,
    }

    public enum ImeAction
    {
        Search = 3,
        Done = 6,
    }

    // No on-screen keyboard: the device types text straight into the views.
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowSoftInputFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
        public void ToggleSoftInputFromWindow(Android.OS.IBinder windowToken, ShowSoftInputFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}

namespace Android.Views.Accessibility
{
    public enum EventTypes
    {
        Announcement = 16384,
    }

    public class AccessibilityEvent : Java.Lang.Object
    {
        public static AccessibilityEvent Obtain(EventTypes eventType) => new AccessibilityEvent { EventType = eventType };
        public static AccessibilityEvent Obtain() => new AccessibilityEvent();

        public EventTypes EventType { get; set; }
        public string ContentDescription { get; set; }
        public string ClassName { get; set; }
        public string PackageName { get; set; }
        public IList<Java.Lang.ICharSequence> Text { get; } = new List<Java.Lang.ICharSequence>();
    }

    public class AccessibilityManager : Java.Lang.Object
    {
        public bool IsEnabled => false;
        public bool IsTouchExplorationEnabled => false;
        public void SendAccessibilityEvent(AccessibilityEvent e) { }
    }
}
