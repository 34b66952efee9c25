/*
 * Builds the main screen of an installed-app list. It loads the apps into a recycler list, keeps
 * the user's selection in PackageAppHelper.SelectedAppInfos keyed by package name, and offers bulk
 * and per-row actions: uninstall, share package files, share or copy store links, and save package
 * files. LoadUI attaches the button and shared event handlers and loads the row icons.
 * LoadViewCategories fills the list, and LoadSearch can put a filtered adapter on the same list
 * view. All of this state lives in static fields shared across calls, so each new screen replaces
 * the handlers and adapters of the last one. The image helpers at the end look a bitmap up in a
 * SQLite cache first and download it over HTTPS only on a miss.
 */
using Android.Basic.Core;
using Android.Basic.Helpers;
using Android.Basic.UI;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Java.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using XamarinAndroid.Activities;
using XamarinAndroid.Core;
using XamarinAndroid.Services;
using XamarinAndroid.Styles;
using Xamarin.Essentials;

namespace XamarinAndroid.Data
{
    public class DataLoader
    {
        /// <summary>
        /// Adapter for the full list, rebuilt on each LoadViewCategories call; the uninstall
        /// handler and the select-all and deselect-all actions refresh it.
        /// </summary>
        public static GenericRecyclerViewAdapter<InstalledAppInfo> Categories;
        /// <summary>
        /// The apps after system-app filtering and sorting. Totals, select all and search all read
        /// from this list.
        /// </summary>
        static List<InstalledAppInfo> CategoriesList { get; set; }

        /// <summary>
        /// The check icon is reloaded on each LoadUI so it matches the current theme; the other
        /// three icons are loaded only the first time.
        /// </summary>
        static Drawable checkIcon;
        static Drawable checkIconChecked;
        static Drawable dotIcon;
        static Drawable dotIconDark;
        /// <summary>
        /// Refreshed from the theme just before a dialog is built, so dialogs use the theme that is
        /// current at that moment.
        /// </summary>
        static Color textColor;
        /// <summary>
        /// Created on the first LoadUI call. GetBitmapCacheUrlAsync reads from it and
        /// DownloadImageAsync writes to it, so it must exist before either runs.
        /// </summary>
        public static SQLiteImageDataBase DataBase { get; private set; }
      
        /// <summary>
        /// Re-found on each UpdateStatus call. totalSize shows selected and total bytes;
        /// selectedSize shows selected and total counts.
        /// </summary>
        static TextView totalSize;
        static TextView selectedSize;

        /// <summary>
        /// Replaced on each non-empty search query; select all and deselect all refresh it whenever
        /// it is set.
        /// </summary>
        static GenericRecyclerViewAdapter<InstalledAppInfo> SearchCategories;
        /// <summary>
        /// Set by UpdateStatus to the number of listed apps.
        /// </summary>
        public static int TotalCount = 0;

        public static Dictionary<string, string> CategoryCheck = new Dictionary<string, string>();
        public static Dictionary<string, int> CheckItems = new Dictionary<string, int>();

        /// <summary>
        /// Passed to the app loader and also used to filter its result, so system apps stay hidden
        /// while this is false.
        /// </summary>
        public static bool ShowSystemApps = false;

        /// <summary>
        /// When true, LoadViewCategories asks the helper for a fresh load; it is reset to false
        /// after each load, so one forced reload happens per set.
        /// </summary>
        public static bool Refresh = false;

        /// <summary>
        /// When true, shared package files are copies named after the app's label plus ".apk"; when
        /// false, the original file path is shared.
        /// </summary>
        public static bool RenameApks = true;

        /// <summary>
        /// Blocks a second context-menu action until the menu reports that it closed.
        /// </summary>
        static bool IsMenuClicked= false;

        // The main screen's handlers on the shared events; a new screen replaces the last one's.
        static EventHandler<object> saveQueued;
        static EventHandler<bool> uninstalled;

  

