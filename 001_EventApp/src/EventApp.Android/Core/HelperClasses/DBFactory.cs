/*
 * Creates, migrates and deletes the app's SQLite database file, whose name is built from a schema
 * version number and the current app id. Database() asks DBUpgradeUtility which earlier file
 * exists. It then returns early, builds a fresh schema, or moves the old file with its -shm and
 * -wal companions to the new name and runs the upgrade chain on it. The shared db_file field has
 * to be refreshed before dbPath or IsDBExists is used. IsDBVersionChanged is the static flag that
 * tells other code to resync after a migration.
 */
using EventApp.Models;
using SQLite;
using System;
using System.IO;
using RenleDex.Forms.Models;
using EventApp.Core.Model;
using System.Globalization;
using EventApp.HelperClasses;

using RenleDex.Forms.Interfaces;

namespace EventApp.Core.HelperClasses
{
    class DBFactory
    {
        /// <summary>
        /// Set to true only by a migration in Database(), including one whose file copy threw, so
        /// data is resynced after the schema moves forward.
        /// </summary>
        public static bool IsDBVersionChanged = false;

        /// <summary>
        /// Part of the file name, so raising it makes Database() look for an older file and migrate
        /// it. With version 35 and app id 7 the file is EventApp_35_7.sqlite.
        /// </summary>
        public static int DBVersion = 35;
        public static int? CurrentAppId = LauncherPreferences.getInstance().GetCurrentAppId();

