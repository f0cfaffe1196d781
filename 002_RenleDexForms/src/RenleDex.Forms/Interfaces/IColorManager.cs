using Xamarin.Forms;

namespace RenleDex.Forms.Interfaces
{
    public interface IColorManager
    {
        Color GetThemedForegroundColor();
        Color GetThemedBackgroundColor();
    }
}
