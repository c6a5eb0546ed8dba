/*
 * Reads and writes product property categories, property sub-allocations, product combos and
 * docket printer settings through the CpContext returned by ClientContext. Write methods stage an
 * insert, update or delete and call SubmitChanges straight away, and activity-log rows then follow
 * in separate SubmitChanges calls using the shared username, branchcode and screenname members.
 * Most read methods return null rather than an empty list when nothing matches, so callers must
 * test for null. AddProductComboAllocationList uses GetNextSegmentMaxCode to stamp one
 * segmentation code on a whole batch before inserting it. The docket readers run their queries
 * inside CreateNoLockTransaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ValsaVex.Db;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels;
using ValsaVex.Sales.Data;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        #region Product Property Related

        /// <summary>
        /// get all the property list
        /// </summary>
        public List<PropertyCategory> GetPropertyList()
        {
            // Loads every PropertyCategory row into memory; the checks below turn an empty table
            // into a null return instead of an empty list.
            List<ValsaVex.Maintenance.Data.PropertyCategory> bt = ClientContext.PropertyCategory.ToList();
            if(bt!=null&& bt.Any() && bt.Count>0)
            {
                return bt;
            }
            return null;
        }

        /// <summary>
        /// remove the property value by its code
        /// </summary>
        public bool RemovePropertyValueByCode(int code)
        {
            CpContext db = ClientContext;
            // SingleOrDefault gives null when no category matches IsIdIn(code), so the method
            // returns false without touching anything; it throws if more than one row matches.
            PropertyCategory bt = db.PropertyCategory.Where(PropertyCategoryPredicate.IsIdIn(code)).SingleOrDefault();
            if (bt != null)
            {
                // The category is deleted and committed first; its Code is still readable on the
                // in-memory entity afterwards, which is how the child rows are found next.
                db.PropertyCategory.DeleteOnSubmit(bt);
                db.SubmitChanges();
                //Delete From Product Property Category List
                List<ProductPropertyCategoryList> delist = db.ProductPropertyCategoryList.Where(ProductPropertyCategoryListPredicate.IsParentCode(bt.Code)).ToList();
                if (delist != null && delist.Count > 0)
                {
                    db.ProductPropertyCategoryList.DeleteAllOnSubmit(delist);
                    db.SubmitChanges();
                 
                   //Log Delete Summary for Deleted Delete List
                    IList<ValsaVex.Maintenance.Data.DeleteLogEntryDataSummary> deletesummarylist = delist.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductVariants);
                    if (deletesummarylist != null)
                    {
                        db.DeleteLogEntryDataSummary.InsertAllOnSubmit(deletesummarylist);
                        db.SubmitChanges();
                    }
                    // Builds activity entries for the deleted children; a null or whitespace-only
                    // username, branchcode or screenname is passed as an empty string.
                    List<ValsaVex.Publicmodels.PublicModelInformation.UserLogActivity> logvalueslist = delist.ProductPropertyCategoryLogDetails(
                        LogAction.DeleteProductVariant,
                        "Delete",
                        (string.IsNullOrWhiteSpace(username)) ? "" : username,
                        (string.IsNullOrWhiteSpace(branchcode)) ? "" : branchcode,
                        (string.IsNullOrWhiteSpace(screenname)) ? "" : screenname);
                    if (logvalueslist != null && logvalueslist.Count > 0)
                    {
                        // The activity entries are converted to LogFile rows, which are inserted
                        // only when the conversion yields at least one.
                        List<LogFile> loglist = logvalueslist.LogFileListByUserActivityList();
                        if (loglist != null && loglist.Count > 0)
                        {
                            db.LogFiles.InsertAllOnSubmit(loglist);
                            db.SubmitChanges();
                        }
                    }
                } 
               
                // The category's own delete summary is built from bt.Code alone and is written
                // whether or not any child rows existed.
                DeleteLogEntryDataSummary deletesummary = bt.Code.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductAttributeProperty);
                if (deletesummary != null)
                {
                    db.DeleteLogEntryDataSummary.InsertOnSubmit(deletesummary);
                    db.SubmitChanges();
                }

                // One LogFile entry records the category deletion with the Delete reason, built
                // from the deleted entity's details.
                LogFile log = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction(LogAction.DeleteProductProperty,
                                                                (string.IsNullOrWhiteSpace(screenname)) ? "" : screenname,
                                                                ValsaVex.LogActivities.LogActivityExtension.ProductPropertyValueLogDetails(bt),
                                                                GlobalEnumerationSettings.GlobalReasonType.Delete,
                                                                (!string.IsNullOrWhiteSpace(username)) ? username : "",
                                                                (!string.IsNullOrWhiteSpace(branchcode)) ? branchcode : "",
                                                                "");
                if (log != null)
                {
                    db.LogFiles.InsertOnSubmit(log);
                    db.SubmitChanges();
                }
                // The return value reflects only that the category was found and deleted; the
                // conditional log writes above do not change it.
                return true;
            }
            return false;
        }


        /// <summary>
        /// Inserts a new property category with both CreateDate and ModifiedDate set to local time,
        /// commits it, then logs the add; returns the entity carrying its generated Code, or null.
        /// </summary>
        public PropertyCategory AddPropertyValue(string shorttext, bool active, int orderindex)
        {
            CpContext db = ClientContext;
            PropertyCategory pc = new PropertyCategory()
            {
                ShortName = shorttext,
                Active = active,
                OrderIndex = orderindex,
                CreateDate = DateTime.Now,
                ModifiedDate = DateTime.Now
            };

            db.PropertyCategory.InsertOnSubmit(pc);
            db.SubmitChanges();

            // Code is expected to be filled in from the database by SubmitChanges; when it is not
            // positive, no log is written and null is returned even though the insert was already
            // submitted.
            if (pc.Code > 0)
            {
                // Here username and branchcode are passed as they stand, without the
                // blank-to-empty substitution used for screenname.
                LogFile log = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction(LogAction.AddProductProperty,
                                                                (string.IsNullOrWhiteSpace(screenname)) ? "" : screenname,
                                                                ValsaVex.LogActivities.LogActivityExtension.ProductPropertyValueLogDetails(pc),
                                                                 GlobalEnumerationSettings.GlobalReasonType.Add,
                                                                username,
                                                                branchcode,
                                                                "");
                db.LogFiles.InsertOnSubmit(log);
                db.SubmitChanges();
                return pc;
            }
            return null;
        }
        #endregion

        #region Product Property Sub Allocation

        /// <summary>
        /// Copies only the key fields of the argument and deletes the stored row only when all four
        /// of code, parent barcode, category name and allocated sub value match; returns false when
        /// nothing matches.
        /// </summary>
        public bool RemoveProductPropertySubAllocation(ProductPropertySubAllocation propertysuballocation)
        {
            CpContext db = ClientContext;
            ProductPropertySubAllocation psuballocation = new ProductPropertySubAllocation()
            {
                SubAllocationCode = propertysuballocation.SubAllocationCode,
                PropertyAllocationId = propertysuballocation.PropertyAllocationId,
                ParentBarCode = propertysuballocation.ParentBarCode,
                CategoryName = propertysuballocation.CategoryName,
                SubvalueAllocated = propertysuballocation.SubvalueAllocated
            };
            // The four predicates are combined, so a row differing in any one field is not found;
            // SingleOrDefault throws if several rows match all four.
            ProductPropertySubAllocation delitem = db.ProductPropertySubAllocation
                                                       .Where(ProductPropertySubAllocationPredicate.IsIdexist(psuballocation.SubAllocationCode))
                                                       .Where(ProductPropertySubAllocationPredicate.IsParentBarcodeExist(psuballocation.ParentBarCode))
                                                       .Where(ProductPropertySubAllocationPredicate.IsCategoryNameExist(psuballocation.CategoryName))
                                                       .Where(ProductPropertySubAllocationPredicate.IsSubCategoryNameExist(psuballocation.SubvalueAllocated))
                                                       .SingleOrDefault();
            if (delitem != null)
            {
                db.ProductPropertySubAllocation.DeleteOnSubmit(delitem);
                db.SubmitChanges();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives every item of the batch one new segmentation code, deactivates all existing
        /// sub-allocations of the same parent barcode, then inserts the batch; returns the inserted
        /// list or null.
        /// </summary>
        public List<ProductPropertySubAllocation> AddProductComboAllocationList(List<ProductPropertySubAllocation> productSubAllocationlist)
        {
            CpContext db = ClientContext;
            //Set Db value to disable
            List<ProductPropertySubAllocation> newproductSubAllocationlist = productSubAllocationlist;
           
            // The parent barcode comes from the first item only and is trimmed; an empty list
            // throws ArgumentOutOfRangeException here before anything is written.
            string parentbarcode = newproductSubAllocationlist[0].ParentBarCode.Trim();

            // Read before the transaction opens. Example: if the highest stored SubAllocationCode
            // is 41, every item in the batch gets segmentation code 42.
            int maxsegmentcode = GetNextSegmentMaxCode();

            foreach (ProductPropertySubAllocation item in newproductSubAllocationlist)
            {
                item.SegmentationCode = maxsegmentcode;
            }

            using(TransactionScope ts = new TransactionScope())
            {
                // The {0} and {1} placeholders are sent by ExecuteCommand as parameters; this sets
                // ActiveFlag to 0 on every row with that parent barcode, including rows from
                // earlier segments.
                var sql = "UPDATE [dbo].[tblProductPropertySubAllocation] SET ActiveFlag={0} WHERE [parentbarcode]={1}";
                db.ExecuteCommand(sql, 0, parentbarcode);
                // The new rows are inserted after the UPDATE, so they are not deactivated by it.
                db.ProductPropertySubAllocation.InsertAllOnSubmit(productSubAllocationlist);
                db.SubmitChanges();
                // Complete is called before the key check, so the inserts commit even when the
                // method then returns null.
                ts.Complete();
                // A positive SubAllocationCode on the first item shows that the database assigned
                // keys.
                if (productSubAllocationlist.Count > 0 && productSubAllocationlist[0].SubAllocationCode > 0)
                {
                    return productSubAllocationlist;
                }
            }
            return null;
        }

        /// <summary>
        /// Casting to int? lets Max return null on an empty table, which ?? turns into 0, so the
        /// first code handed out is 1; the value is taken from SubAllocationCode, not from
        /// SegmentationCode.
        /// </summary>
        private int GetNextSegmentMaxCode()
        {
            int maxsegmentcode = ClientContext.ProductPropertySubAllocation.Max(i => i.SubAllocationCode as int?) ?? 0;
            maxsegmentcode = maxsegmentcode + 1;
            return maxsegmentcode;
        }

        /// <summary>
        /// Copies five fields into a fresh entity, so any key or segmentation code on the argument
        /// is not inserted; returns the new entity when a positive SubAllocationCode came back,
        /// otherwise null.
        /// </summary>
        public ProductPropertySubAllocation AddProductPropertySubAllocation(
            ProductPropertySubAllocation productsubobject)
        {
            CpContext db = ClientContext;
            ProductPropertySubAllocation psuballocation = new ProductPropertySubAllocation()
            {
                PropertyAllocationId = productsubobject.PropertyAllocationId,
                ParentBarCode = productsubobject.ParentBarCode,
                SubvalueAllocated = productsubobject.SubvalueAllocated,
                CategoryName = productsubobject.CategoryName,
                Active = productsubobject.Active
            };
            db.ProductPropertySubAllocation.InsertOnSubmit(psuballocation);
            db.SubmitChanges();
            if (psuballocation.SubAllocationCode > 0)
            {
                return psuballocation;
            }
            return null;
        }

        /// <summary>
        /// Inserts one barcode and property name pair and commits it at once; nothing checks for an
        /// existing pair.
        /// </summary>
        public void AddPropertyAllocation(string barcode, string propertyname)
        {
            CpContext db = ClientContext;
            ProductPropertyAllocation pa = new ProductPropertyAllocation()
            {
                BarCode = barcode,
                PropertyName = propertyname
            };
            db.ProductPropertyAlocation.InsertOnSubmit(pa);
            db.SubmitChanges();
        }

        #endregion

        #region Product Combo Related Method

        /// <summary>
        /// Stores one combo row linking the combo barcode to its parent barcode with a retail
        /// price, committed immediately.
        /// </summary>
        public void AddProductCombolist(string productcombobarcode, string productparentbarcode,
                                        decimal retailprice, string subcategorylist)
        {
            CpContext db = ClientContext;
            ProductPropertyCombo pc = new ProductPropertyCombo
            {
                ComboProductBarcode = productcombobarcode,
                ProductParentBarcode = productparentbarcode,
                RetailPrice = retailprice
            };

            db.ProductPropertyCombo.InsertOnSubmit(pc);
            db.SubmitChanges();
        }

        /// <summary>
        /// Stores one allocation row, with parentid kept as ComboParentCode, committed immediately.
        /// </summary>
        public void AddProductComboAllocation(string parentbarcode, int parentid,
                                              string comboproductbarcode, string comboshorttext)
        {
            CpContext db = ClientContext;
            ProductComboAllocation pca = new ProductComboAllocation
            {
                ParentBarCode = parentbarcode,
                ComboParentCode = parentid,
                ComboProductBarCode = comboproductbarcode,
                ComboShortName = comboshorttext

            };
            db.ProductComboAllocation.InsertOnSubmit(pca);
            db.SubmitChanges();
        }


        /// <summary>
        /// Returns the combos matching all three of parent barcode, combo barcode and segment code,
        /// so a non-null result means such a combo already exists; null when none match.
        /// </summary>
        public IList<ProductPropertyCombo> ValidateProductComboListBySegmentCode(int segmentCode,string parentbarcode, string combobarcode)
        {
            List<ProductPropertyCombo> combolist = ClientContext.ProductPropertyCombo
                                                    .Where(ProductPropertyComboPredicate.IsParentBarCode(parentbarcode))
                                                    .Where(ProductPropertyComboPredicate.IsComboBarCodeExists(combobarcode))
                                                    .Where(ProductPropertyComboPredicate.IsSegementCodeExists(segmentCode))
                                                    .ToList();

            if (combolist != null && combolist.Count > 0)
            {
                return combolist;
            }
            return null;
        }



        /// <summary>
        /// Returns every allocation row with the given segmentation code, or null when there are
        /// none.
        /// </summary>
        public IList<ProductComboAllocation> ProductComboAllocationBySegmentCode(int segmentcode)
        {
            List<ProductComboAllocation> comboid = ClientContext.ProductComboAllocation.Where(ProductComboAllocationPredicate.IsSegmentationCodeExists(segmentcode)).ToList();
            if (comboid != null && comboid.Count > 0)
            {

                return comboid;
            }
            return null;
        }



        /// <summary>
        /// Builds one attachment per combo found for the barcode with a non-zero segment code, each
        /// carrying the allocation rows of its parent barcode and parent segment; null when no
        /// combo has any rows.
        /// </summary>
        public IList<ValsaVex.Publicmodels.PublicModelInformation.ProductComboAttachment> GetProductComboAllocationForBarCode(string currentbarcode)
        {
            CpContext db = ClientContext;
            List<ProductPropertyCombo> combolist = db.ProductPropertyCombo
                                                    .Where(ProductPropertyComboPredicate.IsbarcodeExists(currentbarcode))
                                                    .Where(ProductPropertyComboPredicate.IsSegmentCodeNotZero())
                                                    .ToList();
            if (combolist != null && combolist.Count > 0)
            {
                // Collapses the combos to distinct pairs of segment code and parent barcode,
                // ordered by segment code. Example: combos with pairs (5,A), (5,A) and (7,A) give
                // two pairs, so two lookups below.
                List<ProductPropertyCombo> distinctlist = combolist.GroupBy(i => new { i.ParentSegmentCode, i.ProductParentBarcode }).Select(groupcombolist => new ProductPropertyCombo { ProductParentBarcode = groupcombolist.Key.ProductParentBarcode, ParentSegmentCode = groupcombolist.Key.ParentSegmentCode }).OrderBy(o => o.ParentSegmentCode).ToList();

                
                List<ProductComboAllocation> comboallocationObject = new List<ProductComboAllocation>();

                foreach (ProductPropertyCombo item in distinctlist)
                {
                    string productPropertyCombo = item.ProductParentBarcode;
                    int parentsegmentCode = item.ParentSegmentCode;
                    // One database query per distinct pair, matching the parent barcode and the
                    // pair's segment code as segmentation code; the results are pooled for
                    // in-memory matching.
                    List<ProductComboAllocation> subcomboallocation =
                        db.ProductComboAllocation
                          .Where(ProductComboAllocationPredicate.IsbarcodeExists(productPropertyCombo))
                          .Where(ProductComboAllocationPredicate.IsSegmentationCodeExists(parentsegmentCode))
                          .ToList();
                    if (subcomboallocation != null && subcomboallocation.Count > 0)
                    {
                        comboallocationObject.AddRange(subcomboallocation);
                    }

                }

                List<ValsaVex.Publicmodels.PublicModelInformation.ProductComboAttachment> productComboAttachmentlist = new List<ValsaVex.Publicmodels.PublicModelInformation.ProductComboAttachment>();


                // Iterates the full combo list, not the distinct pairs, so combos sharing a pair
                // each get their own attachment holding the same allocation rows.
                foreach (ProductPropertyCombo readcombo in combolist)
                {
                    ProductPropertyCombo currentcomboitem = readcombo;
                    // The attachment holds a new combo object filled with the listed fields of the
                    // stored combo and starts with an empty item list.
                    ValsaVex.Publicmodels.PublicModelInformation.ProductComboAttachment producUserAttachment = new ValsaVex.Publicmodels.PublicModelInformation.ProductComboAttachment()
                    {
                        Combo = new ProductPropertyCombo()
                        {
                            ComboId = currentcomboitem.ComboId,
                            ProductParentBarcode = currentcomboitem.ProductParentBarcode,
                            ComboProductBarcode = currentcomboitem.ComboProductBarcode,
                            ParentSegmentCode = currentcomboitem.ParentSegmentCode,
                            RetailPrice = currentcomboitem.RetailPrice,
                            TaxAmount = currentcomboitem.TaxAmount,
                            ProductComboCategoryList = currentcomboitem.ProductComboCategoryList
                        },
                        ComboItems = new List<ProductComboAllocation>()
                    };


                    // Picks from the pooled rows those whose parent barcode and ParentSegmentCode
                    // equal the combo's.
                    List<ProductComboAllocation> subothercomboitems =
                        comboallocationObject.Where(
                            u =>
                            u.ParentBarCode == currentcomboitem.ProductParentBarcode &&
                            u.ParentSegmentCode == currentcomboitem.ParentSegmentCode).ToList();
                    producUserAttachment.ComboItems.AddRange(subothercomboitems);
                    // Add List
                    if (subothercomboitems.Count > 0)
                    {
                        productComboAttachmentlist.Add(producUserAttachment);
                    }

                }
                if (productComboAttachmentlist.Count > 0)
                {

                    return productComboAttachmentlist;
                }
            }
            return null;
        }

        /// <summary>
        /// Get Combo Property Single Item using combo property code
        /// </summary>
        /// <param name="propertynumber"></param>
        /// <returns></returns>
        public ProductPropertyCombo GetComboPropertySingleItemByPropertyNumber(int propertynumber)
        {
            // SingleOrDefault throws if several combos match; null is returned when none match or
            // the match has a non-positive ComboId.
            ProductPropertyCombo productProperty = ClientContext.ProductPropertyCombo.Where(ProductPropertyComboPredicate.isPropertyCodeExists(propertynumber)).SingleOrDefault();
            if (productProperty != null && productProperty.ComboId > 0)
            {
                return productProperty;
            }
            return null;
        }

        /// <summary>
        /// Modify existing combo property by combo code
        /// </summary>
        /// <param name="productcomboproperty"></param>
        /// <returns></returns>

        public ProductPropertyCombo EditComboProductListbyCode(ProductPropertyCombo productcomboproperty)
        {
            CpContext db = ClientContext;
            // Current UTC time, used as the bound for the staleness check below.
            DateTimeOffset currentutcdate = DateTimeDayOfMonthHelper.ObtainCurrentUTC();
            ProductPropertyCombo existcomboProperty = db.ProductPropertyCombo.Where(ProductPropertyComboPredicate.isPropertyCodeExists(productcomboproperty.ComboId)).SingleOrDefault();
            // The edit goes ahead only when the stored ModifiedDateUTC, normalised by
            // DateTimeOffsetHelper, is not later than now; a missing combo or one stamped in the
            // future is left untouched and null is returned.
            if (existcomboProperty != null && DateTimeDayOfMonthHelper.DateTimeOffsetHelper(existcomboProperty.ModifiedDateUTC) <= DateTimeDayOfMonthHelper.DateTimeOffsetHelper(currentutcdate))
            {
                // Only tax amount and retail price are taken from the argument; its other fields
                // are ignored.
                existcomboProperty.TaxAmount = productcomboproperty.TaxAmount;
                existcomboProperty.RetailPrice = productcomboproperty.RetailPrice;
                // LastUpdated is stamped in local time while ModifiedDateUTC gets UTC, and both
                // are committed together.
                existcomboProperty.LastUpdated = DateTime.Now;
                
                existcomboProperty.ModifiedDateUTC = DateTime.UtcNow;
                db.SubmitChanges();

                LogFile log = LogActivityExtension.LogEntryAction(
                                  LogAction.EditProductCombo,
                                  (string.IsNullOrWhiteSpace(screenname)) ? "" : screenname,
                                  ValsaVex.LogActivities.LogActivityExtension.ProductComboLogDetails(existcomboProperty),
                                  GlobalEnumerationSettings.GlobalReasonType.Edit,
                                  (!string.IsNullOrEmpty(username)) ? username : "",
                                  (!string.IsNullOrWhiteSpace(branchcode))?branchcode:"",
                                  "");
                // The log row is inserted only when one was built; the edit is already committed
                // either way.
                if (log != null)
                {
                    db.LogFiles.InsertOnSubmit(log);
                    db.SubmitChanges();
                }

                // Called after the combo edit and its log are committed, with the updated entity.
                UpdateComboAllocationItemLastupdated(existcomboProperty);

                return existcomboProperty;
            }
            return null;
        }


        #endregion

        #region IPadPropertSynRelated

        // DocketConfiguration

        public IList<ValsaVex.Maintenance.Entity.DocketPrinterConfiguration> GetDocketPrintConfigurationModifiedDate(DateTime? modifieddate)
        {
            // With a date, only rows passing IsLastModifiedDateGreate for it are read; with null,
            // every row is read. Returns entity copies, or null when nothing qualifies.
            ValsaVex.Db.CpContext db = this.ClientContext;
            IEnumerable<ValsaVex.Maintenance.Data.DocketPrinterConfiguration> result = null;
            List<ValsaVex.Maintenance.Entity.DocketPrinterConfiguration> list = new List<ValsaVex.Maintenance.Entity.DocketPrinterConfiguration>();
            bool hasValue = modifieddate.HasValue;
            using (CreateNoLockTransaction())
            {
                if (hasValue)
                {
                    result = db.DocketPrinterConfiguration.Where(ValsaVex.Maintenance.Data.DocketPrinterConfigurationPredicate.IsLastModifiedDateGreate(modifieddate.Value));
                }
                else
                {
                    result = db.DocketPrinterConfiguration;
                }
                // ToList runs the query while the CreateNoLockTransaction scope is still open.
                List<ValsaVex.Maintenance.Data.DocketPrinterConfiguration> list2 = result.ToList<ValsaVex.Maintenance.Data.DocketPrinterConfiguration>();
                if (list2 != null && list2.Count > 0)
                {
                    // Each data row is mapped field by field onto the entity type, using the eight
                    // listed fields only.
                    list.AddRange(from slist in list2 select new ValsaVex.Maintenance.Entity.DocketPrinterConfiguration
                    {
                        ID = slist.ID,
                        BranchCode = slist.BranchCode,
                        BranchName = slist.BranchName,
                        CreatedDate = slist.CreatedDate,
                        IsCashDrawerOpen = slist.IsCashDrawerOpen,
                        LastUpdated = slist.LastUpdated,
                        PrinterIdentification = slist.PrinterIdentification,
                        PrinterName = slist.PrinterName
                    });
                    return list;
                }
            }
            return null;
        }

        /// <summary>
        /// Same flow as the local-time reader but filters with isModifieddateGreaterUTC on a
        /// DateTimeOffset; null reads every row, and an empty result gives null.
        /// </summary>
        public IList<ValsaVex.Maintenance.Entity.DocketPrinterConfiguration> GetDocketPrintConfigurationModifiedDateUTC(DateTimeOffset? modifieddateutc)
        {
            ValsaVex.Db.CpContext db = this.ClientContext;
            IEnumerable<ValsaVex.Maintenance.Data.DocketPrinterConfiguration> result = null;
            List<ValsaVex.Maintenance.Entity.DocketPrinterConfiguration> list = new List<ValsaVex.Maintenance.Entity.DocketPrinterConfiguration>();
            bool hasValue = modifieddateutc.HasValue;
            using (CreateNoLockTransaction())
            {
                if (hasValue)
                {
                    result = db.DocketPrinterConfiguration.Where(ValsaVex.Maintenance.Data.DocketPrinterConfigurationPredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
                }
                else
                {
                    result = db.DocketPrinterConfiguration;
                }
                // The query runs here, inside the no-lock transaction scope opened above.
                List<ValsaVex.Maintenance.Data.DocketPrinterConfiguration> list2 = result.ToList<ValsaVex.Maintenance.Data.DocketPrinterConfiguration>();
                if (list2 != null && list2.Count > 0)
                {
                    list.AddRange(from slist in list2
                                  select new ValsaVex.Maintenance.Entity.DocketPrinterConfiguration
                                  {
                                      ID = slist.ID,
                                      BranchCode = slist.BranchCode,
                                      BranchName = slist.BranchName,
                                      CreatedDate = slist.CreatedDate,
                                      IsCashDrawerOpen = slist.IsCashDrawerOpen,
                                      LastUpdated = slist.LastUpdated,
                                      PrinterIdentification = slist.PrinterIdentification,
                                      PrinterName = slist.PrinterName
                                  });
                    return list;
                }
            }
            return null;
        }

        #endregion
    }
}
