namespace RenleDex.Forms.Interfaces
{
    public interface IServiceHelper
    {
        void StartChatService();
    }
}
