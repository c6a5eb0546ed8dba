/*
 * Reads and updates purchasing data (orders, order details, stock movement audits and supplier
 * freight) through the inherited ClientContext. Most methods run a single LINQ query built from
 * predicate helpers on the entity classes. Several lookups run inside CreateNoLockTransaction so
 * the read happens within that scope. The dispatch and freight methods write back through
 * SubmitChanges on the context that loaded or received the entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.Purchasing.Data;
using System.Data.SqlClient;

namespace ValsaVex.Purchasing
{
    public class PurchasingDataManager : DataManager
    {
        public PurchasingDataManager()
            : base()
        {
        }
        public PurchasingDataManager(string username)
            : base(username)
        {
        }
        public int? GetMaxBranchOrderId(string branchCode)
        { 
          
            // Casting to int? makes Max return null instead of failing when no order matches the
            // branch code.
            return ClientContext.Orders.Where(Orders.OrderIdStartsWith(branchCode)).Max(d => (int?)d.OrderId);
            
        }
        public Orders GetOrder(int id)
        { 
            // SingleOrDefault gives null when nothing matches but fails if two orders share the
            // id.
            return ClientContext.Orders.Where(Orders.IdIs(id)).SingleOrDefault();
        }

        public OrderDetails GetOrderDetail(int id)
        { 
            // The context is kept in a local so the returned detail carries the same context it
            // was loaded through.
            var context = ClientContext;
            var item = context.OrderDetails.Where(OrderDetails.IdIs(id)).SingleOrDefault();
            if (item != null) { item.ClientContext = context; }
            return item;
        }

        public List<string> GetProductNamesWithOutstandingOrder(string[] productNames)
        {
            // An order line counts as outstanding while ordered quantity exceeds quantity received
            // (10 ordered, 4 received is kept; 10 and 10 is not). With no Distinct, a product
            // appears once per outstanding line.
            return ClientContext.OrderDetails
                .Where(d => productNames.Contains(d.ProductId) && d.Quantity > d.TotQtyReceived)
                .Select(d => d.ProductId)
                .ToList();
        }

        /// <summary>
        /// Sets IsDispatchValid to toggle on every order with this supplier order number. The
        /// return value counts orders, while orderIds holds distinct ids, so three orders sharing
        /// two ids return 3 with a two-element array.
        /// </summary>
        public int UpdateOrderAsDispatchedBySupplierOrderNumber(string number, out int[] orderIds, bool toggle = true)
        {
            // orderIds stays empty when nothing matches, so callers never get null.
            orderIds = new int[0];
            var context = ClientContext;
            var orders = context.Orders
                .Where(Orders.SupplierOrderNumberIs(number))
                .ToList();
            var ordersCount = orders.Count;
            for (var i = 0; i < ordersCount; i++)
            {
                orders[i].IsDispatchValid = toggle;
            }
            context.SubmitChanges();
            if (ordersCount > 0)
            {
                orderIds = orders
                    .Select(Orders.GetOrderId().Compile())
                    .Distinct()
                    .ToArray();
            }
            return ordersCount;
        }

        public Orders GetOrderByPONumber(string orderponumber)
        {
            using (CreateNoLockTransaction())
            {
                // Take(1) before SingleOrDefault keeps duplicate PO numbers from failing and
                // returns the first row.
                return ClientContext.Orders.Where(Orders.SupplierPoNumberIs(orderponumber)).Take(1).SingleOrDefault();
            }
        }

        public StockMovementAudits GetPurchasesStockMovementBySupplierInvoice(string supplierInvoiceNumber)
        {
            return ClientContext.StockMovementAudits.Where(StockMovementAuditsPredicate.SupplierInvoiceNumberIs(supplierInvoiceNumber)).FirstOrDefault<StockMovementAudits>();
        }

        public List<StockMovementAudits> GetAdjustedStockMovementAudits(List<String> SupplierInvoicesList, ExtractStatus status)
        {
            List<StockMovementAudits> stockAudits = null;
            using (CreateNoLockTransaction())
            {
                // Step one keeps only the given invoices whose purchase audits are marked
                // CANNOT_EXTRACT.
                var originalSupplierInvoices = ClientContext.StockMovementAudits
                    .Where(StockMovementAuditsPredicate.ExtractStatusIs((int)ExtractStatus.CANNOT_EXTRACT))
                    .Where(StockMovementAuditsPredicate.SupplierInvoiceNumbersAre(SupplierInvoicesList))
                    .Where(StockMovementAuditsPredicate.MovementEventIs(StockMovementEvent.PURCHASE))
                    .Select(x => x.SupplierInv).Distinct().ToList<String>();
                if (originalSupplierInvoices != null && originalSupplierInvoices.Count > 0)
                {
                    // Step two fetches edit adjustments with the requested status for those
                    // invoices.
                    stockAudits = ClientContext.StockMovementAudits
                        .Where(StockMovementAuditsPredicate.ExtractStatusIs((int)status))
                        .Where(StockMovementAuditsPredicate.SupplierInvoiceNumbersAre(originalSupplierInvoices))
                        .Where(StockMovementAuditsPredicate.MovementEventIs(StockMovementEvent.EDIT))
                        .Where(StockMovementAuditsPredicate.IsAdjustment(true)).ToList<StockMovementAudits>();
                }
            }
            // Null, not an empty list, is returned when step one finds no invoice.
            return stockAudits;
        }

        public int GetNumberofExtractedAdjustmentsPerSupplierInvoice(string supplierInvoice)
        {
            int numberofAdjustments = 0;
            using (CreateNoLockTransaction())
            {
                // Counts edit adjustments marked CANNOT_EXTRACT whose original supplier invoice
                // matches; no match yields 0.
                var adjustments = ClientContext.StockMovementAudits
                    .Where(StockMovementAuditsPredicate.ExtractStatusIs((int)ExtractStatus.CANNOT_EXTRACT))
                    .Where(StockMovementAuditsPredicate.OriginalSupplierInvoiceIs(supplierInvoice))
                    .Where(StockMovementAuditsPredicate.MovementEventIs(StockMovementEvent.EDIT))
                    .Where(StockMovementAuditsPredicate.IsAdjustment(true)).ToList<StockMovementAudits>();
                if (adjustments != null && adjustments.Count > 0)
                {
                    numberofAdjustments = adjustments.Count;
                }
            }
            return numberofAdjustments;
        }

        public bool AddSupplierFreight(SupplierFreights supplFreight)
        {
            var context = ClientContext;
            // Acts as an upsert keyed on the supplier invoice number.
            var supplierFreight = GetSupplierFreightBySupplierInvoice(supplFreight.SupplierInvoiceNumber);
            if (supplierFreight != null)
            {
                // Only freight cost and tax percentage are copied onto an existing record.
                supplierFreight.FreightCost = supplFreight.FreightCost;
                supplierFreight.TaxPercentage = supplFreight.TaxPercentage;
            }
            else
            {
                context.SupplierFreights.InsertOnSubmit(supplFreight);
            }
            context.SubmitChanges();
            // True is returned whenever SubmitChanges completes.
            return true;
        }

        public SupplierFreights GetSupplierFreightBySupplierInvoice(String suppInvNo)
        {
            SupplierFreights supplierfreight = null;
            using (CreateNoLockTransaction())
            {
                supplierfreight = ClientContext.SupplierFreights.Where(SupplierFreightsPredicate.SupplierInvoiceNumberIs(suppInvNo)).FirstOrDefault<SupplierFreights>();
            }
            return supplierfreight;
        }

    }
}
