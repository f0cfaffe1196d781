/*
 * Shows an event's dialogue items from the local SQLite store and refreshes them from the server
 * when needed. OnCreate may switch the launcher's active app and database, reads the auth token
 * and event id from secure storage, wires up the views, and only then completes initCompleted.
 * OnResume waits on that before calling setValues. setValues either renders the cached rows
 * through SetValuesFromDatabase or calls AddValuesToDatabase, which fetches notifications and user
 * state and then renders again on the UI thread. Tapping a row opens a group sub-list, a survey
 * (which may first need a code checked in HandleClicked) or a detail screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using SlidingMenuSharp;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;

namespace EventApp
{
	[Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
	public class DialogActivity : BaseActivity
	{
		private TextView txtDialogueCount;
		private TextView txtSliderIcon;
		private TextView txtHeading;
		private TextView emptyList;
		private ListView pollsListview;
		private RelativeLayout RelativeTopNav;
		private DialogAdapter adapter;
		private SwipeRefreshLayout refresher;
		/// <summary>
		/// Set when AddValuesToDatabase shows the loader and cleared on the success, exception and
		/// offline paths, so a nested or repeated call does not show the loader a second time.
		/// </summary>
		private bool refreshInProgress;
		/// <summary>
		/// ResponseCode, NotificationId and NotificationType keep the tapped item while the code
		/// prompt is open, because HandleClicked runs later as the prompt's callback and receives
		/// only a bool.
		/// </summary>
		private string ResponseCode;
		private string NotificationId;
		private string NotificationType;
		private string GroupName;
		private string AuthToken;
		/// <summary>
		/// Holds "Push" when the activity was started from a notification. OnListItemClick clears
		/// it, so later reloads neither force a refresh nor open the pushed row again.
		/// </summary>
		private string PushEvent;
		private string appId;
		private int GlobleEventId;
		private ImageView imgAdvertise;
		private LinearLayout linearLayoutbottom;
		private DateTime CurrentTime;
		private DateTimeFormatInfo fmt;
		private DateTime SqlLastTime;
		/// <summary>
		/// Public and static, so it can be set from outside this class. When true, OnResume skips
		/// the time-based refresh and then resets it.
		/// </summary>
		public static bool isBackFromDialogue;
		public static EventApp.Core.Model.SurveyResponseList surveyResponseList;
		private TextView mTxtRefreshIcon;
		private List<DialogActivityItems> PollsListItems = new List<DialogActivityItems>();
		private List<Dialogue> DialogueItems = new List<Dialogue>();
		/// <summary>
		/// Id of the pushed dialogue from the launch intent. It is matched against row
		/// NotificationIds to find the row to open automatically.
		/// </summary>
		private string DialogueId = "";
		/// <summary>
		/// Stays -1 when FindIndex finds no row for the pushed id, which turns off the automatic
		/// click.
		/// </summary>
		private int pushPosition = -1;
		/// <summary>
		/// OnCreate is async void, so OnResume can start before it finishes. Awaiting this makes
		/// sure GlobleEventId and AuthToken are set first. It is completed after the catch, so it
		/// is completed even when set-up throws.
		/// </summary>
		private readonly TaskCompletionSource<bool> initCompleted = new TaskCompletionSource<bool>();

		protected override async void OnCreate(Bundle savedInstanceState)
		{
			// In launcher builds, a push for a different app switches the current app before
			// base.OnCreate. It rebuilds the database file name from DBVersion and the new id,
			// then disposes and recreates both SQL clients, so later queries read that app's
			// database.
			if (Utils.IsLauncherApp())
			{
				appId = Intent.GetStringExtra("ApplicationId");
				if (!string.IsNullOrEmpty(appId))
				{
					if (!appId.Equals(LauncherPreferences.getInstance().GetCurrentAppId().ToString()))
					{
						RenleDex.LauncherLib.LauncherApp.getInstance().SwitchAppOnPushReceive(appId);
						LauncherPreferences.getInstance().SetCurrentAppId(int.Parse(appId));
						DBFactory.db_file = string.Format("EventApp_{0}_{1}.sqlite", DBFactory.DBVersion, LauncherPreferences.getInstance().GetCurrentAppId());
						if (SQLClient.getInstance() != null)
						{
							SQLClient.DisposeSQLClient(false);
						}
						// APIClient keeps its own SQL client reference, so it is pointed at the
						// new instance instead of the disposed one.
						APIClient.getInstance()._sqlClient = SQLClient.getInstance();
						if (ChatSQLClient.getInstance() != null)
						{
							ChatSQLClient.DisposeSQLClient(false);
						}
						ChatSQLClient.getInstance();
					}
				}
			}
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.ActivityDialog);
			SlidingMenu.Mode = MenuMode.Left;
			SlidingMenu.TouchModeAbove = TouchMode.Fullscreen;
			try
			{
				// Overwrites any appId taken from the intent, so the secure-storage keys below use
				// the stored current app id.
				int currentAppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
				appId = Convert.ToString(currentAppId);
				DialogueId = Intent.GetStringExtra("DialogueId");
				PushEvent = Intent.GetStringExtra("ComeFrom");
				// A push launch can arrive before the app has started, so themes, Xamarin.Forms
				// and chat are brought up here.
				if (PushEvent == "Push")
				{
					Utils.SetTheme(true);
					Utils.SetTheme(false);
					if (!Xamarin.Forms.Forms.IsInitialized)
					{
						Xamarin.Forms.Forms.Init(this, savedInstanceState);
					}
					ChatHelperDroid.isAppStarted = true;
					Xamarin.Forms.MessagingCenter.Send(new RenleDex.Forms.Models.ChatStartMessage(), "ChatStartMessage");
				}
				AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "AuthToken"));
				string globalEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "GlobalEventId"));
				GlobleEventId = Convert.ToInt32(globalEventId);
				fmt = new CultureInfo("en-US").DateTimeFormat;
				DateTime now = DateTime.Now;
				// Round-trips the time through the en-US "f" pattern (full date, short time),
				// which drops the seconds: 14:37:52 becomes 14:37:00.
				CurrentTime = Convert.ToDateTime(now.ToString("f", fmt), fmt);
				txtSliderIcon = FindViewById<TextView>(Resource.Id.txtSliderIcon);
				txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
				txtDialogueCount = FindViewById<TextView>(Resource.Id.txtDialogueCount);
				emptyList = FindViewById<TextView>(Resource.Id.emptyList);
				emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
				pollsListview = FindViewById<ListView>(Resource.Id.pollsListview);
				RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
				imgAdvertise = FindViewById<ImageView>(Resource.Id.imgAdvertise);
				linearLayoutbottom = FindViewById<LinearLayout>(Resource.Id.linearLayoutbottom);
				mTxtRefreshIcon = FindViewById<TextView>(Resource.Id.txtRefreshIcon);
				ImageView navigationBarSpacer = FindViewById<ImageView>(Resource.Id.navigationBarSpacer);
				Point navigationBarSize = Util.GetNavigationBarSize(Application.Context);
				// Sizes the spacer to the navigation bar height reported by Util.
				navigationBarSpacer.LayoutParameters.Height = navigationBarSize.Y;
				txtSliderIcon.Text = "\uF0C9";
				mTxtRefreshIcon.Text = "\uF021";
				mTxtRefreshIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
				txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
				txtDialogueCount.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
				txtSliderIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
				RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
				txtSliderIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				txtDialogueCount.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				mTxtRefreshIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
				mTxtRefreshIcon.Click += (sender, args) =>
				{
					setValues(2);
				};
				Util.GenerateAdvertisement(this, null, GlobleEventId, imgAdvertise, linearLayoutbottom, AuthToken);
				txtSliderIcon.Click += (sender, args) =>
				{
					Toggle();
				};
				pollsListview.ItemClick += OnListItemClick;
				// Stores the first visible row so that SetValuesFromDatabase can scroll back to it
				// with SetSelection after a reload or a return to this screen.
				pollsListview.Scroll += (sender, args) =>
				{
					if (adapter != null)
					{
						Utils.DialogueComeBackPosition = args.FirstVisibleItem;
					}
				};
				refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
				refresher.SetColorSchemeResources(Resource.Color.button1color, Resource.Color.button2color, Resource.Color.button3color, Resource.Color.button4color);
				refresher.Refresh += HandleRefresh;
				// Runs the analytics call on a worker thread. Because it is awaited, a failure
				// lands in the catch and shows its message as a toast.
				await Task.Run(async () =>
				{
					await AnalyticsClient.Instance.TrackViewAppear("Dialogue", GlobleEventId, AuthToken);
				});
			}
			catch (Exception ex)
			{
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
			}
			isBackFromDialogue = false;
			initCompleted.TrySetResult(true);
		}

		protected override async void OnResume()
		{
			base.OnResume();
			// Before the wait ends, GlobleEventId is still 0 and the queries would target no
			// event.
			await initCompleted.Task;
			// Shows cached rows first, or fetches them when the cache is empty.
			// RefreshIfGreaterThan15 may then fetch again.
			await setValues(1);
			if (!isBackFromDialogue)
			{
				await RefreshIfGreaterThan15();
			}
			isBackFromDialogue = false;
		}

		protected override void OnDestroy()
		{
			// The loader is a shared instance, so it is dismissed here to keep it from outliving
			// the activity.
			CustomAndHudDialog.Shared.Dismiss(null);
			base.OnDestroy();
		}

		/// <summary>
		/// Forces a server refresh when the last sync is older than Utils.refreshTime minutes, or
		/// on a push launch. If Utils.refreshTime were 15 and the sync was 20 minutes ago, 20 &gt;
		/// 15 and setValues(2) runs. If no utility row exists, SqlLastTime keeps its earlier value,
		/// which is DateTime.MinValue on first use, so the refresh triggers. Exceptions are
		/// swallowed.
		/// </summary>
		private async Task RefreshIfGreaterThan15()
		{
			try
			{
				var utilities = SQLClient.getInstance().GetUtility(GlobleEventId);
				if (utilities.Count > 0)
				{
					SqlLastTime = utilities[0].NotificationDatetime;
				}
				Console.Error.WriteLine("DateTime.Now : " + DateTime.Now.ToUniversalTime().ToString());
				Console.Error.WriteLine("SqlLastTime : " + SqlLastTime.ToString());
				if ((DateTime.Now.ToUniversalTime() - SqlLastTime).TotalMinutes > Utils.refreshTime || PushEvent == "Push")
				{
					if (Utils.SyncStateWithStateManagement)
					{
						// Only when state sync is on: blanks the stored LastModified of the user
						// state store before the reload.
						var stateStore = await SQLClient.getInstance().getUserStateStore(GlobleEventId);
						if (stateStore != null)
						{
							stateStore.LastModified = string.Empty;
							SQLClient.getInstance().SetUserStateStore(stateStore);
						}
					}
					await setValues(2);
					return;
				}
				await setValues(1);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Rebuilds the rows from the local dialogues. Dialogues that share a Group collapse into
		/// one row titled with the group name, carrying the first member's fields. For example, A
		/// and B in group G plus ungrouped C give the rows G (from A) and C. Because it is async
		/// void, callers continue before the rendering finishes.
		/// </summary>
		public async void SetValuesFromDatabase()
		{
			try
			{
				DialogueItems = SQLClient.getInstance().GetDialogues(GlobleEventId);
				PollsListItems.Clear();
				var addedGroups = new List<string>();
				for (int i = 0; i < DialogueItems.Count; i++)
				{
					var dialogue = DialogueItems[i];
					if (!string.IsNullOrEmpty(dialogue.Group))
					{
						if (!addedGroups.Contains(dialogue.Group))
						{
							PollsListItems.Add(CreateListItem(dialogue, dialogue.Group));
							addedGroups.Add(dialogue.Group);
						}
					}
					else
					{
						PollsListItems.Add(CreateListItem(dialogue, dialogue.Title));
					}
				}
				// Survey child items (ParentQuestionnaireId != 0) are reached through their
				// parent, so they are removed. The filter runs after grouping, so a group whose
				// first member is a child disappears as a whole.
				PollsListItems = PollsListItems.Where(x => x.ParentQuestionnaireId == 0).ToList();
				if (PushEvent == "Push" && !string.IsNullOrWhiteSpace(DialogueId) && DialogueId != "0")
				{
					// int.Parse throws on a non-numeric id. The catch below then silently skips
					// the whole render.
					pushPosition = PollsListItems.FindIndex(x => x.NotificationId == int.Parse(DialogueId));
				}
				// The unread count uses the event id read again from secure storage rather than
				// GlobleEventId.
				int globalEventId = Convert.ToInt32(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "GlobalEventId")));
				string unreadCount = SQLClient.getInstance().GetUnreadItemsFromDialogue(globalEventId).Count.ToString();
				txtDialogueCount.Text = " (" + unreadCount + ")";
				adapter = new DialogAdapter(this, PollsListItems);
				pollsListview.Adapter = adapter;
				adapter.NotifyDataSetChanged();
				pollsListview.EmptyView = emptyList;
				pollsListview.InvalidateViews();
				int comeBackPosition = Utils.DialogueComeBackPosition;
				pollsListview.SetSelection(comeBackPosition);
				// The simulated click runs OnListItemClick, which clears PushEvent and DialogueId,
				// so the pushed item opens only once.
				if (PushEvent == "Push" && pushPosition > -1)
				{
					pollsListview.PerformItemClick(pollsListview.Adapter.GetView(pushPosition, null, null), pushPosition, pushPosition);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Maps a stored dialogue to a list row. The boolean flags become 0 or 1 through
		/// Convert.ToInt32, and ComeFrom is always "Main".
		/// </summary>
		private static DialogActivityItems CreateListItem(Dialogue dialogue, string title)
		{
			return new DialogActivityItems
			{
				NotificationId = dialogue.NotificationId,
				Title = title,
				ThumbnailUrl = dialogue.ThumbnailUrl,
				NotificationType = dialogue.NotificationType,
				Group = dialogue.Group,
				ComeFrom = "Main",
				Code = dialogue.Code,
				EnableClientShowResults = Convert.ToInt32(dialogue.EnableClientShowResults),
				EnableResponseAnonymously = Convert.ToInt32(dialogue.EnableResponseAnonymously),
				isRead = dialogue.isRead,
				IsRespondOnlyOnce = dialogue.IsRespondOnlyOnce,
				ParentQuestionnaireId = dialogue.ParentQuestionnaireId,
				IndentityId = dialogue.IndentityId
			};
		}

		/// <summary>
		/// Fetches notifications when a network is connected; otherwise it shows a toast and
		/// renders the cache. The fetch runs on a worker thread and its continuation hops to the UI
		/// thread. On "success" it pulls user state, re-renders and hides the loader. Any other
		/// result hides the loader and offers Retry or Cancel through HandleService.
		/// </summary>
		public async Task AddValuesToDatabase()
		{
			if (!refreshInProgress)
			{
				CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loader), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
				refreshInProgress = true;
			}
			try
			{
				var connectivityManager = (Android.Net.ConnectivityManager)GetSystemService("connectivity");
				var networkInfo = connectivityManager.ActiveNetworkInfo;
				if (networkInfo != null && networkInfo.IsConnected)
				{
					// This await ends once the continuation has posted its UI work, not when that
					// work is done, so callers resume before the list is rebuilt.
					await Task.Run(async () =>
					{
						await APIClient.getInstance().GetNotifications(AuthToken, GlobleEventId).ContinueWith(t2 =>
						{
							RunOnUiThread(async () =>
							{
								try
								{
									// Reading Result throws if GetNotifications faulted. The inner
									// catch then falls back to the cached rows.
									if (t2.Result == "success")
									{
										IUserStateManagement stateManager = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_STATE_API_KEY"));
										await stateManager.GetStateEntityFromServer(AuthToken, GlobleEventId);
										SetValuesFromDatabase();
										refreshInProgress = false;
										CustomAndHudDialog.Shared.Dismiss(null);
									}
									else if (t2.Result == "failed" || t2.Result == "retry")
									{
										CustomAndHudDialog.Shared.Dismiss(null);
										DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService, false);
									}
									else
									{
										CustomAndHudDialog.Shared.Dismiss(null);
										DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService, false);
									}
								}
								catch (Exception ex)
								{
									refreshInProgress = false;
									SetValuesFromDatabase();
									CustomAndHudDialog.Shared.Dismiss(null);
									Console.WriteLine(ex.Message);
								}
								// Clears the shared fetch flag for every outcome, so a later
								// setValues(1) may use the cache again.
								BaseActivityHelper.dialogCountInProgress = false;
							});
						});
					});
					return;
				}
				Toast.MakeText(this, Resources.GetString(Resource.String.EventAppNoInternetConnection), ToastLength.Short).Show();
				refreshInProgress = false;
				SetValuesFromDatabase();
				CustomAndHudDialog.Shared.Dismiss(null);
				BaseActivityHelper.dialogCountInProgress = false;
			}
			catch (Exception ex)
			{
				refreshInProgress = false;
				CustomAndHudDialog.Shared.Dismiss(null);
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
				BaseActivityHelper.dialogCountInProgress = false;
			}
		}

		/// <summary>
		/// State 1 uses the cache when it has rows and no dialogue-count fetch is in progress
		/// elsewhere, and fetches otherwise. State 2 always fetches. Any other value only re-reads
		/// DialogueItems.
		/// </summary>
		public async Task setValues(int state)
		{
			try
			{
				DialogueItems = SQLClient.getInstance().GetDialogues(GlobleEventId);
				if (state == 1)
				{
					if (DialogueItems.Count > 0 && !BaseActivityHelper.dialogCountInProgress)
					{
						SetValuesFromDatabase();
						return;
					}
					await AddValuesToDatabase();
					return;
				}
				if (state == 2)
				{
					if (DialogueItems.Count > 0)
					{
						await AddValuesToDatabase();
						return;
					}
					await AddValuesToDatabase();
				}
			}
			catch (Exception ex)
			{
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
			}
		}

		private async void HandleRefresh(object sender, EventArgs e)
		{
			await setValues(2);
			// The spinner stops when setValues returns, which can happen before the posted UI
			// update has rebuilt the list.
			refresher.Refreshing = false;
		}

		protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			try
			{
				// e.Position indexes PollsListItems, which matches the adapter's rows because
				// SetValuesFromDatabase builds both from the same list.
				DialogActivityItems item = PollsListItems[e.Position];
				// A grouped row opens the sub-list and passes the push details on, so that screen
				// can continue opening the pushed item.
				if (!string.IsNullOrEmpty(item.Group))
				{
					var intent = new Intent(this, typeof(DialogSubListActivity));
					intent.PutExtra("GroupName", item.Group);
					intent.PutExtra("DialogueId", DialogueId);
					intent.PutExtra("ComeFrom", PushEvent);
					StartActivity(intent);
				}
				else if (item.NotificationType == "Questionnaire")
				{
					AnalyticsClient.Instance.TrackDialogueView(item.NotificationId, AuthToken, "Survey");
					surveyResponseList = new EventApp.Core.Model.SurveyResponseList();
					// A questionnaire with a code waits for the prompt. HandleClicked finishes the
					// navigation using the stashed fields.
					if (!string.IsNullOrEmpty(item.Code))
					{
						ResponseCode = item.Code;
						NotificationId = item.NotificationId.ToString();
						NotificationType = "Questionnaire";
						DialogHelper.ShowQuestion(this, "code", "Send", "Cancel", "Code", HandleClicked, false);
					}
					else
					{
						// The survey's questions are the dialogues whose parent is this item.
						// GetNextIdentityDialog(-1) picks the first one, and DialogueFactory
						// chooses the activity from its NotificationType.
						SurveyUtility.surveyList = DialogueItems.Where(x => x.ParentQuestionnaireId == item.NotificationId).ToList();
						Dialogue nextDialogue = SurveyUtility.GetNextIdentityDialog(-1);
						Intent surveyIntent = new DialogueFactory(this).GetDialogActivityIntent(nextDialogue.NotificationType, nextDialogue.NotificationId.ToString());
						StartActivity(surveyIntent);
						SQLClient.getInstance().updateIsRead(item.NotificationId);
					}
				}
				else
				{
					SQLClient.getInstance().updateIsRead(item.NotificationId);
					var detailIntent = new Intent(this, typeof(DialoguesDetailActivity));
					detailIntent.PutExtra("GroupName", item.Group);
					detailIntent.PutExtra("Position", e.Position);
					detailIntent.PutExtra("NotificationId", item.NotificationId.ToString());
					detailIntent.PutExtra("DialogTextIcon", "\uF086");
					StartActivity(detailIntent);
				}
				OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
			}
			catch (Exception ex)
			{
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
			}
			// Runs even when navigation throws, so a push is acted on at most once.
			PushEvent = null;
			DialogueId = null;
		}

		/// <summary>
		/// Callback of the code prompt; a false isClick means Cancel and does nothing. The typed
		/// text in DialogHelper.tdb must match the stored code exactly (ordinal, case-sensitive),
		/// otherwise an invalid-code toast appears.
		/// </summary>
		public void HandleClicked(bool isClick)
		{
			try
			{
				if (isClick)
				{
					if (!string.IsNullOrEmpty(ResponseCode))
					{
						if (DialogHelper.tdb.Text == ResponseCode)
						{
							if (NotificationType == "Questionnaire")
							{
								SurveyUtility.surveyList = DialogueItems.Where(x => x.ParentQuestionnaireId == Convert.ToInt32(NotificationId)).ToList();
								Dialogue nextDialogue = SurveyUtility.GetNextIdentityDialog(-1);
								Intent surveyIntent = new DialogueFactory(this).GetDialogActivityIntent(nextDialogue.NotificationType, nextDialogue.NotificationId.ToString());
								StartActivity(surveyIntent);
								SQLClient.getInstance().updateIsRead(Convert.ToInt32(NotificationId));
							}
							else
							{
								SQLClient.getInstance().updateIsRead(Convert.ToInt32(NotificationId));
								var detailIntent = new Intent(this, typeof(DialoguesDetailActivity));
								detailIntent.PutExtra("GroupName", GroupName);
								detailIntent.PutExtra("NotificationId", NotificationId.ToString());
								StartActivity(detailIntent);
							}
							OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
						}
						else
						{
							Toast.MakeText(this, Resources.GetString(Resource.String.EventAppInvalidCode), ToastLength.Short).Show();
						}
					}
					else
					{
						Toast.MakeText(this, Resources.GetString(Resource.String.EventAppInvalidCode), ToastLength.Short).Show();
					}
				}
			}
			catch (Exception ex)
			{
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// Callback of the Retry/Cancel dialog: Retry fetches again and Cancel shows whatever is
		/// cached.
		/// </summary>
		public async void HandleService(bool isClick)
		{
			if (isClick)
			{
				await AddValuesToDatabase();
			}
			else
			{
				SetValuesFromDatabase();
			}
		}

		/// <summary>
		/// Back opens or closes the sliding menu instead of finishing the activity.
		/// </summary>
		public override void OnBackPressed()
		{
			Toggle();
		}
	}
}
