using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Models;

using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EventApp
{
    public class APIClient : IApiClient
    {
        #region Parameters and Constructor
        public SQLClient _sqlClient;
        public APIClient()
        {
            _sqlClient = SQLClient.getInstance();
        }
        private static APIClient Instance;
        public bool GetParticipantsInProgress = false;
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("EVENTAPP_SERVER") ?? "https://manage.conferencehub.example";
        public static readonly string UserStateBaseUrl = Environment.GetEnvironmentVariable("EVENTAPP_SERVER") is string server ? server + "/userstate/" : "https://userstate.example/";
        public static readonly string hashKey = "YOUR_STATE_API_KEY";
        public static APIClient getInstance()
        {
            if (Instance == null)
                Instance = new APIClient();

            return Instance;
        }
        private object lockObj = new object();
        #endregion

        #region MobileAuth
        public async Task<string> Login(string AppId, string username, string password)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("appId=" + AppId + "&Username=" + WebUtility.UrlEncode(username) + "&Password=" + WebUtility.UrlEncode(password));
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/MobileAuth/Auth", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                JObject res = JObject.Parse(response);

                if (Convert.ToBoolean((res["Valid"]).ToString()))
                {
                    Utils.AuthToken = (res["SessionIdentifier"]).ToString();

                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return res["ErrorMessage"].ToString();
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Login Error : " + ex?.ToString());

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public async Task<string> ChangeInstance(string AuthToken, int ApplicationInstanceId, string code, string deviceType)
        {
            try
            {
                Core.HelperClasses.Logger.PrintConsoleMessage("request : " + "auth=" + AuthToken + "&applicationInstanceId=" + ApplicationInstanceId + "&code=" + code + "&deviceType=" + deviceType);
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + AuthToken + "&applicationInstanceId=" + ApplicationInstanceId + "&code=" + WebUtility.UrlEncode(code) + "&deviceType=" + deviceType);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/MobileAuth/ChangeEventWithDeviceType", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                JObject res = JObject.Parse(response);
                Core.HelperClasses.Logger.PrintConsoleMessage("Resp :" + res?.ToString());
                if (Convert.ToBoolean((res["Valid"]).ToString()))
                {
                    GetCurrentInstanceInformation(res["SessionIdentifier"].ToString(), code, string.Empty);
                    Utils.NewAuthToken = (res["SessionIdentifier"]).ToString();
                    Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackChangeEvent(ApplicationInstanceId, AuthToken);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return res["ErrorMessage"].ToString();
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("ChangeInstance Error : " + ex?.Message);
                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public async Task<string> GetApplicationInfo(string AppId)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("appId=" + AppId);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Client/GetApplicationInfo", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    JObject res = JObject.Parse(response);

                    Core.HelperClasses.Logger.PrintConsoleMessage("AppInfo : " + response);

                    SQLClient.getInstance().deleteApplicationInfo();

                    InsertApplicationInfo(res);

                    Core.HelperClasses.APICalls.AnalyticsClient.Instance.Init(Int32.Parse(AppId), BaseUrl);


                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("GetApplicationInfo Error : " + ex?.Message);

                if (ex is AggregateException aex && aex.InnerExceptions is not null)
                {
                    foreach (Exception innerEx in aex.InnerExceptions)
                    {
                        Core.HelperClasses.Logger.PrintErrorMessage(" - " + innerEx?.ToString());
                    }
                }

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public void InsertApplicationInfo(JObject resObj)
        {
            SQLClient.DisposeSQLClient(dispose: false);
            _sqlClient = SQLClient.getInstance();

            ApplicationInfo AppInfo = ApplicationInfo.ParseFromJson(resObj);
            Utils.authenticationMode = AppInfo.AuthenticationMode;
            _sqlClient.SaveApplicationInfo(AppInfo);
        }
        public async Task<string> GetAllEvents(string auth)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + auth);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/MobileAuth/ListApplicationInstances", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    JArray res = JArray.Parse(response);

                    InsertAllEvents(res);

                    Core.HelperClasses.Logger.PrintConsoleMessage("Get All Event" + response);

                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("GetListApplication Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public async Task<string> GetEventByEventCode(string auth, string eventCode)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + auth + "&eventCode=" + WebUtility.UrlEncode(eventCode));
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/MobileAuth/GetEventByEventCode", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    JObject res = JObject.Parse(response);
                    Core.HelperClasses.Logger.PrintConsoleMessage("GetEventByEventCode" + res[Constants.JsonKeys.Id]?.ToString());
                    try
                    {
                        AllEvents item = AllEvents.ParseFromJson(res, eventCode);
                        if (_sqlClient.GetItem(item.ListApplicationId) is null)
                            _sqlClient.SaveAllEvents(item);
                        else
                            _sqlClient.UpdateAllEvents(item);
                    }
                    catch (Exception ex)
                    {
                        Core.HelperClasses.Logger.PrintErrorMessage("Message" + ex?.Message);
                    }
                    //remove advt
                    _sqlClient.deleteAdvtByApplicationId(Convert.ToInt32((res[Constants.JsonKeys.Id]).ToString()));
                    //insert advts
                    if (!string.IsNullOrEmpty(res["Advertisements"].ToString()))
                    {
                        var advt = JArray.Parse(res["Advertisements"].ToString());
                        InsertAllEventsAdvertisements(advt, (res["Id"] is not null) ? Convert.ToInt32((res["Id"])?.ToString()) : 0);
                    }
                    return (res[Constants.JsonKeys.Id]).ToString();
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("GetEventByEventCode Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public void InsertAllEvents(JArray resTable)
        {
            //All Events list always shows updated, remove previous.
            _sqlClient.deleteAllEventsWithoutCode();

            foreach (JObject res in resTable)
            {
                try
                {
                    AllEvents item = AllEvents.ParseFromJson(res, null);
                    if (_sqlClient.GetItem(item.ListApplicationId) is null)
                        _sqlClient.SaveAllEvents(item);
                    else
                        _sqlClient.UpdateAllEvents(item);

                }
                catch (Exception ex)
                {
                    Core.HelperClasses.Logger.PrintErrorMessage("All Events : " + ex?.Message);
                }
                //remove advt
                _sqlClient.deleteAdvtByApplicationId(Convert.ToInt32((res["Id"]).ToString()));
                //insert advts
                if (!string.IsNullOrEmpty(res["Advertisements"].ToString()))
                {
                    var advt = JArray.Parse(res["Advertisements"].ToString());
                    InsertAllEventsAdvertisements(advt, (res["Id"] is not null) ? Convert.ToInt32((res["Id"])?.ToString()) : 0);
                }
            }
        }
        public void InsertAllEventsAdvertisements(JArray resArr, int ListAppId)
        {
            for (int i = 0; i < resArr.Count; i++)
            {
                EventAdvertisements item = new EventAdvertisements();
                item.ApplicationId = ListAppId.ToString();
                item.AdvertisementsId = (resArr[i]["Id"] is not null) ? resArr[i]["Id"].ToString() : string.Empty;
                item.PageUrl = (resArr[i]["PageUrl"] is not null) ? resArr[i]["PageUrl"].ToString() : string.Empty;
                item.BannerUrl = (resArr[i]["BannerUrl"] is not null) ? resArr[i]["BannerUrl"].ToString() : string.Empty;
                _sqlClient.SaveAllEventsAdvertisements(item);
            }
        }
        #endregion

        #region Account 
        public async Task<string> RegisteringWithoutUandP(string AppId, string firstname, string lastname)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("appid=" + AppId + "&FirstName=" + WebUtility.UrlEncode(firstname) + "&LastName=" + WebUtility.UrlEncode(lastname));
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Client/CreateAccountPhoneAutoUsernameAndPassword", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                JObject res = JObject.Parse(response);

                if (Convert.ToBoolean((res["Success"]).ToString()))
                {
                    await Login(AppId, res["Username"].ToString(), res["Password"].ToString());
                    return "Success";
                }
                else
                {
                    return res["ErrorCode"].ToString();
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Registering Without UandP Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public async Task<string> CreateAccountPhoneNormal(string AppId, string username, string password, string firstname, string lastname)
        {
            string respo = string.Empty;
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("appid=" + AppId + "&Username=" + WebUtility.UrlEncode(username) + "&Password=" + WebUtility.UrlEncode(password) + "&FirstName=" + WebUtility.UrlEncode(firstname) + "&LastName=" + WebUtility.UrlEncode(lastname));
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Client/CreateAccountPhoneNormal", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                JObject res = JObject.Parse(response);

                if (Convert.ToBoolean((res["Success"]).ToString()))
                {
                    await Login(AppId, res["Username"].ToString(), res["Password"].ToString()).ContinueWith(t =>
                    {
                        return;
                    });
                    respo = "Success";
                }
                else
                {
                    respo = res["ErrorCode"].ToString();
                }
            }
            catch (Exception ex)
            {
                respo = Constants.ResponseStatusTypes.Retry;
                Core.HelperClasses.Logger.PrintErrorMessage("Create Account Phone Normal Error : " + ex?.Message);
            }
            return respo;
        }
        public async Task<string> CreateAccountPhoneAutoPassword(string AppId, string username, string firstname, string lastname)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("appid=" + AppId + "&Username=" + WebUtility.UrlEncode(username) + "&FirstName=" + WebUtility.UrlEncode(firstname) + "&LastName=" + WebUtility.UrlEncode(lastname));
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Client/CreateAccountPhoneAutoPassword", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                JObject res = JObject.Parse(response);

                if (Convert.ToBoolean((res["Success"]).ToString()))
                {
                    await Login(AppId, res["Username"].ToString(), res["Password"].ToString()).ContinueWith(t =>
                    {
                        return;
                    });
                    return "Success";
                }
                else
                {
                    return res["ErrorCode"].ToString();
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Create Account Phone AutoPassword Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        #endregion

        #region Push Notification
        public async Task Register(string AuthToken)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + AuthToken);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/PushNotification/RegisterIPhone", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Register Error : " + ex?.Message);
            }
        }
        #endregion

        #region Program

        public async Task<string> GetPrograms(string AuthToken, int eventId, string comeFrom)
        {
            try
            {

                var modifiedSince = string.Empty;
                string reqbody;
                var programList = _sqlClient.GetProgramList(eventId);
                var utility = _sqlClient.GetUtility(eventId);
                if (programList.Count > 0 && utility.Count > 0)
                {
                    modifiedSince = utility[0].ProgramDatetime.ToString("u");
                    reqbody = "auth=" + AuthToken + "&modifiedSince=" + modifiedSince;
                }
                else
                {
                    reqbody = "auth=" + AuthToken;
                }

                var client = new HttpClient();
                var content = new StringContent(reqbody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Program/ListProgram", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                Core.HelperClasses.Logger.PrintConsoleMessage("Get Programs : " + response);

                if (!string.IsNullOrEmpty(response))
                {

                    JObject res = JObject.Parse(response);

                    Program(res, eventId, comeFrom);

                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Get Programs list  Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }

        }
        public void Program(JObject resObj, int eventId, string comeFrom)
        {
            try
            {
                //delete  program
                var deletedPrograms = JArray.Parse(resObj[Constants.JsonKeys.DeletedPrograms].ToString());
                if (deletedPrograms.Count() > 0)
                {
                    for (int i = 0; i < deletedPrograms.Count; i++)
                    {
                        _sqlClient.deleteProgram(Convert.ToInt32(deletedPrograms[i].ToString()));
                    }
                }

                DateTime programModified = DateHelper.ParseDateSafeWithoutMinDateDefault(resObj[Constants.JsonKeys.RequestTime]);

                var deletedEvaluationQuestions = resObj[Constants.JsonKeys.DeletedEvaluationQuestions];
                if (deletedEvaluationQuestions is not null
                        && !string.IsNullOrEmpty(resObj[Constants.JsonKeys.DeletedEvaluationQuestions].ToString()))
                {
                    JArray arrDeletedEQ = JArray.Parse(resObj[Constants.JsonKeys.DeletedEvaluationQuestions].ToString());
                    if (arrDeletedEQ.Count() > 0)
                    {
                        for (int i = 0; i < arrDeletedEQ.Count; i++)
                        {
                            _sqlClient.DeleteEvaluationQuestionByID(arrDeletedEQ[i].ToString());
                        }
                    }
                }

                //EvaluationQuestions
                var evaluationQuestions = resObj[Constants.JsonKeys.EvaluationQuestions];
                if (evaluationQuestions is not null)
                {
                    var arr = JArray.Parse(resObj[Constants.JsonKeys.EvaluationQuestions].ToString());
                    for (int i = 0; i < arr.Count; i++)
                    {

                        EvaluationQuestion model = EvaluationQuestion.ParseFromJson((JObject)arr[i]);
                        if (SQLClient.getInstance().GetEvaluationQuestionByIDs(model.EQID.ToString()).Count > 0)
                        {
                            _sqlClient.UpdateEvaluationQuestion(model);
                        }
                        else
                        {
                            _sqlClient.SaveEvaluationQuestion(model);
                        }
                    }
                }

                var deletedTags = resObj[Constants.JsonKeys.DeletedTags];
                if (deletedTags is not null
                        && !string.IsNullOrEmpty(resObj[Constants.JsonKeys.DeletedTags].ToString()))
                {
                    JArray arrDeletedTags = JArray.Parse(resObj[Constants.JsonKeys.DeletedTags].ToString());
                    if (arrDeletedTags.Count() > 0)
                    {
                        for (int i = 0; i < arrDeletedTags.Count; i++)
                        {
                            _sqlClient.DeleteApplicationInstanceTagsnByID(arrDeletedTags[i].ToString());
                        }
                    }
                }



                //tags

                var tags = resObj[Constants.JsonKeys.Tags];
                if (tags is not null)
                {
                    var arr = JArray.Parse(resObj[Constants.JsonKeys.Tags].ToString());
                    _sqlClient.DeleteApplicationInstanceTag();

                    for (int i = 0; i < arr.Count; i++)
                    {
                        ApplicationInstanceTags iTag = ApplicationInstanceTags.ParseFromJson((JObject)arr[i], eventId);
                        if (SQLClient.getInstance().GetApplicationInstanceTagsByIDs(iTag.Id.ToString(), iTag.ApplicationInstanceId).Count > 0)
                        {
                            _sqlClient.UpdateApplicationInstanceTag(iTag);
                        }
                        else
                        {
                            _sqlClient.SaveApplicationInstanceTag(iTag);
                        }
                    }
                }

                lock (lockObj)
                {
                    //program item
                    var programItemArr = JArray.Parse(resObj[Constants.JsonKeys.ProgramItems].ToString());
                    var lstProgramsNew = new List<Programs>();
                    var lstProgramsUpdate = new List<Programs>();
                    var batchSize = 300;
                    for (int i = 0; i < programItemArr.Count; i++)
                    {
                        Programs item = Programs.ParseFromJson((JObject)programItemArr[i], eventId);
                        _sqlClient.deleteProgramMedia(item.Id);
                        _sqlClient.deleteProgramCustomCustomCategories(item.Id);
                        _sqlClient.deleteProgramQuestionResponses(item);

                        var oldItem = SQLClient.getInstance().GetItemFromProgramList(Convert.ToInt32((programItemArr[i][Constants.JsonKeys.Id]).ToString()));
                        if (oldItem is not null)
                        {
                            item.Id = oldItem.Id;
                            item.MyProgram = oldItem.MyProgram;
                            item.IsEvaluated = oldItem.IsEvaluated;
                            lstProgramsUpdate.Add(item);
                            if (lstProgramsUpdate.Count() >= batchSize)
                            {
                                _sqlClient.UpdateBatchPrograms(lstProgramsUpdate);
                                lstProgramsUpdate = new List<Programs>();
                            }
                        }
                        else
                        {
                            lstProgramsNew.Add(item);
                            if (lstProgramsNew.Count() >= batchSize)
                            {
                                _sqlClient.InsertBatchPrograms(lstProgramsNew);
                                lstProgramsNew = new List<Programs>();
                            }
                        }

                        if (i == programItemArr.Count - 1)
                        {
                            _sqlClient.UpdateBatchPrograms(lstProgramsUpdate);
                            _sqlClient.InsertBatchPrograms(lstProgramsNew);
                        }

                        //linked custom categories
                        if (programItemArr[i][Constants.JsonKeys.LinkedCustomCategories] is not null)
                        {
                            var programCCArr = JArray.Parse(programItemArr[i][Constants.JsonKeys.LinkedCustomCategories].ToString());

                            for (int j = 0; j < programCCArr.Count; j++)
                            {
                                ProgramCustomCategories pCC = new ProgramCustomCategories()
                                {
                                    eventId = eventId,
                                    programId = ((programItemArr[i][Constants.JsonKeys.Id]) is not null) ?
                                                                            Convert.ToInt32((programItemArr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                                    CustomCategoryId = (programCCArr[j][Constants.JsonKeys.CustomCategoryId] is not null) ?
                                                                            Convert.ToInt32((programCCArr[j][Constants.JsonKeys.CustomCategoryId])?.ToString()) : 0,
                                    Title = (programCCArr[j][Constants.JsonKeys.Title] is not null) ? (programCCArr[j][Constants.JsonKeys.Title])?.ToString() : string.Empty,
                                };

                                var oldPCC = SQLClient.getInstance().GetProgramCustomCategory(pCC.programId, pCC.CustomCategoryId, eventId);
                                if (oldPCC is not null)
                                {
                                    _sqlClient.UpdateProgramCustomCategory(pCC);
                                }
                                else
                                {
                                    _sqlClient.SaveProgramCustomCategories(pCC);
                                }
                            }
                        }

                        //tag ids
                        if (programItemArr[i][Constants.JsonKeys.TagIds] is not null)
                        {
                            var tagIdArr = JArray.Parse(programItemArr[i][Constants.JsonKeys.TagIds].ToString());

                            var pId = (programItemArr[i][Constants.JsonKeys.Id]) is not null ?
                                                                            Convert.ToInt32((programItemArr[i][Constants.JsonKeys.Id])?.ToString()) : 0;
                            SQLClient.getInstance().DeleteProgramTag(pId);
                            for (int j = 0; j < tagIdArr.Count; j++)
                            {
                                ProgramTags programTag = new ProgramTags()
                                {
                                    programId = pId,
                                    tagId = (tagIdArr[j] is not null) ?
                                                                            Convert.ToInt32((tagIdArr[j])?.ToString()) : 0,
                                };

                                var oldProgramTag = SQLClient.getInstance().GetProgramTag(programTag.programId, programTag.tagId);
                                if (oldProgramTag is not null)
                                {
                                    _sqlClient.UpdateProgramTag(programTag);
                                }
                                else
                                {
                                    _sqlClient.SaveProgramTag(programTag);
                                }
                            }
                        }
                        if (programItemArr[i][Constants.JsonKeys.ProgramMedias] is not null)
                        {
                            var iMediArr = JArray.Parse(programItemArr[i][Constants.JsonKeys.ProgramMedias].ToString());
                            for (int j = 0; j < iMediArr.Count; j++)
                            {
                                ProgramMedia media = new ProgramMedia()
                                {
                                    evenId = eventId,

                                    ProgramId = (iMediArr[j][Constants.JsonKeys.ProgramId] is not null) ?
                                                                            Convert.ToInt32((iMediArr[j][Constants.JsonKeys.ProgramId])?.ToString()) : 0,
                                    IsImage = (iMediArr[j][Constants.JsonKeys.IsImage] is not null) ?
                                                                            Convert.ToBoolean((iMediArr[j][Constants.JsonKeys.IsImage])?.ToString()) : false,
                                    IsVideo = (iMediArr[j][Constants.JsonKeys.IsVideo] is not null) ?
                                                                            Convert.ToBoolean((iMediArr[j][Constants.JsonKeys.IsVideo])?.ToString()) : false,
                                    ProgramMediaId = (iMediArr[j][Constants.JsonKeys.Id] is not null) ?
                                                                            Convert.ToInt32((iMediArr[j][Constants.JsonKeys.Id])?.ToString()) : 0,
                                    Url = (iMediArr[j][Constants.JsonKeys.Url] is not null) ?
                                                                            (iMediArr[j][Constants.JsonKeys.Url])?.ToString() : string.Empty,
                                    ThumbUrl = (iMediArr[j][Constants.JsonKeys.ThumbUrl] is not null) ?
                                                                            (iMediArr[j][Constants.JsonKeys.ThumbUrl])?.ToString() : string.Empty,
                                    Title = (iMediArr[j][Constants.JsonKeys.Title] is not null) ?
                                                                            (iMediArr[j][Constants.JsonKeys.Title])?.ToString() : string.Empty,
                                    Type = (iMediArr[j][Constants.JsonKeys.Type] is not null) ?
                                                                            (iMediArr[j][Constants.JsonKeys.Type])?.ToString() : string.Empty,
                                };

                                var oldMedia = SQLClient.getInstance().GetProgramMedia(media.ProgramId, media.ProgramMediaId, eventId);
                                if (oldMedia is not null)
                                {
                                    _sqlClient.UpdateProgramMedia(media);
                                }
                                else
                                {
                                    _sqlClient.SaveProgramMedia(media);
                                }
                            }
                        }
                        if (item.VirtualMeetingDetails is not null)
                        {
                            if (_sqlClient.GetMeetingDetails(item.Id) is not null)
                            {
                                _sqlClient.DeleteMeetingDetails(item.Id);
                            }
                            _sqlClient.SaveMeetingDetials(item.VirtualMeetingDetails);
                        }
                    }
                }

                //track information
                var trackInformationArr = resObj[Constants.JsonKeys.TrackInformations];
                if (trackInformationArr is not null)
                {
                    var delTrackInArr = JArray.Parse((resObj["DeletedTrackInformations"])?.ToString());
                    if (delTrackInArr.Count() > 0)
                    {
                        for (int d = 0; d < delTrackInArr.Count; d++)
                        {
                            _sqlClient.deleteProgramByTrackID(delTrackInArr[d]?.ToString());
                        }
                    }

                    var trackInArr = JArray.Parse(resObj[Constants.JsonKeys.TrackInformations].ToString());
                    for (int i = 0; i < trackInArr.Count; i++)
                    {
                        ProgramTrack track = new ProgramTrack()
                        {
                            eventId = eventId,

                            trackId = (trackInArr[i][Constants.JsonKeys.Id] is not null) ?
                                                                    Convert.ToInt32((trackInArr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                            Name = (trackInArr[i][Constants.JsonKeys.Name] is not null) ? (trackInArr[i][Constants.JsonKeys.Name])?.ToString() : string.Empty,
                            IconUrl = (trackInArr[i][Constants.JsonKeys.IconUrl] is not null) ? (trackInArr[i][Constants.JsonKeys.IconUrl])?.ToString() : string.Empty
                        };
                        var lstProrgramtrack = SQLClient.getInstance().GetProgramTrackItemById(track.trackId, eventId);
                        if (lstProrgramtrack.Count() > 0)
                        {
                            _sqlClient.UpdateProgramTrack(track);
                        }
                        else
                        {
                            _sqlClient.SaveProgramTrack(track);
                        }
                    }
                }

                if (resObj["ParticipantQuestions"] is not null)
                {
                    List<Core.Model.ProgramQuestion> lstQuestion = JsonConvert.DeserializeObject<List<Core.Model.ProgramQuestion>>(resObj["ParticipantQuestions"].ToString());
                    _sqlClient.SaveProgramQuestions(lstQuestion, eventId);
                }


                //update utility date
                if (_sqlClient.GetUtility(eventId).Count > 0)
                {
                    _sqlClient.UpdateProgramDatetime(eventId, programModified);
                }
                else
                {
                    Utility obj = Utility.Instanstiate();
                    obj.eventId = eventId;
                    obj.ProgramDatetime = programModified;
                    _sqlClient.SaveUtility(obj);
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Program Error " + ex?.Message);
            }
        }
        public async Task<string> PostEvaluationQuestionAnswer(string authToken, int EQID, int programId, string answer)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var strBody = "auth=" + authToken + "&evaluationQuestionId=" + EQID.ToString() + "&programId=" + programId.ToString() + "&answer=" + WebUtility.UrlEncode(answer);
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Program/PostEvaluationQuestionAnswer", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    Core.HelperClasses.Logger.PrintConsoleMessage(response);
                    resp = Convert.ToBoolean((obj[Constants.JsonKeys.Success]).ToString()) ? "true" : "false";
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Post Evaluation Question Answer Error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        #endregion

        #region CustomCategories

        public async Task<string> GetCustomCategories(string AuthToken, int eventId)
        {
            try
            {
                string strReqBody;
                var modifiedSince = string.Empty;
                DateTime lastModifiedDateTime = default;

                var customCateogories = _sqlClient.GetCustomCategoryList(eventId);
                var utility = _sqlClient.GetUtility(eventId);
                if (customCateogories.Count > 0 && utility.Count > 0)
                {
                    lastModifiedDateTime = utility[0].customCategoryDatetime;
                    modifiedSince = lastModifiedDateTime.ToString("u");
                    strReqBody = "auth=" + AuthToken + "&modifiedSince=" + modifiedSince;
                }
                else
                {
                    strReqBody = "auth=" + AuthToken;
                }

                var client = new HttpClient();
                var content = new StringContent(strReqBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/CustomCategory/ListCustomCategories", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                Core.HelperClasses.Logger.PrintConsoleMessage("Response Custom Categories : " + response);
                if (!string.IsNullOrEmpty(response))
                {

                    JObject res = JObject.Parse(response);
                    Customcategory(res, eventId, lastModifiedDateTime);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("CustomCategories  Error : " + ex?.Message);


                return Constants.ResponseStatusTypes.Retry;
            }

        }
        public void Customcategory(JObject resObj, int eventId, DateTime modifiedSince)
        {
            try
            {
                //delete  Custom category
                var deletedCategories = JArray.Parse(resObj[Constants.JsonKeys.DeletedCustomCategories].ToString());
                if (deletedCategories.Count() > 0)
                {
                    for (int i = 0; i < deletedCategories.Count; i++)
                    {
                        _sqlClient.deleteCustomCategory(Convert.ToInt32(deletedCategories[i].ToString()));
                    }
                }
                DateTime customCategoryModified = DateHelper.ParseDateSafeWithoutMinDateDefault(resObj[Constants.JsonKeys.RequestTime]);

                lock (lockObj)
                {
                    var customCaegoryArr = JArray.Parse(resObj[Constants.JsonKeys.CustomCategoryItems].ToString());

                    var lstCategoryNew = new List<CustomCategories>();
                    var lstCategoryUpdate = new List<CustomCategories>();
                    var batchSize = 300;
                    for (int i = 0; i < customCaegoryArr.Count; i++)
                    {
                        JObject folderObj = new JObject();
                        if (!string.IsNullOrEmpty(customCaegoryArr[i]["CategoryFolder"].ToString()))
                        {
                            folderObj = JObject.Parse(customCaegoryArr[i]["CategoryFolder"].ToString());
                        }

                        CustomCategories categories = CustomCategories.ParseFromJson((JObject)customCaegoryArr[i], folderObj, eventId);
                        _sqlClient.deleteCustomCategoryMedias(categories.customCategoryItemId);
                        _sqlClient.deleteCustomCategoryPrograms(categories.customCategoryItemId);

                        var oldItem = SQLClient.getInstance().GetItemFromCustomCategories(categories.customCategoryItemId);
                        if (oldItem is not null)
                        {
                            categories.Id = oldItem.Id;
                            lstCategoryUpdate.Add(categories);
                            if (lstCategoryUpdate.Count() >= batchSize)
                            {
                                _sqlClient.UpdateBatchCustomCategories(lstCategoryUpdate);
                                lstCategoryUpdate = new List<CustomCategories>();
                            }
                        }
                        else
                        {
                            lstCategoryNew.Add(categories);
                            if (lstCategoryNew.Count() >= batchSize)
                            {
                                _sqlClient.InsertBatchCustomCategories(lstCategoryNew);
                                lstCategoryNew = new List<CustomCategories>();
                            }
                        }

                        if (i == customCaegoryArr.Count - 1)
                        {
                            _sqlClient.UpdateBatchCustomCategories(lstCategoryUpdate);
                            _sqlClient.InsertBatchCustomCategories(lstCategoryNew);
                        }

                        //CustomCategoryMedias
                        if (customCaegoryArr[i][Constants.JsonKeys.CustomCategoryMedias] is not null)
                        {
                            var arrCCM = JArray.Parse(customCaegoryArr[i][Constants.JsonKeys.CustomCategoryMedias].ToString());
                            for (int k = 0; k < arrCCM.Count; k++)
                            {
                                CustomCategoryMedias CCMs = new CustomCategoryMedias()
                                {
                                    eventId = eventId,

                                    customCategoryItemId = (customCaegoryArr[i][Constants.JsonKeys.Id] is not null) ?
                                                                            Convert.ToInt32((customCaegoryArr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                                    IsImage = (arrCCM[k][Constants.JsonKeys.IsImage] is not null) ?
                                                                            Convert.ToBoolean((arrCCM[k][Constants.JsonKeys.IsImage])?.ToString()) : false,
                                    IsVideo = (arrCCM[k][Constants.JsonKeys.IsVideo] is not null) ?
                                                                            Convert.ToBoolean((arrCCM[k][Constants.JsonKeys.IsVideo])?.ToString()) : false,
                                    CustomCategoryId = (arrCCM[k][Constants.JsonKeys.CustomCategoryId] is not null) ?
                                                                            Convert.ToInt32((arrCCM[k][Constants.JsonKeys.CustomCategoryId])?.ToString()) : 0,
                                    Url = (arrCCM[k][Constants.JsonKeys.Url] is not null) ?
                                                                            (arrCCM[k][Constants.JsonKeys.Url])?.ToString() : string.Empty,
                                    ThumbUrl = (arrCCM[k][Constants.JsonKeys.ThumbUrl] is not null) ?
                                                                            (arrCCM[k][Constants.JsonKeys.ThumbUrl])?.ToString() : string.Empty,
                                    Title = (arrCCM[k][Constants.JsonKeys.Title] is not null) ?
                                                                            (arrCCM[k][Constants.JsonKeys.Title])?.ToString() : string.Empty,
                                    Type = (arrCCM[k][Constants.JsonKeys.Type] is not null) ?
                                                                            (arrCCM[k][Constants.JsonKeys.Type])?.ToString() : string.Empty,
                                };
                                _sqlClient.SaveCustomCategoryMedias(CCMs);
                            }
                        }

                        //LinkedPrograms
                        if (customCaegoryArr[i][Constants.JsonKeys.LinkedPrograms] is not null)
                        {
                            var arrPro = JArray.Parse(customCaegoryArr[i][Constants.JsonKeys.LinkedPrograms].ToString());
                            for (int k = 0; k < arrPro.Count; k++)
                            {
                                LinkedPrograms ccItems = new LinkedPrograms()
                                {
                                    eventId = eventId,

                                    customCategoryItemId = (customCaegoryArr[i][Constants.JsonKeys.Id] is not null) ?
                                                                            Convert.ToInt32((customCaegoryArr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                                    Title = (arrPro[k][Constants.JsonKeys.Title] is not null) ?
                                                                            (arrPro[k][Constants.JsonKeys.Title])?.ToString() : string.Empty,
                                    ProgramId = (arrPro[k][Constants.JsonKeys.ProgramId] is not null) ?
                                                                            Convert.ToInt32((arrPro[k][Constants.JsonKeys.ProgramId])?.ToString()) : 0,
                                };
                                _sqlClient.SaveLinkedPrograms(ccItems);
                            }
                        }

                    }
                }

                if (Utils.updatedInformationItemIDs is not null)
                {
                    List<CustomCategories> updatsInfo = _sqlClient.GetCustomCategoryList(eventId);
                    updatsInfo = updatsInfo.Where(x => x.Modified > modifiedSince).ToList();
                    if (updatsInfo is not null && updatsInfo.Count > 0)
                    {
                        Utils.updatedInformationItemIDs = updatsInfo.Select(x => x.customCategoryItemId).ToList();
                    }
                }

                if (_sqlClient.GetUtility(eventId).Count > 0)
                {
                    _sqlClient.UpdatecustomCategoryDatetime(eventId, customCategoryModified);
                }
                else
                {
                    Utility obj = Utility.Instanstiate();
                    obj.eventId = eventId;
                    obj.customCategoryDatetime = customCategoryModified;
                    _sqlClient.SaveUtility(obj);
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Customcategory error : " + ex?.Message);
            }
        }

        #endregion
        public async Task<string> GetCurrentInstanceInformation(string AuthToken, string code, string comeFrom)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + AuthToken);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Application/GetCurrentInstanceInformation", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                Core.HelperClasses.Logger.PrintConsoleMessage("Response : " + response?.ToString());

                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    MenuEvents menu = MenuEvents.ParseFromJson(obj, code);
                    if (menu.IsArchived || menu.IsDeleted)
                        resp = "removed";
                    else
                    {
                        InsertMenuEvents(obj, comeFrom, code);
                        if (menu.EnableGamification)
                        {
                            DateTime newGamificationTime = menu.GamificationLastModifiedDate;

                            var oldUtilityList = _sqlClient.GetUtility(menu.Id);
                            if (oldUtilityList is not null && oldUtilityList.Count > 0)
                            {
                                Utility oldUtility = oldUtilityList.First();
                                if (newGamificationTime > oldUtility.GamificationDateTime)
                                {
                                    Core.Gamification.GamificationClass.Instance.UpdateOnGamificationChanged(AuthToken, menu.Id);
                                }
                                _sqlClient.UpdateGamificationDatetime(menu.Id, newGamificationTime);
                            }
                            else
                            {
                                Utility newUtility = Utility.Instanstiate();
                                newUtility.eventId = menu.Id;
                                newUtility.GamificationDateTime = newGamificationTime;
                                _sqlClient.SaveUtility(newUtility);
                            }
                        }

                        resp = Constants.ResponseStatusTypes.Success;
                    }
                    if (menu.EnableGamification)
                    {
                        GetAllGamificationRulesForEvent(AuthToken, menu.Id);
                    }
                }
                else
                {
                    resp = "fail";
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("EventMenu Error : " + ex?.Message);

                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }
        public void InsertMenuEvents(JObject resObj, string comeFrom, string code)
        {
            MenuEvents menuEvents = MenuEvents.ParseFromJson(resObj, code);
            _sqlClient.deleteMenuEvents();
            _sqlClient.SaveMenuEvents(menuEvents);

            //live streaming information parsing.
            _sqlClient.DeleteLiveStreamingInfo();
            _sqlClient.SaveLiveStreamingInfo(menuEvents.LiveStreamingDto);

            //pinned folders
            _sqlClient.deletePinnedFolders();
            if (!string.IsNullOrEmpty(resObj[Constants.JsonKeys.PinnedFolders].ToString()))
            {
                var pinnedFolders = JArray.Parse(resObj[Constants.JsonKeys.PinnedFolders].ToString());
                for (int i = 0; i < pinnedFolders.Count; i++)
                {
                    PinnedFolder pinnedFolder = PinnedFolder.ParseFromJson((JObject)pinnedFolders[i]);
                    lock (lockObj)
                    {
                        if (SQLClient.getInstance().GetPinnedFolder(pinnedFolder.Id) is null)
                        {
                            _sqlClient.SavePinnedFolder(pinnedFolder);
                        }
                        else
                        {
                            _sqlClient.UpdatePinnedFolder(pinnedFolder);
                        }
                    }
                }
            }

            _sqlClient.GetAllPinnedFolders();
        }
        public async Task<JArray> Interests(string AuthToken, int eventId)
        {
            JArray arr = new JArray();
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + AuthToken);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

                var response = await client.PostAsync(BaseUrl + "/Participant/ListAllInterests", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                arr = JArray.Parse(response);

                _sqlClient.deleteInterest();
                InsertInterest(arr, eventId);
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Interest Error : " + ex?.Message);
            }
            return arr;
        }
        public void InsertInterest(JArray array, int eventId)
        {
            for (int i = 0; i < array.Count; i++)
            {
                Interests obj = new Interests()
                {
                    EventId = eventId,

                    Name = (array[i] is not null) ? array[i].ToString() : string.Empty,
                };
                _sqlClient.SaveInterest(obj);
            }
        }
        public async Task<string> UpdateIntrest(string authToken, int participantId, List<string> selectedInterests, int EventId)
        {
            var resp = string.Empty;
            var lstSelectedInterests = new List<string>();
            try
            {
                var client = new HttpClient();
                var strBody = string.Empty;

                for (int i = 0; i < selectedInterests.Count; i++)
                {
                    lstSelectedInterests.Add(selectedInterests[i]);
                    strBody += "&" + "selectedInterests" + "=" + selectedInterests[i];
                }

                strBody = "auth=" + authToken + "&participantId=" + participantId + strBody;

                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);

                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Participant/SetParticipantInterests", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response UpdateIntrest :" + response?.ToString());
                    JObject obj = JObject.Parse(response);
                    resp = Convert.ToBoolean((obj[Constants.JsonKeys.Success]).ToString()) ? "Success" : "Fail";
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Update Intrest Error : " + ex?.Message);

                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }
        public async Task<string> GetParticipantInfo(string AuthToken, int EventId)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + AuthToken);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Participant/GetMyParticipantInfo", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response GetMyParticipantIn :" + response?.ToString());
                    JObject res = JObject.Parse(response);
                    InsertPaticipantInfo(res, EventId);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Get MyParticipant Info Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public async Task<string> CreatedParticipantInfo(string AuthToken, int EventId)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + AuthToken);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Participant/GetMyParticipantInfo", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response CreateMyParticipantIn :" + response?.ToString());
                    JObject res = JObject.Parse(response);
                    InsertPaticipantInfo(res, EventId);
                    Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackUserCreation(AuthToken);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Created MyParticipant Info Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public void InsertPaticipantInfo(JObject resObj, int EventId)
        {
            _sqlClient.deleteParticipant();
            ParticipantInfo item = new ParticipantInfo()
            {
                OwningUserId = (resObj["OwningUserId"] is not null) ? (resObj["OwningUserId"].ToString()) : string.Empty,

                participantId = (resObj[Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((resObj[Constants.JsonKeys.Id])?.ToString()) : 0,
                Company = (resObj[Constants.JsonKeys.Company] is not null) ? (resObj[Constants.JsonKeys.Company])?.ToString() : string.Empty,
                LastName = (resObj[Constants.JsonKeys.LastName] is not null) ? (resObj[Constants.JsonKeys.LastName])?.ToString() : string.Empty,
                FirstName = (resObj[Constants.JsonKeys.FirstName] is not null) ? (resObj[Constants.JsonKeys.FirstName])?.ToString() : string.Empty,
                IconUrl = (resObj[Constants.JsonKeys.IconUrl] is not null) ? (resObj[Constants.JsonKeys.IconUrl])?.ToString() : string.Empty,
                PhotoUrl = (resObj[Constants.JsonKeys.PhotoUrl] is not null) ? (resObj[Constants.JsonKeys.PhotoUrl])?.ToString() : string.Empty,
                Phone = (resObj[Constants.JsonKeys.Phone] is not null) ? (resObj[Constants.JsonKeys.Phone])?.ToString() : string.Empty,
                Email = (resObj[Constants.JsonKeys.Email] is not null) ? (resObj[Constants.JsonKeys.Email])?.ToString() : string.Empty,
                TwitterHandle = (resObj[Constants.JsonKeys.TwitterHandle] is not null) ? (resObj[Constants.JsonKeys.TwitterHandle])?.ToString() : string.Empty,
                FacebookProfileId = (resObj[Constants.JsonKeys.FacebookProfileId] is not null) ? (resObj[Constants.JsonKeys.FacebookProfileId])?.ToString() : string.Empty,
                LinkedInPublicProfileUrl = (resObj[Constants.JsonKeys.LinkedInPublicProfileUrl] is not null) ? (resObj[Constants.JsonKeys.LinkedInPublicProfileUrl])?.ToString() : string.Empty,
                Notes = (resObj[Constants.JsonKeys.Notes] is not null) ? (resObj[Constants.JsonKeys.Notes])?.ToString() : string.Empty,
                Title = (resObj[Constants.JsonKeys.Title] is not null) ? (resObj[Constants.JsonKeys.Title])?.ToString() : string.Empty,
                Instagram = (resObj[Constants.JsonKeys.Instagram] is not null) ? (resObj[Constants.JsonKeys.Instagram])?.ToString() : string.Empty,
                Website = (resObj[Constants.JsonKeys.Website] is not null) ? (resObj[Constants.JsonKeys.Website])?.ToString() : string.Empty,
                LinkedInId = (resObj[Constants.JsonKeys.LinkedInId] is not null) ? (resObj[Constants.JsonKeys.LinkedInId])?.ToString() : string.Empty,
                LinkedInToken = (resObj[Constants.JsonKeys.LinkedInToken] is not null) ? (resObj[Constants.JsonKeys.LinkedInToken])?.ToString() : string.Empty,
                UserHash = (resObj[Constants.JsonKeys.UserHash] is not null) ? (resObj[Constants.JsonKeys.UserHash])?.ToString() : string.Empty,
            };

            if (EventId != 0 && resObj[Constants.JsonKeys.Interests] is not null)
            {
                _sqlClient.deleteParticipantInterest(Convert.ToInt32((resObj[Constants.JsonKeys.Id]).ToString()));
                var interest = JArray.Parse(resObj[Constants.JsonKeys.Interests].ToString());
                for (int j = 0; j < interest.Count; j++)
                {
                    ParticipantInterest iIntre = new ParticipantInterest()
                    {
                        EventId = EventId,

                        participantId = (resObj[Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((resObj[Constants.JsonKeys.Id])?.ToString()) : 0,
                        title = (interest[j])?.ToString() ?? string.Empty,
                    };
                    _sqlClient.SaveParticipantInterest(iIntre);
                }
            }

            _sqlClient.SaveParticipantInfo(item);
        }
        public async Task<string> UpdateParticipantInfo(
            string authToken,
            byte[] photoBytes,
            string fileExtention,
            int Id,
            int applicationId,
            string Company,
            string LastName,
            string FirstName,
            string Phone,
            string Email,
            string TwitterHandle,
            string FacebookProfileId,
            string LinkedInPublicProfileUrl,
            string Notes,
            string[] Interests,
            string Title,
            string Instagram,
            string Website,
            string LinkedInToken,
            string LinkedInId)
        {
            var resp = string.Empty;
            try
            {
                MultipartFormDataContent form = new MultipartFormDataContent();
                if (photoBytes != null && photoBytes.Length > 0)
                {
                    ByteArrayContent photo = new ByteArrayContent(photoBytes);
                    photo.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "photo",
                        FileName = Guid.NewGuid().ToString() + "." + fileExtention,
                    };
                    photo.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                    form.Add(photo);
                }

                form.Add(new StringContent(authToken), "auth");
                form.Add(new StringContent(applicationId.ToString()), "applicationId");
                form.Add(new StringContent(FirstName), "FirstName");
                form.Add(new StringContent(LastName), "LastName");
                form.Add(new StringContent(Company), "Company");
                form.Add(new StringContent(Phone), "Phone");
                form.Add(new StringContent(Email), "Email");
                form.Add(new StringContent(TwitterHandle), "TwitterHandle");
                form.Add(new StringContent(FacebookProfileId), "FacebookProfileId");
                form.Add(new StringContent(LinkedInPublicProfileUrl), "LinkedInPublicProfileUrl");
                form.Add(new StringContent(Notes), "Notes");
                form.Add(new StringContent(LinkedInPublicProfileUrl), "LinkedInPublicProfileUrl");
                form.Add(new StringContent(Notes), "Notes");
                form.Add(new StringContent(Title), "Title");
                form.Add(new StringContent(Instagram), "Instagram");
                form.Add(new StringContent(Website), "Website");
                form.Add(new StringContent(LinkedInToken), "LinkedInToken");
                form.Add(new StringContent(LinkedInId), "LinkedInId");
                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(BaseUrl + "/Participant/UpdateMyParticipantInfo", form).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(response))
                    {

                        JObject obj = JObject.Parse(response);
                        Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackUserUpdate(authToken);
                        resp = Convert.ToBoolean((obj[Constants.JsonKeys.Success]).ToString()) ? Constants.ResponseStatusTypes.Success : Constants.ResponseStatusTypes.Failed;
                    }
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Update Participant Info error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        #region News
        public async Task<string> GetNewsFeedRSS(string url, int feedId, int eventId)
        {
            string resp = string.Empty;
            try
            {
                XmlTextReader rssReader = new XmlTextReader(url);
                rssReader.DtdProcessing = DtdProcessing.Ignore;
                XmlDocument document = new XmlDocument();
                document.Load(rssReader);
                XmlNode node1 = null, node2 = null, node3 = null;
                if (rssReader is not null)
                {
                    for (int i = 0; i < document.ChildNodes.Count; i++)
                        if (document.ChildNodes[i].Name == Constants.JsonKeys.rss)
                            node1 = document.ChildNodes[i];


                    for (int i = 0; i < node1.ChildNodes.Count; i++)
                        if (node1.ChildNodes[i].Name == Constants.JsonKeys.channel)
                            node2 = node1.ChildNodes[i];

                    if (node2.ChildNodes.Count > 0)
                    {
                        SQLClient.getInstance().DeletNewsFeeds(eventId, feedId);
                    }

                    for (int i = 0; i < node2.ChildNodes.Count; i++)
                        if (node2.ChildNodes[i].Name == Constants.JsonKeys.item)
                        {
                            node3 = node2.ChildNodes[i];


                            NewsRSSFeeds rssItem = new NewsRSSFeeds()
                            {
                                feedId = feedId,
                                eventId = eventId,
                                itemTitle = (node3[Constants.JsonKeys.title].InnerText is not null) ? TextCleaning.GetPlainTextWithoutAnchors(node3[Constants.JsonKeys.title].InnerText.ToString()) : string.Empty,
                                itemlink = (node3[Constants.JsonKeys.link].InnerText is not null) ? (node3[Constants.JsonKeys.link].InnerText)?.ToString() : string.Empty,
                                itemDescription = (node3[Constants.JsonKeys.description].InnerText is not null) ? node3[Constants.JsonKeys.description].InnerText?.ToString() : string.Empty,
                                itemguid = (node3[Constants.JsonKeys.guid].InnerText is not null) ? (node3[Constants.JsonKeys.guid].InnerText)?.ToString() : string.Empty,
                                itemPubDate = DateHelper.ParseDateSafeRss(node3[Constants.JsonKeys.pubDate].InnerText),
                            };
                            _sqlClient.SaveNewsRSSFeed(rssItem);
                        }

                }
                resp = Constants.ResponseStatusTypes.Success;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Get NewsFeed RSS error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }

            return resp;
        }
        public async Task<string> GetNewsFeedFB(string url, int feedId, int eventId)
        {
            var newUrl = "https://graph.facebook.com/v9.0/" + url + "/feed?access_token=FACEBOOK_APP_ID|FACEBOOK_APP_SECRET&debug=all&format=json&method=get&pretty=0&suppress_http_code=1&fields=created_time,message,from,actions,attachments";
            Core.HelperClasses.Logger.PrintConsoleMessage("newUrl " + newUrl.Substring(0, newUrl.IndexOf("?")));
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent(string.Empty);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(newUrl, reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("facebook " + response?.ToString());
                    JObject res = JObject.Parse(response);
                    InsertFacebookFeed(res, eventId, feedId);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Get NewsFeed Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public void InsertFacebookFeed(JObject resObj, int eventId, int feedId)
        {
            try
            {
                var res = JArray.Parse(resObj["data"].ToString());
                if (res.Count > 0)
                {
                    SQLClient.getInstance().DeletNewsFeeds(eventId, feedId);
                }
                for (int i = 0; i < res.Count; i++)
                {
                    if (res[i]["from"] is not null)
                    {
                        var facebookfpId = (res[i]["id"] is not null) ? (res[i]["id"]).ToString() : string.Empty;
                        var name = (res[i]["from"]["name"] is not null) ? (res[i]["from"]["name"]).ToString() : string.Empty;

                        var itemDetail = string.Empty;
                        itemDetail = facebookfpId.Substring(facebookfpId.IndexOf("_")).Replace("_", "");

                        var builtUrl = "https://www.facebook.com/" + name.Replace(" ", "") + "/posts/" + itemDetail;

                        var datepublished = DateHelper.ParseDateSafe(res[i][Constants.JsonKeys.created_time]);

                        NewsRSSFeeds newfeed = new NewsRSSFeeds()
                        {
                            feedId = feedId,
                            eventId = eventId,

                            Title = (res[i]["from"]["name"] is not null) ? (res[i]["from"]["name"]).ToString() : string.Empty,
                            itemTitle = (res[i]["message"] is not null) ? (res[i]["message"]).ToString() : string.Empty,
                            itemlink = builtUrl != null ? builtUrl : string.Empty,
                            itemDescription = (res[i]["message"] is not null) ? (res[i]["message"]).ToString() : string.Empty,
                            itemguid = (res[i]["id"] is not null) ? (res[i]["id"]).ToString() : string.Empty,
                            itemPubDate = datepublished,

                        };
                        _sqlClient.SaveNewsRSSFeed(newfeed);
                    }
                }

            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Insert NewsFeed Error : " + ex?.Message);
            }
        }
        public async Task<string> GetNewsFeed(string AuthToken, int eventId)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + AuthToken);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/News/Index", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject res = JObject.Parse(response);
                    InsertNewsFeed(res, eventId);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Get NewsFeed Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public void InsertNewsFeed(JObject resObj, int eventId)
        {
            try
            {

                _sqlClient.deleteNewsFeed();
                var newsFeeds = JArray.Parse(resObj["NewsFeeds"].ToString());
                for (int i = 0; i < newsFeeds.Count; i++)
                {
                    NewsFeeds news = new NewsFeeds()
                    {
                        eventId = eventId,

                        feedId = (newsFeeds[i][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((newsFeeds[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                        Name = (newsFeeds[i][Constants.JsonKeys.Name] is not null) ? (newsFeeds[i][Constants.JsonKeys.Name])?.ToString() : string.Empty,
                        SortOrder = (newsFeeds[i][Constants.JsonKeys.SortOrder] is not null) ? (newsFeeds[i][Constants.JsonKeys.SortOrder])?.ToString() : string.Empty,
                        FeedType = (newsFeeds[i][Constants.JsonKeys.FeedType] is not null) ? (newsFeeds[i][Constants.JsonKeys.FeedType])?.ToString() : string.Empty,
                        GlobalTimeOffset = (newsFeeds[i][Constants.JsonKeys.GlobalTimeOffset] is not null) ? (newsFeeds[i][Constants.JsonKeys.GlobalTimeOffset])?.ToString() : string.Empty,
                        Source = (newsFeeds[i][Constants.JsonKeys.Source] is not null) ? (newsFeeds[i][Constants.JsonKeys.Source])?.ToString() : string.Empty,
                    };
                    lock (lockObj)
                    {
                        if (SQLClient.getInstance().GetNewFeed(Convert.ToInt32((newsFeeds[i][Constants.JsonKeys.Id]).ToString())) == null)
                        {
                            _sqlClient.SaveNewsFeed(news);
                        }
                        else
                        {
                            _sqlClient.UpdateNewsFeed(news);
                        }
                    }
                    DateTime socialModified = DateHelper.ParseDateSafeWithoutMinDateDefault(resObj[Constants.JsonKeys.RequestTime]);
                    if (_sqlClient.GetUtility(eventId).Count() > 0)
                    {
                        _sqlClient.UpdateSocialDatetime(eventId, socialModified);
                    }
                    else
                    {
                        Utility obj = Utility.Instanstiate();
                        obj.eventId = eventId;
                        obj.SocialDatetime = socialModified;
                        _sqlClient.SaveUtility(obj);
                    }
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Insert NewsFeed Error : " + ex?.Message);
            }
        }
        #endregion

        #region Notification
        public async Task<string> GetNotifications(string AuthToken, int eventId)
        {
            if (Utils.IsLauncherApp() && Utils.comeFromPush == Constants.NotificationConstants.Push)
            {
                SQLClient.DisposeSQLClient(dispose: false);
                _sqlClient = SQLClient.getInstance();
            }

            try
            {
                string strReqBody;
                var createdSince = string.Empty;

                List<Models.Dialogue> lstDialogue = _sqlClient.GetDialogues(eventId);
                var utility = _sqlClient.GetUtility(eventId);
                if (lstDialogue.Count > 0 && utility.Count > 0)
                {
                    createdSince = utility[0].NotificationDatetime.ToString("u");
                    strReqBody = "auth=" + AuthToken + "&createdSince=" + createdSince;
                    Core.HelperClasses.Logger.PrintConsoleMessage(strReqBody);
                }
                else
                {
                    strReqBody = "auth=" + AuthToken;
                }

                var client = new HttpClient();
                var reqbody = new StringContent(strReqBody);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Notification/ListAllNotifications", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                Core.HelperClasses.Logger.PrintConsoleMessage("Response Notifications  : " + response);
                if (!string.IsNullOrEmpty(response))
                {

                    JObject res = JObject.Parse(response);

                    Dialogue(res, eventId);

                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Notification Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public void Dialogue(JObject resObj, int eventId)
        {
            try
            {
                var deleted = JArray.Parse(resObj[Constants.JsonKeys.DeletedNotifications].ToString());
                if (deleted.Count() > 0)
                {
                    for (int i = 0; i < deleted.Count; i++)
                    {
                        _sqlClient.deleteDialogue(Convert.ToInt32(deleted[i].ToString()));
                        _sqlClient.DeleteSubDialogues(Convert.ToInt32(deleted[i].ToString()));
                    }
                }

                DateTime notificationModified = DateHelper.ParseDateSafeWithoutMinDateDefault(resObj[Constants.JsonKeys.RequestTime]);

                var arr = JArray.Parse(resObj[Constants.JsonKeys.Notifications].ToString());

                if (arr.Count() > 0)
                {
                    for (int i = 0; i < arr.Count; i++)
                    {
                        Models.Dialogue item = Models.Dialogue.ParseFromJson((JObject)arr[i], eventId);

                        lock (lockObj)
                        {
                            if (SQLClient.getInstance().GetItemFromDialogues(Convert.ToInt32(item.NotificationId)) is not null)
                            {
                                _sqlClient.UpdateDialogue(item, eventId);
                            }
                            else
                            {
                                _sqlClient.SaveDialogue(item);
                            }

                            //notification options
                            if (arr[i][Constants.JsonKeys.NotificationOptions] is not null)
                            {
                                int notificationID = (arr[i][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.Id])?.ToString()) : 0;
                                var selectedOptions = _sqlClient.GetSelectedOptions(notificationID).ToList();
                                var oldScaleOptionResponse = _sqlClient.GetNotificationOptionsItem(notificationID, eventId).ToList();
                                _sqlClient.DeleteNotificationOptions(notificationID);
                                var optionArr = JArray.Parse(arr[i][Constants.JsonKeys.NotificationOptions].ToString());
                                for (int j = 0; j < optionArr.Count; j++)
                                {
                                    NotificationOptions notificationOption = new NotificationOptions()
                                    {
                                        eventId = eventId,

                                        NotificationId = notificationID,
                                        NotificationItemId = (optionArr[j][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((optionArr[j][Constants.JsonKeys.Id])?.ToString()) : 0,
                                        Text = (optionArr[j][Constants.JsonKeys.Text] is not null) ? (optionArr[j][Constants.JsonKeys.Text])?.ToString() : string.Empty,
                                        IsSelected = 0,
                                        NotificationItemInitialRank = (optionArr[j][Constants.JsonKeys.SortOrder] is not null) ? Convert.ToInt32((optionArr[j][Constants.JsonKeys.SortOrder])?.ToString()) : 0,
                                        GivenScaleValue = -1
                                    };

                                    if (selectedOptions.Any() && selectedOptions.Count(a => a == notificationOption.NotificationItemId) > 0)
                                    {
                                        //then it means this is already selected by user.
                                        notificationOption.IsSelected = 1;
                                    }
                                    if (oldScaleOptionResponse is not null && oldScaleOptionResponse.Count > 0 && oldScaleOptionResponse.Any(y => y.NotificationItemId == notificationOption.NotificationItemId))
                                    {
                                        NotificationOptions savedOption = oldScaleOptionResponse.First(x => x.NotificationItemId == notificationOption.NotificationItemId);
                                        if (savedOption is not null)
                                        {
                                            if (savedOption.NotificationItemGivenRank != 0)
                                            {
                                                notificationOption.NotificationItemGivenRank = savedOption.NotificationItemGivenRank;
                                            }
                                            if (savedOption.GivenScaleValue != -1)
                                            {
                                                notificationOption.GivenScaleValue = savedOption.GivenScaleValue;
                                            }
                                        }
                                    }
                                    _sqlClient.SaveNotificationOption(notificationOption);
                                }
                            }

                            //notification dimensions
                            if (arr[i][Constants.JsonKeys.NotificationDimensions] is not null)
                            {
                                int notificationId = (arr[i][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.Id])?.ToString()) : 0;
                                _sqlClient.DeleteNotificationDimension(notificationId);
                                var dimensionArray = JArray.Parse(arr[i][Constants.JsonKeys.NotificationDimensions].ToString());
                                if (dimensionArray.Count > 0)
                                {
                                    for (int j = 0; j < dimensionArray.Count; j++)
                                    {
                                        ScaleStatementDimensions dimensions = new ScaleStatementDimensions()
                                        {
                                            Id = (dimensionArray[j][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((dimensionArray[j][Constants.JsonKeys.Id])?.ToString()) : 0,
                                            Label = (dimensionArray[j]["NotificationDimensionLabel"] is not null) ? (dimensionArray[j]["NotificationDimensionLabel"])?.ToString() : string.Empty,
                                            Value = (dimensionArray[j]["NotificationDimensionValue"] is not null) ? Convert.ToInt32((dimensionArray[j]["NotificationDimensionValue"])?.ToString()) : 0,
                                            NotificationId = (arr[i][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                                            EventId = eventId
                                        };
                                        if (dimensions is not null)
                                            _sqlClient.SaveNotificationDimension(dimensions);
                                    }
                                }
                            }

                            //Question Sub-Questions
                            if (arr[i][Constants.JsonKeys.QuestionSubNotifications] is not null)
                            {
                                var subQsArr = JArray.Parse(arr[i][Constants.JsonKeys.QuestionSubNotifications].ToString());

                                if (subQsArr.Count > 0)
                                {
                                    int idForIdentity = 0;
                                    var lstSubNotificationIds = new List<int>();
                                    for (int j = 0; j < subQsArr.Count; j++)
                                    {
                                        Models.Dialogue subDialogue = Models.Dialogue.ParseFromJson((JObject)subQsArr[j], eventId);

                                        //Upsert BEGINS
                                        idForIdentity = j;
                                        subDialogue.IndentityId = idForIdentity;

                                        lstSubNotificationIds.Add(subDialogue.NotificationId);

                                        if (SQLClient.getInstance().GetItemFromDialogues(Convert.ToInt32(subDialogue.NotificationId)) is not null)
                                        {
                                            _sqlClient.UpdateDialogue(subDialogue, eventId);
                                        }
                                        else
                                        {
                                            _sqlClient.SaveDialogue(subDialogue);
                                        }

                                        //notification options
                                        if (subQsArr[j][Constants.JsonKeys.NotificationOptions] is not null)
                                        {
                                            int subNotificationID = (subQsArr[j][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((subQsArr[j][Constants.JsonKeys.Id])?.ToString()) : 0;
                                            var subSelectedOptions = _sqlClient.GetSelectedOptions(subNotificationID).ToList();
                                            var oldSubScaleOptionResponse = _sqlClient.GetNotificationOptionsItem(subNotificationID, eventId).ToList();
                                            _sqlClient.DeleteNotificationOptions(subNotificationID);
                                            var optionArr = JArray.Parse(subQsArr[j][Constants.JsonKeys.NotificationOptions].ToString());
                                            for (int k = 0; k < optionArr.Count; k++)
                                            {
                                                NotificationOptions notificationOption = new NotificationOptions()
                                                {
                                                    eventId = eventId,

                                                    NotificationId = subNotificationID,
                                                    NotificationItemId = (optionArr[k][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((optionArr[k][Constants.JsonKeys.Id])?.ToString()) : 0,
                                                    Text = (optionArr[k][Constants.JsonKeys.Text] is not null) ? (optionArr[k][Constants.JsonKeys.Text])?.ToString() : string.Empty,
                                                    IsSelected = 0,
                                                    NotificationItemInitialRank = (optionArr[k][Constants.JsonKeys.SortOrder] is not null) ? Convert.ToInt32((optionArr[k][Constants.JsonKeys.SortOrder])?.ToString()) : 0,
                                                    GivenScaleValue = -1
                                                };

                                                if (subSelectedOptions.Any() && subSelectedOptions.Count(a => a == notificationOption.NotificationItemId) > 0)
                                                {
                                                    //then it means this is already selected by user.
                                                    notificationOption.IsSelected = 1;
                                                }
                                                if (oldSubScaleOptionResponse is not null && oldSubScaleOptionResponse.Count > 0 && oldSubScaleOptionResponse.Any(y => y.NotificationItemId == notificationOption.NotificationItemId))
                                                {
                                                    NotificationOptions savedOption = oldSubScaleOptionResponse.First(x => x.NotificationItemId == notificationOption.NotificationItemId);
                                                    if (savedOption is not null)
                                                    {
                                                        if (savedOption.NotificationItemGivenRank != 0)
                                                        {
                                                            notificationOption.NotificationItemGivenRank = savedOption.NotificationItemGivenRank;
                                                        }
                                                        if (savedOption.GivenScaleValue != -1)
                                                        {
                                                            notificationOption.GivenScaleValue = savedOption.GivenScaleValue;
                                                        }
                                                    }
                                                }
                                                _sqlClient.SaveNotificationOption(notificationOption);
                                            }
                                        }

                                        //notification dimensions
                                        if (subQsArr[j][Constants.JsonKeys.NotificationDimensions] is not null)
                                        {
                                            int notifcationID = (subQsArr[j][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((subQsArr[j][Constants.JsonKeys.Id])?.ToString()) : 0;
                                            _sqlClient.DeleteNotificationDimension(notifcationID);
                                            var dimensionArray = JArray.Parse(subQsArr[j][Constants.JsonKeys.NotificationDimensions].ToString());
                                            if (dimensionArray.Count > 0)
                                            {
                                                for (int k = 0; k < dimensionArray.Count; k++)
                                                {
                                                    ScaleStatementDimensions dimensions = new ScaleStatementDimensions()
                                                    {
                                                        Id = (dimensionArray[k][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((dimensionArray[k][Constants.JsonKeys.Id])?.ToString()) : 0,
                                                        Label = (dimensionArray[k]["NotificationDimensionLabel"] is not null) ? (dimensionArray[k]["NotificationDimensionLabel"])?.ToString() : string.Empty,
                                                        Value = (dimensionArray[k]["NotificationDimensionValue"] is not null) ? Convert.ToInt32((dimensionArray[k]["NotificationDimensionValue"])?.ToString()) : 0,
                                                        NotificationId = (subQsArr[j][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((subQsArr[j][Constants.JsonKeys.Id])?.ToString()) : 0,
                                                        EventId = eventId
                                                    };
                                                    if (dimensions is not null)
                                                        _sqlClient.SaveNotificationDimension(dimensions);
                                                }
                                            }
                                        }
                                    }

                                    var previouslySavedSubNotIds = SQLClient.getInstance().GetSubNotificationIdsForSurvey(Convert.ToInt32((arr[i][Constants.JsonKeys.Id]).ToString()));
                                    if (previouslySavedSubNotIds is not null && previouslySavedSubNotIds.Count > 0 && previouslySavedSubNotIds.FirstOrDefault() != 0)
                                    {
                                        var removableSubNotIds = previouslySavedSubNotIds.Except(lstSubNotificationIds).ToList();
                                        foreach (var subNotId in removableSubNotIds)
                                        {
                                            SQLClient.getInstance().deleteDialogue(subNotId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (_sqlClient.GetUtility(eventId).Count > 0)
                {
                    _sqlClient.UpdateDialogueDatetime(eventId, notificationModified);
                }
                else
                {
                    Utility obj = Utility.Instanstiate();
                    obj.eventId = eventId;
                    obj.NotificationDatetime = notificationModified;
                    _sqlClient.SaveUtility(obj);
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Dialogue Error : " + ex?.Message);
            }
        }
        public async Task<string> PostOptionFeedback(string authToken, int notificationId, List<string> ids)
        {
            var resp = string.Empty;
            var strIds = string.Empty;
            try
            {
                foreach (var itm in ids)
                {
                    if (ids != null)
                        strIds += "&";
                    strIds += "optionIds" + "=" + itm;
                }
                var client = new HttpClient();
                var strBody = "auth=" + authToken + "&notificationId=" + notificationId.ToString() + "&optionIds=" + strIds;
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Notification/PostOptionFeedback", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    resp = Convert.ToBoolean((obj[Constants.JsonKeys.ErrorOccured]).ToString()) ? Constants.ResponseStatusTypes.Failed : Constants.ResponseStatusTypes.Success;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Post FeedBack Error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }
        public async Task<Core.Model.DialogueResponse> PostPickCorrectAnswerOptionFeedback(string authToken, int notificationId, string ids)
        {
            var resp = new Core.Model.DialogueResponse();
            var strIds = string.Empty;
            try
            {
                strIds = ids;

                var client = new HttpClient();
                var strBody = "auth=" + authToken + "&notificationId=" + notificationId.ToString() + "&optionIds=" + strIds;
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Notification/PostPickCorrectAnswerOptionFeedback", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    resp = JsonConvert.DeserializeObject<Core.Model.DialogueResponse>(response);
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Post Pick Correct FeedBack Error : " + ex?.Message);
                resp = null;
            }
            return resp;
        }
        public async Task<string> PostTextFeedback(string authToken, int notificationId, string text)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var strBody = "auth=" + authToken + "&notificationId=" + notificationId.ToString() + "&text=" + WebUtility.UrlEncode(text);
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Notification/PostTextFeedback", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    resp = Convert.ToBoolean((obj[Constants.JsonKeys.ErrorOccured]).ToString()) ? Constants.ResponseStatusTypes.Failed : Constants.ResponseStatusTypes.Success;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Post TextFeedback Error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }
        public async Task<string> ViewResponses(string authToken, int Id, string noResponseMessage = "")
        {
            string dataString;
            try
            {
                var client = new HttpClient();
                ;
                var strBody = "auth=" + authToken + "&Id=" + Id.ToString();
                dataString = BaseUrl + "/Notification/ViewResponses?" + strBody;
                dataString += "&participantId=" + Utils.GetMyParticipantId() + "&message=" + noResponseMessage;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("View Responses Error : " + ex?.Message);

                dataString = "fail";
            }
            return dataString;
        }
        public async Task<string> ViewMyResponses(string authToken, int Id, string noResponseMessage = "")
        {
            string dataString;
            try
            {
                var client = new HttpClient();
                ;
                var strBody = "auth=" + authToken + "&Id=" + Id.ToString();
                dataString = BaseUrl + "/Notification/ViewMyResponses?" + strBody;
                dataString += "&participantId=" + Utils.GetMyParticipantId() + "&showmyresponse=true" + "&message=" + noResponseMessage;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("View Responses Error : " + ex?.Message);

                dataString = "fail";
            }
            return dataString;
        }
        public async Task<string> PostRankingDialougeFeedback(string auth, List<Core.Model.RankingDialougeResponse> responseList, int notificationId)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject
                        (new Core.Model.RankingDialougeResponseRoot() { rankingDialougeResponses = responseList, notificationId = notificationId }), Encoding.UTF8, "application/json");

                var response = await client.PostAsync(BaseUrl + "/Notification/PostRankingFeedback?auth=" + auth, jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response Ranking Dialouge Feedback :" + response?.ToString());

                    RenleDex.Forms.Models.ResponseModel model = new RenleDex.Forms.Models.ResponseModel();
                    resp = (JsonConvert.DeserializeObject<RenleDex.Forms.Models.ResponseModel>(response).ErrorOccured ?
                        Constants.ResponseStatusTypes.Failure : Constants.ResponseStatusTypes.Success);
                }
                else
                {
                    resp = Constants.ResponseStatusTypes.Failure;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Program Question Option Feedback error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }
        public async Task<string> PostScalingDialougeFeedback(string auth, List<Core.Model.ScalingDialougeResponse> responseList, int notificationId)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject
                        (new Core.Model.ScalingDialougeResponseRoot() { scalingDialougeResponses = responseList, notificationId = notificationId }), Encoding.UTF8, "application/json");

                var response = await client.PostAsync(BaseUrl + "/Notification/PostScalingDialogueFeedback?auth=" + auth, jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response Scaling Dialouge Feedback :" + response?.ToString());

                    RenleDex.Forms.Models.ResponseModel model = new RenleDex.Forms.Models.ResponseModel();
                    resp = (JsonConvert.DeserializeObject<RenleDex.Forms.Models.ResponseModel>(response).ErrorOccured ?
                        Constants.ResponseStatusTypes.Failure : Constants.ResponseStatusTypes.Success);
                }
                else
                {
                    resp = Constants.ResponseStatusTypes.Failure;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Program Question Option Feedback error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        public async Task<string> GetPushNotificationPermission(string authToken)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var strBody = "auth=" + authToken;
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/PushNotification/GetPushNotificationPermission", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    resp = Convert.ToBoolean((obj["push"]).ToString()) ? Constants.ResponseStatusTypes.Success : Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get Pushnotification Permission Error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }
        public async Task<string> SetPushNotificationPermission(string authToken, Boolean val)
        {

            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var strBody = "auth=" + authToken + "&allowPush=" + val;
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/PushNotification/SetPushNotificationPermission", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    resp = Convert.ToBoolean((obj[Constants.JsonKeys.Success]).ToString()) ? Constants.ResponseStatusTypes.Success : Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintConsoleMessage("Set Pushnotification Permission Error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        #endregion

        #region Participants
        public async Task<string> GetParticipants(string AuthToken, int eventId)
        {
            if (eventId == 0)
                return "EventIdZero";

            var isEligible = true;
            var resp = string.Empty;

            lock (this)
            {
                if (GetParticipantsInProgress)
                {
                    isEligible = false;
                }
                else
                {
                    GetParticipantsInProgress = true;
                }
            }

            if (isEligible)
            {
                try
                {
                    var modifiedSince = string.Empty;

                    string strReqBody;
                    var IsParticipants = _sqlClient.ContainsParticipants(eventId);
                    var utility = _sqlClient.GetUtility(eventId);
                    if (IsParticipants && utility.Count > 0)
                    {
                        modifiedSince = utility[0].ParticipantDatetime.ToString("u");
                        strReqBody = "auth=" + AuthToken + "&modifiedSince=" + modifiedSince;
                    }
                    else
                    {
                        strReqBody = "auth=" + AuthToken;
                    }

                    var client = new HttpClient();
                    var content = new StringContent(strReqBody);
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    var response = await client.PostAsync(BaseUrl + "/Participant/Index", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (!string.IsNullOrEmpty(response))
                    {
                        JObject res = JObject.Parse(response);
                        Patrticipants(res, eventId);

                        resp = Constants.ResponseStatusTypes.Success;
                    }
                    else
                    {
                        resp = Constants.ResponseStatusTypes.Failed;
                    }
                }
                catch (Exception ex)
                {
                    Core.HelperClasses.Logger.PrintErrorMessage("Get Participants List Error : " + ex?.Message);

                    resp = Constants.ResponseStatusTypes.Retry;
                }
                finally
                {
                    GetParticipantsInProgress = false;
                }
            }
            return resp;
        }
        public void Patrticipants(JObject resObj, int eventId)
        {
            try
            {
                //delete participants
                var delParticipant = JArray.Parse(resObj["DeletedParticipants"].ToString());
                if (delParticipant.Count() > 0)
                {
                    for (int i = 0; i < delParticipant.Count; i++)
                    {
                        _sqlClient.deleteParticipants(Convert.ToInt32(delParticipant[i].ToString()));
                    }
                }

                DateTime participantModified = DateHelper.ParseDateSafeWithoutMinDateDefault(resObj["RequestTime"]);

                var arr = JArray.Parse(resObj["Participants"].ToString());


                var lstParticipantsNew = new List<Participants>();
                var lstParticipantsUpdate = new List<Participants>();
                var batchSize = 300;
                for (int i = 0; i < arr.Count; i++)
                {
                    _sqlClient.deleteParticipantInterest(Convert.ToInt32((arr[i][Constants.JsonKeys.Id]).ToString()));
                    Participants item = new Participants()
                    {
                        eventId = eventId,

                        OwningUserId = (arr[i][Constants.JsonKeys.OwningUserId] is not null) ? (arr[i][Constants.JsonKeys.OwningUserId])?.ToString() : string.Empty,
                        ParticipantId = (arr[i][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                        ModifiedUtc = (arr[i][Constants.JsonKeys.ModifiedUtc] is not null) ? (arr[i][Constants.JsonKeys.ModifiedUtc])?.ToString() : string.Empty,
                        Company = (arr[i][Constants.JsonKeys.Company] is not null) ? (arr[i][Constants.JsonKeys.Company])?.ToString().TrimStart() : string.Empty,
                        LastName = (arr[i][Constants.JsonKeys.LastName] is not null) ? (arr[i][Constants.JsonKeys.LastName])?.ToString().TrimStart() : string.Empty,
                        FirstName = (arr[i][Constants.JsonKeys.FirstName] is not null) ? (arr[i][Constants.JsonKeys.FirstName])?.ToString().TrimStart() : string.Empty,
                        PhotoUrl = (arr[i][Constants.JsonKeys.PhotoUrl] is not null) ? (arr[i][Constants.JsonKeys.PhotoUrl])?.ToString() : string.Empty,
                        IconUrl = (arr[i][Constants.JsonKeys.IconUrl] is not null) ? (arr[i][Constants.JsonKeys.IconUrl])?.ToString() : string.Empty,
                        Phone = (arr[i][Constants.JsonKeys.Phone] is not null) ? (arr[i][Constants.JsonKeys.Phone])?.ToString() : string.Empty,
                        Email = (arr[i][Constants.JsonKeys.Email] is not null) ? (arr[i][Constants.JsonKeys.Email])?.ToString() : string.Empty,
                        TwitterHandle = (arr[i][Constants.JsonKeys.TwitterHandle] is not null) ? (arr[i][Constants.JsonKeys.TwitterHandle])?.ToString() : string.Empty,
                        FacebookProfileId = (arr[i][Constants.JsonKeys.FacebookProfileId] is not null) ? (arr[i][Constants.JsonKeys.FacebookProfileId])?.ToString() : string.Empty,
                        LinkedInPublicProfileUrl = (arr[i][Constants.JsonKeys.LinkedInPublicProfileUrl] is not null) ? (arr[i][Constants.JsonKeys.LinkedInPublicProfileUrl])?.ToString() : string.Empty,
                        Notes = (arr[i][Constants.JsonKeys.Notes] is not null) ? (arr[i][Constants.JsonKeys.Notes])?.ToString() : string.Empty,
                        Title = (arr[i][Constants.JsonKeys.Title] is not null) ? (arr[i][Constants.JsonKeys.Title])?.ToString() : string.Empty,
                        Instagram = (arr[i][Constants.JsonKeys.Instagram] is not null) ? (arr[i][Constants.JsonKeys.Instagram])?.ToString() : string.Empty,
                        Website = (arr[i][Constants.JsonKeys.Website] is not null) ? (arr[i][Constants.JsonKeys.Website])?.ToString() : string.Empty,
                    };

                    if (!string.IsNullOrEmpty(item.FirstName))
                    {
                        item.FirstName = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(item.FirstName);
                    }
                    if (!string.IsNullOrEmpty(item.LastName))
                    {
                        item.LastName = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(item.LastName);
                    }
                    //interests
                    if (arr[i][Constants.JsonKeys.Interests] is not null)
                    {
                        var interestArr = JArray.Parse(arr[i][Constants.JsonKeys.Interests].ToString());
                        for (int j = 0; j < interestArr.Count; j++)
                        {
                            ParticipantInterest iIntre = new ParticipantInterest()
                            {
                                EventId = eventId,

                                participantId = (arr[i][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                                title = (interestArr[j])?.ToString() ?? string.Empty,
                            };
                            _sqlClient.SaveParticipantInterest(iIntre);
                        }
                    }
                    lock (lockObj)
                    {
                        var oldItem = SQLClient.getInstance().GetItemFromParticipantList(Convert.ToInt32((arr[i][Constants.JsonKeys.Id]).ToString()), eventId);
                        if (oldItem is not null)
                        {
                            item.Id = oldItem.Id;
                            item.IsFavorite = oldItem.IsFavorite;
                            item.Note = oldItem.Note;
                            lstParticipantsUpdate.Add(item);

                            if (lstParticipantsUpdate.Count() >= batchSize)
                            {
                                _sqlClient.UpdateBatchParticipants(lstParticipantsUpdate);
                                lstParticipantsUpdate = new List<Participants>();
                            }
                        }
                        else
                        {
                            lstParticipantsNew.Add(item);

                            if (lstParticipantsNew.Count() >= batchSize)
                            {
                                _sqlClient.InsertBatchParticipants(lstParticipantsNew);
                                lstParticipantsNew = new List<Participants>();
                            }
                        }

                        if (i == arr.Count - 1)
                        {
                            _sqlClient.UpdateBatchParticipants(lstParticipantsUpdate);
                            _sqlClient.InsertBatchParticipants(lstParticipantsNew);
                        }
                    }
                }

                if (_sqlClient.GetUtility(eventId).Count > 0)
                {
                    _sqlClient.UpdateParticipantDatetime(eventId, participantModified);
                }
                else
                {
                    Utility obj = Utility.Instanstiate();
                    obj.eventId = eventId;
                    obj.ParticipantDatetime = participantModified;
                    _sqlClient.SaveUtility(obj);
                }

            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Patrticipants Error : " + ex?.Message);
            }
        }

        #endregion


        #region Push Notifications
        public async Task<string> RegisterDevice(string AuthToken, string deviceToken)
        {
            try
            {
                var deviceId = string.Empty;
                var strbody = "auth=" + AuthToken + "&uri=" + deviceToken;
                var client = new HttpClient();
                var reqbody = new StringContent(strbody);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/PushNotification/RegisterAndroid", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                Core.HelperClasses.Logger.PrintConsoleMessage("RegisteriPhone : " + response?.ToString());

                return string.IsNullOrEmpty(response) ? Constants.ResponseStatusTypes.Failed : Constants.ResponseStatusTypes.Success;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Register Device Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }

        public async Task<string> RegisterAndroidFCM(string AuthToken, string deviceToken)
        {
            try
            {
                var deviceId = string.Empty;
                var strbody = "auth=" + AuthToken + "&uri=" + deviceToken;
                var client = new HttpClient();
                var reqbody = new StringContent(strbody);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/PushNotification/RegisterAndroidFCM", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                Core.HelperClasses.Logger.PrintConsoleMessage("RegisterAndroidFCM : " + response?.ToString());

                return string.IsNullOrEmpty(response) ? Constants.ResponseStatusTypes.Failed : Constants.ResponseStatusTypes.Success;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Register Device Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }

        public async Task<string> RegisterWinDevice(string AuthToken, string deviceToken)
        {
            try
            {
                var deviceId = string.Empty;
                var strbody = "auth=" + AuthToken + "&uri=" + WebUtility.UrlEncode(deviceToken);
                var client = new HttpClient();
                var reqbody = new StringContent(strbody);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/PushNotification/RegisterWindows", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                Core.HelperClasses.Logger.PrintConsoleMessage("RegisterWindows : " + response?.ToString());

                return string.IsNullOrEmpty(response) ? Constants.ResponseStatusTypes.Failed : Constants.ResponseStatusTypes.Success;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Register Device Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public async Task<string> UnRegisterDevice(string AuthToken, string deviceToken)
        {
            try
            {
                var deviceId = string.Empty;
                var strbody = "auth=" + AuthToken + "&uri=" + deviceToken;
                var client = new HttpClient();
                var reqbody = new StringContent(strbody);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/PushNotification/Unregister", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                Core.HelperClasses.Logger.PrintConsoleMessage("UnRegisteriPhone : " + response?.ToString());

                return string.IsNullOrEmpty(response) ? Constants.ResponseStatusTypes.Failed : Constants.ResponseStatusTypes.Success;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("UnRegister Device Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        #endregion

        #region Brands

        public async Task<string> GetBrandList(string AuthToken)
        {
            try
            {
                string strReqBody;
                var modifiedSince = string.Empty;

                var lstbrands = _sqlClient.GetBrandList();
                var utility = _sqlClient.GetUtility();
                if (lstbrands.Count > 0 && utility.Count > 0)
                {
                    modifiedSince = utility[0].BrandDatetime.ToString("u");
                    strReqBody = "auth=" + AuthToken + "&modifiedSince=" + modifiedSince;
                }
                else
                {
                    strReqBody = "auth=" + AuthToken;
                }

                var client = new HttpClient();
                var content = new StringContent(strReqBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Brand/ListBrand", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                Core.HelperClasses.Logger.PrintConsoleMessage("GetBrands : " + response);

                if (!string.IsNullOrEmpty(response))
                {
                    JObject res = JObject.Parse(response);
                    Brand(res);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get All BrandsList error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }

        public void Brand(JObject resObj)
        {
            try
            {

                var deletedBrand = JArray.Parse(resObj["DeletedBrands"].ToString());
                if (deletedBrand.Count() > 0)
                {
                    for (int i = 0; i < deletedBrand.Count; i++)
                    {
                        _sqlClient.deleteBrandOption(Convert.ToInt32(deletedBrand[i].ToString()));
                        _sqlClient.deleteBrand(Convert.ToInt32(deletedBrand[i].ToString()));
                    }
                }

                DateTime brandModified = DateHelper.ParseDateSafeWithoutMinDateDefault(resObj[Constants.JsonKeys.RequestTime]);

                var arr = JArray.Parse(resObj["Brands"].ToString());
                for (int i = 0; i < arr.Count; i++)
                {
                    Brand brand = new Brand()
                    {
                        brandId = (arr[i][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                        Title = (arr[i][Constants.JsonKeys.Title] is not null) ? (arr[i][Constants.JsonKeys.Title])?.ToString() : string.Empty,
                        Description = (arr[i][Constants.JsonKeys.Description] is not null) ? (arr[i][Constants.JsonKeys.Description])?.ToString() : string.Empty,
                        BrandTypeItemId = (arr[i][Constants.JsonKeys.BrandTypeItemId] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.BrandTypeItemId])?.ToString()) : 0,
                        ContentUrl = (arr[i][Constants.JsonKeys.ContentUrl] is not null) ? (arr[i][Constants.JsonKeys.ContentUrl])?.ToString() : string.Empty,
                        EnableToSelectMultipleOptions = (arr[i][Constants.JsonKeys.EnableToSelectMultipleOptions] is not null) ? Convert.ToBoolean((arr[i][Constants.JsonKeys.EnableToSelectMultipleOptions])?.ToString()) : false,
                        EnableResponseAnonymously = (arr[i][Constants.JsonKeys.EnableResponseAnonymously] is not null) ? Convert.ToBoolean((arr[i][Constants.JsonKeys.EnableResponseAnonymously])?.ToString()) : false,
                        EnableResultToShowInApp = (arr[i][Constants.JsonKeys.EnableResultToShowInApp] is not null) ? Convert.ToBoolean((arr[i][Constants.JsonKeys.EnableResultToShowInApp])?.ToString()) : false,
                        IsSentPublish = (arr[i][Constants.JsonKeys.IsSentPublish] is not null) ? Convert.ToBoolean((arr[i][Constants.JsonKeys.IsSentPublish])?.ToString()) : false,
                        SortOrder = (arr[i][Constants.JsonKeys.SortOrder] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.SortOrder])?.ToString()) : 0,
                        BrandTypeName = (arr[i][Constants.JsonKeys.BrandTypeName] is not null) ? (arr[i][Constants.JsonKeys.BrandTypeName])?.ToString() : string.Empty,
                        isRead = false,
                        TextAnswer = string.Empty,
                    };

                    lock (lockObj)
                    {
                        if (arr[i][Constants.JsonKeys.BrandOptions] is not null)
                        {
                            _sqlClient.deleteBrandOption(Convert.ToInt32((arr[i][Constants.JsonKeys.Id]).ToString()));
                            var brandOptionArr = JArray.Parse(arr[i][Constants.JsonKeys.BrandOptions].ToString());
                            for (int j = 0; j < brandOptionArr.Count; j++)
                            {
                                BrandOptions option = new BrandOptions()
                                {
                                    brandId = (arr[i][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((arr[i][Constants.JsonKeys.Id])?.ToString()) : 0,
                                    subBrandId = (brandOptionArr[j][Constants.JsonKeys.Id] is not null) ? Convert.ToInt32((brandOptionArr[j][Constants.JsonKeys.Id])?.ToString()) : 0,
                                    Text = (brandOptionArr[j][Constants.JsonKeys.Text] is not null) ? (brandOptionArr[j][Constants.JsonKeys.Text])?.ToString() : string.Empty,
                                    IsSelected = 0
                                };
                                _sqlClient.SaveBrandOption(option);
                            }
                        }
                        if (SQLClient.getInstance().GetItemFromBrandList(Convert.ToInt32((arr[i][Constants.JsonKeys.Id]).ToString())) is not null)
                        {
                            _sqlClient.UpdateBrand(brand);
                        }
                        else
                        {
                            _sqlClient.SaveBrand(brand);
                        }
                    }
                }

                if (_sqlClient.GetUtility().Count > 0)
                {
                    _sqlClient.UpdateBrandDatetime(brandModified);
                }
                else
                {
                    Utility obj = Utility.Instanstiate();
                    obj.BrandDatetime = brandModified;
                    obj.utilityId = 1;
                    _sqlClient.SaveUtility(obj);
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Brand Error : " + ex?.Message);
            }
        }
        public async Task<string> BrandPostOptionFeedback(string authToken, int brandId, List<string> ids)
        {
            var resp = string.Empty;
            var strIds = string.Empty;
            try
            {
                foreach (var itm in ids)
                {
                    if (ids != null)
                        strIds += "&";
                    strIds += "optionIds" + "=" + itm;
                }
                var client = new HttpClient();
                var strBody = "auth=" + authToken + "&brandId=" + brandId.ToString() + strIds;
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Brand/PostOptionFeedback", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    resp = Convert.ToBoolean((obj[Constants.JsonKeys.ErrorOccured]).ToString()) ? Constants.ResponseStatusTypes.Failed : Constants.ResponseStatusTypes.Success;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Brand PostFeedBack Error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }
        public async Task<string> BrandPostTextFeedback(string authToken, int brandId, string text)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var strBody = "auth=" + authToken + "&brandId=" + brandId.ToString() + "&text=" + WebUtility.UrlEncode(text);
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Brand/PostTextFeedback", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    resp = Convert.ToBoolean((obj[Constants.JsonKeys.ErrorOccured]).ToString()) ? Constants.ResponseStatusTypes.Failed : Constants.ResponseStatusTypes.Success;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Brand Post TextFeedback Error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }
        public async Task<string> BrandViewResponses(string authToken, int Id, string noRespMsg = "")
        {
            string resp;
            try
            {
                var client = new HttpClient();
                ;
                var strBody = "auth=" + authToken + "&brandId=" + Id.ToString();
                resp = BaseUrl + "/brand/ViewResponses?" + strBody;
                resp += "&participantId=" + Utils.GetMyParticipantId() + "&message=" + noRespMsg;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Brand ViewResponses Error : " + ex?.Message);

                resp = "fail";
            }
            return resp;
        }
        public async Task<string> ViewBrandsMyResponses(string authToken, int Id, string noRespMsg = "")
        {
            string resp;
            try
            {
                var client = new HttpClient();
                ;
                var strBody = "auth=" + authToken + "&brandId=" + Id.ToString();
                resp = BaseUrl + "/brand/ViewMyResponses?" + strBody;
                resp += "&participantId=" + Utils.GetMyParticipantId() + "&showmyresponse=true" + "&message=" + noRespMsg;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("View Responses Error : " + ex?.Message);

                resp = "fail";
            }
            return resp;
        }
        #endregion

        #region Self check in
        public async Task<SelfCheckInResponseModel> ParticipantSelfCheckIn(string AuthToken)
        {
            try
            {
                var strBody = "auth=" + AuthToken;

                var client = new HttpClient();
                var reqbody = new StringContent(strBody);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Participant/SetParticpantApplicationInstanceSelfCheckInStatus", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                Core.HelperClasses.Logger.PrintConsoleMessage("Response Notifications  : " + response);

                if (!string.IsNullOrEmpty(response))
                {
                    JObject res = JObject.Parse(response);

                    return JsonConvert.DeserializeObject<SelfCheckInResponseModel>(response);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Notification Error : " + ex?.Message);
                return null;
            }
        }

        #endregion

        public async Task<string> ReportAdvertisementClick(string authToken, int AdvtId)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var strBody = "auth=" + authToken + "&id=" + AdvtId.ToString();
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Analytics/ReportAdvertisementClick", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    JObject obj = JObject.Parse(response);
                    resp = Convert.ToBoolean((obj["Success"]).ToString()) ? Constants.ResponseStatusTypes.Success : Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Advertisement Error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        #region Image Gallery

        public async Task<string> GetImageGalleryUrl(string authToken)
        {
            string resp;
            try
            {
                var client = new HttpClient();
                ;
                var strBody = "auth=" + authToken;
                resp = BaseUrl + "/ImageGallery/ListImages?" + strBody;
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get Image Gallery Url Error : " + ex?.Message);

                resp = "fail";
            }
            return resp;
        }

        public async Task<string> GetGalleryJson(string authToken)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var strBody = "auth=" + authToken;
                Core.HelperClasses.Logger.PrintConsoleMessage("StrBody" + strBody);
                var content = new StringContent(strBody);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/ImageGallery/ListImagesJson", content).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    resp = response;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get Gallery Json error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        #endregion
        public async Task<bool> SetCheckInStatus(string authToken, bool checkedIn)
        {
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject(new { CheckedIn = checkedIn }));
                jsonBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await client.PostAsync(string.Format("{0}/Participant/SetCheckInStatus?auth={1}", BaseUrl, authToken), jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                var respObj = JObject.Parse(response);

                return Convert.ToBoolean(respObj["Success"].ToString());
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Set Check In Status Error : " + ex?.Message);
                throw;
            }
        }
        public async Task<bool> GetCheckInStatus(string authToken)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + authToken);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(string.Format("{0}/Participant/CheckedInStatus", BaseUrl), reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                var respObj = JObject.Parse(response);
                return Convert.ToBoolean(respObj["Success"].ToString());
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get Check In Status Error : " + ex?.Message);
                throw;
            }
        }
        public async Task<JObject> GetMyInformation(string AuthToken, int eventId)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + AuthToken);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/Participant/GetMyEventExtraInformation", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response GetMyInformation :" + response?.ToString());


                    var res = JObject.Parse(response);

                    _sqlClient.deleteAllMyInformation();
                    InsertMyExtraInformation(res, Convert.ToInt32(res["ParticipantId"].ToString()), eventId);

                    return res;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Get MyInformation Error : " + ex?.Message);

                return null;
            }
        }
        void InsertMyExtraInformation(JObject resObj, int ParticipantId, int eventId)
        {
            var arr = JArray.Parse(resObj["ParticipantKeyInformationData"] is not null ? resObj["ParticipantKeyInformationData"].ToString() : null);
            foreach (var res in arr)
            {
                var keyValue = res["KeyValue"].ToString() is not null ? res["KeyValue"].ToString() : string.Empty;
                var keyInformation = res["KeyInformation"].ToString() is not null ? res["KeyInformation"].ToString() : string.Empty;

                MyInformation obj = new MyInformation(ParticipantId != 0 ? ParticipantId : 0, keyValue, keyInformation);
                _sqlClient.SaveMyInformation(obj);

                var date = DateTime.Now;
                if (_sqlClient.GetUtility(eventId).Count > 0)
                {
                    _sqlClient.UpdateMyInformationDatetime(eventId, date);
                }
                else
                {
                    Utility utility = Utility.Instanstiate();
                    utility.eventId = eventId;
                    utility.MyInformationDateTime = date;
                    _sqlClient.SaveUtility(utility);
                }
            }
        }
        public async Task<string> CreateFeedPost(string Auth)
        {
            try
            {
                var client = new HttpClient();
                var reqbody = new StringContent("auth=" + Auth);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/ActivityFeed/CreateOrUpdateActivityFeedPost", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response CreateFeedPost :" + response?.ToString());

                    JObject res = JObject.Parse(response);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Failed;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Create Feed Post Info Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Retry;
            }
        }
        public async Task<RenleDex.Forms.Models.ResponseModel> LikeUnlikePost(string Auth, string activityFeedId, bool isLike)
        {
            RenleDex.Forms.Models.ResponseModel respModel = null;
            try
            {
                var client = new HttpClient();
                var data = "auth=" + Auth + "&firebaseId=" + activityFeedId + "&isLike=" + isLike;
                if (string.IsNullOrEmpty(Auth) || string.IsNullOrEmpty(activityFeedId) || string.IsNullOrEmpty(isLike.ToString()))
                {
                    return null;
                }
                var reqbody = new StringContent(data);

                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/ActivityFeed/PostLikeOrUnlike", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response LikeUnlikePost :" + response?.ToString());

                    JObject res = JObject.Parse(response);

                    respModel = new RenleDex.Forms.Models.ResponseModel();
                    respModel.ErrorOccured = res["ErrorOccured"] is not null ? (bool)res["ErrorOccured"] : false;
                    respModel.ErrorMessage = res["ErrorMessage"] is not null ? res["ErrorMessage"].ToString() : null;
                    respModel.FeedPostCommentId = res["FeedPostCommentId"] is not null ? res["FeedPostCommentId"].ToString() : null;
                    respModel.FireBaseId = res["FireBaseId"] is not null ? res["FireBaseId"].ToString() : null;
                    respModel.FeedPostId = res["FeedPostId"] is not null ? res["FeedPostId"].ToString() : null;
                    respModel.TotalActivityFeeds = res["TotalActivityFeeds"] is not null ? res["TotalActivityFeeds"].ToString() : null;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Create Feed Post Info Error : " + ex?.Message);
            }
            return respModel;
        }
        public async Task<RenleDex.Forms.Models.ResponseModel> PostComments(string Auth, string activityFeedId, string commentType, string commentText)
        {
            RenleDex.Forms.Models.ResponseModel respModel = null;
            JObject res = new JObject();
            try
            {
                var client = new HttpClient();
                var data = "auth=" + Auth + "&id=0" + "&firebaseId=" + WebUtility.UrlEncode(activityFeedId) + "&CommentType=" + WebUtility.UrlEncode(commentType) + "&comment=" + WebUtility.UrlEncode(commentText);

                if (string.IsNullOrEmpty(Auth) || string.IsNullOrEmpty(activityFeedId) ||
                    string.IsNullOrEmpty(commentType) || string.IsNullOrEmpty(commentText))
                {
                    return null;
                }
                var reqbody = new StringContent(data);

                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/ActivityFeed/PostComment", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {

                    Core.HelperClasses.Logger.PrintConsoleMessage("Response LikeUnlikePost :" + response?.ToString());

                    res = JObject.Parse(response);

                    respModel = new RenleDex.Forms.Models.ResponseModel();
                    respModel.ErrorOccured = res["ErrorOccured"] is not null ? (bool)res["ErrorOccured"] : false;
                    respModel.ErrorMessage = res["ErrorMessage"] is not null ? res["ErrorMessage"].ToString() : null;
                    respModel.FeedPostCommentId = res["FeedPostCommentId"] is not null ? res["FeedPostCommentId"].ToString() : null;
                    respModel.FireBaseId = res["FireBaseId"] is not null ? res["FireBaseId"].ToString() : null;
                    respModel.FeedPostId = res["FeedPostId"] is not null ? res["FeedPostId"].ToString() : null;
                    respModel.TotalActivityFeeds = res["TotalActivityFeeds"] is not null ? res["TotalActivityFeeds"].ToString() : null;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Create Feed Post Info Error : " + ex?.Message);
            }
            return respModel;
        }
        public async Task<RenleDex.Forms.Models.ResponseModel> UpdateComments(string Auth, string commentId, string commentType, string commentText)
        {
            RenleDex.Forms.Models.ResponseModel respModel = null;
            JObject res = new JObject();
            try
            {
                var client = new HttpClient();
                var data = "auth=" + Auth + "&id=" + WebUtility.UrlEncode(commentId) + "&CommentType=" + WebUtility.UrlEncode(commentType) + "&comment=" + WebUtility.UrlEncode(commentText);

                if (string.IsNullOrEmpty(Auth) || string.IsNullOrEmpty(commentId) ||
                    string.IsNullOrEmpty(commentType) || string.IsNullOrEmpty(commentText))
                {
                    return null;
                }
                var reqbody = new StringContent(data);

                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/ActivityFeed/PostComment", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {

                    Core.HelperClasses.Logger.PrintConsoleMessage("Response LikeUnlikePost :" + response?.ToString());

                    res = JObject.Parse(response);

                    respModel = new RenleDex.Forms.Models.ResponseModel();
                    respModel.ErrorOccured = res["ErrorOccured"] is not null ? (bool)res["ErrorOccured"] : false;
                    respModel.ErrorMessage = res["ErrorMessage"] is not null ? res["ErrorMessage"].ToString() : null;
                    respModel.FeedPostCommentId = res["FeedPostCommentId"] is not null ? res["FeedPostCommentId"].ToString() : null;
                    respModel.FireBaseId = res["FireBaseId"] is not null ? res["FireBaseId"].ToString() : null;
                    respModel.FeedPostId = res["FeedPostId"] is not null ? res["FeedPostId"].ToString() : null;
                    respModel.TotalActivityFeeds = res["TotalActivityFeeds"] is not null ? res["TotalActivityFeeds"].ToString() : null;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Create Feed Post Info Error : " + ex?.Message);
            }
            return respModel;
        }

        public async Task<RenleDex.Forms.Models.ResponseModel> DeleteComments(string Auth, string commentId)
        {
            RenleDex.Forms.Models.ResponseModel respModel = null;
            JObject res = new JObject();
            try
            {
                var client = new HttpClient();
                var data = "auth=" + Auth + "&id=" + commentId;

                if (string.IsNullOrEmpty(Auth) || string.IsNullOrEmpty(commentId))
                {
                    return null;
                }
                var reqbody = new StringContent(data);

                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/ActivityFeed/DeletePostComment", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {

                    Core.HelperClasses.Logger.PrintConsoleMessage("Response LikeUnlikePost :" + response?.ToString());

                    res = JObject.Parse(response);

                    respModel = new RenleDex.Forms.Models.ResponseModel();
                    respModel.ErrorOccured = res["ErrorOccured"] is not null ? (bool)res["ErrorOccured"] : false;
                    respModel.ErrorMessage = res["ErrorMessage"] is not null ? res["ErrorMessage"].ToString() : null;
                    respModel.FeedPostCommentId = res["FeedPostCommentId"] is not null ? res["FeedPostCommentId"].ToString() : null;
                    respModel.FireBaseId = res["FireBaseId"] is not null ? res["FireBaseId"].ToString() : null;
                    respModel.FeedPostId = res["FeedPostId"] is not null ? res["FeedPostId"].ToString() : null;
                    respModel.TotalActivityFeeds = res["TotalActivityFeeds"] is not null ? res["TotalActivityFeeds"].ToString() : null;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Create Feed Post Info Error : " + ex?.Message);
            }
            return respModel;
        }


        public async Task<RenleDex.Forms.Models.ResponseModel> DeleteFeedPost(string Auth, string firebaseId)
        {
            RenleDex.Forms.Models.ResponseModel respModel = null;
            JObject res = new JObject();
            try
            {
                var client = new HttpClient();
                var data = "auth=" + Auth + "&firebaseId=" + firebaseId;

                if (string.IsNullOrEmpty(Auth) || string.IsNullOrEmpty(firebaseId))
                {
                    return null;
                }
                var reqbody = new StringContent(data);

                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/ActivityFeed/DeleteActivityItemPost", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {

                    Core.HelperClasses.Logger.PrintConsoleMessage("Response LikeUnlikePost :" + response?.ToString());

                    res = JObject.Parse(response);

                    respModel = new RenleDex.Forms.Models.ResponseModel();
                    respModel.ErrorOccured = res["ErrorOccured"] is not null ? (bool)res["ErrorOccured"] : false;
                    respModel.ErrorMessage = res["ErrorMessage"] is not null ? res["ErrorMessage"].ToString() : null;
                    respModel.FeedPostCommentId = res["FeedPostCommentId"] is not null ? res["FeedPostCommentId"].ToString() : null;
                    respModel.FireBaseId = res["FireBaseId"] is not null ? res["FireBaseId"].ToString() : null;
                    respModel.FeedPostId = res["FeedPostId"] is not null ? res["FeedPostId"].ToString() : null;
                    respModel.TotalActivityFeeds = res["TotalActivityFeeds"] is not null ? res["TotalActivityFeeds"].ToString() : null;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Create Feed Post Info Error : " + ex?.Message);
            }
            return respModel;
        }

        public async Task<RenleDex.Forms.Models.ResponseModel> EditFeedPost(string Auth, string firebaseId, string commentType, string commentText)
        {
            RenleDex.Forms.Models.ResponseModel respModel = null;
            JObject res = new JObject();
            try
            {
                var client = new HttpClient();
                var data = "auth=" + Auth + "&firebaseId=" + WebUtility.UrlEncode(firebaseId) + "&postType=" + WebUtility.UrlEncode(commentType) + "&comment=" + WebUtility.UrlEncode(commentText);

                if (string.IsNullOrEmpty(Auth) || string.IsNullOrEmpty(firebaseId) ||
                    string.IsNullOrEmpty(commentType) || string.IsNullOrEmpty(commentText))
                {
                    return null;
                }
                var reqbody = new StringContent(data);

                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/ActivityFeed/EditFeedPostText", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {

                    Core.HelperClasses.Logger.PrintConsoleMessage("Response LikeUnlikePost :" + response?.ToString());

                    res = JObject.Parse(response);

                    respModel = new RenleDex.Forms.Models.ResponseModel();
                    respModel.ErrorOccured = res["ErrorOccured"] is not null ? (bool)res["ErrorOccured"] : false;
                    respModel.ErrorMessage = res["ErrorMessage"] is not null ? res["ErrorMessage"].ToString() : null;
                    respModel.FeedPostCommentId = res["FeedPostCommentId"] is not null ? res["FeedPostCommentId"].ToString() : null;
                    respModel.FireBaseId = res["FireBaseId"] is not null ? res["FireBaseId"].ToString() : null;
                    respModel.FeedPostId = res["FeedPostId"] is not null ? res["FeedPostId"].ToString() : null;
                    respModel.TotalActivityFeeds = res["TotalActivityFeeds"] is not null ? res["TotalActivityFeeds"].ToString() : null;
                }
            }
            catch (Exception ex)
            {

                Core.HelperClasses.Logger.PrintErrorMessage("Create Feed Post Info Error : " + ex?.Message);
            }
            return respModel;
        }

        public async Task<Core.Model.DialogueResponse> PostSurveyResponse(string auth, Core.Model.SurveyResponseList surveyResponseList)
        {
            Core.Model.DialogueResponse model = new Core.Model.DialogueResponse();

            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject(surveyResponseList), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(BaseUrl + "/Notification/PostQuestionnaireResponse?auth=" + auth, jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response post survey response :" + response?.ToString());

                    model = JsonConvert.DeserializeObject<Core.Model.DialogueResponse>(response);
                    return model;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Post Surevy result error : " + ex?.Message);

                return null;
            }
        }

        public async Task<Core.Model.CurrentPolicy> GetCurrentPolicy(int appId)
        {
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent("{appId:" + appId.ToString() + "}", Encoding.UTF8, "application/json");
                var response = await client.PostAsync(BaseUrl + "/PrivacyPolicy/GetCurrentPolicy", jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response GetCurrentPolicy :" + response?.ToString());

                    return JsonConvert.DeserializeObject<Core.Model.CurrentPolicy>(response);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Post Surevy result error : " + ex?.Message);

                return null;
            }
        }

        public async Task<Core.Model.CurrentPolicy> GetCurrentPolicy(string auth)
        {
            try
            {
                var client = new HttpClient();
                var response = await client.GetAsync(BaseUrl + "/PrivacyPolicy/GetCurrentPolicy?auth=" + auth).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response GetCurrentPolicy :" + response?.ToString());

                    return JsonConvert.DeserializeObject<Core.Model.CurrentPolicy>(response);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get Current Policy Error : " + ex?.Message);

                return null;
            }
        }

        public async Task<Core.Model.PrivatePolicyInformation> GetPrivacyPolicyInformationCombined(string auth)
        {
            try
            {
                var client = new HttpClient();
                var response = await client.GetAsync(BaseUrl + "/PrivacyPolicy/GetPrivacyPolicyInformationCombined?auth=" + auth).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response Get Privacy Policy Information Combined :" + response?.ToString());

                    return JsonConvert.DeserializeObject<Core.Model.PrivatePolicyInformation>(response);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get Private Policy Information Error : " + ex?.Message);

                return null;
            }
        }

        public async Task<string> PostAcceptPolicy(string auth, int id)
        {
            string resp = string.Empty;
            Core.Model.PolicyId pObj = new Core.Model.PolicyId();
            pObj.policyId = id;
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject(pObj), Encoding.UTF8, "application/json");
                return client.PostAsync(BaseUrl + "/PrivacyPolicy/AcceptPolicy?auth=" + auth, jsonBody).Result.StatusCode.ToString();

            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Post Surevy result error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        public async Task<string> GetAllGamificationRulesForEvent(string auth, int eventId)
        {

            try
            {
                var client = new HttpClient();
                var response = await client.GetAsync(BaseUrl + "/Gamification/GetAllGamificationRulesForEvent?auth=" + auth).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response GetAllGamificationRulesForEvent :" + response?.ToString());

                    var model = new List<Core.Model.EventGamificationRule>();
                    model = JsonConvert.DeserializeObject<List<Core.Model.EventGamificationRule>>(response);


                    SQLClient.getInstance().SaveEventGamificationRules(model, eventId);
                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    return Constants.ResponseStatusTypes.Error;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get GetAllGamificationRulesForEvent Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Error;
            }
        }

        public async Task<string> GetEventLeaderBoard(string auth, int eventId)
        {

            try
            {
                var client = new HttpClient();
                var response = await client.GetAsync(BaseUrl + "/Gamification/GetTopParticipantRanksinEvent?auth=" + auth).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response GetEventLeaderBoard :" + response?.ToString());

                    Core.Model.EventLeaderboard model = new Core.Model.EventLeaderboard();
                    model = JsonConvert.DeserializeObject<Core.Model.EventLeaderboard>(response);
                    model.EventId = eventId;
                    model.MyRank.EventId = eventId;

                    if (model.MyRank.ParticipantGamificationPoints is not null && model.MyRank.ParticipantGamificationPoints.Count > 0)
                    {
                        model.MyRank.ParticipantGamificationPoints = model.MyRank.ParticipantGamificationPoints.Select(x => { x.SynchedWithServer = true; return x; }).ToList();
                    }
                    await SQLClient.getInstance().SaveOrUpdateEventLeaderboard(model, eventId);
                    return Constants.ResponseStatusTypes.Success;

                }
                else
                {
                    return Constants.ResponseStatusTypes.Error;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Get GetEventLeaderBoard Error : " + ex?.Message);

                return Constants.ResponseStatusTypes.Error;
            }
        }

        public async Task<bool> SubmitGamificaitonRule(string auth, Core.Model.PostGamificationRule rule)
        {
            bool resp = false;
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject(rule), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(BaseUrl + "/Gamification/SubmitRule?auth=" + auth, jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response SubmitGamificaitonRule :" + response?.ToString());

                    Core.Model.GamificationRuleResponse model = new Core.Model.GamificationRuleResponse();
                    model = JsonConvert.DeserializeObject<Core.Model.GamificationRuleResponse>(response);
                    resp = model.Success;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("SubmitGamificaitonRule error : " + ex?.Message);

                resp = false;
            }
            return resp;
        }

        public async Task<string> PostEvaluationQuestionResponse(string auth, Core.Model.ProgramEvaluationResponse programEvaluationsDtos)
        {
            string resp;
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject(programEvaluationsDtos), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(BaseUrl + "/Program/PostEvaluationQuestionResponse?auth=" + auth, jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response ProgramEvaluation :" + response?.ToString());
                    JObject evaluationResponse = JObject.Parse(response);

                    RenleDex.Forms.Models.ResponseModel model = new RenleDex.Forms.Models.ResponseModel();
                    model.ErrorOccured = (evaluationResponse["Success"] is not null ? (bool)evaluationResponse["Success"] : false);

                    return Constants.ResponseStatusTypes.Success;
                }
                else
                {
                    resp = EventApp.Constants.ResponseStatusTypes.Failure;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Post Surevy result error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;

        }

        public async Task<string> PostProgramQuestionOptionFeedback(string auth, Core.Model.ProgramQuestionResponse response)
        {
            string resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject(response), Encoding.UTF8, "application/json");
                var post = await client.PostAsync(BaseUrl + "/Program/PostOptionFeedback?auth=" + auth, jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(post))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response Program Question Option Feedback :" + post?.ToString());

                    RenleDex.Forms.Models.ResponseModel model = new RenleDex.Forms.Models.ResponseModel();
                    resp = (JsonConvert.DeserializeObject<RenleDex.Forms.Models.ResponseModel>(post).ErrorOccured ?
                        EventApp.Constants.ResponseStatusTypes.Failure : EventApp.Constants.ResponseStatusTypes.Success);
                }
                else
                {
                    resp = EventApp.Constants.ResponseStatusTypes.Failure;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Program Question Option Feedback error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        public async Task<string> PostProgramQuestionTextFeedback(string auth, Core.Model.ProgramQuestionResponse response)
        {
            string resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject(response), Encoding.UTF8, "application/json");
                var post = await client.PostAsync(BaseUrl + "/Program/PostTextFeedback?auth=" + auth, jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(post))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response Program Question Text Feedback :" + post?.ToString());

                    RenleDex.Forms.Models.ResponseModel model = new RenleDex.Forms.Models.ResponseModel();
                    resp = (JsonConvert.DeserializeObject<RenleDex.Forms.Models.ResponseModel>(post).ErrorOccured ?
                        EventApp.Constants.ResponseStatusTypes.Failure : EventApp.Constants.ResponseStatusTypes.Success);
                }
                else
                {
                    resp = EventApp.Constants.ResponseStatusTypes.Failure;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Program Question Option Feedback error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;
        }

        #region Self Scan

        public async Task<string> ParticipantScan(string value, string AuthToken)
        {
            try
            {
                var strBody = "auth=" + AuthToken + "&guid=" + value;

                var client = new HttpClient();
                var reqbody = new StringContent(strBody);
                reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(BaseUrl + "/WebAccess/PushWebAccessAuthTokenWithGUIDFromMobile", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

                Core.HelperClasses.Logger.PrintConsoleMessage("Response Notifications  : " + response);

                if (!string.IsNullOrEmpty(response))
                {
                    return JsonConvert.DeserializeObject<string>(response);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Notification Error : " + ex?.Message);
                return null;
            }
        }
        public async Task<string> ParticipantScan(string AuthToken, RenleDex.Forms.Models.WebAccessModel webAccessRequest)
        {
            var resp = string.Empty;
            try
            {
                var client = new HttpClient();
                var jsonBody = new StringContent(JsonConvert.SerializeObject(webAccessRequest), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(BaseUrl + "/WebAccess/PushWebAccessAuthTokenWithGUIDFromMobile?auth=" + AuthToken, jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!string.IsNullOrEmpty(response))
                {
                    Core.HelperClasses.Logger.PrintConsoleMessage("Response web scan request :" + response?.ToString());

                    resp = JsonConvert.DeserializeObject<string>(response);
                }
                else
                {
                    resp = "false";
                }
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Web scan request error : " + ex?.Message);
                resp = Constants.ResponseStatusTypes.Retry;
            }
            return resp;

        }

        public async Task<DateTime> GetCurrentUtc()
        {
            DateTime currentUTC = new DateTime();

            var client = new HttpClient();
            var response = await client.GetAsync(BaseUrl + "/Client/GetCurrentUTC").Result.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (!string.IsNullOrEmpty(response))
            {
                currentUTC = JsonConvert.DeserializeObject<DateTime>(response);
                return currentUTC;
            }
            else
            {
                return currentUTC;
            }
        }

        public async Task<Core.Model.MyTicket> GetMyTicketInformation(string authToken)
        {
            var client = new HttpClient();
            var reqbody = new StringContent("auth=" + authToken);
            reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            var response = await client.PostAsync(BaseUrl + "/Application/MyTicketInformation", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

            return JsonConvert.DeserializeObject<Core.Model.MyTicket>(response);
        }
        public async Task<bool> IsSegmentCompleted(string authToken)
        {
            var client = new HttpClient();
            var reqbody = new StringContent("auth=" + authToken);
            reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            var response = await client.PostAsync(BaseUrl + "/Participant/SegmentCompleted", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

            var respObj = JObject.Parse(response);

            return Convert.ToBoolean(respObj["Completed"].ToString());
        }

        public async Task<bool> SaveSegmentResponse(string authToken, List<SegmentResponse> segmentResponses)
        {
            var client = new HttpClient();
            var jsonBody = new StringContent(JsonConvert.SerializeObject(segmentResponses));
            jsonBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            var response = await client.PostAsync(string.Format("{0}/Participant/SegmentResponse?auth={1}", BaseUrl, authToken), jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

            var respObj = JObject.Parse(response);

            return Convert.ToBoolean(respObj["Success"].ToString());
        }

        public async Task<ParticipantSegment> GetParticipantSegmentQuestions(string authToken)
        {
            var client = new HttpClient();
            var reqbody = new StringContent("auth=" + authToken);
            reqbody.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            var response = await client.PostAsync(BaseUrl + "/Participant/ParticipantSegmentQuestions", reqbody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

            return JsonConvert.DeserializeObject<ParticipantSegment>(response);
        }
        #endregion
        public async Task<CreateAccountConfirmedEmailResponse> CreateAccountConfirmedEmail(string appId,
                                                                                            string email,
                                                                                            string phoneId, string firstName = "", string lastName = "")
        {
            var client = new HttpClient();
            var jsonBody = new StringContent(JsonConvert.SerializeObject(new
            {
                appid = appId,
                Email = email,
                PhoneId = phoneId,
                FirstName = firstName,
                LastName = lastName
            }));
            jsonBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await client.PostAsync(BaseUrl + "/Client/CreateAccountConfirmedEmail", jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);

            JObject obj = JObject.Parse(response);

            return JsonConvert.DeserializeObject<CreateAccountConfirmedEmailResponse>(response);
        }

        public async Task<VerifyAccountConfirmedEmailResponse> VerifyAccountConfirmedEmail(string appId,
                                                                            string email,
                                                                            string phoneId, string code)
        {
            var client = new HttpClient();
            var jsonBody = new StringContent(JsonConvert.SerializeObject(new
            {
                appid = appId,
                Email = email,
                PhoneId = phoneId,
                Code = code
            }));
            jsonBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await client.PostAsync(BaseUrl + "/Client/VerifyAccountConfirmedEmail", jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject obj = JObject.Parse(response);
            return JsonConvert.DeserializeObject<VerifyAccountConfirmedEmailResponse>(response);
        }

        public async Task<VerifyAccountConfirmedEmailResponse> VerifyAccountConfirmedEmailByAuthService(string appId,
                                                                           string email,
                                                                           string phoneId, string authenticationservice,
                                                                           string authtoken, string authtokentype = "Bearer")
        {
            var client = new HttpClient();
            var jsonBody = new StringContent(JsonConvert.SerializeObject(new
            {
                appid = appId,
                Email = email,
                PhoneId = phoneId,
                authenticationservice = authenticationservice,
                authtoken = authtoken,
                authtokentype = authtokentype
            }));
            jsonBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await client.PostAsync(BaseUrl + "/Client/VerifyAccountConfirmedEmailByAuthService", jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject obj = JObject.Parse(response);
            return JsonConvert.DeserializeObject<VerifyAccountConfirmedEmailResponse>(response);
        }

        public async Task<VerifyUserHashResponse> VerifyUserHashAndObtainAuth(string appEncodedName, string userHash)
        {
            var client = new HttpClient();
            var jsonBody = new StringContent(JsonConvert.SerializeObject(new
            {
                UserHash = userHash,
                AppEncodedName = appEncodedName
            }));
            jsonBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await client.PostAsync(BaseUrl + "/Client/VerifyUserHashAndObtainAuth", jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<VerifyUserHashResponse>(response);
        }

        public async Task<LogOnConfirmedEmailResponse> LogOnConfirmedEmail(string appId, string email, string phoneId, string password)
        {
            var client = new HttpClient();
            var jsonBody = new StringContent(JsonConvert.SerializeObject(new
            {
                appid = appId,
                Email = email,
                PhoneId = phoneId,
                Password = password,
            }));
            jsonBody.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await client.PostAsync(BaseUrl + "/Client/LogOnConfirmedEmail", jsonBody).Result.Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject obj = JObject.Parse(response);
            return JsonConvert.DeserializeObject<LogOnConfirmedEmailResponse>(response);
        }
    }
}
