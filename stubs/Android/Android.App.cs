// Stand-in for Android's android.app (Activity, Application, Dialog, ActionBar, the [Activity]/[Application] attributes)
// of Mono.Android. No Android here: the host drives the lifecycle through the Perform* entry points; the base lifecycle
// methods dispatch the application's ActivityLifecycleCallbacks as Android's do; StartActivity goes to the host;
// permissions are granted (a plain device).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Imitates Android's application and activity classes for a host that drives the lifecycle.
    /// Each Perform* method runs the app's On* override, and most then record LifecycleState. The
    /// base On* methods pass the event to every lifecycle callback registered on the application.
    /// Activity starts, finishing, orientation changes, permission requests and shown dialogs are
    /// reported to AndroidHost rather than carried out by a system.
    /// </summary>
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    /// <summary>The application object. Application.Context is the one made (set by the constructor).</summary>
    public class Application : ContextWrapper
    {
        private static readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { Start(); }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Start(); }

        /// <summary>As Xamarin.Android's runtime does at start: HOME and SpecialFolder.Personal are the app's files folder,
        /// TMPDIR its cache folder. (.NET on Linux takes Personal from the XDG documents folder, so that is set too.)</summary>
        private void Start()
        {
            Context = this;
            var files = FilesDir.AbsolutePath;
            var config = Dir("config");
            System.IO.File.WriteAllText(System.IO.Path.Combine(config, "user-dirs.dirs"), "XDG_DOCUMENTS_DIR=\"" + files + "\"\n");
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            System.Environment.SetEnvironmentVariable("HOME", files);
            System.Environment.SetEnvironmentVariable("TMPDIR", CacheDir.AbsolutePath);
        }

        public static Context Context { get; private set; }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Add(callback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Remove(callback); }

        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] list;
            lock (callbacks) list = callbacks.ToArray();
            foreach (var c in list) call(c);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        protected ContextThemeWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Android.Widget.Toolbar toolbar) { Toolbar = toolbar; }
        internal Android.Widget.Toolbar Toolbar { get; }
        public string Title { get => Toolbar?.Title; set { if (Toolbar != null) Toolbar.Title = value; } }
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public bool HomeButtonEnabled { get; private set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) => HomeButtonEnabled = enabled;
    }

    /// <summary>An activity. The host calls the Perform* methods in lifecycle order; the app overrides the On* methods.</summary>
    public class Activity : ContextThemeWrapper
    {
        private Window window;
        private ScreenOrientation requestedOrientation = ScreenOrientation.Unspecified;

        public Activity() { }
        protected Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        /// <summary>Host side: where the activity is in its lifecycle (Created, Started, Resumed, Paused, Stopped, Destroyed).</summary>
        public string LifecycleState { get; private set; } = "Initialized";
        public Activity Parent => null;
        public Application Application => Android.App.Application.Context as Application;
        public Window Window => window ??= new Window(this);
        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        public ActionBar ActionBar { get; private set; }
        public string Title { get; set; }
        public string LocalClassName => GetType().Name;

        public ScreenOrientation RequestedOrientation
        {
            get => requestedOrientation;
            set
            {
                requestedOrientation = value;
                AndroidHost.Report("orientation", value.ToString());
            }
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public void SetContentView(View view)
        {
            var decor = (ViewGroup)Window.DecorView;
            decor.RemoveAllViews();
            if (view.Parent is ViewGroup parent) parent.RemoveView(view);
            decor.AddView(view);
        }

        public void SetContentView(int layoutResId) => SetContentView(LayoutInflater.Inflate(layoutResId, null, false));

        public void SetActionBar(Android.Widget.Toolbar toolbar) => ActionBar = toolbar == null ? null : new ActionBar(toolbar);

        /// <summary>Runs now on the UI thread, else queues it there.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Thread.CurrentThread == AndroidHost.UiThread) action();
            else AndroidHost.Post(action);
        }

        public override void StartActivity(Intent intent) => AndroidHost.ActivityStarted(this, intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.ActivityStarted(this, intent, requestCode);

        /// <summary>
        /// Here Finish only marks the activity and reports it, whereas Android would then take it
        /// through onPause, onStop and onDestroy; in this stub those steps come only from the
        /// host's Perform* calls.
        /// </summary>
        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            AndroidHost.Report("finish", GetType().FullName);
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            AndroidHost.Report("task", "moved to back");
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which sets the animations used for the next
        /// activity transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public ISharedPreferences GetPreferences(FileCreationMode mode) => GetSharedPreferences(LocalClassName, mode);

        /// <summary>A plain device grants what is asked: the result comes back on the UI queue.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every permission is granted without asking here, and CheckSelfPermission always
            // answers Granted, unlike Android, which prompts the user for dangerous permissions
            // and reports the real grant state.
            AndroidHost.Report("permission", string.Join(", ", permissions) + " granted");
            var results = permissions.Select(_ => Permission.Granted).ToArray();
            AndroidHost.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public Permission CheckSelfPermission(string permission) => Permission.Granted;

        public void Recreate()
        {
            AndroidHost.Report("recreate", GetType().FullName);
            AndroidHost.ActivityStarted(this, new Intent(this, GetType()) { Action = Intent?.Action, Data = Intent?.Data }, -2);
        }

        // ---- lifecycle, overridden by the app; the base ones dispatch the lifecycle callbacks ----

        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnRestart() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>The key goes to the views first; a back key they leave alone ends in OnBackPressed.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (Window.DecorView.DispatchKeyEvent(e)) return true;
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e) => Window.DecorView.DispatchTouchEvent(e) || OnTouchEvent(e);

        // ---- host entry points ----

        public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); LifecycleState = "Created"; }
        public void PerformStart() { OnStart(); LifecycleState = "Started"; }
        public void PerformResume() { OnResume(); LifecycleState = "Resumed"; }
        public void PerformPause() { OnPause(); LifecycleState = "Paused"; }
        public void PerformStop() { OnStop(); LifecycleState = "Stopped"; }
        public void PerformRestart() { OnRestart(); }
        public void PerformDestroy() { OnDestroy(); IsDestroyed = true; LifecycleState = "Destroyed"; }
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>The back key, pressed and released.</summary>
        public void PerformBack()
        {
            DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Back));
            DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
        }
    }

    /// <summary>A dialog window. Showing it reports it to the host ("dialog"); the host can find the ones showing.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private static readonly List<Dialog> showing = new List<Dialog>();

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public View ContentView { get; private set; }

        /// <summary>Host side: the dialogs on screen, newest last.</summary>
        public static IList<Dialog> Showing { get { lock (showing) return showing.ToList(); } }

        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// The flag is ignored in this stub, unlike Android, where it decides whether a touch
        /// outside the dialog cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetContentView(View view) => ContentView = view;
        public void SetTitle(string title) => Title = title;
        public string Title { get; protected set; }

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            lock (showing) showing.Add(this);
            AndroidHost.Report("dialog", Describe());
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (showing) showing.Remove(this);
        }

        /// <summary>
        /// Cancel only dismisses here, while Android's cancel also sends the cancel event to the
        /// dialog's cancel listener before dismissing.
        /// </summary>
        public void Cancel() => Dismiss();

        protected virtual string Describe() => GetType().Name + (Title != null ? " \"" + Title + "\"" : "") + (ContentView != null ? " " + ContentView : "");
    }
}
