using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views.Accessibility;
using Android.Views.InputMethods;
using EventApp.CustomView.RewardsToastMessages;
using Plugin.CurrentActivity;
using RenleDex.Forms.Interfaces;
using Xamarin.Forms;

namespace EventApp.HelperClasses
{
    // The Android side of the services that the Forms pages (RenleDex.Forms) ask DependencyService for.

    public class DeviceInfo : IDeviceInfo
    {
        public static bool IsChatPageOpen;

        public bool ActivityFeedPostingStatus
        {
            get { return Utils.isActivityFeedPosting; }
            set { Utils.isActivityFeedPosting = value; }
        }

        public bool ChatPageOpenStatus
        {
            get { return IsChatPageOpen; }
            set { IsChatPageOpen = value; }
        }

        private static Android.Util.DisplayMetrics Metrics => Android.App.Application.Context.Resources.DisplayMetrics;

        // in the Forms pages' units (dp)
        public int GetHeight() => (int)(Metrics.HeightPixels / Metrics.Density);

        public int GetWidth() => (int)(Metrics.WidthPixels / Metrics.Density);

        public int GetKeyboardHeight() => (int)(FormsEntryActivity.KeyboardHeight / Metrics.Density);

        // A feed post's image is shown across the page, at the height of the information images.
        public int GetPostImageHeight(string imageUrl)
        {
            return string.IsNullOrEmpty(imageUrl) ? 0 : (int)(GetWidth() * Utils.InfoImageAspectRatio);
        }

        public bool isSmallDevice() => GetHeight() < 600;

        public bool AreParticipantsLoaded() => Utils.participantListLoaded;

        public void OpenAppSettings(string message)
        {
            SettingHelper.GotoSetting(CrossCurrentActivity.Current.Activity, message);
        }
    }

    public class ColorManager : IColorManager
    {
        public Color GetThemedForegroundColor() => Color.FromHex(Utils.topNavForegroundColor);

        public Color GetThemedBackgroundColor() => Color.FromHex(Utils.topNavBackgroundColor);
    }

    public class AccessibilityHelper : IAccessibilityAnnouncement, IAccessibilityScreenChanged, IRemoveFocus
    {
        public void Announce(string text)
        {
            Util.AnnounceTheEvent(Android.App.Application.Context, text);
        }

        public void ScreenChanged()
        {
            // the screen reader tells which screen is now shown
            var activity = CrossCurrentActivity.Current.Activity;
            if (activity != null && !string.IsNullOrEmpty(activity.Title))
                Util.AnnounceTheEvent(activity, activity.Title);
        }

        public bool isAccessibilityON()
        {
            var manager = (AccessibilityManager)Android.App.Application.Context.GetSystemService(Context.AccessibilityService);
            return manager != null && manager.IsEnabled;
        }
    }

    public class CustomPopups : ICustomPopups
    {
        public async Task DisplayCustomAlert(string title, string message, string cancel)
        {
            await Show(title, message, null, cancel, null);
        }

        public async Task<bool> DisplayCustomAlert(string title, string message, string accept, string cancel)
        {
            return await Show(title, message, accept, cancel, null) == accept;
        }

        public Task<string> DisplayCustomActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var choices = (buttons ?? new string[0]).ToList();
            if (!string.IsNullOrEmpty(destruction))
                choices.Insert(0, destruction);
            return Show(title, null, null, cancel, choices.ToArray());
        }

        // An alert (message with accept/cancel) or a list of choices on the current screen; the text of the
        // button pressed.
        private Task<string> Show(string title, string message, string accept, string cancel, string[] items)
        {
            var result = new TaskCompletionSource<string>();
            var activity = CrossCurrentActivity.Current.Activity;
            activity.RunOnUiThread(() =>
            {
                var builder = new Android.App.AlertDialog.Builder(activity);
                builder.SetTitle(title);
                if (items != null)
                    builder.SetItems(items, (sender, e) => result.TrySetResult(items[e.Which]));
                else
                    builder.SetMessage(message);
                if (!string.IsNullOrEmpty(accept))
                    builder.SetPositiveButton(accept, (sender, e) => result.TrySetResult(accept));
                if (!string.IsNullOrEmpty(cancel))
                    builder.SetNegativeButton(cancel, (sender, e) => result.TrySetResult(cancel));
                builder.SetCancelable(false);
                builder.Create().Show();
            });
            return result.Task;
        }

    }

    public class DisplayToastRewards : IDisplayToastRewards
    {
        public void DisplayRewardsToast()
        {
            CustomToastMessageRewards.DisplayRewardsToast(CrossCurrentActivity.Current.Activity);
        }
    }

    // Opens and hides the soft keyboard for the Forms pages; while the chat page listens, it is told when the
    // keyboard opens ("KeyboardNotification") and closes ("KeyboardReset").
    public class KeyboardHelper : IKeyboardHelper
    {
        public static bool isOpen;
        private static bool notify;

        public void OpenKeyboard()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
            isOpen = true;
            if (notify)
                MessagingCenter.Send(new RenleDex.Forms.Models.ChatStartMessage(), "KeyboardNotification");
        }

        public void HideKeyboard()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(activity.Window.DecorView.RootView.WindowToken, 0);
            isOpen = false;
            if (notify)
                MessagingCenter.Send(new RenleDex.Forms.Models.ChatStartMessage(), "KeyboardReset");
        }

        public void AddKeyboardNotification()
        {
            notify = true;
        }

        public void RemoveKeyboardNotification()
        {
            notify = false;
        }
    }

    // A feed post's picture, full screen and zoomable.
    public class PictureHelper : IPictureHelper
    {
        public void OpenImage(string imageUrl, Page page, string title, string rotation)
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var intent = new Intent(activity, typeof(FeedImageDetailActivity));
            intent.PutExtra("OriginalUrl", imageUrl);
            intent.PutExtra("ImageTitle", title);
            intent.PutExtra("ImageOrientation", rotation);
            activity.StartActivity(intent);
        }
    }

    // The participant's own profile, from the feed.
    public class ShowProfileHelper : IShowProfileHelper
    {
        // The profile was opened from the feed (the menu clears it when it opens a screen itself).
        public static bool isOpeningProfile;

        public void OpenProfilePage(Page page)
        {
            isOpeningProfile = true;
            var activity = CrossCurrentActivity.Current.Activity;
            var intent = new Intent(activity, typeof(ProfileListActivity));
            intent.PutExtra("needbackpress", "true");
            activity.StartActivity(intent);
        }
    }
}
