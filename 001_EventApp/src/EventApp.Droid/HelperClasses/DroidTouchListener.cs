using System;
using Android.Views;

namespace EventApp.HelperClasses
{
	/// <summary>
	/// Contains DroidTouchListener to block scroll while interacting with a map
	/// </summary>
	public class DroidTouchListener : Java.Lang.Object, View.IOnTouchListener
	{
		/// <summary>
		/// Blocks parent scrolling while touching and releases it when the touch ends
		/// </summary>
		/// <param name="v">View.</param>
		/// <param name="e">Motion event.</param>
		public bool OnTouch(View v, MotionEvent e)
		{
			// Sent on every event, so the parent cannot take over the gesture mid-drag.
			v.Parent?.RequestDisallowInterceptTouchEvent(true);
			if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel)
			{
				v.Parent?.RequestDisallowInterceptTouchEvent(false);
			}

			// False leaves the event unconsumed, so the view still handles it.
			return false;
		}
	}
}
