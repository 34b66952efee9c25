/*
 * Each test starts its own TestDevice in a using block, so the device is disposed when the test
 * ends, and drives the main screen with text commands through Do. Do returns the printed
 * transcript of what the app did (share, intent, ask, toast, clipboard lines), and tests assert on
 * that, on view texts, on Rows and on files under the device's directory. Phone exposes shared
 * state such as Windows, Clipboard and the installed package list, which tests read or change
 * between commands. A question the app raises stays pending until an "answer" command settles it,
 * and Boot restarts the app on the same device so tests can check what persists.
 */
using System.IO;
using System.Linq;
using StandIn;
using XamarinAndroid;
using Xunit;

namespace Tests.App
{
    /// <summary>The main screen's jobs, driven as a person drives them.</summary>
    public class MainScreenTests
    {
        /// <summary>
        /// Permission name passed through WithStorage as the granted list, so saves in those tests
        /// run without a permission prompt.
        /// </summary>
        const string Granted = "android.permission.WRITE_EXTERNAL_STORAGE";
        static readonly string[] WithStorage = { Granted };

        [Fact]
        public void StartListsTheUserAppsWithTheirSizesAndCounters()
        {
            using var d = TestDevice.Start();
            // The default device lists its two user apps in label order, and the system app
            // Settings stays hidden until main_menu_system_apps_id is toggled.
            Assert.Equal(new[] { "Camera Plus", "Notes" }, d.Rows());
            // Row 0 is Camera Plus with a 9000-byte apk: 9000 / 1024 = 8.789, shown as 8.79 KB.
            Assert.Equal("8.79 KB", ((Android.Widget.TextView)Device.View("size", Device.Rows(d.View("gameslist"))[0])).Text);
            // Shown as selected bytes over the total of all listed apps: Camera Plus 9000 + Notes
            // 3000 = 12000 bytes, and 12000 / 1024 = 11.72 KB.
            Assert.Equal("0 B/11.72 KB", d.Text("totalsize"));
            Assert.Equal("0/2", d.Text("selectedsize"));
            Assert.Equal("100%", d.Text("showPercentage"));
            Assert.Equal("Share apps", d.Text("allselect"));
        }

        [Fact]
        public void TappingRowsAndTheBulkDialogSelectAndCount()
        {
            using var d = TestDevice.Start();
            // Row 1 is Notes (3000 bytes, 2.93 KB), so selecting it gives 2.93 KB of the 11.72 KB
            // total.
            d.Do("tap gameslist 1");
            Assert.Equal("2.93 KB/11.72 KB", d.Text("totalsize"));
            Assert.Equal("1/2", d.Text("selectedsize"));

            // allsort opens the bulk actions dialog, whose title textView1 counts the current
            // selection.
            d.Do("tap allsort");
            d.Do("tap selectallbutton");
            Assert.Equal("2/2", d.Text("selectedsize"));
            // Tapping a row that is already selected unselects it, so after select-all the count
            // drops from 2/2 to 1/2.
            d.Do("tap gameslist 0");
            Assert.Equal("1/2", d.Text("selectedsize"));

            d.Do("tap allsort");
            Assert.Equal("Actions (selected 1)", d.Text("textView1"));
            d.Do("tap deselectallbutton");
            Assert.Equal("0 B/11.72 KB", d.Text("totalsize"));
            Assert.Equal("0/2", d.Text("selectedsize"));
            // The dialog opened by allsort ends up dismissed: exactly one recorded window is not
            // showing.
            Assert.Single(Phone.Windows, w => !w.Showing);
        }

        [Fact]
        public void WithNothingSelectedTheBulkActionsAreDimmedAndDoNothing()
        {
            using var d = TestDevice.Start(granted: WithStorage);
            // Storage is granted here, so a prompt from the save action could only be an "ask:"
            // line and would make the loop below fail.
            var printed = d.Do("tap allsort");
            Assert.Contains("runbuble TextView \"Uninstall\" #000000 dim", printed);
            Assert.Contains("savebutton TextView \"Save APK files\" #000000 dim", printed);
            // Each bulk action is tapped with nothing selected, and none of them may prompt,
            // share, copy or show a toast.
            foreach (var action in new[] { "runbuble", "estoretebutton", "estoreclipboardbutton", "savebutton" })
            {
                // The dialog is reopened before every action, so each action is tapped from a
                // showing dialog.
                d.Do("tap allsort");
                printed = d.Do("tap " + action);
                Assert.DoesNotContain("ask:", printed);
                Assert.DoesNotContain("share:", printed);
                Assert.DoesNotContain("clipboard:", printed);
                Assert.DoesNotContain("toast:", printed);
            }
        }