        /// <summary>
        /// Attaches the screen's buttons and shared handlers and loads the icons that LoadTemplated
        /// uses. Call it once per screen; the static handlers are detached before they are
        /// reattached, so calling it again does not stack duplicates.
        /// </summary>
        public static void LoadUI(AppCompatActivity context)
        {

            if (DataBase == null)
                DataBase = new SQLiteImageDataBase();

            // The old handler is removed before the field is overwritten; otherwise each new
            // screen would add one more save handler to the static event, and every queued app
            // would be saved once per screen.
            MainActivity.ResultWriteStorageCodeExecuted -= saveQueued;
            saveQueued = async (dd, ggg) =>
            {
                // This runs after a storage-permission result, and it does nothing when no apps
                // were queued while permission was missing.
                if (MainActivity.SavingInfos == null)
                    return;
                if (MainActivity.SavingInfos.Count <= 0)
                    return;

                await Task.Delay(100);
                textColor = ThemeHelper.GetThemeTextColor();

                ProgressBarDialog progressBar = new ProgressBarDialog(context);
                progressBar.Title = context.GetString(Resource.String.Saving);
                progressBar.Cancelable = true;
                progressBar.TextColor = textColor;
                progressBar.ProgressColor = ThemeHelper.AccentColor;
                progressBar.ValueLeft = "";
                progressBar.ValueRight = "";
                progressBar.Indeterminate = true;
                progressBar.SetBackgroundDrawableResource(MainActivity.background);
                progressBar.Show();



                // Holds the path of the most recent save; with several apps, the final toast shows
                // only the last app's path.
                string path = "";

                AsyncTasker asyncTasker = null;

                // The tasker is declared first and assigned here so the work lambda can call
                // NotifyCompletedTask on itself once the loop ends.
                asyncTasker = new AsyncTasker(() =>
                {

                    // A copy is walked, so rows queued meanwhile on the main thread don't break it.
                    foreach (KeyValuePair<string, InstalledAppInfo> app in MainActivity.SavingInfos.ToList())
                    {
                        // Set from the worker thread; the value is set again on the main thread
                        // below together with the saved path.
                        progressBar.ValueLeft = app.Value.AppName;
                        path= PackageAppHelper.SaveAPKToSDCardAsync(context, app.Value);

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            progressBar.ValueLeft = app.Value.AppName;
                            progressBar.Title = path;
                        });
                    }

                    // Completion is raised only after every queued app has been saved.
                    asyncTasker.NotifyCompletedTask(null);
                });
                asyncTasker.TaskCompleted += (a, c) =>
                {

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        progressBar.Hide(true);
                        // Emptying the queue makes the next permission result return early at the
                        // count check instead of saving the same apps again.
                        MainActivity.SavingInfos.Clear();
                        Toast.MakeText(context, context.GetString(Resource.String.Saved) + "\n" + path, ToastLength.Long).Show();
     
                    });

                };

                asyncTasker.Execute();
            };
            MainActivity.ResultWriteStorageCodeExecuted += saveQueued;


            // Cards get a dark fill under the dark theme and white under the light theme;
            // LoadTemplated uses the same rule for each row.
            Color backColor = ThemeHelper.IsDark ? Color.ParseColor("#303030") : Color.White;
            CardView googleCardView = context.FindViewById<CardView>(Resource.Id.googleCardView);
            googleCardView.SetCardBackgroundColor(backColor);


            Drawable sortDrawable;
            if (ThemeHelper.IsDark)
                sortDrawable = context.GetDrawable(Resource.Drawable.upsort);
            else
                sortDrawable = context.GetDrawable(Resource.Drawable.downsort);

            ImageButton sort = context.FindViewById<ImageButton>(Resource.Id.allsort);
            sort.SetImageDrawable(sortDrawable);
            // The sort button opens the bulk-action dialog in MutipleAction.
            sort.Click += (a, c) =>
            {
                MutipleAction(context);

            };

            Drawable menuDrawable;
            if (ThemeHelper.IsDark)
                menuDrawable = context.GetDrawable(Resource.Drawable.menu);
            else
                menuDrawable = context.GetDrawable(Resource.Drawable.menu_dark);

            ImageButton allMenu = context.FindViewById<ImageButton>(Resource.Id.allmenu);
            allMenu.SetImageDrawable(menuDrawable);


            Button allselect = context.FindViewById<Button>(Resource.Id.allselect);
            // Shares the package files of all selected apps. With no selection it shows a toast
            // and stops before any dialog or background work starts.
            allselect.Click += async (a, c) =>
            {
                if (PackageAppHelper.SelectedAppInfos.Count <= 0)
                {
                    Toast.MakeText(context, Resource.String.please_select_items_first, ToastLength.Long).Show();
                    return;
                }
                await Task.Delay(50);

                string title = context.GetString(Resource.String.archiving);
                ProgressBarDialog progressBarDialog = new ProgressBarDialog(context);
                progressBarDialog.Title = title;
                progressBarDialog.ValueRight = "";
                progressBarDialog.ValueLeft = "";
                progressBarDialog.Cancelable = true;
                progressBarDialog.SetProgress(0);
                progressBarDialog.SetBackgroundDrawableResource(MainActivity.background);
                progressBarDialog.ProgressColor = ThemeHelper.AccentColor;
                progressBarDialog.TextColor = ThemeHelper.GetThemeTextColor();
                progressBarDialog.Indeterminate = false;
                progressBarDialog.Show();

                // Filled on the worker thread and read in TaskCompleted once the loop has
                // finished.
                List<Java.IO.File> files = new List<Java.IO.File>();

                AsyncTasker asyncTasker = null;

                asyncTasker = new AsyncTasker(() =>
                {
                    PackageAppHelper.CleanFolder();

                    // counter is the number of apps handled so far and is passed with total to
                    // PercentageHelper.Percent for the bar.
                    int counter = 0;
                    int total = PackageAppHelper.SelectedAppInfos.Count;
                    foreach (KeyValuePair<string, InstalledAppInfo> app in PackageAppHelper.SelectedAppInfos.ToList())
                    {
                        bool exist = false;
                        // Apps whose package file no longer exists are left out of files in both
                        // branches, so files can hold fewer entries than the selection.
                        if (RenameApks)
                        {
                            Java.IO.File apkFile = new Java.IO.File(app.Value.FilePath);
                            if (apkFile.Exists())
                            {
                               // The copy is named from the label; for an app labelled Maps the
                               // shared file is named Maps.apk.
                               Java.IO.File copy= PackageAppHelper.RenameFile(apkFile, app.Value.AppName + ".apk", true);
                                files.Add(copy);
                                exist = true;
                            }
                        }
                        else
                        {
                            Java.IO.File apkFile = new Java.IO.File(app.Value.FilePath);
                            if (apkFile.Exists())
                            {
                                files.Add(apkFile);
                                exist = true;
                            }
                        }

                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            var percentValue = PercentageHelper.Percent(counter, total);
                            progressBarDialog.SetProgress((int)percentValue);

                            string percent = percentValue.ToString() + "%";
                            // The progress value changes for every app, but the title and name
                            // change only for apps whose file was found.
                            if (exist)
                            {
                                progressBarDialog.Title = title + percent;
                                progressBarDialog.ValueLeft = app.Value.AppName;
                            }
                        });

                        counter++;
                    }
                    asyncTasker.NotifyCompletedTask(null);
                });
                asyncTasker.TaskCompleted += async (db, dd) =>
                    {
                        // files.Count picks the share: more than one file uses the multi-file
                        // share, exactly one uses a single ShareFileRequest, and zero shares
                        // nothing.
                        progressBarDialog.Hide(true);

                        if (files.Count > 1)
                        {
                            PackageAppHelper.ShareMultipleAPKs(context, files);
                        }
                        else if (files.Count == 1)
                        {
                            // With one file, the first selected app whose package file exists is
                            // taken as its app, as the loop above added them in selection order.
                            var title = PackageAppHelper.SelectedAppInfos.Values.First(a => new Java.IO.File(a.FilePath).Exists()).AppName;
                            var f = files.FirstOrDefault();
                            if (RenameApks)
                            {
                                // f is already the stamped copy made above; copying it again within the
                                // same second would write it onto itself and empty it.
                                await Share.RequestAsync(new ShareFileRequest
                                {
                                    Title = title,
                                    File = new ShareFile(f.Path)
                                });
                            }
                            else
                            {
                                // Without renaming, f is the app's original package file, so its
                                // own path is shared.
                                await Share.RequestAsync(new ShareFileRequest
                                {
                                    Title = title,
                                    File = new ShareFile(f.AbsolutePath)
                                });
                            }
                        }
                    };
                asyncTasker.Execute();

            };

            // The same detach-then-attach pattern as the save handler; the assignment inside the
            // += keeps the new handler in the field so the next LoadUI can remove it.
            PackageAppHelper.UninstallAppSuccessded -= uninstalled;
            PackageAppHelper.UninstallAppSuccessded += uninstalled = (sender, succeeded) =>
            {

                // The uninstalled app arrives as the sender; the succeeded flag is not read here.
                InstalledAppInfo app = sender as InstalledAppInfo;
                Categories.Items.Remove(app);
                CategoriesList.Remove(app);

                // The app is also dropped from the selection so the selected counts and sizes fall
                // with it.
                if (PackageAppHelper.SelectedAppInfos.ContainsKey(app.PackageName))
                    PackageAppHelper.SelectedAppInfos.Remove(app.PackageName);


                Categories.Items.Remove(app);
                // The list is redrawn and the status line recomputed from the now shorter
                // CategoriesList.
                Categories.NotifyDataSetChanged();
                UpdateStatus(context);

            };

            // Icons are loaded once and kept in static fields; the check icon follows the current
            // theme on each load.
            checkIcon = ThemeHelper.IsDark ? context.GetDrawable(Resource.Drawable.checke) : context.GetDrawable(Resource.Drawable.check_dark);
            if (checkIconChecked == null)
                checkIconChecked = context.GetDrawable(Resource.Drawable.done);

            if (dotIcon == null)
                dotIcon = context.GetDrawable(Resource.Drawable.verticaldots);

            if (dotIconDark == null)
                dotIconDark = context.GetDrawable(Resource.Drawable.verticaldotsdark);

        }

        /// <summary>
        /// Loads the installed apps, filters and sorts them, and binds them to the list with a
        /// fresh adapter. It is async void, so callers cannot await it; the status line updates
        /// only after the load and a short delay.
        /// </summary>
        public static async void LoadViewCategories(AppCompatActivity context)
        {

            await Task.Delay(50);


            RecyclerView categoryListView = context.FindViewById<RecyclerView>(Resource.Id.gameslist);
            // Refresh tells the helper whether to reload; it is cleared at the end of this method.
            CategoriesList = await PackageAppHelper.GetInstalledAppInfos(context, Refresh, ShowSystemApps);
            if (!ShowSystemApps)
                CategoriesList = CategoriesList.Where(p => p.IsSystem == false).ToList();


            // SortBy follows the sort dialog: 0 sorts by name, 1 by size ascending, 2 by version
            // name, 3 by install date newest first; any other value keeps the helper's order.
            if (PackageAppHelper.SortBy == 0)
                CategoriesList = CategoriesList.OrderBy(o => o.AppName).ToList();
            else if (PackageAppHelper.SortBy == 1)
                CategoriesList = CategoriesList.OrderBy(o => o.SizeBytes).ToList();
            else if (PackageAppHelper.SortBy == 2)
                CategoriesList = CategoriesList.OrderBy(o => o.VersionName).ToList();
            else if (PackageAppHelper.SortBy == 3)
                CategoriesList = CategoriesList.OrderBy(o => o.LastModifiedLong).Reverse().ToList();


            // A new adapter is built on each call, and setting it below replaces whichever adapter
            // the list had before, including a search adapter.
            Categories = new GenericRecyclerViewAdapter<InstalledAppInfo>(categoryListView, CategoriesList, Resource.Layout.file_design, true, true);

            Categories.ItemViewTemplated += (dd, holder) =>
            {
                // The row's item comes from the adapter's own Items at the holder's position, so
                // it follows removals made through Categories.Items.
                InstalledAppInfo app = Categories.Items[holder.ItemPosition];
                LoadTemplated(holder, app);

            };
            Categories.ItemClicked += (sender, app) =>
            {

                ImageButton check = (sender as View).FindViewById<ImageButton>(Resource.Id.checkuncheck);
                // Membership in the selection dictionary decides the toggle, not the item's old
                // IsSelected value; an app already in the dictionary is deselected, and any other
                // app is added.
                app.IsSelected = !PackageAppHelper.SelectedAppInfos.ContainsKey(app.PackageName);
                if (app.IsSelected)
                {
                    check.SetImageDrawable(checkIconChecked);

                    PackageAppHelper.SelectedAppInfos[app.PackageName] = app;
                }
                else
                {
                    check.SetImageDrawable(checkIcon);
                    if (PackageAppHelper.SelectedAppInfos.ContainsKey(app.PackageName))
                        PackageAppHelper.SelectedAppInfos.Remove(app.PackageName);
                }
                UpdateStatus(context);

            };
            categoryListView.SetAdapter(Categories);
            MainActivity.Current.ShowHideMic(false);
            await Task.Delay(50);

            UpdateStatus(context);
            // Cleared here so later reloads, such as an emptied search box, reuse the loaded list
            // unless Refresh is set again.
            Refresh = false;

            MainActivity.Current.ShareSendBttn.Text = context.GetString(Resource.String.shareapps);

        }

        /// <summary>
        /// Opens the bulk-action dialog. The selection count and the two flags are captured when
        /// the dialog opens; the actions read the live selection when they are clicked.
        /// </summary>
        public static void MutipleAction(AppCompatActivity context)
        {
            int selectCounts = PackageAppHelper.SelectedAppInfos.Count;

            AlertDialog.Builder alerttMessage = new AlertDialog.Builder(context);
            alerttMessage.SetView(Resource.Layout.actionofall);

            var dialog = alerttMessage.Create();
            dialog.SetCancelable(true);
            dialog.Window.SetBackgroundDrawableResource(ThemeHelper.GetMainActivityThemeDrawable());
            dialog.Show();
            textColor = ThemeHelper.GetThemeTextColor();

            bool multipleSelect = PackageAppHelper.SelectedAppInfos.Count > 1;
            bool hasItems = PackageAppHelper.SelectedAppInfos.Count > 0;

            TextView runbuuble = dialog.FindViewById<TextView>(Resource.Id.runbuble);
            runbuuble.SetTextColor(textColor);
            // With nothing selected the actions are only dimmed to 0.4 alpha; they stay clickable,
            // and the hasItems check inside each handler makes them do nothing.
            if (selectCounts <= 0)
                runbuuble.Alpha = 0.4f;
            runbuuble.Click += (a, c) =>
            {
                dialog?.Dismiss();
                if (hasItems)
                {
                    foreach (KeyValuePair<string, InstalledAppInfo> app in PackageAppHelper.SelectedAppInfos)
                    {
                        PackageAppHelper.UnInstallApp(context, app.Value);
                    }
                }
                // Clearing the local lets the null-conditional Dismiss calls in the other handlers
                // skip a dialog that is already closed.
                dialog = null;
            };

            TextView exportText = dialog.FindViewById<TextView>(Resource.Id.estoretebutton);
            exportText.SetTextColor(textColor);
            if (multipleSelect)
                exportText.Text = context.GetString(Resource.String.export_links_to_share);
            if (selectCounts <= 0)
                exportText.Alpha = 0.4f;
            exportText.Click += async (a, c) =>
            {
                dialog?.Dismiss();
                // One store link per line, each followed by a newline; two selected apps give
                // their two links on separate lines.
                string storeLink = "";
                if (hasItems)
                {
                    foreach (KeyValuePair<string, InstalledAppInfo> app in PackageAppHelper.SelectedAppInfos)
                    {
                        storeLink += app.Value.StoreLink + "\n";
                    }
                }
                if (!String.IsNullOrEmpty(storeLink))
                    await Share.RequestAsync(storeLink);



                dialog = null;
            };

            TextView exportClipboardText = dialog.FindViewById<TextView>(Resource.Id.estoreclipboardbutton);
            exportClipboardText.SetTextColor(textColor);
            if (multipleSelect)
                exportClipboardText.Text = context.GetString(Resource.String.export_links_to_clipboard);
            if (selectCounts <= 0)
                exportClipboardText.Alpha = 0.4f;
            exportClipboardText.Click += async (a, c) =>
            {
                dialog?.Dismiss();
                string storeLink = "";
                if (hasItems)
                {
                    foreach (KeyValuePair<string, InstalledAppInfo> app in PackageAppHelper.SelectedAppInfos)
                    {
                        storeLink += app.Value.StoreLink + "\n";
                    }
                }
                if (!String.IsNullOrEmpty(storeLink))
                {
                    await Clipboard.SetTextAsync(storeLink);
                    Toast.MakeText(context, Resource.String.copied, ToastLength.Long).Show();
                }
                dialog = null;
            };

            TextView saveapks = dialog.FindViewById<TextView>(Resource.Id.savebutton);
            saveapks.SetTextColor(textColor);
            if (selectCounts <= 0)
                saveapks.Alpha = 0.4f;
            saveapks.Click += async (a, c) =>
            {
                dialog?.Dismiss();

                await Task.Delay(50);
                if (hasItems)
                {
                    // With permission, the selection is saved now. Without it, a copy of the
                    // selection is queued in SavingInfos for the permission-result handler that
                    // LoadUI attached.
                    bool hasPermission = PackageAppHelper.IsStoragePermissionGranted(context);
                    if (hasPermission)
                    {

                        // This assigns the selection dictionary itself, not a copy; completion
                        // sets SavingInfos back to null.
                        MainActivity.SavingInfos = PackageAppHelper.SelectedAppInfos;
                        ProgressBarDialog progressBar = new ProgressBarDialog(context);
                        progressBar.Title = context.GetString(Resource.String.Saving);
                        progressBar.Cancelable = true;
                        progressBar.TextColor = textColor;
                        progressBar.ProgressColor = ThemeHelper.AccentColor;
                        progressBar.ValueLeft = "";
                        progressBar.ValueRight = "";
                        progressBar.Indeterminate = true;
                        progressBar.SetBackgroundDrawableResource(MainActivity.background);
                        progressBar.Show();


                        string path = "";

                        AsyncTasker asyncTasker = null;

                        asyncTasker = new AsyncTasker(() =>
                        {

                            // A snapshot of the selection is walked, so selection changes on the
                            // main thread during the save do not disturb the loop.
                            foreach (KeyValuePair<string, InstalledAppInfo> app in PackageAppHelper.SelectedAppInfos.ToList())
                            {
                                progressBar.ValueLeft = app.Value.AppName;
                                path = PackageAppHelper.SaveAPKToSDCardAsync(context, app.Value);

                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    progressBar.ValueLeft = app.Value.AppName;
                                    progressBar.Title = path;

                                });
                            }

                            asyncTasker.NotifyCompletedTask(null);
                        });
                        asyncTasker.TaskCompleted += (p, v) =>
                        {

                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                progressBar.Hide(true);
                                MainActivity.SavingInfos = null;
                                Toast.MakeText(context, context.GetString(Resource.String.Saved) + "\n" + path, ToastLength.Long).Show();

                            });

                        };

                        asyncTasker.Execute();
                    }
                    else
                    {
                        // A separate dictionary, so selection changes made before permission is
                        // granted do not change what gets saved.
                        MainActivity.SavingInfos = new Dictionary<string, InstalledAppInfo>(PackageAppHelper.SelectedAppInfos);
                    }
                }

                dialog = null;
            };

            TextView selectall = dialog.FindViewById<TextView>(Resource.Id.selectallbutton);
            selectall.SetTextColor(textColor);
            // Every listed app is added under its package name, so apps that are already selected
            // are overwritten rather than duplicated.
            selectall.Click += (a, c) =>
            {
                dialog?.Dismiss();
                foreach (InstalledAppInfo item in CategoriesList)
                {
                    PackageAppHelper.SelectedAppInfos[item.PackageName] = item;
                }
                Categories.NotifyDataSetChanged();
                // Exceptions from refreshing the search adapter are ignored, so the status line
                // still updates afterwards.
                try
                {
                    if (SearchCategories != null)
                        SearchCategories.NotifyDataSetChanged();
                }
                catch
                {
                }
                UpdateStatus(context);

                dialog = null;
            };

            TextView deselectall = dialog.FindViewById<TextView>(Resource.Id.deselectallbutton);
            deselectall.SetTextColor(textColor);

            if (selectCounts <= 0)
                deselectall.Alpha = 0.4f;
            // Clears PackageAppHelper.SelectedAppInfos inside the loop over CategoriesList, then
            // refreshes both adapters and the status line.
            deselectall.Click += (a, c) =>
            {
                dialog?.Dismiss();
                foreach (InstalledAppInfo item in CategoriesList)
                {
                    PackageAppHelper.SelectedAppInfos.Clear();
                }
                Categories.NotifyDataSetChanged();

                if (SearchCategories != null)
                {
                    try
                    {
                        SearchCategories.NotifyDataSetChanged();
                    }
                    catch
                    {
                    }
                }
                UpdateStatus(context);

                dialog = null;
            };

            TextView title = dialog.FindViewById<TextView>(Resource.Id.textView1);
            // The header reads the selectmenu text, then in parentheses the selected text and the
            // count captured when the dialog opened.
            string selectText = context.GetString(Resource.String.selectmenu) + " (" +
                context.GetString(Resource.String.selected) + " " + selectCounts.ToString() +
                ")";
            title.Text = selectText;

            Button btnCurve = dialog.FindViewById<Button>(Resource.Id.buttoncurve);
            btnCurve.SetTextColor(Color.Black);
            // The close button dismisses the dialog only if no action has already cleared it.
            btnCurve.Click += (a, c) =>
            {
                if (dialog != null)
                {
                    dialog.Dismiss();
                    dialog = null;
                }
            };
        }







        /// <summary>
        /// Recomputes the footer from CategoriesList and the selection. For listed apps of 10, 20
        /// and 30 MB with the 20 MB app selected, it shows ConvertSize of 20 MB over ConvertSize of
        /// 60 MB, and the counts read 1/3.
        /// </summary>
        static void UpdateStatus(AppCompatActivity context)
        {
            TextView fileCounter = context.FindViewById<TextView>(Resource.Id.foldercounter);
            fileCounter.SetTextColor(ThemeHelper.GetThemeTextColor());

            totalSize = context.FindViewById<TextView>(Resource.Id.totalsize);

            long total = 0;
            foreach (InstalledAppInfo item in CategoriesList)
            {
                total = total + item.SizeBytes;
            }
            // Selected sizes come from the dictionary, so a selected app missing from
            // CategoriesList still counts toward the selected bytes and count.
            long selected = 0;
            if (PackageAppHelper.SelectedAppInfos.Count > 0)
            {
                foreach (KeyValuePair<string, InstalledAppInfo> item in PackageAppHelper.SelectedAppInfos)
                {
                    selected = selected + item.Value.SizeBytes;
                }
            }
            totalSize.Text = PackageAppHelper.ConvertSize(selected) + "/" + PackageAppHelper.ConvertSize(total);


            TextView selectCounts = context.FindViewById<TextView>(Resource.Id.selectcounts);
            selectCounts.SetTextColor(ThemeHelper.GetThemeTextColor());

            selectedSize = context.FindViewById<TextView>(Resource.Id.selectedsize);
            TotalCount = CategoriesList.Count();
            selectedSize.Text = PackageAppHelper.SelectedAppInfos.Count().ToString() + "/" + CategoriesList.Count().ToString();
        }

        /// <summary>
        /// Binds one row to an app: colours, icon, size and date, check state, and, on the holder's
        /// first bind, its click and context-menu handlers.
        /// </summary>
        static void LoadTemplated(RecyclerViewViewHolder holder, InstalledAppInfo item)
        {
            Color backColor = ThemeHelper.IsDark ? Color.ParseColor("#303030") : Color.White;

            CardView cardView = holder.ItemView.FindViewById<CardView>(Resource.Id.card_view);
            cardView.SetCardBackgroundColor(backColor);

            LinearLayout iconBackground = holder.ItemView.FindViewById<LinearLayout>(Resource.Id.iconbackground);
            // A random colour is chosen on every bind, so an icon's background can change when its
            // row scrolls back into view; dark themes get light colours and light themes get dark
            // ones.
            iconBackground.SetBackgroundColor(ThemeHelper.IsDark ? ColorHelper.GetRandomLightColor() : ColorHelper.GetRandomDarkColor());


            TextView packageName = holder.ItemView.FindViewById<TextView>(Resource.Id.packagename);
            packageName.Text = item.AppName;
            packageName.SetTextColor(ThemeHelper.GetThemeTextColor());

            ImageView iconView = holder.ItemView.FindViewById<ImageView>(Resource.Id.iconview);
            iconView.SetImageDrawable(item.Icon);

            TextView sizeTxt = holder.ItemView.FindViewById<TextView>(Resource.Id.size);
            sizeTxt.SetTextColor(ThemeHelper.GetThemeTextColor());
            sizeTxt.Text = item.Size;

            TextView lastMod = holder.ItemView.FindViewById<TextView>(Resource.Id.lastmodified);
            lastMod.Text = item.LastModified.ToString();

            ImageButton check = holder.ItemView.FindViewById<ImageButton>(Resource.Id.checkuncheck);
            // The check icon reflects selection-dictionary membership, so rows re-bound after
            // select all or deselect all show the new state.
            if (PackageAppHelper.SelectedAppInfos.ContainsKey(item.PackageName))
            {
                check.SetImageDrawable(checkIconChecked);
            }
            else
            {
                check.SetImageDrawable(checkIcon);
            }
            ImageButton option = holder.ItemView.FindViewById<ImageButton>(Resource.Id.menu);
            option.SetImageDrawable(ThemeHelper.IsDark ? dotIcon : dotIconDark);
            // The handlers are attached on a holder's first bind only; they take the row's
            // current item from Data, which every bind sets.
            bool firstBind = holder.Data == null;
            holder.Data = item;
            if (!firstBind)
                return;
            option.Click += (a, c) =>
            {
                InstalledAppInfo app = holder.Data as InstalledAppInfo;
                AppInfoActivity.AppInfo = app;
                Intent intent = new Intent(MainActivity.Current, typeof(AppInfoActivity));
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                MainActivity.Current.StartActivity(intent);


            };
            holder.ContextMenuCreated += (a, c) =>
            {
                // Reads the row's current item from Data rather than the bind-time parameter,
                // because the holder may have been re-bound to another app since the handler was
                // attached.
                var item = holder.Data as InstalledAppInfo;
                // The app label is wrapped in double quotes, underlined and bolded across its
                // whole length to form the menu header.
                SpannableString ss = new SpannableString("\"" + item.AppName + "\"");
                ss.SetSpan(new UnderlineSpan(), 0, ss.Length(), 0);
                StyleSpan styleSpan = new StyleSpan(TypefaceStyle.Bold);
                ss.SetSpan(styleSpan, 0, ss.Length(), SpanTypes.ExclusiveExclusive);

                holder.InflateMenu(Resource.Menu.setscontext_menu, ss, item);

                // System apps get the menu without its remove entry.
                if (item.IsSystem)
                {
                    IMenuItem remove = holder.MenuInfo.ContextMenu.FindItem(Resource.Id.remove_game);
                    remove.SetVisible(false);
                }
            };

            // The first click sets the guard and runs the action; the guard stays set until the
            // context-menu-closed handler resets it.
            holder.MenuItemClicked += (sender, data) =>
            {
                if (IsMenuClicked)
                    return;
                IsMenuClicked = true;
                ExecuteMenu(MainActivity.Current, sender as IMenuItem, data as InstalledAppInfo);
                IsMenuClicked = true;

            };
            // This is the only place IsMenuClicked goes back to false; until the menu closes,
            // later clicks return early. One handler per screen, however many rows are bound.
            MainActivity.Current.ContextMenuClosed -= MainActivity_ContextMenuClosed;
            MainActivity.Current.ContextMenuClosed += MainActivity_ContextMenuClosed;
        }

        /// <summary>
        /// Resets the context-menu guard once the menu closes, so the next menu can act.
        /// </summary>
        static void MainActivity_ContextMenuClosed(object sender, EventArgs e)
        {
            IsMenuClicked = false;
        }

        /// <summary>
        /// Runs the chosen row action by menu item id. The send check is a separate if, and the
        /// remaining ids form one else-if chain, so at most one action in that chain runs.
        /// </summary>
        public static async void ExecuteMenu(AppCompatActivity context, IMenuItem menuItem, InstalledAppInfo app)
        {

            if (menuItem.ItemId == Resource.Id.sendApk)
            {
                if (RenameApks)
                {
                    Java.IO.File apkFile = new Java.IO.File(app.FilePath);
                    // The same label-named copy as the bulk share; its path, not the original's,
                    // is handed to the share sheet.
                    Java.IO.File copy = PackageAppHelper.RenameFile(apkFile, app.AppName + ".apk", true);
                    await Share.RequestAsync(new ShareFileRequest
                    {
                        Title = app.AppName,
                        File = new ShareFile(copy.Path)
                    });
                }
                else
                {
                    await Share.RequestAsync(new ShareFileRequest
                    {
                        Title = app.AppName,
                        File = new ShareFile(app.FilePath)
                    });
                }
            }
            // The store link opens in a browser.
            if (menuItem.ItemId == Resource.Id.openStore)
            {
                SupportHelper.OpenBrowser(context, app.StoreLink);
            }
            else if (menuItem.ItemId == Resource.Id.playStore)
            {
                // This menu id starts the app itself through the helper.
                PackageAppHelper.LaunchApp(context, app);
            }
            else if (menuItem.ItemId == Resource.Id.shareStoreLink)
            {
                await Share.RequestAsync(app.StoreLink);
            }
            else if (menuItem.ItemId == Resource.Id.copyStoreLink)
            {
                await Clipboard.SetTextAsync(app.StoreLink);
                Toast.MakeText(context, Resource.String.copied, ToastLength.Long).Show();

            }
            else if (menuItem.ItemId == Resource.Id.remove_game)
            {
                PackageAppHelper.UnInstallApp(context, app);
            }
            else if (menuItem.ItemId == Resource.Id.saveApk)
            {
                bool hasPermission = PackageAppHelper.IsStoragePermissionGranted(context);
                if (hasPermission)
                {
                    // The returned path is ignored here, so this single save shows no toast.
                    PackageAppHelper.SaveAPKToSDCardAsync(context, app);

                }
                else
                {
                    // Without permission, the app is queued in SavingInfos, so the
                    // permission-result handler saves it.
                    if (MainActivity.SavingInfos != null)
                        MainActivity.SavingInfos[app.PackageName] = app;
                }
            }
            else if (menuItem.ItemId == Resource.Id.infoApk)
            {
                AppInfoActivity.AppInfo = app;
                NavigationService.Navigate(context, typeof(AppInfoActivity));
            }
        }

        /// <summary>
        /// Attaches the search box: the microphone shows while the box has focus or a query is
        /// typed, a non-empty query shows up to four matches, and an empty query reloads the full
        /// list.
        /// </summary>
        public static void LoadSearch(AppCompatActivity context)
        {
            ListView suggestionsListView = context.FindViewById<ListView>(Resource.Id.completTxt);
            AndroidX.AppCompat.Widget.SearchView searchView = context.FindViewById<AndroidX.AppCompat.Widget.SearchView>(Resource.Id.searchView1);

            var searchViewListener = new SearchViewListener(context, searchView);
            searchViewListener.SetMicrophone(MainActivity.Current.mic);

            MainActivity.Current.ShowHideMic(false);

            searchViewListener.FocusChanged += (sender, hasFocus) =>
            {
                MainActivity.Current.ShowHideMic(hasFocus);
            };

            searchViewListener.QueryTextChanged += (sender, query) =>
        {
            // The microphone is attached again if the listener lost it.
            if (searchViewListener.Microphone == null)
                searchViewListener.SetMicrophone(MainActivity.Current.mic);
            if (string.IsNullOrEmpty(query))
            {
                // An emptied query rebuilds the full list through LoadViewCategories, which puts
                // the Categories adapter back on the list view.
                LoadViewCategories(context);
            }
            else
            {
                MainActivity.Current.ShowHideMic(true);

                RecyclerView suggestionList = context.FindViewById<RecyclerView>(Resource.Id.gameslist);
                // Case-insensitive substring match on the label, keeping the first four matches in
                // list order; the query ma matches both Maps and Gmail.
                IEnumerable<InstalledAppInfo> apps = CategoriesList.Where(p => p.AppName.ToLower().Contains(query.ToLower())).Take(4).ToList();

                // The search adapter is set on the same RecyclerView as the full list, so it
                // replaces that list until the query is emptied.
                SearchCategories = new GenericRecyclerViewAdapter<InstalledAppInfo>(suggestionList, apps, Resource.Layout.file_design, true, true);

                SearchCategories.ItemViewTemplated += (dd, holder) =>
                {
                    InstalledAppInfo app = SearchCategories.Items[holder.ItemPosition];
                    LoadTemplated(holder, app);

                };
                SearchCategories.ItemClicked += (sender, app) =>
                {

                    ImageButton check = (sender as View).FindViewById<ImageButton>(Resource.Id.checkuncheck);
                    app.IsSelected = !PackageAppHelper.SelectedAppInfos.ContainsKey(app.PackageName);
                    if (app.IsSelected)
                    {
                        check.SetImageDrawable(checkIconChecked);

                        PackageAppHelper.SelectedAppInfos[app.PackageName] = app;
                    }
                    else
                    {
                        check.SetImageDrawable(checkIcon);
                        if (PackageAppHelper.SelectedAppInfos.ContainsKey(app.PackageName))
                            PackageAppHelper.SelectedAppInfos.Remove(app.PackageName);
                    }
                    UpdateStatus(context);

                };

                suggestionList.SetAdapter(SearchCategories);
            }

        };

            // Submitting a query takes no action; results follow each text change instead.
            searchViewListener.QueryTextSubmitted += (dd, query)
                =>
            {
                if (string.IsNullOrEmpty(query))
                {

                }
            };
        }


        /// <summary>
        /// One client is shared by every download instead of being created per call.
        /// </summary>
        static readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Returns the cached bitmap for a URL when the stored bytes decode. It downloads when the
        /// stored bytes fail to decode or no record exists, but only while connected; otherwise it
        /// returns null.
        /// </summary>
        public static async Task<Bitmap> GetBitmapCacheUrlAsync(string imageUrl)
        {
            Bitmap img = null;
            ImageSQL image = null;
            try
            {
                // A failed lookup is treated the same as a cache miss.
                image = DataLoader.DataBase.QueryProductByUrlAsync(imageUrl);
            }
            catch
            {

            }

            if (image != null && image.Data != null)
            {
                img = BitmapFactory.DecodeByteArray(image.Data, 0, image.Data.Length);

                if (img == null)
                {
                    if (MainActivity.IsConnected)
                    {
                        img = await DownloadImageAsync(imageUrl);
                    }
                }

            }
            else
            {
                if (MainActivity.IsConnected)
                {
                    img = await DownloadImageAsync(imageUrl);

                }
            }
            return img;
        }


        /// <summary>
        /// Downloads, decodes and caches one image. It returns null when offline, when the URL does
        /// not start with https (ignoring case and surrounding spaces), or on any exception.
        /// </summary>
        static async Task<Bitmap> DownloadImageAsync(string imageUrl)
        {
            Bitmap img = null;
            if (!MainActivity.IsConnected)
                return null;
            try
            {
                // An http URL returns null here without sending any request.
                if (!imageUrl.Trim().StartsWith("https", StringComparison.OrdinalIgnoreCase))
                    return null;

                byte[] imageBytes = await _client.GetByteArrayAsync(imageUrl);


                if (imageBytes != null)
                {
                    img = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);


                    // Only bytes that decode into a bitmap are stored, so entries written here can
                    // be decoded on a later cache hit.
                    if (img != null)
                    {

                        ImageSQL imageSQL = new ImageSQL();
                        imageSQL.Id = 0;
                        imageSQL.Url = imageUrl;
                        imageSQL.Data = imageBytes;
                        DataLoader.DataBase.AddProductAsync(imageSQL);
                    }
                }

            }
            catch
            {
            }

            return img;


        }




        /// <summary>
        /// Stores the bytes as a Base64 string in Preferences under the given file name as the key.
        /// </summary>
        static void SaveToDisk(string imageFileName, byte[] imageAsBase64String)
        {
            Preferences.Set(imageFileName, System.Convert.ToBase64String(imageAsBase64String));

        }

        /// <summary>
        /// Navigate stores the parameter here before starting the activity; it stays until the next
        /// Navigate call overwrites it.
        /// </summary>
        public static object Parameter { get; set; }
        public static void Navigate(Context context, Type ActivityType, object parameter = null)
        {
            Parameter = parameter;
            Intent intncall = new Intent(context, ActivityType);
            context.StartActivity(intncall);
        }

        /// <summary>
        /// Returns a copy of the bitmap, the same size in ARGB_8888, with corners rounded at a
        /// 20-pixel radius and transparent outside the curve.
        /// </summary>
        public static Bitmap GetRoundedCornerBitmap(Bitmap bitmap)

        {

            Bitmap output = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, Bitmap.Config.Argb8888);

            Canvas canvas = new Canvas(output);

            Paint paint = new Paint();

            Rect rect = new Rect(0, 0, bitmap.Width, bitmap.Height);

            RectF rectF = new RectF(rect);

            float roundPx = 20.0f;

            paint.AntiAlias = true;

            // Starts from a fully transparent canvas so the corners outside the rounded shape stay
            // clear.
            canvas.DrawARGB(0, 0, 0, 0);

            paint.Color = ThemeHelper.AccentColor;

            canvas.DrawRoundRect(rectF, roundPx, roundPx, paint);

            // SrcIn keeps the source pixels only where the rounded shape was drawn, taking the
            // source's colours; the accent colour serves only as a mask and does not appear in the
            // output.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));

            canvas.DrawBitmap(bitmap, rect, rect, paint);

            return output;
        }
    }
}
