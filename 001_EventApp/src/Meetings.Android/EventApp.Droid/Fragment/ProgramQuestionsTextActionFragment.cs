/*
 * Shows one free-text program question, prefills the answer box with any answer saved earlier, and
 * posts the typed answer to the server. OnCreate loads the saved response, and OnCreateView sizes
 * the app bar, builds and styles the views, reads credentials, and registers the fragment as a
 * global layout listener on the root layout. That listener hides the submit bar while the soft
 * keyboard covers more than 15% of the screen. Submitting checks connectivity, validates the text
 * on the UI thread, re-reads the token and posts. On "success" it saves the response locally,
 * shows a success dialog and pushes user state.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using EventApp.CustomAndHud;
using EventApp.Core;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using Google.Android.Material.AppBar;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using ProgramQuestionResponse = EventApp.Core.Model.ProgramQuestionResponse;
using static Android.Views.ViewTreeObserver;


namespace EventApp
{
    /// <summary>
    /// Implements IOnGlobalLayoutListener so OnGlobalLayout can react to the keyboard opening and
    /// closing.
    /// </summary>
    public class ProgramQuestionsTextActionFragment : Fragment, IOnGlobalLayoutListener
    {
        /// <summary>
        /// Host activity, set in OnAttach. It is the context for services, fonts, toasts, dialogs
        /// and UI-thread posts.
        /// </summary>
        AppCompatActivity ctx;
        LinearLayout linTopNavlayout, linSubmitBtn, linFeedBacklayout;
        TextView BtnSubmitResponse, txtBackIcon, txtAnonymous;
        TextView txtProgramquestionIcon, txtprogramquestionTitle, txtpageTitle;
        EditText txtAnswer;
        ScrollView scrollView;
        RelativeLayout Relrootlayout;
        AppBarLayout appbar;

        ProgramQuestion programQuestion;
        int programId;
        /// <summary>
        /// Saved answer, null when none was stored or the lookup failed. Only its Text is used, to
        /// prefill txtAnswer.
        /// </summary>
        ProgramQuestionResponse programQuestionResponse;

        /// <summary>
        /// After InitAllViews this refers to the same view as txtpageTitle, because both are looked
        /// up by the same id.
        /// </summary>
        TextView mTxtTopNavTitle;
        int GlobleEventId;
        /// <summary>
        /// Read in OnCreateView and read again before each post.
        /// </summary>
        string AuthToken;
        public ProgramQuestionsTextActionFragment()
        {
        }

        public ProgramQuestionsTextActionFragment(ProgramQuestion ProgramQuestion, int programid)
        {
            this.programQuestion = ProgramQuestion;
            this.programId = programid;
        }
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast comes after base.OnAttach, and a host that is not an AppCompatActivity
            // throws here.
            this.ctx = (AppCompatActivity)context;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                // Any failure leaves programQuestionResponse null, so the answer box starts empty.
                programQuestionResponse = SQLClient.getInstance().GetProgramQuestionResponse(programId, programQuestion.Id);
            }
            catch (Exception ex)
            {

            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = inflater.Inflate(Resource.Layout.programquestions_textaction, container, false);
            try
            {
                appbar = rootView.FindViewById<AppBarLayout>(Resource.Id.appbar);
                // The app bar takes screen height divided by 3.5: on a 1920 px screen that is
                // 548.57, which the cast truncates to 548 px.
                double height = this.Resources.DisplayMetrics.HeightPixels / 3.5;
                appbar.LayoutParameters.Height = (int)height;

                // InitAllViews must run first. AdjustTitleSizing can come before SetTextforViews
                // because on phones its work is posted and reads the title only after this method
                // returns, when the text is already set.
                InitAllViews(rootView);
                AdjustTitleSizing();
                SetTextforViews();
                SetTypeFaceforViews();
                SetTextColorforViews();
                SetBackgroundColor();
                HandleClicks();

                // An exception here, for example a FormatException from Convert, skips the
                // listener registration and the analytics call. The views are already set up by
                // then.
                int appID = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appID, "AuthToken")).Result;
                string gloableevent = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appID, "GlobalEventId")).Result;
                this.GlobleEventId = Convert.ToInt32(gloableevent);

                // OnGlobalLayout now runs on every layout pass of this view tree, including when
                // the keyboard resizes the window.
                Relrootlayout.ViewTreeObserver.AddOnGlobalLayoutListener(this);

                Task.Run(() =>
                {
                    AnalyticsClient.Instance.TrackProgramQuestionClick(programId, AuthToken);

                });
            }
            catch (Exception ex)
            {

            }

            return rootView;
        }
        void HideKeyboard()
        {
            try
            {
                var inputMethodManager = ctx.GetSystemService(Context.InputMethodService) as InputMethodManager;
                // Uses the decor view's window token, so the keyboard is hidden whichever field
                // has focus.
                inputMethodManager.HideSoftInputFromWindow(ctx.Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);


            }
            catch (Exception ex)
            {

            }
        }
        void SetTextColorforViews()
        {
            try
            {
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtprogramquestionTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtProgramquestionIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtpageTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtAnonymous.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));


            }

            catch (Exception ex)
            {

            }
        }
        void SetTypeFaceforViews()
        {
            try
            {

                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtprogramquestionTitle.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                txtProgramquestionIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                txtpageTitle.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
                txtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Bold);
                BtnSubmitResponse.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
            }

            catch (Exception ex)
            {

            }
        }
        void SetTextforViews()
        {
            try
            {
                txtBackIcon.Text = "\uF104";
                txtProgramquestionIcon.Text = "\uF086";
                txtProgramquestionIcon.ContentDescription = programQuestion.QuestionTitle;
                txtprogramquestionTitle.Text = programQuestion.QuestionTitle;
                BtnSubmitResponse.Text = Resources.GetString(Resource.String.Send);
                mTxtTopNavTitle.Text = Resources.GetString(Resource.String.app_head_activity);
                // Prefills only when saved text is non-empty, so an earlier blank answer leaves
                // the box empty.
                if (programQuestionResponse != null && !string.IsNullOrEmpty(programQuestionResponse.Text))
                {
                    txtAnswer.Text = programQuestionResponse.Text;
                }

            }

            catch (Exception ex)
            {

            }
        }
        void InitAllViews(View rootview)
        {
            try
            {
                Relrootlayout = rootview.FindViewById<RelativeLayout>(Resource.Id.rel_rootlayout);
                linSubmitBtn = rootview.FindViewById<LinearLayout>(Resource.Id.lin_submitbtn);
                linFeedBacklayout = rootview.FindViewById<LinearLayout>(Resource.Id.lin_feedbacklayout);
                txtprogramquestionTitle = rootview.FindViewById<TextView>(Resource.Id.txt_programquestion_title);
                txtBackIcon = rootview.FindViewById<TextView>(Resource.Id.txt_topnav_backicon);
                txtProgramquestionIcon = rootview.FindViewById<TextView>(Resource.Id.txt_programquection_icon);
                txtpageTitle = rootview.FindViewById<TextView>(Resource.Id.txt_topnav_title);
                txtAnonymous = rootview.FindViewById<TextView>(Resource.Id.txt_anonymous);
                linTopNavlayout = rootview.FindViewById<LinearLayout>(Resource.Id.lin_topnav_layout);
                BtnSubmitResponse = rootview.FindViewById<TextView>(Resource.Id.btnSubmitResponse);
                txtAnswer = rootview.FindViewById<EditText>(Resource.Id.txtAnswer);
                mTxtTopNavTitle = rootview.FindViewById<TextView>(Resource.Id.txt_topnav_title);
            }

            catch (Exception ex)
            {

            }
        }
        void HandleClicks()
        {
            try
            {

                BtnSubmitResponse.Click += BtnSubmitResponse_Click;

                txtBackIcon.Click += (sender, e) =>
                {
                    ctx.OnBackPressed();
                };

                // Tapping the app bar area dismisses the soft keyboard.
                appbar.Click += (sender, e) =>
                {
                    HideKeyboard();
                };


            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Connectivity is checked first, and without a connection only a toast is shown. The outer
        /// Task.Run immediately posts back to the UI thread because txtAnswer must be read there.
        /// </summary>
        async void BtnSubmitResponse_Click(object sender, EventArgs e)
        {
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager) ctx.GetSystemService(Context.ConnectivityService);
                var activeConnection = connectivityManager.ActiveNetworkInfo;
                if (activeConnection != null && activeConnection.IsConnected)
                {
                    CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.progress_please_wait));
                    await Task.Run(() =>
                   {

                       ctx.RunOnUiThread(async () =>
                       {
                           // A null, empty or whitespace-only answer shows the no-answer toast and
                           // then dismisses the HUD.
                           if (!string.IsNullOrWhiteSpace(txtAnswer.Text))
                           {
                               ProgramQuestionResponse TextResponse = new ProgramQuestionResponse();
                               TextResponse.ProgramId = programId;
                               TextResponse.ProgramQuestionId = programQuestion.Id;
                               TextResponse.Text = txtAnswer.Text;


                               await Task.Run(() =>
                               {
                                   // The token is re-read before each post, so the value stored at
                                   // send time is used.
                                   int appID = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                                   AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appID, "AuthToken")).Result;
                                   // The post is started but not awaited, so the HUD below is
                                   // dismissed once the request has been started. The reply is
                                   // handled later by this continuation.
                                   APIClient.getInstance().PostProgramQuestionTextFeedback(AuthToken, TextResponse).ContinueWith((t1) =>
                                   {
                                       ctx.RunOnUiThread(() =>
                                       {
                                           // The success path saves locally, shows the dialog and
                                           // pushes state, all on the UI thread. Any other reply
                                           // is ignored.
                                           if (t1.Result == "success")
                                           {
                                               SQLClient.getInstance().SaveProgramQuestionResponse(TextResponse);
                                               DialogHelper.ShowSuccessMsg(ctx, GetString(Resource.String.toast_success), Resources.GetString(Resource.String.message_sent), HandleClicked, true);
                                               new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "STATE_API_KEY_PLACEHOLDER")).PostStateEntityToServer(AuthToken, GlobleEventId);
                                           }
                                       });
                                   });
                               });
                           }
                           else
                           {
                               Toast.MakeText(ctx, Resources.GetString(Resource.String.noansweralert), ToastLength.Short).Show();
                           }
                           CustomAndHudDialog.Shared.Dismiss();
                       });
                   });
                }
                else
                {
                    Toast.MakeText(ctx, Resources.GetString(Resource.String.nointernetconnection), ToastLength.Short).Show();
                }
            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Callback for the success dialog. When it reports true, the activity navigates back.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
            if (isClick)
            {
                ctx.OnBackPressed();
            }
        }

        /// <summary>
        /// Phones apply the rules after layout, through Post. A title of 25 characters or fewer
        /// gets 33 dip, or 28 dip with an 18 px icon pad at density 2 or less. A title of 30
        /// characters and 4 words falls through to plain autosize, and 6 to 15 words autosize with
        /// a 17 or 13 px pad. Tablets autosize between 20 and 35 dip in steps of 3.
        /// </summary>
        void AdjustTitleSizing()
        {
            try
            {
                if (!Util.IsTablet(ctx))
                {
                    txtprogramquestionTitle.Post(() =>
                    {
                        string titleStr = txtprogramquestionTitle.Text.ToString().Trim().Replace("\n", "");
                        int nCharacters = titleStr.Length;
                        string[] words = titleStr.Split(' ');
                        float scalingRation = this.Resources.DisplayMetrics.Density;
                        int nLines = txtprogramquestionTitle.LineCount;

                        if (nCharacters <= 25)
                        {
                            txtprogramquestionTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 33);
                            txtProgramquestionIcon.SetPadding(0, 25, 0, 0);
                            if (scalingRation <= 2)
                            {
                                txtprogramquestionTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 28);
                                txtProgramquestionIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (words.Length <= 15 && words.Length > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtprogramquestionTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            txtProgramquestionIcon.SetPadding(0, 17, 0, 0);
                            if (scalingRation <= 2)
                            {
                                txtProgramquestionIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtprogramquestionTitle, TextViewCompat.AutoSizeTextTypeUniform);
                        }

                    });
                }
                if (Util.IsTablet(ctx))
                {
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtprogramquestionTitle, 20, 35, 3, (int)Android.Util.ComplexUnitType.Dip);
                }
            }
            catch (Exception e)
            {

            }
        }


        void SetBackgroundColor()
        {
            try
            {
                linTopNavlayout.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));

            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Compares the visible window bottom with the root height. With a 2000 px root and a
        /// visible bottom of 1200, the gap of 800 exceeds 300, so the keyboard is taken as open and
        /// the submit bar is hidden. A bottom of 1950 leaves a gap of 50, so the bar is shown
        /// again.
        /// </summary>
        public void OnGlobalLayout()
        {
            try
            {
                Android.Graphics.Rect r = new Android.Graphics.Rect();
                Relrootlayout.GetWindowVisibleDisplayFrame(r);
                bool isShow = false;
                int screenHeight = Relrootlayout.RootView.Height;
                if (screenHeight - r.Bottom > screenHeight * 0.15)
                {
                    if (!isShow)
                    {
                        linSubmitBtn.Visibility = ViewStates.Gone;
                        isShow = true;
                    }
                }
                else
                {
                    linSubmitBtn.Visibility = ViewStates.Visible;
                    isShow = false;
                }

            }

            catch (Exception ex)
            {

            }
        }
    }
}
