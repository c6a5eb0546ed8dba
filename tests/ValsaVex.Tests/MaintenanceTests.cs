/*
 * Exercises the maintenance data layer against the shared test database. Each test names its rows
 * with a fresh random suffix, so runs and tests do not collide. Writes go through
 * MaintenanceDataManager or MaintenanceManager. They are read back through those classes,
 * InventoryDataManager or the list types, and in places straight through a data context from
 * Database.Client. Three tests take a UTC cutoff and then check that a change or deletion shows up
 * in the lists the POS devices sync from. In each, the cutoff is taken before the writes it must
 * cover.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Inventory;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;
using ValsaVex.Security;
using Xunit;
using Collection = ValsaVex.Publicmodels.PublicModelInformation.DocketPrintingConfigurationCollection;
using Ent = ValsaVex.Maintenance.Entity;
using GroupEntity = ValsaVex.Inventory.Entity.RefProductGroup;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Item groups, phone plans and commissions, docket printers and POS device sync bookkeeping
    /// through MaintenanceDataManager and MaintenanceManager against
    /// the SQL Server stand-in.
    /// </summary>
    public class MaintenanceTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this database check runs before each one.
        /// </summary>
        public MaintenanceTests()
        {
            Database.EnsureCreated();
        }

        /// <summary>
        /// Six hex characters of a new Guid, appended to names and barcodes so rows left by earlier
        /// runs in the same database neither clash with these names nor add extra matches to the
        /// Single and Contains asserts.
        /// </summary>
        private static string U() { return Guid.NewGuid().ToString("N").Substring(0, 6); }

        // ---- variants: product items and item groups ----

        [Fact]
        public void ItemGroup_AllocatesItems_AndRemovalIsRecordedForSync()
        {
            // The cutoff leaves a second of slack, so the rows written next fall after it even
            // with a small gap between this clock and the stored times.
            var t = U(); var since = DateTimeOffset.UtcNow.AddSeconds(-1);
            var mdm = new MaintenanceDataManager("tester");
            var item = mdm.AddProductItem(new ProductItem { ItemBarcode = "I" + t, ItemName = "Item " + t, ItemSalePrice = 2.5m, ItemGST = 10m, CreatedBy = "tester" });
            Assert.NotNull(item);
            var group = mdm.AddProductItemGroupEntry(new ProductItemGroup { GroupName = "IG" + t, CreatedBy = "tester", CreatedDate = DateTime.Now });
            Assert.NotNull(group);
            // The include links the item by its barcode and the group by both its code and its
            // name; the inventory queries below find the group by name only.
            var include = mdm.AddProductItemGroupItems(new ProductItemGroupInclude
            {
                GroupID = group.Code, GroupName = "IG" + t, ProductItemBarCode = "I" + t, CreatedBy = "tester", CreatedDate = DateTime.Now
            });
            Assert.NotNull(include);

            // Read back through the inventory side: the group now has an item, and its one
            // allocated item carries the item's code and sale price.
            Assert.True(new InventoryDataManager().GetProductItemGroupItemByGroupName("IG" + t));
            var allocated = Assert.Single(new InventoryDataManager().GetProductItemGroupListAllocatedItemsByGroupName("IG" + t));
            Assert.Equal(item.Code, allocated.ItemCode);
            Assert.Equal(2.5m, allocated.ItemSalePrice);

            // After removal the group reports no items, and the include's code appears as a record
            // number in the delete summary since the cutoff, which is where devices learn of the
            // removal.
            Assert.True(new MaintenanceDataManager("tester").RemoveProductItemGroupItems(include));
            Assert.False(new InventoryDataManager().GetProductItemGroupItemByGroupName("IG" + t));
            Assert.Contains(new MaintenanceDataManager().GetDeletedDataSummaryUTC(since), d => d.RecordNumber == include.Code);
        }

        [Fact]
        public void NewPropertyCategory_AndEditedPropertyValue_ReachTheUtcSyncLists()
        {
            var t = U();
            // The value is added before the cutoff is taken, so it can reach the modified list
            // below only through the edit that follows.
            var value = new MaintenanceDataManager("tester").AddPropertyValue("Red" + t, true, 1);
            Assert.True(value.Code > 0);
            var since = DateTimeOffset.UtcNow;
            // The pause puts the edit's stored time clearly after the cutoff.
            System.Threading.Thread.Sleep(20);

            // Editing with the value's code renames it and deactivates it; the modified list must
            // show both the new name and Active false.
            new MaintenanceDataManager("tester").EditPropertyCategory(new PropertyCategory { Code = value.Code, ShortName = "Blue" + t, Active = false });
            var category = new MaintenanceDataManager("tester").AddPropertyCategory(new ProductPropertyCategoryList { PropertyParentCode = value.Code, CategoryName = "Colour" + t, PropertyName = "Blue" + t });
            Assert.True(category.Code > 0);

            var changed = new MaintenanceDataManager().GetProductPropertyListItemsmodifiedUTC(since);
            Assert.Contains(changed, p => p.Code == value.Code && p.ShortName == "Blue" + t && !p.Active);
            Assert.Contains(new MaintenanceDataManager().GetProductPropertyCategoryListUTC(since), c => c.Code == category.Code);
            // Exactly one property carries the new name, which the suffix makes unique.
            Assert.Single(new MaintenanceDataManager().GetProductPropertyListByCategoryPropertyName("Blue" + t));

            // A barcode's category is a duplicate only when its name is equal, not when it is part of another name.
            var now = DateTime.Now;
            Assert.NotNull(new MaintenanceDataManager("tester").AddProductBarcodeCategory(new ProductBarcodeAllocation { BarCode = "BC" + t, CategoryName = "Dark Red" + t, CreateDate = now, ModifiedDate = now }));
            // With "Dark Red" allocated to the barcode, "Red" only occurs inside it and returns
            // false, while the exact name returns true.
            Assert.False(new MaintenanceDataManager().GetCategoryNameAllocationForTheBarcodeValidated(new ProductBarcodeAllocation { BarCode = "BC" + t, CategoryName = "Red" + t }));
            Assert.True(new MaintenanceDataManager().GetCategoryNameAllocationForTheBarcodeValidated(new ProductBarcodeAllocation { BarCode = "BC" + t, CategoryName = "Dark Red" + t }));
        }

        // ---- phone plans, carriers and commissions ----

        [Fact]
        public void PlanCategory_AndAddDed_AreAdded_DuplicatesRefused_AndTemplatesFound()
        {
            var t = U();
            var mm = new MaintenanceManager(new User { Username = "tester" }, "Plans");
            var category = mm.AddPlanCategory("PC" + t, 30);
            Assert.True(category.Id > 0);
            // Adding the same category name again throws ArgumentException rather than returning a
            // second row.
            Assert.Throws<ArgumentException>(() => mm.AddPlanCategory("PC" + t));

            int id;
            // The add-deduction is tied to the new category's Id, and its own new id comes back
            // through the out parameter.
            Assert.True(mm.AddAddDed("AD" + t, 25, true, false, false, false, category.Id, true, false, false, out id));
            Assert.True(id > 0);
            // A name that differs only by surrounding spaces is still refused as a duplicate, and
            // the out id is left at 0.
            Assert.Throws<ArgumentException>(() => mm.AddAddDed(" AD" + t + " ", 1, true, false, false, false, 0, false, false, false, out id));
            Assert.Equal(0, id);
            // A lookup by show-in value 1 and the category finds exactly this row, while value 2
            // finds none.
            var addDed = Assert.Single(new AddDeductionList().GetByShowInAndPlanCategoryId(1, category.Id));
            Assert.Empty(new AddDeductionList().GetByShowInAndPlanCategoryId(2, category.Id));
            using (var db = Database.Client())
            {
                // Adding the category wrote a log entry whose details end with the name and the
                // number passed with it.
                Assert.Contains(db.LogFiles.Where(l => l.Details.Contains("PC" + t)).ToList(), l => l.Details.EndsWith(",PC" + t + ",30"));
                // A plan template is inserted straight into the table, tying carrier, plan, phone
                // and the category name together for the lookups below.
                db.PlanTemplates.InsertOnSubmit(new PlanTemplates { Carrier = "Car" + t, PlanType = "Plan " + t, PhType = "Phone " + t, PlanCat = "PC" + t, ContractPeriod = 24 });
                db.SubmitChanges();
            }

            Assert.Equal("Car" + t, new MaintenanceManager().GetPlanTemplateByPlanAndPhoneName("Plan " + t, "Phone " + t).Carrier);
            Assert.Contains("Car" + t, new MaintenanceManager().GetPlanCarrierNames());
            // The category is found from plan and phone names through the category name stored on
            // the template.
            Assert.Equal(category.Id, new PlanCategoryList().GetByPlanAndPhoneNames("Plan " + t, "Phone " + t).Id);
        }

        // ---- docket printer configuration ----

        [Fact]
        public void DocketPrinterConfiguration_IsCreatedReadBackAndDeleted_WithDeleteSummary()
        {
            var t = U(); var since = DateTimeOffset.UtcNow.AddSeconds(-1);
            var mdm = new MaintenanceDataManager("tester");
            // One configuration with two categories, one of which has two subcategories; the
            // create call stores the whole tree and returns the configuration's new id.
            int id = mdm.CreateDocketPrinterConfigurationCollection(new Collection
            {
                DocketPrinterConfiguration = new Ent.DocketPrinterConfiguration { PrinterName = "Kitchen " + t, BranchCode = "1", BranchName = "Main", PrinterIdentification = "USB" + t, IsCashDrawerOpen = true },
                DocketPrinterCategoryConfiguration = new List<Ent.DocketPrinterCategoryConfiguration>
                {
                    new Ent.DocketPrinterCategoryConfiguration
                    {
                        CategoryName = "Drinks",
                        DocketPrinterSubCategories = new List<Ent.DocketPrinterSubCategoryConfiguration>
                        {
                            new Ent.DocketPrinterSubCategoryConfiguration { SubCategoryName = "Hot" },
                            new Ent.DocketPrinterSubCategoryConfiguration { SubCategoryName = "Cold" }
                        }
                    },
                    new Ent.DocketPrinterCategoryConfiguration { CategoryName = "Food" }
                }
            });
            Assert.True(id > 0);

            var read = new MaintenanceDataManager().DocketPrintConfigurationCollectionByConfigurationCode(id);
            Assert.Equal("Kitchen " + t, read.DocketPrinterConfiguration.PrinterName);
            Assert.True(read.DocketPrinterConfiguration.IsCashDrawerOpen);
            var drinks = read.DocketPrinterCategoryConfiguration.Single(c => c.CategoryName == "Drinks");
            // The subcategories are sorted before the comparison, since their order on reading is
            // not what is under test.
            Assert.Equal(new[] { "Cold", "Hot" }, drinks.DocketPrinterSubCategories.Select(s => s.SubCategoryName).OrderBy(s => s));
            // A category created without subcategories reads back with a null list, not an empty
            // one.
            Assert.Null(read.DocketPrinterCategoryConfiguration.Single(c => c.CategoryName == "Food").DocketPrinterSubCategories);
            Assert.Contains(new MaintenanceDataManager().GetDocketPrintConfigurationModifiedDateUTC(since), c => c.ID == id);
            // Category rows hold the configuration id as a string, hence the ToString in the
            // filter; both categories count as modified since the cutoff.
            Assert.Equal(2, new MaintenanceDataManager().GetDocketPrintCategoryConfigurationModifiedDateUTC(since).Count(c => c.ConfigurationID == id.ToString()));

            // Deleting by id alone removes the configuration and, as the queries below show, its
            // category and subcategory rows too.
            Assert.True(new MaintenanceDataManager("tester").DeleteDocketPrinterConfiguration(new DocketPrinterConfiguration { ID = id }));
            Assert.Null(new MaintenanceDataManager().DocketPrintConfigurationCollectionByConfigurationCode(id));
            using (var db = Database.Client())
            {
                Assert.Empty(db.DocketPrinterCategoryConfiguration.Where(c => c.ConfigurationID == id.ToString()));
                Assert.Empty(db.DocketPrinterSubCategoryConfiguration.Where(c => c.ConfigurationID == id.ToString()));
            }
            // The POS devices learn of the deleted rows through the delete summary (1 + 2 + 2 rows).
            Assert.Equal(5, new MaintenanceDataManager().GetDeletedDataSummaryUTC(since).Count(d => d.DeletedObjectName.StartsWith("DocketPrint")));
        }

        // ---- POS device sync bookkeeping ----

        [Fact]
        public void SyncArea_IsDueUntilSynced_ThenOnlyAfterAChange()
        {
            // The product group created next gives the ProductgGroupList area data, so that area
            // can come up as due.
            var t = U(); var device = "Dev" + t; var area = "ProductgGroupList";
            var group = new InventoryDataManager("tester").CreateProductGroupData(new GroupEntity { ProdGroup = "SG" + t, Cat0 = "SC" + t });
            var areas = new ArrayList { area };
            var mdm = new MaintenanceDataManager("tester");

            // A device that never synced gets every area that holds data.
            Assert.Equal(area, Assert.Single(mdm.ObtainAreasToBeSync(areas, device)).AreaName);
            // Before any sync entry, the device is not registered.
            Assert.False(mdm.ValidateDeviceInformationByDeviceid(device));

            // Recording a sync entry for the area registers the device and marks the area as
            // synced.
            mdm.AddSyncEntry(mdm.ObtainDataSyncMonitor(area, device));
            Assert.True(new MaintenanceDataManager().ValidateDeviceInformationByDeviceid(device));
            Assert.Contains(new MaintenanceDataManager().ListofDeviceRegistered(), d => d.DeviceId == device);
            // With nothing changed since that entry, no area is due and the call returns null
            // rather than an empty list.
            Assert.Null(new MaintenanceDataManager().ObtainAreasToBeSync(areas, device));

            // Renaming the group counts as a change to the area, so the area is due again.
            Assert.True(new MaintenanceDataManager("tester").ProductGroupChangeName("SG" + t, "SH" + t, group.GroupId));
            Assert.Single(new MaintenanceDataManager().ObtainAreasToBeSync(areas, device));
            // An area name the manager does not know throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new MaintenanceDataManager().ObtainAreasToBeSync(new ArrayList { "NoSuchArea" }, device));

            // Removing the registration makes the device unknown again.
            Assert.True(new MaintenanceDataManager().RemoveDeviceRegistrationBydeviceid(device));
            Assert.False(new MaintenanceDataManager().ValidateDeviceInformationByDeviceid(device));
        }
    }
}
