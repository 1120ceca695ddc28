using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using global::Android.App;
using global::Android.Content;
using Android.Runtime;
using Android.Webkit;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALLELIX.Tests
{
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppHarness> { }

    /// <summary>
    /// Plays the device as the example host does: one app for the whole test run (data folder in a temp dir,
    /// MainApplication, the launcher activity, its starts followed to MainActivity), the UI queue pumped on its
    /// own thread. Tests post page messages to "droid" and read what the app reported.
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        static AppHarness instance;
        static readonly object sync = new object();
        const string Prefix = "window.postMessage(", Suffix = ", '*');";

        readonly List<(string Kind, string Text)> outputs = new List<(string, string)>();
        readonly Thread ui;
        volatile bool quit;

        public static AppHarness Instance { get { lock (sync) return instance ??= new AppHarness(); } }
        public Application App { get; private set; }
        public Activity Current => Thread.CurrentThread == ui ? AndroidHost.CurrentActivity : OnUi(() => AndroidHost.CurrentActivity);
        public string DataDir => AndroidHost.DataDir;

        public AppHarness() : this(null) { }

        AppHarness(string source, [CallerFilePath] string file = "")
        {
            lock (sync)
            {
                if (instance != null) { ui = instance.ui; outputs = instance.outputs; App = instance.App; return; }
                instance = this;
            }
            var dataDir = AndroidHost.DataDir = Directory.CreateTempSubdirectory("zallelix-tests-").FullName;
            AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(dataDir, true); } catch (Exception) { } };
            AndroidHost.AppDir ??= Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "002_ZALLELIXAndroid"));
            AndroidHost.Output = (kind, text) =>
            {
                lock (outputs) { outputs.Add((kind, text)); Monitor.PulseAll(outputs); }
                if (kind == "task") AndroidHost.Post(Pause);
            };
            var started = new ManualResetEventSlim();
            ui = new Thread(() =>
            {
                AndroidHost.InstallUiThread();
                App = new ZALLELIX.Android.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                App.OnCreate();
                var launcher = AndroidHost.LauncherActivity();
                var main = new Intent(global::Android.Content.Intent.ActionMain).AddCategory(global::Android.Content.Intent.CategoryLauncher);
                main.Component = launcher;
                AndroidHost.Launch(launcher, main);
                while (!quit)
                {
                    AndroidHost.RunPending(20);
                    AndroidHost.FollowStarts();
                    AndroidHost.CloseFinished();
                    if (!started.IsSet && Current is ZALLELIX.Android.MainActivity && PageView() != null) started.Set();
                }
            }) { IsBackground = true, Name = "ui" };
            ui.Start();
            Assert.True(started.Wait(30000), "MainActivity did not start");
            OnUi(() => { });
        }

        public void Dispose() { }

        // ---- driving ----

        /// <summary>Runs an action on the UI thread and waits for it.</summary>
        public T OnUi<T>(Func<T> func)
        {
            if (Thread.CurrentThread == ui) return func();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            AndroidHost.Post(() => { try { result = func(); } catch (Exception e) { error = e; } finally { done.Set(); } });
            Assert.True(done.Wait(30000), "UI thread did not answer");
            if (error != null) throw new Exception(error.Message, error);
            return result;
        }

        public void OnUi(Action action) => OnUi(() => { action(); return 0; });

        public WebView PageView() => AndroidHost.PageView();

        /// <summary>Index into the outputs; pass it to the Wait* calls to look only at what came after.</summary>
        public int Mark() { lock (outputs) return outputs.Count; }

        public List<(string Kind, string Text)> Outputs(int from = 0, string kind = null)
        {
            lock (outputs) return outputs.Skip(from).Where(o => kind == null || o.Kind == kind).ToList();
        }

        /// <summary>Waits for an output of the kind (after mark) that matches; null on time-out.</summary>
        public string WaitOutput(int mark, string kind, Func<string, bool> match = null, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (outputs)
            {
                for (int i = mark; ; i++)
                {
                    while (i >= outputs.Count)
                    {
                        var left = end - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero || !Monitor.Wait(outputs, left)) if (i >= outputs.Count) return null;
                    }
                    var (k, t) = outputs[i];
                    if (k == kind && (match == null || match(t))) return t;
                }
            }
        }

        /// <summary>The JSON the app posted to the page in a script, or null for other scripts.</summary>
        public static JObject Message(string script)
        {
            if (script == null || !script.StartsWith(Prefix) || !script.EndsWith(Suffix)) return null;
            try { return JObject.Parse(script.Substring(Prefix.Length, script.Length - Prefix.Length - Suffix.Length)); }
            catch (Exception) { return null; }
        }

        /// <summary>Waits for a message posted to the page (after mark) that matches; null on time-out.</summary>
        public JObject WaitMessage(int mark, Func<JObject, bool> match, int timeoutMs = 10000)
            => Message(WaitOutput(mark, "script", s => Message(s) is JObject m && match(m), timeoutMs));

        /// <summary>Posts a page message to "droid" and returns the reply with its id.</summary>
        public JObject Post(string json, int timeoutMs = 15000)
        {
            int mark = Mark();
            int id = (int)JObject.Parse(json)["id"];
            PostOnly(json);
            var reply = WaitMessage(mark, m => (string)m["type"] == "reply" && (int?)m["id"] == id, timeoutMs);
            Assert.True(reply != null, "no reply to " + json);
            return reply;
        }

        /// <summary>Posts a page message without waiting for a reply.</summary>
        public void PostOnly(string json)
        {
            var view = OnUi(PageView);
            view.CallJavascriptInterface("droid", "postMessage", json).Wait(30000);
        }

        /// <summary>The page navigates (true: the app took it) or, when not taken, loads it as a sub-resource.</summary>
        public (bool Taken, WebResourceResponse Response) Url(string address)
            => OnUi(() => PageView().HostShouldOverride(address) ? (true, (WebResourceResponse)null) : (false, PageView().HostRequest(address)));

        public bool OpenWindow(string address) => OnUi(() => PageView().HostOpenWindow(address));

        public void Back() => OnUi(() => Current?.PerformBack());

        public void Pause() => OnUi(() => { Current?.PerformPause(); Current?.PerformStop(); });

        public void Resume() => OnUi(() => { Current?.PerformRestart(); Current?.PerformStart(); Current?.PerformResume(); });

        /// <summary>An intent from another app (deep link, or a file with ACTION_SEND), as the host's "intent" command.</summary>
        public void Intent(string action, string uri) => Assert.True(OnUi(() => AndroidHost.DeliverIntent(action, uri)), "no activity of the app takes " + action + " " + uri);

        /// <summary>What a picker or camera returns to the current activity.</summary>
        public void Result(int requestCode, string uri, Result code = global::Android.App.Result.Ok)
            => OnUi(() => Current?.PerformActivityResult(requestCode, code, uri != null ? new Intent { Data = global::Android.Net.Uri.Parse(uri) } : null));

        /// <summary>Presses a button of the last alert dialog shown.</summary>
        public void Button(DialogButtonType button)
            => OnUi(() => Dialog.Showing.OfType<global::Android.Support.V7.App.AlertDialog>().Last().PerformButton(button));

        /// <summary>Waits until the UI queue has run everything queued before this call.</summary>
        public void Settle() => OnUi(() => { });
    }
}
