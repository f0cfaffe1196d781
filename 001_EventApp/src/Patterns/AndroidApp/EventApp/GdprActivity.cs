/*
 * Shows a full-screen privacy-policy dialog fragment whose button either dismisses it or reports
 * acceptance to the host through IUpdateGDPRStatus. Its settings are passed both as fields and as
 * an Arguments bundle, so a copy rebuilt by the system through the empty constructor restores them
 * in OnCreate. OnStart sizes the window, may show a one-time notice that the policy was updated,
 * and triggers HandleApplicationUpgrade. That method reloads application, instance and participant
 * data from the API when the database version flag is set. OnKey decides per state whether Back is
 * blocked, closes the host activity or dismisses the dialog.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using Plugin.CurrentActivity;
using RenleDex.ChatLib;

namespace EventApp
{
    public class GdprActivity : DialogFragment, View.IOnClickListener, IDialogInterfaceOnKeyListener
    {
        /// <summary>
        /// The context the dialog uses must implement this, because the accept path casts ctx to it
        /// without a check.
        /// </summary>
        public interface IUpdateGDPRStatus
        {
            void AcceptPolicyId(int policyId, bool isFreshInstall);
        }

        TextView mTxtTitle, mTxtPolicyContent;
        Button mBtnAccept;
        Context ctx;
        bool isAccept;
        int policyId;
        string textContent;
        bool isFreshInstall;
        bool isupdated;
        /// <summary>
        /// Each value is stored both in a field and in the Arguments bundle. The fields serve this
        /// instance, and the bundle is what OnCreate reads when the system recreates the fragment
        /// without these parameters.
        /// </summary>
        public GdprActivity(Context _ctx, bool _isAccept, int _policyId, string _textConent, bool _isFreshInstall,bool isupdated = false)
        {
            this.ctx = _ctx;
            this.isAccept = _isAccept;
            this.policyId = _policyId;
            this.textContent = _textConent;
            this.isFreshInstall = _isFreshInstall;
            this.isupdated = isupdated;
            var args = new Bundle();
            args.PutBoolean("isAccept", _isAccept);
            args.PutInt("policyId", _policyId);
            args.PutString("textContent", _textConent);
            args.PutBoolean("isFreshInstall", _isFreshInstall);
            args.PutBoolean("isupdated", isupdated);
            this.Arguments = args;
        }

        /// <summary>
        /// Used when the system recreates the fragment. ctx then stays null until OnCreate takes it
        /// from Activity and restores the other fields from Arguments.
        /// </summary>
        public GdprActivity()
        {
            
        }

        /// <summary>
        /// Reacts only to the policy button. In view-only mode (isAccept false) it closes the
        /// dialog; in accept mode it leaves the dialog open and hands policyId and isFreshInstall
        /// to the host.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.apptermbutton)
            {
                if (!isAccept)
                {
                    Dismiss();
                }
                else
                {
                    ((IUpdateGDPRStatus)ctx).AcceptPolicyId(policyId, isFreshInstall);
                }
            }
        }

        /// <summary>
        /// Runs only while DBFactory.IsDBVersionChanged is set and clears it first, so later calls
        /// skip the refresh. The launcher app reads the auth token from its stored app info, where
        /// a missing record gives null. Other apps read it from secure storage under the current
        /// app id.
        /// </summary>
        async void HandleApplicationUpgrade()
        {
            if (DBFactory.IsDBVersionChanged)
            {
                DBFactory.IsDBVersionChanged = false;
                string authToken = string.Empty;

                var AppInfo = RenleDex.LauncherLib.LauncherApp.getInstance().GetMyAppInfoFromDB(Utils.SetAppId());


                if (Utils.IsLauncherApp())
                {
                    authToken = AppInfo?.AuthToken;
                }
                else
                {
                    var currentapp = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                    authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(currentapp), "AuthToken"));
                }

                // CallApis blocks on storage results, so it runs on a pool thread; WaitAll then
                // blocks the caller until those API calls finish.
                var taskRunner = Task.Run(() =>
                {
                    CallApis(authToken);
                });
                Task.WaitAll(new Task[1] { taskRunner });
            }
        }

        /// <summary>
        /// Makes up to three API calls in order. Application info is always requested. Instance
        /// information is requested only when the stored event code is non-empty, and participant
        /// info only when the stored event id is non-empty. int.Parse throws if that id is not
        /// numeric.
        /// </summary>
        void CallApis(string authToken)
        {
            var currentapp = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;

            #region Application

            APIClient.getInstance().GetApplicationInfo(Utils.SetAppId());
            #endregion

            #region Instance
            var globaleventcode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(currentapp), "GlobalEventCode")).Result;
            if (globaleventcode != null)
            {
                if (!string.IsNullOrEmpty(globaleventcode))
                {
                    APIClient.getInstance().GetCurrentInstanceInformation(authToken, globaleventcode, string.Empty);
                }
            }
            #endregion

            #region Participant
            var GlobalEventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(currentapp), "GlobalEventId")).Result;
            if (GlobalEventId != null)
            {
                if (!string.IsNullOrEmpty(GlobalEventId))
                {
                    APIClient.getInstance().GetParticipantInfo(authToken, int.Parse(GlobalEventId));
                }
            }
            #endregion
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A null ctx means the empty constructor was used, so the host activity and the saved
            // Arguments supply what the other constructor would have set.
            if (ctx == null)
            {
                ctx = Activity;
                if (Arguments != null)
                {
                    isAccept = Arguments.GetBoolean("isAccept");
                    policyId = Arguments.GetInt("policyId");
                    textContent = Arguments.GetString("textContent");
                    isFreshInstall = Arguments.GetBoolean("isFreshInstall");
                    isupdated = Arguments.GetBoolean("isupdated");
                }
            }
            // Full-screen, no-title style, matching the MatchParent sizing applied in OnStart.
            this.SetStyle(DialogFragmentStyle.NoTitle, Android.Resource.Style.ThemeNoTitleBarFullScreen);
        }
        public override void OnStart()
        {
            base.OnStart();

            Dialog dialog = this.Dialog;
            if (dialog != null)
            {
                int width = ViewGroup.LayoutParams.MatchParent;
                int height = ViewGroup.LayoutParams.MatchParent;
                dialog.Window.SetLayout(width, height);
            }
            // The update notice appears only in accept mode with isupdated set, and ShowOkDialog
            // skips it once the fragment has been paused.
            if (isAccept && isupdated)
            {
                ShowOkDialog(this.Resources.GetString(Resource.String.privacy_update_successfully));
            }
            // HandleApplicationUpgrade is async void, so the wait below covers only its work up to
            // its first incomplete await, not the whole refresh.
            var taskRunner = Task.Run(() =>
            {
                HandleApplicationUpgrade();
            });
            Task.WaitAll(new Task[1] { taskRunner });
        }
        public override void OnResume()
        {
            base.OnResume();
            // The listener is attached here because Dialog exists only after the view is created;
            // OnKey then handles the Back key.
            Dialog.SetOnKeyListener(this);
        }
        ImageView ImgAppIcon;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            var _appInfo = SQLClient.getInstance().GetApplicationInfo();
            View view = inflater.Inflate(Resource.Layout.privacydialog, container, false);

            ImgAppIcon = view.FindViewById<ImageView>(Resource.Id.ImgAppIcon);
            mTxtTitle = view.FindViewById<TextView>(Resource.Id.txttitle);
            mBtnAccept = view.FindViewById<Button>(Resource.Id.apptermbutton);
            mBtnAccept.SetOnClickListener(this);
            // Accept mode and view-only mode use different button and title strings.
            if (isAccept)
            {
                mBtnAccept.Text = this.Resources.GetString(Resource.String.privacy_accept);
                mTxtTitle.Text = this.Resources.GetString(Resource.String.privacy_and_msg);
            }
            else
            {
                mBtnAccept.Text = this.Resources.GetString(Resource.String.privacy_btn);
                mTxtTitle.Text = this.Resources.GetString(Resource.String.privacy_msg);
            }
            mTxtPolicyContent = view.FindViewById<TextView>(Resource.Id.txtPrivacyPolicy);
            mTxtTitle.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Bold);
            mTxtPolicyContent.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            mBtnAccept.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Bold);
            
            // Phone numbers and emails in the policy text are marked before it is rendered as
            // HTML, and LinkMovementMethod makes the resulting links tappable.
            Util.SetTextViewHTML(mTxtPolicyContent, ctx, Utils.MarkPhoneAndEmails(textContent));
            mTxtPolicyContent.MovementMethod = LinkMovementMethod.Instance;


           
            // Without stored app info or an icon URL, the splash drawable is shown directly; with
            // a URL it serves as the placeholder while loading.
            if (_appInfo != null && !string.IsNullOrEmpty(_appInfo.IconUrl))
            {
                EventApp.MyApp.picassoWithCache.Load(_appInfo.IconUrl).Placeholder(Resource.Drawable.splash).Into(ImgAppIcon);
            }
            else
            {
                ImgAppIcon.SetImageResource(Resource.Drawable.splash);
            }

            // The app icon is shown only in accept mode.
            if (!isAccept)
            {
                ImgAppIcon.Visibility = ViewStates.Gone;
            }
            else
            {
                ImgAppIcon.Visibility = ViewStates.Visible;
            }

            return view;
        }
        /// <summary>
        /// Set on the first pause and never cleared, so the update notice can appear at most once
        /// per fragment instance.
        /// </summary>
        bool isPopupShownBefore;
        public override void OnPause()
        {
            base.OnPause();
            isPopupShownBefore = true;
        }
        /// <summary>
        /// Builds a non-cancelable alert on whichever activity is current. Its OK button hides and
        /// cancels the alert on ctx's UI thread, which requires ctx to be an Activity.
        /// </summary>
        async void ShowOkDialog(string message)
        {
            if (isPopupShownBefore)
                return;

            Android.App.AlertDialog adDialog = null;
            adDialog = new Android.App.AlertDialog.Builder(CrossCurrentActivity.Current.Activity).Create();
            adDialog.SetTitle(Resources.GetString(Resource.String.info_alert));
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            adDialog.SetButton(Resources.GetString(Resource.String.add_custom_button_ok), (s, args) =>
            {
                ((Activity)ctx).RunOnUiThread(() =>
                {
                    adDialog.Hide();
                    adDialog.Cancel();
                   
                });

            });
            adDialog.Show();
        }

        /// <summary>
        /// Back is consumed and does nothing in accept mode after an update. In accept mode without
        /// an update it finishes the host activity. In view-only mode it dismisses the dialog and
        /// returns false, leaving the key unconsumed. Other keys are never handled here.
        /// </summary>
        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                if (isAccept && isupdated)
                {
                    return true;
                }
                else if (isAccept && !isupdated)
                {
                    ((Activity)ctx).Finish();
                    return true;
                }
                else
                {
                    Dismiss();
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

}
