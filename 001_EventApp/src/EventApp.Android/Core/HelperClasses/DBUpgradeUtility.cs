using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses
{
    // The current app's event database found in the data folder, with the version its file name carries.
    public class ExistingDBVersion
    {
        public int Version { get; set; }
        public string FileAndPath { get; set; }
    }

    class DBUpgradeUtility
    {
        /// <summary>
        /// Finds the newest database file of the current app, from the given version down to version 1
        /// (files are named EventApp_{version}_{appId}.sqlite); null when the app has none yet.
        /// </summary>
        public static async Task<ExistingDBVersion> DetermineExistingDBVersion(int dbVersion)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var appId = LauncherPreferences.getInstance().GetCurrentAppId();
            for (int version = dbVersion; version >= 1; version--)
            {
                var fileAndPath = Path.Combine(folder, $"EventApp_{version}_{appId}.sqlite");
                if (File.Exists(fileAndPath))
                {
                    return new ExistingDBVersion { Version = version, FileAndPath = fileAndPath };
                }
            }
            return null;
        }

        /// <summary>
        /// The parts that bring a database of the given version up to DBFactory.DBVersion, in the order they run.
        /// </summary>
        public static List<IDBVersionUpdateChainPart> GetUpgradeChainParts(int fromVersion)
        {
            var parts = new List<IDBVersionUpdateChainPart>();
            if (fromVersion < DBFactory.DBVersion)
            {
                parts.Add(new DBVersionUpdateCurrentTables());
            }
            return parts;
        }
    }
}
