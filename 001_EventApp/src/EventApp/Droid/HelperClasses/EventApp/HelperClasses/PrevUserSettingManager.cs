/*
 * Reads and writes per-app settings and tokens in Android SharedPreferences. Each call asks
 * PrevLauncherPrefs for the current app id afresh and appends it to the file name, so changing
 * that id switches which files later calls use. Generic values live in "RenleDexForms_<id>",
 * tokens and the app id in "PrefAuthToken_<id>", and the event id in "PrefEventId_<id>". Writes
 * use Commit, which finishes writing before returning, so a read right after a write sees the new
 * value. The delete methods clear files for an id the caller passes, not the current one.
 */
using System;
using System.Text;
using Java.Lang;

using Android.App;
using Android.Content;
using EventApp.HelperClasses;
using RenleDex.Forms;
using RenleDex.Forms.Interfaces;


namespace EventApp.HelperClasses.EventApp.HelperClasses
{
    public class PrevUserSettingManager : IUserSettingsManager
    {
        /// <summary>
        /// Created on the first getInstance call and reused after that.
        /// </summary>
        private static PrevUserSettingManager _instance;

        public static PrevUserSettingManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new PrevUserSettingManager();
            }

            return _instance;
        }

        public string GetString(string name, string defaultValue = "")
        {
            // With current app id 12 this opens "RenleDexForms_12". If no id has been stored, the
            // id is 0 and the file is "RenleDexForms_0".
            return Application.Context.GetSharedPreferences("RenleDexForms_" + PrevLauncherPrefs.getInstance().GetCurrentAppId() , FileCreationMode.Private).GetString(name,defaultValue );
        }

        public int GetInt(string name, int defaultValue=0)
        {
            return Application.Context.GetSharedPreferences("RenleDexForms_" + PrevLauncherPrefs.getInstance().GetCurrentAppId() , FileCreationMode.Private).GetInt(name,defaultValue );
        }

        public void SetString(string name, string value)
        {
            var editor = Application.Context.GetSharedPreferences("RenleDexForms_" + PrevLauncherPrefs.getInstance().GetCurrentAppId() , FileCreationMode.Private).Edit();
            editor.PutString(name, value);
            // Commit writes synchronously, unlike Apply, so the value is on disk before the method
            // returns.
            editor.Commit();
        }

        public void SetInt(string name, int value)
        {
            var editor = Application.Context.GetSharedPreferences("RenleDexForms_" + PrevLauncherPrefs.getInstance().GetCurrentAppId() , FileCreationMode.Private).Edit();
            editor.PutInt(name, value);
            editor.Commit();
        }

        public string GetMyAuthToken()
        {

            // Tokens live in a separate "PrefAuthToken_<id>" file, so the generic Get/Set methods
            // cannot reach them. An empty string means no token is stored.
            return Application.Context.GetSharedPreferences("PrefAuthToken_" + PrevLauncherPrefs.getInstance().GetCurrentAppId(), FileCreationMode.Private).GetString("AuthToken","");
        }

        public void OpenChatMainPage()
        {
        }

        public string GetRefreshToken()
        {
            return Application.Context.GetSharedPreferences("PrefAuthToken_" + PrevLauncherPrefs.getInstance().GetCurrentAppId(), FileCreationMode.Private).GetString("RefreshToken","");
        }

        public void SetRefreshToken(string token)
        {
            var editor = Application.Context.GetSharedPreferences("PrefAuthToken_" + PrevLauncherPrefs.getInstance().GetCurrentAppId(), FileCreationMode.Private).Edit();
            editor.PutString("RefreshToken",token);
            editor.Commit();
        }

        public ISharedPreferences GetPref(string Preference)
        {
            // The name is used as given, with no app id suffix, so the caller chooses the exact
            // file.
            return Application.Context.GetSharedPreferences(Preference , FileCreationMode.Private);
        }

        public int GetEventId()
        {
            try
            {
                // The event id is stored as a string, and the default is "0". "57" gives 57. A
                // non-numeric value such as "abc" makes Convert throw, and the catch returns 0
                // instead.
                return Convert.ToInt32(Application.Context.GetSharedPreferences("PrefEventId_" + PrevLauncherPrefs.getInstance().GetCurrentAppId(), FileCreationMode.Private).GetString("GlobleEventId", "0"));

            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        public string GetAppID()
        {
            // Returns the id as a string and gives "0" when it is missing. It reads the token
            // file, not the launcher's current-id setting.
            return Application.Context.GetSharedPreferences("PrefAuthToken_" + PrevLauncherPrefs.getInstance().GetCurrentAppId(), FileCreationMode.Private).GetString("AppId", "0");

        }

        public void DeletePreferences(int AppId)
        {
            // Clears only the generic and token files for AppId. The event id and event code files
            // for that id are left in place.
            Application.Context.GetSharedPreferences("RenleDexForms_" + AppId, FileCreationMode.Private).Edit().Clear().Commit();
            Application.Context.GetSharedPreferences("PrefAuthToken_" + AppId, FileCreationMode.Private).Edit().Clear().Commit();
        }

        public string GetCheckInStatus()
        {
            return string.Empty;
        }

        public void SetCheckInStatus(string value)
        {
            
        }

        public void DeleteUpgradePreferences(int AppId)
        {
            Application.Context.GetSharedPreferences("RenleDexForms_" + AppId, FileCreationMode.Private).Edit().Clear().Commit();
            Application.Context.GetSharedPreferences("PrefAuthToken_" + AppId, FileCreationMode.Private).Edit().Clear().Commit();
            // Also clears "RenleDexGoPrefs", the file PrevLauncherPrefs uses. After this,
            // GetCurrentAppId returns 0 and the stored splash url becomes empty.
            Application.Context.GetSharedPreferences("RenleDexGoPrefs", FileCreationMode.Private).Edit().Clear().Commit();
            Application.Context.GetSharedPreferences("PrefEventCode_" + AppId, FileCreationMode.Private).Edit().Clear().Commit();
            Application.Context.GetSharedPreferences("PrefEventId_" + AppId, FileCreationMode.Private).Edit().Clear().Commit();
        }
    }
}
