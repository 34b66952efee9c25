/*
 * Shows a simpler detail screen for the app held in the static installedAppInfo: icon and name on
 * a themed card, and the requested permissions as one text block. OnCreate finishes at once when
 * no app is set. Otherwise it applies the theme, subscribes to ThemeHelper's ThemeChanged event
 * and calls LoadData. A theme change recreates the activity so everything is rebuilt with the new
 * colors, and OnDestroy drops the subscription.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.View.Menu;
using AndroidX.CardView.Widget;
using XamarinAndroid.Data;
using XamarinAndroid.Services;
using Android.Basic;
using Android.Basic.Helpers;
using Android.Basic.UI;
using XamarinAndroid.Styles;
using Java.Text;
using Java.Util;
using Java.IO;

namespace XamarinAndroid.Activities
{
    [Activity(Label = "@string/more_option")]
    public class DetailActivity : AppCompatActivity
    {
        static int backgroundId;
        static int themeStyleId;
        Color textColor, accent;
        /// <summary>
        /// Set by the caller before starting this activity; LoadData writes the requested
        /// permissions back into it.
        /// </summary>
        public static InstalledAppInfo installedAppInfo;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A restored process has lost the static app, so there is nothing to show.
            if (installedAppInfo == null)
            {
                Finish();
                return;
            }
            themeStyleId = ThemeHelper.GetApplicationColorStyle();
            backgroundId = ThemeHelper.GetMainActivityThemeDrawable();
            Window.SetBackgroundDrawableResource(backgroundId);
            SetTheme(themeStyleId);
            SetContentView(Resource.Layout.activityAppDetail);
            textColor = ThemeHelper.GetThemeTextColor();
            accent = ThemeHelper.GetAccentColor();
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // Removed again in OnDestroy.
            ThemeHelper.Current.ThemeChanged += Current_ThemeChanged;
            LoadData();
        }
        public void LoadData()
        {
            #region packageInfo
            // RequestedPermissions is null for an app that requests none, which leaves any earlier
            // Permissions value in place.
            var packageInfo = PackageAppHelper.packageManager.GetPackageInfo(installedAppInfo.PackageName, PackageInfoFlags.Permissions);
            if (packageInfo.RequestedPermissions != null)
            {
                installedAppInfo.Permissions = packageInfo.RequestedPermissions.ToArray();
            }
            #endregion

            #region appInfo (title,package,icon)
            var cardColor = ThemeHelper.IsDark ? Color.ParseColor("#303030") : Color.White;
            var cdApk = FindViewById<CardView>(Resource.Id.cdInfo);
            // The card is tinted dark grey in a dark theme and white otherwise.
            cdApk.SetCardBackgroundColor(cardColor);
            var ivIcon = FindViewById<ImageView>(Resource.Id.ivApkInfoIcon);
            ivIcon.SetImageDrawable(installedAppInfo.Icon);
            var tvApkName = FindViewById<TextView>(Resource.Id.tvApkInfoName);
            tvApkName.Text = installedAppInfo.AppName;
            #endregion

            #region permission
            var tvPermissionInfo = FindViewById<TextView>(Resource.Id.tvPermissionInfo);
            var tvPermission = FindViewById<TextView>(Resource.Id.tvPemission);
            if (installedAppInfo.Permissions != null)
            {
                foreach (var per in installedAppInfo.Permissions)
                {
                    // Appends one line per permission to the same TextView, keeping only the last
                    // dot-separated part, so android.permission.INTERNET adds INTERNET and a
                    // newline.
                    tvPermission.Text += per.Split('.').LastOrDefault() + "\n";
                }
            }
            #endregion
        }

        void Current_ThemeChanged(object sender, object e)
        {
            // Recreate destroys and rebuilds the activity, so OnDestroy unsubscribes and OnCreate
            // reads the new style, background and text colors and subscribes again.
            Recreate();
        }

        protected override void OnDestroy()
        {
            ThemeHelper.Current.ThemeChanged -= Current_ThemeChanged;
            base.OnDestroy();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home acts as Back and closes this screen.
            if (item.ItemId == Android.Resource.Id.Home)
                OnBackPressed();
            return base.OnOptionsItemSelected(item);
        }
    }
}
