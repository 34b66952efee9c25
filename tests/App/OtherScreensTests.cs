/*
 * Each test drives the screens other than the main list (app info, detail, device info, settings,
 * theme dialog, drawer, ads, billing and the boot notification) through a TestDevice, with text
 * commands whose printed transcript is asserted on. Several tests also inspect stored preferences
 * or static state such as ThemeHelper.Current and PackageAppHelper after acting. Handlers counts
 * the subscribers of an event by reading its backing field through reflection; a test uses it
 * after opening, closing and recreating screens to require exactly one handler on each shared
 * event. The online flag on Start decides whether banner, interstitial and rewarded ads appear in
 * the transcript.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Basic.Helpers;
using Android.Widget;
using StandIn;
using XamarinAndroid;
using XamarinAndroid.Activities;
using XamarinAndroid.Services;
using XamarinAndroid.Styles;
using Xunit;

namespace Tests.App
{
    /// <summary>The other screens and services, driven as a person drives them.</summary>
    public class OtherScreensTests
    {
        /// <summary>
        /// Formats epoch milliseconds as a local date in "MMM-dd-yyyy" with the invariant culture,
        /// the format the info screen is expected to print.
        /// </summary>
        static string Day(long millis) =>
            DateTimeOffset.FromUnixTimeMilliseconds(millis).ToLocalTime().ToString("MMM-dd-yyyy", CultureInfo.InvariantCulture);

        /// <summary>
        /// A system package using the Play Store's package name; only the feedback test installs
        /// it.
        /// </summary>
        static Pkg Store => new("com.android.vending", "Store", 4000, System: true);

        [Fact]
        public void AppInfoShowsTheAppAndItsLinksWork()
        {
            using var d = TestDevice.Start();
            // The Notes apk is rewritten with version 9.9 and 3000 bytes, so the version shown
            // comes from the apk file, and its last-modified date becomes today.
            TestDevice.WriteApk(Path.Combine(d.Dir, "apps", "com.example.notes.apk"), "com.example.notes", "9.9", 3000);
            // Tapping the row's menu button opens the app info screen.
            var info = d.Do("tap gameslist 1 menu");
            Assert.StartsWith("== AppInfoActivity \"App info\"", info);
            Assert.Contains("tvApkInfoName TextView \"Notes\"", info);
            Assert.Contains("tvApkInfoVersion TextView \"9.9\"", info);
            Assert.Contains("tvInstalledDate TextView \"" + Day(TestDevice.Notes.FirstInstallTime) + "\"", info);
            Assert.Contains("tvLastModifiedDate TextView \"" + DateTime.Now.ToString("MMM-dd-yyyy", CultureInfo.InvariantCulture) + "\"", info);
            // 3000 / 1024 = 2.93 KB.
            Assert.Contains("tvApkInfoSize TextView \"2.93 KB\"", info);
            // Permissions are listed by short name, each followed by a newline.
            Assert.Contains("- TextView \"CAMERA\\n\"", info);

            // The info menu list holds launch at 0, app settings details at 1 and uninstall at 2.
            Assert.Contains("intent: android.intent.action.MAIN package=com.example.notes", d.Do("tap systemPackageDialogMenuList 0"));
            Assert.Contains("intent: android.settings.APPLICATION_DETAILS_SETTINGS package:com.example.notes", d.Do("tap systemPackageDialogMenuList 1"));
            Assert.Contains("clipboard: https://play.google.com/store/apps/details?id=com.example.notes", d.Do("menu copyStoreLink"));
            // After returning home, a row menu copies the link of the held row, not of the app
            // whose info was shown.
            Assert.StartsWith("== MainActivity", d.Do("menu home"));
            d.Do("hold gameslist 0");
            Assert.Contains("clipboard: https://play.google.com/store/apps/details?id=com.example.camera", d.Do("menu copyStoreLink"));
        }

        [Fact]
        public void UninstallFromAppInfoClosesItAndTheMainListLosesTheApp()
        {
            using var d = TestDevice.Start();
            d.Do("hold gameslist 0");
            d.Do("menu infoApk");
            Assert.Contains("ask: uninstall com.example.camera", d.Do("tap systemPackageDialogMenuList 2"));
            d.Do("answer ok");
            // A confirmed uninstall closes app info, and after the wait the main list has lost the
            // app.
            Assert.StartsWith("== MainActivity", d.Do("wait 1200"));
            Assert.Equal(new[] { "Notes" }, d.Rows());
        }

        [Fact]
        public void AppInfoHidesWhatDoesNotApply()
        {
            using var d = TestDevice.Start();
            // Setting the Settings apk's write time to its install time makes the two dates equal;
            // with that, the last-modified row is not shown.
            File.SetLastWriteTime(Path.Combine(d.Dir, "apps", "com.android.settings.apk"),
                DateTimeOffset.FromUnixTimeMilliseconds(TestDevice.Settings.FirstInstallTime).LocalDateTime);
            d.Do("menu main_menu_system_apps_id");
            var info = d.Do("tap gameslist 2 menu");
            Assert.Contains("tvApkInfoName TextView \"Settings\"", info);
            Assert.DoesNotContain("lltLastModifiedDate", info);
            // For this system app the info screen offers Details but no Uninstall.
            Assert.DoesNotContain("\"Uninstall\"", info);
            Assert.Contains("\"Details\"", info);
        }

        [Fact]
        public void DetailShowsTheAppsNameIconAndPermissions()
        {
            using var d = TestDevice.Start();
            // DetailActivity reads the app from its static installedAppInfo, so that field is set
            // before the screen starts.
            DetailActivity.installedAppInfo = new InstalledAppInfo
            {
                AppName = "Notes", PackageName = "com.example.notes", Icon = new Android.Graphics.Drawables.Drawable("icon:com.example.notes")
            };
            // The activity is started on the Phone.Main thread.
            Phone.Main.Run(() => Application.Context.StartActivity(new Android.Content.Intent(Application.Context, typeof(DetailActivity))));
            var detail = d.Do("screen");
            Assert.StartsWith("== DetailActivity", detail);
            // The drawable prints the tag it was made with.
            Assert.Contains("ivApkInfoIcon ImageView [icon:com.example.notes]", detail);
            Assert.Contains("tvApkInfoName TextView \"Notes\"", detail);
            Assert.Contains("tvPemission TextView \"CAMERA\\n\"", detail);
        }

        [Fact]
        public void DeviceInfoShowsTheDeviceMemoryAndStorage()
        {
            using var d = TestDevice.Start();
            var info = d.Do("drawer nav_device_details_id");
            Assert.StartsWith("== DeviceInfosActivity", info);
            // Each device property prints as its label, two spaces, then its value.
            foreach (var line in new[] { "Manufacturer  Acme", "Device  Acme A1", "Model  A1", "Resolution  1080 x 2340", "Density  850 x 392", "Product  a1", "Kernel  qcom" })
                Assert.Contains("\"" + line + "\"", info);
            Assert.Contains("- TextView \"RAM\"", info);
            Assert.Contains("- TextView \"Internal Storage\"", info);
            // Without a card the screen has no SD Card bar.
            Assert.DoesNotContain("\"SD Card\"", info);
            // The expected total comes from the drive holding the device's storage folder,
            // formatted with ConvertSize, and it appears after a slash.
            var total = new DriveInfo(d.Storage()).TotalSize;
            Assert.Contains("/" + PackageAppHelper.ConvertSize(total) + "\"", info);
        }

        [Fact]
        public void DeviceInfoHasACardBarWhenTheDeviceHasACard()
        {
            using var d = TestDevice.Start(sdCard: "ABCD-1234");
            Assert.Contains("- TextView \"SD Card\"", d.Do("drawer nav_device_details_id"));
        }

        [Fact]
        public void SettingsSwitchChoosesWhereSavesGo()
        {
            using var d = TestDevice.Start(sdCard: "ABCD-1234", granted: new[] { "android.permission.WRITE_EXTERNAL_STORAGE" });
            var settings = d.Do("drawer nav_settings_id");
            // With a card the summary names the card path and adds a warning, and the warning text
            // is colored #FF0000.
            Assert.Contains("settingusesdsummary TextView \"SD Card: Android/data/com.companyname.xamarinandroid/files/APK-Share\\nSaving to the SD card can be slow.\" #000000 #FF0000=\"Saving to the SD card can be slow.\"", settings);
            // With a card present the switch starts on.
            Assert.Contains("settingsusesdswitch Switch \"\" on", settings);

            // Turning the switch off moves the summary to internal storage and stores the string
            // "False".
            Assert.Contains("settingusesdsummary TextView \"Internal Storage: /APK-Share\"", d.Do("switch settingsusesdswitch"));
            Assert.Equal("False", SharedPreferencesValue("UseSdCardKey"));
            // Tapping the summary opens the target folder as a directory VIEW intent.
            Assert.Contains("intent: android.intent.action.VIEW " + d.Storage() + " type=vnd.android.document/directory", d.Do("tap settingusesdsummary"));

            d.Do("back");
            d.Do("hold gameslist 1");
            d.Do("menu saveApk");
            Assert.True(File.Exists(d.Storage("APK-Share", "Notes.apk")));

            d.Boot();
            // After a restart the stored "False" is read back into TryToSaveSDCard.
            Assert.False(PackageAppHelper.TryToSaveSDCard);
        }

        /// <summary>
        /// Reads a stored preference as a string, or null when the key is absent.
        /// </summary>
        static string SharedPreferencesValue(string key) => Xamarin.Essentials.Preferences.Get(key, (string)null);

        [Fact]
        public void RateShowsTheRewardedAdOnceOneHasLoaded()
        {
            using var d = TestDevice.Start(online: true);
            // Opening settings online loads a rewarded ad.
            Assert.Contains("ad: rewarded loaded", d.Do("drawer nav_settings_id"));
            Assert.Contains("== rewarded ad", d.Do("tap settingsRate"));
            // Closing the rewarded ad loads the next one.
            Assert.StartsWith("ad: rewarded loaded", d.Do("back"));
        }

        [Fact]
        public void ThemeDialogStoresDarkModeAndAccentAndRecreatesTheScreens()
        {
            using var d = TestDevice.Start(online: true);
            d.Do("menu appthemechange");
            // Turning dark mode on shows an interstitial before the recreated screen.
            var shown = d.Do("switch switch_theme");
            Assert.Contains("ad: interstitial shown", shown);
            Assert.Contains("\n== interstitial ad", shown);
            // Closing the ad reveals the main screen redrawn dark: moon background, white row text
            // and the checked icon.
            var dark = d.Do("back");
            Assert.Contains("== MainActivity \"APK Share\" theme=XamarinAndroid_Default background=ic_moon_on", dark);
            Assert.Contains("packagename TextView \"Notes\" #FFFFFF", dark);
            Assert.Contains("checkuncheck ImageButton [checke]", dark);
            Assert.Equal("True", SharedPreferencesValue(ThemeHelper.ThemeKey));

            d.Do("menu appthemechange");
            // Picking accent 1 also shows an interstitial first.
            Assert.Contains("\n== interstitial ad", d.Do("pick color_spinner 1"));
            var mint = d.Do("back");
            // Dark mode is still on, so the Mint accent gives the DarkMint theme, and the
            // percentage text takes the accent color #76BE2F.
            Assert.Contains("== MainActivity \"APK Share\" theme=XamarinAndroid_DarkMint", mint);
            Assert.Contains("showPercentage TextView \"100%\" #76BE2F", mint);
            Assert.Equal("Mint", SharedPreferencesValue(ThemeHelper.AccentKey));
        }

        /// <summary>How many handlers an event holds, of an object or of a static class.</summary>
        static int Handlers(object owner, string name)
        {
            // The name must be declared on the given type or one of its base types, because the
            // loop climbs base types until the field is found.
            System.Reflection.FieldInfo field = null;
            // A Type owner stands for a static class, and any other owner is searched from its
            // runtime type.
            for (var t = owner as Type ?? owner.GetType(); field == null; t = t.BaseType)
                field = t.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // Static fields are read with a null target, and an event with no subscribers has a
            // null delegate, which counts as 0.
            return ((Delegate)field.GetValue(owner is Type ? null : owner))?.GetInvocationList().Length ?? 0;
        }

        [Fact]
        public void ScreensThatCloseOrAreRecreatedLeaveOneHandlerOnEachSharedEvent()
        {
            using var d = TestDevice.Start();
            // App info is opened, an uninstall is cancelled once and then confirmed, so the screen
            // closes after having subscribed twice.
            d.Do("tap gameslist 0 menu");
            d.Do("tap systemPackageDialogMenuList 2");
            d.Do("answer cancel");
            d.Do("tap systemPackageDialogMenuList 2");
            d.Do("answer ok");
            Assert.StartsWith("== MainActivity", d.Do("wait 1200"));
            // Settings, device info and detail are each opened and closed in turn.
            d.Do("drawer nav_settings_id");
            d.Do("back");
            d.Do("drawer nav_device_details_id");
            d.Do("back");
            // The first loaded app is handed to DetailActivity before it starts.
            DetailActivity.installedAppInfo = PackageAppHelper.installedAppInfos[0];
            Phone.Main.Run(() => Application.Context.StartActivity(new Android.Content.Intent(Application.Context, typeof(DetailActivity))));
            d.Do("back");
            d.Do("menu appthemechange");
            // The theme switch recreates the main screen.
            d.Do("switch switch_theme");
            d.Do("tap allsort");
            d.Do("tap selectallbutton");
            d.Do("hold gameslist 0");
            d.Do("menu saveApk");
            // Select-all and the queued row save together must print exactly one "Saved" toast
            // line, so the save ran once.
            Assert.Single(d.Do("answer ok").Split('\n'), l => l.StartsWith("toast: Saved"));

            Assert.Equal(1, Handlers(ThemeHelper.Current, "ThemeChanged"));
            Assert.Equal(1, Handlers(typeof(PackageAppHelper), "LoadingItemsUpdated"));
            Assert.Equal(1, Handlers(typeof(PackageAppHelper), "UninstallAppSuccessded"));
            // Row 0's menu button on the recreated list carries exactly one Click handler.
            Assert.Equal(1, Handlers(Device.View("menu", Device.Rows(d.View("gameslist"))[0]), "Click"));
        }

        [Fact]
        public void OtherOpenScreensFollowAThemeChange()
        {
            using var d = TestDevice.Start();
            Assert.Contains("settingusesdtitle TextView \"Save to the SD card\" #000000", d.Do("drawer nav_settings_id"));
            // The theme preference is set and the event is raised on the main thread without the
            // theme dialog, to check that an open settings screen follows it.
            Phone.Main.Run(() =>
            {
                Xamarin.Essentials.Preferences.Set(ThemeHelper.ThemeKey, true);
                ThemeHelper.Current.RaiseEvent(true);
            });
            // The open settings title turns white.
            Assert.Contains("settingusesdtitle TextView \"Save to the SD card\" #FFFFFF", d.Do("screen"));
            // The main screen behind it is dark too.
            Assert.Contains("background=ic_moon_on", d.Do("back"));
        }

        [Fact]
        public void DrawerClosesAfterAnItemAndChecksHomeAgain()
        {
            using var d = TestDevice.Start();
            // The drawer opens with Home checked; the next back closes the drawer but stays on the
            // main screen.
            Assert.Contains("nav_home \"Home\" checked", d.Do("drawer"));
            Assert.Contains("navigation NavigationView", d.Do("screen"));
            var main = d.Do("back");
            Assert.DoesNotContain("navigation NavigationView", main);

            d.Do("drawer nav_device_details_id");
            d.Do("back");
            // After visiting device info and coming back, Home is checked again and device info is
            // not.
            Assert.Contains("nav_home \"Home\" checked", d.Do("drawer"));
            Assert.DoesNotContain("nav_device_details_id \"Device info\" checked", d.Do("screen"));
        }

        [Fact]
        public void ShareModeOnlyHidesTheKeyboard()
        {
            using var d = TestDevice.Start();
            Phone.Main.Run(() =>
            {
                // Hiding is called before any keyboard is up, once with the activity and once with
                // the application context.
                SoftKeyboard.HideSoftKeyboard(MainActivity.Current);
                SoftKeyboard.HideSoftKeyboard(Application.Context);
            });
            // Typing raises the keyboard, and the first printed line reports it.
            Assert.Contains("keyboard", d.Do("type searchView1 no").Split('\n')[0]);
            // Share mode sends no intent and keeps the query "no", which leaves only Notes.
            var after = d.Do("drawer nav_share_mode_id");
            Assert.StartsWith("== MainActivity \"APK Share\" theme=XamarinAndroid_Default background=ic_moon\n", after);
            Assert.DoesNotContain("intent:", after);
            Assert.Equal(new[] { "Notes" }, d.Rows());
        }

        [Fact]
        public void OnlineTheFirstBackShowsTheInterstitialAndTheNextLeaves()
        {
            using var d = TestDevice.Start(online: true);
            d.Do("drawer");
            // The first back only closes the drawer.
            Assert.DoesNotContain("navigation NavigationView", d.Do("back"));
            // Online, the next back shows an interstitial instead of leaving, and the back after
            // it reaches the home screen.
            Assert.Contains("== interstitial ad", d.Do("back"));
            Assert.Contains("== home screen", d.Do("back"));
        }

        [Fact]
        public void OfflineBackLeaves()
        {
            using var d = TestDevice.Start();
            // Offline a single back leaves.
            Assert.Contains("== home screen", d.Do("back"));
        }

        [Fact]
        public void RemoveAdsAnswersUnpaidUnlessTheStoreApprovesThePurchase()
        {
            using var d = TestDevice.Start(online: true);
            var unpaid = d.Do("drawer nav_remove_ads_id");
            // An unapproved purchase shows no toast, stores nothing and leaves the ads in place.
            Assert.Contains("billing: purchase shareapkpro: not paid", unpaid);
            Assert.DoesNotContain("toast:", unpaid);
            Assert.Null(SharedPreferencesValue(MainActivity.HasPurchaceKey));
            Assert.Contains("AdView [blank ad]", unpaid);

            // Approval applies to the next purchase only.
            Plugin.InAppBilling.InAppBillingImplementation.ApproveNextPurchase();
            Assert.Contains("toast: Thank you! Ads are removed.", d.Do("drawer nav_remove_ads_id"));
            Assert.Equal("True", SharedPreferencesValue(MainActivity.HasPurchaceKey));

            // After a restart with the purchase stored, no ads load, no AdView is shown and the
            // remove-ads item is gone.
            d.Boot();
            var paid = d.Do("drawer");
            Assert.DoesNotContain("ad:", paid);
            Assert.DoesNotContain("AdView", paid);
            Assert.DoesNotContain("nav_remove_ads_id", paid);
        }

        [Fact]
        public void OnlineAndUnpaidTheScreensShowABannerAboveTheirContent()
        {
            using var d = TestDevice.Start(online: true);
            // Printed returns the transcript so far without issuing a command.
            Assert.Contains("ad: banner loaded", d.Printed());
            var main = d.Do("screen");
            // The banner sits below a container given a bottom margin of 247; the info screen's
            // adsBanner and the settings screen's adview1 get the same margin.
            Assert.Contains("bottomView LinearLayout bottomMargin=247", main);
            Assert.Contains("- AdView [blank ad]", main);
            var info = d.Do("tap gameslist 0 menu");
            Assert.Contains("adsBanner LinearLayout bottomMargin=247", info);
            Assert.Contains("- AdView [blank ad]", info);
            d.Do("back");
            Assert.Contains("adview1 LinearLayout bottomMargin=247", d.Do("drawer nav_settings_id"));
        }

        [Fact]
        public void WhileTheKeyboardIsUpTheMainBannerAndItsMarginAreGone()
        {
            using var d = TestDevice.Start(online: true);
            // While the keyboard is up the main banner and the container's margin are both gone,
            // and a back brings them back.
            var typing = d.Do("type searchView1 a");
            Assert.DoesNotContain("AdView", typing);
            Assert.Contains("bottomView LinearLayout\n", typing);
            var done = d.Do("back");
            Assert.Contains("- AdView [blank ad]", done);
            Assert.Contains("bottomView LinearLayout bottomMargin=247", done);

            // A screen recreated while the keyboard is up still hides the banner for it later.
            foreach (var step in new[] { "type searchView1 a", "menu appthemechange", "switch switch_theme", "back", "back" })
                d.Do(step);
            Assert.DoesNotContain("AdView", d.Do("type searchView1 b"));
        }

        [Fact]
        public void OfflineTheScreensShowNoBanner()
        {
            using var d = TestDevice.Start();
            Assert.DoesNotContain("AdView", d.Do("screen"));
            Assert.DoesNotContain("AdView", d.Do("tap gameslist 0 menu"));
        }

        [Fact]
        public void FeedbackOpensTheStoreOnlyWhenTheStoreIsInstalled()
        {
            // With a package named as the Play Store installed, feedback opens a market link for
            // the app's own package; without it no intent is sent.
            using (var d = TestDevice.Start(packages: new[] { TestDevice.Notes, Store }))
                Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.companyname.xamarinandroid", d.Do("menu menu_feedback"));
            using (var d = TestDevice.Start())
                Assert.DoesNotContain("intent:", d.Do("menu menu_feedback"));
        }

        [Fact]
        public void OfflineTheDownloadedLinksDoNothing()
        {
            using var d = TestDevice.Start();
            // Offline, each of these items leaves the main screen in front and causes no crash.
            foreach (var item in new[] { "menu_add_more_apps", "main_menu_privacy_id", "action_support" })
            {
                var printed = d.Do("menu " + item);
                Assert.StartsWith("== MainActivity", printed);
                Assert.DoesNotContain("crash:", printed);
            }
        }

        [Fact]
        public void BootPostsTheNotification()
        {
            using var d = TestDevice.Start();
            // The boot command's transcript starts with the posted notification, printed as title
            // | message.
            Assert.StartsWith("notify: this is a sample title | This is a sample message\n", d.Do("boot"));
        }
    }
}
