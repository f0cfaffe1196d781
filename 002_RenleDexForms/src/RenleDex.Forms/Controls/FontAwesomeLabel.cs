using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A label that shows a FontAwesome icon (its Text is the icon's character).
    /// </summary>
    public class FontAwesomeLabel : Label
    {
        public FontAwesomeLabel()
        {
            FontFamily = "FontAwesome";
        }
    }
}
