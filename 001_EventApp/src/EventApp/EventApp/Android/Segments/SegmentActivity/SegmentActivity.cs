/*
 * Shows the participant's segment questions as a form of free-text fields and choice spinners,
 * then saves the answers and moves on to the next screen. The questions are fetched from the API
 * with the stored auth token. OnCreate builds the views and one SegmentResponse per segment in
 * segmentResponses. The text and spinner handlers find their entry through the view's Tag, which
 * holds the segment id, and write the answer into it. The Next button checks that every entry has
 * a value, posts the list in a background task, clears cached brand and dialogue data on success,
 * and opens AddEventActivity or the start page. Colours, the background image and the
 * authentication mode are read from static settings on Utils, and font scale is clamped both when
 * the base context is attached and before the layout is inflated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace EventApp
{
    /// <summary>
    /// Screen locked to portrait with an empty label; the title bar is removed in OnCreate.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SegmentActivity : Activity
    {     
        TextView txtHeader, txtSubHeader, txtBackArrow;
        Button BtnNext ,txtArrow;
        ImageView imgBgImage, imgBgBlur;
        LinearLayout LinearMainLayout, scrollLayout, SegmentQuestionsLayout;
        string AppId;
        RelativeLayout RltBottomView;
        ScrollView RegisterForm;
        /// <summary>
        /// Kept after loading so the spinner handler can turn a selected position back into a
        /// choice id.
        /// </summary>
        ParticipantSegment participantSegmentResult;
        /// <summary>
        /// Chooses the screen opened after a successful save. It is set from the intent extra or
        /// forced on when Utils reports a Firebase deep link.
        /// </summary>
        bool GoToAddEventActivity;
        /// <summary>
        /// Parsed from secure storage in OnCreate; a value of zero or less skips clearing the
        /// dialogue cache after a save.
        /// </summary>
        int GlobleEventId;
        /// <summary>
        /// Holds one entry per loaded segment, keyed by segment id. The view handlers update these
        /// entries, and the Next button validates and uploads them.
        /// </summary>
        List<SegmentResponse> segmentResponses = new List<SegmentResponse>();
        /// <summary>
        /// Runs as async void, so code after each await resumes on the UI thread. Any exception up
        /// to the handler wiring is caught by the outer catch and shown as a toast, which leaves
        /// the remaining setup undone.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);    
            Bundle bundle = Intent.Extras;    
            if (bundle != null)
            {
                // Defaults to false when the extra is absent.
                GoToAddEventActivity = bundle.GetBoolean("goToAddEventActivity", false);
            }
            if (Utils.FromFireBaseDeepLink)
            {
                GoToAddEventActivity = true;
            }
            // RequestWindowFeature has to run before SetContentView, because Android rejects
            // feature requests once content has been added.
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            RequestWindowFeature(WindowFeatures.NoTitle);
            // Runs before SetContentView so that the clamped font scale applies to the views
            // inflated from the layout.
            this.SetTabletFontScaling();
            this.SetContentView(Resource.Layout.SegmentLayout);

            Util.StatusBarColor(this);
            try
            {
                int appId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();
                var eventId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                // Convert.ToInt32 returns 0 for a null string, so a missing stored id becomes 0. A
                // non-numeric string throws and lands in the outer catch.
                GlobleEventId = Convert.ToInt32(eventId);
                var dtfi = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
                // Records the current time using the en-US "f" pattern, which is a long date with
                // a short time, so the stored text does not depend on the device culture.
                EventApp.HelperClasses.AndroidSecureStorage.GetInstance().SetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", dtfi));

                LinearMainLayout = FindViewById<LinearLayout>(Resource.Id.main_layout);
                SegmentQuestionsLayout = FindViewById<LinearLayout>(Resource.Id.segmentQuestionsLayout);
                scrollLayout = FindViewById<LinearLayout>(Resource.Id.scrollLayout);
                RegisterForm = FindViewById<ScrollView>(Resource.Id.signUpLayout);
                RltBottomView = FindViewById<RelativeLayout>(Resource.Id.bottomView_layout);
                txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
                BtnNext = FindViewById<Button>(Resource.Id.btnNext);
                txtHeader = FindViewById<TextView>(Resource.Id.txtHeader);
                txtSubHeader = FindViewById<TextView>(Resource.Id.txtSubHeader);
                txtArrow = FindViewById<Button>(Resource.Id.txtArrow);
                imgBgImage = FindViewById<ImageView>(Resource.Id.imgBackgroundImage);
                imgBgBlur = FindViewById<ImageView>(Resource.Id.imgBackgroundBlur);
                txtArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtHeader.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtSubHeader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                BtnNext.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);
                // Glyph codes that only render correctly because the icon typeface was set on
                // these views just above.
                txtArrow.Text = "\uf105";
                txtBackArrow.Text = "\uf104";

                SpannableString terms = new SpannableString(this.Resources.GetString(Resource.String.back));

                terms.SetSpan(new UnderlineSpan(), 0, terms.Length(), 0);

                // The back arrow, which calls OnBackPressed, is offered only in "Normal"
                // authentication mode.
                if (Utils.authenticationMode == "Normal")
                    txtBackArrow.Visibility = Android.Views.ViewStates.Visible;
                else
                    txtBackArrow.Visibility = Android.Views.ViewStates.Gone;

                try
                {
                    // With no background image URI the layout gets a solid colour and both image
                    // views are hidden. Otherwise Picasso loads the image behind a blur overlay. A
                    // bad colour string throws here, but the inner catch only toasts it, and setup
                    // continues.
                    if (string.IsNullOrEmpty(Utils.startBackgroundImageUri))
                    {
                        LinearMainLayout.SetBackgroundColor(Color.ParseColor(Utils.startBackgroundColor));
                        imgBgImage.Visibility = ViewStates.Gone;
                        imgBgBlur.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        MyApp.picassoWithCache.Load(Utils.startBackgroundImageUri)
                            .Placeholder(Resource.Drawable.loaderimage)
                            .Into(imgBgImage);
                        imgBgBlur.SetImageResource(Resource.Drawable.RegisterBlue);
                    }
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                }
                // While the segment is flagged as updated, the user sees a non-cancelable notice,
                // and OnBackPressed refuses to leave.
                if (Util.isSegmentUpdated)
                {
                    ShowOkDialog(this.Resources.GetString(Resource.String.segment_updated_title));
                }
                setBackgroundTheme();
                setNextButtonBackground();

                segmentResponses = new List<SegmentResponse>();
                var authToken = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                // The continuation is scheduled on the current synchronization context, which is
                // the UI thread after the await above, so it can create and add views directly.
                var result = APIClient.getInstance().GetParticipantSegmentQuestions(authToken).ContinueWith((t) =>
                {
                    if (!t.IsFaulted)
                    {
                        participantSegmentResult = t.Result;
                        txtHeader.Text = participantSegmentResult.Title;
                        txtSubHeader.Text = participantSegmentResult.Introduction;
                        // Segments are ordered by descending Type value and then by SortOrder.
                        // Each one adds a label, followed by either an EditText or a Spinner.
                        foreach (var segment in participantSegmentResult.Segments.OrderByDescending(x => x.Type).ThenBy(x => x.SortOrder))
                        {
                            TextView questionTextView = new TextView(this);
                            questionTextView.Focusable = true;
                            questionTextView.Text = segment.Name;
                            questionTextView.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                            questionTextView.SetPadding((int)Util.DipToPixels(this, 20), (int)Util.DipToPixels(this, 20), (int)Util.DipToPixels(this, 20), 0);
                            SegmentQuestionsLayout.AddView(questionTextView);
                            if (segment.Type == ChoiceType.FreeText)
                            {
                                // Free-text answers start from the segment's stored Value, so a
                                // pre-filled field already counts as answered.
                                segmentResponses.Add(new SegmentResponse() { Id = segment.Id, Value = segment.Value });
                                EditText questionAnswer = new EditText(this);
                                // The Tag carries the segment id that
                                // segmentQuestionAnswer_TextChanged uses to find the matching
                                // response.
                                questionAnswer.Tag = segment.Id;
                                questionAnswer.Text = segment.Value;
                                questionAnswer.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                                questionAnswer.SetHintTextColor(Color.ParseColor(Utils.startForegroundColor));
                                questionAnswer.SetPadding((int)Util.DipToPixels(this, 20), 0, (int)Util.DipToPixels(this, 20), 0);
                                questionAnswer.SetMaxLines(1);
                                questionAnswer.Background = AndroidX.Core.Content.Resources.ResourcesCompat.GetDrawable(Resources, Resource.Drawable.profileEditText, null);
                                questionAnswer.SetTextSize(Android.Util.ComplexUnitType.Sp, 18f);
                                questionAnswer.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, (int)Util.DipToPixels(this, 50));
                                questionAnswer.InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
                                questionAnswer.TextChanged += segmentQuestionAnswer_TextChanged;
                                SegmentQuestionsLayout.AddView(questionAnswer);
                            }
                            else
                            {
                                // Choice answers start as the stored SelectedChoice id.
                                segmentResponses.Add(new SegmentResponse() { Id = segment.Id, Value = segment.SelectedChoice });

                                // The placeholder takes position 0, so each spinner position is
                                // one higher than its index in segment.Choices.
                                var data = new List<string> { GetString(Resource.String.segment_select_option) };
                                data.AddRange(segment.Choices.Select(x => x.Name).ToList());

                                var spinner = new Spinner(this, SpinnerMode.Dialog);
                                spinner.Tag = segment.Id;
                                spinner.SetPadding((int)Util.DipToPixels(this, 20), (int)Util.DipToPixels(this, 15), (int)Util.DipToPixels(this, 20), (int)Util.DipToPixels(this, 15));
                                // White with alpha 0x1A (26 of 255, about 10% opacity) as a faint
                                // backdrop behind the spinner.
                                spinner.Background = new ColorDrawable(Color.Argb(0x1A, 0xFF, 0xFF, 0xFF));

                                // Create an ArrayAdapter using the string array and a default layout
                                ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Resource.Layout.spinnertextview, data);

                                // Specify the layout to use when the list of choices appears
                                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

                                // Apply the adapter to the spinner
                                spinner.Adapter = adapter;

                                // Worked example: Choices [id 7, id 9] with SelectedChoice 9 gives
                                // FindIndex 1, so the spinner shows position 2. If the id is not
                                // found, FindIndex returns -1 and the selection becomes 0, the
                                // placeholder.
                                if (segment.SelectedChoice != 0)
                                {
                                    spinner.SetSelection(segment.Choices.FindIndex(x => x.Id == segment.SelectedChoice) + 1); // +1 because the array includes the please select option at the start
                                }

                                spinner.ItemSelected += spinner_ItemSelected;

                                SegmentQuestionsLayout.AddView(spinner);
                            }
                        }
                    }
                    else
                    {
                        // Error getting participant segments
                        DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong.", HandleService, false);
                    }
                } , TaskScheduler.FromCurrentSynchronizationContext());

                txtBackArrow.Click += (sender, e) =>
                {
                    OnBackPressed();
                };
                // Tapping empty space in the scroll area hides the soft keyboard.
                scrollLayout.Click += (sender, e) =>
                {
                    var inputMethodManager = (InputMethodManager)GetSystemService(Activity.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
                };
                BtnNext.Click += (sender, e) =>
                {
                    // validate required
                    if(segmentResponses.Any(x => x.Value == null || string.IsNullOrWhiteSpace(x.Value.ToString())))
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.segment_required), ToastLength.Long).Show();
                        return;
                    }
                    try
                    {
                        // A blocking progress dialog stays up until the save continuation
                        // dismisses it on the UI thread.
                        EventApp.CustomAndHud.CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.uploading), -1, CustomAndHud.CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
                        // The save runs off the UI thread, and RunOnUiThread brings the result
                        // back before any views or activities are touched.
                        Task.Run(async () =>
                        {
                            await APIClient.getInstance().SaveSegmentResponse(authToken, segmentResponses).ContinueWith((t) =>
                            {
                                RunOnUiThread(() =>
                                {
                                    EventApp.CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                                    if (!t.IsFaulted)
                                    {
                                        if (t.Result == true)
                                        {
                                            // After a successful save, cached brand rows are
                                            // deleted and the brand timestamp is reset to a fixed
                                            // constant. Dialogue data is cleared the same way only
                                            // when an event id was loaded.
                                            SQLClient.getInstance().deleteAllBrand();
                                            SQLClient.getInstance().UpdateBrandDatetime(new DateTime(2000, 1, 1));
                                            if (GlobleEventId > 0)
                                            {
                                                SQLClient.getInstance().DeleteAllDialogues();
                                                SQLClient.getInstance().UpdateDialogueDatetime(GlobleEventId, new DateTime(2000, 1, 1));
                                            }

                                            if (GoToAddEventActivity)
                                            {
                                                StartActivity(typeof(AddEventActivity));
                                                OverridePendingTransition(Resource.Animation.pull_in_right, Resource.Animation.push_out_left);
                                            }
                                            else
                                            {
                                                // Util.NavigateStartPage builds the intent for the
                                                // start page; here it is called with empty strings.
                                                StartActivity(Util.NavigateStartPage(this, "", ""));   
                                            }
                                        }
                                        else
                                        {
                                            Toast.MakeText(this, "Something went wrong, try again!", ToastLength.Long).Show();
                                        }
                                    }
                                });
                            });
                        });
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Shows a non-cancelable alert with a localized title and the given message. It is built
        /// on the activity reported by CrossCurrentActivity rather than on this instance, and the
        /// OK button hides and cancels the dialog on the UI thread.
        /// </summary>
        async void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;
            adDialog = new AlertDialog.Builder(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity).Create();

            adDialog.SetTitle(this.Resources.GetString(EventApp.Resource.String.guest_dialog_reminder_title));
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);

            adDialog.SetButton(this.Resources.GetString(EventApp.Resource.String.guest_dialog_reminder_action_ok), (s, args) =>
            {
                RunOnUiThread(() =>
                {
                    adDialog.Hide();
                    adDialog.Cancel();
                });
            });
            adDialog.Show();
        }

        /// <summary>
        /// On devices below Android N, tablets whose font scale exceeds 1.5 are clamped to 1.5.
        /// ScaledDensity is then recomputed, for example density 2.0 gives 3.0, and pushed into the
        /// base context's resources. Other devices are left unchanged.
        /// </summary>
        void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration c = this.Resources.Configuration;
            float fontScale = this.Resources.Configuration.FontScale;
            if ((Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.N) && Util.IsTablet(this) && fontScale > 1.5)
            {
                c.FontScale = 1.5f;
                Android.Util.DisplayMetrics metrics = this.Resources.DisplayMetrics;
                IWindowManager wm = this.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                wm.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = c.FontScale * metrics.Density;
                this.BaseContext.Resources.UpdateConfiguration(c, metrics);
            }
        }

        /// <summary>
        /// Copies the edited text into the response whose Id matches the field's Tag. Text changes
        /// on fields without a matching response are ignored.
        /// </summary>
        private void segmentQuestionAnswer_TextChanged(object sender, TextChangedEventArgs e)
        {
            Java.Lang.Object responseId = ((EditText)sender).Tag;
            var matchingResponse = segmentResponses.Where(x => x.Id == (int)responseId).FirstOrDefault();
            if(matchingResponse != null)
            {
                matchingResponse.Value = ((EditText)sender).Text;
            }
        }

        /// <summary>
        /// Maps a spinner selection back to a choice id. Position 0, the placeholder, clears the
        /// answer so that validation blocks Next. Any other position p takes Choices[p - 1]; for
        /// example, position 2 with Choices [id 7, id 9] stores 9. SelectedItemId equals the
        /// position for an ArrayAdapter.
        /// </summary>
        private void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            int responseId = (int)((Spinner)sender).Tag;
            var matchingResponse = segmentResponses.Where(x => x.Id == responseId).FirstOrDefault();
            if (e.Id == 0)
            {
                matchingResponse.Value = null;
                return;
            }
            if (matchingResponse != null)
            {
                int selectedItemPosition = (int)((Spinner)sender).SelectedItemId;
                var matchingSegment = participantSegmentResult.Segments.Where(x => x.Id == responseId).First();
                // The subtraction undoes the placeholder offset that was added when the spinner
                // was filled.
                matchingResponse.Value = matchingSegment.Choices[selectedItemPosition - 1].Id; // -1 because the array includes the please select option at the start

            }
        }

        /// <summary>
        /// Gives the Next button a StateListDrawable built from the top-navigation background
        /// colour. An invalid colour string is reported by toast instead of failing the screen.
        /// </summary>
        public void setNextButtonBackground()
        {
            try
            {

                StateListDrawable states = new StateListDrawable();

                states.AddState(new int[] { }, new ColorDrawable(Color.ParseColor(Utils.topNavBackgroundColor)));
                // Inserting "80" after the "#" turns "#RRGGBB" into "#80RRGGBB", the same colour
                // at alpha 0x80 (about 50%), for the pressed entry.
                states.AddState(new int[] { Android.Resource.Attribute.StatePressed }, new ColorDrawable(Color.ParseColor(Utils.topNavBackgroundColor.Insert(1, "80"))));

                BtnNext.Background = states;
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Chooses text colours to match the background. With no background image the labels use
        /// the configured start foreground colour; over an image they are white. The Next button
        /// and its arrow always use the top-navigation foreground colour.
        /// </summary>
        public void setBackgroundTheme()
        {
            try
            {
                if (string.IsNullOrEmpty(Utils.startBackgroundImageUri))
                {
                    Utils.startForegroundColor.Insert(1, "CC");
                    txtBackArrow.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtHeader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtSubHeader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    BtnNext.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                }
                else
                {
                    txtBackArrow.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    txtHeader.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    txtSubHeader.SetTextColor(Util.GetColorEx(this, Resource.Color.white));
                    BtnNext.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                    txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// While the segment is flagged as updated, back presses are swallowed, so answering the
        /// questions is the only way forward. Otherwise the activity finishes with a slide-out
        /// animation.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Util.isSegmentUpdated)
                return;

            Finish();
            OverridePendingTransition(Resource.Animation.pull_in_left, Resource.Animation.push_out_right);
        }

        /// <summary>
        /// Handles the retry/cancel result from the load-error dialog. On retry, the original
        /// Intent is captured before Finish and then restarted, which reloads the questions in a
        /// fresh instance.
        /// </summary>
        public void HandleService(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    var mainIntent = Intent;
                    Finish();
                    this.StartActivity(mainIntent);
                }
                else
                {
                    Finish();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Runs before OnCreate, so every resource lookup in this activity goes through the
        /// font-capped context.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Caps the system font scale at Util.TabFontScaleFactor on tablets or
        /// Util.MobileThresholdScaleFactor on phones. The override Configuration sets only
        /// FontScale, so CreateConfigurationContext keeps the other settings of the base
        /// configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    var configOverride = new Android.Content.Res.Configuration();
                    configOverride.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configOverride);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    var configOverride = new Android.Content.Res.Configuration();
                    configOverride.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configOverride);
                }
            }
            // When no cap is needed, a context with the unchanged configuration is returned.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
