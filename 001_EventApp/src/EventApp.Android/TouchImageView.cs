using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EventApp
{
    // An image that zooms: a double tap zooms in to the largest zoom allowed, the next one back to the whole image.
    public class TouchImageView : ImageView
    {
        private const long DoubleTapTimeout = 300;

        private float maxZoom = 3f;
        private long lastTapTime;

        public TouchImageView(Context context) : base(context)
        {
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TouchImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public float CurrentZoom { get; private set; } = 1f;

        public void SetMaxZoom(float zoom)
        {
            maxZoom = Math.Max(1f, zoom);
            if (CurrentZoom > maxZoom)
                SetZoom(maxZoom);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up)
            {
                if (e.EventTime - lastTapTime <= DoubleTapTimeout)
                {
                    SetZoom(CurrentZoom > 1f ? 1f : maxZoom);
                    lastTapTime = 0;
                }
                else
                {
                    lastTapTime = e.EventTime;
                }
            }
            return true;
        }

        private void SetZoom(float zoom)
        {
            CurrentZoom = zoom;
            ScaleX = zoom;
            ScaleY = zoom;
        }
    }
}