        public static string dbPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), db_file);
            }
            set
            {
                dbPath = value;
            }
        }

        
        /// <summary>
        /// Set once at type initialization and overwritten by Database(). dbPath and IsDBExists
        /// read whatever value it holds at the time.
        /// </summary>
        public static string db_file = $"EventApp_{DBVersion}_{LauncherPreferences.getInstance().GetCurrentAppId()}.sqlite";

        public static async System.Threading.Tasks.Task Database()
        {
            // Rebuilt here so dbPath uses the app id current at this call rather than the one read
            // when the type was first initialized.
            db_file = $"EventApp_{DBVersion}_{LauncherPreferences.getInstance().GetCurrentAppId()}.sqlite";
            var currentVersion = await DBUpgradeUtility.DetermineExistingDBVersion(DBVersion);

            // A file already at the current version needs neither creation nor migration.
            if (currentVersion != null && currentVersion.Version == DBVersion)
                return;

            // No earlier file, or a version 1 file, gets a full schema build instead of running
            // the upgrade chain.
            if (currentVersion == null || currentVersion.Version == 1)
            {
                // The version 1 file is deleted, not migrated, so its data is not carried over.
                if (currentVersion != null && currentVersion.Version == 1)
                    File.Delete(currentVersion.FileAndPath);

                // sqlite-net creates the file at dbPath if it is missing. Each CreateTable maps a
                // model class to a table and leaves an existing table in place.
                using (var conn = new SQLiteConnection(dbPath))
                {
                    conn.CreateTable<NewsFeeds>();

                    conn.CreateTable<ApplicationInfo>();

                    conn.CreateTable<AllEvents>();

                    conn.CreateTable<EventAdvertisements>();

                    conn.CreateTable<MenuEvents>();

                    conn.CreateTable<ParticipantInfo>();

                    conn.CreateTable<Interests>();

                    conn.CreateTable<NewsRSSFeeds>();

                    conn.CreateTable<Programs>();

                    conn.CreateTable<Models.ProgramTrack>();

                    conn.CreateTable<Models.ProgramTags>();

                    conn.CreateTable<Models.ProgramCustomCategories>();

                    conn.CreateTable<ProgramMedia>();

                    conn.CreateTable<CustomCategories>();

                    conn.CreateTable<CustomCategoryMedias>();

                    conn.CreateTable<LinkedPrograms>();

                    conn.CreateTable<Utility>();

                    conn.CreateTable<Dialogue>();

                    conn.CreateTable<NotificationOptions>();

                    conn.CreateTable<Participants>();

                    conn.CreateTable<Brand>();

                    conn.CreateTable<BrandOptions>();

                    conn.CreateTable<ParticipantInterest>();

                    conn.CreateTable<Notes>();

                    conn.CreateTable<ImageArchive>();

                    conn.CreateTable<EvaluationQuestion>();

                    conn.CreateTable<ApplicationInstanceTags>();

                    conn.CreateTable<EvaluationQuestionAnswer>();

                    conn.CreateTable<PinnedFolder>();

                    conn.CreateTable<MyTicket>();

                    conn.CreateTable<UsageData>();

                    conn.CreateTable<ChatMessage>();

                    conn.CreateTable<ChatParticipant>();

                    conn.CreateTable<RecentActivityCount>();

                    conn.CreateTable<MyInformation>();
                    
                    conn.CreateTable<LeaderboardParticipant>();

                    conn.CreateTable<EventGamificationRule>();

                    conn.CreateTable<MyGamificationRank>();

                    conn.CreateTable<EventLeaderboard>();

                    conn.CreateTable<ParticipantGamificationPoint>();

                    conn.CreateTable<ProgramQuestion>();

                    conn.CreateTable<ProgramQuestionOption>();

                    conn.CreateTable<ProgramQuestionResponse>();

                    conn.CreateTable<LiveStreaming>();

                    conn.CreateTable<ScaleStatementDimensions>();

                    conn.CreateTable<UserStateStore>();

                    conn.CreateTable<VirtualMeetingDetails>();

                    conn.CreateTable<VODDetails>();

                    // Full-text search tables are added after the regular tables in the same
                    // connection.
                    SQLClient.CreateFTSTables(conn);
                }
            }
            else
            {
                try
                {
                    //copy old database file to new database file
                    string oldAppShmFilePath = currentVersion.FileAndPath + "-shm";
                    // In SQLite WAL mode, committed pages may still sit in the -wal file, so the
                    // -shm and -wal files move with the main file to keep their contents.
                    string newAppShmFilePath = dbPath + "-shm";
                    if (File.Exists(oldAppShmFilePath))
                    {
                        File.Copy(oldAppShmFilePath, newAppShmFilePath, true);
                        File.Delete(oldAppShmFilePath);
                    }

                    string oldAppWalFilePath = currentVersion.FileAndPath + "-wal";
                    string newAppWalFilePath = dbPath + "-wal";
                    if (File.Exists(oldAppWalFilePath))
                    {
                        File.Copy(oldAppWalFilePath, newAppWalFilePath, true);
                        File.Delete(oldAppWalFilePath);
                    }

                    // Overwrites any file already at the new name. For example, a version 34 file
                    // is moved to EventApp_35_7.sqlite.
                    File.Copy(currentVersion.FileAndPath, dbPath, true);
                    File.Delete(currentVersion.FileAndPath);

                    //set the flag to sync the data
                    DBFactory.IsDBVersionChanged = true;
                }
                catch (Exception e)
                {
                    Logger.PrintConsoleMessage(e.ToString());
                    // The flag is set even when the copy failed, so a resync still happens after a
                    // partial move.
                    DBFactory.IsDBVersionChanged = true;
                }

                //refresh menu cache
                DateTimeFormatInfo fmt = new CultureInfo("en-US").DateTimeFormat;
                // Stores the current time in the "f" pattern under en-US formatting, so the saved
                // string reads the same whatever the device culture is.
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AndroidSecureStorage.GetInstance().SetString(
                    AndroidSecureStorage.GetFormattedAppString(appId, "LastRefreshMenuTime"),
                        DateTime.Now.ToString("f", fmt)
                );

                //the database need to be changed
                var versionUpdateChainParts = DBUpgradeUtility.GetUpgradeChainParts(currentVersion.Version);

                // Each chain part is applied to the moved file at dbPath, in the order returned
                // for the old version.
                for (int i = 0; i < versionUpdateChainParts.Count; i++)
                    versionUpdateChainParts[i].Execute(dbPath);
            }
        }

        

        /// <summary>
        /// Builds the path from the given appId and the current DBVersion, so files left from other
        /// versions are not touched. Any exception is only logged, and a throw skips the deletes
        /// and disposals after it.
        /// </summary>
        public static void DeleteDatabaseFile(string appId)
        {
            try
            {
                string db_file = $"EventApp_{DBVersion}_{appId}.sqlite";
                var dbFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), db_file);
                File.Delete(dbFilePath);
                //also delete .shm and .wal files
                string shmFilePath = dbFilePath + "-shm";
                if (File.Exists(shmFilePath))
                {
                    File.Delete(shmFilePath);
                }

                string walFilePath = dbFilePath + "-wal";
                if (File.Exists(walFilePath))
                {
                    File.Delete(walFilePath);
                }
                //dispose sql client
                SQLClient.DisposeSQLClient(false);
                // Both clients are disposed after the files are gone, so connections to the
                // deleted file are not reused.
                ChatSQLClient.DisposeSQLClient(false);
            }
            catch (Exception ex) {
                Logger.PrintConsoleMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Uses db_file as it stands, so the result depends on whether Database() has refreshed it
        /// for the current app id.
        /// </summary>
        public static bool IsDBExists()
        {
            return File.Exists(dbPath);
        }

    }

    /// <summary>
    /// Delegates to the SQLClient singleton, which reads the participant record from the database
    /// this factory manages.
    /// </summary>
    public class DBManager : IDBManager
    {
        public ParticipantInfo GetMyInfo()
        {
            return SQLClient.getInstance().GetParticipantInformation();
        }
    }
}
