/*
 * Prepares purchase invoices for extraction and writes their extraction status back to the
 * database. ToList changes the held invoices in place. UpdateExtractStatus first loads the
 * SaleDetails and StockMovementAudits rows named in the invoices' data under a no-lock
 * transaction. It then sets their extracted flags inside a TransactionScope and submits them
 * through Context. Both repositories are created lazily on that same Context, so loading and
 * saving share one DataContext. When asked, it also writes one audit entry per invoice through
 * Auditor.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using ValsaVex.CardFile;
using ValsaVex.Db;
using ValsaVex.Linq;
using ValsaVex.Purchasing;
using ValsaVex.Purchasing.Data;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using ValsaVex.Security;


namespace ValsaVex.Accounts
{

    public class PurchaseSummary
    {

        /// <summary>
        /// ToList reads this list's Count, so it needs an instance made with the constructor that
        /// takes a list; the parameterless constructor leaves it null.
        /// </summary>
        private IList<Invoice> _invoices;
        private const string logDateFormat = "dd-MMM-yyyy";
        private DataContext _context;
        private DbRepository<SaleDetails> _saleDetailRepository;
        private DbRepository<StockMovementAudits> _stockMovementAuditRepository;

        public PurchaseSummary() { }
        public PurchaseSummary(IList<Invoice> invoices)
        {
            invoices.ThrowIfNull<ArgumentNullException>("invoices");
            _invoices = invoices;
        }

        /// <summary>
        /// Created lazily by DbFactory on first read. The repositories capture whatever context
        /// exists when they are first built, so a replacement context must be set before either
        /// repository is used.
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
            set
            {
                _context = value;
            }
        }
        
        DbRepository<SaleDetails> SaleDetailRepository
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
		
		DbRepository<StockMovementAudits> StockMovementAuditRepository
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
		
        /// <summary>
        /// Returns a new list, but it holds the same Invoice objects, whose Contact and Details are
        /// overwritten here. An empty source gives an empty list.
        /// </summary>
        public IList<Invoice> ToList()
        {
            var result = new List<Invoice>();
            var total = this._invoices.Count;

            if (total == 0)
                return result;

            for (var i = 0; i < total; i++)
            {
                var invoice = this._invoices[i];
                // A supplier with a master supplier name is swapped for a new Supplier that
                // carries only that name. For example, a supplier whose MasterSupplierName is
                // "Group" becomes a Supplier named "Group". Other contacts are kept as they are.
                if (invoice.Contact != null && invoice.Contact is Supplier && !string.IsNullOrWhiteSpace(((Supplier)invoice.Contact).MasterSupplierName))
                    invoice.Contact = new Supplier() { Name = ((Supplier)invoice.Contact).MasterSupplierName };

                var details = SummaryHelper.GroupByAccountRefAndTax(invoice.Details);
                invoice.Details = details;
                result.Add(invoice);
            }

            return result;
        }
		
		/// <summary>
		/// Loads every row referenced by the invoices, then flags them with the status as an int in
		/// a single transaction. Each set of rows is saved in its own SubmitChanges call.
		/// </summary>
		public void UpdateExtractStatus(IEnumerable<Invoice> summary, ExtractStatus status, bool isOnlyUpdateStatus = false, User currentUser = null, string FIType = "")
        {
            if (summary == null || summary.Count() == 0)
                return;

            var extracted = (int)status;
            var saleTable = typeof(SaleDetails).GetTableName();
            var movTable = typeof(StockMovementAudits).GetTableName();
            var sales = new List<SaleDetails>();
            var movements = new List<StockMovementAudits>();
            var costAdjustments = new List<StockMovementAudits>();
            using (DataManager.CreateNoLockTransaction())
            {
                // Gathers each invoice's data entries that point at the SaleDetails table.
                // Distinct ensures a sale shared by several invoices is loaded and updated only
                // once.
                System.Collections.Generic.List<int> saleIds = summary.Select(InvoiceFunc.GetData()).SelectMany(EntityDataFunc.GetTableIds(saleTable)).Distinct().ToList();

                #region Loading SaleDetails
                if (!(saleIds == null || saleIds.Count == 0))
                {
                    // Id lists over 2000 are split by ListHelper.PartitionToSize into chunks of
                    // 2000 and queried chunk by chunk. Each chunk's results are appended. The
                    // movement loads below repeat this pattern.
                    if (saleIds.Count > 2000)
                    {
                        foreach (var partitionIds in ListHelper.PartitionToSize(saleIds, 2000))
                        {
                            sales.AddRange(SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(partitionIds)));
                        }
                    }
                    else
                    {
                        sales = SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(saleIds)).ToList();
                    }
                }
                #endregion

                #region Loading StockMovementAudits with the card cost adjustment
                // Invoices whose Number contains "PADJ_" are card cost adjustments, and their
                // movements are loaded into costAdjustments.
                var adjustments = summary.Where(x => x.Number.Contains("PADJ_")).ToList();

                if (adjustments != null && adjustments.Count > 0)
                {
                    // Removing the adjustments from summary keeps their ids out of movements
                    // below. It also means the final log covers only the non-adjustment invoices.
                    summary = summary.Except(adjustments).ToList();

                    var adjustmentIds = adjustments.Select(InvoiceFunc.GetData()).SelectMany(EntityDataFunc.GetTableIds(movTable)).Distinct().ToList();

                    if (!(adjustmentIds == null || adjustmentIds.Count == 0))
                    {
                        if (adjustmentIds.Count > 2000)
                        {
                            foreach (var partitionIds in ListHelper.PartitionToSize(adjustmentIds, 2000))
                            {
                                costAdjustments.AddRange(StockMovementAuditRepository.SelectAll(StockMovementAuditsPredicate.IdsAre(partitionIds)));
                            }
                        }
                        else
                        {
                            costAdjustments = StockMovementAuditRepository.SelectAll(StockMovementAuditsPredicate.IdsAre(adjustmentIds)).ToList();
                        }
                    }
                }
                #endregion

                #region Loading StockMovementAudits
                List<int> movements_Ids = summary.Select(InvoiceFunc.GetData()).SelectMany(EntityDataFunc.GetTableIds(movTable)).Distinct().ToList();

                if (!(movements_Ids == null || movements_Ids.Count == 0))
                {
                    if (movements_Ids.Count > 2000)
                    {
                        foreach (var partitionIds in ListHelper.PartitionToSize(movements_Ids, 2000))
                        {
                            movements.AddRange(StockMovementAuditRepository.SelectAll(StockMovementAuditsPredicate.IdsAre(partitionIds)));
                        }
                    }
                    else
                    {
                        movements = StockMovementAuditRepository.SelectAll(StockMovementAuditsPredicate.IdsAre(movements_Ids)).ToList();
                    }
                }
                #endregion
            }

            // If any SubmitChanges throws before Complete, the scope is disposed uncompleted and
            // all three updates roll back together.
            using (TransactionScope scope = new TransactionScope())
            {
                for (int i = 0, total = sales == null ? 0 : sales.Count; i < total; i++)
                {
                    sales[i].IsPurchExtracted = extracted;
                }
                this.Context.SubmitChanges(); //multiple history card can share the sale, hence we only update Sales once.
                
				for (int i = 0, total = movements == null ? 0 : movements.Count; i < total; i++)
                {
                    movements[i].IsMovExtracted = extracted;
                }
                this.Context.SubmitChanges();

                foreach (var item in costAdjustments)
                {
                    item.IsMovExtracted = extracted;
                    // This runs on each adjustment after its flag is set and before the last
                    // SubmitChanges, so both changes are saved in that submit.
                    PurchaseInvoiceList.SetSupplierInvoiceNumberForAdjustment(item);
                }
                this.Context.SubmitChanges();

                scope.Complete();
            }

            // Logging runs only when both a status-only update is requested and a user is
            // supplied. It happens after the transaction has completed.
            if (isOnlyUpdateStatus && currentUser != null)
            {
                LogUpdateStatus(summary.ToList(), status, currentUser, FIType);
            }
        }
		
        /// <summary>
        /// Writes one audit entry per invoice with an empty reason. The screen name is FIType
        /// followed by " UPDATE STATUS", so the default empty FIType gives " UPDATE STATUS".
        /// </summary>
        public void LogUpdateStatus(List<Invoice> invoices, ExtractStatus status, User currentUser, string FIType)
        {
            if (invoices == null || invoices.Count() == 0)
                return;

            var action = LogAction.UpdatePurchaseInvoiceStatus;
            var reason = string.Empty;
            var details = string.Empty;
            var screen = string.Format("{0} UPDATE STATUS", FIType);

            foreach (var item in invoices)
            {
                details = CreateLogDetail(item, status);
                reason = string.Empty;
                Log(action, screen, details, currentUser, reason);
            }
        }
		
        private string CreateLogDetail(Invoice invoice, ExtractStatus status)
        {

            decimal invTotal = invoice.Total;
            string contactName = string.Empty;
            if (invoice.Contact != null)
            {
                contactName = invoice.Contact.Name;
            }

            // The date uses logDateFormat (dd-MMM-yyyy), and Status prints the enum member's name.
            // A missing contact gives an empty ContactName, as in "Invoice#:INV1; Date:…;
            // ContactName:; Total:100.50; Status:…".
            return string.Format("Invoice#:{0}; Date:{1}; ContactName:{2}; Total:{3}; Status:{4}", invoice.Number, invoice.DatedOn.ToString(logDateFormat), contactName, invTotal, status);
        }
		
        /// <summary>
        /// A new Auditor is created for every entry. Note that Auditor.Log takes the reason before
        /// the user, unlike this method's parameter order.
        /// </summary>
        private static void Log(LogAction action, string screenName, string details, User currentUser, string reason = "")
        {
            new Auditor().Log(action, screenName, details, reason, currentUser);
        }
    }

}
