/*
 * Drives the Xero export path from stored tokens to documents in Xero. A token is stored per
 * accounting group and XeroApiHelper is initialised for that group; XeroClient then sends sales,
 * credit notes, purchases, manual journals and payments. Their account codes come from the
 * AccountingManager mappings and from payment mappings per branch and pay type. Connect must run
 * before any client call, because the core API acts for the group initialised last. Other tests
 * check token sharing across an organisation, rejected documents reported as error strings while
 * the rest of the batch is sent, and Xero timesheets written to the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Accounts;
using ValsaVex.External;
using ValsaVex.External.Xero;
using ValsaVex.External.Xero.Data;
using ValsaVex.External.XeroNew;
using ValsaVex.Security;
using ValsaVex.Timesheet;
using Xero.Api.Core.Model.Types;
using Xero.Api.Infrastructure.Exceptions;
using Xero.Api.Infrastructure.OAuth;
using Xunit;
using XeroTimesheet = Xero.Api.Payroll.Australia.Model.Timesheet;
using XeroTimesheetLine = Xero.Api.Payroll.Australia.Model.TimesheetLine;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Xero export of sales, credit notes, purchases, payments and journals, token renewal, account mappings and timesheets against the SQL Server stand-in and the Xero SDK
    /// stand-in's local store (app setting Xero.LocalStore). Each test connects its own accounting
    /// group to its own organisation.
    /// </summary>
    public class XeroTests
    {
        /// <summary>
        /// These suffixes are fresh for each instance, and xUnit makes one instance per test, so
        /// tokens, mappings and documents never cross tests.
        /// </summary>
        private readonly string group = "XG" + Stage.Unique();
        private readonly string organisation = "ORG" + Stage.Unique();
        private readonly string branchA;
        private readonly string branchB;

        /// <summary>
        /// Both branches are tied to this test's group, which is what lets the payment mappings per
        /// branch be found under the group.
        /// </summary>
        public XeroTests()
        {
            Database.EnsureCreated();
            var a = "XA" + Stage.Unique();
            var b = "XB" + Stage.Unique();
            branchA = Stage.Branch(a, r => r.XeroGroupName = group).Name;
            branchB = Stage.Branch(b, r => r.XeroGroupName = group).Name;
        }

        /// <summary>
        /// The token is valid for 30 minutes with a one-day session. The secret and session are
        /// built from the key, so tests can tell tokens apart by TokenKey alone.
        /// </summary>
        private static Token NewToken(string groupName, string organisationId, string key)
        {
            return new Token
            {
                UserId = groupName, OrganisationId = organisationId, ConsumerKey = "ck", ConsumerSecret = "cs",
                TokenKey = key, TokenSecret = key + "-secret", ExpiresAt = DateTime.Now.AddMinutes(30),
                Session = "session-" + key, SessionExpiresAt = DateTime.Now.AddDays(1)
            };
        }

        /// <summary>
        /// The token is stored before initialising, so the API finds credentials for the group.
        /// Without a token, calls throw UnauthorizedException, as the token test shows.
        /// </summary>
        private void Connect()
        {
            new DbTokenStore().Add(NewToken(group, organisation, "key"));
            XeroApiHelper.InitializeNewXeroApi(group, "http://127.0.0.1/site");
        }

        private static KeyValuePair<string, string> Account(string code, string name)
        {
            return new KeyValuePair<string, string>(code, name);
        }

        /// <summary>
        /// Payment mappings are written straight to the table with IsPaymentGroup set and the
        /// branch name, keyed by pay type. The asset and cost columns are left empty because a
        /// payment maps to one bank account only.
        /// </summary>
        private void PaymentMapping(string branch, string payType, string code)
        {
            using (var ctx = Database.Client())
            {
                ctx.XeroAccountMappings.InsertOnSubmit(new XeroAccountMappings
                {
                    ValsaVexAccount = payType, XeroAccountCode = code, XeroAccountName = "Bank " + code, GroupName = group,
                    AssetAccountName = "", AssetAccountCode = "", CostAccountName = "", CostAccountCode = "",
                    IsPaymentGroup = true, BranchName = branch
                });
                ctx.SubmitChanges();
            }
        }

        /// <summary>
        /// Maps the Accessories reference that Invoice puts on its line: sales to 200, stock to 630
        /// and cost to 310. The sale, purchase and journal assertions all depend on these codes.
        /// </summary>
        private void AccessoriesMapping()
        {
            new AccountingManager().AddMapping(new XeroAccountMapping
            {
                Name = "Accessories", Sale = Account("200", "Sales"), Asset = Account("630", "Stock"), Cost = Account("310", "Cost of sales")
            }, group);
        }

        /// <summary>
        /// Builds a single line taxed at 10 percent. A negative price is sent as a credit note, and
        /// purchasePrice feeds the cost-of-sales journal.
        /// </summary>
        private static Sales.Invoice Invoice(string number, string contact, decimal price, decimal purchasePrice = 0)
        {
            var invoice = new Sales.Invoice { Number = number, DatedOn = DateTime.Today, Contact = new CardFile.Contact { Name = contact } };
            invoice.Details.Add(new Sales.InvoiceDetail("Phone case", price, taxPercentage: 10, purchasePrice: purchasePrice) { AccountReference = "Accessories" });
            return invoice;
        }

        [Fact]
        public void TokensPerGroupRenewedForTheWholeOrganisationAndDisconnect()
        {
            // A second group is connected to the same organisation and given a newer token.
            var other = "XG" + Stage.Unique();
            var store = new DbTokenStore();
            store.Add(NewToken(group, organisation, "first"));
            store.Add(NewToken(other, organisation, "second"));

            // the newer token of the organisation reaches every group connected to it
            Assert.Equal("second", store.Find(group).TokenKey);
            Assert.Equal(organisation, store.Find(group).OrganisationId);
            // An unknown group gives null rather than an exception.
            Assert.Null(store.Find("XG-none-" + Stage.Unique()));

            // Passing true sets up the timesheet connection. The group name gains the :T suffix,
            // and the callback carries that suffix URL-encoded together with conType=T.
            XeroApiHelper.InitializeNewXeroApi(group, "http://127.0.0.1/site", true);
            Assert.Equal(group + ":T", XeroApiHelper.GroupName);
            Assert.Equal("http://127.0.0.1/site/Accounts/XeroSetup.aspx?group=" + group + "%3aT&newapi=yes&conType=T", XeroApiHelper.CallBackUrl);
            // the timesheet connection has no token of its own yet
            Assert.Throws<UnauthorizedException>(() => XeroApiHelper.CoreApi().Invoices.Find());

            // Reinitialising without the flag uses the group's own token. The organisation holds
            // no invoices yet, so the result is empty.
            XeroApiHelper.InitializeNewXeroApi(group, "http://127.0.0.1/site");
            Assert.Empty(XeroApiHelper.CoreApi().Invoices.Find());

            // Disconnecting removes only this group's token, and the other group on the same
            // organisation keeps its own. API calls for this group are refused afterwards.
            XeroApiHelper.DeleteXeroConnection();
            Assert.Null(store.Find(group));
            Assert.NotNull(store.Find(other));
            Assert.Throws<UnauthorizedException>(() => XeroApiHelper.CoreApi().Invoices.Find());
        }

        [Fact]
        public void AccountMappingsOfAGroupAndPaymentMappingPerBranchAndPayType()
        {
            var manager = new AccountingManager();
            var mapping = new XeroAccountMapping { Name = "Handsets", Sale = Account("201", "Handset sales"), Asset = Account("631", "Handset stock"), Cost = Account("311", "Handset cost") };
            // The first add returns a positive id. Adding the same mapping for the same group
            // again throws InvalidOperationException.
            Assert.True(manager.AddMapping(mapping, group) > 0);
            Assert.True(manager.MappingExists(mapping, group));
            Assert.Throws<InvalidOperationException>(() => manager.AddMapping(mapping, group));

            // The mapping list is read back per group. An unknown name yields null, but an unknown
            // group throws ArgumentException.
            var factory = new XeroAccountMappingListFactory();
            var list = factory.GetMappingList(group);
            var found = list.GetByName("Handsets");
            Assert.Equal(Account("201", "Handset sales"), found.Sale);
            Assert.Equal(Account("631", "Handset stock"), found.Asset);
            Assert.Equal(Account("311", "Handset cost"), found.Cost);
            Assert.Null(list.GetByName("Airtime"));
            Assert.Throws<ArgumentException>(() => factory.GetMappingList("XG-none-" + Stage.Unique()));

            // Cash maps differently on each branch and EFTPOS exists only on branch A, so lookups
            // must key on branch and pay type together. Branch B has no EFTPOS, and an unknown
            // branch throws.
            PaymentMapping(branchA, "Cash", "090");
            PaymentMapping(branchB, "Cash", "091");
            PaymentMapping(branchA, "EFTPOS", "092");
            Assert.Equal("090", factory.GetPaymentMappingList(group, branchA).GetByName("Cash").MapElement.Key);
            Assert.Equal("092", factory.GetPaymentMappingList(group, branchA).GetByName("EFTPOS").MapElement.Key);
            Assert.Equal("091", factory.GetPaymentMappingList(group, branchB).GetByName("Cash").MapElement.Key);
            Assert.Null(factory.GetPaymentMappingList(group, branchB).GetByName("EFTPOS"));
            Assert.Throws<ArgumentException>(() => factory.GetPaymentMappingList(group, "No such branch " + Stage.Unique()));
        }

        [Fact]
        public void SalesCreditNotesPurchasesPaymentsAndJournalsReachXero()
        {
            Connect();
            AccessoriesMapping();
            PaymentMapping(branchA, "Cash", "090");
            PaymentMapping(branchB, "Cash", "091");
            // A six-character suffix makes the document numbers unique, so the Where filters below
            // match only this test's documents.
            var u = Stage.Unique(6);
            var sale = Invoice("INV" + u, "Walk-in " + u, 110m, 55m);
            var credit = Invoice("CRN" + u, "Walk-in " + u, -22m);
            var client = new XeroClient { GroupName = group };
            List<string> errors;

            // The sale and the credit note go in one batch, and both come back as sent with no
            // errors.
            var sent = client.IntegrateSales(new[] { sale, credit }, "AUTHORISED", out errors, DateTime.Today, DateTime.Today);
            Assert.Empty(errors);
            Assert.Equal(new[] { sale, credit }, sent.ToArray());
            var api = XeroApiHelper.CoreApi();
            // The sale line uses Accessories' sale account 200 with OUTPUT tax, and the -22
            // invoice arrives as a credit note totalling 22.
            var invoice = api.Invoices.Where("Number == \"INV" + u + "\"").Find().Single();
            Assert.Equal(InvoiceType.AccountsReceivable, invoice.Type);
            Assert.Equal(110m, invoice.Total);
            Assert.Equal("200", invoice.LineItems.Single().AccountCode);
            Assert.Equal("OUTPUT", invoice.LineItems.Single().TaxType);
            Assert.Equal(22m, api.CreditNotes.Where("Number == \"CRN" + u + "\"").Find().Single().Total);

            // The purchase arrives as an accounts-payable bill on the asset account 630 with INPUT
            // tax.
            var purchase = Invoice("PUR" + u, "Supplier " + u, 33m);
            Assert.Single(client.IntegratePurchases(new[] { purchase }, "DRAFT", out errors, DateTime.Today, DateTime.Today));
            var bill = api.Invoices.Where("Number == \"PUR" + u + "\"").Find().Single();
            Assert.Equal(InvoiceType.AccountsPayable, bill.Type);
            Assert.Equal("630", bill.LineItems.Single().AccountCode);
            Assert.Equal("INPUT", bill.LineItems.Single().TaxType);

            // The journal moves the sale's purchase price of 55 from stock to cost of sales: 310
            // gets +55 and 630 gets -55. Its narration is built from the invoice number.
            Assert.Single(client.IntegrateManualJournals(new[] { sale }, "POSTED", out errors, DateTime.Today, DateTime.Today));
            var journal = api.ManualJournals.Where("Narration == \"COGS Adjustment - INV" + u + "\"").Find().Single();
            Assert.Equal(new[] { "310:55.00", "630:-55.00" }, journal.Lines.Select(l => l.AccountCode + ":" + l.Amount.ToString("0.00")));

            // the account of a payment is the one mapped for its branch and pay type
            sale.Payments.Add(new Sales.InvoicePayment { Payment = new Maintenance.Payment { Name = "Cash" }, Branch = new Branch { Name = branchA }, Date = DateTime.Today, Amount = 60m });
            // 60 on branch A plus 50 on branch B settles the 110 invoice, so the amount due drops
            // to 0. Each payment's reference is the branch name, a dash and the pay type, and its
            // account comes from that branch's mapping.
            sale.Payments.Add(new Sales.InvoicePayment { Payment = new Maintenance.Payment { Name = "Cash" }, Branch = new Branch { Name = branchB }, Date = DateTime.Today, Amount = 50m });
            var paid = client.IntegratePayments(new[] { sale }, out errors);
            Assert.Empty(errors);
            Assert.Equal(2, paid.Sum(p => p.Payments.Count));
            var payments = api.Payments.Where("Invoice.Number == \"INV" + u + "\"").Find().ToList();
            Assert.Equal("090", payments.Single(p => p.Reference == branchA + " - Cash").Account.Code);
            Assert.Equal("091", payments.Single(p => p.Reference == branchB + " - Cash").Account.Code);
            Assert.Equal(0m, api.Invoices.Where("Number == \"INV" + u + "\"").Find().Single().AmountDue);
        }

        [Fact]
        public void RejectedDocumentsAreReportedAndTheRestSent()
        {
            Connect();
            AccessoriesMapping();
            PaymentMapping(branchA, "Cash", "090");
            var u = Stage.Unique(6);
            var client = new XeroClient { GroupName = group };
            List<string> errors;

            // a paid invoice sent again is refused; the other one of the batch goes through
            var paidInvoice = Invoice("INV" + u, "Walk-in " + u, 55m);
            // The invoice is sent and then fully paid with 55, so a later resend under the same
            // number is not allowed.
            Assert.Single(client.IntegrateSales(new[] { paidInvoice }, "AUTHORISED", out errors, DateTime.Today, DateTime.Today));
            paidInvoice.Payments.Add(new Sales.InvoicePayment { Payment = new Maintenance.Payment { Name = "Cash" }, Branch = new Branch { Name = branchA }, Date = DateTime.Today, Amount = 55m });
            Assert.Single(client.IntegratePayments(new[] { paidInvoice }, out errors));
            // The resend of the paid number with 66 is rejected while INW goes through. The error
            // is the number, a dash and the Xero message, and the stored total stays 55.
            var sent = client.IntegrateSales(new[] { Invoice("INV" + u, "Walk-in " + u, 66m), Invoice("INW" + u, "Walk-in " + u, 77m) }, "AUTHORISED", out errors, DateTime.Today, DateTime.Today);
            Assert.Equal(new[] { "INW" + u }, sent.Select(i => i.Number));
            Assert.Equal(new[] { "INV" + u + " - Invoice not of valid status for modification" }, errors);
            Assert.Equal(55m, XeroApiHelper.CoreApi().Invoices.Where("Number == \"INV" + u + "\"").Find().Single().Total);

            // A payment for an invoice that was never sent yields an empty result and a not-found
            // error.
            var unknown = Invoice("NOX" + u, "Walk-in " + u, 10m);
            unknown.Payments.Add(new Sales.InvoicePayment { Payment = new Maintenance.Payment { Name = "Cash" }, Branch = new Branch { Name = branchA }, Date = DateTime.Today, Amount = 10m });
            Assert.Empty(client.IntegratePayments(new[] { unknown }, out errors));
            Assert.Equal(new[] { "NOX" + u + " - Invoice could not be found" }, errors);

            // An account reference with no mapping aborts the whole call with a plain Exception
            // rather than adding an error line.
            var unmapped = Invoice("UNM" + u, "Walk-in " + u, 10m);
            unmapped.Details[0].AccountReference = "Not mapped";
            Assert.Equal("Missing Account Reference for Not mapped", Assert.Throws<Exception>(() => client.IntegrateSales(new[] { unmapped }, "DRAFT", out errors, DateTime.Today, DateTime.Today)).Message);
        }

        [Fact]
        public void XeroTimesheetsAreLoggedWithTheirMappedCategories()
        {
            // Only Ordinary gets an earnings rate, so it counts as mapped, while Overtime,
            // inserted without one, does not.
            var repo = new DbTokenRepository(group);
            var ordinary = Guid.NewGuid();
            repo.InsertXeroTimeSheetCategories(new External.XeroNew.Data.XeroTimeSheetCategories { GroupName = group, TimeSheetCategory = "Ordinary", EarningsRateID = ordinary.ToString(), EarningsRateName = "Ordinary Hours" });
            repo.InsertXeroTimeSheetCategories(new External.XeroNew.Data.XeroTimeSheetCategories { GroupName = group, TimeSheetCategory = "Overtime" });
            Assert.True(repo.IsXeroTimeSheetCategoryMapped("Ordinary"));
            Assert.False(repo.IsXeroTimeSheetCategoryMapped("Overtime"));

            var employee = Guid.NewGuid();
            var name = "Employee " + Stage.Unique();
            // The employee is a sales-rep row whose XeroEmployeeID matches the sheets' EmployeeId;
            // the log details are later searched for this row's name.
            Stage.Branch("XE" + Stage.Unique(), r => { r.Name = name; r.Discontinued = false; r.XeroEmployeeID = employee.ToString(); });
            var user = User.CreateSystemUser();
            // The first sheet has one Ordinary line of 8 + 8 + 7.5 = 23.5 hours. The second has an
            // empty id and no lines, and its log entry is expected to be a failure.
            var sheets = new List<XeroTimesheet>
            {
                new XeroTimesheet { Id = Guid.NewGuid(), EmployeeId = employee, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(6),
                    TimesheetLines = new List<XeroTimesheetLine> { new XeroTimesheetLine { EarningsRateId = ordinary, NumberOfUnits = new List<decimal> { 8m, 8m, 7.5m } } } },
                new XeroTimesheet { Id = Guid.Empty, EmployeeId = employee, StartDate = DateTime.Today.AddDays(7), EndDate = DateTime.Today.AddDays(13) }
            };

            LogTimesheet.LogTimesheetsForXero(sheets, group, user);

            using (var ctx = Database.Client())
            {
                // Logs are found by the employee's name in their details and read in insert order.
                // The system user is expected as the log's user.
                var logs = ctx.LogFiles.Where(l => l.Details.Contains(name)).OrderBy(l => l.Id).ToList();
                Assert.Equal(2, logs.Count);
                Assert.Equal("INTEGARE TIMESHEET", logs[0].Action);
                Assert.Contains("Category: Ordinary; Total Hours: 23.5", logs[0].Details);
                Assert.Equal("INTEGATION FAILURE", logs[1].Action);
                Assert.Equal("system", logs[0].User);
            }
        }
    }
}
