/*
 * Saves product item groups, standard include items and product items through a shared CpContext.
 * Each add, update or delete runs inside a TransactionScope, so its several SubmitChanges calls
 * commit or roll back together. Each method finds or inserts the row, submits it, then writes a
 * LogFile entry; the three delete paths also write a DeleteLogEntryDataSummary row. Groups are
 * tied to include rows and to AccTypeLists by group name, not by code, so deletes and renames
 * reach those rows by matching the old trimmed name. Adding and deleting include items keeps the
 * catalogue item's IsStandeardItemsAvailable flag in line with whether any include rows remain for
 * its barcode.
 */
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {

        #region ProductItemGroup Methods

        /// <summary>
        ///  a function to perform remove operation for ProductItemGroup
        /// </summary>
        /// <param name="productitemgroup">Remove Object</param>
        /// <returns>Boolean; True for a successful remove flow</returns>
        public bool RemoveProductItemGroupEntry(ProductItemGroup productitemgroup)
        {
            // Returns true only when a group with the given Code is found and every delete and log
            // row is submitted. A missing group returns false, and any exception rolls back the
            // scope and also returns false.
            CpContext context = this.ClientContext;
            // Every SubmitChanges below stays inside this scope. The finally block calls Complete
            // only when no exception was caught; disposing the scope without Complete rolls all of
            // them back.
            using (TransactionScope transactionScope = new TransactionScope())
            {
                bool scopeFailed = false;
                try
                {

                    // SingleOrDefault yields null when no row matches and throws when more than
                    // one does. That throw lands in the catch, so the method returns false.
                    ProductItemGroup productitemgroupController = context.ProductItemGroup.Where(ProductItemGroupPredicate.IsCode(productitemgroup.Code)).SingleOrDefault();

                    if (productitemgroupController != null && productitemgroupController.Code > 0)
                    {
                        // The name is read before the delete because include rows and AccTypeLists
                        // refer to the group by this trimmed name. It is the only key used by the
                        // steps below.
                        String groupnamestr = productitemgroupController.GroupName.Trim();

                        context.ProductItemGroup.DeleteOnSubmit(productitemgroupController);

                        context.SubmitChanges();

                        // log delete entry 

                        LogFile deleteItemLogEntry = LogActivityExtension.LogEntryAction(
                            LogAction.DeleteProductItemGroup,
                            !String.IsNullOrWhiteSpace(ScreenName) ? ScreenName : "",
                            LogActivityExtension.ProductItemGroupLogDetails(productitemgroupController),
                            GlobalEnumerationSettings.GlobalReasonType.Delete,
                            !String.IsNullOrWhiteSpace(this.UserName) ? this.UserName : "",
                            !String.IsNullOrWhiteSpace(this.BranchCode) ? this.BranchCode : "",
                            ""
                            );
                        // The log details come from the deleted entity, which is still held in
                        // memory after SubmitChanges, so the log keeps its values.
                        context.LogFiles.InsertOnSubmit(deleteItemLogEntry);
                        context.SubmitChanges();


                        // delete item allocation entry 
                        List<ProductItemGroupInclude> deleteAllocationItemList = context.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.IsGroupNameExists(groupnamestr)).ToList();

                        if (deleteAllocationItemList != null && deleteAllocationItemList.Count > 0)
                        {

                            // All include rows that name the group are removed in one submit. Then
                            // one summary row per removed item is built from the same list for the
                            // delete history.
                            context.ProductItemGroupInclude.DeleteAllOnSubmit(deleteAllocationItemList);
                            context.SubmitChanges();

                            IList<DeleteLogEntryDataSummary> deleteItemLogEntrySummary = LogActivityExtension.LogDeleteSummary(deleteAllocationItemList, GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroupItemAllocation);
                            if (deleteItemLogEntrySummary != null && deleteItemLogEntrySummary.Count > 0)
                            {
                                context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteItemLogEntrySummary);
                                context.SubmitChanges();
                            }
                        }


                        // update extragroup available in other item

                        context.AccTypeLists.Where(AccTypeListPredicate.isExtraGropNameExists(groupnamestr)).ToList().ForEach(u =>
                        {
                            // Items that used this group as their extra group are cleared, not
                            // deleted. These changes are only tracked here and are written by the
                            // SubmitChanges that also inserts the group summary below.
                            u.ExtraGroupName = String.Empty;
                            u.ModifiedDateUTC = DateTime.UtcNow;
                            u.LastModified = DateTime.Now;
                        });

                        // The summary row records the removed group's code. It is submitted before
                        // returning, and finally then completes the scope.
                        DeleteLogEntryDataSummary productItemGroupsummary = LogActivityExtension.LogDeleteSummary(
                                                        productitemgroupController.Code,
                                                        GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroup
                                                        );
                        context.DeleteLogEntryDataSummary.InsertOnSubmit(productItemGroupsummary);
                        context.SubmitChanges();

                        return true;
                    }

                }
                catch (Exception ex)
                {
                    // Disposing here ends the scope without Complete, so every submit above is
                    // rolled back. scopeFailed keeps the finally block from calling Complete on
                    // the disposed scope.
                    scopeFailed = true;
                    transactionScope.Dispose();
                    return false;
                }
                finally
                {
                    if (!scopeFailed)
                    {
                        transactionScope.Complete();
                    }
                }
            }
            // Reached when no group matches the code or its Code is not positive; nothing was
            // deleted.
            return false;
        }

        /// <summary>
        /// a function to perform add operation for ProductItemGroup
        /// </summary>
        /// <param name="productItemgroupentry">ProductItemGroup Object</param>
        /// <returns>controlObject; Model</returns>
        public ProductItemGroup AddProductItemGroupEntry(ProductItemGroup productItemgroupentry)
        {

            // The caller's own object is inserted. After SubmitChanges, its Code holds the key
            // given by the database, and the same instance is returned.
            CpContext context = this.ClientContext;

            using (TransactionScope transactionScope = new TransactionScope())
            {
                bool scopeFailed = false;

                try
                {
                    // Both timestamps are set here and override whatever the caller passed.
                    // ModifiedDateUTC is the value that UpdateProductItemGroup later compares
                    // against the current time.
                    productItemgroupentry.ModifiedDateUTC = DateTime.UtcNow;
                    productItemgroupentry.LastUpdated = DateTime.Now;

                    context.ProductItemGroup.InsertOnSubmit(productItemgroupentry);

                    context.SubmitChanges();

                    // A positive Code shows the insert received a key. Only then is the add logged
                    // and the entity returned.
                    if (productItemgroupentry.Code > 0)
                    {
                        // log add entry 

                        LogFile addNewItemLogEntry = LogActivityExtension.LogEntryAction(
                            LogAction.AddProductItemGroup,
                            !String.IsNullOrWhiteSpace(ScreenName) ? ScreenName : "",
                            LogActivityExtension.ProductItemGroupLogDetails(productItemgroupentry),
                            GlobalEnumerationSettings.GlobalReasonType.Add,
                            !String.IsNullOrWhiteSpace(this.UserName) ? this.UserName : "",
                            !String.IsNullOrWhiteSpace(this.BranchCode) ? this.BranchCode : "",
                            ""
                            );
                        // When LogEntryAction returns null, the group is still committed and
                        // returned, just without a LogFile row.
                        if (addNewItemLogEntry != null)
                        {

                            context.LogFiles.InsertOnSubmit(addNewItemLogEntry);
                            context.SubmitChanges();
                        }
                        return productItemgroupentry;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure rolls back the insert and its log through Dispose and returns
                    // null to the caller.
                    scopeFailed = true;
                    transactionScope.Dispose();
                    return null;
                }
                finally
                {
                    if (!scopeFailed)
                    {
                        transactionScope.Complete();
                    }
                }

                // Reached when the insert left Code at zero or below.
                return null;
            }
        }

        #endregion



        #region ProductItemIncludes  Methods
        /// <summary>
        ///  a function to perform delete operation for ProductItemsIncludes
        /// </summary>
        /// <param name="productstandardObject">Delete Object</param>
        /// <returns>Boolean; True for a successful delete flow</returns>
        public bool DeleteStandardEntry(ProductItemsIncludes productstandardObject)
        {
            // Unlike the group methods, this method rethrows failures, so callers must handle the
            // exceptions. The using block then disposes the scope without Complete, which rolls
            // back the delete and its log rows.
            CpContext context = this.ClientContext;
            using (TransactionScope transactionScope = new TransactionScope())
            {
                bool scopeFailed = false;
                try
                {

                    // Code and the trimmed CatalogueBarcode come from the caller's object. The
                    // barcode is needed after the delete to decide whether the catalogue item
                    // still has include rows. A null CatalogueBarcode throws here, and that
                    // exception is rethrown.
                    int deleteItemCode = productstandardObject.Code;
                    String findCatalogueinfo = productstandardObject.CatalogueBarcode.Trim();
                    ProductItemsIncludes productstandardController = context.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.IsCodeExists(deleteItemCode)).SingleOrDefault();

                    if (productstandardController != null)
                    {
                        context.ProductItemsIncludes.DeleteOnSubmit(productstandardController);
                        context.SubmitChanges();

                        LogFile deleteItemLogEntry = LogActivityExtension.LogEntryAction(
                            LogAction.DeleteProductStandardItem,
                            !String.IsNullOrWhiteSpace(ScreenName) ? ScreenName : "",
                            LogActivityExtension.ProductStandardItemLogDetails(productstandardController),
                            GlobalEnumerationSettings.GlobalReasonType.Delete,
                            !String.IsNullOrWhiteSpace(this.UserName) ? this.UserName : "",
                            !String.IsNullOrWhiteSpace(branchcode) ? this.BranchCode : "",
                            ""
                            );

                        context.LogFiles.InsertOnSubmit(deleteItemLogEntry);
                        context.SubmitChanges();



                        // One summary row records the deleted include item's code for the delete
                        // history.
                        DeleteLogEntryDataSummary deleteItemLogEntrySummary = LogActivityExtension.LogDeleteSummary(productstandardController.Code, GlobalEnumerationSettings.DeleteTableLogAction.ProductStandardItem);
                        context.DeleteLogEntryDataSummary.InsertOnSubmit(deleteItemLogEntrySummary);
                        context.SubmitChanges();

                        // The count runs after the delete was submitted, so it sees only the
                        // remaining rows. Example: a barcode with two include rows keeps its flag
                        // after the first delete (count 1) and loses it after the second (count
                        // 0).
                        if (context.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.IsCatalogueBarcodeExists(findCatalogueinfo)).Count() <= 0)
                        {
                            // update IsStandeardItemsAvailable
                            AccTypeList catalogueItem = context.AccTypeLists.Where(AccTypeListPredicate.IsBarcodeExist(findCatalogueinfo)).SingleOrDefault();

                            // The flag is cleared only on an existing catalogue item. If several
                            // AccTypeLists share the barcode, SingleOrDefault throws, and the
                            // exception is rethrown.
                            if (catalogueItem != null && catalogueItem.Id > 0)
                            {
                                catalogueItem.IsStandeardItemsAvailable = false;
                                catalogueItem.LastModified = DateTime.Now;
                                context.SubmitChanges();
                            }
                        }

                        return true;
                    }

                }
                catch
                {
                    scopeFailed = true;
                    // throw; keeps the original stack trace. scopeFailed prevents Complete, so the
                    // scope rolls back when the using block disposes it.
                    throw;
                }
                finally
                {
                    if (!scopeFailed)
                    {
                        transactionScope.Complete();
                    }

                }
            }
            // Reached when no include row has the given Code; nothing is deleted.
            return false;
        }

        /// <summary>
        /// Applies new SortOrder values, in one transaction, to the stored include rows whose Code
        /// appears in the given list. Only SortOrder and the timestamps change; every other field
        /// in the input is ignored. Returns the loaded stored rows, or null when none of the codes
        /// exist or any step throws.
        /// </summary>
        public List<ProductItemsIncludes> EditProductStandardEntryList(List<ProductItemsIncludes> productstandardItemlist)
        {

            CpContext context = this.ClientContext;
            List<ProductItemsIncludes> resultEditList = productstandardItemlist;

            using (TransactionScope transactionScope = new TransactionScope())
            {
                bool scopeFailed = false;


                try
                {
                    // A null list throws here, inside the try, so the method returns null instead
                    // of passing on an exception.
                    List<int> productitemcodelist = resultEditList.Select(u => u.Code).ToList();

                    // Input codes with no stored row are skipped, because the loop below visits
                    // only rows found here.
                    List<ProductItemsIncludes> editProductItemsLIst = context.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.IsCodeListExists(productitemcodelist)).ToList();


                    if (editProductItemsLIst != null && editProductItemsLIst.Count > 0)
                    {
                        foreach (var item in editProductItemsLIst)
                        {
                            ProductItemsIncludes dbsingleItem = item;

                            // Matching back by Code uses SingleOrDefault, so two input items with
                            // the same Code throw and the whole edit rolls back with a null
                            // result. Example: input codes [5, 5] load row 5 once, find two
                            // matches and fail.
                            ProductItemsIncludes singleitem = resultEditList.Where(p => p.Code == dbsingleItem.Code).SingleOrDefault();

                            if (singleitem != null)
                            {
                                dbsingleItem.SortOrder = singleitem.SortOrder;
                                dbsingleItem.LastUpdated = DateTime.Now;
                                dbsingleItem.ModifiedDateUTC = DateTime.UtcNow;
                                // Each row is submitted as soon as it changes. These submits
                                // become permanent only when finally calls Complete.
                                context.SubmitChanges();
                            }

                        }

                        // The returned list holds the tracked database rows, not the caller's
                        // objects, so it shows the saved SortOrder values.
                        return editProductItemsLIst;
                    }

                }
                catch (Exception ex)
                {
                    scopeFailed = true;
                    transactionScope.Dispose();
                    return null;
                }
                finally
                {
                    if (transactionScope != null && !scopeFailed)
                    {
                        transactionScope.Complete();
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// a function to perform add operation for ProductItemsIncludes
        /// </summary>
        /// <param name="productstandeardObject">ProductItemsIncludes Object</param>
        /// <returns>controlObject; Model</returns>
        public ProductItemsIncludes AddProductStandardEntry(ProductItemsIncludes productstandeardObject)
        {

            // The barcode is trimmed before the scope opens. A null CatalogueBarcode therefore
            // throws a NullReferenceException straight to the caller without touching the
            // database.
            CpContext context = this.ClientContext;
            String barcodestr = productstandeardObject.CatalogueBarcode.Trim();

            using (TransactionScope transactionScope = new TransactionScope())
            {
                bool scopeFailed = false;

                try
                {
                    // Only ModifiedDateUTC is set here. The caller's object itself is inserted and
                    // carries the new Code after SubmitChanges.
                    productstandeardObject.ModifiedDateUTC = DateTime.UtcNow;
                    context.ProductItemsIncludes.InsertOnSubmit(productstandeardObject);
                    context.SubmitChanges();

                    if (productstandeardObject.Code > 0)
                    {

                        // update IsStandeardItemsAvailable
                        AccTypeList catalogueItem = context.AccTypeLists.Where(AccTypeListPredicate.IsBarcodeExist(barcodestr)).SingleOrDefault();

                        // The flag is set only when it is currently false, so no extra update is
                        // made when the catalogue item already has includes. This is the
                        // counterpart of the clearing step in DeleteStandardEntry.
                        if (catalogueItem != null && catalogueItem.Id > 0 && !catalogueItem.IsStandeardItemsAvailable)
                        {
                            catalogueItem.IsStandeardItemsAvailable = true;
                            catalogueItem.LastModified = DateTime.Now;
                            catalogueItem.ModifiedDateUTC = DateTime.UtcNow;
                            context.SubmitChanges();
                        }


                        //Log Entry

                        LogFile addStandardItemLogEntry = LogActivityExtension.LogEntryAction(
                            LogAction.AddProductStandardItem,
                            !String.IsNullOrWhiteSpace(ScreenName) ? ScreenName : "",
                             LogActivityExtension.ProductStandardItemLogDetails(productstandeardObject),
                            GlobalEnumerationSettings.GlobalReasonType.Add,
                            !String.IsNullOrWhiteSpace(this.UserName) ? this.UserName : "",
                            !String.IsNullOrWhiteSpace(this.BranchCode) ? this.BranchCode : "",
                            ""
                            );

                        // When LogEntryAction returns null, the include item and flag change are
                        // still committed, just without a LogFile row.
                        if (addStandardItemLogEntry != null)
                        {
                            context.LogFiles.InsertOnSubmit(addStandardItemLogEntry);
                            context.SubmitChanges();
                        }

                        return productstandeardObject;
                    }

                }
                catch
                {
                    // Exceptions are rethrown after marking the scope failed, so the insert and
                    // the flag change roll back when the scope is disposed.
                    scopeFailed = true;
                    throw;
                }
                finally
                {
                    if (!scopeFailed)
                    {
                        transactionScope.Complete();
                    }
                }
            }
            // Returned when the insert did not produce a positive Code.
            return null;
        }

        #endregion



        #region ProductItem  Methods

        /// <summary>
        ///  a function to perform add operation for ProductItem
        /// </summary>
        /// <param name="productitemdata">ProductItem</param>
        /// <returns>ProductItem; null when the add fails</returns>
        public ProductItem AddProductItem(ProductItem productitemdata)
        {

            // Returns the newly inserted entity, or null when no key was assigned or an exception
            // was caught, in which case the scope rolls back.
            CpContext context = this.ClientContext;

            using (TransactionScope transactionScope = new TransactionScope())
            {
                bool scopeFailed = false;

                try
                {
                    // A new entity is built with Code 0 so the database assigns the key, and only
                    // the listed fields are copied from the input. CreatedDate and ModifiedDateUTC
                    // are always set here; LastUpdated keeps the caller's value, or null. The
                    // caller's object is never attached to the context, and only the new entity is
                    // returned.
                    var productItemEntry = new ProductItem
                    {
                        Code = 0,
                        ItemBarcode = productitemdata.ItemBarcode,
                        ItemName = productitemdata.ItemName,
                        ItemDescription = productitemdata.ItemDescription,
                        ItemGST = productitemdata.ItemGST,
                        ItemSalePrice = productitemdata.ItemSalePrice,
                        ItemImageAvailable = productitemdata.ItemImageAvailable,

                        CreatedDate = DateTime.Now,
                        LastUpdated = productitemdata.LastUpdated != null ? productitemdata.LastUpdated.Value : (DateTime?)null,
                        CreatedBy = productitemdata.CreatedBy,
                        ModifiedDateUTC = DateTime.UtcNow
                    };

                    ProductItem productitementry = productItemEntry;

                    context.ProductItem.InsertOnSubmit(productitementry);
                    context.SubmitChanges();

                    // log details 
                    if (productitementry != null && productitementry.Code > 0)
                    {
                        // This log reads the screenname, username and branchcode members, not the
                        // ScreenName, UserName and BranchCode properties used by the group
                        // methods. Each one falls back to an empty string when blank.
                        LogFile addProductLogEntry = LogActivityExtension.LogEntryAction(
                            LogAction.AddProductItem,
                        !String.IsNullOrWhiteSpace(screenname) ? screenname : "",
                        LogActivityExtension.ProductItemLogDetails(productitementry),
                        GlobalEnumerationSettings.GlobalReasonType.Add,
                        !String.IsNullOrWhiteSpace(username) ? username : "",
                        !String.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                        ""
                        );


                        if (addProductLogEntry != null)
                        {
                            context.LogFiles.InsertOnSubmit(addProductLogEntry);
                            context.SubmitChanges();
                        }

                        return productitementry;
                    }

                    // Reached when the insert left Code at zero or below.
                    return null;

                }

                catch (Exception ex)
                {
                    // A failure rolls back the insert through Dispose, and the method returns
                    // null.
                    scopeFailed = true;
                    transactionScope.Dispose();
                    return null;
                }
                finally
                {
                    if (!scopeFailed)
                    {
                        transactionScope.Complete();
                    }
                }

            }
        }

        /// <summary>
        /// Renames or re-describes an existing group. The new name is also passed to AccTypeLists
        /// extra group names and, when the name really changes, to include rows. Returns the stored
        /// group, changed or not, when it is found; returns null when no group has the code or an
        /// exception is caught.
        /// </summary>
        public ProductItemGroup UpdateProductItemGroup(ProductItemGroup productitemgroup)
        {

            // The current UTC time is captured once, before the transaction opens. This is the
            // value compared with the stored ModifiedDateUTC below.
            DateTimeOffset format1 = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(DateTimeDayOfMonthHelper.ObtainCurrentUTC());

            CpContext context = this.ClientContext;

            using (TransactionScope transactionScope = new TransactionScope())
            {
                bool scopeFailed = false;

                try
                {

                    ProductItemGroup productitemGroup = productitemgroup;
                    string groupNameStr = String.Empty;

                    ProductItemGroup controllerObject = context.ProductItemGroup.Where(ProductItemGroupPredicate.IsCode(productitemGroup.Code)).SingleOrDefault();

                    var existInfo = (controllerObject != null && controllerObject.Code > 0);

                    // The old trimmed name is kept because the steps below find related rows by
                    // the name the group had before this update.
                    groupNameStr = (existInfo ? controllerObject.GroupName.Trim() : String.Empty);

                    bool isSame = false;

                    if (existInfo)
                    {

                        // The comparison ignores case and surrounding spaces. Example: stored
                        // "Drinks" and incoming " drinks " give isSame true, so the include rows
                        // are not renamed.
                        isSame = groupNameStr.ToLower() == productitemGroup.GroupName.Trim().ToLower();

                        // check sync server time

                        if (DateTimeDayOfMonthHelper.DateTimeOffsetHelper(format1) >= DateTimeDayOfMonthHelper.DateTimeOffsetHelper(controllerObject.ModifiedDateUTC))
                        {

                            // Reached only when the captured time is not earlier than the stored
                            // ModifiedDateUTC. A stored stamp later than now sends control to the
                            // else branch, which returns the row unchanged.
                            controllerObject.GroupName = productitemGroup.GroupName;
                            controllerObject.GroupDescription = productitemGroup.GroupDescription;
                            controllerObject.LastUpdated = DateTime.Now;
                            // Refreshing ModifiedDateUTC here sets the stamp that the next update
                            // of this group will be compared against.
                            controllerObject.ModifiedDateUTC = DateTime.UtcNow;
                            context.SubmitChanges();

                            // update in extra groupname 

                            context.AccTypeLists.Where(AccTypeListPredicate.isExtraGropNameExists(groupNameStr)).ToList().ForEach(u =>
                            {
                                // Extra group names that match the old name are switched to the
                                // new one. These tracked changes are written by the next
                                // SubmitChanges call.
                                u.ExtraGroupName = productitemGroup.GroupName;
                                u.ModifiedDateUTC = DateTime.UtcNow;
                                u.LastModified = DateTime.Now;
                            });

                            // log details 

                            LogFile updateProductItemGroup = LogActivityExtension.LogEntryAction(
                                LogAction.UpdateProductItemGroup,
                                !String.IsNullOrWhiteSpace(ScreenName) ? ScreenName : "",
                                LogActivityExtension.ProductItemGroupLogDetails(controllerObject),
                                GlobalEnumerationSettings.GlobalReasonType.Update,
                                !String.IsNullOrWhiteSpace(this.UserName) ? this.UserName : "",
                                !String.IsNullOrWhiteSpace(this.BranchCode) ? this.BranchCode : "",
                                ""
                                );


                            // The log details come from the stored row after the new name and
                            // description were applied.
                            if (updateProductItemGroup != null)
                            {
                                context.LogFiles.InsertOnSubmit(updateProductItemGroup);
                                context.SubmitChanges();
                            }



                            // Include rows are renamed only when the name actually changed,
                            // because they are found by the old name.
                            if (!isSame)
                            {
                                // update name in include item
                                List<ProductItemGroupInclude> updateproductIncludeObject = context.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.IsGroupNameExists(groupNameStr)).ToList();


                                if (updateproductIncludeObject != null && updateproductIncludeObject.Count > 0)
                                {
                                    try
                                    {
                                        // Every matched include row takes the new name and fresh
                                        // timestamps. All of them are then written by a single
                                        // SubmitChanges call.
                                        foreach (var item in updateproductIncludeObject)
                                        {
                                            item.LastUpdated = DateTime.Now;
                                            item.ModifiedDateUTC = DateTime.UtcNow;
                                            item.GroupName = productitemGroup.GroupName;
                                        }


                                        context.SubmitChanges();
                                    }
                                    catch (Exception ex)
                                    {

                                    }

                                }
                            }


                            return controllerObject;
                        }
                        else
                        {
                            // Returned when the time check fails: the stored row comes back with
                            // none of the incoming values applied.
                            return controllerObject;
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Dispose rolls back the rename and every step that followed it, and the
                    // caller receives null.
                    scopeFailed = true;
                    transactionScope.Dispose();
                    return null;
                }
                finally
                {
                    if (!scopeFailed)
                    {
                        transactionScope.Complete();
                    }
                }
            }
            // Reached when no group matches the code.
            return null;
        }

        /// <summary>
        ///  a function to perform update operation for ProductItem
        ///  Check item exists.
        ///  update data
        /// </summary>
        /// <param name="productitementry">ProductItem</param>
        /// <returns>ProductItem; null when the item is not found or the update fails</returns>
        public ProductItem UpdateProductItem(ProductItem productitementry)
        {

            // Copies barcode, name, sale price, description, image flag and GST onto the stored
            // item found by Code. Which path the update takes depends on whether the stored item
            // already has a LastUpdated value.
            CpContext context = this.ClientContext;

            using (TransactionScope transactionScope = new TransactionScope())
            {
                bool scopeFailed = false;

                try
                {
                    ProductItem productItementry = productitementry;

                    // SingleOrDefault throws when more than one item has the code, which sends
                    // control to the catch and a null result.
                    ProductItem controllerObject = context.ProductItem.Where(ProductItemPredicate.isCodeExists(productItementry.Code)).SingleOrDefault();

                    if (controllerObject != null)
                    {

                        // An item updated before, with LastUpdated set, goes through the time
                        // check. An item never updated skips it and takes the second block below.
                        if (controllerObject.LastUpdated != null)
                        {

                            // The check is strictly greater than. An item whose ModifiedDateUTC
                            // equals or follows the current UTC time is returned unchanged,
                            // whereas UpdateProductItemGroup also accepts an equal stamp.
                            if (DateTimeDayOfMonthHelper.DateTimeOffsetHelper(DateTimeDayOfMonthHelper.ObtainCurrentUTC()) > DateTimeDayOfMonthHelper.DateTimeOffsetHelper(controllerObject.ModifiedDateUTC))
                            {

                                controllerObject.ItemBarcode = productItementry.ItemBarcode;
                                controllerObject.ItemName = productItementry.ItemName;
                                controllerObject.ItemSalePrice = productItementry.ItemSalePrice;
                                controllerObject.ItemDescription = productItementry.ItemDescription;
                                controllerObject.ItemImageAvailable = productItementry.ItemImageAvailable;
                                controllerObject.ItemGST = productItementry.ItemGST;
                                controllerObject.LastUpdated = DateTime.Now;
                                // The refreshed stamp becomes the value the next update of this
                                // item is compared against.
                                controllerObject.ModifiedDateUTC = DateTime.UtcNow;

                                context.SubmitChanges();


                                // log details 

                                LogFile updateProductItem = LogActivityExtension.LogEntryAction(
                                    LogAction.UpdateProductItem,
                                  !String.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                  LogActivityExtension.ProductItemLogDetails(controllerObject),
                                  GlobalEnumerationSettings.GlobalReasonType.Update,
                                  !String.IsNullOrWhiteSpace(username) ? username : "",
                                  !String.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                  ""
                                  );


                                if (updateProductItem != null)
                                {
                                    context.LogFiles.InsertOnSubmit(updateProductItem);
                                    context.SubmitChanges();
                                }

                                // Returns the stored row, now holding the copied values.
                                return controllerObject;
                            }
                            else
                            {
                                // Returned when the time check fails: none of the incoming values
                                // are applied.
                                return controllerObject;
                            }


                        }

                        // Reached only when LastUpdated is null: the fields are copied with no
                        // time check. Setting LastUpdated here sends the next update of this item
                        // down the checked path.
                        controllerObject.ItemBarcode = productItementry.ItemBarcode;
                        controllerObject.ItemName = productItementry.ItemName;
                        controllerObject.ItemSalePrice = productItementry.ItemSalePrice;
                        controllerObject.ItemDescription = productItementry.ItemDescription;
                        controllerObject.ItemImageAvailable = productItementry.ItemImageAvailable;
                        controllerObject.ItemGST = productItementry.ItemGST;
                        controllerObject.LastUpdated = DateTime.Now;

                        context.SubmitChanges();

                        // log details 

                        LogFile updateProductItemEntry = LogActivityExtension.LogEntryAction(
                            LogAction.UpdateProductItem,
                          !String.IsNullOrWhiteSpace(screenname) ? screenname : "",
                          LogActivityExtension.ProductItemLogDetails(controllerObject),
                          GlobalEnumerationSettings.GlobalReasonType.Update,
                          !String.IsNullOrWhiteSpace(username) ? username : "",
                          !String.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                          ""
                          );


                        if (updateProductItemEntry != null)
                        {
                            context.LogFiles.InsertOnSubmit(updateProductItemEntry);
                            context.SubmitChanges();
                        }
                        // Returns the stored row with the copied values, whether or not a log row
                        // was written.
                        return controllerObject;

                    }

                }
                catch (Exception ex)
                {
                    // A failure rolls back the update and its log through Dispose, and the method
                    // returns null.
                    scopeFailed = true;
                    transactionScope.Dispose();
                    return null;
                }
                finally
                {
                    if (!scopeFailed)
                    {
                        transactionScope.Complete();
                    }
                }

            }

            // Reached when no item has the given Code.
            return null;



        }

        #endregion

    }



}
