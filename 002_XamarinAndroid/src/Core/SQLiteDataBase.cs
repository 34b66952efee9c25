/*
 * Stores ProductItem records in a local SQLite file through sqlite-net, with insert-or-update,
 * lookup, search, category listing and delete operations. The first instance builds the file path
 * under local application data and opens a static connection, and later instances reuse that
 * shared connection. Text search tries titles first and falls back to an exact barcode match,
 * which also raises the static BarcodeItemsDetected handler.
 */
using Plugin.CurrentActivity;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using XamarinAndroid.Core;

namespace XamarinAndroid.Core
{
    public class SQLiteDataBase
    {
        private SQLiteConnection db;
        public static string FilePath = "";

        private static SQLiteConnection? Database;

        public SQLiteDataBase()
        {
            LoadDataBasePath();
            db = Database;
            db.CreateTable<ProductItem>();
            db.GetMapping<ProductItem>();

        }

        /// <summary>
        /// Id 0 marks an unsaved item, which is inserted; any other Id updates the existing row.
        /// Returns the affected row count, so an update that finds no row with that Id gives 0.
        /// </summary>
        public int AddProductAsync(ProductItem productItem)
        {
            if (productItem.Id != 0)
            {
                //product exists
                return db.Update(productItem);
            }
            else
            {
                //product is new
                return db.Insert(productItem);
            }
        }

        private bool LoadDataBasePath()
        {
            // Only the first call opens the connection; later calls see a non-empty path and leave
            // Database as it is.
            if (string.IsNullOrEmpty(FilePath))
            {
                FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XamarinSQLite.db3");
                Database = new SQLiteConnection(FilePath, true);
            }

            return true;
        }

        public ProductItem? GetProductByBarcodeAsync(string barcode)
        {
            return db.Table<ProductItem>().FirstOrDefault(i => i.Barcode == barcode);
        }

        public ProductItem? GetProductByIdAsync(int id)
        {
            return db.Table<ProductItem>().FirstOrDefault(i => i.Id == id);
        }

        public IEnumerable<ProductItem>? GetProductsAsync()
        {
            return db.Table<ProductItem>().ToList();
        }

        public IEnumerable<ProductItem>? QueryProductsAsync(string query)
        {
            // Case-insensitive substring match on Title, so the query "milk" finds "Whole Milk".
            var list = db.Table<ProductItem>().Where(p => p.Title.ToLower().Contains(query.ToLower())).ToList();
            // With no title hit, the whole query string is retried as an exact barcode.
            if (list.Count() > 0)
                return list;
            else
                return this.QueryProductsByBarscodeAsync(query);
        }
        public IEnumerable<ProductItem>? QueryProductsByBarscodeAsync(string barcode)
        {
            var list = db.Table<ProductItem>().Where(p => p.Barcode == barcode).ToList();
            if (list.Count() > 0)
            {
                // Raised only when at least one row matches, with a null sender; the list is
                // returned either way, empty when nothing matched.
                BarcodeItemsDetected?.Invoke(null,list);
            }
            return list;
        }

        public IEnumerable<string>? GetProductCategoriesAsync()
        {
            // Reads the category of every row into memory; Distinct drops duplicates when the
            // result is enumerated.
            var list = db.Table<ProductItem>().Select(p => p.Category).ToList();
            return list.Distinct();
        }

        public IEnumerable<ProductItem>? GetProductByCategoryAsync(string category)
        {
            var list = db.Table<ProductItem>().Where(p => p.Category == category).ToList();
            return list;
        }


        /// <summary>
        /// Nothing is queried until enumeration, then one lookup per id in the given order; unknown
        /// ids are skipped and a repeated id yields its product again.
        /// </summary>
        public IEnumerable<ProductItem> GetProductsByIdsAsync(params int[] ids)
        {
            foreach (var id in ids)
            {
                var product = db.Table<ProductItem>().FirstOrDefault(p => p.Id == id);
                if (product != null)
                {
                    yield return product;
                }
            }
        }


        public ProductItem? QueryProductsAsync(Func<ProductItem, bool> predicate)
        {
            return null;
        }



        public int RemoveProductAsync(string barcode)
        {
            var product = db.Table<ProductItem>().FirstOrDefault(i => i.Barcode == barcode);
            // Only the first row with this barcode is deleted; returns 0 when none matches.
            return product == null ? 0 : db.Delete(product);
        }

        public void DeleteAllProductAsync()
        {
            db.DeleteAll<ProductItem>();
        }

        public int RemoveProductAsync(int id)
        {
            var product = db.Table<ProductItem>().FirstOrDefault(i => i.Id == id);
            return product == null ? 0 : db.Delete(product);
        }

        public bool IsExist(string barcode)
        {
            return db.Table<ProductItem>().Where(i => i.Barcode == barcode).Count() > 0;
        }

        public bool IsExist(ProductItem productItem)
        {
            // Duplicate check on Title plus Size, ignoring case, regardless of Id or barcode.
            return db.Table<ProductItem>().Where(i => i.Title.ToLower() == productItem.Title.ToLower() && i.Size.ToLower() == productItem.Size.ToLower()).Count() > 0;
        }

        public ProductItem GetExistItem(ProductItem productItem)
        {
            var item = db.Table<ProductItem>().Where(i => i.Title.ToLower() == productItem.Title.ToLower() && i.Size.ToLower() == productItem.Size.ToLower()).FirstOrDefault();
            return item;
        }

        public int UpdateProductAsync(ProductItem productItem)
        {
            int result = 0;
            if (productItem.Id == 0)
            {
                result = db.Insert(productItem);
            }
            else
            {
                result = db.Update(productItem);
            }
            return result;
        }

        /// <summary>
        /// Public static delegate field, not an event, so handlers are shared by all instances.
        /// </summary>
        public static EventHandler<IEnumerable<ProductItem>> BarcodeItemsDetected;
    }
}
