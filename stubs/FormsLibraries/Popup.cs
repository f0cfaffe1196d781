// Stand-in for Rg.Plugins.Popup (not served by NuGet here): popup pages shown over the current page, kept on
// PopupNavigation's stack (the device shows the top one). Popup.Init / SendBackPressed are Android-side
// (stubs/FormsAndroid).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        public bool SendBackgroundClick()
        {
            return OnBackgroundClicked();
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation
    {
        readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { return popupStack; }
        }

        public Task PushAsync(PopupPage page)
        {
            popupStack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync()
        {
            var page = popupStack.LastOrDefault();
            if (page != null)
            {
                popupStack.Remove(page);
                page.SendDisappearing();
                page.Parent = null;
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page)
        {
            return PopupNavigation.Instance.PushAsync(page);
        }

        public static Task PopPopupAsync(this INavigation navigation)
        {
            return PopupNavigation.Instance.PopAsync();
        }
    }
}
