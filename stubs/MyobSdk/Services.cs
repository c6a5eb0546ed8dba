// Stand-in for the MYOB AccountRight API SDK: the service classes the ValsaVex library calls.
// Instead of the AccountRight web service they read and write the local store (LocalStore.cs),
// give new UIDs/URIs/row versions, keep balances and statuses, and refuse what the service refuses.
using System;
using System.Collections.Generic;
using System.Linq;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
using MYOB.AccountRight.SDK.Contracts.Version2.PayrollCategory;
using MYOB.AccountRight.SDK.Contracts.Version2.Purchase;
using MYOB.AccountRight.SDK.Contracts.Version2.Sale;

namespace MYOB.AccountRight.SDK.Services
{
    public enum ErrorLevel
    {
        IgnoreWarnings,
        WarningsAsErrors
    }

    public class CompanyFileService
    {
        /// <summary>
        /// The configuration, web request factory and OAuth key service are ignored in this stub,
        /// unlike the SDK, which uses them to build and sign its requests to the AccountRight API.
        /// </summary>
        public CompanyFileService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
        {
        }

        public CompanyFile[] GetRange()
        {
            return LocalStore.CompanyFiles().ToArray();
        }

        public CompanyFileWithResources Get(CompanyFile company, CompanyFileCredentials credentials)
        {
            LocalStore.Authenticate(company, credentials);
            return new CompanyFileWithResources { CompanyFile = LocalStore.CompanyFiles().First(c => c.Id == company.Id) };
        }
    }

