/*
 * Shows the page named by the "textUrl" intent extra in a WebView with JavaScript on, under a
 * themed top bar with back, forward and refresh icons. The nested WebViewClient keeps those icons
 * in step with the page. At every page start and finish it picks enabled or disabled arrows from
 * the history state and rebinds the refresh icon: it stops loading while a page loads and reloads
 * once the page has finished. After each finish it also rewrites the viewport meta tag to allow
 * zooming.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using EventApp.HelperClasses;

namespace EventApp
{

    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DialogViewResponceActivity : Activity
    {
        private RelativeLayout RelativeTopNav;
        private TextView txtBackIcon;
        private TextView txtHeading;
        public WebView InformationWebView;
        public ImageView imgViewBack;
        public ImageView imgViewForward;
        public ImageView imgRefresh;

        private string textUrl;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.WebviewLayout);
            Util.StatusBarColor(this);

            // Any exception during setup, such as a missing view, shows its message in a toast,
            // and the activity stays open.
            try
            {
                textUrl = Intent.GetStringExtra("textUrl");

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                InformationWebView = FindViewById<WebView>(Resource.Id.webViewInformation);
                imgViewBack = FindViewById<ImageView>(Resource.Id.btnImgViewBack);
                imgViewForward = FindViewById<ImageView>(Resource.Id.btnImgViewForward);
                imgRefresh = FindViewById<ImageView>(Resource.Id.btnImgViewRefresh);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.relTopNav);

                txtHeading.Text = this.Resources.GetString(Resource.String.title_Notification_Info);
                // A glyph code drawn by the FontAwesome typeface set on the next line.
                txtBackIcon.Text = "\uF104";
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                InformationWebView.Settings.JavaScriptEnabled = true;
                InformationWebView.LoadUrl(textUrl);
                // Back and forward clicks check the history first. The refresh click is attached
                // by the client at each page event, not here, so refresh does nothing before the
                // first page starts.
                InformationWebView.SetWebViewClient(new MonkeyWebViewClient2(imgViewBack, imgViewForward, imgRefresh));
                InformationWebView.SetWebChromeClient(new WebChromeClient());

                txtBackIcon.Click += (sender, e) =>
                {
                    OnBackPressed();
                };

                imgViewBack.Click += (sender, e) =>
                {
                    if (InformationWebView.CanGoBack())
                    {
                        InformationWebView.GoBack();
                    }
                };

                imgViewForward.Click += (sender, e) =>
                {
                    if (InformationWebView.CanGoForward())
                    {
                        InformationWebView.GoForward();
                    }
                };
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Closes with a slide-to-right exit animation; the top-bar back icon comes here too.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
            OverridePendingTransition(Resource.Animation.no_change, Resource.Animation.to_right);
        }

        /// <summary>
        /// Holds the three toolbar images and the current refresh handler; swapping _refreshClick
        /// makes the refresh icon act on the latest page event.
        /// </summary>
        private class MonkeyWebViewClient2 : WebViewClient
        {
            Android.Widget.ImageView _imgViewBack;
            Android.Widget.ImageView _imgViewForward;
            Android.Widget.ImageView _imgRefresh;
            EventHandler _refreshClick;

            public MonkeyWebViewClient2(ImageView imgViewBack, ImageView imgViewForward, ImageView imgRefresh) : base() {
                _imgViewBack = imgViewBack;
                _imgViewForward = imgViewForward;
                _imgRefresh = imgRefresh;
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                try
                {
                    // WebViewRefresh1 marks a page in progress; OnPageFinished switches back to
                    // the refresh image.
                    _imgRefresh.SetImageResource(Resource.Drawable.WebViewRefresh1);

                    if (view.CanGoBack())
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.backArrow);
                    }
                    else
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.backDisableArrow);
                    }

                    if (view.CanGoForward())
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.forwardArrow);
                    }
                    else
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.forwardDisableArrow);
                    }

                    // The previous handler is removed before the new one is added, so only one
                    // refresh action is attached at a time; otherwise each page event would stack
                    // another handler.
                    if (_refreshClick != null)
                    {
                        _imgRefresh.Click -= _refreshClick;
                    }
                    // While a page loads, refresh stops the load.
                    _refreshClick = (sender, e) =>
                    {
                        view.StopLoading();
                    };
                    _imgRefresh.Click += _refreshClick;
                }
                catch (Exception)
                {
                }

            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                try
                {
                    _imgRefresh.SetImageResource(Resource.Drawable.refresh);

                    if (view.CanGoBack())
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.backArrow);
                    }
                    else
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.backDisableArrow);
                    }

                    if (view.CanGoForward())
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.forwardArrow);
                    }
                    else
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.forwardDisableArrow);
                    }

                    if (_refreshClick != null)
                    {
                        _imgRefresh.Click -= _refreshClick;
                    }
                    // Once a page has finished, refresh reloads it.
                    _refreshClick = (sender, e) =>
                    {
                        view.Reload();
                    };
                    _imgRefresh.Click += _refreshClick;

                    // Sets the first element named viewport to an initial scale of 1.0 and a
                    // maximum scale of 10.0, allowing zoom up to ten times; a page with no such
                    // element raises a script error inside the page, not in this method.
                    var javascript = "javascript:document.getElementsByName('viewport')[0].setAttribute('content', 'initial-scale=1.0,maximum-scale=10.0');";

                    view.LoadUrl(javascript);
                }
                catch (Exception)
                {
                }

            }

        }
    }
}
