/*
 * Reacts to the app moving between foreground and background. ChatListener makes sure
 * Xamarin.Forms is initialized, then broadcasts a chat start message if the chat helper reports
 * the app started. On background it broadcasts a chat stop message and sets the init-approved
 * flag. StateManagementListener, on foreground, fetches user state from the server in a background
 * task unless the resume came from a push. Both listeners share static flags on ChatHelperDroid
 * and Util.
 */
using System;
using System.Threading.Tasks;
using EventApp.HelperClasses;
using RenleDex.Forms;
using RenleDex.Forms.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EventApp {
    public class ChatListener : HelperClasses.ForegroundChecker.Listener {

        public void onBecameForeground() {
            // Initializes Forms with the current activity only when it is not yet initialized, so
            // the MessagingCenter send below runs against initialized Forms.
            if (!Forms.IsInitialized) {
                Forms.Init(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, null);
            }
            if (ChatHelperDroid.isAppStarted)
                MessagingCenter.Send(new ChatStartMessage(), "ChatStartMessage");
        }

        public void onBecameBackground() {
            // The payload type is ChatStartMessage, but subscribers match on the "ChatStopMessage"
            // key.
            MessagingCenter.Send(new ChatStartMessage(), "ChatStopMessage");
            ChatHelperDroid.isInitApproved = true;
        }
    }

    public class StateManagementListener : HelperClasses.ForegroundChecker.Listener {
        public void onBecameForeground() {
            try {
                // The push flag skips exactly one refresh and is cleared below whether or not the
                // refresh ran.
                if (!Util.IsComeFromPush) {
                    Task.Run(async () => {
                        var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();

                        var authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                        var eventIdValue = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                        // Convert.ToInt32 returns 0 for a null string, which the eventId > 0 check
                        // then rejects; a non-numeric value throws inside the task.
                        var eventId = Convert.ToInt32(eventIdValue);

                        var networkInfo = Connectivity.NetworkAccess;
                        var dbversion = await Core.HelperClasses.DBUpgradeUtility.DetermineExistingDBVersion(Core.HelperClasses.DBFactory.DBVersion);
                        // All five conditions must hold; for example, a DB version mismatch or an
                        // empty token skips the server call.
                        if (
                            dbversion != null
                            && dbversion.Version == Core.HelperClasses.DBFactory.DBVersion
                            && networkInfo == NetworkAccess.Internet
                            && !string.IsNullOrEmpty(authToken)
                            && eventId > 0
                           ) {
                               await new UserStateManagement.Standard.Helpers.StateManager(new UserStateManagement.Standard.Model.StateManagerParams(new Core.HelperClasses.UserStateAPI.UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_USER_STATE_API_KEY")).GetStateEntityFromServer(authToken, eventId);
                        }
                    });
                }
                Util.IsComeFromPush = false;
            } catch (Exception) {
                Console.WriteLine("On Become Foregorund exception");
            }
        }

        public void onBecameBackground() {
        }
    }
}
