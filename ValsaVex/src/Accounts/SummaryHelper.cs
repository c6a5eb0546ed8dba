using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.CardFile;
using ValsaVex.Inventory;
using ValsaVex.Sales;

namespace ValsaVex.Accounts
{
    /// <summary>
    /// Static helpers that merge daily invoices and their details into summary invoices for extract
    /// to the accounting package.
    /// </summary>
    public class SummaryHelper
    {
        /// <summary>
        /// Post-grouping step for GroupByDateAndBranch, which calls it with the combined details of
        /// one date and branch summary; GroupByAccountRefAndTax fits this signature.
        /// </summary>
        public delegate IList<InvoiceDetail> GenerateInvoiceDetail(IEnumerable<InvoiceDetail> details);

        /// <summary>
        /// Fallback line names used when a group's resolved account reference is blank.
        /// </summary>
        public const string DefaultPhoneInvoiceDetailName = "Phone";
        public const string DefaultPlanInvoiceDetailName = "Plan";
        public const string DefaultAccessoryInvoiceDetailName = "Accessories";
        public const string DefaultCreditNoteInvoiceDetailName = "Credit Notes";

        /// <summary>
        /// Group invoice details by account ref, than grouped by tax and return a new summary invoice detail, 
        /// UnitPrice contains the total of the unit prices
        /// Name is the account ref
        /// TaxPercentage is the tax unit
        /// Data is the aggregated list parsed
        /// </summary>
        /// <returns>list of invoice detail with details that grouped by account ref and tax</returns>
        public static IList<InvoiceDetail> GroupByAccountRefAndTax(IEnumerable<InvoiceDetail> invoiceDetails)
        {
            // Each pass below keys on the resolved account reference plus sale and purchase tax,
            // and sums prices, so UnitPrice and PurchasePrice become totals. Details that are not
            // accessory, phone or plan sales are dropped.
            var result = new List<InvoiceDetail>();

            // filter phone, plan, accessory
            List<InvoiceDetail> Accessories = invoiceDetails.Where(InvoiceDetailFunc.IsProductSale).ToList().GroupBy(d => new { AccountReference = string.IsNullOrWhiteSpace(((ProductStock)d.Item).Product.Category.AccountReference) ? d.AccountReference : ((ProductStock)d.Item).Product.Category.AccountReference, d.TaxPercentage, PurchTaxPercentage = d.PurchaseTaxPercentage, ProductName = ((ProductStock)d.Item).Product.Name })
                          .Select(g => new InvoiceDetail
                          {
                              Name = string.IsNullOrWhiteSpace(g.Key.AccountReference) ? !string.IsNullOrWhiteSpace(g.Key.ProductName) && g.Key.ProductName == "CRNOTE" ? DefaultCreditNoteInvoiceDetailName : DefaultAccessoryInvoiceDetailName : g.Key.AccountReference,
                              UnitPrice = g.Sum(d => d.UnitPrice),
                              TaxPercentage = g.Key.TaxPercentage,
                              PurchasePrice = g.Sum(d => d.PurchasePrice),
                              PurchaseTaxPercentage = g.Key.PurchTaxPercentage,
                              Data = EntityData.Parse(g.SelectMany(d => d.Data.ToList()))
                          }).ToList();

            // Accessory groups also key on product name, so lines sharing a reference but
            // differing in name stay apart until the final merge.
            result.AddRange(Accessories);

            // The product category's reference wins, and the detail's own reference is the
            // fallback.
            List<InvoiceDetail> Phones = invoiceDetails.Where(InvoiceDetailFunc.IsPhoneSale).ToList().GroupBy(d => new { AccountReference = ((ProductStock)d.Item).Product.Category.AccountReference.IsNullOrEmpty() ? d.AccountReference : ((ProductStock)d.Item).Product.Category.AccountReference, d.TaxPercentage, PurchTaxPercentage = d.PurchaseTaxPercentage })
                          .Select(g => new InvoiceDetail
                          {
                              Name = string.IsNullOrWhiteSpace(g.Key.AccountReference) ? DefaultPhoneInvoiceDetailName : g.Key.AccountReference,
                              UnitPrice = g.Sum(d => d.UnitPrice),
                              TaxPercentage = g.Key.TaxPercentage,
                              PurchasePrice = g.Sum(d => d.PurchasePrice),
                              PurchaseTaxPercentage = g.Key.PurchTaxPercentage,
                              Data = EntityData.Parse(g.SelectMany(d => d.Data.ToList()))
                          }).ToList();

            result.AddRange(Phones);

            // Uses the handset category's reference when one is set and otherwise the carrier's,
            // so every plan sale needs a PhonePlan with a Carrier.
            List<InvoiceDetail> Plans = invoiceDetails.Where(InvoiceDetailFunc.IsPhonePlanSale).ToList().GroupBy(d => new { AccountReference = (((PhonePlanSale)d.Item).Item != null && ((PhonePlanSale)d.Item).Item.Product != null && ((PhonePlanSale)d.Item).Item.Product.Category != null && !((PhonePlanSale)d.Item).Item.Product.Category.AccountReference.IsNullOrEmpty()) ? ((PhonePlanSale)d.Item).Item.Product.Category.AccountReference : ((PhonePlanSale)d.Item).PhonePlan.Carrier.AccountReference, d.TaxPercentage, PurchTaxPercentage = d.PurchaseTaxPercentage })
                            .Select(g => new InvoiceDetail
                            {
                                Name = string.IsNullOrWhiteSpace(g.Key.AccountReference) ? DefaultPlanInvoiceDetailName : g.Key.AccountReference,
                                UnitPrice = g.Sum(d => d.UnitPrice),
                                TaxPercentage = g.Key.TaxPercentage,
                                PurchasePrice = g.Sum(d => d.PurchasePrice),
                                PurchaseTaxPercentage = g.Key.PurchTaxPercentage,
                                Data = EntityData.Parse(g.SelectMany(d => d.Data.ToList()))
                            }).ToList();

            result.AddRange(Plans);

            // Rows from different passes that resolve to the same name and taxes collapse here.
            // For example, an accessory row of 30 and a phone row of 70, both with reference
            // "4-1000" at the same taxes, become one row of 100.
            return result.GroupBy(d => new { d.Name, d.TaxPercentage, PurchTaxPercentage = d.PurchaseTaxPercentage }).Select(g => new InvoiceDetail { Name = g.Key.Name, UnitPrice = g.Sum(d => d.UnitPrice), TaxPercentage = g.Key.TaxPercentage, PurchasePrice = g.Sum(d => d.PurchasePrice), PurchaseTaxPercentage = g.Key.PurchTaxPercentage, Data = EntityData.Parse(g.SelectMany(d => d.Data.ToList())) }).ToList();
        }

