/*
 * Creates, updates, searches, pages and deletes customer and supplier records through one shared
 * CpContext, and writes an audit or log entry for each change. Every constructor ends in
 * InitManagers, which builds the CustomerDataManager, the LogDataManager and a lazy
 * MaintenanceDataManager, then passes the data manager's context to the Auditor so data rows and
 * audit rows go through the same context. Most write methods stage changes on that context, call
 * SubmitChanges, log, and only then complete their TransactionScope, so a failure in any step
 * rolls back the whole unit. A supplier rename is carried into other tables by name through direct
 * SQL updates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Transactions;
using ValsaVex.CardFile.Data;
using ValsaVex.Db;
using ValsaVex.LogActivities;
using ValsaVex.Reports;
using ValsaVex.Sales;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;
using ValsaVex.Tool.PageHelper;
using ValsaVex.Maintenance;
using ValsaVex.LogError;
using ValsaVex.Inventory.Data;
using ValsaVex.Inventory;

namespace ValsaVex.CardFile
{
    /// <summary>
    /// Constructors forward the caller's identity to BusinessManager and then build this class's
    /// own data managers through one of the two InitManagers overloads.
    /// </summary>
    public class CustomerRelationManager : BusinessManager
    {
        #region Class Constructor

        /// <summary>
        /// Raw identity values, filled only by the four-string constructor and only when its
        /// username is non-blank; the properties below trim them and supply defaults.
        /// </summary>
        protected string username;
        protected string branchcode;
        protected string screenname;
        protected string superuserid;
        /// <summary>
        /// Owns the CpContext that every query, insert and SubmitChanges in this class goes
        /// through; ShareClientContext can swap that context.
        /// </summary>
        private CustomerDataManager dataManager;
        /// <summary>
        /// Used by the delete methods to write a delete summary row and a log entry next to the
        /// removed record.
        /// </summary>
        private LogDataManager logdatamanager;
        /// <summary>
        /// Replaced with a new instance holding the error details each time AddSupplier or
        /// UpdateSupplier catches an exception, just before AddError is called.
        /// </summary>
        private ErrorLogDataManager errorlogdatamanager;
        /// <summary>
        /// Built on first use through the MaintenanceDataManager property, which also hands it this
        /// class's context at that moment.
        /// </summary>
        private System.Lazy<MaintenanceDataManager> maintenanceDataManager;
        
        /// <summary>
        /// Falls back to "Api" when no username was stored, so log entries always name an actor; a
        /// stored "  ops " comes back as "ops".
        /// </summary>
        internal string UserName
        {
            get
            {
                return string.IsNullOrWhiteSpace(username) ? "Api" : username.Trim();
            }
        }

        /// <summary>
        /// Returns an empty string rather than null, so log builders can take it as is.
        /// </summary>
        internal string BranchCode
        {
            get { return string.IsNullOrWhiteSpace(branchcode) ? "" : branchcode.Trim(); }
        }

        internal string ScreenName
        {
            get { return string.IsNullOrWhiteSpace(screenname) ? "" : screenname.Trim(); }
        }

        /// <summary>
        /// Returned as stored: not trimmed, and null unless the four-string constructor set it.
        /// </summary>
        internal string SuperUserid
        {
            get { return superuserid; }
        }

        /// <summary>
        /// Builds the managers with no identity, so UserName reports "Api" and the other identity
        /// properties are empty.
        /// </summary>
        public CustomerRelationManager()
        {
            InitManagers();
        }

        /// <summary>
        /// The user's name is used only to create the lazy maintenance manager; the identity fields
        /// read by UserName and the others stay unset.
        /// </summary>
        public CustomerRelationManager(User user)
            : base(user)
        {
            InitManagers(user);
        }
        public CustomerRelationManager(string username)
        {
            InitManagers();
        }

        /// <summary>
        /// The only constructor that fills the identity fields read by UserName, BranchCode,
        /// ScreenName and SuperUserid.
        /// </summary>
        public CustomerRelationManager(string username, string branchcode, string screenname, string superuserid)
            : base(username, branchcode, screenname, superuserid)
        {
            InitManagers(username, branchcode, screenname, superuserid);
        }

        public CustomerRelationManager(User user, string screenName)
            : base(user, screenName)
        {
            InitManagers(user, screenName);
        }

        /// <summary>
        /// Gives the same MaintenanceDataManager instance on every call; on the first call it
        /// points that instance at this class's context before returning it, so queries made
        /// through it (as in DeleteSuppliers) use the same context as the other data changes.
        /// </summary>
        public MaintenanceDataManager MaintenanceDataManager
        {
            get
            {
                // Reading Value inside this check is what creates the instance, so the context is
                // assigned exactly once, before the first caller sees it.
                if (!maintenanceDataManager.IsValueCreated) { maintenanceDataManager.Value.ClientContext = dataManager.ClientContext; }
                return maintenanceDataManager.Value;
            }
        }
        #endregion
        #region Methods

        #region Share ClientContext

        /// <summary>
        /// Sets the context on the data manager and on the Auditor together so that record writes
        /// and audit rows share one context; the maintenance manager takes dataManager's context
        /// only when it is first accessed.
        /// </summary>
        public override void ShareClientContext(CpContext clientContext)
        {
            dataManager.ClientContext = clientContext;
            Auditor.ClientContext = clientContext;
        }

        #endregion

        #region Customers

        #region Add
        /// <summary>
        /// Splits the DTOs by Code: zero means a new customer, any other value names a code to
        /// update. Codes found in the database are updated in place; codes not found are inserted
        /// as new customers along with the zero-code DTOs. Each row is submitted and audited on its
        /// own, so one failing row does not stop the rest. Returns the customers that went through
        /// the update and insert loops, as described at each catch.
        /// </summary>
        public IList<ValsaVex.CardFile.Data.Customers> AddCustomerList(List<CustomerDTOs> _customerobject)
        {

            List<ValsaVex.CardFile.Data.Customers> vcustomerlist = new List<ValsaVex.CardFile.Data.Customers>();
            List<ValsaVex.CardFile.Data.Customers> vnewcustomerlist = new List<ValsaVex.CardFile.Data.Customers>();
            IList<ValsaVex.CardFile.Data.Customers> getexistingcustcode;

            List<CustomerDTOs> _newCustomers = new List<CustomerDTOs>();
            // ToList always returns a list, possibly empty, so this and the next list are never
            // null.
            _newCustomers = _customerobject.Where(r => r.Code == 0).ToList();

            List<CustomerDTOs> _existingCustomers = new List<CustomerDTOs>();
            _existingCustomers = _customerobject.Where(r => r.Code != 0).ToList();

            if (_existingCustomers != null)
            {
                // All non-zero codes are fetched in one call; GetExistingCustomer returns an empty
                // list instead of null, so the Count checks below need no null test.
                List<int> chkid = _existingCustomers.Select(r => r.Code).ToList();
                getexistingcustcode = GetExistingCustomer(chkid);

                // A DTO whose non-zero code was not found in the database is built into a new
                // customer; its code is not copied, so the record is not saved under the DTO's
                // code.
                foreach (CustomerDTOs chkiditem in _existingCustomers)
                {                   
                    if (getexistingcustcode.Count > 0)
                    {
                        if (!getexistingcustcode.Any(y => y.Code == chkiditem.Code))
                        {
                            ValsaVex.CardFile.Data.Customers Customer = new ValsaVex.CardFile.Data.Customers();
                            Customer.Name = chkiditem.FirstName;
                            Customer.Surname = chkiditem.LastName;
                            Customer.Inactive = chkiditem.Inactive;
                            Customer.CoName = chkiditem.CoName;                            
                            Customer.OnAccount = chkiditem.OnAccount;
                            Customer.Add = chkiditem.Add;
                            Customer.Add1 = chkiditem.Add1;
                            Customer.Add2 = chkiditem.Add2;
                            Customer.Sub = chkiditem.Suburb;
                            Customer.PCode = chkiditem.PCode;
                            Customer.State = chkiditem.State;
                            Customer.Country = chkiditem.Country;
                            Customer.CustMob = chkiditem.CustMob;
                            Customer.PhHome = chkiditem.PhHome;
                            Customer.PhWork = chkiditem.PhWork;
                            Customer.CoEmail = chkiditem.CoEmail;
                            Customer.Notes = chkiditem.Notes;
                            Customer.ModifiedDate = DateTime.Now;
                            Customer.DateCreated = DateTime.Now;
                            Customer.DateCreatedSecondary = DateTime.Now;
                            vnewcustomerlist.Add(Customer);
                        }
                    }

                    // When none of the requested codes exist, every non-zero-code DTO becomes a
                    // new customer; the branch above handles the case where only some codes were
                    // found.
                    if (getexistingcustcode.Count == 0)
                    {
                        ValsaVex.CardFile.Data.Customers Customer = new ValsaVex.CardFile.Data.Customers();
                        Customer.Name = chkiditem.FirstName;
                        Customer.Surname = chkiditem.LastName;
                        Customer.Inactive = chkiditem.Inactive;
                        Customer.CoName = chkiditem.CoName;                        
                        Customer.OnAccount = chkiditem.OnAccount;
                        Customer.Add = chkiditem.Add;
                        Customer.Add1 = chkiditem.Add1;
                        Customer.Add2 = chkiditem.Add2;
                        Customer.Sub = chkiditem.Suburb;
                        Customer.PCode = chkiditem.PCode;
                        Customer.State = chkiditem.State;
                        Customer.Country = chkiditem.Country;
                        Customer.CustMob = chkiditem.CustMob;
                        Customer.PhHome = chkiditem.PhHome;
                        Customer.PhWork = chkiditem.PhWork;
                        Customer.CoEmail = chkiditem.CoEmail;
                        Customer.Notes = chkiditem.Notes;
                        Customer.DateCreated = DateTime.Now;
                        Customer.ModifiedDate = DateTime.Now;
                        Customer.DateCreatedSecondary = DateTime.Now;
                        vnewcustomerlist.Add(Customer);
                    }
                }//end foreach                

                //for existing code
                List<ValsaVex.CardFile.Data.Customers> vupdatecustomerlist = new List<ValsaVex.CardFile.Data.Customers>();
                // Matches each DTO to the fetched customer with the same code and copies the DTO's
                // fields onto that entity, so submitting its context saves them as an update.
                foreach (CustomerDTOs DTOitm in _existingCustomers)
                {
                    foreach (Customers customeritm in getexistingcustcode)
                    {
                        if (DTOitm.Code == customeritm.Code)
                        {
                            customeritm.Code = DTOitm.Code;
                            customeritm.Name = DTOitm.FirstName;
                            customeritm.Surname = DTOitm.LastName;
                            customeritm.Inactive = DTOitm.Inactive;
                            customeritm.CoName = DTOitm.CoName;
                            customeritm.CoEmail = DTOitm.CoEmail;
                            customeritm.TradingAs = DTOitm.TradingAs;
                            customeritm.PhHome = DTOitm.PhHome;
                            customeritm.PhWork = DTOitm.PhWork;
                            customeritm.CustMob = DTOitm.CustMob;
                            customeritm.Add = DTOitm.Add;
                            customeritm.Add1 = DTOitm.Add1;
                            customeritm.Add2 = DTOitm.Add2;
                            customeritm.Sub = DTOitm.Suburb;
                            customeritm.PCode = DTOitm.PCode;
                            customeritm.State = DTOitm.State;
                            customeritm.Country = DTOitm.Country;
                            customeritm.Notes = DTOitm.Notes;
                            customeritm.ModifiedDate = DateTime.Now;
                            customeritm.DateCreatedSecondary = DateTime.Now;
                            vupdatecustomerlist.Add(customeritm);
                        }
                    }
                }

                // A submit that throws is caught and ignored: that customer is left out of the
                // returned list and gets no audit entry, and the loop goes on with the next one.
                foreach (Customers custobj in vupdatecustomerlist)
                {
                    try
                    {
                    // Binds the entity to the shared context before submitting so the change goes
                    // through the same context as everything else here.
                    CpContext dataContext = dataManager.ClientContext;
                    custobj.Context = dataContext;
                    custobj.Context.SubmitChanges();
                    vcustomerlist.Add(custobj);
                    // The audit actor is the literal "Api", not UserName, for every row written by
                    // this method.
                    Auditor.Log(
                                     LogAction.ApiUpdateCustomer,
                                     "Api",
                                     string.Format("Contact ID={0} First Name={1} Last Name={2} CRMID={3}"
                             , custobj.Code, custobj.Name, custobj.Surname, custobj.CRM_ID),
                                     "Api Update Customer");
                    }
                    catch (Exception) {}
                }

            }

            if (_newCustomers != null)
            {
                // Zero-code DTOs are appended to the same list that already holds the not-found
                // codes, so both groups go through the single insert loop below.
                foreach (CustomerDTOs nonexistitm in _newCustomers)
                {
                    ValsaVex.CardFile.Data.Customers Customer = new ValsaVex.CardFile.Data.Customers();
                    Customer.Name = nonexistitm.FirstName;
                    Customer.Surname = nonexistitm.LastName;
                    Customer.Inactive = nonexistitm.Inactive;
                    Customer.CoName = nonexistitm.CoName;
                    Customer.OnAccount = nonexistitm.OnAccount;
                    Customer.Add = nonexistitm.Add;
                    Customer.Add1 = nonexistitm.Add1;
                    Customer.Add2 = nonexistitm.Add2;
                    Customer.Sub = nonexistitm.Suburb;
                    Customer.PCode = nonexistitm.PCode;
                    Customer.State = nonexistitm.State;
                    Customer.Country = nonexistitm.Country;
                    Customer.CustMob = nonexistitm.CustMob;
                    Customer.PhHome = nonexistitm.PhHome;
                    Customer.PhWork = nonexistitm.PhWork;
                    Customer.CoEmail = nonexistitm.CoEmail;
                    Customer.Notes = nonexistitm.Notes;
                    Customer.DateCreated = DateTime.Now;
                    Customer.ModifiedDate = DateTime.Now;
                    Customer.DateCreatedSecondary = DateTime.Now;
                    vnewcustomerlist.Add(Customer);
                }

                // Each insert is submitted on its own; after SubmitChanges the entity carries the
                // code the database assigned, which is what the audit text records.
                foreach (Customers item in vnewcustomerlist)
                {
                    try
                    {
                        CpContext dataContext = dataManager.ClientContext;
                        dataContext.Customers.InsertOnSubmit(item);
                        dataContext.SubmitChanges();
                        vcustomerlist.Add(item);
                        Auditor.Log(
                                         LogAction.ApiAddedCustomer,
                                         "Api",
                                         string.Format("Contact ID={0} First Name={1} Last Name={2} CRMID={3}"
                                 , item.Code, item.Name, item.Surname, item.CRM_ID),
                                         "Api Add Customer");
                    }
                    catch
                    {
                        // When the failed customer is still among the pending inserts it is passed
                        // to DeleteOnSubmit and is not added to the result; otherwise it is still
                        // added to the returned list.
                        if (dataManager.ClientContext.GetChangeSet().Inserts.Contains(item))
                        {
                            dataManager.ClientContext.Customers.DeleteOnSubmit(item);
                        }
                        else
                        {
                            vcustomerlist.Add(item);
                        }
                    }
                }
            }

            return vcustomerlist;            
            
        }

        /// <summary>
        /// Returns a new empty list when the data manager gives back null or nothing, so callers
        /// can rely on Count and Any without a null check.
        /// </summary>
        public IList<ValsaVex.CardFile.Data.Customers> GetExistingCustomer(IList<int> customerid)
        {
            IList<ValsaVex.CardFile.Data.Customers> custlist = dataManager.GetCustomers(customerid);
            return custlist == null || custlist.Count == 0 ? new List<ValsaVex.CardFile.Data.Customers>() : custlist.ToList();
        }
        //end list

        public Data.Customers AddCustomerEntry(Data.Customers vcustomerobj)
        {
            // Upserts by Code: when a customer with that code exists its fields are overwritten
            // and an Update log is written; otherwise a new row is inserted from the same fields
            // and an Add log is written. Either way the returned entity is the one tracked by the
            // context, so a new customer carries its generated Code.
            CpContext dataContext = dataManager.ClientContext;

            Customers vcust = vcustomerobj;
            // SingleOrDefault gives null when no row matches and throws when more than one does.
            Customers objcustomer = dataContext.Customers.Where(CustomersPredicate.IdIs(vcustomerobj.Code)).SingleOrDefault();

            if (objcustomer != null && objcustomer.Code > 0)
            {
                objcustomer.Title = vcust.Title;
                objcustomer.Name = vcust.Name;
                objcustomer.Surname = vcust.Surname;
                objcustomer.CoName = vcust.CoName;
                objcustomer.TradingAs = vcust.TradingAs;
                objcustomer.Notes = vcust.Notes;
                objcustomer.CustMob = vcust.CustMob;
                objcustomer.Add = vcust.Add;
                objcustomer.Add1 = vcust.Add1;
                objcustomer.Add2 = vcust.Add2;
                objcustomer.Inactive = vcust.Inactive;
                objcustomer.PCode = vcust.PCode;
                objcustomer.State = vcust.State;
                objcustomer.Sub = vcust.Sub;
                objcustomer.Country = vcust.Country;
                objcustomer.PhHome = vcust.PhHome;
                objcustomer.PhWork = vcust.PhWork;
                objcustomer.CoEmail = vcust.CoEmail;
                // ModifiedDate keeps the caller's value, while ModifiedDateUTC always takes the
                // server's current UTC time.
                objcustomer.ModifiedDate = vcust.ModifiedDate;
                objcustomer.ModifiedDateUTC = DateTime.UtcNow;
                // Each SubmitChanges here commits on its own, so the customer change is already
                // saved before the log row is attempted.
                dataContext.SubmitChanges();

                //Log Entry For Customer
                LogFile logfile = LogActivityExtension.LogEntryAction(
                   LogAction.AddCustomer,
                  GlobalEnumerationSettings.ScreenType.Sales,
                  LogActivityExtension.CustomerLogDetails(objcustomer),
                  GlobalEnumerationSettings.GlobalReasonType.Update,
                  !string.IsNullOrWhiteSpace(username) ? username : "Api",
                  "",
                  "");

                // LogEntryAction may return null; then no log row is written and the customer is
                // still returned.
                if (logfile != null)
                {
                    dataContext.LogFiles.InsertOnSubmit(logfile);
                    dataContext.SubmitChanges();
                }

                return objcustomer;
            }

            // The new record takes its created and modified dates from the caller's object rather
            // than the current time, except for ModifiedDateUTC.
            Customers newcust = new Customers()
            {
                Title = vcust.Title,
                Name = vcust.Name,
                Surname = vcust.Surname,
                CoName = vcust.CoName,
                TradingAs = vcust.TradingAs,
                Notes = vcust.Notes,
                CustMob = vcust.CustMob,
                Add = vcust.Add,
                Add1 = vcust.Add1,
                Add2 = vcust.Add2,
                Inactive = vcust.Inactive,
                PCode = vcust.PCode,
                State = vcust.State,
                Sub = vcust.Sub,
                Country = vcust.Country,
                CoEmail = vcust.CoEmail,
                PhWork = vcust.PhWork,
                PhHome = vcust.PhHome,
                ModifiedDate = vcust.ModifiedDate,
                DateCreated = vcust.DateCreated,
                DateCreatedSecondary = vcust.DateCreatedSecondary,
                ModifiedDateUTC = DateTime.UtcNow,
            };

            dataContext.Customers.InsertOnSubmit(newcust);

            // After this call the database-assigned Code is on newcust, which the log details
            // below include.
            dataContext.SubmitChanges();

            //Log Entry For Customer
            LogFile newlogfile = LogActivityExtension.LogEntryAction(
               LogAction.AddCustomer,
              !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
              LogActivityExtension.CustomerLogDetails(newcust),
              GlobalEnumerationSettings.GlobalReasonType.Add,
              !string.IsNullOrWhiteSpace(username) ? username : "Api",
              !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
              "");

            // Log row is added in a second submit, after the customer insert is saved.
            if (newlogfile != null)
            {
                dataContext.LogFiles.InsertOnSubmit(newlogfile);
                dataContext.SubmitChanges();

            }
            return newcust;
        }

        /// <summary>
        /// Rejects a null or empty first name before touching the database, then saves the customer
        /// and writes its audit entry in one TransactionScope; if Save or the audit throws,
        /// Complete is never reached and both roll back. Returns the Code assigned by the save.
        /// </summary>
        public int AddCustomer(string firstname, string lastname, string email, string phone, string loyaltyId)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(firstname, new object[] { "firstname is null or empty" });

            using (TransactionScope scope = new TransactionScope())
            {
                Data.Customers customer = new Data.Customers();
                customer.Name = firstname;
                customer.Surname = lastname;
                customer.CoEmail = email;
                customer.CustMob = phone;
                customer.CustRwdId = loyaltyId;
                // ModifiedDate and DateCreatedSecondary get the same timestamp from one
                // DateTime.Now read.
                customer.ModifiedDate = customer.DateCreatedSecondary = DateTime.Now;
                // The entity is pointed at the shared context so that Save writes through it
                // inside the ambient transaction.
                customer.ClientContext = dataManager.ClientContext;
                customer.Save();
                // Audit text is pipe-separated key:value pairs, e.g. code 12 with first name "A"
                // gives "ID:12|FNAME:A|..." with the remaining fields in the same order.
                string newdata = string.Format(
                    "ID:{0}|FNAME:{1}|LNAME:{2}|EMAIL:{3}|MOBILE:{4}|LOYALTY:{5}",
                    customer.Code,
                    firstname,
                    lastname,
                    email,
                    phone,
                    loyaltyId);
                // Audit is written before Complete so it commits or rolls back with the new
                // customer.
                Auditor.Log(LogAction.AddCustomer,
                    ScreenName,
                    newdata,
                    string.Empty);
                scope.Complete();
                return customer.Code;
            }
        }

        #endregion

        #region Search

        /// <summary>
        /// Both filters are combined into one query; a customer is returned only when email and
        /// Cpassword both equal the given values, each mapped through Customer.Parse. No match
        /// gives an empty list.
        /// </summary>
        public IList<Customer> SearchCustomersByEmailAndPasswordValue(string customeremail, string customerpassword)
        {
            return dataManager.ClientContext.Customers.Where(u => u.CoEmail == customeremail)
                                                              .Where(i => i.Cpassword == customerpassword)
                                                              .Select(Customer.Parse)
                                                              .ToList();
        }

        /// <summary>
        /// Both inputs are trimmed before matching, so a null argument throws before any query
        /// runs.
        /// </summary>
        public IList<Customer> SearchCustomerByFirstNameAndLastName(string firstname, string lastname)
        {
            return
              dataManager.ClientContext.Customers.Where(CustomersPredicate.FirstNameIs(firstname.Trim()))
                                                 .Where(CustomersPredicate.LastNameIs(lastname.Trim()))
                                                  .Select(Customer.Parse)
                                                  .ToList();
        }

        public bool IsSupplierNameExists(string name)
        {
            // True when at least one supplier matches the name predicate.
            if (dataManager.CountSupplier(SuppliersPredicate.NameIs(name)) != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Every id string goes through int.Parse first, so one non-numeric id throws
        /// FormatException before the query; only customers flagged as on-account are returned.
        /// </summary>
        public IList<Customer> GetOnAccountCustomers(IEnumerable<string> ids)
        {
            var myids = ids.Select(d => int.Parse(d)).ToList();
            return dataManager.ClientContext.Customers
                      .Where(CustomersPredicate.IdsAre(myids))
                      .Where(CustomersPredicate.IsOnAccount(true))
                      .Select(Customer.Parse)
                      .ToList();
        }

        /// <summary>
        /// Validates the arguments, then returns without changes when the customer has no reward id
        /// or the product carries no reward; otherwise it resolves the product's group and applies
        /// the quantity and sale price to the customer's loyalty through the context. An unknown
        /// customer id throws CpException.
        /// </summary>
        public void UpdateLoyaltyReward(int customerId, string productCode, decimal salePrice, decimal quantity = 1)
        {
            ExtensionMethods.ThrowIfEmpty<ArgumentException>(customerId, new object[] { string.Format("invalid customer id '{0}'", customerId) });
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(productCode, new object[] { string.Format("productCode is null or empty", productCode) });

            Data.Customers data = dataManager.GetCustomer(customerId);
            if (data == null)
            {
                throw new CpException(string.Format("invalid customer id '{0}'", customerId));
            }

            if (string.IsNullOrEmpty(data.CustRwdId))
            {
                return;
            }

            if (!dataManager.ProductHasReward(productCode))
            {
                return;
            }

            // The loyalty update is keyed by product group, so the product code is first turned
            // into its group id.
            string productGroupId = dataManager.GetProductGroupIdByAccTypeListCode(productCode);
            dataManager.ClientContext.UpdateCustomerLoyalty(customerId, productGroupId, quantity, salePrice);
        }

        public Customers SearchCustomerId(int customerid)
        {
            return dataManager.GetCustomer(customerid);
        }

        /// <summary>
        /// Ranks matches: +3 when any of first name, last name, company, trading name or mobile
        /// starts with the whole search text, then +1 for each space-separated token that starts
        /// any of those fields. Results are sorted by rank descending, then by Name. E.g. "ab cd"
        /// against first name "Abe", last name "Cdx": whole text 0, token "ab" +1, token "cd" +1,
        /// rank 2.
        /// </summary>
        public IList<Customer> SearchCustomers(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException("text");
            }

            // Returns the empty list directly so the ranking below runs only when there is
            // something to rank.
            IList<Customer> list = dataManager.SearchCustomers(text).ToCustomers();

            if (list.Count == 0)
            {
                return list;
            }

            // This Select is deferred and its lambda captures the variable text, so it is only
            // evaluated by the first ToList in the loop, after text has been lowered; the
            // whole-text test therefore uses the lowered text.
            var zquery = list.Select(c => new
            {
                Customer = c,
                Rank = (c.FirstName.ToLower().StartsWith(text) ||
                        c.LastName.ToLower().StartsWith(text) ||
                        c.CompanyName.ToLower().StartsWith(text) ||
                        c.TradingAs.ToLower().StartsWith(text) ||
                        c.MobilePhone.ToLower().StartsWith(text) ? 3 : 0)
            });

            text = text.ToLower();
            // Split always yields at least one token, so the loop runs and materialises the list
            // at least once; a double space yields an empty token, which every non-empty field
            // starts with, adding 1 to every customer alike.
            string[] tokens = text.Split(' ');
            for (int i = 0; i < tokens.Length; i++)
            {
                // Token is declared inside the loop so each pass's lambda keeps its own token;
                // ToList runs that pass before the next one replaces zquery.
                string token = tokens[i];
                zquery = zquery.ToList().Select(d => new
                {
                    Customer = d.Customer,
                    Rank = d.Rank + ((d.Customer.FirstName.ToLower().StartsWith(token) ||
                                      d.Customer.LastName.ToLower().StartsWith(token) ||
                                      d.Customer.CompanyName.ToLower().StartsWith(token) ||
                                      d.Customer.TradingAs.ToLower().StartsWith(token) ||
                                      d.Customer.MobilePhone.ToLower().StartsWith(token)) ? 1 : 0)
                });
            }

            return zquery.ToList()
                        .OrderByDescending(d => d.Rank)
                        .ThenBy(d => d.Customer.Name)
                        .Select(d => d.Customer)
                        .ToList();
        }

        /// <summary>
        /// Same ranking as SearchCustomers, applied to the data rows, with a zero-based page. No
        /// result gives a PageResult with null items and zeros. E.g. 25 results, pagesize 10, page
        /// 2: skip 20, take 5, count 25. With fewer results than pagesize the skip is 0 whatever
        /// page is asked for.
        /// </summary>
        public PageResult<Data.Customers> SeachCustomerWithPaging(string searchtext, int page = 0, int pagesize = 10)
        {
            List<Data.Customers> searchresult = dataManager.SearchCustomers(searchtext);


            if (searchresult.Count == 0)
            {
                return new PageResult<Data.Customers>(null, 0, 0, 0);
            }

            // Despite the ternary, this returns true when any non-null field starts with the text:
            // the condition is "every field is null or does not match", which maps to false, and
            // anything else maps to true.
            Func<Data.Customers, string, bool> TextIsFound = (Data.Customers cm, string text) =>
            {
                return (cm.Name == null || !cm.Name.ToLower().StartsWith(text)) &&
                       (cm.Surname == null || !cm.Surname.ToLower().StartsWith(text)) &&
                       (cm.CoName == null || !cm.CoName.ToLower().StartsWith(text)) &&
                       (cm.TradingAs == null || !cm.TradingAs.ToLower().StartsWith(text)) &&
                       (cm.CustMob == null || !cm.CustMob.ToLower().StartsWith(text)) ? false : true;
            };

            // Deferred like the ranking in SearchCustomers: the captured searchtext is lowered
            // below before this first projection is evaluated.
            var zquery = searchresult.Select(cm =>
                    new {
                        Customer = cm,
                        Rank = TextIsFound(cm, searchtext) ? 3 : 0
                    });

            searchtext = searchtext.ToLower();
            string[] tokens = searchtext.Split(' ');
            for (int i = 0; i < tokens.Length; i++)
            {
                string token = tokens[i];
                zquery = zquery.ToList().Select(d => new
                {
                    Customer = d.Customer,
                    Rank = d.Rank + ((TextIsFound(d.Customer, token)) ? 1 : 0)
                });
            }

            var pagequery = zquery.ToList()
                        .OrderByDescending(d => d.Rank)
                        .ThenBy(d => d.Customer.Name)
                        .Select(d => d.Customer);

            int itemscount = pagequery.Count();
            int totalpage = (int)Math.Ceiling((double)itemscount / (double)pagesize);
            // Page is zero-based here: skip is pagesize times page.
            int totalskip = itemscount < pagesize ? 0 : pagesize * (page);

            return new PageResult<Data.Customers>(pagequery.Skip(totalskip).Take(pagesize).ToList(), page, pagesize, itemscount);

        }

        /// <summary>
        /// Ranks rows whose lowered first name starts with firstname and whose lowered surname
        /// starts with lastname as 3, all others 0, then sorts by rank and Name. Page is one-based:
        /// e.g. 25 results, pagesize 10, page 3 skip 20 and return 5. No result gives a PageResult
        /// with null items and zeros.
        /// </summary>
        public PageResult<Data.Customers> SeachCustomerFirstNameLastNameWithPaging(string firstname, string lastname, int page = 1, int pagesize = 10)
        {
            IList<Data.Customers> searchresult = dataManager.SearchCustomersByFirstNameLastName(firstname, lastname);

            if (searchresult.Count == 0)
            {
                return new PageResult<Data.Customers>(null, 0, 0, 0);
            }

            var zquery = searchresult.Select(c => new
            {
                Customer = c,
                Rank = (c.Name.ToLower().StartsWith(firstname) &&
                       c.Surname.ToLower().StartsWith(lastname) ? 3 : 0)
            });

            var pagequery = zquery.ToList()
                        .OrderByDescending(d => d.Rank)
                        .ThenBy(d => d.Customer.Name)
                        .Select(d => d.Customer);

            int itemscount = pagequery.Count();
            int totalpage = (int)Math.Ceiling((double)itemscount / (double)pagesize);
            // Skip is pagesize times (page - 1); it is 0 when there are fewer results than
            // pagesize.
            int totalskip = itemscount < pagesize ? 0 : pagesize * (page - 1);

            return new PageResult<Data.Customers>(pagequery.Skip(totalskip).Take(pagesize).ToList(), page, pagesize, itemscount);
        }

        #endregion

        #region Delete
        /// <summary>
        /// Deletes the customer and writes both a delete summary row and a log entry in one
        /// TransactionScope, so the delete commits only together with its logging; the success path
        /// always returns true.
        /// </summary>
        public bool RemoveCustomerByCustomerNumber(int customernumber)
        {
            Data.Customers customer = dataManager.GetCustomer(customernumber);

            using (TransactionScope scope = new TransactionScope())
            {
                customer.Delete();
                // Summary is keyed by the customer's code and the Customer delete-table action.
                logdatamanager.LogDeleteSummary(
                   customer.Code,
                   GlobalEnumerationSettings.DeleteTableLogAction.Customer);
                logdatamanager.LogEntry(LogAction.CustomerDelete,
                    GlobalEnumerationSettings.ScreenType.Sales,
                    CustomerLogDetails(customer),
                      "Delete",
                    "Api");

                scope.Complete();
                return true;

            }
        }

        #endregion

        #region Log Details / Audit Log
        /// <summary>
        /// Builds one line with record id, name, type and contact name, each followed by the shared
        /// right padding.
        /// </summary>
        public string SupplierLogDetails(Data.Suppliers supplierentry)
        {
            StringBuilder logdetail = new StringBuilder();
            logdetail.AppendFormat("Record id: {0} {1}", supplierentry.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            logdetail.AppendFormat("Supplier Name: {0} {1}", supplierentry.Name, GlobalEnumerationSettings.PaddingRightSpace3);
            logdetail.AppendFormat("Supplier Type: {0} {1}", supplierentry.SupplierType, GlobalEnumerationSettings.PaddingRightSpace3);
            logdetail.AppendFormat("CO-Name: {0} {1}", supplierentry.ConName, GlobalEnumerationSettings.PaddingRightSpace3);
            return logdetail.ToString();
        }

        /// <summary>
        /// Joins the name parts and the address parts (street, suburb, state, postcode in that
        /// order) with no separator, leaving out parts that are null or whitespace, then appends
        /// them after the record id.
        /// </summary>
        public string CustomerLogDetails(Data.Customers customerentry)
        {
            StringBuilder logdetail = new StringBuilder();
            string customername = (string.IsNullOrWhiteSpace(customerentry.Name) ? "" : customerentry.Name) +
                                  (string.IsNullOrWhiteSpace(customerentry.Surname) ? "" : customerentry.Surname);

            logdetail.AppendFormat("Record id: {0} {1}", customerentry.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            logdetail.AppendFormat("Customer Full Name: {0} {1}", customername, GlobalEnumerationSettings.PaddingRightSpace3);

            string customeraddress = ((string.IsNullOrWhiteSpace(customerentry.Add) ? "" : customerentry.Add) +
                                      (string.IsNullOrWhiteSpace(customerentry.Sub) ? "" : customerentry.Sub) +
                                      (string.IsNullOrWhiteSpace(customerentry.State) ? "" : customerentry.State) +
                                      (string.IsNullOrWhiteSpace(customerentry.PCode) ? "" : customerentry.PCode));

            logdetail.AppendFormat("Address: {0} {1}", customeraddress, GlobalEnumerationSettings.PaddingRightSpace3);

            return logdetail.ToString();
        }

        /// <summary>
        /// Validates the id and first name, loads the customer (an unknown id throws
        /// ArgumentException), then saves the new values and writes the audit entry in one
        /// TransactionScope so both commit or neither does.
        /// </summary>
        public void UpdateCustomer(int id, string firstname, string lastname, string email, string phone, string loyaltyId)
        {
            ExtensionMethods.ThrowIfEmpty<ArgumentException>(id, new object[] { string.Format("invalid id '{0}'", id) });
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(firstname, new object[] { "firstname is null or empty" });

            Data.Customers data = dataManager.GetCustomer(id);
            ExtensionMethods.ThrowIfNull<ArgumentException>(data, new object[] { string.Format("invalid customer id '{0}'", id) });

            using (TransactionScope scope = new TransactionScope())
            {
                data.Name = firstname;
                data.Surname = lastname;
                data.CoEmail = email;
                data.CustMob = phone;
                data.CustRwdId = loyaltyId;
                data.Save();

                // Audit text lists the new values only; the previous values are not recorded.
                string newdata = string.Format(
                    "ID:{0}|FNAME:{1}|LNAME={2}|EMAIL:{3}|MOB#:{4}|LOYALTY#:{5}",
                    id,
                    firstname,
                    lastname,
                    email,
                    phone,
                    loyaltyId);

                Auditor.Log(LogAction.UpdateCustomer,
                    ScreenName,
                    newdata,
                    string.Empty);

                scope.Complete();
            }
        }

        #endregion

        #region Suppliers
        #region METHODS FOR THE EXAMPLE PACKAGE
        /// <summary>
        /// Inserts the supplier, then writes an Add log row in a second submit. Any exception is
        /// recorded through a new ErrorLogDataManager and the method returns null; null is also
        /// returned when the saved supplier has no positive Code.
        /// </summary>
        public Suppliers AddSupplier(Suppliers supplier)
        {
            try
            {
                dataManager.ClientContext.Suppliers.InsertOnSubmit(supplier);
                dataManager.ClientContext.SubmitChanges();

                if (supplier != null && supplier.Code > 0)
                {
                    //Log Entry
                    LogFile logfile = LogActivityExtension.LogEntryAction(
                       LogAction.AddSupplier,
                      this.ScreenName,
                      LogActivityExtension.SupplierLogDetails(supplier),
                      GlobalEnumerationSettings.GlobalReasonType.Add,
                      this.UserName,
                      this.BranchCode,
                      this.SuperUserid);

                    dataManager.ClientContext.LogFiles.InsertOnSubmit(logfile);
                    dataManager.ClientContext.SubmitChanges();

                    return supplier;
                }
            }
            catch (Exception ex)
            {
                // Error record holds the acting username (or "Api-sales"), the context's database
                // name, the exception message and the name of the current method from a fresh
                // stack trace.
                errorlogdatamanager = new ErrorLogDataManager(
                    !string.IsNullOrWhiteSpace(username) ? username : "Api-sales",
                    ClientContext.Connection.Database, ex.Message,
                    new StackTrace().GetFrame(0).GetMethod().Name);
                errorlogdatamanager.AddError();
            }
            return null;
        }

        /// <summary>
        /// Looks up the stored supplier by Code and overwrites its fields only when its
        /// ModifiedDateUTC, after DateTimeOffsetHelper, is not later than the current UTC time;
        /// otherwise nothing changes and the method still completes the scope and returns true. A
        /// thrown error while saving is written to the error log and gives false.
        /// </summary>
        public bool UpdateSupplier(Suppliers suppliermodel)
        {
            CpContext dataContext = dataManager.ClientContext;

            using (TransactionScope scope = new TransactionScope())
            {
                Suppliers supplier = suppliermodel;

                Suppliers existingsupplier = dataContext.Suppliers.Where(SuppliersPredicate.IdIs(supplier.Code)).SingleOrDefault();

                DateTimeOffset datenow = DateTimeDayOfMonthHelper.ObtainCurrentUTC();

                if (DateTimeDayOfMonthHelper.DateTimeOffsetHelper(existingsupplier.ModifiedDateUTC) <= DateTimeDayOfMonthHelper.DateTimeOffsetHelper(datenow))
                {
                    // Both names are captured before the overwrite so the rename step can find
                    // rows still holding the old name; with an unchanged name the SQL updates just
                    // rewrite equal values.
                    string supname = existingsupplier.Name.Trim();
                    string supplierObjnewSupName = supplier.Name.Trim();
                    existingsupplier.Name = supplier.Name;
                    existingsupplier.Address = supplier.Address;
                    existingsupplier.ConName = supplier.ConName;
                    existingsupplier.Discontinued = supplier.Discontinued;
                    existingsupplier.Email = supplier.Email;
                    existingsupplier.Fax = supplier.Fax;
                    existingsupplier.MasterBilling = supplier.MasterBilling;
                    existingsupplier.ModifiedDate = DateTime.Now;
                    existingsupplier.Phone = supplier.Phone;
                    existingsupplier.Post = supplier.Post;
                    existingsupplier.SettlementDay = supplier.SettlementDay;
                    existingsupplier.SettlementDays = supplier.SettlementDays;
                    existingsupplier.SettlementMonths = supplier.SettlementMonths;
                    existingsupplier.Suburb = supplier.Suburb;
                    existingsupplier.SuppAcc = supplier.SuppAcc;
                    existingsupplier.SupplierType = supplier.SupplierType;

                    try
                    {
                        dataContext.SubmitChanges();
                        // Rename goes out as direct SQL inside the same TransactionScope, so it
                        // commits only with the supplier change.
                        UpdateSupplierNameInOtherTables(supname, supplierObjnewSupName);

                        LogFile logfile = LogActivityExtension.LogEntryAction(
                          LogAction.UpdateSupplier,
                          screenname,
                          LogActivityExtension.SupplierLogDetails(existingsupplier),
                          GlobalEnumerationSettings.GlobalReasonType.Edit,
                          UserName,
                          BranchCode,
                          SuperUserid);

                        // A null log entry is skipped without failing the update.
                        if (logfile != null)
                        {
                            dataContext.LogFiles.InsertOnSubmit(logfile);
                            dataContext.SubmitChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (scope != null)
                        {
                            scope.Dispose();

                            errorlogdatamanager = new ErrorLogDataManager(
                                !string.IsNullOrWhiteSpace(username) ? username : "Api-sales",
                                ClientContext.Connection.Database, ex.Message,
                                new StackTrace().GetFrame(0).GetMethod().Name);
                            errorlogdatamanager.AddError();
                        }
                        return false;
                    }

                }

                try
                {
                    // Completing the scope commits the supplier change, the rename and the log row
                    // together.
                    scope.Complete();
                    return true;
                }
                catch (Exception)
                {
                    if (scope != null)
                    {
                        scope.Dispose();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns null both when no supplier has that number and when the match has no positive
        /// Code.
        /// </summary>
        public Suppliers SearchSupplierBySupplierNumber(int suppliernumber)
        {
            Suppliers supplier = dataManager.ClientContext.Suppliers
                                      .Where(SuppliersPredicate.IdIs(suppliernumber))
                                      .SingleOrDefault();

            if (supplier != null && supplier.Code > 0)
            {
                return supplier;
            }

            return null;
        }

        /// <summary>
        /// Returns true when some other supplier (a different number) already uses the name, so
        /// true means the name clashes for an edit.
        /// </summary>
        public bool CheckForSupplierNameValidForEditBySupplierNumber(int suppliernumber, string suppliername)
        {
            List<Suppliers> foundlist = dataManager.ClientContext.Suppliers
                                                  .Where(SuppliersPredicate.isNotEquals(suppliernumber))
                                                  .Where(SuppliersPredicate.NameIs(suppliername))
                                                  .ToList();

            if (foundlist != null && foundlist.Count > 0)
            {
                return true;
            }

            return false;
        }

        public IList<ValsaVex.CardFile.Data.Suppliers> SupplierList()
        {
            // Delegates to the data manager without filtering.
            return dataManager.SupplierList();
        }

        public bool IsSupplierExists(string supplierName)
        {
            // Exact name equality; true when at least one supplier has that name.
            return dataManager.GetSuppliersByPredicates(h => h.Name == supplierName).Count() > 0;
        }

        /// <summary>
        /// Rejects a null supplier and an existing name-and-type pair, then inserts the mapped row
        /// and writes its log entry in one TransactionScope. Returns the Code assigned on insert.
        /// </summary>
        public int AddSupplier(Supplier supplier)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(supplier, new object[] { "supplier" });
            if (SupplierExists(supplier.Name, supplier.Type))
            {
                throw new ArgumentException(string.Format("{0} supplier '{1}' already exists", supplier.Type, supplier.Name));
            }

            using (TransactionScope scope = new TransactionScope())
            {
                // The new row is built by the same mapping that UpdateSupplier uses, so the stored
                // name is trimmed and normalised by type.
                Data.Suppliers data = GetSupplierData(supplier);
                dataManager.ClientContext.Suppliers.InsertOnSubmit(data);
                dataManager.ClientContext.SubmitChanges();

                string detail = BuildLogDetail(data);
                Log(LogAction.AddSupplier, detail, string.Empty);

                scope.Complete();

                return data.Code;
            }
        }

        /// <summary>
        /// Deletes the suppliers with the given ids and every RefSuppProdCodes row holding one of
        /// their names, all in one submit inside one TransactionScope. An empty id list or no
        /// matches return 0 before any transaction starts; otherwise returns the number of
        /// suppliers found.
        /// </summary>
        public int DeleteSuppliers(IEnumerable<int> ids)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(ids, new object[] { "ids" });

            if (ids.Count() == 0)
            {
                return 0;
            }

            var suppliers = dataManager.GetSuppliersByPredicates(SuppliersPredicate.IdsAre(ids));
            if (suppliers == null || suppliers.Count == 0)
            {
                return 0;
            }

            using (TransactionScope scope = new TransactionScope())
            {
                int count = suppliers.Count;
                // Each supplier is logged before the delete is staged, so the log detail holds its
                // field values.
                for (int i = 0; i < count; i++)
                {
                    var data = suppliers[i];
                    string detail = BuildLogDetail(data);
                    Log(LogAction.DeleteSupplier, detail, string.Empty);
                }

                dataManager.ClientContext.Suppliers.DeleteAllOnSubmit(suppliers);

                // The selector expression is compiled into a delegate because it runs over the
                // in-memory list, not as a query.
                var supplierNames = suppliers.Select(SuppliersSelector.GetName().Compile()).ToList();
                // These rows come through MaintenanceDataManager, which shares this class's
                // context, so they can be deleted through dataManager.ClientContext in the same
                // submit.
                var refProdCodes = MaintenanceDataManager.GetRefSuppProdCodesByPredicates(Maintenance.Data.RefSuppProdCodes.SupplierNamesAre(supplierNames));

                if (refProdCodes != null && refProdCodes.Count > 0)
                {
                    dataManager.ClientContext.RefSuppProdCodes.DeleteAllOnSubmit(refProdCodes);
                }

                // One SubmitChanges commits the supplier deletes and the reference-code deletes
                // together before the scope is completed.
                dataManager.ClientContext.SubmitChanges();
                scope.Complete();
            }

            return suppliers.Count();
        }

        public IEnumerable<string> GetSupplierNames()
        {
            // The name selector is applied by the data manager; the result is handed back as an
            // enumerable.
            return dataManager.GetFromSupplier(SuppliersSelector.GetName()).AsEnumerable();
        }

        /// <summary>
        /// Returns null, not an empty list, when there are no suppliers.
        /// </summary>
        public IList<ValsaVex.CardFile.Data.Suppliers> GetSupplierList()
        {
            List<ValsaVex.CardFile.Data.Suppliers> supplierlist = dataManager.ClientContext.Suppliers.ToList();

            if (supplierlist != null && supplierlist.Count > 0)
            {
                return supplierlist;
            }
            return null;
        }

        public Suppliers SearchSupplierByName(string suppliername)
        {
            // SingleOrDefault gives null for no match and throws when two suppliers share the
            // name.
            return dataManager.ClientContext.Suppliers.Where(SuppliersPredicate.NameIs(suppliername)).SingleOrDefault();
        }

        /// <summary>
        /// Deletes the supplier with that name and writes a delete summary and a log entry, then
        /// submits inside a TransactionScope. When no supplier matches, the submit still runs and
        /// true is returned; a thrown error gives false.
        /// </summary>
        public bool DeleteSuppliers(string suppliername)
        {
            CpContext dataContext = dataManager.ClientContext;

            using (TransactionScope scope = new TransactionScope())
            {
                Suppliers deletesupplier =
                    dataContext.Suppliers.Where(SuppliersPredicate.NameIs(suppliername)).SingleOrDefault();

                if (deletesupplier != null && deletesupplier.Code > 0)
                {
                    try
                    {
                        dataContext.Suppliers.DeleteOnSubmit(deletesupplier);
                        //delete log entry
                        logdatamanager.LogDeleteSummary(
                            deletesupplier.Code,
                            GlobalEnumerationSettings.DeleteTableLogAction.Supplier);
                        logdatamanager.LogEntry(LogAction.DeleteSupplier,
                            GlobalEnumerationSettings.ScreenType.UserMaintenance,
                            SupplierLogDetails(deletesupplier),
                          "Delete",
                            "Api");
                    }
                    catch (Exception ex)
                    {
                        scope.Dispose();
                        new ApplicationException(ex.Message);
                        return false;
                    }
                }

                try
                {
                    dataContext.SubmitChanges();
                    scope.Complete();
                    return true;

                }
                catch (Exception ex)
                {

                    scope.Dispose();
                    new ApplicationException(ex.Message);
                    return false;
                }
            }
        }

        public SettlementOptions GetSupplierSettlement(string supplierName)
        {
            // Checks the name, loads the supplier (an unknown name throws ArgumentException) and
            // returns its settlement options.
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(supplierName, new object[] { "supplierName is null or empty" });

            var data = dataManager.ClientContext.Suppliers.Where(SuppliersPredicate.NameIs(supplierName)).FirstOrDefault();

            ExtensionMethods.ThrowIfNull<ArgumentException>(data, new object[] { string.Format("supplier '{0}' does not exist", supplierName) });

            string master = data.MasterBilling;
            // A setting counts only when it is positive; a null value compares false with 0, so
            // all-null settings give found = false.
            bool found = (data.SettlementDay > 0) || (data.SettlementDays > 0) || (data.SettlementMonths > 0);

            // Supplier with no settlement of its own but with a master billing name uses the first
            // supplier whose name starts with that master name. E.g. days, months and day all null
            // and master "X": the settlement of the first supplier named "X..." is returned, even
            // if it has none set either.
            if (!found && !string.IsNullOrWhiteSpace(data.MasterBilling))
            {
                var masterdata = dataManager.ClientContext.Suppliers.Where(SuppliersPredicate.NameStartsWith(master)).FirstOrDefault();
                if (masterdata != null)
                {
                    data = masterdata;
                }
            }

            return ParseToSettlementOptions(data);
        }

        /// <summary>
        /// Day and months are widened from short? to int? so all three values reach
        /// SettlementOptions.CreateInstance as int?; a null stays null.
        /// </summary>
        public static SettlementOptions ParseToSettlementOptions(Data.Suppliers data)
        {
            int? days = data.SettlementDays;
            int? month = (int?)data.SettlementMonths;
            int? day = (int?)data.SettlementDay;

            return SettlementOptions.CreateInstance(days, month, day);
        }

        public bool SupplierExists(string name, string type)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(name, new object[] { "name is null or empty" });
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(type, new object[] { "type is null or empty" });

            // Name is normalised with ToSupplierName for the type so it matches how names are
            // stored by UpdateSupplierData.
            name = name.ToSupplierName(type);

            return dataManager.CountSupplier(SuppliersPredicate.NameIs(name), SuppliersPredicate.TypeIs(type)) != 0;
        }

        /// <summary>
        /// Validates the supplier and its id, loads the stored row (an unknown id throws), then
        /// maps the new values, saves, renames dependent rows when needed and logs, all in one
        /// TransactionScope. int.Parse throws FormatException for a non-numeric id before any
        /// lookup.
        /// </summary>
        public void UpdateSupplier(Supplier supplier)
        {
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(supplier, new object[] { "supplier" });
            ExtensionMethods.ThrowIfEmpty<ArgumentException>(supplier.Id, new object[] { "supplier code is invalid" });

            int supplierId = int.Parse(supplier.Id);
            var data = dataManager.GetSupplier(supplierId);
            string message = string.Format("supplier id '{0}' is invalid", supplier.Id);

            ExtensionMethods.ThrowIfNull<ArgumentException>(data, new object[] { message });

            using (TransactionScope scope = new TransactionScope())
            {
                string oldSupplierName = data.Name;
                data = UpdateSupplierData(data, supplier);

                // True when the trimmed, case-insensitive name changed: "Abc " to "abc" is false,
                // "Abc" to "Abd" is true.
                bool invalidSupplier = oldSupplierName.Trim().ToLower() != data.Name.Trim().ToLower();

                // The duplicate check queries the database, where this row still has its old name,
                // so the count only sees other suppliers; the exception leaves the scope
                // incomplete and nothing is committed.
                if (invalidSupplier && SupplierExists(data.Name, data.SupplierType))
                {
                    throw new ArgumentException(string.Format("{0} supplier '{1}' already exists", supplier.Type, supplier.Name));
                }

                dataManager.ClientContext.SubmitChanges();

                // Dependent rows are renamed only for "Trade" suppliers; other types change their
                // own row only.
                if (invalidSupplier && data.SupplierType == "Trade")
                {
                    UpdateSupplierNameInOtherTables(oldSupplierName, data.Name);
                }

                string detail = BuildLogDetail(data);
                Log(LogAction.UpdateSupplier, detail, string.Empty);

                scope.Complete();
            }
        }

        /// <summary>
        /// Settlement parts are appended only when set and run together with no separator, e.g.
        /// only 30 days set gives "Settlement:days(30)".
        /// </summary>
        private string BuildLogDetail(Data.Suppliers data)
        {
            return string.Format("Id:{0},Name:{1},Type:{2},AccName:{3},Master:{4},Settlement:{5}{6}{7}",
                data.Code,
                data.Name,
                data.SupplierType,
                data.SuppAcc,
                data.MasterBilling,
                (data.SettlementDays.HasValue) ? string.Format("days({0})", data.SettlementDays) : string.Empty,
                (data.SettlementMonths.HasValue) ? string.Format("months({0})", data.SettlementMonths) : string.Empty,
                (data.SettlementDay.HasValue) ? string.Format("day({0})", data.SettlementDay) : string.Empty);
        }

        private Data.Suppliers GetSupplierData(Supplier supplier)
        {
            // Both dates start at the current time; the rest of the fields come from the shared
            // mapping.
            Data.Suppliers data = new Data.Suppliers { CreatedDate = DateTime.Now, ModifiedDate = DateTime.Now };
            return UpdateSupplierData(data, supplier);
        }

        /// <summary>
        /// Maps the model onto the row and always clears all three settlement fields first, so the
        /// result holds either a day count or a month span, never both. Days above 0 wins: Days 30
        /// gives SettlementDays 30; Days 0 with a month span of day 15 and 1 month gives
        /// SettlementDay 15 and SettlementMonths 1; neither gives all null. Discontinued is always
        /// reset to false.
        /// </summary>
        private Data.Suppliers UpdateSupplierData(Data.Suppliers data, Supplier supplier)
        {
            // Name is trimmed and then normalised by supplier type, the same form SupplierExists
            // looks up.
            data.Name = supplier.Name.Trim().ToSupplierName(supplier.Type);
            data.Address = supplier.Address;
            data.Suburb = supplier.Suburb;
            data.Post = supplier.PostalCode;
            data.Phone = supplier.PhoneNo;
            data.Discontinued = false;
            data.SupplierType = supplier.Type;
            data.Fax = supplier.FaxNo;
            data.Email = supplier.EmailAddress;
            data.ConName = supplier.ContactName;
            data.SuppAcc = supplier.AccountName;
            data.MasterBilling = supplier.MasterSupplierName;
            data.SettlementDay = default(short?);
            data.SettlementDays = default(int?);
            data.SettlementMonths = default(short?);

            var settlementOption = supplier.SettlementOption;

            if (settlementOption != null)
            {
                if (settlementOption.Days > 0)
                {
                    data.SettlementDays = settlementOption.Days;
                }
                else if (settlementOption.MonthSpan != null)
                {
                    var monthSpan = settlementOption.MonthSpan;
                    data.SettlementDay = (short)monthSpan.Day;
                    data.SettlementMonths = (short)monthSpan.Months;
                }
            }

            return data;
        }

        /// <summary>
        /// Other tables refer to a supplier by name, so a rename rewrites every row holding the old
        /// name. ExecuteCommand sends {0} and {1} as command parameters and runs at once rather
        /// than at submit, so inside a caller's TransactionScope these updates commit or roll back
        /// with it.
        /// </summary>
        private void UpdateSupplierNameInOtherTables(string oldName, string newName)
        {
            CpContext dataContext = dataManager.ClientContext;

            dataContext.ExecuteCommand(@"
                UPDATE [RefSuppProdCode]
                SET    [SupplierId] = {0}
                WHERE  [SupplierId] = {1}", newName, oldName);

            dataContext.ExecuteCommand(@"
                UPDATE [AccTypeList]
                SET    [SupName] = {0},
                       [lastModified] = GETDATE()
                WHERE  [SupName] = {1}", newName, oldName);

            dataContext.ExecuteCommand(@"
                UPDATE [Orders]
                SET    [SupplierId] = {0}
                WHERE  [SupplierId] = {1}", newName, oldName);

            dataContext.ExecuteCommand(@"
                UPDATE [Stock]
                SET    [SupplierId] = {0}
                WHERE  [SupplierId] = {1}", newName, oldName);

            dataContext.ExecuteCommand(@"
                UPDATE [StocksShot]
                SET    [SupplierId] = {0}
                WHERE  [SupplierId] = {1}", newName, oldName);

            // Flushes any changes still pending on the shared context after the direct updates.
            dataContext.SubmitChanges();
        }

        #endregion
        #endregion

        #endregion

        //INIT SET VALUE
        private void InitManagers(User user = null, string screenName = null)
        {
            // The user's name is used only to create the lazy maintenance manager; the identity
            // fields and errorlogdatamanager are not set by this overload.
            string username = null;
            if (user != null && !string.IsNullOrWhiteSpace(user.Username))
            {
                username = user.Username;
            }
            dataManager = new CustomerDataManager();
            logdatamanager = new LogDataManager();
            maintenanceDataManager = DataManager.CreateLazyInstance<MaintenanceDataManager>(username);
            // Called last so the Auditor receives the context of the data manager just created.
            ShareClientContext(dataManager.ClientContext);
        }

        private void InitManagers(string username, string branchcode, string screenname, string superuserid)
        {
            // Identity fields are stored only when username is non-blank; otherwise all four stay
            // null and the properties fall back to "Api" or empty strings.
            if (!string.IsNullOrWhiteSpace(username))
            {
                this.username = username;
                this.branchcode = branchcode;
                this.screenname = screenname;
                this.superuserid = superuserid;
            }
            dataManager = new CustomerDataManager();
            logdatamanager = new LogDataManager();
            maintenanceDataManager = DataManager.CreateLazyInstance<MaintenanceDataManager>(username);
            errorlogdatamanager = new ErrorLogDataManager();
            // Called last so the Auditor receives the context of the data manager just created.
            ShareClientContext(dataManager.ClientContext);
        }

        #endregion
    }
}
