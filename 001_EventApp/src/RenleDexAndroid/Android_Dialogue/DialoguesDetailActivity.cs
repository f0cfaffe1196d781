/*
 * Shows a swipeable pager of dialogue notifications from one group, opening on the notification
 * named in the launching intent. OnCreate reads the current app and event ids from secure storage,
 * filters that event's dialogues from the local database, builds the pager and then registers the
 * activity as its page listener. Each page selected afterwards is marked read through the same
 * database client. Font scale is capped when the base context is attached and again, on older
 * devices, during creation.
 */
using System;
using AndroidX.AppCompat.App;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Android.Graphics;
using Android.Content;
using Android.Widget;
using AndroidX.Core.App;
using EventApp.HelperClasses;
using Plugin.Connectivity;
using EventApp.Adapter;
using System.Linq;

namespace EventApp
{
    [Activity(Label = "", Theme = "@style/Theme.MyAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DialoguesDetailActivity : AppCompatActivity,ViewPager.IOnPageChangeListener
    {
        ViewPager mViewPager;
        int GlobleEventId;
        List<Models.Dialogue> DialogueItems = new List<Models.Dialogue>();
        string GroupName;
        string NotificationId;
        /// <summary>
        /// Static, so it is replaced on each OnCreate with one false entry per shown dialogue,
        /// keyed by NotificationId; Add throws on a repeated id, and the catch then leaves the
        /// pager without an adapter.
        /// </summary>
        public static Dictionary<int, bool> codeStatusDict;
        int AppId;

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            
        }

        public void OnPageScrollStateChanged(int state)
        {
           
        }

        public void OnPageSelected(int position)
        {
            // The position indexes DialogueItems directly because the adapter was built from this
            // same list.
            SQLClient.getInstance().updateIsRead((DialogueItems.ElementAt(position)).NotificationId);
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetTabletFontScaling();
                SetContentView(Resource.Layout.layout_dialo_detail_activity);
                Util.StatusBarColor(this);
                mViewPager = (ViewPager)FindViewById(Resource.Id.pager);
                // These awaits run after SetContentView, so the empty layout is visible until the
                // data arrives.
                AppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                string globalEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));
                GlobleEventId= Convert.ToInt32(globalEventId);
                GroupName = Intent.GetStringExtra("GroupName");
                NotificationId= Intent.GetStringExtra("NotificationId");
                codeStatusDict = new Dictionary<int, bool>();
                // Keeps only top-level dialogues (ParentQuestionnaireId 0) in the requested group,
                // excluding the Questionnaire type.
                DialogueItems = SQLClient.getInstance().GetDialogues(GlobleEventId).Where(x => x.ParentQuestionnaireId == 0 && x.Group == GroupName && x.NotificationType != "Questionnaire").ToList();
                foreach (var item in DialogueItems)
                {
                    codeStatusDict.Add(item.NotificationId, false);
                }
                // Compared as strings because the intent extra is a string; if no dialogue
                // matches, FindIndex gives -1.
                int index = DialogueItems.FindIndex(x => x.NotificationId.ToString() == NotificationId);
                mViewPager.Adapter = new DialoguesPagerAdapter(this.SupportFragmentManager, DialogueItems);
                mViewPager.SetCurrentItem(index, true);
                // Registered after SetCurrentItem, so selecting the initial page does not call
                // OnPageSelected.
                mViewPager.SetOnPageChangeListener(this);
            }
            catch (Exception ex) { }
           

        }
        void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;
            // Only below API 24; newer versions rely on the capped context from AttachBaseContext.
            if ((int)Android.OS.Build.VERSION.SdkInt < 24)
            {
                if (Util.IsTablet(this) && fontScale > 1.5)
                {
                    configuration.FontScale = 1.5f;
                    Android.Util.DisplayMetrics metrics = Resources.DisplayMetrics;
                    IWindowManager windowManager =
                Android.Runtime.Extensions.JavaCast<IWindowManager>(GetSystemService(WindowService));

                    windowManager.DefaultDisplay.GetMetrics(metrics);

                    // Recomputes text scaling from the capped scale, e.g. 1.5 × density 2.0 gives
                    // ScaledDensity 3.0.
                    metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                    BaseContext.Resources.UpdateConfiguration(configuration, metrics);


                }
            }

        }

        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Caps font scale at the tablet or phone threshold; below the cap it still returns a
        /// context built from the unchanged configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {

            var displayMetrics = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, displayMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    // A fresh Configuration sets only FontScale, so CreateConfigurationContext
                    // overrides just that value on the original configuration.
                    var config = new Android.Content.Res.Configuration();
                    config.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(config);
                }

            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    var config = new Android.Content.Res.Configuration();
                    config.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
