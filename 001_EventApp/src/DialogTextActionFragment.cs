/*
 * Shows one text-answer dialogue item, loaded from the local database by NotificationId, with a
 * title, an expandable description, an optional thumbnail and an answer box, and lets the user
 * send, view or code-unlock that answer. OnAttach must store the host activity in ctx before
 * OnCreateView uses it; OnCreateView fills listItems, which every later handler reads. Answers are
 * saved locally around the network post, and API results return to the UI thread through
 * RunOnUiThread. The nested layout listener detects the soft keyboard from the visible window
 * height and shares the static isTextExpanded flag with OnExpandStateChanged so an expanded
 * description is collapsed first.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.ChatLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using EventApp.Core.HelperClasses.APICalls;
using Com.MS.Square.Android.Expandabletextview;
using EventApp.Core.Gamification;
using EventApp.CustomView.RewardsToastMessages;
using UserStateManagement.Standard.Model;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using Android.Graphics.Drawables;

namespace EventApp
{
    /// <summary>
    /// Acts as its own expand-state listener for the description, as the access-code view through
    /// DisplayAccesCodeScreen, and as a click listener that survey mode attaches to its bottom
    /// controls.
    /// </summary>
    class DialogTextActionFragment : AndroidX.Fragment.App.Fragment ,ExpandableTextView.IOnExpandStateChangeListener, IDisplayCodeView, View.IOnClickListener
    {
        /// <summary>
        /// Host activity, cast in OnAttach; every service lookup, toast, font load and
        /// RunOnUiThread call below goes through it.
        /// </summary>
        AppCompatActivity ctx;
        TextView txtThumbIcon, txtDialogTitle, txtDialogIcon, ViewResponce, SendResponce, txtBackIcon, txtHeading;
        /// <summary>
        /// Static, so it is shared by every instance of this fragment: OnExpandStateChanged writes
        /// it and FragmentTextActionGlobalLayoutListener reads it to decide whether to collapse the
        /// description when the keyboard opens.
        /// </summary>
        static bool isTextExpanded;
        ExpandableTextView txtDescription;
        EditText txtAnswer;
        ImageView imgThumbUrl;
        LinearLayout MainLayout, RelativeTopNav;
        /// <summary>
        /// The dialogue record read from SQLClient in OnCreateView; stays null when no row matches
        /// NotificationId, and the sending, viewing and code handlers all read its flags.
        /// </summary>
        Models.Dialogue listItems;
        /// <summary>
        /// DialogTextIcon comes from the constructor and is shown as the title icon, ResponseCode
        /// copies the record's access code, and AuthToken is read from secure storage and passed to
        /// every API and analytics call.
        /// </summary>
        string DialogTextIcon, ResponseCode, AuthToken;
        /// <summary>
        /// Copied from the record; together with isMultipleResponse it decides whether the
        /// previous-side button is shown and which response screen ViewTextDialogResponce opens.
        /// </summary>
        bool EnableClientShowResults;
        /// <summary>
        /// Key for the local database lookup, the API calls, the draft saves and the codeStatusDict
        /// entry of this item.
        /// </summary>
        int NotificationId;
        TextView mTxtAnonymous, mTxtMyResponse;
        LinearLayout mLinBottom;
        ScrollView mScrollAction;
        InputMethodManager imm;
        /// <summary>
        /// When true and the item is not in a questionnaire, the answer box is emptied on open and
        /// again after each successful send, so each send is a new response.
        /// </summary>
        bool isMultipleResponse;
        LinearLayout mLinList;

        /// <summary>
        /// Description text with its newlines turned into HTML breaks in OnCreateView;
        /// applyFlowText hands it to FlowTextHelper.
        /// </summary>
        private string description;
        /// <summary>
        /// Set only when the item is the last one of its questionnaire, at which point the send
        /// button reads as submit.
        /// </summary>
        private bool isLastItem;
        TextView mTxtSurveyCounter, mTxtSurveyOrderId;
        Button mBtnNextArrow, mBtnBackArrow;
        RelativeLayout mRelNext, mRelPrev;
        LinearLayout mLinHead;
        /// <summary>
        /// The access-code overlay inflated by DisplayAccesCodeScreen and removed again by
        /// Code_SendBtn_Click once the right code is entered.
        /// </summary>
        View codeView;
        EditText mEdtCode;
        /// <summary>
        /// Parsed from secure storage in OnCreateView; used as the event key for gamification
        /// points and for posting user state after a send.
        /// </summary>
        int GlobleEventId;
        ImageButton mImgExpColp;

        /// <summary>
        /// Takes the dialogue key, the icon text for the title and whether several responses are
        /// allowed; OnCreateView reads all three.
        /// </summary>
        public DialogTextActionFragment(int NotificationId, string DialogTextIcon, bool isMultipleResponse)
        {
            this.NotificationId = NotificationId;
            this.DialogTextIcon = DialogTextIcon;
            this.isMultipleResponse = isMultipleResponse;
        }
        /// <summary>
        /// Current app id from secure storage; it scopes the keys under which the token and event
        /// id are read.
        /// </summary>
        int AppId;
        /// <summary>
        /// Leaves NotificationId at 0, DialogTextIcon null and isMultipleResponse false, so a
        /// fragment built this way looks up record 0 in OnCreateView.
        /// </summary>
        public DialogTextActionFragment()
        {

        }


        /// <summary>
        /// Casts the context before calling the base, so a host that is not an AppCompatActivity
        /// throws InvalidCastException here.
        /// </summary>
        public override void OnAttach(Context context)
        {

            ctx = (AppCompatActivity)context;
            base.OnAttach(context);

        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        /// <summary>
        /// Builds the whole screen: reads the stored token and event id, binds views, loads the
        /// record, styles the title and answer box for the record's flags, wires the buttons and
        /// the keyboard listener, and switches to survey layout when the record has a parent
        /// questionnaire.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The fragment instance is kept across configuration changes, so fields such as
            // listItems and NotificationId survive a rotation.
            RetainInstance = true;

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.dialoge_text_action_view, container, false);
            // Any exception during setup is shown as a toast with its message; the partly
            // configured view is still returned after the steps following the catch.
            try
            {

                // Blocks on the storage tasks; both the token and the event id are read under keys
                // formatted with this app id.
                AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;

                string GlobleEventIdString = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                // Convert.ToInt32 gives 0 for a null string, while a non-numeric value throws
                // FormatException and skips the rest of the setup into the catch.
                GlobleEventId = Convert.ToInt32(GlobleEventIdString);
                txtBackIcon = view.FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = view.FindViewById<TextView>(Resource.Id.txtHeading);
                txtThumbIcon = view.FindViewById<TextView>(Resource.Id.txtThumbIcon);
                txtDialogTitle = view.FindViewById<TextView>(Resource.Id.txtDialogTitle);

                txtAnswer = view.FindViewById<EditText>(Resource.Id.txtAnswer);
                txtDialogIcon = view.FindViewById<TextView>(Resource.Id.txtDialogIcon);
                ViewResponce = view.FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = view.FindViewById<TextView>(Resource.Id.SendResponce);
                txtDescription = view.FindViewById<ExpandableTextView>(Resource.Id.txtDescription);
                imgThumbUrl = view.FindViewById<ImageView>(Resource.Id.imgThumbUrl);
                RelativeTopNav = view.FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
                MainLayout = view.FindViewById<LinearLayout>(Resource.Id.txtActionLayout);

                mTxtMyResponse = view.FindViewById<TextView>(Resource.Id.mTxtMyResponse);
                mTxtAnonymous = view.FindViewById<TextView>(Resource.Id.mTxtAnonymous);
                mLinBottom = view.FindViewById<LinearLayout>(Resource.Id.mLinBottom);
                mScrollAction = view.FindViewById<ScrollView>(Resource.Id.mScrollAction);
                mLinList = view.FindViewById<LinearLayout>(Resource.Id.mLinList);

                mTxtSurveyCounter = view.FindViewById<TextView>(Resource.Id.mTxtSurveyCounter);
                mTxtSurveyOrderId = view.FindViewById<TextView>(Resource.Id.mTxtSurveyOrderId);
                mBtnNextArrow = view.FindViewById<Button>(Resource.Id.mBtnNextArrow);
                mBtnBackArrow = view.FindViewById<Button>(Resource.Id.mBtnBackArrow);
                mRelNext = view.FindViewById<RelativeLayout>(Resource.Id.mRelNext);
                mRelPrev = view.FindViewById<RelativeLayout>(Resource.Id.mRelPrev);
                mLinHead = view.FindViewById<LinearLayout>(Resource.Id.mLinHead);
                mImgExpColp = view.FindViewById<ImageButton>(Resource.Id.imgExpColp);
                // Both arrows are drawn with the icon font, so the text set just below is a glyph
                // code point rather than readable text.
                mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mBtnNextArrow.Text = "\uf105";
                mBtnBackArrow.Text = "\uf104";
                // Tapping the empty background of the main layout hides the soft keyboard using
                // the window token of the root view.
                MainLayout.Click += (object sender, EventArgs e) =>
                {
                    InputMethodManager inputMethodManager = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(ctx.Window.DecorView.RootView.WindowToken, 0);
                };


                // Back and thumbnail icons are glyph code points drawn once the icon typeface is
                // applied in the Fonts region.
                txtBackIcon.Text = "\uf104";
                txtThumbIcon.Text = "\uf002";
                txtDialogIcon.Text = DialogTextIcon;
                mTxtAnonymous.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtThumbIcon.SetTextColor(Color.Black);

                // Reads the record for this NotificationId; when it is null the whole styling
                // block below is skipped.
                listItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);

                LinearLayout.LayoutParams param;
                if (listItems != null)
                {
                    // Survey items are not tracked here; only standalone dialogues send a view
                    // event to analytics.
                    if (!listItems.IsPartOfSurvey)
                    {
                        AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Answered");
                    }
                    ResponseCode = listItems.Code;
                    EnableClientShowResults = listItems.EnableClientShowResults;
                    txtDialogTitle.Text = listItems.Title;
                    txtDialogIcon.ContentDescription = listItems.Title;
                    txtDialogTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtDialogIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                    // Display metrics feed the tablet check, which picks one of the two title
                    // sizing paths below.
                    DisplayMetrics display = ctx.Resources.DisplayMetrics;
                    if (!Util.IsTablet(ctx, display))
                    {
                        // Posted so the sizing runs after the title has been laid out with its
                        // text, once TextView measurements are available.
                        txtDialogTitle.Post(new Action(() =>
                        {

                            // Counts characters of the trimmed title with newlines removed; the
                            // same cleaned string is then split on single spaces to count words.
                            String trimmedTitle = txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
                            int charCount = trimmedTitle.Length;

                            string titleToSplit = txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
                            // string[] returns each words as an array
                            string[] wordsarr = titleToSplit.Split(new char[] { ' ' });


                            float getDeviceResolution = base.Resources.DisplayMetrics.Density;
                            float getFontSizeOfDevice = base.Resources.Configuration.FontScale;
                            int lines = txtDialogTitle.LineCount;


                            // Short titles get a fixed size. Example: a 20-character title gets
                            // 33dip and 25px top padding on the icon, or 28dip and 18px when the
                            // screen density is at most 2.0.
                            if (charCount <= 25)
                            {
                                txtDialogTitle.SetTextSize(ComplexUnitType.Dip, 33);
                                txtDialogIcon.SetPadding(0, 25, 0, 0);

                                if (getDeviceResolution <= 2.0)
                                {
                                    txtDialogTitle.SetTextSize(ComplexUnitType.Dip, 28);
                                    txtDialogIcon.SetPadding(0, 18, 0, 0);
                                }
                            }
                            else if (wordsarr.Length <= 15 && wordsarr.Length > 5)
                            {
                                TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);
                                txtDialogIcon.SetPadding(0, 17, 0, 0);

                                if (getDeviceResolution <= 2.0)
                                {

                                    txtDialogIcon.SetPadding(0, 13, 0, 0);
                                }


                            }
                            else
                            {
                                TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            }



                        }));
                    }

                    // On tablets the title auto-sizes between 20 and 35dip in steps of 3 instead
                    // of the phone rules above.
                    if (Util.IsTablet(ctx, display))
                    {

                        TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, (int)ComplexUnitType.Dip);

                    }


                    // Each CRLF or LF becomes two break tags, and four in a row are then cut back
                    // to two. Example: "A\n\nB" becomes "A<br><br><br><br>B" and then
                    // "A<br><br>B".
                    description = (listItems.Description ?? string.Empty).Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                    description = description.Replace("<br><br><br><br>", "<br><br>");
                    // A respond-once item that already has an answer shows it read-only in grey,
                    // hides the send side and shows the "my response" label.
                    if (listItems.IsRespondOnlyOnce && !string.IsNullOrEmpty(listItems.TextAnswer))
                    {
                        txtAnswer.Text = listItems.TextAnswer.ToString();
                        txtAnswer.SetBackgroundResource(Resource.Drawable.unselected);
                        txtAnswer.SetPadding(0, 13, 0, 0);
                        txtAnswer.SetTextColor(Color.ParseColor("#666666"));
                        txtAnswer.Enabled = false;
                        txtAnswer.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                        mRelNext.Visibility = ViewStates.Gone;
                        mTxtMyResponse.Visibility = ViewStates.Visible;

                    }
                    else
                    {
                        txtAnswer.Enabled = true;
                        mRelNext.Visibility = ViewStates.Visible;
                        txtAnswer.SetBackgroundResource(Resource.Drawable.selector_fblogin_txt);
                        mTxtMyResponse.Visibility = ViewStates.Gone;
                    }

                    // A questionnaire item whose survey is not yet answered is made editable
                    // again, overriding the respond-once lock set just above; this is why the
                    // order of these two blocks matters.
                    if (listItems.ParentQuestionnaireId > 0 && !(SurveyUtility.CheckIfSurveyAnswered()))
                    {
                        txtAnswer.Enabled = true;

                        txtAnswer.SetBackgroundResource(Resource.Drawable.selector_fblogin_txt);
                        mTxtMyResponse.Visibility = ViewStates.Gone;
                        txtAnswer.SetPadding(10, 10, 10, 10);
                        txtAnswer.SetTextColor(Resources.GetColor(Resource.Color.black));
                    }
                    // Both the description and anonymous label are toggled straight from the
                    // record.
                    txtDescription.Visibility = string.IsNullOrEmpty(listItems.Description) ? ViewStates.Gone : ViewStates.Visible;
                    mTxtAnonymous.Visibility = listItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;
                    bool HasDescription = !string.IsNullOrEmpty(listItems.Description);
                    // With no thumbnail URL both the image and its icon are hidden, which also
                    // makes applyFlowText take the path without an image.
                    if (string.IsNullOrEmpty(listItems.ThumbnailUrl))
                    {

                        imgThumbUrl.Visibility = ViewStates.Gone;
                        txtThumbIcon.Visibility = ViewStates.Gone;

                    }
                    else
                    {
                        imgThumbUrl.Visibility = ViewStates.Visible;
                        txtThumbIcon.Visibility = ViewStates.Visible;
                        if (string.IsNullOrEmpty(listItems.ThumbnailUrl))
                        {
                            imgThumbUrl.SetImageResource(Resource.Drawable.speakerPlaceholder);
                        }
                        else
                        {
                            // Loads through the shared cached image loader, showing the speaker
                            // placeholder until the image arrives.
                            MyApp.picassoWithCache.Load(listItems.ThumbnailUrl).Placeholder(Resource.Drawable.speakerPlaceholder).Into(imgThumbUrl);
                        }
                    }
                }

                #region Fonts
                txtHeading.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Bold);
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                #endregion Fonts
                // Top bar colours come from the app-wide theme values in Utils, parsed as colour
                // strings.
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                // Weight 1 and full size; used below so the send side fills the row when the
                // previous side is hidden.
                param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                param.Weight = 1f;
                // Showing results takes precedence: only when it is off does the multiple-response
                // case relabel the button as submissions, and with both off the previous side is
                // removed.
                if (EnableClientShowResults)
                {
                    mRelPrev.Visibility = ViewStates.Visible;
                }
                else if (isMultipleResponse)
                {
                    ViewResponce.Text = Resources.GetString(Resource.String.DialogSubmissions);
                    mRelPrev.Visibility = ViewStates.Visible;
                }
                else
                {
                    mRelPrev.Visibility = ViewStates.Gone;
                    mRelNext.LayoutParameters = param;
                }
                // With neither description nor thumbnail the answer box takes the full parent
                // size.
                if (string.IsNullOrEmpty(listItems.Description) && string.IsNullOrEmpty(listItems.ThumbnailUrl))
                {
                    LinearLayout.LayoutParams paramAnswer = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    txtAnswer.LayoutParameters = paramAnswer;
                }

                // Posted so the description's line count is known. Example: 8 lines on a phone
                // gives the answer box a minimum height and a 50 top margin when still editable;
                // 14 lines clamps the text to 11 with an end ellipsis.
                txtDescription.Post(() =>
                {
                    int line = ((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount;

                    // On tablets this runs whatever the line count; an 11-line description on a
                    // phone matches neither branch.
                    if (line <= 10 || Util.IsTablet(ctx))
                    {
                        LinearLayout.LayoutParams paramAnswer = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                        // The 50 top margin is only added while the answer is still editable, i.e.
                        // not a respond-once item with a saved answer.
                        if (!listItems.IsRespondOnlyOnce || string.IsNullOrEmpty(listItems.TextAnswer))
                            paramAnswer.SetMargins(0, 50, 0, 0);
                        txtAnswer.LayoutParameters = paramAnswer;
                        int h = (int)Resources.GetDimension(Resource.Dimension.rating_bar_six_hundred);

                        txtAnswer.SetMinHeight(h);
                    }

                    if (line > 11)
                    {
                        EllipsizeTextView textView = (EllipsizeTextView)txtDescription.GetChildAt(0);
                        textView.SetMaxLines(11);
                        textView.Ellipsize = TextUtils.TruncateAt.End;

                    }

                });
                // Opens ImageUrl, not ThumbnailUrl, in an external viewer through ACTION_VIEW with
                // an image MIME type.
                imgThumbUrl.Click += (object sender, EventArgs e) =>
                {
                    Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
                    Android.Net.Uri uri = Android.Net.Uri.Parse(listItems.ImageUrl);
                    intent.SetDataAndType(uri, "image/*");
                    StartActivity(intent);
                    ctx.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_top_down);
                };

                // Fetches responses only when the active network reports connected; otherwise
                // shows the connection error toast.
                ViewResponce.Click += (object sender, EventArgs e) =>
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                    if (activeConnection != null && activeConnection.IsConnected)
                    {
                        ViewTextDialogResponce();
                    }
                    else
                    {
                        Toast.MakeText(ctx, Resources.GetString(Resource.String.internet_connection_error), ToastLength.Short).Show();
                    }
                };
                // Whitespace-only answers are refused with a prompt toast before the connectivity
                // check and the send.
                SendResponce.Click += (object sender, EventArgs e) =>
                {
                    if (!string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                        NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                        if (activeConnection != null && activeConnection.IsConnected)
                        {
                            SendTextDialogResponce();
                        }
                        else
                        {
                            Toast.MakeText(ctx, Resources.GetString(Resource.String.internet_connection_error), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(ctx, Resources.GetString(Resource.String.answer_action_notification), ToastLength.Short).Show();
                    }
                };
                // Before leaving, saves the current text as a draft answer; any non-empty text,
                // even spaces only, is saved.
                txtBackIcon.Click += (object sender, EventArgs e) =>
                {
                    if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text);

                    }
                    ctx.OnBackPressed();
                };

                // Registers the keyboard listener with the views it resizes; it also receives the
                // description text and its current line count.
                MainLayout.ViewTreeObserver.AddOnGlobalLayoutListener(new FragmentTextActionGlobalLayoutListener(this, ctx, listItems.Description, imgThumbUrl,MainLayout, RelativeTopNav, mScrollAction, mLinBottom, txtDescription, ((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount));



                // Questionnaire items use a split bottom bar with previous and next halves of
                // weight 0.5 and a counter in the header.
                if (listItems.ParentQuestionnaireId > 0)
                {
                    mTxtSurveyOrderId.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Visibility = ViewStates.Visible;
                    // IndentityId is zero-based. Example: IndentityId 2 in a list of 5 shows "3"
                    // and " / 5".
                    mTxtSurveyCounter.Text = " / " + SurveyUtility.surveyList.Count.ToString();
                    mTxtSurveyOrderId.Text = (listItems.IndentityId + 1).ToString() ?? "";
                    mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                    mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                    mTxtSurveyCounter.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    mTxtSurveyOrderId.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    LinearLayout.LayoutParams paramSurvey = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    paramSurvey.Weight = .5f;
                    mLinBottom.Visibility = ViewStates.Visible;
                    mRelNext.Visibility = ViewStates.Visible;
                    mRelPrev.Visibility = ViewStates.Visible;
                    mBtnNextArrow.Visibility = ViewStates.Visible;
                    mBtnBackArrow.Visibility = ViewStates.Visible;
                    mRelNext.LayoutParameters = paramSurvey;
                    mRelPrev.LayoutParameters = paramSurvey;
                    SendResponce.Text = Resources.GetString(Resource.String.next);
                    ViewResponce.Text = Resources.GetString(Resource.String.previous);
                    // In survey mode the bottom controls report taps to this fragment's OnClick.
                    SendResponce.SetOnClickListener(this);
                    ViewResponce.SetOnClickListener(this);
                    mBtnNextArrow.SetOnClickListener(this);
                    mBtnBackArrow.SetOnClickListener(this);
                    // The first question has nothing before it, so the previous side and back
                    // arrow are hidden.
                    if (listItems.IndentityId == 0)
                    {
                        mRelPrev.Visibility = ViewStates.Gone;
                        mBtnBackArrow.Visibility = ViewStates.Gone;

                    }

                    // Example: with 5 survey items, IndentityId 4 meets 4 >= 4, so the button
                    // reads submit and the next arrow is hidden; a respond-once survey already
                    // answered hides the send side as well.
                    if (listItems.IndentityId >= SurveyUtility.surveyList.Count - 1)
                    {
                        isLastItem = true;
                        SendResponce.Text = Resources.GetString(Resource.String.submit);
                        mBtnNextArrow.Visibility = ViewStates.Gone;
                        if (listItems.IsRespondOnlyOnce && SurveyUtility.CheckIfSurveyAnswered())
                            mRelNext.Visibility = ViewStates.Gone;

                    }
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }


            // Set after the try block, so it is set even when setup failed.
            DialogActivity.isBackFromDialogue = true;
            imm = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);

            // Standalone multiple-response items open with an empty box; every other loaded item
            // shows its stored answer, which may be null.
            if (listItems != null && isMultipleResponse && listItems.ParentQuestionnaireId == 0)
            {
                txtAnswer.Text = string.Empty;
            }
            else if (listItems != null)
            {
                txtAnswer.Text = listItems.TextAnswer;
            }
            // Registered last, after the description view has been fully configured.
            txtDescription.SetOnExpandStateChangeListener(this);
            return view;


        }
        /// <summary>
        /// Shows the access-code overlay over the content. It returns early when the record has no
        /// code, when codeStatusDict has no entry for this NotificationId, or when that entry is
        /// already true; only a stored false shows the overlay.
        /// </summary>
        public void DisplayAccesCodeScreen()
        {
            try
            {
                if (string.IsNullOrEmpty(listItems.Code))
                    return;
                if (!DialoguesDetailActivity.codeStatusDict.ContainsKey(NotificationId) || DialoguesDetailActivity.codeStatusDict[NotificationId])
                    return;
                LayoutInflater inflater = LayoutInflater;
                codeView = inflater.Inflate(Resource.Layout.questionnaire_access_code, null, false);
                Button mBtnCodeSend = codeView.FindViewById<Button>(Resource.Id.mBtnCodeSend);
                // Only the first call binds mEdtCode; Code_SendBtn_Click reads this field to get
                // the entered code.
                if (mEdtCode == null)
                    mEdtCode = codeView.FindViewById<EditText>(Resource.Id.mEdtCode);
                RelativeLayout mRelTopNav = codeView.FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                TextView mTxtBackIcon = codeView.FindViewById<TextView>(Resource.Id.txtBackIcon);
                TextView mTxtHeading = codeView.FindViewById<TextView>(Resource.Id.txtHeading);
                TextView mTxtLockIcon = codeView.FindViewById<TextView>(Resource.Id.mTxtLockIcon);
                TextView mTxtCodeInst = codeView.FindViewById<TextView>(Resource.Id.mTxtCodeInst);
                mEdtCode.SetTextColor(Android.Graphics.Color.Black);

                mTxtBackIcon.Text = "\uf104";
                mTxtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mTxtLockIcon.Text = "\uf023";
                mTxtLockIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mTxtCodeInst.SetTypeface(FontFactory.GetFontLight(ctx), TypefaceStyle.Normal);
                mRelTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                mTxtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                mTxtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                mTxtHeading.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                // Leaving from the overlay saves the draft answer exactly as the main back icon
                // does.
                mTxtBackIcon.Click += (object sender, EventArgs e) =>
                {
                    if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text);

                    }
                    ctx.OnBackPressed();
                };
                mBtnCodeSend.Click += Code_SendBtn_Click;
                // Hides the normal header and adds the overlay, centred, to the main layout
                // beneath the top bar.
                mLinHead.Visibility = ViewStates.Gone;
                RelativeTopNav.Visibility = ViewStates.Visible;
                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                param.Gravity = GravityFlags.Center;
                codeView.LayoutParameters = param;
                MainLayout.AddView(codeView);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Compares the entered text with the record's code as an exact, case-sensitive string
        /// match.
        /// </summary>
        private void Code_SendBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(mEdtCode.Text.ToString()))
                {
                    if (mEdtCode.Text.ToString() == listItems.Code)
                    {
                        // Marks this NotificationId unlocked, so later calls to
                        // DisplayAccesCodeScreen return early, then removes the overlay and hides
                        // the keyboard.
                        DialoguesDetailActivity.codeStatusDict[NotificationId] = true;
                        MainLayout.RemoveView(codeView);
                        mLinHead.Visibility = ViewStates.Visible;
                        InputMethodManager inputMethodManager = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
                        inputMethodManager.HideSoftInputFromWindow(ctx.Window.DecorView.RootView.WindowToken, 0);
                    }
                    else
                    {
                        // A wrong code shows an error and clears the field; an empty field shows
                        // the length message instead.
                        Toast.MakeText(ctx, Resource.String.mTxtCodeIncorrect, ToastLength.Long).Show();
                        mEdtCode.Text = string.Empty;
                    }
                }
                else
                    Toast.MakeText(ctx, Resource.String.login_validation_message_length, ToastLength.Long).Show();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Saves the draft, then chooses one of four paths from isMultipleResponse and
        /// EnableClientShowResults; each path asks the API for a response page and opens
        /// DialogViewResponceActivity with it, dismissing the progress HUD on error.
        /// </summary>
        public void ViewTextDialogResponce()
        {

            CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.press_back_to_EventHome));
            try
            {
                if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                {
                    SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text);

                }
                string allresp = "";
                string myresp = "";
                // With both flags set, two requests run one after the other. Each UI callback is
                // queued on the main thread in order, so allresp is set before the second callback
                // checks both.
                if (isMultipleResponse && listItems.EnableClientShowResults)
                {
                    Task.Run(async () =>
                    {

                        await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.DialogSubmissions)).ContinueWith((t1) =>
                        {
                            ctx.RunOnUiThread(() =>
                            {

                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(ctx, Resources.GetString(Resource.String.error_message), ToastLength.Short).Show();
                                }
                                else
                                {
                                    allresp = t1.Result;
                                }
                            });
                        });
                        await APIClient.getInstance().ViewMyResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.current_user)).ContinueWith((t1) =>
                        {
                            ctx.RunOnUiThread(() =>
                            {

                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(ctx, Resources.GetString(Resource.String.error_message), ToastLength.Short).Show();
                                }
                                else
                                {
                                    myresp = t1.Result;
                                }

                                // The activity opens only when both results are non-empty; if
                                // either failed the HUD was already dismissed with an error toast.
                                if (!string.IsNullOrEmpty(allresp) && !string.IsNullOrEmpty(myresp))
                                {
                                    string participantId = Utils.GetMyParticipantId();
                                    // The participant id is appended as an extra query parameter.
                                    // Example: a result R and participant P give
                                    // R&participantId=P.
                                    string textUrl = allresp + "&participantId=" + participantId;
                                    string MyRespUrl = myresp + "&participantId=" + participantId;
                                    Intent intent = new Intent(ctx, typeof(DialogViewResponceActivity));
                                    intent.PutExtra("textUrl", textUrl);
                                    intent.PutExtra("MyRespUrl", MyRespUrl);
                                    intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                    intent.PutExtra("title", listItems.Title);
                                    intent.PutExtra("isAnonymous", listItems.EnableResponseAnonymously);
                                    intent.PutExtra("isMultiple", isMultipleResponse);
                                    intent.PutExtra("CanSeeResp", listItems.EnableClientShowResults);
                                    StartActivity(intent);
                                    ctx.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_top_down);
                                    CustomAndHudDialog.Shared.Dismiss();
                                }
                            });
                        });


                    });
                }
                else if (isMultipleResponse && !listItems.EnableClientShowResults)
                {
                    Task.Run(async () =>
                    {

                        await APIClient.getInstance().ViewMyResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.current_user)).ContinueWith((t1) =>
                        {
                            ctx.RunOnUiThread(() =>
                            {

                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(ctx, Resources.GetString(Resource.String.error_message), ToastLength.Short).Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    string participantId = Utils.GetMyParticipantId();
                                    string MyRespUrl = t1.Result;
                                    Intent intent = new Intent(ctx, typeof(DialogViewResponceActivity));
                                    intent.PutExtra("textUrl", MyRespUrl);
                                    intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                    intent.PutExtra("title", listItems.Title);
                                    intent.PutExtra("isAnonymous", listItems.EnableResponseAnonymously);
                                    intent.PutExtra("isMultiple", isMultipleResponse);
                                    intent.PutExtra("CanSeeResp", listItems.EnableClientShowResults);
                                    StartActivity(intent);
                                    ctx.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_top_down);
                                }
                            });
                        });


                    });
                }
                else if (!isMultipleResponse && listItems.EnableClientShowResults)
                {
                    Task.Run(async () =>
                    {

                        await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.DialogSubmissions)).ContinueWith((t1) =>
                        {
                            ctx.RunOnUiThread(() =>
                            {

                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(ctx, Resources.GetString(Resource.String.error_message), ToastLength.Short).Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    string participantId = Utils.GetMyParticipantId();
                                    string textUrl = t1.Result;
                                    Intent intent = new Intent(ctx, typeof(DialogViewResponceActivity));
                                    intent.PutExtra("textUrl", textUrl);
                                    intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                    intent.PutExtra("title", listItems.Title);
                                    intent.PutExtra("isAnonymous", listItems.EnableResponseAnonymously);
                                    intent.PutExtra("isMultiple", isMultipleResponse);
                                    intent.PutExtra("CanSeeResp", listItems.EnableClientShowResults);
                                    StartActivity(intent);
                                    ctx.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_top_down);
                                }
                            });
                        });

                    });

                }
                else
                {
                    Task.Run(async () =>
                    {

                        await APIClient.getInstance().ViewMyResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.current_user)).ContinueWith((t1) =>
                        {
                            ctx.RunOnUiThread(() =>
                            {

                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(ctx, Resources.GetString(Resource.String.error_message), ToastLength.Short).Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    string participantId = Utils.GetMyParticipantId();
                                    string textUrl = t1.Result + "&participantId=" + participantId;
                                    Intent intent = new Intent(ctx, typeof(DialogViewResponceActivity));
                                    intent.PutExtra("textUrl", textUrl);
                                    intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                    intent.PutExtra("title", listItems.Title);
                                    intent.PutExtra("isAnonymous", listItems.EnableResponseAnonymously);
                                    intent.PutExtra("isMultiple", isMultipleResponse);
                                    intent.PutExtra("CanSeeResp", listItems.EnableClientShowResults);
                                    StartActivity(intent);
                                    ctx.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_top_down);
                                }
                            });
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Lays out the description text: beside the thumbnail when both a thumbnail and a
        /// description exist, or full width otherwise. It then enables auto-linking and sets the
        /// HTML from the record's raw Description. It is called from OnResume and from the keyboard
        /// listener once the keyboard closes.
        /// </summary>
        public void applyFlowText()
        {
            try
            {
                // The RightOf rule places the description next to the thumbnail, and the image and
                // icon are brought to the front so the flowed text cannot cover them.
                if (!string.IsNullOrEmpty(listItems.ThumbnailUrl) && !string.IsNullOrEmpty(listItems.Description))
                {
                    Android.Views.Display display = ctx.WindowManager.DefaultDisplay;
                    txtDescription.Text = "";
                    ((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).AddRule(LayoutRules.RightOf, Resource.Id.imgThumbUrl);
                    FlowTextHelper helper = new FlowTextHelper(ctx);
                    helper.tryFlowText(this, description, imgThumbUrl, txtDescription, display, 12);
                    imgThumbUrl.BringToFront();
                    txtThumbIcon.BringToFront();
                }
                else
                {
                    Android.Views.Display display = ctx.WindowManager.DefaultDisplay;
                    FlowTextHelper helper = new FlowTextHelper(ctx);
                    helper.tryFlowTextWithoutImage(this, description, imgThumbUrl, txtDescription, display, 20);
                }
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.All;
                // Util.SetTextViewHTML receives listItems.Description as stored, not the
                // break-converted description field used by the flow helper.
                if (!string.IsNullOrEmpty(listItems.Description))
                    Util.SetTextViewHTML((EllipsizeTextView)txtDescription.GetChildAt(0), ctx, listItems.Description);
            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Saves the answer locally, posts it, and on "success" saves it again, applies the
        /// respond-once lock, awards gamification points, shows the thank-you dialog and posts user
        /// state; any other result shows the error dialog.
        /// </summary>
        public void SendTextDialogResponce()
        {
            CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.press_back_to_EventHome));
            try
            {
                // Saved before the network call so the typed text is kept locally whatever the
                // post returns.
                SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text);
                Task.Run(async () =>
                {

                    await APIClient.getInstance().PostTextFeedback(AuthToken, NotificationId, txtAnswer.Text).ContinueWith((t1) =>
                    {
                        ctx.RunOnUiThread(() =>
                        {

                            if (t1.Result == "success")
                            {
                                SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text.ToString());
                                // Same lock as in OnCreateView: respond-once items become
                                // read-only with the send side hidden; otherwise the box stays
                                // editable.
                                if (listItems.IsRespondOnlyOnce)
                                {
                                    txtAnswer.Text = txtAnswer.Text.ToString();
                                    txtAnswer.SetBackgroundResource(Resource.Drawable.unselected);
                                    txtAnswer.SetPadding(0, 13, 0, 0);
                                    txtAnswer.SetTextColor(Color.ParseColor("#666666"));
                                    txtAnswer.Enabled = false;
                                    txtAnswer.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                                    mRelNext.Visibility = ViewStates.Gone;
                                    mTxtMyResponse.Visibility = ViewStates.Visible;

                                }
                                else
                                {
                                    txtAnswer.Enabled = true;
                                    mRelNext.Visibility = ViewStates.Visible;
                                    txtAnswer.SetBackgroundResource(Resource.Drawable.selector_fblogin_txt);
                                    mTxtMyResponse.Visibility = ViewStates.Gone;
                                }



                                #region Gamification
                                // Points for answering a dialogue are saved against the event with
                                // the notification id as text, and the rewards toast appears when
                                // a threshold is reached.
                                bool isGamificationEnabled = GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId);
                                if (isGamificationEnabled)
                                {
                                    GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerDialogue, GlobleEventId, Convert.ToString(NotificationId), true);
                                    if (GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
                                    {
                                        CustomToastMessageRewards.DisplayRewardsToast(ctx);
                                    }
                                }
                                #endregion
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.success_message), HandleClicked);
                                // Multiple-response items are cleared after a successful send so
                                // the next answer starts empty.
                                if (isMultipleResponse)
                                {
                                    txtAnswer.Text = string.Empty;
                                }

                                // A new state manager is built for each successful send and posts
                                // the user state for this event.
                                var stateManagerParams = new StateManagerParams(new Core.HelperClasses.UserStateAPI.UserStateLocalDB(), APIClient.UserStateBaseUrl, APIClient.hashKey);
                                IUserStateManagement stateManger = new StateManager(stateManagerParams);
                                stateManger.PostStateEntityToServer(AuthToken, Convert.ToInt32(GlobleEventId));
                            }
                            else if (t1.Result == "failed" || t1.Result == "retry")
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.error_message_dialog), HandleClicked);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.error_message_dialog), HandleClicked);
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



        public override void OnStart()
        {
            base.OnStart();

        }

        /// <summary>
        /// Re-flows the description each time the fragment resumes, including after returning from
        /// the response or image viewers.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            applyFlowText();
        }



        /// <summary>
        /// Callback handed to DialogHelper.ShowSuccessMsg; the dialog's result is not acted on
        /// here.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
        }

        /// <summary>
        /// Mirrors the expand toggle: collapsed clamps the text to 11 lines with an end ellipsis,
        /// expanded removes the limit, and the toggle's accessibility label is switched to match.
        /// </summary>
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            try
            {
                // Stored in the static flag so the keyboard listener can collapse the text before
                // shrinking the layout.
                isTextExpanded = isExpanded;
                if (isExpanded == false)
                {
                    mImgExpColp.ContentDescription = Resources.GetString(Resource.String.action_Expand);
                    mTxtDec.SetMaxLines(11);
                    mTxtDec.Ellipsize = TextUtils.TruncateAt.End;
                }
                else
                {
                    mImgExpColp.ContentDescription = Resources.GetString(Resource.String.action_collapse);
                    mTxtDec.SetMaxLines(int.MaxValue);
                    mTxtDec.Ellipsize = null;
                }
                if (isExpanded)
                {
                    // When expanded, the container's height is set to the sum of the text child's
                    // and the toggle child's layout heights.
                    txtDescription.LayoutParameters.Height = mTxtDec.LayoutParameters.Height
                       + txtDescription.GetChildAt(1).LayoutParameters.Height;


                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// A true click closes the host activity with the hide and slide-down animation.
        /// </summary>
        public void HandleSurveyClicked(bool isClick)
        {
            if (isClick)
            {
                ctx.Finish();
                ctx.OverridePendingTransition(Resource.Animation.hide, Resource.Animation.slide_bottom_down);
            }
        }

        /// <summary>
        /// Watches global layout passes to detect the soft keyboard and resizes the top bar, scroll
        /// area and bottom bar to match.
        /// </summary>
        public class FragmentTextActionGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            LinearLayout MainLayout, TopNavLin;
            ScrollView mSc;
            LinearLayout mLinBtm;
            bool isDone;
            ExpandableTextView txtDescription;
            Context ctx;
            string Text;
            ImageView mImgThumb;
            int? left;
            bool todoImg;
            AndroidX.Fragment.App.Fragment mFragment;
            /// <summary>
            /// Text, mImgThumb and _left are stored here; _left goes into the left field.
            /// </summary>
            public FragmentTextActionGlobalLayoutListener(AndroidX.Fragment.App.Fragment mFragment, Context ctx, string Text, ImageView mImgThumb, LinearLayout MainLayout, LinearLayout TopNavLin, ScrollView mSc, LinearLayout mLinBtm, ExpandableTextView txtDescription, int? _left)
            {
                this.MainLayout = MainLayout;
                this.TopNavLin = TopNavLin;
                this.mSc = mSc;
                this.mLinBtm = mLinBtm;
                this.txtDescription = txtDescription;
                this.Text = Text;
                this.ctx = ctx;
                this.mImgThumb = mImgThumb;
                this.left = _left;
                this.mFragment = mFragment;
            }

            /// <summary>
            /// Leaves ctx, Text and mImgThumb null, so with this constructor the re-flow after the
            /// keyboard closes never runs.
            /// </summary>
            public FragmentTextActionGlobalLayoutListener(AndroidX.Fragment.App.Fragment mFragment, Context ctx, LinearLayout MainLayout, LinearLayout TopNavLin, ScrollView mSc, LinearLayout mLinBtm, ExpandableTextView txtDescription)
            {
                this.MainLayout = MainLayout;
                this.TopNavLin = TopNavLin;
                this.mSc = mSc;
                this.mLinBtm = mLinBtm;
                this.txtDescription = txtDescription;
                this.mFragment = mFragment;
            }
            /// <summary>
            /// Treats the keyboard as open when the area hidden below the visible frame exceeds 15%
            /// of the root height. Example: root 2000 and frame bottom 1200 give 800 &gt; 300,
            /// open; bottom 1900 gives 100, closed.
            /// </summary>
            public void OnGlobalLayout()
            {
                try
                {
                    Rect rect = new Rect();
                    MainLayout.GetWindowVisibleDisplayFrame(rect);
                    int screenHeight = MainLayout.RootView.Height;
                    int keypadHeight = screenHeight - rect.Bottom;
                    if (keypadHeight > screenHeight * 0.15)
                    {
                        if (!isDone)
                        {
                            // An expanded description is collapsed first by clicking the toggle,
                            // the second child of the text view's parent.
                            if (DialogTextActionFragment.isTextExpanded)
                            {
                                ((LinearLayout)txtDescription.GetChildAt(0).Parent).GetChildAt(1).PerformClick();
                            }
                            // While typing, the top bar gets weight 0.97, the scroll area weight 1
                            // with a 20 bottom margin, and the bottom bar is hidden.
                            LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 0.97f);
                            TopNavLin.LayoutParameters = param;

                            LinearLayout.LayoutParams paramSc = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 1f);
                            paramSc.SetMargins(0, 0, 0, 20);
                            mSc.LayoutParameters = paramSc;
                            mLinBtm.Visibility = ViewStates.Gone;
                            isDone = true;
                            todoImg = true;
                        }


                    }
                    else
                    {
                        // With the keyboard closed, weights 2.7 and 6.3 are restored on every
                        // layout pass, since this branch is not guarded by isDone.
                        LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 2.7f);
                        TopNavLin.LayoutParameters = param;

                        LinearLayout.LayoutParams paramSc = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 6.3f);
                        paramSc.SetMargins(0, 0, 0, 0);
                        mSc.LayoutParameters = paramSc;

                        mLinBtm.Visibility = ViewStates.Visible;

                        // Re-flows only once after a keyboard session, and only when a thumbnail
                        // view and description text were given.
                        if (mImgThumb != null && !string.IsNullOrEmpty(Text) && todoImg)
                        {
                            ((DialogTextActionFragment)mFragment).applyFlowText();
                            todoImg = false;
                        }

                        // Cleared so the next keyboard opening applies the compact layout again.
                        isDone = false;
                    }
                }
                catch (Exception ex)
                {

                }

            }
        }

        public async void OnClick(View v)
        {
            try
            {
                switch (v.Id)
                {
                    case Resource.Id.SendResponce:
                        {


                            break;
                        }
                    case Resource.Id.ViewResponce:
                        {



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
