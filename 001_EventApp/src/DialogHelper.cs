/*
 * Builds Android alert dialogs from inflated layouts as extension methods on Activity, posting
 * each build to the UI thread and reporting the pressed button through a bool callback. Each
 * method returns the AlertDialog variable that its lambda assigns. RunOnUiThread runs the action
 * at once only when already on the UI thread, so a call from another thread can return null. The
 * static text view fields are overwritten by every build.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using EventApp;
using Android.Views;
using Android.Content.Res;

namespace EventApp
{
    public static partial class DialogHelper
    {
        /// <summary>
        /// tdb holds the text view of the latest ShowQuestion or RetryOrCancel dialog, and tdb1
        /// that of the latest ShowSuccessMsg dialog.
        /// </summary>
        public static TextView tdb, tdb1;
        public static AlertDialog ShowQuestion(
            this Activity activity,
            string title,
            string positiveText,
            string negativeText,
            string body,
            Action<bool> clicked,
            bool isCancelable)
        {
            // Stays null until the UI-thread lambda below has run.
            AlertDialog adDialog = null;
            activity.RunOnUiThread(() => {

                var builder = new AlertDialog.Builder(activity);
                adDialog = builder.Create();

                var view = LayoutInflater.From(activity).Inflate(Resource.Layout.AlertEditTextView, null);
                tdb = view.FindViewById<TextView>(Resource.Id.etComment);

                // The body goes in as a hint, so it shows as a prompt that disappears once the
                // user types a comment.
                tdb.Hint = body;

                adDialog.SetTitle(title);
                adDialog.SetView(view);
                // The dialog ignores the back key and outside taps, so only its two buttons close
                // it.
                adDialog.SetCancelable(false);
                // Setting click event listeners for the dialog buttons  
                adDialog.SetButton(positiveText, (sender, e) =>
                {
                    // Button handlers run on the UI thread, so this close runs inline before
                    // clicked(true) is called.
                    activity.RunOnUiThread(() => {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                    clicked(true);
                });
                adDialog.SetButton2(negativeText, (sender, e) =>
                {
                    activity.RunOnUiThread(() => {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                    // The negative button reports false; the dialog is closed the same way as for
                    // the positive button.
                    clicked(false);
                });


                adDialog.Show();
            });
            return adDialog;
        }

        public static AlertDialog RetryOrCancel(
            this Activity activity,
            string positiveText,
            string negativeText,
            string body,
            Action<bool> clicked,
            bool isCancelable = false)
        {
            AlertDialog adDialog = null;
            activity.RunOnUiThread(() => {

                var builder = new AlertDialog.Builder(activity);
                adDialog = builder.Create();

                var view = LayoutInflater.From(activity).Inflate(Resource.Layout.AlertTextView, null);
                tdb = view.FindViewById<TextView>(Resource.Id.etComment);

                tdb.Hint = body;

                adDialog.SetView(view);
                // Unlike ShowQuestion, cancelability follows the parameter, which defaults to
                // false.
                adDialog.SetCancelable(isCancelable);
                // Setting click event listeners for the dialog buttons  
                adDialog.SetButton(positiveText, (sender, e) =>
                {
                    activity.RunOnUiThread(() => {
                        adDialog.Hide();
                        adDialog.Cancel();
						
                    });
                    clicked(true);
                });
                adDialog.SetButton2(negativeText, (sender, e) =>
                {
                    activity.RunOnUiThread(() => {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                    clicked(false);
                });

                adDialog.Show();
            });


            return adDialog;
        }
        public static AlertDialog ShowSuccessMsg(
            this Activity activity,
            string positiveText,
            string body,
            Action<bool> clicked,
            bool isCancelable = false)
        {
            AlertDialog adDialog = null;
            // Exceptions thrown while posting are swallowed, as are those thrown while building
            // when the lambda runs inline. The dialog variable is then returned as it stands,
            // possibly null.
            try { 
            activity.RunOnUiThread(() => {

                var builder = new AlertDialog.Builder(activity);
                adDialog = builder.Create();
                var view = LayoutInflater.From(activity).Inflate(Resource.Layout.AlertTextView, null);
                tdb1 = view.FindViewById<TextView>(Resource.Id.etComment);

                // The message is set as real text rather than a hint, because this dialog only
                // informs.
                tdb1.Text = body;
                    // A non-breaking space gives both the text view and its root a non-empty but
                    // blank accessibility description.
                    tdb1.ContentDescription = "\u00A0";
                    view.ContentDescription = "\u00A0";
                adDialog.SetView(view);
                adDialog.SetCancelable(isCancelable);
                // Setting click event listeners for the dialog buttons  
                adDialog.SetButton(positiveText, (sender, e) =>
                {
                    activity.RunOnUiThread(() => {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });
                    clicked(true);
                });

                // Only a positive button exists, so the callback always receives true.
                adDialog.Show();
            });

            }
            catch (Exception e)
            {

            }
            return adDialog;
        }
    }
}
