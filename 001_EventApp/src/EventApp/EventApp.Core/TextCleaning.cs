using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace EventApp.Core
{
    public static class TextCleaning
    {
        // A feed's title as plain text: its links and other tags taken out, their text kept, entities decoded.
        public static string GetPlainTextWithoutAnchors(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            string plain = Regex.Replace(text, @"<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(plain).Trim();
        }

        // An icon given as the hex code of its character in the icon font ("f07b", "0xf07b", "&#xf07b;").
        public static string ConvertHexStringToString(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex))
                return string.Empty;

            string digits = hex.Trim().Replace("&#x", string.Empty).Replace("0x", string.Empty).Replace("\\u", string.Empty).TrimEnd(';');
            int code;
            if (!int.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                return hex;

            return char.ConvertFromUtf32(code);
        }
    }
}
