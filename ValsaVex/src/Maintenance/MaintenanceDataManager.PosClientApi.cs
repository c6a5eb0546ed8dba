/*
 * Serves a POS client by reading and changing records through the ClientContext data context: sync
 * area filtering, product catalogue reads and inserts, category and barcode lookups, cash-open
 * adjustments for daily reconciliation, speed-button group lists, and image-flag toggles. Most
 * list methods return null rather than an empty list, so callers must check for null before they
 * enumerate. Adding a product saves in several steps: the product row, a log row, a sync-profiler
 * call, one profile row per branch, and profile log rows. Each step calls SubmitChanges on its
 * own, so a failure late in the sequence leaves the earlier rows saved. The cash add and remove
 * methods save the changed detail first, then write an audit row through
 * DailyCashAdjustmentRecord, then map the entity to the public model.
 */
#region Refference
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Collections;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using System.Data.Linq;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Sales.Data;
using ValsaVex.LogActivities;
using ValsaVex.Tool.GlobalEnumeration;
using System.Data;
using System.Data.SqlClient;
#endregion

namespace ValsaVex.Maintenance
{
    /// <summary>
    /// Default data manager for ValsaVex.Maintenance module
    /// </summary>
    public partial class MaintenanceDataManager : DataManager
    {
        #region POS Client(Varien Local) API

        #region method for sync
        /// <summary>
        /// This method is used to obtain all areas which is requsted by 
        /// clients 
        /// </summary>
        /// <param name="syncNameRequiredCollection"></param>
        /// <returns></returns>
        public IList<AreaToSync> ObtainAreasToBeSync(ArrayList syncNameRequiredCollection, string deviceidentificationnumber)
        {
            //to collect all areas that need to be synchronized
            ArrayList syncNameCollections = syncNameRequiredCollection;
            string deviceNumberStr = deviceidentificationnumber;
            //list to be returned
            List<AreaToSync> _listAreasToSync = new List<AreaToSync>();

            // A null or empty request skips every lookup and returns null, the same result as a
            // request where no area needs syncing.
            if ((syncNameCollections != null) && (syncNameCollections.Count > 0))
            {
                //loop syncnamecollection
                foreach (Object obj in syncNameCollections)
                {
                    // Each element is turned into text with ToString, so a null element throws
                    // NullReferenceException before parsing.
                    string syncArea = obj.ToString();
                    // The parse ignores case, so "customerlist" and "CustomerList" both give the
                    // same enum member. Text that names no member makes Enum.Parse throw
                    // ArgumentException, which ends the whole call and discards any areas already
                    // collected.
                    DataSyncOperationFlagCollection dataSyncOperationFlagCollection = (DataSyncOperationFlagCollection)Enum.Parse(typeof(DataSyncOperationFlagCollection), syncArea, true);
                    // Every case has the same shape: ask the per-device flag check whether that
                    // area is pending for this device and, if so, record it. Enum members without
                    // a case are parsed but never added.
                    switch (dataSyncOperationFlagCollection)
                    {
                        case DataSyncOperationFlagCollection.ProductgGroupList:
                            // The lookup passes the enum's own member name rather than the
                            // client's text, so the flag check always receives the canonical
                            // spelling whatever casing the client sent.
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductgGroupList.ToString(), deviceNumberStr))
                            {
                                // AreaName keeps the client's original text. A request for
                                // "customerlist" that is pending is returned as "customerlist",
                                // not "CustomerList".
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ProductCatalogueSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductCatalogueSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ProductCategoryZeroLatest:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductCategoryZeroLatest.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.SupplierLatest:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.SupplierLatest.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.CustomerList:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.CustomerList.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ResourceHeaderSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ResourceHeaderSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ComboProductSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ComboProductSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ProductBarcodeAllocationSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductBarcodeAllocationSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ProductPropertyCatAllocationSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductPropertyCatAllocationSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ProductItemSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductItemSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ProductItemGroupItemSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductItemGroupItemSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ProductItemGroupSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductItemGroupSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.ProductItemStandardSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.ProductItemStandardSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.PrintConfigurationSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.PrintConfigurationSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.PrintCategorySync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.PrintCategorySync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.PrintSubCategorySync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.PrintSubCategorySync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.PaymentTypeListSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.PaymentTypeListSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                        case DataSyncOperationFlagCollection.BranchListSync:
                            if (ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(DataSyncOperationFlagCollection.BranchListSync.ToString(), deviceNumberStr))
                            {
                                _listAreasToSync.Add(new AreaToSync() { AreaName = syncArea });
                            }
                            break;
                    }
                }

                // The list is non-empty here, or null when no requested area was flagged for the
                // device.
                return _listAreasToSync.Count > 0 ? _listAreasToSync : null;
            }

