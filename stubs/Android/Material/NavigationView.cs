// Stand-in for Xamarin.Google.Android.Material's NavigationView: the drawer's menu (its app:menu
// resource), its checked item and the item-selected event.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.View.Menu;
using StandIn;

namespace Google.Android.Material.Navigation
{
    public class NavigationView : global::Android.Widget.FrameLayout
    {
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { Menu = new MenuBuilder(context); }

        public MenuBuilder Menu { get; }
        /// <summary>
        /// These colours are only held in this stub. Material applies them to the items' icons and
        /// labels.
        /// </summary>
        public ColorStateList ItemIconTintList { get; set; }
        public ColorStateList ItemTextColor { get; set; }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }

        internal override void Apply(AttributeSet a)
        {
            base.Apply(a);
            if (a.Get("menu") is string menu) new MenuInflater(Context).Inflate(Phone.Res.Reference(menu), Menu);
        }

        public void SetCheckedItem(int id)
        {
            foreach (var item in Menu.Items) item.Checked = item.ItemId == id;
        }

        /// <summary>The person taps an item: the listeners hear it, and a handled item is checked.</summary>
        public void Select(IMenuItem item)
        {
            var e = new NavigationItemSelectedEventArgs(true, item);
            NavigationItemSelected?.Invoke(this, e);
            if (e.Handled) SetCheckedItem(item.ItemId);
        }

        public override IEnumerable<View> ShownChildren => Enumerable.Empty<View>();
    }
}
