/*
 * Wraps a drawer layout and its navigation view behind C# events and small helpers. The
 * constructor relays the drawer's open and close callbacks, wires an ActionBarDrawerToggle to the
 * toolbar, and subscribes to item selection. Each selection closes the start drawer and raises
 * NavigationItemClicked with the tapped item. The home item first re-checks itself and raises
 * HomeItemClicked. Closing the drawer by any route re-checks the home item, so home is the checked
 * entry after each close.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;
using System;

namespace XamarinAndroid.Core
{
    public class NavigationViewListener
    {
        public NavigationViewListener(AppCompatActivity context, NavigationView navigationView, DrawerLayout drawerLayout, Toolbar toolbar)
        {
            NavigationView = navigationView;
            DrawerLayout = drawerLayout;

            DrawerLayout.DrawerOpened += (object sender, DrawerLayout.DrawerOpenedEventArgs e) =>
            {
                DrawerOpened?.Invoke(this, new EventArgs());
            };

            // The home item is re-checked before DrawerClosed fires, so handlers see the menu
            // already reset.
            DrawerLayout.DrawerClosed += (object sender, DrawerLayout.DrawerClosedEventArgs e) =>
            {
                SelectFirstNavigationItem();
                DrawerClosed?.Invoke(this, new EventArgs());
            };

            var toggle = new ActionBarDrawerToggle(context, DrawerLayout, toolbar, Resource.String.navigation_drawer_open, Resource.String.navigation_drawer_close);
            DrawerLayout.AddDrawerListener(toggle);
            // SyncState sets the toolbar's toggle icon to match whether the drawer is currently
            // open.
            toggle.SyncState();

            NavigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;
        }

        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            var menuItem = e.MenuItem;

            int id = menuItem.ItemId;
            if (id == Resource.Id.nav_home)
            {
                SelectFirstNavigationItem();
                HomeItemClicked?.Invoke(this, new EventArgs());
            }

            // This runs for every item, home included, and before NavigationItemClicked, so
            // handlers run while the drawer is already closing.
            DrawerLayout.CloseDrawer(GravityCompat.Start);
            NavigationItemClicked?.Invoke(this, e.MenuItem);
        }

        public DrawerLayout DrawerLayout { get; }

        public void SetBackgroundResource(int resourceId)
        {
            NavigationView.SetBackgroundResource(resourceId);
        }

        public IntPtr Handle => IntPtr.Zero;

        public NavigationView NavigationView { get; }
        /// <summary>
        /// Start gravity means the left drawer in left-to-right layouts and the right drawer in
        /// right-to-left layouts.
        /// </summary>
        public bool IsDrawerOpen => DrawerLayout.IsDrawerOpen(GravityCompat.Start);


        public event EventHandler<IMenuItem> NavigationItemClicked;

        public void CloseDrawer()
        {
            DrawerLayout.CloseDrawer(GravityCompat.Start);
        }

        public event EventHandler HomeItemClicked;

        public event EventHandler DrawerClosed;
        public event EventHandler DrawerOpened;

        public void Dispose()
        {
        }

        /// <summary>
        /// Select home or first navigation item in the drawer
        /// </summary>
        public void SelectFirstNavigationItem()
        {
            if (NavigationView != null)
            {
                NavigationView.SetCheckedItem(Resource.Id.nav_home);
            }
        }
        /// <summary>
        /// Set Menu Text to color that you prefered
        /// </summary>
        public void SetTextColorForMenuItemTitle(Color color)
        {
            var menu = NavigationView.Menu;
            var selectedMenu = menu.FindItem(Resource.Id.drawerMenu);

            // ToString keeps only the plain text, so any earlier spans on the title are dropped,
            // and the new color covers the whole title from index 0 to its length.
            var s = new SpannableString(selectedMenu.TitleFormatted.ToString());
            s.SetSpan(new ForegroundColorSpan(color), 0, s.Length(), 0);
            selectedMenu.SetTitle(s);
        }

        public void SetTextColorForMenuItem(IMenuItem menuItem, Color color)
        {
            var s = new SpannableString(menuItem.TitleFormatted.ToString());
            s.SetSpan(new ForegroundColorSpan(color), 0, s.Length(), 0);
            menuItem.SetTitle(s);
        }

        public void SetNavigationItemTextColor(Color textColor)
        {

            // Every entry, including the empty set that matches any state, maps to the same color,
            // so icons and text show textColor whether checked or not.
            int[][] states = new int[][] {
            new int[] {Android.Resource.Attribute.StateChecked},
            new int[] {Android.Resource.Attribute.StateChecked},
            new int[] {}
                };

            int[] colors = new int[]{
            (int) textColor,
            (int) textColor,
            (int) textColor
            };

            var myList = new Android.Content.Res.ColorStateList(states, colors);
            NavigationView.ItemIconTintList = myList;
            NavigationView.ItemTextColor = myList;
        }

        public IMenuItem FindNavigationItem(int navigationItemId)
        {
            // Returns null when the menu has no item with that id.
            return NavigationView.Menu.FindItem(navigationItemId);
        }
    }
}
