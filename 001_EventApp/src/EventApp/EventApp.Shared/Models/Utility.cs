using System;
using Newtonsoft.Json.Linq;
using SQLite;

namespace EventApp.Models
{
    public class ApplicationInstanceTags
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ApplicationInstanceId { get; set; }
        public string TagName { get; set; }

        public static ApplicationInstanceTags ParseFromJson(JObject jObj, int eventId)
        {
            return new ApplicationInstanceTags
            {
                Id = jObj["Id"] != null ? Convert.ToInt32(jObj["Id"].ToString()) : 0,
                ApplicationInstanceId = eventId,
                TagName = jObj["TagName"] != null ? jObj["TagName"].ToString() : string.Empty
            };
        }
    }

    public class Utility
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int utilityId { get; set; }
        public int eventId { get; set; }
        public DateTime ProgramDatetime { get; set; }
        public DateTime customCategoryDatetime { get; set; }
        public DateTime NotificationDatetime { get; set; }
        public DateTime ParticipantDatetime { get; set; }
        public DateTime BrandDatetime { get; set; }
        public DateTime SocialDatetime { get; set; }
        public DateTime MyInformationDateTime { get; set; }
        public DateTime MyTicketDatetime { get; set; }
        public DateTime GamificationDateTime { get; set; }

        public static Utility Instanstiate()
        {
            return new Utility();
        }
    }

    public class LiveStreaming
    {
        [PrimaryKey]
        public int EventId { get; set; }
        public bool EnableLiveStreaming { get; set; }
        public bool EnableWebAccessToStream { get; set; }
        public string LiveStreamType { get; set; }
        public string LiveStreamData { get; set; }
        public string LiveStreamBaseLink { get; set; }
        public string LiveStreamingAccessCode { get; set; }
    }

    public class ImageArchive
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
