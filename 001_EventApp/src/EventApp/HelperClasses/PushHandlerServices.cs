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

namespace EventApp
{
    [BroadcastReceiver(Permission = "com.google.android.c2dm.permission.SEND")]
    //Leave these filters
    [IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new[] { "@PACKAGE_NAME@" })]
    [IntentFilter(new[] { "com.google.android.gcm.intent.RETRY" }, Categories = new[] { "@PACKAGE_NAME@" })]
    public class PushHandlerBroadcastReceiver : MyNewPushBroadcastRecieverBase<PushHandlerService>
    {
        public const string TAG = "PushSharp-GCM";
        public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
    }

    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class PushHandlerService : MyNewPushService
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
        public PushHandlerService() : base(PushHandlerBroadcastReceiver.SENDER_IDS)
        {

        }

        protected override async void OnRegistered(Context context, string registrationId)
        {

        }
        public static void enqueueWork(Context context, Intent work)
        {

        }
        protected override void OnUnRegistered(Context context, string registrationId)
        {

        }

        protected override void OnMessage(Context context, Intent intent)
        {

        }
        protected override void OnError(Context context, string errorId)
        {

        }

        private void createNotification(Context context, string title, string desc)
        {
        }

        private bool IsAppIsInBackground(Context context)
        {
            bool isInBackground = true;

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
                if (am.GetRunningTasks(1)[0].TopActivity.PackageName.Equals(context.PackageName))
                    isInBackground = false;
            }

            return isInBackground;
        }

    }
}
