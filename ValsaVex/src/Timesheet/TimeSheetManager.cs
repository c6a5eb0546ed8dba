/*
 * Public business-layer entry point for timesheets. Every method forwards its arguments unchanged
 * to one TimeSheetDataManager made in the constructor and returns its result as is. Return types
 * mix the mapped Data.TimeSheet rows and the plain Entity.TimeSheet objects. Both namespaces are
 * imported, so TimeSheet must be written with its namespace or the reference is ambiguous. The
 * manager keeps no other state, so calls can come in any order.
 */
using ValsaVex.Timesheet.Data;
using ValsaVex.Timesheet.Entity;
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using ValsaVex.Db;
using System.Data.SqlClient;
using ValsaVex.Publicmodels;

namespace ValsaVex.Timesheet
{
    public class TimeSheetManager : BusinessManager
    {
        /// <summary>
        /// Created once per manager and used by every method, and no method replaces it.
        /// </summary>
        private TimeSheetDataManager timedatamanager;

        public TimeSheetManager()
        {
            timedatamanager = new TimeSheetDataManager();
        }

        //summary of the timesheet information by the default category
        public ValsaVex.Timesheet.Entity.TimeSheet DashLetInfromation()
        {
            return timedatamanager.SummaryInfromationByDefaultCategory();
        }
        //summary of the worked time for the dashboard display
        public IList<SummaryDashBoard> SummaryDashletInformation(DateTime requestdatetime)
        {

            // Calls the same data-manager method as
            // GetTimesheetDashBoardSummaryBasedOnBranchAndStatus, so both give identical results
            // for the same date.
            return timedatamanager.TimesheetDashBoardSummaryBasedOnBranchAndStatus(requestdatetime);
        }
        //to get the default timesheetcategory
        public ValsaVex.Timesheet.Data.TimeSheetCat DefaultCategory()
        {

            return timedatamanager.TimeSheetDefaultSingleCategory();
        }
        //to get the timesheet category exlude of default category
        public List<ValsaVex.Timesheet.Data.TimeSheetCat> TimeSheetCategoryExcludeDefault()
        {
            return timedatamanager.TimeSheetLeaveCategory();
        }
        //to scan in/scan out
        public ValsaVex.Timesheet.Entity.TimeSheet AddScandTimeSheet(string username, string branchname, string category, int tscatidvalue, DateTime stdate, DateTime datecomp, string notes, float latitude, float longitude, string currentgeoaddress, string referencetype)
        {
            // All eleven arguments pass through in order, and the data manager's parameter order
            // must match. Several adjacent arguments share a type (three strings, two DateTimes,
            // two floats), so a swap would still compile.
            return timedatamanager.InsertScannedTimeSheet(username, branchname, category, tscatidvalue, stdate, datecomp, notes, latitude, longitude, currentgeoaddress, referencetype);
        }


        //to request for leave by employee name
        public ValsaVex.Timesheet.Data.TimeSheet AddRequestLeave(string employeename, string leavereason, int leavecatid, DateTime requestdate, string branchname)
        {
            // Unlike the scan call, this returns the mapped Data.TimeSheet, so callers get the
            // table row type and not the Entity object.
            return timedatamanager.InsertTimeSheetLeaveForReQuest(employeename, leavereason, leavecatid, requestdate, branchname);
        }

        //timesheet record by record id
        public ValsaVex.Timesheet.Data.TimeSheet TimeSheetById(int dbidvalue)
        {
            return timedatamanager.TimeSheetByRecordID(dbidvalue);
        }
        //the timesheet summary method
        public List<ValsaVex.Timesheet.Entity.TimeSheet> CompleteSummaryInformation(DateTime requesteddatetime)
        {
            // Returns Entity objects, the type that carries Status and TimeWorked.
            return timedatamanager.TimeSheetSummaryInformation(requesteddatetime);
        }

        //to get the timesheet records based on the values selected and to update them as verified
        public List<ValsaVex.Timesheet.Data.TimeSheet> VerifySelectedList(List<int> timesheetidvalues)
        {
            // The ids go through as one list, and an empty list is passed on with no check here.
            return timedatamanager.VerifyTimesheetSelectedIdValues(timesheetidvalues);
        }
        //to get the current pay rate information for the employee
        public ValsaVex.Timesheet.Data.TimeSheetEmpPayRate PayRateByEmployeeNameAndCategory(string employeename, string category)
        {
            return timedatamanager.TimeSheetPayRateForEmployeeByCategory(employeename, category);
        }

        //default category by category name
        public ValsaVex.Timesheet.Data.TimeSheetCat DefaultCategoryByCategoryName(string _tscatname)
        {
            return timedatamanager.GetDefaultCategoryByCategoryName(_tscatname);
        }


        public List<ValsaVex.Timesheet.Data.TimeSheetCat> TimeSheetCategories()
        {
            return timedatamanager.GetTimeSheetCategories();
        }
        public List<PublicModelInformation.TimeSheetSummary> SearchTimeSheetByBranchCodeandDate(string branchcode, string startdate)
        {
            // The start date is passed on as a string and is not parsed here. The result type is
            // PublicModelInformation.TimeSheetSummary, not Data.TimeSheetSummary.
            return timedatamanager.TimeSheetByBranchandStartDate(branchcode, startdate);
        }
        public List<Timesheet.Entity.TimeSheet> SearchTimeSheetByEmployeeNameBranchCodeDate(string branchcode,string employee,string startdate)
        {
            // Dates stay strings here too, but this search returns Entity objects rather than
            // summaries.
            return timedatamanager.TimeSheetByEmployeeNameBranchCodeStartDate(branchcode, employee, startdate);
        }
         
        public bool MarkTimesheetPastEntries(string employeename, DateTime scanntime)
        {
            return timedatamanager.MarkTimesheetPastEntries(employeename, scanntime);
        }



        public void UpdateTimeSheetImageNameBySheetId(string TimeSheetId, string CompleteImageName, string logincode)
        {
            // The sheet id arrives as a string and is passed on unconverted. Nothing is returned,
            // so a failure can surface only as an exception.
            timedatamanager.UpdateTimeSheetImageNameById(TimeSheetId, CompleteImageName,logincode);
        }

        // to get the time sheet for time sheet lists based on user and date and branch detail in server
        public IList<Data.TimeSheet> getTimeSheetByUserDetailsAndDate(string FullName, string BranchName, string ScanDate)
        {
            // All three filters, including the scan date, are strings passed on as given.
            return timedatamanager.getTimeSheetForUseByFullNameBranchNameScandate(FullName, BranchName, ScanDate); 
        }

        //Timesheet: Get the Timesheet dashboard data
        public IList<SummaryDashBoard> GetTimesheetDashBoardSummaryBasedOnBranchAndStatus(DateTime requesteddatetime)
        {
            return timedatamanager.TimesheetDashBoardSummaryBasedOnBranchAndStatus(requesteddatetime);
        }
        // Get the current emplyee pay rate details
        public IList<TimeSheetEmpPayRate> getEmployePayRatesByEmployeeName(string employeename)
        {
            // Returns every pay-rate row found for the name, whereas
            // PayRateByEmployeeNameAndCategory narrows the search to one category and returns a
            // single row.
            return timedatamanager.getEmployeePayRatesByEmployeeName(employeename); 
        }
        
    }
}
