using System;
using System.IO;
using RenleDex.LauncherLib.Models;
using SQLite;

namespace RenleDex.LauncherLib.DB
{
    // The launcher's own database (the apps the user added), in the app's data folder beside the events' databases.
    public class LauncherDBFactory
    {
        public static string db_file = "Launcher.sqlite";

        public static string dbPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), db_file);
            }
        }

        public static void CreateDatabase()
        {
            using (var conn = new SQLiteConnection(dbPath))
            {
                conn.CreateTable<MySubscribedApp>();
            }
        }
    }
}