        [Fact]
        public void ShareSendsOneApkByItselfAndSeveralThroughTheChooser()
        {
            using var d = TestDevice.Start();
            // With no selection the share button only shows a toast.
            Assert.Contains("toast: Please select apps first", d.Do("tap allselect"));

            d.Do("tap gameslist 1");
            // With one app selected the share goes out directly as a single "share:" line that
            // names the app and the path of a copy of its apk.
            var one = d.Do("tap allselect").Split('\n').Single(l => l.StartsWith("share: "));
            // The copy's path is everything from the first '/' of the share line.
            var copy = one.Substring(one.IndexOf('/'));
            Assert.StartsWith("share: \"Notes\" ", one);
            // The copy is named after the app label followed by digits and dashes, and it is
            // written under a TempFile folder.
            Assert.Matches(@"/TempFile/Notes-[\d-]+\.apk$", copy);
            // The copy must match the installed apk byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(d.Dir, "apps", "com.example.notes.apk")), File.ReadAllBytes(copy));

            d.Do("tap gameslist 0");
            // With two apps selected the share goes through a CHOOSER intent that wraps
            // SEND_MULTIPLE.
            var chooser = d.Do("tap allselect").Split('\n').Single(l => l.StartsWith("intent: "));
            Assert.StartsWith("intent: android.intent.action.CHOOSER android.intent.extra.INTENT={android.intent.action.SEND_MULTIPLE", chooser);
            // The pattern collects the file-provider content URIs, each ending at the next comma
            // or ']'.
            var uris = System.Text.RegularExpressions.Regex.Matches(chooser, @"content://com\.companyname\.xamarinandroid\.fileProvider/[^,\]]+");
            Assert.Equal(2, uris.Count);
            // Every URI must resolve through Documents.ToFile to a file that exists.
            Assert.All(uris, u => Assert.True(File.Exists(Documents.ToFile(Android.Net.Uri.Parse(u.Value)))));
            Assert.Single(Phone.Windows, w => !w.Showing);
        }

        [Fact]
        public void RowMenuSharesThatRowsApk()
        {
            using var d = TestDevice.Start();
            // "hold" long-presses a row to open its context menu, and the following "menu" command
            // picks an item from that menu.
            d.Do("hold gameslist 0");
            Assert.Matches("share: \"Camera Plus\" .*/Camera Plus-[\\d-]+\\.apk\n", d.Do("menu sendApk"));
        }

        [Fact]
        public void SavingCopiesTheApksToTheBackupFolder()
        {
            using var d = TestDevice.Start(granted: WithStorage);
            d.Do("hold gameslist 1");
            // A single save says "Saved to:" while a bulk save says "Saved"; the transcript prints
            // a newline inside a message as a backslash followed by n.
            Assert.Contains("toast: Saved to:\\nInternal Storage: /APK-Share", d.Do("menu saveApk"));
            Assert.True(File.Exists(d.Storage("APK-Share", "Notes.apk")));

            d.Do("tap gameslist 0");
            d.Do("tap allsort");
            Assert.Contains("toast: Saved\\nInternal Storage: /APK-Share", d.Do("tap savebutton"));
            // 9000 bytes is the size of the Camera Plus apk, so the bulk save wrote the full file.
            Assert.Equal(9000, new FileInfo(d.Storage("APK-Share", "Camera Plus.apk")).Length);
        }

        [Fact]
        public void WithACardAndTheSettingOnSavesGoToTheCard()
        {
            // With a card present, the save lands under storage/<card
            // id>/Android/data/<package>/files/APK-Share and nothing is written to internal
            // storage.
            using var d = TestDevice.Start(sdCard: "ABCD-1234", granted: WithStorage);
            d.Do("hold gameslist 1");
            d.Do("menu saveApk");
            Assert.True(File.Exists(Path.Combine(d.Dir, "storage", "ABCD-1234", "Android", "data", Phone.Package, "files", "APK-Share", "Notes.apk")));
            Assert.False(File.Exists(d.Storage("APK-Share", "Notes.apk")));
        }

