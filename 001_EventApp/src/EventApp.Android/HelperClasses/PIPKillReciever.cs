using Android.App;
using Android.Content;

namespace EventApp.HelperClasses
{
    // Registered by the picture-in-picture video activities for "com.renledexevent.killpip": when another event is
    // chosen, the floating video of the previous one closes.
    public class PIPKillReciever : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Utils.isinpicturemode = false;
            if (context is Activity activity && !activity.IsFinishing)
            {
                activity.Finish();
            }
        }
    }
}
