/*
 * Shows one brand entry, picked by an id from the launching intent, on a portrait detail screen.
 * Before OnCreate runs, AttachBaseContext caps the system font scale through useCustomConfig.
 * OnCreate then does several things in turn: it applies a second cap for older tablets and
 * inflates the layout, reads the auth token from secure storage, styles the top bar and fills the
 * title and description from the local brand list. The back icon and the system back button both
 * close the screen with a slide animation. Any exception during setup ends it and is shown as a
 * toast.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using EventApp.HelperClasses;
using Android.Views;
using Android.Content;
using Android.Text;
using Android.Content.PM;
using Android.Util;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BrandNoActionActivity : Activity
    {
        private TextView txtBackIcon, txtHeading, txtTitle, txtDescription, txtIcon;

        RelativeLayout RelativeTopNav;
        EventApp.Models.Brand BrandlistItems;

        string TextIcon;
        string AuthToken;
        int BrandId;

        /// <summary>
        /// The layout is inflated before the first await, so the screen appears at once. Views are
        /// filled only after the secure-storage reads finish.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);

            SetTabletFontScaling();
            SetContentView(Resource.Layout.brand_no_actionurl_layout);
            Util.StatusBarColor(this);

            try
            {
                int currentAppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                string tokenKeyString = AndroidSecureStorage.GetFormattedAppString(currentAppId, "AuthToken");
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(tokenKeyString);


                // A missing extra gives null, which Convert.ToInt32 turns into 0. A non-numeric
                // value throws FormatException, which the catch block turns into a toast.
                BrandId = Convert.ToInt32(this.Intent.GetStringExtra("NotificationId"));
                TextIcon = this.Intent.GetStringExtra("DialogTextIcon");


                txtBackIcon = (TextView)FindViewById(Resource.Id.textViewActionBarBackIcon);
                txtHeading = (TextView)FindViewById(Resource.Id.textViewActionBarCenterLabel);
                txtTitle = (TextView)FindViewById(Resource.Id.textViewSpeaker);
                txtIcon = (TextView)FindViewById(Resource.Id.textViewSpeakerIcon);
                txtDescription = (TextView)FindViewById(Resource.Id.textViewSpeakerBio);
                RelativeTopNav = (RelativeLayout)FindViewById(Resource.Id.relativeLayoutActionBar);

                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                // This glyph only renders correctly because the back icon was given the icon font
                // above.
                txtBackIcon.Text = "\uF104";
                txtIcon.Text = TextIcon;



                // A null result, such as for an unknown id, leaves the title and description empty
                // instead of throwing.
                this.BrandlistItems = SQLClient.getInstance().GetItemFromBrandList(this.BrandId);
                if (BrandlistItems != null)
                {
                    txtTitle.Text = string.IsNullOrEmpty(BrandlistItems.Title) ? string.Empty : BrandlistItems.Title;
                    txtIcon.ContentDescription = BrandlistItems.Title;
                    if (string.IsNullOrEmpty(BrandlistItems.Description))
                    {
                        txtDescription.Visibility = ViewStates.Gone;
                        txtDescription.Text = string.Empty;
                    }
                    else
                    {
                        // Html.FromHtml ignores raw line breaks, so they are turned into tags
                        // first. For example, "a\r\nb" becomes "a<br>b".
                        var description = BrandlistItems.Description.Replace("\r\n", "<br>");
                        txtDescription.SetText(Html.FromHtml(System.Net.WebUtility.HtmlDecode(Utils.MarkPhoneAndEmails(description))), TextView.BufferType.Spannable);
                        // LinkMovementMethod is needed for the links in the spanned text to
                        // respond to taps.
                        txtDescription.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                        txtDescription.Visibility = ViewStates.Visible;
                    }

                }
                else
                {
                    txtTitle.Text = string.Empty;
                    txtDescription.Text = string.Empty;
                }


                txtBackIcon.Click += (sender, e) => { OnBackPressed(); };

                // This runs after the text set above and uses the original description without the
                // <br> replacement. Its output is what the view ends up showing.
                if (BrandlistItems != null && !string.IsNullOrEmpty(BrandlistItems.Description))
                {
                    Util.SetTextViewHTML(txtDescription, this, Utils.MarkPhoneAndEmails(BrandlistItems.Description));
                }
            }
            catch (Exception ex)
            {
                // Setup stops at the failing step, so views set before it keep their values and
                // later ones stay as inflated.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// This must run before SetContentView so the inflated layout picks up the capped scale.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Configuration config = Resources.Configuration;
            float originalFontScale = Resources.Configuration.FontScale;

            // Applies only below API 24, on tablets, when the scale is above 1.5. For example, a
            // scale of 2.0 becomes 1.5, and with density 2 ScaledDensity becomes 3.0, so sp sizes
            // follow the cap.
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.N && Util.IsTablet(this) && originalFontScale > 1.5)
            {
                config.FontScale = 1.5f;
                DisplayMetrics metrics = Resources.DisplayMetrics;
                GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = config.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(config, metrics);
            }
        }

        public override void OnBackPressed()
        {
            this.Finish();
            // The transition must be set right after Finish to override the default exit
            // animation.
            this.OverridePendingTransition(Resource.Animation.stay, Resource.Animation.slide_right_to_left);

        }

        /// <summary>
        /// Android calls this before OnCreate, so the wrapped context decides which resources and
        /// font scale the whole activity uses.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));

        }
        /// <summary>
        /// Tablets and phones are capped against different limits. Only FontScale is set on the new
        /// Configuration, and it is applied on top of the context's own configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Configuration configTab = new Configuration();
                    configTab.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configTab);
                }
            }
            else
            { //mobile
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Configuration configMobile = new Configuration();
                    configMobile.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configMobile);
                }
            }
            // When the scale is within the limit, this returns a context built from the unchanged
            // current configuration.
            return context.CreateConfigurationContext(context.Resources.Configuration);


        }

    }
}
