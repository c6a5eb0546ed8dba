/*
 * Marks sales invoice records as extracted or not extracted in the database and, when extracting,
 * writes movement audit rows for each invoice line that references them. UpdateExtractStatus works
 * on SaleControl and SaleDetails rows, and UpdateExtractStatusForSalesAdjustments works on
 * existing SaleMovementAudits rows. Both first read the rows named by the invoices' Data id lists
 * inside a no-lock transaction. They then change and insert rows inside a TransactionScope,
 * submitting through one lazily created DataContext that all repositories share. The adjustment
 * path then runs MarkSaleAdjustmentsForPayments to link payments to adjustment invoice numbers.
 * Either update method may finish by writing one audit log entry per invoice through
 * LogUpdateStatus.
 */
using ValsaVex.Db;
using ValsaVex.Linq;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using ValsaVex.Security;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Transactions;
using System.Linq.Expressions;

namespace ValsaVex.Accounts
{
    /// <summary>
    /// Each instance holds one DataContext and four repositories over it, so entities loaded by one
    /// call stay tracked by that context for later calls on the same instance.
    /// </summary>
    public class SaleSummary
    {
        private DataContext _context;
        /// <summary>
        /// Created on first read from DbFactory.Instance.CreateClientDataContext and then cached.
        /// The internal setter lets a caller supply a context, but that only reaches a repository
        /// if it happens before that repository property is first read, because each repository
        /// keeps the context it was built with.
        /// </summary>
        internal DataContext Context
        {
            get
            {
                if (this._context == null)
                {
                    this._context = DbFactory.Instance.CreateClientDataContext();
                }
                return this._context;
            }
            set
            {
                this._context = value;
            }
        }

        private DbRepository<SaleControl> _saleControlRepository;
        /// <summary>
        /// Built once, on first use, over Context. SaleDetailRepository,
        /// SaleMovementAuditRepository and SalePayRepository follow the same pattern, so the update
        /// methods can edit rows returned by these repositories and save them with
        /// Context.SubmitChanges.
        /// </summary>
        protected DbRepository<SaleControl> SaleControlRepository
        {
            get
            {
                if (_saleControlRepository == null)
                {
                    _saleControlRepository = new DbRepository<SaleControl>(Context);
                }
                return this._saleControlRepository;
            }
        }

        private DbRepository<SaleDetails> _saleDetailRepository;
        protected DbRepository<SaleDetails> SaleDetailRepository
        {
            get
            {
                if (_saleDetailRepository == null)
                {
                    _saleDetailRepository = new DbRepository<SaleDetails>(Context);
                }
                return this._saleDetailRepository;
            }
        }

        private DbRepository<SaleMovementAudits> _saleMovementAuditRepository;
        protected DbRepository<SaleMovementAudits> SaleMovementAuditRepository
        {
            get
            {
                if (_saleMovementAuditRepository == null)
                {
                    _saleMovementAuditRepository = new DbRepository<SaleMovementAudits>(Context);
                }
                return this._saleMovementAuditRepository;
            }
        }

        private DbRepository<SalePay> _salePayRepository;
        protected DbRepository<SalePay> SalePayRepository
        {
            get
            {
                if (_salePayRepository == null)
                {
                    _salePayRepository = new DbRepository<SalePay>(Context);
                }
                return this._salePayRepository;
            }
        }

        /// <summary>
        /// Pattern used by CreateLogDetail for the invoice date: a two-digit day, an abbreviated
        /// month name and a four-digit year, separated by hyphens.
        /// </summary>
        private const string logDateFormat = "dd-MMM-yyyy";

