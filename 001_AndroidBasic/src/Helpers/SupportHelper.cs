/*
 * Sends the user outside the app: to the app's store page, in the store app or else on the web, or
 * to any URL in a browser. It also fetches a remote JSON document with a blocking download that
 * yields null on failure.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Widget;
using AndroidX.AppCompat.App;
using Java.Lang;
using System;
using Uri = Android.Net.Uri;

namespace Android.Basic.Helpers
{
    public class SupportHelper
    {
       public static object GetDynamicMoreInfo()
        {
            object jsonObject = null;
            // Blocks the calling thread until the download ends or fails.
            var txtLink = Downloadstring("https://raw.githubusercontent.com/telleto/hosthson/main/developerInfo.json");
            // A failed or empty download leaves the result null.
            if (!string.IsNullOrEmpty(txtLink))
            {
                jsonObject = StorageHelper.DeserializeStringToObject<object>(txtLink);
            }
            return jsonObject;
        }
        public static void RateAndReview(Context context, string packageName = null)
        {
            // The store link uses the context's own package; packageName only feeds the web
            // fallback.
            string url = "market://details?id=" + context?.PackageName;
            try
            {
                // Throws NameNotFoundException when the Play Store is not installed.
                context.PackageManager.GetPackageInfo("com.android.vending", 0);
                Intent intent = new Intent(Intent.ActionView, Uri.Parse(url));
                context.StartActivity(intent);
            }
            catch (System.Exception e) when (e is Android.Content.PM.PackageManager.NameNotFoundException || e is ActivityNotFoundException)
            {
                System.Console.WriteLine(e.Message);
                // Without the store, or when it cannot handle the intent, the web page is opened
                // instead, if packageName is given.
                if (!string.IsNullOrEmpty(packageName))
                {
                    var url2 = "https://play.google.com/store/apps/details?id=" + packageName;
                    Intent intent = new Intent(Intent.ActionView, Uri.Parse(url2));
                    // The browser page is kept out of the history and cleared when the task is
                    // reset.
                    intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.ClearWhenTaskReset | ActivityFlags.ClearTop | ActivityFlags.MultipleTask);
                    context.StartActivity(intent);
                }
            }

        }
        public static void OpenBrowser(Context context, string url)
        {
            global::Android.Net.Uri uri = global::Android.Net.Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            // Throws ActivityNotFoundException when no app can view the URI.
            context.StartActivity(intent);

        }

        public static string Downloadstring(string txtFileUrl)
        {
            string txt;
            try
            {
                using (System.Net.WebClient wc = new System.Net.WebClient())
                {
                    txt = wc.DownloadString(txtFileUrl);
                }
            }
            catch
            {
                // Any error, such as no network or a bad URL, becomes null rather than an
                // exception.
                txt = null;
            }
            return txt;

        }
    }
}
