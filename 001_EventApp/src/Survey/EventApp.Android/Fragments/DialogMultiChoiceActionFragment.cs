/*
 * Shows one multiple-choice dialogue, found in the local SQL store by notification id, and sends
 * the user's chosen options to the server. OnCreateView reads the app id, auth token and event id
 * from secure storage and turns the stored options into list rows. It also wires item taps that
 * move option ids between selectedRows and deletedRows. After a successful post, both lists are
 * written back to the local store, points are awarded and user state is pushed. For survey items
 * (ParentQuestionnaireId > 0), OnClick turns the bottom buttons into previous and next steps by
 * IndentityId. DisplayAccesCodeScreen and Code_SendBtn_Click show and clear an access-code overlay
 * tracked in DialoguesDetailActivity.codeStatusDict.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Com.MS.Square.Android.Expandabletextview;
using Android.Text;
using Android.Content;
using Android.Net;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.Core.Gamification;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;
using EventApp.Core.HelperClasses;
using EventApp.Models;
using EventApp.HelperClasses;

namespace EventApp
{

    /// <summary>
    /// The fragment is its own listener in three roles: expand and collapse events of the
    /// description, clicks on the survey navigation buttons, and the IDisplayCodeView access-code
    /// screen.
    /// </summary>
    internal class DialogMultiChoiceActionFragment : Fragment, ExpandableTextView.IOnExpandStateChangeListener, View.IOnClickListener, IDisplayCodeView
    {
        /// <summary>
        /// Host activity cached in OnAttach; every handler below uses it for toasts, fonts, system
        /// services and navigation.
        /// </summary>
        AppCompatActivity ctx;
        TextView txtThumbIcon;
        TextView txtBackIcon;
        TextView txtHeading;
        TextView ViewResponce;
        TextView SendResponce;
        TextView txtDialogTitle;
        TextView txtDialogIcon;
        ImageView imgThumbUrl;
        ExpandableTextView txtDescription;
        NestedListView ListDialogItem;
        LinearLayout LytDescription;
        LinearLayout LytThumbImage;
        LinearLayout RelativeTopNav;
        /// <summary>
        /// Raw option rows read from the local store for this notification and event; they are
        /// rebuilt into tableItems in the same order.
        /// </summary>
        List<NotificationOptions> listItems = new List<NotificationOptions>();
        /// <summary>
        /// Rows bound to the list adapter; the index of each row equals the ListView position
        /// passed to ItemClick, so both lists must keep the same order.
        /// </summary>
        List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
        /// <summary>
        /// Ids, as strings, of the options currently ticked. It is seeded from stored selections,
        /// posted to the server on send, and written as selected locally after success.
        /// </summary>
        List<string> selectedRows = new List<string>();
        /// <summary>
        /// Ids unticked during this session; after a successful send each one is written back to
        /// the local store as not selected.
        /// </summary>
        List<string> deletedRows = new List<string>();
        /// <summary>
        /// The single dialogue record loaded for NotificationId. It supplies the title,
        /// description, images, access code, survey position and the respond-once flag.
        /// </summary>
        Dialogue DialoguelistItems;
        Android.Widget.BaseAdapter<DialogOptionBaseClass> adapter;
        string DialogTextIcon;
        string ResponseCode;
        string AuthToken;
        bool EnableClientShowResults;
        /// <summary>
        /// Event id parsed from secure storage; it filters the option query and keys gamification
        /// and user-state calls.
        /// </summary>
        int GlobleEventId;
        int NotificationId;
        /// <summary>
        /// True once any stored option is selected or a send succeeds. Together with
        /// IsRespondOnlyOnce it locks the list.
        /// </summary>
        bool isAnswered;
        TextView mTxtAnonymous;
        TextView mTxtMyResponse;
        LinearLayout mLinBottom;
        LinearLayout mLinMid;
        LinearLayout mLinList;
        /// <summary>
        /// Mirrors the description's expand state so a list tap can collapse it first.
        /// </summary>
        bool isTextExpanded;
        /// <summary>
        /// Description converted to HTML line breaks in OnCreateView, then handed to FlowTextHelper
        /// in OnStart.
        /// </summary>
        string description;
        /// <summary>
        /// Set when this survey item is the last one, so next and submit close the activity instead
        /// of navigating.
        /// </summary>
        bool isLastItem;
        TextView mTxtSurveyCounter;
        TextView mTxtSurveyOrderId;
        Button mBtnNextArrow;
        Button mBtnBackArrow;
        RelativeLayout mRelNext, mRelPrev;
        LinearLayout mLinHead;
        /// <summary>
        /// Access-code overlay view; it is kept so Code_SendBtn_Click can remove it from
        /// MainLayout.
        /// </summary>
        View codeView;
        EditText mEdtCode;
        LinearLayout MainLayout;
        ImageButton mImgExpColp;
        int AppId;

        /// <summary>
        /// NotificationId selects the dialogue and its options. DialogTextIcon is shown as the
        /// question icon and passed on to the responses screen.
        /// </summary>
        public DialogMultiChoiceActionFragment(int NotificationId, string DialogTextIcon)
        {
            this.NotificationId = NotificationId;
            this.DialogTextIcon = DialogTextIcon;
        }

        /// <summary>
        /// With this constructor NotificationId stays 0 and DialogTextIcon stays null, so the
        /// lookups in OnCreateView run against id 0.
        /// </summary>
        public DialogMultiChoiceActionFragment()
        {

        }

        /// <summary>
        /// The cast throws if the host is not an AppCompatActivity; ctx must be set before
        /// OnCreateView, which runs after attach.
        /// </summary>
        public override void OnAttach(Context context)
        {
            ctx = (AndroidX.AppCompat.App.AppCompatActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }




        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                Bundle savedInstanceState)
        {
            // Retaining the instance keeps fields such as selectedRows and deletedRows across
            // configuration changes, while the view is rebuilt.
            RetainInstance = true;
            View v = inflater.Inflate(Resource.Layout.DialogMultiChoiceLayout, container, false);
            try
            {
                // Find UI view
                AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;
                string globalEventID = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                GlobleEventId = Convert.ToInt32(globalEventID);

                DialoguelistItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);

                if (DialoguelistItems != null)
                {
                    // Views are tracked for standalone dialogues only; dialogues inside a survey
                    // are not reported one by one.
                    if (!DialoguelistItems.IsPartOfSurvey)
                    {
                        AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Dialog Multiple Choice");
                    }
                    ResponseCode = DialoguelistItems.Code;
                    EnableClientShowResults = DialoguelistItems.EnableClientShowResults;
                }

                txtBackIcon = v.FindViewById<TextView>(Resource.Id.txtbackIcon);
                txtHeading = v.FindViewById<TextView>(Resource.Id.txtheaderTitle);
                ViewResponce = v.FindViewById<TextView>(Resource.Id.viewResBtn);
                SendResponce = v.FindViewById<TextView>(Resource.Id.sendResBtn);
                ListDialogItem = v.FindViewById<NestedListView>(Resource.Id.listViewM);
                txtDialogTitle = v.FindViewById<TextView>(Resource.Id.DialogTitle);
                txtDialogIcon = v.FindViewById<TextView>(Resource.Id.QusIcon);
                txtThumbIcon = v.FindViewById<TextView>(Resource.Id.txtThumbIcon);
                mTxtAnonymous = v.FindViewById<TextView>(Resource.Id.mTxtAnonymous);
                mTxtMyResponse = v.FindViewById<TextView>(Resource.Id.mTxtMyResponse);
                mLinBottom = v.FindViewById<LinearLayout>(Resource.Id.mLinBottom);
                mLinMid = v.FindViewById<LinearLayout>(Resource.Id.mLinMid);
                mLinList = v.FindViewById<LinearLayout>(Resource.Id.mLinList);

                mTxtSurveyCounter = v.FindViewById<TextView>(Resource.Id.mTxtSurveyCounter);
                mTxtSurveyOrderId = v.FindViewById<TextView>(Resource.Id.mTxtSurveyOrderId);
                txtDescription = v.FindViewById<ExpandableTextView>(Resource.Id.QusDescriptionTextView);
                imgThumbUrl = v.FindViewById<ImageView>(Resource.Id.dialogThumbImage);
                LytThumbImage = v.FindViewById<LinearLayout>(Resource.Id.LytThumbImage);
                RelativeTopNav = v.FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);

                mBtnNextArrow = v.FindViewById<Button>(Resource.Id.mBtnNextArrow);
                mBtnBackArrow = v.FindViewById<Button>(Resource.Id.mBtnBackArrow);
                mRelNext = v.FindViewById<RelativeLayout>(Resource.Id.mRelNext);

                mRelPrev = v.FindViewById<RelativeLayout>(Resource.Id.mRelPrev);
                mLinHead = v.FindViewById<LinearLayout>(Resource.Id.mLinHead);
                MainLayout = v.FindViewById<LinearLayout>(Resource.Id.LinearMain);
                mImgExpColp = v.FindViewById<ImageButton>(Resource.Id.mImgExpColp);

                mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);

                mBtnNextArrow.Text = "\uf105";
                mBtnBackArrow.Text = "\uf104";

                txtDialogIcon.Text = DialogTextIcon;
                txtDialogTitle.Text = DialoguelistItems.Title;

                txtDialogIcon.ContentDescription = DialoguelistItems.Title;
                txtDialogIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                DisplayMetrics Metrics = Context.Resources.DisplayMetrics;
                // On phones the title is sized inside Post, after the view has its text and
                // layout. Up to 25 characters gives a fixed 33dp, or 28dp when density is 2 or
                // less. For example, "Rate the keynote" has 16 characters and gets 33dp. A title
                // with 6 to 15 words autosizes with icon padding 17 (13 at low density). Any other
                // title, such as 30 characters in 4 words, only autosizes.
                if (!Util.IsTablet(ctx, Metrics))
                    txtDialogTitle.Post(() => {
                        // Newlines are removed before counting, so a title split over lines is
                        // measured as one string.
                        string trimmed = txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
                        int textValue = trimmed.Length;
                        string[] textToBeChecked;
                        textToBeChecked = trimmed.Split(' ');

                        float scaleValue = Resources.DisplayMetrics.Density;
                        float scaledDensityValue = Resources.Configuration.FontScale;
                        int value = txtDialogTitle.LineCount;
                        if (textValue <= 25)
                        {
                            txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 33); //gets set to 33dp for mobile
                            txtDialogIcon.SetPadding(0, 25, 0, 0);
                            if (scaleValue <= 2)
                            {
                                txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 28);
                                txtDialogIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (textToBeChecked.Length <= 15 && textToBeChecked.Length > 5)

                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            txtDialogIcon.SetPadding(0, 17, 0, 0);

                            if (scaleValue <= 2)
                            {
                                txtDialogIcon.SetPadding(0, 13, 0, 0);

                            }

                        }
                        else
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);

                        }
                    });
                // Tablets autosize the title between 20 and 35 dip in 3 dip steps instead of using
                // the phone rules.
                if (Util.IsTablet(ctx, Metrics))
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, (int)ComplexUnitType.Dip);


                // Each line break becomes a double break. Four in a row are then folded back to
                // two, so a blank line gives a single paragraph gap: "A\n\nB" becomes
                // "A<br><br><br><br>B" and then "A<br><br>B".
                description = (DialoguelistItems.Description ?? string.Empty).Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                description = description.Replace("<br><br><br><br>", "<br><br>");

                // Visibility depends on the raw Description, not on the converted string.
                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    txtDescription.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtDescription.Visibility = ViewStates.Gone;

                }

                // Without a thumbnail, both the image and its search icon are hidden. Otherwise
                // the cached Picasso instance loads it and shows the loading drawable until it
                // arrives.
                if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    txtThumbIcon.Visibility = ViewStates.Gone;
                    imgThumbUrl.Visibility = ViewStates.Gone;
                }
                else if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                    MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl).Placeholder(Resource.Drawable.img_loading).Into(imgThumbUrl);
                else
                    imgThumbUrl.SetImageResource(Resource.Drawable.img_loading);

                txtHeading.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);

                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);

                // Set text
                txtThumbIcon.Text = "\uf002";
                txtBackIcon.Text = "\uf104";
                txtThumbIcon.SetTextColor(Android.Graphics.Color.Black);
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtDialogTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                mTxtAnonymous.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                // The anonymous label is shown only for dialogues that accept anonymous answers.
                mTxtAnonymous.Visibility = DialoguelistItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;

                // Clearing before refilling stops a second OnCreateView on the retained instance
                // from adding duplicate rows.
                listItems.Clear();
                tableItems.Clear();
                listItems = SQLClient.getInstance().GetNotificationOptionsItem(NotificationId, GlobleEventId);

                LinearLayout.LayoutParams relParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                relParams.Weight = 1;

                // Without client results, the previous area is hidden and the next area takes the
                // full width with weight 1.
                if (EnableClientShowResults)
                    mRelPrev.Visibility = ViewStates.Visible;
                else
                {
                    mRelPrev.Visibility = ViewStates.Gone;
                    mRelNext.LayoutParameters = relParams;
                }


                if (listItems.Count > 0)
                {
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        string isSelect = string.Empty;
                        // A stored IsSelected of 0 means unticked and any other value means
                        // ticked. Ticked rows seed selectedRows and mark the dialogue answered.
                        // The adapter reads Selected as the strings "true" and "false".
                        if (listItems[i].IsSelected == 0)
                            isSelect = "false";
                        else
                        {
                            isSelect = "true";
                            selectedRows.Add(listItems[i].NotificationItemId.ToString());
                            isAnswered = true;
                        }

                        tableItems.Add(new DialogOptionBaseClass
                        {
                            Id = listItems[i].NotificationItemId,
                            OptionTitle = listItems[i].Text,
                            DialogueType = "Multi",
                            Selected = isSelect
                        });
                    }
                    // Answers are disabled only for respond-once dialogues that are already
                    // answered. A survey item whose survey is not yet answered stays editable
                    // either way.
                    bool enableAnswers;
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                        enableAnswers = false;
                    else
                        enableAnswers = true;

                    if (DialoguelistItems.ParentQuestionnaireId > 0)
                    {
                        if (!SurveyUtility.CheckIfSurveyAnswered())
                        {
                            enableAnswers = true;
                        }
                    }

                    adapter = new DialogOptionListAdapter(Activity, tableItems, enableAnswers);
                    // A locked dialogue shows the user's response and hides next. If previous is
                    // also hidden, the whole bottom bar goes and the middle section gets zero
                    // height with weight 7.1 to fill the space. The read-only
                    // DialogsUnSelectedAdapter replaces the editable one, except for survey items
                    // whose survey is still open.
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                    {
                        mTxtMyResponse.Visibility = ViewStates.Visible;
                        mRelNext.Visibility = ViewStates.Gone;
                        if (mRelPrev.Visibility == ViewStates.Gone)
                        {
                            mLinBottom.Visibility = ViewStates.Gone;
                            LinearLayout.LayoutParams linParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 7.1f);
                            mLinMid.LayoutParameters = linParam;
                        }
                        else
                            mLinBottom.Visibility = ViewStates.Visible;
                        adapter = null;
                        adapter = new DialogsUnSelectedAdapter(Activity, tableItems, enableAnswers);
                        if (DialoguelistItems.ParentQuestionnaireId > 0)
                        {
                            if (!SurveyUtility.CheckIfSurveyAnswered())
                            {
                                mTxtMyResponse.Visibility = ViewStates.Gone;
                                adapter = null;
                                adapter = new DialogOptionListAdapter(Activity, tableItems, enableAnswers);

                            }
                        }


                    }

                    // The adapter is bound only when options exist; with none, only the toast
                    // below is shown.
                    ListDialogItem.Adapter = adapter;
                }

                else
                    Toast.MakeText(ctx, Resources.GetString(Resource.String.toast_there_are_no_diaLogOptions), ToastLength.Short).Show();

                // A tap first collapses an expanded description through its toggle child. Locked
                // dialogues ignore taps unless they belong to an unanswered survey. Otherwise the
                // tap flips the row: a ticked id moves from selectedRows to deletedRows, and an
                // unticked one moves back. Example: stored id 7 tapped once gives selectedRows
                // without "7" and deletedRows with "7"; a second tap restores both.
                ListDialogItem.ItemClick += (sender, e) =>
                {
                    string msgSelected = string.Empty;
                    if (isTextExpanded)
                        txtDescription.GetChildAt(1).PerformClick();
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                    {
                        if (DialoguelistItems.ParentQuestionnaireId <= 0 || SurveyUtility.CheckIfSurveyAnswered())
                            return;
                    }

                    try
                    {
                        // e.Position indexes tableItems directly, which works because the adapter
                        // was built from this same list.
                        DialogOptionBaseClass tableItem = tableItems[e.Position];
                        if (selectedRows.Exists(x => x == tableItem.Id.ToString()))
                        {
                            deletedRows.Add(tableItem.Id.ToString());
                            selectedRows.Remove(tableItem.Id.ToString());
                            tableItem.Selected = "false";
                            msgSelected = Resources.GetString(Resource.String.lbl_deSelected);
                        }
                        else
                        {
                            selectedRows.Add(tableItem.Id.ToString());
                            deletedRows.Remove(tableItem.Id.ToString());
                            tableItem.Selected = "true";
                            msgSelected = Resources.GetString(Resource.String.lbl_Selected);
                        }
                        // The row object is shared with the adapter, so a redraw is enough to show
                        // the new Selected value.
                        adapter.NotifyDataSetChanged();

                        // The change is announced for accessibility services, with the option
                        // title after the selected or deselected label.
                        Util.AnnounceTheEvent(ctx, msgSelected + " " + tableItem.OptionTitle);

                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
                    }

                };

                // The search icon opens ThumbnailUrl in an external image viewer, while tapping
                // the image itself opens ImageUrl.
                txtThumbIcon.Click += delegate
                {
                    Intent intent = new Intent(Intent.ActionView);
                    Android.Net.Uri data = Android.Net.Uri.Parse(DialoguelistItems.ThumbnailUrl);
                    intent.SetDataAndType(data, "image/*");
                    StartActivity(intent);
                    ctx.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                };

                imgThumbUrl.Click += delegate
                {
                    Intent intent = new Intent(Intent.ActionView);
                    Android.Net.Uri data = Android.Net.Uri.Parse(DialoguelistItems.ImageUrl);
                    intent.SetDataAndType(data, "image/*");
                    StartActivity(intent);
                    ctx.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                };

                // Posted so that LineCount is measured after layout. Descriptions longer than 6
                // lines start clamped to 6 with an end ellipsis, which matches the collapsed state
                // set in OnExpandStateChanged.
                txtDescription.Post(() =>
                {
                    if (((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount > 6)
                    {
                        EllipsizeTextView mDescTextView = (EllipsizeTextView)txtDescription.GetChildAt(0);
                        mDescTextView.SetMaxLines(6);
                        mDescTextView.Ellipsize = TextUtils.TruncateAt.End;
                    }
                });

                // Responses are fetched only when ActiveNetworkInfo reports a connected network;
                // otherwise a no-internet toast is shown.
                ViewResponce.Click += delegate
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                    if ((activeConnection != null) && activeConnection.IsConnected)
                    {
                        ViewMultiDailogResponce();
                    }
                    else
                    {
                        Toast.MakeText(ctx, Resources.GetString(Resource.String.toast_no_internet), ToastLength.Short).Show();
                    }
                };

                // At least one ticked option is required, so an empty selection is never posted.
                SendResponce.Click += delegate
                {
                    if (selectedRows.Count > 0)
                    {
                        ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                        NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                        if ((activeConnection != null) && activeConnection.IsConnected)
                        {
                            SendMultiDailogResponce();
                        }
                        else
                        {
                            Toast.MakeText(ctx, Resources.GetString(Resource.String.toast_no_internet), ToastLength.Short).Show();
                        }
                    }
                    else
                        Toast.MakeText(ctx, Resources.GetString(Resource.String.lbl_toastSelectOption), ToastLength.Short).Show();
                };

                txtBackIcon.Click += delegate
                {
                    ctx.OnBackPressed();
                };

                // Survey mode shows the position as IndentityId + 1 over the survey length.
                // IndentityId 2 in a 5-item survey reads "3 / 5". Previous and next each get
                // weight 0.5.
                if (DialoguelistItems.ParentQuestionnaireId > 0)
                {
                    mTxtSurveyOrderId.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Text = " / " + SurveyUtility.surveyList.Count.ToString();
                    mTxtSurveyOrderId.Text = (DialoguelistItems.IndentityId + 1).ToString() ?? "";
                    mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                    mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                    mTxtSurveyCounter.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    mTxtSurveyOrderId.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    LinearLayout.LayoutParams relSurveyParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                    relSurveyParams.Weight = 0.5f;
                    mLinBottom.Visibility = ViewStates.Visible;
                    mRelNext.Visibility = ViewStates.Visible;
                    mBtnNextArrow.Visibility = ViewStates.Visible;
                    mBtnBackArrow.Visibility = ViewStates.Visible;
                    mRelPrev.Visibility = ViewStates.Visible;
                    mRelNext.LayoutParameters = relSurveyParams;
                    mRelPrev.LayoutParameters = relSurveyParams;
                    SendResponce.Text = Resources.GetString(Resource.String.lbl_Next);
                    ViewResponce.Text = Resources.GetString(Resource.String.lbl_Prev);
                    // SetOnClickListener replaces the listener behind the Click delegates above.
                    // From here on, these buttons go through OnClick and navigate the survey
                    // instead of viewing or posting responses.
                    SendResponce.SetOnClickListener(this);
                    ViewResponce.SetOnClickListener(this);
                    mBtnNextArrow.SetOnClickListener(this);
                    mBtnBackArrow.SetOnClickListener(this);
                    // The first item has no previous step, so both previous controls are hidden.
                    if (DialoguelistItems.IndentityId == 0)
                    {
                        mRelPrev.Visibility = ViewStates.Gone;
                        mBtnBackArrow.Visibility = ViewStates.Gone;
                    }
                    // The last item labels send as submit and drops the next arrow. When a
                    // respond-once survey is already answered, the next area is hidden as well.
                    if (DialoguelistItems.IndentityId >= SurveyUtility.surveyList.Count - 1)
                    {
                        isLastItem = true;
                        SendResponce.Text = Resources.GetString(Resource.String.lbl_survey_SubmitBtn);
                        mBtnNextArrow.Visibility = ViewStates.Gone;
                        if (DialoguelistItems.IsRespondOnlyOnce && SurveyUtility.CheckIfSurveyAnswered())
                        {
                            mRelNext.Visibility = ViewStates.Gone;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure anywhere above stops the remaining setup and shows the exception
                // message. The lines below still run, so the flag is set and the expand listener
                // is attached in either case.
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
            //Setting this variable to true will tell DialogActivity which is the main Activty to finish or display actionAccess screen
            DialogActivity.isBackFromDialogue = true;
            txtDescription.SetOnExpandStateChangeListener(this);
            return v;
        }

        /// <summary>
        /// The overlay appears only when the dialogue has a code and codeStatusDict holds a false
        /// entry for this notification. The header is hidden, the top nav is shown, and the code
        /// screen is added to MainLayout. A missing dictionary entry means no gate.
        /// </summary>
        public void DisplayAccesCodeScreen()
        {
            try
            {
                if (!string.IsNullOrEmpty(DialoguelistItems.Code) && DialoguesDetailActivity.codeStatusDict.ContainsKey(NotificationId))
                {
                    //Boolean Dict value is false until Code is set. - Refer DialoguesDetailActivity.
                    if (!DialoguesDetailActivity.codeStatusDict[NotificationId])
                    {
                        //Display access Code PopUp
                        LayoutInflater layoutInflater = LayoutInflater;
                        // The view is inflated without a root, so its layout params are set by
                        // hand before it is added to MainLayout.
                        codeView = layoutInflater.Inflate(Resource.Layout.codeScreenLayout, null, false);
                        Button mBtnerrormsgOK = codeView.FindViewById<Button>(Resource.Id.mBtnErrorMsgOK);
                        mEdtCode = codeView.FindViewById<EditText>(Resource.Id.mEdtCode);
                        // These locals hide the fields of the same names; the fragment's own top
                        // nav is reached through this.RelativeTopNav further down.
                        RelativeLayout RelativeTopNav = codeView.FindViewById<RelativeLayout>(Resource.Id.topBar);
                        TextView txtBackIcon = codeView.FindViewById<TextView>(Resource.Id.TopBar_BackIcon);
                        TextView mTxtCode = codeView.FindViewById<TextView>(Resource.Id.mTxtCode);
                        TextView mTxtCodeMsg = codeView.FindViewById<TextView>(Resource.Id.mTxtCodeMsg);
                        TextView mTxtCodeIcon = codeView.FindViewById<TextView>(Resource.Id.mTxtCodeIcon);

                        mEdtCode.SetTextColor(Color.Black);

                        txtBackIcon.Text = "\uf104";
                        txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                        mTxtCode.Text = "\uf023";
                        mTxtCode.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                        mTxtCodeMsg.SetTypeface(FontFactory.GetFontLight(ctx), TypefaceStyle.Normal);
                        RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                        txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        mTxtCodeIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                        mTxtCodeIcon.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                        txtBackIcon.Click += delegate
                        {
                            ctx.OnBackPressed();
                        };

                        // The OK button checks the entered code in Code_SendBtn_Click.
                        mBtnerrormsgOK.Click += Code_SendBtn_Click;

                        mLinHead.Visibility = ViewStates.Gone;
                        this.RelativeTopNav.Visibility = ViewStates.Visible;
                        LinearLayout.LayoutParams linearLayout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                        linearLayout.Gravity = GravityFlags.Center;
                        codeView.LayoutParameters = linearLayout;
                        MainLayout.AddView(codeView);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// The entered text must equal the dialogue's Code exactly, with case counting. A match
        /// sets the dictionary entry to true so the gate does not show again, removes the overlay,
        /// restores the header and hides the keyboard. A mismatch clears the field, and an empty
        /// field only shows a prompt.
        /// </summary>
        private void Code_SendBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(mEdtCode.Text.ToString()))
                {
                    if (mEdtCode.Text.ToString() == DialoguelistItems.Code)
                    {
                        DialoguesDetailActivity.codeStatusDict[NotificationId] = true;
                        MainLayout.RemoveView(codeView);
                        mLinHead.Visibility = ViewStates.Visible;
                        InputMethodManager inputMethodManager = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
                        inputMethodManager.HideSoftInputFromWindow(ctx.Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
                    }
                    else
                    {
                        Toast.MakeText(ctx, Resource.String.toast_actionaccess_code_does_not_match, ToastLength.Long).Show();
                        mEdtCode.Text = string.Empty;
                    }
                }
                else
                {
                    Toast.MakeText(ctx, Resource.String.toast_actionaccess_code_please_enter_code, ToastLength.Long).Show();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs each time the fragment starts, after OnCreateView has built the description string.
        /// When both a thumbnail and a description exist, the text is emptied and placed to the
        /// right of the image, and FlowTextHelper flows it around the image with 12. Otherwise the
        /// flow runs without the image with 20. The image and icon are then brought to the front so
        /// the text does not cover them.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            try
            {
                if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl) && !string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    Display display = ctx.WindowManager.DefaultDisplay;
                    txtDescription.Text = "";
                    ((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).AddRule(LayoutRules.RightOf, Resource.Id.dialogThumbImage);
                    new FlowTextHelper(ctx).tryFlowText(this, description, imgThumbUrl, txtDescription, display, 12);
                    imgThumbUrl.BringToFront();
                    txtThumbIcon.BringToFront();
                }
                else
                {
                    Display display = ctx.WindowManager.DefaultDisplay;
                    new FlowTextHelper(ctx).tryFlowTextWithoutImage(this, description, imgThumbUrl, txtDescription, display, 20);
                }

                txtThumbIcon.BringToFront();
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = Android.Text.Util.MatchOptions.All;
                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    // The final description text is set from the raw Description as HTML, after
                    // the flow step.
                    Util.SetTextViewHTML((EllipsizeTextView)txtDescription.GetChildAt(0), ctx, DialoguelistItems.Description);
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows a blocking loading HUD, then fetches responses on a worker thread and goes back to
        /// the UI thread to handle the result. A faulted, cancelled or empty result dismisses the
        /// HUD and shows an error toast. Otherwise DialogViewResponceActivity opens with the result
        /// as textUrl plus the icon, title and anonymity flag. The surrounding catch sees only
        /// exceptions thrown before the task starts.
        /// </summary>
        public void ViewMultiDailogResponce()
        {
            CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.lbl_loading), -1, CustomAndHudDialog.MaskType.Black);

            try
            {
                _ = Task.Run(async () =>
                {
                    await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, "")
                    .ContinueWith((t1) =>
                    {
                        ctx.RunOnUiThread(() =>
                        {
                            // Status is checked first, so Result is read only for a completed
                            // task.
                            if (t1.Status != TaskStatus.RanToCompletion || string.IsNullOrEmpty(t1.Result))
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                Toast.MakeText(ctx, Resources.GetString(Resource.String.toast_LoadPage_Error), ToastLength.Short).Show();
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                Intent intent = new Intent(ctx, typeof(DialogViewResponceActivity));
                                intent.PutExtra("textUrl", t1.Result.ToString());
                                intent.PutExtra("DialogTextIcon", DialogTextIcon.ToString());
                                intent.PutExtra("title", DialoguelistItems.Title.ToString());
                                intent.PutExtra("isAnonymous", DialoguelistItems.EnableResponseAnonymously);
                                StartActivity(intent);
                                ctx.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                            }

                        });

                    });
                });

            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Posts selectedRows with the HUD shown, then handles the result on the UI thread. Only
        /// the exact result "success" counts as success. Any other status or result dismisses the
        /// HUD and shows the thank-you dialog with the error text in place of the success message.
        /// </summary>
        public void SendMultiDailogResponce()
        {
            CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.lbl_loading), -1, CustomAndHudDialog.MaskType.Black);
            try
            {
                _ = Task.Run(async () =>
                {
                    await APIClient.getInstance().PostOptionFeedback(AuthToken, NotificationId, selectedRows)
                    .ContinueWith((t1) =>
                    {
                        ctx.RunOnUiThread(() =>
                        {
                            if (t1.Status == TaskStatus.RanToCompletion && t1.Result == "success")
                            {
                                // Each id was built from an int, so int.Parse reverses it. Ticked
                                // ids are stored as 1 and unticked ids as 0, so the local store
                                // matches what was posted.
                                foreach (var item in selectedRows)
                                    SQLClient.getInstance().IsSelectedMultipleNotificationOption(NotificationId, int.Parse(item), 1);
                                foreach (var item in deletedRows)
                                    SQLClient.getInstance().IsSelectedMultipleNotificationOption(NotificationId, int.Parse(item), 0);
                                isAnswered = true;

                                SQLClient.getInstance().IsTextAnswerNotification(NotificationId, "Answered");
                                // isAnswered was set to true just above, so this checks the
                                // respond-once flag alone. It applies the same lock as
                                // OnCreateView, using a read-only adapter with answers disabled.
                                if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                                {
                                    mTxtMyResponse.Visibility = ViewStates.Visible;
                                    mRelNext.Visibility = ViewStates.Gone;
                                    if (mRelPrev.Visibility == ViewStates.Gone)
                                    {
                                        mLinBottom.Visibility = ViewStates.Gone;
                                        LinearLayout.LayoutParams linParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 7.1f);
                                        mLinMid.LayoutParameters = linParam;
                                    }
                                    else
                                        mLinBottom.Visibility = ViewStates.Visible;
                                    adapter = null;
                                    adapter = new DialogsUnSelectedAdapter(Activity, tableItems, false);
                                    ListDialogItem.Adapter = adapter;

                                }
                                else
                                    mRelNext.Visibility = ViewStates.Visible;
                                CustomAndHudDialog.Shared.Dismiss();

                                // Points for answering a dialogue are saved only when gamification
                                // is on for this event; crossing a threshold also shows a rewards
                                // toast.
                                if (GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
                                {
                                    GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerDialogue, GlobleEventId, Convert.ToString(NotificationId), true, 1);

                                    if (GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
                                    {
                                        CustomToastMessageRewards.DisplayRewardsToast(ctx);
                                    }
                                }
                                // The local writes above come before this state manager, which is
                                // built over the local user-state store, pushes this event's user
                                // state to the server.
                                UserStateManagement.Standard.Interfaces.IUserStateManagement _stateManager = new StateManager(new StateManagerParams
                                    (new EventApp.Core.HelperClasses.UserStateAPI.UserStateLocalDB(), APIClient.UserStateBaseUrl, "<user-state-password>"));
                                _stateManager.PostStateEntityToServer(AuthToken, Convert.ToInt32(GlobleEventId));

                                // The success dialog calls back into HandleClicked.
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.lbl_thankyou), Resources.GetString(Resource.String.lbl_yourResponceSucesfully), HandleClicked);

                            }
                            else if (t1.Status != TaskStatus.RanToCompletion || t1.Result == "failed" || t1.Result == "retry")
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.lbl_thankyou), Resources.GetString(Resource.String.toast_LoadPage_Error), HandleClicked);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.lbl_thankyou), Resources.GetString(Resource.String.toast_LoadPage_Error), HandleClicked);
                            }
                        });

                    });
                });

            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Callback for the result dialogs; it does nothing, so the user stays on this screen after
        /// closing them.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
        }

        /// <summary>
        /// Stores the state for ItemClick and switches the toggle's accessibility description.
        /// Collapsed text is limited to 6 lines with an end ellipsis, and expanded text has no line
        /// limit. When expanded, the container height is set to the text's layout height plus the
        /// toggle's.
        /// </summary>
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            try
            {
                this.isTextExpanded = isExpanded;
                if (!isExpanded)
                {
                    mImgExpColp.ContentDescription = Resources.GetString(Resource.String.a11y_DialogDescription_Collapsed);
                    mTxtDec.SetMaxLines(6);
                    mTxtDec.Ellipsize = TextUtils.TruncateAt.End;
                }
                else
                {
                    mImgExpColp.ContentDescription = Resources.GetString(Resource.String.a11y_DialogDescription_Expanded);
                    mTxtDec.SetMaxLines(int.MaxValue);
                    mTxtDec.Ellipsize = null;
                }

                if (isExpanded)
                {
                    ((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).Height = mTxtDec.LayoutParameters.Height + txtDescription.GetChildAt(1).LayoutParameters.Height;

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the host activity with a fade when isClick is true; a false value does nothing.
        /// </summary>
        public void HandleSurveyClicked(bool isClick)
        {
            if (isClick)
            {
                ctx.Finish();
                ctx.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
            }
        }

        /// <summary>
        /// Reached only in survey mode, where the send, view and arrow buttons are bound to this
        /// listener. Next and send on the last item finish the survey. Otherwise they finish and
        /// open IndentityId + 1. Previous and back open IndentityId - 1 with the flag set and then
        /// finish, so from item 2 next opens 3 and back opens 1.
        /// </summary>
        public void OnClick(View v)
        {
            try
            {
                switch (v.Id)
                {
                    case Resource.Id.sendResBtn:
                        {
                            if (isLastItem)
                            {
                                HandleSurveyClicked(true);
                            }
                            else
                            {
                                ctx.Finish();
                                ctx.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                                DialogHelper.NavigateToSurveyDialog(ctx, DialoguelistItems.IndentityId + 1);
                            }
                            break;
                        }
                    case Resource.Id.viewResBtn:
                        {
                            DialogHelper.NavigateToSurveyDialog(ctx, DialoguelistItems.IndentityId - 1, true);
                            ctx.Finish();
                            ctx.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                            break;
                        }
                    case Resource.Id.mBtnBackArrow:
                        {
                            DialogHelper.NavigateToSurveyDialog(ctx, DialoguelistItems.IndentityId - 1, true);
                            ctx.Finish();
                            ctx.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                            break;
                        }
                    case Resource.Id.mBtnNextArrow:
                        {
                            if (isLastItem)
                                HandleSurveyClicked(true);
                            else
                            {
                                ctx.Finish();
                                ctx.OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_fade_out);
                                DialogHelper.NavigateToSurveyDialog(ctx, DialoguelistItems.IndentityId + 1);
                            }
                            break;
                        }
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
