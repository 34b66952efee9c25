using System;
using System.Linq;
using AndroidX.Core.Content;
using Android.OS;
using Android.Content.PM;
using Java.IO;
using Xamarin.Essentials;
using Android.Net;
using Uri = Android.Net.Uri;

namespace Android.Basic.Helpers
{
    /// <summary>
    /// Field access can get complicated as each target has different requirements with outside package (camera, email, etc) access.
    /// This method will do it's best to get the correct location from your write and always use that to prevent issues.
    /// </summary>
    public static class FileProviderHelper
    {
        /// <summary>
        /// Never assigned in the shown code, so it stays false; when true, external media is
        /// treated as unmounted and the internal cache directory is used instead.
        /// </summary>
        internal static bool AlwaysFailExternalMediaAccess { get; }

        /// <summary>
        /// Checks only what the manifest requests, not whether the user granted it; the match
        /// ignores case and a missing permission list gives false.
        /// </summary>
        public static bool IsDeclaredInManifest(string permission)
        {
            var context = global::Android.App.Application.Context;
            var androidManifestPermissions = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.Permissions)?.RequestedPermissions;
            if (androidManifestPermissions == null)
                return false;

            return androidManifestPermissions.Any(r => r.Equals(permission, StringComparison.OrdinalIgnoreCase));
        }

        internal static File GetTemporaryDirectory()
        {
            // always need a child folder to isolate therefore if multiple file usage is in use then delete on exit would affect all still needing it
            var folder = new File(GetTemporaryRootDirectory(), "2203693cc04e0be7f4f024d5f9499e13");
            // Mkdirs and DeleteOnExit run on every call, so repeated calls return the same folder
            // and register it for deletion each time.
            folder.Mkdirs();
            folder.DeleteOnExit();

            return folder;
        }

        /// <summary>
        /// gets Temporary file's default location
        /// </summary>
        public static FileProviderLocation TemporaryLocation { get; }

        internal static File GetTemporaryRootDirectory()
        {
            // Internal skips every storage check and always returns the app cache directory.
            if (TemporaryLocation == FileProviderLocation.Internal)
                return global::Android.App.Application.Context.CacheDir;

            var preferExternal = TemporaryLocation == FileProviderLocation.External;

            // Below KitKat, writing to the external cache needs the WRITE_EXTERNAL_STORAGE
            // permission declared; without it an explicit External choice throws, otherwise the
            // code falls back to the internal cache.
            var SDKisInadequate = !HasApiLevel(BuildVersionCodes.Kitkat);
            if (SDKisInadequate) // https://developer.android.com/guide/topics/data/data-storage#ObbExternal
            {
                SDKisInadequate = !IsDeclaredInManifest("android.permission.WRITE_EXTERNAL_STORAGE");
                if (SDKisInadequate & preferExternal)
                    throw new Xamarin.Essentials.PermissionException($"Cannot access external storage, the explicitly chosen {nameof(FileProviderLocation)}.");
            }
            // Lollipop added the per-path GetExternalStorageState; older releases only have
            // GetStorageState.
            var mountState = HasApiLevel(BuildVersionCodes.Lollipop)
                ? global::Android.OS.Environment.GetExternalStorageState(global::Android.App.Application.Context.ExternalCacheDir)
                : global::Android.OS.Environment.GetStorageState(global::Android.App.Application.Context.ExternalCacheDir);
            bool mounted = mountState == global::Android.OS.Environment.MediaMounted;
            if (AlwaysFailExternalMediaAccess)
                mounted = false;

            // An explicit External choice throws rather than falling back silently; any other
            // location falls back to the internal cache.
            if (preferExternal && !mounted)
                throw new InvalidOperationException("Unable to access the external storage, the media is not mounted.");

            if (SDKisInadequate | !mounted)
                return global::Android.App.Application.Context.CacheDir;
            var storageDir = global::Android.App.Application.Context.ExternalCacheDir;
            return storageDir;
        }

