using System;
using SQLite;

namespace EventApp.Core.Model
{
    public class UsageData
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int AppId { get; set; }
        public string Auth { get; set; }
        public string Type { get; set; }
        public string Action { get; set; }
        public string ItemId { get; set; }
        public DateTime DateTimeUtc { get; set; }
    }

    public class UsageDataContainer
    {
        public UsageData[] UsageData { get; set; }
        public int[] Ids { get; set; }
    }

    public class MyTicket
    {
        [PrimaryKey]
        public int EventId { get; set; }
        public string TicketCode { get; set; }
        public string TicketUrl { get; set; }
        public string TicketPath { get; set; }
    }

    public class UserStateStore
    {
        [PrimaryKey]
        public int eventid { get; set; }
        public string StateGuid { get; set; }
        public string LastModified { get; set; }
        public int StatePollingIntervalInSeconds { get; set; }
    }
}
