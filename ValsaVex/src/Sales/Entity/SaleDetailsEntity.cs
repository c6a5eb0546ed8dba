using System;
using System.Collections.Generic;

namespace ValsaVex.Sales.Entity
{
    /// <summary>
    /// One sold line of a sale, with its combo data and sub-lines.
    /// </summary>
    public class SaleDetailsEntity
    {

        /// <summary>
        /// Creates the combo information and an empty sub-line list so new instances can be filled
        /// without null checks. Both can still be set to null later through their setters.
        /// </summary>
        public SaleDetailsEntity()
        {
            SalesComboInformation = new SalesComboInformation();
            SalesSubLineList = new List<SalesSublineEntity>();
        }

        /// <summary>
        /// ItemCode for the sales Detail
        /// </summary>
        public int ItemCode { get; set; }

        /// <summary>
        /// InvoiceNumber for the sales Detail
        /// </summary>
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// Barcode for the sales Detail
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// ItemNote for the sales Detail
        /// </summary>
        public string ItemNote { get; set; }

        /// <summary>
        /// ToSalesRep for the sales Detail
        /// </summary>
        public Nullable<DateTime> ToSalesRep { get; set; }

        /// <summary>
        /// SalesTax for the sales Detail
        /// </summary>
        public decimal SalesTax { get; set; }

        /// <summary>
        /// LastUpdated for the sales Detail
        /// </summary>
        public Nullable<DateTime> LastUpdated { get; set; }

        /// <summary>
        /// SupplierName for the sales Detail
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// SalePrice for the sales Detail
        /// </summary>
        public decimal SalePrice { get; set; }

        /// <summary>
        /// PurchasePrice for the sales Detail
        /// </summary>
        public decimal PurchasePrice { get; set; }

        /// <summary>
        /// PurchaseDate for the sales Detail
        /// </summary>
        public Nullable<DateTime> PurchaseDate { get; set; }

        /// <summary>
        /// ProductDescription for the sales Detail
        /// </summary>
        public string ProductDescription { get; set; }

        /// <summary>
        /// BranchCode for the sales Detail
        /// </summary>
        public string BranchCode { get; set; }

        /// <summary>
        /// ProductCode for the sales Detail
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// IsProductSale for the sales Detail
        /// </summary>
        public bool IsProductSale { get; set; }

        /// <summary>
        /// Gst for the sales Detail
        /// </summary>
        public decimal Gst { get; set; }

        /// <summary>
        /// Discount for the sales Detail
        /// </summary>
        public Nullable<decimal> Discount { get; set; }

        /// <summary>
        /// MeasuredQty for the sales Detail
        /// </summary>
        public Nullable<decimal> MeasuredQty { get; set; }

        /// <summary>
        /// IsDocketPrinted for the sales Detail
        /// </summary>
        public Nullable<bool> IsDocketPrinted { get; set; }

        /// <summary>
        /// ItemStatus for the sales Detail
        /// </summary>
        public int ItemStatus { get; set; }

        /// <summary>
        /// SystemStatus for the sales Detail
        /// </summary>
        public Nullable<int> SystemStatus { get; set; }

        /// <summary>
        /// RecMasterCode for the sales Detail
        /// </summary>
        public int RecMasterCode { get; set; }

        /// <summary>
        /// Tillid for the sales Detail
        /// </summary>
        public int Tillid { get; set; }

        /// <summary>
        /// RefundDetailCode for the sales Detail
        /// </summary>
        public Nullable<int> RefundDetailCode { get; set; }
        /// <summary>
        /// SalesSubLine List
        /// </summary>
        public List<SalesSublineEntity> SalesSubLineList { get; set; }
        /// <summary>
        /// Calculation for Sales total with discount
        /// </summary>
        /// <returns></returns>
        public decimal SalesTotalWithDiscountCalculation()
        {
            // Discount is a percentage of SalePrice times MeasuredQty. A missing quantity or
            // discount counts as zero, which gives a zero amount. Example: price 10.00, quantity 3
            // and discount 15 give 10 × 3 × 0.15 = 4.50.
            decimal discountamount = SalePrice * (MeasuredQty.HasValue ? MeasuredQty.Value : 0) *
                                     ((Discount.HasValue ? Discount.Value : 0)/100);
            // Rounds to cents through a string round trip. A zero amount formats as ".00", which
            // parses back to 0.
            return decimal.Parse(discountamount.ToString("#.00"));
        }
        /// <summary>
        /// Calculates Saleprice with discount value
        /// </summary>
        /// <returns></returns>
        public decimal SalepriceWithDiscountValue()
        {
            // Uses the unit SalePrice and the discount amount on that one unit.
            decimal discountvalue = SalePrice * ((Discount.HasValue ? Discount.Value : 0)/100);
            // Negates the price and adds the discount. Example: price 10.00 and discount 15 give
            // −10.00 + 1.50 = −8.50, whatever the measured quantity.
            return decimal.Parse((SalePrice*-1 + discountvalue).ToString("#.00"));
        }

        public Nullable<Int32> RefundInvoiceNumber { get; set; }
        public SalesComboInformation SalesComboInformation { get; set; }
    }
}
