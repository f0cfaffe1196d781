using System;
using Android.App;
using Android.Content;
using Android.OS;
using EventApp.HelperClasses;

namespace EventApp
{
    // The device's side of the push service: its registration id for this app (kept in the secure storage, where
    // GetFCMToken reads it to register the device with the event platform) and the delivery of the service's
    // intents to the app's push service (PushHandlerService).
    public static class GcmClient
    {
        private const string RegistrationIdKey = "PushRegistrationId";

        // The stand-in device always has the push service the app needs.
        public static void CheckDevice(Context context)
        {
        }

        public static void CheckManifest(Context context)
        {
        }

        // The registration id of the device; the first time, the push service registers the device and tells the
        // app's push service (OnRegistered).
        public static string GetRegistrationId(Context context)
        {
            int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            string key = AndroidSecureStorage.GetFormattedAppString(appId, RegistrationIdKey);
            string registrationId = AndroidSecureStorage.GetInstance().GetString(key).Result;
            if (string.IsNullOrEmpty(registrationId))
            {
                registrationId = Guid.NewGuid().ToString("N");
                AndroidSecureStorage.GetInstance().SetString(key, registrationId).Wait();

                var intent = new Intent(GcmServiceBase.ActionRegistration);
                intent.PutExtra("registration_id", registrationId);
                context.SendBroadcast(intent);
            }
            return registrationId;
        }
    }

    // Hands the push service's broadcasts (registration, messages) to the app's push service.
    public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var serviceIntent = new Intent(intent);
            serviceIntent.SetClass(context, typeof(TService));
            context.StartService(serviceIntent);
        }
    }

    public abstract class GcmServiceBase : Service
    {
        public const string ActionRegistration = "com.google.android.c2dm.intent.REGISTRATION";
        public const string ActionReceive = "com.google.android.c2dm.intent.RECEIVE";

        protected readonly string[] SenderIds;

        protected GcmServiceBase(params string[] senderIds)
        {
            SenderIds = senderIds;
        }

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent != null)
            {
                if (intent.Action == ActionRegistration)
                {
                    string error = intent.GetStringExtra("error");
                    string registrationId = intent.GetStringExtra("registration_id");
                    if (!string.IsNullOrEmpty(error))
                        OnError(this, error);
                    else if (!string.IsNullOrEmpty(intent.GetStringExtra("unregistered")))
                        OnUnRegistered(this, intent.GetStringExtra("unregistered"));
                    else
                        OnRegistered(this, registrationId);
                }
                else if (intent.Action == ActionReceive)
                {
                    OnMessage(this, intent);
                }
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
