// Stand-in for Android's android.widget (TextView, Button, ImageView, layouts, ProgressBar, Switch, Toolbar, ViewAnimator,
// Toast) of Mono.Android. No Android here: widgets keep their state; toasts are reported to the host ("toast"); text is
// measured with SkiaSharp.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using SkiaSharp;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected LinearLayout(IntPtr handle, JniHandleOwnership transfer) : base(null) { }

        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public GravityFlags Gravity { get; private set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams l) { Weight = l.Weight; LeftMargin = l.LeftMargin; RightMargin = l.RightMargin; TopMargin = l.TopMargin; BottomMargin = l.BottomMargin; }
            }
            public float Weight { get; set; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Shows the views one at a time: the displayed child index moves with ShowNext/ShowPrevious.</summary>
    public class ViewAnimator : FrameLayout
    {
        public ViewAnimator(Context context) : base(context) { }
        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// These animations are kept but never played; Show switches visibility at once, whereas
        /// Android animates the change.
        /// </summary>
        public Android.Views.Animations.Animation InAnimation { get; set; }
        public Android.Views.Animations.Animation OutAnimation { get; set; }
        public int DisplayedChild { get; private set; }

        public void ShowNext() => Show(DisplayedChild + 1 >= ChildCount ? 0 : DisplayedChild + 1);
        public void ShowPrevious() => Show(DisplayedChild - 1 < 0 ? ChildCount - 1 : DisplayedChild - 1);

        private void Show(int index)
        {
            DisplayedChild = index;
            for (int i = 0; i < ChildCount; i++) GetChildAt(i).Visibility = i == index ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    public class ViewFlipper : ViewAnimator
    {
        public ViewFlipper(Context context) : base(context) { }
        public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A text label. Text set on a view with an id is reported to the host ("text").</summary>
    public class TextView : View
    {
        private string text = "";
        /// <summary>
        /// The default size is fixed in pixels whatever the display density, whereas Android's
        /// default text size scales with the device.
        /// </summary>
        private float textSizePx = 14 * 3f;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                if (old != text && Id != -1) AndroidHost.Report("text", (ResourceIndex.NameOf(Id) ?? Id.ToString()) + ": " + text);
            }
        }

        public Color CurrentTextColor { get; private set; } = Color.Black;
        public Typeface Typeface { get; set; } = Typeface.Default;
        public GravityFlags Gravity { get; set; }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public void SetText(string value, BufferType type) => Text = value;
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetTextColor(Color color) => CurrentTextColor = color;
        /// <summary>
        /// The style is ignored, whereas Android applies it, for example bold or italic, to the
        /// typeface.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf ?? Typeface.Default;

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var density = Android.Content.Res.Resources.System.DisplayMetrics.Density;
            // Every unit other than Px is multiplied by Density here, so Sp ignores the user's
            // font scale and Pt, In and Mm are not converted by physical size as Android does.
            textSizePx = unit == ComplexUnitType.Px ? size : size * density;
        }

        /// <summary>Wraps the text into the width given and measures it with the view's typeface and size.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            using var font = new SKFont(Typeface.SK, textSizePx);
            var width = View.MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? float.MaxValue : View.MeasureSpec.GetSize(widthMeasureSpec);
            int lines = 0;
            float widest = 0;
            foreach (var paragraph in text.Split('\n'))
            {
                var line = "";
                lines++;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && font.MeasureText(candidate) > width)
                    {
                        widest = Math.Max(widest, font.MeasureText(line));
                        lines++;
                        line = word;
                    }
                    else line = candidate;
                }
                widest = Math.Max(widest, font.MeasureText(line));
            }
            // The width is the widest line capped at the given size even in Exactly mode, and no
            // padding is added, whereas Android takes the exact size and includes padding.
            MeasuredWidth = (int)Math.Ceiling(Math.Min(widest, width));
            var height = (int)Math.Ceiling(lines * font.Spacing);
            MeasuredHeight = View.MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Exactly ? View.MeasureSpec.GetSize(heightMeasureSpec) : Math.Max(MinimumHeight, height);
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Drawable Drawable { get; private set; }
        public ColorFilter ColorFilter { get; private set; }
        public Android.Net.Uri ImageUri { get; private set; }

        public void SetImageResource(int resId) => Drawable = Context.GetDrawable(resId);
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        public void SetImageURI(Android.Net.Uri uri) => ImageUri = uri;
        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void SetScaleType(ScaleType scaleType) => CurrentScaleType = scaleType;
        public ScaleType CurrentScaleType { get; private set; }

        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string name;
            private ScaleType(string name) { this.name = name; }
            public static ScaleType Center { get; } = new ScaleType("CENTER");
            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");
            public override string ToString() => name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Indeterminate { get; set; } = true;
        public Android.Content.Res.ColorStateList IndeterminateTintList { get; set; }
        public Android.Content.Res.ColorStateList ProgressTintList { get; set; }
        public int Max { get; set; } = 100;
        public int Min { get; set; }
        /// <summary>
        /// The property stores any value and only SetProgress clamps here, whereas Android clamps
        /// the progress to the Min..Max range.
        /// </summary>
        public int Progress { get; set; }

        public void SetProgress(int progress, bool animate) => Progress = Math.Clamp(progress, Min, Max);
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }
        public Color TitleTextColor { get; private set; }
        public IMenu Menu { get; } = new Android.Views.Menu();

        /// <summary>
        /// Nothing in this stub raises the event, whereas Android raises it when the navigation
        /// button is tapped.
        /// </summary>
        public event EventHandler<NavigationClickEventArgs> NavigationOnClick;

        public void SetTitleTextColor(Color color) => TitleTextColor = color;
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View view) { View = view; }
            public View View { get; }
        }
    }

    /// <summary>A toast: shown means reported to the host ("toast").</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string text;
        private Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(text?.ToString());

        public void Show() => AndroidHost.Report("toast", text);
    }
}
