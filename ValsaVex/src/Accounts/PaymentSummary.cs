/*
 * Base class for payment summaries. It regroups invoice payments for reporting and writes extract
 * status back to the SalePay rows behind those payments. Grouped payments keep the combined Data
 * of the payments they replace. UpdateExtractStatus reads the SalePay ids from that Data, loads
 * the rows, sets IsPayExtracted, and can also write one audit log entry per invoice. Both
 * repositories are created lazily on the Context property, so the loaded rows and SubmitChanges
 * share one data context.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Transactions;

using ValsaVex.Accounts;
using ValsaVex.CardFile;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using ValsaVex.Db;
using ValsaVex.Security;
using ValsaVex.Linq;
using ValsaVex.Maintenance;

namespace ValsaVex.Accounts
{
    public class PaymentSummary
    {
        const string logDateFormat = "dd-MMM-yyyy";
        DataContext _context;

        /// <summary>
        /// A context is created on first read unless one has been set. Each repository captures the
        /// context that is current when it is first used, so setting Context after that does not
        /// change the repositories.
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

        DbRepository<ValsaVex.Sales.Data.SaleDetails> _saleDetailRepository;
        protected DbRepository<ValsaVex.Sales.Data.SaleDetails> SaleDetailRepository
        {
            get
            {
                if (_saleDetailRepository == null)
                {
                    _saleDetailRepository = new DbRepository<ValsaVex.Sales.Data.SaleDetails>(Context);
                }

                return _saleDetailRepository;
            }
        }

        DbRepository<ValsaVex.Sales.Data.SalePay> _salePayRepository;
        protected DbRepository<ValsaVex.Sales.Data.SalePay> SalePayRepository
        {
            get
            {
                if (_salePayRepository == null)
                {
                    _salePayRepository = new DbRepository<ValsaVex.Sales.Data.SalePay>(Context);
                }

                return _salePayRepository;
            }
        }

        

        /// <summary>
        /// Nothing is changed when the summary is null or empty, or when its payments hold no
        /// SalePay ids. Logging happens only after the changes are submitted and the scope has
        /// completed.
        /// </summary>
        public virtual void UpdateExtractStatus(IList<Invoice> summary, ExtractStatus status, bool isOnlyUpdateStatus = false, User currentUser = null, string FIType = "")
        {
            if (summary == null || summary.Count() == 0)
                return;

            EntityData all_data = ExtractEntityData(summary);
            //Get only SalePay table Id for update
            var saleTableName = typeof(SalePay).GetTableName();
            // The payment Data may hold entries for several tables. Only the values under the
            // SalePay table name are used, and duplicates are removed.
            var ids = all_data.Where(d => d.Key == saleTableName).SelectMany(d => d.Value).Distinct().ToList();

            if (ids.Count == 0)
                return;

            List<SalePay> salePays = new List<SalePay>();
            // The rows are read inside a no-lock transaction that is separate from the update
            // scope below.
            using (DataManager.CreateNoLockTransaction())
            {
                // More than 2000 ids are split with PartitionToSize(2000), and each group is
                // queried on its own. The results are appended to salePays.
                if (ids.Count > 2000)
                {
                    foreach (var idGroup in ids.PartitionToSize(2000))
                    {
                        salePays.AddRange(SalePayRepository.SelectAll(SalePayPredicate.IdsAre(idGroup)));
                    }
                }
                else
                {
                    salePays = SalePayRepository.SelectAll(SalePayPredicate.IdsAre(ids)).ToList();
                }
            }
            if (salePays == null || salePays.Count == 0)
                return;

            // The enum is stored as its integer value in IsPayExtracted.
            int statusVal = (int)status;
            using (TransactionScope scope = new TransactionScope())
            {
                int payCount = salePays.Count;
                for (int i = 0; i < payCount; i++)
                {
                    salePays[i].IsPayExtracted = statusVal;
                }
                
                // These rows were loaded through a repository on this same Context, so
                // SubmitChanges writes the changed values. The write commits only if
                // scope.Complete is reached.
                Context.SubmitChanges();

                scope.Complete();
            }

            // Every invoice in the summary is logged, including invoices whose payments had no
            // matching rows.
            if (isOnlyUpdateStatus && currentUser != null)
            {
                LogUpdateStatus(summary.ToList(), status, currentUser, FIType);
            }
            
        }

        public void LogUpdateStatus(List<Invoice> invoices, ExtractStatus status, User currentUser, string FIType)
        {
            if (invoices == null || invoices.Count() == 0)
            {
                return;
            }

            LogAction logAction = LogAction.UpdatePaymentInvoiceStatus;
            string reason = string.Empty;
            string details = string.Empty;

            // For example, an FIType of "AR" gives the screen name "AR UPDATE STATUS". The default
            // empty FIType gives " UPDATE STATUS".
            string screenName = string.Format("{0} UPDATE STATUS", FIType);
            foreach (var item in invoices)
            {
                details = CreateLogDetail(item, status);
                reason = string.Empty;
                Log(logAction, screenName, details, currentUser, reason);
            }
        }

        /// <summary>
        /// Each invoice's Payments is replaced in place with grouped payments. The returned list
        /// holds the same invoice objects. A null argument throws, and an empty input is returned
        /// as an empty list. An invoice with null Payments would fail in the query below.
        /// </summary>
        protected IList<Invoice> GroupPaymentsByNameOrGroupNameAndDate(IEnumerable<Invoice> invoices)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(invoices, "invoices");
            if (invoices.Count() == 0)
            {
                return invoices.ToList();
            }

            foreach (var invoice in invoices)
            {
                // Payments are grouped by paid day, payment name (GroupName if it is non-empty,
                // else Name, or empty when Payment is null), branch, and SaleAdjInvoice. Zero
                // amounts are skipped before grouping, and groups whose total is zero are dropped.
                // For example, +50 and -50 on the same day and key cancel each other and vanish.
                var query = (from p in invoice.Payments
                             where p.Amount != 0M
                             group p by new
                             {
                                 // Using the Date part of the time merges payments made at
                                 // different times on the same day.
                                 PaidDate = p.Date.Date,
                                 NameOrGroupName = (p.Payment == null ? string.Empty : (string.IsNullOrEmpty(p.Payment.GroupName) ? p.Payment.Name : p.Payment.GroupName)),
                                 BranchCode = p.Branch.Code,
                                 BranchName = p.Branch.Name,
                                 SaleAdjInvoice = (string.IsNullOrEmpty(p.SaleAdjInvoice) ? string.Empty : p.SaleAdjInvoice)
                             } into g
                             where g.Sum(d => d.Amount) != 0M
                             select new
                             {
                                 // The grouped payment carries only the name from the key, not the
                                 // original Payment object.
                                 Payment = new ValsaVex.Maintenance.Payment
                                 {
                                     Name = g.Key.NameOrGroupName
                                 },
                                 Date = g.Key.PaidDate,
                                 g.Key.BranchCode,
                                 g.Key.BranchName,
                                 Amount = g.Sum(d => d.Amount),
                                 g.Key.SaleAdjInvoice,
                                 Data = g.SelectMany(d => d.Data).ToList()
                             }).ToList();

                IList<InvoicePayment> payments = new List<InvoicePayment>();
                foreach (var pay in query)
                {
                    var payment = new InvoicePayment
                    {
                        Payment = pay.Payment,
                        Date = pay.Date,
                        Branch = new Branch
                        {
                            Code = pay.BranchCode,
                            Name = pay.BranchName
                        },
                        Amount = pay.Amount,
                        SaleAdjInvoice = pay.SaleAdjInvoice
                    };

                    payment.Data.AddRange(pay.Data);
                    payments.Add(payment);
                }

                invoice.Payments = payments;
            }

            return invoices.ToList();
        }

        /// <summary>
        /// Collects the Data of every payment on every invoice. Invoices with null Payments add
        /// nothing.
        /// </summary>
        EntityData ExtractEntityData(IList<Invoice> summary)
        {
            EntityData all_data = new EntityData();
            
            int invoiceCount = summary.Count;
            for (int i = 0; i < invoiceCount; i++)
            {
                var invoice = summary[i];               
                int payCount = (invoice.Payments == null ? 0 : invoice.Payments.Count);
                for (int j = 0; j < payCount; j++)
                {
                    var pay = invoice.Payments[j];
                    all_data.AddRange(pay.Data);
                }
            }
            return all_data;
        }

        string CreateLogDetail(Invoice invoice, ExtractStatus status)
        {
            // If Contact is null, the contact name in the log is an empty string.
            decimal total = invoice.Total;
            string contactName = string.Empty;
            if (invoice.Contact != null)
            {
                contactName = invoice.Contact.Name;
            }

            // For example: "Invoice#:123; Date:05-Mar-2021; ContactName:Acme; Total:10.00;
            // Status:Awaiting". The month abbreviation depends on the current culture.
            return string.Format("Invoice#:{0}; Date:{1}; ContactName:{2}; Total:{3}; Status:{4}", invoice.Number, invoice.DatedOn.ToString(logDateFormat), contactName, total, status);
        }

        private static void Log(LogAction action, string screenName, string details, ValsaVex.Security.User currentUser, string reason = "")
        {
            // A new Auditor is created for each entry. The arguments are passed in the order
            // action, screen, details, reason, user.
            var auditor = new Auditor();
            auditor.Log(action, screenName, details, reason, currentUser);
        }
    }
}
