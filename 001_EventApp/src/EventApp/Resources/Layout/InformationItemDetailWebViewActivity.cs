/*
 * Shows a link passed in the launching intent, either as a preview of a PDF's first page or in an
 * embedded web view, under a coloured top bar. The choice is made once in OnCreate: if the URL
 * mentions ".pdf", a WebP thumbnail cached under the category id is loaded, and if that fails
 * RenderAndCachePdfImage downloads the file on a background task, renders page 0, writes the
 * thumbnail and shows it on the main thread. Otherwise MonkeyWebViewClient keeps the back, forward
 * and refresh icons in step with the page, while ActivityWebChromeClient handles file uploads.
 * OnActivityResult and OnRequestPermissionsResult finish those uploads through static fields on
 * the chrome client. Share and browser actions may overwrite the shared ExternalUrl_ with its
 * "url" query parameter, so later actions see the unwrapped link.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Webkit;
using Android.Graphics;
using Android.Views;
using Android.Runtime;
using Xamarin.Essentials;
using Plugin.CurrentActivity;
using System.Collections.Generic;
using System.Threading.Tasks;
using EventApp.HelperClasses;
using System.IO;
using Android.Graphics.Pdf;
using System.Web;
using System.Security.Cryptography;
using System.Linq;
using Bumptech.Glide;

namespace EventApp
{
    /// <summary>
    /// Portrait-only activity, not exported, that declares a browsable VIEW filter for the msteams
    /// scheme.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = false)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryBrowsable }, DataScheme = "msteams")]
    public class InformationItemDetailWebViewActivity : Activity
    {
        TextView txtBackIcon, txtHeading, pdfIcon, pdfLblTxt, pdfLblSubTxt;
        RelativeLayout RelativeTopNav, relative, pdfRelativeLayout, pdfImageLayout;
        public WebView InformationWebView; public ImageView imgViewBack, imgViewForward, imgRefresh;
        public ImageView pdfImage, pdfPlaceholder;
        string AuthToken;
        TextView txtGlobeIcon, txtShareIcon;
        TextView pdfPlaceholderText;
        LinearLayout pdfPlaceholderLoaderLayout;
        // These renderer handles are set on the background render task and released in OnStop.
        ParcelFileDescriptor parcelFileDescriptor;
        PdfRenderer pdfRenderer;
        PdfRenderer.Page currentPage;
        // Names the cached thumbnail file ("<id>.Webp" in CacheDir), so each category item keeps
        // its own preview.
        String CustomCategoryId;
        // Starts as the intent's URL; the share and open-in-browser handlers may replace it with
        // its decoded "url" query parameter.
        string ExternalUrl_;

        // Kept in a field so a permission result can resume the chrome client's pending file
        // operation.
        private ActivityWebChromeClient mWebChromeClient;

        // An async void override: the layout is set before the awaits, and the rest runs when
        // secure storage answers. Failures inside the try block are shown as a toast instead of
        // crashing; failures in the two storage reads are not inside it.
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.InformationItemDetailWebViewActivity);
            Util.StatusBarColor(this);

            // The current app id scopes the secure-storage key for the token below.
            var currentAppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

            AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentAppId, "AuthToken"));
            try
            {
                // A missing ExternalUrl extra leaves this null; the ToLower call below then
                // throws, and the outer catch shows the exception message.
                ExternalUrl_ = Intent.GetStringExtra("ExternalUrl");
                string infoTitle = Intent.GetStringExtra("InfoTitle");
                CustomCategoryId = Intent.GetStringExtra("CustomCategoryItemId");

                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.relativeTopNav);
                relative = FindViewById<RelativeLayout>(Resource.Id.rootReletive);
                pdfRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.pdfRelativeLayout);
                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBack);
                txtHeading = FindViewById<TextView>(Resource.Id.txtTopTitle);
                pdfImageLayout = FindViewById<RelativeLayout>(Resource.Id.pdfImageLayout);
                pdfPlaceholderLoaderLayout = FindViewById<LinearLayout>(Resource.Id.pdfPlaceholderLoaderLayout);
                txtBackIcon.Text = "\uf104";
                txtHeading.Text = infoTitle;

                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                // Colours come from strings in Utils; a malformed value makes ParseColor throw
                // into the outer catch.
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtBackIcon.Click += delegate
                {
                    OnBackPressed();
                };

                // A case-insensitive substring test anywhere in the URL, so a wrapper such as
                // "viewer?url=b/doc.PDF" also takes the PDF branch.
                if (ExternalUrl_.ToLower().Contains(".pdf"))
                {
                    // Invisible rather than Gone, so the web layout keeps its space while the PDF
                    // layout sits on top.
                    relative.Visibility = ViewStates.Invisible;
                    pdfRelativeLayout.Visibility = ViewStates.Visible;
                    txtShareIcon = FindViewById<TextView>(Resource.Id.txtShare);
                    txtShareIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtShareIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtShareIcon.Text = "\uf045";
                    txtShareIcon.Click += TxtShareIcon_Click;

                    pdfImage = FindViewById<ImageView>(Resource.Id.infoPdfImageView);
                    pdfPlaceholder = FindViewById<ImageView>(Resource.Id.pdfPlaceholder);
                    pdfPlaceholderText = FindViewById<TextView>(Resource.Id.pdfPlaceholderText);

                    // The loader stays visible until a thumbnail is shown or rendering fails.
                    pdfPlaceholderLoaderLayout.Visibility = ViewStates.Visible;
                    Glide.With(this).Load(Resource.Drawable.transparentBG).Into(pdfPlaceholder);
                    pdfPlaceholderText.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    pdfPlaceholderText.Text = "Loading preview...";

                    pdfIcon = FindViewById<TextView>(Resource.Id.pdfIcon);
                    pdfIcon.SetTextColor(Android.Graphics.Color.ParseColor("#888888"));
                    pdfIcon.Text = "\uf1c1";
                    pdfIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                    pdfLblTxt = FindViewById<TextView>(Resource.Id.pdfText);
                    pdfLblTxt.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                    pdfLblTxt.Text = Resources.GetString(Resource.String.internal_browser_tapbelow_txt);

                    pdfLblSubTxt = FindViewById<TextView>(Resource.Id.pdfSubText);
                    pdfLblSubTxt.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    pdfLblSubTxt.Text = Resources.GetString(Resource.String.internal_browser_webviewnotsupported_txt);

                    // Same path RenderAndCachePdfImage writes to, so a later open of the same item
                    // can reuse the rendered preview.
                    Java.IO.File f = new Java.IO.File(this.CacheDir, CustomCategoryId + ".Webp");

                    // The first callback hides the loader once the cached image appears; the
                    // second renders and caches a new thumbnail when loading fails, for example on
                    // first open when no file exists yet.
                    MyApp.picassoWithCache.Load(f).Into(pdfImage, delegate
                    {
                        pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                    }, delegate
                    {
                        RenderAndCachePdfImage(this, ExternalUrl_);
                    });

                    // Tapping the preview hands the PDF to an external viewer through a chooser.
                    pdfImageLayout.Click += delegate
                    {
                        try
                        {
                            Intent intent = new Intent(Intent.ActionView);
                            // Picks the PDF link out of a wrapper URL. "a/viewer?url=b/doc.pdf"
                            // splits into "a/viewer?" and "b/doc.pdf"; the first lacks ".pdf", so
                            // the second is used. Without "url=" the single piece is the whole
                            // URL, which already contains ".pdf", so index 1 is never read.
                            String[] splitted = ExternalUrl_.Split("url=");
                            String url_ = splitted[0];
                            if (!url_.ToLower().Contains(".pdf"))
                            {
                                url_ = splitted[1];
                            }
                            var uri = Android.Net.Uri.Parse(url_);
                            intent.SetFlags(ActivityFlags.ClearTop);
                            Intent shareIntent = Intent.CreateChooser(intent, "Open Pdf");
                            // The typed data makes the chooser offer apps that handle
                            // application/pdf.
                            intent.SetDataAndType(uri, "application/pdf");
                            shareIntent.PutExtra(Intent.ExtraInitialIntents, intent);
                            StartActivity(shareIntent);
                        }
                        catch (ActivityNotFoundException)
                        {
                            // Only a missing handler is caught here; other exceptions propagate
                            // from the click handler.
                            Toast.MakeText(this, "Error in opening the file", ToastLength.Long).Show();
                        }
                    };
                }
                else
                {
                    // Web mode: the web view and its navigation bar are shown and the PDF layout
                    // is hidden.
                    relative.Visibility = ViewStates.Visible;
                    pdfRelativeLayout.Visibility = ViewStates.Invisible;
                    InformationWebView = FindViewById<WebView>(Resource.Id.information_webView);
                    imgViewBack = FindViewById<ImageView>(Resource.Id.imgViewBack);
                    imgViewForward = FindViewById<ImageView>(Resource.Id.imgViewForward);
                    imgRefresh = FindViewById<ImageView>(Resource.Id.imgRefresh);
                    txtGlobeIcon = FindViewById<TextView>(Resource.Id.txtOpenInBrowser);
                    txtGlobeIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtGlobeIcon.Text = "\uf08e";

                    InformationWebView.Tag = "webview";
                    // JavaScript and DOM storage are enabled, and built-in zoom with overview mode
                    // and a wide viewport makes pages open fitted to the screen width while
                    // staying zoomable.
                    InformationWebView.Settings.JavaScriptEnabled = true;
                    InformationWebView.Settings.SupportZoom();
                    InformationWebView.Settings.SetAppCacheEnabled(true);
                    InformationWebView.Settings.DomStorageEnabled = true;
                    InformationWebView.ZoomOut();
                    InformationWebView.ZoomIn();

                    InformationWebView.Settings.BuiltInZoomControls = true;
                    InformationWebView.Settings.LoadWithOverviewMode = true;
                    InformationWebView.Settings.UseWideViewPort = true;
                    // Strictly greater, so compatibility mode for mixed HTTP/HTTPS content is set
                    // only from the release after Lollipop onward.
                    if (Build.VERSION.SdkInt > BuildVersionCodes.Lollipop)
                    {
                        InformationWebView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
                    }
                    InformationWebView.Settings.SetPluginState(WebSettings.PluginState.On);
                    var pluginState = InformationWebView.Settings.GetPluginState();
                    InformationWebView.LoadUrl(ExternalUrl_);

                    // The client gets the three icons so it can switch their images on each page
                    // start and finish; its IsLoading flag drives the refresh button below.
                    var webViewClient = new MonkeyWebViewClient(this, imgViewBack, imgViewForward, imgRefresh);
                    InformationWebView.SetWebViewClient(webViewClient);

                    mWebChromeClient = new ActivityWebChromeClient(this);
                    InformationWebView.SetWebChromeClient(mWebChromeClient);

                    // Back and forward move only when the web view has history; whether the icons
                    // look enabled is handled by the client.
                    imgViewBack.Click += delegate
                    {
                        if (InformationWebView.CanGoBack())
                        {
                            InformationWebView.GoBack();
                        }
                    };

                    imgViewForward.Click += delegate
                    {
                        if (InformationWebView.CanGoForward())
                        {
                            InformationWebView.GoForward();
                        }
                    };
                    // One button serves as both stop and reload, based on IsLoading, which
                    // OnPageStarted sets and OnPageFinished clears.
                    imgRefresh.Click += delegate
                    {
                        if (webViewClient.IsLoading)
                        {
                            InformationWebView.StopLoading();
                        }
                        else
                        {
                            InformationWebView.Reload();
                        }
                    };

                    txtGlobeIcon.Click += delegate
                    {
                        Uri uri;
                        if (Uri.TryCreate(ExternalUrl_, UriKind.Absolute, out uri)
                                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                        {
                            var request = System.Web.HttpUtility.ParseQueryString(uri.Query);
                            if (request["url"] != null)
                            {
                                ExternalUrl_ = request["url"];
                            }
                        }
                        /////// available actions ////////
                        var share = new Intent(Intent.ActionSend);
                        share.PutExtra(Intent.ExtraText, ExternalUrl_);
                        share.SetType("text/plain");

                        var browser = new Intent(Intent.ActionView, Android.Net.Uri.Parse(ExternalUrl_));
                        var chooserIntent = Intent.CreateChooser(share, "Share");
                        chooserIntent.PutExtra(Intent.ExtraInitialIntents, new[] { browser });
                        StartActivity(chooserIntent);
                    };
                }
            }
            catch (Exception ex)
            {
                // Catches any setup failure (null extras, missing views, bad colour strings) and
                // shows its message briefly.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        // Handles only the chrome client's request code; anything else goes to the base class. Any
        // single Denied result counts as a refusal, and an empty result array counts as accepted
        // because the loop never runs.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == ActivityWebChromeClient.PERMISSION_REQUEST)
            {
                bool permissionAccepted = true;
                foreach (var grantResult in grantResults)
                {
                    if (grantResult == Android.Content.PM.Permission.Denied)
                    {
                        permissionAccepted = false;
                    }
                }

                if (permissionAccepted)
                {
                    // The pending web view, callback and chooser parameters are read from static
                    // fields on WebviewActivity, not from this activity's own web view.
                    mWebChromeClient.PerformWebOpertation(WebviewActivity._webView, WebviewActivity._filePathCallback, WebviewActivity._fileChooserParams);
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.permission_error_msg), ToastLength.Short).Show();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }
        // Returns a file-chooser result to the web page. From Lollipop on, the multi-Uri callback
        // in file_path is used; on older versions, the single-Uri callback in file_data is used.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Android.Net.Uri[] results = null;
                /*-- if file request cancelled; exited camera. we need to send null value to make future attempts workable --*/
                if (resultCode == Result.Canceled)
                {
                    ActivityWebChromeClient.file_path.OnReceiveValue(null);
                    return;
                }
                /*-- continue if response is positive --*/
                if (resultCode == Result.Ok)
                {
                    // Results for other request codes leave results null, and the callback below
                    // still receives that null.
                    if (requestCode == ActivityWebChromeClient.file_req_code)
                    {
                        if (null == ActivityWebChromeClient.file_path) return;
                        ClipData clipData;
                        string stringData;
                        try
                        {
                            // data can be null when the camera wrote straight to picUri; reading
                            // it then throws, and both values fall back to null, which selects the
                            // camera branch.
                            clipData = data.ClipData;
                            stringData = data.DataString;
                        }
                        catch (System.Exception)
                        {
                            clipData = null;
                            stringData = null;
                        }

                        // No returned data but a pending camera Uri means a photo was taken, so
                        // that Uri is the single result.
                        if (ActivityWebChromeClient.picUri != null && stringData == null && clipData == null)
                        {
                            results = new Android.Net.Uri[] { ActivityWebChromeClient.picUri };
                        }
                        else
                        {
                            // ClipData carries a multi-selection, one Uri per item; otherwise the
                            // single DataString is parsed.
                            if (clipData != null)
                            {
                                results = new Android.Net.Uri[clipData.ItemCount];
                                for (int i = 0; i < clipData.ItemCount; ++i)
                                {
                                    var item = clipData.GetItemAt(i);
                                    results[i] = item.Uri;
                                }
                            }
                            else
                            {
                                results = new Android.Net.Uri[] { Android.Net.Uri.Parse(stringData) };
                            }
                        }
                    }
                }
                // Unless returned early above, the callback is always answered and then cleared,
                // so the next chooser request starts from a fresh callback.
                ActivityWebChromeClient.file_path.OnReceiveValue(results);
                ActivityWebChromeClient.file_path = null;
            }
            else
            {
                if (requestCode == ActivityWebChromeClient.file_req_code)
                {
                    if (null == ActivityWebChromeClient.file_data) return;
                    // Null when there is no data or the result is not Ok, which tells the page
                    // that nothing was chosen.
                    Android.Net.Uri result = data == null || resultCode != Result.Ok ? null : data.Data;
                    ActivityWebChromeClient.file_data.OnReceiveValue(result);
                    ActivityWebChromeClient.file_data = null;
                }
            }
        }

        // Share button for PDF mode. Option index 2 is Cancel and does nothing; 0 sends the link
        // as plain text, and 1 opens it for viewing. Both go through a chooser after the same
        // "url" unwrapping as the web-mode globe button.
        private void TxtShareIcon_Click(object sender, EventArgs e)
        {
            string[] options = new string[] { "Share", "Open in Browser", "Cancel" };
            // Uses the two-argument builder overload, which takes a theme argument.
            AlertDialog.Builder alert = new AlertDialog.Builder(this, 3); //3- dialog theme
            alert.SetTitle("Select action");
            alert.SetItems(options, (innersender, innerargs) =>
            {
                if (innerargs.Which == 2)
                {
                    return;
                }
                Uri uri;
                if (Uri.TryCreate(ExternalUrl_, UriKind.Absolute, out uri)
                        && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    var request = System.Web.HttpUtility.ParseQueryString(uri.Query);
                    if (request["url"] != null)
                    {
                        ExternalUrl_ = request["url"];
                    }
                }
                var intent = new Intent();
                if (innerargs.Which == 0)
                {
                    intent.SetAction(Intent.ActionSend);
                    intent.PutExtra(Intent.ExtraText, ExternalUrl_);
                    intent.SetType("text/plain");
                }
                if (innerargs.Which == 1)
                {
                    intent.SetAction(Intent.ActionView);
                    intent.SetData(Android.Net.Uri.Parse(ExternalUrl_));
                }
                StartActivity(Intent.CreateChooser(intent, "Share"));
            });
            alert.Show();
        }
        // Releases the PDF renderer, descriptor and page when the activity stops; close errors are
        // ignored so base.OnStop still runs.
        protected override void OnStop()
        {
            try
            {
                if (pdfRenderer != null)
                    pdfRenderer.Close();
                if (parcelFileDescriptor != null)
                    parcelFileDescriptor.Close();
                if (currentPage != null)
                    currentPage.Close();
            }
            catch (Exception)
            {
            }
            base.OnStop();
        }
        // The attribute and the lock guard only the call to Task.Run; the download and render run
        // afterwards on a thread-pool thread, and UI work is posted back to the main thread.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void RenderAndCachePdfImage(Android.Content.Context context, String externalUrl)
        {
            lock (this)
            {
                try
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                        // The same "url=" split as the preview click handler, choosing the part
                        // that contains ".pdf".
                        var links = externalUrl.Split("url=");
                        // Descargar fichero y guardar en cache
                        if (links != null && links.Count() > 0)
                        {
                            string url_ = links[0];
                            string imageName = string.Empty;

                            if (!url_.ToLower().Contains(".pdf"))
                            {
                                url_ = links[1];
                            }
                            // The temporary file name is the last "/" segment of the full input
                            // URL, e.g. "x/files/doc.pdf" gives "doc.pdf".
                            imageName = externalUrl.Split("/").Last();
                            Java.IO.File pdfFileName = new Java.IO.File(context.CacheDir, imageName);

                            // Opens a connection and copies the whole response body into memory
                            // before writing it to the cache file.
                            Java.Net.URLConnection cn = new Java.Net.URL(url_).OpenConnection();
                            await cn.ConnectAsync();
                            Stream stream = cn.InputStream;
                            Java.IO.FileOutputStream os = new Java.IO.FileOutputStream(pdfFileName);
                            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream))
                            {
                                using (MemoryStream memstream = new MemoryStream())
                                {
                                    streamReader.BaseStream.CopyTo(memstream);
                                    byte[] buf = memstream.ToArray();
                                    await os.WriteAsync(buf);
                                }
                            }
                            stream.Close();
                            os.Close();
                            // The renderer reads the PDF from the downloaded file through a
                            // read-only descriptor.
                            parcelFileDescriptor = ParcelFileDescriptor.Open(pdfFileName, ParcelFileMode.ReadOnly);
                            if (parcelFileDescriptor != null)
                            {
                                pdfRenderer = new PdfRenderer(parcelFileDescriptor);
                                if (pdfRenderer != null)
                                {
                                    // close the last page before opening another one
                                    if (currentPage != null)
                                    {
                                        currentPage.Close();
                                    }
                                    // PdfRenderer.Page class allows us to open a page in the PDF
                                    currentPage = pdfRenderer.OpenPage(0);
                                    // create a new Bitmap with the width and height of the Pdf page
                                    Bitmap bitmap = Bitmap.CreateBitmap(currentPage.Width, currentPage.Height, Bitmap.Config.Argb8888);
                                    // With null clip and transform, the whole page is drawn to
                                    // fill the bitmap.
                                    currentPage.Render(bitmap, null, null, PdfRenderMode.ForDisplay);

                                    Java.IO.File imgFile = new Java.IO.File(context.CacheDir, CustomCategoryId + ".Webp");
                                    // WebP at quality 25, written to the same "<id>.Webp" path
                                    // OnCreate looks up.
                                    using (FileStream fileStream = new FileStream(imgFile.Path, FileMode.OpenOrCreate))
                                    {
                                        await bitmap.CompressAsync(Bitmap.CompressFormat.Webp, 25, fileStream);
                                        fileStream.Close();
                                    }
                                    // View changes must run on the main thread. DeleteOnExit
                                    // schedules removal when the Java VM exits, so the thumbnail
                                    // is reused only while the process lives.
                                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                    {
                                        pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;

                                        MyApp.picassoWithCache.Load(imgFile).Into(pdfImage);

                                        imgFile.DeleteOnExit();
                                    });
                                }
                            }
                            // Only the thumbnail is kept; the downloaded PDF is removed after
                            // rendering.
                            pdfFileName.Delete();
                        }
                        }
                        catch (Exception)
                        {
                            // Any download, parse or render failure hides the loader and shows a
                            // toast, posted to the UI thread because this runs on a pool thread.
                            RunOnUiThread(() =>
                            {
                                pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                                Toast.MakeText(this, "pdf url not parsed correctly.", ToastLength.Long).Show();
                            });
                        }
                    });
                }
                catch (Exception ee) { Toast.MakeText(this, "pdf url not parsed correctly.", ToastLength.Long).Show(); }
            }
        }

        // Mirrors page navigation into the bar icons and tracks whether a load is in progress.
        private class MonkeyWebViewClient : WebViewClient
        {
            private ImageView _imgViewBack, _imgViewForward, _imgRefresh;
            Android.Content.Context context;
            /// <summary>
            /// Read by the refresh button to choose between stopping and reloading.
            /// </summary>
            public bool IsLoading;

            public MonkeyWebViewClient(Android.Content.Context context, ImageView imgViewBack, ImageView imgViewForward, ImageView imgRefresh)
            {
                _imgViewBack = imgViewBack;
                _imgViewForward = imgViewForward;
                _imgRefresh = imgRefresh;

                this.context = context;
            }

            /// <summary>
            /// While loading, the refresh icon turns into a stop icon, and the arrows show enabled
            /// or disabled images from the current history. Errors are swallowed so icon updates
            /// never break page loading.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                try
                {
                    _imgRefresh.SetImageResource(Resource.Drawable.close_sml);
                    if (view.CanGoBack())
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.ic_arrow_left);
                    }
                    else
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.ic_arrow_left_disabled);
                    }
                    if (view.CanGoForward())
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.ic_arrow_right);
                    }
                    else
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.ic_arrow_right_disabled);
                    }
                    IsLoading = true;
                    Console.WriteLine("OnPageStarted");
                }
                catch (Exception) { }
            }
            /// <summary>
            /// Restores the reload icon, clears IsLoading and injects a script that rewrites the
            /// first viewport meta tag to allow zooming up to 10x. If a page has no element named
            /// viewport, the script fails inside the page and nothing changes.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                try
                {
                    _imgRefresh.SetImageResource(Resource.Drawable.reload);
                    if (view.CanGoBack())
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.ic_arrow_left);
                    }
                    else
                    {
                        _imgViewBack.SetImageResource(Resource.Drawable.ic_arrow_left_disabled);
                    }
                    if (view.CanGoForward())
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.ic_arrow_right);
                    }
                    else
                    {
                        _imgViewForward.SetImageResource(Resource.Drawable.ic_arrow_right_disabled);
                    }
                    IsLoading = false;
                    string javascriptt = "javascript:document.getElementsByName('viewport')[0].setAttribute('content', 'initial-scale=1.0,maximum-scale=10.0');";
                    view.LoadUrl(javascriptt);
                    Console.WriteLine("OnPageFinished");
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Returning true keeps a URL out of the web view. Any scheme with "://" other than
            /// http/https (such as msteams) goes to an app that can handle it, or a toast appears
            /// when none can. Forms without "://", like mailto: or tel:, are not matched here.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://") && url.Contains("://"))
                {
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    if (intent.ResolveActivity(context.PackageManager) != null)
                    {
                        context.StartActivity(intent);
                    }
                    else
                    {
                        Toast.MakeText(context, context.Resources.GetString(Resource.String.noBrowser), ToastLength.Short).Show();
                    }
                    return true;
                }

                if (url.ToString().StartsWith("https://play.google.com/store/apps/details?id"))
                {
                    // A store details link ending in "?id=com.a.b&hl=en" gives package "com.a.b",
                    // which is reopened through the market scheme so a store app can handle it.
                    string packageId = url.ToString().Split("?id=")[1].Split("&")[0];
                    var uri = "market://details?id=" + packageId;
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
                    if (intent.ResolveActivity(context.PackageManager) != null)
                    {
                        context.StartActivity(intent);
                    }
                    else
                    {
                        Toast.MakeText(context, context.Resources.GetString(Resource.String.noBrowser), ToastLength.Short).Show();
                    }
                    return true;
                }

                // Ordinary http/https pages load inside the web view itself.
                return false;
            }

        }

        // Back always closes the activity with a slide animation; web history is reached only
        // through the arrow buttons.
        public override void OnBackPressed()
        {
            this.Finish();
            this.OverridePendingTransition(Resource.Animation.slide_in_left_anim, Resource.Animation.slide_out_right_anim);
        }
    }
}
