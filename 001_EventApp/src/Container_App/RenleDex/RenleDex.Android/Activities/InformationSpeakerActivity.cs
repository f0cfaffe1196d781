/*
 * Shows the items of one custom-category folder as a list and opens a detail screen when an item
 * is tapped. OnCreate reads the app id, auth token and global event id from secure storage, takes
 * the folder id and name from the intent, loads that folder's rows from the local SQL store and
 * maps them into tableItems for informationSpeakerListAdapter. OnResume then compares the stored
 * category timestamp with Utils.refreshTime to pick between the local rows and a server fetch. The
 * pull-to-refresh gesture always fetches. A fetch calls APIClient.GetCustomCategories on a
 * background task and rebuilds the list on the UI thread from the refreshed database.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Square.Picasso;
using EventApp.HelperClasses;
using EventApp.Models;
using EventApp.Core.HelperClasses.APICalls;
using Android.Graphics.Drawables;
using AndroidX.SwipeRefreshLayout.Widget;
using System.Threading.Tasks;
using FFImageLoading;
using System.IO;
using Java.IO;

namespace EventApp
{
    /// <summary>
    /// Locked to portrait; the title label is empty because the screen draws its own heading in the
    /// top bar.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class InformationSpeakerActivity : BaseActivity
    {
        LinearLayout pageLayout;
        private TextView txtBackIcon, txtHeading, txtSliderIcon;
        ListView listView;
        RelativeLayout RelativeTopNav;
        informationSpeakerListAdapter adapter;
        /// <summary>
        /// Backs the adapter; it is cleared and refilled in place by SetValuesFromDatabase, and
        /// OnListItemClick indexes it by list position.
        /// </summary>
        List<informationSpeakerBaseClass> tableItems = new List<informationSpeakerBaseClass>();
        private string categorySubId;
        private string FolderName;
        private int GlobleEventId;
        List<CustomCategories> listItems;
        /// <summary>
        /// Only decides whether AddValuesToDatabase turns the refresh spinner on; it does not stop
        /// a second fetch from starting.
        /// </summary>
        private bool refreshInProgress = false;
        private bool fromLeftMenu;
        private SwipeRefreshLayout refresher;
        private String AuthToken;
        /// <summary>
        /// Static, so it is shared by every instance. When true, the next OnResume skips the
        /// freshness check; OnCreate and OnResume both reset it to false.
        /// </summary>
        public static bool isBack = false;
        /// <summary>
        /// async void, so the awaited storage reads finish after OnCreate has returned; until then
        /// no views are wired and the adapter is empty. Any exception in the body is shown as a
        /// toast rather than crashing the activity.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.InformationSpeakerScreen);
            try
            {
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

                AuthToken = (await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, ApplicationConstants.AuthToken)));
                // The folder id arrives as a string and is converted with Convert.ToInt32 for
                // every database query, so a missing or non-numeric extra throws and lands in a
                // catch.
                categorySubId = Intent.GetStringExtra(ApplicationConstants.subId);
                FolderName = Intent.GetStringExtra(ApplicationConstants.FolderName);
                fromLeftMenu = Intent.GetBooleanExtra(ApplicationConstants.FromLeftMenu, false);

                var GlobalEventStr = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, ApplicationConstants.GlobalEventId));
                GlobleEventId = Convert.ToInt32(GlobalEventStr);

                listItems = SQLClient.getInstance().GetFolderItemFromCustomCategories(Convert.ToInt32(categorySubId), GlobleEventId);
                // Opened from the side menu, the top-left view becomes a menu button that calls
                // Toggle. Otherwise the same view becomes a back button. Both branches look up the
                // same txtBackIcon view.
                if (fromLeftMenu)
                {
                    txtSliderIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                    // The glyph is drawn with the FontAwesome typeface set on the next line.
                    txtSliderIcon.Text = "\xf0c9";
                    txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                    txtSliderIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtSliderIcon.Click += (object sender, EventArgs e) =>
                    {
                        Toggle();
                    };
                    txtSliderIcon.Focusable = true;
                    txtSliderIcon.ContentDescription = Resources.GetString(Resource.String.menu);
                }
                else
                {
                    txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                    txtBackIcon.Text = "\xf104";
                    txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                    txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtBackIcon.Click += (object sender, EventArgs e) =>
                    {
                        OnBackPressed();
                    };
                    txtBackIcon.Focusable = true;
                    txtBackIcon.ContentDescription = Resources.GetString(Resource.String.goBack);
                }

                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                listView = FindViewById<ListView>(Resource.Id.listView);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                pageLayout = FindViewById<LinearLayout>(Resource.Id.pageLayout);

                // The heading shows the folder name followed by the item count, e.g. folder "Docs"
                // with 3 rows gives "Docs (3)".
                txtHeading.Text = FolderName + " (" + listItems.Count + ")";
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                try
                {
                    if (listItems.Count > 0)
                    {
                        // srNo is 1-based and follows database order, so the first row gets 1.
                        // OnListItemClick sends it as the IndexId extra.
                        int count = 1;
                        for (int i = 0; i < listItems.Count; i++)
                        {
                            tableItems.Add(new informationSpeakerBaseClass()
                            {
                                srNo = count,
                                Id = listItems[i].customCategoryItemId,
                                InformationTitle = listItems[i].Name,
                                InformationImage = listItems[i].IconUrl,
                                ContentType = listItems[i].ContentType,
                                ContentUrl = listItems[i].ContentUrl
                            });

                            count++;
                        }
                        adapter = new informationSpeakerListAdapter(this, tableItems);
                        listView.Adapter = adapter;
                        // The click handler is attached only when the folder has rows, so an empty
                        // folder just shows the toast.
                        listView.ItemClick += OnListItemClick;
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.no_item_under_folder), ToastLength.Short).Show();
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }

                Point height = Util.GetNavigationBarSize(Android.App.Application.Context);
                // Bottom padding equal to the navigation bar height keeps the last rows from
                // sitting under that bar.
                pageLayout.SetPadding(0, 0, 0, height.Y);

                refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
                refresher.SetColorSchemeColors(Resource.Color.Orange, Resource.Color.SkyBlue, Resource.Color.Blue, Resource.Color.Yellow);
                refresher.Refresh += HandleRefresh;
                // Sets a static flag on InformationActivity each time this screen is created.
                InformationActivity.isBackFromDetails = true;
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
            isBack = false;
        }

        /// <summary>
        /// Picks the detail mode from ContentType. "ExternalUrl" passes the item's ContentUrl, and
        /// "Normal" also records an info view with the auth token. Any other type starts no
        /// activity, but the transition animation below still runs.
        /// </summary>
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                informationSpeakerBaseClass textitem = tableItems[e.Position];

                if (textitem.ContentType == "ExternalUrl")
                {
                    Intent intent = new Intent(this, typeof(InformationDetailsSlideActivity));

                    intent.PutExtra(ApplicationConstants.subId, categorySubId);
                    // IndexId carries the 1-based srNo as a string, not the list position.
                    intent.PutExtra("IndexId", textitem.srNo.ToString());
                    intent.PutExtra("InfoTitle", textitem.InformationTitle);
                    intent.PutExtra("ActivityType", "FolderExternalUrl");
                    intent.PutExtra("ExternalUrl", textitem.ContentUrl);

                    StartActivity(intent);
                }
                else if (textitem.ContentType == "Normal")
                {
                    Intent intent = new Intent(this, typeof(InformationDetailsSlideActivity));

                    intent.PutExtra(ApplicationConstants.subId, categorySubId);
                    intent.PutExtra("IndexId", textitem.srNo.ToString());
                    intent.PutExtra("InfoTitle", textitem.InformationTitle);
                    intent.PutExtra("ActivityType", "FolderNormal");

                    AnalyticsClient.Instance.TrackInfoView(textitem.Id, AuthToken);
                    StartActivity(intent);
                }
                OverridePendingTransition(Resource.Animation.anim_scale_up, Resource.Animation.anim_scale_down);
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Closes this screen with its own exit animation instead of the default transition.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.anim_scale_down, Resource.Animation.anim_move_out_left);
        }

        /// <summary>
        /// Handles only the Back key. From the side menu it calls Toggle, as the menu icon does;
        /// otherwise it behaves like OnBackPressed. Returning false follows either action.
        /// </summary>
        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
                return base.OnKeyUp(keyCode, e);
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
        /// <summary>
        /// Rebuilds the list from the local database. It requeries the folder, refreshes the
        /// heading count, clears cached images of updated items, rebuilds tableItems with srNo from
        /// 1 and sets a new adapter. Any exception is swallowed, leaving the list as it was at the
        /// point of failure.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            try
            {
                listItems = SQLClient.getInstance().GetFolderItemFromCustomCategories(Convert.ToInt32(categorySubId), GlobleEventId);
                tableItems.Clear();
                txtHeading.Text = FolderName + " (" + listItems.Count + ")";
                int count = 1;

                // For each id in Utils.updatedInformationItemIDs, the "<id>.Webp" file in the
                // cache directory is deleted and Picasso's cache entry for that file is
                // invalidated, so changed icons load fresh. The id list is then cleared so this
                // happens only once per update.
                if (Utils.updatedInformationItemIDs.Count > 0)
                {
                    for (var i = 0; i < Utils.updatedInformationItemIDs.Count; i++)
                    {
                        Java.IO.File file = new Java.IO.File(CacheDir, Utils.updatedInformationItemIDs[i] + ".Webp");
                        file.Delete();
                        MyApp.picassoWithCache.Invalidate(file);
                    }
                    Utils.updatedInformationItemIDs.Clear();
                }

                for (int i = 0; i < listItems.Count; i++)
                {
                    tableItems.Add(new informationSpeakerBaseClass()
                    {
                        srNo = count,
                        Id = listItems[i].customCategoryItemId,
                        InformationTitle = listItems[i].Name,
                        InformationImage = listItems[i].IconUrl,
                        ContentType = listItems[i].ContentType,
                        ContentUrl = listItems[i].ContentUrl

                    });
                    count++;
                }

                adapter = new informationSpeakerListAdapter(this, tableItems);
                listView.Adapter = adapter;
                adapter.NotifyDataSetChanged();
                listView.InvalidateViews();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows local data at once, then refreshes from the server when a network connection is
        /// active. The API result string decides the outcome: "success" reloads from the database,
        /// while "failed", "retry" or anything else opens a Retry/Cancel dialog wired to
        /// HandleService. Every path turns the spinner off again.
        /// </summary>
        public void AddValuesToDatabase()
        {
            SetValuesFromDatabase();
            if (!refreshInProgress)
            {
                refreshInProgress = true;
                refresher.Refreshing = true;
            }

            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                if (activeConnection != null && activeConnection.IsConnected)
                {

                    // The API call runs on a thread-pool task. ContinueWith then hops back with
                    // RunOnUiThread, because the adapter and the refresher may only be touched on
                    // the UI thread.
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().GetCustomCategories(AuthToken, GlobleEventId).ContinueWith((t2) =>
                        {
                            RunOnUiThread(() =>
                            {
                                try
                                {
                                    // Reading t2.Result on a faulted task throws, so that case
                                    // goes to the catch, which stops the spinner and falls back to
                                    // the local data.
                                    if (t2.Result == "success")
                                    {
                                        SetValuesFromDatabase();
                                    }
                                    else if (t2.Result == "failed" || t2.Result == "retry")
                                    {
                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService, false);
                                    }
                                    else
                                    {
                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService, false);
                                    }
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                }
                                catch (Exception ex)
                                {
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                    SetValuesFromDatabase();
                                    Console.WriteLine(ex.Message);
                                }
                            });
                        });
                    });
                }
                else
                {
                    // Offline, the screen keeps the local rows and tells the user there is no
                    // connection.
                    Toast.MakeText(this, Resources.GetString(Resource.String.no_internet_connection), ToastLength.Short).Show();
                    SetValuesFromDatabase();
                    refreshInProgress = false;
                    refresher.Refreshing = false;
                }
            }
            catch (Exception ex)
            {
                refreshInProgress = false;
                refresher.Refreshing = false;
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Pull-to-refresh uses state 2, so a swipe always goes to the server.
        /// </summary>
        private void HandleRefresh(object sender, EventArgs e)
        {
            setValues(2);
        }

        /// <summary>
        /// Callback for the Retry/Cancel dialog: true (Retry) fetches again through
        /// AddValuesToDatabase, false only reloads local rows.
        /// </summary>
        public void HandleService(bool isClick)
        {
            if (isClick)
            {
                AddValuesToDatabase();
            }
            else
            {
                SetValuesFromDatabase();
            }
        }

        /// <summary>
        /// state 1 shows local rows when the folder has any and fetches only when it is empty;
        /// state 2 always fetches. Any other value only refreshes listItems without touching the
        /// view.
        /// </summary>
        public void setValues(int state)
        {
            try
            {
                listItems = SQLClient.getInstance().GetFolderItemFromCustomCategories(Convert.ToInt32(categorySubId), GlobleEventId);

                if (state == 1)
                {
                    if (listItems.Count > 0)
                    {
                        SetValuesFromDatabase();
                    }
                    else
                    {
                        AddValuesToDatabase();
                    }
                }
                else if (state == 2)
                {
                    AddValuesToDatabase();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Runs after OnCreate as well, so the freshness check also happens on first display.
        /// Resetting isBack means a true value skips only one resume.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if(!isBack)
            {
                RefreshIfGreaterThan15();
            }
            isBack = false;
            
        }

        /// <summary>
        /// Decides between local and server data by the age of the last custom-category sync. A
        /// missing utility row counts as a sync five years ago. Example with a threshold of 15: a
        /// stored time 20 minutes back calls setValues(2), 10 minutes back calls setValues(1).
        /// Failures are swallowed, leaving the list as OnCreate built it.
        /// </summary>
        private void RefreshIfGreaterThan15()
        {
            try
            {

                List<Utility> utlityList = SQLClient.getInstance().GetUtility(GlobleEventId);
                DateTime datetime;
                if (utlityList.Count > 0)
                {
                    datetime = Convert.ToDateTime(utlityList[0].customCategoryDatetime);
                }
                else
                {
                    datetime = DateTime.Now.AddYears(-5);
                }
                Console.Error.WriteLine("DateTime.Now : " + DateTime.Now.ToUniversalTime());
                Console.Error.WriteLine("SqlLastTime : " + datetime.ToString());
                // The current time is taken in UTC before subtracting the stored value, so the gap
                // is measured in minutes through TotalMinutes.
                var timeSpan = DateTime.Now.ToUniversalTime() - datetime;

                if (timeSpan.TotalMinutes > Utils.refreshTime)
                {
                    setValues(2);
                }
                else
                {
                    setValues(1);
                    Console.WriteLine("Less than 15");
                }
            }
            catch (Exception)
            {

            }
        }
    }

    /// <summary>
    /// Extends Java.Lang.Object so it can be stored in View.Tag, which GetView reads back from
    /// recycled row views.
    /// </summary>
    public class InformationSpeakerItemHolder : Java.Lang.Object
    {
        public LinearLayout LinListItemLayout { get; set; }
        public LinearLayout LinTitleLayout { get; set; }
        public ImageView imgInformation { get; set; }
        public TextView lblInformationTitle { get; set; }
        public TextView txtDetailArrow { get; set; }
        public TextView lblInformationIcon { get; set; }
    }

    /// <summary>
    /// One row of the folder list, copied from a CustomCategories record. srNo is the 1-based
    /// display order, and ContentType chooses what a tap opens.
    /// </summary>
    public class informationSpeakerBaseClass
    {
        public int Id { get; set; }
        public int srNo { get; set; }
        public string InformationImage { get; set; }
        public string InformationTitle { get; set; }
        public string ContentType { get; set; }
        public string ContentUrl { get; set; }
    }

    /// <summary>
    /// Stores the list reference it is given, so it reads the activity's tableItems directly. Item
    /// ids are simply positions.
    /// </summary>
    public class informationSpeakerListAdapter : BaseAdapter<informationSpeakerBaseClass>
    {
        private readonly List<informationSpeakerBaseClass> items;
        private readonly Activity context;
        public informationSpeakerListAdapter(Activity context, List<informationSpeakerBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override informationSpeakerBaseClass this[int index]
        {
            get { return items[index]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        /// <summary>
        /// Builds a row when no holder is found on the incoming view: a FontAwesome arrow, the
        /// title, and either a remote image or a round fallback icon. Exceptions are swallowed, and
        /// whatever view exists at that point is returned.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            InformationSpeakerItemHolder holder = null;
            View view = convertView;
            try
            {
                if (view != null)
                    holder = view.Tag as InformationSpeakerItemHolder;

                if (holder == null)
                {
                    holder = new InformationSpeakerItemHolder();

                    // Inflated with a null parent, so the layout's own root layout parameters are
                    // not applied from a parent.
                    view = context.LayoutInflater.Inflate(Resource.Layout.InformationSpeakerListItem, null);
                    var item = this.items[position];

                    float fontScale = context.Resources.Configuration.FontScale;
                    holder.LinListItemLayout = view.FindViewById<LinearLayout>(Resource.Id.LinListItemLayout);
                    holder.LinTitleLayout = view.FindViewById<LinearLayout>(Resource.Id.LinTitleLayout);

                    holder.txtDetailArrow = view.FindViewById<TextView>(Resource.Id.txtDetailArrow);
                    holder.txtDetailArrow.Text = "\xf105";
                    holder.txtDetailArrow.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);

                    holder.txtDetailArrow.SetTextColor(Util.GetColorEx(context, Resource.Color.fadegray));

                    holder.lblInformationTitle = view.FindViewById<TextView>(Resource.Id.lblInformationTitle);
                    holder.lblInformationTitle.SetTypeface(FontFactory.GetFontMedium(context), TypefaceStyle.Normal);
                    holder.lblInformationTitle.Text = item.InformationTitle;
                    holder.imgInformation = view.FindViewById<ImageView>(Resource.Id.imgInformation);

                    holder.lblInformationIcon = view.FindViewById<TextView>(Resource.Id.lblInformationIcon);
                    holder.lblInformationIcon.SetTextColor(Util.GetColorEx(context, Resource.Color.colortext));
                    holder.lblInformationIcon.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
                    holder.lblInformationIcon.Text = "\xf05a";

                    holder.lblInformationIcon.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    holder.lblInformationIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    // The fallback icon sits on a circle filled and stroked with the top-bar
                    // background colour. When that colour is not dark, the circle uses the
                    // foreground colour and the glyph takes the background colour, swapping the
                    // two.
                    GradientDrawable circle = new GradientDrawable();
                    circle.SetShape(ShapeType.Oval);
                    circle.SetCornerRadius(100);
                    circle.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    circle.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                    if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                    {
                        circle.SetColor(Color.ParseColor(Utils.topNavForegroundColor));
                        circle.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                        holder.lblInformationIcon.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    }

                    holder.lblInformationIcon.SetBackgroundDrawable(circle);

                    DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;

                    // Above Util.FontScaleFactor the row grows with the font. The image size in dp
                    // comes from CalculateInformationHeight, and the title starts 5 dp further in.
                    // Example: a phone at scale 1.3 gives an 85 dp image with text starting at 90
                    // dp. Tablets override this with 95/100 dp above Util.TabThresholdScaleFactor,
                    // or 60/65 dp below it.
                    if (fontScale > Util.FontScaleFactor)
                    {
                        int height = CalculateInformationHeight(fontScale);
                        int ImageDimention = (int)Util.DipToPixels(context, height);
                        int TextStartMargin = (int)Util.DipToPixels(context, height + 5);


                        if (Util.IsTablet(context, displayMetrics))
                        {
                            if (fontScale > Util.TabThresholdScaleFactor)
                            {
                                ImageDimention = (int)Util.DipToPixels(context, 95);
                                TextStartMargin = (int)Util.DipToPixels(context, 100);
                            }
                            else
                            {
                                ImageDimention = (int)Util.DipToPixels(context, 60);
                                TextStartMargin = (int)Util.DipToPixels(context, 65);
                            }
                        }

                        int TextEndMargin = (int)Util.DipToPixels(context, 30);
                        // Width and height are set to the same value, so the image box stays
                        // square.
                        holder.LinListItemLayout.LayoutParameters.Height = ImageDimention;
                        holder.LinListItemLayout.LayoutParameters.Width = ImageDimention;



                        RelativeLayout.LayoutParams rowparams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ImageDimention);
                        rowparams.SetMargins(TextStartMargin, 0, TextEndMargin, 0);
                        holder.LinTitleLayout.LayoutParameters = rowparams;
                        holder.lblInformationTitle.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ImageDimention);

                    }
                    else
                    {

                        // At normal font scales the image box is a fixed 60 dp square and the
                        // title row uses the same height; no margins are set here.
                        int ImageDimention = (int)Util.DipToPixels(context, 60);
                        holder.LinListItemLayout.LayoutParameters.Height = ImageDimention;
                        holder.LinListItemLayout.LayoutParameters.Width = ImageDimention;
                        holder.lblInformationTitle.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ImageDimention);
                    }



                    // With no image URL, a built-in drawable is shown and the overlay icon stays
                    // visible. Otherwise the icon is set to Invisible, which keeps its space, and
                    // Picasso loads the URL with that drawable as a placeholder.
                    if (string.IsNullOrEmpty(item.InformationImage))
                    {
                        holder.imgInformation.SetImageResource(Resource.Drawable.icoArea);
                        holder.lblInformationIcon.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        holder.lblInformationIcon.Visibility = ViewStates.Invisible;
                        MyApp.picassoWithCache.Load(item.InformationImage)
                            .Placeholder(Resource.Drawable.icoArea).Into(holder.imgInformation);
                    }
                }
            }
            catch (Exception)
            {
            }
            return view;
        }
        /// <summary>
        /// Only used on the large-font path: scales above 1.19 get 85 dp, all others 75 dp.
        /// </summary>
        int CalculateInformationHeight(float scale)
        {

            if (scale > 1.19f)
            {
                return 85;
            }
            else
            {
                return 75;
            }
        }
    }
}
