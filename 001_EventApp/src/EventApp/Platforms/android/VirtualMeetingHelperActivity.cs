/*
 * Reads virtual-meeting details from the launching intent, turns the meeting type into a
 * VirtualMeetingType and shows everything in a dialog fragment placed in this activity's frame
 * container. The event id and private event code are kept in fields because the later permission
 * callback needs them. When a result for the scanner request code arrives with no denial, the
 * activity finishes and opens the web access scanner page for that event. Any denial shows a
 * camera permission toast instead.
 */
using System;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using Android.Graphics;
using Android;
using Android.Content.PM;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/dialogFragmentStyle")]
    public class VirtualMeetingHelperActivity : FragmentActivity
    {
        FrameLayout virtualMeetingfragment;
        VirtualMeetingType virtualMeetingType;
        /// <summary>
        /// Only permission results carrying this code are handled here. Results with any other code
        /// go to the base class.
        /// </summary>
        const int SCANNER_REQUEST = 7;
        /// <summary>
        /// Filled in OnCreate and read in OnRequestPermissionsResult to build the scanner page
        /// model.
        /// </summary>
        int GlobleEventId;
        string privateEventCode;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.virtualmeeting_layout);
            virtualMeetingfragment = FindViewById<FrameLayout>(Resource.Id.virtualmeeting_container);
            string extraValue = Intent.GetStringExtra("MeetingUrl");
            string meetingType = Intent.GetStringExtra("MeetingType");
            string meetingUrlAdmin = Intent.GetStringExtra("MeetingUrlAdmin");
            string meetingCode = Intent.GetStringExtra("MeetingCode");
            // Becomes -1 when the intent has no GlobleEventId extra.
            GlobleEventId = Intent.GetIntExtra("GlobleEventId", -1);
            privateEventCode = Intent.GetStringExtra("GlobleEventcode");

            // MeetingType must be present, because a null value would make ToLower throw. Matching
            // ignores case: "Zoom" becomes "zoom" and maps to Zoom, while an unlisted value such
            // as "webex" maps to Others.
            meetingType = meetingType.ToLower();
            switch (meetingType)
            {
                case "microsoftteams":
                    virtualMeetingType = VirtualMeetingType.MicrosoftTeams;
                    break;
                case "zoom":
                    virtualMeetingType = VirtualMeetingType.Zoom;
                    break;
                case "gotomeeting":
                    virtualMeetingType = VirtualMeetingType.GoToMeeting;
                    break;
                case "gotowebinar":
                    virtualMeetingType = VirtualMeetingType.GoToWebinar;
                    break;
                default:
                    virtualMeetingType = VirtualMeetingType.Others;
                    break;
            }

            // Display typeOf meeting
            if (!string.IsNullOrEmpty(extraValue))
            {
                // Without a MeetingUrl no fragment is shown and the container stays empty. The
                // fragment gets this activity, the container and every intent value read above.
                AndroidX.Fragment.App.DialogFragment virtualMeetingOverlayFragment = new VirtualMeetingOverlayFragment(GlobleEventId, virtualMeetingfragment, extraValue, virtualMeetingType, meetingCode, meetingUrlAdmin, this, privateEventCode);
                // Sets the fragment to StyleNormal with the default dialog theme before it is
                // shown.
                virtualMeetingOverlayFragment.SetStyle(AndroidX.Fragment.App.DialogFragment.StyleNormal, Resource.Style.DefaultDialogFragmentTheme);
                virtualMeetingOverlayFragment.Show(SupportFragmentManager, "mydialog");
                SupportFragmentManager.BeginTransaction();
            }
        }            

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == SCANNER_REQUEST)
            {
                // Starts true and is cleared by any Denied entry. An empty grantResults array
                // therefore counts as granted.
                bool bres = true;
                foreach (Permission iRes in grantResults)
                {
                    if (iRes == Permission.Denied)
                    {
                        bres = false;
                    }
                }
                if (bres)
                {
                    // Finish only marks the activity to close, so the navigation below still uses
                    // this activity as its context.
                    Finish();
                    // Both branches build the same model and differ only in EventCode. A null or
                    // empty private code sends "", and otherwise the stored code is sent.
                    if (string.IsNullOrEmpty(privateEventCode))
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel()
                        {
                            EntityId = 0,
                            EventId = GlobleEventId,
                            EventCode = "",
                            WebAccessModule = "EventWatchLive",
                            Title = Resources.GetString(Resource.String.web_access_title),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        });
                    }
                    else
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel()
                        {
                            EntityId = 0,
                            EventId = GlobleEventId,
                            EventCode = privateEventCode,
                            WebAccessModule = "EventWatchLive",
                            Title = Resources.GetString(Resource.String.web_access_title),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        });
                    }
                    
                }
                else
                {
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.cameraPermissionWarning), ToastLength.Short).Show();
                }
            }
            else
            {
                // Request codes other than SCANNER_REQUEST get the default handling.
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }
    }
}
