/*
 * Produces a summary of invoices that do not belong to on-account customers, either for all held
 * invoices or for those with a given extract status. The chosen invoices are filtered and then
 * passed to SummaryHelper.GroupByDateAndBranch, with GroupByAccountRefAndTax as the detail
 * grouping and ExtractStatus.Awaiting as the status argument.
 */
using System;
using System.Collections.Generic;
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
    public class DailySaleSummary : SaleSummary
    {
        IList<Invoice> _invoices;
        public DailySaleSummary(IList<Invoice> invoices)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(invoices, "invoices");
            _invoices = invoices;
        }

        public IList<Invoice> ToList()
        {
            return BuildSummary(_invoices);
        }

        public IList<Invoice> ToList(ExtractStatus status)
        {
            var invoices = _invoices
                .Where(ValsaVex.Sales.InvoiceFunc.ExtractStatusIs(status))
                .ToList();
            // The status filter runs at two levels: the Where keeps matching invoices, and this
            // call then filters the invoice details by the same status.
            invoices = ValsaVex.Sales.InvoiceFunc.FilterInvoiceDetailsWithExtractStatus(invoices, status);
            return BuildSummary(invoices);
        }

        private IList<Invoice> BuildSummary(IList<Invoice> invoices)
        {
            // On-account customer invoices are removed before grouping, so OnAccountSaleSummary
            // handles them instead.
            return SummaryHelper.GroupByDateAndBranch(invoices
                .Where(ValsaVex.Sales.InvoiceFunc.IsNotOnAccountCustomerInvoice)
                .ToList(), SummaryHelper.GroupByAccountRefAndTax, ExtractStatus.Awaiting);
        }
    }
}
