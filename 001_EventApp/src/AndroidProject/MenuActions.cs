/*
 * Three portrait-only screens, each reading the current app id, then the event id and (for two of
 * them) the auth token from AndroidSecureStorage before touching their data. MyPointViewActivity
 * compares the participant's total points with the event's top score from GamificationClass and
 * shows them as text, a progress bar and a difference message. MyTicketActivity and
 * MyInformationActivity each choose between a network refresh and a locally cached SQL copy, based
 * on connectivity and the time of the last refresh stored in a utility row. Their OnCreate is
 * async void, so a TaskCompletionSource completed at the end of OnCreate holds back the resume
 * logic until the stored values and views are ready.
 */
using System;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Runtime;
using System.Collections.Generic;
using Android.Graphics;
using Android.Net;
using System.Threading.Tasks;
using SlidingMenuSharp;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using EventApp.Core.Gamification;
using EventApp.Adapter;

namespace EventApp
{
    /// <summary>
    /// Screen showing my score against the top score for the current event, plus a points list,
    /// closing with a slide-to-bottom transition.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MyPointViewActivity : Activity
    {
        TextView txtMyscoretitle;
        TextView txtTopscoreTitle;
        TextView txtparticipantearnedpoints;
        TextView txtparticipanttotalpoints;
        TextView txtBackIcon;
        TextView txtHeading, txtpointsdiffrence;
        ProgressBar pointsComparisionbar;
        RelativeLayout RelativeTopNav;
        ListView listview;
        MyPointsListAdapter mypointslistAdapter;
        /// <summary>
        /// Event id parsed in OnCreate. It stays 0 until the awaited storage reads finish, which is
        /// why SetlayoutView runs only after them.
        /// </summary>
        int GlobleEventId = 0;

        /// <summary>
        /// Font clamping and SetContentView run before the first await, so the layout is inflated
        /// at once. InitViews and SetlayoutView run after the awaits, once the event id is known.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();
            SetContentView(Resource.Layout.mypointsview);
            Util.StatusBarColor(this);
            var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            var eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            // Convert.ToInt32 returns 0 for a null string and throws FormatException for
            // non-numeric text.
            GlobleEventId = Convert.ToInt32(eventId);
            InitViews();
            SetlayoutView();
        }

