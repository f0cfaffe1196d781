// Stand-in for Xamarin.Essentials (not served by NuGet here), the members that 001 calls: Platform.Init,
// MainThread (the device's main loop), SecureStorage (kept for real in the app's shared preferences, in its data
// folder), Connectivity (the device's network state; ConnectivityChanged follows the connectivity broadcast that
// the device sends when its network changes) and WebAuthenticator (the browser: it follows the sign-in page's
// redirects until one reaches the app's callback URL, whose parameters are the result).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Nothing to set up: the stand-in's main thread is the device's main loop and its storage the app's context.
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread
        {
            get { return Looper.MyLooper() == Looper.MainLooper; }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }
    }

    public static class SecureStorage
    {
        static ISharedPreferences Store
        {
            get { return Application.Context.GetSharedPreferences(Application.Context.PackageName + ".xamarinessentials", FileCreationMode.Private); }
        }

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return Task.FromResult(Store.GetString(key, null));
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            Store.Edit().PutString(key, value).Commit();
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            Store.Edit().Remove(key).Commit();
            return true;
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static EventHandler<ConnectivityChangedEventArgs> connectivityChanged;
        static Context listeningOn;
        static NetworkAccess lastAccess;

        public static NetworkAccess NetworkAccess
        {
            get
            {
                var manager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                var active = manager.ActiveNetworkInfo;
                return active != null && active.IsConnected ? NetworkAccess.Internet : NetworkAccess.None;
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                connectivityChanged += value;
                new Handler(Looper.MainLooper).Post(StartListening);
            }
            remove
            {
                connectivityChanged -= value;
            }
        }

        // Listens on the running app's context, from the main loop: an app that subscribes while it is being made
        // (in its constructor) has no context yet. A new start of the app registers again.
        static void StartListening()
        {
            var context = Application.Context;
            if (context == null || context == listeningOn)
            {
                return;
            }
            listeningOn = context;
            lastAccess = NetworkAccess;
            context.RegisterReceiver(new ConnectivityBroadcastReceiver(), new IntentFilter(ConnectivityManager.ConnectivityAction));
        }

        class ConnectivityBroadcastReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                var access = NetworkAccess;
                if (access == lastAccess)
                {
                    return;
                }
                lastAccess = access;
                connectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
            }
        }
    }

    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            Properties = properties;
        }

        public IDictionary<string, string> Properties { get; }

        public string AccessToken
        {
            get { return Properties.TryGetValue("access_token", out var value) ? value : null; }
        }
    }

    public static class WebAuthenticator
    {
        // The browser opens the sign-in page and follows its redirects; the one that reaches the callback URL ends
        // the sign-in with the parameters of its query and fragment. A page that never gets there is a sign-in the
        // user gave up (cancelled).
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(System.Uri url, System.Uri callbackUrl)
        {
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var next = url;
                for (int redirects = 0; redirects < 10; redirects++)
                {
                    if (next.ToString().StartsWith(callbackUrl.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        return new WebAuthenticatorResult(Parameters(next));
                    }
                    if (!next.IsAbsoluteUri || (next.Scheme != "http" && next.Scheme != "https"))
                    {
                        break;
                    }
                    using (var response = await client.GetAsync(next).ConfigureAwait(false))
                    {
                        if (response.Headers.Location == null)
                        {
                            break;
                        }
                        next = new System.Uri(next, response.Headers.Location.OriginalString);
                    }
                }
            }
            throw new TaskCanceledException("The sign-in did not reach " + callbackUrl);
        }

        static IDictionary<string, string> Parameters(System.Uri uri)
        {
            var properties = new Dictionary<string, string>();
            var text = uri.OriginalString;
            foreach (var separator in new[] { '?', '#' })
            {
                int start = text.IndexOf(separator);
                if (start < 0)
                {
                    continue;
                }
                var part = text.Substring(start + 1);
                int end = part.IndexOfAny(new[] { '?', '#' });
                if (end >= 0)
                {
                    part = part.Substring(0, end);
                }
                foreach (var pair in part.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    properties[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
                }
            }
            return properties;
        }
    }
}
