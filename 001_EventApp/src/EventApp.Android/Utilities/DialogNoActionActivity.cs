/*
 * Shows one locally stored dialogue record in an Android activity: its title, its icon, an
 * optional thumbnail and an HTML description, with no answer input. OnCreate reads the app id,
 * auth token and event id from secure storage, marks the notification as read and loads its record
 * from SQLClient. It then binds the views and lays out the description through FlowDescription,
 * which OnStart runs again. When the record belongs to a questionnaire, OnClick sends next and
 * previous taps to Next and Previous. These open the neighbouring survey item through
 * DialogueFactory, or on the last item post the answers collected in the static
 * DialogActivity.surveyResponseList.
 */
namespace EventApp
{
	using System;
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.Graphics;
	using Android.Net;
	using Android.OS;
	using Android.Runtime;
	using Android.Text.Util;
	using Android.Views;
	using Android.Widget;
	using Com.MS.Square.Android.Expandabletextview;
	using EventApp.Core.Gamification;
	using EventApp.Core.HelperClasses;
	using EventApp.Core.HelperClasses.APICalls;
	using EventApp.Core.Model;
	using EventApp.CustomAndHud;
	using EventApp.CustomView.RewardsToastMessages;
	using EventApp.HelperClasses;
    using EventApp.Models;
	using Square.Picasso;

