using System;

namespace ValsaVex.Sales.Helpers
{
    /// <summary>
    /// Get the product and sales details list to confirm quantities and membership qty
    /// </summary>
    public class SalesStockConfirmationDetail
    {
        /// <summary>
        /// Flat row for checking sold quantities against stock. Each field is nullable except
        /// CustomerName, so a missing value reads as null, not zero.
        /// </summary>
        public Nullable<int> SalesInvoice { get; set; }
        public String CustomerName { get; set; }
        public Nullable<decimal> SalesPrice { get; set; }
        public Nullable<int> Qty { get; set; }
    }

    /// <summary>
    /// Search the stock confirmation details provided by supplier with various sales keys
    /// </summary>
    public class SalesStockConfirmationSearchHelper
    {
        /// <summary>
        /// Search keys for supplier stock confirmations; any of them may be left null.
        /// </summary>
        public String OrderReference { get; set; }
        public String SuppPackListNo { get; set; }
        public String SuppInvoiceNo { get; set; }
        public Nullable<DateTime> PurchasedDate { get; set; }
        public String BarCode { get; set; }
        public String SuppProductCode { get; set; }
    }
}
