/*
 * Provides product operations for inventory: bundle links, category and speed-button lookups,
 * filtered product lists, guarded product deletion, supplier-code name lookup, search, and
 * sale-price updates driven by purchase order items. Each constructor calls InitManagers, which
 * creates an InventoryDataManager and lazy maintenance and purchasing helpers, then passes the
 * inventory data manager's client context to all of them. Because ShareClientContext reads each
 * lazy property, all helpers are created at that point and share one context. Deletion and price
 * updates run their writes and audit logging inside a TransactionScope so either all changes
 * commit or none do.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using LinqKit;
using ValsaVex.Inventory.Data;

namespace ValsaVex.Inventory
{
    public class ProductManager : BusinessManager
    {
        /// <summary>
        /// Owns the client context that every other helper in this class is given.
        /// </summary>
        private InventoryDataManager dataManager;
        private Lazy<Maintenance.MaintenanceDataManager> maintenanceDataManager;
        private Lazy<Purchasing.PurchasingDataManager> purchasingDataManager;
        private Lazy<Purchasing.PurchasingManager> purchasingManager;

        public ProductManager()
            : base()
        {
            this.InitManagers();
        }

        /// <summary>
        /// Base is initialised through its parameterless constructor, so the username only reaches
        /// the helpers through a User that carries nothing but the name.
        /// </summary>
        public ProductManager(string username)
        {
            this.InitManagers(new Security.User { Username = username });
        }

        public ProductManager(Security.User user)
            : base(user)
        {
            this.InitManagers(user);
        }

        public ProductManager(Security.User user, string screenName)
            : base(user, screenName)
        {
            this.InitManagers(user, screenName);
        }

        /// <summary>
        /// On first access the purchasing manager is handed this instance's client context before
        /// it is returned, so its queries use the same context.
        /// </summary>
        private Purchasing.PurchasingManager PurchasingManager
        {
            get
            {
                if (!this.purchasingManager.IsValueCreated)
                {
                    this.purchasingManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return this.purchasingManager.Value;
            }
        }

        /// <summary>
        /// On first creation the maintenance data manager gets this instance's client context;
        /// later reads return the same instance unchanged.
        /// </summary>
        public Maintenance.MaintenanceDataManager MaintenanceDataManager
        {
            get
            {
                if (!this.maintenanceDataManager.IsValueCreated)
                {
                    this.maintenanceDataManager.Value.ClientContext = this.dataManager.ClientContext;
                }
                return this.maintenanceDataManager.Value;
            }
        }

        /// <summary>
        /// Same pattern as MaintenanceDataManager: the first read sets the shared context on the
        /// purchasing data manager.
        /// </summary>
        public Purchasing.PurchasingDataManager PurchasingDataManager
        {
            get
            {
                if (!this.purchasingDataManager.IsValueCreated)
                {
                    this.purchasingDataManager.Value.ClientContext = this.dataManager.ClientContext;
                }
                return this.purchasingDataManager.Value;
            }
        }

        /// <summary>
        /// Pushes one context to the base class, the inventory data manager and each helper, so
        /// reads and writes across them can join the same transaction.
        /// </summary>
        public override void ShareClientContext(Db.CpContext clientContext)
        {
            base.ShareClientContext(clientContext);
            this.dataManager.ClientContext = clientContext;
            // Reading the property creates the lazy instance if needed; the assignment then
            // applies the given context even when it differs from the one set in the getter.
            this.MaintenanceDataManager.ClientContext = clientContext;
            this.PurchasingDataManager.ClientContext = clientContext;
            this.purchasingManager.Value.ShareClientContext(clientContext);
        }

        /// <summary>
        /// A null or empty list of either kind throws ArgumentNullException, unlike Bundle, which
        /// returns false for the same input.
        /// </summary>
        public bool AddBundleProducts(List<Product> bundles, List<Product> products)
        {
            if ((bundles == null) || (bundles.Count == 0))
            { throw new ArgumentNullException("bundles"); }

            if ((products == null) || (products.Count == 0))
            { throw new ArgumentNullException("products"); }

            return this.dataManager.AddBundleProducts(bundles, products);
        }

        /// <summary>
        /// Returns false instead of throwing when either list is null or empty, so callers can
        /// treat missing input as "nothing bundled".
        /// </summary>
        public bool Bundle(List<Product> bundles, List<Product> products)
        {
            if ((bundles == null) || (bundles.Count == 0))
            { return false; }

            if ((products == null) || (products.Count == 0))
            { return false; }

            return this.dataManager.Bundle(bundles, products);
        }

        /// <summary>
        /// Uses the same argument rules as AddBundleProducts: a null or empty list throws before
        /// the data layer is reached.
        /// </summary>
        public bool DeleteBundleProducts(List<Product> bundles, List<Product> products)
        {
            if ((bundles == null) || (bundles.Count == 0))
            { throw new ArgumentNullException("bundles"); }

            if ((products == null) || (products.Count == 0))
            { throw new ArgumentNullException("products"); }

            return this.dataManager.DeleteBundleProducts(bundles, products);
        }

        /// <summary>
        /// The untyped table is narrowed with OfType so the typed filter and projection expressions
        /// can be applied; only categories with IsBundle false are returned.
        /// </summary>
        public List<ProductCategory> GetCategories()
        {
            return ((IQueryable)this.dataManager.GetTable(typeof(Data.RefProductGroup)))
                .OfType<Data.RefProductGroup>()
                .Where(category => category.IsBundle == false)
                .Select(Data.RefProductGroup.GetProductCategory())
                .ToList();
        }

        public List<ProductCategory> GetSpeedButtonCategories()
        {
            return ((IQueryable)this.dataManager.GetTable(typeof(Data.RefProductGroup)))
                .OfType<Data.RefProductGroup>()
                .Where(Data.RefProductGroup.IsSpeedButton())
                .Select(Data.RefProductGroup.GetProductCategory())
                .ToList();
        }

        public List<ProductCategory> GetSpeedButtonCategories(Ui.SpeedButtonRegion region)
        {
            return ((IQueryable)this.dataManager.GetTable(typeof(Data.RefProductGroup)))
                .OfType<Data.RefProductGroup>()
                .Where(Data.RefProductGroup.SpeedButtonRegionIs(region))
                .Select(Data.RefProductGroup.GetProductCategory())
                .ToList();
        }

        /// <summary>
        /// With no speed-button categories, returns an empty list without querying products.
        /// Otherwise it loads products for the category names and merges them with the category
        /// list.
        /// </summary>
        public List<Product> GetSpeedButtonProducts()
        {
            List<ProductCategory> categories = this.GetSpeedButtonCategories();
            if ((categories == null) || (categories.Count == 0))
            {
                return new List<Product>();
            }

            List<string> categoryNames = categories.ToNames();
            return this.GetSpeedButtonProductsByCategories(categoryNames).Merge(categories);
        }

        /// <summary>
        /// Works like the parameterless overload, but only the categories for the given region are
        /// used.
        /// </summary>
        public List<Product> GetSpeedButtonProducts(Ui.SpeedButtonRegion region)
        {
            List<ProductCategory> categories = this.GetSpeedButtonCategories(region);
            if ((categories == null) || (categories.Count == 0))
            {
                return new List<Product>();
            }

            List<string> categoryNames = categories.ToNames();
            return this.GetSpeedButtonProductsByCategories(categoryNames).Merge(categories);
        }

        /// <summary>
        /// Products with a null or empty first subcategory map to an empty string, so they form one
        /// entry. For example, subcategories null, "X" and "" in category "A" give "" and "X". A
        /// null product list throws when Where runs.
        /// </summary>
        public List<string> GetSubCategoryNames(List<Product> products, string categoryName)
        {
            return products
                .Where(d => { return d.CategoryName == categoryName; })
                .Select(d => (string.IsNullOrEmpty(d.Subcategory1Name) ? string.Empty : d.Subcategory1Name))
                .OrderBy(d => d)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// A null or empty list yields an empty list; otherwise the category names are sorted and
        /// duplicates removed.
        /// </summary>
        public List<string> GetCategoryNames(List<Product> products)
        {
            if (products == null || products.Count == 0) return new List<string>();
            return products
                .Select(p => p.CategoryName)
                .OrderBy(d => d)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Uses a fresh ProductManager built with the parameterless constructor, so the query runs
        /// on a new context rather than this instance's context and user.
        /// </summary>
        public List<Product> getTopSpeedButtonProducts()
        {
            ProductManager mnr = new ProductManager();
            return mnr.GetSpeedButtonProducts(Ui.SpeedButtonRegion.Top);
        }

        public List<Product> getBottomSpeedButtonProducts()
        {
            ProductManager mnr = new ProductManager();
            return mnr.GetSpeedButtonProducts(Ui.SpeedButtonRegion.Bottom);
        }

        /// <summary>
        /// Requires an exact match on both category and first subcategory, and sorts by SalePrice
        /// ascending. A null subname matches only products whose subcategory is also null.
        /// </summary>
        public List<Product> GetProductsByCategories(List<Product> products, string name, string subname)
        {
            return products
                .Where(p => (p.CategoryName == name) && (p.Subcategory1Name == subname))
                .OrderBy(p => p.SalePrice)
                .ToList();
        }

        public List<Product> GetProductsByCategory(List<Product> products, string name)
        {
            return products
                .Where(p => (p.CategoryName == name))
                .ToList();
        }

        /// <summary>
        /// An empty or null name list returns an empty list with no database query. Otherwise
        /// products are filtered by category name and by the speed-button predicate, then
        /// projected.
        /// </summary>
        public List<Product> GetSpeedButtonProductsByCategories(List<string> categoryNames)
        {
            if ((categoryNames == null) || (categoryNames.Count == 0))
            {
                return new List<Product>();
            }

            var results = ((IQueryable)this.dataManager.GetTable(typeof(Data.AccTypeList)))
                .OfType<Data.AccTypeList>()
                .Where(Data.AccTypeList.CategorieNamesIn(categoryNames))
                .Where(Data.AccTypeList.IsMaybeSpeedButton())
                .Select(Data.AccTypeList.GetProduct())
                .ToList();

            return results;
        }

        public List<Data.CatalogueStockList> GetProductStockCountByBarcode(string barcode, string branchname)
        {
            return dataManager.getCatalogueStockCountByBarcode(barcode, branchname);
        }

        /// <summary>
        /// Each id is parsed with int.Parse, so a non-numeric entry throws FormatException before
        /// anything is deleted.
        /// </summary>
        public int DeleteProducts(string[] ids, out int[] deleted, out int[] remained, string reason = "")
        {
            int[] intIds = Array.ConvertAll(ids, id => { return int.Parse(id); });
            return this.DeleteProducts(intIds, out deleted, out remained, reason);
        }

        /// <summary>
        /// Only products with no outstanding purchase order and no stock are deleted. For example,
        /// with ids 1, 2 and 3, where 2 has an outstanding order and 3 is in stock, deleted is [1],
        /// remained is [2, 3] and the result is 1.
        /// </summary>
        public int DeleteProducts(int[] ids, out int[] deleted, out int[] remained, string reason = "")
        {
            ids.ThrowIfNull<ArgumentNullException>("ids");

            // Loads only the columns needed for the audit text, keyed by Id. Ids not found in the
            // table are dropped here and appear in neither deleted nor remained.
            Dictionary<int, Data.AccTypeList> products =
                this.dataManager.ClientContext.AccTypeLists
                .Where(d => ids.Contains(d.Id))
                .Select(d => new
                {
                    d.Id,
                    d.Type,
                    d.AccBarcode,
                    d.SupProdCode,
                    d.SupName
                })
                .ToDictionary(d => d.Id,
                    d => new Data.AccTypeList
                    {
                        Id = d.Id,
                        Type = d.Type,
                        AccBarcode = d.AccBarcode,
                        SupProdCode = d.SupProdCode,
                        SupName = d.SupName
                    });

            // Maps each id to Type, which serves as the product name for the order and stock
            // checks below.
            Dictionary<int, string> productsToDelete =
                products.ToDictionary(d => d.Value.Id, d => d.Value.Type);

            Dictionary<int, string> productsHaveOutstaingOrder =
                this.PurchasingManager.GetProductsWithOutstandingOrder(productsToDelete);

            // Except compares whole key/value pairs, so an entry is removed only when both its id
            // and name appear in the outstanding-order result.
            productsToDelete = productsToDelete
                .Except(productsHaveOutstaingOrder)
                .ToDictionary(d => d.Key, d => d.Value);

            List<string> productNamesInStock =
                this.dataManager.GetProductNamesInStock(productsToDelete.Values.ToList());

            // Drops every id whose name is still in stock, including ids whose name is shared with
            // another product.
            productsToDelete = productsToDelete
                .Where(d => productNamesInStock.Contains(d.Value) == false)
                .ToDictionary(d => d.Key, d => d.Value);

            using (TransactionScope transactionScope = new TransactionScope())
            {
                // Profiles are removed by product name before the list rows are removed by id.
                this.dataManager.DeleteAccTypeProfiles(productsToDelete.Values.ToArray());
                int[] keys = productsToDelete.Keys.ToArray();
                int count = this.dataManager.DeleteAccTypeLists(keys);
                // If the deleted row count differs from the requested count, the method returns
                // before Complete, so disposing the scope rolls back the profile deletions as
                // well.
                if (keys.Length != count)
                {
                    deleted = new int[0];
                    remained = new int[0];
                    return 0;
                }
                // The auditor gets the same context, so its log entries are written inside this
                // transaction and roll back with it.
                this.Auditor.ClientContext = this.dataManager.ClientContext;

                foreach (KeyValuePair<int, string> pair in productsToDelete)
                {
                    Data.AccTypeList a = products[pair.Key];

                    this.Auditor.Log(
                        Security.LogAction.DeleteProduct,
                        this.ScreenName,
                        string.Format(
                            "Barcode={0},Name={1},SupProdCode={2},Supplier={3}",
                            a.AccBarcode, a.Type, a.SupProdCode, a.SupName),
                        reason,
                        this.CurrentUser);
                }

                transactionScope.Complete();

                // Remained holds the loaded ids that were filtered out by the order or stock
                // checks.
                deleted = productsToDelete.Keys.ToArray();
                IEnumerable<int> remainedAsEnumerable =
                    products
                    .Where(d => productsToDelete.Keys.Contains(d.Key) == false)
                    .Select(d => d.Key);
                remained = remainedAsEnumerable.ToArray();

                return productsToDelete.Count();
            }
        }

        /// <summary>
        /// A null or empty code throws ArgumentNullException; otherwise the matching row is
        /// converted to a Product.
        /// </summary>
        public Product GetByCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException("code");
            }

            return this.dataManager.GetAccTypeListByCode(code).ToProduct();
        }

        public List<Product> GetAllEpayIntegrated()
        {
            return this.dataManager.GetAllEpayIntegratedAccTypeList().Select(d => d.ToProduct()).ToList();
        }

        public List<string> GetAllManufacturerNames()
        {
            return this.dataManager.GetAllManufacturerNames();
        }

        public Product GetAnyEpayIntegrated()
        {
            return this.dataManager.GetAnyEpayIntegratedAccTypeList().ToProduct();
        }

        /// <summary>
        /// SingleOrDefault returns null when no category matches the name and master category, and
        /// throws if more than one does.
        /// </summary>
        public ProductCategory GetCategory(string name, string masterCategoryName)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            return ((IQueryable)this.dataManager.GetTable(typeof(Data.RefProductGroup)))
                .OfType<Data.RefProductGroup>()
                .Where(Data.RefProductGroup.NameIs(name))
                .Where(Data.RefProductGroup.MasterCategoryNameIs(masterCategoryName))
                .Select(Data.RefProductGroup.GetProductCategory())
                .SingleOrDefault();
        }

        /// <summary>
        /// Matches by name alone, so a name that appears under two master categories makes
        /// SingleOrDefault throw.
        /// </summary>
        public ProductCategory GetCategoryByName(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            return ((IQueryable)this.dataManager.GetTable(typeof(Data.RefProductGroup)))
                .OfType<Data.RefProductGroup>()
                .Where(Data.RefProductGroup.NameIs(name))
                .Select(Data.RefProductGroup.GetProductCategory())
                .SingleOrDefault();
        }

        public Dictionary<string, string> GetProductNamesBySupplierProductCodes(
            IList<string> productCodes,
            out string[] duplicateCodes,
            string nameForDuplicate = null)
        {
            // Assigned first so the out value is set even when an argument check or the duplicate
            // check throws below.
            duplicateCodes = new string[0];

            productCodes.ThrowIfNull<ArgumentNullException>("productCodes");

            if (productCodes.Count == 0)
            {
                return new Dictionary<string, string>();
            }

            // Duplicate input codes are removed before either lookup.
            productCodes = productCodes.Distinct().ToList();

            IDictionary<string, string> accessory =
                this.dataManager.GetNamesFromAccTypeListBySupplierProductCodes(productCodes);

            IDictionary<string, string> phone =
                this.MaintenanceDataManager.GetNamesFromRefSuppProdCodesBySupProdCodes(productCodes);

            // Joins the accessory and phone results on code to find codes known in both sources.
            duplicateCodes = accessory.Join(phone,
                d => d.Key,
                e => e.Key,
                (d, e) => new { d, e })
                .Where(a => a.e.Key != null)
                .Select(a => a.d.Key)
                .ToArray();

            // With no nameForDuplicate, any overlap throws. Otherwise the overlapping codes are
            // removed from the phone result and named nameForDuplicate in the accessory result.
            if (duplicateCodes.Length > 0)
            {
                if (nameForDuplicate == null)
                {
                    throw new InvalidOperationException(
                        string.Format(
                        "Product code(s) exists in both accessory and phone: {0}",
                        string.Join(",", duplicateCodes)));
                }
                else
                {
                    for (int i = 0, count = duplicateCodes.Length; i < count; i++)
                    {
                        string duplicateCode = duplicateCodes[i];
                        phone.Remove(duplicateCode);
                        accessory[duplicateCode] = nameForDuplicate;
                    }
                }
            }

            // The keys no longer overlap after the step above, which ToDictionary requires.
            // Example: accessory {A:x, B:y}, phone {B:z, C:w}, nameForDuplicate "Dup" gives {A:x,
            // B:Dup, C:w} with duplicateCodes [B].
            return accessory.Concat(phone).ToDictionary(d => d.Key, d => d.Value);
        }

        public bool IsEpayIntegrated(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException("code");
            }

            // The check runs on a new InventoryDataManager created without a username, not on this
            // instance's shared context.
            var idm = new InventoryDataManager();

            return idm.IsEpayIntegrated(code);
        }

        public List<Product> SearchProducts(string text, string manufacturerName = "")
        {
            // Bundle category names are collected first so products under those categories can be
            // excluded from the search.
            List<string> bundleCategories =
                new ProductCategoryList()
                .GetAllBundleCategories(true)
                .Select(category => category.Name)
                .ToList();

            // The filters run in the database. ToList runs the query, and the sort by manufacturer
            // then name happens in memory on the projected products.
            return this.dataManager.ClientContext.AccTypeLists
                .Where(Data.AccTypeList.NotUnderCategories(bundleCategories))
                .Where(Data.AccTypeList.IsMaybeNotBundle())
                .Where(Data.AccTypeList.Matches(text, manufacturerName))
                .Select(Data.AccTypeList.GetProduct())
                .ToList()
                .AsEnumerable()
                .OrderBy(p => p.ManufacturerName)
                .ThenBy(p => p.Name)
                .ToList();
        }

        public int UpdateProductSalePriceByOrderItemId(int id, decimal price)
        {
            // The id is checked first. An unknown order item throws ArgumentException, while an
            // order item whose product name matches no rows returns 0.
            id.ThrowIfEmpty<ArgumentException>(
                string.Format("invalid id '{0}'", id));

            Purchasing.Data.OrderDetails poi = this.purchasingDataManager.Value.GetOrderDetail(id);
            if (poi == null)
            {
                throw new ArgumentException(
                    string.Format(
                    "invalid order item id '{0}'",
                    id));
            }

            // The order item's ProductId is matched as a product name, so every product row with
            // that name is updated.
            IList<Data.AccTypeList> accTypeLists =
                this.dataManager.GetAccTypeListsByPredicates(
                Data.AccTypeList.NameIs(poi.ProductId));

            if ((accTypeLists == null) || (accTypeLists.Count == 0))
            {
                return 0;
            }

            // LastModified is shifted by the branch's TimeDifference in minutes. For example, 60
            // stores server time plus one hour; without a user or branch no shift is applied.
            int timeDifference = 0;
            if ((this.CurrentUser != null) && (this.CurrentUser.Branch != null))
            {
                timeDifference = this.CurrentUser.Branch.TimeDifference;
            }

            int count = accTypeLists.Count;
            // Each row is saved and logged inside one transaction; an exception before Complete
            // rolls back every update.
            using (TransactionScope transaction = new TransactionScope())
            {
                for (int i = 0; i < count; i++)
                {
                    Data.AccTypeList accTypeList = accTypeLists[i];

                    accTypeList.AccSalePrice = price;
                    accTypeList.LastModified = DateTime.Now.AddMinutes(timeDifference);
                    accTypeList.Save();

                    string description = string.Format(
                        "Barcode:{0},Name:{1},SalePrice:{2},Supplier:{3},SupProdCode:{4}",
                        accTypeList.AccBarcode,
                        accTypeList.Type,
                        accTypeList.AccSalePrice,
                        accTypeList.SupName,
                        accTypeList.SupProdCode);

                    base.Log(Security.LogAction.UpdateProductSalePrice, description, "");
                }

                transaction.Complete();
            }

            // Returns the number of product rows updated.
            return count;
        }

        /// <summary>
        /// Same flow as UpdateProductSalePriceByOrderItemId, but it sets PriceRrp on stock rows
        /// matched by product name and does not touch LastModified.
        /// </summary>
        public int UpdateStockSalePriceByOrderItemId(int id, decimal price)
        {
            id.ThrowIfEmpty<ArgumentException>(
                string.Format("invalid id '{0}'", id));

            Purchasing.Data.OrderDetails poi = this.purchasingDataManager.Value.GetOrderDetail(id);
            if (poi == null)
            {
                throw new ArgumentException(
                    string.Format(
                    "invalid order item id '{0}'",
                    id));
            }

            IList<Data.Stocks> stocks = this.dataManager.GetStocks(
                Data.StocksPredicate.ProductNameIs(poi.ProductId));

            if ((stocks == null) || (stocks.Count == 0))
            {
                return 0;
            }

            int count = stocks.Count;
            using (TransactionScope transaction = new TransactionScope())
            {
                for (int i = 0; i < count; i++)
                {
                    Data.Stocks stock = stocks[i];

                    stock.PriceRrp = price;
                    stock.Save();

                    string description = string.Format(
                        "Barcode:{0},Serial#:{1},Name:{2},PriceRrp:{3},Supplier:{4},SupProdCode:{5}",
                        stock.AccBarcode,
                        stock.SerialNo,
                        stock.AccType,
                        stock.PriceRrp,
                        stock.SupplierId,
                        stock.SupProdCode);

                    base.Log(Security.LogAction.UpdateStockSalePrice, description, "");
                }

                transaction.Complete();
            }

            return count;
        }

        /// <summary>
        /// When no user is given, the helpers are created with a null username. The final
        /// ShareClientContext call creates each lazy helper and gives all of them the inventory
        /// data manager's context.
        /// </summary>
        private void InitManagers(Security.User user = null, string screenName = null)
        {
            string username = null;
            if (user != null)
            {
                username = user.Username;
            }

            this.dataManager = new InventoryDataManager(username);
            this.maintenanceDataManager = DataManager.CreateLazyInstance<Maintenance.MaintenanceDataManager>(username);
            this.purchasingDataManager = DataManager.CreateLazyInstance<Purchasing.PurchasingDataManager>(username);
            this.purchasingManager = CreateLazyInstance<Purchasing.PurchasingManager>(user, screenName);
            this.ShareClientContext(this.dataManager.ClientContext);
        }
    }
}
