/*
 * Takes a till's daily reconciliation from opening through cash changes and closing to deletion,
 * using MaintenanceDataManager. SellDay seeds a fresh location with four paid sales, of which only
 * two (same till, same calendar day) belong to the reconciliation. Tests open the day through
 * DailyReconciliationUpdateReconciliationCollection or DailyReconciliationLoad. MasterCodeOf then
 * shows which invoices were tied to it by their RecMasterCode. Each test uses its own location and
 * day, so tests sharing the database never count each other's sales.
 */
using System;
using System.Linq;
using ValsaVex.Data;
using ValsaVex.Maintenance;
using ValsaVex.Publicmodels.PublicModelInformation;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Daily till reconciliation through MaintenanceDataManager against the SQL
    /// Server stand-in. Each test has its own branch (sale location) and day.
    /// </summary>
    public class ReconciliationTests
    {
        /// <summary>
        /// Till of the reconciled sales; SellDay also sells on till 3 to show other tills are left
        /// out.
        /// </summary>
        private const short Till = 7;

        public ReconciliationTests()
        {
            // xUnit builds a new instance for every test, so this runs before each one.
            Database.EnsureCreated();
        }

        private static MaintenanceDataManager Manager()
        {
            // Uses the sales helpers' branch code so the manager sees the sales made through
            // SalesTests.
            return new MaintenanceDataManager("tester", SalesTests.Branch, "Reconciliation", "");
        }

        /// <summary>A branch of the till's day: a branch row (Discontinued marks branch rows), two
        /// paid sales on the till, one on another till and one on the next day.</summary>
        private static string[] SellDay(string location, DateTime day)
        {
            using (var db = Database.Client())
            {
                // The row's Name is the sale location, so a reconciliation's BranchName matches
                // the SaleLocation of the sales.
                db.SalesRepLists.InsertOnSubmit(new SalesRepList { Name = location, PCode = SalesTests.Branch, Discontinued = true, CreateDate = DateTime.Now, ModifiedDate = DateTime.Now, ModifiedDateUTC = DateTimeOffset.UtcNow, TillPrefix = "" });
                db.SubmitChanges();
            }
            var sales = SalesTests.Manager();
            // Makes a one-line invoice at the given till and time, then pays it in full on the
            // same till: 30 by EFTPOS, any other price in cash.
            Func<decimal, int, DateTime, string> sell = (price, till, when) =>
            {
                var sale = SalesTests.Sale(location, when, SalesTests.Line("R" + price, price));
                sale.Tillid = till;
                var number = sales.CreateSalesInvoiceWithItemsV2(sale);
                PaymentTests.Pay(number, location, price, price == 30m ? "EFTPOS" : "Cash", (short)till);
                return number;
            };
            // The order of the results matters to the asserts. [0] is 30 EFTPOS at 09:00 and [1]
            // is 20 cash at 23:30, both on the test day. [2] is 15 on till 3 and [3] is 11 at
            // 08:00 the next day. Only the first two count, giving 30 + 20 = 50, and the 23:30
            // sale shows the whole calendar day is included.
            return new[] { sell(30m, Till, day.AddHours(9)), sell(20m, Till, day.AddHours(23).AddMinutes(30)), sell(15m, 3, day.AddHours(10)), sell(11m, Till, day.AddDays(1).AddHours(8)) };
        }

        private static int MasterCodeOf(string invoice)
        {
            using (var db = Database.Client())
            {
                var number = int.Parse(invoice);
                // Single throws if the invoice is missing; a RecMasterCode of 0 means the sale is
                // tied to no reconciliation.
                return db.SaleControls.Single(s => s.Invoice == number).RecMasterCode;
            }
        }

        [Fact]
        public void Open_count_cash_and_end_the_day_of_a_till()
        {
            var location = SalesTests.NewLocation();
            var day = new DateTime(2020, 6, 3);
            var invoices = SellDay(location, day);
            var manager = Manager();

            // A header with no details creates the reconciliation and gives it a positive Code.
            var opened = (DailyReconciliation)manager.DailyReconciliationUpdateReconciliationCollection(new DailyReconciliation
            {
                ReconciliationHeader = new DailyReconciliationHeader { BranchName = location, ReconciliationDate = day, Till = Till, CreatedBy = "tester" }
            });
            var master = opened.ReconciliationHeader.Code;
            Assert.True(master > 0);
            // Only the two same-till, same-day invoices point at the new reconciliation; the till
            // 3 and next-day sales stay at 0.
            Assert.Equal(new[] { master, master, 0, 0 }, invoices.Select(MasterCodeOf).ToArray());
            // Reconciliation sums: the day's sales and payments of this till only.
            Assert.Equal(50m, opened.OtherPayments.TotalSalePrice);
            Assert.Equal(50m, opened.TotalOutStanding.TotalSalePrice);
            Assert.Equal(30m, opened.ReconciliationPayDetails.Single(p => p.PayType == "EFTPOS").PayAmount);
            Assert.Equal(20m, opened.ReconciliationPayDetails.Single(p => p.PayType == "Cash").PayAmount);
            Assert.True(opened.ReconciliationPayDetails.All(p => p.ReconConcilePayDetailCode > 0));

            // Opening it again finds the same reconciliation and leaves the pay lines as stored.
            var again = (DailyReconciliation)manager.DailyReconciliationUpdateReconciliationCollection(new DailyReconciliation
            {
                ReconciliationHeader = new DailyReconciliationHeader { BranchName = location, ReconciliationDate = day.AddHours(12), Till = Till },
                ReconciliationDetails = { new DailyReconciliationDetails { MasterCode = master, CashOpen = 100m, CashClose = 0m } }
            });
            Assert.Equal(master, again.ReconciliationHeader.Code);
            Assert.Equal(opened.ReconciliationPayDetails.Select(p => p.ReconConcilePayDetailCode).OrderBy(c => c), again.ReconciliationPayDetails.Select(p => p.ReconConcilePayDetailCode).OrderBy(c => c));
            var drawer = again.ReconciliationDetails.Single();
            Assert.Equal(100m, drawer.CashOpen);

            var cash = new DailyReconciliationCash { MasterCode = master, DailyRecDetailCode = drawer.Code, Amount = 25m, UserName = " tester " };
            // Adding 25 to the 100 opening gives 125. Removing 500 then leaves CashOpen at 0
            // rather than −375, and the cash log, in creation order, holds 125 and then 0.
            Assert.Equal(125m, manager.DailyReconciliationAddCash(cash).CashOpen);
            cash.Amount = 500m;
            Assert.Equal(0m, manager.DailyReconciliationRemoveCash(cash).CashOpen);
            Assert.Equal(new[] { 125m, 0m }, manager.DailyReconciliationCashLogByMasterCode(master).OrderBy(l => l.Code).Select(l => l.AdjustmentAmount).ToArray());
            // A detail code that does not exist gives null instead of a detail.
            Assert.Null(manager.DailyReconciliationAddCash(new DailyReconciliationCash { MasterCode = master, DailyRecDetailCode = drawer.Code + 100000, Amount = 1m, UserName = "tester" }));

            // Ending returns true. The header is then completed (1), and Employees holds "Rep",
            // the sales rep the helper gives every sale.
            var ended = manager.DailyReconciliationEndProcess(new DailyReconciliationHeader { Code = master, BranchName = location, ReconciliationDate = day, Till = Till, Notes = "done", Slip = "S1" });
            Assert.Equal(true, ended);
            var closed = manager.DailyReconciliationLoadByMasterCode(master).ReconciliationHeader;
            Assert.Equal(1, closed.DailyreconciliationCompleted);
            Assert.Equal("Rep", closed.Employees);
            using (var db = Database.Client())
            {
                var number = int.Parse(invoices[0]);
                // Ending stamps the reconciliation day (midnight) as the sale line's RecDate and
                // the payment's ReconciledDate.
                Assert.Equal(day, db.SaleDetails.Single(d => d.Invoice == number).RecDate);
                Assert.Equal(day, db.SalePays.Single(p => p.Invoice == number).ReconciledDate);
            }
            // An unknown master code gives null, not false.
            Assert.Null(manager.DailyReconciliationEndProcess(new DailyReconciliationHeader { Code = master + 100000 }));

            // Deleting unties all four invoices back to 0, and loading by the old code then
            // returns null.
            Assert.True(manager.DailyReconciliationDeleteEntry(master));
            Assert.Equal(new[] { 0, 0, 0, 0 }, invoices.Select(MasterCodeOf).ToArray());
            Assert.Null(manager.DailyReconciliationLoadByMasterCode(master));
        }

        [Fact]
        public void Daily_reconciliation_load_opens_the_till_day_once()
        {
            var location = SalesTests.NewLocation();
            var day = new DateTime(2020, 6, 10);
            var invoices = SellDay(location, day);
            var manager = Manager();

            // usp_cp_DailyRec_CreateLoad: makes the reconciliation and ties the till's sales of the day to it.
            var loaded = manager.DailyReconciliationLoad(day.ToString("yyyy-MM-dd"), location, "1", "tester", Till.ToString());
            // ProcessFlag is true on the load that creates the reconciliation and false on the
            // repeat below.
            Assert.True(loaded.ProcessStatus.ProcessFlag);
            var master = loaded.ReconciliationHeader.Code;
            Assert.Equal(new[] { master, master, 0, 0 }, invoices.Select(MasterCodeOf).ToArray());
            Assert.Equal(day, loaded.ReconciliationHeader.ReconciliationDate);
            Assert.Equal(Till, loaded.ReconciliationHeader.Till);
            Assert.Equal(50m, loaded.OtherPayments.TotalSalePrice);
            Assert.Equal(50m, loaded.TotalOutStanding.TotalSalePrice);
            Assert.Equal(30m, loaded.ReconciliationPayDetails.Single(p => p.PayType == "EFTPOS").PayAmount);
            Assert.Equal(20m, loaded.ReconciliationPayDetails.Single(p => p.PayType == "Cash").PayAmount);

            // Loading again, or opening the day through the LINQ path, finds the same reconciliation and pay lines.
            var again = manager.DailyReconciliationLoad(day.ToString("yyyy-MM-dd"), location, "1", "tester", Till.ToString());
            Assert.False(again.ProcessStatus.ProcessFlag);
            Assert.Equal(master, again.ReconciliationHeader.Code);
            // The LINQ path finds the reconciliation the stored procedure made instead of creating
            // a second one.
            var opened = (DailyReconciliation)manager.DailyReconciliationUpdateReconciliationCollection(new DailyReconciliation
            {
                ReconciliationHeader = new DailyReconciliationHeader { BranchName = location, ReconciliationDate = day, Till = Till }
            });
            Assert.Equal(master, opened.ReconciliationHeader.Code);
            Assert.Equal(loaded.ReconciliationPayDetails.Select(p => p.ReconConcilePayDetailCode).OrderBy(c => c), opened.ReconciliationPayDetails.Select(p => p.ReconConcilePayDetailCode).OrderBy(c => c));
        }
    }
}
