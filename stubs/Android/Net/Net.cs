// Stand-in for Mono.Android's Android.Net (not served by NuGet here): Uri parsed with .NET's, and the connectivity
// manager reporting the device's network (Android.Runtime.DeviceHost.NetworkConnected).
using System;
using System.Linq;
using Android.Runtime;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;
        readonly System.Uri parsed;

        Uri(string text)
        {
            this.text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out parsed);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme => parsed?.Scheme ?? (text.Contains(":") ? text.Substring(0, text.IndexOf(':')) : null);
        public string Host => parsed?.Host;
        public string Path => parsed != null ? System.Uri.UnescapeDataString(parsed.AbsolutePath) : text;
        public string Query => parsed != null && parsed.Query.Length > 1 ? System.Uri.UnescapeDataString(parsed.Query.Substring(1)) : null;
        public string LastPathSegment => parsed?.Segments.LastOrDefault()?.Trim('/');

        public string GetQueryParameter(string key)
        {
            if (parsed == null || parsed.Query.Length < 2)
                return null;
            foreach (var pair in parsed.Query.Substring(1).Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                if (System.Uri.UnescapeDataString(parts[0]) == key)
                    return parts.Length > 1 ? System.Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
            }
            return null;
        }

        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri other && other.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => DeviceHost.NetworkConnected;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        // The broadcast Android sends when the network changes.
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        public NetworkInfo ActiveNetworkInfo => DeviceHost.NetworkConnected ? new NetworkInfo() : null;
    }
}
