/*
 * Keeps launcher-wide state in a single "RenleDexGoPrefs" preferences file, which is not tied to
 * any app id. It holds the current app id, which PrevUserSettingManager uses to name its per-app
 * files, and the splash url. CurrentApp is kept only in memory.
 */
using System.Text;
using RenleDex.LauncherLib.Models;
using Android.Content;
using Android.App;
using EventApp.HelperClasses;

namespace EventApp.HelperClasses.EventApp
{
    class PrevLauncherPrefs
    {
        private string CurrentAppId = "CurrentAppId";
        private string splashUrl = "SplashUrl";
        /// <summary>
        /// Opened once, when the single instance is built, so Application.Context must already be
        /// available by the first getInstance call.
        /// </summary>
        private ISharedPreferences sharedPreference = Application.Context.GetSharedPreferences("RenleDexGoPrefs", FileCreationMode.Private);

        private static PrevLauncherPrefs _instance;

        public static PrevLauncherPrefs getInstance()
        {
            if (_instance == null)
            {
                _instance = new PrevLauncherPrefs();
            }

            return _instance;
        }

        public MySubscribedApp CurrentApp
        {
            // Not persisted, so it is lost when the process ends, unlike the id stored below.
            get; set;
        }

        //get/set current App id from SharedPreference for  single Instance case .
        public int GetCurrentAppId()
        {
            // Returns 0 when no id has been stored.
            return sharedPreference.GetInt(CurrentAppId, 0);
        }
        public void SetCurrentAppId(int id)
        {
            var editor = sharedPreference.Edit();
            editor.PutInt(CurrentAppId, id);
            editor.Commit();
        }

        //get/set app splash url from SharedPreference
        public void setCurrentSplash(string url)
        {
            var editor = sharedPreference.Edit();
            editor.PutString(splashUrl, url);
            editor.Commit();
        }

        public string getCurrentSplash()
        {
            return sharedPreference.GetString(splashUrl, "");
        }


    }
}
