/*
 * Activity record stored as an SQLite row and mapped to JSON under the same property names; SQLite
 * assigns Id on insert.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace RenleDex.Forms.Models
{
	public class RecentActivityModel
	{
        [PrimaryKey, AutoIncrement]
        [JsonProperty("Id")]
        public int Id
        {
			get;
			set;
		}

		[JsonProperty("ParticipantId")]
		public int ParticipantId
		{
			get;
			set;
		}

		[JsonProperty("TimeStamp")]
		public DateTime TimeStamp
        {
			get;
			set;
		}

        [JsonProperty("ActivityFeedId")]
        public string ActivityFeedId
        {
            get;
            set;
        }
		
		[JsonProperty("CommentTypeId")]
		public int CommentTypeId
		{
			get;
			set;
		}

        /// <summary>
        /// ActivityFeedId stays null and CommentTypeId zero until set separately; createdOn is
        /// stored as TimeStamp.
        /// </summary>
        public RecentActivityModel(int id, int participantId, DateTime createdOn)
        {
            Id = id;
            ParticipantId = participantId;
            TimeStamp = createdOn;
        }
	}
}
