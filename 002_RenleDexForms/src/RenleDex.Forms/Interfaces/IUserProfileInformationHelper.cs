using Xamarin.Forms;

namespace RenleDex.Forms.Interfaces
{
    public interface IUserProfileInformationHelper
    {
        void OpenUserProfileInformation(int participantId, Page p);
    }
}
