using System.Threading.Tasks;
using UserStateManagement.Standard.Model;

namespace UserStateManagement.Standard.Interfaces
{
    // The device's side of the user's state: where StateManager reads and writes it.
    public interface IUserStateLocalDb
    {
        Task<string> GetLastModifiedDate(int eventId);

        Task<int> GetPollingTimeInterval(int eventId);

        Task<EventUserStateActivityExtension> ReadUserStateFromDB(int eventId);

        Task UpdateUserStateGuid(string guid, int eventId);

        Task WriteUserStateToDB(EventUserStateResponse eventUserStateResponse, int eventId);
    }
}
