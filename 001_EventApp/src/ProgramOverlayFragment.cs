/*
 * Shows a bottom-sheet dialog where the user chooses whether program times use the device's local
 * time zone or the event's time zone. OnCreateView inflates the layout and checks the radio button
 * that matches the shared Utils.ShowProgramsInLocalTimeZone flag. It then sets the labels, the
 * fonts and the click handlers, in that order. A click on the option not already active flips the
 * shared flag, shows a progress HUD for 700 ms, tells the hosting ProgramActivity to switch, and
 * closes the sheet. The close button also dismisses the dialog, and OnResume does so when no
 * selection callback was supplied.
 */
using System;
using EventApp.CustomAndHud;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.BottomSheet;
using Xamarin.Forms.Platform.Android;
using AndroidX.Core.App;
using Xamarin.Essentials;

namespace EventApp
{
    public class ProgramOverlayFragment : BottomSheetDialogFragment
    {
        #region Fields

        LinearLayout linrootTimezone;
        RadioGroup radiotimezonegroup;
        RadioButton btn_eventtimezone;
        RadioButton btn_localtimezone;
        TextView txtselecttimezone;
        TextView txtglobetimezoneicon;
        TextView timezoneclosebtn;
        TextView txttimezoneupicon;
        AndroidX.ConstraintLayout.Widget.ConstraintLayout relativetimezoneselect;
        /// <summary>
        /// Assigned in OnAttach rather than in the constructor; the label and click code skip their
        /// context-dependent steps while it is null.
        /// </summary>
        Android.Content.Context context;
        int islocaltimezoneselected;
        /// <summary>
        /// Only tested for null in OnResume, where a null value closes the dialog.
        /// </summary>
        ITimeZoneSelection timeZoneSelection;
        Android.Widget.FrameLayout programTimezonefragment;
        /// <summary>
        /// Key for the SQLClient menu-event lookup that supplies the event's time zone display
        /// name.
        /// </summary>
        int GlobalEventId;

        #endregion

        /// <summary>
        /// Stores the host views, the callback and the event id; the context argument is not kept,
        /// because OnAttach provides it.
        /// </summary>
        public ProgramOverlayFragment(Android.Content.Context context, AndroidX.ConstraintLayout.Widget.ConstraintLayout relativetimezoneselect, Android.Widget.FrameLayout programTimezonefragment, ITimeZoneSelection timeZoneSelection, int GlobalEventId)
        {
            this.relativetimezoneselect = relativetimezoneselect;
            this.programTimezonefragment = programTimezonefragment;
            this.timeZoneSelection = timeZoneSelection;
            this.GlobalEventId = GlobalEventId;

        }

        /// <summary>
        /// Leaves timeZoneSelection null, so a dialog created this way dismisses itself on its
        /// first OnResume.
        /// </summary>
        public ProgramOverlayFragment()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var x = this.Dialog.Window;


            View view = inflater.Inflate(Resource.Layout.TimeZoneLayout, container, false);

            linrootTimezone = view.FindViewById<LinearLayout>(Resource.Id.lintoproot);
            radiotimezonegroup = view.FindViewById<RadioGroup>(Resource.Id.radiotimezonegroup);
            btn_eventtimezone = view.FindViewById<RadioButton>(Resource.Id.radiobutteventtimezone);
            btn_localtimezone = view.FindViewById<RadioButton>(Resource.Id.radiobuttonlocaltimezone);
            timezoneclosebtn = view.FindViewById<TextView>(Resource.Id.timezoneclosebtn);

            // Reflects the current shared flag before any click handlers are attached in
            // AddTimeZoneLayout.
            if (Utils.ShowProgramsInLocalTimeZone)
            {
                radiotimezonegroup.Check(btn_localtimezone.Id);
            }
            else
            {
                radiotimezonegroup.Check(btn_eventtimezone.Id);
            }

            AddTimeZoneLayout();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // A dialog without a selection callback cannot report a choice, so it closes
            // immediately.
            if (timeZoneSelection == null)
            {
                this.Dialog.Dismiss();
            }
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
        }

        private void AddTimeZoneLayout()
        {
            // Text first, then typefaces, then handlers; the views must already be found by
            // OnCreateView.
            SetTextforTimeZoneLayout();
            SetTypefaceforTimeZoneLayout();
            HandleClicksForTimeZoneLayout();
        }

