using System;
using System.Globalization;
using Android.App;
using Android.Content;
using EventApp.HelperClasses;

namespace EventApp.RateTheApp
{
    // The values of the rating prompt, kept per app in the secure storage ("com.auditmyapp.*", as the app's earlier
    // preferences held them).
    public class AppStorage : IAppStorage
    {
        private int AppId => AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;

        private string Key(string key) => AndroidSecureStorage.GetFormattedAppString(AppId, key);

        public void SaveString(string key, string value) => AndroidSecureStorage.GetInstance().SetString(Key(key), value).Wait();

        public string GetString(string key, string defaultValue)
        {
            string value = AndroidSecureStorage.GetInstance().GetString(Key(key)).Result;
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public void SaveBool(string key, bool value) => SaveString(key, Convert.ToString(value));

        public bool GetBool(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public void SaveInt(string key, int value) => SaveString(key, Convert.ToString(value));

        public int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public void SaveDate(string key, DateTime date) => SaveString(key, date.ToString("o", CultureInfo.InvariantCulture));

        public DateTime? GetDate(string key, DateTime? defaultValue)
        {
            DateTime value;
            return DateTime.TryParse(GetString(key, null), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value) ? value : defaultValue;
        }

        public void Clear()
        {
            foreach (var key in new[] { RemindLaterKey, RemindLaterDateKey, DateInstalledKey, DontRemindKey, UsesKey, LastVersionKey })
                SaveString(key, string.Empty);
        }

        public int GetCurrentVersion()
        {
            var context = Application.Context;
            return (int)context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;
        }

        internal const string RemindLaterKey = "com.auditmyapp.remindlater";
        internal const string RemindLaterDateKey = "com.auditmyapp.remindlaterdate";
        internal const string DateInstalledKey = "com.auditmyapp.dateinstalled";
        internal const string DontRemindKey = "com.auditmyapp.versionsdontremind";
        internal const string UsesKey = "com.auditmyapp.versionuses";
        internal const string LastVersionKey = "com.auditmyapp.lastversion";
    }

    // Asks the user to rate the app in the Play store, once it was used UsesUntilPrompt times over at least
    // TimeUntilPrompt in this version; "later" asks again after RemindLaterTimeToWait, "rate" and "no" never again
    // in this version.
    public class AndroidPlaystoreAudit : IAuditPrompt
    {
        private static AndroidPlaystoreAudit instance;

        public static AndroidPlaystoreAudit Instance
        {
            get
            {
                if (instance == null)
                    instance = new AndroidPlaystoreAudit(new AppStorage());

                return instance;
            }
        }

        private readonly IAppStorage storage;

        public AndroidPlaystoreAudit(IAppStorage storage)
        {
            this.storage = storage;
        }

        public int UsesUntilPrompt { get; set; } = 7;
        public TimeSpan TimeUntilPrompt { get; set; } = TimeSpan.FromDays(1);
        public TimeSpan RemindLaterTimeToWait { get; set; } = TimeSpan.FromDays(7);

        public void Run(Activity activity)
        {
            int version = storage.GetCurrentVersion();
            if (storage.GetInt(AppStorage.LastVersionKey, 0) != version)
            {
                storage.Clear();
                storage.SaveInt(AppStorage.LastVersionKey, version);
            }
            if (storage.GetDate(AppStorage.DateInstalledKey, null) == null)
                storage.SaveDate(AppStorage.DateInstalledKey, DateTime.UtcNow);

            int uses = storage.GetInt(AppStorage.UsesKey, 0) + 1;
            storage.SaveInt(AppStorage.UsesKey, uses);

            if (storage.GetBool(AppStorage.DontRemindKey, false))
                return;
            if (storage.GetBool(AppStorage.RemindLaterKey, false) && DateTime.UtcNow < storage.GetDate(AppStorage.RemindLaterDateKey, DateTime.MinValue))
                return;
            if (uses < UsesUntilPrompt || DateTime.UtcNow - storage.GetDate(AppStorage.DateInstalledKey, DateTime.UtcNow).Value < TimeUntilPrompt)
                return;

            ShowPrompt(activity);
        }

        public void ShowPrompt(Activity activity)
        {
            activity.RunOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(activity);
                builder.SetTitle(activity.Resources.GetString(Resource.String.rate_app_title));
                builder.SetMessage(activity.Resources.GetString(Resource.String.rate_app_message));
                builder.SetPositiveButton(activity.Resources.GetString(Resource.String.rate_app_now), (sender, e) =>
                {
                    storage.SaveBool(AppStorage.DontRemindKey, true);
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + activity.PackageName));
                    intent.AddFlags(ActivityFlags.NewTask);
                    try
                    {
                        activity.StartActivity(intent);
                    }
                    catch (ActivityNotFoundException)
                    {
                        activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + activity.PackageName)));
                    }
                });
                builder.SetNeutralButton(activity.Resources.GetString(Resource.String.rate_app_later), (sender, e) =>
                {
                    storage.SaveBool(AppStorage.RemindLaterKey, true);
                    storage.SaveDate(AppStorage.RemindLaterDateKey, DateTime.UtcNow + RemindLaterTimeToWait);
                });
                builder.SetNegativeButton(activity.Resources.GetString(Resource.String.rate_app_never), (sender, e) =>
                {
                    storage.SaveBool(AppStorage.DontRemindKey, true);
                });
                builder.Create().Show();
            });
        }
    }
}
