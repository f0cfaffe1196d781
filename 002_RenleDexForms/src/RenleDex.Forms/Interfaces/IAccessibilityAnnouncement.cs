namespace RenleDex.Forms.Interfaces
{
    public interface IAccessibilityAnnouncement
    {
        void Announce(string text);
    }
}