        /// <summary>
        /// Group invoice summaries by a specified carrier account name.
        /// Only the plan sale details of each invoice are kept.
        /// </summary>
        /// <param name="invoices">A collection of invoice to group.</param>
        /// <param name="status">Optional revenue extract status the details must have.</param>
        /// <returns>a list of grouped invoice. Each invoice has invoice detail grouped by its account name.</returns>
        public static IList<Invoice> GroupByCarrierAccountName(IEnumerable<Invoice> invoices, ExtractStatus? status = null)
        {
            // Null throws, and an empty sequence yields an empty list.
            invoices.ThrowIfNull<ArgumentNullException>("invoices");

            if (invoices.IsNullOrEmpty()) { return new List<Invoice>(); }

            var result = new List<Invoice>();

            foreach (var invoice in invoices)
            {
                // Filter selected details that sales of a plan
                //
                IEnumerable<InvoiceDetail> invoiceDetails = invoice.Details.Where(InvoiceDetailFunc.IsPhonePlanSale);

                if (status.HasValue)
                {
                    invoiceDetails = invoiceDetails.Where(InvoiceDetailFunc.RevenueExtractStatusIs(status.Value));
                }

                // This replaces the caller's invoice details with the filtered plan sales, so the
                // input invoices are changed.
                invoice.Details = invoiceDetails.ToList();

                // Give details without carrier account name an empty one
                // Because we group details based on it.
                //
                var detailsWithoutPlanOrAccountName = invoice.Details.Where(d => ((PhonePlanSale)d.Item).PhonePlan.Carrier.AccountName == null).ToList();
                int detailsWithoutPlanOrAccountNameCount = detailsWithoutPlanOrAccountName.Count;

                // This writes to the carrier entity itself, so the empty name stays after this
                // call and the ToLower below cannot hit null.
                for (int i = 0; i < detailsWithoutPlanOrAccountNameCount; i++)
                {
                    ((PhonePlanSale)detailsWithoutPlanOrAccountName[i].Item).PhonePlan.Carrier.AccountName = string.Empty;
                }


                // The key is lower-cased and trimmed, so names differing only in case or
                // surrounding spaces share one invoice. Only date and branch are copied, and
                // payments and Data are not carried over.
                var invoiceByCarrier = invoice.Details
                    .GroupBy(d => new
                    {
                        CarrierAccountName = ((PhonePlanSale)d.Item).PhonePlan.Carrier.AccountName.ToLower().Trim()
                    })
                    .Select(g =>
                    {

                        return new Invoice
                        {
                            DatedOn = invoice.DatedOn,
                            Branch = invoice.Branch,
                            Contact = new Customer(g.Key.CarrierAccountName.CapitaliseFirstLetterInEachWord()),
                            Details = g.ToList()
                        };

                    }).ToList();


                result.AddRange(invoiceByCarrier);
            }

            return result;
        }

