/*
 * Reschedules "MyProgramReminder" reminders for upcoming programs after the device clock or time
 * zone is changed. OnReceive filters the broadcast actions, and AddReminderToMyProgram picks which
 * app databases to walk: every subscribed app when Utils.IsLauncherApp() is true, otherwise only
 * the current app id. For each app, RescheduleAppReminders reads utility events and their program
 * lists through SQLClient.getInstance() and passes each future program to
 * RemindersHelperClass.AddReminder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using EventApp.Models;


namespace EventApp
{
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { Intent.ActionTimeSet, Intent.ActionTimezoneChanged, Intent.ActionTimeTick })]
    public class TimeChangedReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            string action = intent.Action;
            // Time-tick broadcasts also arrive through the filter but fall through here, so only a
            // set clock or a zone change reschedules.
            if (action.Equals(Intent.ActionTimeSet) || action.Equals(Intent.ActionTimezoneChanged))
            {
                AddReminderToMyProgram(context);
            }
        }

        public void AddReminderToMyProgram(Context ctx)
        {
            try
            {
                if (Utils.IsLauncherApp())
                {
                    var MySubscribedApps = RenleDex.LauncherLib.DB.LauncherSQLClient.getInstance().GetMyAllApps();
                    if (MySubscribedApps != null && MySubscribedApps.Count > 0)
                    {
                        foreach (var app in MySubscribedApps)
                        {
                            // The shared client is disposed and the static db_file switched before
                            // each RescheduleAppReminders call, so that call's
                            // SQLClient.getInstance() lookups follow the app's own file name.
                            SQLClient.DisposeSQLClient(false);
                            // A non-numeric id throws here, and the outer catch then ends the loop
                            // for all remaining apps.
                            int appId = Convert.ToInt32(app.EncryptedAppId);
                            // With DBVersion 3 and appId 12 this gives "EventApp_3_12.sqlite".
                            EventApp.Core.HelperClasses.DBFactory.db_file = String.Format("EventApp_{0}_{1}.sqlite", EventApp.Core.HelperClasses.DBFactory.DBVersion, appId);
                            RescheduleAppReminders(appId, ctx);
                        }
                        SQLClient.DisposeSQLClient(false);
                        // Points db_file back at the current app's database after the loop.
                        EventApp.Core.HelperClasses.DBFactory.db_file = String.Format("EventApp_{0}_{1}.sqlite", EventApp.Core.HelperClasses.DBFactory.DBVersion, LauncherPreferences.getInstance().GetCurrentAppId());
                        var sqCLient = SQLClient.getInstance();
                    }
                }
                else
                {
                    var appId = LauncherPreferences.getInstance().GetCurrentAppId();

                    RescheduleAppReminders(appId, ctx);
                }

            }
            catch (Exception ex)
            {

            }
        }

        private void RescheduleAppReminders(int appId, Context ctx)
        {
            var utilityEvents = SQLClient.getInstance().GetAllUtilityEvents();
            if (utilityEvents != null && utilityEvents.Count > 0)
            {
                foreach (var utilityEvent in utilityEvents)
                {
                    // Events with an id of zero or below are skipped.
                    if (utilityEvent.eventId > 0)
                    {
                        var MyProgramList = SQLClient.getInstance().GetMyProgramList(utilityEvent.eventId);
                        if (MyProgramList != null && MyProgramList.Count > 0)
                        {
                            // Only programs later than now get a reminder, but AddReminder still
                            // receives the whole list.
                            List<Programs> today_DayProgram = MyProgramList.Where(x => x.dateTime > DateTime.Now).ToList();
                            foreach (var item in today_DayProgram)
                            {
                                EventApp.HelperClasses.RemindersHelperClass.AddReminder(ctx, MyProgramList, item, utilityEvent.eventId, "MyProgramReminder", appId);
                            }
                        }
                    }
                }
            }
        }
    }
}
