/*
 * Shows one installed app's detail screen: icon, name, version, dates, APK size and requested
 * permissions, plus tappable Launch, Detail and Uninstall entries. Callers set the static AppInfo
 * before starting it. OnCreate applies the theme, inflates the layout and calls LoadAppInfo, which
 * fills every view synchronously and then hides the progress bar. Version and file facts come from
 * the APK at AppInfo.FilePath, and permissions come from the package manager by package name. The
 * static Current and IsFront let other code reach the activity and tell whether it is visible. An
 * Uninstall tap subscribes to PackageAppHelper.UninstallAppSuccessded, and OnDestroy removes that
 * subscription.
 */
using System;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.View.Menu;
using AndroidX.CardView.Widget;
using Java.IO;
using Java.Text;
using Java.Util;
using XamarinAndroid.Data;
using XamarinAndroid.Services;
using Plugin.CurrentActivity;
using Android.Basic;
using Android.Basic.Helpers;
using Android.Basic.UI;
using XamarinAndroid.Styles;

namespace XamarinAndroid.Activities
{
    /// <summary>
    /// SingleInstance keeps at most one instance of this screen, so a second start reuses the
    /// existing one instead of creating another.
    /// </summary>
    [Activity(Label = "@string/appinfo", LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    public class AppInfoActivity : AppCompatActivity
    {
        static int backgroundId;
        static int themeStyleId;
        Color textColor,
        accent;
        /// <summary>
        /// True only between OnResume and OnPause, so it tells whether this screen is in the
        /// foreground.
        /// </summary>
        public static bool IsFront = false;
        public static AppInfoActivity Current { get; private set; }
        /// <summary>
        /// Must be set before the activity is created; LoadAppInfo reads it and also writes
        /// LastModified and Permissions back into it.
        /// </summary>
        public static InstalledAppInfo AppInfo { get; set; }
        /// <summary>
        /// Holds the combined uninstall handlers of the latest tap so they can be removed again
        /// from the static event.
        /// </summary>
        EventHandler<bool> uninstalled;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Current = this;
            themeStyleId = ThemeHelper.GetApplicationColorStyle();
            backgroundId = ThemeHelper.GetMainActivityThemeDrawable();
            Window.SetBackgroundDrawableResource(backgroundId);
            // The theme and window background are applied before base.OnCreate and SetContentView
            // so the inflated views take the chosen style.
            SetTheme(themeStyleId);
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activityAppInfo);
            textColor = ThemeHelper.GetThemeTextColor();
            accent = ThemeHelper.GetAccentColor();
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            LoadAppInfo();
        }

        void LoadAppInfo()
        {
            // All three cards use dark grey in a dark theme and white otherwise.
            var cardColor = ThemeHelper.IsDark ? Color.ParseColor("#303030") : Color.White;
            var cdInfo = FindViewById<CardView>(Resource.Id.cdInfo);
            var cdApkInfo = FindViewById<CardView>(Resource.Id.cdApkInfo);
            var cdApkPermission = FindViewById<CardView>(Resource.Id.cdPemission);
            cdInfo.SetBackgroundColor(cardColor);
            cdApkInfo.SetBackgroundColor(cardColor);
            cdApkPermission.SetBackgroundColor(cardColor);
            #region app info

            var ivApkInfoIcon = FindViewById<ImageView>(Resource.Id.ivApkInfoIcon);
            ivApkInfoIcon.SetImageDrawable(AppInfo.Icon);
            var tvApkInfoName = FindViewById<TextView>(Resource.Id.tvApkInfoName);
            tvApkInfoName.SetTextColor(textColor);
            tvApkInfoName.Text = AppInfo.AppName;
            var tvLageInfoTitle = FindViewById<TextView>(Resource.Id.tvLagerInfoTitle);
            tvLageInfoTitle.SetTextColor(ThemeHelper.AccentColor);
            tvLageInfoTitle.Text = GetString(Resource.String.version) + ":";
            // Reads the version name from the APK file itself through GetPackageArchiveInfo, not
            // from the installed package entry.
            var versionName = PackageAppHelper.packageManager.GetPackageArchiveInfo(AppInfo.FilePath, 0).VersionName;
            var tvApkVersion = FindViewById<TextView>(Resource.Id.tvApkInfoVersion);
            tvApkVersion.SetTextColor(textColor);
            tvApkVersion.Text = versionName;
            var updateDateLong = AppInfo.LastModifiedLong;
            // Both dates use this month-day-year pattern, so the two displayed strings are equal
            // whenever the two times fall on the same day.
            var dateFormat = new SimpleDateFormat("MMM-dd-yyyy");
            // LastModifiedLong is taken as milliseconds since the epoch, which is what
            // java.util.Date expects.
            var installedDate = dateFormat.Format(new Date(updateDateLong));
            TextView tvInstallDateTitle = FindViewById<TextView>(Resource.Id.tvInstalledDateTitle);
            tvInstallDateTitle.SetTextColor(ThemeHelper.AccentColor);
            tvInstallDateTitle.Text = GetString(Resource.String.installed) + ":";
            TextView tvInstalledDate = FindViewById<TextView>(Resource.Id.tvInstalledDate);
            tvInstalledDate.SetTextColor(textColor);
            tvInstalledDate.Text = installedDate;
            var tvLastModifiedTitle = FindViewById<TextView>(Resource.Id.tvLastModifiedDateTitle);
            tvLastModifiedTitle.SetTextColor(ThemeHelper.AccentColor);
            tvLastModifiedTitle.Text = GetString(Resource.String.last_modified) + ":";
            var file = new File(AppInfo.FilePath);
            var lastModified = file.LastModified();
            var updateDate = dateFormat.Format(new Date(lastModified));
            // The formatted file time replaces AppInfo.LastModified, so later readers of the
            // shared AppInfo see this value.
            AppInfo.LastModified = updateDate;
            var tvLastModifiedDate = FindViewById<TextView>(Resource.Id.tvLastModifiedDate);
            tvLastModifiedDate.SetTextColor(textColor);
            tvLastModifiedDate.Text = AppInfo.LastModified;
            var lltLastModified = FindViewById<LinearLayout>(Resource.Id.lltLastModifiedDate);
            // Hides the last-modified row when it would repeat the installed date; only the
            // formatted day is compared, so two times hours apart on the same day still hide it.
            if (tvInstalledDate.Text == tvLastModifiedDate.Text)
                lltLastModified.Visibility = ViewStates.Gone;

            var tvApkSize = FindViewById<TextView>(Resource.Id.tvApkSize);
            tvApkSize.SetTextColor(ThemeHelper.AccentColor);
            tvApkSize.Text = GetString(Resource.String.size) + ":";
            var tvApkInfoSize = FindViewById<TextView>(Resource.Id.tvApkInfoSize);
            tvApkInfoSize.SetTextColor(textColor);
            // file.Length() is the APK size in bytes, and java.io.File reports 0 for a missing
            // file.
            tvApkInfoSize.Text = StorageHelper.ConvertSize(file.Length());

            #endregion
            // With the Permissions flag the package info carries RequestedPermissions, which is
            // null when the app requests none; AppInfo.Permissions then keeps any earlier value.
            var packageInfo = PackageAppHelper.packageManager.GetPackageInfo(AppInfo.PackageName, PackageInfoFlags.Permissions);
            if (packageInfo.RequestedPermissions != null)
            {
                AppInfo.Permissions = packageInfo.RequestedPermissions.ToArray();
            }
            if (AppInfo.Permissions != null)
            {
                var perminssionList = new System.Collections.Generic.List<string>();
                foreach (var per in AppInfo.Permissions)
                {
                    var llytPermission = FindViewById<LinearLayout>(Resource.Id.llytPermission);
                    TextView tvPermission;
                    // Keeps only the last dot-separated part, so android.permission.CAMERA becomes
                    // CAMERA, and the trailing newline leaves a blank line under each entry.
                    var permission = per.Split('.').LastOrDefault() + "\n";
                    perminssionList.Add(permission);
                    tvPermission = new TextView(this);
                    tvPermission.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    tvPermission.SetTextColor(textColor);
                    tvPermission.Text = permission;
                    llytPermission.AddView(tvPermission);

                }
            }
            // The array order is the order shown; the click handler tells entries apart by
            // comparing their text with these same resource strings.
            var menus = new string[]
            {
                GetString( Resource.String.lauch),
                GetString( Resource.String.detail),
                GetString( Resource.String.uninstall),
            };
            var lltMenus = FindViewById<LinearLayout>(Resource.Id.systemPackageDialogMenuList);
            foreach (var menu in menus)
            {
                var tvMenu = new TextView(this);
                var lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // The converted value is used as both the top and bottom margin of each entry.
                var margin = UIHelper.PixelsToDp(this, 30);
                lp.BottomMargin = margin;
                lp.TopMargin = margin;
                tvMenu.LayoutParameters = lp;
                tvMenu.SetTextColor(ThemeHelper.AccentColor);
                tvMenu.Text = menu;
                tvMenu.Typeface = Typeface.DefaultBold;
                tvMenu.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
                TextViewHelper.SetUnderlineText(tvMenu);
                tvMenu.Clickable = true;
                tvMenu.Click += (sender, e) =>
                {
                    var item = sender as TextView;

                    // Dispatches on the displayed text, checking Launch, then Detail, then
                    // Uninstall.
                    if (item.Text == GetString(Resource.String.lauch))
                        PackageAppHelper.LaunchApp(this, AppInfo);
                    else if (item.Text == GetString(Resource.String.detail))
                        PackageAppHelper.LaunchAppDetail(this, AppInfo);
                    else if (item.Text == GetString(Resource.String.uninstall))
                    {
                        // The handlers of an earlier tap are replaced, and OnDestroy removes them.
                        PackageAppHelper.UninstallAppSuccessded -= uninstalled;
                        // The first handler removes the uninstalled app from the cached installed
                        // list and the category adapter, then refreshes the adapter. Any exception
                        // there is swallowed so the second handler still runs.
                        uninstalled = (appSender, succeeded) =>
                        {
                            var app = appSender as InstalledAppInfo;
                            try
                            {
                                PackageAppHelper.installedAppInfos?.Remove(app);
                                DataLoader.Categories.Items.Remove(app);
                                DataLoader.Categories.NotifyDataSetChanged();

                            }
                            catch { }

                        };
                        // Appended second, so it runs after the list update and closes this
                        // screen; both handlers run whatever the succeeded flag is.
                        uninstalled += (appSender, succeeded) =>
                        {
                            OnBackPressed();
                        };
                        PackageAppHelper.UninstallAppSuccessded += uninstalled;
                        // Subscribing before the uninstall request means a completion raised
                        // during this call still reaches the handlers.
                        PackageAppHelper.UnInstallApp(this, AppInfo);
                    }
                };
                // For system apps the Uninstall entry is still added but set to Gone, so it takes
                // no space.
                if (AppInfo.IsSystem && tvMenu.Text == GetString(Resource.String.uninstall))
                    tvMenu.Visibility = ViewStates.Gone;
                lltMenus.AddView(tvMenu);
            }
            var tvPermissionInfo = FindViewById<TextView>(Resource.Id.tvPermissionInfo);
            tvPermissionInfo.SetTextColor(ThemeHelper.AccentColor);
            var lstProgress = FindViewById<ProgressBar>(Resource.Id.lstProgress);
            // Loading runs synchronously in OnCreate, so the progress bar is hidden once
            // everything above has been filled.
            lstProgress.Visibility = ViewStates.Gone;

            #region ads
            // The banner is added to the frame layout only when ads are enabled in MainActivity.
            if (MainActivity.IsAdsEnabled)
                AdViewHelper.AddAdmobBanner(this, Resource.Id.frameLayout1, Resource.Id.adsBanner, MainActivity.id, "ca-app-pub-0000000000000000/0000000000");
            #endregion
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home goes back, yet every item, Home included, is still passed on to
            // DataLoader.ExecuteMenu with the current AppInfo.
            if (item.ItemId == Android.Resource.Id.Home)
                OnBackPressed();
            DataLoader.ExecuteMenu(this, item, AppInfo);
            return base.OnOptionsItemSelected(item);
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ApkToolBarMenu, menu);
            // On a MenuBuilder this hides the icons of overflow items; returning true lets the
            // menu show.
            if (menu is MenuBuilder menuBuilder)
            {
                menuBuilder.SetOptionalIconsVisible(false);
            }
            return true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            IsFront = false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            IsFront = true;
        }

        protected override void OnDestroy()
        {
            // Removing the handler stops the static event from calling into this destroyed
            // activity; if Uninstall was never tapped the field is null and the removal does
            // nothing.
            PackageAppHelper.UninstallAppSuccessded -= uninstalled;
            base.OnDestroy();
        }
    }
}
