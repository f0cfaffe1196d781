/*
 * Startup activity that opens the local database, resolves the current app id and its stored auth
 * token, and then chooses among three paths. The first is a deep-link sign-in that trades a user
 * hash for a session. The second is a returning-user flow that refreshes the theme and checks the
 * privacy policy and segment status. The third is a first-run flow that loads the app's theme and
 * current policy before routing to registration or the policy dialog. Network calls run through
 * ContinueWith chains, and some branches go back to the UI thread with RunOnUiThread. The GDPR
 * dialog calls back into AcceptPolicyId through IUpdateGDPRStatus, and retry dialogs send their
 * answer to HandleService, which either restarts the decision or finishes the activity.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Widget;
using EventApp.HelperClasses;
using EventApp.Models;
using System;
using System.Threading.Tasks;
using System.Web;
using RenleDex.LauncherLib;
using RenleDex.LauncherLib.Models;
using EventApp.Core.Model;
using Android.Net;
using EventApp.Core.HelperClasses;
using Android.Runtime;
using Android.Views;
using EventApp.CustomAndHud;
using RenleDex.Forms.Models;
using Xamarin.Forms;

namespace EventApp
{
    /// <summary>
    /// NoHistory drops this activity from the back stack once another screen starts, so every exit
    /// path here starts the next screen and nothing returns to this one.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, NoHistory = true)]
    public class SetAppThemeActivity : Activity, GdprActivity.IUpdateGDPRStatus
    {
        #region Feilds and Variables

        public String ImageFilePath = string.Empty;
        public String ImageFileName = string.Empty;
        public static Java.IO.File _dir;
        public static Java.IO.File _file1;
        /// <summary>
        /// App id being set up on a first run. OnCreate takes it from the AppId_ extra when the
        /// caller is the settings screen, otherwise from Utils.SetAppId. AppNormalFlow clears it in
        /// the returning-user branch, and it is parsed with Convert.ToInt32 for storage keys, so it
        /// must be numeric when used.
        /// </summary>
        string FirstAppId = string.Empty;
        /// <summary>
        /// Loaded in OnCreate, then overwritten by RegisterDevice with the token stored for the
        /// current app id. AppNormalFlow, RedirectionMethod and the deep-link "yes" button all read
        /// this field rather than Utils.AuthToken.
        /// </summary>
        string AuthToken = string.Empty;
        /// <summary>
        /// Current app id as a string. Launcher builds read it from secure storage and other builds
        /// from Utils.SetAppId. It keys the token and policy entries through Convert.ToInt32, so a
        /// non-numeric value throws a FormatException.
        /// </summary>
        string AppId = string.Empty;

        LinearLayout MainLayout;
        string AppId_;
        string ComeFrom_;

        TextView txtFirstAppMsg;
        public static string test;
        /// <summary>
        /// Holds the policy found in the first-run branch only when its Id is positive. It is read
        /// right afterwards to fill the MainActivity extras.
        /// </summary>
        CurrentPolicy currentPolicy;
        #endregion

        /// <summary>
        /// The whole setup runs inside one try block, so any failure, including one after the
        /// awaited app-id read, only shows its message as a toast and leaves this screen up without
        /// navigating anywhere.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // RequestWindowFeature has to come before SetContentView, because Android rejects
            // window features requested after content is set.
            RequestWindowFeature(WindowFeatures.NoTitle);
            // Clamping the font scale before the layout is inflated lets the text views pick up
            // the reduced scale.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.first_app_message);
            try
            {
                // The database has to exist before GetMyAppInfoFromDB and the SQL client checks
                // below read from it.
                DBFactory.Database();//created database and tables wererequired

                // Only a launcher build that is switching between apps asks the chat side, through
                // MessagingCenter, for a new chat SQL instance.
                if (Utils.IsLauncherApp() && AppSplachActivity.isSwitchApp)
                {
                    MessagingCenter.Send(new ChatStartMessage(), "NewChatSQLInstance");
                }
                //Getting AppId from shared prefernces
                if (Utils.IsLauncherApp())
                {
                    // The stored id is an int, and Convert.ToString turns it into the string form
                    // kept in AppId.
                    AppId = Convert.ToString(await AndroidSecureStorage.GetInstance().GetCurrentAppId());
                }
                else
                {
                    AppId = Utils.SetAppId();
                }

                // myApp is null when the app is not in the local table. The null-conditional then
                // leaves AuthToken null, and the device registration below is skipped.
                MySubscribedApp myApp = LauncherApp.getInstance().GetMyAppInfoFromDB(AppId);
                if (Utils.IsLauncherApp())
                {
                    AuthToken = myApp?.AuthToken;
                }
                else
                {
                    // Non-launcher builds read the token from secure storage under a key built
                    // from AppId, waiting on the task through Result.
                    AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "AuthToken")).Result;
                }

                // Any SQL and chat SQL client singletons that are still alive are disposed here,
                // after the id and token are read and before a path is chosen.
                if (SQLClient.getInstance() != null)
                {
                    SQLClient.DisposeSQLClient(false);
                }
                if (ChatSQLClient.getInstance() != null)
                {
                    ChatSQLClient.DisposeSQLClient(false);
                }
                // Registration runs only when a token was found. RegisterDevice then reloads
                // AuthToken from storage using the current app id.
                if (!string.IsNullOrEmpty(AuthToken))
                {
                    RegisterDevice();
                }
                //setting widgets form current activity
                MainLayout = FindViewById<LinearLayout>(Resource.Id.ixratiaLayout);
                txtFirstAppMsg = FindViewById<TextView>(Resource.Id.txtFirstAppMsg);
                // The message view is styled only if the layout has it.
                if (txtFirstAppMsg != null)
                    txtFirstAppMsg.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                AppId_ = Intent.GetStringExtra("AppId_");
                ComeFrom_ = Intent.GetStringExtra("ComeFrom_");
                // Example: ComeFrom_ "Setting" with AppId_ "12" gives FirstAppId "12". Any other
                // caller, including one with no extras (both read as null), falls back to
                // Utils.SetAppId.
                if (ComeFrom_ == "Setting")
                {
                    FirstAppId = AppId_;
                }
                else
                {
                    FirstAppId = Utils.SetAppId();
                }
                // Runs last, after the ids, token and views are ready, because each path below
                // relies on them.
                firstTimeAndAutoApp();

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Applies only below SDK 24 and only on tablets whose font scale is above 1.5. It caps the
        /// scale at 1.5 and recomputes ScaledDensity, which sp-sized text uses. Example: density
        /// 2.0 with scale 1.8 becomes scale 1.5 and ScaledDensity 3.0. useCustomConfig clamps the
        /// scale separately when the base context is attached.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = this.Resources.Configuration;
            float fontScaling = this.Resources.Configuration.FontScale;

            if ((int)Android.OS.Build.VERSION.SdkInt < 24)
            {
                if (Util.IsTablet(this) && fontScaling > 1.5)
                {
                    configuration.FontScale = 1.5f;
                    Android.Util.DisplayMetrics metrics = this.Resources.DisplayMetrics;
                    // GetSystemService returns a Java object, so JavaCast is needed to use it as
                    // IWindowManager.
                    var wm = this.GetSystemService(Context.WindowService).JavaCast<Android.Views.IWindowManager>();
                    wm.DefaultDisplay.GetMetrics(metrics);
                    metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                    // Pushes the clamped configuration and metrics into the base context's
                    // resources so later layout inflation uses them.
                    this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
                }
            }
        }

        /// <summary>
        /// Takes the deep-link path only when the deep-link flag is set and a user hash is present,
        /// otherwise the normal flow. HandleService re-enters here on Retry, so each retry re-reads
        /// these flags, which the expired-hash dialog may have cleared.
        /// </summary>
        public void firstTimeAndAutoApp()
        {

            try
            {
                if (Utils.FromFireBaseDeepLink && !string.IsNullOrEmpty(Utils.FireBaseDeepLinkUserHash))
                {
                    autoRegisterWithDeepLink();
                }
                else
                {
                    AppNormalFlow();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Registers the user without a username and password for FirstAppId. AcceptPolicyId
        /// reaches it on fresh installs in auto-create mode. The HUD shown first is dismissed on
        /// the UI thread once the registration result arrives, whatever it was, and before the
        /// segment check below finishes.
        /// </summary>
        public void autoRegister()
        {
            CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.signinMessage));
            Task.Run(() =>
            {
                APIClient.getInstance().RegisteringWithoutUandP(FirstAppId, string.Empty, string.Empty).ContinueWith((t1 =>
                {
                    RunOnUiThread(() =>
                    {
                        // Only the exact string "Success" counts. Any other result shows the
                        // server-error toast and leaves this screen up.
                        if (t1.Result == "Success")
                        {
                            if (Utils.IsLauncherApp())
                            {
                                LauncherApp.getInstance().UpdateMyAppStatusInDB(FirstAppId);
                            }
                            // Saves whatever Utils.AuthToken holds after registration under the
                            // token key for FirstAppId. The launcher table gets the same value
                            // below.
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(FirstAppId), "AuthToken"), Utils.AuthToken);
                            if (Utils.IsLauncherApp())
                            {
                                LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(FirstAppId, Utils.AuthToken);
                            }
                            // RegisterDevice looks up the token by the current app id. The
                            // first-run branch of AppNormalFlow sets that id to FirstAppId before
                            // this path, so it finds the token saved just above.
                            RegisterDevice();

                            // AcceptPolicyId stores PolicyId just before calling autoRegister. A
                            // missing entry reads as null, Convert.ToInt32 turns null into 0, and
                            // nothing is posted.
                            int policyId = Convert.ToInt32(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(FirstAppId), "PolicyId")).Result);
                            if (policyId > 0)
                            {
                                APIClient.getInstance().PostAcceptPolicy(Utils.AuthToken, policyId);
                            }

                            // Events and participant info are requested without waiting for them.
                            // The empty continuations discard their results.
                            APIClient.getInstance().GetAllEvents(Utils.AuthToken).ContinueWith((t2 => { }));
                            APIClient.getInstance().GetParticipantInfo(Utils.AuthToken, 0).ContinueWith((t2 => { }));
                            // The segment check picks where to go next. True goes to
                            // AddEventActivity. False goes to SegmentActivity with
                            // goToAddEventActivity set. A faulted check offers a retry that
                            // restarts the whole decision through HandleService.
                            APIClient.getInstance().IsSegmentCompleted(Utils.AuthToken).ContinueWith((t =>
                            {
                                if (!t.IsFaulted)
                                {
                                    if (t.Result)
                                    {
                                        StartActivity(typeof(AddEventActivity));
                                        OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                                    }
                                    else
                                    {
                                        var segmentIntent = new Intent(this, typeof(SegmentActivity));
                                        segmentIntent.PutExtra("goToAddEventActivity", true);
                                        this.StartActivity(segmentIntent);
                                        OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                                    }
                                }
                                else
                                {
                                    DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong.", new Action<bool>(HandleService));
                                }
                            }));
                        }
                        else
                        {
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.generatingservererror), ToastLength.Short).Show();
                        }
                        CustomAndHudDialog.Shared.Dismiss();
                    });
                }));
            });
        }
        /// <summary>
        /// Trades the app's encoded name and the deep-link user hash for user details. A valid hash
        /// leads to a comparison with the locally stored participant. A hash that is invalid, or a
        /// call that does not succeed, shows an OK dialog that clears the deep-link flag and falls
        /// back to AppNormalFlow.
        /// </summary>
        public void autoRegisterWithDeepLink()
        {
            CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.signinMessage));
            Task.Run(() =>
            {
                APIClient.getInstance().VerifyUserHashAndObtainAuth(Utils.FireBaseDeepLinkAppEncodedName, Utils.FireBaseDeepLinkUserHash).ContinueWith((t1 =>
                {
                    RunOnUiThread(() =>
                    {
                        if (t1.Result.Success == true)
                        {
                            if (t1.Result.UserDetails.IsValidHash == true)
                            {
                                // A missing participant record, or one with no owning user, is
                                // handled as a new device and goes straight to navigation with the
                                // returned session.
                                ParticipantInfo participantInfo = SQLClient.getInstance().GetParticipantInformation();

                                if (participantInfo != null && !string.IsNullOrWhiteSpace(participantInfo.OwningUserId))
                                {
                                    // The same user as the stored participant keeps the local
                                    // data, and only the session identifier is installed as the
                                    // token.
                                    if (participantInfo.OwningUserId.Equals(t1.Result.UserDetails.UserId))
                                    {
                                        NavigateToEventWithDeepLink(t1.Result.UserDetails.SessionIdentifier);
                                    }
                                    else
                                    {
                                        // A different user gets a dialog. The positive button
                                        // passes the AuthToken field to
                                        // NavigateToEventWithDeepLink without clearing data. The
                                        // negative button passes the hash's session with newUser
                                        // true, which wipes the stored tokens and local tables.
                                        Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder(this).Create();
                                        // Touching outside does not close the dialog, so dismissal
                                        // has to come through one of its buttons.
                                        alertDialog.SetCanceledOnTouchOutside(false);
                                        alertDialog.SetTitle("");
                                        alertDialog.SetMessage(GetString(Resource.String.switch_account_to_join_event));
                                        alertDialog.SetButton3(GetString(Resource.String.yes), (object a, DialogClickEventArgs b) =>
                                        {
                                            // The navigation reads secure storage synchronously,
                                            // so it runs on a pool thread. The HUD is shown and
                                            // dismissed from that same thread around it.
                                            Task.Run(() =>
                                            {
                                                CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.signinMessage));
                                                NavigateToEventWithDeepLink(AuthToken);
                                                CustomAndHudDialog.Shared.Dismiss();
                                            });
                                        });
                                        alertDialog.SetButton(GetString(Resource.String.no), (object a, DialogClickEventArgs b) =>
                                        {
                                            Task.Run(() =>
                                            {
                                                CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.signinMessage));
                                                NavigateToEventWithDeepLink(t1.Result.UserDetails.SessionIdentifier, true);
                                                CustomAndHudDialog.Shared.Dismiss();
                                            });
                                        });
                                        alertDialog.Show();
                                    }
                                }
                                else
                                {
                                    NavigateToEventWithDeepLink(t1.Result.UserDetails.SessionIdentifier);
                                }
                            }
                            else
                            {
                                Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder(this).Create();
                                alertDialog.SetCanceledOnTouchOutside(false);
                                alertDialog.SetTitle("");
                                alertDialog.SetMessage(GetString(Resource.String.userhashexpireMsg));
                                alertDialog.SetButton(GetString(Resource.String.mdtpOk), (object a, DialogClickEventArgs b) =>
                                {
                                    // Clearing the flag first makes later calls to
                                    // firstTimeAndAutoApp, including retries, take the normal flow
                                    // instead of retrying the expired hash.
                                    Utils.FromFireBaseDeepLink = false;
                                    AppNormalFlow();
                                });
                                alertDialog.Show();
                            }
                        }
                        else
                        {
                            Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder(this).Create();
                            alertDialog.SetCanceledOnTouchOutside(false);
                            alertDialog.SetTitle("");
                            alertDialog.SetMessage(GetString(Resource.String.userhashexpireMsg));
                            alertDialog.SetButton(GetString(Resource.String.mdtpOk), (object a, DialogClickEventArgs b) =>
                            {
                                Utils.FromFireBaseDeepLink = false;
                                AppNormalFlow();
                            });
                            alertDialog.Show();
                        }

                        // Dismissed as soon as this callback returns, even while one of the
                        // dialogs above is still waiting for an answer.
                        CustomAndHudDialog.Shared.Dismiss();
                    });
                }));
            });
        }

        /// <summary>
        /// Installs a session identifier as the app's auth token and continues the same way as the
        /// success path of autoRegister. The token, PolicyId and reset entries are keyed by AppId.
        /// The current app id recorded in storage and the launcher status update use FirstAppId.
        /// </summary>
        public void NavigateToEventWithDeepLink(string sessionIdentifier, bool newUser = false)
        {
            if (Utils.IsLauncherApp())
            {
                LauncherApp.getInstance().UpdateMyAppStatusInDB(FirstAppId);
            }
            Utils.AuthToken = sessionIdentifier;
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "AuthToken"), Utils.AuthToken);
            AndroidSecureStorage.GetInstance().SetCurrentAppId(FirstAppId);

            // newUser empties the stored refresh token, client guid and last key, removes chat
            // participants and clears tables. It then restarts chat: a stop message, the three
            // chat flags reset, then a start message. So when the start message is sent, chat is
            // marked approved, not initialized and not initializing.
            if (newUser)
            {
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "RefreshToken"), string.Empty);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "ClientGuid"), string.Empty);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "LastKey"), string.Empty);
                ChatSQLClient.getInstance().RemoveChatParticipants();
                SQLClient.getInstance().deleteTableForNewUser();

                MessagingCenter.Send(new ChatStartMessage { }, "ChatStopMessage");
                ChatHelperDroid.isInitApproved = true;
                ChatHelperDroid.IsChatInitialized = false;
                ChatHelperDroid.IsChatInitializing = false;
                MessagingCenter.Send(new ChatStartMessage { }, "ChatStartMessage");
            }

            // The app-info request is started without being awaited, and the theme is applied
            // right after it.
            APIClient.getInstance().GetApplicationInfo(AppId);
            Utils.SetTheme(false);

            if (Utils.IsLauncherApp())
            {
                LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(AppId, Utils.AuthToken);
            }
            RegisterDevice();

            // Same rule as in autoRegister: a missing or zero PolicyId posts nothing.
            int policyId = Convert.ToInt32(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "PolicyId")).Result);
            if (policyId > 0)
            {
                APIClient.getInstance().PostAcceptPolicy(Utils.AuthToken, policyId);
            }
            APIClient.getInstance().GetAllEvents(Utils.AuthToken).ContinueWith((t2 => { }));
            APIClient.getInstance().GetParticipantInfo(Utils.AuthToken, 0).ContinueWith((t2 => { }));
            // Same branching as in autoRegister: a completed segment goes to AddEventActivity, an
            // incomplete one to SegmentActivity with the add-event extra, and a fault leads to the
            // retry dialog.
            APIClient.getInstance().IsSegmentCompleted(Utils.AuthToken).ContinueWith((t =>
            {
                if (!t.IsFaulted)
                {
                    if (t.Result)
                    {
                        StartActivity(typeof(AddEventActivity));
                        OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                    }
                    else
                    {
                        var segmentIntent = new Intent(this, typeof(SegmentActivity));
                        segmentIntent.PutExtra("goToAddEventActivity", true);
                        this.StartActivity(segmentIntent);
                        OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                    }
                }
                else
                {
                    DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong.", new Action<bool>(HandleService));
                }
            }));
        }



        /// <summary>
        /// Branches on stored state. Both a token and an AppId mean a returning user. A non-blank
        /// FirstAppId without them means a first run. With neither, nothing happens and the screen
        /// stays as it is.
        /// </summary>
        public async void AppNormalFlow()
        {
            if (!string.IsNullOrEmpty(AuthToken) && !string.IsNullOrEmpty(AppId))
            {
                // ActiveNetworkInfo is null when no network is active, and the null check treats
                // that the same as being disconnected.
                NetworkInfo activeNetwork = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                FirstAppId = string.Empty;
                txtFirstAppMsg.Text = this.Resources.GetString(Resource.String.signinMessage);
                // Offline returning users are not blocked. They get a toast, the theme is applied
                // from whatever is already stored, and the start page opens.
                if (activeNetwork != null && activeNetwork.IsConnected)
                {
                    if (Utils.IsLauncherApp())
                    {
                        LauncherApp.getInstance().UpdateMyAppStatusInDB(AppId);
                    }
                    // App info is awaited before SetTheme here, unlike the deep-link path, so the
                    // theme uses freshly loaded info.
                    await APIClient.getInstance().GetApplicationInfo(AppId);
                    Utils.SetTheme(false);
                    // The call returns a task. Reading Result waits for it on the UI thread, and
                    // the null check tests the task itself, not its result.
                    var privatePolicyInformation = APIClient.getInstance().GetPrivacyPolicyInformationCombined(this.AuthToken);
                    // A new policy opens the GDPR dialog, whose acceptance comes back through
                    // AcceptPolicyId. Otherwise RedirectionMethod runs, and it is the same call
                    // whatever the authentication mode.
                    if (privatePolicyInformation != null && privatePolicyInformation.Result.NewPolicy)
                    {
                        var transaction = FragmentManager.BeginTransaction();
                        // The last argument is false here and true in the first-run call below.
                        GdprActivity dialogFragment = new GdprActivity(this, true, privatePolicyInformation.Result.PolicyId, privatePolicyInformation.Result.Policy, false);
                        dialogFragment.Show(transaction, "dialog");
                    }
                    else if (Utils.authenticationMode == "Confirmedemail")
                    {
                        RedirectionMethod();
                    }
                    else
                    {
                        RedirectionMethod();
                    }
                }
                else
                {
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.networkerror), ToastLength.Short).Show();
                    Utils.SetTheme(false);
                    this.StartActivity(Util.NavigateStartPage(this, string.Empty, string.Empty));
                    OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                }
            }
            else if (!string.IsNullOrEmpty(FirstAppId) && !string.IsNullOrWhiteSpace(FirstAppId))
            {
                try
                {
                    NetworkInfo activeNetwork = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                    CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.signinMessage));
                    if (activeNetwork != null && activeNetwork.IsConnected)
                    {
                        if (!string.IsNullOrEmpty(FirstAppId))
                        {
                            // Storing FirstAppId as the current app id before loading its info
                            // means later reads of the current app id, in RegisterDevice,
                            // RedirectionMethod and AcceptPolicyId, resolve to this app.
                            AndroidSecureStorage.GetInstance().SetCurrentAppId(FirstAppId);
                            Task.Run(() =>
                            {
                                APIClient.getInstance().GetApplicationInfo(FirstAppId).ContinueWith((t =>
                                {

                                    // Lowercase "success" is required here, while registration
                                    // checks "Success". Every other result, whether "failed",
                                    // "retry" or anything else, ends in the same retry dialog.
                                    if (t.Result == "success")
                                    {
                                        Utils.SetTheme(false);
                                        CurrentPolicy policy = null;
                                        // Launcher builds take the policy app id from
                                        // LauncherPreferences. Other builds parse Utils.SetAppId.
                                        // Either way, Result waits for the policy on this pool
                                        // thread.
                                        if (Utils.IsLauncherApp())
                                        {
                                            policy = APIClient.getInstance().GetCurrentPolicy(LauncherPreferences.getInstance().GetCurrentAppId()).Result;

                                        }
                                        else {
                                            policy = APIClient.getInstance().GetCurrentPolicy(Convert.ToInt32(Utils.SetAppId())).Result;

                                        }
                                        if (policy!=null)
                                        {
                                            // Only a positive Id counts as a policy to accept.
                                            // Zero or a negative Id opens MainActivity with no
                                            // policy extras.
                                            if (policy.Id > 0)
                                            {
                                                currentPolicy = policy;
                                                // In auto-create mode without a participant-details
                                                // prompt, the GDPR dialog is shown, and accepting it
                                                // leads through AcceptPolicyId to autoRegister. In
                                                // other modes, MainActivity starts with the policy
                                                // id, text and fresh-install flag as extras.
                                                if (Utils.authenticationMode == "AutoCreateUsernameAndPassword" && !Utils.AskForParticipantDetailsUponRegistration)
                                                {
                                                    var transaction = FragmentManager.BeginTransaction();
                                                    GdprActivity dialogFragment = new GdprActivity(this, true, policy.Id, policy.PolicyText, true);
                                                    dialogFragment.Show(transaction, "dialog");
                                                    CustomAndHudDialog.Shared.Dismiss();
                                                }
                                                else
                                                {

                                                    CustomAndHudDialog.Shared.Dismiss();
                                                    var intent = new Intent(this, typeof(MainActivity));
                                                    var extras = new Bundle();
                                                    extras.PutBoolean("_isAccept", true);
                                                    extras.PutInt("_policyId", currentPolicy.Id);
                                                    extras.PutString("_textConent", currentPolicy.PolicyText);
                                                    extras.PutBoolean("_isFreshInstall", true);
                                                    intent.PutExtras(extras);
                                                    this.StartActivity(intent);
                                                    OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                                                }
                                            }
                                            else
                                            {
                                                CustomAndHudDialog.Shared.Dismiss();
                                                this.StartActivity(new Intent(this, typeof(MainActivity)));
                                                OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                                            }
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // A null policy is treated as a failure and offers a
                                            // retry of the whole decision.
                                            DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong.", new Action<bool>(HandleService));
                                        }
                                    }
                                    else
                                    {
                                        if (t.Result == "failed" || t.Result == "retry")
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Invalid App theme code..", new Action<bool>(HandleService));
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Invalid App theme code..", new Action<bool>(HandleService));
                                        }
                                    }
                                }));
                            });
                        }
                        else
                        {
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.generatingservererror), ToastLength.Short).Show();
                            CustomAndHudDialog.Shared.Dismiss();
                        }
                    }
                    else
                    {
                        CustomAndHudDialog.Shared.Dismiss();
                        // An offline first run offers a retry, whereas an offline returning user
                        // is sent to the start page.
                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", this.Resources.GetString(Resource.String.networkerror), new Action<bool>(HandleService));
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// true restarts the decision through firstTimeAndAutoApp. false finishes the activity, and
        /// because it keeps no history, nothing returns to it.
        /// </summary>
        public void HandleService(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    firstTimeAndAutoApp();
                }
                else
                {
                    Finish();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Checks GCM support on the device and in the manifest, then reads the current app id and
        /// the FCM token synchronously. It reloads AuthToken from the entry for that app id,
        /// overwriting the field, and sends the FCM token to the server with it before requesting a
        /// GCM registration id.
        /// </summary>
        public void RegisterDevice()
        {

            GcmClient.CheckDevice(this);
            GcmClient.CheckManifest(this);

            int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string fcmToken = AndroidSecureStorage.GetInstance().GetFCMToken().Result;

            AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken")).Result;
            APIClient.getInstance().RegisterAndroidFCM(this.AuthToken, fcmToken);
            GcmClient.GetRegistrationId(this);

        }

        /// <summary>
        /// Posts a stored policy acceptance and awaits the segment check to choose the next screen.
        /// After that, it refreshes app info for the current app in the background and reapplies
        /// the theme. Navigation is therefore started before the theme refresh finishes.
        /// </summary>
        private async void RedirectionMethod()
        {
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            // Convert.ToInt32 turns a missing PolicyId into 0, which skips the acceptance post.
            int policyId = Convert.ToInt32(
                await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId")));
            if (policyId > 0)
            {
                APIClient.getInstance().PostAcceptPolicy(AuthToken, policyId);
            }
            // Awaiting the ContinueWith task waits for the navigation callback as well, not only
            // for the segment check.
            await APIClient.getInstance().IsSegmentCompleted(AuthToken).ContinueWith((t =>
            {
                if (!t.IsFaulted)
                {
                    if (t.Result)
                    {
                        // A completed segment with a pending deep-link event id opens
                        // AddEventActivity. Otherwise the start page opens. An incomplete segment
                        // opens SegmentActivity without the add-event extra that autoRegister
                        // passes.
                        if (Utils.FromFireBaseDeepLink == true && Utils.FireBaseDeepLinkEventID != null && !string.IsNullOrEmpty(Utils.FireBaseDeepLinkEventID))
                        {
                            this.StartActivity(typeof(AddEventActivity));
                        }
                        else
                        {
                            this.StartActivity(Util.NavigateStartPage(this, string.Empty, string.Empty));
                        }
                        OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                    }
                    else
                    {
                        this.StartActivity(typeof(SegmentActivity));
                        OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                    }
                }
                else
                {
                    DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong.", new Action<bool>(HandleService));
                }
            }));

            // Runs after navigation has been started and rereads the current app id rather than
            // using AppId.
            await Task.Run(async () =>
            {

                int currentAppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                await APIClient.getInstance().GetApplicationInfo(Convert.ToString(currentAppId)).ContinueWith((t2 =>
                 {
                     if (t2.Result == "success")
                     {
                         Utils.SetTheme(false);

                     }
                     else
                     {
                         // Every result other than "success" shows the same network-error toast,
                         // posted to the UI thread because this continuation runs on the pool.
                         if (t2.Result == "failed" || t2.Result == "retry")
                         {
                             RunOnUiThread(() =>
                             {
                                 Toast.MakeText(this, Resources.GetString(Resource.String.networkerror), ToastLength.Short).Show();
                             });
                         }
                         else
                         {
                             RunOnUiThread(() =>
                             {
                                 Toast.MakeText(this, Resources.GetString(Resource.String.networkerror), ToastLength.Short).Show();
                             });
                         }
                     }
                 }));

            });

        }

        /// <summary>
        /// Callback for accepting a policy. Both branches first store the policy id for the current
        /// app, so autoRegister and RedirectionMethod can post it. A fresh install goes to
        /// autoRegister in auto-create mode without a details prompt, otherwise to MainActivity. An
        /// existing install in confirmed-email mode logs on with stored credentials, and any other
        /// mode redirects directly.
        /// </summary>
        public async void AcceptPolicyId(int policyId, bool isFreshInstall)
        {
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            // This local int hides the AppId field, so every key in this method is built from the
            // current app id in storage, not from the field.
            var AppId = appId;
            if (isFreshInstall) // Used to indicate if this is a new installation of the app.
            {
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "PolicyId"), Convert.ToString(policyId));

                if (Utils.authenticationMode == "AutoCreateUsernameAndPassword" && !Utils.AskForParticipantDetailsUponRegistration)
                {
                    autoRegister();
                }
                else
                {
                    this.StartActivity(typeof(MainActivity));
                    OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                }
            }
            else
            {
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "PolicyId"), Convert.ToString(policyId));

                if (Utils.authenticationMode == "Confirmedemail")
                {
                    string myUsername = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "MyUserName"));
                    string myPassword = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "MyPassword"));

                    string myUniqueId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "MyUniqueId"));

                    // A unique id is generated only when none is stored, and it is saved so later
                    // logons send the same value.
                    if (string.IsNullOrWhiteSpace(myUniqueId))
                    {
                        myUniqueId = Guid.NewGuid().ToString();
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "MyUniqueId"), myUniqueId);
                    }

                    // A faulted logon and an invalid one both fall back to MainActivity.
                    await APIClient.getInstance().LogOnConfirmedEmail(Convert.ToString(AppId), myUsername, myUniqueId, myPassword).ContinueWith((t =>
                    {
                        if (!t.IsFaulted)
                        {
                            if (t.Result.Valid == true)
                            {
                                // The returned session is stored only when the AuthToken field is
                                // blank. An existing token stays in place, and the field itself is
                                // not changed here.
                                if (string.IsNullOrWhiteSpace(AuthToken))
                                {
                                    Utils.AuthToken = t.Result.SessionIdentifier;
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"), Utils.AuthToken);
                                }
                                RedirectionMethod();
                            }
                            else
                            {
                                this.StartActivity(typeof(MainActivity));
                                OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                            }
                        }
                        else
                        {
                            this.StartActivity(typeof(MainActivity));
                            OverridePendingTransition(Resource.Animation.slideInFromLeftAnim, Resource.Animation.slideOutToRightAnim);
                        }
                    }));
                }
                else
                {
                    RedirectionMethod();
                }
            }
        }

        /// <summary>
        /// Runs before OnCreate, so the font-scale clamp applies to the context the activity is
        /// built on.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Caps the font scale at Util.TabFontScaleFactor on tablets and at
        /// Util.MobileThresholdScaleFactor on phones. A system scale above the cap is replaced by
        /// the cap on a new Configuration that sets only FontScale, so the override changes nothing
        /// else.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }

            // At or below the cap, the resulting context is still created, from the context's own
            // configuration, so callers always get a configuration context back.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
