// Stand-in for Android's android.os (Bundle, Build, Environment, Handler/Looper on the host's UI queue, Vibrator),
// android.net (Uri, connectivity), android.provider.MediaStore, android.system.Os, android.telephony, android.util,
// android.text.Html, android.database.Cursor and android.hardware.camera2 (Mono.Android binding). No Android here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable { }

    /// <summary>A key/value bag (saved state, intent extras).</summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> map;

        public Bundle() { map = new Dictionary<string, object>(); }
        public Bundle(Bundle other) { map = new Dictionary<string, object>(other.map); }

        internal void Put(string key, object value) => map[key] = value;
        internal object Raw(string key) => map.TryGetValue(key, out var v) ? v : null;

        public bool ContainsKey(string key) => map.ContainsKey(key);
        public ICollection<string> KeySet() => map.Keys.ToList();

        /// <summary>The value as a Java object (strings and numbers wrapped).</summary>
        public Java.Lang.Object Get(string key)
        {
            var v = Raw(key);
            // Values that are not Java objects come back as a JavaString of their text. Numbers
            // and booleans therefore do not come back boxed as Integer or Boolean, as Android's
            // Bundle.get returns them.
            return v == null ? null : v as Java.Lang.Object ?? new Java.Lang.JavaString(Show(v));
        }

        public string GetString(string key) => Raw(key) as string;
        public void PutString(string key, string value) => map[key] = value;
        public bool GetBoolean(string key) => Raw(key) is bool b && b;
        public void PutBoolean(string key, bool value) => map[key] = value;

        internal static string Show(object v) => v switch
        {
            null => "null",
            string s => s,
            string[] a => "[" + string.Join(", ", a) + "]",
            System.Collections.IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]",
            bool b => b ? "true" : "false",
            _ => v.ToString(),
        };
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in plays an Android 10 device.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    /// <summary>External (shared) storage: DataDir/external.</summary>
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Android.Content.Context.ExternalRoot);


        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = Path.Combine(Android.Content.Context.ExternalRoot, type);
            // The directory is created here. Android only returns the File, and the caller must
            // create the directory itself.
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    /// <summary>The main looper is the host's UI queue (AndroidHost.InstallUiThread / RunPending).</summary>
    public sealed class Looper : Java.Lang.Object
    {
        private Looper() { }

        public static Looper MainLooper { get; } = new Looper();


        public bool IsCurrentThread => Thread.CurrentThread == AndroidHost.UiThread;
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MainLooper) { }
        /// <summary>
        /// The looper argument is ignored. Every post from any Handler goes to the host's UI queue.
        /// </summary>
        public Handler(Looper looper) { }

        public bool Post(Action action)
        {
            AndroidHost.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            AndroidHost.PostDelayed(action, delayMillis);
            return true;
        }
    }

    public sealed class Message : Java.Lang.Object
    {
    }

    public static class SystemClock
    {
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static long UptimeMillis() => clock.ElapsedMilliseconds;
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;
        public const int EffectClick = 0;
        public const int EffectDoubleClick = 1;
        public const int EffectTick = 2;
        public const int EffectHeavyClick = 5;

        private readonly string text;
        private VibrationEffect(string text) { this.text = text; }

        /// <summary>
        /// The duration and amplitude are not checked. Android throws IllegalArgumentException for
        /// a duration of zero or less, or for an amplitude outside 1 to 255 that is not
        /// DefaultAmplitude.
        /// </summary>
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude)
            => new VibrationEffect("one-shot " + milliseconds + "ms amplitude " + (amplitude == DefaultAmplitude ? "default" : amplitude.ToString()));

        public static VibrationEffect CreatePredefined(int effectId)
            => new VibrationEffect("predefined " + effectId switch
            {
                EffectClick => "click",
                EffectDoubleClick => "double-click",
                EffectTick => "tick",
                EffectHeavyClick => "heavy-click",
                _ => effectId.ToString(),
            });

        public override string ToString() => text;
    }

    /// <summary>The vibrator: every vibration is reported to the host ("vibrate").</summary>
    public class Vibrator : Java.Lang.Object
    {
        /// <summary>
        /// This is a fixed true, whatever the host machine has.
        /// </summary>
        public bool HasVibrator => true;
        public void Vibrate(VibrationEffect effect) => AndroidHost.Report("vibrate", effect?.ToString() ?? "");
        public void Cancel() { }
    }
}

