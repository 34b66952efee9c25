// Stand-in for Mono.Android's Android.Views: views as objects (id, text, colour, visibility,
// alpha, children, click and long-click), layout and menu inflation from the app's XML,
// windows and the window manager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using StandIn;

namespace Android.Views
{
    /// <summary>
    /// Views are plain objects with no drawing or measuring: sizes come from layout parameters,
    /// several setters keep nothing, and focus, inflation and window calls do less than Android's,
    /// as noted below.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Left = 3, Center = 17 }

    public enum FocusSearchDirection { Up = 33 }

    [Flags] public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2 }

    public enum WindowManagerTypes { Phone = 2002 }

    [Flags] public enum WindowManagerFlags { Fullscreen = 1024 }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
        public void DispatchOnGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public float Alpha { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool Clickable { get; set; }
        /// <summary>Only sizes that need no measuring: match_parent (the parent's, or the
        /// window's) and exact sizes; anything else is 0.</summary>
        public virtual int Width => LayoutParameters?.Width switch
        {
            ViewGroup.LayoutParams.MatchParent => ParentView?.Width ?? Phone.Info.Display.Width,
            int w when w > 0 => w,
            _ => 0
        };
        public virtual int Height => LayoutParameters?.Height switch
        {
            ViewGroup.LayoutParams.MatchParent => ParentView?.Height ?? Phone.WindowHeight,
            int h when h > 0 => h,
            _ => 0
        };
        public int MeasuredWidth => Width;
        public ViewGroup ParentView { get; internal set; }
        public ViewTreeObserver ViewTreeObserver { get; } = new();
        /// <summary>
        /// Always null, even for an attached view; Android gives the window's token once the view
        /// is attached.
        /// </summary>
        public Android.OS.IBinder WindowToken => null;
        public bool IsFocused { get; private set; }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public class FocusChangeEventArgs : EventArgs
        {
            public bool HasFocus { get; }
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
        }

        public interface IOnCreateContextMenuListener
        {
            void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
        }

        public interface IOnFocusChangeListener { }

        internal IOnCreateContextMenuListener ContextMenuListener;
        public void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l) => ContextMenuListener = l;

        /// <summary>
        /// The background and padding setters keep nothing.
        /// </summary>
        public void SetBackgroundColor(Color color) { }
        public void SetBackgroundResource(int resid) { }
        public void SetPadding(int left, int top, int right, int bottom) { }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => id == 0 ? null : Descendants().FirstOrDefault(v => v.Id == id);

        /// <summary>This view, then its children depth first.</summary>
        public virtual IEnumerable<View> Descendants() { yield return this; }

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>A long press: the context menu.</summary>
        public bool PerformLongClick()
        {
            for (var v = this; v != null; v = v.ParentView)
                if (v.ContextMenuListener != null)
                    return Menus.ShowContextMenu(this, v.ContextMenuListener);
            return false;
        }

        /// <summary>
        /// Always succeeds, even for a hidden or unfocusable view, where Android's requestFocus
        /// returns false.
        /// </summary>
        public bool RequestFocus()
        {
            var window = Windows.Of(this);
            if (window != null && window.Focus != this)
            {
                window.Focus?.SetFocused(false);
                window.Focus = this;
            }
            SetFocused(true);
            return true;
        }

        internal void SetFocused(bool focused)
        {
            if (IsFocused == focused) return;
            IsFocused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        /// <summary>
        /// FocusSearch always finds nothing, and GetFocusable always reports focusable (1),
        /// whatever the view is.
        /// </summary>
        public View FocusSearch(FocusSearchDirection direction) => null;
        public int GetFocusable() => 1;

        /// <summary>Read from layout XML after the view is made.</summary>
        internal virtual void Apply(AttributeSet a)
        {
            Id = Phone.Res.Reference(a.Get("id"));
            if (a.Get("layout_width") is string w) LayoutParameters = new ViewGroup.LayoutParams(Size(w), Size(a.Get("layout_height")));
            Visibility = a.Get("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
        }

        /// <summary>
        /// Only whole dp and px values are read: "1.5dp" makes int.Parse throw, sp and dip become
        /// WrapContent, and dp is truncated where Android rounds, so 3dp at density 1.5 gives 4
        /// here and 5 on Android.
        /// </summary>
        static int Size(string value) => value switch
        {
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            string v when v.EndsWith("dp") => (int)(int.Parse(v[..^2]) * Phone.Info.Display.Density),
            string v when v.EndsWith("px") => int.Parse(v[..^2]),
            _ => ViewGroup.LayoutParams.WrapContent
        };

        /// <summary>What the screen shows of this view, after its id and kind.</summary>
        public virtual string Describe() => "";
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        readonly List<View> children = new();
        protected virtual void OnLayout(bool changed, int l, int t, int r, int b) { }
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        /// <summary>
        /// Android throws when the child already has a parent; here the child is listed again and
        /// stays in its old parent's list.
        /// </summary>
        public virtual void AddView(View child)
        {
            children.Add(child);
            child.ParentView = this;
            Windows.RequestLayout(this);
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view)) view.ParentView = null;
            Windows.RequestLayout(this);
        }

        public override IEnumerable<View> Descendants() =>
            base.Descendants().Concat(children.ToList().SelectMany(c => c.Descendants()));

        /// <summary>The children the screen shows.</summary>
        public virtual IEnumerable<View> ShownChildren => children.Where(c => c.Visibility == ViewStates.Visible).ToList();

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public int Width { get; set; }
            public int Height { get; set; }
            public LayoutParams(int width, int height) { Width = width; Height = height; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Phone.Res.Xml(resource));
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        View Build(XElement e)
        {
            var attrs = new AttributeSet(e);
            var view = ViewTypes.Create(e.Name.LocalName, context, attrs);
            view.Apply(attrs);
            if (view is ViewGroup group)
                foreach (var child in e.Elements()) group.AddView(Build(child));
            return view;
        }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public interface IContextMenu : IMenu { }

    public interface IContextMenuContextMenuInfo { }

    public interface IMenuItemOnMenuItemClickListener
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetIcon(int iconRes);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        /// <summary>Adds the items of a menu resource, groups flattened, in the order written.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            // A menu that is not a MenuBuilder throws InvalidCastException; submenu items land in
            // the top menu, and orderInCategory and showAsAction are not read.
            var target = (AndroidX.AppCompat.View.Menu.MenuBuilder)menu;
            foreach (var e in Phone.Res.Xml(menuRes).Descendants("item"))
            {
                var a = new AttributeSet(e);
                target.Add(new MenuItem(Phone.Res.Reference(a.Get("id")), Phone.Res.Resolve(a.Get("title")) ?? "")
                {
                    Visible = a.Get("visible") != "false",
                    Checked = a.Get("checked") == "true",
                    Icon = Phone.Res.Reference(a.Get("icon"))
                });
            }
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay => new();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.FromDevice();
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerLayoutParams(int w, int h, WindowManagerTypes type, WindowManagerFlags flags, Android.Graphics.Format format)
            : base(w, h) { }

        /// <summary>
        /// Copies only the size and always returns 1, where Android copies every field and returns
        /// a mask of what changed.
        /// </summary>
        public int CopyFrom(WindowManagerLayoutParams o)
        {
            Width = o.Width;
            Height = o.Height;
            return 1;
        }
    }

    /// <summary>A window on the phone's screen: an activity's, a dialog's, a menu or an ad. The
    /// phone shows the top one.</summary>
    public class Window : Java.Lang.Object
    {
        public Window(Context context) { Context = context; }
        public Context Context { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new();
        public int BackgroundResource { get; private set; }
        public void SetBackgroundDrawableResource(int resId) => BackgroundResource = resId;

        public View Content { get; set; }
        public View Focus { get; set; }
        public bool Showing { get; set; }
        internal bool LayoutPending;

        /// <summary>The back key while this window is on top.</summary>
        public virtual void Back() { }

        public virtual string Title => "";
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsAcceptingText => Phone.Keyboard;

        /// <summary>
        /// The token and flags are ignored: any call hides the keyboard and returns whether it was
        /// up.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, int flags)
        {
            bool was = Phone.Keyboard;
            Phone.Keyboard = false;
            return was;
        }
    }
}
