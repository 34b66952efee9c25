/*
 * Keeps two in-memory lists of product ids, favorites and recents, and mirrors each to its own
 * text file through StorageHelper serialization. The isFav flag picks the list and file in every
 * method, and when it is left out the recent list is used. SaveFav moves an id to the end of its
 * list, trims the list to 100 entries and writes the whole list out. GetFav reads a file back and
 * replaces the matching static list. Update writes the current list, or deletes the file when the
 * list is empty. IsExist answers membership from memory only, so GetFav must run first for ids
 * saved in earlier sessions to count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Basic;
using Xamarin.Essentials;

using static Android.Basic.StorageHelper;
using XamarinAndroid.Core;

namespace XamarinAndroid.Helpers
{
    public class FavoriteRecentHelper
    {

        const string favName = "fav.txt";
        const string recentName = "recent.txt";
        /// <summary>
        /// Shared by every caller; index 0 holds the oldest id and the last index the newest.
        /// </summary>
        public static List<int> FavList = new List<int>();
        public static List<int> RecentList = new List<int>();
        /// <summary>
        /// Upper bound on entries per list; older ids are dropped from the front once it is
        /// reached.
        /// </summary>
        const int Max = 100;
        public static void SaveFav(ProductItem item, bool isFav = false)
        {


            string text = "";
            // An id already present is removed first, so saving again moves it to the end instead
            // of duplicating it: saving 7 into [5, 7, 9] gives [5, 9, 7].
            if (IsExist(item, isFav))
            {
                if (isFav)
                {
                    FavList.Remove(item.Id);
                }
                else
                {
                    RecentList.Remove(item.Id);
                }
            }
            if (isFav)
            {
                // Trimming runs before the add and leaves room for it, so a list holds at most Max.
                while (FavList.Count >= Max)
                {
                    // Removing from index 0 drops the oldest entries: with 100 ids stored, the
                    // first one goes before the new id is appended.
                    FavList.RemoveAt(0);
                }
                FavList.Add(item.Id);
                text = StorageHelper.SerializeObjectToString(FavList);

            }
            else
            {
                while (RecentList.Count >= Max)
                {
                    RecentList.RemoveAt(0);
                }
                RecentList.Add(item.Id);
                text = StorageHelper.SerializeObjectToString(RecentList);

            }

            // The returned task is not awaited, so this method returns without waiting for the
            // write to finish.
            StorageHelper.SaveTextAsync(isFav ? favName : recentName, text);

        }


        /// <summary>
        /// Returns the deserialized list, an empty list when the file text is empty or reading
        /// throws, or null when deserialization gives null; in that last case the static list is
        /// kept unchanged.
        /// </summary>
        public static async Task<List<int>> GetFav(bool isFav = false)
        {
            List<int> favrec = new List<int>();
            try
            {
                string text = await StorageHelper.GetTextAsync(isFav ? favName : recentName);
                if (!string.IsNullOrEmpty(text))
                {


                    if (isFav)
                    {
                        favrec = StorageHelper.DeserializeStringToObject<List<int>>(text);
                        if (favrec != null)
                        {
                            // After this, the returned list and FavList are the same instance, so
                            // a caller's changes to the result also change FavList.
                            FavList = favrec;
                        }
                    }
                    else
                    {
                        favrec = StorageHelper.DeserializeStringToObject<List<int>>(text);
                        if (favrec != null)
                        {
                            RecentList = favrec;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                favrec = new List<int>();
                Console.WriteLine(ex);
            }
            return favrec;

        }

        /// <summary>
        /// Writes the in-memory list back to its file; a null or empty list deletes the file
        /// instead. Any exception is written to the console and not rethrown.
        /// </summary>
        public static void Update(bool isFav = false)
        {
            try
            {
                if (isFav)
                {
                    if (FavList != null && FavList.Count > 0)
                    {
                        var text = StorageHelper.SerializeObjectToString(FavList);
                        StorageHelper.SaveTextAsync(favName, text);
                    }
                    else
                    {
                        StorageHelper.DeleteTextAsync(favName);
                    }
                }
                else
                {
                    if (RecentList != null && RecentList.Count > 0)
                    {
                        var text = StorageHelper.SerializeObjectToString(RecentList);
                        StorageHelper.SaveTextAsync(recentName, text);
                    }
                    else
                    {
                        StorageHelper.DeleteTextAsync(recentName);
                    }
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Linear scan of the chosen list for item.Id; any exception results in false.
        /// </summary>
        public static bool IsExist(ProductItem item, bool isFav = false)
        {
            try
            {
                if (isFav)
                {
                    bool found = (FavList.Where(p => p == item.Id).Count()) > 0;
                    if (found)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    bool found = (RecentList.Where(p => p == item.Id).Count()) > 0;
                    if (found)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
