/*
 * Shows the top-level dialogues of one group for the current event, using rows from the local SQL
 * store, and can refresh them from the notifications API. OnCreate reads the app id, auth token
 * and event id from secure storage, then sets up the views and handlers. setValues decides whether
 * to draw the cached rows or fetch from the network first. SetValuesFromDatabase rebuilds
 * PollsListItems on the UI thread and rebinds the adapter, and OnListItemClick and HandleClicked
 * read that list to open a questionnaire flow or a detail screen. When the Intent carries a push
 * dialogue id, the matching row is clicked automatically once, and OnListItemClick then clears
 * that push state.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using EventApp;
using EventApp.Models;
using System.Threading.Tasks;
using Android.Views;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Model;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.CustomAndHud;
using Android.Net;

namespace EventApp
{
    [Activity(Label = "",
ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DialogSubListActivity : Activity
    {
        TextView txtDialogueCount;
        TextView txtBackIcon;
        TextView txtHeading;
        TextView emptyList;
        RelativeLayout RelativeTopNav;
        DialogAdapter adapter;
        /// <summary>
        /// Rows bound to the adapter. OnListItemClick indexes this list with the clicked position,
        /// so it must stay in the same order as the adapter's data.
        /// </summary>
        private List<DialogActivityItems> PollsListItems = new List<DialogActivityItems>();
        ListView pollsListview;
        /// <summary>
        /// Dialogues of GroupName with ParentQuestionnaireId 0, meaning only top-level entries and
        /// not the child questions of a questionnaire.
        /// </summary>
        private List<Dialogue> DialogueItems = new List<Dialogue>();
        private string GroupName;
        private String DialogueId = "";
        private String PushEvent = "";
        /// <summary>
        /// Index in PollsListItems of the dialogue named by a push; -1 means no match was found.
        /// </summary>
        int pushPosition = -1;
        private int GlobalEventId;
        string AuthToken;
        SwipeRefreshLayout refresher;
        /// <summary>
        /// Set while a network fetch owns the loader, so a second AddValuesToDatabase call does not
        /// show the loader again.
        /// </summary>
        bool refreshInProgress = false;
        /// <summary>
        /// ResponseCode, NotificationId and NotificationType hold the code-protected questionnaire
        /// chosen in OnListItemClick until the code prompt calls HandleClicked.
        /// </summary>
        string ResponseCode;
        string NotificationId;
        string NotificationType;
        /// <summary>
        /// Every dialogue of the event, including child questions. It is filtered by
        /// ParentQuestionnaireId to build the survey list.
        /// </summary>
        List<Dialogue> TempDialogueItems = new List<Dialogue>();
        TextView mTxtRefreshIcon;
        int AppId;
        /// <summary>
        /// OnResume sets this. Because OnCreate is async, OnResume can run while OnCreate is still
        /// awaiting storage. In that case pollsListview is still null and OnResume skips the load,
        /// and the end of OnCreate loads instead. So the first load happens in whichever of the two
        /// finishes later.
        /// </summary>
        bool hasResumed;
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();

            //Set view to layout resource
            SetContentView(Resource.Layout.ActivityDialogSubList);

            Util.StatusBarColor(this);
            // The app id must be known before any other key, because every stored value is read
            // under a key formatted with it.
            AppId = await HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();

            AuthToken = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId,"AuthToken"));
            try
            {


                GroupName = Intent.GetStringExtra("GroupName");
                var eId = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));
                // Convert.ToInt32 returns 0 for a null stored value and throws for text that is
                // not a number. The throw is caught below and shown as a toast.
                GlobalEventId = Convert.ToInt32(eId);

                //Find UI views
                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtDialogueCount = FindViewById<TextView>(Resource.Id.txtDialogueCount);
                pollsListview = FindViewById<ListView>(Resource.Id.pollsListview);
                emptyList = FindViewById<TextView>(Resource.Id.emptyList);
                emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                mTxtRefreshIcon = FindViewById<TextView>(Resource.Id.txtRefreshIcon);

                //Set UI values
                txtBackIcon.Text = "\uf104";
                mTxtRefreshIcon.Text = "\uf021";
                mTxtRefreshIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtHeading.Text = GroupName;
                // The heading gets the screen width minus 135 dp of margins and icons. For
                // example, at density 2 on a 1080 px screen: 1080 - 40 - 130 - 40 - 60 = 810 px,
                // and longer names are ellipsized.
                int margine = (int)(20 * Resources.DisplayMetrics.Density);
                int leftIconWidth = (int)(65*Resources.DisplayMetrics.Density);
                int leftIconMargin = (int)(20*Resources.DisplayMetrics.Density);
                int rightIconWidth = (int)(30*Resources.DisplayMetrics.Density);
                txtHeading.SetMaxWidth(Resources.DisplayMetrics.WidthPixels - margine - leftIconWidth - leftIconMargin - rightIconWidth);
                txtHeading.SetMaxLines(1);
                txtHeading.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtDialogueCount.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                //Color Settings
                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtDialogueCount.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                mTxtRefreshIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                // The refresh icon always requests a network fetch (state 2). The returned task is
                // not awaited.
                mTxtRefreshIcon.Click += (sender, r) =>
                {
                    setValues(2);
                };
                refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);

                refresher.SetColorSchemeColors(Resource.Color.button1color,
                               Resource.Color.button2color,
                               Resource.Color.button3color,
                               Resource.Color.button4color);
                //What to do on refresh.
                refresher.Refresh += HandleRefresh;

                //Back Icon Clicked
                txtBackIcon.Click += (sender, e) =>
                {
                    OnBackPressed();
                };

                pollsListview.ItemClick += OnListItemClick;
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
            // The remaining steps sit outside the try, so they still run if the view setup above
            // threw.
            DialogActivity.isBackFromDialogue = true;
            DialogueId = Intent.GetStringExtra("DialogueId");
            // A "Push" value together with a DialogueId makes SetValuesFromDatabase open that
            // dialogue automatically.
            PushEvent = Intent.GetStringExtra("ComeFrom");
            // This load only runs if OnResume already ran before the awaits above finished.
            // Otherwise OnResume performs it.
            if (hasResumed)
                await setValues(1);
        }

        void SetTabletFontScaling()
        {
            var conf = Resources.Configuration;
            float tabScaleFactor = 1.5f;  // values above this default value will be scaled down, if below this value, it will be scaled up
            var fontScalingValue = Resources.Configuration.FontScale;
            // On SDK 24 and later this method does nothing, and scaling is left to
            // useCustomConfig.
            if ((int)Build.VERSION.SdkInt < 24)
            {
                if (Util.IsTablet(this) && fontScalingValue > tabScaleFactor)
                {
                    // A tablet font scale above 1.5 is clamped to 1.5 and ScaledDensity is
                    // recomputed. For example, a scale of 2.0 at density 2 becomes scaled density
                    // 3.0 instead of 4.0.
                    conf.FontScale = 1.5f;
                    var metrics = Resources.DisplayMetrics;
                    var wm = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                    wm.DefaultDisplay.GetMetrics(metrics);
                    metrics.ScaledDensity = (conf.FontScale) * metrics.Density;
                    BaseContext.Resources.UpdateConfiguration(conf, metrics);
                }
            }

        }

        protected override void OnResume()
        {
            base.OnResume();
            hasResumed = true;
            // pollsListview is null until OnCreate has passed its awaits. In that case OnCreate
            // performs the load itself.
            if (pollsListview != null)
                setValues(1);
        }

        async void HandleRefresh(object sender, EventArgs e)
        {
            await setValues(2);
            // AddValuesToDatabase returns without waiting for the background fetch, so the spinner
            // clears here at once. The fetch's continuation clears it again when it completes.
            refresher.Refreshing = false;
        }
        /// <summary>
        /// state 1 draws cached rows when any exist and fetches only when the group is empty. State
        /// 2 always fetches, since both of its branches call the same method. Any other value only
        /// runs the queries and shows nothing.
        /// </summary>
        public async Task setValues(int state)
        {
            try
            {
                // Only the count of this query is used here to pick a branch.
                // SetValuesFromDatabase runs the query again when it draws.
                DialogueItems = SQLClient.getInstance().GetItemFromDialoguesByGroupName(GroupName,GlobalEventId).Where(x => x.ParentQuestionnaireId == 0).ToList();
                TempDialogueItems = SQLClient.getInstance().GetDialogues(GlobalEventId);
                if (state == 1)
                {
                    if (DialogueItems.Count > 0)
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
                    if (DialogueItems.Count > 0)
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
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }

        public async Task AddValuesToDatabase()
        {
            // Cached rows are drawn first, so the list shows content while the network call runs.
            SetValuesFromDatabase();
            if (!refreshInProgress)
            {
                refreshInProgress = true;
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loader), isCancellable: true);
            }
            try
            {
                var connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                // With no active connection, no request is made. The user gets a toast and the
                // cached rows.
                if (activeConnection != null && activeConnection.IsConnected)
                {
                    // The fetch runs on a thread-pool task that is not awaited. Its continuation
                    // hops to the UI thread. "success" redraws from the database. "failed" or
                    // "retry" show a Retry/Cancel prompt with HandleService as the callback, and
                    // any other result shows the same prompt with a generic message. Every path
                    // dismisses the loader and clears refreshInProgress.
                    Task.Run(async () => { await APIClient.getInstance().GetNotifications(AuthToken,GlobalEventId).ContinueWith(t2 => { RunOnUiThread(() => { try { if (t2.Result == "success") { SetValuesFromDatabase(); CustomAndHudDialog.Shared.Dismiss(); } else if (t2.Result == "failed" || t2.Result == "retry") { CustomAndHudDialog.Shared.Dismiss(); this.RetryOrCancel("Retry", "Cancel", "Something went wrong", HandleService, false); } else { CustomAndHudDialog.Shared.Dismiss(); this.RetryOrCancel("Retry", "Cancel", "Unknown Error...", HandleService, false); } refreshInProgress = false; refresher.Refreshing = false; } catch (Exception e2) { refreshInProgress =false; SetValuesFromDatabase(); CustomAndHudDialog.Shared.Dismiss(); Console.WriteLine(e2.Message); } }); }); });

                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.EventAppNoInternetConnection), ToastLength.Short).Show();

                    refreshInProgress = false;
                    SetValuesFromDatabase();
                    CustomAndHudDialog.Shared.Dismiss();
                }
            }
            catch (Exception e)
            {
                refreshInProgress = false;
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }

        public void SetValuesFromDatabase()
        {
            try
            {
                    // Task.Run only posts the work back to the UI thread, so the queries, the list
                    // rebuild and the adapter swap all run there. Each row copies the dialogue
                    // fields, tags ComeFrom as "Sub" and converts the two Enable flags to ints.
                    Task.Run(() => { RunOnUiThread(() => { DialogueItems = SQLClient.getInstance().GetItemFromDialoguesByGroupName(GroupName,GlobalEventId).Where(x => x.ParentQuestionnaireId == 0).ToList(); TempDialogueItems = SQLClient.getInstance().GetDialogues(GlobalEventId); PollsListItems.Clear(); if (DialogueItems != null) { for (int i = 0; i < DialogueItems.Count; i++) { PollsListItems.Add(new DialogActivityItems { NotificationId = DialogueItems[i].NotificationId, Title = DialogueItems[i].Title, ThumbnailUrl = DialogueItems[i].ThumbnailUrl, NotificationType = DialogueItems[i].NotificationType, Group = DialogueItems[i].Group, ComeFrom = "Sub", Code = DialogueItems[i].Code, EnableClientShowResults = Convert.ToInt32(DialogueItems[i].EnableClientShowResults), EnableResponseAnonymously = Convert.ToInt32(DialogueItems[i].EnableResponseAnonymously), isRead = DialogueItems[i].isRead, ParentQuestionnaireId = DialogueItems[i].ParentQuestionnaireId, IndentityId = DialogueItems[i].IndentityId }); } }
                                if (PushEvent == "Push" && !string.IsNullOrWhiteSpace(DialogueId) && DialogueId != "0")
                                {
                                    // Int32.Parse throws when DialogueId is not numeric. FindIndex
                                    // returns -1 when no row has that NotificationId, which
                                    // disables the auto-open below.
                                    pushPosition = PollsListItems.FindIndex(x => x.NotificationId == Int32.Parse(DialogueId));

                                }
                                if (DialogueItems != null)
                                {
                                    // The header shows the count in brackets, for example " (3)"
                                    // for three top-level dialogues.
                                    txtDialogueCount.Text = " (" + (DialogueItems != null ? DialogueItems.Count.ToString() : "0") + ")";
                                }

                                // A new adapter is created on every redraw instead of updating the
                                // old one.
                                adapter = new DialogAdapter(this, PollsListItems);
                                pollsListview.Adapter = adapter;
                                // When the group has no rows, the empty message replaces the list.
                                if (adapter.IsEmpty)
                                {
                                    pollsListview.Visibility = ViewStates.Gone;
                                    emptyList.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    pollsListview.Visibility = ViewStates.Visible;
                                    emptyList.Visibility = ViewStates.Gone;
                                }
                                if (PushEvent == "Push" && pushPosition > -1)
                                {
                                    // The simulated click goes through OnListItemClick. That
                                    // handler sets PushEvent to null, so later redraws do not open
                                    // the same dialogue again.
                                    pollsListview.PerformItemClick(pollsListview.Adapter.GetView(pushPosition, null, null), pushPosition, pushPosition);
                                }
                            });

                    });
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Callback for the Retry/Cancel prompt. Retry (true) runs the fetch again. Cancel (false)
        /// redraws from the cached rows.
        /// </summary>
        public async void HandleService (bool isClick)
        {
            if (isClick == true)
            {
                await AddValuesToDatabase();

            }
            else
            {
                SetValuesFromDatabase();
            }
        }

        /// <summary>
        /// Callback for the code prompt opened by OnListItemClick. It relies on the ResponseCode,
        /// NotificationId and NotificationType stored there, and does nothing when isClick is
        /// false.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
            try
            {
                if (isClick == true)
                {
                    if (!String.IsNullOrEmpty(ResponseCode))
                    {
                        // The typed text must equal the stored code exactly, with no trimming and
                        // case-sensitive.
                        if (DialogHelper.tdb.Text == ResponseCode)
                        {
                            if (NotificationType == "Questionnaire")
                            {
                                // The survey list becomes the children of the chosen
                                // questionnaire. GetNextIdentityDialog(-1) picks the first one,
                                // and DialogueFactory builds the Intent for that child's type.
                                SurveyUtility.surveyList = TempDialogueItems.Where(x => x.ParentQuestionnaireId == Convert.ToInt32(NotificationId)).ToList();
                                Dialogue nextDialog = SurveyUtility.GetNextIdentityDialog(-1);
                                var i = new HelperClasses.DialogueFactory(this).GetDialogActivityIntent(nextDialog.NotificationType, nextDialog.NotificationId.ToString());
                                this.StartActivity(i);

                                // The questionnaire is marked read only after its first question
                                // has been started.
                                SQLClient.getInstance().updateIsRead(Convert.ToInt32(NotificationId));


                            }
                            else
                            {
                                SQLClient.getInstance().updateIsRead(Convert.ToInt32(NotificationId));
                                var dialoguesDetailIntent = new Intent(this, typeof(DialoguesDetailActivity));
                                dialoguesDetailIntent.PutExtra("GroupName", GroupName);
                                dialoguesDetailIntent.PutExtra("NotificationId", NotificationId);
                                this.StartActivity(dialoguesDetailIntent);
                            }
                            OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                        }
                        else
                        {
                            // A wrong code or a missing stored code shows the same invalid-code
                            // toast and opens nothing.
                            Toast.MakeText(this, Resources.GetString(Resource.String.EventAppInvalidCode), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.EventAppInvalidCode), ToastLength.Short).Show();
                    }
                }
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // e.Position indexes PollsListItems directly, which holds because the adapter was
                // built from this same list.
                var item = PollsListItems[e.Position];
                if (item.NotificationType == "Questionnaire")
                {
                    AnalyticsClient.Instance.TrackDialogueView(item.NotificationId,AuthToken,"Survey");
                    // Any previously collected survey answers are discarded before a questionnaire
                    // is opened.
                    DialogActivity.surveyResponseList = new SurveyResponseList();
                    // A questionnaire with a code is not opened here. The choice is stored and the
                    // user is asked for the code, and HandleClicked continues from there.
                    if (!string.IsNullOrEmpty(item.Code))
                    {
                        ResponseCode = item.Code;
                        NotificationId = item.NotificationId.ToString();
                        NotificationType = "Questionnaire";
                        this.ShowQuestion("code", "Send",
                            "Cancel", "Code",
                             HandleClicked, false);
                    }
                    else
                    {
                        SurveyUtility.surveyList = TempDialogueItems.Where(x => x.ParentQuestionnaireId == item.NotificationId).ToList();
                        Dialogue nextDialog = SurveyUtility.GetNextIdentityDialog(-1);
                        var i = new HelperClasses.DialogueFactory(this).GetDialogActivityIntent(nextDialog.NotificationType, nextDialog.NotificationId.ToString());
                        this.StartActivity(i);
                        SQLClient.getInstance().updateIsRead(item.NotificationId);
                    }
                }
                else {
                    // Any dialogue that is not a questionnaire is marked read and opens the detail
                    // screen, which receives its group, list position and id.
                    SQLClient.getInstance().updateIsRead(item.NotificationId);
                    var dialoguesDetailIntent = new Intent(this, typeof(DialoguesDetailActivity));
                    dialoguesDetailIntent.PutExtra("GroupName", item.Group);
                    dialoguesDetailIntent.PutExtra("Position", e.Position);
                    dialoguesDetailIntent.PutExtra("NotificationId", item.NotificationId.ToString());
                    dialoguesDetailIntent.PutExtra("DialogTextIcon", "\uf086");
                    this.StartActivity(dialoguesDetailIntent);
                }
                // This transition also runs in the code-prompt branch, even though no activity has
                // started there yet.
                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
            // Push state is cleared after every click, successful or not, so only the first click
            // after a push is treated as coming from the push.
            PushEvent = null;
            DialogueId = null;
        }

        public override void OnBackPressed()
        {
            this.Finish();
            // The exit animation mirrors the slide-in used when the screens opened from this list.
            OverridePendingTransition(Resource.Animation.no_animation, Resource.Animation.slide_out_right);
        }

        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // The font scale is clamped before resources load, so layouts inflate with the limited
            // scale on every SDK level.
            base.AttachBaseContext(useCustomConfig(@base));
        }

        Context useCustomConfig(Context context)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;

            // Tablets and phones each have their own upper limit. A user font scale above that
            // limit is lowered to it, and a smaller scale is left unchanged.
            if (Util.IsTablet(context, displayMetrics))
            {
                //try and set the scaling factor for tablets
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Configuration cfg = new Configuration();
                    cfg.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(cfg);
                }
            }
            else
            {
                //try and set the scaling factor for mobiles
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Configuration cfg = new Configuration();
                    cfg.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(cfg);
                }
            }
            // When no clamp applies, the context is rebuilt from its own configuration, so the
            // user's font scale is kept.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
