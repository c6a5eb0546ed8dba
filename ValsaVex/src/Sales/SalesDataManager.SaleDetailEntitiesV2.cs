/*
 * Reads the sale lines of one invoice, optionally narrowed to a single line, and turns each row
 * into a SaleDetailsEntity. Each entity also carries that line's combination information and its
 * list of sub-lines. The query is built on ClientContext and runs only when the results are copied
 * into the returned list. Callers receive null rather than an empty list when nothing matches.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ValsaVex.Sales.Data;
using ValsaVex.Sales.Entity;
using System.Data.Linq;
using System.Linq.Expressions;
#endregion

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {

        #region Sales Detail

        /// <summary>
        /// Provides List of Sales Detail by the invoice Number
        /// </summary>
        /// <returns></returns>
        public List<SaleDetailsEntity> GetSalesDetailEntityByInvoiceNumberV2(int invoicenumber, int linecode = 0)
        {
            // Collects the mapped entities; it is handed back only when it holds at least one
            // entry.
            List<SaleDetailsEntity> salesDetails = new List<SaleDetailsEntity>();

            // Starts from the whole SaleDetails table; the Where calls below narrow it before
            // anything is fetched.
            IQueryable<SaleDetails> items = ClientContext.SaleDetails;
            // Kept as a table reference so each line's sub-lines can be looked up inside the
            // projection below.
            var salessubentitylist = ClientContext.SalesSubDetails;
            if (linecode == 0)
            {
                // The invoice number is converted to a string because the predicate takes the
                // invoice as text.
                items = items.Where(SaleDetailsPredicate.IsInvoiceNumber(invoicenumber.ToString()));
                items.ToList<SaleDetails>();
            }
            else
            {
                // Both filters apply together, so a line code that is absent from the given
                // invoice yields no rows.
                items = items.Where(SaleDetailsPredicate.IsInvoiceNumber(invoicenumber.ToString()));
                items = items.Where(SaleDetailsPredicate.IsCode(linecode));
            }
            items.ToList<SaleDetails>();
            if (items != null)
            {
                // AddRange enumerates the query, which is the point where the filtered rows are
                // actually read. For each row, the combination data is requested by invoice and
                // line code. Sub-lines are matched on both detail code and invoice number, so only
                // sub-lines of that invoice's line are attached.
                salesDetails.AddRange(from saleItem in items
                                      select new SaleDetailsEntity
                                      {

                                          // Nullable columns are flattened here: MeasuredQty,
                                          // SystemStatus and StatusId fall back to 0, and
                                          // IsDocketPrinted falls back to false. ToRepDate and
                                          // LastUpdated stay nullable.
                                          ItemCode = saleItem.Code,
                                          InvoiceNumber = saleItem.Invoice.ToString(),
                                          IsProductSale = saleItem.AccSale,
                                          ItemNote = saleItem.Notes,
                                          ProductCode = saleItem.SuppProdCode,
                                          ProductDescription = saleItem.AccDesc,
                                          SalePrice = saleItem.SalePrice,
                                          SalesTax = saleItem.SalesTax,
                                          SupplierName = saleItem.Supplier,
                                          PurchaseDate = saleItem.PurchDate,
                                          PurchasePrice = saleItem.PurchPrice,
                                          ToSalesRep = saleItem.ToRepDate.HasValue ? saleItem.ToRepDate.Value : (DateTime?)null,
                                          Barcode = saleItem.AccBarcode,
                                          BranchCode = saleItem.BranchCode.ToString(),
                                          Gst = saleItem.Gst,
                                          MeasuredQty = saleItem.MeasuredQty.HasValue ? saleItem.MeasuredQty.Value : 0,
                                          Discount = saleItem.Discount,
                                          IsDocketPrinted = saleItem.IsDocketPrinted.HasValue ? saleItem.IsDocketPrinted.Value : false,
                                          SystemStatus = saleItem.SystemStatus.HasValue ? saleItem.SystemStatus.Value : 0,
                                          ItemStatus = saleItem.StatusId.HasValue ? saleItem.StatusId.Value : 0,
                                          LastUpdated = saleItem.LastUpdated.HasValue ? saleItem.LastUpdated : default(DateTime?),
                                          SalesComboInformation = this.GetSaleCombinationByInvoiceNumberandSaleCode(saleItem.Invoice, saleItem.Code),
                                          RecMasterCode = saleItem.RecMasterCode,
                                          Tillid = saleItem.Tillid,
                                          RefundDetailCode = saleItem.RfndCode ?? null,
                                          RefundInvoiceNumber = saleItem.RfndInvoice ?? null,
                                          SalesSubLineList = salessubentitylist.Where(subi=>subi.SaleDetailCode == saleItem.Code && subi.InvoiceNumber == saleItem.Invoice).Select(subi => new SalesSublineEntity
                                          {
                                              Code = subi.Code,
                                              InvoiceNumber = subi.InvoiceNumber,
                                              SaleDetailCode = subi.SaleDetailCode,
                                              ProductBarcode = subi.ProductBarcode,
                                              ProductGroupName = subi.ProductGroupName,
                                              ProductItemName = subi.ProductItemName,
                                              ProductGST = subi.ProductGST,
                                              SalePrice = subi.SalePrice,
                                              ItemType = subi.ItemType,
                                              ItemStatus = subi.ItemStatus,
                                              CreatedBy = subi.CreatedBy,
                                              CreatedDate = subi.CreatedDate,
                                              LastUpdated = subi.LastUpdated.HasValue ? subi.LastUpdated.Value:(DateTime?)null
                                          }).ToList()
                                      }
                                    );

                // An empty result falls through to the null return below, so callers must test for
                // null instead of checking Count.
                if (salesDetails != null && salesDetails.Count > 0)
                {
                    return salesDetails;
                }
            }
            // Reached when no line matched the invoice or line code.
            return null;
        }
        #endregion
    }
}
