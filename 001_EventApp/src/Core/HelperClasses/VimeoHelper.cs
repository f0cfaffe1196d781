using System;
using System.Linq;

namespace EventApp.Core.HelperClasses
{
    public static class VimeoHelper
    {
        // The page that plays a Vimeo video or live event in the web view: the video's player, or the event's
        // embed when the code names an event ("https://vimeo.com/event/123", "event/123", "456789").
        public static string ReturnVimeoUrl(string code)
        {
            string trimmed = (code ?? string.Empty).Trim().TrimEnd('/');
            var parts = trimmed.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string source;
            int eventIndex = Array.IndexOf(parts, "event");
            if (eventIndex >= 0 && eventIndex + 1 < parts.Length)
                source = "https://vimeo.com/event/" + parts[eventIndex + 1] + "/embed";
            else
                source = "https://player.vimeo.com/video/" + (parts.LastOrDefault() ?? string.Empty);

            return "<html><body style='margin:0'><iframe src='" + source + "' width='100%' height='100%' frameborder='0' "
                + "allow='autoplay; fullscreen' allowfullscreen></iframe></body></html>";
        }
    }
}