        private void HandleClicksForTimeZoneLayout()
        {
            btn_eventtimezone.Click += Btn_eventtimezone_Click;
            btn_localtimezone.Click += Btn_localtimezone_Click;
            timezoneclosebtn.Click += Timezoneclosebtn_Click;
        }

        private void Timezoneclosebtn_Click(object sender, EventArgs e)
        {
            this.Dialog.Dismiss();
        }

        private void SetTypefaceforTimeZoneLayout()
        {
            timezoneclosebtn.SetTypeface(FontFactory.GetFontAwesome(context), Android.Graphics.TypefaceStyle.Normal);
            btn_eventtimezone.SetTypeface(FontFactory.GetFontRegular(context), Android.Graphics.TypefaceStyle.Normal);
            btn_localtimezone.SetTypeface(FontFactory.GetFontRegular(context), Android.Graphics.TypefaceStyle.Normal);
        }

        private void SetTextforTimeZoneLayout()
        {
            // This glyph only renders correctly with the icon typeface applied in
            // SetTypefaceforTimeZoneLayout.
            timezoneclosebtn.Text = "\uf00d";

            TimeZoneInfo localZone = TimeZoneInfo.Local;

            Models.MenuEvents menuevents = SQLClient.getInstance().GetItemFromMenuEventList(GlobalEventId);
            string LocalTimeZone = localZone.Id;
            // Turns an id such as "America/New_York" into "America/New York" for display.
            LocalTimeZone = LocalTimeZone.Replace('_', ' ');

            // If the event is not in the local list or the context is missing, both buttons keep
            // their layout-defined text.
            if (menuevents != null && context != null)
            {
                btn_localtimezone.Text = context.Resources.GetString(Resource.String.time_yourtimezone) + " " + LocalTimeZone;
                btn_eventtimezone.Text = context.Resources.GetString(Resource.String.time_eventtimezone) + " " + menuevents.TimeZoneIanaDisplayName;
            }
        }

        private void Btn_localtimezone_Click(object sender, EventArgs e)
        {
            // Re-selecting the active option only closes the sheet, with no HUD and no
            // reconversion.
            if (Utils.ShowProgramsInLocalTimeZone == true)
            {
                this.Dismiss();
                return;
            }

            Utils.ShowProgramsInLocalTimeZone = true;
            // The HUD is closed by the timer below after a fixed 700 ms, not when the activity
            // finishes converting.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(new System.Action(() =>
            {
                CustomAndHudDialog.Shared.Show(context, this.Resources.GetString(Resource.String.Timeconverting), -1);
            }));

            radiotimezonegroup.Check(btn_localtimezone.Id);

            new Handler().PostDelayed(() =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(new System.Action(() =>
                {
                    CustomAndHudDialog.Shared.Dismiss();
                }));
            }, 700);

            if (context != null)
            {
                // Requires the context's activity to be a ProgramActivity; the switch itself
                // happens in onSelectedLocalTimeZone.
                var programActivity = ((Xamarin.Forms.Platform.Android.ContextExtensions.GetActivity(context)) as ProgramActivity);
                programActivity.onSelectedLocalTimeZone();
            }

            this.Dismiss();
        }

        private void Btn_eventtimezone_Click(object sender, EventArgs e)
        {
            // Mirrors Btn_localtimezone_Click: choosing the event zone again just closes the
            // sheet.
            if (Utils.ShowProgramsInLocalTimeZone == false)
            {
                this.Dismiss();
                return;
            }

            // The shared flag is set before the activity is notified, so onSelectedEventTimeZone
            // sees the new value.
            Utils.ShowProgramsInLocalTimeZone = false;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(new System.Action(() =>
            {
                CustomAndHudDialog.Shared.Show(context, this.Resources.GetString(Resource.String.Timeconverting), -1);
            }));

            radiotimezonegroup.Check(btn_eventtimezone.Id);

            new Handler().PostDelayed(() =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(new System.Action(() =>
                {
                    CustomAndHudDialog.Shared.Dismiss();
                }));
            }, 700);

            if (context != null)
            {
                var programActivity = ((Xamarin.Forms.Platform.Android.ContextExtensions.GetActivity(context)) as ProgramActivity);
                programActivity.onSelectedEventTimeZone();
            }

            this.Dismiss();
        }

        public override void OnStop()
        {
            base.OnStop();
        }
    }
}
