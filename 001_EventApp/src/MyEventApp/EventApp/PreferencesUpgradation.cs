/*
 * Copies per-app settings from older SharedPreferences stores into AndroidSecureStorage under
 * app-scoped keys, then deletes the old upgrade preferences. UpdateLatestPreferences picks the
 * source app ids: in the launcher build it takes every subscribed app from the launcher database,
 * otherwise only the current app id. In both cases it writes the splash URL and the current app id
 * first. For each app, Initialize loads that app's old preference stores into the static fields,
 * and Upgratepreference then reads those fields, so the two must be called in that order with the
 * same id. Upgratepreference copies the non-empty values, then runs the audit, general-settings
 * and delete steps, with deletion last.
 */
using System;
using Android.App;
using Android.Content;
using EventApp.Core.HelperClasses;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using EventApp.HelperClasses;
using EventApp.HelperClasses.EventApp;
using EventApp.HelperClasses.EventApp.HelperClasses;
using EventApp.Models;

namespace EventApp
{
    class PreferencesUpgradation
    {
        /// <summary>
        /// These handles point at the old preference stores of the app being upgraded. Initialize
        /// replaces all of them on every call, so they describe one app at a time, and concurrent
        /// upgrades would share them.
        /// </summary>
        static ISharedPreferences PrefEventId;
        static ISharedPreferences PrefAuthToken;
        static ISharedPreferences PrefEventCode;
        static ISharedPreferences PrefEmailRegistration;
        static ISharedPreferences PrefTimerService;
        static ISharedPreferences PushInstanceId;
        static ISharedPreferences CurrentCheckInStatus;
        static ISharedPreferences ActivityType;
        static ISharedPreferences FolderId;
        static ISharedPreferences TrackTitle;
        static ISharedPreferences StartDate;
        static ISharedPreferences CurrentPushRegistrationId;
        static ISharedPreferences AuditSharedPrefs;
        /// <summary>
        /// Set by UpdateLatestPreferences. In the launcher branch it keeps the launcher's own id
        /// while the loop upgrades each subscribed app, and UpdateAuditPreferences formats its keys
        /// with this field.
        /// </summary>
        static int AppId;
        /// <summary>
        /// The method contains no await, so the whole upgrade runs synchronously on the caller's
        /// thread and the returned task is already complete. Any exception is caught and ignored,
        /// so a failure leaves whatever was written so far.
        /// </summary>
        public static async Task UpdateLatestPreferences()
        {
            try
            {
                if (Utils.IsLauncherApp())
                {
                    // A converted id of 0 or less means there is nothing to upgrade, and the block
                    // is skipped.
                    AppId = Convert.ToInt32(PrevUserSettingManager.getInstance().GetAppID());
                    if (AppId > 0)
                    {
                        var prevDefaultSplash = PrevLauncherPrefs.getInstance().getCurrentSplash();
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "SplashUrl"), prevDefaultSplash);

                        //Set the current app id for the launcher
                        AndroidSecureStorage.GetInstance().SetCurrentAppId(AppId.ToString());

                        var MySubscribedApps = RenleDex.LauncherLib.DB.LauncherSQLClient.getInstance().GetMyAllApps();
                        //sync all the prefrences for apps of this user.
                        foreach (var item in MySubscribedApps)
                        {
                            // Each app's EncryptedAppId is converted to an int and used both to
                            // open its old stores and as the key prefix for the new ones; for
                            // example, an id of 42 opens PrefAuthToken_42.
                            var userPrefs = Initialize(Convert.ToInt32(item.EncryptedAppId));
                            Upgratepreference(item.EncryptedAppId, userPrefs);
                        }


                    }
                }
                else //EventApp
                {
                    // Outside the launcher, the single app id comes from the launcher preferences'
                    // current app id, and only that app is upgraded.
                    AppId = PrevLauncherPrefs.getInstance().GetCurrentAppId();
                    if (AppId > 0)
                    {
                        var prevDefaultSplash = PrevLauncherPrefs.getInstance().getCurrentSplash();
                        AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "SplashUrl"), prevDefaultSplash);

