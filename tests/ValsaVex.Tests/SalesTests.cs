/*
 * Drives POS invoices through SalesManager and SalesDataManager against the shared test database.
 * It covers creation, refund, void and delete, lookups by number and date range, day reports,
 * change sync, and adverts with hit tracking. Line and Sale fill in fixed branch, price and tax
 * fields, so each test states only barcodes, prices, dates and sub-lines. Each sales test writes
 * under a fresh sale location and filters its results by it, keeping other tests' rows and earlier
 * runs out of the asserts. Where a lookup or report needs payments, PaymentTests.Pay records them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Internal.Sales.Entity;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Sales;
using ValsaVex.Web;
using ValsaVex.Sales.Entity;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// POS sales invoices through SalesManager / SalesDataManager against the
    /// SQL Server stand-in. Each test works on its own sale location.
    /// </summary>
    public class SalesTests
    {
        /// <summary>
        /// Every line and sale built by the helpers below uses this branch unless a test overrides
        /// it.
        /// </summary>
        internal const string Branch = "101";

        public SalesTests()
        {
            // xUnit makes a new instance for each test, so this runs before every one.
            Database.EnsureCreated();
        }

        internal static string NewLocation()
        {
            // Twelve hex characters of a new Guid; tests filter results by this location to ignore
            // other sales in the shared database.
            return "Shop" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// The purchase price is half the sale price, which the performance report relies on: lines
        /// of 40 and 5 give 20 + 2.5 = 22.5. Each sub-line name becomes a sub-line priced 1.5, with
        /// the name also used as its barcode.
        /// </summary>
        internal static SaleDetailsEntity Line(string barcode, decimal price, params string[] subLines)
        {
            var line = new SaleDetailsEntity
            {
                Barcode = barcode,
                ProductDescription = "Item " + barcode,
                IsProductSale = true,
                ItemNote = string.Empty,
                SupplierName = "Supplier",
                SalePrice = price,
                PurchasePrice = price / 2,
                BranchCode = Branch,
                ProductCode = barcode,
                SalesTax = 10m,
                Gst = 10m,
                MeasuredQty = 1,
                IsDocketPrinted = false
            };
            foreach (var name in subLines)
            {
                line.SalesSubLineList.Add(new SalesSublineEntity { ProductItemName = name, ProductBarcode = name, ProductGroupName = "Extras", SalePrice = 1.5m, ProductGST = 0.2m, ItemStatus = "Active", ItemType = "Extra", CreatedBy = "tester" });
            }
            return line;
        }

        /// <summary>
        /// The total adds the line prices only, not the sub-line prices. Tax is the total over 11,
        /// rounded to cents: lines of 20 and 10 give 30, and 30 / 11 = 2.7272... is stored as 2.73.
        /// </summary>
        internal static SalesControlEntity Sale(string location, DateTime date, params SaleDetailsEntity[] lines)
        {
            return new SalesControlEntity
            {
                BranchCode = Branch,
                SaleLocation = location,
                SaleDate = date,
                SalesRep = "Rep",
                NotesInv = string.Empty,
                InternalRef = string.Empty,
                CreatedBy = "tester",
                TotalSalePrice = lines.Sum(l => l.SalePrice),
                TotalTaxAmount = Math.Round(lines.Sum(l => l.SalePrice) / 11, 2),
                InvStatus = 2,
                Tillid = 1,
                SaleDetails = lines.ToList()
            };
        }

        internal static SalesManager Manager()
        {
            return new SalesManager("tester", Branch, "Sales");
        }

        [Fact]
        public void Invoice_numbers_of_a_two_digit_branch_run_on_after_its_code()
        {
            // Branch 12 replaces the default, to see how a two-character code leads the invoice
            // number.
            var manager = new SalesManager("tester", "12", "Sales");
            var location = NewLocation();
            var numbers = new[] { Line("C1", 10m), Line("C2", 10m) }.Select(line =>
            {
                var sale = Sale(location, DateTime.Today, line);
                // Both the header and the line take the branch code, since Line set the default
                // one on the line.
                sale.BranchCode = line.BranchCode = "12";
                return manager.CreateSalesInvoiceWithItemsV2(sale);
            }).ToList();
            Assert.StartsWith("12", numbers[0]);
            // Two invoices created in a row get numbers that start with the branch code and follow
            // each other by one.
            Assert.Equal(int.Parse(numbers[0]) + 1, int.Parse(numbers[1]));
        }

        [Fact]
        public void Create_refund_void_and_delete_an_invoice()
        {
            var manager = Manager();
            var location = NewLocation();
            // Line A1 carries one sub-line and B2 none; the invoice number comes back as a string.
            var number = manager.CreateSalesInvoiceWithItemsV2(Sale(location, DateTime.Today, Line("A1", 20m, "Case"), Line("B2", 10m)));
            Assert.False(string.IsNullOrEmpty(number));

            var created = manager.GetInvoiceDetailsByInvoiceNumberV2(number);
            Assert.Equal(location, created.SaleLocation);
            Assert.Equal(30m, created.TotalSalePrice);
            // The stored tax is the value Sale computed, 30 / 11 rounded to 2.73.
            Assert.Equal(2.73m, created.TotalTaxAmount);
            Assert.Equal(new[] { "A1", "B2" }, created.SaleDetails.Select(d => d.Barcode).OrderBy(b => b).ToArray());
            Assert.Single(created.SaleDetails.Single(d => d.Barcode == "A1").SalesSubLineList);

            // A line that was never refunded has no RfndCode: 0 and no e-pay transaction to refund.
            var plain = created.SaleDetails.Single(d => d.Barcode == "B2").ItemCode;
            Assert.Equal(0, new SalesDataManager().GetPurchaseInvoiceDetailId(plain));
            Assert.Equal(string.Empty, manager.GetEpayTransactionIdForRefund(plain));

            // The discount on a measured line: over the whole quantity for the total, on one unit for the price.
            var measured = Line("M1", 10m);
            measured.MeasuredQty = 3;
            measured.Discount = 15;
            // The expected 4.50 is 15 percent of the whole quantity's price, 3 × 10 = 30.
            Assert.Equal(4.50m, measured.SalesTotalWithDiscountCalculation());
            Assert.Equal(-8.50m, measured.SalepriceWithDiscountValue());

            var sold = created.SaleDetails.Single(d => d.Barcode == "A1");
            // A refund line carries the negative price and, in RefundDetailCode, the item code of
            // the sold line it reverses.
            var refundLine = Line("A1", -20m, "Case");
            refundLine.RefundDetailCode = sold.ItemCode;
            var refund = manager.CreateRefundInvoiceWithItemsV2(Sale(location, DateTime.Today, refundLine));
            Assert.False(string.IsNullOrEmpty(refund));
            Assert.NotEqual(number, refund);
            // The refund gets its own invoice number, which ContainsRefund recognises as a refund.
            Assert.True(manager.ContainsRefund(int.Parse(refund)));
            var refunded = manager.GetInvoiceDetailsByInvoiceNumberV2(refund).SaleDetails.Single();
            Assert.Equal(sold.ItemCode, refunded.RefundDetailCode);
            // The refunded sub-line is stored with a negative price, though Line built it at 1.5.
            Assert.True(manager.GetInvoiceDetailsByInvoiceNumberV2(refund).SaleDetails.Single().SalesSubLineList.All(s => s.SalePrice < 0));

            // Voiding names the refund invoice, its line and the sold line that line pointed at.
            Assert.True(manager.VoidSaleItemList(new SalesRefundCancelItems
            {
                Invoicenumber = refund,
                SalerefundItems = new List<SaleRefundItems> { new SaleRefundItems { ItemCode = refunded.ItemCode, RefundItemCode = sold.ItemCode } }
            }));
            // After the void the refund header's status is 4, and the sold line on the first
            // invoice has lost its RefundDetailCode.
            Assert.Equal(4, manager.GetInvoiceHeaderOnlyByInvoiceNumber(refund).InvStatus);
            Assert.Null(manager.GetInvoiceByInvoiceNumberAndLineCodeV2(number, sold.ItemCode).SaleDetails.Single().RefundDetailCode);

            // Deleting takes the number as an int; afterwards the full lookup returns null.
            Assert.True(manager.DeleteInvoicecompletelyByInvoicenumberV2(int.Parse(number)));
            Assert.Null(manager.GetInvoiceDetailsByInvoiceNumberV2(number));
        }

        [Fact]
        public void Lookups_by_number_and_date_range_with_lines_and_payments()
        {
            var manager = Manager();
            var location = NewLocation();
            var day = new DateTime(2019, 3, 14);
            // The first sale is in the afternoon of the day and the second on the next day, which
            // sets up the day bounds of the range lookups below.
            var number = manager.CreateSalesInvoiceWithItemsV2(Sale(location, day.AddHours(15), Line("C3", 40m)));
            var next = manager.CreateSalesInvoiceWithItemsV2(Sale(location, day.AddDays(1), Line("D4", 5m)));
            // A cash payment of 40 on the first invoice, for the lookups that also return
            // payments.
            PaymentTests.Pay(number, location, 40m, "Cash");

            var withPay = manager.GetSalesBySalesInvoiceNumber(number);
            Assert.Equal(40m, withPay.SalePayEntity.Single().PayAmt);
            Assert.Equal("C3", withPay.SaleDetails.Single().Barcode);
            // The header-only lookup leaves SaleDetails null.
            Assert.Null(manager.GetInvoiceHeaderOnlyByInvoiceNumber(number).SaleDetails);
            // A number with a leading letter finds nothing, and the lookup returns null.
            Assert.Null(manager.GetSalesBySalesInvoiceNumber("x" + number));
            var code = withPay.SaleDetails.Single().ItemCode;
            Assert.Equal(code, manager.GetInvoiceByInvoiceNumberAndLineCode(number, code).SaleDetails.Single().ItemCode);

            // Calendar days, both ends inclusive, whatever the time of day of the sale.
            var firstDay = manager.GetSalesBySalesDateRange(day, day, Branch).Where(s => s.SaleLocation == location).ToList();
            Assert.Equal(new[] { int.Parse(number) }, firstDay.Select(s => s.Invoice).ToArray());
            Assert.Equal(40m, firstDay.Single().SalePayEntity.Single().PayAmt);
            // Without a branch argument both days' sales come back, while branch 999 gets none of
            // them.
            Assert.Equal(2, manager.GetSalesBySalesDateRange(day, day.AddDays(1)).Count(s => s.SaleLocation == location));
            Assert.Empty(manager.GetSalesBySalesDateRange(day, day.AddDays(1), "999").Where(s => s.SaleLocation == location));
            // The large-period query returns both invoices, each with its one line, plus the
            // payment on the first.
            var large = manager.GetSalesDatePeriodLarge(day, day.AddDays(1)).Where(s => s.SaleLocation == location).ToList();
            Assert.Equal(new[] { "C3", "D4" }, large.Select(s => s.SaleDetails.Single().Barcode).OrderBy(b => b).ToArray());
            Assert.Equal(40m, large.Single(s => s.Invoice.ToString() == number).SalePayEntity.Single().PayAmt);

            var sent = day.AddDays(-3);
            using (var db = Database.Client())
            {
                // The contract-sent date is set straight in the table, since no call in this test
                // sets it.
                db.SaleDetails.Single(d => d.Code == code).ContractSentDt = sent;
                db.SubmitChanges();
            }
            // The detailed report carries the line's contract dates; the received date was never
            // set and stays null.
            var detailed = new SalesDataManager().GetSaleInformationDetails(day, day).Single(s => s.SaleLocation == location);
            Assert.Equal(sent, detailed.InvoiceLineDetails.Single().ContractSentDt);
            Assert.Null(detailed.InvoiceLineDetails.Single().ContractRecDt);
        }

        [Fact]
        public void Product_sales_and_performance_reports_of_a_day()
        {
            var manager = Manager();
            var location = NewLocation();
            var day = new DateTime(2019, 5, 20);
            // One invoice of two lines on the day, and another on the next day that the day's
            // reports must leave out.
            var number = manager.CreateSalesInvoiceWithItemsV2(Sale(location, day.AddHours(10), Line("P1", 40m), Line("P2", 5m)));
            manager.CreateSalesInvoiceWithItemsV2(Sale(location, day.AddDays(1).AddHours(10), Line("P1", 40m)));
            PaymentTests.Pay(number, location, 45m, "Cash");
            var data = new SalesDataManager();

            // Product report (sp_Api_Report_SalesProductDaterange): the branch's lines of the range, by description.
            var report = data.GetProductSalesBySaleDateRange(day, day.AddHours(23).AddMinutes(59), Branch).Single(r => r.BranchName == location);
            // Two lines on this location's invoice for the branch; the P1 summary holds one sale
            // of 40, linked to the invoice and its cash payment.
            Assert.Equal(2, report.ItemCount);
            var p1 = report.SalesProducSummary.Single(s => s.ProductDescription == "Item P1");
            Assert.Equal(1, p1.Total);
            Assert.Equal(40m, p1.TotalSaleValue);
            Assert.Equal(number, p1.SalesItemProductInformationlist.Single().Invoice);
            Assert.Equal("Cash", p1.SalesItemProductInformationlist.Single().PayType);
            // Branch 999 sees none of this location's rows.
            Assert.DoesNotContain(data.GetProductSalesBySaleDateRange(day, day.AddHours(23).AddMinutes(59), "999"), r => r.BranchName == location);

            // Performance report (view Reporting.Sale), by branch: the end date's whole day is in the range.
            var byBranch = data.GetSalesPerformanceBySearchCriteria(new SalesPerformaceSearchCriteria { StartDate = day, EndDate = day, ReportArea = ValsaVex.Tool.GlobalEnumeration.SalesPerformanceArea.Branch })
                .Single(r => r.Category == location);
            // Only the day's two lines count, even though EndDate is the bare date: quantity 2,
            // sales 40 + 5 = 45, and purchase 20 + 2.5 = 22.5 from Line's halving.
            Assert.Equal(2, byBranch.Quantity);
            Assert.Equal(45m, byBranch.SalesPrice);
            Assert.Equal(22.5m, byBranch.PurchasePrice);
        }

        [Fact]
        public void Sync_returns_what_changed_since_the_cutoff()
        {
            var manager = Manager();
            var location = NewLocation();
            // Two seconds back, so the sale written next falls after the cutoff despite small
            // timing differences.
            var before = DateTime.Now.AddSeconds(-2);
            var line = Line("E5", 12m, "Strap");
            // The line's LastUpdated is set to now, so it counts as changed after the cutoff.
            line.LastUpdated = DateTime.Now;
            var number = int.Parse(manager.CreateSalesInvoiceWithItemsV2(Sale(location, DateTime.Today, line)));
            PaymentTests.Pay(number.ToString(), location, 12m, "Cash");

            // Each of the four lists, for headers, lines, sub-lines and payments, must hold rows
            // of the new invoice.
            var local = manager.GetSalesdataLastModified(before);
            Assert.Contains(local.salesheaderlist, h => h.Invoice == number && h.SaleLocation == location);
            Assert.Contains(local.salesdetailslist, d => d.InvoiceNumber == number.ToString() && d.Barcode == "E5");
            Assert.Contains(local.salessublineitemlist, s => s.InvoiceNumber == number && s.ProductItemName == "Strap");
            Assert.Contains(local.salepay, p => p.Invoice == number);

            // A cutoff five minutes ahead must not return this invoice; the result may also be
            // null when nothing matches.
            var later = manager.GetSalesdataLastModified(DateTime.Now.AddMinutes(5));
            Assert.True(later == null || later.salesheaderlist.All(h => h.Invoice != number));
        }

        [Fact]
        public void Sync_in_utc_returns_what_changed_since_the_cutoff()
        {
            var manager = Manager();
            var location = NewLocation();
            // The same checks with a UTC DateTimeOffset cutoff, here without setting LastUpdated
            // on the line.
            var beforeUtc = DateTimeOffset.UtcNow.AddSeconds(-2);
            var number = int.Parse(manager.CreateSalesInvoiceWithItemsV2(Sale(location, DateTime.Today, Line("F6", 12m, "Strap"))));
            PaymentTests.Pay(number.ToString(), location, 12m, "Cash");

            var utc = manager.GetSalesdataLastModifiedUTC(beforeUtc);
            Assert.Contains(utc.salesheaderlist, h => h.Invoice == number);
            Assert.Contains(utc.salesdetailslist, d => d.InvoiceNumber == number.ToString());
            Assert.Contains(utc.salessublineitemlist, s => s.InvoiceNumber == number);
            Assert.Contains(utc.salepay, p => p.Invoice == number);

            var laterUtc = manager.GetSalesdataLastModifiedUTC(DateTimeOffset.UtcNow.AddMinutes(5));
            Assert.True(laterUtc == null || laterUtc.salesheaderlist.All(h => h.Invoice != number));
        }

        [Fact]
        public void Ads_by_category_and_a_hit_through_the_tracker_url()
        {
            // A unique title lets the asserts pick these two ads out from any others in the
            // central database.
            var title = "Ad " + Guid.NewGuid().ToString("N");
            Guid banner = Guid.NewGuid(), shop = Guid.NewGuid();
            using (var db = Database.Central())
            {
                // Ads are made by the back office; here straight into the table (Id is the key it gives).
                const string insert = "INSERT INTO Advertisement (Id, Title, ImageUrl, Url, CategoryCode, CompanyCode, HitCounter, CreateDate) VALUES ({0}, {1}, {2}, {3}, {4}, 'CO', 0, {5})";
                // ExecuteCommand sends the values as parameters in place of the {0} to {5}
                // placeholders; the two rows differ in id, category code, image and target.
                db.ExecuteCommand(insert, banner, title, "b.png", "http://ads.example/b", "BNR", DateTime.Now);
                db.ExecuteCommand(insert, shop, title, "", "http://ads.example/s", "SFS", DateTime.Now);
            }

            var manager = new ValsaVex.Internal.Sales.SalesManager();
            // The row with the banner code comes back typed as BannerAdvert, with its image.
            var bannerAd = Assert.IsType<BannerAdvert>(manager.GetAllAdsByCategory(AdvertCategory.Banner).Single(a => a.Title == title));
            Assert.Equal("b.png", bannerAd.ImageUrl);
            // The other row is found under ShopForSale with a one-day TimeSpan argument, and a
            // category neither row has returns nothing.
            Assert.Equal(shop, manager.GetAllAdsByCategory(AdvertCategory.ShopForSale, TimeSpan.FromDays(1)).Single(a => a.Title == title).Id);
            Assert.Empty(manager.GetAllAdsByCategory(AdvertCategory.MemberSeekingProduct).Where(a => a.Title == title));

            // The tracker builds links to the page given here and names SalesManager as its
            // custodian type.
            var tracker = new HitTracker("http://shop.example/ad.aspx") { CustodianType = typeof(ValsaVex.Internal.Sales.SalesManager) };
            var url = tracker.GetUrl(bannerAd);
            // The link carries the ad's id in its i parameter, and the encoded custodian name
            // decodes back to the same type.
            Assert.Contains("i=" + banner, url);
            Assert.Equal(typeof(ValsaVex.Internal.Sales.SalesManager), HitTracker.Decode(tracker.GetEncodedCustodianName()));
            tracker.Id = banner.ToString();
            tracker.UserHostAddress = "10.1.2.3";
            // A hit for the id returns the ad's target and writes one hit log row with the
            // caller's host address.
            Assert.Equal("http://ads.example/b", tracker.Hit());
            using (var db = Database.Central())
            {
                Assert.Equal(1, db.AdvertHitLogs.Count(h => h.AdvertisementId == banner && h.IpAddress == "10.1.2.3"));
            }
            // An empty host address is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => manager.IncrementHitCounter(banner.ToString(), ""));
        }
    }
}
