using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensibility;
using Xamarin.Essentials;

namespace EventApp.Core.HelperClasses
{
    // Sign-in with a Microsoft account (MSAL): the token of the account signed in before, else the browser's
    // sign-in, which returns to the app through MsalActivity (scheme msal<client id>://auth).
    // EVENTAPP_SERVER points the sign-in service (login.microsoftonline.com) at the server's /mobileauth/Microsoft/.
    public class MicrosoftIdentityHelper
    {
        private const string ClientId = "00000000-0000-0000-0000-000000000000";
        private const string SignInService = "https://login.microsoftonline.com/common/";
        private static readonly string Server = Environment.GetEnvironmentVariable("EVENTAPP_SERVER");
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
            var builder = PublicClientApplicationBuilder.Create(ClientId)
                .WithRedirectUri("msal" + ClientId + "://auth");
            application = (Server == null ? builder : builder.WithHttpClientFactory(new SignInBrowser())).Build();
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
                .WithCustomWebUi(new SignInBrowser())
                .ExecuteAsync();
        }

        // The browser that shows the sign-in page and hands its return to the redirect URI back to MSAL, and MSAL's
        // connection to the sign-in service.
        private class SignInBrowser : DelegatingHandler, ICustomWebUi, IMsalHttpClientFactory
        {
            public SignInBrowser() : base(new HttpClientHandler())
            {
            }

            public HttpClient GetHttpClient()
            {
                return new HttpClient(this);
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.RequestUri = ToServer(request.RequestUri);
                return base.SendAsync(request, cancellationToken);
            }

            public async Task<Uri> AcquireAuthorizationCodeAsync(Uri authorizationUri, Uri redirectUri, CancellationToken cancellationToken)
            {
                var result = await WebAuthenticator.AuthenticateAsync(ToServer(authorizationUri), redirectUri);
                return new Uri(redirectUri + "?" + string.Join("&", result.Properties.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))));
            }

            private static Uri ToServer(Uri uri)
            {
                return Server == null ? uri : new Uri(uri.ToString().Replace(SignInService, Server + "/mobileauth/Microsoft/"));
            }
        }
    }
}
