// Stand-in for Plugin.CurrentActivity (not served by NuGet here): the activity on top of the device, as the app's
// activity lifecycle callbacks (MyApp) set it.
using Android.App;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        static readonly ICurrentActivity current = new CurrentActivityImplementation();

        public static ICurrentActivity Current
        {
            get { return current; }
        }
    }
}
