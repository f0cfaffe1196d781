/*
 * Shows one news feed item passed in through Intent extras: its title, publication date,
 * description and an optional link. The date is reformatted when it parses. For RSS and Facebook
 * feeds, the description is rendered as HTML in a TextView, and a read-more button opens the link
 * in WebviewActivity. Font scale is capped in AttachBaseContext and again in OnCreate on older
 * tablets. The nested WebView client tracks page loading and raises OnLoadComplete when a page
 * finishes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EventApp.Core.HelperClasses;
using System;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SocialMediaNewsFeedDetailActivity : Activity
    {
        TextView txtBackArrow, txtHeading, txtDate, txtTitle, btnReadMore, txtDesc;
        Android.Webkit.WebView WebDescription;
        string FeedType = string.Empty;
        string Description = string.Empty;
        string textchange = string.Empty;

        RelativeLayout RelativeTopNav;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();
           // Font scaling is adjusted before the layout is inflated, so the inflated text uses the
           // capped scale.
           SetContentView(Resource.Layout.SocialMediaNewsFeedDetail);
            Util.StatusBarColor(this);
            try
            {
                txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtDate = FindViewById<TextView>(Resource.Id.txtDate);
                txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                btnReadMore = FindViewById<TextView>(Resource.Id.btnReadMore);
                txtDesc = FindViewById<TextView>(Resource.Id.txtDesc);
                WebDescription = FindViewById<Android.Webkit.WebView>(Resource.Id.WebDescription);

                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

                // FeedType selects how the description is rendered below. It is null when the
                // extra is absent.
                FeedType = Intent.GetStringExtra("FeedType");
                txtTitle.Text = Intent.GetStringExtra("itemTitle");
                txtDate.Text = Intent.GetStringExtra("itemPubDate");

                string link = Intent.GetStringExtra("link");

                DateTime pubDate;
                // The raw date passes through DateHelper.CorrectEstonianDateInJava before parsing.
                // On success it is shown as a three-letter month, two-digit day and four-digit
                // year. When parsing fails, the text stays as received.
                if (!string.IsNullOrEmpty(txtDate.Text) && DateTime.TryParse(DateHelper.CorrectEstonianDateInJava(txtDate.Text), out pubDate))
                    txtDate.Text = pubDate.ToString("MMM dd, yyyy");

                // Newlines become <br> because the text is rendered as HTML, where plain newlines
                // collapse. Only the RSS branch sets LinkMovementMethod, so only links in RSS
                // descriptions respond to taps. Any other FeedType leaves both views as the layout
                // defines them.
                if (FeedType == "RSS")
                {
                    WebDescription.Visibility = ViewStates.Gone;
                    txtDesc.Visibility = ViewStates.Visible;
                    // If the itemDescription extra is missing, Replace throws. The outer catch
                    // then shows a toast, and the rest of setup is skipped, including styling and
                    // the back-arrow handler.
                    Description = Intent.GetStringExtra("itemDescription");
                    textchange = Description.Replace("\n", "<br>");
                    Util.SetTextViewHTML(txtDesc, this, Utils.MarkPhoneAndEmails(textchange));
                    txtDesc.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                }
                else if (FeedType == "Facebook")
                {
                    WebDescription.Visibility = ViewStates.Gone;
                    txtDesc.Visibility = ViewStates.Visible;
                    Description = Intent.GetStringExtra("itemDescription");
                    textchange = Description.Replace("\n", "<br>");
                    Util.SetTextViewHTML(txtDesc, this, Utils.MarkPhoneAndEmails(textchange));
                }

                txtBackArrow.Text = "\uf104";
                txtHeading.Text = Resources.GetString(Resource.String.text_newsfeed);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtDate.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtDesc.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                btnReadMore.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtBackArrow.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                try
                {
                    // With no link, the read-more button is hidden and no handler is attached.
                    if (string.IsNullOrEmpty(link))
                    {
                        btnReadMore.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnReadMore.Text = Resources.GetString(Resource.String.findoutmore);
                        
                        // The link captured here goes to WebviewActivity under the "textUrl"
                        // extra.
                        btnReadMore.Click += (a, b) =>
                        {
                            Intent intent = new Intent(this, typeof(WebviewActivity));
                            intent.PutExtra("textUrl", link);
                            StartActivity(intent);
                        };
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }

                txtBackArrow.Click += (sender, e) =>
                {
                    OnBackPressed();
                };
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Below API 24 on tablets, caps a font scale above 1.5 at 1.5 and sets ScaledDensity to
        /// 1.5 × Density.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Configuration configuration = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;
            if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && fontScale > 1.5)
            {
                configuration.FontScale = 1.5f;
                DisplayMetrics metrics = Resources.DisplayMetrics;
                this.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }
        /// <summary>
        /// Finishes the activity and plays the back animation pair instead of the default
        /// transition.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.back_enter, Resource.Animation.back_leave);
        }
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }
        /// <summary>
        /// Caps the font scale at Util.TabFontScaleFactor on tablets or
        /// Util.MobileThresholdScaleFactor elsewhere. Otherwise it keeps the current configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {

            var metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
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
                if (context.Resources.Configuration.FontScale >
                    Util.MobileThresholdScaleFactor)
                {
                    Configuration configuration = new Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }

        private void WebLoadComplete(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// A WebViewClient that keeps navigation in the same view and reports when a page finishes
        /// loading.
        /// </summary>
        class MonkeyWebViewClient : WebViewClient
        {
            private Activity context;

            public bool LoadingFinished { get; private set; }

            public MonkeyWebViewClient(Activity context)
            {
                this.context = context;
            }

            /// <summary>
            /// Loads every requested URL in the same WebView and returns true, so links are not
            /// handed to another app.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                view.LoadUrl(url);
                return true;
            }

            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                // The flag is reset at each page start, so it reflects only the latest load.
                LoadingFinished = false;
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                // The flag is set and OnLoadComplete is raised before the base handler runs.
                // Subscribers therefore see LoadingFinished as true.
                LoadingFinished = true;
                OnLoadComplete?.Invoke(this, EventArgs.Empty);
                base.OnPageFinished(view, url);
            }

            public delegate void LoadCompleteHandler(object sender, EventArgs e);

            public event LoadCompleteHandler OnLoadComplete;
        }

        class MonkeyWebChromeClient : WebChromeClient
        {

        }
    }
}
