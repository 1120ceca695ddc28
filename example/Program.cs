// The start: plays the Android device for the app (on the Android stand-in in stubs/Android) and plays the page from
// standard input. It prints what the app does: scripts evaluated, URLs loaded, intents, dialogs, toasts, vibrations...
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Webkit;

static class Program
{
    static bool quit;
    static readonly ManualResetEventSlim settled = new ManualResetEventSlim();
    static Task call = Task.CompletedTask; // the page's last call to a JS interface

    static Activity Current => AndroidHost.CurrentActivity;

    static int Main(string[] args)
    {
        int at = Array.IndexOf(args, "--data");
        AndroidHost.DataDir = at >= 0 && at + 1 < args.Length ? args[at + 1] : Directory.CreateTempSubdirectory("zallelix-").FullName;
        AndroidHost.Output = (kind, text) =>
        {
            Console.WriteLine("[" + kind + "] " + text);
            if (kind == "task") AndroidHost.Post(() => Run("pause")); // moved to the background
        };
        AndroidHost.InstallUiThread();
        Console.WriteLine("[host] data folder " + AndroidHost.DataDir);

        var app = new ZALLELIX.Android.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        app.OnCreate();

        var launcher = AndroidHost.LauncherActivity() ?? throw new InvalidOperationException("no launcher activity");
        var main = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
        main.Component = launcher;
        AndroidHost.Launch(launcher, main);

        new Thread(ReadInput) { IsBackground = true }.Start();
        while (!quit)
        {
            bool returned = call.IsCompleted;
            bool idle = AndroidHost.RunPending(100) == 0 && AndroidHost.StartedActivities.IsEmpty;
            AndroidHost.FollowStarts();
            AndroidHost.CloseFinished();
            if (AndroidHost.Activities.Count == 0) quit = true;
            if (idle && returned) settled.Set(); // the next input line waits until the app has settled and the call has returned
        }
        AndroidHost.RunUntilIdle(1000); // replies still on their way
        foreach (var activity in AndroidHost.Activities.Reverse().ToList()) AndroidHost.Close(activity);
        app.OnTerminate();
        return 0;
    }

    static void ReadInput()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var command = line.Trim();
            if (command.Length == 0) continue;
            settled.Wait();
            settled.Reset();
            AndroidHost.Post(() => Run(command));
        }
        AndroidHost.Post(() => quit = true);
    }

    static void Run(string line)
    {
        var word = line.Split(' ', 2)[0];
        var rest = line.Length > word.Length ? line.Substring(word.Length).Trim() : "";
        try
        {
            switch (word)
            {
                case "url": // a page shown over the app's page (the login view) takes what the user does there
                    var view = WebView.All.LastOrDefault(w => !w.JavascriptInterfaces.ContainsKey("droid") && w.Context == Current && w.Visibility == Android.Views.ViewStates.Visible) ?? AndroidHost.PageView();
                    if (view.HostShouldOverride(rest)) Console.WriteLine("[host] taken by the app: " + rest);
                    else if (view.HostRequest(rest) == null) Console.WriteLine("[host] not intercepted: " + rest);
                    break;
                case "window":
                    AndroidHost.PageView().HostOpenWindow(rest);
                    break;
                case "call": // call <interface> <method> [argument]: the page calls another JS interface (e.g. Native)
                    var c = rest.Split(' ', 3);
                    var target = WebView.All.First(w => w.JavascriptInterfaces.ContainsKey(c[0]));
                    call = target.CallJavascriptInterface(c[0], c[1], c.Skip(2).ToArray())
                        .ContinueWith(t => Console.WriteLine("[host] call failed: " + t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
                    break;
                case "back":
                    Current?.PerformBack();
                    break;
                case "pause":
                    Current?.PerformPause();
                    Current?.PerformStop();
                    break;
                case "resume":
                    Current?.PerformRestart();
                    Current?.PerformStart();
                    Current?.PerformResume();
                    break;
                case "intent":
                    var parts = rest.Split(' ', 2);
                    AndroidHost.DeliverIntent(parts[0], parts.Length > 1 ? parts[1] : null);
                    break;
                case "result":
                    var r = rest.Split(' ', 2);
                    var data = r.Length > 1 && r[1] != "-" ? new Intent { Data = Android.Net.Uri.Parse(r[1]) } : null;
                    Current?.PerformActivityResult(int.Parse(r[0]), Result.Ok, data);
                    break;
                case "tap": // the user taps the row or button that shows this text: on the dialog on top, else on the screen
                    if (!AndroidHost.Tap(rest)) Console.WriteLine("[host] nothing to tap: " + rest);
                    break;
                case "keyboard": // keyboard <height in pixels>|hide: the soft keyboard shows or hides
                    AndroidHost.Keyboard(rest == "hide" ? 0 : int.Parse(rest));
                    break;
                case "button":
                    var dialog = Dialog.Showing.OfType<AlertDialog>().Last();
                    dialog.PerformButton(Enum.Parse<DialogButtonType>(rest, true));
                    break;
                case "quit":
                    quit = true;
                    break;
                default:
                    if (line.StartsWith("{") || line.StartsWith("["))
                    {
                        call = AndroidHost.PageView().CallJavascriptInterface("droid", "postMessage", line)
                            .ContinueWith(t => Console.WriteLine("[host] postMessage failed: " + t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
                    }
                    else Console.WriteLine("[host] unknown command: " + line);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("[host] " + word + " failed: " + e.Message);
        }
    }
}
