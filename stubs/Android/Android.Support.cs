// Stand-in for the Android Support libraries of Xamarin.Android (v4 app/content, v7 appcompat/recyclerview, design
// BottomSheetDialog, customtabs) and for Plugin.CurrentActivity. No Android here: fragments go into the views of their
// container, dialogs and custom tabs are reported to the host, FileProvider gives content:// URIs this stand-in opens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public Android.Views.View View { get; internal set; }
        public bool IsAdded { get; internal set; }
        public bool IsVisible => IsAdded && this.View != null && this.View.Visibility == ViewStates.Visible;
        public string Tag { get; internal set; }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
        public virtual void OnDestroyView() { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class FragmentActivity : Activity
    {
        private FragmentManager fragments;
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this);

        /// <summary>Back pops the fragment back stack first.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate()) base.OnBackPressed();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;
        internal readonly List<(string Name, List<Action> Undo)> BackStack = new List<(string, List<Action>)>();

        internal FragmentManager(Activity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);


        public bool PopBackStackImmediate()
        {
            if (BackStack.Count == 0) return false;
            var last = BackStack[BackStack.Count - 1];
            BackStack.RemoveAt(BackStack.Count - 1);
            foreach (var undo in Enumerable.Reverse(last.Undo)) undo();
            return true;
        }

        internal void Add(int containerViewId, Fragment fragment, string tag)
        {
            // A missing container throws a plain Throwable, where Android throws
            // IllegalArgumentException.
            var container = activity.FindViewById<ViewGroup>(containerViewId) ?? throw new Java.Lang.Throwable("No view found for id 0x" + containerViewId.ToString("x") + " for fragment " + fragment.GetType().Name);
            fragment.Activity = activity;
            fragment.Tag = tag;
            // Only OnCreateView and OnViewCreated run, with a null saved state. The attach and
            // create callbacks that Android calls before them are not called here.
            var view = fragment.OnCreateView(new LayoutInflater(activity), container, null);
            fragment.View = view;
            fragment.IsAdded = true;
            if (view != null)
            {
                container.AddView(view);
                fragment.OnViewCreated(view, null);
            }
        }

        internal void Remove(Fragment fragment)
        {
            if (!fragment.IsAdded) return;
            if (fragment.View?.Parent is ViewGroup parent) parent.RemoveView(fragment.View);
            fragment.OnDestroyView();
            fragment.View = null;
            fragment.IsAdded = false;
        }
    }

    /// <summary>Operations run on Commit, on the UI queue (as Android commits on the next turn).</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<(Action Do, Action Undo)> ops = new List<(Action, Action)>();
        private string backStackName;
        private bool addToBackStack;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add((() => manager.Add(containerViewId, fragment, tag), () => manager.Remove(fragment)));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            // A removal has no undo. Popping its back stack entry therefore does not add the
            // fragment back, as Android would.
            ops.Add((() => manager.Remove(fragment), null));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            backStackName = name;
            return this;
        }

        public int Commit()
        {
            AndroidHost.Post(() =>
            {
                foreach (var op in ops) op.Do();
                if (addToBackStack) manager.BackStack.Add((backStackName, ops.Where(o => o.Undo != null).Select(o => o.Undo).ToList()));
            });
            // This always returns 0. Android returns the back stack entry id when AddToBackStack
            // was called, and a negative number otherwise.
            return 0;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>A plain device: every permission is granted.</summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;

        public static Android.Graphics.Color GetColor(Context context, int id) => context.GetColor(id);
    }

    /// <summary>Gives content://&lt;authority&gt;/root/&lt;path&gt; URIs for files, for authorities the manifest declares.</summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var manifest = AndroidHost.Manifest;
            if (manifest != null)
            {
                XNamespace a = "http://schemas.android.com/apk/res/android";
                // Only the authority is checked, and only when a manifest is loaded. Android's
                // FileProvider also requires the file to lie under a root named in its paths XML,
                // and throws otherwise. Here any file maps under /root.
                var declared = manifest.Descendants("provider").SelectMany(p => ((string)p.Attribute(a + "authorities") ?? "").Split(';'));
                if (!declared.Contains(authority)) throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            }
            var path = file.CanonicalPath;
            return Android.Net.Uri.Parse("content://" + authority + "/root" + string.Join("/", path.Split('/').Select(Uri.EscapeDataString)));
        }
    }
}

namespace Android.Support.V4.View
{
    /// <summary>android.support.v4.view (the namespace is imported by the app; nothing of it is called).</summary>
    public static class ViewCompat { }
}

namespace Android.Support.V7.App
{
    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        private static int defaultNightMode = ModeNightFollowSystem;

        public static int DefaultNightMode
        {
            get => defaultNightMode;
            set => defaultNightMode = value;
        }

        private readonly Activity activity;
        internal AppCompatDelegate(Activity activity) { this.activity = activity; }

        public int LocalNightMode { get; private set; } = -100;

