/*
 * Builds daily payment summaries from sale invoices. It drops on-account customer invoices, groups
 * the rest by date and branch with an account reference and tax sub-grouping under the Awaiting
 * status, then regroups the payments through the inherited GroupPaymentsByNameOrGroupNameAndDate.
 * ToList(status) first keeps only invoices whose payment extract status matches.
 */
#region Imports

using System.Collections.Generic;
using System.Linq;

using ValsaVex.Maintenance;
using ValsaVex.Sales;
using ValsaVex.Linq;

#endregion

namespace ValsaVex.Accounts
{
    public class DailySalePaymentSummary : PaymentSummary
    {
        #region Data Members

        private IList<Invoice> _invoices;

        #endregion

        #region Constructors

        public DailySalePaymentSummary(IList<Invoice> invoices)
        {
            // A null list is rejected so BuildSummary can filter it without a check.
            invoices.ThrowIfNull("invoices");

            _invoices = invoices;
        }

        #endregion

        #region Methods

        public IList<Invoice> ToList()
        {
            return BuildSummary(_invoices);
        }

        public IList<Invoice> ToList(ExtractStatus status)
        {
            // The status filters invoices before grouping; the grouping itself always receives
            // Awaiting.
            List<Invoice> filteredInvoices = _invoices.Where(InvoiceFunc.PaymentExtractStatusIs(status)).ToList();

            return BuildSummary(filteredInvoices);
        }

        #endregion

        #region Helper Methods

        private IList<Invoice> BuildSummary(IList<Invoice> invoices)
        {
            // On-account customer invoices are excluded from every daily payment summary.
            var dailyInvoices = invoices.Where(InvoiceFunc.IsNotOnAccountCustomerInvoice)
                                        .ToList();

            var summaryList = SummaryHelper.GroupByDateAndBranch(dailyInvoices, 
                                                                 SummaryHelper.GroupByAccountRefAndTax,
                                                                 ExtractStatus.Awaiting);            
            
            summaryList = GroupPaymentsByNameOrGroupNameAndDate(summaryList);

            return summaryList;
        }        

        #endregion
    }
}
