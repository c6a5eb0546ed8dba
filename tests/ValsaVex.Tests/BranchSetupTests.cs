/*
 * Shared helpers and xUnit tests for branches, sales reps, disclaimer text, company contact
 * details and licence menus, run against the test databases. BranchTestData keeps process-wide
 * state under one lock: a random generator and the set of branch codes already handed out, so
 * parallel tests never get the same code within one run. Tests create their rows through the
 * program's own managers, such as MaintenanceManager.AddNewBranchInformation for branches. They
 * then read the rows back through ValsaVexManager, BranchList and MaintenanceManager, so each
 * assertion checks that the write and read paths agree. Every name carries a fresh tag, so rows
 * left by other tests in the shared database do not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Licensetype;
using ValsaVex.Maintenance;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>Rows the branch, booking, purchasing and timesheet tests share: the run's company and branches made as the program makes them.</summary>
    internal static class BranchTestData
    {
        /// <summary>
        /// Guards random and codes, which every test thread shares and which are not thread-safe.
        /// It also makes EnsureCompany's check and insert one step.
        /// </summary>
        private static readonly object gate = new object();
        private static readonly Random random = new Random();
        private static readonly HashSet<int> codes = new HashSet<int>();

        /// <summary>
        /// Takes the first eight of the 32 hex digits of a new GUID in "N" form, giving names that
        /// differ on every call.
        /// </summary>
        public static string Tag()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>The company of the "client" database logs in under the login code "client" (central WebUsers).</summary>
        public static void EnsureCompany()
        {
            // Without the lock, two tests could both find no row and both insert the login.
            lock (gate)
            {
                using (var central = Database.Central())
                {
                    // Returns early when the login already exists, so every test can call this and
                    // the row is inserted at most once per database.
                    if (central.WebUsers.Any(w => w.LoginCode == DbFactory.DefaultClientDbConnectionName)) return;
                    central.WebUsers.InsertOnSubmit(new WebUsers
                    {
                        LoginCode = DbFactory.DefaultClientDbConnectionName, CompanyName = "Co client", Password = "co-client",
                        IndustryCode = "PSO", Country = "Australia", UpdPlanTemplate = "", ApiBaseUri = "",
                        IsTimesheetOnly = false, UsingSQLServer = false, UpdateSql = false
                    });
                    central.SubmitChanges();
                }
            }
        }

        /// <summary>A new five-digit branch code (orders ids are the code followed by a number).</summary>
        public static string NewCode()
        {
            lock (gate)
            {
                int code;
                // Next's upper bound is exclusive, so codes run from 10000 to 99998 and always
                // have five digits. Add returns false for a code already issued in this process,
                // which makes the loop draw again.
                do { code = random.Next(10000, 99999); } while (!codes.Add(code));
                return code.ToString();
            }
        }

        /// <summary>A branch (a SALESREPlist row with Discontinued set) through MaintenanceManager.AddNewBranchInformation.</summary>
        public static SalesRepList NewBranch(string name = null)
        {
            // Discontinued = true marks the row as a branch rather than a sales rep (see the rep
            // test). The fixed address and date format are the values the add-and-edit test checks
            // after the round trip.
            var branch = new MaintenanceManager().AddNewBranchInformation(new SalesRepList
            {
                Name = name ?? "Branch " + Tag(), PCode = NewCode(), Discontinued = true, Address = "1 Main St", Suburb = "Town",
                Email = "branch@mail.test", HPhone = "0200000000", DtFmt = "dd/mm/yyyy"
            });
            // A null result means the manager refused the row; failing here stops later steps from
            // working on a missing branch.
            Assert.NotNull(branch);
            return branch;
        }
    }

    /// <summary>
    /// Branches and sales reps, company setup, disclaimers, menus and licence menus.
    /// </summary>
    public class BranchSetupTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. It creates
        /// the schema if needed and gives the shared DbFactory the default client connection name
        /// before any manager is constructed.
        /// </summary>
        public BranchSetupTests()
        {
            Database.EnsureCreated();
            DbFactory.Instance.ClientConnectionName = DbFactory.DefaultClientDbConnectionName;
        }

        [Fact]
        public void Branch_is_added_looked_up_and_edited()
        {
            string name = "Branch " + BranchTestData.Tag();
            var added = BranchTestData.NewBranch(name);
            var vvm = new ValsaVexManager();

            // Code is the row id the insert assigned; GetBranch exposes the same value as Id.
            Assert.True(added.Code > 0);
            Assert.True(vvm.IsValidBranchCode(added.PCode));
            Assert.Equal(name, vvm.GetBranchName(added.PCode));
            var branch = vvm.GetBranch(added.PCode);
            Assert.Equal(added.Code, branch.Id);
            Assert.Equal("1 Main St", branch.Address);
            Assert.Equal("dd/mm/yyyy", branch.DateFormat);
            // The branch is looked up by code through ValsaVexManager and by list and by name
            // through BranchList, so every read path must see the new row.
            Assert.Contains(new BranchList().GetAll(), b => b.Code == added.PCode && b.Name == name);
            Assert.Equal(added.PCode, new BranchList().getBranchByName(name).Code);
            Assert.True(new BranchList().IsValidBranchName(name));

            System.Threading.Thread.Sleep(20);
            // The edit starts from a fresh read by code, not from the object returned by the add.
            var change = new MaintenanceManager().GetBranchByBranchCode(added.PCode);
            change.Name = name + " North";
            change.Address = "2 High St";
            var edited = new MaintenanceDataManager().EditBranch(change);

            Assert.Equal(added.Code, edited.Code);
            Assert.Equal(name + " North", new ValsaVexManager().GetBranchName(added.PCode));
            Assert.Equal("2 High St", new ValsaVexManager().GetBranch(added.PCode).Address);
            // After the rename, the old name no longer matches any branch.
            Assert.False(new BranchList().IsValidBranchName(name));
            // EditBranch returns null for a code that no row has; NewCode ensures this code was
            // not issued earlier in the run.
            Assert.Null(new MaintenanceDataManager().EditBranch(new SalesRepList { PCode = BranchTestData.NewCode(), Name = "none" }));
        }

        [Fact]
        public void Sales_reps_share_the_branch_code_but_are_not_branches()
        {
            var branch = BranchTestData.NewBranch();
            string rep = "Rep " + BranchTestData.Tag();
            // Uses the same PCode as the branch but Discontinued = false, which makes this row a
            // sales rep.
            var added = new MaintenanceManager().AddNewBranchInformation(new SalesRepList { Name = rep, PCode = branch.PCode, Discontinued = false, Email = "rep@mail.test" });

            Assert.True(added.Code > 0);
            var reps = new BranchList().GetSalesRepbyName(rep);
            // Exactly one rep is found, and its Code is the shared branch code, not the rep's own
            // id.
            Assert.Equal(branch.PCode, Assert.Single(reps).Code);
            Assert.Single(new MaintenanceManager().GetSalesrepByName(rep));
            // The rep must not appear among the branches, and sharing the code must not change the
            // branch name returned for it.
            Assert.DoesNotContain(new BranchList().GetAll(), b => b.Name == rep);
            Assert.Equal(branch.Name, new ValsaVexManager().GetBranchName(branch.PCode));
            Assert.False(new BranchList().IsValidBranchName(rep));
            // A freshly drawn code has no row, so it is not a valid branch code.
            Assert.False(new ValsaVexManager().IsValidBranchCode(BranchTestData.NewCode()));
        }

        [Fact]
        public void Disclaimer_lines_come_from_the_branch_else_from_the_company_in_order()
        {
            string type = "Repair" + BranchTestData.Tag();
            var branch = BranchTestData.NewBranch();
            using (var db = Database.Client())
            {
                // Rows go in out of OrderNo order so the expected output proves sorting. Company
                // rows use both null and "" as branch name, and one row has another type to prove
                // filtering by type.
                db.RefDisclaimers.InsertAllOnSubmit(new[]
                {
                    new ValsaVex.Maintenance.Data.RefDisclaimers { OrderNo = 2, Description = "branch 2", DiscType = type, BranchName = branch.Name },
                    new ValsaVex.Maintenance.Data.RefDisclaimers { OrderNo = 1, Description = "branch 1", DiscType = type, BranchName = branch.Name },
                    new ValsaVex.Maintenance.Data.RefDisclaimers { OrderNo = 1, Description = "company 1", DiscType = type, BranchName = null },
                    new ValsaVex.Maintenance.Data.RefDisclaimers { OrderNo = 2, Description = "company 2", DiscType = type, BranchName = "" },
                    new ValsaVex.Maintenance.Data.RefDisclaimers { OrderNo = 0, Description = "other type", DiscType = type + "x", BranchName = null },
                });
                db.SubmitChanges();
            }
            // A user whose branch is the new one, so the single-argument overload can take the
            // branch from the manager's user.
            var user = User.CreateSystemUser();
            user.Branch = new Branch { Code = branch.PCode, Name = branch.Name };

            // When the branch has lines of this type, only those are returned, sorted by OrderNo:
            // 1 then 2.
            Assert.Equal(new[] { "branch 1", "branch 2" }, new MaintenanceManager().GetDefaultDisclaimerLinesByType(type, branch.Name));
            Assert.Equal(new[] { "branch 1", "branch 2" }, new MaintenanceManager(user).GetDefaultDisclaimerLinesByType(type));
            // An unknown branch name and a missing branch both fall back to the company rows,
            // whose BranchName is null or empty.
            Assert.Equal(new[] { "company 1", "company 2" }, new MaintenanceManager().GetDefaultDisclaimerLinesByType(type, "Elsewhere"));
            Assert.Equal(new[] { "company 1", "company 2" }, new MaintenanceManager().GetDefaultDisclaimerLinesByType(type));
            Assert.Empty(new MaintenanceManager().GetDefaultDisclaimerLinesByType("none" + type));
            // An empty type throws ArgumentException, while an unknown type only gives an empty
            // list.
            Assert.Throws<ArgumentException>(() => new MaintenanceManager().GetDefaultDisclaimerLinesByType(""));
        }

        [Fact]
        public void Company_setup_is_read_and_a_blank_contact_detail_is_flagged()
        {
            using (var db = Database.Client())
            {
                // Seeds a setup row only when the table is empty; flaggedWith below calls Single,
                // so it relies on there being exactly one row.
                if (!db.Setups.Any())
                {
                    db.Setups.InsertOnSubmit(new Setup { CoName = "Co client", Address = "1 Main St", City = "Sydney", PostalCode = "2000", Country = "Australia", PhoneNumber = "0200", FaxNumber = "" });
                    db.SubmitChanges();
                }
            }
            // Read before flaggedWith changes anything, so the finally block can write the
            // original contact details back.
            var setup = new MaintenanceManager().SetupInfromation();
            Assert.NotNull(setup);
            Assert.Equal(setup.CoName, new ValsaVexManager().CompanySetup().CoName);

            // Writes every contact field of the single setup row. It copies them from source when
            // one is given; otherwise it sets them all to contact, except ITTel, which gets itTel.
            // It then returns whether CheckContactInformation flags the row.
            Func<Setup, string, string, bool> flaggedWith = (source, contact, itTel) =>
            {
                using (var db = Database.Client())
                {
                    var row = db.Setups.Single();
                    row.CompanyOwnerUserName = source != null ? source.CompanyOwnerUserName : contact;
                    row.CompanyOwnerEmail = source != null ? source.CompanyOwnerEmail : contact;
                    row.CompanyOwnerTel = source != null ? source.CompanyOwnerTel : contact;
                    row.PaimaryAdminUserName = source != null ? source.PaimaryAdminUserName : contact;
                    row.PaimaryAdminEmail = source != null ? source.PaimaryAdminEmail : contact;
                    row.PaimaryAdminTel = source != null ? source.PaimaryAdminTel : contact;
                    row.AccountsUserName = source != null ? source.AccountsUserName : contact;
                    row.AccountsEmail = source != null ? source.AccountsEmail : contact;
                    row.AccountsTel = source != null ? source.AccountsTel : contact;
                    row.ITUserName = source != null ? source.ITUserName : contact;
                    row.ITEmail = source != null ? source.ITEmail : contact;
                    row.ITTel = source != null ? source.ITTel : itTel;
                    db.SubmitChanges();
                }
                return new ValsaVexManager().CheckContactInformation();
            };
            try
            {
                // With every field set and IT tel "0299", nothing is flagged. Changing only the IT
                // tel to one space is flagged, so whitespace counts as blank.
                Assert.False(flaggedWith(null, "set", "0299"));
                Assert.True(flaggedWith(null, "set", " "));
            }
            finally
            {
                // Restores the row from the copy read at the start, even when an assertion above
                // fails.
                flaggedWith(setup, null, null);
            }
        }

        [Fact]
        public void Licence_menu_items_are_listed_per_licence_group()
        {
            // The tag makes the group name unique, so only the rows inserted here belong to it.
            string group = "Group" + BranchTestData.Tag();
            using (var central = Database.Central())
            {
                // DataContext.ExecuteCommand sends {0} to {3} as parameters. The third row's group
                // differs only by a trailing "x", which shows the lookup matches the whole name
                // rather than a prefix.
                central.ExecuteCommand("INSERT INTO tblAccessLicenseMenuAvailability (id, LicenseGroupName, LicenseMenuItem, LicenseSubMenuParentItemID) VALUES ({0}, {1}, {2}, {3})", 1, group, "Sales", 0);
                central.ExecuteCommand("INSERT INTO tblAccessLicenseMenuAvailability (id, LicenseGroupName, LicenseMenuItem, LicenseSubMenuParentItemID) VALUES ({0}, {1}, {2}, {3})", 2, group, "Timesheet", 0);
                central.ExecuteCommand("INSERT INTO tblAccessLicenseMenuAvailability (id, LicenseGroupName, LicenseMenuItem, LicenseSubMenuParentItemID) VALUES ({0}, {1}, {2}, {3})", 3, group + "x", "Reports", 0);
            }
            var mgr = new AccessLicenseTypeManager();

            // Both results are sorted before comparing, because the test does not assert the order
            // the manager returns.
            Assert.Equal(new[] { "Sales", "Timesheet" }, mgr.getAccessLicenseMenuItems(group).Select(m => m.LicenseMenuItem).OrderBy(s => s));
            Assert.Equal(new[] { "Sales", "Timesheet" }, mgr.getAccessLicensemenuItemNames(group).OrderBy(s => s));
            Assert.Empty(mgr.getAccessLicenseMenuItems("none" + group));
        }
    }
}
