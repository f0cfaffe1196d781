// Stand-in for Mono.Android's Android.Widget adapters and adapter views (not served by NuGet here): a list, grid or
// spinner makes its children from its adapter when it is looked at (after a change it rebuilds them), fires ItemClick
// and ItemSelected, and filters run their work off the main loop and publish on it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public interface IFilterable : IJavaObject
    {
        Filter Filter { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool IsEmpty => Count == 0;
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public virtual bool IsEnabled(int position) => true;
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
        public void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);

        public virtual void NotifyDataSetChanged()
        {
            foreach (var observer in observers.ToArray())
                observer.OnChanged();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter()
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.FromValue(this[position]);
    }

    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        readonly List<object> items;
        readonly int resource;
        readonly int textViewResourceId;
        int dropDownResource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>())
        {
        }

        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : this(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<object>())
        {
        }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) => new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId));

        public ArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IList objects)
        {
            Context = context;
            this.resource = dropDownResource = resource;
            this.textViewResourceId = textViewResourceId;
            items = objects.Cast<object>().ToList();
        }

        public Context Context { get; }
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.FromValue(items[position]);
        internal object ItemAt(int position) => items[position];
        public virtual Filter Filter => null;

        public void Add(Java.Lang.Object item)
        {
            items.Add(Java.Lang.Object.ToValue(item));
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        public void SetDropDownViewResource(int resource) => dropDownResource = resource;

        public override View GetView(int position, View convertView, ViewGroup parent) => ItemView(resource, position, convertView, parent);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => ItemView(dropDownResource, position, convertView, parent);

        // The item's text in the layout's TextView (the layout itself, or its textViewResourceId).
        View ItemView(int layout, int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(layout, parent, false);
            var text = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
            if (text == null)
                throw new IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            text.Text = items[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource)
        {
        }

        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, objects.ToList())
        {
        }

        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId)
        {
        }

        public void Add(T item) => Add(Java.Lang.Object.FromValue(item));

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, objects.ToList())
        {
        }

        public new T GetItem(int position) => (T)ItemAt(position);
    }

    public abstract class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(ICharSequence constraint);
        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        // Filters off the main loop, then publishes on it, as Android's filter thread does.
        public void InvokeFilter(ICharSequence constraint)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                var results = PerformFiltering(constraint);
                Android.OS.Looper.MainLooper.Post(() => PublishResults(constraint, results));
            });
        }

        public void InvokeFilter(string constraint) => InvokeFilter(new Java.Lang.String(constraint ?? ""));

        public class FilterResults : Java.Lang.Object
        {
            public Java.Lang.Object Values { get; set; }
            public int Count { get; set; }
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        bool dirty = true;
        int selectedPosition = -1;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal abstract IAdapter RawAdapter { get; }

        public View EmptyView { get; set; }
        public int Count => RawAdapter?.Count ?? 0;
        internal int FirstVisible;
        public int FirstVisiblePosition => FirstVisible;
        public long SelectedItemId => selectedPosition >= 0 && selectedPosition < Count ? RawAdapter.GetItemId(selectedPosition) : long.MinValue;
        public Java.Lang.Object SelectedItem => selectedPosition >= 0 && selectedPosition < Count ? RawAdapter.GetItem(selectedPosition) : null;

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal void AdapterChanged()
        {
            dirty = true;
            if (EmptyView != null)
                EmptyView.Visibility = Count == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        // The children are the item views the adapter makes, one per item.
        internal override void EnsureLayout()
        {
            if (!dirty)
                return;
            dirty = false;
            foreach (var child in Children.ToArray())
                base.RemoveView(child);
            var adapter = RawAdapter;
            if (adapter == null)
                return;
            for (int position = 0; position < adapter.Count; position++)
            {
                var view = MakeItemView(adapter, position);
                view.Parent = null;
                AddView(view, view.LayoutParameters ?? GenerateDefaultLayoutParams());
            }
        }

        internal virtual View MakeItemView(IAdapter adapter, int position) => adapter.GetView(position, null, this);

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
                return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public virtual void SetSelection(int position)
        {
            if (position == selectedPosition || position < 0 || position >= Count)
                return;
            selectedPosition = position;
            var adapter = RawAdapter;
            var view = GetChildAt(position);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, adapter.GetItemId(position)));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id)
            {
            }
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id)
            {
                Position = position;
                Id = id;
            }

            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T adapter;
        readonly Observer observer;

        protected AdapterView(Context context) : base(context)
        {
            observer = new Observer(this);
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            observer = new Observer(this);
        }

        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            observer = new Observer(this);
        }

        public virtual T Adapter
        {
            get => adapter;
            set
            {
                adapter?.UnregisterDataSetObserver(observer);
                adapter = value;
                adapter?.RegisterDataSetObserver(observer);
                AdapterChanged();
            }
        }

        internal override IAdapter RawAdapter => adapter;

        sealed class Observer : DataSetObserver
        {
            readonly AdapterView owner;

            public Observer(AdapterView owner)
            {
                this.owner = owner;
            }

            public override void OnChanged() => owner.AdapterChanged();
            public override void OnInvalidated() => owner.AdapterChanged();
        }
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        IOnScrollListener scrollListener;

        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }


        public event EventHandler<ScrollEventArgs> Scroll;

        public void SetOnScrollListener(IOnScrollListener l) => scrollListener = l;

        public void InvalidateViews() => AdapterChanged();

        // The list's state is its scroll position.
        public Android.OS.IParcelable OnSaveInstanceState()
        {
            var state = new Android.OS.Bundle();
            state.PutInt("position", FirstVisible);
            return state;
        }

        public void OnRestoreInstanceState(Android.OS.IParcelable state) => OnScrolled(((Android.OS.Bundle)state).GetInt("position"));

        public void SetSelectionFromTop(int position, int y) => OnScrolled(position);

        public void ScrollBy(int x, int y) { }

        internal void OnScrolled(int firstVisibleItem)
        {
            FirstVisible = firstVisibleItem;
            int total = Count;
            scrollListener?.OnScroll(this, firstVisibleItem, total - firstVisibleItem, total);
            Scroll?.Invoke(this, new ScrollEventArgs(this, firstVisibleItem, total - firstVisibleItem, total));
        }

        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view;
                FirstVisibleItem = firstVisibleItem;
            }

            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int DividerHeight { get; set; }

        public override void SetSelection(int position) => OnScrolled(position);
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public enum SpinnerMode
    {
        Dialog = 0,
        Dropdown = 1,
    }

    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Spinner(Context context, SpinnerMode mode) : base(context)
        {
        }

        // The spinner shows its selected item; like Android, the first item is selected once there is one, unless the
        // app has selected another meanwhile.
        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                if (value != null && value.Count > 0)
                    Android.OS.Looper.MainLooper.Post(() =>
                    {
                        if (SelectedItem == null)
                            SetSelection(0);
                    });
            }
        }

        internal override View MakeItemView(IAdapter adapter, int position) => ((ISpinnerAdapter)adapter).GetDropDownView(position, null, this);
    }
}
