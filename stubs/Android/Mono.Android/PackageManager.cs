// Stand-in for Mono.Android's Android.Content.PM: the package manager over the device's installed
// packages (device.json) and the app's own manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using StandIn;

namespace Android.Util
{
    /// <summary>
    /// Package queries answer from the device's package list and the app's own entry.
    /// </summary>
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum LaunchMode { SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags] public enum ApplicationInfoFlags { System = 1 }

    [Flags] public enum PackageInfoFlags { Permissions = 4096, MetaData = 128 }

    public class ActivityInfo : Java.Lang.Object { }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal PackageEntry Entry;
        public string PackageName => Entry.Name;
        public string SourceDir => Phone.ApkPath(Entry);
        public ApplicationInfoFlags Flags => Entry.System ? ApplicationInfoFlags.System : 0;
        public string LoadLabel(PackageManager pm) => Entry.Label ?? Entry.Name;
        public Drawable LoadIcon(PackageManager pm) => new("icon:" + Entry.Name);
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public long FirstInstallTime { get; internal set; }
        public IList<string> RequestedPermissions { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string message) : base(message) { }
        }

        static PackageEntry Find(string packageName) =>
            packageName == Phone.Package ? Phone.Own
            : Phone.FindPackage(packageName) ?? throw new NameNotFoundException(packageName);

        public IList<ApplicationInfo> GetInstalledApplications(PackageInfoFlags flags) =>
            Phone.Info.Packages.ToList().Select(p => new ApplicationInfo { Entry = p }).ToList();

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) =>
            new() { Entry = Find(packageName) };

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var p = Find(packageName);
            return new PackageInfo
            {
                VersionName = p.VersionName, FirstInstallTime = p.FirstInstallTime,
                // Without the flag Android leaves the list out.
                RequestedPermissions = flags.HasFlag(PackageInfoFlags.Permissions) && p.Permissions.Count > 0 ? p.Permissions.ToList() : null
            };
        }

        /// <summary>Reads the versionName from the AndroidManifest.xml inside the apk; null when the
        /// file is no package archive.</summary>
        public PackageInfo GetPackageArchiveInfo(string archiveFilePath, PackageInfoFlags flags)
        {
            // The manifest is read as plain XML, so the binary manifest of a built apk raises
            // XmlException and gives null; only VersionName is filled.
            try
            {
                using var zip = ZipFile.OpenRead(archiveFilePath);
                using var stream = zip.GetEntry("AndroidManifest.xml")?.Open();
                if (stream == null) return null;
                var root = XDocument.Load(stream).Root;
                return new PackageInfo { VersionName = (string)root.Attribute(ResourceTable.AndroidNs + "versionName") };
            }
            catch (Exception e) when (e is IOException or InvalidDataException or System.Xml.XmlException)
            {
                return null;
            }
        }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            var p = Phone.FindPackage(packageName);
            if (p == null || !p.Launchable) return null;
            // The intent carries only the action and package, not the launcher component or
            // new-task flag that Android's carries.
            return new Intent(Intent.ActionMain) { Package = packageName };
        }
    }
}
