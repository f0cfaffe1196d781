/*
 * Detects fling gestures on a view and reports downward swipes. OnSwipeTouchListener passes every
 * touch event to a GestureDetector driven by GestureListener. GestureListener sorts each fling by
 * its larger axis and calls onSwipeDown on the given ICustomTouchListener only for long, fast,
 * downward flings.
 */
using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using static Android.App.PictureInPictureParams;

namespace EventApp.HelperClasses
{
    public class OnSwipeTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private GestureDetector gestureDetector;
        private Android.App.PictureInPictureParams.Builder pictureInPictureMode;
        private VideoView vv;
        private MediaController mediaController;
        private Activity youTubeFloatingActivity;
        private PictureInPictureParams.Builder pictureInPictureParamsBuilder;
        private ICustomTouchListener mTouchListener;

        public OnSwipeTouchListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureParamsBuilder, ICustomTouchListener mTouchListener)
        {
            this.youTubeFloatingActivity = youTubeFloatingActivity;
            this.pictureInPictureParamsBuilder = pictureInPictureParamsBuilder;
            this.mTouchListener = mTouchListener;
            // The activity serves as the detector's context, and the same callback object is
            // handed to the gesture listener.
            gestureDetector = new GestureDetector(youTubeFloatingActivity, new GestureListener(youTubeFloatingActivity, pictureInPictureParamsBuilder,mTouchListener));
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // The detector's result is returned, so it decides whether this listener reports the
            // event as consumed.
            return gestureDetector.OnTouchEvent(e);
        }
    }
    public class GestureListener : GestureDetector.SimpleOnGestureListener
    {
        private Android.App.PictureInPictureParams.Builder pictureInPictureMode;
        private VideoView vv;
        private Activity context;
        private MediaController mediaController;
        private Activity youTubeFloatingActivity;
        private ICustomTouchListener mTouchListener;

        public GestureListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureMode, ICustomTouchListener mTouchListener)
        {
            this.context = youTubeFloatingActivity;
            this.pictureInPictureMode = pictureInPictureMode;
            this.mTouchListener = mTouchListener;
        }

        /// <summary>
        /// Returning false reports the down event as not handled by this listener.
        /// </summary>
        public override bool OnDown(MotionEvent e) { return false; }

        public override bool OnFling(MotionEvent e1, MotionEvent e2,
                               float velocityX, float velocityY)
        {
            var result = false;
            try
            {
                // Screen Y grows downward, so a positive diffY means the finger moved down.
                float diffY = (e2.GetY() - e1.GetY());
                float diffX = (e2.GetX() - e1.GetX());

                // The axis with the larger movement decides the gesture; equal movement counts as
                // vertical.
                if (Math.Abs(diffX) > Math.Abs(diffY))
                {
                    // Horizontal flings past both thresholds only return true; no callback is
                    // made.
                    if (Math.Abs(diffX) > SWIPE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {              
                        result = true;
                    }
                }
                else
                {
                    // Both the distance and the velocity must exceed 100: moving from Y 200 to Y
                    // 350 at 500 px/s gives diffY 150, which counts as a downward swipe.
                    if (Math.Abs(diffY) > SWIPE_THRESHOLD && Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        if (diffY > 0)
                        {
                             
                            // A null callback is allowed; the fling is still reported as handled.
                            if (mTouchListener!=null)
                            {
                                mTouchListener.onSwipeDown();
                            }
                        }
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception is swallowed, and result keeps its last value, false unless it was
            // already set.
            return result;
        }

        public override bool OnSingleTapUp(MotionEvent e) { return false; }

        /// <summary>
        /// Distance threshold in pixels; the velocity threshold compares against fling velocities
        /// in pixels per second.
        /// </summary>
        private static readonly int SWIPE_THRESHOLD = 100;
        private static readonly int SWIPE_VELOCITY_THRESHOLD = 100;
    }
}
