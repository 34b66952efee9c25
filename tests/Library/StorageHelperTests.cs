/*
 * Checks StorageHelper's size text, file-name cleaning and app-data text files; only the file test
 * needs a device.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Basic;
using StandIn;
using Xamarin.Essentials;
using Xunit;

namespace Tests.Library
{
    public class StorageHelperTests
    {
        [Theory]
        [InlineData(0L, "0 B")]
        [InlineData(1024L, "1 KB")]
        [InlineData(1536L, "1.5 KB")]
        [InlineData(3221225472L, "3 GB")]
        [InlineData(1649267441664L, "1.5 TB")]
        public void ConvertSizePicksTheLargestUnitOfAtLeastOne(long bytes, string text)
        {
            // 1536 bytes is 1.5 KB and 1649267441664 is 1.5 times 1024 to the fourth, so 1.5 TB;
            // whole values show no decimals.
            Assert.Equal(text, StorageHelper.ConvertSize(bytes));
        }

        [Fact]
        public void GetValidFileNameRemovesInvalidCharactersAndKeepsEmpty()
        {
            // The slash and the null character are removed with nothing in their place; spaces and
            // dots stay.
            Assert.Equal("NotesPro", StorageHelper.GetValidFileName("Notes/Pro\0"));
            Assert.Equal("Notes Pro.apk", StorageHelper.GetValidFileName("Notes Pro.apk"));
            Assert.Equal("", StorageHelper.GetValidFileName(""));
        }

        [Fact]
        public async Task TextIsSavedReadAndDeletedInTheAppDataFolder()
        {
            using var device = TestDevice.Start();
            await StorageHelper.SaveTextAsync("fav.txt", "[1,2]");
            // App data resolves to data, then the package, then files under the device folder.
            Assert.Equal(Path.Combine(device.Dir, "data", Phone.Package, "files"), FileSystem.AppDataDirectory);
            Assert.True(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "fav.txt")));
            Assert.Equal("[1,2]", await StorageHelper.GetTextAsync("fav.txt"));

            await StorageHelper.DeleteTextAsync("fav.txt");
            // A deleted file reads back as an empty string.
            Assert.Equal("", await StorageHelper.GetTextAsync("fav.txt"));
        }
    }
}
