/*
 * Builds the pages of a swipeable program-detail pager. The constructor reads the app id from
 * AndroidSecureStorage, then the event id, activity type, track title and start date stored under
 * that app. It loads the event's programs through SQLClient and keeps the ids of the programs that
 * match the activity type. Count, GetItem and GetPageTitleFormatted all index that same id list.
 * SetCount can later change the reported page count and tell the pager to refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using AndroidX.Fragment.App;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;


namespace EventApp
{
    public class ProgramFragmentAdapter : FragmentPagerAdapter
    {

        /// <summary>
        /// Page count returned by Count. It is set from itemDetail at the end of the constructor,
        /// so it stays 0 if loading throws before that point.
        /// </summary>
        private int mCount;
        /// <summary>
        /// Program item ids as strings, one per page in pager order. It starts empty, so an
        /// unmatched activity type still yields a usable zero-length list.
        /// </summary>
        List<string> itemDetail = new List<string>();
        private int GlobleEventId;
        private string GlobleActivityType;
        private string GlobleTrackTitle;
        private string GlobleStart_Date;
        
        private int AppId;

        public ProgramFragmentAdapter(AndroidX.Fragment.App.FragmentManager fm) : base(fm)
        {
            try
            {
                // Each .Result blocks the constructor until the stored value is read. The app id
                // scopes every later key through GetFormattedAppString.
                AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                var globleEventIdString = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                // Convert.ToInt32 returns 0 for a null string, so a missing stored value makes the
                // lookups below use event 0.
                GlobleEventId = Convert.ToInt32(globleEventIdString);
                GlobleActivityType = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "ActivityType")).Result;
                GlobleTrackTitle = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "ProgramTrackTitle")).Result;
                GlobleStart_Date = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "StartDate")).Result;
                List<Programs> ListPrograms = SQLClient.getInstance().GetProgramList(GlobleEventId);
                MenuEvents eventItem = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);
                // Dates are shifted in place before filtering, so the ProgramTrack date comparison
                // below sees the converted start dates.
                if (Utils.ShowProgramsInLocalTimeZone)
                {
                    for (int i= 0; i< ListPrograms.Count; i++)
                    {
                        ListPrograms[i].StartDate = TimeZoneHelper.GetLocalDateTime(ListPrograms[i].StartDate, eventItem.TimeZoneIanaName);
                        ListPrograms[i].EndDate = TimeZoneHelper.GetLocalDateTime(ListPrograms[i].EndDate, eventItem.TimeZoneIanaName);
                    }

                }
                if (GlobleActivityType == "ProgramMain") {
                    // Programs whose Track is empty form the main program list.
                    var filteredList = ListPrograms.Where(x => x.Track == "").ToList();
                    itemDetail = filteredList.Select(x => x.programItemId.ToString()).ToList();
                }
                else if (GlobleActivityType == "ProgramTrack") {
                    // Only the Date parts are compared. For example, a program starting at 14:30
                    // on the stored start date matches.
                    var filteredList = ListPrograms.Where(x => x.Track == GlobleTrackTitle && x.StartDate.Date == Convert.ToDateTime(GlobleStart_Date).Date).ToList();
                    itemDetail = filteredList.Select(x => x.programItemId.ToString()).ToList();
                }
                else if (GlobleActivityType == "MyProgram") {
                    var filteredList = ListPrograms.Where(x => x.MyProgram == 1).ToList();
                    itemDetail = filteredList.Select(x => x.programItemId.ToString()).ToList();
                }
                else if (GlobleActivityType == "ProgramFiltered") {
                    // Tag filtering runs as a separate SQLClient query instead of over
                    // ListPrograms. Only ids are kept, so the time zone shift above does not
                    // matter here.
                    var tags = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "SelectedTags")).Result;
                    var filteredList = SQLClient.getInstance().GetMyProgramByTagsList(GlobleEventId, tags);
                    itemDetail = filteredList.Select(x => x.programItemId.ToString()).ToList();
                }
                // Any other activity type leaves itemDetail empty, which gives zero pages.
                mCount = itemDetail.Count;
            }
            catch (Exception ex) { }
        }
        public override int Count
        {
            get
            {
                return mCount;
            }
        }

        public override Fragment GetItem(int position)
        {
            // Each page gets a new ProgramFragment built from the id at that position in
            // itemDetail.
            return new ProgramFragment(itemDetail[position]);

        }


        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {

            // Page titles are the program ids themselves.
            return new Java.Lang.String(itemDetail[position]);
        }


        public void SetCount(int count)
        {
            try
            {
                // Only counts from 1 to 10 are accepted. Any other value leaves the count
                // unchanged and sends no notification.
                if (count > 0 && count <=10)
                {
                    mCount = count;
                    // NotifyDataSetChanged makes the pager read Count again.
                    NotifyDataSetChanged();
                }
            }
            catch (Exception ex) { }
        }
    }

}
