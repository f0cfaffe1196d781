/*
 * Shows one single-choice dialogue question in a fragment and sends the chosen option to the
 * server. OnCreateView reads the app id, auth token and event id from secure storage, then loads
 * the dialogue record and its options from the local SQL store. It builds one row model per
 * option, picks a selectable or read-only adapter, and wires the buttons. A tapped option goes
 * into selectedRows, which SendChoiceDailogResponce posts; on success it also stores the answer,
 * awards gamification points and syncs user state. When the dialogue belongs to a questionnaire,
 * the bottom buttons become Previous/Next (or Finish) and OnClick handles them.
 * DisplayAccesCodeScreen can overlay a code prompt that hides the content until the entered text
 * matches the dialogue's code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Square.Picasso;
using EventApp.Models;
using EventApp.CustomAndHud;
using Android.Net;
using EventApp.Core.Gamification;
using EventApp.CustomView.RewardsToastMessages;
using UserStateManagement.Standard.Model;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using EventApp.Core.HelperClasses.UserStateAPI;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using EventApp.HelperClasses;
using Com.MS.Square.Android.Expandabletextview;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses;
using Android.Views.InputMethods;
using Android.Content.PM;
using Android.Text.Util;
using Android.Text;

namespace EventApp
{
    /// <summary>
    /// Implements the expand/collapse listener for its own description view and the click listener
    /// used by the questionnaire navigation buttons. The constructor arguments must be set before
    /// OnCreateView, and OnAttach must have stored ctx, because nearly every later step reads ctx.
    /// </summary>
    public class DialogChoiceActionFragment : AndroidX.Fragment.App.Fragment,
       ExpandableTextView.IOnExpandStateChangeListener, View.IOnClickListener, IDisplayCodeView
    {
        /// <summary>
        /// Filled from secure storage in OnCreateView, and used to build the storage keys for the
        /// auth token and the global event id.
        /// </summary>
        int AppId = 0;
        AppCompatActivity ctx;
        TextView txtThumbIcon, txtBackIcon, txtHeading, ViewResponce, SendResponce, txtDialogIcon,
        txtDialogTitle, mTxtDes;
        ExpandableTextView txtDescription;
        ImageView imgThumbUrl;
        LinearLayout LytDescription, LytThumbImage,RelativeTopNav;

        /// <summary>
        /// Raw option rows from SQL, in stored order. IsSelected holds 0 for not chosen and any
        /// other value for chosen.
        /// </summary>
        List<NotificationOptions> listItems = new List<NotificationOptions>();
        /// <summary>
        /// Row models built one per listItems entry and in the same order, so an index that is
        /// valid in one list is valid in the other; the ItemClick handler relies on this.
        /// </summary>
        List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
        NestedListView ListDialogItem;
        Dialogue DialoguelistItems;
        /// <summary>
        /// Holds either a DialogOptionListAdapter (options can be picked) or a
        /// DialogsUnSelectedAdapter (answer shown read-only). It is swapped after a respond-once
        /// answer is saved.
        /// </summary>
        BaseAdapter<DialogOptionBaseClass> adapter;
        string DialogTextIcon, ResponseCode, AuthToken;
        bool EnableClientShowResults;
        int GlobleEventId;
        /// <summary>
        /// NotificationItemId values as strings. Preselected rows are added on load, and each tap
        /// replaces the contents with the single tapped id; SendChoiceDailogResponce stores
        /// selectedRows[0] locally.
        /// </summary>
        List<string> selectedRows = new List<string>();
        /// <summary>
        /// selectedPositon stays -1 when no stored option is selected; otherwise it holds the index
        /// of the last row marked selected.
        /// </summary>
        int NotificationId, selectedPositon = -1;
        /// <summary>
        /// Becomes true when a stored option is already selected or after a successful submit.
        /// Together with IsRespondOnlyOnce it locks the option list.
        /// </summary>
        bool isAnswered = false;
        TextView mTxtAnonymous;
        RelativeLayout mRelTitle, rltImgThumbUrl;
        TextView mTxtMyResponse;
        LinearLayout mLinBottom, mLinMid, mLinList;
        /// <summary>
        /// Mirrors the expand state reported to OnExpandStateChanged, so an option tap can collapse
        /// an expanded description first.
        /// </summary>
        bool isTextExpanded = false;
        /// <summary>
        /// Description with each line break turned into &lt;br&gt;&lt;br&gt;; OnStart passes it to
        /// the text-flow helper.
        /// </summary>
        string description = "";
        /// <summary>
        /// Set when this dialogue is the last entry of the questionnaire list; the next-arrow case
        /// in OnClick then does nothing.
        /// </summary>
        bool isLastItem = false;
        TextView mTxtSurveyCounter, mTxtSurveyOrderId;
        Button mBtnNextArrow,mBtnBackArrow;
        RelativeLayout mRelNext,mRelPrev;
        LinearLayout mLinHead;
        /// <summary>
        /// Code-entry overlay inflated by DisplayAccesCodeScreen; Code_SendBtn_Click removes it
        /// again from MainLayout.
        /// </summary>
        View codeView;
        EditText mEdtCode;
        LinearLayout MainLayout;
        ImageButton mImgExpColp;
        /// <summary>
        /// NotificationId is the key for the SQL lookups and the API calls. DialogTextIcon is shown
        /// beside the title and passed on to the responses screen.
        /// </summary>
        public DialogChoiceActionFragment(int NotificationId, string DialogTextIcon)
        {
            this.NotificationId = NotificationId;
            this.DialogTextIcon = DialogTextIcon;

        }
        /// <summary>
        /// Android recreates fragments through a public parameterless constructor. Built this way,
        /// NotificationId stays 0 and DialogTextIcon stays null.
        /// </summary>
        public DialogChoiceActionFragment()
        {

        }

        public override void OnAttach(Context context)
        {
            // The cast requires the host to be an AppCompatActivity; any other host throws
            // InvalidCastException here. ctx is used later for fonts, system services, toasts and
            // RunOnUiThread.
            this.ctx = (AppCompatActivity)context;
            base.OnAttach(context);

        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A retained instance keeps its fields across configuration changes, so NotificationId
            // and DialogTextIcon survive a rotation even though they are not saved in a bundle.
            base.RetainInstance = true;
            View convertView = inflater.Inflate(Resource.Layout.choicedialog, container, false);
            try
            {
                // .Result blocks until each secure-storage task completes. AppId has to be known
                // first because the next two keys are formatted from it.
                AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;
                String eventStringId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                // Convert.ToInt32 gives 0 for a null string and throws FormatException for
                // non-numeric text; the outer catch turns that into a toast.
                GlobleEventId = Convert.ToInt32(eventStringId);
                listItems.Clear();
                // Because the instance is retained, OnCreateView can run again on the same object;
                // clearing tableItems stops the options from being appended a second time.
                tableItems.Clear();
                listItems = SQLClient.getInstance().GetNotificationOptionsItem(NotificationId, GlobleEventId);
                DialoguelistItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);
                if (DialoguelistItems != null)
                {
                    // Analytics are recorded only for standalone dialogues, not for questionnaire
                    // members. The label depends on whether NotificationType is
                    // "CorrectAnswerChoice".
                    if (!DialoguelistItems.IsPartOfSurvey)
                    {
                        if (DialoguelistItems.NotificationType.Equals("CorrectAnswerChoice"))
                        {
                            AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Dialog Correct Answer Choice");
                        }
                        else
                        {
                            AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Dialog Single Choice");
                        }
                    }
                
                    ResponseCode = DialoguelistItems.Code;
                    EnableClientShowResults = DialoguelistItems.EnableClientShowResults;

                }


                txtBackIcon = convertView.FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = convertView.FindViewById<TextView>(Resource.Id.txtHeading);
                ViewResponce = convertView.FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = convertView.FindViewById<TextView>(Resource.Id.SendResponce);


                txtThumbIcon = convertView.FindViewById<TextView>(Resource.Id.txtThumbIcon);
                txtDialogTitle = convertView.FindViewById<TextView>(Resource.Id.txtDialogTitle);
                txtDialogIcon = convertView.FindViewById<TextView>(Resource.Id.txtDialogIcon);
                txtDescription = convertView.FindViewById<ExpandableTextView>(Resource.Id.txtDescription);
                imgThumbUrl = convertView.FindViewById<ImageView>(Resource.Id.imgThumbUrl);
                ListDialogItem = convertView.FindViewById<NestedListView>(Resource.Id.listView);
                RelativeTopNav = convertView.FindViewById<LinearLayout>(Resource.Id.topNav);

                mTxtAnonymous = convertView.FindViewById<TextView>(Resource.Id.txtAnonymous);

                mRelTitle = convertView.FindViewById<RelativeLayout>(Resource.Id.relTitle);
                mTxtDes = convertView.FindViewById<TextView>(Resource.Id.txtDescriptionOne);
                mTxtMyResponse = convertView.FindViewById<TextView>(Resource.Id.txtMyresponse);
                mLinBottom = convertView.FindViewById<LinearLayout>(Resource.Id.linAddbtn);
                mLinMid = convertView.FindViewById<LinearLayout>(Resource.Id.linMid);
                mLinList = convertView.FindViewById<LinearLayout>(Resource.Id.linList);
                mTxtSurveyCounter = convertView.FindViewById<TextView>(Resource.Id.surveyCounter);
                mTxtSurveyOrderId = convertView.FindViewById<TextView>(Resource.Id.surveyOrderID);
                mBtnNextArrow = convertView.FindViewById<Button>(Resource.Id.btnNextArrow);
                mBtnBackArrow = convertView.FindViewById<Button>(Resource.Id.btnBackArrow);
                mRelNext = convertView.FindViewById<RelativeLayout>(Resource.Id.relNext);
                mRelPrev = convertView.FindViewById<RelativeLayout>(Resource.Id.relPre);
                mLinHead = convertView.FindViewById<LinearLayout>(Resource.Id.linHead);
                MainLayout = convertView.FindViewById<LinearLayout>(Resource.Id.mainLayout);
                mImgExpColp = convertView.FindViewById<ImageButton>(Resource.Id.expColpIcon);
                // The arrow buttons show icon glyphs, so they must use the FontAwesome typeface
                // for the characters to render as icons.
                mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mBtnNextArrow.Text = "\uf105";
                mBtnBackArrow.Text = "\uf104";
                txtDialogIcon.Text = DialogTextIcon;
                // Theme colours come from Utils as strings. Color.ParseColor throws on a malformed
                // value, and the outer catch reports that as a toast.
                mRelTitle.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtDialogTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtDialogIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtDialogTitle.Text = DialoguelistItems.Title;
                txtDialogIcon.ContentDescription = DialoguelistItems.Title;
                var metrics = ctx.Resources.DisplayMetrics;
                // Phones only. Post defers the sizing until the title has been laid out, so the
                // measured text and layout are current when the branch runs.
                if (!Util.IsTablet(ctx, metrics))
                {
                    txtDialogTitle.Post(() =>
                    {
                        // Line breaks are removed without adding spaces, so words on either side
                        // of a break count as one word. For example, "Rate the keynote session" is
                        // 24 characters, so it takes the first branch (33dip, or 28dip when
                        // density is 2 or less).
                        var singleSpaced = txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
                        int i = singleSpaced.Length;
                        string[] split = singleSpaced.Split(' ');
                        // Density is the pixels-per-dip factor; values of 2 or less get the
                        // smaller size and padding.
                        float scale = this.Resources.DisplayMetrics.Density;

                        var fontScale = Resources.Configuration.FontScale;
                        var txtWidth = txtDialogTitle.LineCount;
                      
                        // Titles over 25 characters with 6 to 15 words get uniform autosize and
                        // icon padding 17 (13 on lower density). Longer titles with 5 or fewer
                        // words, or more than 15 words, get autosize with no padding change.
                        if (i <= 25)
                        {
                            txtDialogTitle.SetTextSize(ComplexUnitType.Dip, 33);
                            // SetPadding takes raw pixels, not dips, so the same value looks
                            // smaller on denser screens.
                            txtDialogIcon.SetPadding(0, 25, 0, 0);
                            if (scale <= 2)
                            {
                                txtDialogTitle.SetTextSize(ComplexUnitType.Dip, 28);
                                txtDialogIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (split.Length <= 15 && split.Length > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, (int)AutoSizeTextType.Uniform);
                            txtDialogIcon.SetPadding(0, 17, 0, 0);
                            if (scale <= 2)
                            {
                                txtDialogIcon.SetPadding(0, 13, 0, 0);
                            }
                        }

                        else
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, (int)AutoSizeTextType.Uniform);
                        }
                      
                    });
                }

                if (Util.IsTablet(ctx, metrics))
                {
                 
                    // On tablets the title autosizes in 3dip steps between 20 and 35dip, giving
                    // the sizes 20, 23, 26, 29, 32 and 35.
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, (int)ComplexUnitType.Dip);
                }
             
                mTxtAnonymous.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                // Each CRLF or LF becomes <br><br>. A blank line, which is two newlines, first
                // yields four breaks, and the next step cuts them back to two. For example,
                // "A\n\nB" becomes "A<br><br>B".
                description = (DialoguelistItems.Description ?? "").Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                description = description.Replace("<br><br><br><br>", "<br><br>");
                // Visibility is based on the raw Description, not on the converted string.
                if (!string.IsNullOrEmpty(DialoguelistItems.Description ))
                {

                    txtDescription.Visibility = ViewStates.Visible;
                }
                else
                {
                   
                    txtDescription.Visibility = ViewStates.Gone;
                }
                // With no thumbnail URL both the image and its icon are hidden; otherwise Picasso
                // loads the image, showing the placeholder until it arrives.
                if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    imgThumbUrl.Visibility = ViewStates.Gone;
                    txtThumbIcon.Visibility = ViewStates.Gone;
                }
                else if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl).Placeholder(Resource.Drawable.LoadingImage).Into(imgThumbUrl);

                }
                else
                {
                    imgThumbUrl.SetImageResource(Resource.Drawable.LoadingImage);
                }

                txtHeading.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
              
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Bold);
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtThumbIcon.Text = "\uf002";
                txtBackIcon.Text = "\uf104";
                txtThumbIcon.SetTextColor(Color.Black);
                // The anonymous label is shown only when the dialogue allows anonymous responses.
                mTxtAnonymous.Visibility = DialoguelistItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    imgThumbUrl.SetImageResource(Resource.Drawable.LoadingImage);
                }
                else
                {
                    MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl).Placeholder(Resource.Drawable.LoadingImage).Into(imgThumbUrl);
                }

                LinearLayout.LayoutParams ViewParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) { Weight = 1 };
                // The previous/results area is shown only when the client may see results; the
                // locked-state layout below checks this visibility.
                if (EnableClientShowResults)
                {
                    mRelPrev.Visibility = ViewStates.Visible;
                }
                else
                {
                    mRelPrev.Visibility = ViewStates.Gone;
                }
                if (listItems.Count > 0)
                {

                    for (int i = 0; i < listItems.Count; i++)
                    {
                        string IsSelected = string.Empty;
                        // The int flag is turned into the strings "true"/"false" because
                        // DialogOptionBaseClass.Selected is a string field.
                        if (listItems[i].IsSelected == 0)
                        {
                            IsSelected = "false";
                        }
                        else
                        {
                            IsSelected = "true";
                        }

                        if (IsSelected.Equals("true"))
                        {

                            // A stored selection counts as answered and pre-fills selectedRows, so
                            // Send works without a new tap.
                            isAnswered = true;
                            selectedPositon = i;

                            selectedRows.Add(listItems[i].NotificationItemId.ToString());

                        }

                        tableItems.Add(new DialogOptionBaseClass()
                        {
                            Id = listItems[i].NotificationItemId,
                            OptionTitle = listItems[i].Text,
                            DialogueType = "Single",
                            Selected = IsSelected
                        });

                    }

                    // Respond-once and already answered disables the options. Example:
                    // IsRespondOnlyOnce true and a stored pick gives false, unless the dialogue is
                    // part of a questionnaire that is not yet answered, in which case the override
                    // below sets it back to true.
                    bool enableAnswers;
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                    {
                        enableAnswers = false;
                    }
                    else
                    {
                        enableAnswers = true;
                    }

                    if (DialoguelistItems.ParentQuestionnaireId > 0 && !SurveyUtility.CheckIfSurveyAnswered())
                    {
                        enableAnswers = true;
                    }


                    adapter = new DialogOptionListAdapter(ctx, tableItems, enableAnswers);
                    // Locked state: show "my response" and hide Next. If Previous is hidden too,
                    // the whole bottom bar goes, and the middle area gets height 0 with weight 7.1
                    // so it takes up the freed space.
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                    {
                        mTxtMyResponse.Visibility = ViewStates.Visible;
                        mRelNext.Visibility = ViewStates.Gone;
                        if (mRelPrev.Visibility == ViewStates.Gone)
                        {
                            mLinBottom.Visibility = ViewStates.Gone;
                            LinearLayout.LayoutParams ViewParamsList = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 7.1f);
                            mLinMid.LayoutParameters = ViewParamsList;
                        }
                        else
                        {
                            mLinBottom.Visibility = ViewStates.Visible;
                        }

                  
                        adapter = null;
                        // The read-only adapter shows the stored answer. Inside an unanswered
                        // questionnaire, the selectable adapter and a hidden label are restored,
                        // matching the enableAnswers override.
                        adapter = new DialogsUnSelectedAdapter(ctx, tableItems, enableAnswers);
                        if (DialoguelistItems.ParentQuestionnaireId > 0 && !SurveyUtility.CheckIfSurveyAnswered())
                        {
                            mTxtMyResponse.Visibility = ViewStates.Gone;
                            adapter = null;
                            adapter = new DialogOptionListAdapter(ctx, tableItems, enableAnswers);
                        }
                    }
                    ListDialogItem.Adapter = adapter;

                }
                else
                {
                    // With no options, only a toast is shown and the list gets no adapter; the
                    // click and button handlers below are still attached.
                    Toast.MakeText(ctx, Resources.GetString(Resource.String.error_loading_option), ToastLength.Short).Show();
                }

                ListDialogItem.ItemClick += (sender, e) =>
                {
                    try
                    {
                        var what = Resources.GetString(Resource.String.txt_selected);
                        // An expanded description is collapsed by clicking its toggle child before
                        // the tap is handled.
                        if (isTextExpanded)
                        {
                            txtDescription.GetChildAt(1).PerformClick();
                        }
                        // Taps are ignored on a locked respond-once dialogue, except inside a
                        // questionnaire that is not yet answered; this is the same rule used for
                        // enableAnswers.
                        if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                        {

                            if (DialoguelistItems.ParentQuestionnaireId <= 0 || SurveyUtility.CheckIfSurveyAnswered())
                            {
                                return;

                            }

                        }
                        DialogOptionBaseClass item = tableItems[e.Position];

                        // Single choice: every row is cleared and then only the tapped row is
                        // marked. The loop bound is listItems.Count, which equals tableItems.Count
                        // as built above.
                        for (int i = 0; i < listItems.Count; i++)
                        {
                            tableItems[i].Selected = "false";
                        }
                        adapter.NotifyDataSetChanged();
                        item.Selected = "true";
                        adapter.NotifyDataSetChanged();
                        selectedRows.Clear();
                        // selectedRows now holds exactly the tapped option's id, and the selection
                        // is announced for accessibility as "selected" plus the option title.
                        selectedRows.Add(item.Id.ToString());
                        Util.AnnounceTheEvent(ctx, what + " " + item.OptionTitle);
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
                    }
                };

                // After layout, a description longer than 6 lines is cut to 6 with a trailing
                // ellipsis, matching the collapsed state set in OnExpandStateChanged.
                txtDescription.Post(() =>
                {
                    if (((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount > 6)
                    {
                        var t1 = (EllipsizeTextView)txtDescription.GetChildAt(0);
                        t1.SetMaxLines(6);
                        t1.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                    }
                });

                // Default Previous-side button: view responses when connected. ActiveNetworkInfo
                // is null when no network is available.
                ViewResponce.Click += (sender, e) =>
                {
                    ConnectivityManager cm = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                    // Check for network connectivity
                    NetworkInfo netInfo = cm.ActiveNetworkInfo;
                    if (netInfo != null && netInfo.IsConnected)
                    {
                        ViewChoiceDailogResponce();

                    }
                    else
                    {
                        Toast.MakeText(ctx, Resources.GetString(Resource.String.validation_InternetMessage), ToastLength.Short).Show();
                    }
                };

                // Default Send button: requires at least one selected option, then a connection,
                // before posting.
                SendResponce.Click += (sender, e) =>
                {
                    if (selectedRows.Count > 0)
                    {
                        ConnectivityManager cm = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                        // Check for network connectivity
                        NetworkInfo netInfo = cm.ActiveNetworkInfo;
                        if (netInfo != null && netInfo.IsConnected)
                        {
                            SendChoiceDailogResponce();

                        }
                        else
                        {
                            Toast.MakeText(ctx, Resources.GetString(Resource.String.validation_InternetMessage), ToastLength.Short).Show();
                        }


                    }
                    else
                    {
                        Toast.MakeText(ctx, Resources.GetString(Resource.String.txt_please_select_atleast_one), ToastLength.Short).Show();
                    }

                };

                // The thumbnail icon opens ThumbnailUrl in an external image viewer, while tapping
                // the image itself opens ImageUrl, a separate field.
                txtThumbIcon.Click += (sender, e) =>
                {
                    Intent intent = new Intent(Intent.ActionView);
                    var url = Android.Net.Uri.Parse(DialoguelistItems.ThumbnailUrl);
                    intent.SetDataAndType(url, "image/*");
                    ctx.StartActivity(intent);
                    ctx.OverridePendingTransition(Resource.Animation.popup_show, Resource.Animation.fadeout);

                };

                imgThumbUrl.Click += (sender, e) =>
                {
                    Intent intent = new Intent(Intent.ActionView);
                    var url = Android.Net.Uri.Parse(DialoguelistItems.ImageUrl);
                    intent.SetDataAndType(url, "image/*");
                    ctx.StartActivity(intent);
                    ctx.OverridePendingTransition(Resource.Animation.popup_show, Resource.Animation.fadeout);

                };

                txtBackIcon.Click += (sender, e) =>
                {              
                    ctx.OnBackPressed();
                };

                // Questionnaire mode. IndentityId is zero-based, so the order label adds 1: for
                // example, IndentityId 2 in a list of 5 shows "3" and " / 5".
                if (DialoguelistItems.ParentQuestionnaireId > 0)
                {
                    mTxtSurveyOrderId.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Text = " / " + SurveyUtility.surveyList.Count.ToString();
                    mTxtSurveyOrderId.Text = ((DialoguelistItems.IndentityId + 1).ToString()) ?? "";
                    mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                    mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                    mTxtSurveyCounter.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    mTxtSurveyOrderId.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    // Both bottom halves get weight 0.5, so Previous and Next split the bar
                    // evenly.
                    LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    layoutParams.Weight = 0.5f;
                    mLinBottom.Visibility = ViewStates.Visible;
                    mRelNext.Visibility = ViewStates.Visible;
                    mBtnNextArrow.Visibility = ViewStates.Visible;
                    mBtnBackArrow.Visibility = ViewStates.Visible;
                    mRelPrev.Visibility = ViewStates.Visible;

                    mRelNext.LayoutParameters = layoutParams;
                    mRelPrev.LayoutParameters = layoutParams;

                    SendResponce.Text = Resources.GetString(Resource.String.NextCapital);
                    ViewResponce.Text = Resources.GetString(Resource.String.PreviousTxt);
                    // A view holds one click listener, so setting this fragment as the listener
                    // replaces the Click handlers added above; in questionnaire mode, OnClick
                    // handles these buttons.
                    SendResponce.SetOnClickListener(this);
                    ViewResponce.SetOnClickListener(this);
                    mBtnNextArrow.SetOnClickListener(this);
                    mBtnBackArrow.SetOnClickListener(this);

                    // The first question has no previous one, so the Previous area and the back
                    // arrow are hidden.
                    if (DialoguelistItems.IndentityId == 0)
                    {
                        mRelPrev.Visibility = ViewStates.Gone;
                        mBtnBackArrow.Visibility = ViewStates.Gone;
                    }
                    // Last question: for example, with 5 entries, IndentityId 4 is at least 4, so
                    // Send reads Finish and the next arrow is hidden. Respond-once in an answered
                    // questionnaire hides the Next area entirely.
                    if (DialoguelistItems.IndentityId >= SurveyUtility.surveyList.Count - 1)
                    {
                        isLastItem = true;
                        SendResponce.Text = Resources.GetString(Resource.String.FinishUpperCaseTxt);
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
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
            // These two steps sit outside the try, so they run even when loading failed.
            DialogActivity.isBackFromDialogue = true;
            txtDescription.SetOnExpandStateChangeListener(this);
            return convertView;
        }

        /// <summary>
        /// Shows the code prompt only when the dialogue has a code and codeStatusDict holds false
        /// for this notification. A missing entry or a true (already unlocked) entry returns at
        /// once.
        /// </summary>
        public void DisplayAccesCodeScreen()
        {
            try
            {
                if (string.IsNullOrEmpty(DialoguelistItems.Code) || !DialoguesDetailActivity.codeStatusDict.ContainsKey(NotificationId) || DialoguesDetailActivity.codeStatusDict[NotificationId])
                {

                    return;
                }
                LayoutInflater layoutInflater = LayoutInflater;
                // Inflated with no parent, so layout params are set explicitly below before the
                // overlay is added to MainLayout.
                codeView = layoutInflater.Inflate(Resource.Layout.customCodeDialog, null, false);
                Button mBtnSend = codeView.FindViewById<Button>(Resource.Id.btnSend);
                mEdtCode = codeView.FindViewById<EditText>(Resource.Id.edtCode);
                RelativeLayout relativeLayout = codeView.FindViewById<RelativeLayout>(Resource.Id.codeTopNav);
                TextView txtBackIcon = codeView.FindViewById<TextView>(Resource.Id.codeTxtBackIcon);
                TextView txtHeading = codeView.FindViewById<TextView>(Resource.Id.codeTxtHeading);
                TextView txtLockIcon = codeView.FindViewById<TextView>(Resource.Id.txtLock);
                TextView txtDescriptionTxt = codeView.FindViewById<TextView>(Resource.Id.codeTxtDescription);
                mEdtCode.SetTextColor(Color.Black);
                txtBackIcon.Text = "\uf104";
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtLockIcon.Text = "\uf023";
                txtLockIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDescriptionTxt.SetTypeface(FontFactory.GetFontLight(ctx), TypefaceStyle.Normal);
                relativeLayout.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                txtBackIcon.Click += delegate
                {
                    ctx.OnBackPressed();
                };
                mBtnSend.Click += Code_SendBtn_Click;
                // While the overlay is up, the dialogue header is hidden and the top bar with its
                // back icon stays visible.
                mLinHead.Visibility = ViewStates.Gone;
                RelativeTopNav.Visibility = ViewStates.Visible;
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                layoutParams.Gravity = GravityFlags.Center;
                codeView.LayoutParameters = layoutParams;
                MainLayout.AddView(codeView);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Compares the entered text to the dialogue code exactly, including case. A match sets
        /// codeStatusDict to true, so later calls to DisplayAccesCodeScreen return early for this
        /// notification.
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

                        // Removes the overlay, shows the header again and hides the soft keyboard
                        // using the window's root token.
                        MainLayout.RemoveView(codeView);
                        mLinHead.Visibility = ViewStates.Visible;
                        InputMethodManager inputManager = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
                        inputManager.HideSoftInputFromWindow(ctx.Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
                    }
                    else
                    {
                        Toast.MakeText(ctx, Resource.String.txt_please_enter_valid_code, ToastLength.Long).Show();
                        // A wrong code clears the field so the user types it again from scratch;
                        // empty input gets a separate message.
                        mEdtCode.Text = string.Empty;
                    }


                }
                else
                {
                    Toast.MakeText(ctx, Resource.String.error_emptyField, ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Runs each time the fragment starts, after OnCreateView has built the views. When both a
        /// thumbnail and a description exist, the text is flowed beside the image; otherwise it is
        /// flowed without it.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            try
            {
                if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl) && !string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    Android.Views.Display display = ctx.WindowManager.DefaultDisplay;
                    txtDescription.Text = "";

                    ((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).AddRule(LayoutRules.RightOf, imgThumbUrl.Id);
                    new EventApp.HelperClasses.FlowTextHelper(ctx).tryFlowText(this, description, imgThumbUrl, txtDescription, display, 12);
                    // Bringing the image and its icon to the front keeps them drawn above the
                    // flowed text.
                    imgThumbUrl.BringToFront();
                    txtThumbIcon.BringToFront();
                }
                else
                {
                    Android.Views.Display display = ctx.WindowManager.DefaultDisplay;
                    new EventApp.HelperClasses.FlowTextHelper(ctx).tryFlowTextWithoutImage(this, description, imgThumbUrl, txtDescription, display, 20);
                }
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.All;
                txtThumbIcon.BringToFront();

                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    Util.SetTextViewHTML((EllipsizeTextView)this.txtDescription.GetChildAt(0), ctx, DialoguelistItems.Description);
                }

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Shows a loading HUD, calls the responses API off the UI thread, and returns to the UI
        /// thread to update the screen. An empty or null result closes the HUD and shows a toast;
        /// otherwise the result is passed as the "textUrl" extra.
        /// </summary>
        public void ViewChoiceDailogResponce()
        {

            CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
            try
            {
                Task.Run(async () =>
                {
                    await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, "").ContinueWith((t1) =>
                     {
                         ctx.RunOnUiThread(() =>
                          {
                             
                             if (string.IsNullOrEmpty(t1.Result))
                             {
                                 CustomAndHudDialog.Shared.Dismiss();

                                 Toast.MakeText(ctx, Resources.GetString(Resource.String.validation_Something_Went_Wrong), ToastLength.Short).Show();
                                 return;
                             }

                             CustomAndHudDialog.Shared.Dismiss();
                             Intent intent = new Intent(ctx, typeof(DialogViewResponceActivity));
                             intent.PutExtra("textUrl", t1.Result);
                             intent.PutExtra("DialogTextIcon", DialogTextIcon);
                             intent.PutExtra("title", DialoguelistItems.Title);
                             // The title, icon and anonymous flag go along so the responses screen
                             // can show the same heading and hide names when needed.
                             intent.PutExtra("isAnonymous", DialoguelistItems.EnableResponseAnonymously);
                             this.StartActivity(intent);
                             ctx.OverridePendingTransition(Resource.Animation.popup_show, Resource.Animation.fadeout);
                         });
                     }
                     );

                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Posts selectedRows for this notification. The reply string picks the branch: "success"
        /// stores and locks the answer; any other value, including "failed" and "retry", shows the
        /// same error message.
        /// </summary>
        public void SendChoiceDailogResponce()
        {

            CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
            try
            {
                Task.Run(async () =>
                {
                    await APIClient.getInstance().PostOptionFeedback(AuthToken, NotificationId, selectedRows).ContinueWith((t1) =>
                     {
                         ctx.RunOnUiThread(() =>
                         {

                             if (t1.Result == "success")
                             {
                                 CustomAndHudDialog.Shared.Dismiss();

                                 // The local store records selectedRows[0] as the chosen option
                                 // and marks the notification as answered, so reopening the
                                 // dialogue shows the stored pick.
                                 SQLClient.getInstance().IsSelectedSingleNotificationOption(NotificationId, Int32.Parse(selectedRows[0]));
                                 isAnswered = true;
                                 SQLClient.getInstance().IsTextAnswerNotification(NotificationId, "Answered");
                                 // isAnswered was just set, so this check depends only on
                                 // IsRespondOnlyOnce.
                                 if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                                 {                               
                                     mRelNext.Visibility = ViewStates.Gone;
                                     if (mRelPrev.Visibility == ViewStates.Gone)
                                     {
                                         mLinBottom.Visibility = ViewStates.Gone;
                                         LinearLayout.LayoutParams ViewParamsList = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 7.1f);
                                         mLinMid.LayoutParameters = ViewParamsList;
                                     }
                                     else
                                     {
                                         mLinBottom.Visibility = ViewStates.Visible;
                                     }
                                    

                            
                                     adapter = null;
                                     // The read-only adapter is created with answers disabled, so
                                     // the submitted choice can no longer be changed on this
                                     // screen.
                                     adapter = new DialogsUnSelectedAdapter(ctx, tableItems, false);
                                     ListDialogItem.Adapter = adapter;
                                     mTxtMyResponse.Visibility = ViewStates.Visible;
                                 }
                                 else
                                 {
                                     // Dialogues that allow repeated answers keep the Next area
                                     // visible after a submit.
                                     mRelNext.Visibility = ViewStates.Visible;
                                 }

                                 if (GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
                                 {
                                     // Awards one AnswerDialogue entry keyed by the notification
                                     // id, then shows the rewards toast if a points threshold has
                                     // been reached.
                                     GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerDialogue, GlobleEventId, Convert.ToString(NotificationId), true, 1);
                                     if (GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
                                     {
                                         CustomToastMessageRewards.DisplayRewardsToast(ctx);
                                     }
                                 }

                                 // Builds a state manager over the local user-state DB and pushes
                                 // this event's user state to the server after the answer.
                                 IUserStateManagement UserStateManagement = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_API_KEY"));
                                 UserStateManagement.PostStateEntityToServer(AuthToken, Convert.ToInt32(GlobleEventId));

                                 // HandleClicked does nothing, so closing this message leaves the
                                 // user on the dialogue.
                                 DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.success),
                                  Resources.GetString(Resource.String.txt_thankuVote),
                                  HandleClicked);

                             }
                             else if (t1.Result == "failed" || t1.Result == "retry")
                             {
                                 CustomAndHudDialog.Shared.Dismiss();
                                 DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.success),
                              Resources.GetString(Resource.String.validation_Something_Went_Wrong), HandleClicked);

                             }
                             else
                             {
                                 CustomAndHudDialog.Shared.Dismiss();
                                 DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.success),
                              Resources.GetString(Resource.String.validation_Something_Went_Wrong), HandleClicked);
                             }

                         });
                     }
                     );

                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Collapsed shows 6 lines with an ellipsis; expanded allows unlimited lines and drops the
        /// ellipsis. The toggle button's accessibility label is updated to match.
        /// </summary>
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {

            try
            {
                isTextExpanded = isExpanded;

                if (!isExpanded)
                {
                    mImgExpColp.ContentDescription = Resources.GetString(Resource.String.Expand);
                    mTxtDec.SetMaxLines(6);
                    mTxtDec.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                }
                else
                {
                    mImgExpColp.ContentDescription = Resources.GetString(Resource.String.Collapse);
                    mTxtDec.SetMaxLines(Int32.MaxValue);
                    mTxtDec.Ellipsize = null;
                }
                if (isExpanded)
                {
                    // When expanded, the container height is set to the text view's layout height
                    // plus the toggle child's layout height.
                    txtDescription.LayoutParameters.Height = mTxtDec.LayoutParameters.Height + txtDescription.GetChildAt(1).LayoutParameters.Height;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Closes the host activity with the drop transition when the callback reports a click.
        /// </summary>
        public void HandleSurveyClicked(bool isClick)
        {
            if (isClick)
            {
                ctx.Finish();
                ctx.OverridePendingTransition(Resource.Animation.pop_enter, Resource.Animation.drop_exit);
            }
        }

        /// <summary>
        /// Callback passed to message dialogs; closing them triggers no further action.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
        }

        /// <summary>
        /// Handles the questionnaire buttons. Send behaves like the default Send handler, except
        /// that an empty selection shows a dialog instead of a toast. Any exception is caught here.
        /// </summary>
        public async void OnClick(View v)
        {
            try
            {
                switch (v.Id)
                {
                    case Resource.Id.SendResponce:
                        {
                            if (selectedRows.Count > 0)
                            {
                                ConnectivityManager cm = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                                NetworkInfo netInfo = cm.ActiveNetworkInfo;
                                if (netInfo != null && netInfo.IsConnected)
                                {
                                    SendChoiceDailogResponce();

                                }
                                else
                                {
                                    Toast.MakeText(ctx, Resources.GetString(Resource.String.validation_InternetMessage), ToastLength.Short).Show();
                                }

                            }
                            else
                            {
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.error_dialog_heading),
                            Resources.GetString(Resource.String.txt_please_select_atleast_one), HandleClicked);
                            }
                            break;
                        }

                    case Resource.Id.ViewResponce:
                        {
                            // The Previous label leads back through the activity's OnBackPressed
                            // with an announcement; any other label falls through to viewing
                            // responses.
                            if (ViewResponce.Text == Resources.GetString(Resource.String.FinishUpperCaseTxt))
                                break;
                            if (DialoguelistItems.ParentQuestionnaireId > 0)
                            {
                                if (ViewResponce.Text == Resources.GetString(Resource.String.PreviousTxt))
                                {
                                    mRelPrev.ContentDescription = Resources.GetString(Resource.String.PreviousTxtUpper) + " " + Resources.GetString(Resource.String.TabBtn);
                                    Util.AnnounceTheEvent(mRelPrev.Context, mRelPrev.ContentDescription);
                                    this.ctx.OnBackPressed();
                                }

                                else
                                {
                                    ConnectivityManager cm = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                                    // Check for network connectivity
                                    NetworkInfo netInfo = cm.ActiveNetworkInfo;
                                    if (netInfo != null && netInfo.IsConnected)
                                    {
                                        ViewChoiceDailogResponce();
                                    }
                                    else
                                    {
                                        Toast.MakeText(ctx, Resources.GetString(Resource.String.validation_InternetMessage), ToastLength.Short).Show();
                                    }
                                }
                            }
                            break;
                        }
                    case Resource.Id.btnNextArrow:
                        {
                            // On the last question the next arrow does nothing. Otherwise it
                            // announces Next and calls the activity's OnBackPressed.
                            if (isLastItem)
                                break;

                            mRelNext.ContentDescription = Resources.GetString(Resource.String.NextCapital) + " " + Resources.GetString(Resource.String.TabBtn);

                            Util.AnnounceTheEvent(mRelNext.Context, mRelNext.ContentDescription);
                            this.ctx.OnBackPressed();
                            break;

                        }
                    case Resource.Id.btnBackArrow:
                        {

                            // The back arrow mirrors the Previous label path: it acts only in
                            // questionnaire mode and while the label reads Previous.
                            if (ViewResponce.Text == Resources.GetString(Resource.String.FinishUpperCaseTxt))
                                break;

                            if (DialoguelistItems.ParentQuestionnaireId > 0)
                            {
                                if (ViewResponce.Text == Resources.GetString(Resource.String.PreviousTxt))
                                {
                                    mRelPrev.ContentDescription = Resources.GetString(Resource.String.PreviousTxtUpper) + " " + Resources.GetString(Resource.String.TabBtn);
                                    Util.AnnounceTheEvent(mRelPrev.Context, mRelPrev.ContentDescription);
                                    this.ctx.OnBackPressed();
                                }
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
