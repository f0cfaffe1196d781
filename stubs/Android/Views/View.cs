// Stand-in for Mono.Android's Android.Views.View and ViewGroup (not served by NuGet here): views keep what the code
// sets (id, tag, visibility, enabled, layout parameters, children) and fire their listeners and events when the
// device acts on them (PerformClick, touch, focus).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ImportantForAccessibility
    {
        Auto = 0,
        Yes = 1,
        No = 2,
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public interface IViewParent : Java.Lang.IJavaObject
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();
        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        ViewTreeObserver viewTreeObserver;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs is XmlAttributeSet xml)
                ApplyAttributes(xml);
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // What a layout file sets on every view; subclasses read their own attributes in their constructors.
        void ApplyAttributes(XmlAttributeSet attrs)
        {
            var id = attrs.GetAttributeValue(XmlAttributeSet.AndroidNamespace, "id");
            if (id != null)
                Id = LayoutInflater.IdOf(id);
            switch (attrs.Android("visibility"))
            {
                case "gone": Visibility = ViewStates.Gone; break;
                case "invisible": Visibility = ViewStates.Invisible; break;
            }
            if (attrs.Android("enabled") == "false")
                Enabled = false;
            var tag = attrs.Android("tag");
            if (tag != null)
                Tag = tag;
            ContentDescription = attrs.Android("contentDescription");
            var background = attrs.Android("background");
            if (background != null && background.StartsWith("@"))
                Background = Context.Resources.GetDrawable(LayoutInflater.IdOf(background));
        }

        public Context Context { get; private set; }
        public virtual int Id { get; set; } = NoId;
        public Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public virtual bool Selected { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public string ContentDescription { get; set; }
        public float Alpha { get; set; } = 1f;
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float Rotation { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public Drawable Background { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public bool HasFocus { get; private set; }

        // The device has no real layout pass: a view's size is what its layout parameters ask for.
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : MeasuredWidth;
        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : MeasuredHeight;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public ImportantForAccessibility ImportantForAccessibility { get; set; }

        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                    view = parent;
                return view;
            }
        }

        public ViewTreeObserver ViewTreeObserver => viewTreeObserver ?? (viewTreeObserver = new ViewTreeObserver());

        public Android.OS.IBinder WindowToken => new Android.OS.Binder();
        public Android.OS.IBinder ApplicationWindowToken => WindowToken;

        public Android.Content.Res.Resources Resources => Context.Resources;

        public Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var value) ? value : null;

        public void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
        }

        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Context.Resources.GetDrawable(resid);

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public void SetBackground(Drawable background) => Background = background;

        public void SetScrollContainer(bool isScrollContainer) { }

        public bool CanScrollVertically(int direction) => false;

        // The whole display is visible: there is no on-screen keyboard on this device.
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            outRect.Left = 0;
            outRect.Top = 0;
            outRect.Right = DisplayMetrics.Device.WidthPixels;
            outRect.Bottom = DisplayMetrics.Device.HeightPixels;
        }

        public void SetFitsSystemWindows(bool fitSystemWindows) { }

        public void SetAccessibilityDelegate(AccessibilityDelegate @delegate) { }

        // A view has one click listener. As the binding does it, the first Click handler sets a listener that raises
        // the event; a listener set later (SetOnClickListener) takes its place, and the handlers no longer hear clicks.
        public event EventHandler Click
        {
            add
            {
                if (clickEvents == null)
                {
                    clickEvents = new ClickEvents();
                    SetOnClickListener(clickEvents);
                }
                clickEvents.Handlers += value;
            }
            remove
            {
                if (clickEvents != null)
                    clickEvents.Handlers -= value;
            }
        }

        ClickEvents clickEvents;

        sealed class ClickEvents : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handlers;

            public void OnClick(View v) => Handlers?.Invoke(v, EventArgs.Empty);
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetOnClickListener(IOnClickListener listener)
        {
            clickListener = listener;
            Clickable = true;
        }

        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        internal bool HasClickHandlers => clickListener != null;

        public virtual bool PerformClick()
        {
            if (clickListener == null)
                return false;
            clickListener.OnClick(this);
            return true;
        }

        // A touch the device delivers: the touch listener or event first, then the view itself.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && touchListener.OnTouch(this, e))
                return true;
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && (Clickable || HasClickHandlers))
                return PerformClick();
            return false;
        }

        public bool RequestFocus()
        {
            SetFocus(true);
            return true;
        }

        void SetFocus(bool focus)
        {
            if (HasFocus == focus)
                return;
            HasFocus = focus;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, focus));
        }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public View FindViewWithTag(Java.Lang.Object tag) => FindViewWithTagTraversal(tag);

        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag) => tag != null && tag.Equals(Tag) ? this : null;

        public bool Post(Action action)
        {
            Android.OS.Looper.MainLooper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Android.OS.Looper.MainLooper.Post(action, delayMillis);
            return true;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnFinishInflate() { }
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
        public virtual void OnInitializeAccessibilityEvent(Android.Views.Accessibility.AccessibilityEvent e) { }
        public virtual bool DispatchPopulateAccessibilityEvent(Android.Views.Accessibility.AccessibilityEvent e) => false;

        internal void FinishInflate() => OnFinishInflate();
        internal void DetachedFromWindow() => OnDetachedFromWindow();

        public void Invalidate() { }
        public void BringToFront() { }

        public interface IOnClickListener : Java.Lang.IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener : Java.Lang.IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public class AccessibilityDelegate : Java.Lang.Object
        {
            public virtual void OnInitializeAccessibilityEvent(View host, Android.Views.Accessibility.AccessibilityEvent e) { }
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000));
        }
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    public class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        // Lists and pagers make their children from their adapter when they are looked at (see AdapterView).
        internal virtual void EnsureLayout()
        {
        }

        internal List<View> Children => children;

        public int ChildCount
        {
            get
            {
                EnsureLayout();
                return children.Count;
            }
        }

        public View GetChildAt(int index)
        {
            EnsureLayout();
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public int IndexOfChild(View child)
        {
            EnsureLayout();
            return children.IndexOf(child);
        }

        public void AddView(View child) => AddView(child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = @params;
            child.Parent = this;
            if (index < 0 || index > children.Count)
                children.Add(child);
            else
                children.Insert(index, child);
        }

        public void AddView(View view, LayoutParams @params, bool unused) => AddView(view, @params);

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.Parent = null;
                view.DetachedFromWindow();
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToArray())
                RemoveView(child);
        }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        // The layout parameters of a child element in a layout file, of the kind this group uses.
        internal virtual LayoutParams GenerateLayoutParams(XmlAttributeSet attrs) => new MarginLayoutParams(attrs);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (tag != null && tag.Equals(Tag))
                return this;
            foreach (var child in children.ToArray())
            {
                var found = child.FindViewWithTagTraversal(tag);
                if (found != null)
                    return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            internal LayoutParams(XmlAttributeSet attrs)
            {
                Width = Size(attrs.Android("layout_width"));
                Height = Size(attrs.Android("layout_height"));
            }

            static int Size(string value)
            {
                switch (value)
                {
                    case null:
                    case "wrap_content": return WrapContent;
                    case "match_parent":
                    case "fill_parent": return MatchParent;
                    default: return (int)Android.Content.Res.ResourceTable.Dimension(value);
                }
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
            }

            internal MarginLayoutParams(XmlAttributeSet attrs) : base(attrs)
            {
                int margin = (int)Android.Content.Res.ResourceTable.Dimension(attrs.Android("layout_margin") ?? "0");
                LeftMargin = Margin(attrs, "layout_marginLeft", "layout_marginStart", margin);
                TopMargin = Margin(attrs, "layout_marginTop", null, margin);
                RightMargin = Margin(attrs, "layout_marginRight", "layout_marginEnd", margin);
                BottomMargin = Margin(attrs, "layout_marginBottom", null, margin);
            }

            static int Margin(XmlAttributeSet attrs, string name, string other, int margin)
            {
                var value = attrs.Android(name) ?? (other == null ? null : attrs.Android(other));
                return value == null ? margin : (int)Android.Content.Res.ResourceTable.Dimension(value);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public interface IViewManager : Java.Lang.IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        // Layout happens at once on the device: a listener is called on the next turn of the main loop.
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            globalLayoutListeners.Add(listener);
            Android.OS.Looper.MainLooper.Post(() =>
            {
                if (globalLayoutListeners.Contains(listener))
                    listener.OnGlobalLayout();
            });
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => globalLayoutListeners.Remove(listener);

        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) => globalLayoutListeners.Remove(listener);

        public interface IOnGlobalLayoutListener : Java.Lang.IJavaObject
        {
            void OnGlobalLayout();
        }
    }
}
