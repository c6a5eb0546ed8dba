/*
 * Adds create, read, update and delete operations to the maintenance data manager over the LINQ to
 * SQL context returned by ClientContext. The data covers product items, barcode-to-category
 * allocations, property category list rows and property categories. Most methods find a row
 * through a predicate helper and SingleOrDefault, change or delete it, and call SubmitChanges.
 * They then write audit rows: LogFile entries from LogEntryAction and DeleteLogEntryDataSummary
 * entries from LogDeleteSummary, each saved by its own SubmitChanges. The screenname, username and
 * branchcode values feed every log entry. Only DeleteProductItem runs inside a TransactionScope,
 * so elsewhere each SubmitChanges commits on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Db;
using System.Data.Linq;
using ValsaVex.Inventory;
using System.Transactions;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.LogActivities;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Maintenance.Data;
namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {


        #region / GRID COMBOS /

      

        /// <summary>
        /// Delete/Remove ProductItem
        /// </summary>
        /// <param name="productitementry"></param>
        /// <returns></returns>
        public Boolean DeleteProductItem(ProductItem productitementry)
        {
            // The context is held in a local so the entity loaded below is tracked by the same
            // object that later submits its deletion and the log rows.
            CpContext currentcontext = ClientContext;
            // Every SubmitChanges inside this block enlists in the ambient transaction. Nothing is
            // committed until scope.Complete runs and the scope is disposed, so an exception at
            // any step rolls back the product delete, the dependent deletes and all log rows
            // together.
            using (TransactionScope scope = new TransactionScope())
            {
                try
                {
                    // SingleOrDefault throws when more than one row matches the caller's Code.
                    // That exception lands in the catch below, which rolls back and returns false.
                    ProductItem productdetails = currentcontext.ProductItem.Where(ProductItemPredicate.isCodeExists(productitementry.Code)).SingleOrDefault();
                    // A missing row, or one whose Code is not positive, skips all deletes and
                    // falls through to return false.
                    if (productdetails != null && productdetails.Code > 0)
                    {
                        // The barcode comes from the caller's argument, not from the loaded row,
                        // and is trimmed before it keys the two dependent lookups. A null
                        // ItemBarcode throws here and is caught, giving false.
                        String productbarcode = productitementry.ItemBarcode.Trim();
                        //Delete Product
                        currentcontext.ProductItem.DeleteOnSubmit(productdetails);
                        // This submit only sends the delete inside the open transaction; the row
                        // is not committed yet, and the later steps can still undo it.
                        currentcontext.SubmitChanges();
                        //Delete product combination item
                        List<ProductItemsIncludes> productincludes = currentcontext.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.IsItemBarcoderExists(productbarcode)).ToList();
                        // ToList never returns null, so the Count test alone decides whether any
                        // combination rows are deleted and logged.
                        if (productincludes != null && productincludes.Count > 0)
                        {
                            //Product combination item
                            currentcontext.ProductItemsIncludes.DeleteAllOnSubmit(productincludes);
                            currentcontext.SubmitChanges();

                            //Log Deletion of each product combination by product
                            IList<DeleteLogEntryDataSummary> logproductcombinedata = productincludes.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductStandardItem);
                            if (logproductcombinedata != null && logproductcombinedata.Count > 0)
                            {
                                currentcontext.DeleteLogEntryDataSummary.InsertAllOnSubmit(logproductcombinedata);
                                currentcontext.SubmitChanges();
                            }
                        }
                        //Get Product Grouping Variant alocation
                        List<ProductItemGroupInclude> productgroupingvarianteloccation = currentcontext.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.IsProductBarcodeExists(productbarcode)).ToList();
                        if (productgroupingvarianteloccation != null && productgroupingvarianteloccation.Count > 0)
                        {
                            //Product grouping variant allocation
                            currentcontext.ProductItemGroupInclude.DeleteAllOnSubmit(productgroupingvarianteloccation);
                            currentcontext.SubmitChanges();

                            //Log Deletion of each product group variant allocation by product
                            IList<DeleteLogEntryDataSummary> logproductvariantdata = productgroupingvarianteloccation.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroupItemAllocation);
                            if (logproductvariantdata != null && logproductvariantdata.Count > 0)
                            {
                                currentcontext.DeleteLogEntryDataSummary.InsertAllOnSubmit(logproductvariantdata);
                                currentcontext.SubmitChanges();
                            }
                        }
                        //Log delettion of product item from the system
                        LogFile prdocutcombluogedlogfile = productdetails.LogEntryAction(LogAction.DeleteProductItem, !String.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty, productdetails.ProductItemLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Delete, !String.IsNullOrWhiteSpace(username) ? username : string.Empty, !String.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty);
                        if (prdocutcombluogedlogfile != null)
                        {
                            currentcontext.LogFiles.InsertOnSubmit(prdocutcombluogedlogfile);
                            currentcontext.SubmitChanges();
                        }
                        //Log alll product removed from the system
                        DeleteLogEntryDataSummary dltlog = productdetails.Code.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductItem);
                        currentcontext.DeleteLogEntryDataSummary.InsertOnSubmit(dltlog);
                        currentcontext.SubmitChanges();
                        // Complete marks the transaction for commit. The commit itself happens
                        // when the using block disposes the scope after the return.
                        scope.Complete();
                        return true;
                    }
                    // When nothing matched, no changes were made. Completing the scope commits
                    // nothing, and the caller gets false.
                    scope.Complete();
                    return false;
                }
                catch (Exception exp)
                {
                    // Disposing without Complete rolls back every submitted change. The exception
                    // is dropped, so the caller sees only false.
                    scope.Dispose();
                    return false;
                }
            }

        }


        /// <summary>
        /// Validate properpty category name exists
        /// </summary>
        /// <param name="propertyname"></param>
        /// <param name="categoryname"></param>
        /// <returns></returns>
        public Boolean ValidatePropertyNameAndCategoryName(String propertyname, String categoryname)
        {
            // The two Where calls combine as AND, so the property name and the category name must
            // both match one row. More than one match makes SingleOrDefault throw, and nothing
            // here catches it.
            ProductPropertyCategoryList categoryvalidfinalresult = ClientContext.ProductPropertyCategoryList.Where(ProductPropertyCategoryListPredicate.IsPropertyNameExists(propertyname)).Where(ProductPropertyCategoryListPredicate.IsCategoryNameExists(categoryname)).SingleOrDefault();
            if (categoryvalidfinalresult != null && categoryvalidfinalresult.Code > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Get Particuar Property Categories Allocated
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public List<ProductPropertyCategoryList> GetProductPropertyListByCategoryPropertyName(String propertyName)
        {
            // Returns null rather than an empty list when no row has this property name, so
            // callers must null-check before iterating.
            List<ProductPropertyCategoryList> productpropertycategorylist = ClientContext.ProductPropertyCategoryList.Where(ProductPropertyCategoryListPredicate.IsPropertyNameExists(propertyName)).ToList();
            if (productpropertycategorylist != null && productpropertycategorylist.Count > 0) { return productpropertycategorylist; }
            return null;
        }

      


        #endregion

        #region / PRODUCT BARCODE CATEGORY ALLOCATION /

        /// <summary>
        /// Get All Product Property allocations
        /// </summary>
        public List<ProductPropertyCategoryList> GetAllPropertyAllocationList()
        {
            // ToList never returns null, so an empty table is reported as null through the Count
            // test alone.
            List<ProductPropertyCategoryList> propertyresultlist = ClientContext.ProductPropertyCategoryList.ToList();
            if (propertyresultlist.Count > 0) { return propertyresultlist; }
            return null;
        }

        /// <summary>
        /// Get all categorys allocated by barcode
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public List<ProductBarcodeAllocation> GetAllCategorysAllocatedByBarcode(String barcode)
        {
            // Returns null, not an empty list, when the barcode has no allocations.
            List<ProductBarcodeAllocation> productbarcodeallocationlist = ClientContext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.BarCodeIs(barcode)).ToList();
            if (productbarcodeallocationlist != null && productbarcodeallocationlist.Count > 0) { return productbarcodeallocationlist; }
            return null;
        }

        /// <summary>
        /// Get all categories allocated by code
        /// </summary>
        /// <param name="Code"></param>
        /// <returns></returns>
        public ProductBarcodeAllocation GetAllCategorysAllocatedByCode(Int32 Code)
        {
            // Looks up a single allocation by its id. A row with a non-positive Code is reported
            // as missing.
            ProductBarcodeAllocation productbarcodeallocation = ClientContext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.IsIdValid(Code)).SingleOrDefault();
            if (productbarcodeallocation != null && productbarcodeallocation.Code > 0) { return productbarcodeallocation; }
            return null;
        }

        /// <summary>
        /// Get CategoryName For The Barcode Validated
        /// </summary>
        /// <param name="currentproductallocation"></param>
        /// <returns></returns>
        public Boolean GetCategoryNameAllocationForTheBarcodeValidated(ProductBarcodeAllocation currentproductallocation)
        {
            // Returns true when a different allocation on the same barcode already uses this
            // category name. Example: barcode B has Code 5 "Red" and Code 7 "Blue". Editing Code 5
            // to "Red" compares only against Code 7 and gives false. Editing Code 5 to "Blue"
            // gives true.
            CpContext currentcontext = ClientContext;
            String catName = currentproductallocation.CategoryName;
            // Excluding the record's own Code lets an edit that keeps its current category name
            // pass the duplicate check. For a new record with Code 0, every allocation on the
            // barcode is compared.
            List<ProductBarcodeAllocation> productbarcodeallocation = currentcontext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.BarCodeIs(currentproductallocation.BarCode)).Where(ProductBarcodeAllocationPredicate.IsIdNotEquals(currentproductallocation.Code)).ToList();
            // An in-memory, case-sensitive equality test: catName "Red" does not match an existing
            // "Dark Red" on the same barcode.
            if (productbarcodeallocation != null && productbarcodeallocation.Count > 0 && productbarcodeallocation.Count(o => o.CategoryName == catName) > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Get Category allocation by code and Barcode
        /// </summary>
        /// <param name="code"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public ProductBarcodeAllocation GetCategoryAllocationByCodeAndBarcode(Int32 code, String barcode)
        {
            // Both the barcode and the id must match. The nested checks reduce to returning the
            // row only when its Code is positive, and null otherwise.
            ProductBarcodeAllocation productbarcodeallocation = ClientContext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.BarCodeIs(barcode)).Where(ProductBarcodeAllocationPredicate.IsIdValid(code)).SingleOrDefault();
            if (productbarcodeallocation != null)
            {
                if (productbarcodeallocation.Code > 0) { return productbarcodeallocation; }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Remove Product allocation for barcode by code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public Boolean RemoveProductAlocationForBarcodeByCode(Int32 code)
        {
            // No transaction wraps this method, so the delete below is committed before any log
            // row is written, and a later failure does not bring the allocation back.
            CpContext currentcontext = ClientContext;
            // A match on id alone decides everything. If more than one row matches,
            // SingleOrDefault throws to the caller.
            ProductBarcodeAllocation productbarcodeallocation = currentcontext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.IsIdValid(code)).SingleOrDefault();
            if (productbarcodeallocation != null)
            {
                currentcontext.ProductBarcodeAllocation.DeleteOnSubmit(productbarcodeallocation);
                currentcontext.SubmitChanges();
                //Get Summary of the delete activity performed
                List<ProductBarcodeAllocation> productallocationdetails = new List<ProductBarcodeAllocation> { new ProductBarcodeAllocation() { Code = productbarcodeallocation.Code, BarCode = productbarcodeallocation.BarCode, CategoryName = productbarcodeallocation.CategoryName, CreateDate = productbarcodeallocation.CreateDate, ModifiedDate = productbarcodeallocation.ModifiedDate } };
                IList<DeleteLogEntryDataSummary> deleteproductallocationsummarytlog = productallocationdetails.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductBarcodeAllocation);
                if (deleteproductallocationsummarytlog != null && deleteproductallocationsummarytlog.Count > 0)
                {
                    currentcontext.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteproductallocationsummarytlog);
                    currentcontext.SubmitChanges();
                }
                //Underlying log files if availbale for delete
                List<UserLogActivity> deleteallocationLogActivit = productallocationdetails.ProductBarcodeLogDetails(LogAction.DeleteBarcodeAllocation, "Delete", !String.IsNullOrWhiteSpace(username) ? username : "Api", !String.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty, !String.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty);
                if (deleteallocationLogActivit != null && deleteallocationLogActivit.Count > 0)
                {
                    // The user activity entries are converted into LogFile rows, and only a
                    // non-empty result is inserted.
                    List<LogFile> logfilelistdata = deleteallocationLogActivit.LogFileListByUserActivityList();
                    if (logfilelistdata != null && logfilelistdata.Count > 0)
                    {
                        currentcontext.LogFiles.InsertAllOnSubmit(logfilelistdata);
                        currentcontext.SubmitChanges();
                    }
                }
            }
            // True whenever the row was found and its delete submitted, whether or not any log
            // rows were produced.
            if (productbarcodeallocation != null) { return true; }
            return false;
        }

      
        /// <summary>
        /// Edit Product barcode Category Name Allocation
        /// </summary>
        /// <param name="editableAllocation"></param>
        /// <returns></returns>
        public ProductBarcodeAllocation EditProductBarcodeCategoryNameAllocation(ProductBarcodeAllocation editableAllocation)
        {
            CpContext currentcontext = ClientContext;
            ProductBarcodeAllocation allocation = editableAllocation;
            // The row is found by the caller's Code. The guard below tests
            // editableAllocation.Code, which is the same object as allocation, not the loaded
            // row's Code.
            ProductBarcodeAllocation searchexists = currentcontext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.IsIdValid(allocation.Code)).SingleOrDefault();
            if (searchexists != null && editableAllocation.Code > 0)
            {
                // Only BarCode, CategoryName and the two modified stamps change. ModifiedDate
                // takes local time and ModifiedDateUTC takes UTC time.
                searchexists.BarCode = allocation.BarCode;
                searchexists.CategoryName = allocation.CategoryName;
                searchexists.CreateDate = searchexists.CreateDate;
                searchexists.ModifiedDate = DateTime.Now;
                searchexists.ModifiedDateUTC = DateTime.UtcNow;
                currentcontext.SubmitChanges();

                // The log entry is built after the update is submitted, so it records the saved
                // values under the EditProductComboAllocation action.
                LogFile updatefilelog = searchexists.LogEntryAction(LogAction.EditProductComboAllocation, !String.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty, searchexists.ProductBarcodeCategoryAllocationLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Edit, !String.IsNullOrWhiteSpace(username) ? username : string.Empty, !String.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty);
                if (updatefilelog != null)
                {
                    currentcontext.LogFiles.InsertOnSubmit(updatefilelog);
                    currentcontext.SubmitChanges();
                }
                return searchexists;
            }
            return null;

        }

        /// <summary>
        /// Add Product Barcode Allocation
        /// </summary>
        /// <param name="objallocation"></param>
        /// <returns></returns>
        public ProductBarcodeAllocation AddProductBarcodeCategory(ProductBarcodeAllocation objallocation)
        {
            CpContext currentcontext = ClientContext;
            // Only ModifiedDateUTC is set here. CreateDate, ModifiedDate, BarCode and CategoryName
            // come from the caller's object, which is inserted as is and becomes tracked by this
            // context.
            objallocation.ModifiedDateUTC = DateTime.UtcNow;
            currentcontext.ProductBarcodeAllocation.InsertOnSubmit(objallocation);
            currentcontext.SubmitChanges();
            // Success is judged by Code being positive after SubmitChanges, which depends on the
            // submit filling Code in on the caller's object. When it does not, the method returns
            // null and writes no log.
            if (objallocation.Code > 0)
            {
                //Log the information
                LogFile updatefilelog = objallocation.LogEntryAction(LogAction.AddProductComboAllocation, !String.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty, objallocation.ProductBarcodeCategoryAllocationLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add, !String.IsNullOrWhiteSpace(username) ? username : string.Empty, !String.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty);
                if (updatefilelog != null)
                {
                    currentcontext.LogFiles.InsertOnSubmit(updatefilelog);
                    currentcontext.SubmitChanges();
                }
                return objallocation;
            }
            return null;
        }

        #endregion

        #region / PROPPERTY VARIANTS MAINTENANCE AND VALUE MAINTENANCE /

        /// <summary>
        /// Validate Property Id and Property Name  is valid
        /// </summary>
        /// <param name="productpropertyCode"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public PropertyCategory ValidatePropertyIdAndAssociateName(Int32 productpropertyCode, String propertyName)
        {
            // The id and the property name must match the same PropertyCategory row. A missing
            // row, or one whose Code is not positive, yields null.
            PropertyCategory propertycategory = ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsIdIn(productpropertyCode)).Where(PropertyCategoryPredicate.IsPropertyNameExists(propertyName)).SingleOrDefault();
            if (propertycategory == null || !(propertycategory.Code > 0)) { return null; }
            return propertycategory;
        }

        /// <summary>
        /// Update Property Category Item
        /// </summary>
        /// <param name="productpropertycode"></param>
        /// <param name="propertyname"></param>
        /// <param name="propertycatname"></param>
        /// <returns></returns>
        public ProductPropertyCategoryList UpdatePropertyCategoryItem(Int32 productpropertycode, String propertyname, String propertycatname)
        {
            Int32 proppertyCode = productpropertycode;
            String proppertyName = propertyname;
            CpContext currentcontext = ClientContext;
            // The row must match both the id and the property name. Only CategoryName and the
            // modified stamps are then changed; the property name stays as it is.
            ProductPropertyCategoryList productpropertycategorylist = currentcontext.ProductPropertyCategoryList.Where(ProductPropertyCategoryListPredicate.IsIDExists(proppertyCode)).Where(ProductPropertyCategoryListPredicate.IsPropertyNameExists(proppertyName)).SingleOrDefault();
            if (productpropertycategorylist != null && productpropertycategorylist.Code > 0)
            {
                productpropertycategorylist.CategoryName = propertycatname;
                productpropertycategorylist.ModifiedDate = DateTime.Now;
                productpropertycategorylist.ModifiedDateUTC = DateTime.UtcNow;
                currentcontext.SubmitChanges();

                //Log a variant..
                LogFile productvariantlogfile = productpropertycategorylist.LogEntryAction(LogAction.UpdateProductProperty, !String.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty, productpropertycategorylist.ProductVariantLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Update, !String.IsNullOrWhiteSpace(username) ? username : string.Empty, !String.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty);
                if (productvariantlogfile != null)
                {
                    currentcontext.LogFiles.InsertOnSubmit(productvariantlogfile);
                    currentcontext.SubmitChanges();
                }
                return productpropertycategorylist;
            }
            return null;

        }

        /// <summary>
        /// Validate ProductAllocation Exists By Barcodeand CategoryName
        /// </summary>
        /// <param name="currentbarcode"></param>
        /// <param name="categoryname"></param>
        /// <returns></returns>
        public Boolean ValidateProductAllocationExistsByBarcodeandCategoryName(string currentbarcode, string categoryname)
        {
            // True only when exactly one allocation has this category and barcode. More than one
            // match makes SingleOrDefault throw, and nothing here catches it.
            ProductBarcodeAllocation productbarcodeallocation = ClientContext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.IsCategoryExists(categoryname)).Where(ProductBarcodeAllocationPredicate.BarCodeIs(currentbarcode)).SingleOrDefault();
            if (productbarcodeallocation != null && productbarcodeallocation.Code > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Validate Property Name Exists
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public PropertyCategory ValidatePropertyName(String propertyName)
        {
            // The propertyName argument is matched through IsCategoryNameExists. A missing row, or
            // one whose Code is not positive, yields null.
            PropertyCategory propertycategory = ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsCategoryNameExists(propertyName)).SingleOrDefault();
            if (propertycategory == null || !(propertycategory.Code > 0)) { return null; }
            return propertycategory;
        }

        /// <summary>
        /// ValidatePropertyIdCodeProvided
        /// </summary>
        /// <param name="productpropertyCode"></param>
        /// <returns></returns>
        public PropertyCategory ValidatePropertyIdCodeProvided(Int32 productpropertyCode)
        {
            // Looks up by id alone and treats a non-positive Code as not found.
            PropertyCategory propertycategory = ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsIdIn(productpropertyCode)).SingleOrDefault();
            if (propertycategory == null || !(propertycategory.Code > 0)) { return null; }
            return propertycategory;
        }

        /// <summary>
        /// Product Property subcategory Remove
        /// </summary>
        /// <param name="productsubcategoryremoveitem"></param>
        /// <returns></returns>
        public Boolean ProductPropertySubcategoryRemove(ProductPropertyCategoryList productsubcategoryremoveitem)
        {
            CpContext currentcontext = ClientContext;
            // Both the item's own Code and its PropertyParentCode must match a stored row. An item
            // passed with the wrong parent code deletes nothing and returns false.
            Int32 Code = productsubcategoryremoveitem.PropertyParentCode;
            Int32 ListCode = productsubcategoryremoveitem.Code;
            ProductPropertyCategoryList productsubcategorylist = currentcontext.ProductPropertyCategoryList.Where(ProductPropertyCategoryListPredicate.IsIDExists(ListCode)).Where(ProductPropertyCategoryListPredicate.IsParentCode(Code)).SingleOrDefault();
            if (productsubcategorylist != null && productsubcategorylist.Code > 0)
            {
                //Delete property variant
                currentcontext.ProductPropertyCategoryList.DeleteOnSubmit(productsubcategorylist);
                currentcontext.SubmitChanges();
                //Log deleted property variant
                DeleteLogEntryDataSummary productvertventrylogs = productsubcategorylist.Code.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductVariants);
                currentcontext.DeleteLogEntryDataSummary.InsertOnSubmit(productvertventrylogs);
                currentcontext.SubmitChanges();
                //Log file for product variant deleted
                LogFile productvariantlogfile = productsubcategorylist.LogEntryAction(LogAction.DeleteProductVariant, GlobalEnumerationSettings.ScreenType.ProductMaintenance, productsubcategorylist.ProductVariantLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Delete, !String.IsNullOrWhiteSpace(username) ? username : string.Empty, !String.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty);
                if (productvariantlogfile != null)
                {
                    currentcontext.LogFiles.InsertOnSubmit(productvariantlogfile);
                    currentcontext.SubmitChanges();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Obtain DataSyncMonitor
        /// </summary>
        /// <param name="syncarea"></param>
        /// <param name="deviceidentification"></param>
        /// <returns></returns>
        public DataSyncMonitor ObtainDataSyncMonitor(String syncarea, String deviceidentification)
        {
            // Builds an unsaved DataSyncMonitor stamped with the current local time and the
            // current UTC offset time. Nothing is added to the context, so persisting it is up to
            // the caller.
            return new DataSyncMonitor() { Area = syncarea, DeviceId = deviceidentification, LastSyncDate = DateTime.Now, LastSyncDateUTC = DateTimeOffset.UtcNow };
        }

        /// <summary>
        /// Add Property Category
        /// </summary>
        /// <param name="productcategoryitem"></param>
        /// <returns></returns>
        public ProductPropertyCategoryList AddPropertyCategory(ProductPropertyCategoryList productcategoryitem)
        {
            CpContext currentcontext = ClientContext;
            // A new entity is built from four of the caller's fields, so any Code on the argument
            // is ignored. CreatedDate and ModifiedDate both take the current local time.
            ProductPropertyCategoryList productpropertycategorylist = new ProductPropertyCategoryList()
            {
                PropertyParentCode = productcategoryitem.PropertyParentCode,
                CategoryName = productcategoryitem.CategoryName,
                PropertyName = productcategoryitem.PropertyName,
                CreatedDate = DateTime.Now,
                ModifiedDate = DateTime.Now,
                ModifiedDateUTC = DateTime.UtcNow
            };
            //Insert the category maintenance details
            currentcontext.ProductPropertyCategoryList.InsertOnSubmit(productpropertycategorylist);
            currentcontext.SubmitChanges();
            // A positive Code after SubmitChanges is taken as a successful insert. Only then is
            // the AddProductProperty log written and the new row returned; otherwise the method
            // returns null.
            if (productpropertycategorylist.Code > 0)
            {
                //Log a variant..
                LogFile productvariantlogfile = productpropertycategorylist.LogEntryAction(LogAction.AddProductProperty, !String.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty, productpropertycategorylist.ProductVariantLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add, !String.IsNullOrWhiteSpace(username) ? username : string.Empty, !String.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty);
                if (productvariantlogfile != null)
                {
                    currentcontext.LogFiles.InsertOnSubmit(productvariantlogfile);
                    currentcontext.SubmitChanges();
                }
                return productpropertycategorylist;
            }
            return null;

        }

        /// <summary>
        /// EditProductCategory By Id
        /// </summary>
        /// <param name="productcategoryitem"></param>
        /// <returns></returns>
        public ProductPropertyCategoryList EditProductCategoryById(ProductPropertyCategoryList productcategoryitem)
        {
            CpContext currentcontext = ClientContext;
            ProductPropertyCategoryList productcategoryeditable = productcategoryitem;
            // Matches on Code alone. Both names are trimmed before saving, so a null CategoryName
            // or PropertyName throws. Unlike the other edits, no log entry is written.
            ProductPropertyCategoryList seraechexists = currentcontext.ProductPropertyCategoryList.Where(ProductPropertyCategoryListPredicate.IsIDExists(productcategoryeditable.Code)).SingleOrDefault();
            if (seraechexists != null)
            {
                seraechexists.CategoryName = productcategoryitem.CategoryName.Trim();
                seraechexists.PropertyName = productcategoryitem.PropertyName.Trim();
                seraechexists.ModifiedDate = DateTime.Now;
                seraechexists.ModifiedDateUTC = DateTime.UtcNow;
                currentcontext.SubmitChanges();
                return seraechexists;
            }
            return null;
        }

        /// <summary>
        /// Edit Property Category
        /// </summary>
        /// <param name="propertyCategory"></param>
        /// <returns></returns>
        public PropertyCategory EditPropertyCategory(PropertyCategory propertyCategory)
        {
            CpContext currentcontext = ClientContext;
            // The row is found by the caller's Code, and only ShortName and Active are copied from
            // the argument.
            PropertyCategory propertycategory = currentcontext.PropertyCategory.Where(PropertyCategoryPredicate.IsIdIn(propertyCategory.Code)).SingleOrDefault();
            if (propertycategory != null && propertycategory.Code > 0)
            { 
                propertycategory.ShortName = propertyCategory.ShortName;
                propertycategory.Active = propertyCategory.Active;
                propertycategory.ModifiedDate = DateTime.Now;
                propertycategory.ModifiedDateUTC = DateTime.UtcNow;
                currentcontext.SubmitChanges();

                //Log a variant..
                LogFile productvariantlogfile = propertycategory.LogEntryAction(LogAction.EditProductValue, !String.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty, propertycategory.ProductPropertyValueLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Edit, !String.IsNullOrWhiteSpace(username) ? username : string.Empty, !String.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty);
                if (productvariantlogfile != null)
                {
                    currentcontext.LogFiles.InsertOnSubmit(productvariantlogfile);
                    currentcontext.SubmitChanges();
                }

            }
            // Returns the looked-up row: null when none matched, and the row unchanged and
            // unlogged when its Code is not positive.
            return propertycategory;
        }



        #endregion
    }
}
