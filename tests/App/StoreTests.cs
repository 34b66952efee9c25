/*
 * Exercises the SQLite product store, the favourite and recent id lists, and the image cache on a
 * fresh device each time. The product tests add items and read them back through each query. The
 * list tests check trimming, ordering and the text file a list is kept in. The cache test stores
 * raw bytes under a URL and reads them back as bitmaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Basic.Core;
using StandIn;
using XamarinAndroid.Core;
using XamarinAndroid.Data;
using XamarinAndroid.Helpers;
using Xunit;

namespace Tests.App
{
    /// <summary>The product store, favourites and recents, and the image cache.</summary>
    public class StoreTests
    {
        [Fact]
        public void ProductStoreAddsFindsAndRemovesProducts()
        {
            using var d = TestDevice.Start();
            var db = new SQLiteDataBase();
            // The database file sits in local application data under the device folder, and the
            // image database uses the same file.
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XamarinSQLite.db3"), SQLiteDataBase.FilePath);
            Assert.StartsWith(d.Dir, SQLiteDataBase.FilePath);
            Assert.Equal(SQLiteDataBase.FilePath, SQLiteImageDataBase.FilePath);

            var milk = new ProductItem { Title = "Milk", Size = "1L", Barcode = "111", Category = "Dairy" };
            db.AddProductAsync(milk);
            // Adding sets the new Id on the item itself; adding it again with that Id updates the
            // row, so four adds leave three products.
            Assert.NotEqual(0, milk.Id);
            milk.Price = "2.50";
            db.AddProductAsync(milk);
            db.AddProductAsync(new ProductItem { Title = "Bread", Size = "500g", Barcode = "222", Category = "Bakery" });
            var cheese = new ProductItem { Title = "Cheese", Size = "200g", Barcode = "333", Category = "Dairy" };
            db.AddProductAsync(cheese);

            Assert.Equal(3, db.GetProductsAsync().Count());
            Assert.Equal("2.50", db.GetProductByBarcodeAsync("111").Price);
            Assert.Equal("Cheese", db.GetProductByIdAsync(cheese.Id).Title);
            // Categories come back distinct in the order first added, so Dairy appears once though
            // two products use it.
            Assert.Equal(new[] { "Dairy", "Bakery" }, db.GetProductCategoriesAsync());
            Assert.Equal(new[] { "Milk", "Cheese" }, db.GetProductByCategoryAsync("Dairy").Select(p => p.Title));
            // Results follow the order of the ids asked for, and the unknown id 999 is skipped.
            Assert.Equal(new[] { "Cheese", "Milk" }, db.GetProductsByIdsAsync(cheese.Id, 999, milk.Id).Select(p => p.Title));
            Assert.True(db.IsExist("333"));
            // Matching by title and size ignores case, so MILK with 1l finds Milk with 1L.
            Assert.True(db.IsExist(new ProductItem { Title = "MILK", Size = "1l" }));
            Assert.Equal(milk.Id, db.GetExistItem(new ProductItem { Title = "milk", Size = "1L" }).Id);

            // Removing returns the number of rows deleted, so a second removal by the same barcode
            // or id returns 0.
            Assert.Equal(1, db.RemoveProductAsync("222"));
            Assert.Equal(1, db.RemoveProductAsync(cheese.Id));
            Assert.Equal(0, db.RemoveProductAsync("222"));
            Assert.Equal(0, db.RemoveProductAsync(cheese.Id));
            Assert.Equal(new[] { "Milk" }, db.GetProductsAsync().Select(p => p.Title));
            db.DeleteAllProductAsync();
            Assert.Empty(db.GetProductsAsync());
        }

        [Fact]
        public void TitleSearchIgnoresCaseThenFallsBackToTheBarcode()
        {
            using var d = TestDevice.Start();
            var db = new SQLiteDataBase();
            db.AddProductAsync(new ProductItem { Title = "Milk", Size = "1L", Barcode = "111" });
            db.AddProductAsync(new ProductItem { Title = "Bread", Size = "500g", Barcode = "222" });
            var detected = new List<string>();
            // The event is static; Start resets static fields, so no handler from an earlier test
            // is still attached.
            SQLiteDataBase.BarcodeItemsDetected += (s, items) => detected.AddRange(items.Select(i => i.Title));

            Assert.Equal(new[] { "Milk" }, db.QueryProductsAsync("mIL").Select(p => p.Title));
            Assert.Empty(detected);
            // With no title match the text is tried as a barcode, and a match raises the event
            // with the items found.
            Assert.Equal(new[] { "Bread" }, db.QueryProductsAsync("222").Select(p => p.Title));
            Assert.Equal(new[] { "Bread" }, detected);
            // A partial barcode finds nothing and does not raise the event again.
            Assert.Empty(db.QueryProductsAsync("22"));
            Assert.Single(detected);
        }

        [Fact]
        public async Task FavouritesMoveToTheEndTrimAndLastInTheirFile()
        {
            using var d = TestDevice.Start();
            var file = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "fav.txt");
            Phone.Main.Run(() =>
            {
                // After 105 adds the list keeps the last 100, ids 6 to 105. Adding 50 again moves
                // it to the end instead of listing it twice.
                for (int id = 1; id <= 105; id++) FavoriteRecentHelper.SaveFav(new ProductItem { Id = id }, true);
                FavoriteRecentHelper.SaveFav(new ProductItem { Id = 50 }, true);
            });
            var saved = FavoriteRecentHelper.FavList.ToList();
            Assert.Equal(100, saved.Count);
            Assert.Equal(new[] { 6, 7 }, saved.Take(2));
            Assert.Equal(50, saved.Last());
            Assert.True(FavoriteRecentHelper.IsExist(new ProductItem { Id = 50 }, true));
            // Without the flag the recents list is asked, and it is empty.
            Assert.False(FavoriteRecentHelper.IsExist(new ProductItem { Id = 50 }));
            // fav.txt holds the ids as a bracketed, comma-separated list.
            Assert.Equal("[" + string.Join(",", saved) + "]", File.ReadAllText(file));

            // With memory cleared, GetFav restores the list from the file and stores it back in
            // FavList.
            FavoriteRecentHelper.FavList = new List<int>();
            Assert.Equal(saved, await FavoriteRecentHelper.GetFav(true));
            Assert.Equal(saved, FavoriteRecentHelper.FavList);

            FavoriteRecentHelper.FavList.Clear();
            // Updating with an empty list deletes the file instead of writing an empty list.
            Phone.Main.Run(() => FavoriteRecentHelper.Update(true));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public async Task AnEmptyOrMissingListFileKeepsTheListInMemory()
        {
            using var d = TestDevice.Start();
            FavoriteRecentHelper.RecentList = new List<int> { 7 };
            // Without the flag GetFav reads recent.txt; missing or empty, that file gives an empty
            // result and leaves RecentList as it was.
            Assert.Empty(await FavoriteRecentHelper.GetFav());
            File.WriteAllText(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "recent.txt"), "");
            Assert.Empty(await FavoriteRecentHelper.GetFav());
            Assert.Equal(new[] { 7 }, FavoriteRecentHelper.RecentList);
        }

        /// <summary>The header of a PNG image of the given size.</summary>
        static byte[] Png(int width, int height)
        {
            var bytes = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(bytes, 0);
            // Width and height are written big-endian at offsets 16 and 20, by reversing the bytes
            // BitConverter gives on a little-endian machine.
            BitConverter.GetBytes(width).Reverse().ToArray().CopyTo(bytes, 16);
            BitConverter.GetBytes(height).Reverse().ToArray().CopyTo(bytes, 20);
            return bytes;
        }

        [Fact]
        public async Task CachedImagesComeBackAsBitmapsOfTheirSize()
        {
            using var d = TestDevice.Start();
            // The first entry is only a 3 by 2 header, and the second holds bytes that are not an
            // image.
            DataLoader.DataBase.AddProductAsync(new ImageSQL { Url = "https://img.example/a.png", Data = Png(3, 2) });
            DataLoader.DataBase.AddProductAsync(new ImageSQL { Url = "https://img.example/b.png", Data = new byte[] { 1, 2, 3 } });

            var image = await DataLoader.GetBitmapCacheUrlAsync("https://img.example/a.png");
            Assert.Equal((3, 2), (image.Width, image.Height));
            // Bytes that cannot be decoded give null, not an exception.
            Assert.Null(await DataLoader.GetBitmapCacheUrlAsync("https://img.example/b.png"));

            // Rounding returns a new bitmap of the same size and leaves the original as it was.
            var rounded = DataLoader.GetRoundedCornerBitmap(image);
            Assert.NotSame(image, rounded);
            Assert.Equal((3, 2), (rounded.Width, rounded.Height));
        }
    }
}
