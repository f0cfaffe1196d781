/*
 * Supplies the list adapters for the participant screens. ParticipantListAdapter reads the current
 * app id and its stored global event id from secure storage when it is built. It loads that
 * event's participants, optionally favourites only, from the local SQL client once, then binds
 * each row and sticky section header from that fixed list. Rows show either a remote avatar or a
 * coloured oval of initials, and headers group rows by each participant's Headerkey.
 * ParticipantInterestStringAdapter binds a caller-supplied list of ParticipantInterestBaseClass
 * items to rows that show only the title.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EventApp.Models;
using EventApp.HelperClasses;
using Com.MS.Square.Android.Expandabletextview;
using StickyListHeaders;

namespace EventApp
{
    public class ParticipantListAdapter : BaseAdapter<Participants>, IStickyListHeadersAdapter
    {
        LayoutInflater m_Inflater;
        readonly List<Participants> participationsLst;
        Context m_Context;
        int GlobleEventId;
        /// <summary>
        /// Blocks on both secure-storage calls through Result before querying. Convert.ToInt32
        /// turns a null id into 0 and throws FormatException on non-numeric text. The participant
        /// list is read here only, so later database changes need a new adapter.
        /// </summary>
        public ParticipantListAdapter(Context context, bool onlyFavorites = false)
        {
            m_Context = context;
            m_Inflater = LayoutInflater.From(context);
            var appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            var id = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId,"GlobalEventId")).Result;
            GlobleEventId = Convert.ToInt32(id);
            participationsLst = SQLClient.getInstance().GetParticipants(GlobleEventId,onlyFavorites);
        }

        public override int Count
        {
            get
            {
                return participationsLst.Count;
            }
        }

        public override Participants this[int index]
        {
            get
            {
                return participationsLst[index];
            }
        }

        /// <summary>
        /// Ids are positions, which holds up only because the list never changes after
        /// construction.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;
            // A new row inflates the layout, caches its child views in a holder on Tag and sets
            // fonts once. A recycled row skips all of that and only rebinds the data below.
            if (convertView == null)
            {
                holder = new ViewHolder();
                convertView = m_Inflater.Inflate(Resource.Layout.participantsRow, parent, false);
                holder.ListHeaderTxt = convertView.FindViewById<TextView>(Resource.Id.participantlisttxt);
                holder.txtparticipantTitle = convertView.FindViewById<TextView>(Resource.Id.txtparticipantTitle);
                holder.Listimageview = convertView.FindViewById<ImageView>(Resource.Id.participantlistimageview);
                holder.txtCompanyName = convertView.FindViewById<TextView>(Resource.Id.txtCompanyName);
                holder.initialsView = convertView.FindViewById<TextView>(Resource.Id.initialsView);
                holder.ListLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.ListLinearLayout);

                holder.ListHeaderTxt.SetTypeface(FontFactory.GetFontMedium(m_Context), TypefaceStyle.Normal);
                holder.txtCompanyName.SetTypeface(FontFactory.GetFontRegular(m_Context), TypefaceStyle.Normal);
                holder.txtparticipantTitle.SetTypeface(FontFactory.GetFontRegular(m_Context), TypefaceStyle.Normal);
                holder.initialsView.SetTypeface(FontFactory.GetFontRegular(m_Context), TypefaceStyle.Normal);

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ViewHolder;
            }

			// A participant without an icon URL gets a drawn initials badge. Otherwise the badge
			// is hidden and the cached image loader fetches the URL into the image view.
			if (String.IsNullOrEmpty(participationsLst[position].IconUrl))
			{
                holder.initialsView.Visibility = ViewStates.Visible;
                holder.initialsView.Text = Utils.getUserFirstandLastChar(participationsLst[position].FirstName, participationsLst[position].LastName);
                holder.initialsView.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                // Default badge: an oval filled and stroked (1 px) with the top-nav background
                // colour, with initials in the foreground colour.
                GradientDrawable drawable = new GradientDrawable();
                drawable.SetShape(ShapeType.Oval);
                drawable.SetCornerRadius(100f);
                drawable.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                drawable.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));

                // If the background colour is not dark, the colours swap. Fill and stroke take the
                // foreground colour, and the initials take the background colour.
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    drawable.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
                    drawable.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                    holder.initialsView.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                }

                holder.initialsView.SetBackgroundDrawable(drawable);
            }
			else
			{
				holder.initialsView.Visibility = ViewStates.Invisible;
                MyApp.picassoWithCache.Load(participationsLst[position].IconUrl).Into(holder.Listimageview);
			}

            // Only when the system font scale exceeds Util.FontScaleFactor is the row's linear
            // layout given a fixed height of 90 dp converted to pixels, with full parent width.
            if (m_Context.Resources.Configuration.FontScale > Util.FontScaleFactor)
            {
                int DesHeight = (int)Util.DipToPixels(m_Context, 90);
                var param = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, DesHeight);
                holder.ListLinearLayout.LayoutParameters = param;
            }

            // The name is first and last name joined by one space. Company and title are copied as
            // stored.
            holder.ListHeaderTxt.Text = participationsLst[position].FirstName + " " + participationsLst[position].LastName;
            holder.txtCompanyName.Text = participationsLst[position].Company;
            holder.txtparticipantTitle.Text = participationsLst[position].Title;
            return convertView;
        }

        /// <summary>
        /// Builds or recycles the section header for a position. Its label is that participant's
        /// Headerkey, drawn bold in a fixed grey on every bind.
        /// </summary>
        public View GetHeaderView(int position, View convertView, ViewGroup parent)
        {
            HeaderViewHolder holder;
            if (convertView == null)
            {
                holder = new HeaderViewHolder();
                convertView = m_Inflater.Inflate(Resource.Layout.Header, parent, false);
                holder.Text1 = convertView.FindViewById<TextView>(Resource.Id.text1);
                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as HeaderViewHolder;
            }
            holder.Text1.Text = participationsLst[position].Headerkey;
            holder.Text1.SetTypeface(FontFactory.GetFontBold(m_Context), TypefaceStyle.Normal);
            holder.Text1.SetTextColor(Color.ParseColor("#9F9F9F"));
            return convertView;
        }

        /// <summary>
        /// The header key doubles as the group id, so adjacent rows with equal Headerkey values
        /// share one sticky header.
        /// </summary>
        public string GetHeaderId(int position)
        {
            return participationsLst[position].Headerkey;
        }
    }
    public class ParticipantInterestBaseClass
    {
        public int Id { get; set; }
        public int participantId { get; set; }
        public int EventId { get; set; }
        public string title { get; set; }
    }
    public class ParticipantInterestStringAdapter : BaseAdapter<ParticipantInterestBaseClass>
    {
        List<ParticipantInterestBaseClass> items;
        Activity context;

        /// <summary>
        /// Keeps a reference to the caller's list, not a copy, so Count and the indexer read
        /// whatever that list holds at bind time.
        /// </summary>
        public ParticipantInterestStringAdapter(Activity context, List<ParticipantInterestBaseClass> items)
        {
            this.context = context;
            this.items = items;

        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override ParticipantInterestBaseClass this[int index]
        {
            get { return items[index]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        /// <summary>
        /// Reuses convertView when given, otherwise inflates the interest row without a parent. The
        /// title view is looked up and its font set on every call, since no holder is cached. Any
        /// exception while binding is swallowed, and the view is returned as it stands.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            try
            {
                ParticipantInterestBaseClass item = items[position];
                view = view ?? context.LayoutInflater.Inflate(Resource.Layout.PartipantInterest, null);
                var txttitle = view.FindViewById<TextView>(Resource.Id.titleview);
                txttitle.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
                txttitle.Text = item.title;
            }
            catch (Exception)
            {

            }
            return view;
        }
    }
}
