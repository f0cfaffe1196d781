/*
 * Defines two SQLite-mapped event records, AllEvents and the larger MenuEvents, each with a static
 * factory that copies fields out of a Json.NET JObject. The factories read each key by its JSON
 * name and fall back to false, 0 or an empty string when the key is absent. A key that is present
 * has its token text converted with System.Convert, so text that does not parse throws instead of
 * falling back. MenuEvents also stamps the parse time, keeps the caller's event code, and links a
 * nested live-streaming object back to its event's Id.
 */
using System;
using Newtonsoft.Json.Linq;
using SQLite;

using EventApp.Core.HelperClasses;

namespace EventApp.Models
{
    /// <summary>
    /// One event as listed to the user, keyed by the server's event id. Its event code does not
    /// come from the JSON; the caller of ParseFromJson supplies it.
    /// </summary>
    public class AllEvents
    {
        /// <summary>
        /// SQLite primary key. ParseFromJson fills it from the JSON key Id, so two rows parsed from
        /// the same event share one key.
        /// </summary>
        [PrimaryKey]
        public int ListApplicationId { get; set; }
        public bool IsCurrent { get; set; }
        public bool RequiresApplicationCode { get; set; }
        public string Name { get; set; }
        public bool HasTicket { get; set; }
        public string Description { get; set; }
        public string ListLogoUrl { get; set; }
        public string EventCode { get; set; }
        /// <summary>
        /// ParseFromJson does not read this, so it stays false on parsed rows.
        /// </summary>
        public bool IsMultiInstanceApplication { get; set; }
        public int SortOrder { get; set; }
        public bool EnableNewsFeeds { get; set; }
        public bool EnableMyProgram { get; set; }
        public bool EnableProgram { get; set; }
        /// <summary>
        /// Filled from the JSON key EnableMyExtraInformation, not from a key of the same name.
        /// </summary>
        public bool EnableMyInformation { get; set; }
        public bool EnableInformation { get; set; }
        public bool EnableDialogue { get; set; }
        public bool EnableParticipantList { get; set; }
        public bool EnableUserEditedParticipant { get; set; }
        public bool EnableNotes { get; set; }
        public bool EnableImageArchive { get; set; }
        public bool RequireEventCheckIn { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// ParseFromJson does not read this either, so it stays false on parsed rows.
        /// </summary>
        public bool RequiresNameToJoin { get; set; }
        public bool EnableParticipantSelfCheckIn { get; set; }
        public bool EnableGamification { get; set; }
        public DateTime GamificationLastModifiedDate { get; set; }

        public static AllEvents ParseFromJson(JObject resObj, string eventCode = "")
        {
            // The date tokens go to DateHelper.ParseDateSafe without a null check, so an absent
            // key passes null straight through.
            var StartDate = DateHelper.ParseDateSafe(resObj["StartDate"]);
            var EndDate = DateHelper.ParseDateSafe(resObj["EndDate"]);
            var GamificationLastModifiedDate = DateHelper.ParseDateSafe(resObj["GamificationLastModifiedDate"]);
            // Each flag defaults to false when its key is missing, except EnableGamification,
            // which defaults to true. Strings default to empty and numbers to 0, and EventCode is
            // the caller's argument.
            return new AllEvents
            {
                ListApplicationId = resObj["Id"] != null ? Convert.ToInt32(resObj["Id"].ToString()) : 0,
                IsCurrent = resObj["IsCurrent"] != null ? Convert.ToBoolean(resObj["IsCurrent"].ToString()) : false,
                RequiresApplicationCode = resObj["RequiresApplicationCode"] != null ? Convert.ToBoolean(resObj["RequiresApplicationCode"].ToString()) : false,
                Name = resObj["Name"] != null ? resObj["Name"].ToString() : string.Empty,
                HasTicket = resObj["HasTicket"] != null ? Convert.ToBoolean(resObj["HasTicket"].ToString()) : false,
                Description = resObj["Description"] != null ? resObj["Description"].ToString() : string.Empty,
                ListLogoUrl = resObj["ListLogoUrl"] != null ? resObj["ListLogoUrl"].ToString() : string.Empty,
                SortOrder = resObj["SortOrder"] != null ? Convert.ToInt32(resObj["SortOrder"].ToString()) : 0,
                EnableNewsFeeds = resObj["EnableNewsFeeds"] != null ? Convert.ToBoolean(resObj["EnableNewsFeeds"].ToString()) : false,
                EnableMyProgram = resObj["EnableMyProgram"] != null ? Convert.ToBoolean(resObj["EnableMyProgram"].ToString()) : false,
                EnableProgram = resObj["EnableProgram"] != null ? Convert.ToBoolean(resObj["EnableProgram"].ToString()) : false,
                EnableMyInformation = resObj["EnableMyExtraInformation"] != null ? Convert.ToBoolean(resObj["EnableMyExtraInformation"].ToString()) : false,
                EnableInformation = resObj["EnableInformation"] != null ? Convert.ToBoolean(resObj["EnableInformation"].ToString()) : false,
                EnableDialogue = resObj["EnableDialogue"] != null ? Convert.ToBoolean(resObj["EnableDialogue"].ToString()) : false,
                EnableParticipantList = resObj["EnableParticipantList"] != null ? Convert.ToBoolean(resObj["EnableParticipantList"].ToString()) : false,
                EnableUserEditedParticipant = resObj["EnableUserEditedParticipant"] != null ? Convert.ToBoolean(resObj["EnableUserEditedParticipant"].ToString()) : false,
                EnableNotes = resObj["EnableNotes"] != null ? Convert.ToBoolean(resObj["EnableNotes"].ToString()) : false,
                EnableImageArchive = resObj["EnableImageArchive"] != null ? Convert.ToBoolean(resObj["EnableImageArchive"].ToString()) : false,
                RequireEventCheckIn = resObj["RequireEventCheckIn"] != null ? Convert.ToBoolean(resObj["RequireEventCheckIn"].ToString()) : false,
                Latitude = resObj["Latitude"] != null ? Convert.ToDouble(resObj["Latitude"].ToString()) : 0,
                Longitude = resObj["Longitude"] != null ? Convert.ToDouble(resObj["Longitude"].ToString()) : 0,
                Address = resObj["Address"] != null ? resObj["Address"].ToString() : string.Empty,
                City = resObj["City"] != null ? resObj["City"].ToString() : string.Empty,
                StartDate = StartDate,
                EndDate = EndDate,
                EventCode = eventCode,
                EnableParticipantSelfCheckIn = resObj["EnableParticipantSelfCheckIn"] != null ? Convert.ToBoolean(resObj["EnableParticipantSelfCheckIn"].ToString()) : false,
                EnableGamification = resObj["EnableGamification"] != null ? Convert.ToBoolean(resObj["EnableGamification"].ToString()) : true,
                GamificationLastModifiedDate = GamificationLastModifiedDate
            };
        }
    }
    /// <summary>
    /// An event as cached for the menu. It holds everything AllEvents holds plus messaging,
    /// activity feeds, live streaming, time zones and ticket scanning, and it is keyed by Id
    /// instead of ListApplicationId.
    /// </summary>
    public class MenuEvents
    {
        /// <summary>
        /// Primary key taken from the JSON key Id, the same value AllEvents stores as
        /// ListApplicationId.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public bool IsCurrent { get; set; }
        public bool RequiresApplicationCode { get; set; }
        public string Name { get; set; }
        public bool HasTicket { get; set; }
        public string Description { get; set; }
        public string ListLogoUrl { get; set; }
        /// <summary>
        /// Like the AllEvents field of the same name, ParseFromJson does not set this, so it stays
        /// false on parsed rows.
        /// </summary>
        public bool IsMultiInstanceApplication { get; set; }
        public int SortOrder { get; set; }
        public bool EnableNewsFeeds { get; set; }
        public bool EnableMyProgram { get; set; }
        public bool EnableProgram { get; set; }
        public bool EnableActivityFeeds { get; set; }
        /// <summary>
        /// Filled from the JSON key EnableMyExtraInformation, as in AllEvents.
        /// </summary>
        public bool EnableMyInformation { get; set; }
        public bool EnableInformation { get; set; }
        public bool EnableDialogue { get; set; }
        public bool EnableParticipantList { get; set; }
        public bool EnableUserEditedParticipant { get; set; }
        public bool EnableNotes { get; set; }
        public bool EnableMessaging { get; set; }
        public bool EnableImageArchive { get; set; }
        public bool RequireEventCheckIn { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Not read by ParseFromJson, so it stays false on parsed rows.
        /// </summary>
        public bool RequiresNameToJoin { get; set; }
        /// <summary>
        /// Set to the local DateTime.Now at parse time, which records when this copy of the event
        /// was built.
        /// </summary>
        public DateTime date { get; set; }
        /// <summary>
        /// The code handed to ParseFromJson, not a value read from the JSON.
        /// </summary>
        public string eventCode { get; set; }
        public bool EnableParticipantSelfCheckIn { get; set; }
        /// <summary>
        /// Ignore keeps this property out of the table, as it does IsArchived, LiveStreamingDto and
        /// the display name below. These values are therefore only meaningful on objects fresh from
        /// ParseFromJson and keep their defaults after a load from SQLite.
        /// </summary>
        [Ignore]
        public bool IsDeleted { get; set; }
        [Ignore]
        public bool IsArchived { get; set; }
        public bool EnableGamification { get; set; }
        public DateTime GamificationLastModifiedDate { get; set; }
        /// <summary>
        /// Nested live-streaming settings. ParseFromJson copies this event's Id into their EventId.
        /// </summary>
        [Ignore]
        public LiveStreaming LiveStreamingDto { get; set; }
        /// <summary>
        /// IANA zone name from the JSON key IanaTimeZone. TimeZoneDotNetId below holds the value of
        /// the key WindowsTimeZone.
        /// </summary>
        public string TimeZoneIanaName { get; set; }
        public string TimeZoneDotNetId { get; set; }
        /// <summary>
        /// The IANA name with each underscore turned into a space, so America/New_York becomes
        /// America/New York. It needs TimeZoneIanaName to be non-null, and ParseFromJson ensures
        /// that by storing an empty string when the key is missing.
        /// </summary>
        [Ignore]
        public string TimeZoneIanaDisplayName
        {
            get
            {
                return TimeZoneIanaName.Replace('_', ' ');
            }
        }
        /// <summary>
        /// Defaults to false when the JSON has no IsTicketScannable key.
        /// </summary>
        public bool IsTicketScannable { get; set; }

        /// <summary>
        /// Same conversion rules as AllEvents.ParseFromJson, so a present but unparseable value
        /// throws. The code argument is stored as eventCode, and the parse time is stored as date.
        /// </summary>
        public static MenuEvents ParseFromJson(JObject resObj, string code)
        {
            // These date tokens are also passed on unchecked, with null for an absent key.
            var StartDate = DateHelper.ParseDateSafe(resObj["StartDate"]);
            var EndDate = DateHelper.ParseDateSafe(resObj["EndDate"]);
            var GamificationLastModifiedDate = DateHelper.ParseDateSafe(resObj["GamificationLastModifiedDate"]);
            // Missing flags default to false, except EnableGamification, which defaults to true.
            // The nested LiveStreamingDto is rebuilt by serializing its token back to JSON text
            // and deserializing that text into a LiveStreaming, and it stays null when the key is
            // absent.
            var menuEvents = new MenuEvents
            {
                Id = resObj["Id"] != null ? Convert.ToInt32(resObj["Id"].ToString()) : 0,
                IsCurrent = resObj["IsCurrent"] != null ? Convert.ToBoolean(resObj["IsCurrent"].ToString()) : false,
                RequiresApplicationCode = resObj["RequiresApplicationCode"] != null ? Convert.ToBoolean(resObj["RequiresApplicationCode"].ToString()) : false,
                Name = resObj["Name"] != null ? resObj["Name"].ToString() : string.Empty,
                HasTicket = resObj["HasTicket"] != null ? Convert.ToBoolean(resObj["HasTicket"].ToString()) : false,
                Description = resObj["Description"] != null ? resObj["Description"].ToString() : string.Empty,
                ListLogoUrl = resObj["ListLogoUrl"] != null ? resObj["ListLogoUrl"].ToString() : string.Empty,
                SortOrder = resObj["SortOrder"] != null ? Convert.ToInt32(resObj["SortOrder"].ToString()) : 0,
                EnableNewsFeeds = resObj["EnableNewsFeeds"] != null ? Convert.ToBoolean(resObj["EnableNewsFeeds"].ToString()) : false,
                EnableMyProgram = resObj["EnableMyProgram"] != null ? Convert.ToBoolean(resObj["EnableMyProgram"].ToString()) : false,
                EnableActivityFeeds = resObj["EnableActivityFeeds"] != null ? Convert.ToBoolean(resObj["EnableActivityFeeds"].ToString()) : false,
                EnableMyInformation = resObj["EnableMyExtraInformation"] != null ? Convert.ToBoolean(resObj["EnableMyExtraInformation"].ToString()) : false,
                EnableProgram = resObj["EnableProgram"] != null ? Convert.ToBoolean(resObj["EnableProgram"].ToString()) : false,
                EnableInformation = resObj["EnableInformation"] != null ? Convert.ToBoolean(resObj["EnableInformation"].ToString()) : false,
                EnableDialogue = resObj["EnableDialogue"] != null ? Convert.ToBoolean(resObj["EnableDialogue"].ToString()) : false,
                EnableParticipantList = resObj["EnableParticipantList"] != null ? Convert.ToBoolean(resObj["EnableParticipantList"].ToString()) : false,
                EnableUserEditedParticipant = resObj["EnableUserEditedParticipant"] != null ? Convert.ToBoolean(resObj["EnableUserEditedParticipant"].ToString()) : false,
                EnableNotes = resObj["EnableNotes"] != null ? Convert.ToBoolean(resObj["EnableNotes"].ToString()) : false,
                EnableMessaging = resObj["EnableMessaging"] != null ? Convert.ToBoolean(resObj["EnableMessaging"].ToString()) : false,
                EnableImageArchive = resObj["EnableImageArchive"] != null ? Convert.ToBoolean(resObj["EnableImageArchive"].ToString()) : false,
                RequireEventCheckIn = resObj["RequireEventCheckIn"] != null ? Convert.ToBoolean(resObj["RequireEventCheckIn"].ToString()) : false,
                Latitude = resObj["Latitude"] != null ? Convert.ToDouble(resObj["Latitude"].ToString()) : 0,
                Longitude = resObj["Longitude"] != null ? Convert.ToDouble(resObj["Longitude"].ToString()) : 0,
                Address = resObj["Address"] != null ? resObj["Address"].ToString() : string.Empty,
                City = resObj["City"] != null ? resObj["City"].ToString() : string.Empty,
                StartDate = StartDate,
                EndDate = EndDate,
                date = DateTime.Now,
                eventCode = code,
                EnableParticipantSelfCheckIn = resObj["EnableParticipantSelfCheckIn"] != null ? Convert.ToBoolean(resObj["EnableParticipantSelfCheckIn"].ToString()) : false,
                IsDeleted = resObj["IsDeleted"] != null ? Convert.ToBoolean(resObj["IsDeleted"].ToString()) : false,
                IsArchived = resObj["IsArchived"] != null ? Convert.ToBoolean(resObj["IsArchived"].ToString()) : false,
                EnableGamification = resObj["EnableGamification"] != null ? Convert.ToBoolean(resObj["EnableGamification"].ToString()) : true,
                GamificationLastModifiedDate = GamificationLastModifiedDate,
                LiveStreamingDto = resObj["LiveStreamingDto"] != null ? Newtonsoft.Json.JsonConvert.DeserializeObject<LiveStreaming>(resObj["LiveStreamingDto"].ToString()) : null,
                TimeZoneIanaName = resObj["IanaTimeZone"] != null ? resObj["IanaTimeZone"].ToString() : string.Empty,
                TimeZoneDotNetId = resObj["WindowsTimeZone"] != null ? resObj["WindowsTimeZone"].ToString() : string.Empty,
                IsTicketScannable = resObj["IsTicketScannable"] != null ? Convert.ToBoolean(resObj["IsTicketScannable"].ToString()) : false
            };
            // Links the nested object back to its event by copying Id into it. The guard skips
            // events whose JSON had no LiveStreamingDto key.
            if (menuEvents.LiveStreamingDto != null)
                menuEvents.LiveStreamingDto.EventId = menuEvents.Id;
            return menuEvents;
        }
    }
}
