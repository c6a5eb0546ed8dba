/*
 * Turns local sales and purchase invoices into Xero invoices, credit notes, payments and
 * cost-of-goods manual journals, and sends them through the Xero core API. It then reports which
 * local invoices went through. Each public Integrate method follows the same path: build Xero
 * objects from the local invoices, send them with update-or-create or create calls, and log every
 * returned item. Results are then split by ValidationStatus: successes are mapped back to the
 * source invoices by number or journal narration, and failures become "number - message" strings.
 * Account codes come from the mapping list for GroupName, so GroupName must be set before
 * integrating, and contacts, branches, the company and the mappings are loaded lazily and cached
 * on the instance.
 */
using ValsaVex.CardFile;
using ValsaVex.External.Xero;
using ValsaVex.External.XeroNew;
using ValsaVex.Linq;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;
using ValsaVex.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xero.Api.Core;
using Xero.Api.Core.Endpoints;
using Xero.Api.Core.Model;
using Xero.Api.Core.Model.Status;
using Xero.Api.Core.Model.Types;
using Xero.Api.Infrastructure.Exceptions;
using Xero.Api.Infrastructure.Model;
using Address = Xero.Api.Core.Model.Address;
using Contact = Xero.Api.Core.Model.Contact;
using Invoice = Xero.Api.Core.Model.Invoice;
using Phone = Xero.Api.Core.Model.Phone;
using Payment = Xero.Api.Core.Model.Payment;

namespace ValsaVex.External
{
    /// <summary>
    /// Uses the base class's Log(action, detail, reason) and its user and screen-name constructors.
    /// One instance caches data for one group: once MappingList or a branch payment mapping has
    /// been read, changing GroupName does not reload them.
    /// </summary>
    public class XeroClient : BusinessManager
    {
        public const string DefaultUserAgent = "ValsaVex Xero Integration";
        public const InvoiceStatus DefaultInvoiceStatus = InvoiceStatus.Draft;
        public const ManualJournalStatus DefaultManualJournalStatus = ManualJournalStatus.Draft;

        private const string PayrollEndpoints = "&scope=payroll.employees,payroll.payitems,payroll.payrollcalendars,payroll.payruns,payroll.payslip,payroll.superfunds,payroll.taxdeclaration,payroll.timesheets,payroll.leaveapplications";

        /// <summary>
        /// Created in Init. Each Lazy builds its object with that type's parameterless constructor
        /// on the first read of Value, so no branch, contact or Xero manager data is loaded until a
        /// member needs it.
        /// </summary>
        private Lazy<BranchList> branchList;
        private Lazy<ContactList> contactList;
        /// <summary>
        /// Filled on the first read of CurrentCompany from Company.Current() and never refreshed
        /// for the life of this instance.
        /// </summary>
        private Company _currentCompany;
        /// <summary>
        /// Payment account mappings per branch, keyed by branch name. GetBranchPaymentMappingList
        /// fills this on demand, so each branch's list is fetched from the factory at most once.
        /// </summary>
        private Dictionary<string, XeroPaymentAccountMappingList> branchPaymentMappingList = new Dictionary<string, XeroPaymentAccountMappingList>();
        /// <summary>
        /// Stays null until MappingList is first read while GroupName is non-empty.
        /// </summary>
        private XeroAccountMappingList mappingList;
        private Lazy<XeroManager> xeroManager;

        /// <summary>
        /// Empty means the freight reference has not been found yet, and FreightACRefName repeats
        /// the lookup on each read while it stays empty.
        /// </summary>
        private string freightACRefName = string.Empty;
        /// <summary>
        /// Journal narrations are built from this format and parsed back by removing its fixed
        /// text. Both directions depend on the single {0} placeholder sitting at the end.
        /// </summary>
        private const string ManualJournalNarrationFormat = "COGS Adjustment - {0}";

        public XeroClient()
        {
            // Every constructor runs Init because the Lazy-backed properties dereference these
            // fields and would throw NullReferenceException if they were left null.
            Init();
        }

        public XeroClient(User user) : base(user)
        {
            Init();
        }

        public XeroClient(User user, string screenName) : base(user, screenName)
        {
            Init();
        }

        private void Init()
        {
            xeroManager = new Lazy<XeroManager>();
            branchList = new Lazy<BranchList>();
            contactList = new Lazy<ContactList>();
        }

        public BranchList BranchList
        {
            get
            {
                return branchList.Value;
            }
        }

        public ContactList ContactList
        {
            get
            {
                return contactList.Value;
            }
        }

        public Company CurrentCompany
        {
            get
            {
                if (_currentCompany == null)
                {
                    _currentCompany = Company.Current();
                }
                return _currentCompany;
            }
        }

        /// <summary>
        /// Selects the Xero organisation and the account mapping lists. OrganisationName,
        /// MappingList and the branch payment mappings all read it.
        /// </summary>
        public string GroupName { get; set; }

        public string OrganisationName
        {
            get
            {
                // Resolved again on every read, so it follows changes to GroupName, unlike the
                // cached MappingList.
                return XeroManager.GetGroupOrganisationName(GroupName);
            }
        }

        public XeroAccountMappingList MappingList
        {
            get
            {
                if (mappingList == null)
                {
                    // With no group there is nothing to look up. Null is returned without caching,
                    // so a later read retries once GroupName is set. Callers that call GetByName
                    // on the result therefore need GroupName set first.
                    if (string.IsNullOrEmpty(GroupName))
                    {
                        return null;
                    }
                    XeroAccountMappingListFactory factory = new XeroAccountMappingListFactory();
                    mappingList = factory.GetMappingList(GroupName);
                }
                return mappingList;
            }
        }

        private XeroManager XeroManager
        {
            get
            {
                return xeroManager.Value;
            }
        }

        public string FreightACRefName
        {
            get
            {
                // A missing freight reference leaves the field empty, so the MaintenanceManager
                // query runs again on each read until one is found.
                if (string.IsNullOrEmpty(freightACRefName))
                {
                    MaintenanceManager mtnManager = new MaintenanceManager();
                    RefAccountRef acctRef = mtnManager.GetFreightAccountReference();
                    if (acctRef != null)
                    {
                        freightACRefName = acctRef.AccountRef;
                    }
                }
                return freightACRefName;
            }
        }

        public bool DeleteConnection()
        {
            // True only when at least one stored access token for the organisation was deleted;
            // zero deletions report false.
            return XeroManager.DeleteOrganisationAccessTokens(OrganisationName) > 0;
        }

        /// <summary>
        /// Sales go out as accounts-receivable invoices, or as receivable credit notes when the
        /// total is negative. fromDate and toDate bound the search for existing Xero drafts that
        /// should be updated rather than created.
        /// </summary>
        public IList<Sales.Invoice> IntegrateSales(IList<Sales.Invoice> invoices, string status, out List<string> errors, DateTime fromDate, DateTime toDate)
        {
            return Integrate(invoices, XeroInvoiceType.ACCREC, status, out errors, fromDate, toDate);
        }

        /// <summary>
        /// Same path as IntegrateSales but as accounts payable. It uses supplier contacts, the Cost
        /// or Asset account of the mapping, and the purchase tax types.
        /// </summary>
        public IList<Sales.Invoice> IntegratePurchases(IList<Sales.Invoice> invoices, string status, out List<string> errors, DateTime fromDate, DateTime toDate)
        {
            return Integrate(invoices, XeroInvoiceType.ACCPAY, status, out errors, fromDate, toDate);
        }

        /// <summary>
        /// Returns the source invoices that Xero accepted, invoices first and then credit notes,
        /// and fills errors with one entry per Xero validation error. Null or empty input returns
        /// an empty list with no errors. Exceptions from contact lookup, account mapping or the API
        /// are not caught here and reach the caller.
        /// </summary>
        private IList<Sales.Invoice> Integrate(IList<Sales.Invoice> invoices, XeroInvoiceType invoiceType, string status, out List<string> errors, DateTime fromDate, DateTime toDate)
        {
            List<Sales.Invoice> successConverted = new List<Sales.Invoice>();
            errors = new List<string>();
            if (invoices == null || invoices.Count == 0)
            {
                return successConverted;
            }
            // The credit note type is paired with the invoice type, so a negative sale becomes a
            // receivable credit and a negative purchase a payable credit.
            XeroCreditNoteType creditNoteType = (invoiceType == XeroInvoiceType.ACCREC) ? XeroCreditNoteType.ACCRECCREDIT : XeroCreditNoteType.ACCPAYCREDIT;

            // Create Xero Invoices and CreditNotes

            List<Invoice> xeroInvoices = new List<Invoice>();
            List<CreditNote> xeroCreditNotes = new List<CreditNote>();

            InvoiceStatus xeroInvoiceStatus = GetXeroInvoiceStatus(status);
            CreateXeroInvoicesOrCreditNotes(invoices, invoiceType, creditNoteType, out xeroInvoices, out xeroCreditNotes, xeroInvoiceStatus);

            // Send Invoices to Xero
            List<Invoice> failedInvoices = null;
            List<CreditNote> failedCreditNotes = null;

            // Invoices and credit notes are sent in separate calls. Each call returns its own
            // success and failure lists, which are merged below.
            List<Invoice> succInvoices = SendToXero(xeroInvoices, out failedInvoices, fromDate, toDate);
            List<CreditNote> succCreditNotes = SendToXero(xeroCreditNotes, out failedCreditNotes, fromDate, toDate);

            // Make List of Successfully Converted Invoices
            successConverted.AddRange(ExtractInvoicesFromList(succInvoices, invoices));
            IList<string> invoiceErrors = GetErrorMessagesForInvoices(failedInvoices);
            errors.AddRange(invoiceErrors);

            successConverted.AddRange(ExtractCreditNotesFromList(succCreditNotes, invoices));
            IList<string> creditNoteErrors = GetErrorMessagesForCreditNotes(failedCreditNotes);
            errors.AddRange(creditNoteErrors);

            // Reached when nothing succeeded yet Xero reported no validation errors. An example is
            // when every returned item's number matched no source invoice. The caller still gets
            // one message in that case.
            if (successConverted.Count == 0 && errors.Count == 0)
            {
                if (invoiceType == XeroInvoiceType.ACCPAY)
                {
                    errors.Add("Could not integrate the purchase/s");
                }
                else
                {
                    errors.Add("Could not integrate the invoice/s");
                }
            }

            return successConverted;
        }

