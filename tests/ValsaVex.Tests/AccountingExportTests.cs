/*
 * Checks that sales, carrier revenue and purchases are gathered into accounting-export batches by
 * accounting group and date, and that marking a batch changes which status query finds it. Each
 * test stages its own rows under unique names in the shared database, builds a batch through the
 * list and summary classes, and asserts the totals, tax split, contact and stored extract flags.
 */
using System;
using System.Linq;
using ValsaVex.Accounts;
using ValsaVex.CardFile;
using ValsaVex.Data;
using ValsaVex.Purchasing;
using ValsaVex.Purchasing.Data;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using ValsaVex.Security;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Accounting-export batches of a branch group's sales (and their extract status)
    /// and purchases, through SaleInvoiceList, PurchaseInvoiceList and the summaries against the stand-in.
    /// </summary>
    public class AccountingExportTests
    {
        /// <summary>
        /// Every staged sale line and branch row uses this code, so the branch inserted below
        /// matches the lines through its PCode.
        /// </summary>
        private const short BranchCode = 733;

        /// <summary>
        /// xUnit builds a new instance for each test, so the schema is ensured before every test.
        /// </summary>
        public AccountingExportTests()
        {
            Database.EnsureCreated();
        }

        /// <summary>
        /// Builds one sale line awaiting extraction, with the same rate in Gst and SalesTax and a
        /// cost of half the price, e.g. 22.00 costs 11.00.
        /// </summary>
        private static SaleDetails Line(string barcode, decimal price, decimal taxRate)
        {
            return new SaleDetails { AccBarcode = barcode, AccDesc = "Item " + barcode, AccSale = true, SalePrice = price, PurchPrice = price / 2, Gst = taxRate, SalesTax = taxRate, BranchCode = BranchCode, SuppProdCode = barcode, Supplier = "Supplier", MeasuredQty = 1, IsDocketPrinted = false, SaleExtractStatus = (int)ExtractStatus.Awaiting, PurchDate = DateTime.Today, ModifiedDateUTC = DateTimeOffset.UtcNow, SalesubDetails = new System.Data.Linq.EntitySet<SalesSubDetails>() };
        }

        [Fact]
        public void Batch_a_groups_sales_and_mark_them_extracted()
        {
            // A fresh group name keeps rows left in the shared database by other runs out of the
            // group queries.
            var group = "G" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var location = SalesTests.NewLocation();
            var day = new DateTime(2021, 9, 1);
            using (var db = Database.Client())
            {
                // XeroGroupName puts the location in the group, and PCode ties it to the sale
                // lines' BranchCode.
                db.SalesRepLists.InsertOnSubmit(new SalesRepList { Name = location, PCode = BranchCode.ToString(), Discontinued = true, XeroGroupName = group, CreateDate = DateTime.Now, ModifiedDate = DateTime.Now, ModifiedDateUTC = DateTimeOffset.UtcNow, TillPrefix = "" });
                db.SubmitChanges();
            }
            // The header totals agree with the lines: 22 + 11 = 33, of which 3 is tax.
            var sale = new SaleControl { BranchCode = BranchCode, SaleDate = day.AddHours(11), SalesRep = "Rep", TotalSalePrice = 33m, TotalTaxAmount = 3m, ModifiedDateUTC = DateTimeOffset.UtcNow };
            sale.SaleDetails.Add(Line("X1", 22m, 10m));
            sale.SaleDetails.Add(Line("X2", 11m, 10m));
            var number = new SalesManager().CreateSaleInvoiceForCollection(sale).Invoice;
            Assert.True(new SalesDataManager().InvoiceHasItemsToExtract(number.ToString()));

            var list = new SaleInvoiceList();
            // The range runs from day to day, and the 11:00 sale on that day falls inside it.
            Assert.Equal(new[] { number }, list.GetAccountingGroupInvoiceNumbers(group, day, day, ExtractStatus.Awaiting).ToArray());
            var invoices = list.GetAccountingGroupInvoices(group, day, day, ExtractStatus.Awaiting);
            Assert.Equal(33m, invoices.Single().Total);

            var sales = new DailySaleSummary(invoices);
            var batch = sales.ToList();
            var summary = batch.Single();
            Assert.Equal(location, summary.Branch.Name);
            Assert.Equal(33m, summary.Details.Sum(d => d.UnitPrice));
            // One line per account and tax rate; 10% tax included in 33.00 is 3.00.
            Assert.Equal(10m, summary.Details.Single().TaxPercentage);
            Assert.Equal(3m, summary.Details.Single().TaxAmount);
            // 33 × 10 / 110 = 3 tax, leaving 30 ex tax.
            Assert.Equal(30m, summary.Details.Single().ExTaxUnitPrice);

            // The exporter names the accounting contact of each summary before it posts the batch.
            summary.Contact = new ValsaVex.CardFile.Customer("Cash Sales");
            // Marking the batch is expected to move the invoice from the Awaiting query to the
            // Extracted one and to update every stored line.
            sales.UpdateExtractStatus(batch, ExtractStatus.Extracted);
            Assert.Empty(list.GetAccountingGroupInvoiceNumbers(group, day, day, ExtractStatus.Awaiting));
            Assert.Equal(new[] { number }, list.GetAccountingGroupInvoiceNumbers(group, day, day, ExtractStatus.Extracted).ToArray());
            Assert.False(new SalesDataManager().InvoiceHasItemsToExtract(number.ToString()));
            using (var db = Database.Client())
            {
                Assert.All(db.SaleDetails.Where(d => d.Invoice == number).ToList(), d => Assert.Equal((int)ExtractStatus.Extracted, d.SaleExtractStatus));
            }
        }

        [Fact]
        public void Carrier_revenue_without_a_received_date_is_marked_extracted()
        {
            var day = new DateTime(2021, 9, 3);
            // A zero price leaves the rebate as the only amount on the plan line.
            var plan = Line("PL" + Guid.NewGuid().ToString("N").Substring(0, 8), 0m, 10m);
            // The line is stored directly under a fixed invoice number; Carrier and PlanType make
            // CreateInvoiceDetail return a PhonePlanSale.
            plan.Invoice = 7330001; plan.Carrier = "Telco"; plan.PlanType = "Plan 50";
            // With RebateDate null, the payment is expected to be dated on the invoice's day.
            plan.RebateRecAmt = 40m; plan.RebateDate = null; plan.IsRebateRecAmtExtracted = (int)ExtractStatus.Awaiting;
            using (var db = Database.Client())
            {
                db.SaleDetails.InsertOnSubmit(plan);
                db.SubmitChanges();
            }
            var detail = SaleDetailsSelector.CreateInvoiceDetail(plan);
            ((PhonePlanSale)detail.Item).PhonePlan.Carrier.PaymentType = new ValsaVex.Maintenance.Payment { Id = 1, Name = "Telco" };
            var invoice = new Invoice { DatedOn = day.AddHours(11), Branch = new ValsaVex.Branch { Code = BranchCode.ToString(), Name = "Branch" } };
            invoice.Details.Add(detail);

            var revenue = new CarrierRevenuePaymentSummary(new System.Collections.Generic.List<Invoice> { invoice });
            var batch = revenue.ToList(ExtractStatus.Awaiting);
            Assert.Equal(40m, batch.Single().Payments.Single().Amount);
            // The invoice is at 11:00, but the payment date is expected to be the bare day.
            Assert.Equal(day, batch.Single().Payments.Single().Date);

            revenue.UpdateExtractStatus(batch, ExtractStatus.Extracted);
            using (var db = Database.Client())
            {
                // Carrier revenue keeps its flag in IsRebateRecAmtExtracted, not in
                // SaleExtractStatus.
                Assert.Equal((int)ExtractStatus.Extracted, db.SaleDetails.Single(d => d.Code == plan.Code).IsRebateRecAmtExtracted);
            }
        }

        [Fact]
        public void Purchase_batch_bills_the_suppliers_master()
        {
            var u = Guid.NewGuid().ToString("N").Substring(0, 8);
            var location = Stage.Branch("PB" + u, b => b.XeroGroupName = "G" + u).Name;
            var day = new DateTime(2021, 9, 2);
            // The card-file supplier is saved with the name the stock movement will carry, and its
            // fourth argument is the name the contact is expected to take.
            new CustomerRelationManager(User.CreateSystemUser(), "Card File").AddSupplier(CustomerTests.NewSupplier("Bolt North " + u, "Trade", null, "Bolt Distributors " + u));
            using (var db = Database.Client())
            {
                // The movement is linked to the branch by name and to the supplier by SupplierId,
                // and it waits for extraction.
                db.StockMovementAudits.InsertOnSubmit(new StockMovementAudits { Branch = location, PurDate = day, MovDate = day, SupplierId = "Bolt North " + u, SupplierInv = "INV" + u, AccBarcode = "BN" + u, AccType = "Bolt", PriceCost = 20m, Gst = 10m, IsMovExtracted = (int)ExtractStatus.Awaiting });
                db.SubmitChanges();
            }

            var purchases = new PurchaseInvoiceList().GetAllByAccountingGroupNameDateRangeAndExtractionStatus("G" + u, day, day, ExtractStatus.Awaiting, false);
            Assert.Equal("Bolt Distributors " + u, new PurchaseSummary(purchases).ToList().Single().Contact.Name);
        }
    }
}
