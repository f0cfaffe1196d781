using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// The chat's list of messages, grouped by day.
    /// </summary>
    public class ChatListView : ListView
    {
    }
}
