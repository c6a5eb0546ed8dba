/*
 * Imports VSO order and dispatch messages into a client database, choosing the client connection
 * from each message's bill-to code and validating ship-to codes before any write. AddOrder checks
 * every supplier product code against the default supplier's phone and accessory code lists. If
 * all codes are known, it writes a purchasing order with phone and accessory details; otherwise it
 * records the whole order as a pre-order, which AddPreOrder does directly. AddDispatch writes a
 * staging header plus detail rows for each dispatch group and marks the purchasing order as
 * dispatched. Each set of writes runs in its own TransactionScope.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Linq;
using System.Transactions;
using ValsaVex.CardFile.Data;
using ValsaVex.External.Brightstar;
using ValsaVex.Internal;
using ValsaVex.Security;
using ValsaVex.Vso.Data;

namespace ValsaVex.Vso
{
    public class VsoManager : BusinessManager
    {
        /// <summary>
        /// The fallback supplier name, and also the supplier whose phone and accessory product code
        /// lists AddOrder checks.
        /// </summary>
        public const string DefaultSupplierName = "Eltera CLOC";
        /// <summary>
        /// Holds the client data context that the shared helper managers and every new row use.
        /// InitManagers creates it from the username.
        /// </summary>
        private VsoDataManager dataManager;
        /// <summary>
        /// Each helper is wrapped in Lazy, so it is built only when an import path first needs it.
        /// </summary>
        private Lazy<AccountManager> accountManager;
        private Lazy<ValsaVexManager> valsaVexManager;
        private Lazy<Maintenance.MaintenanceManager> maintenanceManager;
        private Lazy<Inventory.ProductManager> productManager;
        private Lazy<Purchasing.PurchasingManager> purchasingManager;
        public VsoManager()
        {
            InitManagers();
        }
        public VsoManager(User user)
            : base(user)
        {
            InitManagers(user);
        }
        public VsoManager(User user, string screenName)
            : base(user, screenName)
        {
            InitManagers(user, screenName);
        }
        public AccountManager AccountManager
        {
            get { return accountManager.Value; }
        }
        public ValsaVexManager ValsaVexManager
        {
            get
            {
                // Reading Value builds the manager, and then this manager's client context is
                // attached to it once. If the field's Value was read directly before this,
                // IsValueCreated is already true and the context is never attached.
                if (!valsaVexManager.IsValueCreated)
                    valsaVexManager.Value.ShareClientContext(dataManager.ClientContext);

                return valsaVexManager.Value;
            }
        }
        public Maintenance.MaintenanceManager MaintenanceManager
        {
            get
            {
                // Same share-on-first-access rule as ValsaVexManager.
                if (!maintenanceManager.IsValueCreated)
                    maintenanceManager.Value.ShareClientContext(dataManager.ClientContext);

                return maintenanceManager.Value;
            }
        }
        public Inventory.ProductManager ProductManager
        {
            get
            {
                // Same share-on-first-access rule, so product lookups in AddDispatch run on the
                // shared client context.
                if (!productManager.IsValueCreated)
                    productManager.Value.ShareClientContext(dataManager.ClientContext);

                return productManager.Value;
            }
        }
        public Purchasing.PurchasingManager PurchasingManager
        {
            get
            {
                // Same rule, so the dispatched flag set in AddDispatch goes through the shared
                // context inside the group's transaction.
                if (!purchasingManager.IsValueCreated)
                    purchasingManager.Value.ShareClientContext(dataManager.ClientContext);

                return purchasingManager.Value;
            }
        }
        /// <summary>
        /// Adds a dispatch order into database.
        /// </summary>
        /// <param name="dispatch">The dispatch order to be added.</param>
        /// <exception cref="ArgumentNullException">dispatch is null.</exception>
        /// <exception cref="ArgumentException">One or more properties of dispatch are invalid.</exception>
        public void AddDispatch(OrderHeader dispatch, string nameForDuplicate, out string[] duplicateProductCodes)
        {
            // Assigned first so the out parameter has a value even when no group has order lines.
            // Each group with lines overwrites it, so after the loop it holds only the last such
            // group's duplicates.
            duplicateProductCodes = new string[0];
            dispatch.ThrowIfNull<ArgumentNullException>("dispatch");
            // Each DispatchData is validated, written and committed on its own. A bad group
            // therefore throws after the earlier groups are already committed.
            int dispatchDataCount = dispatch.DispatchData.Count;
            for (var i = 0; i < dispatchDataCount; i++)
            {
                DispatchData dispatchData = dispatch.DispatchData[i];

                string billToCode = dispatchData.BillToCode;
                // An empty or unknown bill-to code throws ArgumentException before this group's
                // transaction opens.
                billToCode.ThrowIfNullOrEmpty<ArgumentException>("BillToCode is null or empty");
                if (!AccountManager.IsValidLogincode(billToCode))
                    throw new ArgumentException(string.Format("invalid BillToCode '{0}'", billToCode));

                // The header, detail rows and dispatched flag commit together only when Complete
                // runs. An exception, or leaving through continue, disposes the scope without
                // committing.
                using (var txn = new TransactionScope())
                {
                    // Points the shared DbFactory at this group's bill-to code before the ship-to
                    // check and the writes, so each group can target a different client
                    // connection.
                    ValsaVex.Db.DbFactory.Instance.ClientConnectionName = billToCode;

                    string shipToCode = dispatchData.ShipToCode;
                    shipToCode.ThrowIfNullOrEmpty<ArgumentException>("ShipToCode is null or empty");
                    if (!ValsaVexManager.IsValidBranchCode(shipToCode))
                        throw new ArgumentException(string.Format("invalid ShipToCode '{0}' for BillToCode '{1}'", shipToCode, billToCode));

                    // A group with no order lines writes nothing, not even a header, and does not
                    // mark the purchasing order.
                    if (dispatchData.OrderLines.Count == 0)
                        continue;

                    var validProductNames = new Dictionary<string, string>();
                    if (dispatchData.OrderLines.Count > 0)
                    {
                        var scopedProductCodes = dispatchData.OrderLines.Select(d => d.ProductCode).ToList();
                        // Looks up names for this group's product codes. nameForDuplicate is
                        // passed through, and the duplicate codes come back through the out
                        // parameter.
                        validProductNames = ProductManager.GetProductNamesBySupplierProductCodes(scopedProductCodes, out duplicateProductCodes, nameForDuplicate);
                    }

                    var dispatchHeader = new DispatchOrderHeaders
                    {
                        CustomerOrderNumber = dispatch.CustomerOrderNumber,
                        OrderDateTime = dispatch.OrderDateTimeText,
                        WarehouseOrderNumber = dispatch.WarehouseOrderNumber,
                        OrderType = dispatch.OrderType,
                        ShipperId = dispatchData.ShipperId,
                        ConsignmentNoteNumber = dispatchData.ConsignmentNoteNumber,
                        BillToCode = dispatchData.BillToCode,
                        ShipToCode = int.Parse(dispatchData.ShipToCode),
                        ImportStatus = string.Empty,
                        ClientContext = this.dataManager.ClientContext,
                    };
                    // Save submits at once, so the database-generated OrderHeaderId is already set
                    // when it is read below.
                    dispatchHeader.Save();

                    decimal dispatchHeaderId = dispatchHeader.OrderHeaderId;

                    List<OrderLine> orderLines = dispatchData.OrderLines;
                    int orderLineCount = orderLines.Count;
                    for (int j = 0; j < orderLineCount; j++)
                    {
                        OrderLine orderLine = orderLines[j];

                        // Joins the serial numbers of the line's devices with commas: two devices
                        // S1 and S2 give "S1,S2". A line with no devices stores an empty string.
                        string serialNumber = string.Empty;
                        if (orderLine.DeviceIds.Count > 0)
                            serialNumber = string.Join(",", orderLine.DeviceIds.Select(d => d.SerialNumber).ToArray());

                        var proDescription = string.Empty;
                        // A line whose product code is blank or has no looked-up name gets an
                        // empty description rather than failing.
                        if (!string.IsNullOrWhiteSpace(orderLine.ProductCode) && validProductNames.ContainsKey(orderLine.ProductCode))
                            proDescription = validProductNames[orderLine.ProductCode];

                        // The explicit cast of the decimal header key to int throws
                        // OverflowException above int.MaxValue. OrderDetailsId numbers the lines
                        // from 1 in input order, so the third line gets 3.
                        var dispatchDetails = new DispatchOrderDetails
                        {
                            OrderHeaderId = (int)dispatchHeaderId,
                            OrderDetailsId = j + 1,
                            ProductCode = orderLine.ProductCode,
                            BrightstarProductCode = orderLine.ProductCode,
                            Qty = orderLine.Qty,
                            CostOfGoodsSold = orderLine.CostOfGoodsSold,
                            QtyOnBackOrder = (short)orderLine.QtyOnBackOrder,
                            SerialNumber = serialNumber,
                            ImportStatus = "S",
                            IsVsoExported = false,
                            ProDescription = proDescription,
                            ClientContext = this.dataManager.ClientContext,
                        };
                        dispatchDetails.Save();
                    }
                    // Runs inside the same scope, so the purchasing order is marked dispatched
                    // only if the staging rows commit too. It is called once for each group that
                    // has lines, always with the dispatch's warehouse order number.
                    PurchasingManager.SetOrderAsDispatchedBySupplierOrderNumber(dispatch.WarehouseOrderNumber.ToString(), true);

                    txn.Complete();
                }
            }
        }
        /// <summary>
        /// Adds an order into database.
        /// </summary>
        /// <param name="order">The order to be added.</param>
        /// <param name="invalidProductCodes">An out parameter that returns the invalid product codes when this method returns false.</param>
        /// <remarks>This method will add phone order to PurchasingManager.AddPhoneOrderDetails(); and accessory order to PurchasingManager.AddAccessoryOrderDetails();</remarks>
        /// <exception cref="ArgumentNullException">order is null.</exception>
        /// <exception cref="ArgumentException">One or more properties of order are invalid.</exception>
        public void AddOrder(OrderHeader order, out string[] invalidProductCodes)
        {
            order.ThrowIfNull<ArgumentNullException>("order");

            string billToCode = order.BillToCode;
            billToCode.ThrowIfNullOrEmpty<ArgumentException>("BillToCode is null or empty");
            // Same bill-to and ship-to checks as AddDispatch, but read through the Lazy fields.
            // Unless the properties were read earlier, these managers are created without the
            // shared client context.
            if (!accountManager.Value.IsValidLogincode(billToCode))
                throw new ArgumentException(string.Format("invalid BillToCode '{0}'", billToCode));

            // Set once for the whole order before the ship-to check, since an order carries a
            // single bill-to code.
            ValsaVex.Db.DbFactory.Instance.ClientConnectionName = billToCode;

            string shipToCode = order.DeliverTo.ShipToCode;
            shipToCode.ThrowIfNullOrEmpty<ArgumentException>("ShipToCode is null or empty");
            if (!valsaVexManager.Value.IsValidBranchCode(shipToCode))
                throw new ArgumentException(string.Format("invalid ShipToCode '{0}' for BillToCode '{1}'", shipToCode, billToCode));

            // If any vendor_product_code is unknown, the order is logged as pre-order
            invalidProductCodes = order.OrderLines.Select(d => d.SupplierProductCode).Distinct().ToArray();
            // validate phone and accessory vendor product code
            var phoneSupplierProductCodes = maintenanceManager.Value.GetPhoneSupplierProductCodes(DefaultSupplierName);
            // Worked example: lines with codes P1, P1, A1 and X9, phone codes {P1} and accessory
            // codes {A1}. The distinct set {P1, A1, X9} becomes {A1, X9} after this filter and
            // {X9} after the accessory filter, so the order becomes a pre-order and X9 is
            // returned.
            invalidProductCodes = invalidProductCodes.Where(d => !phoneSupplierProductCodes.Contains(d)).ToArray();
            // Accessory codes are fetched only when some codes are not phone codes, so this list
            // stays null when every code is a phone code.
            IList<string> accessorySupplierProductCodes = null;
            if (invalidProductCodes.Length > 0)
            {
                accessorySupplierProductCodes = maintenanceManager.Value.GetAccessorySupplierProductCodes(DefaultSupplierName);
                invalidProductCodes = invalidProductCodes.Where(d => !accessorySupplierProductCodes.Contains(d)).ToArray();
            }
            // GetSupplierName never returns null, so HelpAddPreOrder uses this value rather than
            // looking it up again.
            string supplierName = GetSupplierName();
            if (invalidProductCodes.Length == 0)
            {
                // success: all vendor_Product_codes are found in the DB
                using (var txn = new TransactionScope())
                {
                    // add a order header first
                    int headerId = purchasingManager.Value.AddOrder(shipToCode, order.WarehouseOrderNumber.ToString(), order.CustomerOrderNumber.ToString(), supplierName, "VSO Import", "Closed", "Auto");
                    // Lines are split by code membership only. Because every distinct code passed
                    // one of the two lists, each line lands in exactly one of the two detail sets.
                    List<OrderLine> orderLines = order.OrderLines;
                    var phoneOrderDetails = orderLines.Where(d => phoneSupplierProductCodes.Contains(d.SupplierProductCode)).ToList();
                    // add phone order record
                    if (phoneOrderDetails.Count > 0)
                        purchasingManager.Value.AddPhoneOrderDetails(headerId, phoneOrderDetails);
                    // Fewer phone lines than lines means some code was not a phone code, so the
                    // accessory list was loaded above and is not null here.
                    if (phoneOrderDetails.Count < orderLines.Count)
                    {
                        var accessoryOrderDetails = orderLines.Where(d => accessorySupplierProductCodes.Contains(d.SupplierProductCode)).ToList();
                        if (accessoryOrderDetails.Count > 0)
                            purchasingManager.Value.AddAccessoryOrderDetails(headerId, accessoryOrderDetails);
                    }
                    // The purchasing header and both detail sets commit together, and an exception
                    // in any of them discards all of them.
                    txn.Complete();
                }
            }
            else
            {
                //error: there exists at least an invalid SupplierPrd_code -> preorder
                HelpAddPreOrder(order, supplierName);
            }
        }
        /// <summary>
        /// Adds a pre-order into database.
        /// </summary>
        /// <param name="order">The pre-order to be added.</param>
        /// <exception cref="ArgumentNullException">order is null.</exception>
        /// <exception cref="ArgumentException">One or more properties of order are invalid.</exception>
        public void AddPreOrder(OrderHeader order, string supplierName = null)
        {
            // Runs the same bill-to and ship-to validation as AddOrder, then writes a pre-order
            // without checking product codes. A null supplierName lets HelpAddPreOrder resolve
            // one.
            order.ThrowIfNull<ArgumentNullException>("order");

            string billToCode = order.BillToCode;
            billToCode.ThrowIfNullOrEmpty<ArgumentException>("BillToCode is null or empty");
            if (!accountManager.Value.IsValidLogincode(billToCode))
                throw new ArgumentException(string.Format("invalid BillToCode '{0}'", billToCode));

            ValsaVex.Db.DbFactory.Instance.ClientConnectionName = billToCode;

            string shipToCode = order.DeliverTo.ShipToCode;
            shipToCode.ThrowIfNullOrEmpty<ArgumentException>("ShipToCode is null or empty");
            if (!valsaVexManager.Value.IsValidBranchCode(shipToCode))
                throw new ArgumentException(string.Format("invalid ShipToCode '{0}' for BillToCode '{1}'", shipToCode, billToCode));

            HelpAddPreOrder(order, supplierName);
        }
        /// <summary>
        /// Gets any one valid supplier name from database and return it.
        /// </summary>
        /// <returns>A valid supplier name.</returns>
        public string GetSupplierName()
        {
            // Passes the distinct names of all general suppliers as an IN list to the VSO supplier
            // lookup. For example, suppliers A and B with VSO supplier B yield B. No order is
            // imposed, so when several match, the database decides which one returns.
            var supplierNames = dataManager.ClientContext.Suppliers.Select(d => d.Name).Distinct().ToList();
            string supplierName = dataManager.GetAnySupplierNameIn(supplierNames);
            // A null or blank result falls back to the default name, so callers always get a
            // non-empty name.
            if (!string.IsNullOrWhiteSpace(supplierName))
                return supplierName;

            return DefaultSupplierName;
        }
        private void HelpAddPreOrder(OrderHeader order, string supplierName = null)
        {
            if (supplierName == null)
                supplierName = GetSupplierName();

            // The timestamp and the branch and plan template lookups are taken before the
            // transaction opens, so they are read outside it.
            DateTime currentTime = DateTime.Now;
            string branchName = valsaVexManager.Value.GetBranchName(order.DeliverTo.ShipToCode);
            string planTemplate = accountManager.Value.GetCurrentPlanTemplateName();
            using (var txn = new TransactionScope())
            {
                DeliverTo deliverTo = order.DeliverTo;
                // Import status "F" goes on the header. The warehouse order number is reused as
                // the supplier PO number on the header and on every line.
                var orderHeader = new PoOrderHeaders
                {
                    OrderType = order.OrderType,
                    CustomerOrderNumber = order.CustomerOrderNumber.ToString(),
                    WarehouseOrderNumber = order.WarehouseOrderNumber,
                    OrderDateTime = order.OrderDateTimeText,
                    BillToCode = order.BillToCode,
                    ImportStatus = "F",
                    ShipToCode = deliverTo.ShipToCode,
                    SupplierInfo = supplierName,
                    PlanTemplate = planTemplate,
                    IsOrderCompleted = false,
                    SupplierPoNumber = order.WarehouseOrderNumber.ToString(),
                    CreatedDate = currentTime,
                    BranchName = branchName,
                    ClientContext = this.dataManager.ClientContext,
                };
                // Saved before the lines so that its generated OrderHeaderId can be stored as each
                // line's OrderDetailsId.
                orderHeader.Save();

                var orderDetailsId = orderHeader.OrderHeaderId;
                List<OrderLine> orderLines = order.OrderLines;
                int orderLineCount = orderLines.Count;
                for (int i = 0; i < orderLineCount; i++)
                {
                    OrderLine orderLine = orderLines[i];

                    // RowId numbers lines from 1 in input order, and Qty is narrowed to short with
                    // an explicit cast.
                    var orderDetail = new PoOrderLines
                    {
                        RowId = i + 1,
                        OrderDetailsId = orderDetailsId,
                        Upc = orderLine.Upc,
                        Description = orderLine.Description,
                        SupplierProductCode = orderLine.SupplierProductCode,
                        Qty = (short)orderLine.Qty,
                        Unit = orderLine.Unit,
                        UnitCost = orderLine.UnitCost,
                        TotalCost = orderLine.TotalCost,
                        IsOrderLineResolved = false,
                        SupplierPoNumber = order.WarehouseOrderNumber.ToString(),
                        PlanTemplate = planTemplate,
                        ClientContext = this.dataManager.ClientContext,
                    };
                    orderDetail.Save();
                }
                // The header and all its lines commit together; an exception while saving any line
                // discards the header as well.
                txn.Complete();
            }
        }
        /// <summary>
        /// With no user, the username stays null and the data manager is built with it.
        /// AccountManager uses its parameterless constructor, while the other helpers are built by
        /// CreateLazyInstance from the user and screen name.
        /// </summary>
        private void InitManagers(User user = null, string screenName = null)
        {
            string username = null;
            if (user != null)
                username = user.Username;

            this.dataManager = new VsoDataManager(username);
            this.accountManager = new Lazy<AccountManager>();
            this.valsaVexManager = CreateLazyInstance<ValsaVexManager>(user, screenName);
            this.maintenanceManager = CreateLazyInstance<Maintenance.MaintenanceManager>(user, screenName);
            this.productManager = CreateLazyInstance<Inventory.ProductManager>(user, screenName);
            this.purchasingManager = CreateLazyInstance<Purchasing.PurchasingManager>(user, screenName);
        }
    }
}
