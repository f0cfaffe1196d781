using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EventApp.HelperClasses
{
    // The per-app (and per-event) values of the app, kept in the device's secure storage.
    // A value of app 5 is stored under "5_AuthToken", a value of its event 12 under "5_12_MyProgramReminders".
    public class AndroidSecureStorage
    {
        // the names of the values that the callers ask for by constant
        public const string AuthToken = "AuthToken";
        public const string GlobalEventId = "GlobalEventId";
        public const string LastMessageId = "LastMessageId";
        public const string CurrentPointsCount = "CurrentPointsCount";

        private const string CurrentAppIdKey = "CurrentAppId";
        private const string PushRegistrationIdKey = "PushRegistrationId";
        // the names of all the values stored, so that an app's values can be deleted together
        private const string KeysKey = "StoredKeys";

        private static AndroidSecureStorage instance;
        private readonly object lockObj = new object();

        public static AndroidSecureStorage GetInstance()
        {
            if (instance == null)
                instance = new AndroidSecureStorage();

            return instance;
        }

        public static string GetFormattedAppString(int appId, string key)
        {
            return string.Format("{0}_{1}", appId, key);
        }

        public static string GetFormattedEventString(int appId, string eventId, string key)
        {
            return string.Format("{0}_{1}_{2}", appId, eventId, key);
        }

        public static string GetFormattedEventString(int appId, int eventId, string key)
        {
            return GetFormattedEventString(appId, Convert.ToString(eventId), key);
        }

        // The value stored under the key; null when there is none (as the secure storage answers).
        public async Task<string> GetString(string key)
        {
            try
            {
                return await SecureStorage.GetAsync(key).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("SecureStorage get " + key + " Error : " + ex?.Message);
                return null;
            }
        }

        public async Task SetString(string key, string value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value ?? string.Empty).ConfigureAwait(false);
                await RememberKey(key).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("SecureStorage set " + key + " Error : " + ex?.Message);
            }
        }

        public void RemovePreferenceByKey(string key)
        {
            lock (lockObj)
            {
                SecureStorage.Remove(key);
                var keys = ReadKeys();
                if (keys.Remove(key))
                    SecureStorage.SetAsync(KeysKey, JsonConvert.SerializeObject(keys)).Wait();
            }
        }

        // The app whose values the screens read: 0 until one is chosen.
        public async Task<int> GetCurrentAppId()
        {
            string value = await GetString(CurrentAppIdKey).ConfigureAwait(false);
            int appId;
            return int.TryParse(value, out appId) ? appId : 0;
        }

        public Task SetCurrentAppId(string appId)
        {
            return SetString(CurrentAppIdKey, appId);
        }

        // The push registration id of the device, as the push service registered it for the current app.
        public async Task<string> GetFCMToken()
        {
            int appId = await GetCurrentAppId().ConfigureAwait(false);
            return await GetString(GetFormattedAppString(appId, PushRegistrationIdKey)).ConfigureAwait(false);
        }

        // Forgets every value of the app and of its events (the app is removed from the launcher).
        public void DeleteAllPreferencesForApp(int appId, string eventId)
        {
            lock (lockObj)
            {
                var keys = ReadKeys();
                string appPrefix = appId + "_";
                foreach (var key in keys.Where(k => k.StartsWith(appPrefix, StringComparison.Ordinal)).ToList())
                {
                    SecureStorage.Remove(key);
                    keys.Remove(key);
                }
                SecureStorage.SetAsync(KeysKey, JsonConvert.SerializeObject(keys)).Wait();
            }
        }

        private Task RememberKey(string key)
        {
            lock (lockObj)
            {
                var keys = ReadKeys();
                if (keys.Contains(key))
                    return Task.CompletedTask;

                keys.Add(key);
                return SecureStorage.SetAsync(KeysKey, JsonConvert.SerializeObject(keys));
            }
        }

        private List<string> ReadKeys()
        {
            string stored = SecureStorage.GetAsync(KeysKey).Result;
            return string.IsNullOrEmpty(stored) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(stored);
        }
    }
}
