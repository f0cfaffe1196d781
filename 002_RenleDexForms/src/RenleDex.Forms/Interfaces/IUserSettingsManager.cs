namespace RenleDex.Forms.Interfaces
{
    public interface IUserSettingsManager
    {
        string GetMyAuthToken();
        int GetEventId();
        string GetAppID();
        string GetString(string name, string defaultValue = "");
        void SetString(string name, string value);
        void OpenChatMainPage();
    }
}
