/*
 * Reads sale payments and sale detail lines from ClientContext. The payment lookup starts from a
 * date-range query, optionally narrows it by branch and pay type with case-insensitive matching,
 * runs it, and converts the rows through SalepayHelper. The detail lookups either return raw
 * SaleDetails rows or turn one row, found by invoice number and line code, into a
 * SaleDetailsEntity that also carries the line's combination data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ValsaVex.Sales.Entity;
using ValsaVex.Sales.Data;
using ValsaVex.Sales.Helpers;


namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        public List<Entity.SalePay> GetSalePaymentBySalePayDateAndBranchListAndPayType(DateTime startdate, DateTime enddate, List<string> branchList, List<string> paymenttype)
        {
            // Both bounds are inclusive, so an enddate at midnight leaves out payments made later
            // that same day.
            var q = ClientContext.SalePays.Where(salepayentry => salepayentry.DatePaid >= startdate && salepayentry.DatePaid <= enddate);

            // A null or empty branch list skips this filter and keeps every branch.
            if (branchList != null && branchList.Count > 0)
            {
                // may not necesary to low case; but just to  insure the correctness of filter of branch list.
                branchList = branchList.ConvertAll(p => p.ToLower());
                // Both sides are lowered, so "Main" in the list matches a location stored as
                // "MAIN".
                q = q.Where(u => branchList.Contains(u.SaleLocation.ToLower()));
            }

            // As with branches, a null or empty list means no pay type filter.
            if (paymenttype != null && paymenttype.Count > 0)
            {
                paymenttype = paymenttype.ConvertAll(i => i.ToLower());
                q = q.Where(v => paymenttype.Contains(v.PayType.ToLower()));            
            }

            // The query built above only runs against the database here.
            List<Data.SalePay> objSalePayList = q.ToList();
            if (objSalePayList != null && objSalePayList.Count > 0)
                return SalepayHelper.ParseSalePayList(objSalePayList);
            // No matching payments gives null, not an empty list, so callers must check for null.
            return null;
            
        }
        public SaleDetails GetSaleDetail(int id)
        {
            // Returns null when no row has this Code, and SingleOrDefault throws if more than one
            // does.
            return ClientContext.SaleDetails.Where(d => d.Code == id).SingleOrDefault();
        }
        public List<SaleDetails> GetSaleDetailsByInvoice(int number)
        {
            // An invoice with no lines gives an empty list.
            return ClientContext.SaleDetails.Where(d => d.Invoice == number).ToList();
        }
        public SaleDetailsEntity GetSalesDetailsEntityByInvoiceNumberAndLineCode(string invoicenumber, int linecode)
        {
            // Both predicates must hold, and SingleOrDefault throws if several lines match.
            var objsaledetail = ClientContext.SaleDetails
                                            .Where(SaleDetailsPredicate.IsInvoiceNumber(invoicenumber))
                                            .Where(SaleDetailsPredicate.IsCode(linecode))
                                            .SingleOrDefault();
            // A row whose Code is zero or negative is treated as not found.
            if (objsaledetail != null && objsaledetail.Code > 0)
            {
                // Nullable flags and status values fall back to false or 0, while Invoice and
                // BranchCode are turned into strings.
                SaleDetailsEntity objSaleDetailEntity = new SaleDetailsEntity()
                {                    
                    ItemCode = objsaledetail.Code,
                    InvoiceNumber = objsaledetail.Invoice.ToString(),
                    IsProductSale = objsaledetail.AccSale,
                    ItemNote = objsaledetail.Notes,
                    ProductCode = objsaledetail.SuppProdCode,
                    ProductDescription = objsaledetail.AccDesc,
                    SalePrice = objsaledetail.SalePrice,
                    SalesTax = objsaledetail.SalesTax,
                    SupplierName = objsaledetail.Supplier,
                    PurchaseDate = objsaledetail.PurchDate,
                    PurchasePrice = objsaledetail.PurchPrice,
                    ToSalesRep = objsaledetail.ToRepDate.HasValue? objsaledetail.ToRepDate.Value : (DateTime?)null,
                    Barcode = objsaledetail.AccBarcode,
                    BranchCode = objsaledetail.BranchCode.ToString(),
                    Gst = objsaledetail.Gst ,
                    MeasuredQty = objsaledetail.MeasuredQty,
                    Discount = objsaledetail.Discount,
                    IsDocketPrinted = objsaledetail.IsDocketPrinted.HasValue? objsaledetail.IsDocketPrinted.Value : false,
                    SystemStatus = objsaledetail.SystemStatus.HasValue? objsaledetail.SystemStatus.Value : 0,
                    ItemStatus = objsaledetail.StatusId.HasValue? objsaledetail.StatusId.Value : 0,
                    LastUpdated = objsaledetail.LastUpdated.HasValue? objsaledetail.LastUpdated: (DateTime?)null,
                    SalesComboInformation = this.GetSaleCombinationByInvoiceNumberandSaleCode(objsaledetail.Invoice, objsaledetail.Code)
                };

                return objSaleDetailEntity;
            }
            return null;
        }
    }
}
