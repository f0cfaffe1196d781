using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using EventApp.Models;

namespace EventApp.HelperClasses
{
    // The reminders of my programs: an alarm a quarter of an hour before a program starts, which posts a notification;
    // tapping it opens the program (AddEventActivity takes its extras to the program screen).
    public static class RemindersHelperClass
    {
        private const int MinutesBefore = 15;
        private static readonly Dictionary<int, bool> cameFromReminder = new Dictionary<int, bool>();

        public static void AddReminder(Context context, int reminderIndex, DateTime startDate, string title, int programItemId, string reminderType)
        {
            AddReminder(context, reminderIndex, startDate, title, programItemId, reminderType, null);
        }

        public static void AddReminder(Context context, List<Programs> myProgramList, Programs program, int eventId, string reminderType, int appId)
        {
            AddReminder(context, myProgramList.IndexOf(program), program.StartDate, program.Title, program.programItemId, reminderType, Convert.ToString(appId));
        }

        private static void AddReminder(Context context, int reminderIndex, DateTime startDate, string title, int programItemId, string reminderType, string appId)
        {
            try
            {
                DateTime remindAt = startDate.AddMinutes(-MinutesBefore);
                if (remindAt <= DateTime.Now)
                    return;

                var intent = new Intent(context, typeof(ReminderReceiver));
                intent.PutExtra("ProgramId", Convert.ToString(programItemId));
                intent.PutExtra("IndexId", Convert.ToString(reminderIndex));
                intent.PutExtra("Title", title);
                intent.PutExtra("StartDate", startDate.ToString());
                intent.PutExtra("ActivityType", reminderType);
                if (!string.IsNullOrEmpty(appId))
                    intent.PutExtra("ApplicationId", appId);

                var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                alarmManager.Set(AlarmType.RtcWakeup, new DateTimeOffset(remindAt).ToUnixTimeMilliseconds(), ReminderIntent(context, programItemId, intent));
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Add reminder Error : " + ex?.Message);
            }
        }

        public static void CancelReminder(Context context, int programItemId)
        {
            try
            {
                var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                alarmManager.Cancel(ReminderIntent(context, programItemId, new Intent(context, typeof(ReminderReceiver))));
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Cancel reminder Error : " + ex?.Message);
            }
        }

        // The program screen opened from a reminder shows the program in my program.
        public static void SetCameFromReminder(int programItemId, bool value)
        {
            cameFromReminder[programItemId] = value;
        }

        public static bool GetCameFromProgram(int programItemId)
        {
            bool value;
            return cameFromReminder.TryGetValue(programItemId, out value) && value;
        }

        private static PendingIntent ReminderIntent(Context context, int programItemId, Intent intent)
        {
            return PendingIntent.GetBroadcast(context, programItemId, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        }
    }

    // Posts the notification of a program's reminder.
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class ReminderReceiver : BroadcastReceiver
    {
        private const string ChannelId = "MyProgramReminder";

        public override void OnReceive(Context context, Intent intent)
        {
            int programItemId = Convert.ToInt32(intent.GetStringExtra("ProgramId"));
            DateTime startDate = Convert.ToDateTime(intent.GetStringExtra("StartDate"));

            var openIntent = new Intent(context, typeof(AddEventActivity));
            foreach (var name in new[] { "ProgramId", "IndexId", "Title", "StartDate", "ActivityType", "ApplicationId" })
                openIntent.PutExtra(name, intent.GetStringExtra(name));
            openIntent.PutExtra("CameFromReminder", "true");
            openIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            var contentIntent = PendingIntent.GetActivity(context, programItemId, openIntent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(new NotificationChannel(ChannelId, context.Resources.GetString(Resource.String.my_program), NotificationImportance.Default));

            var notification = new NotificationCompat.Builder(context, ChannelId)
                .SetSmallIcon(Resource.Drawable.default_notification)
                .SetContentTitle(intent.GetStringExtra("Title"))
                .SetContentText(startDate.ToString("t"))
                .SetAutoCancel(true)
                .SetContentIntent(contentIntent)
                .Build();
            notificationManager.Notify(programItemId, notification);
        }
    }
}
