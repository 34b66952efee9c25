/*
 * Binds an observable collection to a RecyclerView through a card layout, and gives each card a
 * context menu. The constructor installs a linear or three-column grid layout manager on the view,
 * and every change to Items refreshes it. Binding records the position on the holder and in the
 * view's Tag, then raises ItemViewTemplated for subscribers to fill the card; a click reads the
 * Tag back and raises ItemClicked with that item. Long-press menus flow through the holder:
 * ContextMenuCreated fires first, InflateMenu then fills the menu, and MenuItemClicked reports
 * choices with the holder's Data.
 */
using Android.Content;
using Android.Views;
using System;
using System.Collections.Generic;
using Android.Widget;
using Java.Lang;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using Android.App;
using Android.Runtime;
using System.Collections.ObjectModel;

namespace Android.Basic.Core
{
    public class GenericRecyclerViewAdapter<T> : RecyclerView.Adapter
    {
        public RecyclerView.LayoutManager layoutManager;

        private int CardViewResourceLayout { get; set; }
        public ObservableCollection<T> Items { get; private set; }

        public event EventHandler<RecyclerViewViewHolder> ItemViewTemplated;

        public GenericRecyclerViewAdapter(RecyclerView recyclerView, IEnumerable<T> items, int cardViewResourceLayout, bool isList = true, bool isVertical = true)
        {
            if (isList)
            {
                layoutManager = new LinearLayoutManager(recyclerView.Context, isVertical ? LinearLayoutManager.Vertical : LinearLayoutManager.Horizontal, false);
            }
            else
            {
                // Three spans per row, or per column when horizontal; items are not laid out in
                // reverse.
                layoutManager = new GridLayoutManager(recyclerView.Context, 3, isVertical ? GridLayoutManager.Vertical : GridLayoutManager.Horizontal, false);
            }            
            recyclerView.SetLayoutManager(layoutManager);

            Items = new ObservableCollection<T>(items);
            CardViewResourceLayout = cardViewResourceLayout;
            Items.CollectionChanged += (sender, e) => this.NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because the RecyclerView attaches the card itself.
            View view = LayoutInflater.From(parent.Context).Inflate(CardViewResourceLayout, parent, false);
            RecyclerView.ViewHolder viewHolder = new RecyclerViewViewHolder(view);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as RecyclerViewViewHolder;
            // The position is refreshed on every bind, since a recycled holder may show a
            // different item.
            viewHolder.ItemPosition = position;

            viewHolder.TemplateView.Tag = position;
            // Recycled holders are bound many times; removing first keeps exactly one click
            // handler per view, so one tap raises ItemClicked once.
            viewHolder.TemplateView.Click -= TemplateView_Click;
            viewHolder.TemplateView.Click += TemplateView_Click;

            ItemViewTemplated?.Invoke(this, viewHolder);
        }

        public event EventHandler<T> ItemClicked;
        private void TemplateView_Click(object sender, EventArgs e)
        {
            // The Tag set in OnBindViewHolder gives the position of the tapped card; sender is the
            // view.
            var position = (int)(sender as View).Tag;

            ItemClicked?.Invoke(sender, Items[position]);
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        public override long GetItemId(int position)
        {
            return base.GetItemId(position);
        }
    }

    public class RecyclerViewViewHolder : RecyclerView.ViewHolder, View.IOnCreateContextMenuListener, IMenuItemOnMenuItemClickListener
    {
        MenuInflater menuInflater;

        public View TemplateView { get; private set; }
        public int ItemPosition { get; set; }

        public event EventHandler<MenuInfo> ContextMenuCreated;
        public event EventHandler<object> MenuItemClicked;

        public MenuInfo MenuInfo { get; private set; }

        public object Data { get; set; } = null;

        public RecyclerViewViewHolder(View itemView) : base(itemView)
        {
            TemplateView = itemView;
            TemplateView.SetOnCreateContextMenuListener(this);
        }

        public void OnCreateContextMenu(Android.Views.IContextMenu menu, View v, Android.Views.IContextMenuContextMenuInfo menuInfo)
        {
            MenuInfo = new MenuInfo(menu, v, menuInfo);
            ContextMenuCreated?.Invoke(this, MenuInfo);
        }

        /// <summary>
        /// Must run after OnCreateContextMenu, usually from a ContextMenuCreated handler, because
        /// it fills the menu stored in MenuInfo, which is null before then.
        /// </summary>
        public void InflateMenu(int resourcemenu, Android.Text.SpannableString titleColor = null, object data=null)
        {
            if (data != null)
            {
                // A null data keeps Data from an earlier call.
                Data = data;
            }
            if (TemplateView.Context is AppCompatActivity appCompatActivity)
            {
                menuInflater = appCompatActivity.MenuInflater;
            }
            else if (TemplateView.Context is Activity activity)
            {
                menuInflater = activity.MenuInflater;
            }
            IContextMenu menu = MenuInfo.ContextMenu;
            menu.Clear();
            menuInflater.Inflate(resourcemenu, menu);
            // The first item acts as a header: with titleColor it takes that styled title and is
            // checked, and it never gets a click listener, so only items from index 1 on raise
            // MenuItemClicked.
            for (int i = 0; i <= menu.Size() - 1; i++)
            {
                var item = menu.GetItem(i);
                if (titleColor != null && i == 0)
                {
                    item.SetTitle(titleColor);
                    item.SetChecked(true);
                }
                if (i != 0)
                {
                    item.SetOnMenuItemClickListener(this);
                }
            }

        }

        public bool OnMenuItemClick(IMenuItem item)
        {        
            MenuItemClicked?.Invoke(item, Data);
            // Returning true marks the click as handled.
            return true;
        }
    }

    public class MenuInfo
    {
        private readonly View view;
        private readonly IContextMenuContextMenuInfo contextMenuContextMenuInfo;

        public IContextMenu ContextMenu { get; }

        public MenuInfo(IContextMenu contextMenu, View view, IContextMenuContextMenuInfo menuInfo)
        {
            ContextMenu = contextMenu;
            this.view = view;
            contextMenuContextMenuInfo = menuInfo;
        }
    }
}