namespace Android.Net
{
    /// <summary>android.net.Uri: scheme, authority, path, query and fragment of a URI string (kept as given).</summary>
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
            int colon = text.IndexOf(':');
            int firstSep = text.IndexOfAny(new[] { '/', '?', '#' });
            string rest = text;
            if (colon > 0 && (firstSep < 0 || colon < firstSep))
            {
                Scheme = text.Substring(0, colon);
                rest = text.Substring(colon + 1);
            }
            int hash = rest.IndexOf('#');
            if (hash >= 0) { EncodedFragment = rest.Substring(hash + 1); rest = rest.Substring(0, hash); }
            IsHierarchical = Scheme == null || rest.StartsWith("/", StringComparison.Ordinal);
            if (!IsHierarchical) { SchemeSpecificPart = rest; return; }
            int q = rest.IndexOf('?');
            if (q >= 0) { EncodedQuery = rest.Substring(q + 1); rest = rest.Substring(0, q); }
            if (rest.StartsWith("//", StringComparison.Ordinal))
            {
                rest = rest.Substring(2);
                int slash = rest.IndexOf('/');
                EncodedAuthority = slash < 0 ? rest : rest.Substring(0, slash);
                rest = slash < 0 ? "" : rest.Substring(slash);
            }
            EncodedPath = rest;
        }

        /// <summary>
        /// A null string throws ArgumentNullException here, where Android throws
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public static Uri FromFile(Java.IO.File file)
            => new Uri("file://" + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));

        public string Scheme { get; }
        public bool IsHierarchical { get; }
        public string SchemeSpecificPart { get; }
        public string EncodedAuthority { get; }
        public string EncodedPath { get; }
        public string EncodedQuery { get; }
        public string EncodedFragment { get; }

        public string Path => Decode(EncodedPath);
        public string Query => Decode(EncodedQuery);
        public string Fragment => Decode(EncodedFragment);

        public string Host
        {
            get
            {
                var a = EncodedAuthority;
                if (a == null) return null;
                int at = a.LastIndexOf('@');
                if (at >= 0) a = a.Substring(at + 1);
                int colon = a.LastIndexOf(':');
                if (colon >= 0 && !a.EndsWith("]", StringComparison.Ordinal)) a = a.Substring(0, colon);
                return Decode(a);
            }
        }

        public IList<string> PathSegments
            => (EncodedPath ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        private static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public Builder BuildUpon() => new Builder(this);

        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri other && other.text == text;
        public override int GetHashCode() => text.GetHashCode();

        public sealed class Builder : Java.Lang.Object
        {
            private readonly string baseText;
            private readonly StringBuilder query = new StringBuilder();
            private readonly string fragment;

            public Builder() { baseText = ""; }

            internal Builder(Uri from)
            {
                var t = from.text;
                int hash = t.IndexOf('#');
                if (hash >= 0) { fragment = t.Substring(hash); t = t.Substring(0, hash); }
                int q = t.IndexOf('?');
                if (q >= 0) { query.Append(t.Substring(q + 1)); t = t.Substring(0, q); }
                baseText = t;
            }

            public Builder AppendQueryParameter(string key, string value)
            {
                if (query.Length > 0) query.Append('&');
                query.Append(System.Uri.EscapeDataString(key)).Append('=').Append(System.Uri.EscapeDataString(value ?? ""));
                return this;
            }

            public Uri Build() => Parse(baseText + (query.Length > 0 ? "?" + query : "") + (fragment ?? ""));
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// IsConnected is a fixed true. Only a null ActiveNetworkInfo, when no non-loopback
        /// interface is up, shows being offline.
        /// </summary>
        public bool IsConnected => true;
    }

    /// <summary>Answers from the host machine's network interfaces.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                bool up = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
                    n.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback);
                return up ? new NetworkInfo() : null;
            }
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }
}

namespace Android.Systems
{
    public static class Os
    {
        public static void Symlink(string oldPath, string newPath) => File.CreateSymbolicLink(newPath, oldPath);
    }
}

namespace Android.Telephony
{
    public enum PhoneType { None = 0, Gsm = 1, Cdma = 2, Sip = 3 }

    /// <summary>The stand-in device is a phone (GSM).</summary>
    public class TelephonyManager : Java.Lang.Object
    {
        public PhoneType PhoneType => PhoneType.Gsm;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3 }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed device-like values. A new Android DisplayMetrics holds zeros until it is
        /// filled.
        /// </summary>
        public float Density { get; set; } = 2.625f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
    }

    /// <summary>The attributes of one element of a layout file.</summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>android.util.Log: written to the host's output ("log").</summary>
    public static class Log
    {
        /// <summary>
        /// Both methods return 0, where Android returns the number of bytes written.
        /// </summary>
        public static int Info(string tag, string msg) { AndroidHost.Report("log", "I/" + tag + ": " + msg); return 0; }
        public static int Error(string tag, string msg) { AndroidHost.Report("log", "E/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Text
{
    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public interface ISpanned : Java.Lang.ICharSequence { }

    /// <summary>Html.fromHtml: the text of the markup (styles are not kept here).</summary>
    public static class Html
    {
        /// <summary>
        /// The flags are ignored.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => new Spanned(source);

        private sealed class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string text;

            public Spanned(string html)
            {
                var s = System.Text.RegularExpressions.Regex.Replace(html ?? "", @"<\s*(br|/p|/div|/h\d|/li)\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                s = System.Text.RegularExpressions.Regex.Replace(s, "<[^>]*>", "");
                text = System.Net.WebUtility.HtmlDecode(s).Trim();
            }

            public override string ToString() => text;
        }
    }
}

namespace Android.Text.Method
{
    public class ScrollingMovementMethod : Java.Lang.Object { }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }

    /// <summary>A one-row cursor.</summary>
    internal sealed class Cursor : Java.Lang.Object, ICursor
    {
        private readonly string[] columns;
        private readonly object[] row;
        private int position = -1;

        public Cursor(string[] columns, object[] row) { this.columns = columns; this.row = row; }

        public int Count => 1;
        public bool MoveToFirst() { position = 0; return true; }
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        /// <summary>
        /// Reading before MoveToFirst throws InvalidOperationException here. Android throws
        /// CursorIndexOutOfBoundsException with the same message.
        /// </summary>
        public string GetString(int columnIndex) => position == 0 ? row[columnIndex]?.ToString() : throw new InvalidOperationException("Index " + position + " requested, with a size of 1");
        public void Close() { }
    }
}

namespace Android.Hardware.Camera2
{
    /// <summary>The stand-in device has no camera.</summary>
    public class CameraManager : Java.Lang.Object
    {
    }
}
