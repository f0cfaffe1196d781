// Stand-in for the list and text view libraries that 001 uses (not served by NuGet here), over the Android stand-in:
// StickyListHeaders (a list whose rows start with their section's header where the section changes),
// PinnedSectionListView (a list whose section rows stay pinned on scrolling: nothing scrolls on this device; the
// app names this port from its own namespace), ExpandableTextView
// (Com.MS.Square.Android.Expandabletextview: its first child shows the text, its image button child expands and
// collapses it) and ViewPagerIndicator (DK.Ostebaronen.Droid.ViewPagerIndicator: a title strip that follows a pager
// and hands its page changes on).
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;

namespace StickyListHeaders
{
    public interface IStickyListHeadersAdapter : IListAdapter
    {
        View GetHeaderView(int position, View convertView, ViewGroup parent);
        string GetHeaderId(int position);
    }

    public class StickyListHeadersListView : ListView
    {
        IListAdapter adapter;

        public StickyListHeadersListView(Context context) : base(context)
        {
        }

        public StickyListHeadersListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override IListAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                base.Adapter = value is IStickyListHeadersAdapter sticky ? new HeaderRowsAdapter(Context, sticky) : value;
            }
        }

        // The adapter's rows, each with its section's header above it where the section changes.
        sealed class HeaderRowsAdapter : BaseAdapter
        {
            readonly Context context;
            readonly IStickyListHeadersAdapter inner;

            public HeaderRowsAdapter(Context context, IStickyListHeadersAdapter inner)
            {
                this.context = context;
                this.inner = inner;
                inner.RegisterDataSetObserver(new Forward(this));
            }

            public override int Count => inner.Count;

            public override Java.Lang.Object GetItem(int position) => inner.GetItem(position);

            public override long GetItemId(int position) => inner.GetItemId(position);

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var row = inner.GetView(position, null, parent);
                if (position > 0 && inner.GetHeaderId(position) == inner.GetHeaderId(position - 1))
                {
                    return row;
                }
                var withHeader = new LinearLayout(context) { Orientation = Orientation.Vertical };
                withHeader.AddView(inner.GetHeaderView(position, null, withHeader));
                withHeader.AddView(row);
                return withHeader;
            }

            sealed class Forward : Android.Database.DataSetObserver
            {
                readonly HeaderRowsAdapter owner;

                public Forward(HeaderRowsAdapter owner)
                {
                    this.owner = owner;
                }

                public override void OnChanged() => owner.NotifyDataSetChanged();
                public override void OnInvalidated() => owner.NotifyDataSetChanged();
            }
        }
    }
}

namespace EventApp
{
    public class PinnedSectionListView : ListView
    {
        public PinnedSectionListView(Context context) : base(context)
        {
        }

        public PinnedSectionListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public interface PinnedSectionListAdapter : IListAdapter
        {
            bool isItemViewTypePinned(int viewType);
        }
    }
}

namespace Com.MS.Square.Android.Expandabletextview
{
    public class ExpandableTextView : LinearLayout
    {
        IOnExpandStateChangeListener listener;
        bool collapsed = true;

        public ExpandableTextView(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public ExpandableTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }

        TextView TextChild
        {
            get
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    if (GetChildAt(i) is TextView text)
                    {
                        return text;
                    }
                }
                return null;
            }
        }

        // The text shows in the text child; with no text the whole view is gone.
        public string Text
        {
            get { return TextChild?.Text; }
            set
            {
                TextChild.Text = value;
                Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void SetOnExpandStateChangeListener(IOnExpandStateChangeListener listener)
        {
            this.listener = listener;
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is ImageButton button)
                {
                    button.Click += (sender, e) => Toggle();
                }
            }
        }

        void Toggle()
        {
            collapsed = !collapsed;
            listener?.OnExpandStateChanged(TextChild, !collapsed);
        }

        public interface IOnExpandStateChangeListener : Java.Lang.IJavaObject
        {
            void OnExpandStateChanged(TextView textView, bool isExpanded);
        }
    }
}

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    public interface IPageIndicator : ViewPager.IOnPageChangeListener
    {
        void SetViewPager(ViewPager view);
        void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
    }

    // The pager's current page title, kept as the title strip's text.
    public class TitlePageIndicator : TextView, IPageIndicator
    {
        ViewPager viewPager;
        ViewPager.IOnPageChangeListener listener;

        public TitlePageIndicator(Context context) : base(context)
        {
        }

        public TitlePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetViewPager(ViewPager view)
        {
            viewPager = view;
            viewPager.AddOnPageChangeListener(this);
            ShowTitle(viewPager.CurrentItem);
        }

        public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            this.listener = listener;
        }

        void ShowTitle(int position)
        {
            Text = viewPager.Adapter != null && position < viewPager.Adapter.Count ? viewPager.Adapter.GetPageTitle(position) : null;
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            listener?.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        public void OnPageSelected(int position)
        {
            ShowTitle(position);
            listener?.OnPageSelected(position);
        }

        public void OnPageScrollStateChanged(int state)
        {
            listener?.OnPageScrollStateChanged(state);
        }
    }
}
