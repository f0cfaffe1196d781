namespace RenleDex.Forms.Interfaces
{
    public interface IKeyboardHelper
    {
        void OpenKeyboard();
        void HideKeyboard();
        void AddKeyboardNotification();
        void RemoveKeyboardNotification();
    }
}
