using SQLite;

namespace Android.Basic.Core
{
    /// <summary>
    /// Row type for a sqlite-net table of images; the database assigns Id on insert.
    /// </summary>
    public class ImageSQL
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Url { get; set; }
        public byte[] Data { get; set; }
        string title;
        public string Title { get => title; }
    }
}