    /// <summary>Read, insert and update of one entity type in one company file.</summary>
    public abstract class MutableServiceBase<T> where T : BaseEntity
    {
        /// <summary>
        /// All three arguments are ignored here; in the SDK they set the API address and the
        /// authentication that every request uses.
        /// </summary>
        protected MutableServiceBase(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
        {
        }

        protected abstract string Route { get; }

        public PagedCollection<T> GetRange(CompanyFile company, string queryString, CompanyFileCredentials credentials, string orderBy = null)
        {
            LocalStore.Authenticate(company, credentials);
            var items = ODataQuery.Apply(LocalStore.Load<T>(company.Id), queryString, orderBy);
            // Every match comes back in a single page, and Count is just the number returned,
            // unlike the AccountRight API, which limits each page and reports a total count across
            // all pages.
            return new PagedCollection<T> { Items = items.ToArray(), Count = items.Count };
        }

        /// <summary>Stores a copy with a new UID; the entity passed in is not changed. Returns its location.</summary>
        public string Insert(CompanyFile company, T entity, CompanyFileCredentials credentials, ErrorLevel errorLevel = ErrorLevel.IgnoreWarnings)
        {
            LocalStore.Authenticate(company, credentials);
            if (entity == null) throw new ArgumentNullException("entity");
            lock (LocalStore.Sync)
            {
                var items = LocalStore.Load<T>(company.Id);
                var copy = LocalStore.Clone(entity);
                copy.UID = Guid.NewGuid();
                copy.URI = new Uri(string.Format("https://api.myob.com/accountright/{0}/{1}/{2}", company.Id, Route, copy.UID));
                copy.RowVersion = NewRowVersion();
                var ctx = new Check(company.Id, errorLevel);
                Validate(ctx, copy, items, true);
                ctx.ThrowIfAny();
                items.Add(copy);
                LocalStore.Save(company.Id, items);
                Applied(company.Id, copy);
                return copy.URI.ToString();
            }
        }

        /// <summary>Replaces the stored entity with the same UID; the row version must still match.</summary>
        public string Update(CompanyFile company, T entity, CompanyFileCredentials credentials, ErrorLevel errorLevel = ErrorLevel.IgnoreWarnings)
        {
            LocalStore.Authenticate(company, credentials);
            if (entity == null) throw new ArgumentNullException("entity");
            lock (LocalStore.Sync)
            {
                var items = LocalStore.Load<T>(company.Id);
                int index = items.FindIndex(i => i.UID == entity.UID);
                if (index < 0)
                    throw new ApiOperationException(string.Format("(404) Not Found: {0} {1} does not exist", Route, entity.UID));
                if (!string.IsNullOrEmpty(entity.RowVersion) && entity.RowVersion != items[index].RowVersion)
                    throw new ApiOperationException("(409) Conflict: the record was changed by another user; read it again before saving");
                var copy = LocalStore.Clone(entity);
                copy.URI = items[index].URI;
                copy.RowVersion = NewRowVersion();
                var others = items.Where((x, i) => i != index).ToList();
                var ctx = new Check(company.Id, errorLevel);
                Validate(ctx, copy, others, false);
                ctx.ThrowIfAny();
                items[index] = copy;
                LocalStore.Save(company.Id, items);
                return copy.URI.ToString();
            }
        }

        static string NewRowVersion()
        {
            return DateTime.UtcNow.Ticks.ToString();
        }

        /// <summary>The service's own rules for this entity type; add errors or warnings to ctx.</summary>
        protected virtual void Validate(Check ctx, T entity, List<T> others, bool isNew)
        {
        }

        /// <summary>Side effects of a new record on other records (balances of paid invoices).</summary>
        protected virtual void Applied(Guid companyFileId, T entity)
        {
        }

        protected class Check
        {
            readonly List<string> errors = new List<string>();
            readonly List<string> warnings = new List<string>();
            readonly ErrorLevel level;

            public Check(Guid companyFileId, ErrorLevel level)
            {
                CompanyFileId = companyFileId;
                this.level = level;
            }

            public Guid CompanyFileId { get; private set; }

            public void Error(string message) { errors.Add(message); }

            public void Warning(string message) { warnings.Add(message); }

            public bool Exists<TRef>(Guid uid) where TRef : BaseEntity
            {
                return LocalStore.Load<TRef>(CompanyFileId).Any(r => r.UID == uid);
            }

            public void Account(AccountLink link, string what)
            {
                if (link == null || link.UID == Guid.Empty) Error(what + ": Account is required");
                else if (!Exists<Account>(link.UID)) Error(what + ": Account " + link.UID + " not found");
            }

            public void Optional(TaxCodeLink link, string what)
            {
                if (link != null && link.UID != Guid.Empty && !Exists<TaxCode>(link.UID)) Error(what + ": TaxCode " + link.UID + " not found");
            }

            public void Optional(JobLink link, string what)
            {
                if (link != null && link.UID != Guid.Empty && !Exists<Job>(link.UID)) Error(what + ": Job " + link.UID + " not found");
            }

            public void Optional(CategoryLink link, string what)
            {
                if (link != null && link.UID != Guid.Empty && !Exists<Category>(link.UID)) Error(what + ": Category " + link.UID + " not found");
            }

            public void ThrowIfAny()
            {
                var all = errors.ToList();
                if (level == ErrorLevel.WarningsAsErrors) all.AddRange(warnings);
                if (all.Count > 0)
                    throw new ApiOperationException("(400) Bad Request: " + string.Join("; ", all));
            }
        }

        protected static string NextNumber(IEnumerable<string> used)
        {
            long max = 0;
            foreach (var u in used)
            {
                long n;
                if (long.TryParse(u, out n) && n > max) max = n;
            }
            return (max + 1).ToString("00000000");
        }

        protected static void CheckCard(Check ctx, CardBase card, IEnumerable<CardBase> others)
        {
            if (string.IsNullOrWhiteSpace(card.DisplayID)) ctx.Error("DisplayID is required");
            else if (card.DisplayID.Length > 15) ctx.Error("DisplayID must be 15 characters or fewer");
            else if (others.Any(o => string.Equals(o.DisplayID, card.DisplayID, StringComparison.OrdinalIgnoreCase)))
                ctx.Warning("Card ID " + card.DisplayID + " is already used by another card");
            if (card.IsIndividual && string.IsNullOrWhiteSpace(card.LastName)) ctx.Error("LastName is required for an individual");
            if (!card.IsIndividual && string.IsNullOrWhiteSpace(card.CompanyName)) ctx.Error("CompanyName is required for a company");
        }
    }
}

namespace MYOB.AccountRight.SDK.Services.GeneralLedger
{
    public class AccountService : MutableServiceBase<Account>
    {
        public AccountService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "GeneralLedger/Account"; } }