            return null;
        }
        #endregion

        #region product catalogue by POS
        /// <summary>
        /// This method is used to get all records,
        /// UTC Support Only
        /// </summary>
        /// <param name="lastdatemodifiedutc"></param>
        /// <returns></returns>
        public IList<AccTypeList> GetProductCatalogueListUTC(DateTimeOffset? lastdatemodifiedutc)
        {
            // The same context instance is used for both queries below and for the image URI
            // lookup on each item.
            CpContext _context = this.ClientContext;
            bool isDateExist = lastdatemodifiedutc.HasValue;

            // Both branches call ToList inside this using block, so the database reads run while
            // the scope from CreateNoLockTransaction is still open. It is disposed only after the
            // return value has been built.
            using (CreateNoLockTransaction())
            {
                if (isDateExist)
                {
                    // With a date, only rows that match the UTC date predicate are loaded, which
                    // lets the client fetch just the changes since its last sync.
                    List<AccTypeList> _noAccTypeInformations = _context.AccTypeLists
                                                         .Where(AccTypeListPredicate.isCreatedDateGreaterUTC(lastdatemodifiedutc.Value))
                                                         .ToList();

                    if ((_noAccTypeInformations.Count > 0) && (_noAccTypeInformations != null))
                    {
                        foreach (AccTypeList lst in _noAccTypeInformations)
                        {
                            // An image URI is built only for products flagged as having an image.
                            // It comes from the client connection name plus the product barcode,
                            // and the value is set on the loaded entity in memory.
                            if (lst.ImageAvailable)
                            {
                                lst.Image = lst.ImageUri(DbFactory.Instance.ClientConnectionName, lst.AccBarcode);
                            }
                        }
                    }

                    // An empty filtered result is returned as null rather than as an empty list.
                    return _noAccTypeInformations.Any() ? _noAccTypeInformations : null;
                }

                // Without a date, every catalogue row is returned in Id order. Image is not filled
                // on this path, unlike the dated path above.
                var _productCatalogueList = _context.AccTypeLists.OrderBy(u => u.Id).ToList();
                return _productCatalogueList.Any() ? _productCatalogueList.ToList() : null;
            }
        }

        /// <summary>
        /// This method is used to validate barcode if exist when 
        /// adding information by POS API
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public AccTypeList ValidateProductBybarcode(string barcode)
        {
            // SingleOrDefault returns null when no product matches the barcode predicate, and
            // throws InvalidOperationException when more than one row matches.
            return ClientContext.AccTypeLists.Where(AccTypeListPredicate.IsBarcodeExist(barcode)).SingleOrDefault();
        }