                        //Set the current app id
                        AndroidSecureStorage.GetInstance().SetCurrentAppId(AppId.ToString());

                        var userPrefs = Initialize(AppId);
                        Upgratepreference(AppId.ToString(), userPrefs);
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Opens each per-app store by suffixing the id; for example, an id of 42 gives
        /// PrefEventId_42. The FCMToken store and the audit store have fixed names, so every app
        /// reads the same ones. Returns the settings manager singleton for the later steps.
        /// </summary>
        static PrevUserSettingManager Initialize(int appId)
        {
            var userPrefs = PrevUserSettingManager.getInstance();

            PrefAuthToken = userPrefs.GetPref(string.Format("PrefAuthToken_{0}", appId));
            PrefEventId = userPrefs.GetPref(string.Format("PrefEventId_{0}", appId));
            PrefEventCode = userPrefs.GetPref(string.Format("PrefEventCode_{0}", appId));
            PrefEmailRegistration = userPrefs.GetPref(string.Format("PrefEmailRegistration_{0}", appId));
            PrefTimerService = userPrefs.GetPref(string.Format("PrefTimerService_{0}", appId));
            PushInstanceId = userPrefs.GetPref(string.Format("PushInstanceId_{0}", appId));
            CurrentCheckInStatus = userPrefs.GetPref(string.Format("CurrentCheckInStatus_{0}", appId));
            ActivityType = userPrefs.GetPref(string.Format("ActivityType_{0}", appId));
            FolderId = userPrefs.GetPref(string.Format("FolderId_{0}", appId));
            TrackTitle = userPrefs.GetPref(string.Format("TrackTitle_{0}", appId));
            StartDate = userPrefs.GetPref(string.Format("StartDate_{0}", appId));
            CurrentPushRegistrationId = userPrefs.GetPref("FCMToken");
            AuditSharedPrefs = userPrefs.GetPref("com.auditmyapp.preferences");


            return userPrefs;
        }

        /// <summary>
        /// Each block copies a value only when the old value is non-empty, so these blocks never
        /// overwrite a secure entry with an empty string. Old and new key names often differ; for
        /// example, GlobleEventId becomes GlobalEventId.
        /// </summary>
        static void Upgratepreference(string appId,PrevUserSettingManager userPrefs)
        {
            int appIdToSet = Convert.ToInt32(appId);
            if (!string.IsNullOrEmpty(PrefAuthToken.GetString("AuthToken", "")))
            {
                Utils.AuthToken = PrefAuthToken.GetString("AuthToken", "");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "AuthToken"), Utils.AuthToken);
            }

