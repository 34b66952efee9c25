// Stand-in for Xamarin.AndroidX.Core and .DocumentFile: compat helpers, the FileProvider (checked
// against the provider the manifest declares) and document files over the device's folders.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using StandIn;
using Uri = Android.Net.Uri;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Java.IO.File[] GetExternalFilesDirs(Context context, string type) => context.GetExternalFilesDirs(type);
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>content://authority/root/path for a file under one of the roots of the
        /// provider's paths resource; the authority must be the manifest's.</summary>
        public static Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (authority != Phone.Manifest.ProviderAuthority)
                throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var path = file.CanonicalPath;
            var root = Documents.Roots().Where(r => path == r.Dir || path.StartsWith(r.Dir.TrimEnd('/') + "/"))
                .OrderByDescending(r => r.Dir.Length).FirstOrDefault();
            if (root.Dir == null)
                throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + path);
            var relative = string.Join("/", Path.GetRelativePath(root.Dir, path).Split('/').Select(System.Uri.EscapeDataString));
            return Uri.Parse("content://" + authority + "/" + System.Uri.EscapeDataString(root.Name) + "/" + relative);
        }
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        /// <summary>
        /// The theme is ignored in this stub. AndroidX uses it to resolve the theme attributes
        /// inside the drawable.
        /// </summary>
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetDrawable(id);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            activity.RequestPermissions(permissions, requestCode);
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new();
        /// <summary>
        /// This stub only prints the notification. The real manager posts it to the status bar
        /// under the given id, replacing an earlier one that has the same id.
        /// </summary>
        public void Notify(int id, Notification notification) => Phone.Print("notify", notification.Title + " | " + notification.Text);
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}

namespace AndroidX.DocumentFile.Provider
{
    /// <summary>A document of the external storage provider, under a tree the person picked.</summary>
    public class DocumentFile : Java.Lang.Object
    {
        readonly string tree, document;
        DocumentFile(string tree, string document) { this.tree = tree; this.document = document; }

        public static DocumentFile FromTreeUri(Context context, Uri treeUri)
        {
            var segments = treeUri.EncodedPath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length < 2 || segments[0] != "tree") return null;
            var tree = System.Uri.UnescapeDataString(segments[1]);
            return new DocumentFile(tree, segments.Length >= 4 && segments[2] == "document" ? System.Uri.UnescapeDataString(segments[3]) : tree);
        }

        string FilePath => Documents.DocumentFile(document);

        public Uri Uri => Uri.Parse("content://" + Launcher.DocumentsAuthority + "/tree/" + System.Uri.EscapeDataString(tree)
            + "/document/" + System.Uri.EscapeDataString(document));

        public string Name => Path.GetFileName(FilePath.TrimEnd('/'));
        public bool IsDirectory => Directory.Exists(FilePath);

        public DocumentFile[] ListFiles() => !IsDirectory ? new DocumentFile[0]
            : Directory.EnumerateFileSystemEntries(FilePath).OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => new DocumentFile(tree, document.TrimEnd('/') + "/" + Path.GetFileName(p))).ToArray();

        /// <summary>Makes an empty file; the provider adds the extension of the type, and " (1)"
        /// and so on when the name is taken.</summary>
        public DocumentFile CreateFile(string mimeType, string displayName)
        {
            // Only these two types get an extension in this stub. The documents provider looks up
            // the extension of any type it knows.
            var ext = mimeType == "application/vnd.android.package-archive" ? ".apk" : mimeType == "text/plain" ? ".txt" : "";
            var stem = displayName.EndsWith(ext, StringComparison.OrdinalIgnoreCase) ? displayName[..^ext.Length] : displayName;
            var name = stem + ext;
            for (int n = 1; File.Exists(Path.Combine(FilePath, name)) || Directory.Exists(Path.Combine(FilePath, name)); n++)
                name = stem + " (" + n + ")" + ext;
            File.Create(Path.Combine(FilePath, name)).Dispose();
            return new DocumentFile(tree, document.TrimEnd('/') + "/" + name);
        }
    }
}
