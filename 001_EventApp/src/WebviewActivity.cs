/*
 * Shows one URL from the launching intent, either as a browsable page in a WebView or, when the
 * URL mentions a PDF, as a tappable preview image of its first page. For PDFs, OnCreate first
 * tries a WebP thumbnail cached under the brand id. If that load fails, RenderAndCachePdfImage
 * downloads the file on a background task, renders page one with the platform PdfRenderer, writes
 * the thumbnail and shows it on the main thread. For web pages, the nested WebViewClient keeps the
 * back, forward and refresh icons and the isPageLoading flag in step with navigation, and hands
 * some URLs to other apps. Downloads and file-chooser results wait on permission or activity
 * results, so their arguments are kept in fields for the later callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Bumptech.Glide;
using EventApp.HelperClasses;
using static Android.Views.View;
using Button = Android.Widget.Button;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using FileInputStream = Java.IO.FileInputStream;
using FileOutputStream = Java.IO.FileOutputStream;
using InputStream = Java.IO.InputStream;
using EventApp.CustomAndHud;
using AndroidX.Core.App;
using Uri = Android.Net.Uri;
using System.Text.RegularExpressions;
using System.IO;
using Device = Xamarin.Forms.Device;

namespace EventApp
{
    /// <summary>
    /// Declaring orientation and screen-size changes means rotation does not recreate the activity,
    /// so the WebView keeps its loaded page and history and OnCreate does not rerun.
    /// </summary>
    [Activity(Label = "", HardwareAccelerated = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class WebviewActivity : Activity, IDownloadListener
    {
        /// <summary>
        /// Request code passed to RequestPermissions in OnDownloadStart and matched in
        /// OnRequestPermissionsResult to resume a download that was waiting on storage permission.
        /// </summary>
        public static int DOWNLOAD_PERMISSION_REQUEST = 4;

        /// <summary>
        /// relative holds the web browsing UI and pdfRelativeLayout holds the PDF preview UI;
        /// OnCreate makes exactly one of the two visible.
        /// </summary>
        private RelativeLayout RelativeTopNav, relative, pdfRelativeLayout, pdfImageLayout;
        /// <summary>
        /// Assigned only in the web-page branch of OnCreate, so it stays null in PDF mode; OnPause
        /// and OnResume check for that.
        /// </summary>
        public WebView InformationWebView;
        public ImageView imgViewBack, imgViewForward, imgRefresh;
        public ImageView pdfImage, pdfPlaceholder;
        /// <summary>
        /// The PDF label and placeholder views are looked up only in the PDF branch; the back,
        /// share and heading views are set up in both modes.
        /// </summary>
        TextView txtBackIcon, txtShareIcon, pdfPlaceholderText, pdfIcon, pdfLblTxt, pdfLblSubTxt;
        /// <summary>
        /// Holds the URL after scheme normalisation and PDF adjustment; the share dialog may
        /// overwrite it with the value of its url query parameter.
        /// </summary>
        string textUrl;
        /// <summary>
        /// Static so the nested WebViewClient can set the heading from the page title without an
        /// activity reference; every instance shares it, so the most recently created activity owns
        /// it.
        /// </summary>
        private static TextView txtHeading;
        /// <summary>
        /// Also static for the nested client, which only uses the page title as the heading when
        /// this value is empty.
        /// </summary>
        private static string txtTitle;
        /// <summary>
        /// Forms the thumbnail cache name brandId + ".Webp", used both by the cache lookup in
        /// OnCreate and by the writer in RenderAndCachePdfImage.
        /// </summary>
        string brandId;
        string activityName;
        /// <summary>
        /// Set true in OnPageStarted and false in OnPageFinished; the refresh button uses it to
        /// choose between stopping and reloading.
        /// </summary>
        bool isPageLoading;

        LinearLayout pdfPlaceholderLoaderLayout;

        /// <summary>
        /// Handles opened by the background render in RenderAndCachePdfImage and closed in OnStop,
        /// so the PDF file is not held open after the activity leaves the screen.
        /// </summary>
        ParcelFileDescriptor parcelFileDescriptor;
        Android.Graphics.Pdf.PdfRenderer pdfRenderer;
        Android.Graphics.Pdf.PdfRenderer.Page currentPage;
        private ActivityWebChromeClient mWebChromeClient;
        /// <summary>
        /// Read in OnRequestPermissionsResult so the web chooser operation can be retried with the
        /// same WebView, callback and parameters once camera permission is granted.
        /// </summary>
        public static WebView _webView;
        public static IValueCallback _filePathCallback;
        public static WebChromeClient.FileChooserParams _fileChooserParams;

        /// <summary>
        /// Kept from OnDownloadStart because the permission result callback does not carry the
        /// download arguments; OnRequestPermissionsResult reads them back to start the download.
        /// </summary>
        string dowwnloadurl;
        string dowwnloaduserAgent;
        string dowwnloadcontentDisposition;
        string dowwnloadmimetype;


        /// <summary>
        /// Reads the intent extras, styles the top bar, then picks PDF preview mode or web mode
        /// from the URL. Any exception in setup becomes a short toast of its message, and the
        /// activity stays open.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_webview);
            Util.StatusBarColor(this);

            try
            {
                // A missing textUrl extra makes Regex.Replace throw, which the catch below turns
                // into a toast.
                textUrl = Intent.GetStringExtra("textUrl");
                txtTitle = Intent.GetStringExtra("textTitle");
                brandId = Intent.GetStringExtra("BrandId");
                activityName = Intent.GetStringExtra("activityName");

                textUrl = Regex.Replace(textUrl, "http://", "http://", RegexOptions.IgnoreCase);
                textUrl = Regex.Replace(textUrl, "https://", "https://", RegexOptions.IgnoreCase);

                relative = FindViewById<RelativeLayout>(Resource.Id.relative);
                pdfRelativeLayout = FindViewById<RelativeLayout>(Resource.Id.pdfRelativeLayout);
                pdfPlaceholderLoaderLayout = FindViewById<LinearLayout>(Resource.Id.pdfPlaceholderLoaderLayout);
                pdfImageLayout = FindViewById<RelativeLayout>(Resource.Id.pdfImageLayout);

                // Runs after scheme normalisation, and its result is what the ".pdf" test below
                // inspects.
                textUrl = Utils.AdjustPdfUrl(textUrl);

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtShareIcon = FindViewById<TextView>(Resource.Id.txtShareIcon);

                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

                if (!string.IsNullOrEmpty(txtTitle))
                {
                    txtHeading.Text = txtTitle;
                }

                // Icon-font glyph codes; they only show correctly because the icon typeface is
                // applied below.
                txtBackIcon.Text = "\uf104";
                txtShareIcon.Text = "\uf045";

                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

                txtShareIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                // The top bar colours come from shared strings in Utils, and Color.ParseColor
                // throws on a malformed value, which ends setup through the catch.
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));

                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                txtShareIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                txtBackIcon.Click += delegate
                {
                    OnBackPressed();
                };

                // The test is a substring match on the lowercased URL, so ".pdf" anywhere,
                // including inside a query parameter, selects preview mode.
                if (textUrl.ToLower().Contains(".pdf"))
                {
                    relative.Visibility = ViewStates.Invisible;
                    pdfRelativeLayout.Visibility = ViewStates.Visible;

                    pdfImage = FindViewById<ImageView>(Resource.Id.pdfImage);
                    pdfPlaceholder = FindViewById<ImageView>(Resource.Id.pdfPlaceholder);
                    pdfPlaceholderText = FindViewById<TextView>(Resource.Id.pdfPlaceholderText);

                    // The loader stays visible until the cached image loads or the background
                    // render finishes or fails; each of those paths hides it.
                    pdfPlaceholderLoaderLayout.Visibility = ViewStates.Visible;

                    Glide.With(this).Load(Resource.Drawable.ui_loader).Into(pdfPlaceholder);
                    pdfPlaceholderText.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    pdfPlaceholderText.Text = "Loading preview...";

                    pdfIcon = FindViewById<TextView>(Resource.Id.pdfIcon);
                    pdfIcon.SetTextColor(Color.ParseColor("#888888"));
                    pdfIcon.Text = "\uf1c1";
                    pdfIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                    pdfLblTxt = FindViewById<TextView>(Resource.Id.pdfLblTxt);
                    pdfLblTxt.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                    pdfLblTxt.Text = Resources.GetString(Resource.String.txtPdfBtn);

                    pdfLblSubTxt = FindViewById<TextView>(Resource.Id.pdfLblSubTxt);
                    pdfLblSubTxt.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    pdfLblSubTxt.Text = Resources.GetString(Resource.String.txtPdfSubBtn);

                    // Same name that RenderAndCachePdfImage writes, so a PDF rendered once for
                    // this brand id loads from cache on later visits without downloading.
                    var file = new File(this.CacheDir, brandId + ".Webp");

                    // The success callback just hides the loader; the error callback, which also
                    // runs when no cached file exists yet, starts the download and render.
                    MyApp.picassoWithCache.Load(file).Into(pdfImage, () =>
                    {
                        pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                    }, () =>
                    {
                        RenderAndCachePdfImage(this, textUrl);
                    });

                    pdfImageLayout.Click += delegate
                    {
                        try
                        {
                            Intent intent = new Intent(Intent.ActionView);
                            var pdfUrl = textUrl.Split("url=", StringSplitOptions.None);
                            var strPdfUrl = pdfUrl[0];
                            if (!strPdfUrl.ToLower().Contains(".pdf"))
                            {
                                strPdfUrl = pdfUrl[1];
                            }

                            var uri = Android.Net.Uri.Parse(strPdfUrl);

                            intent.SetFlags(ActivityFlags.ClearTop);
                            // The chooser wraps the same intent object, so the data and type set
                            // on the next line are in place before StartActivity runs.
                            Intent intentt = Intent.CreateChooser(intent, "Open Pdf");
                            intent.SetDataAndType(uri, "application/pdf");
                            intentt.PutExtra(Intent.ExtraInitialIntents, intent);
                            StartActivity(intentt);
                        }
                        catch (ActivityNotFoundException)
                        {
                            Toast.MakeText(this, "Error in opening the file", ToastLength.Long).Show();
                        }
                    };
                }
                else
                {
                    if (!textUrl.StartsWith("http://") && !textUrl.StartsWith("https://") && !textUrl.Contains("://"))
                    {
                        textUrl = string.Format("http://{0}", textUrl);
                    }

                    if (!textUrl.StartsWith("http://") && !textUrl.StartsWith("https://") && textUrl.Contains("://"))
                    {
                        Intent intent = new Intent(Intent.ActionView, Uri.Parse(textUrl));
                        if (intent.ResolveActivity(PackageManager) != null)
                        {
                            StartActivity(intent);
                            Finish();
                            return;
                        }

                        Toast.MakeText(this, Resources.GetString(Resource.String.app_not_found), ToastLength.Short).Show();
                        Finish();
                        return;
                    }

                    // The loading overlay stays up until MonkeyWebViewClient2.OnPageFinished
                    // dismisses it.
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_loading));


                    relative.Visibility = ViewStates.Visible;
                    pdfRelativeLayout.Visibility = ViewStates.Invisible;

                    InformationWebView = FindViewById<WebView>(Resource.Id.informationwebview);
                    imgViewBack = FindViewById<ImageView>(Resource.Id.imgViewBack);
                    imgViewForward = FindViewById<ImageView>(Resource.Id.imgViewForward);
                    imgRefresh = FindViewById<ImageView>(Resource.Id.imgRefresh);

                    InformationWebView.Settings.DomStorageEnabled = true;
                    // JavaScript must stay enabled for the viewport script injected in
                    // OnPageFinished to have any effect.
                    InformationWebView.Settings.JavaScriptEnabled = true;
                    InformationWebView.Settings.BuiltInZoomControls = true;
                    InformationWebView.Settings.LoadWithOverviewMode = true;
                    InformationWebView.Settings.UseWideViewPort = true;




                    InformationWebView.LoadUrl(textUrl);

                    InformationWebView.SetWebViewClient(new MonkeyWebViewClient2(this, imgViewBack, imgViewForward, imgRefresh));


                    mWebChromeClient = new ActivityWebChromeClient(this);
                    InformationWebView.SetWebChromeClient(mWebChromeClient);
                    InformationWebView.SetDownloadListener(this);
                    InformationWebView.Settings.LoadWithOverviewMode = true;
                    InformationWebView.Settings.UseWideViewPort = true;
 
                    // Compatibility mode lets an https page load some http subresources the
                    // WebView would otherwise block.
                    if ((int)Android.OS.Build.VERSION.SdkInt > 21)
                    {
                        InformationWebView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
                    }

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



                    // While a page is loading the refresh icon shows a close image (set in
                    // OnPageStarted), so the same button acts as stop; otherwise it reloads.
                    imgRefresh.Click += delegate
                    {
                        if (isPageLoading)
                            InformationWebView.StopLoading();
                        else
                            InformationWebView.Reload();
                    };
                }

                // The share menu is wired in both modes. Index 0 shares the URL as text, 1 opens
                // it in another app, and 2 cancels.
                txtShareIcon.Click += delegate
                {
                    string[] items = { "Share", "Open in Browser", "Cancel" };
                    Android.App.AlertDialog.Builder b = new Android.App.AlertDialog.Builder(this, Android.App.AlertDialog.ThemeHoloLight);
                    b.SetTitle("Select action");
                    b.SetItems(items, (innersender, innerargs) =>
                    {
                        if (innerargs.Which == 2)
                            return;
                        System.Uri result;
                        if (System.Uri.TryCreate(textUrl, UriKind.Absolute, out result)
                             && (result.Scheme == System.Uri.UriSchemeHttp || result.Scheme == System.Uri.UriSchemeHttps))
                        {
                            var nvc = HttpUtility.ParseQueryString(result.Query);

                            if (nvc["url"] != null)
                            {
                                textUrl = nvc["url"];
                            }

                        }
                        Intent intent = new Intent();
                        if (innerargs.Which == 0)
                        {
                            intent.SetAction(Android.Content.Intent.ActionSend);
                            intent.PutExtra(Intent.ExtraText, textUrl);
                            intent.SetType("text/plain");

                        }
                        if (innerargs.Which == 1)
                        {
                            intent.SetAction(Intent.ActionView);
                            intent.SetData(Android.Net.Uri.Parse(textUrl));
                        }
                        // Both actions go through a chooser so the user picks the target app even
                        // when there is a default.
                        StartActivity(Intent.CreateChooser(intent, "Share"));
                    });
                    b.Show();
                };
            }
            catch (Exception pExec)
            {
                Toast.MakeText(this, pExec.Message, ToastLength.Short).Show();
            }

            // Runs after the try block, so the flag is set even when setup failed.
            InformationActivity.isBackFromDetails = true;
        }

        /// <summary>
        /// Releases the PDF renderer resources created by the background render; errors while
        /// closing are swallowed so base.OnStop is still reached.
        /// </summary>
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

        /// <summary>
        /// Public wrapper so other code holding this activity can close it.
        /// </summary>
        public void finishactivity()
        {
            Finish();
        }

        /// <summary>
        /// Both the Synchronized attribute and lock(this) are held only while the background task
        /// is scheduled; the download and render run on a thread-pool thread after the lock is
        /// released.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void RenderAndCachePdfImage(Context context, string externalUrl)
        {
            lock (this)
            {
                try
                {
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        try
                        {
                        // Same split rule as the click handler: take the part before "url=" unless
                        // it lacks ".pdf", then take the part after it.
                        var parseURI = externalUrl.Split("url=", StringSplitOptions.None);
                        if (parseURI != null && parseURI.Count() > 0)
                        {
                            var pdfUrl = parseURI[0];
                            var fileName = string.Empty;
                            if (!pdfUrl.ToLower().Contains(".pdf"))
                            {
                                pdfUrl = parseURI[1];
                            }

                            fileName = externalUrl.Split("/", StringSplitOptions.None).Last();

                            File pdfFileName = new File(context.CacheDir, fileName);

                            var cn = new Java.Net.URL(pdfUrl).OpenConnection();
                            await cn.ConnectAsync();

                            System.IO.Stream stream = cn.InputStream;

                            FileOutputStream os = new FileOutputStream(pdfFileName);

                            // The whole response body is buffered in memory and then written to
                            // the cache file in one call, so memory use grows with the PDF size.
                            using (var streamReader = new StreamReader(stream))
                            using (var memstream = new MemoryStream())
                            {
                                streamReader.BaseStream.CopyTo(memstream);
                                byte[] bin = memstream.ToArray();

                                await os.WriteAsync(bin);
                            }

                            stream.Close();
                            os.Close();

                            // PdfRenderer needs a seekable file descriptor, which is why the PDF
                            // is written to disk first instead of being rendered from the network
                            // stream.
                            parcelFileDescriptor = ParcelFileDescriptor.Open(pdfFileName, ParcelFileMode.ReadOnly);
                            if (parcelFileDescriptor != null)
                            {
                                pdfRenderer = new Android.Graphics.Pdf.PdfRenderer(parcelFileDescriptor);
                                if (pdfRenderer != null)
                                {
                                    // Closes the page from an earlier render before opening a new
                                    // one, since PdfRenderer allows only one open page at a time.
                                    if (currentPage != null)
                                        currentPage.Close();

                                    currentPage = pdfRenderer.OpenPage(0);

                                    // The bitmap takes the page's own width and height with no
                                    // scaling, and ARGB_8888 gives four bytes per pixel, so a 600
                                    // by 800 page needs about 1.9 MB.
                                    Bitmap _bitmap = Bitmap.CreateBitmap(currentPage.Width, currentPage.Height, Bitmap.Config.Argb8888);
                                    currentPage.Render(_bitmap, null, null, Android.Graphics.Pdf.PdfRenderMode.ForDisplay);

                                    File imgFile = new File(context.CacheDir, brandId + ".Webp");
                                    System.IO.FileStream fileStream = new System.IO.FileStream(imgFile.Path, FileMode.OpenOrCreate);
                                    // WebP at quality 25 keeps the cached thumbnail small; this
                                    // file is what OnCreate loads on later visits.
                                    await _bitmap.CompressAsync(Bitmap.CompressFormat.Webp, 25, fileStream);
                                    fileStream.Close();

                                    // View changes must run on the UI thread, and this code is
                                    // still on the background task.
                                    Device.BeginInvokeOnMainThread
                                    (
                                        () =>
                                        {
                                            pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;

                                            MyApp.picassoWithCache.Load(imgFile).Into(pdfImage);
                                            // Only marks the thumbnail for deletion when the
                                            // runtime exits, so it stays usable as a cache while
                                            // the process lives.
                                            imgFile.DeleteOnExit();
                                        }
                                    );
                                }
                            }

                            // The downloaded PDF is deleted once the thumbnail is written; only
                            // the WebP copy is kept.
                            pdfFileName.Delete();
                        }
                        }
                        catch (Exception)
                        {
                            // Any failure in download, parse or render hides the loader and shows
                            // a toast from the UI thread, leaving the tappable label in place.
                            RunOnUiThread(() =>
                            {
                                pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                                Toast.MakeText(this, "pdf url not parsed correctly.", ToastLength.Long).Show();
                            });
                        }
                    });
                }
                catch (Exception)
                {
                    // Catches only failures while scheduling the task; errors inside the task are
                    // handled by the inner catch.
                    Toast.MakeText(this, "pdf url not parsed correctly.", ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// Forwards lifecycle calls so the WebView pauses and resumes its work with the activity;
        /// in PDF mode there is no WebView and nothing is forwarded.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (InformationWebView != null)
                InformationWebView.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (InformationWebView != null)
                InformationWebView.OnResume();
        }

        /// <summary>
        /// When launched from SetAppThemeActivity, back opens a new instance of that screen without
        /// finishing this one; otherwise the activity finishes with a slide-right transition.
        /// </summary>
        public override void OnBackPressed()
        {
            if (activityName != null && !string.IsNullOrEmpty(activityName) && activityName == "SetAppThemeActivity")
            {
                Intent intent = new Intent(this, typeof(SetAppThemeActivity));
                StartActivity(intent);
            }
            else
            {

                Finish();

                OverridePendingTransition(Resource.Animation.slide_right_in, Resource.Animation.slide_right_out);
            }
        }

        /// <summary>
        /// Delivers file-chooser or camera results back to the WebView's pending upload callback
        /// held in ActivityWebChromeClient. API 21 and above use the multi-URI callback; older
        /// versions use the single-URI one.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Android.Net.Uri[] results = null;
                // A cancelled chooser must still answer the callback with null, otherwise the page
                // cannot open another chooser.
                if (resultCode == Result.Canceled)
                {
                    ActivityWebChromeClient.file_path.OnReceiveValue(null);
                    return;
                }
                if (resultCode == Result.Ok)
                {
                    if (requestCode == ActivityWebChromeClient.file_req_code)
                    {

                        if (ActivityWebChromeClient.file_path == null)
                            return;

                        ClipData clipData;
                        string dataString;
                        // Reading from a null data intent throws, and the catch treats that the
                        // same as an empty result.
                        try
                        {

                            clipData = data.ClipData;
                            dataString = data.DataString;

                        }
                        catch (Exception)
                        {
                            clipData = null;
                            dataString = null;
                        }

                        // No data and no clip data with a saved picUri means a camera capture,
                        // whose output went to that URI instead of coming back in the intent.
                        if (dataString == null && clipData == null && ActivityWebChromeClient.picUri != null)
                        {
                            results = new Android.Net.Uri[] { ActivityWebChromeClient.picUri };
                        }
                        else
                        {
                            // Clip data is present when several files were picked; each item's URI
                            // goes into the array in order.
                            if (clipData != null)
                            {
                                results = new Android.Net.Uri[clipData.ItemCount];
                                for (int i = 0; i < clipData.ItemCount; i++)
                                {
                                    results[i] = clipData.GetItemAt(i).Uri;
                                }
                            }
                            else
                            {
                                results = new[] { Android.Net.Uri.Parse(dataString) };
                            }
                        }
                    }
                }
                // Reached with results still null for any non-OK result or other request code; the
                // callback is answered and then cleared so it is not used twice.
                ActivityWebChromeClient.file_path.OnReceiveValue(results);
                ActivityWebChromeClient.file_path = null;
                return;
            }
            else
            {
                if (requestCode == ActivityWebChromeClient.file_req_code)
                {
                    if (ActivityWebChromeClient.file_data == null)
                        return;
                    // The pre-21 callback receives a single URI, or null when the result was not
                    // OK or carried no data.
                    Android.Net.Uri result = data == null || resultCode != Result.Ok ? null : data.Data;
                    ActivityWebChromeClient.file_data.OnReceiveValue(result);
                    ActivityWebChromeClient.file_data = null;
                }
            }
        }

        /// <summary>
        /// Continues flows that were waiting on permissions: the web file chooser after camera
        /// permission, and a pending download after storage permission.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == ActivityWebChromeClient.PERMISSION_REQUEST)
            {
                bool isCameraPermission = true;
                // One denied entry clears the flag, and an empty result array leaves it true.
                foreach (var item in grantResults)
                {
                    if (item == Permission.Denied)
                    {
                        isCameraPermission = false;
                    }
                }
                if (isCameraPermission)
                {
                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted)
                    {
                        // Retries the chooser with the WebView, callback and parameters kept in
                        // the static fields.
                        mWebChromeClient.PerformWebOpertation(_webView, _filePathCallback, _fileChooserParams);
                    }
                    else
                    {
                        // When the system says to show a rationale, the user is sent to settings
                        // instead of being asked again.
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera)
                         )
                        {
                            // ask setting permission
                            SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.permission_camera));
                        }
                        else
                        {
                            List<string> permission = new List<string>();

                            if (CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                            {
                                permission.Add(Android.Manifest.Permission.Camera);
                            }
                            // A result for CAMERA_REQUEST is not matched by either branch here and
                            // falls through to the base handler below.
                            ActivityCompat.RequestPermissions(this, permission.ToArray(), ActivityWebChromeClient.CAMERA_REQUEST);
                        }
                    }
                }
                else
                {

                    // Some permission in the request was denied, so the user is pointed to
                    // settings with the read permission message.
                    SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.permission_camera_read));
                }
            }
            else if (requestCode == DOWNLOAD_PERMISSION_REQUEST)
            {
                // A denied storage permission does nothing, so the download is silently dropped.
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) ==
                    Permission.Granted)
                {
                    DownloadWebContent(dowwnloadurl, dowwnloaduserAgent, dowwnloadcontentDisposition, dowwnloadmimetype);
                }

            }
            else
            {
                base.OnRequestPermissionsResult(
                   requestCode,
                   permissions,
                   grantResults);
            }

        }

        /// <summary>
        /// Called by the WebView when a link leads to a download. The arguments are saved first so
        /// the permission callback can start the same download after the user answers.
        /// </summary>
        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            try
            {
                dowwnloadurl = url;
                dowwnloaduserAgent = userAgent;
                dowwnloadcontentDisposition = contentDisposition;
                dowwnloadmimetype = mimetype;

                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) ==
                    Permission.Granted)
                {
                    DownloadWebContent(dowwnloadurl, dowwnloaduserAgent, dowwnloadcontentDisposition, dowwnloadmimetype);

                }
                else
                {
                    List<string> permission = new List<string>();

                    if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                    {
                        permission.AddRange(
                            new List<string>
                            {
                                Android.Manifest.Permission.WriteExternalStorage,
                            });
                    }

                    ActivityCompat.RequestPermissions(
                        this,
                        permission.ToArray(),
                        DOWNLOAD_PERMISSION_REQUEST);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Queues the download with the system DownloadManager, which keeps running and notifies on
        /// completion even after this activity closes.
        /// </summary>
        private void DownloadWebContent(string dowwnloadurl, string dowwnloaduserAgent, string dowwnloadcontentDisposition, string dowwnloadmimetype)
        {
            DownloadManager.Request request = new DownloadManager.Request(Android.Net.Uri.Parse(dowwnloadurl));
            request.SetMimeType(dowwnloadmimetype);
            // Copies the WebView's cookies for the URL onto the request so downloads that need the
            // page's session are served the same way as in the WebView.
            String cookies = Android.Webkit.CookieManager.Instance.GetCookie(dowwnloadurl);
            request.AddRequestHeader("cookie", cookies);
            request.AddRequestHeader("User-Agent", dowwnloaduserAgent);
            request.SetDescription("Downloading File...");
            // GuessFileName derives the name from the content disposition, URL and MIME type, for
            // example ".../report.pdf" with no disposition gives "report.pdf"; the same name is
            // used for the title and the saved file.
            request.SetTitle(URLUtil.GuessFileName(dowwnloadurl, dowwnloadcontentDisposition, dowwnloadmimetype));
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            // Saves to the shared public Downloads folder, which is why write-external-storage
            // permission is checked before this is called.
            request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, URLUtil.GuessFileName(dowwnloadurl, dowwnloadcontentDisposition, dowwnloadmimetype));
            DownloadManager manager = (DownloadManager)GetSystemService(Context.DownloadService);
            manager.Enqueue(request);
            Toast.MakeText(this, "Downloading File", ToastLength.Long).Show();
        }
        

        /// <summary>
        /// Keeps the toolbar in step with navigation and routes some URLs out of the WebView. The
        /// context passed in is the owning WebviewActivity, which the casts below rely on.
        /// </summary>
        private class MonkeyWebViewClient2 : WebViewClient
        {
            private ImageView _imgViewBack;
            private ImageView _imgViewForward;
            private ImageView _imgRefresh;
            private Context context;

            public MonkeyWebViewClient2(Context context, ImageView imgViewBack, ImageView imgViewForward, ImageView imgRefresh)
            {
                _imgViewBack = imgViewBack;
                _imgViewForward = imgViewForward;
                _imgRefresh = imgRefresh;
                this.context = context;
            }

            /// <summary>
            /// Swaps refresh to a close icon and sets the back and forward icons from the current
            /// history, so the toolbar shows what each button will do.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                _imgRefresh.SetImageResource(Resource.Drawable.ic_close);
                if (view.CanGoBack())
                {
                    _imgViewBack.SetImageResource(Resource.Drawable.ic_previous);
                }

                else
                {
                    _imgViewBack.SetImageResource(Resource.Drawable.ic_left_arrow_no_history);
                }

                if (view.CanGoForward())
                {
                    _imgViewForward.SetImageResource(Resource.Drawable.ic_next);
                }

                else
                {
                    _imgViewForward.SetImageResource(Resource.Drawable.ic_right_arrow_no_history);
                }
                (context as WebviewActivity).isPageLoading = true;
            }

            /// <summary>
            /// Restores the refresh icon, updates history icons, clears the loading flag and
            /// dismisses the loading overlay shown in OnCreate.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                _imgRefresh.SetImageResource(Resource.Drawable.ic_referesh);
                if (view.CanGoBack())
                {
                    _imgViewBack.SetImageResource(Resource.Drawable.ic_previous);
                }

                else
                {
                    _imgViewBack.SetImageResource(Resource.Drawable.ic_left_arrow_no_history);
                }

                if (view.CanGoForward())
                {
                    _imgViewForward.SetImageResource(Resource.Drawable.ic_next);
                }

                else
                {
                    _imgViewForward.SetImageResource(Resource.Drawable.ic_right_arrow_no_history);
                }
                (context as WebviewActivity).isPageLoading = false;

                // The page title becomes the heading only when no title came in the intent.
                if (string.IsNullOrEmpty(txtTitle) && !string.IsNullOrEmpty(view.Title))
                {
                    txtHeading.Text = view.Title;
                }

                // Rewrites the page's first element named viewport to allow zoom up to 10x; on a
                // page without one, the script fails inside the page and nothing changes.
                var javascript = "javascript:document.getElementsByName('viewport')[0].setAttribute('content', 'initial-scale=1.0,maximum-scale=10.0');";

                view.LoadUrl(javascript);

                CustomAndHudDialog.Shared.Dismiss();
            }

            /// <summary>
            /// Returning true keeps the WebView from loading the URL because it was handed
            /// elsewhere; false, also returned after any exception, lets the WebView load it.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                try
                {
                    // Links to this one host open the matching app package when installed, or its
                    // store page otherwise, and this activity then finishes.
                    if (request.Url.Host.Equals("launch.gotowebinar.com"))
                    {
                        var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(request.Url.ToString()));

                        if (intent != null)
                        {
                            view.StopLoading();
                            try
                            {
                                var launchIntent = context.PackageManager.GetLaunchIntentForPackage("com.logmein.gotowebinar");
                                if (launchIntent == null)
                                {
                                    System.String appPackageName = "com.logmein.gotowebinar";
                                    System.String url = "market://details?id=" + appPackageName;
                                    Intent intentSub = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                                    context.StartActivity(intentSub);
                                }
                                else
                                {
                                    context.StartActivity(launchIntent);
                                }                               
                                (context as WebviewActivity).Finish();
                            }
                            catch (ActivityNotFoundException)
                            {
                                Toast.MakeText(context, context.Resources.GetString(Resource.String.app_not_found), ToastLength.Short).Show();
                            }
                            catch (Exception)
                            {
                            }

                            return true;
                        }

                    }
                    else if (!request.Url.ToString().StartsWith("http://") && !request.Url.ToString().StartsWith("https://") && request.Url.ToString().Contains("://"))
                    {
                        try
                        {
                            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(request.Url.ToString()));
                            // RequireNonBrowser makes the start fail rather than open a browser,
                            // so custom-scheme links reach only a dedicated app; failure shows the
                            // not-found toast.
                            intent.AddFlags(ActivityFlags.RequireNonBrowser);
                            context.StartActivity(intent);
                            (context as WebviewActivity).Finish();
                        } 
                        catch (ActivityNotFoundException)
                        {
                            Toast.MakeText(context, context.Resources.GetString(Resource.String.app_not_found), ToastLength.Short).Show();
                        }
                        catch (Exception)
                        {
                        }

                        return true;
                    }
                    else if (request.Url.ToString().StartsWith("https://play.google.com/store/apps/details?id"))
                    {
                        var appPackageName = request.Url.ToString().ToString().Split("?id=", StringSplitOptions.None).ElementAt(1).Split("&", StringSplitOptions.None).ElementAt(0);
                        var url = "market://details?id=" + appPackageName;
                        Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));

                        // The store intent starts only if some installed activity can handle it;
                        // otherwise a toast shows and the WebView still does not load the link.
                        var storeIntents = context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly).ToList();

                        if (storeIntents != null && storeIntents.Count > 0)
                        {
                            context.StartActivity(intent);
                        }
                        else
                        {
                            // Google Play app is not installed
                            Toast.MakeText(context, context.Resources.GetString(Resource.String.app_not_found), ToastLength.Short).Show();
                        }

                        return true;
                    }

                }
                catch (System.Exception)
                {
                }

                return false;
            }
        }
    }
}