        /// <summary>
        /// This method is used to add new product information
        /// </summary>
        /// <param name="productInformation"></param>
        public AccTypeList AddProductInformation(AccTypeList productInformation)
        {
            CpContext _context = ClientContext;
            // The duplicate check compares AccBarcode exactly, with no trimming. An existing
            // barcode makes the method return null without writing anything.
            if (!_context.AccTypeLists.Where(k => k.AccBarcode == productInformation.AccBarcode).Any())
            {
                // The UTC modified stamp is set before the insert, so the stored row already
                // carries it when the dated catalogue query above filters by date.
                productInformation.ModifiedDateUTC = DateTime.UtcNow;

                _context.AccTypeLists.InsertOnSubmit(productInformation);
                // The product is committed here on its own. Later steps that throw do not undo
                // this insert.
                _context.SubmitChanges();

                #region logging
                // Empty or whitespace screenname, username and branchcode fields fall back to "",
                // "api" and "" in the log entry. The row is written only when LogEntryAction
                // returns a non-null entry.
                LogFile loginformation = LogActivityExtension.LogEntryAction(LogAction.AddProduct, !string.IsNullOrWhiteSpace(screenname) ? screenname : "", LogActivityExtension.ProductLogDetails(productInformation), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", "");
                if (loginformation != null)
                {
                    _context.LogFiles.InsertOnSubmit(loginformation);
                    _context.SubmitChanges();
                }
                #endregion

                #region sync flag
                // Called after the product is committed, passing the product's Type, and before
                // branch profiles are created.
                AddtAccTypeProfiler(productInformation.Type);
                #endregion

                #region product profile parts
                List<AccTypeProfile> _accTypeProfiles = new List<AccTypeProfile>();
                // Every branch profile gets one new product profile. With three branches, three
                // AccTypeProfile rows are queued. With no branches, none are queued, and no
                // profile logging runs.
                List<BranchProfiles> _branchProfileList = _context.BranchProfiles.ToList();
                if (_branchProfileList.Count > 0)
                {
                    //loop each of the branch
                    foreach (var it in _branchProfileList)
                    {
                        string branchProfileId = it.BranchProfileID.ToString();
                        // The new profiles start with MinStock 1, MaxStock 5 and Discontinued
                        // true, and are keyed to the branch by the text form of its
                        // BranchProfileID.
                        _accTypeProfiles.Add(new AccTypeProfile() { BranchProfileID = branchProfileId, AccType = productInformation.Type, MinStock = 1, MaxStock = 5, Discontinued = true });
                    }
                }

                //check list added to the branch profile may available
                //or not
                if (_accTypeProfiles.Any())
                {
                    // All profile rows are inserted in a single SubmitChanges call, separate from
                    // the product insert above.
                    _context.AccTypeProfiles.InsertAllOnSubmit(_accTypeProfiles);
                    _context.SubmitChanges();

                    #region logging product profile
                    if ((_accTypeProfiles != null) && (_accTypeProfiles.Count > 0))
                    {
                        // One user activity is built from the new profiles and then converted into
                        // LogFile rows. The log rows are saved only when both the activity list
                        // and the converted list are non-empty.
                        List<UserLogActivity> profileLogActivityList = LogActivityExtension.ProductProfileLogDetail(_accTypeProfiles, LogAction.AddProductProfile, "Add", !string.IsNullOrWhiteSpace(username) ? username : "api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "");
                        if ((profileLogActivityList != null) && (profileLogActivityList.Count > 0))
                        {
                            var profileLogList = LogActivityExtension.LogFileListByUserActivityList(profileLogActivityList);
                            if ((profileLogList != null) && (profileLogList.Count > 0))
                            {
                                _context.LogFiles.InsertAllOnSubmit(profileLogList);
                                _context.SubmitChanges();
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                // The same object that was passed in is returned, now tracked by the context and
                // carrying the values set on insert.
                return productInformation;
            }

            // Reached only when a product with the same barcode already exists.
            return null;
        }

        /// <summary>
        /// This method is used to get information of category by recordid
        /// </summary>
        /// <param name="recordid"></param>
        /// <returns></returns>
        public AccCat0 GetAccCatZeroCountByRecordId(int recordid)
        {
            // The lookup uses AccCat0Predicate.IsCategoryIdAvailable. SingleOrDefault gives null
            // for no match and throws when more than one category matches.
            return ClientContext.AccCat0.Where(AccCat0Predicate.IsCategoryIdAvailable(recordid)).SingleOrDefault();
        }

        /// <summary>
        /// Runs the same predicate and query as GetAccCatZeroCountByRecordId, so the same argument
        /// gives the same category.
        /// </summary>
        public AccCat0 GetMasterCategoryByRercordCode(int recordcode)
        {
            return ClientContext.AccCat0.Where(AccCat0Predicate.IsCategoryIdAvailable(recordcode)).SingleOrDefault();
        }

        /// <summary>
        /// This method is used to get number of category count by decription,
        /// used by POS by for validation purpose
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public int GetAccCatZeroCountByDescription(string description)
        {
            // Returns a row count rather than a flag. A value above zero means the description is
            // already used by at least one category.
            return ClientContext.AccCat0.Where(AccCat0Predicate.IsCategoryAvailable(description)).Count();
        }

        /// <summary>
        /// This method is used to get information of category by description,
        /// POS side used as validation purpose
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public int GetAccCat0CountByDescription(string description)
        {
            // Runs the same predicate as GetAccCatZeroCountByDescription and returns the same
            // count for the same description.
            return ClientContext.AccCat0.Where(AccCat0Predicate.IsCategoryAvailable(description)).Count();
        }
        #endregion

        #region product by POS Cilent API
        /// <summary>
        /// This method is used to validate barcode if exist by client
        /// POS-API Used
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public bool GetProductByBarCode(string barcode)
        {
            // Only the incoming barcode is trimmed; stored barcodes are compared as they are. For
            // example, " 123 " matches a stored "123" but not a stored "123 ".
            return ClientContext.AccTypeLists.Where(i => i.AccBarcode == barcode.Trim()).Any();
        }
        #endregion

        #region daily reconciliation
        /// <summary>
        /// This method is used to add cash amount to the existing amount
        /// for denomination amount and amount open as a quick method
        /// No Live Update.
        /// </summary>
        /// <param name="dailyReconciliationCash"></param>
        /// <returns></returns>
        public ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationDetails DailyReconciliationAddCash(DailyReconciliationCash dailyReconciliationCash)
        {
            CpContext _context = ClientContext;

            //parameters from user
            int dailyRecDetailCodeParam = dailyReconciliationCash.DailyRecDetailCode;
            int masterCodeParam = dailyReconciliationCash.MasterCode;
            // UserName is trimmed before any lookup, so a null UserName throws
            // NullReferenceException and nothing is read or changed.
            string userNameParam = dailyReconciliationCash.UserName.Trim();

            //get daily detail information
            ValsaVex.Sales.Data.DailyReconciliationDetails dailyReconciliationDetails = _context.DailyReconciliationDetails
                                                                    .Where(DailyReconciliationDetailPredicate.isMasterCodeAndDSetailCodeExists(masterCodeParam, dailyRecDetailCodeParam))
                                                                    .SingleOrDefault();
            //prepare data for log
            decimal originalCashOpenStr;
            decimal updateCashOpenStr;

            //check if associate register and detail may exist
            if ((dailyReconciliationDetails != null) && (dailyReconciliationDetails.Code > 0))
            {
                //reite the original value of cashopen
                originalCashOpenStr = dailyReconciliationDetails.CashOpen;

                // Both values start as the current CashOpen. originalCashOpenStr keeps the value
                // before the change for the audit row, and updateCashOpenStr becomes the new
                // total.
                updateCashOpenStr = dailyReconciliationDetails.CashOpen;

                //assign and concatenate the current cash open with specific amount
                //it will only update on amount greater than 0
                if (dailyReconciliationCash.Amount > 0)
                {
                    // Only a positive amount is added. For example, CashOpen 100 with Amount 25
                    // becomes 125. A zero or negative amount leaves 100, but the row is still
                    // saved and audited below.
                    updateCashOpenStr += dailyReconciliationCash.Amount;
                }

                // Denomination is overwritten with the same new total, so after this call it
                // always equals CashOpen, whatever it held before.
                dailyReconciliationDetails.CashOpen = updateCashOpenStr;
                //update denomination should be the same
                dailyReconciliationDetails.Denomination = updateCashOpenStr;
                try
                {
                    // The detail change is committed before the audit row is written. If this save
                    // throws, the method returns null and no audit row is added.
                    _context.SubmitChanges();

                    //add cash for audit
                    DailyCashAdjustmentRecord(masterCodeParam, originalCashOpenStr, updateCashOpenStr, 1, userNameParam);

                    //parse to public
                    return DailyReconciliationDetailsParsePublic(dailyReconciliationDetails);
                }
                catch (Exception)
                {
                    // A failed save is reported to the caller only as null. The caller cannot tell
                    // it apart from a missing detail record.
                    return null;
                }
            }

            //return a null usually the information is not enough
            return null;
        }

        /// <summary>
        /// This method is used to add record for cash audit added and removed
        /// </summary>
        /// <param name="mastercode"></param>
        /// <param name="originalamount"></param>
        /// <param name="adjustmentamount"></param>
        public void DailyCashAdjustmentRecord(int mastercode, decimal originalamount, decimal adjustmentamount, int operation, string username)
        {
            CpContext _context = ClientContext;
            // The audit row stores the old total and the new total rather than the difference.
            // Operation is 1 when called from the add method and 2 from the remove method, and
            // CreatedDate uses local server time.
            Sales.Data.DailyReconciliationCashAdjustment cashAuditAdjustment = new Sales.Data.DailyReconciliationCashAdjustment
            {
                Code = 0,
                MasterCode = mastercode,
                OriginalAmount = originalamount,
                AdjustmentAmount = adjustmentamount,
                Operation = operation,
                UserName = username,
                CreatedDate = DateTime.Now
            };

            // Any exception from saving the audit row is caught and dropped. The caller gets no
            // signal, and the detail change it has already committed stays in place.
            try
            {
                _context.DailyReconciliationCashAdjustment.InsertOnSubmit(cashAuditAdjustment);
                _context.SubmitChanges();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This method is used to remove the cash amount accociated with the existing amount
        /// from denomination amount and amount open as a quick method
        /// No Live Update.
        /// </summary>
        /// <param name="dailyReconciliationCash"></param>
        /// <returns></returns>
        public ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationDetails DailyReconciliationRemoveCash(DailyReconciliationCash dailyReconciliationCash)
        {
            CpContext _context = ClientContext;

            //parameters from user
            int dailyRecDetailCodeParam = dailyReconciliationCash.DailyRecDetailCode;
            int masterCodeParam = dailyReconciliationCash.MasterCode;
            // As in the add method, a null UserName throws NullReferenceException here before any
            // lookup.
            string userNameParam = dailyReconciliationCash.UserName.Trim();

            //get daily detail information
            ValsaVex.Sales.Data.DailyReconciliationDetails dailyReconciliationDetails = _context.DailyReconciliationDetails
                                                                    .Where(DailyReconciliationDetailPredicate.isMasterCodeAndDSetailCodeExists(masterCodeParam, dailyRecDetailCodeParam))
                                                                    .SingleOrDefault();

            //prepare data for log
            decimal originalCashOpenStr;
            decimal updateCashOpenStr;

            //check if associate register and detail may exist
            if ((dailyReconciliationDetails != null) && (dailyReconciliationDetails.Code > 0))
            {
                //reite the original value of cashopen
                originalCashOpenStr = dailyReconciliationDetails.CashOpen;

                // originalCashOpenStr keeps the value before the change for the audit row, and
                // updateCashOpenStr is reduced below.
                updateCashOpenStr = dailyReconciliationDetails.CashOpen;

                //deduct the specific amount from the current cash open
                //it will only update on cash open greater than 0
                if (updateCashOpenStr > 0)
                {
                    // Deduction happens only when the current total is above zero. A total that is
                    // already zero or below is saved unchanged.
                    updateCashOpenStr -= dailyReconciliationCash.Amount;

                    // The result is clamped at zero. For example, CashOpen 50 with Amount 80 gives
                    // -30, which is stored as 0, and the audit row records 50 and 0 with operation
                    // 2.
                    if (updateCashOpenStr < 0)
                    {
                        updateCashOpenStr = 0;
                    }
                }

                // CashOpen and Denomination are both set to the clamped total, keeping the two
                // fields equal as the add method does.
                dailyReconciliationDetails.CashOpen = updateCashOpenStr;
                //update denomination should be the same
                dailyReconciliationDetails.Denomination = updateCashOpenStr;
                try
                {

                    // The detail is saved before the audit row, as in the add method. A failed
                    // save returns null and writes no audit row.
                    _context.SubmitChanges();

                    //add cash for audit
                    DailyCashAdjustmentRecord(masterCodeParam, originalCashOpenStr, updateCashOpenStr, 2, userNameParam);

                    //parse to public
                    return DailyReconciliationDetailsParsePublic(dailyReconciliationDetails);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            //return a null usually the information is not enough
            return null;
        }

        /// <summary>
        /// This method is used to parse data detail information
        /// common data collection was shared
        /// </summary>
        /// <param name="details"></param>
        /// <returns></returns>
        public ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationDetails DailyReconciliationDetailsParsePublic(ValsaVex.Sales.Data.DailyReconciliationDetails details)
        {
            // The entity is copied field by field into the public model, and the entity's
            // PreviousCash becomes CashPrevious. A null argument throws NullReferenceException.
            return new ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationDetails
            {
                Code = details.Code,
                CashBalance = details.CashBalance,
                CashBank = details.CashBank,
                CashClose = details.CashClose,
                CashOpen = details.CashOpen,
                CashPrevious = details.PreviousCash,
                Denomination = details.Denomination,
                MasterCode = details.MasterCode
            };
        }
        #endregion

        #region product catalogue(pc)
        /// <summary>
        /// This method is used to validate supplier code for product catalogue
        /// </summary>
        /// <param name="supplierProductCode"></param>
        /// <returns></returns>
        public bool IsProductSupplierCodeExists(string supplierProductCode)
        {
            // The incoming supplier code is trimmed, but stored SupProdCode values are compared as
            // they are.
            return ClientContext.AccTypeLists.Where(o => o.SupProdCode == supplierProductCode.Trim()).Count() > 0;
        }

        /// <summary>
        /// This method is used to validate product type text based on what is available
        /// </summary>
        /// <param name="productTypeText"></param>
        /// <returns></returns>
        public bool IsProductTypeExists(string productTypeText)
        {
            // This matches on the product's Type field and trims only the argument. It is true
            // when at least one catalogue row has that type.
            return ClientContext.AccTypeLists.Where(l => l.Type == productTypeText.Trim()).Count() > 0;
        }
        #endregion

        #region group display
        /// <summary>
        /// This method is used to list all of the group items shown on display
        /// speed
        /// </summary>
        /// <returns></returns>
        public List<ProductGroupDisplay> ListGroupDisplaySpeed()
        {
            //get list of product group based on group speed
            List<ProductGroupDisplay> _productGroup = ClientContext.RefProductGroups
                                                       .Where(l => l.SpeedButtonRegion != string.Empty && l.SpeedButtonRegion != null) //validate item is not empty or null
                                                        .Select(l => new ProductGroupDisplay { ProductGroup = l.ProdGroup, Category = l.Cat0, SpeedButtonRegion = l.SpeedButtonRegion, GST = l.GST.ToString() })
                                                        .ToList();

            //validate any retrieve list of record
            if (_productGroup != null && _productGroup.Count() > 0)
            {
                // Only groups whose SpeedButtonRegion is neither null nor empty reach this list.
                // GST is converted to text for the display model.
                return _productGroup;
            }

            // No group with a speed button region gives null rather than an empty list.
            return null;
        }
        #endregion

        #region updating flag
        /// <summary>
        /// This method is used to update product item image flag
        /// </summary>
        /// <param name="productItemBarCode"></param>
        /// <param name="productItemCode"></param>
        /// <param name="imageoperationflag"></param>
        public void UpdateProductItemImageFlag(string productItemBarCode, int productItemCode, int imageoperationflag)
        {
            CpContext _context = ClientContext;
            // Both the item code and the barcode must match the same row. SingleOrDefault throws
            // if more than one row matches both.
            ProductItem _productItem = _context.ProductItem
                                       .Where(ProductItemPredicate.isCodeExists(productItemCode))
                                       .Where(ProductItemPredicate.IsBarcodeExists(productItemBarCode))
                                       .SingleOrDefault();

            if ((_productItem != null) && _productItem.Code > 0)
            {
                // Flag 1 clears the image flag and 2 sets it. Any other value leaves the flag
                // unchanged, but LastUpdated is still stamped and the row is still saved.
                switch (imageoperationflag)
                {
                    case 1: //false
                        _productItem.ItemImageAvailable = false;
                        break;
                    case 2: //true
                        _productItem.ItemImageAvailable = true;
                        break;
                }
                // The timestamp uses local server time and is set whenever a matching item is
                // found, even if the flag did not change.
                _productItem.LastUpdated = DateTime.Now;
                _context.SubmitChanges();
            }
        }

        /// <summary>
        /// This method is used to update product catalogue image flag
        /// </summary>
        /// <param name="productbarcode"></param>
        /// <param name="productcode"></param>
        public void ProductCatalogueUpdateImageFalg(string productbarcode, int productcode, int imageoperationvalue)
        {
            CpContext _context = ClientContext;
            // The product must match both the barcode and the code. If no row matches, nothing is
            // changed and no error is raised.
            AccTypeList _accProduct = _context.AccTypeLists.Where(AccTypeListPredicate.IsBarcodeExist(productbarcode))
                                        .Where(AccTypeListPredicate.isCodeExist(productcode))
                                        .SingleOrDefault();
            if (_accProduct != null && _accProduct.Id > 0)
            {
                // The same mapping is used here: 1 clears ImageAvailable, 2 sets it, and other
                // values change nothing except LastModified.
                switch (imageoperationvalue)
                {
                    case 1: //false
                        _accProduct.ImageAvailable = false;
                        break;

                    case 2: //true
                        _accProduct.ImageAvailable = true;
                        break;
                }
                // LastModified is set in local time on every call that finds a product, even when
                // the operation value left the flag as it was.
                _accProduct.LastModified = DateTime.Now;
                _context.SubmitChanges();
            }
        }

        /// <summary>
        /// This method is used to update user upload information
        /// </summary>
        /// <param name="useridnumber"></param>
        /// <param name="username"></param>
        public void UpdateUserPhotoUploadedFlag(int useridnumber, string username, int imageUploaded)
        {
            // The lookup and the save run inside an ambient TransactionScope. The change becomes
            // permanent only if Complete is reached; otherwise disposing the scope rolls it back.
            using (TransactionScope scope = new TransactionScope())
            {
                //get data context
                CpContext _context = ClientContext;
                // The user is found by id only. The username parameter plays no part in the
                // lookup.
                Usr _usrInformation = _context.Usrs.Where(UsrPredicate.IdIs(useridnumber)).SingleOrDefault();

                if (_usrInformation != null)
                {
                    // 1 clears ImageAvailable and 2 sets it. Other values leave the flag as it was
                    // but still update LastModified.
                    switch (imageUploaded)
                    {
                        case 1://false
                            _usrInformation.ImageAvailable = false;
                            break;
                        case 2://true
                            _usrInformation.ImageAvailable = true;
                            break;
                    }
                    _usrInformation.LastModified = DateTime.Now;
                    _context.SubmitChanges();
                }

                // When no user matches, the scope still completes, committing a transaction that
                // made no changes.
                try
                {
                    // If SubmitChanges threw above, control never gets here. The using block then
                    // disposes the scope without Complete, and the update is rolled back.
                    scope.Complete();
                }
                catch
                {
                    // If Complete throws, the scope is disposed here without rethrowing, so the
                    // caller sees no error. The using block disposes it a second time on exit.
                    scope.Dispose();
                }
            }
        }
        #endregion
        #endregion
    }
}
