/*
 * Collects reusable filters on sale detail rows. Each is returned as an expression so it can be
 * passed to Where and evaluated by the database rather than in memory. The filters cover the
 * non-stock flag, item codes, invoice numbers, refund codes, extract statuses and date ranges. The
 * two purchase filters delegate to expressions defined on SaleDetails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Sales.Data
{
    /// <summary>
    /// Filters on SaleDetails rows, as expression trees that LINQ to SQL turns into SQL.
    /// </summary>
    public static class SaleDetailsPredicate
    {
        /// <summary>
        /// One shared instance; NonStockableProduct returns this same object.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> IsNonStockableProduct = d => d.NotStockInd;

        public static Expression<Func<SaleDetails, bool>> NonStockableProduct()
        {
            return IsNonStockableProduct;
        }

        public static Expression<Func<SaleDetails, bool>> IsCode(int code)
        {
            return d => d.Code == code;
        }

        public static Expression<Func<SaleDetails, bool>> IdsAre(IEnumerable<int> ids)
        {
            // The sequence is read when the query runs and becomes an IN list, so an empty
            // sequence matches no row.
            return d => ids.Contains(d.Code);
        }

        public static Expression<Func<SaleDetails, bool>> CodeListExists(IEnumerable<int> codes)
        {
            // Builds the same filter on Code as IdsAre.
            return d => codes.Contains(d.Code);
        }

        public static Expression<Func<SaleDetails, bool>> InvoiceNumberIs(int invoiceNumber)
        {
            return d => d.Invoice == invoiceNumber;
        }

        /// <summary>
        /// A non-numeric invoice number matches no row.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> IsInvoiceNumber(string invoiceNumber)
        {
            int number;
            // "1042" and " 1042 " both parse to 1042, while "A12", "" or null give a filter that
            // is false for every row.
            if (!int.TryParse(invoiceNumber, out number))
            {
                return d => false;
            }
            return InvoiceNumberIs(number);
        }

        public static Expression<Func<SaleDetails, bool>> InvoiceNumbersAre(IEnumerable<int> numbers)
        {
            return d => numbers.Contains(d.Invoice);
        }

        public static Expression<Func<SaleDetails, bool>> IsRefundCodeExists(int refundCode)
        {
            return d => d.RfndCode == refundCode;
        }

        public static Expression<Func<SaleDetails, bool>> HasItemsToExtract(int invoiceNumber)
        {
            // Both must hold: the row belongs to the invoice and its extract status equals the
            // Awaiting value.
            return d => d.Invoice == invoiceNumber && d.SaleExtractStatus == (int)ExtractStatus.Awaiting;
        }

        public static Expression<Func<SaleDetails, bool>> PurchaseSupplierInvoiceIs(string supplierInvoiceNumber)
        {
            return d => d.SuppInv == supplierInvoiceNumber;
        }

        public static Expression<Func<SaleDetails, bool>> PurchasedBetween(DateTime startDate, DateTime endDate)
        {
            // Delegates to the date filter defined on SaleDetails.
            return SaleDetails.PurchDateBetween(startDate, endDate);
        }

        public static Expression<Func<SaleDetails, bool>> PurchaseExtractStatusIs(int status)
        {
            return SaleDetails.PurchExtractStatusIs(status);
        }

        /// <summary>
        /// Carrier revenue received between the two dates, both inclusive; rows with no RecDate never match.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> RevenueReceivedBetween(DateTime startDate, DateTime endDate)
        {
            // Times count, so an endDate at midnight excludes receipts later that same day.
            return d => d.RecDate.HasValue && d.RecDate.Value >= startDate && d.RecDate.Value <= endDate;
        }

        public static Expression<Func<SaleDetails, bool>> ReceivedRevenueExtractStatusIs(int status)
        {
            // Compares the carrier extract status as a plain integer.
            return d => d.CarrierExtractStatus == status;
        }
    }
}
