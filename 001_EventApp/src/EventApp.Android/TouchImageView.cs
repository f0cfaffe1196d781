using System;
using Android.Content;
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
                long now = Environment.TickCount64;
                if (now - lastTapTime <= DoubleTapTimeout)
                {
                    SetZoom(CurrentZoom > 1f ? 1f : maxZoom);
                    lastTapTime = 0;
                }
                else
                {
                    lastTapTime = now;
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
