// Stand-in for Mono.Android's Java.Util, Java.Text and Java.Net (not served by NuGet here): the few classes EventApp
// calls, on .NET's clock, culture and HttpClient.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date()
        {
            Value = DateTime.Now;
        }

        public DateTime Value { get; }
    }

    public class Locale : Java.Lang.Object
    {
        readonly CultureInfo culture;

        Locale(CultureInfo culture)
        {
            this.culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);
        public string Language => string.IsNullOrEmpty(culture.TwoLetterISOLanguageName) || culture.TwoLetterISOLanguageName == "iv" ? "en" : culture.TwoLetterISOLanguageName;
        public override string ToString() => string.IsNullOrEmpty(culture.Name) ? "en_US" : culture.Name.Replace('-', '_');
    }
}

namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string pattern;

        public SimpleDateFormat(string pattern)
        {
            this.pattern = pattern;
        }

        // The patterns the code uses (y, M, d, H, m, s) mean the same in .NET's custom format strings.
        public string Format(Java.Util.Date date) => date.Value.ToString(pattern, CultureInfo.InvariantCulture);
    }
}

namespace Java.Net
{
    public class URL : Java.Lang.Object
    {
        readonly string url;

        public URL(string url)
        {
            this.url = url;
        }

        public URLConnection OpenConnection() => new URLConnection(url);
    }

    public class URLConnection : Java.Lang.Object
    {
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        readonly string url;

        public URLConnection(string url)
        {
            this.url = url;
        }

        public System.IO.Stream InputStream { get; private set; }

        public async Task ConnectAsync()
        {
            var bytes = await client.GetByteArrayAsync(url);
            InputStream = new System.IO.MemoryStream(bytes);
        }
    }
}
