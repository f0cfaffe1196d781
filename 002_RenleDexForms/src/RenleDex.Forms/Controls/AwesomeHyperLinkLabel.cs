using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A label whose links open when tapped.
    /// </summary>
    public class AwesomeHyperLinkLabel : Label
    {
    }
}
