// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables (not served by NuGet here): colours,
// typefaces and drawables as plain values that the views keep; no pixels are drawn on this device.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a = 255)
        {
            argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public int ToArgb() => argb;

        public static Color White => new Color(unchecked((int)0xffffffff));
        public static Color Black => new Color(unchecked((int)0xff000000));
        public static Color Transparent => new Color(0);
        public static Color Darkgray => new Color(unchecked((int)0xffa9a9a9));
        public static Color Yellow => new Color(unchecked((int)0xffffff00));
        public static Color SkyBlue => new Color(unchecked((int)0xff87ceeb));
        public static Color Orange => new Color(unchecked((int)0xffffa500));
        public static Color Blue => new Color(unchecked((int)0xff0000ff));

        // "#RRGGBB" or "#AARRGGBB" (or a colour name); anything else is Java's IllegalArgumentException.
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                if (colorString.Length == 7)
                    value |= 0xff000000;
                return new Color(unchecked((int)value));
            }
            switch (colorString?.ToLowerInvariant())
            {
                case "white": return White;
                case "black": return Black;
                case "transparent": return Transparent;
            }
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((byte)red, (byte)green, (byte)blue, (byte)alpha);

        public static int GetRedComponent(int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent(int color) => color & 0xff;

        public static implicit operator int(Color color) => color.argb;

        public override bool Equals(object obj) => obj is Color c && c.argb == argb;
        public override int GetHashCode() => argb;
        public override string ToString() => "#" + ((uint)argb).ToString("x8");
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string name, TypefaceStyle style)
        {
            Name = name;
            Style = style;
        }

        internal string Name { get; }
        public TypefaceStyle Style { get; }

        public static Typeface Default => new Typeface("sans-serif", TypefaceStyle.Normal);

        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);

        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Name ?? "sans-serif", style);
    }

    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            SrcIn = 5,
            SrcAtop = 9,
            Multiply = 13,
        }
    }

    [Flags]
    public enum PaintFlags
    {
        UnderlineText = 8,
    }

    public class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; }
        public Color Color { get; set; }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            Data = data;
        }

        public int Width { get; }
        public int Height { get; }
        // The bytes of the file it came from (this device decodes no images).
        internal byte[] Data { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, new byte[0]);

        public async System.Threading.Tasks.Task<bool> CompressAsync(CompressFormat format, int quality, System.IO.Stream stream)
        {
            await stream.WriteAsync(Data, 0, Data.Length);
            return true;
        }

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1,
            Webp = 2,
        }

        public enum Config
        {
            Argb8888 = 5,
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName)
        {
            if (!System.IO.File.Exists(pathName))
                return null;
            return new Bitmap(0, 0, System.IO.File.ReadAllBytes(pathName));
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        // The drawable resource it was made from, if any.
        public int ResourceId { get; internal set; }
        public int Alpha { get; set; } = 255;

        public Drawable Mutate() => this;

        public bool IsVisible { get; private set; } = true;

        public bool SetVisible(bool visible, bool restart)
        {
            bool changed = IsVisible != visible;
            IsVisible = visible;
            return changed;
        }

        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }

        public void SetBounds(int left, int top, int right, int bottom) { }
        public virtual int IntrinsicHeight => -1;
        public virtual void Draw(Canvas canvas) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
    }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable()
        {
        }

        public GradientDrawable(Orientation orientation, int[] colors)
        {
            Colors = colors;
        }

        public int[] Colors { get; private set; }
        public Color Color { get; private set; }
        public float CornerRadius { get; private set; }

        public void SetColor(int argb) => Color = new Color(argb);
        public void SetShape(ShapeType shape) { }
        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetStroke(int width, Color color) { }

        public enum Orientation
        {
            TopBottom = 0,
            LeftRight = 6,
        }
    }

    public class StateListDrawable : Drawable
    {
        readonly List<(int[] States, Drawable Drawable)> states = new List<(int[], Drawable)>();

        public void AddState(int[] stateSet, Drawable drawable) => states.Add((stateSet, drawable));

        // The drawable for a view in no particular state.
        public Drawable Current => states.Find(s => s.States.Length == 0).Drawable;
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = layers;
        }

        public Drawable GetDrawable(int index) => layers[index];
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
