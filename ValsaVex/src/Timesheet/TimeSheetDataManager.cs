/*
 * Records employee clock-in and clock-out scans in the client database, and builds branch,
 * dashboard and per-day hour reports from the same TimeSheet rows. InsertScannedTimeSheet either
 * closes today's open row in the default "Ordinary Hours" category or inserts a new one. The
 * reading methods later work out In/Out status from whether StartTime and EndTime are set. Dates
 * are compared after formatting as yyyy/MM/dd and parsing back, which drops the time of day. The
 * report methods load matching rows into memory, group them, and then call private helpers that
 * run further per-employee queries through the inherited ClientContext.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security.Data;
using ValsaVex.Timesheet.Data;
using ValsaVex.Tool.Helper;
#endregion
namespace ValsaVex.Timesheet
{
    /// <summary>
    /// Nearly every query goes through ClientContext, which this class does not declare and so
    /// reads from its base class. The flag reset in InsertScannedTimeSheet and
    /// UpdateTimeSheetImageNameById open contexts of their own instead.
    /// </summary>
    public class TimeSheetDataManager : DataManager
    {
        public TimeSheetDataManager(){}
        /// <summary>
        /// This entry is created byt the timesheet client machine either manually or scanned.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="branchname"></param>
        /// <param name="category"></param>
        /// <param name="tscatid"></param>
        /// <param name="stdate"></param>
        /// <param name="datetimecomponent"></param>
        /// <param name="notes"></param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="currentgeoaddress"></param>
        /// <param name="referencetype"></param>
        /// <returns></returns>
        public Timesheet.Entity.TimeSheet InsertScannedTimeSheet(string username, string branchname, string category, int tscatid, DateTime stdate, DateTime datetimecomponent, string notes,float latitude,float longitude,string currentgeoaddress,string referencetype)
        /*Based on the date ,the timesheet operating engine will mark the timesheet from in to out,update */
        {
            // The pay-rate lookup, the open-entry query, the tracked update and SubmitChanges
            // below all use this one context instance, so the rows changed here are the rows it
            // saves.
            var context = ClientContext;
            Data.TimeSheet performTSUpdation = null;
            Timesheet.Entity.TimeSheet scannedtimesheetresult = null;
            // Stays 0 when the employee has no pay-rate row for the default category, which makes
            // TotAmt 0 on check-out.
            var defaultpayrate = 0.0m;
            // Matches on the default category's TSCat and the user name. If several rows match,
            // FirstOrDefault takes the first one the database returns.
            var employeepayrate = context.TimeSheetEmpPayRate.Where(
                tx => tx.TimeSheetCat == TimeSheetDefaultSingleCategory().TSCat && tx.EmployeeName == username).
                FirstOrDefault();
            if (employeepayrate != null)
                defaultpayrate = employeepayrate.PayRate;
            // Collects the employee's default-category rows for the scan day where StartTime or
            // EndTime is still missing. The scan date is cut to midnight, so a stdate with a time
            // part still matches a TSDate stored at midnight. What this list holds decides the
            // path: an open row means check-out, and an empty list means check-in.
            var nullableCommitEntry = context.TimeSheet.Where(
                t =>
                t.Employee == username && t.TSDate ==  DateTime.Parse(stdate.ToString("yyyy/MM/dd"))
                && t.TSCat == TimeSheetDefaultSingleCategory().TSCat).
                OrderBy(t => t.TSDate).
                ThenBy(t => t.Employee).
                Where(
                    t =>
                    t.StartTime == null || t.EndTime == null).
                ToList();
            // Because of the break, only the first row with no EndTime is closed. If the list
            // holds only rows that have an EndTime but no StartTime, nothing is updated. The
            // insert branch is skipped as well, since the count is not zero.
            if (nullableCommitEntry.Count() > 0)
                foreach (var _listobject in nullableCommitEntry.Where(_listobject => _listobject.EndTime == null))
                {
                    // Re-reads the row by ID through the same context so the assignments below are
                    // tracked for SubmitChanges.
                    performTSUpdation = context.TimeSheet.SingleOrDefault(t => t.ID == _listobject.ID);
                    performTSUpdation.EndTime = datetimecomponent;
                    performTSUpdation.PayRate = defaultpayrate;
                    performTSUpdation.CurrentScanFlag = true; 
                    performTSUpdation.ReferenceType = referencetype;
                    // Works out the duration in hours from minutes. For example, 09:00 to 17:30 is
                    // 510 minutes, or 8.5 hours; with a pay rate of 20 the next line stores a
                    // TotAmt of 170.
                    var totaltimeHours = performTSUpdation.EndTime.Value.Subtract(performTSUpdation.StartTime.Value).TotalMinutes / 60;
                    performTSUpdation.TotAmt = defaultpayrate * (decimal)totaltimeHours;
                    break;
                }
            if (performTSUpdation != null)
            {
                // A different note is appended after a space, so "late" plus "left early" becomes
                // "late left early". An identical note leaves the text unchanged.
                performTSUpdation.Notes = performTSUpdation.Notes != notes ? performTSUpdation.Notes + " " + notes : notes;
                //geocoding latitud.longitude
                performTSUpdation.OutGeoAddress = currentgeoaddress;
                performTSUpdation.OutLatitude = latitude;
                performTSUpdation.OutLongitude = longitude;
                // Saves the end time, pay figures, notes and out location in one submit.
                context.SubmitChanges();
                // Status "Out" tells the caller that this scan closed an existing row rather than
                // opening one.
                scannedtimesheetresult = new Timesheet.Entity.TimeSheet
                {
                    Status = "Out",
                    ID = performTSUpdation.ID,
                    Employee = performTSUpdation.Employee,
                    Branch = performTSUpdation.Branch,
                    StartTime = performTSUpdation.StartTime,
                    EndTime = performTSUpdation.EndTime,
                    TSCat = performTSUpdation.TSCat,
                    InLatitude = performTSUpdation.InLatitude,
                    InLongitude = performTSUpdation.InLongitude,
                    OutLatitude = performTSUpdation.OutLatitude,
                    OutLongitude = performTSUpdation.OutLongitude,
                    Notes = performTSUpdation.Notes,
                    InGeoAddress = performTSUpdation.InGeoAddress,
                    OutGeoAddress = performTSUpdation.OutGeoAddress,
                    ReferenceType =performTSUpdation.ReferenceType
                };
            }
            // No open or half-filled row exists for the day, so this scan starts a new entry with
            // only the in-side fields set.
            if (nullableCommitEntry.Count == 0)
            {
                //get the pay rate also 
                performTSUpdation = new Data.TimeSheet
                {
                    Branch = branchname,
                    Employee = username,
                    TSCat = category,
                    TSCatID = tscatid,
                    TSDate = stdate,
                    StartTime = datetimecomponent,
                    Verified = false,
                    isExtracted = false,
                    CurrentScanFlag=true,
                    PayRate = defaultpayrate,
                    Notes = notes,
                    InLatitude = latitude,
                    InLongitude = longitude,
                    InGeoAddress = currentgeoaddress,
                    ReferenceType = referencetype
                };
                // InsertOnSubmit only queues the row and SubmitChanges writes it. The ID copied
                // into the result right after is read from the row once that submit has run.
                context.TimeSheet.InsertOnSubmit(performTSUpdation);
                context.SubmitChanges();
                scannedtimesheetresult = new Timesheet.Entity.TimeSheet
                {
                    Status = "In",
                    ID = performTSUpdation.ID,
                    Employee = performTSUpdation.Employee,
                    Branch = performTSUpdation.Branch,
                    StartTime = performTSUpdation.StartTime,
                    EndTime = performTSUpdation.EndTime,
                    TSCat = performTSUpdation.TSCat,
                    InLatitude = performTSUpdation.InLatitude,
                    InLongitude = performTSUpdation.InLongitude,
                    OutLatitude = performTSUpdation.OutLatitude,
                    OutLongitude = performTSUpdation.OutLongitude,
                    Notes = performTSUpdation.Notes,
                    InGeoAddress = performTSUpdation.InGeoAddress,
                    OutGeoAddress = performTSUpdation.OutGeoAddress,
                    ReferenceType = performTSUpdation.ReferenceType
                };
                // A separate context clears CurrentScanFlag on every other row, leaving the new
                // row as the only flagged one; SummaryInfromationByDefaultCategory reads this
                // flag. The clearing runs only on the check-in path; the check-out path sets the
                // flag on the row it closes and clears nothing.
                using (var datacontext = DbFactory.Instance.CreateClientDataContext<CpContext>())
                {
                    datacontext.ExecuteCommand(
                        "update [dbo].[Timesheet] set CurrentScanFlag=0 where ID <> " + scannedtimesheetresult.ID ?? "");
                }
            }
            // Null when the day's list was not empty but held no row without an EndTime.
            return scannedtimesheetresult;
        }
        public  TimeSheetCat TimeSheetDefaultSingleCategory()
        {
            // Finds the category whose DefaultCategory text is "Ordinary Hours". SingleOrDefault
            // gives null when there is none and throws when there is more than one. The scan,
            // summary and pay-rate code therefore expect exactly one such row.
            var singledefaultcategorydetails =
    ClientContext.
        TimeSheetCategory.
        Where(t => t.DefaultCategory == "Ordinary Hours").
        SingleOrDefault();
            return singledefaultcategorydetails;
        }
        
        /// <summary>
        /// The complement of TimeSheetDefaultSingleCategory: every category whose DefaultCategory
        /// text is not "Ordinary Hours".
        /// </summary>
        public List<TimeSheetCat> TimeSheetLeaveCategory()
        {
            return ClientContext.TimeSheetCategory.Where(a => a.DefaultCategory != "Ordinary Hours").ToList();
        }

        public Timesheet.Entity.TimeSheet SummaryInfromationByDefaultCategory()
        
        {
            // When no default category row exists, _DefaultCategory is never filled in and the
            // query below still runs rather than throwing.
            var timesheetcatinfo = TimeSheetDefaultSingleCategory();
            var _DefaultCategory = string.Empty;
            if (timesheetcatinfo != null)
                _DefaultCategory = timesheetcatinfo.TSCat.ToString();
            // Looks for today's default-category row with CurrentScanFlag set; "today" comes from
            // the server clock via DateTime.Now. InsertScannedTimeSheet sets this flag on each row
            // it creates or closes and clears it elsewhere on check-in, so this normally finds the
            // day's latest scan. FirstOrDefault returns null when nobody has scanned today.
            var summaryinformation =
                ClientContext.
                    TimeSheet.
                    Where(
                        a =>
                            a.TSCat == _DefaultCategory &&
                            a.TSDate == DateTime.Parse(DateTime.Now.ToString("yyyy/MM/dd")) && a.CurrentScanFlag == true
                        ).
                    Select(a => new Timesheet.Entity.TimeSheet
                                {
                                    TSDate = a.TSDate,
                                    TSCat = a.TSCat,
                                    StartTime = a.StartTime,
                                    EndTime = a.EndTime,
                                    Employee = a.Employee
                                }).AsQueryable().FirstOrDefault();
            return summaryinformation;
        }
        /// <summary>
        /// Insert the Leave LogIn
        /// </summary>
        /// <param name="employeename"></param>
        /// <param name="leavereason"></param>
        /// <param name="leavecatid"></param>
        /// <param name="requestdate"></param>
        /// <param name="branchname"></param>
        /// <returns></returns>
        public Data.TimeSheet InsertTimeSheetLeaveForReQuest(string employeename, string leavereason, int leavecatid, DateTime requestdate,string branchname)
        {
            // A leave row opens with StartTime equal to the request date and no EndTime.
            // VerifyTimesheetSelectedIdValues therefore treats it as open, and
            // MarkTimesheetPastEntries closes it when called with a later-day scan time for the
            // same employee. The leave reason text is stored as the category name in TSCat.
            var genericTSLeaveRequest = new Data.TimeSheet
                                        {
                                            Employee = employeename,
                                            TSCat = leavereason,
                                            TSCatID = leavecatid,
                                            Branch=branchname,
                                            TSDate = requestdate,
                                            StartTime =Convert.ToDateTime( requestdate),
                                            Verified = false,
                                            isExtracted = false,
                                            ReferenceType = string.Empty
                                        };
            // Insert and submit use the same context instance, so the object returned is the one
            // that was saved.
            var tmpDataContext = ClientContext;
            tmpDataContext.
                TimeSheet.
                InsertOnSubmit(genericTSLeaveRequest);
            tmpDataContext.SubmitChanges();
            return genericTSLeaveRequest;
        }
        /// <summary>
        /// TimeSheetRecordId
        /// </summary>
        /// <param name="dbidvalue"></param>
        /// <returns></returns>
        public Data.TimeSheet TimeSheetByRecordID(int dbidvalue)
        {
            // Returns null when no row has this ID.
            var retrystimesheet =
                ClientContext.
                    TimeSheet.
                    Where(i => i.ID == dbidvalue).
                    SingleOrDefault();
            return retrystimesheet;
        }
        
        public List<Timesheet.Entity.TimeSheet> ListofTimesheetEntryByEntryDate(DateTime? entrydatetime)
        {
            var performSingleEntryInquiry = ClientContext;
            // AsEnumerable pulls the whole TimeSheet table into memory, so the date filter below
            // runs in memory rather than in SQL.
            IEnumerable<Data.TimeSheet> timesheetdetail = ClientContext.TimeSheet.AsEnumerable();
            // A null argument skips the filter and returns every row. Rows with a null StartTime
            // never pass the >= test.
            if (entrydatetime != null)
            {
                timesheetdetail =
                    timesheetdetail.Where(u => u.StartTime >= entrydatetime);
            }
            IList<Data.TimeSheet> timesheetlist = timesheetdetail.ToList();
            // Each stored row is copied field by field into the entity type, including the image
            // and location columns.
            if (timesheetlist.Count > 0)
            {
                var mapperdatainformation = new List<Timesheet.Entity.TimeSheet>();
                mapperdatainformation.AddRange(
                    timesheetlist.Select(titem => new Timesheet.Entity.TimeSheet
                    {
                        ID = titem.ID,
                        Branch = titem.Branch,
                        EmpID = titem.EmpID,
                        Employee = titem.Employee,
                        EndTime = titem.EndTime,
                        isExtracted = titem.isExtracted,
                        Lunch = titem.Lunch,
                        Notes = titem.Notes,
                        PayRate = titem.PayRate,
                        ReferenceType = titem.ReferenceType,
                        StartTime = titem.StartTime,
                        TSCat = titem.TSCat,
                        TSCatID = titem.TSCatID,
                        TSDate = titem.TSDate,
                        Verified = titem.Verified,
                        VerifiedBy = titem.VerifiedBy,
                        VerifiedDate = titem.VerifiedDate,
                        InGeoAddress = titem.InGeoAddress,
                        InImageLocation = titem.InImageLocation,
                        InLatitude = titem.InLatitude,
                        InLongitude = titem.InLongitude,
                        OutGeoAddress = titem.OutGeoAddress,
                        OutImageLocation = titem.OutImageLocation,
                        OutLatitude = titem.OutLatitude,
                        OutLongitude = titem.OutLongitude
                    }));
                return mapperdatainformation ;
            }
            // The caller gets null rather than an empty list when no row matches.
            return null;
        }
      
        /// <summary>
        /// Builds one summary line per employee. Those with a row on the requested day get their
        /// latest row (highest ID) for that day. Every other employee with rows on other days gets
        /// their latest row overall. Example: if A scanned today twice and B only scanned
        /// yesterday, the result holds A's second row from today and B's row from yesterday.
        /// </summary>
        public List<Timesheet.Entity.TimeSheet> TimeSheetSummaryInformation(DateTime requestdatetime)
        {
            // Rows are grouped by date and employee before the date filter runs. The final Where
            // keeps only the requested day's pairs, so each employee appears at most once in
            // _TimesheetIn.
            var retrievallistdata = ClientContext.TimeSheet;
            // ReSharper disable once InconsistentNaming
            var _TimesheetIn =
                retrievallistdata.
                    GroupBy(o => new
                    {
                        o.TSDate,
                        o.Employee
                    }).
                    Select(grouplist => new Timesheet.Entity.TimeSheet
                    {
                        TSDate = grouplist.Key.TSDate,
                        Employee = grouplist.Key.Employee
                    }).
                    OrderBy(i => i.Employee).
                    Where(i => i.TSDate == DateTime.Parse(requestdatetime.ToString("yyyy/MM/dd"))).
                    ToList();
            //take the employee names
            var employeenamelist = _TimesheetIn.Select(u => u.Employee).AsEnumerable();
            var tsinformationretrieval = new List<Timesheet.Entity.TimeSheet>();
            if (_TimesheetIn.Count() > 0)
            {
                foreach (var itementry in _TimesheetIn)
                {
                    // "Latest" means highest ID, not latest StartTime. The date and employee pair
                    // came from existing rows, so a row is always found here.
                    var summaryresults = ClientContext.
                    TimeSheet.
                    Where(i => i.TSDate == itementry.TSDate && i.Employee == itementry.Employee).
                                    OrderByDescending(i => i.ID).
                                    Take(1).
                                    SingleOrDefault();
                    tsinformationretrieval.Add
                        (
                            // ReSharper disable once RedundantObjectCreationWithObjectInitializer
                            new Timesheet.Entity.TimeSheet
                            {
                                TSDate = itementry.TSDate,
                                Employee = itementry.Employee,
                                StartTime = summaryresults.StartTime,
                                EndTime = summaryresults.EndTime,
                                Branch = summaryresults.Branch,
                                ReferenceType = summaryresults.ReferenceType
                            }
                        );
                }
            }
            // employees who have no entry on the requested day still show their latest record,
            // so they appear in the summary-dashboard or the mobile application
            if(_TimesheetIn.Count()>0)
            {
                // Employees in employeenamelist are excluded, so nobody already summarised for the
                // day is added twice; the name list goes to SQL as a Contains filter.
                var _todayempnamelist =
                ClientContext.
                TimeSheet.
                Where(o => !employeenamelist.Contains(o.Employee)).
                Where(o => o.TSDate != DateTime.Parse(requestdatetime.ToString("yyyy/MM/dd"))).
                Select(i => i.Employee).
                Distinct().
                ToList();
                if (_todayempnamelist.Count() > 0)
                {
                    foreach (var itnotin in _todayempnamelist)
                    {
                        // Takes the employee's highest-ID row across all dates. That row must come
                        // from some other day, since this employee has no row on the requested
                        // one.
                        var summaryresults = ClientContext.
                        TimeSheet.
                        Where(i => i.Employee == itnotin).
                                        OrderByDescending(i => i.ID).
                                        Take(1).
                                        SingleOrDefault();
                        tsinformationretrieval.Add
                            (
                                new Timesheet.Entity.TimeSheet
                                {
                                    TSDate = summaryresults.TSDate,
                                    Employee = summaryresults.Employee,
                                    StartTime = summaryresults.StartTime,
                                    EndTime = summaryresults.EndTime,
                                    Branch = summaryresults.Branch,
                                    ReferenceType = summaryresults.ReferenceType

                                }
                            );

                    }
                }
            }
            // When nobody has a row on the requested day, every employee with rows on other days
            // gets their highest-ID row, so the list is not left empty.
            if (_TimesheetIn != null && _TimesheetIn.Count() == 0)
            {
                var _todaybranchnamelist =
                ClientContext.
                TimeSheet.
                Where(k => k.TSDate != DateTime.Parse(requestdatetime.ToString("yyyy/MM/dd"))).
                Select(k => k.Employee).
                Distinct().
                ToList();
                foreach (var itnotin in _todaybranchnamelist)
                {
                    var summaryresults = ClientContext.
                    TimeSheet.
                    Where(i => i.Employee == itnotin).
                                    OrderByDescending(i => i.ID).
                                    Take(1).
                                    SingleOrDefault();
                    tsinformationretrieval.Add
                        (
                            new Timesheet.Entity.TimeSheet
                            {
                                TSDate = summaryresults.TSDate,
                                Employee = summaryresults.Employee,
                                StartTime = summaryresults.StartTime,
                                EndTime = summaryresults.EndTime,
                                Branch = summaryresults.Branch,
                                ReferenceType = summaryresults.ReferenceType
                            }
                        );

                }
            }
            // Calling ToList on AsQueryable copies the collected lines into a new list.
            return tsinformationretrieval.AsQueryable().ToList();
        }
  
        /// <summary>
        /// Orders the employee's rows that have a StartTime by ascending StartTime and returns the
        /// first one's InImageLocation, which is the earliest check-in image. If that row has no
        /// image name, ToString throws; the catch logs it and the empty string is returned.
        /// </summary>
        private string getLastInimageName(List<Timesheet.Entity.TimeSheet>timesheetlist, string employeename,string startdate)
        {
            var InImageCompletenameofthatday = string.Empty; 
            try
            {
                var imagenamelist = timesheetlist.OrderBy(u => u.StartTime).Where(u=>u.Employee==employeename && u.StartTime!=null).Select(a => a.InImageLocation);
                if (imagenamelist != null && imagenamelist.Count() > 0)
                {
                    foreach (var item  in imagenamelist)
                    {
                        InImageCompletenameofthatday = item.ToString();
                        return InImageCompletenameofthatday;
                    }
                }
                // Reached only when the in-memory list has no row with a StartTime for this
                // employee, so the database is queried for that date instead. SingleOrDefault
                // throws when more than one row qualifies, and the catch turns that into an empty
                // result.
                if (imagenamelist.Count() == 0)
                {
                    var timesheetentry =
                        ClientContext.
                            TimeSheet.
                            OrderByDescending(u => u.StartTime).
                            Where(u => u.TSDate == DateTime.Parse(startdate) && u.Employee == employeename).
                            Where(u => u.StartTime != null && u.InImageLocation != null).
                            SingleOrDefault();
                    if (timesheetentry != null && !string.IsNullOrWhiteSpace(timesheetentry.InImageLocation))
                    {
                        InImageCompletenameofthatday = timesheetentry.InImageLocation.Trim();
                        return InImageCompletenameofthatday;
                    }
                }
            }
            catch(Exception ex)
            {
                // Every failure is written to the console and swallowed, so the caller gets the
                // empty string rather than an exception.
                Console.WriteLine(ex.Message);
            }
            return InImageCompletenameofthatday;
        }
        /// <summary>
        /// Same pattern as getLastInimageName, but ordered by descending EndTime. It returns the
        /// OutImageLocation of the row that ended latest and ignores rows without an EndTime.
        /// </summary>
        private string getLastOutImageName(List<Timesheet.Entity.TimeSheet> timesheetlist, string employeename, string startdate)
        {
            var OutImageCompletenameofthatday = string.Empty;
            try
            {
                var imagenamelist = timesheetlist.OrderByDescending(u => u.EndTime).Where(u => u.Employee == employeename  && u.EndTime != null).Select(a => a.OutImageLocation);
                if (imagenamelist != null && imagenamelist.Count() > 0)
                {
                    foreach (var item in imagenamelist)
                    {
                        OutImageCompletenameofthatday = item.ToString();
                        return OutImageCompletenameofthatday;
                    }
                }
                // Database fallback for the given date when the list holds no closed row for the
                // employee. More than one match throws and yields the empty string.
                if (imagenamelist.Count() == 0)
                {
                    var timesheetentry =
                        ClientContext.
                            TimeSheet.
                            OrderByDescending(u => u.EndTime).
                            Where(u => u.TSDate == DateTime.Parse(startdate) && u.Employee == employeename).
                            Where(u => u.EndTime != null && u.OutImageLocation != null).
                            SingleOrDefault();
                    if (timesheetentry != null && !string.IsNullOrWhiteSpace(timesheetentry.OutImageLocation))
                    {
                        OutImageCompletenameofthatday = timesheetentry.OutImageLocation.Trim();
                        return OutImageCompletenameofthatday;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return OutImageCompletenameofthatday;
        }
        /// <summary>
        /// Unlike the image helpers, rows without an address are filtered out first. The result is
        /// the address from the row with the latest StartTime that has one.
        /// </summary>
        private string getLastInGeoAddress(List<Timesheet.Entity.TimeSheet> timesheetlist, string employeename, string startdate)
        {
            var InGeoAddressofthatday = string.Empty;
            try
            {
                var geoaddresslist = timesheetlist.OrderByDescending(u => u.StartTime).Where(u => u.Employee == employeename && u.StartTime != null && u.InGeoAddress!=null).Select(a => a.InGeoAddress);
                if (geoaddresslist != null && geoaddresslist.Count() > 0)
                {
                    foreach (var item in geoaddresslist)
                    {
                        InGeoAddressofthatday = item.ToString();
                        return InGeoAddressofthatday;
                    }
                }
                if (geoaddresslist.Count() == 0)
                {
                    var timesheetentry =
                        ClientContext.
                            TimeSheet.
                            OrderByDescending(u => u.StartTime).
                            Where(u => u.TSDate == DateTime.Parse(startdate) && u.Employee == employeename).
                            Where(u => u.StartTime != null && u.InGeoAddress != null).
                            SingleOrDefault();
                    if (timesheetentry != null && !string.IsNullOrWhiteSpace(timesheetentry.InGeoAddress))
                    {
                        InGeoAddressofthatday = timesheetentry.InGeoAddress.Trim();
                        return InGeoAddressofthatday;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return InGeoAddressofthatday;
        }
        /// <summary>
        /// Mirror of getLastInGeoAddress for the out side: the address from the row with the latest
        /// EndTime that carries an OutGeoAddress.
        /// </summary>
        private string getLastOutGeoAddress(List<Timesheet.Entity.TimeSheet> timesheetlist, string employeename, string startdate)
        {
            var OutGeoAddressofthatday = string.Empty;
            try
            {
                var geoaddresslist = timesheetlist.OrderByDescending(u => u.EndTime).Where(u => u.Employee == employeename && u.EndTime != null && u.OutGeoAddress!=null).Select(a => a.OutGeoAddress);
                if (geoaddresslist != null && geoaddresslist.Count() > 0)
                {
                    foreach (var item in geoaddresslist)
                    {
                        OutGeoAddressofthatday = item.ToString();
                        return OutGeoAddressofthatday;
                    }
                }
                if (geoaddresslist.Count() == 0)
                {
                    var timesheetentry =
                        ClientContext.
                            TimeSheet.
                            OrderByDescending(u => u.EndTime).
                            Where(u => u.TSDate == DateTime.Parse(startdate) && u.Employee == employeename).
                            Where(
                                u =>
                                u.EndTime != null && u.OutGeoAddress != null).
                            SingleOrDefault();
                    if (timesheetentry != null && !string.IsNullOrWhiteSpace(timesheetentry.OutGeoAddress))
                    {
                        OutGeoAddressofthatday = timesheetentry.OutGeoAddress.Trim();
                        return OutGeoAddressofthatday;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return OutGeoAddressofthatday;
        }
        private bool getIsMultiAvailable(List<Timesheet.Entity.TimeSheet> timesheetlist, string employeename)
        {
            var IsMultiAvailableofthatday = false;
            try
            {
              
                // True when the employee has more than one row with a StartTime in the list; two
                // check-ins on the day give a count of 2 and so true. The ordering has no effect
                // on the count.
                var multiavailable = timesheetlist.OrderByDescending(u => u.StartTime).Where(u => u.Employee == employeename && u.StartTime != null).Select(a => a.StartTime).Count();
                if(multiavailable>1)
                { 
                    IsMultiAvailableofthatday = true;
                    return IsMultiAvailableofthatday;
                }
            }catch(Exception)
            {
                
            }
            return IsMultiAvailableofthatday;
        }
        /// <summary>
        /// Builds the per-employee cards for one branch and day. Each card holds total minutes
        /// worked, first start and last end, In/Out status from the latest row, image URLs and
        /// contact details.
        /// </summary>
        public List<Publicmodels.PublicModelInformation.TimeSheetSummary> TimeSheetByBranchandStartDate(string branchcode, string startdate)
        {
            List<Timesheet.Entity.TimeSheet> ListofAggregatedList= new List<Timesheet.Entity.TimeSheet>();
            // In SalesRepLists, rows with Discontinued true are read as branches, with PCode as
            // the code and Name as the value stored in TimeSheet.Branch. Rows with Discontinued
            // false are read as employees, both here and in the dashboard method. The branch code
            // must match exactly one branch row.
            var branchName =
                ClientContext.
                    SalesRepLists.
                    Where(y => y.Discontinued == true && y.PCode == branchcode).
                    SingleOrDefault();
            // All of the branch's rows for the day, open or closed. These decide which employees
            // get a card and what their first start and last end are.
            var data = ClientContext.TimeSheet.Where(y =>
             y.Branch == branchName.Name &&
             y.TSDate.Value.Date == DateTime.Parse(startdate)).ToList();
            IQueryable<Data.TimeSheet> enumerable =
                ClientContext.TimeSheet.Where(i => i.TSDate == DateTime.Parse(startdate));

            // Only closed rows, because TimeWorked below needs both times.
            var timesheetweeklysummary = enumerable.Where(i => i.EndTime!= null).Where(i=>i.Branch==branchName.Name).ToList();
            
            // The day's rows ordered by employee. After grouping, each employee's latest row is
            // read from here to set the current status.
            var query = ClientContext.TimeSheet.Where(i => i.TSDate == DateTime.Parse(startdate)).
                Where(i => i.Branch == branchName.Name).
                OrderBy(i => i.Employee).
                ToList();
       
            // Grouping on every displayed field collapses exact duplicate rows into one, so a
            // duplicated session is counted once. TimeWorked is in minutes; 08:00 to 12:30 gives
            // 270.
            ListofAggregatedList =
             
                (from u in timesheetweeklysummary
                 group u by new
                 {
                     u.TSDate,
                     u.StartTime,
                     u.EndTime,
                     u.Branch,
                     u.Employee,
                     u.InGeoAddress,
                     u.OutGeoAddress,   
                     u.InImageLocation,
                     u.OutImageLocation
                 }
                     into grouplist
                     select new Timesheet.Entity.TimeSheet
                     {
                         TSDate = grouplist.Key.TSDate,
                         Employee = grouplist.Key.Employee,
                         StartTime = grouplist.Key.StartTime,
                         EndTime = grouplist.Key.EndTime,
                         Branch = grouplist.Key.Branch,
                         TimeWorked = (grouplist.Key.EndTime.Value.Subtract(grouplist.Key.StartTime.Value).TotalMinutes),
                        InGeoAddress = grouplist.Key.InGeoAddress,
                         OutGeoAddress = grouplist.Key.OutGeoAddress,
                         InImageLocation = grouplist.Key.InImageLocation,
                         OutImageLocation = grouplist.Key.OutImageLocation,
                     }).
                     OrderBy(y=>y.Employee).
                     ToList();
        
            // Produces one summary per employee, branch and date. TotalTimeWorked adds the
            // TimeWorked minutes of that employee's closed sessions, so sessions of 240 and 270
            // minutes give 510; an employee with only an open row gets 0. StartDate is the
            // earliest StartTime and EndDate the latest non-null EndTime. CurrentStatus starts as
            // "In" and is corrected below.
            var summarytimesheet =
                (from u in data
                 group u by new
                     {
                         u.Employee,
                         u.Branch,
                         u.TSDate
                     }
                     into i
                     select new Data.TimeSheetSummary
                                                   {
                                                       // The helper calls search ListofAggregatedList,
                                                       // which holds only closed sessions. They fall back
                                                       // to the database only when the employee has none
                                                       // there.
                                                       EmployeeName = i.Key.Employee,
                                                       Branch = i.Key.Branch,
                                                       StartDate = i.Min(t => t.StartTime),
                                                       EndDate = i.Max(t => t.EndTime),
                                                       TotalTimeWorked = ListofAggregatedList.AsEnumerable().Where(n=>n.Employee == i.Key.Employee).Sum(n => n.TimeWorked),

                                                       InGeoAddress=getLastInGeoAddress(ListofAggregatedList, i.Key.Employee, startdate),
                                                       OutGeoAddress=getLastOutGeoAddress(ListofAggregatedList, i.Key.Employee, startdate),
                                        OutImageName=getLastOutImageName(ListofAggregatedList,i.Key.Employee,startdate),
                                        InImageName = getLastInimageName(ListofAggregatedList, i.Key.Employee, startdate),
                                        IsMultiRecords = getIsMultiAvailable(ListofAggregatedList, i.Key.Employee),
                                        CurrentStatus="In"
                                                   }).OrderBy(y=>y.StartDate).ToList();
            var summary = new List<Data.TimeSheetSummary>();
        
            if (summarytimesheet.Count() > 0)
            {
                // For each summary, the employee's row with the latest StartTime decides the
                // status. If both times are set, the status is "Out" and that row's out image and
                // address replace the helper values; otherwise it is "In" and its in image and
                // address are used. Example: sessions 08:00–12:00 and 13:00–open give "In" with
                // the 13:00 row's in image.
                foreach(var item in summarytimesheet)
                {
                    //the below will filter the current status / 
                    var informationitem = query.Where(i => i.Employee == item.EmployeeName).OrderByDescending(i => i.StartTime).Take(1).SingleOrDefault();
                  
                    if(informationitem!=null)
                    {
                        var ChangeStatus=informationitem.StartTime !=null && informationitem.EndTime  !=null  ? "Out" : "In"; // by defautl any user will be i
                        switch(ChangeStatus)
                        {
                            case "Out":
                                 //geoaddress info
                                item.CurrentStatus = ChangeStatus;
                                item.OutImageName = informationitem.OutImageLocation;
                                item.OutGeoAddress = informationitem.OutGeoAddress;
                                break;
                            case "In":
                                  //geoaddress info
                                item.CurrentStatus = ChangeStatus;
                                item.InImageName = informationitem.InImageLocation;
                                item.InGeoAddress = informationitem.InGeoAddress;
                                break;
                        }
                    }
                    summary.Add(item);
                }
            }
            var entrylist = new List<Publicmodels.PublicModelInformation.TimeSheetSummary>();
            // The image base URL joins the configured image service address, "/Timesheet/", the
            // company's WebUserGuid and "/TimeSheet/". The company is looked up by the client
            // connection name.
            var TimeSheetConfig = new Security.Authentication();
            var CompanyGuid = string.Empty;
            CompanyGuid = TimeSheetConfig.FindCompnayName(ValsaVex.Db.DbFactory.Instance.ClientConnectionName).WebUserGuid.ToString();
            var BasicImagePath = Tool.GlobalAppSettings.GlobalAppSettings.TimeSheetImageService + "/Timesheet/"+CompanyGuid+"/TimeSheet/";
            foreach (var publicitem in summary)
            {
                // Contact details come from the employee row (Discontinued false) with the same
                // name and this branch code, and exactly one such row must exist.
                var Ref = ClientContext.SalesRepLists.Where(i => i.Name == publicitem.EmployeeName).Where(i=>i.Discontinued==false).Where(i=>i.PCode==branchcode).SingleOrDefault();
                // An empty image name stays empty instead of becoming the bare folder URL.
                // TotalTimeWorked is passed on in minutes, not hours.
                entrylist.Add(new Publicmodels.PublicModelInformation.TimeSheetSummary()
                              {
                                  EmployeeName = publicitem.EmployeeName,
                                  Branch = publicitem.Branch,
                                  StartDate = publicitem.StartDate,
                                  EndDate = publicitem.EndDate,
                                  TotalTimeWorked = publicitem.TotalTimeWorked,
                                   InImageName= (string.IsNullOrWhiteSpace(publicitem.InImageName))? "":string.Format(BasicImagePath + "{0}", publicitem.InImageName),
                                   OutImageName = (string.IsNullOrWhiteSpace(publicitem.OutImageName))? "" : string.Format(BasicImagePath +"{0}", publicitem.OutImageName),
                                  IsMultiRecords = publicitem.IsMultiRecords,
                                  InGeoAddress = publicitem.InGeoAddress,
                                  OutGeoAddress = publicitem.OutGeoAddress,
                                  CurrentStatus=publicitem.CurrentStatus,
                                  ContactInformation = new Publicmodels.PublicModelInformation.Contact
                                  {
                                      Address = Ref.Address,
                                      Email = Ref.Email,
                                      Mobile = Ref.Mobile,
                                      Phone = Ref.HPhone,
                                      Suburb = Ref.Suburb
                                  }
                              });
            }
            return entrylist.AsQueryable().ToList();
        }
        /// <param name="branchcode"></param>
        /// <param name="employeename"></param>
        /// <param name="startdate"></param>
        /// <returns></returns>
        public List<Timesheet.Entity.TimeSheet> TimeSheetByEmployeeNameBranchCodeStartDate(string branchcode,string employeename,string startdate)
        {
            // Uses the same branch lookup as TimeSheetByBranchandStartDate. The >= and <= bounds
            // on one date select exactly that day's rows. The employee argument is trimmed before
            // comparison, while stored names are compared as they are.
            var branchName =
                ClientContext.
                    SalesRepLists.
                    Where(y => y.Discontinued == true && y.PCode == branchcode).
                    SingleOrDefault();  
            return
                    ClientContext.
                    TimeSheet.
                    Where(i => i.Branch == branchName.Name && i.TSDate.Value.Date >=DateTime.Parse(startdate).Date && i.TSDate.Value.Date <= DateTime.Parse(startdate).Date && i.Employee==employeename.Trim()).
                    Select(i => new Timesheet.Entity.TimeSheet{
                                                      
                                                      ID = i.ID,
                                                    Employee = i.Employee,
                                                    Branch = i.Branch,
                                                    StartTime = i.StartTime,
                                                    EndTime = i.EndTime,
                                                    TSCat = i.TSCat,
                                                    InLatitude =i.InLatitude,
                                                    InLongitude = i.InLongitude,
                                                    OutLatitude=i.OutLatitude,
                                                    OutLongitude = i.OutLongitude,
                                                    Notes = i.Notes,
                                                    InGeoAddress = i.InGeoAddress,
                                                    OutGeoAddress = i.OutGeoAddress,
                                                    InImageLocation=i.InImageLocation,
                                                    OutImageLocation=i.OutImageLocation,   
                                                    ReferenceType = i.ReferenceType
                                                     }).AsQueryable().ToList();
        }
        /// <summary>
        /// Verify the TimeSheet PayRate based on Employee name and Category perspective,will not verfy by date.
        /// Last Updated --20141102
        /// </summary>
        /// <param name="employeename"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public TimeSheetEmpPayRate TimeSheetPayRateForEmployeeByCategory(string employeename, string category)
        {
            // First throws InvalidOperationException when the employee has no rate in this
            // category, whereas the scan path falls back to a rate of 0.
            return
                ClientContext.
                    TimeSheetEmpPayRate.
                    Where(t => t.EmployeeName == employeename && t.TimeSheetCat == category).
                    First();
        }
        public TimeSheetCat GetDefaultCategoryByCategoryName(string _tscatname)
        {
            // Matches the category by its TSCat name and returns null when there is none.
            return ClientContext.TimeSheetCategory.Where(m => m.TSCat == _tscatname).FirstOrDefault();  
        }
         public List<TimeSheetCat> GetTimeSheetCategories()
         {
            return ClientContext.TimeSheetCategory.ToList();
         }
         public void UpdateTimeSheetImageNameById(string timeSheetId, string completeImageName,string logincode)
         {
             // Opens its own context from logincode instead of using ClientContext, and disposes
             // of it after the save.
             using (var context =DbFactory.Instance.CreateDataContext<CpContext>(logincode))
             {
                 var retrivalretrydata = context.TimeSheet.Where(i => i.ID == int.Parse(timeSheetId)).SingleOrDefault();
                 if (retrivalretrydata != null)
                 {
                     // An open row (start set, no end) gets the name as its in image. Any other
                     // row, closed or with no StartTime, gets it as its out image. So an image
                     // sent after the check-in scan lands in InImageLocation, and one sent after
                     // check-out has closed the same row lands in OutImageLocation.
                     if (retrivalretrydata.StartTime != null && retrivalretrydata.EndTime == null)//filtering in
                         retrivalretrydata.InImageLocation = completeImageName;
                     else//filtering out
                         retrivalretrydata.OutImageLocation = completeImageName;
                 }
                 // Runs even when no row matched, in which case there is nothing to save.
                 context.SubmitChanges();
             }
         }
        public IList<TimeSheetEmpPayRate> getEmployeePayRatesByEmployeeName(string employeename)
        {
            // Returns the employee's pay-rate rows for every category, not just the default one.
            var fetchemployeepayrates = ClientContext.TimeSheetEmpPayRate.Where(u=>u.EmployeeName==employeename);
          return fetchemployeepayrates.ToList();
        }
        public IList<Data.TimeSheet> getTimeSheetForUseByFullNameBranchNameScandate(string FullName,string BranchName,string ScanDate)
        {
            // ScanDate is parsed from text, so it must be in a form DateTime.Parse accepts. Rows
            // come back with the latest StartTime first.
            return ClientContext.
                                               TimeSheet.
                                               Where(i => i.TSDate == DateTime.Parse(ScanDate)).
                                               Where(i => i.Branch == BranchName).
                                               Where(i => i.Employee == FullName).
                                               OrderByDescending(i => i.StartTime).ToList(); 
        }
        public List<Data.TimeSheet> VerifyTimesheetSelectedIdValues(List<int> timesheetidvalues)
        {
            // Keeps only those of the given IDs that are still open (no EndTime). IDs that do not
            // exist or are already closed are dropped, and an empty list yields an empty result.
            var retrivesql =
                ClientContext.
                TimeSheet.
                Where(x => timesheetidvalues.Contains(x.ID)).
                Where(x => x.EndTime == null).
                ToList();
            return retrivesql;
        }
        //summary dashboard, get list based on the current status /viewmodel 
        public IList<SummaryDashBoard> TimesheetDashBoardSummaryBasedOnBranchAndStatus(DateTime requesteddatetime)
        {
            // Branch rows (Discontinued true) and employee rows (Discontinued false) are read from
            // the same SalesRepLists table.
            var branchnames =
                ClientContext.
                    SalesRepLists.
                    Where(a=>a.Discontinued==true).
                    ToList();
            var employeenames =
                ClientContext.
                    SalesRepLists.
                    Where(o=>o.Discontinued==false).
                    ToList();
            // Only employees flagged DefaultBranch count toward a branch's head count.
            var defaultbranchnames =
                employeenames.
                    Where(o => o.DefaultBranch).
                    ToList();
            // These entries are what the method returns; the per-day counts worked out below are
            // copied into them.
            var branchlistitems = new List<SummaryDashBoard>();
            //first collect names of branches in which sales rep belongs to

            foreach (var currentitem in branchnames)
            {
                // A branch gets a dashboard entry only when at least one default-branch employee
                // has its PCode, and EmployeeCount is how many do. Branches with no such employee
                // are left out of the result even if they have time entries.
                if (defaultbranchnames.Where(o => o.PCode==currentitem.PCode).ToList().Count>0)
                {
                    branchlistitems.
                        Add(new SummaryDashBoard
                            {
                                BranchName = currentitem.Name,
                                EmployeeCount = defaultbranchnames.Where(o => o.PCode == currentitem.PCode).ToList().Count
                            }
                        );
                }

            }

            // Loads the requested day's rows; their order has no effect on the grouping below.
            var timesheetdetail = ClientContext.TimeSheet.
                Where(i => i.TSDate == DateTime.Parse(requesteddatetime.ToString("yyyy/MM/dd"))).
                OrderBy(u => u.Branch).
                OrderBy(u => u.Employee).
                OrderBy(u => u.StartTime).
                OrderByDescending(u => u.EndTime).
                ToList();
            var summarydashboard = new List<SummaryDashBoard>();
            var automatedstatus = new List<SummaryDashBoard>();
            // One counter per distinct branch, employee, start and end. A null time turns into an
            // empty string, so its flag is "-1"; a time that is set gives "1".
            var groupingitemlist = timesheetdetail.
                                    GroupBy(i => new { i.Branch, i.Employee, i.StartTime, i.EndTime }).
                                    Select(i => new TimeSheetSummaryCounter
                                    {
                                        EmployeeName = i.Key.Employee,
                                        BranchName = i.Key.Branch,
                                        StartFlag = string.IsNullOrWhiteSpace(i.Key.StartTime.ToString()) ? "-1" : "1",
                                        EndFlag = string.IsNullOrWhiteSpace(i.Key.EndTime.ToString()) ? "-1" : "1"
                                    }).
                                    OrderBy(k=>k.BranchName).
                                    OrderBy(k=>k.EmployeeName).
                                    ToList();
            // Branch names are trimmed before they are matched against TimeSheet.Branch values,
            // which are not trimmed.
            foreach (var branchidx in branchnames)
            {
                var BranchName = string.Empty;
                BranchName = branchidx.Name.Trim();
                var retrivelistofbranchcount = groupingitemlist.Where(y => y.BranchName == BranchName).ToList();
                if (retrivelistofbranchcount.Count() > 0)
                {
                    //find employee details since foreach will take into account uniquness 
                    var uniqueeemployeenames =
                        retrivelistofbranchcount.Select(u => u.EmployeeName).Distinct().ToList();
                    foreach (var item in uniqueeemployeenames)
                    {
                        Console.WriteLine(item);
                        var branchwisetsheet = retrivelistofbranchcount.Where(i => i.EmployeeName == item).ToList();
                        // StartFlag is always "-1" or "1", so this keeps every row and markin is 1
                        // whenever the employee has any row that day.
                        var isAVailable = branchwisetsheet.Where(u => u.StartFlag!=null).ToList();
                        var didnotVisited =
                            branchwisetsheet.Where(o => o.EndFlag== "-1").ToList();
                        
                        var markin = isAVailable.Count() > 0 ? 1 : 0;
                        // markout is 0 as soon as one of the employee's rows has no end time.
                        var markout = didnotVisited.Count() > 0 ? 0 : 1;
                        // Together these steps count each employee exactly once. Any row without
                        // an end gives In 1 and Out 0; all rows closed gives In 0 and Out 1.
                        // Example: sessions 08:00–12:00 and 13:00–open give markout 0, so the
                        // employee counts as In.
                        if (markin >= 1 && markout >= 1)
                        {
                            markin = 0;
                            markout = 1;
                        }
                        // EmployeeCount is always 1 here, because this loop runs only when the
                        // branch has at least one name.
                        summarydashboard.Add(new SummaryDashBoard
                        {
                            BranchName = BranchName,
                            EmployeeCount = uniqueeemployeenames.Count() > 0 ? 1 : 0,
                            InCount = markin,
                            OutCount = markout
                        });
                      
                    }
                  
                }
            }
        
            
            // summarydashboard is non-empty only when some branch had rows for the day.
            var statuslist = summarydashboard.Count > 0 ? true : false;  //means already scheduled has visited the server
          
            if (statuslist == true)
            {
                // Totals per branch. EmployeeCount is 1 on every row, so the key in effect groups
                // by branch alone. Two employees, one open and one closed, give In 1 and Out 1.
                var statusoftheday = summarydashboard.GroupBy(g => new {g.BranchName, g.EmployeeCount}).Select(
                    l => new SummaryDashBoard
                    {
                        BranchName = l.Key.BranchName,
                        EmployeeCount = summarydashboard.Where(i => i.BranchName == l.Key.BranchName).Sum(o => o.EmployeeCount),
                        InCount = summarydashboard.Where(i => i.BranchName == l.Key.BranchName).Sum(o => o.InCount),
                        OutCount = summarydashboard.Where(i => i.BranchName == l.Key.BranchName).Sum(o => o.OutCount)
                    }).ToList();
                // Only the In and Out counts are copied; EmployeeCount keeps the default-branch
                // head count from above.
                foreach (var item in branchlistitems)
                {
                    var statustag = statusoftheday.Where(k => k.BranchName == item.BranchName).SingleOrDefault();
                    if (statustag != null)
                    {
                        item.InCount = statustag.InCount;
                        item.OutCount = statustag.OutCount;
                    }
                }
                automatedstatus.AddRange(branchlistitems);
            } 
         
            // With no rows for the day, the branch list goes back with In and Out never set. With
            // no branches either, the empty automatedstatus list is returned.
            if (statuslist == false && branchlistitems.Count > 0)
            {
                return branchlistitems.AsQueryable().ToList();
            }
            return automatedstatus.AsQueryable().ToList();
        }
        public bool MarkTimesheetPastEntries(string employeename,DateTime scanntime)
        {
            var markpreviouslist = ClientContext;
            // Closes every open row of the employee dated before the scan's day by giving it the
            // scan time as EndTime, so such a row ends on a later day than it started. PayRate and
            // TotAmt are not recalculated.
            var markpreviousentry =
                markpreviouslist.TimeSheet.
                    Where(o=>o.Employee==employeename).
                    Where(o=>o.TSDate<DateTime.Parse(scanntime.ToString("yyyy/MM/dd"))).
                    Where(o=>o.EndTime==null).
                    ToList();
            // Returns true when at least one row was closed and false when there was nothing to
            // close.
            if (markpreviousentry.Count() > 0)
            {
                foreach (var _markpreviousentry in markpreviousentry)
                {
                    _markpreviousentry.EndTime = scanntime;
                }
                markpreviouslist.SubmitChanges();
                return true; 
            }
            return false; 
        }
        /// <summary>
        /// Hours worked per day by one employee across the given branches, for a week or two weeks.
        /// </summary>
        public IList<TimesheetWeeklyStructure> TwoWeekReportByEmployeeName(DateTime searchstartdate, DateTime searchenddate,string employeename, List<string> branchNamelist)
        {
            // Loads all of the employee's rows in the range that fall in the listed branches. The
            // name is trimmed, and the branch list goes to SQL as a Contains filter.
            var timesheetSixProperty = ClientContext.TimeSheet.
                                    Where(l => l.TSDate != null).
                                    Where(l => l.TSDate >= searchstartdate && l.TSDate <= searchenddate).
                                    Where(l => l.Employee==employeename.Trim()).
                                     Where(l => branchNamelist.Contains(l.Branch)).
                                    ToList();
           var Listofdiffbranches = timesheetSixProperty.Select(n => n.Branch).Distinct().ToList(); //take the branches
            var ldate = new List<DateTime>();
            var retrysummarylist = new List<TimesheetWeeklyStructure>();
            // Adds one entry per calendar day from start to end inclusive, each keeping the
            // start's time of day. A start and an end six days later give 7 days.
            for (var dt = searchstartdate; dt <= searchenddate; dt = dt.AddDays(1))
            {
                ldate.Add(dt);
            }
            foreach (var branch in Listofdiffbranches)
            {
                var _CurrentBranchusing = branch;
                var CurrentbranchAlignedData = timesheetSixProperty.Where(o => o.Branch == _CurrentBranchusing).
                                               ToList();
                // One line per employee in the branch; here that is only the requested employee.
                // The per-date groups below record which days that employee has any row in that
                // branch.
                var eightProperty = CurrentbranchAlignedData.GroupBy(k => new { k.Branch, k.Employee }).Select(_grouplistinfo => new Timesheet.Entity.TimeSheet
                                                                                                                      {
                                                                                                                          Employee = _grouplistinfo.Key.Employee,
                                                                                                                          Branch = _grouplistinfo.Key.Branch,

                                                                                                                          }).ToList();

                var secondpropertyListing = CurrentbranchAlignedData.GroupBy(k => new { k.TSDate, k.Branch, k.Employee }).Select(_grouplistinfo => new Timesheet.Entity.TimeSheet
                                                                                                                                                         {
                                                                                                                                                             TSDate = _grouplistinfo.Key.TSDate,
                                                                                                                                                             Employee = _grouplistinfo.Key.Employee,
                                                                                                                                                             Branch = _grouplistinfo.Key.Branch,

                                                                                                                                                         }
                                                                                                                        ).ToList();
                foreach (var _itemeight in eightProperty)
                {
                    var _CurrentName1 = _itemeight.Employee;
                  var _CurrentEmployeeName = _itemeight.Employee;
                    var twoWeekEmployeeSummary = new TimesheetWeeklyStructure();
                    twoWeekEmployeeSummary.BranchName = _CurrentBranchusing;
                    twoWeekEmployeeSummary.EmployeeName = _itemeight.Employee;
                    var workprocess = new List<WorkStructure>();
                    foreach (var ouritem in ldate)
                    {
                        var _CurrentSeekingDate = ouritem;
                        // A day counts when the employee has any row on it. Its hours then come
                        // from getNumberOfHoursWorked, which queries the database again and counts
                        // only closed rows, so a day with only an open row shows 0.
                        var querytocheck = secondpropertyListing.Where(t =>
                               t.TSDate == DateTime.Parse(_CurrentSeekingDate.ToString("yyyy/MM/dd")) 
                               && t.Employee == _CurrentName1).Where(t => t.Employee == _CurrentName1).FirstOrDefault();
              
                        if (querytocheck != null)
                        {
                            workprocess.Add(new WorkStructure { CurrentQeryDate = _CurrentSeekingDate, HoursWorked = getNumberOfHoursWorked(_CurrentEmployeeName, _CurrentBranchusing, _CurrentSeekingDate)});
                        }
                        else
                        {
                            workprocess.Add(new WorkStructure
                                            {
                                                CurrentQeryDate = _CurrentSeekingDate,
                                                HoursWorked = 0
                                            });
                        }
                    }
                    twoWeekEmployeeSummary.WorkStructue.AddRange(workprocess);
                    retrysummarylist.Add(twoWeekEmployeeSummary);
                }
            }
            //to arrive at total woring hours
            foreach (var retchk in retrysummarylist)
            {
                // The total is the plain sum of the daily hours, each already rounded to two
                // decimals.
                retchk.TotalWorkedHours = retchk.WorkStructue.Sum(i => i.HoursWorked);
            }
            
            return retrysummarylist;
        }
        /*Generate timesheet across all employess in businessdays that is seven aka a week or 14 aka prior twoweek report*/
        public IList<TimesheetWeeklyStructure> TwoWeekReport(DateTime searchstartdate, DateTime searchenddate, List<string> branchNamelist)
        {
            // Works the same way as TwoWeekReportByEmployeeName but without the employee filter,
            // so each employee in each listed branch gets a line with one value per day.
            var timesheetSixProperty = ClientContext.TimeSheet.
                                    Where(l => l.TSDate != null).
                                    Where(l => l.TSDate >= searchstartdate && l.TSDate <= searchenddate).
                                     Where(l => branchNamelist.Contains(l.Branch)).
                                    ToList();
            var Listofdiffbranches = timesheetSixProperty.Select(n => n.Branch).Distinct().ToList(); //take the branches
            var ldate = new List<DateTime>();
            var retrysummarylist = new List<TimesheetWeeklyStructure>();
            for (var dt = searchstartdate; dt <= searchenddate; dt = dt.AddDays(1))
            {
                ldate.Add(dt);
            }
            foreach (var branch in Listofdiffbranches)
            {
                var _CurrentBranchusing = branch;
                var CurrentbranchAlignedData = timesheetSixProperty.Where(o => o.Branch == _CurrentBranchusing).
                                               ToList();
                var eightProperty = CurrentbranchAlignedData.GroupBy(k => new { k.Branch, k.Employee }).Select(_grouplistinfo => new Timesheet.Entity.TimeSheet
                {
                    Employee = _grouplistinfo.Key.Employee,
                    Branch = _grouplistinfo.Key.Branch,

                }).ToList();

                var secondpropertyListing = CurrentbranchAlignedData.GroupBy(k => new { k.TSDate, k.Branch, k.Employee }).Select(_grouplistinfo => new Timesheet.Entity.TimeSheet
                {
                    TSDate = _grouplistinfo.Key.TSDate,
                    Employee = _grouplistinfo.Key.Employee,
                    Branch = _grouplistinfo.Key.Branch,

                }
                                                                                                        ).ToList();
                foreach (var _itemeight in eightProperty)
                {
                    var _CurrentName1 = _itemeight.Employee;
                    var _CurrentEmployeeName = _itemeight.Employee;
                    var twoWeekEmployeeSummary = new TimesheetWeeklyStructure();
                    twoWeekEmployeeSummary.BranchName = _CurrentBranchusing;
                    twoWeekEmployeeSummary.EmployeeName = _itemeight.Employee;
                    var workprocess = new List<WorkStructure>();
                    foreach (var ouritem in ldate)
                    {
                        var _CurrentSeekingDate = ouritem;
                        var querytocheck = secondpropertyListing.Where(t =>
                               t.TSDate == DateTime.Parse(_CurrentSeekingDate.ToString("yyyy/MM/dd"))
                               && t.Employee == _CurrentName1).Where(t => t.Employee == _CurrentName1).FirstOrDefault();

                        if (querytocheck != null)
                        {
                            workprocess.Add(new WorkStructure { CurrentQeryDate = _CurrentSeekingDate, HoursWorked = getNumberOfHoursWorked(_CurrentEmployeeName, _CurrentBranchusing, _CurrentSeekingDate) });
                        }
                        else
                        {
                            workprocess.Add(new WorkStructure
                            {
                                CurrentQeryDate = _CurrentSeekingDate,
                                HoursWorked = 0
                            });
                        }
                    }
                    twoWeekEmployeeSummary.WorkStructue.AddRange(workprocess);
                    retrysummarylist.Add(twoWeekEmployeeSummary);
                }
            }
            //to arrive at total woring hours
            foreach (var retchk in retrysummarylist)
            {
                // A positive total is rounded to two decimals by formatting with "#.00" and
                // parsing back, so 7.456 becomes 7.46. A zero total is kept as it is.
                retchk.TotalWorkedHours = retchk.WorkStructue.Sum(i=>i.HoursWorked)>0?double.Parse( retchk.WorkStructue.Sum(i=>i.HoursWorked).ToString("#.00")):retchk.WorkStructue.Sum(i=>i.HoursWorked);
            }

            return retrysummarylist;
        }
        public double ConvertMinutesToHours(double _totaltsworked)
        {
            // For example, 90 minutes gives 1.5 hours.
            TimeSpan time = TimeSpan.FromMinutes(_totaltsworked);
            return time.TotalHours;
        }
        private double getNumberOfHoursWorked(string employeeName, string branchname,DateTime stdate)
        {
            // Sums one employee's closed sessions at one branch on one day, in hours. Each session
            // is rounded to two decimals before adding: 09:00–12:20 is 200 minutes, or 3.33 hours,
            // and with 13:00–17:00 at 4.00 the day totals 7.33.
            var PrepareTS =
            ClientContext.
            TimeSheet.
            Where(i => i.TSDate == DateTime.Parse(stdate.ToString("yyyy/MM/dd"))).
            Where(i => i.Employee == employeeName).
            Where(i => i.Branch == branchname).
            Where(i => i.EndTime != null).
            OrderBy(i => i.ID).
            ToList();
            decimal daysworked = 0;
            var retrivedentry = true;

            // retrivedentry is true on every path, so the loop always runs, and an empty list
            // leaves the total at 0.
            if (PrepareTS.Count() > 0)
            { 
                retrivedentry = PrepareTS != null;
            }
            if (retrivedentry == true)
            {
                foreach (var item in PrepareTS)
                {
                    var result = Math.Round(item.EndTime.Value.Subtract(item.StartTime.Value).TotalMinutes/60,2);
                    daysworked += (decimal)result;
                }
            }
            // Formatting with "#.00" and parsing back keeps two decimals in the returned double.
            return double.Parse(daysworked.ToString("#.00"));
        }
        public  void getTimesheetCategoryHoursByPeriod(DateTime startdate, DateTime enddate)
        {
            var cb = ClientContext;

            // Loads every row dated between the two days inclusive, along with all categories.
            var timesheetList = cb.TimeSheet.Where(i=>i.TSDate >= DateTime.Parse(startdate.ToString("yyyy/MM/dd"))).Where(i=>i.TSDate<= DateTime.Parse(enddate.ToString("yyyy/MM/dd"))).ToList();
            var categorieslist = cb.TimeSheetCategory.ToList();
            // One item per distinct employee and branch pair in the loaded rows.
            var employeelist = timesheetList.GroupBy(lsitem => new {  lsitem.Employee, lsitem.Branch })
                .Select(grouplistbyempandcat => new Timesheet.Entity.TimeSheet
                {
                    Employee = grouplistbyempandcat.Key.Employee,
                    Branch=grouplistbyempandcat.Key.Branch 
                }).Distinct().ToList();
            // A single report object is reused, and each employee pass overwrites its name, branch
            // and segment list.
            var report = new Publicmodels.PublicModelInformation.TimesheetCategorySummary();
            
            foreach (var employee in employeelist)
            {
                var _employeeName = employee.Employee.Trim();
                var _branch = employee.Branch.Trim();
                report.EmployeeFullName = _employeeName;
                report.BranchName = _branch;
                report.SegmentInformation = new List<Publicmodels.PublicModelInformation.TimesheetSegmentInformation>();
                foreach (var category in categorieslist)
                {
                    var _tscategory = category.TSCat.Trim();
                    // For each category, takes the pair's rows in that category sorted by date and
                    // adds each one as a segment dated by its TSDate.
                    var timesheetItems = timesheetList.Where(o => o.Employee == _employeeName).Where(o => o.Branch == _branch).Where(o => o.TSCat == category.TSCat).OrderBy(o=>o.TSDate).ToList();
                    if (timesheetItems != null)
                    {
                        if (timesheetItems.Count > 0)
                        {
                            foreach (var item in timesheetItems)
                            {
                                var holder = new Publicmodels.PublicModelInformation.TimesheetSegmentInformation() { EntryDate = item.TSDate.Value, TotalTime=12 };
                                report.SegmentInformation.Add(holder);
                            }

                        }
                    }
                    
                }
                

            }
            
        }
    }
}
