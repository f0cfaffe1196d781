/*
 * Shows the detail page for one custom-category item, chosen by the "subId" intent extra. OnCreate
 * first reads the app id, auth token and event id from secure storage, because every query that
 * follows needs the event id. It then loads the item's regular media, its 360 media, its linked
 * programs and its own record from the local SQL store, and fills or hides each section of the
 * layout. Linked programs missing from the local store trigger one API refresh when a network is
 * available. OnListItemClick indexes intesectedPrograms, which OnCreate builds, by row position.
 * AttachBaseContext and SetTabletFontScaling cap the font scale before any view is inflated.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using EventApp.Adapter;
using Android.Graphics;
using Android.Views;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using System.Linq;
using EventApp.Models;
using Android.Util;
using EventApp.HelperClasses;
using Android.Runtime;
using Android.Content.Res;

namespace EventApp
{
    /// <summary>
    /// Portrait-only activity with an empty label; OnCreate also removes the title bar.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class InformationItemDetailListPageActivity : Activity
    {

        TextView txtBackIcon, ProgramImgTitle, txtLinkedPrograms, txtEventAdd1, txtEventAdd2, txtMap, txtDescription, txtListImag, InformationHeaderTitle;

        ImageView imgSlider2;
        RelativeLayout RelativeTopNav, relativeHeaderBG;
        LinearLayout linearInformationMap, linearInforAddress, linearMediaImages, linearMediaImagesVr;
        NonScrollableListView gridview, LinkedProgramListView;
        MediaListAdapter adapter;
        /// <summary>
        /// Regular media for the sub-category. OnCreate moves entries whose Type is "360image" into
        /// listItems360Images, so the two lists do not overlap.
        /// </summary>
        List<CustomCategoryMedias> listItemsImages;
        /// <summary>
        /// A single category record that supplies the name, description, address, city, coordinates
        /// and featured image.
        /// </summary>
        CustomCategories listItems;
        View ViewMedia, ViewRelatedInformation, ViewMediaVr;
        /// <summary>
        /// Id and title pairs built from LinkedProgramsItems in OnCreate.
        /// </summary>
        private List<LinkedProgramBaseClass> LinkItems = new List<LinkedProgramBaseClass>();
        /// <summary>
        /// Parsed from the stored "GlobalEventId" string; it scopes every SQL and API query in this
        /// class.
        /// </summary>
        int GlobleEventId;
        /// <summary>
        /// Read once in OnCreate and reused by OnListItemClick when that method has to refetch
        /// programs.
        /// </summary>
        private string AuthToken;
        private List<CustomCategoryMedias> listItems360Images = new List<CustomCategoryMedias>();
        LinearLayout mLinBelowImage;
        TextView mTxtTitleBelow, txtListImagVr;
        private List<LinkedPrograms> LinkedProgramsItems = new List<LinkedPrograms>();
        /// <summary>
        /// Linked programs found locally, sorted by start date and then title. Row i of
        /// LinkedProgramListView shows element i, which OnListItemClick relies on when it looks up
        /// e.Position.
        /// </summary>
        private List<Programs> intesectedPrograms = new List<Programs>();

        /// <summary>
        /// Because this is async void, everything after the first await runs later on the UI
        /// thread. Exceptions are caught by the try blocks below rather than by the caller.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must come before SetContentView, since Android rejects window feature requests once
            // content has been set.
            this.RequestWindowFeature(global::Android.Views.WindowFeatures.NoTitle);

            // Runs before inflation so that views built from the layout use the capped font scale.
            SetTabletFontScaling();

            SetContentView(Resource.Layout.InformationItemDetailListPageActivity);
            Util.StatusBarColor(this);

            try
            {
                // Each query converts this with Convert.ToInt32, so a missing extra becomes 0 and
                // a non-numeric value throws into the outer catch.
                var subId = Intent.GetStringExtra("subId");
                var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                var eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                // A null stored value converts to 0; a non-numeric one throws, and the outer catch
                // shows the message and skips the rest of the setup.
                GlobleEventId = Convert.ToInt32(eventId);

                // A database failure here only shows a toast. Setup then continues with whatever
                // fields were assigned before the failure.
                try
                {
                    listItemsImages = SQLClient.getInstance().GetCustomCategoryMedia(Convert.ToInt32(subId), GlobleEventId); // Getting Medias from Parent FCs

                    // The 360 entries are copied out first and then removed from the source list.
                    // For example, [photo, 360image, video] ends as listItemsImages [photo, video]
                    // and listItems360Images [360image].
                    listItems360Images.Clear();
                    listItems360Images.AddRange(listItemsImages.Where(x => x.Type == "360image"));
                    listItemsImages.RemoveAll(x => x.Type == "360image");

                    listItems = SQLClient.getInstance().GetItemFromCustomCategories(Convert.ToInt32(subId)); // Get Child Custom Category Details 
                    LinkedProgramsItems = SQLClient.getInstance().GetLinkedPrograms(Convert.ToInt32(subId), GlobleEventId); // Get Linked Programs
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }


                // Parallel arrays sized to the regular media. The click handler reads them by
                // args.Position, so index i must stay aligned with row i of the adapter.
                string[] urlStringValue = new string[listItemsImages.Count];
                string[] originalUrl = new string[listItemsImages.Count];
                bool[] IsImage = new bool[listItemsImages.Count];
                bool[] IsVideo = new bool[listItemsImages.Count];
                txtBackIcon = FindViewById<TextView>(Resource.Id.infoDetailtxtBackIcon);
                ProgramImgTitle = FindViewById<TextView>(Resource.Id.ProgramImgTitle);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.infoDetailRelativeTopNav);
                linearMediaImagesVr = FindViewById<LinearLayout>(Resource.Id.linearMediaImagesVr);
                ViewMedia = FindViewById<View>(Resource.Id.ViewMedia);
                ViewMediaVr = FindViewById<View>(Resource.Id.ViewMediaVr);
                // Glyph drawn with the icon typeface that is set two lines below.
                txtBackIcon.Text = "\uF104";
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                ProgramImgTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);

                InformationHeaderTitle = FindViewById<TextView>(Resource.Id.InformationHeaderTitle);
                txtEventAdd1 = FindViewById<TextView>(Resource.Id.txtEventAdd1);
                txtEventAdd2 = FindViewById<TextView>(Resource.Id.txtEventAdd2);
                txtMap = FindViewById<TextView>(Resource.Id.txtMap);
                txtDescription = FindViewById<TextView>(Resource.Id.txtDescription);
                txtListImag = FindViewById<TextView>(Resource.Id.txtListImag);
                txtLinkedPrograms = FindViewById<TextView>(Resource.Id.txtLinkedPrograms);
                imgSlider2 = FindViewById<ImageView>(Resource.Id.imgSlider2);
                LinkedProgramListView = FindViewById<NonScrollableListView>(Resource.Id.LinkedProgramListView);
                linearInformationMap = FindViewById<LinearLayout>(Resource.Id.linearInformationMap);
                linearInforAddress = FindViewById<LinearLayout>(Resource.Id.linearInforAddress);
                linearMediaImages = FindViewById<LinearLayout>(Resource.Id.linearMediaImages);
                relativeHeaderBG = FindViewById<RelativeLayout>(Resource.Id.infoDetailrelativeHeaderBG);
                mLinBelowImage = FindViewById<LinearLayout>(Resource.Id.linBelowImage);
                mTxtTitleBelow = FindViewById<TextView>(Resource.Id.TxtTitleBelow);
                txtListImagVr = FindViewById<TextView>(Resource.Id.txtListImagVr);
                txtListImagVr.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

                mTxtTitleBelow.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                InformationHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtEventAdd1.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtEventAdd2.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtMap.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtDescription.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtLinkedPrograms.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtListImag.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                ViewRelatedInformation = FindViewById<View>(Resource.Id.ViewRelatedInformation);

                // Row titles, added in the same order as the arrays are filled.
                var list = new List<string>();

                if (listItemsImages.Count > 0)
                {
                    for (int i = 0; i < listItemsImages.Count; i++)
                    {
                        urlStringValue[i] = listItemsImages[i].ThumbUrl;
                        originalUrl[i] = listItemsImages[i].Url;
                        IsImage[i] = listItemsImages[i].IsImage;
                        IsVideo[i] = listItemsImages[i].IsVideo;
                        list.Add(listItemsImages[i].Title);
                    }
                    gridview = FindViewById<NonScrollableListView>(Resource.Id.gridview);

                    // The adapter gets thumbnail URLs, while originalUrl keeps the full URLs used
                    // when a row is tapped.
                    gridview.Adapter = new MediaListAdapter(this, list, urlStringValue.ToList(), eventId, false);
                    gridview.ItemClick += (sender, args) =>
                    {
                        if (IsImage[args.Position])
                        {
                            var imageIntent = new Intent(Intent.ActionView);
                            var imgUri = Android.Net.Uri.Parse(originalUrl[args.Position]);
                            imageIntent.SetDataAndType(imgUri, "image/*");
                            this.StartActivity(imageIntent);
                        }
                        else if (IsVideo[args.Position])
                        {
                            var vidIntent = new Intent(Intent.ActionView);
                            var vidUri = Android.Net.Uri.Parse(originalUrl[args.Position]);
                            vidIntent.SetDataAndType(vidUri, "video/*");
                            this.StartActivity(vidIntent);
                        }
                        // Runs after either branch, including when no viewer was started.
                        OverridePendingTransition(Resource.Animation.null_animation, Resource.Animation.slide_out_to_left);
                    };
                }
                else
                {
                    // With no regular media, both the section and its divider view are removed
                    // from the layout.
                    linearMediaImages.Visibility = ViewStates.Gone;
                    ViewMedia.Visibility = ViewStates.Gone;
                }

                // The 360 gallery follows the same pattern but keeps no image or video flags,
                // since every entry is handed to an external panorama viewer.
                string[] urlStringValueVr = new string[listItems360Images.Count];
                string[] originalUrlVr = new string[listItems360Images.Count];

                var lstr = new List<string>();
                lstr.Clear();
                if (listItems360Images.Count > 0)
                {
                    for (int i = 0; i < listItems360Images.Count; i++)
                    {
                        urlStringValueVr[i] = listItems360Images[i].ThumbUrl;
                        originalUrlVr[i] = listItems360Images[i].Url;
                        lstr.Add(listItems360Images[i].Title);
                    }
                    NonScrollableListView gridviewVr = FindViewById<NonScrollableListView>(Resource.Id.gridviewVr);

                    if (gridviewVr != null)
                    {
                        // Unlike the regular gallery, this adapter receives the full URLs rather
                        // than the thumbnails.
                        gridviewVr.Adapter = new MediaListAdapter(this, lstr, originalUrlVr.ToList(), eventId, false);
                        gridviewVr.ItemClick += (sender, args) =>
                        {
                            // The intent action is this package name followed by
                            // ".IvokingActivity". The tapped URL travels in the "toShow" extra.
                            string vrPackageName = "com.ixdetra.renledexpanoviewer";
                            Intent sharingIntent = new Intent(vrPackageName + ".IvokingActivity");

                            string shareBody = originalUrlVr[args.Position];
                            sharingIntent.PutExtra("toShow", shareBody);
                            sharingIntent.SetType("text/plain");
                            try
                            {
                                // QueryIntentActivities checks whether an installed app handles
                                // the action before starting it. When none does, a dialog offers
                                // to open the viewer's store listing instead.
                                if (PackageManager.QueryIntentActivities(sharingIntent, PackageInfoFlags.MatchDefaultOnly).Count > 0)
                                {
                                    StartActivityForResult(sharingIntent, 1);
                                }
                                else
                                {
                                    AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
                                    alertDialog.SetTitle("Info");
                                    alertDialog.SetMessage(GetString(Resource.String.no_vr_viewer_app));

                                    alertDialog.SetButton3(GetString(Resource.String.cancel), (s, b) => { alertDialog.Dismiss(); });
                                    alertDialog.SetButton(GetString(Resource.String.ok), (s, b) =>
                                    {
                                        try
                                        {
                                            // The market: scheme needs an installed store app. If
                                            // none handles it, the ActivityNotFoundException falls
                                            // back to the web listing URL.
                                            StartActivityForResult(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + vrPackageName)), 1);
                                        }
                                        catch (Android.Content.ActivityNotFoundException anfe)
                                        {
                                            StartActivityForResult(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + vrPackageName)), 1);
                                        }
                                    });
                                    alertDialog.Show();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any other failure while resolving or launching is only logged,
                                // and the transition below still runs.
                                Log.Error("Vr Viewer App", ex.Message);
                            }

                            OverridePendingTransition(Resource.Animation.null_animation, Resource.Animation.slide_out_to_left);
                        };
                    }
                    else
                    {
                        // Shown when the layout has 360 media to display but no gridviewVr list.
                        AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
                        alertDialog.SetTitle("Info");
                        alertDialog.SetMessage("Missing UI elements!");
                        alertDialog.SetButton2(GetString(Resource.String.ok), (s, b) => { alertDialog.Dismiss(); });
                        alertDialog.Show();
                    }


                }
                else
                {
                    // With no 360 media, both the 360 section and its divider are hidden.
                    linearMediaImagesVr.Visibility = ViewStates.Gone;
                    ViewMediaVr.Visibility = ViewStates.Gone;
                }
                if (LinkedProgramsItems.Count > 0)
                {

                    for (int i = 0; i < LinkedProgramsItems.Count; i++)
                    {
                        LinkItems.Add(new LinkedProgramBaseClass
                        {
                            Id = LinkedProgramsItems[i].ProgramId,
                            LinkedProgramTitle = LinkedProgramsItems[i].Title
                        });
                    }

                    // Matches the linked ids against the event's local programs. The sort by
                    // StartDate and then Title sets both the row order and the index that
                    // OnListItemClick uses.
                    var programs = SQLClient.getInstance().GetProgramList(GlobleEventId);
                    var ProgramIds = LinkedProgramsItems.Select(x => x.ProgramId).ToList();
                    intesectedPrograms = programs.Where(x => ProgramIds.Contains(x.programItemId)).OrderBy(x => x.StartDate).ThenBy(x => x.Title).ToList();
                    // check here if any of the matched programitem does not exists in local programs, then make an API call to fetch them.
                    if (intesectedPrograms == null || intesectedPrograms.Count == 0 || intesectedPrograms.Count != ProgramIds.Count)
                    {
                        // Reached when the local match is shorter than the linked id list. For
                        // example, 3 linked ids with only 2 found locally gives 2 != 3. A repeated
                        // linked id also makes the counts differ, because a program matches only
                        // once.
                        var networkInfo = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                        if (networkInfo != null && networkInfo.IsConnected)
                        {
                            // The token is read again from secure storage here instead of using
                            // the AuthToken field.
                            var authTokken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                            var apiresponse = await APIClient.getInstance().GetPrograms(authTokken, GlobleEventId, string.Empty);
                            // Only the exact string "success" reruns the local query. Any other
                            // response keeps the earlier, possibly partial, match and shows a
                            // toast.
                            if (apiresponse == "success")
                            {
                                programs = SQLClient.getInstance().GetProgramList(GlobleEventId);
                                ProgramIds = LinkedProgramsItems.Select(x => x.ProgramId).ToList();
                                intesectedPrograms = programs.Where(x => ProgramIds.Contains(x.programItemId)).OrderBy(x => x.StartDate).ThenBy(x => x.Title).ToList();
                            }
                            else
                            {
                                Toast.MakeText(this, Resources.GetString(Resource.String.no_response), ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            // With no active network, the partial local match is kept and shown.
                            Toast.MakeText(this, Resources.GetString(Resource.String.product_notification_page_title), ToastLength.Short).Show();// server not reachable 
                        }
                    }
                    // Titles, image URLs and start dates all come from the same sorted list, so
                    // each row describes intesectedPrograms at the same index. The final true
                    // argument sets this adapter apart from the two media galleries.
                    LinkedProgramListView.Adapter = new MediaListAdapter(this, intesectedPrograms.Select(x => x.Title).ToList(), intesectedPrograms.Select(x => x.MainMediaUrl).ToList(), intesectedPrograms.Select(x => x.StartDate).ToList(), eventId, true);
                    LinkedProgramListView.ItemClick += OnListItemClick;
                }
                else
                {
                    // With no linked programs, the list, its heading and its divider are all
                    // hidden.
                    LinkedProgramListView.Visibility = ViewStates.Gone;
                    txtLinkedPrograms.Visibility = ViewStates.Gone;
                    ViewRelatedInformation.Visibility = ViewStates.Gone;
                }

                // The name goes to both the overlay header and the title below the image; the next
                // block makes only one of them visible.
                InformationHeaderTitle.Text = listItems.Name;
                mTxtTitleBelow.Text = listItems.Name;
                txtDescription.Text = listItems.Description;

                // ShowFeatureImageBelowTitle chooses between the title strip below the image and
                // the header title overlaid on it.
                if (listItems.ShowFeatureImageBelowTitle == true)
                {
                    mLinBelowImage.Visibility = ViewStates.Visible;
                    InformationHeaderTitle.Visibility = ViewStates.Gone;
                }
                else
                {
                    mLinBelowImage.Visibility = ViewStates.Gone;
                    InformationHeaderTitle.Visibility = ViewStates.Visible;
                }

                var formattedDes = string.Empty;
                // Turns CRLF pairs into <br> before HTML rendering, where raw line breaks would
                // collapse. This replaces the plain text set earlier, and LinkMovementMethod makes
                // the marked phone numbers and emails tappable.
                formattedDes = listItems.Description.Replace("\r\n", "<br>");
                Util.SetTextViewHTML(txtDescription, this, Utils.MarkPhoneAndEmails(formattedDes));
                txtDescription.MovementMethod = global::Android.Text.Method.LinkMovementMethod.Instance;
                txtEventAdd1.Text = listItems.Address;
                txtEventAdd2.Text = listItems.City;

                // The address block is hidden only when both address and city are empty; the map
                // link additionally needs usable coordinates.
                if (string.IsNullOrEmpty(listItems.Address) && string.IsNullOrEmpty(listItems.City))
                {
                    linearInforAddress.Visibility = ViewStates.Gone;
                    linearInformationMap.Visibility = ViewStates.Gone;
                }
                else
                {
                    linearInforAddress.Visibility = ViewStates.Visible;
                    // Coordinates are compared as text, so a value of exactly 0 prints as "0" and
                    // hides the map. For example, Latitude 0 with Longitude 12.5 shows no map.
                    if (!(string.IsNullOrEmpty(listItems.Longitude.ToString()))
                     && !(string.IsNullOrEmpty(listItems.Latitude.ToString()))
                     && listItems.Longitude.ToString() != "0"
                     && listItems.Latitude.ToString() != "0")
                    {
                        linearInformationMap.Visibility = ViewStates.Visible;
                        linearInformationMap.Click += delegate
                        {
                            // MapActivity receives the coordinates, address and item name as
                            // extras in a Bundle.
                            Intent mapActivity = new Intent(this, typeof(EventApp.MapActivity));
                            var args = new Bundle();
                            args.PutDouble("Longitude", listItems.Longitude);
                            args.PutDouble("Latitude", listItems.Latitude);
                            args.PutString("Address", listItems.Address);
                            args.PutString("Title", listItems.Name);
                            mapActivity.PutExtras(args);
                            this.StartActivity(mapActivity);
                            OverridePendingTransition(Resource.Animation.null_animation, Resource.Animation.slide_out_to_left);
                        };
                    }
                    else
                    {
                        linearInformationMap.Visibility = ViewStates.Gone;

                    }
                }


                // Without a featured image, the image view is hidden and the header uses the
                // top-nav colors. With an image, the header background takes the foreground color
                // and the title gets a black shadow.
                if (string.IsNullOrEmpty(listItems.FeaturedImageUrl))
                {
                    imgSlider2.Visibility = ViewStates.Gone;
                     relativeHeaderBG.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                      InformationHeaderTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                }
                else
                {
                    imgSlider2.Visibility = ViewStates.Visible;
                    InformationHeaderTitle.SetShadowLayer(3, 1, 1, Color.Black);
                    relativeHeaderBG.SetBackgroundColor(Color.ParseColor(Utils.topNavForegroundColor));
                    if (string.IsNullOrEmpty(listItems.FeaturedImageUrl))
                    {
                        imgSlider2.SetImageResource(Resource.Drawable.default_img);
                    }
                    else
                    {
                        // The cached image loader shows default_img until the featured image
                        // arrives.
                        MyApp.picassoWithCache.Load(listItems.FeaturedImageUrl).Placeholder(Resource.Drawable.default_img).Into(imgSlider2);
                    }
                }

                // The header height follows the screen width. For example, a 1080 px wide screen
                // with a ratio of 0.5 gives a 540 px header.
                var p = relativeHeaderBG.LayoutParameters;
                var width = this.Resources.DisplayMetrics.WidthPixels;
                p.Height = Convert.ToInt32(width * Utils.InfoImageAspectRatio);
                relativeHeaderBG.LayoutParameters = p;

                // The back icon goes through OnBackPressed, so it uses the same finish and slide
                // transition.
                txtBackIcon.Click += delegate
                {
                    OnBackPressed();
                };
            }
            catch (Exception ex)
            {
                // Catches any failure in the setup above, including bad storage values and missing
                // data, and shows only its message.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Acts only below API 24, on tablets, when the font scale is above 1.5. It clamps the
        /// scale to 1.5 and recomputes ScaledDensity as 1.5 × Density (a density of 2.0 gives 3.0),
        /// then pushes both to the base context's resources.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Configuration configuration = Resources.Configuration;
            float screenFontScale = Resources.Configuration.FontScale;
            if (((int)Android.OS.Build.VERSION.SdkInt < 24) && Util.IsTablet(this)) // scale down fonts for Tablet devices on versions less than Nougat
            {
                if (screenFontScale > 1.5)
                {
                    configuration.FontScale = 1.5f;
                    DisplayMetrics metrics = Resources.DisplayMetrics;
                    IWindowManager wm = GetSystemService(WindowService).JavaCast<IWindowManager>();
                    wm.DefaultDisplay.GetMetrics(metrics);
                    metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                    BaseContext.Resources.UpdateConfiguration(configuration, metrics);
                }
            }
        }

        /// <summary>
        /// Opens the program shown at the tapped row. It first checks that the program exists in
        /// the local store, and if it does not, it refreshes the programs from the API when online.
        /// </summary>
        protected async void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // get position of each clicked item
                var currentItem = intesectedPrograms[e.Position];

                // A null result means the program is missing locally. After a "success" refresh
                // the code goes straight to the detail screen without querying again.
                var program = SQLClient.getInstance().GetItemFromProgramList(currentItem.programItemId);
                if (program == null)
                {
                    var networkInfo = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                    if (networkInfo != null && networkInfo.IsConnected)
                    {
                        var response = await APIClient.getInstance().GetPrograms(AuthToken, GlobleEventId, string.Empty);
                        if (response != "success")
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.no_response), ToastLength.Short).Show();
                            // On a failed refresh or with no network, a toast is shown and nothing
                            // is opened.
                            return;
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.product_notification_page_title), ToastLength.Short).Show();// server not reachable 
                        return;
                    }
                }
                {
                    var newIntent = new Intent(this, typeof(ProgramDetailActivity));
                    // The id is passed as a string extra under "ProgramId".
                    newIntent.PutExtra("ProgramId", currentItem.programItemId.ToString());
                    this.StartActivity(newIntent);
                }
                OverridePendingTransition(Resource.Animation.null_animation, Resource.Animation.slide_out_to_left);
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }


        public override void OnBackPressed()
        {
            // Finish comes first, then the transition override, which applies the reverse slide to
            // the closing animation.
            Finish();

            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        /// <summary>
        /// Runs before OnCreate, so every resource lookup in this activity already sees the capped
        /// font scale.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {

            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Caps the font scale at Util.TabFontScaleFactor on tablets and at
        /// Util.MobileThresholdScaleFactor on other devices. Only the font scale is overridden, and
        /// only when the current scale exceeds the cap.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            var currentMetrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, currentMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration configOverrideFont = new Android.Content.Res.Configuration();
                    configOverrideFont.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configOverrideFont);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration configOverrideFont = new Android.Content.Res.Configuration();
                    configOverrideFont.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configOverrideFont);
                }
            }

            // Below the cap, the returned context is built from the current configuration
            // unchanged.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }


    }

}
