/*
 * Holds the values a Printer lays out on one product label; Price is printed as a currency string.
 */
namespace ValsaVex.Tool.Print
{
    public class LabelInfo
    {
        public string CompanyName { get; set; }
        public string Barcode { get; set; }
        public string ProductName { get; set; }
        public decimal Price { get; set; }
        public string Category2Name { get; set; }
        public string Category4Name { get; set; }
    }
}
