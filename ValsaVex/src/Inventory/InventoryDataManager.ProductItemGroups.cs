using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Transactions;

namespace ValsaVex.Inventory {

    public partial class InventoryDataManager : DataManager {

        public IList<CatalogueStockList> StockByName(string productname, string branchname) {
            CpContext context = ClientContext;
            // Lets the following stock read see rows that other transactions have not committed,
            // so counts can include changes still in flight.
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            // Blank barcodes are excluded and branch names are compared trimmed on both sides. The
            // product name is matched as a substring, so an empty name matches every product type.
            var listofallstocks = (from Stocks in context.Stocks
                                   where Stocks.AccBarcode != null && Stocks.AccBarcode != string.Empty
                                   where Stocks.SalesRep.Trim() == branchname.Trim()
                                   where Stocks.AccType.Contains(productname)
                                   select Stocks).ToList();
            // Grouping runs in memory over the list above, but both counts match rows by barcode
            // alone, not by the full group key. Groups that share a barcode but differ in price,
            // GST or supplier therefore report the same totals.
            var totalStockCount = (from Stocks in listofallstocks
                                   group Stocks by new { Stocks.AccType, Stocks.AccBarcode, Stocks.GST, Stocks.PriceCost, Stocks.PriceRrp, Stocks.SupplierId, Stocks.SupProdCode, Stocks.SalesRep } into stokcountgroup
                                   select new CatalogueStockList
                                   {
                                       ProductName = stokcountgroup.Key.AccType,
                                       Barcode = stokcountgroup.Key.AccBarcode,
                                       Location = stokcountgroup.Key.SalesRep,
                                       ProductCode = stokcountgroup.Key.SupProdCode,
                                       SupplierName = stokcountgroup.Key.SupplierId,
                                       Gst = stokcountgroup.Key.GST,
                                       SalePrice = stokcountgroup.Key.PriceCost,
                                       PurchasePrice = stokcountgroup.Key.PriceRrp,
                                       TotalStockCount = listofallstocks.Where(i => i.AccBarcode == stokcountgroup.Key.AccBarcode).Where(i => i.ReservationNumber == null || i.ReservationNumber == string.Empty).Where(i => i.SalesRep.Trim() == branchname.Trim()).Count(),
                                       ReservedQuantity = listofallstocks.Where(i => i.AccBarcode == stokcountgroup.Key.AccBarcode).Where(i => i.SalesRep.Trim() == branchname.Trim()).Where(i => i.ReservationNumber != null && i.ReservationNumber != string.Empty).Count()
                                   }).OrderBy(m => m.ProductName).ToList();
            // The list is ordered by product name and is empty when no stock matches.
            return totalStockCount;
        }


        #region--Group Allocation--

