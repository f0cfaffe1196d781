/*
 * Lists the gamification rules of the current event. Each row shows the rule's localized title, a
 * sentence giving the points the rule awards with the points part in bold, and the points the user
 * has earned under that rule. The constructor reads the stored event id and loads the rule list
 * once from the local database, so Count and the indexer work on that snapshot. GetView recycles
 * rows through GamificationMyPointsViewHolder, and looks up titles and descriptions as string
 * resources named after the rule value.
 */
namespace EventApp.Adapter
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Text;
    using Android.Text.Style;
    using Android.Views;
    using Android.Widget;
    using EventApp.Core.Gamification;
    using EventApp.Core.HelperClasses;
    using EventApp.Core.Model;
    using EventApp.HelperClasses;


    #endregion

    /// <summary>
    /// Caches a row's three text views. It derives from Java.Lang.Object so it can be stored in the
    /// row's Tag.
    /// </summary>
    public class GamificationMyPointsViewHolder : Java.Lang.Object
    {
        public TextView txtRuleheader { get; set; }
        public TextView txtRuledesc { get; set; }
        public TextView rulepoints { get; set; }
    }

    public class MyPointsListAdapter : BaseAdapter<EventGamificationRule>
    {

        #region Private variables

        LayoutInflater m_Inflater;
        Context m_Context;
        List<EventGamificationRule> gamificationRulelist;
        int GlobleEventId;

        #endregion

        #region ParticipantListAdapter Constructor

        public MyPointsListAdapter(Context context)
        {
            m_Context = context;
            m_Inflater = LayoutInflater.From(context);
            // Reading .Result blocks the calling thread until secure storage answers; the key is
            // scoped by the current app id.
            int currentAppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string eventIDStr = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentAppId, "GlobalEventId")).Result;
            // Convert.ToInt32 gives 0 for a null string and throws for text that is not a number.
            GlobleEventId = Convert.ToInt32(eventIDStr);
            // The rules are loaded once here, and later database changes show only in a new
            // adapter.
            gamificationRulelist = SQLClient.getInstance().GetEventGamificationRules(GlobleEventId);
        }

        public override EventGamificationRule this[int position]
        {
            get { return gamificationRulelist[position]; }
        }

        public override int Count
        {
            get { return gamificationRulelist.Count; }
        }

        public override long GetItemId(int position)
        {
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
            // Any exception during binding is caught without being reported, and convertView is
            // returned as it stands at that point.
            try
            {
                GamificationMyPointsViewHolder holder;
                if (convertView == null)
                {
                    holder = new GamificationMyPointsViewHolder();
                    convertView = m_Inflater.Inflate(Resource.Layout.MyGamificationPointsRow, parent, false);
                    holder.txtRuleheader = convertView.FindViewById<TextView>(Resource.Id.txtRuleheader);
                    holder.txtRuledesc = convertView.FindViewById<TextView>(Resource.Id.txtRuledesc);
                    holder.rulepoints = convertView.FindViewById<TextView>(Resource.Id.rulepoints);
                    convertView.Tag = holder;
                }
                else
                {
                    holder = convertView.Tag as GamificationMyPointsViewHolder;
                }
                holder.txtRuleheader.SetTypeface(FontFactory.GetFontBold(m_Context), TypefaceStyle.Normal);

                // The title resource is named after the rule's string form followed by "Title";
                // for example, a rule value X looks up the resource named XTitle.
                string headerRuleKey = gamificationRulelist[position].Rule.ToString() + "Title";
                string headerruleValue = PackageHelper.getInstance().GetStringResourceByName(m_Context, headerRuleKey);
                holder.txtRuleheader.SetTextColor(Android.Graphics.Color.ParseColor("#404040"));

                holder.txtRuleheader.Text = headerruleValue;

                // The description is joined from four parts: the before-text, the points, the
                // after-text and the rule's own resource string, with a space after each of the
                // first three.
                string BeforeTextdesc = convertView.Resources.GetString(Resource.String.ruledescBefore) + " ";
                string txtruleDescValueNumber = gamificationRulelist[position].Points.ToString() + " ";
                string txtruleDescValuelast = convertView.Resources.GetString(Resource.String.ruledescLast) + " ";

                string DescruleKey = gamificationRulelist[position].Rule.ToString();
                string DescruleValue = PackageHelper.getInstance().GetStringResourceByName(m_Context, DescruleKey);
                string txtruleDesc = BeforeTextdesc + txtruleDescValueNumber + txtruleDescValuelast + DescruleValue;
                SpannableStringBuilder str = SpannableStringBuilder.ValueOf(txtruleDesc);
                // Bold runs from the end of the before-text up to where the rule text starts,
                // covering the points and the after-text. For example, "Get " (4) + "10 " (3) +
                // "points " (7) + "Check in" (8) is 22 characters long, so the span covers 4 to
                // 14, which is "10 points ".
                str.SetSpan(new StyleSpan(TypefaceStyle.Bold), BeforeTextdesc.Length, txtruleDesc.Length - DescruleValue.Length, SpanTypes.InclusiveExclusive);

                holder.txtRuledesc.TextFormatted = str;

                holder.txtRuledesc.SetTypeface(FontFactory.GetFontRegular(m_Context), TypefaceStyle.Normal);
                holder.txtRuledesc.SetTextColor(Android.Graphics.Color.ParseColor("#4C4C4C"));
                holder.rulepoints.SetTypeface(FontFactory.GetFontBold(m_Context), TypefaceStyle.Normal);
                holder.rulepoints.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                // The earned points come from GamificationClass for this rule id and event id,
                // followed by the localized points word.
                holder.rulepoints.Text = GamificationClass.Instance.GetMyRulePoints(gamificationRulelist[position].RuleId, GlobleEventId) + " " + convertView.Resources.GetString(Resource.String.msgpoints);

                // On a light navigation background, the earned points use the foreground colour
                // instead.
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                  
                    holder.rulepoints.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                }
            }
            catch (Exception ex)
            {
            }
            return convertView;
        }

        #endregion
    }
}
