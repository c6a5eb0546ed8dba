/*
 * Decides whether one named data-sync area has any rows to send to a given device. The method
 * first reads the last sync monitor record for the area and device. A record with Code above zero
 * supplies a LastSyncDateUTC cutoff for a change query; otherwise the same query runs with null.
 * The area string is matched against member names of DataSyncOperationFlagCollection, and each
 * name maps to one query method on this manager or on a CustomerDataManager. The result is true
 * only when that query returns a non-null list with at least one item; an unmatched area yields
 * false.
 */
using System;
using ValsaVex.Data;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Maintenance.Data;
using ValsaVex.Inventory.Data;
using System.Web.UI;
using System.Security.Cryptography;
using ValsaVex.Tool;
using ValsaVex.Tool.Helper;
using ValsaVex.Maintenance.Entity;
using System.Data.SqlClient;
using System.IO.Compression;
using Ionic.Zip;
using QRCoder;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Transactions;
using ValsaVex.Publicmodels;
using ValsaVex.Inventory;
using System.Xml.Serialization;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.CardFile.Data;
using ValsaVex.CardFile;
using Microsoft.Win32;


using System.Data.Linq;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        #region Some Datasync Function

        /// <summary>
        /// Returns true when the query tied to datasyncArea has rows. For example, if area
        /// "ProductCatalogueSync" has a monitor record with Code 3, its LastSyncDateUTC is
        /// converted and passed to GetProductCatalogueListUTC, and an empty result gives false. If
        /// no record exists, the same query runs with null, and five returned items give true. Only
        /// the first matching branch runs, so at most one query is issued per call.
        /// </summary>
        private bool ObtainAreaNeedToSyncFlagByAeaAndDeviceNumber(string datasyncArea, string devicenumber)
        {
            // The device number is used only in this lookup, so two devices asking about the same
            // area can take different paths. The lookup runs before the area is matched, so it
            // happens even for area names that match no branch.
            var lastDataSync = this.LastExecuteDataSyncMonitor((datasyncArea), devicenumber);
            // Both conditions are needed. A null record, or a record with Code zero or below,
            // sends every branch down the null-argument path, and the null check also keeps
            // LastSyncDateUTC from being read on a missing record. A record with Code 1 or more
            // enables the dated path.
            bool needdataSync = (lastDataSync != null && lastDataSync.Code > 0);
            // string.Equals(string) compares ordinally and is case-sensitive, so the caller must
            // pass the enum member name exactly as declared; "productggrouplist" falls through to
            // false. A null datasyncArea throws a NullReferenceException here, after the monitor
            // lookup has already run.
            if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection), DataSyncOperationFlagCollection.ProductgGroupList)))
            {
                // In the dated path, the cutoff comes from the monitor record. In the other path,
                // null is passed to the same query method, and both paths use the same non-empty
                // test.
                if (needdataSync)
                {
                    // Every dated branch converts LastSyncDateUTC through
                    // DateTimeDayOfMonthHelper.DateTimeOffsetHelper before querying, so each query
                    // method receives the converted offset and never the raw monitor value.
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productGroupItems = GetCatalogueGroupListUTC(lastsyncDateOffset);
                    // The null test comes before Count, so a query that returns null counts as
                    // nothing to sync instead of throwing. A list with Count 0 gives the same
                    // false result.
                    if (productGroupItems != null && productGroupItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    // With no usable prior sync, the query gets null rather than a date. The
                    // answer then depends only on whether that call returns any items.
                    var productGroupItems = GetCatalogueGroupListUTC(null);
                    if (productGroupItems != null && productGroupItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection), DataSyncOperationFlagCollection.ProductCatalogueSync)))
            {
                // Catalogue branch: the same pattern as the group list, but the rows come from
                // GetProductCatalogueListUTC. With Code 2 and three rows returned, the result is
                // true.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productCatalogueItems = GetProductCatalogueListUTC(lastsyncDateOffset);
                    if (productCatalogueItems != null && productCatalogueItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var productCatalogueItems = GetProductCatalogueListUTC(null);
                    if (productCatalogueItems != null && productCatalogueItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                      DataSyncOperationFlagCollection.ProductCategoryZeroLatest)))
            {
                // Category-zero branch: GetCategoryZeroLastmodifiedUTC is called with the
                // converted cutoff when a prior sync is recorded, and with null otherwise.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productCat0Items = GetCategoryZeroLastmodifiedUTC(lastsyncDateOffset);
                    if (productCat0Items != null && productCat0Items.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var productCat0Items = GetCategoryZeroLastmodifiedUTC(null);
                    if (productCat0Items != null && productCat0Items.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.SupplierLatest)))
            {
                // Supplier rows come from a new CardFile.CustomerDataManager built for this call,
                // not from this instance. The dated and null paths both use that one object, and
                // it is not kept after the method returns.
                var cardDataManager = new CardFile.CustomerDataManager();
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    // The supplier query gets the same converted offset as the queries on this
                    // manager, so the cutoff logic matches across both managers.
                    var supplierItems = cardDataManager.GetSupplierLastmodifiedUTC(lastsyncDateOffset);
                    if (supplierItems != null && supplierItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var supplierItems = cardDataManager.GetSupplierLastmodifiedUTC(null);
                    if (supplierItems != null && supplierItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                      DataSyncOperationFlagCollection.CustomerList)))
            {
                // The customer branch also builds its own CustomerDataManager. It calls
                // GetCustomerListByLastModifiedUTC and returns true only when that list has items.
                var cardDataManager = new CardFile.CustomerDataManager();
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var customerItems = cardDataManager.GetCustomerListByLastModifiedUTC(lastsyncDateOffset);
                    if (customerItems != null && customerItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var customerItems = cardDataManager.GetCustomerListByLastModifiedUTC(null);
                    if (customerItems != null && customerItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection), DataSyncOperationFlagCollection.ResourceHeaderSync)))
            {
                // Resource-header branch: both paths call GetResourceHeadermodifiedUTC, and a
                // non-null list with Count of 1 or more means the device must sync.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productCat0Items = GetResourceHeadermodifiedUTC(lastsyncDateOffset);
                    if (productCat0Items != null && productCat0Items.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var resourceCollection = GetResourceHeadermodifiedUTC(null);
                    if (resourceCollection != null && resourceCollection.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ComboProductSync)))
            {
                // Combo branch: GetComboProductCompositeListbyModifiedDateUTC decides the result.
                // A null list or an empty list both give false.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var comboAttachmentItems = GetComboProductCompositeListbyModifiedDateUTC(lastsyncDateOffset);
                    if (comboAttachmentItems != null && comboAttachmentItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var comboAttachmentItems = GetComboProductCompositeListbyModifiedDateUTC(null);
                    if (comboAttachmentItems != null && comboAttachmentItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ResourceItemListSync)))
            {
                // Resource item branch: the same two-path test, here applied to
                // GetResourceItemListmodifiedUTC.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var resourceItems = GetResourceItemListmodifiedUTC(lastsyncDateOffset);
                    if (resourceItems != null && resourceItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var resourceItems = GetResourceItemListmodifiedUTC(null);
                    if (resourceItems != null && resourceItems.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }

            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ProductPropertyListSync)))
            {
                // Product property branch: GetProductPropertyListItemsmodifiedUTC is queried with
                // the offset when Code is above zero, and with null otherwise.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productPropertyCollections = GetProductPropertyListItemsmodifiedUTC(lastsyncDateOffset);
                    if (productPropertyCollections != null && productPropertyCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var productPropertyCollections = GetProductPropertyListItemsmodifiedUTC(null);
                    if (productPropertyCollections != null && productPropertyCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ProductBarcodeAllocationSync)))
            {
                // Barcode allocation branch: a non-empty result from
                // GetBarcodeCategoryAllocationModifiedDateUTC is the only case that returns true.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var breakableCollections = GetBarcodeCategoryAllocationModifiedDateUTC(lastsyncDateOffset);
                    if (breakableCollections != null && breakableCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var breakableCollections = GetBarcodeCategoryAllocationModifiedDateUTC(null);
                    if (breakableCollections != null && breakableCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                      DataSyncOperationFlagCollection.PaymentTypeListSync)))
            {
                // Payment type branch: for example, a monitor record with Code 0 takes the null
                // path, and an empty payment type list then gives false.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var paymentTypeCollections = GetPaymentTypeListByModifiedDateUTC(lastsyncDateOffset);
                    if (paymentTypeCollections != null && paymentTypeCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var paymentTypeCollections = GetPaymentTypeListByModifiedDateUTC(null);
                    if (paymentTypeCollections != null && paymentTypeCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ProductPropertyCatAllocationSync)))
            {
                // Property-category allocation branch: GetProductPropertyCategoryListUTC drives
                // the answer, using the same cutoff rule as every other branch.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productPropertyCategoryCollections = GetProductPropertyCategoryListUTC(lastsyncDateOffset);
                    if (productPropertyCategoryCollections != null && productPropertyCategoryCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var productPropertyCategoryCollections = GetProductPropertyCategoryListUTC(null);
                    if (productPropertyCategoryCollections != null && productPropertyCategoryCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ProductItemSync)))
            {
                // Product item branch: GetProductItemCollectionByModifiedDateDataSyncUTC is called
                // once, with either the converted offset or null.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productItemCollections = GetProductItemCollectionByModifiedDateDataSyncUTC(lastsyncDateOffset);
                    if (productItemCollections != null && productItemCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var productItemCollections = GetProductItemCollectionByModifiedDateDataSyncUTC(null);
                    if (productItemCollections != null && productItemCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ProductItemGroupItemSync)))
            {
                // Extra group item branch: its rows come from
                // GetProductItemExtraGroupItemCollectionByModifiedDateDataSyncUTC. This is a
                // different query from the product item group branch that follows.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productItemGroupIncludeCollections = GetProductItemExtraGroupItemCollectionByModifiedDateDataSyncUTC(lastsyncDateOffset);
                    if (productItemGroupIncludeCollections != null && productItemGroupIncludeCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var productItemGroupIncludeCollections = GetProductItemExtraGroupItemCollectionByModifiedDateDataSyncUTC(null);
                    if (productItemGroupIncludeCollections != null && productItemGroupIncludeCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ProductItemGroupSync)))
            {
                // Product item group branch:
                // GetProductItemGroupCollectionByModifiedDateDataSyncUTC decides the result, using
                // the same null and Count checks.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productItemGroupCollections = GetProductItemGroupCollectionByModifiedDateDataSyncUTC(lastsyncDateOffset);
                    if (productItemGroupCollections != null && productItemGroupCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var productItemGroupCollections = GetProductItemGroupCollectionByModifiedDateDataSyncUTC(null);
                    if (productItemGroupCollections != null && productItemGroupCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.ProductItemStandardSync)))
            {
                // Standard item branch: unlike its neighbours, the query method name lacks the UTC
                // suffix. It still receives the same converted offset, or null.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var productItemStandarCollections = GetProductStandarItemCollectionByModifiedDateDataSync(lastsyncDateOffset);
                    if (productItemStandarCollections != null && productItemStandarCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var productItemStandarCollections = GetProductStandarItemCollectionByModifiedDateDataSync(null);
                    if (productItemStandarCollections != null && productItemStandarCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.PrintConfigurationSync)))
            {
                // Print configuration branch: GetDocketPrintConfigurationModifiedDateUTC returning
                // one or more items makes this area due for sync.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var printconfigCollections = GetDocketPrintConfigurationModifiedDateUTC(lastsyncDateOffset);
                    if (printconfigCollections != null && printconfigCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var printconfigCollections = GetDocketPrintConfigurationModifiedDateUTC(null);
                    if (printconfigCollections != null && printconfigCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.PrintCategorySync)))
            {
                // Print category branch: the same test is applied to
                // GetDocketPrintCategoryConfigurationModifiedDateUTC.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var printCategoryCollections = GetDocketPrintCategoryConfigurationModifiedDateUTC(lastsyncDateOffset);
                    if (printCategoryCollections != null && printCategoryCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var printCategoryCollections = GetDocketPrintCategoryConfigurationModifiedDateUTC(null);
                    if (printCategoryCollections != null && printCategoryCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.PrintSubCategorySync)))
            {
                // Print sub-category branch: GetDocketPrintSubCategoryConfigurationModifiedDateUTC
                // is checked with the same two-path rule.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var printSubCategoryCollectionss = GetDocketPrintSubCategoryConfigurationModifiedDateUTC(lastsyncDateOffset);
                    if (printSubCategoryCollectionss != null && printSubCategoryCollectionss.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var printSubCategoryCollectionss = GetDocketPrintSubCategoryConfigurationModifiedDateUTC(null);
                    if (printSubCategoryCollectionss != null && printSubCategoryCollectionss.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (datasyncArea.Equals(Enum.GetName(typeof(ValsaVex.Tool.GlobalEnumeration.DataSyncOperationFlagCollection),
                                     DataSyncOperationFlagCollection.BranchListSync)))
            {
                // Branch list branch: GetBranchListModifiedUTC is the last area tested. An area
                // name added to the enum but given no branch here ends at the final return.
                if (needdataSync)
                {
                    var lastsyncDateOffset = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(lastDataSync.LastSyncDateUTC);
                    var branchCollections = GetBranchListModifiedUTC(lastsyncDateOffset);
                    if (branchCollections != null && branchCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    var branchCollections = GetBranchListModifiedUTC(null);
                    if (branchCollections != null && branchCollections.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            // This is reached only when datasyncArea matches none of the twenty names above. Such
            // areas report no sync needed without running any query, whatever the monitor record
            // held.
            return false;
        }
        #endregion
    }
}
