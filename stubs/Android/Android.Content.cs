// Stand-in for Android's android.content (Context, Intent, SharedPreferences, clipboard, ContentResolver), android.content.pm
// and android.content.res (Mono.Android binding). No Android here: storage lives under AndroidHost.DataDir, assets and
// resources are read from the app's folders, started intents go to the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768 }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
        ClearTop = 67108864,
        SingleTop = 536870912,
        NewTask = 268435456,
    }

    public enum DialogButtonType { Neutral = -3, Negative = -2, Positive = -1 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public class ActivityNotFoundException : Java.Lang.Throwable
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    /// <summary>The app's environment: storage folders, preferences, assets, resources, system services, activity starts.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string CameraService = "camera";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string TelephonyService = "phone";
        public const string VibratorService = "vibrator";
        public const string WindowService = "window";

        private static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) { }

        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;
        public virtual string PackageName => AndroidHost.PackageName;
        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instance;

        internal static string Dir(params string[] parts)
        {
            var path = Path.Combine(new[] { AndroidHost.DataDir }.Concat(parts).ToArray());
            Directory.CreateDirectory(path);
            return path;
        }

        internal static string ExternalRoot => Dir("external");

        public virtual Java.IO.File FilesDir => new Java.IO.File(Dir("files"));
        public virtual Java.IO.File CacheDir => new Java.IO.File(Dir("cache"));
        public virtual Java.IO.File ExternalCacheDir => new Java.IO.File(Dir("external", "Android", "data", PackageName, "cache"));

        public virtual Java.IO.File GetExternalFilesDir(string type)
            => new Java.IO.File(type == null ? Dir("external", "Android", "data", PackageName, "files") : Dir("external", "Android", "data", PackageName, "files", type));

        /// <summary>
        /// In this stub the mode is ignored and the file is JSON, unlike Android, which applies the
        /// mode and keeps shared preferences as XML.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (services.TryGetValue(name, out var service)) return service;
                switch (name)
                {
                    case CameraService: service = new Android.Hardware.Camera2.CameraManager(); break;
                    case ClipboardService: service = new ClipboardManager(); break;
                    case ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
                    case InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
                    case TelephonyService: service = new Android.Telephony.TelephonyManager(); break;
                    case VibratorService: service = new Vibrator(); break;
                    case WindowService: service = new Android.Views.WindowManagerImpl(); break;
                    case LayoutInflaterService: return new Android.Views.LayoutInflater(this);
                    default: return null;
                }
                services[name] = service;
                return service;
            }
        }

        /// <summary>Hands the intent to the host, which starts what it names (an activity of the app, or another app).</summary>
        public virtual void StartActivity(Intent intent) => AndroidHost.ActivityStarted(this, intent, -1);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        protected ContextWrapper() { }
        protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Context BaseContext { get; }
    }

    /// <summary>An intent: action, data, type, categories, flags, extras and the activity class it names.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraHtmlText = "android.intent.extra.HTML_TEXT";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly List<string> categories = new List<string>();
        private Bundle extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Type = other.Type; Flags = other.Flags; Component = other.Component; Package = other.Package;
            categories.AddRange(other.categories);
            if (other.extras != null) extras = new Bundle(other.extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Scheme => Data?.Scheme;
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public string Package { get; private set; }
        /// <summary>The activity class the intent names (Intent(Context, Type)).</summary>
        public Type Component { get; set; }
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        private Bundle Put(string name, object value)
        {
            extras ??= new Bundle();
            extras.Put(name, value);
            return extras;
        }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }

        public Intent PutExtra(string name, string value) { Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { Put(name, value); return this; }
        public Intent PutExtra(string name, Java.Lang.ICharSequence value) { Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable[] value) { Put(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Put(name, value); return this; }
        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) { Put(name, value?.ToList()); return this; }

        public bool HasExtra(string name) => extras != null && extras.ContainsKey(name);
        public string GetStringExtra(string name) => extras?.Raw(name) as string;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras?.Raw(name) is bool b ? b : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => extras?.Raw(name) as Java.Lang.Object;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title) => CreateChooser(target, title?.ToString());

        /// <summary>One line for the host's log: action, data, type, component, flags, categories, extras.</summary>
        public string Describe()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add(Action);
            if (Component != null) parts.Add("component=" + Component.FullName);
            if (Data != null) parts.Add("data=" + Data);
            if (Type != null) parts.Add("type=" + Type);
            if (Package != null) parts.Add("package=" + Package);
            if (Flags != 0) parts.Add("flags=" + Flags);
            if (categories.Count > 0) parts.Add("categories=" + string.Join(",", categories));
            if (extras != null)
                foreach (var key in extras.KeySet())
                    parts.Add(key + "=" + Bundle.Show(extras.Raw(key)));
            return string.Join(" ", parts);
        }

        public override string ToString() => "Intent { " + Describe() + " }";
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        IDictionary<string, object> All { get; }
    }

    public interface ISharedPreferencesEditor
    {
        void Apply();
        bool Commit();
        ISharedPreferencesEditor Clear();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>Shared preferences kept as one small JSON file per name under DataDir/shared_prefs.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        private readonly string path;
        private readonly Dictionary<string, object> map;

        private SharedPreferences(string path)
        {
            this.path = path;
            map = new Dictionary<string, object>();
            if (File.Exists(path))
            {
                using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(path));
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    switch (p.Value.ValueKind)
                    {
                        case System.Text.Json.JsonValueKind.True: map[p.Name] = true; break;
                        case System.Text.Json.JsonValueKind.False: map[p.Name] = false; break;
                        case System.Text.Json.JsonValueKind.Number:
                            map[p.Name] = p.Value.TryGetInt32(out var i) ? i : (object)p.Value.GetInt64(); break;
                        case System.Text.Json.JsonValueKind.String: map[p.Name] = p.Value.GetString(); break;
                    }
                }
            }
        }

        internal static SharedPreferences Get(string name)
        {
            var path = Path.Combine(Context.Dir("shared_prefs"), name + ".json");
            lock (open)
            {
                if (!open.TryGetValue(path, out var prefs)) open[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        private object Raw(string key) { lock (map) return map.TryGetValue(key, out var v) ? v : null; }

        public IDictionary<string, object> All { get { lock (map) return new Dictionary<string, object>(map); } }
        public bool Contains(string key) { lock (map) return map.ContainsKey(key); }
        public ISharedPreferencesEditor Edit() => new Editor(this);
        public bool GetBoolean(string key, bool defValue) => Raw(key) is bool b ? b : defValue;
        /// <summary>
        /// A stored value of another type gives defValue here, where Android throws
        /// ClassCastException. GetLong also accepts an int, because reloading the JSON turns any
        /// number that fits in 32 bits, such as a long 5, into an int.
        /// </summary>
        public int GetInt(string key, int defValue) => Raw(key) is int i ? i : defValue;
        public long GetLong(string key, long defValue) => Raw(key) switch { long l => l, int i => i, _ => defValue };
        public string GetString(string key, string defValue) => Raw(key) is string s ? s : defValue;

        private void Save()
        {
            string json;
            lock (map) json = System.Text.Json.JsonSerializer.Serialize(map);
            File.WriteAllText(path, json);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences prefs;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            private readonly HashSet<string> removed = new HashSet<string>();
            private bool clear;

            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            private ISharedPreferencesEditor Set(string key, object value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Set(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Set(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Set(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Set(key, value);
            public ISharedPreferencesEditor Remove(string key) { removed.Add(key); return this; }
            public ISharedPreferencesEditor Clear() { clear = true; return this; }

            public bool Commit()
            {
                lock (prefs.map)
                {
                    if (clear) prefs.map.Clear();
                    // Removals are applied before all puts, so calling Put and then Remove on one
                    // key leaves the value stored here, whereas in Android the last call on a key
                    // wins.
                    foreach (var key in removed) prefs.map.Remove(key);
                    foreach (var kv in changes)
                    {
                        if (kv.Value == null) prefs.map.Remove(kv.Key);
                        else prefs.map[kv.Key] = kv.Value;
                    }
                }
                prefs.Save();
                return true;
            }

            /// <summary>
            /// Apply writes the file at once on the calling thread in this stub, while Android's
            /// apply updates memory at once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }

    public class ClipData : Java.Lang.Object
    {
        private ClipData(string label, string text) { Label = label; Text = text; }
        public string Label { get; }
        public string Text { get; }
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
        public override string ToString() => Text;
    }

    /// <summary>The clipboard: what is put there is reported to the host ("clipboard").</summary>
    public class ClipboardManager : Java.Lang.Object
    {
        private ClipData clip;

        public ClipData PrimaryClip
        {
            get => clip;
            set
            {
                clip = value;
                AndroidHost.Report("clipboard", value?.Text ?? "");
            }
        }

    }

    public class ContentValues : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void Put(string key, string value) => values[key] = value;
        public int Size() => values.Count;
    }

    /// <summary>Opens content the app has URIs for: file:// and the content:// URIs this stand-in's FileProvider and
    /// MediaStore give out (content://authority/root/&lt;absolute path&gt;).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        internal static string PathOf(Android.Net.Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            switch (uri.Scheme)
            {
                case "file":
                    return uri.Path;
                case "content":
                    var segments = uri.PathSegments;
                    if (segments.Count > 0 && segments[0] == "root") return "/" + string.Join("/", segments.Skip(1));
                    throw new Java.IO.FileNotFoundException("No content provider: " + uri);
                default:
                    throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var path = PathOf(uri);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(path + " (No such file or directory)");
            return File.OpenRead(path);
        }

        /// <summary>A new row in a media collection: an empty image file under external Pictures.</summary>
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            // The url and values are ignored in this stub. Every insert makes an empty .jpg under
            // external Pictures, named by the current time to the millisecond, whereas Android
            // hands both to the provider of the url.
            var dir = Context.Dir("external", "Pictures");
            var path = Path.Combine(dir, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg");
            File.WriteAllBytes(path, Array.Empty<byte>());
            return Android.Net.Uri.Parse("content://media/root" + path);
        }

        /// <summary>
        /// In this stub, where and selectionArgs are ignored, unlike Android, which passes them to
        /// the provider. The file behind the URI is deleted, giving 1, or 0 if the file is missing
        /// or the URI maps to no path.
        /// </summary>
        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            try
            {
                var path = PathOf(url);
                if (!File.Exists(path)) return 0;
                File.Delete(path);
                return 1;
            }
            catch (Java.IO.FileNotFoundException) { return 0; }
        }

        /// <summary>The OpenableColumns of one URI: _display_name and _size.</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // Projection, selection and sort order are ignored in this stub. The cursor always has
            // the _display_name and _size columns in one row, where Android returns the columns
            // asked for.
            string path;
            try { path = PathOf(uri); } catch (Java.IO.FileNotFoundException) { return null; }
            if (!File.Exists(path)) return null;
            return new Android.Database.Cursor(new[] { "_display_name", "_size" }, new object[] { Path.GetFileName(path), new FileInfo(path).Length });
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public override string ToString() => "ResolveInfo{host}";
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known in this stub, so any other name throws
            // NameNotFoundException, even one Android would find installed.
            if (packageName != AndroidHost.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = AndroidHost.VersionName };
        }

        /// <summary>The host takes every intent (it records it), so one handler answers.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo> { new ResolveInfo() };

        public class NameNotFoundException : Java.Lang.Throwable
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public enum Access { Unknown = 0, Random = 1, Streaming = 2, Buffer = 3 }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    /// <summary>The app's assets, read from the assets folder the host sets (by default the app's Assets/).</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        internal static string PathOf(string fileName) => Path.Combine(AndroidHost.AssetsRoot, fileName.TrimStart('/'));

        public Stream Open(string fileName) => Open(fileName, Access.Streaming);

        public Stream Open(string fileName, Access accessMode)
        {
            var path = PathOf(fileName);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }

        public string[] List(string path)
        {
            var dir = PathOf(path);
            return Directory.Exists(dir) ? Directory.EnumerateFileSystemEntries(dir).Select(Path.GetFileName).ToArray() : Array.Empty<string>();
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public int UiMode { get; set; } = 0x11; // normal type, night no
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        public int[][] States { get; }
        public int[] Colors { get; }
    }

    /// <summary>Strings, colours and drawables of the app's Resources/ folder, by the ids of its Resource class.</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public static Resources System => Instance;

        public Configuration Configuration { get; } = new Configuration();
        /// <summary>
        /// These are fixed values in this stub (density 2.625, 1080 by 2340 pixels), and
        /// Configuration is always portrait with uiMode 0x11, where Android reports the device's
        /// current ones.
        /// </summary>
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { Density = 2.625f, WidthPixels = 1080, HeightPixels = 2340 };

        public string GetString(int id) => ResourceIndex.String(id);
        /// <summary>
        /// The Java-style format goes through ToNet, so "%1$s has %2$d" becomes "{0} has {1}".
        /// Width, flags and precision are dropped, so "%.2f" of 3.14159 prints 3.14159 here, where
        /// Android's String.format gives 3.14.
        /// </summary>
        public string GetString(int id, params object[] formatArgs) => string.Format(Java.Lang.Formats.ToNet(ResourceIndex.String(id)), formatArgs);
        public string GetText(int id) => ResourceIndex.String(id);

        public Android.Graphics.Color GetColor(int id)
        {
            if (id == Android.Resource.Color.Transparent) return Android.Graphics.Color.Transparent;
            var (kind, name) = ResourceIndex.Lookup(id);
            var value = ResourceIndex.Value("color", name) ?? throw new NotFoundException("Color resource ID #0x" + id.ToString("x") + " (" + name + ")");
            return Android.Graphics.Color.ParseColor(value);
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            if (id == Android.Resource.Color.Transparent) return new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
            var (kind, name) = ResourceIndex.Lookup(id);
            return new Android.Graphics.Drawables.Drawable { ResourceName = kind.ToLowerInvariant() + "/" + name };
        }


        public class NotFoundException : Java.Lang.Throwable
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Java.Lang
{
    public interface ICharSequence { }

    internal static class Formats
    {
        /// <summary>"%1$s %d" style format to "{0} {0}" style (enough for resource strings).</summary>
        internal static string ToNet(string format)
        {
            int next = 0;
            return System.Text.RegularExpressions.Regex.Replace(format.Replace("{", "{{").Replace("}", "}}"), @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?[sdfxXc]",
                m => "{" + (m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++) + "}");
        }
    }
}
