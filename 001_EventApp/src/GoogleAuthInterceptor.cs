/*
 * Receives the browser redirect that ends an OAuth sign-in, passes its address to
 * RegistrationCodeActivity's shared authenticator, then returns to that activity and closes.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;

namespace EventApp
{
    [Activity(Label = "GoogleAuthInterceptor")]
    [IntentFilter(new[] { Intent.ActionView },
             DataSchemes = new[] { "com.googleusercontent.apps.GOOGLE_CLIENT_ID" },
             DataPaths = new[] { "/oauth2redirect" },
             Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]
    public class GoogleAuthInterceptor : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            System.Uri uri_android = new System.Uri(Intent.Data.ToString());
            // The null-conditional call skips the hand-off when no authenticator is set.
            RegistrationCodeActivity.Auth?.OnPageLoading(uri_android);

            var activityIntent = new Intent(this, typeof(RegistrationCodeActivity));
            // Reuses an existing RegistrationCodeActivity and clears the activities above it,
            // rather than starting a new copy.
            activityIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            this.StartActivity(activityIntent);

            // Keeps this pass-through screen off the back stack.
            this.Finish();
        }
    }
}
