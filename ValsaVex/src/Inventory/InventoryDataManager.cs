/*
 * Runs inventory data operations for a DataManager subclass, all through the base ClientContext:
 * it rewrites and removes bundle link rows between products, deletes catalogue items and
 * account-type profiles, looks up items and categories, and checks input lists. Bundle wraps a
 * delete followed by AddBundleProducts in one TransactionScope; AddBundleProducts opens its own
 * scope, which joins the outer one. If the insert fails, the delete is rolled back with it. The
 * list validators query once per entry and return one formatted message per offending entry, so an
 * empty list means the input passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Script.Serialization;
using ValsaVex.Db;
using ValsaVex.CardFile.Data;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.Sales.Data;
using ValsaVex.TextResource;

namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {
        #region Constructor

        public InventoryDataManager() { }
        public InventoryDataManager(string username) : base(username) { }

        public InventoryDataManager(string username, string branchcode, string screenname, string superuserid) : base(username, branchcode, screenname, superuserid)
        {
        }

        #endregion

        #region Bundles

        /// <summary>
        /// Inserts one Bundle row for every bundle and product pair. For example, 2 bundles and 3
        /// products give 6 rows, all sent by the single SubmitChanges. Any exception returns false
        /// before Complete, so the scope is not completed and no rows are kept.
        /// </summary>
        public bool AddBundleProducts(List<Product> bundles, List<Product> products)
        {
            using (TransactionScope tran = new TransactionScope())
            {
                try
                {
                    var ctx = ClientContext;

                    foreach (var bundle in bundles)
                    {
                        foreach (var p in products)
                        {
                            var temp = new Bundle();
                            temp.BundleAccTypeListId = bundle.Id;
                            // Records the manager's username as the creator of each link row.
                            temp.CreateBy = username;
                            temp.AccTypeListId = p.Id;
                            ctx.Bundles.InsertOnSubmit(temp);
                        }
                    }

                    ctx.SubmitChanges();
                    tran.Complete();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Replaces the links of the given bundles with the full set of given products.
        /// DeleteBundles returns false when a bundle had no links yet; that result is ignored, so
        /// new bundles still get their links. When AddBundleProducts returns false, the outer scope
        /// is left incomplete, so the deletion is rolled back as well.
        /// </summary>
        public bool Bundle(List<Product> bundles, List<Product> products)
        {
            using (TransactionScope tran = new TransactionScope())
            {
                try
                {
                    DeleteBundles(bundles);
                    if (!AddBundleProducts(bundles, products))
                        return false;
                    tran.Complete();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Matches link rows by bundle id and item id and returns false when none match.
        /// </summary>
        public bool DeleteBundleProducts(List<Product> bundles, List<Product> products)
        {
            // Item ids are taken through ExtractIds, while bundle ids are read straight from Id.
            var itemids = this.ExtractIds<AccTypeList>(products);
            var bundleids = bundles.Select(b => b.Id).ToList();
            var ctx = ClientContext;

            // A row is removed only when both ids match. Bundles {5} and products {7, 8} remove
            // rows (5,7) and (5,8) but leave (6,7).
            var items = ctx.Bundles.Where(b => bundleids.Contains(b.BundleAccTypeListId) && itemids.Contains(b.AccTypeListId)).ToList();

            if (items.Count == 0)
                return false;

            ctx.GetTable(typeof(Bundle)).DeleteAllOnSubmit(items);
            ctx.SubmitChanges();
            return true;
        }

        /// <summary>
        /// Removes every link row whose bundle id is in the list, whatever product it points to.
        /// When nothing matches it returns false and submits nothing.
        /// </summary>
        public bool DeleteBundles(List<Product> bundles)
        {
            var ids = bundles.Select(b => b.Id).ToList();
            var ctx = ClientContext;

            var items = ctx.Bundles.Where(b => ids.Contains(b.BundleAccTypeListId)).ToList();

            if (items.Count == 0)
                return false;

            ctx.GetTable(typeof(Bundle)).DeleteAllOnSubmit(items);
            ctx.SubmitChanges();
            return true;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Returns the count from DeleteByPrimaryKey; DeleteAccTypeLists treats anything below 1 as
        /// a failed delete.
        /// </summary>
        public int DeleteAccTypeList(int id)
        {
            var table = ClientContext.GetTable(typeof(AccTypeList));

            return table.DeleteByPrimaryKey(id);
        }

        public int DeleteAccTypeLists(int[] ids)
        {
            ids.ThrowIfNull<ArgumentNullException>("ids");
            if (ids.Length == 0)
                return 0;

            // Deletes one id per call and returns 0 at the first id that reports fewer than one
            // row. So 0 covers both empty input and a failure part way through, and the ids before
            // the failing one have already been passed on. When all succeed, {3, 4, 9} returns 3.
            for (var i = 0; i < ids.Length; i++)
            {
                if (DeleteAccTypeList(ids[i]) < 1)
                    return 0;
            }
            return ids.Length;
        }

        public int DeleteAccTypeProfiles(string[] names)
        {
            names.ThrowIfNull<ArgumentNullException>("names");

            if (names.Length == 0)
                return 0;

            var ctx = ClientContext;

            // Matches on AccType, so the count returned can differ from names.Length. Several
            // profiles sharing a type all go, and unknown names add nothing.
            var items = ctx.AccTypeProfiles
                .Where(p => names.Contains(p.AccType)).ToList();

            // SubmitChanges runs even when items is empty, which then returns 0.
            ctx.GetTable(typeof(AccTypeProfile)).DeleteAllOnSubmit(items);
            ctx.SubmitChanges();

            return items.Count();
        }

        #endregion

        #region GET
        public AccTypeList GetAccTypeListByCode(string code)
        {
            // Exact match on the barcode as given; the validators trim before calling.
            // SingleOrDefault gives null for no match and throws InvalidOperationException if two
            // items share the barcode.
            var result = ClientContext.AccTypeLists.Where(p => ((p.AccBarcode) == code )).SingleOrDefault();
            return result;
        }

        public PropertyCategory GetPropertyCategoryById(int idvalue)
        {
            // Looks up by the Code column, not by a separate id; null when absent.
            var result = ClientContext.PropertyCategory.Where(i => ((i.Code) == idvalue)).SingleOrDefault();
            return result;
        }

        #endregion

        #region Validations

        public IList<string> ValidatePropertySubAllocationCategoryIdList(List<int> listofids)
        {
            // Yields a message for each id with no category. For [1, 99] where only 1 exists, one
            // message is formatted with 99. Repeated ids give repeated messages.
            return listofids.Select(viditem => viditem)
                .Select(vCurrentitem => new { vCurrentitem, qObject = GetPropertyCategoryById(vCurrentitem)})
                .Select(a => new {a, isValid = (a.qObject != null ? true : false)})
                .Where(a => !(a.isValid))
                .Select(a => string.Format(TextResource.apilibcommon.propertyIdInvalid, a.a.vCurrentitem))
                .ToList();
        }

        public IList<string> ValidatePropertySubAllocationCategoryNameList(List<string> categorynamelist)
        {
            // Names are passed to the lookup untrimmed, unlike the barcode and supplier
            // validators.
            return categorynamelist.Select(citem => citem)
                .Select(cCurrentIterator => new { cCurrentIterator, xObject = GetPropertyCategoryNameName(cCurrentIterator)})
                .Select(a => new {a, isValid = (a.xObject != null ? true : false)})
                .Where(a => !(a.isValid))
                .Select(a => string.Format(TextResource.apilibcommon.propertyNameInvalid, a.a.cCurrentIterator))
                .ToList();
        }

        public IList<string> ValidateCatalogueItemListByBarCode(List<string> listofBarcodes)
        {
            // Trims each barcode before lookup and uses the trimmed text in the message, so " AB1
            // " is checked and reported as "AB1". A null entry throws at Trim.
            return listofBarcodes.Select(vbarcodeItem => vbarcodeItem.Trim())
                .Select(vCurrentIterator => new {vCurrentIterator, itemExists = GetAccTypeListByCode(vCurrentIterator)})
                .Select(a => new {a, isItemValid = (a.itemExists != null ? true : false)})
                .Where(a => !(a.isItemValid))
                .Select(a => string.Format(TextResource.apilibcommon.inventoryInvalidBarcode, a.a.vCurrentIterator))
                .ToList();
        }

        public IList<string> ValidateCatalogueItemListByBarCodeExist(List<string> listofBarcodes)
        {
            // The inverse of the check above: it reports barcodes that already exist.
            return listofBarcodes.Select(vbarcodeItem => vbarcodeItem.Trim())
                .Select(vCurrentIterator => new {vCurrentIterator, itemExists = GetAccTypeListByCode(vCurrentIterator)})
                .Select(a => new {a, isItemValid = (a.itemExists != null ? true : false)})
                .Where(a => a.isItemValid)
                .Select(a => string.Format(TextResource.apilibcommon.inventoryProductBarcodealreadyexists, a.a.vCurrentIterator))
                .ToList();
        }

        public IList<string> ValidateCatalogueSupplierProductCodeExists(List<string> listofsupplierproductcodes)
        {
            // Reports supplier product codes that already belong to some catalogue item.
            return listofsupplierproductcodes.Select(vsupplierprocodeItem => vsupplierprocodeItem.Trim())
                .Select(vCurrentProcodeIterator =>
                        new
                            {
                                vCurrentProcodeIterator,
                                itemProCodeExists = GetCatalogueItemBySupplierProductCode(vCurrentProcodeIterator)
                            })
                .Select(a =>
                        new
                            {
                                a,
                                isProCodeValid =
                         (a.itemProCodeExists != null ? true : false)
                            })
                .Where(a => a.isProCodeValid)
                .Select(a =>
                        string.Format(TextResource.apilibcommon.inventoryProductSuupliercodeInvalid,
                                      a.a.vCurrentProcodeIterator))
                .ToList();
        }

        public IList<string> ValidateCatalogueProductTypeExists(List<string> listofproducttypenames)
        {
            // Reports product type names that GetCategoryTypeName already finds, so only unused
            // names pass.
            return listofproducttypenames.Select(vproductTypenameItem => vproductTypenameItem.Trim())
                .Select(vCurrentTypeIterator => new {vCurrentTypeIterator, itemProTypeExists = GetCategoryTypeName(vCurrentTypeIterator)})
                .Select(a =>
                new
                    {
                        a,
                        isProTypeValid =
                 (a.itemProTypeExists != null ? true : false)
                    })
                .Where(a => a.isProTypeValid)
                .Select(a =>
                string.Format(TextResource.apilibcommon.inventoryProductnamealreadyexists, a.a.vCurrentTypeIterator))
                .ToList();
        }

        public IList<string> ValidateCatalogueSupplierProductCode(List<string> listofsupplierproductcodes)
        {
            // Reports supplier product codes that match no catalogue item, the opposite filter to
            // ValidateCatalogueSupplierProductCodeExists.
            return listofsupplierproductcodes.Select(vsupplierprocodeItem => vsupplierprocodeItem.Trim())
                .Select(vCurrentProcodeIterator =>
                        new
                            {
                                vCurrentProcodeIterator,
                                itemProCodeExists = GetCatalogueItemBySupplierProductCode(vCurrentProcodeIterator)
                            })
                .Select(a =>
                        new
                            {
                                a,
                                isProCodeValid =
                         (a.itemProCodeExists != null ? true : false)
                            })
                .Where(a => !(a.isProCodeValid))
                .Select(a =>
                        string.Format(TextResource.apilibcommon.inventoryProductSuupliercodeInvalid,
                                      a.a.vCurrentProcodeIterator))
                .ToList();
        }

        public IList<string> ValidateSupplierProductCodeByBarCode(string barcode, string supplierproductcode)
        {
            // Counts other items, those whose barcode differs ignoring case, that already carry
            // this supplier code. The item with the given barcode is excluded so it can keep its
            // own code. With item B holding "S9", checking ("x1", "s9") for item X1 finds B and
            // returns the single message.
            var supplierprocodeduplicate =
                ClientContext.AccTypeLists.Where(u => u.AccBarcode.ToLower() != barcode.ToLower())
                                .Where(u => u.SupProdCode.ToLower() == supplierproductcode.ToLower()).Count();
            if (supplierprocodeduplicate > 0)
                return new List<string>() {TextResource.apilibcommon.inventorysupplierproductcodealreadyexists};
            return new List<string>();
        }

        public IList<string> ValidateCatalogueSupplierNameList(List<string> suppliernamelist)
        {
            // Reports trimmed supplier names that GetSupplierBySupplierName does not find.
            return suppliernamelist.Select(vsuppliernameItem => vsuppliernameItem.Trim())
                .Select(vCurrentSupllierIterator => new {vCurrentSupllierIterator, itemSupplierExists = GetSupplierBySupplierName(vCurrentSupllierIterator)})
                .Select(a => new {a, isSupplierNameValid = (a.itemSupplierExists != null ? true : false)})
                .Where(a => !(a.isSupplierNameValid))
                .Select(
                    a => string.Format(TextResource.apilibcommon.supplierInvalidsuppliername, a.a.vCurrentSupllierIterator))
                .ToList();
        }

        public IList<string> ValidateCategoryZeroNameList(List<string> categorynamelist)
        {
            // Reports trimmed names that have no matching category-zero entry.
            return categorynamelist.Select(vcategorynameItem => vcategorynameItem.Trim())
                .Select(vCurrentNameIterator => new {vCurrentNameIterator, itemNameExists = GetCategoryZeroByName(vCurrentNameIterator)})
                .Select(a => new {a, isCatZeroNameValid = (a.itemNameExists != null ? true : false)})
                .Where(a => !(a.isCatZeroNameValid))
                .Select(
                    a => string.Format(TextResource.apilibcommon.categoryzeroinvalidzeroentry, a.a.vCurrentNameIterator))
                .ToList();
        }
        #endregion
    }
}