        /// <summary>
        /// Sets the extract status on every SaleControl row referenced by the invoices. Only when
        /// status is Extracted does it also stamp each referenced SaleDetails row and insert
        /// SaleMovementAudits rows for the invoice lines that point at that row. Reads happen
        /// first, outside the write transaction. All writes share one TransactionScope, so a
        /// failure in any batch rolls back every batch. Virtual, so a subclass can replace the
        /// whole flow.
        /// </summary>
        public virtual void UpdateExtractStatus(IList<global::ValsaVex.Sales.Invoice> summary, ExtractStatus status, bool isOnlyUpdateStatus = false, global::ValsaVex.Security.User currentUser = null, string FIType = "")
        {
            // Null or empty input returns before any database work, so no log entry is written
            // either.
            if (summary == null || summary.Count() == 0)
                return;

            int extractStatus = (int)status;
            string tableName = typeof(SaleControl).GetTableName();
            string tableNameDetail = typeof(SaleDetails).GetTableName();
            // Only Extracted enables the SaleDetails stamping and the audit inserts below; any
            // other status changes SaleControl rows alone.
            bool isExtract = status == ExtractStatus.Extracted;

            List<SaleControl> saleData = new List<SaleControl>();
            List<SaleDetails> saleDetailData = new List<SaleDetails>();

            // DataContext.CommandTimeout is in seconds. Because the context is cached on this
            // instance, the raised value also applies to every later command it runs, including
            // commands from other methods.
            Context.CommandTimeout = 10000;

            // Reads run inside the scope returned by DataManager.CreateNoLockTransaction and
            // finish before the write TransactionScope opens, so the loaded rows are held in
            // memory between the two.
            using (DataManager.CreateNoLockTransaction())
            {
                // Collects the SaleControl ids that each invoice carries under that table's mapped
                // name, through InvoiceFunc.GetData and EntityDataFunc.GetTableIds, and removes
                // repeats with Distinct.
                var ids = summary.Select(InvoiceFunc.GetData()).SelectMany(EntityDataFunc.GetTableIds(tableName)).Distinct().ToList();
                if (ids != null
                    && ids.Count > 0)
                {
                    // Boundary: exactly 2000 ids run one IdsAre query, while 2001 or more go
                    // through PartitionToSize(2000) with one query per group, each appended to
                    // saleData. The same threshold applies to the detail ids below.
                    if (ids.Count > 2000)
                        foreach (var paryIds in ids.PartitionToSize(2000))
                            saleData.AddRange(SaleControlRepository.SelectAll(SaleControlPredicate.IdsAre(paryIds)));
                    else
                        saleData = SaleControlRepository.SelectAll(SaleControlPredicate.IdsAre(ids)).ToList();
                }

                // Detail ids come straight from each invoice detail's Data entries. They are not
                // passed through Distinct, so an id referenced by two lines appears twice in this
                // list.
                List<int> SaledetailsIDs = new List<int>();
                foreach (var singleSummary in summary)
                {
                    foreach (var invdetail in singleSummary.Details)
                    {
                        foreach (var data in invdetail.Data)
                        {
                            // The key comparison is exact and case-sensitive, so only entries
                            // named "SaleDetails" contribute ids.
                            if ("SaleDetails" == data.Key)
                                SaledetailsIDs.AddRange(data.Value);
                        }
                    }
                }
                if (SaledetailsIDs != null
                    && SaledetailsIDs.Count > 0)
                {
                    if (SaledetailsIDs.Count > 2000)
                        foreach (var paryIds in SaledetailsIDs.PartitionToSize(2000))
                            saleDetailData.AddRange(SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(paryIds)));
                    else
                        saleDetailData = SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(SaledetailsIDs)).ToList();
                }
            }

