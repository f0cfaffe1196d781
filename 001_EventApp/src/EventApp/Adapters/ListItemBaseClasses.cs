using System;

namespace EventApp
{
    // The items of the lists that the adapters show.
    public class ParticipantBaseClass
    {
        public string ParticipantId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Company { get; set; }
        public string IconUrl { get; set; }
    }

    public class LinkedProgramBaseClass
    {
        public int Id { get; set; }
        public string LinkedProgramTitle { get; set; }
    }

    public class BrandBaseClass
    {
        public int BrandId { get; set; }
        public string BrandTitle { get; set; }
        public string BrandTypeName { get; set; }
        public string ContentUrl { get; set; }
    }

    public class InformationBaseClass
    {
        public int Id { get; set; }
        public int srNo { get; set; }
        public string InformationTitle { get; set; }
        public string InformationImage { get; set; }
        public string ContentType { get; set; }
        public string ContentUrl { get; set; }
        public bool IsFolder { get; set; }
    }

    public class EventBaseClass
    {
        public int ListId { get; set; }
        public string EventTitle { get; set; }
        public string EventSubTitle { get; set; }
        public string EventDesc { get; set; }
        public string EventImage { get; set; }
        public string EventLocation { get; set; }
        public string location { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        public bool HasTicket { get; set; }
        public bool RequiresApplicationCode { get; set; }
        public bool EnableParticipantSelfCheckIn { get; set; }
    }
}
