using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using RenleDex.LauncherLib;
using Newtonsoft.Json.Linq;
using EventApp.CustomAndHud;
using static EventApp.CustomAndHud.CustomAndHudDialog;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using EventApp.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using SwipeRefreshLayout = AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout;

namespace EventApp
{
    /// <summary>
    /// Locked to portrait. The empty Label leaves no title text, and OnCreate also requests NoTitle
    /// before the layout is set.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.MyAppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddEventActivity : AppCompatActivity
    {
        TextView lbl_header, lblAddEvent_Subheader, mTxtPrivateEvent, mTxtSelectEventLbl;
        EditText txt_Search;
        TextView BtnContinue, txtArrow;
        ImageView imgBgImage, imgBgBlur;
        private ImageView deepLinkimgBgImage, deeplinkimgBgBlur;
        TextView emptyList, imageSearchIcon;
        ListView listView;
        LinearLayout LinearHeaderLayout;
        RelativeLayout RelativeMainLayout, relativeLaterLayout, imgbgwhite;
        /// <summary>
        /// Display rows built by SetValuesFromDatabase from listItems after the hideCodeEvent
        /// filter. It is cleared and refilled on each reload, and the adapter receives an array
        /// copy made with ToArray.
        /// </summary>
        List<EventBaseClass> tableItems = new List<EventBaseClass>();
        /// <summary>
        /// Raw event records from the local SQL table. SetValues and SetValuesFromDatabase both
        /// reassign this list, so it always reflects the last read and never merges reads.
        /// </summary>
        List<AllEvents> listItems = new List<AllEvents>();
        private EventListAdapter adapter;
        SwipeRefreshLayout refresher;
        /// <summary>
        /// Guards AddValuesToDatabase so a second load started while one is running does not show
        /// another HUD or restart the spinner. It is set true when a load starts, and the
        /// completion, offline and exception paths all set it back to false.
        /// </summary>
        private bool refreshInProgress;
        /// <summary>
        /// appId is kept as a string and converted with Convert.ToInt32 wherever a storage key is
        /// built, so a non-numeric value throws at that point. instanceId is the event id read from
        /// storage for the push path.
        /// </summary>
        string AuthToken, PushEvent, instanceId, appId;
        /// <summary>
        /// Local record of the event being switched to by AutoChangeEvent or
        /// AutoChangeEventWithDeepLink. Its EventCode is what is sent to ChangeInstance.
        /// </summary>
        AllEvents EventListItems;
        AllEvents CurrentEventListItems;
        string GlobleEventCode, GlobleEventId;
        /// <summary>
        /// Set only in the push branch when the pushed event needs no application code.
        /// SetValuesFromDatabase then leaves every code-requiring event out of the list.
        /// </summary>
        private bool hideCodeEvent = false;
        /// <summary>
        /// These six intent extras are read in OnCreate. EventChangeInstance later forwards them to
        /// ProgramActivity, or passes DialogueId on to DialogActivity.
        /// </summary>
        private string DialogueId;
        private string ProgramId;
        private string IndexId;
        private string ActivityType;
        private string StartDate;
        private string Title;
        LinearLayout mLinBtnJoin;
        /// <summary>
        /// Static events shared with the access-code fragment. Because they are static, a
        /// subscribed handler keeps this activity instance reachable until it is removed, which is
        /// why OnDestroy unsubscribes both.
        /// </summary>
        public static event System.Action<string> AccessCodeValue;
        public static event System.Action<bool> AccessCodeDismiss;
        /// <summary>
        /// While true, OnCreate skips the deep-link auto switch so a second access-code flow is not
        /// started. AddEventActivity_AccessCodeDismiss(true) sets it back to false.
        /// </summary>
        public static bool isAccessCodeOpen;
        /// <summary>
        /// Hidden while the access-code dialog is shown, and made visible again once a code is
        /// submitted.
        /// </summary>
        private TextView txtJoinEventMsg;

        /// <summary>
        /// The whole startup runs inside one try block. A failure at any step, such as an appId
        /// that cannot be parsed, shows the exception message as a toast and leaves the steps after
        /// it undone. Views are looked up only after the secure-storage awaits have finished.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Window features must be requested before SetContentView adds content, so this call
            // has to stay ahead of the layout inflation.
            RequestWindowFeature(WindowFeatures.NoTitle);
            // Applied before the layout is inflated so the text views are created with the clamped
            // font scale.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.AddEventActivity);
            Util.StatusBarColor(this);
            try
            {
                // This NetworkInfo is obtained once here. The search and list-click handlers below
                // capture the same activeConnection variable, so they check the connection object
                // taken at startup rather than asking again.
                ConnectivityManager cm = (ConnectivityManager)GetSystemService(Application.ConnectivityService);
                var activeConnection = cm.ActiveNetworkInfo;

                if (Utils.IsLauncherApp())
                {
                    appId = Intent.GetStringExtra("ApplicationId");
                    // A push may carry the id of an app other than the one running in the
                    // launcher. In that case the launcher switches apps, the new id is stored, and
                    // the database file name is rebuilt from it. For example, DBVersion 3 and app
                    // id 42 give "EventApp_3_42.sqlite".
                    if (!string.IsNullOrEmpty(appId) && !appId.Equals(LauncherPreferences.getInstance().GetCurrentAppId().ToString()))
                    {
                        LauncherApp.getInstance().SwitchAppOnPushReceive(appId);
                        // int.Parse throws on a non-numeric id, and the outer catch turns that
                        // into a toast.
                        LauncherPreferences.getInstance().SetCurrentAppId(int.Parse(appId));
                        DBFactory.db_file = string.Format("EventApp_{0}_{1}.sqlite", DBFactory.DBVersion, LauncherPreferences.getInstance().GetCurrentAppId());
                        // The file name is changed before the old client is disposed, so the next
                        // getInstance call opens the new app's database. APIClient is then handed
                        // that fresh client.
                        if (SQLClient.getInstance() != null)
                        {
                            SQLClient.DisposeSQLClient();
                        }
                        APIClient.getInstance()._sqlClient = SQLClient.getInstance();
                        if (ChatSQLClient.getInstance() != null)
                        {
                            ChatSQLClient.DisposeSQLClient();
                        }
                        // Called for the side effect of creating the chat client against the new
                        // app; the local variable itself is not read.
                        var chatSQLClient = ChatSQLClient.getInstance();
                    }
                    else
                    {
                        // When the intent has no app id, or the same one, the current id comes
                        // from secure storage instead.
                        appId = Convert.ToString(await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId());
                    }
                }
                else
                {
                    var appID = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();
                    appId = Convert.ToString(appID);
                }
                // Every preference key is scoped to the app by GetFormattedAppString(appId, key).
                // The token and the other stored values therefore belong to whichever app id was
                // settled above.
                AuthToken = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.AuthToken)); ;
                PushEvent = Intent.GetStringExtra("ComeFrom");
                DialogueId = Intent.GetStringExtra("DialogueId");
                ProgramId = Intent.GetStringExtra("ProgramId");
                IndexId = Intent.GetStringExtra("IndexId");
                ActivityType = Intent.GetStringExtra("ActivityType");
                StartDate = Intent.GetStringExtra("StartDate");
                Title = Intent.GetStringExtra("Title");
                instanceId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.PushInstanceId));
                GlobleEventCode = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode));
                GlobleEventId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventId));

                // The "Push" value of the ComeFrom extra selects the push path, which switches
                // straight to the pushed event before the list is shown.
                if (PushEvent == "Push")
                {
                    if (Utils.IsLauncherApp())
                    {
                        // When the app differs, the theme is first applied with the switch flag
                        // set; SetTheme(false) then runs in every push case.
                        if (!appId.Equals(LauncherPreferences.getInstance().GetCurrentAppId().ToString()))
                        {
                            Utils.SetTheme(isSwicthCalled: true);
                        }
                    }
                    Utils.SetTheme(isSwicthCalled: false);
                    // instanceId is parsed from secure storage. If the event is missing from the
                    // local table, only a no-access toast is shown and the list screen stays.
                    CurrentEventListItems = SQLClient.getInstance().GetItem(Convert.ToInt32(instanceId));
                    if (CurrentEventListItems == null)
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.lbl_noaccess_message), ToastLength.Short).Show();
                    }
                    else
                    {
                        if (!CurrentEventListItems.RequiresApplicationCode)
                        {
                            hideCodeEvent = true;
                        }
                        AutoChangeEvent(Convert.ToInt32(instanceId));
                    }
                }

                lbl_header = FindViewById<TextView>(Resource.Id.lbl_header);
                lblAddEvent_Subheader = FindViewById<TextView>(Resource.Id.lbl_AddEvent_Subheader);

                BtnContinue = FindViewById<TextView>(Resource.Id.btn_continue);

                txtArrow = FindViewById<TextView>(Resource.Id.txt_arrow);
                txt_Search = FindViewById<EditText>(Resource.Id.edit_AddEvent_Search);

                imgBgImage = FindViewById<ImageView>(Resource.Id.imgBg);
                deepLinkimgBgImage = FindViewById<ImageView>(Resource.Id.deeplinkimgBg);

                imageSearchIcon = FindViewById<TextView>(Resource.Id.imageSearchIcon);
                // Sets a glyph code as the text. The icon typeface applied further down is what
                // draws it.
                imageSearchIcon.Text = "\uf002";
                // The search handler hides the keyboard, rejects empty input with a toast, checks
                // the startup connection, and shows a blocking HUD. It then looks up the typed
                // code on a background task. "failed" and "retry" both show the incorrect-code
                // dialog, with only "failed" clearing the input. Any other result is taken as the
                // numeric id of the matched event.
                imageSearchIcon.Click += (sender, e) =>
                {
                    try
                    {
                        ((InputMethodManager)GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                        if (String.IsNullOrEmpty(txt_Search.Text))
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.lbl_content_empty_post), ToastLength.Short).Show();
                            return;
                        }
                        else if (activeConnection != null && activeConnection.IsConnected)
                        {
                            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_Please_Wait), -1, MaskType.Black, null, null, true, null, null, null);

                            // The task is not awaited, so the click handler returns at once while
                            // the HUD stays up until the continuation dismisses it.
                            Task.Run(async () =>
                            {
                                await APIClient.getInstance().GetEventByEventCode(AuthToken, txt_Search.Text.Trim()).ContinueWith((t2) =>
                                {
                                    // ContinueWith runs on a pool thread, so dialog, text and
                                    // navigation changes are posted back to the UI thread here.
                                    RunOnUiThread(() =>
                                    {
                                        if (t2.Result == EventAPIStatus.failed.ToString())
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrect_code), HandleEventMessage, false);
                                            txt_Search.Text = string.Empty;
                                        }
                                        else if (t2.Result == EventAPIStatus.retry.ToString())
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrect_code), HandleEventMessage, false);
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // The trimmed code is saved as the app's current
                                            // global event code before the details screen opens.
                                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode), txt_Search.Text.Trim());
                                            // Convert.ToInt32 of the result string, for example
                                            // "57", gives 57 as the selected item id; a
                                            // non-numeric string would throw here.
                                            Utils.selectedItemId = Convert.ToInt32(t2.Result);

                                            // Checking first means a repeat visit overwrites the
                                            // stored code for that event id instead of adding a
                                            // second entry for the same key.
                                            if (Utils.visitedEvents.ContainsKey(Utils.selectedItemId))
                                            {
                                                Utils.visitedEvents[Utils.selectedItemId] = txt_Search.Text.Trim();
                                            }
                                            else
                                            {
                                                Utils.visitedEvents.Add(Utils.selectedItemId, txt_Search.Text.Trim());
                                            }

                                            Intent intent = new Intent(this, typeof(EventDetailsActivity));
                                            // The id is passed as the original string result;
                                            // EventDetailsActivity reads it under the "id" extra.
                                            intent.PutExtra("id", t2.Result);
                                            StartActivity(intent);
                                            OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                                        }
                                    });

                                });
                            });
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.lbl_NetworkConnectionError), ToastLength.Short).Show();
                            return;
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                        return;
                    }
                };

                // The keyboard's Search action calls PerformClick on the icon, so both entry
                // points share the same validation and lookup path.
                txt_Search.EditorAction += (sender, e) =>
                {
                    if (e.ActionId == ImeAction.Search)
                    {
                        imageSearchIcon.PerformClick();
                    }
                };

                imgBgBlur = FindViewById<ImageView>(Resource.Id.imgBg_scale);
                deeplinkimgBgBlur = FindViewById<ImageView>(Resource.Id.deeplinkimgBg_scale);

                listView = FindViewById<ListView>(Resource.Id.list);
                emptyList = FindViewById<TextView>(Resource.Id.listEmpty);
                emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                LinearHeaderLayout = FindViewById<LinearLayout>(Resource.Id.Linear_Header);
                RelativeMainLayout = FindViewById<RelativeLayout>(Resource.Id.RelativeLayoutMain);
                imgbgwhite = FindViewById<RelativeLayout>(Resource.Id.imgbgwhite);
                relativeLaterLayout = FindViewById<RelativeLayout>(Resource.Id.RelativeLayout4);

                // Tapping the header or the lower layout only dismisses the soft keyboard.
                LinearHeaderLayout.Click += (sender, e) =>
                {
                    ((InputMethodManager)GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                };

                relativeLaterLayout.Click += (sender, e) =>
                {
                    ((InputMethodManager)GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                };

                mLinBtnJoin = FindViewById<LinearLayout>(Resource.Id.mLinBtnJoin);
                mTxtPrivateEvent = FindViewById<TextView>(Resource.Id.lbl_signip_private_event);
                mTxtSelectEventLbl = FindViewById<TextView>(Resource.Id.mTxtSelectEventLbl);
                txtJoinEventMsg = FindViewById<TextView>(Resource.Id.txtJoinEventMsg);
                txtJoinEventMsg.Visibility = ViewStates.Visible;
                txtJoinEventMsg.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtJoinEventMsg.Text = Resources.GetString(Resource.String.lbl_join_other_event);
                try
                {
                    // With a background image URI, both image views load it through the cached
                    // Picasso instance with the splash drawable as placeholder, and the text is
                    // white. Without one, the images are hidden and the start background and
                    // foreground colors are used instead. Color.ParseColor throws on a malformed
                    // color string; the catch only logs it, so any colors after the failing call
                    // stay unset.
                    if (!string.IsNullOrEmpty(Utils.startBackgroundImageUri))
                    {
                        MyApp.picassoWithCache.Load(Utils.startBackgroundImageUri).Placeholder(Resource.Drawable.splash_screen).Into(imgBgImage);
                        MyApp.picassoWithCache.Load(Utils.startBackgroundImageUri).Placeholder(Resource.Drawable.splash_screen).Into(deepLinkimgBgImage);
                        lbl_header.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        mTxtPrivateEvent.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        lblAddEvent_Subheader.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        txt_Search.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        txt_Search.SetHintTextColor(Util.GetColorEx(this, Resource.Color.white));
                        imageSearchIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                        // The continue text uses the top-bar foreground color in both branches.
                        // The contrast check below may still replace it.
                        BtnContinue.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        txtJoinEventMsg.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    }
                    else
                    {
                        imgBgImage.Visibility = ViewStates.Gone;
                        deepLinkimgBgImage.Visibility = ViewStates.Gone;
                        imgBgBlur.Visibility = ViewStates.Gone;
                        deeplinkimgBgBlur.Visibility = ViewStates.Gone;
                        RelativeMainLayout.SetBackgroundColor(Color.ParseColor(Utils.startBackgroundColor));
                        imgbgwhite.SetBackgroundColor(Color.ParseColor(Utils.startBackgroundColor));

                        lbl_header.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        mTxtPrivateEvent.SetTextColor(Color.ParseColor(Utils.startForegroundColor));

                        lblAddEvent_Subheader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        txt_Search.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        txt_Search.SetHintTextColor(Color.ParseColor(Utils.startForegroundColor));
                        imageSearchIcon.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                        BtnContinue.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        txtJoinEventMsg.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                // Builds the rounded join-button background from the top-bar background color. If
                // that color is not dark, fill and text swap roles. For example, a white top-bar
                // background with a dark foreground gives a dark button with white text, so the
                // label stays readable on a light screen.
                var gd = new GradientDrawable();
                gd.SetShape(ShapeType.Rectangle);
                gd.SetCornerRadius(15);
                gd.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                gd.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    gd.SetColor(Color.ParseColor(Utils.topNavForegroundColor));
                    gd.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                    BtnContinue.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    txtArrow.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                }
                mLinBtnJoin.SetBackgroundDrawable(gd);

                // Glyph code drawn by the icon typeface set on the next line.
                txtArrow.Text = "\uf105";
                txtArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                lbl_header.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                mTxtPrivateEvent.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                mTxtSelectEventLbl.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                lblAddEvent_Subheader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txt_Search.SetTypeface(FontFactory.GetFontLight(this), TypefaceStyle.Normal);
                BtnContinue.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                imageSearchIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                // Handles taps on a list row. The row is read from adapter.MatchItems at the
                // tapped position, so the index refers to the adapter's current item set. Before
                // any network call, visitedEvents and the stored global code are updated: events
                // that need a code store their local EventCode, and events without one store an
                // empty code.
                listView.ItemClick += async (sender, e) =>
                {
                    ((InputMethodManager)GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_Please_Wait), -1, MaskType.Black, null, null, true, null, null, null);

                    var li = adapter.MatchItems[e.Position];
                    Utils.selectedItemId = adapter.MatchItems[e.Position].ListId;

                    // The visited branch updates an existing entry. The else branch adds one only
                    // for code-requiring events, so free events not yet visited get no entry.
                    if (Utils.visitedEvents.ContainsKey(Utils.selectedItemId))
                    {
                        if (li.RequiresApplicationCode)
                        {
                            // GetItem must find the row here; if it returns null, reading
                            // EventCode throws inside this async handler.
                            Utils.eventCode = SQLClient.getInstance().GetItem(Utils.selectedItemId).EventCode;
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode), Utils.eventCode);
                        }
                        else
                        {
                            Utils.visitedEvents[Utils.selectedItemId] = string.Empty;
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode), string.Empty);
                        }
                    }
                    else
                    {
                        if (li.RequiresApplicationCode)
                        {
                            Utils.eventCode = SQLClient.getInstance().GetItem(Utils.selectedItemId).EventCode;
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode), Utils.eventCode);
                            Utils.visitedEvents.Add(Utils.selectedItemId, Utils.eventCode);
                        }
                        else
                        {
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode), string.Empty);
                        }
                    }

                    // Events that need a code are checked again with the server before opening.
                    // Free events open directly.
                    if (li.RequiresApplicationCode)
                    {
                        if (activeConnection != null && activeConnection.IsConnected)
                        {
                            string newCodeEvent = string.Empty;
                            // The code is taken from the local row whose ListApplicationId matches
                            // the selection. If no row matches, an empty code is sent to the
                            // lookup.
                            var getCurrentEvent = SQLClient.getInstance().GetAllEvents().Where(x => x.ListApplicationId == Utils.selectedItemId).FirstOrDefault();
                            if (getCurrentEvent != null)
                            {
                                newCodeEvent = getCurrentEvent.EventCode;
                            }

                            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_Please_Wait), -1, MaskType.Black, null, null, true, null, null, null);
                            await Task.Run(async () =>
                            {
                                await APIClient.getInstance().GetEventByEventCode(AuthToken, newCodeEvent).ContinueWith((t2) =>
                                {
                                    RunOnUiThread(() =>
                                    {
                                        if (t2.Result == EventAPIStatus.failed.ToString())
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            // A "failed" result routes the OK tap to
                                            // HandleIncorrectCode, which deletes the event locally
                                            // and restarts this screen. "retry" only acknowledges
                                            // the message.
                                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrect_code), HandleIncorrectCode, false);
                                            txt_Search.Text = string.Empty;
                                        }
                                        else if (t2.Result == EventAPIStatus.retry.ToString())
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrect_code), HandleEventMessage, false);
                                            txt_Search.Text = string.Empty;
                                        }
                                        else
                                        {
                                            CustomAndHudDialog.Shared.Dismiss();
                                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode), newCodeEvent);
                                            // The id returned by the server replaces the selection
                                            // made from the list before the details screen opens.
                                            Utils.selectedItemId = Convert.ToInt32(t2.Result);
                                            if (Utils.visitedEvents.ContainsKey(Utils.selectedItemId))
                                            {
                                                Utils.visitedEvents[Utils.selectedItemId] = txt_Search.Text.Trim();
                                            }
                                            else
                                            {
                                                Utils.visitedEvents.Add(Utils.selectedItemId, txt_Search.Text.Trim());
                                            }

                                            Intent intent = new Intent(this, typeof(EventDetailsActivity));
                                            intent.PutExtra("id", t2.Result);
                                            StartActivity(intent);
                                            OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                                        }
                                    });
                                });
                            });
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.lbl_NetworkConnectionError), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        // Free events skip the server check; the row's ListId is passed as a
                        // string, and the HUD is dismissed once navigation starts.
                        Intent intent = new Intent(this, typeof(EventDetailsActivity));
                        intent.PutExtra("id", adapter.MatchItems[e.Position].ListId.ToString());
                        StartActivity(intent);
                        OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                        CustomAndHudDialog.Shared.Dismiss();
                    }
                };

                // Opens whatever start page Util.NavigateStartPage builds for empty arguments.
                mLinBtnJoin.Click += (sender, e) =>
                {

                    StartActivity(Util.NavigateStartPage(this, "", ""));
                    OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                };

                // Pull to refresh
                refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresh);
                refresher.SetColorSchemeColors(Resource.Color.red, Resource.Color.mrblue, Resource.Color.lemon, Resource.Color.green);
                // Pulling to refresh goes through HandleRefresh to SetValues(2), which always
                // reloads from the server.
                refresher.Refresh += HandleRefresh;

                // Paired with the removal in OnDestroy; the handler clears the overlay when the
                // access-code dialog is closed.
                AccessCodeDismiss += AddEventActivity_AccessCodeDismiss;
                // imgbgwhite works as a cover over the list. It is hidden by default, shown only
                // while a deep-link switch runs, and hidden again on the offline path and in most
                // failure branches.
                imgbgwhite.Visibility = ViewStates.Invisible;
                // A pending Firebase deep link triggers the switch only when no access-code dialog
                // is already open and an event id is present.
                if (Utils.FromFireBaseDeepLink && !isAccessCodeOpen)
                {
                    Utils.SetTheme(false);
                    if (!string.IsNullOrEmpty(Utils.FireBaseDeepLinkEventID))
                    {
                        imgbgwhite.Visibility = ViewStates.Visible;
                        AutoChangeEventWithDeepLink(Convert.ToInt32(Utils.FireBaseDeepLinkEventID));
                    }
                }
                // Runs after the push and deep-link branches as well, so the list loads from the
                // server on every creation while any switch continues in the background.
                SetValues(2);

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Applies only below API level 24, and only to tablets whose font scale is above 1.5. It
        /// clamps the scale to 1.5 and recomputes ScaledDensity as scale times Density; for
        /// example, a density of 2.0 gives 3.0. On later API levels only the clamp in
        /// useCustomConfig applies.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = Resources.Configuration;
            float preferredFontScale = Resources.Configuration.FontScale;
            if ((int)Build.VERSION.SdkInt < 24)
            {
                if (Util.IsTablet(this))
                {
                    if (preferredFontScale > 1.5)
                    {
                        configuration.FontScale = 1.5f;
                        var metrics = Resources.DisplayMetrics;
                        var wm = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                        wm.DefaultDisplay.GetMetrics(metrics);
                        metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                        BaseContext.Resources.UpdateConfiguration(configuration, metrics);
                    }
                }
            }
        }

        /// <summary>
        /// OK callback for the incorrect-code dialog from a list tap. It restarts this screen and
        /// deletes the selected event from the local table. If that event was also the stored
        /// current event, it resets the stored id to "0", clears the stored code and deletes the
        /// menu events. Exceptions are swallowed, so a partial cleanup ends without a message.
        /// </summary>
        private async void HandleIncorrectCode(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    StartActivity(typeof(AddEventActivity));
                    this.OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                    SQLClient.getInstance().deleteEvent(Utils.selectedItemId);
                    string cEventId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventId));
                    if (cEventId == Utils.selectedItemId.ToString())
                    {
                        EventApp.HelperClasses.AndroidSecureStorage.GetInstance().SetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventId), "0");
                        EventApp.HelperClasses.AndroidSecureStorage.GetInstance().SetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode), string.Empty);
                        SQLClient.getInstance().deleteMenuEvents();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches the session to the event from a push. It sends the custom broadcast on API
        /// level 26 and up, records the id in Utils.eventId, shows the HUD, and calls
        /// EventChangeInstance with the locally stored code when online. If no local row exists,
        /// reading EventCode throws, and the catch dismisses the HUD and shows the "change error"
        /// toast.
        /// </summary>
        public void AutoChangeEvent(int NewInstanceId)
        {
            if ((int)Build.VERSION.SdkInt > 25)
            {
                Intent killPipIntent = new Intent("com.renledexevent.killpip");
                SendBroadcast(killPipIntent);
            }
            Utils.eventId = NewInstanceId;
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_Please_Wait), -1, MaskType.Black, null, null, true, null, null, null);
            try
            {
                EventListItems = SQLClient.getInstance().GetItem(NewInstanceId);

                ConnectivityManager cm = (ConnectivityManager)GetSystemService(Application.ConnectivityService);
                NetworkInfo activeConnection = cm.ActiveNetworkInfo;
                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    string eventCode = EventListItems.EventCode;
                    EventChangeInstance(NewInstanceId, eventCode);
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_NetworkConnectionError), ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, "change error : " + ex.Message, ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Acknowledgment callback for message dialogs; closing them triggers no further work here.
        /// </summary>
        public void HandleEventMessage(bool isClick)
        {
        }

        void HandleRefresh(object sender, EventArgs e)
        {
            SetValues(2);
        }

        /// <summary>
        /// Rebuilds the visible list from the local table. The adapter is detached first so the
        /// list does not show stale rows while tableItems is refilled. When the table has rows, the
        /// adapter is rebuilt and either the list or the empty label is shown. When the table has
        /// none, only a toast appears and the list stays without an adapter.
        /// </summary>
        public void SetValuesFromDatabase()
        {
            try
            {
                tableItems.Clear();
                listView.Adapter = null;
                listItems = SQLClient.getInstance().GetAllEvents();
                if (listItems.Count > 0)
                {
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        string sDate = string.Empty;
                        string eDate = string.Empty;
                        string subTitle = string.Empty;
                        string Address = string.Empty;
                        string location = string.Empty;
                        string eventLocation = string.Empty;

                        // DateTime.MinValue marks a missing date. The dates are formatted with the
                        // current culture, with the year shown only on the end date.
                        if (listItems[i].StartDate != DateTime.MinValue)
                        {
                            sDate = listItems[i].StartDate.ToString("MMM dd");
                        }

                        if (listItems[i].EndDate != DateTime.MinValue)
                        {
                            eDate = listItems[i].EndDate.ToString("MMM dd, yyyy");
                        }

                        // The subtitle appears only when both dates exist, as "start - end"; one
                        // missing date leaves it empty.
                        if (String.IsNullOrEmpty(sDate) || String.IsNullOrEmpty(eDate))
                        {
                            subTitle = string.Empty;
                        }
                        else
                        {
                            subTitle = sDate + " - " + eDate;
                        }


                        // Address text with a trailing comma is used only when a city is present,
                        // giving location "Address, City". eventLocation holds the city alone.
                        if (!string.IsNullOrEmpty(listItems[i].City))
                        {
                            Address = listItems[i].Address + ", ";
                        }

                        if (!string.IsNullOrEmpty(listItems[i].City))
                        {
                            location = Address + listItems[i].City;
                            eventLocation = listItems[i].City;
                        }

                        bool RequiresApplicationCode = listItems[i].RequiresApplicationCode;
                        // Without hideCodeEvent every row is kept. With it, only rows that need no
                        // application code are kept.
                        if (!hideCodeEvent || !RequiresApplicationCode)
                        {
                            tableItems.Add(new EventBaseClass
                            {
                                ListId = listItems[i].ListApplicationId,
                                EventTitle = listItems[i].Name,
                                EventDesc = listItems[i].Description,
                                EventImage = listItems[i].ListLogoUrl,
                                EventSubTitle = subTitle,
                                EventLocation = eventLocation,
                                startdate = listItems[i].StartDate,
                                enddate = listItems[i].EndDate,
                                location = location,
                                longitude = listItems[i].Longitude.ToString(),
                                latitude = listItems[i].Latitude.ToString(),
                                RequiresApplicationCode = RequiresApplicationCode,
                                HasTicket = listItems[i].HasTicket,
                                EnableParticipantSelfCheckIn = listItems[i].EnableParticipantSelfCheckIn
                            });
                        }
                    }

                    adapter = new EventListAdapter(this, Resource.Layout.EventListItem, tableItems.ToArray());
                    listView.Adapter = adapter;
                    // The adapter can be empty even when the table has rows, because the
                    // hideCodeEvent filter may drop them all; the empty label covers that case.
                    if (adapter.IsEmpty)
                    {
                        listView.Visibility = ViewStates.Gone;
                        emptyList.Text = Resources.GetString(Resource.String.lbl_noevents);
                        emptyList.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        listView.Visibility = ViewStates.Visible;
                        emptyList.Text = Resources.GetString(Resource.String.lbl_noevents);
                        emptyList.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_noevents), ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "setValue : " + ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Shows cached rows first so the list is filled at once, then starts the HUD and spinner
        /// unless a load is already running. It then asks the server for all events on a background
        /// task. A "success" result re-reads the local table. "failed", "retry" or any other result
        /// offers a Retry/Cancel dialog handled by HandleService. Offline, it only shows a toast,
        /// re-reads the cache and clears the refresh flags.
        /// </summary>
        public void AddValuesToDatabase()
        {
            SetValuesFromDatabase();

            if (!refreshInProgress)
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_Refreshing), -1, MaskType.Black, null, null, true, null, null, null);
                refreshInProgress = true;
                refresher.Refreshing = true;
            }

            try
            {
                ConnectivityManager cm = (ConnectivityManager)GetSystemService(Application.ConnectivityService);
                NetworkInfo activeConnection = cm.ActiveNetworkInfo;
                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().GetAllEvents(AuthToken).ContinueWith((t2) =>
                        {
                            RunOnUiThread(() =>
                            {
                                try
                                {
                                    // Results are plain strings compared with EventAPIStatus
                                    // names, so any value outside the two checked groups lands in
                                    // the "Unknown Error..." branch.
                                    if (t2.Result == EventAPIStatus.success.ToString())
                                    {
                                        SetValuesFromDatabase();
                                        CustomAndHudDialog.Shared.Dismiss();
                                    }
                                    else if (t2.Result == EventAPIStatus.failed.ToString() || t2.Result == EventAPIStatus.retry.ToString())
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.RetryOrCancel(this, ConstantsMessage.Retry, ConstantsMessage.Cancel, "Something went wrong", HandleService, false);
                                    }
                                    else
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.RetryOrCancel(this, ConstantsMessage.Retry, ConstantsMessage.Cancel, "Unknown Error...", HandleService, false);
                                    }
                                    // Runs after every branch of the result check, so the flag and
                                    // spinner are cleared whether the load succeeded or the Retry
                                    // dialog is showing.
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                }
                                catch (Exception ex)
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    refreshInProgress = false;
                                    refresher.Refreshing = false;
                                    // If handling the result throws, the screen falls back to the
                                    // cached rows.
                                    SetValuesFromDatabase();
                                    System.Console.WriteLine(ex.Message);
                                }
                            });
                        });
                    });
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_NetworkConnectionError), ToastLength.Short).Show();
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
        /// listItems is read first so state 1 can decide on the local count. For example,
        /// SetValues(1) with zero stored events goes to the server, and any state other than 1 or 2
        /// does nothing further.
        /// </summary>
        public void SetValues(int state)
        {
            try
            {
                listItems = SQLClient.getInstance().GetAllEvents();
                //state 1 for get data from local database
                //state 2 for get data from server database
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
        /// Retry/Cancel callback from AddValuesToDatabase: Retry reloads from the server, and
        /// Cancel shows whatever is cached.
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
        /// Acknowledgment callbacks for the change-instance error dialogs; none of them takes
        /// further action.
        /// </summary>
        public void InvalidAppCode(bool isClick)
        {

        }

        public void InvalidCredentials(bool isClick)
        {
        }

        public void InvalidInstance(bool isClick)
        {
        }

        /// <summary>
        /// Calls ChangeInstance for the pushed event on a background task. On success with a new
        /// token, it stores the token (also in the launcher database when running as a launcher
        /// app), the new event id, an empty code and the refresh time, and starts a check-in status
        /// fetch. It then requests interests and navigates. Both outcomes of the interest count
        /// lead to the same navigation: ProgramActivity with the reminder extras when there is no
        /// DialogueId, otherwise DialogActivity with the push extras.
        /// </summary>
        public void EventChangeInstance(int NewInstanceId, string ECode)
        {
            try
            {
                Task.Run(() =>
                {
                    APIClient.getInstance().ChangeInstance(AuthToken, NewInstanceId, ECode, DeviceType.AndroidFCM.ToString()).ContinueWith((ci) =>
                    {
                        if (ci.Result == EventAPIStatus.success.ToString())
                        {
                            if (!string.IsNullOrEmpty(Utils.NewAuthToken))
                            {
                                // This continuation runs on a pool thread started by Task.Run, so
                                // blocking on .Result here does not hold the UI thread.
                                var AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, Constants.Preferences.AuthToken), Utils.NewAuthToken);
                                if (Utils.IsLauncherApp())
                                {
                                    LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(Convert.ToString(AppId), Utils.NewAuthToken);
                                }
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, Constants.Preferences.GlobalEventId), NewInstanceId.ToString());
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, Constants.Preferences.GlobalEventCode), string.Empty);
                                // Formatting with the en-US "f" pattern keeps the stored refresh
                                // time the same whatever the device's locale.
                                DateTimeFormatInfo formatter = new CultureInfo("en-US").DateTimeFormat;
                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, Constants.Preferences.LastRefreshMenuTime), DateTime.Now.ToString("f", formatter));
                                
                                try
                                {
                                    // Not awaited; the check-in status is written whenever the
                                    // request completes, possibly after navigation has started.
                                    APIClient.getInstance().GetCheckInStatus(Utils.NewAuthToken).ContinueWith((t1) =>
                                    {
                                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, Constants.Preferences.CheckInStatus), t1.Result.ToString());
                                    });
                                }
                                catch (Exception e)
                                {
                                    Logger.PrintErrorMessage("Get Check In Status Error: " + e.ToString());
                                }
                            }
                            APIClient.getInstance().Interests(Utils.NewAuthToken, NewInstanceId).ContinueWith((t1) =>
                            {
                                if (t1.Result.Count == 0)
                                {
                                    if (string.IsNullOrEmpty(DialogueId))
                                    {
                                        Intent intent = new Intent(this, typeof(ProgramActivity));
                                        Utils.EnableMyProgram = true;
                                        intent.PutExtra("EnableProgram", true.ToString());
                                        intent.SetFlags(ActivityFlags.ClearTop);
                                        // Convert.ToInt32 of a null ProgramId gives 0, so a push
                                        // without that extra marks reminder state for program 0.
                                        RemindersHelperClass.SetCameFromReminder(Convert.ToInt32(ProgramId), true);
                                        intent.PutExtra("IndexId", IndexId);
                                        intent.PutExtra("ProgramId", ProgramId);
                                        intent.PutExtra("ActivityType", "MyProgram");
                                        intent.PutExtra("Title", Title);
                                        intent.PutExtra("StartDate", StartDate);
                                        intent.PutExtra("CameFromReminder", "true");
                                        StartActivity(intent);
                                        OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                                    }
                                    else
                                    {
                                        Intent intent = new Intent(this, typeof(DialogActivity));
                                        intent.PutExtra("ComeFrom", "Push");
                                        intent.PutExtra("DialogueId", DialogueId);
                                        intent.PutExtra("ApplicationId", appId);
                                        StartActivity(intent);
                                        OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(DialogueId))
                                    {
                                        Intent intent = new Intent(this, typeof(ProgramActivity));
                                        Utils.EnableMyProgram = true;
                                        intent.PutExtra("EnableProgram", true.ToString());
                                        intent.SetFlags(ActivityFlags.ClearTop);
                                        RemindersHelperClass.SetCameFromReminder(Convert.ToInt32(ProgramId), true);
                                        intent.PutExtra("IndexId", IndexId);
                                        intent.PutExtra("ProgramId", ProgramId);
                                        intent.PutExtra("ActivityType", "MyProgram");
                                        intent.PutExtra("Title", Title);
                                        intent.PutExtra("StartDate", StartDate);
                                        intent.PutExtra("CameFromReminder", "true");
                                        StartActivity(intent);
                                        OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                                    }
                                    else
                                    {
                                        Intent intent = new Intent(this, typeof(DialogActivity));
                                        intent.PutExtra("ComeFrom", "Push");
                                        intent.PutExtra("DialogueId", DialogueId);
                                        intent.PutExtra("ApplicationId", appId);
                                        StartActivity(intent);
                                        OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                                    }
                                }
                            });
                            // Dismissed right after the interests request starts, without waiting
                            // for it to finish.
                            CustomAndHudDialog.Shared.Dismiss();
                        }
                        else
                        {
                            // Non-success results are mapped to dialogs on the UI thread. Invalid
                            // app code, invalid credentials and invalid instance each get their
                            // own message, while "failed", "retry" and any other value all get the
                            // network-error message.
                            RunOnUiThread(() =>
                            {
                        if (ci.Result == EventAPIStatus.Auth_InvalidAppCode.ToString())
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_event_code), InvalidAppCode, false);
                        }
                        else if (ci.Result == EventAPIStatus.Auth_InvalidCredentials.ToString())
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_unauthorised), InvalidCredentials, false);
                        }
                        else if (ci.Result == EventAPIStatus.Auth_InvalidInstance.ToString())
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrectaccess_message), InvalidInstance, false);
                        }
                        else if (ci.Result == EventAPIStatus.failed.ToString() || ci.Result == EventAPIStatus.retry.ToString())
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_NetworkConnectionError), InvalidInstance, false);
                        }
                        else
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_NetworkConnectionError), InvalidInstance, false);
                        }
                            });
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, "Event Change Instance error : " + ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Wraps the base context before it is attached, so every resource this activity resolves
        /// uses the clamped font scale.
        /// </summary>
        protected override void AttachBaseContext(global::Android.Content.Context context)
        {
            base.AttachBaseContext(useCustomConfig(context));
        }

        /// <summary>
        /// Caps the font scale at TabFontScaleFactor on tablets and at MobileThresholdScaleFactor
        /// on phones, returning a configuration context that carries only the capped scale. When
        /// the scale is within the cap, it returns a context built from the unchanged
        /// configuration.
        /// </summary>
        Android.Content.Context useCustomConfig(global::Android.Content.Context context)
        {
            var displayMetrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, displayMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
            {
                Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                configuration.FontScale = Util.MobileThresholdScaleFactor;
                return context.CreateConfigurationContext(configuration);
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }

        /// <summary>
        /// Deep-link version of AutoChangeEvent. A missing local row gives a null code instead of
        /// an error, and success goes straight to NavigateToEvent with an empty code. An
        /// invalid-app-code result first tries the access code carried by the deep link. Without
        /// one, it opens the access-code dialog so the user can type it. Other results show a
        /// dialog and uncover the list.
        /// </summary>
        public void AutoChangeEventWithDeepLink(int NewInstanceId)
        {
            if ((int)Build.VERSION.SdkInt > 25)
            {
                Intent killPipIntent = new Intent("com.renledexevent.killpip");
                SendBroadcast(killPipIntent);
            }
            Utils.eventId = NewInstanceId;
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_Please_Wait), -1, MaskType.Black, null, null, true, null, null, null);
            try
            {
                EventListItems = SQLClient.getInstance().GetItem(NewInstanceId);

                ConnectivityManager cm = (ConnectivityManager)GetSystemService(Application.ConnectivityService);
                NetworkInfo activeConnection = cm.ActiveNetworkInfo;
                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    // A null code is sent when the deep-linked event is not yet in the local
                    // table.
                    string eventCode = EventListItems != null ? EventListItems.EventCode : null;
                    Task.Run(() =>
                    {
                        APIClient.getInstance().ChangeInstance(AuthToken, NewInstanceId, eventCode, DeviceType.AndroidFCM.ToString()).ContinueWith((ci) =>
                        {
                            if (ci.Result == EventAPIStatus.success.ToString())
                            {
                                NavigateToEvent(NewInstanceId, string.Empty);
                            }
                            else
                            {
                                RunOnUiThread(() =>
                                {
                            if (ci.Result == EventAPIStatus.Auth_InvalidAppCode.ToString())
                            {
                                // A code that came with the deep link is verified and used without
                                // asking the user.
                                if (!string.IsNullOrEmpty(Utils.FireBaseDeepLinkEventAccessCode))
                                {
                                    eventCode = Utils.FireBaseDeepLinkEventAccessCode;
                                    GetEventByEventCodeAndLogin(eventCode, NewInstanceId);
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    txtJoinEventMsg.Visibility = ViewStates.Invisible;
                                    // The handler is added before the fragment is built because
                                    // the fragment receives the delegate value as it stands at
                                    // that moment. Delegates are immutable, so a handler added
                                    // afterwards would not reach it.
                                    AccessCodeValue += AddEventActivity_AccessCodeValue;
                                    try
                                    {
                                        EventAccessCodeFragment newFragment = new EventAccessCodeFragment(AccessCodeValue, AccessCodeDismiss, this);
                                        newFragment.SetStyle((int)DialogFragmentStyle.Normal, Resource.Style.DialogCodeFragment);
                                        newFragment.Show(SupportFragmentManager, "accesscode");
                                        SupportFragmentManager.BeginTransaction();
                                    }
                                    catch (Exception e)
                                    {

                                    }
                                }
                            }
                            else if (ci.Result == EventAPIStatus.Auth_InvalidCredentials.ToString())
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_unauthorised), InvalidCredentials, false);
                                imgbgwhite.Visibility = ViewStates.Invisible;
                            }
                            else if (ci.Result == EventAPIStatus.Auth_InvalidInstance.ToString())
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrectaccess_message), InvalidInstance, false);
                                imgbgwhite.Visibility = ViewStates.Invisible;
                            }
                            else if (ci.Result == EventAPIStatus.Auth_RequiredAppTicketCode.ToString())
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrectaccess_message), InvalidInstance, false);
                                imgbgwhite.Visibility = ViewStates.Invisible;
                            }
                            else if (ci.Result == EventAPIStatus.Participant_LimitReach.ToString())
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                // A full event or a full application also clears the deep-link
                                // flag, so the next creation of this screen does not retry the
                                // same switch.
                                Utils.FromFireBaseDeepLink = false;
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.lbl_event_full_title), Resources.GetString(Resource.String.lbl_event_full_messsae), InvalidInstance, false);
                                imgbgwhite.Visibility = ViewStates.Invisible;
                            }
                            else if (ci.Result == EventAPIStatus.Attendee_LimitReach_Application.ToString())
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                Utils.FromFireBaseDeepLink = false;
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.lbl_app_full_title), Resources.GetString(Resource.String.lbl_app_full_message), InvalidInstance, false);
                                imgbgwhite.Visibility = ViewStates.Invisible;
                            }
                            else if (ci.Result == EventAPIStatus.failed.ToString() || ci.Result == EventAPIStatus.retry.ToString())
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrectaccess_message), InvalidInstance, false);
                                imgbgwhite.Visibility = ViewStates.Invisible;
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_NetworkConnectionError), InvalidInstance, false);
                                imgbgwhite.Visibility = ViewStates.Invisible;
                            }
                                });
                            }
                        });
                    });
                }
                else
                {
                    CustomAndHudDialog.Shared.Dismiss();
                    Toast.MakeText(this, Resources.GetString(Resource.String.lbl_NetworkConnectionError), ToastLength.Short).Show();
                    imgbgwhite.Visibility = ViewStates.Invisible;
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, "change error : " + ex.Message, ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Checks an access code for a deep-linked event, either the one from the link or one the
        /// user typed. "failed" or "retry" reopens the access-code dialog with an alert toast. Any
        /// other result is taken as the event id: the code is stored and recorded in visitedEvents,
        /// and ChangeInstance is called with the code. Success then navigates through
        /// NavigateToEvent, and failure shows the incorrect-access dialog and uncovers the list.
        /// </summary>
        private void GetEventByEventCodeAndLogin(string eventCode, int NewInstanceId)
        {
            Task.Run(async () =>
            {
                await APIClient.getInstance().GetEventByEventCode(AuthToken, eventCode).ContinueWith((t2) =>
                {
                    RunOnUiThread(() =>
                    {
                        if (t2.Result == EventAPIStatus.failed.ToString() || t2.Result == EventAPIStatus.retry.ToString())
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            // Resubscribed each time the dialog is reopened, because the handler
                            // removes itself after a code is submitted.
                            AccessCodeValue += AddEventActivity_AccessCodeValue;
                            txtJoinEventMsg.Visibility = ViewStates.Invisible;
                            try
                            {
                                EventAccessCodeFragment newFragment = new EventAccessCodeFragment(AccessCodeValue, AccessCodeDismiss, this);
                                newFragment.SetStyle((int)DialogFragmentStyle.Normal, Resource.Style.DialogCodeFragment);
                                newFragment.Show(SupportFragmentManager, "accesscode");
                                SupportFragmentManager.BeginTransaction();
                                Toast.MakeText(this, Resources.GetString(Resource.String.lbl_custom_code_alert), ToastLength.Long).Show();
                            }
                            catch (Exception e)
                            {

                            }
                        }
                        else
                        {
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.GlobalEventCode), Utils.FireBaseDeepLinkEventAccessCode);
                            // Convert.ToInt32 of the result string gives the selected id, for
                            // example "57" gives 57; a non-numeric string throws here.
                            Utils.selectedItemId = Convert.ToInt32(t2.Result);

                            if (Utils.visitedEvents.ContainsKey(Utils.selectedItemId))
                            {
                                Utils.visitedEvents[Utils.selectedItemId] = Utils.FireBaseDeepLinkEventAccessCode;
                            }
                            else
                            {
                                Utils.visitedEvents.Add(Utils.selectedItemId, Utils.FireBaseDeepLinkEventAccessCode);
                            }

                            // Also stores the code under a key built from the app id and the event
                            // id, so the code can be found per event as well as under the global
                            // key.
                            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), (Utils.selectedItemId).ToString()), Utils.FireBaseDeepLinkEventAccessCode);
                            APIClient.getInstance().ChangeInstance(AuthToken, NewInstanceId, eventCode, DeviceType.AndroidFCM.ToString()).ContinueWith((ci) =>
                            {
                                if (ci.Result == EventAPIStatus.success.ToString())
                                {
                                    NavigateToEvent(NewInstanceId, eventCode);
                                }
                                else
                                {
                                    RunOnUiThread(() =>
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.ShowSuccessMsg(this, ConstantsMessage.OK, Resources.GetString(Resource.String.lbl_incorrectaccess_message), InvalidInstance, false);
                                        imgbgwhite.Visibility = ViewStates.Invisible;
                                    });
                                }
                            });
                        }
                    });

                });
            });
        }

        /// <summary>
        /// Persists session state after a successful switch, then chooses the next screen by
        /// interests. With a new token, it saves the token, event id, given code and refresh time,
        /// and starts a check-in status fetch. With no interests returned, it sets showSlider and
        /// opens the start page for "AddEvent". Otherwise it opens InterestActivity.
        /// </summary>
        private void NavigateToEvent(int NewInstanceId, string eventCode)
        {
            if (!string.IsNullOrEmpty(Utils.NewAuthToken))
            {
                // Called from pool-thread continuations, so waiting on .Result does not block the
                // UI thread.
                var AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, Constants.Preferences.AuthToken), Utils.NewAuthToken);
                if (Utils.IsLauncherApp())
                {
                    LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(Convert.ToString(AppId), Utils.NewAuthToken);
                }
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, Constants.Preferences.GlobalEventId), NewInstanceId.ToString());
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, Constants.Preferences.GlobalEventCode), eventCode);
                DateTimeFormatInfo formatter = new CultureInfo("en-US").DateTimeFormat;
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.LastRefreshMenuTime), DateTime.Now.ToString("f", formatter));

                try
                {
                    APIClient.getInstance().GetCheckInStatus(Utils.NewAuthToken).ContinueWith((t1) =>
                    {
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), Constants.Preferences.CheckInStatus), t1.Result.ToString());
                    });
                }
                catch (Exception e)
                {
                    Logger.PrintErrorMessage("Get Check In Status Error: " + e.ToString());
                }
            }

            APIClient.getInstance().Interests(Utils.NewAuthToken, NewInstanceId).ContinueWith((t1) =>
            {
                if (t1.Result.Count == 0)
                {
                    Utils.showSlider = true;
                    StartActivity(Util.NavigateStartPage(this, "AddEvent", ""));
                    OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);

                }
                else
                {
                    StartActivity(typeof(InterestActivity));
                    OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
                }
            });
        }

        /// <summary>
        /// Receives the code submitted in the access-code fragment. A non-empty code starts
        /// verification against Utils.eventId, which was set when the deep-link switch began, and
        /// then unsubscribes. A null or empty code is ignored and the subscription stays, so a
        /// later submission is still handled.
        /// </summary>
        private void AddEventActivity_AccessCodeValue(string obj)
        {
            if (obj != null && !string.IsNullOrEmpty(obj))
            {
                CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.lbl_Please_Wait), -1, MaskType.Black, null, null, true, null, null, null);
                txtJoinEventMsg.Visibility = ViewStates.Visible;
                GetEventByEventCodeAndLogin(obj, Utils.eventId);
                AccessCodeValue -= AddEventActivity_AccessCodeValue;
            }
        }

        /// <summary>
        /// Removes both static handlers so the static events no longer reference this destroyed
        /// instance. Removing a handler that was never added has no effect.
        /// </summary>
        protected override void OnDestroy()
        {
            AccessCodeDismiss -= AddEventActivity_AccessCodeDismiss;
            AccessCodeValue -= AddEventActivity_AccessCodeValue;
            base.OnDestroy();
        }

        /// <summary>
        /// Only a true value uncovers the list and marks the access-code dialog as closed; false
        /// leaves both unchanged.
        /// </summary>
        private void AddEventActivity_AccessCodeDismiss(bool obj)
        {
            if (obj == true)
            {
                imgbgwhite.Visibility = ViewStates.Invisible;
                isAccessCodeOpen = false;
            }
        }

        /// <summary>
        /// On OK, starts a fresh instance of this screen with the same slide transition used
        /// elsewhere.
        /// </summary>
        public void UnknownErrorHandle(bool isClick)
        {
            if (isClick)
            {
                StartActivity(typeof(AddEventActivity));
                this.OverridePendingTransition(Resource.Animation.right_slide_to_center_without_alpha, Resource.Animation.center_to_left_slide_without_alpha);
            }
        }
    }
}
