using System.Data;
using ValsaVex.Sales.Data;
namespace ValsaVex.Sales
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Transactions;

    using CardFile;

    using Inventory;

/// <summary>
/// Filters and lookups over invoices. The Func-returning members serve as in-memory LINQ predicates
/// and selectors.
/// </summary>
public class InvoiceFunc
    {
        /// <summary>
        /// Gets the filter
        /// </summary>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by extract status.
        /// </returns>
        public static Func<Invoice, bool> ExtractStatusIs(ExtractStatus status)
        {
            return d => d.ExtractStatus == status;
        }

        /// <summary>
        /// Gets the branch of the invoice
        /// </summary>
        /// <param name="invoice">The invoice</param>
        /// <returns>
        /// The branch of the invoice
        /// </returns>
        public static Branch GetBranch(Invoice invoice)
        {
            invoice.ThrowIfNull<ArgumentNullException>("invoice");
            return invoice.Branch;
        }

        /// <summary>
        /// Gets the customer Id of the customer who made the invoice.
        /// </summary>
        /// <param name="invoice">The invoice</param>
        /// <returns>
        /// The Id of the customer who made the invoice.
        /// </returns>
        public static string GetCustomerId(Invoice invoice)
        {
            invoice.ThrowIfNull<ArgumentNullException>("invoice");

            // Only a Customer contact with a non-blank Id yields an Id. Suppliers and invoices
            // with no contact give an empty string, never null.
            if (invoice.Contact == null)
            {
                return string.Empty;
            }
            if (!((invoice.Contact is Customer) && !string.IsNullOrWhiteSpace(invoice.Contact.Id)))
            {
                return string.Empty;
            }
            return invoice.Contact.Id;
        }

        /// <summary>
        /// Gets the filter
        /// </summary>
        /// <returns>
        /// LINQ methods to extract Data property of <see cref="Invoice" />.
        /// </returns>
        public static Func<Invoice, EntityData> GetData()
        {
            return d => d.Data;
        }

        /// <summary>
        /// Gets the payments of the invoice
        /// </summary>
        /// <param name="invoice">The invoice</param>
        /// <returns>
        /// The payments of the invoice
        /// </returns>
        public static IEnumerable<InvoicePayment> GetPayments(Invoice invoice)
        {
            invoice.ThrowIfNull<ArgumentNullException>("invoice");
            return invoice.Payments;
        }
        /// <summary>
        /// Mirror of GetCustomerId for suppliers, returning the name instead of the Id.
        /// </summary>
        public static string GetSupplierName(Invoice invoice)
        {
            invoice.ThrowIfNull<ArgumentNullException>("invoice");

            if (invoice.Contact == null)
            {
                return string.Empty;
            }
            if (!((invoice.Contact is Supplier) && !string.IsNullOrWhiteSpace(invoice.Contact.Name)))
            {
                return string.Empty;
            }
            return invoice.Contact.Name;
        }
       

        /// <summary>
        /// Gets the filter
        /// </summary>
        /// <param name="number">
        /// The invoice number.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by invoice number.
        /// </returns>
        public static Func<Invoice, bool> InvoiceNoIs(string number)
        {
            // The argument is trimmed once here, and each invoice number is trimmed at comparison,
            // so " INV1 " matches "INV1". A null argument matches no invoice, and an invoice with
            // a null Number throws.
            if (number != null) number = number.Trim();
            return d => d.Number.Trim() == number;
        }

        /// <summary>
        /// Indicates whether the invoice customer is already loaded with Id and Name.
        /// </summary>
        /// <param name="invoice">
        /// The invoice.
        /// </param>
        /// <returns>
        /// A value indicating whether the invoice customer is loaded.
        /// </returns>
        public static bool IsCustomerLoaded(Invoice invoice)
        {
            invoice.ThrowIfNull<ArgumentNullException>("invoice");

            Contact contact = invoice.Contact;

            // Loaded means both Id and Name are non-empty. The contact type is not checked.
            return contact != null
                   && !string.IsNullOrEmpty(contact.Id)
                   && !string.IsNullOrEmpty(contact.Name);
        }

        /// <summary>
        /// Indicates whether the invoice was created from a customer.
        /// </summary>
        /// <param name="invoice">
        /// The invoice.
        /// </param>
        /// <returns>
        /// A value indicating whether the invoice was created from a customer.
        /// </returns>
        public static bool IsCustomerInvoice(Invoice invoice)
        {
            invoice.ThrowIfNull<ArgumentNullException>("invoice");

            if (invoice.Contact == null)
            {
                return false;
            }
			// The order of the conditions matters: int.Parse runs only on a non-blank Customer Id.
			// A non-numeric Id throws FormatException, and an Id of zero or below counts as no
			// customer.
			if((invoice.Contact is Customer) && 
                !string.IsNullOrWhiteSpace(invoice.Contact.Id) && 
                int.Parse(invoice.Contact.Id) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Indicates whether the invoice was created from an OnAccount customer.
        /// </summary>
        /// <param name="invoice">
        /// The invoice.
        /// </param>
        /// <returns>
        /// A value indicating whether the invoice was created from an OnAccount customer.
        /// </returns>
        public static bool IsOnAccountCustomerInvoice(Invoice invoice)
        {
            invoice.ThrowIfNull<ArgumentNullException>("invoice");

            // The cast cannot fail because IsCustomerInvoice has already confirmed that the
            // contact is a Customer.
            return IsCustomerInvoice(invoice)
                   && ((Customer)invoice.Contact).IsOnAccount;
        }

        /// <summary>
        /// Indicates whether the invoice was not created from an On Account customer.
        /// Return result parsed from <see cref="IsOnAccountCustomerInvoice"/>
        /// </summary>
        /// <param name="invoice">
        /// The invoice.
        /// </param>
        /// <returns>
        /// A value indicating whether the invoice was not created from an On Account customer.
        /// </returns>
        public static bool IsNotOnAccountCustomerInvoice(Invoice invoice)
        {
            // Also true for invoices with no customer at all. It throws the same exceptions as
            // IsCustomerInvoice.
            return !IsOnAccountCustomerInvoice(invoice);
        }
        

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <param name="toggle">
        /// The Toggle. True to filter zero value Invoice; False to filter non-zero Invoice.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by zero sale unit price.
        /// </returns>
        public static Func<Invoice, bool> IsZero(bool toggle = true)
        {
            if (toggle)
            {
                // Sums are taken over all lines. An invoice with no lines counts as zero, and so
                // does one whose prices cancel out, such as lines of 10 and -10. Details must not
                // be null.
                return d => d.Details.Count <= 0
                    || (d.Details.Sum(detail => detail.PurchasePrice) == decimal.Zero
                           && d.Details.Sum(detail => detail.UnitPrice) == decimal.Zero);
            }

            return d => d.Details.Count > 0
                        && (d.Details.Sum(detail => detail.PurchasePrice) != decimal.Zero
                           || d.Details.Sum(detail => detail.UnitPrice) != decimal.Zero);
        }

        /// <summary>
        /// Gets the filter
        /// </summary>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by extract status.
        /// </returns>
        public static Func<Invoice, bool> PaymentExtractStatusIs(ExtractStatus status)
        {
            return d => PaymentExtractStatusIs(d, status);
        }

        /// <summary>
        /// Gets the filter
        /// </summary>
        /// <param name="invoice">
        /// The invoice.
        /// </param>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by extract status.
        /// </returns>
        public static bool PaymentExtractStatusIs(Invoice invoice, ExtractStatus status)
        {
            invoice.ThrowIfNull<ArgumentNullException>("invoice");

            // True when at least one payment has exactly this status. An invoice with no payments
            // never matches, and All gets no special handling here.
            if (invoice.Payments == null || invoice.Payments.Count == 0)
            {
                return false;
            }

            var l = invoice.Payments.Where(InvoicePaymentFunc.ExtractStatusIs(status)).ToList();

            if (l == null || l.Count == 0)
            {
                return false;
            }

            return true;

        }


        /// <summary>
        /// Only Awaiting changes anything. Each invoice's Details is replaced in place with its
        /// Awaiting lines, and invoices with no lines or no Awaiting lines are dropped. Any other status returns the
        /// same invoices in a new list.
        /// </summary>
        public static List<Invoice> FilterInvoiceDetailsWithExtractStatus(
             List<Invoice> Invoices, ExtractStatus status)
        {
            var invoices = Invoices;

            var exclInvoiceNumbers = new List<string>();
            if(status == ExtractStatus.Awaiting)
            { 
            //Filter Invoice details with Awaiting Status
                foreach (var invoice in invoices)
                {
                    if (invoice.Details == null || invoice.Details.Count == 0)
                    {
                        // Exclusion is by Number, so any other invoice that shares this number is
                        // dropped too.
                        exclInvoiceNumbers.Add(invoice.Number);
                        continue;
                    }

                    var details = invoice.Details;

                    // The queries below read the captured list. If one of them throws, the invoice
                    // is left with Details null.
                    invoice.Details = null;

                    var temp = new List<InvoiceDetail>();

                    // Product lines are checked against ProductStock.ExtractStatus and plan lines
                    // against PhonePlanSale.SaleExtractStatus. Phone-sale lines match neither
                    // query. Kept lines are reordered, with product lines first and then plan
                    // lines.
                    var pSaleDetails = details.Where(dt => InvoiceDetailFunc.IsProductSale(dt)
                            && ((ProductStock)dt.Item) != null
                            && ((ProductStock)dt.Item).ExtractStatus == status).ToList();

                    if (pSaleDetails != null && pSaleDetails.Count > 0)
                    {
                        temp.AddRange(pSaleDetails);
                    }

                    var ppSaleDetails = details.Where(dt => !InvoiceDetailFunc.IsProductSale(dt)
                            && dt.Item is PhonePlanSale
                            && ((PhonePlanSale)dt.Item).SaleExtractStatus == status).ToList();
                    
                    if (ppSaleDetails != null && ppSaleDetails.Count > 0)
                    {
                        temp.AddRange(ppSaleDetails);
                    }
                    

                    // When no product or plan line matches, all lines are kept rather than leaving
                    // the invoice empty; the invoice is excluded when no line at all is Awaiting.
                    if (temp.Count == 0)
                    {
                        if (!details.Any(dt => dt.Item is ProductStock && ((ProductStock)dt.Item).ExtractStatus == status))
                        {
                            exclInvoiceNumbers.Add(invoice.Number);
                        }
                        temp = details.ToList();
                    }

                    invoice.Details = temp;
                }
            }

            invoices = invoices.Where(i => !exclInvoiceNumbers.Contains(i.Number)).ToList();
            return invoices;
        }
    }
}
