/*
 * Persists audit data through the ClientContext inherited from DataManager. LogEntry and
 * LogEntryListAdd write user-activity LogFile rows, and the LogDeleteSummary overloads record
 * which records of a given table were deleted, as DeleteLogEntryDataSummary rows. The delete
 * overloads share one shape: map each input item to a row keyed by a numeric field of that item,
 * add the batch to the context, and submit. They differ in which field supplies RecordNumber and
 * whether they submit. Error handling also differs: LogEntryListAdd rethrows, while LogEntry and
 * every LogDeleteSummary overload swallow exceptions.
 */
using System;
using System.Collections.Generic;
using ValsaVex.Security;
using ValsaVex.Db;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security.Data;
using System.Linq;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Data;

namespace ValsaVex.LogActivities
{
    public class LogDataManager : DataManager, ILogUserActivities
    {
        #region ILogUserActivities Members
        /// <summary>
        /// Writes one activity row immediately. Action and screen are stored as the enum member
        /// names passed through SeparateCamelCase, not as numeric values.
        /// </summary>
        public void LogEntry(LogAction action, GlobalEnumerationSettings.ScreenType screenname, string details, string reason, string username)
        {
            CpContext context = this.ClientContext;
            string _logaction = Enum.GetName(typeof(LogAction), action).SeparateCamelCase(" ");
            string _logscreen = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screenname).SeparateCamelCase(" ");
            // A blank or whitespace-only username leaves User empty. Branch is empty in either
            // case.
            bool ispartnerallocated = !string.IsNullOrWhiteSpace(username);

            // details is trimmed while the record is built, outside the try, so a null details
            // throws to the caller rather than being caught below. EntryDate is local server time.
            LogFile _logfile = new LogFile
            {
                Action = _logaction,
                Screen = _logscreen,
                Details = details.Trim(),
                Reason = reason,
                EntryDate = DateTime.Now,
                User = string.Empty,
                Branch = string.Empty
            };

            if (ispartnerallocated)
            {
                _logfile.User = username;
                _logfile.Branch = string.Empty;
            }

