/*
 * Models one row of a list that is either a program entry or a section header, told apart by the
 * type field. Entry rows carry event and location details as unparsed strings. Header rows carry
 * only a label and an image number.
 */
using System;
namespace EventApp
{
	public class ProgramItem
	{
		public String Id { get; set;}
		public string title { get; set; }
		public string eventId { get; set; }
		public string programItemId { get; set; }
		public string Description { get; set; }
		public string StartDate { get; set; }
		public string FullDateStartDate { get; set; }
		public string EndDate { get; set; }
		public string Modified { get; set; }
		public string MainMediaUrl { get; set; }
		public string Address {get; set;}
		public string City {get; set;}
		public string Latitude {get; set;}
		public string Longitude {get; set;}
		public string Location {get; set;}
		public string NoOfItems {get; set;}
		public string myProgramStatus {get; set;}
		/// <summary>
		/// Defaults to false. Only the full constructor sets it, so header rows always keep false.
		/// </summary>
		public bool HideEndTimeDuration { get; set; } = false;
		/// <summary>
		/// No constructor checks this value, so it holds whatever int the caller passes. It is
		/// meant to match ITEM (0) or SECTION (1).
		/// </summary>
		public int type;
		public static int ITEM = 0;
		public static int SECTION = 1;
		public string text;
		public int sectionimage;
		/// <summary>
		/// No constructor sets this field or listPosition, so both start at 0.
		/// </summary>
		public int sectionPosition;
		public int listPosition;

		public ProgramItem ()
		{
		}

		public ProgramItem(int type, string Id, string programItemId, string eventId, string title, string Description, string StartDate, string FullDateStartDate, string EndDate, string Modified, string MainMediaUrl, string Address, string City, string Latitude, string Longitude, string Location, string NoOfItems, string myProgramStatus, bool HideEndTimeDuration)
		{
			this.type = type;
			this.Id = Id;
			this.programItemId = programItemId;
			this.eventId = eventId;
			this.title = title;
			this.Description = Description;
			this.StartDate = StartDate;
			this.FullDateStartDate = FullDateStartDate;
			this.EndDate = EndDate;
			this.Modified = Modified;
			this.MainMediaUrl = MainMediaUrl;
			this.Address = Address;
			this.City = City;
			this.Latitude = Latitude;
			this.Longitude = Longitude;
			this.Location = Location;
			this.NoOfItems = NoOfItems;
			this.myProgramStatus = myProgramStatus;
			this.HideEndTimeDuration = HideEndTimeDuration;
		}

		/// <summary>
		/// Builds a header row. Every string property stays null and sectionimage stays 0.
		/// </summary>
		public ProgramItem(int type, String text)
		{
			this.type = type;
			this.text = text;
		}

		public ProgramItem(int type, String text, int sectionimage)
		{
			this.type = type;
			this.text = text;
			this.sectionimage = sectionimage;
		}

		/// <summary>
		/// This is a separate method, not an override of ToString. It returns null for rows built
		/// by the full constructor, because that constructor never sets text.
		/// </summary>
		public string toString() {
			return text;
		}
	}
}
