/*
 * Wraps the activity feed calls for the current app: each public method reads the current app id
 * from AndroidSecureStorage, uses it to look up the per-app auth token, and then either sends its
 * own HTTP request to the ActivityFeed endpoints under BaseUrl or hands the token to the APIClient
 * singleton. Creating a post builds a multipart form, and fetching one feed maps the JSON fields
 * into an ActivityFeedModel by hand. LoadPosts pages through feeds with ChatHelperDroid, using a
 * last-message id cursor kept per app in secure storage. Most local failures are logged and turned
 * into a null result rather than thrown.
 */
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace EventApp.Core.HelperClasses.APICalls
{
    /// <summary>
    /// Feed operations behind IFeedClient; callers reach the shared object through getInstance,
    /// though the class has no private constructor.
    /// </summary>
    class FeedClient : IFeedClient
    {
        static bool isFeedInitialized;
        /// <summary>
        /// Created on the first getInstance call and reused after that.
        /// </summary>
        private static FeedClient Instance;
        /// <summary>
        /// Read once when the class is first used: the EVENTAPP_SERVER environment variable wins,
        /// otherwise the fixed host is used for every request URL below.
        /// </summary>
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("EVENTAPP_SERVER") ?? "https://manage.eventhost.example";
        /// <summary>
        /// Lazy check-then-create; every call after the first returns the same object.
        /// </summary>
        public static FeedClient getInstance()
        {
            if (Instance == null)
            {
                Instance = new FeedClient();
            }
            return Instance;
        }

        /// <summary>
        /// Returns null when the response body is empty or anything in the try block throws;
        /// otherwise returns a model built from the server's error flags.
        /// </summary>
        public async Task<BaseResponseModel> CreateActivityFeedPost(FeedPost feedPost)
        {
            string Auth = string.Empty;

            // The app id scopes every storage key, so the token read next belongs to the currently
            // selected app.
            int AppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            Auth = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, 
                AndroidSecureStorage.AuthToken)).Result;

            BaseResponseModel baseResponse = null;
            try
            {
                var multipartformdataContent = new MultipartFormDataContent();

                // The photo part is added only for a non-empty byte array; it gets a random GUID
                // file name with a .jpeg extension under the form field "photo".
                if (feedPost.Photo != null && feedPost.Photo.Length > 0)
                {
                    var imageContent = new ByteArrayContent(feedPost.Photo);
                    imageContent.Headers.ContentDisposition =
                        new ContentDispositionHeaderValue("form-data") { FileName = Guid.NewGuid().ToString() + ".jpeg", Name = "photo" };
                    imageContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                    multipartformdataContent.Add(imageContent);
                }


                // postType and id are always sent; the comment field is left out entirely when it
                // is null or empty.
                multipartformdataContent.Add(new StringContent(feedPost.PostType), "postType");
                multipartformdataContent.Add(new StringContent(feedPost.Id.ToString()), "id");
               
                if (!string.IsNullOrEmpty(feedPost.Comment))
                {
                    multipartformdataContent.Add(new StringContent(feedPost.Comment), "comment");
                }
               

                using (HttpClient client = new HttpClient())
                {
                    // The auth token travels as the auth query parameter, not as a header.
                    string apiName = string.Format("{0}/ActivityFeed/CreateOrUpdateActivityFeedPostV1?auth={1}", BaseUrl, Auth);
                    var response = await client.PostAsync(apiName, multipartformdataContent).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (!string.IsNullOrEmpty(response))
                    {
                        JObject json = JObject.Parse(response);
                        // Success is the inverse of ErrorOccured: true gives false, false gives
                        // true, and a missing ErrorOccured gives false; a missing ErrorMessage
                        // gives null.
                        baseResponse = new BaseResponseModel()
                        {
                            Success = json["ErrorOccured"] != null ? !(bool)json["ErrorOccured"] : false,
                            ErrorMessage = json["ErrorMessage"] != null ? json["ErrorMessage"].ToString() : null
                        };
                    }

                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the caller sees a null result.
                Logger.PrintErrorMessage("Error creating in post : " + ex.Message);
            }
            return baseResponse;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or observe its exceptions; the
        /// participants come from APIClient and nothing is returned here.
        /// </summary>
        public async void LoadParticipants()
        {
            int AppId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
           
            string apiToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.AuthToken)).Result;
            // The global event id is stored as a string and converted to an int for the call
            // below.
            string CurrentEventGlobalEventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.GlobalEventId)).Result;
            await APIClient.getInstance().GetParticipants(apiToken, Convert.ToInt32(CurrentEventGlobalEventId));

        }

        /// <summary>
        /// Synchronous: it blocks on each storage task with Result. It returns null when
        /// ReceiveFeeds yields null or any step throws.
        /// </summary>
        public ObservableCollection<ActivityFeedModel> LoadPosts(bool reload)
        {
            try
            {
                int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                // On reload the stored cursor is cleared before it is read, so ReceiveFeeds is
                // given an empty last message id.
                if (reload)
                {
                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.LastMessageId), string.Empty);
                }

                var LastMessageId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.LastMessageId)).Result;
                string fetchedMsgId;


                string GlobalEventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.GlobalEventId)).Result;
                // Requests 10 feeds after LastMessageId; fetchedMsgId comes back as the cursor for
                // the next page.
                var list = ChatHelperDroid.ReceiveFeeds(10, LastMessageId, Convert.ToInt32(GlobalEventId), out fetchedMsgId);
                // The new cursor is saved even when the list is null, so the next LoadPosts(false)
                // continues from whatever ReceiveFeeds reported.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.LastMessageId), fetchedMsgId);
                return list != null ? new ObservableCollection<ActivityFeedModel>(list) : null;
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        /// <summary>
        /// Like the comment and delete methods below, it only resolves the token for the current
        /// app and forwards it with the arguments to the matching APIClient method.
        /// </summary>
        public async Task<ResponseModel> LikeUnlikePost(string activityFeedId, bool isLike)
        {
            int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string auth = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.AuthToken));
            return await APIClient.getInstance().LikeUnlikePost(auth, activityFeedId, isLike);
        }

        public async Task<ResponseModel> PostComments(string activityFeedId, string commentType, string commentText)
        {
            int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string auth = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.AuthToken));
            return await APIClient.getInstance().PostComments(auth, activityFeedId, commentType, commentText);
        }
        public async Task<ResponseModel> UpdateComments(string commentId, string commentType, string commentText)
        {
            int AppId =  AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string auth = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.AuthToken));
            return await APIClient.getInstance().UpdateComments(auth, commentId, commentType, commentText);
        }
        public async Task<ResponseModel> DeleteComments(string commentId)
        {
            int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string auth = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.AuthToken));
            return await APIClient.getInstance().DeleteComments(auth, commentId);
        }

        public async Task<ResponseModel> DeleteFeedPost(string feedId)
        {
            int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string auth = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.AuthToken));
            return await APIClient.getInstance().DeleteFeedPost(auth, feedId);
        }

        /// <summary>
        /// Returns the interaction list, or null when the list is missing or empty or when any step
        /// throws, including a null deserialization result.
        /// </summary>
        public async Task<List<RecentActivityModel>> GetFeedInteractions()
        {
            string Auth = string.Empty;
            int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            Auth = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId,
                AndroidSecureStorage.AuthToken));
            try
            {
                HttpClient client = new HttpClient();
                string apiName = string.Format("{0}/ActivityFeed/GetFeedInteractions?auth={1}", BaseUrl, Auth);
                var response = await client.GetAsync(apiName).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                var data = JsonConvert.DeserializeObject<InteractionRootObject>(response);
                Logger.PrintConsoleMessage("Get Feed Interactions" + response);
                // An empty list is reported as null, so callers have one value for nothing to
                // show.
                if (data.recentInteractions != null && data.recentInteractions.Count > 0)
                {
                    return data.recentInteractions;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("GetListApplication Error : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Builds the model field by field from the response; the result is null for an empty body
        /// or for any parse failure.
        /// </summary>
        public async Task<ActivityFeedModel> GetActivityFeed(string activityFeedId)
        {
            string Auth = string.Empty;
            int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            Auth = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.AuthToken));

            ActivityFeedModel activityFeed = new ActivityFeedModel();
            try
            {
                HttpClient client = new HttpClient();
                string apiName = string.Format("{0}/ActivityFeed/GetActivityFeed?auth={1}&feedKeyId={2}", BaseUrl, Auth, activityFeedId);
                var response = await client.GetAsync(apiName).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                Logger.PrintConsoleMessage("Get Feed Interactions" + response);
                if (!string.IsNullOrEmpty(response))
                {
                    Logger.PrintConsoleMessage("Response LikeUnlikePost :" + response);
                    JObject jsonResponse = JObject.Parse(response);
                    // A missing key makes the JObject indexer return null, so ToString throws and
                    // the catch turns the whole result into null. int.Parse and DateTime.Parse use
                    // the current culture.
                    activityFeed.ParticipantId = int.Parse(jsonResponse["ParticipantId"].ToString());
                    activityFeed.Comment = jsonResponse["Comment"].ToString();
                    activityFeed.ImageUrl = jsonResponse["ImageUrl"].ToString();
                    activityFeed.FirebaseId = jsonResponse["FirebaseId"].ToString();
                    activityFeed.CreatedOn = DateTime.Parse(jsonResponse["CreatedOn"].ToString());
                    activityFeed.ActivityFeedCommentsCount = int.Parse(jsonResponse["ActivityFeedCommentsCount"].ToString());
                    activityFeed.ActivityFeedLikeCounts = int.Parse(jsonResponse["ActivityFeedLikeCounts"].ToString());

                    // The comments array is parsed again from its string form, and each entry
                    // becomes a CommentModel in server order.
                    var commentJArray = JArray.Parse(jsonResponse["ActivityFeedCommentsDtos"].ToString());
                    activityFeed.ActivityFeedCommentsDtos = new List<CommentModel>();
                    foreach (var comment in commentJArray)
                    {
                        var commentModel = new CommentModel();
                        commentModel.Comment = comment["Comment"].ToString();
                        commentModel.Id = int.Parse(comment["Id"].ToString());
                        commentModel.FireBaseId = comment["FireBaseId"].ToString();
                        // The lowercase participantId member is the model's own name and is filled
                        // from the ParticipantId key.
                        commentModel.participantId = int.Parse(comment["ParticipantId"].ToString());
                        commentModel.CommentType = comment["CommentType"].ToString();
                        commentModel.CreatedOn = DateTime.Parse(comment["CreatedOn"].ToString());
                        activityFeed.ActivityFeedCommentsDtos.Add(commentModel);
                    }
                    activityFeed.ActivityFeedInteractionsCount = int.Parse(jsonResponse["ActivityFeedInteractionsCount"].ToString());
                    activityFeed.ApplicationInstanceId = int.Parse(jsonResponse["ApplicationInstanceId"].ToString());
                    activityFeed.ActivityFeedPostTypeId = int.Parse(jsonResponse["ActivityFeedPostTypeId"].ToString());
                    activityFeed.ImageRotationOrientation = jsonResponse["ImageRotationOrientation"].ToString();

                }
                else
                {
                    activityFeed = null;
                }
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("GetListApplication Error : " + ex.Message);
                activityFeed = null;
            }
            return activityFeed;
        }

        /// <summary>
        /// The post is identified by its firebaseId here, not by the activity feed id.
        /// </summary>
        public async Task<ResponseModel> EditFeedPost(string firebaseId, string commentType, string comment)
        {
            int AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string auth = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, AndroidSecureStorage.AuthToken));
            return await APIClient.getInstance().EditFeedPost(auth, firebaseId, commentType, comment);
        }
    }
    /// <summary>
    /// Deserialization target for GetFeedInteractions: the JSON key activityFeedInteractionLogs
    /// fills recentInteractions.
    /// </summary>
    class InteractionRootObject
    {
        [JsonProperty("activityFeedInteractionLogs")]
        public List<RecentActivityModel> recentInteractions { get; set; }
    }
}
