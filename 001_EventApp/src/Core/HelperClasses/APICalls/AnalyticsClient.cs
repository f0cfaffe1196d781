/*
 * Records app usage events into a local SQL store and later uploads them in batches to an
 * analytics endpoint. Callers get the shared object through Instance and must call Init with a
 * nonzero app id and a non-empty base URL first. Until both are set, every tracking and push
 * method silently does nothing. Each Track method builds one UsageData row with an action, a type,
 * an item id, the caller's auth value and the current UTC time, then passes it to
 * SQLClient.SaveUsageData. PushData drains those saved rows: it fetches a batch, posts it, deletes
 * the posted ids and repeats.
 */
using EventApp.Core.Model;
using RenleDex.Forms.Interfaces;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses.APICalls
{
    public class AnalyticsClient : IAnalyticsClient
    {
        /// <summary>
        /// Shared object returned by Instance, and also the source the constructor copies its
        /// settings from.
        /// </summary>
        private static AnalyticsClient instance;
        private string _baseUrl = null;
        private int _appId = 0;

        /// <summary>
        /// A directly constructed client copies the shared object's URL and app id as they are at
        /// construction time, so later Init calls on either object do not reach the other. If no
        /// shared object exists yet, both fields keep their defaults and tracking stays disabled
        /// until Init.
        /// </summary>
        public AnalyticsClient()
        {
            if (instance != null)
            {
                _baseUrl = instance._baseUrl;
                _appId = instance._appId;
            }
        }

        /// <summary>
        /// Created on first access, when no earlier instance exists, so the new object starts
        /// unconfigured and needs Init before it records anything.
        /// </summary>
        public static AnalyticsClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AnalyticsClient();
                }
                return instance;
            }
        }

        /// <summary>
        /// Tracking and pushing work only when appId is not 0 and baseUrl is not null or empty.
        /// Passing 0 or an empty URL turns every method back into a no-op.
        /// </summary>
        public void Init(int appId, string baseUrl)
        {
            _baseUrl = baseUrl;
            _appId = appId;
        }

        /// <summary>
        /// Uploads queued rows until the store reports none left. Rows are deleted only after their
        /// batch gets a success status. A failed request or a non-success status makes
        /// EnsureSuccessStatusCode throw, which ends the loop through the catch. The failed batch
        /// and any later rows stay stored for the next call.
        /// </summary>
        internal async Task PushData()
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    string getAllUsageDataUrl = _baseUrl + "/Analytics/ReportUsageData";
                    // One HttpClient is reused for every batch within this call.
                    var client = new HttpClient();

                    // The returned object carries both the payload rows (UsageData) and their
                    // store ids (Ids); the loop ends when this returns null.
                    var usageData = SQLClient.getInstance().Fetch50UsageData();
                    while (usageData != null)
                    {
                        // Only the payload list is serialized, so the store ids used for deletion
                        // are not part of the request body.
                        var content = new StringContent(JsonConvert.SerializeObject(usageData.UsageData));
                        content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        var httpResponse = await client.PostAsync(getAllUsageDataUrl, content).ConfigureAwait(false);
                        // The response text is not used further; what matters is that a
                        // non-success status throws here, before the delete below runs.
                        var response = await httpResponse.EnsureSuccessStatusCode().Content.ReadAsStringAsync().ConfigureAwait(false);

                        // Removes the rows the server just accepted, then asks the store for the
                        // next batch.
                        SQLClient.getInstance().RemoveUsageData(usageData.Ids);
                        usageData = SQLClient.getInstance().Fetch50UsageData();
                    }
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Push usage data Error : " + ex);
                }
            }
        }

        /// <summary>
        /// ItemId is the fixed text "not logged", so User rows carry no item identifier; the auth
        /// value is stored as given.
        /// </summary>
        public void TrackUserCreation(string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "Create";
                    usageData.AppId = _appId;
                    usageData.ItemId = "not logged";
                    usageData.Auth = auth;
                    usageData.Type = "User";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track user creation Error : " + ex);
                }
            }
        }

        /// <summary>
        /// Same record as TrackUserCreation, with action Update instead of Create.
        /// </summary>
        public void TrackUserUpdate(string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "Update";
                    usageData.AppId = _appId;
                    usageData.ItemId = "not logged";
                    usageData.Auth = auth;
                    usageData.Type = "User";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track user update Error : " + ex);
                }
            }
        }

        /// <summary>
        /// The numeric id is stored as its decimal string, for example 57 becomes "57".
        /// </summary>
        public void TrackProgramView(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "View";
                    usageData.AppId = _appId;
                    usageData.ItemId = programId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "Program";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track program view Error : " + ex);
                }
            }
        }

        /// <summary>
        /// Type Information separates these rows from program and participant views, which share
        /// the View action.
        /// </summary>
        public void TrackInfoView(int infoId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "View";
                    usageData.AppId = _appId;
                    usageData.ItemId = infoId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "Information";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track info view Error : " + ex);
                }
            }
        }

        public void TrackParticipantView(int participant, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "View";
                    usageData.AppId = _appId;
                    usageData.ItemId = participant.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "Participant";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track participant view Error : " + ex);
                }
            }
        }

        /// <summary>
        /// The type parameter defaults to Dialogue, so callers can record other screens under their
        /// own type name while the action stays View.
        /// </summary>
        public void TrackDialogueView(int dialogueId, string auth, string type = "Dialogue")
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "View";
                    usageData.AppId = _appId;
                    usageData.ItemId = dialogueId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = type;
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track dialogue view Error : " + ex);
                }
            }
        }

        /// <summary>
        /// ItemId holds the id of the event being switched to, not the one being left.
        /// </summary>
        public void TrackChangeEvent(int neweventId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "Change";
                    usageData.AppId = _appId;
                    usageData.ItemId = neweventId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "Event";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track change event Error : " + ex);
                }
            }
        }

        /// <summary>
        /// Pairs with TrackRemoveFromMyProgram: both use type Program and differ only in action.
        /// </summary>
        public void TrackAddToMyProgram(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "AddToMyProgram";
                    usageData.AppId = _appId;
                    usageData.ItemId = programId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "Program";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track add to my program Error : " + ex);
                }
            }
        }

        public void TrackRemoveFromMyProgram(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "RemoveFromMyProgram";
                    usageData.AppId = _appId;
                    usageData.ItemId = programId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "Program";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track remove to my program Error : " + ex);
                }
            }
        }

        /// <summary>
        /// Parameter order here is auth first, then eventId, unlike the program trackers; ItemId is
        /// the event id.
        /// </summary>
        public void TrackActivityFeedLoading(string auth, int eventId)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "Loading";
                    usageData.AppId = _appId;
                    usageData.ItemId = eventId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "ActivityFeed";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track activity feed view Error : " + ex);
                }
            }
        }

        /// <summary>
        /// ItemId joins the event id and post id with a pipe. For example, eventId 12 and postId
        /// "a7" give "12|a7", and a null postId gives "12|".
        /// </summary>
        public void TrackOpeningPost(string auth, int eventId, string postId)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "View";
                    usageData.AppId = _appId;
                    usageData.ItemId = eventId.ToString() + "|" + postId;
                    usageData.Auth = auth;
                    usageData.Type = "ActivityFeed";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track activity feed view Error : " + ex);
                }
            }
        }

        /// <summary>
        /// The only asynchronous tracker: the row is built and saved on a thread-pool task. An
        /// exception thrown inside that task is rethrown by the await and caught below.
        /// </summary>
        public async Task TrackViewAppear(string type, int eventId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        var usageData = new UsageData();
                        usageData.Action = "List";
                        usageData.AppId = _appId;
                        usageData.ItemId = eventId.ToString();
                        usageData.Auth = auth;
                        usageData.Type = type;
                        usageData.DateTimeUtc = DateTime.UtcNow;

                        SQLClient.getInstance().SaveUsageData(usageData);
                    });
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track TrackViewAppear Error : " + ex);
                }
            }
        }

        /// <summary>
        /// The action parameter defaults to VirtualMeetings, the same text as the fixed type, so
        /// callers can vary the action while the type stays VirtualMeetings.
        /// </summary>
        public void TrackVirtualMeetingClick(int programId, string auth, string action = "VirtualMeetings")
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = action;
                    usageData.AppId = _appId;
                    usageData.ItemId = programId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "VirtualMeetings";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Track Virtual meeting click Error : " + ex);
                }
            }
        }

        /// <summary>
        /// This method and TrackProgramQuestionClick report failures through Console.WriteLine with
        /// only the exception message, instead of through Logger.
        /// </summary>
        public void TrackEvaluationQuestionClick(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "EvaluationQuestion";
                    usageData.AppId = _appId;
                    usageData.ItemId = programId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "Program";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Error in Class Analytics Client, TrackEvaluationQuestionClick " + ex.Message);
                }
            }
        }

        public void TrackProgramQuestionClick(int programId, string auth)
        {
            if (!string.IsNullOrEmpty(_baseUrl) && _appId != 0)
            {
                try
                {
                    var usageData = new UsageData();
                    usageData.Action = "ProgramQuestion";
                    usageData.AppId = _appId;
                    usageData.ItemId = programId.ToString();
                    usageData.Auth = auth;
                    usageData.Type = "Program";
                    usageData.DateTimeUtc = DateTime.UtcNow;

                    SQLClient.getInstance().SaveUsageData(usageData);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Error in Class Analytics Client, TrackProgramQuestionClick " + ex.Message);
                }
            }
        }
    }
}
