/*
 * Loads typefaces from the app's bundled assets and caches each one in a static field, so each
 * font file is read at most once per process. Each getter builds its typeface on the first call
 * and returns the cached instance after that.
 */
using Android.Content;
using Android.Graphics;
namespace EventApp
{
    public static class FontFactory
    {
        /// <summary>
        /// One slot per font, null until its getter first runs. On later calls the passed Context
        /// is not used, because the cached typeface is returned as is.
        /// </summary>
        private static Typeface fontMedium, fontBold, fontRegular, fontLight, fontAwesome, fontAwesomeFive;

        public static Typeface GetFontMedium(Context c)
        {
            if (fontMedium == null)
            {
                // Only the Context's asset manager is needed here, so any Context of the app gives
                // the same typeface.
                fontMedium = Typeface.CreateFromAsset(c.Assets, "OpenSans-Medium.ttf");
            }
            return fontMedium;
        }

        public static Typeface GetFontBold(Context c)
        {
            if (fontBold == null)
            {
                fontBold = Typeface.CreateFromAsset(c.Assets, "OpenSans-Bold.ttf");
            }
            return fontBold;
        }

        public static Typeface GetFontRegular(Context c)
        {
            if (fontRegular == null)
            {
                fontRegular = Typeface.CreateFromAsset(c.Assets, "OpenSans-Regular.ttf");
            }
            return fontRegular;
        }

        public static Typeface GetFontLight(Context c)
        {
            if (fontLight == null)
            {
                fontLight = Typeface.CreateFromAsset(c.Assets, "OpenSans-Light.ttf");
            }
            return fontLight;
        }

        public static Typeface GetFontAwesome(Context c)
        {
            if (fontAwesome == null)
            {
                fontAwesome = Typeface.CreateFromAsset(c.Assets, "FontAwesome.otf");
            }
            return fontAwesome;
        }
        public static Typeface GetFontAwesomeFive(Context c)
        {
            if (fontAwesomeFive == null)
            {
                fontAwesomeFive = Typeface.CreateFromAsset(c.Assets, "FontAwesome5.otf");
            }
            return fontAwesomeFive;
        }
    }
}
