/*
 * Reads installed packages through Android's PackageManager into InstalledAppInfo records, then
 * acts on them: opening an app or its system settings page, uninstalling, sharing files, and
 * copying APK files to storage. State is shared through static fields. GetInstalledAppInfos sets
 * packageManager and the installedAppInfos cache, and UnInstallApp and GetAppFirstInstallTime read
 * packageManager, so a scan has to come first. Scan progress goes out through LoadingItemsUpdated
 * as StatusInfo values, and a finished uninstall through UninstallAppSuccessded. Each copy streams
 * through a 16 KB buffer into one of three places: a temp folder (RenameFile), a user-chosen
 * folder (documentFile), or an APK-Share folder on a storage volume.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using System.Linq;

using Android.Graphics.Drawables;

using Android.Content;
using Android.Widget;
using Android.Net;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Content.PM;
using System.Threading.Tasks;
using Android.Basic.Helpers;
using Android.Basic;
using Java.IO;
using AndroidX.DocumentFile.Provider;
using Java.Text;
using Java.Util;

namespace XamarinAndroid.Services
{
    public class PackageAppHelper

    {
        public static bool OpenInSystemDetail = false;
        public static int SortBy = 0;
        public static Dictionary<string, InstalledAppInfo> SelectedAppInfos = new Dictionary<string, InstalledAppInfo>();

        /// <summary>
        /// When set, SaveAPKToSDCardAsync writes into this folder first, through the content
        /// resolver, instead of a file-system path.
        /// </summary>
        public static DocumentFile documentFile;
        public const string BackupFolderName = "APK-Share";

        /// <summary>
        /// Taken from the activity on the first scan and reused afterwards; UnInstallApp's timer
        /// reads it directly.
        /// </summary>
        public static PackageManager packageManager;
        /// <summary>
        /// Cache of the latest full scan, replaced when a scan finishes.
        /// </summary>
        public static List<InstalledAppInfo> installedAppInfos;

        /// <summary>
        /// Sum of APK file lengths from the latest scan, reset to 0 at the start of each scan.
        /// </summary>
        private static long currentSize = 0;
        /// <summary>
        /// Progress as "done/total" from the latest scan; the cached path reports it again
        /// unchanged.
        /// </summary>
        public static string StatusText = "0/0";

        /// <summary>
        /// Selects the second storage volume over primary external storage when more than one
        /// volume exists.
        /// </summary>
        public static bool TryToSaveSDCard = true;
        /// <summary>
        /// When true, an existing target file stops the path-based save with a toast and a null
        /// result instead of overwriting it.
        /// </summary>
        private static bool FailedIfExist = false;

        public static bool IsRealRemovableSdCard(Context context)
        {
            // GetExternalFilesDirs returns one app-specific directory per storage volume, so two
            // or more entries mean a second volume is present.
            return ContextCompat.GetExternalFilesDirs(context, null).Length >= 2;
        }


        /// <summary>
        /// Opens the system application-details screen for the package through a "package:" URI.
        /// NewTask lets this start from a context that is not an activity. Failures are shown as a
        /// toast.
        /// </summary>
        public static void LaunchAppDetail(Context context, InstalledAppInfo installedAppInfo)
        {
            try
            {

                var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                intent.AddFlags(ActivityFlags.NewTask);
                var uri = Android.Net.Uri.FromParts("package", installedAppInfo.PackageName, null);
                intent.SetData(uri);
                context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Toast.MakeText(context, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Raised with a null sender for each app processed during a scan and once on a cache hit;
        /// during a scan it fires on a thread-pool thread, so UI handlers must marshal back.
        /// </summary>
        public static event EventHandler<StatusInfo> LoadingItemsUpdated;
        /// <summary>
        /// Returns the cached list only when it exists, refresh is false and it contains at least
        /// one system app. A list loaded without system apps therefore triggers a fresh scan on
        /// every call. Otherwise it enumerates packages on a background task, skipping system apps
        /// unless loadSystems is true, and builds a new list that also replaces the cache.
        /// </summary>
        public static async Task<List<InstalledAppInfo>> GetInstalledAppInfos(AppCompatActivity context, bool refresh = false, bool loadSystems = false)
        {
            bool systemApps = false, loaded = false;
            if (installedAppInfos != null && installedAppInfos.Count > 0)
            {
                // The cached list holds system apps only when an earlier scan ran with
                // loadSystems, which is what makes the cache reusable here.
                systemApps = installedAppInfos.Where(p => p.IsSystem).Count() > 0;
                loaded = true;
            }
            if (loaded && !refresh && systemApps)
            {
                StatusInfo status = new StatusInfo();
                status.CountText = StatusText;
                status.AppCounter = installedAppInfos.Count.ToString();
                status.CurrentSize = "0 B/" + ConvertSize(currentSize);
                // The cached path reports completion at once: 100 percent, with the stored count
                // and total size.
                status.Percentage = 100;
                status.PercentageText = status.Percentage.ToString() + "%";
                LoadingItemsUpdated?.Invoke(null, status);
                return installedAppInfos;
            }
            List<InstalledAppInfo> installedAppInfo = new List<InstalledAppInfo>();
            // Package enumeration, icon loading and file access all run off the calling thread.
            await Task.Run(() =>
            {
                // Captured once and then kept for all later calls, including those from other
                // methods.
                if (packageManager == null)
                {
                    packageManager = context.PackageManager;
                }
                IList<ApplicationInfo> allApps = packageManager.GetInstalledApplications(PackageInfoFlags.MetaData);
                List<ApplicationInfo> appInfos = new List<ApplicationInfo>();
                if (loadSystems)
                {
                    appInfos = allApps.ToList();
                }
                else
                {
                    foreach (var appInfo in allApps)
                    {
                        // A package counts as a system app when the System bit is set in its
                        // ApplicationInfo flags.
                        var isSystem = (appInfo.Flags & ApplicationInfoFlags.System) != 0;
                        if (isSystem is false)
                        {
                            appInfos.Add(appInfo);
                        }
                    }
                }

                // The denominator for progress; the loop only runs when it is at least 1, so
                // Percent never divides by zero here.
                var totalCount = appInfos.Count();
                int appCounter = 0;
                currentSize = 0;



                foreach (var appInfo in appInfos)
                {
                    InstalledAppInfo app = new InstalledAppInfo();
                    app.AppName = appInfo.LoadLabel(packageManager);
                    app.PackageName = appInfo.PackageName;
                    app.VersionName = packageManager.GetPackageInfo(appInfo.PackageName, 0).VersionName;
                    app.Icon = appInfo.LoadIcon(packageManager);
                    app.IsSystem = (appInfo.Flags & ApplicationInfoFlags.System) != 0;
                    var sourceDir = appInfo.SourceDir;
                    app.FilePath = sourceDir;
                    var file = new Java.IO.File(sourceDir);
                    // Java's File.length returns 0 for a path it cannot read, so such an app adds
                    // nothing to currentSize.
                    var fileLength = file.Length();
                    app.Size = ConvertSize(fileLength);
                    app.SizeBytes = fileLength;
                    currentSize += fileLength;
                    // Holds the first install time in milliseconds, or 0 when the lookup fails,
                    // and not the file date.
                    app.LastModifiedLong = GetAppFirstInstallTime(context, appInfo.PackageName);

                    var lastmodified = file.LastModified();
                    // The APK file's last-modified time is formatted as day-month-year text for
                    // display.
                    DateFormat df = new SimpleDateFormat("dd-MM-yyyy");
                    string reportDate = df.Format(new Java.Util.Date(lastmodified));
                    app.LastModified = reportDate;
                    // Play Store details link built from the package name alone; whether the app
                    // is listed there is not checked.
                    app.StoreLink = "https://play.google.com/store/apps/details?id=" + appInfo.PackageName;
                    installedAppInfo.Add(app);
                    appCounter++;
                    StatusText = appCounter.ToString() + "/" + totalCount.ToString();
                    StatusInfo status = new StatusInfo();
                    status.CountText = StatusText;
                    status.AppCounter = appCounter.ToString();
                    status.CurrentSize = "0 B/" + ConvertSize(currentSize);
                    // Rounded to a whole percent: after 1 of 8 apps, 12.5 rounds to even and gives
                    // 12.
                    status.Percentage = PercentageHelper.Percent(appCounter, totalCount);
                    status.PercentageText = status.Percentage.ToString() + "%";
                    LoadingItemsUpdated?.Invoke(null, status);
                }
                // The cache is replaced only after every app is processed, so a scan that throws
                // partway leaves the previous cache in place.
                installedAppInfos = installedAppInfo;
            });
            return installedAppInfo;
        }


        /// <summary>
        /// Picks the largest binary unit whose value is at least 1, rounded to two places: 1536
        /// gives "1.5 KB", and exactly 1024 gives "1 KB".
        /// </summary>
        public static string ConvertSize(long value)
        {
            // Zero is handled first; any value below 1 KB falls through to the plain byte branch.
            if (value == 0)
            {
                return "0 B";
            }
            else
            {
                int digits = 2;
                // Each unit is rounded before it is compared, so values just under a boundary move
                // up a unit: 1048575 bytes gives MB = 1.00 and prints "1 MB", not "1024 KB".
                double TB = Math.Round((double)value / 1099511627776, digits);
                double GB = Math.Round((double)value / 1073741824, digits);
                double MB = Math.Round((double)value / 1048576, digits);
                double KB = Math.Round((double)value / 1024, digits);
                // The output uses string.Format with the current culture, so the decimal separator
                // follows the device locale.
                string formatedValue = TB >= 1
                ? string.Format("{0} TB", TB)
                : GB >= 1
                    ? string.Format("{0} GB", GB)
                    : MB >= 1
                        ? string.Format("{0} MB", MB)
                        : KB >= 1
                            ? string.Format("{0} KB", KB)
                            : string.Format("{0} B", Math.Round((double)value, digits))
                            ;
                return formatedValue;
            }
        }

        public static void LaunchApp(Context context, InstalledAppInfo appInfo)
        {
            try
            {
                // GetLaunchIntentForPackage returns null for packages without a launcher activity;
                // the failure is then shown in a toast.
                var intent = context.PackageManager.GetLaunchIntentForPackage(appInfo.PackageName);
                context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Toast.MakeText(context, ex.Message, ToastLength.Long).Show();
            }

        }

        /// <summary>
        /// Builds file:// URIs straight from the files; ShareMultipleAPKs goes through the file
        /// provider helper instead.
        /// </summary>
        public static void ShareMultipleFiles(Context context, List<Java.IO.File> files)
        {
            Intent intent = new Intent();
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            intent.SetAction(Intent.ActionSendMultiple);
            intent.SetType("*/*");

            var uris = new List<IParcelable>();


            foreach (var file in files)
            {
                Android.Net.Uri uri = Android.Net.Uri.FromFile(file);
                uris.Add(uri);
            }
            // All URIs go in one ExtraStream list for ActionSendMultiple, and the intent is
            // started without a chooser.
            intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
            context.StartActivity(intent);
        }
        public static void ShareMultipleAPKs(Context context, List<Java.IO.File> files)
        {

            var uris = new List<IParcelable>();
            foreach (var file in files)
            {
                // Each file is turned into a URI through the file provider helper before it is
                // shared.
                var uri = FileProviderHelper.GetShareableFileUri(file);
                uris.Add(uri);
            }

            Intent emailIntent = new Intent();
            emailIntent.SetAction(Intent.ActionSendMultiple);
            emailIntent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
            emailIntent.SetType("*/*");

            // Wrapped in a chooser with a fixed title, so the user always picks the target app.
            context.StartActivity(Intent.CreateChooser(emailIntent, "Share APKs to.."));

        }


        /// <summary>
        /// Returns the "TempFile" folder under the app's local application-data path and creates it
        /// if needed. It never returns null here.
        /// </summary>
        public static Java.IO.File GetDirectory()
        {
            Java.IO.File fileDir = null;
            string path = Java.IO.File.Separator + "TempFile";
            string folderSDCard = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

            fileDir = new Java.IO.File(folderSDCard + path);
            fileDir.Mkdirs();
            return fileDir;
        }

        /// <summary>
        /// Non-recursive listing of the entries directly inside the folder.
        /// </summary>
        private static Java.IO.File[] GetFiles(string directoryPath)
        {
            Java.IO.File directory = new Java.IO.File(directoryPath);
            Java.IO.File[] files = directory.ListFiles();
            return files;
        }

        /// <summary>
        /// Deletes each entry in the temp folder, ignoring per-file results, and reports true once
        /// the loop ends.
        /// </summary>
        public static bool CleanFolder()
        {
            bool isClean = false;
            var directory = GetDirectory();
            if (directory == null)
            {
                isClean = false;
            }
            else
            {
                var files = GetFiles(directory.AbsolutePath);
                foreach (var file in files)
                {
                    var deleted = file.Delete();
                }
                isClean = true;
            }

            return isClean;
        }

        /// <summary>
        /// Copies inputFile into the temp folder under a sanitized new name and leaves the original
        /// in place. It returns the target File even when the input does not exist; in that case
        /// nothing is written.
        /// </summary>
        public static Java.IO.File RenameFile(Java.IO.File inputFile, string newFileName, bool insertDate = false)
        {
            newFileName = StorageHelper.GetValidFileName(newFileName);
            Java.IO.File fileDir = GetDirectory();
            if (insertDate)
            {

                // The stamp is month-day-year plus hours, minutes and seconds, so two copies made
                // within the same second get the same name.
                string now = System.DateTime.Now.ToString("MM-dd-yy-HHmmss");
                if (newFileName.Contains("."))
                {
                    // Only the text after the last dot counts as the extension: "a.b.apk" becomes
                    // "a.b-" plus the stamp plus ".apk".
                    string ext = newFileName.Split('.', StringSplitOptions.None).LastOrDefault();
                    newFileName = newFileName.Substring(0, newFileName.Length - ext.Length);
                    if (newFileName.EndsWith('.'))
                        newFileName = newFileName.TrimEnd('.');

                    newFileName = newFileName + "-" + now + "." + ext;
                }
                else
                {
                    // A name without a dot gets the stamp appended directly, with no separator.
                    newFileName = newFileName + now;
                }

            }
            Java.IO.File file = new Java.IO.File(fileDir + Java.IO.File.Separator + newFileName);
            if (inputFile.Exists())
            {
                byte[] b = new byte[16384];
                using (var inStream = new FileInputStream(inputFile))
                {
                    // FileOutputStream replaces any file already at the target path.
                    using (var outStream = new FileOutputStream(file))
                    {
                        int bytesRead;
                        while ((bytesRead = inStream.Read(b)) > 0)
                        {
                            outStream.Write(b, 0, bytesRead);
                        }
                    }
                }
            }
            return file;
        }



        public static event EventHandler<bool> UninstallAppSuccessded;

        /// <summary>
        /// Opens the system uninstall screen, then polls every second on a timer thread until the
        /// package can no longer be found. It then raises UninstallAppSuccessded with appInfo as
        /// sender and stops the timer. If the user cancels, polling keeps going, because only a
        /// missing package stops it.
        /// </summary>
        public static void UnInstallApp(Context context, InstalledAppInfo appInfo)
        {
            try
            {
                System.Timers.Timer UninstallCheckTimer = new System.Timers.Timer();
                var intent = new Intent(Intent.ActionDelete);
                intent.SetData(Android.Net.Uri.Parse("package:" + appInfo.PackageName));
                context.StartActivity(intent);
                UninstallCheckTimer.Start();
                UninstallCheckTimer.Interval = 1000;
                UninstallCheckTimer.Enabled = true;
                UninstallCheckTimer.Elapsed += (object sender, ElapsedEventArgs e) =>
                {
                    bool isInstalled = false;
                    try
                    {
                        // GetPackageInfo throws NameNotFoundException for a package that is gone,
                        // and that exception is how removal is detected.
                        packageManager.GetPackageInfo(appInfo.PackageName, 0);
                        isInstalled = true;
                    }
                    catch (PackageManager.NameNotFoundException)
                    {
                        isInstalled = false;
                    }
                    if (isInstalled == false)
                    {
                        UninstallAppSuccessded?.Invoke(appInfo, true);
                        UninstallCheckTimer.Stop();
                        UninstallCheckTimer.Dispose();
                    }
                };
                UninstallCheckTimer.Start();
            }
            catch { }


        }

        public static bool IsStoragePermissionGranted(Context context)
        {
            // Runtime permission is checked on API 23 and up; when missing, a request is sent
            // through MainActivity.Current with request code 1 and false is returned right away,
            // before the user answers.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                {
                    return true;
                }
                else
                {
                    ActivityCompat.RequestPermissions(MainActivity.Current, new string[]
                    {
                        Android.Manifest.Permission.WriteExternalStorage
                    }, 1);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the whole file into one array. Lengths that do not fit in an int are rejected
        /// before allocating, and the file is closed in finally on every path.
        /// </summary>
        public static byte[] ReadFile(Java.IO.File file)
        {
            RandomAccessFile f = new RandomAccessFile(file, "r");
            try
            {
                long longlength = f.Length();
                int length = (int)longlength;
                // The cast wraps for files of 2 GB and more, so the round trip through int detects
                // files too large for one array.
                if (length != longlength)
                    throw new IOException("File size >= 2 GB");
                byte[] data = new byte[length];
                f.ReadFully(data);
                return data;
            }
            finally
            {
                f.Close();
            }
        }


        /// <summary>
        /// Runs synchronously despite the name. A chosen folder (documentFile) takes priority;
        /// otherwise the copy goes to the second storage volume when TryToSaveSDCard is set, or to
        /// primary external storage. Returns a display path, or null when the copy fails or the
        /// target exists and FailedIfExist is set.
        /// </summary>
        public static string SaveAPKToSDCardAsync(Context context, InstalledAppInfo appInfo)
        {


            string path = null;
            try
            {
                // The app label is sanitized once and used for both the chosen-folder name and the
                // path-based file name.
                var appName = StorageHelper.GetValidFileName(appInfo.AppName);
                // Default display prefix; it changes to "SD Card: " only when the second volume is
                // used.
                path = "Internal Storage: ";
                Java.IO.File actual = new Java.IO.File(appInfo.FilePath);
                string folderName = Java.IO.File.Separator + BackupFolderName;


                Java.IO.File destinationDir = null;
                if (documentFile != null)
                {
                    // Names are compared in lower case. A label not ending in ".apk" gets the
                    // suffix and is lowercased, so "My App" is matched against "my app.apk".
                    string name = appName.ToLower().EndsWith(".apk") ? appName : (appName + ".apk").ToLower();
                    var apkFile = documentFile.ListFiles().Where(p => p.Name.ToLower() == name).FirstOrDefault();
                    if (apkFile == null)
                        apkFile = documentFile.CreateFile("application/vnd.android.package-archive", appName);

                    // When the document cannot be created, the method falls through to the
                    // file-path save below.
                    if (apkFile != null)
                    {
                        byte[] b = new byte[16384];
                        using (var inStream = new FileInputStream(actual))
                        {

                            using (var outStream = context.ContentResolver.OpenOutputStream(apkFile.Uri))
                            {
                                int bytesRead;
                                while ((bytesRead = inStream.Read(b)) > 0)
                                {
                                    outStream.Write(b, 0, bytesRead);
                                }
                            }
                        }

                        // The chosen folder's display path is returned after a toast, skipping the
                        // volume logic entirely.
                        path = RootDirectory.GetDisplayPath(context, documentFile);
                        string message = context.GetString(Resource.String.e_saved_location)
                            + "\n" + path;
                        Toast.MakeText(context, message, ToastLength.Long).Show();
                        return path;
                    }



                }

                // Index 0 is the primary volume's app directory; any later entries belong to other
                // volumes.
                var externalMediaDirs = context.GetExternalFilesDirs(null);

                // With a single volume, the copy goes to the root of primary external storage.
                if (externalMediaDirs == null || externalMediaDirs.Count() <= 1)
                {
                    destinationDir = Android.OS.Environment.ExternalStorageDirectory;
                    path += folderName;
                }
                else
                {
                    if (TryToSaveSDCard)
                    {
                        // An entry can be null when that volume is not currently available, which
                        // the next check handles.
                        destinationDir = externalMediaDirs[1];
                        if (destinationDir != null)
                        {
                            // Keeps the path from "Android" onward for display:
                            // "/storage/ABCD-1234/Android/data/..." shows as "SD Card:
                            // Android/data/..." plus the folder name.
                            var androidIndex = destinationDir.AbsolutePath.IndexOf("Android");
                            var androidFolderPath = destinationDir.AbsolutePath.Substring(androidIndex);
                            var volumeRoot = destinationDir.AbsolutePath.Replace(androidFolderPath, "");
                            var relativePath = destinationDir.AbsolutePath.Replace(volumeRoot, "");
                            path = "SD Card: " + relativePath + folderName;

                        }
                        else
                        {
                            destinationDir = Android.OS.Environment.ExternalStorageDirectory;
                            path += folderName;
                        }

                    }
                    else
                    {
                        destinationDir = Android.OS.Environment.ExternalStorageDirectory;
                        path += folderName;
                    }
                }


                // The backup lands in destinationDir plus "APK-Share": the primary volume's root,
                // or the card's app-specific directory.
                var folder = new Java.IO.File(destinationDir + folderName);
                folder.Mkdirs();
                // The target is always "<label>.apk" inside the folder, whatever name the source
                // APK file has.
                Java.IO.File desFile = new Java.IO.File(folder + Java.IO.File.Separator + appName + ".apk");

                if (desFile.Exists() && FailedIfExist)
                {
                    Toast.MakeText(context, appInfo.AppName + " already exist!", ToastLength.Long).Show();
                    return null;
                }
                try
                {
                    // An existing file is overwritten in place, because FileOutputStream truncates
                    // it before writing.
                    if (!desFile.Exists())
                    {
                        desFile.CreateNewFile();
                    }
                    byte[] b = new byte[16384];
                    using (var inStream = new FileInputStream(actual))
                    {
                        using (var outStream = new FileOutputStream(desFile))
                        {
                            int bytesRead;
                            while ((bytesRead = inStream.Read(b)) > 0)
                            {
                                outStream.Write(b, 0, bytesRead);
                            }
                        }
                    }
                    var message = context.GetString(Resource.String.e_saved_location)
                        + "\n" + path; ;
                    Toast.MakeText(context, message, ToastLength.Long).Show();

                }
                catch (Java.Lang.RuntimeException)
                {
                    // Only the toast throws this, on a worker thread, after the copy is done.
                }
                catch (Exception ex)
                {
                    // Any other failure during the copy makes the method return null instead of
                    // the display path.
                    path = null;
                }


            }
            catch (Java.Lang.RuntimeException)
            {
                // Only the toast throws this, on a worker thread, after the copy is done.
            }
            catch (Exception ex)
            {
                path = null;
            }

            return path;
        }


        /// <summary>
        /// Returns the install time in milliseconds since the Unix epoch, or 0 on any failure,
        /// including an unset packageManager.
        /// </summary>
        public static long GetAppFirstInstallTime(Context context, string packageName)
        {
            long unixtime;


            try
            {
                // Above Froyo the package's FirstInstallTime is used; otherwise the APK file's
                // last-modified time stands in for it.
                if (Build.VERSION.SdkInt > BuildVersionCodes.Froyo)
                {
                    PackageInfo packageInfo = packageManager.GetPackageInfo(packageName, 0);
                    unixtime = packageInfo.FirstInstallTime;
                }
                else
                {
                    var applicationInfo = packageManager.GetApplicationInfo(packageName, 0);
                    string dir = applicationInfo.SourceDir;
                    unixtime = new Java.IO.File(dir).LastModified();
                }

            }
            catch
            {
                unixtime = 0;
            }
            return unixtime;
        }
    }
}
