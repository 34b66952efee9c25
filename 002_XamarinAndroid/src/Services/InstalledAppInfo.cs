/*
 * Holds one installed app's data as PackageAppHelper.GetInstalledAppInfos fills it: label,
 * package, version name, icon, system flag, APK path and size, store link and dates.
 */
using Android.Graphics.Drawables;


namespace XamarinAndroid.Services
{
    public class InstalledAppInfo

    {

        public string AppName { get; set; }
        public string PackageName { get; set; }

        public string VersionName { get; set; }
        public string VersionCode { get; set; }

        public Drawable Icon { get; set; }

        public bool IsSystem { get; set; }
        public bool IsFavorite { get; set; }
        public string LastModified { get; set; }
        public bool IsSelected { get; set; }

        public string Size { get; set; }

        public string StoreLink { get; set; }
        public string FilePath { get; set; }

        public long SizeBytes { get; set; }

        /// <summary>
        /// Filled with the package's first-install time in milliseconds, while LastModified holds
        /// the APK file's own date as text.
        /// </summary>
        public long LastModifiedLong { get; set; }
        public string[] Permissions { get; set; }
    }
}
