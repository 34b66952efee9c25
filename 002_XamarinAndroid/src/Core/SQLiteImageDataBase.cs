/*
 * Stores ImageSQL records in one SQLite file in the app's local data folder. The connection is
 * static: the first instance opens it and every later instance reuses it. The constructor makes
 * sure the table exists; the other methods save a record or look records up by id, url or title.
 */
using Android.Basic;
using Android.Basic.Core;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace XamarinAndroid.Core
{
    public class SQLiteImageDataBase
    {
        SQLite.SQLiteConnection db;
        public static string FilePath = "";
        static SQLiteConnection Database;
        public SQLiteImageDataBase()
        {
            LoadDataBasePath();
            db = Database;
            // CreateTable leaves an existing table and its rows in place, so running it on every
            // construction keeps stored data.
            db.CreateTable<ImageSQL>();
            db.GetMapping<ImageSQL>();
        }
        public int AddProductAsync(ImageSQL productItem)
        {
            // Id 0 marks a record not yet stored, which is inserted; any other Id updates that
            // row. The result is sqlite-net's affected row count.
            if (productItem.Id != 0)
            {
                return db.Update(productItem);
            }
            else
            {
                return db.Insert(productItem);
            }
        }
        private bool LoadDataBasePath()
        {
            // Runs its body once: after the first call FilePath is set and the same connection is
            // reused. The true argument makes sqlite-net store DateTime values as ticks.
            if (string.IsNullOrEmpty(FilePath))
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                FilePath = System.IO.Path.Combine(folder, "XamarinSQLite.db3");
                Database = new SQLiteConnection(FilePath, true);
            }
            return true;
        }
        public ImageSQL GetProductByIdAsync(int id)
        {
            // FirstOrDefault yields null when no row matches; the url and title lookups below
            // behave the same way.
            return db.Table<ImageSQL>().Where(i => i.Id == id).FirstOrDefault();
        }
        public IEnumerable<ImageSQL> GetProductsAsync()
        {
            return db.Table<ImageSQL>().ToList();
        }
        public IEnumerable<ImageSQL> QueryProductsAsync(string url)
        {
            var result = db.Table<ImageSQL>().Where(p => p.Url == url).ToList();
            return result;
        }
        public ImageSQL QueryProductByUrlAsync(string url)
        {
            var result = db.Table<ImageSQL>().Where(p => p.Url == url).FirstOrDefault();
            return result;
        }
        public ImageSQL QueryProductByTitleAsync(string title)
        {
            var result = db.Table<ImageSQL>().Where(p => p.Title == title).FirstOrDefault();
            return result;
        }

        public bool IsExist(string url)
        {
            return db.Table<ImageSQL>().Where(i => i.Url == url).Count() > 0;
        }
    }
}
