/*
 * One step of a database version update, run on the database file path.
 */
namespace RenleDex.LauncherLib.DB
{
    interface IDBVersionUpdateChainPart
    {
        void Execute(string dbPath);
    }
}
