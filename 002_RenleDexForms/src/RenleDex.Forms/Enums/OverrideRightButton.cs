namespace RenleDex.Forms.Enums
{
    /// <summary>
    /// Values of a page model's OverrideRightButton (the same as RightButtonDisplay).
    /// </summary>
    public enum OverrideRightButton
    {
        NoIcon = -1,
        Default = 0,
        BlockedFromChat = 1,
        BadgeCounter = 2
    }
}
