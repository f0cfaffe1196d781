using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Widget;
using EventApp.HelperClasses;
using EventApp.Models;

namespace EventApp
{
    // The items of one social media feed of the event (its RSS or Facebook source read into the device's database),
    // newest first; an item opens in SocialMediaNewsFeedDetailActivity.
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SocialMediaDetailActivity : Activity
    {
        private List<NewsRSSFeeds> items = new List<NewsRSSFeeds>();
        private ListView listView;
        private string feedType;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            int feedId = Convert.ToInt32(Intent.GetStringExtra("SocialMediaFeedId"));
            string source = Intent.GetStringExtra("SocialMediaSource");
            feedType = Intent.GetStringExtra("SocialMediaFeedType");

            var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            var header = new TextView(this) { Text = Intent.GetStringExtra("Title") };
            header.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            header.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            header.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
            layout.AddView(header);
            listView = new ListView(this);
            listView.ItemClick += (sender, e) => OpenItem(items[e.Position]);
            layout.AddView(listView);
            SetContentView(layout);

            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            int eventId = Convert.ToInt32(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, AndroidSecureStorage.GlobalEventId)));

            var connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            if (activeConnection != null && activeConnection.IsConnected && !string.IsNullOrEmpty(source))
            {
                if (feedType == "Facebook")
                    await APIClient.getInstance().GetNewsFeedFB(source, feedId, eventId);
                else
                    await APIClient.getInstance().GetNewsFeedRSS(source, feedId, eventId);
            }

            items = SQLClient.getInstance().GetNewsRSSFeed(feedId, eventId).OrderByDescending(x => x.itemPubDate).ToList();
            RunOnUiThread(() => listView.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, items.Select(x => x.itemTitle).ToList()));
        }

        private void OpenItem(NewsRSSFeeds item)
        {
            var intent = new Android.Content.Intent(this, typeof(SocialMediaNewsFeedDetailActivity));
            intent.PutExtra("FeedType", feedType);
            intent.PutExtra("itemTitle", item.itemTitle);
            intent.PutExtra("itemPubDate", item.itemPubDate.ToString());
            intent.PutExtra("link", item.itemlink);
            intent.PutExtra("itemDescription", item.itemDescription);
            StartActivity(intent);
        }
    }
}