	[Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
	public class DialogNoActionActivity : Activity, View.IOnClickListener
	{
		private TextView txtThumbIcon, txtBackIcon, txtHeading, txtDialogTitle, txtDialogIcon;
		private ExpandableTextView txtDescription;
		private ImageView imgThumbUrl;
		private RelativeLayout RelativeTopNav;
		/// <summary>
		/// Dialogue record for NotificationId, loaded in OnCreate after several awaits, so it can
		/// still be null when OnStart runs.
		/// </summary>
		private Dialogue listItems;
		private string DialogTextIcon;
		private string ResponseCode;
		private string AuthToken;
		private bool EnableClientShowResults;
		private int NotificationId;
		LinearLayout mBtmLayout;
		private TextView mBtnNext, mBtnPrev;
		/// <summary>
		/// True when this record's IndentityId is at or past the last index of
		/// SurveyUtility.surveyList; it turns Next from moving forward into finishing the survey.
		/// </summary>
		bool isLastItem;
		TextView mTxtSurveyCounter, mTxtSurveyOrderId;
		Button mBtnNextArrow, mBtnBackArrow;
		RelativeLayout mRelNext, mRelPrev;
		private string description;
		/// <summary>
		/// GlobleEventId scopes the gamification calls; AppId is used to build the secure-storage
		/// keys read in OnCreate.
		/// </summary>
		int GlobleEventId, AppId;
		/// <summary>
		/// The method is async void, so Android carries on with the lifecycle once the first await
		/// yields; OnStart may therefore run before any view below is bound.
		/// </summary>
		protected override async void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// A window feature must be requested before SetContentView, or Android throws.
			RequestWindowFeature(WindowFeatures.NoTitle);
			// Font scale is clamped before the layout is inflated, so the inflated text uses the
			// limited scale.
			SetTabletFontScaling();
			SetContentView(Resource.Layout.dialog_no_action);
			Util.StatusBarColor(this);

			try
			{
				// AppId is read first because the next two storage keys are formatted with it.
				AppId = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();
				AuthToken = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));
				var global_event_id = await EventApp.HelperClasses.AndroidSecureStorage.GetInstance().GetString(EventApp.HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));
				// Convert.ToInt32 gives 0 for a null string and throws on non-numeric text; the
				// catch below turns that into a toast.
				GlobleEventId = Convert.ToInt32(global_event_id);
				NotificationId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
				DialogTextIcon = Intent.GetStringExtra("DialogTextIcon");
				// The notification is marked read before its record is fetched, and this happens
				// even if a later step fails.
				SQLClient.getInstance().updateIsRead(NotificationId);
				listItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);
				// A view is only tracked in analytics for standalone dialogues, not for items that
				// are part of a survey.
				if (!listItems.IsPartOfSurvey)
				{
					AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "No Action");
				}
				ResponseCode = listItems.Code;
				EnableClientShowResults = listItems.EnableClientShowResults;
				////////////////////////////////////////////////////////////
				/// Find All the View By IDs //////////
				txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
				txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
				txtDialogTitle = FindViewById<TextView>(Resource.Id.txtDialogTitle);
				txtDialogIcon = FindViewById<TextView>(Resource.Id.txtDialogIcon);
				txtDescription = FindViewById<ExpandableTextView>(Resource.Id.txtDescription);
				imgThumbUrl = FindViewById<ImageView>(Resource.Id.imgThumbUrl);
				RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
				txtThumbIcon = FindViewById<TextView>(Resource.Id.txtImageThumb);
				mBtmLayout = FindViewById<LinearLayout>(Resource.Id.linearLayout1);
				mBtnNext = FindViewById<TextView>(Resource.Id.txtNext);
				mBtnPrev = FindViewById<TextView>(Resource.Id.txtBack);
				mTxtSurveyCounter = FindViewById<TextView>(Resource.Id.txtSurveyCounter);
				mTxtSurveyOrderId = FindViewById<TextView>(Resource.Id.txtSurveyOrderId);
				mBtnNextArrow = FindViewById<Button>(Resource.Id.btnNextArrow);
				mBtnBackArrow = FindViewById<Button>(Resource.Id.btnBackArrow);
				mRelNext = FindViewById<RelativeLayout>(Resource.Id.rel_next);
				mRelPrev = FindViewById<RelativeLayout>(Resource.Id.rel_prev);
				///////////////Set Typeface/////////////////////////
				mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
				mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
				// Private-use code points drawn as icons by the FontAwesome typeface set just
				// above.
				mBtnNextArrow.Text = "\uF105";
				mBtnBackArrow.Text = "\uF104";
				txtBackIcon.Text = "\uF104";////////Code  for backIcon
				txtThumbIcon.Text = "\uF002";
				txtThumbIcon.SetTextColor(Color.Black);
				txtDialogIcon.Text = DialogTextIcon;
				txtDialogTitle.Text = listItems.Title;

				// Line breaks become <br> so they survive HTML rendering, and a null description
				// becomes empty. "\r\n" is replaced first so that "a\r\nb" gives "a<br>b" rather
				// than "a\r<br>b".
				description = (listItems.Description ?? "").Replace("\r\n", "<br>").Replace("\n", "<br>");
				// Without a thumbnail URL both the image and the icon laid over it are removed
				// from the layout.
				if ((string.IsNullOrEmpty(listItems.ThumbnailUrl)))
				{
					imgThumbUrl.Visibility = ViewStates.Gone;
					txtThumbIcon.Visibility = ViewStates.Gone;
				}
				else
				{
					txtThumbIcon.Visibility = ViewStates.Visible;
					if (string.IsNullOrEmpty(listItems.ThumbnailUrl))
					{
						imgThumbUrl.SetImageResource(Resource.Drawable.default_thumbnail);
					}
					else
					{
						// Picasso loads the image asynchronously and shows the default thumbnail
						// until it arrives.
						MyApp.picassoWithCache.Load(listItems.ThumbnailUrl).Placeholder(Resource.Drawable.default_thumbnail).Into(imgThumbUrl);
					}
				}
				// Visibility is based on the raw Description, not on the converted description
				// field.
				txtDescription.Visibility = string.IsNullOrEmpty(listItems.Description) ? ViewStates.Gone : ViewStates.Visible;
				txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
				txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
				txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
				txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
				((EllipsizeTextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
				txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
				mBtnNext.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
				mBtnPrev.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
				RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
				txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

				imgThumbUrl.Click += (sender, e) =>
				{
					Intent intent = new Intent(Intent.ActionView);
					Android.Net.Uri uri = Android.Net.Uri.Parse(listItems.ImageUrl);
					intent.SetDataAndType(uri, "image/*");
					this.StartActivity(intent);
					this.OverridePendingTransition(Resource.Animation.animation_enter_partial, Resource.Animation.animation_leave_partial);
				};
				txtBackIcon.Click += (sender, e) =>
				{
					OnBackPressed();
				};
				// Survey navigation is shown only for records with a positive
				// ParentQuestionnaireId.
				if (listItems.ParentQuestionnaireId > 0)
				{
					mTxtSurveyOrderId.Visibility = ViewStates.Visible;
					mTxtSurveyCounter.Visibility = ViewStates.Visible;
					// For IndentityId 2 in a list of 5 items, the header shows "3" and " / 5".
					mTxtSurveyCounter.Text = " / " + SurveyUtility.surveyList.Count.ToString();
					mTxtSurveyOrderId.Text = (listItems.IndentityId + 1).ToString() ?? "";
					mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
					mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
					mTxtSurveyCounter.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
					mTxtSurveyOrderId.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
					mBtmLayout.Visibility = ViewStates.Visible;
					mBtnNext.SetOnClickListener(this);
					mBtnNext.Text = Resources.GetString(Resource.String.next_survey);
					mBtnPrev.SetOnClickListener(this);
					mBtnPrev.Text = Resources.GetString(Resource.String.prev_survey);
					mBtnNextArrow.Visibility = ViewStates.Visible;
					mBtnBackArrow.Visibility = ViewStates.Visible;
					mBtnNextArrow.SetOnClickListener(this);
					mBtnBackArrow.SetOnClickListener(this);
					// The first item (IndentityId 0) has no previous item, so the previous
					// controls are hidden.
					if (listItems.IndentityId == 0)
					{
						mRelPrev.Visibility = ViewStates.Gone;
						mBtnBackArrow.Visibility = ViewStates.Gone;
					}
					// On the last item the next button becomes finish. If the survey allows one
					// response and is already answered, the whole next area is hidden.
					if (listItems.IndentityId >= SurveyUtility.surveyList.Count - 1)
					{
						isLastItem = true;
						mBtnNext.Text = Resources.GetString(Resource.String.finish_survey);
						mBtnNextArrow.Visibility = ViewStates.Gone;
						if (listItems.IsRespondOnlyOnce)
						{
							if (SurveyUtility.CheckIfSurveyAnswered())
							{
								mRelNext.Visibility = ViewStates.Gone;
							}
						}
					}
				}
				FlowDescription();
			}
			catch (Exception e)
			{
				// Any failure during setup skips the remaining binding and shows the exception
				// message as a short toast.
				Toast.MakeText(this, e.Message, ToastLength.Short).Show();
			}
			// This flag is set whether or not setup succeeded.
			DialogActivity.isBackFromDialogue = true;
		}

		/// <summary>
		/// Applies only below API level 24, on tablets whose font scale exceeds 1.5. It clamps the
		/// scale to 1.5 and recomputes ScaledDensity as scale times Density, so a density of 2.0
		/// gives 3.0.
		/// </summary>
		void SetTabletFontScaling()
		{
			var configuration = Resources.Configuration;
			var currentFontScale = Resources.Configuration.FontScale;

			if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && currentFontScale > 1.5)
			{
				configuration.FontScale = 1.5f;
				var displayMetrics = Resources.DisplayMetrics;
				var windowManager = GetSystemService(WindowService).JavaCast<IWindowManager>();
				windowManager.DefaultDisplay.GetMetrics(displayMetrics);
				displayMetrics.ScaledDensity = configuration.FontScale * displayMetrics.Density;
				BaseContext.Resources.UpdateConfiguration(configuration, displayMetrics);
			}
		}

		/// <summary>
		/// Redoes the description layout on every start, but only once OnCreate has loaded the
		/// record.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();
			if (listItems != null)
			{
				FlowDescription();
			}
		}

		/// <summary>
		/// With both a thumbnail and a description, the text is placed right of the image and
		/// flowed around it with a margin argument of 20. Otherwise it is flowed without the image.
		/// Links and HTML are then applied to the inner text view, and any error is silently
		/// ignored.
		/// </summary>
		private void FlowDescription()
		{
			try
			{
				if (!string.IsNullOrEmpty(listItems.ThumbnailUrl) && !string.IsNullOrEmpty(listItems.Description))
				{
					Display display = WindowManager.DefaultDisplay;
					// The text is cleared before the helper flows the new content.
					txtDescription.Text = "";
					((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).AddRule(LayoutRules.RightOf, Resource.Id.imgThumbUrl);
					FlowTextHelper tt = new FlowTextHelper(this);
					tt.tryFlowText(description, imgThumbUrl, txtDescription, display, 20);
					imgThumbUrl.BringToFront();
					txtThumbIcon.BringToFront();
				}
				else
				{
					Display display = WindowManager.DefaultDisplay;
					FlowTextHelper tt = new FlowTextHelper(this);
					tt.tryFlowTextWithoutImage(description, imgThumbUrl, txtDescription, display, 20);
				}
				txtThumbIcon.BringToFront();
				((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.WebUrls | MatchOptions.Email | MatchOptions.PhoneNumbers | MatchOptions.MapAddresses;
				Util.SetTextViewHTML((EllipsizeTextView)txtDescription.GetChildAt(0), this, listItems.Description);
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Finishes with the app's own leave animation instead of the default back behaviour.
		/// </summary>
		public override void OnBackPressed()
		{
			Finish();
			OverridePendingTransition(Resource.Animation.animation_leave, Resource.Animation.animation_leave_prev);
		}
		/// <summary>
		/// Callback for the success dialog after a survey is submitted; a true argument closes this
		/// activity.
		/// </summary>
		public void HandleSurveyClicked(bool isClick)
		{
			if (isClick)
			{
				Finish();
				OverridePendingTransition(Resource.Animation.animation_leave, Resource.Animation.animation_leave_prev);
			}
		}

		/// <summary>
		/// Callback for the failure dialog; it does nothing, so the activity stays open and Next
		/// can be tapped again.
		/// </summary>
		public void HandleClicked(bool isClick)
		{

		}

		/// <summary>
		/// On a non-last item, opens the next survey item and finishes this one. On the last item
		/// it closes if a respond-once survey is already answered or there is nothing to send.
		/// Otherwise it posts the answers when online, or shows a save-offline toast and stays.
		/// </summary>
		private void Next()
        {
            try
            {
				if (isLastItem)
				{
					if (listItems.IsRespondOnlyOnce)
					{
						if (SurveyUtility.CheckIfSurveyAnswered())
						{
							Finish();
							OverridePendingTransition(Resource.Animation.animation_leave, Resource.Animation.animation_leave_prev);
							return;
						}
					}

					// A null response list or one with no answers closes the activity without
					// posting.
					if (DialogActivity.surveyResponseList == null || DialogActivity.surveyResponseList.questionnaireResponse.Count == 0)
					{
						Finish();
						OverridePendingTransition(Resource.Animation.animation_leave, Resource.Animation.animation_leave_prev);
						return;
					}

					ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
					NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
					// ActiveNetworkInfo is null when no network is available, so that case takes
					// the offline branch.
					if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
					{
						// The response list is tagged with this questionnaire's id before it is
						// posted.
						DialogActivity.surveyResponseList.questionnaireId = listItems.ParentQuestionnaireId;

						// The progress HUD is shown here and dismissed at the end of the UI
						// callback, whatever the outcome.
						CustomAndHudDialog.Shared.Show(this,Resources.GetString(Resource.String.SAVING_RESULTS),-1,CustomAndHudDialog.MaskType.Black  );
						// The post runs on a worker thread, and its result is applied through
						// RunOnUiThread because dialogs, views and the HUD must be handled on the
						// UI thread.
						System.Threading.Tasks.Task.Run(async () => {
							DialogueResponse resp = await APIClient.getInstance().PostSurveyResponse(AuthToken, DialogActivity.surveyResponseList);
							RunOnUiThread(() =>
							{
								if (!resp.ErrorOccured)
								{
									// On success, the local record is marked "Answered". When
									// gamification is enabled for the event, AnswerSurvey is
									// recorded with 1 and QuizCompetition with the server's
									// correct-answer count, and a rewards toast follows if a
									// threshold is reached.
									DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.powered_by_tag), Resources.GetString(Resource.String.submit_survey_success_msg), HandleSurveyClicked, true);
									SQLClient.getInstance().IsTextAnswerNotification(listItems.ParentQuestionnaireId, "Answered");
									if (GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
									{
										GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerSurvey, GlobleEventId, Convert.ToString(listItems.ParentQuestionnaireId), true, 1);
										GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.QuizCompetition, GlobleEventId, Convert.ToString(listItems.ParentQuestionnaireId), true, resp.CorrectQuestionCount);
										if (GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
										{
											CustomToastMessageRewards.DisplayRewardsToast(this);
										}
									}
								}
								else
								{
									// On a reported error the user sees the connectivity message
									// with HandleClicked, so the activity stays open.
									if (resp != null && !resp.ErrorOccured)
									{
										CustomAndHudDialog.Shared.Dismiss();
										DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.powered_by_tag), Resources.GetString(Resource.String.NO_CONNECTIVITY), HandleClicked, false);
									}
									else
									{
										CustomAndHudDialog.Shared.Dismiss();
										DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.powered_by_tag), Resources.GetString(Resource.String.NO_CONNECTIVITY), HandleClicked, false);
									}
								}
								CustomAndHudDialog.Shared.Dismiss();
							});
						});

					}
					else
					{
						Toast.MakeText(this, Resources.GetString(Resource.String.SAVE_OFFLINE), ToastLength.Short).Show();
					}

					return;
				}
				// An exception here, such as a missing next item, is swallowed, and the activity
				// stays on the current item.
				Dialogue nextDlgObj = SurveyUtility.GetNextIdentityDialog(listItems.IndentityId);
				DialogueFactory mFact = new DialogueFactory(this);
				// DialogueFactory picks the activity that matches the next item's notification
				// type, and its id travels as a string extra.
				Intent mIntent = mFact.GetDialogActivityIntent(nextDlgObj.NotificationType, nextDlgObj.NotificationId.ToString());
				StartActivity(mIntent);
				OverridePendingTransition(Resource.Animation.animation_enter, Resource.Animation.animation_leave_prev);
				// Finishing after StartActivity removes this item from the back stack, so back
				// does not return to it.
				Finish();
			}
			catch (Exception)
			{

            }
        }

        /// <summary>
        /// Mirror of Next for the preceding item, with the leave animation; failures are swallowed
        /// the same way.
        /// </summary>
        private void Previous()
        {
            try
            {
                Dialogue previousDlgObj = SurveyUtility.GetPreviousIdentityDIalog(listItems.IndentityId);
                DialogueFactory mFact = new DialogueFactory(this);
                Intent mIntent = mFact.GetDialogActivityIntent(previousDlgObj.NotificationType, previousDlgObj.NotificationId.ToString());
                StartActivity(mIntent);
                OverridePendingTransition(Resource.Animation.animation_leave, Resource.Animation.animation_leave_prev);
                Finish();
            }
            catch (Exception)
            {

            }
        }
		/// <summary>
		/// Font scale is clamped on the base context before any resources are used by the activity.
		/// </summary>
		protected override void AttachBaseContext(Android.Content.Context @base)
		{
			base.AttachBaseContext(useCustomConfig(@base));
		}

		/// <summary>
		/// Tablets are capped at Util.TabFontScaleFactor and phones at
		/// Util.MobileThresholdScaleFactor. Scales at or below the cap keep the current
		/// configuration.
		/// </summary>
		private Android.Content.Context useCustomConfig(Android.Content.Context context)
		{
			Android.Util.DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
			if (Util.IsTablet(context, displayMetrics))
			{
				if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
				{
					// The new Configuration sets only FontScale, so CreateConfigurationContext
					// overrides just the font scale.
					var configuration = new Android.Content.Res.Configuration();
					configuration.FontScale = Util.TabFontScaleFactor;
					return context.CreateConfigurationContext(configuration);
				}
			}
			else
			{
				if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
				{
					var configuration = new Android.Content.Res.Configuration();
					configuration.FontScale = Util.MobileThresholdScaleFactor;
					return context.CreateConfigurationContext(configuration);
				}
			}
			return context.CreateConfigurationContext(context.Resources.Configuration);
		}

		/// <summary>
		/// The text buttons and the arrow buttons for each direction lead to the same handler.
		/// These listeners are registered only in survey mode, so in practice only survey items
		/// reach this method.
		/// </summary>
		public async void OnClick(View v)
		{
			try
			{
				switch (v.Id)
				{
					case Resource.Id.txtNext:
						Next();
						break;

					case Resource.Id.txtBack:
						Previous();
						break;

					case Resource.Id.btnNextArrow:
						Next();
						break;

					case Resource.Id.btnBackArrow:
						Previous();
						break;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
