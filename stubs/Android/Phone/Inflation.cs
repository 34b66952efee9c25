// Stand-in for the parts of Android that turn the app's XML into views and menus: attribute sets,
// the view class named by an XML tag, menu items, and the context menu window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace StandIn
{
    public class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement element;
        public AttributeSet(XElement element) { this.element = element; }

        /// <summary>An attribute by its local name, in any namespace (android: or app:).</summary>
        public string Get(string name) => (string)element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
    }

    /// <summary>Finds the class an XML tag names: a plain tag is an Android widget or view,
    /// a dotted one the class of that name (Java package names matched without case).</summary>
    public static class ViewTypes
    {
        static Dictionary<string, Type> types;

        public static View Create(string tag, Context context, AttributeSet attrs)
        {
            types ??= AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                .GroupBy(t => t.FullName.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First());
            var name = tag.ToLowerInvariant();
            if (name.StartsWith("com.google.")) name = name.Substring(4);
            var candidates = name.Contains('.') ? new[] { name } : new[] { "android.widget." + name, "android.views." + name };
            var type = candidates.Select(c => types.GetValueOrDefault(c)).FirstOrDefault(t => t != null)
                ?? throw new Android.Views.InflateException("Error inflating class " + tag);
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            return (View)(withAttrs != null ? withAttrs.Invoke(new object[] { context, attrs }) : Activator.CreateInstance(type, context));
        }
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = new Java.Lang.String(title); }

        public int ItemId { get; }
        public Java.Lang.ICharSequence Title;
        public bool Visible = true, Checked;
        public int Icon;
        public ShowAsAction ShowAs;
        public IMenuItemOnMenuItemClickListener Listener;

        public Java.Lang.ICharSequence TitleFormatted => Title;
        public IMenuItem SetTitle(string title) { Title = new Java.Lang.String(title); return this; }
        public IMenuItem SetTitle(Java.Lang.ICharSequence title) { Title = title; return this; }
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
        public IMenuItem SetChecked(bool @checked) { Checked = @checked; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAs = actionEnum;
        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener l) { Listener = l; return this; }

        public string Name => Phone.Res.Name(ItemId) ?? "-";
        public override string ToString() => Title?.ToString() ?? "";
    }

    /// <summary>The context menu a long press opens, shown over its activity until an item is
    /// chosen or back is pressed; the activity hears OnContextMenuClosed either way.</summary>
    public class ContextMenu : AndroidX.AppCompat.View.Menu.MenuBuilder, IContextMenu
    {
        public ContextMenu(Context context) : base(context) { }
    }

    public class MenuWindow : Window
    {
        public readonly ContextMenu Menu;
        readonly Android.App.Activity activity;

        public MenuWindow(Android.App.Activity activity, ContextMenu menu) : base(activity)
        {
            this.activity = activity;
            Menu = menu;
        }

        public override string Title => "context menu";

        public void Choose(MenuItem item)
        {
            if (item.Listener == null || !item.Listener.OnMenuItemClick(item)) activity.OnContextItemSelected(item);
            Back();
        }

        public override void Back()
        {
            Windows.Remove(this);
            activity.OnContextMenuClosed(Menu);
        }
    }

    public static class Menus
    {
        public static bool ShowContextMenu(View view, View.IOnCreateContextMenuListener listener)
        {
            var activity = Windows.ActivityOf(view);
            var menu = new ContextMenu(view.Context);
            listener.OnCreateContextMenu(menu, view, null);
            activity.OnCreateContextMenu(menu, view, null);
            if (menu.Size() == 0) return false;
            Windows.Show(new MenuWindow(activity, menu));
            return true;
        }
    }

    public static class Windows
    {
        /// <summary>Shows a window on top, or at index at.</summary>
        public static void Show(Window window, int at = -1)
        {
            Phone.Windows.Remove(window);
            Phone.Windows.Insert(at < 0 ? Phone.Windows.Count : at, window);
            window.Showing = true;
        }

        /// <summary>A view of a shown activity's window changed.</summary>
        public static void RequestLayout(View view)
        {
            if (Of(view) is { Context: Android.App.Activity activity } window && window == activity.Window)
                RequestLayout(activity);
        }

        /// <summary>One layout pass, once the main thread is free, for all requests until then.</summary>
        public static void RequestLayout(Android.App.Activity activity)
        {
            if (activity.Window.LayoutPending) return;
            activity.Window.LayoutPending = true;
            Phone.Main.Post(() => Layout(activity));
        }

        /// <summary>Raises each view's GlobalLayout.</summary>
        static void Layout(Android.App.Activity activity)
        {
            activity.Window.LayoutPending = false;
            if (activity.IsDestroyed || activity.Window.Content == null) return;
            foreach (var v in activity.Window.Content.Descendants().ToList()) v.ViewTreeObserver.DispatchOnGlobalLayout();
        }

        public static void Remove(Window window)
        {
            window.Showing = false;
            Phone.Windows.Remove(window);
        }

        public static Window Of(View view)
        {
            var root = view;
            while (root.ParentView != null) root = root.ParentView;
            return Phone.Windows.LastOrDefault(w => w.Content == root);
        }

        public static Android.App.Activity ActivityOf(View view) =>
            view.Context as Android.App.Activity ?? Phone.TopActivity;
    }
}
