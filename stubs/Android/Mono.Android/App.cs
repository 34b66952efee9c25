// Stand-in for Mono.Android's Android.App: the application, activities with their lifecycle,
// dialogs, fragments, notifications (printed by the phone) and the activity manager's memory info.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs
    {
        public int Which { get; }
        public DialogClickEventArgs(int which) { Which = which; }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public int Priority { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; private set; }
        internal static void Install(Application app) => Context = app;
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public int ThemeResId { get; private set; }
        /// <summary>
        /// Only the id is recorded in this stub. Android applies the theme to the context's styled
        /// attributes.
        /// </summary>
        public virtual void SetTheme(int resid) => ThemeResId = resid;
    }

    public class Activity : ContextThemeWrapper
    {
        public Activity() { Window = new ActivityWindow(this); }

        public Window Window { get; }
        public IWindowManager WindowManager => new WindowManagerImpl();
        public virtual MenuInflater MenuInflater => new(this);
        public View CurrentFocus => Window.Focus;
        public Intent Intent { get; internal set; }
        public string Title { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        public FragmentManager FragmentManager => new(this);
        public IMenu OptionsMenu { get; internal set; }
        internal Activity Caller;
        internal int RequestCode = -1;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnContextItemSelected(IMenuItem item) => false;
        public virtual void OnContextMenuClosed(IMenu menu) { }

        /// <summary>
        /// OnCreate always gets null in this stub, even after Recreate. Android passes the saved
        /// state when it recreates an activity.
        /// </summary>
        internal void Create() => OnCreate(null);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));
        public void SetContentView(View view) => Window.Content = view;

        public T FindViewById<T>(int id) where T : View => Window.Content?.FindViewById<T>(id);

        public override void StartActivity(Intent intent) => Launcher.Start(this, intent, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => Launcher.Start(this, intent, requestCode);
        public void Finish() => Launcher.Finish(this);
        public void Recreate() => Launcher.Recreate(this);

        public void RequestPermissions(string[] permissions, int requestCode) =>
            Launcher.RequestPermissions(this, permissions, requestCode);

        public ISharedPreferences GetPreferences(FileCreationMode mode) => SharedPreferences.Open(GetType().FullName);

        class ActivityWindow : Window
        {
            readonly Activity activity;
            public ActivityWindow(Activity activity) : base(activity) { this.activity = activity; }
            public override void Back() => activity.OnBackPressed();
            public override string Title => activity.GetType().Name + " \"" + activity.Title + "\"";
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; Window = new DialogWindow(this); }

        public Context Context { get; }
        public Window Window { get; }
        public bool Cancelable { get; private set; } = true;
        public event EventHandler CancelEvent;

        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Ignored in this stub. With true, Android cancels the dialog when the person touches
        /// outside its window.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetContentView(View view) => Window.Content = view;
        public T FindViewById<T>(int id) where T : View => Window.Content?.FindViewById<T>(id);

        public void Show() => Windows.Show(Window);
        public void Hide() => Window.Showing = false;
        public void Dismiss() => Windows.Remove(Window);

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        class DialogWindow : Window
        {
            readonly Dialog dialog;
            public DialogWindow(Dialog dialog) : base(dialog.Context) { this.dialog = dialog; }
            public override void Back() { if (dialog.Cancelable) dialog.Cancel(); }
            public override string Title => "dialog";
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly DialogContent content;
            public Builder(Context context) { content = new DialogContent(context); }
            public Builder SetCancelable(bool cancelable) { content.Cancelable = cancelable; return this; }
            public Builder SetView(View view) { content.View = view; return this; }
            public AlertDialog Create() => content.Fill(new AlertDialog(content.Context));
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public View View { get; internal set; }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        internal FragmentManager(Activity activity) { this.activity = activity; }
        public FragmentTransaction BeginTransaction() => new(activity);
    }

    /// <summary>Adding a fragment makes its view in the container (on the main thread, after the
    /// commit), as the framework does.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly Activity activity;
        readonly System.Collections.Generic.List<Action> steps = new();
        internal FragmentTransaction(Activity activity) { this.activity = activity; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            steps.Add(() =>
            {
                var container = activity.FindViewById<ViewGroup>(containerViewId);
                fragment.View = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
                container.AddView(fragment.View);
                fragment.OnViewCreated(fragment.View, null);
            });
            return this;
        }

        public int Commit()
        {
            foreach (var step in steps) Phone.Main.Post(step);
            // Always 0 in this stub. Android returns the back-stack entry's identifier, or a
            // negative number when the transaction isn't added to the back stack.
            return 0;
        }
    }

    [Flags] public enum PendingIntentFlags { CancelCurrent = 0x10000000 }

    public class PendingIntent : Java.Lang.Object
    {
        /// <summary>
        /// The flags, intent and request code are all dropped, so a notification leads nowhere in
        /// this stub. Android's pending intent starts that activity when it is sent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new();
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; private set; }
        public string Text { get; private set; }

        public abstract class Style : Java.Lang.Object { }
        public interface IExtender { }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string text) => this;
        }

        public class WearableExtender : Java.Lang.Object, IExtender
        {
            public WearableExtender SetBackground(Android.Graphics.Bitmap background) => this;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new();
            /// <summary>
            /// The channel id is ignored in this stub. Android posts the notification in that
            /// channel, which sets its importance and sound.
            /// </summary>
            public Builder(Context context, string channelId) { }
            /// <summary>
            /// Only the title and text reach the built notification. The intent, icon, style, time,
            /// auto-cancel and extenders are dropped here, whereas Android shows or acts on each.
            /// </summary>
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetStyle(Style style) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder Extend(IExtender extender) => this;
            public Notification Build() => n;
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; internal set; }
            public long TotalMem { get; internal set; }
        }

        /// <summary>The machine's memory, from /proc/meminfo.</summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            long Kb(string key) => long.Parse(File.ReadLines("/proc/meminfo").First(l => l.StartsWith(key + ":"))
                .Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
            outInfo.TotalMem = Kb("MemTotal");
            outInfo.AvailMem = Kb("MemAvailable");
        }
    }
}

namespace StandIn
{
    /// <summary>What an alert dialog builder was given, laid out in the dialog's window.</summary>
    public class DialogContent
    {
        public readonly Context Context;
        public bool Cancelable = true;
        public View View;
        public int Layout;
        public string Title;
        public (string Text, EventHandler<DialogClickEventArgs> Handler)? Negative;

        public DialogContent(Context context) { Context = context; }

        public T Fill<T>(T dialog) where T : Android.App.Dialog
        {
            var root = new Android.Widget.LinearLayout(Context);
            if (Title != null) root.AddView(new Android.Widget.TextView(Context) { Text = Title });
            var view = View ?? (Layout != 0 ? LayoutInflater.From(Context).Inflate(Layout, null) : null);
            if (view != null) root.AddView(view);
            if (Negative is var (text, handler))
            {
                var button = new Android.Widget.Button(Context) { Text = text };
                button.Click += (s, e) => { handler?.Invoke(dialog, new DialogClickEventArgs(-2)); dialog.Dismiss(); };
                root.AddView(button);
            }
            dialog.SetContentView(root);
            dialog.SetCancelable(Cancelable);
            return dialog;
        }
    }
}
