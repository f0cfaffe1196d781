namespace RenleDex.Forms.Pages
{
    /// <summary>
    /// What the right button of a page's frame does: nothing, block or unblock the chat's participant, or show
    /// the count of new feed interactions and open them.
    /// </summary>
    public enum RightButtonDisplay
    {
        NoIcon = -1,
        Default = 0,
        BlockedFromChat = 1,
        BadgeCounter = 2
    }
}
