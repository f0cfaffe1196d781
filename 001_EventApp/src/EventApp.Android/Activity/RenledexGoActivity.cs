/*
 * Lets the user type an app code, resolves it through LauncherAPIClient to an encrypted id and
 * then to app details, records the app in the user's list and launches it through
 * AppSplachActivity. A tap on the search icon shows a loading HUD, runs the network calls on a
 * background task, and posts every dialog or launch back to the UI thread, dismissing the HUD
 * last. Each failure case (no connection, empty input, unmatched code, missing app info) ends in a
 * non-cancelable error dialog. The activity also caps the system font scale: AttachBaseContext
 * applies a tablet or phone limit to the base context, and SetTabletFontScaling adds a 1.5 cap for
 * tablets on Android versions below 7.0.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.App;
using Android.Net;
using System.Threading.Tasks;
using EventApp.Models;
using RenleDex.LauncherLib;
using EventApp.CustomAndHud;
namespace EventApp
{
   /// <summary>
   /// RenledexGo app activity
   /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.NoOverlay", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    class RenledexGoActivity : Activity
    {
        private TextView mTxtSearch;
        private EditText mTxtAppCode;
        private TextView mtxtWelcometext;
        /// <summary>
        /// Filled by the search handler just before LaunchTheApp runs, which reads its AppId; it
        /// stays null until a code has resolved successfully.
        /// </summary>
        private ApplicationInfo mLaunchAppInfo;

        /// <summary>
        /// Hides the keyboard, shows the HUD, stores the chosen app as
        /// LauncherPreferences.CurrentApp, then starts the splash screen with the encrypted id in
        /// the "encryptid" extra and finishes this activity.
        /// </summary>
        private void LaunchTheApp(string EncryptedAppId,string Name , string IconUrl) {
           
            InputMethodManager mgr = (InputMethodManager)GetSystemService(InputMethodService);
            mgr.HideSoftInputFromWindow(this.Window.DecorView.RootView.WindowToken, 0);
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_hud_msg), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
            // CurrentApp takes the plain AppId from mLaunchAppInfo, while the splash intent gets
            // the encrypted code, so both values must come from the same lookup.
            LauncherPreferences.getInstance().CurrentApp = new RenleDex.LauncherLib.Models.MySubscribedApp(mLaunchAppInfo.AppId.ToString(), Name, IconUrl);
            var activityAppSplach = new Intent(this, typeof(AppSplachActivity));
            activityAppSplach.SetFlags(ActivityFlags.ClearTask);
            activityAppSplach.PutExtra("encryptid", EncryptedAppId);
            StartActivity(activityAppSplach);
            Finish();

        }

        /// <summary>
        /// Shows an error dialog that cannot be cancelled with back or an outside tap, so the OK
        /// button is the only way to close it.
        /// </summary>
        private void ShowOkDialog(string message)
        {

            AlertDialog adDialog = null;
            adDialog = new AlertDialog.Builder(this).Create();
            adDialog.SetTitle(Resources.GetString(Resource.String.error_title));
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            // OK briefly shows the HUD, then on the UI thread hides and cancels the dialog and
            // dismisses the HUD again.
            adDialog.SetButton((Resources.GetString(Resource.String.ok)), (s, args) => {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_hud_msg), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
                this.RunOnUiThread(() =>{
                adDialog.Hide();
                adDialog.Cancel();
                CustomAndHudDialog.Shared.Dismiss();

                });
               
            });
           
            adDialog.Show();
        }


        protected override void OnCreate(Bundle savedInstanceState)
        {

            //for xamarin themes not support
            //no title
            base.OnCreate(savedInstanceState);
            // Requesting the no-title feature has to happen before SetContentView, because Android
            // rejects window features once content has been added.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetTabletFontScaling();

            // Create your application here
            SetContentView(Resource.Layout.RenledexGo);
            mTxtSearch = FindViewById<TextView>(Resource.Id.btnSearch);
            mTxtAppCode = FindViewById<EditText>(Resource.Id.txtUserInput);
            mtxtWelcometext = FindViewById<TextView>(Resource.Id.txtWelcometext);


            mTxtSearch.Text = "\uf002";//fa-search
            mTxtSearch.SetTextColor(Util.GetColorEx(this, Resource.Color.primary_color));

            mTxtSearch.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            mtxtWelcometext.SetTypeface(FontFactory.GetFontLight(this), TypefaceStyle.Normal);

            // The HUD is shown on the UI thread before the task starts; the blocking .Result calls
            // inside run on a pool thread, so the UI stays responsive.
            mTxtSearch.Click += async (object sender, EventArgs e) =>
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_hud_msg), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
                await Task.Run(async () => {
                    var activeNetwork = (ConnectivityManager)GetSystemService(ConnectivityService);
                    var activeNetworkInfo = activeNetwork.ActiveNetworkInfo;
                    // Without an active, connected network, no API call is made and the
                    // connectivity error dialog is shown.
                    if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                    {
                       
                            if (!string.IsNullOrEmpty(mTxtAppCode.Text.ToString()))
                            {
                                ApplicationInfo appInfo;
                                // The typed code is first exchanged for an encrypted app id; an
                                // empty result means no app matches the code.
                                var encryptedCode = RenleDex.LauncherLib.API.LauncherAPIClient.GetContainerAppByCode(mTxtAppCode.Text.ToString()).Result;
                                if (!string.IsNullOrEmpty(encryptedCode))
                                {
                                    appInfo = RenleDex.LauncherLib.API.LauncherAPIClient.GetContainerAppInfo(encryptedCode).Result;

                                    if (appInfo != null)
                                    {
                                    mLaunchAppInfo = appInfo;
                                    RenleDex.LauncherLib.Models.MySubscribedApp mySubscribedApp = new RenleDex.LauncherLib.Models.MySubscribedApp();
                                    mySubscribedApp.EncryptedAppId = appInfo.AppId.ToString();
                                    mySubscribedApp.IconUrl = appInfo.IconUrl;
                                    mySubscribedApp.Name = appInfo.AppName;
                                    // The app is launched whether AddAppToMyApps returns true or
                                    // false; only the adding step depends on the list.
                                    if (LauncherApp.getInstance().AddAppToMyApps(mySubscribedApp))
                                            {
                                                this.RunOnUiThread(() =>
                                                {

                                                    LaunchTheApp(encryptedCode, appInfo.AppName, appInfo.IconUrl);

                                                });
                                            }
                                            else
                                            {
                                                this.RunOnUiThread(() =>
                                                {

                                                    LaunchTheApp(encryptedCode, appInfo.AppName, appInfo.IconUrl);

                                                });
                                            }
                                    }
                                    else
                                    {
                                        this.RunOnUiThread(() =>
                                        {

                                            ShowOkDialog(Resources.GetString(Resource.String.wrong_code));

                                        });
                                    }

                                }
                                else
                                {
                                    this.RunOnUiThread(() =>
                                    {

                                        ShowOkDialog(Resources.GetString(Resource.String.cannot_match_app_code));

                                    });
                                }
                            }
                            else
                            {
                                this.RunOnUiThread(() =>
                                {
                                    ShowOkDialog(Resources.GetString(Resource.String.enter_code_validation));
                                });
                            }
                       
                    }
                    else
                    {
                        this.RunOnUiThread(() =>
                        {
                            ShowOkDialog(Resources.GetString(Resource.String.netConnectivityError));

                        });
                    }
                    // Posted after any dialog or launch posted above, so the HUD is dismissed
                    // after that UI work in every branch.
                    this.RunOnUiThread(() =>
                    {
                        CustomAndHudDialog.Shared.Dismiss();

                    });

                });

            };
        }


        /// <summary>
        /// Only on Android versions below 7.0 (SDK 24) on tablets with a scale above 1.5: for
        /// example, scale 2.0 on a device with density 2.0 becomes FontScale 1.5 and ScaledDensity
        /// 1.5 × 2.0 = 3.0, and these are pushed into the base context's resources.
        /// </summary>
        void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = Resources.Configuration;
            float scale = Resources.Configuration.FontScale;
            if ((int)Android.OS.Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && scale > 1.5f) {
                configuration.FontScale = 1.5f;
                global::Android.Util.DisplayMetrics metrics = Resources.DisplayMetrics;
                IWindowManager WindowManager = GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
                WindowManager.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }
        /// <summary>
        /// Swapping the base context here makes the capped font scale apply to every resource this
        /// activity loads, layouts included.
        /// </summary>
        protected override void AttachBaseContext(global::Android.Content.Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Tablets are capped at Util.TabFontScaleFactor and phones at
        /// Util.MobileThresholdScaleFactor, each by creating a context from a new Configuration
        /// that sets only the font scale; below the cap, the context is rebuilt from its own
        /// unchanged configuration.
        /// </summary>
        global::Android.Content.Context useCustomConfig(global::Android.Content.Context context)
        {
            global::Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, metrics))
            {
                //Tablet UI fix
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    var configuration1 = new global::Android.Content.Res.Configuration();
                    configuration1.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration1);
                }
            }
            else if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
            {
                var configuration2 = new global::Android.Content.Res.Configuration();
                configuration2.FontScale = Util.MobileThresholdScaleFactor;
                return context.CreateConfigurationContext(configuration2);
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
