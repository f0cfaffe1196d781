/*
 * Shows one single-choice dialogue, which is a notification with a list of options, and lets the
 * user pick one option and post it. When the dialogue belongs to a survey, the user instead steps
 * forward and back through the survey's questions, and the gathered answers are submitted at the
 * last one. OnCreate reads the app id, auth token and event id from secure storage, loads the
 * dialogue and its options from the local SQL store, and binds the views. It then picks one of two
 * list adapters, depending on whether the dialogue allows one response and already has one. The
 * chosen option ids live in selectedRows, which both the direct send path and the survey Next path
 * read. Survey progress is kept in static members of SurveyUtility and DialogActivity, which are
 * shared by the chain of question activities that replace one another.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.App;
using Android.Text;
using Android.Graphics;
using Android.Content.PM;
using Android.Net;
using Android.Util;
using System.Threading.Tasks;
using EventApp.HelperClasses;
using EventApp.Models;
using Com.MS.Square.Android.Expandabletextview;
using AndroidX.AppCompat.App;
using Android.Text.Method;
using Xamarin.Essentials;
using EventApp.Core;
using AndroidX.Core.Widget;
using EventApp.Core.Model;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;
using UserStateManagement.Standard.Interfaces;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Core.Gamification;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.CustomAndHud;

namespace EventApp
{
    /// <summary>
    /// Portrait-only activity. It listens for expand/collapse of the description, and it serves as
    /// the click listener for the survey navigation buttons. That listener is registered only when
    /// the dialogue is part of a survey.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/Theme.MyAppTheme")]
    public class DialogChoiceActionActivity : AndroidX.AppCompat.App.AppCompatActivity, ExpandableTextView.IOnExpandStateChangeListener, Android.Views.View.IOnClickListener
    {
        private TextView txtThumbIcon;
        private TextView txtBackIcon;
        private TextView txtHeading;
        private TextView ViewResponce;
        private TextView SendResponce;
        private TextView txtDialogIcon;
        private TextView txtDialogTitle;
        private TextView mTxtDes;
        private ExpandableTextView txtDescription;
        private ImageView imgThumbUrl;
        private NestedListView ListDialogItem;
        private LinearLayout LytDescription;
        private LinearLayout LytThumbImage;
        private LinearLayout RelativeTopNav;

        /// <summary>
        /// Option rows from the local store for this notification and event. Each entry produces
        /// exactly one entry in tableItems, in the same order, so an index into one list is valid
        /// for the other.
        /// </summary>
        private List<EventApp.Models.NotificationOptions> listItems = new List<EventApp.Models.NotificationOptions>();
        /// <summary>
        /// Backing list handed to the adapters. Selected holds the strings "true" or "false", not a
        /// bool.
        /// </summary>
        List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();

        /// <summary>
        /// The single dialogue record for NotificationId. If the lookup finds nothing, the first
        /// dereference below throws, and OnCreate's catch shows the exception message.
        /// </summary>
        private EventApp.Models.Dialogue DialoguelistItems;
        /// <summary>
        /// Holds either DialogOptionListAdapter (options can be picked) or DialogsUnSelectedAdapter
        /// (used once a respond-once dialogue has its answer). It is swapped and reassigned to the
        /// list whenever that state changes.
        /// </summary>
        private BaseAdapter<DialogOptionBaseClass> adapter;

        private string DialogTextIcon;
        private string ResponseCode;
        private string AuthToken;
        /// <summary>
        /// Copied from the dialogue. Decides whether the previous/view-results area starts visible;
        /// in survey mode that setting is overridden.
        /// </summary>
        bool EnableClientShowResults;
  

        /// <summary>
        /// Parsed from a string in secure storage. It scopes the option lookup, the gamification
        /// calls and the user-state upload.
        /// </summary>
        private int GlobleEventId;
        private int NotificationId;

        /// <summary>
        /// Becomes true when any stored option is flagged as selected at load, or after a
        /// successful post. Together with IsRespondOnlyOnce it locks the list.
        /// </summary>
        bool isAnswered = false;
        private TextView mTxtAnonymous;
        private RelativeLayout mRelTitle;
        private RelativeLayout rltImgThumbUrl;
        private TextView mTxtMyResponse;
        private LinearLayout mLinBottom;
        private LinearLayout mLinMid;

        /// <summary>
        /// Ids of the chosen options, as strings. A tap keeps exactly one entry, but loading from
        /// the store adds one entry per flagged option. Send and Next both read it, and only the
        /// first entry is written back locally.
        /// </summary>
        private List<String> selectedRows = new List<string>();
        private LinearLayout mLinList;
        /// <summary>
        /// Mirrors the description's expanded state as reported by OnExpandStateChanged. The list
        /// click handler uses it to collapse the text first.
        /// </summary>
        private bool isTextExpanded;
        /// <summary>
        /// HTML form of the description, with line breaks turned into &lt;br&gt; pairs. It feeds
        /// FlowTextHelper.
        /// </summary>
        private string description;
        /// <summary>
        /// Set in OnCreate when this survey question is the last one. Next then posts the whole
        /// survey instead of opening another question.
        /// </summary>
        private bool isLastItem;
        //Survey
        private TextView mTxtSurveyCounter;
        private TextView mTxtSurveyOrderId;
        private Button mBtnNextArrow;
        private Button mBtnBackArrow;
        private RelativeLayout mRelNext;
        private RelativeLayout mRelPrev;
        private ImageButton mImgExpColp;
        private int AppId;
        /// <summary>
        /// Index of the last option found selected at load; -1 when none is.
        /// </summary>
        private int selectedPositon = -1;

        /// <summary>
        /// Runs as async void. The first await hands control back to Android, so OnStart can run
        /// before any field below is set. Everything after AppId sits in one try, so a failure at
        /// any step skips the rest of the setup, including the click handlers that come after that
        /// step.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must run before SetContentView; Android rejects window feature requests once content
            // is set.
            RequestWindowFeature(WindowFeatures.NoTitle);
            // Caps the font scale before the layout is inflated, so the inflated views pick up the
            // capped value.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.dialog_choice_actions);

            // Create your application here
            Util.StatusBarColor(this);

            // The current app id keys every later secure-storage lookup. It is read outside the
            // try, so a failure here is not turned into a toast.
            AppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

            try
            {

                // Keys are made app-specific through GetFormattedAppString, so several apps'
                // tokens can coexist in storage.
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));
                var GlobleEventIdString = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));
                // Convert.ToInt32 gives 0 for a null string and throws FormatException for
                // non-numeric text, which the catch below reports.
                GlobleEventId = Convert.ToInt32(GlobleEventIdString);

                // The notification id arrives as a string extra. A missing extra converts to 0.
                NotificationId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                DialogTextIcon = Intent.GetStringExtra("DialogTextIcon");

                //update read status
                SQLClient.getInstance().updateIsRead(NotificationId);


                // Each option carries an IsSelected flag from earlier answers, which the list
                // building below turns into the initial selection.
                listItems = SQLClient.getInstance().GetNotificationOptionsItem(NotificationId, GlobleEventId);

                DialoguelistItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);

                // Analytics is only recorded for standalone dialogues, not for survey questions.
                // The label depends on whether NotificationType is "CorrectAnswerChoice".
                if (DialoguelistItems != null)
                {
                    if (!DialoguelistItems.IsPartOfSurvey)
                    {
                        if (DialoguelistItems.NotificationType.Equals("CorrectAnswerChoice"))
                        {
                            Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Dialog Correct Answer Choice");
                        }
                        else
                        {
                            Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Dialog Single Choice");
                        }
                    }
                    ResponseCode = DialoguelistItems.Code;
                    EnableClientShowResults = DialoguelistItems.EnableClientShowResults;

                }

                // Views are resolved only after SetContentView has inflated dialog_choice_actions.
                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                ViewResponce = FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = FindViewById<TextView>(Resource.Id.SendResponce);
                txtThumbIcon = FindViewById<TextView>(Resource.Id.txtThumbIcon);
                txtDialogTitle = FindViewById<TextView>(Resource.Id.txtDialogTitle);
                txtDialogIcon = FindViewById<TextView>(Resource.Id.txtDialogIcon);
                txtDescription = FindViewById<ExpandableTextView>(Resource.Id.txtDescription);
                imgThumbUrl = FindViewById<ImageView>(Resource.Id.imgThumbUrl);
                ListDialogItem = FindViewById<NestedListView>(Resource.Id.ListDialogItem);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
                mTxtAnonymous = FindViewById<TextView>(Resource.Id.txt_anonymouse);
                mRelTitle = FindViewById<RelativeLayout>(Resource.Id.rel_title);
                mTxtDes = FindViewById<TextView>(Resource.Id.txtDes);
                mTxtMyResponse = FindViewById<TextView>(Resource.Id.txt_myResponse);
                mLinBottom = FindViewById<LinearLayout>(Resource.Id.lin_bottom);
                mLinMid = FindViewById<LinearLayout>(Resource.Id.lin_middle);
                mLinList = FindViewById<LinearLayout>(Resource.Id.lin_choice_main_list);
                mTxtSurveyCounter = FindViewById<TextView>(Resource.Id.survey_state);
                mTxtSurveyOrderId = FindViewById<TextView>(Resource.Id.survey_order_id);
                mBtnNextArrow = FindViewById<Button>(Resource.Id.btn_next);
                mBtnBackArrow = FindViewById<Button>(Resource.Id.btn_back);
                mRelNext = FindViewById<RelativeLayout>(Resource.Id.rel_next);
                mRelPrev = FindViewById<RelativeLayout>(Resource.Id.rel_prev);
                mImgExpColp = FindViewById<ImageButton>(Resource.Id.expandCollapse);

                // Both arrow buttons draw their glyphs from the FontAwesome typeface, so the
                // typeface must be set for the text below to render as icons.
                mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                mBtnNextArrow.Text = "\uf105";
                mBtnBackArrow.Text = "\uf104";


                txtDialogIcon.Text = DialogTextIcon;


                // Top-bar colours come from the hex strings in Utils. ParseColor throws on a
                // malformed value, which ends setup through the catch.
                mRelTitle.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtDialogTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtDialogIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                // DialoguelistItems is used here without a null check. A missing dialogue
                // therefore stops setup at this point.
                txtDialogTitle.Text = DialoguelistItems.Title;

                DisplayMetrics displayMetrics = Resources.DisplayMetrics;
                if (!Util.IsTablet(this, displayMetrics))
                {
                    // Post defers the sizing until the title has been laid out. On phones, titles
                    // of at most 25 characters get a fixed 33 dip size (28 dip at density 2 or
                    // lower) and extra icon padding. Titles of 6 to 15 words get uniform
                    // autosizing plus padding. Everything else gets autosizing alone. For example,
                    // "Which session did you like?" has 27 characters and 5 words, so it takes the
                    // last branch.
                    txtDialogTitle.Post(() =>
                    {
                        string textv = txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
                        int charCount = textv.Length;
                        string[] count = textv.Split(' ');
                        float fontDensity = Resources.DisplayMetrics.Density;
                        float fontScale = Resources.Configuration.FontScale;
                        int lineCount = txtDialogTitle.LineCount;

                        // charCount is measured after trimming and removing newlines, so a line
                        // break does not count toward the 25-character limit.
                        if (charCount <= 25)
                        {
                            txtDialogTitle.SetTextSize(ComplexUnitType.Dip, 33); //33
                            txtDialogIcon.SetPadding(0, 25, 0, 0);
                            // Density 2 or lower means an xhdpi-or-smaller screen, which gets a
                            // smaller title and less padding.
                            if (fontDensity <= 2)
                            {
                                txtDialogTitle.SetTextSize(ComplexUnitType.Dip, 28);
                                txtDialogIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (count.Length <= 15 && count.Length > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            txtDialogIcon.SetPadding(0, 17, 0, 0);
                            if (fontDensity <= 2)
                            {
                                txtDialogIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);
                        }
                    });
                }

                //Set Tablet Title size
                if (Util.IsTablet(this, displayMetrics))
                {
                    // On tablets the title autosizes uniformly between 20 and 35 dip, in 3 dip
                    // steps.
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, (int)ComplexUnitType.Dip);
                }

                mTxtAnonymous.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                // Both CRLF and LF become a <br> pair, and then four <br> in a row collapse to
                // two. For example, "a\n\nb" first becomes "a" plus four <br> plus "b", and then
                // "a<br><br>b", so a blank line between paragraphs does not double the gap. A null
                // description becomes an empty string.
                description = (DialoguelistItems.Description ?? string.Empty).Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                description = description.Replace("<br><br><br><br>", "<br><br>");

                // Visibility is decided from the raw Description, not from the converted HTML
                // string.
                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    txtDescription.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtDescription.Visibility = ViewStates.Gone;
                }

                if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    imgThumbUrl.Visibility = ViewStates.Gone;
                    txtThumbIcon.Visibility = ViewStates.Gone;
                }
                else if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {

                    // The thumbnail is loaded through the app's cached Picasso instance, which
                    // shows the placeholder drawable until the image arrives.
                    MyApp.picassoWithCache
                       .Load(DialoguelistItems.ThumbnailUrl)
                       .Placeholder(Resource.Drawable.image_placeholder)
                       .Into(imgThumbUrl);

                }
                else
                {
                    imgThumbUrl.SetImageResource(Resource.Drawable.image_placeholder);
                }

                //set fonts
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Bold);
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                // Magnifier-style glyph from the FontAwesome typeface, overlaid on the thumbnail;
                // tapping it opens the thumbnail URL.
                txtThumbIcon.Text = "\uF002";
                txtBackIcon.Text = "\uF104";
                txtThumbIcon.SetTextColor(Color.Black);
                // The anonymous label appears only when the dialogue accepts anonymous responses.
                mTxtAnonymous.Visibility = DialoguelistItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;


                //top action
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                //set image if url available

                    if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                    {
                        imgThumbUrl.SetImageResource(Resource.Drawable.image_placeholder);
                    }
                    else
                    {
                        MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl).Placeholder(Resource.Drawable.image_placeholder).Into(imgThumbUrl);
                    }

    

                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(
                        ViewGroup.LayoutParams.MatchParent,
                        ViewGroup.LayoutParams.MatchParent, 1.0f);
                // Whether the previous/view-results area shows depends on EnableClientShowResults.
                // The survey block further down sets it again.
                if (EnableClientShowResults)
                {
                    mRelPrev.Visibility = ViewStates.Visible;
                }
                else
                {
                    mRelPrev.Visibility = ViewStates.Gone;
                }

                // With no options, the adapter stays null, the list stays empty, and only a toast
                // is shown.
                if (listItems.Count > 0)
                {
                    foreach (var item in listItems)
                    {
                        string selected = string.Empty;
                        // The store keeps the flag as an int. Any nonzero value counts as
                        // selected.
                        selected = item.IsSelected == 0 ? "false" : "true";
                        if (selected.Equals("true"))
                        {
                            isAnswered = true;
                            // IndexOf returns the first equal item. When several options are
                            // flagged, the last one flagged decides selectedPositon.
                            selectedPositon = listItems.IndexOf(item);
                            selectedRows.Add(item.NotificationItemId.ToString());
                        }
                        // Every option is tagged "Single", matching the single-choice behaviour of
                        // the click handler.
                        tableItems.Add(new DialogOptionBaseClass() { Id = item.NotificationItemId, OptionTitle = item.Text, DialogueType = "Single", Selected = selected });
                    }

                    bool isRespondOnlyOnce;
                    // The flag handed to the adapters is false exactly when the dialogue allows
                    // one response and one is already stored; otherwise it is true.
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                        isRespondOnlyOnce = false;
                    else
                        isRespondOnlyOnce = true;


                    // A survey question whose survey has not yet been answered stays at true even
                    // after a stored answer, so the user can change it before the survey is
                    // submitted.
                    if (DialoguelistItems.ParentQuestionnaireId > 0 && !EventApp.Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
                    {
                        isRespondOnlyOnce = true;
                    }


                    adapter = new DialogOptionListAdapter(this, tableItems, isRespondOnlyOnce);


                    // Locked state. The "my response" label shows and the send area is hidden. If
                    // the previous area is also hidden, the whole bottom bar goes, and the middle
                    // area gets a 7.1 weight so it fills the freed space.
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                    {
                        mTxtMyResponse.Visibility = ViewStates.Visible;
                        mRelNext.Visibility = ViewStates.Gone;
                        if (mRelPrev.Visibility == ViewStates.Gone)
                        {
                            mLinBottom.Visibility = ViewStates.Gone;
                            LinearLayout.LayoutParams parm = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 7.1f);
                            mLinMid.LayoutParameters = parm;
                        }
                        else
                        {
                            mLinBottom.Visibility = ViewStates.Visible;
                        }
                        adapter = null;
                        // A locked standalone dialogue shows DialogsUnSelectedAdapter. An
                        // unsubmitted survey question falls back to the selectable adapter and
                        // hides the "my response" label.
                        adapter = new DialogsUnSelectedAdapter(this, tableItems, isRespondOnlyOnce);
                        if (DialoguelistItems.ParentQuestionnaireId > 0 && !EventApp.Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
                        {
                            mTxtMyResponse.Visibility = ViewStates.Gone;
                            adapter = null;
                            adapter = new DialogOptionListAdapter(this, tableItems, isRespondOnlyOnce);
                        }

                    }
                    ListDialogItem.Adapter = adapter;
                }
                else
                {
                    // Reached only when the store returned no options for this notification and
                    // event.
                    Toast.MakeText(this, Resources.GetString(Resource.String.noItemFound), ToastLength.Short).Show();
                }

                // A tap replaces the selection with the tapped option and updates the adapter.
                // Exceptions are reported as a toast.
                ListDialogItem.ItemClick += (sender, e) =>
                {
                    try
                    {
                        string stioreClick = Resources.GetString(Resource.String.storibookForAccessibilityClick);
                        // An expanded description is collapsed first by clicking the
                        // ExpandableTextView's second child, its expand/collapse toggle.
                        if (isTextExpanded)
                        {
                            txtDescription.GetChildAt(1).PerformClick();
                        }

                        // Taps on a locked dialogue are ignored, unless it is a survey question
                        // and the survey is still unanswered.
                        if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                        {
                            if (DialoguelistItems.ParentQuestionnaireId <= 0 || EventApp.Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
                                return;
                        }

                        DialogOptionBaseClass item = tableItems[e.Position];
                        // The loop is bounded by listItems.Count, which equals tableItems.Count
                        // because both lists are filled in the same loop.
                        for (int i = 0; i < listItems.Count; i++)
                        {
                            tableItems[i].Selected = "false";
                        }

                        adapter.NotifyDataSetChanged();
                        item.Selected = "true";
                        adapter.NotifyDataSetChanged();

                        // Single choice: selectedRows holds only the tapped option's id
                        // afterwards.
                        selectedRows.Clear();
                        selectedRows.Add(item.Id.ToString());

                        // Announces the chosen option for accessibility services, prefixed with
                        // the localized click phrase.
                        Util.AnnounceTheEvent(this, stioreClick + " " + item.OptionTitle);
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }

                };



                // After layout, a description longer than 6 lines is cut to 6 with a trailing
                // ellipsis. This matches the collapsed state set in OnExpandStateChanged.
                txtDescription.Post(() =>
                {
                    if (((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount > 6)
                    {
                        EllipsizeTextView ss = (EllipsizeTextView)txtDescription.GetChildAt(0);
                        ss.SetMaxLines(6);
                        ss.Ellipsize = TextUtils.TruncateAt.End;
                    }
                });


                // Outside survey mode, this opens the responses screen, but only when there is a
                // connected network. In survey mode, SetOnClickListener below replaces this
                // handler.
                ViewResponce.Click += (sender, e) =>
                {
                    //get
                    ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                    // ActiveNetworkInfo is null when no network is active, so both null and
                    // disconnected lead to the no-network toast.
                    NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                    if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                    {
                        ViewChoiceDailogResponce();
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.noNetworkMessage), ToastLength.Short).Show();
                    }
                };
                // Posting requires at least one selected option, and then a connected network.
                SendResponce.Click += (sender, e) =>
                {
                    if (selectedRows.Count > 0)
                    {
                        ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                        NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                        if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                        {
                            SendChoiceDailogResponce();
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.noNetworkMessage), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.nochoiceselected), ToastLength.Short).Show();
                    }

                };
                txtThumbIcon.Click += (sender, e) =>
                {
                    Intent intent = new Intent(Intent.ActionView);
                    var uri = Android.Net.Uri.Parse(DialoguelistItems.ThumbnailUrl);
                    intent.SetDataAndType(uri, "image/*");
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                };

                imgThumbUrl.Click += (sender, e) =>
                {
                    Intent intent = new Intent(Intent.ActionView);
                    var uri = Android.Net.Uri.Parse(DialoguelistItems.ImageUrl);
                    intent.SetDataAndType(uri, "image/*");
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                };

                // The back icon shares OnBackPressed's finish and reverse slide.
                txtBackIcon.Click += (sender, e) => this.OnBackPressed();

                //survey

                if (DialoguelistItems.ParentQuestionnaireId > 0)
                {

                    // Survey mode shows "n / total". n is IndentityId + 1, so the question with
                    // identity 0 reads "1 / total".
                    mTxtSurveyOrderId.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Visibility = ViewStates.Visible;

                    mTxtSurveyCounter.Text = " / " + EventApp.Core.HelperClasses.SurveyUtility.surveyList.Count;
                    mTxtSurveyOrderId.Text = (DialoguelistItems.IndentityId + 1) + "" ?? "";

                    mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

                    mTxtSurveyCounter.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    mTxtSurveyOrderId.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                    // A single params object with weight 0.5 is shared by the next and previous
                    // areas, so they split the bar in equal halves.
                    LinearLayout.LayoutParams mLayParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    mLayParams.Weight = 0.5f;

                    mLinBottom.Visibility = ViewStates.Visible;
                    mRelNext.Visibility = ViewStates.Visible;
                    mBtnNextArrow.Visibility = ViewStates.Visible;
                    mBtnBackArrow.Visibility = ViewStates.Visible;
                    mRelPrev.Visibility = ViewStates.Visible;
                    mRelNext.LayoutParameters = mLayParams;
                    mRelPrev.LayoutParameters = mLayParams;


                    // In survey mode, the send and view buttons are relabelled as next and
                    // previous.
                    SendResponce.Text = Resources.GetString(Resource.String.next_all);
                    ViewResponce.Text = Resources.GetString(Resource.String.prev_all);

                    // A view has only one click listener, so these calls replace the Click
                    // handlers attached earlier. From here on, all four views route to OnClick.
                    SendResponce.SetOnClickListener(this);
                    ViewResponce.SetOnClickListener(this);

                    mBtnNextArrow.SetOnClickListener(this);
                    mBtnBackArrow.SetOnClickListener(this);


                    // The first question has no previous step.
                    if (DialoguelistItems.IndentityId == 0)
                    {
                        mRelPrev.Visibility = ViewStates.Gone;
                        mBtnBackArrow.Visibility = ViewStates.Gone;

                    }

                    // For example, with 5 questions, IndentityId 4 satisfies 4 >= 4 and is the
                    // last one. Its next button reads "submit", the forward arrow is hidden, and a
                    // respond-once survey that is already answered hides the whole next area.
                    if (DialoguelistItems.IndentityId >= EventApp.Core.HelperClasses.SurveyUtility.surveyList.Count - 1)
                    {
                        isLastItem = true;
                        SendResponce.Text = Resources.GetString(Resource.String.submit_all);
                        mBtnNextArrow.Visibility = ViewStates.Gone;
                        if (DialoguelistItems.IsRespondOnlyOnce && EventApp.Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
                            mRelNext.Visibility = ViewStates.Gone;
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure during setup ends up here as a toast with the raw exception message.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }


            // Runs even when setup failed; ApplyDescriptionFlow catches its own errors.
            ApplyDescriptionFlow();

            // so that we know in the parent activity that we can display the fragment
            DialogActivity.isBackFromDialogue = true;

            // Registered last, so OnExpandStateChanged only fires once the description has been
            // laid out by ApplyDescriptionFlow.
            this.txtDescription.SetOnExpandStateChangeListener(this);
        }

        /// <summary>
        /// Applies only on API levels below 24, on tablets whose system font scale exceeds 1.5. It
        /// caps the scale at 1.5 and recomputes ScaledDensity. For example, at density 2 and scale
        /// 1.75, ScaledDensity becomes 1.5 * 2 = 3.0.
        /// </summary>
        void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = Resources.Configuration;
            float systemFontScale = Resources.Configuration.FontScale;
            if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && systemFontScale > 1.5)
            {
                configuration.FontScale = 1.5f;
                DisplayMetrics metrics = Resources.DisplayMetrics;
                IWindowManager wm = GetSystemService(WindowService).JavaCast<IWindowManager>();
                wm.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);

            }
        }

        /// <summary>
        /// Reapplies the description layout each time the activity becomes visible again. The null
        /// checks skip it when OnStart runs while OnCreate is still awaiting storage; OnCreate
        /// applies the layout itself at its end.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (DialoguelistItems != null && description != null)
                ApplyDescriptionFlow();
        }

        /// <summary>
        /// When there is both a thumbnail and a description, the description is anchored right of
        /// the image and flowed around it with FlowTextHelper, using 12. Otherwise it is flowed
        /// without an image, using 20. Links are then auto-detected, and the raw Description is set
        /// as HTML. Any exception is swallowed silently.
        /// </summary>
        private void ApplyDescriptionFlow()
        {
            try
            {
                if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl) && !string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    Display display = WindowManager.DefaultDisplay;
                    txtDescription.Text = "";
                    (txtDescription.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.RightOf, Resource.Id.imgThumbUrl);

                    new FlowTextHelper(this).tryFlowText(this.description, imgThumbUrl, txtDescription, display, 12);
                    // Brings the thumbnail and its icon above the description, so the flowed text
                    // does not cover them.
                    imgThumbUrl.BringToFront();
                    txtThumbIcon.BringToFront();
                }
                else
                {
                    Display display = WindowManager.DefaultDisplay;
                    new FlowTextHelper(this).tryFlowTextWithoutImage(this.description, imgThumbUrl, txtDescription, display, 20);
                }
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = Android.Text.Util.MatchOptions.All;
                this.txtThumbIcon.BringToFront();
                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    // Uses the raw Description, not the <br> form built in OnCreate.
                    Util.SetTextViewHTML(((EllipsizeTextView)txtDescription.GetChildAt(0)), this, DialoguelistItems.Description);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows a blocking HUD and calls ViewResponses on a pool thread, then moves back to the UI
        /// thread. A non-empty result is passed as the "textUrl" extra to
        /// DialogViewResponceActivity, together with the title, the icon and the anonymity flag. An
        /// empty result shows an error toast. The catch only sees exceptions thrown while starting
        /// the task; errors from the call surface when t1.Result is read inside the continuation.
        /// </summary>
        public void ViewChoiceDailogResponce()
        {
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loadingMsg), -1, CustomAndHudDialog.MaskType.Black, null, null, true);
            try
            {
                Task.Run(async () =>
                {
                    
                    await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, "").ContinueWith(t1 =>
                     {
                         RunOnUiThread(() =>
                         {
                             if (!string.IsNullOrEmpty(t1.Result))
                             {
                                 CustomAndHudDialog.Shared.Dismiss();
                                 Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                                 intent.PutExtra("textUrl", t1.Result);
                                 intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                 intent.PutExtra("title", DialoguelistItems.Title);
                                 intent.PutExtra("isAnonymous", DialoguelistItems.EnableResponseAnonymously);
                                 StartActivity(intent);
                                 OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                             }
                             else
                             {
                                 CustomAndHudDialog.Shared.Dismiss();
                                 Toast.MakeText(this, Resources.GetString(Resource.String.somethingwentwrong), ToastLength.Short).Show();
                             }
                         });
                     });
                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Posts selectedRows for this notification. The result string "success" stores the choice
        /// locally, marks the notification answered and shows a confirmation. "failed", "retry" and
        /// any other result show a generic error dialog instead. The HUD is dismissed in every
        /// branch. UI updates run through RunOnUiThread because the continuation runs off the UI
        /// thread.
        /// </summary>
        public void SendChoiceDailogResponce()
        {
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loadingMsg), -1, CustomAndHudDialog.MaskType.Black, null, null, true);
            try
            {
                Task.Run(async () =>
                {
                    await APIClient.getInstance().PostOptionFeedback(AuthToken, NotificationId, selectedRows)
                   .ContinueWith(t1 =>
                   {
                       RunOnUiThread(() =>
                       {
                           if (t1.Result == "success")
                           {

                               CustomAndHudDialog.Shared.Dismiss();
                               // Only the first selected id is persisted, consistent with single
                               // choice.
                               SQLClient.getInstance().IsSelectedSingleNotificationOption(NotificationId, int.Parse(selectedRows[0]));
                               isAnswered = true;
                               SQLClient.getInstance().IsTextAnswerNotification(NotificationId, "Answered");

                               // isAnswered was just set, so only IsRespondOnlyOnce decides
                               // whether the list locks here.
                               if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                               {

                                   mRelNext.Visibility = ViewStates.Gone;
                                   if (mRelPrev.Visibility == ViewStates.Gone)
                                   {
                                       mLinBottom.Visibility = ViewStates.Gone;
                                       LinearLayout.LayoutParams parm = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 7.1f);
                                       mLinMid.LayoutParameters = parm;
                                   }
                                   else
                                   {
                                       mLinBottom.Visibility = ViewStates.Visible;
                                   }
                                   adapter = null;
                                   // Locked adapter with the flag false, mirroring the load-time
                                   // state of an answered respond-once dialogue.
                                   adapter = new DialogsUnSelectedAdapter(this, tableItems, false);
                                   ListDialogItem.Adapter = adapter;

                                   mTxtMyResponse.Visibility = ViewStates.Visible;
                               }
                               else
                               {
                                   // A dialogue that accepts repeated responses keeps its send
                                   // area visible after posting.
                                   mRelNext.Visibility = ViewStates.Visible;
                               }
                               DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.responceTitle), Resources.GetString(Resource.String.feedbackSuccessMsg), new Action<bool>(HandleClicked), false);

                           }
                           else if (t1.Result == "failed" || t1.Result == "retry")
                           {
                               CustomAndHudDialog.Shared.Dismiss();
                               DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.responceTitle), Resources.GetString(Resource.String.somethingwentwrong), new Action<bool>(HandleClicked), false);
                           }
                           else
                           {
                               CustomAndHudDialog.Shared.Dismiss();
                               DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.responceTitle), Resources.GetString(Resource.String.somethingwentwrong), new Action<bool>(HandleClicked), false);
                           }
                       });
                   });
                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// No-op callback for the result dialogs; closing them leaves this screen open.
        /// </summary>
        public void HandleClicked(bool isClick)
        {

        }

        /// <summary>
        /// Does not call the base method. It finishes directly and plays the reverse slide used
        /// elsewhere for going back.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
            this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }

        /// <summary>
        /// Collapsed means 6 lines with an end ellipsis and the "expand" accessibility label.
        /// Expanded means no line limit, no ellipsis and the "collapse" label.
        /// </summary>
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            isTextExpanded = isExpanded;
            if (!isExpanded)
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.expand_text);
                mTxtDec.SetMaxLines(6);
                mTxtDec.Ellipsize = TextUtils.TruncateAt.End;
            }
            else
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.collapse_text);
                mTxtDec.SetMaxLines(int.MaxValue);
                mTxtDec.Ellipsize = null;
            }
            // When expanded, the container height is set to the sum of the text child's and the
            // toggle's layout-param heights, not their measured sizes.
            if (isExpanded)
            {
                (this.txtDescription.LayoutParameters as RelativeLayout.LayoutParams).Height = mTxtDec.LayoutParameters.Height + this.txtDescription.GetChildAt(1).LayoutParameters.Height;
            }
        }





        /// <summary>
        /// Callback for the final survey confirmation. It closes the activity only when the dialog
        /// reports true.
        /// </summary>
        public void HandleSurveyClicked(bool isClick)
        {
            if (isClick)
            {
                this.Finish();
                this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
            }
        }

        /// <summary>
        /// Saves the current answer locally and into the shared DialogActivity.surveyResponseList.
        /// Without a selection, it stops with a toast unless AllowNextWithoutResponse is set. On
        /// the last question it either just closes (respond-once and already answered) or posts the
        /// whole survey. Otherwise it opens the next question and finishes this one, so only one
        /// question activity stays in the stack. All exceptions are swallowed.
        /// </summary>
        private void Next()
        {
            try
            {
                //save answer
                if (selectedRows.Count > 0)
                {
                    SQLClient.getInstance().IsSelectedSingleNotificationOption(NotificationId, int.Parse(selectedRows[0]));
                    SQLClient.getInstance().IsTextAnswerNotification(NotificationId, "Answered");
                    List<int> selectedNotificationOptions = new List<int>();
                    foreach (var selRow in selectedRows)
                    {
                        selectedNotificationOptions.Add(Convert.ToInt32(selRow));
                    }
                    // Any earlier entry for this notification is removed before adding, so
                    // revisiting a question replaces its answer instead of duplicating it.
                    DialogActivity.surveyResponseList.questionnaireResponse.RemoveAll(x => x.NotificationId == NotificationId);
                    DialogActivity.surveyResponseList.questionnaireResponse.Add(new SurveyDialogueModel(NotificationId, selectedNotificationOptions, string.Empty));
                }
                else if (!EventApp.Core.HelperClasses.SurveyUtility.AllowNextWithoutResponse)
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.nochoiceselected), ToastLength.Short).Show(); return;
                }

                //check if last then call api or next call intent in new activity
                if (isLastItem)
                {
                    if (DialoguelistItems.IsRespondOnlyOnce && EventApp.Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
                    {
                        this.Finish();
                        this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                    }
                    else
                    {
                        ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                        NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                        if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                        {
                            // The questionnaire id is attached just before posting, taken from
                            // this question's parent.
                            DialogActivity.surveyResponseList.questionnaireId = DialoguelistItems.ParentQuestionnaireId;

                            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loadingMsg), -1, CustomAndHudDialog.MaskType.Black, null, null, true);
                            
                            Task.Run(async () =>
                            {
                                //here post survey
                                var resp = await APIClient.getInstance().PostSurveyResponse(AuthToken, DialogActivity.surveyResponseList);
                                RunOnUiThread(() =>
                                {
                                    // On success, the survey's parent notification is marked
                                    // answered. With gamification on, 1 AnswerSurvey point and
                                    // resp.CorrectQuestionCount QuizCompetition points are saved,
                                    // and a rewards toast shows when a threshold is reached.
                                    // Finally the local user state is pushed to the server.
                                    if (resp != null && resp.ErrorOccured == false)
                                    {
                                             DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.responceTitle), Resources.GetString(Resource.String.feedbackSuccessMsg), new Action<bool>(HandleSurveyClicked), true);
                                        //Display completed survey into db
                                        SQLClient.getInstance().IsTextAnswerNotification(DialoguelistItems.ParentQuestionnaireId, "Answered");
                                        if (GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
                                        {
                                            // Both point entries are keyed by the questionnaire id
                                            // as a string, so they belong to the survey rather
                                            // than to a single question.
                                            GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerSurvey, GlobleEventId, Convert.ToString(DialoguelistItems.ParentQuestionnaireId), true, 1);
                                            GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.QuizCompetition, GlobleEventId, Convert.ToString(DialoguelistItems.ParentQuestionnaireId), true, resp.CorrectQuestionCount);
                                            if (GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
                                            {
                                                CustomToastMessageRewards.DisplayRewardsToast(this);
                                            }
                                        }
                                        // Builds a state manager over the local user-state store
                                        // and the user-state base URL, then uploads this event's
                                        // state with the auth token.
                                        IUserStateManagement userStateManagement = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_SUBSCRIPTION_KEY"));
                                        userStateManagement.PostStateEntityToServer(AuthToken, GlobleEventId);
                                    }
                                    else if (resp == null || resp.ErrorOccured == true)
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.responceTitle), Resources.GetString(Resource.String.somethingwentwrong), new Action<bool>(HandleClicked), false);
                                    }
                                    else
                                    {
                                        CustomAndHudDialog.Shared.Dismiss();
                                        DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.responceTitle), Resources.GetString(Resource.String.somethingwentwrong), new Action<bool>(HandleClicked), false);
                                    }

                                    // Dismisses the HUD in every branch; on the success path this
                                    // is the only dismissal.
                                    CustomAndHudDialog.Shared.Dismiss();
                                });
                            });
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.noNetworkMessage), ToastLength.Short).Show();
                        }
                    }
                    return;
                }



                //show next dialogue
                var nextDialogueItem = EventApp.Core.HelperClasses.SurveyUtility.GetNextIdentityDialog(DialoguelistItems.IndentityId);
                // The next question's activity is chosen from its NotificationType, so one survey
                // can mix dialogue kinds.
                var intent = new EventApp.HelperClasses.DialogueFactory(this).GetDialogActivityIntent(nextDialogueItem.NotificationType, nextDialogueItem.NotificationId.ToString());
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                this.Finish();


            }
            catch (Exception) { }
        }
        /// <summary>
        /// Opens the previous question with a reverse slide and finishes this one. The current
        /// selection is not saved, since answers are only recorded when moving forward. Exceptions
        /// are swallowed.
        /// </summary>
        private void Previous()
        {
            try
            {
                var prevDialogueItem = EventApp.Core.HelperClasses.SurveyUtility.GetPreviousIdentityDIalog(DialoguelistItems.IndentityId);
                var intent = new EventApp.HelperClasses.DialogueFactory(this).GetDialogActivityIntent(prevDialogueItem.NotificationType, prevDialogueItem.NotificationId.ToString());
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                this.Finish();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Registered only in survey mode. The send button and the next arrow advance; the view
        /// button and the back arrow step back.
        /// </summary>
        public async void OnClick(Android.Views.View v)
        {
            switch (v.Id)
                {
                    case Resource.Id.SendResponce: Next(); break;

                    case Resource.Id.ViewResponce: Previous(); break;

                    case Resource.Id.btn_next: Next(); break;

                    case Resource.Id.btn_back: Previous(); break;

                }
        }

        /// <summary>
        /// Runs before OnCreate, so every resource lookup in this activity sees the capped font
        /// scale.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }


        /// <summary>
        /// Caps the font scale at Util.TabFontScaleFactor on tablets and at
        /// Util.MobileThresholdScaleFactor on phones. The override Configuration sets only
        /// FontScale, and the platform layers it over the base configuration. For example, were the
        /// phone threshold 1.2, a user scale of 1.5 would become 1.2, while 1.1 would pass through
        /// unchanged.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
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
            // Below the cap, the context is rebuilt from its own configuration, so nothing
            // changes.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }


}
