using Xamarin.Forms;

namespace RenleDex.Forms.Interfaces
{
    public interface IHandleNavigationiOS
    {
        void PassContext(Page page);
    }
}
