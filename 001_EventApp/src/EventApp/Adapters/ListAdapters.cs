using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Views;
using Android.Widget;
using EventApp.Core.VirtualTableModels;

namespace EventApp
{
    // The rows of the simple lists (events to choose, brands, information items, full-text search results): one
    // text line per item, on the layout the list gives (a TextView, or a row holding android:id/text1).
    public abstract class TextRowAdapter<T> : BaseAdapter<T>
    {
        protected readonly Activity _context;
        private readonly int layoutId;

        protected TextRowAdapter(Activity context, int layoutId)
        {
            _context = context;
            this.layoutId = layoutId;
        }

        protected abstract IList<T> Items { get; }

        protected abstract string RowText(T item);

        public override T this[int position] => Items[position];

        public override int Count => Items.Count;

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _context.LayoutInflater.Inflate(layoutId, parent, false);
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (text != null)
            {
                text.SetTypeface(FontFactory.GetFontRegular(_context), Android.Graphics.TypefaceStyle.Normal);
                text.Text = RowText(Items[position]);
            }
            return view;
        }
    }

    public class EventListAdapter : TextRowAdapter<EventBaseClass>
    {
        public EventBaseClass[] AllItems;
        public EventBaseClass[] MatchItems;

        public EventListAdapter(Activity context, int layoutId, EventBaseClass[] items) : base(context, layoutId)
        {
            AllItems = items;
            MatchItems = items;
        }

        protected override IList<EventBaseClass> Items => MatchItems;

        protected override string RowText(EventBaseClass item)
        {
            var lines = new List<string> { item.EventTitle };
            if (!string.IsNullOrEmpty(item.EventSubTitle))
                lines.Add(item.EventSubTitle);
            lines.Add(item.startdate.ToString("d", CultureInfo.CurrentCulture) + " - " + item.enddate.ToString("d", CultureInfo.CurrentCulture));
            if (!string.IsNullOrEmpty(item.location))
                lines.Add(item.location);
            return string.Join("\n", lines);
        }
    }

    public class BrandListAdapter : TextRowAdapter<BrandBaseClass>
    {
        private readonly List<BrandBaseClass> items;

        public BrandListAdapter(Activity context, List<BrandBaseClass> items) : base(context, Android.Resource.Layout.SimpleListItem1)
        {
            this.items = items;
        }

        protected override IList<BrandBaseClass> Items => items;

        protected override string RowText(BrandBaseClass item) => item.BrandTitle;
    }

    public class InformationListAdapter : TextRowAdapter<InformationBaseClass>
    {
        private readonly List<InformationBaseClass> items;

        public InformationListAdapter(Activity context, List<InformationBaseClass> items) : base(context, Android.Resource.Layout.SimpleListItem1)
        {
            this.items = items;
        }

        protected override IList<InformationBaseClass> Items => items;

        protected override string RowText(InformationBaseClass item) => item.InformationTitle;
    }

    public class FullTextSearchListAdapter : TextRowAdapter<ProgramVT>
    {
        private readonly List<ProgramVT> items;

        public FullTextSearchListAdapter(Activity context, List<ProgramVT> items) : base(context, Android.Resource.Layout.SimpleListItem1)
        {
            this.items = items;
        }

        protected override IList<ProgramVT> Items => items;

        protected override string RowText(ProgramVT item)
        {
            if (!string.IsNullOrEmpty(item.Title))
                return item.Title;
            return (item.FirstName + " " + item.LastName).Trim();
        }
    }
}
