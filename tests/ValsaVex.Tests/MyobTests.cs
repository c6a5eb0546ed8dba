/*
 * Tests the export to an MYOB AccountRight company file. Each instance registers a branch tied to
 * a fresh group name, points the static ServiceHelper at an API configuration and key service, and
 * creates its own company file in the SDK's local store. LinkGroup then seeds that file with a GST
 * tax code and four accounts and saves a working connection. It also maps the group, a Cash
 * payment account and the Accessories reference, all of which IntegrationHelper.Initalise needs
 * before sales, purchases or payments go out. Each result is checked by reading the company file
 * back through SDK services with the same login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
using MYOB.AccountRight.SDK.Services.GeneralLedger;
using MYOB.AccountRight.SDK.Services.Purchase;
using MYOB.AccountRight.SDK.Services.Sale;
using ValsaVex.Accounts;
using ValsaVex.Accounts.Data;
using ValsaVex.External.MYOBApi;
using ValsaVex.External.MYOBApi.Helpers;
using ValsaVex.External.Xero;
using ValsaVex.External.Xero.Data;
using ValsaVex.Security;
using ValsaVex.Timesheet;
using Xunit;
using MyobTimesheet = MYOB.AccountRight.SDK.Contracts.Version2.Payroll.Timesheet;
using MyobTimesheetEntry = MYOB.AccountRight.SDK.Contracts.Version2.Payroll.TimesheetEntry;
using MyobTimesheetLine = MYOB.AccountRight.SDK.Contracts.Version2.Payroll.TimesheetLine;

namespace ValsaVex.Tests
{
    /// <summary>
    /// The MYOB company-file connection, sales/purchase/payment export and timesheets against the SQL Server stand-in and the MYOB
    /// SDK stand-in's local store (app setting MYOB.LocalStore). Each test has its own company file,
    /// set up as its owner would at MYOB (tax code and accounts).
    /// </summary>
    public class MyobTests
    {
        private const string User = "Administrator";
        private const string Password = "s3cret";
        /// <summary>
        /// The group name is unique per instance, so mappings and connections made by other tests
        /// never match this one.
        /// </summary>
        private readonly string group = "MG" + Stage.Unique();
        private readonly string branch;
        private readonly CompanyFile file;
        /// <summary>
        /// The login for the SDK services that seed and read back the company file. It is the same
        /// user and password the file is created with.
        /// </summary>
        private readonly CompanyFileCredentials login = new CompanyFileCredentials(User, Password);

        public MyobTests()
        {
            Database.EnsureCreated();
            // The branch is tied to this instance's group, which is the link the Cash payment
            // mapping and the integration use.
            branch = Stage.Branch("MB" + Stage.Unique(), r => r.XeroGroupName = group).Name;
            // what the site sets up before any MYOB call
            ServiceHelper.APIConfiguration = new ApiConfiguration("client-id", "client-secret", "http://127.0.0.1/site/myob");
            // ServiceHelper is static, so this configuration is shared by every MYOB call in the
            // process from here on.
            ServiceHelper.KeyService = new SimpleOAuthKeyService();
            file = LocalStore.AddCompanyFile("Company " + group, User, Password);
        }

        /// <summary>
        /// The company file id as a string is the CompanyUID key under which connections and
        /// accounting groups are stored.
        /// </summary>
        private string Uid { get { return file.Id.ToString(); } }

        /// <summary>
        /// Only the password varies, so a wrong one can be tried against the real file.
        /// </summary>
        private XeroAccessTokens Connection(string password)
        {
            return new XeroAccessTokens { CompanyUID = Uid, CompanyUserName = User, CompanyPassword = password };
        }

        /// <summary>Accounts of the company file, the group linked to it and the mappings to them.</summary>
        private void LinkGroup()
        {
            var taxCodes = new TaxCodeService(ServiceHelper.APIConfiguration);
            taxCodes.Insert(file, new TaxCode { Code = "GST" }, login);
            // The tax code is read back after the insert because accounts link to it by the UID
            // the store assigns.
            var gst = taxCodes.GetRange(file, "$filter = Code eq 'GST'", login).Items.Single();
            var accounts = new AccountService(ServiceHelper.APIConfiguration);
            // Each entry is "DisplayID:Name" split at the colon. For example, "4-1000:Sales" gives
            // DisplayID 4-1000 and Name Sales.
            foreach (var a in new[] { "4-1000:Sales", "1-1300:Stock", "5-1000:Cost of sales", "1-1110:Cash drawer" })
            {
                accounts.Insert(file, new Account { DisplayID = a.Split(':')[0], Name = a.Split(':')[1], IsActive = true, TaxCode = new TaxCodeLink { UID = gst.UID } }, login);
            }
            // A connection that works is saved before the group row, which points at the same
            // CompanyUID.
            Assert.True(new MYOBClient().TestAndSaveCompanyFileConnection(Connection(Password)));
            using (var ctx = Database.Client())
            {
                // The group row links the group to the file. The mapping row routes Cash payments
                // at this branch to account 1-1110 and leaves the asset and cost fields empty.
                ctx.XeroAccountingGroups.InsertOnSubmit(new XeroAccountingGroups { GroupName = group, CompanyUID = Uid });
                ctx.XeroAccountMappings.InsertOnSubmit(new XeroAccountMappings
                {
                    ValsaVexAccount = "Cash", XeroAccountCode = "1-1110", XeroAccountName = "Cash drawer", GroupName = group,
                    AssetAccountName = "", AssetAccountCode = "", CostAccountName = "", CostAccountCode = "", IsPaymentGroup = true, BranchName = branch
                });
                ctx.SubmitChanges();
            }
            // This mapping is what invoice lines name in AccountReference: sale to 4-1000, stock
            // to 1-1300 and cost to 5-1000.
            new AccountingManager().AddMapping(new XeroAccountMapping
            {
                Name = "Accessories", Sale = new KeyValuePair<string, string>("4-1000", "Sales"),
                Asset = new KeyValuePair<string, string>("1-1300", "Stock"), Cost = new KeyValuePair<string, string>("5-1000", "Cost of sales")
            }, group);
        }

        /// <summary>
        /// Builds two identical lines at the given price with 10% tax and cost at half the price.
        /// The random number in 1000000–9999999 lets the read-backs find this invoice by Number.
        /// </summary>
        private Sales.Invoice Invoice(decimal price, string contact = "Walk-in")
        {
            var invoice = new Sales.Invoice { Number = "S" + new Random().Next(1000000, 9999999), DatedOn = DateTime.Today, Contact = new CardFile.Contact { Name = contact } };
            invoice.Details.Add(new Sales.InvoiceDetail("Phone case", price, taxPercentage: 10, purchasePrice: price / 2) { AccountReference = "Accessories" });
            invoice.Details.Add(new Sales.InvoiceDetail("Phone case", price, taxPercentage: 10, purchasePrice: price / 2) { AccountReference = "Accessories" });
            return invoice;
        }

        private void Pay(Sales.Invoice invoice, decimal amount)
        {
            // The payment is named Cash and taken at this test's branch, matching the payment
            // mapping LinkGroup stores.
            invoice.Payments.Add(new Sales.InvoicePayment { Payment = new Maintenance.Payment { Name = "Cash" }, Branch = new Branch { Name = branch }, Date = DateTime.Today, Amount = amount });
        }

        [Fact]
        public void CompanyFileConnectionIsSavedOnlyWhenItsLoginWorks()
        {
            Assert.Contains(CompanyServiceHelper.GetAllCompanyFiles(), c => c.Id == file.Id);
            var client = new MYOBClient();

            // A wrong password returns false and saves nothing, so no connection can be read back
            // afterwards.
            Assert.False(client.TestAndSaveCompanyFileConnection(Connection("wrong")));
            Assert.Null(client.GetCompanyFileConnection(Uid));

            Assert.True(client.TestAndSaveCompanyFileConnection(Connection(Password)));
            Assert.Equal(User, client.GetCompanyFileConnection(Uid).CompanyUserName);
            Assert.Contains(client.GetAllCompanyConnections(), c => c.CompanyUID == Uid);

            // Loading fills the static current file and credentials from the saved connection.
            ServiceHelper.LoadCompanyFileFromCompany(Uid);
            Assert.Equal(file.Id, ServiceHelper.CurrentCompanyFile.Id);
            Assert.Equal(Password, ServiceHelper.CurrentCompanyFileCredentials.Password);

            Assert.True(client.DeleteCompanyFileConnection(Uid));
            // The second delete finds nothing and returns false.
            Assert.False(client.DeleteCompanyFileConnection(Uid));
        }

        [Fact]
        public void SalesAndTheirPaymentsReachTheCompanyFile()
        {
            LinkGroup();
            var helper = new IntegrationHelper();
            // Initalise reads the group's setup, so it must follow LinkGroup.
            helper.Initalise(group);
            var sale = Invoice(55m);
            List<string> errors;

            // IntegrateSales returns the invoices that were sent and collects failures in errors.
            Assert.Equal(new[] { sale }, helper.IntegrateSales(new[] { sale }, out errors).ToArray());
            Assert.Empty(errors);
            var stored = new ServiceInvoiceService(ServiceHelper.APIConfiguration).GetRange(file, "$filter = Number eq '" + sale.Number + "'", login).Items.Single();
            // the two equal lines are sent as one
            Assert.Equal("4-1000", stored.Lines.Single().Account.DisplayID);
            // A total of 110 is the two 55 lines added with nothing added on top.
            Assert.Equal(110m, stored.TotalAmount);
            // A customer not on file is stored under a card whose DisplayID is "DEF-" plus the
            // contact name.
            Assert.Equal("DEF-Walk-in", stored.Customer.DisplayID);

            Pay(sale, 100m);
            Assert.Single(helper.IntegratePayments(new[] { sale }, out errors));
            Assert.Empty(errors);
            stored = new ServiceInvoiceService(ServiceHelper.APIConfiguration).GetRange(file, "$filter = Number eq '" + sale.Number + "'", login).Items.Single();
            // Paying 100 against 110 leaves 10 due on the stored invoice.
            Assert.Equal(10m, stored.BalanceDueAmount);

            // Two sales to one walk-in name with a space share the default card it was stored under.
            var counter = new[] { Invoice(15m, "Counter Sale"), Invoice(12m, "Counter Sale") };
            Assert.Equal(counter, helper.IntegrateSales(counter, out errors).ToArray());
            Assert.Empty(errors);
            foreach (var c in counter)
                Assert.Equal("DEF-CounterSale", new ServiceInvoiceService(ServiceHelper.APIConfiguration).GetRange(file, "$filter = Number eq '" + c.Number + "'", login).Items.Single().Customer.DisplayID);
        }

        [Fact]
        public void PurchaseFromAnUnknownSupplierIsBilledToItsDefaultCard()
        {
            LinkGroup();
            var helper = new IntegrationHelper();
            helper.Initalise(group);
            var purchase = Invoice(33m, "Coastal Wholesale");
            // The contact becomes a supplier, which sends the invoice as a purchase bill.
            purchase.Contact = new CardFile.Supplier { Name = "Coastal Wholesale" };
            List<string> errors;

            Assert.Single(helper.IntegratePurchases(new[] { purchase }, out errors));
            Assert.Empty(errors);
            var bill = new ServiceBillService(ServiceHelper.APIConfiguration).GetRange(file, "$filter = SupplierInvoiceNumber eq '" + purchase.Number + "'", login).Items.Single();
            // The name loses its space and the DisplayID is cut to 15 characters: "DEF-" plus
            // "CoastalWholesale" gives "DEF-CoastalWhol".
            Assert.Equal("DEF-CoastalWhol", bill.Supplier.DisplayID);
        }

        [Fact]
        public void RejectedPaymentIsReported()
        {
            LinkGroup();
            var helper = new IntegrationHelper();
            helper.Initalise(group);
            var sale = Invoice(20m);
            List<string> errors;
            // Two lines of 20 make 40 due.
            Assert.Single(helper.IntegrateSales(new[] { sale }, out errors));

            Pay(sale, 50m);
            // Paying 50 against 40 due is refused by the company file. No invoice comes back, and
            // one error carries the service's 400 message.
            Assert.Empty(helper.IntegratePayments(new[] { sale }, out errors));
            var error = Assert.Single(errors);
            Assert.StartsWith("Falied to Integrate Payment  for the Invoice " + sale.Number, error);
            Assert.Contains("(400) Bad Request: AmountApplied 50.0 is more than the balance due 40.0", error);

            var unmapped = Invoice(10m);
            unmapped.Details[0].AccountReference = "Not mapped";
            // An AccountReference with no mapping aborts the whole call with an exception instead
            // of adding to errors.
            Assert.Equal("Missing Account Reference for Not mapped", Assert.Throws<Exception>(() => helper.IntegrateSales(new[] { unmapped }, out errors)).Message);
        }

        [Fact]
        public void MyobTimesheetsAreLoggedWithTheirMappedCategories()
        {
            var wage = Guid.NewGuid();
            // The earnings rate UID is mapped to the Base wage category for this group, and the
            // timesheet line below names the same UID.
            new DbTokenRepository(group).InsertXeroTimeSheetCategories(new External.XeroNew.Data.XeroTimeSheetCategories { GroupName = group, TimeSheetCategory = "Base wage", EarningsRateID = wage.ToString(), EarningsRateName = "Base Hourly" });
            var employee = Guid.NewGuid();
            var name = "Employee " + Stage.Unique();
            // The row made here holds the timesheet's employee UID and a unique name that the log
            // details must contain.
            Stage.Branch("ME" + Stage.Unique(), r => { r.Name = name; r.Discontinued = false; r.XeroEmployeeID = employee.ToString(); });
            var sheet = new MyobTimesheet
            {
                Employee = new MYOB.AccountRight.SDK.Contracts.Version2.Payroll.EmployeeLink { UID = employee },
                StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(6),
                Lines = new[]
                {
                    new MyobTimesheetLine
                    {
                        PayrollCategory = new MYOB.AccountRight.SDK.Contracts.Version2.PayrollCategory.PayrollCategoryLink { UID = wage },
                        Entries = new[] { new MyobTimesheetEntry { Date = DateTime.Today, Hours = 7.5m }, new MyobTimesheetEntry { Date = DateTime.Today.AddDays(1), Hours = 4m } }
                    }
                }
            };

            LogTimesheet.LogTimesheetsForMYOB(new List<MyobTimesheet> { sheet }, group, Security.User.CreateSystemUser());

            using (var ctx = Database.Client())
            {
                var log = ctx.LogFiles.Single(l => l.Details.Contains(name));
                Assert.Equal("INTEGARE TIMESHEET", log.Action);
                Assert.Equal("MYOB INTEGRATION", log.Screen);
                // Both entries fall under one mapped category: 7.5 + 4 gives 11.5 hours.
                Assert.Contains("Category: Base wage; Total Hours: 11.5", log.Details);
            }
        }
    }
}
