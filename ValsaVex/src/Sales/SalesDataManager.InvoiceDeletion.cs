/*
 * Removes a sales invoice and the rows tied to it from the client database inside one
 * TransactionScope, so the deletions and their audit rows commit together or are rolled back
 * together. DeleteInvoicecompletelyByInvoicenumberV2 clears payments, sub-line items, combo items
 * and combo headers, detail lines and finally the control row.
 * DeleteInvoicecompletelyByInvoicenumber follows the same path without the payment and sub-line
 * steps. Alongside each table's deletion, the methods write user-activity rows to LogFiles and one
 * delete-summary row per removed record to DeleteLogEntryDataSummary. ObtainSalesItemDetailLog and
 * the two LogDeleteSummary overloads build those audit rows from in-memory entities, using the
 * instance's username, branchcode and screenname.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ValsaVex.Maintenance.Data;
using ValsaVex.LogActivities;
using ValsaVex.Publicmodels;
using ValsaVex.Sales.Data;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool;
using ValsaVex.Tool.GlobalEnumeration;


namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// This method to delete the complete invoice - InvoiceNumber
        /// Send the InvoiceNumber as an integer type
        /// </summary>
        public bool DeleteInvoicecompletelyByInvoicenumberV2(int InvoiceNumber)
        {
            // One context carries every query and SubmitChanges call below, so all of them run
            // under the transaction scope opened next.
            var context = ClientContext;
            int InvoiceNumberForDelete = InvoiceNumber;
            // Each SubmitChanges inside this block writes to the database at once, but the work is
            // kept only if Complete is reached. Disposing the scope without Complete, whether by
            // an explicit Dispose in a handler or by an exception leaving the using block, rolls
            // back every delete and log insert made so far.
            using (var scope = new TransactionScope())
            {
                // The control row is matched on the invoice number as a string. SingleOrDefault
                // throws when more than one control row matches; that throw is outside any
                // handler, so it leaves the method and the scope rolls back.
                var invoicecontrolEntry = context.SaleControls.Where(ValsaVex.Sales.Data.SaleControlPredicate.InvoiceNumberIs(InvoiceNumberForDelete.ToString()))
                                                              .SingleOrDefault();
                // All four lookups run before any deletion, so each list holds the rows as they
                // stood when the call began and later steps work from these snapshots.
                var saledetailsentrylist = context.SaleDetails.Where(ValsaVex.Sales.Data.SaleDetailsPredicate.InvoiceNumberIs(InvoiceNumberForDelete))
                                                              .ToList();
                var saleslineItem = context.SalesSubDetails.Where(SalesSubDetailsPredicate.IsInvoiceExists(InvoiceNumberForDelete))
                                                              .ToList();
                var salepayList = context.SalePays.Where(SalePayPredicate.InvoiceNumberIs(InvoiceNumberForDelete))
                                                              .ToList();
                // A control row counts as found only when it exists and its Code is positive; a
                // row with Code 0 or less is left in place.
                var isinvoicecontrolfound = invoicecontrolEntry != null && invoicecontrolEntry.Code > 0;
                var isinvoicesalesfound = saledetailsentrylist != null && saledetailsentrylist.Count > 0;
                var issaleslineItemfound = saleslineItem != null && saleslineItem.Count > 0;

                // Payments are removed first. The activity log is written before the delete, the
                // delete-summary rows are written next, and the payment rows are deleted last.
                if (salepayList != null && salepayList.Count > 0)
                {
                    try
                    {
                        // The username falls back to "Api" when blank, and the branch and screen
                        // fall back to empty strings. The same fallbacks recur in the later
                        // logging calls unless noted.
                        var salePaylogList = LogActivityExtension.SalePayLogDetails(salepayList, Security.LogAction.RemovePaymentForInvoice, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "");
                        if (salePaylogList != null && salePaylogList.Count > 0)
                        {
                            // Log rows are inserted only when the activity list and the converted
                            // file list both hold entries; an empty result skips the insert
                            // without failing.
                            var logFiles = salePaylogList.LogFileListByUserActivityList();
                            if (logFiles != null && logFiles.Count > 0)
                            {
                                context.LogFiles.InsertAllOnSubmit(logFiles);
                                context.SubmitChanges();
                            }

                        }
                        var deleteSummaryList = salepayList.LogDeletedSummary(GlobalEnumerationSettings.DeleteTableLogAction.SalePay);
                        if (deleteSummaryList != null && deleteSummaryList.Count > 0)
                        {
                            context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteSummaryList);
                            context.SubmitChanges();
                        }
                        context.SalePays.DeleteAllOnSubmit(salepayList);
                        context.SubmitChanges();
                    }
                    catch (Exception)
                    {
                        // Any failure in the payment step disposes the scope, which rolls back
                        // every change made so far, and the method reports false.
                        if (scope != null)
                        {
                            scope.Dispose();
                            return false;
                        }
                    }
                }

                //sales sub item delete
                if (issaleslineItemfound)
                {
                    try
                    {

                        // Sub-line items follow the same log, summary, delete sequence. This call
                        // passes an extra trailing empty string compared with the payment logging
                        // call.
                        var userActivityList = LogActivityExtension.SalesSubLineLogDetails(saleslineItem, Security.LogAction.SalesSubLineDelete, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "", "");
                        if (userActivityList != null && userActivityList.Count > 0)
                        {
                            var logFile = LogFileListByUserActivityList(userActivityList);
                            // Sub-line activity rows are written only when the invoice also has
                            // detail rows. When it has none, the summary rows and the delete below
                            // still run, but no LogFiles rows are added for these items.
                            if ((logFile != null ? logFile.Count > 0 : false) && isinvoicesalesfound)
                            { context.LogFiles.InsertAllOnSubmit(logFile); context.SubmitChanges(); }

                        }
                        var deleteSummaryList = saleslineItem.LogDeletedSummary(GlobalEnumerationSettings.DeleteTableLogAction.SalesSubLineItem);
                        if (deleteSummaryList != null && deleteSummaryList.Count > 0)
                        {
                            context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteSummaryList);
                            context.SubmitChanges();
                        }
                        context.SalesSubDetails.DeleteAllOnSubmit(saleslineItem);
                        context.SubmitChanges();
                    }
                    catch (Exception)
                    {
                        if (scope != null)
                        {
                            scope.Dispose();
                            return false;
                        }
                    }
                }

                // Each detail line may own one combo header, matched on the detail's Invoice value
                // as a string and its Code. That header's items must be deleted before the header
                // itself.
                if (isinvoicesalesfound)
                {
                    foreach (var col in saledetailsentrylist)
                    {
                        SaleDetails saleentryRow = col;
                        var invoicenumberforcombo = saleentryRow.Invoice;
                        var saledetailforline = saleentryRow.Code;
                        // SingleOrDefault throws if two headers match the same invoice and detail
                        // code. This loop has no handler, so such a throw leaves the method and
                        // the scope rolls back.
                        var salescomboheader = context.SalesComboHeader.Where(o => o.InvoiceNumber == invoicenumberforcombo.ToString()).Where(o => o.SaleDetailCode == saledetailforline).SingleOrDefault();
                        if (salescomboheader != null && salescomboheader.Code > 0)
                        {
                            int comboheadid = salescomboheader.Code;
                            // Items are tied to the header by ComboHeaderCode and also filtered by
                            // the invoice being deleted. For example, header 12 with items on two
                            // invoices loses only the items carrying this invoice number.
                            var salescomboitems = context.SaleComboItem.Where(k => k.ComboHeaderCode == comboheadid).Where(k => k.InvoiceNumber == InvoiceNumberForDelete.ToString()).ToList();
                            if (salescomboitems != null && salescomboitems.Count > 0)
                            {
                                context.SaleComboItem.DeleteAllOnSubmit(salescomboitems);
                                context.SubmitChanges(); //save the delete values to database
                                if (salescomboitems != null && salescomboitems.Count > 0)
                                {
                                    // The log rows are built from the in-memory item entities,
                                    // which still hold their values after SubmitChanges. This call
                                    // falls back to lowercase "api" and passes an empty screen
                                    // name.
                                    var userActivityList = LogActivityExtension.SaleComboItemLogDetails(salescomboitems, Security.LogAction.ComboItemDelete, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty, string.Empty);
                                    var logFileList = userActivityList.LogFileListByUserActivityList();
                                    if (logFileList != null && logFileList.Count > 0)
                                    {
                                        context.LogFiles.InsertAllOnSubmit(logFileList);
                                        context.SubmitChanges();
                                    }
                                }
                                // One summary row is produced per combo item, keyed by the item's
                                // Code under the SalesItemCombo table name.
                                var deleteDataSummaryList = LogDeleteSummary(salescomboitems, GlobalEnumerationSettings.DeleteTableLogAction.SalesItemCombo);
                                if (deleteDataSummaryList != null && deleteDataSummaryList.Count > 0)
                                {
                                    context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteDataSummaryList);
                                    context.SubmitChanges();
                                }
                            }
                            // The header is deleted even when it had no combo items, because this
                            // block sits outside the items check.
                            if (comboheadid > 0)
                            {
                                context.SalesComboHeader.DeleteOnSubmit(salescomboheader);
                                context.SubmitChanges(); //save the delete values to database

                                // A single log entry is built from the header's details, and the
                                // screen type is taken from screenname through ScreenTypeByName.
                                var headerUser = LogActivityExtension.LogEntryAction(Security.LogAction.ComboHeaderDelete, screenname.ScreenTypeByName(), LogActivityExtension.SalesComboHeaderLogDetails(salescomboheader), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", string.Empty);
                                if (headerUser != null) { context.LogFiles.InsertOnSubmit(headerUser); context.SubmitChanges(); } //log save

                                // The summary row records the header's Code under the
                                // SalesComboHeader table name.
                                var deletesmmaryheader = DeleteSummarySingleEntry(salescomboheader.Code, GlobalEnumerationSettings.DeleteTableLogAction.SalesComboHeader);
                                if (deletesmmaryheader != null) { context.DeleteLogEntryDataSummary.InsertOnSubmit(deletesmmaryheader); context.SubmitChanges(); }
                            }

                        }
                    }
                }

                //sales detaiils delete
                try
                {
                    // Failures inside are answered by the inner handler, which rolls back and
                    // returns false. Anything escaping that handler is disposed and rethrown as an
                    // ApplicationException whose message is "LogEntryListAdd " followed by the
                    // original message.
                    if (isinvoicesalesfound)
                    {
                        try
                        {

                            //delete from sales detail
                            context.SaleDetails.DeleteAllOnSubmit(saledetailsentrylist);
                            // Detail rows are deleted before their activity log is built. The log
                            // is built from the in-memory list, so later failures in logging still
                            // roll back the delete.
                            context.SubmitChanges(); //save the delete values to database
                            // The reason is passed as the GlobalReasonType.Delete name, which
                            // ObtainSalesItemDetailLog parses back into the enum to fill the
                            // Reason column.
                            var userActivityList = ObtainSalesItemDetailLog(saledetailsentrylist, Security.LogAction.SaleInvoiceItemDelete, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString());
                            var logFileList = LogFileListByUserActivityList(userActivityList);
                            // Only null is checked here. An empty list is accepted and inserts
                            // nothing.
                            if (logFileList != null) { context.LogFiles.InsertAllOnSubmit(logFileList); context.SubmitChanges(); }
                            var deleteSummayList = LogDeleteSummary(saledetailsentrylist, GlobalEnumerationSettings.DeleteTableLogAction.Sales);
                            if (deleteSummayList != null) { context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteSummayList); context.SubmitChanges(); }
                        }
                        catch (Exception)
                        {
                            if (scope != null)
                            {
                                scope.Dispose();
                                return false;
                            }
                        }
                    }


                }
                catch (Exception ex)
                {
                    scope.Dispose();
                    throw new ApplicationException("LogEntryListAdd " + ex.Message);

                }

                //header line delete
                try
                {
                    // The control row goes last, after every row that refers to the invoice's
                    // details has been removed.
                    if (isinvoicecontrolfound)
                    {
                        context.SaleControls.DeleteOnSubmit(invoicecontrolEntry);
                        context.SubmitChanges();
                        var headerUser = LogActivityExtension.LogEntryAction(Security.LogAction.SaleInvoiceDelete, screenname.ScreenTypeByName(), LogActivityExtension.SaleControlHeaderLogDetails(invoicecontrolEntry), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", string.Empty);
                        if (headerUser != null) { context.LogFiles.InsertOnSubmit(headerUser); context.SubmitChanges(); } //log save
                        // The header's summary row uses the Sales table name, the same one used
                        // for the detail rows, so both kinds share one DeletedObjectName.
                        var deletesmmaryheader = DeleteSummarySingleEntry(invoicecontrolEntry.Code, GlobalEnumerationSettings.DeleteTableLogAction.Sales);
                        if (deletesmmaryheader != null) { context.DeleteLogEntryDataSummary.InsertOnSubmit(deletesmmaryheader); context.SubmitChanges(); }

                    }


                }
                catch (Exception)
                {
                    // A failure while deleting or logging the control row rolls back the whole
                    // invoice deletion, including payments and lines, and the method returns
                    // false.
                    scope.Dispose();
                    return false;
                }
                try
                {
                    // Complete only marks the transaction for commit. The commit itself happens
                    // when the using block disposes the scope, after the return value has been
                    // chosen.
                    scope.Complete();
                    return true;
                }
                catch (Exception)
                {
                    if (scope != null)
                    {
                        scope.Dispose();
                        return false;
                    }
                }
            }

            // This fallback reports failure for any path that leaves the using block without
            // returning.
            return false;
        }

        /// <summary>
        /// This variant handles combo items and headers, detail lines and the control row, but
        /// leaves payments and sub-line items untouched. Detail rows are matched with
        /// IsInvoiceNumber on a string, and the control row is looked up after the details.
        /// </summary>
        public bool DeleteInvoicecompletelyByInvoicenumber(int invoicenumber)
        {
            var context = ClientContext;
            using (var scope = new TransactionScope())
            {

                var saledetailsentrylist = context.SaleDetails.Where(SaleDetailsPredicate.IsInvoiceNumber(invoicenumber.ToString())).ToList();
                // Only the detail list decides whether the combo and detail steps run. The control
                // row is checked on its own at the end.
                var isinvoiceexists = saledetailsentrylist != null && saledetailsentrylist.Count > 0;
                var invoicecontrolEntry = context.SaleControls.Where(SaleControlPredicate.InvoiceNumberIs(invoicenumber.ToString())).SingleOrDefault();

                //frist delete the combo items details and header item from SalesComboHeader & SaleComboItem tables
                if (isinvoiceexists)
                {
                    foreach (var col in saledetailsentrylist)
                    {
                        SaleDetails saleentryRow = col;
                        var invoicenumberforcombo = saleentryRow.Invoice;
                        var saledetailforline = saleentryRow.Code;
                        // As in the V2 method, each detail line is matched to at most one combo
                        // header. A duplicate header makes SingleOrDefault throw, which leaves the
                        // method and rolls the scope back.
                        var salescomboheader = context.SalesComboHeader.Where(o => o.InvoiceNumber == invoicenumberforcombo.ToString()).Where(o => o.SaleDetailCode == saledetailforline).SingleOrDefault();
                        if (salescomboheader != null && salescomboheader.Code > 0)
                        {
                            int comboheadid = salescomboheader.Code;

                            //salescomboitems to count and delete items from  SaleComboItem
                            var salescomboitems = context.SaleComboItem.Where(k => k.ComboHeaderCode == comboheadid).Where(k => k.InvoiceNumber == invoicenumber.ToString()).ToList();
                            if (salescomboitems != null && salescomboitems.Count > 0)
                            {
                                context.SaleComboItem.DeleteAllOnSubmit(salescomboitems);
                                context.SubmitChanges(); //save the delete values to database
                                if (salescomboitems != null && salescomboitems.Count > 0)
                                {
                                    // The reason here is the literal "Delete" rather than the enum
                                    // name, and the username falls back to lowercase "api".
                                    var userActivityList = LogActivityExtension.SaleComboItemLogDetails(salescomboitems, Security.LogAction.ComboItemDelete, "Delete", !string.IsNullOrWhiteSpace(username) ? username : "api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty, string.Empty);
                                    var logFileList = userActivityList.LogFileListByUserActivityList();
                                    if (logFileList != null && logFileList.Count > 0)
                                    {
                                        context.LogFiles.InsertAllOnSubmit(logFileList);
                                        context.SubmitChanges();
                                    }
                                }
                                var deleteDataSummaryList = LogDeleteSummary(salescomboitems, GlobalEnumerationSettings.DeleteTableLogAction.SalesItemCombo);
                                if (deleteDataSummaryList != null && deleteDataSummaryList.Count > 0)
                                {
                                    context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteDataSummaryList);
                                    context.SubmitChanges();
                                }
                            }
                            // The header is deleted, logged and summarised after its items, even
                            // when it had none.
                            if (comboheadid > 0)
                            {
                                context.SalesComboHeader.DeleteOnSubmit(salescomboheader);
                                context.SubmitChanges(); //save the delete values to database

                                var headerUser = LogActivityExtension.LogEntryAction(Security.LogAction.ComboHeaderDelete, screenname.ScreenTypeByName(), LogActivityExtension.SalesComboHeaderLogDetails(salescomboheader), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", string.Empty);
                                if (headerUser != null) { context.LogFiles.InsertOnSubmit(headerUser); context.SubmitChanges(); } //log save

                                var deletesmmaryheader = DeleteSummarySingleEntry(salescomboheader.Code, GlobalEnumerationSettings.DeleteTableLogAction.SalesComboHeader);
                                if (deletesmmaryheader != null) { context.DeleteLogEntryDataSummary.InsertOnSubmit(deletesmmaryheader); context.SubmitChanges(); }
                            }

                        }
                    }
                }

                //sales detaiils delete
                try
                {
                    // Unlike V2, this step has no inner handler. Any failure disposes the scope
                    // and surfaces as an ApplicationException instead of a false return.
                    if (saledetailsentrylist != null && saledetailsentrylist.Count > 0)
                    {
                        //delete from sales detail
                        context.SaleDetails.DeleteAllOnSubmit(saledetailsentrylist.ToList());
                        context.SubmitChanges(); //save the delete values to database
                        // The string "Delete" is parsed against GlobalReasonType inside
                        // ObtainSalesItemDetailLog. A string that does not parse leaves Reason
                        // empty.
                        var userActivityList = ObtainSalesItemDetailLog(saledetailsentrylist, Security.LogAction.SaleInvoiceItemDelete, "Delete");
                        var logFileList = LogFileListByUserActivityList(userActivityList);
                        if (logFileList != null) { context.LogFiles.InsertAllOnSubmit(logFileList); context.SubmitChanges(); }
                        var deleteSummayList = LogDeleteSummary(saledetailsentrylist, GlobalEnumerationSettings.DeleteTableLogAction.Sales);
                        if (deleteSummayList != null) { context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteSummayList); context.SubmitChanges(); }
                    }


                }
                catch (Exception ex)
                {
                    scope.Dispose();
                    throw new ApplicationException("LogEntryListAdd " + ex.Message);

                }

                //header line delete
                try
                {
                    // The control row must exist and have a positive Code. Its deletion and
                    // logging failures roll everything back and return false.
                    if (invoicecontrolEntry != null && invoicecontrolEntry.Code > 0)
                    {
                        context.SaleControls.DeleteOnSubmit(invoicecontrolEntry);
                        context.SubmitChanges();
                        var headerUser = LogActivityExtension.LogEntryAction(Security.LogAction.SaleInvoiceDelete, screenname.ScreenTypeByName(), LogActivityExtension.SaleControlHeaderLogDetails(invoicecontrolEntry), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", string.Empty);
                        if (headerUser != null) { context.LogFiles.InsertOnSubmit(headerUser); context.SubmitChanges(); } //log save
                        var deletesmmaryheader = DeleteSummarySingleEntry(invoicecontrolEntry.Code, GlobalEnumerationSettings.DeleteTableLogAction.Sales);
                        if (deletesmmaryheader != null) { context.DeleteLogEntryDataSummary.InsertOnSubmit(deletesmmaryheader); context.SubmitChanges(); }

                    }


                }
                catch (Exception)
                {
                    scope.Dispose();
                    return false;
                }
                try
                {
                    // Complete marks the work for commit at dispose. A throw here is turned into a
                    // false return after the scope is disposed.
                    scope.Complete();
                    return true;
                }
                catch (Exception)
                {
                    scope.Dispose();
                    return false;
                }
            }
        }
        /// <summary>
        /// This method cap capture the sales details with the cover of log userdetails
        /// </summary>
        internal List<PublicModelInformation.UserLogActivity> ObtainSalesItemDetailLog(List<SaleDetails> saledetailslist, Security.LogAction actionname, string reasonText = "")
        {

            // Reason starts empty and is filled only when reasonText parses as a GlobalReasonType.
            // The screen name starts as the raw screenname and is replaced only when it parses as
            // a ScreenType.
            var userType = String.Empty;
            var screenType = screenname;
            // Both the parsed reason and the parsed screen name are passed through
            // SeparateCamelCase with a space separator before use.
            if (Enum.TryParse(reasonText, out GlobalEnumerationSettings.GlobalReasonType globalReasonType))
                userType = Enum.GetName(typeof(GlobalEnumerationSettings.GlobalReasonType), globalReasonType).SeparateCamelCase(" ");
            if (Enum.TryParse(screenname, out GlobalEnumerationSettings.ScreenType scrynameEnumType))
                screenType = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), scrynameEnumType).SeparateCamelCase(" ");

            // Each detail row yields one activity entry. For example, three rows give three
            // entries that share user, action, branch, reason and screen and differ only in
            // Details.
            List<PublicModelInformation.UserLogActivity> result = new List<PublicModelInformation.UserLogActivity>();
            foreach (SaleDetails salelist in saledetailslist)
            {
                result.Add(new PublicModelInformation.UserLogActivity
                {
                    UserName = !string.IsNullOrWhiteSpace(username) ? username : "Api",
                    Action = Enum.GetName(typeof(Security.LogAction), actionname).SeparateCamelCase(" "),
                    BranchCode = !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty,
                    Reason = userType,
                    ScreenName = screenType,
                    Details = salelist.SaleDetailLogDetails()
                });
            }
            // An empty input list returns an empty result. A null list makes the foreach throw.
            return result;
        }

        /// <summary>
        /// Log the deleted item entry to delete summary page
        /// </summary>
        internal IList<DeleteLogEntryDataSummary> LogDeleteSummary(List<SaleDetails> saledetailsentry, GlobalEnumerationSettings.DeleteTableLogAction objecttype)
        {
            // Each detail row gives one summary row. Code is set to 0, RecordNumber carries the
            // deleted row's Code, and the table name comes from objecttype.LogEntryTableName().
            IList<DeleteLogEntryDataSummary> result = new List<DeleteLogEntryDataSummary>();
            foreach (SaleDetails col in saledetailsentry)
            {
                // DateTime.Now is read separately for each row, so rows from one call may carry
                // slightly different local times.
                result.Add(new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = col.Code,
                    DeletedObjectName = objecttype.LogEntryTableName(),
                    ActionDate = DateTime.Now
                });
            }
            // An empty input returns an empty list, which callers that check Count skip inserting.
            return result;
        }

        /// <summary>
        /// The same shape as the SaleDetails overload is used for combo items: one summary row per
        /// item, keyed by the item's Code, with Code 0 and a local timestamp.
        /// </summary>
        internal IList<DeleteLogEntryDataSummary> LogDeleteSummary(List<SaleComboItem> salescomboItems, GlobalEnumerationSettings.DeleteTableLogAction objecttype)
        {
            IList<DeleteLogEntryDataSummary> result = new List<DeleteLogEntryDataSummary>();
            foreach (SaleComboItem col in salescomboItems)
            {
                result.Add(new DeleteLogEntryDataSummary
                {
                    Code = 0,
                    RecordNumber = col.Code,
                    DeletedObjectName = objecttype.LogEntryTableName(),
                    ActionDate = DateTime.Now
                });
            }
            // The result is inserted by the caller. Nothing is written to the context here.
            return result;
        }

    }
}
