namespace RenleDex.Forms.Interfaces
{
    public interface ILeftMenuManager
    {
        void ToggleMenu();
    }
}
