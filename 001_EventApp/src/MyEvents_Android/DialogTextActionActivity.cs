/*
 * Shows one text-answer dialogue, loaded from the local SQL store by the NotificationId intent
 * extra, and lets the user type a reply that is either posted on its own or, when the dialogue
 * belongs to a questionnaire, collected step by step through a survey. OnCreate reads the app id,
 * token and event id from secure storage, binds and styles the views from the dialogue's flags and
 * wires the click handlers; OnResume then lays out the description through applyFlowText.
 * Standalone replies go through SendTextDialogResponce and result pages through
 * ViewTextDialogResponce, while survey taps reach OnClick, which calls Next or Previous and at the
 * end posts the answers gathered in DialogActivity.surveyResponseList. A nested global layout
 * listener watches the visible window height to rearrange the screen while the soft keyboard is
 * up, and shares the static isTextExpanded flag with the expand callback.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Text;
using EventApp.Models;
using AndroidX.AppCompat.App;
using Com.MS.Square.Android.Expandabletextview;
using static Android.Views.ViewTreeObserver;
using EventApp.HelperClasses;
using EventApp.CustomAndHud;
using System.Collections.Generic;
using Color = Android.Graphics.Color;
using Android.Util;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Model;
using System.Linq;
using EventApp.Core.HelperClasses;
using UserStateManagement.Standard.Model;
using DialogueResponse = EventApp.Core.Model.DialogueResponse;
using UserStateManagement.Standard.Helpers;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Core.Gamification;
using EventApp.CustomView.RewardsToastMessages;

namespace EventApp
{
    /// <summary>
    /// Locks the screen to portrait and uses AdjustResize, so the window shrinks when the soft
    /// keyboard opens; TextActionGlobalLayoutListener depends on that shrink to tell whether the
    /// keyboard is showing. The class is its own expand listener for the description and its own
    /// click listener for the survey navigation buttons.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, Theme = "@style/Theme.MyAppTheme")]

    public class DialogTextActionActivity : AppCompatActivity, ExpandableTextView.IOnExpandStateChangeListener, View.IOnClickListener
    {
        TextView txtThumbIcon, txtDialogTitle, txtDialogIcon, ViewResponce, SendResponce, txtBackIcon, txtHeading;
        ExpandableTextView txtDescription;
        EditText txtAnswer;
        ImageView imgThumbUrl;
        LinearLayout MainLayout, RelativeTopNav;
        /// <summary>
        /// Dialogue row for NotificationId, read from the local database in OnCreate; nearly every
        /// handler reads its flags, so the screen does not stay open without it.
        /// </summary>
        Dialogue listItems;
        /// <summary>
        /// Icon glyph text taken from the intent, shown in the header and passed on to the response
        /// viewer.
        /// </summary>
        string DialogTextIcon;
        string ResponseCode;
        /// <summary>
        /// Token from secure storage, sent with every API call made from this screen.
        /// </summary>
        string AuthToken;
        /// <summary>
        /// Copied from the dialogue; together with isMultipleResponse it decides whether the
        /// lower-left button is shown and which result URLs ViewTextDialogResponce fetches.
        /// </summary>
        bool EnableClientShowResults;
        int NotificationId;
        TextView mTxtAnonymous;
        TextView mTxtMyResponse;
        LinearLayout mLinBottom;
        private ScrollView mScrollAction;
        InputMethodManager imm;
        /// <summary>
        /// Set from the isMultiple intent extra; when true outside a survey, the answer box starts
        /// empty and is cleared again after each successful send, so every reply is typed fresh.
        /// </summary>
        private bool isMultipleResponse;
        LinearLayout mLinList;
        /// <summary>
        /// Static so the nested layout listener, which has no reference to this instance, can tell
        /// whether the description is expanded; written only by OnExpandStateChanged.
        /// </summary>
        static bool isTextExpanded;
        /// <summary>
        /// Description rewritten with HTML line breaks in OnCreate and fed to the flow text helper
        /// in applyFlowText.
        /// </summary>
        private string description;
        /// <summary>
        /// True when this survey item is the last one in SurveyUtility.surveyList; Next then
        /// submits the whole survey instead of moving on.
        /// </summary>
        bool isLastItem;
        TextView mTxtSurveyCounter, mTxtSurveyOrderId;
        Button mBtnNextArrow, mBtnBackArrow;
        RelativeLayout mRelNext, mRelPrev;
        /// <summary>
        /// Event id read from secure storage, used for gamification points and the user state
        /// upload after a survey is sent; a missing value converts to 0.
        /// </summary>
        int GlobleEventId;
        private ImageButton mImgExpColp;
        private int AppId;
        /// <summary>
        /// async void: the layout is inflated before the first await, but views are bound only
        /// after secure storage answers. Any exception in the try, such as a non-numeric string
        /// extra, is shown as a toast and the method carries on to the checks after the block.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Window features have to be requested before SetContentView, so this comes first.
            RequestWindowFeature(WindowFeatures.NoTitle);

            // Runs before SetContentView so the capped font scale is already in the resources when
            // the layout is inflated.
            SetTabletFontScaling();

            SetContentView(Resource.Layout.Template_TextActionDialog);
            Util.StatusBarColor(this);
            try
            {
                // Every stored value is keyed per app through GetFormattedAppString, so the app id
                // has to be read before the token and event id.
                var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AppId = appId;
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));
                var globleEvent= await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));
                // Convert.ToInt32 turns a null string into 0 and throws on non-numeric text, which
                // lands in the catch below.
                GlobleEventId = Convert.ToInt32(globleEvent);
                NotificationId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                DialogTextIcon = Intent.GetStringExtra("DialogTextIcon");
                isMultipleResponse = Intent.GetBooleanExtra("isMultiple", false);
                // Marks the notification read as soon as the screen opens, before the dialogue row
                // is even loaded.
                SQLClient.getInstance().updateIsRead(NotificationId);

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                txtThumbIcon = FindViewById<TextView>(Resource.Id.txtThumbIcon);
                txtDialogTitle = FindViewById<TextView>(Resource.Id.txtDialogTitle);
                txtAnswer = FindViewById<EditText>(Resource.Id.txtAnswer);
                txtDialogIcon = FindViewById<TextView>(Resource.Id.txtDialogIcon);
                ViewResponce = FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = FindViewById<TextView>(Resource.Id.SendResponce);
                txtDescription = FindViewById<ExpandableTextView>(Resource.Id.txtDescription);
                imgThumbUrl = FindViewById<ImageView>(Resource.Id.imgThumbUrl);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
                MainLayout = FindViewById<LinearLayout>(Resource.Id.MainLayout);
                mTxtMyResponse = FindViewById<TextView>(Resource.Id.tv_myResponse);
                mTxtAnonymous = FindViewById<TextView>(Resource.Id.tv_anonymousEnable);
                mLinBottom = FindViewById<LinearLayout>(Resource.Id.linBottom);
                mScrollAction = FindViewById<ScrollView>(Resource.Id.scrolldialogact);
                mLinList = FindViewById<LinearLayout>(Resource.Id.linList);
                mTxtSurveyCounter = FindViewById<TextView>(Resource.Id.tv_surveyCounter);
                mTxtSurveyOrderId = FindViewById<TextView>(Resource.Id.tv_surveyOrderId);
                mBtnNextArrow = FindViewById<Button>(Resource.Id.btn_nextarrow);
                mBtnBackArrow = FindViewById<Button>(Resource.Id.btn_previousarrow);
                mRelNext = FindViewById<RelativeLayout>(Resource.Id.rl_sendText);
                mRelPrev = FindViewById<RelativeLayout>(Resource.Id.rl_left);
                mImgExpColp = FindViewById<ImageButton>(Resource.Id.imgExpgrCollapse);

                // The arrow buttons get the FontAwesome typeface because their text is set to
                // icon-font code points.
                mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                mBtnNextArrow.Text = "\uF105";
                mBtnBackArrow.Text = "\uF104";

                // Tapping anywhere on the background hides the soft keyboard.
                MainLayout.Click += delegate (object sender, EventArgs e)
                {
                    InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(this.Window.DecorView.RootView.WindowToken, 0);
                };
                txtBackIcon.Text = "\uF104";
                txtThumbIcon.Text = "\uF002";
                txtDialogIcon.Text = DialogTextIcon;

                mTxtAnonymous.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtThumbIcon.SetTextColor(Android.Graphics.Color.Black);

                // A null result means no stored dialogue for this id; the block below is skipped
                // and the screen closes after the try.
                listItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);
                if (listItems != null)
                {
                    // Survey items are not tracked one by one as views; only standalone dialogues
                    // report the view here.
                    if (!listItems.IsPartOfSurvey)
                        AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Answered");
                    ResponseCode = listItems.Code;
                    EnableClientShowResults = listItems.EnableClientShowResults;

                    txtDialogTitle.Text = listItems.Title;
                    txtDialogTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    txtDialogIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                    DisplayMetrics displayMetrics = Resources.DisplayMetrics;
                    bool IsTablet = Util.IsTablet(this, displayMetrics);
                    // On phones the title size is chosen inside Post, after layout, from its
                    // trimmed length and word count. On tablets the else branch lets the title
                    // auto-size uniformly between 20 and 35 dip in 3 dip steps.
                    if (!IsTablet)
                    {

                        txtDialogTitle.Post(() =>
                        {
                            string str = txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
                            int len = str.Length;

                            string[] arr = str.Split(' ');

                            float v = Resources.DisplayMetrics.Density;
                            // Titles of at most 25 characters get a fixed size: 33dip with 25px
                            // icon padding, or 28dip with 18px on screens of density 2.0 or lower.
                            // For example a 12-character title on a density 3.0 phone stays at
                            // 33dip.
                            if (len <= 25)
                            {
                                txtDialogTitle.SetTextSize(ComplexUnitType.Dip, 33);
                                txtDialogIcon.SetPadding(0, 25, 0, 0);


                                if (v <= 2.0)
                                {
                                    txtDialogTitle.SetTextSize(ComplexUnitType.Dip, 28);
                                    txtDialogIcon.SetPadding(0, 18, 0, 0);
                                }
                            }
                            else if (arr.Length <= 15 && arr.Length > 5)
                            {

                                AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                                txtDialogIcon.SetPadding(0, 17, 0, 0);

                                if (v <= 2.0)
                                {
                                    txtDialogIcon.SetPadding(0, 13, 0, 0);
                                }
                            }
                            else
                            {
                                AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                            }
                        });

                    }
                    else if (IsTablet)
                    {
                        //scaling title text
                        AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, (int)Android.Util.ComplexUnitType.Dip);
                    }

                    //get the string from dialog description
                  
                    description = (listItems.Description ?? string.Empty).Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                    // Each newline becomes a double break, CRLF first so it is not converted
                    // twice, and a run of four breaks is cut back to two: "a\n\nb" becomes
                    // "a<br><br><br><br>b" and then "a<br><br>b". A null description becomes
                    // empty.
                    description = description.Replace("<br><br><br><br>", "<br><br>");

                    // A respond-once dialogue that already has an answer shows it read-only: grey
                    // text, checkbox background, disabled box, hidden send area and the
                    // my-response label.
                    if (listItems.IsRespondOnlyOnce && !string.IsNullOrEmpty(listItems.TextAnswer))
                    {
                        txtAnswer.Text = listItems.TextAnswer.ToString();
                        txtAnswer.SetBackgroundResource(Resource.Drawable.chkbox);
                        txtAnswer.SetPadding(0, 13, 0, 0);
                        txtAnswer.SetTextColor(Color.ParseColor("#666666"));
                        txtAnswer.Enabled = false;

                        // Inside an answered survey the locked box shrinks to wrap its text.
                        if (listItems.ParentQuestionnaireId > 0)
                        {
                            if (SurveyUtility.CheckIfSurveyAnswered())
                                txtAnswer.LayoutParameters.Height = LinearLayout.LayoutParams.WrapContent;
                        }
                        mRelNext.Visibility = ViewStates.Gone;
                        mTxtMyResponse.Visibility = ViewStates.Visible;

                    }
                    else
                    {
                        // Otherwise the box stays editable and the send area visible.
                        txtAnswer.Enabled = true;
                        mRelNext.Visibility = ViewStates.Visible;
                        txtAnswer.SetBackgroundResource(Resource.Drawable.textbox_bottomline);
                        mTxtMyResponse.Visibility = ViewStates.Gone;
                    }

                    // An unanswered survey item is always editable, overriding the read-only look
                    // chosen above; the send area is made visible again by the survey block
                    // further down.
                    if ((listItems.ParentQuestionnaireId > 0) && (!SurveyUtility.CheckIfSurveyAnswered()))
                    {
                        txtAnswer.Enabled = true;

                        txtAnswer.SetBackgroundResource(Resource.Drawable.textbox_bottomline);
                        mTxtMyResponse.Visibility = ViewStates.Gone;
                        txtAnswer.SetPadding(10, 10, 10, 10);
                        txtAnswer.SetTextColor(Resources.GetColor(Resource.Color.dimgrey));
                    }


                    // Description and anonymous label are hidden when the description is empty or
                    // the anonymous flag is off.
                    txtDescription.Visibility = string.IsNullOrEmpty(listItems.Description) ? ViewStates.Gone : ViewStates.Visible;
                    mTxtAnonymous.Visibility = listItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;


                    // Without a thumbnail URL both the image and its overlay icon are hidden;
                    // otherwise the image is loaded through the cached Picasso instance with a
                    // placeholder shown until it arrives.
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
                            imgThumbUrl.SetImageResource(Resource.Drawable.thumbnail);
                        }
                        else
                        {
                            MyApp.picassoWithCache.Load(listItems.ThumbnailUrl).Placeholder(Resource.Drawable.thumbnail).Into(imgThumbUrl);
                        }
                    }
                }
               
                // Fonts and top bar colours are applied whether or not a dialogue was found. The
                // description's first child is its inner text view, cast to EllipsizeTextView here
                // and further down.
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Bold);
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);



                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));


                // Full-size layout with weight 1, used only when the lower-left button is hidden
                // so the send area spans the bottom bar on its own.
                LinearLayout.LayoutParams designlayouttextPrev = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                designlayouttextPrev.Weight = 1;
                // The lower-left button opens results when the client may see them; with multiple
                // responses but no visible results it is relabelled with the responder label and
                // still shown.
                if (EnableClientShowResults)
                {
                    mRelPrev.Visibility = ViewStates.Visible;
                }
                else if (isMultipleResponse)
                {
                    ViewResponce.Text = Resources.GetString(Resource.String.ResponderLabel);
                    mRelPrev.Visibility = ViewStates.Visible;
                }
                else
                {
                    mRelPrev.Visibility = ViewStates.Gone;
                    mRelNext.LayoutParameters = designlayouttextPrev;
                }

                // With neither description nor thumbnail, the answer box takes the whole middle
                // area.
                if (string.IsNullOrEmpty(listItems.Description) && string.IsNullOrEmpty(listItems.ThumbnailUrl))
                {
                    LinearLayout.LayoutParams designlayouttext = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                    txtAnswer.LayoutParameters = designlayouttext;
                }

                //redesign if lines are 10 or fewer or on a tablet device
                txtDescription.Post(() =>
                {
                    // Runs after layout so LineCount reflects the wrapped text. At 10 lines or
                    // fewer, or on any tablet, the answer box fills the space with the
                    // txtBoxMinHeight minimum and a 50px top margin, the margin left out when a
                    // locked answer is shown.
                    int lines = ((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount;
                    if (lines <= 10 || Util.IsTablet(this))
                    {
                        LinearLayout.LayoutParams designlayouttext = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                        if (!listItems.IsRespondOnlyOnce || string.IsNullOrEmpty(listItems.TextAnswer))
                            designlayouttext.SetMargins(0, 50, 0, 0);
                        txtAnswer.LayoutParameters = designlayouttext;
                        int minHeight = (int)Resources.GetDimension(Resource.Dimension.txtBoxMinHeight);
                        txtAnswer.SetMinHeight(minHeight);
                    }


                    //Set line count at 11

                    if (lines > 11)
                    {
                        // Descriptions over 11 lines start collapsed at 11 lines with an end
                        // ellipsis, the same limit OnExpandStateChanged restores; exactly 11 lines
                        // matches neither branch and keeps its layout.
                        var descriptionTextView = ((EllipsizeTextView)txtDescription.GetChildAt(0));
                        descriptionTextView.SetMaxLines(11);
                        descriptionTextView.Ellipsize = TextUtils.TruncateAt.End;

                    }
                });

                //For Open Image In Full View with Zomming
                imgThumbUrl.Click += delegate (object sender, EventArgs e)
                {
                    Intent intent = new Intent(Intent.ActionView);
                    Android.Net.Uri data = Android.Net.Uri.Parse(listItems.ImageUrl);
                    intent.SetDataAndType(data, "image/*");
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
                };
                //For View Response
                ViewResponce.Click += delegate (object sender, EventArgs e)
                {
                    // Online means an active network that reports itself connected; otherwise only
                    // a toast is shown and nothing is fetched.
                    NetworkInfo activeConnection = ((ConnectivityManager)GetSystemService(ConnectivityService)).ActiveNetworkInfo;
                    bool isOnline = (activeConnection != null) && activeConnection.IsConnected;

                    if (isOnline)
                    {
                        ViewTextDialogResponce();
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.network_error_string), ToastLength.Short).Show();
                    }
                };

                //For Send Response
                SendResponce.Click += delegate (object sender, EventArgs e)
                {
                    // Blank or whitespace-only answers are refused before any network check.
                    if (!string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        NetworkInfo activeConnection = ((ConnectivityManager)GetSystemService(ConnectivityService)).ActiveNetworkInfo;
                        bool isOnline = (activeConnection != null) && activeConnection.IsConnected;

                        if (isOnline)
                        {
                            SendTextDialogResponce();
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.network_error_string), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        
                        Toast.MakeText(this, Resources.GetString(Resource.String.blank_msg), ToastLength.Short).Show();
                    }
                };

                //For Back
                txtBackIcon.Click += delegate (object sender, EventArgs e)
                {
                    // Leaving by the back icon stores the typed text locally as a draft; the
                    // hardware back key goes straight to OnBackPressed and does not store it.
                    if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text);
                    }
                    OnBackPressed();
                };

                //This for fix bug edittext senresponse when keyboard open and click senresponse not worj properly, Now you can write any big length without scrolling keyboard
                MainLayout.ViewTreeObserver.AddOnGlobalLayoutListener(new TextActionGlobalLayoutListener(this, listItems.Description, imgThumbUrl, MainLayout, RelativeTopNav, mScrollAction, mLinBottom, txtDescription, ((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount));

                // Survey items show their position, so IndentityId 2 in a 5-item survey reads "3"
                // and " / 5", and both bottom buttons become Previous and Next at half weight
                // each, overriding the layout chosen above. The layout listener registered just
                // above gets the raw description and thumbnail so it can rerun applyFlowText after
                // the keyboard closes.
                if (listItems.ParentQuestionnaireId > 0)
                {
                    mTxtSurveyOrderId.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Text = " / " + SurveyUtility.surveyList.Count.ToString();
                    mTxtSurveyOrderId.Text = (listItems.IndentityId + 1).ToString() ?? "";
                    mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                    mTxtSurveyCounter.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    mTxtSurveyOrderId.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                    LinearLayout.LayoutParams designlayoutMiddleLayout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                    designlayoutMiddleLayout.Weight = 0.5f;

                    mLinBottom.Visibility = ViewStates.Visible;
                    mRelNext.Visibility = ViewStates.Visible;
                    mRelPrev.Visibility = ViewStates.Visible;
                    mBtnNextArrow.Visibility = ViewStates.Visible;
                    mBtnBackArrow.Visibility = ViewStates.Visible;
                    mRelNext.LayoutParameters = designlayoutMiddleLayout;
                    mRelPrev.LayoutParameters = designlayoutMiddleLayout;

                    SendResponce.Text = Resources.GetString(Resource.String.surveyRespTextNext);
                    ViewResponce.Text = Resources.GetString(Resource.String.surveyRespTextPrevious);
                    // Android keeps one click listener per view, so these calls take the place of
                    // the Click handlers attached above and send all four buttons to OnClick.
                    SendResponce.SetOnClickListener(this);
                    ViewResponce.SetOnClickListener(this);
                    mBtnNextArrow.SetOnClickListener(this);
                    mBtnBackArrow.SetOnClickListener(this);

                    // The first item has nothing before it, so the Previous area and arrow are
                    // hidden.
                    if (listItems.IndentityId == 0)
                    {
                        mRelPrev.Visibility = ViewStates.Gone;
                        mBtnBackArrow.Visibility = ViewStates.Gone;
                    }
                    // On the last item Next is relabelled Send and submits the survey; a
                    // respond-once survey that was already answered hides it entirely.
                    if (listItems.IndentityId >= SurveyUtility.surveyList.Count - 1)
                    {
                        isLastItem = true;
                        SendResponce.Text = Resources.GetString(Resource.String.surveyRespTextSend);
                        mBtnNextArrow.Visibility = ViewStates.Gone;

                        if (listItems.IsRespondOnlyOnce && SurveyUtility.CheckIfSurveyAnswered())
                        {
                            mRelNext.Visibility = ViewStates.Gone;
                        }
                    }
                }


                // Accessibility text for the description, with the ellipsis stripped from the
                // resource string.
                txtDescription.ContentDescription = Resources.GetString(Resource.String.DescriptionExpandCollapse).Replace("...", "");
            }
            catch (System.Exception ex)
            {
                // Any failure while loading is shown as its raw message; the method continues
                // below.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }


            // Static flag on DialogActivity, set whether or not loading succeeded.
            DialogActivity.isBackFromDialogue = true;
            imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // Finish called from OnCreate skips OnStart and OnResume, so applyFlowText never runs
            // without a dialogue.
            if (listItems == null)
            {
                Finish();
                return;
            }
            // Outside a survey, a multiple-response dialogue always starts blank; every other case
            // restores the stored answer, replacing any text set earlier.
            if (isMultipleResponse && listItems.ParentQuestionnaireId == 0)
            {
                txtAnswer.Text = string.Empty;
            }
            else
                txtAnswer.Text = listItems.TextAnswer;

            // Registered last, after the description's line limit and layout have been set up.
            txtDescription.SetOnExpandStateChangeListener(this);
        }

        /// <summary>
        /// Only for tablets below API 24: a font scale above 1.5 is capped at 1.5 and the scaled
        /// density recomputed, so scale 1.8 at density 2.0 gives scaled density 3.0 instead of 3.6.
        /// useCustomConfig separately caps the scale on every device when the base context is
        /// attached.
        /// </summary>
        private void SetTabletFontScaling()
        {
            var config = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;
            if ((int)global::Android.OS.Build.VERSION.SdkInt < 24 && Util.IsTablet(this))
            {
                if (fontScale > 1.5)
                {
                    config.FontScale = 1.5f;
                    DisplayMetrics metrics = Resources.DisplayMetrics;
                    IWindowManager wm =
                            GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                    wm.DefaultDisplay.GetMetrics(metrics);
                    metrics.ScaledDensity = config.FontScale * metrics.Density;
                    BaseContext.Resources.UpdateConfiguration(config, metrics);
                }
            }
        }
        //For Dislpay Text Responses

        public void ViewTextDialogResponce()
        {
            // Shows a blocking progress HUD, stores any typed text as a draft, then picks one of
            // four fetches by isMultipleResponse and EnableClientShowResults. Each path gets
            // result-page URLs from the API and opens DialogViewResponceActivity with the
            // dialogue's title, icon and flags; an empty URL dismisses the HUD and shows an error
            // toast.
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.please_wait), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
            string allresp = "";
            string myresp = "";
            try
            {
                if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                {
                    SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text);
                }

                // Multiple responses with visible results: fetch both the all-responses and
                // my-responses URLs, append the participant id to each, and pass them as textUrl
                // and MyRespUrl.
                if (isMultipleResponse && listItems.EnableClientShowResults)
                {
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.client_originalid_textdialogs)).ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result) == true)
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.somethingwrong), ToastLength.Short).Show();
                                }
                                else
                                {
                                    allresp = t1.Result;
                                }
                            });
                        });
                        await APIClient.getInstance().ViewMyResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.client_originalid_mytextdialogs)).ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result) == true)
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.somethingwrong), ToastLength.Short).Show();
                                }
                                else
                                {
                                    myresp = t1.Result;
                                }
                            });
                        });
                        // The two results were stored through RunOnUiThread, and this third
                        // UI-thread step opens the viewer only if both are non-empty; a fetch that
                        // came back empty has already dismissed the HUD.
                        RunOnUiThread(() =>
                        {
                            if (!(string.IsNullOrEmpty(allresp) == true) && !(string.IsNullOrEmpty(myresp) == true))
                            {
                                var ParticipantId = Utils.GetMyParticipantId();
                                // The id is appended as an extra query parameter with &, so a
                                // returned URL such as page?x=1 becomes page?x=1&participantId=42.
                                var allrespparticipantid = allresp + "&participantId=" + ParticipantId;
                                var myrespparticipantid = myresp + "&participantId=" + ParticipantId;
                                Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                                intent.PutExtra("textUrl", allrespparticipantid);
                                intent.PutExtra("MyRespUrl", myrespparticipantid);
                                intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                intent.PutExtra("title", listItems.Title);
                                intent.PutExtra("isAnonymous", listItems.EnableResponseAnonymously);
                                intent.PutExtra("isMultiple", isMultipleResponse);
                                intent.PutExtra("CanSeeResp", listItems.EnableClientShowResults);
                                StartActivity(intent);

                                OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        });
                    });
                }
                else if (isMultipleResponse && !listItems.EnableClientShowResults)
                {
                    // Multiple responses without visible results: only the my-responses URL,
                    // passed on as returned, with no participant id appended.
                    Task.Run(async () =>
                    {
                       await APIClient.getInstance().ViewMyResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.client_originalid_mytextdialogs)).ContinueWith(t1 =>
                       {
                           RunOnUiThread(() =>
                           {
                               if (string.IsNullOrEmpty(t1.Result) == true)
                               {
                                   CustomAndHudDialog.Shared.Dismiss();
                                   Toast.MakeText(this, Resources.GetString(Resource.String.somethingwrong), ToastLength.Short).Show();
                               }
                               else
                               {
                                   CustomAndHudDialog.Shared.Dismiss();
                                   var ParticipantId = Utils.GetMyParticipantId();
                                   var ApiString = t1.Result;
                                   Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                                   intent.PutExtra("textUrl", ApiString);
                                   intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                   intent.PutExtra("title", listItems.Title);
                                   intent.PutExtra("isAnonymous", listItems.EnableResponseAnonymously);
                                   intent.PutExtra("isMultiple", isMultipleResponse);
                                   intent.PutExtra("CanSeeResp", listItems.EnableClientShowResults);
                                   StartActivity(intent);
                                   OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
                               }
                           });
                       });
                    });
                }
                else if(!isMultipleResponse && listItems.EnableClientShowResults)
                {
                    // Single response with visible results: only the all-responses URL, also
                    // passed on as returned.
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.client_originalid_textdialogs)).ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result) == true)
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.somethingwrong), ToastLength.Short).Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    var ParticipantId = Utils.GetMyParticipantId();
                                    var ApiString = t1.Result;
                                    Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                                    intent.PutExtra("textUrl", ApiString);
                                    intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                    intent.PutExtra("title", listItems.Title);
                                    intent.PutExtra("isAnonymous", listItems.EnableResponseAnonymously);
                                    intent.PutExtra("isMultiple", isMultipleResponse);
                                    intent.PutExtra("CanSeeResp", listItems.EnableClientShowResults);
                                    StartActivity(intent);
                                    OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
                                }
                            });
                        });
                    });
                }
                else
                {
                    // Neither flag: the my-responses URL with the participant id appended.
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().ViewMyResponses(AuthToken, NotificationId, Resources.GetString(Resource.String.client_originalid_mytextdialogs)).ContinueWith(t1 =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result) == true)
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast.MakeText(this, Resources.GetString(Resource.String.somethingwrong), ToastLength.Short).Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();

                                    var ParticipantId = Utils.GetMyParticipantId();
                                    var ApiString = t1.Result + "&participantId=" + ParticipantId;
                                    Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                                    intent.PutExtra("textUrl", ApiString);
                                    intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                    intent.PutExtra("title", listItems.Title);
                                    intent.PutExtra("isAnonymous", listItems.EnableResponseAnonymously);
                                    intent.PutExtra("isMultiple", isMultipleResponse);
                                    intent.PutExtra("CanSeeResp", listItems.EnableClientShowResults);
                                    StartActivity(intent);

                                    OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);
                                }
                            });
                        });
                    });
                }
            }
            catch (System.Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Lays out the description around the thumbnail when both exist, anchoring it to the right
        /// of the image and calling tryFlowText with the converted description; otherwise
        /// tryFlowTextWithoutImage is used. Runs from OnResume and from the layout listener after
        /// the keyboard closes, so it is applied again to views it has already arranged.
        /// </summary>
        public void applyFlowText()
        {
            if (!string.IsNullOrEmpty(listItems.ThumbnailUrl) && !string.IsNullOrEmpty(listItems.Description))
            {
                Display display = this.WindowManager.DefaultDisplay;
                txtDescription.Text = "";
                ((RelativeLayout.LayoutParams)(txtDescription.LayoutParameters)).AddRule(LayoutRules.ToRightOf, Resource.Id.imgThumbUrl);
                var flow = new FlowTextHelper(this);
                flow.tryFlowText(description, imgThumbUrl, txtDescription, display, 12);
                imgThumbUrl.BringToFront();
                txtThumbIcon.BringToFront();
            }
            else
            {
                Display display = this.WindowManager.DefaultDisplay;
                var flow = new FlowTextHelper(this);
                flow.tryFlowTextWithoutImage(description, imgThumbUrl, txtDescription, display, 20);
            }

            // The overlay icon is raised above the image in both branches.
            txtThumbIcon.BringToFront();
            ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = Android.Text.Util.MatchOptions.All;
            // Links are auto-detected, then the raw description, not the converted one, is
            // rendered as HTML into the inner text view.
            if (!string.IsNullOrEmpty(listItems.Description))
            {
                Util.SetTextViewHTML(((EllipsizeTextView)txtDescription.GetChildAt(0)), this, listItems.Description);
            }
        }

        protected override void OnStart()
        {

            base.OnStart();
        }


        /// <summary>
        /// Saves the answer locally, posts it on a worker thread and handles the reply on the UI
        /// thread. The API result is compared as a plain string: "success" stores the answer again,
        /// locks the box for respond-once dialogues or keeps it open otherwise, and shows the
        /// thank-you dialog; "failed", "retry" and any other value show the same error dialog. The
        /// HUD is dismissed on every path.
        /// </summary>
        public void SendTextDialogResponce()
        {
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.please_wait), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
            try
            {
                SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text);
                Task.Run(async () =>
                {
                    await APIClient.getInstance().PostTextFeedback(AuthToken, NotificationId, txtAnswer.Text).ContinueWith(t1 =>
                    {
                        RunOnUiThread(() =>
                        {
                            if (t1.Result == "success")
                            {
                                // Stored again after the server accepts it, with the text still in
                                // the box.
                                SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text.ToString());

                                // Respond-once dialogues get the same read-only look OnCreate
                                // gives an existing answer, plus a wrap-content height.
                                if (listItems.IsRespondOnlyOnce)
                                {
                                    {
                                        txtAnswer.Text = txtAnswer.Text.ToString();
                                        txtAnswer.SetBackgroundResource(Resource.Drawable.chkbox);
                                        txtAnswer.SetPadding(0, 13, 0, 0);
                                        txtAnswer.SetTextColor(Color.ParseColor("#666666"));
                                        txtAnswer.Enabled = false;
                                        txtAnswer.LayoutParameters.Height = LinearLayout.LayoutParams.WrapContent;
                                        mRelNext.Visibility = ViewStates.Gone;
                                        mTxtMyResponse.Visibility = ViewStates.Visible;
                                    }
                                }
                                else
                                {
                                    txtAnswer.Enabled = true;
                                    mRelNext.Visibility = ViewStates.Visible;
                                    txtAnswer.SetBackgroundResource(Resource.Drawable.textbox_bottomline);
                                    mTxtMyResponse.Visibility = ViewStates.Gone;
                                }

                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.popup_text_sent_success), HandleClicked, false);
                                // Multiple-response dialogues clear the box after success so the
                                // next reply starts empty.
                                if (isMultipleResponse)
                                {
                                    txtAnswer.Text = string.Empty;
                                }

                            }
                            else
                            if (t1.Result == "failed" || t1.Result == "retry")
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.popup_text_900_somethingwentwrong), HandleClicked, false);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.popup_text_900_somethingwentwrong), HandleClicked, false);
                            }
                        });
                    });
                });
            }
            catch (System.Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// The description flow is laid out on every resume, after OnCreate has bound the views.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            applyFlowText();
        }
        /// <summary>
        /// Empty callback for message dialogs whose closing needs no follow-up.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
        }
        /// <summary>
        /// Closes with a fade and does not save the typed text, unlike the back icon.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
        }

        /// <summary>
        /// Keeps isTextExpanded in step for the layout listener. Collapsing restores the 11-line
        /// ellipsized view set in OnCreate; expanding removes the line limit, updates the toggle's
        /// accessibility text and sets the container height to the sum of the text view's and
        /// toggle's layout heights.
        /// </summary>
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            isTextExpanded = isExpanded;
            if (!isExpanded)
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.DescriptionCollapse);
                mTxtDec.SetMaxLines(11);
                mTxtDec.Ellipsize = TextUtils.TruncateAt.End;

            }
            else
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.DescriptionExpand);
                mTxtDec.SetMaxLines(int.MaxValue);
                mTxtDec.Ellipsize = null;
            }

            if (isExpanded)
            {
                txtDescription.LayoutParameters.Height = mTxtDec.LayoutParameters.Height + txtDescription.GetChildAt(1).LayoutParameters.Height;
            }
        }

        /// <summary>
        /// Passed to the survey success dialog: closing it with a click ends this screen.
        /// </summary>
        public void HandleSurveyClicked(bool isClick)
        {
            if (isClick)
            {
                Finish();
                OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
            }
        }

        /// <summary>
        /// Handles both Next and Send in survey mode. A non-blank answer is saved locally and
        /// written into the shared DialogActivity.surveyResponseList; a blank one is refused with a
        /// toast unless the item allows no response. After that the last item submits the list and
        /// any other item opens the next one.
        /// </summary>
        private void Next()
        {
            if (!string.IsNullOrWhiteSpace(txtAnswer.Text))
            {
                SQLClient.getInstance().IsTextAnswerNotification(NotificationId, txtAnswer.Text.ToString());


                // One entry per notification: revisiting an item replaces its text rather than
                // adding a second entry.
                var existing = DialogActivity.surveyResponseList.questionnaireResponse.FirstOrDefault(y => y.NotificationId == NotificationId);
                if (existing != null)
                    existing.TextFeedback = txtAnswer.Text.ToString();
                else
                    DialogActivity.surveyResponseList.questionnaireResponse.Add(new SurveyDialogueModel(NotificationId, new List<int>(), txtAnswer.Text.ToString()));
            }
            else
            {
                if (isLastItem && DialogActivity.surveyResponseList.questionnaireResponse.Count == 0)
                {
                    if(!string.IsNullOrWhiteSpace(txtAnswer.Text))
                        DialogActivity.surveyResponseList.questionnaireResponse.Add(new SurveyDialogueModel(NotificationId, new List<int>(), null));
                }
                if (!listItems.IsAllowNoResponse)
                {

                    Toast.MakeText(this, Resources.GetString(Resource.String.blank_msg), ToastLength.Short).Show();
                    return;
                }
                else
                {
                    // Allowed blank: empties the locally stored answer and the text of any entry
                    // already collected for this item, which stays in the list.
                    SQLClient.getInstance().IsTextAnswerNotification(NotificationId, string.Empty);

                    var obj = DialogActivity.surveyResponseList.questionnaireResponse.Where(y => y.NotificationId == NotificationId).ToList().FirstOrDefault();

                    if (obj != null && obj.NotificationId > 0)
                    {
                        obj.TextFeedback = string.Empty;
                    }
                }
            }
            // On the last item, an already answered respond-once survey or an empty list closes
            // the screen without posting anything.
            if (isLastItem)
            {
                if (listItems.IsRespondOnlyOnce && SurveyUtility.CheckIfSurveyAnswered())
                {
                    Finish();

                    OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                    return;
                }

                if (DialogActivity.surveyResponseList == null || DialogActivity.surveyResponseList.questionnaireResponse.Count == 0)
                {
                    Finish();
                    OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                    return;
                }

                // Offline, only a toast is shown and the screen stays so Send can be pressed
                // again.
                NetworkInfo activeConnection = ((ConnectivityManager)GetSystemService(ConnectivityService)).ActiveNetworkInfo;
                bool isOnline = (activeConnection != null) && activeConnection.IsConnected;

                if (isOnline)
                {
                    // The questionnaire id is set only at submit time, from the parent of this
                    // last item.
                    DialogActivity.surveyResponseList.questionnaireId = listItems.ParentQuestionnaireId;

                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.please_wait), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
                    Task.Run(async () =>
                    {
                        DialogueResponse resp = await APIClient.getInstance().PostSurveyResponse(AuthToken, DialogActivity.surveyResponseList);

                        RunOnUiThread(() =>
                        {
                            // On success: thank-you dialog that closes the screen, the parent
                            // questionnaire marked answered locally, and, if gamification is
                            // enabled for the event, points saved for AnswerSurvey with 1 and for
                            // QuizCompetition with the server's correct-question count, plus a
                            // reward toast when a threshold is reached.
                            if (resp != null && !resp.ErrorOccured)
                            {
                                global::EventApp.DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.popup_text_sent_success), HandleSurveyClicked, true);

                                SQLClient.getInstance().IsTextAnswerNotification(listItems.ParentQuestionnaireId, "Answered");
                                if(GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
                                {
                                    GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerSurvey, GlobleEventId, listItems.ParentQuestionnaireId.ToString(), true, 1);

                                    GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.QuizCompetition, GlobleEventId, listItems.ParentQuestionnaireId.ToString(), true, resp.CorrectQuestionCount);

                                    if(GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
                                    {                                      
                                        CustomToastMessageRewards.DisplayRewardsToast(this);
                                    }
                                }

                                // A new StateManager over the local user-state store sends this
                                // event's state to the server once the survey is accepted.
                                var UserStateManager = new StateManager(new StateManagerParams
                                (new UserStateLocalDB(), APIClient.UserStateBaseUrl, APIClient.hashKey));
                                UserStateManager.PostStateEntityToServer(AuthToken, GlobleEventId);


                            }
                            else if (resp == null || resp.ErrorOccured == true)
                            {
                                // A null or error response shows the error dialog; the collected
                                // answers stay in the list for another try.
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.popup_text_900_somethingwentwrong), HandleClicked, false);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.thank_you), Resources.GetString(Resource.String.popup_text_900_somethingwentwrong), HandleClicked, false);
                            }

                            // Dismissed on every path, including success.
                            CustomAndHudDialog.Shared.Dismiss();
                        });
                    });
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.network_error_string), ToastLength.Short).Show();
                }
                return;
            }

            // Any item but the last opens the next survey item's activity, chosen by its
            // notification type through DialogueFactory, then closes this screen.
            Models.Dialogue itm = SurveyUtility.GetNextIdentityDialog(listItems.IndentityId);
            var intent = new HelperClasses.DialogueFactory(this).GetDialogActivityIntent(itm.NotificationType, itm.NotificationId.ToString());
            StartActivity(intent);

            OverridePendingTransition(Resource.Animation.left_in, Resource.Animation.right_out);

            Finish();
        }

        /// <summary>
        /// Opens the preceding item by IndentityId with a fade and closes this screen; the current
        /// answer is not stored on this path.
        /// </summary>
        private void Previous()
        {
            Models.Dialogue itm = SurveyUtility.GetPreviousIdentityDIalog(listItems.IndentityId);
            var intent = new HelperClasses.DialogueFactory(this).GetDialogActivityIntent(itm.NotificationType, itm.NotificationId.ToString());
            StartActivity(intent);

            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);

            Finish();
        }

        /// <summary>
        /// Survey buttons only: the send area and right arrow both call Next, the left area and
        /// left arrow call Previous; any other view does nothing.
        /// </summary>
        public async void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.SendResponce:
                    Next();
                    break;

                case Resource.Id.ViewResponce:
                    Previous();
                    break;

                case Resource.Id.btn_nextarrow:
                    Next();
                    break;

                case Resource.Id.btn_previousarrow:
                    Previous();
                    break;
            }
        }
        /// <summary>
        /// Wraps the base context before any resources are read, so the font scale cap holds for
        /// the whole activity.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }
        /// <summary>
        /// Caps the system font scale at Util.TabFontScaleFactor on tablets or
        /// Util.MobileThresholdScaleFactor on phones by building a configuration context with only
        /// that scale set; at or below the cap it builds one from the current configuration
        /// unchanged.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            var metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    var config = new Android.Content.Res.Configuration();
                    config.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    var config = new Android.Content.Res.Configuration();
                    config.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }

        public class TextActionGlobalLayoutListener : Java.Lang.Object,
            IOnGlobalLayoutListener
        {
            LinearLayout MainLayout, TopNavLin, mLinBtm;
            bool isDone;
            ScrollView mSc;
            ExpandableTextView txtDescription;
            Context ctx;
            String Text;
            ImageView mImgThumb;
            /// <summary>
            /// Holds the last constructor argument, which OnCreate passes as the description's line
            /// count at registration.
            /// </summary>
            int? left = null;
            /// <summary>
            /// Set when keyboard mode is applied and cleared after applyFlowText reruns.
            /// </summary>
            Boolean todoImg;

            public TextActionGlobalLayoutListener(Context ctx, String Text, ImageView mImgThumb, LinearLayout MainLayout, LinearLayout TopNavLin, ScrollView mSc, LinearLayout mLinBtm, ExpandableTextView txtDescription, int? _left)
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
            }

            /// <summary>
            /// This constructor leaves Text, ctx and mImgThumb null, so a listener built with it
            /// never reruns applyFlowText.
            /// </summary>
            public TextActionGlobalLayoutListener(Context ctx, LinearLayout MainLayout, LinearLayout TopNavLin, ScrollView mSc, LinearLayout mLinBtm, ExpandableTextView txtDescription)
            {
                this.MainLayout = MainLayout;
                this.TopNavLin = TopNavLin;
                this.mSc = mSc;
                this.mLinBtm = mLinBtm;
                this.txtDescription = txtDescription;
            }

            public void OnGlobalLayout()
            {
                Rect r = new Rect();
                //r will be populated with the coordinates of your view that area still visible.
                MainLayout.GetWindowVisibleDisplayFrame(r);

                // Height hidden below the visible frame; above 15% of the root height it is taken
                // as the keyboard. A 2000px root with the frame ending at 1200 gives 800, over the
                // 300 threshold; a frame ending at 1950 gives 50 and counts as closed.
                int heightDiff = MainLayout.RootView.Height - r.Bottom;//[Here we need to check the view that you need to change only not entire view]
                if (heightDiff > MainLayout.RootView.Height * 0.15)
                {

                    if (!isDone)
                    {
                        // An expanded description is collapsed by clicking its toggle, the second
                        // child, which also fires OnExpandStateChanged.
                        if (DialogTextActionActivity.isTextExpanded == true)
                        {
                            txtDescription.GetChildAt(1).PerformClick();
                        }

                        // Top section and scroll area share their height at 0.97 to 1, about half
                        // each, with a 20px bottom margin on the scroll; the bottom bar is hidden
                        // and the scroll jumps to its end.
                        LinearLayout.LayoutParams designlayoutTop = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 0.97f);
                        TopNavLin.LayoutParameters = designlayoutTop;



                        LinearLayout.LayoutParams designlayoutScroll = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 1f);
                        designlayoutScroll.SetMargins(0, 0, 0, 20);
                        mSc.LayoutParameters = designlayoutScroll;
                        mLinBtm.Visibility = ViewStates.Gone;
                        mSc.FullScroll(FocusSearchDirection.Down);
                        isDone = true;
                        todoImg = true;
                    }
                }
                else
                {

                    // With the keyboard closed the weights return to 2.7 and 6.3, 30% and 70% of
                    // their shared height. This branch runs on every layout pass while the
                    // keyboard is down, not just once.
                    LinearLayout.LayoutParams designlayoutTop = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 2.7f);
                    TopNavLin.LayoutParameters = designlayoutTop;

                    LinearLayout.LayoutParams designlayoutScroll = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 6.3f);
                    designlayoutScroll.SetMargins(0, 0, 0, 0);
                    mSc.LayoutParameters = designlayoutScroll;
                    mLinBtm.Visibility = ViewStates.Visible;

                    // Only after a keyboard session, and only with text and thumbnail present, is
                    // the flow text laid out again.
                    if (mImgThumb != null && !string.IsNullOrEmpty(Text) && todoImg)
                    {
                        ((DialogTextActionActivity)ctx).applyFlowText();
                        todoImg = false;
                    }

                    // Cleared so the next keyboard opening applies keyboard mode again.
                    isDone = false;

                }
            }
        }

    }
}
