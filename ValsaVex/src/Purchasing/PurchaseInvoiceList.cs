/*
 * Builds the purchase invoices to be extracted for a set of branches and a date range. It draws on
 * two sources, both read inside one no-lock transaction scope. New purchases come from stock
 * movement audit rows: adjusted rows are renumbered and parsed separately, and rows for
 * non-stockable products are dropped. Repairs come from sale details for non-stockable products,
 * joined to sale controls in those branches. Each source is grouped into Invoice headers with
 * detail lines, and freight lines are appended per invoice. After the scope closes, branch,
 * supplier, product and category data is loaded onto the combined list. All repositories are
 * created lazily and share one DataContext.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.CardFile;
using ValsaVex.Db;
using ValsaVex.Inventory;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;
using ValsaVex.Purchasing.Data;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;

namespace ValsaVex.Purchasing
{
    /// <summary>
    /// Instance state is only the lazily built context and repositories, so one instance reuses a
    /// single DataContext across calls.
    /// </summary>
    public class PurchaseInvoiceList
    {
        private DataContext _context;

        /// <summary>
        /// Creates a client DataContext on first read unless one was assigned first. Repositories
        /// capture the context when they are created and cache it, so assigning a new context after
        /// any repository has been used does not change that repository.
        /// </summary>
        internal DataContext Context
        {
            get
            {
                if (_context == null)
                {
                    _context = DbFactory.Instance.CreateClientDataContext();
                }
                return _context;
            }
            set { _context = value; }
        }

        /// <summary>
        /// Each repository below is built on first use from Context and then reused for the life of
        /// this instance.
        /// </summary>
        private DbRepository<AccTypeList> _accTypeListRepository;
        private DbRepository<AccTypeList> AccTypeListRepository
        {
            get
            {
                if (_accTypeListRepository == null)
                {
                    _accTypeListRepository = new DbRepository<AccTypeList>(Context);
                }
                return _accTypeListRepository;
            }
        }

        private DbRepository<StockMovementAudits> _stockMovementAuditRepository;
        private DbRepository<StockMovementAudits> StockMovementAuditRepository
        {
            get
            {
                if (_stockMovementAuditRepository == null)
                {
                    _stockMovementAuditRepository = new DbRepository<StockMovementAudits>(Context);
                }
                return _stockMovementAuditRepository;
            }
        }

        private DbRepository<SaleControl> _saleControlRepository;
        private DbRepository<SaleControl> SaleControlRepository
        {
            get
            {
                if (_saleControlRepository == null)
                {
                    _saleControlRepository = new DbRepository<SaleControl>(Context);
                }
                return _saleControlRepository;
            }
        }

        private DbRepository<SaleDetails> _saleDetailRepository;
        private DbRepository<SaleDetails> SaleDetailRepository
        {
            get
            {
                if (_saleDetailRepository == null)
                {
                    _saleDetailRepository = new DbRepository<SaleDetails>(Context);
                }
                return _saleDetailRepository;
            }
        }

        /// <summary>
        /// Resolves the accounting group to its branch names and then defers to the branch-name
        /// overload. A group with no branches returns an empty list rather than throwing, although
        /// that overload throws on an empty name list.
        /// </summary>
        public IList<Invoice> GetAllByAccountingGroupNameDateRangeAndExtractionStatus(string groupName,
                                                                                      DateTime startDate,
                                                                                      DateTime endDate,
                                                                                      ExtractStatus extractStatus,
                                                                                      bool isSearchByMovementDate)
        {
            // A null or empty group name throws ArgumentException.
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            // Equal start and end dates are allowed; only a reversed range is rejected.
            if (endDate < startDate) throw new ArgumentException("invalid date range");
            var branchNames = new BranchList().GetBranchNamesByAccountingGroupName(groupName);
            if (branchNames == null || branchNames.Count == 0)
            {
                return new List<Invoice>();
            }
            return GetAllByBranchNamesDateRangeAndExtractionStatus(branchNames, startDate, endDate, extractStatus, isSearchByMovementDate);
        }

        /// <summary>
        /// Returns new-purchase invoices first (adjustments, then ordinary rows), followed by
        /// repair invoices. The list is empty, not null, when nothing matches.
        /// </summary>
        public IList<Invoice> GetAllByBranchNamesDateRangeAndExtractionStatus(IEnumerable<string> branchNames,
                                                                             DateTime startDate,
                                                                             DateTime endDate,
                                                                             ExtractStatus extractStatus,
                                                                             bool isSearchByMovementDate)
        {
            branchNames.ThrowIfNullOrEmpty<ArgumentException>("branchNames");
            // Count() enumerates the sequence, so a lazily built sequence is walked here and again
            // by the queries below.
            if (branchNames.Count() == 0) throw new ArgumentException("branchNames is empty");
            if (endDate < startDate) throw new ArgumentException("invalid date range");
            var invoiceList = new List<Invoice>();
            // The audit, product-type, sale-detail and sale-control reads all run inside this
            // scope. The Load calls at the end run after it is disposed.
            using (DataManager.CreateNoLockTransaction())
            {
                // getting new purchases
                IList<StockMovementAudits> stockMovementAuditsData =
                    StockMovementAuditRepository.
                        SelectAll(StockMovementAuditsPredicate.BranchNamesAre(branchNames),
                                  StockMovementAuditsPredicate.DateBetween(startDate, endDate, isSearchByMovementDate),
                                  StockMovementAuditsPredicate.ExtractStatusIs((int)extractStatus));

                // With no audit rows the purchase part is skipped entirely, and only repairs can
                // be returned.
                if (stockMovementAuditsData != null && stockMovementAuditsData.Count > 0)
                {
                    // Only the distinct supplier invoice numbers of the fetched rows are passed on
                    // to look up adjustments.
                    var supplierInvoicesNumbers = stockMovementAuditsData.Select(x => x.SupplierInv).Distinct().ToList();

                    PurchasingManager purchasingManager = new PurchasingManager();
                    // get new purchases appear as adjustments from stock movement audit
                    List<StockMovementAudits> adjustedStockMovementsAudits = purchasingManager.GetAdjustedStockMovementAudits(supplierInvoicesNumbers, extractStatus);
                    // Adjusted rows are removed from the main set by MovementId, so no movement is
                    // emitted twice. For example, if the main set has MovementIds 1, 2 and 3 and
                    // the adjustments include 2, the main set keeps 1 and 3.
                    if (adjustedStockMovementsAudits != null && adjustedStockMovementsAudits.Count > 0)
                    {
                        //-1 exclude them
                        stockMovementAuditsData = stockMovementAuditsData.Where(s => !adjustedStockMovementsAudits.Exists(adj => adj.MovementId == s.MovementId)).ToList();

                        // +new purchase
                        foreach (var adjSma in adjustedStockMovementsAudits)
                        {
                            // re-apply the PADJ_ prefix with a suffix counting earlier extracts
                            SetSupplierInvoiceNumberForAdjustment(adjSma); 
                        }
                        // Parsed as their own batch after renaming, so the PADJ_ number becomes
                        // their invoice grouping key. The freight lookup in SetFreightDetail then
                        // also uses that renamed number.
                        var newIncomingStockMovementAudits = Parse(adjustedStockMovementsAudits);
                        if (newIncomingStockMovementAudits != null && newIncomingStockMovementAudits.Count > 0)
                        {
                            invoiceList.AddRange(newIncomingStockMovementAudits);
                        }
                    }
                    
                    // Placeholder only; it is replaced in both branches below.
                    IList<Invoice> incomingStockMovementAudits = new List<Invoice>();

                    // get product codes which are not stockable
                    var accProductCodes = stockMovementAuditsData.Where(d => !string.IsNullOrEmpty(d.AccBarcode)).Select(d => d.AccBarcode).Distinct().ToList();
                    // Looks up which of the fetched barcodes are marked not stockable and returns
                    // just those barcodes.
                    var nonStockableProductCodes = AccTypeListRepository.SelectAllOf<string>(d => d.AccBarcode, AccTypeList.CodesAre(accProductCodes) , AccTypeList.IsStockable(false));
                    // Rows whose AccBarcode is in that list are dropped. Rows without an
                    // AccBarcode were never looked up and stay.
                    if (nonStockableProductCodes.Count > 0)
                    {
                        incomingStockMovementAudits = Parse(stockMovementAuditsData.Where(d => !nonStockableProductCodes.Contains(d.AccBarcode)).ToList());
                    }
                    else
                    {
                        incomingStockMovementAudits = Parse(stockMovementAuditsData);
                    }

                    invoiceList.AddRange(incomingStockMovementAudits);
                }


                // getting repairs
                var saleDetailsWithSaleControls =
                    SaleDetailRepository.AsQueryable()
                            .Where(SaleDetailsPredicate.PurchasedBetween(startDate, endDate))
                            .Where(SaleDetailsPredicate.PurchaseExtractStatusIs((int)extractStatus))
                            .Where(SaleDetailsPredicate.NonStockableProduct())
                            .AsEnumerable()
                            .Join(
                                SaleControlRepository.AsQueryable().Where(SaleControlPredicate.BranchNamesAre(branchNames)),
                                sd => sd.Invoice, sc => sc.Invoice, (sd, sc) => new { SaleControl = sc, SaleDetail = sd })
                            .ToList();
                // The sale-detail filters run as a query, and AsEnumerable makes the join with the
                // branch-filtered sale controls run in memory. Only details whose Invoice matches
                // a control in the given branches survive, which is how the branch filter reaches
                // repairs.
                var saleDetails = saleDetailsWithSaleControls.Select(d => d.SaleDetail).ToList();
                if (saleDetails != null && saleDetails.Count > 0)
                {
                    var invoiceNumbers = saleDetails.Select(SaleDetailsSelector.GetInvoiceNo).Distinct().ToList();
                    // One control can pair with several details. Parse joins these controls to the
                    // details again by Invoice, so a repeated control here would repeat those
                    // details.
                    var saleControls = saleDetailsWithSaleControls.Select(d => d.SaleControl).Distinct().ToList();
                    IList<Invoice> repairs = Parse(saleControls, saleDetails);
                    invoiceList.AddRange(repairs);
                }
            }

            // Enrichment only runs when there is something to load. It fills out the Branch,
            // Supplier and product objects that the Parse methods create carrying only names or
            // codes.
            if (invoiceList.Count > 0)
            {
                new BranchList().LoadBranch(invoiceList);
                new SupplierList().LoadSupplier(invoiceList);
                new ProductList().LoadProduct(invoiceList);
                new ProductCategoryList().LoadCategory(invoiceList);
            }
            return invoiceList;
        }

        /// <summary>
        /// Changes the given audit row in place, so the caller's list sees the new SupplierInv and
        /// TempNotes. The result is capped at 20 characters.
        /// </summary>
        public static void SetSupplierInvoiceNumberForAdjustment(StockMovementAudits adjSma)
        {
            // Removes every existing PADJ_ occurrence first, so renumbering an already prefixed
            // number does not double the prefix.
            adjSma.SupplierInv = adjSma.SupplierInv.Replace("PADJ_", "");

            string prefix = "PADJ_";
            // The count of adjustments already extracted for the original invoice, plus one. The
            // first extract gets 1.
            int extractLogNumber = new PurchasingManager().GetNumberofExtractedAdjustmentsPerSupplierInvoice(adjSma.OriginalSupplierInvoiceNumber) + 1;
            // No suffix for the first extract. Two earlier extracts give 3 and the suffix "_3".
            string logNumberSuffix = extractLogNumber > 1 ? string.Format("_{0}", extractLogNumber) : string.Empty;
            string supplierInvoice = string.Format("{0}{1}{2}", prefix, adjSma.SupplierInv, logNumberSuffix);

            // Example: a 17-character number with suffix "_2" gives 5 + 17 + 2 = 24 characters.
            // The number is then cut to 20 - (5 + 2) = 13 characters, and the original number is
            // kept in TempNotes.
            if (supplierInvoice.Length > 20)
            {
                // Parse copies the largest TempNotes of each group onto the invoice, so this note
                // survives grouping.
                adjSma.TempNotes = string.Format("CP Original Invoice : {0}", adjSma.OriginalSupplierInvoiceNumber);

                int maxTruncatedLength = 20 - (prefix.Length + logNumberSuffix.Length);
                supplierInvoice = string.Format("{0}{1}{2}", prefix, adjSma.SupplierInv.ToString().Substring(0, maxTruncatedLength), logNumberSuffix);
            }

            adjSma.SupplierInv = supplierInvoice;

        }
        /// <summary>
        /// Groups rows into one invoice per supplier, invoice number, branch, date and due date.
        /// Rows sharing a number but differing in branch or due date therefore become separate
        /// invoices with the same number. GroupBy keeps groups in the order their first row
        /// appears. The date is PurDate when present, otherwise MovDate, and a row with neither
        /// throws on MovDate.Value.
        /// </summary>
        public static IList<Invoice> Parse(IEnumerable<StockMovementAudits> data)
        {
            List<Invoice> invoiceList = new List<Invoice>();
            if (data == null || data.Count() == 0) return invoiceList;

            /* the ordering from data is REALLY important */
            var dataWithHeaders =
                data.GroupBy(d => new
                                 {
                                     SupplierName = d.SupplierId,
                                     SupplierInvoiceNo = d.SupplierInv,
                                     BranchName = d.Branch,
                                     Date = d.PurDate.HasValue ? d.PurDate.Value.Date : d.MovDate.Value.Date,
                                     DueDate = d.InvoiceDueDate
                                 })
                    .Select(g =>
                       new
                       {
                           SupplierName = g.Key.SupplierName,
                           SupplierInvoiceNo = g.Key.SupplierInvoiceNo,
                           BranchName = g.Key.BranchName,
                           Date = g.Key.Date,
                           DueDate = g.Key.DueDate,
                           Data = g.ToList(),
                           Notes = g.Max(x => x.TempNotes)
                           
                       }
                    ).ToList();

            if (dataWithHeaders == null || dataWithHeaders.Count == 0) return invoiceList;
            var count = dataWithHeaders.Count;
            for (int i = 0; i < count; i++)
            {
                var invoiceData = dataWithHeaders[i];
                // Branch and Supplier carry only names here; the Load calls in the public query
                // fill in the rest.
                var invoice = new Invoice()
                {
                    DatedOn = invoiceData.Date,
                    DueDate = invoiceData.DueDate,
                    Number = invoiceData.SupplierInvoiceNo,
                    Branch = new Branch() { Name = invoiceData.BranchName },
                    Contact = new Supplier() { Name = invoiceData.SupplierName },
                    Details = ParseDetails(invoiceData.Data),
                    TempNotes = invoiceData.Notes

                };
                // Keeps the source rows on the invoice alongside the parsed details.
                invoice.Data.Add(invoiceData.Data);
                invoiceList.Add(invoice);
            }

            // Freight lines are appended after grouping, so each invoice can get at most one
            // freight line per parse.
            SetFreightCost(invoiceList);

            return invoiceList;
        }

        /// <summary>
        /// Builds one detail per audit row. A null Gst or PriceCost throws on .Value.
        /// </summary>
        private static IList<InvoiceDetail> ParseDetails(IEnumerable<StockMovementAudits> data)
        {
            var details = new List<InvoiceDetail>();
            if (data == null || data.Count() == 0) return details;
            foreach (var d in data)
            {
                var invoiceDetail = new InvoiceDetail()
                                        {
                                            TaxPercentage = d.Gst.Value,
                                            UnitPrice = d.PriceCost.Value,
                                            AccountReference = d.AccountRef,
                                        }; 
                ProductStock productStock = new ProductStock();
                // A non-blank PhType makes the item a phone with the IMEI as its serial; otherwise
                // it becomes a product keyed by barcode.
                if (!string.IsNullOrWhiteSpace(d.PhType))
                {
                    // it is a phone
                    productStock.SerialNo = d.Imei;
                    productStock.Product = new Inventory.Phone { Name = d.PhType };
                }
                else
                {
                    productStock.Product = new Product { Code = d.AccBarcode, Name = d.AccType };
                }
                // The supplier product code is set in both cases.
                productStock.Product.SupplierCode = d.SuppProdCode;
                invoiceDetail.Item = productStock;
                details.Add(invoiceDetail);
            }
            return details;
        }

        /// <summary>
        /// Repair invoices are keyed by supplier invoice, purchase date, branch code, sale location
        /// and supplier. A detail whose Invoice has no matching control is dropped by the join.
        /// </summary>
        public static IList<Invoice> Parse(IEnumerable<SaleControl> saleControls, IEnumerable<SaleDetails> saleDetails)
        {
            var invoices = new List<Invoice>();
            if (saleDetails.Count() == 0) return invoices;
            var dataWithHeaders = saleDetails.Join(saleControls, sd => sd.Invoice, sc => sc.Invoice, (sd, sc) => new { sd, sc })
                    .GroupBy(a => new
                    {
                        a.sd.SuppInv,
                        a.sd.PurchDate,
                        a.sc.BranchCode,
                        a.sc.SaleLocation,
                        a.sd.Supplier
                    }, a => new
                    {
                        a.sd,
                        a.sc
                    })
                    .Select(g =>
                       new
                       {
                           InvoiceNo = g.Key.SuppInv,
                           Date = g.Key.PurchDate,
                           BranchCode = g.Key.BranchCode,
                           BranchName = g.Key.SaleLocation,
                           SupplierName = g.Key.Supplier,
                           Data = g.Select(d => d.sd).ToList()
                       }
                    ).ToList();

            var count = dataWithHeaders.Count;
            for (int i = 0; i < count; i++)
            {
                var invoiceData = dataWithHeaders[i];
                var invoice = new Invoice()
                {
                    Number = invoiceData.InvoiceNo,
                    DatedOn = invoiceData.Date.Value,
                    Branch = new Branch() { Code = invoiceData.BranchCode.ToString(), Name = invoiceData.BranchName },
                    Contact = new Supplier() { Name = invoiceData.SupplierName }
                };
                // Details are built from the sale detail rows alone; the controls only supply the
                // header.
                invoice.Details = ParseDetails(invoiceData.Data);
                invoice.Data.Add(invoiceData.Data);
                invoices.Add(invoice);
            }

            // Repairs get the same freight lookup by invoice number as purchases.
            SetFreightCost(invoices);
            return invoices;
        }

        /// <summary>
        /// Builds one detail per sale detail row and sets the barcode on it.
        /// </summary>
        private static IList<InvoiceDetail> ParseDetails(IEnumerable<SaleDetails> saleDetails)
        {
            var details = new List<InvoiceDetail>();
            if (saleDetails.Count() == 0) return details;
            foreach (var data in saleDetails)
            {
                var detail = new InvoiceDetail(data.AccDesc, data.PurchPrice, 1, data.Gst, 0, Decimal.Zero)
                {
                    AccountReference = data.AccountRef
                };
                ((ProductStock)detail.Item).Product.Code = data.AccBarcode;
                details.Add(detail);
            }
            return details;
        }

        /// <summary>
        /// Mutates the invoices in place and returns the same list; callers ignore the return
        /// value.
        /// </summary>
        private static List<Invoice> SetFreightCost(List<Invoice> purchaseInvoices)
        {
            var invoiceList = purchaseInvoices;
            foreach (var inv in purchaseInvoices)
            {
                SetFreightDetail(inv);
            }
            return invoiceList;
        } 

        /// <summary>
        /// Appends a freight detail only when freight is recorded for this invoice number with a
        /// positive cost and a freight account reference exists. The line's Name is that account
        /// reference. New managers are created for every invoice, so each one costs its own
        /// lookups.
        /// </summary>
        private static void SetFreightDetail(Invoice purchaseInvoice)
        {
            PurchasingManager purchasingManager = new PurchasingManager();
            string supplierInvoice = purchaseInvoice.Number;
            SupplierFreights supplierFreight = purchasingManager.GetSupplierFreightBySupplierInvoice(supplierInvoice);
            if (supplierFreight != null && supplierFreight.FreightCost > 0)
            {
                string accReference = string.Empty;
                MaintenanceManager maintenanceManager = new MaintenanceManager();
                RefAccountRef refAccountRef = maintenanceManager.GetFreightAccountReference();
                if (refAccountRef != null)
                {
                    accReference = refAccountRef.AccountRef;
                    InvoiceDetail invoiceDetail = new InvoiceDetail();
                    invoiceDetail.AccountReference = accReference;
                    invoiceDetail.Name = accReference;
                    invoiceDetail.UnitPrice = (decimal)supplierFreight.FreightCost;
                    invoiceDetail.TaxPercentage = supplierFreight.TaxPercentage;
                    purchaseInvoice.Details.Add(invoiceDetail);
                }
            }

        }

    }
}
