using SQLite;

namespace EventApp.Models
{
    public class Brand
    {
        [PrimaryKey]
        public int brandId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int BrandTypeItemId { get; set; }
        public string BrandTypeName { get; set; }
        public string ContentUrl { get; set; }
        public bool EnableToSelectMultipleOptions { get; set; }
        public bool EnableResponseAnonymously { get; set; }
        public bool EnableResultToShowInApp { get; set; }
        public bool IsSentPublish { get; set; }
        public int SortOrder { get; set; }
        public bool isRead { get; set; }
        public string TextAnswer { get; set; }
    }

    public class BrandOptions
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int brandId { get; set; }
        public int subBrandId { get; set; }
        public string Text { get; set; }
        public int IsSelected { get; set; }
    }
}
