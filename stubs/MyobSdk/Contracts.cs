// Stand-in for the MYOB AccountRight API SDK: the data contracts, with only the members the
// ValsaVex library reads or sets (plus UID/URI/RowVersion that the local service fills in).
using System;
using System.Collections.Generic;

namespace MYOB.AccountRight.SDK.Contracts
{
    public class CompanyFile
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Uri Uri { get; set; }
    }

    /// <summary>What CompanyFileService.Get answers after a successful login.</summary>
    public class CompanyFileWithResources
    {
        public CompanyFile CompanyFile { get; set; }
    }

    /// <summary>
    /// Has no NextPageLink, unlike the SDK's PagedCollection, so callers here cannot follow further
    /// pages; the GetRange in this stub puts every match into Items.
    /// </summary>
    public class PagedCollection<T>
    {
        public T[] Items { get; set; }
        public long Count { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Contracts.Version2
{
    public abstract class BaseEntity
    {
        public Guid UID { get; set; }
        public Uri URI { get; set; }
        public string RowVersion { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger
{
    using MYOB.AccountRight.SDK.Contracts.Version2;

    public class AccountLink
    {
        public Guid UID { get; set; }
        public Uri URI { get; set; }
        public string DisplayID { get; set; }
        public string Name { get; set; }
    }

    public class TaxCodeLink
    {
        public Guid UID { get; set; }
        public Uri URI { get; set; }
        public string Code { get; set; }
    }

    public class JobLink
    {
        public Guid UID { get; set; }
    }

    public class CategoryLink
    {
        public Guid UID { get; set; }
    }

    public class Account : BaseEntity
    {
        public string DisplayID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public TaxCodeLink TaxCode { get; set; }
    }

    public class Category : BaseEntity
    {
        public string DisplayID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }

    public class Job : BaseEntity
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsHeader { get; set; }
        public bool IsActive { get; set; }
    }

    public class TaxCode : BaseEntity
    {
        public string Code { get; set; }
    }

    public class GeneralJournal : BaseEntity
    {
        public DateTime DateOccurred { get; set; }
        public bool IsTaxInclusive { get; set; }
        public string Memo { get; set; }
        public bool IsYearEndAdjustment { get; set; }
        public CategoryLink Category { get; set; }
        public IList<GeneralJournalLine> Lines { get; set; }
    }

    public class GeneralJournalLine
    {
        public AccountLink Account { get; set; }
        public decimal Amount { get; set; }
        public bool IsCredit { get; set; }
        public JobLink Job { get; set; }
        public TaxCodeLink TaxCode { get; set; }
        public decimal TaxAmount { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Contracts.Version2.Contact
{
    using MYOB.AccountRight.SDK.Contracts.Version2;
    using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
    using MYOB.AccountRight.SDK.Contracts.Version2.PayrollCategory;

    public class CardLink
    {
        public Guid UID { get; set; }
        public Uri URI { get; set; }
        public string DisplayID { get; set; }
        public string Name { get; set; }
    }

    public class SupplierLink
    {
        public Guid UID { get; set; }
        public Uri URI { get; set; }
        public string DisplayID { get; set; }
        public string Name { get; set; }
    }

    public class Address
    {
        public int Location { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Email { get; set; }
    }

    /// <summary>A card: customer, supplier or employee.</summary>
    public abstract class CardBase : BaseEntity
    {
        public string DisplayID { get; set; }
        public string CompanyName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsIndividual { get; set; }
        public bool IsActive { get; set; }
        public IEnumerable<Address> Addresses { get; set; }
    }

    public class CustomerSellingDetails
    {
        public TaxCodeLink TaxCode { get; set; }
        public TaxCodeLink FreightTaxCode { get; set; }
    }

    public class Customer : CardBase
    {
        public CustomerSellingDetails SellingDetails { get; set; }
    }

    public class SupplierBuyingDetails
    {
        public TaxCodeLink TaxCode { get; set; }
        public TaxCodeLink FreightTaxCode { get; set; }
    }

    public class Supplier : CardBase
    {
        public SupplierBuyingDetails BuyingDetails { get; set; }
    }

    public class Employee : CardBase
    {
    }

    public class EmployeePayrollDetails : BaseEntity
    {
        public EmployeeWage Wage { get; set; }
    }

    public class EmployeeWage
    {
        public IEnumerable<PayrollCategoryLink> WageCategories { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Contracts.Version2.PayrollCategory
{
    using MYOB.AccountRight.SDK.Contracts.Version2;

    public class PayrollCategoryLink
    {
        public Guid UID { get; set; }
        public string Name { get; set; }
    }

    public enum WageType
    {
        Salary,
        Hourly
    }

    public class PayrollCategoryWage : BaseEntity
    {
        public string Name { get; set; }
        public WageType WageType { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Contracts.Version2.Payroll
{
    using MYOB.AccountRight.SDK.Contracts.Version2.PayrollCategory;

    public class EmployeeLink
    {
        public Guid UID { get; set; }
    }

    public class Timesheet
    {
        public EmployeeLink Employee { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public IEnumerable<TimesheetLine> Lines { get; set; }
    }

    public class TimesheetLine
    {
        public PayrollCategoryLink PayrollCategory { get; set; }
        public IEnumerable<TimesheetEntry> Entries { get; set; }
    }

    public class TimesheetEntry
    {
        public DateTime Date { get; set; }
        public decimal Hours { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Contracts.Version2.Sale
{
    using MYOB.AccountRight.SDK.Contracts.Version2;
    using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
    using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;

    public enum SaleStatus
    {
        Open,
        Closed,
        Credit,
        Quote,
        Order
    }

    public enum InvoiceLineType
    {
        Transaction,
        Header,
        Subtotal
    }

    public enum TermsPaymentType
    {
        CashOnDelivery,
        PrePaid,
        InAGivenNumberOfDays,
        OnADayOfTheMonth,
        NumberOfDaysAfterEOM,
        DayOfMonthAfterEOM
    }

    public class InvoiceTerms
    {
        public TermsPaymentType PaymentIsDue { get; set; }
        public int BalanceDueDate { get; set; }
        public DateTime? DueDate { get; set; }
    }

    public abstract class Invoice : BaseEntity
    {
        public string Number { get; set; }
        public DateTime Date { get; set; }
        public CardLink Customer { get; set; }
        public string Comment { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal BalanceDueAmount { get; set; }
        public SaleStatus Status { get; set; }
        public InvoiceTerms Terms { get; set; }
        public bool IsTaxInclusive { get; set; }
        public CategoryLink Category { get; set; }
    }

    public class ServiceInvoiceLine
    {
        public InvoiceLineType Type { get; set; }
        public string Description { get; set; }
        public decimal Total { get; set; }
        public AccountLink Account { get; set; }
        public TaxCodeLink TaxCode { get; set; }
        public JobLink Job { get; set; }
    }

    public class ServiceInvoice : Invoice
    {
        public IEnumerable<ServiceInvoiceLine> Lines { get; set; }
    }

    public enum DepositTo
    {
        Account,
        UndepositedFunds
    }

    public enum CustomerPaymentLineType
    {
        Invoice,
        Order
    }

    public class CustomerPaymentLine
    {
        public Guid UID { get; set; }
        public string Number { get; set; }
        public decimal AmountApplied { get; set; }
        public CustomerPaymentLineType Type { get; set; }
    }

    public class CustomerPayment : BaseEntity
    {
        public DepositTo DepositTo { get; set; }
        public AccountLink Account { get; set; }
        public CardLink Customer { get; set; }
        public string ReceiptNumber { get; set; }
        public DateTime Date { get; set; }
        public decimal AmountReceived { get; set; }
        public string PaymentMethod { get; set; }
        public string Memo { get; set; }
        public IEnumerable<CustomerPaymentLine> Invoices { get; set; }
    }
}

namespace MYOB.AccountRight.SDK.Contracts.Version2.Purchase
{
    using MYOB.AccountRight.SDK.Contracts.Version2;
    using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
    using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
    using MYOB.AccountRight.SDK.Contracts.Version2.Sale;

    public enum PurchaseStatus
    {
        Open,
        Closed,
        Debit,
        Quote,
        Order
    }

    public class ServiceBillLine
    {
        public InvoiceLineType Type { get; set; }
        public string Description { get; set; }
        public decimal Total { get; set; }
        public AccountLink Account { get; set; }
        public TaxCodeLink TaxCode { get; set; }
        public JobLink Job { get; set; }
    }

    public class ServiceBill : BaseEntity
    {
        public string Number { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        public SupplierLink Supplier { get; set; }
        public string Comment { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal BalanceDueAmount { get; set; }
        public PurchaseStatus Status { get; set; }
        public InvoiceTerms Terms { get; set; }
        public TaxCodeLink FreightTaxCode { get; set; }
        public bool IsTaxInclusive { get; set; }
        public CategoryLink Category { get; set; }
        public IEnumerable<ServiceBillLine> Lines { get; set; }
    }
}
