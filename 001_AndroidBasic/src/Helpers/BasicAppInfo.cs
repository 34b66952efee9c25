/*
 * Returns the installed app's version name from the package manager, using flags 0.
 */
using Android.Content;

namespace Android.Basic.Helpers
{
    public class BasicAppInfo
    {
        public static string GetVersionName(Context context)
        {
            return context.PackageManager.GetPackageInfo(context.PackageName,
               0).VersionName;
        }
    }
}
