// Host side of the Android stand-in (no Android here; this is not part of Mono.Android): what the program that plays
// the device sets and drives. The data folder, the asset and resource folders, the one output hook that reports what
// the app did (dialogs, toasts, intents, loaded URLs, scripts...), the UI queue with its main looper, the
// activities the app asked to start, and what the user and other apps do (intents, taps, the soft keyboard).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.Runtime
{
    public static class AndroidHost
    {
        private static string dataDir;
        private static string appDir;

        /// <summary>Root of the app's storage: files/, cache/, shared_prefs/ and external/ (the SD card) live under it.</summary>
        public static string DataDir
        {
            get => dataDir ??= Path.Combine(Path.GetTempPath(), "android-standin-data");
            set => dataDir = value;
        }

        /// <summary>The app project folder that holds Assets/, Resources/ and Properties/AndroidManifest.xml.
        /// By default the first folder upwards from the working or program folder with a Properties/AndroidManifest.xml
        /// (looked for also in its sub folders one level down).</summary>
        public static string AppDir
        {
            get => appDir ??= FindAppDir();
            set => appDir = value;
        }

        public static string AssetsDir { get; set; }
        public static string ResourcesDir { get; set; }
        internal static string AssetsRoot => AssetsDir ?? Path.Combine(AppDir ?? ".", "Assets");
        internal static string ResourcesRoot => ResourcesDir ?? Path.Combine(AppDir ?? ".", "Resources");
        internal static string ManifestPath => Path.Combine(AppDir ?? ".", "Properties", "AndroidManifest.xml");

        /// <summary>The assembly with the app's generated Resource class (found by itself when not set).</summary>
        public static Assembly AppAssembly { get; set; }

        /// <summary>Everything the app shows or hands to the system: (kind, text). Kinds: load, script, intent, dialog,
        /// toast, vibrate, clipboard, page, log, ...</summary>
        public static Action<string, string> Output { get; set; }

        public static void Report(string kind, string text) => Output?.Invoke(kind, text);

        // ---- UI queue (main looper) ----

        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static Thread UiThread { get; private set; }

        /// <summary>Makes the calling thread the UI thread: the main looper runs here and async continuations come back
        /// to the UI queue.</summary>
        public static void InstallUiThread()
        {
            UiThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
        }

        public static void Post(Action action)
        {
            if (action != null) queue.Add(action);
        }

        public static void PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0) { Post(action); return; }
            Timer timer = null;
            timer = new Timer(_ => { timer.Dispose(); Post(action); }, null, delayMillis, Timeout.Infinite);
        }

        /// <summary>Runs what is queued on the UI thread; waits up to waitMillis for the first item.
        /// Returns how many ran. An exception from the app's code is reported ("crash") and the loop goes on.</summary>
        public static int RunPending(int waitMillis = 0)
        {
            int count = 0;
            Action action;
            if (!queue.TryTake(out action, waitMillis)) return 0;
            do
            {
                try { action(); }
                catch (Exception e) { Report("crash", e.ToString()); }
                count++;
            } while (queue.TryTake(out action));
            return count;
        }

        /// <summary>Pumps the UI queue until it stays empty for idleMillis.</summary>
        public static void RunUntilIdle(int idleMillis = 200)
        {
            while (RunPending(idleMillis) > 0) { }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => AndroidHost.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == UiThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    AndroidHost.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- activities the app starts ----

        /// <summary>One StartActivity/StartActivityForResult call: who asked, the intent, the request code (-1 when no result is wanted).</summary>
        public sealed class ActivityStart
        {
            public Activity From { get; internal set; }
            public Intent Intent { get; internal set; }
            public int RequestCode { get; internal set; }
        }

        public static readonly ConcurrentQueue<ActivityStart> StartedActivities = new ConcurrentQueue<ActivityStart>();

        internal static void ActivityStarted(Context from, Intent intent, int requestCode)
        {
            Report("intent", intent.Describe() + (requestCode >= 0 ? " requestCode=" + requestCode : ""));
            StartedActivities.Enqueue(new ActivityStart { From = from as Activity, Intent = intent, RequestCode = requestCode });
        }

        /// <summary>Makes an activity of the given class for an intent (the host then drives PerformCreate, PerformStart...).</summary>
        public static Activity CreateActivity(Type activityType, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent;
            return activity;
        }

        /// <summary>The activity class an intent names: its component, or else the app's activity (from the manifest) whose
        /// intent filter takes its action, data scheme/host and type. Null when no activity of the app takes it.</summary>
        public static Type ResolveActivity(Intent intent)
        {
            if (intent.Component != null) return intent.Component;
            var manifest = Manifest;
            if (manifest == null || intent.Action == null) return null;
            if (intent.Package != null && intent.Package != PackageName) return null;
            XNamespace a = "http://schemas.android.com/apk/res/android";
            foreach (var act in manifest.Descendants("activity"))
            {
                foreach (var filter in act.Elements("intent-filter"))
                {
                    if (!filter.Elements("action").Any(e => (string)e.Attribute(a + "name") == intent.Action)) continue;
                    var data = filter.Elements("data").ToList();
                    var schemes = data.Select(d => (string)d.Attribute(a + "scheme")).Where(v => v != null).ToList();
                    var hosts = data.Select(d => (string)d.Attribute(a + "host")).Where(v => v != null && v != "*").ToList();
                    var types = data.Select(d => (string)d.Attribute(a + "mimeType")).Where(v => v != null).ToList();
                    if (intent.Data == null ? schemes.Count > 0 && types.Count == 0 : !schemes.Contains(intent.Data.Scheme)) continue;
                    if (intent.Data != null && hosts.Count > 0 && !hosts.Contains(intent.Data.Host)) continue;
                    if (types.Count > 0 && (intent.Type == null || !types.Any(t => t == intent.Type || t.EndsWith("/*", StringComparison.Ordinal) && intent.Type.StartsWith(t.Substring(0, t.Length - 1), StringComparison.Ordinal)))) continue;
                    if (types.Count == 0 && intent.Type != null) continue;
                    var type = FindAppType((string)act.Attribute(a + "name"));
                    if (type != null) return type;
                }
            }
            return null;
        }

        /// <summary>The launcher activity: the manifest's MAIN/LAUNCHER activity, else the [Activity(MainLauncher = true)] class.</summary>
        public static Type LauncherActivity()
        {
            var type = ResolveActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher));
            if (type != null) return type;
            return AppTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        }

        internal static IEnumerable<Type> AppTypes()
        {
            var asm = ResourceIndex.AppAssemblyOrNull();
            var assemblies = asm != null ? new[] { asm } : AppDomain.CurrentDomain.GetAssemblies();
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types) yield return t;
            }
        }

        /// <summary>A class by its Java or .NET name ("ZALLELIX.Android.MainActivity", ".MainActivity", lower-case namespaces).</summary>
        internal static Type FindAppType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.StartsWith(".", StringComparison.Ordinal)) name = PackageName + name;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var hit = types.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
                if (hit != null) return hit;
            }
            return null;
        }

        // ---- the host's back stack ----

        private static readonly List<Activity> stack = new List<Activity>();

        /// <summary>The activities the host runs, the top one last. Used on the UI thread only.</summary>
        public static IReadOnlyList<Activity> Activities => stack;

        public static Activity CurrentActivity => stack.LastOrDefault();

        /// <summary>Creates, starts and resumes an activity on top of the stack; the one below is paused and stopped.</summary>
        public static void Launch(Type type, Intent intent)
        {
            Report("host", "start " + type.FullName);
            var previous = CurrentActivity;
            if (previous?.LifecycleState == "Resumed") previous.PerformPause();
            var activity = CreateActivity(type, intent);
            stack.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (previous?.LifecycleState == "Paused" && !previous.IsFinishing) previous.PerformStop();
        }

        /// <summary>Starts the activities the app asked for, when they are the app's own; other intents are only reported.</summary>
        public static void FollowStarts()
        {
            while (StartedActivities.TryDequeue(out var start))
            {
                if (start.RequestCode == -2)
                {
                    // re-created (theme change): a new instance replaces the old one
                    Close(start.From);
                    Launch(start.Intent.Component, start.Intent);
                    continue;
                }
                var type = ResolveActivity(start.Intent);
                if (type == null) continue;
                var existing = stack.LastOrDefault(a => a.GetType() == type);
                if (existing != null && IsSingle(type))
                {
                    while (CurrentActivity != existing) Close(CurrentActivity);
                    existing.PerformNewIntent(start.Intent);
                    if (existing.LifecycleState != "Resumed") { existing.PerformRestart(); existing.PerformStart(); existing.PerformResume(); }
                }
                else Launch(type, start.Intent);
            }
        }

        /// <summary>Closes the activities that called Finish; the one that comes back on top is resumed.</summary>
        public static void CloseFinished()
        {
            foreach (var activity in stack.Where(a => a.IsFinishing).ToList())
            {
                bool wasCurrent = activity == CurrentActivity;
                Close(activity);
                if (wasCurrent && CurrentActivity != null)
                {
                    CurrentActivity.PerformRestart();
                    CurrentActivity.PerformStart();
                    CurrentActivity.PerformResume();
                }
            }
        }

        /// <summary>Pauses, stops and destroys an activity and takes it off the stack.</summary>
        public static void Close(Activity activity)
        {
            if (activity.LifecycleState == "Resumed") activity.PerformPause();
            if (activity.LifecycleState == "Paused" || activity.LifecycleState == "Started") activity.PerformStop();
            if (!activity.IsDestroyed) activity.PerformDestroy();
            stack.Remove(activity);
            Report("host", "closed " + activity.GetType().FullName);
        }

        private static bool IsSingle(Type type)
        {
            XNamespace a = "http://schemas.android.com/apk/res/android";
            var mode = (string)Manifest?.Descendants("activity")
                .FirstOrDefault(e => (string)e.Attribute(a + "name") == type.FullName)?.Attribute(a + "launchMode");
            return mode == "singleTask" || mode == "singleTop" || mode == "singleInstance";
        }

        // ---- what the user and other apps do ----

        /// <summary>The WebView that carries the page's "droid" interface: the current activity's, else any.</summary>
        public static WebView PageView() => WebView.All.FirstOrDefault(w => w.JavascriptInterfaces.ContainsKey("droid") && w.Context == CurrentActivity)
                                            ?? WebView.All.FirstOrDefault(w => w.JavascriptInterfaces.ContainsKey("droid"));

        /// <summary>An intent from another app: a deep link, or with ACTION_SEND a file (the sending app names its type). The
        /// app's activity that takes it gets it: the current one when of that class, else a new one. False (and reported)
        /// when no activity of the app takes it.</summary>
        public static bool DeliverIntent(string action, string uri)
        {
            var intent = new Intent(action);
            var data = uri != null ? Android.Net.Uri.Parse(uri) : null;
            if (intent.Action == Intent.ActionSend)
                intent.SetType(MimeTypeMap.Singleton.GetMimeTypeFromExtension(MimeTypeMap.GetFileExtensionFromUrl(uri)) ?? "application/octet-stream").PutExtra(Intent.ExtraStream, data);
            else intent.Data = data;
            var type = ResolveActivity(intent);
            if (type == null) Report("host", "no activity of the app takes " + intent);
            else if (CurrentActivity?.GetType() == type) CurrentActivity.PerformNewIntent(intent);
            else Launch(type, intent);
            return type != null;
        }

        /// <summary>The user taps the row or button that shows this text, on the dialog on top, else on the screen; the tap
        /// goes to the first of it and its parents that takes clicks. Else the item of the current activity's options menu
        /// (built by OnCreateOptionsMenu) with this title goes to OnOptionsItemSelected. False when none does.</summary>
        public static bool Tap(string text)
        {
            var roots = Dialog.Showing.Select(d => d.ContentView).Reverse().Append(CurrentActivity?.Window.DecorView).Where(r => r != null);
            View tapped = roots.Select(r => Tree(r, true).OfType<TextView>().LastOrDefault(t => t.Text == text)).FirstOrDefault(t => t != null);
            while (tapped != null && !tapped.PerformClick()) tapped = tapped.Parent as View;
            var menu = new Menu();
            var item = tapped == null && CurrentActivity?.OnCreateOptionsMenu(menu) == true ? menu.Items.FirstOrDefault(i => i.TitleFormatted == text) : null;
            if (item != null) CurrentActivity.OnOptionsItemSelected(item);
            return tapped != null || item != null;
        }

        /// <summary>Height in pixels of the soft keyboard shown; 0 when hidden.</summary>
        internal static int KeyboardHeight { get; private set; }

        /// <summary>The soft keyboard shows (its height in pixels) or hides (0): the visible display frame ends above it and
        /// the current activity's window is laid out again, its views get the global layout event.</summary>
        public static void Keyboard(int height)
        {
            KeyboardHeight = height;
            foreach (var view in Tree(CurrentActivity.Window.DecorView, false)) view.ViewTreeObserver.DispatchGlobalLayout();
        }

        /// <summary>A view and the views under it; with shownOnly none that is hidden or under a hidden one.</summary>
        private static IEnumerable<View> Tree(View view, bool shownOnly)
        {
            if (shownOnly && view.Visibility != ViewStates.Visible) yield break;
            yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var child in Tree(group.GetChildAt(i), shownOnly)) yield return child;
        }

        // ---- manifest ----

        private static XDocument manifest;
        private static bool manifestRead;

        internal static XDocument Manifest
        {
            get
            {
                if (!manifestRead)
                {
                    manifestRead = true;
                    try { if (File.Exists(ManifestPath)) manifest = XDocument.Load(ManifestPath); } catch (Exception) { }
                }
                return manifest;
            }
        }

        public static string PackageName => (string)Manifest?.Root?.Attribute("package") ?? "com.example.app";

        internal static string VersionName
            => (string)Manifest?.Root?.Attribute((XNamespace)"http://schemas.android.com/apk/res/android" + "versionName") ?? "1.0";

        private static string FindAppDir()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "Properties", "AndroidManifest.xml"))) return dir.FullName;
                    try
                    {
                        foreach (var sub in dir.EnumerateDirectories())
                            if (File.Exists(Path.Combine(sub.FullName, "Properties", "AndroidManifest.xml"))) return sub.FullName;
                    }
                    catch (Exception) { }
                }
            }
            return null;
        }
    }

    /// <summary>The app's resources: ids from its generated Resource class, values from Resources/values*/ *.xml,
    /// layouts from Resources/layout/*.xml.</summary>
    internal static class ResourceIndex
    {
        private static readonly object sync = new object();
        private static Dictionary<int, (string Kind, string Name)> byId;
        private static Dictionary<string, int> byName;
        private static Dictionary<string, string> values;

        internal static Assembly AppAssemblyOrNull()
        {
            if (AndroidHost.AppAssembly != null) return AndroidHost.AppAssembly;
            if (Application.Context != null) return Application.Context.GetType().Assembly;
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetCustomAttributes<ResourceDesignerAttribute>().Any());
        }

        private static void Load()
        {
            lock (sync)
            {
                if (byId != null) return;
                var ids = new Dictionary<int, (string, string)>();
                var names = new Dictionary<string, int>();
                var asm = AppAssemblyOrNull();
                Type resource = null;
                if (asm != null)
                {
                    var designer = asm.GetCustomAttributes<ResourceDesignerAttribute>().FirstOrDefault();
                    resource = designer != null ? asm.GetType(designer.FullName) : null;
                    resource ??= asm.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
                }
                if (resource != null)
                {
                    foreach (var kind in resource.GetNestedTypes())
                    {
                        foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                        {
                            if (f.FieldType != typeof(int)) continue;
                            int id = (int)f.GetValue(null);
                            ids.TryAdd(id, (kind.Name, f.Name));
                            names[kind.Name + "/" + f.Name] = id;
                        }
                    }
                }
                byName = names;
                byId = ids;
            }
        }

        /// <summary>(kind, name) of an id: kind is the nested class name (String, Layout, Id, Color, Drawable...).</summary>
        public static (string Kind, string Name) Lookup(int id)
        {
            Load();
            if (byId.TryGetValue(id, out var hit)) return hit;
            throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public static int IdOf(string kind, string name)
        {
            Load();
            return byName.TryGetValue(kind + "/" + name, out var id) ? id : 0;
        }

        public static string NameOf(int id)
        {
            Load();
            return byId.TryGetValue(id, out var hit) ? hit.Name : null;
        }

        /// <summary>A value resource ("string/name", "color/name") from Resources/values/*.xml.</summary>
        public static string Value(string kind, string name)
        {
            lock (sync)
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    var dir = Path.Combine(AndroidHost.ResourcesRoot, "values");
                    if (Directory.Exists(dir))
                    {
                        foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                        {
                            foreach (var e in XDocument.Load(file).Root.Elements())
                            {
                                var n = (string)e.Attribute("name");
                                if (n == null) continue;
                                var k = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                                values[k + "/" + n] = k == "string" ? Unescape(string.Concat(e.Nodes())) : e.Value.Trim();
                            }
                        }
                    }
                }
                values.TryGetValue(kind + "/" + name, out var v);
                // a reference to another value: "@string/other", "@color/other"
                if (v != null && v.StartsWith("@", StringComparison.Ordinal) && v.Contains('/'))
                {
                    var parts = v.Substring(1).Split('/', 2);
                    return Value(parts[0], parts[1]);
                }
                return v;
            }
        }

        public static string String(int id)
        {
            var (kind, name) = Lookup(id);
            return Value("string", name) ?? throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x") + " (" + name + ")");
        }

        /// <summary>A resource file (layout/menu/anim/drawable) of an id: Resources/&lt;folder&gt;/&lt;name&gt;.xml.</summary>
        public static string FilePath(int id, string folder)
        {
            var (kind, name) = Lookup(id);
            var path = Path.Combine(AndroidHost.ResourcesRoot, folder, name + ".xml");
            if (!File.Exists(path))
            {
                // designer names keep the file's case; aapt lower-cases nothing, but look case-insensitively anyway
                var dir = Path.Combine(AndroidHost.ResourcesRoot, folder);
                var hit = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
                if (hit == null) throw new Android.Content.Res.Resources.NotFoundException("File res/" + folder + "/" + name + ".xml from resource ID #0x" + id.ToString("x"));
                path = hit;
            }
            return path;
        }

        private static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                }
                else sb.Append(s[i]);
            }
            return System.Net.WebUtility.HtmlDecode(sb.ToString());
        }
    }
}