        /// <summary>
        /// This method is use to check whether any Group Allocated Products
        /// Having the given Group Name exist,
        /// to check a Newly Create Item Group Available or Not...
        /// </summary>
        /// <returns></returns>
        public bool GetProductItemGroupItemByGroupName(string groupname) {
            CpContext context = ClientContext;
            using (TransactionScope scope = DataManager.CreateNoLockTransaction()) {
                bool failed = false;
                try {
                    // This is true when at least one include row matches the group name.
                    return (context.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.IsGroupNameExists(groupname)).Count() > 0) ? true : false;
                } catch (Exception) {
                    scope.Dispose();
                    failed = true;
                } finally {
                    if (!failed) {
                        scope.Complete();
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// This method is use to Retrieve Already Exits Group list allocated to Multiple Products
        /// From Product Item Master Globally based on Name of The Group..
        /// Input Parameter is Group name .
        /// Out Put Will be a List of "Product Item Group Information".
        /// </summary>
        public List<ProductExtraGroupItemInformation> GetProductItemGroupListAllocatedItemsByGroupName(string groupname) {
            CpContext context = ClientContext;
            using (TransactionScope scope = DataManager.CreateNoLockTransaction()) {
                bool failed = false;
                try {
                    // Only the requested name is trimmed. Stored group names are matched as
                    // stored, while the returned GroupName is trimmed.
                    string GroupNameRequest = groupname.Trim();
                    // This is an inner join, so include rows whose barcode has no ProductItem are
                    // left out of the result.
                    List<ProductExtraGroupItemInformation> ProductGroupItemInformationList = (from i in context.ProductItemGroupInclude
                                                                                              join a in context.ProductItem
                                                                                              on i.ProductItemBarCode equals a.ItemBarcode
                                                                                              where (i.GroupName == GroupNameRequest)
                                                                                              select new ProductExtraGroupItemInformation {
                                                                                                  GroupCode = i.GroupID,
                                                                                                  ItemCode = a.Code,
                                                                                                  GroupName = i.GroupName.Trim(),
                                                                                                  ItemBarcode = a.ItemBarcode,
                                                                                                  ItemDescription = a.ItemDescription,
                                                                                                  Itemname = a.ItemName,
                                                                                                  ItemSalePrice = a.ItemSalePrice,
                                                                                                  GST = a.ItemGST,
                                                                                                  ImageAvailable = a.ItemImageAvailable
                                                                                              }).ToList();

                    // An empty result returns null rather than an empty list, so callers must
                    // check for null.
                    if ((ProductGroupItemInformationList != null) && (ProductGroupItemInformationList.Count > 0)) {
                        return ProductGroupItemInformationList;
                    }

                } catch (Exception) {
                    scope.Dispose();
                    failed = true;
                } finally {
                    if (!failed) {
                        scope.Complete();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// This method is use to Fetch the list of Product Item Group entries
        /// from ProductItemGroupInclude Table Having the given Group Name..
        /// Returns null when none exist.
        /// </summary>
        /// <returns></returns>
        public List<ProductItemGroupInclude> GetProductItemGroupItemByGroupNameList(string groupname) {
            CpContext context = ClientContext;
            using (TransactionScope scope = DataManager.CreateNoLockTransaction()) {
                bool failed = false;
                try {
                    Table<ProductItemGroupInclude> ProductGroupItemList = context.ProductItemGroupInclude;
                    List<ProductItemGroupInclude> ProductGroupItems = ProductGroupItemList.Where(ProductItemGroupIncludePredicate.IsGroupNameExists(groupname)).ToList();
                    // As above, no matching entries gives null, not an empty list.
                    if ((ProductGroupItems != null) && (ProductGroupItems.Count > 0)) {
                        return ProductGroupItems;
                    }

                } catch (Exception) {
                    scope.Dispose();
                    failed = true;
                } finally {
                    if (!failed) {
                        scope.Complete();
                    }
                }
                return null;

            }
        }

        /// <summary>
        /// This method is use to Validate ProductItem List By ProductItemBarCode and GroupCode
        /// before insert...
        /// Input Parameter is ProductItemBarCode and GroupCode.
        /// to be Validated upon ProductItemGroupInclude Table..
        /// if Count Matches it Will Return True, Else False.
        /// </summary>
        /// <returns></returns>
        public bool ValidateProductItemListByBarCodeandGroupCode(List<ProductItemGroupInclude> ProductGroupBarCodeList, int groupCode) {
            CpContext context = ClientContext;
            List<string> ProductGroupBarCode = ProductGroupBarCodeList.Select(p => p.ProductItemBarCode).ToList();

            List<ProductItemGroupInclude> GroupIncludeList = context.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.IsBarCodeListExists(ProductGroupBarCode)).Where(ProductItemGroupIncludePredicate.IsGoupCodeEquals(groupCode)).ToList();
            // An empty barcode list finds no rows and returns false.
            if ((GroupIncludeList != null) && (GroupIncludeList.Count > 0)) {
                // True only when the number of rows found for the group equals the number of
                // barcodes given. For example, three barcodes that are all present in the group
                // give 3 == 3, which is true. If one is missing, 2 != 3, which is false. A
                // duplicate barcode in the input, or a barcode stored twice for the group, changes
                // one side of the count.
                if (ProductGroupBarCode.Count == GroupIncludeList.Count) {
                    return true;
                } else {
                    return false;
                }
            } else {
                return false;
            }

        }

        /// <summary>
        /// This method is use to Update Sort Order of Already Existed 
        /// Item Group Allocated to Products in Table ProductItemGroupInclude..
        /// Returns the updated entries, or null when none were found.
        /// </summary>
        /// <returns></returns>
        public List<ProductItemGroupInclude> UpdateProductItemGroupAllocationEntrys(List<ProductItemGroupInclude> ProductGroupItemList) {
            CpContext context = ClientContext;
            // This uses a plain TransactionScope rather than the no-lock scope used by the read
            // methods, because rows are written here.
            using (TransactionScope scope = new TransactionScope()) {
                bool failed = false;
                try {
                    List<ProductItemGroupInclude> NewProductGroupItemList = ProductGroupItemList;
                    List<int> productGroupCodes = NewProductGroupItemList.Select(o => o.Code).ToList();
                    List<ProductItemGroupInclude> ExistedProductGroupItemList = context.ProductItemGroupInclude.Where(i => productGroupCodes.Contains(i.Code)).ToList();
                    if ((ExistedProductGroupItemList != null) && (ExistedProductGroupItemList.Count > 0)) {
                        try {
                            foreach (var gitem in ExistedProductGroupItemList) {
                                // Single throws when the input list holds the same Code more than
                                // once, so each Code must appear once per call.
                                var updateGroupItem = NewProductGroupItemList.Where(i => i.Code == gitem.Code).Single();
                                if (updateGroupItem != null) {
                                    // Only SortOrder and the two timestamps are taken from the
                                    // input. Other fields on the incoming entries are ignored, and
                                    // codes that are not in the table are skipped silently.
                                    gitem.SortOrder = updateGroupItem.SortOrder;
                                    gitem.LastUpdated = DateTime.Now;
                                    gitem.ModifiedDateUTC = DateTime.UtcNow;
                                }
                                // Each row is submitted inside the ambient scope, so the updates
                                // become durable only when the scope completes.
                                context.SubmitChanges();
                            }
                            return ExistedProductGroupItemList;
                        } catch (Exception) {
                            if (scope != null) {
                                scope.Dispose();
                            }
                            failed = true;
                        }

                    }

                } catch (Exception) {
                    if (scope != null) {
                        scope.Dispose();
                    }
                    failed = true;
                } finally {
                    if (scope != null && !failed) {
                        scope.Complete();
                    }
                }
                return null;
            }

        }



        /// <summary>
        /// This method is use to Validate Already Existing 
        /// Group Name to Avoid while Editing Group Name..
        /// </summary>
        /// <returns></returns>
        public ProductItemGroup ValidateProductItemGroupForEdit(int productitemcode, string productitemgroup) {
            CpContext context = ClientContext;
            using (TransactionScope scope = new TransactionScope()) {
                bool failed = false;
                try {

                    // SingleOrDefault throws when the predicate matches more than one group. A
                    // group is returned only when its Code is positive.
                    ProductItemGroup ProductGroup = context.ProductItemGroup.Where(ProductItemGroupPredicate.IsGroupNameExistsExceptID(productitemcode, productitemgroup)).SingleOrDefault();
                    if ((ProductGroup != null) && (ProductGroup.Code > 0)) {
                        return ProductGroup;
                    }

                } catch (Exception) {
                    scope.Dispose();
                    failed = true;
                } finally {
                    if (scope != null && !failed) {
                        scope.Complete();
                    }
                }
                return null;
            }

        }

        /// <summary>
        /// This method is use to Allow User to Fetch Already Existed 
        /// Item Group Allocated to Products from Table ProductItemGroupInclude By GroupName & ProductItemBarcode...
        /// by Name of The Group and ProductItemBarcode..
        /// Input Parameter is productitembarcode and GroupName  
        /// Out Put Will be a GroupInclude Entry for Update GET Code and Update...
        /// </summary>
        public ProductItemGroupInclude GetProductItemGroupItemByGroupNameProductItemBarcode(string groupName, string productitembarcode) {
            CpContext context = ClientContext;
            using (TransactionScope scope = new TransactionScope()) {
                bool failed = false;
                try {
                    // SingleOrDefault throws when more than one include entry matches the name and
                    // barcode pair.
                    ProductItemGroupInclude IncludeEnty = context.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.IsProductItemBarcodeAndGroupNameExists(groupName, productitembarcode)).SingleOrDefault();
                    if (IncludeEnty != null) {
                        return IncludeEnty;
                    }

                } catch (Exception) {
                    scope.Dispose();
                    failed = true;
                } finally {
                    if (!failed) {
                        scope.Complete();
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// This method is use to Fetch Entire Product Group Details.
        /// including own Product group code and name
        /// Input Parameter is group Code
        /// </summary>
        public ProductItemGroup GetProductItemGroupByCode(int code) {
            CpContext context = ClientContext;
            using (TransactionScope scope = DataManager.CreateNoLockTransaction()) {
                try {
                    // This method has no catch, so query errors reach the caller after the scope
                    // is completed. SingleOrDefault throws when more than one group has this code.
                    ProductItemGroup ProductGroup = context.ProductItemGroup.Where(ProductItemGroupPredicate.IsCode(code)).SingleOrDefault();
                    if ((ProductGroup != null) && ProductGroup.Code > 0) {
                        return ProductGroup;
                    }

                } finally {
                    scope.Complete();
                }
                return null;
            }
        }

        /// <summary>
        /// This method is use to Fetch Entire Product Group Information.
        /// including own Product group code and name
        /// Input Parameter is group Name
        /// </summary>
        public ProductItemGroup GetProductItemGroupByGroupName(string groupname) {
            CpContext context = ClientContext;
            using (TransactionScope scope = DataManager.CreateNoLockTransaction()) {
                try {
                    // As with the lookup by code, errors propagate to the caller, and a group name
                    // stored on more than one group makes SingleOrDefault throw.
                    ProductItemGroup ProductGroup = context.ProductItemGroup.Where(ProductItemGroupPredicate.IsGroupname(groupname)).SingleOrDefault();
                    if ((ProductGroup != null) && ProductGroup.Code > 0) {
                        return ProductGroup;
                    }

                } finally {
                    scope.Complete();
                }
                return null;
            }
        }

        /// <summary>
        /// This method is use to Fetch the Product Items
        /// matching a list of Product Item Barcodes.
        /// Input Parameter is the Barcode list
        /// </summary>
        public List<ProductItem> GetProductItemByBarcodeList(List<string> productitembarcodelist) {
            CpContext context = ClientContext;
            using (TransactionScope scope = DataManager.CreateNoLockTransaction()) {
                bool failed = false;
                try {

                    // Contains becomes a SQL IN list with one parameter per barcode. SQL Server
                    // accepts about 2100 parameters per command, so very long lists cannot be sent
                    // in one call. An empty list finds nothing and returns null.
                    List<ProductItem> ProductItemList = context.ProductItem.Where(i => productitembarcodelist.Contains(i.ItemBarcode)).ToList();
                    if ((ProductItemList != null) && (ProductItemList.Count > 0)) {
                        return ProductItemList;
                    }
                } catch (Exception) {
                    scope.Dispose();
                    failed = true;
                } finally {
                    if (!failed) {
                        scope.Complete();
                    }
                }
                return null;
            }
        }

        #endregion--Group Allocation--



    }

}
