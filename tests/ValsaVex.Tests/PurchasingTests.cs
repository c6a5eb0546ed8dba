/*
 * Covers purchase orders and the XML order, pre-order and dispatch notices. Each test makes a
 * fresh branch through BranchTestData and seeds a small catalogue of an accessory, a phone and the
 * supplier's code for it straight into the database. Orders are then built through
 * PurchasingManager, or through VsoManager from notices read with XmlSerializer, and the stored
 * Orders, OrderDetails and notice tables are read back. Notice() rewrites every ship-to code to
 * the new branch's code, so the fixed XML files land on this test's branch. The tests expect order
 * ids of the branch code followed by a per-branch count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ValsaVex.Db;
using ValsaVex.External.Brightstar;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.Purchasing;
using ValsaVex.Purchasing.Data;
using ValsaVex.Security;
using ValsaVex.Vso;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Purchase orders (PurchasingManager) and Brightstar order, pre-order and dispatch
    /// notices (VsoManager), the notices read from Data/Brightstar/*.xml by the library's own
    /// External.Brightstar classes.
    /// </summary>
    public class PurchasingTests
    {
        /// <summary>
        /// Notice files are looked up under the test run's base directory.
        /// </summary>
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Brightstar");

        public PurchasingTests()
        {
            Database.EnsureCreated();
            // The bill-to check on pre-orders accepts this same default name, as the last test
            // shows.
            DbFactory.Instance.ClientConnectionName = DbFactory.DefaultClientDbConnectionName;
            BranchTestData.EnsureCompany();
        }

        private static PurchasingManager Purchasing()
        {
            return new PurchasingManager(User.CreateSystemUser(), "Purchase Orders");
        }

        /// <summary>An accessory (AccTypeList) and a phone (PhTypeList + RefSuppProdCode) that the supplier sells.</summary>
        private static void AddCatalogue(string supplier, string accessoryCode, string accessoryName, string phoneCode, string phoneName)
        {
            using (var db = Database.Client())
            {
                // The barcode is "b" plus the lower-cased code, so "ACC" + u is stored as "bacc" +
                // u.
                db.AccTypeLists.InsertOnSubmit(new AccTypeList { AccBarcode = "b" + accessoryCode.ToLower(), Type = accessoryName, SupName = supplier, SupProdCode = accessoryCode, Gst = 10m });
                db.PhTypeLists.InsertOnSubmit(new PhTypeList { Type = phoneName, Gst = 10m, SupProdCode = phoneCode, Manufacturer = "Maker" });
                // The phone is tied to the supplier through its product code with colour Black,
                // which is carried onto the order line.
                db.RefSuppProdCodes.InsertOnSubmit(new RefSuppProdCodes { SupplierId = supplier, PhType = phoneName, SupProdCode = phoneCode, Color = "Black", Phone = true });
                db.SubmitChanges();
            }
        }

        private static OrderLine Line(string code, int qty, decimal cost)
        {
            return new OrderLine { SupplierProductCode = code, Qty = qty, UnitCost = cost };
        }

        [Fact]
        public void Order_gets_a_branch_numbered_id_phone_and_accessory_lines_at_cost_plus_gst()
        {
            string u = BranchTestData.Tag(), supplier = "Supp " + u;
            var branch = BranchTestData.NewBranch();
            AddCatalogue(supplier, "ACC" + u, "Case " + u, "PH" + u, "Phone " + u);
            var pm = Purchasing();

            int first = pm.AddOrder(branch.PCode, "SO" + u, "PO" + u, supplier, "memo", "Open", "emp1");
            int second = pm.AddOrder(branch.PCode, "SO2" + u, "PO2" + u, supplier, "", "Open", "emp1");
            pm.AddAccessoryOrderDetails(first, new List<OrderLine> { Line("ACC" + u, 3, 100m) });
            pm.AddPhoneOrderDetails(first, new List<OrderLine> { Line("PH" + u, 2, 500m) });

            // A new branch's first order is the branch code followed by "1", and the second by
            // "2".
            Assert.Equal(int.Parse(branch.PCode + "1"), first);
            Assert.Equal(int.Parse(branch.PCode + "2"), second);
            using (var db = Database.Client())
            {
                var order = db.Orders.Single(o => o.OrderId == first);
                Assert.Equal(branch.Name, order.DlvrBranch);
                Assert.Equal("SO" + u, order.SupplierOrderNumber);
                Assert.Equal("PO" + u, order.SupplierPoNumber);
                // A new order is stored as approved and not yet dispatched.
                Assert.True(order.Approved);
                Assert.False(order.IsDispatchValid);
                var lines = db.OrderDetails.Where(d => d.OrderId == first).OrderBy(d => d.ProductType).ToList();
                Assert.Equal(2, lines.Count);
                var accessory = lines.Single(d => d.SuppProdCode == "ACC" + u);
                Assert.Equal("Case " + u, accessory.ProductId);
                Assert.Equal("bacc" + u, accessory.Barcode);
                Assert.Equal(3, accessory.Quantity);
                // The unit cost of 100 with 10% GST is stored as 110, Tax holds the rate, and the
                // order memo is copied to the line.
                Assert.Equal(110m, accessory.UnitPrice);
                Assert.Equal(10m, accessory.Tax);
                Assert.Equal("memo", accessory.Notes);
                var phone = lines.Single(d => d.SuppProdCode == "PH" + u);
                Assert.Equal("Phone " + u, phone.ProductId);
                Assert.Equal("Black", phone.Color);
                // The phone line follows the same rule: 500 plus 10% gives 550.
                Assert.Equal(550m, phone.UnitPrice);
                Assert.NotEqual(accessory.ProductType, phone.ProductType);
            }
            // Only products that have an outstanding order come back: the case has one, the other
            // name has none.
            Assert.Equal(new Dictionary<int, string> { { 1, "Case " + u } }, pm.GetProductsWithOutstandingOrder(new Dictionary<int, string> { { 1, "Case " + u }, { 2, "Other " + u } }));
        }

        [Fact]
        public void Unknown_branch_or_phone_code_is_refused_and_writes_nothing()
        {
            string u = BranchTestData.Tag(), supplier = "Supp " + u;
            var branch = BranchTestData.NewBranch();
            AddCatalogue(supplier, "ACC" + u, "Case " + u, "PH" + u, "Phone " + u);
            var pm = Purchasing();

            Assert.Throws<ArgumentException>(() => pm.AddOrder(BranchTestData.NewCode(), "SO" + u, "PO" + u, supplier, "", "Open", "e"));
            int id = pm.AddOrder(branch.PCode, "SO" + u, "PO" + u, supplier, "", "Open", "e");
            // A batch with one good and one unknown phone code fails as a whole, and the exception
            // names the bad code.
            var error = Assert.Throws<InvalidOperationException>(() => pm.AddPhoneOrderDetails(id, new List<OrderLine> { Line("PH" + u, 1, 1m), Line("NOPE" + u, 1, 1m) }));

            Assert.Contains("NOPE" + u, error.Message);
            using (var db = Database.Client())
            {
                // Not even the valid line is written.
                Assert.False(db.OrderDetails.Any(d => d.OrderId == id));
            }
        }

        [Fact]
        public void Dispatch_flag_follows_the_toggle_and_supplier_freight_is_added_then_updated()
        {
            string u = BranchTestData.Tag();
            var branch = BranchTestData.NewBranch();
            var pm = Purchasing();
            int id = pm.AddOrder(branch.PCode, "SO" + u, "PO" + u, "Supp " + u, "", "Open", "e");
            // Each read opens a new context, so it sees the value committed by any manager.
            Func<bool> dispatched = () => { using (var db = Database.Client()) return db.Orders.Single(o => o.OrderId == id).IsDispatchValid; };

            pm.SetOrderAsDispatchedBySupplierOrderNumber("SO" + u);
            Assert.True(dispatched());
            // Without the second argument the flag is set; passing false clears it.
            Purchasing().SetOrderAsDispatchedBySupplierOrderNumber("SO" + u, false);
            Assert.False(dispatched());

            Assert.True(pm.AddSupplierFreight(new SupplierFreights { SupplierInvoiceNumber = "INV" + u, FreightCost = 12.5, TaxPercentage = 10m }));
            // A second freight for the same supplier invoice replaces the first, leaving one row
            // holding 20 and 15.
            Assert.True(Purchasing().AddSupplierFreight(new SupplierFreights { SupplierInvoiceNumber = "INV" + u, FreightCost = 20, TaxPercentage = 15m }));
            var freight = Purchasing().GetSupplierFreightBySupplierInvoice("INV" + u);
            Assert.Equal(20, freight.FreightCost);
            Assert.Equal(15m, freight.TaxPercentage);
            using (var db = Database.Client())
            {
                Assert.Equal(1, db.SupplierFreights.Count(f => f.SupplierInvoiceNumber == "INV" + u));
            }
        }

        // ---- Brightstar notices ----

        private static OrderHeader Notice(string file, string shipTo)
        {
            // Deserializes the envelope and takes its single order header.
            MessageEnvelope envelope;
            using (var stream = File.OpenRead(Path.Combine(DataDir, file)))
            {
                envelope = (MessageEnvelope)new XmlSerializer(typeof(MessageEnvelope)).Deserialize(stream);
            }
            var header = envelope.OrderNotification.OrderHeaders.Single();
            // Both the delivery address and each dispatch entry are overwritten when present, so
            // every part of the notice points at the given branch.
            if (header.DeliverTo != null) header.DeliverTo.ShipToCode = shipTo;
            if (header.DispatchData != null) header.DispatchData.ForEach(d => d.ShipToCode = shipTo);
            return header;
        }

        [Fact]
        public void Order_notice_with_known_codes_becomes_a_purchase_order_and_its_dispatch_notice_is_stored_and_marks_it()
        {
            var branch = BranchTestData.NewBranch();
            // The catalogue uses the default supplier name and the notice's product codes, so
            // every line resolves.
            AddCatalogue(VsoManager.DefaultSupplierName, "BS-CASE-X", "Phone X case", "BS-PHX-64", "Phone X 64GB");
            var order = Notice("Order.xml", branch.PCode);
            var vso = new VsoManager(User.CreateSystemUser(), "VSO");
            string[] invalid, duplicates;

            // Unknown product codes are reported in invalid rather than thrown.
            vso.AddOrder(order, out invalid);

            Assert.Empty(invalid);
            int orderId;
            using (var db = Database.Client())
            {
                var po = db.Orders.Single(o => o.SupplierPoNumber == "7001");
                orderId = po.OrderId;
                Assert.Equal(int.Parse(branch.PCode + "1"), orderId);
                Assert.Equal("880001", po.SupplierOrderNumber);
                Assert.Equal(VsoManager.DefaultSupplierName, po.SupplierId);
                // An order created from a notice is stored as Closed and not yet dispatched.
                Assert.Equal("Closed", po.Status);
                var lines = db.OrderDetails.Where(d => d.OrderId == orderId).ToList();
                Assert.Equal(550m, lines.Single(d => d.SuppProdCode == "BS-PHX-64").UnitPrice);
                Assert.Equal(2, lines.Single(d => d.SuppProdCode == "BS-PHX-64").Quantity);
                Assert.Equal(22m, lines.Single(d => d.SuppProdCode == "BS-CASE-X").UnitPrice);
                Assert.False(po.IsDispatchValid);
            }

            // Storing the dispatch notice reports repeated entries in duplicates.
            new VsoManager(User.CreateSystemUser(), "VSO").AddDispatch(Notice("Dispatch.xml", branch.PCode), null, out duplicates);

            Assert.Empty(duplicates);
            using (var db = Database.Client())
            {
                var header = db.VsoDispatchOrderHeaders.Single(h => h.CustomerOrderNumber == 7001);
                Assert.Equal("CN-55501", header.ConsignmentNoteNumber);
                // The header's ship-to is the branch code stored as a number.
                Assert.Equal(int.Parse(branch.PCode), header.ShipToCode);
                var details = db.VsoDispatchOrderDetails.Where(d => d.OrderHeaderId == (int)header.OrderHeaderId).OrderBy(d => d.OrderDetailsId).ToList();
                Assert.Equal(new int?[] { 1, 2 }, details.Select(d => d.OrderDetailsId));
                // The phone's serials are joined with a comma. Its description is the catalogue
                // type with the colour in parentheses.
                Assert.Equal("359000000000011,359000000000029", details[0].SerialNumber);
                Assert.Equal("Phone X 64GB (Black)", details[0].ProDescription);
                // The accessory has no serials and gets an empty string rather than null, with one
                // unit on back order.
                Assert.Equal("", details[1].SerialNumber);
                Assert.Equal("Phone X case", details[1].ProDescription);
                Assert.Equal((short?)1, details[1].QtyOnBackOrder);
                // Storing the dispatch also sets the matching purchase order's dispatch flag.
                Assert.True(db.Orders.Single(o => o.OrderId == orderId).IsDispatchValid);
            }
        }

        [Fact]
        public void Order_notice_with_an_unknown_code_is_kept_as_a_pre_order_and_bad_codes_are_refused()
        {
            var branch = BranchTestData.NewBranch();
            // No catalogue is seeded here, so the notice cannot become a purchase order and is
            // kept as a pre-order instead.
            var order = Notice("PreOrder.xml", branch.PCode);
            var vso = new VsoManager(User.CreateSystemUser(), "VSO");
            string[] invalid;

            vso.AddOrder(order, out invalid);

            Assert.Contains("BS-PHY-128", invalid);
            using (var db = Database.Client())
            {
                Assert.False(db.Orders.Any(o => o.SupplierPoNumber == "7002"));
                var header = db.VsoPoOrderHeaders.Single(h => h.CustomerOrderNumber == "7002");
                Assert.Equal("880002", header.SupplierPoNumber);
                Assert.Equal(branch.Name, header.BranchName);
                Assert.Equal("F", header.ImportStatus);
                Assert.False(header.IsOrderCompleted);
                // Lines are tied to their header through OrderDetailsId holding the header's
                // OrderHeaderId, and are read in RowId order.
                var lines = db.VsoPoOrderLines.Where(l => l.OrderDetailsId == header.OrderHeaderId).OrderBy(l => l.RowId).ToList();
                Assert.Equal(new[] { "BS-PHX-64", "BS-PHY-128" }, lines.Select(l => l.SupplierProductCode));
                Assert.Equal((short?)4, lines[1].Qty);
                Assert.Equal(650.50m, lines[1].UnitCost);
            }

            order.BillToCode = "nobody";
            // A bill-to code other than the client connection name is refused.
            Assert.Throws<ArgumentException>(() => vso.AddPreOrder(order));
            order.BillToCode = DbFactory.DefaultClientDbConnectionName;
            order.DeliverTo.ShipToCode = BranchTestData.NewCode();
            // With a valid bill-to, an unknown ship-to branch code is still refused.
            Assert.Throws<ArgumentException>(() => vso.AddPreOrder(order));
        }
    }
}
