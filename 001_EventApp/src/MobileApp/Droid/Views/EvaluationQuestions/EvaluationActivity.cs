/*
 * Builds an evaluation form at runtime for one program item: it loads question records for the ID
 * string passed in the launching Intent, shows a star rating bar or a multiline text box for each
 * question, and fills in answers saved earlier in the local database. Rating and typing events
 * keep the latest answer for each question ID in two dictionaries, which the background submit
 * path later reads. On submit, the code checks that every Grade question has a rating, then saves
 * each answer locally and posts the collected DTOs to the server. On success it marks the item
 * evaluated, awards gamification points and posts user state. The font scale is capped when the
 * base context is attached, so fixed pixel sizes still fit on large accessibility settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;

using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.Model;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Models;

using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;

namespace EventApp
{

    /// <summary>
    /// Portrait only, with an empty label, because the heading is drawn by the custom top
    /// navigation views.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EvaluationActivity : Activity
    {
        private TextView txtBackIcon, txtHeading;
        RelativeLayout RelativeTopNav;
        /// <summary>
        /// Raw string from the "EQIDs" Intent extra, passed unchanged to
        /// GetEvaluationQuestionByIDs, which decides its format.
        /// </summary>
        string EQIDs = string.Empty;
        int programItemId = 0;
        int eventId = 0;
        string AuthToken;
        /// <summary>
        /// Scratch value that holds the stored answer for the question currently being built in the
        /// OnCreate loop; each iteration overwrites it.
        /// </summary>
        EvaluationQuestionAnswer AllAnswer;

        List<EvaluationQuestion> listItems = new List<EvaluationQuestion>();
        List<EvaluationQuestionAnswer> EvaluationQuestionAnswer = new List<EvaluationQuestionAnswer>();
        ScrollView scrollView1;
        LinearLayout linearLayout1, MainLinearLyt;
        /// <summary>
        /// Maps EQID as text to the rating as text, e.g. "12" -&gt; "4". Only Grade questions whose
        /// bar has fired a change event are added, so its count serves as the completeness check at
        /// submit.
        /// </summary>
        Dictionary<string, string> AnswerGridDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Maps EQID as text to the current text box content; it can hold empty strings after the
        /// user clears a box, and SubmitBtnCode skips those.
        /// </summary>
        Dictionary<string, string> AnswerTextDictionary = new Dictionary<string, string>();
        TextView SubmitResponce;
        int totalServices = 0;
        int QueServicesStatus = 0;
        int QueServices = 0;
        string Prev_Answer = string.Empty;
        Button SubmitButton;
        int GlobleEventId = 0;
        /// <summary>
        /// One request object is reused for every submit attempt; SubmitBtnCode clears its DTO list
        /// first so a repeated tap does not resend earlier entries.
        /// </summary>
        ProgramEvaluationResponse mProgramEvaluationResponse;

        /// <summary>
        /// Because this is async void, everything after the first awaited secure-storage read,
        /// including SetContentView, runs only when that read completes.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The app ID is folded into each secure-storage key by GetFormattedAppString, so the
            // token and event ID are read for the current app.
            var appId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();

            // Create your application here
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();
            // Content is set only after the window feature request and the font scaling, because a
            // window feature must be requested before content is added.
            SetContentView(Resource.Layout.EvaluationActivity);
            Util.StatusBarColor(this);

            EQIDs = Intent.GetStringExtra("EQIDs");
            programItemId = Intent.GetIntExtra("programItemId", 0);
            eventId = Intent.GetIntExtra("eventId", 0);
            AuthToken = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
            string globalEventId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            // Convert.ToInt32 turns a null string into 0, so a missing stored value gives event 0;
            // non-numeric text throws instead.
            GlobleEventId = Convert.ToInt32(globalEventId);
            // The order of listItems fixes the index that each row's views carry as their Tag.
            listItems = SQLClient.getInstance().GetEvaluationQuestionByIDs(EQIDs);

            txtBackIcon = FindViewById<TextView>(Resource.Id.leftIcon);
            txtHeading = FindViewById<TextView>(Resource.Id.middleTitle);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            MainLinearLyt = FindViewById<LinearLayout>(Resource.Id.MainLinearLyt);

            txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // The character is a glyph from the icon font set on the previous line, and it is
            // shown as the back control.
            txtBackIcon.Text = "\uF104";

            RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
            txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
            txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

            scrollView1 = FindViewById<ScrollView>(Resource.Id.scrollView1);
            linearLayout1 = FindViewById<LinearLayout>(Resource.Id.linearLayout1);
            SubmitResponce = FindViewById<TextView>(Resource.Id.SubmitResponce);
            SubmitResponce.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

            // Parallel arrays sized to the question count, so index i ties together listItems[i],
            // its label, its text box and its rating bar.
            var txtQuestion = new TextView[listItems.Count];
            var txtAnswer = new EditText[listItems.Count];
            var mRatingBar = new RatingBar[listItems.Count];

            SubmitButton = new Button(this);
            SubmitButton.Text = this.Resources.GetString(Resource.String.SubmitResponce);
            SubmitButton.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            SubmitButton.TextSize = 16f;
            SubmitButton.Gravity = GravityFlags.Center;
            SubmitButton.Background = ContextCompat.GetDrawable(this, Resource.Drawable.customradiobuttonblue);
            SubmitButton.SetTextColor(Util.GetColorEx(this, Resource.Color.navigationwhiteText));
            // Width matches the parent, but the height is then fixed at 120 pixels, which
            // overrides MatchParent.
            var btnLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            btnLayoutParams.SetMargins(0, 15, 0, 10);
            btnLayoutParams.Height = 120;
            LinearLayout.LayoutParams lpQuestion = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            lpQuestion.SetMargins(0, 5, 0, 5);



            // Rating bars wrap their content and get an 80 px left margin, offset from the
            // question text.
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            layoutParams.SetMargins(80, 5, 0, 5);




            SubmitButton.LayoutParameters = btnLayoutParams;
            var SpinnerArrayAdapter = ArrayAdapter.CreateFromResource(this, Resource.Array.answer_array, Resource.Layout.radiobutton);
            SpinnerArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            for (int i = 0; i < listItems.Count; i++)
            {
                // Looks up the stored answer for this question and program item; null means it was
                // never answered, and Prev_Answer becomes empty.
                AllAnswer = SQLClient.getInstance().GetAllEvaluationAnswer(programItemId, listItems[i].EQID);
                Prev_Answer = (AllAnswer != null) ? AllAnswer.Answer : string.Empty;
                txtQuestion[i] = new TextView(this);
                txtAnswer[i] = new EditText(this);
                mRatingBar[i] = new RatingBar(this);

                txtQuestion[i].LayoutParameters = lpQuestion;
                txtAnswer[i].LayoutParameters = lpQuestion;
                mRatingBar[i].LayoutParameters = layoutParams;

                txtQuestion[i].Text = listItems[i].Question;
                txtQuestion[i].SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtQuestion[i].SetTextColor(Android.Graphics.Color.Black);
                txtQuestion[i].TextSize = 16f;

                txtAnswer[i].SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtAnswer[i].SetTextColor(Android.Graphics.Color.Black);
                txtAnswer[i].Gravity = GravityFlags.Top;
                txtAnswer[i].InputType = InputTypes.TextFlagMultiLine;
                txtAnswer[i].ShowSoftInputOnFocus = true;
                txtAnswer[i].SetSingleLine(false);
                txtAnswer[i].Background = ContextCompat.GetDrawable(this, Resource.Drawable.textboxes);
                txtAnswer[i].TextSize = 16f;
                txtAnswer[i].Text = string.Empty;
                txtAnswer[i].SetHeight(300);
                txtAnswer[i].SetCursorVisible(true);
                txtAnswer[i].SetHint(Resource.String.answer_hint);

                // Five stars with step 1 keep ratings as whole numbers, so Rating.ToString() gives
                // text such as "4", which Convert.ToInt32 can parse again at prefill.
                mRatingBar[i].NumStars = 5;
                mRatingBar[i].StepSize = 1;
                mRatingBar[i].ScaleX = 1.3f;
                mRatingBar[i].ScaleY = 1.3f;

                // In the standard rating bar drawable, layer 2 is the filled progress and layers 1
                // and 0 are the secondary and background stars; the empty layers share one tint
                // and the filled layer gets another.
                LayerDrawable stars = (LayerDrawable)mRatingBar[i].ProgressDrawable;
                stars.GetDrawable(2).SetColorFilter(Color.ParseColor("#FFD800"), PorterDuff.Mode.SrcAtop);
                stars.GetDrawable(1).SetColorFilter(Color.ParseColor("#B5B5B5"), PorterDuff.Mode.SrcAtop);
                stars.GetDrawable(0).SetColorFilter(Color.ParseColor("#B5B5B5"), PorterDuff.Mode.SrcAtop);

                // Both views are always added to the layout; the Type only toggles which one
                // shows, and any other type leaves both visible.
                if (listItems[i].Type == "Grade")
                {
                    mRatingBar[i].Visibility = ViewStates.Visible;
                    txtAnswer[i].Visibility = ViewStates.Gone;
                }
                else if (listItems[i].Type == "Text")
                {
                    mRatingBar[i].Visibility = ViewStates.Gone;
                    txtAnswer[i].Visibility = ViewStates.Visible;
                }

                // The for-loop variable is one variable captured by every lambda, so it equals
                // listItems.Count by the time a handler runs; the handlers read the row index back
                // from Tag instead.
                txtAnswer[i].Tag = i;
                mRatingBar[i].Tag = i;
                // Runs after every edit and replaces the stored text for the question by removing
                // and re-adding the key. It also fires when the prefill below sets Text, which
                // puts saved answers into the dictionary without any typing.
                txtAnswer[i].AfterTextChanged += (sender, e) =>
                {
                    try
                    {
                        EditText mtxtAnswer = sender as EditText;

                        if (AnswerTextDictionary.ContainsKey(listItems[(int)mtxtAnswer.Tag].EQID.ToString()))
                        {
                            AnswerTextDictionary.Remove(listItems[(int)mtxtAnswer.Tag].EQID.ToString());
                            AnswerTextDictionary.Add(listItems[(int)mtxtAnswer.Tag].EQID.ToString(), mtxtAnswer.Text);
                        }
                        else
                        {
                            AnswerTextDictionary.Add(listItems[(int)mtxtAnswer.Tag].EQID.ToString(), mtxtAnswer.Text);
                        }
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, "txtAnswer " + ex.Message, ToastLength.Short).Show();
                    }
                };

                // set on rating bar value changed listener
                mRatingBar[i].RatingBarChange += (sender, e) =>
                {
                    try
                    {
                        RatingBar ratingBar = sender as RatingBar;

                        // Same replace pattern as the text handler. Setting Rating during prefill
                        // raises this event, so previously saved grades count as answered in the
                        // mandatory check.
                        if (AnswerGridDictionary.ContainsKey(listItems[(int)ratingBar.Tag].EQID.ToString()))
                        {
                            AnswerGridDictionary.Remove(listItems[(int)ratingBar.Tag].EQID.ToString());
                            AnswerGridDictionary.Add(listItems[(int)ratingBar.Tag].EQID.ToString(), mRatingBar[(int)ratingBar.Tag].Rating.ToString());
                        }
                        else
                        {
                            AnswerGridDictionary.Add(listItems[(int)ratingBar.Tag].EQID.ToString(), mRatingBar[(int)ratingBar.Tag].Rating.ToString());
                        }

                        // Announces the new rating value for accessibility services.
                        Util.AnnounceTheEvent(this, mRatingBar[(int)ratingBar.Tag].Rating.ToString());
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, "mRatingBar " + ex.Message, ToastLength.Short).Show();
                    }
                };

                // Prefill runs after the handlers are attached so that it seeds the dictionaries.
                // A stored Grade answer must be integer text for Convert.ToInt32.
                if (!string.IsNullOrEmpty(Prev_Answer))
                {
                    if (listItems[i].Type == "Grade")
                        mRatingBar[i].Rating = Convert.ToInt32(Prev_Answer);
                    else if (listItems[i].Type == "Text")
                        txtAnswer[i].Text = Prev_Answer;
                }

                // Each question adds its label, text box and rating bar in that order; the Submit
                // button is appended after the last row.
                linearLayout1.AddView(txtQuestion[i]);
                linearLayout1.AddView(txtAnswer[i]);
                linearLayout1.AddView(mRatingBar[i]);
            }
            linearLayout1.AddView(SubmitButton);

            // Measure(0, 0) uses an unspecified measure spec, so each view reports its natural
            // content height rather than a height bounded by the screen.
            MainLinearLyt.Measure(0, 0);
            SubmitResponce.Measure(0, 0);
            linearLayout1.Measure(0, 0);
            int linearheight = linearLayout1.MeasuredHeight;
            int mainheight = MainLinearLyt.MeasuredHeight;
            int screenheight = MainLinearLyt.MeasuredHeight;
            int height = Resources.DisplayMetrics.HeightPixels;
            // When the content is shorter than the display, the fixed SubmitResponce view is used
            // and the in-list button is hidden. For example, content of 1500 px on a 1920 px
            // display shows SubmitResponce; otherwise the button sits at the end of the scrolling
            // list.
            if (screenheight < height)
            {
                //we are here during portrait mode~ but for smaller resolution devices~~
                SubmitButton.Visibility = ViewStates.Gone;
                SubmitResponce.Visibility = ViewStates.Visible;
            }
            else
            {
                //we are here during portrait mode~ but for larger resolution devices~~
                SubmitButton.Visibility = ViewStates.Visible;
                SubmitResponce.Visibility = ViewStates.Gone;
            }

            // Shows the progress HUD on the UI thread, then runs the keyboard hiding, the
            // mandatory check and the submission on a thread-pool task.
            SubmitResponce.Click += (o, e) =>
            {
                try
                {
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.AlertSubmitMessage));
                    Task.Run(() =>
                    {
                        InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                        inputManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);

                        // Only Grade questions are mandatory. For example, with three Grade
                        // questions and two rated, 2 != 3, so the HUD is dismissed, the buttons
                        // are re-enabled and an error dialog is shown.
                        if (AnswerGridDictionary.Count != listItems.Where(x => x.Type == "Grade").Count())
                        {
                            RunOnUiThread(() =>
                           {
                               SubmitResponce.Enabled = SubmitButton.Enabled = true;
                               CustomAndHudDialog.Shared.Dismiss();
                               DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.errettitle), Resources.GetString(Resource.String.ErrorFillBlankMandatoryQuestions), EvaluationFillBlank);
                           });
                            return;
                        }

                        // Called from the background task, SubmitBtnCode routes its UI changes
                        // through RunOnUiThread.
                        SubmitBtnCode();

                    });

                }
                catch (Exception ex)
                {
                    SubmitResponce.Enabled = SubmitButton.Enabled = true;
                    CustomAndHudDialog.Shared.Dismiss();
                    System.Console.WriteLine("error: " + ex.Message);
                }
            };

            // The in-list button forwards to SubmitResponce, so both submit controls share one
            // handler.
            SubmitButton.Click += (object sender, EventArgs e) =>
            {
                SubmitResponce.PerformClick();
            };

            txtBackIcon.Click += (object sender, EventArgs e) =>
            {
                OnBackPressed();
            };
            // Created at the end of OnCreate, before any submit can run; SubmitBtnCode writes into
            // it.
            mProgramEvaluationResponse = new ProgramEvaluationResponse();

            // The analytics call is fire-and-forget; its task is discarded.
            _ = Task.Run(() => { AnalyticsClient.Instance.TrackEvaluationQuestionClick(programItemId, AuthToken); });
        }

        /// <summary>
        /// Acts only on tablets below API 24 whose font scale exceeds 1.5. It clamps the scale to
        /// 1.5 and recomputes ScaledDensity, e.g. a density of 2.0 gives 3.0, then updates the base
        /// resources in place.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = Resources.Configuration;
            float configFontScale = Resources.Configuration.FontScale;

            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.N && Util.IsTablet(this) && configFontScale > 1.5)
            {
                configuration.FontScale = 1.5f;
                Android.Util.DisplayMetrics metrics = Resources.DisplayMetrics;
                GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }

        /// <summary>
        /// Runs off the UI thread from the submit handler; any exception is caught here and
        /// re-enables both submit controls so the user can retry.
        /// </summary>
        public async void SubmitBtnCode()
        {
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                NetworkInfo activeNetwork = connectivityManager.ActiveNetworkInfo;
                // ActiveNetworkInfo is null when no network is active, and that counts as offline.
                bool IsConnected = activeNetwork != null && activeNetwork.IsConnected;

                if (IsConnected)
                {
                    // Records the number of collected answers of both kinds.
                    totalServices = AnswerGridDictionary.Count + AnswerTextDictionary.Count;

                    // Resets the reused request list so only this attempt's answers are sent.
                    if (mProgramEvaluationResponse != null)
                    {
                        if (mProgramEvaluationResponse.programEvaluationsDtos != null)
                        {
                            mProgramEvaluationResponse.programEvaluationsDtos.Clear();
                        }
                        else
                            mProgramEvaluationResponse.programEvaluationsDtos = new List<ProgramEvaluationsDto>();
                    }

                    mProgramEvaluationResponse.programId = programItemId;

                    foreach (var item in AnswerGridDictionary)
                    {
                        System.Console.WriteLine("{0} = {1}", item.Key, item.Value);

                        for (int i = 0; i < 1; i++)
                        {

                            var mEvaluationQuestionAnswer = new Models.EvaluationQuestionAnswer
                            {
                                EQID = Convert.ToInt32(item.Key),
                                ProgramItemID = programItemId,
                                Type = "Grade",
                                Answer = item.Value,
                                Modified = DateTime.Now
                            };

                            // Each rating is saved locally before the upload, whatever the server
                            // later returns.
                            int result = SQLClient.getInstance().SaveEvaluationAnswer(mEvaluationQuestionAnswer);

                            // Rating text comes from Rating.ToString() and so is never empty;
                            // every rated question therefore goes into the request.
                            if (mEvaluationQuestionAnswer.Answer != string.Empty)
                            {

                                var EvaluationAnswerSubmit = new ProgramEvaluationsDto(Convert.ToInt32(item.Key), item.Value);
                                mProgramEvaluationResponse.programEvaluationsDtos.Add(EvaluationAnswerSubmit);

                                    RunOnUiThread(() =>
                                    {
                                        SubmitButton.Enabled = false;
                                        SubmitResponce.Enabled = false;
                                    });
                            }
                        }

                    }
                    foreach (var item in AnswerTextDictionary)
                    {
                        System.Console.WriteLine("{0} = {1}", item.Key, item.Value);
                        // Empty or whitespace-only text is neither saved locally nor sent, so
                        // clearing a box leaves any earlier stored text in place.
                        if (!string.IsNullOrWhiteSpace(item.Value) && !string.IsNullOrEmpty(item.Value))
                        {
                            var mEvaluationQuestionAnswer = new Models.EvaluationQuestionAnswer
                            {
                                EQID = Convert.ToInt32(item.Key),
                                ProgramItemID = programItemId,
                                Type = "Text",
                                Answer = item.Value,
                                Modified = DateTime.Now
                            };
                            int result = SQLClient.getInstance().SaveEvaluationAnswer(mEvaluationQuestionAnswer);

                            RunOnUiThread(() =>
                            {//in InProgress After save answer in DB we are Disabling button
                                SubmitButton.Enabled = false;
                                SubmitResponce.Enabled = false;
                            });

                            var EvaluationAnswerSubmit = new ProgramEvaluationsDto(Convert.ToInt32(item.Key), item.Value);

                            mProgramEvaluationResponse.programEvaluationsDtos.Add(EvaluationAnswerSubmit);
                        }

                    }


                    // Nothing to send, e.g. no Grade questions and all text boxes blank, so the
                    // HUD is dismissed and no request is made.
                    if (mProgramEvaluationResponse.programEvaluationsDtos == null || mProgramEvaluationResponse.programEvaluationsDtos.Count == 0)
                    {//if list is null {it will happen when user update Evalution} then dismiss custom and hud
                        CustomAndHudDialog.Shared.Dismiss();
                        return;
                    }

                    // The returned status is compared with "success" after trimming and
                    // lowercasing, so " Success " also counts.
                    var serviceStatus = await APIClient.getInstance().PostEvaluationQuestionResponse(AuthToken, mProgramEvaluationResponse);

                    if (serviceStatus.ToLower().Trim() == "success".ToLower().Trim())
                    {
                        // Marks the program item evaluated for this event, then, if gamification
                        // is enabled for the global event, records points under the
                        // AnswerEvaluationQuestion rule with the program item ID as the reference.
                        SQLClient.getInstance().UpdateProgramEvaluatedQuestionStatus(programItemId, eventId);
                        if (GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
                        {
                            GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerEvaluationQuestion, GlobleEventId, Convert.ToString(programItemId), true);
                        }

                        // If threshold is acheived - Show Reward on app

                        bool thresholdAchieved = GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId);

                        // The threshold is read after the points are saved, so the reward toast
                        // reflects this submission before the success dialog appears.
                        RunOnUiThread(() =>
                        {
                            if (thresholdAchieved)
                            {
                                CustomToastMessageRewards.DisplayRewardsToast(this);
                            }

                            CustomAndHudDialog.Shared.Dismiss();
                            CallFinalMessage("Success");
                        });

                        // Builds a state manager over the local user-state database and pushes the
                        // user's state for the global event to the user-state service.
                        IUserStateManagement objUserStateManagement = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_STATE_API_KEY"));
                        objUserStateManagement.PostStateEntityToServer(AuthToken, GlobleEventId);
                    }
                    else
                    {
                        // Any other status shows the error text through CallFinalMessage; the
                        // submit controls stay disabled if answers were collected.
                        CallFinalMessage("Error");
                    }
                }
                else
                {
                    // Offline: re-enables submit and shows the connection error; the
                    // EvaluationFillBlank callback does nothing, so the user stays on the form.
                    RunOnUiThread(() =>
                    {
                        SubmitButton.Enabled = true;
                        SubmitResponce.Enabled = true;
                        DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.errettitle), Resources.GetString(Resource.String.ErrorConnectToInternet), EvaluationFillBlank);
                        CustomAndHudDialog.Shared.Dismiss();
                    });
                }
            }
            catch (Exception ex)
            {
                RunOnUiThread(() =>
                {
                    SubmitButton.Enabled = true;
                    SubmitResponce.Enabled = true;
                    CustomAndHudDialog.Shared.Dismiss();
                    System.Console.WriteLine("error:" + ex.Message);
                });
            }
        }

        /// <summary>
        /// Only the exact text "Success" selects the success message; both branches use the same
        /// title and pass EvaluationStatus as the dialog callback.
        /// </summary>
        public void CallFinalMessage(string serviceStatus)
        {
            if (serviceStatus == "Success")
            {
                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.Alert_sucess), Resources.GetString(Resource.String.SuccessEvaluationSubmsg), EvaluationStatus);
            }
            else
            {
                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.Alert_sucess), Resources.GetString(Resource.String.ErrorEvaluationSubmsg), EvaluationStatus);
            }

        }

        /// <summary>
        /// Leaves the screen only when the dialog reports true through isClick.
        /// </summary>
        public void EvaluationStatus(bool isClick)
        {
            if (isClick)
            {
                OnBackPressed();
            }
        }

        /// <summary>
        /// No-op callback for dialogs that should leave the user on the form to correct answers.
        /// </summary>
        public void EvaluationFillBlank(bool isClick)
        {

        }

        /// <summary>
        /// Finishes the activity and replaces the default transition with the slide-in-left and
        /// push-out-right animations.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.pull_in_left, Resource.Animation.push_out_right);
        }

        protected override void AttachBaseContext(Context @base)
        {
            // Wraps the base context before attaching it, so every resource lookup in this
            // activity uses the capped font scale.
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Tablets are capped at Util.TabFontScaleFactor and phones at
        /// Util.MobileThresholdScaleFactor. When the system scale is above the cap, a new
        /// Configuration that sets only FontScale overrides that one field on top of the base
        /// configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            var metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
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


            // At or below the cap, the context's own configuration is applied unchanged.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
