using System;
using Newtonsoft.Json.Linq;
using SQLite;

namespace EventApp.Models
{
    public class Dialogue
    {
        [PrimaryKey]
        public int NotificationId { get; set; }
        public int eventId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string NotificationType { get; set; }
        public string Code { get; set; }
        public string Group { get; set; }
        public string NotificationGroup { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public DateTime Created { get; set; }
        public int SortOrder { get; set; }
        public int ParentQuestionnaireId { get; set; }
        public int IndentityId { get; set; }
        [Ignore]
        public bool IsPartOfSurvey
        {
            get
            {
                return ParentQuestionnaireId != 0;
            }
        }
        public bool IsRespondOnlyOnce { get; set; }
        public bool IsAllowNoResponse { get; set; }
        public bool EnableClientShowResults { get; set; }
        public bool EnableResponseAnonymously { get; set; }
        public string TextAnswer { get; set; }
        public bool isRead { get; set; }

        public static Dialogue ParseFromJson(JObject jObj, int eventId)
        {
            return new Dialogue
            {
                NotificationId = jObj["Id"] != null ? Convert.ToInt32(jObj["Id"].ToString()) : 0,
                eventId = eventId,
                Title = jObj["Title"] != null ? jObj["Title"].ToString() : string.Empty,
                Description = jObj["Description"] != null ? jObj["Description"].ToString() : string.Empty,
                NotificationType = jObj["NotificationType"] != null ? jObj["NotificationType"].ToString() : string.Empty,
                Code = jObj["Code"] != null ? jObj["Code"].ToString() : string.Empty,
                Group = jObj["Group"] != null ? jObj["Group"].ToString() : string.Empty,
                NotificationGroup = jObj["NotificationGroup"] != null ? jObj["NotificationGroup"].ToString() : string.Empty,
                ImageUrl = jObj["ImageUrl"] != null ? jObj["ImageUrl"].ToString() : string.Empty,
                ThumbnailUrl = jObj["ThumbnailUrl"] != null ? jObj["ThumbnailUrl"].ToString() : string.Empty,
                Created = jObj.Value<DateTime?>("Created") ?? DateTime.MinValue,
                SortOrder = jObj["SortOrder"] != null ? Convert.ToInt32(jObj["SortOrder"].ToString()) : 0,
                ParentQuestionnaireId = jObj["ParentQuestionnaireId"] != null && jObj["ParentQuestionnaireId"].Type != JTokenType.Null ? Convert.ToInt32(jObj["ParentQuestionnaireId"].ToString()) : 0,
                IsRespondOnlyOnce = jObj["IsRespondOnlyOnce"] != null && Convert.ToBoolean(jObj["IsRespondOnlyOnce"].ToString()),
                IsAllowNoResponse = jObj["IsAllowNoResponse"] != null && Convert.ToBoolean(jObj["IsAllowNoResponse"].ToString()),
                EnableClientShowResults = jObj["EnableClientShowResults"] != null && Convert.ToBoolean(jObj["EnableClientShowResults"].ToString()),
                EnableResponseAnonymously = jObj["EnableResponseAnonymously"] != null && Convert.ToBoolean(jObj["EnableResponseAnonymously"].ToString()),
                TextAnswer = string.Empty,
                isRead = false
            };
        }
    }

    public class NotificationOptions
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int eventId { get; set; }
        public int NotificationId { get; set; }
        public int NotificationItemId { get; set; }
        public string Text { get; set; }
        public int IsSelected { get; set; }
        public int NotificationItemInitialRank { get; set; }
        public int NotificationItemGivenRank { get; set; }
        public int GivenScaleValue { get; set; }
    }

    public class ScaleStatementDimensions
    {
        [PrimaryKey, AutoIncrement]
        public int DimensionId { get; set; }
        public int Id { get; set; }
        public int NotificationId { get; set; }
        public int EventId { get; set; }
        public string Label { get; set; }
        public int Value { get; set; }
    }
}
