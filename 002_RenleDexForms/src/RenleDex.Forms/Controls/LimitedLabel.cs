using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A label that shows at most LinesLimit lines of its text.
    /// </summary>
    public class LimitedLabel : Label
    {
        public int LinesLimit { get; set; }
    }
}
