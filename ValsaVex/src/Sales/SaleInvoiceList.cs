/*
 * Builds sales invoices for the branches of an accounting group over a date range and extract
 * status. It reads sale control, sale detail, sale payment, pay type and sale movement audit rows
 * and turns them into Invoice objects. Each public query first resolves the group name to branch
 * names through BranchList. It then collects invoice numbers or audit rows inside a no-lock
 * transaction, fetches the matching rows in chunks of MAX_CONDITION keys and merges them in
 * BuildInvoicesFromData. Audit-based queries then overwrite amounts or lines from the audits, and
 * related branch, customer, product or carrier data is loaded after the transaction ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;
using ValsaVex.Sales.Data;
using System.Data.Linq;

namespace ValsaVex.Sales
{

    public partial class SaleInvoiceList
    {
        /// <summary>
        /// Largest number of keys put into one query by the chunked fetch methods. For example,
        /// 5000 keys are fetched in three queries of 2098, 2098 and 804 keys.
        /// </summary>
        private const int MAX_CONDITION = 2098;

        /// <summary>
        /// Shared by every repository below; it is created on first use through Context.
        /// </summary>
        private DataContext _context;
        private DbRepository<SaleControl> _saleControlRepository;
        private DbRepository<SaleDetails> _saleDetailRepository;
        private DbRepository<SalePay> _salePayRepository;
        private DbRepository<PayTypes> _payTypeRepository;
        private DbRepository<SaleMovementAudits> _saleMovementAuditRepository;

        /// <summary>
        /// Creates the client data context on first read. A value set here is used by repositories
        /// created afterwards, but a repository already built keeps the context it was constructed
        /// with.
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
        /// Like the other repository properties, this is built once on first access and bound to
        /// whatever Context returns at that moment.
        /// </summary>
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

        private DbRepository<SalePay> SalePayRepository
        {
            get
            {
                if (_salePayRepository == null)
                {
                    _salePayRepository = new DbRepository<SalePay>(Context);
                }
                return _salePayRepository;
            }
        }

        private DbRepository<PayTypes> PayTypeRepository
        {
            get
            {
                if (_payTypeRepository == null)
                {
                    _payTypeRepository = new DbRepository<PayTypes>(Context);
                }
                return _payTypeRepository;
            }
        }

        private DbRepository<SaleMovementAudits> SaleMovementAuditRepository
        {
            get
            {
                if (_saleMovementAuditRepository == null)
                {
                    _saleMovementAuditRepository = new DbRepository<SaleMovementAudits>(Context);
                }
                return _saleMovementAuditRepository;
            }
        }

        /// <summary>
        /// Returns the distinct invoice numbers of the group's sales dated within the range. If the
        /// group has no branches, it returns an empty list without querying sales.
        /// </summary>
        public IList<int> GetAccountingGroupInvoiceNumbers(string groupName, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            // The name is checked before the range, so a call with both a bad name and a bad range
            // fails on the name.
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            // Equal start and end dates pass; only an end earlier than the start is rejected.
            if (endDate < startDate)
            {
                throw new ArgumentException("invalid date range");
            }

            var branchList = new BranchList();
            // The branch list is the only link between the group name and sales rows; every later
            // query filters by these names.
            var branchNames = branchList.GetBranchNamesByAccountingGroupName(groupName);
            if (branchNames.IsNullOrEmpty())
            {
                return new List<int>();
            }

            return GetBranchesInvoiceNumbers(branchNames, startDate, endDate, extractStatus);
        }

        /// <summary>
        /// Same as GetAccountingGroupInvoiceNumbers, except invoices are picked by payments made in
        /// the range and the payment extract status, not by sale date.
        /// </summary>
        public IList<int> GetAccountingGroupInvoiceNumbersPaidBetween(string groupName, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            if (endDate < startDate)
            {
                throw new ArgumentException("invalid date range");
            }

            var branchList = new BranchList();
            var branchNames = branchList.GetBranchNamesByAccountingGroupName(groupName);
            if (branchNames.IsNullOrEmpty())
            {
                return new List<int>();
            }

            return GetBranchesInvoiceNumbersPaidBetween(branchNames, startDate, endDate, extractStatus);
        }

        /// <summary>
        /// Builds full invoices, with details, payments and related data, for the sales dated in
        /// the range. The early branch check returns an empty list before the number query and
        /// BuildInvoicesByInvoiceNumbers run.
        /// </summary>
        public IList<Invoice> GetAccountingGroupInvoices(string groupName, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            if (endDate < startDate)
            {
                throw new ArgumentException("invalid date range");
            }

            var branchList = new BranchList();
            var branchNames = branchList.GetBranchNamesByAccountingGroupName(groupName);
            if (branchNames.IsNullOrEmpty())
            {
                return new List<Invoice>();
            }

            // This call validates the arguments and resolves the branches again before querying
            // sale control rows.
            var invoiceNumbers = GetAccountingGroupInvoiceNumbers(groupName, startDate, endDate, extractStatus);
            if (invoiceNumbers == null || invoiceNumbers.Count == 0)
            {
                return new List<Invoice>();
            }

            return BuildInvoicesByInvoiceNumbers(invoiceNumbers);
        }

        /// <summary>
        /// Payment-date counterpart of GetAccountingGroupInvoices. An invoice is included when any
        /// of its payments falls in the range, and it is then built with all of its details and
        /// payments.
        /// </summary>
        public IList<Invoice> GetAccountingGroupInvoicesPaidBetween(string groupName, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            if (endDate < startDate)
            {
                throw new ArgumentException("invalid date range");
            }

            var branchList = new BranchList();
            var branchNames = branchList.GetBranchNamesByAccountingGroupName(groupName);
            if (branchNames.IsNullOrEmpty())
            {
                return new List<Invoice>();
            }

            var invoiceNumbers = GetAccountingGroupInvoiceNumbersPaidBetween(groupName, startDate, endDate, extractStatus);
            if (invoiceNumbers == null || invoiceNumbers.Count == 0)
            {
                return new List<Invoice>();
            }

            return BuildInvoicesByInvoiceNumbers(invoiceNumbers);
        }

        /// <summary>
        /// Builds invoices from carrier movement audits that are not sale adjustments and are not
        /// extract log entries, with the given extract status. The audit query has no branch
        /// filter; invoices outside the group are dropped later in memory, and their audits are
        /// then skipped during collation.
        /// </summary>
        public IList<Invoice> GetAccountingGroupCarrierRevenueAdjustmentInvoices(string groupName, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            if (endDate < startDate)
            {
                throw new ArgumentException("invalid date range");
            }

            var branchList = new BranchList();
            var branchNames = branchList.GetBranchNamesByAccountingGroupName(groupName);
            if (branchNames.IsNullOrEmpty())
            {
                return new List<Invoice>();
            }
            IList<Invoice> invoices = new List<Invoice>();

            // All reads share this no-lock transaction; customer and carrier loading runs after it
            // is disposed.
            using (DataManager.CreateNoLockTransaction())
            {
                var saleMovementAudits = SaleMovementAuditRepository.SelectAll(
                    SaleMovementAuditsPredicate.DateBetween(startDate, endDate),
                    SaleMovementAuditsPredicate.ExtractStatusIs((int)extractStatus),
                    SaleMovementAuditsPredicate.IsNotExtractLog(),
                    SaleMovementAuditsPredicate.IsSaleAdjustment(false));
                if (saleMovementAudits == null || saleMovementAudits.Count == 0)
                {
                    return invoices;
                }

                // Audits can repeat an invoice or a detail, so numbers and ids are de-duplicated
                // before the chunked lookups.
                var invoiceNumbers = saleMovementAudits.Select(SaleMovementAuditsSelector.GetInvoice).Distinct().ToList();
                var invoiceData = GetSaleControlDataByInvoiceNumbers(invoiceNumbers);
                if (invoiceData.Count == 0)
                {
                    return invoices;
                }

                // Only the sale detail lines named by the audits are loaded, not every line of
                // each invoice.
                var ids = saleMovementAudits.Select(SaleMovementAuditsSelector.GetSaleDetailId).Distinct().ToList();
                var saleDetailData = GetSaleDetailDataByIds(ids);

                // This filters the fetched control rows by branch in memory. Details belonging to
                // invoices removed here find no entry in BuildInvoicesFromData's map and are
                // dropped.
                var saleControlData = invoiceData.Where(SaleControlPredicate.BranchNamesAre(branchNames).Compile()).ToList();

                // No payment rows are passed, so these invoices carry details only.
                invoices = BuildInvoicesFromData(saleControlData, saleDetailData);
                // missing some elements. collate them before return.
                invoices = CollateInvoicesWithSaleMovementAudits(invoices, saleMovementAudits);
            }

            // The extra loads run only when at least one invoice was built; customers are loaded
            // on the invoices and carriers on their flattened details.
            if (invoices != null && invoices.Count > 0)
            {
                var customerList = new ValsaVex.CardFile.CustomerList();
                customerList.LoadCustomer(invoices);

                var invoiceDetails = invoices.SelectMany(d => d.Details).ToList();
                var phoneCarrierList = new PhoneCarrierList();
                phoneCarrierList.LoadPhoneCarrier(invoiceDetails);
            }

            return invoices;
        }

        /// <summary>
        /// Selects sale detail lines whose carrier revenue was received within the range and whose
        /// received-revenue extract status matches. Those lines are then grouped into the group's
        /// invoices, without payments or audit collation.
        /// </summary>
        public IList<Invoice> GetAccountingGroupCarrierRevenueInvoicesPaidBetween(string groupName, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            if (endDate < startDate)
            {
                throw new ArgumentException("invalid date range");
            }

            var branchList = new BranchList();
            var branchNames = branchList.GetBranchNamesByAccountingGroupName(groupName);
            if (branchNames.IsNullOrEmpty())
            {
                return new List<Invoice>();
            }
            IList<Invoice> invoices = new List<Invoice>();

            using (DataManager.CreateNoLockTransaction())
            {
                var saleDetails = SaleDetailRepository.SelectAll(
                    SaleDetailsPredicate.RevenueReceivedBetween(startDate, endDate),
                    SaleDetailsPredicate.ReceivedRevenueExtractStatusIs((int)extractStatus));
                // No detail lines in the range means no invoice can qualify, so the method returns
                // before any sale control lookup.
                if (saleDetails == null || saleDetails.Count == 0)
                {
                    return new List<Invoice>();
                }

                // The compiled selector is applied to rows already in memory; distinct numbers
                // keep each invoice to one key in the chunked lookup.
                var invoiceNumbers = saleDetails.Select(SaleDetailsSelector.GetInvoiceNumber().Compile()).Distinct().ToList();
                // Here the branch filter is passed with the invoice numbers and applied to each
                // fetched chunk.
                var saleControlData = GetSaleControlDataByInvoiceNumbers(invoiceNumbers, SaleControlPredicate.BranchNamesAre(branchNames));
                if (saleControlData == null || saleControlData.Count == 0)
                {
                    return new List<Invoice>();
                }

                // need the full sale details
                invoices = BuildInvoicesFromData(saleControlData, saleDetails);
            }

            if (invoices != null && invoices.Count > 0)
            {
                var branchList2 = new BranchList();
                // Branch and carrier data are loaded on the invoices here, not on their details as
                // in the adjustment method.
                branchList2.LoadBranch(invoices);

                var phoneCarrierList = new PhoneCarrierList();
                phoneCarrierList.LoadPhoneCarrier(invoices);
            }

            return invoices;
        }

        /// <summary>
        /// Copies the extracted account reference from stored sale detail rows onto the carriers of
        /// the given invoice details. A detail is updated only if a row is found whose Code equals
        /// the detail Id, that row has a non-empty FIAccRef, and it has an FIDate value. Both
        /// AccountName and AccountReference of the carrier receive that same FIAccRef value. Null
        /// or empty input does nothing.
        /// </summary>
        public void SetExtractedAccountReferenceForCarrierAdjustments(List<InvoiceDetail> carrierMissingInvoiceDetails)
        {
            if (carrierMissingInvoiceDetails != null && carrierMissingInvoiceDetails.Count > 0)
            {
                var ids = carrierMissingInvoiceDetails.Select(d => d.Id).Distinct().ToList();
                if (ids != null && ids.Count > 0)
                {
                    // Rows are fetched by id in MAX_CONDITION chunks and then matched to the
                    // details in memory.
                    var saleDetailData = GetSaleDetailDataByIds(ids);
                    if (saleDetailData != null && saleDetailData.Count > 0)
                    {
                        foreach (var sd in carrierMissingInvoiceDetails)
                        {
                            // Linear search per detail; when several rows share a Code, the first
                            // one wins.
                            var sale = saleDetailData.Where(d => d.Code == sd.Id).FirstOrDefault();
                            if (sale != null && !string.IsNullOrEmpty(sale.FIAccRef))
                            {
                                if (sale.FIDate.HasValue)
                                {
                                    // Details without a phone carrier are skipped even when a
                                    // matching row exists.
                                    var phoneCarrier = InvoiceDetailFunc.GetPhoneCarrier(sd);
                                    if (phoneCarrier != null)
                                    {
                                        phoneCarrier.AccountName = sale.FIAccRef;
                                        phoneCarrier.AccountReference = sale.FIAccRef;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds invoices from movement audits flagged as sale adjustments, using the sale
        /// adjustment extract status. Flow and branch filtering match the carrier adjustment
        /// method, but collation replaces lines with rebuilt product lines and only customers are
        /// loaded.
        /// </summary>
        public IList<Invoice> GetAccountingGroupSaleAdjustmentInvoices(string groupName, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            if (endDate < startDate)
            {
                throw new ArgumentException("invalid date range");
            }
            var branchList = new BranchList();
            var branchNames = branchList.GetBranchNamesByAccountingGroupName(groupName);
            if (branchNames.IsNullOrEmpty())
            {
                return new List<Invoice>();
            }
            IList<Invoice> invoices = new List<Invoice>();

            using (DataManager.CreateNoLockTransaction())
            {
                var saleMovementAudits = SaleMovementAuditRepository.SelectAll(
                    SaleMovementAuditsPredicate.DateBetween(startDate, endDate),
                    SaleMovementAuditsPredicate.SaleAdjustmentExtractStatusIs((int)extractStatus),
                    SaleMovementAuditsPredicate.IsNotExtractLog(),
                    SaleMovementAuditsPredicate.IsSaleAdjustment(true));
                if (saleMovementAudits == null || saleMovementAudits.Count == 0)
                {
                    return invoices;
                }

                var invoiceNumbers = saleMovementAudits.Select(SaleMovementAuditsSelector.GetInvoice).Distinct().ToList();
                var invoiceData = GetSaleControlDataByInvoiceNumbers(invoiceNumbers);
                if (invoiceData.Count == 0)
                {
                    return invoices;
                }

                var ids = saleMovementAudits.Select(SaleMovementAuditsSelector.GetSaleDetailId).Distinct().ToList();
                var saleDetailData = GetSaleDetailDataByIds(ids);

                var saleControlData = invoiceData.Where(SaleControlPredicate.BranchNamesAre(branchNames).Compile()).ToList();

                // Details come from the audits' ids only and no payments are attached, before the
                // collation below rewrites them.
                invoices = BuildInvoicesFromData(saleControlData, saleDetailData);
                // missing some elements. collate them before return.
                invoices = CollateSaleAdjustmentInvoicesWithSaleMovementAudits(invoices, saleMovementAudits);
            }

            if (invoices != null && invoices.Count > 0)
            {
                var customerList = new ValsaVex.CardFile.CustomerList();
                customerList.LoadCustomer(invoices);
            }

            return invoices;
        }

        /// <summary>
        /// Returns each invoice once with its ordinary payments, followed by one invoice per sale
        /// adjustment payment. Invoices with no payments at all are left out. For example, invoice
        /// 100 with payment A (no SaleAdjInvoice) and payment B (SaleAdjInvoice "200") gives
        /// invoice 100 holding A, then a copy numbered "200" holding only B.
        /// </summary>
        public IList<Invoice> SplitInvoicesBasedOnSaleAdjPayments(IList<Invoice> salesPaymentInvoices)
        {
            List<Invoice> result = new List<Invoice>();
            // Each helper works on its own list from Clone, because GetNonSalesAdjPaymentInvoices
            // reassigns Payments on the invoices it receives.
            var nonSaleAdjpaymentInvoices = salesPaymentInvoices.ToList().Clone().ToList();
            var saleAdjpaymentInvoices = salesPaymentInvoices.ToList().Clone().ToList();
            var saleAdjpaymentInvoicesList = new List<Invoice>();
            var nonSaleAdjpaymentInvoicesList = new List<Invoice>();
            nonSaleAdjpaymentInvoicesList = GetNonSalesAdjPaymentInvoices(nonSaleAdjpaymentInvoices.ToList());
            saleAdjpaymentInvoicesList = GetSalesAdjPaymentInvoices(saleAdjpaymentInvoices.ToList());
            // Ordinary-payment invoices are added first, then the adjustment copies.
            result.AddRange(nonSaleAdjpaymentInvoicesList);
            result.AddRange(saleAdjpaymentInvoicesList);
            return result;
        }

        /// <summary>
        /// Makes one copy of the invoice, through Clone(true), for each payment with a non-empty
        /// SaleAdjInvoice. Each copy keeps only that payment and takes its SaleAdjInvoice as its
        /// Number.
        /// </summary>
        private List<Invoice> GetSalesAdjPaymentInvoices(List<Invoice> invoices)
        {
            List<Invoice> result = new List<Invoice>();
            foreach (var invoice in invoices)
            {
                // A null or empty Payments list gives null here, so that invoice contributes
                // nothing.
                var salesAdjPmt = invoice.Payments != null && invoice.Payments.Count > 0 ?
                              invoice.Payments.Where(p => !String.IsNullOrEmpty(p.SaleAdjInvoice)).ToList(): null;
                if (salesAdjPmt != null && salesAdjPmt.Count > 0)
                {
                    foreach (var spmt in salesAdjPmt)
                    {
                        var inv = (Invoice)invoice.Clone(true);
                        inv.Payments.Clear();
                        inv.Payments.Add(spmt);
                        inv.Number = spmt.SaleAdjInvoice;
                        result.Add(inv);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes the sale adjustment payments from each invoice in place. An invoice is kept only
        /// if it still has a payment afterwards, so an invoice whose payments are all adjustments
        /// is dropped.
        /// </summary>
        private List<Invoice> GetNonSalesAdjPaymentInvoices(List<Invoice> invoices)
        {
            List<Invoice> result = new List<Invoice>();
            foreach (var invoice in invoices)
            {
                var salesAdjPmt = invoice.Payments != null && invoice.Payments.Count > 0 ?
                                invoice.Payments.Where(p => !String.IsNullOrEmpty(p.SaleAdjInvoice)).ToList() : null;
                // A non-null filter result already implies Payments is non-empty, so this replaces
                // Payments exactly when the invoice had any payments.
                if (salesAdjPmt != null && invoice.Payments != null && invoice.Payments.Count > 0)
                {
                    invoice.Payments = invoice.Payments.Except(salesAdjPmt).ToList();
                }
                if (invoice.Payments != null && invoice.Payments.Count > 0)
                {
                    result.Add(invoice);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads control, detail and payment rows for the given numbers in one no-lock transaction
        /// and assembles complete invoices. It then loads branches and customers on the invoices,
        /// and products, categories, carriers and phones on all their details.
        /// </summary>
        private IList<Invoice> BuildInvoicesByInvoiceNumbers(IEnumerable<int> numbers)
        {
            // Count() enumerates the sequence; it is enumerated again by each chunked fetch below.
            if (numbers == null || numbers.Count() == 0)
            {
                return new List<Invoice>();
            }

            IList<Invoice> invoices = new List<Invoice>();

            using (DataManager.CreateNoLockTransaction())
            {
                var saleControlData = GetSaleControlDataByInvoiceNumbers(numbers);
                var saleDetailData = GetSaleDetailDataByInvoiceNumbers(numbers);
                var salePayData = GetSalePayDataByInvoiceNumbers(numbers);
                invoices = BuildInvoicesFromData(saleControlData, saleDetailData, salePayData);
            }

            if (invoices != null && invoices.Count > 0)
            {
                var branchList = new BranchList();
                branchList.LoadBranch(invoices);

                var customerList = new ValsaVex.CardFile.CustomerList();
                customerList.LoadCustomer(invoices);

                // Details from every invoice are flattened so each loader runs once for the whole
                // batch.
                var invoiceDetails = invoices.SelectMany(d => d.Details).ToList();

                var productList = new ValsaVex.Inventory.ProductList();
                productList.LoadProduct(invoiceDetails);

                var productCategoryList = new ValsaVex.Inventory.ProductCategoryList();
                productCategoryList.LoadCategory(invoiceDetails);

                var phoneCarrierList = new PhoneCarrierList();
                phoneCarrierList.LoadPhoneCarrier(invoiceDetails);

                PhTypeListExtensionMethods.LoadPhones(invoiceDetails);
            }

            return invoices;
        }
        /// <summary>
        /// Distinct invoice numbers of the branches' sales dated in the range (both days
        /// inclusive) whose sale extract status is extractStatus.
        /// </summary>
        private IList<int> GetBranchesInvoiceNumbers(IEnumerable<string> branchNames, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                // ToList runs the query before the using block ends, so the rows are read inside
                // the no-lock transaction.
                return SaleControlRepository.SelectAll(
                    SaleControlPredicate.BranchNamesAre(branchNames),
                    SaleControlPredicate.SaleBetween(startDate, endDate),
                    SaleControl.ExtractStatusIs((int)extractStatus))
                    .Select(SaleControl.GetInvoiceNumber().Compile()).Distinct().ToList();
            }
        }

        /// <summary>
        /// Distinct invoice numbers of the branches' payments made in the range (both days
        /// inclusive) whose payment extract status is extractStatus.
        /// </summary>
        private IList<int> GetBranchesInvoiceNumbersPaidBetween(IEnumerable<string> branchNames, DateTime startDate, DateTime endDate, ExtractStatus extractStatus)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                // Payments are matched by their own branch names and date, so one invoice with
                // several qualifying payments appears once after Distinct.
                return SalePayRepository.SelectAll(
                    SalePayPredicate.BranchNamesAre(branchNames),
                    SalePayPredicate.DateBetween(startDate, endDate),
                    SalePayPredicate.ExtractStatusIs((int)extractStatus))
                    .Select(d => d.Invoice).Distinct().ToList();
            }
        }

        /// <summary>
        /// Fetches sale control rows for the numbers in chunks of MAX_CONDITION keys, appending
        /// each chunk's rows in order. Extra predicates are applied in order to each chunk's rows
        /// after the query. An empty sequence returns an empty list without any query.
        /// </summary>
        private IList<SaleControl> GetSaleControlDataByInvoiceNumbers(IEnumerable<int> numbers, params Expression<Func<SaleControl, bool>>[] predicates)
        {
            List<SaleControl> result = new List<SaleControl>();
            int count = numbers.Count();
            if (count > 0)
            {
                // Integer division plus one gives the pass count; for 5000 numbers, 5000 / 2098 +
                // 1 = 3 passes, skipping 0, 2098 and 4196.
                int times = count / MAX_CONDITION + 1;
                for (int i = 0; i < times; i++)
                {
                    // get data for every MAX_CONDITION
                    int skiped = i * MAX_CONDITION;
                    if (skiped > count)
                    {
                        break;
                    }
                    // Skip and Take re-enumerate numbers on every pass, so a deferred sequence is
                    // evaluated once per chunk.
                    var sub = numbers.Skip(skiped).Take(MAX_CONDITION).ToList();
                    IList<SaleControl> temp = null;
                    // Extra predicates are applied in memory to each chunk's rows, so they add no
                    // query parameters.
                    if (predicates.Length > 0)
                    {
                        var lists = predicates.ToList();
                        temp = SaleControlRepository.SelectAll(SaleControlPredicate.InvoiceNumbersAre(sub));
                        foreach (var predicate in lists)
                        {
                            // Each predicate is compiled per chunk and narrows the previous
                            // result, so all of them must hold for a row to be kept.
                            temp = temp.Where(predicate.Compile()).ToList();
                        }
                    }
                    else
                    {
                        temp = SaleControlRepository.SelectAll(SaleControlPredicate.InvoiceNumbersAre(sub));
                    }
                    result.AddRange(temp);
                }
            }
            return result;
        }

        /// <summary>
        /// Same chunking as the sale control fetch, keyed by sale detail id; no extra filtering is
        /// applied.
        /// </summary>
        private IList<SaleDetails> GetSaleDetailDataByIds(IEnumerable<int> ids)
        {
            List<SaleDetails> result = new List<SaleDetails>();
            int count = ids.Count();
            if (count > 0)
            {
                int times = count / MAX_CONDITION + 1;
                for (int i = 0; i < times; i++)
                {
                    // get data for every MAX_CONDITION
                    int skiped = i * MAX_CONDITION;
                    if (skiped > count)
                    {
                        break;
                    }
                    var sub = ids.Skip(skiped).Take(MAX_CONDITION).ToList();
                    var temp = SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(sub));
                    result.AddRange(temp);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads every sale detail line of the given invoices, chunked by MAX_CONDITION invoice
        /// numbers.
        /// </summary>
        private IList<SaleDetails> GetSaleDetailDataByInvoiceNumbers(IEnumerable<int> numbers)
        {
            List<SaleDetails> result = new List<SaleDetails>();
            int count = numbers.Count();
            if (count > 0)
            {
                int times = count / MAX_CONDITION + 1;
                for (int i = 0; i < times; i++)
                {
                    // get data for every MAX_CONDITION
                    int skiped = i * MAX_CONDITION;
                    if (skiped > count)
                    {
                        break;
                    }
                    var sub = numbers.Skip(skiped).Take(MAX_CONDITION).ToList();
                    var temp = SaleDetailRepository.SelectAll(SaleDetailsPredicate.InvoiceNumbersAre(sub));
                    result.AddRange(temp);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads every payment row of the given invoices, chunked the same way.
        /// </summary>
        private IList<SalePay> GetSalePayDataByInvoiceNumbers(IEnumerable<int> numbers)
        {
            List<SalePay> result = new List<SalePay>();
            int count = numbers.Count();
            if (count > 0)
            {
                int times = count / MAX_CONDITION + 1;
                for (int i = 0; i < times; i++)
                {
                    // get data for every MAX_CONDITION
                    int skiped = i * MAX_CONDITION;
                    if (skiped > count)
                    {
                        break;
                    }
                    var sub = numbers.Skip(skiped).Take(MAX_CONDITION).ToList();
                    var temp = SalePayRepository.SelectAll(SalePayPredicate.InvoiceNumbersAre(sub));
                    result.AddRange(temp);
                }
            }
            return result;
        }

        /// <summary>
        /// Turns control rows into invoices and attaches detail and payment rows by invoice number.
        /// Rows whose invoice is not among the control rows are ignored, which is how the in-memory
        /// branch filters drop lines of other branches. Payments are optional; when none are
        /// passed, the invoices are returned with details only.
        /// </summary>
        private IList<Invoice> BuildInvoicesFromData(IList<SaleControl> saleControlData, IList<SaleDetails> saleDetailData, IList<SalePay> salePayData = null)
        {
            var invoices = saleControlData.ToInvoices();
            // ToDictionary throws on duplicate keys, so two control rows yielding the same Number
            // stop the build.
            var invoiceMap = invoices.ToDictionary(d => d.Number, d => d);
            // build SaleDetails part
            int count = saleDetailData.Count;
            for (int i = 0; i < count; i++)
            {
                var sd = saleDetailData[i];
                // Detail rows hold the invoice as a number while invoices key by string; for
                // example, 1234 becomes "1234" to match.
                var number = Convert.ToString(sd.Invoice);
                if (invoiceMap.ContainsKey(number))
                {
                    var invoice = invoiceMap[number];
                    if (invoice != null)
                    {
                        var detail = sd.ToInvoiceDetail();
                        invoice.Details.Add(detail);
                    }
                }
            }

            // build SalePay part
            if (salePayData == null || salePayData.Count == 0)
            {
                return invoices;
            }
            // Pay types are fetched once for the distinct payment names and handed to every
            // ToPayment call, instead of one lookup per payment.
            var payNames = salePayData.Select(SalePaySelector.GetName().Compile()).Distinct().ToList();
            var payTypes = PayTypeRepository.SelectAll(PayTypesPredicate.NamesAre(payNames));

            int paysCount = salePayData.Count;
            for (int i = 0; i < paysCount; i++)
            {
                var sp = salePayData[i];
                var number = Convert.ToString(sp.Invoice);
                if (invoiceMap.ContainsKey(number))
                {
                    var invoice = invoiceMap[number];
                    if (invoice != null)
                    {
                        var payment = sp.ToPayment(payTypes);
                        invoice.Payments.Add(payment);
                    }
                }
            }
            return invoices;
        }

        /// <summary>
        /// Replaces the loaded renumeration amounts of phone plan details with sums taken from the
        /// movement audits. A first pass clears each detail's Data and zeroes Bonus1, Bonus2,
        /// Commission, Rebate and every other amount. A second pass adds each audit's amount to the
        /// field chosen by its TransType and attaches the audit. It also creates a phone plan
        /// detail for an audit whose line was not loaded.
        /// </summary>
        private IList<Invoice> CollateInvoicesWithSaleMovementAudits(IList<Invoice> invoices, IList<SaleMovementAudits> saleMovementAudits)
        {
            for (int i = 0, count = invoices.Count; i < count; i++)
            {
                var invoice = invoices[i];
                for (int j = invoice.Details.Count, k = 0; k < j; k++)
                {
                    var detail = invoice.Details[k];
                    // Data is cleared on every detail, including non-phone-plan ones, so only
                    // audits attached below remain.
                    detail.Data.Clear();

                    if (!InvoiceDetailFunc.IsPhonePlanSale(detail))
                    {
                        continue;
                    }

                    var sale = (PhonePlanSale)detail.Item;
                    var plan = sale.PhonePlan;
                    var renumeration = plan.Renumeration;

                    renumeration.Bonus1 = decimal.Zero;
                    renumeration.Bonus2 = decimal.Zero;
                    renumeration.Commission = decimal.Zero;
                    renumeration.Rebate = decimal.Zero;
                    for (int l = renumeration.Others.Count, m = 0; m < l; m++)
                    {
                        renumeration.Others[m].Amount = decimal.Zero;
                    }
                }
            }

            for (int i = 0, count = saleMovementAudits.Count; i < count; i++)
            {
                var au = saleMovementAudits[i];

                // get invoice number from au
                var saleMovementAuditInvoiceNo = au.Invoice.ToString();
                // SingleOrDefault throws if two invoices share a number; a missing invoice means
                // the audit's branch was filtered out, so the audit is skipped.
                var invoice = invoices.Where(d => d.Number == saleMovementAuditInvoiceNo).SingleOrDefault();
                if (invoice == null)
                {
                    continue;
                }

                // get detail id from au
                var saleMovementAuditSaleDetailId = au.SaleDetailsId;
                var detail = invoice.Details.Where(d => d.Id == saleMovementAuditSaleDetailId).SingleOrDefault();
                if (detail == null)
                {
                    // A line named by an audit but not loaded is created as a phone plan sale
                    // carrying the audit's carrier name and GST, with a zeroed renumeration.
                    detail = new InvoiceDetail()
                    {
                        Id = au.SaleDetailsId,
                        Item = new PhonePlanSale()
                        {
                            PhonePlan = new PhonePlan()
                            {
                                Carrier = new PhoneCarrier()
                                {
                                    Name = au.Carrier,
                                },
                                Renumeration = new PhonePlanRenumeration()
                            }
                        },
                        TaxPercentage = au.Gst ?? decimal.Zero
                    };
                    invoice.Details.Add(detail);
                }

                if (!InvoiceDetailFunc.IsPhonePlanSale(detail))
                {
                    continue;
                }

                var sale = (PhonePlanSale)detail.Item;
                var renumeration = sale.PhonePlan.Renumeration;

                // filll in renumeration
                decimal amount = au.TransAmount.Value;
                // A null TransType becomes empty, which falls to the default case and adds an
                // other-renumeration entry with an empty name.
                var transType = au.TransType ?? string.Empty;
                // Matching ignores case; for example, "Commission" and "COMMISSION" both add to
                // Commission, and bonuses go only to Bonus1.
                switch (transType.ToLower())
                {
                    case "bonus":
                        renumeration.Bonus1 += amount;
                        break;
                    case "commission":
                        renumeration.Commission += amount;
                        break;
                    case "rebate":
                        renumeration.Rebate += amount;
                        break;
                    case "addded":
                        bool found = false;
                        // check if there is an id in the movement event
                        var m = new System.Text.RegularExpressions.Regex("AddDed\\d{1,}", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Match(au.MovementEvent);
                        if (m != null && m.Success)
                        {
                            // The digits after the prefix become the id; "AddDed12" gives 12,
                            // which is then searched among Others.
                            int id = int.Parse(m.Value.Replace("AddDed", string.Empty).Trim());
                            for (int j = renumeration.Others.Count, k = 0; k < j; k++)
                            {
                                var otherRenumeration = renumeration.Others[k];
                                if (otherRenumeration.Id == id)
                                {
                                    otherRenumeration.Amount += amount;
                                    found = true;
                                    break;
                                }
                            }
                        }
                        // When there is no id in the event or no matching entry, a new entry is
                        // created and named with the TransType as written on the audit.
                        if (found == false)
                        {
                            var otherRenumeration = new OtherRenumeration()
                            {
                                Name = transType,
                                Amount = amount
                            };
                            renumeration.Others.Add(otherRenumeration);
                        }
                        break;
                    default:
                        var newOtherRenumeration = new OtherRenumeration()
                        {
                            Name = transType,
                            Amount = amount
                        };
                        renumeration.Others.Add(newOtherRenumeration);
                        break;
                }

                // CreateDate ends up as the latest MovDate among the detail's audits. With MovDate
                // values T1 and then a later T2, it becomes T1 and then T2; an earlier value never
                // replaces a later one.
                detail.Data.Add(au);
                if (!detail.CreateDate.HasValue)
                {
                    detail.CreateDate = au.MovDate;
                }
                else if (au.MovDate.HasValue && au.MovDate > detail.CreateDate)
                {
                    detail.CreateDate = au.MovDate;
                }
            }
            return invoices;
        }

        /// <summary>
        /// Rebuilds sale adjustment lines from grouped movement audits. Audits are grouped by
        /// detail id, invoice, account reference, GST, transaction type and extracted flag. Each
        /// group becomes one product line whose price is the group's summed amount and whose date
        /// is the latest movement date. A loaded detail with the same id is removed once, and the
        /// invoice collects every group's source audits in its Data.
        /// </summary>
        private IList<Invoice> CollateSaleAdjustmentInvoicesWithSaleMovementAudits(IList<Invoice> invoices, IList<SaleMovementAudits> saleMovementAudits)
        {
            // clear all audits and context specific data
            invoices.ToList().ForEach(i => { i.Data.Clear(); });
            // Clearing here is what lets the Data check below tell loaded details apart from lines
            // already rebuilt from a group.
            invoices.ToList().ForEach(i => { i.Details.ToList().ForEach(dt => { dt.Data.Clear(); }); });

            // Summing nullable amounts skips nulls and yields zero rather than null, so
            // TransAmount.Value below holds a value; Max yields null when no audit has a MovDate.
            foreach (var audit in saleMovementAudits
                .GroupBy(d => new { SaleDetailsID = d.SaleDetailsId, InvoiceNo = d.Invoice, d.AccountRef, GST = d.Gst, d.TransType, d.IsSaleAdjExtracted })
                .Select(g => new SaleMovementAudits()
                {
                    SaleDetailsId = g.Key.SaleDetailsID,
                    Invoice = g.Key.InvoiceNo,
                    AccountRef = g.Key.AccountRef,
                    Gst = g.Key.GST,
                    TransType = g.Key.TransType,
                    IsSaleAdjExtracted = g.Key.IsSaleAdjExtracted,
                    TransAmount = g.Sum(d => d.TransAmount),
                    MovDate = g.Max(d => d.MovDate),
                    Data = EntityData.Parse(g.ToList())
                }).ToList())
            {
                // get invoice number from au
                var saleMovementAuditInvoiceNo = audit.Invoice.ToString();
                // As in the carrier collation, audits whose invoice was filtered out by branch are
                // skipped.
                var invoice = invoices.Where(d => d.Number == saleMovementAuditInvoiceNo).SingleOrDefault();
                if (invoice == null)
                {
                    continue;
                }

                // get detail id from au
                var saleMovementAuditSaleDetailId = audit.SaleDetailsId;
                // A loaded detail with the same Id is replaced by one rebuilt from the grouped
                // audit, as a product line carrying the audit's account reference, amount and
                // transaction type.
                var detail = invoice.Details.ToList().Where(dt => dt.Id == saleMovementAuditSaleDetailId && (dt.Data == null || dt.Data.Count == 0)).FirstOrDefault();
                if (detail != null)
                {
                    // remove old item
                    var newDetails = invoice.Details.ToList();
                    newDetails.Remove(detail);
                    invoice.Details = newDetails;
                }

                detail = new InvoiceDetail()
                {
                    Id = audit.SaleDetailsId,
                    Item = new ValsaVex.Inventory.ProductStock()
                    {
                        Product = new ValsaVex.Inventory.Product()
                        {
                            Name = audit.AccountRef,
                            Category = new ValsaVex.Inventory.ProductCategory()
                            {
                                AccountReference = audit.AccountRef,
                            }
                        },
                        ExtractStatus = (ExtractStatus)audit.IsSaleAdjExtracted
                    },
                    TaxPercentage = audit.Gst ?? decimal.Zero,
                    UnitPrice = audit.TransAmount.Value,
                    Name = audit.TransType,
                    AccountReference = audit.AccountRef,
                };

                invoice.Details.Add(detail);
                // Each group overwrites the invoice's ExtractStatus, so the last group processed
                // for an invoice decides it.
                invoice.ExtractStatus = (ExtractStatus)audit.IsSaleAdjExtracted;
                detail.Data = audit.Data;

                // A missing or empty Data collection is replaced before the group's source audits
                // are appended.
                if (invoice.Data == null || invoice.Data.Count == 0)
                {
                    invoice.Data = new EntityData();
                }
                invoice.Data.AddRange(audit.Data);

                // Keeps the latest movement date on the rebuilt line, following the same rule as
                // the carrier collation.
                if (!detail.CreateDate.HasValue)
                {
                    detail.CreateDate = audit.MovDate;
                }
                else if (audit.MovDate.HasValue && audit.MovDate > detail.CreateDate)
                {
                    detail.CreateDate = audit.MovDate;
                }
            }
            return invoices;
        }
    }
}
