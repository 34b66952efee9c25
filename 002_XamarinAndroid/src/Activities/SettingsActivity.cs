/*
 * Runs a settings screen with three parts: a switch that chooses whether backups go to a removable
 * storage volume, a rate button that plays a rewarded video ad, and an optional banner. The switch
 * state is persisted in Xamarin.Essentials Preferences under UseSdCardKey and mirrored into
 * PackageAppHelper.TryToSaveSDCard. GetSDCardPath turns that flag plus the device's storage
 * volumes into the summary text and sets sdCard, which the summary's click handler opens. The
 * rewarded ad is loaded on create, shown only once loaded and reloaded after each close; it is
 * paused, resumed and destroyed along with the activity.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using AndroidX.AppCompat.App;
using XamarinAndroid.Services;
using AlertDialog = Android.App.AlertDialog;
using Android.Graphics;
using Android.Content;
using XamarinAndroid.Styles;
using Android.Content.PM;
using XamarinAndroid.Core;
using Android.Basic;
using Android.Gms.Ads.Reward;
using Android.Gms.Ads;
using System.Linq;
using Android.Basic.Helpers;
using Android.Basic.UI;

namespace XamarinAndroid.Activities
{
    [Activity(Label = "@string/settings")]
    public class SettingsActivity : AppCompatActivity, IRewardedVideoAdListener
    {
        TextView usesdsummary;
        /// <summary>
        /// Static, so shared across instances and recomputed in each OnCreate.
        /// </summary>
        static int backgroundId, themeStyleId;
        Color textColor, accent;
        public const string UseSdCardKey = "UseSdCardKey";
        string advised;
        /// <summary>
        /// The folder opened when the summary is tapped; every path through GetSDCardPath assigns
        /// it.
        /// </summary>
        Java.IO.File sdCard;
        string sdCardPath;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Theme and background are applied before base.OnCreate and inflation so the views
            // pick up the selected theme.
            themeStyleId = ThemeHelper.GetApplicationColorStyle();
            backgroundId = ThemeHelper.GetMainActivityThemeDrawable();
            Window.SetBackgroundDrawableResource(backgroundId);
            SetTheme(themeStyleId);

            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.Settings);
            textColor = ThemeHelper.GetThemeTextColor();
            accent = ThemeHelper.GetAccentColor();
            // Loading starts here. A tap on the rate button before loading finishes does nothing,
            // because StartRewardedVideoAd checks IsLoaded.
            InitialRewardVideo();
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Button rateUs = FindViewById<Button>(Resource.Id.settingsRate);
            rateUs.SetTextColor(textColor);
            rateUs.Click += delegate
            {
                StartRewardedVideoAd();
            };
            ThemeHelper.Current.ThemeChanged += Current_ThemeChanged;
            LoadUseSdCardSwitch();
            // Only the banner depends on IsAdsEnabled; the rewarded ad above is set up either way.
            if (MainActivity.IsAdsEnabled)
            {
                AdViewHelper.AddAdmobBanner(this, Resource.Id.settingsadLayout, Resource.Id.adview1, MainActivity.id, "YOUR_BANNER_AD_UNIT_ID");
            }
        }
        bool IsSdcardAvailable { get; set; }
        void LoadUseSdCardSwitch()
        {
            advised = GetString(Resource.String.advised);
            TextView usesdtitle = FindViewById<TextView>(Resource.Id.settingusesdtitle);
            usesdtitle.SetTextColor(textColor);
            usesdsummary = FindViewById<TextView>(Resource.Id.settingusesdsummary);
            usesdsummary.SetTextColor(textColor);
            // The stored preference wins. On first run, when nothing is stored, the helper's
            // current value is the default and stays in effect.
            PackageAppHelper.TryToSaveSDCard = Xamarin.Essentials.Preferences.Get(UseSdCardKey, PackageAppHelper.TryToSaveSDCard);
            var path = GetSDCardPath();
            usesdsummary.Text = path;
            // The advised note appears only when GetSDCardPath chose the removable volume, and is
            // then coloured red.
            if (usesdsummary.Text.Contains(advised))
            {
                TextViewHelper.SetSpannableColor(usesdsummary, advised, Color.Red);
            }
            var usesdswitch = FindViewById<Switch>(Resource.Id.settingsusesdswitch);
            // Read from the same stored flag as the summary, so switch and summary agree when the
            // screen opens.
            usesdswitch.Checked = Xamarin.Essentials.Preferences.Get(UseSdCardKey, PackageAppHelper.TryToSaveSDCard);
            usesdswitch.Click += delegate
            {
                // Click fires after the switch has toggled, so Checked already holds the new
                // state. That state is pushed to the helper, saved, and used to rebuild the
                // summary.
                var IsChecked = usesdswitch.Checked;
                PackageAppHelper.TryToSaveSDCard = IsChecked;
                Xamarin.Essentials.Preferences.Set(UseSdCardKey, IsChecked);
                usesdsummary.Text = GetSDCardPath();
                if (usesdsummary.Text.Contains(advised))
                {
                    TextViewHelper.SetSpannableColor(usesdsummary, advised, Color.Red);
                }
            };
            usesdsummary.Clickable = true;
            usesdsummary.Click += delegate
            {
                // sdCard was assigned by the GetSDCardPath call made before this handler was
                // attached, and it is reassigned on every toggle.
                StorageHelper.OpenFolder(this, sdCard.AbsolutePath);
            };
        }
        /// <summary>
        /// Builds the summary label and, as side effects, sets sdCard, sdCardPath and
        /// IsSdcardAvailable. There are three outcomes. If the flag is on and a second volume is
        /// present, the label names the SD card and adds the advised note. If the flag is on but
        /// the second entry is null, it falls back to primary storage and shows a toast. Otherwise
        /// primary storage is used and only availability is recorded.
        /// </summary>
        public string GetSDCardPath()
        {
            var UseSDCard = false;
            var path = GetString(Resource.String.internalStorage) + ": ";
            var folder = Java.IO.File.Separator + PackageAppHelper.BackupFolderName;
            var externals = GetExternalFilesDirs(null);
            if (externals != null && externals.Count() > 1)
            {
                if (PackageAppHelper.TryToSaveSDCard)
                {
                    sdCard = externals[1];
                    if (sdCard != null)
                    {
                        // Keeps the part of the path from "Android" on. For
                        // "/storage/ABCD-1234/Android/data/app/files", androidFolderPath is
                        // "Android/data/app/files", volumeRoot is "/storage/ABCD-1234/" and
                        // relativePath is "Android/data/app/files", so the label ends in
                        // "Android/data/app/files/" followed by the backup folder name.
                        var androidIndex = sdCard.AbsolutePath.IndexOf("Android");
                        var androidFolderPath = sdCard.AbsolutePath.Substring(androidIndex);
                        var volumeRoot = sdCard.AbsolutePath.Replace(androidFolderPath, "");
                        var relativePath = sdCard.AbsolutePath.Replace(volumeRoot, "");
                        path = GetString(Resource.String.sdcard) + ": " + relativePath + folder;
                        UseSDCard = true;
                        IsSdcardAvailable = true;
                        sdCardPath = sdCard.AbsolutePath;
                    }
                    else
                    {
                        // The volume is listed but unavailable, so the label falls back to primary
                        // storage and a toast tells the user.
                        IsSdcardAvailable = false;
                        sdCard = Android.OS.Environment.ExternalStorageDirectory;
                        path += folder;
                        Toast.MakeText(this, Resource.String.sdcardnotavailable, ToastLength.Long).Show();
                    }
                }
                else
                {
                    sdCard = Android.OS.Environment.ExternalStorageDirectory;
                    path += folder;
                    var second = externals[1];
                    if (second != null)
                    {
                        IsSdcardAvailable = true;
                        sdCardPath = second.AbsolutePath;
                    }
                }
            }
            else
            {
                sdCard = Android.OS.Environment.ExternalStorageDirectory;
                path += folder;
                IsSdcardAvailable = false;
            }
            // The advised text is appended on its own line only in the SD card case;
            // LoadUseSdCardSwitch searches for it to colour it.
            return path + (UseSDCard ? "\n" + GetString(Resource.String.advised) : "");
        }
        void Current_ThemeChanged(object sender, object e)
        {
            Recreate();
        }
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                OnBackPressed();
            return base.OnOptionsItemSelected(item);
        }
        IRewardedVideoAd rewardedVideoAd = null;
        void InitialRewardVideo()
        {
            string appId = MainActivity.id;
            MobileAds.Initialize(this, appId);
            rewardedVideoAd = MobileAds.GetRewardedVideoAdInstance(this);
            // The listener is attached before LoadAd so the load and close callbacks reach this
            // activity.
            rewardedVideoAd.RewardedVideoAdListener = this;
            LoadRewardAd();
        }
        void LoadRewardAd()
        {
            if (!rewardedVideoAd.IsLoaded)
            {
                rewardedVideoAd.LoadAd("YOUR_REWARDED_AD_UNIT_ID", new AdRequest.Builder().Build());
            }
        }
        public void StartRewardedVideoAd()
        {
            // Taps are ignored while no ad is loaded.
            if (rewardedVideoAd.IsLoaded)
            {
                rewardedVideoAd.Show();
            }
        }
        public void OnRewarded(IRewardItem reward)
        {
            var amount = reward.Amount;
        }

        public void OnRewardedVideoAdClosed()
        {
            // Reloads after each close, so a later tap on the rate button can show a fresh ad.
            LoadRewardAd();
        }

        public void OnRewardedVideoAdFailedToLoad(int errorCode)
        {
        }

        public void OnRewardedVideoAdLeftApplication()
        {
        }

        public void OnRewardedVideoAdLoaded()
        {
        }

        public void OnRewardedVideoAdOpened()
        {
        }

        public void OnRewardedVideoCompleted()
        {
        }

        public void OnRewardedVideoStarted()
        {
        }

        /// <summary>
        /// Pause and Resume are forwarded only when an ad is loaded; Destroy always is.
        /// </summary>
        protected override void OnPause()
        {
            if (rewardedVideoAd != null && rewardedVideoAd.IsLoaded)
            {
                rewardedVideoAd.Pause(this);
            }

            base.OnPause();
        }

        protected override void OnResume()
        {
            if (rewardedVideoAd != null && rewardedVideoAd.IsLoaded)
            {
                rewardedVideoAd.Resume(this);
            }

            base.OnResume();
        }
        protected override void OnDestroy()
        {
            // Releases the ad instance and removes the theme handler so the shared event no longer
            // reaches this destroyed activity.
            if (rewardedVideoAd != null)
            {
                rewardedVideoAd.Destroy(this);
            }
            ThemeHelper.Current.ThemeChanged -= Current_ThemeChanged;
            base.OnDestroy();
        }
    }
}