        [Fact]
        public void SaveWithoutPermissionIsQueuedAndDoneOnGrant()
        {
            using var d = TestDevice.Start();
            // Camera Plus is selected before Notes is held, so the test can check that the pending
            // save covers only the held row and that the selection survives.
            d.Do("tap gameslist 0");
            d.Do("hold gameslist 1");
            // Without the grant, the save stops at a permission question and writes nothing.
            Assert.Contains("ask: permission android.permission.WRITE_EXTERNAL_STORAGE", d.Do("menu saveApk"));
            Assert.False(File.Exists(d.Storage("APK-Share", "Notes.apk")));
            // Answering ok runs the pending save.
            Assert.Contains("toast: Saved\\nInternal Storage: /APK-Share", d.Do("answer ok"));
            Assert.True(File.Exists(d.Storage("APK-Share", "Notes.apk")));
            // The selected Camera Plus is not saved, because the pending save was for the held row
            // only.
            Assert.False(File.Exists(d.Storage("APK-Share", "Camera Plus.apk")));
            Assert.Equal("1/2", d.Text("selectedsize"));
            // The selection still holds Camera Plus, so a share sends it.
            Assert.StartsWith("share: \"Camera Plus\" ", d.Do("tap allselect").Split('\n').Single(l => l.StartsWith("share: ")));
        }

        [Fact]
        public void AGrantedPermissionLastsAfterARestart()
        {
            using var d = TestDevice.Start();
            d.Do("hold gameslist 1");
            d.Do("menu saveApk");
            d.Do("answer ok");
            // Boot restarts the app on the same device, and the grant given before the restart
            // still applies, so the next save does not ask again.
            d.Boot();
            d.Do("hold gameslist 0");
            var printed = d.Do("menu saveApk");
            Assert.DoesNotContain("ask:", printed);
            Assert.True(File.Exists(d.Storage("APK-Share", "Camera Plus.apk")));
        }

        [Fact]
        public void ABulkSaveSavesNothingWhenDeniedAndKeepsTheSelectionWhenGranted()
        {
            using var d = TestDevice.Start();
            d.Do("tap gameslist 0");
            d.Do("tap allsort");
            Assert.Contains("ask: permission", d.Do("tap savebutton"));
            // A denied bulk save shows no toast, and the next line checks that it did not even
            // create the APK-Share folder.
            Assert.DoesNotContain("toast:", d.Do("answer cancel"));
            Assert.False(Directory.Exists(d.Storage("APK-Share")));

            // The dialog is opened again and the same save is retried, this time granted.
            d.Do("tap allsort");
            d.Do("tap savebutton");
            Assert.Contains("toast: Saved", d.Do("answer ok"));
            Assert.True(File.Exists(d.Storage("APK-Share", "Camera Plus.apk")));
            // After the granted bulk save the selection is unchanged.
            Assert.Equal("1/2", d.Text("selectedsize"));
            Assert.StartsWith("share: \"Camera Plus\" ", d.Do("tap allselect").Split('\n').Single(l => l.StartsWith("share: ")));
        }

        [Fact]
        public void UninstallRemovesTheRowAtTheNextCheck()
        {
            using var d = TestDevice.Start();
            // Notes is selected before it is uninstalled, so the counters must also drop it from
            // the selection.
            d.Do("tap gameslist 1");
            d.Do("hold gameslist 1");
            var printed = d.Do("menu remove_game");
            // The uninstall sends a DELETE intent for the package and then waits for the uninstall
            // question.
            Assert.Contains("intent: android.intent.action.DELETE package:com.example.notes", printed);
            Assert.Contains("ask: uninstall com.example.notes", printed);
            d.Do("answer ok");
            // The row disappears only after time passes; 1200 is the amount handed to the wait
            // command.
            d.Do("wait 1200");
            Assert.Equal(new[] { "Camera Plus" }, d.Rows());
            // Both counters are recomputed over the remaining app: 0 of 1 selected, and a total of
            // 9000 bytes, or 8.79 KB.
            Assert.Equal("0/1", d.Text("selectedsize"));
            Assert.Equal("0 B/8.79 KB", d.Text("totalsize"));
        }

        [Fact]
        public void ACancelledUninstallKeepsTheRow()
        {
            using var d = TestDevice.Start();
            d.Do("tap gameslist 0");
            d.Do("tap allsort");
            // runbuble is the bulk Uninstall action, as its label in the dialog shows.
            d.Do("tap runbuble");
            d.Do("answer cancel");
            d.Do("wait 1200");
            Assert.Equal(new[] { "Camera Plus", "Notes" }, d.Rows());
            // After the cancel the package is still installed on the device.
            Assert.NotNull(Phone.FindPackage("com.example.camera"));
        }

