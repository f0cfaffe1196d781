using Xamarin.Forms;

namespace RenleDex.Forms.Interfaces
{
    public interface IPictureHelper
    {
        void OpenImage(string imageUrl, Page page, string title, string rotation);
    }
}
