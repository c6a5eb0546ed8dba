/*
 * Reads recently changed rows from the combo, property-category and delete-log tables of the
 * ClientContext data context, and deletes customer, supplier and branch rows while recording each
 * deletion. Each read method takes a nullable DateTime or DateTimeOffset. With a value it filters
 * through a predicate from the matching ...Predicate class; with null it returns the whole table.
 * The composite combo readers start from the plain combo readers, then run one allocation query
 * per combo to attach its items. The delete methods submit the removal first, then queue a
 * DeleteLogEntryDataSummary row and a LogFiles row built by LogActivityExtension, using the user,
 * branch and screen values held on this instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Text;
using ValsaVex.CardFile.Data;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.LogActivities;
using ValsaVex.LogError;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Tool.GlobalEnumeration;

namespace ValsaVex.Maintenance
{

    public partial class MaintenanceDataManager : DataManager
    {
        #region "Combo Product"

        /// <summary>
        /// Builds one ProductComboAttachment per combo changed after the given UTC moment, or per
        /// combo in the table when the argument is null. Returns null, not an empty list, when no
        /// combo matches, so callers must null-check before iterating.
        /// </summary>
        public IList<ProductComboAttachment> GetComboProductCompositeListbyModifiedDateUTC(DateTimeOffset? modifieddateutc)
        {


            var scproduantregdc = ClientContext;

            var finalcombolistset = new List<ProductComboAttachment>();

            // Runs the combo query and materializes it. The allocation lookups below then run
            // against the same context, one query per combo.
            var productcombolist = GetComboProductListbyModifiedDateUTC(modifieddateutc);




            // The null check is defensive, since the helper always returns a list. In practice
            // this test only separates an empty result, which yields null, from a non-empty one.
            if (productcombolist != null && productcombolist.Count > 0)
            {
                foreach (var prodcombolistitem in productcombolist)
                {
                    var copyprodlistitem = prodcombolistitem;

                    var finalcallocationprodset = new ProductComboAttachment();
                    // Copies the combo into a fresh ProductPropertyCombo rather than attaching the
                    // context-tracked entity. LastUpdated stays null when the source has none.
                    finalcallocationprodset.Combo = new ProductPropertyCombo
                    {
                        ComboId = copyprodlistitem.ComboId,
                        ComboProductBarcode = copyprodlistitem.ComboProductBarcode,
                        ParentSegmentCode = prodcombolistitem.ParentSegmentCode,
                        ProductParentBarcode = copyprodlistitem.ProductParentBarcode,
                        RetailPrice = copyprodlistitem.RetailPrice,
                        TaxAmount = copyprodlistitem.TaxAmount,
                        ProductComboCategoryList = copyprodlistitem.ProductComboCategoryList,
                        CreatedDate = copyprodlistitem.CreatedDate,
                        LastUpdated = copyprodlistitem.LastUpdated != null ? copyprodlistitem.LastUpdated.Value : (DateTime?)null
                    };


                    // Initialized before the lookup so a combo with no allocations still carries
                    // an empty ComboItems list rather than null.
                    finalcallocationprodset.ComboItems = new List<ProductComboAllocation>();

                    // Both ProductComboAllocationPredicate filters are applied, built from this
                    // combo's ComboId and ComboProductBarcode. ToList runs the query immediately,
                    // inside this loop iteration.
                    var productcallocationlist = scproduantregdc.ProductComboAllocation.Where(ProductComboAllocationPredicate.isComboParentCode(copyprodlistitem.ComboId))
                                                     .Where(ProductComboAllocationPredicate.isComboProductBarCodeExists(copyprodlistitem.ComboProductBarcode)).ToList();

                    if (productcallocationlist != null && productcallocationlist.Count > 0)
                    {

                        // Each allocation is copied into a new object. A missing CreatedDate is
                        // replaced by DateTime.Now at copy time. For example, a row with a null
                        // CreatedDate read at 10:15 local time comes back stamped 10:15, while
                        // LastUpdated keeps its null.
                        finalcallocationprodset.ComboItems.AddRange(productcallocationlist.Select(ccombitem => new ProductComboAllocation
                        {
                            ComboCode = ccombitem.ComboCode,
                            ComboCategoryName = ccombitem.ComboCategoryName,
                            ComboParentCode = ccombitem.ComboParentCode,
                            ComboProductBarCode = ccombitem.ComboProductBarCode,
                            ParentBarCode = ccombitem.ParentBarCode,
                            ComboShortName = ccombitem.ComboShortName,
                            ParentSegmentCode = ccombitem.ParentSegmentCode,
                            CreatedDate = ccombitem.CreatedDate != null ? ccombitem.CreatedDate.Value : DateTime.Now,
                            LastUpdated = ccombitem.LastUpdated != null ? ccombitem.LastUpdated.Value : (DateTime?)null,
                        }));


                    }


                    if (finalcallocationprodset != null)
                    {
                        finalcombolistset.Add(finalcallocationprodset);
                    }

                }

                // One attachment per combo row, in the order the combo query returned them.
                return finalcombolistset;
            }

            return null;
        }

        /// <summary>
        /// Same assembly as GetComboProductCompositeListbyModifiedDateUTC, but the combos come from
        /// GetComboProductListbyModifiedDate with a local DateTime cut-off. It returns null on an
        /// empty result in the same way.
        /// </summary>
        public IList<ProductComboAttachment> GetComboProductCompositeListbyModifiedDate(DateTime? modifieddate)
        {

            var scproduantregdc = ClientContext;

            var finalcombolistset = new List<ProductComboAttachment>();

            var productcombolist = GetComboProductListbyModifiedDate(modifieddate);




            if (productcombolist != null && productcombolist.Count > 0)
            {
                foreach (var prodcombolistitem in productcombolist)
                {
                    var copyprodlistitem = prodcombolistitem;

                    var finalcallocationprodset = new ProductComboAttachment();
                    finalcallocationprodset.Combo = new ProductPropertyCombo
                    {
                        ComboId = copyprodlistitem.ComboId,
                        ComboProductBarcode = copyprodlistitem.ComboProductBarcode,
                        ParentSegmentCode = prodcombolistitem.ParentSegmentCode,
                        ProductParentBarcode = copyprodlistitem.ProductParentBarcode,
                        RetailPrice = copyprodlistitem.RetailPrice,
                        TaxAmount = copyprodlistitem.TaxAmount,
                        ProductComboCategoryList = copyprodlistitem.ProductComboCategoryList,
                        CreatedDate = copyprodlistitem.CreatedDate,
                        LastUpdated = copyprodlistitem.LastUpdated != null ? copyprodlistitem.LastUpdated.Value : (DateTime?)null
                    };


                    finalcallocationprodset.ComboItems = new List<ProductComboAllocation>();

                    var productcallocationlist = scproduantregdc.ProductComboAllocation.Where(ProductComboAllocationPredicate.isComboParentCode(copyprodlistitem.ComboId))
                                                     .Where(ProductComboAllocationPredicate.isComboProductBarCodeExists(copyprodlistitem.ComboProductBarcode)).ToList();

                    if (productcallocationlist != null && productcallocationlist.Count > 0)
                    {

                        finalcallocationprodset.ComboItems.AddRange(productcallocationlist.Select(ccombitem => new ProductComboAllocation
                        {
                            ComboCode = ccombitem.ComboCode,
                            ComboCategoryName = ccombitem.ComboCategoryName,
                            ComboParentCode = ccombitem.ComboParentCode,
                            ComboProductBarCode = ccombitem.ComboProductBarCode,
                            ParentBarCode = ccombitem.ParentBarCode,
                            ComboShortName = ccombitem.ComboShortName,
                            ParentSegmentCode = ccombitem.ParentSegmentCode,
                            CreatedDate = ccombitem.CreatedDate != null ? ccombitem.CreatedDate.Value : DateTime.Now,
                            LastUpdated = ccombitem.LastUpdated != null ? ccombitem.LastUpdated.Value : (DateTime?)null,
                        }));


                    }


                    if (finalcallocationprodset != null)
                    {
                        finalcombolistset.Add(finalcallocationprodset);
                    }

                }

                return finalcombolistset;
            }

            return null;
        }



        /// <summary>
        /// Returns every allocation row when modifieddate is null. Otherwise it returns the rows
        /// accepted by isLastModifiedDateGreate for that date. ToList executes the query here, and
        /// an empty table gives an empty list.
        /// </summary>
        public IList<ProductComboAllocation> GetComboProductAllocationListbyModifiedDate(DateTime? modifieddate)
        {
            var modified = modifieddate != null;

            var scproduantregdc = ClientContext;

            IEnumerable<ProductComboAllocation> template = null;

            if (modified)
            {
                template = scproduantregdc.ProductComboAllocation.Where(ProductComboAllocationPredicate.isLastModifiedDateGreate(modifieddate.Value));
            }
            else
            {
                template = scproduantregdc.ProductComboAllocation;
            }

            return template.ToList();
        }
        #endregion

        #region "Delete Log Files"

        /// <summary>
        /// Returns delete-log summaries created after requesteddate, or all summaries when it is
        /// null. Unlike the combo and category readers, an empty result comes back as null.
        /// </summary>
        public IList<DeleteLogEntryDataSummary> GetDeletedDataSummary(DateTime? requesteddate)
        {
            var bylatest = requesteddate != null;

            var trainigposientregdc = ClientContext;


            IEnumerable<DeleteLogEntryDataSummary> templatedata;

            // The unfiltered branch materializes with ToList inside this block. The filtered
            // branch assigns a query that is enumerated later, by Count and ToList.
            using (DataManager.CreateNoLockTransaction())
            {
                if (bylatest)
                {
                    templatedata = trainigposientregdc.DeleteLogEntryDataSummary.Where(
                        DeleteLogEntryDataSummaryPredicate.isCreatedDateGreater(requesteddate.Value));
                }
                else
                {
                    templatedata = trainigposientregdc.DeleteLogEntryDataSummary.ToList();
                }
            }

            // Count and then ToList each enumerate templatedata. For the filtered branch, that
            // means the query is sent to the context twice.
            if (templatedata == null || templatedata.Count() <= 0) return null;
            return templatedata.ToList();

        }

        /// <summary>
        /// UTC counterpart of GetDeletedDataSummary, filtering with isCreatedDateGreaterUTC on a
        /// DateTimeOffset. It also returns null for an empty result.
        /// </summary>
        public IList<DeleteLogEntryDataSummary> GetDeletedDataSummaryUTC(DateTimeOffset? requesteddateUTC)
        {
            var bylatest = requesteddateUTC != null;

            var trainigposientregdc = ClientContext;


            IEnumerable<DeleteLogEntryDataSummary> templatedata;

            using (DataManager.CreateNoLockTransaction())
            {
                if (bylatest)
                {
                    templatedata = trainigposientregdc.DeleteLogEntryDataSummary.Where(
                        DeleteLogEntryDataSummaryPredicate.isCreatedDateGreaterUTC(requesteddateUTC.Value));
                }
                else
                {
                    templatedata = trainigposientregdc.DeleteLogEntryDataSummary.ToList();
                }
            }

            if (templatedata == null || templatedata.Count() <= 0) return null;
            return templatedata.ToList();
        }
        #endregion

        #region "Combo"
        /// <summary>
        /// Feeds GetComboProductCompositeListbyModifiedDateUTC. A null cut-off returns the whole
        /// ProductPropertyCombo table. An empty result is an empty list, which the composite caller
        /// turns into null.
        /// </summary>
        public IList<ProductPropertyCombo> GetComboProductListbyModifiedDateUTC(DateTimeOffset? modifieddateutc)
        {
            var modified = modifieddateutc != null;

            var scproduantregdc = ClientContext;

            IEnumerable<ProductPropertyCombo> template = null;

            if (modified)
            {
                template =
                    scproduantregdc.ProductPropertyCombo.Where(
                        ProductPropertyComboPredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
            }
            else
            {
                template = scproduantregdc.ProductPropertyCombo;
            }

            // ToList forces execution here, so callers receive rows already read from the context.
            return template.ToList();
        }

        /// <summary>
        /// Local-time counterpart feeding GetComboProductCompositeListbyModifiedDate. The filter is
        /// isLastModifiedDateGreate applied to the DateTime value.
        /// </summary>
        public IList<ProductPropertyCombo> GetComboProductListbyModifiedDate(DateTime? modifieddate)
        {
            var modified = modifieddate != null;

            var scproduantregdc = ClientContext;

            IEnumerable<ProductPropertyCombo> template = null;

            if (modified)
            {
                template = scproduantregdc.ProductPropertyCombo.Where(ProductPropertyComboPredicate.isLastModifiedDateGreate(modifieddate.Value));
            }
            else
            {
                template = scproduantregdc.ProductPropertyCombo;
            }

            return template.ToList();
        }
        #endregion

        #region "Property category"

        /// <summary>
        /// Returns PropertyCategory rows changed after the given local time, or all rows when the
        /// argument has no value. The list is built inside the using block, before the scope from
        /// CreateNoLockTransaction is disposed.
        /// </summary>
        public IList<PropertyCategory> GetProductPropertyListItemsmodified(DateTime? modifieddatetime)
        {
            var modified = modifieddatetime.HasValue;

            var scproduantregdc = ClientContext;

            IEnumerable<PropertyCategory> data = null;

            using (DataManager.CreateNoLockTransaction())
            {
                if (modified)
                {
                    data =
                        scproduantregdc.PropertyCategory.Where(
                            PropertyCategoryPredicate.isLastModifiedDateGreate(modifieddatetime.Value));
                }
                else
                {
                    data = scproduantregdc.PropertyCategory;
                }
                // Materializing here, rather than after the block, means the query runs while the
                // scope is still open. Returning from inside the using still disposes the scope.
                return data.ToList();
            }

        }

        /// <summary>
        /// UTC variant of GetProductPropertyListItemsmodified, using isModifieddateGreaterUTC. It
        /// has the same empty-list and whole-table behaviour.
        /// </summary>
        public IList<PropertyCategory> GetProductPropertyListItemsmodifiedUTC(DateTimeOffset? modifieddatetimeutc)
        {
            var modified = modifieddatetimeutc.HasValue;

            var scproduantregdc = ClientContext;

            IEnumerable<PropertyCategory> data = null;

            using (DataManager.CreateNoLockTransaction())
            {
                if (modified)
                {
                    data =
                        scproduantregdc.PropertyCategory.Where(
                            PropertyCategoryPredicate.isModifieddateGreaterUTC(modifieddatetimeutc.Value));
                }
                else
                {
                    data = scproduantregdc.PropertyCategory;
                }
                return data.ToList();
            }

        }


        #endregion

        #region "Property Category List"

        /// <summary>
        /// Returns ProductPropertyCategoryList rows. With no cut-off it returns the whole table,
        /// listed inside the CreateNoLockTransaction scope.
        /// </summary>
        public IList<ProductPropertyCategoryList> GetProductPropertyCategoryList(DateTime? modifieddatetime)
        {
            var modified = modifieddatetime.HasValue;

            var scproduantregdc = ClientContext;

            IEnumerable<ProductPropertyCategoryList> data = null;

            using (DataManager.CreateNoLockTransaction())
            {
                if (modified)
                {
                    // The nullable argument itself, not its Value, is handed to the predicate.
                    // This branch is only reached when HasValue is true.
                    data =
                        scproduantregdc.ProductPropertyCategoryList.Where(
                            ProductPropertyCategoryListPredicate.isLastModifiedDateGreate(modifieddatetime));
                }
                else
                {
                    data = scproduantregdc.ProductPropertyCategoryList;
                }
                return data.ToList();
            }

        }

        /// <summary>
        /// UTC variant of GetProductPropertyCategoryList, filtering with isModifieddateGreaterUTC
        /// on the unwrapped DateTimeOffset.
        /// </summary>
        public IList<ProductPropertyCategoryList> GetProductPropertyCategoryListUTC(DateTimeOffset? modifieddatetimeutc)
        {
            var modified = modifieddatetimeutc.HasValue;

            var scproduantregdc = ClientContext;

            IEnumerable<ProductPropertyCategoryList> data = null;

            using (DataManager.CreateNoLockTransaction())
            {
                if (modified)
                {
                    data =
                        scproduantregdc.ProductPropertyCategoryList.Where(
                            ProductPropertyCategoryListPredicate.isModifieddateGreaterUTC(modifieddatetimeutc.Value));
                }
                else
                {
                    data = scproduantregdc.ProductPropertyCategoryList;
                }
                return data.ToList();
            }

        }
        #endregion

        #region "Customer Actions"

        /// <summary>
        /// Formats a one-line description of a customer. Each labelled part is followed by
        /// GlobalEnumerationSettings.PaddingRightSpace3. A null customerentry throws, because its
        /// members are read without a check.
        /// </summary>
        public string CustomerLogDetails(Customers customerentry)
        {
            var loginfo = new StringBuilder();
            // Blank or null parts become empty strings, and the parts are joined without a
            // separator. Name "Ann" with Surname "Lee" gives "AnnLee"; a blank Surname gives just
            // "Ann".
            var customerfullname = (string.IsNullOrWhiteSpace(customerentry.Name) ? "" : customerentry.Name)
                                   + (string.IsNullOrWhiteSpace(customerentry.Surname) ? "" : customerentry.Surname);
            loginfo.AppendFormat("Record id: {0} {1}", customerentry.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            loginfo.AppendFormat("Customer Full Name: {0} {1}", customerfullname, GlobalEnumerationSettings.PaddingRightSpace3);

            // Address parts are concatenated the same way, with no spaces. Any part that is blank
            // or whitespace-only is simply dropped from the result.
            var address = (string.IsNullOrWhiteSpace(customerentry.Add) ? "" : customerentry.Add)
                          + (string.IsNullOrWhiteSpace(customerentry.Sub) ? "" : customerentry.Sub)
                          + (string.IsNullOrWhiteSpace(customerentry.State) ? "" : customerentry.State)
                          + (string.IsNullOrWhiteSpace(customerentry.PCode) ? "" : customerentry.PCode);

            loginfo.AppendFormat("Address: {0} {1}", address, GlobalEnumerationSettings.PaddingRightSpace3);

            return loginfo.ToString();
        }

         /// <summary>
         /// Falls back to "Api" when the backing username field is null, empty or whitespace;
         /// otherwise it returns the value trimmed of surrounding spaces.
         /// </summary>
         internal string UserName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(username)) return "Api";
                return username.Trim();
            }
        }

        /// <summary>
        /// Empty string when branchcode is blank; otherwise the trimmed value.
        /// DeleteBranchInformationByBranchRecordId reads this property, not its own local of the
        /// same name.
        /// </summary>
        internal string BranchCode
        {
            get
            {
                if (string.IsNullOrWhiteSpace(branchcode)) return "";
                return branchcode.Trim();
            }
        }

        /// <summary>
        /// Empty string when screenname is blank; otherwise the trimmed value, as passed to the
        /// customer delete log.
        /// </summary>
        internal string ScreenName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(screenname)) return "";
                return screenname.Trim();
            }
        }

        /// <summary>
        /// Deletes one customer and records the deletion. It returns true once the delete and
        /// logging steps finish, and false when no customer matches, when Code is not positive, or
        /// when anything inside the try throws.
        /// </summary>
        public bool RemoveCustomerByCustomerNumber(int customernumber)
        {
           
            var clientcontext = ClientContext;
            // SingleOrDefault is outside the try. If more than one row matches, its exception
            // propagates to the caller instead of returning false.
            var customerdeleteentry =
                clientcontext.Customers.Where(CustomersPredicate.IdIs(customernumber)).SingleOrDefault();

            if (customerdeleteentry != null && customerdeleteentry.Code > 0)
            {
                
                try
                {
                    clientcontext.Customers.DeleteOnSubmit(customerdeleteentry);
                    // The delete is committed here, before any logging. A later exception still
                    // returns false, although the customer row is already gone.
                    clientcontext.SubmitChanges();

                    //log the delete action
                    var deletelogentrydatasummary = LogActivityExtension.LogDeleteSummary(customerdeleteentry.Code,
                                           GlobalEnumerationSettings.DeleteTableLogAction.Customer);

                    if (deletelogentrydatasummary != null)
                    {
                        // The summary is only queued at this point. It is written by the
                        // SubmitChanges inside the log-entry block below.
                        clientcontext.DeleteLogEntryDataSummary.InsertOnSubmit(deletelogentrydatasummary);
                    }

                    // The log details come from LogActivityExtension.CustomerLogDetails, and the
                    // user, branch and screen values come from the trimmed properties above.
                    var logentry =
                        LogActivityExtension.LogEntryAction(Security.LogAction.CustomerDelete, ScreenName,
                                          LogActivityExtension.CustomerLogDetails(customerdeleteentry),
                                          GlobalEnumerationSettings.GlobalReasonType.Delete,
                                          UserName, BranchCode,
                                          "");

                    if (logentry != null)
                    {
                        clientcontext.LogFiles.InsertOnSubmit(logentry);
                        clientcontext.SubmitChanges();
                    }

                    return true;
                }
                catch (Exception)
                {
                    // Any exception is discarded without logging, and the caller sees only false.
                    return false;
                }

            }

            return false;

        }
           
        #endregion
        #region "Suppliers"
        /// <summary>
        /// Same layout as CustomerLogDetails: record id, name, supplier type and ConName, each
        /// label followed by PaddingRightSpace3. A null supplierentry throws.
        /// </summary>
        public string SupplierLogDetails(Suppliers supplierentry)
        {

            var loginfo = new StringBuilder();

            loginfo.AppendFormat("Record id: {0} {1}", supplierentry.Code,
                                 GlobalEnumerationSettings.PaddingRightSpace3);
            loginfo.AppendFormat("Supplier Name: {0} {1}", supplierentry.Name,
                                 GlobalEnumerationSettings.PaddingRightSpace3);
            loginfo.AppendFormat("Supplier Type: {0} {1}", supplierentry.SupplierType,
                                 GlobalEnumerationSettings.PaddingRightSpace3);
           
            loginfo.AppendFormat("CO-Name: {0} {1}", supplierentry.ConName,
                                 GlobalEnumerationSettings.PaddingRightSpace3);
            return loginfo.ToString();
        }

        /// <summary>
        /// Deletes the single supplier whose name satisfies SuppliersPredicate.NameIs, then logs
        /// the deletion. Like the customer delete, the lookup runs outside the try, so a duplicate
        /// name throws to the caller.
        /// </summary>
        public bool DeleteSuppliers(string suppliername)
        {

            var clientcontext = ClientContext;
            var supplierdeleteentry =
                clientcontext.Suppliers.Where(SuppliersPredicate.NameIs(suppliername)).SingleOrDefault();

            if (supplierdeleteentry != null && supplierdeleteentry.Code > 0)
            {
 

                try
                {
                    clientcontext.Suppliers.DeleteOnSubmit(supplierdeleteentry);
                    // The supplier row is committed before either log row is written.
                    clientcontext.SubmitChanges();

                    //log the delete action

                    var deletelogentrydataosummary = LogActivityExtension.LogDeleteSummary(supplierdeleteentry.Code,
                                                                          GlobalEnumerationSettings.DeleteTableLogAction.Supplier);

                    // Here the summary is inserted only when its RecordNumber is positive. It is
                    // submitted right away, in its own SubmitChanges, rather than together with
                    // the log entry.
                    if (deletelogentrydataosummary != null && deletelogentrydataosummary.RecordNumber > 0)
                    {
                        clientcontext.DeleteLogEntryDataSummary.InsertOnSubmit(deletelogentrydataosummary);
                        clientcontext.SubmitChanges();
                    }
                    // Reads the raw fields instead of the trimmed properties. Values are passed
                    // untrimmed, and a blank user becomes lowercase "api" rather than the "Api"
                    // that UserName would give.
                    var logentry =
                     LogActivityExtension.LogEntryAction(Security.LogAction.DeleteSupplier, !string.IsNullOrWhiteSpace( screenname) ? screenname:"",
                                       LogActivityExtension.SupplierLogDetails(supplierdeleteentry), 
                                       GlobalEnumerationSettings.GlobalReasonType.Delete,
                                       !string.IsNullOrWhiteSpace(username) ? username : "api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                       "");

                    if (logentry != null)
                    {
                        clientcontext.LogFiles.InsertOnSubmit(logentry);
                        clientcontext.SubmitChanges();
                    }


                    return true;
                }
                catch (Exception ex)
                {
                    // Errors are recorded through ErrorLogDataManager, which is stored in the
                    // errorlogdatamanager field. It uses the user name or "Api-sales", the
                    // context's database name and the exception message. GetFrame(0) of a fresh
                    // StackTrace names the current method, DeleteSuppliers.
                    errorlogdatamanager = new ErrorLogDataManager(!string.IsNullOrWhiteSpace(username) ? username : "Api-sales",
                                                                   ClientContext.Connection.Database,
                                                                   ex.Message,
                                                                  new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name);
                    errorlogdatamanager.AddError();
                    return false;
                }

            }
            return false;
        }
        #endregion

        #region "Branch"
        /// <summary>
        /// Deletes a branch row from SalesRepLists, then the reps whose branch code matches its
        /// PCode. It returns true when the branch was found with a positive Code, and false
        /// otherwise.
        /// </summary>
        public bool DeleteBranchInformationByBranchRecordId(int branchrecordid)
        {
            var dataClassesDataContext = ClientContext;
            // Both predicates must hold: the record id must match and IsBranch must accept the
            // row. A rep row with that id is not deleted here.
            var branchinfoentry = dataClassesDataContext.SalesRepLists.Where(SalesRepListsPredicate.RecordId(branchrecordid))
                                                      .Where(SalesRepListsPredicate.IsBranch()).SingleOrDefault();

            if (branchinfoentry != null && branchinfoentry.Code > 0)
            {
                //remove all the reps with the same branch pcode
                string branchcode = branchinfoentry.PCode;
                dataClassesDataContext.SalesRepLists.DeleteOnSubmit(branchinfoentry);
                // The branch row is committed first. Its PCode was copied to a local beforehand so
                // the rep cleanup can still use it.
                dataClassesDataContext.SubmitChanges();

                var deletelogentrydataosummary = LogActivityExtension.LogDeleteSummary(branchinfoentry.Code,
                                                                      GlobalEnumerationSettings.DeleteTableLogAction.Branch);
                if (deletelogentrydataosummary != null)
                {
                    dataClassesDataContext.DeleteLogEntryDataSummary.InsertOnSubmit(deletelogentrydataosummary);
                    dataClassesDataContext.SubmitChanges();
                }

                // This logging runs outside any try, so a failure here propagates to the caller
                // after the branch has already been deleted. The last argument falls back to an
                // empty string when superuserid is blank.
                var logentry =
                 LogActivityExtension.LogEntryAction(Security.LogAction.BranchDelete, GlobalEnumerationSettings.ScreenType.UserMaintenance,
                                                              BranchDetailsLog(branchinfoentry), GlobalEnumerationSettings.GlobalReasonType.Delete,
                                                              UserName, BranchCode, (!string.IsNullOrWhiteSpace(superuserid)) ? superuserid : string.Empty);

                if (logentry != null)
                {
                    dataClassesDataContext.LogFiles.InsertOnSubmit(logentry);
                    dataClassesDataContext.SubmitChanges();
                }



                // Rep removal is best-effort: an exception here is swallowed, and the method still
                // returns true.
                try
                {
                    var repsentrybranchcode =
                        dataClassesDataContext.SalesRepLists.Where(
                            SalesRepListsPredicate.IsRepExistByBranchCode(branchcode)).ToList();
                    if (repsentrybranchcode != null && repsentrybranchcode.Count > 0)
                    {
                        // All matching reps are removed in a single SubmitChanges. Unlike the
                        // branch itself, no delete summary or log row is written for them.
                        dataClassesDataContext.SalesRepLists.DeleteAllOnSubmit(repsentrybranchcode);
                        dataClassesDataContext.SubmitChanges();
                    }
                }
                catch (Exception)
                {

                }

                // True here means the branch row was deleted. It does not tell the caller whether
                // the rep cleanup succeeded.
                return true;
            }

            return false;
        }

        #endregion
    }
}
