/*
 * Writes audit entries for timesheets sent to Xero or MYOB payroll, one entry for each timesheet,
 * through the Auditor. Each public entry point first loads the group's stored timesheet categories
 * from a DbTokenRepository. For each timesheet it then picks a success or failure action, looks up
 * the employee name, builds the detail text with the matching CreateLogDetail overload and passes
 * it to Log. Both overloads produce the same layout: a header line with the employee and date
 * range, then one line for each timesheet line giving its category name and total hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xero.Api.Payroll.Australia.Model;
using ValsaVex.External.Xero;
using ValsaVex.External.XeroNew.Data;
using ValsaVex.Security;

namespace ValsaVex.Timesheet
{
    public static class LogTimesheet
    {
        /// <summary>
        /// Builds the Xero detail text by matching each line's earnings rate id, as a string,
        /// against the stored EarningsRateID values; a line with no match prints an empty category
        /// name.
        /// </summary>
        private static string CreateLogDetail(Xero.Api.Payroll.Australia.Model.Timesheet timesheet, string employeeName, List<XeroTimeSheetCategories> categories)
        {
            StringBuilder logDetailBuilder = new StringBuilder();

            string timesheetDeatilfmtString = "Timesheet => Employee: {0}; Start Date: {1}; End Date: {2};";
            string categoryDetailfmtString = "        Category: {0}; Total Hours: {1}";

            logDetailBuilder.AppendLine(string.Format(timesheetDeatilfmtString, employeeName, timesheet.StartDate.ToShortDateString(), timesheet.EndDate.ToShortDateString()));
            // When the timesheet has no lines, only the header is returned and the " Categories :"
            // heading is left out.
            if (timesheet.TimesheetLines != null && timesheet.TimesheetLines.Count > 0)
            {
                logDetailBuilder.AppendLine(" Categories :");
                foreach (var tshtLine in timesheet.TimesheetLines)
                {
                    // If several stored categories share the same id, FirstOrDefault takes the
                    // first one.
                    var category = categories.Where(ctg => ctg.EarningsRateID == tshtLine.EarningsRateId.ToString()).FirstOrDefault();
                    // Hours are the sum of the line's units, so units of 7.5, 8 and 0 give "Total
                    // Hours: 15.5".
                    decimal totalHours = tshtLine.NumberOfUnits.Sum();
                    string line = string.Format(categoryDetailfmtString, (category != null ? category.TimeSheetCategory : string.Empty), totalHours);
                    logDetailBuilder.AppendLine(line);
                }
            }

            return logDetailBuilder.ToString();
        }

        /// <summary>
        /// This MYOB overload matches each line's payroll category UID against the same
        /// EarningsRateID column used for Xero.
        /// </summary>
        private static string CreateLogDetail(MYOB.AccountRight.SDK.Contracts.Version2.Payroll.Timesheet timesheet, string employeeName, List<XeroTimeSheetCategories> categories)
        {
            StringBuilder logDetailBuilder = new StringBuilder();

            string timesheetDeatilfmtString = "Timesheet => Employee: {0}; Start Date: {1}; End Date: {2};";
            string categoryDetailfmtString = "        Category: {0}; Total Hours: {1}";

            logDetailBuilder.AppendLine(string.Format(timesheetDeatilfmtString, employeeName, timesheet.StartDate.ToShortDateString(), timesheet.EndDate.ToShortDateString()));
            if (timesheet.Lines != null && timesheet.Lines.Count() > 0)
            {
                logDetailBuilder.AppendLine(" Categories :");
                foreach (var tshtLine in timesheet.Lines)
                {
                    var category = categories.Where(ctg => ctg.EarningsRateID == tshtLine.PayrollCategory.UID.ToString()).FirstOrDefault();
                    // Sums Hours across the line's entries; a line with no entries shows 0.
                    decimal totalHours = tshtLine.Entries.Sum(x => x.Hours);
                    string line = string.Format(categoryDetailfmtString, (category != null ? category.TimeSheetCategory : string.Empty), totalHours);
                    logDetailBuilder.AppendLine(line);
                }
            }

            return logDetailBuilder.ToString();
        }

        /// <summary>
        /// Each call creates a new Auditor, and reason defaults to an empty string.
        /// </summary>
        private static void Log(LogAction action, string screenName, string details, User currentUser, string reason = "")
        {
            Auditor trialTimesheetLog = new Auditor();
            trialTimesheetLog.Log(action, screenName, details, reason, currentUser);
        }

        public static void LogTimesheetsForXero(List<Xero.Api.Payroll.Australia.Model.Timesheet> timesheetsToLog, string groupName, User currentUser)
        {
            // A null or empty list returns before any repository is created, so nothing is logged.
            if (timesheetsToLog == null || timesheetsToLog.Count() == 0) return;
            LogAction logAction = LogAction.IntegrareTimesheet;

            string logDetailSuccess = string.Empty;

            // The repository and category list are created once and reused for every timesheet in
            // the loop.
            DbTokenRepository localDbRepo = new DbTokenRepository(groupName);
            List<XeroTimeSheetCategories> xeroCategories = localDbRepo.GetAllXeroTimeSheetCategories();
            foreach (Xero.Api.Payroll.Australia.Model.Timesheet timesheet in timesheetsToLog)
            {
                // A Xero timesheet whose Id is Guid.Empty is logged as a failure; any other Id is
                // logged as a success.
                bool syncFailed = timesheet.Id.Equals(Guid.Empty);
                logAction = syncFailed ? LogAction.IntegationFailure : LogAction.IntegareTimesheet;
                string employeeName = localDbRepo.GetEmployeeNameByXeroEmployeeID(timesheet.EmployeeId.ToString());
                logDetailSuccess = CreateLogDetail(timesheet, employeeName, xeroCategories);

                Log(logAction, "Xero Integration", logDetailSuccess, currentUser);
            }
        }

        public static void LogTimesheetsForMYOB(List<MYOB.AccountRight.SDK.Contracts.Version2.Payroll.Timesheet> timesheetsToLog, string groupName, User currentUser)
        {
            if (timesheetsToLog == null || timesheetsToLog.Count() == 0) return;
            LogAction logAction = LogAction.IntegrareTimesheet;

            string logDetailSuccess = string.Empty;

            DbTokenRepository localDbRepo = new DbTokenRepository(groupName);
            List<XeroTimeSheetCategories> xeroCategories = localDbRepo.GetAllXeroTimeSheetCategories();
            foreach (MYOB.AccountRight.SDK.Contracts.Version2.Payroll.Timesheet timesheet in timesheetsToLog)
            {
                // For MYOB, failure is decided by an empty employee UID, and that same UID is used
                // for the name lookup.
                bool syncFailed = timesheet.Employee.UID.Equals(Guid.Empty);
                logAction = syncFailed ? LogAction.IntegationFailure : LogAction.IntegareTimesheet;
                string employeeName = localDbRepo.GetEmployeeNameByXeroEmployeeID(timesheet.Employee.UID.ToString());
                logDetailSuccess = CreateLogDetail(timesheet, employeeName, xeroCategories);

                // The screen name is what tells MYOB entries apart from Xero entries in the audit
                // log.
                Log(logAction, "MYOB Integration", logDetailSuccess, currentUser);
            }
        }

    }
}
