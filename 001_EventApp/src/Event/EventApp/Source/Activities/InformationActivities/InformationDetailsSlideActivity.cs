/*
 * Shows a swipeable series of information items for the current event, one page per item, in a
 * ViewPager with a title page indicator. OnCreate reads the app id, auth token and event id from
 * secure storage, takes the folder id, start index, item type, title and link from the launching
 * intent, and loads the matching item list from SQLClient into itemDetail. The scroll and select
 * handlers and MyPageChangeListener all index that list by pager position. Page selection updates
 * the header title, the share icon and txtUrl, which the share dialog reads later.
 * OnActivityResult hands files picked for a web page's file input back to callbacks that
 * MyWebChromeClient keeps in static fields.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using EventApp.Models;
using System.Collections.Generic;
using Android.Views;
using System.Threading.Tasks;
using Android.Net;
using EventApp.HelperClasses;

namespace EventApp
{
    /// <summary>
    /// Lets the activity start from view intents whose data uses the scheme given here. Orientation
    /// and screen size changes are declared, so the activity is not recreated on rotation and
    /// OnConfigurationChanged must redo the layout padding.
    /// </summary>
    [IntentFilter(new[] { Intent.ActionView }, DataScheme = "msteams")]
    [Activity(Label = "InformationDetails", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class InformationDetailsSlideActivity : BaseActivity
    {
        private LinearLayout pageLayout;
        public InformationFragmentAdapter _fragmentAdapter;
        public IPageIndicator _pageIndicator;
        public ViewPager _viewPager;
        // Items shown as pages, in pager order. It starts empty and stays empty when ActivityType
        // matches none of the four values checked in OnCreate.
        List<CustomCategories> itemDetail = new List<CustomCategories>();

        // Folder id from the "subId" extra; it is also stored as FolderId and parsed as an int for
        // folder queries.
        string InformationId;
        // One-based index of the page to open first.
        string IndexId;
        string ActivityType;
        string InfoTitle;
        string AuthToken;
        // Link the share dialog acts on. It starts from the "ExternalUrl" extra, is replaced when
        // a PDF external item is selected, and can be rewritten inside the dialog.
        string txtUrl;
        RelativeLayout RelativeTopNav;
        TextView txtBackIcon;
        TextView ProgramImgTitle;
        TextView txtShareIcon;
        // Event id parsed from secure storage and used to filter the SQL item queries.
        private int GlobleEventId; 
        // Chooses whether the back icon and the back key toggle the side menu or close the screen.
        private bool fromLeftMenu;

        // Because this is async void, base.OnCreate and SetContentView run before the first await.
        // All view wiring runs only after the storage reads resume, so it happens after OnCreate
        // has already returned to Android.
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LayoutInformationDetailsSlider);

            #region Get Data From SharedPreferences

            int AppId = await HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();
            AuthToken = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));
            string GlobalEventId = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));
            // A null value converts to 0; non-numeric text throws FormatException.
            GlobleEventId = System.Convert.ToInt32(GlobalEventId);
            await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "ActivityType"));
            await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "FolderId"));

            #endregion

            try
            {
                #region Initialize Intent Variables

                InformationId = Intent.GetStringExtra("subId");
                IndexId = Intent.GetStringExtra("IndexId");
                ActivityType = Intent.GetStringExtra("ActivityType");
                InfoTitle = Intent.GetStringExtra("InfoTitle");
                fromLeftMenu = Intent.GetBooleanExtra("FromLeftMenu", false);
                txtUrl = Intent.GetStringExtra("ExternalUrl");
                Console.WriteLine(InfoTitle);

                #endregion

                #region Save in SharedPreferences

                // Stores this screen's type and folder id under keys formatted with the app id.
                // These calls are not awaited.
                HelperClasses.AndroidSecureStorage.GetInstance().SetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "ActivityType"), ActivityType);
                HelperClasses.AndroidSecureStorage.GetInstance().SetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "FolderId"), InformationId);

                #endregion

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                ProgramImgTitle = FindViewById<TextView>(Resource.Id.txtTitlePage);
                txtShareIcon = FindViewById<TextView>(Resource.Id.txtShareIcon);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.topNavInformationDetails);

                #region Back Icon Define

                // The back icon gets a different glyph and action depending on how the screen was
                // opened: from the side menu it toggles the menu, otherwise it behaves like the
                // back button.
                if (fromLeftMenu)
                {
                    txtBackIcon.Text = "\uf0c9";
                    txtBackIcon.Click += (sender, e) => { Toggle(); };
                }
                else
                {
                    txtBackIcon.Text = "\uf104";
                    txtBackIcon.Click += (sender, e) => { OnBackPressed(); };
                }

                #endregion

                // Color.ParseColor throws on a malformed color string. The catch below would then
                // skip the rest of this setup block.
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                ProgramImgTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                // This second call replaces the typeface set on the line above, so the title ends
                // up bold.
                ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);
                txtShareIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtShareIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtShareIcon.Text = "\uf045";
                txtShareIcon.Click += TxtShareIcon_Click;

                #region Add Information Fragments From db

                // Main types load every item of the event. Folder types load only the items of
                // folder InformationId within the event.
                if (ActivityType == "MainExternalUrl" || ActivityType == "MainNormal")
                {
                    itemDetail = SQLClient.getInstance().GetInformationListTitle(GlobleEventId);
                }
                else if (ActivityType == "FolderExternalUrl" || ActivityType == "FolderNormal")
                {
                    itemDetail = SQLClient.getInstance().GetInformationListTitleForFolder(Convert.ToInt32(InformationId), GlobleEventId);
                }

                #endregion

                #region Set Information Title

                // External link types show the title passed in the intent. All other types show
                // the generic information string.
                if (ActivityType == "FolderExternalUrl" || ActivityType == "MainExternalUrl")
                {
                    ProgramImgTitle.Text = InfoTitle;
                }
                else
                {
                    ProgramImgTitle.Text = Resources.GetString(Resource.String.information);
                }

                // The match is case-insensitive because of ToLower, so a link ending ".PDF" also
                // shows the icon. Invisible hides the icon but keeps its space in the layout.
                if (!(string.IsNullOrEmpty(txtUrl)) && txtUrl.ToLower().Contains(".pdf"))
                {
                    txtShareIcon.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtShareIcon.Visibility = ViewStates.Invisible;

                }

                #endregion

                #region Assign Adapter For Fragments To ViewPager

                _fragmentAdapter = new InformationFragmentAdapter(SupportFragmentManager);
                _viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
                _viewPager.Adapter = _fragmentAdapter;
                // IndexId is one-based, so "3" opens position 2. A missing IndexId converts to 0,
                // giving -1, which ViewPager clamps to the first page.
                _viewPager.SetCurrentItem(Convert.ToInt32(IndexId) - 1, true);
                _viewPager.PageScrolled += ViewPagerPageScrolled;
                _viewPager.PageSelected += ViewPagerPageSelected;

                #endregion

                #region Register PageIndicator

                _pageIndicator = FindViewById<TitlePageIndicator>(Resource.Id.pageindicator);
                _pageIndicator.SetViewPager(_viewPager);

                // The listener gets the same itemDetail list instance that the activity's own
                // handlers index.
                _pageIndicator.SetOnPageChangeListener(new MyPageChangeListener(this, _viewPager, itemDetail));

                #endregion

            }
            catch (Exception error)
            {
                // Setup failures are only logged. The padding code below still runs.
                Console.WriteLine("Information Details Slide Activity" + error.Message);
            }

            #region Set Padding in Footer For Bottom NavBar

            // Pads the page so content clears the navigation bar. The natural orientation gets
            // bottom padding by the bar height; 90 and 270 degree rotations get right padding by
            // the bar width. Rotation180 leaves the padding as it was.
            pageLayout = FindViewById<LinearLayout>(Resource.Id.pageLayout);
            Point navBarSize = Util.GetNavigationBarSize(Application.Context);

            switch (WindowManager.DefaultDisplay.Rotation)
            {
                case Android.Views.SurfaceOrientation.Rotation0:
                    pageLayout.SetPadding(0, 0, 0, navBarSize.Y);
                    break;
                case Android.Views.SurfaceOrientation.Rotation90:
                    pageLayout.SetPadding(0, 0, navBarSize.X, 0);
                    break;
                case Android.Views.SurfaceOrientation.Rotation270:
                    pageLayout.SetPadding(0, 0, navBarSize.X, 0);
                    break;
                default:
                    break;
            }

            #endregion

            InformationActivity.isBackFromDetails = true;
            InformationSpeakerActivity.isBack = true;
        }

        // Offers three actions by index: 0 shares the link as text, 1 opens it in a viewer app,
        // and 2 cancels.
        private void TxtShareIcon_Click(object sender, EventArgs e)
        {
            string[] options = new string[] { "Share", "Open in Browser", "Cancel" };

            AlertDialog.Builder builder = new AlertDialog.Builder(this, AlertDialog.ThemeHoloLight);
            builder.SetTitle("Select action")
                .SetItems(options, (innersender, innerargs) =>
                {

                    if (innerargs.Which == 2)
                    {

                        return;
                    }

                    // When txtUrl is an absolute http or https link with a "url" query parameter,
                    // ParseQueryString decodes that parameter and it replaces txtUrl. The field
                    // keeps the replaced value for later taps.
                    if (System.Uri.TryCreate(txtUrl, UriKind.Absolute, out System.Uri uri) && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps))
                    {
                        var query = System.Web.HttpUtility.ParseQueryString(uri.Query);

                        if (query["url"] != null)
                        {
                            txtUrl = query["url"];
                        }
                    }

                    // Both actions go through a chooser titled "Share", so the user always picks
                    // the target app.
                    Intent i = new Intent();
                    if (innerargs.Which == 0)
                    {
                        i.SetAction(Intent.ActionSend);
                        i.PutExtra(Intent.ExtraText, txtUrl);
                        i.SetType("text/plain");
                    }

                    else if (innerargs.Which == 1)
                    {
                        i.SetAction(Intent.ActionView);
                        i.SetData(Android.Net.Uri.Parse(txtUrl));
                    }
                    StartActivity(Intent.CreateChooser(i, "Share"));
                });
            builder.Show();
        }

        // Runs only once a scroll has settled (offset 0), when e.Position is the page now shown.
        // After 400 ms it locks portrait for normal items and unlocks rotation for external link
        // items.
        void ViewPagerPageScrolled(object sender, ViewPager.PageScrolledEventArgs e)
        {
            if (e.PositionOffset == 0)
            {
                if (itemDetail[e.Position].ContentType != "ExternalUrl")
                {
                    // The delay runs in a task started on the thread pool, so the orientation
                    // request happens off the UI thread's call stack.
                    Task.Factory.StartNew(async () =>
                    {
                        await Task.Delay(400);
                        RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                    });
                }
                else
                {
                    Task.Factory.StartNew(async () =>
                    {
                        await Task.Delay(400);
                        RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
                    });
                }
            }
        }

        // Handles each newly selected page: it may offer to open a custom-scheme link, then
        // updates the header and share state for that item.
        void ViewPagerPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            #region Custom URL Handling

            // Prompts only for links that contain "://" but are not http or https. A plain web
            // link, or a value without "://", skips the dialog.
            if (!itemDetail[e.Position].ContentUrl.StartsWith("http://") && !itemDetail[e.Position].ContentUrl.StartsWith("https://") && itemDetail[e.Position].ContentUrl.Contains("://"))
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetMessage("Do you want to open this url in external application?");
                alert.SetPositiveButton("Yes", (s, args) =>
                {
                    var browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(itemDetail[e.Position].ContentUrl));
                    // ResolveActivity returns null when no installed app handles the link, so a
                    // toast is shown instead of starting a missing activity.
                    if (browserIntent.ResolveActivity(PackageManager) != null)
                    {
                        StartActivity(browserIntent);

                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.alert_external_app_err), ToastLength.Short).Show();
                        return;
                    }
                });
                alert.SetNegativeButton("No", (s, args) => { });

                alert.Create().Show();
            }
            #endregion
            // External link items show their own name as the title. Other items show the generic
            // information string.
            ProgramImgTitle.Text = itemDetail[e.Position].ContentType == "ExternalUrl" ? itemDetail[e.Position].Name : Resources.GetString(Resource.String.information);
            // For any other page the icon is hidden, but txtUrl keeps its previous value.
            if (itemDetail[e.Position].ContentType == "ExternalUrl" && itemDetail[e.Position].ContentUrl.ToLower().Contains(".pdf"))
            {
                txtShareIcon.Visibility = ViewStates.Visible;
                txtUrl = itemDetail[e.Position].ContentUrl;
            }
            else
            {
                txtShareIcon.Visibility = ViewStates.Invisible;
            }
        }

        // Completes the web page file-input flow. On API 21 and above, results go to the array
        // callback file_path. Below 21, a single Uri goes to file_data.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Android.Net.Uri[] results = null;
                // A canceled pick still reports null to the callback, so the web page's file input
                // finishes.
                if (resultCode == Result.Canceled)
                {
                    MyWebChromeClient.file_path.OnReceiveValue(null);
                    return;
                }

                if (resultCode == Result.Ok)
                {
                    if (requestCode == MyWebChromeClient.file_req_code)
                    {
                        if (MyWebChromeClient.file_path == null)
                        {
                            return;
                        }

                        Android.Content.ClipData clipData;
                        string dataString;
                        // Reading these can throw when data is null, for example after a camera
                        // capture. Both are then treated as absent.
                        try
                        {
                            clipData = data.ClipData;
                            dataString = data.DataString;
                        }
                        catch (System.Exception)
                        {
                            clipData = null;
                            dataString = null;
                        }

                        // With no returned data but a stored picUri, the result is taken to be the
                        // captured photo.
                        if (clipData == null && dataString == null && MyWebChromeClient.picUri != null)
                        {
                            results = new[] { MyWebChromeClient.picUri };
                        }
                        else
                        {
                            // A multi-select arrives in ClipData. For example, three picked files
                            // give an array of three Uris in pick order.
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
                // results stays null for other request codes or result codes, so the callback
                // receives null. Clearing the field afterwards stops a later result from reaching
                // a callback that has already been answered.
                MyWebChromeClient.file_path.OnReceiveValue(results);
                MyWebChromeClient.file_path = null;
            }
            else
            {
                if (requestCode == MyWebChromeClient.file_req_code)
                {
                    if (MyWebChromeClient.file_data == null) return;
                    // Gives null when the pick was not Ok or returned no intent.
                    Android.Net.Uri uri = (data == null || resultCode != Result.Ok) ? null : data.Data;
                    MyWebChromeClient.file_data.OnReceiveValue(uri);
                    MyWebChromeClient.file_data = null;
                }
            }
        }

        // The activity is not recreated on rotation, so this recomputes the navigation bar padding
        // for the new rotation, using the same rules as OnCreate.
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            Point navBarSize = Util.GetNavigationBarSize(Application.Context);
            switch (WindowManager.DefaultDisplay.Rotation)
            {
                case Android.Views.SurfaceOrientation.Rotation0:
                    pageLayout.SetPadding(0, 0, 0, navBarSize.Y);
                    break;
                case Android.Views.SurfaceOrientation.Rotation90:
                    pageLayout.SetPadding(0, 0, navBarSize.X, 0);
                    break;
                case Android.Views.SurfaceOrientation.Rotation270:
                    pageLayout.SetPadding(0, 0, navBarSize.X, 0);
                    break;
                default:
                    break;
            }
        }

        // On release, the back key follows the same routing as the back icon. Other keys get the
        // default handling.
        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
            {
                return base.OnKeyUp(keyCode, e);
            }
            if (fromLeftMenu)
            {
                Toggle();
            }
            else
            {
                OnBackPressed();
            }
            return false;
        }

        public override void OnBackPressed()
        {
            try
            {
        #region Dispose Webview Resource

                // For each external link item, this only attaches a cleanup to its fragment. The
                // WebView tagged "webview" is destroyed if and when the fragment later invokes
                // onFragmentActivityCreated.
                for (int i = 0; i < itemDetail.Count; i++)
                {
                    if (itemDetail[i].ContentType == "ExternalUrl")
                    {
                        InformationFragment fragment = (InformationFragment)_viewPager.Adapter.InstantiateItem(_viewPager, i);

                        fragment.onFragmentActivityCreated = delegate
                        {
                        if (fragment != null)
                            {
                                WebView webview = (WebView)fragment.View.FindViewWithTag("webview");
                                if (webview != null)
                                {
                                    webview.Destroy();
                                }
                            }
                        };
                    }
                }
            #endregion
            }
            catch (Exception error)
            {
                Console.WriteLine("InformationDetailsSlideActivity.cs " + error.Message);
            }

            // The transition must be set right after Finish for it to apply to this exit.
            Finish();
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        // Listens through the page indicator. On each selection it arranges for the WebViews of
        // the neighboring external link pages to reload.
        public class MyPageChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            private readonly Context _context;
            private readonly ViewPager _viewPager;
            private readonly List<CustomCategories> _itemDetail;

            public MyPageChangeListener(Context context, ViewPager viewPager, List<CustomCategories> itemDetail)
            {
                this._context = context;
                this._viewPager = viewPager;
                this._itemDetail = itemDetail;
            }

            public void OnPageScrollStateChanged(int p0)
            {
            }

            /// <summary>
            /// This constructor sets only the pager; _context and _itemDetail stay null.
            /// </summary>
            public MyPageChangeListener(ViewPager _viewPager)
            {
                this._viewPager = _viewPager;
            }    

            public void OnPageScrolled(int p0, float p1, int p2)
            {
            }

            /// <summary>
            /// Checks the pages on either side of the selected one. With three pages, selecting
            /// position 0 checks only page 1, and selecting position 2 checks only page 1.
            /// </summary>
            public void OnPageSelected(int position)
            {
                try
                {
                    if (position > 0)
                    {
                        if (_itemDetail[position - 1].ContentType == "ExternalUrl")
                        {
                            InformationFragment fragment = (InformationFragment)_viewPager.Adapter.InstantiateItem(_viewPager, position - 1);
                            fragment.onFragmentActivityCreated = delegate
                            {
                            // The reload is posted 100 ms later on the current thread's looper. It
                            // checks View for null because the fragment may have no view by then.
                            new Handler().PostDelayed(() =>
                                {
                                    if (fragment.View != null)
                                    {
                                        WebView webview = (WebView)fragment.View.FindViewWithTag("webview");
                                        if (webview != null)
                                        {
                                            webview.Reload();
                                        }
                                    }
                                }, 100);
                            };
                        }
                    }

                    if (position < _viewPager.Adapter.Count - 1)
                    {
                        if (_itemDetail[position + 1].ContentType == "ExternalUrl")
                        {
                            InformationFragment fragment = (InformationFragment)_viewPager.Adapter.InstantiateItem(_viewPager, position + 1);
                            fragment.onFragmentActivityCreated = delegate
                            {
                            new Handler().PostDelayed(() =>
                                {
                                    if (fragment.View != null)
                                    {
                                        WebView webview = (WebView)fragment.View.FindViewWithTag("webview");
                                        if (webview != null)
                                        {
                                            webview.Reload();
                                        }
                                    }
                                }, 100);
                            };
                        }
                    }
                }
                catch(Exception error)
                {
                    // Errors are only logged, so page selection itself continues.
                    Console.WriteLine("Page select " + error.Message);
                }
            }
        }
    }
}
