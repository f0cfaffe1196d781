using System;
using Newtonsoft.Json.Linq;
using SQLite;

namespace EventApp.Models
{
    public class CustomCategories
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int customCategoryItemId { get; set; }
        public int eventId { get; set; }
        public string ApplicationId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public string IconUrl { get; set; }
        public string FeaturedImageUrl { get; set; }
        public string FeaturedOrginalImageUrl { get; set; }
        public bool ShowFeatureImageBelowTitle { get; set; }
        public bool HasLinks { get; set; }
        public bool HasMedia { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int SortOrder { get; set; }
        public string ContentType { get; set; }
        public string ContentUrl { get; set; }
        public bool PinnedToMenu { get; set; }
        public int folderId { get; set; }
        public string folderName { get; set; }
        public string folderIconUrl { get; set; }
        public string folderIconUrlOriginal { get; set; }

        public static CustomCategories ParseFromJson(JObject jObj, JObject folderObj, int eventId)
        {
            return new CustomCategories
            {
                customCategoryItemId = jObj["Id"] != null ? Convert.ToInt32(jObj["Id"].ToString()) : 0,
                eventId = eventId,
                ApplicationId = jObj["ApplicationId"] != null ? jObj["ApplicationId"].ToString() : string.Empty,
                Name = jObj["Name"] != null ? jObj["Name"].ToString() : string.Empty,
                Description = jObj["Description"] != null ? jObj["Description"].ToString() : string.Empty,
                Created = jObj.Value<DateTime?>("Created") ?? DateTime.MinValue,
                Modified = jObj.Value<DateTime?>("Modified") ?? DateTime.MinValue,
                IconUrl = jObj["IconUrl"] != null ? jObj["IconUrl"].ToString() : string.Empty,
                FeaturedImageUrl = jObj["FeaturedImageUrl"] != null ? jObj["FeaturedImageUrl"].ToString() : string.Empty,
                FeaturedOrginalImageUrl = jObj["FeaturedOrginalImageUrl"] != null ? jObj["FeaturedOrginalImageUrl"].ToString() : string.Empty,
                ShowFeatureImageBelowTitle = jObj["ShowFeatureImageBelowTitle"] != null && Convert.ToBoolean(jObj["ShowFeatureImageBelowTitle"].ToString()),
                HasLinks = jObj["HasLinks"] != null && Convert.ToBoolean(jObj["HasLinks"].ToString()),
                HasMedia = jObj["HasMedia"] != null && Convert.ToBoolean(jObj["HasMedia"].ToString()),
                Address = jObj["Address"] != null ? jObj["Address"].ToString() : string.Empty,
                City = jObj["City"] != null ? jObj["City"].ToString() : string.Empty,
                Latitude = jObj["Latitude"] != null ? Convert.ToDouble(jObj["Latitude"].ToString()) : 0,
                Longitude = jObj["Longitude"] != null ? Convert.ToDouble(jObj["Longitude"].ToString()) : 0,
                SortOrder = jObj["SortOrder"] != null ? Convert.ToInt32(jObj["SortOrder"].ToString()) : 0,
                ContentType = jObj["ContentType"] != null ? jObj["ContentType"].ToString() : string.Empty,
                ContentUrl = jObj["ContentUrl"] != null ? jObj["ContentUrl"].ToString() : string.Empty,
                PinnedToMenu = folderObj["PinnedToMenu"] != null && Convert.ToBoolean(folderObj["PinnedToMenu"].ToString()),
                folderId = folderObj["Id"] != null ? Convert.ToInt32(folderObj["Id"].ToString()) : 0,
                folderName = folderObj["Name"] != null ? folderObj["Name"].ToString() : string.Empty,
                folderIconUrl = folderObj["IconUrl"] != null ? folderObj["IconUrl"].ToString() : string.Empty,
                folderIconUrlOriginal = folderObj["OriginalIconUrl"] != null ? folderObj["OriginalIconUrl"].ToString() : string.Empty
            };
        }
    }

    public class CustomCategoryMedias
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int customCategoryMediaId { get; set; }
        public int eventId { get; set; }
        public int customCategoryItemId { get; set; }
        public int CustomCategoryId { get; set; }
        public bool IsImage { get; set; }
        public bool IsVideo { get; set; }
        public string Url { get; set; }
        public string ThumbUrl { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }
}
