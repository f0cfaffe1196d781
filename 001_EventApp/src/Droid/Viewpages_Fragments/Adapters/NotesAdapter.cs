/*
 * Binds a list of NotesBaseClass notes to row_notes rows. Unread notes show their text and date in
 * bold, read notes in the regular font. A note from today shows only its time, and an older note
 * shows its short date. Rows reuse convertView, and each item's id is its position.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.App;

namespace EventApp
{
   public class NotesAdapter : BaseAdapter<NotesBaseClass>
    {
        readonly List<NotesBaseClass> items;
        readonly Activity context;

        public NotesAdapter(Activity context, List<NotesBaseClass> items) : base()
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override NotesBaseClass this[int index]
        {
            get { return items[index]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            NotesBaseClass item = items[position];
            // A recycled view keeps the previous row's fonts and text, so every field below is set
            // on both branches.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.row_notes, null);
            TextView description = view.FindViewById<TextView>(Resource.Id.textView_note_description);
            TextView currentDate = view.FindViewById<TextView>(Resource.Id.textView_current_date);
            TextView imgAlertGlyph = view.FindViewById<TextView>(Resource.Id.imgAlertGlyph);

            if (item.IsRead)
            {
                description.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
                currentDate.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
            }
            else
            {
                description.SetTypeface(FontFactory.GetFontBold(context), TypefaceStyle.Normal);
                currentDate.SetTypeface(FontFactory.GetFontBold(context), TypefaceStyle.Normal);
            }

            imgAlertGlyph.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);

            description.Text = item.NoteDescription;
            // Both values are formatted as short dates and parsed back, which drops the time of
            // day so that only the calendar days are compared. A note from earlier today therefore
            // shows its time, and one from yesterday shows its date.
            DateTime date = Convert.ToDateTime(DateTime.Now.ToString("d"));
            DateTime itemDate = Convert.ToDateTime(item.CurrentDate.ToString("d"));
            currentDate.Text = (date == itemDate) ? item.CurrentDate.ToString("t") : item.CurrentDate.ToString("d");
            imgAlertGlyph.SetTextColor(Util.GetColorEx(context, Resource.Color.switchOnColor));
            imgAlertGlyph.Text = "\uf105";
            return view;
        }
    }
}
