/*
 * Lets a participant pick interests for the current event and save them. OnCreate reads the app
 * id, auth token and event id from secure storage and themes the screen. LoadInterest then fetches
 * participant info on a background task. Back on the UI thread, it fills the static selectedRows
 * with the participant's saved interest titles, and GetAllInterest builds tableItems from the
 * locally stored interests and binds InterestAdapter. Taps toggle a title in selectedRows and flip
 * the row's Selected text. Continue sends selectedRows through SaveInterest, while Skip goes
 * straight to the start page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EventApp.Models;
using Android.Graphics;
using EventApp.CustomAndHud;
using Android;
using Android.Content.Res;
using Android.Net;
using Android.Util;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class InterestActivity : Activity
    {

        /// <summary>
        /// Rows bound to the adapter. The adapter keeps this same list rather than a copy, so
        /// changing an item's Selected here and calling NotifyDataSetChanged redraws that row.
        /// </summary>
        List<InterestBaseClass> tableItems = new List<InterestBaseClass>();
        List<ParticipantInterest> ParticipantInterestList = new List<ParticipantInterest>();
        TextView lblPoll_header;
        Button BtnContinue, btnSkip, txtArrow;
        /// <summary>
        /// Titles of the chosen interests. Because the list is static, it outlives this activity
        /// instance and is shared with any other instance. UpdateIntrest receives it as is, and it
        /// is cleared only when participant info loads with "success".
        /// </summary>
        public static List<string> selectedRows = new List<string>();
        ImageView imgBgImage, imgBgBlur;
        ListView listView;
        RelativeLayout relativeMainLayout;
        InterestAdapter adapter;
        ParticipantInfo MyParticipantInfo;
        /// <summary>
        /// Stays 0 until participant info loads, and is also 0 when no participant record is stored
        /// locally.
        /// </summary>
        int ParticipantId;
        int GlobleEventId;
        String AuthToken;
        List<Interests> listItems;
        int AppId;
        /// <summary>
        /// OnCreate is async void, so the awaits below finish after Android has already returned
        /// from OnCreate. Views are looked up and handlers attached only once the storage reads
        /// complete. An exception anywhere in this chain lands in the outer catch as a toast, and
        /// the handlers after the failing step are never attached.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();
            SetContentView(Resource.Layout.InterestPage);
            Util.StatusBarColor(this);

            try
            {

                AppId = await HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();

                AuthToken = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));

                string GlobleEventIdStr = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));

                // Convert.ToInt32 gives 0 for a null string and throws FormatException for
                // non-numeric text, which then reaches the outer catch.
                GlobleEventId = Convert.ToInt32(GlobleEventIdStr);


                lblPoll_header = FindViewById<Android.Widget.TextView>(Resource.Id.lblPoll_header);
                BtnContinue = FindViewById<Button>(Resource.Id.BtnContinue);
                btnSkip = FindViewById<Button>(Resource.Id.btnSkip);
                txtArrow = FindViewById<Button>(Resource.Id.txtArrow);
                imgBgImage = FindViewById<ImageView>(Resource.Id.imgBgImage);
                imgBgBlur = FindViewById<ImageView>(Resource.Id.imgBgBlur);
                listView = FindViewById<ListView>(Resource.Id.generalListView);
                this.listView.SetScrollContainer(false);
                relativeMainLayout = FindViewById<RelativeLayout>(Resource.Id.relativeMainLayout);


                try
                {
                    // Without a background image, both image views are hidden and the configured
                    // start colours apply. With one, Picasso loads it into imgBgImage, shows the
                    // splash drawable until it arrives, and the text turns grey.
                    if (string.IsNullOrEmpty(Utils.startBackgroundImageUri))
                    {
                        imgBgImage.Visibility = ViewStates.Gone;
                        imgBgBlur.Visibility = ViewStates.Gone;
                        relativeMainLayout.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.startBackgroundColor));
                        lblPoll_header.SetTextColor(Android.Graphics.Color.ParseColor(Utils.startForegroundColor));
                        BtnContinue.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                        txtArrow.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    }
                    else
                    {
                        MyApp.picassoWithCache
                                       .Load(Utils.startBackgroundImageUri)
                                       .Placeholder(Resource.Drawable.splash)
                                       .Into(imgBgImage);
                        lblPoll_header.SetTextColor(Util.GetColorEx(this, Resource.Color.smokkygreycolor));
                        BtnContinue.SetTextColor(Util.GetColorEx(this, Resource.Color.smokkygreycolor));
                        txtArrow.SetTextColor(Util.GetColorEx(this, Resource.Color.smokkygreycolor));
                    }
                }
                catch (Exception e)
                {
                    // A malformed colour string makes ParseColor throw. Only this theming block is
                    // abandoned, and setup continues below.
                    Toast.MakeText(this, e.Message, ToastLength.Short).Show();
                }
                // These lines run after the block above. The Continue button and arrow therefore
                // always end up with the top-nav foreground colour, replacing the grey set in the
                // image branch.
                BtnContinue.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                BtnContinue.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtArrow.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                // The glyph is drawn with the FontAwesome typeface set a few lines below.
                txtArrow.Text = "\uf105";
                btnSkip.SetTextColor(Util.GetColorEx(this, Resource.Color.smokkygreycolor));
                txtArrow.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                lblPoll_header.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);
                BtnContinue.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
                btnSkip.SetTypeface(FontFactory.GetFontLight(this), TypefaceStyle.Normal);
                // Starts loading before the click handlers are attached. Its results come back
                // later on the UI thread.
                LoadInterest();

                // Toggles the tapped row by its title: a title already in selectedRows is removed,
                // otherwise it is added. For example, tapping an unselected "Music" row adds
                // "Music", sets Selected to "true" and announces the selected string followed by
                // "Music". Matching is by title, not by listId.
                listView.ItemClick += (sender, e) =>
                {
                    try
                    {
                        string where = string.Empty;
                        InterestBaseClass ItemIntrest = tableItems[e.Position];
                        if (selectedRows.Exists((x) => x == ItemIntrest.InterestsTitle))
                        {
                            selectedRows.Remove(ItemIntrest.InterestsTitle);
                            ItemIntrest.Selected = "false";
                            where = Resources.GetString(Resource.String.notselected);
                        }
                        else
                        {
                            selectedRows.Add(ItemIntrest.InterestsTitle);
                            ItemIntrest.Selected = "true";
                            where = Resources.GetString(Resource.String.selected);
                        }
                        // Redraws the rows so the adapter shows or clears the check glyph to match
                        // Selected.
                        adapter.NotifyDataSetChanged();

                        // Speaks the new state and the title for accessibility users.
                        Util.AnnounceTheEvent(this, where + " " + ItemIntrest.InterestsTitle);

                    }
                    catch (Exception exp)
                    {
                        Toast.MakeText(this, exp.Message, ToastLength.Short).Show();
                    }
                };

                // The handler calls SaveInterest on either branch. SaveInterest returns as soon as
                // its background task is queued, so showSlider is set here before any navigation
                // happens on success.
                BtnContinue.Click += (sender, e) =>
                {

                    if (Utils.authenticationMode == "AutoCreateUsernameAndPassword" && !(Utils.AskForParticipantDetailsUponRegistration))
                    {

                        SaveInterest();
                    }
                    else
                    {
                        SaveInterest();
                    }

                    // ShowMenu defaults to true when the launching intent did not set it.
                    bool showMenu = Intent.GetBooleanExtra("ShowMenu", true);

                    if (showMenu)
                    {
                        Utils.showSlider = true;
                    }
                };
                // Leaves without saving. Selections made here remain only in the static
                // selectedRows.
                btnSkip.Click += (sender, e) =>
                {

                    bool showMenu = Intent.GetBooleanExtra("ShowMenu", true);

                    if (showMenu)
                    {
                        Utils.showSlider = true;
                    }


                    StartActivity(Util.NavigateStartPage(this, "AddEvent", ""));
                    OverridePendingTransition(Resource.Animation.animation_enter, Resource.Animation.animation_leave);
                };

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Acts only below API 24, on tablets, when the font scale exceeds 1.5. It caps the scale
        /// at 1.5 and recomputes ScaledDensity so text sizes follow. For example, with Density 2.0
        /// the cap gives ScaledDensity 1.5 × 2.0 = 3.0 instead of 4.0 at scale 2.0.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Configuration configuration = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;
            if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && fontScale > 1.5)
            {
                configuration.FontScale = 1.5f;
                DisplayMetrics metrics = Resources.DisplayMetrics;
                // Refreshes the metrics from the default display before the scaled density is
                // overwritten.
                this.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }

        /// <summary>
        /// Posts selectedRows for ParticipantId and the current event. Network state is checked
        /// first: with no connected network, the HUD is dismissed and a toast is shown. The call
        /// runs on a thread-pool task, and the continuation moves to the UI thread with
        /// RunOnUiThread because dialogs and navigation follow. The try here covers only starting
        /// the task, so errors raised later in the continuation do not reach it.
        /// </summary>
        public void SaveInterest()
        {

            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loader_text), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);

            try
            {

                ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;

                if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                {
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().UpdateIntrest(AuthToken, ParticipantId, selectedRows, GlobleEventId).ContinueWith(t2 =>
                            {
                                RunOnUiThread(() =>
                                {

                                    // On the exact text "Success", the event's unanswered
                                    // dialogues are deleted and its dialogue datetime is set to a
                                    // fixed value. The activity then opens the AddEvent start
                                    // page.
                                    if (t2.Result == "Success")
                                    {

                                        CustomAndHudDialog.Shared.Dismiss(null);

                                        SQLClient.getInstance().DeleteUnAnsweredDialgouesForEvent(GlobleEventId);

                                        SQLClient.getInstance().UpdateDialogueDatetime(GlobleEventId, new DateTime(2000, 01, 01));

                                        StartActivity(Util.NavigateStartPage(this, "AddEvent", ""));
                                        OverridePendingTransition(Resource.Animation.animation_enter, Resource.Animation.animation_leave);
                                    }
                                    else if (t2.Result == "Fail" || t2.Result == "retry")
                                    {

                                        CustomAndHudDialog.Shared.Dismiss(null);

                                        // Retry routes to HandleService2, which runs SaveInterest
                                        // again with the same selectedRows.
                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService2, false);

                                    }
                                    else
                                    {

                                        CustomAndHudDialog.Shared.Dismiss(null);

                                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService2, false);
                                    }

                                });


                            });
                    });
                }
                else
                {

                    CustomAndHudDialog.Shared.Dismiss(null);

                    Toast.MakeText(this, Resources.GetString(Resource.String.checkinternet), ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {

                CustomAndHudDialog.Shared.Dismiss(null);

                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Refreshes participant info from the server, then builds the list from local SQL whatever
        /// the outcome. Only the success path replaces selectedRows with the saved interests. On
        /// other results, any titles already in the static list stay selected.
        /// </summary>
        public void LoadInterest()
        {

            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loader_text), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);

            try
            {

                Task.Run(async () =>
                {

                    await APIClient.getInstance().GetParticipantInfo(AuthToken, GlobleEventId).ContinueWith(t2 =>
                        {
                            RunOnUiThread(() =>
                            {

                                // Compared exactly and in lowercase, whereas SaveInterest checks
                                // "Success" with a capital.
                                if (t2.Result == "success")
                                {

                                    MyParticipantInfo = SQLClient.getInstance().GetParticipantInformation();

                                    // A missing participant record yields id 0. That id is used
                                    // for the saved-interest lookup and later for UpdateIntrest.
                                    ParticipantId = MyParticipantInfo == null ? 0 : MyParticipantInfo.participantId;


                                    ParticipantInterestList = SQLClient.getInstance().GetParticipantIntrest(ParticipantId, GlobleEventId);

                                    selectedRows.Clear();
                                    if (ParticipantInterestList.Count > 0)
                                    {
                                        for (int i = 0; i < ParticipantInterestList.Count; i++)
                                        {
                                            selectedRows.Add(ParticipantInterestList[i].title.ToString());
                                        }
                                    }

                                    GetAllInterest();


                                    CustomAndHudDialog.Shared.Dismiss(null);
                                }
                                else if (t2.Result == "failed" || t2.Result == "retry")
                                {

                                    CustomAndHudDialog.Shared.Dismiss(null);

                                    GetAllInterest();

                                }
                                else
                                {

                                    CustomAndHudDialog.Shared.Dismiss(null);

                                    GetAllInterest();
                                }

                            });


                        });
                });

            }
            catch (Exception ex)
            {

                CustomAndHudDialog.Shared.Dismiss(null);

                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }


        }

        /// <summary>
        /// Appends one row per locally stored interest, marking it selected when its name is in
        /// selectedRows, then binds a new adapter over tableItems. An empty result leaves the list
        /// unbound and shows a toast. For example, interests A and B with selectedRows {B} give row
        /// A "false" and row B "true".
        /// </summary>
        public void GetAllInterest()
        {
            listItems = SQLClient.getInstance().GetAllInterest(GlobleEventId);
            if (listItems.Count > 0)
            {
                for (int i = 0; i < listItems.Count; i++)
                {
                    string selected = selectedRows.Exists((x) => x == listItems[i].Name) ? "true" : "false";
                    tableItems.Add(new InterestBaseClass { InterestsTitle = listItems[i].Name, listId = listItems[i].Id, Selected = selected });
                }

                adapter = new InterestAdapter(this, tableItems);
                listView.Adapter = adapter;

            }
            else
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.invaliddata), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Callback for the SaveInterest retry dialog: isClick true means retry, and any other
        /// value does nothing.
        /// </summary>
        public void HandleService2(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    SaveInterest();
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Same pattern as HandleService2, but it re-runs LoadInterest.
        /// </summary>
        public void HandleService(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    LoadInterest();
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        protected override void AttachBaseContext(Context @base)
        {
            // The base context is swapped before resources are resolved, so the capped font scale
            // applies to the whole activity.
            base.AttachBaseContext(useCustomConfig(@base));
        }
        /// <summary>
        /// Tablets are capped at Util.TabFontScaleFactor and other devices at
        /// Util.MobileThresholdScaleFactor. The override Configuration carries only FontScale. When
        /// no cap applies, a context built from the current configuration is returned.
        /// </summary>
        private Context useCustomConfig(Context context)
        {

            var metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Configuration configuration = new Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale >
                    Util.MobileThresholdScaleFactor)
                {
                    Configuration configuration = new Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
    /// <summary>
    /// One list row. Selected holds the text "true" or "false", not a bool, and both the adapter
    /// and the click handler compare it as text.
    /// </summary>
    public class InterestBaseClass
    {
        public string InterestsTitle { get; set; }
        public string Selected { get; set; }
        public int listId { get; set; }

    }
    /// <summary>
    /// Renders rows from the list it is given, with no copy, so the activity's edits to those items
    /// appear after NotifyDataSetChanged.
    /// </summary>
    public class InterestAdapter : BaseAdapter<InterestBaseClass>
    {

        private readonly List<InterestBaseClass> items;
        private readonly Activity context;
        public InterestAdapter(Activity context, List<InterestBaseClass> items)
              : base()
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override InterestBaseClass this[int index]
        {
            get { return items[index]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            InterestBaseClass item = items[position];
            // Reuses a recycled row when one is given. Every property set below is therefore set
            // on both branches of each condition, so no stale values from an earlier row remain.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.InterestAdapterLayout, null);


            TextView lblInterestTitle = view.FindViewById<TextView>(Resource.Id.lblInterestTitle);
            TextView txtcheckmark = view.FindViewById<TextView>(Resource.Id.txtCheck);



            // Same theming rule as the activity: the configured start colour without a background
            // image, grey with one.
            if (string.IsNullOrEmpty(Utils.startBackgroundImageUri))
            {

                lblInterestTitle.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                txtcheckmark.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
            }
            else
            {
                txtcheckmark.SetTextColor(Util.GetColorEx(context, Resource.Color.smokkygreycolor));
                lblInterestTitle.SetTextColor(Util.GetColorEx(context, Resource.Color.smokkygreycolor));
            }
            txtcheckmark.SetTypeface(FontFactory.GetFontAwesome(context), Android.Graphics.TypefaceStyle.Normal);
            lblInterestTitle.SetTypeface(FontFactory.GetFontRegular(context), Android.Graphics.TypefaceStyle.Normal);

           
            string where = string.Empty;

            // Only the exact text "true" shows the check glyph. Anything else, null included,
            // clears the glyph and normalises Selected to "false".
            if (item.Selected == "true")
            {
                where = context.Resources.GetString(Resource.String.selected);
                txtcheckmark.Text = "\uf00c";
            }
            else
            {
                where = context.Resources.GetString(Resource.String.notselected);
                txtcheckmark.Text = string.Empty;
                item.Selected = "false";
            }
            // Screen readers announce the state plus the title for the whole row.
            view.ContentDescription = where + " " + item.InterestsTitle;
            lblInterestTitle.Text = item.InterestsTitle;

            return view;
        }

    }
}