        [Fact]
        public void ASystemAppsRowMenuHasNoRemoveItem()
        {
            using var d = TestDevice.Start();
            // Showing system apps adds Settings, which sorts after the two user apps as row 2.
            d.Do("menu main_menu_system_apps_id");
            Assert.Equal(new[] { "Camera Plus", "Notes", "Settings" }, d.Rows());
            var menu = d.Do("hold gameslist 2");
            Assert.Contains("context_header \"\"Settings\"\" checked", menu);
            Assert.DoesNotContain("remove_game", menu);
        }

        [Fact]
        public void StoreLinksOpenShareAndCopyOneAfterAnother()
        {
            // Store links are the Play details URL built from the package id.
            const string link = "https://play.google.com/store/apps/details?id=com.example.notes";
            using var d = TestDevice.Start();
            // Each item is picked from a freshly opened row menu.
            d.Do("hold gameslist 1");
            Assert.Contains("intent: android.intent.action.VIEW " + link, d.Do("menu openStore"));
            d.Do("hold gameslist 1");
            Assert.Contains("share: " + link, d.Do("menu shareStoreLink"));
            d.Do("hold gameslist 1");
            var copied = d.Do("menu copyStoreLink");
            Assert.Contains("clipboard: " + link, copied);
            Assert.Contains("toast: Copied to clipboard", copied);
        }

        [Fact]
        public void BulkStoreLinksTakeEverySelectedAppOneALine()
        {
            using var d = TestDevice.Start();
            d.Do("tap gameslist 0");
            d.Do("tap gameslist 1");
            Assert.Contains("estoretebutton TextView \"Share store links\"", d.Do("tap allsort"));
            d.Do("tap estoreclipboardbutton");
            // One URL per selected app, in row order, each followed by a newline, including the
            // last one.
            Assert.Equal("https://play.google.com/store/apps/details?id=com.example.camera\nhttps://play.google.com/store/apps/details?id=com.example.notes\n", Phone.Clipboard);
            d.Do("tap allsort");
            // The same text is shared, with its newlines printed as a backslash followed by n.
            Assert.Contains("share: https://play.google.com/store/apps/details?id=com.example.camera\\nhttps://", d.Do("tap estoretebutton"));
        }

        [Fact]
        public void LaunchStartsTheAppsLaunchIntentWhenItHasOne()
        {
            // Notes comes first in the package list, but rows sort by label, so row 0 is Camera
            // Plus, which here has no launch intent, and row 1 is Notes.
            using var d = TestDevice.Start(packages: new[] { TestDevice.Notes, TestDevice.Camera with { Launchable = false } });
            d.Do("hold gameslist 1");
            // The menu item playStore starts the app's MAIN launch intent.
            Assert.Contains("intent: android.intent.action.MAIN package=com.example.notes", d.Do("menu playStore"));
            d.Do("hold gameslist 0");
            // With no launch intent nothing is started and nothing crashes.
            var printed = d.Do("menu playStore");
            Assert.DoesNotContain("intent:", printed);
            Assert.DoesNotContain("crash:", printed);
        }

        [Fact]
        public void SearchShowsAtMostFourMatchesInAnyCase()
        {
            // Six "Tool n" packages plus Notes make seven apps.
            var apps = Enumerable.Range(1, 6).Select(i => new Pkg("com.example.app" + i, "Tool " + i)).Append(TestDevice.Notes).ToArray();
            using var d = TestDevice.Start(packages: apps);
            // The mixed-case query matches all six tools, but only the first four rows are kept.
            d.Do("type searchView1 tOOL");
            Assert.Equal(new[] { "Tool 1", "Tool 2", "Tool 3", "Tool 4" }, d.Rows());
            d.Do("type searchView1 notes");
            Assert.Equal(new[] { "Notes" }, d.Rows());
            // A type command with no text clears the query, and all seven apps come back.
            d.Do("type searchView1");
            Assert.Equal(7, d.Rows().Count);
        }

        [Fact]
        public void VoiceSearchPutsTheWordsIntoTheSearchView()
        {
            using var d = TestDevice.Start();
            // The mic item raises a speech question, and the words given with "answer ok" are its
            // result.
            Assert.Contains("ask: speech", d.Do("menu action_mic"));
            d.Do("answer ok camera");
            // The recognised words become the SearchView query and filter the rows.
            Assert.Equal("camera", ((AndroidX.AppCompat.Widget.SearchView)d.View("searchView1")).Query);
            Assert.Equal(new[] { "Camera Plus" }, d.Rows());
        }

