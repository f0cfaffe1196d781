/*
 * Shows a privacy-policy dialog, then records and reports the user's acceptance before closing.
 * OnCreate builds the dialog from intent extras; AcceptPolicyId, the status callback, stores the
 * accepted id under an app-scoped key, and RedirectionMethod reads it back, posts it with the
 * stored auth token behind a progress HUD, and finishes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using System;
using System.Text;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]

    public class GDPRHelperActivity : Activity, GdprActivity.IUpdateGDPRStatus
    {
       
        string AuthToken = String.Empty;
        string AppId = String.Empty;
        public async void AcceptPolicyId(int policyId, bool isFreshInstall)
        {
            var currentapp = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(currentapp, "PolicyId"), policyId.ToString());

            RedirectionMethod();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            string text = Intent.GetStringExtra("privacypolicy");
            // Without the extra the id is -1, which is passed to the dialog unchanged.
            int id = Intent.GetIntExtra("privacypolicyid", -1);
            var ft = FragmentManager.BeginTransaction();
            GdprActivity dialogFragment = new GdprActivity(this, true, id, text, false, true);
            dialogFragment.Show(ft, "dialog");
        }

        private async void RedirectionMethod()
        {
            var currentapp = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            var POLICYId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentapp, "PolicyId"));

            if (POLICYId != null)
            {
                // An absent or empty stored id skips the post but still finishes the activity.
                if (!string.IsNullOrEmpty(POLICYId))
                {
                    var policyId = Convert.ToInt32(POLICYId);
                    CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.updating_privacy_policy));
                    await APIClient.getInstance().PostAcceptPolicy(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentapp, "AuthToken")), policyId);
                    CustomAndHudDialog.Shared.Dismiss();
                }
            }
            Finish();
        }

        /// <summary>
        /// Left empty, so Back does nothing and the screen closes only through RedirectionMethod.
        /// </summary>
        public override void OnBackPressed()
        {

        }
    }

}
