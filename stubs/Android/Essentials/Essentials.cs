// Stand-in for Xamarin.Essentials on Android (the served package only throws off Android):
// preferences kept in the app's data folder, the main thread, share and clipboard (printed by the
// phone), connectivity from device.json, the app data folder, and Platform's hooks.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using StandIn;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None = 1, Internet = 4 }

    public enum FileProviderLocation { Internal = 1, External }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Phone.Online ? NetworkAccess.Internet : NetworkAccess.None;
        /// <summary>
        /// Never raised in this stub. Xamarin.Essentials raises it whenever network access changes.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    /// <summary>The app's default shared preferences.</summary>
    public static class Preferences
    {
        static SharedPreferences Store => SharedPreferences.Open(Phone.Package + "_preferences");

        static T Get<T>(string key, T defaultValue, Func<string, T> parse)
        {
            var text = Store.GetString(key, null);
            return text == null ? defaultValue : parse(text);
        }

        public static bool Get(string key, bool defaultValue) => Get(key, defaultValue, bool.Parse);
        public static int Get(string key, int defaultValue) => Get(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));
        public static string Get(string key, string defaultValue) => Get(key, defaultValue, s => s);

        /// <summary>
        /// Booleans and integers are kept as text in this stub. Xamarin.Essentials stores them with
        /// their own types.
        /// </summary>
        public static void Set(string key, bool value) => Store.PutString(key, value.ToString()).Apply();
        public static void Set(string key, int value) => Store.PutString(key, value.ToString(CultureInfo.InvariantCulture)).Apply();

        public static void Set(string key, string value)
        {
            var store = Store;
            if (value == null) store.Remove(key); else store.PutString(key, value);
            store.Apply();
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => Phone.Main.IsMainThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else Phone.Main.Post(action);
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Application.Context.FilesDir.AbsolutePath;
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    /// <summary>The share sheet is another app: what is handed to it is printed.</summary>
    public static class Share
    {
        public static Task RequestAsync(string text)
        {
            Phone.Print("share", text.Replace("\n", "\\n"));
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            if (!System.IO.File.Exists(request.File.FullPath)) throw new System.IO.FileNotFoundException(request.File.FullPath);
            Phone.Print("share", "\"" + request.Title + "\" " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Phone.Clipboard = text;
            Phone.Print("clipboard", text.Replace("\n", "\\n"));
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        /// <summary>
        /// Empty in this stub. Xamarin.Essentials keeps the activity for later calls that need it.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) { }
        /// <summary>
        /// Empty in this stub. Xamarin.Essentials uses these results to complete pending permission
        /// requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
