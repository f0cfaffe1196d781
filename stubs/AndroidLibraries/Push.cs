// Stand-in for the push client library (Google Cloud Messaging's client, which the app carried under the names
// MyNewPushClient, MyNewPushBroadcastRecieverBase and MyNewPushService; not served here). No push service reaches
// this device: the checks pass, the registration id is the one the push service last handed the app (none until
// then), and a push intent that the device is given goes from the receiver to the app's push service, which sorts
// it into registration, unregistration, error or message.
using Android.App;
using Android.Content;
using Android.OS;

namespace EventApp
{
    public static class MyNewPushClient
    {
        internal const string RegistrationAction = "com.google.android.c2dm.intent.REGISTRATION";
        internal const string ReceiveAction = "com.google.android.c2dm.intent.RECEIVE";
        const string PreferencesName = "com.google.android.gcm";
        const string RegistrationIdKey = "regId";

        public static void CheckDevice(Context context)
        {
        }

        public static void CheckManifest(Context context)
        {
        }

        public static string GetRegistrationId(Context context)
        {
            return context.GetSharedPreferences(PreferencesName, FileCreationMode.Private).GetString(RegistrationIdKey, string.Empty);
        }

        internal static void SetRegistrationId(Context context, string registrationId)
        {
            context.GetSharedPreferences(PreferencesName, FileCreationMode.Private).Edit().PutString(RegistrationIdKey, registrationId).Commit();
        }
    }

    public class MyNewPushBroadcastRecieverBase<TService> : BroadcastReceiver where TService : MyNewPushService
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var serviceIntent = new Intent(intent);
            serviceIntent.SetClass(context, typeof(TService));
            context.StartService(serviceIntent);
        }
    }

    public abstract class MyNewPushService : Service
    {
        protected MyNewPushService(params string[] senderIds)
        {
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent.Action == MyNewPushClient.RegistrationAction)
            {
                var error = intent.GetStringExtra("error");
                var unregistered = intent.GetStringExtra("unregistered");
                var registrationId = intent.GetStringExtra("registration_id");
                if (error != null)
                {
                    OnError(this, error);
                }
                else if (unregistered != null)
                {
                    MyNewPushClient.SetRegistrationId(this, string.Empty);
                    OnUnRegistered(this, unregistered);
                }
                else if (registrationId != null)
                {
                    MyNewPushClient.SetRegistrationId(this, registrationId);
                    OnRegistered(this, registrationId);
                }
            }
            else if (intent.Action == MyNewPushClient.ReceiveAction)
            {
                OnMessage(this, intent);
            }
            StopSelf();
            return StartCommandResult.NotSticky;
        }

        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnError(Context context, string errorId);
    }
}
