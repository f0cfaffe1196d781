using UserStateManagement.Standard.Interfaces;

namespace UserStateManagement.Standard.Model
{
    public class StateManagerParams
    {
        public IUserStateLocalDb LocalDb { get; private set; }
        public string BaseUrl { get; private set; }
        public string ApiKey { get; private set; }

        public StateManagerParams(IUserStateLocalDb localDb, string baseUrl, string apiKey)
        {
            LocalDb = localDb;
            BaseUrl = baseUrl;
            ApiKey = apiKey;
        }
    }
}
