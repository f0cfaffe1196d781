using Xamarin.Forms;

namespace RenleDex.Forms.Interfaces
{
    public interface IShowProfileHelper
    {
        void OpenProfilePage(Page page);
    }
}
