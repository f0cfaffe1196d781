/*
 * Defines a page indicator contract that is itself a ViewPager page-change listener. It binds to a
 * ViewPager, optionally at a start position, moves to an item, accepts another listener and
 * refreshes on data changes.
 */
using Android.Content;
using Android.Util;
using Android.Views;

using static AndroidX.ViewPager.Widget.ViewPager;

namespace EventApp
{
    public interface PageIndicator : IOnPageChangeListener
    {
        void SetViewPager(AndroidX.ViewPager.Widget.ViewPager view);
        void SetViewPager(AndroidX.ViewPager.Widget.ViewPager view, int initialPosition);

        void SetCurrentItem(int item);

        void SetOnPageChangeListener(IOnPageChangeListener listener);

        void NotifyDataSetChanged();
    }
}
