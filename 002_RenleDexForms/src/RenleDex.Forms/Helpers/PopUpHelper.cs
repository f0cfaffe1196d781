/*
 * Shows alerts and action sheets through an ICustomPopups implementation from DependencyService on
 * Android, and through the given page's own Xamarin.Forms dialogs on other platforms. Each
 * overload makes the same runtime platform check and returns the resulting task unchanged, so
 * callers await one result type whichever path runs.
 */
using RenleDex.Forms.Interfaces;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RenleDex.Forms.Helpers
{
    internal class PopUpHelper
    {
        public static Task DisplayCustomAlert(Page currentPage, string title, string message, string cancel)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // currentPage is not used on this path, and the popup service is looked up again
                // on every call.
                return DependencyService.Get<ICustomPopups>().DisplayCustomAlert(title, message, cancel);
            }
            else
            {
                return currentPage.DisplayAlert(title, message, cancel);
            }
        }

        public static Task<bool> DisplayCustomAlert(Page currentPage, string title, string message, string accept, string cancel)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                return DependencyService.Get<ICustomPopups>().DisplayCustomAlert(title, message, accept, cancel);
            }
            else
            {
                return currentPage.DisplayAlert(title, message, accept, cancel);
            }
        }

        /// <summary>
        /// The returned task yields the text of the chosen button; buttons are passed on unchanged.
        /// </summary>
        public static Task<string> DisplayCustomActionSheet(Page currentPage, string title, string cancel, string destruction, params string[] buttons)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                return DependencyService.Get<ICustomPopups>().DisplayCustomActionSheet(title, cancel, destruction, buttons);
            }
            else
            {
                return currentPage.DisplayActionSheet(title, cancel, destruction, buttons);
            }
        }
    }
}
