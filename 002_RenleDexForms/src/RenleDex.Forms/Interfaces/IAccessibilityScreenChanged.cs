namespace RenleDex.Forms.Interfaces
{
    public interface IAccessibilityScreenChanged
    {
        void ScreenChanged();
    }
}