        protected override void Validate(Check ctx, Account entity, List<Account> others, bool isNew)
        {
            if (string.IsNullOrWhiteSpace(entity.DisplayID)) ctx.Error("DisplayID is required");
            else if (others.Any(o => o.DisplayID == entity.DisplayID)) ctx.Error("Account number " + entity.DisplayID + " already exists");
            ctx.Optional(entity.TaxCode, "Account");
        }
    }

    public class CategoryService : MutableServiceBase<Category>
    {
        public CategoryService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "GeneralLedger/Category"; } }
    }

    public class JobService : MutableServiceBase<Job>
    {
        public JobService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "GeneralLedger/Job"; } }
    }

    public class TaxCodeService : MutableServiceBase<TaxCode>
    {
        public TaxCodeService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "GeneralLedger/TaxCode"; } }

        protected override void Validate(Check ctx, TaxCode entity, List<TaxCode> others, bool isNew)
        {
            if (string.IsNullOrWhiteSpace(entity.Code) || entity.Code.Length > 3) ctx.Error("Code must be 1 to 3 characters");
            else if (others.Any(o => o.Code == entity.Code)) ctx.Error("Tax code " + entity.Code + " already exists");
        }
    }

    public class GeneralJournalService : MutableServiceBase<GeneralJournal>
    {
        public GeneralJournalService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "GeneralLedger/GeneralJournal"; } }

        protected override void Validate(Check ctx, GeneralJournal entity, List<GeneralJournal> others, bool isNew)
        {
            if (entity.DateOccurred == default(DateTime)) ctx.Error("DateOccurred is required");
            var lines = (entity.Lines ?? new List<GeneralJournalLine>()).ToList();
            if (lines.Count < 2) ctx.Error("A journal needs at least two lines");
            foreach (var line in lines)
            {
                ctx.Account(line.Account, "Journal line");
                ctx.Optional(line.TaxCode, "Journal line");
                ctx.Optional(line.Job, "Journal line");
                if (line.Amount < 0) ctx.Error("Journal line amounts must not be negative");
            }
            decimal debits = lines.Where(l => !l.IsCredit).Sum(l => l.Amount);
            decimal credits = lines.Where(l => l.IsCredit).Sum(l => l.Amount);
            if (debits != credits) ctx.Error(string.Format("The journal is out of balance: debits {0} and credits {1}", debits, credits));
            ctx.Optional(entity.Category, "Journal");
        }
    }
}

namespace MYOB.AccountRight.SDK.Services.Contact
{
    public class CustomerService : MutableServiceBase<Customer>
    {
        public CustomerService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "Contact/Customer"; } }

        protected override void Validate(Check ctx, Customer entity, List<Customer> others, bool isNew)
        {
            CheckCard(ctx, entity, others);
            if (entity.SellingDetails != null)
            {
                ctx.Optional(entity.SellingDetails.TaxCode, "SellingDetails");
                ctx.Optional(entity.SellingDetails.FreightTaxCode, "SellingDetails");
            }
        }
    }

    public class SupplierService : MutableServiceBase<Supplier>
    {
        public SupplierService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "Contact/Supplier"; } }

        protected override void Validate(Check ctx, Supplier entity, List<Supplier> others, bool isNew)
        {
            CheckCard(ctx, entity, others);
            if (entity.BuyingDetails != null)
            {
                ctx.Optional(entity.BuyingDetails.TaxCode, "BuyingDetails");
                ctx.Optional(entity.BuyingDetails.FreightTaxCode, "BuyingDetails");
            }
        }
    }

    public class EmployeeService : MutableServiceBase<Employee>
    {
        public EmployeeService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "Contact/Employee"; } }

        protected override void Validate(Check ctx, Employee entity, List<Employee> others, bool isNew)
        {
            if (string.IsNullOrWhiteSpace(entity.LastName)) ctx.Error("LastName is required");
        }
    }

    public class EmployeePayrollDetailsService : MutableServiceBase<EmployeePayrollDetails>
    {
        public EmployeePayrollDetailsService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "Contact/EmployeePayrollDetails"; } }
    }
}