        internal static bool IsFileInPublicLocation(string filename)
        {
            // Canonical paths resolve "..", symlinks and relative segments, so the prefix test
            // below compares real locations.
            filename = new Java.IO.File(filename).CanonicalPath;
            var publicLocations = new[] {
                global::Android.OS.Environment.ExternalStorageDirectory?.CanonicalPath,
                global::Android.App.Application.Context?.ExternalCacheDir?.CanonicalPath
            };
            // From API 24 (N) the app cache directory also counts as shareable, so files there are
            // not copied.
            if (HasApiLevelN)
                publicLocations = publicLocations.Append(global::Android.App.Application.Context?.CacheDir?.CanonicalPath).ToArray(); // CacheDir is considered a public location for SDK24+(only for sharing)

            var isPublic = false;
            foreach (var publicLocation in publicLocations)
            {
                if (string.IsNullOrWhiteSpace(publicLocation))
                    continue;
                // Both paths end in a separator, so only the location itself or a file inside it
                // matches, not a sibling whose name starts the same; case is ignored.
                var path = filename.EndsWith(Java.IO.File.Separator) ? filename : filename + Java.IO.File.Separator;
                var found = path.StartsWith(publicLocation.EndsWith(Java.IO.File.Separator) ? publicLocation : publicLocation + Java.IO.File.Separator, StringComparison.OrdinalIgnoreCase);
                if (found)
                {
                    // filename is in a public location
                    isPublic = true;
                    break;
                }
            }

            return isPublic;
        }


        /// <summary>
        ///  gets a FileProvider content that can be used generically in Xamarin to support .NET FileSystem streams and Android FileProvider WITHOUT DOING THOUSD LINES OF BLEEDING CODE
        /// This will automagically choose internal or external storage for you with logic relevant for this platform, version and target within.
        /// </summary>
        /// <param name="inputFile">file to be shared</param>
        /// <returns>File Uri from Android FileProvider</returns>
        public static Uri GetShareableFileUri(Java.IO.File inputFile)
        {
            // Files already in a public location are shared in place; anything else is copied into
            // a temporary folder first.
            ShareFile shareFile =new ShareFile(inputFile.Path);
            Java.IO.File finalFiletoShare;
            if (IsFileInPublicLocation(shareFile.FullPath))
            {
                finalFiletoShare = new Java.IO.File(shareFile.FullPath);
            }
            else
            {
                // copy the file into public folder while maintaining the original file name
                var dir = GetTemporaryDirectory();
                // Each share gets its own GUID subfolder, so two files with the same name never
                // overwrite each other and the original file name survives.
                var cachingDir = new Java.IO.File(dir, Guid.NewGuid().ToString("N"));
                cachingDir.Mkdirs();
                cachingDir.DeleteOnExit();
                var sendTofile = new Java.IO.File(cachingDir, inputFile.Name);
                sendTofile.DeleteOnExit();
                // https://developer.android.com/training/secure-file-sharing/setup-sharing#file-path-values
                var uri = Uri.Parse(shareFile.FullPath);
                // A content URI cannot be opened as a path, so it is streamed through the
                // ContentResolver; other paths are copied with System.IO.File.Copy.
                if (uri.Scheme == "content")
                {
                    using (var iStream = global::Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
                    {
                        using (System.IO.FileStream fs = System.IO.File.Create(sendTofile.CanonicalPath))
                        {
                            iStream.CopyTo(fs);                            
                        }
                    }
                }
                else
                {
                    System.IO.File.Copy(shareFile.FullPath, sendTofile.CanonicalPath);
                }
                finalFiletoShare = sendTofile;
            }

            // From API 24 a FileProvider content URI is needed; its authority
            // "<package>.fileProvider" must match the provider declared in the manifest, or
            // GetUriForFile throws.
            if (HasApiLevelN) // https://developer.android.com/training/secure-file-sharing/setup-sharing#GetTypeOfShare
            {
                var authority = global::Android.App.Application.Context.PackageName + ".fileProvider";
                var fileUri = AndroidX.Core.Content.FileProvider.GetUriForFile(global::Android.App.Application.Context, authority, finalFiletoShare);

                return fileUri;
            }
            else
            {
                return Uri.FromFile(finalFiletoShare);
            }
        }
        internal static bool HasApiLevelN
        {
            get { return HasApiLevel(BuildVersionCodes.N); }
        }

        private static int? sdkInt;
        internal static int SdkInt
        {
            get
            {
                // The SDK level is read once and cached, because it cannot change while the
                // process runs.
                int SDK_INT = sdkInt ?? (int)global::Android.OS.Build.VERSION.SdkInt;
                if (sdkInt == null)
                    sdkInt = SDK_INT;
                return SDK_INT;
            }
        }

        internal static bool HasApiLevel(BuildVersionCodes versionCode)
        {
            return SdkInt >= (int)versionCode;
        }
    }
}
