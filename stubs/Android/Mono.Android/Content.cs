// Stand-in for Mono.Android's Android.Content and Android.Content.Res: contexts, intents, the
// content resolver, shared preferences, broadcast receivers and resources of the installed app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using StandIn;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1, GrantWriteUriPermission = 2, ClearWhenTaskReset = 0x80000,
        ClearTop = 0x4000000, MultipleTask = 0x8000000, NewTask = 0x10000000, SingleTop = 0x20000000,
        NoHistory = 0x40000000
    }

    public enum FileCreationMode { Private = 0 }

    public enum IntentFilterPriority { LowPriority = -1000 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string WindowService = "window";
        public const string InputMethodService = "input_method";
        public const string ActivityService = "activity";

        public virtual Resources Resources => Resources.App;
        public virtual PackageManager PackageManager => new();
        public virtual string PackageName => Phone.Package;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual AssetManager Assets => new();
        public virtual Java.IO.File CacheDir => new(Phone.CacheDir);
        public virtual Java.IO.File FilesDir => new(Phone.FilesDir);
        public virtual Java.IO.File ExternalCacheDir => Made(Path.Combine(Phone.Primary, "Android", "data", Phone.Package, "cache"));

        public virtual Resources.Theme Theme => new();

        static Java.IO.File Made(string path)
        {
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>One app folder on each mounted volume: the primary storage, then the SD card.</summary>
        public Java.IO.File[] GetExternalFilesDirs(string type) =>
            new[] { Phone.Primary, Phone.SdCard }.Where(v => v != null)
                .Select(v => Made(Path.Combine(v, "Android", "data", Phone.Package, "files"))).ToArray();

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => Android.Views.LayoutInflater.From(this),
            WindowService => new Android.Views.WindowManagerImpl(),
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            ActivityService => new Android.App.ActivityManager(),
            _ => null
        };

        public string GetString(int resId) => Resources.GetString(resId);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public virtual void StartActivity(Intent intent) => Launcher.Start(this, intent, -1);

        public Permission CheckSelfPermission(string permission) =>
            Phone.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// Does nothing in this stub, unlike Android, where it lets the named package open the URI
        /// with the given read or write flags.
        /// </summary>
        public void GrantUriPermission(string toPackage, Uri uri, ActivityFlags modeFlags) { }
    }

    public class ContextWrapper : Context { }

    public class Intent : Java.Lang.Object, Android.OS.IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionDelete = "android.intent.action.DELETE";
        public const string ActionOpenDocumentTree = "android.intent.action.OPEN_DOCUMENT_TREE";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The context is ignored and the class itself is kept as the component, where Android
        /// builds a component name from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Uri Data { get; set; }
        public string Type { get; set; }
        public string Package { get; set; }
        public Type Component { get; set; }
        public ActivityFlags Flags { get; set; }
        /// <summary>
        /// Never null here, even with no extras, unlike Android's Intent.Extras, which is null
        /// until an extra is put.
        /// </summary>
        public Dictionary<string, object> Extras { get; } = new();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetData(Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { Extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { Extras[name] = value; return this; }
        public Intent PutParcelableArrayListExtra(string name, IList<Android.OS.IParcelable> value) { Extras[name] = value; return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { Extras[name] = value; return this; }
        public IList<string> GetStringArrayListExtra(string name) => Extras.TryGetValue(name, out var v) ? v as IList<string> : null;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        /// <summary>No other app on the phone declares a viewer for a data type.</summary>
        public ActivityInfo ResolveActivityInfo(PackageManager pm, int flags) => null;

        /// <summary>
        /// Gives the action or component class name, then data, type, package and extras joined by
        /// spaces, not Android's "Intent { act=... }" form.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string> { Action ?? Component?.Name };
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add("type=" + Type);
            if (Package != null) parts.Add("package=" + Package);
            foreach (var e in Extras)
            {
                var v = e.Value switch
                {
                    System.Collections.IEnumerable list and not string => "[" + string.Join(", ", list.Cast<object>()) + "]",
                    Intent inner => "{" + inner + "}",
                    _ => e.Value?.ToString()
                };
                parts.Add(e.Key + "=" + v);
            }
            return string.Join(" ", parts);
        }
    }

    public class UriPermission : Java.Lang.Object
    {
        public Uri Uri { get; internal set; }
    }

    /// <summary>Opens content URIs of the phone's document provider and of the app's file provider
    /// as the files they stand for.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new();

        public Stream OpenInputStream(Uri uri) => File.OpenRead(Documents.ToFile(uri));

        public Stream OpenOutputStream(Uri uri) => File.Create(Documents.ToFile(uri));

        public void TakePersistableUriPermission(Uri uri, ActivityFlags modeFlags)
        {
            // The mode flags are ignored and no grant is checked, unlike Android, which throws a
            // SecurityException when the URI has no persistable grant.
            if (Phone.PersistedUris.Add(uri.ToString())) Phone.SaveGrants();
        }

        public IList<UriPermission> PersistedUriPermissions => Phone.PersistedUris.Select(u => new UriPermission { Uri = Uri.Parse(u) }).ToList();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        void Apply();
    }
}

namespace Android.Content.Res
{
    /// <summary>The installed app's resources (values/strings.xml and the drawables).</summary>
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new();

        /// <summary>
        /// Gives the app's own resources, unlike Android, where Resources.System holds only the
        /// system's.
        /// </summary>
        public static Resources System => App;

        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get { var m = new Android.Util.DisplayMetrics(); m.FromDevice(); return m; }
        }

        public string GetString(int id) => Phone.Res.GetString(id);

        public Drawable GetDrawable(int id)
        {
            if (Phone.Res.Kind(id) != "Drawable") throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return new Drawable(Phone.Res.Name(id));
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object { }
    }

    public class ColorStateList : Java.Lang.Object
    {
        /// <summary>
        /// States and colours are dropped in this stub; Android keeps them to pick a colour for
        /// each view state.
        /// </summary>
        public ColorStateList(int[][] states, int[] colors) { }
    }

    public class AssetManager : Java.Lang.Object { }
}
