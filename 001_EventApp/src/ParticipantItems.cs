/*
 * Holds one row of a sectioned participant list: either a participant with contact fields or a
 * section header with text and an optional image. The type field tells the two apart, using the
 * static ITEM and SECTION values.
 */
using System;

namespace EventApp
{
	public class ParticipantItems
	{
        public String Id { get; set; }
        public String ParticipantId { get; set; }
        public String eventId { get; set; }
        public String ModifiedUtc { get; set; }
        public String Company { get; set; }
        public String LastName { get; set; }
        public String FirstName { get; set; }
        public String PhotoUrl { get; set; }
        public String IconUrl { get; set; }
        public String Phone { get; set; }
        public String Email { get; set; }
        public String TwitterHandle { get; set; }
        public String FacebookProfileId { get; set; }
        public String LinkedInPublicProfileUrl { get; set; }
        public String Notes { get; set; }
        public String Title { get; set; }
        public String Instagram { get; set; }
        public String Website { get; set; }

        /// <summary>
        /// Values for type: 0 marks a participant row and 1 a section header. These are mutable
        /// static fields, not constants.
        /// </summary>
        public static int ITEM = 0;
        public static int SECTION = 1;
        /// <summary>
        /// Set only through the constructors or by direct assignment; the parameterless constructor
        /// leaves it 0, the same value as ITEM.
        /// </summary>
        public int type;
        public String text;
        public int sectionimage;
        /// <summary>
        /// No constructor sets these two, so they stay 0 until a caller assigns them.
        /// </summary>
        public int sectionPosition;
        public int listPosition;

        /// <summary>
        /// Lets callers fill the row with object initializers.
        /// </summary>
        public ParticipantItems()
        {

        }

        /// <summary>
        /// Participant row: every contact property is copied in, while text and sectionimage stay
        /// at null and 0.
        /// </summary>
        public ParticipantItems(int type, String Id, String ParticipantId, String eventId,
                        String ModifiedUtc, String Company, String LastName,
                        String FirstName, String PhotoUrl, String IconUrl,
                        String Phone, String Email, String TwitterHandle,
                        String FacebookProfileId, String LinkedInPublicProfileUrl,
                        String Notes, String Title, String Instagram,
                        String Website)
        {
            this.type = type;
            this.Id = Id;
            this.ParticipantId = ParticipantId;
            this.eventId = eventId;
            this.ModifiedUtc = ModifiedUtc;
            this.Company = Company;
            this.LastName = LastName;
            this.FirstName = FirstName;
            this.PhotoUrl = PhotoUrl;
            this.IconUrl = IconUrl;
            this.Phone = Phone;
            this.Email = Email;
            this.TwitterHandle = TwitterHandle;
            this.FacebookProfileId = FacebookProfileId;
            this.LinkedInPublicProfileUrl = LinkedInPublicProfileUrl;
            this.Notes = Notes;
            this.Title = Title;
            this.Instagram = Instagram;
            this.Website = Website;
        }

        /// <summary>
        /// Section header with text only; all the contact properties stay null.
        /// </summary>
        public ParticipantItems(int type, String text)
        {
            this.type = type;
            this.text = text;
        }

        /// <summary>
        /// Section header that also carries an int image value.
        /// </summary>
        public ParticipantItems(int type, String text, int sectionimage)
        {
            this.type = type;
            this.text = text;
            this.sectionimage = sectionimage;
        }

        /// <summary>
        /// A plain public method with a Java-style name, not an override of ToString; it returns
        /// the header text, which is null for participant rows.
        /// </summary>
        public String toString()
        {
            return text;
        }
    }
}
