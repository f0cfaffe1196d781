using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace EventApp.CustomView
{
    // The event's map, telling when a finger touches it and leaves it (the page stops scrolling meanwhile).
    public class TouchableMapFragment : Android.Gms.Maps.MapFragment
    {
        public event EventHandler TouchDown;
        public event EventHandler TouchUp;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var mapView = base.OnCreateView(inflater, container, savedInstanceState);
            var wrapper = new TouchableWrapper(Activity, this);
            if (mapView != null)
                wrapper.AddView(mapView);
            return wrapper;
        }

        private class TouchableWrapper : FrameLayout
        {
            private readonly TouchableMapFragment fragment;

            public TouchableWrapper(Context context, TouchableMapFragment fragment) : base(context)
            {
                this.fragment = fragment;
            }

            public override bool DispatchTouchEvent(MotionEvent e)
            {
                if (e.Action == MotionEventActions.Down)
                    fragment.TouchDown?.Invoke(fragment, EventArgs.Empty);
                else if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                    fragment.TouchUp?.Invoke(fragment, EventArgs.Empty);
                return base.DispatchTouchEvent(e);
            }
        }
    }
}
