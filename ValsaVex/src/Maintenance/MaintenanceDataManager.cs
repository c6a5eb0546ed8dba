/*
 * Reads and writes maintenance data through the LINQ to SQL context that the DataManager base
 * supplies as ClientContext: AccCat0 categories, DataSyncMonitor sync entries per device and area,
 * activity logs, product-type profiles and user groups. Most reads return null, not an empty list,
 * when nothing matches, so callers must check for null. Writes stamp local and UTC times before
 * SubmitChanges. The category rename and the category insert run inside a TransactionScope, and
 * the insert and profile methods add LogFiles rows through LogActivityExtension, using the user,
 * branch and screen passed to the constructors.
 */
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.LogActivities;
using ValsaVex.LogError;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security.Data;
using ValsaVex.Security.Entity;
using ValsaVex.Tool.GlobalEnumeration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        /// <summary>
        /// Log helpers set only by the parameterless constructor; the other constructors leave them
        /// unset and pass the user context to the base instead.
        /// </summary>
        private LogDataManager logdatamanager;
        private ErrorLogDataManager errorlogdatamanager;
        public MaintenanceDataManager() { logdatamanager = new LogDataManager(); errorlogdatamanager = new ErrorLogDataManager(); }
        public MaintenanceDataManager(String username) : base(username) { }
        public MaintenanceDataManager(String username, string branchcode, string screenname, string superuserid) : base(username, branchcode, screenname, superuserid) { }
        

        /// <summary>
        /// Returns every AccCat0 row sorted by Description; an empty table gives an empty list, not
        /// null.
        /// </summary>
        public List<AccCat0> GetAllAccCatList()
        {
           return (from a in this.ClientContext.AccCat0 orderby a.Description select a).ToList();
        }

        /// <summary>
        /// Any sync times the caller already set are replaced with the current local time and UTC
        /// time. The row is submitted at once, and the same instance is returned.
        /// </summary>
        public DataSyncMonitor AddSyncEntry(DataSyncMonitor sDataSyncEntry)
        {
            var context = ClientContext;
            sDataSyncEntry.LastSyncDate = DateTime.Now;
            sDataSyncEntry.LastSyncDateUTC = DateTimeOffset.UtcNow;
            context.DataSyncMonitor.InsertOnSubmit(sDataSyncEntry);
            context.SubmitChanges();
            return sDataSyncEntry;
        }

        public List<DataSyncMonitorEntity> ListofDeviceRegistered()
        {
            var context = ClientContext;
            var currentDate = DateTime.Now;
            // DeviceName, Area, Code and LastSyncDate are the same constant for every row, so rows
            // differ only by DeviceId and Distinct leaves one entity per device. LastSyncDate here
            // is the time of the call, not the stored sync time.
            var ListOfDevice = context.DataSyncMonitor.Select(ditem => new DataSyncMonitorEntity
            {
                DeviceId = ditem.DeviceId,
                DeviceName = string.Empty,
                Area = string.Empty,
                Code = 00,
                LastSyncDate = currentDate
            })
     .Distinct()
     .ToList();

            // Returns null when the table has no rows.
            return ((ListOfDevice != null && ListOfDevice.Count > 0)) ? ListOfDevice : null;
        }

        /// <summary>
        /// Returns the newest entry, by LastSyncDateUTC, for one area and device, or null if there
        /// is none. Both arguments are trimmed before the comparison, so a null argument throws at
        /// Trim.
        /// </summary>
        public DataSyncMonitor LastExecuteDataSyncMonitor(string vAreaExecuted,string deviceid)
        {

            DataSyncMonitor result;
            using (CreateNoLockTransaction())
            {
                var Context = this.ClientContext;
                DataSyncMonitor SyncMonitor = (from j in Context.DataSyncMonitor where (j.Area == vAreaExecuted.Trim() && j.DeviceId == deviceid.Trim()) orderby j.LastSyncDateUTC descending select j).FirstOrDefault<DataSyncMonitor>();
                DataSyncMonitor syncMonitor = SyncMonitor;
                if (SyncMonitor == null)
                {
                    syncMonitor = null;
                }
                result = syncMonitor;
            }
            return result;
        }

        public bool ValidateDeviceInformationByDeviceid(string deviceidentificationnumber)
        {
            // True when at least one sync row matches the device id predicate.
            return ClientContext.DataSyncMonitor.Where(DataSyncMonitorPredicate.isDeviceId(deviceidentificationnumber)).Count() > 0;
        }

        /// <summary>
        /// Deletes every sync row for the device in one SubmitChanges. Returns false, with nothing
        /// deleted, when the device has no rows.
        /// </summary>
        public bool RemoveDeviceRegistrationBydeviceid(string deviceidentificationnumber)
        {
            var context = ClientContext;
            var listOfDevice = GetListofDeviceByDeviceIdentificationNumber(deviceidentificationnumber);
            if (listOfDevice != null && listOfDevice.Count > 0)
            {
                context.DataSyncMonitor.DeleteAllOnSubmit(listOfDevice);
                context.SubmitChanges();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gives null rather than an empty list, so the caller above needs only one check for the
        /// no-rows case.
        /// </summary>
        private List<DataSyncMonitor> GetListofDeviceByDeviceIdentificationNumber(string deviceidentificationnumber)
        {
            var result = ClientContext.DataSyncMonitor.Where(DataSyncMonitorPredicate.isDeviceId(deviceidentificationnumber)).ToList();
            return ((result != null && result.Count > 0)) ? result : null;
        }


        /// <summary>
        /// Filters only by the trimmed device id and returns all of that device's rows, or null
        /// when there are none. A null device id throws at Trim.
        /// </summary>
        public List<DataSyncMonitor> GetLastExecuteSyncDyAreaAndDate(string deviceid)
        {
            var result = ClientContext.DataSyncMonitor.Where(DataSyncMonitorPredicate.isDeviceId(deviceid.Trim())).ToList();
            return ((result != null && result.Count > 0)) ? result : null;
        }
        public List<LogFileDataView> LogActivityByDateRange(DateTime startdate, DateTime enddate)
        {
            // Widens the range to whole days: a start at 14:30 becomes 00:00 that day, and the end
            // becomes 23:59:00 of its day.
            DateTime vstartdate = new DateTime(startdate.Year, startdate.Month, startdate.Day, 0, 0, 0);
            DateTime venddate = new DateTime(enddate.Year, enddate.Month, enddate.Day, 23, 59, 0);
            var logActivity = ClientContext.LogFiles.Where(LogFilePredicate.BetweenActivityDates(vstartdate, venddate)).ToList();
            if ((logActivity != null && logActivity.Count > 0))
            {
                // Raw LogFiles rows go through LogActivityParse to become view rows; a parse that
                // yields nothing also gives null.
                var _uservactivity = LogActivityParse.UserAcitivityParse(logActivity);
                return ((_uservactivity != null && _uservactivity.Count > 0)) ? _uservactivity : null;
            }
            return null;
        }

        #region Delete Sync Log
        /// <summary>
        /// Removes every sync row of the device, using the lookup above. Returns false when there
        /// are no rows or when SubmitChanges throws; the exception is swallowed.
        /// </summary>
        public bool DeleteSyncLogByDateScopeandDatewithDeviceId(string deviceid)
        {
            var context = ClientContext;
            var RemoveSyncLogs = GetLastExecuteSyncDyAreaAndDate(deviceid);

            if (RemoveSyncLogs == null)
                return false;
            try
            {
                context.DataSyncMonitor.DeleteAllOnSubmit(RemoveSyncLogs);
                context.SubmitChanges();
                return true;
            }
            catch (Exception)
            {
            }
           
            return false;
        }

        /// <summary>
        /// Renames a master category across three tables inside one TransactionScope. Matching
        /// ignores case, so renaming "tools" also picks up rows stored as "Tools" or "TOOLS". If
        /// any step throws before Complete, the scope is disposed uncommitted and the earlier
        /// submits roll back.
        /// </summary>
        public bool MastercategoryChangeName(string previoursename,string currentname)
        {
            using (TransactionScope ts = new TransactionScope())
            {
                var context = ClientContext;
                var vprevioursename = previoursename;
                var cnewname = currentname;
                var MCategoryList = context.AccCat0.Where(u => u.Description.ToLower() == vprevioursename.ToLower()).ToList<AccCat0>();
                var MProductGroups = context.RefProductGroups.Where(i => i.Cat0.ToLower() == vprevioursename.ToLower()).ToList<RefProductGroup>();
                var MAccTypeLists = context.AccTypeLists.Where(l => l.Cat0.ToLower() == vprevioursename.ToLower()).ToList<AccTypeList>();

                // Each table is submitted on its own, and only when it has matches. If no table
                // matches, the method still returns true.
                if (MCategoryList != null && MCategoryList.Count > 0)
                {
                    foreach (var item in MCategoryList)
                    {
                        item.Description = cnewname;
                        item.ModifiedDate = DateTime.Now;
                        item.ModifiedDateUTC = DateTimeOffset.UtcNow;
                    }
                    context.SubmitChanges();

                }

                if (MProductGroups != null && MProductGroups.Count > 0)
                {
                    foreach (var item in MProductGroups)
                    {
                        item.Cat0 = cnewname;
                        item.ModifiedDate = DateTime.Now;
                        item.ModifiedDateUTC = DateTimeOffset.UtcNow;
                    }
                    context.SubmitChanges();

                }

                if (MAccTypeLists != null && MAccTypeLists.Count > 0)
                {
                    foreach (var item in MAccTypeLists)
                    {
                        item.Cat0 = cnewname;
                        // AccTypeLists records its local change time in LastModified, while the
                        // other two tables use ModifiedDate.
                        item.LastModified = DateTime.Now;
                        item.ModifiedDateUTC = DateTimeOffset.UtcNow;
                    }
                    context.SubmitChanges();


                }
                // Complete must come before the return; without it, leaving the using block rolls
                // back all three updates.
                ts.Complete();
                return true;
            }

        }



        /// <summary>
        /// Inserts a category and, once the database has assigned its ID, writes an AddMasterCat
        /// log row in the same transaction. If anything throws, the scope is not completed, so
        /// neither row is kept and null is returned.
        /// </summary>
        public AccCat0 InsertAccCat0ByDescription(string description)
        {
            var context = ClientContext;
            using (TransactionScope ts = new TransactionScope())
            {
                var aDateTimeOffset = DateTimeOffset.UtcNow;
                try
                {


                    // The description is trimmed, and DateCreated keeps only the date part, while
                    // ModifiedDate keeps the full local time.
                    var acccat0 = new AccCat0() { Description = description.Trim(), DateCreated = DateTime.Now.Date, ModifiedDate = DateTime.Now, ModifiedDateUTC = aDateTimeOffset };
                    context.AccCat0.InsertOnSubmit(acccat0);
                    context.SubmitChanges();
                    // After SubmitChanges, LINQ to SQL writes the generated identity back into ID,
                    // so a positive ID shows the insert took place before the log entry is built.
                    if (acccat0 != null && acccat0.ID > 0)
                    {

                        // The super user id goes into the log only when it is not blank; otherwise
                        // an empty string is passed.
                        var logactivities = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction(ValsaVex.Security.LogAction.AddMasterCat, this.ScreenName, ValsaVex.LogActivities.LogActivityExtension.MasterCategoryLogDetails(acccat0), ValsaVex.Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.UPDATED, this.UserName, (this.BranchCode), (!string.IsNullOrWhiteSpace(superuserid)) ? superuserid : string.Empty);
                        if (logactivities != null)
                        {
                            context.LogFiles.InsertOnSubmit(logactivities);
                            context.SubmitChanges();
                        }
                    }

                    ts.Complete();
                    return acccat0;
                }
                catch (Exception ex)
                {
                    if (ts != null)
                    {
                        ts.Dispose();
                        return null;
                    }
                }
            }
            return null;

        }

        /// <summary>
        /// Creates one AccTypeProfile for the given type in each branch, with MinStock 1, MaxStock
        /// 5 and Discontinued true. For example, three BranchProfiles rows give three new profiles.
        /// With no branches, nothing is inserted and false is returned.
        /// </summary>
        public bool AddtAccTypeProfiler(string acctypeProfilerName)
        {
            var context = ClientContext;
            var accTypeProfileList = new List<AccTypeProfile>();
            var branchProfileList = context.BranchProfiles.ToList();
            if (branchProfileList.Count > 0)
            {

                foreach (var branch in branchProfileList)
                {
                    // BranchProfileID is stored on the profile as the string form of the branch's
                    // id.
                    var branchProfileId = branch.BranchProfileID.ToString();
                    accTypeProfileList.Add(new AccTypeProfile() { BranchProfileID =branchProfileId , AccType = acctypeProfilerName, MinStock = 1, MaxStock = 5, Discontinued = true });
                }
            }

            if (accTypeProfileList.Any())
            {
                try
                {
                    context.AccTypeProfiles.InsertAllOnSubmit(accTypeProfileList);
                    context.SubmitChanges();

                    if (accTypeProfileList != null && accTypeProfileList.Count > 0)
                    {
                        // Builds one log item per new profile. A blank user name is logged as
                        // "api", and a blank branch code or screen name as an empty string.
                        var logListOfItems = LogActivityExtension.ProductProfileLogDetail(accTypeProfileList, ValsaVex.Security.LogAction.AddProductProfile, "Add", (!string.IsNullOrWhiteSpace(username)) ? username : "api", (!string.IsNullOrWhiteSpace(branchcode)) ? branchcode : "", (!string.IsNullOrWhiteSpace(screenname)) ? screenname : "");


                        if (logListOfItems != null && logListOfItems.Any())
                        {
                            var logactivites =LogActivityExtension.LogFileListByUserActivityList(logListOfItems);
                            if (logactivites != null && logactivites.Any())
                            {
                                context.LogFiles.InsertAllOnSubmit(logactivites);
                                context.SubmitChanges();
                            }

                        }
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

       
        #endregion 





        public IList<AccTypeList> GetProductCatalogueListByDatemodified(DateTime? datemodified)
        {
            // AsEnumerable means the date filter below runs in memory after the whole AccTypeLists
            // table has been read. A null date returns every row.
            IEnumerable<AccTypeList> productCatalogue = ClientContext.AccTypeLists.AsEnumerable<AccTypeList>();
            if (datemodified.HasValue)
            {
                // The filter is inclusive: rows changed exactly at the given time are returned.
                productCatalogue = productCatalogue.Where(i => i.LastModified >= datemodified.Value);
            }
            return productCatalogue.ToList();
        }

        /// <summary>
        /// Copies user groups from the database into Security.Entity.UserGrp objects, mapping
        /// GroupDescription to Description and copying the permission flags as they are.
        /// </summary>
        public List<ValsaVex.Security.Entity.UserGrp> GetUserGroupmodifiedList(DateTime? lastdatemodified)
        {
            var context = ClientContext;
            var ListOfUserGroupEntities = new List<ValsaVex.Security.Entity.UserGrp>();
            var islastModified = (lastdatemodified.HasValue) ? true : false;
            using (CreateNoLockTransaction())
            {
                // All groups are loaded first; the optional date filter is applied in memory.
                var listOfUserGroup = context.UserGrps.ToList();
                if (islastModified == true)
                {
                    // Keeps groups whose LastUpdated is at or after the given time. When none
                    // qualify, control falls through to the final null.
                    var lastmodifiedUserGroup = listOfUserGroup.Where(i => i.LastUpdated >= lastdatemodified).ToList();
                    if (lastmodifiedUserGroup != null && lastmodifiedUserGroup.Count > 0)
                    {
                        ListOfUserGroupEntities.AddRange(lastmodifiedUserGroup.Select(gitem => new ValsaVex.Security.Entity.UserGrp
                        {
                            Code = gitem.Code,
                            Description = gitem.GroupDescription,
                            Backup = gitem.Backup,
                            Inquiry = gitem.Inquiry,
                            IsGroupVisible = gitem.IsGroupVisible,
                            Maintenance = gitem.Maintenance,
                            Orders = gitem.Orders,
                            Reconcile = gitem.Reconcile,
                            Reports = gitem.Reports,
                            Returns = gitem.Returns,
                            Sales = gitem.Sales,
                            SalesDateChange = gitem.SalesDateChange,
                            SalesNoStock = gitem.SalesNoStock,
                            SalesSearch = gitem.SalesSearch,
                            Stock = gitem.Stock,
                            StockDelete = gitem.StockDelete,
                            StockEdit = gitem.StockEdit,
                            StockPrice = gitem.StockPrice,
                            LastUpdated = gitem.LastUpdated,
                            CreatedDate = gitem.CreatedDate
                        }));
                        return (ListOfUserGroupEntities != null && ListOfUserGroupEntities.Count > 0) ? ListOfUserGroupEntities : null;
                    }

                }
                else
                {

                    // With no date given, every group is copied; an empty table also ends in null.
                    var allListOfUserGroup = listOfUserGroup.ToList();
                    if (allListOfUserGroup != null && allListOfUserGroup.Count > 0)
                    {
                        ListOfUserGroupEntities.AddRange(allListOfUserGroup.Select(gitem => new ValsaVex.Security.Entity.UserGrp
                        {
                            Code = gitem.Code,
                            Description = gitem.GroupDescription,
                            Backup = gitem.Backup,
                            Inquiry = gitem.Inquiry,
                            IsGroupVisible = gitem.IsGroupVisible,
                            Maintenance = gitem.Maintenance,
                            Orders = gitem.Orders,
                            Reconcile = gitem.Reconcile,
                            Reports = gitem.Reports,
                            Returns = gitem.Returns,
                            Sales = gitem.Sales,
                            SalesDateChange = gitem.SalesDateChange,
                            SalesNoStock = gitem.SalesNoStock,
                            SalesSearch = gitem.SalesSearch,
                            Stock = gitem.Stock,
                            StockDelete = gitem.StockDelete,
                            StockEdit = gitem.StockEdit,
                            StockPrice = gitem.StockPrice,
                            LastUpdated = gitem.LastUpdated,
                            CreatedDate = gitem.CreatedDate
                        }));

                        return ListOfUserGroupEntities;

                    }

                }
            }
            return null;
        }
    }
}
