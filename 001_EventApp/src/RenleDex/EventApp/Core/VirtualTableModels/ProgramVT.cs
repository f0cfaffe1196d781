using System;

namespace EventApp.Core.VirtualTableModels
{
    public class ProgramVT
    {
        public int rowid { get; set; }
        public VTType type { get; set; }
        public DialogueType dialogueType { get; set; }
        public int programItemId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string IconUrl { get; set; }
        public DateTime StartDate { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class ApplicationInstanceTagsVT
    {
        public int Id { get; set; }
    }
}
