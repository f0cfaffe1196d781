/*
 * Runs the verification step where a user proves ownership of the stored user name, either by
 * typing a code or by signing in with Microsoft or Google. OnCreate binds the views, applies fonts
 * and theme colours, and wires the click handlers. The code path and the social paths each call a
 * verify endpoint; on a Confirmed account they store the returned password and log on with it. A
 * valid log-on stores the session token, updates launcher records when running as a launcher,
 * posts a pending policy acceptance, registers the device for push, starts background fetches, and
 * then opens AddEventActivity or SegmentActivity depending on whether segments are complete. AppId
 * is read from secure storage at creation and keys every storage lookup, and the handlers that use
 * it are attached only after it is set.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Xamarin.Auth;
using EventApp.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.Models;
using Microsoft.Identity.Client;
using EventApp.Core.HelperClasses;
using Android.Text;
using Android.Text.Style;
using Xamarin.Essentials;

namespace EventApp {
    /// <summary>
    /// Locked to portrait with an empty label, so orientation changes never recreate it
    /// mid-verification.
    /// </summary>
    [Activity (Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class RegistrationCodeActivity : Activity {

        /// <summary>
        /// View references are null until OnCreate binds them with FindViewById, so
        /// SetBackgroundTheme and SetNextButtonBackground must run only after binding.
        /// </summary>
        LinearLayout LinearMainLayout;
        RelativeLayout microsoftbtn, googlebtn;
        EditText txtCode;
        TextView txtHeader, txtSubHeader, txtEmailText, txtEmail, txtChangeEmail, prblmreceivingcode;
        TextView stillHavingProblem, contactSupport, microsoftTxt, googleTxt;
        ImageView imgBgImage, imgBgBlur;
        Button BtnNext, txtArrow;

        /// <summary>
        /// Kept as a string because APIClient takes it that way; each secure-storage key converts
        /// it back with Convert.ToInt32, so a non-numeric value would throw at every lookup.
        /// </summary>
        string AppId;
       
        public static GoogleAuthenticator Auth;
        /// <summary>
        /// The window flag and the no-title request are set before SetContentView because Android
        /// rejects feature requests once content has been added.
        /// </summary>
        protected async override void OnCreate (Bundle savedInstanceState) {
            base.OnCreate (savedInstanceState);
            Window.SetFlags (WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            RequestWindowFeature (global::Android.Views.WindowFeatures.NoTitle);

            // Runs before the layout is inflated so the capped font scale applies to the inflated
            // text views.
            SetTabletFontScaling ();
            SetContentView (Resource.Layout.Activity_RegistrationCode);
            Util.StatusBarColor (this);

            try {

                // After this await, OnCreate resumes on the UI thread's context, so the view
                // binding below happens on the UI thread once the id is known.
                int appid = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

                AppId = Convert.ToString (appid);

                // Clears Xamarin.Auth's custom-tabs closing message.
                CustomTabsConfiguration.CustomTabsClosingMessage = null;

                LinearMainLayout = FindViewById<LinearLayout> (Resource.Id.LinearMainLayout);
                txtHeader = FindViewById<TextView> (Resource.Id.txtHeader);
                txtSubHeader = FindViewById<TextView> (Resource.Id.txtSubHeader);
                txtCode = FindViewById<EditText> (Resource.Id.txtCode);
                txtEmailText = FindViewById<TextView> (Resource.Id.txtEmailText);
                microsoftTxt = FindViewById<TextView>(Resource.Id.microsoftTxt);
                googleTxt = FindViewById<TextView>(Resource.Id.googleTxt);
                stillHavingProblem = FindViewById<TextView> (Resource.Id.stillHavingProblem);
                txtEmail = FindViewById<TextView> (Resource.Id.txtEmail);
                txtChangeEmail = FindViewById<TextView> (Resource.Id.txtChangeEmail);
                contactSupport = FindViewById<TextView> (Resource.Id.contactSupport);
                imgBgImage = FindViewById<ImageView> (Resource.Id.imgBgImage);
                imgBgBlur = FindViewById<ImageView> (Resource.Id.imgBgBlur);
                txtArrow = FindViewById<Button> (Resource.Id.txtArrow);
                BtnNext = FindViewById<Button> (Resource.Id.BtnNext);
                prblmreceivingcode = FindViewById<TextView>(Resource.Id.problem);
                microsoftbtn = FindViewById<RelativeLayout>(Resource.Id.microsoftbtn);
                googlebtn = FindViewById<RelativeLayout>(Resource.Id.googlebtn);

                // A glyph drawn from the FontAwesome typeface set on the next line; it only
                // renders correctly with that typeface.
                txtArrow.Text = "\uF105";
                txtArrow.SetTypeface (FontFactory.GetFontAwesome (this), TypefaceStyle.Normal);
                txtHeader.SetTypeface (FontFactory.GetFontMedium (this), TypefaceStyle.Normal);
                txtSubHeader.SetTypeface (FontFactory.GetFontRegular (this), TypefaceStyle.Normal);
                txtCode.SetTypeface (FontFactory.GetFontRegular (this), TypefaceStyle.Normal);
                txtEmailText.SetTypeface (FontFactory.GetFontMedium (this), TypefaceStyle.Normal);
                microsoftTxt.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                googleTxt.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                stillHavingProblem.SetTypeface (FontFactory.GetFontMedium (this), TypefaceStyle.Normal);
                txtEmail.SetTypeface (FontFactory.GetFontRegular (this), TypefaceStyle.Normal);
                txtChangeEmail.SetTypeface (FontFactory.GetFontRegular (this), TypefaceStyle.Normal);
                contactSupport.SetTypeface (FontFactory.GetFontRegular (this), TypefaceStyle.Normal);
                BtnNext.SetTypeface (FontFactory.GetFontMedium (this), TypefaceStyle.Bold);
                prblmreceivingcode.SetTypeface (FontFactory.GetFontMedium (this), TypefaceStyle.Normal);

                // Storage keys come from GetFormattedAppString(app id, name), so each app id has
                // its own user name, unique id, password, token and policy entries.
                txtEmail.Text = await AndroidSecureStorage.GetInstance().GetString (AndroidSecureStorage.GetFormattedAppString (Convert.ToInt32 (AppId), "MyUserName"));
                prblmreceivingcode.Text = this.Resources.GetString (Resource.String.haveaproblemgettingcode);
                stillHavingProblem.Text = this.Resources.GetString (Resource.String.StillHavingProblem);
                microsoftTxt.Text = this.Resources.GetString(Resource.String.Social_signIn_Microsoft);
                googleTxt.Text = this.Resources.GetString(Resource.String.Social_signIn_Google);

                // The underline span runs from 0 to the full length, so the whole label looks like
                // a link; contactSupport gets the same treatment below.
                var spanString = new SpannableString(this.Resources.GetString(Resource.String.btn_change));
                spanString.SetSpan(new UnderlineSpan(), 0, spanString.Length(), 0);
                txtChangeEmail.SetText(spanString, TextView.BufferType.Spannable);

                var spanString2 = new SpannableString(this.Resources.GetString(Resource.String.ContactUs));
                spanString2.SetSpan(new UnderlineSpan(), 0, spanString2.Length(), 0);
                contactSupport.SetText(spanString2, TextView.BufferType.Spannable);

               
                // An empty background URI means a flat colour: the image and blur views are
                // hidden. Otherwise Picasso loads the image, using the default drawable as a
                // placeholder, and the blur image sits over it.
                if (String.IsNullOrEmpty (Utils.startBackgroundImageUri)) {
                    LinearMainLayout.SetBackgroundColor (Color.ParseColor (Utils.startBackgroundColor));
                    imgBgImage.Visibility = ViewStates.Gone;
                    imgBgBlur.Visibility = ViewStates.Gone;
                } else {
                    MyApp.picassoWithCache.Load (Utils.startBackgroundImageUri).Placeholder (Resource.Drawable.defaultbg).Into (imgBgImage);
                    imgBgBlur.SetImageResource (Resource.Drawable.blurpng);
                }

                // SetBackgroundTheme repeats the empty-URI test to pick text colours, so the
                // background and text colour rules must be changed together.
                SetBackgroundTheme ();
                SetNextButtonBackground ();

                // Returns to MainActivity flagged as coming from this page. PolicyId is reset to
                // "0", so a later log-on skips PostAcceptPolicy because that call requires a
                // policy id above zero. This activity is not finished here.
                txtChangeEmail.Click += (sender, e) => {
                    Intent i = new Intent (this, typeof (MainActivity));
                    i.PutExtra ("fromRegistrationCodePage", true);
                    StartActivity (i);
                    OverridePendingTransition (Resource.Animation.left_right, Resource.Animation.hold);
                    AndroidSecureStorage.GetInstance().SetString (AndroidSecureStorage.GetFormattedAppString (Convert.ToInt32 (AppId), "PolicyId"), "0");
                };

                // Builds a mailto link whose body ends with the app name from SQLClient; if no
                // application info is stored, the name is empty and the body ends after "for ".
                contactSupport.Click += (sender, e) => {

                    string APPName = string.Empty;

                    ApplicationInfo ai = SQLClient.getInstance ().GetApplicationInfo ();

                    if (ai != null) {
                        APPName = ai.AppName ;
                    }

                    // ActionSendto with mailto data targets mail apps. If none is installed,
                    // ActivityNotFoundException is swallowed and the transition animation still
                    // runs.
                    Intent intent = new Intent (Intent.ActionSendto);
                    intent.SetType ("message/rfc822");
                    intent.SetData (Android.Net.Uri.Parse ("mailto:" + "support@eventhelp.example" + "?subject=" + "Verification code request" + "&body=" + "Please provide me with my verification code for " + APPName));
                    intent.AddFlags (ActivityFlags.NewTask);
                    intent.AddFlags (ActivityFlags.FromBackground);

                    try {
                        StartActivity (intent);
                    }
                    catch (ActivityNotFoundException) {}

                    OverridePendingTransition (Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                };

                // Code path: it checks connectivity, shows the HUD, then moves all further work
                // onto the thread pool. The HUD is dismissed on every branch that ends in a
                // message or a navigation.
                BtnNext.Click += (sender, e) => {

                    try {

                        ConnectivityManager cm = (ConnectivityManager)GetSystemService (ConnectivityService);
                        NetworkInfo activeNetwork = cm.ActiveNetworkInfo;

                        if (activeNetwork != null && activeNetwork.IsConnected) {

                            CustomAndHudDialog.Shared.Show (this, Resources.GetString (Resource.String.verifyingcode ), maskType: CustomAndHudDialog.MaskType.Black);
                            
                            // Task.Run keeps the blocking .Result reads of secure storage off the
                            // UI thread.
                            _ = System.Threading.Tasks.Task.Run (() => {

                                string myUsername =  AndroidSecureStorage.GetInstance().GetString (AndroidSecureStorage.GetFormattedAppString (Convert.ToInt32 (AppId), "MyUserName")).Result;
                                string myUniqueId =  AndroidSecureStorage.GetInstance().GetString (AndroidSecureStorage.GetFormattedAppString (Convert.ToInt32 (AppId), "MyUniqueId")).Result;

                                // Sends the typed code together with the stored user name and
                                // unique id. The continuation switches back to the UI thread
                                // because it shows toasts and starts activities.
                                APIClient.getInstance ().VerifyAccountConfirmedEmail (AppId, myUsername, myUniqueId, txtCode.Text).ContinueWith (verifyacccountconfirmedemailresponse => {

                                    RunOnUiThread (() => {

                                        // A faulted task gives a generic message. Otherwise the
                                        // result needs both Success and AccountResponse Confirmed
                                        // to proceed; Success with any other response falls to the
                                        // error branches below.
                                        if (!verifyacccountconfirmedemailresponse.IsFaulted) {

                                            if (verifyacccountconfirmedemailresponse.Result.Success && verifyacccountconfirmedemailresponse.Result.AccountResponse == AccountResponseEnum.Confirmed) {

                                                // The verify response carries the password used for
                                                // the log-on. It is stored under MyPassword before
                                                // logging on, so it stays saved even if the log-on
                                                // fails.
                                                string mypwd = verifyacccountconfirmedemailresponse.Result.Password;

                                                AndroidSecureStorage.GetInstance().SetString (AndroidSecureStorage.GetFormattedAppString (Convert.ToInt32 (AppId), "MyPassword"), mypwd);

                                                // The log-on uses the same user name and unique id
                                                // read before verification, plus the password just
                                                // returned.
                                                APIClient.getInstance ().LogOnConfirmedEmail (AppId, myUsername, myUniqueId, mypwd).ContinueWith (logonconfirmedemailresponse => {

                                                    RunOnUiThread (() => {

                                                        if (!logonconfirmedemailresponse.IsFaulted) {

                                                            if (logonconfirmedemailresponse.Result.Valid) {

                                                                // =========== Update Launcher UI STARTED ============ //

                                                                if (Utils.IsLauncherApp ()) {
                                                                    // Only when running as a launcher: adds the current
                                                                    // app to the user's app list and marks its status
                                                                    // true in the launcher database, before the session
                                                                    // token is known.
                                                                    RenleDex.LauncherLib.LauncherApp.getInstance ().AddAppToMyApps (LauncherPreferences.getInstance ().CurrentApp);
                                                                    RenleDex.LauncherLib.LauncherApp.getInstance ().UpdateMyAppStatusInDB (AppId, true);
                                                                }

                                                                // =========== Update Launcher UI ENDED ============ //

                                                                Utils.AuthToken = logonconfirmedemailresponse.Result.SessionIdentifier;

                                                                // =========== Update Launcher UI STARTED ============ //
                                                                if (Utils.IsLauncherApp ())
                                                                    RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppAuthTokenInDB (AppId, Utils.AuthToken);

                                                                // The session token lives both in memory
                                                                // (Utils.AuthToken, used by the calls below) and in
                                                                // secure storage. RegisterDevice reads it back from
                                                                // storage, so this write comes before
                                                                // RegisterDevice.
                                                                AndroidSecureStorage.GetInstance().SetString (AndroidSecureStorage.GetFormattedAppString (Convert.ToInt32 (AppId), "AuthToken"), Utils.AuthToken);
                                                                // =========== Update Launcher UI ENDED ============ //

                                                                int policy = Convert.ToInt32 (AndroidSecureStorage.GetInstance().GetString (AndroidSecureStorage.GetFormattedAppString (Convert.ToInt32 (AppId), "PolicyId")).Result);

                                                                // A stored PolicyId above zero means a policy is
                                                                // pending acceptance; the post is started without
                                                                // waiting for its result. A PolicyId of "0", as set
                                                                // by the change-email handler, skips it.
                                                                if (policy > 0) {
                                                                    _ = APIClient.getInstance ().PostAcceptPolicy (Utils.AuthToken, policy);
                                                                }

                                                                // Runs synchronously on the UI thread before the
                                                                // background fetches start.
                                                                RegisterDevice ();

                                                                // Both requests are started without waiting, and
                                                                // their empty continuations ignore any result or
                                                                // fault.
                                                                _ = APIClient.getInstance ().GetAllEvents (Utils.AuthToken).ContinueWith (tsk => { });
                                                                _ = APIClient.getInstance ().CreatedParticipantInfo (Utils.AuthToken, 0).ContinueWith (tsk => { });

                                                                // The segment check decides where to go: true opens
                                                                // AddEventActivity; false opens SegmentActivity with
                                                                // goToAddEventActivity set. If the check faults, the
                                                                // HUD is dismissed and the user stays on this page
                                                                // with no message.
                                                                APIClient.getInstance ().IsSegmentCompleted (Utils.AuthToken).ContinueWith (issegmentcompletedresponse => {

                                                                    CustomAndHudDialog.Shared.Dismiss ();

                                                                    if (!issegmentcompletedresponse.IsFaulted) {

                                                                        if (issegmentcompletedresponse.Result) {
                                                                            StartActivity (typeof (AddEventActivity));
                                                                            OverridePendingTransition (Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                                                                        } else {
                                                                            Intent i = new Intent (this, typeof (SegmentActivity));
                                                                            i.PutExtra ("goToAddEventActivity", true);
                                                                            StartActivity (i);
                                                                            OverridePendingTransition (Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                                                                        }

                                                                    }
                                                                });

                                                            } else {

                                                                // Logged on but not valid: the server's ErrorMessage
                                                                // is shown and the user can try again.
                                                                CustomAndHudDialog.Shared.Dismiss ();
                                                                Toast.MakeText (this, logonconfirmedemailresponse.Result.ErrorMessage, ToastLength.Short).Show ();

                                                            }
                                                        } else {

                                                            CustomAndHudDialog.Shared.Dismiss ();
                                                            // A faulted log-on task shows the same generic text
                                                            // as a faulted verify.
                                                            Toast.MakeText (this, "Unknown error...", ToastLength.Short).Show ();

                                                        }
                                                    });
                                                });

                                            } else {

                                                // Verification failed. NotConfirmed and
                                                // BlockedAccount use localized messages; any other
                                                // response shows the raw ErrorCode string.
                                                CustomAndHudDialog.Shared.Dismiss ();
                                                if (verifyacccountconfirmedemailresponse.Result.AccountResponse == AccountResponseEnum.NotConfirmed) {
                                                    Toast.MakeText (this, Resources.GetString (Resource.String.yourAccountIsNotConfirmedYetErrorMessage), ToastLength.Short).Show ();
                                                } else if (verifyacccountconfirmedemailresponse.Result.AccountResponse == AccountResponseEnum.BlockedAccount) {
                                                    Toast.MakeText (this, Resources.GetString (Resource.String.yourAccountIsBlockedErrorMessage), ToastLength.Short).Show ();
                                                } else {
                                                    Toast.MakeText (this, verifyacccountconfirmedemailresponse.Result.ErrorCode, ToastLength.Short).Show ();
                                                }

                                            }
                                        } else {

                                            CustomAndHudDialog.Shared.Dismiss ();
                                            Toast.MakeText (this, "Unknown error...", ToastLength.Short).Show ();

                                        }
                                    });
                                });
                            });
                        } else {
                            // No active, connected network: nothing is sent and no HUD is shown.
                            Toast.MakeText (this, Resources.GetString (Resource.String.noInternetConnection ), ToastLength.Short).Show ();
                        }

                    } catch (Exception ex) {

                        // Covers only the synchronous part of the handler. Exceptions inside the
                        // Task.Run work and its continuations are not caught here.
                        CustomAndHudDialog.Shared.Dismiss ();
                        Toast.MakeText (this, ex.Message, ToastLength.Short).Show ();
                    }
                };

               
                // Microsoft sign-in: a token from MicrosoftIdentityHelper is passed to
                // VerifyEmailAndLogin with service name "microsoft". Exceptions thrown by that
                // method come back through the await to the catch below.
                microsoftbtn.Click += async (sender, e) => {

                    try {

                        ConnectivityManager cm = (ConnectivityManager)GetSystemService(ConnectivityService);
                        NetworkInfo activeNetwork = cm.ActiveNetworkInfo;

                        if (activeNetwork != null && activeNetwork.IsConnected) {

                           
                            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.verifyingcode), maskType: CustomAndHudDialog.MaskType.Black);

                            // The interactive part of this call returns through OnActivityResult,
                            // which passes the result on to MSAL's continuation helper.
                            var authenticationResult = await MicrosoftIdentityHelper.Instance.AcquireToken(this);
                            // A null result, such as a cancelled sign-in, just dismisses the HUD
                            // with no message.
                            if (authenticationResult != null)
                            {
                                await VerifyEmailAndLogin("microsoft", authenticationResult.AccessToken);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.noInternetConnection), ToastLength.Short).Show();
                        }
                    } catch (Exception ex) {

                        CustomAndHudDialog.Shared.Dismiss();
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };

                googlebtn.Click += async (sender, e) =>
                {
                    try
                    {

                        ConnectivityManager cm = (ConnectivityManager)GetSystemService(ConnectivityService);
                        NetworkInfo activeNetwork = cm.ActiveNetworkInfo;

                        if (activeNetwork != null && activeNetwork.IsConnected)
                        {

                            // The base address comes from the EVENTAPP_SERVER environment variable
                            // when it is set, otherwise from a fixed default. For example, a
                            // variable value of "X" gives "X/mobileauth/Google".
                            var authUrl = new System.Uri((System.Environment.GetEnvironmentVariable("EVENTAPP_SERVER") is string server ? server + "/mobileauth/" : "https://auth-services.example/mobileauth/") + "Google");
                            var callbackUrl = new System.Uri("eventapp://");

                            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.verifyingcode), maskType: CustomAndHudDialog.MaskType.Black);
                            WebAuthenticatorResult result = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);
                            // Both a null result and a result with no access token end silently,
                            // with only the HUD dismissed.
                            if (result != null && result.AccessToken != null)
                            {
                                await VerifyEmailAndLogin("google", result.AccessToken);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        }
                        else
                        {
                           
                            Toast.MakeText(this, Resources.GetString(Resource.String.noInternetConnection), ToastLength.Short).Show();
                        }

                    }
                    catch (Exception ex)
                    {

                        CustomAndHudDialog.Shared.Dismiss();
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };

                // On tablets, both social buttons share one LayoutParams instance: wrap-content
                // width, a height of 40 pixels, 120-pixel side margins and 20-pixel top and bottom
                // margins.
                var isTablet = Util.IsTablet(this);
                if (isTablet)
                {

                    LinearLayout.LayoutParams marginParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    marginParams.SetMargins(0, 20, 0, 0);
                    var linearlayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, 40);

                    linearlayoutParams.SetMargins(120, 20, 120, 20);
                    microsoftbtn.LayoutParameters = linearlayoutParams;
                    googlebtn.LayoutParameters = linearlayoutParams;
                }
            } catch (Exception ex) {
                // Any failure during setup, including the secure-storage reads, is shown as a
                // toast, and the screen stays as far as it got.
                Toast.MakeText (this, ex.Message, ToastLength.Short).Show ();
            }
        }


        /// <summary>
        /// Social-login counterpart of the code path. It verifies with the external provider's
        /// token and type (default "Bearer") instead of a typed code, then follows the same log-on,
        /// storage, launcher, policy, registration and navigation steps. Callers show the HUD first
        /// and rely on this method to dismiss it.
        /// </summary>
        private async Task VerifyEmailAndLogin(string authenticationservice, string authtoken, string authtokentype = "Bearer")
        {

                // Unlike the code path, these reads await instead of blocking, because this method
                // runs from the UI thread's async handlers.
                string myUsername = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "MyUserName"));
                string myUniqueId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "MyUniqueId"));


                // An exception from this call is not caught here; it reaches the caller's catch,
                // which dismisses the HUD and shows the exception message.
                var verifyResponse = await APIClient.getInstance().VerifyAccountConfirmedEmailByAuthService(AppId, myUsername, myUniqueId, authenticationservice, authtoken, authtokentype);
                if (verifyResponse.Success && verifyResponse.AccountResponse == AccountResponseEnum.Confirmed)
                {
                   
                        // As in the code path, the returned password is saved under MyPassword
                        // before logging on.
                        string mypwd = verifyResponse.Password;

                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "MyPassword"), mypwd);

                        // The log-on result is checked in a continuation that switches to the UI
                        // thread, as the code path does.
                        await APIClient.getInstance().LogOnConfirmedEmail(AppId, myUsername, myUniqueId, mypwd).ContinueWith(logonconfirmedemailresponse => {

                            RunOnUiThread(() => {

                                if (!logonconfirmedemailresponse.IsFaulted) {

                                    if (logonconfirmedemailresponse.Result.Valid) {

                                      // =========== Update Launcher UI STARTED ============ //

                                        if (Utils.IsLauncherApp())
                                        {
                                            // The same launcher bookkeeping as the code path: add
                                            // the app to the user's list and mark it active, only
                                            // when running as a launcher.
                                            RenleDex.LauncherLib.LauncherApp.getInstance().AddAppToMyApps(LauncherPreferences.getInstance().CurrentApp);
                                            RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppStatusInDB(AppId, true);
                                        }

                                        // =========== Update Launcher UI ENDED ============ //

                                        Utils.AuthToken = logonconfirmedemailresponse.Result.SessionIdentifier;

                                        // =========== Update Launcher UI STARTED ============ //
                                        if (Utils.IsLauncherApp())
                                            RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(AppId, Utils.AuthToken);

                                        // Stored before RegisterDevice, which reads the token from
                                        // secure storage, not from Utils.AuthToken.
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "AuthToken"), Utils.AuthToken);
                                        // =========== Update Launcher UI ENDED ============ //

                                        int policy = Convert.ToInt32(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(AppId), "PolicyId")).Result);

                                        // Same rule as the code path: only a stored policy id
                                        // above zero triggers an acceptance post.
                                        if (policy > 0) {
                                            _ = APIClient.getInstance().PostAcceptPolicy(Utils.AuthToken, policy);
                                        }

                                        RegisterDevice();

                                        _ = APIClient.getInstance().GetAllEvents(Utils.AuthToken).ContinueWith(tsk => { });
                                        _ = APIClient.getInstance().CreatedParticipantInfo(Utils.AuthToken, 0).ContinueWith(tsk => { });

                                        // Same navigation rule as the code path: completed
                                        // segments lead to AddEventActivity, otherwise
                                        // SegmentActivity with goToAddEventActivity; a faulted
                                        // check leaves the user here.
                                        APIClient.getInstance().IsSegmentCompleted(Utils.AuthToken).ContinueWith(issegmentcompletedresponse => {

                                            CustomAndHudDialog.Shared.Dismiss();

                                            if (!issegmentcompletedresponse.IsFaulted) {

                                                if (issegmentcompletedresponse.Result) {
                                                    StartActivity(typeof(AddEventActivity));
                                                    OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                                                } else {
                                                    Intent i = new Intent(this, typeof(SegmentActivity));
                                                    i.PutExtra("goToAddEventActivity", true);
                                                    StartActivity(i);
                                                    OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                                                }

                                            }
                                        });

                                    }
                                    else {

                                        CustomAndHudDialog.Shared.Dismiss();
                                        Toast.MakeText(this, logonconfirmedemailresponse.Result.ErrorMessage, ToastLength.Short).Show();

                                    }
                                } else {

                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, "Unknown error...", ToastLength.Short).Show();

                                }
                            });
                        });
                } else {

                    // NotConfirmed shows its message as a long toast here, while the code path
                    // uses a short one; the other failures match the code path.
                    CustomAndHudDialog.Shared.Dismiss();
                    if (verifyResponse.AccountResponse == AccountResponseEnum.NotConfirmed)
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.yourAccountIsNotConfirmedYetErrorMessage), ToastLength.Long).Show();
                    } else if (verifyResponse.AccountResponse == AccountResponseEnum.BlockedAccount)
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.yourAccountIsBlockedErrorMessage), ToastLength.Short).Show();
                    }
                    else
                    {
                        Toast.MakeText(this, verifyResponse.ErrorCode, ToastLength.Short).Show();
                    }

                }
            
            
        }

        /// <summary>
        /// Forwards every activity result to MSAL so an interactive AcquireToken started from this
        /// activity can complete.
        /// </summary>
        protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            base.OnActivityResult (requestCode, resultCode, data);
            AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs (requestCode, resultCode, data);
        }

        /// <summary>
        /// Applies only on Android versions below SDK 24, on tablets, and when the font scale is
        /// above 1.5. For example, with density 2.0 and a scale of 1.8, the scale becomes 1.5 and
        /// ScaledDensity becomes 1.5 × 2.0 = 3.0.
        /// </summary>
        void SetTabletFontScaling () {

            var config = Resources.Configuration;
            float fs = Resources.Configuration.FontScale;

            if ((int)Android.OS.Build.VERSION.SdkInt < 24 && Util.IsTablet (this) && fs > 1.5) {
                config.FontScale = 1.5f;
                DisplayMetrics dm = Resources.DisplayMetrics;
                IWindowManager windowManager = GetSystemService (Context.WindowService).JavaCast<IWindowManager> ();
                windowManager.DefaultDisplay.GetMetrics (dm);
                dm.ScaledDensity = config.FontScale * dm.Density;
                // The metrics are refreshed from the default display first, so ScaledDensity is
                // computed from the current density.
                BaseContext.Resources.UpdateConfiguration (config, dm);
            }
        }

        // ============================ CORE APP PROCEDURES STARTED ======================== //

        void SetBackgroundTheme () {

            // Chooses text colours with the same empty-URI test used in OnCreate. A flat
            // background uses the configured start foreground colour for labels and the code
            // field. An image background forces white. The Next button and arrow use the top-nav
            // foreground colour in both cases, and the social labels are always white.
            try {

                if (String.IsNullOrEmpty (Utils.startBackgroundImageUri)) {
                    // Color.ParseColor throws on a malformed colour string; the catch below turns
                    // that into a toast and leaves the remaining colours unset.
                    txtHeader.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    txtSubHeader.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    txtEmailText.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    prblmreceivingcode.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    stillHavingProblem.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    txtEmail.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    txtChangeEmail.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    contactSupport.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    txtCode.SetTextColor (Color.ParseColor (Utils.startForegroundColor));
                    txtCode.SetHintTextColor (Color.ParseColor (Utils.startForegroundColor));
                    BtnNext.SetTextColor (Color.ParseColor (Utils.topNavForegroundColor));
                    txtArrow.SetTextColor (Color.ParseColor (Utils.topNavForegroundColor));
                } else {
                    txtHeader.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    txtSubHeader.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    txtEmailText.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    stillHavingProblem.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    prblmreceivingcode.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    txtEmail.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    txtChangeEmail.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    contactSupport.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    txtCode.SetTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    txtCode.SetHintTextColor (Util.GetColorEx (this, Resource.Color.renledex_white));
                    BtnNext.SetTextColor (Color.ParseColor (Utils.topNavForegroundColor));
                    txtArrow.SetTextColor (Color.ParseColor (Utils.topNavForegroundColor));
                }

                microsoftTxt.SetTextColor(Util.GetColorEx(this, Resource.Color.renledex_white));
                googleTxt.SetTextColor(Util.GetColorEx(this, Resource.Color.renledex_white));


            } catch (Exception ex) {

                Toast.MakeText (this, ex.Message, ToastLength.Short).Show ();
            }
        }

        void SetNextButtonBackground () {

            try {

                // The normal entry is the configured top-nav background. The pressed entry inserts
                // "80" after the first character, so a value like "#336699" becomes "#80336699",
                // the same colour at alpha 0x80, roughly half opacity. This assumes a "#RRGGBB"
                // string.
                StateListDrawable states = new StateListDrawable ();
                states.AddState (new int[] { }, new ColorDrawable (Color.ParseColor (Utils.topNavBackgroundColor)));
                states.AddState (new int[] { Android.Resource.Attribute.StatePressed }, new ColorDrawable (Color.ParseColor (Utils.topNavBackgroundColor.Insert (1, "80"))));
                BtnNext.Background = states;


            } catch (Exception ex) {

                Toast.MakeText (this, ex.Message, ToastLength.Short).Show ();
            }
        }

        /// <summary>
        /// Checks the device and manifest for push support, then sends the stored session token and
        /// FCM token to the server without waiting for the reply. It ends by calling
        /// GcmClient.GetRegistrationId. Both storage reads block with .Result.
        /// </summary>
        public void RegisterDevice () {

            GcmClient.CheckDevice (this);
            GcmClient.CheckManifest (this);

            string authtoken = AndroidSecureStorage.GetInstance().GetString (AndroidSecureStorage.GetFormattedAppString (Convert.ToInt32 (AppId), "AuthToken")).Result;

            string regids = AndroidSecureStorage.GetInstance().GetFCMToken().Result;

            APIClient.getInstance ().RegisterAndroidFCM (authtoken, regids);

            GcmClient.GetRegistrationId (this);
        }

        /// <summary>
        /// Swaps in a context with a capped font scale before any resources are resolved. This
        /// applies on every Android version, unlike SetTabletFontScaling.
        /// </summary>
        protected override void AttachBaseContext (Context @base) {
            base.AttachBaseContext (useCustomConfig (@base));
        }

        /// <summary>
        /// Tablets are capped at Util.TabFontScaleFactor and phones at
        /// Util.MobileThresholdScaleFactor. For example, if the cap were 1.3 and the user's scale
        /// 1.5, the override would set 1.3. Only FontScale is set in the override, so other
        /// configuration values are kept.
        /// </summary>
        Context useCustomConfig (Context context) {

            DisplayMetrics dm = context.Resources.DisplayMetrics;

            bool isTablet = Util.IsTablet (context, dm);

            if (isTablet) {

                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor) {
                    Android.Content.Res.Configuration overrideConfiguration = new Android.Content.Res.Configuration ();
                    overrideConfiguration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext (overrideConfiguration);
                }
            } else if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor) {
                Android.Content.Res.Configuration overrideConfiguration = new Android.Content.Res.Configuration ();
                overrideConfiguration.FontScale = Util.MobileThresholdScaleFactor;
                return context.CreateConfigurationContext (overrideConfiguration);
            }
            // Below the cap, the returned context is still a new configuration context built from
            // the unchanged configuration.
            return context.CreateConfigurationContext (context.Resources.Configuration);
        }
    }
}
