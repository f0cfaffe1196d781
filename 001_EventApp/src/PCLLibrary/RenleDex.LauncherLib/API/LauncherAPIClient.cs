using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using EventApp;
using EventApp.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenleDex.LauncherLib.API
{
    // The launcher's calls to the event platform: find an app by its code or by its encoded name (deep links), and
    // read an app's information to list it among my apps.
    public static class LauncherAPIClient
    {
        // The encrypted id of the app whose code the user typed; empty when no app has it.
        public static async Task<string> GetContainerAppByCode(string code)
        {
            try
            {
                var response = await Post("/Container/GetContainerAppByCode", new Dictionary<string, string> { { "code", code } }).ConfigureAwait(false);
                var containerAppResponse = JsonConvert.DeserializeObject<ContainerAppResponse>(response);
                return containerAppResponse != null && containerAppResponse.Success ? containerAppResponse.ApplicationId : string.Empty;
            }
            catch (Exception ex)
            {
                EventApp.Core.HelperClasses.Logger.PrintErrorMessage("GetContainerAppByCode Error : " + ex?.Message);
                return string.Empty;
            }
        }

        public static async Task<ContainerAppResponse> GetAppByEncodedName(string encodedName)
        {
            try
            {
                var response = await Post("/Container/GetAppByEncodedName", new Dictionary<string, string> { { "encodedName", encodedName } }).ConfigureAwait(false);
                return JsonConvert.DeserializeObject<ContainerAppResponse>(response);
            }
            catch (Exception ex)
            {
                EventApp.Core.HelperClasses.Logger.PrintErrorMessage("GetAppByEncodedName Error : " + ex?.Message);
                return null;
            }
        }

        // The information of the app with this encrypted id; null when there is none.
        public static async Task<ApplicationInfo> GetContainerAppInfo(string encryptedAppId)
        {
            try
            {
                var response = await Post("/Container/GetContainerAppInfo", new Dictionary<string, string> { { "encryptedAppId", encryptedAppId } }).ConfigureAwait(false);
                if (string.IsNullOrEmpty(response))
                    return null;

                JObject res = JObject.Parse(response);
                if (res["Success"] != null && !Convert.ToBoolean(res["Success"].ToString()))
                    return null;

                return ApplicationInfo.ParseFromJson(res);
            }
            catch (Exception ex)
            {
                EventApp.Core.HelperClasses.Logger.PrintErrorMessage("GetContainerAppInfo Error : " + ex?.Message);
                return null;
            }
        }

        private static async Task<string> Post(string route, Dictionary<string, string> fields)
        {
            using (var client = new HttpClient())
            {
                var response = await client.PostAsync(APIClient.BaseUrl + route, new FormUrlEncodedContent(fields)).ConfigureAwait(false);
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }

    public class ContainerAppResponse
    {
        public bool Success { get; set; }
        public string ApplicationId { get; set; }
        public string ErrorMessage { get; set; }
    }
}
