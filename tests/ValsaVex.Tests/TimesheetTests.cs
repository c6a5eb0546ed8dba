/*
 * Exercises the timesheet managers against the test database: clock scans that open, close and
 * price entries, leave requests, the per-day two-week report, the per-branch day summary and
 * timesheet reference codes. The constructor makes sure the schema exists and that the two
 * categories are present before every test. Each test then builds its own employee and branch
 * names with a random suffix, so rows left by other tests or earlier runs never match its queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;
using ValsaVex.Timesheet;
using ValsaVex.Timesheet.Data;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Timesheets (scans, leave, totals, two-week report) and timesheet reference codes,
    /// through TimeSheetManager / TimeSheetDataManager / MaintenanceManager against the stand-in.
    /// </summary>
    public class TimesheetTests
    {
        /// <summary>
        /// Every scan in this class is filed under this category name, which matches the TSCat
        /// seeded with id 1, so scans and pay rates find the seeded category.
        /// </summary>
        private const string Ordinary = "Ordinary";
        /// <summary>
        /// All scans are placed at hour offsets from this day's midnight, so expected start and end
        /// times can be written exactly.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2021, 3, 1);

        /// <summary>
        /// xUnit builds a new instance for each test, so this seeding runs before every test; the
        /// Any checks keep it from inserting the same category rows twice.
        /// </summary>
        public TimesheetTests()
        {
            Database.EnsureCreated();
            using (var db = Database.Client())
            {
                // The categories go in by SQL with the fixed ids the tests use.
                if (!db.TimeSheetCategory.Any(c => c.DefaultCategory == "Ordinary Hours"))
                    db.ExecuteCommand("INSERT INTO TimeSheetCat (ID, TSCat, DefaultCategory) VALUES ({0}, {1}, {2})", 1, Ordinary, "Ordinary Hours");
                // The leave category is seeded with a different DefaultCategory value, which is
                // what lets the leave test see it in the list that leaves out the default
                // category.
                if (!db.TimeSheetCategory.Any(c => c.TSCat == "Annual Leave"))
                    db.ExecuteCommand("INSERT INTO TimeSheetCat (ID, TSCat, DefaultCategory) VALUES ({0}, {1}, {2})", 2, "Annual Leave", "Leave");
            }
        }

        /// <summary>
        /// Eight hex characters of a new GUID keep names distinct between tests, so each query sees
        /// only the rows this test made.
        /// </summary>
        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Each call is one clock scan at day plus the given hours (17.5 gives 17:30). The trailing
        /// arguments are fixed scan details that none of the assertions check.
        /// </summary>
        private static Timesheet.Entity.TimeSheet Scan(TimeSheetManager mgr, string emp, string branch, DateTime day, double hour, string notes = "")
        {
            return mgr.AddScandTimeSheet(emp, branch, Ordinary, 1, day, day.AddHours(hour), notes, 1.5f, 2.5f, "1 Main St", "JOB1");
        }

        [Fact]
        public void Scans_alternate_in_and_out_and_price_the_closed_entry_at_the_ordinary_rate()
        {
            string emp = Unique("emp"), branch = Unique("br");
            using (var db = Database.Client())
            {
                // A rate of 20 for the Ordinary category is stored before any scan, so the closing
                // scan has a rate to price the entry with.
                db.TimeSheetEmpPayRate.InsertOnSubmit(new TimeSheetEmpPayRate { EmployeeName = emp, TimeSheetCat = Ordinary, PayRate = 20m, DateModified = Day, MemberOfCatName = "" });
                db.SubmitChanges();
            }
            var mgr = new TimeSheetManager();

            // The first scan opens an entry (In) and the second closes that same entry (Out, same
            // ID). The third scan starts a new entry rather than reopening the closed one.
            var inScan = Scan(mgr, emp, branch, Day, 9, "late");
            var outScan = Scan(mgr, emp, branch, Day, 17.5, "left early");
            var again = Scan(mgr, emp, branch, Day, 18);

            Assert.Equal("In", inScan.Status);
            Assert.Equal("Out", outScan.Status);
            Assert.Equal(inScan.ID, outScan.ID);
            Assert.Equal("In", again.Status);
            Assert.NotEqual(inScan.ID, again.ID);
            // 09:00 to 17:30 is 8.5 hours, and 8.5 × 20 gives the expected 170. The notes of the
            // opening and closing scans are joined with a single space.
            var row = mgr.TimeSheetById(outScan.ID);
            Assert.Equal(Day.AddHours(17.5), row.EndTime);
            Assert.Equal(20m, row.PayRate);
            Assert.Equal(170m, row.TotAmt);
            Assert.Equal("late left early", row.Notes);
            // The same rate is expected through both lookups: by employee and category, and as the
            // employee's only pay-rate row.
            Assert.Equal(20m, mgr.PayRateByEmployeeNameAndCategory(emp, Ordinary).PayRate);
            Assert.Equal(20m, Assert.Single(new TimeSheetDataManager().getEmployeePayRatesByEmployeeName(emp)).PayRate);
        }

        [Fact]
        public void Leave_request_is_stored_under_its_category_and_is_not_closed_by_a_scan()
        {
            string emp = Unique("emp"), branch = Unique("br");
            var mgr = new TimeSheetManager();

            // Leave is stored as its own row under Annual Leave with no end time. The scan made
            // afterwards opens a separate entry instead of closing that leave row.
            var leave = mgr.AddRequestLeave(emp, "Annual Leave", 2, Day, branch);
            var scan = Scan(mgr, emp, branch, Day, 9);

            Assert.True(leave.ID > 0);
            Assert.Equal("In", scan.Status);
            Assert.NotEqual(leave.ID, scan.ID);
            var stored = mgr.TimeSheetById(leave.ID);
            Assert.Equal("Annual Leave", stored.TSCat);
            Assert.Null(stored.EndTime);
            // Ordinary is the default category, so the list that leaves out the default must not
            // contain it, while DefaultCategory returns it.
            Assert.DoesNotContain(mgr.TimeSheetCategoryExcludeDefault(), c => c.TSCat == Ordinary);
            Assert.Equal(Ordinary, mgr.DefaultCategory().TSCat);
        }

        [Fact]
        public void Two_week_report_gives_fourteen_days_of_closed_hours_per_employee_and_branch()
        {
            // Two employees on two branches. Only the first branch is requested, so the other
            // employee's hours must not appear in the report.
            string emp = Unique("emp"), other = Unique("emp"), branch = Unique("br"), elsewhere = Unique("br");
            var mgr = new TimeSheetManager();
            Scan(mgr, emp, branch, Day, 9);
            Scan(mgr, emp, branch, Day, 17 + 20 / 60.0);                 // 8.33 h
            Scan(mgr, emp, branch, Day, 18);
            Scan(mgr, emp, branch, Day, 19);                             // + 1 h
            Scan(mgr, emp, branch, Day.AddDays(2), 8);                   // still open: 0 h
            Scan(mgr, emp, branch, Day.AddDays(13), 10);
            Scan(mgr, emp, branch, Day.AddDays(13), 12.5);               // 2.5 h on the last day
            Scan(mgr, emp, branch, Day.AddDays(14), 9);
            Scan(mgr, emp, branch, Day.AddDays(14), 17);                 // after the period
            Scan(mgr, other, elsewhere, Day, 9);
            Scan(mgr, other, elsewhere, Day, 10);                        // branch not asked for

            // The period runs from day 0 to day 13 inclusive, which gives 14 report days. The
            // scans on day 14 fall outside it.
            var report = new TimeSheetDataManager().TwoWeekReport(Day, Day.AddDays(13), new List<string> { branch });
            // The name is padded with spaces and both branches are passed, yet exactly one line
            // for emp is expected. The padded name must therefore still match emp, and the other
            // employee drops out.
            var mine = new TimeSheetDataManager().TwoWeekReportByEmployeeName(Day, Day.AddDays(13), " " + emp + " ", new List<string> { branch, elsewhere });

            var line = Assert.Single(report);
            Assert.Equal(emp, line.EmployeeName);
            Assert.Equal(branch, line.BranchName);
            Assert.Equal(14, line.WorkStructue.Count);
            Assert.Equal(Enumerable.Range(0, 14).Select(d => (DateTime?)Day.AddDays(d)), line.WorkStructue.Select(w => w.CurrentQeryDate));
            // Day 0 sums 09:00–17:20 (8.33 h) and 18:00–19:00 (1 h) to 9.33. The open entry on day
            // 2 counts 0, and 9.33 + 2.5 on day 13 gives the 11.83 total, compared to two
            // decimals.
            Assert.Equal(9.33, line.WorkStructue[0].HoursWorked);
            Assert.Equal(0, line.WorkStructue[2].HoursWorked);
            Assert.Equal(2.5, line.WorkStructue[13].HoursWorked);
            Assert.Equal(11.83, line.TotalWorkedHours, 2);
            var mineLine = Assert.Single(mine);
            Assert.Equal(line.WorkStructue.Select(w => w.HoursWorked), mineLine.WorkStructue.Select(w => w.HoursWorked));
            Assert.Equal(11.83, mineLine.TotalWorkedHours, 2);
        }

        [Fact]
        public void Day_summary_per_branch_totals_closed_minutes_and_shows_the_current_status()
        {
            // The summary is queried by branch code, so a branch is created first, along with
            // sales-rep rows that carry its PCode and the contact details checked later.
            BranchTestData.EnsureCompany();
            var branch = BranchTestData.NewBranch();
            string worker = Unique("Worker "), starter = Unique("Starter ");
            foreach (var name in new[] { worker, starter })
                new MaintenanceManager().AddNewBranchInformation(new ValsaVex.Data.SalesRepList { Name = name, PCode = branch.PCode, Discontinued = false, Address = "2 Side St", Email = name + "@mail.test", Mobile = "0411", HPhone = "0299", Suburb = "Town" });
            var mgr = new TimeSheetManager();
            Scan(mgr, worker, branch.Name, Day, 9);
            Scan(mgr, worker, branch.Name, Day, 12);
            Scan(mgr, worker, branch.Name, Day, 13);
            Scan(mgr, worker, branch.Name, Day, 17);
            Scan(mgr, starter, branch.Name, Day, 8);
            // This scan is on the following day, so it must not add to the worker's total for the
            // queried day.
            Scan(mgr, worker, branch.Name, Day.AddDays(1), 9);

            // The day is passed as a year-month-day string rather than as a DateTime.
            var summary = mgr.SearchTimeSheetByBranchCodeandDate(branch.PCode, "2021-03-01");

            Assert.Equal(2, summary.Count);
            var w = summary.Single(s => s.EmployeeName == worker);
            // The worker closed 09:00–12:00 (180 min) and 13:00–17:00 (240 min), 420 in all. Start
            // and end come from the first scan and the last closing scan, and having two entries
            // sets IsMultiRecords.
            Assert.Equal(420d, w.TotalTimeWorked);
            Assert.Equal(Day.AddHours(9), w.StartDate);
            Assert.Equal(Day.AddHours(17), w.EndDate);
            Assert.Equal("Out", w.CurrentStatus);
            Assert.True(w.IsMultiRecords);
            Assert.Equal(worker + "@mail.test", w.ContactInformation.Email);
            var st = summary.Single(s => s.EmployeeName == starter);
            // The starter's only entry is still open, so it adds no minutes and the status stays
            // In. Starting at 08:00 puts the starter first by StartDate.
            Assert.Equal(0d, st.TotalTimeWorked);
            Assert.Equal("In", st.CurrentStatus);
            Assert.Equal(starter, summary.OrderBy(s => s.StartDate).First().EmployeeName);
        }

        [Fact]
        public void Reference_codes_are_added_listed_when_active_and_deleted()
        {
            var mgr = new MaintenanceManager();
            // One active and one inactive code are added. Only the active code may appear in the
            // active list, and the full list must still hold the inactive one after the active one
            // is deleted.
            var active = mgr.AddTimesheetReferenceEntry(new TimeSheetReferences { Name = Unique("ref"), Description = "job", Active = true, CreatedBy = "t", CreatedDate = DateTime.Now });
            var inactive = mgr.AddTimesheetReferenceEntry(new TimeSheetReferences { Name = Unique("ref"), Description = "old", Active = false, CreatedBy = "t", CreatedDate = DateTime.Now });

            Assert.True(active.ID > 0);
            Assert.Equal(0, mgr.AddTimesheetReferenceEntry(active).ID);   // an entry with an id is not added again
            var list = mgr.GetActiveTimesheetreferencelist();
            Assert.Contains(list, r => r.ID == active.ID);
            Assert.DoesNotContain(list, r => r.ID == inactive.ID);

            // After deletion, the lookup by that id is expected to return null rather than throw.
            mgr.DeleteTimesheetReferenceById(active.ID);

            Assert.Null(mgr.getTimesheetReferenceById(active.ID));
            Assert.Contains(mgr.GetTimesheetreferencelist(), r => r.ID == inactive.ID);
        }
    }
}
