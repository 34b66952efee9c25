/*
 * Reports byte counts for the file system that holds one path, using Android's StatFs. The path is
 * fixed when the object is built, and each method creates a new StatFs, so each result reflects
 * the moment of the call.
 */
using System;
using Android.OS;
namespace XamarinAndroid.Services
{
    public class DeviceStorage
    {
        private string Path { get; set; }

        public DeviceStorage(string path = null)
        {
            // A null or empty path falls back to the absolute path of the device root directory.
            if (string.IsNullOrEmpty(path))
            {
                Path = Android.OS.Environment.RootDirectory.AbsolutePath;
                return;
            }
            Path = path;
        }

        /// <summary>
        /// Get total capacity of device
        /// </summary>
        public long TotalMemory()
        {
            StatFs stat = new StatFs(Path);
            long totalSpace = stat.BlockCountLong * stat.BlockSizeLong;
            return totalSpace;
        }

        /// <summary>
        /// Gets available storage
        /// </summary>
        public long FreeMemory()
        {
            StatFs stat = new StatFs(Path);
            long availableSpace = stat.AvailableBlocksLong * stat.BlockSizeLong;
            return availableSpace;
        }

        /// <summary>
        /// Gets used storage
        /// </summary>
        public long BusyMemory()
        {
            StatFs stat = new StatFs(Path);
            long totalSpace = stat.BlockCountLong * stat.BlockSizeLong;
            long availableSpace = stat.AvailableBlocksLong * stat.BlockSizeLong;
            // Used space is total minus available, in bytes. For example, 1000 blocks of 4096
            // bytes with 250 available gives 4,096,000 - 1,024,000 = 3,072,000.
            long busyStorage = (totalSpace - availableSpace);
            return busyStorage;
        }
    }
}