        /// <summary>A new night mode re-creates the activity, as AppCompat does.</summary>
        public void SetLocalNightMode(int mode)
        {
            if (LocalNightMode == mode) return;
            LocalNightMode = mode;
            AndroidHost.Report("theme", mode switch { ModeNightNo => "light", ModeNightYes => "dark", ModeNightFollowSystem => "follow system", _ => mode.ToString() });
            activity.Recreate();
        }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        private AppCompatDelegate appCompatDelegate;
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public AppCompatDelegate Delegate => appCompatDelegate ??= new AppCompatDelegate(this);
    }

    /// <summary>An alert: title, message and up to three buttons. The host presses a button with PerformButton.</summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler, Android.Widget.Button View)> buttons =
            new Dictionary<int, (string, EventHandler<DialogClickEventArgs>, Android.Widget.Button)>();

        protected AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }

        public Android.Widget.Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b.View : null;

        /// <summary>Host: a tap on a button (its handler runs, then the dialog closes).</summary>
        public void PerformButton(DialogButtonType which)
        {
            if (!buttons.TryGetValue((int)which, out var b)) throw new InvalidOperationException("the dialog has no " + which + " button");
            b.View.PerformClick();
        }

        protected override string Describe()
            => "\"" + Title + "\" " + Message + (buttons.Count > 0 ? " [" + string.Join(" | ", buttons.Select(b => ((DialogButtonType)b.Key).ToString().ToLowerInvariant() + ": " + b.Value.Text)) + "]" : "");

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private string title, message;
            private bool cancelable = true;
            private View view;
            private readonly Dictionary<int, (string, EventHandler<DialogClickEventArgs>)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) { this.context = context; }

            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetTitle(int titleId) { title = context.GetString(titleId); return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetMessage(int messageId) { message = context.GetString(messageId); return this; }
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[(int)DialogButtonType.Positive] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[(int)DialogButtonType.Negative] = (text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[(int)DialogButtonType.Neutral] = (text, handler); return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context) { Message = message };
                dialog.Title = title;
                dialog.SetCancelable(cancelable);
                if (view != null) dialog.SetContentView(view);
                foreach (var kv in buttons)
                {
                    var which = kv.Key;
                    var (text, handler) = kv.Value;
                    var button = new Android.Widget.Button(context) { Text = text };
                    button.Click += (s, e) =>
                    {
                        handler?.Invoke(dialog, new DialogClickEventArgs(which));
                        dialog.Dismiss();
                    };
                    dialog.buttons[which] = (text, handler, button);
                }
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        private Adapter adapter;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public LayoutManager CurrentLayoutManager { get; private set; }

        public Adapter GetAdapter() => adapter;

        /// <summary>Binds every item at once (there is no scrolling window here).</summary>
        public void SetAdapter(Adapter newAdapter)
        {
            if (adapter != null) adapter.Owner = null;
            adapter = newAdapter;
            if (adapter != null) adapter.Owner = this;
            Rebind();
        }

        /// <summary>
        /// The layout manager is only stored. No layout is computed from it.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) => CurrentLayoutManager = layout;

        internal void Rebind()
        {
            RemoveAllViews();
            if (adapter == null) return;
            for (int i = 0; i < adapter.ItemCount; i++)
            {
                // Each rebind creates a new holder for every item, and NotifyDataSetChanged
                // rebuilds everything at once. RecyclerView reuses holders and defers the work to
                // its next layout pass.
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                adapter.OnBindViewHolder(holder, i);
                if (holder.ItemView.Parent is ViewGroup p) p.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner { get; set; }
            public abstract int ItemCount { get; }
            public virtual int GetItemViewType(int position) => 0;
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public void NotifyDataSetChanged() => Owner?.Rebind();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }
}

namespace Android.Support.Design.Widget
{
    public class BottomSheetDialog : Dialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
    }
}

namespace Android.Support.CustomTabs
{
    public class CustomTabsSession : Java.Lang.Object { }

    public class CustomTabsActivityManager : Java.Lang.Object
    {
        public CustomTabsActivityManager(Activity activity) { Activity = activity; }
        public Activity Activity { get; }
        public CustomTabsSession Session { get; } = new CustomTabsSession();
    }

    public static class CustomTabsHelper
    {
        public const string ExtraCustomTabsKeepAlive = "android.support.customtabs.extra.KEEP_ALIVE";

        public static void AddKeepAliveExtra(Context context, Intent intent) => intent.PutExtra(ExtraCustomTabsKeepAlive, context.PackageName);
    }

    /// <summary>A custom tab: a VIEW intent with the tab's options, started for the URL.</summary>
    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent(Intent intent) { Intent = intent; }

        public Intent Intent { get; }

        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            context.StartActivity(Intent);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Intent intent = new Intent(Intent.ActionView);

            public Builder() { }
            public Builder(CustomTabsSession session) { intent.PutExtra("android.support.customtabs.extra.SESSION", session != null); }

            public Builder SetShowTitle(bool showTitle) { intent.PutExtra("android.support.customtabs.extra.TITLE_VISIBILITY", showTitle ? 1 : 0); return this; }
            public Builder SetToolbarColor(int color) { intent.PutExtra("android.support.customtabs.extra.TOOLBAR_COLOR", color); return this; }
            public Builder EnableUrlBarHiding() { intent.PutExtra("android.support.customtabs.extra.ENABLE_URLBAR_HIDING", true); return this; }
            /// <summary>
            /// The start and exit animation ids are ignored, and no extras are added for them.
            /// </summary>
            public Builder SetStartAnimations(Context context, int enterResId, int exitResId) => this;
            public Builder SetExitAnimations(Context context, int enterResId, int exitResId) => this;
            public CustomTabsIntent Build() => new CustomTabsIntent(intent);
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
    }

    /// <summary>Stand-in for the Plugin.CurrentActivity package: the activity in front, as the app sets it.</summary>
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImpl();

        private sealed class CurrentActivityImpl : ICurrentActivity
        {
            public Activity Activity { get; set; }
            /// <summary>
            /// The bundle is ignored and no lifecycle callbacks are registered. Activity therefore
            /// changes only when the app sets it, unlike the plugin, which follows the activities
            /// itself.
            /// </summary>
            public void Init(Activity activity, Bundle bundle) => Activity = activity;
        }
    }
}
