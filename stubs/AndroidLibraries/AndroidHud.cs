// Stand-in for AndroidHUD (not served by NuGet here): the progress HUD is a dialog on the device's screen with a
// spinner and the status text, until it is dismissed (or its timeout passes).
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidHUD
{
    public enum MaskType
    {
        None = 1,
        Clear = 2,
        Black = 3
    }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();

        Dialog dialog;

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true)
        {
            Dismiss();
            var layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
            layout.AddView(new ProgressBar(context) { Indeterminate = progress < 0 });
            if (!string.IsNullOrEmpty(status))
            {
                layout.AddView(new TextView(context) { Text = status });
            }
            if (clickCallback != null)
            {
                layout.Click += (sender, e) => clickCallback();
            }
            var shown = new Dialog(context);
            shown.SetContentView(layout);
            shown.SetCancelable(false);
            shown.Show();
            dialog = shown;
            if (timeout.HasValue)
            {
                new Handler(Looper.MainLooper).PostDelayed(() =>
                {
                    if (dialog == shown)
                    {
                        Dismiss();
                    }
                }, (long)timeout.Value.TotalMilliseconds);
            }
        }

        public void Dismiss(Context context = null)
        {
            dialog?.Dismiss();
            dialog = null;
        }
    }
}
