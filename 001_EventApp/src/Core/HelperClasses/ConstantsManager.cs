namespace EventApp.Core.HelperClasses
{
    // The settings of the messaging (chat) service of the app.
    public class ConstantsManager
    {
        private const string FirebaseApiKey = "YOUR_FIREBASE_API_KEY";
        private static readonly string FirebaseBaseUrl = System.Environment.GetEnvironmentVariable("EVENTAPP_SERVER") is string server ? server + "/firebase" : "https://renledex-chat.firebaseio.example";

        public string GetFirebaseApiKey()
        {
            return FirebaseApiKey;
        }

        public string GetFirebaseBaseUrl()
        {
            return FirebaseBaseUrl;
        }

        public string GetBaseUri()
        {
            return APIClient.BaseUrl;
        }

        public string GetAppId()
        {
            return Utils.SetAppId();
        }
    }
}
