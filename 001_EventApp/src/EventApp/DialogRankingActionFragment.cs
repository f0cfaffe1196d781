/*
 * Shows one ranking dialogue. It loads the dialogue's options and record from the local SQL store
 * and lets the user reorder the options by dragging them in a RecyclerView driven by an
 * ItemTouchHelper. A standalone dialogue posts its ranks straight to the server. A dialogue that
 * belongs to a survey stores its ranks in the shared DialogActivity.surveyResponseList and moves
 * to the next or previous survey dialogue. OnCreateView does all setup and uses IsRespondOnlyOnce,
 * the answered state and ParentQuestionnaireId to decide whether ranking stays editable and which
 * bottom buttons appear. Network calls run inside Task.Run and return through RunOnUiThread before
 * they touch any view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.Models;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
// Ignore Spelling: App

namespace EventApp
{
	/// <summary>
	/// Serves as View.IOnClickListener for the survey navigation buttons, which OnCreateView
	/// registers when the dialogue has a parent questionnaire; OnClick then sends their taps to
	/// Next or Previous.
	/// </summary>
	public class DialogRankingActionFragment : AndroidX.Fragment.App.Fragment, View.IOnClickListener, IDisplayCodeView
	{
		/// <summary>
		/// Assigned in OnAttach by casting the attaching context, so the host activity must be an
		/// AppCompatActivity or the cast throws; every view, toast and intent in this class uses
		/// it.
		/// </summary>
		AndroidX.AppCompat.App.AppCompatActivity ctx;
		/// <summary>
		/// The options being ranked. The same list reference goes to the adapter and to
		/// MyItemTouchHelper, and the NotificationItemGivenRank values on its items are what Next
		/// and SendRankingDailogResponce send and save.
		/// </summary>
		List<NotificationOptions> listItems = new List<NotificationOptions>();
		TextView txtBackIcon, txtHeading;
		TextView ViewResponce, SendResponce;
		TextView txtDialogIcon, txtDialogTitle;
		RecyclerView ListDialogItem;
		LinearLayout LytDescription, LytThumbImage, RelativeTopNav;
        int selectedPositon = -1;
		List<string> selectedRows = new List<string>();
		Dialogue DialoguelistItems;
		DialogRankingListAdapter adapter;
		string DialogTextIcon, ResponseCode, AuthToken;
		bool EnableClientShowResults;
		int GlobleEventId;
		int NotificationId;
		/// <summary>
		/// For survey dialogues this comes from SurveyUtility.CheckIfSurveyAnswered; otherwise it
		/// is true only when no option still has a given rank of zero.
		/// </summary>
		bool isAnswered;
		TextView mTxtAnonymous;
		RelativeLayout mRelTitle, rltImgThumbUrl;
		private LinearLayout mLinBottom, mLinMid, mLinList;
		bool isTextExpanded = false;
		string description;
		/// <summary>
		/// Set in OnCreateView when IndentityId is at or past the last index of
		/// SurveyUtility.surveyList; it makes Next submit the whole survey instead of opening the
		/// next dialogue.
		/// </summary>
		bool isLastItem;
		TextView mTxtSurveyCounter;
		TextView mTxtSurveyOrderId;
		Button mBtnNextArrow, mBtnBackArrow;
		RelativeLayout mRelNext, mRelPrev;
		LinearLayout mLinHead;
		View codeView;
		EditText mEdtCode;
		LinearLayout MainLayout;
		RecyclerView.LayoutManager layoutManager;
		ItemTouchHelper itemtouch;
		/// <summary>
		/// Passed to every adapter this class creates; false only when the dialogue is respond-once
		/// and already answered, unless a parent survey is still unanswered.
		/// </summary>
		bool enableAnswers;
		public MyItemTouchHelper mItemTouchHelper;
		private int AppId;

		/// <summary>
		/// These values are kept only in fields, not in the fragment's Arguments, so an instance
		/// built with the parameterless constructor has NotificationId 0 and a null DialogTextIcon.
		/// </summary>
		public DialogRankingActionFragment(int NotificationId, string DialogTextIcon)
		{
			this.NotificationId = NotificationId;
			this.DialogTextIcon = DialogTextIcon;
		}

		public DialogRankingActionFragment()
		{
		}

		public override void OnAttach(Context context)
		{
            ctx = (AndroidX.AppCompat.App.AppCompatActivity)context;
			base.OnAttach(context);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Keeps this fragment instance, with all its fields, alive across configuration
			// changes instead of recreating it.
			RetainInstance = true;
			var view = LayoutInflater.From(ctx).Inflate(Resource.Layout.DialogRankingActionLayout, container, false);
			try
			{
				// The app id is read first because the AuthToken and GlobalEventId keys are
				// formatted per app by GetFormattedAppString.
				AppId = HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
				AuthToken = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;
                string GetGlobalEventId = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                // Convert.ToInt32 returns 0 for a null string and throws FormatException for
                // non-numeric text; the outer catch turns that into a toast.
                GlobleEventId = Convert.ToInt32(GetGlobalEventId);
				listItems = SQLClient.getInstance().GetNotificationOptionsItem(NotificationId, GlobleEventId);
				DialoguelistItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);
                if (DialoguelistItems != null)
				{
					// Analytics fire only for dialogues outside a survey; a NotificationType of
					// exactly "CorrectAnswerChoice" gets the correct-answer label and any other
					// type gets the single-choice label.
					if (DialoguelistItems.IsPartOfSurvey == false)
					{
						if (DialoguelistItems.NotificationType.Equals("CorrectAnswerChoice"))
						{
							Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Dialog Correct Answer Choice");
						}
						else
						{
							Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Dialog Single Choice");
						}
					}
					ResponseCode = DialoguelistItems.Code;

					EnableClientShowResults = DialoguelistItems.EnableClientShowResults;
				}
				txtBackIcon = view.FindViewById<TextView>(Resource.Id.backBtn);
				txtHeading = view.FindViewById<TextView>(Resource.Id.headingTxt);
				ViewResponce = view.FindViewById<TextView>(Resource.Id.ViewResponce);
				SendResponce = view.FindViewById<TextView>(Resource.Id.SendResponce);
				txtDialogTitle = view.FindViewById<TextView>(Resource.Id.txtDialogTitle);
				txtDialogIcon = view.FindViewById<TextView>(Resource.Id.txtDialogIcon);
				ListDialogItem = view.FindViewById<RecyclerView>(Resource.Id.ListDialogItem);
				RelativeTopNav = view.FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
				mTxtAnonymous = view.FindViewById<TextView>(Resource.Id.txtAnonymous);
				mRelTitle = view.FindViewById<RelativeLayout>(Resource.Id.relTitle);
				mLinBottom = view.FindViewById<LinearLayout>(Resource.Id.linBottom);
				mLinMid = view.FindViewById<LinearLayout>(Resource.Id.linMid);
				mLinList = view.FindViewById<LinearLayout>(Resource.Id.linList);
				mTxtSurveyCounter = view.FindViewById<TextView>(Resource.Id.txtSurveyCounter);
				mTxtSurveyOrderId = view.FindViewById<TextView>(Resource.Id.txtSurveyOrderID);
				mBtnNextArrow = view.FindViewById<Button>(Resource.Id.btnNextArrow);
				mBtnBackArrow = view.FindViewById<Button>(Resource.Id.btnBackArrow);
				mRelNext = view.FindViewById<RelativeLayout>(Resource.Id.relNext);
				mRelPrev = view.FindViewById<RelativeLayout>(Resource.Id.relPrev);
				mLinHead = view.FindViewById<LinearLayout>(Resource.Id.linHead);
				MainLayout = view.FindViewById<LinearLayout>(Resource.Id.MainLayout);
				mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
				mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
				mBtnNextArrow.Text = "\uF105";
				mBtnBackArrow.Text = "\uF104";
				txtDialogIcon.Text = DialogTextIcon;
				mRelTitle.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
				txtDialogTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				txtDialogIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				// From here on DialoguelistItems is dereferenced without a check, so a missing
				// dialogue record ends setup in the catch block with its message shown as a toast.
				txtDialogTitle.Text = DialoguelistItems.Title;
				txtDialogIcon.ContentDescription = DialoguelistItems.Title;
				var displayMetrics = ctx.Resources.DisplayMetrics;
				if (!(Util.IsTablet(ctx, displayMetrics)))
				{
					// Post defers the sizing until the title has been laid out. A 20-character
					// title gets 33dip and 25px top padding on the icon, or 28dip and 18px when
					// Density is 2 or less. An 8-word, 45-character title gets uniform auto-size
					// and 17px padding (13px at density 2 or less). A 30-character title of 4
					// words also gets auto-size, but its padding is left unchanged.
					txtDialogTitle.Post(() =>
					{
						string Sentence = txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
						int SentenceLength = Sentence.Length;
						string[] words = Sentence.Split(' ');
						float Density = base.Resources.DisplayMetrics.Density;
						float Scale = base.Resources.Configuration.FontScale;
						var ActualLines = txtDialogTitle.LineCount;
						if (SentenceLength <= 25)
						{
							txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 33f);
							txtDialogIcon.SetPadding(0, 25, 0, 0);
							if (Density <= 2)
							{

								txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 28f);
								txtDialogIcon.SetPadding(0, 18, 0, 0);
							}
						}
						else if (words.Length > 5 && words.Length <= 15)
						{
							TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);
							txtDialogIcon.SetPadding(0, 17, 0, 0);
							if (Density <= 2)
							{
								txtDialogIcon.SetPadding(0, 13, 0, 0);
							}
						}
						else
						{
							TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, TextViewCompat.AutoSizeTextTypeUniform);

						}
					});
				}
				// On tablets the title auto-sizes uniformly between 20 and 35 in steps of 3, with
				// the unit given as dip.
				if (Util.IsTablet(ctx, displayMetrics))
				{
					TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, (int)Android.Util.ComplexUnitType.Dip);
				}
				mTxtAnonymous.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				// CRLF is replaced before the bare LF so a Windows line break becomes one pair of
				// breaks instead of two. The second Replace collapses a blank line: "a\n\nb"
				// becomes "a<br><br><br><br>b" and then "a<br><br>b".
				description = (DialoguelistItems.Description ?? string.Empty).Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
				description = description.Replace("<br><br><br><br>", "<br><br>");
				txtHeading.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
				txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
				txtDialogIcon.SetTypeface(FontFactory.GetFontAwesomeFive(ctx), TypefaceStyle.Normal);
				txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
				mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Bold);
				SendResponce.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
				ViewResponce.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
				txtBackIcon.Text = "\uF104";
				mTxtAnonymous.Visibility = DialoguelistItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;
				RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
				txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				if (DialoguelistItems.IsPartOfSurvey)
				{
					isAnswered = Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered();
				}
				else
				{
					// For example, given ranks [1, 2, 0] contain one zero, so the dialogue counts
					// as unanswered.
					isAnswered = listItems.Count(x => x.NotificationItemGivenRank == 0) == 0;
				}
				LinearLayout.LayoutParams lytWeight = new LinearLayout.LayoutParams(
				   ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				lytWeight.Weight = 1f;
				// The left bottom button is shown only when the client may see results; later
				// steps read this visibility to decide whether the whole bottom bar can be hidden.
				if (EnableClientShowResults)
				{
					mRelPrev.Visibility = ViewStates.Visible;
				}
				else
				{
					mRelPrev.Visibility = ViewStates.Gone;
				}
				if (listItems.Count > 0)
				{
					// If every option already has a given rank, the saved order is restored.
					// Otherwise every given rank is overwritten with its initial rank, and this
					// mutates the same option objects. For example, given [2, 0, 1] with initial
					// [1, 2, 3] becomes given [1, 2, 3], sorted by the initial ranks.
					if (listItems.Count(x => x.NotificationItemGivenRank == 0) == 0)
					{
						listItems = listItems.OrderBy(x => x.NotificationItemGivenRank).ToList();
					}
					else
					{
						listItems = listItems.Select(x => { x.NotificationItemGivenRank = x.NotificationItemInitialRank; return x; }).ToList();
						listItems = listItems.OrderBy(x => x.NotificationItemInitialRank).ToList();
					}

					if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
					{
						enableAnswers = false;
					}
					else
					{
						enableAnswers = true;
					}
					// A dialogue inside an unanswered parent survey stays editable even when it is
					// respond-once and counted as answered.
					if (DialoguelistItems.ParentQuestionnaireId > 0)
					{
						if (!Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
						{
							enableAnswers = true;
						}
					}
					layoutManager = new LinearLayoutManager(ctx, LinearLayoutManager.Vertical, false);
					adapter = new DialogRankingListAdapter(this, ctx, listItems, enableAnswers, DialoguelistItems, isAnswered);
					ListDialogItem.SetLayoutManager(layoutManager);
					ListDialogItem.SetAdapter(adapter);
					ListDialogItem.HasFixedSize = true;
					// No off-screen item views are cached, so rows scrolled back into view are
					// rebound from listItems.
					ListDialogItem.SetItemViewCacheSize(0);
					// Dragging is wired through MyItemTouchHelper, which receives the adapter, the
					// shared list and the RecyclerView; attaching it enables reordering.
					mItemTouchHelper = new MyItemTouchHelper(this, ctx, adapter, listItems, DialoguelistItems, ListDialogItem);
					itemtouch = new ItemTouchHelper(mItemTouchHelper);
					itemtouch.AttachToRecyclerView(ListDialogItem);
					// When the dialogue is locked, the next button is hidden. If the results
					// button is also hidden, the bottom bar goes away and the middle section gets
					// zero height with weight 7.1. The adapter is rebuilt with the
					// IsRespondOnlyOnce flag and the drag helper is detached, so the order can't
					// be changed.
					if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
					{
						mRelNext.Visibility = ViewStates.Gone;
						if (mRelPrev.Visibility == ViewStates.Gone)
						{
							mLinBottom.Visibility = ViewStates.Gone;
							LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(
					  ViewGroup.LayoutParams.MatchParent, 0, 7.1f);
							mLinMid.LayoutParameters = param;
						}
						else
						{
							mLinBottom.Visibility = ViewStates.Visible;
						}

						adapter = null;
						adapter = new DialogRankingListAdapter(this, ctx, listItems, enableAnswers, DialoguelistItems, DialoguelistItems.IsRespondOnlyOnce, isAnswered);
						itemtouch.AttachToRecyclerView(null);
						// Inside a parent survey that is not yet answered, the adapter is rebuilt
						// again and a fresh drag helper is attached, which restores reordering.
						if (DialoguelistItems.ParentQuestionnaireId > 0)
						{
							if (!Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
							{
								adapter = null;
								adapter = new DialogRankingListAdapter(this, ctx, listItems, enableAnswers, DialoguelistItems, Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered());
								mItemTouchHelper = new MyItemTouchHelper(this, ctx, adapter, listItems, DialoguelistItems, ListDialogItem);
								itemtouch = new ItemTouchHelper(mItemTouchHelper);
								itemtouch.AttachToRecyclerView(ListDialogItem);
							}
						}
					}

					// The adapter is set again because the locked branch may have replaced the one
					// attached at setup.
					ListDialogItem.SetAdapter(adapter);
					adapter.NotifyDataSetChanged();

				}
				else
				{
					Toast.MakeText(ctx, Resources.GetString(Resource.String.OptionsNotAvailable), ToastLength.Short).Show();
				}
				// ActiveNetworkInfo is null when no network is active; both that case and a
				// disconnected network show the no-internet toast instead of calling the server.
				ViewResponce.Click += (sender, e) =>
				{
					ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
					NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
					if ((activeConnection != null) && activeConnection.IsConnected)
					{
						ViewRankingDailogResponce();
					}
					else
					{
						Toast.MakeText(ctx, Resources.GetString(Resource.String.nointernet), ToastLength.Short).Show();
					}
				};
				SendResponce.Click += (sender, e) =>
				{
					ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
					NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
					if ((activeConnection != null) && activeConnection.IsConnected)
					{
						SendRankingDailogResponce();
					}
					else
					{
						Toast.MakeText(ctx, Resources.GetString(Resource.String.nointernet), ToastLength.Short).Show();
					}
				};
				// The back arrow delegates to the activity's back handling.
				txtBackIcon.Click += (sender, e) =>
				{
					ctx.OnBackPressed();
				};

				// Survey mode turns the two bottom buttons into Previous and Next and shows the
				// position. For example, IndentityId 0 in a 5-item surveyList shows "1" and " / 5"
				// and hides Previous; IndentityId 4 makes the item last and relabels Next as
				// Submit.
				if (DialoguelistItems.ParentQuestionnaireId > 0)
				{
					mTxtSurveyOrderId.Visibility = ViewStates.Visible;
					mTxtSurveyCounter.Visibility = ViewStates.Visible;
					mTxtSurveyCounter.Text = " / " + Core.HelperClasses.SurveyUtility.surveyList.Count;
					mTxtSurveyOrderId.Text = (DialoguelistItems.IndentityId + 1) + "";
					mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
					mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
					mTxtSurveyCounter.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
					mTxtSurveyOrderId.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
					// Both halves of the bottom bar get weight 0.5 so Previous and Next share the
					// width equally.
					LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
					param.Weight = 0.5f;
					mLinBottom.Visibility = ViewStates.Visible;
					mRelNext.Visibility = ViewStates.Visible;
					mBtnNextArrow.Visibility = ViewStates.Visible;
					mBtnBackArrow.Visibility = ViewStates.Visible;
					mRelPrev.Visibility = ViewStates.Visible;
					mRelNext.LayoutParameters = param;
					mRelPrev.LayoutParameters = param;
					SendResponce.Text = Resources.GetString(Resource.String.Next);
					ViewResponce.Text = Resources.GetString(Resource.String.Previous);
					// The fragment becomes the click listener for these buttons, so OnClick
					// handles their taps.
					SendResponce.SetOnClickListener(this);
					ViewResponce.SetOnClickListener(this);
					mBtnNextArrow.SetOnClickListener(this);
					mBtnBackArrow.SetOnClickListener(this);
					if (DialoguelistItems.IndentityId == 0)
					{
						mRelPrev.Visibility = ViewStates.Gone;
						mBtnBackArrow.Visibility = ViewStates.Gone;
					}
					if (DialoguelistItems.IndentityId >= Core.HelperClasses.SurveyUtility.surveyList.Count - 1)
					{
						isLastItem = true;
						SendResponce.Text = Resources.GetString(Resource.String.Submit);
						mBtnNextArrow.Visibility = ViewStates.Gone;
						// On the last item of a respond-once survey that is already answered, the
						// Submit area is hidden entirely.
						if (DialoguelistItems.IsRespondOnlyOnce)
						{
							if (Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
							{
								mRelNext.Visibility = ViewStates.Gone;
							}
						}

					}
				}
			}
			catch (Exception ex)
			{
				// Any failure during setup is shown as a toast, and the view is still returned
				// with whatever was set up before the failure.
				Toast.MakeText(ctx, ex.Message, ToastLength.Short).Show();
			}

			// The static flag on DialogActivity is set whether or not setup succeeded.
			DialogActivity.isBackFromDialogue = true;
			return view;
		}

		/// <summary>
		/// Overlays an access-code form on MainLayout. The form appears only when the dialogue has
		/// a Code and codeStatusDict holds false for this NotificationId; a missing key or a true
		/// value returns immediately. Any exception is swallowed.
		/// </summary>
		public void DisplayAccesCodeScreen()
		{
			try
			{
				if (string.IsNullOrEmpty(DialoguelistItems.Code))
				{
					return;
				}
				//Show Code Layout if not already validated.
				if (!DialoguesDetailActivity.codeStatusDict.ContainsKey(NotificationId) || DialoguesDetailActivity.codeStatusDict[NotificationId])
				{
					return;
				}
				// The inflated form gets match-parent, centered layout parameters and is appended
				// to MainLayout, while the regular header (mLinHead) is hidden.
				codeView = LayoutInflater.Inflate(Resource.Layout.CodeLayout, null, false);
				var Code_SendBtn = (Button)codeView.FindViewById(Resource.Id.Code_SendBtn);
				mEdtCode = (EditText)codeView.FindViewById(Resource.Id.Edt_EnterCode);
				var Code_TopNavBg = (RelativeLayout)codeView.FindViewById(Resource.Id.rel_topnav_dialogdetails);
				var Code_BackBtn = (TextView)codeView.FindViewById(Resource.Id.backBtnCode);
				var Code_ScreenTitle = (TextView)codeView.FindViewById(Resource.Id.headingTxtCode);
				var Code_LockIcon = (TextView)codeView.FindViewById(Resource.Id.lockIcon);
				var Code_InfoTextView = (TextView)codeView.FindViewById(Resource.Id.txtInfo);
				mEdtCode.SetTextColor(Color.Black);
				Code_BackBtn.Text = "\uF104";
				Code_BackBtn.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
				Code_LockIcon.Text = "\uF023";
				Code_LockIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
				Code_InfoTextView.SetTypeface(FontFactory.GetFontLight(ctx), TypefaceStyle.Normal);
				Code_TopNavBg.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
				Code_BackBtn.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				Code_ScreenTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				Code_ScreenTitle.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
				Code_BackBtn.Click += (sender, e) => { ctx.OnBackPressed(); };
				Code_SendBtn.Click += Code_SendBtn_Click;
				mLinHead.Visibility = ViewStates.Gone;
				RelativeTopNav.Visibility = ViewStates.Visible;
				LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				param.Gravity = GravityFlags.Center;
				codeView.LayoutParameters = param;
				MainLayout.AddView(codeView);
			}
			catch (Exception)
			{
				return;
			}
		}

		/// <summary>
		/// Compares the entered text with Code by exact, case-sensitive string equality. A match
		/// records true in codeStatusDict, removes the overlay, restores the header and hides the
		/// keyboard. A mismatch shows a toast and clears the field, and empty input shows a
		/// validation toast.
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
						mLinHead.Visibility = ViewStates.Visible;
						InputMethodManager inputManager = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
						inputManager.HideSoftInputFromWindow(ctx.Window.DecorView.RootView.WindowToken, 0);
					}
					else
					{
						Toast.MakeText(ctx, Resource.String.AccessCodeIncorrect, ToastLength.Long).Show();
						mEdtCode.Text = string.Empty;
					}
				}
				else
				{
					Toast.MakeText(ctx, Resource.String.AccessCodeValidation, ToastLength.Long).Show();
				}
			}
			catch (Exception)
			{
				return;
			}
		}

		public override void OnStart()
		{
			base.OnStart();
		}

		/// <summary>
		/// Requests the responses for this dialogue with an empty third argument. A null or empty
		/// result shows the server-not-responded toast; otherwise the returned string is passed as
		/// the "textUrl" extra to DialogViewResponceActivity along with the title, icon and
		/// anonymity flag.
		/// </summary>
		public void ViewRankingDailogResponce()
		{

			CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.Loading));
			try
			{
				Task.Run(async () =>
				{
					await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, "").ContinueWith(t1 =>
					{
						ctx.RunOnUiThread(() =>
						{
							if (string.IsNullOrEmpty(t1.Result))
							{
								CustomAndHudDialog.Shared.Dismiss();
								Toast.MakeText(ctx, Resources.GetString(Resource.String.Server_not_responded), ToastLength.Short).Show();
							}
							else
							{
								CustomAndHudDialog.Shared.Dismiss();
								Intent intent = new Intent(ctx, typeof(DialogViewResponceActivity));
								intent.PutExtra("textUrl", t1.Result);
								intent.PutExtra("DialogTextIcon", DialogTextIcon);
								intent.PutExtra("title", DialoguelistItems.Title);
								intent.PutExtra("isAnonymous", DialoguelistItems.EnableResponseAnonymously);
								StartActivity(intent);
								ctx.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.exit);
							}
						});
						return;
					});
					return;
				});
			}
			catch (Exception error)
			{
				CustomAndHudDialog.Shared.Dismiss();
				Toast.MakeText(ctx, error.Message, ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// Posts one rank per option, in the current list order, and handles the result on the UI
		/// thread. The string "success" saves the ranks locally, marks the dialogue answered,
		/// either locks the UI or shows Next, awards points, posts user state and shows the
		/// thank-you message. "failed", "retry" and any other result dismiss the loader and show
		/// the same server-not-responded message.
		/// </summary>
		public void SendRankingDailogResponce()
		{
			CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.Loading));
			try
			{
				List<Core.Model.RankingDialougeResponse> rankingDialougeResponses = new List<Core.Model.RankingDialougeResponse>();

				foreach (var dialogueSelectedItem in listItems)
				{
					Core.Model.RankingDialougeResponse response = new Core.Model.RankingDialougeResponse
					{
						NotificationItemId = dialogueSelectedItem.NotificationItemId,
						NotificationItemRank = dialogueSelectedItem.NotificationItemGivenRank
					};
					rankingDialougeResponses.Add(response);
				}
				Task.Run(async () =>
				{
					await APIClient.getInstance().PostRankingDialougeFeedback(AuthToken, rankingDialougeResponses, NotificationId).ContinueWith(t1 =>
					{
						ctx.RunOnUiThread(() =>
						{
							// The result is compared with exact, case-sensitive strings.
							if (t1.Result == "success")
							{
								CustomAndHudDialog.Shared.Dismiss();
								SQLClient.getInstance().SaveRankDialogueResponse(listItems);
								isAnswered = true;
								// Records the dialogue as "Answered" in the local store, so later
								// loads treat it as done.
								SQLClient.getInstance().IsTextAnswerNotification(NotificationId, "Answered");
								// This repeats the locking steps from OnCreateView so a
								// respond-once dialogue becomes read-only right after a successful
								// post.
								if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
								{
									mRelNext.Visibility = ViewStates.Gone;
									if (mRelPrev.Visibility == ViewStates.Gone)
									{
										mLinBottom.Visibility = ViewStates.Gone;
										LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(
								  ViewGroup.LayoutParams.MatchParent, 0, 7.1f);
										mLinMid.LayoutParameters = param;
									}
									else
									{
										mLinBottom.Visibility = ViewStates.Visible;
									}

									adapter = null;
									adapter = new DialogRankingListAdapter(this, ctx, listItems, enableAnswers, DialoguelistItems, DialoguelistItems.IsRespondOnlyOnce, isAnswered);
									ListDialogItem.SetAdapter(adapter);
									itemtouch.AttachToRecyclerView(null);
								}
								else
								{
									mRelNext.Visibility = ViewStates.Visible;
									// For dialogues that may be answered again, the existing
									// adapter is told about the answered state and rebound instead
									// of being replaced.
									adapter.setIsAnswered(true);
									adapter.NotifyDataSetChanged();
								}

								if (Core.Gamification.GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
								{
									// One AnswerDialogue point is saved for this NotificationId,
									// and the rewards toast appears only when that reaches a
									// threshold.
									Core.Gamification.GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerDialogue, GlobleEventId, Convert.ToString(NotificationId), true, 1);

									if (Core.Gamification.GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
									{
										CustomToastMessageRewards.DisplayRewardsToast(ctx);
									}
								}

								IUserStateManagement stateManager = new StateManager(new UserStateManagement.Standard.Model.StateManagerParams(new Core.HelperClasses.UserStateAPI.UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_USER_STATE_API_KEY"));
								stateManager.PostStateEntityToServer(AuthToken, GlobleEventId);

								// HandleClicked is the dismiss callback, so closing this message
								// leaves the screen open.
								DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.ThankYou), Resources.GetString(Resource.String.SuccessMessage), new Action<bool>(HandleClicked));
							}
							else if (t1.Result == "failed" || t1.Result == "retry")
							{
								CustomAndHudDialog.Shared.Dismiss();
								DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.ThankYou), Resources.GetString(Resource.String.Server_not_responded), new Action<bool>(HandleClicked));

							}
							else
							{
								CustomAndHudDialog.Shared.Dismiss();
								DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.ThankYou), Resources.GetString(Resource.String.Server_not_responded), new Action<bool>(HandleClicked));

							}
						});
						return;
					});
					return;
				});
			}
			catch (Exception error)
			{
				CustomAndHudDialog.Shared.Dismiss();
				Toast.MakeText(ctx, error.Message, ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// Passed as the callback for the survey-complete message; a true argument closes the
		/// hosting activity with the slide animation.
		/// </summary>
		public void HandleSurveyClicked(bool isClick)
		{
			if (isClick)
			{
				ctx.Finish();
				ctx.OverridePendingTransition(Resource.Animation.fragment_slide_up, Resource.Animation.fragment_slide_down);
			}			
		}

		/// <summary>
		/// Used as the callback for non-survey result messages; its empty body means closing those
		/// messages does nothing further.
		/// </summary>
		public void HandleClicked(bool isClick)
		{

		}

		/// <summary>
		/// Saves this dialogue's ranks locally and puts them in the shared survey response list,
		/// replacing any earlier entry for the same NotificationId so revisiting a dialogue leaves
		/// one entry. On the last item it submits the whole survey; otherwise it opens the next
		/// dialogue and finishes this activity. Only the last item needs a network connection, and
		/// any exception is swallowed.
		/// </summary>
		private void Next()
		{
			try
			{
				List<Core.Model.RankingDialougeResponse> rankingDialougeResponses = new List<Core.Model.RankingDialougeResponse>();

				foreach (var dialogueSelectedItem in listItems)
				{
					Core.Model.RankingDialougeResponse response = new Core.Model.RankingDialougeResponse
					{
						NotificationItemId = dialogueSelectedItem.NotificationItemId,
						NotificationItemRank = dialogueSelectedItem.NotificationItemGivenRank
					};
					rankingDialougeResponses.Add(response);
				}
				SQLClient.getInstance().SaveRankDialogueResponse(listItems);
				// RemoveAll before Add keeps at most one response per NotificationId in the shared
				// list.
				DialogActivity.surveyResponseList.questionnaireResponse.RemoveAll(x => x.NotificationId == NotificationId);
				DialogActivity.surveyResponseList.questionnaireResponse.Add(new Core.Model.SurveyDialogueModel(NotificationId, rankingDialougeResponses));
				if (isLastItem)
				{
					// A respond-once survey that is already answered just closes on Submit,
					// without posting again.
					if (DialoguelistItems.IsRespondOnlyOnce)
					{
						if (Core.HelperClasses.SurveyUtility.CheckIfSurveyAnswered())
						{
							ctx.Finish();
							ctx.OverridePendingTransition(Resource.Animation.fragment_slide_up, Resource.Animation.fragment_slide_down);
							return;
						}
					}
					ConnectivityManager connectivityManager = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
					NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
					if ((activeConnection != null) && activeConnection.IsConnected)
					{
						// The questionnaire id is set on the shared list just before posting, so
						// the whole survey is sent under the parent questionnaire.
						DialogActivity.surveyResponseList.questionnaireId = DialoguelistItems.ParentQuestionnaireId;
						CustomAndHudDialog.Shared.Show(ctx, Resources.GetString(Resource.String.Loading));
						Task.Run(async () =>
						{
							var response = await APIClient.getInstance().PostSurveyResponse(AuthToken, DialogActivity.surveyResponseList);
							ctx.RunOnUiThread(() =>
							{
								if (response.ErrorOccured == false)
								{
									// On success, closing the message runs HandleSurveyClicked,
									// which closes the activity. Points are saved as 1 for
									// AnswerSurvey and as CorrectQuestionCount for
									// QuizCompetition, both keyed by the parent questionnaire id.
									DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.ThankYou), Resources.GetString(Resource.String.SuccessMessage), new Action<bool>(HandleSurveyClicked), true);
									SQLClient.getInstance().IsTextAnswerNotification(DialoguelistItems.ParentQuestionnaireId, "Answered");
									if (Core.Gamification.GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
									{
										Core.Gamification.GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerSurvey, GlobleEventId, Convert.ToString(DialoguelistItems.ParentQuestionnaireId), true, 1);
										Core.Gamification.GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.QuizCompetition, GlobleEventId, Convert.ToString(DialoguelistItems.ParentQuestionnaireId), true, response.CorrectQuestionCount);

										if (Core.Gamification.GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
										{
											CustomToastMessageRewards.DisplayRewardsToast(ctx);
										}
									}

									IUserStateManagement stateManager = new StateManager(new UserStateManagement.Standard.Model.StateManagerParams(new Core.HelperClasses.UserStateAPI.UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_USER_STATE_API_KEY"));
									stateManager.PostStateEntityToServer(AuthToken, GlobleEventId);
								}
								else if (response != null || response.ErrorOccured)
								{
									CustomAndHudDialog.Shared.Dismiss();
									DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.ThankYou), Resources.GetString(Resource.String.Server_not_responded), new Action<bool>(HandleClicked));
								}
								else
								{
									CustomAndHudDialog.Shared.Dismiss();
									DialogHelper.ShowSuccessMsg(ctx, Resources.GetString(Resource.String.ThankYou), Resources.GetString(Resource.String.Server_not_responded), new Action<bool>(HandleClicked));
								}
								// The loader is dismissed after every branch, including the
								// success branch, which does not dismiss it earlier.
								CustomAndHudDialog.Shared.Dismiss();
							});
							return;
						});
					}
					else
					{
						Toast.MakeText(ctx, Resources.GetString(Resource.String.nointernet), ToastLength.Short).Show();
					}
					return;
				}
				// The next dialogue is looked up by the current IndentityId, and DialogueFactory
				// picks the activity from its NotificationType. Finishing afterwards leaves only
				// the new dialogue on the stack.
				Dialogue renderDialogueItem = Core.HelperClasses.SurveyUtility.GetNextIdentityDialog(DialoguelistItems.IndentityId);
				Intent dialogueActivityIntent = new HelperClasses.DialogueFactory(ctx).GetDialogActivityIntent(renderDialogueItem.NotificationType, renderDialogueItem.NotificationId.ToString());
				StartActivity(dialogueActivityIntent);
				ctx.OverridePendingTransition(EventApp.Resource.Animation.enter, EventApp.Resource.Animation.exit);
				ctx.Finish();
			}
			catch (Exception)
			{
				return;
			}
		}

		/// <summary>
		/// Opens the previous survey dialogue in the same way as Next, but with the slide animation
		/// and without saving the current ranks.
		/// </summary>
		private void Previous()
		{
			try
			{
				Dialogue DialogeItem = Core.HelperClasses.SurveyUtility.GetPreviousIdentityDIalog(DialoguelistItems.IndentityId);
				Intent dialogueActivityIntent = new HelperClasses.DialogueFactory(ctx).GetDialogActivityIntent(DialogeItem.NotificationType, DialogeItem.NotificationId.ToString());
				StartActivity(dialogueActivityIntent);
				ctx.OverridePendingTransition(EventApp.Resource.Animation.fragment_slide_up, EventApp.Resource.Animation.fragment_slide_down);
				ctx.Finish();
			}
			catch (Exception)
			{
				return;
			}
		}

		/// <summary>
		/// SendResponce and the next arrow both lead to Next, and ViewResponce and the back arrow
		/// lead to Previous; any other view id is ignored.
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
				case Resource.Id.btnNextArrow:
					Next();
					break;
				case Resource.Id.btnBackArrow:
					Previous();
					break;
			}
			return;
		}
	}
}
