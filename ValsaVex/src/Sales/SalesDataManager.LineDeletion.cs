/*
 * Removes one sale line from an invoice inside a single TransactionScope, along with the combo
 * header tied to that line and the combo items under it, and writes log-file rows and
 * delete-summary rows after each removal. Both methods follow the same path: find the combo header
 * by invoice number and line code, delete its items and then the header, then delete the
 * SaleDetails row. V2 also deletes the line's SalesSubDetails rows and catches failures at every
 * stage. Both read the instance values username, branchcode and screenname for the logs, and
 * return true only after scope.Complete succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels;
using ValsaVex.Sales.Data;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Publicmodels.PublicModelInformation;
using LinqKit;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {

        /// <summary>
        /// Deletes the combo items, combo header, sale-detail row and sub-lines for one invoice
        /// line, and returns false if any stage throws. When nothing matches, every stage is
        /// skipped and the empty transaction still completes, so the result is true.
        /// </summary>
        public bool DeleteInvoiceByInvoiceNumberandSaleLineCodeV2(int invoicenumber, int salelinecode)
        {
            var dataContext = ClientContext;
            // Every SubmitChanges below runs under this ambient transaction. Unless Complete is
            // reached, leaving the using block aborts it, so a false return leaves none of the
            // deletes or log rows committed.
            using (var scope = new System.Transactions.TransactionScope())
            {
                // Combo tables hold the invoice number as text, so invoice 1042 is matched as
                // "1042". SingleOrDefault yields null when the line has no combo and throws on two
                // matches. This query sits outside every try, so that exception leaves the method
                // instead of returning false.
                var comboheader = (from o in dataContext.SalesComboHeader
                                   where o.InvoiceNumber == invoicenumber.ToString()
                                      && o.SaleDetailCode == salelinecode
                                   select o).SingleOrDefault();
                if (comboheader != null && comboheader.Code > 0)
                {
                    int comboHeaderId = comboheader.Code;
                    // Items are found through the header's Code, which is captured before the
                    // header is deleted, and are also filtered by invoice.
                    var comboline = (from k in dataContext.SaleComboItem
                                     where k.ComboHeaderCode == comboHeaderId
                                          && k.InvoiceNumber == invoicenumber.ToString()
                                     select k).ToList();
                    if (comboline != null && comboline.Count > 0)
                    {
                        try
                        {
                            // Items are deleted and submitted before the header. Their log rows
                            // are then built from the same in-memory list.
                            dataContext.SaleComboItem.DeleteAllOnSubmit(comboline);
                            dataContext.SubmitChanges();
                            if (comboline != null && comboline.Count > 0)
                            {
                                // Each deleted item becomes a user-activity record, which is
                                // converted to LogFile rows. A blank username falls back to "api",
                                // and blank branch and screen names fall back to empty strings.
                                var logDetails = ValsaVex.LogActivities.LogActivityExtension.LogFileListByUserActivityList(ValsaVex.LogActivities.LogActivityExtension.SaleComboItemLogDetails(comboline, LogAction.ComboItemDelete, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : ""));
                                if (logDetails != null && logDetails.Count > 0)
                                {
                                    dataContext.LogFiles.InsertAllOnSubmit(logDetails);
                                    dataContext.SubmitChanges();
                                }
                            }
                            // Delete-summary rows for the same items are inserted only when the
                            // returned list is non-empty.
                            var r = LogDeleteSummary(comboline, GlobalEnumerationSettings.DeleteTableLogAction.SalesItemCombo);
                            if (r != null && r.Count > 0)
                            {
                                dataContext.DeleteLogEntryDataSummary.InsertAllOnSubmit(r);
                                dataContext.SubmitChanges();
                            }

                        }
                        catch (Exception exp)
                        {
                            // Disposing the scope without Complete aborts the transaction, so the
                            // item deletes already submitted are not committed.
                            if (scope != null)
                            {
                                scope.Dispose();
                                return false;
                            }
                        }
                    }
                    if (comboHeaderId > 0)
                    {
                        try
                        {
                            // The header delete is submitted first and logged afterwards from the
                            // header's values, which stay readable on the in-memory entity.
                            dataContext.SalesComboHeader.DeleteOnSubmit(comboheader);
                            dataContext.SubmitChanges();
                            LogFile kd = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction(LogAction.ComboHeaderDelete, !string.IsNullOrWhiteSpace(screenname) ? screenname : "", ValsaVex.LogActivities.LogActivityExtension.SalesComboHeaderLogDetails(comboheader), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", "");
                            dataContext.LogFiles.InsertOnSubmit(kd);
                            dataContext.SubmitChanges();
                            // The summary row is keyed by the header's Code, the same value as
                            // comboHeaderId.
                            DeleteLogEntryDataSummary ee = DeleteSummarySingleEntry(comboheader.Code, GlobalEnumerationSettings.DeleteTableLogAction.SalesComboHeader);
                            if (ee != null)
                            {
                                dataContext.DeleteLogEntryDataSummary.InsertOnSubmit(ee);
                                dataContext.SubmitChanges();
                            }
                        }
                        catch (Exception ex)
                        {
                            // This is the same rollback path as the item stage, here also covering
                            // the header delete and its logs.
                            if (scope != null)
                            {
                                scope.Dispose();
                                return false;
                            }
                        }
                    }
                }
                // The sale-detail row is looked up by invoice number text and line code. A missing
                // row skips this stage, and two matches make SingleOrDefault throw outside the
                // try.
                var data = dataContext.SaleDetails.Where(SaleDetailsPredicate.IsInvoiceNumber(invoicenumber.ToString())).Where(SaleDetailsPredicate.IsCode(salelinecode)).SingleOrDefault();
                if (data != null && data.Code > 0)
                {
                    try
                    {
                        // In this stage, unlike the combo stages, the delete summary is written
                        // before the LogFile entry. The LogFile insert is skipped when
                        // LogEntryAction returns null.
                        dataContext.SaleDetails.DeleteOnSubmit(data);
                        dataContext.SubmitChanges();
                        DeleteLogEntryDataSummary e = DeleteSummarySingleEntry(data.Code, GlobalEnumerationSettings.DeleteTableLogAction.SalesItem);
                        if (e != null)
                        {
                            dataContext.DeleteLogEntryDataSummary.InsertOnSubmit(e);
                            dataContext.SubmitChanges();
                        }
                        LogFile lgf = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction(LogAction.SaleInvoiceItemDelete, !string.IsNullOrWhiteSpace(screenname) ? screenname : "", ValsaVex.LogActivities.LogActivityExtension.SaleDetailLogDetails(data), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", "");
                        if (lgf != null)
                        {
                            dataContext.LogFiles.InsertOnSubmit(lgf);
                            dataContext.SubmitChanges();
                        }
                    }
                    catch (Exception ex_x)
                    {
                        // This catch returns false whether or not the scope check passes.
                        if (scope != null)
                        {
                            scope.Dispose();
                        }
                        return false;
                    }
                }
                // Sub-lines are matched by the integer invoice number and line code, and are
                // deleted after their parent sale-detail row.
                List<SalesSubDetails> sublines = dataContext.SalesSubDetails.Where(SalesSubDetailsPredicate.IsInvoiceandDetailCodeExists(invoicenumber, salelinecode)).ToList();
                if (sublines != null && sublines.Count > 0)
                {
                    try
                    {
                        dataContext.SalesSubDetails.DeleteAllOnSubmit(sublines);
                        dataContext.SubmitChanges();
                        // The summary here comes from LogActivityExtension.LogDeletedSummary
                        // rather than this class's LogDeleteSummary, and it is written before the
                        // activity log.
                        var r = ValsaVex.LogActivities.LogActivityExtension.LogDeletedSummary(sublines, GlobalEnumerationSettings.DeleteTableLogAction.SalesSubLineItem);
                        if (r != null && r.Count > 0)
                        {
                            dataContext.DeleteLogEntryDataSummary.InsertAllOnSubmit(r);
                            dataContext.SubmitChanges();
                        }
                        // The activity list is converted to LogFile rows only when it is
                        // non-empty, so an empty result writes no log.
                        var useractivity = ValsaVex.LogActivities.LogActivityExtension.SalesSubLineLogDetails(sublines, LogAction.SalesSubLineDelete, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "", "");
                        if (useractivity != null && useractivity.Count > 0)
                        {
                            var logDetails = ValsaVex.LogActivities.LogActivityExtension.LogFileListByUserActivityList(useractivity);
                            if (logDetails != null && logDetails.Count > 0)
                            {
                                dataContext.LogFiles.InsertAllOnSubmit(logDetails);
                                dataContext.SubmitChanges();
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        if (scope != null)
                        {
                            scope.Dispose();
                            return false;
                        }
                    }
                }
                try
                {
                    // Complete only marks the transaction for commit; the commit itself happens
                    // when the using block disposes the scope. A failure at that point surfaces
                    // after this return, not in this catch.
                    scope.Complete();
                    return true;
                }
                catch (Exception exp)
                {
                    if (scope != null)
                    {
                        scope.Dispose();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Performs the same deletion as V2 but with no SalesSubDetails stage. Only the sale-detail
        /// stage is wrapped in try/catch, so an exception while deleting or logging combo rows
        /// propagates to the caller, and the using block still aborts the transaction.
        /// </summary>
        public bool DeleteInvoiceByInvoiceNumberandSaleLineCode(int invoicenumber, int salelinecode)
        {
            var dataContext = ClientContext;
            using (var scope = new System.Transactions.TransactionScope())
            {
                // The invoice number is compared as text here too, and more than one matching
                // header makes SingleOrDefault throw.
                var comboheader = (from o in dataContext.SalesComboHeader
                                   where o.InvoiceNumber == invoicenumber.ToString()
                                      && o.SaleDetailCode == salelinecode
                                   select o).SingleOrDefault();
                if (comboheader != null && comboheader.Code > 0)
                {
                    int comboHeaderId = comboheader.Code;
                    var comboline = (from k in dataContext.SaleComboItem
                                     where k.ComboHeaderCode == comboHeaderId
                                          && k.InvoiceNumber == invoicenumber.ToString()
                                     select k).ToList();
                    if (comboline != null && comboline.Count > 0)
                    {
                        dataContext.SaleComboItem.DeleteAllOnSubmit(comboline);
                        dataContext.SubmitChanges();
                        if (comboline != null && comboline.Count > 0)
                        {
                            // The reason text is the literal "Delete", where V2 passes the enum
                            // name. A blank username falls back to "api".
                            var logDetails = ValsaVex.LogActivities.LogActivityExtension.LogFileListByUserActivityList(ValsaVex.LogActivities.LogActivityExtension.SaleComboItemLogDetails(comboline, LogAction.ComboItemDelete, "Delete", !string.IsNullOrWhiteSpace(username) ? username : "api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : ""));
                            if (logDetails != null && logDetails.Count > 0)
                            {
                                dataContext.LogFiles.InsertAllOnSubmit(logDetails);
                                dataContext.SubmitChanges();
                            }
                        }
                        // Summary rows for the deleted items are inserted only when
                        // LogDeleteSummary returns a non-empty list.
                        var r = LogDeleteSummary(comboline, GlobalEnumerationSettings.DeleteTableLogAction.SalesItemCombo);
                        if (r != null && r.Count > 0)
                        {
                            dataContext.DeleteLogEntryDataSummary.InsertAllOnSubmit(r);
                            dataContext.SubmitChanges();
                        }
                    }
                    if (comboHeaderId > 0)
                    {
                        // The header is removed after its items, and its log entry is built from
                        // the deleted in-memory entity.
                        dataContext.SalesComboHeader.DeleteOnSubmit(comboheader);
                        dataContext.SubmitChanges();
                        LogFile kd = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction(LogAction.ComboHeaderDelete, !string.IsNullOrWhiteSpace(screenname) ? screenname : "", ValsaVex.LogActivities.LogActivityExtension.SalesComboHeaderLogDetails(comboheader), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", "");
                        dataContext.LogFiles.InsertOnSubmit(kd);
                        dataContext.SubmitChanges();
                        DeleteLogEntryDataSummary ee = DeleteSummarySingleEntry(comboheader.Code, GlobalEnumerationSettings.DeleteTableLogAction.SalesComboHeader);
                        if (ee != null)
                        {
                            dataContext.DeleteLogEntryDataSummary.InsertOnSubmit(ee);
                            dataContext.SubmitChanges();
                        }
                    }
                }
                // A missing row skips this stage, and the method still completes with any combo
                // deletes that were done.
                var data = dataContext.SaleDetails.Where(SaleDetailsPredicate.IsInvoiceNumber(invoicenumber.ToString())).Where(SaleDetailsPredicate.IsCode(salelinecode)).SingleOrDefault();
                if (data != null && data.Code > 0)
                {
                    try
                    {
                        dataContext.SaleDetails.DeleteOnSubmit(data);
                        dataContext.SubmitChanges();
                        DeleteLogEntryDataSummary e = DeleteSummarySingleEntry(data.Code, GlobalEnumerationSettings.DeleteTableLogAction.SalesItem);
                        if (e != null)
                        {
                            dataContext.DeleteLogEntryDataSummary.InsertOnSubmit(e);
                            dataContext.SubmitChanges();
                        }
                        LogFile lgf = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction(LogAction.SaleInvoiceItemDelete, !string.IsNullOrWhiteSpace(screenname) ? screenname : "", ValsaVex.LogActivities.LogActivityExtension.SaleDetailLogDetails(data), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", "");
                        if (lgf != null)
                        {
                            dataContext.LogFiles.InsertOnSubmit(lgf);
                            dataContext.SubmitChanges();
                        }
                    }
                    catch (Exception ex_x)
                    {
                        // Disposing here without Complete also rolls back the combo deletes
                        // submitted earlier in this scope.
                        if (scope != null)
                        {
                            scope.Dispose();
                        }
                        return false;
                    }
                }
                try
                {
                    // Reaching this point means every present stage succeeded; the commit takes
                    // effect when the using block disposes the scope.
                    scope.Complete();
                    return true;
                }
                catch (Exception exp)
                {
                    if (scope != null)
                    {
                        scope.Dispose();
                    }
                    return false;
                }
            }
        }


    }
}