        /// <summary>
        /// Group invoice summaries by date and branch
        /// and group invoice details by account name.
        /// </summary>
        /// <param name="invoices">source data to group</param>
        /// <param name="processInvoiceDetails">Process on invoice details after grouping is done.</param>
        /// <param name="status">Extract status of sales in the summaries.</param>
        /// <returns>Return a list of summary that grouped by date and branch. Each summary has invoice details that combined under an account</returns>
        public static IList<Invoice> GroupByDateAndBranch(
            IEnumerable<Invoice> invoices,
            GenerateInvoiceDetail processInvoiceDetails = null,
            ExtractStatus status = ExtractStatus.Awaiting)
        {
            // Null throws, and an empty sequence yields an empty list.
            invoices.ThrowIfNull<ArgumentNullException>("invoices");

            if (invoices.IsNullOrEmpty()) { return new List<Invoice>(); }

            var result = new List<Invoice>();

            // The key uses Branch.Code, so every invoice needs a Branch; invoices of branches
            // sharing a code are merged.
            var summaries = invoices
                .GroupBy(d => new { DatedOn = d.DatedOn, BranchCode = d.Branch.Code })
                .Select(g => new
                {
                    Date = g.Key.DatedOn,
                    BranchCode = g.Key.BranchCode,
                    Invoices = g.ToList(),
                })
                .ToList();

            if (summaries.Count == 0) { return result; }

            foreach (var summary in summaries)
            {
                DateTime date = summary.Date;

                // Only the first invoice's Branch object is kept, and the others match it by code
                // only.
                Branch branch = summary.Invoices.First().Branch;

                IEnumerable<InvoiceDetail> details = summary.Invoices.SelectMany(d => d.Details);

                IEnumerable<InvoicePayment> payments = summary.Invoices.SelectMany(d => d.Payments);

                var data = new EntityData();
                data.AddRange(summary.Invoices.SelectMany(d => d.Data));

                // group the details by it account
                //
                if (processInvoiceDetails != null)
                {
                    // Without a processor the raw details of every invoice in the group are kept
                    // ungrouped.
                    details = processInvoiceDetails(details);
                }

                var invoice = new Invoice
                {
                    DatedOn = date,
                    Branch = branch,
                    Details = details.ToList(),
                    Payments = payments.ToList(),
                    Data = data
                };

                result.Add(invoice);
            }

            return result;
        }
    }
}
