using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EventApp.HelperClasses
{
    // A list inside a scrolling page: it is as tall as all its items, so the page scrolls instead of the list.
    public class NonScrollableListView : ListView
    {
        public NonScrollableListView(Context context) : base(context)
        {
        }

        public NonScrollableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int expandedHeightSpec = MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, expandedHeightSpec);
            LayoutParameters.Height = MeasuredHeight;
        }
    }
}
