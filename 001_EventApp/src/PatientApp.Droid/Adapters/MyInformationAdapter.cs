/*
 * Binds a list of title and information pairs to rows of the my_info_item layout, and renders each
 * information string as HTML with clickable links. GetView reuses or inflates a row, applies the
 * bold and regular fonts, and fills both text views. GetPlaceholders maps each valid anchor in the
 * HTML to its character range in the rendered text.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using EventApp.HelperClasses;
using EventApp.Models;
using Color = Android.Graphics.Color;
using System.Text.RegularExpressions;
using System.Text;
using Android.Content;
using System.Linq;

namespace EventApp
{
    public class MyInformationAdapter : BaseAdapter<MyInformationBaseClass>
    {
        List<MyInformationBaseClass> items;
        readonly Activity context;
        public MyInformationAdapter(Activity context, List<MyInformationBaseClass> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// The row position doubles as its id, so an id only stays stable while the list is
        /// unchanged.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override MyInformationBaseClass this[int index]
        {
            get { return items[index]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Any exception while filling the row is swallowed and the view is returned as it stands,
        /// which is null if convertView was null and the failure came before inflation.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            try
            {

                MyInformationBaseClass item = this.items[position];

                // re-use a view if one is being kept around
                if (view == null)
                    view = context.LayoutInflater.Inflate(Resource.Layout.my_info_item, null);

                TextView txtTitle = view.FindViewById<TextView>(Resource.Id.informationTitle);
                TextView txtInformation = view.FindViewById<TextView>(Resource.Id.information);

                txtTitle.SetTypeface(FontFactory.GetFontBold(context), TypefaceStyle.Normal);
                txtInformation.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);

                txtTitle.Text = item.KeyValue;


                List<Span> urlList = GetPlaceholders(context, item.KeyInformation);

                txtInformation.TextFormatted = Android.Text.Html.FromHtml(item.KeyInformation);
                // LinkMovementMethod makes the URL spans from FromHtml respond to taps.
                txtInformation.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

                Util.SetTextViewHTML(txtInformation, context, item.KeyInformation);
            }
            catch (Exception)
            {

            }
            return view;
        }

        /// <summary>
        /// Returns one Span, in document order, for each anchor whose href passes Utils.IsURLValid,
        /// with Start and End marking the link text in the rendered string. If anything throws, the
        /// spans collected so far are returned, possibly without positions.
        /// </summary>
        static List<Span> GetPlaceholders(Context context, string text)
        {
            List<Span> list = new List<Span>();
            try
            {

                StringBuilder sb = new StringBuilder(text);

                // Singleline lets the dot match line breaks, so an anchor split over several lines
                // still matches.
                MatchCollection linkMatchesCollection = Regex.Matches(text, @"(<a.*?href=(""|')(?<href>.*?)(""|').*?>(?<value>.*?)</a>)", RegexOptions.Singleline);

                // Matches are walked from last to first, so swapping one for a GUID never shifts
                // the indices of the matches still to be handled.
                for (int i = linkMatchesCollection.Count - 1; i >= 0; i--)
                {
                    if (Utils.IsURLValid(linkMatchesCollection[i].Groups["href"].Value))
                    {
                        sb.Remove(linkMatchesCollection[i].Index, linkMatchesCollection[i].Length);

                        Guid guid = Guid.NewGuid();
                        // The GUID survives HTML rendering as plain text, so its position can be
                        // found afterwards.
                        sb.Insert(linkMatchesCollection[i].Index, guid);

                        var linkSpan = new HelperClasses.UrlsLinkSpan(context, linkMatchesCollection[i].Groups["href"].Value);
                        // Inner tags are stripped from the link text, so <a href='u'><b>Go</b></a>
                        // yields the Text "Go".
                        Span span = new Span
                        {
                            Guid = guid.ToString(),
                            Text = Regex.Replace(linkMatchesCollection[i].Groups["value"].Value, "<.*?>", string.Empty),
                            LinkSpan = linkSpan
                        };
                        list.Add(span);
                    }
                }
                // Puts the spans back in document order, since the matches were collected
                // backwards.
                list.Reverse();
                var spanned = Android.Text.Html.FromHtml(sb.ToString()) as SpannableStringBuilder;

                var chars = new char[spanned.Length()];
                spanned.GetChars(0, spanned.Length(), chars, 0);
                string tempText = new string(chars);

                // Each GUID is replaced by its link text before the next lookup, so later offsets
                // match the final text. Example: "Hi {g1} and {g2}" with link texts "Go" and "Me"
                // gives Go at 3–5; the text becomes "Hi Go and {g2}", and Me lands at 10–12.
                foreach (Span s in list)
                {
                    s.Start = tempText.IndexOf(s.Guid);
                    s.End = s.Start + s.Text.Length;
                    tempText = tempText.Replace(s.Guid, s.Text);
                }
            }
            catch (Exception)
            {

            }
            return list;
        }
    }
}
