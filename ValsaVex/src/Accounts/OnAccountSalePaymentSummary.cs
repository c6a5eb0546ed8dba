/*
 * Builds payment summaries for on-account customer invoices. It can optionally keep only invoices
 * whose payment extract status matches. The kept invoices go to the inherited
 * GroupPaymentsByNameOrGroupNameAndDate, which replaces each invoice's Payments with grouped
 * totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Sales;
using System.Transactions;

namespace ValsaVex.Accounts
{
    public class OnAccountSalePaymentSummary : PaymentSummary
    {
        IList<Invoice> _invoices;
        public OnAccountSalePaymentSummary(IList<Invoice> invoices)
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
            // This uses the payment extract status, not the invoice status used by the sale
            // summaries. Invoice details are not filtered here.
            var invoices = _invoices
                .Where(ValsaVex.Sales.InvoiceFunc.PaymentExtractStatusIs(status))
                .ToList();
            return BuildSummary(invoices);
        }

        private IList<Invoice> BuildSummary(IList<Invoice> invoices)
        {
            var filteredInvoices = invoices
                .Where(ValsaVex.Sales.InvoiceFunc.IsOnAccountCustomerInvoice)
                .ToList();
            // The base grouping changes the Payments of these invoice objects in place.
            return GroupPaymentsByNameOrGroupNameAndDate(filteredInvoices);
        }
    }
}
