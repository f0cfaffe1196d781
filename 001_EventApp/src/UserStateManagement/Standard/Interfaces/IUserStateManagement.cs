using System.Threading.Tasks;

namespace UserStateManagement.Standard.Interfaces
{
    // Keeps the user's state of an event (my programs, answers, favourite participants, notes) in step between
    // the device's database and the user-state service.
    public interface IUserStateManagement
    {
        Task GetStateEntityFromServer(string authToken, int eventId);

        Task PostStateEntityToServer(string authToken, int eventId);
    }
}
