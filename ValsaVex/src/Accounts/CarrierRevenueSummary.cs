/*
 * Builds carrier revenue summary invoices from sale invoices and writes the extract result back to
 * the sale records behind them. BuildSummary groups the invoices by date and branch, then by
 * carrier account name. It copies each group's detail Data onto the summary and replaces the
 * details with Bonus, Commission, Rebate and other remuneration lines for each account reference
 * and tax rate. UpdateExtractStatus reads the sale detail and movement audit ids kept in the
 * summaries' Data and loads those records under a no-lock transaction. It then sets their status
 * inside a TransactionScope and, on extraction, stamps accounting fields and queues new EXTRACT
 * audit rows, submitting everything in one call.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;

using ValsaVex.Linq;
using ValsaVex.Maintenance;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using ValsaVex.Security;

#endregion

namespace ValsaVex.Accounts
{
    /// <summary>
    /// Inherits SaleSummary, overrides its UpdateExtractStatus and uses its repositories, Context
    /// and LogUpdateStatus.
    /// </summary>
    public class CarrierRevenueSummary : SaleSummary
    {
        #region Data Members

        /// <summary>
        /// Source sale invoices for ToList; set only by the list-taking constructor and read by
        /// BuildSummary.
        /// </summary>
        private IList<Invoice> _invoices;

        #endregion

        /// <summary>
        /// Leaves _invoices unset, so an instance built this way is suited to UpdateExtractStatus,
        /// which works on the summary it is given, rather than to ToList.
        /// </summary>
        public CarrierRevenueSummary()
        {

        }

        public CarrierRevenueSummary(IList<Invoice> invoices)
        {
            // Rejecting a null list here lets BuildSummary read Count with no null check.
            invoices.ThrowIfNull("invoices");

            _invoices = invoices;
        }

        #region Methods

        /// <summary>
        /// Build Carrier Revenue list and return it. This method should be called when user wants to extract.
        /// </summary>
        public IList<Invoice> ToList()
        {
            // Passes a null status, so GroupByCarrierAccountName gets no status filter.
            return BuildSummary();
        }

        /// <summary>
        /// Build Carrier Revenue list for the given extract status and return it.
        /// </summary>
        public IList<Invoice> ToList(ExtractStatus status)
        {
            // The status reaches only the carrier account grouping; the date and branch grouping
            // inside BuildSummary always receives Awaiting.
            return BuildSummary(status);
        }

        /// <summary>
        /// The method updates the extract status of the records behind the given summary invoices.
        /// It opens a no-lock transaction and selects the ids stored in the "Data" member of the invoices.
        /// Based on these ids, (if exists) it selects:
        /// a. Sale Details
        /// b. Sale Movement Audit
        /// If sale details exist, it loops through the instance and start finding invoice which contains sale
        /// detail code within its "Data" member. As it contains relevant instances, it updates other members
        /// e.g. FIAccRef at the same time. 
        /// If sale movement audit exist, it loops through the instance and start finding invoice which contains audit
        /// movement id within its "Data" member. As it contains relevant instances, it updates other members
        /// e.g. FIAccRef at the same time.
        /// </summary>        
        /// <param name="summary">Summary invoices to update.</param>
        /// <param name="status">The status want to update.</param>
        public override void UpdateExtractStatus(IList<Invoice> summary, ExtractStatus status, bool isOnlyUpdateStatus = false, User currentUser = null, string FIType = "")
        {
            #region Initialize Variables
            
            // A null or empty summary returns before any query, write or log entry, even when
            // isOnlyUpdateStatus is set.
            if (summary == null || summary.Count() == 0)
            {
                return;
            }

            // The status is stored on the records as its integer value.
            int extractStatus = (int)status;
            // Only Extracted sets IsCarrierExtracted to true and turns on the stamping and audit
            // row creation below; any other status only overwrites the status fields.
            bool needToBeExtract = (status == ExtractStatus.Extracted);

            // These table names select which ids GetTableIds pulls out of each summary's Data.
            string saleDetailTableName = typeof(SaleDetails).GetTableName();
            string saleMovementAuditTableName = typeof(SaleMovementAudits).GetTableName();

            List<SaleDetails> saledetails = new List<SaleDetails>();
            List<SaleMovementAudits> moveaudits = new List<SaleMovementAudits>();
            
            #endregion

            // All reads finish and this no-lock transaction is disposed before the writing
            // TransactionScope opens.
            using (DataManager.CreateNoLockTransaction())
            {                
                //Get Detail IDs                
                //Select Distinct Ids from Invoice Data
                //Using LINQ ToList() on array execute to list db-query at once
                List<int> saleDetailIds = summary.Select(InvoiceFunc.GetData())
                    .SelectMany(EntityDataFunc.GetTableIds(saleDetailTableName))
                    .Distinct()
                    .ToList();

                //Select SaleDetail Records based on ids                
                if (saleDetailIds != null && saleDetailIds.Count > 0)
                {
                    // Id lists longer than 2000 are split by PartitionToSize(2000), and each chunk
                    // is queried separately, with its results appended to saledetails.
                    if (saleDetailIds.Count > 2000)
                    {
                        foreach (List<int> chunk in saleDetailIds.PartitionToSize(2000))
                        {
                            saledetails.AddRange(SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(chunk)));
                        }
                    }
                    else
                    {
                        // In the single-query case the empty list is replaced outright rather than
                        // appended to.
                        saledetails = SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(saleDetailIds)).ToList();
                    }
                }

                //Get Detail IDs
                List<int> moveAuditIds = summary.Select(InvoiceFunc.GetData())
                    .SelectMany(EntityDataFunc.GetTableIds(saleMovementAuditTableName))
                    .Distinct()
                    .ToList();

                //Select SaleMovementAudits Records based on ids
                if (moveAuditIds != null && moveAuditIds.Count > 0)
                {
                    // Uses the same 2000-id chunking as the sale detail query above.
                    if (moveAuditIds.Count > 2000)
                    {
                        foreach (List<int> chunk in moveAuditIds.PartitionToSize(2000))
                        {
                            moveaudits.AddRange(SaleMovementAuditRepository.SelectAll(
                                                    SaleMovementAuditsPredicate.IdsAre(chunk)));
                        }
                    }
                    else
                    {
                        moveaudits = SaleMovementAuditRepository.SelectAll(
                                            SaleMovementAuditsPredicate.IdsAre(moveAuditIds)).ToList();
                    }
                }
            }

            // Updates and inserts from both loops commit together only when SubmitChanges succeeds
            // and Complete is reached; an exception before then disposes the scope without
            // completing it.
            using (TransactionScope ts = new TransactionScope())
            {
                //Update SaleDetails Records
                if (saledetails != null && saledetails.Count > 0)
                {
                    // Status fields are set on every loaded sale detail, including any that no
                    // summary line matches below.
                    foreach (SaleDetails saledetail in saledetails)
                    {
                        saledetail.IsCarrierExtracted = needToBeExtract;
                        saledetail.CarrierExtractStatus = extractStatus;

                        //Fetch Invoice from its "Data"
                        Invoice fisummary = summary.FirstOrDefault(s => s.Details.ToList().Exists(d =>
                                                d.Data.ToList().Exists(dt => dt.Key == "SaleDetails" && dt.Value.Contains(saledetail.Code))));

                        // With no matching summary, or a status other than Extracted, only the two
                        // status fields change for this record.
                        if (fisummary != null && needToBeExtract)
                        {
                            // Collects every line of that summary tied to this sale detail; one
                            // sale detail can feed several lines, such as Commission and Rebate.
                            List<InvoiceDetail> fet = fisummary.Details.ToList().Where(d => d.Data.ToList().Exists(
                                                        dt => dt.Key == "SaleDetails" && dt.Value.Contains(saledetail.Code)))
                                                                                .ToList();
                            InvoiceDetail fit = fet.FirstOrDefault();
                            // Takes the account reference of the first matching line, or an empty
                            // string when there is no line or its reference is blank.
                            saledetail.FIAccRef = fit != null && !string.IsNullOrEmpty(fit.AccountReference) ? fit.AccountReference
                                                : string.Empty;

                            saledetail.FIDate = DateTime.Now;

                            saledetail.FIExtractedCarrierRevInvoiceNumber = fisummary.Number;

                            //Add New SaleMovementAudits for Each FetchType for SaleDetail
                            foreach (InvoiceDetail fidtl in fet)
                            {
                                SaleMovementAudits fmove = new SaleMovementAudits();

                                fmove.SaleDetailsId = saledetail.Code;

                                fmove.FIExtractedInvoiceNumber = fisummary.Number;
                                fmove.MovDate = fisummary.DatedOn;
                                fmove.FIAccRef = fidtl.AccountReference;
                                fmove.TransType = fidtl.Name;
                                fmove.TransAmount = fidtl.UnitPrice;
                                fmove.Gst = fidtl.TaxPercentage;
                                fmove.MovementEvent = "EXTRACT";
                                fmove.XeroCarrierExtracted = extractStatus;
                                fmove.FIDate = DateTime.Now;
                                fmove.BranchName = fisummary.Branch.Name;
                                fmove.BranchCode = fisummary.Branch.Code;
                                fmove.FIContact = fisummary.Contact.Name;

                                fmove.Invoice = saledetail.Invoice;
                                fmove.Carrier = saledetail.Carrier;

                                fmove.FIPurchasePrice = fidtl.ExTaxPurchasePrice;

                                // Only queued here; the insert happens at the single SubmitChanges
                                // call below.
                                Context.GetTable(fmove.GetType()).InsertOnSubmit(fmove);
                            }
                        }
                    }
                }

                //Update SaleMovementAudit Records
                if (moveaudits != null && moveaudits.Count > 0)
                {
                    // Holds the rows created in this loop so that audits sharing a SaleDetailsId
                    // do not queue the same row twice.
                    List<SaleMovementAudits> fmoves = new List<SaleMovementAudits>();

                    foreach (SaleMovementAudits saleMovementAudit in moveaudits)
                    {
                        // The status is set on every loaded audit, whether or not a summary
                        // matches it.
                        saleMovementAudit.XeroCarrierExtracted = extractStatus;

                        //Fetch Invoice from its "Data"
                        Invoice invoice = summary.FirstOrDefault(s => s.Details.ToList().Exists(d =>
                                                d.Data.ToList().Exists(dt => dt.Key == "tblSaleMovementAudit" &&
                                                    dt.Value.Contains(saleMovementAudit.MovementId))));

                        if (invoice != null && needToBeExtract)
                        {
                            List<InvoiceDetail> details = invoice.Details.ToList().Where(d => d.Data.ToList().Exists(
                                                                dt => dt.Key == "tblSaleMovementAudit" &&
                                                                    dt.Value.Contains(saleMovementAudit.MovementId))).ToList();

                            InvoiceDetail invoiceDetail = details.FirstOrDefault();
                            saleMovementAudit.FIAccRef = details != null && !string.IsNullOrEmpty(invoiceDetail.AccountReference)
                                                        ? invoiceDetail.AccountReference : string.Empty;

                            saleMovementAudit.FIDate = DateTime.Now;

                            saleMovementAudit.FIExtractedInvoiceNumber = invoice.Number;

                            //Add New SaleMovementAudits for Each FetchType
                            foreach (InvoiceDetail dtl in details)
                            {
                                // Skips the line when a queued row already has the same
                                // SaleDetailsId, invoice number, line name and unit price. For
                                // example, two audits for sale detail 7 that both match summary
                                // invoice 100's Commission line of 50 produce one row. Only rows
                                // in fmoves are compared, not rows queued by the sale detail loop.
                                bool exists = fmoves.Exists(e => e.SaleDetailsId == saleMovementAudit.SaleDetailsId &&
                                                                 e.FIExtractedInvoiceNumber == invoice.Number &&
                                                                 e.TransType == dtl.Name && e.TransAmount == dtl.UnitPrice);
                                if (!exists)
                                {
                                    SaleMovementAudits fmove = new SaleMovementAudits();

                                    fmove.SaleDetailsId = saleMovementAudit.SaleDetailsId;

                                    fmove.FIExtractedInvoiceNumber = invoice.Number;
                                    fmove.MovDate = invoice.DatedOn;
                                    fmove.FIAccRef = dtl.AccountReference;
                                    fmove.TransType = dtl.Name;
                                    fmove.TransAmount = dtl.UnitPrice;
                                    fmove.Gst = dtl.TaxPercentage;
                                    fmove.MovementEvent = "EXTRACT";
                                    fmove.XeroCarrierExtracted = extractStatus;
                                    fmove.FIDate = DateTime.Now;
                                    fmove.BranchName = invoice.Branch.Name;
                                    fmove.BranchCode = invoice.Branch.Code;
                                    fmove.FIContact = invoice.Contact.Name;

                                    fmove.Invoice = saleMovementAudit.Invoice;
                                    fmove.Carrier = saleMovementAudit.Carrier;

                                    fmove.FIPurchasePrice = dtl.PurchasePrice;

                                    Context.GetTable(fmove.GetType()).InsertOnSubmit(fmove);

                                    fmoves.Add(fmove);
                                }
                            }
                        }
                    }
                }

                // Sends all status changes and queued inserts from both loops in one submission
                // before the scope is completed.
                Context.SubmitChanges();
                ts.Complete();
            }

            // The log is written only after the commit, and only when the caller asks for a
            // status-only update and supplies a user.
            if (isOnlyUpdateStatus && currentUser != null)
            {
                LogUpdateStatus(summary.ToList(), status, currentUser, FIType);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Builds the summary invoices from _invoices, with an optional status passed to the
        /// carrier account grouping.
        /// </summary>
        private IList<Invoice> BuildSummary(ExtractStatus? status = null)
        {
            // An empty source list returns an empty result without calling the grouping helpers.
            if (_invoices.Count == 0)
            {
                return new List<Invoice>();
            }

            // The date and branch grouping runs first with no detail grouping function and the
            // Awaiting status; its result is then grouped by carrier account name.
            IList<Invoice> groups = SummaryHelper.GroupByCarrierAccountName(SummaryHelper.GroupByDateAndBranch(_invoices,
                                                                        null, ExtractStatus.Awaiting),
                                                                        status);

            if (groups.Count == 0)
            {
                return new List<Invoice>();
            }

            List<Invoice> batches = new List<Invoice>();

            for (int i = 0, j = groups.Count; i < j; i++)
            {
                Invoice summary = groups[i];

                // The detail Data is copied onto the summary before the details are replaced, so
                // the record ids that UpdateExtractStatus reads from invoice Data stay on the
                // summary.
                summary.Data.AddRange(summary.Details.SelectMany(d => d.Data).ToList());
                // Replaces each sale line with remuneration lines totalled by account reference
                // and tax rate.
                summary.Details = CreateCarrierRevenueInvoiceDetails(summary.Details);

                // A summary whose remuneration totals are all zero ends up with no details and is
                // left out of the result.
                if (summary.Details != null && summary.Details.Count > 0)
                {
                    batches.Add(summary);
                }
            }
            
            return batches;
        }

        /// <summary>
        /// Turns phone plan sale details into carrier revenue lines: one Bonus, Commission and
        /// Rebate line for each account reference and tax group with a nonzero total, plus the
        /// named other remunerations.
        /// </summary>
        private IList<InvoiceDetail> CreateCarrierRevenueInvoiceDetails(IEnumerable<InvoiceDetail> invoiceDetails)
        {
            List<InvoiceDetail> entities = new List<InvoiceDetail>();//Get Carrier Revenue Invoice Details list

            // Every detail's Item is cast to PhonePlanSale. The key uses the product category's
            // account reference when it is set, otherwise the plan carrier's, together with the
            // tax percentage. For example, two 10% sales, one whose category reference is set and
            // one falling back to the carrier's, form two groups.
            var groups = invoiceDetails.GroupBy(d => new
                                        {
                                            AccountReference = ((PhonePlanSale)d.Item).Item != null
                                                            && ((PhonePlanSale)d.Item).Item.Product != null
                                                            && ((PhonePlanSale)d.Item).Item.Product.Category != null
                                                            && !((PhonePlanSale)d.Item).Item.Product.Category.AccountReference.IsNullOrEmpty()
                                                            ? ((PhonePlanSale)d.Item).Item.Product.Category.AccountReference
                                                            : ((PhonePlanSale)d.Item).PhonePlan.Carrier.AccountReference,
                                            d.TaxPercentage
                                        })
                                        .Select(g => new
                                        {
                                            AccountRef = g.Key.AccountReference,
                                            g.Key.TaxPercentage,
                                            Bonus = g.Sum(InvoiceDetailFunc.GetPhonePlanSaleBonus),
                                            Commission = g.Sum(d => ((PhonePlanSale)d.Item).PhonePlan.Renumeration.Commission),
                                            Rebate = g.Sum(d => ((PhonePlanSale)d.Item).PhonePlan.Renumeration.Rebate),
                                            Others = g.SelectMany(d => ((PhonePlanSale)d.Item).PhonePlan.Renumeration.Others).ToList(),
                                            CreateDate = g.Max(d => d.CreateDate),
                                            Data = EntityData.Parse(g.SelectMany(d => d.Data.ToList()))
                                        })
                                        .ToList();

            //none have Renumerations should return blank list
            if (groups.Count == 0)
            {
                return entities;
            }

            foreach (var group in groups)
            {
                decimal tax = group.TaxPercentage;
                string accountref = group.AccountRef;
                DateTime? createdate = group.CreateDate;
                EntityData data = group.Data;

                // A zero total produces no line; each line is one unit priced at the group's
                // total.
                if (group.Bonus != decimal.Zero)
                {
                    // All lines from one group share the same merged EntityData instance.
                    InvoiceDetail bonus = new InvoiceDetail("Bonus", group.Bonus, 1, tax)
                                            {
                                                AccountReference = accountref,
                                                CreateDate = createdate,
                                                Data = data
                                            };

                    entities.Add(bonus);
                }

                if (group.Commission != decimal.Zero)
                {
                    InvoiceDetail comm = new InvoiceDetail("Commission", group.Commission, 1, tax)
                                            {
                                                AccountReference = accountref,
                                                CreateDate = createdate,
                                                Data = data
                                            };

                    entities.Add(comm);
                }

                if (group.Rebate != decimal.Zero)
                {
                    InvoiceDetail rebate = new InvoiceDetail("Rebate", group.Rebate, 1, tax)
                                            {
                                                AccountReference = accountref,
                                                CreateDate = createdate,
                                                Data = data
                                            };

                    entities.Add(rebate);
                }

                // Adds a line for each named other remuneration in the group whose total is not
                // zero.
                IList<InvoiceDetail> others = GroupOtherRemsByName(group.Others, accountref, tax, createdate, data);

                if (others != null)
                {
                    entities.AddRange(others);
                }
            }

            return entities;
        }

        /// <summary>
        /// Totals other remunerations by name and returns one line for each nonzero total, tagged
        /// with the given account reference, tax, date and data.
        /// </summary>
        private IList<InvoiceDetail> GroupOtherRemsByName(IList<OtherRenumeration> renumerations, string accountRefName = "",
            decimal taxPercentage = 0, DateTime? createDate = null, EntityData data = null)
        {
            // A null list throws; an empty list returns an empty result.
            renumerations.ThrowIfNull("renumerations");

            List<InvoiceDetail> details = new List<InvoiceDetail>();

            if (renumerations.Count == 0)
            {
                return details;
            }

            // Amounts with the same Name are added, so 20 and -20 under one name total 0 and are
            // skipped below.
            List<OtherRenumeration> others = renumerations.GroupBy(d => d.Name)
                                        .Select(g => new OtherRenumeration
                                        {
                                            Name = g.Key,
                                            Amount = g.Sum(d => d.Amount)
                                        })
                                        .ToList();

            for (int i = 0, j = others.Count; i < j; i++)
            {
                OtherRenumeration others1 = others[i];

                if (others1.Amount == decimal.Zero)
                    continue;

                // The constructor receives zero tax, and the initializer then sets TaxPercentage
                // to the group's rate.
                InvoiceDetail invoiceDtl = new InvoiceDetail(others1.Name, others1.Amount, 1, decimal.Zero)
                                            {
                                                TaxPercentage = taxPercentage,
                                                AccountReference = accountRefName,
                                                CreateDate = createDate,
                                                Data = data
                                            };

                details.Add(invoiceDtl);
            }

            return details;
        }

        #endregion
    }
}
