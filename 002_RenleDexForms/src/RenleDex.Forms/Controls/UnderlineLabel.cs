using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A label shown underlined, as a link.
    /// </summary>
    public class UnderlineLabel : Label
    {
    }
}
