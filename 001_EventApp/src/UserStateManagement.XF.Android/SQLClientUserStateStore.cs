using System.Linq;
using EventApp.Core.Model;

namespace EventApp
{
    public partial class SQLClient
    {
        internal UserStateStore GetUserStateStore(int eventId)
        {
            lock (conn)
            {
                return conn.Table<UserStateStore>().Where(x => x.eventid == eventId).FirstOrDefault();
            }
        }
    }
}
