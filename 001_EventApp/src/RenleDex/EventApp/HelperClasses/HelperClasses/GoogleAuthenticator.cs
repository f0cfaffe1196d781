using System;
using System.Linq;
using System.Net;

namespace EventApp.Core.HelperClasses
{
    public class GoogleOAuthToken
    {
        public string TokenType { get; set; }
        public string AccessToken { get; set; }
    }

    // Google's sign-in in the browser: the page it redirects to (caught by GoogleAuthInterceptor) carries the token
    // or the error, which go to the delegate.
    public class GoogleAuthenticator
    {
        private readonly IGoogleAuthenticationDelegate authenticationDelegate;

        public GoogleAuthenticator(IGoogleAuthenticationDelegate authenticationDelegate)
        {
            this.authenticationDelegate = authenticationDelegate;
        }

        public void OnPageLoading(Uri uri)
        {
            string parameters = !string.IsNullOrEmpty(uri.Fragment) ? uri.Fragment.TrimStart('#') : uri.Query.TrimStart('?');
            var values = parameters.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : string.Empty);

            string value;
            if (values.TryGetValue("access_token", out value))
            {
                string tokenType;
                values.TryGetValue("token_type", out tokenType);
                authenticationDelegate.OnAuthenticationCompleted(new GoogleOAuthToken { AccessToken = value, TokenType = tokenType });
            }
            else if (values.TryGetValue("error", out value))
            {
                if (value == "access_denied")
                    authenticationDelegate.OnAuthenticationCanceled();
                else
                    authenticationDelegate.OnAuthenticationFailed(value, null);
            }
        }
    }
}
