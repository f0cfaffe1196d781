// Stand-in for AndroidX's RecyclerView, ViewPager, SwipeRefreshLayout, CardView, ConstraintLayout and Core widgets
// (not served by NuGet here): a recycler view makes a view holder per item from its adapter when it is looked at; a
// pager instantiates its current page and the pages beside it from its adapter (fragment adapters attach their
// fragments into it) and fires PageSelected; a swipe-refresh layout fires Refresh when the device pulls it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        bool dirty = true;
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs)
        {
        }

        public bool HasFixedSize { get; set; }
        public bool NestedScrollingEnabled { get; set; } = true;
        LayoutManager layoutManager;

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter newAdapter)
        {
            adapter?.Views.Remove(this);
            adapter = newAdapter;
            adapter?.Views.Add(this);
            Changed();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            layout.RecyclerView = this;
        }
        public void SetItemViewCacheSize(int size) { }
        public void ScrollToPosition(int position) { }

        internal void Changed() => dirty = true;

        // A row moved by a drag; the adapter, if told, rebuilds the rows instead.
        internal void MoveHolder(int from, int to)
        {
            if (dirty)
                return;
            var holder = Holders[from];
            Holders[from] = Holders[to];
            Holders[to] = holder;
            Holders[from].AdapterPosition = from;
            holder.AdapterPosition = to;
            Children[from] = Holders[from].ItemView;
            Children[to] = holder.ItemView;
        }

        internal override void EnsureLayout()
        {
            if (!dirty)
                return;
            dirty = false;
            foreach (var child in Children.ToArray())
                base.RemoveView(child);
            Holders.Clear();
            if (adapter == null)
                return;
            for (int position = 0; position < adapter.ItemCount; position++)
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(position));

                holder.AdapterPosition = position;
                holder.ItemViewType = adapter.GetItemViewType(position);
                adapter.OnBindViewHolder(holder, position);
                Holders.Add(holder);
                if (holder.ItemView.Parent is ViewGroup parent)
                    parent.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
            }
        }

        public ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            EnsureLayout();
            return Holders.FirstOrDefault(h => h.AdapterPosition == position);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;

            void Changed()
            {
                foreach (var view in Views)
                    view.Changed();
            }

            public void NotifyDataSetChanged() => Changed();
            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
            public int ItemViewType { get; internal set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
        }

        readonly List<ItemDecoration> decorations = new List<ItemDecoration>();

        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDrawOver(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
        }

        public class State : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        public int Orientation { get; set; } = Vertical;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
        }
    }

    // Drag to reorder: the device moves an item (DeviceHost.DragItem) and the callback decides.
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        readonly Callback callback;

        public ItemTouchHelper(Callback callback)
        {
            this.callback = callback;
        }

        internal static readonly Dictionary<RecyclerView, ItemTouchHelper> Attached = new Dictionary<RecyclerView, ItemTouchHelper>();
        RecyclerView attachedTo;

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (attachedTo != null)
                Attached.Remove(attachedTo);
            attachedTo = recyclerView;
            if (recyclerView != null)
                Attached[recyclerView] = this;
        }

        internal bool Drag(RecyclerView view, int from, int to)
        {
            var source = view.FindViewHolderForAdapterPosition(from);
            var flags = callback.GetMovementFlags(view, source);
            int step = to > from ? 1 : -1;
            int direction = step > 0 ? Down : Up;
            if (((flags >> 16) & direction) == 0)
                return false;
            int at = from;
            for (; at != to; at += step)
            {
                var holder = view.FindViewHolderForAdapterPosition(at);
                var target = view.FindViewHolderForAdapterPosition(at + step);
                if (!callback.OnMove(view, holder, target))
                    break;
                view.MoveHolder(at, at + step);
            }
            callback.ClearView(view, view.FindViewHolderForAdapterPosition(at));
            return true;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) { }

            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (dragFlags << 16) | (swipeFlags << 8);
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal readonly List<ViewPager> Pagers = new List<ViewPager>();

        protected PagerAdapter()
        {
        }

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.RuntimeException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.RuntimeException("Required method destroyItem was not overridden");
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        public void NotifyDataSetChanged()
        {
            foreach (var pager in Pagers)
                pager.Populate(true);
        }
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int currentItem;
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        const int OffscreenPageLimit = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    foreach (var page in pages.ToArray())
                        adapter.DestroyItem(this, page.Key, page.Value);
                    pages.Clear();
                    adapter.Pagers.Remove(this);
                }
                adapter = value;
                currentItem = 0;
                adapter?.Pagers.Add(this);
                // pages come on the next layout, as on Android
                Android.OS.Looper.MainLooper.Post(() => Populate(false));
            }
        }

        public int CurrentItem
        {
            get => currentItem;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0)
                return;
            item = Math.Max(0, Math.Min(adapter.Count - 1, item));
            bool changed = item != currentItem;
            currentItem = item;
            Populate(false);
            if (!changed)
                return;
            foreach (var listener in listeners.ToArray())
            {
                listener.OnPageScrolled(item, 0, 0);
                listener.OnPageSelected(item);
                listener.OnPageScrollStateChanged(0);
            }
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0, 0));
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);
        public void SetOnPageChangeListener(IOnPageChangeListener listener)
        {
            listeners.Clear();
            listeners.Add(listener);
        }

        internal override void EnsureLayout() => Populate(false);

        // Instantiates the current page and its neighbours, destroys the pages further off.
        internal void Populate(bool dataChanged)
        {
            if (adapter == null)
                return;
            int count = adapter.Count;
            if (dataChanged)
            {
                foreach (var page in pages.ToArray())
                    adapter.DestroyItem(this, page.Key, page.Value);
                pages.Clear();
                currentItem = Math.Max(0, Math.Min(currentItem, count - 1));
            }
            foreach (var page in pages.Where(p => Math.Abs(p.Key - currentItem) > OffscreenPageLimit || p.Key >= count).ToArray())
            {
                adapter.DestroyItem(this, page.Key, page.Value);
                pages.Remove(page.Key);
            }
            for (int position = Math.Max(0, currentItem - OffscreenPageLimit); position <= Math.Min(count - 1, currentItem + OffscreenPageLimit); position++)
            {
                if (!pages.ContainsKey(position))
                    pages[position] = adapter.InstantiateItem(this, position);
            }
        }

        // The view of the page on screen.
        internal View CurrentPageView
        {
            get
            {
                Populate(false);
                return pages.TryGetValue(currentItem, out var page) ? Children.FirstOrDefault(v => adapter.IsViewFromObject(v, page)) : null;
            }
        }

        public interface IOnPageChangeListener : Java.Lang.IJavaObject
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
            }

            public int Position { get; }
            public float PositionOffset { get; }
        }
    }
}

