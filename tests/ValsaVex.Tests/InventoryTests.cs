/*
 * Tests of the inventory layer against a database that Database.EnsureCreated sets up, with every
 * test building its rows from a random eight-character tag so barcodes, names and codes from
 * different tests and runs do not clash. Helpers build an AccTypeList from a tag, add it through
 * CatalogueListAddNewEntries, and read it back by barcode through a fresh client. Stock helpers
 * save Stocks rows through StockSave. The constructor makes sure a branch profile exists, and
 * tests compare product profiles against it. The tests then follow products through updates,
 * duplicate checks, groups, stock reservations, a sale and bundles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Inventory;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance;
using Xunit;
using GroupEntity = ValsaVex.Inventory.Entity.RefProductGroup;

namespace ValsaVex.Tests
{
    /// <summary>
    /// The product catalogue, product groups, stock and reservations, and bundles
    /// through InventoryDataManager, ProductManager, MaintenanceDataManager, StockList and
    /// BundleProductList against the SQL Server stand-in.
    /// </summary>
    public class InventoryTests
    {
        /// <summary>
        /// ID of the branch profile found or created in the constructor. Tests compare its string
        /// form with the BranchProfileID string on product profiles.
        /// </summary>
        private readonly int branchProfileId;

        public InventoryTests()
        {
            // Runs before the first Client so the tables queried below exist.
            Database.EnsureCreated();
            using (var db = Database.Client())
            {
                // CatalogueListAddNewEntries gives every new product a profile per branch profile.
                var profile = db.BranchProfiles.FirstOrDefault();
                // A profile is inserted only when the table is empty. Otherwise the first existing
                // one is used, so the ID can differ between databases.
                if (profile == null)
                {
                    profile = new BranchProfiles { BranchProfileType = "Retail" };
                    db.BranchProfiles.InsertOnSubmit(profile);
                    db.SubmitChanges();
                }
                branchProfileId = profile.BranchProfileID;
            }
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, and the first eight become the tag,
        /// e.g. "3f2a9c1e".
        /// </summary>
        private static string U() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Every identifying field is built from the tag: tag "ab12" gives barcode "Bab12", type
        /// "Prod ab12" and supplier code "Sab12". Sale price 10 and purchase price 4 are the
        /// defaults that later price and total checks rely on.
        /// </summary>
        private static AccTypeList NewProduct(string tag, string group = "", decimal price = 10m, string cat0 = "")
        {
            return new AccTypeList
            {
                AccBarcode = "B" + tag, Type = "Prod " + tag, Description = "Desc " + tag, SupName = "Sup" + tag, Cat0 = cat0,
                SupProdCode = "S" + tag, ProdGroupId = group, AccSalePrice = price, AccPurchPrice = 4m, Gst = 10m
            };
        }

        /// <summary>
        /// Opens a new client on each call so it sees what the managers stored. SingleOrDefault
        /// returns null when no row matches and throws when two rows share the barcode.
        /// </summary>
        private static AccTypeList Stored(string barcode)
        {
            using (var db = Database.Client()) return db.AccTypeLists.SingleOrDefault(a => a.AccBarcode == barcode);
        }

        /// <summary>
        /// The row is reloaded after the add, so the returned Product carries stored values such as
        /// its Id, which the bundle tests compare.
        /// </summary>
        private static Product AddProduct(AccTypeList item)
        {
            Assert.True(new InventoryDataManager("tester").CatalogueListAddNewEntries(new List<AccTypeList> { item }));
            return Stored(item.AccBarcode).ToProduct();
        }

        // ---- product catalogue ----

        [Fact]
        public void NewProduct_IsStoredWithBranchProfile_AndFoundBySearch()
        {
            var t = U();
            Assert.True(new InventoryDataManager("tester").CatalogueListAddNewEntries(new List<AccTypeList> { NewProduct(t) }));

            using (var db = Database.Client())
            {
                // Single fails if the add made no profile or more than one for this type name. The
                // checks after it expect the defaults MinStock 1 and MaxStock 5.
                var profile = db.AccTypeProfiles.Single(p => p.AccType == "Prod " + t);
                Assert.Equal(branchProfileId.ToString(), profile.BranchProfileID);
                Assert.Equal(1, profile.MinStock);
                Assert.Equal(5, profile.MaxStock);
            }
            // Searching by the tagged type name matches only this product, and Code and
            // SupplierCode come from the barcode and the supplier product code.
            var found = new ProductManager("tester").SearchProducts("Prod " + t);
            var p1 = Assert.Single(found);
            Assert.Equal("B" + t, p1.Code);
            Assert.Equal("S" + t, p1.SupplierCode);
            Assert.Equal(10m, p1.SalePrice);

            // A catalogue row with no LastModified is left out of the change list instead of failing it.
            using (var db = Database.Client())
            {
                db.AccTypeLists.Single(a => a.AccBarcode == "B" + t).LastModified = null;
                db.SubmitChanges();
            }
            // The call must return a list for DoesNotContain to run, so a throw on the null date
            // fails the test.
            Assert.DoesNotContain(new MaintenanceDataManager().GetProductCatalogueListByDatemodified(DateTime.Today.AddDays(-1)), a => a.AccBarcode == "B" + t);
        }

        [Fact]
        public void BatchUpdate_AppliesNewerEntries_AndSkipsOlderOnes()
        {
            var a = U(); var b = U();
            AddProduct(NewProduct(a));
            AddProduct(NewProduct(b));

            // Against the rows just added, newer is five minutes later and older two days earlier.
            // So a's price moves from 10 to 12, while b keeps 10 instead of 99.
            var newer = NewProduct(a, price: 12m); newer.LastModified = DateTime.Now.AddMinutes(5);
            var older = NewProduct(b, price: 99m); older.LastModified = DateTime.Now.AddDays(-2);
            Assert.True(new InventoryDataManager("tester").CatalogueListForUpdate(new List<AccTypeList> { newer, older }));

            Assert.Equal(12m, Stored("B" + a).AccSalePrice);
            Assert.Equal(10m, Stored("B" + b).AccSalePrice);

            // The update resets the product's own profile per branch; it adds none.
            newer.LastModified = DateTime.Now.AddMinutes(10);
            // LastModified is moved to ten minutes ahead, past the five used before, so the entry
            // is newer again than the stored row.
            Assert.True(new InventoryDataManager("tester").CatalogueListForUpdate(new List<AccTypeList> { newer }));
            using (var db = Database.Client())
                Assert.All(db.AccTypeProfiles.Where(p => p.AccType == "Prod " + a).GroupBy(p => p.BranchProfileID).ToList(), g => Assert.Single(g));
            // MinStock 1 shows the reset profile holds the default value again.
            Assert.Equal(1, new InventoryDataManager().GetCatalogueProfileByBranchCodeandTypeName(branchProfileId.ToString(), "Prod " + a).MinStock);

            // A batch update stores a changed type.
            newer.Type = "Batch " + a; newer.LastModified = DateTime.Now.AddMinutes(15);
            // Fifteen minutes keeps this entry newer than the ten-minute update it follows.
            Assert.True(new InventoryDataManager("tester").CatalogueListForUpdate(new List<AccTypeList> { newer }));
            Assert.Equal("Batch " + a, Stored("B" + a).Type);

            // A single update to a type no branch has a profile for yet gives each branch one.
            var single = Stored("B" + b); single.Type = "Renamed " + b;
            Assert.True(new InventoryDataManager("tester").CatalogueListForUpdateSingle(single));
            // The new profile is found by the branch ID as a string and the renamed type, with the
            // defaults 1 and 5.
            var added = new InventoryDataManager().GetCatalogueProfileByBranchCodeandTypeName(branchProfileId.ToString(), "Renamed " + b);
            Assert.Equal(1, added.MinStock);
            Assert.Equal(5, added.MaxStock);
        }

        [Fact]
        public void DuplicateBarcodeAndSupplierCode_AreRefused()
        {
            var t = U();
            AddProduct(NewProduct(t));
            var idm = new InventoryDataManager("tester");

            // New barcodes: only the one already in the catalogue is reported.
            Assert.Single(idm.ValidateCatalogueItemListByBarCodeExist(new List<string> { "B" + t, "Bnew" + t }));
            Assert.Empty(idm.ValidateCatalogueItemListByBarCodeExist(new List<string> { "Bnew" + t }));
            // The padded " S…" code still counts as existing, so supplier codes match after
            // surrounding spaces are trimmed.
            Assert.Single(idm.ValidateCatalogueSupplierProductCodeExists(new List<string> { " S" + t + " ", "Snew" + t }));
            Assert.Empty(idm.ValidateCatalogueSupplierProductCodeExists(new List<string> { "Snew" + t }));

            // On edit the product's own row does not count; any other barcode does, whatever the case.
            Assert.Empty(idm.ValidateSupplierProductCodeByBarCode("B" + t, "S" + t));
            // The upper-cased code under another barcode still conflicts once, so the comparison
            // ignores case.
            Assert.Single(idm.ValidateSupplierProductCodeByBarCode("Bother" + t, ("S" + t).ToUpper()));

            // The POS API add refuses a barcode already in the catalogue and leaves the stored row alone.
            Assert.Null(new MaintenanceDataManager("api").AddProductInformation(NewProduct(t, price: 99m)));
            // The price stays 10, not the refused entry's 99.
            Assert.Equal(10m, Stored("B" + t).AccSalePrice);
            // Tag "P"+t gives the new barcode "BP"+t, so this add goes through and returns a
            // result.
            Assert.NotNull(new MaintenanceDataManager("api").AddProductInformation(NewProduct("P" + t)));
        }

        // ---- product groups and categories ----

        [Fact]
        public void ProductGroup_IsCreated_AndItsSpeedButtonProductsListed()
        {
            var t = U();
            // SpeedButtonRegion "Top" is the value GetSpeedButtonProducts(Top) matches below.
            var created = new InventoryDataManager("tester").CreateProductGroupData(new GroupEntity
            {
                ProdGroup = "Grp" + t, Cat0 = "Cat" + t, SpeedButtonRegion = "Top", Colour = "Red", GST = 10m
            });
            Assert.NotNull(created);
            // A positive GroupId shows the returned entity carries the stored key that the rename
            // test later uses.
            Assert.True(created.GroupId > 0);
            // The product joins the group through ProdGroupId holding the group name, not the
            // GroupId.
            AddProduct(NewProduct(t, "Grp" + t, cat0: "Cat" + t));

            var pm = new ProductManager("tester");
            // The group is found by name, and its Cat0 is returned as MasterName.
            Assert.Equal("Cat" + t, pm.GetCategoryByName("Grp" + t).MasterName);
            var top = pm.GetSpeedButtonProducts(Ui.SpeedButtonRegion.Top);
            Assert.Contains(top, p => p.Code == "B" + t);
            // A product in a Top group is not listed under Bottom.
            Assert.DoesNotContain(pm.GetSpeedButtonProducts(Ui.SpeedButtonRegion.Bottom), p => p.Code == "B" + t);
        }

        [Fact]
        public void GroupRename_MovesItsProducts_AndMasterRenameReachesGroupsAndProducts()
        {
            var t = U();
            var group = new InventoryDataManager("tester").CreateProductGroupData(new GroupEntity { ProdGroup = "Old" + t, Cat0 = "M" + t });
            AddProduct(NewProduct(t, "Old" + t, cat0: "M" + t));
            var mdm = new MaintenanceDataManager("tester");

            // The old name is passed as "OLD"+t while "Old"+t is stored, so the lookup ignores
            // case.
            Assert.True(mdm.ProductGroupChangeName("OLD" + t, "New" + t, group.GroupId));
            // A whitespace-only new name throws NullReferenceException. The checks below show the
            // group still named New+t after it.
            Assert.Throws<NullReferenceException>(() => mdm.ProductGroupChangeName("New" + t, " ", group.GroupId));

            // "m"+t matches the stored "M"+t regardless of case, and the new name reaches both the
            // group's and the product's Cat0.
            Assert.True(new MaintenanceDataManager("tester").MastercategoryChangeName("m" + t, "N" + t));
            using (var db = Database.Client())
            {
                var g = db.RefProductGroups.Single(x => x.GroupId == group.GroupId);
                Assert.Equal("New" + t, g.ProdGroup);
                Assert.Equal("N" + t, g.Cat0);
            }
            var p = Stored("B" + t);
            // The product's ProdGroupId follows the group rename as well as the master rename.
            Assert.Equal("New" + t, p.ProdGroupId);
            Assert.Equal("N" + t, p.Cat0);
        }

        // ---- stock, IMEI look-up and reservations ----

        private static List<Stocks> SaveStock(string tag, string branch, int count, string imeiPrefix = null)
        {
            // With no prefix the rows are accessories with no PhType, Imei or SerialNo. With
            // prefix "35123" and count 2, the rows get IMEI and serial "351230" and "351231".
            // SalesRep carries the branch name that the count queries filter on.
            var rows = Enumerable.Range(0, count).Select(i => new Stocks
            {
                AccBarcode = "B" + tag, AccType = "Prod " + tag, PhType = imeiPrefix == null ? null : "Phone " + tag, SalesRep = branch, SupplierId = "Sup" + tag, SupProdCode = "S" + tag,
                PriceRrp = 10m, PriceCost = 4m, GST = 10m, PurDate = DateTime.Today,
                Imei = imeiPrefix == null ? null : imeiPrefix + i, SerialNo = imeiPrefix == null ? null : imeiPrefix + i
            }).ToList();
            // The saved rows are materialised so they can be passed back for reservation.
            return new InventoryDataManager("tester").StockSave(rows).ToList();
        }

        [Fact]
        public void PhoneStock_IsFoundByImei()
        {
            var t = U();
            // "35" plus the Ticks digits from the seventh on gives a number that changes with time
            // between runs.
            var imei = "35" + DateTime.Now.Ticks.ToString().Substring(6);
            SaveStock(t, "Br" + t, 2, imei);

            // Prefix plus "1" is the second row's IMEI, which exactly one phone carries, named
            // from its PhType.
            var found = new StockList().FindPhoneByIMEI(imei + "1");
            var phone = Assert.Single(found);
            Assert.IsType<PhoneStock>(phone);
            Assert.Equal("Phone " + t, phone.Name);
            // Both phone rows share one barcode, so the count is 2.
            Assert.Equal(2, new InventoryDataManager("tester").StockCountByBarCode("B" + t));

            // Accessory stock of the same supplier is not listed among its phones.
            SaveStock(t, "Br" + t, 1);
            var phones = new StockList().FindPhonesBySupplierName("Sup" + t);
            // Still 2 after the accessory row with the same supplier is saved.
            Assert.Equal(2, phones.Count);
            Assert.All(phones, p => Assert.IsType<PhoneStock>(p));
        }

        [Fact]
        public void Reservation_MovesStockFromAvailableToReserved_AndBack()
        {
            var t = U(); var branch = "Br" + t; var resNo = "R" + t;
            // Three rows at the branch and one at another branch. That last row must not show in
            // the branch counts.
            var rows = SaveStock(t, branch, 3);
            SaveStock(t, "Other" + t, 1);
            var idm = new InventoryDataManager("tester");

            var reserved = idm.ReserveStockbyProposedList(rows.Take(2).ToList(), resNo, "int", "note", "rep");
            Assert.Equal(2, reserved.Count);
            Assert.True(new InventoryDataManager().IsReservationNumberExists(resNo));
            Assert.Equal(2, new InventoryDataManager().getStockAllocationByReservationNumber(resNo).Count);

            // The branch totals 3 rows, minus 2 reserved, leaving 1 available. The row at the
            // other branch is not counted.
            var counts = Assert.Single(new ProductManager("tester").GetProductStockCountByBarcode("B" + t, branch));
            Assert.Equal(1, counts.TotalStockCount);
            Assert.Equal(2, counts.ReservedQuantity);
            Assert.Equal(10m, counts.SalePrice);
            Assert.Equal(4m, counts.PurchasePrice);
            // Only unreserved stock at the branch is offered for a new reservation.
            Assert.Single(new InventoryDataManager().getProductInfromationCountByBarcode("B" + t, 5, branch));

            // Deallocating with the same rows and number brings the counts back to 3 and 0 and
            // removes the reservation number.
            new InventoryDataManager("tester").DeallocateStockbyProposedList(reserved, resNo);
            counts = Assert.Single(new ProductManager("tester").GetProductStockCountByBarcode("B" + t, branch));
            Assert.Equal(3, counts.TotalStockCount);
            Assert.Equal(0, counts.ReservedQuantity);
            Assert.False(new InventoryDataManager().IsReservationNumberExists(resNo));

            // A sale for the reservation takes its stock at the retail price, with two units of a service item.
            new InventoryDataManager("tester").ReserveStockbyProposedList(rows.Take(2).ToList(), resNo, "int", "note", "rep");
            // ByPassStk marks the 25-priced service as a non-stock item, so it is sold by quantity
            // rather than from Stocks rows.
            var service = NewProduct("S" + t, price: 25m); service.ByPassStk = true;
            AddProduct(service);
            // The insert runs only when no status description contains "Online", so reruns do not
            // add a second row with ID 90.
            using (var db = Database.Client())
                if (!db.SaleStatus.Any(s => s.StatusDescrip.Contains("Online")))
                    db.ExecuteCommand("INSERT INTO SaleStatus (ID, StatusDescrip, Deleted) VALUES (90, 'Online Order', 0)");
            var services = new List<ValsaVex.Data.NoneStockServiceList> { new ValsaVex.Data.NoneStockServiceList { BarCode = "BS" + t, Qty = 2 } };
            var branchInfo = new ValsaVex.Data.SalesRepList { PCode = new Random().Next(1000, 9999).ToString(), Name = branch };
            var sale = Assert.Single(new InventoryDataManager("tester").CreateSalesInvoiceCollection(branchInfo, new ValsaVex.CardFile.Data.Customers { Code = 1 }, "rep", resNo, services));
            // 70 = two reserved units at the retail 10 each (20) plus two service units at 25 each
            // (50).
            Assert.Equal(70m, sale.TotalSalePrice);
            // The sale also clears the allocations held under the reservation number.
            Assert.Empty(new InventoryDataManager().getStockAllocationByReservationNumber(resNo));
        }

        // ---- bundles ----

        [Fact]
        public void Bundle_LinksProducts_ReplacesThem_AndIsDeleted()
        {
            var t = U();
            var bundle = AddProduct(NewProduct("K" + t));
            var p1 = AddProduct(NewProduct("1" + t));
            var p2 = AddProduct(NewProduct("2" + t));
            var pm = new ProductManager("tester");

            // After the link, looking up p1 returns the bundle as the one bundle holding it.
            Assert.True(pm.AddBundleProducts(new List<Product> { bundle }, new List<Product> { p1 }));
            Assert.Equal(bundle.Id, Assert.Single(new BundleProductList().GetAllByProducts(new[] { p1 })).Id);

            // Bundle replaces the members, so p2 alone remains and p1 no longer belongs to any
            // bundle.
            Assert.True(pm.Bundle(new List<Product> { bundle }, new List<Product> { p2 }));
            Assert.Equal(p2.Id, Assert.Single(new BundleProductList().GetBundleProductsById(bundle.Id)).Id);
            Assert.Empty(new BundleProductList().GetAllByProducts(new[] { p1 }));

            // Removing a product from one bundle leaves it in the others, and the manager goes on working.
            var plus = AddProduct(NewProduct("P" + t));
            // Both p1 and p2 join plus, so p2 now sits in two bundles.
            Assert.True(pm.AddBundleProducts(new List<Product> { plus }, new List<Product> { p1, p2 }));
            Assert.True(pm.DeleteBundleProducts(new List<Product> { plus }, new List<Product> { p2 }));
            // After p2 leaves plus, it is still in bundle. p1 is only in plus because it left
            // bundle earlier.
            Assert.Equal(bundle.Id, Assert.Single(new BundleProductList().GetAllByProducts(new[] { p2 })).Id);
            Assert.Equal(plus.Id, Assert.Single(new BundleProductList().GetAllByProducts(new[] { p1 })).Id);
            // Adding p2 back to plus still succeeds after the removal.
            Assert.True(pm.AddBundleProducts(new List<Product> { plus }, new List<Product> { p2 }));

            // Deleting the bundle removes its member links.
            Assert.True(new InventoryDataManager("tester").DeleteBundles(new List<Product> { bundle }));
            Assert.Empty(new BundleProductList().GetBundleProductsById(bundle.Id));
            // An empty bundle list throws ArgumentNullException rather than returning false.
            Assert.Throws<ArgumentNullException>(() => pm.AddBundleProducts(new List<Product>(), new List<Product> { p1 }));
        }
    }
}
