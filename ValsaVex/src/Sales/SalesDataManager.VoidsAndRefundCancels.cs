/*
 * Reverses sale lines on an invoice. VoidSaleItemList restores the refunded lines, then sets the
 * invoice status. CanceleRefundItemList deletes the requested lines and their sub lines, then
 * restores the original lines they refunded. Both look up the invoice by number, match the
 * requested item codes against SaleDetails, and do all their saves inside one TransactionScope,
 * which commits only when Complete is reached. The refund codes in the request pick out the
 * earlier lines whose negative prices are made positive and whose refund links are cleared. Two
 * more methods set the docket-printed flag on lines and check that every code in a list exists;
 * every change is logged to LogFiles using the shared username, branchcode, screenname and
 * superuserid values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Publicmodels.PublicModelInformation;
using System.Transactions;
using ValsaVex.Security;
using System.Diagnostics;
using ValsaVex.LogActivities;
using ValsaVex.Security.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.LogError;
using System.Data.SqlClient;
using System.Data.Linq;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Sales.Data;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Returns true only after every requested line is found, the refunded lines are restored
        /// and the invoice status is saved. Any false return or exception leaves Complete uncalled,
        /// so the scope discards the work already submitted.
        /// </summary>
        public bool VoidSaleItemList(SalesRefundCancelItems salevoiditemListdata)
        {
            SalesRefundCancelItems saleVoidItemList = salevoiditemListdata;
            var db = ClientContext;
            // Every SubmitChanges below runs inside this scope, and Complete is called only at the
            // end of the success path. That is how each early return undoes the saves made before
            // it.
            using (var scope = new TransactionScope())
            {
                try
                {
                    #region Void Invoice List

                    // Int32.Parse throws on a non-numeric invoice number, and SingleOrDefault
                    // throws when two controls share the number. Both land in the outer catch and
                    // return false.
                    ValsaVex.Sales.Data.SaleControl invoicedata =
                    db.SaleControls.Where(o => o.Invoice == Int32.Parse(saleVoidItemList.Invoicenumber)).
                        SingleOrDefault();
                    if (invoicedata == null)
                        return false;

                    #endregion

                    //get sale Detail Code list from voidlist 
                    //to search from the core table SaleDetails with these ids
                    var salesresultlist = (from j in saleVoidItemList.SalerefundItems
                                           select j.ItemCode).ToList();

                    var saledetailslist =
                        db.SaleDetails.Where(SaleDetailsPredicate.IdsAre(salesresultlist)).ToList();
                    // An empty match skips to the final return false. A partial match, e.g. three
                    // codes sent but two rows found, fails the count check and also returns false
                    // before anything is changed.
                    if (saledetailslist != null && saledetailslist.Count > 0)
                    {
                        // if list contain any item that not exists return false
                        if (salesresultlist.Count != saledetailslist.Count)
                            return false;

                        // get list of refund code list
                        // and than query the sales sub detail
                        var refundcodeslist = (from o in saleVoidItemList.SalerefundItems
                                               where o.RefundItemCode > 0
                                               select o.RefundItemCode).ToList();

                        // Refund codes of zero or below were filtered out, so this flag is false
                        // when no item points back to an earlier line, and the refunded sub-line
                        // update is then skipped.
                        var isrefundcodeslist = refundcodeslist != null && refundcodeslist.Count > 0;
                        //get the list of SalesSubDetails
                        var salessubdetailslist =
                            db.SalesSubDetails.Where(SalesSubDetailsPredicate.IsDetailCodesExists(salesresultlist)).
                                ToList();

                        //// check if there is any more that are to priced remaining decimal
                        if (isrefundcodeslist)
                        {
                            // These are the sub details of the lines named by the refund codes,
                            // not of the lines being voided.
                            var salessubdetailslistserefund =
                           db.SalesSubDetails.Where(SalesSubDetailsPredicate.IsDetailCodesExists(refundcodeslist)).ToList();

                            if (salessubdetailslistserefund != null && salessubdetailslistserefund.Count > 0)
                            {
                                try
                                {
                                    //// apply some change to the data and save to the core table sales sub line
                                    foreach (var p in salessubdetailslistserefund)
                                    {
                                        // A negative price becomes its absolute value, e.g. -12.50
                                        // becomes 12.50; zero and positive prices stay as they
                                        // are.
                                        p.SalePrice = p.SalePrice < 0 ? Math.Abs(p.SalePrice) : p.SalePrice;
                                        p.LastUpdated = DateTime.Now;
                                        p.ModifiedDateUTC = DateTime.UtcNow;
                                    }
                                    db.SubmitChanges();

                                    // The sub-line log falls back to "Api" when no username is
                                    // set.
                                    List<UserLogActivity> userlog = salessubdetailslistserefund.SalesSubLineLogDetails(LogAction.SalesSubLineUpdate, GlobalEnumerationSettings.GlobalReasonType.Edit.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                 !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                  !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                                    if (userlog != null && userlog.Count > 0)
                                    {
                                        // Activity entries are turned into LogFile rows and
                                        // inserted only when at least one entry was produced.
                                        List<LogFile> logActivities = userlog.LogFileListByUserActivityList();
                                        db.LogFiles.InsertAllOnSubmit(logActivities);
                                        db.SubmitChanges();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Disposing the scope without Complete rolls back the sub-line
                                    // price changes already submitted.
                                    if (scope != null)
                                        scope.Dispose();
                                    return false;
                                }
                            }

                        }
                        // get the sale details that carry the refund codes
                        var saledetdtailslistswithrefund =
                            db.SaleDetails.Where(SaleDetailsPredicate.CodeListExists(refundcodeslist)).ToList();

                        // Each original line named by a refund code loses its refund code and
                        // refund invoice link and gets positive sale and purchase prices, so it
                        // reads as an ordinary sale again.
                        if (saledetdtailslistswithrefund != null && saledetdtailslistswithrefund.Count > 0)
                        {

                            foreach (var m in saledetdtailslistswithrefund)
                            {
                                // u and m refer to the same entity, so every assignment in this
                                // loop lands on the one row.
                                var u = m;
                                u.LastUpdated = DateTime.Now;
                                u.ModifiedDateUTC = DateTime.UtcNow;
                                u.RfndCode = null;
                                u.RfndInvoice = null;
                                m.SalePrice = m.SalePrice < 0 ? Math.Abs(m.SalePrice) : m.SalePrice;
                                u.PurchPrice = u.PurchPrice < 0 ? Math.Abs(u.PurchPrice) : u.PurchPrice;
                                // Changes are submitted once per row. An exception on any row goes
                                // to the outer catch, and the uncommitted scope undoes the rows
                                // already saved.
                                db.SubmitChanges();
                            }
                            // This log falls back to an empty username, unlike the sub-line log
                            // above, which uses "Api".
                            List<UserLogActivity> userlogs = saledetdtailslistswithrefund.SalesDetailsDocketPrintLogDetails(LogAction.SalesInvoiceEdit, GlobalEnumerationSettings.GlobalReasonType.Edit.ToString(), !string.IsNullOrWhiteSpace(username) ? username : string.Empty,
                                 !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty, !string.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty,
                                  !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                            if (userlogs != null)
                            {
                                List<LogFile> logActivities = userlogs.LogFileListByUserActivityList();
                                if (logActivities != null && logActivities.Count > 0)
                                {
                                    db.LogFiles.InsertAllOnSubmit(logActivities);
                                    db.SubmitChanges();
                                }
                            }
                        }
                        //// update the Void Status
                        try
                        {
                            // The status is written last, so the invoice changes only after all
                            // line updates have saved. If this save fails, the method returns
                            // false and the finally block disposes the uncommitted scope.
                            invoicedata.InvStatus = 4;
                            invoicedata.ModifiedDateUTC = DateTime.UtcNow;
                            db.SubmitChanges();
                        }
                        catch (Exception ex)
                        {
                            return false;
                        }
                        // This is the only commit point in the method.
                        scope.Complete();
                        return true;

                    }
                    // Reached when none of the requested item codes matched a sale detail.
                    return false;
                }
                catch (Exception ex)
                {
                    return false;
                }
                finally
                {
                    if (scope != null)
                        scope.Dispose();
                }
            }
        }
        /// <summary>
        /// Undoes a refund. It deletes the requested lines with their sub lines, records the
        /// deletions, then restores the original lines named by the refund codes. Returns true only
        /// when every step succeeds and, if refund codes were sent, at least one original line is
        /// found. Unlike the void path, the invoice control row is only checked for existence and
        /// is never changed.
        /// </summary>
        public bool CanceleRefundItemList(SalesRefundCancelItems cancelerefunditemlist)
        {
            SalesRefundCancelItems refundCanceleList = cancelerefunditemlist;
            var db = ClientContext;
            using (var scope = new TransactionScope())
            {
                try
                {
                    //// if the there is not any invoice in the system
                    //// return false to api interface to inform that this invoice is not valid
                    ValsaVex.Sales.Data.SaleControl invoicedata =
                   db.SaleControls.Where(o => o.Invoice == Int32.Parse(refundCanceleList.Invoicenumber)).SingleOrDefault<ValsaVex.Sales.Data.SaleControl>();
                    // The invoice only has to exist; this method updates nothing on it.
                    if (invoicedata == null)
                        return false;

                    var salesresultlist = (from j in refundCanceleList.SalerefundItems
                                           select j.ItemCode).ToList();
                    //select all sale detail were contain in list
                    var saledetailslist = db.SaleDetails.Where(SaleDetailsPredicate.IdsAre(salesresultlist)).ToList();
                    // No match returns false at the end; a partial match fails the count check
                    // below, before any deletion.
                    if (saledetailslist != null && saledetailslist.Count > 0)
                    {
                        // if list contain any item that not exists return false
                        if (salesresultlist.Count != saledetailslist.Count)
                            return false;

                        // get list of refund code list
                        // and than query the sales sub detail
                        var refundcodeslist = (from o in refundCanceleList.SalerefundItems
                                               where o.RefundItemCode > 0
                                               select o.RefundItemCode).ToList();
                        // Decides both whether refunded sub lines are repriced and whether the
                        // original lines are restored further down.
                        var isrefundcodeslist = refundcodeslist != null && refundcodeslist.Count > 0;
                        //get the list of SalesSubDetails
                        var salessubdetailslist =
                            db.SalesSubDetails.Where(SalesSubDetailsPredicate.IsDetailCodesExists(salesresultlist)).
                                ToList();

                        // if the list exisit
                        // apply some change and submit
                        if (salessubdetailslist != null && salessubdetailslist.Count > 0)
                        {
                            //// delete the sub detail
                            db.SalesSubDetails.DeleteAllOnSubmit(salessubdetailslist);
                            db.SubmitChanges();

                            // Sub-line deletions are logged with the Add reason type and the "Api"
                            // username fallback.
                            List<UserLogActivity> userlog =
                           salessubdetailslist.SalesSubLineLogDetails
                           (LogAction.SalesSubLineDelete, GlobalEnumerationSettings.GlobalReasonType.Add.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                                             !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                              !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                            if (userlog != null && userlog.Count > 0)
                            {
                                List<LogFile> logActivities = userlog.LogFileListByUserActivityList();
                                try
                                {
                                    db.LogFiles.InsertAllOnSubmit(logActivities);
                                    db.SubmitChanges();
                                }
                                catch (Exception ex)
                                {
                                    // Inside this catch, scope is never null, since it comes from
                                    // the using statement. A failed log insert therefore always
                                    // disposes the uncommitted scope and returns false, undoing
                                    // the sub-line deletions.
                                    if (scope != null)
                                    {
                                        scope.Dispose();
                                        return false;
                                    }
                                }
                            }
                            //logg the delete base on the line items
                            //  Table: [LogEntryDataSummary]
                            var salesDeletedSummary = salessubdetailslist.LogDeletedSummary(GlobalEnumerationSettings.DeleteTableLogAction.SalesSubLineItem);
                            //      [TableInfo+] [PrimaryCode] [Action] [Count]
                            if (salesDeletedSummary != null && salesDeletedSummary.Count > 0)
                            {
                                // Deletion summaries from LogDeletedSummary go into
                                // DeleteLogEntryDataSummary. A failure here ends the method the
                                // same way as the log failure above.
                                try
                                {
                                    db.DeleteLogEntryDataSummary.InsertAllOnSubmit(salesDeletedSummary);
                                    db.SubmitChanges();
                                }
                                catch (Exception ex)
                                {
                                    if (scope != null)
                                    {
                                        scope.Dispose();
                                        return false;
                                    }
                                }

                            }
                        }
                        //// check if there is any more that are to priced remaining decimal
                        if (isrefundcodeslist)
                        {
                            // These are the sub details of the lines named by the refund codes,
                            // which survive the deletion above.
                            var salessubdetailslistserefund =
                           db.SalesSubDetails.Where(SalesSubDetailsPredicate.IsDetailCodesExists(refundcodeslist)).ToList();

                            if (salessubdetailslistserefund != null && salessubdetailslistserefund.Count > 0)
                            {
                                try
                                {
                                    //// apply some change to the data and save to the core table sales sub line
                                    foreach (var p in salessubdetailslistserefund)
                                    {
                                        // Same absolute-value rule as in the void path, but only
                                        // LastUpdated is stamped here; ModifiedDateUTC is left
                                        // unchanged.
                                        p.SalePrice = p.SalePrice < 0 ? Math.Abs(p.SalePrice) : p.SalePrice;
                                        p.LastUpdated = DateTime.Now;
                                    }
                                    db.SubmitChanges();

                                    List<UserLogActivity> userlog = salessubdetailslistserefund.SalesSubLineLogDetails(LogAction.SalesSubLineUpdate, GlobalEnumerationSettings.GlobalReasonType.Edit.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                 !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                  !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                                    if (userlog != null && userlog.Count > 0)
                                    {
                                        List<LogFile> logActivities = userlog.LogFileListByUserActivityList();
                                        db.LogFiles.InsertAllOnSubmit(logActivities);
                                        db.SubmitChanges();
                                    }

                                }
                                catch (Exception ex)
                                {
                                    if (scope != null)
                                    {
                                        scope.Dispose();
                                    }
                                    // The return sits outside the null check, so this catch always
                                    // returns false.
                                    return false;
                                }

                            }
                        }

                        // delete the sales detail all the item returned back to main sales detail
                        db.SaleDetails.DeleteAllOnSubmit(saledetailslist);
                        // Only rows that matched the requested codes are deleted; the count check
                        // above made sure there are as many rows as codes.
                        db.SubmitChanges();

                        // The summary for whole sale lines comes from this manager's
                        // LogDeleteSummary rather than the sub-line extension used above.
                        var salesDetailDeletedSummary = LogDeleteSummary(saledetailslist, GlobalEnumerationSettings.DeleteTableLogAction.SalesItem);
                        if (salesDetailDeletedSummary != null)
                        {
                            db.DeleteLogEntryDataSummary.InsertAllOnSubmit(salesDetailDeletedSummary);
                            db.SubmitChanges();
                        }

                        // The screen name is tested with IsNullOrEmpty here, so a whitespace-only
                        // screen name is logged as is, while the other calls replace it with an
                        // empty string.
                        List<UserLogActivity> deleteuserlog = saledetailslist.SalesDetailsDocketPrintLogDetails(LogAction.SaleInvoiceItemDelete, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), !string.IsNullOrWhiteSpace(username) ? username : string.Empty,
                                                         !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty, !string.IsNullOrEmpty(screenname) ? screenname : string.Empty,
                                                          !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                        if (deleteuserlog != null && deleteuserlog.Count > 0)
                        {
                            List<LogFile> logActivities = deleteuserlog.LogFileListByUserActivityList();
                            db.LogFiles.InsertAllOnSubmit(logActivities);
                            db.SubmitChanges();
                        }

                        // update sales detail for refund code exists means the original cloned sale detail replaced with the refund detail
                        // if refund code exists
                        // here we update the sales detail which return the invoice to original status
                        if (isrefundcodeslist)
                        {
                            var saledetdtailslistswithrefund =
                            db.SaleDetails.Where(SaleDetailsPredicate.CodeListExists(refundcodeslist)).ToList();

                            bool isexistrefundcodeslist = saledetdtailslistswithrefund != null && saledetdtailslistswithrefund.Count > 0;

                            // If refund codes were sent but none of their lines exist, returning
                            // here discards every deletion above, because Complete has not run.
                            if (!isexistrefundcodeslist)
                            {
                                return false;
                            }

                            if (isexistrefundcodeslist)
                            {

                                foreach (var m in saledetdtailslistswithrefund)
                                {
                                    // u and m are the same entity. Unlike the void path, only
                                    // LastUpdated is stamped and ModifiedDateUTC is not touched.
                                    var u = m;
                                    u.LastUpdated = DateTime.Now;
                                    u.RfndCode = null;
                                    u.RfndInvoice = null;
                                    m.SalePrice = m.SalePrice < 0 ? Math.Abs(m.SalePrice) : m.SalePrice;
                                    u.PurchPrice = u.PurchPrice < 0 ? Math.Abs(u.PurchPrice) : u.PurchPrice;
                                    db.SubmitChanges();
                                }

                                List<UserLogActivity> userlog = saledetdtailslistswithrefund.SalesDetailsDocketPrintLogDetails(LogAction.SalesInvoiceEdit, GlobalEnumerationSettings.GlobalReasonType.Edit.ToString(), !string.IsNullOrWhiteSpace(username) ? username : string.Empty,
                                 !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty, !string.IsNullOrWhiteSpace(screenname) ? screenname : string.Empty,
                                  !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                                if (userlog != null)
                                {
                                    List<LogFile> logActivities = userlog.LogFileListByUserActivityList();
                                    if (logActivities != null && logActivities.Count > 0)
                                    {
                                        db.LogFiles.InsertAllOnSubmit(logActivities);
                                        db.SubmitChanges();
                                    }
                                }
                            }
                        }

                        // Commits the deletions, logs and restorations together.
                        scope.Complete();
                        return true;

                    }

                    // Reached when none of the requested item codes matched a sale detail, so
                    // nothing was deleted.
                    return false;
                }
                catch (Exception ex)
                {
                    return false;
                }
                finally
                {
                    if (scope != null)
                        scope.Dispose();
                }
            }
        }
        /// <summary>
        /// Sets IsDocketPrinted to the given value on every sale detail whose code is in
        /// salecodelist, then logs the edit. No transaction scope is used, so each row is committed
        /// by its own SubmitChanges. Returns false only when no code matches.
        /// </summary>
        public bool UpdateSalesEntryDetailsForDocketPrinting(List<int> salecodelist, bool docketprint)
        {
            var db = ClientContext;
            var saledetailslist = db.SaleDetails.Where(SaleDetailsPredicate.CodeListExists(salecodelist)).ToList();
            if (saledetailslist != null && saledetailslist.Count > 0)
            {
                foreach (var k in saledetailslist)
                {
                    k.IsDocketPrinted = docketprint;
                    k.LastUpdated = DateTime.Now;
                    // Saving inside the loop means rows already updated stay saved if a later row
                    // fails.
                    db.SubmitChanges();
                }

                // The superuser id is passed as an empty string for this log.
                List<UserLogActivity> userlog = saledetailslist.SalesDetailsDocketPrintLogDetails(LogAction.SalesInvoiceEdit, GlobalEnumerationSettings.GlobalReasonType.Edit.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "",
                  !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "", "");
                if (userlog != null && userlog.Count > 0)
                {
                    List<LogFile> logActivities = userlog.LogFileListByUserActivityList();
                    if (logActivities != null && logActivities.Count > 0)
                    {
                        try
                        {
                            db.LogFiles.InsertAllOnSubmit(logActivities);
                            db.SubmitChanges();
                        }
                        catch (Exception ex)
                        {
                            // Frame 0 of a new StackTrace is this method, so the error records its
                            // own method name. The username falls back to "Api-sales".
                            ErrorLogDataManager errorLog = new ErrorLogDataManager(!string.IsNullOrWhiteSpace(username) ? username : "Api-sales",
                            ClientContext.Connection.Database, ex.Message, new StackTrace().GetFrame(0).GetMethod().Name);
                            // A failed log insert is recorded and swallowed, so the method still
                            // returns true once the flags are saved.
                            errorLog.AddError();
                        }
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true only when the number of matching sale details equals the number of codes
        /// given. For example, codes {5, 7, 9} with three rows found gives true, and with two rows
        /// found gives false. A null list makes Count throw, and nothing here catches it.
        /// </summary>
        public bool ValidateSalesEntryBySalesEntryCode(List<int> salesEntryCodes)
        {
            var db = ClientContext;
            int numsalesEntry = salesEntryCodes.Count();
            var saledetailslist = db.SaleDetails.Where(SaleDetailsPredicate.CodeListExists(salesEntryCodes)).ToList();
            if (saledetailslist != null && saledetailslist.Count > 0)
            {
                if (numsalesEntry == saledetailslist.Count)
                    return true;
                else
                    return false;
            }
            // An empty code list always ends with false: either no rows match, or the row count
            // cannot equal zero.
            return false;
        }
    }
}
