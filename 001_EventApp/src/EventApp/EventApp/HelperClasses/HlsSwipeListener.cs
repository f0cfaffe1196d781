/*
 * Turns touch gestures on a view into video-window actions. HlsSwipeListener is attached as a
 * view's touch listener and passes every MotionEvent to a GestureDetector built around
 * HLSGestureListener. That listener sorts flings by their dominant axis, and a downward swipe puts
 * the activity into picture-in-picture mode using the supplied builder. A single tap shows or
 * hides the supplied TextView.
 */
using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using static Android.App.PictureInPictureParams;

namespace EventApp.HelperClasses
{
    public class HlsSwipeListener : Java.Lang.Object, View.IOnTouchListener
    {
        private GestureDetector gestureDetector;
        private Android.App.PictureInPictureParams.Builder pictureInPictureMode;
        private VideoView vv;
        private TextView mediaController;
        private Activity youTubeFloatingActivity;
        private PictureInPictureParams.Builder pictureInPictureParamsBuilder;
        private ICustomTouchListener mTouchListener;


        public HlsSwipeListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureParamsBuilder,Android.Widget.TextView mediaController, ICustomTouchListener mTouchListener)
        {
            this.youTubeFloatingActivity = youTubeFloatingActivity;
            this.pictureInPictureParamsBuilder = pictureInPictureParamsBuilder;
            this.mTouchListener = mTouchListener;
            // The gesture listener gets its own references to the activity, builder, TextView and
            // callback, so all gesture handling happens there.
            gestureDetector = new GestureDetector(youTubeFloatingActivity, new HLSGestureListener(youTubeFloatingActivity, pictureInPictureParamsBuilder, mediaController, mTouchListener));
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // The detector's return value goes back to Android, which decides whether this view
            // keeps receiving the rest of the gesture.
            return gestureDetector.OnTouchEvent(e);
        }
    }
    public class HLSGestureListener : GestureDetector.SimpleOnGestureListener
    {
        private Android.App.PictureInPictureParams.Builder pictureInPictureMode;
        private VideoView vv;
        private Activity context;
        private TextView mediaController;
        private Activity youTubeFloatingActivity;
        private ICustomTouchListener mTouchListener;
        public HLSGestureListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureMode,
                Android.Widget.TextView mediaController, ICustomTouchListener mTouchListener)
        {
            this.context = youTubeFloatingActivity;
            this.pictureInPictureMode = pictureInPictureMode;
            this.mTouchListener = mTouchListener;
            this.mediaController = mediaController;
        }

        /// <summary>
        /// Returning true on the initial down event claims the gesture, so the later events of that
        /// gesture still reach this view and flings and taps can be detected.
        /// </summary>
        public override bool OnDown(MotionEvent e) { return true; }

        public override bool OnFling(MotionEvent e1, MotionEvent e2,
                               float velocityX, float velocityY)
        {
            var result = false;
            try
            {
                // These are the screen offsets between the start and end of the fling, where Y
                // grows downward. For example, a fling from (50,300) to (80,500) gives diffX 30
                // and diffY 200, so it is treated as vertical.
                float diffY = (e2.GetY() - e1.GetY());
                float diffX = (e2.GetX() - e1.GetX());

                // Only the axis that moved further is tested, so a diagonal fling fires at most
                // one swipe.
                if (Math.Abs(diffX) > Math.Abs(diffY))
                {
                    if (Math.Abs(diffX) > SWIPE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        if (diffX > 0)
                        {
                            onSwipeRight();
                        }
                        else
                        {
                            onSwipeLeft();
                        }
                        // Any exception from the swipe handler skips this line and is swallowed
                        // below, so the method then returns false.
                        result = true;
                    }
                }
                else
                {
                    // Continuing the example, 200 is above the 100 distance threshold, and a
                    // velocityY of 900 is above the velocity threshold, so onSwipeBottom runs.
                    if (Math.Abs(diffY) > SWIPE_THRESHOLD && Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        if (diffY > 0)
                        {
                            onSwipeBottom();
                        }
                        else
                        {
                            onSwipeTop();
                        }
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        public void onSwipeRight()
        {

        }
        public void onSwipeLeft()
        {

        }

        public void onSwipeTop()
        {

        }

        public void onSwipeBottom()
        {
            // The window asks for a 200:110 (about 1.82:1) aspect ratio.
            Rational r = new Rational(200, 110);
            pictureInPictureMode.SetAspectRatio(r).Build();
            context.EnterPictureInPictureMode(pictureInPictureMode.Build());

        }

        public override bool OnSingleTapUp(MotionEvent e)
        {
            // The view flips only between Gone and Visible; a view that is Invisible is left as it
            // is. The tap always returns false.
            if (mediaController!=null)
            {
                if (mediaController.Visibility == ViewStates.Gone)
                {
                    mediaController.Visibility = ViewStates.Visible;
                    return false;
                }
                if (mediaController.Visibility == ViewStates.Visible)
                {
                    mediaController.Visibility = ViewStates.Gone;
                     return false;
                }
            }
                return false;
        }

        /// <summary>
        /// The distance is measured in pixels and the velocity in pixels per second. Both have to
        /// be exceeded before a fling counts as a swipe.
        /// </summary>
        private static readonly int SWIPE_THRESHOLD = 100;
        private static readonly int SWIPE_VELOCITY_THRESHOLD = 100;
    }
}
