using Android.App;
using Android.Content;
using Microsoft.Identity.Client;
namespace EventApp
{
    /// <summary>
    /// Used in Azure Login external Browser
    /// </summary>
    [Activity]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        DataHost = "auth",
        DataScheme = "msal00000000-0000-0000-0000-000000000000")]
    class MsalActivity : BrowserTabActivity
    {
    }
}