            // Any exception from the insert or submit is caught and not rethrown, so callers get
            // no signal when the row is not written.
            try
            {
                context.LogFiles.InsertOnSubmit(_logfile);
                context.SubmitChanges();
            }
            catch (Exception exception)
            {
                FormatException fx = new FormatException(" LogSingleAction =>" + exception.Message);
            }
        }
        /// <summary>
        /// Batch variant: each UserLogActivity becomes one LogFile, and EntryDate is stamped with
        /// the current time for every row rather than taken from the activity. A null list throws
        /// before the try, and an empty list writes nothing.
        /// </summary>
        public void LogEntryListAdd(List<UserLogActivity> userlogactivitylist)
        {
            CpContext context = this.ClientContext;
            List<LogFile> logfilelist = new List<LogFile>();

            logfilelist.AddRange(userlogactivitylist.Select(lgs => new LogFile
            {
                User = lgs.UserName,
                Branch = lgs.BranchCode,
                Details = lgs.Details,
                EntryDate = DateTime.Now,
                Reason = lgs.Reason,
                Screen = lgs.ScreenName,
                Action = lgs.Action
            }).ToList());

            if ((logfilelist != null) && (logfilelist.Count > 0))
            {
                try
                {
                    context.LogFiles.InsertAllOnSubmit(logfilelist);
                    context.SubmitChanges();
                }
                catch (Exception exception)
                {
                    // Failures surface as an ApplicationException carrying only the original
                    // message. The inner exception and its stack trace are not attached.
                    throw new ApplicationException(exception.Message);
                }
            }
        }
        /// <summary>
        /// Records one deleted record number with the table name from LogEntryTableName. Code is
        /// always written as 0, ActionDate is local time, and any failure is swallowed.
        /// </summary>
        public void LogDeleteSummary(int recordnumber, GlobalEnumerationSettings.DeleteTableLogAction tableNameType)
        {
            CpContext context = this.ClientContext;
            try
            {
                var deletelogentry = new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = recordnumber,
                    DeletedObjectName = tableNameType.LogEntryTableName(),
                    ActionDate = DateTime.Now
                };

                context.DeleteLogEntryDataSummary.InsertOnSubmit(deletelogentry);
                context.SubmitChanges();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Queues one summary row per category entry, keyed by its Code. The rows are only added to
        /// ClientContext here and reach the database when SubmitChanges is next called on that
        /// context. Any exception, including one caused by a null list, is swallowed.
        /// </summary>
        public void LogDeleteSummary(List<ProductPropertyCategoryList> productpropertycategorylist, GlobalEnumerationSettings.DeleteTableLogAction deleteaction)
        {
            CpContext context = this.ClientContext;
            List<DeleteLogEntryDataSummary> listdeletelogentry = new List<DeleteLogEntryDataSummary>();

            try
            {
                listdeletelogentry.AddRange(productpropertycategorylist.Select(icomitem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    ActionDate = DateTime.Now,
                    DeletedObjectName = deleteaction.LogEntryTableName(),
                    RecordNumber = icomitem.Code
                }));

                if (listdeletelogentry != null && listdeletelogentry.Count > 0)
                {
                    context.DeleteLogEntryDataSummary.InsertAllOnSubmit(listdeletelogentry);
                }
            }
            catch { }
        }
        /// <summary>
        /// Follows the same pattern, keyed by PropertyAllocationId. Rows are queued on
        /// ClientContext without being submitted, and errors are swallowed.
        /// </summary>
        public void LogDeleteSummary(List<ProductPropertySubAllocation> productpropertysuballocationlist, GlobalEnumerationSettings.DeleteTableLogAction objecttype)
        {
            CpContext context = this.ClientContext;
            List<DeleteLogEntryDataSummary> listdeletelogentry = new List<DeleteLogEntryDataSummary>();

            try
            {
                listdeletelogentry.AddRange(productpropertysuballocationlist.Select(icomitem => new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    ActionDate = DateTime.Now,
                    DeletedObjectName = objecttype.LogEntryTableName(),
                    RecordNumber = icomitem.PropertyAllocationId
                }));

                if (listdeletelogentry != null && listdeletelogentry.Count > 0)
                {
                    context.DeleteLogEntryDataSummary.InsertAllOnSubmit(listdeletelogentry);
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds one row per sales rep, keyed by Code, and submits them all in a single
        /// SubmitChanges. A null list throws inside the try and is swallowed, and an empty list
        /// fails the count check, so neither writes anything.
        /// </summary>
        public void LogDeleteSummary(List<SalesRepList> salesreplist, GlobalEnumerationSettings.DeleteTableLogAction objecttype)
        {
            CpContext context = this.ClientContext;
            IList<DeleteLogEntryDataSummary> listdeletelogentry = new List<DeleteLogEntryDataSummary>();

            try
            {
                foreach (var sales in salesreplist)
                {
                    listdeletelogentry.Add(new DeleteLogEntryDataSummary
                    {
                        Code = 0,
                        RecordNumber = sales.Code,
                        DeletedObjectName = objecttype.LogEntryTableName(),
                        ActionDate = DateTime.Now
                    });
                }


                if (listdeletelogentry != null && listdeletelogentry.Count > 0)
                {
                    context.DeleteLogEntryDataSummary.InsertAllOnSubmit(listdeletelogentry);
                    context.SubmitChanges();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like the sales rep overload but keyed by ComboCode. Several allocations that share
        /// a ComboCode produce duplicate summary rows.
        /// </summary>
        public void LogDeleteSummary(List<ProductComboAllocation> productcomboallocation, GlobalEnumerationSettings.DeleteTableLogAction deletedtableaction)
        {
            CpContext context = this.ClientContext;
            IList<DeleteLogEntryDataSummary> listdeletelogentry = new List<DeleteLogEntryDataSummary>();

            try
            {
                foreach (var combo in productcomboallocation)
                {
                    listdeletelogentry.Add(new DeleteLogEntryDataSummary
                    {
                        Code = 0,
                        RecordNumber = combo.ComboCode,
                        DeletedObjectName = deletedtableaction.LogEntryTableName(),
                        ActionDate = DateTime.Now
                    });
                }

                if (listdeletelogentry != null && listdeletelogentry.Count > 0)
                {
                    context.DeleteLogEntryDataSummary.InsertAllOnSubmit(listdeletelogentry);
                    context.SubmitChanges();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Keyed by the barcode allocation's Code. The count check reads the input list, which
        /// matches listdeletelogentry because each input item adds exactly one row.
        /// </summary>
        public void LogDeleteSummary(List<ProductBarcodeAllocation> productbarcodeallocation, GlobalEnumerationSettings.DeleteTableLogAction productBarcodeAllocation)
        {
            CpContext context = this.ClientContext;
            IList<DeleteLogEntryDataSummary> listdeletelogentry = new List<DeleteLogEntryDataSummary>();

            try
            {
                foreach (var barcode in productbarcodeallocation)
                {
                    listdeletelogentry.Add(new DeleteLogEntryDataSummary
                    {
                        Code = 0,
                        RecordNumber = barcode.Code,
                        DeletedObjectName = productBarcodeAllocation.LogEntryTableName(),
                        ActionDate = DateTime.Now
                    });
                }

                if (productbarcodeallocation != null && productbarcodeallocation.Count > 0)
                {
                    context.DeleteLogEntryDataSummary.InsertAllOnSubmit(listdeletelogentry);
                    context.SubmitChanges();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keyed by ComboId. This is the only overload that also fills ActionDateUTC alongside the
        /// local ActionDate.
        /// </summary>
        public void LogDeleteSummary(List<ProductPropertyCombo> productPropertyCombolist, GlobalEnumerationSettings.DeleteTableLogAction productPropertyCombo)
        {
            CpContext context = this.ClientContext;
            IList<DeleteLogEntryDataSummary> listdeletelogentry = new List<DeleteLogEntryDataSummary>();

            try
            {
                foreach (var comb in productPropertyCombolist)
                {
                    listdeletelogentry.Add(new DeleteLogEntryDataSummary
                    {
                        Code = 0,
                        RecordNumber = comb.ComboId,
                        DeletedObjectName = productPropertyCombo.LogEntryTableName(),
                        ActionDate = DateTime.Now,
                        ActionDateUTC = DateTime.UtcNow
                    });
                }

                if (productPropertyCombolist != null && productPropertyCombolist.Count > 0)
                {
                    context.DeleteLogEntryDataSummary.InsertAllOnSubmit(listdeletelogentry);
                    context.SubmitChanges();
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
