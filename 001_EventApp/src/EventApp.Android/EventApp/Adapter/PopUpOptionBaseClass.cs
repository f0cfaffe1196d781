/*
 * Holds one option of a pop-up list: its id, title, dialogue type, and a selection flag kept as
 * text.
 */
namespace EventApp.Adapter
{
    public class PopUpOptionBaseClass
    {
        #region Public Properties
        public int Id { get; set; }
        public string OptionTitle { get; set; }
        public string DialogueType { get; set; }
        public string Selected { get; set; }
        #endregion
    }

}
