// Stand-in for Xamarin.AndroidX.AppCompat: the AppCompat activity and its action bar, alert
// dialogs, the drawer toggle, the menu builder, the search view, the toolbar and the spinner.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using StandIn;

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        public bool HomeAsUp { get; private set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
    }

    public class AppCompatActivity : Android.App.Activity
    {
        public ActionBar SupportActionBar { get; } = new();

        /// <summary>
        /// This stub only copies the activity's title onto the toolbar. AppCompat also makes the
        /// toolbar serve as the activity's action bar, while SupportActionBar here stays a separate
        /// object that the toolbar never sees.
        /// </summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            if (toolbar != null) toolbar.Title = Title;
        }
    }

    public class AlertDialog : Android.App.Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly DialogContent content;
            public Builder(Context context) { content = new DialogContent(context); }
            public Builder SetView(int layoutResId) { content.Layout = layoutResId; return this; }
            public Builder SetTitle(string title) { content.Title = title; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { content.Negative = (text, handler); return this; }
            public AlertDialog Create() => content.Fill(new AlertDialog(content.Context));
        }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// Every argument is dropped in this stub, so the toolbar's navigation button never opens
        /// the drawer. The AppCompat toggle listens for that button and opens or closes the drawer.
        /// </summary>
        public ActionBarDrawerToggle(Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout,
            AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }

        public void SyncState() { }
        public void OnDrawerOpened(Android.Views.View drawerView) { }
        public void OnDrawerClosed(Android.Views.View drawerView) { }
    }
}

namespace AndroidX.AppCompat.View.Menu
{
    public class MenuBuilder : Java.Lang.Object, IMenu
    {
        public MenuBuilder(Context context) { }

        public List<StandIn.MenuItem> Items { get; } = new();

        public void Add(StandIn.MenuItem item) => Items.Add(item);
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public void Clear() => Items.Clear();
        public void SetOptionalIconsVisible(bool visible) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
        public override string Describe() => "\"" + Title + "\"";
    }

    public class AppCompatSpinner : Android.Widget.Spinner
    {
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A search box: its text field (id search_src_text) holds the query; each change
    /// of the query, and each submit, is reported.</summary>
    public class SearchView : Android.Widget.LinearLayout
    {
        readonly Android.Widget.EditText text;

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            text = new Android.Widget.EditText(context) { Id = Phone.Res.Id("Id", "search_src_text") };
            AddView(text);
        }

        public string QueryHint { get; set; }
        public string Query => text.Text;

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public void SetQuery(string query, bool submit)
        {
            var old = text.Text;
            text.Text = query ?? "";
            if (old != text.Text) QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, text.Text));
            if (submit && text.Text.Length > 0) QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, text.Text));
        }

        public override IEnumerable<Android.Views.View> ShownChildren => Enumerable.Empty<Android.Views.View>();
        public override string Describe() => "\"" + Query + "\"" + (QueryHint == null ? "" : " hint=\"" + QueryHint + "\"");

        public interface IOnQueryTextListener { }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }
    }
}
