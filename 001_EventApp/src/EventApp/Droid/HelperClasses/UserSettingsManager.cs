/*
 * Stores per-app user settings on Android in two places. Check-in status, the auth token, the
 * event id and the app id come from AndroidSecureStorage, and each of those reads blocks on its
 * task's Result. Plain ints and strings and the refresh token live in private SharedPreferences
 * files, named by a prefix plus the app id that LauncherPreferences reports. Check-in entries are
 * keyed by both the app id and the GlobalEventId stored for that app, so the event id has to be
 * stored first. DeletePreferences clears both SharedPreferences files of one app.
 */
using System;
using System.Text;
using Java.Lang;

using Android.Content;
using EventApp.HelperClasses;
using RenleDex.Forms;
using Android.Content.PM;
using Android.App;
using RenleDex.Forms.Interfaces;


namespace EventApp.HelperClasses
{
    public class UserSettingsManager : IUserSettingsManager
    {
        /// <summary>
        /// Created on the first getInstance call; each later call returns the same object.
        /// </summary>
        private static UserSettingsManager _instance;

        public static UserSettingsManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new UserSettingsManager();
            }

            return _instance;
        }

        public string GetCheckInStatus()
        {
            // Reads in three dependent steps: the current app id, then that app's GlobalEventId,
            // then the IsCheckIn entry keyed by both values.
            int appid = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string EventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appid, "GlobalEventId")).Result;
            return AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(appid, EventId, "IsCheckIn")).Result;
        }

        

        public int GetInt(string name, int defaultValue = 0)
        {
            // Reads from the file RenleDexForms_ plus the LauncherPreferences app id, for example
            // RenleDexForms_12 for app 12, and returns defaultValue when the name is absent.
            return Application.Context.GetSharedPreferences("RenleDexForms_" + LauncherPreferences.getInstance().GetCurrentAppId(), FileCreationMode.Private).GetInt(name, defaultValue);
        }

        public void SetCheckInStatus(string value)
        {
            // Resolves the same app and event scope as GetCheckInStatus, so a value written here
            // is read back there.
            int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string EventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(AppId, EventId, "IsCheckIn"), value);
        }

        public void SetInt(string name, int value)
        {
            var editor = Application.Context.GetSharedPreferences("RenleDexForms_" + LauncherPreferences.getInstance().GetCurrentAppId(), FileCreationMode.Private).Edit();
            editor.PutInt(name, value);
            // Commit writes the change synchronously before the method returns.
            editor.Commit();
        }

        public string GetMyAuthToken()
        {
            int appid = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            return AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appid, "AuthToken")).Result;
        }

        public void OpenChatMainPage()
        {
        }

        public string GetRefreshToken()
        {
            // The refresh token sits in a separate PrefAuthToken_ file for each app and comes back
            // as an empty string when none is stored.
            return Application.Context.GetSharedPreferences("PrefAuthToken_" + LauncherPreferences.getInstance().GetCurrentAppId(), FileCreationMode.Private).GetString("RefreshToken", "");
        }

        public void SetRefreshToken(string token)
        {
            var editor = Application.Context.GetSharedPreferences("PrefAuthToken_" + LauncherPreferences.getInstance().GetCurrentAppId(), FileCreationMode.Private).Edit();
            editor.PutString("RefreshToken", token);
            editor.Commit();
        }

        public ISharedPreferences GetPref(string Preference)
        {
            return Application.Context.GetSharedPreferences(Preference, FileCreationMode.Private);
        }

        public int GetEventId()
        {
            try
            {
                int appid = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                string EventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appid, "GlobalEventId")).Result;
                // A missing or empty event id gives 0 and the text "42" gives 42. Text that is not
                // an integer makes Convert throw, and the catch also turns that into 0.
                return (string.IsNullOrEmpty(EventId) ? 0 : Convert.ToInt32(EventId));
            }
            catch (System.Exception ex)
            {
                return 0;
            }
        }

        public string GetAppID()
        {
            return Convert.ToString(AndroidSecureStorage.GetInstance().GetCurrentAppId().Result);

        }

        public void DeletePreferences(int AppId)
        {
            // Clears the files of the app id passed in, not of the current app. Values in secure
            // storage are left untouched.
            Application.Context.GetSharedPreferences("RenleDexForms_" + AppId, FileCreationMode.Private).Edit().Clear().Commit();
            Application.Context.GetSharedPreferences("PrefAuthToken_" + AppId, FileCreationMode.Private).Edit().Clear().Commit();
        }

        public string GetString(string name, string defaultValue = "")
        {
            return Application.Context.GetSharedPreferences("RenleDexForms_" + LauncherPreferences.getInstance().GetCurrentAppId(), FileCreationMode.Private).GetString(name, defaultValue);
        }

        public void SetString(string name, string value)
        {
            var editor = Application.Context.GetSharedPreferences("RenleDexForms_" + LauncherPreferences.getInstance().GetCurrentAppId(), FileCreationMode.Private).Edit();
            editor.PutString(name, value);
            editor.Commit();
        }
    }

   
}
