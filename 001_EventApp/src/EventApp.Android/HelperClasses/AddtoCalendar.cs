using System;
using Android.App;
using Android.Content;
using EventApp.Models;

namespace EventApp.HelperClasses
{
    public static class AddtoCalendar
    {
        // Opens the device's calendar with a new event filled in from the program (title, times, place, text).
        public static void AddEventoCalendar(Activity activity, Programs program)
        {
            var intent = new Intent("android.intent.action.INSERT");
            intent.SetData(Android.Net.Uri.Parse("content://com.android.calendar/events"));
            intent.PutExtra("title", program.Title);
            intent.PutExtra("beginTime", new DateTimeOffset(program.StartDate).ToUnixTimeMilliseconds());
            intent.PutExtra("endTime", new DateTimeOffset(program.EndDate).ToUnixTimeMilliseconds());
            intent.PutExtra("eventLocation", string.IsNullOrEmpty(program.Location) ? program.Address : program.Location);
            intent.PutExtra("description", program.Description);
            activity.StartActivity(intent);
        }
    }
}
