using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// An editor that shows its Placeholder while it is empty.
    /// </summary>
    public class PlaceholderEditor : Editor
    {
    }
}
