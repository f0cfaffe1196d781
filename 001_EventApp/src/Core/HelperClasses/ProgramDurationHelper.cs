using System;

namespace EventApp.Core.HelperClasses
{
    public static class ProgramDurationHelper
    {
        // How long a program lasts, as "1h 30m", "2h" or "45m" (ProgramDurationLocalization puts it in the app's
        // language); empty when it has no length.
        public static string DurationHelper(DateTime startDate, DateTime endDate)
        {
            TimeSpan duration = endDate - startDate;
            if (duration.TotalMinutes < 1)
                return string.Empty;

            int hours = (int)duration.TotalHours;
            int minutes = duration.Minutes;
            if (hours > 0 && minutes > 0)
                return hours + "h " + minutes + "m";
            if (hours > 0)
                return hours + "h";
            return minutes + "m";
        }
    }
}
