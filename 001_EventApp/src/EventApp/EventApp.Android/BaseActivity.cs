/*
 * Hosts a sliding-menu screen and handles the app-wide concerns around it: capping the font scale,
 * turning permission results into navigation to scanner pages or a settings prompt, opening the
 * bundled licence PDF, and a press-Back-twice-to-exit rule. AttachBaseContext runs before
 * OnCreate, so the font cap already applies to the context the activity starts with. OnCreate then
 * sets the menu layout and hands the rest of setup to BaseActivityHelper. Request codes passed to
 * ActivityCompat.RequestPermissions come back to OnRequestPermissionsResult, which dispatches on
 * them; the storage path loops back into OpenLicencePDFfile once granted.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using SlidingMenuSharp.App;
using EventApp.HelperClasses;
using Android.Views;
using RenleDex.ChatLib;
using RenleDex.Forms;
using RenleDex.Forms.Pages;
using AndroidX.Core.App;
using Android.Graphics;
using Android.Net;
using System.Text;
using Environment = Android.OS.Environment;
using File = System.IO.File;
using IOPath = System.IO.Path;
using Java.IO;
using System.Collections.Generic;
using AndroidX.Core.Content;
using System.IO;
using Android.Widget;
using ZXing.Net.Mobile.Android;
using RenleDex.Forms.PageModels;
using EventApp.CustomAndHud;
using Plugin.CurrentActivity;
using Android.Content.Res;

namespace EventApp
{
    /// <summary>
    /// SingleTask keeps one instance in its task. The listed configuration changes (keyboard,
    /// screen size, font scale) are delivered to the running activity instead of recreating it, so
    /// OnCreate and AttachBaseContext do not run again for them.
    /// </summary>
    [Activity(Name = "com.renledex.renledexevent.BaseActivity", Theme = "@style/Activity", MainLauncher = false, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Keyboard | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.FontScale, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask)]

    /// <summary>
    /// Inheret Sliging Menu from SlidingMenuSharp library
    /// </summary>
    public class BaseActivity : SlidingFragmentActivity
    {
        /// <summary>
        /// Static, so it is shared by every instance. It is true only during the 500 ms window
        /// after a first Back press, which OnKeyUp uses to tell a second press from a first.
        /// </summary>
        public static bool IsBackButtonPressedOnce = false;
        /// <summary>
        /// Request codes that OnRequestPermissionsResult dispatches on; a result with any other
        /// code falls through to the base handler.
        /// </summary>
        const int CAMERA_REQUEST = 1;
        const int StORAGE_REQUEST = 2;
        const int CHECK_IN_REQUEST = 3;
        const int SCANNER_REQUEST = 7;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            base.RequestWindowFeature(WindowFeatures.NoTitle);
            // The menu's behind view is set before BaseActivityHelper receives SlidingMenu, so the
            // helper works with a menu that already has its layout.
            base.SetBehindContentView(Resource.Layout.sliding_menu);
            SetTabletFontScaling();
            Util.StatusBarColor(this); 
            BaseActivityHelper baseActivityHelper = new BaseActivityHelper(this, SlidingMenu);
            baseActivityHelper.OnCreateHelper();
        }

        /// <summary>
        /// Runs only below API 24. On a tablet whose font scale exceeds 1.5, it forces 1.5 and
        /// rebuilds ScaledDensity from it; for example, Density 2.0 gives ScaledDensity 3.0. Phones
        /// and newer APIs are left to useCustomConfig.
        /// </summary>
        private void SetTabletFontScaling()
        {
            var configuration = this.Resources.Configuration;
            var fontScale = this.Resources.Configuration.FontScale;
            if ((int)Build.VERSION.SdkInt < 24)
            {
                if (Util.IsTablet(this) && fontScale > 1.5)
                {
                    configuration.FontScale = (float)1.5;
                    var metrics = this.Resources.DisplayMetrics;
                    var windowManager = Android.Runtime.Extensions.JavaCast<Android.Views.IWindowManager>(GetSystemService(Context.WindowService));
                    windowManager.DefaultDisplay.GetMetrics(metrics);
                    metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                    BaseContext.Resources.UpdateConfiguration(configuration, metrics);
                }
            }
        }

        /// <summary>
        /// Each known request code counts as granted only when no entry in grantResults is Denied,
        /// so an empty array also counts as granted. Granted camera codes open the scanner page
        /// with a check-in title, and a granted storage code restarts the licence PDF flow. A
        /// refusal sends the user to the app's settings with a matching message.
        /// </summary>
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == CAMERA_REQUEST)
            {
                bool result = true;
                foreach (Android.Content.PM.Permission auth in grantResults)
                {
                    if (auth == Android.Content.PM.Permission.Denied)
                    {
                        result = false;
                    }
                }

                if (result)
                {
                    Util.NavigateAndroid<CheckInScannerPage>(this, new BasePageModel()
                    {
                        Title = Resources.GetString(Resource.String.GoToCheckin),
                        OverrideBackButton = false,
                        OverrideRightButton = -1
                    });
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.Enable_Camera_Acces));
                }
            }
            else if (requestCode == StORAGE_REQUEST)
            {
                bool result = true;
                foreach (Android.Content.PM.Permission auth in grantResults)
                {
                    if (auth == Android.Content.PM.Permission.Denied)
                    {
                        result = false;
                    }
                }

                if (result)
                {
                    OpenLicencePDFfile();
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.Enable_Storage_Acces));
                }
            }
            else if (requestCode == CHECK_IN_REQUEST)
            {
                bool result = true;
                foreach (Android.Content.PM.Permission auth in grantResults)
                {
                    if (auth == Android.Content.PM.Permission.Denied)
                    {
                        result = false;
                    }
                }

                if (result)
                {
                    Util.NavigateAndroid<CheckInScannerPage>(this, new BasePageModel()
                    {
                        Title = Resources.GetString(Resource.String.GoToCheckinKiosk),
                        OverrideBackButton = false,
                        OverrideRightButton = -1
                    });
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.Enable_Camera_Acces));
                }
            }
            else if (requestCode == SCANNER_REQUEST)
            {
                // The app id, event id and event code are read from secure storage before the
                // grant check. Convert.ToInt32 turns a missing (null) id into 0 and throws on a
                // non-numeric string.
                var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                var globleEventIdString = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                int GlobleEventId = Convert.ToInt32(globleEventIdString);
                var eventcode = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"));

                bool result = true;
                foreach (Android.Content.PM.Permission auth in grantResults)
                {
                    if (auth == Android.Content.PM.Permission.Denied)
                    {
                        result = false;
                    }
                }
                if (result)
                {
                    // With no stored event code the scanner opens as a public event with an empty
                    // code; otherwise the code is passed on as a private event.
                    if (string.IsNullOrEmpty(eventcode))
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel()
                        {
                            EntityId = 0,
                            EventId = GlobleEventId,
                            EventCode = "",
                            WebAccessModule = "PublicEvent",
                            Title = Resources.GetString(Resource.String.gotowebaccessinfo),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        });
                    }
                    else
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel()
                        {
                            EntityId = 0,
                            EventId = GlobleEventId,
                            EventCode = eventcode,
                            WebAccessModule = "PrivateEvent",
                            Title = Resources.GetString(Resource.String.gotowebaccessinfo),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        });
                    }
                }
                else
                {
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.Enable_Camera_Acces));
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }

        }

        /// <summary>
        /// Copies the PDF from the APK assets to a real file in the app's external files directory,
        /// so that FileProvider has a path to map to a content URI. The viewer app is then granted
        /// read access to that URI through the intent flag.
        /// </summary>
        private void OpenLicencePDFfile()
        {
            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) == Android.Content.PM.Permission.Granted
               && CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
            {
                var anotherpdfName = "licencedetails.pdf";
                var pdfName = IOPath.Combine(this.ApplicationContext.GetExternalFilesDir(null).AbsolutePath, anotherpdfName);
                using (StreamReader openReader = new StreamReader(this.Assets.Open(anotherpdfName)))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        openReader.BaseStream.CopyTo(ms);
                        var data = ms.ToArray();
                        // WriteAllBytes replaces any earlier copy, so the file always matches the
                        // bundled asset.
                        File.WriteAllBytes(pdfName, data);
                    }
                }

                var uri = FileProvider.GetUriForFile(this, "com.renledexevent.renledexgo.fileprovider", new Java.IO.File(pdfName));
                Intent intent = new Intent(Intent.ActionView);
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.GrantReadUriPermission);
                intent.SetDataAndType(uri, "application/pdf");
                try
                {
                    StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    Toast.MakeText(this, "NO Pdf Viewer", ToastLength.Short).Show();
                }
                // The flag is cleared only on this granted path; the settings and request branches
                // leave it unchanged.
                BaseActivityHelper.isLicenceSlicked = false;
            }
            else if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.ReadExternalStorage)
                     &&
                     ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage)
                )
            {
                SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.Enable_Storage_Acces));
            }
            else
            {
                // Otherwise both storage permissions are requested together under StORAGE_REQUEST.
                // A grant comes back through OnRequestPermissionsResult, which calls this method
                // again; it then takes the first branch.
                List<string> permission_list = new List<string>();
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted
                    || CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                {
                    permission_list.AddRange(new List<string>() { Android.Manifest.Permission.WriteExternalStorage, Android.Manifest.Permission.ReadExternalStorage });
                }
                else if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                {
                    permission_list.Add(Android.Manifest.Permission.Camera);
                }
                if (permission_list.Count > 0)
                {
                    ActivityCompat.RequestPermissions(this, permission_list.ToArray(), StORAGE_REQUEST);
                }
            }
        }

        /// <summary>
        /// Runs before OnCreate and wraps the incoming context, so resources this activity inflates
        /// use the capped font scale.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }
        /// <summary>
        /// Caps the system font scale at Util.TabFontScaleFactor on tablets and at
        /// Util.MobileThresholdScaleFactor on other devices. The override Configuration sets only
        /// FontScale, so other settings come from the base context. When the scale is already at or
        /// under the cap, a context built from the current configuration is returned.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            var metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    var fontConfig = new Configuration();
                    fontConfig.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(fontConfig);
                }
            }
            else if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
            {
                var fontConfig = new Configuration();
                fontConfig.FontScale = Util.MobileThresholdScaleFactor;
                return context.CreateConfigurationContext(fontConfig);
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // On API 15 and below, Back keeps its default behaviour.
            if ((int)Build.VERSION.SdkInt <= 15)
                return base.OnKeyUp(keyCode, e);

            // The first Back press toggles the sliding menu and opens a 500 ms window. A second
            // press inside that window calls OnBackPressed and then FinishAffinity, which closes
            // this activity and the ones below it in the task that share its affinity. Both paths
            // return true, so the key is consumed.
            if (keyCode == Keycode.Back)
            {
                if (IsBackButtonPressedOnce)
                {
                    base.OnBackPressed();
                    this.FinishAffinity();
                    return true;
                }
                else
                {
                    base.Toggle();
                    IsBackButtonPressedOnce = true;
                    // Handler() binds to the current thread's looper, which is the UI thread for
                    // key events. Clearing the flag after 500 ms makes the next press act as a
                    // first press again.
                    var handler = new Handler();
                    handler.PostDelayed(() =>
                    {
                        RunOnUiThread(() =>
                        {
                            IsBackButtonPressedOnce = false;
                        });
                    }, 500);
                    return true;
                }
            }

            return base.OnKeyUp(keyCode, e);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // One-shot flag: the dialog shows on the next resume and the flag is cleared, so it
            // appears only once.
            if (Util.IsShowOkDialogOnScannerClose)
            {
                ShowOkDialog(Resources.GetString(Resource.String.dialogscannervalidation));
                Util.IsShowOkDialogOnScannerClose = false;
            }
        }

        /// <summary>
        /// Builds the dialog on whatever activity CrossCurrentActivity reports as current, which
        /// may not be this one. The dialog is not cancelable, so only OK closes it; OK also
        /// dismisses the shared CustomAndHudDialog overlay.
        /// </summary>
        async void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;
            adDialog = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity).Create();
            adDialog.SetTitle("");
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            adDialog.SetButton(Resources.GetString(Resource.String.OK), (s, args) =>
            {
                RunOnUiThread(() =>
                {
                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHudDialog.Shared.Dismiss(null);
                });
            });

            adDialog.Show();
        }
    }
}
