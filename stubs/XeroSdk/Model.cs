// Stand-in for the Xero API SDK: the accounting and payroll models, with only the members the
// ValsaVex library reads or sets, plus the ids, amounts due and validation results the local
// service fills in.
using System;
using System.Collections.Generic;
using Xero.Api.Core.Model.Status;
using Xero.Api.Core.Model.Types;
using Xero.Api.Infrastructure.Model;

namespace Xero.Api.Core.Model.Status
{
    public enum InvoiceStatus
    {
        Draft,
        Submitted,
        Authorised,
        Paid,
        Voided,
        Deleted
    }

    public enum ManualJournalStatus
    {
        Draft,
        Posted,
        Deleted,
        Voided
    }

    public enum ValidationStatus
    {
        Ok,
        Warning,
        Error
    }
}

namespace Xero.Api.Core.Model.Types
{
    public enum InvoiceType
    {
        AccountsPayable,
        AccountsReceivable
    }

    public enum CreditNoteType
    {
        AccountsPayable,
        AccountsReceivable
    }

    public enum LineAmountType
    {
        Exclusive,
        Inclusive,
        NoTax
    }

    public enum AddressType
    {
        PoBox,
        Street,
        Delivery
    }

    public enum PhoneType
    {
        Default,
        DDI,
        Mobile,
        Fax
    }
}

namespace Xero.Api.Core.Model
{
    /// <summary>What every document sent to the service carries back: the outcome of its validation.</summary>
    public abstract class CoreData
    {
        public Guid Id { get; set; }
        public ValidationStatus ValidationStatus { get; set; }
        public List<ValidationError> Errors { get; set; }
    }

    public class Address
    {
        public AddressType AddressType { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }

    public class Phone
    {
        public PhoneType PhoneType { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class Contact
    {
        public string ContactNumber { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public List<Address> Addresses { get; set; }
        public List<Phone> Phones { get; set; }
    }

    public class ItemTrackingCategory
    {
        public string Name { get; set; }
        public string Option { get; set; }
    }

    public class ItemTracking : List<ItemTrackingCategory>
    {
    }

    public class LineItem
    {
        public string Description { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? UnitAmount { get; set; }
        public string AccountCode { get; set; }
        public string TaxType { get; set; }
        public decimal? TaxAmount { get; set; }
        public ItemTracking Tracking { get; set; }
    }

    public class Invoice : CoreData
    {
        public InvoiceType Type { get; set; }
        public InvoiceStatus Status { get; set; }
        public string Number { get; set; }
        public Contact Contact { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? DueDate { get; set; }
        public LineAmountType LineAmountTypes { get; set; }
        public List<LineItem> LineItems { get; set; }
        public decimal? Total { get; set; }
        public decimal? AmountPaid { get; set; }
        public decimal? AmountDue { get; set; }
    }

    public class CreditNote : CoreData
    {
        public CreditNoteType Type { get; set; }
        public InvoiceStatus Status { get; set; }
        public string Number { get; set; }
        public Contact Contact { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? DueDate { get; set; }
        public LineAmountType LineAmountTypes { get; set; }
        public List<LineItem> LineItems { get; set; }
        public decimal? Total { get; set; }
    }

    public class Account
    {
        public string Code { get; set; }
    }

    public class Payment : CoreData
    {
        public Invoice Invoice { get; set; }
        public Account Account { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string Reference { get; set; }
    }

    public class Line
    {
        public string Description { get; set; }
        public string AccountCode { get; set; }
        public decimal Amount { get; set; }
        public ItemTracking Tracking { get; set; }
    }

    public class ManualJournal : CoreData
    {
        public DateTime Date { get; set; }
        public ManualJournalStatus Status { get; set; }
        public string Narration { get; set; }
        public List<Line> Lines { get; set; }
    }
}

namespace Xero.Api.Payroll.Australia.Model
{
    public class TimesheetLine
    {
        public Guid EarningsRateId { get; set; }
        public List<decimal> NumberOfUnits { get; set; }
    }

    public class Timesheet
    {
        public Guid Id { get; set; }
        public Guid EmployeeId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<TimesheetLine> TimesheetLines { get; set; }
    }
}
