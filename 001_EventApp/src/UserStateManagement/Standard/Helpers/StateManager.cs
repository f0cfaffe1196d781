using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;

namespace UserStateManagement.Standard.Helpers
{
    // Talks to the user-state service:
    //   GET  {BaseUrl}api/EventUserState?auth=..&eventId=..&lastModified=..  answers an EventUserStateResponse
    //        (IsUpdated false when nothing changed since lastModified);
    //   POST {BaseUrl}api/EventUserState?auth=..&eventId=..  with the device's state (EventUserStateActivityExtension)
    //        as JSON, answers the stored state (its Id, LastModified) as an EventUserStateResponse.
    // The service's key goes in the "Ocp-Apim-Subscription-Key" header.
    public class StateManager : IUserStateManagement
    {
        private static readonly Dictionary<int, DateTime> lastFetched = new Dictionary<int, DateTime>();
        private static readonly object lockObj = new object();

        private readonly StateManagerParams stateManagerParams;

        public StateManager(StateManagerParams stateManagerParams)
        {
            this.stateManagerParams = stateManagerParams;
        }

        public async Task GetStateEntityFromServer(string authToken, int eventId)
        {
            try
            {
                if (string.IsNullOrEmpty(authToken) || eventId <= 0)
                    return;

                // the service says how often it may be asked again
                int pollingSeconds = await stateManagerParams.LocalDb.GetPollingTimeInterval(eventId);
                lock (lockObj)
                {
                    DateTime last;
                    if (pollingSeconds > 0 && lastFetched.TryGetValue(eventId, out last)
                        && (DateTime.UtcNow - last).TotalSeconds < pollingSeconds)
                        return;
                    lastFetched[eventId] = DateTime.UtcNow;
                }

                string lastModified = await stateManagerParams.LocalDb.GetLastModifiedDate(eventId);
                string url = StateUrl(authToken, eventId) + "&lastModified=" + WebUtility.UrlEncode(lastModified ?? string.Empty);

                using (var client = CreateClient())
                {
                    string response = await client.GetStringAsync(url).ConfigureAwait(false);
                    var eventUserStateResponse = JsonConvert.DeserializeObject<EventUserStateResponse>(response);
                    if (eventUserStateResponse != null)
                    {
                        await stateManagerParams.LocalDb.WriteUserStateToDB(eventUserStateResponse, eventId);
                    }
                }
            }
            catch (Exception ex)
            {
                EventApp.Core.HelperClasses.Logger.PrintErrorMessage("GetStateEntityFromServer Error : " + ex?.Message);
            }
        }

        public async Task PostStateEntityToServer(string authToken, int eventId)
        {
            try
            {
                if (string.IsNullOrEmpty(authToken) || eventId <= 0)
                    return;

                var eventUserState = await stateManagerParams.LocalDb.ReadUserStateFromDB(eventId);
                if (eventUserState == null)
                    return;

                var content = new StringContent(JsonConvert.SerializeObject(eventUserState), Encoding.UTF8, "application/json");
                using (var client = CreateClient())
                {
                    var httpResponse = await client.PostAsync(StateUrl(authToken, eventId), content).ConfigureAwait(false);
                    string response = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!httpResponse.IsSuccessStatusCode)
                        return;

                    var eventUserStateResponse = JsonConvert.DeserializeObject<EventUserStateResponse>(response);
                    if (eventUserStateResponse != null && eventUserStateResponse.EventUserStateObject != null)
                    {
                        await stateManagerParams.LocalDb.UpdateUserStateGuid(eventUserStateResponse.EventUserStateObject.Id, eventId);
                        // the device's state is now the stored one: keep its date, change nothing else
                        eventUserStateResponse.IsUpdated = false;
                        await stateManagerParams.LocalDb.WriteUserStateToDB(eventUserStateResponse, eventId);
                    }
                }
            }
            catch (Exception ex)
            {
                EventApp.Core.HelperClasses.Logger.PrintErrorMessage("PostStateEntityToServer Error : " + ex?.Message);
            }
        }

        private string StateUrl(string authToken, int eventId)
        {
            string baseUrl = (stateManagerParams.BaseUrl ?? string.Empty).TrimEnd('/');
            return baseUrl + "/api/EventUserState?auth=" + WebUtility.UrlEncode(authToken) + "&eventId=" + eventId;
        }

        private HttpClient CreateClient()
        {
            var client = new HttpClient();
            if (!string.IsNullOrEmpty(stateManagerParams.ApiKey))
                client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", stateManagerParams.ApiKey);
            return client;
        }
    }
}
