using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.HelperClasses;
using RenleDex.Forms.Interfaces;
using Xamarin.Forms;

namespace EventApp
{
    // Makes the services that the Forms pages (RenleDex.Forms) ask DependencyService for resolve to this app's
    // implementations; the app's own singletons are handed over as they are, so both sides share them.
    public static class FormsDependencies
    {
        private static bool registered;

        // Once, when the Forms pages are first shown (FormsEntryActivity).
        public static void Register()
        {
            if (registered)
                return;
            registered = true;

            DependencyService.RegisterSingleton<IApiClient>(APIClient.getInstance());
            DependencyService.RegisterSingleton<IFeedClient>(FeedClient.getInstance());
            DependencyService.RegisterSingleton<IAnalyticsClient>(AnalyticsClient.Instance);
            DependencyService.RegisterSingleton<IChatAPIClient>(ChatAPIClient.Instance);
            DependencyService.RegisterSingleton<IGamification>(GamificationClass.Instance);
            DependencyService.RegisterSingleton<IUserSettingsManager>(UserSettingsManager.getInstance());
            DependencyService.Register<ChatHelperDroid>();
            DependencyService.Register<ChatSQLClient>();
            DependencyService.Register<DBManager>();
            DependencyService.Register<CheckSoftKeys>();
            DependencyService.Register<ShowProgressDialog>();
            DependencyService.Register<TranslationManagerAndroid>();
            DependencyService.Register<UserProfileInformationHelper>();
            DependencyService.Register<DroidServiceHelper>();
            DependencyService.Register<DeviceInfo>();
            DependencyService.Register<ColorManager>();
            DependencyService.Register<AccessibilityHelper>();
            DependencyService.Register<CustomPopups>();
            DependencyService.Register<DisplayToastRewards>();
            DependencyService.Register<KeyboardHelper>();
            DependencyService.Register<PictureHelper>();
            DependencyService.Register<ShowProfileHelper>();
        }
    }
}
