using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace EventApp.Core.HelperClasses
{
    public static class DateHelper
    {
        // A date the server sent (a JSON value, a string or a DateTime); DateTime.MinValue when there is none.
        public static DateTime ParseDateSafe(object value)
        {
            DateTime? date = TryParse(value);
            return date ?? DateTime.MinValue;
        }

        // As ParseDateSafe, but a missing date is the current UTC time (the server's request times are UTC).
        public static DateTime ParseDateSafeWithoutMinDateDefault(object value)
        {
            DateTime? date = TryParse(value);
            return date ?? DateTime.UtcNow;
        }

        // The pubDate of an RSS item (RFC 1123, e.g. "Mon, 01 Jan 2024 10:00:00 GMT").
        public static DateTime ParseDateSafeRss(string value)
        {
            DateTimeOffset offset;
            if (!string.IsNullOrWhiteSpace(value)
                && DateTimeOffset.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out offset))
            {
                return offset.LocalDateTime;
            }
            return ParseDateSafe(value);
        }

        // Under the Estonian culture a time prints with '.' between hours, minutes and seconds, which
        // Convert.ToDateTime does not read back: give the time part its ':' again.
        public static string CorrectEstonianDateInJava(string value)
        {
            if (string.IsNullOrEmpty(value) || !CultureInfo.CurrentCulture.Name.StartsWith("et", StringComparison.OrdinalIgnoreCase))
                return value;

            int space = value.IndexOf(' ');
            if (space < 0)
                return value;

            return value.Substring(0, space) + value.Substring(space).Replace('.', ':');
        }

        private static DateTime? TryParse(object value)
        {
            if (value == null)
                return null;
            if (value is DateTime dateTime)
                return dateTime;

            if (value is JToken token)
            {
                if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                    return null;
                if (token.Type == JTokenType.Date)
                    return token.Value<DateTime>();
                value = token.ToString();
            }

            DateTime parsed;
            string text = value.ToString();
            if (!string.IsNullOrWhiteSpace(text)
                && (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)
                    || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out parsed)))
            {
                return parsed;
            }
            return null;
        }
    }
}