namespace MYOB.AccountRight.SDK.Services.PayrollCategory
{
    public class PayrollCategoryWageService : MutableServiceBase<PayrollCategoryWage>
    {
        public PayrollCategoryWageService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "Payroll/PayrollCategory/Wage"; } }
    }
}

namespace MYOB.AccountRight.SDK.Services.Sale
{
    public class ServiceInvoiceService : MutableServiceBase<ServiceInvoice>
    {
        public ServiceInvoiceService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "Sale/Invoice/Service"; } }

        protected override void Validate(Check ctx, ServiceInvoice entity, List<ServiceInvoice> others, bool isNew)
        {
            if (entity.Customer == null || entity.Customer.UID == Guid.Empty) ctx.Error("Customer is required");
            else if (!ctx.Exists<Customer>(entity.Customer.UID)) ctx.Error("Customer " + entity.Customer.UID + " not found");
            if (entity.Date == default(DateTime)) ctx.Error("Date is required");
            if (string.IsNullOrEmpty(entity.Number)) entity.Number = NextNumber(others.Select(o => o.Number));
            else if (entity.Number.Length > 8) ctx.Error("Number must be 8 characters or fewer");
            var lines = (entity.Lines ?? new ServiceInvoiceLine[0]).ToList();
            if (lines.Count == 0) ctx.Error("An invoice needs at least one line");
            foreach (var line in lines.Where(l => l.Type == InvoiceLineType.Transaction))
            {
                ctx.Account(line.Account, "Invoice line");
                ctx.Optional(line.TaxCode, "Invoice line");
                ctx.Optional(line.Job, "Invoice line");
            }
            ctx.Optional(entity.Category, "Invoice");
            // the service works the totals out from the lines
            entity.TotalAmount = lines.Sum(l => l.Total);
            if (isNew)
            {
                entity.BalanceDueAmount = entity.TotalAmount;
                if (entity.Status != SaleStatus.Credit) entity.Status = SaleStatus.Open;
            }
            if (entity.Status == SaleStatus.Credit && entity.TotalAmount > 0) ctx.Error("A credit must have a negative total");
            if (entity.Status != SaleStatus.Credit && entity.TotalAmount < 0) ctx.Error("An open invoice must not have a negative total");
            if (others.Any(o => o.Number == entity.Number && o.Status == entity.Status && o.Comment == entity.Comment))
                ctx.Warning("Invoice number " + entity.Number + " is already used");
        }
    }

    public class CustomerPaymentService : MutableServiceBase<CustomerPayment>
    {
        public CustomerPaymentService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "Sale/CustomerPayment"; } }

        protected override void Validate(Check ctx, CustomerPayment entity, List<CustomerPayment> others, bool isNew)
        {
            if (!isNew) ctx.Error("A customer payment cannot be changed; delete it and enter it again");
            if (entity.DepositTo == DepositTo.Account) ctx.Account(entity.Account, "Payment");
            if (entity.Customer == null || entity.Customer.UID == Guid.Empty) ctx.Error("Customer is required");
            else if (!ctx.Exists<Customer>(entity.Customer.UID)) ctx.Error("Customer " + entity.Customer.UID + " not found");
            if (entity.Date == default(DateTime)) ctx.Error("Date is required");
            if (string.IsNullOrEmpty(entity.ReceiptNumber)) entity.ReceiptNumber = NextNumber(others.Select(o => o.ReceiptNumber));
            var lines = (entity.Invoices ?? new CustomerPaymentLine[0]).ToList();
            if (lines.Count == 0) ctx.Error("A payment must be applied to at least one invoice");
            var invoices = LocalStore.Load<ServiceInvoice>(ctx.CompanyFileId);
            foreach (var line in lines)
            {
                var invoice = invoices.FirstOrDefault(i => i.UID == line.UID);
                if (invoice == null) { ctx.Error("Invoice " + line.UID + " not found"); continue; }
                if (entity.Customer != null && invoice.Customer != null && invoice.Customer.UID != entity.Customer.UID)
                    ctx.Error("Invoice " + invoice.Number + " belongs to another customer");
                if (line.AmountApplied <= 0) ctx.Error("AmountApplied must be greater than zero");
                else if (line.AmountApplied > Math.Abs(invoice.BalanceDueAmount))
                    ctx.Error(string.Format("AmountApplied {0} is more than the balance due {1} on invoice {2}", line.AmountApplied, invoice.BalanceDueAmount, invoice.Number));
            }
            if (entity.AmountReceived != lines.Sum(l => l.AmountApplied)) ctx.Error("AmountReceived must equal the total applied to invoices");
        }

        protected override void Applied(Guid companyFileId, CustomerPayment entity)
        {
            var invoices = LocalStore.Load<ServiceInvoice>(companyFileId);
            foreach (var line in entity.Invoices)
            {
                var invoice = invoices.First(i => i.UID == line.UID);
                invoice.BalanceDueAmount -= invoice.BalanceDueAmount < 0 ? -line.AmountApplied : line.AmountApplied;
                if (invoice.BalanceDueAmount == 0 && invoice.Status == SaleStatus.Open) invoice.Status = SaleStatus.Closed;
                invoice.RowVersion = DateTime.UtcNow.Ticks.ToString();
            }
            LocalStore.Save(companyFileId, invoices);
        }
    }
}

