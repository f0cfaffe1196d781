using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// The chat's message entry.
    /// </summary>
    public class ChatEntry : Entry
    {
    }
}
