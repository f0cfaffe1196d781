// Stand-in for the Android-only pieces of the Microsoft sign-in library (Microsoft.Identity.Client itself is served;
// its Android activity and result hand-off are not), for Xamarin.Auth's custom tabs settings and for
// Xamarin.Android.Net's HTTP handler. On this device no
// browser tab returns to the app through an activity: the redirect activity closes, and an activity result has no
// sign-in waiting for it. AndroidClientHandler hands on to .NET's HttpClientHandler.
using Android.App;
using Android.Content;
using Android.OS;

namespace Microsoft.Identity.Client
{
    public class BrowserTabActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Finish();
        }
    }

    public static class AuthenticationContinuationHelper
    {
        public static void SetAuthenticationContinuationEventArgs(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : System.Net.Http.HttpClientHandler
    {
    }
}

namespace Xamarin.Auth
{
    // The browser tab's settings: the message shown when the tab closes (no tab opens on this device).
    public static class CustomTabsConfiguration
    {
        public static string CustomTabsClosingMessage { get; set; }
    }
}
