/*
 * Shows one "no action" dialogue, loaded from local SQL storage by notification id, with its
 * title, icon, optional thumbnail and a description that flows around the thumbnail. OnAttach
 * stores the host activity, and OnCreateView then uses it for fonts while it reads the app id and
 * auth token from secure storage, loads the Dialogue and binds the views. For a dialogue inside a
 * questionnaire, OnCreateView also shows survey navigation with a position counter. OnStart lays
 * out the description string that OnCreateView prepared. DisplayAccesCodeScreen lays an
 * access-code form over the content, and Code_SendBtn_Click removes it after a match, recording
 * success in the shared DialoguesDetailActivity.codeStatusDict.
 */
namespace EventApp
{
    using System;

    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Text.Util;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;

    using EventApp.Core.HelperClasses;
    using EventApp.Core.HelperClasses.APICalls;
    using EventApp.HelperClasses;
    using EventApp.Models;

    using AndroidX.AppCompat.App;
    using AndroidX.Fragment.App;

    class DialogNoActionFragment : Fragment, View.IOnClickListener, IDisplayCodeView
    {

        /// <summary>
        /// Host activity cast in OnAttach; every font lookup, toast and navigation call below goes
        /// through it, so it must be set before OnCreateView runs.
        /// </summary>
        AppCompatActivity ctx;
        TextView txtThumbIcon,
                 txtBackIcon,
                 txtHeading,
                 txtDialogTitle,
                 txtDialogIcon;
        Com.MS.Square.Android.Expandabletextview.ExpandableTextView txtDescription;
        ImageView imgThumbUrl;
        RelativeLayout RelativeTopNav;
        /// <summary>
        /// Dialogue row for NotificationId, read once in OnCreateView and later used by the click
        /// handlers, OnStart and the access-code check.
        /// </summary>
        Dialogue listItems;
        int NotificationId;
        private string DialogTextIcon;
        private string ResponseCode;
        private string AuthToken;
        private bool EnableClientShowResults;
        private LinearLayout mBtmLayout;
        private TextView mBtnNext, mBtnPrev;
        bool isLastItem;
        private TextView mTxtSurveyCounter;
        private TextView mTxtSurveyOrderId;
        private Button mBtnNextArrow;
        private Button mBtnBackArrow;
        private RelativeLayout mRelNext;
        private RelativeLayout mRelPrev;
        /// <summary>
        /// Description with line breaks turned into &lt;br&gt;; it stays null if OnCreateView fails
        /// before building it, and OnStart skips its layout in that case.
        /// </summary>
        string description;
        private LinearLayout mLinHead;
        /// <summary>
        /// Access-code overlay inflated by DisplayAccesCodeScreen and removed from MainLayout once
        /// the right code is entered.
        /// </summary>
        View codeView;
        private EditText mEdtCode;
        private LinearLayout MainLayout;
        int AppId;

        
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogNoActionFragment"/> class.
        /// </summary>
        /// <param name="NotificationId">The notification id.</param>
        /// <param name="DialogTextIcon">The dialog text icon.</param>
        public DialogNoActionFragment(int NotificationId, String DialogTextIcon)
        {
            // Key used for the SQL lookup, the analytics event and the codeStatusDict entry.
            this.NotificationId = NotificationId;
            this.DialogTextIcon = DialogTextIcon;
        }

        /// <summary>
        /// When this constructor is used, NotificationId stays 0 and DialogTextIcon stays null, so
        /// OnCreateView looks up the dialogue stored under id 0.
        /// </summary>
        public DialogNoActionFragment()
        {
        }

        public override void OnAttach(Context context)
        {
            // Throws InvalidCastException if the host activity is not an AppCompatActivity.
            ctx = (AppCompatActivity)context;
            base.OnAttach(context);
        }

        public void OnClick(View v)
        {
        }

        /// <summary>
        /// This method is used to instantiate any fragment related tasks and components for the first time.
        /// Also this method loads previously saved instance state in the bundle.
        /// </summary>
        /// <param name="savedInstanceState">Saves the current state of object to bundle.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        /// <summary>
        /// This method is used to inflate the layout for the fragment.
        /// </summary>
        /// <param name="inflater">Layout Inflater.</param>
        /// <param name="container">ViewGroup reference.</param>
        /// <param name="savedInstanceState">Saves the current state of object to bundle.</param>
        /// <returns>The view refernce.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //The fragment instance can't be rebuilt if the app is running in background and it is kiled
            // so we set it to true
            RetainInstance = true;

            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.not_dialog_noaction_layout, container, false);

            try
            {
                // Result waits synchronously on the secure-storage task; the app id is then needed
                // to build the per-app key for the auth token on the next line.
                this.AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;
                listItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);

