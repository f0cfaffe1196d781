/*
 * Shows a single program question. The question and program ids come from the launching intent and
 * the current event id from secure storage. The question is loaded from the local SQL store, and a
 * factory builds the fragment that fills the root frame. Font scale is capped twice: once when the
 * base context is attached, and again on older tablets when the activity is created. If loading
 * fails, the exception is swallowed and no fragment is added.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Text;
using Android.Content;
using EventApp.HelperClasses;
using AndroidX.AppCompat.App;

namespace EventApp
{
    [Activity(Label = "", Theme = "@style/Theme.MyAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
    public class ProgramQuestionsDetailsActivity : AppCompatActivity
    {
        FrameLayout mFrmRootLayout;
        private int GlobleEventId;
        private int programquestionId;
        int ProgramId;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetTabletFontScaling();
            SetContentView(Resource.Layout.program_notes_activity_layout);

            try
            {
                var intent = Intent;
                // Both ids default to -1 when the extra is missing, and that value is passed to
                // the query unchanged.
                programquestionId = intent.GetIntExtra("ProgramQuestionId", -1);
                ProgramId = intent.GetIntExtra("ProgramId", -1);
                Util.StatusBarColor(this);

                mFrmRootLayout = FindViewById<FrameLayout>(Resource.Id.frmRoot);
                // OnCreate is async void, so Android carries on after this await, and the fragment
                // is committed later once storage answers.
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                string prefEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                // Convert.ToInt32 turns a null string into 0, while non-numeric text throws
                // FormatException, which the empty catch below absorbs.
                GlobleEventId = Convert.ToInt32(prefEventId);

                var _Question = SQLClient
                .getInstance()
               .GetProgramQuestion(GlobleEventId, programquestionId);

                // Replace removes any fragment already in frmRoot before adding the new one.
                SupportFragmentManager.BeginTransaction()
                    .Replace(mFrmRootLayout.Id, new EventApp.HelperClasses.ProgramQuestionsFactory(this).GetProgramQuestionsFragment(_Question, ProgramId)).Commit();
            }
            catch (Exception)
            {
            }
        }

        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;
            // Applies only below API 24 on tablets whose scale exceeds 1.5. For example, 2.0
            // becomes 1.5, and with a density of 2.0, ScaledDensity becomes 3.0.
            if ((int)Build.VERSION.SdkInt < 24 &&
                Util.IsTablet(this) && fontScale > 1.5)
            {
                configuration.FontScale = 1.5f;

                Android.Util.DisplayMetrics metrics = Resources.DisplayMetrics;
                IWindowManager wm = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                wm.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Runs after the base call has started finishing the activity, so the custom slide
            // animation replaces the default exit transition.
            OverridePendingTransition(Resource.Animation.left_to_right, Resource.Animation.slide_out_from_right);
        }

        protected override void AttachBaseContext(Context @base)
        {
            // This runs before OnCreate, so every resource lookup in the activity uses the capped
            // font scale.
            base.AttachBaseContext(useCustomConfig(@base));
        }

        private Context useCustomConfig(Context context)
        {
            Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                float fontScale = context.Resources.Configuration.FontScale;
                // For example, a system scale above TabFontScaleFactor is lowered to exactly that
                // factor, and smaller scales fall through to the final return.
                if (fontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();
                    config.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }
            else
            {
                float fontScale = context.Resources.Configuration.FontScale;
                if (fontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();
                    config.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }
            // Scales within the limit still get a fresh context built from the existing
            // configuration.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
