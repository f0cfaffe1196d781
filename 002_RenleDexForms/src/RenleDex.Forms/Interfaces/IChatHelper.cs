namespace RenleDex.Forms.Interfaces
{
    public interface IChatHelper
    {
        bool getIsChatInitialized();
        bool getIsChatInitializing();
        void setIsInitApproved(bool approved);
        string getClientGuid();
        bool getIsComeFromAPNPush();
        void setIsComeFromAPNPush(bool isComeFromAPNPush);
    }
}
