using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace EventApp
{
    /// <summary>
    /// Dialog listing the steps to join a virtual meeting: the admin base URL and the meeting code.
    /// When given a calling activity, closing the dialog also finishes that activity.
    /// </summary>
    public class VirtualMeetingInstructionFragment : AndroidX.Fragment.App.DialogFragment, Android.Views.View.IOnClickListener
    {
        Context ctx;
        Button mBtnGotIt;
        TextView mTxtTitle;
        TextView mTxtSteps;

        string VirtualMeetingCode, VirtualMeetingAdminBaseUrl;
        FragmentActivity callingActivity;

        /// <summary>
        /// Used on recreation. The code and URL come back from saved state in OnCreateView.
        /// </summary>
        public VirtualMeetingInstructionFragment() { }

        public VirtualMeetingInstructionFragment(string VirtualMeetingCode, string VirtualMeetingAdminBaseUrl)
        {
            this.VirtualMeetingCode = VirtualMeetingCode;
            this.VirtualMeetingAdminBaseUrl = VirtualMeetingAdminBaseUrl;
        }

        public VirtualMeetingInstructionFragment(string VirtualMeetingCode, string VirtualMeetingAdminBaseUrl, FragmentActivity activity)
        {
            this.VirtualMeetingCode = VirtualMeetingCode;
            this.VirtualMeetingAdminBaseUrl = VirtualMeetingAdminBaseUrl;
            this.callingActivity = activity;
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetStyle((int)DialogFragmentStyle.NoFrame, Resource.Style.CustomDialogTheme);
        }

        /// <summary>
        /// Keeps the code and URL so that a recreated instance can rebuild the steps text. The
        /// calling activity is not saved.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState?.PutString("VirtualMeetingCode", this.VirtualMeetingCode);
            outState?.PutString("VirtualMeetingAdminBaseUrl", this.VirtualMeetingAdminBaseUrl);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if(savedInstanceState != null)
            {
                VirtualMeetingCode = savedInstanceState.GetString("VirtualMeetingCode");
                VirtualMeetingAdminBaseUrl = savedInstanceState.GetString("VirtualMeetingAdminBaseUrl");
            }

            View view = inflater.Inflate(Resource.Layout.fragment_virtual_meeting_instruction, container, false);

            mBtnGotIt = view.FindViewById<Button>(Resource.Id.mBtnGotIt);
            mTxtTitle = view.FindViewById<TextView>(Resource.Id.mTxtTitle);
            mTxtSteps = view.FindViewById<TextView>(Resource.Id.mTxtSteps);

            ctx = inflater.Context;
            mBtnGotIt.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Normal);
            mBtnGotIt.SetOnClickListener(this);

            // The <br><br> pairs become blank lines between the steps once passed through
            // FromHtml.
            string steps = Resources.GetString(Resource.String.first_step) + " " + VirtualMeetingAdminBaseUrl + "<br><br>" + Resources.GetString(Resource.String.second_step) + " <b>" + VirtualMeetingCode + "</b><br><br>" + Resources.GetString(Resource.String.third_step);

            mTxtTitle.SetTypeface(FontFactory.GetFontMedium(ctx), TypefaceStyle.Bold);
            mTxtSteps.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            mTxtSteps.Text = Android.Text.Html.FromHtml(steps).ToString();
            return view;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.mBtnGotIt)
            {
                Dismiss();
            }
        }

        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                this.Dismiss();
            }
            // Returning false leaves the key event unconsumed.
            return false;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // Null after recreation, so then only the dialog closes.
            if (this.callingActivity != null)
            {
                this.callingActivity.Finish();
            }
        }
    }
}
