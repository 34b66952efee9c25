// Stand-in for Xamarin.AndroidX.RecyclerView, .CardView, .DrawerLayout and .ViewPager: lists whose
// adapters make and bind their rows, cards, the navigation drawer and the pager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using StandIn;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>Every row is shown: one holder per item, made once and bound again at each layout,
    /// which runs on the main thread after the adapter is set or reports a change.</summary>
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        Adapter adapter;
        readonly List<ViewHolder> holders = new();
        bool layoutPosted;

        /// <summary>
        /// The layout manager is ignored here, so rows are laid out the same way whatever manager
        /// is set. RecyclerView lays out nothing until one is set.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }

        public void SetAdapter(Adapter value)
        {
            adapter?.Views.Remove(this);
            foreach (var h in holders) RemoveView(h.ItemView);
            holders.Clear();
            adapter = value;
            adapter?.Views.Add(this);
            RequestLayout();
        }

        internal void RequestLayout()
        {
            if (layoutPosted) return;
            layoutPosted = true;
            Phone.Main.Post(Layout);
        }

        void Layout()
        {
            layoutPosted = false;
            int count = adapter?.ItemCount ?? 0;
            while (holders.Count > count) { RemoveView(holders[^1].ItemView); holders.RemoveAt(holders.Count - 1); }
            while (holders.Count < count)
            {
                var h = adapter.OnCreateViewHolder(this, 0);
                holders.Add(h);
                AddView(h.ItemView);
            }
            for (int i = 0; i < count; i++) adapter.OnBindViewHolder(holders[i], i);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new();
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract int ItemCount { get; }
            public virtual long GetItemId(int position) => -1;
            public void NotifyDataSetChanged() { foreach (var v in Views.ToList()) v.RequestLayout(); }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            public virtual int PaddingLeft => 0;
            public virtual int PaddingRight => 0;
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        /// <summary>
        /// Orientation and reverse order are ignored in this stub. AndroidX uses them to place rows
        /// across or down, and from the far end.
        /// </summary>
        public LinearLayoutManager(Context context, [GeneratedEnum] int orientation, bool reverseLayout) { }
        protected LinearLayoutManager() { }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) { SpanCount = 1; }
        public GridLayoutManager(Context context, int spanCount) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, [GeneratedEnum] int orientation, bool reverseLayout) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : Android.Widget.FrameLayout
    {
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetCardBackgroundColor(Color color) { }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>The first child is the content, the others are drawers, shown only while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        readonly List<IDrawerListener> listeners = new();
        bool open;

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
        public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
        }

        public class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        public class DrawerClosedEventArgs : EventArgs
        {
            public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; }
        }

        View Drawer => GetChildAt(ChildCount - 1);

        public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);
        /// <summary>
        /// The gravity is ignored here, because this stub has one drawer, its last child.
        /// DrawerLayout finds the drawer whose layout gravity matches.
        /// </summary>
        public bool IsDrawerOpen(int gravity) => open;

        public void OpenDrawer(int gravity)
        {
            if (open) return;
            open = true;
            // The opened callbacks come at once here. DrawerLayout gives them only when the slide
            // animation settles.
            foreach (var l in listeners) l.OnDrawerOpened(Drawer);
            DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(Drawer));
        }

        /// <summary>Closes at once; the closed callbacks come after, as when the slide ends.</summary>
        public void CloseDrawer(int gravity)
        {
            if (!open) return;
            open = false;
            Phone.Main.Post(() =>
            {
                foreach (var l in listeners) l.OnDrawerClosed(Drawer);
                DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(Drawer));
            });
        }

        public override IEnumerable<View> ShownChildren => open ? base.ShownChildren : base.ShownChildren.Take(1);
        public override string Describe() => open ? "open" : "";
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal ViewPager Pager;
        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        /// <summary>
        /// This stub destroys every page and makes them all again. ViewPager instead asks the
        /// adapter for each item's position and keeps the pages that have not moved.
        /// </summary>
        public void NotifyDataSetChanged() => Pager?.Populate();
    }

    /// <summary>Makes every page when its adapter is set and shows the current one.</summary>
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        PagerAdapter adapter;
        readonly List<Java.Lang.Object> pages = new();
        int current;

        public PagerAdapter Adapter
        {
            get => adapter;
            set { adapter = value; adapter.Pager = this; Populate(); }
        }

        public int CurrentItem
        {
            get => current;
            set => current = Math.Clamp(value, 0, Math.Max(0, (adapter?.Count ?? 1) - 1));
        }

        internal void Populate()
        {
            for (int i = pages.Count - 1; i >= 0; i--) adapter.DestroyItem(this, i, pages[i]);
            pages.Clear();
            for (int i = 0; i < adapter.Count; i++) pages.Add(adapter.InstantiateItem(this, i));
            CurrentItem = current;
        }

        public override IEnumerable<View> ShownChildren =>
            base.ShownChildren.Where(v => pages.Count > current && adapter.IsViewFromObject(v, pages[current]));

        public override string Describe() => "page " + current + " of " + pages.Count;
    }
}
