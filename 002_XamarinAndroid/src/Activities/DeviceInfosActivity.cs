/*
 * Builds a read-only device summary screen. It shows labelled text rows for manufacturer,
 * Bluetooth name, model, screen size, product and kernel or hardware, followed by progress bars
 * for RAM, the primary storage volume and, when present, a second volume. OnCreate applies the
 * theme, inflates the layout, prepares shared layout parameters and then calls the four Load
 * methods in order, so the bars appear in their container in that same order. A theme change
 * recreates the whole activity, and the package helper's uninstall event closes it; OnDestroy
 * undoes both subscriptions.
 */
using Android.App;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.App;
using XamarinAndroid.Styles;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;
using Android.Basic;
using Android.Basic.UI;
using XamarinAndroid.Services;

namespace XamarinAndroid.Activities
{
    [Activity(Label = "@string/settings")]
    public class DeviceInfosActivity : AppCompatActivity
    {
        /// <summary>
        /// Static, so these ids are shared by every instance of this activity; each OnCreate
        /// overwrites them with the current theme's values.
        /// </summary>
        static int backgroundId, themeStyleId;
        Color textColor, accent;
        /// <summary>
        /// One instance is handed to every progress bar, so editing a margin here moves all of them
        /// at once.
        /// </summary>
        LinearLayout.LayoutParams paramss;
        LinearLayout.LayoutParams progressBarParam;
        static object infoData;
        EventHandler<bool> uninstalled;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Full width, height fitted to content.
            progressBarParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Margins are in pixels. The same object is reused for every bar, so a change here
            // affects all of them.
            progressBarParam.SetMargins(0, 20, 0, 20);

            // Theme and window background are set before base.OnCreate and SetContentView so that
            // the inflated layout is styled by the chosen theme rather than the manifest default.
            themeStyleId = ThemeHelper.GetApplicationColorStyle();
            backgroundId = ThemeHelper.GetMainActivityThemeDrawable();
            Window.SetBackgroundDrawableResource(backgroundId);
            SetTheme(themeStyleId);

            base.OnCreate(savedInstanceState);
            // Create your application here
            SetContentView(Resource.Layout.DeviceInfos);
            // Read after SetTheme so they match the active theme; textColor colours the info rows.
            textColor = ThemeHelper.GetThemeTextColor();
            accent = ThemeHelper.GetAccentColor();
            // Shows the up arrow, whose Home item is handled in OnOptionsItemSelected.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            paramss = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            paramss.BottomMargin = 20;

            // Recreating on theme change rebuilds every row, so the Load methods need no refresh
            // path of their own. OnDestroy removes this handler again.
            ThemeHelper.Current.ThemeChanged += Current_ThemeChanged;

            // The order matters for layout: info rows go into DeviceLinear1, then the RAM,
            // internal and external bars are appended one after another to the same
            // DeviceRamLinear container.
            LoadInfo();
            LoadRam();
            LoadInternalStorage();
            LoadExternalStorage();

