/*
 * Runs the main screen, which lists installed apps. On creation it applies the saved theme and
 * accent and reads the connectivity, purchase, storage-location and sort preferences. It then
 * builds the progress dialog, toolbar, drawer and search view, hands list loading to DataLoader,
 * and adds AdMob ads only when the app is unpurchased and online. Loading progress arrives as
 * PackageAppHelper events, is posted to the main thread, and is mirrored into the header text
 * views and the dialog. Theme, accent, sort and system-app choices are stored in
 * Xamarin.Essentials preferences and applied by calling Recreate, so OnCreate reads them again.
 * Static fields outlive a recreated activity, so the named handlers attached to shared events are
 * detached in OnDestroy.
 */
using Android;
using Android.App;
using Android.Basic;
using Android.Basic.Core;
using Android.Basic.Extensions;
using Android.Basic.Helpers;
using Android.Basic.UI;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.View.Menu;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using AndroidX.DocumentFile.Provider;
using Google.Android.Material.Navigation;
using Plugin.CurrentActivity;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using XamarinAndroid.Activities;
using XamarinAndroid.Core;
using XamarinAndroid.Data;
using XamarinAndroid.Services;
using XamarinAndroid.Styles;

namespace XamarinAndroid
{
    /// <summary>
    /// MainActivity
    /// </summary>
    [Activity(MainLauncher = true, Theme = "@style/ThemeSplash", Label = "@string/app_name")]
    public partial class MainActivity : AppCompatActivity
    {
        #region Property
        /// <summary>
        /// Set to the newest instance in OnCreate so other classes can reach the live activity;
        /// after a Recreate it refers to the replacement.
        /// </summary>
        public static MainActivity Current { get; private set; }
        public int ItemCounts = 0;
        public static int MaxResult = 50;
        /// <summary>
        /// Last positive width of the main layout after ToDp conversion, written by the global
        /// layout listener in OnCreate; it stays 0 until a layout pass reports a positive width.
        /// </summary>
        public static int WindowWidth { get; set; } = 0;
        /// <summary>
        /// IsAdsEnabled is derived in OnCreate from not purchased and online. IsConnected follows
        /// connectivity change events. IsAppActive mirrors the stored purchase flag and becomes
        /// true once a purchase is found or completed.
        /// </summary>
        public static bool IsAdsEnabled = true, IsConnected = true,Navigated= false,IsAppActive=false;
        public static Dictionary<string, InstalledAppInfo> SavingInfos { get; set; } = new Dictionary<string, InstalledAppInfo>();
        /// <summary>
        /// Microphone toolbar item captured in OnCreateOptionsMenu; it stays null until the menu
        /// exists, which ShowHideMic checks.
        /// </summary>
        public IMenuItem mic;
        private const string NotificationIsRunKey = "NotificationIsRunKey";
        private RelativeLayout MainLayout;
        /// <summary>
        /// Preference key for the purchase flag, read in OnCreate and written by PurchaseDurable.
        /// </summary>
        public const string HasPurchaceKey = "HasPurchaceKey";
        /// <summary>
        /// Product id searched for in existing purchases and requested from billing;
        /// PurchaseDurable also uses it as a preference key and as the purchase payload.
        /// </summary>
        public const string ProductKey = "shareapkpro";
        #endregion

        #region Theme
        /// <summary>
        /// Drawable resource id for the window background chosen by ThemeHelper; it is reused for
        /// the progress dialog and the drawer.
        /// </summary>
        public static int background;
        public Color TextColor;
        NavigationViewListener navigationViewListener;
        AndroidX.AppCompat.Widget.SearchView searchView;

        /// <summary>
        /// Starts with one app id and is overwritten in OnCreate before MobileAds.Initialize; the
        /// banner helper receives the same value.
        /// </summary>
        public static string id = "<ADMOB_APP_ID_DEFAULT>";
        public const string AddUnitId = "<ADMOB_BANNER_UNIT_ID>";
        #endregion

        #region Controls
        public Button ShareSendBttn;
        private TextView currentSizeGB, totalAppCount;
        public TextView percentageTxt;
        private ProgressBarDialog progressBarDialog;
        /// <summary>
        /// Cached on the first OnCreateOptionsMenu; the null checks mean each is looked up once per
        /// activity instance.
        /// </summary>
        public IMenuItem ShowHideSystemAppsMenu, SorterAppMenu;
        #endregion

