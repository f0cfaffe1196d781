// Stand-in for Mono.Android's Android.Content.Res (not served by NuGet here). The app's resources are read from its
// own assembly: the generated <RootNamespace>.Resource class gives each id its kind and name, and the resource files,
// embedded as "Resources/<kind>/<Name>.<ext>", give layouts, menus and values (strings, colours, dimensions, arrays).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
    }

    public class Resources : Java.Lang.Object
    {
        static Resources app;

        public Resources(Configuration configuration)
        {
            Configuration = configuration;
        }

        internal static Resources App => app ?? (app = new Resources(new Configuration()));

        public static Resources System => App;

        public Configuration Configuration { get; }

        public DisplayMetrics DisplayMetrics => DisplayMetrics.Device;

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            Configuration.FontScale = config.FontScale;
            Configuration.Orientation = config.Orientation;
            Configuration.Locale = config.Locale;
        }

        public Theme NewTheme() => new Theme();

        public string GetString(int id) => ResourceTable.Value(id, "string");

        public string GetString(int id, params Java.Lang.Object[] formatArgs) => ResourceTable.Format(GetString(id), formatArgs);

        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(ResourceTable.Color(id));

        public Android.Graphics.Color GetColor(int id, Theme theme) => GetColor(id);

        public float GetDimension(int id) => ResourceTable.Dimension(ResourceTable.Value(id, "dimen"));

        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        public string[] GetStringArray(int id) => ResourceTable.Array(id);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => ResourceTable.Drawable(id);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // "package:type/name" or just "name" with the type given apart.
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                defPackage = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            if (defPackage == "android")
                return 0;
            return ResourceTable.Id(defType, name);
        }

        public class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        AssetManager()
        {
        }

        // Assets are embedded in the app's assembly as "Assets/<name>".
        public global::System.IO.Stream Open(string fileName)
        {
            var stream = DeviceHost.AppAssembly?.GetManifestResourceStream("Assets/" + fileName);
            if (stream == null)
                throw new Java.IO.FileNotFoundException(fileName);
            return stream;
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            Colors = colors;
        }

        internal int[] Colors { get; }
        public int DefaultColor => Colors.Length > 0 ? Colors[Colors.Length - 1] : 0;

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
    }

    // The app's resources: ids from its Resource class, files and values from its embedded resource files.
    internal static class ResourceTable
    {
        static readonly Dictionary<string, string> kindOfClass = new Dictionary<string, string>
        {
            { "Layout", "layout" }, { "Id", "id" }, { "String", "string" }, { "Drawable", "drawable" }, { "Animation", "anim" },
            { "Animator", "animator" }, { "Color", "color" }, { "Dimension", "dimen" }, { "Style", "style" }, { "Array", "array" },
            { "Mipmap", "mipmap" }, { "Attribute", "attr" }, { "Menu", "menu" }, { "Xml", "xml" }, { "Raw", "raw" }, { "Font", "font" },
            { "Integer", "integer" }, { "Boolean", "bool" }, { "Plurals", "plurals" },
        };

        static Assembly loadedFor;
        static Dictionary<int, (string Kind, string Name)> names;
        static Dictionary<(string Kind, string Name), int> ids;
        static Dictionary<(string Kind, string Name), string> files;
        static Dictionary<(string Type, string Name), XElement> values;

        static void EnsureLoaded()
        {
            var assembly = DeviceHost.AppAssembly;
            if (assembly == loadedFor && names != null)
                return;
            lock (kindOfClass)
            {
                if (assembly == loadedFor && names != null)
                    return;
                var newNames = new Dictionary<int, (string, string)>();
                var newIds = new Dictionary<(string, string), int>();
                var newFiles = new Dictionary<(string, string), string>();
                var newValues = new Dictionary<(string, string), XElement>();
                if (assembly != null)
                {
                    var resourceClass = assembly.GetTypes().Where(t => t.Name == "Resource" && t.GetNestedTypes().Length > 0)
                        .OrderBy(t => t.Namespace == assembly.GetName().Name ? 0 : 1).FirstOrDefault();
                    foreach (var nested in resourceClass?.GetNestedTypes() ?? new Type[0])
                    {
                        if (!kindOfClass.TryGetValue(nested.Name, out var kind))
                            continue;
                        foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (field.FieldType != typeof(int))
                                continue;
                            int id = (int)field.GetValue(null);
                            newNames[id] = (kind, field.Name);
                            newIds[(kind, field.Name)] = id;
                        }
                    }
                    foreach (var resourceName in assembly.GetManifestResourceNames())
                    {
                        var match = Regex.Match(resourceName, @"^Resources/([^/]+)/([^/]+?)(\.[^./]+)?$");
                        if (!match.Success)
                            continue;
                        string folder = match.Groups[1].Value;
                        string name = match.Groups[2].Value;
                        if (folder == "values")
                        {
                            using (var stream = assembly.GetManifestResourceStream(resourceName))
                                foreach (var element in XDocument.Load(stream).Root.Elements())
                                    newValues[(ValueType(element), (string)element.Attribute("name"))] = element;
                        }
                        else if (!folder.Contains("-") || !newFiles.ContainsKey((folder.Split('-')[0], name)))
                        {
                            newFiles[(folder.Split('-')[0], name)] = resourceName;
                        }
                    }
                }
                names = newNames;
                ids = newIds;
                files = newFiles;
                values = newValues;
                loadedFor = assembly;
            }
        }

        static string ValueType(XElement element)
        {
            string tag = element.Name.LocalName;
            switch (tag)
            {
                case "item": return (string)element.Attribute("type") ?? "item";
                case "string-array":
                case "integer-array": return "array";
                default: return tag;
            }
        }

        internal static int Id(string kind, string name)
        {
            EnsureLoaded();
            return ids.TryGetValue((kind, name), out var id) ? id : 0;
        }

        internal static string Name(int id)
        {
            EnsureLoaded();
            return names.TryGetValue(id, out var entry) ? entry.Name : null;
        }

        internal static string Kind(int id)
        {
            EnsureLoaded();
            return names.TryGetValue(id, out var entry) ? entry.Kind : null;
        }

        // The XML of a file resource (layout, menu, anim, color, drawable ...), or null.
        internal static XDocument File(int id)
        {
            EnsureLoaded();
            if (!names.TryGetValue(id, out var entry) || !files.TryGetValue(entry, out var resourceName))
                return null;
            using (var stream = DeviceHost.AppAssembly.GetManifestResourceStream(resourceName))
            {
                try
                {
                    return XDocument.Load(stream);
                }
                catch (global::System.Xml.XmlException)
                {
                    return null;
                }
            }
        }

        static XElement Element(int id, string type)
        {
            EnsureLoaded();
            if (!names.TryGetValue(id, out var entry))
                throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            if (!values.TryGetValue((type, entry.Name), out var element))
                throw new Resources.NotFoundException(type + "/" + entry.Name);
            return element;
        }

        internal static string Value(int id, string type) => Resolve(Unquote(Element(id, type).Value));

        internal static string[] Array(int id) => Element(id, "array").Elements("item").Select(e => Resolve(Unquote(e.Value))).ToArray();

        // A value's text as Android compiles it: what double quotes hold is kept as it is (the quotes dropped), a
        // backslash escape (\n, \t, \uXXXX, \", \' ...) gives its character, and outside quotes a run of white space is
        // one space, none at the ends.
        static string Unquote(string text)
        {
            var result = new global::System.Text.StringBuilder();
            bool quoted = false, space = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!quoted && char.IsWhiteSpace(c))
                {
                    space = true;
                    continue;
                }
                if (space && result.Length > 0)
                    result.Append(' ');
                space = false;
                if (c == '"')
                    quoted = !quoted;
                else if (c == '\\' && i + 5 < text.Length && text[i + 1] == 'u')
                {
                    result.Append((char)Convert.ToInt32(text.Substring(i + 2, 4), 16));
                    i += 5;
                }
                else if (c == '\\' && i + 1 < text.Length)
                    result.Append(text[++i] == 'n' ? '\n' : text[i] == 't' ? '\t' : text[i]);
                else
                    result.Append(c);
            }
            return result.ToString();
        }

        internal static int Color(int id)
        {
            EnsureLoaded();
            if (names.TryGetValue(id, out var entry) && !values.ContainsKey(("color", entry.Name)))
            {
                // a colour state list file: its last item is the default colour
                var item = File(id)?.Root?.Elements().LastOrDefault();
                var color = item?.Attributes().FirstOrDefault(a => a.Name.LocalName == "color")?.Value;
                if (color != null)
                    return ParseColor(color);
            }
            return ParseColor(Value(id, "color"));
        }

        internal static Android.Graphics.Drawables.Drawable Drawable(int id)
        {
            EnsureLoaded();
            if (names.TryGetValue(id, out var entry) && entry.Kind == "color")
                return new Android.Graphics.Drawables.ColorDrawable(new Android.Graphics.Color(Color(id)));
            if (File(id)?.Root.Name.LocalName == "shape")
                return new Android.Graphics.Drawables.GradientDrawable { ResourceId = id };
            return new Android.Graphics.Drawables.Drawable { ResourceId = id };
        }

        // "@string/name", "@color/name", "@dimen/name" ... to their values; anything else as it stands.
        internal static string Resolve(string text)
        {
            if (text == null || !text.StartsWith("@") || text.StartsWith("@+"))
                return text;
            var match = Regex.Match(text, @"^@(android:)?([a-z]+)/(.+)$");
            if (!match.Success)
                return text;
            string type = match.Groups[2].Value;
            string name = match.Groups[3].Value;
            if (match.Groups[1].Success)
                return type == "color" ? FrameworkColor(name) : text;
            EnsureLoaded();
            return values.TryGetValue((type, name), out var element) ? Resolve(Unquote(element.Value)) : text;
        }

        static string FrameworkColor(string name)
        {
            switch (name)
            {
                case "white": return "#ffffffff";
                case "black": return "#ff000000";
                default: return "#00000000";
            }
        }

        internal static int ParseColor(string text)
        {
            text = Resolve(text).Trim().TrimStart('#');
            if (text.Length == 3 || text.Length == 4)
                text = string.Concat(text.Select(c => new string(c, 2)));
            uint value = uint.Parse(text, NumberStyles.HexNumber);
            if (text.Length == 6)
                value |= 0xff000000;
            return unchecked((int)value);
        }

        // "16dp", "14sp", "3px" to pixels on the device's display.
        internal static float Dimension(string text)
        {
            var match = Regex.Match(Resolve(text) ?? "", @"^\s*(-?[0-9.]+)\s*([a-z]*)\s*$");
            if (!match.Success)
                return 0;
            float number = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            var metrics = DisplayMetrics.Device;
            switch (match.Groups[2].Value)
            {
                case "dp":
                case "dip": return number * metrics.Density;
                case "sp": return number * metrics.ScaledDensity;
                default: return number;
            }
        }

        // Java's format string ("%1$s", "%d", "%s") with the given arguments.
        internal static string Format(string format, Java.Lang.Object[] args)
        {
            int next = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfx%])", m =>
            {
                if (m.Groups[2].Value == "%")
                    return "%";
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                return index < args.Length ? Java.Lang.Object.ToValue(args[index])?.ToString() : m.Value;
            });
        }
    }
}
