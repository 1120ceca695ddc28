// Stand-in for Android's android.view (View, ViewGroup, LayoutInflater, Window, events, menus), android.view.animation,
// android.view.inputmethod and android.animation (Mono.Android binding). No Android here: views are plain objects in a
// tree, layouts are built from the app's Resources/layout/*.xml, animations end after their duration on the UI queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.OS
{
    public interface IBinder { }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613 }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public enum Keycode { Unknown = 0, Back = 4, Enter = 66, Menu = 82 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0, Hidden = 1 }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512,
        LayoutFullscreen = 1024, Immersive = 2048, ImmersiveSticky = 4096, LightStatusBar = 8192,
    }

    [Flags]
    public enum WindowManagerFlags { Fullscreen = 1024, ForceNotFullscreen = 2048, KeepScreenOn = 128, DrawsSystemBarBackgrounds = unchecked((int)0x80000000), TranslucentStatus = 67108864 }

    public interface IViewParent { }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        int Size();
        IMenuItem GetItem(int index);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public int Size() => Items.Count;
        public IMenuItem GetItem(int index) => Items[index];
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; internal set; }
        public string TitleFormatted { get; internal set; }
    }

    /// <summary>Fills a menu from Resources/menu/*.xml (item ids and titles).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context context;
        public MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var doc = XDocument.Load(ResourceIndex.FilePath(menuRes, "menu"));
            foreach (var item in doc.Descendants("item"))
            {
                ((Menu)menu).Items.Add(new MenuItem
                {
                    ItemId = LayoutInflater.IdOf((string)item.Attribute(LayoutInflater.AndroidNs + "id")),
                    TitleFormatted = LayoutInflater.Text((string)item.Attribute(LayoutInflater.AndroidNs + "title")),
                });
            }
        }
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        private MotionEvent() { }

        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        private float x, y;
        public float GetX() => x;
        public float GetY() => y;

        public static MotionEvent Obtain(long downTime, long eventTime, int action, float x, float y, int metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = (MotionEventActions)action, x = x, y = y };

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => Obtain(downTime, eventTime, (int)action, x, y, metaState);

        /// <summary>
        /// Recycle does nothing in this stub, while Android returns the event to a shared pool so
        /// it must not be used afterwards.
        /// </summary>
        public void Recycle() { }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
        internal void DispatchGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            outMetrics.Density = m.Density;
            outMetrics.WidthPixels = m.WidthPixels;
            outMetrics.HeightPixels = m.HeightPixels;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>The window of an activity: its decor view (which holds the content view) and its flags.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context) { DecorView = new Android.Widget.FrameLayout(context); }

        public View DecorView { get; }
        public WindowManagerFlags Flags { get; private set; }
        public Color StatusBarColor { get; private set; }
        public string Background { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
        public void SetBackgroundDrawableResource(int resId) => Background = ResourceIndex.NameOf(resId);
    }

    [Flags]
    public enum SoftInput { AdjustResize = 16, AdjustPan = 32 }

    public class View : Java.Lang.Object, IViewParent
    {
        private ViewStates visibility = ViewStates.Visible;
        private IOnTouchListener touchListener;
        private IOnSystemUiVisibilityChangeListener uiListener;
        private StatusBarVisibility systemUiVisibility;

        public View(Context context) { Context = context; }
        /// <summary>
        /// The attribute set is ignored in this stub, so XML attributes beyond those LayoutInflater
        /// reads itself set nothing, unlike Android, where the view constructor applies them.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        /// <summary>
        /// This handle constructor leaves Context null in this stub, while Android's binding wraps
        /// an existing Java view that has a context.
        /// </summary>
        protected View(IntPtr handle, JniHandleOwnership transfer) { }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }

        public ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        public bool Enabled { get; set; } = true;
        public float Alpha { get; set; } = 1f;
        public float TranslationY { get; set; }
        public Drawable Background { get; set; }
        public Drawable Foreground { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        /// <summary>
        /// Every view returns the same token in this stub, even when it is not attached, while
        /// Android gives null for a view that is not attached to a window.
        /// </summary>
        public IBinder WindowToken => WindowTokenImpl.Instance;
        public int MinimumHeight { get; private set; }

        /// <summary>
        /// Width and Height come from the layout params, then the last measure, then the screen
        /// size in this stub, while Android reports the size set by its last layout pass.
        /// </summary>
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : MeasuredWidth > 0 ? MeasuredWidth : ScreenWidth;
        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : MeasuredHeight > 0 ? MeasuredHeight : ScreenHeight;
        /// <summary>
        /// Left and Top are always 0 in this stub, while Android gives the view's position inside
        /// its parent.
        /// </summary>
        public int Left => 0;
        public int Top => 0;
        public int Right => Width;
        public int Bottom => Height;
        public int MeasuredWidth { get; protected set; }
        public int MeasuredHeight { get; protected set; }
        private static int ScreenWidth => Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
        private static int ScreenHeight => Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;

        public StatusBarVisibility SystemUiVisibility
        {
            get => systemUiVisibility;
            set
            {
                systemUiVisibility = value;
                uiListener?.OnSystemUiVisibilityChange(value);
            }
        }

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        /// <summary>A tap on the view (the host or the app calls it): raises Click.</summary>
        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        /// <summary>
        /// SetForegroundGravity and SetLayerType do nothing in this stub, while Android changes how
        /// the view is drawn.
        /// </summary>
        public void SetForegroundGravity(GravityFlags gravity) { }
        public void SetLayerType(LayerType layerType, Paint paint) { }
        public void SetMinimumHeight(int minHeight) => MinimumHeight = minHeight;
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
        public void SetOnSystemUiVisibilityChangeListener(IOnSystemUiVisibilityChangeListener l) => uiListener = l;
        /// <summary>
        /// RequestLayout only posts a GlobalLayout callback in this stub, with no measure or layout
        /// pass as Android would run.
        /// </summary>
        public void RequestLayout() => AndroidHost.Post(() => ViewTreeObserver.DispatchGlobalLayout());
        public bool Post(Action action) { AndroidHost.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { AndroidHost.PostDelayed(action, delayMillis); return true; }

        /// <summary>The visible part of the window: the screen above the soft keyboard (AndroidHost.Keyboard).</summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect) => outRect.Set(0, 0, ScreenWidth, ScreenHeight - AndroidHost.KeyboardHeight);

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>
        /// The spec's mode is ignored in this stub, so an Unspecified spec still yields its size
        /// bits, while Android's default uses the suggested minimum size for that mode.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            MeasuredHeight = Math.Max(MinimumHeight, MeasureSpec.GetSize(heightMeasureSpec));
        }

        public void StartAnimation(Android.Views.Animations.Animation animation) => animation.Run(this);

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && touchListener != null && touchListener.OnTouch(this, e)) return true;
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // Any Up runs the click in this stub, even without a Down on this view and even when
            // the view is disabled, while Android clicks only a pressed, enabled, clickable view.
            if (e.ActionMasked == MotionEventActions.Up && Click != null) return PerformClick();
            return false;
        }

        public virtual bool DispatchKeyEvent(KeyEvent e) => false;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnSystemUiVisibilityChangeListener
        {
            void OnSystemUiVisibilityChange(StatusBarVisibility visibility);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000));
        }

        private sealed class WindowTokenImpl : Java.Lang.Object, IBinder
        {
            internal static readonly WindowTokenImpl Instance = new WindowTokenImpl();
        }

        public override string ToString()
        {
            var name = Id != -1 ? ResourceIndex.NameOf(Id) : null;
            return GetType().Name + (name != null ? "{id/" + name + "}" : "");
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int ChildCount => children.Count;
        /// <summary>
        /// The first visible child counts as focused in this stub, while Android returns the child
        /// that has or holds the focus.
        /// </summary>
        public View FocusedChild => children.FirstOrDefault(c => c.Visibility == ViewStates.Visible);

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);
        public void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, -1); }
        public void AddView(View child, int index, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, index); }
        public void AddView(View child, int width, int height) => AddView(child, new LayoutParams(width, height));

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null) throw new Java.Lang.Throwable("The specified child already has a parent. You must call removeView() on the child's parent first.");
            // An index past the end appends in this stub, while Android throws
            // IndexOutOfBoundsException.
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
            child.LayoutParameters ??= new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view)) view.Parent = null;
        }

        public void RemoveViewAt(int index)
        {
            var view = children[index];
            children.RemoveAt(index);
            view.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in children) c.Parent = null;
            children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in children)
            {
                var hit = c.FindViewTraversal(id);
                if (hit != null) return hit;
            }
            return null;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Every visible child is tried from the top, whatever the touch point, while Android
            // only offers the event to children under the touch.
            for (int i = children.Count - 1; i >= 0; i--)
                if (children[i].Visibility == ViewStates.Visible && children[i].DispatchTouchEvent(e)) return true;
            return base.DispatchTouchEvent(e);
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            // Each visible child is offered the key in turn in this stub, while Android sends it
            // along the focused path.
            foreach (var c in children.ToList())
                if (c.Visibility == ViewStates.Visible && c.DispatchKeyEvent(e)) return true;
            return false;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    /// <summary>Builds the views of a layout file (Resources/layout/&lt;name&gt;.xml): element names to view classes
    /// (Android short names, fully qualified stand-in or app classes), android:id to the app's Resource.Id values.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var doc = XDocument.Load(ResourceIndex.FilePath(resource, "layout"));
            var view = Build(doc.Root);
            // When not attaching, the root is ignored in this stub, while Android uses it to build
            // the layout params of the inflated view.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Build(XElement e)
        {
            if (e.Name.LocalName == "include")
            {
                var layout = (string)e.Attribute("layout");
                var included = Build(XDocument.Load(ResourceIndex.FilePath(ResourceIndex.IdOf("Layout", layout.Substring(layout.IndexOf('/') + 1)), "layout")).Root);
                var id = (string)e.Attribute(AndroidNs + "id");
                if (id != null) included.Id = IdOf(id);
                return included;
            }

            var attrs = new XmlAttributeSet(e);
            var type = ViewType(e.Name.LocalName, e.HasElements);
            View view = null;
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                view = ctor != null ? (View)ctor.Invoke(new object[] { Context, attrs }) : (View)Activator.CreateInstance(type, Context);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }

            view.LayoutParameters = new ViewGroup.LayoutParams(Size((string)e.Attribute(AndroidNs + "layout_width")), Size((string)e.Attribute(AndroidNs + "layout_height")));
            switch ((string)e.Attribute(AndroidNs + "visibility"))
            {
                case "gone": view.Visibility = ViewStates.Gone; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
            }
            var text = (string)e.Attribute(AndroidNs + "text");
            if (text != null && view is Android.Widget.TextView tv) tv.Text = Text(text);
            var idText = (string)e.Attribute(AndroidNs + "id");
            if (idText != null) view.Id = IdOf(idText);
            if ((string)e.Attribute(AndroidNs + "orientation") == "horizontal" && view is Android.Widget.LinearLayout ll) ll.Orientation = Android.Widget.Orientation.Horizontal;

            if (view is ViewGroup group)
                foreach (var child in e.Elements())
                    group.AddView(Build(child));
            return view;
        }

        private static Type ViewType(string name, bool hasChildren)
        {
            if (name.Contains('.'))
            {
                var t = AndroidHost.FindAppType(name);
                if (t != null && typeof(View).IsAssignableFrom(t)) return t;
            }
            else
            {
                foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                {
                    var t = typeof(View).Assembly.GetType(ns + name);
                    if (t != null && typeof(View).IsAssignableFrom(t)) return t;
                }
            }
            // a view class the stand-in does not have: a plain container or view in its place
            AndroidHost.Report("log", "W/LayoutInflater: no class for <" + name + ">, using " + (hasChildren ? "FrameLayout" : "View"));
            return hasChildren ? typeof(Android.Widget.FrameLayout) : typeof(View);
        }

        internal static int IdOf(string idText)
        {
            if (idText == null) return -1;
            var name = idText.Substring(idText.IndexOf('/') + 1);
            var id = ResourceIndex.IdOf("Id", name);
            return id == 0 ? -1 : id;
        }

        internal static string Text(string value)
        {
            if (value != null && value.StartsWith("@string/", StringComparison.Ordinal))
                return ResourceIndex.Value("string", value.Substring("@string/".Length)) ?? value;
            return value;
        }

        private static int Size(string value)
        {
            // A missing layout_width or layout_height becomes wrap_content in this stub, while
            // Android's inflater throws; sp values are also not scaled by font size here.
            if (value == null || value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            var digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            if (!float.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n)) return ViewGroup.LayoutParams.WrapContent;
            return value.EndsWith("dp", StringComparison.Ordinal) || value.EndsWith("dip", StringComparison.Ordinal)
                ? (int)(n * Android.Content.Res.Resources.System.DisplayMetrics.Density) : (int)n;
        }

        private sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            private readonly List<XAttribute> attributes;
            public XmlAttributeSet(XElement e) { attributes = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList(); }
            public int AttributeCount => attributes.Count;
            public string GetAttributeName(int index) => attributes[index].Name.LocalName;
            public string GetAttributeValue(int index) => attributes[index].Value;
            public string GetAttributeValue(string namespaceUri, string name) => (string)attributes.FirstOrDefault(a => a.Name == XName.Get(name, namespaceUri ?? ""));
        }
    }

    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener listener;
        private MotionEvent down;

        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }

        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    down = e;
                    return listener.OnDown(e);
                case MotionEventActions.Move:
                    // The distances are measured from the Down event in this stub, while Android
                    // passes the distance since the previous scroll call; OnFling, OnLongPress and
                    // OnShowPress are never called here.
                    return down != null && listener.OnScroll(down, e, down.GetX() - e.GetX(), down.GetY() - e.GetY());
                case MotionEventActions.Up:
                    // The tap slop is a fixed 8 pixels in this stub, while Android takes it from
                    // the device's view configuration.
                    var tap = down != null && Math.Abs(down.GetX() - e.GetX()) < 8 && Math.Abs(down.GetY() - e.GetY()) < 8;
                    down = null;
                    if (tap && listener.OnSingleTapUp(e))
                        return true;
                    if (tap && listener is SimpleOnGestureListener simple)
                        return simple.OnSingleTapConfirmed(e);
                    return false;
            }
            return false;
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is hidden in this stub and the result only reflects a non-null token, while
        /// Android asks the input method to hide the keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator { }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator { }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator { }

    /// <summary>A view animation: AnimationStart on the next UI turn, AnimationEnd after Duration.</summary>
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public IInterpolator Interpolator { get; set; }
        public bool FillAfter { get; set; }
        internal string ResourceName { get; set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        internal void Run(View view)
        {
            // No frames are computed in this stub and the interpolator is unused; only the start
            // and end events fire.
            AndroidHost.Post(() =>
            {
                AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
                AndroidHost.PostDelayed(() => { Apply(view); AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this)); }, Duration);
            });
        }

        internal virtual void Apply(View view) { }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { FromAlpha = fromAlpha; ToAlpha = toAlpha; }
        public float FromAlpha { get; }
        public float ToAlpha { get; }
        /// <summary>
        /// This stub sets Alpha only at the end and only with FillAfter, while Android's view
        /// animations change how the view is drawn, not its Alpha property.
        /// </summary>
        internal override void Apply(View view) { if (FillAfter) view.Alpha = ToAlpha; }
    }

    public static class AnimationUtils
    {
        /// <summary>An animation of Resources/anim/&lt;name&gt;.xml (its android:duration).</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            var doc = XDocument.Load(ResourceIndex.FilePath(id, "anim"));
            var duration = doc.Root.DescendantsAndSelf().Select(x => (string)x.Attribute(LayoutInflater.AndroidNs + "duration")).FirstOrDefault(d => d != null);
            long.TryParse(duration, out var ms);
            // The result is always a plain Animation carrying only the duration in this stub,
            // while Android builds the alpha, translate or set animation that the XML describes.
            return new Animation { Duration = ms, ResourceName = ResourceIndex.NameOf(id) };
        }
    }
}

namespace Android.Animation
{
    public class Animator : Java.Lang.Object
    {
        public long StartDelay { get; set; }
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel; // not raised: nothing cancels an animation here
        protected void RaiseEnd() => AnimationEnd?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Sets the property to its last value when the animation ends (StartDelay + Duration later on the UI queue).</summary>
    public class ObjectAnimator : Animator
    {
        private Java.Lang.Object target;
        private string propertyName;
        private float[] values;

        public long Duration { get; private set; } = 300;

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
            => new ObjectAnimator { target = target, propertyName = propertyName, values = values };

        public ObjectAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void Start()
        {
            // No values in between are set in this stub, only the last one when the delay and
            // duration have passed, while Android animates the property frame by frame.
            AndroidHost.PostDelayed(() =>
            {
                var prop = target.GetType().GetProperty(char.ToUpperInvariant(propertyName[0]) + propertyName.Substring(1));
                if (prop != null && values.Length > 0) prop.SetValue(target, values[values.Length - 1]);
                RaiseEnd();
            }, StartDelay + Duration);
        }
    }
}
