/*
 * Shows one scaling-type dialogue question. It loads the question, its statements and its scale
 * points from the local SQL store by notification id and global event id, then fills a
 * RecyclerView through DialogScalingListAdapter so the user can rate each statement. A standalone
 * dialogue posts its ratings straight to the API from SendScalingDailogResponce. A dialogue that
 * belongs to a survey instead gathers its ratings into DialogActivity.surveyResponseList through
 * Next, and the whole survey is posted only from its last question. OnAttach must store the
 * hosting activity in ctx before OnCreateView builds the screen, and OnStart then lays out the
 * description; a scroll listener sets the static IslastItemVisible flag, which the send paths read
 * to warn a user who has not scrolled to the end.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using EventApp;
using EventApp.Models;
using System;
using EventApp.Adapter;
using System.Linq;
using System.Collections.Generic;
using Android.Net;
using Com.MS.Square.Android.Expandabletextview;
using AndroidHUD;
using EventApp.HelperClasses;
using AndroidX.Core.Widget;
using Android.Graphics;
using EventApp.CustomView;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses.APICalls;
using UserStateManagement.Standard.Model;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using EventApp.Core.HelperClasses.UserStateAPI;
using System.Text;
using Android.Text.Util;
using Android.Graphics.Drawables;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using SurveyUtility = EventApp.Core.HelperClasses.SurveyUtility;

namespace EventApp
{
    /// <summary>
    /// Acts as its own listener for four things: the description's expand and collapse, the
    /// access-code overlay (IDisplayCodeView), clicks on the survey navigation buttons, and
    /// scrolling of the outer NestedScrollView.
    /// </summary>
    public class DialogScalingActionFragment : AndroidX.Fragment.App.Fragment, ExpandableTextView.IOnExpandStateChangeListener, IDisplayCodeView, View.IOnClickListener, NestedScrollView.IOnScrollChangeListener
    {
        /// <summary>
        /// The hosting activity, cast in OnAttach. Every font, resource, intent, toast and
        /// transition call below goes through it, so nothing here works before the fragment is
        /// attached.
        /// </summary>
        AndroidX.AppCompat.App.AppCompatActivity ctx;
        TextView txtThumbIcon, txtBackIcon, txtHeading, ViewResponce, SendResponce, txtDialogIcon, txtDialogTitle, mTxtDes;
        ExpandableTextView txtDescription;
        ImageView imgThumbUrl;
        AndroidX.RecyclerView.Widget.RecyclerView ListDialogItem;
        LinearLayout LytDescription, LytThumbImage, RelativeTopNav;
        /// <summary>
        /// The dialogue row read by NotificationId. Its flags IsPartOfSurvey, IsRespondOnlyOnce,
        /// ParentQuestionnaireId and IndentityId choose between the standalone flow and the survey
        /// flow throughout the class.
        /// </summary>
        Dialogue DialoguelistItems;
        DialogScalingListAdapter adapter;
        /// <summary>
        /// AuthToken is read from secure storage in OnCreateView and sent with every API call and
        /// with the user-state post. DialogTextIcon comes from the constructor and is shown as the
        /// title icon.
        /// </summary>
        string DialogTextIcon, ResponseCode, AuthToken;
        bool EnableClientShowResults;
        /// <summary>
        /// GlobleEventId is parsed from secure storage. It keys the option and dimension queries,
        /// the gamification calls and the user-state post.
        /// </summary>
        int GlobleEventId, NotificationId;
        /// <summary>
        /// True once this question, or for survey questions the whole survey, counts as answered.
        /// It is set again to true after a successful post in SendScalingDailogResponce, and it
        /// suppresses the scroll-to-end warning.
        /// </summary>
        bool isAnswered;
        TextView mTxtAnonymous;
        RelativeLayout mRelTitle;
        RelativeLayout rltImgThumbUrl;
        TextView mTxtMyResponse;
        /// <summary>
        /// The statements to rate, each carrying a GivenScaleValue, where -1 marks an unrated
        /// statement. Each adapter built here gets this list, and both send paths read
        /// NotificationItemId and GivenScaleValue from it to build one response per statement.
        /// </summary>
        List<NotificationOptions> listItems = new List<NotificationOptions>();
        List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
        List<string> selectedRows = new List<string>();
        LinearLayout mLinBottom;
        LinearLayout mLinMid;
        LinearLayout mLinList;
        int selectedPositon = -1;
        bool isTextExpanded;
        /// <summary>
        /// Static, so it is shared by every instance of this fragment. The constructor resets it to
        /// false, and only OnScrollChange sets it to true; scrolling back up does not clear it.
        /// </summary>
        public static bool IslastItemVisible = false;
        string description;
        /// <summary>
        /// Set in OnCreateView when IndentityId is at or past the last survey index. Next then
        /// posts the whole survey instead of opening the following question.
        /// </summary>
        bool isLastItem;
        TextView mTxtSurveyCounter, mTxtSurveyOrderId;
        Button mBtnNextArrow, mBtnBackArrow;
        RelativeLayout mRelNext, mRelPrev;
        LinearLayout mLinHead;
        /// <summary>
        /// The inflated access-code form. It is kept so that Code_SendBtn_Click can remove it from
        /// MainLayout once the right code is entered.
        /// </summary>
        View codeView = null;
        EditText mEdtCode;
        LinearLayout MainLayout;
        ImageButton mImgExpColp;
        AndroidX.RecyclerView.Widget.LinearLayoutManager layoutManager;
        List<ScaleStatementDimensions> statementDimensions = new List<ScaleStatementDimensions>();
        /// <summary>
        /// Overwritten in OnCreateView with the mean of the dimension values whenever any statement
        /// is still unrated, so -2 remains only when no defaulting happened.
        /// </summary>
        int scalingdefaultvalue = -2; // this is just defined for setting default values of scaling type questions
        /// <summary>
        /// Passed to every adapter built here. It is false when a respond-once question is already
        /// answered, except inside a survey that has not yet been answered, where it is forced back
        /// to true.
        /// </summary>
        bool enableAnswers;
        AndroidX.Core.Widget.NestedScrollView scrollTextAction;
        int AppId;

        /// <summary>
        /// Resets the shared last-item flag so that a newly opened question starts without the
        /// "seen the last statement" state left over from an earlier instance.
        /// </summary>
        public DialogScalingActionFragment(int NotificationId, string DialogTextIcon)
        {
            this.NotificationId = NotificationId;
            this.DialogTextIcon = DialogTextIcon;
            IslastItemVisible = false;
        }

        /// <summary>
        /// Leaves NotificationId at 0 and DialogTextIcon null, so OnCreateView would query the
        /// store with id 0 when the fragment is built through this constructor.
        /// </summary>
        public DialogScalingActionFragment() { }

        public override void OnAttach(Context context)
        {
            // A direct cast, so a host that is not an AppCompatActivity throws
            // InvalidCastException here.
            ctx = (AndroidX.AppCompat.App.AppCompatActivity)context;
            base.OnAttach(context);
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Keeps this fragment instance across configuration changes, so the fields above
            // survive a rotation while the view itself is inflated again.
            RetainInstance = true;
            View view = inflater.Inflate(EventApp.Resource.Layout.DialogScalingLayout, container, false);
            try
            {
                // Each .Result blocks the UI thread until secure storage answers. The app id has
                // to come first because the token and event id keys are formatted with it.
                AppId = HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;
                string sGblEvt = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                // Convert.ToInt32 turns a null string into 0 and throws FormatException on
                // non-numeric text; that exception reaches the outer catch, which only shows its
                // message in a toast.
                GlobleEventId = Convert.ToInt32(sGblEvt);
                listItems.Clear();
                statementDimensions.Clear();
                listItems = SQLClient.getInstance().GetNotificationOptionsItem(NotificationId, GlobleEventId);
                DialoguelistItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);
                statementDimensions = SQLClient.getInstance().GetNotificationDimension(NotificationId, GlobleEventId);
                // Analytics view tracking is sent only for dialogues that are not part of a
                // survey.
                if (DialoguelistItems != null)
                {
                    if (!DialoguelistItems.IsPartOfSurvey)
                    {
                        AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "scaling type");
                    }

                    ResponseCode = DialoguelistItems.Code;
                    EnableClientShowResults = DialoguelistItems.EnableClientShowResults;
                }
                txtBackIcon = view.FindViewById<TextView>(EventApp.Resource.Id.txtBack);
                txtHeading = view.FindViewById<TextView>(EventApp.Resource.Id.txtHeading);
                ViewResponce = view.FindViewById<TextView>(EventApp.Resource.Id.ViewResponce);
                SendResponce = view.FindViewById<TextView>(EventApp.Resource.Id.SendResponce);
                txtThumbIcon = view.FindViewById<TextView>(EventApp.Resource.Id.txtThumIcon);
                txtDialogTitle = view.FindViewById<TextView>(EventApp.Resource.Id.txtDialogTilte);
                txtDialogIcon = view.FindViewById<TextView>(EventApp.Resource.Id.txtDialogIcon);
                txtDescription = view.FindViewById<ExpandableTextView>(EventApp.Resource.Id.txtDescription);
                imgThumbUrl = view.FindViewById<ImageView>(EventApp.Resource.Id.imgThumImage);
                ListDialogItem = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(EventApp.Resource.Id.ListDialog);
                RelativeTopNav = view.FindViewById<LinearLayout>(EventApp.Resource.Id.RelativeTopNav);
                mTxtAnonymous = view.FindViewById<TextView>(EventApp.Resource.Id.txtAnonymous);
                mRelTitle = view.FindViewById<RelativeLayout>(EventApp.Resource.Id.relativeTitle);
                mTxtDes = view.FindViewById<TextView>(EventApp.Resource.Id.txtDes);
                mTxtMyResponse = view.FindViewById<TextView>(EventApp.Resource.Id.txtMyResponse);
                mLinBottom = view.FindViewById<LinearLayout>(EventApp.Resource.Id.LinBottom);
                mLinMid = view.FindViewById<LinearLayout>(EventApp.Resource.Id.LinMid);
                mLinList = view.FindViewById<LinearLayout>(EventApp.Resource.Id.LinList);
                mTxtSurveyCounter = view.FindViewById<TextView>(EventApp.Resource.Id.txtSurveyCounter);
                mTxtSurveyOrderId = view.FindViewById<TextView>(EventApp.Resource.Id.txtSurveyId);
                mBtnNextArrow = view.FindViewById<Button>(EventApp.Resource.Id.btnNextArrow);
                mBtnBackArrow = view.FindViewById<Button>(EventApp.Resource.Id.btnPreviousArrow);
                mRelNext = view.FindViewById<RelativeLayout>(EventApp.Resource.Id.relNext);
                mRelPrev = view.FindViewById<RelativeLayout>(EventApp.Resource.Id.relPrev);
                mLinHead = view.FindViewById<LinearLayout>(EventApp.Resource.Id.LinHead);
                MainLayout = view.FindViewById<LinearLayout>(EventApp.Resource.Id.mainlayout);
                mImgExpColp = view.FindViewById<ImageButton>(EventApp.Resource.Id.imgExpandColp);
                scrollTextAction = view.FindViewById<AndroidX.Core.Widget.NestedScrollView>(EventApp.Resource.Id.scrollTextAction);

                mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), Android.Graphics.TypefaceStyle.Normal);
                mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), Android.Graphics.TypefaceStyle.Normal);
                mBtnNextArrow.Text = "\uF105";
                mBtnBackArrow.Text = "\uF104";
                txtDialogIcon.Text = DialogTextIcon;
                mRelTitle.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtDialogTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtDialogIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtDialogTitle.Text = DialoguelistItems.Title;
                txtDialogIcon.ContentDescription = DialoguelistItems.Title;
                //set title and icon margin top 
                DisplayMetrics metrics = ctx.Resources.DisplayMetrics;
                // Phones size the title by its length after layout, while tablets use a fixed
                // autosize range.
                bool IsTablet = Util.IsTablet(ctx, metrics);

                if (!IsTablet)
                {
                    // Post defers the sizing until the title view has been laid out with its text.
                    txtDialogTitle.Post(() =>
                    {
                        string PageTitle = (txtDialogTitle.Text).ToString().Trim().Replace("\n", "");
                        var count = PageTitle.Length;
                        string[] split1 = PageTitle.Split(' ');

                        var pixelSize = base.Resources.DisplayMetrics.Density;
                        var medpixelSize = base.Resources.Configuration.FontScale;
                        var currentLine = txtDialogTitle.LineCount;

                        // Short titles get a fixed size. For example "Rate today's keynote" is 20
                        // characters, so it gets 33sp with a 25px top padding on the icon, or 28sp
                        // with 18px on screens of density 2 or less.
                        if (count <= 25)
                        {
                            txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 33);
                            txtDialogIcon.SetPadding(0, 25, 0, 0);

                            if (pixelSize <= 2)
                            {
                                txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 28);
                                txtDialogIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (split1.Length <= 15 && split1.Length > 5)
                        {
                            // Reached by titles longer than 25 characters that have 6 to 15
                            // space-separated words, for example 40 characters in 8 words. The
                            // title autosizes uniformly and the icon padding drops to 17px, or
                            // 13px on screens of density 2 or less.
                            AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                            txtDialogIcon.SetPadding(0, 17, 0, 0);
                            if (pixelSize <= 2)
                            {
                                txtDialogIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            // Titles over 25 characters with 5 or fewer words, or with more than
                            // 15 words, only autosize and keep the icon padding from the layout.
                            AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                        }

                    });
                }

                // Title font size on tablets
                if (IsTablet == true)
                {
                    // Tablets let the title shrink or grow between 20sp and 35sp in steps of 3sp
                    // to fit its box.
                    AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, (int)ComplexUnitType.Sp);
                }

                mTxtAnonymous.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                // Builds the HTML text that OnStart hands to FlowTextHelper. A Windows line break
                // becomes a double <br>, for example "a\r\nb" becomes "a<br><br>b"; this runs
                // first so the bare "\n" pass below does not see the "\n" inside "\r\n" a second
                // time.
                description = (DialoguelistItems.Description ?? string.Empty).Replace("\r\n", "<br><br>");
                description = description.Replace("\n", "<br><br>");
                // Collapses the quadruple break that a blank line produces: "a\n\nb" becomes
                // "a<br><br><br><br>b" and then "a<br><br>b".
                description = description.Replace("<br><br><br><br>", "<br><br>");
                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    txtDescription.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtDescription.Visibility = ViewStates.Gone;
                }
                // Without a thumbnail both the image and its search icon are hidden. With one,
                // Picasso loads it and shows the placeholder drawable until the image arrives.
                if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    imgThumbUrl.Visibility = ViewStates.Gone;
                    txtThumbIcon.Visibility = ViewStates.Gone;
                }
                else if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl)
                   .Placeholder(Resource.Drawable.listing_img_icon).Into(imgThumbUrl);
                }
                else
                {

                    imgThumbUrl.SetImageResource(Resource.Drawable.listing_img_icon);

                }

                txtHeading.SetTypeface(FontFactory.GetFontBold(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesomeFive(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(ctx), Android.Graphics.TypefaceStyle.Normal);

                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), Android.Graphics.TypefaceStyle.Bold);
                ((TextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(ctx), Android.Graphics.TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(ctx), Android.Graphics.TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), Android.Graphics.TypefaceStyle.Normal);
                txtThumbIcon.Text = "\uF002";
                txtBackIcon.Text = "\uF104";
                txtThumbIcon.SetTextColor(Color.Black);

                // The anonymity label is shown only for dialogues that allow anonymous responses.
                mTxtAnonymous.Visibility = DialoguelistItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;

                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    imgThumbUrl.SetImageResource(Resource.Drawable.listing_img_icon);
                }
                else
                {
                    MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl)
                   .Placeholder(Resource.Drawable.listing_img_icon).Into(imgThumbUrl);
                }

                // Survey questions take their answered state from the survey as a whole, while
                // standalone questions are answered only when no statement still holds -1.
                if (DialoguelistItems.IsPartOfSurvey)
                {
                    isAnswered = SurveyUtility.CheckIfSurveyAnswered();
                }
                else
                {
                    // For example, three statements rated 4, -1 and 2 contain one -1, so the count
                    // is 1 and isAnswered is false.
                    isAnswered = listItems.Count(x => x.GivenScaleValue == -1) == 0;
                }

                var param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                param.Weight = 1;
                // The previous-side bottom slot is shown only when client-side results are
                // enabled; the survey block further down overrides this.
                if (EnableClientShowResults)
                {
                    mRelPrev.Visibility = ViewStates.Visible;
                }
                else
                {
                    mRelPrev.Visibility = ViewStates.Gone;
                }
                // With no options, nothing is bound and only a toast is shown; the scroll listener
                // is then never registered, so IslastItemVisible stays false.
                if (listItems.Count > 0)
                {
                    // If any statement is unrated, every statement, including those already rated,
                    // is set to the mean of the dimension values. For example, dimensions valued 1
                    // to 5 sum to 15 over 5 entries, so each statement starts at 3.
                    if (listItems.Count(x => x.GivenScaleValue == -1) != 0)
                    {
                        int sum = statementDimensions.Sum(x => x.Value);
                        foreach (var item in listItems)
                        {
                            // The same value is computed on each pass because sum and the count do
                            // not change inside the loop.
                            scalingdefaultvalue = (int)Math.Ceiling(Convert.ToDouble((sum / statementDimensions.Count)));
                            item.GivenScaleValue = scalingdefaultvalue;
                        }
                    }
                    // A respond-once question that is already answered is shown read-only; every
                    // other case allows editing.
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                    {
                        enableAnswers = false;
                    }
                    else
                    {
                        enableAnswers = true;
                    }
                    //if responding for part of survey clicking through survies we dont allow user to go back and forth so allow them to do edit in there anserer
                    if (DialoguelistItems.ParentQuestionnaireId > 0 && !SurveyUtility.CheckIfSurveyAnswered())
                    {
                        enableAnswers = true;
                    }

                    layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(ctx, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false);
                    // Builds the list adapter with the current editing and answered flags and the
                    // dimensions, which supply the scale points.
                    adapter = new DialogScalingListAdapter(ctx, listItems, enableAnswers, DialoguelistItems, isAnswered, statementDimensions);
                    ListDialogItem.SetLayoutManager(layoutManager);
                    Drawable verticalDivider = ContextCompat.GetDrawable(ctx, Resource.Drawable.line_divider);
                    ListDialogItem.AddItemDecoration(new CustomDividerItemDecoration(verticalDivider));
                    ListDialogItem.SetAdapter(adapter);
                    // Nested scrolling is turned off so the outer NestedScrollView does all the
                    // scrolling. That is why OnScrollChange reads the scroll view's position
                    // rather than the list's.
                    ListDialogItem.NestedScrollingEnabled = false;
                    ListDialogItem.HasFixedSize = true;
                    ListDialogItem.SetItemViewCacheSize(0);
                    if (isAnswered)
                    {
                        mTxtMyResponse.Visibility = ViewStates.Visible;
                    }

                    // Registers OnScrollChange, which is the only place that sets
                    // IslastItemVisible.
                    scrollTextAction.SetOnScrollChangeListener(this);



                    // A respond-once question that is already answered hides the next slot. If the
                    // previous slot is hidden as well, the bottom bar is removed and the middle
                    // section takes a zero height with weight 7.1 so it fills the freed space.
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                    {
                        mTxtMyResponse.Visibility = ViewStates.Visible;
                        mRelNext.Visibility = ViewStates.Gone;
                        if (mRelPrev.Visibility == ViewStates.Gone)
                        {
                            mLinBottom.Visibility = ViewStates.Gone;
                            LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 7.1f);
                            mLinMid.LayoutParameters = layout;
                        }
                        else
                        {
                            mLinBottom.Visibility = ViewStates.Visible;
                        }
                        adapter = null;
                        // Rebuilds the adapter with the same arguments as the one bound above; the
                        // survey check below builds it once more and hides the "my response"
                        // label.
                        adapter = new DialogScalingListAdapter(ctx, listItems, enableAnswers, DialoguelistItems, isAnswered,statementDimensions);
                        if (DialoguelistItems.ParentQuestionnaireId > 0 && !SurveyUtility.CheckIfSurveyAnswered())
                        {
                            mTxtMyResponse.Visibility = ViewStates.Gone;
                            adapter = null;
                            adapter = new DialogScalingListAdapter(ctx, listItems, enableAnswers, DialoguelistItems, isAnswered, statementDimensions);

                        }
                    }
                    // Binds whichever adapter was built last, which replaces the one set a few
                    // lines earlier.
                    ListDialogItem.SetAdapter(adapter);
                }
                else
                {
                    Toast.MakeText(ctx, base.Resources.GetString(Resource.String.NotificationConnect), ToastLength.Short).Show();
                }

                //check if description is shortened
                txtDescription.Post(() =>
                {
                    // Child 0 of the ExpandableTextView is the text view. After layout, a
                    // description longer than 6 lines is cut to 6 lines with an ellipsis at the
                    // end.
                    var txtlCount = ((TextView)txtDescription.GetChildAt(0)).LineCount;
                    if (txtlCount > 6)
                    {
                        TextView textView = (TextView)txtDescription.GetChildAt(0);
                        textView.SetMaxLines(6);
                        textView.Ellipsize = TextUtils.TruncateAt.End;
                    }

                });
                // Opens the other users' responses only when a network connection is active. In
                // survey mode, SetOnClickListener(this) further down replaces this listener, and
                // taps go to OnClick instead.
                ViewResponce.Click += (object sender, EventArgs e) =>
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                    if ((activeConnection != null) && activeConnection.IsConnected)
                    {
                        ViewChoiceDailogResponce();
                    }
                    else
                    {
                        Toast.MakeText(ctx, base.Resources.GetString(Resource.String.NoInternet), ToastLength.Short).Show();
                    }
                };

                // Standalone send path. In survey mode this listener is also replaced by OnClick,
                // which calls Next instead.
                SendResponce.Click += (object sender, EventArgs e) =>
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                    if ((activeConnection != null) && activeConnection.IsConnected)
                    {
                        // Warns only when the last statement has not been scrolled into view, the
                        // question is unanswered, and the scroll view can still move down
                        // (direction 1). The neutral button only closes the alert, while "Yes"
                        // sends anyway.
                        if (IslastItemVisible == false && isAnswered == false && scrollTextAction.CanScrollVertically(1) == true)
                        {
                            Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder(ctx).Create();
                            alertDialog.SetTitle("");
                            alertDialog.SetMessage(base.Resources.GetString(Resource.String.scrollDownToEnd));
                            alertDialog.SetButton3(GetString(Resource.String.It_is_ok), (c, ev) =>
                            {
                                alertDialog.Dismiss();

                            });
                            alertDialog.SetButton(GetString(Resource.String.Yes), (c, ev) =>
                            {
                                try
                                {
                                    // Exceptions raised while sending from the alert button are
                                    // swallowed, so nothing reports them to the user.
                                    SendScalingDailogResponce();
                                }
                                catch (Exception) { }
                            });
                            alertDialog.Show();
                        }
                        else
                        {
                            SendScalingDailogResponce();
                        }

                    }
                    else
                    {
                        Toast.MakeText(ctx, base.Resources.GetString(Resource.String.NoInternet), ToastLength.Short).Show();
                    }
                };

                txtThumbIcon.Click += (sender, e) =>
                {
                    Intent myIntent = new Intent(Intent.ActionView);
                    Android.Net.Uri data = Android.Net.Uri.Parse(DialoguelistItems.ThumbnailUrl);
                    myIntent.SetDataAndType(data, "image/*");
                    ctx.StartActivity(myIntent);
                    ctx.OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                };
                imgThumbUrl.Click += (sender, e) =>
                {
                    Intent myIntent = new Intent(Intent.ActionView);
                    Android.Net.Uri data = Android.Net.Uri.Parse(DialoguelistItems.ImageUrl);
                    myIntent.SetDataAndType(data, "image/*");
                    ctx.StartActivity(myIntent);
                    ctx.OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                };
                // The back icon behaves like the system back button.
                txtBackIcon.Click += (sender, e) =>
                {
                    ctx.OnBackPressed();
                };


                // Survey mode shows a position counter. For example, IndentityId 2 in a
                // five-question survey shows "3" and " / 5". The bottom buttons are relabelled to
                // previous and next, given equal 0.5 weights, and routed to OnClick.
                if (DialoguelistItems.ParentQuestionnaireId > 0)
                {
                    mTxtSurveyOrderId.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Text = " / " + SurveyUtility.surveyList.Count;
                    mTxtSurveyOrderId.Text = (DialoguelistItems.IndentityId + 1) + "";
                    mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(ctx), Android.Graphics.TypefaceStyle.Normal);
                    mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(ctx), Android.Graphics.TypefaceStyle.Normal);
                    mTxtSurveyCounter.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    mTxtSurveyOrderId.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    LinearLayout.LayoutParams param1 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    param1.Weight = 0.5f;
                    mLinBottom.Visibility = ViewStates.Visible;
                    mRelNext.Visibility = ViewStates.Visible;
                    mBtnNextArrow.Visibility = ViewStates.Visible;
                    mBtnBackArrow.Visibility = ViewStates.Visible;
                    mRelPrev.Visibility = ViewStates.Visible;
                    mRelNext.LayoutParameters = param1;
                    mRelPrev.LayoutParameters = param1;
                    SendResponce.Text = Resources.GetString(Resource.String.next);
                    ViewResponce.Text = Resources.GetString(Resource.String.previous);

                    SendResponce.SetOnClickListener(this);
                    ViewResponce.SetOnClickListener(this);

                    mBtnNextArrow.SetOnClickListener(this);
                    mBtnBackArrow.SetOnClickListener(this);
                    // The first question of a survey has nothing before it, so the previous button
                    // and its slot are hidden.
                    if (DialoguelistItems.IndentityId == 0)
                    {
                        mRelPrev.Visibility = ViewStates.Gone;
                        mBtnBackArrow.Visibility = ViewStates.Gone;
                    }


                    // On the last question the send button becomes submit and the next arrow is
                    // hidden. A respond-once survey that is already answered also hides the submit
                    // slot.
                    if (DialoguelistItems.IndentityId >= SurveyUtility.surveyList.Count - 1)
                    {
                        isLastItem = true;
                        SendResponce.Text = Resources.GetString(Resource.String.submitc);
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
                // Any setup failure only shows its message. The view is still returned, set up as
                // far as the code got before the exception.
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
            // Set on every creation, including after a caught setup exception.
            DialogActivity.isBackFromDialogue = true;
            // Registered outside the try, so the expand listener is attached whether or not setup
            // finished.
            txtDescription.SetOnExpandStateChangeListener(this);
            return view;
        }

        /// <summary>
        /// Covers the question with an access-code form. It returns early when the dialogue has no
        /// code, when codeStatusDict has no entry for this notification, or when the entry is
        /// already true, so the form appears only for an entry that is false. Any exception is
        /// swallowed.
        /// </summary>
        public void DisplayAccesCodeScreen()
        {
            try
            {

                if (string.IsNullOrEmpty(DialoguelistItems.Code) || !DialoguesDetailActivity.codeStatusDict.ContainsKey(NotificationId) || DialoguesDetailActivity.codeStatusDict[NotificationId])
                {
                    return;
                }
                LayoutInflater layoutInflater = base.LayoutInflater;
                // Inflated without a parent; the match-parent, centered parameters set below take
                // effect once the form is added to MainLayout.
                codeView = layoutInflater.Inflate(EventApp.Resource.Layout.dialogpasswordview, null, false);
                Button mBtnAccessCode = codeView.FindViewById<Button>(EventApp.Resource.Id.btnAccessCode);
                mEdtCode = codeView.FindViewById<EditText>(EventApp.Resource.Id.edtAccessCode);
                RelativeLayout mRelCode = codeView.FindViewById<RelativeLayout>(EventApp.Resource.Id.relTitle);
                TextView codeBackIcon = codeView.FindViewById<TextView>(EventApp.Resource.Id.txtBack);
                TextView codeHeading = codeView.FindViewById<TextView>(EventApp.Resource.Id.txtHeading);
                TextView mTxtCode = codeView.FindViewById<TextView>(EventApp.Resource.Id.txtCode);
                TextView mTxtDes = codeView.FindViewById<TextView>(EventApp.Resource.Id.txtDes);

                mEdtCode.SetTextColor(Android.Graphics.Color.Black);
                codeBackIcon.Text = "\uF104";
                codeBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), Android.Graphics.TypefaceStyle.Normal);
                mTxtCode.Text = "\uF023";
                mTxtCode.SetTypeface(FontFactory.GetFontAwesome(ctx), Android.Graphics.TypefaceStyle.Normal);

                mTxtDes.SetTypeface(FontFactory.GetFontLight(ctx), Android.Graphics.TypefaceStyle.Normal);
                mRelCode.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                codeBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                codeHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                codeHeading.SetTypeface(FontFactory.GetFontBold(ctx), Android.Graphics.TypefaceStyle.Normal);
                codeBackIcon.Click += (sender, e) =>
                {
                    ctx.OnBackPressed();
                };

                mBtnAccessCode.Click += Code_SendBtn_Click;
                // Hiding mLinHead keeps the question content out of view while the form is shown.
                mLinHead.Visibility = ViewStates.Gone; //To hide bottom layout
                RelativeTopNav.Visibility = ViewStates.Visible; //to show top bar
                LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                parms.Gravity = GravityFlags.Center;
                codeView.LayoutParameters = parms;

                MainLayout.AddView(codeView);
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Compares the entered text with the dialogue code as an exact, case-sensitive string
        /// match. A match marks the notification as unlocked in codeStatusDict, so later calls to
        /// DisplayAccesCodeScreen return early, then removes the form and hides the keyboard. A
        /// wrong code clears the field, and an empty one shows a message.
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
                        mLinHead.Visibility = ViewStates.Visible; //to visible bottom layout
                        InputMethodManager inputMethodManager = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
                        inputMethodManager.HideSoftInputFromWindow(ctx.Window.DecorView.RootView.WindowToken, 0);
                    }
                    else
                    {
                        Toast.MakeText(ctx, Resource.String.dailogcodemessages, ToastLength.Long).Show();
                        mEdtCode.Text = string.Empty;
                    }
                }
                else
                {
                    Toast.MakeText(ctx, Resource.String.EmailNotNullOrEmpty, ToastLength.Long).Show();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs on every start. When both a thumbnail and a description exist, the description is
        /// placed to the right of the image and flowed around it with FlowTextHelper, passing 12;
        /// without an image the text is flowed without it, passing 20.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            try
            {
                if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl) && !string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    global::Android.Views.Display display = (ctx).WindowManager.DefaultDisplay;
                    txtDescription.Text = "";
                    ((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).AddRule(LayoutRules.RightOf, Resource.Id.imgThumImage);
                    new FlowTextHelper(ctx).tryFlowText(this, description, imgThumbUrl, txtDescription, display, 12);
                    imgThumbUrl.BringToFront();
                    txtThumbIcon.BringToFront();
                }
                else
                {
                    global::Android.Views.Display display = (ctx).WindowManager.DefaultDisplay;
                    new FlowTextHelper(ctx).tryFlowTextWithoutImage(this, description, imgThumbUrl, txtDescription, display, 20);
                }

                ((TextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.All;
                txtThumbIcon.BringToFront();
                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    // Sets the text from the raw DialoguelistItems.Description through
                    // Util.SetTextViewHTML, not from the converted description field used for
                    // flowing above.
                    Util.SetTextViewHTML((TextView)txtDescription.GetChildAt(0), ctx, DialoguelistItems.Description);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows a blocking progress overlay, then requests the responses on a worker thread. The
        /// returned string is passed to DialogViewResponceActivity as "textUrl" together with the
        /// icon, title and anonymity flag, while an empty or null result shows "try again". The
        /// catch here only covers failures raised before the task is started.
        /// </summary>
        public void ViewChoiceDailogResponce()
        {
            AndHUD.Shared.Show(ctx, base.Resources.GetString(Resource.String.loadingPleaseWait), -1, MaskType.Black, null, null, true);
            try
            {

                Task.Run(async () =>
                {
                    await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, "").ContinueWith((t1) =>
                    {

                        // The API continuation runs off the UI thread, so all view, toast and
                        // activity work is marshalled back with RunOnUiThread.
                        ctx.RunOnUiThread(() =>
                        {

                            if (string.IsNullOrEmpty(t1.Result))
                            {
                                AndHUD.Shared.Dismiss();
                                Toast.MakeText(ctx, base.Resources.GetString(Resource.String.tryAgain), ToastLength.Short).Show();
                            }
                            else
                            {
                                AndHUD.Shared.Dismiss();
                                Intent intent = new Intent(ctx, typeof(DialogViewResponceActivity));
                                intent.PutExtra("textUrl", t1.Result);
                                intent.PutExtra("DialogTextIcon", DialogTextIcon);
                                intent.PutExtra("title", DialoguelistItems.Title);
                                intent.PutExtra("isAnonymous", DialoguelistItems.EnableResponseAnonymously);
                                StartActivity(intent);
                                ctx.OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                            }
                        });

                    });

                });


            }
            catch (Exception ex)
            {
                AndHUD.Shared.Dismiss();
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }


        }

        /// <summary>
        /// Posts one response per statement, pairing NotificationItemId with GivenScaleValue. The
        /// string result decides the outcome: only "success" saves locally, marks the question
        /// answered and updates the screen, while any other value shows "try again".
        /// </summary>
        private void SendScalingDailogResponce()
        {
            AndHUD.Shared.Show(ctx, base.Resources.GetString(Resource.String.loadingPleaseWait), -1, MaskType.Black, null, null, true);
            try
            {
                List<EventApp.Core.Model.ScalingDialougeResponse> responses = new List<EventApp.Core.Model.ScalingDialougeResponse>();
                foreach (var item in listItems)
                {
                    EventApp.Core.Model.ScalingDialougeResponse response = new EventApp.Core.Model.ScalingDialougeResponse
                    {
                        NotificationItemId = item.NotificationItemId,
                        NotificationItemValue = item.GivenScaleValue
                    };
                    responses.Add(response);
                }

                Task.Run(async () =>
                {
                    await APIClient.getInstance().PostScalingDialougeFeedback(AuthToken, responses, NotificationId).ContinueWith((t1) =>
                    {

                        ctx.RunOnUiThread(() =>
                        {
                            if (t1.Result == "success")
                            {
                                AndHUD.Shared.Dismiss();
                                // After a successful post, the ratings are saved to the local
                                // store and the notification is marked "Answered" there.
                                SQLClient.getInstance().SaveScalingDialougeResponse(listItems);
                                isAnswered = true;
                                SQLClient.getInstance().IsTextAnswerNotification(NotificationId, "Answered");
                                // isAnswered was just set to true, so this branch depends only on
                                // IsRespondOnlyOnce. It locks the list by rebuilding the adapter
                                // with editing turned off and collapses the bottom bar in the same
                                // way as OnCreateView.
                                if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                                {
                                    mRelNext.Visibility = ViewStates.Gone;
                                    if (mRelPrev.Visibility == ViewStates.Gone)
                                    {
                                        mLinBottom.Visibility = ViewStates.Gone;
                                        LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 7.1f);
                                        mLinMid.LayoutParameters = layout;
                                    }
                                    else
                                    {
                                        mLinBottom.Visibility = ViewStates.Visible;
                                    }
                                    enableAnswers = false;
                                    adapter = null;
                                    adapter = new DialogScalingListAdapter(ctx, listItems, enableAnswers, DialoguelistItems, isAnswered, statementDimensions);
                                    ListDialogItem.SetAdapter(adapter);
                                    mTxtMyResponse.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    mTxtMyResponse.Visibility = ViewStates.Visible;
                                    mRelNext.Visibility = ViewStates.Visible;

                                    ListDialogItem.Clickable = false;
                                    // A question that can be answered again keeps its current
                                    // adapter, which is only told that it is now answered and then
                                    // refreshed.
                                    adapter.setIsAnswered(true);

                                    adapter.NotifyDataSetChanged();
                                }

                                GamificationClass instance = GamificationClass.Instance;
                                bool enableGamification = instance.GetIfGamificationEnabled(GlobleEventId);
                                if (enableGamification)
                                {
                                    // Awards the answer-dialogue rule keyed by this notification
                                    // id, and shows the rewards toast when that crosses a
                                    // threshold.
                                    instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerDialogue, GlobleEventId, Convert.ToString(NotificationId), true, 1);
                                    if (instance.IsAThresHoldAchieved(GlobleEventId))
                                    {
                                        CustomToastMessageRewards.DisplayRewardsToast(ctx);
                                    }
                                }


                                // Sends the user's stored state for this event to the user-state
                                // service after each successful answer.
                                var stateManagerParams = new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_STATE_ACCOUNT_ID");
                                IUserStateManagement stateManager = new StateManager(stateManagerParams);
                                stateManager.PostStateEntityToServer(AuthToken, Convert.ToInt32(GlobleEventId));

                                // HandleClicked ignores the button choice, so closing the success
                                // dialog leaves the user on this screen.
                                DialogHelper.ShowSuccessMsg(ctx, base.Resources.GetString(Resource.String.success), base.Resources.GetString(Resource.String.responceSuccess), this.HandleClicked, false);

                            }
                            else
                            {
                                if (t1.Result == "failed" || t1.Result == "retry")
                                {
                                    AndHUD.Shared.Dismiss();

                                    DialogHelper.ShowSuccessMsg(ctx, base.Resources.GetString(Resource.String.success), base.Resources.GetString(Resource.String.tryAgain), this.HandleClicked, false);
                                }
                                else
                                {
                                    AndHUD.Shared.Dismiss();

                                    DialogHelper.ShowSuccessMsg(ctx, base.Resources.GetString(Resource.String.success), base.Resources.GetString(Resource.String.tryAgain), this.HandleClicked, false);
                                }

                            }
                        });
                    });
                });

            }
            catch (Exception ex)
            {
                AndHUD.Shared.Dismiss();
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Called by ExpandableTextView. Collapsed text is held to 6 ellipsized lines and expanded
        /// text has no line limit, with the toggle button's accessibility label updated to match.
        /// On expanding, the container height becomes the text height plus the toggle's height
        /// (child 1).
        /// </summary>
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            try
            {
                isTextExpanded = isExpanded;

                if (!isExpanded)
                {
                    mImgExpColp.ContentDescription = Resources.GetString(Resource.String.imgbuttonExpand);
                    mTxtDec.SetMaxLines(6);
                    mTxtDec.Ellipsize = Android.Text.TextUtils.TruncateAt.End;

                }
                else
                {
                    mImgExpColp.ContentDescription = Resources.GetString(Resource.String.imgbuttonCollapse);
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
        /// Callback for the survey success dialog; a positive click closes the activity with a
        /// backward transition.
        /// </summary>
        public void HandleSurveyClicked(bool isClick)
        {
            if (isClick == true)
            {
                ctx.Finish();
                ctx.OverridePendingTransition(Resource.Animation.pull_in_left, Resource.Animation.push_out_right);
            }

        }

        /// <summary>
        /// Callback for single-question result dialogs; it does nothing with the choice.
        /// </summary>
        public void HandleClicked(bool isClick)
        {

        }

        /// <summary>
        /// Saves this question's ratings locally and stores them in the shared survey response
        /// list. On the last question it posts the whole survey; otherwise it opens the next
        /// question and closes this one. It is async void, so callers cannot await it, and every
        /// exception is swallowed.
        /// </summary>
        async void Next()
        {
            try
            {
                List<EventApp.Core.Model.ScalingDialougeResponse> responses = new List<EventApp.Core.Model.ScalingDialougeResponse>();
                foreach (var item in listItems)
                {
                    EventApp.Core.Model.ScalingDialougeResponse response = new EventApp.Core.Model.ScalingDialougeResponse
                    {
                        NotificationItemId = item.NotificationItemId,
                        NotificationItemValue = item.GivenScaleValue
                    };
                    responses.Add(response);
                }
                SQLClient.getInstance().SaveScalingDialougeResponse(listItems);

                EventApp.Core.Model.SurveyDialogueModel Model = new EventApp.Core.Model.SurveyDialogueModel(NotificationId, responses);
                // Removing any earlier entry for this notification before adding means that
                // revisiting a question replaces its answers. For example, answering question 7,
                // going back and answering it again leaves exactly one entry for 7.
                DialogActivity.surveyResponseList.questionnaireResponse.RemoveAll(x => x.NotificationId == NotificationId);
                DialogActivity.surveyResponseList.questionnaireResponse.Add(Model);
                if (isLastItem)
                {
                    // A respond-once survey that has already been answered is not posted again;
                    // the activity just closes.
                    if (DialoguelistItems.IsRespondOnlyOnce && SurveyUtility.CheckIfSurveyAnswered())
                    {
                        ctx.Finish();
                        ctx.OverridePendingTransition(Resource.Animation.pull_in_left, Resource.Animation.push_out_right);
                    }
                    else
                    {
                        ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                        NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
                        if ((activeConnection != null) && activeConnection.IsConnected)
                        {
                            // The questionnaire id is set only right before posting, so the shared
                            // list carries the parent survey's id.
                            DialogActivity.surveyResponseList.questionnaireId = DialoguelistItems.ParentQuestionnaireId;


                            AndHUD.Shared.Show(ctx, base.Resources.GetString(Resource.String.loadingPleaseWait), -1, MaskType.Black, null, null, true);
                            await Task.Run(async () =>
                            {
                                EventApp.Core.Model.DialogueResponse resp = await APIClient.getInstance().PostSurveyResponse(AuthToken, DialogActivity.surveyResponseList);
                                ctx.RunOnUiThread(() =>
                                {
                                    if (!resp.ErrorOccured)
                                    {
                                        DialogHelper.ShowSuccessMsg(ctx, base.Resources.GetString(Resource.String.success), base.Resources.GetString(Resource.String.responceSuccess), this.HandleSurveyClicked, true);
                                        // Marks the parent questionnaire, not this single
                                        // question, as answered in the local store.
                                        SQLClient.getInstance().IsTextAnswerNotification(DialoguelistItems.ParentQuestionnaireId, "Answered");

                                        var stateManagerParams = new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_STATE_ACCOUNT_ID");
                                        IUserStateManagement stateManager = new StateManager(stateManagerParams);
                                        stateManager.PostStateEntityToServer(AuthToken, Convert.ToInt32(GlobleEventId));
                                    }

                                    else
                                    {
                                        if (resp != null || resp.ErrorOccured)
                                        {
                                            AndHUD.Shared.Dismiss();

                                            DialogHelper.ShowSuccessMsg(ctx, base.Resources.GetString(Resource.String.success), base.Resources.GetString(Resource.String.tryAgain), this.HandleClicked, false);

                                        }
                                        else
                                        {
                                            AndHUD.Shared.Dismiss();

                                            DialogHelper.ShowSuccessMsg(ctx, base.Resources.GetString(Resource.String.success), base.Resources.GetString(Resource.String.tryAgain), this.HandleClicked, false);
                                        }
                                    }
                                    // Dismisses the progress overlay after either branch, so the
                                    // success path needs no dismissal of its own.
                                    AndHUD.Shared.Dismiss();
                                });
                            });

                        }
                        else
                        {
                            Toast.MakeText(ctx, base.Resources.GetString(Resource.String.NoInternet), ToastLength.Short).Show();
                        }
                    }


                }
                else
                {
                    // Finds the question with the next identity and asks DialogueFactory for the
                    // matching activity intent. This activity finishes after starting it, so
                    // questions are not stacked.
                    Models.Dialogue dialogue = SurveyUtility.GetNextIdentityDialog(DialoguelistItems.IndentityId);
                    Intent Intent = new EventApp.HelperClasses.DialogueFactory(ctx).GetDialogActivityIntent(dialogue.NotificationType, dialogue.NotificationId.ToString());
                    StartActivity(Intent);
                    ctx.OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                    ctx.Finish();
                }
            }
            catch (Exception)
            {


            }

        }

        /// <summary>
        /// Opens the question before this one with a backward transition. Unlike Next, it does not
        /// save the current ratings.
        /// </summary>
        void Previous()
        {
            try
            {

                Models.Dialogue dialogue = SurveyUtility.GetPreviousIdentityDIalog(DialoguelistItems.IndentityId);
                Intent Intent = new EventApp.HelperClasses.DialogueFactory(ctx).GetDialogActivityIntent(dialogue.NotificationType, dialogue.NotificationId.ToString());
                StartActivity(Intent);
                ctx.OverridePendingTransition(Resource.Animation.pull_in_left, Resource.Animation.push_out_right);
                ctx.Finish();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Handles clicks only in survey mode, where OnCreateView routes the bottom buttons and
        /// both arrows here. The send button may first show the scroll-to-end warning, while the
        /// next arrow calls Next directly.
        /// </summary>
        public async void OnClick(View v)
        {
            try
            {
                switch (v.Id)
                {

                    case Resource.Id.SendResponce:
                        bool canNext = false;
                        // Reads the stored options again rather than listItems. canNext becomes
                        // true when any stored rating is still -1.
                        List<NotificationOptions> cacheList = SQLClient.getInstance().GetNotificationOptionsItem(NotificationId, GlobleEventId);

                        if (cacheList.Count(x => x.GivenScaleValue == -1) != 0)
                        {
                            canNext = true;
                        }
                        // The warning is shown only when stored ratings are incomplete, more
                        // content lies below, the last statement has not been seen, and the
                        // question is unanswered; in every other case Next runs straight away.
                        if (canNext && scrollTextAction.CanScrollVertically(1) == true)
                        {
                            if (IslastItemVisible == false && isAnswered == false)
                            {
                                Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder(ctx).Create();
                                alertDialog.SetTitle("");
                                alertDialog.SetMessage(Resources.GetString(Resource.String.scrollDownToEnd));
                                alertDialog.SetButton3(GetString(Resource.String.It_is_ok), (c, ev) =>
                                {
                                    alertDialog.Dismiss();

                                });
                                alertDialog.SetButton(GetString(Resource.String.Yes), (c, ev) =>
                                {
                                    try
                                    {
                                        Next();
                                    }
                                    catch (Exception) { }
                                });
                                alertDialog.Show();
                            }
                            else
                            {
                                Next();
                            }

                        }
                        else
                        {
                            Next();
                        }
                        break;
                    // In survey mode the view-responses button acts as "previous".
                    case Resource.Id.ViewResponce:
                        Previous();
                        break;
                    case Resource.Id.btnNextArrow:
                        Next();
                        break;
                    case Resource.Id.btnPreviousArrow:
                        Previous();
                        break;

                }

            }
            catch (Exception) { }

        }


        /// <summary>
        /// Marks the last statement as seen once the bottom of the scroll content lies within half
        /// of the last row's height of the visible bottom. For example, content bottom 2000, view
        /// height 1200, scrollY 700 and a last row 200 tall give 1200 + 700 + 100 = 2000, and 2000
        /// &lt;= 2000 sets the flag. Exceptions are swallowed and leave the flag unchanged.
        /// </summary>
        public void OnScrollChange(AndroidX.Core.Widget.NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
        {
            try
            {
                if (v != null)
                {
                    int visibleItemCount = layoutManager.ChildCount;
                    int totalItemCount = layoutManager.ItemCount;
                    if (v.GetChildAt(0).Bottom <= v.Height + v.ScrollY + ListDialogItem.GetChildAt(listItems.Count - 1).MeasuredHeight / 2)
                    {
                        IslastItemVisible = true;
                    }
                }


            }
            catch (Exception) { }
        }
    }
}