namespace AndroidX.Fragment.App
{
    // Pages that are fragments, attached into the pager (which must have an id) through the fragment manager.
    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly bool keepFragments;

        protected FragmentPagerAdapter(FragmentManager fm) : this(fm, true)
        {
        }

        internal FragmentPagerAdapter(FragmentManager fm, bool keepFragments)
        {
            manager = fm;
            this.keepFragments = keepFragments;
        }

        public abstract Fragment GetItem(int position);

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            string tag = "android:switcher:" + container.Id + ":" + position;
            var fragment = manager.FindFragmentByTag(tag);
            if (fragment != null)
                return fragment;
            fragment = GetItem(position);
            manager.AddFragment(fragment, container.Id, tag);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            manager.RemoveFragment((Fragment)@object);
        }
    }

    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm, false)
        {
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        // The device's pull-to-refresh gesture.
        public void Pull()
        {
            if (!Enabled || Refreshing)
                return;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        public void SetColorSchemeColors(params int[] colors) { }
        public void SetColorSchemeResources(params int[] colorResIds) { }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : FrameLayout
    {
        IOnScrollChangeListener listener;

        public NestedScrollView(Context context) : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ScrollY { get; private set; }

        public void SetOnScrollChangeListener(IOnScrollChangeListener l) => listener = l;

        public void ScrollTo(int x, int y)
        {
            int old = ScrollY;
            ScrollY = y;
            listener?.OnScrollChange(this, x, y, 0, old);
        }

        public interface IOnScrollChangeListener : Java.Lang.IJavaObject
        {
            void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }
    }

    public static class TextViewCompat
    {
        public const int AutoSizeTextTypeUniform = 1;

        public static void SetAutoSizeTextTypeWithDefaults(TextView textView, int autoSizeTextType) { }
        public static void SetAutoSizeTextTypeUniformWithConfiguration(TextView textView, int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit) { }
    }
}
