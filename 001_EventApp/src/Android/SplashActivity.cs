/*
 * A launcher activity that decides which screen the app opens on. It sets up the popup, barcode
 * and Essentials platforms and upgrades preferences, then asks Firebase Dynamic Links whether the
 * starting intent carries a link. If a link is handled, LoginWithDeepLink does the routing and
 * sets Utils.FromFireBaseDeepLink, so the normal flow in OnCreate is skipped. Otherwise the choice
 * depends on launcher mode, the subscribed apps in the launcher database, a stored auth token,
 * connectivity and the authentication mode. Per-app values (AuthToken, PolicyId, FirebaseDeepLink)
 * live in AndroidSecureStorage under keys built from an app id. The privacyPolicy and
 * isSegmentCompleted fields are filled by APICalls and read later on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Net;
using Android.Gms.Extensions;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.CustomAndHud;
using System.Threading.Tasks;
using Firebase.DynamicLinks;
using ZXing.Net.Mobile.Android;
using ZXing.Net.Mobile.Forms.Android;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Rg.Plugins.Popup;

namespace EventApp
{
    /// <summary>
    /// NoHistory keeps this splash out of the back stack once it navigates away. The intent filter
    /// lets https links for the configured host open this activity, so they reach the dynamic-link
    /// lookup in OnCreate.
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https",
        DataHost = "deeplinks.example")]
    public class SplashActivity : Activity, GdprActivity.IUpdateGDPRStatus, Android.Gms.Tasks.IOnSuccessListener, Android.Gms.Tasks.IOnFailureListener
    {
        // Filled by APICalls from the combined privacy-policy request. UpdateGDPRPolicy reads it
        // to decide whether to show the GDPR screen.
        Core.Model.PrivatePolicyInformation privacyPolicy;
        // Set by APICalls. When it is false, UpdateParticipantSegments opens SegmentActivity.
        bool isSegmentCompleted;
        // Delegate type for OnGDPRAndSegmentApiCallback, which only checks that the value is not
        // null and never invokes it.
        public delegate void GDPRAndSegmentApiCallback();
        // ColdStart clears this when the authentication mode has just switched to Confirmedemail.
        // While it is false, later ColdStart runs on this instance (for example through
        // HandleService) skip the background APICalls.
        bool UpdatePolicyOnModeChange = true;
        // Static, so it is shared across activities. Both launcher paths reset it to empty, and
        // nothing in this class reads it.
        public static string ShowAppDialog = string.Empty;
        // Key used to build per-app secure-storage names. It stays 0 until OnCreate or ColdStart
        // loads it through GetCurrentAppId. RedirectionMethod and AcceptPolicyId rely on it having
        // been loaded first.
        int AppId = 0;
        // Writes the received dictionary to the console as JSON, with no other effect.
        public void InitSessionComplete(Dictionary<string, object> data)
        {
            System.Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(data));
        }
        // Only swaps in the newer intent. The dynamic-link lookup reads Intent, but no routing
        // runs from here.
        protected override void OnNewIntent(Intent intent)
        {
            Intent = intent;
        }
        // async void, so the awaits below return control to Android while startup continues. Any
        // exception in the routing block is shown as a toast and leaves the user on this splash
        // screen.
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The platform plugins are initialised before anything can show a popup, scan a code
            // or use Essentials APIs.
            Popup.Init(this, savedInstanceState);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // Awaited before any secure-storage or preference reads below, so they see upgraded
            // values.
            await PreferencesUpgradation.UpdateLatestPreferences();
            // Reset on every launch. UpdateParticipantSegments sets it back to true when it opens
            // the segment screen.
            Util.isSegmentUpdated = false;

            try
            {
                // The success listener is registered on one lookup and the failure listener on a
                // second, separate lookup of the same intent. OnSuccess may therefore call
                // LoginWithDeepLink, which sets the flag checked below. Errors from either lookup
                // are swallowed so that startup continues.
                await FirebaseDynamicLinks.Instance.GetDynamicLink(Intent)
                       .AddOnSuccessListener(this, this);
                await FirebaseDynamicLinks.Instance.GetDynamicLink(Intent)
                       .AddOnFailureListener(this, this);
            }
            catch (Exception)
            {
            }

            try
            {
                // Skips the normal routing when a dynamic link is already being handled. In that
                // case LoginWithDeepLink starts the next screen.
                if (!Utils.FromFireBaseDeepLink) // DeepLink Flow
                {
                    // Launcher mode works with a local list of subscribed apps instead of a single
                    // fixed app.
                    if (Utils.IsLauncherApp())
                    {
                        SplashActivity.ShowAppDialog = string.Empty;
                        // The launcher database is created before the active app id and the app
                        // list are queried from it.
                        RenleDex.LauncherLib.DB.LauncherDBFactory.CreateDatabase();
                        string ActiveAppId = RenleDex.LauncherLib.LauncherApp.getInstance().GetActiveAppIdFromDB();

                        // No subscribed apps (null or empty list) sends the user to
                        // RenledexGoActivity with the default application id "1".
                        if (RenleDex.LauncherLib.DB.LauncherSQLClient.getInstance().GetMyAllApps() == null || RenleDex.LauncherLib.DB.LauncherSQLClient.getInstance().GetMyAllApps().Count == 0)
                        {
                            Intent intent = new Intent(this, typeof(RenledexGoActivity));
                            intent.PutExtra("ApplicationId_", "1");//default one
                            StartActivity(intent);

                            OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
                        }
                        else if (ActiveAppId == null)
                        {
                            // There are apps, but none is marked active, so the welcome screen
                            // lets the user pick or set one up.
                            Intent intent = new Intent(this, typeof(WelcomeActivity));
                            intent.PutExtra("ApplicationId_", "1");
                            StartActivity(intent);

                            OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
                        }
                        else
                        {
                            // An active app exists, so its own splash continues startup. ClearTask
                            // asks Android to drop the task's existing activities.
                            var secondSplashActivity = new Intent(this, typeof(SecondSplashActivity));
                            secondSplashActivity.SetFlags(ActivityFlags.ClearTask);
                            StartActivity(secondSplashActivity);

                            OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
                        }
                    }
                    else
                    {
                        // Single-app mode: the token key depends on the current app id, so the id
                        // must be loaded first. A stored, non-empty token means the user has
                        // signed in before.
                        this.AppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                        if (!string.IsNullOrEmpty(await AndroidSecureStorage.GetInstance().
                        GetString(AndroidSecureStorage.GetFormattedAppString(this.AppId, "AuthToken"))))
                        {
                            // Creates the local database when it is missing, so ColdStart can read
                            // application info from SQL.
                            if (!Core.HelperClasses.DBFactory.IsDBExists())
                            {
                                await UpdatePrefrencesAndDB();

                            }

                            await ColdStart();
                        }
                        else
                        {
                            //redirect other page
                            Utils.BrandAppId();
                            // No token: brand the app id, then show the theme setup screen with
                            // the default application id "1".
                            Intent intent = new Intent(this, typeof(SetAppThemeActivity));
                            intent.PutExtra("ApplicationId_", "1");
                            StartActivity(intent);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

            }
        }
        // Forwards permission results to the barcode library's handler, which waits on them.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // Stores the chosen app as the launcher's current app. It then opens AppSplachActivity
        // with the encrypted id under the "encryptid" extra and finishes this splash. The method
        // has no awaits, so everything runs in the caller's call.
        private async void LaunchTheApp(string EncryptedAppId, string AppId, string Name, string IconUrl)
        {
            
                LauncherPreferences.getInstance().CurrentApp = new RenleDex.LauncherLib.Models.MySubscribedApp(AppId, Name, IconUrl);
                RunOnUiThread(() =>
                {
                    Intent appSplashIntent = new Intent(this, typeof(AppSplachActivity));
                    appSplashIntent.SetFlags(ActivityFlags.ClearTask);
                    appSplashIntent.PutExtra("encryptid", EncryptedAppId);
                    StartActivity(appSplashIntent);
                    Finish();

                });
        }

        // Only awaits DBFactory.Database(). OnCreate calls it when IsDBExists reports no database.
        private async Task UpdatePrefrencesAndDB()
        {
           
                await DBFactory.Database();

        }
        // Compares the authentication mode stored in SQL before refreshing application info with
        // the mode after the refresh. It then picks one of three routes: forced re-acceptance
        // after a switch to Confirmedemail, re-acceptance when Confirmedemail has no token, or
        // normal redirection. Offline or failing runs go to the start page from
        // Util.NavigateStartPage.
        private async Task ColdStart()
        {
            try
            {

                // Uses the connectivity service's active network info. A null value or a
                // disconnected state takes the offline branch.
                var connectivityManager = (ConnectivityManager)GetSystemService(Android.Content.Context.ConnectivityService);
                var activeConnection = connectivityManager.ActiveNetworkInfo;

                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    EventApp.Models.ApplicationInfo appInfoInSQL = SQLClient.getInstance().GetApplicationInfo();

                    // Read before GetApplicationInfo refreshes it. On a first run with no stored
                    // row it stays null, and neither mode-specific branch below can match.
                    string PrevMode = appInfoInSQL != null ? appInfoInSQL.AuthenticationMode : null;

                    await APIClient.getInstance().GetApplicationInfo(Utils.SetAppId());

                    // Theme setup runs on a background thread and is not awaited, so routing
                    // continues without waiting for it.
                    Task.Run(() => Utils.SetTheme(false));

                    // Utils.authenticationMode is read after the refresh above and is treated as
                    // the current mode.
                    string CurrentMode = Utils.authenticationMode;

                    this.AppId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();
                    string AuthToken = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(this.AppId, "AuthToken"));

                    // Example: PrevMode is any non-null mode other than "Confirmedemail" and
                    // CurrentMode is "Confirmedemail". The stored token is cleared and PolicyId is
                    // reset to "0", so the user must sign in again and accept the current policy.
                    if (PrevMode != null && (PrevMode != CurrentMode) && CurrentMode=="Confirmedemail")
                        {
                            UpdatePolicyOnModeChange = false;
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(this.AppId, "AuthToken"), string.Empty);
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(this.AppId, "PolicyId"), "0");

                            // Int32.Parse throws on a non-numeric app id. The outer catch then
                            // shows a toast and opens the start page.
                            var GettingPolicy = await APIClient.getInstance().GetCurrentPolicy(Int32.Parse(Utils.SetAppId()));
                            if (GettingPolicy != null && GettingPolicy.Id > 0)
                            {
                                
                                Intent intent = new Intent(this, typeof(MainActivity));
                                
                                
                                // Opens MainActivity with the policy to accept and the
                                // fresh-install flag. The key names, including "_textConent", must
                                // match what the receiving screen reads.
                                var bundle = new Bundle();
                                bundle.PutBoolean("_isAccept", true);
                                bundle.PutInt("_policyId", GettingPolicy.Id);
                                bundle.PutString("_textConent", GettingPolicy.PolicyText);
                                bundle.PutBoolean("_isFreshInstall", true);
                                intent.PutExtras(bundle);
                                StartActivity(intent);
                                OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
                                
                            }
                            else
                            {
                                // No policy with a positive id, so MainActivity opens without
                                // policy extras.
                                StartActivity(typeof(MainActivity));
                                OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);

                            }
                            

                        }
                    else if (PrevMode != null && (PrevMode == CurrentMode) && (CurrentMode == "Confirmedemail") && string.IsNullOrEmpty(AuthToken))
                    {

                        // The mode is unchanged and is still Confirmedemail, but no token is
                        // stored. The current policy is fetched again, and a positive id opens
                        // MainActivity with the same bundle as the branch above.
                        var GettingPolicy = await APIClient.getInstance().GetCurrentPolicy(Int32.Parse(Utils.SetAppId()));
                        if (GettingPolicy != null && GettingPolicy.Id > 0)
                        {
                            Intent intent = new Intent(this, typeof(MainActivity));


                            var bundle = new Bundle();
                            bundle.PutBoolean("_isAccept", true);
                            bundle.PutInt("_policyId", GettingPolicy.Id);
                            bundle.PutString("_textConent", GettingPolicy.PolicyText);
                            bundle.PutBoolean("_isFreshInstall", true);
                            intent.PutExtras(bundle);
                            StartActivity(intent);
                            OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);

                        }

                    }
                    else
                    {
                        // Policy and segment checks run on a background task and are not awaited.
                        // Their screens may open on top of whatever RedirectionMethod starts next.
                        if (UpdatePolicyOnModeChange)
                        {
                           Task.Run(() => APICalls(AuthToken));

                        }

                        RedirectionMethod();
                    }
                }
                else
                {
                    // Offline: the user is told there is no connectivity and still lands on the
                    // start page.
                    Toast.MakeText(this, Resources.GetString(Resource.String.no_connectivity), ToastLength.Short).Show();
                    StartActivity(Util.NavigateStartPage(this, "", ""));
                    OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);

                }

            }
            catch (Exception ex)
            {
                // Any failure, including API or parse errors, ends on the start page after a
                // toast.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                StartActivity(Util.NavigateStartPage(this, "", ""));
                OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
            }
        }

        // Example: PolicyId is stored as "5". Acceptance of policy 5 is posted in the background,
        // and PolicyId is then reset to "0" so the next launch does not post it again. The start
        // page opens without waiting for the post, and Utils.showSlider is set on the way.
        private async void RedirectionMethod()
        {
            
            // Convert.ToInt32 turns a null value into 0, which skips the acceptance post. A
            // non-numeric value throws instead.
            int policyId = Convert.ToInt32(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "PolicyId")));
            string AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));
            if (policyId > 0)
                {
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().PostAcceptPolicy(AuthToken, policyId);
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "PolicyId"), "0");

                    });
                }
                Utils.showSlider = true;

                StartActivity(Util.NavigateStartPage(this, "", ""));
                OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);

            
        }

        // Runs off the UI thread. The two requests run one after the other and store their results
        // in fields, and only then is the follow-up marshalled to the main thread, because it
        // starts activities.
        private async Task APICalls(string authToken)
        {
            privacyPolicy = await APIClient.getInstance().GetPrivacyPolicyInformationCombined(authToken);
            isSegmentCompleted = await APIClient.getInstance().IsSegmentCompleted(authToken).ConfigureAwait(false);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                OnGDPRAndSegmentApiCallback(NoOpCallback);
            });
        }

        // Empty method whose only role is to be a non-null argument for
        // OnGDPRAndSegmentApiCallback.
        void NoOpCallback()
        {

        }
        // The segment screen is handled before the GDPR screen, so when both apply the GDPR screen
        // is started last and appears on top.
        public async void OnGDPRAndSegmentApiCallback(GDPRAndSegmentApiCallback gDPRAndSegmentApiCallback)
        {
            
                if (gDPRAndSegmentApiCallback != null)
                {
                    // mehtod will update segment
                    await UpdateParticipantSegments();
                    // method will update gdpr
                    await UpdateGDPRPolicy();
                }
        }

        // Opens the segment screen only when the server reports the segment as not completed.
        // Util.isSegmentUpdated is set first so other code can see that this screen was requested.
        private async Task UpdateParticipantSegments()
        {
            
                if (!isSegmentCompleted)
                {
                    if (Util.IsTablet(this))
                    {
                        // On tablets the screen opens one second later.
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                    Util.isSegmentUpdated = true;

                    StartActivity(typeof(SegmentActivity));
                    OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
                }
            
           
        }

        private async Task UpdateGDPRPolicy()
        {
            
                // A null policy, or one without NewPolicy, needs no action. Otherwise, after a
                // one-second delay, the policy id and text are passed to GDPRHelperActivity.
                if ((privacyPolicy != null) && privacyPolicy.NewPolicy)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    Intent intent = new Intent(this, typeof(GDPRHelperActivity));
                    intent.PutExtra("privacypolicyid", privacyPolicy.PolicyId);
                    intent.PutExtra("privacypolicy", privacyPolicy.Policy);
                    StartActivity(intent);
                }
            
            

        }
        // A true argument reruns ColdStart without awaiting it, and ColdStart handles its own
        // errors. A false argument closes this splash.
        public void HandleService(bool isClick)
        {
            
                try
                {
                    if (isClick)
                    {
                        ColdStart();
                    }
                    else
                    {
                        Finish();
                    }
                }
                catch (Exception e)
                {
                    Toast.MakeText(this, e.Message, ToastLength.Short).Show();

                }
           
        }
        // Shows a non-cancelable dialog on the plugin's current activity, so it still appears if
        // that is not this splash. Pressing OK routes through the launcher flow.
        private async void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;

            AlertDialog.Builder alert = new AlertDialog.Builder(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);


            adDialog = alert.Create();
            adDialog.SetTitle(Resources.GetString(Resource.String.app_name));
            adDialog.SetMessage(message);


            adDialog.SetCancelable(false);

            adDialog.SetButton(Resources.GetString(Resource.String.okay), (s, args) =>
            {
                // A loading HUD covers the database work and navigation, and is dismissed once the
                // next activity has been started.
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.Loading));
                RunOnUiThread(async () =>
                {
                    RenleDex.LauncherLib.DB.LauncherDBFactory.CreateDatabase();
                    // Combines the two fallback cases from OnCreate: no subscribed apps, or no
                    // active app id, both lead to RenledexGoActivity with the default id.
                    if (RenleDex.LauncherLib.DB.LauncherSQLClient.getInstance().GetMyAllApps() == null || RenleDex.LauncherLib.DB.LauncherSQLClient.getInstance().GetMyAllApps().Count == 0 || RenleDex.LauncherLib.LauncherApp.getInstance().GetActiveAppIdFromDB() == null)
                    {
                        Intent intent = new Intent(this, typeof(RenledexGoActivity));
                        intent.PutExtra("ApplicationId_", "1");//default one
                        StartActivity(intent);

                        OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
                    }
                    else
                    {
                        Intent appSplashIntent = new Intent(this, typeof(AppSplachActivity));
                        appSplashIntent.SetFlags(ActivityFlags.ClearTask);


                        // Prefers the encrypted id from the launcher database. If that returns
                        // null, the id from secure storage is passed as a string. This path uses
                        // the "activeAppId" extra, while LaunchTheApp uses "encryptid".
                        string encryptAppId = RenleDex.LauncherLib.LauncherApp.getInstance().GetActiveAppIdFromDB();

                        //Fetching AppId in case user first time login into the app.
                        int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;


                        appSplashIntent.PutExtra("activeAppId", encryptAppId != null ? encryptAppId : Convert.ToString(AppId));
                        StartActivity(appSplashIntent);

                        OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);

                    }
                    // The dialog is hidden and cancelled after navigation has started, and the HUD
                    // is dismissed.
                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHudDialog.Shared.Dismiss();
                });




            });

            adDialog.Show();

        }
        // Stores the accepted policy id so RedirectionMethod can post it. In Confirmedemail mode
        // the user is signed in again with the saved user name, password and device id before
        // redirecting. In any other mode the method redirects straight away.
        public async void AcceptPolicyId(int policyId, bool isFreshInstall)
        {
            
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "PolicyId"), Convert.ToString(policyId));

                if (Utils.authenticationMode == "Confirmedemail")
                {
                    //do autologin thing

                    string AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;
                    //if AuthToken != null then autologin if fails redirect if auth token null autologin save token and redirect

                    string AuthUsername = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "MyUserName")).Result;
                    // The credentials come from per-app secure storage. They are read
                    // synchronously through .Result and may be empty if they were never saved.
                    string AuthPassword = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "MyPassword")).Result;
                    string AuthUniqueDeviceId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "MyUniqueId")).Result;

                    // Example: MyUniqueId is empty. A new GUID is generated and saved, so later
                    // sign-ins send the same device id.
                    if (string.IsNullOrWhiteSpace(AuthUniqueDeviceId))
                    {
                        AuthUniqueDeviceId = System.Guid.NewGuid().ToString();
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "MyUniqueId"), AuthUniqueDeviceId);
                    }
                    // The continuation reads t.Result only after checking IsFaulted. A valid
                    // response leads to RedirectionMethod. An invalid response or a faulted call
                    // opens MainActivity.
                    await APIClient.getInstance().LogOnConfirmedEmail(Utils.SetAppId(), AuthUsername, AuthUniqueDeviceId, AuthPassword).ContinueWith(t =>
                    {
                        if (t.IsFaulted == false)
                        {
                            if (t.Result.Valid == true)
                            {
                                // A token that is already stored is kept. Only a missing token is
                                // replaced with the new session identifier, both in Utils and in
                                // secure storage.
                                if (string.IsNullOrWhiteSpace(AuthToken))
                                {
                                    Utils.AuthToken = t.Result.SessionIdentifier;
                                    AuthToken = t.Result.SessionIdentifier;
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"), Utils.AuthToken);
                                }
                                RedirectionMethod();
                            }
                            else
                            {
                                StartActivity(typeof(MainActivity));
                                OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
                            }
                        }
                        else
                        {
                            StartActivity(typeof(MainActivity));
                            OverridePendingTransition(Resource.Animation.xamarin_fade_in, Resource.Animation.xamarin_fade_out);
                        }
                    });

                }
                else
                {
                    // Modes other than Confirmedemail need no sign-in here. RedirectionMethod
                    // posts the policy id just stored.
                    RedirectionMethod();
                }
        }

        // Data that is not null means the intent carried a link. A null result falls back to the
        // link saved earlier for the current app, so a launch from the icon or a notification
        // replays that link. Any exception is ignored, and the normal OnCreate routing applies.
        public void OnSuccess(Java.Lang.Object result)
        {
            
                try
                {
                    var data = (Firebase.DynamicLinks.PendingDynamicLinkData)result;
                    if (data != null)
                    {
                        LoginWithDeepLink(data.Link);
                    }
                    else //  It  means App is  open  by  tapping  on  launcher Icon  or clicking  on  Notification
                    {
                        //Getting Firebase DeepLink  URL  from  SecureStorage  variable  (FirebaseURLLink)
                        int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                        // Reads the link saved by LoginWithDeepLink under the FirebaseDeepLink key
                        // for this app id.
                        string FirebaseURLLink = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "FirebaseDeepLink")).Result;
                        if (!string.IsNullOrWhiteSpace(FirebaseURLLink))
                        {
                            var uri = Android.Net.Uri.Parse(FirebaseURLLink);
                            LoginWithDeepLink(uri);
                        }
                    }
                }
                catch (Exception eX)
                {
                }
        }

        // A failed link lookup shows a dialog whose OK button continues into the launcher routing.
        public void OnFailure(Java.Lang.Exception e)
        {
                ShowOkDialog(Resources.GetString(Resource.String.no_response_from_server));
        }
        // Sets Utils.FromFireBaseDeepLink first so OnCreate skips its own routing. It copies the
        // non-empty event id, access code and user hash from the parsed link into Utils. The last
        // path segment of the URI is treated as the app's encoded name.
        private async void LoginWithDeepLink(Android.Net.Uri uri)
        {
            
                Utils.FromFireBaseDeepLink = true;
            DeepLink deepLink = Util.ParseDeepLink(uri);


                var AppEncodedName = uri.LastPathSegment;
                Utils.FireBaseDeepLinkAppEncodedName = AppEncodedName;
            if (deepLink != null)
                {
                    if (!string.IsNullOrEmpty(deepLink.EventId))
                        Utils.FireBaseDeepLinkEventID = deepLink.EventId;
                    if (!string.IsNullOrEmpty(deepLink.AppAccessCode))
                        Utils.FireBaseDeepLinkEventAccessCode = deepLink.AppAccessCode;
                   if (!string.IsNullOrEmpty(deepLink.UserId))
                        Utils.FireBaseDeepLinkUserHash = deepLink.UserId;
                }

                // In launcher mode, the encoded name is resolved to an application id, the app's
                // details are fetched, the app is added to My Apps, and it is launched. Each
                // failure along the way shows a dialog instead.
                if (Utils.IsLauncherApp())
                {
                    SplashActivity.ShowAppDialog = string.Empty;
                    RenleDex.LauncherLib.DB.LauncherDBFactory.CreateDatabase();
                    var connectivityManager = (ConnectivityManager)GetSystemService(Android.Content.Context.ConnectivityService);
                    var activeConnection = connectivityManager.ActiveNetworkInfo;
                    if ((activeConnection != null) && activeConnection.IsConnected)
                    {
                        if (!string.IsNullOrEmpty(AppEncodedName))
                        {
                            // An empty encoded name never reaches this request and goes straight
                            // to the no-response dialog.
                            var containerAppResponse = await RenleDex.LauncherLib.API.LauncherAPIClient.GetAppByEncodedName(AppEncodedName);
                            if (containerAppResponse != null && containerAppResponse.Success == true)
                            {
                                if (!string.IsNullOrEmpty(containerAppResponse.ApplicationId))
                                {
                                    //getting app detail to get his image and name to add it into the launcher
                                    var appInfo = await RenleDex.LauncherLib.API.LauncherAPIClient.GetContainerAppInfo(containerAppResponse.ApplicationId);
                                    if (appInfo != null)
                                    {
                                        // The launcher's current app is set before the app is
                                        // added to My Apps and launched.
                                        LauncherPreferences.getInstance().SetCurrentAppId(appInfo.AppId);

                                        RenleDex.LauncherLib.Models.MySubscribedApp mySubscribedApp = new RenleDex.LauncherLib.Models.MySubscribedApp();

                                        mySubscribedApp.EncryptedAppId = appInfo.AppId.ToString();
                                        mySubscribedApp.IconUrl = appInfo.IconUrl;
                                        mySubscribedApp.Name = appInfo.AppName;

                                        RenleDex.LauncherLib.LauncherApp.getInstance().AddAppToMyApps(mySubscribedApp);
                                        // The id from the encoded-name response is passed as the
                                        // encrypted id, and appInfo.AppId as the plain id. The
                                        // link is then saved under that app id so a later plain
                                        // launch can replay it.
                                        LaunchTheApp(containerAppResponse.ApplicationId, appInfo.AppId.ToString(), appInfo.AppName, appInfo.IconUrl);
                                        //Save App Id and Name in secure storage
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appInfo.AppId, "FirebaseDeepLink"), uri.ToString());

                                    }
                                    else
                                    {
                                        // The name resolved, but no app details came back.
                                        ShowOkDialog(Resources.GetString(Resource.String.unable_to_find_app));

                                    }
                                }
                                else
                                {
                                    // The encoded-name request succeeded but returned no
                                    // application id.
                                    ShowOkDialog(Resources.GetString(Resource.String.no_response_from_server));

                                }


                            }
                            else
                            {
                                // Covers both a null response and one with Success not true.
                                ShowOkDialog(Resources.GetString(Resource.String.no_response_from_server));

                            }
                        }
                        else
                        {
                            ShowOkDialog(Resources.GetString(Resource.String.no_response_from_server));

                        }
                    }
                    else
                    {
                        // Offline in launcher mode: only a connectivity dialog is shown, and its
                        // OK button continues the launcher routing.
                        ShowOkDialog(Resources.GetString(Resource.String.noconnectivity));

                    }
                }
                else
                {
                    // Outside launcher mode, the current app comes from Utils.SetAppId, and the
                    // theme setup screen opens with the default id. The link is saved under that
                    // app id for OnSuccess to replay on later launches.
                    LauncherPreferences.getInstance().SetCurrentAppId(Convert.ToInt32(Utils.SetAppId()));
                    Utils.BrandAppId();
                    Intent intent = new Intent(this, typeof(SetAppThemeActivity));
                    intent.PutExtra("ApplicationId_", "1");//default one
                    StartActivity(intent);

                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(Utils.SetAppId()), "FirebaseDeepLink"), uri.ToString());


                }
            }
           
    }
}
