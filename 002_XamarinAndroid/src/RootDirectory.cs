/*
 * Finds the device's storage roots, lists directories on them, and runs a Storage Access Framework
 * folder pick whose result is kept for later sessions. Several methods treat a path that contains
 * "/Android/data/" and ends in "/files" as an app-specific folder and climb to the text before
 * "Android/data/" to reach the volume root. PickDirectory stores the activity and request code in
 * static fields that PickDirectoryOnActivityResult reads later, so it must be called first. The
 * picked tree is kept both as a persisted URI permission and in the activity's preferences, and
 * GetPersistedDocumentTreeDirectory reads it back from either. GetDisplayPath and GetRealPath turn
 * a tree URI path into readable path strings.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.DocumentFile.Provider;
using Java.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using File = Java.IO.File;

namespace XamarinAndroid
{
    /// <summary>
    /// All members are static, so the state of a pending pick is shared by the whole process and
    /// only one pick can be tracked at a time.
    /// </summary>
    public class RootDirectory
    {
        /// <summary>
        /// Raised after a successful pick, with the activity as sender and the picked tree as
        /// argument.
        /// </summary>
        public static event EventHandler<DocumentFile> ActivityResult;

        /// <summary>
        /// Set by PickDirectory; while it is null, PickDirectoryOnActivityResult returns null for
        /// every result.
        /// </summary>
        static AppCompatActivity _context;
        /// <summary>
        /// Compared against the request code in PickDirectoryOnActivityResult so that results of
        /// other activity requests are ignored.
        /// </summary>
        static int _onActivityResultCode;

        static RootDirectory()
        {
            // Matches the default parameter of PickDirectory.
            _onActivityResultCode = 45;

            // Subscribes a no-op handler, so the event always has at least one subscriber.
            ActivityResult += (a, c) => { };
        }

        /// <summary>
        /// Returns internal storage first, then an SD card entry only when GetExternalFilesDirs
        /// yields a second, non-null entry, so the list holds one or two items.
        /// </summary>
        public static List<RootInfo> GetRootDirectories(Context context)
        {
            List<RootInfo> roots = new List<RootInfo>();

            File rootInternal = null;
            File rootSDCard = null;

            File[] root = context.GetExternalFilesDirs(null);

            RootInfo sdCard = null;

            if (root != null)
            {
                int defaultCount = (root?.Count()) ?? 0;
                if (defaultCount > 1)
                {
                    // Index 0 is the app folder on primary storage; index 1 is the app folder on
                    // the first secondary volume.
                    rootSDCard = root[1];

                    if (rootSDCard != null)
                    {
                        var defaultSeparator = "/Android/data/";
                        // For "/storage/ABCD-1234/Android/data/pkg/files", the substring from
                        // "Android" is removed, leaving "/storage/ABCD-1234/", so the display path
                        // becomes "SD Card: /storage/ABCD-1234/".
                        var androidIndex = rootSDCard.AbsolutePath.IndexOf("Android");
                        var androidFolderPath = rootSDCard.AbsolutePath.Substring(androidIndex);
                        var sdCardPath = rootSDCard.AbsolutePath.Replace(androidFolderPath, "");
                        var displayPath = $"SD Card: {sdCardPath}";

                        sdCard = new RootInfo();
                        // Splitting on "/Android/data/" keeps "/storage/ABCD-1234", and its last
                        // segment "ABCD-1234" becomes the display name.
                        sdCard.DisplayName = rootSDCard.AbsolutePath.Split(defaultSeparator).FirstOrDefault().Split('/').LastOrDefault();
                        sdCard.FullPath = rootSDCard.AbsolutePath;
                        sdCard.DisplayPath = displayPath;
                        sdCard.Root = rootSDCard;
                    }
                }
            }

            // The primary shared storage root, used for the internal entry instead of the
            // app-specific index 0 entry.
            rootInternal = Android.OS.Environment.ExternalStorageDirectory;

            roots.Add(new RootInfo()
            {
                DisplayName = "Internal Storage",
                FullPath = rootInternal.AbsolutePath,
                DisplayPath = rootInternal.AbsolutePath,
                Root = rootInternal
            });

            if (sdCard != null)
            {
                roots.Add(sdCard);
            }

            return roots;
        }

        /// <summary>
        /// Builds a list of folder names and returns the matching folders that exist, in list
        /// order, under storage or under its volume root when storage is an app-specific folder.
        /// With defaultDirectories false and no publicNames, the result is empty.
        /// </summary>
        public static List<File> GetPublicDefaultDirectories(File storage, bool defaultDirectories = true, params string[] publicNames)
        {
            // False means storage is an app-specific folder, so names are resolved against the
            // volume root instead.
            var isDefaultPath = true;

            if (storage.AbsolutePath.Contains("/Android/data/") &&
                storage.AbsolutePath.EndsWith("/files"))
            {
                isDefaultPath = false;
            }

            List<File> directories = new List<File>();

            List<string> folderNames = new List<string>();

            if (defaultDirectories)
            {
                // Ten standard public folder names; extra publicNames are appended after them.
                folderNames = new List<string>()
                {
                    Android.OS.Environment.DirectoryAlarms,
                    Android.OS.Environment.DirectoryDcim,
                    Android.OS.Environment.DirectoryDocuments,
                    Android.OS.Environment.DirectoryDownloads,
                    Android.OS.Environment.DirectoryMovies,

                    Android.OS.Environment.DirectoryMusic,

                    Android.OS.Environment.DirectoryNotifications,
                    Android.OS.Environment.DirectoryPictures,

                    Android.OS.Environment.DirectoryPodcasts,
                    Android.OS.Environment.DirectoryRingtones,
                };
            }

            if (publicNames != null &&
                publicNames.Length > 0)
            {
                foreach (var name in publicNames)
                {
                    folderNames.Add(name);
                }
            }

            if (isDefaultPath)
            {
                foreach (var folderName in folderNames)
                {
                    var path = System.IO.Path.Combine(storage.AbsolutePath, folderName);

                    var directory = new File(path);

                    if (directory.Exists())
                    {
                        directories.Add(directory);
                    }
                }
            }
            else
            {
                // The separator has no leading slash, so the kept part ends in "/", e.g.
                // "/storage/ABCD-1234/", and Combine gives "/storage/ABCD-1234/DCIM".
                var defaultSeparator = "Android/data/";
                var androidFolderPath = storage.AbsolutePath.Split(defaultSeparator).FirstOrDefault();

                foreach (var folderName in folderNames)
                {
                    var path = System.IO.Path.Combine(androidFolderPath, folderName);

                    var directory = new File(path);

                    if (directory.Exists())
                    {
                        directories.Add(directory);
                    }
                }
            }

            return directories;
        }

        /// <summary>
        /// Returns the volume root for an app-specific folder path, for example
        /// "/storage/ABCD-1234/" for "/storage/ABCD-1234/Android/data/pkg/files", and null for any
        /// other path.
        /// </summary>
        public static File ConvertUserSDCardPathToRoot(File sdCard)
        {
            if (sdCard.AbsolutePath.Contains("/Android/data/") &&
                sdCard.AbsolutePath.EndsWith("/files"))
            {
                var defaultSeparator = "Android/data/";
                var androidFolderPath = sdCard.AbsolutePath.Split(defaultSeparator).FirstOrDefault();

                var file = new File(androidFolderPath);

                return file;
            }

            return null;
        }

        /// <summary>
        /// Lists the entries directly inside storage, or inside its volume root when storage is an
        /// app-specific folder, keeping only folders unless folderOnly is false and dropping hidden
        /// entries unless showHidenFiles is true.
        /// </summary>
        public static async Task<List<File>> GetParentDirectoriesAsync(File storage, bool folderOnly = true, bool showHidenFiles = false)
        {
            var isDefaultPath = true;

            if (storage.AbsolutePath.Contains("/Android/data/") &&
                storage.AbsolutePath.EndsWith("/files"))
            {
                isDefaultPath = false;
            }

            List<File> directories = new List<File>();

            if (isDefaultPath)
            {
                // ListFilesAsync gives null for a directory it cannot read, which lists nothing.
                var files = await storage.ListFilesAsync() ?? new File[0];

                if (folderOnly)
                {
                    // Filters are applied one after another, so with both defaults only visible
                    // folders remain.
                    files = files.Where(p => p.IsDirectory).ToArray();
                }

                if (!showHidenFiles)
                {
                    files = files.Where(p => !p.IsHidden).ToArray();
                }

                foreach (var file in files)
                {
                    // Entries that no longer exist when checked are left out of the result.
                    if (file.Exists())
                    {
                        directories.Add(file);
                    }
                }
            }
            else
            {
                var defaultSeparator = "Android/data/";
                var androidFolderPath = storage.AbsolutePath.Split(defaultSeparator).FirstOrDefault();

                // Same volume root derivation as in GetPublicDefaultDirectories; if that folder
                // does not exist the result is an empty list.
                var directory = new File(androidFolderPath);

                if (directory.Exists())
                {
                    var files = await directory.ListFilesAsync() ?? new File[0];

                    if (folderOnly)
                    {
                        files = files.Where(p => p.IsDirectory).ToArray();
                    }

                    if (!showHidenFiles)
                    {
                        files = files.Where(p => !p.IsHidden).ToArray();
                    }

                    foreach (var file in files)
                    {
                        if (file.Exists())
                        {
                            directories.Add(file);
                        }
                    }
                }
            }

            return directories;
        }

        /// <summary>
        /// Stores the activity and request code before launching the system tree picker, because
        /// the result arrives later through the activity's OnActivityResult.
        /// </summary>
        public static void PickDirectory(AppCompatActivity context, int onActivityResultCode = 45)
        {
            _context = context;

            _onActivityResultCode = onActivityResultCode;

            var tree = new Intent(Intent.ActionOpenDocumentTree);

            context.StartActivityForResult(tree, _onActivityResultCode);
        }

        /// <summary>
        /// Call from the OnActivityResult of the activity passed to PickDirectory. Returns null
        /// when no pick was started, the user cancelled, the request code differs, or no data came
        /// back.
        /// </summary>
        public static DocumentFile PickDirectoryOnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data, bool saveDocTree = true)
        {
            DocumentFile directory = null;

            if (_context == null)
            {
                return directory;
            }

            if (resultCode != Result.Ok)
            {
                return directory;
            }

            if (requestCode == _onActivityResultCode)
            {
                if (data != null)
                {
                    var uri = data.Data; // Intent data object

                    // The persistable grant keeps access to the tree across restarts, and
                    // GetPersistedDocumentTreeDirectory later finds it through
                    // PersistedUriPermissions.
                    _context.GrantUriPermission(_context.PackageName, uri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                    _context.ContentResolver.TakePersistableUriPermission(uri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);

                    directory = DocumentFile.FromTreeUri(_context, uri);

                    if (directory != null)
                    {
                        if (saveDocTree)
                        {
                            // GetPreferences is scoped to this activity, so the "treeUri" value
                            // can only be read back through an instance of the same activity
                            // class.
                            var _preferences = _context.GetPreferences(FileCreationMode.Private);
                            var _editor = _preferences.Edit();
                            _editor.PutString("treeUri", uri.ToString()).Apply();
                        }

                        // Raised only when a tree was built, after the URI has been saved.
                        ActivityResult?.Invoke(_context, directory);
                    }
                }
            }

            return directory;
        }

        /// <summary>
        /// Shows a tree location with the mainDirectory string resource in place of the volume
        /// part. For "/tree/primary:Music/document/primary:Music" the text after the last ':' is
        /// "Music", giving the resource text plus "/Music". A "/tree/primary:" path with no second
        /// ':' and any path not starting with "/tree/" comes back unchanged.
        /// </summary>
        public static string GetDisplayPath(Context context, DocumentFile treeUri)
        {
            if (treeUri == null)
            {
                return "";
            }

            var path = treeUri.Uri.Path;

            if (path.StartsWith("/tree/"))
            {
                var technicalPath = path.Remove(0, "/tree/".Length);

                if (technicalPath.StartsWith("primary:"))
                {
                    var removeFirstPart = technicalPath.Remove(0, "primary:".Length);

                    if (removeFirstPart.Contains(':'))
                    {
                        var mainDirectory = context.GetString(Resource.String.mainDirectory) + "/";
                        // Splitting the whole technical path on ':' and taking the last piece
                        // keeps only the relative folder after the final volume prefix.
                        var relativePath = technicalPath.Split(':').LastOrDefault();

                        var finalPath = mainDirectory + relativePath;

                        return finalPath;
                    }
                }
                else if (technicalPath.Contains(':'))
                {
                    var mainDirectory = context.GetString(Resource.String.mainDirectory) + "/";
                    var relativePath = technicalPath.Split(':').LastOrDefault();
                    var finalPath = mainDirectory + relativePath;

                    return finalPath;
                }
            }

            return path;
        }

        /// <summary>
        /// Same parsing as GetDisplayPath, but a primary tree maps to "/storage/emulated/0/" plus
        /// the relative path, e.g. ".../primary:Music" gives "/storage/emulated/0/Music".
        /// </summary>
        public static string GetRealPath(DocumentFile treeUri)
        {
            if (treeUri == null)
            {
                return "";
            }

            var path = treeUri.Uri.Path;

            if (path.StartsWith("/tree/"))
            {
                var technicalPath = path.Remove(0, "/tree/".Length);

                if (technicalPath.StartsWith("primary:"))
                {
                    var removeFirstPart = technicalPath.Remove(0, "primary:".Length);

                    if (removeFirstPart.Contains(':'))
                    {
                        var primaryRoot = "/storage/emulated/0/";
                        var relativePath = technicalPath.Split(':').LastOrDefault();

                        var finalPath = primaryRoot + relativePath;

                        return finalPath;
                    }
                }
                else if (technicalPath.Contains(':'))
                {
                    // For "ABCD-1234:Docs/document/ABCD-1234:Docs" the first piece is "ABCD-1234"
                    // and the last is "Docs", giving "/ABCD-1234/Docs".
                    var volume = technicalPath.Split(':').FirstOrDefault();
                    var relativePath = technicalPath.Split(':').LastOrDefault();
                    var finalPath = "/" + volume + "/" + relativePath;

                    return finalPath;
                }
            }

            return path;
        }

        /// <summary>
        /// Returns the first persisted URI permission as a tree, and falls back to the "treeUri"
        /// preference saved by PickDirectoryOnActivityResult only when there is none. Returns null
        /// when context is null or neither source yields a tree.
        /// </summary>
        public static DocumentFile GetPersistedDocumentTreeDirectory(AppCompatActivity context)
        {
            DocumentFile persistedUri = null;

            if (context == null)
            {
                return persistedUri;
            }

            var uris = context.ContentResolver.PersistedUriPermissions.ToList();

            if (uris != null && uris.Count > 0)
            {
                // When several trees are persisted, only the first one in the list is used.
                var docTree = uris.FirstOrDefault();

                if (docTree != null)
                {
                    persistedUri = DocumentFile.FromTreeUri(context, docTree.Uri);
                }
            }

            if (persistedUri == null)
            {
                // Retrieve the treeUri parameter value
                var _preferences = context.GetPreferences(FileCreationMode.Private);
                string treeUri = _preferences.GetString("treeUri", null);

                if (!string.IsNullOrEmpty(treeUri))
                {
                    var treeUriParse = Android.Net.Uri.Parse(treeUri);

                    if (treeUriParse != null)
                    {
                        persistedUri = DocumentFile.FromTreeUri(context, treeUriParse);
                    }
                }
            }

            return persistedUri;
        }
    }

    /// <summary>
    /// Plain holder filled by GetRootDirectories; RootName is not set there.
    /// </summary>
    public class RootInfo
    {
        /// <summary>
        /// "Internal Storage" for primary storage, or the volume folder name for an SD card.
        /// </summary>
        public string DisplayName { get; set; }

        public string RootName { get; set; }

        public File Root { get; set; }

        /// <summary>
        /// The SD card entry carries the "SD Card: " prefix, while the internal entry repeats its
        /// full path.
        /// </summary>
        public string DisplayPath { get; set; }

        public string FullPath { get; set; }
    }
}