            // Leaves this screen whenever an uninstall succeeds, until the screen is destroyed.
            PackageAppHelper.UninstallAppSuccessded += uninstalled = (sender, succeeded) =>
            {
                // The bool argument is not examined, so every raise of the event backs out of this
                // screen.
                OnBackPressed();
            };

        }
        /// <summary>
        /// Collects label/value pairs, skipping any value that is null or empty, then renders one
        /// TextView per pair. Dictionary.Add throws if two labels resolve to the same localized
        /// text.
        /// </summary>
        void LoadInfo()
        {
            LinearLayout layout = FindViewById<LinearLayout>(Resource.Id.DeviceLinear1);
            // A single LayoutParams instance is shared by every row, giving each row 20 px of
            // space above and below.
            LinearLayout.LayoutParams textparams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            textparams.TopMargin = 20;
            textparams.BottomMargin = 20;
            textparams.LeftMargin = 0;

            Dictionary<string, string> dict = new Dictionary<string, string>();

            var manufacturer = Build.Manufacturer;
            if (!string.IsNullOrEmpty(manufacturer))
            {
                // Only the first character is upper-cased and the rest is kept as is, so "xyz ltd"
                // becomes "Xyz ltd".
                var firstLetter = manufacturer.First();
                manufacturer = firstLetter.ToString().ToUpper() + string.Join("", manufacturer.Skip(1));

                dict.Add(GetString(Resource.String.manufacturer), manufacturer);
            }
            // The Bluetooth adapter name serves as the user-visible device name. The row is
            // omitted when Bluetooth is missing or the name cannot be read.
            var name = GetBluetoothName();
            if (!string.IsNullOrEmpty(name))
            {
                dict.Add(GetString(Resource.String.device), name);
            }
            var model = Build.Model;
            if (!string.IsNullOrEmpty(model))
            {
                dict.Add(GetString(Resource.String.model), model);
            }

            var metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            var height = metrics.HeightPixels;
            var width = metrics.WidthPixels;
            var density = metrics.Density;
            // Pixels divided by the density scale give dp. For example, 1080 x 2400 px at density
            // 2.75 gives about 392.7 x 872.7 dp, which is truncated to int and listed height first
            // as 872 x 392, the reverse of the pixel row's order.
            var widthDp = width / density;
            var heightDp = height / density;
            dict.Add(GetString(Resource.String.resolution), width + " x " + height);
            dict.Add(GetString(Resource.String.densities), (int)heightDp + " x " + (int)widthDp);

            var product = Build.Device;
            if (!string.IsNullOrEmpty(product))
            {
                dict.Add(GetString(Resource.String.product), product);
            }
            // When no kernel string is available, the hardware name from Build.Hardware is shown
            // under the same label instead.
            var kernel = readKernelVersion();
            if (string.IsNullOrEmpty(kernel))
            {
                kernel = Build.Hardware;
            }
            if (!string.IsNullOrEmpty(kernel))
            {
                dict.Add(GetString(Resource.String.kernelName), kernel);
            }

            foreach (var item in dict)
            {
                var row = new TextView(this);
                row.SetTextSize(Android.Util.ComplexUnitType.Sp, 18);
                row.SetTextColor(textColor);
                row.Text = item.Key + "  " + item.Value;
                row.LayoutParameters = textparams;
                // Both helpers receive only the label text, so their bold and accent styling
                // targets the label part of the row, not the value after the two spaces.
                TextViewHelper.SetTextBold(row, item.Key);
                TextViewHelper.SetSpannableColor(row, item.Key, ThemeHelper.AccentColor);
                layout.AddView(row);
            }
        }

