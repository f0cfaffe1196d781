// Stand-in for Mono.Android's pending intents, alarms and notifications (Android.App) and AndroidX.Core's
// NotificationCompat (not served by NuGet here): an alarm sends its pending intent on the main loop when its time
// comes; the alarms set and the notifications posted are kept for the device's screen (Android.Runtime.DeviceHost's
// Alarms and Notifications), and opening a notification sends its content intent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        NoCreate = 536870912,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Broadcast }

        readonly Kind kind;
        readonly Context context;
        readonly int requestCode;

        PendingIntent(Kind kind, Context context, int requestCode, Intent intent)
        {
            this.kind = kind;
            this.context = context;
            this.requestCode = requestCode;
            Intent = intent;
        }

        internal Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, context, requestCode, new Intent(intent));
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, context, requestCode, new Intent(intent));

        public void Send()
        {
            switch (kind)
            {
                case Kind.Activity:
                    Intent.AddFlags(ActivityFlags.NewTask);
                    DeviceHost.Application.StartActivity(Intent);
                    break;
                case Kind.Broadcast:
                    DeviceHost.SendBroadcast(Intent);
                    break;
            }
        }

        // Android's rule: the same kind, request code and intent (action, data, type, component) is the same pending intent.
        public override bool Equals(object obj) => obj is PendingIntent other && other.kind == kind && other.requestCode == requestCode
            && other.Intent.Action == Intent.Action && Equals(other.Intent.Data, Intent.Data) && other.Intent.Type == Intent.Type
            && other.Intent.Component?.ClassName == Intent.Component?.ClassName;

        public override int GetHashCode() => requestCode;
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
    }

    public class AlarmManager : Java.Lang.Object
    {
        static readonly List<(PendingIntent Operation, object Token, long TriggerAtMillis)> alarms = new List<(PendingIntent, object, long)>();

        internal static IReadOnlyList<(PendingIntent Operation, object Token, long TriggerAtMillis)> Alarms => alarms;

        // An alarm at a wall-clock time (milliseconds since 1970), run on the main loop.
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Cancel(operation);
            var token = new object();
            alarms.Add((operation, token, triggerAtMillis));
            long delay = triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Android.OS.Looper.MainLooper.Post(() =>
            {
                alarms.RemoveAll(a => a.Token == token);
                operation.Send();
            }, delay, token);
        }

        public void Cancel(PendingIntent operation)
        {
            foreach (var alarm in alarms.Where(a => a.Operation.Equals(operation)).ToArray())
            {
                Android.OS.Looper.MainLooper.Remove(alarm.Token);
                alarms.Remove(alarm);
            }
        }
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
    }

    public class Notification : Java.Lang.Object
    {
        internal Notification()
        {
        }

        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) { }

        public void Notify(int id, Notification notification) => DeviceHost.PostNotification(id, notification);

        public void Cancel(int id) => DeviceHost.CancelNotification(id);
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Android.App.Notification Build() => notification;
        }
    }
}
