/*
 * A TextView whose measure pass uses Java reflection on private Android framework fields. Before
 * the base measure, it caps the maximum visible line count of the StaticLayout held by
 * DynamicLayout's static sStaticLayout field at this view's MaxLines. Right after the base
 * measure, it sets that count to int.MaxValue. A missing field or denied access is swallowed,
 * leaving an ordinary measure.
 */
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Widget;
using Java.Lang;
using Java.Lang.Reflect;

namespace EventApp
{
    public class EllipsizeTextView : TextView
    {
        public EllipsizeTextView(Context context) : base(context)
        {
            
        }

        public EllipsizeTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            
        }

        public EllipsizeTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();  
        }

        public EllipsizeTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            
        }


        protected  override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            StaticLayout layout = null;
            Field staticLayoutField = null;
            try
            {
                // This reads DynamicLayout's private static sStaticLayout field. For a static
                // field, the object passed to Get is ignored.
                Java.Lang.Class layoutClass = Java.Lang.Class.FromType(typeof(DynamicLayout));
                Field staticField = layoutClass.GetDeclaredField("sStaticLayout");
                staticField.Accessible = true;
                layout = (StaticLayout)staticField.Get(layoutClass);
            }
            catch (NoSuchFieldException)
            {
            }
            catch (IllegalAccessException)
            {

            }

            // The layout stays null when the lookup threw or the field held nothing, and then the
            // cap is skipped entirely.
            if (layout != null)
            {
                try
                {

                    staticLayoutField = Java.Lang.Class.FromType(typeof(StaticLayout)).GetDeclaredField("mMaximumVisibleLineCount");

                    staticLayoutField.Accessible = true;
                    // The cap is written onto the shared StaticLayout instance that the static
                    // field refers to.
                    staticLayoutField.SetInt(layout, MaxLines);

                }
                catch (NoSuchFieldException)
                {

                }
                catch (IllegalAccessException)
                {
                }
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // The count is reset only when both lookups succeeded. If the field lookup threw,
            // staticLayoutField is null and nothing is written back.
            if (layout != null && staticLayoutField != null)
            {
                try
                {
                    staticLayoutField.SetInt(layout, int.MaxValue);
                }
                catch (IllegalAccessException)
                {

                }

            }
        }
    }
}
