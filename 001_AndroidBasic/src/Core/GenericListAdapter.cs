/*
 * Adapts an observable collection to an Android list view. Any change to Items, including after
 * ReplaceItems, triggers NotifyDataSetChanged. GetView reuses or inflates the row layout, then
 * raises ItemViewTemplated with the row and its position, leaving all data binding to subscribers.
 */
using Android.Content;
using Android.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Widget;
using Android.App;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;

namespace Android.Basic.Core
{
    public class GenericListAdapter<T> : BaseAdapter
    {
        private readonly Context context;
        private LayoutInflater inflater;

        private int LayoutInflaterId { get; }

        public ObservableCollection<T> Items { get; private set; }

        public GenericListAdapter(IEnumerable<T> items, int layoutInflaterId)
        {
            Items = new ObservableCollection<T>(items);
            LayoutInflaterId = layoutInflaterId;
            context = Application.Context;
            Items.CollectionChanged += (sender, e) => NotifyDataSetChanged();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // The as cast yields null when T is not a Java object.
            return Items[position] as Java.Lang.Object;
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so they shift when items are inserted or removed.
            return position;
        }

        public event EventHandler<GenericAdapterViewHolder> ItemViewTemplated;
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // inflater
            if (inflater == null)
            {
                // Created once on first use from the application context and reused for later
                // rows.
                inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            }
            if (convertView == null)
            {
                // Inflated only when the list offers no recycled row; attachToRoot is false
                // because the list view adds the row itself.
                convertView = inflater.Inflate(LayoutInflaterId, parent, false);
            }
            var viewHolder = new GenericAdapterViewHolder(convertView, position);

            ItemViewTemplated?.Invoke(this, viewHolder);

            return convertView;
        }

        public override int Count
        {
            get { return Items.Count(); }
        }

        /// <summary>
        /// The new collection refreshes the list at once and on each later edit, as the first one
        /// does.
        /// </summary>
        public void ReplaceItems(IEnumerable<T> newItems)
        {
            Items = new ObservableCollection<T>(newItems);
            Items.CollectionChanged += (sender, e) => NotifyDataSetChanged();
            // Constructing the new collection raises no change event, so the list is told to
            // refresh here.
            NotifyDataSetChanged();
        }
    }

    public class GenericAdapterViewHolder : Java.Lang.Object
    {
        public View ItemView { get; }
        public int ItemPosition { get; }

        public GenericAdapterViewHolder(View itemView, int position)
        {
            ItemView = itemView;
            ItemPosition = position;
        }
    }
}
