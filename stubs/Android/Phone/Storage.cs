// Stand-in for the phone's storage services: shared preferences kept in the app's data folder
// (so they last between starts), and the document and file providers' content URIs mapped to
// the files they stand for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Android.Content;

namespace StandIn
{
    public class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string file;
        readonly Dictionary<string, string> values;

        SharedPreferences(string name)
        {
            // Values are kept as a JSON map of strings in name.json, where Android keeps an XML
            // file named name.xml and also stores ints, booleans, floats, longs and string sets.
            file = Path.Combine(Phone.DataDir, "shared_prefs", name + ".json");
            values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        }

        /// <summary>
        /// Each call builds a new object from the file, while Android hands back one shared
        /// instance per name within a process.
        /// </summary>
        public static SharedPreferences Open(string name) => new(name);

        public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? v : defValue;
        /// <summary>
        /// The editor is this same object, so PutString and Remove show in GetString at once,
        /// before Commit or Apply; on Android an editor's changes show only after one of those, and
        /// Apply here writes to disk before it returns rather than in the background.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { values[key] = value; return this; }
        public ISharedPreferencesEditor Remove(string key) { values.Remove(key); return this; }
        public void Apply() => Commit();

        public bool Commit()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(values));
            return true;
        }
    }

    /// <summary>Content URIs of the external storage document provider
    /// (content://com.android.externalstorage.documents/tree/primary%3AFolder/document/...) and of
    /// the app's FileProvider (content://&lt;authority&gt;/&lt;root name&gt;/&lt;path&gt;).</summary>
    public static class Documents
    {
        /// <summary>"primary:Backups/a.apk" is a file on the primary storage, "ABCD-1234:..." on the card.</summary>
        public static string DocumentFile(string documentId)
        {
            int colon = documentId.IndexOf(':');
            var volume = documentId.Substring(0, colon);
            var root = volume == "primary" ? Phone.Primary : Path.Combine(Phone.Dir, "storage", volume);
            return Path.Combine(root, documentId.Substring(colon + 1));
        }

        public static string ToFile(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file") return uri.Path;
            var segments = uri.EncodedPath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            if (uri.Authority == Launcher.DocumentsAuthority)
                return DocumentFile(segments.Length >= 4 && segments[2] == "document" ? segments[3] : segments[1]);
            if (uri.Authority == Phone.Manifest.ProviderAuthority)
            {
                var root = Roots().FirstOrDefault(r => r.Name == segments[0]);
                if (root.Dir != null) return Path.Combine(new[] { root.Dir }.Concat(segments.Skip(1)).ToArray());
            }
            throw new FileNotFoundException("No content provider: " + uri);
        }

        /// <summary>The roots the app's file provider paths resource declares.</summary>
        public static IEnumerable<(string Name, string Dir)> Roots()
        {
            var id = Phone.Res.Reference(Phone.Manifest.ProviderPaths);
            if (id == 0) yield break;
            var context = Android.App.Application.Context;
            foreach (var e in Phone.Res.Xml(id).Elements())
            {
                var a = ResourceTable.AndroidNs;
                string name = (string)e.Attribute("name") ?? (string)e.Attribute(a + "name");
                string path = (string)e.Attribute("path") ?? (string)e.Attribute(a + "path") ?? ".";
                string dir = e.Name.LocalName switch
                {
                    "files-path" => Phone.FilesDir,
                    "cache-path" => Phone.CacheDir,
                    "external-path" => Phone.Primary,
                    "external-cache-path" => context.ExternalCacheDir.AbsolutePath,
                    "external-files-path" => context.GetExternalFilesDirs(null)[0].AbsolutePath,
                    _ => null
                };
                if (dir != null) yield return (name, Path.GetFullPath(Path.Combine(dir, path)));
            }
        }
    }
}
