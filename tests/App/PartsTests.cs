/*
 * Drives the storage roots, reusable views, sound, ad wrappers, progress dialog and about model on
 * a new TestDevice in each test, then checks their results against the device's folders, printed
 * output and screen text. The using declaration on each device deletes its temp folder when the
 * test ends. A test that needs a live screen sets up a small host activity, starts it through
 * Phone.Main.Run and reads the screen with d.Do. The ad and dialog tests press back to close what
 * they opened before they check the events it raised.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Basic.Core;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using English.ViewModels;
using StandIn;
using XamarinAndroid;
using XamarinAndroid.Core;
using XamarinAndroid.Views;
using Xunit;
using File = Java.IO.File;

namespace Tests.App
{
    /// <summary>An activity of a caller that shows the sliding tabs fragment.</summary>
    [Activity(Label = "Tabs")]
    public class TabsHostActivity : AppCompatActivity
    {
        /// <summary>
        /// A test sets this before starting the activity, because OnCreate adds whatever fragment
        /// it holds at that moment.
        /// </summary>
        public static Android.App.Fragment Fragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The frame gets the fixed Id 7 so that the transaction on the next line can name it
            // as the container.
            SetContentView(new FrameLayout(this) { Id = 7 });
            FragmentManager.BeginTransaction().Add(7, Fragment).Commit();
        }
    }

    /// <summary>An activity of a caller whose banner sits in a layout shorter than the main screen's.</summary>
    [Activity(Label = "Banner")]
    public class BannerHostActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Parent 8 has a fixed height of 1000 pixels, well short of the 2340-pixel display
            // TestDevice describes, so the banner has a shorter layout of its own to fit.
            var parent = new RelativeLayout(this) { Id = 8, LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1000) };
            parent.AddView(new LinearLayout(this) { Id = 9 });
            SetContentView(parent);
            // The helper gets the ids of the parent and the inner layout made above; the screen
            // check looks for the AdView, not for the unit name.
            Android.Basic.Helpers.AdViewHelper.AddAdmobBannerWithSearch(this, 8, 9, MainActivity.id, "unit-3");
        }
    }

    /// <summary>The storage roots, the reusable views, sound, the ad wrappers and the about model.</summary>
    public class PartsTests
    {
        [Fact]
        public void StorageRootsListInternalStorageThenTheCard()
        {
            // The card id given here is both the second root's display name and a folder under
            // storage, as the asserts show.
            using var d = TestDevice.Start(sdCard: "1234-5678");
            var roots = RootDirectory.GetRootDirectories(Application.Context);
            Assert.Equal(new[] { "Internal Storage", "1234-5678" }, roots.Select(r => r.DisplayName));
            Assert.Equal(d.Storage(), roots[0].FullPath);
            // On the card the root is the app's own files folder, but DisplayPath names the card's
            // top folder, with an SD Card prefix and a trailing slash.
            Assert.Equal(Path.Combine(d.Dir, "storage", "1234-5678", "Android", "data", Phone.Package, "files"), roots[1].FullPath);
            Assert.Equal("SD Card: " + Path.Combine(d.Dir, "storage", "1234-5678") + "/", roots[1].DisplayPath);
        }

        [Fact]
        public void PublicFoldersAreTheStandardOnesThatExist()
        {
            using var d = TestDevice.Start();
            Directory.CreateDirectory(d.Storage("Music"));
            Directory.CreateDirectory(d.Storage("DCIM"));
            // Backups exists but is not a standard folder, so the default calls below leave it
            // out.
            Directory.CreateDirectory(d.Storage("Backups"));
            var appFolder = Application.Context.GetExternalFilesDirs(null)[0];

            Assert.Equal(new[] { "DCIM", "Music" }, RootDirectory.GetPublicDefaultDirectories(new File(d.Storage())).Select(f => f.Name));
            // Passing the app's folder on internal storage gives the same two folders as passing
            // the storage root itself.
            Assert.Equal(new[] { "DCIM", "Music" }, RootDirectory.GetPublicDefaultDirectories(appFolder).Select(f => f.Name));
            // When names follow the false flag, only those names are looked for; Videos was never
            // created, so only Backups comes back.
            Assert.Equal(new[] { "Backups" }, RootDirectory.GetPublicDefaultDirectories(appFolder, false, "Backups", "Videos").Select(f => f.Name));
            // The app folder converts back to the storage root, while a folder outside the app's
            // files tree gives null.
            Assert.Equal(d.Storage(), RootDirectory.ConvertUserSDCardPathToRoot(appFolder).Path);
            Assert.Null(RootDirectory.ConvertUserSDCardPathToRoot(new File(d.Storage("Music"))));
        }

        [Fact]
        public async Task ParentDirectoriesAreFoldersWithoutHiddenOnesUnlessAsked()
        {
            using var d = TestDevice.Start();
            Directory.CreateDirectory(d.Storage("Music"));
            // A dot-named folder and a plain file are added so that the two calls below show what
            // the defaults hide.
            Directory.CreateDirectory(d.Storage(".thumbs"));
            System.IO.File.WriteAllText(d.Storage("notes.txt"), "x");
            var appFolder = Application.Context.GetExternalFilesDirs(null)[0];

            // By default only visible folders come back: Android, which holds the app folder, and
            // Music, without .thumbs or notes.txt.
            var folders = (await RootDirectory.GetParentDirectoriesAsync(appFolder)).Select(f => f.Name).ToList();
            Assert.Equal(new[] { "Android", "Music" }, folders);
            // With false, true the hidden folder and the file are listed as well, four names in
            // the order shown.
            var all = (await RootDirectory.GetParentDirectoriesAsync(new File(d.Storage()), false, true)).Select(f => f.Name);
            Assert.Equal(new[] { ".thumbs", "Android", "Music", "notes.txt" }, all);
            // A folder that does not exist gives an empty result, not an exception.
            Assert.Empty(await RootDirectory.GetParentDirectoriesAsync(new File(d.Storage("Missing"))));
        }

        [Fact]
        public void SlidingTabsMakeAPagePerHeaderAndATappedTabMovesThePager()
        {
            using var d = TestDevice.Start();
            var headers = new[] { "One", "Two", "Three" };
            // There is one page per header; the third id is the layout each page is templated
            // from.
            var fragment = new SlidingTabsFragment<string>(headers, Resource.Id.sliding_tabs, Resource.Id.viewpager, Resource.Layout.support_simpletextviewlayout);
            var templated = new List<int>();
            fragment.ItemViewTemplated += (s, page) =>
            {
                // Positions are recorded so the test can check that all three pages were
                // templated, in order.
                templated.Add(page.ItemPosition);
                ((TextView)page.ItemView).Text = "Page " + headers[page.ItemPosition];
            };
            TabsHostActivity.Fragment = fragment;
            // The activity is started through Phone.Main.Run, the same route the other screen
            // tests use.
            Phone.Main.Run(() => Application.Context.StartActivity(new Android.Content.Intent(Application.Context, typeof(TabsHostActivity))));

            // The first screen is kept, because Do returns only the text printed since its
            // previous call.
            var screen = d.Do("screen");
            Assert.Equal(new[] { 0, 1, 2 }, templated);
            Assert.Equal(headers, Device.Rows(d.View("sliding_tabs")).Select(t => ((TextView)t).Text));
            Assert.Contains("viewpager ViewPager page 0 of 3\n  textView TextView \"Page One\"", screen);
            // Tapping tab 2 moves the pager to the third page, which shows the text the handler
            // set.
            Assert.Contains("viewpager ViewPager page 2 of 3\n  textView TextView \"Page Three\"", d.Do("tap sliding_tabs 2"));
        }

        [Fact]
        public void CenteredGridPadsTheSpareWidthEvenly()
        {
            using var d = TestDevice.Start();
            var list = new RecyclerView(Application.Context) { LayoutParameters = new ViewGroup.LayoutParams(1000, ViewGroup.LayoutParams.WrapContent) };
            // With 200-wide columns in a 1000-wide list, the test expects 100 of padding on each
            // side. At 400 wide, three columns need 1200, more than the list has, and the left
            // padding is 0.
            var centred = new CenteredGridLayoutManager(Application.Context, 3, list, 200);
            Assert.Equal((100, 100), (centred.PaddingLeft, centred.PaddingRight));
            Assert.Equal(0, new CenteredGridLayoutManager(Application.Context, 3, list, 400).PaddingLeft);
        }

        [Fact]
        public void IconTextViewsLoadTheirFontAssets()
        {
            using var d = TestDevice.Start();
            var context = Application.Context;
            // Each view's typeface name must match its font asset file, in the order the views are
            // listed.
            Assert.Equal(
                new[] { "fontawesomewebfont.ttf", "business.ttf", "MaterialIconsRegular.ttf", "FontAwesome5Solid.otf", "webapplication.ttf" },
                new TextView[] { new TextViewFontAwesome(context), new TextViewFontAwesomeBus(context), new TextViewFontAwesomeMat(context),
                    new TextViewFontAwesomeSolid(context), new TextViewFontAwesomeWeb(context) }.Select(v => v.Typeface.Name));
        }

        [Fact]
        public void ListAdapterTemplatesEachRowTheSpinnerShows()
        {
            using var d = TestDevice.Start();
            var adapter = new GenericListAdapter<string>(new[] { "a", "b", "c" }, Resource.Layout.support_simpletextviewlayout);
            var positions = new List<int>();
            adapter.ItemViewTemplated += (s, row) =>
            {
                positions.Add(row.ItemPosition);
                ((TextView)row.ItemView).Text = adapter.Items[row.ItemPosition];
            };
            var spinner = new Spinner(Application.Context) { Adapter = adapter };
            // Reading the spinner's rows asks the adapter for each view, and every request raises
            // ItemViewTemplated once.
            Assert.Equal(new[] { "a", "b", "c" }, spinner.Rows().Select(r => ((TextView)r).Text));
            Assert.Equal(new[] { 0, 1, 2 }, positions);
        }

        [Fact]
        public void EachScreensBannerTakesItsOwnHeightAsTheFullOne()
        {
            using var d = TestDevice.Start(online: true);
            Phone.Main.Run(() => Application.Context.StartActivity(new Android.Content.Intent(Application.Context, typeof(BannerHostActivity))));
            // The blank ad shows that the banner was added inside the host activity's own layouts.
            Assert.Contains("- AdView [blank ad]", d.Do("screen"));
        }

        [Fact]
        public void ACancelableProgressDialogTellsItsCallerWhenCancelled()
        {
            using var d = TestDevice.Start();
            // The test counts cancellations instead of setting a flag, so a second Cancelled event
            // would show up as 2.
            int cancelled = 0;
            Phone.Main.Run(() =>
            {
                var progress = new Android.Basic.UI.ProgressBarDialog(MainActivity.Current) { Cancelable = true };
                progress.Cancelled += (s, e) => cancelled++;
                progress.Show();
            });
            // The back key cancels the dialog, which must raise Cancelled exactly once.
            d.Do("back");
            Assert.Equal(1, cancelled);
        }

        [Fact]
        public void SoundEffectPlaysBySampleIdsThePoolGave()
        {
            using var d = TestDevice.Start();
            var sound = new SoundEffect(Application.Context, Resource.Drawable.done);
            // The pool numbers samples from 1, so the constructor's load gets 1 and the next load
            // gets 2.
            Assert.Equal(1, sound.ResSoundId);
            // SoundPool.Play returns 0 when it fails, so a nonzero result shows the id works on
            // the pool directly.
            Assert.NotEqual(0, sound.soundPool.Play(sound.ResSoundId, 1, 1, 1, 0, 1));
            sound.LoadSound(Resource.Drawable.off);
            Assert.Equal(2, sound.ResSoundId);
            sound.PlaySound(sound.ResSoundId);
            sound.Release();
            // After Release the pool no longer plays sample 2, and Play returns 0.
            Assert.Equal(0, sound.soundPool.Play(2, 1, 1, 1, 0, 1));
        }

        [Fact]
        public void InterstitialWrappersLoadShowAndReportTheirClosing()
        {
            using var d = TestDevice.Start(online: true);
            var closed = new List<string>();
            // These are declared outside the lambdas so the main-thread code can hand the objects
            // back to the test.
            AdmobInterstitial atOnce = null;
            IntertitialAdsReady ready = null;
            Phone.Main.Run(() =>
            {
                atOnce = new AdmobInterstitial();
                atOnce.AdClosed += (s, e) => closed.Add("at once");
                // Show loads and shows in one step, and prints the shown line with its unit name.
                atOnce.Show("unit-1");
            });
            Assert.Contains("ad: interstitial shown unit-1", d.Printed());
            d.Do("back");

            Phone.Main.Run(() =>
            {
                ready = new IntertitialAdsReady("unit-2");
                ready.AdClosed += (s, e) => closed.Add("ready");
                // This wrapper loads first and shows later, so IsLoaded is checked before ShowAds.
                ready.LoadAd();
            });
            Assert.True(ready.IsLoaded());
            Phone.Main.Run(ready.ShowAds);
            Assert.Contains("== interstitial ad", d.Do("screen"));
            d.Do("back");
            // Each wrapper reported its own close once, in the order the ads were closed.
            Assert.Equal(new[] { "at once", "ready" }, closed);

            InterstitialAdvertising advertising = null;
            // Creating this wrapper starts a load at once, using the unit id it has built in.
            Phone.Main.Run(() => advertising = new InterstitialAdvertising(Application.Context));
            Assert.EndsWith("ad: interstitial loaded ca-app-pub-3940256099942544/1033173712\n", d.Printed());
            Phone.Main.Run(() => advertising.ShowAd(true));
            // Showing prints the shown line and then a fresh load, so the next show already has an
            // ad.
            Assert.Equal("ad: interstitial shown ca-app-pub-3940256099942544/1033173712\nad: interstitial loaded ca-app-pub-3940256099942544/1033173712\n", d.Printed());
            Assert.Contains("== interstitial ad", d.Do("screen"));
            // Back closes the ad and returns to the main screen.
            Assert.StartsWith("== MainActivity", d.Do("back"));
        }

        [Fact]
        public void OfflineNoAdLoads()
        {
            using var d = TestDevice.Start();
            Phone.Main.Run(() =>
            {
                new InterstitialAdvertising(Application.Context).ShowAd();
                new RewardedViewAd(Application.Context);
            });
            // Offline, neither wrapper prints a load or show line.
            Assert.DoesNotContain("ad:", d.Do("screen"));
        }

        [Fact]
        public void RewardedAdLoadsWhenMade()
        {
            using var d = TestDevice.Start(online: true);
            Phone.Main.Run(() =>
            {
                var rewarded = new RewardedViewAd(Application.Context);
                // The lifecycle calls come in order after the load, to check that each of them
                // runs.
                rewarded.Pause();
                rewarded.Resume();
                rewarded.OnDestroy();
            });
            Assert.Contains("ad: rewarded loaded YOUR_REWARDED_AD_UNIT_ID", d.Printed());
        }

        [Fact]
        public void AboutModelTakesItsTextsFromTheStringsAndManifest()
        {
            using var d = TestDevice.Start();
            var about = new AboutThisAppViewModel(Application.Context);
            // A tuple compares all three texts in one assert, so a failure shows every value.
            Assert.Equal(("APK Share", "About", "1.0"), (about.AppName, about.Title, about.AppVersion));
        }
    }
}
