// Stand-in for Mono.Android's Android.Widget: text, buttons, images, layouts, progress bars,
// spinners with their adapters, and toasts (printed by the phone).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum LayoutRules { AlignParentRight = 11, AlignParentBottom = 12, CenterHorizontal = 14 }
    public enum ToastLength { Long = 1 }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        Java.Lang.ICharSequence text = new Java.Lang.String("");
        public Java.Lang.ICharSequence TextFormatted { get => text; set => text = value ?? new Java.Lang.String(""); }
        public string Text { get => text.ToString(); set => text = new Java.Lang.String(value); }
        public Color? TextColor { get; private set; }
        public Typeface Typeface { get; set; }
        public PaintFlags PaintFlags { get; set; }

        public void SetTextColor(Color color) => TextColor = color;
        /// <summary>
        /// Size and unit are ignored in this stub, unlike Android's TextView, which changes its
        /// text size.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { }
        /// <summary>
        /// The style argument is dropped here; Android's TextView applies it, for example as bold
        /// or italic.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

        internal override void Apply(AttributeSet a)
        {
            base.Apply(a);
            if (a.Get("text") != null) Text = Phone.Res.Resolve(a.Get("text"));
        }

        public override string Describe() =>
            "\"" + Text.Replace("\n", "\\n") + "\"" + (TextColor is Color c ? " " + c : "")
            + (PaintFlags.HasFlag(PaintFlags.UnderlineText) ? " underlined" : "")
            + string.Concat((text as Android.Text.SpannedText)?.Spans.Where(x => x.What is Android.Text.Style.ForegroundColorSpan)
                .Select(x => " " + ((Android.Text.Style.ForegroundColorSpan)x.What).ForegroundColor + "=\"" + Text[x.Start..x.End].Replace("\n", "\\n") + "\"") ?? new string[0]);
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        /// <summary>
        /// Does nothing in this stub; Android's EditText selects all of its text when it gains
        /// focus.
        /// </summary>
        public void SetSelectAllOnFocus(bool selectAllOnFocus) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }

        /// <summary>A tap flips the state, then the click handlers run.</summary>
        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }

        public override string Describe() => base.Describe() + (Checked ? " on" : " off");
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Drawable { get; private set; }
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public override string Describe() => Drawable == null ? "" : "[" + Drawable + "]";
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public Orientation Orientation { get; set; }
        public void SetGravity(GravityFlags gravity) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public List<LayoutRules> Rules { get; } = new();
            public void AddRule(LayoutRules verb) => Rules.Add(verb);
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; private set; }
        public Drawable IndeterminateDrawable { get; } = new("progress_indeterminate");

        /// <summary>
        /// The animate flag is ignored, and the value is stored even while Indeterminate is set,
        /// where Android's ProgressBar leaves its progress unchanged.
        /// </summary>
        public void SetProgress(int progress, bool animate) => Progress = Math.Clamp(progress, 0, Max);

        public override string Describe() => Indeterminate ? "..." : Progress + "/" + Max;
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface ISpinnerAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        /// <summary>
        /// Does nothing here; on Android this makes the attached views redraw from the adapter's
        /// data.
        /// </summary>
        public void NotifyDataSetChanged() { }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemSelectedEventArgs : EventArgs
        {
            public int Position { get; }
            public ItemSelectedEventArgs(int position) { Position = position; }
        }
    }

    /// <summary>Shows its choices as rows made by its adapter; choosing one raises ItemSelected.</summary>
    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context, null) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ISpinnerAdapter Adapter { get; set; }
        /// <summary>
        /// Starts at 0 even with no adapter, where Android's AdapterView reports -1
        /// (INVALID_POSITION) until an item is selected.
        /// </summary>
        public int SelectedItemPosition { get; private set; }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public void SetPopupBackgroundDrawable(Drawable background) { }

        public void SetSelection(int position)
        {
            // The handler runs at once, and only for an in-range change; Android's Spinner reports
            // the choice after its next layout, and also reports the first position once an
            // adapter with items is set.
            if (position == SelectedItemPosition || Adapter == null || position < 0 || position >= Adapter.Count) return;
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }

        /// <summary>The rows the open spinner shows, made fresh by the adapter.</summary>
        public IEnumerable<View> Rows() =>
            Enumerable.Range(0, Adapter?.Count ?? 0).Select(i => Adapter.GetView(i, null, this)).ToList();

        public override string Describe() => "selected=" + SelectedItemPosition;
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }

        /// <summary>
        /// Duration is ignored; Show prints the text once instead of showing it for a time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new(context.GetString(resId));

        public void Show()
        {
            // Any thread but the main one throws here; Android throws only on a thread without a
            // prepared Looper.
            if (!Phone.Main.IsMainThread)
                throw new Java.Lang.RuntimeException("Can't toast on a thread that has not called Looper.prepare()");
            Phone.Print("toast", text.Replace("\n", "\\n"));
        }
    }
}
