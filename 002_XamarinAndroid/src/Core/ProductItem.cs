/*
 * Maps a product row to the SQLite table GroceryItem, keyed by an auto-incremented integer;
 * RecentCreated is stored but skipped in JSON. GetDetail joins title, size, price and barcode with
 * no separator, treating null as empty, so "Milk", "1L", "2.50" and null give "Milk1L2.50".
 */
using Newtonsoft.Json;
using Plugin.InAppBilling;
using SQLite;
using System;

namespace XamarinAndroid.Core
{
    [Table("GroceryItem")]
    public class ProductItem
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
        public string Title { get; set; }

        public string Barcode { get; set; }

        public string Size { get; set; }

        public string Price { get; set; }

        public byte[] Picture { get; set; }
        public string OriginalPrice { get; set; }
        public string Category { get; set; }
        public string Notes { get; set; }

        [JsonIgnore]
        public DateTime RecentCreated { get; set; }

        public string GetDetail()
        {
            string details = "";
            string title = Title == null ? "" : Title;
            string size = Size == null ? "" : Size;
            string price = Price == null ? "" : Price;
            string barcode = Barcode == null ? "" : Barcode;
            details = title + size + price + barcode;
            return details;
        }

    }
}
