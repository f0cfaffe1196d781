/*
 * Shows a login screen themed from values held in Utils, checks the entered credentials and, on a
 * successful login, stores the auth token and sends the user on to the next screen. OnCreate
 * awaits the current app id, wires up the views, applies colours and fonts, and attaches the click
 * and text handlers. The login click runs the API call on a background task and then returns to
 * the UI thread to store the token, call RegisterDevice and start follow-up API calls.
 * IsSegmentCompleted then decides which activity opens next. AttachBaseContext and
 * SetTabletFontScaling both cap the system font scale so that large accessibility settings do not
 * break the layout.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using RenleDex.LauncherLib;
using Square.Picasso;
using System.Threading.Tasks;

namespace EventApp
{
    /// <summary>
    /// Portrait is fixed here, so the layout and font-scale handling only ever deal with one
    /// orientation.
    /// </summary>
    [Activity (Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginActivity : Activity
    {
        Button BtnLogin, txtArrow;
        LinearLayout LinearMainLayout, scrollLayout;
        EditText txtUsername, txtPassword;
        ImageView imgBgImage, imgBgBlur;
        TextView txtheader, txtBackArrow, txtSubHeader;
        /// <summary>
        /// Holds the current app id as a string; it is passed to Login and to the launcher
        /// bookkeeping calls. The storage keys use the int `appId` local that the login lambdas
        /// capture in OnCreate.
        /// </summary>
        String AppId;

        /// <summary>
        /// The method is async void, so the await on the app id returns control to Android before
        /// any view is looked up. Handlers are therefore attached only after that lookup completes.
        /// </summary>
        protected override async void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            // RequestWindowFeature has to run before SetContentView, because Android rejects
            // feature requests once content has been added.
            Window.SetFlags (WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            // hide titlebar of application
            RequestWindowFeature (WindowFeatures.NoTitle);
            // The font scale is clamped before the layout is inflated, so the inflated text is
            // measured with the capped scale.
            SetTabletFontScaling();
            SetContentView (Resource.Layout.Dynamic_login);

            Util.StatusBarColor(this);
            // The int is kept in the local `appId` as well as in the AppId string field. The login
            // continuation uses the int to build its secure-storage keys.
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            this.AppId = Convert.ToString(appId);
            // This outer try covers view lookup and handler wiring; any failure here is shown as a
            // toast and the rest of the setup is skipped.
            try
            {
                LinearMainLayout = (LinearLayout)FindViewById(Resource.Id.LinearMainLayout);
                scrollLayout = (LinearLayout)FindViewById(Resource.Id.scrollLayout);
                txtheader = (TextView)FindViewById(Resource.Id.txtheader);
                txtBackArrow = (TextView)FindViewById(Resource.Id.txtBackArrow);
                txtSubHeader = (TextView)FindViewById(Resource.Id.txtSubHeader);
                txtUsername = (EditText)FindViewById(Resource.Id.txtUsername);
                txtPassword = (EditText)FindViewById(Resource.Id.txtPassword);
                txtArrow = (Button)FindViewById(Resource.Id.txtArrow);

                txtArrow.Text = "\xf105";
                txtBackArrow.Text = "\xf104";

                imgBgImage = (ImageView)FindViewById(Resource.Id.imgBgImage);
                imgBgBlur = (ImageView)FindViewById(Resource.Id.imgBgBlur);
                BtnLogin = (Button)FindViewById(Resource.Id.BtnLogin);

                //fonts
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtheader.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtSubHeader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtPassword.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtUsername.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                BtnLogin.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);

                try
                {
                    // With no background image URI, the screen uses a flat configured colour and
                    // both image layers are hidden. Otherwise Picasso loads the remote image, and
                    // a fixed blur drawable is laid over it.
                    if(string.IsNullOrEmpty(Utils.startBackgroundImageUri))
                    {
                        LinearMainLayout.SetBackgroundColor(Color.ParseColor(Utils.startBackgroundColor));
                        imgBgImage.Visibility = ViewStates.Gone;
                        imgBgBlur.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        // The eventBackImg placeholder is shown until the remote image arrives, or
                        // in its place if the load does not complete.
                        MyApp.picassoWithCache.Load(Utils.startBackgroundImageUri).Placeholder(Resource.Drawable.eventBackImg).Into(imgBgImage);
                        imgBgBlur.SetImageResource(Resource.Drawable.blur_back);
                    }

                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }

                //Button
                StateListDrawable states = new StateListDrawable();
                try
                {
                    // Insert(1, "80") turns a "#RRGGBB" string into "#80RRGGBB", which is the same
                    // colour at alpha 0x80 (about half opacity); for example, "#1A2B3C" becomes
                    // "#801A2B3C". If the configured string is in any other form, ParseColor
                    // throws and the catch shows a toast, leaving the button's default background.
                    states.AddState(new int[] { }, new ColorDrawable(Color.ParseColor(Utils.topNavBackgroundColor)));
                    states.AddState(new int[] { Android.Resource.Attribute.StatePressed}, new ColorDrawable(Color.ParseColor(Utils.topNavBackgroundColor.Insert(1, "80"))));
                    BtnLogin.Background = states;
                }
                catch (Exception ex) { 
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }
                //end
                try
                {
                    // This repeats the background-image test so the text colours match the
                    // background chosen above. On a flat colour the configured foreground is used;
                    // over an image everything is white.
                    if (string.IsNullOrEmpty(Utils.startBackgroundImageUri))
                    {
                        // Adding "CC" as the alpha byte gives about 80% opacity (204/255), so the
                        // hints read as a faded version of the foreground; for example, "#FFFFFF"
                        // becomes "#CCFFFFFF".
                        string tintColor = Utils.startForegroundColor.Insert(1, "CC");

                        txtBackArrow.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        txtSubHeader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        txtheader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        txtUsername.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        txtPassword.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        BtnLogin.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        txtUsername.SetHintTextColor(Color.ParseColor(tintColor));
                        txtPassword.SetHintTextColor(Color.ParseColor(tintColor));
                    }
                    else
                    {
                        txtBackArrow.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        txtheader.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        txtSubHeader.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        txtUsername.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        txtPassword.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        BtnLogin.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        txtUsername.SetHintTextColor(Util.GetColorEx(this, Resource.Color.white));
                        txtPassword.SetHintTextColor(Util.GetColorEx(this, Resource.Color.white));
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }

                // The back arrow goes through OnBackPressed, so it closes the screen with the same
                // reverse animation as the hardware back button.
                txtBackArrow.Click += delegate {
                    OnBackPressed();
                };

                // Tapping the empty area of the scroll layout closes the soft keyboard, using the
                // window's root token.
                scrollLayout.Click += delegate {
                    InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    inputManager.HideSoftInputFromWindow(this.Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
                };

                // The username text is bold while it is non-empty and regular when it is cleared;
                // the password field below follows the same rule.
                txtUsername.AfterTextChanged +=
                   delegate (object a, Android.Text.AfterTextChangedEventArgs b) {
                       try
                       {
                           if (!string.IsNullOrEmpty(txtUsername.Text))
                           {
                               txtUsername.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
                           }
                           else
                           {
                               txtUsername.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                           }
                       }
                       catch (Exception err)
                       {
                           Toast.MakeText(this, err.Message, ToastLength.Short).Show();
                       }
                   };

                txtPassword.AfterTextChanged +=
                   delegate (object a, Android.Text.AfterTextChangedEventArgs b) {
                       try
                       {
                           if (string.IsNullOrEmpty(txtPassword.Text))
                           {
                               txtPassword.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                           }
                           else
                           {
                               txtPassword.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
                           }
                       }
                       catch (Exception err)
                       {
                           Toast.MakeText(this, err.Message, ToastLength.Short).Show();
                       }
                   };

                // Checks run in this order: empty username, empty password, network connectivity,
                // then the format check in Validation. Only when all of them pass is the HUD shown
                // and the API called.
                BtnLogin.Click += delegate {
                    try
                    {
                        //validations
                        if (string.IsNullOrEmpty(txtUsername.Text))
                        {
                            Toast.MakeText(this, "Please enter username", ToastLength.Short).Show();
                        }
                        else if (string.IsNullOrEmpty(txtPassword.Text))
                        {
                            Toast.MakeText(this, "Please enter password", ToastLength.Short).Show();
                        }
                        else
                        {
                            // The keyboard is closed before the connectivity check, so it is
                            // already hidden when the connection toast or the loading HUD appears.
                            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                            inputManager.HideSoftInputFromWindow(this.Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);

                            // ActiveNetworkInfo is null when no network is active, so the null
                            // check must come before IsConnected.
                            NetworkInfo activeConnection = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                            if ((activeConnection != null) && activeConnection.IsConnected)
                            {
                                if (Validation())
                                {
                                    ///////validation passed//////////
                                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading));

                                    // Login runs on a thread-pool task so that the network call
                                    // does not block the UI thread. Its continuation runs off the
                                    // UI thread, so all view and toast work is posted back through
                                    // RunOnUiThread.
                                    Task.Run(async () =>
                                    {
                                        await APIClient.getInstance().Login(this.AppId, txtUsername.Text, txtPassword.Text).ContinueWith(t1 =>
                                        {
                                            this.RunOnUiThread(() =>
                                            {
                                                // Login reports its outcome as a string, and only
                                                // the exact value "success" counts as a successful
                                                // login. Any other value clears both fields and
                                                // shows the failure toast.
                                                if (t1.Result == "success")
                                                {
                                                    // The token is stored under a key that includes the
                                                    // app id, so each app id keeps its own AuthToken
                                                    // entry. RegisterDevice, called next, reads that
                                                    // same key.
                                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"), Utils.AuthToken);
                                                    // RegisterDevice is async void and is not awaited,
                                                    // so registration runs alongside the calls below.
                                                    this.RegisterDevice();

                                                    // A stored PolicyId is sent as accepted right after
                                                    // login; when none is stored, this step is skipped.
                                                    var policyId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId")).Result;
                                                    if (policyId != null && !string.IsNullOrEmpty(policyId))
                                                    {
                                                        int PoliceId = Convert.ToInt32(policyId);
                                                        APIClient.getInstance().PostAcceptPolicy(Utils.AuthToken, PoliceId);
                                                    }
                                                    //Get All Events
                                                    APIClient.getInstance().GetAllEvents(Utils.AuthToken).ContinueWith(t2 => { });

                                                    // Participant info is skipped only when the mode is
                                                    // "AutoCreateUsernameAndPassword" and
                                                    // AskForParticipantDetailsUponRegistration is false.
                                                    // In every other combination it is fetched.
                                                    if (Utils.authenticationMode != "AutoCreateUsernameAndPassword" || Utils.AskForParticipantDetailsUponRegistration)
                                                    {
                                                        APIClient.getInstance().GetParticipantInfo(Utils.AuthToken, 0).ContinueWith(t2 => { });
                                                    }
                                                    // Navigation waits for the segment check; if that
                                                    // call faults, no activity is started and the user
                                                    // stays on this screen.
                                                    APIClient.getInstance().IsSegmentCompleted(Utils.AuthToken).ContinueWith(t =>
                                                    {
                                                        if (!t.IsFaulted)
                                                        {
                                                            // In the launcher build, the current app is added to
                                                            // the user's apps and marked as logged in with its
                                                            // token before navigation.
                                                            if (Utils.IsLauncherApp())
                                                            {
                                                                LauncherApp.getInstance().AddAppToMyApps(LauncherPreferences.getInstance().CurrentApp);
                                                                LauncherApp.getInstance().UpdateMyAppStatusInDB(this.AppId, true);
                                                                LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(this.AppId, Utils.AuthToken);
                                                            }
                                                            // If segments are already complete, the user goes
                                                            // straight to AddEventActivity. Otherwise
                                                            // SegmentActivity opens, and the
                                                            // goToAddEventActivity extra is set for it to read.
                                                            if (t.Result)
                                                            {
                                                                StartActivity(typeof(AddEventActivity));
                                                                this.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.left_out);
                                                            }
                                                            else
                                                            {
                                                                Intent segmentActivity = new Intent(this, typeof(SegmentActivity));
                                                                segmentActivity.PutExtra("goToAddEventActivity", true);
                                                                StartActivity(segmentActivity);
                                                                this.OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.left_out);
                                                            }
                                                        }
                                                    });
                                                }
                                                else
                                                {
                                                    // On a failed login both fields are emptied, which
                                                    // also sets their typefaces back to normal through
                                                    // the AfterTextChanged handlers.
                                                    Toast.MakeText(this, Resources.GetString(Resource.String.login_failed), ToastLength.Short).Show();
                                                    txtUsername.Text = string.Empty;
                                                    txtPassword.Text = string.Empty;
                                                }
                                                // The HUD is dismissed after either branch; the
                                                // follow-up API calls above keep running in the
                                                // background.
                                                CustomAndHudDialog.Shared.Dismiss();
                                            });
                                        });
                                    });
                                }
                                else
                                {
                                    ////////validation failed///////
                                    Toast.MakeText(this, "Something wrong with credential..", ToastLength.Short).Show();
                                }
                            }
                            else
                            {
                                Toast.MakeText(this, Resources.GetString(Resource.String.InternetConnection), ToastLength.Short).Show();
                            }
                        }
                    }
                    catch (Exception ex) {
                        System.Console.WriteLine(ex.Message);
                    }
                };
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// The font scale is clamped only on API levels below N, and only on tablets whose scale is
        /// above 1.5. On newer versions this method changes nothing, and useCustomConfig sets the
        /// scale cap.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Configuration configuration = Resources.Configuration;

            float currentFontScale = Resources.Configuration.FontScale;

            if (Build.VERSION.SdkInt < BuildVersionCodes.N)
            {
                if (Util.IsTablet(this) && currentFontScale > 1.5)
                {
                    // Specify a standard font scale that you wish your app to use
                    configuration.FontScale = 1.5f;

                    // Obtain a reference to the DisplayMetrics object for the current resources
                    DisplayMetrics metrics = Resources.DisplayMetrics;

                    // Retrieve the reference to the Window Manager's default display
                    GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                    // ScaledDensity is recomputed from the clamped scale; for example, a density
                    // of 2.0 with the scale capped at 1.5 gives 3.0.
                    metrics.ScaledDensity = configuration.FontScale * metrics.Density;

                    // Update the configuration of your app resources with the specified
                    // font scale value
                    BaseContext.Resources.UpdateConfiguration(configuration, metrics);
                }
            }
        }

        /// <summary>
        /// The method returns at the first failure. When the username fails, the password field's
        /// error is left as it was. Each field that passes has its error cleared, so fixed input
        /// removes the old message.
        /// </summary>
        public bool Validation()
        {
            // Usernames must pass Utils.IsEmail, so any input that check rejects is refused even
            // though the field is labelled username.
            if (!Utils.IsEmail(this.txtUsername.Text))
            {
                this.txtUsername.Error = Resources.GetString(Resource.String.invalid_username);
                return false;
            }
            else
            {
                this.txtUsername.Error = null;
            }
            if (!Utils.IsPassword(this.txtPassword.Text))
            {
                this.txtPassword.Error = Resources.GetString(Resource.String.invalid_password);
                return false;
            }
            else
            {
                this.txtPassword.Error = null;
            }
            return true;
        }

        /// <summary>
        /// Finish is called before the transition override so that the right-slide animation
        /// applies to this activity closing.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
            this.OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.right_out);
        }

        /// <summary>
        /// The device's push token is registered with the backend using the stored auth token. It
        /// reads the app id and token back from secure storage rather than taking them as
        /// parameters.
        /// </summary>
        public async void RegisterDevice()
        {
            GcmClient.CheckDevice(this);
            GcmClient.CheckManifest(this);
            // These values are read again from storage, so the registration uses whatever token
            // the login continuation has just written under the app-scoped key.
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            string authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
            string currentToken = await AndroidSecureStorage.GetInstance().GetFCMToken();
            APIClient.getInstance().RegisterAndroidFCM(authToken, currentToken);
            GcmClient.GetRegistrationId(this);
        }

        /// <summary>
        /// AttachBaseContext runs before OnCreate, so the font-scale cap from useCustomConfig
        /// applies to every resource this activity loads.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Returns a context whose font scale is capped at the tablet or phone threshold from Util.
        /// When the current scale is already at or below the cap, it returns a context built from
        /// the unchanged configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics mMetrics = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, mMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    // The new Configuration sets only FontScale; CreateConfigurationContext
                    // applies it on top of the base context's existing configuration.
                    Configuration config = new Configuration();
                    config.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Configuration config = new Configuration();
                    config.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }

            // Even when no cap is needed, a configuration context is still returned, so
            // AttachBaseContext always gets a derived context.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
