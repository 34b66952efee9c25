/*
 * Checks helpers that need no running screen: percentage and size maths, renaming and sharing apk
 * files, theme events and stored accents, and mapping picked document trees to paths. The pure
 * helpers are called with no device. The other tests start a TestDevice so that preferences,
 * storage, installed packages and granted permissions exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using AndroidX.DocumentFile.Provider;
using StandIn;
using XamarinAndroid;
using XamarinAndroid.Services;
using XamarinAndroid.Styles;
using Xunit;

namespace Tests.App
{
    /// <summary>Rules of the app part that need no running screen.</summary>
    public class RulesTests
    {
        [Fact]
        public void PercentRoundsAndDoesNotThrowOnZeroMaximum()
        {
            // 1 of 3 is 33.3 percent, which comes back as 33.
            Assert.Equal(33, PercentageHelper.Percent(1, 3));
            // A zero maximum gives infinity for 1 and NaN for 0, as floating-point division does,
            // instead of an exception.
            Assert.True(double.IsInfinity(PercentageHelper.Percent(1, 0)));
            Assert.True(double.IsNaN(PercentageHelper.Percent(0L, 0L)));
        }

        [Fact]
        public void PackageSizesUseBinaryUnits()
        {
            // Units step by 1024: 1024 bytes is 1 KB, and 2621440 is 2.5 times 1024 squared, so
            // 2.5 MB.
            Assert.Equal("0 B", PackageAppHelper.ConvertSize(0));
            Assert.Equal("1 KB", PackageAppHelper.ConvertSize(1024));
            Assert.Equal("2.5 MB", PackageAppHelper.ConvertSize(2621440));
        }

        [Fact]
        public void RenameFileCopiesIntoTheScratchFolderUnderAStampedSanitisedName()
        {
            using var device = TestDevice.Start();
            var source = Path.Combine(device.Dir, "apps", TestDevice.Notes.Package + ".apk");
            var input = new Java.IO.File(source);

            // The slash is removed, so the copy lands directly in the scratch folder as
            // MyNotes.apk, with the source's bytes.
            var plain = PackageAppHelper.RenameFile(input, "My/Notes.apk");
            Assert.Equal(Path.Combine(PackageAppHelper.GetDirectory().Path, "MyNotes.apk"), plain.Path);
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(plain.Path));

            var before = DateTime.Now.AddSeconds(-1);
            // With the stamp flag, a dash and the stamp go between the base name and .apk; [9..^4]
            // cuts off "notes.v1-" and ".apk" so the stamp can be parsed back.
            var stamped = PackageAppHelper.RenameFile(input, "notes.v1.apk", true).Name;
            Assert.Matches(@"^notes\.v1-\d\d-\d\d-\d\d-\d{6}\.apk$", stamped);
            Assert.InRange(DateTime.ParseExact(stamped[9..^4], "MM-dd-yy-HHmmss", null), before, DateTime.Now);
            // A name with no extension gets the stamp appended with no dash.
            Assert.Matches(@"^Notes\d\d-\d\d-\d\d-\d{6}$", PackageAppHelper.RenameFile(input, "Notes", true).Name);

            // A missing source still yields a File with the requested name, but nothing is
            // written.
            var missing = PackageAppHelper.RenameFile(new Java.IO.File(source + ".gone"), "Gone.apk");
            Assert.Equal("Gone.apk", missing.Name);
            Assert.False(missing.Exists());
        }

        [Fact]
        public void ApkFilesAreSharedByFileUrisAndAFailedSaveGivesNoPath()
        {
            // The grant list goes into device.json, so the device starts with this permission
            // already held.
            using var device = TestDevice.Start(granted: new[] { "android.permission.WRITE_EXTERNAL_STORAGE" });
            var notes = PackageAppHelper.installedAppInfos.Find(a => a.AppName == "Notes");
            Phone.Main.Run(() => PackageAppHelper.ShareMultipleFiles(Application.Context, new List<Java.IO.File> { new(notes.FilePath) }));
            Assert.Contains("android.intent.extra.STREAM=[file://" + notes.FilePath + "]", device.Printed());

            // A directory stands where Notes.apk would be saved, so the save fails and returns
            // null.
            Directory.CreateDirectory(device.Storage("APK-Share", "Notes.apk"));
            // The path starts non-null, so the assert shows that the call set it to null.
            string path = "";
            Phone.Main.Run(() => path = PackageAppHelper.SaveAPKToSDCardAsync(Application.Context, notes));
            Assert.Null(path);
        }

        [Fact]
        public void ThemeEventsFollowDarkModeAndAccentChanges()
        {
            using var device = TestDevice.Start();
            var raised = new List<object>();
            ThemeHelper.Current.ThemeChanged += (s, e) => raised.Add(e);
            ThemeHelper.IsDark = false;

            // A false that matches the current mode raises nothing; the first true raises and the
            // repeat does not. Mint raises an accent change, and passing the key itself changes
            // nothing.
            ThemeHelper.Current.RaiseEvent(false);
            ThemeHelper.Current.RaiseEvent(true);
            ThemeHelper.Current.RaiseEvent(true);
            ThemeHelper.Current.RaiseEvent("Mint");
            ThemeHelper.Current.RaiseEvent(ThemeHelper.AccentKey);

            Assert.Equal(new object[] { true, "Mint" }, raised);
            Assert.True(ThemeHelper.IsDark);
            Assert.Equal("Mint", ThemeHelper.AccentValue);
        }

        [Fact]
        public void StoredAccentGivesItsStyleAndColour()
        {
            using var device = TestDevice.Start();
            // The accent is stored in preferences under AccentKey, where the getters below read
            // it.
            Xamarin.Essentials.Preferences.Set(ThemeHelper.AccentKey, "SeaGreen");

            Assert.Equal(Resource.Style.XamarinAndroid_DarkSeaGreen, ThemeHelper.GetApplicationColorStyle());
            Assert.Equal(Resource.Style.XamarinAndroid_DarkSeaGreen_Main, ThemeHelper.GetApplicationColorStyle(true));
            Assert.Equal("Sea green", ThemeHelper.AccentName);
            // The colour prints as uppercase hex with a leading #.
            Assert.Equal("#2E8B57", ThemeHelper.AccentColor.ToString());
        }

        [Theory]
        [InlineData("primary%3AMusic", "Main storage/Music", "/storage/emulated/0/Music")]
        [InlineData("1234-5678%3AMusic", "Main storage/Music", "/1234-5678/Music")]
        [InlineData("downloads", "/tree/downloads/document/downloads", "/tree/downloads/document/downloads")]
        public void PickedTreesMapToDisplayAndRealPaths(string tree, string display, string real)
        {
            using var device = TestDevice.Start();
            // %3A is an encoded colon that separates the volume from the path in the tree id.
            var uri = Android.Net.Uri.Parse("content://com.android.externalstorage.documents/tree/" + tree);
            var folder = DocumentFile.FromTreeUri(Application.Context, uri);

            // Both primary and a volume id display as Main storage, with real paths
            // /storage/emulated/0 and /volume; a tree id with no colon gives the uri path for
            // both.
            Assert.Equal(display, RootDirectory.GetDisplayPath(Application.Context, folder));
            Assert.Equal(real, RootDirectory.GetRealPath(folder));
        }
    }
}
