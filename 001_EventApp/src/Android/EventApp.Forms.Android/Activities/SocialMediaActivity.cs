/*
 * Shows an event's news and social feed list with swipe-to-refresh, using rows cached in the local
 * SQL store and fetching from the server when the stored last-fetch time is older than
 * Utils.refreshTime minutes. OnCreate reads the app id, auth token and event id from secure
 * storage and wires the views; OnResume then has RefreshIfGreaterThan15 choose state 1 (cache
 * first) or state 2 (server) for SetValues. AddValuesToDatabase shows cached rows at once, then
 * calls GetNewsFeed on a worker thread and returns to the UI thread either to reload from SQL or
 * to open a retry dialog, whose answer comes back through HandleService. SetValuesFromDatabase
 * rebuilds tableItems and the adapter. A row tap opens the detail screen and records the time of
 * the first tap for that feed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;

using System.Text;
using Xamarin.Essentials;
using SQLite;
using EventApp.Core.HelperClasses.APICalls;

namespace EventApp
{
    #region SocialMedia Activity Start
    /// <summary>
    /// Portrait-only activity with an empty label.
    /// </summary>
    [Activity(Label = "",
    #region Screen Orientation S
    ScreenOrientation = ScreenOrientation.Portrait
    #endregion Screen Orientation E
    )]
    public class SocialMediaActivity : BaseActivity
    {
        #region Declaration
        TextView txtHeading, txtSliderIcon, emptyList;
        ListView listView;
        RelativeLayout RelativeTopNav;
        /// <summary>
        /// Rows shown by the adapter. SetValuesFromDatabase clears and refills this list in place,
        /// and the adapter holds the same reference, so OnListItemClick indexes exactly what is on
        /// screen.
        /// </summary>
        List<SocialMediaBaseClass> tableItems = new List<SocialMediaBaseClass>();
        /// <summary>
        /// Raw feed rows as last read from SQL for GlobleEventId.
        /// </summary>
        List<NewsFeeds> NewsFeeds = new List<NewsFeeds>();
        SocialMediaListAdapter adapter;
        SwipeRefreshLayout refresher;
        /// <summary>
        /// Guards the spinner start. Every completion path of AddValuesToDatabase sets it back to
        /// false.
        /// </summary>
        bool refreshInProgress;
        string AuthToken;
        /// <summary>
        /// Event id parsed from secure storage. It keys the SQL query, the per-event storage keys,
        /// the advertisement and the analytics call.
        /// </summary>
        int GlobleEventId;
        LinearLayout linearLayoutbottom;
        ImageView imgAdvertise;
        /// <summary>
        /// Fixed en-US format used both to write and to parse the stored timestamps, so the text
        /// written on one visit can be read back on the next.
        /// </summary>
        System.Globalization.DateTimeFormatInfo fmt;
        #endregion Declaration

        #region Oncreate
        /// <summary>
        /// Any exception inside the try, including a storage read or parse failure, ends setup and
        /// shows its message as a short toast.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            #region Set Layout & Initialize S
            SetContentView(Resource.Layout.SocialMediaLayout);
            try
            {
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                this.AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                var EventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                // Convert.ToInt32 yields 0 for a null string and throws FormatException for
                // non-numeric text, which is caught below.
                this.GlobleEventId = Convert.ToInt32(EventId);

                // A fixed culture makes the "f" pattern produce and accept the same text whatever
                // the device locale is.
                fmt = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
                #region Find Control S
                txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                listView = FindViewById<ListView>(Resource.Id.listView);
                emptyList = FindViewById<TextView>(Resource.Id.emptyList);
                emptyList.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                imgAdvertise = FindViewById<ImageView>(Resource.Id.imgAdvertise);
                linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.linearLayoutbottom);
                #endregion Find Control E

                #region Icon Set Into Control S
                // Glyph from the icon font. It only renders correctly with the FontAwesome
                // typeface set on the next line.
                txtSliderIcon.Text = "\uF0C9";
                txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);

                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtSliderIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                #endregion Icon Set Into Control S

                #region navigation Transpernant S
                ImageView txtTopBar = FindViewById<ImageView>(Resource.Id.txtTopBar);

                // The top bar image takes its height from the Y value of the navigation bar size
                // returned by Util.
                Point size = Util.GetNavigationBarSize(Android.App.Application.Context);
                txtTopBar.LayoutParameters.Height = size.Y;
                #endregion navigation Transpernant E

                // Fills the bottom advertisement area for this event using the auth token.
                Util.GenerateAdvertisement(this, null, GlobleEventId, imgAdvertise, linearLayoutbottom, AuthToken);

                listView.ItemClick += OnListItemClick;

                #region Refresher S
                refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout1);
                refresher.SetColorSchemeColors(Resource.Color.AppBaseColor, Resource.Color.primarycolor, Resource.Color.primarydarkcolor, Resource.Color.accentcolor);
                // Pull-to-refresh always uses state 2, so it always goes to the server when
                // online.
                refresher.Refresh += HandleRefresh;
                #endregion Refresher E

                #region Click S
                // The slider icon and the back button (see OnBackPressed) both open or close the
                // side menu through Toggle.
                txtSliderIcon.Click += delegate
                {
                    Toggle();
                };
                #endregion Click E

                // Analytics runs on a worker thread and is not awaited, so screen setup does not
                // wait for it.
                Task.Run(async () => {
                    await AnalyticsClient.Instance.TrackViewAppear("SocialMedia", this.GlobleEventId, this.AuthToken);
                });
            }
            #endregion Set Layout & Initialize E
            #region Try-Catch S
            catch (System.Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
            #endregion Try-Catch E
        }
        #endregion Oncreate

        #region Override Method S
        /// <summary>
        /// Runs on every return to the foreground, so the cache-or-server decision is made again on
        /// each visit.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            await RefreshIfGreaterThan15();

        }

        /// <summary>
        /// Compares the stored last-fetch time with now. With a refreshTime of 15, a stamp 20
        /// minutes old gives 20 &gt; 15 and takes state 2; a stamp 5 minutes old takes state 1.
        /// </summary>
        async Task RefreshIfGreaterThan15()
        {
            DateTime TimeFrom15;
            DateTime timenow = DateTime.Now;
            // Round-tripping now through the "f" pattern drops the seconds, so both sides of the
            // subtraction have the same minute precision as the stored stamp.
            DateTime CurrentTime = Convert.ToDateTime(timenow.ToString("f", fmt), fmt);
            int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            // Key is scoped to the app id and event id, so each event keeps its own last-fetch
            // time.
            var timestamp = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(GlobleEventId), "LastSocialMediaTime_"));
            if (string.IsNullOrEmpty(timestamp))
            {
                // A missing stamp is treated as five years old, so the server path is taken on the
                // first visit.
                TimeFrom15 = DateTime.Now.AddYears(-5);
            }
            else
            {
                TimeFrom15 = Convert.ToDateTime(timestamp, fmt);
            }
            TimeSpan timefrom = CurrentTime - TimeFrom15;
            if (timefrom.TotalMinutes > Utils.refreshTime)
            {
                //Call API
                await SetValues(2);
                Console.WriteLine("greate than 15");
                // Written once SetValues returns. The request started in AddValuesToDatabase is
                // not awaited, so the stamp is set whatever that request later returns.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(GlobleEventId), "LastSocialMediaTime_"), System.DateTime.Now.ToString("f", fmt));
            }
            else
            {
                //Call SQL
                await SetValues(1);
                Console.WriteLine("Less than 15");

            }
        }
        #endregion Override Method E
        #region Add and Set Values S
        /// <summary>
        /// Cached rows are shown first, so the list has content while the network call runs.
        /// </summary>
        public async Task AddValuesToDatabase()
        {
            SetValuesFromDatabase();
            try
            {
                // Starts the spinner only if no refresh is already marked as running.
                if (!refreshInProgress)
                {
                    refreshInProgress = true;
                    refresher.Refreshing = true;
                }

                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                // With no active or connected network, the offline branch below shows the cache
                // and a toast instead.
                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    // The request runs on a worker thread. Its continuation switches to the UI
                    // thread with RunOnUiThread because it touches views and dialogs.
                    Task.Run(async () => {
                        await APIClient.getInstance().GetNewsFeed(AuthToken, GlobleEventId).ContinueWith(t =>
                        {
                            RunOnUiThread(() =>
                            {
                                try
                                {
                                    // On "success" the list is reloaded from SQL. Any other result
                                    // opens a Retry/Cancel dialog, and the two dialogs differ only
                                    // in their message.
                                    if (t.Result == "success")
                                    {
                                        SetValuesFromDatabase();
                                        CustomAndHudDialog.Shared.Dismiss();
                                    }
                                    else if (t.Result == "failed" || t.Result == "retry")
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        //Retry Popup
                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService, false);
                                    }
                                    else
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService, false);
                                    }
                                    // Clears the refresh flag and spinner on every handled result.
                                    // The catch below does the same and falls back to the cached
                                    // rows.
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                }
                                catch (Exception ex)
                                {
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                    SetValuesFromDatabase();
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Console.WriteLine(ex.Message);
                                }
                            });
                        });
                    });
                }
                else
                {
                    // Offline path: shows the no-network message, keeps the cached rows and stops
                    // the spinner.
                    Toast.MakeText(this, Resources.GetString(Resource.String.application_error_nonetwork), ToastLength.Short).Show();
                    SetValuesFromDatabase();
                    refreshInProgress = false;
                    refresher.Refreshing = false;
                    CustomAndHudDialog.Shared.Dismiss();
                }
            }
            catch (System.Exception e)
            {
                refreshInProgress = false;
                refresher.Refreshing = false;
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Maps each SQL feed row to a SocialMediaBaseClass (title, feed type, source, feed id) and
        /// binds a new adapter. With zero rows, the list shows emptyList through EmptyView.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            NewsFeeds = SQLClient.getInstance().GetNewFeeds(GlobleEventId);
            #region For tableItems S
            // Clearing rather than replacing keeps the list object that the previous adapter and
            // OnListItemClick refer to.
            tableItems.Clear();
            for (int i = 0; i < NewsFeeds.Count; ++i)
            {
                tableItems.Add(new SocialMediaBaseClass
                {
                    SocialMediaTitle = NewsFeeds[i].Name,
                    SocialMediaFeedType = NewsFeeds[i].FeedType,
                    SocialMediaSource = NewsFeeds[i].Source,
                    FeedId = NewsFeeds[i].feedId
                });
            }
            #endregion For tableItems E

            adapter = new SocialMediaListAdapter(this, tableItems);

            listView.Adapter = adapter;
            listView.EmptyView = emptyList;
            listView.InvalidateViews();
            adapter.NotifyDataSetChanged();

        }
        /// <summary>
        /// State 1 shows the cache when it has rows and otherwise fetches from the server. State 2
        /// fetches from the server in both branches. Any other value only reloads NewsFeeds without
        /// updating the view.
        /// </summary>
        public async Task SetValues(int state)
        {
            try
            {
                NewsFeeds = SQLClient.getInstance().GetNewFeeds(GlobleEventId);

                if (state == 1)
                {
                    //Timestamp Less Than 15 minutues
                    if (NewsFeeds.Count > 0)
                    {
                        //Show SQL
                        SetValuesFromDatabase();
                    }
                    else
                    {
                        //Call API
                        await AddValuesToDatabase();
                    }
                }
                else if (state == 2)
                {
                    //Timestamp Greate Than 15 minutues
                    if (NewsFeeds.Count > 0)
                    {
                        //Call API
                        await AddValuesToDatabase();
                    }
                    else
                    {
                        //Call API
                        await AddValuesToDatabase();
                    }
                }
            }
            catch (System.Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        #endregion Add and Set Values E

        #region Click S
        /// <summary>
        /// e.Position indexes tableItems, which is the adapter's own list. All extras are passed as
        /// strings, and FeedId is converted with ToString.
        /// </summary>
        protected async void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                SocialMediaBaseClass tlist = tableItems[e.Position];
                var intent = new Intent(this, typeof(SocialMediaDetailActivity));
                intent.PutExtra("Title", tlist.SocialMediaTitle);
                intent.PutExtra("SocialMediaFeedId", tlist.FeedId.ToString());
                intent.PutExtra("SocialMediaSource", tlist.SocialMediaSource);
                intent.PutExtra("SocialMediaFeedType", tlist.SocialMediaFeedType);
                StartActivity(intent);
                // Slide animation for the transition to the detail screen.
                OverridePendingTransition(Resource.Animation.right_in, Resource.Animation.left_out);

                #region Timestamp for how many time click on social Media S
                // Per event and feed id, only the time of the first tap is stored. Later taps find
                // a stamp and leave it unchanged.
                int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                var TimeStamp = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(GlobleEventId), tlist.FeedId.ToString()));
                if (string.IsNullOrEmpty(TimeStamp))
                {
                    System.Globalization.DateTimeFormatInfo df = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(appId, Convert.ToString(GlobleEventId), tlist.FeedId.ToString()), System.DateTime.Now.ToString("f", df));
                    Console.Error.WriteLine("Add FeedId into Timestamp " + tlist.FeedId.ToString() + "_" + GlobleEventId.ToString());
                }
                else
                {
                    Console.Error.WriteLine("Already FeedId Added into timestamp.....");
                }
                #endregion Timestamp for how many time click on social Media E

            }
            #region Try-Catch S
            catch (System.Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
            #endregion Try-Catch E       
        }
        #endregion Click E

        #region Refresh S
        /// <summary>
        /// Pull-to-refresh handler that forces state 2.
        /// </summary>
        async void HandleRefresh(object sender, EventArgs e)
        {
            await SetValues(2);
        }
        #endregion Refresh E
        #region HandleService S
        /// <summary>
        /// When isClick is true, the server fetch runs again. Otherwise only the cached rows are
        /// shown.
        /// </summary>
        public async void HandleService(bool isClick)
        {
            if (isClick)
            {
                //Call API
                await AddValuesToDatabase();
            }
            else
            {
                //Call SQL
                SetValuesFromDatabase();
            }
        }
        #endregion HandleService E

        #region OnBackPress S
        /// <summary>
        /// Back opens or closes the side menu. Base is not called, so back does not finish this
        /// activity here.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Toggle();
        }
        #endregion OnBackPress E


    }
    #endregion SocialMedia Activity End
    #region BaseClass
    /// <summary>
    /// Row model built by SetValuesFromDatabase. OnListItemClick sends its title, id, source and
    /// type to the detail screen.
    /// </summary>
    public class SocialMediaBaseClass
    {
        public string SocialMediaimg { get; set; }
        public int SocialMediaId { get; set; }
        public string SocialMediaTitle { get; set; }
        public string SocialMediaFeedType { get; set; }
        public string SocialMediaSource { get; set; }
        public int FeedId { get; set; }
    }
    #endregion  BaseClass

    #region Adapter Start
    public class SocialMediaListAdapter : BaseAdapter<SocialMediaBaseClass>
    {

        #region Declaration
        /// <summary>
        /// Holds the activity's list by reference, so changes to tableItems appear here after
        /// NotifyDataSetChanged.
        /// </summary>
        readonly List<SocialMediaBaseClass> items;
        readonly Activity context;
        #endregion Declaration

        #region Constructor
        public SocialMediaListAdapter(Activity context, List<SocialMediaBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }
        #endregion Constructor

        #region Public Methods

        #region SetValue
        /// <summary>
        /// Uses the position as the id, since rows carry no stable id for the adapter.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override SocialMediaBaseClass this[int index]
        {
            get { return items[index]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            SocialMediaBaseClass currentItem = items[position];
            // Reuses a recycled row view when one is given; otherwise inflates a new one without a
            // parent.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.SocialMediaLayoutSingleItem, null);

            TextView socialMediaTitle = view.FindViewById<TextView>(Resource.Id.txtSocialTitle);
            TextView socialImage = view.FindViewById<TextView>(Resource.Id.socialImage);

            // Typefaces are set on every bind, so a recycled view ends up the same as a new one.
            socialMediaTitle.SetTypeface(FontFactory.GetFontMedium(context), Android.Graphics.TypefaceStyle.Normal);
            socialImage.SetTypeface(FontFactory.GetFontAwesome(context), Android.Graphics.TypefaceStyle.Normal);

            socialMediaTitle.Text = currentItem.SocialMediaTitle;

            // Feed type is matched case-sensitively against three names. Any other type clears the
            // icon so that a recycled row does not keep an earlier glyph.
            if (currentItem.SocialMediaFeedType == "RSS")
            {
                socialImage.Text = "\uF09E";
            }
            else if (currentItem.SocialMediaFeedType == "Facebook")
            {
                socialImage.Text = "\uF09A";
            }
            else if (currentItem.SocialMediaFeedType == "Twitter")
            {
                socialImage.Text = "\uF099";
            }
            else
            {
                socialImage.Text = System.String.Empty;
            }

            // Trailing arrow glyph in dark gray, set on every row.
            TextView socialArrowIcon = view.FindViewById<TextView>(Resource.Id.txtSocialArrowIcon);
            socialArrowIcon.Text = "\uF105";
            socialArrowIcon.SetTypeface(FontFactory.GetFontAwesome(context), Android.Graphics.TypefaceStyle.Normal);
            socialArrowIcon.SetTextColor(Util.GetColorEx(context, Resource.Color.txtDarkGray));
            return view;


        }
        #endregion SetValue
        #endregion Public Methods

    }
    #endregion
}
