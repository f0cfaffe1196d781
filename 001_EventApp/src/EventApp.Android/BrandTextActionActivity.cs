/*
 * Shows one brand text question on a portrait screen, lets the user type and post a text answer,
 * and opens the response viewer. OnCreate reads the auth token from secure storage and the brand
 * id from the launching intent, loads the matching Brand row from the local SQL store, then fills,
 * colours and sizes the views from that row. Every write of the answer box goes through
 * SQLClient.IsTextAnswerBrand: it runs on back, before viewing and before posting, and after a
 * successful post it runs again with an empty string. Network work runs in Task.Run, and every UI
 * update is marshalled back through RunOnUiThread while a shared HUD dialog stays up.
 * AttachBaseContext and SetTabletFontScaling both cap the system font scale before any layout is
 * inflated.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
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
using AndroidX.Core.Widget;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using Square.Picasso;

namespace EventApp
{
    /// <summary>
    /// Locked to portrait with AdjustResize, so the window shrinks rather than pans when the
    /// keyboard opens, and the global layout listener attached in OnCreate sees the new size. The
    /// class is also the expand and collapse listener for the description view.
    /// </summary>
    [Activity(Label = "", Theme = "@style/Theme.MyAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class BrandTextActionActivity : AndroidX.AppCompat.App.AppCompatActivity, Com.MS.Square.Android.Expandabletextview.ExpandableTextView.IOnExpandStateChangeListener
    {

        /// <summary>
        /// Title, icon glyph and the two action labels; ViewResponce opens results and SendResponce
        /// posts the answer.
        /// </summary>
        private TextView txtTitle, txtIcon, ViewResponce, SendResponce;
        private TextView txtBackIcon;
        private TextView txtHeading;
        /// <summary>
        /// Expandable description; child 0 is its inner text view, which the code casts to TextView
        /// or EllipsizeTextView, and child 1 is used for height in OnExpandStateChanged.
        /// </summary>
        Com.MS.Square.Android.Expandabletextview.ExpandableTextView txtDescription;

        EditText txtAnswer;
        private LinearLayout MainLayout, RelativeTopNav;
        /// <summary>
        /// The locally stored row for BrandId; it is null when the store has no match, and the code
        /// guards most uses with ?. but not those in ViewTextBrandResponce.
        /// </summary>
        Brand BrandlistItems;

        /// <summary>
        /// Icon glyph text taken from the "DialogTextIcon" intent extra and passed on to the
        /// response viewer.
        /// </summary>
        string TextIcon;
        private string AuthToken;
        /// <summary>
        /// Parsed from the "NotificationId" string extra; a missing extra gives 0 through
        /// Convert.ToInt32, and a non-numeric one throws into OnCreate's catch.
        /// </summary>
        private int BrandId;
        /// <summary>
        /// Copied from BrandlistItems.EnableResultToShowInApp; it stays false when no row is found,
        /// which hides or relabels ViewResponce.
        /// </summary>
        private bool EnableClientShowResults = false;
        InputMethodManager imm = null;
        TextView mTxtAnonymous;
        LinearLayout mLinBottom;
        ScrollView mScrollAction;
        ImageButton mImgExpColp;
        /// <summary>
        /// async void, so the awaits below let the activity finish its lifecycle callbacks before
        /// the views are filled; any exception in the body only shows its message in a short toast.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Window features must be requested before SetContentView, which is why this comes
            // first.
            RequestWindowFeature(WindowFeatures.NoTitle);
            // Runs before inflation so that any clamped scaled density is in effect when the
            // layout measures its text.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.events_dialogtext);
            Util.StatusBarColor(this);
            try
            {
                // The token key is scoped to the current app id, so the id must be read before the
                // token.
                var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                BrandId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                TextIcon = Intent.GetStringExtra("DialogTextIcon");

                // Looked up synchronously on the UI thread; the result drives almost every branch
                // below.
                BrandlistItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);

                txtBackIcon = FindViewById<TextView>(Resource.Id.IconTextBackBack);
                txtHeading = FindViewById<TextView>(Resource.Id.textHeading);
                txtTitle = FindViewById<TextView>(Resource.Id.TitleText);
                txtAnswer = FindViewById<EditText>(Resource.Id.TextTextAnswer);
                txtIcon = FindViewById<TextView>(Resource.Id.TitleIcon);
                ViewResponce = FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = FindViewById<TextView>(Resource.Id.SendResponce);
                txtDescription = FindViewById<Com.MS.Square.Android.Expandabletextview.ExpandableTextView>(Resource.Id.TitleText2);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.topactionnailbar);
                MainLayout = FindViewById<LinearLayout>(Resource.Id.mainLayout);
                mLinBottom = FindViewById<LinearLayout>(Resource.Id.linBottom);
                mScrollAction = FindViewById<ScrollView>(Resource.Id.scrollAction);
                mTxtAnonymous = FindViewById<TextView>(Resource.Id.textAnonymousResp);
                mImgExpColp = FindViewById<ImageButton>(Resource.Id.imExpColp);

                // Tapping empty space on the main layout hides the soft keyboard, using the decor
                // view's window token.
                MainLayout.Click += delegate {

                    ((InputMethodManager)GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                };
                imm = (InputMethodManager)this.GetSystemService(Context.InputMethodService);

                // The listener gets the views it resizes when the keyboard changes the window
                // height: the top bar, scroll area, bottom bar and description.
                MainLayout.ViewTreeObserver.AddOnGlobalLayoutListener(new DialogTextActionActivity.TextActionGlobalLayoutListener(this, MainLayout, RelativeTopNav, mScrollAction, mLinBottom, txtDescription));


                // A single character drawn with the FontAwesome typeface set further down.
                txtBackIcon.Text = "\uf104";
                txtIcon.Text = TextIcon;
                txtIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                if (BrandlistItems != null)
                {
                    // Everything inside this block is skipped when no row was found, leaving the
                    // title and description in their layout defaults.
                    EnableClientShowResults = BrandlistItems.EnableResultToShowInApp;
                    txtTitle.Text = BrandlistItems.Title ?? string.Empty;
                    txtIcon.ContentDescription = BrandlistItems.Title;

                    // A saved draft restores into the answer box, so text kept on back or before a
                    // failed send comes back on reopen.
                    if (!string.IsNullOrEmpty(BrandlistItems.TextAnswer))
                    {
                        txtAnswer.Text = BrandlistItems.TextAnswer;
                    }

                    if (!string.IsNullOrEmpty(BrandlistItems.Description))
                    {
                        txtDescription.Visibility = ViewStates.Visible;
                        string Content = BrandlistItems.Description ?? string.Empty;
                        ((TextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.WebUrls | Android.Text.Util.MatchOptions.PhoneNumbers | MatchOptions.EmailAddresses | MatchOptions.MapAddresses;
                        txtDescription.Text = Content;
                    }
                    else
                    {
                        txtDescription.Visibility = ViewStates.Gone;
                        txtDescription.Text = string.Empty;
                    }
                }
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Bold);
                ((TextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);


                mTxtAnonymous.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                // Shown only when the row exists and allows anonymous replies; a null row hides
                // it.
                mTxtAnonymous.Visibility = BrandlistItems?.EnableResponseAnonymously == true ? ViewStates.Visible : ViewStates.Gone;

                // Weight 1 with match-parent lets SendResponce fill the bottom bar when
                // ViewResponce is gone; it is applied only in the last branch below.
                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                param.Weight = 1;

                // Three cases: results allowed shows the button with its layout text; multiple
                // options without results shows it relabelled; neither hides it and widens
                // SendResponce.
                if (EnableClientShowResults)
                {
                    ViewResponce.Visibility = ViewStates.Visible;
                }
                else if (BrandlistItems?.EnableToSelectMultipleOptions == true)
                {
                    ViewResponce.Text =Resources.GetString(Resource.String.View_Their_Answer);
                    ViewResponce.Visibility = ViewStates.Visible;
                }
                else
                {
                    ViewResponce.Visibility = ViewStates.Gone;
                    SendResponce.LayoutParameters = param;
                }
                float fontScale = Resources.Configuration.FontScale;
                DisplayMetrics dm = Resources.DisplayMetrics;
                // Phone sizing is posted so it runs after the title text set above is in place;
                // tablets take the uniform auto-size range below instead.
                if (!Util.IsTablet(this, dm))
                {
                    txtTitle.Post(() =>
                    {
                        // The length is measured on the trimmed text with newlines removed, so a
                        // line break does not count as a character.
                        string text = txtTitle.Text.ToString().Trim().Replace("\n", "");
                        int textLength = text.Length;
                        // Split on single spaces, so two spaces in a row add an empty entry to the
                        // word count.
                        var words = text.Split(' ');
                        float dpis = Resources.DisplayMetrics.Density;

                        // For example, a 23-character title gets 33sp with 25px icon padding, or
                        // 28sp and 18px on screens with density 2 or less.
                        if (textLength <= 25)
                        {
                            txtTitle.SetTextSize(ComplexUnitType.Sp, 33);
                            txtIcon.SetPadding(0, 25, 0, 0);
                            if (dpis <= 2)
                            {
                                txtTitle.SetTextSize(ComplexUnitType.Sp, 28);
                                txtIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (words.Length <= 15 && words.Length > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            txtIcon.SetPadding(0, 17, 0, 0);
                            if (dpis <= 2)
                            {
                                txtIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, TextViewCompat.AutoSizeTextTypeUniform);
                        }
                    });
                }
                if (Util.IsTablet(this, dm))
                {

                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtTitle,
                    20, 35, 3,  // Minimum size: 20, Maximum: 35dp in 3dp steps (i.e. 20, 23, 26, ...)
                    (int)ComplexUnitType.Dip);
                }

                // With no description the answer box takes the full width and height of its
                // parent.
                if (string.IsNullOrEmpty(BrandlistItems?.Description))
                {
                    LinearLayout.LayoutParams answerParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                    txtAnswer.LayoutParameters = answerParams;
                }

                // These three posted callbacks run in the order they are posted, after the
                // description text was set above; each reads the inner view's LineCount.
                txtDescription.Post(() =>
                {
                    // Ten lines or fewer, or any tablet, gives the answer box a 20px top margin
                    // and the minimum height from ResponseInputHeight.
                    if (((TextView)txtDescription.GetChildAt(0)).LineCount <= 10|| Util.IsTablet(this))
                    {
                        LinearLayout.LayoutParams answerParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                        answerParams.SetMargins(0, 20, 0, 0);
                        txtAnswer.LayoutParameters = answerParams;
                        int inputHeight = (int)Resources.GetDimension(Resource.Dimension.ResponseInputHeight);
                        txtAnswer.SetMinHeight(inputHeight);
                    }
                });
                txtDescription.Post(() =>
                {
                    // Applies the same margin and minimum height when the description has eight
                    // lines or fewer.
                    if (((TextView)txtDescription.GetChildAt(0)).LineCount <= 8)
                    {
                        LinearLayout.LayoutParams answerParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                        answerParams.SetMargins(0, 20, 0, 0);
                        txtAnswer.LayoutParameters = answerParams;
                        int inputHeight = (int)Resources.GetDimension(Resource.Dimension.ResponseInputHeight);
                        txtAnswer.SetMinHeight(inputHeight);
                    }
                });

                // Function to restrict to 11 lines.
                txtDescription.Post(() =>
                {
                    // The cap of 11 lines matches the collapsed state that OnExpandStateChanged
                    // restores.
                    if (((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount > 11)
                    {
                        EllipsizeTextView textView = (EllipsizeTextView)txtDescription.GetChildAt(0);
                        textView.SetMaxLines(11);
                        textView.Ellipsize = TextUtils.TruncateAt.End;
                    }
                });

                // Checks for a connected active network before requesting response links; with
                // none it only shows the network-error toast.
                ViewResponce.Click += delegate
                {
                    ConnectivityManager Connectivity = (ConnectivityManager)this.GetSystemService("connectivity");
                    NetworkInfo internetInfo = Connectivity.ActiveNetworkInfo;
                    if (internetInfo != null && internetInfo.IsConnected)
                    {

                        ViewTextBrandResponce();
                    }
                    else
                    {

                        Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.app_network_error), ToastLength.Short);
                        toast.Show();
                    }

                };
                txtDescription.SetOnExpandStateChangeListener(this);

                SendResponce.Click += delegate
                {

                    // Whitespace-only answers are rejected with the write_a_response toast before
                    // any network check.
                    if (!string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        ConnectivityManager Connectivity = (ConnectivityManager)this.GetSystemService("connectivity");
                        NetworkInfo internetInfo = Connectivity.ActiveNetworkInfo;
                        if (internetInfo != null && internetInfo.IsConnected)
                        {

                            SendTextBrandResponce();
                        }
                        else
                        {

                            Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.app_network_error), ToastLength.Short);
                            toast.Show();
                        }
                    }
                    else
                    {
                        Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.write_a_response), ToastLength.Short);
                        toast.Show();
                    }

                };
                txtBackIcon.Click += delegate
                {
                    // Any non-empty text, whitespace included, is kept as a draft before leaving;
                    // the hardware back path in OnBackPressed does not save it.
                    if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        SQLClient.getInstance().IsTextAnswerBrand(BrandId, txtAnswer.Text);
                    }
                    OnBackPressed();

                };
                ((TextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.WebUrls | MatchOptions.PhoneNumbers | MatchOptions.EmailAddresses | MatchOptions.MapAddresses;

                if (!string.IsNullOrEmpty(BrandlistItems?.Description))
                {
                    // Each line break becomes a paragraph gap: "\r\n" is replaced first so its
                    // "\n" is not doubled, then runs of two breaks collapse back. For example
                    // "A\n\nB" becomes "A<br><br><br><br>B" and then "A<br><br>B".
                    string Content = BrandlistItems.Description.Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                    Content = Content.Replace("<br><br><br><br>", "<br><br>");
                    var display = WindowManager.DefaultDisplay; // deprecated
                    new FlowTextHelper(this).tryFlowTextWithoutImage(Content,  null, txtDescription,display, 20);

                    //To open HyperLink/WebLink to open in a new page.
                    ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.WebUrls | MatchOptions.PhoneNumbers | MatchOptions.EmailAddresses | MatchOptions.MapAddresses;
                    // Called after the flow helper, and with the raw Description rather than the
                    // converted Content.
                    Util.SetTextViewHTML((EllipsizeTextView)txtDescription.GetChildAt(0), this, BrandlistItems.Description);
                }
                // The accessibility description is this resource string with every "..." removed.
                txtAnswer.ContentDescription = Resources.GetString(Resource.String.write_response_here_text).Replace("...", "");

            }
            catch (Exception ex)
            {
                Toast toast = Toast.MakeText(this, ex.Message, ToastLength.Short);
                toast.Show();
            }
        }
        /// <summary>
        /// Applies only below API 24, only on tablets, and only above a 1.5 font scale. It clamps
        /// the scale to 1.5 and recomputes ScaledDensity from it; for example density 2.0 gives a
        /// scaled density of 3.0.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = Resources.Configuration;


            float fontScale = Resources.Configuration.FontScale;
            if ((int)Android.OS.Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && fontScale > 1.5)
            {
                configuration.FontScale = 1.5f;
                DisplayMetrics metrics = Resources.DisplayMetrics;
                var wm = this.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                // Refreshes the metrics from the default display before the scaled density is
                // overwritten.
                wm.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }

        }

        #region methods
        /// <summary>View text results Brand Response on On click ViewResponce. </summary>
        public void ViewTextBrandResponce()
        {
            // The HUD stays up until a callback below dismisses it; when BrandlistItems is null
            // the next line throws and the catch dismisses it.
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.sync_title), -1, CustomAndHudDialog.MaskType.Black);
            string allresp = "", myresp = "";
            try
            {
                // The id sent to the API comes from the stored row, while drafts elsewhere use the
                // BrandId taken from the intent.
                var brandId = BrandlistItems.brandId;
                var isMultipleResponse = BrandlistItems.EnableToSelectMultipleOptions;
                // Saves the current answer as a draft before leaving, under the same non-empty
                // rule as the back icon.
                if (!string.IsNullOrEmpty(txtAnswer.Text) || !string.IsNullOrWhiteSpace(txtAnswer.Text))
                {
                    SQLClient.getInstance().IsTextAnswerBrand(brandId, txtAnswer.Text);
                }
                //When both Enable To Select Multiple Options and Show results in app is ON.
                if (isMultipleResponse && BrandlistItems.EnableResultToShowInApp)
                {
                    // Both requests pass an empty type string. Each continuation posts its result
                    // to the UI queue before the final block below is posted, so the final check
                    // sees both values. If either is empty, that callback already dismissed the
                    // HUD and showed a toast, and the final block does nothing.
                    Task.Run(async () =>
                    {

                        await APIClient.getInstance().BrandViewResponses(AuthToken, brandId, "").ContinueWith((t1) =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.unable_post_answer), ToastLength.Short);
                                    toast.Show();
                                }
                                else
                                {
                                    allresp = t1.Result;
                                }
                            });
                        });
                        await APIClient.getInstance().ViewBrandsMyResponses(AuthToken, brandId, "").ContinueWith((t1) =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.unable_post_answer), ToastLength.Short);
                                    toast.Show();
                                }
                                else
                                {
                                    myresp = t1.Result;
                                }
                            });
                        });

                        RunOnUiThread(() =>
                        {
                            if (!string.IsNullOrEmpty(allresp) && !string.IsNullOrEmpty(myresp))
                            {
                                var participantId = Utils.GetMyParticipantId();
                                // The participant id is appended as an extra query parameter; for
                                // example "…?a=1" becomes "…?a=1&participantId=42".
                                string textUrl = allresp + "&participantId=" + participantId;
                                string MyRespUrl = myresp + "&participantId=" + participantId;
                                // The viewer receives both links plus flags that tell it which of
                                // the two to offer.
                                var TextActionIntent = new Intent(this, typeof(DialogViewResponceActivity));
                                TextActionIntent.PutExtra("textUrl", textUrl);
                                TextActionIntent.PutExtra("MyRespUrl", MyRespUrl);
                                TextActionIntent.PutExtra("DialogTextIcon", TextIcon);
                                TextActionIntent.PutExtra("title", BrandlistItems.Title);
                                TextActionIntent.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                                TextActionIntent.PutExtra("isMultiple", isMultipleResponse);
                                TextActionIntent.PutExtra("CanSeeResp", BrandlistItems.EnableResultToShowInApp);
                                StartActivity(TextActionIntent);
                                OverridePendingTransition(Resource.Animation.unmove, Resource.Animation.left_to_right);
                                CustomAndHudDialog.Shared.Dismiss();
                            }
                        });
                    });

                }
                //When  Enable To Select Multiple Options is ON but Show results in app is Off.
                else if (isMultipleResponse && !BrandlistItems.EnableResultToShowInApp)
                {
                    // Only the user's own responses are fetched here, and the participant id is
                    // appended as in the first branch.
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().ViewBrandsMyResponses(AuthToken, brandId, "").ContinueWith((t1) =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.unable_post_answer), ToastLength.Short);
                                    toast.Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    var participantId = Utils.GetMyParticipantId();
                                    string textUrl = t1.Result + "&participantId=" + participantId;
                                    var TextActionIntent = new Intent(this, typeof(DialogViewResponceActivity));
                                    TextActionIntent.PutExtra("textUrl", textUrl);
                                    TextActionIntent.PutExtra("DialogTextIcon", TextIcon);
                                    TextActionIntent.PutExtra("title", BrandlistItems.Title);
                                    TextActionIntent.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                                    TextActionIntent.PutExtra("isMultiple", isMultipleResponse);
                                    TextActionIntent.PutExtra("CanSeeResp", BrandlistItems.EnableResultToShowInApp);
                                    StartActivity(TextActionIntent);
                                    OverridePendingTransition(Resource.Animation.unmove, Resource.Animation.left_to_right);

                                }
                            });
                        });

                    });
                }
                //When Enable To Select Multiple Options is OFF but  Show results in app is ON.
                else if (!isMultipleResponse && BrandlistItems.EnableResultToShowInApp)
                {
                    // This branch passes the all-responses type string and forwards the returned
                    // link without a participant id.
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().BrandViewResponses(AuthToken, brandId, Resources.GetString(Resource.String.brand_all_responses_type)).ContinueWith((t1) =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.unable_post_answer), ToastLength.Short);
                                    toast.Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    var NowParticipantId = Utils.GetMyParticipantId();
                                    string textUrl = t1.Result;
                                    var TextActionIntent = new Intent(this, typeof(DialogViewResponceActivity));
                                    TextActionIntent.PutExtra("textUrl", textUrl);
                                    TextActionIntent.PutExtra("DialogTextIcon", TextIcon);
                                    TextActionIntent.PutExtra("title", BrandlistItems.Title);
                                    TextActionIntent.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                                    TextActionIntent.PutExtra("isMultiple", isMultipleResponse);
                                    TextActionIntent.PutExtra("CanSeeResp", BrandlistItems.EnableResultToShowInApp);
                                    StartActivity(TextActionIntent);
                                    OverridePendingTransition(Resource.Animation.unmove, Resource.Animation.left_to_right);

                                }
                            });
                        });
                    });
                }
                //When both Enable To Select Multiple Options and Show results in app is OFF.
                else
                {
                    // This branch passes the my-responses type string and also forwards the link
                    // unchanged.
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().ViewBrandsMyResponses(AuthToken, brandId, Resources.GetString(Resource.String.brand_my_responses_type)).ContinueWith((t1) =>
                        {
                            RunOnUiThread(() =>
                            {
                                if (string.IsNullOrEmpty(t1.Result))
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    Toast toast = Toast.MakeText(this, Resources.GetString(Resource.String.unable_post_answer), ToastLength.Short);
                                    toast.Show();
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    var NowParticipantId = Utils.GetMyParticipantId();
                                    string textUrl = t1.Result ;
                                    var TextActionIntent = new Intent(this, typeof(DialogViewResponceActivity));
                                    TextActionIntent.PutExtra("textUrl", textUrl);
                                    TextActionIntent.PutExtra("DialogTextIcon", TextIcon);
                                    TextActionIntent.PutExtra("title", BrandlistItems.Title);
                                    TextActionIntent.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                                    TextActionIntent.PutExtra("isMultiple", isMultipleResponse);
                                    TextActionIntent.PutExtra("CanSeeResp", BrandlistItems.EnableResultToShowInApp);
                                    StartActivity(TextActionIntent);
                                    OverridePendingTransition(Resource.Animation.unmove, Resource.Animation.left_to_right);

                                }
                            });
                        });
                    });
                }

            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast toast = Toast.MakeText(this, ex.Message, ToastLength.Short);
                toast.Show();
            }

        }

        /// <summary>Send Text Brand Response on click SendResponce. </summary>
        public void SendTextBrandResponce()
        {
            // The HUD is dismissed only in the result callback or in the catch.
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.sync_title), -1, CustomAndHudDialog.MaskType.Black);
            try
            {
                // The answer is stored locally before sending, so it survives a failed post and is
                // restored on the next open.
                SQLClient.getInstance().IsTextAnswerBrand(BrandId, txtAnswer.Text);

                Task.Run(async () =>
                {
                    await APIClient.getInstance().BrandPostTextFeedback(AuthToken, BrandId, txtAnswer.Text).ContinueWith((t1) =>
                        {
                            RunOnUiThread(() =>
                            {
                                // Exactly "success" clears both the box and the stored draft;
                                // every other result keeps the draft and shows the same
                                // unable_post_answer dialog.
                                if (t1.Result == "success")
                                {
                                    txtAnswer.Text = String.Empty;
                                    SQLClient.getInstance().IsTextAnswerBrand(BrandId, string.Empty);
                                    CustomAndHudDialog.Shared.Dismiss();
                                    DialogHelper.ShowSuccessMsg(this, "OK", "Response successfully posted.", HandleClicked, isCancelable: false);
                                }
                                else if (t1.Result == "failed" || t1.Result == "retry")
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    DialogHelper.ShowSuccessMsg(this, "OK", this.Resources.GetString(Resource.String.unable_post_answer), this.HandleClicked, isCancelable: false);
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss();
                                    DialogHelper.ShowSuccessMsg(this, "OK", this.Resources.GetString(Resource.String.unable_post_answer), this.HandleClicked, isCancelable: false);
                                }
                            });
                        });
                });
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast toast = Toast.MakeText(this, ex.Message, ToastLength.Short);
                toast.Show();
            }

        }

        /// <summary>
        /// Passed as the dialog button callback; it takes the click flag and does nothing with it.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
        }

        /// <summary>
        /// Finishes without saving the draft and plays the right_to_left exit animation.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.unmove, Resource.Animation.right_to_left);
        }

        /*readmore and less*/
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            // Collapsed restores the 11-line cap with a trailing ellipsis and the read-more
            // accessibility text; expanded removes the cap and the ellipsis.
            if (!isExpanded)
            {
                mImgExpColp.ContentDescription = this.Resources.GetString(Resource.String.expand_collapse_accessibility_ReadMore);

                mTxtDec.SetMaxLines(11);
                mTxtDec.Ellipsize = TextUtils.TruncateAt.End;
            }
            else
            {
                mImgExpColp.ContentDescription = this.Resources.GetString(Resource.String.expand_collapse_accessibility_ReadLess);
                mTxtDec.SetMaxLines(int.MaxValue);
                mTxtDec.Ellipsize = null;

                ((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).Height=mTxtDec.LayoutParameters.Height+txtDescription.GetChildAt(1).LayoutParameters.Height;
            }
        }

        // Add font size responsive e.g for web view etc..
        protected override void AttachBaseContext(Context context)
        {
            // Runs before OnCreate, so the capped font scale is in place before any resource or
            // layout is resolved.
            base.AttachBaseContext(useCustomConfig(context));
        }

        /// <summary>
        /// Caps the font scale at TabFontScaleFactor on tablets and at MobileThresholdScaleFactor
        /// on phones. Below either limit it builds the context from the unchanged current
        /// configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, displayMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    // A fresh Configuration with only FontScale set is used as the override for
                    // the new context.
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
        #endregion
    }
}
