/*
 * Declares an internal prompt contract with a run step and a show step, each taking an Activity.
 */
using Android.App;

namespace EventApp.RateTheApp
{
    interface IAuditPrompt
    {
        void Run(Activity activity);

        void ShowPrompt(Activity activity);
    }
}
