/*
 * Serves maintenance data from the shared ClientContext: incremental reads of docket printer
 * category and subcategory configurations and of product barcode allocations, creation of product
 * combos with their allocations, combo barcode generation, and a sales rep lookup by name. Each
 * read takes an optional local or UTC cutoff; with no cutoff it returns the whole table, and it
 * runs its query inside the scope from CreateNoLockTransaction. Adding combos inserts the combo,
 * then its allocations, logging each insert. It then calls generateBarCodeForParentComboItem and
 * writes the resulting code onto both the combo and its allocations. The combos that received a
 * code are read back and returned as new attachment objects.
 */
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;
using ValsaVex.Maintenance.Entity;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool.GlobalEnumeration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Transactions;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        #region Docket Printer Configuration
        /// <summary>
        /// Returns configuration rows changed after the given local time, or every row when the
        /// argument is null. The rows are copied into Entity objects, so callers never hold the
        /// Data rows the context tracks. An empty result comes back as null rather than an empty
        /// list, so callers must check for null.
        /// </summary>
        public IList<ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration> GetDocketPrintCategoryConfigurationModifiedDate(DateTime? modifieddate)
        {
            var ClientContext = this.ClientContext;
            IEnumerable<ValsaVex.Maintenance.Data.DocketPrinterCategoryConfiguration> printerConfiguration = null;
            List<ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration> printerConfigurationList = new List<ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration>();
            bool isModifieddateFtech = modifieddate.HasValue;
            // The query is deferred until ToList runs, so it must be materialized inside this
            // using block for the read to happen within the transaction scope.
            using (CreateNoLockTransaction())
            {
                // Filtering is left to the predicate helper, so whether the cutoff itself is
                // included is decided there, not here.
                if (isModifieddateFtech)
                    printerConfiguration = ClientContext.DocketPrinterCategoryConfiguration.Where(ValsaVex.Maintenance.Data.DocketPrinterCategoryConfigurationPredicate.IsLastModifiedDateGreate(modifieddate.Value));
                else
                    printerConfiguration = ClientContext.DocketPrinterCategoryConfiguration;
                var printerConfigurationListS = printerConfiguration.ToList();
                // ToList never yields null, so the Count test alone decides between the copied
                // list and the null result.
                if (printerConfigurationListS != null && printerConfigurationListS.Count > 0)
                {
                    // Only ID, ConfigurationID, CategoryName, CreatedDate and LastUpdated are
                    // carried over. Any other column on the Data row is absent from the returned
                    // entity.
                    printerConfigurationList.AddRange(printerConfigurationListS.Select(slist => new ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration
                    {
                        ID = slist.ID,
                        ConfigurationID = slist.ConfigurationID,
                        CategoryName = slist.CategoryName,
                        CreatedDate = slist.CreatedDate,
                        LastUpdated = slist.LastUpdated
                    }));
                    return printerConfigurationList;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Same as the local-time reader above, except that the cutoff is a DateTimeOffset applied
        /// through the UTC predicate. A null cutoff still returns every row, and an empty result
        /// still returns null.
        /// </summary>
        public IList<ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration> GetDocketPrintCategoryConfigurationModifiedDateUTC(DateTimeOffset? modifieddateutc)
        {
            var ClientContext = this.ClientContext;
            IEnumerable<ValsaVex.Maintenance.Data.DocketPrinterCategoryConfiguration> printerConfiguration = null;
            List<ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration> printerConfigurationList = new List<ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration>();
            bool isModifieddateFtech = modifieddateutc.HasValue;
            using (CreateNoLockTransaction())
            {
                if (isModifieddateFtech)
                    printerConfiguration = ClientContext.DocketPrinterCategoryConfiguration.Where(ValsaVex.Maintenance.Data.DocketPrinterCategoryConfigurationPredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
                else
                    printerConfiguration = ClientContext.DocketPrinterCategoryConfiguration;
                // Materialized inside the transaction scope for the same reason as the local-time
                // version.
                var printerConfigurationListS = printerConfiguration.ToList();
                if (printerConfigurationListS != null && printerConfigurationListS.Count > 0)
                {
                    printerConfigurationList.AddRange(printerConfigurationListS.Select(slist => new ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration
                    {
                        ID = slist.ID,
                        ConfigurationID = slist.ConfigurationID,
                        CategoryName = slist.CategoryName,
                        CreatedDate = slist.CreatedDate,
                        LastUpdated = slist.LastUpdated
                    }));
                    return printerConfigurationList;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Subcategory counterpart of the category reader. It filters on the local last-modified
        /// time when a value is given and otherwise reads the whole table. It returns null when no
        /// rows match.
        /// </summary>
        public IList<ValsaVex.Maintenance.Entity.DocketPrinterSubCategoryConfiguration> GetDocketPrintSubCategoryConfigurationModifiedDate(DateTime? modifieddate)
        {
            var ClientContext = this.ClientContext;
            IEnumerable<ValsaVex.Maintenance.Data.DocketPrinterSubCategoryConfiguration> printerConfiguration = null;
            List<ValsaVex.Maintenance.Entity.DocketPrinterSubCategoryConfiguration> printerConfigurationList = new List<ValsaVex.Maintenance.Entity.DocketPrinterSubCategoryConfiguration>();
            bool isModifieddateFtech = modifieddate.HasValue;
            using (CreateNoLockTransaction())
            {
                if (isModifieddateFtech)
                    printerConfiguration = ClientContext.DocketPrinterSubCategoryConfiguration.Where(ValsaVex.Maintenance.Data.DocketPrinterSubCategoryConfigurationPredicate.IsLastModifiedDateGreate(modifieddate.Value));
                else
                    printerConfiguration = ClientContext.DocketPrinterSubCategoryConfiguration;
                var printerConfigurationListS = printerConfiguration.ToList();
                if (printerConfigurationListS != null && printerConfigurationListS.Count > 0)
                {
                    // Copies CategoryID as well as ConfigurationID, so callers can link each
                    // subcategory to its category without another query.
                    printerConfigurationList.AddRange(printerConfigurationListS.Select(slist => new ValsaVex.Maintenance.Entity.DocketPrinterSubCategoryConfiguration
                    {
                        ID = slist.ID,
                        CategoryID = slist.CategoryID,
                        ConfigurationID = slist.ConfigurationID,
                        SubCategoryName = slist.SubCategoryName,
                        CreatedDate = slist.CreatedDate,
                        LastUpdated = slist.LastUpdated
                    }));
                    return printerConfigurationList;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// UTC variant of the subcategory reader, filtering through isModifieddateGreaterUTC. With
        /// a null cutoff every row is returned, and an empty result is reported as null.
        /// </summary>
        public IList<ValsaVex.Maintenance.Entity.DocketPrinterSubCategoryConfiguration> GetDocketPrintSubCategoryConfigurationModifiedDateUTC(DateTimeOffset? modifieddateutc)
        {
            var ClientContext = this.ClientContext;
            IEnumerable<ValsaVex.Maintenance.Data.DocketPrinterSubCategoryConfiguration> printerConfiguration = null;
            List<ValsaVex.Maintenance.Entity.DocketPrinterSubCategoryConfiguration> printerConfigurationList = new List<ValsaVex.Maintenance.Entity.DocketPrinterSubCategoryConfiguration>();
            bool isModifieddateFtech = modifieddateutc.HasValue;
            using (CreateNoLockTransaction())
            {
                if (isModifieddateFtech)
                    printerConfiguration = ClientContext.DocketPrinterSubCategoryConfiguration.Where(ValsaVex.Maintenance.Data.DocketPrinterSubCategoryConfigurationPredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
                else
                    printerConfiguration = ClientContext.DocketPrinterSubCategoryConfiguration;
                var printerConfigurationListS = printerConfiguration.ToList();
                if (printerConfigurationListS != null && printerConfigurationListS.Count > 0)
                {
                    printerConfigurationList.AddRange(printerConfigurationListS.Select(slist => new ValsaVex.Maintenance.Entity.DocketPrinterSubCategoryConfiguration
                    {
                        ID = slist.ID,
                        CategoryID = slist.CategoryID,
                        ConfigurationID = slist.ConfigurationID,
                        SubCategoryName = slist.SubCategoryName,
                        CreatedDate = slist.CreatedDate,
                        LastUpdated = slist.LastUpdated
                    }));
                    return printerConfigurationList;
                }
                else
                    return null;
            }
        }

        #region Barcode Category Allocation
        /// <summary>
        /// Unlike the docket printer readers, this returns the ProductBarcodeAllocation rows as the
        /// query produced them, with no copy into another type. An empty match yields an empty
        /// list, not null.
        /// </summary>
        public IList<ProductBarcodeAllocation> GetBarcodeCategoryAllocationModifiedDate(DateTime? modifieddate)
        {
            var ClientContext = this.ClientContext;
            IEnumerable<ProductBarcodeAllocation> folder = null;
            bool isModifieddateFtech = modifieddate.HasValue;
            using (CreateNoLockTransaction())
            {
                if (isModifieddateFtech)
                    folder = ClientContext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.isLastModifiedDateGreate(modifieddate.Value));
                else
                    folder = ClientContext.ProductBarcodeAllocation;
                // The list is built before the transaction scope is disposed, so the deferred
                // query executes inside it.
                return folder.ToList();
            }
        }

        /// <summary>
        /// UTC twin of the reader above. The DateTimeOffset cutoff goes through
        /// isModifieddateGreaterUTC, and a null cutoff reads every allocation.
        /// </summary>
        public IList<ProductBarcodeAllocation> GetBarcodeCategoryAllocationModifiedDateUTC(DateTimeOffset? modifieddateutc)
        {
            var ClientContext = this.ClientContext;
            IEnumerable<ProductBarcodeAllocation> folder = null;
            bool isModifieddateFtech = modifieddateutc.HasValue;
            using (CreateNoLockTransaction())
            {
                if (isModifieddateFtech)
                    folder = ClientContext.ProductBarcodeAllocation.Where(ProductBarcodeAllocationPredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
                else
                    folder = ClientContext.ProductBarcodeAllocation;
                return folder.ToList();
            }
        }
        #endregion
        #endregion

        #region Update Combo Properties
        /// <summary>
        /// Touches every allocation tied to the given combo, selected through isComboParentCode
        /// with the combo's ComboId. LastUpdated gets local time and ModifiedDateUTC gets UTC time,
        /// so incremental readers of either clock pick the rows up again.
        /// </summary>
        private void UpdateComboAllocationItemLastupdated(ProductPropertyCombo combosingleItem)
        {
            var ClientContext = this.ClientContext;
            List<ProductComboAllocation> comboCaItemsList = ClientContext.ProductComboAllocation.Where(ProductComboAllocationPredicate.isComboParentCode(combosingleItem.ComboId)).ToList();
            // When no allocation belongs to the combo, nothing is changed and SubmitChanges is not
            // called.
            if (comboCaItemsList != null && comboCaItemsList.Count > 0)
            {
                foreach (ProductComboAllocation singleCaItem in comboCaItemsList)
                {
                    singleCaItem.LastUpdated = System.DateTime.Now;
                    singleCaItem.ModifiedDateUTC = System.DateTime.UtcNow;
                }
                // A single submit writes all the timestamp changes made in the loop.
                ClientContext.SubmitChanges();
            }
        }
        #endregion

        #region Combo POS Add

        /// <summary>
        /// For each attachment, this inserts the combo, logs it, inserts and logs each allocation,
        /// then generates a combo barcode and writes it onto the combo and those allocations. Only
        /// combos that received a barcode are read back into the result; if none did, it returns
        /// null.
        /// </summary>
        public IList<ProductComboAttachment> AddProductComboAttachments(List<ProductComboAttachment> productAttachments)
        {
            var ClientContext = this.ClientContext;
            var comboItems = productAttachments;
            List<ProductComboAllocation> ItemIds = new List<ProductComboAllocation>();
            // UpdateItemIds holds just the allocations inserted for the current attachment, so the
            // barcode step rewrites only those. ItemIds collects every allocation across all
            // attachments.
            List<ProductComboAllocation> UpdateItemIds = new List<ProductComboAllocation>();
            List<ProductPropertyCombo> comboUpdateItems = new List<ProductPropertyCombo>();
            foreach (var comboItemIdx in comboItems)
            {
                var productComboItemTemp = comboItemIdx.Combo;
                var productComboCAItemsTemp = comboItemIdx.ComboItems;
                // CreatedDate falls back to local now when the input lacks one, while a missing
                // LastUpdated stays null. ModifiedDateUTC is always stamped with the current UTC
                // time.
                var productComboObject = new ValsaVex.Maintenance.Data.ProductPropertyCombo
                {
                    ProductParentBarcode = productComboItemTemp.ProductParentBarcode,
                    ComboProductBarcode = productComboItemTemp.ComboProductBarcode,
                    ProductComboCategoryList = productComboItemTemp.ProductComboCategoryList,
                    RetailPrice = productComboItemTemp.RetailPrice,
                    CreatedDate = productComboItemTemp.CreatedDate.HasValue ? productComboItemTemp.CreatedDate.Value : System.DateTime.Now,
                    LastUpdated = productComboItemTemp.LastUpdated.HasValue ? productComboItemTemp.LastUpdated.Value : (DateTime?)null,
                    ModifiedDateUTC = System.DateTime.UtcNow,
                    ParentSegmentCode = productComboItemTemp.ParentSegmentCode,
                    TaxAmount = productComboItemTemp.TaxAmount
                };
                ClientContext.ProductPropertyCombo.InsertOnSubmit(productComboObject);
                // The combo is submitted on its own before its allocations, so that its ComboId is
                // available to use as their ComboParentCode.
                ClientContext.SubmitChanges();

                // Blank screenname and branchcode become empty strings, and a blank username
                // becomes "api". A log row is written only when LogEntryAction returns one.
                LogFile logFile = LogActivityExtension.LogEntryAction(LogAction.AddProductProperty,
                                                 !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                 productComboObject.ProductComboLogDetails(),
                                                  GlobalEnumerationSettings.GlobalReasonType.Add,
                                                 !string.IsNullOrWhiteSpace(username) ? username : "api",
                                                  !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                  "");
                if (logFile != null)
                {
                    ClientContext.LogFiles.InsertOnSubmit(logFile);
                    ClientContext.SubmitChanges();
                }

                // Allocations are inserted only when the submitted combo has a positive ComboId;
                // otherwise the attachment adds just the combo row and its log entry.
                if ((productComboObject != null) && (productComboObject.ComboId > 0))
                {
                    foreach (ProductComboAllocation productComboAItems in productComboCAItemsTemp)
                    {
                        // ParentBarCode is taken from the saved combo, not from the incoming
                        // allocation, so every allocation shares its parent's barcode.
                        // ComboShortName and ComboCategoryName are trimmed and must not be null.
                        var productComboAllocationDetails = new ValsaVex.Maintenance.Data.ProductComboAllocation
                        {
                            ComboParentCode = productComboObject.ComboId,
                            ParentBarCode = productComboObject.ProductParentBarcode,
                            ComboProductBarCode = productComboAItems.ComboProductBarCode,
                            ComboShortName = productComboAItems.ComboShortName.Trim(),
                            ComboCategoryName = productComboAItems.ComboCategoryName.Trim(),
                            CreatedDate = productComboAItems.CreatedDate.HasValue ? productComboAItems.CreatedDate.GetValueOrDefault() : System.DateTime.Now,
                            LastUpdated = productComboAItems.LastUpdated.HasValue ? productComboAItems.LastUpdated.GetValueOrDefault() : System.DateTime.Now,
                            ModifiedDateUTC = System.DateTime.UtcNow,
                            ParentSegmentCode = productComboAItems.ParentSegmentCode
                        };

                        ClientContext.ProductComboAllocation.InsertOnSubmit(productComboAllocationDetails);
                        // Each allocation is submitted individually, right before its own log
                        // entry is created from its saved state.
                        ClientContext.SubmitChanges();

                        LogFile logFile2 = LogActivityExtension.LogEntryAction(LogAction.AddProductComboAllocation,
                                                 !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                 productComboAllocationDetails.ProductComboAllocationLogDetails(),
                                                  GlobalEnumerationSettings.GlobalReasonType.Add,
                                                 !string.IsNullOrWhiteSpace(username) ? username : "api",
                                                  !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                  "");
                        if (logFile2 != null)
                        {
                            ClientContext.LogFiles.InsertOnSubmit(logFile2);
                            ClientContext.SubmitChanges();
                        }

                        ItemIds.Add(productComboAllocationDetails);
                        UpdateItemIds.Add(productComboAllocationDetails);
                    }

                    // The code is generated after this attachment's combo and allocations have
                    // been saved, so the maximum ComboId and ComboCode read inside the generator
                    // include the rows just inserted.
                    string distributedCombocode = generateBarCodeForParentComboItem(productComboObject.ProductParentBarcode);
                    if (!string.IsNullOrWhiteSpace(distributedCombocode))
                    {
                        // The combo is fetched again by ComboId. SingleOrDefault returns null when
                        // no row matches and throws when more than one does.
                        ValsaVex.Maintenance.Data.ProductPropertyCombo updateComboProductExists =
                              ClientContext.ProductPropertyCombo.Where(o => o.ComboId == productComboObject.ComboId)
                              .SingleOrDefault();
                        if (updateComboProductExists != null)
                        {
                            updateComboProductExists.ComboProductBarcode = distributedCombocode;
                            updateComboProductExists.ModifiedDateUTC = System.DateTime.UtcNow;
                            ClientContext.SubmitChanges();
                            // Only combos recorded here appear in the returned list, so an
                            // attachment whose generated code is blank is left out of the result.
                            comboUpdateItems.Add(updateComboProductExists);
                        }
                        if (UpdateItemIds.Any())
                        {
                            foreach (ProductComboAllocation caitemidx in UpdateItemIds)
                            {
                                // Each allocation just inserted is looked up again by its
                                // ComboCode, and its ComboProductBarCode is overwritten with the
                                // new combo barcode.
                                var updateComboProductItemIds = ClientContext.ProductComboAllocation.Where(k => k.ComboCode == caitemidx.ComboCode).SingleOrDefault();
                                if (updateComboProductItemIds != null)
                                {
                                    updateComboProductItemIds.ComboProductBarCode = distributedCombocode;
                                    updateComboProductItemIds.ModifiedDateUTC = System.DateTime.UtcNow;
                                    ClientContext.SubmitChanges();
                                }
                            }
                            // The list is declared outside the attachment loop. Clearing it here
                            // keeps the next attachment's barcode from being written onto this
                            // attachment's allocations.
                            UpdateItemIds.Clear();
                        }
                    }
                }
            }
            List<ProductComboAttachment> returnAttachement = new List<ProductComboAttachment>();
            // The result is rebuilt from the updated combo rows rather than from the input, so
            // callers see the database keys and the generated barcodes.
            foreach (ValsaVex.Maintenance.Data.ProductPropertyCombo comboSingleItem in comboUpdateItems)
            {
                var vsingleItem = comboSingleItem;
                ProductComboAttachment tempComboAttahment = new ProductComboAttachment();
                // A fresh ProductPropertyCombo is built for the result, copying the stored values
                // and dropping ModifiedDateUTC.
                var comboItem = new ValsaVex.Maintenance.Data.ProductPropertyCombo
                {
                    ComboId = vsingleItem.ComboId,
                    ProductParentBarcode = vsingleItem.ProductParentBarcode,
                    ComboProductBarcode = vsingleItem.ComboProductBarcode,
                    ProductComboCategoryList = vsingleItem.ProductComboCategoryList,
                    ParentSegmentCode = vsingleItem.ParentSegmentCode,
                    RetailPrice = vsingleItem.RetailPrice,
                    CreatedDate = vsingleItem.CreatedDate.HasValue ? vsingleItem.CreatedDate.Value : (DateTime?)null,
                    LastUpdated = vsingleItem.LastUpdated.HasValue ? vsingleItem.LastUpdated.Value : (DateTime?)null,
                    TaxAmount = vsingleItem.TaxAmount,
                };
                tempComboAttahment.Combo = comboItem;

                tempComboAttahment.ComboItems = new List<ProductComboAllocation>();
                // Allocations are matched on both the parent ComboId and the combo's current
                // barcode. Only allocations whose barcode was rewritten above therefore appear
                // under the combo.
                foreach (ProductComboAllocation comboAllocation in ClientContext.ProductComboAllocation.Where(i => i.ComboParentCode == vsingleItem.ComboId).Where(i => i.ComboProductBarCode == vsingleItem.ComboProductBarcode).ToList())
                {
                    tempComboAttahment.ComboItems.Add(new ProductComboAllocation
                    {
                        ComboCode = comboAllocation.ComboCode,
                        ComboCategoryName = comboAllocation.ComboCategoryName,
                        ComboParentCode = comboAllocation.ComboParentCode,
                        ComboProductBarCode = comboAllocation.ComboProductBarCode,
                        ParentBarCode = comboAllocation.ParentBarCode,
                        ComboShortName = comboAllocation.ComboShortName,
                        CreatedDate = comboAllocation.CreatedDate.HasValue ? comboAllocation.CreatedDate.Value : System.DateTime.Now,
                        LastUpdated = comboAllocation.LastUpdated.HasValue ? comboAllocation.LastUpdated.Value : (DateTime?)null,
                        ParentSegmentCode = comboAllocation.ParentSegmentCode,
                    });
                }
                returnAttachement.Add(tempComboAttahment);
            }

            // returnAttachement is never null at this point, so the Count test alone turns an
            // empty result into null.
            if ((returnAttachement != null) && (returnAttachement.Count > 0))
            {
                return returnAttachement;
            }
            return null;
        }
        #endregion

        #region GenerateBarCode
        /// <summary>
        /// Builds the combo code by joining a prefix of the parent barcode with the highest ComboId
        /// and the highest ComboCode, in that order. A parent barcode longer than four characters
        /// contributes its first three; one of four or fewer is used whole. Example: "ABCDE12" with
        /// maxima 57 and 210 gives "ABC57210", and "ABCD" with the same maxima gives "ABCD57210".
        /// parentBarCode must not be null, because its Length is read directly.
        /// </summary>
        public string generateBarCodeForParentComboItem(string parentBarCode)
        {
            var ClientContext = this.ClientContext;
            bool temppropperty1 = parentBarCode.Length > 4;
            string distrinctCombobarcode = String.Empty;
            distrinctCombobarcode = temppropperty1 == true ? parentBarCode.Substring(0, 3) : parentBarCode;
            // Each maximum is queried twice, once for the positive test and once for the value.
            // Any result that is not positive is replaced by 0.
            var combolastbarcode = ClientContext.ProductPropertyCombo.Max(i => i.ComboId) > 0 ? ClientContext.ProductPropertyCombo.Max(i => i.ComboId) : 0;
            var combocallocationlastbarcode = ClientContext.ProductComboAllocation.Max(l => l.ComboCode) > 0 ? ClientContext.ProductComboAllocation.Max(l => l.ComboCode) : 0;
            // The two numbers are joined as text with no separator, so different maxima can
            // produce the same code: 5 and 7210 give the same digits as 57 and 210.
            distrinctCombobarcode = distrinctCombobarcode + string.Format("{0}{1}", combolastbarcode, combocallocationlastbarcode);
            return distrinctCombobarcode;
        }

        #endregion

        #region Get Salesrep by name
        /// <summary>
        /// Delegates the search to a new BranchList and returns its branches, or null when the
        /// search finds none.
        /// </summary>
        public IList<Branch> GetSalesrepByName(string salesrepname)
        {
            var ClientContext = this.ClientContext;
            var branchList = new BranchList();
            IList<Branch> branchdbList = branchList.GetSalesRepbyName(salesrepname);
            if (branchdbList.Count > 0)
            {
                return branchdbList;
            }
            else
                return null;
        }
        #endregion
    }
}
