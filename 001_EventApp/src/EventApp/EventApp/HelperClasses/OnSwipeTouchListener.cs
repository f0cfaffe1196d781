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
        private ICustomTouchListener mConstraintRoot;

        public OnSwipeTouchListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureParamsBuilder, ICustomTouchListener mConstraintRoot)
        {
            this.youTubeFloatingActivity = youTubeFloatingActivity;
            this.pictureInPictureParamsBuilder = pictureInPictureParamsBuilder;
            this.mConstraintRoot = mConstraintRoot;
            gestureDetector = new GestureDetector(youTubeFloatingActivity, new GestureListener(youTubeFloatingActivity, pictureInPictureParamsBuilder,mConstraintRoot));
        }

        public bool OnTouch(View v, MotionEvent e)
        {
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
        private ICustomTouchListener mConstraintRoot;

        public GestureListener(Activity youTubeFloatingActivity, PictureInPictureParams.Builder pictureInPictureMode, ICustomTouchListener mConstraintRoot)
        {
            this.context = youTubeFloatingActivity;
            this.pictureInPictureMode = pictureInPictureMode;
            this.mConstraintRoot = mConstraintRoot;
        }

        public override bool OnDown(MotionEvent e) { return false; }

        public override bool OnFling(MotionEvent e1, MotionEvent e2,
                               float velocityX, float velocityY)
        {
            var result = false;
            try
            {
                float diffY = (e2.GetY() - e1.GetY());
                float diffX = (e2.GetX() - e1.GetX());

                if (Math.Abs(diffX) > Math.Abs(diffY))
                {
                    if (Math.Abs(diffX) > SWIPE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
                    {              
                        result = true;
                    }
                }
                else
                {
                    if (Math.Abs(diffY) > SWIPE_THRESHOLD && Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD)
                    {
                        if (diffY > 0)
                        {
                             
                            if (mConstraintRoot!=null)
                            {
                                mConstraintRoot.onSwipeDown();
                            }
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

        public override bool OnSingleTapUp(MotionEvent e) { return false; }

        private static readonly int SWIPE_THRESHOLD = 100;
        private static readonly int SWIPE_VELOCITY_THRESHOLD = 100;
    }
}
