/*
 * Shows a bottom-sheet dialog with two ways to join a virtual meeting: watch on this device, or
 * continue on a computer by scanning a code. One of two constructors stores the meeting link,
 * meeting type, event and program-item ids, and private event code. OnAttach keeps the context,
 * and OnCreateView inflates the layout, loads the event's menu record from the local SQL store,
 * and wires text, fonts and click handlers. The phone option branches on the meeting type to start
 * a player activity, show a time-window alert or open a web view. The computer option checks
 * camera permission before opening the scanner page. Dismissing the dialog finishes the calling
 * activity when the EventWatchLive constructor supplied one.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using AndroidX.Fragment.App;

namespace EventApp
{
    /// <summary>
    /// Bottom sheet whose behaviour depends on which constructor built it: with a calling activity,
    /// dismissal closes that activity as well.
    /// </summary>
    public class VirtualMeetingOverlayFragment : BottomSheetDialogFragment
    {
        #region Fields

        LinearLayout linrootvmzone; 

        /// <summary>
        /// Label for watching on this device; its click runs Btn_phonetxt_Click.
        /// </summary>
        TextView phonetxt;
        /// <summary>
        /// Label for continuing on a computer; its click runs the camera-permission and scanner
        /// flow in Btn_computertxt_Click.
        /// </summary>
        TextView computertxt;
        /// <summary>
        /// Close control drawn as a FontAwesome glyph; tapping it dismisses the dialog.
        /// </summary>
        TextView vmclosebtn;


        /// <summary>
        /// Set in OnAttach and used for resources, system services, starting activities and owning
        /// alert dialogs. Several handlers cast it to Activity, so the host must be an Activity.
        /// </summary>
        Android.Content.Context context;
        Android.Widget.FrameLayout virtualMeetingfragment;
        /// <summary>
        /// Stream or page address passed to every player activity and to the web view. It is the
        /// only field written to and read back from the saved-instance bundle.
        /// </summary>
        string virtualMeetingLink;
        /// <summary>
        /// Selects the branch in Btn_phonetxt_Click; any type other than the six handled there
        /// falls through to the web view.
        /// </summary>
        Models.VirtualMeetingType meetingType;
        string VirtualMeetingCode;
        string VirtualMeetingAdminBaseUrl;
        /// <summary>
        /// Set only by the EventWatchLive constructor; OnDismiss finishes it when
        /// CloseCallingActivity is true.
        /// </summary>
        FragmentActivity callingActivity;
        /// <summary>
        /// True from the EventWatchLive constructor and false by default from the other
        /// constructors.
        /// </summary>
        bool CloseCallingActivity;

        /// <summary>
        /// Request code passed with the camera permission request, so the host activity can match
        /// the result it receives.
        /// </summary>
        private const int SCANNER_REQUEST = 7;
        int GlobleEventId;

        /// <summary>
        /// Program item used to look up stored meeting details and passed to the players and the
        /// scanner page. It stays 0 when the EventWatchLive constructor is used.
        /// </summary>
        int ProgramItemId;
        /// <summary>
        /// Sent to the scanner page as EventCode; a null or empty value becomes an empty string
        /// there.
        /// </summary>
        string privateeventcode;
        /// <summary>
        /// Module tag sent to the scanner page as WebAccessModule; each constructor sets a
        /// different value.
        /// </summary>
        string webaccessmodule;
        #endregion

        /// <summary>
        /// Event record loaded in OnCreateView. Both date-string methods read its TimeZoneIanaName
        /// whenever programs are not shown in the device time zone, so they rely on OnCreateView
        /// having run and the lookup having found the event.
        /// </summary>
        Models.MenuEvents menuevents;

        //Dialog shown from Watch Sessions page
        public VirtualMeetingOverlayFragment(int GlobleEventId, Android.Widget.FrameLayout virtualMeetingfragment, string virtualMeetingLink, Models.VirtualMeetingType meetingType, string VirtualMeetingCode, string VirtualMeetingAdminBaseUrl, int ProgramItemId, string privateeventcode)
        {
            // Leaves callingActivity null and CloseCallingActivity false, so dismissing this
            // dialog never finishes an activity.
            this.virtualMeetingfragment = virtualMeetingfragment;
            this.virtualMeetingLink = virtualMeetingLink;
            this.meetingType = meetingType;
            this.VirtualMeetingAdminBaseUrl = VirtualMeetingAdminBaseUrl;
            this.VirtualMeetingCode = VirtualMeetingCode;
            this.GlobleEventId = GlobleEventId;
            this.ProgramItemId = ProgramItemId;
            this.privateeventcode = privateeventcode;
            webaccessmodule = "ProgramVirtualMeeting";
        }

        //Dialog shown from EventWatchLive page
        public VirtualMeetingOverlayFragment(int GlobleEventId, Android.Widget.FrameLayout virtualMeetingfragment, string virtualMeetingLink, Models.VirtualMeetingType meetingType, string VirtualMeetingCode, string VirtualMeetingAdminBaseUrl, FragmentActivity activity, string privateeventcode)
        {
            // Also records the hosting activity and sets CloseCallingActivity, so every dismissal
            // finishes that activity; ProgramItemId keeps its default of 0.
            this.virtualMeetingfragment = virtualMeetingfragment;
            this.virtualMeetingLink = virtualMeetingLink;
            this.meetingType = meetingType;
            this.VirtualMeetingAdminBaseUrl = VirtualMeetingAdminBaseUrl;
            this.VirtualMeetingCode = VirtualMeetingCode;
            this.GlobleEventId = GlobleEventId;
            this.privateeventcode = privateeventcode;
            this.callingActivity = activity;
            this.CloseCallingActivity = true;
            webaccessmodule = "EventWatchLive";
        }

        /// <summary>
        /// Constructor the fragment framework uses when recreating the fragment. An instance built
        /// this way holds default values until OnViewStateRestored puts back the link; the ids,
        /// meeting type and calling activity stay unset.
        /// </summary>
        public VirtualMeetingOverlayFragment()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Saves only the meeting link under the key that OnViewStateRestored reads.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (outState != null)
            {
                outState.PutString("virtualMeetingLink", virtualMeetingLink);
            }
        }

        /// <summary>
        /// Restores the link from the bundle. With a null bundle, as on first creation, the value
        /// set by the constructor stays.
        /// </summary>
        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);
            if (savedInstanceState != null)
            {
                virtualMeetingLink = savedInstanceState.GetString("virtualMeetingLink");
            }
        }

        /// <summary>
        /// Keeps the attaching context for later resource lookups and activity launches, because
        /// the handlers below use this field rather than asking the fragment.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            this.context = context;
        }

        /// <summary>
        /// Inflates the layout without attaching it to the container, since the dialog adds the
        /// view itself.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var x = this.Dialog.Window;


            View view = inflater.Inflate(Resource.Layout.VirtualMeetingLayout, container, false);

            linrootvmzone = view.FindViewById<LinearLayout>(Resource.Id.lintoproot);

            phonetxt = view.FindViewById<TextView>(Resource.Id.textviewtimezone);
            computertxt = view.FindViewById<TextView>(Resource.Id.textviewsetting);
            vmclosebtn = view.FindViewById<TextView>(Resource.Id.vmclosebtn);

            // Synchronous lookup by event id; the result is needed only for the time-zone
            // conversion in the date-string methods.
            menuevents = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);

            // Must run after the three views are found, because each setup step dereferences them.
            AddVirtualMeetingLayout();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Runs on every dismissal, whether from the close button, either option handler or the
        /// sheet being dismissed by the user.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);


            if (callingActivity != null && CloseCallingActivity == true)
            {
                callingActivity.Finish();
            }
        }

        /// <summary>
        /// Sets text, then fonts, then click handlers. Each step needs the views from OnCreateView
        /// and the context from OnAttach.
        /// </summary>
        private void AddVirtualMeetingLayout()
        {
            SetTextforVirtualMeetingLayout();
            SetTypefaceforVirtualMeetingLayout();
            HandleClicksForVirtualMeetingLayout();
        }

        /// <summary>
        /// Handlers are attached each time OnCreateView runs, on the newly found views.
        /// </summary>
        private void HandleClicksForVirtualMeetingLayout()
        {
            phonetxt.Click += Btn_phonetxt_Click;
            computertxt.Click += Btn_computertxt_Click;
            vmclosebtn.Click += VMclosebtn_Click;
        }

        private void VMclosebtn_Click(object sender, EventArgs e)
        {
            // Dismissing here triggers OnDismiss, which also closes the calling activity on the
            // EventWatchLive path.
            this.Dialog.Dismiss();
        }

        private void SetTypefaceforVirtualMeetingLayout()
        {
            // The close label needs the FontAwesome typeface so its glyph code renders as an icon;
            // the two option labels use the regular font.
            vmclosebtn.SetTypeface(FontFactory.GetFontAwesome(context), Android.Graphics.TypefaceStyle.Normal);
            phonetxt.SetTypeface(FontFactory.GetFontRegular(context), Android.Graphics.TypefaceStyle.Normal);
            computertxt.SetTypeface(FontFactory.GetFontRegular(context), Android.Graphics.TypefaceStyle.Normal);
        }

        private void SetTextforVirtualMeetingLayout()
        {
            // Glyph code that only shows correctly with the FontAwesome typeface applied in
            // SetTypefaceforVirtualMeetingLayout.
            vmclosebtn.Text = "\uF00D";

            phonetxt.Text = context.Resources.GetString(Resource.String.virtualmeeting_fullscreen_watch_label);
            computertxt.Text = context.Resources.GetString(Resource.String.virtualmeeting_minimize_watch_label);
        }

        /// <summary>
        /// Async void click handler. It dismisses the sheet first, then handles the meeting type.
        /// HLS, YouTube and Vimeo need only connectivity. Vonage, Mux and RTMP also check the
        /// stored session window against the server clock. Any other type opens the link in a web
        /// view.
        /// </summary>
        async private void Btn_phonetxt_Click(object sender, EventArgs e)
        {
            if(callingActivity != null)
            {
               this.CloseCallingActivity = true; 
            }
            
            // The dismissal happens before any branch, so on the EventWatchLive path OnDismiss
            // finishes the calling activity while this handler carries on using the stored
            // context.
            this.Dialog.Dismiss();

            if (meetingType == Models.VirtualMeetingType.HLS)
            {
                // Offline means no active network or a network that is not connected; in that case
                // a short toast is shown instead of launching a player.
                NetworkInfo activeConnection = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                bool isConnected = (activeConnection != null && activeConnection.IsConnected);
                
                if (isConnected == true)
                {
                    // SDK 26 and higher opens the picture-in-picture activity with ClearTask and
                    // ClearTop. For example, SDK 25 fails 25 > 25 and gets
                    // NonPictureinPictureActivity without those flags.
                    if ((int)Build.VERSION.SdkInt > 25)
                    {
                        Intent PIPActivityIntent = new Intent(context, typeof(PictureinPictureActivity));
                        PIPActivityIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTop);
                        PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                        PIPActivityIntent.PutExtra("hidechromecast", true);
                        StartActivity(PIPActivityIntent);
                    }
                    else
                    {
                        Intent PIPActivityIntent = new Intent(context, typeof(NonPictureinPictureActivity));
                        PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                        PIPActivityIntent.PutExtra("hidechromecast", true);
                        StartActivity(PIPActivityIntent);
                    }
                    
                }
                else
                {
                    Toast.MakeText(context, "Internet Connection is required", ToastLength.Short).Show();
                }

            }
            else if (meetingType == Models.VirtualMeetingType.Youtube)
            {
                NetworkInfo activeConnection = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                bool isConnected = (activeConnection != null && activeConnection.IsConnected);

                if (isConnected == true)
                {
                    if ((int)Build.VERSION.SdkInt > 25)
                    {
                        // YouTube on SDK 26 and higher uses the floating player, which is told the
                        // source through the "youtube" type extra.
                        Intent PIPActivityIntent = new Intent(context, typeof(VideoPlayerFloatingActivity));
                        PIPActivityIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTop);
                        PIPActivityIntent.PutExtra("virtualmeetingType", "youtube");
                        PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                        PIPActivityIntent.PutExtra("hidechromecast", true);
                        StartActivity(PIPActivityIntent);
                    }
                    else
                    {
                        // Below SDK 26, YouTube uses the non-floating activity with the same three
                        // extras and no task flags.
                        Intent PIPActivityIntent = new Intent(context, typeof(YoutubeNonFloatingActivity));
                        PIPActivityIntent.PutExtra("virtualmeetingType", "youtube");
                        PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                        PIPActivityIntent.PutExtra("hidechromecast", true);
                        StartActivity(PIPActivityIntent);
                    }

                }
                else
                {
                    Toast.MakeText(context, "Internet Connection is required", ToastLength.Short).Show();
                }

            }
            else if (meetingType == Models.VirtualMeetingType.Vimeo)
            {
                NetworkInfo activeConnection = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                bool isConnected = (activeConnection != null && activeConnection.IsConnected);

                if (isConnected == true)
                {
                    if ((int)Build.VERSION.SdkInt > 25)
                    {
                        Intent PIPActivityIntent = new Intent(context, typeof(VideoPlayerFloatingActivity));
                        PIPActivityIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTop);
                        // Vimeo uses the same two activities as YouTube; only the "vimeo" type
                        // extra tells them apart.
                        PIPActivityIntent.PutExtra("virtualmeetingType", "vimeo");
                        PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                        PIPActivityIntent.PutExtra("hidechromecast", true);
                        StartActivity(PIPActivityIntent);
                    }
                    else
                    {
                        Intent PIPActivityIntent = new Intent(context, typeof(YoutubeNonFloatingActivity));
                        PIPActivityIntent.PutExtra("virtualmeetingType", "vimeo");
                        PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                        PIPActivityIntent.PutExtra("hidechromecast", true);
                        StartActivity(PIPActivityIntent);
                    }

                }
                else
                {
                    Toast.MakeText(context, "Internet Connection is required", ToastLength.Short).Show();
                }
            }
            else if (meetingType == Models.VirtualMeetingType.Vonage)
            {
                // Vonage first needs a stored participant with non-blank first and last names,
                // checked before connectivity. Otherwise the else branch asks the user to update
                // the profile.
                Models.ParticipantInfo ParticipantDetails = SQLClient.getInstance().GetParticipantInformation();
                if (ParticipantDetails != null && !String.IsNullOrWhiteSpace(ParticipantDetails.FirstName) && !String.IsNullOrWhiteSpace(ParticipantDetails.LastName))
                {
                    NetworkInfo activeConnection = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                    bool isConnected = (activeConnection != null && activeConnection.IsConnected);

                    if (isConnected == true)
                    {
                        // The session window comes from the local store, but the current time is
                        // fetched from the server, so the device clock does not decide whether the
                        // session is open.
                        var ProgramItemMeetingDetail = SQLClient.getInstance().GetMeetingDetails(ProgramItemId);

                        DateTime currentUtc = await APIClient.getInstance().GetCurrentUtc();

                        // When no meeting detail is stored for ProgramItemId, nothing is launched
                        // and no message is shown.
                        if (ProgramItemMeetingDetail != null)
                        {
                            Models.VirtualMeetingItemStatus vmItemStatus = Core.HelperClasses.VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(
                                                                            ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, currentUtc, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);

                            // Only a session in progress continues. Before the start or after the
                            // end, an alert with the formatted message is shown and the handler
                            // returns; the alert is skipped if the hosting activity is already
                            // finishing.
                            if (vmItemStatus.Equals(Models.VirtualMeetingItemStatus.NotStartedYet) || vmItemStatus.Equals(Models.VirtualMeetingItemStatus.Ended))
                            {
                                string virtualMeetingDateStr = GetVirtualMeetingDateStringForVonage(vmItemStatus, ProgramItemMeetingDetail.VirtualMeetingItemStartUTC,
                                                                                                     currentUtc, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                                Android.App.AlertDialog.Builder alertDialogBuilder = new Android.App.AlertDialog.Builder(context);
                                alertDialogBuilder.SetTitle("");
                                alertDialogBuilder.SetMessage(virtualMeetingDateStr);
                                alertDialogBuilder.SetPositiveButton("OK", (c, ev) =>
                                {

                                });

                                if (!((Android.App.Activity)context).IsFinishing)
                                    alertDialogBuilder.Create().Show();
                                return;
                            }

                            Intent PIPActivityIntent = new Intent(context, typeof(VideoPlayerFloatingActivity));
                            PIPActivityIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTop);
                            PIPActivityIntent.PutExtra("virtualmeetingType", "vonage");
                            // The program-item id goes as a string extra so the player can load
                            // the matching meeting.
                            PIPActivityIntent.PutExtra("ProgramItemId", ProgramItemId.ToString());
                            PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                            PIPActivityIntent.PutExtra("hidechromecast", true);
                            context.StartActivity(PIPActivityIntent);
                        }
                    }
                    else
                    {
                        Toast.MakeText(context, "Internet Connection is required", ToastLength.Short).Show();
                    }

                }
                else
                {
                    // Shown when the participant record or either name is missing. Update opens
                    // ProfileListActivity, and Cancel only closes the alert.
                    Android.App.AlertDialog.Builder alertDialogBuilder = new Android.App.AlertDialog.Builder(context);
                    alertDialogBuilder.SetMessage(this.Resources.GetString(Resource.String.PleaseupdateBadgeNameyourvirtualmeeting));
                    alertDialogBuilder.SetPositiveButton(context.GetString(Resource.String.btn_updateprofile), (s, args) =>
                    {

                        context.StartActivity(typeof(ProfileListActivity));
                    });

                    alertDialogBuilder.SetNegativeButton(context.GetString(Resource.String.cancel_btn_txt), (s, args) =>
                    {

                    });

                    alertDialogBuilder.Create().Show();
                }
            }
            else if (meetingType == Models.VirtualMeetingType.Mux)
            {
                // Mux uses the same window check as Vonage but has no name requirement, and takes
                // its alert text from GetVirtualMeetingDateStringForVOD.
                NetworkInfo activeConnection = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                bool isConnected = (activeConnection != null && activeConnection.IsConnected);

                if (isConnected == true)
                {
                    var ProgramItemMeetingDetail = SQLClient.getInstance().GetMeetingDetails(ProgramItemId);

                    DateTime currentUtc = await APIClient.getInstance().GetCurrentUtc();
                    if (ProgramItemMeetingDetail != null)
                    {
                        Models.VirtualMeetingItemStatus vmItemStatus = Core.HelperClasses.VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(
                                                                        ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, currentUtc, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);

                        if (vmItemStatus.Equals(Models.VirtualMeetingItemStatus.NotStartedYet) || vmItemStatus.Equals(Models.VirtualMeetingItemStatus.Ended))
                        {
                            string virtualMeetingDateStr = GetVirtualMeetingDateStringForVOD(vmItemStatus, ProgramItemMeetingDetail.VirtualMeetingItemStartUTC,
                                                                                                 currentUtc, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                            Android.App.AlertDialog.Builder alertDialogBuilder = new Android.App.AlertDialog.Builder(context);
                            alertDialogBuilder.SetTitle("");
                            alertDialogBuilder.SetMessage(virtualMeetingDateStr);
                            alertDialogBuilder.SetPositiveButton("OK", (c, ev) =>
                            {

                            });

                            if (!((Android.App.Activity)context).IsFinishing)
                                alertDialogBuilder.Create().Show();
                            return;
                        }

                        Intent PIPActivityIntent = new Intent(context, typeof(VideoPlayerFloatingActivity));
                        PIPActivityIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTop);
                        PIPActivityIntent.PutExtra("virtualmeetingType", "mux");
                        PIPActivityIntent.PutExtra("ProgramItemId", ProgramItemId.ToString());
                        PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                        PIPActivityIntent.PutExtra("hidechromecast", true);
                        context.StartActivity(PIPActivityIntent);
                    }
                }
                else
                {
                    Toast.MakeText(context, "Internet Connection is required", ToastLength.Short).Show();
                }
            }
            else if (meetingType == Models.VirtualMeetingType.RTMP)
            {
                // RTMP follows the Mux flow with the "rtmp" type extra, but takes its alert text
                // from GetVirtualMeetingDateStringForVonage.
                NetworkInfo activeConnection = ((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                bool isConnected = (activeConnection != null && activeConnection.IsConnected);

                if (isConnected == true)
                {
                    var ProgramItemMeetingDetail = SQLClient.getInstance().GetMeetingDetails(ProgramItemId);

                    DateTime currentUtc = await APIClient.getInstance().GetCurrentUtc();
                    if (ProgramItemMeetingDetail != null)
                    {
                        Models.VirtualMeetingItemStatus vmItemStatus = Core.HelperClasses.VirtualMeetingStatusHelper.GetVirtualMeetingItemStatus(
                                                                        ProgramItemMeetingDetail.VirtualMeetingItemStartUTC, currentUtc, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);

                        if (vmItemStatus.Equals(Models.VirtualMeetingItemStatus.NotStartedYet) || vmItemStatus.Equals(Models.VirtualMeetingItemStatus.Ended))
                        {
                            string virtualMeetingDateStr = GetVirtualMeetingDateStringForVonage(vmItemStatus, ProgramItemMeetingDetail.VirtualMeetingItemStartUTC,
                                                                                                 currentUtc, ProgramItemMeetingDetail.VirtualMeetingItemEndUTC);
                            Android.App.AlertDialog.Builder alertDialogBuilder = new Android.App.AlertDialog.Builder(context);
                            alertDialogBuilder.SetTitle("");
                            alertDialogBuilder.SetMessage(virtualMeetingDateStr);
                            alertDialogBuilder.SetPositiveButton("OK", (c, ev) =>
                            {

                            });

                            if (!((Android.App.Activity)context).IsFinishing)
                                alertDialogBuilder.Create().Show();
                            return;
                        }

                        Intent PIPActivityIntent = new Intent(context, typeof(VideoPlayerFloatingActivity));
                        PIPActivityIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTop);
                        PIPActivityIntent.PutExtra("virtualmeetingType", "rtmp");
                        PIPActivityIntent.PutExtra("ProgramItemId", ProgramItemId.ToString());
                        PIPActivityIntent.PutExtra("virtualmeetinglink", virtualMeetingLink);
                        PIPActivityIntent.PutExtra("hidechromecast", true);
                        context.StartActivity(PIPActivityIntent);
                    }
                }
                else
                {
                    Toast.MakeText(context, "Internet Connection is required", ToastLength.Short).Show();
                }
            }
            else
            {
                // Any other meeting type opens the link in WebviewActivity under the "textUrl"
                // extra, with no connectivity check; a null or empty link does nothing.
                if (!string.IsNullOrEmpty(virtualMeetingLink))
                {
                    Intent intent = new Intent(context, typeof(WebviewActivity));
                    intent.PutExtra("textUrl", virtualMeetingLink);
                    StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Builds the alert text for a session that is not open. Times are shown in the device zone
        /// or in the event's zone, depending on Utils.ShowProgramsInLocalTimeZone. Start and
        /// current values must be non-null, because .Value throws InvalidOperationException on
        /// null.
        /// </summary>
        string GetVirtualMeetingDateStringForVonage(Models.VirtualMeetingItemStatus vmItemStatus, DateTime? startTimeUTC, DateTime? currentUTC, DateTime? endTimeUTC)
        {
            //Get the local time zone and convert time into it.

            TimeZoneInfo localZone = TimeZoneInfo.Local;
            // Device zone id with underscores replaced by spaces, passed as the source zone to
            // GetEventTimeZoneDateTime.
            string LocalTimeZone = localZone.Id;
            LocalTimeZone = LocalTimeZone.Replace('_', ' ');

            // When ShowProgramsInLocalTimeZone is true the UTC value is just converted to
            // device-local time. Otherwise the device-local value is converted again into the
            // event's IANA zone from menuevents.
            DateTime startTimeLocal = Utils.ShowProgramsInLocalTimeZone ? startTimeUTC.Value.ToLocalTime() : Core.HelperClasses.TimeZoneHelper.GetEventTimeZoneDateTime(startTimeUTC.Value.ToLocalTime(), LocalTimeZone, menuevents.TimeZoneIanaName);
            DateTime currentTimelocal = Utils.ShowProgramsInLocalTimeZone ? currentUTC.Value.ToLocalTime() : Core.HelperClasses.TimeZoneHelper.GetEventTimeZoneDateTime(currentUTC.Value.ToLocalTime(), LocalTimeZone, menuevents.TimeZoneIanaName);

            if (vmItemStatus == Models.VirtualMeetingItemStatus.NotStartedYet)
            {
                // Strict comparison. For example, a current time of 09:00 UTC against a 10:00 UTC
                // start passes and yields a message, while equal ticks fall through to an empty
                // string even though the status is NotStartedYet.
                if (currentUTC.Value.Ticks < startTimeUTC.Value.Ticks)
                {
                    // Either result of the day comparison gives the please-wait resource text, a
                    // space and the start time formatted against the current time.
                    if (currentTimelocal.Day == startTimeLocal.Day)
                    {
                        string TodayDate = Core.HelperClasses.TimeZoneHelper.GetFormattedStreamDateTime(startTimeLocal, currentTimelocal);
                        return context.Resources.GetString(Resource.String.virtual_gray_please) + " " + TodayDate;
                    }
                    else
                    {
                        string TodayDate = Core.HelperClasses.TimeZoneHelper.GetFormattedStreamDateTime(startTimeLocal, currentTimelocal);
                        return context.Resources.GetString(Resource.String.virtual_gray_please) + " " + TodayDate;
                    }
                }
            }
            else if (vmItemStatus == Models.VirtualMeetingItemStatus.Ended)
            {
                // Ended sessions get a fixed resource message with no time in it.
                return context.Resources.GetString(Resource.String.virtual_gray_has_ended);
            }

            // Any other status, such as a session in progress, yields an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Same steps as the Vonage version but with the VOD resource strings. The current time is
        /// converted only inside the not-started branch, the one place it is used.
        /// </summary>
        string GetVirtualMeetingDateStringForVOD(Models.VirtualMeetingItemStatus vmItemStatus, DateTime? startTimeUTC, DateTime? currentUTC, DateTime? endTimeUTC)
        {
            //Get the local time zone and convert time into it.

            TimeZoneInfo localZone = TimeZoneInfo.Local;
            string LocalTimeZone = localZone.Id;
            LocalTimeZone = LocalTimeZone.Replace('_', ' ');

            // Start time is converted the same way as in the Vonage version, reading menuevents
            // when event-zone display is active.
            DateTime startTimeLocal = Utils.ShowProgramsInLocalTimeZone ? startTimeUTC.Value.ToLocalTime() : Core.HelperClasses.TimeZoneHelper.GetEventTimeZoneDateTime(startTimeUTC.Value.ToLocalTime(), LocalTimeZone, menuevents.TimeZoneIanaName);                                                                                                                                                                                 
            if (vmItemStatus == Models.VirtualMeetingItemStatus.NotStartedYet)
            {
                if (currentUTC.Value.Ticks < startTimeUTC.Value.Ticks)
                {
                    DateTime currentTimelocal = Utils.ShowProgramsInLocalTimeZone ? currentUTC.Value.ToLocalTime() : Core.HelperClasses.TimeZoneHelper.GetEventTimeZoneDateTime(currentUTC.Value.ToLocalTime(), LocalTimeZone, menuevents.TimeZoneIanaName);

                    if (currentTimelocal.Day == startTimeLocal.Day)
                    {
                        string TodayDate = Core.HelperClasses.TimeZoneHelper.GetFormattedStreamDateTime(startTimeLocal, currentTimelocal);
                        // Uses the VOD "when" prefix, a space and the formatted start time.
                        return context.Resources.GetString(Resource.String.vod_gray_when) + " " + TodayDate;
                    }
                    else
                    {
                        string TodayDate = Core.HelperClasses.TimeZoneHelper.GetFormattedStreamDateTime(startTimeLocal, currentTimelocal);
                        return context.Resources.GetString(Resource.String.vod_gray_when) + " " + TodayDate;
                    }
                }
            }
            else if (vmItemStatus == Models.VirtualMeetingItemStatus.Ended)
            {
                // Ended on-demand sessions get their own fixed resource message.
                return context.Resources.GetString(Resource.String.vod_gray_has_ended);
            }
            return string.Empty;
        }

        /// <summary>
        /// With camera permission granted, opens the Forms scanner page and dismisses the sheet.
        /// Otherwise it either sends the user to settings or requests the permission, depending on
        /// whether a rationale should be shown.
        /// </summary>
        private void Btn_computertxt_Click(object sender, EventArgs e)
        {
            if (context.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
            {
                // The two navigation calls differ only in EventCode, which is an empty string when
                // the private code is null or empty.
                if (string.IsNullOrEmpty(privateeventcode))
                {
                    Util.NavigateAndroid<RenleDex.Forms.Pages.WebAccessScannerPage>((Android.App.Activity)context,
                                 new RenleDex.Forms.PageModels.WebAccessPageModel()
                                 {
                                     EntityId = ProgramItemId,
                                     EventId = GlobleEventId,
                                     EventCode = "",
                                     WebAccessModule = webaccessmodule,
                                     Title = this.Resources.GetString(Resource.String.openvirtualmeeting),
                                     OverrideBackButton = true,
                                     OverrideRightButton = -1
                                 });
                }
                else
                {
                    Util.NavigateAndroid<RenleDex.Forms.Pages.WebAccessScannerPage>((Android.App.Activity)context,
                                 new RenleDex.Forms.PageModels.WebAccessPageModel()
                                 {
                                     EntityId = ProgramItemId,
                                     EventId = GlobleEventId,
                                     EventCode = privateeventcode,
                                     WebAccessModule = webaccessmodule,
                                     Title = this.Resources.GetString(Resource.String.openvirtualmeeting),
                                     OverrideBackButton = true,
                                     OverrideRightButton = -1
                                 });
                }
                // Dismissed only after navigation starts. On the EventWatchLive path this also
                // finishes the calling activity through OnDismiss.
                this.Dialog.Dismiss();
            }
            else
            {
                // When Android reports that a rationale should be shown, the user is sent to the
                // app settings with a camera-access message instead of being prompted again.
                if (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale((Android.App.Activity)context, Android.Manifest.Permission.Camera))
                {
                    HelperClasses.SettingHelper.GotoSetting((Android.App.Activity)context, this.Resources.GetString(Resource.String.cameraaccess_message));
                }
                else
                {
                    var permissionsList = new List<string>();

                    // Adds the camera permission only if it is still not granted, so the request
                    // carries just that one permission.
                    if (context.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                        permissionsList.Add(Android.Manifest.Permission.Camera);

                    // The request is made on the host activity, using SCANNER_REQUEST as the
                    // request code.
                    AndroidX.Core.App.ActivityCompat.RequestPermissions((Android.App.Activity)context, permissionsList.ToArray(), SCANNER_REQUEST);
                    // The sheet is dismissed only when there is no calling activity. With one,
                    // dismissing would run OnDismiss and finish that activity while its permission
                    // prompt is open.
                    if(this.callingActivity == null)
                    {
                        this.Dialog.Dismiss();
                    }
                }
            }
        }

        public override void OnStop()
        {
            base.OnStop();
        }
    }
}
