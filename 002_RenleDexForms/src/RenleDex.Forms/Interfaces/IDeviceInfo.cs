namespace RenleDex.Forms.Interfaces
{
    public interface IDeviceInfo
    {
        bool ActivityFeedPostingStatus { get; set; }
        bool ChatPageOpenStatus { get; set; }
        int GetHeight();
        int GetWidth();
        int GetKeyboardHeight();
        int GetPostImageHeight(string imageUrl);
        bool isSmallDevice();
        bool AreParticipantsLoaded();
        void OpenAppSettings(string message);
    }
}
