/*
 * Declares one internal step that runs against a given database path.
 */
namespace EventApp.Core.HelperClasses
{
    interface IDBVersionUpdateChainPart
    {
        void Execute(string dbPath);
    }
}
