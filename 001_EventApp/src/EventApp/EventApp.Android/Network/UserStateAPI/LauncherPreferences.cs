/*
 * Keeps the current app id and a splash URL for each app in AndroidSecureStorage, reached through
 * one shared instance. Splash reads and writes fetch the current id first and key the URL by it,
 * so the id set before a splash call decides which app's URL is touched. Reads block on storage
 * tasks through Result.
 */
using System;
using Android.Content;
using RenleDex.LauncherLib.Models;
using EventApp.HelperClasses;

namespace EventApp {
    internal class LauncherPreferences
    {
        //Keys
        string CurrentAppId = "CurrentAppId";

        string splashUrl = "SplashUrl";

        public MySubscribedApp CurrentApp { get; set; }

        private static LauncherPreferences _instance;

        /// <summary>
        /// Created on first call and returned on every later call.
        /// </summary>
        public static LauncherPreferences getInstance()
        {
            if (_instance == null)
            {
                _instance = new LauncherPreferences();
            }
            return _instance;
        }

        public int GetCurrentAppId()
        {
            return AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
        }

        public void SetCurrentAppId(int id)
        {
            // The id is stored as text, so 42 becomes "42".
            var idIntStr = Convert.ToString(id);
            AndroidSecureStorage.GetInstance().SetCurrentAppId(idIntStr);
        }

        public void setCurrentSplash(string url)
        {
            int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            // The key combines the current id with "SplashUrl", giving each app its own splash
            // entry.
            AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "SplashUrl"), url);
        }

        public string getCurrentSplash()
        {
            return AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(GetCurrentAppId(), "SplashUrl")).Result;
        }

        public void SetEncryptedAppId(string appId)
        {
            // Stored under one fixed key, not per app.
            AndroidSecureStorage.GetInstance().SetString("EncryptedAppId", appId);
        }
    }
}
