using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EventApp.Models
{
    public class Programs
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int programItemId { get; set; }
        public int eventId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime dateTime { get; set; }
        public string Modified { get; set; }
        public string MainMediaUrl { get; set; }
        public bool HasLinks { get; set; }
        public bool HasMedia { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Location { get; set; }
        public string Track { get; set; }
        public string FeaturedImageUrl { get; set; }
        public bool ShowFeatureImageBelowTitle { get; set; }
        public bool HideEndTimeDuration { get; set; }
        public string EQIDs { get; set; }
        public string PQIDs { get; set; }
        public int MyProgram { get; set; }
        public bool IsEvaluated { get; set; }
        public bool IsManuallyAdded { get; set; }
        public string VirtualMeetingType { get; set; }
        public VirtualMeetingType MeetingType { get; set; }
        public string VirtualMeetingLink { get; set; }
        public string VirtualMeetingCode { get; set; }
        public string VirtualMeetingAdminBaseUrl { get; set; }
        [Ignore]
        public VirtualMeetingDetails VirtualMeetingDetails { get; set; }

        public static Programs ParseFromJson(JObject jObj, int eventId)
        {
            int id = jObj["Id"] != null ? Convert.ToInt32(jObj["Id"].ToString()) : 0;
            DateTime startDate = jObj.Value<DateTime?>("StartDate") ?? DateTime.MinValue;
            string virtualMeetingType = jObj["VirtualMeetingType"] != null ? jObj["VirtualMeetingType"].ToString() : string.Empty;
            Enum.TryParse(virtualMeetingType, true, out VirtualMeetingType meetingType);
            var program = new Programs
            {
                Id = id,
                programItemId = id,
                eventId = eventId,
                Title = jObj["Title"] != null ? jObj["Title"].ToString() : string.Empty,
                Description = jObj["Description"] != null ? jObj["Description"].ToString() : string.Empty,
                StartDate = startDate,
                EndDate = jObj.Value<DateTime?>("EndDate") ?? DateTime.MinValue,
                dateTime = startDate,
                Modified = jObj["Modified"] != null ? jObj["Modified"].ToString() : string.Empty,
                MainMediaUrl = jObj["MainMediaUrl"] != null ? jObj["MainMediaUrl"].ToString() : string.Empty,
                HasLinks = jObj["HasLinks"] != null && Convert.ToBoolean(jObj["HasLinks"].ToString()),
                HasMedia = jObj["HasMedia"] != null && Convert.ToBoolean(jObj["HasMedia"].ToString()),
                Address = jObj["Address"] != null ? jObj["Address"].ToString() : string.Empty,
                City = jObj["City"] != null ? jObj["City"].ToString() : string.Empty,
                Latitude = jObj["Latitude"] != null && jObj["Latitude"].Type != JTokenType.Null ? Convert.ToDouble(jObj["Latitude"].ToString()) : 0,
                Longitude = jObj["Longitude"] != null && jObj["Longitude"].Type != JTokenType.Null ? Convert.ToDouble(jObj["Longitude"].ToString()) : 0,
                Location = jObj["Location"] != null ? jObj["Location"].ToString() : string.Empty,
                Track = jObj["Track"] != null ? jObj["Track"].ToString() : string.Empty,
                FeaturedImageUrl = jObj["FeaturedImageUrl"] != null ? jObj["FeaturedImageUrl"].ToString() : string.Empty,
                ShowFeatureImageBelowTitle = jObj["ShowFeatureImageBelowTitle"] != null && Convert.ToBoolean(jObj["ShowFeatureImageBelowTitle"].ToString()),
                HideEndTimeDuration = jObj["HideEndTimeDuration"] != null && Convert.ToBoolean(jObj["HideEndTimeDuration"].ToString()),
                EQIDs = jObj["EvaluationQuestionIds"] != null ? string.Join(",", jObj["EvaluationQuestionIds"].Values<int>()) : string.Empty,
                PQIDs = jObj["ProgramQuestionIds"] != null ? string.Join(",", jObj["ProgramQuestionIds"].Values<int>()) : string.Empty,
                VirtualMeetingType = virtualMeetingType,
                MeetingType = meetingType,
                VirtualMeetingLink = jObj["VirtualMeetingLink"] != null ? jObj["VirtualMeetingLink"].ToString() : string.Empty,
                VirtualMeetingCode = jObj["VirtualMeetingCode"] != null ? jObj["VirtualMeetingCode"].ToString() : string.Empty,
                VirtualMeetingAdminBaseUrl = jObj["VirtualMeetingAdminBaseUrl"] != null ? jObj["VirtualMeetingAdminBaseUrl"].ToString() : string.Empty
            };
            if (jObj["VirtualMeetingDetails"] is JObject details)
            {
                program.VirtualMeetingDetails = details.ToObject<VirtualMeetingDetails>();
                program.VirtualMeetingDetails.ProgramId = id;
                if (program.VirtualMeetingDetails.VODDetails != null)
                    program.VirtualMeetingDetails.VODDetails.ProgramId = id;
            }
            return program;
        }
    }

    public class ProgramMedia
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ProgramMediaId { get; set; }
        public int ProgramId { get; set; }
        public int evenId { get; set; }
        public bool IsImage { get; set; }
        public bool IsVideo { get; set; }
        public string Url { get; set; }
        public string ThumbUrl { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
    }

    public class ProgramTags
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int programId { get; set; }
        public int tagId { get; set; }
    }

    public class ProgramCustomCategories
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int eventId { get; set; }
        public int programId { get; set; }
        public int CustomCategoryId { get; set; }
        public string Title { get; set; }
    }

    public class ProgramTrack
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int trackId { get; set; }
        public int eventId { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }
        [Ignore]
        public int NoOfItems { get; set; }
    }

    public class LinkedPrograms
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int eventId { get; set; }
        public int customCategoryItemId { get; set; }
        public int ProgramId { get; set; }
        public string Title { get; set; }
    }

    public class VirtualMeetingDetails
    {
        [PrimaryKey]
        public int ProgramId { get; set; }
        public DateTime? VirtualMeetingItemStartUTC { get; set; }
        public DateTime? VirtualMeetingItemEndUTC { get; set; }
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public VODDetails VODDetails { get; set; }
    }

    public class VODDetails
    {
        [PrimaryKey, ForeignKey(typeof(VirtualMeetingDetails))]
        public int ProgramId { get; set; }
    }

    public class EvaluationQuestion
    {
        [PrimaryKey]
        public int EQID { get; set; }
        public string Question { get; set; }
        public string Type { get; set; }
        public int SortOrder { get; set; }

        public static EvaluationQuestion ParseFromJson(JObject jObj)
        {
            return new EvaluationQuestion
            {
                EQID = jObj["Id"] != null ? Convert.ToInt32(jObj["Id"].ToString()) : 0,
                Question = jObj["Question"] != null ? jObj["Question"].ToString() : string.Empty,
                Type = jObj["Type"] != null ? jObj["Type"].ToString() : string.Empty,
                SortOrder = jObj["SortOrder"] != null ? Convert.ToInt32(jObj["SortOrder"].ToString()) : 0
            };
        }
    }

    public class EvaluationQuestionAnswer
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EQID { get; set; }
        public int ProgramItemID { get; set; }
        public string Answer { get; set; }
        public string Type { get; set; }
        public DateTime Modified { get; set; }
    }
}
