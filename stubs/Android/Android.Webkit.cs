// Stand-in for Android's android.webkit (WebView, WebViewClient, WebChromeClient, WebSettings, CookieManager, MimeTypeMap)
// of Mono.Android. No Android and no browser engine here: the WebView records the URLs it loads and the scripts it
// evaluates (reported to the host as "load" and "script"), keeps its JavaScript interfaces for the host to call by name,
// and hands navigations and resource requests to its WebViewClient.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum ClientError
    {
        Unknown = -1, HostLookup = -2, UnsupportedAuthScheme = -3, Authentication = -4, ProxyAuthentication = -5, Connect = -6,
        Io = -7, Timeout = -8, RedirectLoop = -9, UnsupportedScheme = -10, FailedSslHandshake = -11, BadUrl = -12, File = -13,
        FileNotFound = -14, TooManyRequests = -15,
    }

    /// <summary>Marks a method the page may call through a JavaScript interface.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        string Method { get; }
        bool IsForMainFrame { get; }
        bool HasGesture { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    internal sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
    {
        public WebResourceRequest(string url, bool mainFrame, bool gesture)
        {
            Url = Android.Net.Uri.Parse(url);
            IsForMainFrame = mainFrame;
            HasGesture = gesture;
        }

        public Android.Net.Uri Url { get; }
        /// <summary>
        /// Method is always "GET" and RequestHeaders is always empty in this stub, whereas Android
        /// reports the request's real method and headers.
        /// </summary>
        public string Method => "GET";
        public bool IsForMainFrame { get; }
        public bool HasGesture { get; }
        public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, Stream data) : this(mimeType, encoding, 200, "OK", null, data) { }

        public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            ResponseHeaders = responseHeaders;
            Data = data;
        }

        public string MimeType { get; set; }
        public string Encoding { get; set; }
        public int StatusCode { get; private set; }
        public string ReasonPhrase { get; private set; }
        public IDictionary<string, string> ResponseHeaders { get; set; }
        public Stream Data { get; set; }
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        private readonly string message;
        private readonly string sourceId;
        private readonly int lineNumber;

        public ConsoleMessage(string message, string sourceId, int lineNumber, MessageLevel level)
        {
            this.message = message; this.sourceId = sourceId; this.lineNumber = lineNumber; Level = level;
        }

        public enum MessageLevel { Tip, Log, Warning, Error, Debug }

        public MessageLevel Level { get; }
        public string Message() => message;
        public int LineNumber() => lineNumber;
    }

    public class WebSettings : Java.Lang.Object
    {
        /// <summary>
        /// A fixed user agent string, whereas Android's default comes from the installed WebView
        /// and the device.
        /// </summary>
        internal const string DefaultUserAgent =
            "Mozilla/5.0 (Linux; Android 10; Android stand-in; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0.6099.230 Mobile Safari/537.36";

        private string userAgent;

        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool AllowFileAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool AllowContentAccess { get; set; } = true;
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public bool SavePassword { get; set; }
        public bool SaveFormData { get; set; }
        public bool SupportMultipleWindows { get; private set; }

        /// <summary>null or empty resets to the default user agent.</summary>
        public string UserAgentString
        {
            get => string.IsNullOrEmpty(userAgent) ? DefaultUserAgent : userAgent;
            set => userAgent = value;
        }

        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) => null;
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;
        public virtual bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Android.OS.Message resultMsg) => false;
        public virtual void OnCloseWindow(WebView window) { }
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
        public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView() { }
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public interface ICustomViewCallback
        {
            void OnCustomViewHidden();
        }

        public abstract class FileChooserParams : Java.Lang.Object { }
    }

    /// <summary>The WebView: loads are recorded and run through the client; scripts are recorded and answered on the UI
    /// queue; JavaScript interfaces are kept for the host (CallJavascriptInterface).</summary>
    public class WebView : ViewGroup
    {
        private static readonly List<WeakReference<WebView>> live = new List<WeakReference<WebView>>();
        private readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) : base(context) { Register(); }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { Register(); }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Register(); }

        private void Register() { lock (live) live.Add(new WeakReference<WebView>(this)); }

        /// <summary>The WebViews alive now (host side).</summary>
        public static IList<WebView> All
        {
            get
            {
                lock (live)
                {
                    live.RemoveAll(w => !w.TryGetTarget(out _));
                    return live.Select(w => { w.TryGetTarget(out var v); return v; }).Where(v => v != null).ToList();
                }
            }
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string OriginalUrl { get; private set; }
        /// <summary>The page text last given to LoadDataWithBaseURL (what the host can look into).</summary>
        public string Data { get; private set; }
        public int Progress { get; private set; }
        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();
        public WebChromeClient WebChromeClient { get; private set; }
        public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => interfaces;

        private HitTestResult hitTest = new HitTestResult(HitTestResult.UnknownType, null);

        public virtual void SetWebViewClient(WebViewClient client) => WebViewClient = client ?? new WebViewClient();
        public virtual void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public static void SetWebContentsDebuggingEnabled(bool enabled) => AndroidHost.Report("webview", "contents debugging " + (enabled ? "on" : "off"));

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => interfaces[interfaceName] = obj;

        public void LoadUrl(string url) => LoadUrl(url, null);

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            if (url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                EvaluateJavascript(url.Substring("javascript:".Length), null);
                return;
            }
            AndroidHost.Report("load", url + (additionalHttpHeaders?.Count > 0 ? " headers: " + string.Join(", ", additionalHttpHeaders.Select(h => h.Key + "=" + h.Value)) : ""));
            StartPage(url);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            // Only OnPageFinished follows here, with no OnPageStarted and no
            // ShouldInterceptRequest, and encoding and historyUrl are ignored, whereas Android
            // starts the load with OnPageStarted and uses historyUrl for the history entry.
            AndroidHost.Report("load", "data (" + (data?.Length ?? 0) + " chars, " + mimeType + ") base " + (baseUrl ?? "about:blank"));
            Data = data;
            Url = baseUrl ?? "about:blank";
            OriginalUrl = Url;
            AndroidHost.Post(() => FinishPage(Url));
        }

        public void Reload()
        {
            if (Url == null) return;
            AndroidHost.Report("load", Url + " (reload)");
            StartPage(Url);
        }


        /// <summary>
        /// Only reported; Android actually clears the cache.
        /// </summary>
        public void ClearCache(bool includeDiskFiles) => AndroidHost.Report("webview", "cache cleared" + (includeDiskFiles ? " (with disk files)" : ""));

        /// <summary>The main document is requested through the client (ShouldInterceptRequest) as a browser would; the
        /// page then counts as loaded.</summary>
        private void StartPage(string url)
        {
            Url = url;
            OriginalUrl = url;
            AndroidHost.Post(() =>
            {
                if (Url != url) return;
                WebViewClient.OnPageStarted(this, url, null);
                var response = Request(url, true, false);
                if (response != null && response.StatusCode >= 400)
                    WebViewClient.OnReceivedError(this, ClientError.FileNotFound, response.ReasonPhrase, url);
                FinishPage(url);
            });
        }

        private void FinishPage(string url)
        {
            // Progress jumps straight to 100 with one OnProgressChanged call, whereas Android
            // reports intermediate values as the page loads.
            Progress = 100;
            WebChromeClient?.OnProgressChanged(this, 100);
            WebViewClient.OnPageFinished(this, url);
        }

        private WebResourceResponse Request(string url, bool mainFrame, bool gesture)
        {
            if (!mainFrame) WebViewClient.OnLoadResource(this, url);
            var response = WebViewClient.ShouldInterceptRequest(this, new WebResourceRequest(url, mainFrame, gesture));
            if (response != null)
            {
                long length = -1;
                try { if (response.Data != null && response.Data.CanSeek) length = response.Data.Length; } catch (Exception) { }
                AndroidHost.Report("response", url + " -> " + response.StatusCode + " " + response.ReasonPhrase + " " + response.MimeType + (length >= 0 ? " " + length + " bytes" : ""));
            }
            return response;
        }

        /// <summary>Host: the page navigates to url (a link or location change): true when the client takes it
        /// (ShouldOverrideUrlLoading).</summary>
        public bool HostShouldOverride(string url) => WebViewClient.ShouldOverrideUrlLoading(this, new WebResourceRequest(url, true, true));

        /// <summary>Host: the page loads a sub-resource (OnLoadResource, then ShouldInterceptRequest).</summary>
        public WebResourceResponse HostRequest(string url) => Request(url, false, false);

        /// <summary>Host: the page opens a link in a new window (target=_blank); the hit test names the link.</summary>
        public bool HostOpenWindow(string url)
        {
            int type = url.StartsWith("tel:", StringComparison.Ordinal) ? HitTestResult.PhoneType
                : url.StartsWith("mailto:", StringComparison.Ordinal) ? HitTestResult.EmailType : HitTestResult.SrcAnchorType;
            var extra = type == HitTestResult.SrcAnchorType ? url : url.Substring(url.IndexOf(':') + 1);
            // The hit test changes only here, whereas Android takes it from the element last
            // touched.
            hitTest = new HitTestResult(type, extra);
            return WebChromeClient?.OnCreateWindow(this, false, true, new Android.OS.Message()) ?? false;
        }

        /// <summary>Host: the page calls window.&lt;interfaceName&gt;.&lt;method&gt;(args). Runs on the one bridge thread as on Android,
        /// after the calls made before it; only methods marked [JavascriptInterface] are reachable, by their [Export] name or their own.</summary>
        public Task<object> CallJavascriptInterface(string interfaceName, string method, params string[] args)
        {
            if (!interfaces.TryGetValue(interfaceName, out var target))
                throw new InvalidOperationException("no JavaScript interface named " + interfaceName);
            var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(mi =>
                mi.GetCustomAttribute<JavascriptInterfaceAttribute>() != null &&
                (mi.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? mi.Name) == method &&
                mi.GetParameters().Length == args.Length);
            if (m == null) throw new MissingMethodException(interfaceName, method);
            var values = m.GetParameters().Select((p, i) => p.ParameterType == typeof(string) ? args[i] : Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            var call = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            bridge.Add(() =>
            {
                try { call.SetResult(m.Invoke(target, values)); }
                catch (TargetInvocationException e) { call.SetException(e.InnerException); }
            });
            return call.Task;
        }

        /// <summary>The one bridge thread: the page's calls run on it one after the other, in the order made.</summary>
        private static readonly BlockingCollection<Action> bridge = StartBridge();

        private static BlockingCollection<Action> StartBridge()
        {
            var calls = new BlockingCollection<Action>();
            new System.Threading.Thread(() => { foreach (var call in calls.GetConsumingEnumerable()) call(); }) { IsBackground = true, Name = "JavaBridge" }.Start();
            return calls;
        }

        /// <summary>Records the script; its value reaches the callback later on the UI queue, as JSON: the user agent for
        /// "navigator.userAgent", else null (no page runs here).</summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            AndroidHost.Report("script", script);
            AndroidHost.Post(() =>
            {
                var value = script.Trim().TrimEnd(';') == "navigator.userAgent"
                    ? System.Text.Json.JsonSerializer.Serialize(Settings.UserAgentString)
                    : "null";
                resultCallback?.OnReceiveValue(new Java.Lang.JavaString(value));
            });
        }

        public HitTestResult GetHitTestResult() => hitTest;

        public class HitTestResult : Java.Lang.Object
        {
            public const int UnknownType = 0;
            public const int PhoneType = 2;
            public const int EmailType = 4;
            public const int SrcAnchorType = 7;

            internal HitTestResult(int type, string extra) { Type = type; Extra = extra; }
            public int Type { get; }
            public string Extra { get; }
        }
    }

    /// <summary>The cookie store. The stand-in's WebView loads no page that sets a cookie, so the store stays empty.</summary>
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public bool AcceptCookie { get; private set; } = true;
        public static bool AllowFileSchemeCookies { get; private set; }

        public void SetAcceptCookie(bool accept) => AcceptCookie = accept;
        public static void SetAcceptFileSchemeCookies(bool accept) => AllowFileSchemeCookies = accept;
        /// <summary>
        /// Ignores both arguments, whereas Android keeps the third-party cookie setting for each
        /// WebView.
        /// </summary>
        public void SetAcceptThirdPartyCookies(WebView webview, bool accept) { }

        /// <summary>
        /// Always null, whereas Android returns the cookies stored for the URL.
        /// </summary>
        public string GetCookie(string url) => null;

        /// <summary>The callback hears whether any cookie was removed: none, the store is empty.</summary>
        public void RemoveAllCookies(IValueCallback callback)
        {
            // The value is the string "false", whereas Android hands this callback a Boolean.
            if (callback != null) AndroidHost.Post(() => callback.OnReceiveValue(new Java.Lang.JavaString("false")));
        }

        /// <summary>
        /// Does nothing, whereas Android writes the cookies to persistent storage.
        /// </summary>
        public void Flush() { }
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// A short fixed table: an extension not listed gives null and false here, whereas
        /// Android's map knows many more types.
        /// </summary>
        private static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["html"] = "text/html", ["htm"] = "text/html", ["txt"] = "text/plain", ["css"] = "text/css", ["xml"] = "text/xml",
            ["js"] = "application/javascript", ["json"] = "application/json", ["pdf"] = "application/pdf", ["zip"] = "application/zip",
            ["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["gif"] = "image/gif", ["webp"] = "image/webp",
            ["bmp"] = "image/bmp", ["svg"] = "image/svg+xml", ["ico"] = "image/x-icon", ["mp4"] = "video/mp4", ["webm"] = "video/webm",
            ["mp3"] = "audio/mpeg", ["ogg"] = "audio/ogg", ["wav"] = "audio/x-wav", ["ttf"] = "application/x-font-ttf",
            ["otf"] = "font/otf", ["woff"] = "font/woff", ["woff2"] = "font/woff2",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>The extension of the last path segment ("" when none or when the name has odd characters).</summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            var cut = url.IndexOfAny(new[] { '#', '?' });
            if (cut >= 0) url = url.Substring(0, cut);
            var name = url.Substring(url.LastIndexOf('/') + 1);
            if (name.Length == 0 || !System.Text.RegularExpressions.Regex.IsMatch(name, @"^[a-zA-Z_0-9\.\-\(\)\%]+$")) return "";
            var dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : "";
        }

        public string GetMimeTypeFromExtension(string extension) => extension != null && types.TryGetValue(extension, out var t) ? t : null;
        public bool HasExtension(string extension) => extension != null && types.ContainsKey(extension);
    }
}

namespace Android.Print
{
    /// <summary>android.print (the namespace is imported by the app; nothing of it is called).</summary>
    public class PrintAttributes : Java.Lang.Object { }
}
