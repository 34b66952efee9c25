// Stand-in for the phone's display: prints the top window (activity, dialog, menu or ad), a line
// a shown view: its id, kind, text and state.
using System.Linq;
using System.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;
using Google.Android.Material.Navigation;

namespace StandIn
{
    public static class Screen
    {
        public static string Render()
        {
            var s = new StringBuilder();
            var top = Phone.Top;
            if (top == null) return "== home screen\n";
            s.Append("== ").Append(top.Title);
            if (top == Phone.TopActivity?.Window)
            {
                var activity = Phone.TopActivity;
                if (activity.ThemeResId != 0) s.Append(" theme=").Append(Phone.Res.Name(activity.ThemeResId));
                if (top.BackgroundResource != 0) s.Append(" background=").Append(Phone.Res.Name(top.BackgroundResource));
            }
            if (Phone.Keyboard) s.Append(" keyboard");
            s.Append('\n');
            if (Phone.Request != null) s.Append("pending: ").Append(Phone.Request.What).Append('\n');
            if (top is MenuWindow menuWindow) Items(s, menuWindow.Menu, "");
            else if (top == Phone.TopActivity?.Window && Phone.TopActivity.OptionsMenu is MenuBuilder options && options.Items.Any(i => i.Visible))
                s.Append("menu: ").AppendJoin(" | ", options.Items.Where(i => i.Visible).Select(i => i.Name + " \"" + i + "\"")).Append('\n');
            if (top.Content != null) View(s, top.Content, "", null);
            return s.ToString();
        }

        static void Items(StringBuilder s, MenuBuilder menu, string indent)
        {
            foreach (var i in menu.Items.Where(i => i.Visible))
                s.Append(indent).Append(i.Name).Append(" \"").Append(i).Append('"').Append(i.Checked ? " checked" : "").Append('\n');
        }

        static void View(StringBuilder s, View v, string indent, int? row)
        {
            var id = Phone.Res.Name(v.Id);
            var describe = v.Describe();
            var margin = (v.LayoutParameters as ViewGroup.MarginLayoutParams)?.BottomMargin ?? 0;
            bool print = id != null || describe.Length > 0 || row != null || v is ListView || v is Spinner;
            if (print)
            {
                s.Append(indent);
                if (row != null) s.Append('[').Append(row).Append("] ");
                s.Append(id ?? "-").Append(' ').Append(v.GetType().Name);
                if (describe.Length > 0) s.Append(' ').Append(describe);
                if (v.Alpha < 1f) s.Append(" dim");
                if (margin != 0) s.Append(" bottomMargin=").Append(margin);
                s.Append('\n');
                indent += "  ";
            }
            if (v is NavigationView nav) Items(s, nav.Menu, indent);
            if (v is Spinner spinner)
            {
                int i = 0;
                foreach (var r in spinner.Rows()) View(s, r, indent, i++);
            }
            if (v is ViewGroup g)
            {
                bool list = v is AndroidX.RecyclerView.Widget.RecyclerView || v is ListView;
                int i = 0;
                foreach (var child in g.ShownChildren) View(s, child, indent, list ? i++ : null);
            }
        }
    }
}