            // Writes run under TransactionManager.MaximumTimeout. Nothing is committed until
            // transaction.Complete, and any exception thrown inside leaves Complete uncalled, so
            // the scope rolls back when it is disposed.
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required, TransactionManager.MaximumTimeout))
            {
                // saleData is never null at this point. With zero rows the else branch still calls
                // SubmitChanges, which also saves any other changes already pending on the shared
                // context.
                int noOfSaleControlData = saleData == null ? 0 : saleData.Count;

                if (noOfSaleControlData > 1000)
                {
                    // handled 1000+ record update due to timeout by login
                    foreach (var saleDataTemp in saleData.PartitionToSize(1000))
                    {
                        // Only IsSaleExtracted changes on SaleControl rows. It is set to the
                        // integer value of status on every loaded row, whichever status was
                        // passed.
                        for (int i = 0; i < saleDataTemp.Count; i++)
                        {
                            saleDataTemp[i].IsSaleExtracted = extractStatus;
                        }
                        try
                        {
                            // Each 1000-row group is submitted separately, but every group is
                            // still inside the one TransactionScope, so they all commit or roll
                            // back together.
                            Context.SubmitChanges();
                        }
                        catch (Exception e)
                        {
                            // The new exception keeps the original message and adds which branch
                            // failed; the original exception is not attached as InnerException.
                            throw new Exception(e.Message + " noOfSaleControlData > 1000 ");
                        }
                    }
                }
                else
                {
                    // 1000 or fewer rows take one pass and a single submit.
                    for (int i = 0; i < noOfSaleControlData; i++)
                    {
                        saleData[i].IsSaleExtracted = extractStatus;
                    }
                    try
                    {
                        Context.SubmitChanges();
                    }
                    catch (Exception e)
                    {
                        throw new Exception(e.Message + " noOfSaleControlData < 1000 ");
                    }
                }

                // SaleDetails rows are visited only when some were loaded. With a status other
                // than Extracted they are walked but left unchanged, because every edit below sits
                // behind isExtract.
                if (saleDetailData != null
                    && saleDetailData.Count > 0)
                {
                    // More than 1000 detail rows are handled in PartitionToSize(1000) groups, each
                    // with its own duplicate list and its own SubmitChanges. 1000 or fewer rows go
                    // through the else branch in one pass. Both branches build identical audit
                    // rows.
                    if (saleDetailData.Count > 1000)
                    {
                        foreach (var singleSaleDetailData in saleDetailData.PartitionToSize(1000))
                        {
                            // Reset for each group, so the duplicate check below only sees audits
                            // added within the current group of detail rows.
                            List<SaleMovementAudits> lstMovementAudits = new List<SaleMovementAudits>();
                            foreach (var saledetail in singleSaleDetailData)
                            {
                                // Picks the first invoice in summary whose lines list this row's
                                // Code under the "SaleDetails" key. If several invoices reference
                                // the same code, only the first one is used.
                                Invoice invoice = summary
                                                    .Where(s => s.Details.ToList().Exists(d => d.Data.ToList().Exists(dt => dt.Key == "SaleDetails" && dt.Value.Contains(saledetail.Code))))
                                                    .FirstOrDefault();

                                if (invoice != null && isExtract)
                                {
                                    // Collects every line of that invoice that references this
                                    // detail code. One SaleMovementAudits row is created per line,
                                    // less duplicates.
                                    var nonTaxableItems = invoice.Details.ToList()
                                        .Where(d => d.Data.ToList().Exists(dt => dt.Key == "SaleDetails" && dt.Value.Contains(saledetail.Code))).ToList();
                                    
                                    InvoiceDetail nonTaxableItem = nonTaxableItems.FirstOrDefault();
                                    // The detail row's FIAccRef comes from the first matching
                                    // line, or is empty when that line has no account reference.
                                    saledetail.FIAccRef = nonTaxableItems != null && !string.IsNullOrEmpty(nonTaxableItem.AccountReference) ? nonTaxableItem.AccountReference : string.Empty;
                                    // FIDate is the local DateTime.Now at processing time, not the
                                    // invoice date; the invoice date goes to MovDate on the audit
                                    // rows.
                                    saledetail.FIDate = DateTime.Now;
                                    saledetail.FIExtractedInvoiceNumber = invoice.Number;
                                    saledetail.SaleExtractStatus = extractStatus;

                                    // Two lines count as duplicates when the invoice number, line
                                    // Name, UnitPrice and the detail's Invoice all match. For
                                    // example, two lines with the same name at 10.00 for one
                                    // detail invoice yield one audit row, while a third at 12.00
                                    // yields another. SaleDetailsId is not part of this key, so a
                                    // second detail row with the same Invoice in the same group
                                    // can also be skipped.
                                    foreach (var dtl in nonTaxableItems)
                                    {
                                        //check for not duplicate entry
                                        if (!lstMovementAudits.Exists(e => e.FIExtractedInvoiceNumber == invoice.Number && e.TransType == dtl.Name && e.TransAmount == dtl.UnitPrice && e.Invoice == saledetail.Invoice))
                                        {
                                            SaleMovementAudits saleMovementAudit = new SaleMovementAudits();
                                            saleMovementAudit.SaleDetailsId = saledetail.Code;
                                            saleMovementAudit.FIExtractedInvoiceNumber = invoice.Number;
                                            saleMovementAudit.MovDate = invoice.DatedOn;
                                            saleMovementAudit.FIAccRef = dtl.AccountReference;
                                            saleMovementAudit.TransType = dtl.Name;
                                            saleMovementAudit.TransAmount = dtl.UnitPrice;
                                            saleMovementAudit.Gst = dtl.TaxPercentage;
                                            // Every inserted row is tagged with MovementEvent
                                            // "EXTRACT" and carries the numeric status in
                                            // XeroCarrierExtracted.
                                            saleMovementAudit.MovementEvent = "EXTRACT";
                                            saleMovementAudit.XeroCarrierExtracted = extractStatus;
                                            saleMovementAudit.FIDate = DateTime.Now;
                                            saleMovementAudit.BranchName = invoice.Branch.Name;
                                            saleMovementAudit.BranchCode = invoice.Branch.Code;
                                            saleMovementAudit.FIContact = invoice.Contact != null ? invoice.Contact.Name : string.Empty;
                                            saleMovementAudit.Invoice = saledetail.Invoice;
                                            saleMovementAudit.Carrier = saledetail.Carrier;
                                            // Purchase price is taken from ExTaxPurchasePrice
                                            // here, whereas the adjustment path copies
                                            // PurchasePrice.
                                            saleMovementAudit.FIPurchasePrice = dtl.ExTaxPurchasePrice;
                                            // Queued for insert through the table for the row's
                                            // runtime type; nothing reaches the database until the
                                            // following SubmitChanges.
                                            Context.GetTable(saleMovementAudit.GetType()).InsertOnSubmit(saleMovementAudit);

                                            // Recorded so that later lines in this group are
                                            // checked against it.
                                            lstMovementAudits.Add(saleMovementAudit);
                                        }
                                    }
                                }
                            }

                            try
                            {
                                Context.SubmitChanges();
                            }
                            catch (Exception e)
                            {
                                throw new Exception(e.Message + " noSleDetails > 1000 ");
                            }
                        }
                    }
                    else
                    {
                        // Same flow as the batched branch, but with a single duplicate list across
                        // all detail rows and one SubmitChanges at the end.
                        List<SaleMovementAudits> lstMovementAudits = new List<SaleMovementAudits>();
                        foreach (var saledetail in saleDetailData)
                        {
                            Invoice invoice = summary
                                                .Where(s => s.Details.ToList().Exists(d => d.Data.ToList().Exists(dt => dt.Key == "SaleDetails" && dt.Value.Contains(saledetail.Code))))
                                                .FirstOrDefault();

                            if (invoice != null && isExtract)
                            {
                                var nonTaxableItems = invoice.Details.ToList()
                                    .Where(d => d.Data.ToList().Exists(dt => dt.Key == "SaleDetails" && dt.Value.Contains(saledetail.Code))).ToList();

                                InvoiceDetail nonTaxableItem = nonTaxableItems.FirstOrDefault();
                                saledetail.FIAccRef = nonTaxableItems != null && !string.IsNullOrEmpty(nonTaxableItem.AccountReference) ? nonTaxableItem.AccountReference : string.Empty;
                                saledetail.FIDate = DateTime.Now;
                                saledetail.FIExtractedInvoiceNumber = invoice.Number;
                                saledetail.SaleExtractStatus = extractStatus;

                                foreach (var dtl in nonTaxableItems)
                                {
                                    //check for not duplicate entry
                                    if (!lstMovementAudits.Exists(e => e.FIExtractedInvoiceNumber == invoice.Number && e.TransType == dtl.Name && e.TransAmount == dtl.UnitPrice && e.Invoice == saledetail.Invoice))
                                    {
                                        SaleMovementAudits saleMovementAudit = new SaleMovementAudits();
                                        saleMovementAudit.SaleDetailsId = saledetail.Code;
                                        saleMovementAudit.FIExtractedInvoiceNumber = invoice.Number;
                                        saleMovementAudit.MovDate = invoice.DatedOn;
                                        saleMovementAudit.FIAccRef = dtl.AccountReference;
                                        saleMovementAudit.TransType = dtl.Name;
                                        saleMovementAudit.TransAmount = dtl.UnitPrice;
                                        saleMovementAudit.Gst = dtl.TaxPercentage;
                                        saleMovementAudit.MovementEvent = "EXTRACT";
                                        saleMovementAudit.XeroCarrierExtracted = extractStatus;
                                        saleMovementAudit.FIDate = DateTime.Now;
                                        saleMovementAudit.BranchName = invoice.Branch.Name;
                                        saleMovementAudit.BranchCode = invoice.Branch.Code;
                                        saleMovementAudit.FIContact = invoice.Contact != null ? invoice.Contact.Name : string.Empty;
                                        saleMovementAudit.Invoice = saledetail.Invoice;
                                        saleMovementAudit.Carrier = saledetail.Carrier;
                                        saleMovementAudit.FIPurchasePrice = dtl.ExTaxPurchasePrice;
                                        Context.GetTable(saleMovementAudit.GetType()).InsertOnSubmit(saleMovementAudit);

                                        lstMovementAudits.Add(saleMovementAudit);
                                    }
                                }
                            }
                        }

                        try
                        {
                            Context.SubmitChanges();
                        }
                        catch (Exception e)
                        {
                            throw new Exception(e.Message + " noSleDetails < 1000 ");
                        }
                    }
                }
                // Commits the SaleControl and SaleDetails changes and the new audit rows together;
                // this is reached only if no submit threw.
                transaction.Complete();
            }

            // Logging runs after the commit, and only when isOnlyUpdateStatus is true and a user
            // is given. If either is missing, nothing is logged.
            if (isOnlyUpdateStatus
                && currentUser != null)
            {
                LogUpdateStatus(summary.ToList(), status, currentUser, FIType);
            }
        }

        /// <summary>
        /// Variant for adjustment invoices. The ids on the invoices refer to existing
        /// SaleMovementAudits rows, whose IsSaleAdjExtracted is set for any status. When status is
        /// Extracted, a new SaleMovementAudits row is also inserted for each invoice line that
        /// references the row's MovementId. Afterwards MarkSaleAdjustmentsForPayments runs outside
        /// the transaction, followed by the optional log.
        /// </summary>
        public void UpdateExtractStatusForSalesAdjustments(IList<global::ValsaVex.Sales.Invoice> summary, ExtractStatus status, bool isOnlyUpdateStatus = false, global::ValsaVex.Security.User currentUser = null, string FIType = "")
        {
            // Null or empty input returns early, which also skips MarkSaleAdjustmentsForPayments.
            if (summary == null || summary.Count() == 0)
                return;

            int extractStatus = (int)status;
            bool isExtract = status == ExtractStatus.Extracted;
            string tableName = typeof(SaleMovementAudits).GetTableName();

            List<SaleMovementAudits> saleMovementAuditData = new List<SaleMovementAudits>();

            using (DataManager.CreateNoLockTransaction())
            {
                // Ids come from the invoices' entries for the SaleMovementAudits table name and
                // are deduplicated. Up to 2000 are read in one query; more are read in
                // PartitionToSize(2000) groups.
                var ids = summary.Select(InvoiceFunc.GetData()).SelectMany(EntityDataFunc.GetTableIds(tableName)).Distinct().ToList();
                if (ids != null
                    && ids.Count > 0)
                {
                    if (ids.Count > 2000)
                        foreach (var paryIds in ids.PartitionToSize(2000))
                            saleMovementAuditData.AddRange(SaleMovementAuditRepository.SelectAll(SaleMovementAuditsPredicate.IdsAre(paryIds)));
                    else
                        saleMovementAuditData = SaleMovementAuditRepository.SelectAll(SaleMovementAuditsPredicate.IdsAre(ids)).ToList();
                }
            }

            // Unlike UpdateExtractStatus, this scope uses the default timeout, so all the updates
            // must finish within it or the transaction aborts.
            using (TransactionScope transaction = new TransactionScope())
            {
                if (saleMovementAuditData != null
                    && saleMovementAuditData.Count > 0)
                {
                    // Above 1000 rows the loop runs once per PartitionToSize(1000) group with a
                    // fresh duplicate list each time, but a single SubmitChanges follows all the
                    // groups. With 1000 or fewer rows, one list serves every row.
                    if (saleMovementAuditData.Count > 1000)
                    {
                        foreach (var singleMovementAudit in saleMovementAuditData.PartitionToSize(1000))
                        {
                            List<SaleMovementAudits> lstMovementAudits = new List<SaleMovementAudits>();
                            foreach (var saleMovementAudit in singleMovementAudit)
                            {
                                // Set before the invoice lookup, so the status changes even when
                                // no invoice references this row or status is not Extracted.
                                saleMovementAudit.IsSaleAdjExtracted = extractStatus;

                                // Matches on MovementId under the "tblSaleMovementAudit" key and
                                // takes the first invoice that lists it.
                                Invoice invoice = summary
                                                    .Where(s => s.Details.ToList().Exists(d => d.Data.ToList().Exists(dt => dt.Key == "tblSaleMovementAudit" && dt.Value.Contains(saleMovementAudit.MovementId))))
                                                    .FirstOrDefault();

                                if (invoice != null && isExtract)
                                {
                                    var nonTaxableItems = invoice.Details.ToList()
                                        .Where(d => d.Data.ToList().Exists(dt => dt.Key == "tblSaleMovementAudit" && dt.Value.Contains(saleMovementAudit.MovementId))).ToList();

                                    // The existing row also takes FIAccRef from the first matching
                                    // line and takes the invoice number; SaleExtractStatus is not
                                    // touched on this path.
                                    saleMovementAudit.FIAccRef = nonTaxableItems != null && !string.IsNullOrEmpty(nonTaxableItems.FirstOrDefault().AccountReference) ? nonTaxableItems.FirstOrDefault().AccountReference : string.Empty;
                                    saleMovementAudit.FIDate = DateTime.Now;
                                    saleMovementAudit.FIExtractedInvoiceNumber = invoice.Number;

                                    // The duplicate key here is SaleDetailsId, invoice number,
                                    // line Name and UnitPrice. Two source rows that share a
                                    // SaleDetailsId and match the same invoice therefore produce
                                    // only one new row per distinct name and price.
                                    foreach (var dtl in nonTaxableItems)
                                    {
                                        //check for not duplicate entry
                                        if (!lstMovementAudits.Exists(e => e.SaleDetailsId == saleMovementAudit.SaleDetailsId && e.FIExtractedInvoiceNumber == invoice.Number && e.TransType == dtl.Name && e.TransAmount == dtl.UnitPrice))
                                        {
                                            // The new row inherits SaleDetailsId, Invoice and
                                            // Carrier from the source row and takes the rest from
                                            // the invoice and the line, marking it as an "EXTRACT"
                                            // movement.
                                            SaleMovementAudits saleMovementAuditTemp = new SaleMovementAudits();
                                            saleMovementAuditTemp.SaleDetailsId = saleMovementAudit.SaleDetailsId;
                                            saleMovementAuditTemp.FIExtractedInvoiceNumber = invoice.Number;
                                            saleMovementAuditTemp.MovDate = invoice.DatedOn;
                                            saleMovementAuditTemp.FIAccRef = dtl.AccountReference;
                                            saleMovementAuditTemp.TransType = dtl.Name;
                                            saleMovementAuditTemp.TransAmount = dtl.UnitPrice;
                                            saleMovementAuditTemp.Gst = dtl.TaxPercentage;
                                            saleMovementAuditTemp.MovementEvent = "EXTRACT";
                                            saleMovementAuditTemp.XeroCarrierExtracted = extractStatus;
                                            saleMovementAuditTemp.FIDate = DateTime.Now;
                                            saleMovementAuditTemp.BranchName = invoice.Branch.Name;
                                            saleMovementAuditTemp.BranchCode = invoice.Branch.Code;
                                            saleMovementAuditTemp.FIContact = invoice.Contact != null ? invoice.Contact.Name : string.Empty;
                                            saleMovementAuditTemp.Invoice = saleMovementAudit.Invoice;
                                            saleMovementAuditTemp.Carrier = saleMovementAudit.Carrier;
                                            saleMovementAuditTemp.FIPurchasePrice = dtl.PurchasePrice;
                                            Context.GetTable(saleMovementAuditTemp.GetType()).InsertOnSubmit(saleMovementAuditTemp);

                                            lstMovementAudits.Add(saleMovementAuditTemp);
                                        }
                                    }
                                }

                            }
                        }
                        // One submit covers all groups, so the changes and inserts of every group
                        // are saved in a single call.
                        try
                        {
                            Context.SubmitChanges();
                        }
                        catch (Exception e)
                        {
                            throw new Exception(e.Message + " saleMovementAuditData.Count > 1000 ");
                        }
                    }
                    else
                    {
                        List<SaleMovementAudits> lstMovementAudits = new List<SaleMovementAudits>();
                        foreach (var saleMovementAudit in saleMovementAuditData)
                        {
                            saleMovementAudit.IsSaleAdjExtracted = extractStatus;

                            Invoice invoice = summary
                                                .Where(s => s.Details.ToList().Exists(d => d.Data.ToList().Exists(dt => dt.Key == "tblSaleMovementAudit" && dt.Value.Contains(saleMovementAudit.MovementId))))
                                                .FirstOrDefault();

                            if (invoice != null && isExtract)
                            {
                                var nonTaxableItems = invoice.Details.ToList()
                                    .Where(d => d.Data.ToList().Exists(dt => dt.Key == "tblSaleMovementAudit" && dt.Value.Contains(saleMovementAudit.MovementId))).ToList();

                                saleMovementAudit.FIAccRef = nonTaxableItems != null && !string.IsNullOrEmpty(nonTaxableItems.FirstOrDefault().AccountReference) ? nonTaxableItems.FirstOrDefault().AccountReference : string.Empty;
                                saleMovementAudit.FIDate = DateTime.Now;
                                saleMovementAudit.FIExtractedInvoiceNumber = invoice.Number;

                                foreach (var dtl in nonTaxableItems)
                                {
                                    //check for not duplicate entry
                                    if (!lstMovementAudits.Exists(e => e.SaleDetailsId == saleMovementAudit.SaleDetailsId && e.FIExtractedInvoiceNumber == invoice.Number && e.TransType == dtl.Name && e.TransAmount == dtl.UnitPrice))
                                    {
                                        SaleMovementAudits saleMovementAuditTemp = new SaleMovementAudits();
                                        saleMovementAuditTemp.SaleDetailsId = saleMovementAudit.SaleDetailsId;
                                        saleMovementAuditTemp.FIExtractedInvoiceNumber = invoice.Number;
                                        saleMovementAuditTemp.MovDate = invoice.DatedOn;
                                        saleMovementAuditTemp.FIAccRef = dtl.AccountReference;
                                        saleMovementAuditTemp.TransType = dtl.Name;
                                        saleMovementAuditTemp.TransAmount = dtl.UnitPrice;
                                        saleMovementAuditTemp.Gst = dtl.TaxPercentage;
                                        saleMovementAuditTemp.MovementEvent = "EXTRACT";
                                        saleMovementAuditTemp.XeroCarrierExtracted = extractStatus;
                                        saleMovementAuditTemp.FIDate = DateTime.Now;
                                        saleMovementAuditTemp.BranchName = invoice.Branch.Name;
                                        saleMovementAuditTemp.BranchCode = invoice.Branch.Code;
                                        saleMovementAuditTemp.FIContact = invoice.Contact != null ? invoice.Contact.Name : string.Empty;
                                        saleMovementAuditTemp.Invoice = saleMovementAudit.Invoice;
                                        saleMovementAuditTemp.Carrier = saleMovementAudit.Carrier;
                                        saleMovementAuditTemp.FIPurchasePrice = dtl.PurchasePrice;
                                        Context.GetTable(saleMovementAuditTemp.GetType()).InsertOnSubmit(saleMovementAuditTemp);

                                        lstMovementAudits.Add(saleMovementAuditTemp);
                                    }
                                }
                            }

                        }

                        try
                        {
                            Context.SubmitChanges();
                        }
                        catch (Exception e)
                        {
                            throw new Exception(e.Message + " saleMovementAuditData.Count < 1000 ");
                        }
                    }
                }
                // After this commit, MarkSaleAdjustmentsForPayments runs on the same context
                // outside the transaction. Its changes are saved separately, and a failure there
                // leaves the changes made here already committed.
                transaction.Complete();
            }
            //update existing SaleADJSE sale and gst(payment discount) to new one from old when fixed, also update rest of adjustments
            MarkSaleAdjustmentsForPayments();

            // Same logging rule as UpdateExtractStatus: it runs only with isOnlyUpdateStatus set
            // and a user given.
            if (isOnlyUpdateStatus
                 && currentUser != null)
            {
                LogUpdateStatus(summary.ToList(), status, currentUser, FIType);
            }
        }

        /// <summary>
        /// Links payments to sale adjustment movements. Each payment selected with extract status
        /// -1 is paired, by matching Invoice and equal amount, with adjustment movements that are
        /// not extract logs and have adjustment extract status 0. The payment then receives that
        /// movement's FIExtractedInvoiceNumber as SaleAdjInvoice. It is public, so callers can run
        /// it on its own, and it submits any pending change on the shared context even when nothing
        /// matched.
        /// </summary>
        public void MarkSaleAdjustmentsForPayments()
        {
            //get all saleadjustments not fixed for existing payments and update those payments with valid gl ID
            int ExtractStatusIsAll = -1;
            // Passed as the adjustment extract status filter; only movements whose status equals
            // this value are candidates.
            int ADJExtractStatus = 0;
            var paymentsExt = SalePayRepository.SelectAll(SalePayPredicate.ExtractStatusIs(ExtractStatusIsAll));
            var movemenetsADJ = SaleMovementAuditRepository.SelectAll(SaleMovementAuditsPredicate.IsSaleAdjustment(true), SaleMovementAuditsPredicate.IsNotExtractLog(),SaleMovementAuditsPredicate.SaleAdjustmentExtractStatusIs(ADJExtractStatus));
            if (paymentsExt != null && movemenetsADJ != null)
            {
                // Inner join on Invoice, kept only where the payment amount equals the movement's
                // TransAmount. For example, a payment of 50 on invoice A pairs with an adjustment
                // of 50 on A but not with one of 45. A payment that matches two movements appears
                // twice.
                var paymentVSMovements = paymentsExt.Join(movemenetsADJ, p => p.Invoice, m => m.Invoice, (p, m) => new { p, m })
                                                    .Where(a => a.p.PayAmt == a.m.TransAmount.Value)
                                                    .Select(a => new { paymentID = a.p.Id, SaleAdjInvoice = a.m.FIExtractedInvoiceNumber })
                                                    .ToList();
                // When one payment appears in several pairs, each assignment overwrites the one
                // before, so the last pair in the list sets SaleAdjInvoice.
                foreach (var paymentToUpdate in paymentVSMovements)
                {
                    // Looks the payment up again by Id in paymentsExt, so the change is made on
                    // that entity.
                    SalePay payment = paymentsExt.Where(p => p.Id == paymentToUpdate.paymentID).FirstOrDefault();
                    if (payment != null)
                    {
                        payment.SaleAdjInvoice = paymentToUpdate.SaleAdjInvoice;
                    }
                }
            }
            // Called unconditionally, so it also saves any other change pending on the shared
            // context.
            Context.SubmitChanges();
        }

        /// <summary>
        /// Writes one audit entry per invoice through Log, with action UpdateSalesInvoiceStatus, an
        /// empty reason and a detail string built for each invoice.
        /// </summary>
        public void LogUpdateStatus(List<Invoice> invoices, ExtractStatus status, User currentUser, string FIType)
        {
            if (invoices == null || invoices.Count() == 0)
                return;

            LogAction action = LogAction.UpdateSalesInvoiceStatus;

            string reason = string.Empty;
            string details = string.Empty;
            // The screen name is the FIType prefix followed by " UPDATE STATUS". With the default
            // empty FIType it begins with a space.
            string screenName = string.Format("{0} UPDATE STATUS", FIType);

            foreach (var invoice in invoices)
            {
                details = CreateLogDetail(invoice, status);
                reason = string.Empty;

                Log(action, screenName, details, currentUser, reason);
            }
        }

        /// <summary>
        /// Builds the detail text for one invoice from its number, its date formatted with
        /// logDateFormat, the contact name (empty when there is no contact), the total and the
        /// status enum name.
        /// </summary>
        private string CreateLogDetail(Invoice invoice, ExtractStatus status)
        {
            decimal total = invoice.Total;
            string contactName = string.Empty;

            if (invoice.Contact != null)
                contactName = invoice.Contact.Name;

            string details = string.Format("Invoice#:{0}; Date:{1}; ContactName:{2}; Total:{3}; Status:{4}",
                                        invoice.Number, invoice.DatedOn.ToString(logDateFormat), contactName, total, status);

            return details;
        }

        /// <summary>
        /// Creates a fresh Auditor for each entry and passes the values on. Note that the argument
        /// order changes, with reason coming before currentUser.
        /// </summary>
        private static void Log(LogAction action, string screenName, string details,
            User currentUser, string reason = "")
        {
            Auditor auditor = new Auditor();
            auditor.Log(action, screenName, details, reason, currentUser);
        }
    }
}
