using System;
using System.Collections.Generic;
using System.Linq;
using RenleDex.LauncherLib.Models;
using SQLite;

namespace RenleDex.LauncherLib.DB
{
    public class LauncherSQLClient
    {
        protected SQLiteConnection conn;
        private static LauncherSQLClient Instance;

        public LauncherSQLClient()
        {
            try
            {
                conn = new SQLiteConnection(LauncherDBFactory.dbPath);
            }
            catch (Exception er)
            {
                EventApp.Core.HelperClasses.Logger.PrintErrorMessage("LauncherSQLClient Error : " + er.Message);
            }
        }

        public static LauncherSQLClient getInstance()
        {
            if (Instance == null || Instance.conn == null)
            {
                Instance = new LauncherSQLClient();
            }
            return Instance;
        }

        public List<MySubscribedApp> GetMyAllApps()
        {
            lock (conn)
            {
                return conn.Table<MySubscribedApp>().ToList();
            }
        }

        public MySubscribedApp GetMyApp(string encryptedAppId)
        {
            lock (conn)
            {
                return conn.Table<MySubscribedApp>().Where(x => x.EncryptedAppId == encryptedAppId).FirstOrDefault();
            }
        }

        public int SaveMyApp(MySubscribedApp app)
        {
            lock (conn)
            {
                return conn.InsertOrReplace(app);
            }
        }

        public int DeleteMyApp(string encryptedAppId)
        {
            lock (conn)
            {
                return conn.Delete<MySubscribedApp>(encryptedAppId);
            }
        }
    }
}
