using EventApp.Core.HelperClasses.UserStateAPI;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;

namespace EventApp.HelperClasses
{
    // The app's one user-state manager, on the device's database and the user-state service.
    public static class UserStateManager
    {
        private static IUserStateManagement instance;

        public static IUserStateManagement GetInstance()
        {
            if (instance == null)
                instance = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_STATE_API_KEY"));

            return instance;
        }
    }
}