                // Views of dialogues that belong to a survey are not reported to analytics from
                // here.
                if (!listItems.IsPartOfSurvey)
                {
                    AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "No Action");
                }

                #region GET DIALOGUE DATA BY NOTIFICATION ID
                ResponseCode = listItems.Code;
                EnableClientShowResults = listItems.EnableClientShowResults;

                txtBackIcon = view.FindViewById<TextView>(Resource.Id.txtBackTabNotItemLayout);
                txtHeading = view.FindViewById<TextView>(Resource.Id.txtHeadingTopNav);
                txtDialogTitle = view.FindViewById<TextView>(Resource.Id.txtDialogTitle);
                txtDialogIcon = view.FindViewById<TextView>(Resource.Id.txtDialogIcon);
                txtDescription = view.FindViewById<Com.MS.Square.Android.Expandabletextview.ExpandableTextView>(Resource.Id.txtDescription);
                imgThumbUrl = view.FindViewById<ImageView>(Resource.Id.imgThumbnailUrl);
                RelativeTopNav = view.FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                txtThumbIcon = view.FindViewById<TextView>(Resource.Id.txtThumbIon);
                mBtmLayout = view.FindViewById<LinearLayout>(Resource.Id.survey_botomLayout);
                mBtnNext = view.FindViewById<TextView>(Resource.Id.survey_mBtnNext);
                mBtnPrev = view.FindViewById<TextView>(Resource.Id.survey_mBtnPrev);
                mTxtSurveyCounter = view.FindViewById<TextView>(Resource.Id.txtSurveyCounter);
                mTxtSurveyOrderId = view.FindViewById<TextView>(Resource.Id.txtSurveyOrderId);
                mBtnNextArrow = view.FindViewById<Button>(Resource.Id.btnNextArrow);
                mBtnBackArrow = view.FindViewById<Button>(Resource.Id.btnBackArrow);
                mRelNext = view.FindViewById<RelativeLayout>(Resource.Id.relNext);
                mRelPrev = view.FindViewById<RelativeLayout>(Resource.Id.relPrev);
                this.mLinHead = view.FindViewById<LinearLayout>(Resource.Id.not_detail_no_actionlayout);
                this.MainLayout = view.FindViewById<LinearLayout>(Resource.Id.mainlayout);

                mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);

                // Glyph codes that only render correctly with the FontAwesome typeface set on
                // these views.
                mBtnNextArrow.Text = "\uf105";
                mBtnBackArrow.Text = "\uf104";

                txtBackIcon.Text = "\uf104";
                txtThumbIcon.Text = "\uf002";
                txtThumbIcon.SetTextColor(Color.Black);

                txtDialogIcon.Text = DialogTextIcon;
                txtDialogTitle.Text = listItems.Title;
                txtDialogIcon.ContentDescription = listItems.Title;

                // Replacing "\r\n" before "\n" matters: "A\r\nB\nC" becomes "A<br>B<br>C", whereas
                // the reverse order would leave "A\r<br>B<br>C". A null Description becomes an
                // empty string, so OnStart still runs its layout.
                description = (listItems.Description ?? string.Empty).Replace("\r\n", "<br>").Replace("\n", "<br>");


                // With no thumbnail URL, both the image and its overlay icon are removed from the
                // layout; otherwise Picasso loads the URL and shows the default image until it
                // arrives.
                if (String.IsNullOrEmpty(listItems.ThumbnailUrl))
                {
                    imgThumbUrl.Visibility = ViewStates.Gone;
                    txtThumbIcon.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtThumbIcon.Visibility = ViewStates.Visible;
                    if (string.IsNullOrEmpty(listItems.ThumbnailUrl))
                    {
                        imgThumbUrl.SetImageResource(Resource.Drawable.default_notification);
                    }
                    else
                    {
                        MyApp.picassoWithCache.Load(listItems.ThumbnailUrl).Placeholder(Resource.Drawable.default_notification).Into(imgThumbUrl);
                    }
                }

                // Tests the raw Description rather than the converted string, so a description
                // that is only whitespace still stays visible.
                txtDescription.Visibility = String.IsNullOrEmpty(listItems.Description) ? ViewStates.Gone : ViewStates.Visible;

                txtHeading.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mBtnNext.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
                mBtnPrev.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);


                // Top-bar colours come from shared hex strings in Utils; ParseColor throws on a
                // malformed value, which the catch below turns into a toast.
                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                #endregion


                imgThumbUrl.Click += delegate
                {
                    Intent i = new Intent(Intent.ActionView);
                    Android.Net.Uri u = Android.Net.Uri.Parse(listItems.ImageUrl);
                    i.SetDataAndType(u, "image/*");
                    StartActivity(i);
                    ctx.OverridePendingTransition(Resource.Animation.animation, Resource.Animation.animation2);
                };

                txtBackIcon.Click += delegate
                {
                    ctx.OnBackPressed();
                };

                // A positive ParentQuestionnaireId marks the dialogue as one step of a survey.
                // IndentityId is a zero-based position in SurveyUtility.surveyList, so with id 1
                // in a list of 3 the header reads "2" and " / 3".
                if (listItems.ParentQuestionnaireId > 0)
                {
                    mTxtSurveyOrderId.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Text = " / " + SurveyUtility.surveyList.Count.ToString();
                    mTxtSurveyOrderId.Text = (listItems.IndentityId + 1).ToString() ?? "";
                    mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                    mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);

                    mTxtSurveyCounter.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    mTxtSurveyOrderId.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                    mBtmLayout.Visibility = ViewStates.Visible;
                    // Next, previous and both arrows are routed to this fragment's OnClick.
                    mBtnNext.SetOnClickListener(this);
                    mBtnNext.Text = Resources.GetString(Resource.String.survey_Next);

                    mBtnPrev.SetOnClickListener(this);
                    mBtnPrev.Text = Resources.GetString(Resource.String.survey_Prev);

                    mBtnNextArrow.Visibility = ViewStates.Visible;
                    mBtnBackArrow.Visibility = ViewStates.Visible;
                    mBtnNextArrow.SetOnClickListener(this);
                    mBtnBackArrow.SetOnClickListener(this);

                    // The first item has no previous step, so the back area and arrow are hidden.
                    if (listItems.IndentityId == 0)
                    {
                        mRelPrev.Visibility = ViewStates.Gone;
                        mBtnBackArrow.Visibility = ViewStates.Gone;
                    }
                    // With 3 items, id 2 satisfies 2 >= 3 - 1 and is treated as last. If
                    // surveyList is empty, Count - 1 is -1 and every item counts as last. The next
                    // button then reads as submit, and the whole next area is hidden when the
                    // survey allows one response and has already been answered.
                    if (listItems.IndentityId >= SurveyUtility.surveyList.Count - 1)
                    {
                        isLastItem = true;
                        mBtnNext.Text = Resources.GetString(Resource.String.survey_submitbutton);
                        mBtnNextArrow.Visibility = ViewStates.Gone;
                        if (listItems.IsRespondOnlyOnce && SurveyUtility.CheckIfSurveyAnswered())
                            mRelNext.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading or binding is shown as a short toast with the
                // exception message; the partly bound view is still returned.
                Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
            }

            // Static flag read by DialogActivity; it is set even when loading failed.
            DialogActivity.isBackFromDialogue = true;
            return view;
        }


        public void DisplayAccesCodeScreen()
        {
            try
            {
                // The overlay is shown only when the dialogue has a code and codeStatusDict holds
                // an entry for this id whose value is false. An empty code, a missing entry or an
                // entry already set to true all leave the content visible.
                if (String.IsNullOrEmpty(listItems.Code) || !DialoguesDetailActivity.codeStatusDict.ContainsKey(NotificationId) || DialoguesDetailActivity.codeStatusDict[NotificationId])
                {
                    return;
                }
                else
                {
                    LayoutInflater inflater = LayoutInflater;
                    // Inflated with no parent, so the layout parameters are built by hand further
                    // down before the view is added.
                    codeView = inflater.Inflate(Resource.Layout.dialog_no_action_access_code, null, false);

                    var mBtnEnter = codeView.FindViewById<Button>(Resource.Id.confirm_code_submit_btn);
                    this.mEdtCode = codeView.FindViewById<EditText>(Resource.Id.notification_confirm_code);
                    var linearLayout18 = codeView.FindViewById<RelativeLayout>(Resource.Id.linearLayout18);
                    var header_txtBackIcon = codeView.FindViewById<TextView>(Resource.Id.discussion_back_tab_notitem_layout);
                    var txtHeading = codeView.FindViewById<TextView>(Resource.Id.discussion_heading_topnav);
                    var confirm_code_key_image = codeView.FindViewById<TextView>(Resource.Id.confirm_code_key_image);
                    var txtDescrip = codeView.FindViewById<TextView>(Resource.Id.txtComposeDescription);
                    mEdtCode.SetTextColor(Color.Black);

                    //set typefaces                
                    header_txtBackIcon.Text = "\uf104";
                    header_txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);

                    confirm_code_key_image.Text = "\uf023";
                    confirm_code_key_image.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);

                    txtDescrip.SetTypeface(FontFactory.GetFontLight(ctx), TypefaceStyle.Normal);

                    linearLayout18.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                    header_txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    txtHeading.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);

                    //add click events
                    header_txtBackIcon.Click += delegate
                    {
                        ctx.OnBackPressed();
                    };

                    // Entry is checked only on the button press; nothing validates while the user
                    // types.
                    mBtnEnter.Click += Code_SendBtn_Click;
                    // Hides the dialogue content while the code form is shown, but keeps the top
                    // bar with its back button on screen.
                    this.mLinHead.Visibility = ViewStates.Gone;
                    this.RelativeTopNav.Visibility = ViewStates.Visible;

                    LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                    layout.Gravity = GravityFlags.Center;
                    codeView.LayoutParameters = layout;
                    // Appended to MainLayout, so it appears after the existing children;
                    // Code_SendBtn_Click removes this same view.
                    this.MainLayout.AddView(codeView);
                }

            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Code_s the end_ button_ click.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void Code_SendBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty entry only shows the required-field toast and keeps the overlay.
                if (!String.IsNullOrEmpty(mEdtCode.Text.ToString()))
                {
                    // Plain string equality, so the match is exact and case-sensitive: "ab12" does
                    // not match a stored "AB12".
                    if (mEdtCode.Text.ToString() == listItems.Code)
                    {
                        // Marking the id true makes later DisplayAccesCodeScreen calls return at
                        // once, so the form is not shown again for this notification.
                        DialoguesDetailActivity.codeStatusDict[NotificationId] = true;
                        this.MainLayout.RemoveView(codeView);
                        this.mLinHead.Visibility = ViewStates.Visible;
                        InputMethodManager imm = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
                        // Hides the soft keyboard that the code field opened, using the activity's
                        // root window token.
                        imm.HideSoftInputFromWindow(ctx.Window.DecorView.RootView.WindowToken, 0);

                    }
                    else
                    {
                        Toast.MakeText(ctx, Resource.String.notification_accesscode_invalid_lable, ToastLength.Long).Show();
                        // A wrong code clears the field so the user starts the next attempt from
                        // an empty entry.
                        this.mEdtCode.Text = string.Empty;
                    }
                }
                else
                {
                    Toast.MakeText(ctx, Resource.String.notification_accesscode_requiered_lable, ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// This method is called when the fragment is visible to the user.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            // Null means OnCreateView did not get as far as building the description, so there is
            // nothing to lay out.
            if (description == null)
            {
                return;
            }
            try
            {
                // Both a thumbnail and a description are needed for flowing: the description is
                // placed to the right of the thumbnail, FlowTextHelper lays the text around the
                // image, and the image and its icon are brought to the front so the text does not
                // cover them.
                if (!string.IsNullOrEmpty(listItems.ThumbnailUrl) && !string.IsNullOrEmpty(listItems.Description))
                {
                    Display display = ctx.WindowManager.DefaultDisplay;
                    txtDescription.Text = "";
                    ((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).AddRule(LayoutRules.RightOf, Resource.Id.imgThumbnailUrl);
                    FlowTextHelper helper = new FlowTextHelper(ctx);
                    helper.tryFlowText(this, description, imgThumbUrl, txtDescription, display, 20);
                    imgThumbUrl.BringToFront();
                    txtThumbIcon.BringToFront();
                }
                else
                {
                    //remove the left padding from the flow text program
                    Display display = ctx.WindowManager.DefaultDisplay;
                    FlowTextHelper helper2 = new FlowTextHelper(ctx);
                    // Without a thumbnail, or with an empty description, the helper lays out the
                    // text without an image.
                    helper2.tryFlowTextWithoutImage(this, description, imgThumbUrl, txtDescription, display, 20);
                }
                txtThumbIcon.BringToFront();
                //Linkify the text contents
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.WebUrls | MatchOptions.EmailAddresses | MatchOptions.PhoneNumbers | MatchOptions.All;
                ((EllipsizeTextView)txtDescription.GetChildAt(0)).Text = listItems.Description;
            }
            catch (Exception ex)
            {
                // Layout errors are rethrown to the fragment lifecycle rather than reported as a
                // toast.
                throw;
            }
        }

        /// <summary>
        /// Does some things when survey is clicked
        /// </summary>
        /// <param name="isClick"></param>
        public void HandleSurveyClicked(bool isClick)
        {
            try
            {
                // Only a true argument closes the host activity, with a slide-out transition;
                // false leaves everything as it is.
                if (isClick)
                {
                    ctx.Finish();
                    ctx.OverridePendingTransition(Resource.Animation.animation, Resource.Animation.pull_right_out);
                }
            }
            catch (Exception ex)
            {

            }
        }
        public void HandleClicked(bool isClick)
        { }
    }
}