        #region Methods
        /// <summary>
        /// Static, so one interstitial is shared by every recreated activity; LoadInitAd creates it
        /// lazily.
        /// </summary>
        private static IntertitialAdsReady intertitialAdsReady;
        private AdView adView;
        /// <summary>
        /// isFromTheme marks that the next interstitial close follows a theme change rather than a
        /// back press, so the close handler must not navigate back.
        /// </summary>
        private static bool isFromTheme , keyboardIsShown=true;
        /// <summary>
        /// Counts back presses while ads are on: the first press shows an interstitial, and the
        /// second performs the real back navigation and resets the count to 0.
        /// </summary>
        private static int clickCount = 0;
        /// <summary>
        /// Sort option titles indexed by PackageAppHelper.SortBy; only ShowSorterOptionDialog fills
        /// it, so it is empty until that dialog has opened.
        /// </summary>
        private List<string> list = new List<string>();
        /// <summary>
        /// Accent value captured when the theme dialog opens; a spinner selection equal to it
        /// raises no theme event.
        /// </summary>
        private static string CurrentAccent;
        /// <summary>
        /// Preference key for the sort index, which OnCreate loads into PackageAppHelper.SortBy.
        /// </summary>
        public const string SorterOptionKey = "SorterOptionKey";
        #endregion

        #region Methods

        #region Override
        /// <summary>
        /// SetTheme runs before SetContentView so the inflated layout takes the chosen style. The
        /// method is async void: after inflating the layout it yields for 100 ms, and the rest of
        /// setup runs afterwards on the UI thread.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //set current activity
            Current = this;
            // Registers this instance with the CurrentActivity plugin so code that asks the plugin
            // for the current activity reaches it.
            CrossCurrentActivity.Current.Activity = this;

            //Set app theme 
            SetTheme(ThemeHelper.GetApplicationColorStyle());
            background = ThemeHelper.GetMainActivityThemeDrawable();
            TextColor = ThemeHelper.TextColor();
            Window.SetBackgroundDrawableResource(background);
            // ThemeHelper.Current is shared beyond this instance, so OnDestroy removes this
            // subscription.
            ThemeHelper.Current.ThemeChanged += Current_ThemeChanged;


            //Check foor internet
            IsConnected = Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
            Xamarin.Essentials.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            //init Ads
            id = "<ADMOB_APP_ID>";
            MobileAds.Initialize(ApplicationContext, id);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // A stored SD-card choice overrides the helper's current value, which acts as the
            // default when no preference exists.
            PackageAppHelper.TryToSaveSDCard = Xamarin.Essentials.Preferences.Get(SettingsActivity.UseSdCardKey, PackageAppHelper.TryToSaveSDCard);
            IsAppActive = Xamarin.Essentials.Preferences.Get(HasPurchaceKey, false);

            //Init UI
            SetContentView(Resource.Layout.activity_main);
            await Task.Delay(100);


            // The dialog opens at once showing 0% and 0/0, and LoadingItemsUpdated events fill it
            // until loading reaches 99 percent.
            progressBarDialog = new ProgressBarDialog(this);
            progressBarDialog.Title = GetString(Resource.String.Loading);
            progressBarDialog.SetBackgroundDrawableResource(background);
            progressBarDialog.TextColor = ThemeHelper.GetThemeTextColor();
            progressBarDialog.ProgressColor = ThemeHelper.AccentColor;

            progressBarDialog.Indeterminate = false;
            progressBarDialog.SetProgress(0);
            progressBarDialog.ValueLeft = "0%";
            progressBarDialog.ValueRight = "0/0";
            progressBarDialog.Cancelable = true;
            progressBarDialog.Show();



            ShareSendBttn = FindViewById<Button>(Resource.Id.allselect);

            var refreshButton = FindViewById<ImageButton>(Resource.Id.menu_refrech);
            refreshButton.Click += (sender, e) =>
            {
                // Flags DataLoader for a refresh, then recreates the activity so OnCreate runs
                // again with the flag set.
                DataLoader.Refresh = true;
                Recreate();
            };

            currentSizeGB = FindViewById<TextView>(Resource.Id.txtSize);
            totalAppCount = FindViewById<TextView>(Resource.Id.txt_folder_size);
            percentageTxt = FindViewById<TextView>(Resource.Id.showPercentage);
            percentageTxt.SetTextColor(ThemeHelper.AccentColor);

