/*
 * Wraps the server's Messaging endpoints for chat: fetching a Firebase token, posting a message,
 * and blocking, unblocking or listing blocked participants. The base URL comes from the
 * EVENTAPP_SERVER environment variable, or a built-in default when that is unset, and Init can
 * replace it later. Each call creates its own HttpClient and posts either a form-encoded body or
 * JSON. It reads the reply without checking the status code, then either deserializes it into a
 * response model or picks fields out of it as a JObject.
 */
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses.APICalls
{
    public class ChatAPIClient : IChatAPIClient
    {
        private static ChatAPIClient instance;
        private string _baseUrl;

        /// <summary>
        /// GetEnvironmentVariable returns null when the variable is unset, and that is when the
        /// fallback is used.
        /// </summary>
        public ChatAPIClient()
        {
            _baseUrl = System.Environment.GetEnvironmentVariable("EVENTAPP_SERVER") ?? "https://api.events.example";
        }

        public static ChatAPIClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ChatAPIClient();
                }
                return instance;
            }
        }

        /// <summary>
        /// Replaces whichever URL the constructor chose; every later call on this object uses the
        /// new value.
        /// </summary>
        public void Init(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Sends auth as a form field and deserializes the reply body into
        /// FirebaseTokenResponseModel without looking at the HTTP status.
        /// </summary>
        public async Task<FirebaseTokenResponseModel> GetUserFirebaseToken(string authToken)
        {
            var client = new HttpClient();
            var content = new StringContent("auth=" + authToken);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            var response = await (await client.PostAsync(_baseUrl + "/Messaging/GetUserToken", content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<FirebaseTokenResponseModel>(response);
        }

        public async Task<BaseResponseModel> PostChatMessage(string authToken, ChatMessageDTO chatMessageDTO)
        {
            // Unlike the form-encoded calls, auth travels in the query string here while the
            // message goes in the JSON body.
            var clientUrl = string.Format("{0}/Messaging/PostChatMessage?auth={1}", _baseUrl, authToken);
            // Wrapping the message in an anonymous object makes the body a JSON object with one
            // chatMessageDTO property holding the message, rather than the message fields at the
            // top level.
            var content = new StringContent(JsonConvert.SerializeObject(new { chatMessageDTO }));
            var client = new HttpClient();
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await (await client.PostAsync(clientUrl, content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            // A reply that is not a JSON object makes JObject.Parse throw, and that exception
            // reaches the caller.
            JObject jsonObject = JObject.Parse(response);

            // A missing Success field counts as failure, and the server's Reason text becomes
            // ErrorMessage, or null when absent.
            return new BaseResponseModel()
            {
                Success = (jsonObject["Success"] != null) ? (bool)jsonObject["Success"] : false,
                ErrorMessage = (jsonObject["Reason"] != null) ? jsonObject["Reason"].ToString() : null
            };
        }

        public async Task<BaseResponseModel> BlockParticipant(string authToken, int participantId)
        {
            var client = new HttpClient();
            // Example body for participant 42: auth=TOKEN&participantId=42.
            var content = new StringContent("auth=" + authToken + "&participantId=" + participantId);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            var response = await (await client.PostAsync(_baseUrl + "/Messaging/BlockParticipant", content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject jsonObject = JObject.Parse(response);

            return new BaseResponseModel()
            {
                Success = (jsonObject["Success"] != null) ? (bool)jsonObject["Success"] : false
            };
        }

        public async Task<BaseResponseModel> UnblockParticipant(string authToken, int participantId)
        {
            var client = new HttpClient();
            var content = new StringContent("auth=" + authToken + "&participantId=" + participantId);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            var response = await (await client.PostAsync(_baseUrl + "/Messaging/UnblockParticipant", content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject jsonObject = JObject.Parse(response);

            return new BaseResponseModel()
            {
                Success = (jsonObject["Success"] != null) ? (bool)jsonObject["Success"] : false
            };
        }

        /// <summary>
        /// Only auth is posted; the blocked list comes entirely from the deserialized reply.
        /// </summary>
        public async Task<ChatBlockedParticipantsResponse> ListBlockedParticipants(string authToken, int participantId)
        {
            var client = new HttpClient();
            var content = new StringContent("auth=" + authToken);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            var response = await (await client.PostAsync(_baseUrl + "/Messaging/ListBlockedParticipants", content).ConfigureAwait(false)).Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<ChatBlockedParticipantsResponse>(response);
        }
    }
}
