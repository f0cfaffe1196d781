using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;

namespace EventApp
{
    // The app-wide state of the running app: its session, the brand's theme and settings (from the application's
    // information, see SetTheme), the positions the lists come back to, and small text helpers.
    public static class Utils
    {
        // This build is the branded event app of one application (BrandApplicationId); the launcher build
        // ("RenleDex Go", which holds the apps a user subscribes to, built with -p:LauncherBuild=true) answers true here.
#if LAUNCHER_BUILD
        private const bool LauncherBuild = true;
#else
        private const bool LauncherBuild = false;
#endif
        private const string BrandApplicationId = "1";

        #region Session
        public static string AuthToken;
        public static string NewAuthToken;
        public static string authenticationMode;
        public static int eventId;
        public static string eventCode;
        public static int selectedItemId;
        public static Dictionary<int, string> visitedEvents = new Dictionary<int, string>();
        public static string comeFromPush;
        public static string appIdForAlertChatPush;
        public static bool participantListLoaded;
        public static bool isActivityFeedPosting;
        public static bool isinpicturemode;
        public static bool showSlider;
        public static bool EnableMyProgram;
        public static bool ShowProgramsInLocalTimeZone;
        public static List<int> updatedInformationItemIDs = new List<int>();

        public static bool FromFireBaseDeepLink;
        public static string FireBaseDeepLinkEventID;
        public static string FireBaseDeepLinkEventAccessCode;
        public static string FireBaseDeepLinkUserHash;
        public static string FireBaseDeepLinkAppEncodedName;
        #endregion

        #region Positions the lists come back to
        public static int programPos;
        public static int MyprogramPos;
        public static int programComeBackPosition;
        public static int MyProgramComeBackPosition;
        public static int DialogueComeBackPosition;
        #endregion

        #region Theme and settings of the application
        public static string topNavBackgroundColor = "#1E3A5F";
        public static string topNavForegroundColor = "#FFFFFF";
        public static string menuBackgroundColor = "#FFFFFF";
        public static string menuForegroundColor = "#1E3A5F";
        public static string startBackgroundColor = "#1E3A5F";
        public static string startForegroundColor = "#FFFFFF";
        public static string logoUri;
        public static string startBackgroundImageUri;
        public static string brandPageImageUri;
        public static string introductionText;
        public static bool AskForParticipantDetailsUponRegistration;
        public static bool SelfAddProgram;
        public static bool SyncStateWithStateManagement = true;
        public static bool EnableAddProgramToCalendar;
        public static bool ShowLicenceLink;
        public static bool EnableFTS = true;
        #endregion

        #region Fixed values
        // minutes after which the screens read their lists from the server again
        public static int refreshTime = 15;
        public static int menuRefreshTime = 60;
        // a message is shown each time the points pass a multiple of this
        public static int PointsMessageThreshold = 100;
        // height / width of the images of the programs, information items and the brand screen
        public static double ProgramImageAspectRatio = 9.0 / 16.0;
        public static double InfoImageAspectRatio = 9.0 / 16.0;
        public static double BrandScreenImageAspectRatio = 9.0 / 16.0;
        #endregion

        private static readonly Random random = new Random();

        public static bool IsLauncherApp()
        {
            return LauncherBuild;
        }

        // The id of the application the app shows: the launcher's current app, else the brand's own.
        public static string SetAppId()
        {
            if (IsLauncherApp())
                return Convert.ToString(AndroidSecureStorage.GetInstance().GetCurrentAppId().Result);

            return BrandApplicationId;
        }

        // The branded app makes its own application the current one (its values and database are kept under it).
        public static void BrandAppId()
        {
            if (!IsLauncherApp())
                AndroidSecureStorage.GetInstance().SetCurrentAppId(BrandApplicationId).Wait();
        }

