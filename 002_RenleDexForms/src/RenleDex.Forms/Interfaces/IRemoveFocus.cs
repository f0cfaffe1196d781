namespace RenleDex.Forms.Interfaces
{
    public interface IRemoveFocus
    {
        bool isAccessibilityON();
    }
}
