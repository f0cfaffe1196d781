using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using EventApp.HelperClasses;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;

namespace EventApp
{
    // The menu's settings: whether the event platform sends this participant push notifications
    // (PushNotification/Get- and SetPushNotificationPermission), and web access to the event by scanning its code.
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SettingActivity : Activity
    {
        private CheckBox switchPush;
        private string authToken;
        private int eventId;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            var header = new TextView(this) { Text = Resources.GetString(Resource.String.label_settings) };
            header.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            header.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            header.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
            layout.AddView(header);

            switchPush = new CheckBox(this) { Text = Resources.GetString(Resource.String.settings_push_notifications) };
            layout.AddView(switchPush);

            var btnWebAccess = new Button(this) { Text = Resources.GetString(Resource.String.scanForAccess) };
            btnWebAccess.Click += (sender, e) => Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel
            {
                EntityId = 0,
                EventId = eventId,
                EventCode = string.Empty,
                WebAccessModule = "PublicEvent",
                Title = Resources.GetString(Resource.String.scanForAccess),
                OverrideBackButton = true,
                OverrideRightButton = -1
            });
            layout.AddView(btnWebAccess);
            SetContentView(layout);

            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, AndroidSecureStorage.AuthToken));
            eventId = Convert.ToInt32(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, AndroidSecureStorage.GlobalEventId)));

            string permission = await APIClient.getInstance().GetPushNotificationPermission(authToken);
            switchPush.Checked = permission == Constants.ResponseStatusTypes.Success;
            switchPush.CheckedChange += async (sender, e) =>
            {
                string result = await APIClient.getInstance().SetPushNotificationPermission(authToken, e.IsChecked);
                if (result != Constants.ResponseStatusTypes.Success)
                    RunOnUiThread(() => Toast.MakeText(this, Resources.GetString(Resource.String.no_response_from_server), ToastLength.Short).Show());
            };
        }
    }
}
