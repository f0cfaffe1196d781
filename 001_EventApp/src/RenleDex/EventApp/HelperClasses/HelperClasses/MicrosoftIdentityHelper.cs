using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Microsoft.Identity.Client;

namespace EventApp.Core.HelperClasses
{
    // Sign-in with a Microsoft account (MSAL): the token of the account signed in before, else the browser's
    // sign-in, which returns to the app through MsalActivity (scheme msal<client id>://auth).
    public class MicrosoftIdentityHelper
    {
        private const string ClientId = "00000000-0000-0000-0000-000000000000";
        private static readonly string[] Scopes = { "User.Read" };

        private static MicrosoftIdentityHelper instance;
        private readonly IPublicClientApplication application;

        public static MicrosoftIdentityHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new MicrosoftIdentityHelper();

                return instance;
            }
        }

        private MicrosoftIdentityHelper()
        {
            application = PublicClientApplicationBuilder.Create(ClientId)
                .WithRedirectUri("msal" + ClientId + "://auth")
                .Build();
        }

        public async Task<AuthenticationResult> AcquireToken(Activity activity)
        {
            var accounts = await application.GetAccountsAsync();
            var account = accounts.FirstOrDefault();
            if (account != null)
            {
                try
                {
                    return await application.AcquireTokenSilent(Scopes, account).ExecuteAsync();
                }
                catch (MsalUiRequiredException)
                {
                }
            }

            return await application.AcquireTokenInteractive(Scopes)
                .WithParentActivityOrWindow(() => activity)
                .ExecuteAsync();
        }
    }
}
