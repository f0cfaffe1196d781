/*
 * Runs the sign-up screen. OnCreate reads intent extras and per-app values from secure storage,
 * binds and styles the form views, and shows or hides fields according to
 * Utils.authenticationMode. The Next button validates the form and requires the policy checkbox.
 * It then calls one of four account-creation APIs, chosen by the same mode. On success it stores
 * the auth token, posts policy acceptance, registers for push messages and opens AddEventActivity
 * or SegmentActivity, depending on IsSegmentCompleted. The checkbox state is shared through the
 * isCheck field and the stored "PolicyId" key, which the success path reads back. Font scale is
 * capped in AttachBaseContext and again for older tablets before the layout is inflated.
 */
using System;
using System.Net;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Square.Picasso;
using Android.Util;
using System.Threading.Tasks;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;

namespace EventApp
{
	[Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class MainActivity : Activity
    {
		TextView txtheader,txtSubHeader,txtfooter,txtBackArrow,txtLogin, checkboxText;
		EditText TxtFirstName;
		EditText TxtLastName;
		EditText txtEmail;
		EditText txtPassword;

		Button BtnNext, txtArrow;
		ImageView imgBgImage, imgBgBlur;
		LinearLayout LinearMainLayout;
		LinearLayout scrollLayout;
		/// <summary>
		/// String form of the current app id, passed as the first argument to every
		/// account-creation call in the Next handler.
		/// </summary>
		string AppId;
		RelativeLayout RltBottomView;
		ScrollView RegisterForm;
		/// <summary>
		/// Set from the intent extras. When true, OnCreate reloads the policy from the server and
		/// skips the automatic jump to RegistrationCodeActivity, so a user coming back from that
		/// page is not sent straight to it again.
		/// </summary>
		bool fromRegistrationCodePage;
		bool isAccept;
		bool isFreshInstall;
		/// <summary>
		/// Policy id passed to the GDPR dialog and written to storage when the checkbox is ticked;
		/// it keeps its default of 0 when no extras and no server policy supply one.
		/// </summary>
		int policyId;
		string policyText;
		CheckBox checkbox;
		/// <summary>
		/// Gate for registration: the Next handler refuses to create an account while this is
		/// false; it is set from stored acceptance in OnCreate and from the checkbox click.
		/// </summary>
		bool isCheck = false;

		/// <summary>
		/// Async void so the secure-storage reads can be awaited; any view work after the first
		/// await still runs on the UI thread, because the continuation resumes on the activity's
		/// synchronization context.
		/// </summary>
		protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Remove notification bar
            this.Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            // Remove title bar
            this.RequestWindowFeature(WindowFeatures.NoTitle);
			// Runs before SetContentView so the inflated text views pick up the clamped font
			// scale.
			SetTabletFontScaling();

			SetContentView(Resource.Layout.activity_main);
            Util.StatusBarColor(this);

            // This awaited app id forms the storage keys used by the event handlers below,
            // including the checkbox, the Next button and the success callbacks.
            var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

			try
			{
				var extras = Intent.Extras;


				// Without extras, the policy and flag fields keep their defaults (false, 0, null);
				// the extras keys must match those used by whichever activity started this one.
				if (extras != null)
				{
					fromRegistrationCodePage = extras.GetBoolean("fromRegistrationCodePage");
					isAccept = extras.GetBoolean("_isAccept");
					isFreshInstall = extras.GetBoolean("_isFreshInstall");
					policyId = extras.GetInt("_policyId");
					policyText = extras.GetString("_textConent");

				}

				var currentAppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

				AppId = Convert.ToString(currentAppId);

				System.Console.WriteLine(":::::::::::::appmode" + Utils.authenticationMode);

				var refreshAppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

				var culture = new System.Globalization.CultureInfo("en-US");

				var dfi = culture.DateTimeFormat;
				// Records the time under the per-app "LastRefreshMenuTime" key using the "f"
				// pattern (long date, short time) with an en-US culture, so the stored text does
				// not depend on the device locale.
				AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(refreshAppId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", dfi));

				LinearMainLayout = FindViewById<LinearLayout>(Resource.Id.activity_main_linearlayout);
				scrollLayout = FindViewById<LinearLayout>(Resource.Id.scrollLayout);

				RegisterForm = FindViewById<ScrollView>(Resource.Id.activity_main_scrollview);
				RltBottomView = FindViewById<RelativeLayout>(Resource.Id.btn_details_next);
				txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
				BtnNext = FindViewById<Button>(Resource.Id.btn_details_next_btn);
				txtLogin = FindViewById<TextView>(Resource.Id.txt_signup_footer);
                txtheader = FindViewById<TextView>(Resource.Id.txt_signup_main_header);
                txtSubHeader = FindViewById<TextView>(Resource.Id.txt_signup_sub_header);
                txtfooter = FindViewById<TextView>(Resource.Id.t);
				txtArrow = FindViewById<Button>(Resource.Id.btn_Menu);

				txtEmail = FindViewById<EditText>(Resource.Id.et_email);
				txtPassword = FindViewById<EditText>(Resource.Id.et_password);
				TxtFirstName = FindViewById<EditText>(Resource.Id.et_first_name);
				TxtLastName = FindViewById<EditText>(Resource.Id.et_last_name);
				imgBgImage = FindViewById<ImageView>(Resource.Id.imgBackgroundImage);
				imgBgBlur = FindViewById<ImageView>(Resource.Id.imgBackgroundBlur);

				checkbox = FindViewById<CheckBox>(Resource.Id.checkbox);
				checkboxText = FindViewById<TextView>(Resource.Id.activity_main_tv_checkbox_text);



				// The arrow buttons get the FontAwesome typeface because their text, set further
				// down, is a private-use code point that only this font draws.
				txtArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

                txtheader.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                TxtFirstName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                txtLogin.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                txtSubHeader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                txtfooter.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                txtPassword.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                txtEmail.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                TxtLastName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                BtnNext.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);

                checkboxText.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                if (fromRegistrationCodePage == true)
				{
					// int.Parse throws on non-numeric text from Utils.SetAppId; the outer catch
					// then shows a toast and the rest of the setup is skipped.
					EventApp.Core.Model.CurrentPolicy currentPolicy = await APIClient.getInstance().GetCurrentPolicy(int.Parse(Utils.SetAppId()));

					// The server policy replaces the values from the extras only when one came
					// back with a positive Id.
					if (currentPolicy != null && currentPolicy.Id > 0)
					{
						policyId = currentPolicy.Id;
						policyText = currentPolicy.PolicyText;
					}
				}


				// A non-empty stored "PolicyId" means the policy was accepted earlier, so the box
				// starts ticked; Convert.ToInt32 throws on non-numeric text, which would land in
				// the outer catch.
				string _policyId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId"));

				if (_policyId != null && !string.IsNullOrEmpty(_policyId))
				{
					var iPolicyId = Convert.ToInt32(_policyId);
					checkbox.Checked = true;
					isCheck = true;

				}
				txtArrow.Text = "\uf105";

				txtBackArrow.Text = "\uf104";

				var text = Resources.GetString(Resource.String.regsiter_checkbox_text);

				var cbText = Resources.GetString(Resource.String.regsiter_checkbox_highlighted_text);
				SpannableStringBuilder sp = SpannableStringBuilder.ValueOf(text);


				// Highlighted text is white over a background image and uses the theme foreground
				// colour on a plain background.
				Color highlightLinkColor = Resources.GetColor(Resource.Color.white);

				if (String.IsNullOrEmpty(Utils.startBackgroundImageUri)) {
					highlightLinkColor = Color.ParseColor(Utils.startForegroundColor);
				}

				MyClickableSpan checkboxClick = new MyClickableSpan();

				// Tapping the highlighted phrase opens the GDPR dialog fragment with the current
				// policyId and policyText, but only when a network is connected; otherwise a toast
				// explains that the device is offline.
				checkboxClick.Click += v =>
				   {
					   ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);

					   NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;

					   bool isOnline = (activeConnection != null) && activeConnection.IsConnected;

					   //check does device has connection between (WIFI - 3g -4g - LTE)
					   if (isOnline)
					   {
						   var tran = FragmentManager.BeginTransaction();
						   var dialog = new GdprActivity(this, false, policyId, policyText, false, false);
						   dialog.Show(tran, "dialog");

					   }
					   else
					   {
						   Toast.MakeText(this, Resources.GetString(Resource.String.no_internet_connection), ToastLength.Short).Show();
					   }


				   };
				int startPos = text.IndexOf(cbText.Trim());
				int endPos = startPos + cbText.ToLower().Trim().Length;
				sp.SetSpan(checkboxClick, startPos, endPos, SpanTypes.ExclusiveExclusive);

				ForegroundColorSpan colorSpan = new ForegroundColorSpan(highlightLinkColor);

				sp.SetSpan(colorSpan, startPos, endPos, SpanTypes.ExclusiveExclusive);

				checkboxText.TextFormatted = sp;
				// LinkMovementMethod is what routes touches on the text to the ClickableSpan; the
				// transparent highlight stops the pressed span from showing a tinted background.
				checkboxText.MovementMethod = LinkMovementMethod.Instance;
				checkboxText.Clickable = false;
				checkboxText.SetHighlightColor(Color.Transparent);


				SpannableString spannable = new SpannableString(Resources.GetString(Resource.String.login_footer));

				// Flag 0 with the range 0 to Length underlines the whole login footer string.
				spannable.SetSpan(new UnderlineSpan(), 0, spannable.Length(), 0);

				txtLogin.SetText(spannable, TextView.BufferType.Spannable);

				var linkAttributes = " <a href='http://privacy.example/data-information-v1/'>" + Resources.GetString(Resource.String.texblock_privacypolicy) + "</a>";
				// Resource text is HTML-decoded before Html.FromHtml so entity-escaped markup in
				// the strings becomes real tags; the footer is then hidden, and its link is
				// tappable only through LinkMovementMethod when another path makes it visible.
				var attributes = Resources.GetString(Resource.String.login_footer1) + linkAttributes + Resources.GetString(Resource.String.joining_words_connection);

				txtfooter.SetText(Android.Text.Html.FromHtml(WebUtility.HtmlDecode(attributes)), TextView.BufferType.Spannable);
				txtfooter.Visibility = ViewStates.Gone;
				txtfooter.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;

				// The back arrow shows only in "Normal" mode; every other mode hides it.
				txtBackArrow.Visibility = Utils.authenticationMode == "Normal" ? ViewStates.Visible : ViewStates.Gone;


				// The name fields show only when the app asks for participant details; Validation
				// checks them under the same flag.
				if (!Utils.AskForParticipantDetailsUponRegistration)
				{
					TxtFirstName.Visibility = ViewStates.Gone;
					TxtLastName.Visibility = ViewStates.Gone;
				}else
				{
					TxtFirstName.Visibility = ViewStates.Visible;
					TxtLastName.Visibility = ViewStates.Visible;
				}

				//Check how app is using authentication.
				if (Utils.authenticationMode == "AutoCreateUsernameAndPassword")
				{


					// Invisible, unlike Gone, keeps the fields' layout space. Disabling them stops
					// focus and input, and last name becomes the Done field because it is the last
					// visible input.
					txtEmail.Visibility = ViewStates.Invisible;
					txtPassword.Visibility = ViewStates.Invisible;

					txtEmail.Enabled = false;
					txtPassword.Enabled = false;

					TxtLastName.ImeOptions = Android.Views.InputMethods.ImeAction.Done;

					txtLogin.Visibility = ViewStates.Gone;
				}
				else if (Utils.authenticationMode == "AutoCreatePassword")
				{
					
					// Only the email is typed in this mode, so it carries the Done action and the
					// password field is hidden but keeps its space.
					txtPassword.Visibility = ViewStates.Invisible;
					txtPassword.Enabled = false;

					txtEmail.ImeOptions = Android.Views.InputMethods.ImeAction.Done;

					txtLogin.Visibility = ViewStates.Gone;
				}
				else if (Utils.authenticationMode == "Confirmedemail")
				{
					

					// Confirmed-email mode hides the password, login link and footer and swaps the
					// sub-header text, since the account is confirmed by a code sent to the email.
					txtPassword.Visibility = ViewStates.Invisible;
					txtPassword.Enabled = false;

					txtEmail.ImeOptions= Android.Views.InputMethods.ImeAction.Done;

					txtLogin.Visibility = ViewStates.Invisible;
					txtfooter.Visibility = ViewStates.Invisible;


					txtSubHeader.Text = Resources.GetString(Resource.String.confirm_email_to_continue);



					// These stored credentials decide below whether the user is already part-way
					// through email confirmation.
					string myUsername = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyUserName"));

					string myPassword = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyPassword"));
					string myUserUniqueId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyUniqueId"));

					//if doesn't exists then create new



					if(string.IsNullOrWhiteSpace(myUserUniqueId))
					{
						// A GUID is created once and persisted, so later launches reuse the same
						// id; the Next handler reads it back for CreateAccountConfirmedEmail.
						myUserUniqueId = Guid.NewGuid().ToString();

						AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyUniqueId"), myUserUniqueId);

					}

                    //Check user was already registered and go to RegistrationCodeActivity page.
                    if (!String.IsNullOrWhiteSpace(myUsername) && String.IsNullOrWhiteSpace(myPassword) && !fromRegistrationCodePage)
					{
						// A stored username without a password means an account was created but
						// not yet confirmed, so the user is sent on to enter the code. This
						// activity is not finished, so Back returns here.
						StartActivity(typeof(RegistrationCodeActivity));
						OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);
					}
				}


				try
				{
					//set background color
					if (String.IsNullOrEmpty(Utils.startBackgroundImageUri))
					{
						// Color.ParseColor throws on a malformed colour string; this inner catch
						// shows a toast and lets setup continue with the handlers below.
						LinearMainLayout.SetBackgroundColor(Color.ParseColor(Utils.startBackgroundColor));

						imgBgImage.Visibility = ViewStates.Gone;
						imgBgBlur.Visibility = ViewStates.Gone;
					}
					else
					{
						//Load Background Image
						MyApp.picassoWithCache.Load(Utils.startBackgroundImageUri).Placeholder(Resource.Drawable.EventDetailBackgroundPlaceholder).Into(imgBgImage);
						// The gradient drawable sits over the loaded background image; the
						// placeholder shows until the image loader finishes.
						imgBgBlur.SetImageResource(Resource.Drawable.gradient);
					}
				}
				catch (Exception ex)
				{
					Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

				}

				// Both theme methods read the view fields, so they must run after all FindViewById
				// calls above.
				setBackgroundTheme();
				setNextButtonBackground();

				txtBackArrow.Click += (object sender, EventArgs e) =>
				{

					OnBackPressed();
				};

				txtLogin.Click += (object sender, EventArgs e) =>
				{
					StartActivity(typeof(LoginActivity));

					OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);

				};
				// Tapping empty space in the form hides the soft keyboard by using the window's
				// root token.
				scrollLayout.Click += (object sender, EventArgs e) =>
					{
						InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);

						imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);
					};

				// Each of the four field handlers sets the typeface to bold while the field has
				// text and back to normal when it is emptied.
				txtEmail.AfterTextChanged += (object a, Android.Text.AfterTextChangedEventArgs b) => {

					try
					{

						if (!string.IsNullOrEmpty(txtEmail.Text))
						{
							txtEmail.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
						}
						else
						{
							txtEmail.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
						}

					}
					catch (Exception ex)
					{
						Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

					}
				};

				TxtLastName.AfterTextChanged += (object a, Android.Text.AfterTextChangedEventArgs b) => {

					try
					{

						if (!string.IsNullOrEmpty(TxtLastName.Text))
						{
							TxtLastName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
						}
						else
						{
							TxtLastName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
						}

					}
					catch (Exception ex)
					{
						Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

					}
				};
				txtPassword.AfterTextChanged += (object a, Android.Text.AfterTextChangedEventArgs b) => {

					try
					{

						if (!string.IsNullOrEmpty(txtPassword.Text))
						{
							txtPassword.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
						}
						else
						{
							txtPassword.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
						}

					}
					catch (Exception ex)
					{
						Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

					}
				};

				TxtFirstName.AfterTextChanged += (object a, Android.Text.AfterTextChangedEventArgs b) => {

					try
					{

						if (!string.IsNullOrEmpty(TxtFirstName.Text))
						{
							TxtFirstName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Bold);
						}
						else
						{
							TxtFirstName.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
						}

					}
					catch (Exception ex)
					{
						Toast.MakeText(this, ex.Message, ToastLength.Short).Show();

					}
				};

				// Click fires after the box has toggled, so Checked is already the new state.
				// Ticking stores policyId as text; unticking stores an empty string, which the
				// checks in OnCreate and the success paths treat as not accepted.
				checkbox.Click += (o, e) =>
				{

					if (checkbox.Checked == true)
					{
						isCheck = true;
						AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId"), Convert.ToString(policyId));
					}
					else
					{
						isCheck = false;
						AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId"), string.Empty);
					}
				};
				// Steps run in order: hide the keyboard, require a connection, run Validation,
				// require isCheck, then branch on the authentication mode. Each failure stops at
				// its own toast.
				BtnNext.Click += (object sender, EventArgs e) =>
				{
					try
					{
						InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);

						imm.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, 0);

						ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);

						NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;

						bool isOnline = (activeConnection != null) && activeConnection.IsConnected;

						//check does device has connection between (WIFI - 3g -4g - LTE)
						if (isOnline)
						{
							//FIELD VALIDATION is working
							if (Validation())
							{

								if (isCheck)
								{
									if (Utils.authenticationMode == "AutoCreateUsernameAndPassword")
									{
										// The loading HUD is shown before the background call and
										// dismissed inside the UI-thread callback once the result
										// has been handled.
										CustomAndHudDialog.Shared.Show(this, (Resources.GetString(Resource.String.loading)));

										// Task.Run starts the API call off the UI thread; the
										// continuation hops back with RunOnUiThread because it
										// touches views and starts activities.
										Task.Run(() =>
										APIClient.getInstance().RegisteringWithoutUandP(AppId,TxtFirstName.Text,TxtLastName.Text).ContinueWith(t1 =>
										  {
											  RunOnUiThread(() =>
											  {
												  // t1.Result is read only after IsFaulted is checked;
												  // a faulted task or any reply other than "Success"
												  // ends in the email-not-unique toast.
												  if (!t1.IsFaulted && t1.Result == "Success")
												  {
													  // For the launcher build, the current app is added
													  // to the local app list and marked signed-in with
													  // its token.
													  if (Utils.IsLauncherApp())
													  {
														  RenleDex.LauncherLib.LauncherApp.getInstance().AddAppToMyApps(LauncherPreferences.getInstance().CurrentApp);
														  
														  RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppStatusInDB(Convert.ToString(appId), true);
														  RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(Convert.ToString(appId), Utils.AuthToken);
													  }

													  // The token is stored under the per-app "AuthToken"
													  // key before RegisterDevice runs, because
													  // RegisterDevice reads it back from this key.
													  AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId,"AuthToken"), Utils.AuthToken);

													  // .Result waits for the stored value. A non-empty
													  // "PolicyId" comes from the ticked checkbox and is
													  // posted to the server as accepted.
													  string storedPolicyId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId")).Result;

													  if (storedPolicyId != null && !string.IsNullOrEmpty(storedPolicyId))
													  {
														  var iPolicyId = Convert.ToInt32(storedPolicyId);
														  APIClient.getInstance().PostAcceptPolicy(Utils.AuthToken, iPolicyId);
													  }
													  // RegisterDevice, GetAllEvents and the participant
													  // call are started without waiting; their
													  // continuations are empty.
													  RegisterDevice();
													  APIClient.getInstance().GetAllEvents(Utils.AuthToken)
														.ContinueWith(GetAllEvents =>
														{

														});

													  // Inside this branch the mode test already holds, so
													  // the participant record is created only when
													  // participant details were not asked for.
													  if ((Utils.authenticationMode == "AutoCreateUsernameAndPassword") && !Utils.AskForParticipantDetailsUponRegistration)
													  {
														  APIClient.getInstance().CreatedParticipantInfo(Utils.AuthToken, 0).ContinueWith(t2 =>
													   {


													   });
													  }


													  // The segment check picks the next screen: completed
													  // goes to AddEventActivity, not completed goes to
													  // SegmentActivity with "goToAddEventActivity" set,
													  // and a fault shows a retry/cancel dialog that calls
													  // HandleService.
													  Task<bool> task = APIClient.getInstance().IsSegmentCompleted(Utils.AuthToken);

													  task.ContinueWith(t =>
													  {

														  if (!t.IsFaulted)
														  {
															  if (t.Result)
															  {
																  StartActivity(typeof(AddEventActivity));
																  OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);
															  }
															  else
															  {
																  Intent SegmentActivity = new Intent(this, typeof(SegmentActivity));
																  SegmentActivity.PutExtra("goToAddEventActivity", true);
																  StartActivity(SegmentActivity);
																  OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);
															  }
														  }
														  else
														  {
															  DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.retry), Resources.GetString(Resource.String.cancel),
															  Resources.GetString(Resource.String.somethingwentwrong), HandleService, false);
														  }
													  });

												  }
												  else
												  {
													  Toast.MakeText(this, Resources.GetString(Resource.String.field_validation_email_unique), ToastLength.Short).Show();
												  }

												  // Dismiss runs on both the success and failure
												  // paths; the segment check may still be pending when
												  // it does.
												  CustomAndHudDialog.Shared.Dismiss();


											  });
										  }));


									}
									else if (Utils.authenticationMode == "Confirmedemail")
									{
										// Reads the unique id created in OnCreate for this mode;
										// .Result waits for the storage read on the calling
										// thread.
										string myUniqueId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "MyUniqueId")).Result;

										CustomAndHudDialog.Shared.Show(this, (Resources.GetString(Resource.String.loading)));
										Task.Run(() =>

										APIClient.getInstance().CreateAccountConfirmedEmail(AppId, txtEmail.Text, myUniqueId, "", "")
.ContinueWith((Task<CreateAccountConfirmedEmailResponse> t1) =>
  {
	  RunOnUiThread(() =>
	  {
		  if (!t1.IsFaulted)
		  {


			  // On success the returned username is stored under "MyUserName". On a later launch,
			  // OnCreate sees a username without a password and goes straight to
			  // RegistrationCodeActivity.
			  if (t1.Result.Success)
			  {
				  var confirmedAppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;

				  AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(confirmedAppId,"MyUserName"), t1.Result.Username);

				  //Launch Registyration CodeActivity
				  StartActivity(typeof(RegistrationCodeActivity));
				  OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);
			  }
			  else
			  {
				  Toast.MakeText(this, "Unknown error...", ToastLength.Short).Show();
			  }
		  }
		  else
		  {
			  Toast.MakeText(this, "Unknown error...", ToastLength.Short).Show();
		  }
		  CustomAndHudDialog.Shared.Dismiss();

	  });
  }));


									}
									else if (Utils.authenticationMode == "AutoCreatePassword")
									{
										CustomAndHudDialog.Shared.Show(this, (Resources.GetString(Resource.String.loading)));
										Task.Run(() =>

										APIClient.getInstance().CreateAccountPhoneAutoPassword(AppId, txtEmail.Text, TxtFirstName.Text, TxtLastName.Text)
.ContinueWith((Task<string> t1) =>
  {
	  RunOnUiThread(() =>
	  {
		  // Auto-password mode sends the email and names. On success it follows the same token,
		  // policy, device and segment steps as the branch above.
		  if (!t1.IsFaulted && t1.Result == "Success")
		  {
			  if (Utils.IsLauncherApp())
			  {
				  RenleDex.LauncherLib.LauncherApp.getInstance().AddAppToMyApps(LauncherPreferences.getInstance().CurrentApp);
				  RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppStatusInDB(Convert.ToString(appId), true);
				  RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(Convert.ToString(appId), Utils.AuthToken);
			  }

			  AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"), Utils.AuthToken);

			  string storedPolicyId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId")).Result;

			  if (storedPolicyId != null && !string.IsNullOrEmpty(storedPolicyId))
			  {
				  var iPolicyId = Convert.ToInt32(storedPolicyId);
				  APIClient.getInstance().PostAcceptPolicy(Utils.AuthToken, iPolicyId);
			  }
				  RegisterDevice();
			  APIClient.getInstance().GetAllEvents(Utils.AuthToken)
					.ContinueWith(GetAllEvents =>
				  {

			  });

				  // In this mode the participant record is created unconditionally, unlike the
				  // username-and-password branch.
				  APIClient.getInstance().CreatedParticipantInfo(Utils.AuthToken, 0).ContinueWith(t2 =>
				  {


				  });



				  Task<bool> task = APIClient.getInstance().IsSegmentCompleted(Utils.AuthToken);

			  task.ContinueWith(t =>
			  {

				  if (!t.IsFaulted)
				  {
					  if (t.Result)
					  {
						  StartActivity(typeof(AddEventActivity));
						  OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);
					  }
					  else
					  {
						  Intent SegmentActivity = new Intent(this, typeof(SegmentActivity));
						  SegmentActivity.PutExtra("goToAddEventActivity", true);
						  StartActivity(SegmentActivity);
						  OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);
					  }
				  }
				  else
				  {
					  DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.retry), Resources.GetString(Resource.String.cancel),
					  Resources.GetString(Resource.String.somethingwentwrong), HandleService, false);
				  }
			  });

		  }
		  else if (!t1.IsFaulted && t1.Result == "CreateAccount_UserNameTaken")
		  {
			  // Only this mode separates the "CreateAccount_UserNameTaken" reply from other
			  // failures, which get a generic toast.
			  Toast.MakeText(this, Resources.GetString(Resource.String.field_validation_email_unique), ToastLength.Short).Show();
		  }
		  else
		  {
			  Toast.MakeText(this, "Unknown error...", ToastLength.Short).Show();
		  }

		  CustomAndHudDialog.Shared.Dismiss();
	  });
  }));



									}
									else
									{
										// Any mode not named above, such as "Normal", lands here
										// and sends the typed password along with the email and
										// names.
										CustomAndHudDialog.Shared.Show(this, (Resources.GetString(Resource.String.loading)));
										Task.Run(() =>
										APIClient.getInstance().CreateAccountPhoneNormal(AppId, txtEmail.Text, txtPassword.Text, TxtFirstName.Text, TxtLastName.Text)
.ContinueWith((Task<string> t1) =>
  {
	  RunOnUiThread(() =>
	  {
		  if (!t1.IsFaulted && t1.Result == "Success")
		  {
			  if (Utils.IsLauncherApp())
			  {
				  RenleDex.LauncherLib.LauncherApp.getInstance().AddAppToMyApps(LauncherPreferences.getInstance().CurrentApp);
				  RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppStatusInDB(Convert.ToString(appId), true);
				  RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(Convert.ToString(appId), Utils.AuthToken);
			  }

			  AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"), Utils.AuthToken);

			  string storedPolicyId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "PolicyId")).Result;

			  if (storedPolicyId != null && !string.IsNullOrEmpty(storedPolicyId))
			  {
				  var iPolicyId = Convert.ToInt32(storedPolicyId);
				  APIClient.getInstance().PostAcceptPolicy(Utils.AuthToken, iPolicyId);
			  }
				  RegisterDevice();
			  APIClient.getInstance().GetAllEvents(Utils.AuthToken)
					.ContinueWith(GetAllEvents =>
				  {

			  });

				  APIClient.getInstance().CreatedParticipantInfo(Utils.AuthToken, 0).ContinueWith(t2 =>
				  {


				  });



				  Task<bool> task = APIClient.getInstance().IsSegmentCompleted(Utils.AuthToken);

			  task.ContinueWith(t =>
			  {

				  if (!t.IsFaulted)
				  {
					  if (t.Result)
					  {
						  StartActivity(typeof(AddEventActivity));
						  OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);
					  }
					  else
					  {
						  Intent SegmentActivity = new Intent(this, typeof(SegmentActivity));
						  SegmentActivity.PutExtra("goToAddEventActivity", true);
						  StartActivity(SegmentActivity);
						  OverridePendingTransition(Resource.Animation.slideInRight, Resource.Animation.slideOutLeft);
					  }
				  }
				  else
				  {
					  DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.retry), Resources.GetString(Resource.String.cancel),
					  Resources.GetString(Resource.String.somethingwentwrong), HandleService, false);
				  }
			  });

		  }
		  else
		  {
			  // Here a faulted task and every non-"Success" reply both give the email-not-unique
			  // toast.
			  Toast.MakeText(this, Resources.GetString(Resource.String.field_validation_email_unique), ToastLength.Short).Show();
		  }

		  CustomAndHudDialog.Shared.Dismiss();
	  });
  }));

									}
								}
								else
								{
									// Validation passed but the policy box is not ticked, so no
									// request is sent.
									Toast.MakeText(this, Resources.GetString(Resource.String.please_Accept_Policy), ToastLength.Short).Show();
								}
							}

						}
						else
						{
							Toast.MakeText(this, Resources.GetString(Resource.String.no_internet_connection), ToastLength.Short).Show();
						}
					}
					catch (Exception ex)
					{
						// Exceptions thrown while the request is being started are shown as a
						// toast; faults inside the API tasks are handled through IsFaulted
						// instead.
						Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
					}
				};

			}
			catch (Exception x)
			{
				// An exception anywhere in setup skips the remaining steps; handlers attached
				// before the throw stay active.
				Toast.MakeText(this, x.Message, ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// Applies only below API 24 on tablets whose font scale is over 1.5. It clamps the scale
		/// to 1.5 and recomputes ScaledDensity, for example 1.5 × Density 2.0 = 3.0, then pushes
		/// the result into the base context's resources.
		/// </summary>
		private void SetTabletFontScaling()
		{
			var configuration = this.Resources.Configuration;
			float fontScale = this.Resources.Configuration.FontScale;
			if ((int)Android.OS.Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && fontScale > 1.5)
			{
				configuration.FontScale = 1.5f;
				var metrics = this.Resources.DisplayMetrics;
				var windowManager = this.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
				windowManager.DefaultDisplay.GetMetrics(metrics);
				metrics.ScaledDensity = configuration.FontScale * metrics.Density;
				this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
			}
		}

		/// <summary>
		/// Lets a ClickableSpan be handled with a lambda; OnClick forwards to Click and does
		/// nothing while no handler is attached.
		/// </summary>
		class MyClickableSpan : ClickableSpan
		{
			public Action<View> Click;
			public override void OnClick(View widget)
			{
				if (Click != null)
				{
					Click(widget);
				}
			}
		}

		/// <summary>
		/// Builds a pressed/normal background from the nav colour. The pressed state inserts "80"
		/// after '#' as the alpha, so "#3366FF" becomes "#803366FF". The pressed state is added
		/// first because the list uses the first matching state and the empty set matches
		/// everything.
		/// </summary>
		public void setNextButtonBackground()
		{
			try
			{

				StateListDrawable states = new StateListDrawable();
				states.AddState(new int[] { Android.Resource.Attribute.StatePressed }, new ColorDrawable(Color.ParseColor(Utils.topNavBackgroundColor.Insert(1, "80"))));
				states.AddState(new int[] { }, new ColorDrawable(Color.ParseColor(Utils.topNavBackgroundColor)));

				BtnNext.Background = states;

			}
			catch (Exception e)
			{
				Toast.MakeText(this, e.Message, ToastLength.Short).Show();

			}
		}

		/// <summary>
		/// On a plain background, text takes the theme foreground colour and hints take it with
		/// "CC" alpha inserted ("#FFFFFF" becomes "#CCFFFFFF"). Over an image, everything is white.
		/// The button and arrow use the nav foreground colour in both cases. A malformed colour
		/// ends in the toast.
		/// </summary>
		public void setBackgroundTheme()
		{
			try
			{
				if (String.IsNullOrEmpty(Utils.startBackgroundImageUri))
				{

					var lessAlphaForeColor = Utils.startForegroundColor.Insert(1, "CC");

					txtBackArrow.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
					txtLogin.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
					txtheader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
					txtSubHeader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
					TxtFirstName.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
					TxtLastName.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
					txtEmail.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
					txtPassword.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
					txtfooter.SetTextColor(Color.ParseColor(Utils.startForegroundColor));

					BtnNext.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
					txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));


					TxtFirstName.SetHintTextColor(Color.ParseColor(lessAlphaForeColor));
					TxtLastName.SetHintTextColor(Color.ParseColor(lessAlphaForeColor));
					txtEmail.SetHintTextColor(Color.ParseColor(lessAlphaForeColor));
					txtPassword.SetHintTextColor(Color.ParseColor(lessAlphaForeColor));


					checkbox.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Color.ParseColor(Utils.startForegroundColor));
					checkboxText.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
				}
				else
				{
					txtBackArrow.SetTextColor(this.GetColorEx(Resource.Color.white));
					txtLogin.SetTextColor(this.GetColorEx(Resource.Color.white));
					txtheader.SetTextColor(this.GetColorEx(Resource.Color.white));
					txtSubHeader.SetTextColor(this.GetColorEx(Resource.Color.white));
					TxtFirstName.SetTextColor(this.GetColorEx(Resource.Color.white));
					TxtLastName.SetTextColor(this.GetColorEx(Resource.Color.white));
					txtEmail.SetTextColor(this.GetColorEx(Resource.Color.white));
					txtPassword.SetTextColor(this.GetColorEx(Resource.Color.white));
					txtfooter.SetTextColor(this.GetColorEx(Resource.Color.white));

					BtnNext.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
					txtArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));


					TxtFirstName.SetHintTextColor(this.GetColorEx(Resource.Color.white));
					TxtLastName.SetHintTextColor(this.GetColorEx(Resource.Color.white));
					txtEmail.SetHintTextColor(this.GetColorEx(Resource.Color.white));
					txtPassword.SetHintTextColor(this.GetColorEx(Resource.Color.white));

					checkbox.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(this.GetColorEx(Resource.Color.white));

					checkboxText.SetTextColor(this.GetColorEx(Resource.Color.white));
				}
			}
			catch (Exception x)
			{
				Toast.MakeText(this, x.Message, ToastLength.Short).Show();
			}
		}

		/// <summary>
		/// Checks fields in order (first name, last name, email, password) and returns false at the
		/// first failure with that field's error set. Fields that pass have their old error
		/// cleared. Which fields are checked depends on the same mode as the layout.
		/// </summary>
		public bool Validation()
		{
			if(Utils.AskForParticipantDetailsUponRegistration)
			{

				if (string.IsNullOrEmpty(TxtFirstName.Text))
				{
					TxtFirstName.Error = Resources.GetString(Resource.String.field_validation_first_name);

					return false;


				}
				else
				{
					TxtFirstName.Error = null;
				}


				if (string.IsNullOrEmpty(TxtLastName.Text))
				{
					TxtLastName.Error = Resources.GetString(Resource.String.field_validation_last_name);

					return false;


				}
				else
				{
					TxtLastName.Error = null;
				}
			}
				// Auto username-and-password mode has no email or password to check, so only the
				// optional name checks apply.
				if (Utils.authenticationMode == "AutoCreateUsernameAndPassword")
			{

			}
			else if (Utils.authenticationMode == "AutoCreatePassword")
			{
				if (!Utils.IsEmail(txtEmail.Text))
				{
					txtEmail.Error = Resources.GetString(Resource.String.field_validation_email);

					return false;
				}
				else
				{
					txtEmail.Error = null;
				}
			}
			else if (Utils.authenticationMode == "Confirmedemail")
			{
				if (!Utils.IsEmail(txtEmail.Text))
				{
					txtEmail.Error = Resources.GetString(Resource.String.field_validation_email);

					return false;
				}
				else
				{
					txtEmail.Error = null;
				}
			}
			else
			{
				// The default mode needs both a valid email and a password accepted by
				// Utils.IsPassword.
				if (!Utils.IsEmail(txtEmail.Text))
					{
						txtEmail.Error = Resources.GetString(Resource.String.field_validation_email);

						return false;
					}
					else
					{
						txtEmail.Error = null;
					}

					if (!Utils.IsPassword(txtPassword.Text))
					{
						txtPassword.Error = Resources.GetString(Resource.String.field_validation_password);

						return false;
					}
					else
					{
						txtPassword.Error = null;
					}

			}

			return true;

		}
		/// <summary>
		/// Finishes with the reverse slide animation and closes the loading HUD so it does not
		/// outlive the activity.
		/// </summary>
		public override void OnBackPressed()
		{
			
			Finish();
			OverridePendingTransition(Resource.Animation.slideInLeft, Resource.Animation.slideOutRight);

			//dismiss Custom hud dialog if are loading
			CustomAndHudDialog.Shared.Dismiss();
		}
		/// <summary>
		/// Async void, started without waiting from the success paths. It reads the app id and the
		/// auth token that the caller has just stored, plus the FCM token, and sends them to
		/// RegisterAndroidFCM.
		/// </summary>
		public async void RegisterDevice()
		{
			GcmClient.CheckDevice(this);
			GcmClient.CheckManifest(this);

			var currentAppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

			var authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentAppId, "AuthToken"));
			
            var myFCMToken = await AndroidSecureStorage.GetInstance().GetFCMToken();

			APIClient.getInstance().RegisterAndroidFCM(authToken, myFCMToken);
			GcmClient.GetRegistrationId(this);
        }
		/// <summary>
		/// The retry/cancel dialog callback. true restarts the screen by finishing and relaunching
		/// the same Intent, so its extras are kept; false just finishes.
		/// </summary>
		public void HandleService(bool isClick)
		{
			try
			{
				if (isClick)
				{
					Intent intent = Intent;
					Finish();
					StartActivity(intent);

				}
				else
				{
					Finish();

				}
			}
			catch (Exception e)
			{
				Toast.MakeText(this, e.Message, ToastLength.Short).Show();

			}

		}

		/// <summary>
		/// Wrapping the base context here caps the font scale before any resource or layout is
		/// resolved for this activity.
		/// </summary>
		protected override void AttachBaseContext(Android.Content.Context @base)
		{
			base.AttachBaseContext(useCustomConfig(@base));
		}

		/// <summary>
		/// Caps the font scale with separate tablet and phone limits from Util. Above the limit it
		/// returns a context whose override Configuration sets only FontScale. At or below the
		/// limit it returns a context built from the unchanged configuration.
		/// </summary>
		private Android.Content.Context useCustomConfig(Context context)
		{
			var metrics = context.Resources.DisplayMetrics;

			if (Util.IsTablet(context, metrics))
			{
				if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
				{

					Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration()
					{
						FontScale = Util.TabFontScaleFactor
					};

					// Apply override config
					return context.CreateConfigurationContext(configuration);
				}

			}
			else
			{
				if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
				{

					Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration()
					{
						FontScale = Util.MobileThresholdScaleFactor
					};

					// Apply override config
					return context.CreateConfigurationContext(configuration);
				}

			}

			return context.CreateConfigurationContext(context.Resources.Configuration);
		}
	}
}
