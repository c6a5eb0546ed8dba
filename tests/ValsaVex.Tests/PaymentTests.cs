/*
 * Checks invoice payment bookkeeping and payment setup against a real database. Invoices come from
 * the SalesTests helpers. Payments are then added, edited and removed through SalesDataManager,
 * and each step is checked both through the manager and against the sale header's
 * TotalPaymentAmount read directly. The other tests cover payment types across
 * MaintenanceDataManager and PaymentMaintenanceManager, and due dates from PaymentTermList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;
using ValsaVex.PaymentMaintenance;
using ValsaVex.PaymentMaintenance.Entity;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Payments on invoices (SalesDataManager), payment types and payment terms against
    /// the SQL Server stand-in.
    /// </summary>
    public class PaymentTests
    {
        public PaymentTests()
        {
            Database.EnsureCreated();
        }

        /// <summary>
        /// The invoice number arrives as a string and is parsed, so it must be numeric. All dates
        /// are set to now and the reference is left empty.
        /// </summary>
        internal static SalePay NewPay(string invoice, string location, decimal amount, string payType, short till = 1)
        {
            return new SalePay
            {
                Invoice = int.Parse(invoice),
                SaleLocation = location,
                PayAmt = amount,
                PayType = payType,
                TillId = till,
                DatePaid = DateTime.Now,
                Referenace = string.Empty,
                Createddate = DateTime.Now,
                LastUpdated = DateTime.Now
            };
        }

        /// <summary>
        /// Adds the payment through a new manager for the test branch and fails the test at once if
        /// nothing comes back. SequenceNumber on the result numbers payments within their invoice.
        /// </summary>
        internal static ValsaVex.Publicmodels.PublicModelInformation.Payment Pay(string invoice, string location, decimal amount, string payType, short till = 1)
        {
            var payment = new SalesDataManager("tester", SalesTests.Branch, "Sales", "").AddPaymentForInvoiceNumber(NewPay(invoice, location, amount, payType, till));
            Assert.NotNull(payment);
            return payment;
        }

        /// <summary>
        /// Reads the totals straight from the sale header row, apart from any manager.
        /// </summary>
        private static SalesControlHeader Header(string invoice)
        {
            using (var db = Database.Client())
            {
                var number = int.Parse(invoice);
                var h = db.SaleControls.Single(s => s.Invoice == number);
                return new SalesControlHeader { Total = h.TotalSalePrice, Paid = h.TotalPaymentAmount };
            }
        }

        private class SalesControlHeader
        {
            public decimal Total;
            public decimal Paid;
        }

        [Fact]
        public void Take_edit_and_remove_payments_keeps_the_paid_total()
        {
            var location = SalesTests.NewLocation();
            var invoice = SalesTests.Manager().CreateSalesInvoiceWithItemsV2(SalesTests.Sale(location, DateTime.Today, SalesTests.Line("P1", 100m)));
            var data = new SalesDataManager("tester", SalesTests.Branch, "Sales", "");

            var first = Pay(invoice, location, 60m, "Cash");
            var second = Pay(invoice, location, 30m, "EFTPOS");
            Assert.Equal(new byte[] { 1, 2 }, new[] { first.SequenceNumber, second.SequenceNumber });
            // 60 + 30 gives 90, both on the header and in the manager's total.
            Assert.Equal(90m, Header(invoice).Paid);
            Assert.Equal(90m, data.GetPaymentsPaidTotalAmount(int.Parse(invoice)));

            var edit = data.GetPayments(int.Parse(invoice)).Single(p => p.SeqNo == 2);
            edit.PayAmt = 40m;
            // Raising the second payment from 30 to 40 moves the header's paid total to 60 + 40 =
            // 100.
            var edited = data.EditPaymentEntry(edit);
            Assert.Equal(40m, edited.PaidAmount);
            Assert.Equal(100m, Header(invoice).Paid);

            // This payment carries an existing Id but a different invoice. The edit is refused
            // with null, so both must match.
            var stranger = NewPay(invoice, location, 1m, "Cash");
            stranger.Id = first.Code;
            stranger.Invoice = int.Parse(invoice) + 100000;
            Assert.Null(data.EditPaymentEntry(stranger));

            Assert.True(data.RemovePaymentByPaymentCode(first.Code));
            Assert.Equal(new[] { second.Code }, data.GetPayments(int.Parse(invoice)).Select(p => p.Id).ToArray());
            Assert.False(data.RemovePaymentByPaymentCode(first.Code));
            // After a removal, the next payment gets sequence 3; number 1 is not reused.
            Assert.Equal(3, Pay(invoice, location, 5m, "Cash").SequenceNumber);

            // The location is passed upper-cased and still matches. Only the remaining payments
            // count: Cash 5 and EFTPOS 40.
            var summary = data.GetSalePaymentSummaryByBranchListAndPaiddate(DateTime.Today, DateTime.Today.AddDays(1), new List<string> { location.ToUpper() });
            var items = summary.Single().PayItems;
            Assert.Equal(5m, items.Single(i => i.PayType == "Cash").TotalPayAmount);
            Assert.Equal(40m, items.Single(i => i.PayType == "EFTPOS").TotalPayAmount);
        }

        [Fact]
        public void Over_payment_is_refused_once_payments_exist()
        {
            var location = SalesTests.NewLocation();
            var invoice = SalesTests.Manager().CreateSalesInvoiceWithItemsV2(SalesTests.Sale(location, DateTime.Today, SalesTests.Line("P2", 100m)));
            var data = new SalesDataManager();
            var number = int.Parse(invoice);

            Pay(invoice, location, 60m, "Cash");
            // With 60 paid on 100, exactly 40 is accepted and 40.01 is not. An invoice that does
            // not exist also returns false.
            Assert.True(data.CheckForOverPaymentByInvoiceNumber(number, 40m));
            Assert.False(data.CheckForOverPaymentByInvoiceNumber(number, 40.01m));
            Assert.False(data.CheckForOverPaymentByInvoiceNumber(number + 900000, 1m));
        }

        [Fact]
        public void Payment_types_by_name_and_group()
        {
            // Twelve characters of name unique to this run, so the lookups by name hit only this
            // type.
            var name = "PT" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var maintenance = new MaintenanceDataManager("tester", SalesTests.Branch, "Maintenance", "");
            var added = maintenance.AddPaymentType(new PayTypes { PayType = name, SeqNo = 3, Eftpos = "None", SurchargeType = "FlatRate", SurchargeActive = false, SurchargeRate = 0, SurchargeBarcode = "", PaymentGroup = "" });
            Assert.True(added.Code > 0);
            Assert.Equal(added.Code, maintenance.GetPaymentTypeByName(name).Code);

            added.OnAccount = true;
            added.BaseRate = 1.5m;
            var updated = new MaintenanceDataManager("tester", SalesTests.Branch, "Maintenance", "").UpdatePaymentType(added);
            // The update reflects the OnAccount flag set on the object passed in.
            Assert.True(updated.OnAccount);

            // The manager maps the pay type of the name asked for, not whichever row is last.
            maintenance.AddPaymentType(new PayTypes { PayType = name + "Z", SeqNo = 4, Eftpos = "None", SurchargeType = "FlatRate", SurchargeActive = false, SurchargeRate = 0, SurchargeBarcode = "", PaymentGroup = "" });
            var entity = new PaymentMaintenanceManager().GetPayTypeByName(name);
            Assert.Equal(added.Code, entity.Id);
            Assert.Equal(name, entity.Name);
            // A type flagged OnAccount is mapped to the OnAccount group.
            Assert.Equal(PayTypeGroup.OnAccount, entity.PayTypeGroup);

            // SavePayType stores what the caller gave, and it is read back the same.
            var voucher = new PayType { Name = "Gift Voucher" + name, OrderId = 7, BgColor = "Gold", PaymentGroup = "Vouchers", IsRefMandatory = true, SurchargeActive = true, SurchargeBarcode = "SUR", SurchargeType = SurchargeType.Percentage, SurchargeRate = 1.5, EFTPOSType = EFTPOSType.Integrated, PayTypeGroup = PayTypeGroup.EFTPOS };
            new PaymentMaintenanceManager().SavePayType(voucher);
            var saved = new PaymentMaintenanceManager().GetPayTypeByName(voucher.Name);
            Assert.True(saved.Id > 0);
            // Both sides are compared as object arrays, so one assert covers every field and a
            // failure shows the full set.
            Assert.Equal(new object[] { voucher.Name, 7, "Gold", "Vouchers", true, true, "SUR", SurchargeType.Percentage, 1.5, EFTPOSType.Integrated, PayTypeGroup.EFTPOS },
                new object[] { saved.Name, saved.OrderId, saved.BgColor, saved.PaymentGroup, saved.IsRefMandatory, saved.SurchargeActive, saved.SurchargeBarcode, saved.SurchargeType, saved.SurchargeRate, saved.EFTPOSType, saved.PayTypeGroup });
        }

        [Fact]
        public void Payment_term_due_dates()
        {
            var name = "Term" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var terms = new PaymentTermList();
            var id = terms.Add(new PaymentTerm { Name = name, Days = 10, DayOfMonth = 15 });
            // The date 20 Jan falls after the 15th, so payment is due on 15 Feb.
            Assert.Equal(new DateTime(2021, 2, 15), terms.GetPaymentDueDateByPaymentTermID(id.ToString(), new DateTime(2021, 1, 20)));
            // The date 2 Jan gives 15 Jan of the same month.
            Assert.Equal(new DateTime(2021, 1, 15), terms.GetPaymentDueDateByPaymentTermID(id.ToString(), new DateTime(2021, 1, 2)));
            // An id that is not a number returns the given date unchanged.
            Assert.Equal(new DateTime(2021, 1, 20), terms.GetPaymentDueDateByPaymentTermID("none", new DateTime(2021, 1, 20)));
        }
    }
}
