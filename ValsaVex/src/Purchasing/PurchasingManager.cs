/*
 * Runs purchase order work for a user and screen. It creates order headers with branch-prefixed
 * ids, adds phone and accessory lines checked against supplier product codes, and sets dispatch
 * flags and sale prices. It also passes supplier stock movement and freight calls straight to the
 * purchasing data manager. Every helper manager is made to use the client context owned by
 * dataManager, and the lazily built helpers get it when first created. Each write runs inside a
 * TransactionScope. Before logging the change, it re-shares that context with the helpers and
 * completes the scope only after the log call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Runtime.CompilerServices;
using ValsaVex.CardFile;
using ValsaVex.CardFile.Data;
using ValsaVex.External.Brightstar;
using ValsaVex.Inventory;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using ValsaVex.Security;
using ValsaVex.Purchasing.Data;
using ProductType = ValsaVex.Tool.GlobalEnumeration.GlobalEnumerationSettings.ProductType;

namespace ValsaVex.Purchasing
{
    public class PurchasingManager : BusinessManager
    {
        /// <summary>
        /// Owns the client context that this manager and every helper are pointed at.
        /// </summary>
        private PurchasingDataManager dataManager;
        /// <summary>
        /// Built on first use through the matching property, which attaches the shared context at
        /// that moment.
        /// </summary>
        private Lazy<InventoryDataManager> inventoryDataManager;
        private Lazy<MaintenanceDataManager> maintenanceDataManager;
        /// <summary>
        /// Created eagerly, without a username, and pointed at the shared context by
        /// ShareClientContext.
        /// </summary>
        private SalesDataManager salesDataManager;
        private Lazy<ValsaVexManager> valsaVexManager;
        private Lazy<SalesManager> salesManager;
        private Lazy<CustomerRelationManager> customerRelationManager;

        public PurchasingManager()
        {
            InitManagers();
        }

        public PurchasingManager(ValsaVex.Security.User user) : base(user)
        {
            InitManagers(user);
        }

        public PurchasingManager(ValsaVex.Security.User user, string screenName) : base(user,screenName)
        {
            InitManagers(user, screenName);
        }

        /// <summary>
        /// With no user the data managers get an empty username. The lazy factories capture user
        /// and screenName, so the managers they build later see the same values. The final
        /// ShareClientContext call reads the InventoryDataManager and MaintenanceDataManager
        /// properties, so those two are created here in the constructor.
        /// </summary>
        private void InitManagers(ValsaVex.Security.User user = null, string screenName = "")
        {
            string username = string.Empty;

            if (user != null)
            {
                username = user.Username;
            }

            this.dataManager = new PurchasingDataManager(username);
            this.inventoryDataManager = DataManager.CreateLazyInstance<InventoryDataManager>(username);
            this.maintenanceDataManager = DataManager.CreateLazyInstance<MaintenanceDataManager>(username);
            this.salesDataManager = new SalesDataManager();
            this.valsaVexManager = new Lazy<ValsaVexManager>(() =>
            {
                return new ValsaVexManager(user, screenName);
            });
            this.salesManager = new Lazy<SalesManager>(() =>
            {
                return new SalesManager(user, screenName);
            });
            this.customerRelationManager = new Lazy<CustomerRelationManager>(() =>
            {
                return new CustomerRelationManager(user, screenName);
            });
            
            this.ShareClientContext(this.dataManager.ClientContext);
        }

        /// <summary>
        /// On first access this creates the manager and points it at dataManager's context before
        /// returning it. Later accesses return the same instance untouched.
        /// </summary>
        public InventoryDataManager InventoryDataManager
        {
            get
            {
                if (!this.inventoryDataManager.IsValueCreated)
                {
                    this.inventoryDataManager.Value.ClientContext = this.dataManager.ClientContext;
                }
                return this.inventoryDataManager.Value;
            }
        }

        /// <summary>
        /// Same first-access rule as InventoryDataManager: the new instance is given dataManager's
        /// context before anyone uses it.
        /// </summary>
        public MaintenanceDataManager MaintenanceDataManager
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
        /// The first call creates the manager and makes it share dataManager's context. Later calls
        /// return that same instance.
        /// </summary>
        private ValsaVexManager ValsaVexManager
        {
            get
            {
                if (!this.valsaVexManager.IsValueCreated)
                {
                    this.valsaVexManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return this.valsaVexManager.Value;
            }
        }

        private CustomerRelationManager CustomerRelationManager
        {
            get
            {
                if (!this.customerRelationManager.IsValueCreated)
                {
                    this.customerRelationManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return this.customerRelationManager.Value;
            }
        }

        private SalesManager SalesManager
        {
            get
            {
                if (!this.salesManager.IsValueCreated)
                {
                    this.salesManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return this.salesManager.Value;
            }
        }

        /// <summary>
        /// Pushes the given context into base, dataManager and the three data managers. Of the lazy
        /// business managers, only those already created are updated. The others read dataManager's
        /// context, which is now the same one, when first accessed.
        /// </summary>
        public override void ShareClientContext(ValsaVex.Db.CpContext clientContext)
        {
            base.ShareClientContext(clientContext);
            this.dataManager.ClientContext = clientContext;
            this.InventoryDataManager.ClientContext = clientContext;
            this.MaintenanceDataManager.ClientContext = clientContext;
            this.salesDataManager.ClientContext = clientContext;

            if (this.valsaVexManager.IsValueCreated)
            {
                this.valsaVexManager.Value.ShareClientContext(clientContext);
            }

            if (this.salesManager.IsValueCreated)
            {
                this.salesManager.Value.ShareClientContext(clientContext);
            }

            if (this.customerRelationManager.IsValueCreated)
            {
                this.customerRelationManager.Value.ShareClientContext(clientContext);
            }
            
        }

        #region orders

        /// <summary>
        /// Returns the new branch order id. The header is saved with fixed defaults: customer 0,
        /// approved, zero freight and not yet sent to the supplier. Order and required dates are
        /// both set to now.
        /// </summary>
        public int AddOrder(string branchCode,
            string supplierOrderNo,
            string supplierPoNumber,
            string supplierName,
            string memo,
            string status, string employeeId)
        {
            branchCode.ThrowIfNullOrEmpty<ArgumentException>("branchCode is null or empty");
            // Goes through valsaVexManager.Value directly rather than the property, so the context
            // is shared explicitly here before the branch lookups.
            this.valsaVexManager.Value.ShareClientContext(this.dataManager.ClientContext);
            if (!this.valsaVexManager.Value.IsValidBranchCode(branchCode))
            {
                throw new ArgumentException(string.Format("invalid branch code '{0}'", branchCode));
            }

            // The id is worked out before the transaction opens; see GenerateBranchOrderId for how
            // the number is built.
            int orderId = this.GenerateBranchOrderId(branchCode);
            DateTime today = DateTime.Now;

            using (TransactionScope tx = new TransactionScope())
            {
                var purchaseOrder = new ValsaVex.Purchasing.Data.Orders
                {
                    OrderId = orderId,
                    SupplierOrderNumber = supplierOrderNo,
                    SupplierId = supplierName,
                    DlvrBranch = this.valsaVexManager.Value.GetBranchName(branchCode),
                    ShipVia = string.Empty,
                    OrderDate = today,
                    RequiredDate = today,
                    Memo = memo,
                    CustId = 0,
                    Approved = true,
                    Status = status,
                    Freight = decimal.Zero,
                    SentToSupplier = false,
                    SupplierPoNumber = supplierPoNumber,
                    EmployeeId = employeeId
                };

                purchaseOrder.ClientContext = this.dataManager.ClientContext;
                // Id is 0 on a new header, so Save queues an insert and submits it within the
                // scope.
                purchaseOrder.Save();

                string message = string.Format("No:{0},Branch:{1} ({2}),Supplier:{3},SupplierOrder#:{4},Status:{5}",
                    purchaseOrder.OrderId,
                    purchaseOrder.DlvrBranch,
                    branchCode,
                    purchaseOrder.SupplierId,
                    purchaseOrder.SupplierOrderNumber,
                    purchaseOrder.Status);

                // Re-applies dataManager's context to this manager and its helpers so Log runs
                // against the same context as the save.
                this.ShareClientContext(this.dataManager.ClientContext);
                this.Log(LogAction.AddOrder, message);

                // If Save or Log throws, the scope is disposed without Complete, and the enlisted
                // work is rolled back.
                tx.Complete();
            }

            return orderId;
        }

        /// <summary>
        /// An empty list returns before any database call. Otherwise the order must exist, and all
        /// accessory types for the order's supplier and the distinct codes in details are fetched
        /// in one query before the transaction.
        /// </summary>
        public void AddAccessoryOrderDetails(int orderId, IList<OrderLine> details)
        {
            orderId.ThrowIfEmpty<ArgumentException>(string.Format("invalid order id '{0}'", orderId));
            details.ThrowIfNull<ArgumentNullException>("details");

            if (details.Count == 0)
            {
                return;
            }
            
            var order = this.dataManager.GetOrder(orderId);
            order.ThrowIfNull<ArgumentException>(string.Format("invalid order id '{0}'", orderId));

            var supplier = order.SupplierId;
            // Distinct only narrows the lookup. Two lines with the same code still become two
            // order detail rows.
            var productCodes = details.Select(d => d.SupplierProductCode).Distinct().ToList();
            var accessoryProductList = this.InventoryDataManager.GetAccTypeListsByPredicates(
                AccTypeList.SupProdCodesAre(productCodes),
                AccTypeList.SupplierNameIs(supplier)
                );

            using (TransactionScope tx = new TransactionScope())
            {
                // Each line is saved with its own SubmitChanges. Because all of them sit in one
                // scope, a failure on any line rolls back the lines saved before it.
                for (int i = 0, n = details.Count; i < n; i++)
                {
                    var detail = details[i];
                    // SingleOrDefault throws InvalidOperationException when two accessory types
                    // for this supplier share the code.
                    var type = accessoryProductList.Where(d => d.SupProdCode == detail.SupplierProductCode).SingleOrDefault();
                    var od = new ValsaVex.Purchasing.Data.OrderDetails
                    {
                        OrderId = order.OrderId,
                        DlvrBranch = order.DlvrBranch,
                        ProductType = (short)ProductType.Accessory,
                        SuppProdCode = detail.SupplierProductCode,
                        ProductId = type.Type,
                        Barcode = type.AccBarcode,
                        Quantity = detail.Qty,
                        TotQtyReceived = 0,
                        UnitPrice = detail.UnitCost * (1 + type.Gst / 100),
                        Discount = 0,
                        Tax = type.Gst,
                        Notes = order.Memo
                    };
                    
                    od.ClientContext = this.dataManager.ClientContext;
                    od.Save();
                    
                    string message = string.Format("Order#:{0},Branch:{1},Type:{2},Code:{3},Name:{4},Color:{5},Qty:{6},UnitPrice:{7},Gst:{8}",
                        od.OrderId,
                        od.DlvrBranch,
                        od.ProductType == (short)ProductType.Phone ? "Phone" : "Accessory",
                        od.SuppProdCode,
                        od.ProductId,
                        od.Color,
                        od.Quantity,
                        od.UnitPrice,
                        od.Tax
                        );

                    this.ShareClientContext(this.dataManager.ClientContext);
                    this.Log(LogAction.AddOrderItem, message);
                }

                tx.Complete();
            }
        }

        /// <summary>
        /// Like AddAccessoryOrderDetails, but checks phone supplier codes in the reference table
        /// before writing anything. Because both checks run before the transaction opens, a failed
        /// check leaves the order unchanged.
        /// </summary>
        public void AddPhoneOrderDetails(int orderId, IList<OrderLine> details)
        {
            orderId.ThrowIfEmpty<ArgumentException>(string.Format("invalid order id '{0}'", orderId));
            details.ThrowIfNull<ArgumentNullException>("details");

            if (details.Count == 0)
            {
                return;
            }

            var order = this.dataManager.GetOrder(orderId);
            order.ThrowIfNull<ArgumentException>(string.Format("invalid order id '{0}'", orderId));

            var productCodes = details.Select(d => d.SupplierProductCode).Distinct().ToList();
            var phoneProductList = this.MaintenanceDataManager.GetRefSuppProdCodesByPredicates(
                RefSuppProdCodes.SupplierProductCodesAre(productCodes),
                RefSuppProdCodes.SupplierNameIs(order.SupplierId)
                );

            // The missing-code check runs only when fewer rows came back than distinct codes were
            // asked for. For example, codes A, B and C with matches A and B leave C, which is
            // named in the exception.
            if (phoneProductList.Count < productCodes.Count)
            {
                var matchedProductCodes = 
                    phoneProductList
                    .Select(RefSuppProdCodes.GetProductCode().Compile())
                    .ToList();

                var notExist = 
                    productCodes
                    .Except(matchedProductCodes)
                    .ToList();

                if (notExist.Count > 0)
                {
                    var message = string.Format(" Non-existent phone supplier product code(s) under supplier '{0}': {1}",
                        order.SupplierId,
                        string.Join(",", notExist));

                    throw new InvalidOperationException(message);
                }
            }


            // The grouping is done in memory after ToList. Any code that matches more than one
            // reference row for this supplier aborts the whole call, so each lookup in the loop
            // finds at most one product.
            var duplicateCodes =
                phoneProductList
                .GroupBy(d => d.SupProdCode)
                .Select(g => new { SupProdCode = g.Key, Count = g.Count() })
                .ToList()
                .Where(d => d.Count > 1)
                .Select(d => d.SupProdCode)
                .ToList();

            if (duplicateCodes.Count > 0)
            {
                var message = string.Format("Duplicate phone supplier product code(s) found under supplier '{0}': {1}",
                    order.SupplierId,
                    string.Join(",", duplicateCodes));

                throw new InvalidOperationException(message);
            }

            using (TransactionScope tx = new TransactionScope())
            {
                for (int i = 0, n = details.Count; i < n; i++)
                {
                    var detail = details[i];
                    // Color comes from the matched reference row, and the type name and Gst come
                    // from its linked phone type list.
                    var product = phoneProductList.Where(d => d.SupProdCode == detail.SupplierProductCode).SingleOrDefault();
                    var type = product.PhTypeList;
                    var od = new ValsaVex.Purchasing.Data.OrderDetails
                    {
                        OrderId = order.OrderId,
                        DlvrBranch = order.DlvrBranch,
                        ProductType = (short)ProductType.Phone,
                        SuppProdCode = detail.SupplierProductCode,
                        ProductId = type.Type,
                        Color = product.Color,
                        Quantity = detail.Qty,
                        TotQtyReceived = 0,
                        UnitPrice = detail.UnitCost * (1 + type.Gst / 100),
                        Discount = 0,
                        Tax = type.Gst,
                        Notes = order.Memo
                    };

                    od.ClientContext = this.dataManager.ClientContext;
                    od.Save();

                    string message = string.Format("Order#:{0},Branch:{1},Type:{2},Code:{3},Name:{4},Color:{5},Qty:{6},UnitPrice:{7},Gst:{8}",
                        od.OrderId,
                        od.DlvrBranch,
                        od.ProductType == (short)ProductType.Phone ? "Phone" : "Accessory",
                        od.SuppProdCode,
                        od.ProductId,
                        od.Color,
                        od.Quantity,
                        od.UnitPrice,
                        od.Tax
                        );

                    this.ShareClientContext(this.dataManager.ClientContext);
                    this.Log(LogAction.AddOrderItem, message);
                }

                tx.Complete();
            }
        }

        /// <summary>
        /// Removes the branch code from the front of the highest existing order id for the branch,
        /// adds one, and puts the branch code back. For branch 12 with max 1234: "34" becomes 34,
        /// then 35, giving 1235. With no orders, or a remainder that does not parse, the count
        /// starts at 0, so the first id is 121. The branch code must be digits, and the joined
        /// number must fit in an int, or int.Parse throws.
        /// </summary>
        public int GenerateBranchOrderId(string branchCode)
        {
            branchCode.ThrowIfNullOrEmpty<ArgumentException>("branchCode is null or empty");

            var tempOrderId = this.dataManager.GetMaxBranchOrderId(branchCode);
            var pattern = string.Format("^{0}", branchCode);
            int max = 0;

            if (tempOrderId.HasValue)
            {
                int.TryParse(Regex.Replace(tempOrderId.ToString(), pattern, string.Empty), out max);
            }

            max++;

            return int.Parse(string.Format("{0}{1}", branchCode, max));
        }

        /// <summary>
        /// An empty input is returned as the same instance. Otherwise a new dictionary keeps only
        /// the entries whose name the data manager reports. For example, {1:"A",2:"B"} with "B"
        /// returned gives {2:"B"}.
        /// </summary>
        public Dictionary<int, string> GetProductsWithOutstandingOrder(Dictionary<int, string> products)
        {
            products.ThrowIfNull<ArgumentNullException>("products");
            if(products.Count == 0)
            {
                return products;
            }

            var productNames = this.dataManager.GetProductNamesWithOutstandingOrder(products.Values.ToArray());
            return
                products
                .AsEnumerable()
                .Where(d => productNames.Contains(d.Value))
                .ToDictionary(d => d.Key, d => d.Value);
        }

        /// <summary>
        /// toggle is passed through as the dispatch value to set, and it defaults to true.
        /// </summary>
        public void SetOrderAsDispatchedBySupplierOrderNumber(string number, bool toggle = true)
        {
            number.ThrowIfNullOrEmpty<ArgumentException>("number is null or empty");

            using (TransactionScope tx = new TransactionScope())
            {
                // The out argument replaces this empty array, which only gives orderIds a starting
                // value.
                int[] orderIds = new int[0];
                var count = this.dataManager.UpdateOrderAsDispatchedBySupplierOrderNumber(number, out orderIds, toggle);
                // A log entry is written only when at least one order was updated, but the scope
                // is completed either way.
                if (count > 0)
                {
                    string message = string.Format("SupplierOrder#:{0},Dispatch:{1},Order#:{2}",
                        number, toggle, string.Join(",", orderIds)
                    );

                    this.ShareClientContext(this.dataManager.ClientContext);
                    this.Log(LogAction.UpdateOrder, message);
                }

                tx.Complete();
            }
        }

        /// <summary>
        /// Returns 0 when no order detail has this id and 1 after the price is saved, so callers
        /// can use the result as a row count.
        /// </summary>
        public int UpdateOrderItemSalePrice(int id,  decimal price)
        {
            id.ThrowIfEmpty<ArgumentException>(string.Format("invalid id '{0}'", id));

            var detail = this.dataManager.GetOrderDetail(id);

            if (detail == null)
            {
                return 0;
            }
             
            using (TransactionScope tx = new TransactionScope())
            {
                detail.UnitSalePrice = price;
                // The loaded detail has a nonzero Id, so Save skips the insert and just submits
                // the changed sale price.
                detail.Save();
                
                string message = string.Format("Order#:{0},Barcode:{1},Product:{2},SupProdCode:{3},UnitPrice:{4},UnitSalePrice:{5}",
                    detail.OrderId,
                    detail.Barcode,
                    detail.ProductId,
                    detail.SuppProdCode,
                    detail.UnitPrice,
                    detail.UnitSalePrice);

                this.Log(LogAction.UpdateOrderItemSalePrice, message);
                tx.Complete();

            }
            return 1;

        }
        #endregion

        #region supplier stock movement extract support

        /// <summary>
        /// The supplier extract methods below add no checks or logging of their own. They pass
        /// straight to dataManager, using the shared context.
        /// </summary>
        public List<StockMovementAudits> GetAdjustedStockMovementAudits(List<string> supplierInvoiceNumbers, ExtractStatus status)
        {
            return this.dataManager.GetAdjustedStockMovementAudits(supplierInvoiceNumbers, status);
        }

        public int GetNumberofExtractedAdjustmentsPerSupplierInvoice(string supplierInvoice)
        {
            return this.dataManager.GetNumberofExtractedAdjustmentsPerSupplierInvoice(supplierInvoice);
        }

        public bool AddSupplierFreight(SupplierFreights supplFreight)
        {
            return this.dataManager.AddSupplierFreight(supplFreight);
        }

        public SupplierFreights GetSupplierFreightBySupplierInvoice(string suppInvNo)
        {
            return this.dataManager.GetSupplierFreightBySupplierInvoice(suppInvNo);
        }

        #endregion
    }
}
