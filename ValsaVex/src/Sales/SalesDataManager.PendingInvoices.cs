/*
 * Queries and updates sale records through the shared ClientContext. Three methods build the same
 * join of sale details to sale controls, filtered by a status id and optional account barcodes.
 * They then return a capped list, one page, or a count of the distinct sale controls ordered by
 * invoice number. Other methods read payments, a sale control or a detail value by key, and write
 * status or purchase dates back with SubmitChanges on the same context that loaded the rows. The
 * two lookups that open their own data context dispose it before returning.
 */
using ValsaVex.Db;
using ValsaVex.Sales.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Returns at most nth distinct sale controls, lowest invoice numbers first, whose invoice
        /// has at least one detail row with the given status; dates, when given, bound the sale
        /// date.
        /// </summary>
        public IList<SaleControl> GetOldestSaleControlsByStatusId(int statusId, IList<string> accBarcodes = null, int nth = 10, DateTime? startDate = null, DateTime? endDate = null)
        {
            var context = ClientContext;
            var saleDetailsQuery = context.SaleDetails;
            var saleControlsQuery = context.SaleControls;

            // The join yields one row per matching detail, so an invoice with three such details
            // appears three times until Distinct collapses them.
            var statusQuery = from sd in saleDetailsQuery
                              join sc in saleControlsQuery
                              on sd.Invoice equals sc.Invoice
                              where sd.StatusId.HasValue && sd.StatusId.Value == statusId
                              select new { sd, sc };

            // A null or empty barcode list means no account filter at all, so every account is
            // included rather than none.
            if (accBarcodes != null && accBarcodes.Count > 0)
            {
                // Typing the list as IEnumerable makes Contains bind to the Enumerable extension
                // method instead of the IList instance method.
                IEnumerable<string> barcodes = accBarcodes;
                statusQuery = from d in statusQuery
                              where barcodes.Contains(d.sd.AccBarcode)
                              select d;
            }

            if (startDate.HasValue || endDate.HasValue)
            {
                if (startDate.HasValue)
                {
                    // Both bounds are inclusive, and when only one is given the other side stays
                    // open.
                    statusQuery = from d in statusQuery
                                  where d.sc.SaleDate >= startDate.Value
                                  select d;
                }

                if (endDate.HasValue)
                {
                    statusQuery = from d in statusQuery
                                  where d.sc.SaleDate <= endDate.Value
                                  select d;
                }
            }

            var invoicesDistinct = from d in statusQuery
                                   select d.sc;

            // Take keeps the first nth after ascending invoice order; nth of zero gives an empty
            // list.
            return invoicesDistinct.Distinct().OrderBy(d => d.Invoice).Take(nth).ToList();
        }

        /// <summary>
        /// Same status and barcode filtering as the capped version but without date bounds;
        /// pageNumber is 1-based, so page 3 with pageSize 20 skips 40 rows and takes the next 20.
        /// </summary>
        public IList<SaleControl> GetOldestSaleControlsByStatusIdAndPagination(int statusId, int pageNumber, int pageSize, IList<string> accBarcodes = null)
        {
            var context = ClientContext;
            var saleDetailsQuery = context.SaleDetails;
            var saleControlsQuery = context.SaleControls;

            var statusQuery = from sd in saleDetailsQuery
                              join sc in saleControlsQuery
                              on sd.Invoice equals sc.Invoice
                              where sd.StatusId.HasValue && sd.StatusId.Value == statusId
                              select new { sd, sc };

            if (accBarcodes != null && accBarcodes.Count > 0)
            {
                IEnumerable<string> barcodes = accBarcodes;
                statusQuery = from d in statusQuery
                              where barcodes.Contains(d.sd.AccBarcode)
                              select d;
            }

            var invoicesDistinct = from d in statusQuery
                                   select d.sc;

            return invoicesDistinct.Distinct().OrderBy(d => d.Invoice).Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        }

        /// <summary>
        /// Counts the same distinct set the paginated method pages through; with 45 here and
        /// pageSize 20, pages 1 to 3 exist and the last holds 5. The OrderBy does not change the
        /// count.
        /// </summary>
        public long GetTotalPendingInvoiceCount(int statusId, IList<string> accBarcodes = null)
        {
            var context = ClientContext;
            var saleDetailsQuery = context.SaleDetails;
            var saleControlsQuery = context.SaleControls;

            var statusQuery = from sd in saleDetailsQuery
                              join sc in saleControlsQuery
                              on sd.Invoice equals sc.Invoice
                              where sd.StatusId.HasValue && sd.StatusId.Value == statusId
                              select new { sd, sc };

            if (accBarcodes != null && accBarcodes.Count > 0)
            {
                IEnumerable<string> barcodes = accBarcodes;
                statusQuery = from d in statusQuery
                              where barcodes.Contains(d.sd.AccBarcode)
                              select d;
            }

            var invoicesDistinct = from d in statusQuery
                                   select d.sc;

            return invoicesDistinct.Distinct().OrderBy(d => d.Invoice).Count();
        }

        public List<SalePay> GetPayments(int invoiceNo)
        {
            // Gives an empty list when the invoice has no payments.
            return ClientContext.SalePays.Where(p => p.Invoice == invoiceNo).ToList();
        }

        public void UpdateSaleDetailStatus(IList<int> codes, int statusId)
        {
            // Returns before touching the database when there is nothing to update.
            if (codes == null || codes.Count == 0)
            {
                return;
            }

            var context = ClientContext;
            // Rows are loaded into the context so the StatusId changes are tracked; codes with no
            // matching row are skipped without error.
            var details = context.SaleDetails.Where(SaleDetails.IdsAre(codes)).ToList();
            for (int i = 0, count = details.Count; i < count; i++)
            {
                details[i].StatusId = statusId;
            }
            context.SubmitChanges();
        }

        public SaleDetails GetSaleDetailsForPurchases(string supplierInvoiceNumber)
        {
            // Without an ordering, which row comes back when several match depends on the store;
            // null when none match.
            return ClientContext.SaleDetails.Where(SaleDetailsPredicate.PurchaseSupplierInvoiceIs(supplierInvoiceNumber)).FirstOrDefault();
        }

        public SaleControl GetSaleControl(int invoiceNumber)
        {
            // The fresh context is disposed on return, so ClientContext.SubmitChanges does not
            // save changes made to this entity; SingleOrDefault gives null for no match and throws
            // when two sale controls share the invoice number.
            using (var db = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                return db.SaleControls.Where(d => d.Invoice == invoiceNumber).SingleOrDefault();
            }
        }

        public string GetEpayPanId(int id)
        {
            using (var db = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                // Gives null when no detail has this code and throws when several do.
                return db.SaleDetails.Where(d => d.Code == id).Select(d => d.EpayGiftCardPan).SingleOrDefault();
            }
        }

        public void UpdateNonStockableSaleDetailsPurchaseDateByInvoice(string invoiceNumber)
        {
            int invoicenumber;
            // A non-numeric invoice string makes the method do nothing.
            if (int.TryParse(invoiceNumber, out invoicenumber))
            {
                var context = ClientContext;
                var saleDetails = context.SaleDetails.Where(SaleDetails.InvoiceNoIs(invoicenumber)).Where(SaleDetailsPredicate.IsNonStockableProduct).ToList();
                var invoices = new List<int>();
                invoices.Add(invoicenumber);
                // The single invoice is wrapped in a list to reuse the multi-invoice predicate.
                var sale_controls = context.SaleControls.Where(SaleControlPredicate.InvoiceNumbersAre(invoices)).ToList();
                var saleControl = sale_controls.FirstOrDefault();
                if (saleControl != null)
                {
                    // Nothing is saved when the sale has no date or the invoice has no
                    // non-stockable details.
                    if (saleControl.SaleDate.HasValue && saleDetails != null && saleDetails.Count > 0)
                    {
                        foreach (var detail in saleDetails)
                        {
                            detail.PurchDate = saleControl.SaleDate.Value;
                        }

                        context.SubmitChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the group name is empty or maps to no branch
        /// codes, so callers must check for null.
        /// </summary>
        private List<SaleMovementAudits> GetExtractedInvoiceAudits(string groupName, DateTime startDate, DateTime endDate)
        {
            List<SaleMovementAudits> audits = null;
            if (!string.IsNullOrEmpty(groupName))
            {
                var branches = new BranchList().GetBranchCodesByAccountingGroupName(groupName.ToLower());
                if (branches != null && branches.Count > 0)
                {
                    audits = ClientContext.SaleMovementAudits
                                .Where(SaleMovementAuditsPredicate.BranchCodesAre(branches))
                                .Where(SaleMovementAuditsPredicate.DateBetween(startDate, endDate))
                                .Where(SaleMovementAuditsPredicate.IsExtracted())
                                .ToList();
                }
            }

            return audits;
        }
    }
}