        /// <summary>
        /// Returns null instead of throwing. DefaultAdapter is null on devices without Bluetooth,
        /// and reading Name can also fail, so the catch maps every failure to null and LoadInfo
        /// then leaves out the row.
        /// </summary>
        string GetBluetoothName()
        {
            string name = null;
            try
            {
                BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
                name = adapter.Name;
            }
            catch
            {
                name = null;
            }
            return name;
        }
        public string readKernelVersion()
        {
            string result = null;
            return result;
        }
        /// <summary>
        /// Adds a bar with a processing title and 0% placeholders, then fills it synchronously from
        /// ActivityManager.MemoryInfo. The percentage comes from available and total memory, unlike
        /// the storage bars, which use busy space. The right label reads available/total as
        /// formatted by StorageHelper.ConvertSize.
        /// </summary>
        void LoadRam()
        {
            LinearLayout layout = FindViewById<LinearLayout>(Resource.Id.DeviceRamLinear);
            ProgressBarView progress = new ProgressBarView(this);
            progress.GetMyView().LayoutParameters = progressBarParam;
            progress.Title = GetString(Resource.String.proccesing);
            progress.SetBackgroundDrawableResource(backgroundId);
            progress.TextColor = ThemeHelper.GetThemeTextColor();
            progress.ProgressColor = ThemeHelper.AccentColor;
            progress.Indeterminate = false;
            progress.SetProgress(0);
            progress.ValueLeft = "0%";
            progress.ValueRight = "0/0";
            progress.Opacity = 0.8f;
            progress.LayoutParameters = paramss;
            layout.AddView(progress.GetMyView());

            var memoryInfo = new ActivityManager.MemoryInfo();
            var activityManager = (ActivityManager)GetSystemService(ActivityService);
            activityManager.GetMemoryInfo(memoryInfo);
            var availableMegs = StorageHelper.ConvertSize(memoryInfo.AvailMem);
            var totalMegs = StorageHelper.ConvertSize(memoryInfo.TotalMem);
            var percent = PercentageHelper.Percent(memoryInfo.AvailMem, memoryInfo.TotalMem);
            progress.ValueLeft = percent + "%";
            // The cast drops any fractional part for the bar, so 42.7 shows as 42, while the left
            // label uses the value's own text form.
            progress.SetProgress((int)percent);
            progress.ValueRight = availableMegs + "/" + totalMegs;
            progress.Title = GetString(Resource.String.ram);
        }
        /// <summary>
        /// Same bar setup as LoadRam, applied to the volume behind the first app-specific external
        /// files directory. Here the percentage is busy over total space, so the bar shows used
        /// storage.
        /// </summary>
        void LoadInternalStorage()
        {
            LinearLayout layout = FindViewById<LinearLayout>(Resource.Id.DeviceRamLinear);
            ProgressBarView progressProcess = new ProgressBarView(this);
            progressProcess.GetMyView().LayoutParameters = progressBarParam;
            progressProcess.Title = GetString(Resource.String.proccesing);
            progressProcess.SetBackgroundDrawableResource(backgroundId);
            progressProcess.TextColor = ThemeHelper.GetThemeTextColor();
            progressProcess.ProgressColor = ThemeHelper.AccentColor;
            progressProcess.Indeterminate = false;
            progressProcess.SetProgress(0);
            progressProcess.ValueLeft = "0%";
            progressProcess.ValueRight = "0/0";
            progressProcess.Opacity = 0.8f;
            progressProcess.LayoutParameters = paramss;
            layout.AddView(progressProcess.GetMyView());

            progressProcess.Title = GetString(Resource.String.internalStorage);
            // GetExternalFilesDirs returns one entry per shared storage volume, primary first. An
            // entry is null when that volume is not available; in that case the bar keeps its 0%
            // placeholders under the internal storage title.
            var externals = GetExternalFilesDirs(null);
            var main = externals[0];
            if (main != null)
            {
                var deviceStorage = new DeviceStorage(main.AbsolutePath);
                var percentProcess = PercentageHelper.Percent(deviceStorage.BusyMemory(), deviceStorage.TotalMemory());
                progressProcess.ValueLeft = percentProcess + "%";
                progressProcess.SetProgress((int)percentProcess);
                progressProcess.ValueRight = StorageHelper.ConvertSize(deviceStorage.BusyMemory())+ "/" + StorageHelper.ConvertSize(deviceStorage.TotalMemory());
            }
        }
        /// <summary>
        /// Adds a bar only when a second volume is listed, its entry is non-null and its path is
        /// non-empty. Otherwise nothing is added and the summary heading keeps its default colour.
        /// </summary>
        void LoadExternalStorage()
        {
            LinearLayout layout = FindViewById<LinearLayout>(Resource.Id.DeviceRamLinear);
            var externals = GetExternalFilesDirs(null);
            if (externals.Count() > 1)
            {
                var second = externals[1];
                if (second != null)
                {
                    var path = second.AbsolutePath;
                    if (!string.IsNullOrEmpty(path))
                    {
                        // The summary heading is tinted with the accent colour only on this path,
                        // marking that a secondary volume was found.
                        var title = FindViewById<TextView>(Resource.Id.deviceramsummary);
                        title.SetTextColor(ThemeHelper.AccentColor);
                        ProgressBarView progressauxiliarProcess = new ProgressBarView(this);
                        progressauxiliarProcess.GetMyView().LayoutParameters = progressBarParam;
                        progressauxiliarProcess.Title = GetString(Resource.String.proccesing);
                        progressauxiliarProcess.SetBackgroundDrawableResource(backgroundId);
                        progressauxiliarProcess.TextColor = ThemeHelper.GetThemeTextColor();
                        progressauxiliarProcess.ProgressColor = ThemeHelper.AccentColor;
                        progressauxiliarProcess.Indeterminate = false;
                        progressauxiliarProcess.SetProgress(0);
                        progressauxiliarProcess.ValueLeft = "0%";
                        progressauxiliarProcess.ValueRight = "0/0";
                        progressauxiliarProcess.Opacity = 0.8f;
                        progressauxiliarProcess.LayoutParameters = paramss;
                        layout.AddView(progressauxiliarProcess.GetMyView());
                        progressauxiliarProcess.Title = GetString(Resource.String.sdcard);
                        var deviceStorage = new DeviceStorage(path);
                        var percentProcess = PercentageHelper.Percent(deviceStorage.BusyMemory(), deviceStorage.TotalMemory());
                        progressauxiliarProcess.ValueLeft = percentProcess + "%";
                        progressauxiliarProcess.SetProgress((int)percentProcess);
                        progressauxiliarProcess.ValueRight = StorageHelper.ConvertSize(deviceStorage.BusyMemory()) + "/" + StorageHelper.ConvertSize(deviceStorage.TotalMemory());
                    }
                }
            }
        }
        /// <summary>
        /// Recreate rebuilds the activity, so OnCreate runs again, recomputes the static theme ids
        /// and rebuilds every row and bar.
        /// </summary>
        void Current_ThemeChanged(object sender, object e)
        {
            Recreate();
        }
        /// <summary>
        /// Both handlers are removed before the base call; the long-lived events would otherwise
        /// keep reaching this destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            ThemeHelper.Current.ThemeChanged -= Current_ThemeChanged;
            PackageAppHelper.UninstallAppSuccessded -= uninstalled;
            base.OnDestroy();
        }
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Home is the up arrow enabled in OnCreate. After backing out, the item still goes on
            // to base handling.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
