/*
 * Creates a new note or edits an existing one for the current event and participant, storing it in
 * the local database through SQLClient. OnCreate reads the event id and auth token from secure
 * storage and the note id from the intent, where 0 means a new note. An existing note is loaded
 * and marked read. The note is saved from three places: the Save tap, OnBackPressed, and OnPause
 * when back was not pressed. Each save inserts while NoteId_ is 0 and updates otherwise. After the
 * first insert NoteId_ holds the new id, so later saves update that row, and gamification points
 * are only awarded on the insert. AttachBaseContext caps the system font scale before any
 * resources load.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Text.Style;
using Android.Text;
using System.Threading.Tasks;
using EventApp.Models;
using EventApp.CustomView.RewardsToastMessages;
using Android.Provider;
using Android.Net;
using EventApp.HelperClasses;
using EventApp.Core.Gamification;
using static Xamarin.Essentials.Platform;
namespace EventApp
{
    #region Actvity for Add/ Edit notes
    /// <summary>
    /// Portrait-only screen whose title text is set at run time to the note's timestamp.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AddNotesActivity : Activity
    {
        #region Private Members
        private TextView lblMainHeaderTitle;
        private TextView txtBackArrow;
        private TextView txtAddNotes;
        private TextView txtShare;
        private TextView txtDelete;
        private RelativeLayout RelativeTopNav;
        private EditText txtAnswer;
        private LinearLayout linearLayoutbottom;
        /// <summary>
        /// Set once in OnCreate and passed to every insert and update, so the stored time is when
        /// the screen opened, not when the note was last saved.
        /// </summary>
        DateTime CurrentDate;
        private string ParticipantEmailId = string.Empty;
        private string GlobleEventId = string.Empty;
        private int ParticipantId;
        /// <summary>
        /// Id of the note being edited; 0 until the note exists in the database, and the switch
        /// between insert and update in every save path.
        /// </summary>
        int NoteId_;
        #endregion
        EventApp.Models.Notes NoteItems;
        /// <summary>
        /// Set by OnBackPressed so that the OnPause which follows Finish does not save the note a
        /// second time.
        /// </summary>
        bool isBackButtonPressed;
        #region Properties
        string AuthToken;
        #endregion

        #region public methods
        /// <summary>
        /// OnCreate is async void, so it returns to the framework at the first await; view lookups
        /// and click handlers are set up only after the secure-storage reads complete.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {
                RequestWindowFeature(WindowFeatures.NoTitle);
                SetTabletFontScaling();
                SetContentView(Resource.Layout.AddNotes);
                Util.StatusBarColor(this);
                isBackButtonPressed = false;

                {
                    var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                    GlobleEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                    AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                }
                // The extra is a string; when it is absent GetStringExtra gives null, which
                // Convert.ToInt32 turns into 0, meaning a new note.
                NoteId_ = Convert.ToInt32(Intent.GetStringExtra("NoteId_"));
                var objParticipant = SQLClient.getInstance().GetParticipantInformation();
                if (objParticipant != null)
                {
                    Console.Error.WriteLine("part Id" + objParticipant.participantId.ToString() + "-----");
                    // A participant id of 0 is treated as no participant, leaving ParticipantId at
                    // 0 and the email empty.
                    if (objParticipant.participantId != 0)
                    {
                        ParticipantEmailId = objParticipant.Email;
                        ParticipantId = objParticipant.participantId;
                    }
                }

                txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
                txtAddNotes = FindViewById<TextView>(Resource.Id.txtAddNotes);
                txtDelete = FindViewById<TextView>(Resource.Id.txtDelete);
                txtShare = FindViewById<TextView>(Resource.Id.txtShare);
                txtAnswer = FindViewById<EditText>(Resource.Id.txtAnswer);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.LinearLayoutbottom);
                // Focus the text field and open the keyboard so the user can type as soon as the
                // screen appears.
                txtAnswer.SetCursorVisible(true);
                txtAnswer.RequestFocus();
                GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>().ShowSoftInput(txtAnswer, 0);
                lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtShare.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDelete.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackArrow.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtAddNotes.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                txtAddNotes.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                lblMainHeaderTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));

                // Editing mode: show the saved text, show the bottom bar, hide the cursor until
                // the field is tapped, and record that the note was opened.
                if (NoteId_ != 0)
                {
                    NoteItems = SQLClient.getInstance().GetNoteById(Convert.ToInt32(GlobleEventId), ParticipantId, NoteId_);
                    txtAnswer.Text = NoteItems.NoteDescription;
                    linearLayoutbottom.Visibility = ViewStates.Visible;
                    txtAnswer.SetCursorVisible(false);
                    SQLClient.getInstance().NoteIsRead(NoteId_);
                }

                // The header shows the abbreviated month, day, year and a 12-hour time with AM/PM
                // designator.
                CurrentDate = DateTime.Now;
                Console.WriteLine(CurrentDate);
                // These strings are drawn with the icon typeface applied to each view above.
                txtBackArrow.Text = "\uf104";
                txtAddNotes.Text = Resources.GetString(Resource.String.strSave);
                txtShare.Text = "\uf045";
                txtDelete.Text = "\uf1f8";
                lblMainHeaderTitle.Text = CurrentDate.ToString("MMM dd, yyyy, hh:mm tt");


                txtBackArrow.Click += (sender, e) =>
                {
                    OnBackPressed();
                };

                // Save: hide the keyboard, insert or update depending on NoteId_, then leave
                // editing mode.
                txtAddNotes.Click += (sender, e) =>
                {
                    GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>().HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                    if (NoteId_ == 0)
                    {
                        // InsertNotes returns the new row id; 0 is treated as failure and reported
                        // in a toast.
                        int NoteId = SQLClient.getInstance().InsertNotes(txtAnswer.Text, Convert.ToInt32(GlobleEventId), ParticipantId, CurrentDate);
                        if (NoteId != 0)
                        {
                            // Points are only earned on the first insert; updates never award
                            // points.
                            if (GamificationClass.Instance.GetIfGamificationEnabled(Convert.ToInt32(GlobleEventId)))
                            {
                                var cm = (ConnectivityManager)GetSystemService(ConnectivityService);
                                var activeNetwork = cm.ActiveNetworkInfo;
                                // ActiveNetworkInfo is null when there is no network, which counts
                                // as offline.
                                bool isOnline = (activeNetwork != null) && activeNetwork.IsConnected;
                                if (isOnline)
                                {
                                    // The award runs on a background task that is not awaited, so
                                    // the handler goes on at once and the threshold check below
                                    // does not wait for it.
                                    Task.Run(async () =>
                                    {
                                        await GamificationClass.Instance.EarnPoints(AuthToken, (int)Core.Model.GamificationRule.AddNotes, Convert.ToString(NoteId), Convert.ToInt32(GlobleEventId));
                                    });
                                }
                                else
                                {
                                    // Offline, the award for this note id is stored in the local
                                    // database instead of being sent.
                                    GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AddNotes, Convert.ToInt32(GlobleEventId), Convert.ToString(NoteId), false, 1);
                                }

                                if (GamificationClass.Instance.IsAThresHoldAchieved(Convert.ToInt32(GlobleEventId)))
                                {
                                    CustomToastMessageRewards.DisplayRewardsToast(this);
                                }
                            }
                            // Keep the new id so that every later save from this screen updates
                            // this note instead of inserting another.
                            NoteId_ = NoteId;
                        }
                        else
                        {
                            Toast.MakeText(this, "Could not insert notes due to sqlite error", ToastLength.Short).Show();
                        }
                        linearLayoutbottom.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        // UpdateNotes returns the note id on success and 0 on failure; on failure
                        // NoteId_ is left unchanged.
                        int NoteId = SQLClient.getInstance().UpdateNotes(NoteId_, txtAnswer.Text, Convert.ToInt32(GlobleEventId), ParticipantId, CurrentDate);
                        if (NoteId != 0)
                        {
                            NoteId_ = NoteId;
                        }
                        else
                        {
                            Toast.MakeText(this, "Could not Update notes due to sqlite error", ToastLength.Short).Show();
                        }
                        linearLayoutbottom.Visibility = ViewStates.Visible;
                    }
                    txtAnswer.SetCursorVisible(false);
                    Util.AnnounceTheEvent(this, Resources.GetString(Resource.String.strNoteSaved));
                    // Save stays hidden until the field is tapped or its text changes.
                    txtAddNotes.Visibility = ViewStates.Invisible;
                };
                // Tapping the text returns to editing mode: hide the bottom bar, show the cursor
                // and the Save button.
                txtAnswer.Click += (sender, e) =>
                {
                    linearLayoutbottom.Visibility = ViewStates.Gone;
                    txtAnswer.SetCursorVisible(true);
                    txtAddNotes.Visibility = ViewStates.Visible;
                };
                // Save is shown for any non-empty text, including whitespace only, which the Save
                // handler will store; the back and pause paths skip whitespace-only text.
                txtAnswer.AfterTextChanged += (a, b) =>
                {
                    try
                    {
                        txtAddNotes.Visibility = string.IsNullOrEmpty(txtAnswer.Text) ? ViewStates.Invisible : ViewStates.Visible;
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };
                // Asks for confirmation; HandleNotes receives the dialog's answer as a bool.
                txtDelete.Click += (sender, e) =>
                {
                    DialogHelper.RetryOrCancel(this, this.Resources.GetString(Resource.String.strNoteDelete), this.Resources.GetString(Resource.String.strCancel),
                   this.Resources.GetString(Resource.String.strYes), HandleNotes);
                };
                txtShare.Click += (sender, e) =>
                {

                    var shareContext = txtAnswer.Text;
                    if (txtAnswer.Text.Length > 40)
                    {
                        shareContext = shareContext.Substring(0, 40);
                    }
                    // The full field text is shared as plain text through the system chooser.
                    Intent msgIntent = new Intent(Intent.ActionSend);
                    msgIntent.PutExtra(Intent.ExtraText, txtAnswer.Text);
                    msgIntent.SetType("text/plain");
                    StartActivity(Intent.CreateChooser(msgIntent, "Share"));
                    OverridePendingTransition(Resource.Animation.slide_left_enter,
                    Resource.Animation.slide_left_exit);
                };
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                Finish();
            }
        }

        /// <summary>
        /// On API levels below 24, tablets with a font scale above 1.5 are clamped to 1.5 and
        /// ScaledDensity is recomputed from it; for example, a density of 2.0 gives a ScaledDensity
        /// of 3.0. UpdateConfiguration then applies this to the base context's resources.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = this.Resources.Configuration;
            float scale = this.Resources.Configuration.FontScale;
            int osVersion = (int)Android.OS.Build.VERSION.SdkInt;
            if (osVersion < 24 && Util.IsTablet(this) && scale > 1.5)
            {
                configuration.FontScale = 1.5f;
                var metrics =  this.Resources.DisplayMetrics;
                GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }

        /// <summary>
        /// Deletes the note only when isClick is true, then leaves through OnBackPressed; false
        /// does nothing.
        /// </summary>
        public void HandleNotes(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    SQLClient.getInstance().deleteNotesById(NoteId_);
                    OnBackPressed();
                }
            }
            catch (Exception r)
            {
                Toast.MakeText(this, r.Message, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Saves non-blank text and closes the screen with a slide-right transition instead of
        /// calling the base implementation.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                // Must be set before Finish so that the OnPause that follows skips its own save.
                isBackButtonPressed = true;
                GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>().HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                // IsNullOrWhiteSpace already covers the empty case, so text that is empty or only
                // spaces is not saved here.
                if (!string.IsNullOrEmpty(txtAnswer.Text) && !string.IsNullOrWhiteSpace(txtAnswer.Text))
                {
                    if (NoteId_ == 0)
                    {
                        int NoteId = SQLClient.getInstance().InsertNotes(txtAnswer.Text, Convert.ToInt32(GlobleEventId), ParticipantId, CurrentDate);
                        if (NoteId != 0)
                        {
                            if (GamificationClass.Instance.GetIfGamificationEnabled(Convert.ToInt32(GlobleEventId)))
                            {
                                var cm = (ConnectivityManager)GetSystemService(ConnectivityService);
                                var activeNetwork = cm.ActiveNetworkInfo;
                                bool isOnline = (activeNetwork != null) && activeNetwork.IsConnected;
                                if (isOnline)
                                {
                                    Task.Run(async () =>
                                    {
                                        await GamificationClass.Instance.EarnPoints(AuthToken, (int)Core.Model.GamificationRule.AddNotes, Convert.ToString(NoteId), Convert.ToInt32(GlobleEventId));
                                    });
                                }
                                else
                                {
                                    GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AddNotes, Convert.ToInt32(GlobleEventId), Convert.ToString(NoteId), false, 1);
                                }

                                if (GamificationClass.Instance.IsAThresHoldAchieved(Convert.ToInt32(GlobleEventId)))
                                {
                                    CustomToastMessageRewards.DisplayRewardsToast(this);
                                }
                            }

                            NoteId_ = NoteId;
                        }
                        else
                        {
                            Toast.MakeText(this, "Could not insert notes.", ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        // A failed update gives no toast on this path, unlike Save and OnPause.
                        int NoteId = SQLClient.getInstance().UpdateNotes(NoteId_, txtAnswer.Text, Convert.ToInt32(GlobleEventId), ParticipantId, CurrentDate);
                        if (NoteId != 0)
                        {
                            NoteId_ = NoteId;
                        }
                    }
                }
                Finish();
                OverridePendingTransition(Resource.Animation.slide_right_enter,
                    Resource.Animation.slide_right_exit);
            }
            catch (Exception x)
            {

            }
        }

        /// <summary>
        /// Saves when the screen is left other than by back, for example when the share chooser or
        /// another app comes to the front, using the same insert-or-update and points logic as
        /// Save.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            try
            {

                if (!isBackButtonPressed)
                {
                    GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>().HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                    if (!string.IsNullOrEmpty(txtAnswer.Text) && !string.IsNullOrWhiteSpace(txtAnswer.Text))
                    {
                        if (NoteId_ == 0)
                        {
                            int NoteId = SQLClient.getInstance().InsertNotes(txtAnswer.Text, Convert.ToInt32(GlobleEventId), ParticipantId, CurrentDate);
                            if (NoteId != 0)
                            {
                                if (GamificationClass.Instance.GetIfGamificationEnabled(Convert.ToInt32(GlobleEventId)))
                                {
                                    var cm = (ConnectivityManager)GetSystemService(ConnectivityService);
                                    var activeNetwork = cm.ActiveNetworkInfo;
                                    bool isOnline = (activeNetwork != null) && activeNetwork.IsConnected;
                                    if (isOnline)
                                    {
                                        Task.Run(async () =>
                                        {
                                            await GamificationClass.Instance.EarnPoints(AuthToken, (int)Core.Model.GamificationRule.AddNotes, Convert.ToString(NoteId), Convert.ToInt32(GlobleEventId));
                                        });
                                    }
                                    else
                                    {
                                        GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AddNotes, Convert.ToInt32(GlobleEventId), Convert.ToString(NoteId), false, 1);
                                    }

                                    if (GamificationClass.Instance.IsAThresHoldAchieved(Convert.ToInt32(GlobleEventId)))
                                    {
                                        CustomToastMessageRewards.DisplayRewardsToast(this);
                                    }
                                }

                                NoteId_ = NoteId;
                                // Writes the new id into this activity's intent under the key
                                // OnCreate reads, so a later read of the intent sees an existing
                                // note.
                                Intent.PutExtra("NoteId_", NoteId.ToString());
                            }
                            else
                            {
                                Toast.MakeText(this, "Could not insert notes.", ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            int NoteId = SQLClient.getInstance().UpdateNotes(NoteId_, txtAnswer.Text, Convert.ToInt32(GlobleEventId), ParticipantId, CurrentDate);
                            if (NoteId != 0)
                            {
                                NoteId_ = NoteId;
                            }
                            else
                            {
                                Toast.MakeText(this, "Could not Update notes.", ToastLength.Short).Show();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Runs before OnCreate, so the capped font scale is in effect when the layout is inflated.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }
        /// <summary>
        /// Tablets are capped at TabFontScaleFactor and phones at MobileThresholdScaleFactor. The
        /// override configuration sets only FontScale. When the scale is within the limit, a
        /// context with the current configuration is returned unchanged.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration
                    {
                        FontScale = Util.TabFontScaleFactor
                    };
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration
                    {
                        FontScale = Util.MobileThresholdScaleFactor
                    };
                    return context.CreateConfigurationContext(configuration);
                }
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }

        #endregion
    }
    #endregion
}
