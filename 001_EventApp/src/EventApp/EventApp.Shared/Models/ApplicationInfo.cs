using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EventApp.Models
{
    public class ApplicationInfo
    {
        public int AppId { get; set; }
        public string AppName { get; set; }
        public string IconUrl { get; set; }
        public string AuthenticationMode { get; set; }
        public string LogoUrl { get; set; }
        public string IntroductionText { get; set; }
        public string StartBackgroundImageUrl { get; set; }
        public string BrandPageImageUrl { get; set; }
        public string TopNavBackgroundColor { get; set; }
        public string TopNavForegroundColor { get; set; }
        public string MenuBackgroundColor { get; set; }
        public string MenuForegroundColor { get; set; }
        public string StartBackgroundColor { get; set; }
        public string StartForegroundColor { get; set; }
        public bool DisplayPoweredByRenleDex { get; set; }
        public bool EnableActivityFeed { get; set; }
        public bool EnableMessaging { get; set; }
        public bool EnableAppRatingFeature { get; set; }
        public bool AskForParticipantDetailsUponRegistration { get; set; }
        public bool SelfAddProgram { get; set; }
        public bool EnableAddProgramToCalendar { get; set; }
        public bool ShowLicenceLink { get; set; }
        public string SplashScreens { get; set; }

        public static ApplicationInfo ParseFromJson(JObject resObj)
        {
            return new ApplicationInfo
            {
                AppId = resObj["AppId"] != null ? Convert.ToInt32(resObj["AppId"].ToString()) : 0,
                AppName = resObj["AppName"] != null ? resObj["AppName"].ToString() : string.Empty,
                IconUrl = resObj["IconUrl"] != null ? resObj["IconUrl"].ToString() : string.Empty,
                AuthenticationMode = resObj["AuthenticationMode"] != null ? resObj["AuthenticationMode"].ToString() : string.Empty,
                LogoUrl = resObj["LogoUrl"] != null ? resObj["LogoUrl"].ToString() : string.Empty,
                IntroductionText = resObj["IntroductionText"] != null ? resObj["IntroductionText"].ToString() : string.Empty,
                StartBackgroundImageUrl = resObj["StartBackgroundImageUrl"] != null ? resObj["StartBackgroundImageUrl"].ToString() : string.Empty,
                BrandPageImageUrl = resObj["BrandPageImageUrl"] != null ? resObj["BrandPageImageUrl"].ToString() : string.Empty,
                TopNavBackgroundColor = resObj["TopNavBackgroundColor"] != null ? resObj["TopNavBackgroundColor"].ToString() : string.Empty,
                TopNavForegroundColor = resObj["TopNavForegroundColor"] != null ? resObj["TopNavForegroundColor"].ToString() : string.Empty,
                MenuBackgroundColor = resObj["MenuBackgroundColor"] != null ? resObj["MenuBackgroundColor"].ToString() : string.Empty,
                MenuForegroundColor = resObj["MenuForegroundColor"] != null ? resObj["MenuForegroundColor"].ToString() : string.Empty,
                StartBackgroundColor = resObj["StartBackgroundColor"] != null ? resObj["StartBackgroundColor"].ToString() : string.Empty,
                StartForegroundColor = resObj["StartForegroundColor"] != null ? resObj["StartForegroundColor"].ToString() : string.Empty,
                DisplayPoweredByRenleDex = resObj["DisplayPoweredByRenleDex"] != null && Convert.ToBoolean(resObj["DisplayPoweredByRenleDex"].ToString()),
                EnableActivityFeed = resObj["EnableActivityFeed"] != null && Convert.ToBoolean(resObj["EnableActivityFeed"].ToString()),
                EnableMessaging = resObj["EnableMessaging"] != null && Convert.ToBoolean(resObj["EnableMessaging"].ToString()),
                EnableAppRatingFeature = resObj["EnableAppRatingFeature"] != null && Convert.ToBoolean(resObj["EnableAppRatingFeature"].ToString()),
                AskForParticipantDetailsUponRegistration = resObj["AskForParticipantDetailsUponRegistration"] != null && Convert.ToBoolean(resObj["AskForParticipantDetailsUponRegistration"].ToString()),
                SelfAddProgram = resObj["SelfAddProgram"] != null && Convert.ToBoolean(resObj["SelfAddProgram"].ToString()),
                EnableAddProgramToCalendar = resObj["EnableAddProgramToCalendar"] != null && Convert.ToBoolean(resObj["EnableAddProgramToCalendar"].ToString()),
                ShowLicenceLink = resObj["ShowLicenceLink"] != null && Convert.ToBoolean(resObj["ShowLicenceLink"].ToString()),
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
