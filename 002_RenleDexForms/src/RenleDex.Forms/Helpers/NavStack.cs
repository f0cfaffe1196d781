using System.Linq;
using Xamarin.Forms;

namespace RenleDex.Forms.Helpers
{
    public static class NavStack
    {
        /// <summary>
        /// The page on top of the app's navigation stack, or null when no page is shown.
        /// </summary>
        public static Page GetNavigationStackTop()
        {
            return Application.Current?.MainPage?.Navigation.NavigationStack.LastOrDefault();
        }
    }
}