        // Takes the theme and settings of the current application from its stored information. After a switch to
        // another application (isSwicthCalled) the database clients are reopened on that application's database.
        public static void SetTheme(bool isSwicthCalled)
        {
            try
            {
                if (isSwicthCalled)
                {
                    DBFactory.db_file = $"EventApp_{DBFactory.DBVersion}_{LauncherPreferences.getInstance().GetCurrentAppId()}.sqlite";
                    SQLClient.DisposeSQLClient(false);
                    ChatSQLClient.DisposeSQLClient(false);
                }

                ApplicationInfo appInfo = SQLClient.getInstance().GetApplicationInfo();
                if (appInfo == null)
                    return;

                topNavBackgroundColor = ColorOr(appInfo.TopNavBackgroundColor, topNavBackgroundColor);
                topNavForegroundColor = ColorOr(appInfo.TopNavForegroundColor, topNavForegroundColor);
                menuBackgroundColor = ColorOr(appInfo.MenuBackgroundColor, menuBackgroundColor);
                menuForegroundColor = ColorOr(appInfo.MenuForegroundColor, menuForegroundColor);
                startBackgroundColor = ColorOr(appInfo.StartBackgroundColor, startBackgroundColor);
                startForegroundColor = ColorOr(appInfo.StartForegroundColor, startForegroundColor);
                logoUri = appInfo.LogoUrl;
                startBackgroundImageUri = appInfo.StartBackgroundImageUrl;
                brandPageImageUri = appInfo.BrandPageImageUrl;
                introductionText = appInfo.IntroductionText;
                authenticationMode = appInfo.AuthenticationMode;
                AskForParticipantDetailsUponRegistration = appInfo.AskForParticipantDetailsUponRegistration;
                SelfAddProgram = appInfo.SelfAddProgram;
                EnableAddProgramToCalendar = appInfo.EnableAddProgramToCalendar;
                ShowLicenceLink = appInfo.ShowLicenceLink;
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("SetTheme Error : " + ex?.Message);
            }
        }

        private static string ColorOr(string color, string current)
        {
            if (string.IsNullOrWhiteSpace(color))
                return current;

            color = color.Trim();
            return color.StartsWith("#") ? color : "#" + color;
        }

        public static string GetMyParticipantId()
        {
            var participantInfo = SQLClient.getInstance().GetParticipantInformation();
            return participantInfo != null ? Convert.ToString(participantInfo.participantId) : "0";
        }

        public static string getUserFirstandLastChar(string firstName, string lastName)
        {
            string first = string.IsNullOrWhiteSpace(firstName) ? string.Empty : firstName.Trim().Substring(0, 1);
            string last = string.IsNullOrWhiteSpace(lastName) ? string.Empty : lastName.Trim().Substring(0, 1);
            return (first + last).ToUpper();
        }

        public static bool IsEmail(string text)
        {
            return !string.IsNullOrWhiteSpace(text)
                && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool IsPassword(string text)
        {
            return !string.IsNullOrWhiteSpace(text) && text.Length >= 4;
        }

        public static bool IsURLValid(string url)
        {
            Uri uri;
            return !string.IsNullOrWhiteSpace(url)
                && Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps
                    || uri.Scheme == Uri.UriSchemeMailto || uri.Scheme == "tel");
        }

        public static bool IsColorDark(int red, int green, int blue)
        {
            double darkness = 1 - (0.299 * red + 0.587 * green + 0.114 * blue) / 255;
            return darkness >= 0.5;
        }

        public static int getRandom(int count)
        {
            return count > 0 ? random.Next(count) : 0;
        }

        // Makes the e-mail addresses and phone numbers of a text (outside its links and tags) into mailto:/tel: links.
        public static string MarkPhoneAndEmails(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var parts = Regex.Split(text, @"(<a\b.*?</a>|<[^>]*>)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var builder = new StringBuilder();
            foreach (var part in parts)
            {
                if (part.StartsWith("<"))
                {
                    builder.Append(part);
                    continue;
                }

                string marked = Regex.Replace(part, @"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}",
                    m => "<a href=\"mailto:" + m.Value + "\">" + m.Value + "</a>");
                marked = Regex.Replace(marked, @"(?<![\w@.\-/=])\+?\d[\d \-]{6,}\d(?![\w@])",
                    m => Regex.IsMatch(m.Value, @"^\d{4}-\d{2}-\d{2}$") ? m.Value : "<a href=\"tel:" + Regex.Replace(m.Value, @"[ \-]", string.Empty) + "\">" + m.Value + "</a>");
                builder.Append(marked);
            }
            return builder.ToString();
        }

        // Downloads an image (e.g. the ticket) into the app's files, under the given name.
        public static void GetImageFormUrl(string url, string fileName, out string path)
        {
            path = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                    return;

                using (var client = new HttpClient())
                {
                    byte[] bytes = client.GetByteArrayAsync(url).Result;
                    string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName + ".png");
                    File.WriteAllBytes(filePath, bytes);
                    path = filePath;
                }
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("GetImageFormUrl Error : " + ex?.Message);
            }
        }

        // A document link as the web view and the PDF preview open it: trimmed, with its scheme.
        public static string AdjustPdfUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return url;

            url = url.Trim();
            if (!url.Contains("://"))
                url = "https://" + url;
            return url;
        }
    }
}
