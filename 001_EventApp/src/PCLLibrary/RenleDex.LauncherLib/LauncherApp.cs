using System;
using System.Linq;
using RenleDex.LauncherLib.DB;
using RenleDex.LauncherLib.Models;

namespace RenleDex.LauncherLib
{
    // The launcher's list of the user's apps ("my apps"), kept in the launcher's database: the app the user works in
    // is the active one, each app keeps the session (auth token) it signed in with.
    public class LauncherApp
    {
        private static LauncherApp instance;

        public static LauncherApp getInstance()
        {
            if (instance == null)
                instance = new LauncherApp();

            return instance;
        }

        // The launcher's database holds my apps from the first use on (the branded app asks it too).
        private LauncherApp()
        {
            LauncherDBFactory.CreateDatabase();
        }

        // Adds the app to my apps; false when it is there already.
        public bool AddAppToMyApps(MySubscribedApp app)
        {
            if (app == null || string.IsNullOrEmpty(app.EncryptedAppId))
                return false;
            if (GetMyAppInfoFromDB(app.EncryptedAppId) != null)
                return false;

            LauncherSQLClient.getInstance().SaveMyApp(app);
            return true;
        }

        public bool DeleteAppFromMyApps(string appId)
        {
            var app = GetMyAppInfoFromDB(appId);
            if (app == null)
                return false;

            LauncherSQLClient.getInstance().DeleteMyApp(app.EncryptedAppId);
            return true;
        }

        public MySubscribedApp GetMyAppInfoFromDB(string appId)
        {
            var apps = LauncherSQLClient.getInstance().GetMyAllApps();
            return apps?.FirstOrDefault(x => x.EncryptedAppId == appId);
        }

        // The app the user works in, or null when none is.
        public string GetActiveAppIdFromDB()
        {
            var apps = LauncherSQLClient.getInstance().GetMyAllApps();
            return apps?.FirstOrDefault(x => x.IsActive)?.EncryptedAppId;
        }

        // Makes the app the active one (the others are then not), or makes it not active.
        public void UpdateMyAppStatusInDB(string appId, bool isActive = true)
        {
            var apps = LauncherSQLClient.getInstance().GetMyAllApps();
            if (apps == null)
                return;

            foreach (var app in apps)
            {
                bool active = app.EncryptedAppId == appId ? isActive : (isActive ? false : app.IsActive);
                if (app.IsActive != active)
                {
                    app.IsActive = active;
                    LauncherSQLClient.getInstance().SaveMyApp(app);
                }
            }
        }

        public void UpdateMyAppAuthTokenInDB(string appId, string authToken)
        {
            var app = GetMyAppInfoFromDB(appId);
            if (app == null)
                return;

            app.AuthToken = authToken;
            LauncherSQLClient.getInstance().SaveMyApp(app);
        }

        // A push of another of my apps was opened: that app becomes the active one.
        public void SwitchAppOnPushReceive(string appId)
        {
            UpdateMyAppStatusInDB(appId, true);
        }
    }
}
