/*
 * Shows an event's information list of folders and single items, read from a local SQL store and
 * refreshed from the server when the stored data is stale or the user swipes down. OnCreate reads
 * the app id, auth token and event id from secure storage, binds the views and loads the pinned
 * folders. RefreshIfGreaterThan15 then picks between showing cached rows (setValues state 1) and
 * fetching (state 2). AddValuesToDatabase shows cached rows first, runs the API call on a
 * background task and rebuilds the list on the UI thread. tableItems backs both the adapter and
 * the click handler, so each rebuild must replace the adapter as well.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using Newtonsoft.Json;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class InformationActivity : BaseActivity
    {
        /// <summary>
        /// emptyList is set as the ListView's EmptyView after every rebuild, so it shows whenever
        /// tableItems has no rows.
        /// </summary>
        TextView txtSliderIcon, txtHeading, emptyList;
        private ListView listView;
        public bool section = false;
        RelativeLayout RelativeTopNav;
        private ImageView imgAdvertise;
        private LinearLayout linearLayoutbottom; private InformationListAdapter adapter;
        List<InformationBaseClass> tableItems = new List<InformationBaseClass>();

        /// <summary>
        /// Set only when AddValuesToDatabase starts the spinner, and cleared on every path that
        /// finishes a fetch, including failures and the offline case.
        /// </summary>
        bool refreshInProgress = false;
        private int GlobleEventId;
        private string AuthToken;
        private DateTime CurrentTime;
        private DateTimeFormatInfo fmt;
        private List<PinnedFolder> pinnedFolders;
        /// <summary>
        /// Lets OnCreate see that OnResume already ran while OnCreate was waiting on secure
        /// storage, so OnCreate must do the refresh check itself.
        /// </summary>
        private bool hasResumed;
        /// <summary>
        /// Static, so it is shared by every instance of this activity. When true, the next OnResume
        /// skips the staleness check and then resets it to false.
        /// </summary>
        public static bool isBackFromDetails;

        List<CustomCategories> listItems = new List<CustomCategories>();
        private SwipeRefreshLayout refresher;
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.information);
            try
            {
                // After this first await, OnCreate can return control and OnResume can run before
                // the fields below are set. pinnedFolders is still null then, so OnResume skips
                // its refresh and the hasResumed check near the end catches up.
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                var id = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                // Convert.ToInt32 turns a null string into 0, while a non-numeric string throws
                // FormatException, which the catch below shows as a toast.
                GlobleEventId = Convert.ToInt32(id);
                fmt = new CultureInfo("en-US", true).DateTimeFormat;
                DateTime current = DateTime.Now;
                // Formatting with the "f" pattern and parsing back drops the seconds, so
                // CurrentTime is the current local time rounded down to the minute.
                CurrentTime = Convert.ToDateTime(current.ToString("f", fmt), fmt);
                txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                emptyList = FindViewById<TextView>(Resource.Id.id_empty);
                emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                imgAdvertise = FindViewById<ImageView>(Resource.Id.imgAdvertise);
                linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.linearLayout);
                // The private-use code point renders as an icon only because the FontAwesome
                // typeface is applied on the next line.
                txtSliderIcon.Text = "\uf0c9";
                txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtSliderIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                Util.GenerateAdvertisement(this, null, GlobleEventId, imgAdvertise, linearLayoutbottom, AuthToken);
                ImageView imgtopcurve = FindViewById<ImageView>(Resource.Id.imgtopcurve);
                Point size = Util.GetNavigationBarSize(Android.App.Application.Context);
                // Sizes the decorative top curve to the Y value returned by
                // Util.GetNavigationBarSize.
                imgtopcurve.LayoutParameters.Height = size.Y;
                txtSliderIcon.Click += delegate
                {
                    Toggle();
                };
                listView = FindViewById<ListView>(Resource.Id.listView1);
                listView.ItemClick += OnListItemClick;
                refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
                refresher.SetColorSchemeResources(Resource.Color.colorPrimary, Resource.Color.colorBg, Resource.Color.colorGreen, Resource.Color.colorSkyblue);
                refresher.Refresh += HandleRefresh;
                // Must be loaded before any list rebuild, because SetValuesFromDatabase filters
                // categories against these folders.
                pinnedFolders = SQLClient.getInstance().GetAllPinnedFolders();
                isBackFromDetails = false;
                // Runs only when OnResume came first and skipped its refresh because pinnedFolders
                // was still null. Either way, exactly one staleness check runs at startup.
                if (hasResumed)
                    await RefreshIfGreaterThan15();

                // The analytics call runs on a worker thread, so blocking on .Result there does
                // not stall the UI thread.
                Task.Run(() =>
                {
                    var eventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result;
                    AnalyticsClient.Instance.TrackViewAppear("Information", Convert.ToInt32(eventId), AuthToken);
                });
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        protected override async void OnResume()
        {
            base.OnResume();
            hasResumed = true;
            if (!isBackFromDetails && pinnedFolders != null)
            {
                await RefreshIfGreaterThan15();
            }
            isBackFromDetails = false;
        }
        /// <summary>
        /// Decides between cached and fresh data. The last fetch time comes from the first Utility
        /// row for the event. If there is none, it uses five years ago, which forces a fetch.
        /// Example: refreshTime 15, stored time 10:00, now 10:20 UTC gives 20 minutes, so
        /// setValues(2) runs. At 10:10 it gives 10 minutes, so setValues(1) runs. Any exception is
        /// swallowed and the list stays as it was.
        /// </summary>
        private async Task RefreshIfGreaterThan15()
        {
            try
            {
                DateTime dateTime;
                List<Utility> utilityItem = SQLClient.getInstance().GetUtility(GlobleEventId);
                if (utilityItem.Count > 0)
                {
                    dateTime = utilityItem[0].customCategoryDatetime;
                }
                else
                {
                    dateTime = DateTime.Now.AddYears(-5);
                }
                Console.Error.WriteLine("DateTime.Now : " + (DateTime.Now.ToUniversalTime()).ToString());
                Console.Error.WriteLine("SqlLastTime : " + dateTime.ToString());
                // The current time is converted to UTC before subtracting, while dateTime is used
                // as stored.
                if (((DateTime.Now.ToUniversalTime()) - dateTime).TotalMinutes > Utils.refreshTime)
                {
                    await setValues(2);
                    return;
                }
                else
                {
                    await setValues(1);
                }
                Console.WriteLine("Less than 15");
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Rebuilds tableItems from the local store and attaches a new adapter. Categories whose
        /// folderId matches a pinned folder are removed first. Each remaining folder appears once,
        /// and standalone items get running srNo values. Any exception, such as pinnedFolders being
        /// null while categories exist, is swallowed, and the previous list stays on screen.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            try
            {
                listItems = SQLClient.getInstance().GetCustomCategoryList(GlobleEventId);

                List<int> addedFolders = new List<int>();
                tableItems.Clear();
                int srNo = 1;
                // RemoveAll mutates the listItems field itself, so setValues' later Count checks
                // see a freshly reloaded list, not this filtered one.
                listItems.RemoveAll(x => pinnedFolders.Exists(y => y.Id == x.folderId));


                // Deletes the cached .Webp icon of each updated item and invalidates Picasso's
                // cache for that file, so the adapter loads the new image. The ID list is then
                // cleared, so this happens once per update.
                if (Utils.updatedInformationItemIDs.Count > 0)
                {
                    for (int i = 0; i < Utils.updatedInformationItemIDs.Count; i++)
                    {
                        Java.IO.File file = new Java.IO.File(CacheDir, Utils.updatedInformationItemIDs[i] + ".Webp");
                        file.Delete();
                        MyApp.picassoWithCache.Invalidate(file);
                    }
                    Utils.updatedInformationItemIDs.Clear();
                }

                for (int i = 0; i < listItems.Count; i++)
                {
                    // Entries flagged PinnedToMenu are left out of this list.
                    if (listItems[i].PinnedToMenu == false)
                    {
                        if (listItems[i].folderId > 0)
                        {

                            // Several categories can share a folderId. addedFolders keeps only the
                            // first one as a single folder row.
                            if (!addedFolders.Contains(listItems[i].folderId))
                            {
                                tableItems.Add(
                                    new InformationBaseClass
                                    {
                                        srNo = srNo,
                                        Id = listItems[i].folderId,
                                        InformationTitle = listItems[i].folderName,
                                        InformationImage = listItems[i].folderIconUrlOriginal,
                                        IsFolder = true,
                                        ContentType = listItems[i].ContentType,
                                        ContentUrl = listItems[i].ContentUrl,
                                    });
                                addedFolders.Add(listItems[i].folderId);
                            }
                        }
                        else
                        {
                            tableItems.Add(
                                new InformationBaseClass
                                {
                                    srNo = srNo,
                                    Id = listItems[i].customCategoryItemId,
                                    InformationTitle = listItems[i].Name,
                                    InformationImage = listItems[i].IconUrl,
                                    IsFolder = false,
                                    ContentType = listItems[i].ContentType,
                                    ContentUrl = listItems[i].ContentUrl,
                                });
                            // Only standalone items advance srNo, so folder rows take the current
                            // value. Example: two items in folder 7, then standalone A and B, give
                            // folder row srNo 1, A srNo 1 and B srNo 2. The detail screen receives
                            // srNo as IndexId.
                            srNo++;
                        }
                    }
                }
                adapter = new InformationListAdapter(this, tableItems);
                listView.Adapter = adapter;
                adapter.NotifyDataSetChanged();
                listView.EmptyView = emptyList;
                listView.InvalidateViews();

            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Shows cached rows at once, starts the spinner, then fetches if a network is connected.
        /// The fetch is started with Task.Run and not awaited, so this method returns before the
        /// server answers. The continuation posts back with RunOnUiThread because it touches views.
        /// </summary>
        public async Task AddValuesToDatabase()
        {
            SetValuesFromDatabase();

            if (!refreshInProgress)
            {
                refreshInProgress = true;
                refresher.Refreshing = true;
            }

            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
                NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                bool isOnline = (activeConnection != null) && activeConnection.IsConnected;


                if (isOnline)
                {
                    Task.Run(async () =>
                    {

                        await APIClient.getInstance().GetCustomCategories(AuthToken, GlobleEventId)
                        .ContinueWith(t2 =>
                        {
                            RunOnUiThread(() =>
                            {
                                try
                                {
                                    // "success" reloads the list from the local store. "failed" or
                                    // "retry" shows a Retry/Cancel dialog, and any other result
                                    // shows a generic one. Both dialogs report back through
                                    // HandleService.
                                    if (t2.Result == "success")
                                    {
                                        SetValuesFromDatabase();
                                    }
                                    else if (t2.Result == "failed" || t2.Result == "retry")
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.RetryOrCancel(this, "Retry",
                                            "Cancel",
                                            "Something went wrong", HandleService, false);
                                    }
                                    else
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.RetryOrCancel(this, "Retry",
                                            "Cancel",
                                            "Unknown Error...", HandleService, false);
                                    }

                                    // The spinner and HUD are cleared here on every result, even
                                    // while the retry dialog is showing.
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                    CustomAndHudDialog.Shared.Dismiss();
                                }
                                catch (Exception e)
                                {
                                    // Reading t2.Result throws if the API task faulted. This path
                                    // stops the spinner and redraws from cached data.
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                    SetValuesFromDatabase();
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Console.WriteLine(e.Message);
                                }
                            });
                        });
                    });

                    return;

                }
                else
                {
                    // Offline: shows a toast, keeps the cached rows and stops the spinner, because
                    // no continuation will run to do it.
                    Toast.MakeText(this, Resources.GetString(Resource.String.NoConnection), ToastLength.Short).Show();
                    SetValuesFromDatabase();
                    refreshInProgress = false;
                    refresher.Refreshing = false;
                    CustomAndHudDialog.Shared.Dismiss();
                    return;
                }

            }
            catch (Exception e)
            {
                refreshInProgress = false;
                refresher.Refreshing = false;
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// State 1 shows cached rows and fetches only when the store has no categories for the
        /// event. State 2 always goes through AddValuesToDatabase, which still draws cached rows
        /// before fetching. Any other state value does nothing.
        /// </summary>
        public async Task setValues(int state)
        {
            try
            {
                listItems = SQLClient.getInstance().GetCustomCategoryList(GlobleEventId);
                if (state == 1)
                {
                    if (listItems.Count > 0)
                    {
                        SetValuesFromDatabase();
                    }
                    else
                    {
                        await AddValuesToDatabase();
                    }
                }
                else if (state == 2)
                {
                    if (listItems.Count > 0)
                    {
                        await AddValuesToDatabase();
                    }
                    else
                    {
                        await AddValuesToDatabase();
                    }
                }
            }
            catch (Exception e)
            { 
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Pulling down always forces a server fetch, whatever the data's age.
        /// </summary>
        private async void HandleRefresh(object sender, EventArgs e)
        {
            await setValues(2);
        }
        /// <summary>
        /// Looks up the row in tableItems by position, which matches only because the adapter is
        /// built from that same list. Folders open InformationSpeakerActivity. ExternalUrl items
        /// with a non-http scheme open in another app. Other ExternalUrl items and Normal items
        /// open the in-app detail slider. A null ContentUrl or any other error shows its message as
        /// a toast.
        /// </summary>
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                InformationBaseClass selectedItem = tableItems[e.Position];
                if (selectedItem.IsFolder == true)
                {
                    Intent tblview = new Intent(this, typeof(InformationSpeakerActivity));
                    tblview.PutExtra("subId", selectedItem.Id.ToString());
                    tblview.PutExtra("FolderName", selectedItem.InformationTitle);
                    tblview.PutExtra("FromLeftMenu", false);
                    StartActivity(tblview);
                }
                else if (selectedItem.ContentType == "ExternalUrl")
                {
                    if (!selectedItem.ContentUrl.StartsWith("http://") && !selectedItem.ContentUrl.StartsWith("https://")
                        && selectedItem.ContentUrl.Contains("://"))
                    {
                        var uri = Android.Net.Uri.Parse(selectedItem.ContentUrl);
                        var intent = new Intent(Intent.ActionView, uri);

                        // ResolveActivity returns null when no installed app handles the scheme,
                        // and StartActivity would then throw. A toast is shown instead.
                        if (intent.ResolveActivity(PackageManager) != null)
                            StartActivity(intent);
                        else
                            Toast.MakeText(this, Resources.GetString(Resource.String.NoAppInstallederror), ToastLength.Short).Show();
                        // Returning here skips the slide transition below, which runs for every
                        // other branch, including an unknown ContentType that starts nothing.
                        return;
                    }
                    else
                    {
                        Intent intent;
                        intent = new Intent(this, typeof(InformationDetailsSlideActivity));
                        intent.PutExtra("subId", selectedItem.Id.ToString());
                        intent.PutExtra("IndexId", selectedItem.srNo.ToString());
                        intent.PutExtra("ActivityType", "MainExternalUrl");
                        intent.PutExtra("InfoTitle", selectedItem.InformationTitle);
                        intent.PutExtra("ExternalUrl", selectedItem.ContentUrl);
                        Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackInfoView(selectedItem.Id, AuthToken);
                        StartActivity(intent);
                    }

                }
                else if (selectedItem.ContentType == "Normal")
                {
                    Intent tblview = new Intent(this, typeof(InformationDetailsSlideActivity));
                    tblview.PutExtra("subId", selectedItem.Id.ToString());
                    tblview.PutExtra("IndexId", selectedItem.srNo.ToString());
                    tblview.PutExtra("InfoTitle", selectedItem.InformationTitle);
                    tblview.PutExtra("ActivityType", "MainNormal");
                    Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackInfoView(selectedItem.Id, AuthToken);
                    StartActivity(tblview);
                }
                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }
            catch (Exception exception)
            {
                Toast.MakeText(this, exception.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Callback from the retry dialog. True retries the fetch, false only redraws cached rows.
        /// Errors are swallowed.
        /// </summary>
        public async void HandleService(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    await AddValuesToDatabase();
                }
                else
                {
                    SetValuesFromDatabase();
                }

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Back toggles the slide menu instead of closing the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            Toggle();
        }
    }
}
