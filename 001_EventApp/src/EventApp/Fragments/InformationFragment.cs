/*
 * Shows one information item, whose id is held as a string in mContent, in one of three modes
 * chosen in OnCreateView from local database rows. If the item has an external URL without ".pdf"
 * in it, the page loads in a WebView; the nested MonkeyWebViewClient swaps the back, forward and
 * refresh icons and takes over the refresh button. If the URL contains ".pdf", a cached WebP of
 * the first page is shown, and RenderAndCachePdfImage downloads and renders it in the background
 * when the cache file cannot be loaded. Otherwise a native layout is built from the item's media,
 * 360 images, linked programs, description, address and featured image. The PDF renderer fields
 * opened by the background task are closed in OnStop, and mWebChromeClient is kept so that
 * OnRequestPermissionsResult can resume its pending file operation.
 */
namespace EventApp
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Pdf;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Webkit;
    using Android.Widget;
    using EventApp.Adapter;
    using EventApp.HelperClasses;
    using Models;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using static Android.Content.PM.Permission;

    /// <summary>
    /// The item id must reach mContent through the string constructor or through saved state before
    /// OnCreateView runs. With the parameterless constructor and no saved state it stays "???",
    /// which matches no external URL, and the integer conversion in the native branch then throws
    /// into the catch of OnCreateView.
    /// </summary>
    public class InformationFragment : AndroidX.Fragment.App.Fragment
    {
        // We need an identifier to save component state between orientation changes.
        private const string KEY_CONTENT = "InformationFragment:Content";
        /// <summary>
        /// The item id is used in three ways: compared with customCategoryItemId.ToString() to find
        /// an external URL, converted to int as the database key, and used as the prefix of the
        /// cached PDF preview file name.
        /// </summary>
        private string mContent = "???";

        TextView txtLinkedPrograms, txtEventAdd1, txtEventAdd2, txtMap, txtDescription,
            txtListImag, InformationHeaderTitle, pdfIcon;

        ImageView imgSlider2;
        RelativeLayout relativeHeaderBG, webViewRelativeLayout, LytForExternalUrl, pdfRelativeLayout, pdfImageLayout;
        LinearLayout linearInformationMap, linearInforAddress, linearMediaImages;
        NonScrollableListView gridview, LinkedProgramListView;
        List<CustomCategoryMedias> listItemsImages;
        CustomCategories listItems;
        View ViewMedia, ViewRelatedInformation;
        List<LinkedProgramBaseClass> LinkItems = new List<LinkedProgramBaseClass>();
        WebView InformationWebView;

        ImageView imgViewBack, imgViewForward, imgRefresh, pdfImage, pdfPlaceholder;
        TextView txtGlobeIcon;
        LinearLayout LytForNormal;
        /// <summary>
        /// Parsed from secure storage in OnCreateView and used as the event key for every database
        /// and API query in this class.
        /// </summary>
        int GlobleEventId;

        /// <summary>
        /// Optional hook raised once the host activity is created; see OnActivityCreated.
        /// </summary>
        public delegate void OnFragmentActivityCreated();
        public OnFragmentActivityCreated onFragmentActivityCreated = null;

        LinearLayout mLinBelowImage;
        TextView mTxtTitleBelow;
        LinearLayout linearMediaImagesVr;
        /// <summary>
        /// Filled in OnCreateView with the media rows whose Type is "360image"; those rows are
        /// removed from listItemsImages, so the two lists never share a row.
        /// </summary>
        List<CustomCategoryMedias> listItems360Images = new List<CustomCategoryMedias>();

        LinearLayout pdfPlaceholderLoaderLayout;
        View ViewMediaVr;
        TextView txtListImagVr, pdfLblTxt, pdfLblSubTxt, pdfPlaceholderText;

        /// <summary>
        /// These three PDF objects are opened by the background task in RenderAndCachePdfImage and
        /// closed in OnStop.
        /// </summary>
        ParcelFileDescriptor parcelFileDescriptor;
        PdfRenderer pdfRenderer;
        PdfRenderer.Page currentPage;

        /// <summary>
        /// Kept in a field so that OnRequestPermissionsResult can reach the web view, callback and
        /// chooser parameters it stored before asking for permissions.
        /// </summary>
        MyWebChromeClient mWebChromeClient;
        /// <summary>
        /// Set only in the web-page branch of OnCreateView, as a snapshot of UserVisibleHint at
        /// creation.
        /// </summary>
        public bool IsPageVisible;
        private int AppId;
        private List<LinkedPrograms> LinkedProgramsItems = new List<LinkedPrograms>();
        /// <summary>
        /// Both the linked-program adapter and OnListItemClick index this list by row position, so
        /// it must keep the same order the adapter was built from.
        /// </summary>
        private List<Programs> intesectedPrograms = new List<Programs>();
        private string AuthToken = string.Empty;
        /// <summary>
        /// Becomes true once MonkeyWebViewClient attaches its own refresh handler. From then on the
        /// fragment's own refresh handler does nothing, so one tap does not both stop and reload
        /// the page.
        /// </summary>
        private bool refreshHandledByClient;

        public InformationFragment()
        { }

        /// <summary>
        /// Going through StringBuilder turns a null content into an empty string, because appending
        /// null adds nothing.
        /// </summary>
        public InformationFragment(string content)
        {
            var strInfo = new StringBuilder();
            strInfo.Append(content);
            mContent = strInfo.ToString();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootview = null;
            try
            {
                // Restored state wins over the constructor value, because after recreation the
                // system uses the parameterless constructor.
                if (savedInstanceState != null && savedInstanceState.ContainsKey(KEY_CONTENT))
                {
                    mContent = savedInstanceState.GetString(KEY_CONTENT);
                }

                rootview = inflater.Inflate(Resource.Layout.information_ui_new, container, false);
                LytForNormal = rootview.FindViewById<LinearLayout>(Resource.Id.LytForNormal);
                LytForExternalUrl = rootview.FindViewById<RelativeLayout>(Resource.Id.LytForExternalUrl);
                pdfRelativeLayout = rootview.FindViewById<RelativeLayout>(Resource.Id.pdfRelativeLayout);
                webViewRelativeLayout = rootview.FindViewById<RelativeLayout>(Resource.Id.webViewRelativeLayout);
                pdfImageLayout = rootview.FindViewById<RelativeLayout>(Resource.Id.pdfImageLayout);
                pdfPlaceholderLoaderLayout = rootview.FindViewById<LinearLayout>(Resource.Id.pdfPlaceholderLoaderLayout);
                // Each .Result blocks the UI thread until secure storage answers, so these three
                // values are set before any branch below runs.
                AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                var GlobaleventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                // Convert.ToInt32 turns a null string into 0. A non-numeric string throws, the
                // catch below takes it, and only the inflated root is returned.
                GlobleEventId = Convert.ToInt32(GlobaleventId);
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;

                var globalResults = SQLClient.getInstance().GetInformationListWithExternalUrl(GlobleEventId);
                var isExternalUrl = false;
                var externalUrl = string.Empty;
                // Stops at the first row whose id equals mContent and keeps that row's ContentUrl.
                // isExternalUrl ends true only when a row matched; with an empty list it stays
                // false.
                for (int i = 0; i < globalResults.Count; i++)
                {
                    if (mContent == globalResults[i].customCategoryItemId.ToString())
                    {
                        isExternalUrl = true;
                        externalUrl = globalResults[i].ContentUrl;
                        break;
                    }
                    else
                    {
                        isExternalUrl = false;
                    }
                }

                if (isExternalUrl && !externalUrl.ToLower().Contains(".pdf"))
                {
                    LytForNormal.Visibility = ViewStates.Gone;
                    LytForExternalUrl.Visibility = ViewStates.Visible;
                    webViewRelativeLayout.Visibility = ViewStates.Visible;
                    pdfRelativeLayout.Visibility = ViewStates.Gone;
                    imgViewBack = rootview.FindViewById<ImageView>(Resource.Id.imgViewBack);
                    imgViewForward = rootview.FindViewById<ImageView>(Resource.Id.imgViewForward);
                    imgRefresh = rootview.FindViewById<ImageView>(Resource.Id.imgRefresh);
                    InformationWebView = rootview.FindViewById<WebView>(Resource.Id.InformationWebView);
                    txtGlobeIcon = rootview.FindViewById<TextView>(Resource.Id.txtGlobeIcon);

                    // The icon font is set before the glyph text so that the code point shows as
                    // an icon rather than as a missing character.
                    txtGlobeIcon.SetTypeface(FontFactory.GetFontAwesome(this.Activity), TypefaceStyle.Normal);
                    txtGlobeIcon.Text = "\uf08e";

                    if (UserVisibleHint)
                        IsPageVisible = true;
                    else
                        IsPageVisible = false;

                    // This must run after the three buttons are found, because SetWebView passes
                    // them to the web client, which changes their images on every page event.
                    SetWebView(InformationWebView, externalUrl);

                    // Back and forward act only when the WebView history allows, so taps at either
                    // end of the history do nothing.
                    imgViewBack.Click += (sender, e) =>
                    {
                        if (InformationWebView.CanGoBack())
                            InformationWebView.GoBack();
                    };

                    imgViewForward.Click += (sender, e) =>
                    {
                        if (InformationWebView.CanGoForward())
                            InformationWebView.GoForward();
                    };

                    txtGlobeIcon.Click += (sender, e) =>
                    {
                        Uri uri;
                        if (Uri.TryCreate(externalUrl, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                        {
                            var queryIndexes = System.Web.HttpUtility.ParseQueryString(uri.Query);
                            if (queryIndexes["url"] != null)
                            {
                                externalUrl = queryIndexes["url"];
                            }
                        }

                        // A share chooser for the text is built, and a view intent for the same
                        // address is added as an extra initial choice, so the user can also open
                        // it in a browser.
                        Intent shareIntent = new Intent(Intent.ActionSend);
                        shareIntent.PutExtra(Intent.ExtraText, externalUrl);
                        shareIntent.SetType("text/plain");
                        var openWebsiteIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(externalUrl));
                        var chooserIntent = Intent.CreateChooser(shareIntent, "Share");

                        chooserIntent.PutExtra(Intent.ExtraInitialIntents, new IParcelable[] { openWebsiteIntent });
                        StartActivity(chooserIntent);
                    };

                    // This reload only applies until the web client sets refreshHandledByClient;
                    // after that the client's handler alone decides between stop and reload.
                    imgRefresh.Click += (sender, e) =>
                    {
                        if (!refreshHandledByClient)
                            InformationWebView.Reload();
                    };
                }
                else if (isExternalUrl && externalUrl.ToLower().Contains(".pdf"))
                {
                    pdfImage = rootview.FindViewById<ImageView>(Resource.Id.pdfImage);
                    pdfPlaceholder = rootview.FindViewById<ImageView>(Resource.Id.pdfPlaceholder);
                    pdfPlaceholderText = rootview.FindViewById<TextView>(Resource.Id.pdfPlaceholderText);

                    // The loader stays visible until the cached image loads or the background
                    // render finishes or fails; each of those paths hides it.
                    pdfPlaceholderLoaderLayout.Visibility = ViewStates.Visible;
                    LytForNormal.Visibility = ViewStates.Gone;
                    LytForExternalUrl.Visibility = ViewStates.Visible;
                    webViewRelativeLayout.Visibility = ViewStates.Gone;
                    pdfRelativeLayout.Visibility = ViewStates.Visible;
                    Bumptech.Glide.Glide.With(Context).Load(Resource.Drawable.pdfPlaceholder).Into(pdfPlaceholder);
                    pdfPlaceholderText.SetTypeface(FontFactory.GetFontRegular(this.Activity), TypefaceStyle.Normal);
                    pdfPlaceholderText.Text = "Loading preview...";
                    pdfIcon = rootview.FindViewById<TextView>(Resource.Id.pdfIcon);
                    pdfIcon.SetTextColor(Android.Graphics.Color.ParseColor("#888888"));
                    pdfIcon.Text = "\uf1c1";
                    pdfIcon.SetTypeface(FontFactory.GetFontAwesome(this.Context), TypefaceStyle.Normal);
                    pdfLblTxt = rootview.FindViewById<TextView>(Resource.Id.pdfLblTxt);
                    pdfLblTxt.SetTypeface(FontFactory.GetFontMedium(this.Activity), TypefaceStyle.Normal);
                    pdfLblTxt.Text = Resources.GetString(Resource.String.ClickOnImageToDownloadAndOpenFileLblTxt);
                    pdfLblSubTxt = rootview.FindViewById<TextView>(Resource.Id.pdfLblSubTxt);
                    pdfLblSubTxt.SetTypeface(FontFactory.GetFontRegular(this.Activity), TypefaceStyle.Normal);
                    pdfLblSubTxt.Text = Resources.GetString(Resource.String.PdfLblSubTxt);
                    // This is the same cache-directory file name that RenderAndCachePdfImage
                    // writes, so a preview rendered once is found on the next creation of the
                    // view.
                    var pdfImageFile = new Java.IO.File(Context.CacheDir, mContent + ".Webp");
                    // The success callback only hides the loader. The error callback, reached for
                    // example when the file does not exist yet, starts the download-and-render
                    // task.
                    MyApp.picassoWithCache.Load(pdfImageFile).Into(pdfImage, () =>
                    {
                        pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                    }, () =>
                    {
                        RenderAndCachePdfImage(Context, externalUrl);
                    });

                    pdfImageLayout.Click += (sender, e) =>
                    {
                        try
                        {
                            Android.Net.Uri path;
                            Intent intent = new Intent(Intent.ActionView);
                            var parts = externalUrl.Split("url=", StringSplitOptions.None);
                            var filePath = parts[0];
                            if (!filePath.ToLower().Contains(".pdf"))
                            {
                                filePath = parts[1];
                            }
                            path = Android.Net.Uri.Parse(filePath);
                            // The intent is wrapped in an "Open Pdf" chooser and also passed as an
                            // initial choice. When nothing can handle it, the catch shows a toast
                            // instead of crashing.
                            intent.SetFlags(ActivityFlags.ClearTop);

                            Intent newIntent = Intent.CreateChooser(intent, "Open Pdf");
                            intent.SetDataAndType(path, "application/pdf");
                            newIntent.PutExtra(Intent.ExtraInitialIntents, intent);

                            StartActivity(newIntent);
                        }
                        catch (ActivityNotFoundException)
                        {
                            Toast.MakeText(Context, "Error in opening the file", ToastLength.Long).Show();
                        }
                    };
                }
                else
                {
                    LytForNormal.Visibility = ViewStates.Visible;
                    LytForExternalUrl.Visibility = ViewStates.Gone;
                    // The native branch loads all media rows for this item and event. All later
                    // steps read from these rows and from the single category row below.
                    listItemsImages = SQLClient.getInstance().GetCustomCategoryMedia(Convert.ToInt32(mContent), GlobleEventId);
                    // The list is cleared first so that a second OnCreateView on the same instance
                    // does not duplicate 360 rows. For example, types [image, 360image, video]
                    // leave [image, video] here and [360image] in the other list.
                    listItems360Images.Clear();
                    listItems360Images.AddRange(listItemsImages.Where(x => x.Type == "360image"));
                    listItemsImages.RemoveAll(x => x.Type == "360image");
                    // listItems is dereferenced without a null check further down; if the row is
                    // missing, the resulting exception ends setup in the catch.
                    listItems = SQLClient.getInstance().GetItemFromCustomCategories(Convert.ToInt32(mContent));
                    LinkedProgramsItems = SQLClient.getInstance().GetLinkedPrograms(Convert.ToInt32(mContent), GlobleEventId);
                    InformationHeaderTitle = rootview.FindViewById<TextView>(Resource.Id.InformationHeaderTitle);
                    txtEventAdd1 = rootview.FindViewById<TextView>(Resource.Id.txtEventAdd1);
                    txtEventAdd2 = rootview.FindViewById<TextView>(Resource.Id.txtEventAdd2);
                    txtMap = rootview.FindViewById<TextView>(Resource.Id.txtMap);
                    txtDescription = rootview.FindViewById<TextView>(Resource.Id.txtDescription);
                    txtListImag = rootview.FindViewById<TextView>(Resource.Id.txtListImag);
                    txtLinkedPrograms = rootview.FindViewById<TextView>(Resource.Id.txtLinkedPrograms);
                    imgSlider2 = rootview.FindViewById<ImageView>(Resource.Id.ImgSlider2);
                    LinkedProgramListView = rootview.FindViewById<NonScrollableListView>(Resource.Id.programList);
                    linearInformationMap = rootview.FindViewById<LinearLayout>(Resource.Id.LinearInformationMap);
                    linearInforAddress = rootview.FindViewById<LinearLayout>(Resource.Id.LinearInforAddress);
                    linearMediaImages = rootview.FindViewById<LinearLayout>(Resource.Id.LinearMediaImages);
                    relativeHeaderBG = rootview.FindViewById<RelativeLayout>(Resource.Id.relativeHeaderBG);

                    //** mtopnav Below Image **//
                    mLinBelowImage = rootview.FindViewById<LinearLayout>(Resource.Id.LinBelowImage);
                    mTxtTitleBelow = rootview.FindViewById<TextView>(Resource.Id.txtTopTitleBelow);
                    txtListImagVr = rootview.FindViewById<TextView>(Resource.Id.txtListImagVr);


                    // Fonts are applied before any text is set, so the header, address,
                    // description and section labels render in the app's typefaces from the first
                    // frame.
                    InformationHeaderTitle.SetTypeface(FontFactory.GetFontBold(this.Activity), TypefaceStyle.Normal);
                    mTxtTitleBelow.SetTypeface(FontFactory.GetFontBold(this.Activity), TypefaceStyle.Normal);
                    txtEventAdd1.SetTypeface(FontFactory.GetFontMedium(this.Activity), TypefaceStyle.Normal);
                    txtEventAdd2.SetTypeface(FontFactory.GetFontRegular(this.Activity), TypefaceStyle.Normal);
                    txtMap.SetTypeface(FontFactory.GetFontBold(this.Activity), TypefaceStyle.Normal);
                    txtDescription.SetTypeface(FontFactory.GetFontRegular(this.Activity), TypefaceStyle.Normal);
                    txtLinkedPrograms.SetTypeface(FontFactory.GetFontBold(this.Activity), TypefaceStyle.Normal);
                    txtListImag.SetTypeface(FontFactory.GetFontBold(this.Activity), TypefaceStyle.Normal);
                    txtListImagVr.SetTypeface(FontFactory.GetFontBold(this.Activity), TypefaceStyle.Normal);

                    linearMediaImagesVr = rootview.FindViewById<LinearLayout>(Resource.Id.LinearMediaImagesVr);
                    ViewMedia = rootview.FindViewById<View>(Resource.Id.ViewMedia);
                    ViewMediaVr = rootview.FindViewById<View>(Resource.Id.ViewMediaVr);
                    ViewRelatedInformation = rootview.FindViewById<View>(Resource.Id.ViewRelatedInformation);
                    // These arrays run parallel to listItemsImages by index. The click handler
                    // captures them, so position n always maps to the same row the adapter shows
                    // at n.
                    var itemProfileUrl = new string[listItemsImages.Count];
                    var originalUrl = new string[listItemsImages.Count];
                    var IsImage = new bool[listItemsImages.Count];
                    var IsVideo = new bool[listItemsImages.Count];
                    List<string> itemname = new List<string>();
                    if (listItemsImages.Count > 0)
                    {
                        for (int i = 0; i < listItemsImages.Count; i++)
                        {
                            itemProfileUrl[i] = listItemsImages[i].ThumbUrl;
                            originalUrl[i] = listItemsImages[i].Url;
                            IsImage[i] = listItemsImages[i].IsImage;
                            IsVideo[i] = listItemsImages[i].IsVideo;
                            itemname.Add(listItemsImages[i].Title);
                        }

                        gridview = rootview.FindViewById<NonScrollableListView>(Resource.Id.gridview);
                        // The adapter receives the thumbnail URLs; the full-size URLs in
                        // originalUrl are used only when a row is tapped.
                        gridview.Adapter = new MediaListAdapter(Context, itemname, itemProfileUrl.ToList(), GlobaleventId, false);
                        gridview.ItemClick += (sender, args) =>
                        {
                            // Images open in an external viewer and videos in an external player.
                            // While picture-in-picture is active, a video tap shows a toast and
                            // returns before the transition below. A row flagged as neither still
                            // gets the transition.
                            if (IsImage[args.Position])
                            {
                                Intent intent = new Intent(Intent.ActionView);
                                Android.Net.Uri path = Android.Net.Uri.Parse(originalUrl[args.Position]);
                                intent.SetDataAndType(path, "image/*");

                                StartActivity(intent);
                            }

                            else if (IsVideo[args.Position])
                            {
                                if (Utils.isinpicturemode)
                                {
                                    Toast.MakeText(Context, "Close video in picture in picture mode in order to play this media", ToastLength.Long).Show();
                                    return;
                                }
                                else
                                {
                                    Intent intent = new Intent(Intent.ActionView);
                                    Android.Net.Uri path = Android.Net.Uri.Parse(originalUrl[args.Position]);
                                    intent.SetDataAndType(path, "video/*");

                                    StartActivity(intent);
                                }
                            }
                            Activity.OverridePendingTransition(Resource.Animation.abc_slide_out_bottom, Resource.Animation.abc_fade_out);
                        };
                    }
                    else
                    {
                        linearMediaImages.Visibility = ViewStates.Gone;
                        ViewMedia.Visibility = ViewStates.Gone;
                    }
                    // Same parallel-array scheme as above for the 360 rows. Here the adapter is
                    // given originalUrlVr, so the rows are built from the full URLs.
                    var itemProfileUrlVr = new string[listItems360Images.Count];
                    var originalUrlVr = new string[listItems360Images.Count];

                    List<string> itemnameVr = new List<string>();
                    itemnameVr.Clear();
                    if (listItems360Images.Count > 0)
                    {
                        for (int i = 0; i < listItems360Images.Count; i++)
                        {
                            itemProfileUrlVr[i] = listItems360Images[i].ThumbUrl;
                            originalUrlVr[i] = listItems360Images[i].Url;
                            itemnameVr.Add(listItems360Images[i].Title);
                        }

                        var gridviewVr = rootview.FindViewById<NonScrollableListView>(Resource.Id.gridviewVr);
                        // If the layout has no gridviewVr, an info dialog is shown instead of the
                        // list.
                        if (gridviewVr != null)
                        {
                            gridviewVr.Adapter = new MediaListAdapter(Context, itemnameVr, originalUrlVr.ToList(), GlobaleventId, false);
                            gridviewVr.ItemClick += (sender, args) =>
                            {
                                string vrPackageName = "com.ixdetra.renledexpanoviewer";
                                // The action string is the viewer package name plus
                                // ".IvokingActivity". The "toShow" extra carries the tapped image
                                // URL.
                                Intent intent = new Intent(vrPackageName + ".IvokingActivity");

                                String url = originalUrlVr[args.Position];
                                intent.PutExtra("toShow", url);
                                intent.SetType("text/plain");

                                try
                                {
                                    // The app checks that some activity resolves the intent before
                                    // launching it. If none does, a dialog offers to install the
                                    // viewer.
                                    if (Activity.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly).Count > 0)
                                    {
                                        StartActivityForResult(intent, 1);
                                    }
                                    else
                                    {
                                        AlertDialog alertDialog = new AlertDialog.Builder(Activity).Create();
                                        alertDialog.SetTitle("Info");
                                        alertDialog.SetMessage(GetString(Resource.String.VRNotInstalledMsg));
                                        // The neutral button only dismisses. The install button
                                        // tries the market: scheme and, if no app handles that,
                                        // falls back to the store's https details page.
                                        alertDialog.SetButton3(GetString(Resource.String.OK_Lbl), (EventHandler<DialogClickEventArgs>)((a, b) =>
                                        {
                                            alertDialog.Dismiss();
                                        }));
                                        alertDialog.SetButton(GetString(Resource.String.InstallLbl), (EventHandler<DialogClickEventArgs>)((a, b) =>
                                        {
                                            try
                                            {
                                                StartActivityForResult(
                                                    new Intent(Intent.ActionView,
                                                        Android.Net.Uri.Parse("market://details?id=" + vrPackageName)), 1);
                                            }
                                            catch (ActivityNotFoundException)
                                            {
                                                StartActivityForResult(
                                              new Intent(Intent.ActionView,
                                                      Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + vrPackageName)), 1);

                                            }
                                        }));

                                        alertDialog.Show();
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Failures while querying or launching are logged under the
                                    // "Vr Viewer App" tag, and the transition below still runs.
                                    Android.Util.Log.Error("Vr Viewer App", e.Message);
                                }
                                Activity.OverridePendingTransition(Resource.Animation.abc_slide_out_bottom, Resource.Animation.abc_fade_out);
                            };
                        }
                        else
                        {
                            AlertDialog alertDialog = new AlertDialog.Builder(Activity).Create();
                            alertDialog.SetTitle("Info");
                            alertDialog.SetMessage("Missing UI elements!");
                            // This dialog's single button only dismisses it.
                            alertDialog.SetButton2(GetString(Resource.String.InstallLbl), (EventHandler<DialogClickEventArgs>)((a, b) =>
                            {
                                alertDialog.Dismiss();
                            }));

                            alertDialog.Show();
                        }

                    }
                    else
                    {
                        linearMediaImagesVr.Visibility = ViewStates.Gone;
                        ViewMediaVr.Visibility = ViewStates.Gone;
                    }

                    if (LinkedProgramsItems.Count > 0)
                    {
                        // LinkItems is cleared before it is refilled, so a second view creation
                        // does not double its entries.
                        LinkItems.Clear();
                        for (int i = 0; i < LinkedProgramsItems.Count; i++)
                        {
                            LinkItems.Add(new LinkedProgramBaseClass
                            {
                                Id = LinkedProgramsItems[i].ProgramId,
                                LinkedProgramTitle = LinkedProgramsItems[i].Title
                            });
                        }
                        // The intersection keeps the event programs whose id is among the linked
                        // ids, sorted by start date and then by title. For example, linked ids {7,
                        // 3} with programs 3 at 10:00 and 7 at 09:00 give [7, 3].
                        var allProgramList = SQLClient.getInstance().GetProgramList(GlobleEventId);
                        var ProgramIds = LinkedProgramsItems.Select(x => x.ProgramId).ToList();
                        intesectedPrograms = allProgramList.Where(x => ProgramIds.Contains(x.programItemId))
                        .OrderBy(x => x.StartDate)
                        .ThenBy(x => x.Title)
                        .ToList();
                        // Verifying Data Exist for intesectedPrograms , if not do API call
                        if (intesectedPrograms == null || intesectedPrograms.Count == 0 || intesectedPrograms.Count != ProgramIds.Count)
                        {
                            Android.Net.NetworkInfo networkInfo =
                            ((Android.Net.ConnectivityManager)
            this.Activity.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                            if (networkInfo != null && networkInfo.IsConnected)
                            {
                                // The API call blocks here. On "success" the local list is read
                                // again and the intersection rebuilt the same way. On failure, or
                                // when offline, a toast appears and the adapter gets whatever
                                // partial list already exists.
                                if (APIClient.getInstance().GetPrograms(AuthToken, GlobleEventId, string.Empty).Result == "success")
                                {
                                    allProgramList = SQLClient.getInstance().GetProgramList(GlobleEventId);
                                    ProgramIds = LinkedProgramsItems.Select(x => x.ProgramId).ToList();
                                    intesectedPrograms = allProgramList.Where(x => ProgramIds.Contains(x.programItemId))
                                    .OrderBy(x => x.StartDate)
                                    .ThenBy(x => x.Title)
                                    .ToList();
                                }
                                else
                                {
                                    Toast.MakeText(Context, Resources.GetString(Resource.String.LinkedProgramsNotSynced), ToastLength.Short).Show();
                                }
                            }
                            else
                            {
                                Toast.MakeText(Context, Resources.GetString(Resource.String.NoInternetAvailable), ToastLength.Short).Show();
                            }
                        }
                        // The adapter gets titles, main media URLs and start dates in
                        // intesectedPrograms order; the final true selects its program-row mode.
                        LinkedProgramListView.Adapter = new MediaListAdapter(Context, intesectedPrograms.Select(x => x.Title).ToList(), intesectedPrograms.Select(x => x.MainMediaUrl).ToList(), intesectedPrograms.Select(x => x.StartDate).ToList(), GlobaleventId, true);
                        // The handler resolves the tapped row through
                        // intesectedPrograms[e.Position], which relies on the same order as the
                        // adapter.
                        LinkedProgramListView.ItemClick += OnListItemClick;
                    }
                    else
                    {
                        // With no linked programs, the list, its heading and the divider are all
                        // hidden.
                        LinkedProgramListView.Visibility = ViewStates.Gone;
                        txtLinkedPrograms.Visibility = ViewStates.Gone;
                        ViewRelatedInformation.Visibility = ViewStates.Gone;
                    }

                    InformationHeaderTitle.Text = listItems.Name;

                    //** Top nav Below Image **//
                    mTxtTitleBelow.Text = listItems.Name;
                    // The title appears either in the block below the image or on the header
                    // itself, never in both.
                    if (listItems.ShowFeatureImageBelowTitle)
                    {
                        mLinBelowImage.Visibility = ViewStates.Visible;
                        InformationHeaderTitle.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        mLinBelowImage.Visibility = ViewStates.Gone;
                        InformationHeaderTitle.Visibility = ViewStates.Visible;
                    }

                    var resultText = string.Empty;

                    // Windows line breaks become <br> before the text is rendered as HTML. A lone
                    // "\n" is left unchanged, and a null Description throws into the catch.
                    resultText = listItems.Description.Replace("\r\n", "<br>");
                    var latitudeText = listItems.Latitude.ToString();
                    var longitudeText = listItems.Longitude.ToString();

                    // Phone numbers and emails are marked before the HTML is set.
                    // LinkMovementMethod then makes the resulting links tappable inside the
                    // TextView.
                    Util.SetTextViewHTML(txtDescription, Context, Utils.MarkPhoneAndEmails(resultText));
                    txtDescription.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    txtEventAdd1.Text = listItems.Address;
                    txtEventAdd2.Text = listItems.City;
                    // When both address and city are empty, the address block and the map link are
                    // both hidden.
                    if (string.IsNullOrEmpty(listItems.Address) && string.IsNullOrEmpty(listItems.City))
                    {
                        linearInforAddress.Visibility = ViewStates.Gone;
                        linearInformationMap.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        linearInforAddress.Visibility = ViewStates.Visible;

                        if (!string.IsNullOrEmpty(longitudeText))
                        {
                            if (!string.IsNullOrEmpty(latitudeText))
                            {
                                // The map link is shown only when neither coordinate's text is
                                // "0". For example, latitude 0 and longitude 12.5 hide it. If
                                // either text were empty, visibility is left as the layout sets
                                // it.
                                if (longitudeText != "0" && latitudeText != "0")
                                {
                                    linearInformationMap.Visibility = ViewStates.Visible;
                                    // The tap passes the coordinates, address and name in a bundle
                                    // to MapActivity.
                                    linearInformationMap.Click += (sender, e) =>
                                    {
                                        Intent intent = new Intent(Activity, typeof(MapActivity));
                                        Bundle bundle = new Bundle();
                                        bundle.PutDouble("Longitude", listItems.Longitude);
                                        bundle.PutDouble("Latitude", listItems.Latitude);
                                        bundle.PutString("Address", listItems.Address);
                                        bundle.PutString("Title", listItems.Name);
                                        intent.PutExtras(bundle);
                                        StartActivity(intent);
                                        Activity.OverridePendingTransition(Resource.Animation.abc_slide_out_bottom, Resource.Animation.abc_fade_out);
                                    };
                                }
                                else
                                {
                                    linearInformationMap.Visibility = ViewStates.Gone;
                                }
                            }
                        }
                    }
                    // Without a featured image, the image is hidden and the header takes the
                    // top-nav background and foreground colours. With one, the title gets a shadow
                    // and the image is loaded through the cached Picasso instance with a default
                    // placeholder.
                    if (string.IsNullOrEmpty(listItems.FeaturedImageUrl))
                    {
                        imgSlider2.Visibility = ViewStates.Gone;
                        relativeHeaderBG.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                        InformationHeaderTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    }
                    else
                    {
                        imgSlider2.Visibility = ViewStates.Visible;
                        InformationHeaderTitle.SetShadowLayer(3, 1, 1, Android.Graphics.Color.Black);
                        relativeHeaderBG.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                        if (string.IsNullOrEmpty(listItems.FeaturedImageUrl))
                            imgSlider2.SetImageResource(Resource.Drawable.default_thumb);
                        else
                            MyApp.picassoWithCache.Load(listItems.FeaturedImageUrl).Placeholder(Resource.Drawable.default_thumb).Into(imgSlider2);
                    }
                    var layoutParams = relativeHeaderBG.LayoutParameters;
                    int width = Resources.DisplayMetrics.WidthPixels;
                    // The header height follows the screen width. For a 1080-pixel-wide screen and
                    // a ratio of 0.5, the height is set to 540 pixels.
                    layoutParams.Height = Convert.ToInt32(width * Utils.InfoImageAspectRatio);
                    relativeHeaderBG.LayoutParameters = layoutParams;
                }
            }
            catch (Exception)
            {
            }

            // Any exception above ends setup early, and the inflated root is returned partly
            // configured; it is null if inflation itself failed.
            return rootview;
        }

        #region Override Method

        /// <summary>
        /// This passes straight through to the base property; the web client and the web branch
        /// read it to tell whether the page is on screen.
        /// </summary>
        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                base.UserVisibleHint = value;
            }
        }

        /// <summary>
        /// Closes the page, then the renderer, then the descriptor, which is the reverse of the
        /// order they are opened in. The fields keep their references, and any exception from
        /// closing is absorbed so base.OnStop always runs.
        /// </summary>
        public override void OnStop()
        {
            try
            {
                if (currentPage != null)
                {
                    currentPage.Close();
                }

                if (pdfRenderer != null)
                {
                    pdfRenderer.Close();
                }

                if (parcelFileDescriptor != null)
                {
                    parcelFileDescriptor.Close();
                }
            }
            catch (Exception)
            {
            }

            base.OnStop();
        }

        /// <summary>
        /// MethodImpl Synchronized and lock(this) both lock this instance, but only while the task
        /// is being started. The download and render run on the thread pool after the lock is
        /// released.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void RenderAndCachePdfImage(Context context, string externalUrl)
        {
            lock (this)
            {
                try
                {
                    Task.Run(async () =>
                       {
                           try
                           {
                           var parts = externalUrl.Split("url=", StringSplitOptions.None);
                           if (parts != null && parts.Count() > 0)
                           {
                               var filePath = parts[0];
                               var pdfFileTitle = string.Empty;
                               if (!filePath.ToLower().Contains(".pdf"))
                               {
                                   filePath = parts[1];
                               }
                               pdfFileTitle = externalUrl.Split("/", StringSplitOptions.None).Last();
                               var pdfFileName = new Java.IO.File(context.CacheDir, pdfFileTitle);
                               // The whole response is copied into memory and then written to the
                               // cache file in one write, so a large PDF is held fully in memory
                               // once.
                               var conn = new Java.Net.URL(filePath).OpenConnection();
                               await conn.ConnectAsync();
                               Stream infs = conn.InputStream;
                               Java.IO.OutputStream outfs = new Java.IO.FileOutputStream(pdfFileName);

                               using (var stream = new StreamReader(infs))
                               {
                                   using (var mem = new MemoryStream())
                                   {
                                       stream.BaseStream.CopyTo(mem);
                                       byte[] buff = mem.ToArray();
                                       await outfs.WriteAsync(buff);
                                   }
                               }

                               infs.Close();
                               outfs.Close();

                               // The downloaded file is opened read-only and only page 0 is
                               // rendered, at the page's own size, into an ARGB_8888 bitmap.
                               parcelFileDescriptor = ParcelFileDescriptor.Open(pdfFileName, ParcelFileMode.ReadOnly);
                               if (parcelFileDescriptor != null)
                               {
                                   pdfRenderer = new PdfRenderer(parcelFileDescriptor);
                                   if (pdfRenderer != null)
                                   {
                                       // Any page left open by an earlier render is closed before
                                       // the field is replaced.
                                       if (currentPage != null)
                                       {
                                           currentPage.Close();
                                       }
                                       currentPage = pdfRenderer.OpenPage(0);
                                       var bitmap = Bitmap.CreateBitmap(currentPage.Width, currentPage.Height, Bitmap.Config.Argb8888);
                                       currentPage.Render(bitmap, null, null, PdfRenderMode.ForDisplay);
                                       // Writes WebP at quality 25 to the same "<id>.Webp" name
                                       // that OnCreateView tries to load first.
                                       var imgFile = new Java.IO.File(context.CacheDir, mContent + ".Webp");
                                       FileStream fileStream = new FileStream(imgFile.Path, FileMode.OpenOrCreate);
                                       await bitmap.CompressAsync(Bitmap.CompressFormat.Webp, 25, fileStream);
                                       fileStream.Close();
                                       // View changes must run on the main thread, so hiding the
                                       // loader and loading the new image are posted there.
                                       Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                       {
                                           pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                                           MyApp.picassoWithCache.Load(imgFile).Into(pdfImage);
                                           // DeleteOnExit only marks the preview file for removal
                                           // when the process's VM exits; it stays available for
                                           // later loads until then.
                                           imgFile.DeleteOnExit();
                                       });
                                   }
                               }
                               // The downloaded PDF is deleted once the preview has been written.
                               pdfFileName.Delete();
                           }
                           }
                           catch (Exception)
                           {
                               // Any failure in download, parse or render hides the loader and
                               // shows the same toast, posted to the main thread.
                               Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                               {
                                   pdfPlaceholderLoaderLayout.Visibility = ViewStates.Gone;
                                   Toast.MakeText(context, "pdf url not parsed correctly.", ToastLength.Long).Show();
                               });
                           }
                       });
                }
                catch (Exception)
                {
                    // This catch only sees failures while the task is being scheduled, not errors
                    // inside it.
                    Toast.MakeText(Context, "pdf url not parsed correctly.", ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// The base call comes first, then the optional hook, so a subscriber runs after the
        /// fragment's activity setup.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (onFragmentActivityCreated != null)
            {
                onFragmentActivityCreated();
            }
        }

        public void SetWebView(WebView webview, string externalUrl)
        {
            webview.Tag = "webview";
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.SupportZoom();
            webview.Settings.SetAppCacheEnabled(true);
            webview.Settings.DomStorageEnabled = true;
            webview.ZoomOut();
            webview.ZoomIn();
            webview.Settings.BuiltInZoomControls = true;
            webview.Settings.LoadWithOverviewMode = true;
            webview.Settings.UseWideViewPort = true;

            if (Android.OS.Build.VERSION.SdkInt > BuildVersionCodes.Lollipop)
            {
                webview.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
            }

            webview.Settings.SetPluginState(WebSettings.PluginState.On);
            webview.Settings.GetPluginState();
            webview.Settings.AllowFileAccess = true;

            if (externalUrl.StartsWith("http://") || externalUrl.StartsWith("https://"))
                webview.LoadUrl(externalUrl);


            // The client receives the three buttons and the fragment so it can change their icons,
            // replace the refresh handler and read UserVisibleHint.
            webview.SetWebViewClient(new MonkeyWebViewClient(Activity, imgViewBack, imgViewForward, imgRefresh, this));
            // The chrome client is stored in mWebChromeClient because OnRequestPermissionsResult
            // needs its saved web view, callback and parameters.
            mWebChromeClient = new MyWebChromeClient(Context, this);
            webview.SetWebChromeClient(mWebChromeClient);
        }

        /// <summary>
        /// Resolves the tapped row in intesectedPrograms. If the program is missing locally, it is
        /// fetched first when online; a failed fetch or no network shows a toast and returns.
        /// Otherwise ProgramDetailActivity opens with the id as a string.
        /// </summary>
        protected async void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                Programs o = intesectedPrograms[e.Position];

                var selectedProgram = SQLClient.getInstance().GetItemFromProgramList(o.programItemId);
                if (selectedProgram == null)
                {
                    Android.Net.NetworkInfo networkInfo =
                ((Android.Net.ConnectivityManager)this.Activity.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                    if (networkInfo != null && networkInfo.IsConnected)
                    {
                        var updateprogram = await APIClient.getInstance().GetPrograms(AuthToken, GlobleEventId, string.Empty);
                        if (updateprogram != "success")
                        {
                            Toast.MakeText(Context, Resources.GetString(Resource.String.LinkedProgramsNotSynced), ToastLength.Short).Show();
                            return;
                        }
                    }
                    else
                    {
                        Toast.MakeText(Context, Resources.GetString(Resource.String.NoInternetAvailable), ToastLength.Short).Show();
                        return;
                    }
                }

                Intent intent = new Intent(this.Activity, typeof(ProgramDetailActivity));
                intent.PutExtra("ProgramId", o.programItemId.ToString());
                StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.abc_slide_out_bottom, Resource.Animation.abc_fade_out);
            }
            catch (Exception ex)
            {
                // Any exception, including a position outside intesectedPrograms, surfaces as a
                // short toast with its message.
                Toast.MakeText(this.Activity, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Pairs with the restore at the start of OnCreateView, so the same item is shown after
        /// recreation.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(KEY_CONTENT, mContent);
        }
        #endregion Override Method

        #region Custom Class
        /// <summary>
        /// Keeps the toolbar in step with the WebView. While a page loads, refresh shows a cancel
        /// icon and stops loading; once it finishes, it shows refresh and reloads. Back and forward
        /// icons follow the history, and links with non-web schemes and store links are sent out of
        /// the WebView.
        /// </summary>
        private class MonkeyWebViewClient : WebViewClient
        {
            private ImageView _imgViewBack;
            private ImageView _imgViewForward;
            private ImageView _imgRefresh;
            private Context context;
            private InformationFragment frag;
            private bool loadingfinished;
            /// <summary>
            /// The current handler is remembered so it can be detached before a new one is
            /// attached; otherwise taps would run every earlier action.
            /// </summary>
            private EventHandler refreshHandler;

            public MonkeyWebViewClient(Context context, ImageView imgViewBack, ImageView imgViewForward, ImageView imgRefresh, InformationFragment frag)
            {
                _imgViewBack = imgViewBack;
                _imgViewForward = imgViewForward;
                _imgRefresh = imgRefresh;
                this.context = context;
                this.frag = frag;
            }

            /// <summary>
            /// Swaps the button action. During loading a tap calls StopLoading; after a page
            /// finishes a tap calls Reload. It also sets the fragment flag that disables the
            /// fragment's own reload handler.
            /// </summary>
            private void SetRefreshAction(Action action)
            {
                if (refreshHandler != null)
                    _imgRefresh.Click -= refreshHandler;
                refreshHandler = (sender, e) => action();
                _imgRefresh.Click += refreshHandler;
                frag.refreshHandledByClient = true;
            }

            /// <summary>
            /// On each navigation start, the refresh button becomes a cancel button and the arrow
            /// icons are updated from the history; errors while updating are ignored.
            /// </summary>
            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                try
                {
                    loadingfinished = false;

                    var pageIsVisible = frag.UserVisibleHint;

                    _imgRefresh.SetImageResource(Resource.Drawable.CancelButton);
                    if (view.CanGoBack())
                        _imgViewBack.SetImageResource(Resource.Drawable.MapPrev);
                    else
                        _imgViewBack.SetImageResource(Resource.Drawable.MapPrevOff);

                    if (view.CanGoForward())
                        _imgViewForward.SetImageResource(Resource.Drawable.MapForward);
                    else
                        _imgViewForward.SetImageResource(Resource.Drawable.MapForwardOff);

                    SetRefreshAction(() => view.StopLoading());
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// loadingfinished is set before the base call. Then the icons return to the loaded
            /// state and refresh is bound to Reload.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                loadingfinished = true;
                base.OnPageFinished(view, url);

                try
                {
                    var pageIsVisible = frag.UserVisibleHint;

                    _imgRefresh.SetImageResource(Resource.Drawable.RefreshButton);
                    if (view.CanGoBack())
                        _imgViewBack.SetImageResource(Resource.Drawable.MapPrev);
                    else
                        _imgViewBack.SetImageResource(Resource.Drawable.MapPrevOff);

                    if (view.CanGoForward())
                        _imgViewForward.SetImageResource(Resource.Drawable.MapForward);
                    else
                        _imgViewForward.SetImageResource(Resource.Drawable.MapForwardOff);

                    SetRefreshAction(() => view.Reload());

                    // Running this javascript: URL changes the page's viewport meta tag so the
                    // user can pinch-zoom up to 10x after load.
                    string js = "javascript:document.getElementsByName('viewport')[0].setAttribute('content', 'initial-scale=1.0,maximum-scale=10.0');";

                    view.LoadUrl(js);
                }
                catch (Exception)
                {
                }
            }

            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                var pageIsVisible = frag.UserVisibleHint;
                if ((!request.Url.ToString().StartsWith("http://") && !request.Url.ToString().StartsWith("https://")) && request.Url.ToString().Contains("://"))
                {
                    if (!pageIsVisible)
                        return true;
                    Intent intent = new Intent(Intent.ActionView, request.Url);
                    if (intent.ResolveActivity(context.PackageManager) != null)
                        context.StartActivity(intent);
                    else
                        Toast.MakeText(context, context.Resources.GetString(Resource.String.NoAppFoundToOpenLinkMsg), ToastLength.Short).Show();

                    return true;
                }
                else if (request.Url.ToString().StartsWith("https://play.google.com/store/apps/details?id"))
                {
                    // Only http or https URLs reach this branch. The id runs from "?id=" up to the
                    // next "&"; for example, a store details URL whose query is "?id=a.b&hl=en"
                    // gives "a.b", which is opened through the market: scheme.
                    var packetname = request.Url.ToString().Split("?id=", StringSplitOptions.None).ElementAt(1).Split("&", StringSplitOptions.None).ElementAt(0);

                    string url = "market://details?id=" + packetname;
                    Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                    if (intent.ResolveActivity(context.PackageManager) != null)
                        context.StartActivity(intent);
                    else
                        Toast.MakeText(context, context.Resources.GetString(Resource.String.NoAppFoundToOpenLinkMsg), ToastLength.Short).Show();

                    return true;
                }
                // Returning false lets the WebView load every other http or https URL itself.
                return false;
            }
        }
        #endregion

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Any single Denied result turns the flag off. An empty results array leaves it true,
            // so the stored file operation runs again.
            if (requestCode == MyWebChromeClient.PERMISSION_REQUEST)
            {
                bool flag = true;
                foreach (var per in grantResults)
                {
                    if (per == Denied)
                    {
                        flag = false;
                    }
                }

                if (flag)
                {
                    // Resumes the request that MyWebChromeClient parked when it asked for
                    // permissions, using the web view, callback and parameters it saved.
                    mWebChromeClient.PerformWebOpertation(mWebChromeClient._webView, mWebChromeClient._filePathCallback, mWebChromeClient._fileChooserParams);
                }
                else
                {
                    // On denial, the user is sent to the app's settings with the permission-denied
                    // message.
                    SettingHelper.GotoSetting((Android.App.Activity)Context, Resources.GetString(Resource.String.PermissionDenied));
                }
            }
            else
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
