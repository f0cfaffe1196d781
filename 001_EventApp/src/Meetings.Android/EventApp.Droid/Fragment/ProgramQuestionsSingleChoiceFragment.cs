/*
 * Shows one single-choice program question as a list of options, preselects any answer saved
 * locally earlier, and posts the user's pick to the server. The constructor receives the question
 * and program id, OnAttach captures the host activity, and OnCreate loads the stored response from
 * the local SQL store. OnCreateView then reads the token and event id from secure storage and
 * builds the screen in a fixed order of steps. The list click handler and the send path share
 * tableItems and selectedRows: each click leaves selectedRows holding one option id, which
 * SendChoiceQuestionResponse reads on a background task. On a "success" reply the response is
 * saved locally, a success dialog is shown whose callback leaves the screen, and user state is
 * pushed to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using EventApp.CustomAndHud;
using EventApp.Core;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using ProgramQuestionResponse = EventApp.Core.Model.ProgramQuestionResponse;


namespace EventApp
{
    public class ProgramQuestionsSingleChoiceFragment : Fragment
    {
        /// <summary>
        /// Host activity, set in OnAttach. It is the context for fonts, toasts, dialogs, system
        /// services and UI-thread posts, so every view step depends on OnAttach having run first.
        /// </summary>
        AppCompatActivity ctx;
        LinearLayout mLinHeadLayout;
        RelativeLayout mRelTopNav;
        TextView mTxtTopNavBackIcon, mTxtTopNavTitle, mTxtQuestionIcon, mTxtQuestionTitle, mTxtAnonymous;
        NestedListView mlstOptions;
        TextView mTxtMyResponse, mTxtSendResponse;
        /// <summary>
        /// Adapter over tableItems. The click handler changes rows in place and then calls
        /// NotifyDataSetChanged on it so the list redraws.
        /// </summary>
        private BaseAdapter<DialogOptionBaseClass> adapter;

        /// <summary>
        /// One row per question option, built in SetRadioListView. Selected holds the strings
        /// "true" or "false", not a bool.
        /// </summary>
        List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
        /// <summary>
        /// Option ids, not list positions, of the current choice. Empty means nothing is chosen,
        /// and the send button refuses to submit in that case.
        /// </summary>
        List<int> selectedRows = new List<int>();
        ProgramQuestion mProgramQuestion;

        /// <summary>
        /// Read from secure storage in OnCreateView. AuthToken authorizes the analytics, feedback
        /// and state calls, and GlobleEventId is passed to the state upload.
        /// </summary>
        int GlobleEventId;
        string AuthToken = string.Empty;
        int programId;
        /// <summary>
        /// Earlier answer loaded in OnCreate. It is null when none was stored or the lookup failed,
        /// and then no option is preselected.
        /// </summary>
        ProgramQuestionResponse programQuestionResponse;
        public ProgramQuestionsSingleChoiceFragment()
        {
        }

        /// <summary>
        /// Stores the question and program id that OnCreate needs for the saved-response lookup and
        /// that the send path puts into the posted response.
        /// </summary>
        public ProgramQuestionsSingleChoiceFragment(ProgramQuestion programQuestion, int programid)
        {
            this.mProgramQuestion = programQuestion;
            this.programId = programid;
        }

        public override void OnAttach(Context context)
        {
            // The cast runs outside any try block, so a host that is not an AppCompatActivity
            // throws InvalidCastException here.
            ctx = (AppCompatActivity)context;
            base.OnAttach(context);
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                // The lookup is keyed by program id and question id. Any exception is swallowed
                // and leaves programQuestionResponse null.
                programQuestionResponse = SQLClient.getInstance().GetProgramQuestionResponse(programId, mProgramQuestion.Id);
            }
            catch (Exception ex)
            {
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = inflater.Inflate(Resource.Layout.programquestions_choice, container, false);

            try
            {
                // Each secure-storage task is waited on synchronously with .Result. Credentials
                // are read before the views are built because the analytics call below and later
                // sends use AuthToken.
                int appID = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appID, "AuthToken")).Result;
                string gloableevent = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appID, "GlobalEventId")).Result;
                // Convert.ToInt32 returns 0 for a null string but throws FormatException for
                // non-numeric text. Such a throw lands in the catch below, skips all view setup,
                // and the bare inflated layout is returned.
                this.GlobleEventId = Convert.ToInt32(gloableevent);
                // InitializeViews must come first, because every later step uses the views it
                // finds. SetTextValues must run before AdjustTitleSizing, which measures the title
                // text.
                InitializeViews(rootView);
                SetTextTypeFace();
                SetUIColors();
                SetTextValues();
                AdjustTitleSizing();
                SetRadioListView();
                AdjustClicks();

                // Analytics is sent on the thread pool so it does not hold up view creation. Its
                // result and any exception are never observed.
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

        #region Basic Function

        /// <summary>
        /// A view id missing from the layout gives null here. The styling steps that use it then
        /// throw inside their own try blocks, and the rest of that step is skipped.
        /// </summary>
        void InitializeViews(View rootView)
        {
            try
            {
                mRelTopNav = rootView.FindViewById<RelativeLayout>(Resource.Id.rel_topnav);
                mLinHeadLayout = rootView.FindViewById<LinearLayout>(Resource.Id.lin_head_layout);

                mTxtTopNavBackIcon = rootView.FindViewById<TextView>(Resource.Id.txt_topnav_backicon);
                mTxtTopNavTitle = rootView.FindViewById<TextView>(Resource.Id.txt_topnav_title);

                mTxtQuestionIcon = rootView.FindViewById<TextView>(Resource.Id.txt_question_icon);
                mTxtQuestionTitle = rootView.FindViewById<TextView>(Resource.Id.txt_question_title);

                mlstOptions = rootView.FindViewById<NestedListView>(Resource.Id.lst_options);
                mTxtMyResponse = rootView.FindViewById<TextView>(Resource.Id.txt_myresponse);
                mTxtSendResponse = rootView.FindViewById<TextView>(Resource.Id.txt_sendresponse);
                mTxtAnonymous = rootView.FindViewById<TextView>(Resource.Id.txt_anonymous);
            }
            catch (Exception ex)
            {

            }
        }
        void SetTextTypeFace()
        {
            try
            {
                mTxtTopNavTitle.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);

                mTxtTopNavBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mTxtQuestionIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);

                mTxtQuestionTitle.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Bold);
                mTxtSendResponse.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
            }

            catch (Exception ex)
            {

            }
        }

        void SetUIColors()
        {
            try
            {
                mRelTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                mLinHeadLayout.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                mTxtQuestionTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                mTxtQuestionIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                mTxtAnonymous.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                mTxtTopNavBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                mTxtTopNavTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            }

            catch (Exception ex)
            {

            }
        }

        void SetTextValues()
        {
            try
            {
                // These characters are glyphs of the FontAwesome typeface set in SetTextTypeFace.
                // ContentDescription gives screen readers the question title instead of the glyph.
                mTxtTopNavBackIcon.Text = "\uF104";
                mTxtQuestionIcon.Text = "\uF080";
                mTxtQuestionIcon.ContentDescription = mProgramQuestion.QuestionTitle;
                mTxtTopNavTitle.Text = Resources.GetString(Resource.String.app_head_activity);
                mTxtQuestionTitle.Text = mProgramQuestion.QuestionTitle;

            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// On phones the rules run in Post, after the title has been laid out. A title of 25
        /// characters or fewer uses a fixed size: "How was the session?" has 20 characters, so it
        /// gets 33 dip, or 28 dip with an 18 px icon pad when density is 2 or less. Longer titles
        /// of 6 to 15 space-separated words autosize with a 17 px pad (13 px at density 2 or less).
        /// All other titles autosize without changing the pad. Tablets autosize between 20 and 35
        /// dip in steps of 3.
        /// </summary>
        void AdjustTitleSizing()
        {
            try
            {
                if (!Util.IsTablet(ctx))
                {
                    mTxtQuestionTitle.Post(() =>
                    {
                        string titleStr = mTxtQuestionTitle.Text.ToString().Trim().Replace("\n", "");
                        int nCharacters = titleStr.Length;
                        // Words are counted by single spaces, so a double space adds an empty
                        // entry and raises the count.
                        string[] words = titleStr.Split(' ');
                        float scalingRation = Resources.DisplayMetrics.Density;
                        int nLines = mTxtQuestionTitle.LineCount;

                        if (nCharacters <= 25)
                        {
                            mTxtQuestionTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 33);
                            mTxtQuestionIcon.SetPadding(0, 25, 0, 0);
                            if (scalingRation <= 2)
                            {
                                mTxtQuestionTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 28);
                                mTxtQuestionIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (words.Length <= 15 && words.Length > 5)
                        {
                            AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(mTxtQuestionTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                            mTxtQuestionIcon.SetPadding(0, 17, 0, 0);
                            if (scalingRation <= 2)
                            {
                                mTxtQuestionIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(mTxtQuestionTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                        }

                    });
                }
                if (Util.IsTablet(ctx))
                {
                    AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(mTxtQuestionTitle, 20, 35, 3, (int)Android.Util.ComplexUnitType.Dip);
                }
            }
            catch (Exception e)
            {

            }
        }
        void SetRadioListView()
        {
            try
            {
                // With a null or empty option list, no rows and no adapter are set, and
                // selectedRows stays empty, so Send only ever shows the no-answer toast.
                if (mProgramQuestion.ProgramQuestionOptions != null && mProgramQuestion.ProgramQuestionOptions.Count > 0)
                {

                    foreach (var item in mProgramQuestion.ProgramQuestionOptions)
                    {
                        tableItems.Add(new DialogOptionBaseClass
                        {
                            Id = item.Id,
                            OptionTitle = item.OptionName,
                            DialogueType = "Single",
                            Selected = "false"
                        });
                    }

                    if(programQuestionResponse != null)
                    {
                        // Matches the saved OptionId against the option ids. If that option is
                        // gone, nothing is preselected and selectedRows stays empty. Only the
                        // first match is marked.
                        var selectedresult = tableItems.Where(item => item.Id == programQuestionResponse.OptionId);
                        if (selectedresult != null && selectedresult.Any())
                        {
                            selectedresult.FirstOrDefault().Selected = "true";
                            selectedRows.Clear();
                            selectedRows.Add(programQuestionResponse.OptionId);
                        }
                    }                   

                    adapter = new DialogOptionListAdapter(ctx, tableItems, true);
                    mlstOptions.Adapter = adapter;
                }
            }

            catch (Exception ex)
            {

            }
        }

        void AdjustClicks()
        {
            try
            {
                mTxtTopNavBackIcon.Click += (sender, e) =>
                {
                    ctx.OnBackPressed();
                };

                // e.Position indexes tableItems directly, which holds one row per option in the
                // same order. The handler clears every flag, marks the clicked row, replaces
                // selectedRows with that row's id, and announces the choice for accessibility.
                mlstOptions.ItemClick += (sender, e) =>
                {
                    try
                    {
                        DialogOptionBaseClass item = tableItems[e.Position];
                        for (int i = 0; i < mProgramQuestion.ProgramQuestionOptions.Count; i++)
                        {
                            tableItems[i].Selected = "false";
                        }
                        adapter.NotifyDataSetChanged();
                        item.Selected = "true";
                        adapter.NotifyDataSetChanged();
                        selectedRows.Clear();
                        selectedRows.Add(item.Id);
                        Util.AnnounceTheEvent(ctx, Resources.GetString(Resource.String.education) + " " + item.OptionTitle);
                    }
                    catch (Exception ex)
                    {

                    }
                };

                // Submits only when an option is chosen and ActiveNetworkInfo reports a
                // connection. Otherwise a toast explains which condition failed.
                mTxtSendResponse.Click += (sender, e) =>
                {
                    if (selectedRows.Count > 0)
                    {
                        var activeConnection = ((ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                        if (activeConnection != null && activeConnection.IsConnected)
                        {
                            SendChoiceQuestionResponse();
                        }
                        else
                        {
                            Toast.MakeText(ctx, Resources.GetString(Resource.String.nointernetconnection), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(ctx, Resources.GetString(Resource.String.noansweralert), ToastLength.Short).Show();
                    }
                };
            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Shows a progress HUD, then builds and posts the response on a background task. The HUD
        /// is dismissed after the awaited post completes, whatever the reply. Any reply other than
        /// "success" closes the HUD and leaves the screen open with no message.
        /// </summary>
        void SendChoiceQuestionResponse()
        {
            try
            {
               
                CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.progress_please_wait));
                Task.Run(async () =>
                {
                    ProgramQuestionResponse SingleChoiceResponse = new ProgramQuestionResponse();
                    SingleChoiceResponse.ProgramId = programId;
                    if (selectedRows.Count >= 0)
                    {
                        // Reads the single chosen id. Send only calls this method when
                        // selectedRows is not empty.
                        int optionId = selectedRows[0];
                        SingleChoiceResponse.ProgramQuestionId = mProgramQuestion.Id;
                        SingleChoiceResponse.OptionId = optionId;
                        // OptionIds refers to the selectedRows list itself, so a later click that
                        // changes selectedRows also changes this response's OptionIds.
                        SingleChoiceResponse.OptionIds = selectedRows;
                        SingleChoiceResponse.Text = string.Empty;

                        await APIClient.getInstance().PostProgramQuestionOptionFeedback(AuthToken, SingleChoiceResponse).ContinueWith(t =>
                        {
                            if (t.Result == "success")
                            {
                                // The local save and the dialog are posted to the UI thread. The
                                // state push below runs on the continuation's thread.
                                ctx.RunOnUiThread(() =>
                                {
                                    SQLClient.getInstance().SaveProgramQuestionResponse(SingleChoiceResponse);
                                    DialogHelper.ShowSuccessMsg(ctx, GetString(Resource.String.toast_success), Resources.GetString(Resource.String.message_sent), HandleClicked, true);
                                });

                               new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "STATE_API_KEY_PLACEHOLDER")).PostStateEntityToServer(AuthToken, GlobleEventId);
                            }
                        });
                    }
                    CustomAndHudDialog.Shared.Dismiss();
                });
            }

            catch (Exception ex)
            {
                // Only exceptions thrown while showing the HUD or starting the task reach this
                // catch. Errors inside the task do not.
                CustomAndHudDialog.Shared.Dismiss();
            }
        }

        /// <summary>
        /// Callback for the success dialog. When it reports true, the activity navigates back and
        /// closes the question.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
            if (isClick)
            {
                ctx.OnBackPressed();
            }
        }
        #endregion
    }
}
