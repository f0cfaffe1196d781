// Stand-in for Xamarin.Forms.Platform.Android (not served by NuGet here): Forms.Init ties Device's main thread to
// the device's main loop; FormsApplicationActivity holds the loaded Forms application, whose current page (the
// top popup or modal page, else the main page's current page) is on screen: it appears when the activity resumes,
// gets the back key, and shows the pages' alerts and action sheets as Android dialogs.
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using FormsApplication = Xamarin.Forms.Application;
using FormsPage = Xamarin.Forms.Page;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        // Called on the main loop (from an activity's OnCreate).
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.MainThread = SynchronizationContext.Current;
            Plugin.Permissions.CrossPermissions.Current = Plugin.Permissions.PermissionsImplementation.Current;
            Plugin.Media.CrossMedia.Current = new Plugin.Media.MediaImplementation();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        public FormsApplication FormsApplication { get; private set; }

        // The page on screen.
        public FormsPage CurrentPage
        {
            get
            {
                var popups = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;
                var mainPage = FormsApplication?.MainPage;
                if (popups.Count > 0)
                {
                    return popups[popups.Count - 1];
                }
                return mainPage?.Navigation.ModalStack.LastOrDefault() ?? (mainPage as NavigationPage)?.CurrentPage ?? mainPage;
            }
        }

        protected void LoadApplication(FormsApplication application)
        {
            FormsApplication = application;
            FormsApplication.Current = application;
            MessagingCenter.Subscribe<FormsPage, AlertArguments>(this, FormsPage.AlertSignalName, (page, arguments) => ShowAlert(arguments));
            MessagingCenter.Subscribe<FormsPage, ActionSheetArguments>(this, FormsPage.ActionSheetSignalName, (page, arguments) => ShowActionSheet(arguments));
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (FormsApplication != null)
            {
                FormsApplication.Current = FormsApplication;
                FormsApplication.MainPage?.SendAppearing();
            }
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<FormsPage, AlertArguments>(this, FormsPage.AlertSignalName);
            MessagingCenter.Unsubscribe<FormsPage, ActionSheetArguments>(this, FormsPage.ActionSheetSignalName);
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
            {
                return;
            }
            if (FormsApplication?.MainPage != null && FormsApplication.MainPage.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }

        void ShowAlert(AlertArguments arguments)
        {
            var builder = new AlertDialog.Builder(this).SetTitle(arguments.Title).SetMessage(arguments.Message).SetCancelable(false);
            if (arguments.Accept != null)
            {
                builder.SetPositiveButton(arguments.Accept, (s, e) => arguments.SetResult(true));
            }
            builder.SetNegativeButton(arguments.Cancel, (s, e) => arguments.SetResult(false));
            builder.Show();
        }

        void ShowActionSheet(ActionSheetArguments arguments)
        {
            var buttons = arguments.Buttons.ToList();
            if (arguments.Destruction != null)
            {
                buttons.Add(arguments.Destruction);
            }
            var builder = new AlertDialog.Builder(this).SetTitle(arguments.Title).SetCancelable(false)
                .SetItems(buttons.ToArray(), (s, e) => arguments.SetResult(buttons[e.Which]));
            if (arguments.Cancel != null)
            {
                builder.SetNegativeButton(arguments.Cancel, (s, e) => arguments.SetResult(arguments.Cancel));
            }
            builder.Show();
        }
    }

    public class FormsAppCompatActivity : FormsApplicationActivity
    {
    }

    public static class ContextExtensions
    {
        public static Activity GetActivity(this Context context)
        {
            while (context != null && !(context is Activity))
            {
                context = (context as ContextWrapper)?.BaseContext;
            }
            return context as Activity;
        }
    }
}
