/*
 * Shows a notification message as an alert dialog inside a translucent activity, built from the
 * intent extras "notificationMessage", "possitiveButton" and "isInit". When isInit is true, the
 * dialog asks whether to start a chat: accepting broadcasts a "ChatStartMessage" through
 * MessagingCenter, while declining or dismissing clears ChatHelperDroid.isInitApproved and
 * broadcasts "ChatStopMessage". Otherwise the positive button opens ChatMainPage, or in the
 * launcher app first switches to another app through WelcomeActivity when the push belongs to a
 * different app id. OnDismissListener adapts a C# delegate to the Java dismiss callback so the
 * activity finishes whenever the dialog goes away.
 */
using Android.App;
using Android.Content;
using Android.OS;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using RenleDex.LauncherLib;
using System;
using Xamarin.Forms;

namespace EventApp
{
    //This page is Displaying for showing the local notification message alert dialog
    [Activity(Label = "",Theme ="@android:style/Theme.Translucent.NoTitleBar")]
    public class MyDialog : Activity
    {
        /// <summary>
        /// Set to true only in the branch that hands the chat push to WelcomeActivity for an app
        /// switch; nothing in this class resets it.
        /// </summary>
        public static bool ChatPushClicked =false;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            try
            {
                string notificationMessage = Intent.GetStringExtra("notificationMessage");
                string positiveButton = Intent.GetStringExtra("possitiveButton");
                // Defaults to false, so an intent without "isInit" is handled as a plain chat
                // notification.
                bool isInit = Intent.GetBooleanExtra("isInit", false);
                Util.StatusBarColor(this);
                this.RunOnUiThread(() =>
                {
                    var alerBuilder = new AlertDialog.Builder(this);
                    // Captured by both the positive-button and dismiss callbacks; Android
                    // dismisses the dialog after any button click, so this flag stops the dismiss
                    // handler from sending "ChatStopMessage" after the user accepted.
                    bool initAccepted = false;
                    alerBuilder.SetMessage(notificationMessage);
                    alerBuilder.SetPositiveButton(positiveButton, (sender, args) =>
                    {
                        if (isInit)
                        {
                            initAccepted = true;
                            MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
                        }
                        else
                        {
                            if (Utils.IsLauncherApp())
                            {
                                // The push's app id is compared with the launcher's current app
                                // id; an empty id skips the switch and opens the chat in the
                                // current app.
                                string appIdByIntent = Utils.appIdForAlertChatPush;
                                if (!string.IsNullOrEmpty(appIdByIntent))
                                {
                                    if (!appIdByIntent.Equals(LauncherPreferences.getInstance().GetCurrentAppId().ToString()))
                                    {
                                        ChatPushClicked = true;
                                        var intentapp = new Intent(this, typeof(WelcomeActivity));
                                        intentapp.PutExtra("cameFromChatPush", "true");
                                        intentapp.PutExtra("changeAppId", appIdByIntent);
                                        StartActivity(intentapp);
                                        // Returning here skips the ChatMainPage navigation below,
                                        // since WelcomeActivity receives the target app id in the
                                        // "changeAppId" extra.
                                        return;
                                    }
                                }


                                Util.NavigateAndroid<ChatMainPage>(this, new ChatMainPageModel()
                                {
                                    Title = Resources.GetString(Resource.String.chat_title),
                                    OverrideBackButton = false,
                                    OverrideRightButton = -1
                                });


                            }
                            else
                            {

                                Util.NavigateAndroid<ChatMainPage>(this, new ChatMainPageModel()
                                {
                                    Title = Resources.GetString(Resource.String.chat_title),
                                    OverrideBackButton = false,
                                    OverrideRightButton = -1
                                });
                            }
                        }
                        
                    });

                    alerBuilder.SetNegativeButton(Resources.GetString(Resource.String.cancel_alert_message), (sender, args) =>
                    {
                        if (!isInit)
                        {
                            // If chat is not the visible page there is nothing to refresh, so the
                            // activity just closes.
                            if ((NavStack.GetNavigationStackTop()as ChatMainPage) == null)
                            {
                                Finish();
                                return;
                            }

                            (NavStack.GetNavigationStackTop() as ChatMainPage)?.OnAppearingCustom();
                            Finish();
                        }
                        else
                        {
                            Finish();
                            ChatHelperDroid.isInitApproved = false;
                            MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
                        }
                        
                    });

                    alerBuilder.SetOnDismissListener(new OnDismissListener(() =>
                    {
                        if (isInit && !initAccepted)
                        {
                            ChatHelperDroid.isInitApproved = false;
                            MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
                        }
                        Finish();

                    }));


                    alerBuilder.Create().Show();
                });
            }
            catch (Exception ex)
            {
            }
        }
    }

    /// <summary>
    /// Bridges a .NET Action to Android's IDialogInterfaceOnDismissListener; it derives from
    /// Java.Lang.Object so the instance can be passed to the Java dialog API.
    /// </summary>
    public class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        readonly System.Action Action;

        public OnDismissListener(System.Action action)
        {
            Action = action;
        }
        #region IDialogInterfaceOnDismissListener implementation

        public void OnDismiss(IDialogInterface dialog)
        {
            // Runs the stored action every time the dialog is dismissed, whichever way it was
            // closed.
            Action();
        }
        #endregion
    }
}
