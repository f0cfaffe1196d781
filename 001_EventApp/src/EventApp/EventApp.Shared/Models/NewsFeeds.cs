using System;
using SQLite;

namespace EventApp.Models
{
    public class NewsFeeds
    {
        [PrimaryKey]
        public int feedId { get; set; }
        public int eventId { get; set; }
        public string Name { get; set; }
        public string SortOrder { get; set; }
        public string FeedType { get; set; }
        public string GlobalTimeOffset { get; set; }
        public string Source { get; set; }
    }

    public class NewsRSSFeeds
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int feedId { get; set; }
        public int eventId { get; set; }
        public string Title { get; set; }
        public string itemTitle { get; set; }
        public string itemlink { get; set; }
        public string itemDescription { get; set; }
        public string itemguid { get; set; }
        public DateTime itemPubDate { get; set; }
    }

    public class EventAdvertisements
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string ApplicationId { get; set; }
        public string AdvertisementsId { get; set; }
        public string PageUrl { get; set; }
        public string BannerUrl { get; set; }
    }
}
