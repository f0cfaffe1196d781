using Android.App;
using Android.Content;

namespace EventApp.HelperClasses
{
    public static class SettingHelper
    {
        // A permission was refused for good: say why it is needed and offer the app's page of the device settings.
        public static void GotoSetting(Activity activity, string message)
        {
            if (activity == null)
                return;

            activity.RunOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(activity);
                builder.SetMessage(message);
                builder.SetPositiveButton(activity.Resources.GetString(Resource.String.label_settings), (sender, e) =>
                {
                    var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
                    intent.SetData(Android.Net.Uri.Parse("package:" + activity.PackageName));
                    activity.StartActivity(intent);
                });
                builder.SetNegativeButton(activity.Resources.GetString(Resource.String.cancel), (sender, e) => { });
                builder.Create().Show();
            });
        }
    }
}
