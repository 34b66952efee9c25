// Stand-in for the phone a person holds: starts the installed app on a device folder, carries
// out the typed commands (tap, hold, menu, drawer, type, pick, switch, back, answer, boot, wait)
// on the main thread, lets the app settle, and prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Navigation;

namespace StandIn
{
    public class Device
    {
        /// <summary>Turns the phone on, installs the app (the assembly that carries an Android
        /// manifest, unless one is given) and launches its main activity.</summary>
        public static Device Start(string dir, TextWriter output, Assembly app = null)
        {
            app ??= Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Select(Assembly.LoadFrom)
                .First(a => a.GetManifestResourceNames().Contains("Properties/AndroidManifest.xml"));
            Phone.Boot(dir, app, output);
            // What the app writes to the console goes to the phone's log, as on Android.
            Console.SetOut(new StreamWriter(Path.Combine(Phone.Dir, "logcat.txt"), true) { AutoFlush = true });
            Phone.Main.Run(() => Launcher.Start(Application.Context, new Android.Content.Intent(Application.Context, Launcher.MainActivity), -1));
            return new Device();
        }

        /// <summary>Carries out one typed command; false once the person quits.</summary>
        public bool Run(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            if (words[0] == "quit") return false;
            try
            {
                if (words[0] == "wait") Phone.Main.Pump(Number(words, 1));
                else if (words[0] != "screen")
                {
                    CommandException error = null;
                    Phone.Main.Run(() =>
                    {
                        try { Do(words); }
                        catch (CommandException e) { error = e; }
                    });
                    if (error != null) throw error;
                }
            }
            catch (CommandException e) { Phone.Print("error", e.Message); }
            Phone.Out.Write(Screen.Render());
            return true;
        }

        static int Number(string[] w, int i) =>
            i < w.Length && int.TryParse(w[i], out var n) ? n : throw new CommandException(w[0] + " needs a number");

        class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        static void Do(string[] w)
        {
            string Arg(int i) => i < w.Length ? w[i] : throw new CommandException("usage: " + w[0] + " needs more words");
            switch (w[0])
            {
                case "tap":
                    Target(w).PerformClick();
                    break;
                case "hold":
                    Target(w).PerformLongClick();
                    break;
                case "menu":
                    ChooseMenu(Arg(1));
                    break;
                case "drawer":
                    var drawer = Find<AndroidX.DrawerLayout.Widget.DrawerLayout>(Phone.TopActivity?.Window.Content)
                        ?? throw new CommandException("no drawer on screen");
                    drawer.OpenDrawer(AndroidX.Core.View.GravityCompat.Start);
                    if (w.Length > 1)
                    {
                        var nav = Find<NavigationView>(drawer);
                        nav.Select(Item(nav.Menu, Arg(1)));
                    }
                    break;
                case "type":
                    var box = View(Arg(1));
                    var text = string.Join(' ', w.Skip(2));
                    Phone.Keyboard = true;
                    if (box is AndroidX.AppCompat.Widget.SearchView search)
                    {
                        search.RequestFocus();
                        search.SetQuery(text, false);
                    }
                    else if (box is EditText edit)
                    {
                        edit.RequestFocus();
                        edit.Text = text;
                    }
                    else throw new CommandException(w[1] + " is no text box");
                    break;
                case "pick":
                    (View(Arg(1)) as Spinner ?? throw new CommandException(w[1] + " is no spinner")).SetSelection(Number(w, 2));
                    break;
                case "switch":
                    (View(Arg(1)) as CompoundButton ?? throw new CommandException(w[1] + " is no switch")).PerformClick();
                    break;
                case "back":
                    if (Phone.Keyboard) Phone.Keyboard = false;
                    else Phone.Top?.Back();
                    break;
                case "answer":
                    var request = Phone.Request ?? throw new CommandException("nothing is asked");
                    Phone.Requests.Pop();
                    request.Answer(Arg(1) == "ok", w.Length > 2 ? string.Join(' ', w.Skip(2)) : null);
                    break;
                case "boot":
                    Launcher.Broadcast(Android.Content.Intent.ActionBootCompleted);
                    break;
                default:
                    throw new CommandException("unknown command " + w[0]);
            }
        }

        /// <summary>The views the screen shows, from a root: hidden views, closed drawers and the
        /// pages not shown are left out.</summary>
        public static IEnumerable<View> Shown(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible) yield break;
            yield return root;
            if (root is ViewGroup g)
                foreach (var v in g.ShownChildren.SelectMany(Shown)) yield return v;
        }

        static T Find<T>(View root) where T : View => Shown(root).OfType<T>().FirstOrDefault();

        /// <summary>A shown view of the top window, by its id's name.</summary>
        public static View View(string name, View root = null)
        {
            int id = Phone.Res.Id("Id", name);
            return Shown(root ?? Phone.Top?.Content).FirstOrDefault(v => v.Id == id && id != 0)
                ?? throw new CommandException("no view " + name + " on screen");
        }

        /// <summary>The rows of a list, or the children of any other group (a scroll view's are
        /// those of the one group it holds).</summary>
        public static List<View> Rows(View view)
        {
            while (view is HorizontalScrollView scroll) view = scroll.ShownChildren.First();
            return view is ViewGroup g ? g.ShownChildren.ToList() : new List<View>();
        }

        static View Target(string[] w)
        {
            var view = View(w.Length > 1 ? w[1] : throw new CommandException(w[0] + " needs a view"));
            if (w.Length < 3) return view;
            var rows = Rows(view);
            int row = Number(w, 2);
            if (row < 0 || row >= rows.Count) throw new CommandException(w[1] + " has no row " + row);
            return w.Length > 3 ? View(w[3], rows[row]) : rows[row];
        }

        static MenuItem Item(IMenu menu, string name) =>
            ((AndroidX.AppCompat.View.Menu.MenuBuilder)menu).Items.FirstOrDefault(i => i.Visible && i.Name == name)
            ?? throw new CommandException("no menu item " + name);

        static void ChooseMenu(string name)
        {
            if (Phone.Top is MenuWindow open)
            {
                open.Choose(Item(open.Menu, name));
                return;
            }
            var activity = Phone.TopActivity;
            if (activity == null || Phone.Top != activity.Window) throw new CommandException("no menu on screen");
            if (name == "home" && activity is AppCompatActivity a && a.SupportActionBar.HomeAsUp)
                activity.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home, "home"));
            else
                activity.OnOptionsItemSelected(Item(activity.OptionsMenu, name));
        }
    }
}
