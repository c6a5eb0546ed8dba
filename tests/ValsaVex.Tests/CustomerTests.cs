/*
 * Drives customer and supplier records through CustomerRelationManager, CustomerDataManager and
 * the card file's ContactList, reading each change back through a fresh manager. Names carry an
 * eight-character tag from a new GUID so that searches match only this test's rows. The loyalty
 * test seeds a rewarding and a non-rewarding item in the client database before posting sales. The
 * supplier tests cover the type suffix, duplicate and rename checks, settlement taken from a
 * master supplier, and deletion by name and by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.CardFile;
using ValsaVex.CardFile.Data;
using ValsaVex.Inventory.Data;
using ValsaVex.Security;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Customers and loyalty, and suppliers, through CustomerRelationManager and
    /// CustomerDataManager; the loyalty update runs dbo.usp_cp_Sale_Loyalty_Update in the stand-in.
    /// </summary>
    public class CustomerTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the schema check runs before every one.
        /// </summary>
        public CustomerTests()
        {
            Database.EnsureCreated();
        }

        private static string U()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static CustomerRelationManager Crm()
        {
            // Each call builds a new manager for the system user; reads call it again so the check
            // does not go through the instance that did the write.
            return new CustomerRelationManager(User.CreateSystemUser(), "Card File");
        }

        [Fact]
        public void Customer_is_added_found_updated_and_removed()
        {
            string u = U();
            var crm = Crm();

            // The returned number is the customer's code, used below for lookup, update and
            // removal.
            int id = crm.AddCustomer("Zed" + u, "Lee", "z" + u + "@mail.test", "0411" + u, null);
            crm.AddCustomer("Zed" + u + "b", "Moe", "", "", null);
            crm.AddCustomer("Ann", "Zed" + u, "", "", null);

            // Three customers match the lower-case search, two by first name and one by surname,
            // so the search ignores case and covers both names. With a page size of 2 that makes 2
            // pages: 2 rows on page 0 and 1 row on page 1.
            var page0 = crm.SeachCustomerWithPaging("zed" + u, 0, 2);
            var page1 = crm.SeachCustomerWithPaging("zed" + u, 1, 2);
            Assert.Equal(3, page0.Paging.TotalRecourdsCount);
            Assert.Equal(2, page0.Paging.PageCount);
            Assert.Equal(2, page0.Data.Count);
            Assert.Single(page1.Data);
            // The two pages together hold three distinct codes, so no row appears on both.
            Assert.Equal(3, page0.Data.Concat(page1.Data).Select(c => c.Code).Distinct().Count());
            // SearchCustomers also finds a customer by phone number; Id is the code as text.
            Assert.Contains(crm.SearchCustomers("0411" + u), c => c.Id == id.ToString());

            crm.UpdateCustomer(id, "Zoe" + u, "Lee", "zoe@mail.test", "0499", "RW" + u);
            var stored = Crm().SearchCustomerId(id);
            Assert.Equal("Zoe" + u, stored.Name);
            Assert.Equal("zoe@mail.test", stored.CoEmail);
            Assert.Equal("RW" + u, stored.CustRwdId);

            Assert.True(crm.RemoveCustomerByCustomerNumber(id));
            Assert.Null(Crm().SearchCustomerId(id));
            // A search with no match gives null Data, not an empty list.
            Assert.Null(crm.SeachCustomerWithPaging("nobody" + u).Data);
            // An empty first name is refused.
            Assert.Throws<ArgumentException>(() => crm.AddCustomer("", "x", "", "", null));

            // The card file's own add, with a name or with a company name only.
            Assert.Equal("Hopper", Crm().SearchCustomerId(new ContactList().AddCustomer("Grace" + u, "Hopper")).Surname);
            Assert.Equal("Hopper Co" + u, Crm().SearchCustomerId(new ContactList().AddCustomer(null, null, "Hopper Co" + u)).CoName);
        }

        [Fact]
        public void Sync_inserts_new_customers_and_updates_known_ones()
        {
            string u = U();
            int known = Crm().AddCustomer("Old" + u, "One", "", "", null);

            // A record with no Code is inserted and comes back with its new code; a record with a
            // known Code updates that row.
            var result = new CustomerDataManager().SyncCustomerList(new List<Customers>
            {
                new Customers { Name = "New" + u, Surname = "Two", ModifiedDate = DateTime.Now, DateCreatedSecondary = DateTime.Now },
                new Customers { Code = known, Name = "Renamed" + u, Surname = "One", ModifiedDate = DateTime.Now, DateCreatedSecondary = DateTime.Now },
            });

            Assert.Equal(2, result.Count);
            // The results keep the input order, so the first is the inserted customer.
            Assert.True(result[0].Code > 0);
            Assert.Equal("New" + u, Crm().SearchCustomerId(result[0].Code).Name);
            Assert.Equal("Renamed" + u, Crm().SearchCustomerId(known).Name);

            // A code with no stored row is skipped; the records after it are still updated.
            var skipped = new CustomerDataManager().SyncCustomerList(new List<Customers>
            {
                new Customers { Code = int.MaxValue, Name = "Ghost" + u, Surname = "Three", ModifiedDate = DateTime.Now, DateCreatedSecondary = DateTime.Now },
                new Customers { Code = known, Name = "Again" + u, Surname = "One", ModifiedDate = DateTime.Now, DateCreatedSecondary = DateTime.Now },
            });
            // Only written records are returned, so the unknown code is missing from the result.
            Assert.Equal(known, skipped.Single().Code);
            Assert.Equal("Again" + u, Crm().SearchCustomerId(known).Name);
        }

        [Fact]
        public void Loyalty_adds_quantity_and_spend_per_product_group_for_rewarding_products_only()
        {
            // Both items share one product group; only the rewarding one has RwdInd set.
            string u = U(), group = "grp" + u, rewarding = "lp" + u, plain = "np" + u;
            using (var db = Database.Client())
            {
                db.AccTypeLists.InsertOnSubmit(new AccTypeList { AccBarcode = rewarding, Type = "Reward " + u, ProdGroupId = group, RwdInd = true });
                db.AccTypeLists.InsertOnSubmit(new AccTypeList { AccBarcode = plain, Type = "Plain " + u, ProdGroupId = group, RwdInd = false });
                db.SubmitChanges();
            }
            var crm = Crm();
            int member = crm.AddCustomer("Loyal" + u, "One", "", "", "RW" + u);
            int other = crm.AddCustomer("Casual" + u, "Two", "", "", null);

            // Worked numbers: 12.50 x 2 plus 10 x 1 (no quantity given, so 1) gives spend 35 and
            // quantity 3. The plain item's 99 x 5 is ignored, and the customer without a reward id
            // gets nothing.
            crm.UpdateLoyaltyReward(member, rewarding, 12.50m, 2);
            crm.UpdateLoyaltyReward(member, rewarding, 10m);
            crm.UpdateLoyaltyReward(member, plain, 99m, 5);
            crm.UpdateLoyaltyReward(other, rewarding, 10m);

            // Customer.Parse turns the stored row into a view whose Loyalty holds totals keyed by
            // product group.
            var loyalty = Customer.Parse(Crm().SearchCustomerId(member)).Loyalty;
            Assert.Equal("RW" + u, loyalty.Id);
            Assert.Equal(3, loyalty.Qty[group]);
            Assert.Equal(35m, loyalty.Price[group]);
            Assert.Null(Customer.Parse(Crm().SearchCustomerId(other)).Loyalty);
            using (var db = Database.Client())
            {
                // The member has one sale row for each of the two rewarding sales; the other
                // customer has none.
                Assert.Equal(2, db.SaleCustRwds.Count(r => r.CustId == member));
                Assert.Equal(0, db.SaleCustRwds.Count(r => r.CustId == other));
            }
            // An unknown customer code is refused with CpException.
            Assert.Throws<CpException>(() => crm.UpdateLoyaltyReward(int.MaxValue, rewarding, 1m));
        }

        /// <summary>
        /// Builds a supplier with fixed contact details; only the name, type, settlement and master
        /// name vary between tests.
        /// </summary>
        internal static Supplier NewSupplier(string name, string type, SettlementOptions settlement = null, string master = "")
        {
            return new Supplier { Name = name, Type = type, Address = "1 Road", Suburb = "Town", PostalCode = "2000", ContactName = "Sam", PhoneNo = "0200", FaxNo = "", EmailAddress = "", AccountName = "ACC", MasterSupplierName = master, SettlementOption = settlement };
        }

        [Fact]
        public void Supplier_is_added_with_its_type_suffix_and_a_duplicate_is_refused()
        {
            string u = U();
            var crm = Crm();

            // SettlementOptions(30) is a plain day count, read back below as SettlementDays.
            int id = crm.AddSupplier(NewSupplier("Acme" + u, "Retail", new SettlementOptions(30)));

            Assert.True(id > 0);
            var stored = crm.SearchSupplierBySupplierNumber(id);
            // The stored name gets its type appended in brackets.
            Assert.Equal("Acme" + u + " (Retail)", stored.Name);
            Assert.Equal(30, stored.SettlementDays);
            Assert.True(crm.SupplierExists("Acme" + u, "Retail"));
            // Duplicates are caught after surrounding spaces are trimmed, and also when the name
            // already carries the same suffix.
            Assert.Throws<ArgumentException>(() => Crm().AddSupplier(NewSupplier(" Acme" + u + " ", "Retail")));
            Assert.Throws<ArgumentException>(() => Crm().AddSupplier(NewSupplier("Acme" + u + " (Retail)", "Retail")));
            Assert.True(Crm().AddSupplier(NewSupplier("Acme" + u, "Trade")) > 0);     // another type is another supplier
            // The trade supplier gets a different suffix, so only one stored name carries the
            // retail one.
            Assert.Equal(1, Crm().SupplierList().Count(s => s.Name == "Acme" + u + " (Retail)"));
        }

        [Fact]
        public void Rename_onto_another_supplier_is_refused_and_settlement_falls_back_to_the_master()
        {
            string u = U();
            var crm = Crm();
            // SettlementOptions(2, 15) is a month span of two months on day 15; the child gives no
            // settlement and names the master.
            int master = crm.AddSupplier(NewSupplier("Master" + u, "Trade", new SettlementOptions(2, 15)));
            int child = crm.AddSupplier(NewSupplier("Child" + u, "Trade", null, "Master" + u));

            var own = crm.GetSupplierSettlement("Master" + u);
            var inherited = crm.GetSupplierSettlement("Child" + u);
            Assert.Equal(2, own.MonthSpan.Months);
            Assert.Equal(15, own.MonthSpan.Day);
            // With no settlement of its own, the child reports the master's month span.
            Assert.Equal(2, inherited.MonthSpan.Months);
            Assert.Equal(15, inherited.MonthSpan.Day);

            var rename = NewSupplier("Master" + u, "Trade");
            rename.Id = child.ToString();
            // Renaming the child to the master's name and type is refused as a duplicate; with a
            // new name and a 7-day settlement the rename succeeds.
            Assert.Throws<ArgumentException>(() => Crm().UpdateSupplier(rename));
            rename.Name = "Child2" + u;
            rename.SettlementOption = new SettlementOptions(7);
            Crm().UpdateSupplier(rename);
            Assert.Equal("Child2" + u, Crm().SearchSupplierBySupplierNumber(child).Name);
            Assert.Equal(7, Crm().GetSupplierSettlement("Child2" + u).Days);

            // Deleting by name returns true; deleting by numbers returns how many suppliers were
            // removed, 1 here because the child is already gone.
            Assert.True(Crm().DeleteSuppliers("Child2" + u));
            Assert.Null(Crm().SearchSupplierBySupplierNumber(child));
            Assert.Equal(1, Crm().DeleteSuppliers(new[] { master, child }));
            Assert.Null(Crm().SearchSupplierBySupplierNumber(master));
        }
    }
}
