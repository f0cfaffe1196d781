/*
 * Receives GCM pushes through the broadcast receiver, which hands registration and message intents
 * to the service. On registration, the service reads the current app id and its stored auth token
 * from secure storage and sends the registration id to the API. On a message, it loads the stored
 * global event id, copies the intent extras into instance fields, sets the static push flags and
 * posts a notification. createNotification reads those fields, so it depends on OnMessage filling
 * them first. The notification opens the start page, or AddEventActivity when the push names an
 * event other than the stored one.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using EventApp.HelperClasses;
using Android.Media;
using Environment = Android.OS.Environment;
using Android.Content.PM;
using Android.Graphics;
using AndroidX.Core.App;

namespace EventApp
{
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    //Leave these filters
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new[] { "com.google.android.gcm.intent.RETRY" }, Categories = new[] { "@PACKAGE_NAME@" })]
    public class PushHandlerBroadcastReceiver : GcmBroadcastReceiverBase<PushHandlerService>
    {
        // Log tag used when a registration failure is written to the Android log.
        public const string TAG = "PushSharp-GCM";
        public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
    }

    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class PushHandlerService : GcmServiceBase
    {
        string GlobleEventId;
        int eventId;
        string message;
        string collapse_key;
        string from_;
        string instancename;
        int instanceid;
        string itemId;
        string applicationId;
        string type;
        string chatMessageKey;
        Dictionary<string, string> MsgDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Hands the sender ids to the base service.
        /// </summary>
        public PushHandlerService() : base(PushHandlerBroadcastReceiver.SENDER_IDS)
        {

        }

        /// <summary>
        /// async void cannot pass exceptions back to a caller, so any failure in the storage or API
        /// calls is caught and logged here.
        /// </summary>
        protected override async void OnRegistered(Context context, string registrationId)
        {
            try
            {
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                string authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, Constants.Preferences.AuthToken));
                await APIClient.getInstance().RegisterAndroidFCM(authToken, registrationId);
            }
            catch (Exception ex)
            {
                Android.Util.Log.Warn(PushHandlerBroadcastReceiver.TAG, ex.ToString());
            }
        }
        public static void enqueueWork(Context context, Intent work)
        {

        }
        protected override void OnUnRegistered(Context context, string registrationId)
        {

        }

        protected override void OnMessage(Context context, Intent intent)
        {
            // Blocks on the storage task, and stores the app id as a string that is converted back
            // to int when it is used as a storage key.
            applicationId = Convert.ToString(AndroidSecureStorage.GetInstance().GetCurrentAppId().Result);
            GlobleEventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(applicationId), Constants.Preferences.GlobalEventId)).Result;
            // Convert.ToInt32 turns a null stored value into 0 and throws FormatException on
            // non-numeric text.
            eventId = Convert.ToInt32(GlobleEventId);
            message = intent.GetStringExtra("message");
            instancename = intent.GetStringExtra("instancename");
            // A missing "instanceid" extra converts to 0, so createNotification keeps the
            // start-page intent and posts with id 0.
            instanceid = Convert.ToInt32(intent.GetStringExtra("instanceid"));
            itemId = intent.GetStringExtra("itemId");
            Utils.comeFromPush = Constants.NotificationConstants.Push;
            // True unless a foreground process lists this app's package.
            Util.IsComeFromPush = IsAppIsInBackground(context);
            // The instance name becomes the title and the message the body text.
            createNotification(context, instancename, message);
        }
        protected override void OnError(Context context, string errorId)
        {

        }

        private void createNotification(Context context, string title, string desc)
        {
            // The default target is the start page for push, carrying the item id.
            Intent intent = Util.NavigateStartPage(context, Constants.NotificationConstants.Push, itemId);
            // the push of another of the user's events opens that event (AddEventActivity changes to it)
            if (instanceid > 0 && instanceid != eventId)
            {
                // Waits so the target instance id is stored before the notification can be tapped;
                // for example, stored event 5 and a push for instance 8 store "8" and open
                // AddEventActivity.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(applicationId), Constants.Preferences.PushInstanceId), Convert.ToString(instanceid)).Wait();
                intent = new Intent(context, typeof(AddEventActivity));
                intent.PutExtra("ComeFrom", Constants.NotificationConstants.Push);
            }

            var notificationManager = (NotificationManager)context.GetSystemService(NotificationService);
            // Uses the same channel id as the builder below; Android leaves an existing channel's
            // settings in place on repeat creation.
            notificationManager.CreateNotificationChannel(new NotificationChannel(Constants.NotificationConstants.Push, context.Resources.GetString(Resource.String.settings_push_notifications), NotificationImportance.High));
            var notification = new NotificationCompat.Builder(context, Constants.NotificationConstants.Push)
                .SetSmallIcon(Resource.Drawable.default_notification)
                .SetContentTitle(title)
                .SetContentText(desc)
                .SetAutoCancel(true)
                .SetContentIntent(PendingIntent.GetActivity(context, instanceid, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable))
                .Build();
            // Posting with the instance id replaces any earlier notification for that instance, so
            // each instance shows at most one.
            notificationManager.Notify(instanceid, notification);
        }

        private bool IsAppIsInBackground(Context context)
        {
            bool isInBackground = true;

            // Lollipop and later check every foreground process's package list, while older
            // versions check only the top task's activity.
            ActivityManager am = (ActivityManager)context.GetSystemService(ActivityService);

            //From Android 5.0 on GetRunningTasks is deprecated
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                IList<ActivityManager.RunningAppProcessInfo> runningProcesses = am.RunningAppProcesses;
                foreach (ActivityManager.RunningAppProcessInfo processInfo in runningProcesses)
                {
                    if (processInfo.Importance == Android.App.Importance.Foreground)
                    {
                        foreach (string activeProcess in processInfo.PkgList)
                        {
                            if (activeProcess.Equals(context.PackageName))
                            {
                                isInBackground = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Takes only the most recent task and compares its top activity's package with
                // this app's.
                if (am.GetRunningTasks(1)[0].TopActivity.PackageName.Equals(context.PackageName))
                    isInBackground = false;
            }

            return isInBackground;
        }

    }
}