            // The event id gates the filter, interest and tag values as well: if no event id was
            // stored, those three are not copied here even when present.
            if (!string.IsNullOrEmpty(PrefEventId.GetString("GlobleEventId", "")))
            {
                var globaleventId = PrefEventId.GetString("GlobleEventId", "");
                var filtechoose = PrefEventId.GetString("filterChoose", "");
                var selectedInterest = PrefEventId.GetString("findInterestCommit", "");
                var selectedTags = PrefEventId.GetString("findTagsCheck", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "GlobalEventId"), globaleventId);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "ChooseFilter"), filtechoose);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "SelectedInterests"), selectedInterest);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "SelectedTags"), selectedTags);
            }
            if (!string.IsNullOrEmpty(PrefEventCode.GetString("GlobleEventCode", "")))
            {
                var globalEventCode = PrefEventCode.GetString("GlobleEventCode", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "GlobalEventCode"), globalEventCode);
            }
            if (!string.IsNullOrEmpty(PrefEmailRegistration.GetString("MyUsername", "")))
            {
                var username = PrefEmailRegistration.GetString("MyUsername", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "MyUserName"), username);
            }
            if (!string.IsNullOrEmpty(PrefEmailRegistration.GetString("MyPassword", "")))
            {
                var myPassword = PrefEmailRegistration.GetString("MyPassword", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "MyPassword"), myPassword);
            }
            if (!string.IsNullOrEmpty(PrefEmailRegistration.GetString("MyUniqueId", "")))
            {
                var myUniqueId = PrefEmailRegistration.GetString("MyUniqueId", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "MyUniqueId"), myUniqueId);
            }
            // The social-media time is read from a key suffixed with the old event id, for example
            // LastSocialMediaTime_7 for event 7, and is written under an event-scoped key. Both
            // values are copied only when LastRefreshMenuTime is non-empty.
            if (!string.IsNullOrEmpty(PrefTimerService.GetString("LastRefreshMenuTime", "")))
            {
                var lastRefreshMenuTime = PrefTimerService.GetString("LastRefreshMenuTime", "");
                var eventId = PrefEventId.GetString("GlobleEventId", "");
                var lastSocialMediaTime = PrefTimerService.GetString("LastSocialMediaTime_" + eventId, "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "LastRefreshMenuTime"), lastRefreshMenuTime);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(appIdToSet, eventId, "LastSocialMediaTime_"), lastSocialMediaTime);
            }
            if (!string.IsNullOrEmpty(PushInstanceId.GetString("PushInstanceId", "")))
            {
                var pushInstanceId = PushInstanceId.GetString("PushInstanceId", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "PushInstanceId"), pushInstanceId);
            }
            // The flag is stored as the text True or False; a missing flag reads as false and is
            // written as False.
            if (!string.IsNullOrEmpty(CurrentCheckInStatus.GetBoolean("Status", false).ToString()))
            {
                var CheckInStatus = CurrentCheckInStatus.GetBoolean("Status", false).ToString();

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "CheckInStatus"), CheckInStatus);
            }
            if (!string.IsNullOrEmpty(ActivityType.GetString("GlobleActivityType", "")))
            {
                var globleActivityType = ActivityType.GetString("GlobleActivityType", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "ActivityType"), globleActivityType);
            }
            if (!string.IsNullOrEmpty(FolderId.GetString("FolderId", "")))
            {
                var folderId = FolderId.GetString("FolderId", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "FolderId"), folderId);
            }
            if (!string.IsNullOrEmpty(TrackTitle.GetString("GlobleTrackTitle", "")))
            {
                var globleTrackTitle = TrackTitle.GetString("GlobleTrackTitle", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "ProgramTrackTitle"), globleTrackTitle);
            }
            if (!string.IsNullOrEmpty(StartDate.GetString("GlobleStart_Date", "")))
            {
                var prgStartDate = StartDate.GetString("GlobleStart_Date", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "StartDate"), prgStartDate);
            }
            // This value comes from the shared FCMToken store, so in the launcher loop every app
            // receives the same registration id.
            if (!string.IsNullOrEmpty(CurrentPushRegistrationId.GetString("CurrentPushRegistrationId", "")))
            {
                var pushRegistrationId = CurrentPushRegistrationId.GetString("CurrentPushRegistrationId", "");

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appIdToSet, "PushRegistrationId"), pushRegistrationId);
            }
            // Deletion runs last because SetAppPreferences still reads from the old stores and
            // settings.
            UpdateAuditPreferences(appId, userPrefs);
            SetAppPreferences(appId);
            DeletePreviousPrefs(appId);
        }

        static void DeletePreviousPrefs(string appId)
        {
            // An empty id maps to 0, and then nothing is deleted.
            var appIdToSet = !string.IsNullOrEmpty(appId) ? Convert.ToInt32(appId) : 0;
            if (appIdToSet > 0)
            {
                PrevUserSettingManager.getInstance().DeleteUpgradePreferences(appIdToSet);
            }
        }

        /// <summary>
        /// Reads from the settings manager's general values and writes every key without a
        /// non-empty check. A missing string becomes an empty string, and a missing policy id
        /// becomes "0". Exceptions are only logged, so keys written before a failure remain.
        /// </summary>
        static void SetAppPreferences(string appId)
        {
            try
            {
                var globleEventid = PrefEventId.GetString("GlobleEventId", "");
                string ClientGuid = PrevUserSettingManager.getInstance().GetString("ClientGuid", "");
                string LastKey = PrevUserSettingManager.getInstance().GetString("LastKey", "");
                string FirebaseDeepLink = PrevUserSettingManager.getInstance().GetString("firebasedeeplink", "");
                string LastMessageId = PrevUserSettingManager.getInstance().GetString("LastMessageId", "");
                int policyId = PrevUserSettingManager.getInstance().GetInt("policyId", 0);
                string isAppRated = PrevUserSettingManager.getInstance().GetString("isAppRated", "");
                string checkinStatus = PrevUserSettingManager.getInstance().GetString("CurrentCheckedInStatus", "");
                // Event-scoped source keys use the old event id from PrefEventId; for example,
                // event 7 reads MyProgramReminders_7.
                int myProgramReminder = PrevUserSettingManager.getInstance().GetInt("MyProgramReminders_" + globleEventid, 0);
                int currentPointsCount = PrevUserSettingManager.getInstance().GetInt("CurrentPointsCount_" + globleEventid, 0);
                string eventcheckedInStatus = PrevUserSettingManager.getInstance().GetString("IsCheckedIn_" + globleEventid, "");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(Convert.ToInt32(appId), globleEventid, "IsCheckIn"), eventcheckedInStatus);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "ClientGuid"), ClientGuid);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "LastKey"), LastKey);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "LastMessageId"), LastMessageId);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "FirebaseDeepLink"), FirebaseDeepLink);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "PolicyId"), Convert.ToString(policyId));
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "IsAppRated"), isAppRated);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "CheckInStatus"), checkinStatus);
                // A count of 0, which is also the default for a missing key, is stored as an empty
                // string; any other count is stored as its decimal text, so 3 becomes "3". The
                // points count below follows the same rule.
                if (myProgramReminder == 0)
                {
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(Convert.ToInt32(appId), globleEventid, "MyProgramReminders"), string.Empty);
                }
                else
                {
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(Convert.ToInt32(appId), globleEventid, "MyProgramReminders"), Convert.ToString(myProgramReminder));
                }

                if (currentPointsCount == 0)
                {
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(Convert.ToInt32(appId), globleEventid, "CurrentPointsCount"), string.Empty);
                }
                else
                {
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(Convert.ToInt32(appId), globleEventid, "CurrentPointsCount"), Convert.ToString(currentPointsCount));
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("ON Preference upgradation Exception :" + ex);
            }
        }

        /// <summary>
        /// Copies the rating-prompt state from the shared audit store. Each value is stored as its
        /// Convert.ToString text, so a true flag becomes True and a use count of 5 becomes "5".
        /// </summary>
        static void UpdateAuditPreferences(string appId, PrevUserSettingManager userPrefs)
        {
           

            var remindLater = AuditSharedPrefs.GetBoolean("com.auditmyapp.remindlater", false);
            var remindLaterDate = AuditSharedPrefs.GetBoolean("com.auditmyapp.remindlaterdate", false);
            var dateinstalled = AuditSharedPrefs.GetLong("com.auditmyapp.dateinstalled", -1);
            // A stored value of -1, the default for a missing key, maps to DateTime.MinValue; any
            // other value is taken as DateTime ticks.
            var installDate = dateinstalled < 0 ? DateTime.MinValue : new DateTime(dateinstalled);
            var versionsdontremind = AuditSharedPrefs.GetBoolean("com.auditmyapp.versionsdontremind", false);
            var versionuses = AuditSharedPrefs.GetInt("com.auditmyapp.versionuses", 0);
            var lastversion = AuditSharedPrefs.GetInt("com.auditmyapp.lastversion", 0);
        
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "com.auditmyapp.remindlater"),Convert.ToString(remindLater));
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "com.auditmyapp.remindlaterdate"),Convert.ToString(remindLaterDate));
            // Convert.ToString on a DateTime formats it with the current culture, so the stored
            // text depends on the device locale.
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "com.auditmyapp.dateinstalled"), Convert.ToString(installDate));
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "com.auditmyapp.versionsdontremind"),Convert.ToString(versionsdontremind));
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "com.auditmyapp.versionuses"),Convert.ToString(versionuses));
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, "com.auditmyapp.lastversion"),Convert.ToString(lastversion));
        }
    }
}
