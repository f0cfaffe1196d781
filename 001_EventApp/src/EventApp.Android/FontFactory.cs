using Android.Content;
using Android.Graphics;
namespace EventApp
{
    public static class FontFactory
    {
        private static Typeface t1, t2, t3, t4, t5, t6, t7, t8;

        public static Typeface GetFontMedium(Context c)
        {
            if (t1 == null)
            {
                t1 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Medium.ttf");
            }
            return t1;
        }

        public static Typeface GetFontBold(Context c)
        {
            if (t3 == null)
            {
                t3 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Bold.ttf");
            }
            return t3;
        }

        public static Typeface GetFontRegular(Context c)
        {
            if (t4 == null)
            {
                t4 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Regular.ttf");
            }
            return t4;
        }

        public static Typeface GetFontLight(Context c)
        {
            if (t5 == null)
            {
                t5 = Typeface.CreateFromAsset(c.Assets, "OpenSans-Light.ttf");
            }
            return t5;
        }

        public static Typeface GetFontAwesome(Context c)
        {
            if (t7 == null)
            {
                t7 = Typeface.CreateFromAsset(c.Assets, "FontAwesome.otf");
            }
            return t7;
        }
        public static Typeface GetFontAwesomeFive(Context c)
        {
            if (t8 == null)
            {
                t8 = Typeface.CreateFromAsset(c.Assets, "FontAwesome5.otf");
            }
            return t8;
        }
    }
}
