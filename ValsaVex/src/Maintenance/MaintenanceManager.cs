/*
 * Serves the maintenance screens: it reads and edits reference data such as plan categories,
 * additions/deductions (AddDed), plan lookup values, accessory categories, product groups,
 * branches, timesheet references and booking settings. Each edit that is audited first checks its
 * input and looks for conflicts inside a short no-lock read transaction, then makes the change and
 * writes the Auditor entry in one TransactionScope. That scope is completed only after the audit
 * call, so a failed insert or a failed audit leaves nothing committed. Lookup queries run through
 * the two data managers built by the constructor, and many methods simply forward to dataManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using ValsaVex.Inventory;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.PaymentMaintenance;
using ValsaVex.Security;

namespace ValsaVex.Maintenance
{
    /// <summary>
    /// Business-layer facade over MaintenanceDataManager and InventoryDataManager. CurrentUser and
    /// ScreenName come from BusinessManager and are passed to every audit entry, so the constructor
    /// chosen decides what those entries record.
    /// </summary>
    public class MaintenanceManager : BusinessManager
    {
        /// <summary>
        /// Serves almost every call, and its ClientContext is also given to the Auditor before each
        /// audit log, so audit rows go through the same context as the change they describe.
        /// </summary>
        private MaintenanceDataManager dataManager;
        /// <summary>
        /// Used only by the accessory supplier product code lookups.
        /// </summary>
        private InventoryDataManager inventoryDataManager;

        /// <summary>
        /// Builds both data managers with no user name, for callers that have no logged-in user.
        /// </summary>
        public MaintenanceManager()
        {
            dataManager = new MaintenanceDataManager();
            inventoryDataManager = new InventoryDataManager();
        }

        /// <summary>
        /// user must not be null, since its Username is read here and handed to both data managers.
        /// </summary>
        public MaintenanceManager(User user) : base(user)
        {
            dataManager = new MaintenanceDataManager(user.Username);
            inventoryDataManager = new InventoryDataManager(user.Username);
        }

        /// <summary>
        /// Same as the user constructor, but also passes screenName to the base class, where it
        /// becomes the ScreenName written into audit entries.
        /// </summary>
        public MaintenanceManager(User user, string screenName) : base(user, screenName)
        {
            dataManager = new MaintenanceDataManager(user.Username);
            inventoryDataManager = new InventoryDataManager(user.Username);
        }

        /// <summary>
        /// Returns the first pattern selected from the Miscellaneous table, or null when no row
        /// matches.
        /// </summary>
        public string GetMobileNoValidationPattern()
        {
            using (DataManager.CreateNoLockTransaction())
            {
                // FirstOrDefault runs the query while the using block is still open, so the read
                // happens inside the no-lock transaction.
                return dataManager.ClientContext.Miscellaneous.Select(Miscellaneous.GetMobileNoRegexPattern()).FirstOrDefault();
            }
        }

        #region PlanCategory

        /// <summary>
        /// Add PlanCategory into the database.
        /// If add succeeded then log audit
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public PlanCategory AddPlanCategory(string name, int? preExpiryDays = null)
        {
            // Empty or null names are rejected before any database work starts.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            // The duplicate check runs before the TransactionScope opens, and it uses
            // PlanCategoryList rather than dataManager.
            var existingPlanCategory = new PlanCategoryList().GetByName(name);
            if (existingPlanCategory != null)
            {
                throw new ArgumentException(string.Format("Plan category name '{0}' already exists", name));
            }

            // If Complete is not reached, for example when the insert returns null or Auditor.Log
            // throws, disposing the scope rolls back the work enlisted in it.
            using (var scope = new TransactionScope())
            {
                var planCat = dataManager.InsertPlanCat(name, preExpiryDays);
                // A null insert result makes the method return null without an audit entry, and
                // the scope is left uncompleted.
                if (planCat == null)
                {
                    return null;
                }

                // Points the Auditor at the same context as the insert, so the audit row belongs
                // to the same unit of work.
                Auditor.ClientContext = dataManager.ClientContext;

                // Audit details are "id,name,preExpiryDays", with an empty last field when no days
                // are given. For example, id 7, name "Gold" and 30 give "7,Gold,30", while a null
                // value gives "7,Gold,".
                var details = string.Format("{0},{1},{2}", planCat.Id, name, preExpiryDays == null ? string.Empty : Convert.ToString(preExpiryDays.Value));
                string extraDetails = "ADD";
                Auditor.Log(LogAction.AddPlanCategory, ScreenName, details, extraDetails, CurrentUser);

                // Complete is called only after the audit log succeeds, so an insert without its
                // audit row is never committed.
                scope.Complete();
                
                return planCat.ToPlanCategory();
            }
        }

        #endregion

        #region AddDed

        /// <summary>
        /// Add AddDed into the database.
        /// If add succeeded then log audit
        /// </summary>
        /// <returns></returns>
        public bool AddAddDed(string name, double amount, bool showOnInvoice, bool revFromCarrier, bool showRevOnInvoice, bool isReadOnly,
                                int planCategoryId, bool showInAddDed1, bool showInAddDed2, bool showInAddDed3, out int id)
        {
            // The name is checked for null or empty before it is trimmed. A name made only of
            // spaces therefore passes this check and becomes an empty string at the Trim below.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            // The out parameter must be assigned on every path. It stays 0 unless the insert
            // returns a positive Id.
            id = 0;
            name = name.Trim();

            // Stays null when planCategoryId is 0 or less. It is read later only under the same
            // planCategoryId > 0 condition.
            PlanCategory planCategory = null;

            // All validation reads happen here, before the write scope opens. A duplicate name or
            // an unknown category throws before any insert.
            using (DataManager.CreateNoLockTransaction())
            {
                //Check name is not used already.
                if (dataManager.CountRefAddDedByName(name) > 0)
                {
                    throw new ArgumentException(string.Format("AddDed name '{0}' already exists", name));
                }

                // A planCategoryId of 0 or less means no category, and no lookup is done. A
                // positive id must exist, or an ArgumentException is thrown.
                if (planCategoryId > 0)
                {
                    planCategory = dataManager.GetPlanCategory(planCategoryId);
                    if (planCategory == null)
                    {
                        throw new ArgumentException(string.Format("Plan category id '{0}' does not exist", planCategoryId));
                    }
                }                
            }

            // The insert and the audit log share this scope. Returning false or throwing before
            // Complete rolls both back.
            using (var scope = new TransactionScope())
            {
                var refAddDed = dataManager.InsertRefAddDed(name, amount, showOnInvoice, revFromCarrier, showRevOnInvoice, isReadOnly,
                                                            planCategoryId, showInAddDed1, showInAddDed2, showInAddDed3);
                // A null record or a non-positive Id counts as a failed insert. The method returns
                // false and id stays 0.
                if (refAddDed == null || refAddDed.Id <= 0)
                {
                    return false;
                }

                id = refAddDed.Id;
                Auditor.ClientContext = dataManager.ClientContext;

                // Booleans are written as Y/N. For example, Id 12, name "Fee", amount 5.5 and
                // flags true, false, true, false give "12,Fee,5.5,Y,N,Y,N".
                var details = string.Format("{0},{1},{2},{3},{4},{5},{6}", refAddDed.Id, name, amount, showOnInvoice ? "Y" : "N",
                                            revFromCarrier ? "Y" : "N", showRevOnInvoice ? "Y" : "N", isReadOnly ? "Y" : "N");
                if (planCategoryId > 0)
                {
                    // With a category, "Name(id)" and the three showInAddDed flags are appended.
                    // For example, category 3 "Gold" with flags true, false, false extends the
                    // example to "12,Fee,5.5,Y,N,Y,N,Gold(3),Y,N,N".
                    details = string.Format("{0},{1}({2}),{3},{4},{5}", details, planCategory.Name, planCategoryId,
                                                                        showInAddDed1 ? "Y" : "N",
                                            showInAddDed2 ? "Y" : "N",
                                            showInAddDed3 ? "Y" : "N");
                }

                Auditor.Log(LogAction.AddAddDed, ScreenName, details, string.Empty, CurrentUser);

                // Completing after the audit call commits the new record and its audit entry
                // together.
                scope.Complete();
                return true;
            }
        }

        /// <summary>
        /// Delete the AddDeds from database.
        /// If delete succeeded then log audit.
        /// </summary>
        /// <returns></returns>
        public bool DeleteAddDeds(List<int> ids)
        {
            // A null list is handled by ThrowIfNull, and an empty list is then rejected with an
            // ArgumentException, so at least one id is always required.
            ids.ThrowIfNull<ArgumentNullException>("ids is null");
            if (ids.Count == 0)
            {
                throw new ArgumentException("ids is empty");
            }

            var refAddDeds = new List<RefAddDed>() ;

            // The records are loaded first so that each audit entry can include the description,
            // which cannot be read once the row is deleted.
            using (DataManager.CreateNoLockTransaction())
            {
                // Only ids that GetRefAddDeds returns are deleted. Ids with no record are skipped,
                // and if none match the method returns false without opening a write scope.
                refAddDeds = dataManager.GetRefAddDeds(ids);
                if (refAddDeds == null || refAddDeds.Count == 0)
                {
                    return false;
                }
            }

            // Every deletion and its audit entry run in one scope. A failure on any record rolls
            // back all of them.
            using (var scope = new TransactionScope())
            {
                // Records are processed in the order GetRefAddDeds returns them, with one delete
                // and one audit entry per record.
                for (var i = 0; i < refAddDeds.Count; i++)
                {
                    var refAddDed = refAddDeds[i];
                    dataManager.DeleteRefAddDed(refAddDed.Id);

                    Auditor.ClientContext = dataManager.ClientContext;

                    // Audit details are "id,description". For example, record 4 "Fee" gives
                    // "4,Fee".
                    var details = string.Format("{0},{1}", refAddDed.Id, refAddDed.AddDedDesc);
                    Auditor.Log(LogAction.DeleteAddDed, ScreenName, details, string.Empty, CurrentUser);
                }

                scope.Complete();
                return true;
            }
        }

        #endregion

        #region PlanCategory

        public void DeletePlanCategory(int id)
        {
            // The id is validated first. Its name is then looked up outside any transaction scope,
            // and a null or empty name is treated as an invalid id.
            id.ThrowIfEmpty<ArgumentException>("invalid id");
            var name = dataManager.GetPlanCategoryName(id);
            name.ThrowIfNullOrEmpty<ArgumentException>(string.Format("invalid id '{0}'", id));

            // Both usage checks run before the delete. A category still in use throws
            // InvalidOperationException, and nothing is deleted.
            using (DataManager.CreateNoLockTransaction())
            {
                //Check PlanCatergory is currently used in PlanList.
                int count = dataManager.CountPlanListsByCategoryName(name);
                // Plan lists refer to the category by name, so this check uses the name just
                // looked up. Two plan lists using it give "There is 2 associated data exist in
                // plan list".
                if (count > 0)
                {
                    throw new InvalidOperationException(string.Format("There is {0} associated data exist in plan list", count));
                }

                // AddDed records refer to the category by id, so this second check uses the id
                // rather than the name.
                count = dataManager.CountRefAddDedByPlanCatId(id);
                if (count > 0)
                {
                    throw new InvalidOperationException(string.Format("There is {0} associated data exist in addition/deduction list", count));
                }
            }

            // A delete count of 0 returns without an audit entry and without Complete, so no
            // change is committed.
            using (var scope = new TransactionScope())
            {
                if (dataManager.DeletePlanCat(id) == 0)
                {
                    return;
                }

                // Audit details are "id,name" with extra details "DELETE". For example, id 7
                // "Gold" gives "7,Gold".
                var details = string.Format("{0},{1}", id, name);
                string extraDetails = "DELETE";
                Auditor.ClientContext = dataManager.ClientContext;
                Auditor.Log(LogAction.DeletePlanCategory, ScreenName, details, extraDetails,
                            CurrentUser);

                // Commits the delete only after the audit entry has been written.
                scope.Complete();
            }
        }
        #endregion

        /// <summary>
        /// This method and the timesheet reference methods below forward to dataManager with no
        /// validation, transaction or audit of their own. Their results, including null, come back
        /// unchanged.
        /// </summary>
        public IList<ValsaVex.Maintenance.Data.TimeSheetReferences> GetTimesheetreferencelist()
        {
            return dataManager.GetListOfTimesheetreference();
        }

        public IList<ValsaVex.Maintenance.Data.TimeSheetReferences> GetActiveTimesheetreferencelist()
        {
            return dataManager.GetActivereferenceList();
        }

        public Maintenance.Data.TimeSheetReferences getTimesheetReferenceById(int timesheetreferenceid)
        {
            return dataManager.getTimesheetReferenceById(timesheetreferenceid);
        }

        public TimeSheetReferences AddTimesheetReferenceEntry(Maintenance.Data.TimeSheetReferences entrytoadd)
        {
            return dataManager.AddTimesheetreferenceentry(entrytoadd);
        }

        public TimeSheetReferences UpdateTimesheetreference(Maintenance.Data.TimeSheetReferences entrytoupdate)
        {
            return dataManager.UpdateTimesheetReferenceEntry(entrytoupdate);
        }

        public TimeSheetReferences DeleteTimesheetReferenceById(int idvalue)
        {
            return dataManager.DeleteTimesheetReferenceById(idvalue);
        }

        #region Accessory Related

        /// <summary>
        /// Return a list of accessory supplier product codes
        /// </summary>
        /// <returns></returns>
        public IList<string> GetAccessorySupplierProductCodes()
        {
            // Selects the supplier product code field from every accessory type row through the
            // inventory data manager.
            IList<string> prodCodes = inventoryDataManager.GetFromAccTypeLists<string>(AccTypeList.GetSupplierProductCode());

            return prodCodes;
        }

        /// <summary>
        /// Filters accessory type rows by supplier name before the product code projection, and
        /// rejects a null or empty supplier name first.
        /// </summary>
        public IList<string> GetAccessorySupplierProductCodes(string supplierName)
        {
            supplierName.ThrowIfNullOrEmpty<ArgumentException>("supplierName is null or empty");

            IList<string> prodCodes = inventoryDataManager.GetFromAccTypeListsByPredicates<string>(AccTypeList.GetSupplierProductCode(),
                                                                                                    AccTypeList.SupplierNameIs(supplierName));

            return prodCodes;
        }

        #endregion


        /// <summary>
        /// Passes the plan type and phone type straight to the data manager and returns its plan
        /// template list.
        /// </summary>
        public IList<ValsaVex.Maintenance.Data.PlanTemplates> getRepairPlanPhoneInformation(string plantype, string phonetype)
        {
            return dataManager.getListOfRepairPlanPhoneTypeByCarrierRepair(plantype,phonetype);
        }

        /// <summary>
        /// A null or empty result becomes a new empty list, so callers never get null from this
        /// method.
        /// </summary>
        public List<PlanCategory> GetAllPlanCategories()
        {
            var planCats = dataManager.GetAllPlanCategories();
            if (planCats == null || planCats.Count == 0)
            {
                return new List<PlanCategory>();
            }

            // Sorts categories by Name using the default string ordering before returning them.
            return planCats.AsEnumerable().OrderBy(d => d.Name).ToList();
        }

        /// <summary>
        /// Return all plan carrier names.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetPlanCarrierNames()
        {
            // Carrier names are de-duplicated and sorted. ToList runs the query before the using
            // block disposes the no-lock transaction, because returning the deferred query would
            // run it after that transaction ends.
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanTemplates.Select(PlanTemplatesSelector.GetCarrierName()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan category names.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllPlanCategoryNames()
        {
            // Category names come from PlanLists, not from the plan category table, so only
            // categories used by at least one plan list appear.
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Select(PlanLists.GetCategory()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan category names by carrier name.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetPlanCategoryNamesByCarrierName(string name)
        {
            // Same query as GetAllPlanCategoryNames, filtered by carrier name, which must not be
            // null or empty.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Where(PlanListsPredicate.CarrierNameIs(name)).Select(PlanLists.GetCategory()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan contract periods.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<short> GetAllPlanContractPeriods()
        {
            // Distinct contract periods sorted in numeric order, for example 24, 12, 24 giving 12,
            // 24.
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Select(PlanLists.GetContractPeriod()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan contract periods by carrier name.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<short> GetPlanContractPeriodsByCarrierName(string name)
        {
            // Contract periods limited to one carrier name. The list is built inside the no-lock
            // transaction.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Where(PlanListsPredicate.CarrierNameIs(name)).Select(PlanLists.GetContractPeriod()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan names.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllPlanNames()
        {
            // Plan names come from PlanTemplates, with duplicates removed and the names sorted.
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanTemplates.Select(PlanTemplatesSelector.GetPlanName()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan names by carrier name
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetPlanNamesByCarrierName(string name)
        {
            // Plan names limited to templates whose carrier name matches. A null or empty name
            // throws first.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (DataManager.CreateNoLockTransaction())
            {
                return
                    dataManager.ClientContext.PlanTemplates.Where(PlanTemplatesPredicate.CarrierNameIs(name)).Select(
                        PlanTemplatesSelector.GetPlanName()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan network types.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllPlanNetworkTypes()
        {
            // Network types from PlanLists, made distinct and sorted.
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Select(PlanLists.GetNetworkType()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan network type by carrier name.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetPlanNetworkTypesByCarrierName(string name)
        {
            // Network types for one carrier, following the same validate, filter, project and sort
            // steps.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Where(PlanListsPredicate.CarrierNameIs(name)).Select(PlanLists.GetNetworkType()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan types.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllPlanTypes()
        {
            // Plan types from PlanLists, made distinct and sorted inside the no-lock transaction.
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Select(PlanLists.GetType()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan types by carrier name.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetPlanTypesByCarrierName(string name)
        {
            // Plan types for one carrier name. The carrier name must not be null or empty.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Where(PlanListsPredicate.CarrierNameIs(name)).Select(PlanLists.GetType()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return all plan values.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<float> GetAllPlanValues()
        {
            // Distinct plan values sorted in ascending numeric order.
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Select(PlanLists.GetValue()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Return plan values by carrier name
        /// </summary>
        /// <returns></returns>
        public IEnumerable<float> GetPlanValuesByCarrierName(string name)
        {
            // Plan values for one carrier, with the same validation and materialisation as the
            // other carrier lookups.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.ClientContext.PlanLists.Where(PlanListsPredicate.CarrierNameIs(name)).Select(PlanLists.GetValue()).Distinct().OrderBy(d => d).ToList();
            }
        }

        /// <summary>
        /// Forwards to the data manager with no transaction or validation here.
        /// </summary>
        public string GetCategory4Name()
        {
            return dataManager.GetCat4Name();
        }
        /// <summary>
        /// Returns a key value pair to populate cat4 combo
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<string, int>> GetAllCategory4Pairs()
        {
            // Returned as it is when no categories exist, so callers get an empty list rather than
            // null.
            var result = new List<KeyValuePair<string, int>>();
            IList<AccCat4s> cat4s = dataManager.GetAllAccCat4s();
            if (cat4s == null || cat4s.Count == 0)
            {
                return result;
            }

            // Sorted by SizeOrderNo, so the pairs come out in size order rather than in database
            // or alphabetical order.
            cat4s = cat4s.AsEnumerable().OrderBy(d => d.SizeOrderNo).ToList();

            var KountKount = cat4s.Count;
            // Each category becomes a description-to-id pair. For example, {5, "Large", order 3}
            // and {2, "Small", order 1} give [("Small",2), ("Large",5)]. Because the result is a
            // list, a repeated description is kept and does not overwrite the earlier pair.
            for (int i = 0; i < KountKount; i++)
            {
                var cat4 = cat4s[i];
                result.Add(new KeyValuePair<string, int>(cat4.Description, cat4.Id));
            }

            return result;
        }

        /// <summary>
        /// type must not be null or empty. branchName is optional.
        /// </summary>
        public List<string> GetDefaultDisclaimerLinesByType(string type, string branchName = "")
        {
            type.ThrowIfNullOrEmpty<ArgumentException>("type is null or empty");

            // When no branch name is given, the current user's branch name is used. If there is no
            // user or no branch, the empty or null value is passed on as it is.
            if (String.IsNullOrEmpty(branchName) && CurrentUser != null && CurrentUser.Branch != null)
            {
                branchName = CurrentUser.Branch.Name;
            }

            return dataManager.GetDefaultDisclaimerLinesByType(type, branchName);
        }

        /// <summary>
        /// Both names are required. The lookup runs inside a no-lock transaction.
        /// </summary>
        public PlanTemplates GetPlanTemplateByPlanAndPhoneName(string planName, string phoneName)
        {
            planName.ThrowIfNullOrEmpty<ArgumentException>("planName is null or empty");
            phoneName.ThrowIfNullOrEmpty<ArgumentException>("phoneName is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.GetPlanTemplateByPlanAndPhoneNames(planName, phoneName);
            }
        }

        /// <summary>
        /// The query runs on ClientContext with no transaction wrapper, and ToList runs it straight
        /// away. The result lists the DeleteCodeName of every RefDeleteCodes row of the given type.
        /// </summary>
        public List<string> GetReasons(string type)
        {
            type.ThrowIfNullOrEmpty<ArgumentException>("type is null or empty");
            return dataManager.ClientContext.RefDeleteCodes.Where(RefDeleteCodes.TypeIs(type)).Select(d => d.DeleteCodeName).ToList();
        }

        /// <summary>
        /// Will return the supplier product codes from the reference table
        /// </summary>
        /// <returns></returns>
        public IList<string> GetPhoneSupplierProductCodes()
        {
            // Projects the product code from every RefSuppProdCodes row through the data manager.
            Expression<Func<RefSuppProdCodes, string>> selector = RefSuppProdCodes.GetProductCode();
            IList<string> phoneProductCodeList = dataManager.GetFromRefSuppProdCodes<string>(selector);
            return phoneProductCodeList;
        }

        /// <summary>
        /// To retrieve the  supplier product codes via supplier name parameter
        /// </summary>
        /// <param name="supplierName"></param>
        /// <returns></returns>
        public IList<string> GetPhoneSupplierProductCodes(string supplierName)
        {
            // Unlike the accessory overload, supplierName is not checked here. It goes into the
            // predicate as given.
            Expression<Func<RefSuppProdCodes, string>> selector = RefSuppProdCodes.GetProductCode();
            Expression<Func<RefSuppProdCodes, bool>> supplierpredicate = RefSuppProdCodes.SupplierNameIs(supplierName);
            IList<string> phoneSuppProdCodeLists = dataManager.GetFromRefSuppProdCodesWithPredicates<string>(selector, supplierpredicate);
            return phoneSuppProdCodeLists;
        }

        /// <summary>
        /// Get supplier product information basedon supplier name and product code
        /// </summary>
        /// <param name="supplierid"></param>
        /// <param name="productcode"></param>
        /// <returns></returns>
        public IList<RefSuppProdCodes> GetSupplierProductInfrmationBySupplierNameAndCode(string supplierid, string productcode)
        {
            // Forwards both values to the data manager and returns its list of matching supplier
            // product rows.
            return dataManager.GetSupplierProductInfdrmationBySupplierNameCode(supplierid, productcode);
        }

        #region AddDed

        /// <summary>
        /// Update AddDed into the database.
        /// If update succeeded then log audit
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="amount"></param>
        /// <param name="showOnInvoice"></param>
        /// <param name="revFromCarrier"></param>
        /// <param name="showRevOnInvoice"></param>
        /// <param name="isReadOnly"></param>
        /// <param name="planCategoryId"></param>
        /// <param name="showInAddDed1"></param>
        /// <param name="showInAddDed2"></param>
        /// <param name="showInAddDed3"></param>
        /// <returns></returns>
        public bool UpdateAddDed(int id, string name, double amount, bool showOnInvoice, bool revFromCarrier, bool showRevOnInvoice, bool isReadOnly,
                                    int planCategoryId, bool showInAddDed1, bool showInAddDed2, bool showInAddDed3)
        {
            // Only the id is validated here. A null name throws from the Trim call below rather
            // than with an ArgumentException.
            id.ThrowIfEmpty<ArgumentException>(string.Format("invalid id '{0}'", id));
            name = name.Trim();

            PlanCategory planCategory = null;

            // The record for id is read directly, so an id with no record fails here. The
            // duplicate count runs only when the trimmed name differs from the stored description.
            // For example, a record stored as "Fee" may be saved again with " Fee ", which trims
            // to "Fee", without failing its own duplicate check.
            using (DataManager.CreateNoLockTransaction())
            {
                //Check name is not used already.
                if (dataManager.GetRefAddDed(id).AddDedDesc != name && dataManager.CountRefAddDedByName(name) > 0)
                {
                    throw new ArgumentException(string.Format("AddDed name '{0}' already exists", name));
                }

                // Follows the same rule as AddAddDed: a positive id must exist, and 0 or less
                // means no category.
                if(planCategoryId > 0)
                {
                    planCategory = dataManager.GetPlanCategory(planCategoryId);
                    if (planCategory == null)
                    {
                        throw new ArgumentException(string.Format("Plan category id '{0}' does not exist", planCategoryId));
                    }
                }
            }

            // The update and the audit entry are committed together or not at all.
            using (var scope = new TransactionScope())
            {
                // The data manager's update result is not inspected. Once the audit log and
                // Complete succeed, the method returns true.
                dataManager.UpdateRefAddDed(id, name, amount, showOnInvoice, revFromCarrier, showRevOnInvoice, isReadOnly,
                                            planCategoryId, showInAddDed1, showInAddDed2, showInAddDed3);

                Auditor.ClientContext = dataManager.ClientContext;

                var details = string.Format("{0},{1},{2},{3},{4},{5},{6}", id, name, amount, showOnInvoice ? "Y" : "N",
                                            revFromCarrier ? "Y" : "N", showRevOnInvoice ? "Y" : "N", isReadOnly ? "Y" : "N");

                // Appends "Name(id)" and the three showInAddDed Y/N flags only when a category was
                // given, in the same layout as AddAddDed.
                if (planCategoryId > 0)
                {
                    details = string.Format("{0},{1}({2}),{3},{4},{5}", details, planCategory.Name, planCategoryId,
                                                                        showInAddDed1 ? "Y" : "N",
                                            showInAddDed2 ? "Y" : "N",
                                            showInAddDed3 ? "Y" : "N");
                }

                Auditor.Log(LogAction.EditAddDed, ScreenName, details, string.Empty, CurrentUser);

                scope.Complete();
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Returns true only when exactly one SMS user matches the branch code. A count of 0, or of
        /// 2 or more, gives false.
        /// </summary>
        public bool IsSmsSetup(string branchCode)
        {
            branchCode.ThrowIfNullOrEmpty<ArgumentException>("branchCode is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.CountSmsUser(branchCode) == 1;
            }
        }

        /// <summary>
        /// Returns an empty list for a null or empty source.
        /// </summary>
        public List<AccCat0> GetAllAccMasterList()
        {
            var masterCats = dataManager.GetAllAccCatList();
            if (masterCats == null || masterCats.Count == 0)
            {
                return new List<AccCat0>();
            }

            // Builds one AccCat0 per distinct description, with only Description set, sorted by
            // description. For example, "B", "A", "B" give [A, B].
            return masterCats
                   .GroupBy(d => new {d.Description})
                   .Select(g => new AccCat0
                                    {
                                        Description = g.Key.Description
                                    }
                   )
                   .OrderBy(d => d.Description).ToList()                   
                   
                   .ToList();
        }

        public AccCat0 AddMasterCategoryByDescription(string description)
        {
            // Forwards the description to the data manager and returns the AccCat0 it creates,
            // with no check for duplicates here.
            AccCat0 AccountCategory = dataManager.InsertAccCat0ByDescription(description);
            return AccountCategory;
        }

        /// <summary>
        /// True when at least one AccCat0 row has this description.
        /// </summary>
        public bool SearchMasterCatByDescription(string description)
        {
            if (dataManager.GetAccCatZeroCountByDescription(description) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forwards the old and new descriptions to the data manager, with no validation or audit
        /// here.
        /// </summary>
        public void UpdateAccCat0MasterDescription(string olddescription, string newdescription)
        {
            dataManager.UpdateAccCat0Descriptions(olddescription, newdescription);
        }

        /// <summary>
        /// Returns the value of SearchAccCat0RefGroup unchanged. The method does no other work
        /// itself.
        /// </summary>
        public int DeleteAccCat0AndProductGroupByDescription(string description)
        {
            int result = 0;
            result = dataManager.SearchAccCat0RefGroup(description);
            return result;
        }

        public List<RefProductGroup> GetRefProductGroup()
        {
            var productGroups = dataManager.GetListOfRefProductGroup();
            // Only null is mapped to an empty list. An empty source passes through the grouping
            // and still gives an empty list.
            if (productGroups == null)
            {
                return new List<RefProductGroup>();
            }

            // Grouping on ProdGroup, Cat0 and GroupId removes repeated rows. Each result keeps
            // only those three fields and is sorted by ProdGroup.
            return productGroups
                   .GroupBy(t => new { t.ProdGroup, t.Cat0, t.GroupId })
                   .Select(y => new RefProductGroup
                                    {
                                        ProdGroup = y.Key.ProdGroup,
                                        Cat0 = y.Key.Cat0,
                                        GroupId = y.Key.GroupId,
                                    }
                   )
                   .OrderBy(t => t.ProdGroup)
                   .ToList();
        }

        /// <summary>
        /// Forwards the description and id list to the data manager without validation.
        /// </summary>
        public void UpdateRefProdGroupDescriptionByIDList(string description, List<int> idlist)
        {
            dataManager.UpdateRefProdGroupDescByListOfIDs(description, idlist);
        }

        public Provider GetPaymentProviderByID(int id)
        {
            // A missing provider record gives null, and the factory is not called.
            var paymentProvider = dataManager.GetPaymentProviderByID(id);
            if(paymentProvider == null)
            {
                return null;
            }

            // The factory is given the provider's Name together with the record itself.
            return PaymentProviderFactory.Create(paymentProvider.Name, paymentProvider);
        }
        #region JalsarioOs

        /// <summary>
        /// Forwards the order rows to the data manager and returns its success flag.
        /// </summary>
        public bool AddVodaFoneOrders(List<JalsarioFlatStructure> _vodaorderList)
        {
            return dataManager.AddVodaFoneOrderTemplateInfromation(_vodaorderList);
        }

        public IList<JalsarioFlatStructure> ImportOrderPhoneListDetails()
        {
            // Grouping on all nine copied fields collapses rows that match in every one of them.
            // For example, two rows with the same serial number and identical other fields come
            // back as one row. Fields outside the key keep their default values.
            return dataManager
                        .ListOfPhoneItems()
                        .GroupBy(y => new { y.LoginCode, y.BranchCode, y.SupplierName, y.PONumber, y.ProductCode, y.ItemDescription, y.ShippingQty, y.UnitPrice, y.SerialNumber })
                        .Select(i => new JalsarioFlatStructure()
                        {
                            LoginCode = i.Key.LoginCode,
                            BranchCode = i.Key.BranchCode,
                            SupplierName = i.Key.SupplierName,
                            ProductCode = i.Key.ProductCode,
                            ShippingQty = i.Key.ShippingQty,
                            PONumber = i.Key.PONumber,
                            UnitPrice = i.Key.UnitPrice,
                            SerialNumber = i.Key.SerialNumber,
                            ItemDescription = i.Key.ItemDescription
                        }).ToList();
        }
        #endregion jalsario

        /// <summary>
        /// Return EmailTemplate by id
        /// </summary>
        /// <returns></returns>
        public ValsaVex.Maintenance.Data.EmailTemplate GetTemplateByEmailTemplateID(int emailtemplateid)
        {
            // Forwards the id and returns the data manager's template, or whatever it returns when
            // nothing matches.
            return dataManager.getEmailTemplateByID(emailtemplateid);
        }

        #region BookingSettings

        public BookingSettings GetBookingSettings()
        {
            BookingSettings bookingSettings =  dataManager.getBookingSettingsSingle();
            // When no settings are stored, an unsaved object with an empty ResourceHeaderName is
            // returned instead of null.
            if(bookingSettings == null)
            {
                bookingSettings = new BookingSettings() { ResourceHeaderName = "" };
            }

            return bookingSettings;
        }

        public bool SaveBookingSettings(BookingSettings bookingSettings)
        {
            // Returns the data manager's result, which by its name either updates an existing
            // settings row or inserts a new one.
            return dataManager.UpdateOrInsertBookingSettings(bookingSettings);
        }

        #endregion 

        /// <summary>
        /// Forwards to the data manager with no transaction here.
        /// </summary>
        public ValsaVex.Data.Setup SetupInfromation()
        {
            return dataManager.GetSetupInfrmation();
        }

        /// <summary>
        /// Returns the freight account reference from the data manager as it is.
        /// </summary>
        public ValsaVex.Maintenance.Data.RefAccountRef GetFreightAccountReference()
        {
            return dataManager.GetFreightAccountReference();
        }

        /// <summary>
        /// Passes the sales rep name through and returns the matching Branch list.
        /// </summary>
        public IList<Branch> GetSalesrepByName(string salesrepname)
        {
            return dataManager.GetSalesrepByName(salesrepname);
        }

        /// <summary>
        /// Returns the full branch list from the data manager.
        /// </summary>
        public IList<ValsaVex.Data.SalesRepList> GetListOfBranches()
        {
            return dataManager.GetListOfBranches();
        }

        /// <summary>
        /// Returns all branch profiles from the data manager.
        /// </summary>
        public IList<BranchProfiles> GetBranchProfileList()
        {
            return dataManager.GetBranchProfileList();
        }

        /// <summary>
        /// Branch lookup by name, forwarded without validation.
        /// </summary>
        public IList<ValsaVex.Data.SalesRepList> GetBranchByName(string branchname)
        {
            return dataManager.GetBranchByName(branchname);
        }

         /// <summary>
         /// Branch lookup by branch name together with profile name, forwarded as given.
         /// </summary>
         public IList<ValsaVex.Data.SalesRepList> GetBranchByNameAndProfileName(string branchname, string branchprofilename)
        {
            return dataManager.GetBranchByNameAndProfileName(branchname, branchprofilename);
        }
        /// <summary>
        /// The profile id is passed as a string, exactly as the caller supplies it.
        /// </summary>
        public BranchProfiles GetBranchProfileById(string profileid)
        {
            return dataManager.GetBranchProfileById(profileid);
        }

        /// <summary>
        /// Forwards the new branch to the data manager and returns its result, without validation
        /// or audit here.
        /// </summary>
        public ValsaVex.Data.SalesRepList AddNewBranchInformation(ValsaVex.Data.SalesRepList branchinfrmation)
        {
                                   
            return dataManager.AddBranchInformation(branchinfrmation);
        }

        /// <summary>
        /// Branch lookup by branch code, forwarded unchanged.
        /// </summary>
        public ValsaVex.Data.SalesRepList GetBranchByBranchCode(string branchcode)
        {
            return dataManager.GetBranchByBranchcode(branchcode);
        }

        /// <summary>
        /// Branch lookup by record id, forwarded unchanged.
        /// </summary>
        public ValsaVex.Data.SalesRepList GetBranchByBranchRecordId(int storerecordid)
        {
            return dataManager.GetBranchByBranchRecordId(storerecordid);
        }

      
    }
}
