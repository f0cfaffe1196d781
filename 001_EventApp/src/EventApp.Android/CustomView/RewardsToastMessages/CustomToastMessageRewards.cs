using System;
using Android.App;
using Android.Widget;
using EventApp.Core.Gamification;
using EventApp.HelperClasses;

namespace EventApp.CustomView.RewardsToastMessages
{
    // The toast that tells the participant the points they reached (a trophy and the points, or the given message).
    public static class CustomToastMessageRewards
    {
        public static void DisplayRewardsToast(Activity activity, string icon = "\uf091", string message = null)
        {
            if (activity == null)
                return;

            try
            {
                if (string.IsNullOrEmpty(message))
                {
                    int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                    int eventId = Convert.ToInt32(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, AndroidSecureStorage.GlobalEventId)).Result);
                    int points = GamificationClass.Instance.GetMyTotalPointsForEvent(eventId);
                    message = points + " " + activity.Resources.GetString(Resource.String.msgpoints);
                }

                string text = icon + " " + message;
                activity.RunOnUiThread(() => Toast.MakeText(activity, text, ToastLength.Long).Show());
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("Rewards toast Error : " + ex?.Message);
            }
        }
    }
}
