/*
 * Hosts a full-screen dialog by placing a DialogRankingActionFragment, built from two intent
 * string extras, into the layout's root frame. Before any resources load, AttachBaseContext caps
 * the system font scale at a tablet or phone limit taken from Util. On tablets below API 24,
 * OnCreate also clamps the scale to 1.5 and recomputes the display metrics.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using EventApp.HelperClasses;
using System;
using Android.Widget;
namespace EventApp
{
    /// <summary>
    /// Dialog interstitial full screen
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.MyAppTheme")]
    public class DialogRankingActionActivity : AndroidX.AppCompat.App.AppCompatActivity
    {

        FrameLayout mFrmRootLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The window feature has to be requested before SetContentView; Android rejects the
            // request once content is set.
            this.RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetTabletFontScaling();
            this.SetContentView(Resource.Layout.CustomDialogTextLayout);
            Util.StatusBarColor(this);

            var DialogNotificationId = this.Intent.GetStringExtra("DialogNotificationId");
            var DialogTextIcon = this.Intent.GetStringExtra("DialogTextIcon");

          

            // The frame's id is the container for the fragment transaction below.
            mFrmRootLayout = FindViewById<FrameLayout>(Resource.Id.customDialogRoot);


            try
            {
                // Convert.ToInt32 turns a missing id extra into 0, but a non-numeric one throws
                // FormatException, which the catch turns into a toast.
                this.SupportFragmentManager.BeginTransaction().
                    Replace(mFrmRootLayout.Id, new DialogRankingActionFragment(Convert.ToInt32(DialogNotificationId),DialogTextIcon)).
                    Commit();

              
            }
            catch (Exception ex)
            {
                // On failure the activity stays open and the user sees only the exception message.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        void SetTabletFontScaling()
        {
            Configuration configuration = Resources.Configuration;
            var currFontScale = Resources.Configuration.FontScale;
            // Example: a tablet on API 23 with scale 2.0 gets 1.5, so ScaledDensity becomes 1.5
            // times Density.
            if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && currFontScale > 1.5)
            {
                configuration.FontScale = 1.5f;
                var wm = Android.Runtime.Extensions.JavaCast<Android.Views.IWindowManager>(GetSystemService(Android.Content.Context.WindowService));
                DisplayMetrics metrics = Resources.DisplayMetrics;
                wm.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }

        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // Wrapping the context this early makes every resource lookup in the activity use the
            // capped scale.
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// The result's font scale is the system scale or the device-type limit, whichever is
        /// lower.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            var isTablet = Util.IsTablet(context, metrics);
            if (isTablet)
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
            // Below the limit, a context built from the unchanged configuration is still returned.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }

    }
}
