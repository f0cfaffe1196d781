using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;

namespace EventApp.HelperClasses
{
    // Tells its listeners when the app comes to the foreground (an activity resumes while none was)
    // and when it goes to the background (no activity resumed again shortly after the last one paused).
    public class ForegroundChecker : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        public interface Listener
        {
            void onBecameForeground();
            void onBecameBackground();
        }

        private const long CheckDelay = 500;

        private static ForegroundChecker instance;

        private readonly List<Listener> listeners = new List<Listener>();
        private readonly Handler handler = new Handler(Looper.MainLooper);
        private bool foreground;
        private bool paused = true;
        private int pauseCount;

        public static ForegroundChecker get(Application application)
        {
            if (instance == null)
            {
                instance = new ForegroundChecker();
                application.RegisterActivityLifecycleCallbacks(instance);
            }
            return instance;
        }

        public static ForegroundChecker get()
        {
            if (instance == null)
                throw new InvalidOperationException("ForegroundChecker is not initialised: call get(Application) first");

            return instance;
        }

        public bool isForeground()
        {
            return foreground;
        }

        public void addListener(Listener listener)
        {
            listeners.Add(listener);
        }

        public void OnActivityResumed(Activity activity)
        {
            paused = false;
            pauseCount++;
            bool wasBackground = !foreground;
            foreground = true;

            if (wasBackground)
            {
                foreach (var listener in listeners.ToArray())
                {
                    try
                    {
                        listener.onBecameForeground();
                    }
                    catch (Exception ex)
                    {
                        Core.HelperClasses.Logger.PrintErrorMessage("Foreground listener Error : " + ex?.Message);
                    }
                }
            }
        }

        public void OnActivityPaused(Activity activity)
        {
            paused = true;
            int pauseAt = ++pauseCount;
            handler.PostDelayed(() =>
            {
                if (foreground && paused && pauseAt == pauseCount)
                {
                    foreground = false;
                    foreach (var listener in listeners.ToArray())
                    {
                        try
                        {
                            listener.onBecameBackground();
                        }
                        catch (Exception ex)
                        {
                            Core.HelperClasses.Logger.PrintErrorMessage("Background listener Error : " + ex?.Message);
                        }
                    }
                }
            }, CheckDelay);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }
    }
}
