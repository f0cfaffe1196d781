/*
 * Feeds a list view with leaderboard rows, each showing a participant's avatar or initials badge,
 * name, company, title, formatted points and rank. The constructor keeps the caller's list and
 * reads the current app's stored event id from secure storage before returning. GetView inflates a
 * row or takes a recycled one, and caches the row's child views in a GamificationViewHolder kept
 * in the row's Tag. The badge and the rank pill take their colours from the app's top navigation
 * colours. When the navigation background is not dark, the colours are swapped.
 */
namespace EventApp.Adapter
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Views;
    using Android.Widget;
    using EventApp.Core.Model;
    using EventApp.HelperClasses;
    using RenleDex.ChatLib;

    #endregion

    /// <summary>
    /// Holds the list it was given rather than a copy, so Count and the indexer reflect any later
    /// change the caller makes to that list.
    /// </summary>
    public class GamificationParticipantListAdapter : BaseAdapter<LeaderboardParticipant>
    {
        #region Private variables

        LayoutInflater m_Inflater;
        Context m_Context;
        int GlobleEventId;
        List<LeaderboardParticipant> leaderboardParticipants;

        #endregion

        #region ParticipantListAdapter Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EventApp.Adapter.GamificationParticipantListAdapter"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="_leaderboardParticipants">Leaderboard participants.</param>
        public GamificationParticipantListAdapter(Context context, List<LeaderboardParticipant> _leaderboardParticipants, bool onlyFavorites = false)
        {
            m_Context = context;
            m_Inflater = LayoutInflater.From(context);
            // Reading .Result blocks the calling thread until each secure-storage read completes,
            // so both lookups finish before the constructor returns.
            int currentAppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            // The storage key is built from the current app id, so each app keeps its own event id
            // under the same "GlobalEventId" name.
            string eventIDStr = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentAppId, "GlobalEventId")).Result;
            // Convert.ToInt32 returns 0 for a null string and throws FormatException for text that
            // is not a number.
            GlobleEventId = Convert.ToInt32(eventIDStr);
            leaderboardParticipants = _leaderboardParticipants;
        }

        #endregion

        /// <summary>
        /// Gets the <see cref="LeaderboardParticipant"/> at the specified position.
        /// </summary>
        /// <param name="position">Position.</param>
        public override LeaderboardParticipant this[int position]
        {
            get { return leaderboardParticipants[position]; }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public override int Count
        {
            get { return leaderboardParticipants.Count; }
        }

        /// <summary>
        /// Gets the item identifier.
        /// </summary>
        /// <param name="position">Position.</param>
        public override long GetItemId(int position)
        {
            // The id is the row index itself; for example, the third row has id 2.
            return position;
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="position">Position.</param>
        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">Parent.</param>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            GamificationViewHolder holder;
            // A row is inflated only when the list view has no recycled row to pass in; the holder
            // spares the FindViewById lookups when that row is reused later.
            if (convertView == null)
            {
                holder = new GamificationViewHolder();
                // Passing parent with attachToRoot false lets the row's layout parameters resolve
                // against the list without the row being added to it here.
                convertView = m_Inflater.Inflate(Resource.Layout.GamificationLeaderboardListRow, parent, false);
                holder.participantsimage = convertView.FindViewById<ImageView>(Resource.Id.participantsimage);
                holder.participantname = convertView.FindViewById<TextView>(Resource.Id.participantname);
                holder.participantcompanyname = convertView.FindViewById<TextView>(Resource.Id.participantcompanyname);
                holder.participantTitle= convertView.FindViewById<TextView>(Resource.Id.participantTitle);
                holder.participantScore = convertView.FindViewById<TextView>(Resource.Id.participantScore);
                holder.participantRank = convertView.FindViewById<TextView>(Resource.Id.participantRank);
                holder.participantRankLinearLayout = convertView.FindViewById<LinearLayout>(Resource.Id.participantRankLinearLayout);
                holder.initialsView = convertView.FindViewById<TextView>(Resource.Id.initialsView);
                convertView.Tag = holder;
            }
            else
            {
                // A recycled row carries the holder that was stored in its Tag when the row was
                // first inflated.
                holder = convertView.Tag as GamificationViewHolder;
            }

            // With no icon URL, the initials badge is shown in place of a picture; otherwise the
            // badge is hidden and the icon is loaded into the avatar image.
            if (string.IsNullOrEmpty(leaderboardParticipants[position].IconUrl))
            {
                holder.initialsView.Visibility = ViewStates.Visible;
                // The badge text is derived from the first and last name by the Utils helper.
                holder.initialsView.Text = Utils.getUserFirstandLastChar(leaderboardParticipants[position].FirstName, leaderboardParticipants[position].LastName);
                holder.initialsView.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                // By default the badge is an oval filled and outlined in the navigation background
                // colour, with text in the navigation foreground colour.
                var shape_initials = new GradientDrawable();
                shape_initials.SetShape(ShapeType.Oval);
                shape_initials.SetCornerRadius(100);
                shape_initials.SetColor((int)Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                shape_initials.SetStroke(1, Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
              
                // On a light navigation background, the fill and outline switch to the foreground
                // colour and the text switches to the background colour, so the same pair of
                // colours appears reversed.
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    shape_initials.SetColor((int)Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    shape_initials.SetStroke(1, Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    holder.initialsView.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                }
                holder.initialsView.SetBackgroundDrawable(shape_initials);
            }
            else
            {
                // Invisible rather than Gone keeps the space of the initials view in the row
                // layout. Because rows are recycled, the visibility must be set on both branches.
                holder.initialsView.Visibility = ViewStates.Invisible;
                // The icon is fetched through the app's cached image loader into
                // participantsimage.
                MyApp.picassoWithCache.Load(leaderboardParticipants[position].IconUrl).Into(holder.participantsimage);
            }

            holder.participantname.SetTypeface(FontFactory.GetFontMedium(m_Context), TypefaceStyle.Normal);
            holder.participantcompanyname.SetTypeface(FontFactory.GetFontRegular(m_Context), TypefaceStyle.Normal);
            holder.participantTitle.SetTypeface(FontFactory.GetFontRegular(m_Context), TypefaceStyle.Normal);
            holder.participantScore.SetTypeface(FontFactory.GetFontRegular(m_Context), TypefaceStyle.Normal);
            holder.initialsView.SetTypeface(FontFactory.GetFontRegular(m_Context), TypefaceStyle.Normal);


            // First and last name are joined with a space; in C# concatenation a null part becomes
            // empty text.
            holder.participantname.Text = leaderboardParticipants[position].FirstName + " " + leaderboardParticipants[position].LastName;
            holder.participantcompanyname.Text = leaderboardParticipants[position].Company;
            holder.participantcompanyname.SetTextColor(Android.Graphics.Color.ParseColor("#4C4C4C"));

            holder.participantTitle.SetTextColor(Android.Graphics.Color.ParseColor("#4C4C4C"));
            int points = leaderboardParticipants[position].Points;
            holder.participantTitle.Text = leaderboardParticipants[position].Title;

            // The "0,0" format with the invariant culture groups thousands with commas and shows
            // at least two digits. For example, 1234 gives "1,234", 5 gives "05" and 0 gives "00".
            // The localized points word follows the number.
            holder.participantScore.Text = points.ToString("0,0", CultureInfo.InvariantCulture) + " " + convertView.Resources.GetString(Resource.String.msgpoints);


            holder.participantScore.SetTextColor(Android.Graphics.Color.ParseColor("#4C4C4C"));
            holder.participantRank.Text = leaderboardParticipants[position].Rank.ToString();

            // The rank sits in a white rounded pill whose 3-pixel outline uses the navigation
            // background colour. When that background is light, the outline uses the foreground
            // colour instead.
            var shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            shape.SetCornerRadius(100);
            shape.SetColor((int)Android.Graphics.Color.White);
            shape.SetStroke(3, Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
            if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
            {
                shape.SetStroke(3, Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

            }
            // A new drawable is built for every bind, so the pill on a recycled row never keeps
            // the outline colour of an earlier row.
            holder.participantRankLinearLayout.SetBackgroundDrawable(shape);

            return convertView;
        }
    }
}
