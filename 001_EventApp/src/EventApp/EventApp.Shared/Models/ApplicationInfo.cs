using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EventApp.Models
{
    public class ApplicationInfo
    {
        public string IconUrl { get; set; }
        public string AuthenticationMode { get; set; }
        public bool DisplayPoweredByRenleDex { get; set; }
        public bool EnableActivityFeed { get; set; }
        public bool EnableMessaging { get; set; }
        public bool EnableAppRatingFeature { get; set; }
        public string SplashScreens { get; set; }

        public static ApplicationInfo ParseFromJson(JObject resObj)
        {
            return new ApplicationInfo
            {
                IconUrl = resObj["IconUrl"] != null ? resObj["IconUrl"].ToString() : string.Empty,
                AuthenticationMode = resObj["AuthenticationMode"] != null ? resObj["AuthenticationMode"].ToString() : string.Empty,
                DisplayPoweredByRenleDex = resObj["DisplayPoweredByRenleDex"] != null && Convert.ToBoolean(resObj["DisplayPoweredByRenleDex"].ToString()),
                EnableActivityFeed = resObj["EnableActivityFeed"] != null && Convert.ToBoolean(resObj["EnableActivityFeed"].ToString()),
                EnableMessaging = resObj["EnableMessaging"] != null && Convert.ToBoolean(resObj["EnableMessaging"].ToString()),
                EnableAppRatingFeature = resObj["EnableAppRatingFeature"] != null && Convert.ToBoolean(resObj["EnableAppRatingFeature"].ToString()),
                SplashScreens = resObj["SplashScreens"] != null ? resObj["SplashScreens"].ToString() : string.Empty
            };
        }

        /// <summary>
        /// The stored app's splash screen for the platform that fits the screen best: the smallest one at least as
        /// large as the screen along the given dimension ("width" or "height"), else the largest one.
        /// </summary>
        public static string GetContainerAppSplashScreens(string platform, int width, int height, string dimension)
        {
            var appInfo = SQLClient.getInstance().GetApplicationInfo();
            if (appInfo == null || string.IsNullOrEmpty(appInfo.SplashScreens))
                return string.Empty;

            int size = dimension == "height" ? height : width;
            var screens = JArray.Parse(appInfo.SplashScreens)
                .Where(x => string.Equals(x["Platform"]?.ToString(), platform, StringComparison.OrdinalIgnoreCase))
                .Select(x => new { Url = x["Url"]?.ToString(), Size = x[dimension == "height" ? "Height" : "Width"]?.Value<int>() ?? 0 })
                .OrderBy(x => x.Size)
                .ToList();
            if (screens.Count == 0)
                return string.Empty;
            var fitting = screens.FirstOrDefault(x => x.Size >= size);
            return fitting != null ? fitting.Url : screens.Last().Url;
        }
    }
}
