/*
 * Shows a frameless modal dialog that asks for an event access code, styled with fonts and with
 * colors taken from the app's top-navigation theme. The caller supplies one callback that receives
 * the trimmed code and another that is invoked with true when the user declines or cancels. The
 * confirm button is handled in OnClick, which rejects empty input with a toast, passes the code
 * on, dismisses the dialog and clears AddEventActivity.isAccessCodeOpen. That shared static flag
 * is set when the view is built and is read by OnCancel to decide whether to report a
 * cancellation.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Color = Android.Graphics.Color;
using Android.Graphics.Drawables;

namespace EventApp
{
    public class EventAccessCodeFragment: AndroidX.Fragment.App.DialogFragment , Android.Views.View.IOnClickListener
    {
        private Context _ctx;
        TextView mTxtTitle, mTxtDetail, txtCodeIcon;
        EditText mAccessCode;
        Button mBtnGotIt, mBtnDismiss;
        Action<string> _action;
        Action<bool> _dismissAction;
        LinearLayout linearRequireCode;

        /// <summary>
        /// Parameterless constructor for Android to recreate the fragment; both callbacks stay null
        /// then, so the null-conditional invocations below do nothing, and _ctx is filled in
        /// OnCreate.
        /// </summary>
        public EventAccessCodeFragment()
        {
        }

        public EventAccessCodeFragment(Action<string> action, Action<bool> dismissAction, Context ctx)
        {
            _action = action;
            _dismissAction = dismissAction;
            _ctx = ctx;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Falls back to the host activity when no context was passed in, as happens after the
            // parameterless constructor.
            _ctx = _ctx ?? Activity;
            // NoFrame drops the default dialog frame, so only the custom layout and its rounded
            // backgrounds are drawn.
            SetStyle((int)DialogFragmentStyle.NoFrame, Resource.Style.CustomDialogTheme);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_event_access_code, container, false);

            mTxtTitle = view.FindViewById<TextView>(Resource.Id.mTxtTitle);
            mTxtTitle.SetTypeface(FontFactory.GetFontMedium(_ctx), TypefaceStyle.Normal);
            mTxtTitle.Text = Resources.GetString(Resource.String.event_access_title);
            mTxtDetail = view.FindViewById<TextView>(Resource.Id.mTxtDetail);
            mTxtDetail.SetTypeface(FontFactory.GetFontRegular(_ctx), TypefaceStyle.Normal);
            mTxtDetail.Text = Resources.GetString(Resource.String.event_access_detail);
            txtCodeIcon = view.FindViewById<TextView>(Resource.Id.txtCodeIcon);
            txtCodeIcon.Text = "\uF084";
            txtCodeIcon.SetTypeface(FontFactory.GetFontAwesome(_ctx), TypefaceStyle.Normal);
            mAccessCode = view.FindViewById<EditText>(Resource.Id.mAccessCode);
            mAccessCode.SetTypeface(FontFactory.GetFontRegular(_ctx), TypefaceStyle.Normal);
            mBtnGotIt = view.FindViewById<Button>(Resource.Id.mBtnGotIt);
            mBtnGotIt.SetTypeface(FontFactory.GetFontRegular(_ctx), TypefaceStyle.Normal);
            mBtnGotIt.SetOnClickListener(this);
            mBtnGotIt.Text = Resources.GetString(Resource.String.btn_got_it);
            mBtnDismiss = view.FindViewById<Button>(Resource.Id.mBtnDismiss);
            mBtnDismiss.SetTypeface(FontFactory.GetFontRegular(_ctx), TypefaceStyle.Normal);
            mBtnDismiss.SetOnClickListener(this);
            mBtnDismiss.Text = Resources.GetString(Resource.String.dismiss_access);
            mBtnDismiss.Click += MBtnDismiss_Click;
            linearRequireCode = view.FindViewById<LinearLayout>(Resource.Id.linearRequireCode);

            // Each view gets its own drawable, so the colors set below apply only to that view.
            GradientDrawable shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            shape.SetCornerRadius(15);

            GradientDrawable shape1 = new GradientDrawable();
            shape1.SetShape(ShapeType.Rectangle);
            shape1.SetCornerRadius(15);

            GradientDrawable shape2 = new GradientDrawable();
            shape2.SetShape(ShapeType.Rectangle);
            shape2.SetCornerRadius(15);

            mBtnGotIt.SetBackgroundDrawable(shape);
            mBtnDismiss.SetBackgroundDrawable(shape1);
            linearRequireCode.SetBackgroundDrawable(shape2);

            // The code box is filled and outlined in white, and the dismiss button is filled
            // white; its stroke color is chosen in the branch below.
            shape2.SetColor(Color.ParseColor("#ffffff"));
            shape2.SetStroke(1, Color.ParseColor("#ffffff"));
            shape1.SetColor(Color.ParseColor("#ffffff"));

            // The confirm button is filled with whichever theme color contrasts with its text.
            // Example: with a light nav background, the fill is the foreground color and the text
            // is the background color. In both branches the dismiss button's text and border use
            // the same color as the confirm button's fill.
            if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
            {
                mBtnGotIt.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                mBtnDismiss.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                shape.SetColor(Color.ParseColor(Utils.topNavForegroundColor));
                shape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                shape1.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
            }
            else
            {
                mBtnGotIt.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                mBtnDismiss.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                shape.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                shape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                shape1.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
            }

            // Touches outside the dialog no longer close it, but a back press still cancels it and
            // reaches OnCancel.
            Dialog.SetCanceledOnTouchOutside(false);

            // Static flag shared with AddEventActivity; OnCancel reports a dismissal only while it
            // is true.
            AddEventActivity.isAccessCodeOpen = true;

            return view;
        }

        /// <summary>
        /// Handles the decline button by closing the dialog and reporting true to the dismiss
        /// callback.
        /// </summary>
        private void MBtnDismiss_Click(object sender, EventArgs e)
        {
            Dialog.Dismiss();
            _dismissAction?.Invoke(true);
        }

        public void OnClick(View v)
        {
            
            if (v.Id == Resource.Id.mBtnGotIt)
            {
                // Trimming makes whitespace-only input count as empty and keeps surrounding spaces
                // out of the callback.
                var code = mAccessCode.Text.Trim();

                if (string.IsNullOrEmpty(code))
                {
                    Toast.MakeText(_ctx, Resources.GetString(Resource.String.err_required_access), ToastLength.Short).Show();
                    return;
                }
                
                // The code reaches the caller before the dialog closes and before the flag is
                // cleared.
                _action?.Invoke(code);
                Dismiss();
                // With the flag cleared, a later OnCancel does not report a dismissal for a code
                // that was already accepted.
                AddEventActivity.isAccessCodeOpen = false;
            }
        }

        /// <summary>
        /// Runs when the dialog is cancelled rather than dismissed, for example by a back press.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            if(AddEventActivity.isAccessCodeOpen)
            {
                _dismissAction?.Invoke(true);
            }
        }

    }
}