        [Fact]
        public void SortOrdersByTheChosenKeyAndRemembersIt()
        {
            // Size, version and install time differ in every package, so each sort key gives its
            // own order.
            using var d = TestDevice.Start(packages: new[]
            {
                new Pkg("com.a", "Beta", 5000, VersionName: "2.0", FirstInstallTime: 3000),
                new Pkg("com.b", "Alpha", 9000, VersionName: "3.1", FirstInstallTime: 1000),
                new Pkg("com.c", "Gamma", 2000, VersionName: "1.5", FirstInstallTime: 2000),
            });
            // Position 0, the default, sorts by label.
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, d.Rows());
            // Positions 1 and 2 match ascending size and ascending version alike (Gamma 2000/1.5,
            // Beta 5000/2.0, Alpha 9000/3.1), and position 3 matches newest install first (Beta
            // 3000, Gamma 2000, Alpha 1000).
            var orders = new[] { new[] { "Gamma", "Beta", "Alpha" }, new[] { "Gamma", "Beta", "Alpha" }, new[] { "Beta", "Gamma", "Alpha" } };
            for (int position = 1; position <= 3; position++)
            {
                // Each time the sort dialog opens, the spinner shows the position picked before.
                Assert.Contains("itemsSpinner AppCompatSpinner selected=" + (position - 1), d.Do("menu sort_by"));
                d.Do("pick itemsSpinner " + position);
                Assert.Equal(orders[position - 1], d.Rows());
                // The picked position is stored in preferences under SorterOptionKey.
                Assert.Equal(position, Xamarin.Essentials.Preferences.Get(MainActivity.SorterOptionKey, 0));
            }
            d.Do("menu sort_by");
            d.Do("pick itemsSpinner 0");
            // Picking position 0 again brings back the label order.
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, d.Rows());
        }

        [Fact]
        public void SystemAppsShowAndHideAndRefreshReloadsThePackages()
        {
            using var d = TestDevice.Start();
            // The printed item label is the one shown after the toggle, so showing system apps
            // turns the item into "Hide system apps".
            Assert.Contains("main_menu_system_apps_id \"Hide system apps\"", d.Do("menu main_menu_system_apps_id"));
            Assert.Equal(new[] { "Camera Plus", "Notes", "Settings" }, d.Rows());
            Assert.Contains("main_menu_system_apps_id \"Show system apps\"", d.Do("menu main_menu_system_apps_id"));
            Assert.Equal(new[] { "Camera Plus", "Notes" }, d.Rows());

            // An apk for Maps is written into the device's apps folder and registered as a
            // package, and Notes is removed from the package list without going through the app.
            var added = Path.Combine(d.Dir, "apps", "maps.apk");
            TestDevice.WriteApk(added, "com.example.maps", "1.0", 1000);
            Phone.Info.Packages.Add(new PackageEntry { Name = "com.example.maps", Label = "Maps", Apk = "apps/maps.apk" });
            Phone.Info.Packages.RemoveAll(p => p.Name == "com.example.notes");
            // The list changes only after the refresh reloads the packages.
            d.Do("tap menu_refrech");
            Assert.Equal(new[] { "Camera Plus", "Maps" }, d.Rows());
        }

        [Fact]
        public void APickedFolderTakesTheSavesAndIsKeptAfterARestart()
        {
            using var d = TestDevice.Start(granted: WithStorage);
            // Changing the root directory raises a folder question, and "answer ok Backups" picks
            // that folder in main storage.
            Assert.Contains("ask: folder", d.Do("menu action_change_root_directory_id"));
            d.Do("answer ok Backups");
            // An existing file with the same name holds 3 bytes of "old" text.
            File.WriteAllText(d.Storage("Backups", "Notes.apk"), "old");
            d.Do("hold gameslist 1");
            Assert.Contains("toast: Saved to:\\nMain storage/Backups", d.Do("menu saveApk"));
            // After the save the file holds the 3000-byte apk, and the folder still holds exactly
            // one file, so the old file was overwritten in place.
            Assert.Equal(3000, new FileInfo(d.Storage("Backups", "Notes.apk")).Length);
            Assert.Single(Directory.GetFiles(d.Storage("Backups")));

            // The picked folder is still used after quitting and booting again.
            d.Do("quit");
            d.Boot();
            d.Do("hold gameslist 0");
            d.Do("menu saveApk");
            Assert.True(File.Exists(d.Storage("Backups", "Camera Plus.apk")));
        }
    }
}
