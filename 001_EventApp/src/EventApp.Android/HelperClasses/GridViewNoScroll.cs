/*
 * A GridView that ignores drag gestures and measures tall enough for all its rows, so it can sit
 * inside another scrolling container.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EventApp
{
	public class GridViewNoScroll : GridView
	{
		public GridViewNoScroll(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
		public override bool OnTouchEvent(MotionEvent e)
		{

			if (e.Action == MotionEventActions.Move)
				return true;

			return base.OnTouchEvent(e);
		}
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// MeasureSpec keeps its mode in the top two bits, so int.MaxValue >> 2 is the largest
			// size that fits. AtMost then lets the grid take its full content height.
			int heightSpec = View.MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);
			base.OnMeasure(widthMeasureSpec, heightSpec);
		}
	}
}