namespace MYOB.AccountRight.SDK.Services.Purchase
{
    public class ServiceBillService : MutableServiceBase<ServiceBill>
    {
        public ServiceBillService(IApiConfiguration configuration, object webRequestFactory = null, SimpleOAuthKeyService oauthKeyService = null)
            : base(configuration, webRequestFactory, oauthKeyService) { }

        protected override string Route { get { return "Purchase/Bill/Service"; } }

        protected override void Validate(Check ctx, ServiceBill entity, List<ServiceBill> others, bool isNew)
        {
            if (entity.Supplier == null || entity.Supplier.UID == Guid.Empty) ctx.Error("Supplier is required");
            else if (!ctx.Exists<Supplier>(entity.Supplier.UID)) ctx.Error("Supplier " + entity.Supplier.UID + " not found");
            if (entity.Date == default(DateTime)) ctx.Error("Date is required");
            if (string.IsNullOrEmpty(entity.Number)) entity.Number = NextNumber(others.Select(o => o.Number));
            else if (entity.Number.Length > 8) ctx.Error("Number must be 8 characters or fewer");
            if (entity.SupplierInvoiceNumber != null && entity.SupplierInvoiceNumber.Length > 20) ctx.Error("SupplierInvoiceNumber must be 20 characters or fewer");
            var lines = (entity.Lines ?? new ServiceBillLine[0]).ToList();
            if (lines.Count == 0) ctx.Error("A bill needs at least one line");
            foreach (var line in lines.Where(l => l.Type == InvoiceLineType.Transaction))
            {
                ctx.Account(line.Account, "Bill line");
                ctx.Optional(line.TaxCode, "Bill line");
                ctx.Optional(line.Job, "Bill line");
            }
            ctx.Optional(entity.FreightTaxCode, "Bill");
            ctx.Optional(entity.Category, "Bill");
            entity.TotalAmount = lines.Sum(l => l.Total);
            if (isNew) entity.BalanceDueAmount = entity.TotalAmount;
            if (entity.Status == PurchaseStatus.Debit && entity.TotalAmount > 0) ctx.Error("A debit must have a negative total");
            if (entity.Status != PurchaseStatus.Debit && entity.TotalAmount < 0) ctx.Error("An open bill must not have a negative total");
        }
    }
}
