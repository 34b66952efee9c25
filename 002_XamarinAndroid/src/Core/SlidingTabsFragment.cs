/*
 * A fragment that shows a row of tabs over a ViewPager, with one page per tab header. The
 * constructor stores the headers and the resource ids of the tab strip, the pager and the page
 * layout. OnViewCreated finds both views in the inflated fragment_sliding_tabs layout, gives the
 * pager a GenericPagerAdapter over the headers and links the tab strip to the pager. Each time the
 * adapter inflates a page it raises ItemViewTemplated, and the fragment re-raises it so the host
 * can fill that page by its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XamarinAndroid;

using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace XamarinAndroid.Core
{
    public class SlidingTabsFragment<T> : Android.App.Fragment
    {
        private XamarinAndroid.SlidingTabScrollView mSlidingTabScrollView;

        private AndroidX.ViewPager.Widget.ViewPager mViewPager;

        private int InflateViewId { get; } 

        private int SlidingTabScrollViewId { get; } 

        private int ViewPagerId { get; }

        public string[] TabHeaders { get; }

        public SlidingTabsFragment(string[] tabHeaders,int slidingTabScrollViewId, int viewPagerId, int layoutInflaterId)
        {
            // Static, so every SlidingTabScrollView sees the headers of the most recently
            // constructed fragment.
            SlidingTabScrollView.TabHeaders = tabHeaders;
            this.TabHeaders = tabHeaders;

            this.InflateViewId = layoutInflaterId;
            this.SlidingTabScrollViewId = slidingTabScrollViewId;
            this.ViewPagerId = viewPagerId;
        }




        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_sliding_tabs, container, false);
        }

        public event EventHandler<PagerAdapterViewHolder>? ItemViewTemplated;

        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle? savedInstanceState)
        {
            var list = TabHeaders.ToList();
            var adapter = new GenericPagerAdapter<string>(list, this.InflateViewId);
            // Relays page creation with the fragment as sender; handlers see only pages
            // instantiated after they subscribe.
            adapter.ItemViewTemplated += (object? sender, PagerAdapterViewHolder holder) => { ItemViewTemplated?.Invoke(this, holder); };

            this.mSlidingTabScrollView = view.FindViewById<SlidingTabScrollView>(this.SlidingTabScrollViewId);
            this.mViewPager = view.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(this.ViewPagerId);

            this.mViewPager.Adapter = adapter;
            this.mSlidingTabScrollView.ViewPager = this.mViewPager;
        }

        public class GenericPagerAdapter<T1> : AndroidX.ViewPager.Widget.PagerAdapter
        {
            private readonly Context c;

            private int LayoutInflaterId { get; }

            public System.Collections.ObjectModel.ObservableCollection<T1> Items { get; private set; }

            public event EventHandler<PagerAdapterViewHolder>? ItemViewTemplated;
            public GenericPagerAdapter(IEnumerable<T1> items, int layoutInflaterId)
            {
                this.Items = new System.Collections.ObjectModel.ObservableCollection<T1>(items);
                this.LayoutInflaterId = layoutInflaterId;
                this.c = Android.App.Application.Context;
                // Any add, remove or replace in Items makes the pager recount and redraw its
                // pages.
                this.Items.CollectionChanged += (sender, e) => NotifyDataSetChanged();
            }

            public override int Count => Items.Count;

            public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object? obj)
            {
                // InstantiateItem returns the page view itself as the key, so a reference
                // comparison is enough.
                return view == obj;
            }

            public override Java.Lang.Object? InstantiateItem(Android.Views.ViewGroup container, int position)
            {
                // Inflated with attachToRoot false and then added explicitly, because the
                // PagerAdapter contract requires the page to be in the container.
                Android.Views.View v = Android.Views.LayoutInflater.From(container.Context).Inflate(this.LayoutInflaterId, container, false);

                container.AddView(v);

                PagerAdapterViewHolder pagerAdapterViewHolder = new PagerAdapterViewHolder(v, position);
                this.ItemViewTemplated?.Invoke(this, pagerAdapterViewHolder);
                return v;
            }

            public object GetItem(int position)
            {
                var item = Items[position];
                return item;
            }

            public override void DestroyItem(Android.Views.ViewGroup container, int position, Java.Lang.Object obj)
            {
                // obj is the view returned by InstantiateItem, so it can be removed directly.
                container.RemoveView((Android.Views.View)obj);
            }


        }

        /// <summary>
        /// Pairs an inflated page with its position so ItemViewTemplated handlers can bind the
        /// matching header.
        /// </summary>
        public class PagerAdapterViewHolder : Java.Lang.Object
        {
            public View ItemView { get; }

            public int ItemPosition { get; }

            public PagerAdapterViewHolder(View itemView, int position)
            {
                ItemView = itemView;
                ItemPosition = position;
            }
        }
    }


}
