/*
 * Shows the event's photo gallery in a grid, loaded as JSON through the API client each time the
 * screen resumes or the user pulls to refresh. OnCreate reads the auth token from secure storage
 * and wires the views. OnResume and the swipe handler both call setvalue, which checks
 * connectivity, fetches the JSON on a worker task and hands it to LoadGallery. LoadGallery
 * rebuilds the shared tableItems list and binds a fresh adapter on the UI thread, and a grid tap
 * reads that same list by position to open the detail screen.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using EventApp.HelperClasses;

namespace EventApp
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Label = "")]

    public class ImageGalleryActivity : BaseActivity
    {
        RelativeLayout RelativeTopNav;
        TextView lblMainHeaderTitle, txtBackArrow;
        string AuthToken;
        string GlobleEventId;
        GridView gridview;
		AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout refresher;
		/// <summary>
		/// Set when setvalue starts a load and cleared on each exit path, including from the worker
		/// thread.
		/// </summary>
		bool refreshInProgress;
		/// <summary>
		/// One list shared by LoadGallery, the adapter and the grid click handler; it is cleared
		/// and refilled in place, so positions in the grid always index into it.
		/// </summary>
		readonly List<ImageGalleryBase> tableItems = new List<ImageGalleryBase>();
        private GalleryAdapter adapter;
        /// <summary>
        /// Static so its value outlives this instance; OnResume skips one reload while it is true
        /// and always resets it to false afterwards.
        /// </summary>
        public static bool isBackFromDetails;
        TextView emptyList;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ImageGalleryActivity);
            // The menu slides in from the left and can be dragged from anywhere on the screen;
            // Toggle opens or closes it.
            SlidingMenu.Mode = SlidingMenuSharp.MenuMode.Left;
            SlidingMenu.TouchModeAbove = SlidingMenuSharp.TouchMode.Fullscreen;
			refresher = FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.refresher);
			refresher.SetColorSchemeResources(Resource.Color.agenda_detail, Resource.Color.red, Resource.Color.orange, Resource.Color.green);
			refresher.Refresh += HandleRefresh;
            // Both keys below are built from the current app id, so the token and event id are the
            // ones stored for that app.
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
            GlobleEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));

            txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackIcon);
            lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.ProgramTitle);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            emptyList = FindViewById<TextView>(Resource.Id.empty);

            lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtBackArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            lblMainHeaderTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
            emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
            gridview = FindViewById<GridView>(Resource.Id.GridView);
            // Rendered with the icon font set above; tapping it toggles the sliding menu rather
            // than going back.
            txtBackArrow.Text = "\uf0c9";

            txtBackArrow.Click += (sender, e) =>
            {
                Toggle();
            };

			gridview.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs args) =>
            {
                ImageGalleryBase targetItem = tableItems[args.Position];
                // Items without a thumbnail URL do nothing when tapped.
                if (!string.IsNullOrEmpty(targetItem.ThumbUrl))
                {
                    var intent = new Intent(this, typeof(ImageGalleryDetailActivity));
                    intent.PutExtra("ThumbUrl", targetItem.ThumbUrl);
                    intent.PutExtra("OriginalUrl", targetItem.OriginalUrl);
                    intent.PutExtra("ImageTitle", targetItem.ImageTitle);
                    StartActivity(intent);
                    // The detail screen slides up from the bottom while this one stays in place.
                    OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.hold);
                }
            };

            ImageView image_statusbar = FindViewById<ImageView>(Resource.Id.statusBar);
            Point navBarSize = Util.GetNavigationBarSize(Application.Context);
            // Sizes the status-bar spacer view to the Y value of the navigation bar size.
            image_statusbar.LayoutParameters.Height = navBarSize.Y;
        }

		protected override async void OnResume()
		{
			base.OnResume();
            if (!isBackFromDetails)
            {
				// The loading HUD shown here is dismissed by setvalue on every path, success or
				// failure.
				EventApp.CustomAndHud.CustomAndHudDialog.Shared.Show(this, Android.App.Application.Context.Resources.GetString(Resource.String.loading));
				await setvalue();
			}
            isBackFromDetails = false;
            
        }

		async void HandleRefresh(object sender, EventArgs e)
		{
			await setvalue();
		}

        public async Task setvalue()
        {
			// Marks a load as running and shows the spinner; if a load is already marked, neither
			// is set again.
			if (!refreshInProgress)
			{
				refreshInProgress = true;
				refresher.Refreshing = true;
			}

			try
			{
                // ActiveNetworkInfo is null when there is no network, so both checks are needed.
                var activeConnection = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                if ((activeConnection != null) && activeConnection.IsConnected)
                {
					// The request runs on a worker thread; the continuation below is not on the UI
					// thread, so every view change there goes through RunOnUiThread.
					await Task.Run(async () =>
					{
						await APIClient.getInstance().GetGalleryJson(AuthToken).ContinueWith(t1 =>
						{
							// If the request faulted, reading Result throws; that surfaces through
							// both awaits into the catch below, which resets the spinner and shows
							// the message.
							if (!string.IsNullOrEmpty(t1.Result))
							{
								Console.WriteLine(t1.Result);
								// Called on the worker thread; LoadGallery marshals its own view
								// updates.
								LoadGallery(t1.Result);
							}
							else
							{
								RunOnUiThread(() =>
								{
									gridview.Visibility = Android.Views.ViewStates.Gone;
									emptyList.Visibility = Android.Views.ViewStates.Visible;
								});
							}
							refreshInProgress = false;
							RunOnUiThread(() =>
							{
								refresher.Refreshing = false;
                                CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
							});
						});
					});
				}
				else
				{
					// No await has run on this path, so it is still on the caller's UI thread and
					// can touch views directly.
					Toast.MakeText(this, Application.Context.Resources.GetString(Resource.String.no_network), ToastLength.Short).Show();
					gridview.Visibility = Android.Views.ViewStates.Gone;
                    emptyList.Visibility = Android.Views.ViewStates.Visible;
					refreshInProgress = false;
					refresher.Refreshing = false;
					EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                }
			}
			catch (Exception ex)
			{
				refreshInProgress = false;
				refresher.Refreshing = false;
				CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
			}
        }


        /// <summary>
        /// Expects a JSON array whose elements each have ThumbUrl, FullUrl and Caption; FullUrl
        /// becomes OriginalUrl. For example [{"ThumbUrl":"a","FullUrl":"b","Caption":"c"}] yields
        /// one item. A missing key makes ToString throw, which lands in the catch and leaves the
        /// list partly filled and the old adapter bound.
        /// </summary>
        public void LoadGallery(string JsonString)
        {
            try
            {
                // Parsing happens before Clear, so a malformed string keeps the previous items.
                var array = JArray.Parse(JsonString);

                tableItems.Clear();
                for (int i = 0; i < array.Count; i++)
                {
                    tableItems.Add(new ImageGalleryBase()
                    {
                        ThumbUrl = array[i]["ThumbUrl"].ToString(),
                        OriginalUrl = array[i]["FullUrl"].ToString(),
                        ImageTitle = array[i]["Caption"].ToString()
                    });
                }
                RunOnUiThread(() =>
                {
                    // A new adapter is built on each load over the same list.
                    adapter = new GalleryAdapter(this, tableItems);
                    gridview.Adapter = adapter;
                    // An empty array shows the empty label in place of the grid.
                    if (adapter.IsEmpty)
                    {
                        gridview.Visibility = Android.Views.ViewStates.Gone;
                        emptyList.Visibility = Android.Views.ViewStates.Visible;
                    }
                    else
                    {
                        gridview.Visibility = Android.Views.ViewStates.Visible;
                        emptyList.Visibility = Android.Views.ViewStates.Gone;
                    }
                });
            }
            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
                    CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                });
            }
        }



        /// <summary>
        /// Back opens or closes the sliding menu instead of leaving the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            Toggle();
        }
    }
}
