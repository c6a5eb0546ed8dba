/*
 * Builds one summary invoice per on-account customer invoice. Invoices can first be filtered by
 * extract status, and the matching details are narrowed by the same status. Each summary invoice
 * gets fresh details grouped by account reference and tax. It also gets a contact that shows the
 * customer's company name when there is one. Number, date, branch, payments and Data are carried
 * over unchanged from the source invoice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using System.Transactions;
using ValsaVex.Linq;

namespace ValsaVex.Accounts
{
    public class OnAccountSaleSummary : SaleSummary
    {
        IList<Invoice> _invoices;
        public OnAccountSaleSummary(IList<Invoice> invoices)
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
            invoices = ValsaVex.Sales.InvoiceFunc.FilterInvoiceDetailsWithExtractStatus(invoices, status);
            return BuildSummary(invoices);
        }

        private IList<Invoice> BuildSummary(IList<Invoice> invoices)
        {
            IList<Invoice> summary = new List<Invoice>();
            var queryInvoices = invoices
                .Where(ValsaVex.Sales.InvoiceFunc.IsOnAccountCustomerInvoice)
                .ToList();

            var queryInvoicesCount = queryInvoices.Count;
            for (int i = 0; i < queryInvoicesCount; i++)
            {
                var invoice = queryInvoices[i];
                var contact = invoice.Contact;
                IList<InvoiceDetail> subSummary;

                // When a Customer has a non-blank CompanyName, a new Customer is built with only
                // Id, CompanyName as Name, and Addresses. This shows the company name without
                // changing the shared source contact. Other contacts, including null, are used as
                // they are.
                if (invoice.Contact != null && invoice.Contact is ValsaVex.CardFile.Customer &&
                    !string.IsNullOrWhiteSpace(((ValsaVex.CardFile.Customer)invoice.Contact).CompanyName))
                {
                    var customer = (ValsaVex.CardFile.Customer)invoice.Contact;
                    contact = new ValsaVex.CardFile.Customer
                    {
                        Id = customer.Id,
                        Name = customer.CompanyName,
                        Addresses = customer.Addresses
                    };
                }

                // Details are grouped separately for each invoice, so there is no merging across
                // invoices.
                subSummary = SummaryHelper.GroupByAccountRefAndTax(invoice.Details);
                // Payments are the same list reference as the source invoice's Payments, not a
                // copy.
                var inv = new Invoice
                {
                    Number = invoice.Number,
                    DatedOn = invoice.DatedOn,
                    Branch = invoice.Branch,
                    Contact = contact,
                    Details = subSummary,
                    Payments = invoice.Payments,  //Note: Don't group payment in this method because it is used to sum up things in outstanding summary too

                    //To retain sale origin information
                    Data = invoice.Data
                };

                summary.Add(inv);
            }
            // The result has one entry per on-account invoice, in input order. An empty input
            // gives an empty list.
            return summary.ToList();
        }
    }
}
