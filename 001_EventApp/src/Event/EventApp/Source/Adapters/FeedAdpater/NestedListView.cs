/*
 * A ListView that, when its parent does not fix its height, measures itself as tall as its items
 * so it shows them all without scrolling. OnMeasure measures up to 99 adapter items and adds their
 * heights and dividers. Under an at-most limit, the total is clamped to that limit. The
 * constructor registers the view as its own scroll and touch listener.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;

namespace EventApp
{
    public sealed class NestedListView : ListView, View.IOnTouchListener, Android.Widget.AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Cap on how many adapter items OnMeasure measures and adds to the height.
        /// </summary>
        private const int MAXIMUM_LIST_ITEMS_VIEWABLE = 99;
        private readonly int listViewTouchAction;

        public NestedListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            listViewTouchAction = -1;
            SetOnScrollListener(this);
            SetOnTouchListener(this);
        }

        public void OnScroll(Android.Widget.AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (Adapter != null && Adapter.Count > MAXIMUM_LIST_ITEMS_VIEWABLE && listViewTouchAction == 2)
            {
                ScrollBy(0, -1);
            }
        }

        public void OnScrollStateChanged(Android.Widget.AbsListView view, [GeneratedEnum] Android.Widget.ScrollState scrollState)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            try
            {
                int totalHeight = 0;
                // The mode is cast to int so it can be compared with the MeasureSpecMode values
                // below.
                int heightMode = (int)MeasureSpec.GetMode(heightMeasureSpec);
                int heightSize = MeasureSpec.GetSize(heightMeasureSpec);

                // Under Unspecified or AtMost, the height comes from the items; under Exactly, the
                // base measurement is kept.
                if (heightMode != (int)MeasureSpecMode.Exactly)
                {
                    IListAdapter listAdapter = Adapter;
                    if (listAdapter != null && !listAdapter.IsEmpty)
                    {
                        int listPosition = 0;
                        for (listPosition = 0; listPosition < listAdapter.Count && listPosition < MAXIMUM_LIST_ITEMS_VIEWABLE; listPosition++)
                        {
                            // Passing null as the recycled view makes the adapter build a fresh
                            // item view for every measured position.
                            View listItem = listAdapter.GetView(listPosition, null, this);

                            // Nested lists and scroll views get wrap-content layout parameters
                            // before they are measured.
                            if (listItem is ListView || listItem is ScrollView)
                            {
                                listItem.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                            }

                            listItem.Measure(widthMeasureSpec, heightMeasureSpec);
                            totalHeight += listItem.MeasuredHeight;
                        }

                        // After the loop, listPosition equals the number of items measured, so one
                        // divider is added per item. For example, three 100px items with a 2px
                        // divider give 300 + 6 = 306.
                        totalHeight += DividerHeight * listPosition;
                    }

                    // Under AtMost the result may not exceed the parent's limit: a 500px total
                    // with a 400px limit becomes 400.
                    if (heightMode == (int)MeasureSpecMode.AtMost && totalHeight > heightSize && totalHeight > heightSize)
                    {
                        totalHeight = heightSize;
                    }
                }
                else
                {
                    totalHeight = MeasuredHeight;
                }

                // The width from base.OnMeasure is kept; only the height is replaced.
                SetMeasuredDimension(MeasuredWidth, totalHeight);
            }
            catch (Exception e)
            {
                // On an exception, the dimensions already set by base.OnMeasure stay in effect.
                Console.WriteLine("on OnMeasure " + e.Message);
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            if (Adapter != null && Adapter.Count > MAXIMUM_LIST_ITEMS_VIEWABLE && listViewTouchAction == 2)
            {
                ScrollBy(0, 1);
            }

            // Returning false leaves the touch unconsumed, so the list's own touch handling still
            // runs.
            return false;
        }

    }
}
