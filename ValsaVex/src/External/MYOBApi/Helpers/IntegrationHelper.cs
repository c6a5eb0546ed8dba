/*
 * Sends sales invoices and credit notes, customer payments, cost-of-goods journals and purchase
 * bills from the application into a MYOB AccountRight company file through the AccountRight SDK
 * services. Initalise must run first. It creates the validation lists and lazy managers, finds the
 * accounting group by name, and loads that group's company file into ServiceHelper, which every
 * later insert or update uses. Each public Integrate method turns application Invoice objects into
 * SDK contracts, resolving accounts through the group's mapping lists and cards through the
 * contact list, then sends them one at a time. Every send records a success or failure entry in a
 * per-kind validation list, and those lists drive the log entries, the returned error messages and
 * which input invoices are reported back as integrated.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Transactions;
using System.IO;
using ValsaVex.Sales.Data;
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
using MYOB.AccountRight.SDK.Contracts.Version2.Purchase;
using MYOB.AccountRight.SDK.Contracts.Version2.Sale;
using MYOB.AccountRight.SDK.Services;
using ValsaVex.Maintenance;
using ValsaVex.External.Xero;

using ValsaVex.Accounts.Data;
using ValsaVex.Security;
using System.Reflection;
using MYOB.AccountRight.SDK.Services.GeneralLedger;
using MYOB.AccountRight.SDK.Services.Sale;
using MYOB.AccountRight.SDK.Services.Purchase;
using SaleStatus = MYOB.AccountRight.SDK.Contracts.Version2.Sale.SaleStatus;

namespace ValsaVex.External.MYOBApi.Helpers
{
    /// <summary>
    /// Holds per-run state: the item being sent, validation lists and several lookup caches. One
    /// instance therefore handles one send at a time, and its results add up until Initalise
    /// creates fresh lists.
    /// </summary>
    public class IntegrationHelper : BusinessManager
    {
        #region Fields

        /// <summary>
        /// Created by Initalise, so reading ContactList before Initalise has run dereferences a
        /// null field.
        /// </summary>
        Lazy<ValsaVex.CardFile.ContactList> contactList;
        Lazy<XeroManager> xeroManager;
        /// <summary>
        /// Filled on first use of MappingList and kept for the life of the instance; Initalise does
        /// not clear it.
        /// </summary>
        XeroAccountMappingList mappingList;

        /// <summary>
        /// Each list collects one entry per attempted item of its kind, success or failure. Entries
        /// are only dropped when Initalise replaces the lists, so repeated calls on one instance
        /// see earlier results too.
        /// </summary>
        List<InvoiceValidations> invoiceValidations;
        List<PurchaseInvoiceValidations> purchaseInvoiceValidations;
        List<ValsaVex.External.MYOBApi.Helpers.PaymentValidations> paymentValidations;
        List<JournalValidations> journalValidations;

        /// <summary>
        /// The item being sent right now. The Insert loops set it before each service call so that
        /// the On...SaveComplete and On...Error callbacks, which take no item argument, know which
        /// item to record; the loops reset it to null afterwards.
        /// </summary>
        ServiceInvoice currentInvoice;
        ServiceBill currentPurchaseInvoice;
        CustomerPayment currentPayment;
        GeneralJournal currentJournal;
        /// <summary>
        /// Backing field for CurrentCompany, loaded on first read only.
        /// </summary>
        private Company _currentCompany;

        #endregion

        #region Private Class

        /// <summary>
        /// Display-ID templates for cards created or re-keyed by this class; the {0} slot takes the
        /// application contact Id.
        /// </summary>
        private class ContactNumberFormat
        {
            public const string Customer = "CPCUST{0}";
            public const string Supplier = "CPSUPP{0}";
            public const string Default = "DEF-{0}";
        }

        private class LogTextFormat
        {
            /// <summary>
            /// Day, abbreviated month name and four-digit year, used for every date written into
            /// log details.
            /// </summary>
            public const string Date = "dd-MMM-yyyy";
        }

        #endregion

        #region Properties

        public ValsaVex.CardFile.ContactList ContactList
        {
            get { return contactList.Value; }
        }

        public XeroManager XeroManager
        {
            get { return xeroManager.Value; }
        }

        /// <summary>
        /// Maps an application account reference name to the Sale, Cost and Asset account keys used
        /// on invoice lines and journals.
        /// </summary>
        public XeroAccountMappingList MappingList
        {
            get
            {
                if (mappingList != null) { return mappingList; }

                // With no accounting group there is no mapping list, so the line builders that
                // call MappingList.GetByName depend on Initalise having found a group.
                if (string.IsNullOrEmpty(GroupName)) { return null; }

                var factory = new XeroAccountMappingListFactory();
                mappingList = factory.GetMappingList(this.GroupName);

                return mappingList;
            }
        }

        public XeroAccountingGroups AccountingGroup { get; set; }

        /// <summary>
        /// Empty when no group is loaded, which makes MappingList return null and payment mapping
        /// lookups run with an empty group name.
        /// </summary>
        public string GroupName
        {
            get
            {
                if (AccountingGroup == null)
                {
                    return string.Empty;
                }
                else
                {
                    return AccountingGroup.GroupName.ToString();
                }
            }
        }

        public List<InvoiceValidations> InvoiceValidationsList
        {
            get { return invoiceValidations; }
        }

        public List<PurchaseInvoiceValidations> PurchaseInvoiceValidationsList
        {
            get { return purchaseInvoiceValidations; }
        }

        public List<PaymentValidations> PaymentValidations
        {
            get { return paymentValidations; }
        }

        public List<JournalValidations> JournalValidations
        {
            get { return journalValidations; }
        }

        public ServiceInvoice CurrentInvoice
        {
            get { return currentInvoice; }
            set { currentInvoice = value; }
        }

        public ServiceBill CurrentPurchaseInvoice
        {
            get { return currentPurchaseInvoice; }
            set { currentPurchaseInvoice = value; }
        }

        public CustomerPayment CurrentPayment
        {
            get { return currentPayment; }
            set { currentPayment = value; }
        }

        public GeneralJournal CurrentJournal
        {
            get { return currentJournal; }
            set { currentJournal = value; }
        }

        /// <summary>
        /// Reads Company.Current() once and reuses it. IsOverSeasCustomer and IsOverSeasSupplier
        /// compare against its first address.
        /// </summary>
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
        /// Payment account mappings per branch name, filled by GetBranchPaymentMappingList and
        /// never cleared.
        /// </summary>
        private Dictionary<string, XeroPaymentAccountMappingList> branchPaymentMappingList = new Dictionary<string, XeroPaymentAccountMappingList>();
        private string freightACRefName = string.Empty;

        /// <summary>
        /// Looked up through MaintenanceManager while the cached value is still empty, so when no
        /// freight reference is configured the lookup repeats on every read. The value decides
        /// whether a purchase line posts to the Cost or the Asset account.
        /// </summary>
        public string FreightACRefName
        {
            get
            {
                if (string.IsNullOrEmpty(freightACRefName))
                {
                    MaintenanceManager _maintenanceMgr = new MaintenanceManager();
                    ValsaVex.Maintenance.Data.RefAccountRef accRef = _maintenanceMgr.GetFreightAccountReference();

                    if (accRef != null)
                    {
                        freightACRefName = accRef.AccountRef;
                    }
                }

                return freightACRefName;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every list and lazy field null; Initalise still has to be called before any
        /// Integrate method.
        /// </summary>
        public IntegrationHelper()
        {

        }

        public IntegrationHelper(User user, string screenName)
            : base(user, screenName)
        {

        }

        #endregion

        #region Constants

        /// <summary>
        /// Six-digit year-month-day stamp appended to the short MYOB prefixes. GetMYOBInvoiceNumber
        /// relies on a CP number ending in the same six characters.
        /// </summary>
        private const string DateFormat = "yyMMdd";

        /// <summary>
        /// Short MYOB-side numbers: two letters plus the six-digit date give eight characters. The
        /// original CP number is kept in the Comment.
        /// </summary>
        private const string DailySalesInvoiceNumberPrefix_MYOB = "DS";
        private const string CarrierRevenueInvoiceNumberPrefix_MYOB = "CR";
        private const string CarrierAdjustmentInvoiceNumberPrefix_MYOB = "AD";
        private const string PurchaseInvoiceNumberPrefix_MYOB = "PU";
        private const string DefaultPhonePurchaseAccountRef_MYOB = "HP";
        private const string CustomerInvoicePrefix_MYOB = "CI";


        private const string SupplierInvoiceFormat_MYOB = "PU{0}{1}";

        /// <summary>
        /// Markers searched for with Contains inside application invoice numbers to pick the MYOB
        /// prefix.
        /// </summary>
        private const string DailySalesInvoiceNumberPrefix = "CP_DS_";
        private const string CarrierRevenueInvoiceNumberPrefix = "CP_REV_";
        private const string CarrierAdjustmentInvoiceNumberPrefix = "CP_ADJ_";
        private const string PurchaseInvoiceNumberPrefix = "CP_PUR_";

        private const string DefaultPhonePurchaseAccountRef = "Handset Purchase";
        /// <summary>
        /// Used both to build a journal Memo and, with {0} removed, to strip the Memo back to the
        /// invoice number in GetInvoiceNoFromManualJournalNarration.
        /// </summary>
        private const string ManualJournalNarrationFormat = "COGS Adjustment - {0}";
        #endregion

        #region initialise

        /// <summary>
        /// Has to precede every Integrate call. It replaces all four validation lists, so results
        /// from a previous run on this instance are discarded here and nowhere else.
        /// </summary>
        public void Initalise(string groupName)
        {
            xeroManager = new Lazy<XeroManager>();
            contactList = new Lazy<ValsaVex.CardFile.ContactList>();
            invoiceValidations = new List<InvoiceValidations>();
            paymentValidations = new List<ValsaVex.External.MYOBApi.Helpers.PaymentValidations>();
            journalValidations = new List<JournalValidations>();
            purchaseInvoiceValidations = new List<PurchaseInvoiceValidations>();

            // Goes through the lazy XeroManager property, so the manager is created on this first
            // access.
            this.AccountingGroup = XeroManager.GetXeroAccountingGroupByName(groupName);

            // Only a group with a CompanyUID loads a company file. Otherwise ServiceHelper keeps
            // whatever company file it already held for the inserts that follow.
            if (this.AccountingGroup != null && !(string.IsNullOrEmpty(this.AccountingGroup.CompanyUID)))
            {
                ServiceHelper.LoadCompanyFileFromCompany(this.AccountingGroup.CompanyUID);
            }
        }

        #endregion

        #region Sales Invoice

        /// <summary>
        /// Builds MYOB invoices and credit notes, sends each group, then maps the results back to
        /// the input invoices. Errors come from every failed entry in InvoiceValidationsList, not
        /// only from this call.
        /// </summary>
        private IList<ValsaVex.Sales.Invoice> Integrate(IList<ValsaVex.Sales.Invoice> invoices, out List<string> errors)
        {
            List<ValsaVex.Sales.Invoice> successInvoices = new List<ValsaVex.Sales.Invoice>();
            errors = new List<string>();

            if (invoices == null || invoices.Count == 0) { return successInvoices; }

            List<ServiceInvoice> myobInvoices = new List<ServiceInvoice>();
            List<ServiceInvoice> myobCreditNotes = new List<ServiceInvoice>();

            // Create MYOB Invoice and CreditNote objects

            CreateMYOBInvoicesOrCreditNotes(invoices, out myobInvoices, out myobCreditNotes);

            //Send to MYOB
            List<ServiceInvoice> failedInvoices = null;
            List<ServiceInvoice> failedCreditNotes = null;

            // Invoices and credit notes are sent in two batches. Each SendToMYOB returns a success
            // list built from the whole shared validation list, so the second result also contains
            // the first batch's successes.
            List<ServiceInvoice> successInv = this.SendToMYOB(myobInvoices, out failedInvoices);
            List<ServiceInvoice> successCred = this.SendToMYOB(myobCreditNotes, out failedCreditNotes);

            successInvoices.AddRange(this.ExtractItemsFromList(successInv, invoices));
            successInvoices.AddRange(this.ExtractItemsFromList(successCred, invoices));
            // Both extractions can return the same Invoice object from the input list, so Distinct
            // removes the repeats.
            successInvoices = successInvoices.Distinct().ToList();
            errors.AddRange(GetAllInvoiceErrorMessages());

            // Covers the case where nothing was built to send, for example no accounting group or
            // every invoice skipped, so the caller still receives one message.
            if (successInvoices.Count == 0 && errors.Count == 0)
            {
                errors.Add("Could not integrate the invoice/s");
            }

            return successInvoices;
        }

        /// <summary>
        /// Collects the ErrorMessages text of every failed entry, in the order the entries were
        /// added.
        /// </summary>
        private IList<string> GetAllInvoiceErrorMessages()
        {
            List<string> messages = new List<string>();

            this.InvoiceValidationsList.Where(x => x.IsSuccess == false).ToList().ForEach(x => messages.Add(x.ErrorMessages));

            return messages;
        }

        /// <summary>
        /// Sends the batch, logs each item, then derives the success and failure lists from
        /// InvoiceValidationsList rather than from what the service calls returned.
        /// </summary>
        private List<ServiceInvoice> SendToMYOB(List<ServiceInvoice> myobInvoices, out List<ServiceInvoice> failedInvoices)
        {
            List<ServiceInvoice> successInvoices = new List<ServiceInvoice>();
            failedInvoices = new List<ServiceInvoice>();

            if (myobInvoices == null || myobInvoices.Count == 0) { return successInvoices; }

            List<ServiceInvoice> allInvoices = InsertOrUpdateMYOBInvoices(myobInvoices);

            //Log
            this.Log(allInvoices);

            // Both out lists hold placeholder ServiceInvoice objects carrying only the CP number,
            // which is all ExtractItemsFromList reads.
            GetSuccessAndFailedInvoices(successInvoices, failedInvoices);

            return successInvoices;
        }

        /// <summary>
        /// Each validation entry becomes a new ServiceInvoice whose Number is the CP invoice
        /// number, so callers match back by CP number, not by MYOB number.
        /// </summary>
        private void GetSuccessAndFailedInvoices(List<ServiceInvoice> successInvoices, List<ServiceInvoice> failedInvoices)
        {
            foreach (var response in InvoiceValidationsList)
            {
                if (response.IsSuccess)
                {
                    successInvoices.Add(new ServiceInvoice() { Number = response.InvoiceNumber });
                }
                else
                {
                    failedInvoices.Add(new ServiceInvoice() { Number = response.InvoiceNumber });
                }
            }
        }

        #region Log

        /// <summary>
        /// Writes one log entry per sent invoice, choosing the error or success action by whether a
        /// failed validation exists for its CP number.
        /// </summary>
        private void Log(IEnumerable<ServiceInvoice> invoices)
        {
            if (invoices == null || invoices.Count() == 0) { return; }

            LogAction logAction = LogAction.IntegrateInvoice;
            string errorMessages = string.Empty;
            string logDetails = string.Empty;

            foreach (var invoice in invoices)
            {
                // Matches on the CP number recovered from the invoice's Comment, the same key
                // OnInvoiceError and OnInvoiceSaveComplete stored.
                bool isError = InvoiceValidationsList.Exists(v => v.InvoiceNumber == GetCPInvoiceNumber(invoice) && !v.IsSuccess);

                logAction = isError ? LogAction.IntegratingInvoiceError : LogAction.IntegratedInvoice;
                logDetails = CreateLogDetail(invoice);
                errorMessages = string.Empty;

                if (isError)
                {
                    errorMessages = GetInvoiceError(GetCPInvoiceNumber(invoice));
                }

                Log(logAction, logDetails, errorMessages);
            }
        }

        /// <summary>
        /// Takes the first entry for the number. It is only called after Exists found a failed
        /// entry, so FirstOrDefault has a match; if the same number also succeeded earlier, the
        /// first entry may be the success text.
        /// </summary>
        private string GetInvoiceError(string invoiceNumber)
        {
            string message = string.Empty;

            return this.InvoiceValidationsList.Where(x => x.InvoiceNumber == invoiceNumber).FirstOrDefault().ErrorMessages;
        }

        /// <summary>
        /// Builds one log line with document type, CP number, dates, contact name and the sum of
        /// line totals. Terms.DueDate must have a value, which CreateMYOBInvoice always sets.
        /// </summary>
        private string CreateLogDetail(ServiceInvoice invoice)
        {
            var total = invoice.Lines.Sum(d => d.Total);
            string contactName = string.Empty;
            if (invoice.Customer != null)
            {
                contactName = invoice.Customer.Name;
            }
            var documentType = invoice.Status == SaleStatus.Credit ? "CreditNote" : "Invoice";

            // Example: an invoice with lines of 10 and 15 logs ExTaxTotal:25, even though the
            // invoice is created tax inclusive.
            return string.Format("{0}#:{1};Date:{2};DueDate:{3};ContactName:{4};ExTaxTotal:{5}",
                                    documentType,
                                    GetCPInvoiceNumber(invoice),
                                    invoice.Date.ToString(LogTextFormat.Date),
                                    invoice.Terms.DueDate.Value.ToString(LogTextFormat.Date),
                                    contactName,
                                    total);
        }
        #endregion

        /// <summary>
        /// Sends each invoice on its own so one failure does not stop the rest. A non-empty UID
        /// marks an invoice already in MYOB, which is updated rather than inserted.
        /// </summary>
        private List<ServiceInvoice> InsertOrUpdateMYOBInvoices(List<ServiceInvoice> invoiceList)
        {
            List<ServiceInvoice> successInvoices = new List<ServiceInvoice>();

            ServiceInvoiceService invoiceService = new ServiceInvoiceService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            CurrentInvoice = null;

            foreach (var invoice in invoiceList)
            {
                // Must be set before the service call because both callbacks read the CP number
                // from CurrentInvoice.
                CurrentInvoice = invoice;

                try
                {
                    // Existing invoices reach here with the UID they were fetched with; invoices
                    // built by CreateMYOBInvoice keep an empty UID and are inserted.
                    if (invoice.UID != Guid.Empty)
                    {
                        //Update
                        invoiceService.Update(ServiceHelper.CurrentCompanyFile, invoice, ServiceHelper.CurrentCompanyFileCredentials);
                    }
                    else
                    {
                        //Insert
                        invoiceService.Insert(ServiceHelper.CurrentCompanyFile, invoice, ServiceHelper.CurrentCompanyFileCredentials);
                    }

                    // Called only after the service call returned without throwing. An exception
                    // from the callback itself would land in the catch and add a failure entry as
                    // well.
                    this.OnInvoiceSaveComplete();

                    successInvoices.Add(invoice);
                }
                catch (Exception ex)
                {
                    // Any exception, not only API errors, is recorded as a failure for the current
                    // invoice and the loop goes on to the next one.
                    OnInvoiceError(ex);
                }
            }

            // Cleared so a later callback cannot record against a stale invoice.
            CurrentInvoice = null;
            return successInvoices;
        }

        /// <summary>
        /// The message starts with the CP number and a newline, followed by the API detail from
        /// GetAPIError.
        /// </summary>
        private void OnInvoiceError(Exception ex)
        {
            StringBuilder message = new StringBuilder(string.Format("Falied to Integrate {0}", GetCPInvoiceNumber(this.CurrentInvoice) + Environment.NewLine));
            message.Append(GetAPIError(ex));

            this.InvoiceValidationsList.Add(new InvoiceValidations()
            {
                InvoiceNumber = GetCPInvoiceNumber(this.CurrentInvoice),
                ErrorMessages = message.ToString(),
                IsSuccess = false
            });
        }

        /// <summary>
        /// Success entries reuse the ErrorMessages field for the success text, and those texts are
        /// never returned as errors.
        /// </summary>
        private void OnInvoiceSaveComplete()
        {
            string message = string.Format("Successfully Integrated {0}", GetCPInvoiceNumber(this.CurrentInvoice));

            this.InvoiceValidationsList.Add(new InvoiceValidations()
            {
                InvoiceNumber = GetCPInvoiceNumber(this.CurrentInvoice),
                ErrorMessages = message,
                IsSuccess = true
            });
        }

        /// <summary>
        /// Splits the input into invoices not yet in MYOB, which are built new, and ones already
        /// there, which are rebuilt in place. Every result lands in the credit-note or invoice list
        /// by its Status. With no accounting group both lists stay empty.
        /// </summary>
        private void CreateMYOBInvoicesOrCreditNotes(IList<ValsaVex.Sales.Invoice> invoices, out List<ServiceInvoice> myobInvoices, out List<ServiceInvoice> myobCreditNotes)
        {
            ServiceInvoice myobInvoice = null;

            myobInvoices = new List<ServiceInvoice>();
            myobCreditNotes = new List<ServiceInvoice>();

            Guid jobUID = Guid.Empty;
            Guid categoryUID = Guid.Empty;

            // The JobUID and CategoryUID strings are parsed with new Guid, which throws
            // FormatException on text that is not a GUID.
            if (this.AccountingGroup != null)
            {
                if (!string.IsNullOrEmpty(this.AccountingGroup.JobUID))
                {
                    // A job is stamped on every line and a category on new invoices only when the
                    // group defines them.
                    jobUID = new Guid(this.AccountingGroup.JobUID);
                }
                else
                {
                    jobUID = Guid.Empty;
                }

                if (!string.IsNullOrEmpty(this.AccountingGroup.CategoryUID))
                {
                    categoryUID = new Guid(this.AccountingGroup.CategoryUID);
                }
                else
                {
                    categoryUID = Guid.Empty;
                }

                // Each distinct number costs one MYOB lookup by translated number and comment.
                List<string> duplicatedInvoiceNumbers = GetDuplicateSalesInvoices(invoices.Select(i => i.Number).Distinct().ToList());

                // Both sequences are lazy and re-evaluate the Contains test when enumerated. An
                // input number that appears twice is processed twice.
                var newinvoices = invoices.ToList().Where(i => !(duplicatedInvoiceNumbers.Contains(i.Number)));
                var dupInvoices = invoices.ToList().Where(i => duplicatedInvoiceNumbers.Contains(i.Number));

                foreach (var invoice in newinvoices)
                {
                    myobInvoice = null;

                    myobInvoice = CreateMYOBInvoice(invoice, jobUID, categoryUID);

                    if (myobInvoice != null)
                    {
                        if (myobInvoice.Status == SaleStatus.Credit)
                        {
                            myobCreditNotes.Add(myobInvoice);
                        }
                        else
                        {
                            myobInvoices.Add(myobInvoice);
                        }
                    }
                }

                // Existing invoices keep their MYOB number and comment. Only their lines are
                // rebuilt, and SetFormattedInvoiceNumber is not run again.
                foreach (var invoice in dupInvoices)
                {
                    string newInvoiceNumber = this.GetMYOBInvoiceNumber(invoice.Number);
                    string newInvoiceComment = this.GetMYOBInvoiceComment(invoice.Number);

                    // The same lookup GetDuplicateSalesInvoices used, so a match here is expected.
                    // If it comes back null the invoice is skipped silently.
                    myobInvoice = InvoiceHelper.GetInvoiceByNumberAndComment(newInvoiceNumber, newInvoiceComment);

                    // An empty UID or number means no real MYOB record, so nothing is updated.
                    if (myobInvoice != null && myobInvoice.UID != Guid.Empty && !String.IsNullOrEmpty(myobInvoice.Number))
                    {
                        bool hasPayments = InvoiceHelper.HasAllocatedPayments(myobInvoice.Number);
                        var cpMYOBstatus = myobInvoice.Status;
                        // A negative application total means a credit note; zero or more means an
                        // open invoice.
                        var cpStatus = invoice.Total < 0 ? SaleStatus.Credit : SaleStatus.Open;
                        bool hasStatusChanged = cpMYOBstatus != cpStatus;

                        var creditNote = InvoiceHelper.GetCreditNoteByNumber(myobInvoice.Number);
                        // Only a non-credit MYOB invoice that has a matching credit note counts
                        // here; a credit note itself is never blocked by this test.
                        bool hasCredits = myobInvoice.Status != SaleStatus.Credit && creditNote != null && creditNote.UID != Guid.Empty;

                        // Any of the three conditions stops the whole batch. The exception is not
                        // caught in this class, so it leaves IntegrateSales before anything has
                        // been sent.
                        if (hasCredits | hasPayments | hasStatusChanged)
                        {
                            StringBuilder exmessage = new StringBuilder(string.Empty);
                            if (hasCredits | hasPayments)
                            {
                                exmessage.Append($"The Invoice : {myobInvoice.Number} cannot be updated as it has allocated payments or credit notes");
                            }
                            else
                            {
                                exmessage.Append($"Cannot change the status of the Invoice : {myobInvoice.Number} from {cpMYOBstatus.ToString()} to {cpStatus.ToString()}");
                            }

                            // Allocated payments and credits take priority in the message; the
                            // status text only appears when neither applies.
                            throw new Exception(exmessage.ToString());
                        }

                        // Replaces all lines and re-summarises them, keeping the MYOB header,
                        // number, status and UID so the send becomes an Update.
                        myobInvoice = this.UpdateMYOBInvoice(invoice, myobInvoice, jobUID);

                        if (myobInvoice != null)
                        {
                            if (myobInvoice.Status == SaleStatus.Credit)
                            {
                                myobCreditNotes.Add(myobInvoice);
                            }
                            else
                            {
                                myobInvoices.Add(myobInvoice);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the existing MYOB invoice's lines from the application details and merges them
        /// as CreateMYOBInvoice does. Totals, status and terms on the header are left as fetched.
        /// </summary>
        private ServiceInvoice UpdateMYOBInvoice(ValsaVex.Sales.Invoice invoice, ServiceInvoice myobInvoice, Guid jobUID)
        {
            List<ServiceInvoiceLine> myobItemLines = new List<ServiceInvoiceLine>();

            foreach (var detail in invoice.Details)
            {
                var myobDetail = CreateMYOBLineItem(detail, jobUID);

                myobItemLines.Add(myobDetail);
            }

            myobInvoice.Lines = myobItemLines;

            this.SummarizeInvoiceLines(myobInvoice, jobUID);

            return myobInvoice;
        }

        /// <summary>
        /// Maps one application invoice to a new tax-inclusive ServiceInvoice with an empty UID, so
        /// it is inserted. Its number is then shortened to the MYOB form.
        /// </summary>
        private ServiceInvoice CreateMYOBInvoice(ValsaVex.Sales.Invoice invoice, Guid jobUID, Guid categoryUID)
        {
            CardLink customer = null;

            // Can be null when the contact has an Id that is not in ContactList; the invoice is
            // still built without a customer.
            customer = this.CreateMYOBCardLinkFromContact(invoice.Contact);

            // Example: a total of -40 gives a credit note and a total of 0 an open invoice.
            bool isCreditNote = invoice.Total < 0 ? true : false;

            DateTime paymentDueDate = GetInvoicePaymentDueDate(invoice);

            // BalanceDueDate is the whole number of days between the invoice date and the due
            // date. Dated on day 0 and due 30 days later, it is 30; with no due date and no
            // payment terms it is 0.
            ServiceInvoice myobInvoice = new ServiceInvoice()
            {
                Number = invoice.Number,
                Date = invoice.DatedOn,
                Customer = customer,
                TotalAmount = invoice.Total,
                BalanceDueAmount = invoice.Total - invoice.TotalPayment,
                Status = isCreditNote ? SaleStatus.Credit : SaleStatus.Open,
                Terms = new InvoiceTerms
                {
                    PaymentIsDue = TermsPaymentType.InAGivenNumberOfDays,
                    BalanceDueDate = (int)(paymentDueDate - invoice.DatedOn).TotalDays,
                    DueDate = paymentDueDate,
                },
                IsTaxInclusive = true,
            };

            // Category is set only on new invoices; updates keep whatever category MYOB already
            // holds.
            if (categoryUID != Guid.Empty)
            {
                myobInvoice.Category = new CategoryLink { UID = categoryUID };
            }

            List<ServiceInvoiceLine> myobItemLines = new List<ServiceInvoiceLine>();

            foreach (var detail in invoice.Details)
            {
                var myobDetail = CreateMYOBLineItem(detail, jobUID);

                myobItemLines.Add(myobDetail);
            }

            myobInvoice.Lines = myobItemLines;

            // Lines are merged before the number is reformatted. Because SetFormattedInvoiceNumber
            // reads the number and date, both must already be set.
            this.SummarizeInvoiceLines(myobInvoice, jobUID);
            SetFormattedInvoiceNumber(myobInvoice);

            return myobInvoice;
        }

        /// <summary>
        /// Moves long or prefixed CP numbers into the Comment as "CP Invoice Number : X" and
        /// replaces Number with a two-letter prefix plus the invoice date in yyMMdd. Shorter
        /// numbers pass through unchanged. GetCPInvoiceNumber reverses this.
        /// </summary>
        private void SetFormattedInvoiceNumber(Invoice myobInvoice)
        {
            //Setting the myob invoice number with prefix and dates

            if (myobInvoice.Number.Contains(DailySalesInvoiceNumberPrefix))
            {
                myobInvoice.Comment = String.Format("CP Invoice Number : {0}", myobInvoice.Number);
                myobInvoice.Number = string.Format("{0}{1}", DailySalesInvoiceNumberPrefix_MYOB, myobInvoice.Date.ToString(DateFormat));
            }
            else if (myobInvoice.Number.Contains(CarrierRevenueInvoiceNumberPrefix))
            {
                myobInvoice.Comment = String.Format("CP Invoice Number : {0}", myobInvoice.Number);
                myobInvoice.Number = String.Format("{0}{1}", CarrierRevenueInvoiceNumberPrefix_MYOB, myobInvoice.Date.ToString(DateFormat));
            }
            else if (myobInvoice.Number.Contains(CarrierAdjustmentInvoiceNumberPrefix))
            {
                myobInvoice.Comment = String.Format("CP Invoice Number : {0}", myobInvoice.Number);
                myobInvoice.Number = String.Format("{0}{1}", CarrierAdjustmentInvoiceNumberPrefix_MYOB, myobInvoice.Date.ToString(DateFormat));
            }
            else if (myobInvoice.Number.Contains(PurchaseInvoiceNumberPrefix))
            {
                myobInvoice.Comment = String.Format("CP Invoice Number : {0}", myobInvoice.Number);
                myobInvoice.Number = String.Format("{0}{1}", PurchaseInvoiceNumberPrefix_MYOB, myobInvoice.Date.ToString(DateFormat));
            }
            else if (myobInvoice.Number.Length > 8)
            {
                // Plain CP numbers longer than eight characters become CI plus the date. Numbers
                // of eight characters or fewer, which need no comment, stay as they are.
                myobInvoice.Comment = String.Format("CP Invoice Number : {0}", myobInvoice.Number);
                myobInvoice.Number = String.Format("{0}{1}", CustomerInvoicePrefix_MYOB, myobInvoice.Date.ToString(DateFormat));
            }
        }

        /// <summary>
        /// Finds the MYOB invoice for an application invoice by the same number and comment that
        /// SetFormattedInvoiceNumber would have produced; returns null when none matches.
        /// </summary>
        private Invoice GetMYOBInvoiceFromInvoice(ValsaVex.Sales.Invoice invoice)
        {
            string number = GetMYOBInvoiceNumber(invoice.Number);
            string comment = GetMYOBInvoiceComment(invoice.Number);

            return InvoiceHelper.GetInvoiceByNumberAndComment(number, comment);
        }

        /// <summary>
        /// Predicts the MYOB number for a CP number without an invoice date. The prefixed cases
        /// take the last six characters of the CP number as the date, for example "CP_DS_123456"
        /// becomes "DS123456". A lookup only finds the record if those six characters equal the
        /// invoice date in yyMMdd.
        /// </summary>
        private string GetMYOBInvoiceNumber(string invoiceNumber)
        {
            string newInvoiceNumber = invoiceNumber;

            // Numbers of six characters or fewer give an empty date part, so a prefixed match
            // yields only the two-letter prefix.
            string dateString = invoiceNumber.Length > 6 ? invoiceNumber.Substring(invoiceNumber.Length - 6, 6) : string.Empty;

            if (newInvoiceNumber.Contains(DailySalesInvoiceNumberPrefix))
            {
                newInvoiceNumber = string.Format("{0}{1}", DailySalesInvoiceNumberPrefix_MYOB, dateString);
            }
            else if (newInvoiceNumber.Contains(CarrierRevenueInvoiceNumberPrefix))
            {
                newInvoiceNumber = String.Format("{0}{1}", CarrierRevenueInvoiceNumberPrefix_MYOB, dateString);
            }
            else if (newInvoiceNumber.Contains(CarrierAdjustmentInvoiceNumberPrefix))
            {
                newInvoiceNumber = String.Format("{0}{1}", CarrierAdjustmentInvoiceNumberPrefix_MYOB, dateString);
            }
            else if (newInvoiceNumber.Contains(PurchaseInvoiceNumberPrefix))
            {
                newInvoiceNumber = String.Format("{0}{1}", PurchaseInvoiceNumberPrefix_MYOB, dateString);
            }
            else if (newInvoiceNumber.Length > 8)
            {
                // Plain long numbers take their date from the sale control record. If there is
                // none, or it has no SaleDate, the CP number itself is returned.
                ValsaVex.Sales.SalesDataManager salesMgr = new ValsaVex.Sales.SalesDataManager();
                SaleControl saleControl = salesMgr.GetSaleControlByInvoiceNumber(newInvoiceNumber);

                if (saleControl != null && saleControl.SaleDate.HasValue)
                {
                    newInvoiceNumber = String.Format("{0}{1}", CustomerInvoicePrefix_MYOB, saleControl.SaleDate.Value.ToString(DateFormat));
                }
            }

            return newInvoiceNumber;
        }

        /// <summary>
        /// Gives the comment to look for alongside GetMYOBInvoiceNumber. It is non-empty exactly
        /// when SetFormattedInvoiceNumber would have rewritten the number, and empty otherwise.
        /// </summary>
        private string GetMYOBInvoiceComment(string invoiceNumber)
        {
            string newInvoiceComment = string.Empty;

            if (invoiceNumber.Contains(DailySalesInvoiceNumberPrefix) || invoiceNumber.Contains(CarrierRevenueInvoiceNumberPrefix) || invoiceNumber.Contains(CarrierAdjustmentInvoiceNumberPrefix) || invoiceNumber.Contains(PurchaseInvoiceNumberPrefix) || invoiceNumber.Length > 8)
            {
                newInvoiceComment = String.Format("CP Invoice Number : {0}", invoiceNumber);
            }

            return newInvoiceComment;
        }

        /// <summary>
        /// Recovers the CP number from a MYOB invoice. When its number contains one of the short
        /// prefixes and it has a Comment, the text after the first colon is used; otherwise the
        /// MYOB number is already the CP number.
        /// </summary>
        private string GetCPInvoiceNumber(ServiceInvoice myobInvoice)
        {
            string cpInvoiceNumber = myobInvoice.Number;

            if (myobInvoice.Number.Contains(DailySalesInvoiceNumberPrefix_MYOB) || myobInvoice.Number.Contains(CarrierRevenueInvoiceNumberPrefix_MYOB) || myobInvoice.Number.Contains(CarrierAdjustmentInvoiceNumberPrefix_MYOB) || myobInvoice.Number.Contains(PurchaseInvoiceNumberPrefix_MYOB) || myobInvoice.Number.Contains(CustomerInvoicePrefix_MYOB))
            {
                if (!string.IsNullOrEmpty(myobInvoice.Comment))
                {
                    // Example: "CP Invoice Number : CP_DS_123456" splits into two parts and
                    // returns "CP_DS_123456". A CP number that itself contains a colon keeps only
                    // the text up to that colon.
                    string[] cpArray = myobInvoice.Comment.Split(':');

                    if (cpArray != null && cpArray.Length > 1 && cpArray[1] != null)
                    {
                        cpInvoiceNumber = cpArray[1].Trim();
                    }
                }
            }

            return cpInvoiceNumber;
        }

        /// <summary>
        /// Fetches the invoice from MYOB by UID, one service call per use, and converts its number.
        /// Returns an empty string when the invoice cannot be fetched.
        /// </summary>
        private string GetCPInvoiceNumberFromMYOBID(Guid myobInvoiceID)
        {
            ServiceInvoice myobInvoice = InvoiceHelper.GetInvoiceByID(myobInvoiceID);

            if (myobInvoice != null)
            {
                return GetCPInvoiceNumber(myobInvoice);
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds one sales line from an application detail. It posts to the Sale account of the
        /// mapping named by the detail's AccountReference and takes that account's tax code.
        /// </summary>
        private ServiceInvoiceLine CreateMYOBLineItem(ValsaVex.Sales.InvoiceDetail detail, Guid jobUID)
        {
            Account account = null;

            // MappingList is null when no accounting group is loaded, in which case this call
            // dereferences null.
            XeroAccountMapping mapping = MappingList.GetByName(detail.AccountReference);

            if (mapping != null)
            {
                account = AccountsHelper.GetAccountByDisplayID(mapping.Sale.Key);
            }

            // account stays null when no mapping matches or no MYOB account has the mapped display
            // ID, and the message names the application reference that failed.
            account.ThrowIfNull<Exception>("Missing Account Reference for " + detail.AccountReference);

            // Detail.Item is cast to ProductStock, so any other item type throws
            // InvalidCastException here.
            var productName = ((Inventory.ProductStock)detail.Item).Product.Name;

            // The line total is the detail's UnitPrice as given; no quantity is applied in this
            // method.
            var line = new ServiceInvoiceLine
            {
                Type = InvoiceLineType.Transaction,
                Description = productName,
                Total = detail.UnitPrice,
                Account = new AccountLink
                {
                    UID = account.UID,
                    URI = account.URI,
                    DisplayID = account.DisplayID,
                    Name = account.Name
                },
                TaxCode = account.TaxCode
            };

            // Only set when the group defines a job, so lines carry no job otherwise.
            if (jobUID != Guid.Empty)
            {
                line.Job = new JobLink { UID = jobUID };
            }

            return line;
        }

        /// <summary>
        /// Collapses lines that share both description and account display ID into one line whose
        /// total is the sum. Example: two "Widget" lines on the same account with totals 10 and 15
        /// become one line of 25.
        /// </summary>
        private void SummarizeInvoiceLines(ServiceInvoice myobInvoice, Guid jobUID)
        {
            // Grouping order follows the first appearance of each description and account pair.
            var summarizedLineItems = myobInvoice.Lines.GroupBy(s => new { s.Description, s.Account.DisplayID }).Select(g => new { g.Key.Description, Total = g.Sum(x => x.Total), AccountDisplayID = g.Key.DisplayID }).ToList();

            List<ServiceInvoiceLine> newItemLines = new List<ServiceInvoiceLine>();

            foreach (var item in summarizedLineItems)
            {
                // Each merged line re-fetches its account by display ID, one lookup per group, to
                // refill the account link and tax code.
                Account account = AccountsHelper.GetAccountByDisplayID(item.AccountDisplayID);

                var line = new ServiceInvoiceLine
                {
                    Type = InvoiceLineType.Transaction,
                    Description = item.Description,
                    Total = item.Total,
                    Account = new AccountLink
                    {
                        UID = account.UID,
                        URI = account.URI,
                        DisplayID = account.DisplayID,
                        Name = account.Name
                    },
                    TaxCode = account.TaxCode
                };

                if (jobUID != Guid.Empty)
                {
                    line.Job = new JobLink { UID = jobUID };
                }

                newItemLines.Add(line);
            }

            myobInvoice.Lines = newItemLines;
        }

        /// <summary>
        /// Chooses how to find the MYOB card. An Id leads to an application customer lookup; a name
        /// alone leads to a name search; neither throws ArgumentException.
        /// </summary>
        private CardLink CreateMYOBCardLinkFromContact(ValsaVex.CardFile.Contact customer)
        {
            customer.ThrowIfNull<ArgumentNullException>("customer");

            // Whitespace-only values count as empty.
            bool isControlPosIDEmpty = string.IsNullOrWhiteSpace(customer.Id);
            bool isNameEmpty = string.IsNullOrWhiteSpace(customer.Name);

            bool isBothEmpty = isControlPosIDEmpty && isNameEmpty;
            bool isNameOnly = isControlPosIDEmpty && !isNameEmpty;

            if (isBothEmpty)
            {
                throw new ArgumentException("customer detail cannot be found");
            }
            else if (isNameOnly)
            {
                return CreateMYOBCardLinkFromContact(customer.Name);
            }

            // The cast assumes the contact list returns a Customer for this Id; any other contact
            // type throws InvalidCastException.
            var existCustomer = (ValsaVex.CardFile.Customer)ContactList.GetCustomerContactById(customer.Id);

            // A contact Id not in the list gives a null card link, and the invoice is then built
            // without a customer.
            if (existCustomer == null) { return null; }

            return ConvertToMYOBCardLinkFromCustomer(existCustomer);
        }

        /// <summary>
        /// Searches the application contact list by company name, then by full name. Only when both
        /// fail does it fall back to a shared default card in MYOB.
        /// </summary>
        private CardLink CreateMYOBCardLinkFromContact(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            ValsaVex.CardFile.Customer customer = null;

            // Company name wins over full name when both would match different customers.
            var companynamemcustomer = (ValsaVex.CardFile.Customer)ContactList.GetCustomerContactByCompanyName(name);

            if (companynamemcustomer != null)
            {
                customer = companynamemcustomer;
            }
            else
            {
                ValsaVex.CardFile.Customer fullnamecustomer = (ValsaVex.CardFile.Customer)ContactList.GetCustomerContactByFullName(name);

                if (fullnamecustomer != null)
                {
                    customer = fullnamecustomer;
                }
                else
                {
                    // Unknown names are not added to the application contact list; only a MYOB
                    // card is found or created.
                    return CreateMYOBDefaultCardLink(name);
                }
            }

            return ConvertToMYOBCardLinkFromCustomer(customer);
        }

        /// <summary>
        /// Default cards are keyed by "DEF-" plus the name as InsertCustomer stores it (no spaces, at
        /// most 15 characters), so the same name always reuses one card. A new default card has no
        /// address, so SetMYOBTaxCodes gives it GST.
        /// </summary>
        private CardLink CreateMYOBDefaultCardLink(string name)
        {
            // Example: "Walk In Customer" becomes "DEF-WalkInCustomer" and is cut to the fifteen
            // characters "DEF-WalkInCusto". Two names that agree in their first eleven non-space
            // characters share one card.
            string defaultDisplayID = string.Format("DEF-{0}", name).Replace(" ", "").Trim();
            defaultDisplayID = defaultDisplayID.Substring(0, Math.Min(defaultDisplayID.Length, 15));

            // Looked up by display ID only, so an existing card created elsewhere with the same ID
            // is reused as is.
            var existingCustomer = CustomerHelper.GetCustomerByDisplayID(defaultDisplayID);

            if (existingCustomer == null)
            {
                var newCustomer = new Customer()
                {
                    CompanyName = name,
                    FirstName = string.Empty,
                    LastName = string.Empty,
                    IsIndividual = false,
                    DisplayID = defaultDisplayID,
                    IsActive = true,
                };

                existingCustomer = newCustomer;

                // Tax codes are set before insert because SetMYOBTaxCodes writes SellingDetails on
                // the object being inserted.
                SetMYOBTaxCodes(existingCustomer);

                existingCustomer = CustomerHelper.InsertCustomer(existingCustomer);
            }

            var cardLink = new CardLink()
            {
                URI = existingCustomer.URI,
                UID = existingCustomer.UID,
                DisplayID = existingCustomer.DisplayID,
                Name = existingCustomer.CompanyName
            };

            return cardLink;
        }

        /// <summary>
        /// Turns an application customer into a MYOB card link, creating or re-keying the MYOB
        /// customer as needed. Individuals are named "First Last".
        /// </summary>
        private CardLink ConvertToMYOBCardLinkFromCustomer(ValsaVex.CardFile.Customer customer)
        {
            var MYOBCustomer = GetMYOBCustomerFormContact(customer);

            var cardLink = new CardLink()
            {
                URI = MYOBCustomer.URI,
                UID = MYOBCustomer.UID,
                DisplayID = MYOBCustomer.DisplayID,
                Name = MYOBCustomer.IsIndividual ? MYOBCustomer.FirstName + " " + MYOBCustomer.LastName : MYOBCustomer.CompanyName
            };

            return cardLink;
        }

        /// <summary>
        /// Finds the MYOB customer by display ID "CPCUST" plus the application Id, then by company
        /// name, then by first and last name; when none matches it inserts a new card. A card found
        /// by name has its display ID overwritten and saved, so the next lookup succeeds on the
        /// first step.
        /// </summary>
        private Customer GetMYOBCustomerFormContact(ValsaVex.CardFile.Customer customer)
        {
            Customer existingCustomer = null;
            string name = customer.CompanyName;

            // An empty CompanyName marks an individual, whose search name is "First Last" trimmed.
            bool isindividual = string.IsNullOrEmpty(name);

            if (isindividual)
            {
                name = string.Format("{0} {1}", customer.FirstName, customer.LastName).Trim();
            }

            // Example: application Id 42 gives "CPCUST42".
            string displayID = string.Format(ContactNumberFormat.Customer, customer.Id);

            //Get by display id
            existingCustomer = CustomerHelper.GetCustomerByDisplayID(displayID);

            // Cards already keyed by display ID are returned without an update call.
            if (existingCustomer == null)
            {
                existingCustomer = CustomerHelper.GetCustomerByCompanyName(name);

                if (existingCustomer == null)
                {
                    //GetbyFullname
                    existingCustomer = CustomerHelper.GetCustomerByFullName(customer.FirstName, customer.LastName);

                    if (existingCustomer == null)
                    {
                        var newCustomer = new Customer()
                        {
                            CompanyName = isindividual ? string.Empty : name,
                            FirstName = isindividual ? customer.FirstName : string.Empty,
                            LastName = isindividual ? customer.LastName : string.Empty,
                            IsIndividual = isindividual,
                            DisplayID = displayID,
                            Addresses = CreateMYOBAddresses(customer),
                            IsActive = true,
                        };

                        existingCustomer = newCustomer;

                        SetMYOBTaxCodes(existingCustomer);

                        existingCustomer = CustomerHelper.InsertCustomer(existingCustomer);

                        return existingCustomer;
                    }
                }

                // Re-keys the matched card to this customer's display ID. A card found by name for
                // a different application Id is taken over the same way.
                existingCustomer.DisplayID = displayID;

                CustomerHelper.UpdateCustomer(existingCustomer);
            }
            return existingCustomer;
        }

        /// <summary>
        /// Gives a card the same tax code for sales and freight: FRE when its first address is in
        /// another country than the company's first address, GST otherwise.
        /// </summary>
        private void SetMYOBTaxCodes(Customer customer)
        {
            string strTaxCode = string.Empty;

            if (IsOverSeasCustomer(customer))
            {
                strTaxCode = "FRE";
            }
            else
            {
                strTaxCode = "GST";
            }

            // The code must exist in the company file, since its UID, URI and Code are copied
            // straight into the link.
            TaxCode gstTaxCode = TaxCodeHelper.GetTaxCodeByCode(strTaxCode);

            TaxCodeLink gstTaxCodeLink = new TaxCodeLink()
            {
                UID = gstTaxCode.UID,
                URI = gstTaxCode.URI,
                Code = gstTaxCode.Code
            };

            // Replaces any existing SellingDetails, so only the two tax codes are set on the new
            // card.
            customer.SellingDetails = new CustomerSellingDetails()
            {
                TaxCode = gstTaxCodeLink,
                FreightTaxCode = gstTaxCodeLink
            };
        }

        /// <summary>
        /// Compares the country of the customer's first address with that of the company's first
        /// address, ignoring case and surrounding spaces. A blank country on either side counts as
        /// domestic.
        /// </summary>
        private bool IsOverSeasCustomer(Customer customer)
        {
            if (customer == null) { return false; }

            List<Address> addresses = null;

            if (customer.Addresses != null)
            {
                addresses = customer.Addresses.ToList();
            }

            // Cards without addresses, such as default cards, are never overseas.
            if (addresses == null || addresses.Count <= 0 || string.IsNullOrWhiteSpace(addresses[0].Country))
            {
                return false;
            }

            if (CurrentCompany == null || CurrentCompany.Addresses.Count <= 0 || string.IsNullOrWhiteSpace(CurrentCompany.Addresses[0].Country))
            {
                return false;
            }

            // Example: "New Zealand " and "new zealand" compare equal, so the customer is
            // domestic.
            string customerCountry = addresses[0].Country.Trim().ToLower();
            string companyCountry = CurrentCompany.Addresses[0].Country.Trim().ToLower();

            return customerCountry != companyCountry;
        }

        /// <summary>
        /// Copies every application address in order as MYOB addresses numbered from location 1.
        /// Home, work and mobile phones and the email go only on the first.
        /// </summary>
        private List<Address> CreateMYOBAddresses(ValsaVex.CardFile.Customer customer)
        {
            List<Address> addresses = new List<Address>();
            // MYOB address Location starts at 1 and goes up by one per address.
            int i = 1;

            foreach (var cAddress in customer.Addresses)
            {
                var address = CreateMYOBAddress(cAddress, i);
                addresses.Add(address);
                i++;
            }

            // With no addresses the phones and email are not sent at all.
            if (addresses.Count > 0)
            {
                addresses[0].Phone1 = customer.HomePhone;
                addresses[0].Phone2 = customer.WorkPhone;
                addresses[0].Phone3 = customer.MobilePhone;
                addresses[0].Email = customer.EmailAddress;
            }

            return addresses;
        }

        /// <summary>
        /// Uses the invoice's own due date when set. Otherwise it uses the invoice date, moved by
        /// the customer's payment terms only for an on-account customer with a positive terms Id.
        /// </summary>
        private DateTime GetInvoicePaymentDueDate(ValsaVex.Sales.Invoice invoice)
        {

            DateTime paymentDueDate;
            if (invoice.DueDate != null)
            {
                paymentDueDate = invoice.DueDate.Value;
            }
            else
            {
                paymentDueDate = invoice.DatedOn;

                // A contact with no Id, or one not found in ContactList, keeps the invoice date as
                // the due date.
                ValsaVex.CardFile.Customer validCustomer = (invoice.Contact.Id != null) ? (ValsaVex.CardFile.Customer)ContactList.GetCustomerContactById(invoice.Contact.Id.ToString()) : null;

                if (validCustomer != null)
                {
                    if (validCustomer.IsOnAccount)
                    {
                        // A customer on account without terms also keeps the invoice date.
                        if (validCustomer.PayTermsId != null && validCustomer.PayTermsId > 0)
                        {
                            PaymentTermList payTermList = new PaymentTermList();
                            paymentDueDate = payTermList.GetPaymentDueDateByPaymentTermID(validCustomer.PayTermsId.ToString(), invoice.DatedOn);
                        }
                    }
                }
            }
            return paymentDueDate;
        }

        /// <summary>
        /// Returns the input numbers whose predicted MYOB number and comment already match an
        /// invoice in the company file, costing one lookup per number.
        /// </summary>
        public List<string> GetDuplicateSalesInvoices(List<string> selectedInvoices)
        {
            List<string> duplicatedInvoices = new List<string>();

            foreach (var invNo in selectedInvoices)
            {
                string newInvoiceNumber = this.GetMYOBInvoiceNumber(invNo);
                string newInvoiceComment = this.GetMYOBInvoiceComment(invNo);

                var existingInvoice = InvoiceHelper.GetInvoiceByNumberAndComment(newInvoiceNumber, newInvoiceComment);

                // A found invoice with an empty UID is not treated as existing.
                if (existingInvoice != null && existingInvoice.UID != Guid.Empty)
                {
                    duplicatedInvoices.Add(invNo);
                }
            }

            return duplicatedInvoices;
        }

        #endregion

        #region Payment

        /// <summary>
        /// Public entry point for sales invoices and credit notes; the work is done by Integrate.
        /// </summary>
        public IList<ValsaVex.Sales.Invoice> IntegrateSales(IList<ValsaVex.Sales.Invoice> invoices, out List<string> errors)
        {
            return Integrate(invoices, out errors);
        }

        /// <summary>
        /// Sends one MYOB customer payment per application payment on each invoice already in MYOB.
        /// It returns, for each success, an invoice copy holding only the payments that match by
        /// date and amount.
        /// </summary>
        public IList<ValsaVex.Sales.Invoice> IntegratePayments(IList<ValsaVex.Sales.Invoice> invoices, out List<string> errors)
        {
            List<ValsaVex.Sales.Invoice> successInvoices = new List<ValsaVex.Sales.Invoice>();
            errors = new List<string>();

            if (invoices == null || invoices.Count == 0) { return successInvoices; }

            // Invoices with no matching MYOB invoice contribute no payments and produce no error.
            List<CustomerPayment> myobPayments = CreateMYOBPayments(invoices);

            //Send to MYOB
            List<CustomerPayment> failedPayment = null;
            List<CustomerPayment> successPayments = this.SendToMYOB(myobPayments, out failedPayment);

            // Success entries carry the CP invoice number, so the extracted copies line up with
            // the input invoices.
            successInvoices = this.ExtractItemsFromList(successPayments, invoices);

            IList<string> tempErrors = GetAllPaymentErrorMessages();

            errors.AddRange(tempErrors);

            // Counts only this call's error messages; the empty-result message is added when
            // nothing was sent or nothing could be matched back.
            if (successInvoices.Count == 0 && tempErrors.Count == 0)
            {
                errors.Add("Could not integrate the payment/s");
            }

            return successInvoices;
        }

        /// <summary>
        /// Same as the invoice version but over PaymentValidations.
        /// </summary>
        private IList<string> GetAllPaymentErrorMessages()
        {
            List<string> messages = new List<string>();

            this.PaymentValidations.Where(x => x.IsSuccess == false).ToList().ForEach(x => messages.Add(x.ErrorMessages));

            return messages;
        }

        /// <summary>
        /// Inserts, logs, then derives success and failure placeholders from the whole
        /// PaymentValidations list.
        /// </summary>
        private List<CustomerPayment> SendToMYOB(List<CustomerPayment> myobPayments, out List<CustomerPayment> failedPayments)
        {
            List<CustomerPayment> successPayments = new List<CustomerPayment>();
            failedPayments = new List<CustomerPayment>();

            if (myobPayments == null || myobPayments.Count == 0) { return successPayments; }

            List<CustomerPayment> allPayments = InsertMYOBPayments(myobPayments);

            //Log
            this.Log(allPayments);

            GetSuccessAndFailedPayments(successPayments, failedPayments);

            return successPayments;
        }

        /// <summary>
        /// Looks up each invoice in MYOB once and builds one payment per application payment. Every
        /// payment is applied to that single MYOB invoice.
        /// </summary>
        private List<CustomerPayment> CreateMYOBPayments(IList<ValsaVex.Sales.Invoice> invoices)
        {
            List<CustomerPayment> myobPayments = new List<CustomerPayment>();

            string errorMessages = string.Empty;
            Invoice myobInvoice = null;

            CustomerPayment myobPayment = null;

            foreach (var cpInvoice in invoices)
            {
                // One MYOB lookup per invoice using the predicted number and comment.
                myobInvoice = GetMYOBInvoiceFromInvoice(cpInvoice);

                if (myobInvoice != null)
                {
                    // An exception while building any payment, such as an unmapped payment
                    // account, is not caught here and stops IntegratePayments before anything is
                    // sent.
                    foreach (var payment in cpInvoice.Payments)
                    {
                        myobPayment = CreateMYOBPayment(payment, myobInvoice);
                        myobPayments.Add(myobPayment);
                    }
                }
            }

            return myobPayments;
        }

        /// <summary>
        /// Deposits to the account mapped for the branch and payment type, uses the invoice's
        /// customer, and applies the absolute payment amount to that invoice. The memo reads
        /// "Branch - PaymentName".
        /// </summary>
        private CustomerPayment CreateMYOBPayment(ValsaVex.Sales.InvoicePayment payment, Invoice myobInvoice)
        {
            string xeroPaymentName = payment.Payment.Name;
            string branchName = payment.Branch.Name;

            string xeroAccountCode = string.Empty;

            // Mappings come from the branch cache, so each branch's list is fetched once per
            // instance.
            XeroPaymentAccountMapping xeroPaymentAccountMapping = GetBranchPaymentMappingList(branchName).GetByName(xeroPaymentName);

            if (xeroPaymentAccountMapping != null)
            {
                xeroAccountCode = xeroPaymentAccountMapping.MapElement.Key;
            }

            // When no mapping matches, the account code stays empty and the lookup is made with an
            // empty display ID.
            Account xeroAccount = AccountsHelper.GetAccountByDisplayID(xeroAccountCode);
            // The message names the payment type, not the branch, when no account is found.
            xeroAccount.ThrowIfNull<Exception>("Missing Payment Account mapping for " + xeroPaymentName);

            // Customer is taken from the MYOB invoice, so the payment is posted to the invoice's
            // card even if the application payment names another.
            CustomerPayment myobPayment = new CustomerPayment()
            {
                DepositTo = DepositTo.Account,
                Account = new AccountLink() { DisplayID = xeroAccount.DisplayID, UID = xeroAccount.UID, URI = xeroAccount.URI, Name = xeroAccount.Name },
                Date = payment.Date,
                Customer = myobInvoice.Customer,
                Memo = string.Format("{0} - {1}", branchName, xeroPaymentName),
                Invoices = GetMYOBPaymentLines(payment, myobInvoice),
            };

            // With one line per payment this equals the absolute payment amount; a payment of -50
            // is received as 50.
            myobPayment.AmountReceived = myobPayment.Invoices.Sum(x => x.AmountApplied);

            SetPaymentMethod(payment, myobPayment);

            return myobPayment;
        }

        /// <summary>
        /// Picks a MYOB payment method name by upper-case substring match in either direction: the
        /// payment name contains the method, or the method contains the payment name. The first
        /// match in the order below wins, and no match leaves PaymentMethod unset.
        /// </summary>
        private void SetPaymentMethod(ValsaVex.Sales.InvoicePayment payment, CustomerPayment myobPayment)
        {
            // Trimmed and upper-cased so the comparison ignores case and surrounding spaces.
            string cpPaymentName = payment.Payment.Name.Trim().ToUpper();

            // Underscores in the enum names are turned into spaces before comparing. Example:
            // "Amex Gold" matches through the "AMEX" test and becomes "American Express".
            if (cpPaymentName.Contains(MYOBPaymentMethods.American_Express.ToString().ToUpper().Replace('_', ' ')) || cpPaymentName.Contains("AMEX") || MYOBPaymentMethods.American_Express.ToString().ToUpper().Replace('_', ' ').Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.American_Express.ToString().Replace('_', ' ');
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.Bank_Card.ToString().ToUpper().Replace('_', ' ')) || MYOBPaymentMethods.Bank_Card.ToString().ToUpper().Replace('_', ' ').Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.Bank_Card.ToString().Replace('_', ' ');
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.Barter_Card.ToString().ToUpper().Replace('_', ' ')) || MYOBPaymentMethods.Barter_Card.ToString().ToUpper().Replace('_', ' ').Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.Barter_Card.ToString().Replace('_', ' ');
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.Cash.ToString().ToUpper()) || MYOBPaymentMethods.Cash.ToString().ToUpper().Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.Cash.ToString();
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.Cheque.ToString().ToUpper()) || MYOBPaymentMethods.Cheque.ToString().ToUpper().Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.Cheque.ToString();
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.Diners_Club.ToString().ToUpper().Replace('_', ' ')) || MYOBPaymentMethods.Diners_Club.ToString().ToUpper().Replace('_', ' ').Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.Diners_Club.ToString().Replace('_', ' ');
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.EFTPOS.ToString().ToUpper()) || MYOBPaymentMethods.EFTPOS.ToString().ToUpper().Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.EFTPOS.ToString();
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.MasterCard.ToString().ToUpper()) || MYOBPaymentMethods.MasterCard.ToString().ToUpper().Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.MasterCard.ToString();
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.Money_Order.ToString().ToUpper()) || MYOBPaymentMethods.Money_Order.ToString().ToUpper().Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.Money_Order.ToString().Replace('_', ' ');
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.Other.ToString().ToUpper()) || MYOBPaymentMethods.Other.ToString().ToUpper().Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.Other.ToString();
            }
            else if (cpPaymentName.Contains(MYOBPaymentMethods.Visa.ToString().ToUpper()) || MYOBPaymentMethods.Visa.ToString().ToUpper().Contains(cpPaymentName))
            {
                myobPayment.PaymentMethod = MYOBPaymentMethods.Visa.ToString();
            }
        }

        /// <summary>
        /// Always returns exactly one line, tying the payment to the MYOB invoice by UID and
        /// number.
        /// </summary>
        private List<CustomerPaymentLine> GetMYOBPaymentLines(ValsaVex.Sales.InvoicePayment payment, Invoice myobInvoice)
        {
            List<CustomerPaymentLine> paymentLines = new List<CustomerPaymentLine>();

            // The absolute value lets refunds against credit notes use the same positive applied
            // amount.
            CustomerPaymentLine line = new CustomerPaymentLine()
            {
                UID = myobInvoice.UID,
                AmountApplied = Math.Abs(payment.Amount),
                Type = CustomerPaymentLineType.Invoice,
                Number = myobInvoice.Number
            };

            paymentLines.Add(line);

            return paymentLines;
        }

        /// <summary>
        /// Fetches and caches the payment mapping list for a branch in this accounting group; later
        /// calls for the same branch name return the cached list.
        /// </summary>
        private XeroPaymentAccountMappingList GetBranchPaymentMappingList(string branchName)
        {
            // Keys are compared exactly, so branch names that differ only by case or spacing are
            // cached separately.
            if (branchPaymentMappingList.ContainsKey(branchName)) { return branchPaymentMappingList[branchName]; }

            XeroAccountMappingListFactory factory = new XeroAccountMappingListFactory();

            XeroPaymentAccountMappingList mappingList = factory.GetPaymentMappingList(this.GroupName, branchName);

            branchPaymentMappingList.Add(branchName, mappingList);

            return mappingList;
        }

        #region Log

        /// <summary>
        /// Rebuilds placeholder payments from every PaymentValidations entry. Successes carry date,
        /// amount, receipt number and the CP invoice number, which ExtractItemsFromList needs to
        /// match payments back.
        /// </summary>
        private void GetSuccessAndFailedPayments(List<CustomerPayment> successPayments, List<CustomerPayment> failedPayments)
        {
            List<CustomerPaymentLine> invoices = null;

            foreach (var response in PaymentValidations)
            {
                // The single line carries the CP invoice number from the validation entry, not the
                // MYOB number.
                invoices = new List<CustomerPaymentLine>() { new CustomerPaymentLine() { Number = response.InvoiceNumber } };

                if (response.IsSuccess)
                {
                    successPayments.Add(new CustomerPayment() { Date = response.Date, AmountReceived = response.Amount, ReceiptNumber = response.PaymentID, Invoices = invoices });
                }
                else
                {
                    failedPayments.Add(new CustomerPayment() { ReceiptNumber = response.PaymentID, Invoices = invoices });
                }
            }
        }

        /// <summary>
        /// Writes one log entry per sent payment, matching its validation entry by ReceiptNumber.
        /// </summary>
        private void Log(IEnumerable<CustomerPayment> payments)
        {
            if (payments == null || payments.Count() == 0) { return; }

            LogAction logAction = LogAction.IntegrateInvoice;
            string errorMessages = string.Empty;
            string logDetails = string.Empty;

            foreach (var payment in payments)
            {
                // Payments are matched by ReceiptNumber, so payments sharing a receipt number
                // share one result.
                bool isError = PaymentValidations.Exists(v => v.PaymentID == payment.ReceiptNumber && !v.IsSuccess);

                logAction = isError ? LogAction.IntegratingPaymentError : LogAction.IntegratedPayment;
                logDetails = CreateLogDetail(payment);
                errorMessages = string.Empty;

                if (isError)
                {
                    errorMessages = GetPaymentError(payment.ReceiptNumber);
                }

                Log(logAction, logDetails, errorMessages);
            }
        }

        /// <summary>
        /// Logs the first applied invoice number and amount; payments built here have exactly one
        /// line.
        /// </summary>
        private string CreateLogDetail(CustomerPayment payment)
        {
            return string.Format("Invoice#:{0};Date:{1};Reference:{2};Amount:{3}",
                                    new object[] { 
                        payment.Invoices.FirstOrDefault().Number, 
                        payment.Date.ToString(LogTextFormat.Date), 
                        payment.Memo, 
                        payment.Invoices.FirstOrDefault().AmountApplied });
        }

        /// <summary>
        /// Only called after a failed entry for the receipt number was found, so FirstOrDefault has
        /// a match.
        /// </summary>
        private string GetPaymentError(string paymentNumber)
        {
            string message = string.Empty;

            return this.PaymentValidations.Where(x => x.PaymentID == paymentNumber).FirstOrDefault().ErrorMessages;
        }
        #endregion

        /// <summary>
        /// Inserts each payment on its own, with warnings treated as errors, so a warning fails
        /// that payment only.
        /// </summary>
        private List<CustomerPayment> InsertMYOBPayments(List<CustomerPayment> paymentsList)
        {
            List<CustomerPayment> successPayments = new List<CustomerPayment>();

            CustomerPaymentService paymentsService = new CustomerPaymentService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            CurrentPayment = null;

            foreach (CustomerPayment batchPayment in paymentsList)
            {
                CurrentPayment = batchPayment;

                try
                {
                    // ErrorLevel.WarningsAsErrors makes the service throw on warnings, and each
                    // such payment goes down the failure path.
                    paymentsService.Insert(ServiceHelper.CurrentCompanyFile, batchPayment, ServiceHelper.CurrentCompanyFileCredentials, ErrorLevel.WarningsAsErrors);

                    OnPaymentSaveComplete();

                    successPayments.Add(batchPayment);
                }
                catch (Exception ex)
                {
                    OnPaymentError(ex);
                }
            }

            CurrentPayment = null;
            return successPayments;
        }

        /// <summary>
        /// Looks up the CP invoice number through the payment's first line UID, one extra MYOB
        /// call, then records the failure keyed by receipt number.
        /// </summary>
        private void OnPaymentError(Exception ex)
        {
            // The line UID is the MYOB invoice UID set in GetMYOBPaymentLines.
            var invoiceNumber = this.GetCPInvoiceNumberFromMYOBID(CurrentPayment.Invoices.FirstOrDefault().UID);

            StringBuilder message = new StringBuilder(string.Format("Falied to Integrate Payment {0} for the Invoice {1}", CurrentPayment.ReceiptNumber, invoiceNumber + Environment.NewLine));
            message.Append(GetAPIError(ex));

            this.PaymentValidations.Add(new ValsaVex.External.MYOBApi.Helpers.PaymentValidations()
            {
                PaymentID = CurrentPayment.ReceiptNumber,
                InvoiceNumber = invoiceNumber,
                ErrorMessages = message.ToString(),
                IsSuccess = false
            });
        }

        /// <summary>
        /// Stores the date and amount too, because GetSuccessAndFailedPayments copies them into the
        /// placeholders used for matching.
        /// </summary>
        private void OnPaymentSaveComplete()
        {
            var invoiceNumber = this.GetCPInvoiceNumberFromMYOBID(CurrentPayment.Invoices.FirstOrDefault().UID);

            string message = string.Format("Successfully Integrated Payment {0} for the Invoice {1}", CurrentPayment.ReceiptNumber, invoiceNumber);

            this.PaymentValidations.Add(new ValsaVex.External.MYOBApi.Helpers.PaymentValidations()
            {
                PaymentID = CurrentPayment.ReceiptNumber,
                InvoiceNumber = invoiceNumber,
                Date = CurrentPayment.Date,
                Amount = CurrentPayment.AmountReceived,
                ErrorMessages = message,
                IsSuccess = true
            });
        }

        #endregion

        #region Manual Journal

        /// <summary>
        /// Posts one cost-of-goods journal per invoice that already exists in MYOB and returns the
        /// invoices whose journal succeeded, matched back through the journal Memo.
        /// </summary>
        public IList<ValsaVex.Sales.Invoice> IntegrateManualJournals(IList<ValsaVex.Sales.Invoice> invoices, out List<string> errors)
        {
            List<ValsaVex.Sales.Invoice> successInvoices = new List<ValsaVex.Sales.Invoice>();
            errors = new List<string>();

            if (invoices == null || invoices.Count == 0) { return successInvoices; }

            // Invoices whose details yield no cost lines produce no journal and no error.
            List<GeneralJournal> myobManualJournals = CreateMYOBManualJournals(invoices);

            //Send to MYOB
            List<GeneralJournal> failedJournals = null;
            List<GeneralJournal> successJournals = this.SendToMYOB(myobManualJournals, out failedJournals);

            // The journal Memo "COGS Adjustment - X" is stripped back to X to find the input
            // invoice.
            successInvoices = this.ExtractItemsFromList(successJournals, invoices);

            IList<string> tempErrors = GetAllJournalErrorMessages();

            errors.AddRange(tempErrors);

            if (successInvoices.Count == 0 && tempErrors.Count == 0)
            {
                errors.Add("Could not integrate the manual journal/s");
            }

            return successInvoices;
        }

        /// <summary>
        /// Same as the invoice version but over JournalValidations.
        /// </summary>
        private IList<string> GetAllJournalErrorMessages()
        {
            List<string> messages = new List<string>();

            this.JournalValidations.Where(x => x.IsSuccess == false).ToList().ForEach(x => messages.Add(x.ErrorMessages));

            return messages;
        }

        /// <summary>
        /// Example: "COGS Adjustment - INV42" becomes "INV42". Any later occurrence of the prefix
        /// text inside the memo is removed as well.
        /// </summary>
        private string GetInvoiceNoFromManualJournalNarration(string narration)
        {
            // Removing {0} from the format leaves the literal prefix "COGS Adjustment - ".
            var invoiceNo = ManualJournalNarrationFormat.Replace("{0}", string.Empty);
            return narration.Replace(invoiceNo, string.Empty);
        }

        /// <summary>
        /// Inserts, logs, then derives success and failure placeholders carrying only the Memo.
        /// </summary>
        private List<GeneralJournal> SendToMYOB(List<GeneralJournal> myobManualJournals, out List<GeneralJournal> failedManualJournals)
        {
            List<GeneralJournal> successManualJournals = new List<GeneralJournal>();
            failedManualJournals = new List<GeneralJournal>();

            if (myobManualJournals == null || myobManualJournals.Count == 0) { return successManualJournals; }

            List<GeneralJournal> allJournals = InsertMYOBManualJournals(myobManualJournals);

            //Log
            this.Log(allJournals);

            GetSuccessAndFailedJournals(successManualJournals, failedManualJournals);

            return successManualJournals;
        }

        /// <summary>
        /// Placeholder journals hold only the Memo, which is all ExtractItemsFromList reads for
        /// journals.
        /// </summary>
        private void GetSuccessAndFailedJournals(List<GeneralJournal> successJournals, List<GeneralJournal> failedJournals)
        {
            foreach (var response in this.JournalValidations)
            {
                if (response.IsSuccess)
                {
                    successJournals.Add(new GeneralJournal() { Memo = response.Narration });
                }
                else
                {
                    failedJournals.Add(new GeneralJournal() { Memo = response.Narration });
                }
            }
        }

        /// <summary>
        /// Writes one log entry per sent journal, matching its validation entry by Memo.
        /// </summary>
        private void Log(IEnumerable<GeneralJournal> journals)
        {
            if (journals == null || journals.Count() == 0) { return; }

            LogAction logAction = LogAction.IntegrateInvoice;
            string errorMessages = string.Empty;
            string logDetails = string.Empty;

            foreach (var journal in journals)
            {
                // Journals are identified by Memo, so two journals for the same invoice number
                // share one result.
                bool isError = JournalValidations.Exists(v => v.Narration == journal.Memo && !v.IsSuccess);

                logAction = isError ? LogAction.IntegratingJournalError : LogAction.IntegratedManualJournal;
                logDetails = CreateLogDetail(journal);
                errorMessages = string.Empty;

                if (isError)
                {
                    errorMessages = GetJournalError(journal.Memo);
                }

                Log(logAction, logDetails, errorMessages);
            }
        }

        /// <summary>
        /// Called only after a failed entry with this narration exists, so FirstOrDefault has a
        /// match.
        /// </summary>
        private string GetJournalError(string narration)
        {
            string message = string.Empty;

            return this.JournalValidations.Where(x => x.Narration == narration).FirstOrDefault().ErrorMessages;
        }

        /// <summary>
        /// Sums Amount over every line whatever its IsCredit flag. A single cost of 12.50 has a
        /// debit and a credit line of 12.50 each and logs as 25.
        /// </summary>
        private string CreateLogDetail(GeneralJournal journal)
        {
            var amount = journal.Lines.Sum(d => d.Amount);

            return string.Format("Narration:{0};Date:{1};Amount:{2}",
                                    journal.Memo,
                                    journal.DateOccurred.ToString(LogTextFormat.Date),
                                    amount);
        }

        /// <summary>
        /// Builds one journal per invoice already in MYOB, dated on the invoice date and tagged
        /// with the group's category. Its lines move each detail's ex-tax purchase cost from
        /// inventory to cost of goods.
        /// </summary>
        private List<GeneralJournal> CreateMYOBManualJournals(IList<ValsaVex.Sales.Invoice> invoices)
        {
            List<GeneralJournal> myobManualJournals = new List<GeneralJournal>();

            string errorMessages = string.Empty;

            Guid jobUID = Guid.Empty;
            Guid categoryUID = Guid.Empty;

            if (this.AccountingGroup != null)
            {
                if (!string.IsNullOrEmpty(this.AccountingGroup.JobUID))
                {
                    jobUID = new Guid(this.AccountingGroup.JobUID);
                }
                else
                {
                    jobUID = Guid.Empty;
                }

                if (!string.IsNullOrEmpty(this.AccountingGroup.CategoryUID))
                {
                    categoryUID = new Guid(this.AccountingGroup.CategoryUID);
                }
                else
                {
                    categoryUID = Guid.Empty;
                }
            }

            GeneralJournal myobManualJournal = null;

            // Each invoice costs a MYOB lookup here; invoices not in MYOB get no journal.
            foreach (var invoice in invoices.Where(invoice => GetMYOBInvoiceFromInvoice(invoice) != null))
            {
                // IsTaxInclusive is false, and the lines carry a zero tax amount.
                myobManualJournal = new GeneralJournal()
                {
                    DateOccurred = invoice.DatedOn,
                    IsTaxInclusive = false,
                    Memo = GetManualJournalNarration(invoice.Number),
                    IsYearEndAdjustment = false,
                };

                if (categoryUID != Guid.Empty)
                {
                    myobManualJournal.Category = new CategoryLink { UID = categoryUID };
                }

                // Job is applied per line, as with invoice lines.
                myobManualJournal.Lines = CreateMYOBManualJournalLineItems(invoice.Details, jobUID);

                // A journal with no lines is dropped rather than sent.
                if (myobManualJournal.Lines.Count > 0)
                {
                    myobManualJournals.Add(myobManualJournal);
                }
            }
            return myobManualJournals;
        }

        /// <summary>
        /// Inserts each journal on its own with warnings treated as errors. The returned list holds
        /// every journal whose insert did not throw.
        /// </summary>
        private List<GeneralJournal> InsertMYOBManualJournals(List<GeneralJournal> myobManualJournals)
        {
            List<GeneralJournal> failedManualJournals = new List<GeneralJournal>();

            GeneralJournalService generalJnlService = new GeneralJournalService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            CurrentJournal = null;

            foreach (GeneralJournal batchJournal in myobManualJournals)
            {
                CurrentJournal = batchJournal;

                try
                {
                    generalJnlService.Insert(ServiceHelper.CurrentCompanyFile, batchJournal, ServiceHelper.CurrentCompanyFileCredentials, ErrorLevel.WarningsAsErrors);

                    OnJournalSaveComplete();

                    // Added only after a successful insert, so the list contents are the
                    // successes.
                    failedManualJournals.Add(batchJournal);
                }
                catch (Exception ex)
                {
                    OnJournalError(ex);
                }
            }

            CurrentJournal = null;
            return failedManualJournals;
        }

        /// <summary>
        /// The failure entry is keyed by the journal Memo, which Log and
        /// GetSuccessAndFailedJournals use to find it.
        /// </summary>
        private void OnJournalError(Exception ex)
        {
            StringBuilder message = new StringBuilder(string.Format("Falied to Integrate Journal : {0}", CurrentJournal.Memo + Environment.NewLine));
            message.Append(GetAPIError(ex));

            this.JournalValidations.Add(new JournalValidations()
            {
                Narration = CurrentJournal.Memo,
                ErrorMessages = message.ToString(),
                IsSuccess = false
            });
        }

        /// <summary>
        /// Records success under the Memo, which later maps back to the invoice number.
        /// </summary>
        private void OnJournalSaveComplete()
        {
            string message = string.Format("Successfully Integrated Journal : {0}", CurrentJournal.Memo);

            this.JournalValidations.Add(new JournalValidations()
            {
                Narration = CurrentJournal.Memo,
                ErrorMessages = message,
                IsSuccess = true
            });
        }

        /// <summary>
        /// For each detail whose account reference has a mapping and whose ExTaxPurchasePrice is
        /// non-zero, adds a COGS debit and an inventory credit of that cost. Each pair therefore
        /// balances on its own.
        /// </summary>
        private List<GeneralJournalLine> CreateMYOBManualJournalLineItems(IList<ValsaVex.Sales.InvoiceDetail> invoiceDetails, Guid jobUID)
        {
            List<GeneralJournalLine> myobManualJournalsLine = new List<GeneralJournalLine>();

            string xeroSaleAccountRef = null;
            string xeroAssetAccountRef = null;

            decimal assetCost = 0;

            XeroAccountMapping xeroAccountMapping = null;
            //1. Inventory - Credit
            GeneralJournalLine inventoryJournalLine = null;

            //2. COGS - Debit
            GeneralJournalLine cogsJournalLine = null;

            //TaxCodes
            TaxCode validTaxCode = TaxCodeHelper.GetTaxCodeByCode("FRE");
            // Both lines of every pair use FRE with a zero tax amount. If the company file has no
            // FRE code the lines carry no tax code.
            TaxCodeLink freTaxCodeLink = validTaxCode == null ? null :
            new TaxCodeLink()
            {
                Code = validTaxCode.Code,
                UID = validTaxCode.UID,
                URI = validTaxCode.URI
            };

            foreach (var invoiceDetail in invoiceDetails)
            {
                xeroSaleAccountRef = invoiceDetail.AccountReference;

                // Details without a mapping are skipped without an error, unlike invoice lines,
                // which throw.
                xeroAccountMapping = MappingList.GetByName(xeroSaleAccountRef);

                if (xeroAccountMapping != null)
                {

                    // Example: a cost of 12.50 gives a 12.50 debit to the Cost account and a 12.50
                    // credit to the Asset account. A negative cost keeps the same flags with
                    // negative amounts.
                    assetCost = invoiceDetail.ExTaxPurchasePrice;

                    // Zero-cost details add no lines, so an invoice made only of them yields an
                    // empty journal that is dropped.
                    if (assetCost != 0)
                    {
                        xeroAssetAccountRef = xeroAccountMapping.Asset.Key;

                        string xeroCOGSAccountCode = xeroAccountMapping.Cost.Key;

                        Account inventoryAccount = AccountsHelper.GetAccountByDisplayID(xeroAssetAccountRef);
                        Account cogsAccount = AccountsHelper.GetAccountByDisplayID(xeroCOGSAccountCode);

                        // If either account cannot be found by display ID, the detail is skipped
                        // silently.
                        if (inventoryAccount != null && cogsAccount != null)
                        {
                            // Debit side: IsCredit false on the Cost mapping's account.
                            cogsJournalLine = new GeneralJournalLine()
                            {
                                Account = new AccountLink()
                                {
                                    UID = cogsAccount.UID,
                                    DisplayID = cogsAccount.DisplayID,
                                    Name = cogsAccount.Name,
                                    URI = cogsAccount.URI
                                },
                                Amount = assetCost,
                                IsCredit = false,
                                Job = jobUID == Guid.Empty ? null : new JobLink() { UID = jobUID },
                                TaxCode = freTaxCodeLink,
                                TaxAmount = 0
                            };

                            // Credit side: IsCredit true on the Asset mapping's account, for the
                            // same amount as the debit.
                            inventoryJournalLine = new GeneralJournalLine()
                            {
                                Account = new AccountLink()
                                {
                                    UID = inventoryAccount.UID,
                                    DisplayID = inventoryAccount.DisplayID,
                                    Name = inventoryAccount.Name,
                                    URI = inventoryAccount.URI
                                },
                                Amount = assetCost,
                                IsCredit = true,
                                Job = jobUID == Guid.Empty ? null : new JobLink() { UID = jobUID },
                                TaxCode = freTaxCodeLink,
                                TaxAmount = 0
                            };

                            // The debit is added before the credit for each detail.
                            myobManualJournalsLine.Add(cogsJournalLine);
                            myobManualJournalsLine.Add(inventoryJournalLine);
                        }
                    }
                }
            }

            return myobManualJournalsLine;
        }

        /// <summary>
        /// Produces "COGS Adjustment - " followed by the invoice number, the form
        /// GetInvoiceNoFromManualJournalNarration reverses.
        /// </summary>
        private string GetManualJournalNarration(string invoiceNo)
        {
            return string.Format(ManualJournalNarrationFormat, invoiceNo);
        }
        #endregion

        #region SupplierInvoice
        /// <summary>
        /// Sends application invoices as MYOB service bills, inserting new ones and updating or
        /// re-creating those already present. Returns the inputs whose CP number appears as a
        /// success in PurchaseInvoiceValidationsList.
        /// </summary>
        public IList<ValsaVex.Sales.Invoice> IntegratePurchases(IList<ValsaVex.Sales.Invoice> invoices, out List<string> errors)
        {
            List<ValsaVex.Sales.Invoice> successInvoices = new List<ValsaVex.Sales.Invoice>();
            errors = new List<string>();

            if (invoices == null || invoices.Count == 0) { return successInvoices; }

            List<ServiceBill> myobPurchaseInvoices = new List<ServiceBill>();

            // Builds nothing when no accounting group is loaded, which leads to the generic "Could
            // not integrate" message.
            CreateMYOBPurchaseInvoices(invoices, out myobPurchaseInvoices);

            //Send to MYOB
            List<ServiceBill> failedPurchaseInvoices = null;
            List<ServiceBill> successPurchaseInvs = this.SendToMYOB(myobPurchaseInvoices, out failedPurchaseInvoices);

            // Successes are matched back by CP number, recovered from the bill's Comment when the
            // supplier number was shortened.
            successInvoices.AddRange(this.ExtractItemsFromList(successPurchaseInvs, invoices));
            errors.AddRange(GetAllPurchaseInvoiceErrorMessages());

            if (successInvoices.Count == 0 && errors.Count == 0)
            {
                errors.Add("Could not integrate the purchase/s");
            }

            return successInvoices;
        }

        /// <summary>
        /// Same as the invoice version but over PurchaseInvoiceValidationsList.
        /// </summary>
        private IList<string> GetAllPurchaseInvoiceErrorMessages()
        {
            List<string> messages = new List<string>();

            this.PurchaseInvoiceValidationsList.Where(x => x.IsSuccess == false).ToList().ForEach(x => messages.Add(x.ErrorMessages));

            return messages;
        }

        /// <summary>
        /// Inserts or updates, logs, then derives success and failure placeholders from the whole
        /// PurchaseInvoiceValidationsList.
        /// </summary>
        private List<ServiceBill> SendToMYOB(List<ServiceBill> myobPurchaseInvoices, out List<ServiceBill> failedPurchaseInvoices)
        {
            List<ServiceBill> successInvoices = new List<ServiceBill>();
            failedPurchaseInvoices = new List<ServiceBill>();

            if (myobPurchaseInvoices == null || myobPurchaseInvoices.Count == 0) { return successInvoices; }

            List<ServiceBill> allInvoices = InsertEditMYOBPurchaseInvoices(myobPurchaseInvoices);

            //Log
            this.Log(allInvoices);

            GetSuccessAndFailedPurchaseInvoices(successInvoices, failedPurchaseInvoices);

            return successInvoices;
        }

        /// <summary>
        /// Placeholders carry the CP number in Number; ExtractItemsFromList reads Number for bills.
        /// </summary>
        private void GetSuccessAndFailedPurchaseInvoices(List<ServiceBill> successInvoices, List<ServiceBill> failedInvoices)
        {
            foreach (var response in PurchaseInvoiceValidationsList)
            {
                if (response.IsSuccess)
                {
                    successInvoices.Add(new ServiceBill() { Number = response.InvoiceNumber });
                }
                else
                {
                    failedInvoices.Add(new ServiceBill() { Number = response.InvoiceNumber });
                }
            }
        }

        #region PurchaseInvoiceLog

        /// <summary>
        /// Writes one log entry per sent bill with the CP number recovered from its supplier
        /// invoice number and comment.
        /// </summary>
        private void Log(IEnumerable<ServiceBill> invoices)
        {
            if (invoices == null || invoices.Count() == 0) { return; }

            LogAction logAction = LogAction.IntegrateInvoice;
            string errorMessages = string.Empty;
            string logDetails = string.Empty;

            foreach (var invoice in invoices)
            {
                bool isError = InvoiceValidationsList.Exists(v => v.InvoiceNumber == GetCPPurchaseInvoiceNumberFromSupplierInvoiceNumber(invoice) && !v.IsSuccess);

                logAction = isError ? LogAction.IntegratingInvoiceError : LogAction.IntegratedInvoice;
                logDetails = CreateLogDetail(invoice);
                errorMessages = string.Empty;

                if (isError)
                {
                    errorMessages = GetInvoiceError(GetCPPurchaseInvoiceNumberFromSupplierInvoiceNumber(invoice));
                }

                Log(logAction, logDetails, errorMessages);
            }
        }

        /// <summary>
        /// Terms.DueDate must have a value. CreateMYOBPurchaseInvoice always sets it, falling back
        /// to the invoice date.
        /// </summary>
        private string CreateLogDetail(ServiceBill invoice)
        {
            var total = invoice.Lines.Sum(d => d.Total);
            string contactName = string.Empty;
            if (invoice.Supplier != null)
            {
                contactName = invoice.Supplier.Name;
            }

            var documentType = "Purchase Invoice";

            return string.Format("{0}#:{1};Date:{2};DueDate:{3};ContactName:{4};ExTaxTotal:{5}",
                                    documentType,
                                    GetCPPurchaseInvoiceNumberFromSupplierInvoiceNumber(invoice),
                                    invoice.Date.ToString(LogTextFormat.Date),
                                    invoice.Terms.DueDate.Value.ToString(LogTextFormat.Date),
                                    contactName,
                                    total);
        }
        #endregion

        /// <summary>
        /// Sends each bill on its own with warnings treated as errors. A non-empty UID means an
        /// existing bill, which is updated; an empty one means a new bill, which is inserted.
        /// </summary>
        private List<ServiceBill> InsertEditMYOBPurchaseInvoices(List<ServiceBill> invoiceList)
        {
            List<ServiceBill> successInvoices = new List<ServiceBill>();

            ServiceBillService invoiceService = new ServiceBillService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            CurrentPurchaseInvoice = null;

            foreach (var invoice in invoiceList)
            {
                CurrentPurchaseInvoice = invoice;

                try
                {
                    // Bills re-created for a status change in CreateMYOBPurchaseInvoices have an
                    // empty UID and go through Insert.
                    if (invoice.UID != Guid.Empty)
                    {
                        //Update
                        invoiceService.Update(ServiceHelper.CurrentCompanyFile, invoice, ServiceHelper.CurrentCompanyFileCredentials, ErrorLevel.WarningsAsErrors);
                    }
                    else
                    {
                        //Insert
                        invoiceService.Insert(ServiceHelper.CurrentCompanyFile, invoice, ServiceHelper.CurrentCompanyFileCredentials, ErrorLevel.WarningsAsErrors);
                    }

                    this.OnPurchaseInvoiceSaveComplete();

                    successInvoices.Add(invoice);
                }
                catch (Exception ex)
                {
                    OnPurchaseInvoiceError(ex);
                }
            }

            CurrentPurchaseInvoice = null;

            return successInvoices;
        }

        /// <summary>
        /// Records the failure under the CP number recovered from CurrentPurchaseInvoice, with the
        /// API detail appended.
        /// </summary>
        private void OnPurchaseInvoiceError(Exception ex)
        {
            StringBuilder message = new StringBuilder(string.Format("Falied to Integrate {0}", GetCPPurchaseInvoiceNumberFromSupplierInvoiceNumber(this.CurrentPurchaseInvoice) + Environment.NewLine));
            message.Append(GetAPIError(ex));

            this.PurchaseInvoiceValidationsList.Add(new PurchaseInvoiceValidations()
            {
                InvoiceNumber = GetCPPurchaseInvoiceNumberFromSupplierInvoiceNumber(this.CurrentPurchaseInvoice),
                ErrorMessages = message.ToString(),
                IsSuccess = false
            });
        }

        private void OnPurchaseInvoiceSaveComplete()
        {
            string message = string.Format("Successfully Integrated {0}", GetCPPurchaseInvoiceNumberFromSupplierInvoiceNumber(this.CurrentPurchaseInvoice));

            this.PurchaseInvoiceValidationsList.Add(new PurchaseInvoiceValidations()
            {
                InvoiceNumber = GetCPPurchaseInvoiceNumberFromSupplierInvoiceNumber(this.CurrentPurchaseInvoice),
                ErrorMessages = message,
                IsSuccess = true
            });
        }

        /// <summary>
        /// Splits the input into bills not yet in MYOB, which are created, and existing ones. An
        /// existing bill is rebuilt in place, unless the application total is negative and MYOB's
        /// bill is not a debit; then a fresh debit bill is built instead.
        /// </summary>
        private void CreateMYOBPurchaseInvoices(IList<ValsaVex.Sales.Invoice> invoices, out List<ServiceBill> myobPurchaseInvoices)
        {
            ServiceBill myobPurchaseInvoice = null;
            myobPurchaseInvoices = new List<ServiceBill>();

            Guid jobUID = Guid.Empty;
            Guid categoryUID = Guid.Empty;

            if (this.AccountingGroup != null)
            {
                if (!string.IsNullOrEmpty(this.AccountingGroup.JobUID))
                {
                    jobUID = new Guid(this.AccountingGroup.JobUID);
                }
                else
                {
                    jobUID = Guid.Empty;
                }

                if (!string.IsNullOrEmpty(this.AccountingGroup.CategoryUID))
                {
                    categoryUID = new Guid(this.AccountingGroup.CategoryUID);
                }
                else
                {
                    categoryUID = Guid.Empty;
                }

                // Each distinct number costs up to two MYOB lookups in
                // GetMYOBPurchaseFromCPInvoiceNumber.
                List<string> duplicatedInvoiceNumbers = GetDuplicatePurchaseInvoices(invoices.Select(i => i.Number).Distinct().ToList());

                var newinvoices = invoices.ToList().Where(i => !(duplicatedInvoiceNumbers.Contains(i.Number)));
                var dupInvoices = invoices.ToList().Where(i => duplicatedInvoiceNumbers.Contains(i.Number));

                foreach (var invoice in newinvoices)
                {
                    myobPurchaseInvoice = null;

                    myobPurchaseInvoice = CreateMYOBPurchaseInvoice(invoice, jobUID, categoryUID);

                    if (myobPurchaseInvoice != null)
                    {
                        myobPurchaseInvoices.Add(myobPurchaseInvoice);
                    }
                }

                foreach (var invoice in dupInvoices)
                {
                    // Found again by the same lookups used for the duplicate test; a null result
                    // skips the invoice.
                    myobPurchaseInvoice = GetMYOBPurchaseFromCPInvoiceNumber(invoice.Number);

                    if (myobPurchaseInvoice != null && myobPurchaseInvoice.UID != Guid.Empty && !String.IsNullOrEmpty(myobPurchaseInvoice.Number))
                    {
                        var cpMYOBStatus = myobPurchaseInvoice.Status;
                        var cpStatus = invoice.Total < 0 ? PurchaseStatus.Debit : PurchaseStatus.Open;

                        // Example: the application total is -30 and the MYOB bill is Open, so a
                        // new bill with an empty UID is built and inserted, and the existing Open
                        // bill stays as it was.
                        if (cpStatus == PurchaseStatus.Debit && cpMYOBStatus != cpStatus)
                        {
                            myobPurchaseInvoice = CreateMYOBPurchaseInvoice(invoice, jobUID, categoryUID);
                        }
                        else
                        {
                            // Every other case, including a positive total against a Debit bill,
                            // updates the existing bill; UpdateMYOBPurchaseInvoice then resets its
                            // status from the new line total.
                            myobPurchaseInvoice = this.UpdateMYOBPurchaseInvoice(invoice, myobPurchaseInvoice, jobUID);
                        }

                        if (myobPurchaseInvoice != null)
                        {
                            myobPurchaseInvoices.Add(myobPurchaseInvoice);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new tax-inclusive bill for the contact's supplier, posting lines to asset or
        /// freight expense accounts. Zero-priced details are left out.
        /// </summary>
        private ServiceBill CreateMYOBPurchaseInvoice(ValsaVex.Sales.Invoice invoice, Guid jobUID, Guid categoryUID)
        {

            Supplier supplier = null;
            SupplierLink supplierLink = null;

            // Creating Supplier
            supplier = CreateMYOBSupplierFromContact(invoice.Contact.Name);
            // The supplier is found or created in MYOB before the bill is built; an empty contact
            // name throws ArgumentException.
            supplierLink = GetMYOBSupplierLinkFromMYOBSupplier(supplier);

            // FreightTaxCode is read from the supplier's BuyingDetails. Suppliers created here
            // always have it, but an existing supplier without BuyingDetails would throw.
            ServiceBill myobPurchaseInvoice = new ServiceBill()
            {
                SupplierInvoiceNumber = invoice.Number,
                Date = invoice.DatedOn,
                Supplier = supplierLink,
                TotalAmount = invoice.Total,
                BalanceDueAmount = invoice.Total - invoice.TotalPayment,
                Status = invoice.Total < 0 ? PurchaseStatus.Debit : PurchaseStatus.Open,
                Terms = new InvoiceTerms
                {
                    DueDate = invoice.DueDate == null ? invoice.DatedOn : invoice.DueDate,
                },
                FreightTaxCode = supplier.BuyingDetails.FreightTaxCode,
                IsTaxInclusive = true, //All Purchases are TaxInclusive
            };

            // TempNotes fill the Comment, but a supplier number longer than twenty characters
            // replaces it in SetFormattedPurchaseSupplierInvoiceNumber.
            if (!string.IsNullOrEmpty(invoice.TempNotes))
            {
                myobPurchaseInvoice.Comment = invoice.TempNotes;
            }

            if (categoryUID != Guid.Empty)
            {
                myobPurchaseInvoice.Category = new CategoryLink { UID = categoryUID };
            }

            List<ServiceBillLine> myobItemLines = new List<ServiceBillLine>();

            foreach (var detail in invoice.Details)
            {
                // A zero unit price adds no line, so lines that do not move money are left out.
                if (detail.UnitPrice == 0) { continue; }
                ServiceBillLine myobItem = CreateMYOBPurchaseLineItem(detail, jobUID);

                myobItemLines.Add(myobItem);
            }

            myobPurchaseInvoice.Lines = myobItemLines;

            // The number and comment are set last because the formatting reads the bill date set
            // above.
            SetFormattedPurchaseSupplierInvoiceNumber(myobPurchaseInvoice, invoice);

            return myobPurchaseInvoice;
        }

        /// <summary>
        /// Replaces the lines of an existing bill and recomputes its status from the new line
        /// total, keeping its UID so the send is an Update.
        /// </summary>
        private ServiceBill UpdateMYOBPurchaseInvoice(ValsaVex.Sales.Invoice invoice, ServiceBill myobPurchaseInvoice, Guid jobUID)
        {
            List<ServiceBillLine> myobItemLines = new List<ServiceBillLine>();

            foreach (var detail in invoice.Details)
            {
                if (detail.UnitPrice == 0) { continue; }
                ServiceBillLine myobItem = CreateMYOBPurchaseLineItem(detail, jobUID);

                myobItemLines.Add(myobItem);
            }

            myobPurchaseInvoice.Lines = myobItemLines;

            // Example: lines of 20 and -50 sum to -30, so the bill becomes Debit; a sum of 0 stays
            // Open.
            var cpTotal = myobPurchaseInvoice.Lines.Sum(x => x.Total);
            myobPurchaseInvoice.Status = cpTotal < 0 ? PurchaseStatus.Debit : PurchaseStatus.Open;

            SetFormattedPurchaseSupplierInvoiceNumber(myobPurchaseInvoice, invoice);

            return myobPurchaseInvoice;
        }

        /// <summary>
        /// Restores the full CP number, then shortens it when it is over twenty characters. The
        /// original goes into the Comment as "CP Invoice Number : X".
        /// </summary>
        private void SetFormattedPurchaseSupplierInvoiceNumber(ServiceBill myobInvoice, ValsaVex.Sales.Invoice invoice)
        {
            myobInvoice.SupplierInvoiceNumber = invoice.Number;

            if (myobInvoice.SupplierInvoiceNumber.Length > 20)
            {
                myobInvoice.Comment = String.Format("CP Invoice Number : {0}", myobInvoice.SupplierInvoiceNumber);
                // Example: branch code "B1" gives "PUB1" followed by the bill date in yyMMdd.
                myobInvoice.SupplierInvoiceNumber = string.Format(SupplierInvoiceFormat_MYOB, invoice.Branch.Code, myobInvoice.Date.ToString(DateFormat));
            }
        }

        /// <summary>
        /// Reverses SetFormattedPurchaseSupplierInvoiceNumber: when the supplier number contains
        /// "PU" and there is a comment, the text after the first colon is the CP number.
        /// </summary>
        private string GetCPPurchaseInvoiceNumberFromSupplierInvoiceNumber(ServiceBill myobInvoice)
        {
            string cpInvoiceNumber = myobInvoice.SupplierInvoiceNumber;

            // Any supplier number containing "PU" takes this path, including ones that were never
            // shortened, as long as a comment exists.
            if (myobInvoice.SupplierInvoiceNumber.Contains(PurchaseInvoiceNumberPrefix_MYOB) && !string.IsNullOrEmpty(myobInvoice.Comment))
            {
                string[] cpArray = myobInvoice.Comment.Split(':');

                if (cpArray != null && cpArray.Length > 1 && cpArray[1] != null)
                {
                    cpInvoiceNumber = cpArray[1].Trim();
                }
            }

            return cpInvoiceNumber;
        }

        /// <summary>
        /// Builds one bill line. Freight references post to the mapping's Cost account and every
        /// other reference to its Asset account; the line takes that account's tax code.
        /// </summary>
        private ServiceBillLine CreateMYOBPurchaseLineItem(ValsaVex.Sales.InvoiceDetail detail, Guid jobUID)
        {
            Account account = null;

            XeroAccountMapping mapping = MappingList.GetByName(detail.AccountReference);

            if (mapping != null)
            {
                // Compared after trimming both sides. When no freight reference is configured,
                // only a mapping whose name is blank counts as freight.
                if (mapping.Name.Trim() == FreightACRefName.Trim())
                {
                    account = AccountsHelper.GetAccountByDisplayID(mapping.Cost.Key);
                }
                else
                {
                    account = AccountsHelper.GetAccountByDisplayID(mapping.Asset.Key);
                }
            }

            //EXPANSE account for freights
            //ASSET account for Normal products

            account.ThrowIfNull<Exception>("Missing Account Reference for " + detail.AccountReference);

            // The item is cast to ProductStock, as on sales lines, and any other type throws
            // InvalidCastException.
            var productName = ((Inventory.ProductStock)detail.Item).Product.Name;

            var line = new ServiceBillLine
            {
                Type = InvoiceLineType.Transaction,
                Description = productName,
                Total = detail.UnitPrice,
                Account = new AccountLink
                {
                    UID = account.UID,
                    URI = account.URI,
                    DisplayID = account.DisplayID,
                    Name = account.Name
                },
                TaxCode = account.TaxCode
            };

            if (jobUID != Guid.Empty)
            {
                line.Job = new JobLink { UID = jobUID };
            }

            return line;
        }

        /// <summary>
        /// Uses the application supplier with this exact name when there is one; otherwise it falls
        /// back to a shared default supplier in MYOB.
        /// </summary>
        private Supplier CreateMYOBSupplierFromContact(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            // The cast assumes the contact list returns a Supplier for this name.
            var supplier = (ValsaVex.CardFile.Supplier)ContactList.GetSupplierContactByName(name);

            if (supplier != null)
            {
                return ConvertToMYOBCardLinkFromSupplier(supplier);
            }
            else
            {
                return CreateMYOBDefaultSupplierLink(name);
            }
        }

        /// <summary>
        /// Works like CreateMYOBDefaultCardLink for customers: one MYOB supplier per "DEF-" display
        /// ID, created with tax codes if absent.
        /// </summary>
        private Supplier CreateMYOBDefaultSupplierLink(string name)
        {
            // Spaces are removed and the result cut to fifteen characters, so long names that
            // agree in their first eleven non-space characters map to one supplier.
            string defaultDisplayID = string.Format("DEF-{0}", name).Replace(" ", "").Trim();
            defaultDisplayID = defaultDisplayID.Substring(0, Math.Min(defaultDisplayID.Length, 15));

            var existingSupplier = SupplierHelper.GetSupplierByDisplayID(defaultDisplayID);

            if (existingSupplier == null)
            {
                var newDefaultSupplier = new Supplier()
                {
                    CompanyName = name,
                    FirstName = string.Empty,
                    LastName = string.Empty,
                    IsIndividual = false,
                    DisplayID = defaultDisplayID,
                    IsActive = true,
                };

                existingSupplier = newDefaultSupplier;

                SetMYOBTaxCodesForSupplier(existingSupplier);

                existingSupplier = SupplierHelper.InsertSupplier(existingSupplier);
            }

            return existingSupplier;
        }

        /// <summary>
        /// Returns the full MYOB supplier rather than a link, because the caller also reads its
        /// BuyingDetails.
        /// </summary>
        private Supplier ConvertToMYOBCardLinkFromSupplier(ValsaVex.CardFile.Supplier supplier)
        {
            var MYOBSupplier = GetMYOBSupplierFormContact(supplier);

            return MYOBSupplier;
        }

        /// <summary>
        /// Individuals are named by FirstName only, since suppliers created here store the whole
        /// contact name there.
        /// </summary>
        private static SupplierLink GetMYOBSupplierLinkFromMYOBSupplier(Supplier myobSupplier)
        {
            if (myobSupplier != null)
            {
                return new SupplierLink()
                {
                    URI = myobSupplier.URI,
                    UID = myobSupplier.UID,
                    DisplayID = myobSupplier.DisplayID,
                    Name = myobSupplier.IsIndividual ? myobSupplier.FirstName : myobSupplier.CompanyName
                };
            }

            return null;
        }

        /// <summary>
        /// Finds the MYOB supplier by display ID "CPSUPP" plus the application Id, then by company
        /// name, then by a two-word contact name split into first and last; when none matches it
        /// inserts a new card. A card found by name is re-keyed to the display ID and saved.
        /// </summary>
        private Supplier GetMYOBSupplierFormContact(ValsaVex.CardFile.Supplier supplier)
        {
            Supplier existingSupplier = null;

            string name = supplier.Name;

            // An empty supplier Name marks an individual, whose whole ContactName then goes into
            // FirstName on a new card.
            bool isindividual = string.IsNullOrEmpty(name);

            // Example: supplier Id 7 gives "CPSUPP7".
            string displayID = string.Format(ContactNumberFormat.Supplier, supplier.Id);

            //Get by display id
            existingSupplier = SupplierHelper.GetSupplierByDisplayID(displayID);

            if (existingSupplier == null)
            {
                existingSupplier = SupplierHelper.GetSupplierByCompanyName(name);

                if (existingSupplier == null)
                {
                    //Try getting by individual name
                    string[] names = string.IsNullOrEmpty(supplier.ContactName) ? null : supplier.ContactName.Split(' ');
                    // Only a contact name of exactly two space-separated words is searched by full
                    // name; "Ann Lee" is searched, "Ann Marie Lee" is not.
                    if (names != null && names.Count() == 2)
                    {
                        //GetbyFullname
                         existingSupplier = SupplierHelper.GetSupplierByFullName(names[0], names[1]);
                    }

                    if (existingSupplier == null)
                    {
                        var newSupplier = new Supplier()
                        {
                            CompanyName = isindividual ? string.Empty : name,
                            FirstName = isindividual ? supplier.ContactName : string.Empty,
                            IsIndividual = isindividual,
                            DisplayID = displayID,
                            IsActive = true,
                            Addresses = CreateMYOBAddresses(supplier),
                        };

                        existingSupplier = newSupplier;

                        SetMYOBTaxCodesForSupplier(existingSupplier);

                        existingSupplier = SupplierHelper.InsertSupplier(existingSupplier);

                        return existingSupplier;
                    }
                }

                // A card matched by name takes this supplier's display ID and is updated in MYOB,
                // so the next lookup succeeds on the first step.
                existingSupplier.DisplayID = displayID;

                SupplierHelper.UpdateSupplier(existingSupplier);
            }
            return existingSupplier;
        }

        /// <summary>
        /// Same rule as SetMYOBTaxCodes, applied to BuyingDetails: FRE for a supplier whose first
        /// address is in another country, GST otherwise.
        /// </summary>
        private void SetMYOBTaxCodesForSupplier(Supplier supplier)
        {
            string strTaxCode = string.Empty;

            if (IsOverSeasSupplier(supplier))
            {
                strTaxCode = "FRE";
            }
            else
            {
                strTaxCode = "GST";
            }

            TaxCode gstTaxCode = TaxCodeHelper.GetTaxCodeByCode(strTaxCode);

            TaxCodeLink gstTaxCodeLink = new TaxCodeLink()
            {
                UID = gstTaxCode.UID,
                URI = gstTaxCode.URI,
                Code = gstTaxCode.Code
            };

            supplier.BuyingDetails = new SupplierBuyingDetails()
            {
                TaxCode = gstTaxCodeLink,
                FreightTaxCode = gstTaxCodeLink
            };
        }

        /// <summary>
        /// Compares the supplier's first address country with the company's first address country,
        /// ignoring case and surrounding spaces; a blank country on either side counts as domestic.
        /// </summary>
        private bool IsOverSeasSupplier(Supplier supplier)
        {
            if (supplier == null) { return false; }

            List<Address> addresses = null;

            if (supplier.Addresses != null)
            {
                addresses = supplier.Addresses.ToList();
            }

            if (addresses == null || addresses.Count <= 0 || string.IsNullOrWhiteSpace(addresses[0].Country))
            {
                return false;
            }

            if (CurrentCompany == null || CurrentCompany.Addresses.Count <= 0 || string.IsNullOrWhiteSpace(CurrentCompany.Addresses[0].Country))
            {
                return false;
            }

            string customerCountry = addresses[0].Country.Trim().ToLower();
            string companyCountry = CurrentCompany.Addresses[0].Country.Trim().ToLower();

            return customerCountry != companyCountry;
        }

        /// <summary>
        /// Copies supplier addresses as locations 1, 2 and so on. The first three phone entries and
        /// the email go on the first address.
        /// </summary>
        private List<Address> CreateMYOBAddresses(ValsaVex.CardFile.Supplier supplier)
        {
            List<Address> addresses = new List<Address>();
            int i = 1;

            foreach (var sAddress in supplier.Addresses)
            {
                var address = CreateMYOBAddress(sAddress, i);
                addresses.Add(address);
                i++;
            }

            if (addresses.Count > 0)
            {
                // Each phone slot is filled only if that entry and its Number exist; otherwise it
                // is set to an empty string.
                addresses[0].Phone1 = supplier.Phones.Count > 0 && supplier.Phones[0] != null && supplier.Phones[0].Number != null ? supplier.Phones[0].Number.ToString() : string.Empty;
                addresses[0].Phone2 = supplier.Phones.Count > 1 && supplier.Phones[1] != null && supplier.Phones[1].Number != null ? supplier.Phones[1].Number.ToString() : string.Empty;
                addresses[0].Phone3 = supplier.Phones.Count > 2 && supplier.Phones[2] != null && supplier.Phones[2].Number != null ? supplier.Phones[2].Number.ToString() : string.Empty;
                addresses[0].Email = supplier.EmailAddress;
            }

            return addresses;
        }

        /// <summary>
        /// Returns the input numbers that already have a MYOB bill, by number or by supplier
        /// invoice number, costing up to two lookups each.
        /// </summary>
        public List<string> GetDuplicatePurchaseInvoices(List<string> selectedPurchaseInvoices)
        {
            List<string> duplicatedInvoices = new List<string>();

            foreach (var invNo in selectedPurchaseInvoices)
            {
                var existingInvoice = GetMYOBPurchaseFromCPInvoiceNumber(invNo);

                if (existingInvoice != null && existingInvoice.UID != Guid.Empty)
                {
                    duplicatedInvoices.Add(invNo);
                }
            }

            return duplicatedInvoices;
        }

        /// <summary>
        /// Tries the bill Number with the eight-character comment rule, then the
        /// SupplierInvoiceNumber with the twenty-character rule. Returns the first match with a
        /// UID, otherwise whatever the second lookup returned.
        /// </summary>
        private ServiceBill GetMYOBPurchaseFromCPInvoiceNumber(string purchaseNumber)
        {
            // Numbers over eight characters are searched with the "CP Invoice Number : X" comment,
            // shorter ones with an empty comment.
            string cpPurchaseInvoiceComment = GetMYOBPurchaseInvoiceComment(purchaseNumber);

            var existingInvoice = PurchaseInvoiceHelper.GetPurchaseInvoiceByNumberAndComment(purchaseNumber, cpPurchaseInvoiceComment);

            if (existingInvoice != null && existingInvoice.UID != Guid.Empty)
            {
                return existingInvoice;
            }

            // Numbers over twenty characters are the ones
            // SetFormattedPurchaseSupplierInvoiceNumber moves into the Comment.
            string cpPurchaseSupplierInvoiceComment = GetMYOBPurchaseInvoiceCommentForSupplierInvoice(purchaseNumber);

            existingInvoice = PurchaseInvoiceHelper.GetPurchaseInvoiceBySupplierInvoiceNumberAndComment(purchaseNumber, cpPurchaseSupplierInvoiceComment);

            return existingInvoice;
        }

        /// <summary>
        /// Non-empty only for numbers longer than twenty characters, matching the shortening rule
        /// for supplier invoice numbers.
        /// </summary>
        private string GetMYOBPurchaseInvoiceCommentForSupplierInvoice(string purchaseNumber)
        {
            string newInvoiceComment = string.Empty;

            if (purchaseNumber.Length > 20)
            {
                newInvoiceComment = String.Format("CP Invoice Number : {0}", purchaseNumber);
            }

            return newInvoiceComment;
        }


        /// <summary>
        /// Non-empty only for numbers longer than eight characters, the same threshold the sales
        /// number rules use.
        /// </summary>
        private string GetMYOBPurchaseInvoiceComment(string purchaseNumber)
        {
            string newInvoiceComment = string.Empty;

            if (purchaseNumber.Length > 8)
            {
                newInvoiceComment = String.Format("CP Invoice Number : {0}", purchaseNumber);
            }

            return newInvoiceComment;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Maps MYOB result placeholders back to application invoices by a trimmed number key.
        /// Invoices, journals and bills return the matching input object; payments return a new
        /// invoice holding only the payments that match the result.
        /// </summary>
        private List<ValsaVex.Sales.Invoice> ExtractItemsFromList<TMYOBModel>(IEnumerable<TMYOBModel> items, IList<ValsaVex.Sales.Invoice> list) where TMYOBModel : MYOB.AccountRight.SDK.Contracts.Version2.BaseEntity
        {
            List<ValsaVex.Sales.Invoice> filteredList = new List<ValsaVex.Sales.Invoice>();

            if (items == null || items.Count() == 0) { return filteredList; }
            if (list == null || list.Count == 0) { return filteredList; }

            // The input list must not hold two invoices with the same trimmed number, or
            // ToDictionary throws ArgumentException.
            Dictionary<string, ValsaVex.Sales.Invoice> listDictionary = list.ToDictionary(d => d.Number.Trim(), d => d);

            string numberKey = string.Empty;

            foreach (var item in items)
            {
                numberKey = string.Empty;

                // The type tests run in order, and any other entity type is skipped.
                if (item is MYOB.AccountRight.SDK.Contracts.Version2.Sale.ServiceInvoice)
                {
                    numberKey = ((item as MYOB.AccountRight.SDK.Contracts.Version2.Sale.ServiceInvoice)).Number.Trim();
                }
                else if (item is MYOB.AccountRight.SDK.Contracts.Version2.Sale.CustomerPayment)
                {
                    // Payments use the CP invoice number on their first line, as set in
                    // GetSuccessAndFailedPayments.
                    numberKey = ((item as MYOB.AccountRight.SDK.Contracts.Version2.Sale.CustomerPayment)).Invoices.FirstOrDefault().Number.Trim();
                }
                else if (item is MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.GeneralJournal)
                {
                    MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.GeneralJournal journal = item as MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger.GeneralJournal;
                    // Journals carry the invoice number only inside the Memo, which is stripped
                    // back here.
                    numberKey = GetInvoiceNoFromManualJournalNarration(journal.Memo).Trim();
                }
                else if (item is MYOB.AccountRight.SDK.Contracts.Version2.Purchase.ServiceBill)
                {
                    numberKey = ((item as MYOB.AccountRight.SDK.Contracts.Version2.Purchase.ServiceBill)).Number.Trim();
                }
                else
                {
                    continue;
                }

                // Results whose number is not in the input list, such as successes from an earlier
                // call on this instance, are dropped.
                if (listDictionary.ContainsKey(numberKey))
                {
                    ValsaVex.Sales.Invoice newInvoice = null;

                    // A payment result returns a new invoice instead of the input object, so only
                    // the payments that were sent appear in the result.
                    if (item is MYOB.AccountRight.SDK.Contracts.Version2.Sale.CustomerPayment)
                    {
                        MYOB.AccountRight.SDK.Contracts.Version2.Sale.CustomerPayment payment = item as MYOB.AccountRight.SDK.Contracts.Version2.Sale.CustomerPayment;
                        newInvoice = new ValsaVex.Sales.Invoice() { Number = payment.Invoices.FirstOrDefault().Number };

                        foreach (var invPayment in listDictionary[numberKey].Payments)
                        {
                            // Matches by short date and absolute amount. Example: an application
                            // payment of -50 on the same day as a MYOB receipt of 50 matches, and
                            // two identical payments on one day both match each result.
                            if (invPayment.Date.ToShortDateString() == payment.Date.ToShortDateString() && Math.Abs(invPayment.Amount) == Math.Abs(payment.AmountReceived))
                            {
                                newInvoice.Payments.Add(invPayment);
                            }
                        }
                    }
                    else
                    {
                        // Non-payment results return the input invoice object itself, so repeated
                        // results give the same reference.
                        newInvoice = listDictionary[numberKey];
                    }

                    filteredList.Add(newInvoice);
                }
            }

            return filteredList;
        }

        /// <summary>
        /// Returns the exception message and a blank line, then, when a response exists, the line
        /// "HTML..." followed by the whole response body read as UTF-8.
        /// </summary>
        private string FormatMessage(WebException webEx)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(webEx.Message);
            sb.AppendLine();

            WebResponse resp = webEx.Response;
            // Errors without a response, such as connection failures, return the message alone.
            if (resp == null) { return sb.ToString(); }
            Stream respStream = resp.GetResponseStream();
            Encoding ec = System.Text.Encoding.GetEncoding("utf-8");

            StreamReader reader = new StreamReader(respStream, ec);

            // Reads up to 256 characters at a time until the stream is exhausted.
            char[] output = new char[257];
            int len = reader.Read(output, 0, 256);

            sb.AppendLine("HTML...");

            while (len > 0)
            {
                string s = new string(output, 0, len);
                sb.Append(s);
                len = reader.Read(output, 0, 256);
            }

            sb.Append("");
            // Closing the reader and response releases the connection; this only happens when
            // reading did not throw.
            reader.Close();
            resp.Close();

            return sb.ToString();
        }

        /// <summary>
        /// Maps one application address to MYOB, with Line1 as Street and Suburb as City; other
        /// address lines are not copied.
        /// </summary>
        private Address CreateMYOBAddress(ValsaVex.CardFile.Address address, int location)
        {
            return new Address()
            {
                Location = location,
                Street = address.Line1,
                City = address.Suburb,
                State = address.State,
                PostCode = address.PostalCode,
                Country = address.Country
            };
        }

        /// <summary>
        /// Turns an SDK or web exception into message text, choosing by the exception's runtime
        /// type name rather than its type.
        /// </summary>
        private string GetAPIError(Exception ex)
        {
            string message = string.Empty;
            // Matching on the simple type name means a subclass with another name falls to the
            // default case and uses only Message.
            switch (ex.GetType().Name)
            {
                case "WebException":
                    message = FormatMessage(ex as WebException);
                    break;

                case "ApiCommunicationException":
                    // Communication errors often wrap a WebException, whose response body carries
                    // the server's detail.
                    message = ex.InnerException is WebException ? FormatMessage((ex.InnerException as WebException)) : ex.Message;
                    break;

                case "ApiOperationException":
                    message = ((ApiOperationException)ex).Message;
                    break;

                default:
                    message = ex.Message;
                    break;
            }

            return message;
        }
        #endregion
    }
}