            // The handler writes to the three header text views, so it is attached only after they
            // have been found.
            PackageAppHelper.LoadingItemsUpdated += PackageAppHelper_LoadingItemsUpdated;

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBarEmpty);
            SetSupportActionBar(toolbar);

            // The stored index, default 0, selects from the sorter titles in the order
            // ShowSorterOptionDialog adds them: 0 name, 1 size, 2 version name, 3 install date.
            PackageAppHelper.SortBy = Xamarin.Essentials.Preferences.Get(SorterOptionKey, 0);
            MainLayout = FindViewById<RelativeLayout>(Resource.Id.layout);

            var navView = FindViewById<NavigationView>(Resource.Id.navigation);
            var drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.my_drawer_layout);

            navigationViewListener = new NavigationViewListener(this, navView, drawerLayout, toolbar);
            navigationViewListener.SetBackgroundResource(background);
            navigationViewListener.SetTextColorForMenuItemTitle(ThemeHelper.AccentColor);
            navigationViewListener.SetNavigationItemTextColor(TextColor);
            // Any exception from hiding the keyboard is swallowed, so opening the drawer is never
            // affected.
            navigationViewListener.DrawerOpened += (a, c) =>
            {
                try
                {
                    SoftKeyboard.HideSoftKeyboard(this);
                }
                catch
                {

                }
            };
            navigationViewListener.NavigationItemClicked += NavigationViewListener_NavigationItemClicked;


            searchView = FindViewById<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.searchView1);

            var removeAdsMenu = navigationViewListener.FindNavigationItem(Resource.Id.nav_remove_ads_id);
            // For a purchased app the remove-ads drawer item is hidden.
            if (IsAppActive && removeAdsMenu != null)
            {
                removeAdsMenu.SetVisible(false);
                removeAdsMenu.SetIcon(Resource.Drawable.off);
            }
            removeAdsMenu.SetIcon(Resource.Drawable.off);

            // Layout passes can report 0 before the view is measured, so only positive widths
            // replace WindowWidth.
            MainLayout.ViewTreeObserver.GlobalLayout += delegate
            {
                var width = MainLayout.Width.ToDp();
                if (width > 0)
                {
                    WindowWidth = width;
                }
            };

            // UI loading goes to DataLoader only after the toolbar, drawer, search view and
            // progress dialog all exist.
            DataLoader.LoadUI(this);
            DataLoader.LoadViewCategories(this);
            DataLoader.LoadSearch(this);

            // Example: purchased or offline gives false and no ads are added; unpurchased and
            // online gives true, so a banner is added and its load event starts the interstitial
            // setup.
            IsAdsEnabled = !IsAppActive && IsConnected;

            if (IsAdsEnabled)
            {
                AdViewHelper.AddAdmobBannerWithSearch(this, Resource.Id.layout, Resource.Id.bottomView, id, AddUnitId);
                AdViewHelper.AdmobAdLoaded += AdViewHelper_AdmobAdLoaded;
            }


            // A directory tree persisted from an earlier pick is restored first. Later picks
            // arrive through RootDirectory.ActivityResult, where a null directory leaves the
            // current one in place.
            var documentFileSaved = RootDirectory.GetPersistedDocumentTreeDirectory(this);
            if (documentFileSaved != null)
            {
                PackageAppHelper.documentFile = documentFileSaved;
            }
            RootDirectory.ActivityResult += (sender, directory) =>
            {
                if (directory != null)
                {
                    PackageAppHelper.documentFile = directory;
                }

            };


        }

        /// <summary>
        /// The event may be raised off the UI thread, so the work is posted to the main thread
        /// because it touches views. If the dialog is null, a fresh one is built with the same
        /// defaults as in OnCreate. Example: a Percentage of 42.7 sets the bar to 42 through the
        /// int cast; at 99 or above the dialog is reset and hidden.
        /// </summary>
        private void PackageAppHelper_LoadingItemsUpdated(object sender, StatusInfo e)
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                if (progressBarDialog == null)
                {
                    progressBarDialog = new ProgressBarDialog(this);
                    progressBarDialog.Title = GetString(Resource.String.Loading);
                    progressBarDialog.SetBackgroundDrawableResource(background);
                    progressBarDialog.TextColor = ThemeHelper.GetThemeTextColor();
                    progressBarDialog.ProgressColor = ThemeHelper.AccentColor;

                    progressBarDialog.Indeterminate = false;
                    progressBarDialog.SetProgress(0);
                    progressBarDialog.ValueLeft = "0%";
                    progressBarDialog.ValueRight = "0/0";
                    progressBarDialog.Cancelable = true;
                    progressBarDialog.Show();
                }

                percentageTxt.Text = e.PercentageText;
                currentSizeGB.Text = e.CurrentSize;
                totalAppCount.Text = e.CountText;
                progressBarDialog.ValueRight = e.CountText;
                progressBarDialog.ValueLeft = e.PercentageText;
                progressBarDialog.SetProgress((int)e.Percentage);

                if (e.Percentage >= 99)
                {
                    HideProgress(progressBarDialog);
                }
            });


        }

        /// <summary>
        /// Lets other code react when a context menu on this activity closes; it is raised after
        /// the base handling.
        /// </summary>
        public event EventHandler ContextMenuClosed;
        public override void OnContextMenuClosed(IMenu menu)
        {
            base.OnContextMenuClosed(menu);
            ContextMenuClosed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Items not matched here take no action; the share-mode item only hides the keyboard and
        /// swallows any error.
        /// </summary>
        private void NavigationViewListener_NavigationItemClicked(object sender, IMenuItem e)
        {
            int items = e.ItemId;

            if (items == Resource.Id.nav_share_mode_id)
            {
                try
                {
                    SoftKeyboard.HideSoftKeyboard(this);
                }
                catch
                {
                }
            }
            else if (items == Resource.Id.nav_remove_ads_id)
            {
                PurchaseDurable();

            }
            else if (items == Resource.Id.nav_device_details_id)
            {
                NavigationService.Navigate(this, typeof(DeviceInfosActivity));
            }
            else if (items == Resource.Id.nav_settings_id)
            {
                NavigationService.Navigate(this, typeof(SettingsActivity));
            }

        }

        /// <summary>
        /// Resets the given dialog to 0%, 0/0 and determinate mode before hiding it, so the next
        /// Show starts clean; a null dialog is ignored.
        /// </summary>
        public void HideProgress(ProgressBarDialog progressBarDialog)
        {
            if (progressBarDialog != null)
            {
                progressBarDialog.Cancelable = true;
                progressBarDialog.Indeterminate = false;
                progressBarDialog.SetProgress(0);
                progressBarDialog.ValueLeft = "0%";
                progressBarDialog.ValueRight = "0/0";
                progressBarDialog.Hide(false);
            }
        }

        /// <summary>
        /// Indeterminate mode clears the counters, hides the value labels and switches the title to
        /// the working text, while determinate mode keeps the current values. The dialog must
        /// already have been built, as OnCreate does.
        /// </summary>
        public void ShowProgress(bool indeterminate = true)
        {

            progressBarDialog.Indeterminate = indeterminate;
            progressBarDialog.Cancelable = true;
            if (indeterminate)
            {
                progressBarDialog.SetProgress(0);
                progressBarDialog.ValueLeft = "0%";
                progressBarDialog.ValueRight = "0/0";
                progressBarDialog.ValueStates = ViewStates.Gone;
                progressBarDialog.Title = GetString(Resource.String.working);
            }
            progressBarDialog.Show();
        }
        private void Connectivity_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            IsConnected = e.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
        }
        /// <summary>
        /// Recreate is requested first, then isFromTheme is set so the interstitial close handler
        /// skips its back navigation. If no interstitial exists, the flag stays set until the next
        /// ad close clears it.
        /// </summary>
        private void Current_ThemeChanged(object sender, object e)
        {
            Recreate();
            isFromTheme = true;
            ShowIntertisialAds();
        }

        /// <summary>
        /// For every request code, the billing plugin and the directory picker see the result
        /// first; the switch then handles codes this activity handles itself.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Plugin.InAppBilling.InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);

            RootDirectory.PickDirectoryOnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                case 43:
                    {
                        var uri = data.Data;
                        var path = uri.Path;
                    }
                    break;

                case 10:
                    {
                        // Code 10 carries speech recognition results. The first match becomes the
                        // search query and is submitted, while a cancelled result or an empty list
                        // changes nothing, and any error is swallowed.
                        if (resultCode == Result.Ok)
                        {
                            try
                            {
                                var result = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                                if (result.Count > 0)
                                {
                                    var recognizeText = result[0];
                                    searchView.SetQuery(recognizeText, true);
                                }
                            }
                            catch
                            {

                            }
                        }

                    }

                    break;
                default:
                    {
                        if (requestCode == 9999)
                        {
                            var uri = data.Data;
                        }

                    }
                    break;

            }

        }

        /// <summary>
        /// Precedence: an open drawer closes first. With ads on, presses alternate between showing
        /// an interstitial and leaving; without ads, back behaves normally. Example: ads on and
        /// clickCount 0 shows the ad and sets the count to 1, and the next press navigates back and
        /// resets it to 0. Closing the ad also navigates back unless a theme change is pending.
        /// </summary>
        public override void OnBackPressed()
        {

            if (navigationViewListener.IsDrawerOpen)
            {
                navigationViewListener.CloseDrawer();
            }
            else if (IsAdsEnabled)
            {
                if (clickCount == 0)
                {
                    ShowIntertisialAds();
                    clickCount++;
                }
                else
                {
                    base.OnBackPressed();
                    clickCount = 0;
                }
            }

            else
            {
                base.OnBackPressed();
            }

        }

        #region AdsShow
        /// <summary>
        /// Does nothing until LoadInitAd has created the shared interstitial.
        /// </summary>
        private void ShowIntertisialAds()
        {
            if (intertitialAdsReady != null)
            {
                intertitialAdsReady.ShowAds();
            }
        }
        #endregion

        /// <summary>
        /// Overflow icons are forced visible only when the menu is an AppCompat MenuBuilder. The
        /// system-apps title is set from DataLoader.ShowSystemApps when the item is first looked
        /// up.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {

            MenuInflater.Inflate(Resource.Menu.main_menu, menu);
            if (menu is MenuBuilder menuBuilder)
            {
                menuBuilder.SetOptionalIconsVisible(true);
            }

            mic = menu.FindItem(Resource.Id.action_mic);
            if (ShowHideSystemAppsMenu == null)
            {
                ShowHideSystemAppsMenu = menu.FindItem(Resource.Id.main_menu_system_apps_id);
                if (ShowHideSystemAppsMenu != null)
                {
                    if (DataLoader.ShowSystemApps)
                    {
                        ShowHideSystemAppsMenu.SetTitle(GetString(Resource.String.system_apps_state));
                    }
                    else
                    {
                        ShowHideSystemAppsMenu.SetTitle(GetString(Resource.String.system_apps_state_));
                    }
                }
            }



            if (SorterAppMenu == null)
            {
                SorterAppMenu = menu.FindItem(Resource.Id.sort_by);

            }
            return true;
        }
        /// <summary>
        /// When focus is true the mic moves into the overflow menu; otherwise it always shows on
        /// the toolbar. Calls made before the menu exists are ignored.
        /// </summary>
        public void ShowHideMic(bool focus)
        {
            if (mic == null)
            {
                return;
            }
            if (focus)
            {
                mic.SetShowAsAction(ShowAsAction.Never);
            }
            else
            {
                mic.SetShowAsAction(ShowAsAction.Always);
            }
        }
        /// <summary>
        /// Every branch falls through to the base call, and its result is returned.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            int itemResId = item.ItemId;

            if (itemResId == Resource.Id.menu_feedback)
            {
                SupportHelper.RateAndReview(this);
            }
            else if (itemResId == Resource.Id.action_mic)
            {
                SpeechHelper.StartRecordingAndRecognizing(this, "Speak now");
            }
            else if (itemResId == Resource.Id.appthemechange)
            {
                ShowThemeColorDialog();
            }
            else if (itemResId == Resource.Id.sort_by)
            {
                ShowSorterOptionDialog();
            }
            else if (itemResId == Resource.Id.menu_add_more_apps)
            {
                if (IsConnected)
                {
                    var result = SupportHelper.Downloadstring(@"https://moreapps.example/download/other-apps");
                    // The fetched text is used as a link only when it is non-empty; offline,
                    // nothing happens.
                    if (!string.IsNullOrEmpty(result))
                    {
                        SupportHelper.OpenBrowser(this, result);
                    }

                }
            }
            else if (itemResId == Resource.Id.main_menu_system_apps_id)
            {
                // Toggling recreates the activity, so both the list and the menu title are rebuilt
                // from the new value.
                DataLoader.ShowSystemApps = !DataLoader.ShowSystemApps;
                Recreate();
            }
            else if (itemResId == Resource.Id.main_menu_privacy_id)
            {
                // The info is fetched only while online and while nothing is cached yet; once
                // cached it is reused. Its Privacy and Site members are resolved by name at run
                // time through dynamic.
                if (infoData == null && IsConnected)
                {
                    var moreInfo = SupportHelper.GetDynamicMoreInfo();
                    if (moreInfo != null)
                    {
                        infoData = moreInfo;
                    }
                }
                if (infoData != null)
                {
                    SupportHelper.OpenBrowser(this, (string)infoData["Privacy"]);
                }
            }
            else if (itemResId == Resource.Id.action_support)
            {
                if (infoData == null && IsConnected)
                {
                    var moreInfo = SupportHelper.GetDynamicMoreInfo();
                    if (moreInfo != null)
                    {
                        infoData = moreInfo;
                    }
                }
                if (infoData != null)
                {
                    SupportHelper.OpenBrowser(this, (string)infoData["Site"]);
                }
            }
            else if (itemResId == Resource.Id.action_change_root_directory_id)
            {
                // The picked tree comes back through OnActivityResult, where RootDirectory handles
                // it and raises ActivityResult.
                RootDirectory.PickDirectory(this, 45);
            }
            return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// Shared by all instances; it stays null until a fetch succeeds, so each later menu tap
        /// tries the fetch again.
        /// </summary>
        private static dynamic infoData = null;
        /// <summary>
        /// Raised with a null sender and null args when a request that includes write-storage
        /// permission returns with its first result granted.
        /// </summary>
        public static event EventHandler<object> ResultWriteStorageCodeExecuted;
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials receives every result first so its own permission requests can
            // complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (permissions.Contains(Manifest.Permission.WriteExternalStorage))
            {
                // Only grantResults[0] is checked, so when several permissions are requested
                // together, write-storage must come first for this check to apply to it.
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    // Permission granted
                    ResultWriteStorageCodeExecuted?.Invoke(null, null);
                }
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Builds a smart banner inside the linear layout, loads it, and starts the interstitial
        /// setup once the banner has loaded.
        /// </summary>
        private void AddView()
        {
            adView = new AdView(this);
            adView.AdSize = AdSize.SmartBanner;
            adView.AdUnitId = AddUnitId;
            var layout = FindViewById<LinearLayout>(Resource.Id.linearLay);
            layout.AddView(adView);
            var adRequest = new AdRequest.Builder().Build();
            adView.LoadAd(adRequest);

            var adListener = new AdListener();
            adListener.AdLoaded += delegate
            {
                LoadInitAd();
            };
            adView.AdListener = adListener;
        }

        private void AdViewHelper_AdmobAdLoaded(object sender, EventArgs e) => LoadInitAd();

        /// <summary>
        /// The interstitial is created and loaded once per process; each call rebinds the close
        /// handler to this instance.
        /// </summary>
        private void LoadInitAd()
        {
            //init add fullscren
            var interstitialUnitId = "<ADMOB_INTERSTITIAL_UNIT_ID>";
            if (intertitialAdsReady == null)
            {
                intertitialAdsReady = new IntertitialAdsReady(interstitialUnitId);
                intertitialAdsReady.LoadAd();
            }
            // The ad outlives a recreated activity, so its close goes to the live one.
            intertitialAdsReady.AdClosed -= IntertitialAdsReady_AdClosed;
            intertitialAdsReady.AdClosed += IntertitialAdsReady_AdClosed;
        }
        /// <summary>
        /// After an ad shown for a back press closes, the pending back navigation is carried out;
        /// after a theme-change ad it is skipped. Either way the flag clears and a new ad is loaded
        /// for the next show.
        /// </summary>
        private void IntertitialAdsReady_AdClosed(object sender, EventArgs e)
        {
            if (!isFromTheme)
            {
                base.OnBackPressed();
            }
            isFromTheme = false;

            if (intertitialAdsReady != null)
            {
                intertitialAdsReady.LoadAd();
            }
        }
        #endregion
        /// <summary>
        /// Connects to billing, restores ProductKey if an existing purchase owns it, and otherwise
        /// requests a purchase. Success sets IsAppActive and stores the flag, but IsAdsEnabled is
        /// only recomputed on the next create. Exceptions are swallowed, and the finally block
        /// disconnects whether or not the purchase succeeded.
        /// </summary>
        public async void PurchaseDurable()
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(ItemType.InAppPurchase);
                if (!connected)
                {
                    //couldn't connect
                    return;
                }
                if (CrossInAppBilling.IsSupported)
                {
                    var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                    // check for previous purchase
                    if (purchases != null)
                    {
                        var ownsPurchase = purchases.Any(p => p.ProductId == ProductKey);
                        if (ownsPurchase)
                        {
                            IsAppActive = true;
                            Xamarin.Essentials.Preferences.Set(HasPurchaceKey, true);
                            Xamarin.Essentials.Preferences.Set(ProductKey, true);
                            Toast.MakeText(this, Resource.String.BuyCompleted, ToastLength.Long).Show();
                            return;
                        }
                    }

                    var purchase = await billing.PurchaseAsync(ProductKey, ItemType.InAppPurchase, ProductKey);

                    if (purchase != null && purchase.State == PurchaseState.Purchased)
                    {
                        IsAppActive = true;
                        Xamarin.Essentials.Preferences.Set(HasPurchaceKey, true);
                        Xamarin.Essentials.Preferences.Set(ProductKey, true);
                        Toast.MakeText(this, Resource.String.BuyCompleted, ToastLength.Long).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                //Something bad happened, bury it under the rug!
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            CrossInAppBilling.Dispose();
        }
        #endregion

        #region Private Methods



        /// <summary>
        /// Detaches from static and shared events so this instance is not called after it is gone,
        /// then clears PackageAppHelper's working folder, ignoring any error.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ThemeHelper.Current.ThemeChanged -= Current_ThemeChanged;
            Xamarin.Essentials.Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            PackageAppHelper.LoadingItemsUpdated -= PackageAppHelper_LoadingItemsUpdated;
            AdViewHelper.AdmobAdLoaded -= AdViewHelper_AdmobAdLoaded;
            if (intertitialAdsReady != null)
                intertitialAdsReady.AdClosed -= IntertitialAdsReady_AdClosed;

            try
            {
                PackageAppHelper.CleanFolder();
            }
            catch
            {

            }


        }

        private void ShowAlert()
        {
            // Builds a success dialog with one close button and the theme background.
            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            alert.SetTitle("Successful!");
            alert.SetNegativeButton("Close", (senderAlert, args) =>
            {
            });

            //Show the alert
            var dialog = alert.Create();
            dialog.Show();
            dialog.Show();
            dialog.Window.SetBackgroundDrawableResource(ThemeHelper.GetMainActivityThemeDrawable());
        }
        /// <summary>
        /// Each change is saved to preferences first and then announced through
        /// ThemeHelper.Current.RaiseEvent.
        /// </summary>
        private void ShowThemeColorDialog()
        {
            CurrentAccent = ThemeHelper.AccentValue;
            //Create Alert with a View
            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            alert.SetView(Resource.Layout.themecolordialoglayout);
            var dialog = alert.Create();
            // The background is set before Show, but views are looked up after it, because an
            // AlertDialog inflates its custom view only once shown.
            dialog.Window.SetBackgroundDrawableResource(ThemeHelper.GetMainActivityThemeDrawable());
            dialog.Show();
            var txtColorTheme = dialog.FindViewById<TextView>(Resource.Id.txt_theme);
            txtColorTheme.SetTextColor(TextColor);
            var txtColor = dialog.FindViewById<TextView>(Resource.Id.txt_color);
            txtColor.SetTextColor(TextColor);
            var SwitchTheme = dialog.FindViewById<Android.Widget.Switch>(Resource.Id.switch_theme);
            SwitchTheme.Checked = Xamarin.Essentials.Preferences.Get(ThemeHelper.ThemeKey, false);
            SwitchTheme.Click += (sender, e) =>
            {
                bool newTheme = SwitchTheme.Checked;
                Xamarin.Essentials.Preferences.Set(ThemeHelper.ThemeKey, newTheme);
                ThemeHelper.Current.RaiseEvent(newTheme);
            };

            var colorSpinner = dialog.FindViewById<AndroidX.AppCompat.Widget.AppCompatSpinner>(Resource.Id.color_spinner);
            Drawable drawable = ResourcesCompat.GetDrawable(Resources, ThemeHelper.ThemeDrawableId, Theme);

            colorSpinner.SetPopupBackgroundDrawable(drawable);
            var accents = ThemeList.GetAccentList();
            var colorSpinnerAdapter = new GenericListAdapter<AccentModel>(accents, Resource.Layout.support_simpletextviewlayout);
            colorSpinnerAdapter.ItemViewTemplated += (sender, holder) =>
            {
                var textView = holder.ItemView.FindViewById<TextView>(Resource.Id.textView);
                textView.Text = accents[holder.ItemPosition].Title;
                textView.SetTextColor(Color.ParseColor(accents[holder.ItemPosition].Color));
            };

            colorSpinner.Adapter = colorSpinnerAdapter;
            // Preselects the saved accent by matching its value.
            colorSpinner.SetSelection(accents.FindIndex(a => a.Value == ThemeHelper.AccentValue));
            colorSpinner.ItemSelected += (sender, e) =>
            {
                var data = accents.ElementAt(e.Position);
                if (data != null)
                {
                    if (data.Value != CurrentAccent)
                    {
                        Xamarin.Essentials.Preferences.Set(ThemeHelper.AccentKey, data.Value);
                        ThemeHelper.Current.RaiseEvent(data.Value);
                    }
                }
            };
        }
        /// <summary>
        /// Puts the chosen sort title on the menu item; this needs the cached menu item and a
        /// filled list, with SortBy between 0 and 3.
        /// </summary>
        private void UpdateSorterMenu()
        {
            if (SorterAppMenu == null)
            {
                return;
            }
            if (list.Count > 0)
            {
                var title = list[PackageAppHelper.SortBy];
                SorterAppMenu.SetTitle(title);
            }

        }
        private void ShowSorterOptionDialog()
        {

            // The title list is rebuilt in a fixed order each time the dialog opens, and that
            // order defines the stored SortBy indices.
            list.Clear();
            list.Add(GetString(Resource.String.name));
            list.Add(GetString(Resource.String.size));
            list.Add(GetString(Resource.String.VersionName));
            list.Add(GetString(Resource.String.install_date));
            //Create Alert with a View
            var textColor = ThemeHelper.GetThemeTextColor();
            var accent = ThemeHelper.GetAccentColor();
            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            alert.SetView(Resource.Layout.sorterdialoglayout);
            var dialog = alert.Create();
            dialog.Window.SetBackgroundDrawableResource(ThemeHelper.GetMainActivityThemeDrawable());
            dialog.Show();
            var txtTitle = dialog.FindViewById<TextView>(Resource.Id.dialogHeader);
            txtTitle.SetTextColor(textColor);

            var sortSpinner = dialog.FindViewById<AppCompatSpinner>(Resource.Id.itemsSpinner);
            Drawable drawable = ResourcesCompat.GetDrawable(Resources, ThemeHelper.ThemeDrawableId, Theme);

            sortSpinner.SetPopupBackgroundDrawable(drawable);
            var sortSpinnerAdapter = new GenericListAdapter<string>(list, Resource.Layout.support_simpletextviewlayout);
            sortSpinnerAdapter.ItemViewTemplated += (sender, holder) =>
            {
                var data = list[holder.ItemPosition];

                var textView = holder.ItemView.FindViewById<TextView>(Resource.Id.textView);
                textView.Text = data;

                var index = list.IndexOf(data);
                // The row at the stored index is drawn in the accent colour, and every other row
                // in the theme text colour.
                if (index == PackageAppHelper.SortBy)
                {
                    textView.SetTextColor(accent);
                }
                else
                {
                    textView.SetTextColor(textColor);
                }

            };
            var position = PackageAppHelper.SortBy;
            sortSpinner.Adapter = sortSpinnerAdapter;
            sortSpinner.SetSelection(position);
            sortSpinner.ItemSelected += (sender, e) =>
            {
                var data = list.ElementAt(e.Position);
                if (data != null)
                {
                    var index = list[e.Position];

                    // Only a different index is saved. Picking the current index, as the initial
                    // SetSelection does, changes nothing.
                    if (e.Position != PackageAppHelper.SortBy)
                    {
                        PackageAppHelper.SortBy = e.Position;
                        Xamarin.Essentials.Preferences.Set(SorterOptionKey, e.Position);
                        // Recreate is requested before the dialog closes; UpdateSorterMenu then
                        // runs on this instance with the list already filled.
                        Recreate();
                        Console.WriteLine(data + " : " + index);
                        dialog.Dismiss();
                        dialog = null;
                        UpdateSorterMenu();
                    }
                }
            };
        }
        #endregion
    }
}
