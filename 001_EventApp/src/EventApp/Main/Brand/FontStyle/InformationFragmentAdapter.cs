/*
 * Builds a ViewPager adapter over information items for the current event. The constructor reads
 * the app id, event id, activity type and folder id from secure storage, blocking on each call.
 * Depending on the activity type it loads either the event's items outside folders or the items of
 * one folder. Each item string is both the page title and the argument for its
 * InformationFragment. The page count starts at the list size, and SetCount can replace it.
 */
using System;
using System.Collections.Generic;
using AndroidX.Fragment.App;

namespace EventApp
{
	public class InformationFragmentAdapter : FragmentPagerAdapter
	{
		int mCount;
		int GlobleEventId;
		int GlobleFolderId_;
		string GlobleActivityType;
		public InformationFragmentAdapter(FragmentManager fm) : base(fm)
		{
			
			int appId = HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
			string eventid = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result;
			 GlobleEventId = Convert.ToInt32(eventid);
			GlobleActivityType = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "ActivityType")).Result;
			string folderid = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "FolderId")).Result;
			 GlobleFolderId_ = Convert.ToInt32(folderid);

			// Any other activity type skips both loads and leaves the empty list, giving zero
			// pages.
			if (GlobleActivityType == "MainExternalUrl" || GlobleActivityType == "MainNormal")
			{
				itemDetail = SQLClient.getInstance().GetInformationListWithoutFolder(GlobleEventId);
			}
			else if (GlobleActivityType == "FolderExternalUrl" || GlobleActivityType == "FolderNormal")
			{
				itemDetail = SQLClient.getInstance().GetInformationListForFolder(GlobleFolderId_, GlobleEventId);
			}
			mCount = itemDetail.Count;
		}
		/// <summary>
		/// Field initializers run before the constructor body, so this list already exists when the
		/// branches above assign or skip it.
		/// </summary>
		List<string> itemDetail = new List<string>();
		// Returns total number of pages
		public override int Count
		{
			get { return mCount; }
		}

		// Returns the fragment to display for that page
		public override AndroidX.Fragment.App.Fragment GetItem(int position)
		{
			return new InformationFragment(itemDetail[position]);
		}

		// Returns the page title for the top indicator
		public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
		{
			return new Java.Lang.String(itemDetail[position]);
		}

		public void SetCount(int count)
		{
			// Counts outside 1 to 10 are ignored; SetCount(3) shows three pages, while SetCount(0)
			// or SetCount(11) leaves the count unchanged.
			if (count > 0 && count <= 10)
			{
				mCount = count;
				NotifyDataSetChanged();
			}
		}
	}
}
