using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Models;
using Newtonsoft.Json;

namespace RenleDex.ChatLib
{
    public class ChatSettings
    {
        public string FirebaseApiKey { get; set; }
        public string AppId { get; set; }
        public string FirebaseBaseUrl { get; set; }
        public string RenleDexBaseUrl { get; set; }
        public string UserId { get; set; }
    }

    public class ChatMessageEventArgs : EventArgs
    {
        public string Key { get; set; }
        public ChatMessage Message { get; set; }
    }

    // The app's side of the messaging service's database: with a token that the event platform gives the signed-in
    // participant, it reads the participant's messages ({FirebaseBaseUrl}/messages?auth=&after=<key>, in key order),
    // keeps watching for new ones (raising NewMessage), and reads the event's activity feed
    // ({FirebaseBaseUrl}/feed?auth=&take=&startAtKey=<key>, newest first, older than the key).
    public class ChatFacade
    {
        private const int PollingIntervalMilliseconds = 5000;

        private readonly ChatSettings settings;
        private string authToken;
        private string chatToken;
        private string lastMessageKey;

        public event EventHandler<ChatMessageEventArgs> NewMessage;

        public string RefreshToken { get; set; }
        public string ClientGuid { get; set; }
        public List<ChatMessage> result = new List<ChatMessage>();
        public ObservableCollection<ActivityFeedModel> feedResult = new ObservableCollection<ActivityFeedModel>();
        public IDisposable IncUnsubscriber;

        public ChatFacade(ChatSettings settings)
        {
            this.settings = settings;
        }

        // Signs in to the messaging service, reads the messages after lastKey into result and starts watching for
        // new ones. False when the service cannot be reached or refuses the participant.
        public async Task<bool> InitChat(string authToken, string lastKey)
        {
            try
            {
                this.authToken = authToken;
                if (string.IsNullOrWhiteSpace(ClientGuid))
                    ClientGuid = Guid.NewGuid().ToString();

                if (!await GetToken().ConfigureAwait(false))
                    return false;

                result = await ReadMessages(lastKey).ConfigureAwait(false);
                lastMessageKey = result.Count > 0 ? result[result.Count - 1].Key : lastKey;

                IncUnsubscriber?.Dispose();
                IncUnsubscriber = new Timer(state => PollNewMessages(), null, PollingIntervalMilliseconds, PollingIntervalMilliseconds);
                return true;
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("InitChat Error : " + ex?.Message);
                return false;
            }
        }

        // The messaging token expires: take a new one and go on from lastKey.
        public async Task GetNewToken(string lastKey)
        {
            if (!string.IsNullOrEmpty(lastKey))
                lastMessageKey = lastKey;
            await GetToken().ConfigureAwait(false);
        }

        // "take" posts of the event's feed, older than startAtKey (the newest when it is empty); newestMessageId is the
        // key to read on from.
        public List<ActivityFeedModel> ReadObject(int appId, int take, string startAtKey, int eventId, out string newestMessageId)
        {
            newestMessageId = startAtKey;
            string url = settings.FirebaseBaseUrl + "/feed?auth=" + WebUtility.UrlEncode(chatToken) + "&appId=" + appId + "&eventId=" + eventId
                + "&take=" + take + "&startAtKey=" + WebUtility.UrlEncode(startAtKey ?? string.Empty);
            var posts = JsonConvert.DeserializeObject<List<ActivityFeedModel>>(Get(url).Result) ?? new List<ActivityFeedModel>();

            if (string.IsNullOrEmpty(startAtKey))
                feedResult.Clear();
            foreach (var post in posts)
                feedResult.Add(post);

            if (posts.Count > 0)
                newestMessageId = posts[posts.Count - 1].FirebaseId;
            return posts;
        }

        private async Task<bool> GetToken()
        {
            var tokenResponse = await ChatAPIClient.Instance.GetUserFirebaseToken(authToken).ConfigureAwait(false);
            if (tokenResponse == null || string.IsNullOrEmpty(tokenResponse.Token))
                return false;

            chatToken = tokenResponse.Token;
            RefreshToken = tokenResponse.Token;
            return true;
        }

        private async Task<List<ChatMessage>> ReadMessages(string afterKey)
        {
            string url = settings.FirebaseBaseUrl + "/messages?auth=" + WebUtility.UrlEncode(chatToken) + "&appId=" + WebUtility.UrlEncode(settings.AppId)
                + "&after=" + WebUtility.UrlEncode(afterKey ?? string.Empty);
            string response = await Get(url).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<List<ChatMessage>>(response) ?? new List<ChatMessage>();
        }

        private void PollNewMessages()
        {
            try
            {
                var messages = ReadMessages(lastMessageKey).Result;
                foreach (var message in messages)
                {
                    lastMessageKey = message.Key;
                    NewMessage?.Invoke(this, new ChatMessageEventArgs { Key = message.Key, Message = message });
                }
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("Chat messages Error : " + ex?.Message);
            }
        }

        private async Task<string> Get(string url)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(url).ConfigureAwait(false);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new UnauthorizedAccessException("The messaging service refused the token");
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
