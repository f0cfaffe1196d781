// Stand-in for Mono.Android's Android.Webkit (not served by NuGet here). This device renders no web pages: a WebView
// keeps the address it is told to load and its history, and tells its clients that the page started and finished.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Webkit
{
    public class WebView : FrameLayout
    {
        readonly List<string> history = new List<string>();
        int index = -1;
        WebViewClient client;
        WebChromeClient chromeClient;

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url => index >= 0 ? history[index] : null;
        public string Title => Url;
        // The HTML last given to LoadData/LoadDataWithBaseURL.
        public string Data { get; private set; }
        public bool CanGoBack() => index > 0;
        public bool CanGoForward() => index < history.Count - 1;

        public void SetWebViewClient(WebViewClient webViewClient) => client = webViewClient;
        public void SetWebChromeClient(WebChromeClient webChromeClient) => chromeClient = webChromeClient;
        public void SetDownloadListener(IDownloadListener listener) { }

        public void LoadUrl(string url)
        {
            // a "javascript:" address runs a script in the page on screen: it loads no page, and this device runs no script
            if (url.StartsWith("javascript:"))
                return;
            history.RemoveRange(index + 1, history.Count - index - 1);
            history.Add(url);
            index++;
            Data = null;
            Load(url);
        }

        public void LoadData(string data, string mimeType, string encoding) => LoadDataWithBaseURL(null, data, mimeType, encoding, null);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            LoadUrl(baseUrl ?? "about:blank");
            Data = data;
        }

        // A link the page opens (the device following it): the client may take it over.
        public void Navigate(string url)
        {
            if (client != null && client.ShouldOverrideUrlLoading(this, url))
                return;
            LoadUrl(url);
        }

        void Load(string url)
        {
            client?.OnPageStarted(this, url, null);
            Android.OS.Looper.MainLooper.Post(() =>
            {
                chromeClient?.OnProgressChanged(this, 100);
                client?.OnPageFinished(this, url);
            });
        }

        public void GoBack()
        {
            if (!CanGoBack())
                return;
            index--;
            Load(Url);
        }

        public void GoForward()
        {
            if (!CanGoForward())
                return;
            index++;
            Load(Url);
        }

        public void Reload() => Load(Url);
        public void StopLoading() { }
        public void ClearCache(bool includeDiskFiles) { }
        public void OnPause() { }
        public void OnResume() { }
        public void Destroy() { }
        public bool ZoomIn() => true;
        public bool ZoomOut() => true;
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => resultCallback?.OnReceiveValue(null);
    }

    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2,
    }

    public class WebSettings : Java.Lang.Object
    {
        PluginState pluginState = PluginState.Off;

        public bool JavaScriptEnabled { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool SupportZoom() => true;
        public bool AllowFileAccess { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }

        public void SetPluginState(PluginState state) => pluginState = state;
        public PluginState GetPluginState() => pluginState;
        public void SetAppCacheEnabled(bool flag) { }

        public enum PluginState
        {
            On = 0,
            OnDemand = 1,
            Off = 2,
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
        public virtual void OnPermissionRequest(PermissionRequest request) { }

        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract string[] GetAcceptTypes();
        }
    }

    public interface IWebResourceRequest : Java.Lang.IJavaObject
    {
        Android.Net.Uri Url { get; }
    }

    public interface IValueCallback : Java.Lang.IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IDownloadListener : Java.Lang.IJavaObject
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    public abstract class PermissionRequest : Java.Lang.Object
    {
    }

    // No page sets cookies on this device.
    public sealed class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public string GetCookie(string url) => null;
    }

    public static class URLUtil
    {
        public static string GuessFileName(string url, string contentDisposition, string mimeType)
        {
            var name = System.IO.Path.GetFileName(new System.Uri(url).AbsolutePath);
            return string.IsNullOrEmpty(name) ? "downloadfile.bin" : name;
        }
    }
}
