/*
 * Shows a splash image, then on each resume makes sure the local database exists and decides which
 * screen to open next. With no network it goes straight to the start page. Otherwise it records
 * the stored authentication mode, refreshes application info from the server and compares the two
 * modes. Depending on that comparison it either opens MainActivity with the current policy or
 * redirects to the start page. On the redirect path it also fetches privacy-policy and segment
 * status in the background, then on the main thread may open SegmentActivity and
 * GDPRHelperActivity, and AcceptPolicyId stores an accepted policy id and, in confirmed-email
 * mode, logs on before redirecting.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Net;
using Android.Util;
using Android.Views;
using EventApp.HelperClasses;
using Square.Picasso;
using System;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using System.Threading.Tasks;
using Android.Widget;
using Android.Runtime;

namespace EventApp
{
    /// <summary>
    /// With NoHistory set, Android drops this activity from the back stack once another activity
    /// starts, so Back from the next screen does not return to the splash.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, NoHistory = true, Theme = "@style/Theme.NoOverlay")]
    public class SecondSplashActivity : Activity, GdprActivity.IUpdateGDPRStatus
    {
        private ImageView imgSplash;
        private Context ctx;
        /// <summary>
        /// Cleared in the branch where the mode has just changed to Confirmedemail; while it is
        /// false, the redirect branch of ColdStart on this instance does not start the background
        /// GDPR and segment calls.
        /// </summary>
        private bool UpdatePolicyOnModeChange = true;
        /// <summary>
        /// Type of the argument to OnGDPRAndSegmentApiCallback, which checks only that a delegate
        /// was passed and never invokes it.
        /// </summary>
        public delegate void GDPRAndSegmentApiCallback();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();
            SetContentView(Resource.Layout.activity_splash);
            // Reset on every creation so that only a SegmentActivity launch from this run, in
            // UpdateParticipantSegments, sets it back to true.
            Util.isSegmentUpdated = false;
            ctx = this;
            imgSplash = (ImageView)FindViewById(Resource.Id.spash_image_view);
            DisplayMetrics displayMetrics = Resources.DisplayMetrics;
            var height = displayMetrics.HeightPixels;
            var width = displayMetrics.WidthPixels;
            try
            {
                // The stored splash address is URL-decoded before loading, and the placeholder
                // shows until the image arrives; any exception is swallowed so the plain layout
                // still appears.
                MyApp.picassoWithCache.Load(WebUtility.UrlDecode(LauncherPreferences.getInstance().getCurrentSplash()))
                    .Placeholder(Resource.Drawable.ic_img_placeholder_empty).Into(new SplashTarget(Resources, imgSplash));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs only on tablets below Android N. It caps the font scale at 1.5 and recomputes
        /// ScaledDensity to match, then pushes both into the base context's resources. For example,
        /// scale 2.0 on density 3 becomes 1.5 × 3 = 4.5 scaled density.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Configuration configuration = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;

            if (Build.VERSION.SdkInt < BuildVersionCodes.N && Util.IsTablet(this))
            {
                if (fontScale > 1.5)
                {
                    configuration.FontScale = 1.5f;

                    DisplayMetrics metrics = Resources.DisplayMetrics;

                    IWindowManager windowManager = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                    // Fills the metrics from the default display so Density is current before
                    // ScaledDensity is derived from it.
                    windowManager.DefaultDisplay.GetMetrics(metrics);
                    metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                    BaseContext.Resources.UpdateConfiguration(configuration, metrics);
                }
            }
        }

        /// <summary>
        /// Called from OnResume only when DBFactory reports that no database exists yet, and
        /// awaited before ColdStart reads from SQLClient.
        /// </summary>
        private async Task UpdatePrefrencesAndDB()
        {
            await DBFactory.Database();
        }

        private async Task ColdStart()
        {
            try
            {
                string AuthToken;
                // A null ActiveNetworkInfo means there is no active network; otherwise IsConnected
                // decides, and either case takes the offline path.
                if (((ConnectivityManager)GetSystemService(ConnectivityService)).ActiveNetworkInfo == null || !((ConnectivityManager)GetSystemService(ConnectivityService)).ActiveNetworkInfo.IsConnected)
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.no_connection_alert), ToastLength.Short).Show();
                    Utils.showSlider = true;
                    int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                    var AuthT = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                    var GlobalEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                    // Offline launch skips the server refresh entirely and opens the start page
                    // with empty arguments.
                    StartActivity(Util.NavigateStartPage(this, "", ""));
                    OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                    return;
                }

                #region Launch App with Latest configuration from server

                // Captured before the server refresh so it can be compared with the refreshed
                // mode; it is null when no application info is stored, which sends the flow to the
                // final else branch.
                var PrevMode = SQLClient.getInstance().GetApplicationInfo() != null ? SQLClient.getInstance().GetApplicationInfo().AuthenticationMode : null;
                await APIClient.getInstance().GetApplicationInfo(Utils.SetAppId());

                #pragma warning disable CS4014
                // Theme is applied on a pool thread without being awaited, so the mode checks
                // below do not wait for it.
                Task.Run(() =>
                {
                    Utils.SetTheme(false);
                });
                #pragma warning restore CS4014

                // Read after the refresh and compared against PrevMode. For example, a stored mode
                // other than Confirmedemail followed by a refreshed Confirmedemail takes the first
                // branch.
                var CurrentMode = Utils.authenticationMode;
                var appId2 = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId2, "AuthToken"));

                if (PrevMode != null && PrevMode != CurrentMode && CurrentMode == "Confirmedemail")
                {
                    UpdatePolicyOnModeChange = false;
                    // The token is cleared on a switch to Confirmedemail. If no new token is
                    // stored and the mode stays the same on a later launch, the second branch
                    // matches.
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId2, "AuthToken"), string.Empty);
                    
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId2, "PolicyId"), "0");
                    // A non-numeric app id makes int.Parse throw, which lands in the outer catch
                    // and opens the start page.
                    var policy = await APIClient.getInstance().GetCurrentPolicy(int.Parse(Utils.SetAppId()));
                    if (policy != null && policy.Id > 0)
                    {
                        Intent mainIntent = new Intent(this, typeof(MainActivity));
                        Bundle bundle = new Bundle();
                        // The policy id, its text and two true flags travel together in one
                        // bundle; without a positive policy id, MainActivity is started with no
                        // extras.
                        bundle.PutBoolean("_isAccept", true);
                        bundle.PutInt("_policyId", policy.Id);
                        bundle.PutString("_textConent", policy.PolicyText);
                        bundle.PutBoolean("_isFreshInstall", true);
                        mainIntent.PutExtras(bundle);
                        StartActivity(mainIntent);
                        OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                    }
                    else
                    {
                        StartActivity(typeof(MainActivity));
                        OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                    }
                    return;
                }
                else if (PrevMode != null && PrevMode == CurrentMode && CurrentMode == "Confirmedemail" && string.IsNullOrEmpty(AuthToken))
                {
                    // Same policy lookup as above, reached when the mode is unchanged and still
                    // Confirmedemail but no token is stored.
                    var policy = await APIClient.getInstance().GetCurrentPolicy(int.Parse(Utils.SetAppId()));
                    if (policy != null && policy.Id > 0)
                    {
                        Intent mainIntent = new Intent(this, typeof(MainActivity));
                        Bundle bundle = new Bundle();
                        bundle.PutBoolean("_isAccept", true);
                        bundle.PutInt("_policyId", policy.Id);
                        bundle.PutString("_textConent", policy.PolicyText);
                        bundle.PutBoolean("_isFreshInstall", true);
                        mainIntent.PutExtras(bundle);
                        StartActivity(mainIntent);
                        OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                        return;
                    }
                    else
                    {
                        StartActivity(typeof(MainActivity));
                        OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                        return;
                    }
                }
                else
                {
                    // APICalls is not awaited, so its results arrive later through the main-thread
                    // callback, after RedirectionMethod has already begun.
                    if (UpdatePolicyOnModeChange)
                    {
                        #pragma warning disable CS4014
                        Task.Run(() =>
                        {
                            APICalls(AuthToken);
                        });
                        #pragma warning restore CS4014
                    }
                    // RedirectionMethod is async void, so ColdStart returns before its
                    // secure-storage reads and the navigation finish.
                    RedirectionMethod();
                    return;
                }

                #endregion
            }
            catch (Exception)
            {
                // Any exception during the refresh or branching falls back to the start page.
                StartActivity(Util.NavigateStartPage(this, "", ""));
                OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
            }
        }

        /// <summary>
        /// Written by APICalls on a pool thread and read by UpdateParticipantSegments and
        /// UpdateGDPRPolicy once the callback is posted to the main thread.
        /// </summary>
        private Core.Model.PrivatePolicyInformation privacyPolicy = null;
        private bool isSegmentCompleted = false;

        /// <summary>
        /// After ConfigureAwait(false) the rest may run off the UI thread, so the follow-up screen
        /// launches are marshalled back with Device.BeginInvokeOnMainThread.
        /// </summary>
        private async Task APICalls(string authToken)
        {
            privacyPolicy = await APIClient.getInstance().GetPrivacyPolicyInformationCombined(authToken);
            isSegmentCompleted = await APIClient.getInstance().IsSegmentCompleted(authToken).ConfigureAwait(false);
            Device.BeginInvokeOnMainThread(() =>
            {
                OnGDPRAndSegmentApiCallback(NoOpCallback);
            });
            return;
        }

        /// <summary>
        /// Passed only so that the null check in OnGDPRAndSegmentApiCallback lets the updates run.
        /// </summary>
        private void NoOpCallback()
        { }

        /// <summary>
        /// The segment step is awaited before the GDPR step. When both apply, SegmentActivity is
        /// started first and the GDPR screen follows after its own one-second delay.
        /// </summary>
        public async void OnGDPRAndSegmentApiCallback(GDPRAndSegmentApiCallback gDPRAndSegmentApiCallback)
        {
            if(gDPRAndSegmentApiCallback != null)
            {
                await UpdateParticipantSegments();
                await UpdateGDPRPolicy();
            }
        }

        private async Task UpdateParticipantSegments()
        {
            // When the server reports segments as not completed, SegmentActivity is opened and the
            // flag is set.
            if (!isSegmentCompleted)
            {
                if (Util.IsTablet(this))
                {
                    // Tablets wait one second before opening the segment screen.
                    await Task.Delay(1000);
                }
                Util.isSegmentUpdated = true;
                StartActivity(typeof(SegmentActivity));
                OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
            }
        }

        private async Task UpdateGDPRPolicy()
        {
            // Opens the GDPR screen only when a policy was fetched and marked new, passing its id
            // and text as extras.
            if (privacyPolicy != null && privacyPolicy.NewPolicy)
            {
                await Task.Delay(1000);
                var intent = new Intent(this, typeof(GDPRHelperActivity));
                intent.PutExtra("privacypolicyid", privacyPolicy.PolicyId);
                intent.PutExtra("privacypolicy", privacyPolicy.Policy);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Reads the stored token and any pending PolicyId. A non-empty id is posted as accepted on
        /// a pool thread and then reset to "0". The start page opens without waiting for that post.
        /// </summary>
        private async void RedirectionMethod()
        {
            Utils.showSlider = true;
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            var authtoken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
            var GlobalEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            var policyId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId"));
            if (policyId != null && !string.IsNullOrEmpty(policyId))
            {
                var id = Convert.ToInt32(policyId);
                Task.Run(async () =>
                {
                    await APIClient.getInstance().PostAcceptPolicy(authtoken, id);
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId"), "0");
                });
            }
            // Navigation does not depend on the acceptance post above, which may still be running.
            StartActivity(Util.NavigateStartPage(this, "", ""));
            OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
        }

        /// <summary>
        /// Waits 400 ms, creates the database if missing, then runs ColdStart. Because the method
        /// is async void, Android's resume returns at the first await, and any exception is
        /// swallowed.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            try
            {
                await Task.Delay(400);
                if (!DBFactory.IsDBExists())
                {
                    await UpdatePrefrencesAndDB();
                }
                await ColdStart();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the given policy id so RedirectionMethod can post its acceptance. In
        /// Confirmedemail mode it first logs on with the stored credentials; otherwise it redirects
        /// straight away.
        /// </summary>
        public async void AcceptPolicyId(int policyId, bool isFreshInstall)
        {
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId"), Convert.ToString(policyId));
            if (Utils.authenticationMode == "Confirmedemail")
            {
                string AuthToken;
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                var myUsername = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyUserName"));
                var myPassword = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyPassword"));
                var appId1 = Utils.SetAppId();
                string myUniqueId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyUniqueId"));
                // A unique id is generated once and persisted, so later logons reuse the same
                // value.
                if (string.IsNullOrWhiteSpace(myUniqueId)) { myUniqueId = Guid.NewGuid().ToString(); AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyUniqueId"), myUniqueId); }
                // The continuation reads t.Result only after checking that the task did not fault;
                // a faulted logon or an invalid result opens MainActivity instead.
                await APIClient.getInstance().LogOnConfirmedEmail(appId1, myUsername, myUniqueId, myPassword).ContinueWith(t =>
                {
                    if (!t.IsFaulted)
                    {
                        if (t.Result.Valid)
                        {
                            // An existing stored token is kept, and the new session identifier is
                            // stored only when none was saved.
                            if (string.IsNullOrWhiteSpace(AuthToken))
                            {
                                Utils.AuthToken = t.Result.SessionIdentifier;
                                AuthToken = t.Result.SessionIdentifier;
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"), Utils.AuthToken);
                            }

                            RedirectionMethod();
                        }
                        else
                        {
                            StartActivity(typeof(MainActivity));
                            OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                        }
                    }
                    else
                    {
                        StartActivity(typeof(MainActivity));
                        OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                        return;
                    }
                });
            }
            else
            {
                RedirectionMethod();
            }
        }

        /// <summary>
        /// Swaps in a context with a capped font scale before the activity's resources are
        /// resolved, so the layout inflated in OnCreate already uses the capped scale.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// On tablets the font scale is capped at Util.TabFontScaleFactor, and on other devices at
        /// Util.MobileThresholdScaleFactor. The override Configuration sets only FontScale, so the
        /// rest comes from the given context. A scale at or below the cap yields a context built
        /// from the unchanged configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, displayMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Configuration configuration = new Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Configuration configuration = new Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
