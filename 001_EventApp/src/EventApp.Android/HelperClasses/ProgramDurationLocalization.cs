using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Text.Format;
using EventApp.Core.HelperClasses;

namespace EventApp.HelperClasses
{
    public static class ProgramDurationLocalization
    {
        // "1h 30m" (ProgramDurationHelper) with the app's words for hours and minutes.
        public static string GetLocalization(Context context, string duration)
        {
            if (string.IsNullOrEmpty(duration))
                return string.Empty;

            string hours = context.Resources.GetString(Resource.String.duration_hours);
            string minutes = context.Resources.GetString(Resource.String.duration_minutes);
            string text = Regex.Replace(duration, @"(\d+)h", "$1 " + hours);
            return Regex.Replace(text, @"(\d+)m", "$1 " + minutes);
        }

        // A program's day and times as its page shows them: "Mon 12 Jun, 10:00 - 11:30 (1 hr 30 min)", or only its
        // start when the program hides its end and length.
        public static string GetProgramDuration(Context context, DateTime startDateTime, DateTime endDateTime, bool hideEndTimeDuration)
        {
            string timeFormat = DateFormat.Is24HourFormat(context) ? "HH:mm" : "hh:mm tt";
            string text = startDateTime.ToString("ddd dd MMM", CultureInfo.CurrentCulture) + ", " + startDateTime.ToString(timeFormat, CultureInfo.CurrentCulture);
            if (hideEndTimeDuration)
                return text;

            text += " - " + endDateTime.ToString(timeFormat, CultureInfo.CurrentCulture);
            string duration = ProgramDurationHelper.DurationHelper(startDateTime, endDateTime);
            return string.IsNullOrEmpty(duration) ? text : text + " (" + GetLocalization(context, duration) + ")";
        }
    }
}
