using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace EventApp.CustomAndHud
{
    // The app's progress HUD: one dialog at a time with a spinner and a status text, shown over the screen while
    // the app waits (loading, posting), dismissed when the work ends or after a timeout.
    public class CustomAndHudDialog
    {
        public enum MaskType
        {
            None = 1,
            Clear,
            Black
        }

        public static CustomAndHudDialog Shared = new CustomAndHudDialog();

        private readonly object lockObj = new object();
        private Dialog progressDialog;
        private TextView statusText;
        private Activity dialogActivity;
        private int showCount;

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black,
            TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null,
            Action<Dialog> prepareDialogCallback = null, Action<Dialog> dialogShownCallback = null, bool isLoading = true, bool isCancellable = false)
        {
            var activity = context as Activity ?? Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            if (activity == null)
                return;

            int shown;
            lock (lockObj)
            {
                shown = ++showCount;
            }

            activity.RunOnUiThread(() =>
            {
                try
                {
                    lock (lockObj)
                    {
                        if (progressDialog != null && dialogActivity == activity)
                        {
                            statusText.Text = status ?? string.Empty;
                            statusText.Visibility = string.IsNullOrEmpty(status) ? ViewStates.Gone : ViewStates.Visible;
                            return;
                        }
                        CloseDialog();

                        var layout = new LinearLayout(activity);
                        layout.Orientation = Orientation.Vertical;
                        var progressBar = new ProgressBar(activity);
                        progressBar.Indeterminate = progress < 0;
                        if (progress >= 0)
                            progressBar.Progress = progress;
                        layout.AddView(progressBar);

                        statusText = new TextView(activity);
                        statusText.Text = status ?? string.Empty;
                        statusText.Visibility = string.IsNullOrEmpty(status) ? ViewStates.Gone : ViewStates.Visible;
                        layout.AddView(statusText);

                        if (clickCallback != null)
                            layout.Click += (sender, e) => clickCallback();

                        progressDialog = new Dialog(activity);
                        progressDialog.SetContentView(layout);
                        progressDialog.SetCancelable(isCancellable || cancelCallback != null);
                        if (cancelCallback != null)
                            progressDialog.CancelEvent += (sender, e) => cancelCallback();

                        prepareDialogCallback?.Invoke(progressDialog);
                        dialogActivity = activity;
                        progressDialog.Show();
                        dialogShownCallback?.Invoke(progressDialog);
                    }
                }
                catch (Exception ex)
                {
                    Core.HelperClasses.Logger.PrintErrorMessage("HUD Show Error : " + ex?.Message);
                }
            });

            if (timeout.HasValue && timeout.Value > TimeSpan.Zero)
            {
                Task.Delay(timeout.Value).ContinueWith(t =>
                {
                    bool stillShown;
                    lock (lockObj)
                    {
                        stillShown = showCount == shown;
                    }
                    if (stillShown)
                        Dismiss(activity);
                });
            }
        }

        public void Dismiss(Context context = null)
        {
            Activity activity;
            lock (lockObj)
            {
                activity = dialogActivity ?? context as Activity ?? Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            }
            if (activity == null)
                return;

            activity.RunOnUiThread(() =>
            {
                lock (lockObj)
                {
                    CloseDialog();
                }
            });
        }

        private void CloseDialog()
        {
            try
            {
                if (progressDialog != null && progressDialog.IsShowing)
                    progressDialog.Dismiss();
            }
            catch (Exception ex)
            {
                Core.HelperClasses.Logger.PrintErrorMessage("HUD Dismiss Error : " + ex?.Message);
            }
            progressDialog = null;
            statusText = null;
            dialogActivity = null;
        }
    }
}
