/*
 * Plain holder for one catalogue stock line. It has no LINQ to SQL table or column attributes, so
 * it is not mapped to a table and code must fill it.
 */
namespace ValsaVex.Inventory.Data
{
    public class CatalogueStockList
    {
        public string Barcode { get; set; }
        public string ProductName { get; set; }
        public string SupplierName { get; set; }
        public string ProductCode { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal Gst { get; set; }
        public decimal SalePrice { get; set; }
        public int TotalStockCount { get; set; }
        public int ReservedQuantity { get; set; }
        public string Location { get; set; }
    }
}