        /// <summary>
        /// Exact, case-sensitive match on the upper-case status names. Anything else, including
        /// null or "draft" in lower case, falls back to Draft.
        /// </summary>
        private InvoiceStatus GetXeroInvoiceStatus(string status)
        {
            InvoiceStatus retVal = InvoiceStatus.Draft;

            switch (status)
            {
                case "DRAFT":
                    retVal = InvoiceStatus.Draft;
                    break;

                case "SUBMITTED":
                    retVal = InvoiceStatus.Submitted;
                    break;

                case "AUTHORISED":
                    retVal = InvoiceStatus.Authorised;
                    break;

                default:
                    retVal = InvoiceStatus.Draft;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Every input, null included, yields Draft, so the status argument never changes the
        /// result.
        /// </summary>
        private ManualJournalStatus GetXeroManualJournalStatus(string status)
        {
            ManualJournalStatus retVal = ManualJournalStatus.Draft;

            switch (status)
            {
                case "DRAFT":
                    retVal = ManualJournalStatus.Draft;
                    break;
                default:
                    retVal = ManualJournalStatus.Draft;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Names of the two tracking categories attached to invoice lines and journal lines. Their
        /// option values are the branch name and the branch profile name.
        /// </summary>
        private class TrackingCategoryName
        {
            public const string Branch = "Branch";
            public const string BranchProfile = "Profile";
        }

        /// <summary>
        /// Contact numbers sent to Xero. A customer with Id 57 becomes CPCUST57 and a supplier with
        /// Id 57 becomes CPSUPP57, so the two kinds stay apart even when their ids are equal.
        /// </summary>
        private class ContactNumberFormat
        {
            public const string Customer = "CPCUST{0}";
            public const string Supplier = "CPSUPP{0}";
        }

        /// <summary>
        /// Member names are sent verbatim as the TaxType string through Enum.GetName, so renaming a
        /// member changes what Xero receives. GetXeroTaxType never returns INPUTTAXED or
        /// BASEXCLUDED.
        /// </summary>
        private enum XeroTaxType
        {
            INPUT,

            //SALES
            OUTPUT,

            //SALES
            EXEMPTOUTPUT,

            INPUTTAXED,

            BASEXCLUDED,

            EXEMPTEXPENSES,

            EXEMPTEXPORT,

            //PURCHASES - used for imported expenses only
            GSTONIMPORTS
        }
        private enum XeroInvoiceType
        {
            ACCPAY,
            ACCREC
        }

        private enum XeroCreditNoteType
        {
            ACCPAYCREDIT,
            ACCRECCREDIT
        }

        private class LogTextFormat
        {
            /// <summary>
            /// Log date pattern: two-digit day, abbreviated month name and four-digit year, joined
            /// by hyphens. The month text follows the current culture because ToString(format) uses
            /// it.
            /// </summary>
            public const string Date = "dd-MMM-yyyy";
        }

        /// <summary>
        /// Routes each source invoice to exactly one of the two output lists and keeps the source
        /// order within each list.
        /// </summary>
        private void CreateXeroInvoicesOrCreditNotes(IList<Sales.Invoice> invoices, XeroInvoiceType invoiceType, XeroCreditNoteType creditNoteType, out List<Invoice> xeroInvoices, out List<CreditNote> xeroCreditNotes, InvoiceStatus status = InvoiceStatus.Draft)
        {
            Invoice xeroInvoice = null;
            CreditNote xeroCreditNote = null;
            xeroInvoices = new List<Invoice>();
            xeroCreditNotes = new List<CreditNote>();

            foreach (Sales.Invoice invoice in invoices)
            {
                xeroInvoice = null;
                xeroCreditNote = null;

                CreateXeroInvoiceOrCreditNote(invoice, invoiceType, creditNoteType, out xeroInvoice, out xeroCreditNote, status);
                if (xeroInvoice != null)
                {
                    xeroInvoices.Add(xeroInvoice);
                }
                else
                {
                    xeroCreditNotes.Add(xeroCreditNote);
                }
            }
        }

        private void CreateXeroInvoiceOrCreditNote(Sales.Invoice invoice, XeroInvoiceType invoiceType, XeroCreditNoteType creditNoteType, out Invoice xeroInvoice, out CreditNote xeroCreditNote, InvoiceStatus status = InvoiceStatus.Draft)
        {
            xeroInvoice = null;
            xeroCreditNote = null;
            // A zero total is sent as an invoice; only a strictly negative total becomes a credit
            // note.
            if (invoice.Total < 0)
            {
                xeroCreditNote = CreateXeroCreditNote(invoice, creditNoteType, status);
            }
            else
            {
                xeroInvoice = CreateXeroInvoice(invoice, invoiceType, status);
            }
        }

        /// <summary>
        /// Builds the Xero invoice header from the source and adds one line per detail, each tagged
        /// with the branch tracking categories. LineAmountTypes is Exclusive, so UnitAmount carries
        /// the ex-tax price and TaxAmount the tax separately.
        /// </summary>
        private Invoice CreateXeroInvoice(Sales.Invoice invoice, XeroInvoiceType invoiceType, InvoiceStatus status = InvoiceStatus.Draft)
        {
            bool isIncome = (invoiceType == XeroInvoiceType.ACCREC);

            Contact contact = null;
            InvoiceType xeroInvoiceType = InvoiceType.AccountsReceivable;

            // Suppliers are looked up by name only. Customers go through the overload that prefers
            // the contact id, and that overload returns null when the id is not found.
            switch (invoiceType)
            {
                case XeroInvoiceType.ACCPAY:
                    contact = CreateXeroContactFromSupplier(invoice.Contact.Name);
                    xeroInvoiceType = InvoiceType.AccountsPayable;
                    break;

                case XeroInvoiceType.ACCREC:
                    contact = CreateXeroContactFromCustomer(invoice.Contact);
                    xeroInvoiceType = InvoiceType.AccountsReceivable;
                    break;
            }

            // Decided once per invoice from the first address of the contact and of the company,
            // then reused for every line's tax type.
            bool isOverseas = IsOverseasContact(contact);

            Invoice retVal = new Invoice()
            {
                Type = xeroInvoiceType,
                Status = status,
                Date = invoice.DatedOn,
                DueDate = GetInvoicePaymentDueDate(invoice),
                Number = invoice.Number,
                Contact = contact,
                LineAmountTypes = LineAmountType.Exclusive,
                LineItems = new List<LineItem>()
            };

            // Built once and added to every line, so all lines of one invoice carry the same
            // Branch and Profile options.
            List<ItemTrackingCategory> itemTrackingCategories = CreateXeroItemTrackingCategories(invoice.Branch);

            foreach (Sales.InvoiceDetail detail in invoice.Details)
            {
                LineItem xeroLineItem = CreateXeroLineItem(detail, isIncome, isOverseas);
                xeroLineItem.Tracking = new ItemTracking();
                xeroLineItem.Tracking.AddRange(itemTrackingCategories);

                retVal.LineItems.Add(xeroLineItem);
            }

            // Purchases only. The notes travel as an extra line holding just a description, with
            // no account, amount or tracking, added after all detail lines.
            if (!string.IsNullOrEmpty(invoice.TempNotes) && (invoiceType == XeroInvoiceType.ACCPAY))
            {
                LineItem xeroLineItem = new LineItem()
                {
                    Description = invoice.TempNotes
                };
                retVal.LineItems.Add(xeroLineItem);
            }

            return retVal;
        }

        /// <summary>
        /// Uses the invoice's own due date when set. Otherwise an on-account customer with a
        /// positive payment term id gets a date computed from the invoice date by PaymentTermList.
        /// Every other case, including contacts not found in the customer list, falls back to the
        /// invoice date.
        /// </summary>
        private DateTime GetInvoicePaymentDueDate(Sales.Invoice invoice)
        {
            DateTime retVal, dueDateTime, invoiceDateTime = invoice.DatedOn;
            if (invoice.DueDate.HasValue)
            {
                retVal = invoice.DueDate.Value;
                return retVal;
            }

            // The id is looked up among customers only, and a null id skips the lookup entirely.
            Customer customer = (invoice.Contact.Id != null) ? (Customer)ContactList.GetCustomerContactById(invoice.Contact.Id.ToString()) : null;
            // A null PayTermsId reads as zero through GetValueOrDefault, so both null and zero
            // mean no payment terms.
            if (customer != null && customer.IsOnAccount && customer.PayTermsId.GetValueOrDefault() > 0)
            {
                PaymentTermList paymentTermList = new PaymentTermList();
                dueDateTime = paymentTermList.GetPaymentDueDateByPaymentTermID(customer.PayTermsId.ToString(), invoiceDateTime);
                retVal = dueDateTime;
            }
            else
            {
                retVal = invoiceDateTime;
            }
            return retVal;
        }

        /// <summary>
        /// Mirrors CreateXeroInvoice for credit notes. It differs in two ways: the due date falls
        /// back straight to the invoice date without payment terms, and each line has its sign
        /// flipped.
        /// </summary>
        private CreditNote CreateXeroCreditNote(Sales.Invoice invoice, XeroCreditNoteType creditNoteType, InvoiceStatus status = InvoiceStatus.Draft)
        {
            int multiplyFactor = -1;

            bool isIncome = (creditNoteType == XeroCreditNoteType.ACCRECCREDIT);
            string contactName = invoice.Contact.Name;

            Contact contact = null;
            CreditNoteType xeroCreditNoteType = CreditNoteType.AccountsReceivable;

            switch (creditNoteType)
            {
                case XeroCreditNoteType.ACCPAYCREDIT:
                    contact = CreateXeroContactFromSupplier(invoice.Contact.Name);
                    xeroCreditNoteType = CreditNoteType.AccountsPayable;
                    break;

                case XeroCreditNoteType.ACCRECCREDIT:
                    contact = CreateXeroContactFromCustomer(invoice.Contact);
                    xeroCreditNoteType = CreditNoteType.AccountsReceivable;
                    break;
            }

            bool isOverseas = IsOverseasContact(contact);

            CreditNote retVal = new CreditNote()
            {
                Type = xeroCreditNoteType,
                Status = status,
                Date = invoice.DatedOn,
                DueDate = invoice.DueDate ?? invoice.DatedOn,
                Number = invoice.Number,
                Contact = contact,
                LineAmountTypes = LineAmountType.Exclusive,
                LineItems = new List<LineItem>()
            };

            List<ItemTrackingCategory> itemTrackingCategories = CreateXeroItemTrackingCategories(invoice.Branch);

            foreach (Sales.InvoiceDetail detail in invoice.Details)
            {
                LineItem xeroLineItem = CreateXeroLineItem(detail, isIncome, isOverseas);
                xeroLineItem.Tracking = new ItemTracking();
                xeroLineItem.Tracking.AddRange(itemTrackingCategories);

                // Make each item negative to make this credit note
                xeroLineItem.UnitAmount = xeroLineItem.UnitAmount * multiplyFactor;
                xeroLineItem.TaxAmount = xeroLineItem.TaxAmount * multiplyFactor;

                retVal.LineItems.Add(xeroLineItem);
            }

            if (!string.IsNullOrEmpty(invoice.TempNotes) && (creditNoteType == XeroCreditNoteType.ACCPAYCREDIT))
            {
                LineItem xeroLineItem = new LineItem()
                {
                    Description = invoice.TempNotes
                };
                retVal.LineItems.Add(xeroLineItem);
            }
            return retVal;
        }

        /// <summary>
        /// Compares only the first address on each side, trimmed and lower-cased, so " Australia"
        /// and "australia" count as the same country. If either side has no first-address country,
        /// the contact is treated as domestic.
        /// </summary>
        private bool IsOverseasContact(Contact contact)
        {
            if (contact == null)
            {
                return false;
            }

            // and if (ContactHasAddresses && PosClientHasAddress)
            if (!((contact.Addresses != null && contact.Addresses.Count > 0 && !string.IsNullOrWhiteSpace(contact.Addresses[0].Country))
                && (CurrentCompany != null && CurrentCompany.Addresses.Count > 0 && !string.IsNullOrWhiteSpace(CurrentCompany.Addresses[0].Country))))
            {
                return false;
            }

            string strContactCountry = contact.Addresses[0].Country.Trim().ToLower();
            string strPosClientCountry = CurrentCompany.Addresses[0].Country.Trim().ToLower();

            return (strContactCountry != strPosClientCountry);
        }

        /// <summary>
        /// Tries the company name first and then the full name. A name matching neither gives a
        /// default contact whose ContactNumber is the name itself instead of a CPCUST number.
        /// </summary>
        private Contact CreateXeroContactFromCustomer(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            Customer customer = null;

            Customer contact = (Customer)ContactList.GetCustomerContactByCompanyName(name);
            if (contact != null)
            {
                customer = contact;
            }
            else
            {
                Customer customerContact = (Customer)ContactList.GetCustomerContactByFullName(name);
                if (customerContact != null)
                {
                    customer = customerContact;
                }
                else
                {
                    return CreateXeroDefaultContact(name);
                }
            }

            return ConvertToXeroContact(customer);

        }

        private Contact CreateXeroContactFromCustomer(CardFile.Contact customer)
        {
            // An id takes precedence over a name. A blank id with a name goes to the name search,
            // and a blank id with a blank name throws. An id with no matching customer returns
            // null, which leaves the Xero document's Contact null and makes IsOverseasContact
            // return false.
            customer.ThrowIfNull<ArgumentNullException>("customer");

            bool idNull = string.IsNullOrWhiteSpace(customer.Id);
            bool nameNull = string.IsNullOrWhiteSpace(customer.Name);

            bool invalidInfo = idNull && nameNull;
            bool useNameInfo = idNull && !nameNull;

            if (invalidInfo)
            {
                throw new ArgumentException("customer detail cannot be found");
            }

            if (useNameInfo)
            {
                return CreateXeroContactFromCustomer(customer.Name);
            }

            Customer retVal = (Customer)ContactList.GetCustomerContactById(customer.Id);

            if (retVal == null)
            {
                return null;
            }

            return ConvertToXeroContact(retVal);
        }

        /// <summary>
        /// The contact name is the company name, or "First Last" trimmed when there is none, so a
        /// customer with only FirstName "Ann" is sent as "Ann". Email, addresses and phones are
        /// added only when present. Once any one address or phone entry has content, every entry in
        /// that list is converted.
        /// </summary>
        private Contact ConvertToXeroContact(Customer customer)
        {            
            string contactName = customer.CompanyName;
            if (string.IsNullOrEmpty(contactName))
            {
                contactName = string.Format("{0} {1}", customer.FirstName, customer.LastName).Trim();
            }
            Contact contact = new Contact()
            {
                ContactNumber = string.Format(ContactNumberFormat.Customer, customer.Id),
                Name = contactName,
                FirstName = customer.FirstName,
                LastName = customer.LastName
            };

            if (!string.IsNullOrEmpty(customer.EmailAddress))
            {
                contact.EmailAddress = customer.EmailAddress;
            }

            if (customer.Addresses != null && customer.Addresses.Count > 0
                && HasValidAddress(customer.Addresses.ToList()))
            {
                contact.Addresses = CreateXeroAddresses(customer.Addresses);
            }

            if (customer.Phones != null && customer.Phones.Count > 0
                && HasValidPhones(customer.Phones.ToList()))
            {
                contact.Phones = CreateXeroPhones(customer.Phones);
            }

            return contact;
        }

        /// <summary>
        /// Same shape as ConvertToXeroContact, built from the supplier found by name. An unknown
        /// name gives a default contact whose number and name are both that name.
        /// </summary>
        private Contact CreateXeroContactFromSupplier(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            Supplier supplier = (Supplier)ContactList.GetSupplierContactByName(name);

            if (supplier != null)
            {
                Contact contact = new Contact()
                {
                    ContactNumber = string.Format(ContactNumberFormat.Supplier, supplier.Id),
                    Name = supplier.Name
                };

                if (!string.IsNullOrEmpty(supplier.EmailAddress))
                {
                    contact.EmailAddress = supplier.EmailAddress;
                }

                if (supplier.Addresses != null && supplier.Addresses.Count > 0
                    && HasValidAddress(supplier.Addresses.ToList()))
                {
                    contact.Addresses = CreateXeroAddresses(supplier.Addresses);
                }

                if (supplier.Phones != null && supplier.Phones.Count > 0
                    && HasValidPhones(supplier.Phones.ToList()))
                {
                    contact.Phones = CreateXeroPhones(supplier.Phones);
                }

                return contact;
            }
            else
            {
                return CreateXeroDefaultContact(name);
            }
        }

        private Contact CreateXeroDefaultContact(string name)
        {
            Contact retVal = new Contact()
            {
                ContactNumber = name,
                Name = name
            };
            return retVal;
        }

        private List<Address> CreateXeroAddresses(IList<CardFile.Address> addresses)
        {
            List<Address> retVal = new List<Address>();
            foreach (CardFile.Address item in addresses)
            {
                Address xeroAddress = CreateXeroAddress(item);
                retVal.Add(xeroAddress);
            }
            return retVal;
        }

        /// <summary>
        /// Every address is sent with the PO box type whatever its use. Suburb becomes City and
        /// State becomes Region.
        /// </summary>
        private Address CreateXeroAddress(CardFile.Address address)
        {
            Address retVal = new Address()
            {
                AddressType = AddressType.PoBox,
                AddressLine1 = address.Line1,
                AddressLine2 = address.Line2,
                AddressLine3 = address.Line3,
                City = address.Suburb,
                PostalCode = address.PostalCode,
                Region = address.State,
                Country = address.Country
            };
            return retVal;
        }

        private List<Phone> CreateXeroPhones(IList<CardFile.Phone> phones)
        {
            List<Phone> retVal = new List<Phone>();
            foreach (CardFile.Phone item in phones)
            {
                Phone xeroPhone = CreateXeroPhones(item);
                retVal.Add(xeroPhone);
            }
            return retVal;
        }

        /// <summary>
        /// Case-sensitive match: "home" maps to the default phone type and "work" to DDI. Anything
        /// else, including "Home", "fax" or null, maps to mobile.
        /// </summary>
        private Phone CreateXeroPhones(CardFile.Phone phone)
        {
            PhoneType type;
            switch (phone.Type)
            {
                case "home":
                    type = PhoneType.Default;
                    break;

                case "work":
                    type = PhoneType.DDI;
                    break;

                default:
                    type = PhoneType.Mobile;
                    break;
            }
            Phone retVal = new Phone()
            {
                PhoneType = type,
                PhoneNumber = phone.Number
            };
            return retVal;
        }

        /// <summary>
        /// Quantity is always 1, so UnitAmount and TaxAmount carry the whole line's ex-tax price
        /// and tax. Sales lines post to the mapping's Sale account. Purchase lines post to Cost
        /// when the mapping name equals the freight account reference after trimming, and to Asset
        /// otherwise. An account reference missing from the mapping list throws, which aborts the
        /// whole batch before anything is sent.
        /// </summary>
        private LineItem CreateXeroLineItem(Sales.InvoiceDetail detail, bool isIncome, bool isOverseas = false)
        {
            int quantity = 1;
            string accountCode = string.Empty;
            // MappingList is null when GroupName is empty, so GroupName has to be set before any
            // line is built.
            XeroAccountMapping mapping = this.MappingList.GetByName(detail.AccountReference);
            if (mapping != null)
            {
                if (isIncome)
                {
                    accountCode = mapping.Sale.Key;
                }
                else
                {
                    if (mapping.Name.Trim() == FreightACRefName.Trim())
                    {
                        accountCode = mapping.Cost.Key;
                    }
                    else
                    {
                        accountCode = mapping.Asset.Key;
                    }
                }
            }
            else
            {
                throw new Exception(string.Format("Missing Account Reference for {0}", detail.AccountReference));
            }

            // Only an exact zero percentage counts as tax free; any other value is treated as
            // taxed.
            bool isTaxFree = (detail.TaxPercentage == 0);
            XeroTaxType xeroTaxType = GetXeroTaxType(isOverseas, isTaxFree, isIncome);
            // Each detail's Item must be a ProductStock, because any other item type throws
            // InvalidCastException here.
            string description = ((Inventory.ProductStock)detail.Item).Product.Name;
            LineItem retVal = new LineItem()
            {
                AccountCode = accountCode,
                Description = description,
                Quantity = quantity,
                UnitAmount = detail.ExTaxUnitPrice,
                TaxAmount = detail.TaxAmount,
                TaxType = Enum.GetName(typeof(XeroTaxType), xeroTaxType)
            };

            return retVal;
        }

        /// <summary>
        /// Overseas sale: taxed gives OUTPUT, untaxed gives EXEMPTEXPORT. Overseas purchase: taxed
        /// gives GSTONIMPORTS, untaxed gives EXEMPTEXPENSES. Domestic sale: taxed gives OUTPUT,
        /// untaxed gives EXEMPTOUTPUT. Domestic purchase: taxed gives INPUT, untaxed gives
        /// EXEMPTEXPENSES. So isOverseas changes the result only for untaxed sales and taxed
        /// purchases.
        /// </summary>
        private XeroTaxType GetXeroTaxType(bool isOverseas, bool isTaxFree, bool isIncome)
        {
            if (isOverseas)
            {
                if (isIncome)
                {
                    if (isTaxFree)
                    {
                        return XeroTaxType.EXEMPTEXPORT;
                    }
                    else
                    {
                        return XeroTaxType.OUTPUT;
                    }
                }
                else
                {
                    if (isTaxFree)
                    {
                        return XeroTaxType.EXEMPTEXPENSES;
                    }
                    else
                    {
                        return XeroTaxType.GSTONIMPORTS;
                    }
                }
            }
            else
            {
                if (isIncome)
                {
                    if (isTaxFree)
                    {
                        return XeroTaxType.EXEMPTOUTPUT;
                    }
                    else
                    {
                        return XeroTaxType.OUTPUT;
                    }
                }
                else
                {
                    if (isTaxFree)
                    {
                        return XeroTaxType.EXEMPTEXPENSES;
                    }
                    else
                    {
                        return XeroTaxType.INPUT;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list for a null or unnamed branch. Otherwise it holds a Branch option,
        /// plus a Profile option only when BranchList returns a non-empty profile name for that
        /// branch.
        /// </summary>
        private List<ItemTrackingCategory> CreateXeroItemTrackingCategories(Branch branch)
        {
            List<ItemTrackingCategory> retVal = new List<ItemTrackingCategory>();
            if (branch != null && !string.IsNullOrEmpty(branch.Name))
            {
                string branchName = branch.Name;
                ItemTrackingCategory branchTracking = new ItemTrackingCategory()
                {
                    Name = TrackingCategoryName.Branch,
                    Option = branchName
                };
                retVal.Add(branchTracking);

                string branchProfile = BranchList.GetBranchProfileName(branchName);
                if (!string.IsNullOrEmpty(branchProfile))
                {
                    ItemTrackingCategory branchProfileTracking = new ItemTrackingCategory()
                    {
                        Name = TrackingCategoryName.BranchProfile,
                        Option = branchProfile
                    };
                    retVal.Add(branchProfileTracking);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Produces the same output as CreateXeroItemTrackingCategories; this copy feeds the manual
        /// journal lines.
        /// </summary>
        private List<ItemTrackingCategory> CreateXeroTrackingCategories(Branch branch)
        {
            List<ItemTrackingCategory> retVal = new List<ItemTrackingCategory>();
            if (branch != null && !string.IsNullOrEmpty(branch.Name))
            {
                string branchName = branch.Name;
                ItemTrackingCategory branchTracking = new ItemTrackingCategory()
                {
                    Name = TrackingCategoryName.Branch,
                    Option = branchName
                };
                retVal.Add(branchTracking);

                string branchProfile = BranchList.GetBranchProfileName(branchName);
                if (!string.IsNullOrEmpty(branchProfile))
                {
                    ItemTrackingCategory branchProfileTracking = new ItemTrackingCategory()
                    {
                        Name = TrackingCategoryName.BranchProfile,
                        Option = branchProfile
                    };
                    retVal.Add(branchProfileTracking);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns only the items Xero accepted, and failedInvoices is always set, left empty when
        /// nothing was sent. Every returned item is logged before the split, so failures appear in
        /// the log as well as in the error list.
        /// </summary>
        private List<Invoice> SendToXero(List<Invoice> xeroInvoices, out List<Invoice> failedInvoices, DateTime fromDate, DateTime toDate)
        {
            List<Invoice> retVal = new List<Invoice>();
            failedInvoices = new List<Invoice>();

            if (xeroInvoices == null || xeroInvoices.Count == 0)
            {
                return retVal;
            }

            List<Invoice> result = UpdateOrCreateInvoices(xeroInvoices, fromDate, toDate);
            Log(result);
            SplitInvoicesIntoSuccessAndFailed(result, retVal, failedInvoices);
            return retVal;
        }

        private List<CreditNote> SendToXero(List<CreditNote> xeroCreditNotes, out List<CreditNote> failedCreditNotes, DateTime fromDate, DateTime toDate)
        {
            List<CreditNote> retVal = new List<CreditNote>();
            failedCreditNotes = new List<CreditNote>();

            if (xeroCreditNotes == null || xeroCreditNotes.Count == 0)
            {
                return retVal;
            }
            List<CreditNote> result = UpdateOrCreateCreditNotes(xeroCreditNotes, fromDate, toDate);
            Log(result);
            SplitCreditNotesIntoSuccessAndFailed(result, retVal, failedCreditNotes);
            return retVal;
        }

        /// <summary>
        /// Invoices whose Number matches a draft already in Xero within the date range are updated
        /// one by one, and all others are created. Only the year, month and day of each bound enter
        /// the filter, so the time of day is ignored.
        /// </summary>
        private List<Invoice> UpdateOrCreateInvoices(List<Invoice> invoices, DateTime fromDate, DateTime toDate)
        {
            List<Invoice> result = new List<Invoice>();
            XeroCoreApi xeroCoreApi = XeroApiHelper.CoreApi();

            List<Invoice> invoicesToUpdate = new List<Invoice>();
            List<Invoice> invoicesToCreate = new List<Invoice>();

            List<Invoice> extractedInvoices = new List<Invoice>();
            List<Invoice> BatchInvoices = new List<Invoice>();
            int batchNo = 1;
            // Pages are requested from 1 upward until one comes back empty, so every matching
            // draft is fetched and the final request always returns no items.
            do
            {
                BatchInvoices = xeroCoreApi.Invoices.Where(string.Format("Date >= DateTime({0},{1},{2})", fromDate.Year, fromDate.Month, fromDate.Day)).And(string.Format("Date <= DateTime({0},{1},{2})", toDate.Year, toDate.Month, toDate.Day)).And("Status == \"DRAFT\"").Page(batchNo).Find().ToList();
                extractedInvoices.AddRange(BatchInvoices);
                ++batchNo;
            } while (BatchInvoices.Count() > 0);

            if (extractedInvoices != null && extractedInvoices.Count() > 0)
            {
                // Numbers are compared exactly. An invoice whose number matches an authorised Xero
                // invoice, or a draft outside the range, is created rather than updated.
                invoicesToUpdate.AddRange(invoices.Where(i => extractedInvoices.Select(x => x.Number).ToList().Contains(i.Number)));
            }

            invoicesToCreate.AddRange(invoices.Except(invoicesToUpdate));

            foreach (Invoice invoice in invoicesToUpdate)
            {
                // Each update is a separate API call, and its result is appended in the same
                // order.
                result.Add(xeroCoreApi.Invoices.Update(invoice));
            }

            if (invoicesToCreate.Count > 0)
            {
                List<Invoice> createdInvoices = new List<Invoice>();

                // More than 100 new items are split by PartitionToSize(100), with one create call
                // per partition. SummarizeErrors(false) makes Xero return each item with its own
                // ValidationStatus and Errors instead of rejecting the whole call, and the split
                // and log steps rely on that.
                if (invoicesToCreate.Count > 100)
                {
                    foreach (List<Invoice> partitionList in invoicesToCreate.PartitionToSize(100))
                    {
                        createdInvoices.AddRange(xeroCoreApi.Invoices.SummarizeErrors(false).Create(partitionList));
                    }
                }
                else
                {
                    createdInvoices = xeroCoreApi.Invoices.SummarizeErrors(false).Create(invoicesToCreate).ToList();
                }
                if (createdInvoices != null && createdInvoices.Count() > 0)
                {
                    result.AddRange(createdInvoices);
                }
            }

            return result;
        }

        /// <summary>
        /// Same update-or-create flow as UpdateOrCreateInvoices. The existing draft credit notes
        /// are fetched with a single Find call, without paging.
        /// </summary>
        private List<CreditNote> UpdateOrCreateCreditNotes(List<CreditNote> invoices, DateTime fromDate, DateTime toDate)
        {
            List<CreditNote> result = new List<CreditNote>();
            XeroCoreApi xeroCoreApi = XeroApiHelper.CoreApi();

            List<CreditNote> invoicesToUpdate = new List<CreditNote>();
            List<CreditNote> invoicesToCreate = new List<CreditNote>();

            List<CreditNote> extractedCreditNotes = new List<CreditNote>();
            extractedCreditNotes = xeroCoreApi.CreditNotes.Where(string.Format("Date >= DateTime({0},{1},{2})", fromDate.Year, fromDate.Month, fromDate.Day)).And(string.Format("Date <= DateTime({0},{1},{2})", toDate.Year, toDate.Month, toDate.Day)).And("Status == \"DRAFT\"").Find().ToList();
            if (extractedCreditNotes != null && extractedCreditNotes.Count() > 0)
            {
                invoicesToUpdate.AddRange(invoices.Where(i => extractedCreditNotes.Select(x => x.Number).ToList().Contains(i.Number)));
            }

            invoicesToCreate.AddRange(invoices.Except(invoicesToUpdate));

            foreach (CreditNote invoice in invoicesToUpdate)
            {
                result.Add(xeroCoreApi.CreditNotes.Update(invoice));
            }

            if (invoicesToCreate.Count > 0)
            {
                List<CreditNote> createdCreditNotes = new List<CreditNote>();

                if (invoicesToCreate.Count > 100)
                {
                    foreach (List<CreditNote> partitionList in invoicesToCreate.PartitionToSize(100))
                    {
                        createdCreditNotes.AddRange(xeroCoreApi.CreditNotes.SummarizeErrors(false).Create(partitionList));
                    }
                }
                else
                {
                    createdCreditNotes = xeroCoreApi.CreditNotes.SummarizeErrors(false).Create(invoicesToCreate).ToList();
                }
                if (createdCreditNotes != null && createdCreditNotes.Count() > 0)
                {
                    result.AddRange(createdCreditNotes);
                }
            }

            return result;
        }

        /// <summary>
        /// Same update-or-create flow for manual journals. Existing drafts are matched on
        /// Narration, which holds the invoice number as "COGS Adjustment - number".
        /// </summary>
        private List<ManualJournal> UpdateOrCreateManualJournals(List<ManualJournal> manualJournals, DateTime fromDate, DateTime toDate)
        {
            List<ManualJournal> result = new List<ManualJournal>();
            XeroCoreApi xeroCoreApi = XeroApiHelper.CoreApi();

            List<ManualJournal> invoicesToUpdate = new List<ManualJournal>();
            List<ManualJournal> invoicesToCreate = new List<ManualJournal>();

            List<ManualJournal> extractedManualJournals = new List<ManualJournal>();
            List<ManualJournal> BatchManualJournals = new List<ManualJournal>();
            int batchNo = 1;
            do
            {
                BatchManualJournals = xeroCoreApi.ManualJournals.Where(string.Format("Date >= DateTime({0},{1},{2})", fromDate.Year, fromDate.Month, fromDate.Day)).And(string.Format("Date <= DateTime({0},{1},{2})", toDate.Year, toDate.Month, toDate.Day)).And("Status == \"DRAFT\"").Page(batchNo).Find().ToList();
                extractedManualJournals.AddRange(BatchManualJournals);
                ++batchNo;
            } while (BatchManualJournals.Count() > 0);

            if (extractedManualJournals != null && extractedManualJournals.Count() > 0)
            {
                invoicesToUpdate.AddRange(manualJournals.Where(i => extractedManualJournals.Select(x => x.Narration).ToList().Contains(i.Narration)));
            }

            invoicesToCreate.AddRange(manualJournals.Except(invoicesToUpdate));

            foreach (ManualJournal journal in invoicesToUpdate)
            {
                result.Add(xeroCoreApi.ManualJournals.Update(journal));
            }

            if (invoicesToCreate.Count > 0)
            {
                List<ManualJournal> createdManualJournals = new List<ManualJournal>();

                if (invoicesToCreate.Count > 100)
                {
                    foreach (List<ManualJournal> partitionList in invoicesToCreate.PartitionToSize(100))
                    {
                        createdManualJournals.AddRange(xeroCoreApi.ManualJournals.SummarizeErrors(false).Create(partitionList));
                    }
                }
                else
                {
                    createdManualJournals = xeroCoreApi.ManualJournals.SummarizeErrors(false).Create(invoicesToCreate).ToList();
                }
                if (createdManualJournals != null && createdManualJournals.Count() > 0)
                {
                    result.AddRange(createdManualJournals);
                }
            }

            return result;
        }

        /// <summary>
        /// Payments are only created and never matched against existing ones, so sending the same
        /// payments again asks Xero to create them again.
        /// </summary>
        private List<Payment> CreatePayments(List<Payment> payments)
        {
            List<Payment> retVal = new List<Payment>();
            XeroCoreApi xeroCoreApi = XeroApiHelper.CoreApi();

            if (payments.Count > 0)
            {
                List<Payment> createdPayments = new List<Payment>();

                if (payments.Count > 100)
                {
                    foreach (List<Payment> partitionList in payments.PartitionToSize(100))
                    {
                        createdPayments.AddRange(xeroCoreApi.Payments.SummarizeErrors(false).Create(partitionList));
                    }
                }
                else
                {
                    createdPayments = xeroCoreApi.Payments.SummarizeErrors(false).Create(payments).ToList();
                }
                if (createdPayments != null && createdPayments.Count() > 0)
                {
                    retVal.AddRange(createdPayments);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Joins every validation message, trimmed, one per line.
        /// </summary>
        private string GetValidationErrorStringFromList(ValidationException valException)
        {
            StringBuilder retVal = new StringBuilder();
            foreach (ValidationError error in valException.ValidationErrors)
            {
                retVal.AppendLine(error.Message.Trim());
            }
            return retVal.ToString();
        }

        /// <summary>
        /// Each invoice's payments are sent as separate Xero payments tied to the invoice by
        /// number. The result holds one entry per accepted payment: a new invoice object carrying
        /// only the source payments that match it.
        /// </summary>
        public IList<Sales.Invoice> IntegratePayments(IList<Sales.Invoice> invoices, out List<string> errors)
        {
            List<Sales.Invoice> successConverted = new List<Sales.Invoice>();
            errors = new List<string>();
            if (invoices == null || invoices.Count == 0)
            {
                return successConverted;
            }

            List<Payment> xeroPayments = CreateXeroPayments(invoices);

            List<Payment> failedPayments = null;
            List<Payment> succPayments = SendToXero(xeroPayments, out failedPayments);
            successConverted = ExtractPaymentsFromList(succPayments, invoices);
            IList<string> paymentErrors = GetErrorMessagesForPayments(failedPayments);
            errors.AddRange(paymentErrors);
            if (successConverted.Count == 0 && errors.Count == 0)
            {
                errors.Add("Could not integrate the payment/s");
            }
            return successConverted;
        }

        /// <summary>
        /// The invoice reference carries only the Number, so Xero locates the invoice being paid by
        /// its number. An invoice with no payments contributes nothing.
        /// </summary>
        private List<Payment> CreateXeroPayments(IList<Sales.Invoice> invoices)
        {
            List<Payment> retVal = new List<Payment>();
            string invoiceNo = string.Empty;
            Invoice xeroInvoice = null;
            Payment xeroPayment = null;
            foreach (Sales.Invoice invoice in invoices)
            {
                invoiceNo = invoice.Number;
                xeroInvoice = new Invoice() { Number = invoiceNo };
                foreach (Sales.InvoicePayment payment in invoice.Payments)
                {
                    xeroPayment = CreateXeroPayment(payment);
                    xeroPayment.Invoice = xeroInvoice;
                    retVal.Add(xeroPayment);
                }
            }
            return retVal;
        }

        /// <summary>
        /// The account code comes from the branch's payment mapping for the payment name and stays
        /// empty when no mapping exists. Amount is sent as an absolute value, so a refund of -45.00
        /// is posted as 45.00, and Reference reads "Branch - PaymentName".
        /// </summary>
        private Payment CreateXeroPayment(Sales.InvoicePayment payment)
        {
            string paymentName = payment.Payment.Name;
            string branchName = payment.Branch.Name;
            string accountCode = string.Empty;
            XeroPaymentAccountMapping mapping = GetBranchPaymentMappingList(branchName).GetByName(paymentName);
            if (mapping != null)
            {
                accountCode = mapping.MapElement.Key;
            }
            Account account = new Account()
            {
                Code = accountCode
            };
            Payment retVal = new Payment()
            {
                Date = payment.Date,
                Account = account,
                Reference = string.Format("{0} - {1}", branchName, paymentName),
                Amount = Math.Abs(payment.Amount)
            };
            return retVal;
        }

        /// <summary>
        /// Whatever the factory returns is cached for that branch for the life of this instance.
        /// The GroupName in effect at the first fetch decides that branch's list.
        /// </summary>
        private XeroPaymentAccountMappingList GetBranchPaymentMappingList(string branchName)
        {
            if (branchPaymentMappingList.ContainsKey(branchName))
            {
                return branchPaymentMappingList[branchName];
            }
            XeroPaymentAccountMappingList retVal = new XeroAccountMappingListFactory().GetPaymentMappingList(GroupName, branchName);
            branchPaymentMappingList.Add(branchName, retVal);
            return retVal;
        }

        /// <summary>
        /// Creates all payments, logs each result, then splits them by ValidationStatus.
        /// failedPayments is always set.
        /// </summary>
        private List<Payment> SendToXero(List<Payment> xeroPayments, out List<Payment> failedPayments)
        {
            List<Payment> retVal = new List<Payment>();
            failedPayments = new List<Payment>();

            if (xeroPayments == null || xeroPayments.Count == 0)
            {
                return retVal;
            }

            List<Payment> result = CreatePayments(xeroPayments);
            Log(result);
            SplitPaymentsIntoSuccessAndFailed(result, retVal, failedPayments);
            return retVal;
        }

        /// <summary>
        /// Builds one cost-of-goods journal per invoice and sends them through update-or-create on
        /// narration. An invoice whose details yield no journal lines is dropped before sending, so
        /// it appears in neither the result nor the errors.
        /// </summary>
        public IList<Sales.Invoice> IntegrateManualJournals(IList<Sales.Invoice> invoices, string status, out List<string> errors, DateTime fromDate, DateTime toDate)
        {
            List<Sales.Invoice> successConverted = new List<Sales.Invoice>();
            errors = new List<string>();
            if (invoices == null || invoices.Count == 0)
            {
                return successConverted;
            }

            // Always Draft, whatever status is passed.
            ManualJournalStatus xeroManJournalStatus = GetXeroManualJournalStatus(status);
            List<ManualJournal> xeroManualJournals = CreateXeroManualJournals(invoices, xeroManJournalStatus);

            List<ManualJournal> failedJournals = null;
            List<ManualJournal> succJournals = SendToXero(xeroManualJournals, out failedJournals, fromDate, toDate);
            successConverted = ExtractManualJournalsFromList(succJournals, invoices);
            IList<string> journalErrors = GetErrorMessagesForManulaJournals(failedJournals);
            errors.AddRange(journalErrors);
            if (successConverted.Count == 0 && errors.Count == 0)
            {
                errors.Add("Could not integrate the manual journal/s");
            }
            return successConverted;
        }

        private List<ManualJournal> CreateXeroManualJournals(IList<Sales.Invoice> invoices, ManualJournalStatus status = ManualJournalStatus.Draft)
        {
            List<ManualJournal> manJournals = new List<ManualJournal>();
            string invoiceNo = string.Empty;
            List<ItemTrackingCategory> itemTrackingCategories = null;
            ManualJournal manJournal = null;
            foreach (Sales.Invoice inv in invoices)
            {
                // Tracking is built per invoice from its branch and shared by every line of that
                // invoice's journal.
                itemTrackingCategories = CreateXeroTrackingCategories(inv.Branch);
                invoiceNo = inv.Number;
                manJournal = new ManualJournal()
                {
                    Date = inv.DatedOn,
                    Status = status,
                    Narration = GetManualJournalNarration(invoiceNo)
                };

                manJournal.Lines = CreateXeroManualJournalLineItems(inv.Details, itemTrackingCategories);
                // A journal with no lines is not sent. That happens when every detail lacks a
                // mapping, has a zero purchase price, or has a blank Cost or Asset key.
                if (manJournal.Lines.Count > 0)
                {
                    manJournals.Add(manJournal);
                }
            }

            return manJournals;
        }

        private string GetManualJournalNarration(string invoiceNo)
        {
            return string.Format(ManualJournalNarrationFormat, invoiceNo);
        }

        /// <summary>
        /// Strips the format's fixed text and leaves the number, so "COGS Adjustment - INV42" gives
        /// "INV42". Every occurrence of that text is removed, and a narration without it comes back
        /// unchanged.
        /// </summary>
        private string GetInvoiceNoFromManualJournalNarration(string narration)
        {
            string manualJournalNarration = ManualJournalNarrationFormat.Replace("{0}", string.Empty);
            string retVal = narration.Replace(manualJournalNarration, string.Empty);
            return retVal;
        }

        /// <summary>
        /// For each mapped detail with a non-zero ex-tax purchase price and both account keys set,
        /// adds a balanced pair: the amount to the Cost account and its negation to the Asset
        /// account. A purchase price of 12.50 gives +12.50 to Cost and -12.50 to Asset, which nets
        /// to zero. Details with no mapping are skipped here, while CreateXeroLineItem throws for
        /// them.
        /// </summary>
        private List<Line> CreateXeroManualJournalLineItems(IList<Sales.InvoiceDetail> invoiceDetails, List<ItemTrackingCategory> trackingCategories)
        {
            List<Line> lines = new List<Line>();

            string accountReference = null;
            string sourceAccountCode = null;
            string destinationAccountCode = null;
            decimal amount;

            XeroAccountMapping mapping = null;
            Line line1 = null;
            Line line2 = null;

            foreach (var detail in invoiceDetails)
            {
                accountReference = detail.AccountReference;
                mapping = MappingList.GetByName(accountReference);
                if (mapping != null)
                {
                    amount = detail.ExTaxPurchasePrice;

                    if (amount != decimal.Zero)
                    {
                        sourceAccountCode = mapping.Cost.Key;
                        destinationAccountCode = mapping.Asset.Key;

                        if (!string.IsNullOrWhiteSpace(destinationAccountCode) && !string.IsNullOrWhiteSpace(sourceAccountCode))
                        {
                            line1 = new Line()
                            {
                                Description = accountReference,
                                AccountCode = sourceAccountCode,
                                Amount = amount
                            };
                            line1.Tracking = new ItemTracking();
                            line1.Tracking.AddRange(trackingCategories);

                            line2 = new Line()
                            {
                                Description = accountReference,
                                AccountCode = destinationAccountCode,
                                Amount = amount * -1
                            };
                            line2.Tracking = new ItemTracking();
                            line2.Tracking.AddRange(trackingCategories);

                            lines.Add(line1);
                            lines.Add(line2);
                        }
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Updates or creates the journals, logs each result and splits them by ValidationStatus.
        /// failedManualJournals is always set.
        /// </summary>
        private List<ManualJournal> SendToXero(List<ManualJournal> xeroManualJournals, out List<ManualJournal> failedManualJournals, DateTime fromDate, DateTime toDate)
        {
            List<ManualJournal> retVal = new List<ManualJournal>();
            failedManualJournals = new List<ManualJournal>();

            if (xeroManualJournals == null || xeroManualJournals.Count == 0)
            {
                return retVal;
            }

            List<ManualJournal> result = UpdateOrCreateManualJournals(xeroManualJournals, fromDate, toDate);

            Log(result);
            SplitManualJournalsIntoSuccessAndFailed(result, retVal, failedManualJournals);
            return retVal;
        }

        /// <summary>
        /// Anything not flagged Error counts as success, including items with any other status.
        /// Null or empty input leaves both lists untouched, and the null checks on the output lists
        /// run only after that early return.
        /// </summary>
        private void SplitInvoicesIntoSuccessAndFailed(List<Invoice> list, List<Invoice> success, List<Invoice> failed)
        {
            if (list == null || list.Count() == 0)
            {
                return;
            }
            success.ThrowIfNull<ArgumentNullException>("success");
            failed.ThrowIfNull<ArgumentNullException>("failed");
            foreach (Invoice invoice in list)
            {
                if (invoice.ValidationStatus == ValidationStatus.Error)
                {
                    failed.Add(invoice);
                }
                else
                {
                    success.Add(invoice);
                }
            }
        }

        /// <summary>
        /// Same rule as SplitInvoicesIntoSuccessAndFailed, applied to credit notes.
        /// </summary>
        private void SplitCreditNotesIntoSuccessAndFailed(List<CreditNote> list, List<CreditNote> success, List<CreditNote> failed)
        {
            if (list == null || list.Count() == 0)
            {
                return;
            }
            success.ThrowIfNull<ArgumentNullException>("success");
            failed.ThrowIfNull<ArgumentNullException>("failed");
            foreach (CreditNote invoice in list)
            {
                if (invoice.ValidationStatus == ValidationStatus.Error)
                {
                    failed.Add(invoice);
                }
                else
                {
                    success.Add(invoice);
                }
            }
        }

        /// <summary>
        /// Same rule as SplitInvoicesIntoSuccessAndFailed, applied to manual journals.
        /// </summary>
        private void SplitManualJournalsIntoSuccessAndFailed(List<ManualJournal> list, List<ManualJournal> success, List<ManualJournal> failed)
        {
            if (list == null || list.Count() == 0)
            {
                return;
            }
            success.ThrowIfNull<ArgumentNullException>("success");
            failed.ThrowIfNull<ArgumentNullException>("failed");
            foreach (ManualJournal journal in list)
            {
                if (journal.ValidationStatus == ValidationStatus.Error)
                {
                    failed.Add(journal);
                }
                else
                {
                    success.Add(journal);
                }
            }
        }

        /// <summary>
        /// Same rule as SplitInvoicesIntoSuccessAndFailed, applied to payments.
        /// </summary>
        private void SplitPaymentsIntoSuccessAndFailed(List<Payment> list, List<Payment> success, List<Payment> failed)
        {
            if (list == null || list.Count() == 0)
            {
                return;
            }
            success.ThrowIfNull<ArgumentNullException>("success");
            failed.ThrowIfNull<ArgumentNullException>("failed");
            foreach (Payment payment in list)
            {
                if (payment.ValidationStatus == ValidationStatus.Error)
                {
                    failed.Add(payment);
                }
                else
                {
                    success.Add(payment);
                }
            }
        }

        /// <summary>
        /// One entry per validation error in the form "number - message", so an invoice with two
        /// errors yields two entries.
        /// </summary>
        private IList<string> GetErrorMessagesForInvoices(List<Invoice> list)
        {
            List<string> retVal = new List<string>();
            if (list == null || list.Count() == 0)
            {
                return retVal;
            }
            foreach (Invoice invoice in list)
            {
                foreach (ValidationError error in invoice.Errors)
                {
                    retVal.Add(string.Format("{0} - {1}", invoice.Number, error.Message));
                }
            }
            return retVal;
        }

        private IList<string> GetErrorMessagesForCreditNotes(List<CreditNote> list)
        {
            List<string> retVal = new List<string>();
            if (list == null || list.Count() == 0)
            {
                return retVal;
            }
            foreach (CreditNote invoice in list)
            {
                foreach (ValidationError error in invoice.Errors)
                {
                    retVal.Add(string.Format("{0} - {1}", invoice.Number, error.Message));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Journal errors are prefixed with the narration, which is what identifies a journal in
        /// this class.
        /// </summary>
        private IList<string> GetErrorMessagesForManulaJournals(List<ManualJournal> list)
        {
            List<string> retVal = new List<string>();
            if (list == null || list.Count() == 0)
            {
                return retVal;
            }
            foreach (ManualJournal journal in list)
            {
                foreach (ValidationError error in journal.Errors)
                {
                    retVal.Add(string.Format("{0} - {1}", journal.Narration, error.Message));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Errors are prefixed with the number of the invoice the payment was sent against.
        /// </summary>
        private IList<string> GetErrorMessagesForPayments(List<Payment> list)
        {
            List<string> retVal = new List<string>();
            if (list == null || list.Count() == 0)
            {
                return retVal;
            }
            foreach (Payment payment in list)
            {
                foreach (ValidationError error in payment.Errors)
                {
                    retVal.Add(string.Format("{0} - {1}", payment.Invoice.Number, error.Message));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Maps accepted Xero items back to source invoices by Number and drops items whose number
        /// is not among the sources. Building the dictionary throws ArgumentException if two source
        /// invoices share a number.
        /// </summary>
        private List<Sales.Invoice> ExtractInvoicesFromList(List<Invoice> items, IList<Sales.Invoice> list)
        {
            List<Sales.Invoice> retVal = new List<Sales.Invoice>();
            if (items == null || items.Count() == 0)
            {
                return retVal;
            }

            //* Make dictionary for faster searching */
            if (list == null || list.Count == 0)
            {
                return retVal;
            }
            IDictionary<string, Sales.Invoice> temp = list.ToDictionary(d => d.Number, d => d);
            string key = string.Empty;
            foreach (Invoice item in items)
            {
                key = string.Empty;
                key = item.Number;
                Sales.Invoice source = null;
                if (temp.ContainsKey(key))
                {
                    source = temp[key];
                    retVal.Add(source);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same number-based mapping as ExtractInvoicesFromList, applied to credit notes.
        /// </summary>
        private List<Sales.Invoice> ExtractCreditNotesFromList(List<CreditNote> items, IList<Sales.Invoice> list)
        {
            List<Sales.Invoice> retVal = new List<Sales.Invoice>();
            if (items == null || items.Count() == 0)
            {
                return retVal;
            }

            //* Make dictionary for faster searching */
            if (list == null || list.Count == 0)
            {
                return retVal;
            }
            IDictionary<string, Sales.Invoice> temp = list.ToDictionary(d => d.Number, d => d);
            string key = string.Empty;
            foreach (CreditNote item in items)
            {
                key = string.Empty;
                key = item.Number;
                Sales.Invoice source = null;
                if (temp.ContainsKey(key))
                {
                    source = temp[key];
                    retVal.Add(source);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Recovers the invoice number from each journal's narration before the lookup, so a
        /// journal whose narration lacks the format text matches only an invoice numbered with that
        /// whole narration.
        /// </summary>
        private List<Sales.Invoice> ExtractManualJournalsFromList(List<ManualJournal> items, IList<Sales.Invoice> list)
        {
            List<Sales.Invoice> retVal = new List<Sales.Invoice>();
            if (items == null || items.Count() == 0)
            {
                return retVal;
            }

            //* Make dictionary for faster searching */
            if (list == null || list.Count == 0)
            {
                return retVal;
            }
            IDictionary<string, Sales.Invoice> temp = list.ToDictionary(d => d.Number, d => d);
            string key = string.Empty;
            foreach (ManualJournal item in items)
            {
                key = string.Empty;
                key = GetInvoiceNoFromManualJournalNarration(item.Narration);
                Sales.Invoice source = null;
                if (temp.ContainsKey(key))
                {
                    source = temp[key];
                    retVal.Add(source);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds a fresh invoice per accepted payment holding the source payments with the same
        /// date and an absolute amount equal to the sent amount. Two equal payments on the same
        /// date therefore both land in each matching entry.
        /// </summary>
        private List<Sales.Invoice> ExtractPaymentsFromList(List<Payment> items, IList<Sales.Invoice> list)
        {
            List<Sales.Invoice> retVal = new List<Sales.Invoice>();
            if (items == null || items.Count() == 0)
            {
                return retVal;
            }

            //* Make dictionary for faster searching */
            if (list == null || list.Count == 0)
            {
                return retVal;
            }
            IDictionary<string, Sales.Invoice> temp = list.ToDictionary(d => d.Number, d => d);
            string key = string.Empty;
            foreach (Payment item in items)
            {
                key = string.Empty;
                key = item.Invoice.Number;
                Sales.Invoice source = null;
                if (temp.ContainsKey(key))
                {
                    source = new Sales.Invoice() { Number = item.Invoice.Number };

                    foreach (Sales.InvoicePayment payment in temp[key].Payments)
                    {
                        // Math.Abs mirrors the absolute value taken in CreateXeroPayment, so a
                        // source payment of -45.00 matches a sent amount of 45.00.
                        if (payment.Date == item.Date && Math.Abs(payment.Amount) == item.Amount)
                        {
                            source.Payments.Add(payment);
                        }
                    }

                    retVal.Add(source);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Writes one log entry per returned invoice through the base Log, marked success or
        /// failure by ValidationStatus, with the error messages as the reason on failure.
        /// </summary>
        private void Log(List<Invoice> invoices)
        {
            if (invoices == null || invoices.Count() == 0)
            {
                return;
            }

            LogAction action = LogAction.IntegrateInvoice;
            string reason = string.Empty, detail = string.Empty;
            foreach (Invoice item in invoices)
            {
                bool isFailed = item.ValidationStatus == ValidationStatus.Error;
                action = isFailed ? LogAction.IntegrateInvoiceFailed : LogAction.IntegrateInvoiceSuccess;
                detail = CreateLogDetail(item);
                reason = string.Empty;
                if (isFailed)
                {
                    reason = CreateLogReason(item.Errors);
                }

                Log(action, detail, reason);
            }
        }

        /// <summary>
        /// Same logging as for invoices, with the credit note success and failure actions.
        /// </summary>
        private void Log(List<CreditNote> creditNotes)
        {
            if (creditNotes == null || creditNotes.Count() == 0)
            {
                return;
            }

            LogAction action = LogAction.IntegrateInvoice;
            string reason = string.Empty, detail = string.Empty;
            foreach (CreditNote item in creditNotes)
            {
                bool isFailed = item.ValidationStatus == ValidationStatus.Error;
                action = isFailed ? LogAction.IntegrateCreditNoteFailed : LogAction.IntegrateCreditNoteSuccess;
                detail = CreateLogDetail(item);
                reason = string.Empty;
                if (isFailed)
                {
                    reason = CreateLogReason(item.Errors);
                }

                Log(action, detail, reason);
            }
        }

        /// <summary>
        /// ExTaxTotal is the sum of UnitAmount over the lines, which equals the ex-tax total
        /// because each line has quantity 1. Sum skips null amounts such as the notes line's. Date
        /// and DueDate must be set on the item, since .Value is read on both.
        /// </summary>
        private string CreateLogDetail(Invoice invoice)
        {
            decimal? total = invoice.LineItems.Sum(d => d.UnitAmount);
            string contactName = string.Empty;
            if (invoice.Contact != null)
            {
                contactName = invoice.Contact.Name;
            }

            return string.Format("Invoice#:{0};Date:{1};DueDate:{2};ContactName:{3};ExTaxTotal:{4}", new object[]{invoice.Number
                                                                                                                                    ,invoice.Date.Value.ToString(LogTextFormat.Date)
                                                                                                                                    ,invoice.DueDate.Value.ToString(LogTextFormat.Date)
                                                                                                                                    ,contactName
                                                                                                                                    ,total});
        }

        /// <summary>
        /// Totals here reflect the sign flip made in CreateXeroCreditNote.
        /// </summary>
        private string CreateLogDetail(CreditNote creditNote)
        {
            decimal? total = creditNote.LineItems.Sum(d => d.UnitAmount);

            return string.Format("CreditNote#:{0};Date:{1};DueDate:{2};ContactName:{3};ExTaxTotal:{4}", new object[]{creditNote.Number
                                                                                                                                    ,creditNote.Date.Value.ToString(LogTextFormat.Date)
                                                                                                                                    ,creditNote.DueDate.Value.ToString(LogTextFormat.Date)
                                                                                                                                    ,creditNote.Contact != null ? creditNote.Contact.Name : string.Empty
                                                                                                                                    ,total});
        }

        /// <summary>
        /// Same logging as for invoices, with the payment success and failure actions.
        /// </summary>
        private void Log(List<Payment> payments)
        {
            if (payments == null || payments.Count() == 0)
            {
                return;
            }

            LogAction action = LogAction.IntegrateInvoice;
            string reason = string.Empty, detail = string.Empty;
            foreach (Payment item in payments)
            {
                bool isFailed = item.ValidationStatus == ValidationStatus.Error;
                action = isFailed ? LogAction.IntegratePaymentFailed : LogAction.IntegratePaymentSuccess;
                detail = CreateLogDetail(item);
                reason = string.Empty;
                if (isFailed)
                {
                    reason = CreateLogReason(item.Errors);
                }

                Log(action, detail, reason);
            }
        }

        /// <summary>
        /// Amount is the absolute value that was sent, not the source payment's sign.
        /// </summary>
        private string CreateLogDetail(Payment payment)
        {
            return string.Format("Invoice#:{0};Date:{1};Reference:{2};Amount:{3}", new object[]{payment.Invoice.Number
                                                                                                        ,payment.Date.ToString(LogTextFormat.Date)
                                                                                                        ,payment.Reference
                                                                                                        ,payment.Amount});
        }

        /// <summary>
        /// A journal built by this class sums to zero, because each line pair is +amount and
        /// -amount; for example 12.50 + -12.50 = 0.
        /// </summary>
        private string CreateLogDetail(ManualJournal journal)
        {
            decimal amount = journal.Lines.Sum(d => d.Amount);
            return string.Format("Narration:{0};Date:{1};Amount:{2}", journal.Narration
                                                                    , journal.Date.ToString(LogTextFormat.Date)
                                                                    , amount);
        }

        /// <summary>
        /// One error message per line, in list order; null or empty input gives an empty reason.
        /// </summary>
        private string CreateLogReason(List<ValidationError> errors)
        {
            if (errors == null || errors.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder retVal = new StringBuilder();
            for (int i = 0, arrLen = errors.Count(); i < arrLen; i++)
            {
                ValidationError error = errors[i];
                retVal.AppendLine(error.Message);
            }
            return retVal.ToString();
        }

        /// <summary>
        /// Same logging as for invoices, with the manual journal success and failure actions.
        /// </summary>
        private void Log(List<ManualJournal> journals)
        {
            if (journals == null || journals.Count() == 0)
            {
                return;
            }

            LogAction action = LogAction.IntegrateManualJournal;
            string reason = string.Empty, detail = string.Empty;
            foreach (ManualJournal item in journals)
            {
                bool isFailed = item.ValidationStatus == ValidationStatus.Error;
                action = isFailed ? LogAction.IntegrateManualJournalFailed : LogAction.IntegrateManualJournalSuccess;
                detail = CreateLogDetail(item);
                reason = string.Empty;
                if (isFailed)
                {
                    reason = CreateLogReason(item.Errors);
                }

                Log(action, detail, reason);
            }
        }

        /// <summary>
        /// True when any address has at least one non-empty field. Whitespace-only text counts as
        /// content because IsNullOrEmpty is used.
        /// </summary>
        private bool HasValidAddress(List<CardFile.Address> adresses)
        {
            return adresses.Any(a =>
                !string.IsNullOrEmpty(a.Line1)
                || !string.IsNullOrEmpty(a.Line2)
                || !string.IsNullOrEmpty(a.Line3)
                || !string.IsNullOrEmpty(a.PostalCode)
                || !string.IsNullOrEmpty(a.State)
                || !string.IsNullOrEmpty(a.Suburb)
                || !string.IsNullOrEmpty(a.Country)
                );
        }

        /// <summary>
        /// True when any phone has a non-empty number.
        /// </summary>
        private bool HasValidPhones(List<CardFile.Phone> phones)
        {
            return phones.Any(p => !string.IsNullOrEmpty(p.Number));
        }
    }
}
