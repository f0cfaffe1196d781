using System;
using System.Globalization;

namespace EventApp.Core.HelperClasses
{
    // The programs' times are the event's wall-clock times, in the time zone the event names (IANA id).
    public static class TimeZoneHelper
    {
        // An event time shown in the device's own time zone.
        public static DateTime GetLocalDateTime(DateTime eventDateTime, string eventIanaName)
        {
            TimeZoneInfo eventZone = FindZone(eventIanaName);
            if (eventZone == null)
                return eventDateTime;

            DateTime utc = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(eventDateTime, DateTimeKind.Unspecified), eventZone);
            return TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local);
        }

        // A device time shown in the event's time zone.
        public static DateTime GetEventTimeZoneDateTime(DateTime localDateTime, string localTimeZoneName, string eventIanaName)
        {
            TimeZoneInfo eventZone = FindZone(eventIanaName);
            if (eventZone == null)
                return localDateTime;

            DateTime utc = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(localDateTime, DateTimeKind.Unspecified), TimeZoneInfo.Local);
            return TimeZoneInfo.ConvertTimeFromUtc(utc, eventZone);
        }

        // When a stream starts, as the virtual meeting texts show it: the time on the same day, else date and time.
        public static string GetFormattedStreamDateTime(DateTime startDateTime, DateTime currentDateTime)
        {
            if (startDateTime.Date == currentDateTime.Date)
                return startDateTime.ToString("t", CultureInfo.CurrentCulture);

            return startDateTime.ToString("d MMM", CultureInfo.CurrentCulture) + " " + startDateTime.ToString("t", CultureInfo.CurrentCulture);
        }

        public static bool HasTimeZoneAssigned(int eventId)
        {
            var menuEvent = SQLClient.getInstance().GetItemFromMenuEventList(eventId);
            return menuEvent != null && FindZone(menuEvent.TimeZoneIanaName) != null;
        }

        // True when the event has no time zone of its own or the device is in one with the same offset now.
        public static bool IsEqualsToLocalTimeZone(int eventId)
        {
            var menuEvent = SQLClient.getInstance().GetItemFromMenuEventList(eventId);
            TimeZoneInfo eventZone = menuEvent != null ? FindZone(menuEvent.TimeZoneIanaName) : null;
            if (eventZone == null)
                return true;

            DateTime now = DateTime.UtcNow;
            return eventZone.GetUtcOffset(now) == TimeZoneInfo.Local.GetUtcOffset(now);
        }

        private static TimeZoneInfo FindZone(string ianaName)
        {
            if (string.IsNullOrWhiteSpace(ianaName))
                return null;
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(ianaName.Trim().Replace(' ', '_'));
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("Unknown time zone " + ianaName + " : " + ex?.Message);
                return null;
            }
        }
    }
}
