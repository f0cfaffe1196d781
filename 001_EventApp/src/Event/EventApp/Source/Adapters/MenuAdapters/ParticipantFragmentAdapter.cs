/*
 * Pages through participants of the current app's global event, with one ParticipantFragment per
 * participant id. The ids are read once in the constructor and can be narrowed to a single id when
 * the pager is opened from a feed click. Each page is titled with its id.
 */
using AndroidX.Fragment.App;
using Java.Lang;
using System.Collections.Generic;
using System.Linq;

namespace EventApp
{
    public class ParticipantFragmentAdapter : FragmentPagerAdapter
    {
        List<string> itemDetail = new List<string>();
        private int GlobleEventId;
        private int AppId;

        public ParticipantFragmentAdapter(FragmentManager fm,string comeFrom,string ParticipantId) : base(fm)
        {
            // .Result blocks until the stored value is read.
            AppId = HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string GlobalEventIds = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
            // Convert.ToInt32 returns 0 for a null string and throws for non-numeric text.
            GlobleEventId = System.Convert.ToInt32(GlobalEventIds);

            // The favourites flag is read only here, so later changes to it do not change the
            // pages.
            itemDetail = SQLClient.getInstance().GetParticipants(GlobleEventId, ParticipantActivity.isFavouritesOpen).Select(x => x.ParticipantId.ToString()).ToList();

            if (!string.IsNullOrEmpty(comeFrom) && comeFrom == "Feedclick")
            {
                // Keeps only the entries equal to ParticipantId; if none match, Count is 0.
                itemDetail = itemDetail.Where(x => x == ParticipantId).ToList();
            }
        }

        public override int Count
        {
            get
            {
                return itemDetail.Count;
            }
        }

        public override Fragment GetItem(int position)
        {
            // A new fragment is created on each call; the id selects the participant it shows.
            return new ParticipantFragment(itemDetail[position]);
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new String(itemDetail[position]);
        }

    }
}
