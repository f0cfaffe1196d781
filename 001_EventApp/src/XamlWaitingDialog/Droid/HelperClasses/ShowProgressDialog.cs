/*
 * Shows and dismisses the shared CustomAndHudDialog progress dialog, which is attached to
 * Forms.Context.
 */
using Android.Widget;
using Xamarin.Forms;
using RenleDex.Forms.Interfaces;

using EventApp.CustomAndHud;

namespace EventApp.HelperClasses
{
    class ShowProgressDialog : IShowProgressDialog
    {
        public void dissmissDialog()
        {
            // Acts on the single shared dialog, so it dismisses whichever showDialog call opened
            // it.
            CustomAndHudDialog.Shared.Dismiss();
        }

        public void showDialog(string message)
        {
            CustomAndHudDialog.Shared.Show(Forms.Context, message);
        }
    }
}
