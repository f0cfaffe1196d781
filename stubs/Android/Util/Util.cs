// Stand-in for Mono.Android's Android.Util (not served by NuGet here): the device's display metrics, attribute sets
// read from the layout XML, dimension conversion and the log.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        // The device: a 1080 x 1920 phone at 420 dpi.
        internal static readonly DisplayMetrics Device = new DisplayMetrics();

        public DisplayMetrics()
        {
            WidthPixels = 1080;
            HeightPixels = 1920;
            Density = 2.625f;
            ScaledDensity = 2.625f;
            Xdpi = 420;
            Ydpi = 420;
        }

        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }

        internal void CopyFrom(DisplayMetrics other)
        {
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
            Density = other.Density;
            ScaledDensity = other.ScaledDensity;
            Xdpi = other.Xdpi;
            Ydpi = other.Ydpi;
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                default: return value;
            }
        }
    }

    public static class Log
    {
        public static int Error(string tag, string message)
        {
            Console.Error.WriteLine("E/" + tag + ": " + message);
            return 0;
        }

        public static int Error(string tag, string message, Java.Lang.Throwable tr) => Error(tag, message + "\n" + tr);

        public static int Debug(string tag, string message)
        {
            Console.Error.WriteLine("D/" + tag + ": " + message);
            return 0;
        }

        public static int Warn(string tag, string message)
        {
            Console.Error.WriteLine("W/" + tag + ": " + message);
            return 0;
        }
    }

    public interface IAttributeSet : Java.Lang.IJavaObject
    {
    }

    // The attributes of one element of a layout file, as the view's (Context, IAttributeSet) constructor gets them.
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        internal const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        public XmlAttributeSet(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }

        internal string GetAttributeValue(string namespaceUri, string name) => (string)Element.Attribute(XName.Get(name, namespaceUri ?? ""));

        // An android: attribute, with a "@string/…" or "@color/…" reference resolved.
        internal string Android(string name) => ResourceTable.Resolve(GetAttributeValue(AndroidNamespace, name));
    }
}
