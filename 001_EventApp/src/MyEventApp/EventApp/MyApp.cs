/*
 * Acts as the process-level Android application object and ties chat, connectivity and activity
 * tracking together. The constructor adds foreground listeners, subscribes to two MessagingCenter
 * messages that start or stop the ChatHelperDroid work, and attaches two connectivity handlers. A
 * change reported by Plugin.Connectivity is turned into a ChatStopMessage or ChatStartMessage, so
 * chat start and stop always pass through those subscriptions. A change reported by
 * Xamarin.Essentials triggers a background refresh of programs, notifications and user state.
 * OnCreate registers the class as its own activity lifecycle callback and builds the shared cached
 * Picasso instance.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using Android.Content;
using RenleDex.Forms.Models;
using System.Threading.Tasks;
using EventApp.Core.HelperClasses;
using UserStateManagement.Standard.Model;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.HelperClasses;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using Xamarin.Forms;
using System.Net;
using EventApp.Models;
using Xamarin.Essentials;
using Application = Android.App.Application;

namespace EventApp
{
    /// <summary>
    /// The MetaData attributes are written into the manifest's application element; the key value
    /// is taken from the string resource named branch_key.
    /// </summary>
    [Application]
    [MetaData("io.branch.sdk.auto_link_disable", Value = "false")]
    [MetaData("io.branch.sdk.TestMode", Value = "true")]
    [MetaData("io.branch.sdk.BranchKey", Value = "@string/branch_key")]
    public class MyApp : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Holds the Picasso instance with a disk cache and is assigned in OnCreate; until OnCreate
        /// has run the field is null.
        /// </summary>
        public static Square.Picasso.Picasso picassoWithCache;
        /// <summary>
        /// The runtime calls this constructor when it creates the managed peer of the Java
        /// application object, so the subscriptions below exist before OnCreate runs.
        /// </summary>
        public MyApp(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            var chatListener = new ChatListener();
            ForegroundChecker.get(this).addListener(chatListener);

            var stateMgmtListener = new StateManagementListener();
            ForegroundChecker.get(this).addListener(stateMgmtListener);


            // Chat starts only when messaging is enabled in the stored application info and
            // neither flag shows a start in progress or done, so repeated start messages do not
            // enqueue duplicate work.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "ChatStartMessage", (ChatStartMessage message) =>
            {
                var eventDetails = SQLClient.getInstance().GetApplicationInfo();
                if (!ChatHelperDroid.IsChatInitialized && !ChatHelperDroid.IsChatInitializing && eventDetails.EnableMessaging)
                {
                    var intent = new Android.Content.Intent(this, typeof(ChatHelperDroid));
                    ChatHelperDroid.enqueueWork(Application.Context, intent);
                }
            });

            // The stop message reuses the ChatStartMessage type, so senders must pass that type
            // with the ChatStopMessage name for this handler to fire; the flags are cleared so a
            // later start message can enqueue again.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "ChatStopMessage", (ChatStartMessage message) =>
            {
                ChatHelperDroid.IsChatInitialized = false;
                ChatHelperDroid.IsChatInitializing = false;

                var intent = new Android.Content.Intent(this, typeof(ChatHelperDroid));
                this.StopService(intent);
            });

            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;


        }

        /// <summary>
        /// The app id is read first because the token and event id keys are formatted with it; a
        /// null event id string converts to 0, which skips the refresh.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            var networkInfo = e.NetworkAccess;
            var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            var authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
            var Eventid = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            var eventId = Convert.ToInt32(Eventid);
            // The task is not awaited, so the handler returns before the network calls finish;
            // programs and notifications are fetched first, then server state is pulled before
            // PostStateEntityToServer is called.
            _ = Task.Run(async () =>
            {
                if (networkInfo == NetworkAccess.Internet && !string.IsNullOrEmpty(authToken) && eventId > 0)
                {
                    await APIClient.getInstance().GetPrograms(authToken, eventId, string.Empty);
                    await APIClient.getInstance().GetNotifications(authToken, eventId);
                    var stateManagerParams = new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_STATE_API_KEY");
                    IUserStateManagement stateManager = new StateManager(stateManagerParams);
                    await stateManager.GetStateEntityFromServer(authToken, eventId);
                    stateManager.PostStateEntityToServer(authToken, eventId);
                }
                  
            });
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
            
            // Sets the rating prompt to need 7 uses and one day, and a seven-day wait after
            // remind-later.
            EventApp.RateTheApp.AndroidPlaystoreAudit.Instance.UsesUntilPrompt = 7;
            EventApp.RateTheApp.AndroidPlaystoreAudit.Instance.TimeUntilPrompt = new TimeSpan(1, 0, 0, 0); //1 day
            EventApp.RateTheApp.AndroidPlaystoreAudit.Instance.RemindLaterTimeToWait = new TimeSpan(7, 0, 0, 0); //7 days
            
            //Setup Picasso
            var cache = new Square.OkHttp3.Cache(new Java.IO.File(CacheDir, "picasso-cache"), 15 * 1024 * 1024);// 15MB

            // The 15 MB cache (15 * 1024 * 1024 = 15,728,640 bytes) in CacheDir/picasso-cache is
            // attached to the client that Picasso downloads through, so images are cached on disk.
            var okHttpClientBuilder = new Square.OkHttp3.OkHttpClient.Builder().Cache(cache);

            picassoWithCache = new Square.Picasso.Picasso.Builder(this).Downloader(new JakeWharton.Picasso.OkHttp3Downloader(okHttpClientBuilder.Build())).Build();

        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// The created, started and resumed callbacks each set the current activity, so the tracked
        /// activity follows the latest of these events.
        /// </summary>
        public async void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStarted(Activity activity)
        {
            var intent = activity.Intent;
            var data = intent.Data;
            var action = intent.Action;
            CrossCurrentActivity.Current.Activity = activity;
        }


        /// <summary>
        /// On disconnect the stop message is sent before approval is withdrawn; on reconnect
        /// approval is granted before the start message is sent, so isInitApproved is already true
        /// while the start handler runs.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
                ChatHelperDroid.isInitApproved = false;
            }
            else
            {
                ChatHelperDroid.isInitApproved = true;
                MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
            }
        }

        /// <summary>
        /// This callback and the three below must exist to satisfy IActivityLifecycleCallbacks and
        /// have empty bodies.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {
            
        }

        public void OnActivityPaused(Activity activity)
        {

        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {

        }

        public void OnActivityStopped(Activity activity)
        {

        }
    }
}