        /// <summary>
        /// Acts only on devices below API 24 that are tablets with a font scale above 1.5. It caps
        /// the scale at 1.5 and recomputes ScaledDensity from it; for example, density 2.0 gives
        /// ScaledDensity 3.0.
        /// </summary>
        void SetTabletFontScaling()
        {
            var config = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;
            if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && fontScale > 1.5)
            {
                config.FontScale = 1.5f;
                var metrics = Resources.DisplayMetrics;
                var wm = GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
                wm.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = config.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(config, metrics);
            }
        }


        /// <summary>
        /// Binds the view fields and attaches a MyPointsListAdapter to the list. Any exception here
        /// is caught and written to the console, and OnCreate continues.
        /// </summary>
        private void InitViews()
        {
            try
            {
                txtMyscoretitle = FindViewById<TextView>(Resource.Id.txtMyscoretitle);
                txtTopscoreTitle = FindViewById<TextView>(Resource.Id.txtTopscoreTitle);
                pointsComparisionbar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.conTopnavigation);
                txtparticipantearnedpoints = FindViewById<TextView>(Resource.Id.txtparticipantearnedpoints);
                txtparticipanttotalpoints = FindViewById<TextView>(Resource.Id.txtparticipanttotalpoints);
                txtpointsdiffrence = FindViewById<TextView>(Resource.Id.txtpointsdiffrence);
                txtBackIcon = FindViewById<TextView>(Resource.Id.small_btn_slide_icon2);
                txtHeading = FindViewById<TextView>(Resource.Id.txtPageheadingLabel);
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                listview = FindViewById<ListView>(Resource.Id.myPointsListview);
                mypointslistAdapter = new MyPointsListAdapter(this);
                listview.Adapter = mypointslistAdapter;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception", ex);
            }
        }


        /// <summary>
        /// Reads the participant info and the two point totals, then fills the bar, the labels and
        /// the difference message. The top-nav colours from Utils are used for contrast.
        /// </summary>
        private void SetlayoutView()
        {
            try
            {
                txtBackIcon.Text = "\uF104";
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtBackIcon.Click += delegate
                {
                    backiconBackPressed();
                };
                txtHeading.Text = Resources.GetString(Resource.String.MYPOINTS);
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtHeading.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);
                ParticipantInfo info = SQLClient.getInstance().GetParticipantInformation();
                int myTotalPoint = GamificationClass.Instance.GetMyTotalPointsForEvent(GlobleEventId);
                int topScore = GamificationClass.Instance.GetTopScoreForEvent(GlobleEventId);
                // These two checks together keep topScore at least equal to myTotalPoint. The
                // percentage therefore never exceeds 100 and the difference is never negative; for
                // example, top 0 and mine 40 become top 40, bar 100 and difference 0.
                if (topScore == 0 && myTotalPoint > 0)
                {
                    topScore = myTotalPoint;
                }
                if (myTotalPoint > topScore)
                {
                    topScore = myTotalPoint;
                }
                // Example: top 250 and mine 100 give a difference of 150 and a percentage of 40.
                int scoreDifference = calculateScoreDifference(topScore, myTotalPoint);
                float progressBarPercentage = calculateScorePercentage(topScore, myTotalPoint);
                // Convert.ToInt32(float) rounds to the nearest integer, so 66.67 becomes 67, with
                // ties going to the even value.
                pointsComparisionbar.Progress = Convert.ToInt32(progressBarPercentage);
                // API 21 and above tints the bar through ProgressTintList. Older versions mutate
                // the progress drawable so the colour filter is not shared with other users of
                // that drawable, then set it as the background.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    pointsComparisionbar.ProgressTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(Utils.topNavBackgroundColor));
                }
                else
                {
                    var drawable = pointsComparisionbar.ProgressDrawable.Mutate();
                    drawable.SetColorFilter(Color.ParseColor(Utils.topNavBackgroundColor), PorterDuff.Mode.SrcIn);
                    pointsComparisionbar.Background = drawable;
                }
                txtMyscoretitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtMyscoretitle.Text = Resources.GetString(Resource.String.MYSCORE);
                txtMyscoretitle.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtTopscoreTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtTopscoreTitle.Text = Resources.GetString(Resource.String.TOPSCORE);
                txtTopscoreTitle.SetTextColor(Color.ParseColor("#787878"));
                txtparticipantearnedpoints.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                // The "0,0" format with the invariant culture adds comma grouping and at least two
                // digits: 1234 becomes "1,234", 5 becomes "05" and 0 becomes "00".
                txtparticipantearnedpoints.Text = myTotalPoint.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture) + " / ";
                txtparticipantearnedpoints.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtparticipanttotalpoints.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtparticipanttotalpoints.Text = topScore.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture);
                txtparticipanttotalpoints.SetTextColor(Color.ParseColor("#787878"));
                // When both totals are zero, the "00" texts set above are replaced by dashes in
                // grey.
                if (myTotalPoint == 0 && topScore == 0)
                {
                    txtparticipantearnedpoints.Text = "- / ";
                    txtparticipanttotalpoints.Text = "-";
                    txtparticipanttotalpoints.SetTextColor(Color.ParseColor("#787878"));
                    txtparticipantearnedpoints.SetTextColor(Color.ParseColor("#787878"));
                }
                // On a light nav background, my score text and the bar switch to the foreground
                // colour instead of the background colour set earlier.
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    txtMyscoretitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtparticipantearnedpoints.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    if ((int)Build.VERSION.SdkInt >= 21)
                    {
                        pointsComparisionbar.ProgressTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(Utils.topNavForegroundColor));
                    }
                    else
                    {
                        var drawable = pointsComparisionbar.ProgressDrawable.Mutate();
                        drawable.SetColorFilter(Color.ParseColor(Utils.topNavForegroundColor), PorterDuff.Mode.SrcIn);
                        pointsComparisionbar.Background = drawable;
                    }
                }
                // The trailing space belongs to the number, so it falls inside the bold span built
                // below.
                var scoreString = scoreDifference.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture) + " ";
                var beforeText = Resources.GetString(Resource.String.POINTSDIFFRENCE) + " ";
                var postText = Resources.GetString(Resource.String.POINTSSUFFIX);
                var scoreStringText = $"{beforeText}{scoreString}{postText}";
                txtpointsdiffrence.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                // Three outcomes. Both zero shows the YEAHRESTSAYSDK string. Sharing the top score
                // shows YOUREFIRST, unless participant info exists with empty first and last
                // names, in which case the text is blank. Otherwise the message shows the gap with
                // the number in bold.
                if (topScore == 0 && myTotalPoint == 0)
                {
                    txtpointsdiffrence.Text = Resources.GetString(Resource.String.YEAHRESTSAYSDK);
                }
                else if (topScore > 0 && myTotalPoint == topScore)
                {
                    if (info != null && string.IsNullOrEmpty(info.FirstName) && string.IsNullOrEmpty(info.LastName))
                    {
                        txtpointsdiffrence.Text = "";
                    }
                    else
                    {
                        txtpointsdiffrence.Text = Resources.GetString(Resource.String.YOUREFIRST);
                    }
                }
                else
                {
                    Android.Text.SpannableStringBuilder wordtoSpan = Android.Text.SpannableStringBuilder.ValueOf(scoreStringText);
                    // The bold span runs from the end of beforeText to the start of postText. For
                    // example, a 10-char prefix, "150 " and a 6-char suffix give a 20-char string
                    // spanning 10 to 14.
                    wordtoSpan.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold),
                                       beforeText.Length, scoreStringText.Length - postText.Length,
                                       Android.Text.SpanTypes.ExclusiveExclusive);
                    txtpointsdiffrence.TextFormatted = wordtoSpan;
                }
                txtpointsdiffrence.SetTextColor(Color.ParseColor("#7B7B7B"));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception", ex);
            }
        }

        /// <summary>
        /// Back icon handler; it closes the screen with the same slide-to-bottom animation as the
        /// system back paths below.
        /// </summary>
        void backiconBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom);
        }

        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom);
        }

        /// <summary>
        /// Returns 0 when topPoints is 0, avoiding a division by zero. Otherwise 100 of 250 gives
        /// 40.
        /// </summary>
        private float calculateScorePercentage(int topPoints, int myPoints)
        {
            if (topPoints == 0)
            {
                return 0;
            }
            return ((float)myPoints / (float)topPoints) * 100;
        }

        /// <summary>
        /// Clamps to 0 when myPoints exceeds topPoints, so 300 against 250 gives 0 rather than -50.
        /// </summary>
        private int calculateScoreDifference(int topPoints, int myPoints)
        {
            if (myPoints > topPoints)
            {
                return 0;
            }
            return topPoints - myPoints;
        }


        /// <summary>
        /// The Back key is consumed here, returning true after finishing with the slide animation.
        /// All other keys go to the base handler.
        /// </summary>
        public override bool OnKeyUp(Android.Views.Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Android.Views.Keycode.Back)
            {
                return base.OnKeyUp(keyCode, e);
            }
            Finish();
            OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom);
            return true;
        }

        /// <summary>
        /// Wraps the incoming context before the activity uses it, so its resources see the capped
        /// font scale from the start.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Tablets are capped at Util.TabFontScaleFactor and other devices at
        /// Util.MobileThresholdScaleFactor. The new Configuration sets only FontScale, so only that
        /// value is overridden. Below a cap, a context built from the existing configuration is
        /// returned.
        /// </summary>
        Android.Content.Context useCustomConfig(Android.Content.Context context)
        {
            var displayMetrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, displayMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    var configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    var configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }

    /// <summary>
    /// Screen showing the participant's ticket image and code, with a pull-to-refresh and a drawer
    /// toggle on the slider icon.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MyTicketActivity : BaseActivity
    {
        string AuthToken;
        string EventId;
        EventApp.Core.Model.MyTicket myTicket;
        TextView lblMainHeaderTitle;
        TextView txtSliderIcon;
        AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout refresher;
        ImageView myTicketImage;
        TextView myTicketCode;
        RelativeLayout RelativeTopNav;
        /// <summary>
        /// Completed at the end of OnCreate. OnResume awaits it, so it never reads AuthToken,
        /// EventId or the views before OnCreate has finished its awaits.
        /// </summary>
        TaskCompletionSource<bool> initialized = new TaskCompletionSource<bool>();

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.myticketlayout);
            var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            // The token and event id are read before any view is bound. OnResume relies on both
            // through the initialized task.
            AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
            EventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            txtSliderIcon = FindViewById<TextView>(Resource.Id.txt_small_btn_slide_icon);
            lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
            myTicketImage = FindViewById<ImageView>(Resource.Id.my_ticket_image);
            myTicketCode = FindViewById<TextView>(Resource.Id.my_ticket_code);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.rltopBar);

            txtSliderIcon.Text = "\uF0C9";
            txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtSliderIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            txtSliderIcon.Click += delegate
            {
                Toggle();
            };
            lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            lblMainHeaderTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
            refresher = FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.refresher);
            refresher.SetColorSchemeResources(Resource.Color.material_blue_grey_800,
               Resource.Color.material_blue_grey_900,
               Resource.Color.material_blue_grey_700,
               Resource.Color.accent_material_dark);

            // A swipe calls HandleRefresh, which stops the spinner itself on failure or when
            // offline.
            refresher.Refresh += HandleRefresh;
            // TrySetResult is used so that completing the source a second time does not throw.
            initialized.TrySetResult(true);
        }


        /// <summary>
        /// When online, it defers to RefreshIfGreaterThan15. When offline, it shows the cached
        /// ticket or, if none is cached, an internet-required toast. Any exception dismisses the
        /// HUD, shows a toast and logs the error.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            await initialized.Task;
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Android.Content.Context.ConnectivityService);
                NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                {
                    await RefreshIfGreaterThan15();
                }
                else
                {
                    myTicket = SQLClient.getInstance().GetMyTicket(Convert.ToInt32(EventId));
                    if (myTicket == null)
                    {
                        Toast.MakeText(this, "Internet connection required", ToastLength.Long).Show();
                    }
                    else
                    {
                        // The image is decoded only if the saved file still exists. The code text
                        // is set either way.
                        if (new Java.IO.File(myTicket.TicketPath).Exists())
                        {
                            var imageBitmap = BitmapFactory.DecodeFile(myTicket.TicketPath);
                            myTicketImage.SetImageBitmap(imageBitmap);
                        }
                        myTicketCode.Text = myTicket.TicketCode;
                    }
                }

            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, Resources.GetString(Resource.String.RequestCouldNot), ToastLength.Long).Show();
                Core.HelperClasses.Logger.PrintErrorMessage("Error: " + ex);
            }
        }

        /// <summary>
        /// Takes the last ticket refresh time from the first utility row, or five years back when
        /// there is none, which forces a refresh. Refresh stores that time in UTC, so it is
        /// compared against UTC now; a stored 10:00 with now 10:20 gives 20 minutes to test against
        /// Utils.refreshTime.
        /// </summary>
        private async Task RefreshIfGreaterThan15()
        {
            DateTime myTicketLastTime;
            var list = SQLClient.getInstance().GetUtility(Convert.ToInt32(EventId));
            if (list.Count > 0)
            {
                myTicketLastTime = Convert.ToDateTime(list[0].MyTicketDatetime);
            }
            else
            {
                myTicketLastTime = DateTime.Now.AddYears(-5);
            }
            if ((DateTime.Now.ToUniversalTime() - myTicketLastTime).TotalMinutes > Utils.refreshTime)
            {
                // The task is not awaited, so this method returns at once while Refresh runs on a
                // pool thread and posts its UI changes through RunOnUiThread. The HUD is dismissed
                // after Refresh completes.
                Task.Run(async () =>
                {
                    await Refresh();
                    CustomAndHudDialog.Shared.Dismiss();
                });

            }
            else
            {
                // Inside the refresh window, the ticket is shown from the SQL cache without a
                // network call.
                myTicket = SQLClient.getInstance().GetMyTicket(Convert.ToInt32(EventId));
                if (new Java.IO.File(myTicket.TicketPath).Exists())
                {
                    var imageBitmap = BitmapFactory.DecodeFile(myTicket.TicketPath);
                    myTicketImage.SetImageBitmap(imageBitmap);
                }
                myTicketCode.Text = myTicket.TicketCode;
            }
        }

        /// <summary>
        /// Pull-to-refresh handler. Offline, or when Refresh throws, it stops the spinner and shows
        /// a toast. On success, Refresh stops the spinner itself.
        /// </summary>
        public async void HandleRefresh(object sender, EventArgs e)
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Android.Content.Context.ConnectivityService);
            NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
            if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
            {
                try
                {
                    await Refresh();
                }
                catch (Exception)
                {
                    refresher.Refreshing = false;
                    Toast.MakeText(this, Resources.GetString(Resource.String.RequestCouldNot), ToastLength.Long).Show();
                }
            }
            else
            {
                refresher.Refreshing = false;
                Toast.MakeText(this, "Internet connection required", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Fetches the ticket with AuthToken and downloads its image under the name "ticket" plus
        /// the event id. TicketPath is set before SaveMyTicket so the cached row can be shown
        /// offline later. Saving the UTC time restarts the refresh window checked in
        /// RefreshIfGreaterThan15.
        /// </summary>
        async Task Refresh()
        {
            myTicket = await APIClient.getInstance().GetMyTicketInformation(AuthToken);
            string TicketPath = string.Empty;
            Utils.GetImageFormUrl(myTicket.TicketUrl, "ticket" + EventId, out TicketPath);
            myTicket.TicketPath = TicketPath;
            SQLClient.getInstance().SaveMyTicket(myTicket, Convert.ToInt32(EventId));
            SQLClient.getInstance().UpdateMyTicketDatetime(Convert.ToInt32(EventId), DateTime.Now.ToUniversalTime());
            // View updates must happen on the UI thread, because this method can run from the
            // Task.Run in RefreshIfGreaterThan15.
            RunOnUiThread(() =>
            {
                if (new Java.IO.File(myTicket.TicketPath).Exists())
                {
                    var imageBitmap = BitmapFactory.DecodeFile(myTicket.TicketPath);
                    myTicketImage.SetImageBitmap(imageBitmap);
                }
                myTicketCode.Text = myTicket.TicketCode;
                refresher.Refreshing = false;
            });
        }
    }

    /// <summary>
    /// Screen listing the participant's key/value information entries, with an empty-state view and
    /// a left sliding menu.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MyInformationActivity : BaseActivity
    {
        TextView lblMainHeaderTitle;
        TextView txtBackArrow;
        TextView emptyList;
        ListView MyInfoListView;
        /// <summary>
        /// Rows handed to the adapter. The list is cleared on each load, so repeated resumes do not
        /// duplicate entries.
        /// </summary>
        List<MyInformationBaseClass> tableItems = new List<MyInformationBaseClass>();
        string GlobleEventId = string.Empty;
        RelativeLayout RelativeTopNav;
        List<MyInformation> ListViewMyInfo;
        MyInformationAdapter adapter;
        List<MyInformation> myInformation;
        /// <summary>
        /// Stays DateTime.MinValue when there is no utility row, which makes the elapsed time huge
        /// so a refresh is attempted.
        /// </summary>
        DateTime SqlLastTime;
        string AuthToken;
        TaskCompletionSource<bool> initialized = new TaskCompletionSource<bool>();

        /// <summary>
        /// Sets the sliding menu to open from the left with full-screen touch, and shows a loading
        /// HUD that SetValuesFromDatabase dismisses. Exceptions here are caught and ignored, and
        /// then initialized is not completed.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                SlidingMenu.Mode = MenuMode.Left;
                SlidingMenu.TouchModeAbove = TouchMode.Fullscreen;
                SetContentView(Resource.Layout.myinformationdetailsview);
                Util.StatusBarColor(this);
                var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                GlobleEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                txtBackArrow = FindViewById<TextView>(Resource.Id.txt_my_information_detail_small_btn_slide_icon);
                lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
                MyInfoListView = FindViewById<ListView>(Resource.Id.myinformationdetailslist);
                emptyList = FindViewById<TextView>(Resource.Id.empty_view);
                emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.rltopBar);
                lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtBackArrow.Text = "\uF0C9";
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                lblMainHeaderTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                // empty_view is looked up and styled a second time here, so later changes to it
                // must keep both places in step.
                emptyList = FindViewById<TextView>(Resource.Id.empty_view);
                emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtBackArrow.Click += delegate
                {
                    Toggle();
                };
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.IndicatorLoading));
                initialized.TrySetResult(true);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Starts the async void refresh without awaiting it, so OnResume returns before any data
        /// loads.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            RefereshIfGreaterThan15();
        }

        /// <summary>
        /// Waits for OnCreate, then compares local now with the stored information time against
        /// Utils.menuRefreshTime. When stale and online, GetMyInformation runs first and its result
        /// is not used here; every branch then reads the list through SetValuesFromDatabase.
        /// </summary>
        async void RefereshIfGreaterThan15()
        {
            await initialized.Task;
            var list = SQLClient.getInstance().GetUtility(Convert.ToInt32(GlobleEventId));
            if (list.Count > 0)
            {
                SqlLastTime = Convert.ToDateTime(list[0].MyInformationDateTime);
            }

            if ((DateTime.Now - SqlLastTime).TotalMinutes > Utils.menuRefreshTime)
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                var activeConnection = connectivityManager.ActiveNetworkInfo;
                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    await APIClient.getInstance().GetMyInformation(AuthToken, Convert.ToInt32(GlobleEventId));

                    SetValuesFromDatabase();
                }
                else
                {
                    SetValuesFromDatabase();
                }

            }
            else
            {
                SetValuesFromDatabase();
            }
        }

        /// <summary>
        /// Loads entries by the id from Utils.GetMyParticipantId rather than by event. If none are
        /// cached, it fetches once when online and reads again, or shows a toast when offline. It
        /// then rebuilds the adapter, toggles the empty view, dismisses the HUD and registers the
        /// list for a context menu.
        /// </summary>
        public async void SetValuesFromDatabase()
        {
            try
            {
                tableItems.Clear();
                myInformation = SQLClient.getInstance().GetMyInformation(Convert.ToInt32(Utils.GetMyParticipantId()));
                if (myInformation != null && myInformation.Count > 0)
                {
                    foreach (var item in myInformation)
                    {
                        tableItems.Add(new MyInformationBaseClass { Id = item.Id, participantId = item.participantId, KeyValue = item.KeyValue, KeyInformation = item.KeyInformation });

                    }
                }
                else
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                    var activeConnection = connectivityManager.ActiveNetworkInfo;
                    if ((activeConnection != null) && activeConnection.IsConnected)
                    {
                        await APIClient.getInstance().GetMyInformation(AuthToken, Convert.ToInt32(GlobleEventId));
                        myInformation = SQLClient.getInstance().GetMyInformation(Convert.ToInt32(Utils.GetMyParticipantId()));
                        if (myInformation != null && myInformation.Count > 0)
                        {
                            foreach (var item in myInformation)
                            {
                                tableItems.Add(new MyInformationBaseClass { Id = item.Id, participantId = item.participantId, KeyValue = item.KeyValue, KeyInformation = item.KeyInformation });

                            }
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.INTERNETONINITIALLOAD), ToastLength.Short).Show();
                    }
                }
                adapter = new MyInformationAdapter(this, tableItems);
                MyInfoListView.Adapter = adapter;
                // An empty adapter, whether from no cache, a failed fetch or offline, hides the
                // list and shows empty_view instead.
                if (adapter.IsEmpty)
                {
                    MyInfoListView.Visibility = ViewStates.Gone;
                    emptyList.Visibility = ViewStates.Visible;
                }
                else
                {
                    MyInfoListView.Visibility = ViewStates.Visible;
                    emptyList.Visibility = ViewStates.Gone;
                }

                CustomAndHudDialog.Shared.Dismiss();
                RegisterForContextMenu(MyInfoListView);
            }
            catch (Exception)
            {
            }
        }
    }
}
