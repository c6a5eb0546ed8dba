/*
 * Maintains payment types and removes a product and its linked rows by barcode, writing a delete
 * summary and an activity log entry for each change. The payment type methods read, validate, add,
 * update and delete PayType rows through ClientContext. They also keep user-group allocations in
 * step with each pay type's PaymentGroup. Log entries use the screenname, username and branchcode
 * values held by the class, with fallbacks when they are blank. In every write path the data
 * change is submitted first, and the summaries and logs that describe it are built and submitted
 * afterwards.
 */
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Transactions;
namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        /// <summary>
        /// Turns each item into one UserLogActivity attributed to "Api" on the Sales screen. Its
        /// Details come from ProductVariantLogDetails and its Action is the given LogAction name
        /// passed through SeparateCamelCase. Callers get null, never an empty list, when the input
        /// is null or empty.
        /// </summary>
        internal List<UserLogActivity> ProductPropertyCategoryLogDetails(List<ProductPropertyCategoryList> productproductpropertycategory, LogAction logaction)
        {
            List<UserLogActivity> xlog = new List<UserLogActivity>();

            if (productproductpropertycategory != null && productproductpropertycategory.Count > 0)
            {
                // Every item shares the same Action and ScreenName text, so only Details differs
                // between entries; BranchCode and Reason are left empty.
                xlog.AddRange(productproductpropertycategory.Select(citem => new UserLogActivity
                {
                    UserName = "Api",
                    Action = (Enum.GetName(typeof(LogAction), logaction)).SeparateCamelCase(),
                    BranchCode = string.Empty,
                    Details = ProductVariantLogDetails(citem),
                    Reason = string.Empty,
                    ScreenName = (Enum.GetName(typeof(Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType), Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType.Sales)).SeparateCamelCase()
                }).ToList());
            }


            // A list with no entries is turned into null, so callers must null-check the result
            // rather than test Count.
            if (xlog != null && xlog.Count > 0)
            {
                return xlog;
            }
            return null;
        }
        /// <summary>
        /// Deletes the AccTypeLists row for a barcode and then four kinds of linked rows, all
        /// inside one TransactionScope. The linked rows are combo allocations, sub-allocations
        /// where the barcode is the parent, barcode allocations and property combos. Returns true
        /// only when the main row exists and every step finishes; otherwise it returns false and
        /// nothing is committed.
        /// </summary>
        public Boolean DeleteProductNonStockEntryByBarcode(string barcode)
        {
            // One context instance is used for every SubmitChanges below, so all of them enlist in
            // the same ambient transaction.
            CpContext context = ClientContext;
            bool result = false;
            using (TransactionScope scope = new System.Transactions.TransactionScope())
            {
                // This lookup sits outside the try, so if more than one row matches, the
                // SingleOrDefault exception reaches the caller instead of producing false.
                var accTypeListitem = context.AccTypeLists.Where(AccTypeListPredicate.IsBarcodeExist(barcode)).SingleOrDefault();

                try
                {
                    // With no matching row (or an Id of 0 or less), the scope is never completed
                    // and the method falls through to return false.
                    if (accTypeListitem != null && accTypeListitem.Id > 0)
                    {
                        // The catalogue row is removed and submitted before any of its logs are
                        // written, so each log describes a change already applied within the
                        // transaction.
                        context.AccTypeLists.DeleteOnSubmit(accTypeListitem);
                        context.SubmitChanges();
                        // The delete summary is keyed on the removed row's Id and is only stored
                        // when it carries a positive RecordNumber.
                        var deleteLog = accTypeListitem.Id.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.Catalogue);
                        if (deleteLog != null && deleteLog.RecordNumber > 0)
                        {
                            context.DeleteLogEntryDataSummary.InsertOnSubmit(deleteLog);
                            context.SubmitChanges();
                        }
                        // Blank screen, user and branch values fall back to "", "api" and ""
                        // respectively.
                        var logProductCatalogue = accTypeListitem.LogEntryAction(LogAction.DeleteProduct,
                             !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                           accTypeListitem.ProductCatalogueLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Delete,
                           !string.IsNullOrWhiteSpace(username) ? username : "api",
                           !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "");
                        if (logProductCatalogue != null)
                        {
                            context.LogFiles.InsertOnSubmit(logProductCatalogue);
                            context.SubmitChanges();
                        }
                        // Combo allocations are matched on the same barcode; each of the four
                        // linked groups below is deleted, summarised and logged only when it has
                        // at least one row.
                        var CatPrCombitems = context.ProductComboAllocation
                            .Where(ProductComboAllocationPredicate.IsbarcodeExists(barcode)).ToList();
                        if (CatPrCombitems != null && CatPrCombitems.Count > 0)
                        {
                            context.ProductComboAllocation.DeleteAllOnSubmit<ProductComboAllocation>(CatPrCombitems);
                            context.SubmitChanges();
                            List<DeleteLogEntryDataSummary> deletelogProductCombo = new List<DeleteLogEntryDataSummary>();
                            deletelogProductCombo.AddRange(CatPrCombitems
                                .Select(xcombitem => new DeleteLogEntryDataSummary
                                {
                                    Code = 0,
                                    RecordNumber = xcombitem.ComboCode,
                                    DeletedObjectName = (GlobalEnumerationSettings.DeleteTableLogAction.ProductComboAllocation).LogEntryTableName(),
                                    ActionDate = DateTime.Now,
                                    ActionDateUTC = DateTime.UtcNow
                                }));
                            // One summary per deleted combo allocation, inserted in a single batch
                            // when the list is non-empty.
                            var comboitemdellog = CatPrCombitems.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductComboAllocation);
                            if (comboitemdellog != null && comboitemdellog.Count > 0)
                            {
                                context.DeleteLogEntryDataSummary.InsertAllOnSubmit(comboitemdellog);
                                context.SubmitChanges();
                            }
                            // The activity entries are converted to LogFile rows with
                            // LogFileListByUserActivityList before insertion; an empty conversion
                            // result skips the insert.
                            var comboLogList = CatPrCombitems
                                .ProductComboLogDetails(LogAction.DeleteProductCombo,
                                "Delete",
                                !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                !string.IsNullOrWhiteSpace(screenname) ? screenname : "");
                            if (comboLogList != null && comboLogList.Count > 0)
                            {
                                var comboLogListRec = comboLogList.LogFileListByUserActivityList();
                                if (comboLogListRec != null && comboLogListRec.Count > 0)
                                {
                                    context.LogFiles.InsertAllOnSubmit(comboLogListRec);
                                    context.SubmitChanges();
                                }
                            }
                        }

                        // Sub-allocations are found by parent barcode, so rows where this product
                        // is the parent are removed.
                        var subproducts = context.ProductPropertySubAllocation
                            .Where(ProductPropertySubAllocationPredicate.IsParentBarcodeExist(barcode)).ToList();
                        if (subproducts != null && subproducts.Count > 0)
                        {
                            context.ProductPropertySubAllocation.DeleteAllOnSubmit<ProductPropertySubAllocation>(subproducts);
                            context.SubmitChanges();

                            var deleteSubLog = subproducts.LogDeletedSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductSubAllocation);
                            // For this group the summaries are inserted whenever the result is
                            // non-null, without a count check.
                            if (deleteSubLog != null)
                            {
                                context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteSubLog);
                                context.SubmitChanges();
                            }
                            // Sub-allocation activity is recorded under the DeleteProductCombo
                            // action with the same blank-value fallbacks used for combos.
                            var subProdLogList = subproducts.ProductPropertySubAllocation(LogAction.DeleteProductCombo,
                                    "Delete",
                                    !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                    !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                    !string.IsNullOrWhiteSpace(screenname) ? screenname : "");
                            if (subProdLogList != null && subProdLogList.Count > 0)
                            {
                                var comboLogListRec = subProdLogList.LogFileListByUserActivityList();
                                if (comboLogListRec != null && comboLogListRec.Count > 0)
                                {
                                    context.LogFiles.InsertAllOnSubmit(comboLogListRec);
                                    context.SubmitChanges();
                                }
                            }
                        }
                        // Barcode allocations whose barcode equals the given one are removed next.
                        var barcodeitems = context.ProductBarcodeAllocation
                            .Where(ProductBarcodeAllocationPredicate.BarCodeIs(barcode)).ToList();


                        if (barcodeitems != null && barcodeitems.Count > 0)
                        {
                            context.ProductBarcodeAllocation.DeleteAllOnSubmit<ProductBarcodeAllocation>(barcodeitems);
                            context.SubmitChanges();
                            var productBarCodeDeleteLog = barcodeitems.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductBarcodeAllocation);
                            if (productBarCodeDeleteLog != null && productBarCodeDeleteLog.Count > 0)
                            {
                                context.DeleteLogEntryDataSummary.InsertAllOnSubmit(productBarCodeDeleteLog);
                                context.SubmitChanges();
                            }
                            // The activity list and its LogFile conversion are chained, so only
                            // the converted result is checked for null before insertion.
                            var logproductFileList = barcodeitems.ProductBarcodeLogDetails(
                                LogAction.DeleteBarcodeAllocation,
                                                           "Delete",
                                                           !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                                           !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                           !string.IsNullOrWhiteSpace(screenname) ? screenname : "")
                                                           .LogFileListByUserActivityList();
                            if (logproductFileList != null)
                            {
                                context.LogFiles.InsertAllOnSubmit(logproductFileList);
                                context.SubmitChanges();
                            }
                        }
                        // Property combo rows matching the barcode are the last group removed.
                        var productPropertyComboitems = context.ProductPropertyCombo
                            .Where(ProductPropertyComboPredicate.IsbarcodeExists(barcode)).ToList();

                        if (productPropertyComboitems != null && productPropertyComboitems.Count > 0)
                        {
                            context.ProductPropertyCombo.DeleteAllOnSubmit(productPropertyComboitems);
                            context.SubmitChanges();
                            var deleteProppertyCombolog = productPropertyComboitems.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductPropertyCombo);
                            if (deleteProppertyCombolog != null)
                            {
                                context.DeleteLogEntryDataSummary.InsertAllOnSubmit(deleteProppertyCombolog);
                                context.SubmitChanges();
                            }
                            // The list was already checked for rows just above, so this block
                            // always runs when the outer one does.
                            if (productPropertyComboitems != null && productPropertyComboitems.Count > 0)
                            {
                                List<LogFile> productPropConboLog = productPropertyComboitems
                               .ProductPropertyComboLogDetails(LogAction.DeleteProperyComboAllocation,
                                     "Delete",
                                     !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                     !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                    !string.IsNullOrWhiteSpace(screenname) ? screenname : "")
                               .LogFileListByUserActivityList();

                                if (productPropConboLog != null)
                                {
                                    context.LogFiles.InsertAllOnSubmit(productPropConboLog);
                                    context.SubmitChanges();
                                }
                            }
                        }
                        // Complete marks the transaction for commit, which happens when the using
                        // block disposes the scope on return.
                        result = true;
                        scope.Complete();
                        return result;
                    }

                }
                catch
                {
                    // Disposing without Complete rolls back every change submitted inside the
                    // scope, and the method then returns false.
                    scope.Dispose();
                }
            }
            // Reached when no catalogue row was found or when an exception was caught.
            return result;
        }


        /// <summary>
        /// True when at least one pay type matches the name predicate.
        /// </summary>
        public bool CheckForPaymentTypeName(string paymentTypename)
        {
            return ClientContext.PayType.Where(PayTypesPredicate.NameIs(paymentTypename)).Count() > 0;
        }

        /// <summary>
        /// True when any pay type satisfies CashExists for the given flag.
        /// </summary>
        public bool CheckForPayTypeCashExists(bool iscash)
        {
            return ClientContext.PayType.Where(PayTypesPredicate.CashExists(iscash)).Count() > 0;
        }

        /// <summary>
        /// Returns null when no row matches; SingleOrDefault throws if more than one row matches
        /// the id.
        /// </summary>
        public PayTypes GetPaymentTypeByRecordID(int paymentTypeCode)
        {
            return ClientContext.PayType.Where(PayTypesPredicate.IsIDExists(paymentTypeCode)).SingleOrDefault();
        }

        /// <summary>
        /// Expects at most one pay type flagged as cash; a second one makes SingleOrDefault throw.
        /// The null branch returns the same value the final line would.
        /// </summary>
        public PayTypes GetPaymentTypeCashIfExistsSingle()
        {
            var paymentType = ClientContext.PayType.Where(PayTypesPredicate.CashExists(true)).SingleOrDefault();

            if (paymentType == null)
                return null;

            return paymentType;
        }
        /// <summary>
        /// The button id is matched with the same IsIDExists predicate as a record id, so this
        /// returns the same row GetPaymentTypeByRecordID would for the same number.
        /// </summary>
        public PayTypes GetPaymentTypeByPayTypeButtonId(int paymentTypeButtonId)
        {
            return ClientContext.PayType.Where(PayTypesPredicate.IsIDExists(paymentTypeButtonId)).SingleOrDefault();

        }
        /// <summary>
        /// An empty table yields null rather than an empty list.
        /// </summary>
        public IList<PayTypes> GetPaymentTypeList()
        {
            var paymentTypes = ClientContext.PayType.ToList();
            if (paymentTypes != null && paymentTypes.Count > 0)
            {
                return paymentTypes;
            }
            return null;
        }
        /// <summary>
        /// With a date, only rows newer than it by the isModifiedDateIsGreate predicate are
        /// returned; with null, every pay type is returned.
        /// </summary>
        public IList<PayTypes> GetPaymentTypeListByModifiedDate(DateTime? modifiedDate)
        {
            var ClientDataContext = ClientContext;
            IEnumerable<PayTypes> payTypes = null;
            using (CreateNoLockTransaction())
            {
                if (modifiedDate != null)
                {
                    payTypes = ClientDataContext.PayType.Where(PayTypesPredicate.isModifiedDateIsGreate(modifiedDate.Value));
                }
                else
                {
                    payTypes = ClientDataContext.PayType;
                }
                // ToList runs the query while the no-lock transaction is still open; returning the
                // lazy sequence would run it after the using block ends.
                return payTypes.ToList();
            }
        }
        /// <summary>
        /// Same pattern as the local-date version, filtering on the UTC modification stamp with
        /// isModifieddateGreaterUTC.
        /// </summary>
        public IList<PayTypes> GetPaymentTypeListByModifiedDateUTC(DateTimeOffset? modifiedDateutc)
        {
            var ClientDataContext = ClientContext;
            IEnumerable<PayTypes> payTypes = null;
            using (CreateNoLockTransaction())
            {
                if (modifiedDateutc != null)
                {
                    payTypes = ClientDataContext.PayType.Where(PayTypesPredicate.isModifieddateGreaterUTC(modifiedDateutc.Value));

                }
                else
                {
                    payTypes = ClientDataContext.PayType;
                }
                return payTypes.ToList();
            }
        }

        /// <summary>
        /// Used for renames: true when some other pay type, one whose id differs from paytypeid,
        /// already has the name. For example, renaming id 5 to a name held by id 7 gives true. If
        /// only id 5 holds that name, it gives false.
        /// </summary>
        public bool ValidatePayTypeWithOldidandNewPayType(int paytypeid, string paymentTypeName)
        {
            var paytypelist = ClientContext.PayType.Where
                (PayTypesPredicate.IsIdNotExists(paytypeid))
                .Where(PayTypesPredicate.NameIs(paymentTypeName)).ToList();
            return (paytypelist.Count > 0);
        }

        /// <summary>
        /// Loads the stored pay type by the input's Code, copies the editable fields onto it and
        /// saves. It then writes an EditPayType log and brings user-group allocations in line with
        /// the new PaymentGroup. Returns the stored entity, or null when it is not found or saving
        /// fails.
        /// </summary>
        public PayTypes UpdatePaymentType(PayTypes paymenttypeobject)
        {
            CpContext context = ClientContext;
            PayTypes paymentType = paymenttypeobject;
            // The current UTC stamp is taken before loading, and the stored modification stamp is
            // compared against it below.
            var currenttimestamp = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(DateTimeDayOfMonthHelper.ObtainCurrentUTC());
            var updatepayType = context.PayType.Where
                (PayTypesPredicate.IsIDExists(paymentType.Code)).SingleOrDefault();
            // The group is read before the field copy overwrites it, because the old value is what
            // must be cleared when the new group is empty.
            string paymentGroup;
            if (updatepayType != null && updatepayType.Code > 0)
            {
                paymentGroup = updatepayType.PaymentGroup;
                /**************************************************
                * If Client Last Request Timestamp and Server Modified DateTimeUTC
                * The Client Request should pass else it should fail the update operation
                **************************************************/
                if (updatepayType.ModifiedDateUTC.DateTimeOffsetHelper() <= currenttimestamp.DateTimeOffsetHelper())
                {
                    // Reached only when the stored ModifiedDateUTC is not later than the stamp
                    // taken at the start. Otherwise no field is changed and the stored row is
                    // returned as it was.
                    updatepayType.BaseRate = paymentType.BaseRate;
                    updatepayType.BgColor = paymentType.BgColor;
                    updatepayType.BigSize = paymentType.BigSize;
                    updatepayType.CreditCardGroup = paymentType.CreditCardGroup;
                    updatepayType.CreditNote = paymentType.CreditNote;
                    updatepayType.Dps = paymentType.Dps;
                    updatepayType.Eftpos = paymentType.Eftpos;
                    updatepayType.IsEFTPPOSRestActive = paymentType.IsEFTPPOSRestActive;
                    updatepayType.IsRefMandatory = paymentType.IsRefMandatory;
                    // Lastupdate records local time while ModifiedDateUTC, set below, records UTC.
                    updatepayType.Lastupdate = DateTime.Now;
                    updatepayType.OnAccount = paymentType.OnAccount;
                    updatepayType.PaymentGroup = paymentType.PaymentGroup;
                    updatepayType.PaymentProviderId = paymentType.PaymentProviderId;
                    updatepayType.PayType = paymentType.PayType;
                    updatepayType.PinpadInternalPrinterEnable = paymentType.PinpadInternalPrinterEnable;
                    updatepayType.SeqNo = paymentType.SeqNo;
                    updatepayType.SurchargeActive = paymentType.SurchargeActive;
                    updatepayType.SurchargeBarcode = paymentType.SurchargeBarcode;
                    updatepayType.SurchargeRate = paymentType.SurchargeRate;
                    updatepayType.SurchargeType = paymentType.SurchargeType;
                    updatepayType.ZeroValue = paymentType.ZeroValue;
                    // A null or whitespace provider URI is stored as an empty string.
                    updatepayType.PayProviderUri = !string.IsNullOrWhiteSpace(paymentType.PayProviderUri) ? paymentType.PayProviderUri : "";

                    updatepayType.ModifiedDateUTC = DateTime.UtcNow;
                    try
                    {
                        // Any exception from this submit or the log write is caught below and
                        // turns the result into null.
                        context.SubmitChanges();

                        var logPaytype = updatepayType.LogEntryAction(LogAction.EditPayType,
                            !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                            updatepayType.PayTypeLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Update,
                            !string.IsNullOrWhiteSpace(screenname) ? username : "",
                            !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "");
                        if (logPaytype != null)
                        {
                            context.LogFiles.InsertOnSubmit(logPaytype);
                            context.SubmitChanges();
                        }

                        /*********************************************
                         * Reset PayType To User Group Data
                         * Remove Records for PayTypes Allocations to UserGroups
                         * *******************************************/
                        try
                        {
                            // If the new group is empty and the old one was not, allocations for
                            // the old group are removed. A non-empty new group only triggers
                            // creation for that group. Errors from either call are swallowed, so
                            // the update still returns the saved record.
                            bool isPaymentGroupEmptyorNull = string.IsNullOrEmpty(paymentType.PaymentGroup);
                            if (isPaymentGroupEmptyorNull)
                            {
                                if (!string.IsNullOrWhiteSpace(paymentGroup))
                                {
                                    RemovePayTypeForUserGroupByPayTypeSelection(paymentGroup);
                                }
                            }
                            if (!isPaymentGroupEmptyorNull)
                            {
                                try
                                {
                                    CreatePayTypeForUserGroupByPayTypeSelection(paymentType.PaymentGroup);
                                }
                                catch { }
                            }
                        }
                        catch { }
                        /*********************************************
                         * Reset PayType To User Group Data
                         * Remove and Set New Records for PayTypes Allocations to UserGroups
                         * *******************************************/
                        return updatepayType;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                // The timestamp check failed, so the stored row is returned without any change or
                // save.
                return updatepayType;
            }
            // No row with that Code exists, or its Code is not positive.
            return null;
        }
        /// <summary>
        /// Finds the pay type by name and deletes it. It then stores a PaymentMethod delete summary
        /// keyed on its Code and a DeletePayType log entry. Returns false when the name matches
        /// nothing or any step throws.
        /// </summary>
        public bool RemovePaytypeByPayTypeName(string paytypename)
        {
            var context = ClientContext;
            var paytypeitem = GetPaymentTypeByName(paytypename);
            if (paytypeitem != null)
            {
                try
                {
                    context.PayType.DeleteOnSubmit(paytypeitem);
                    context.SubmitChanges();
                    // The summary is keyed on the deleted row's Code, which is still readable on
                    // the detached entity after the submit.
                    var deletelog = paytypeitem.Code.LogDeleteSummary(GlobalEnumerationSettings.DeleteTableLogAction.PaymentMethod);
                    if (deletelog != null)
                    {
                        context.DeleteLogEntryDataSummary.InsertOnSubmit(deletelog);
                        context.SubmitChanges();
                    }
                    var logPaytype = paytypeitem.LogEntryAction(LogAction.DeletePayType,
                            !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                            paytypeitem.PayTypeLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Delete,
                            !string.IsNullOrWhiteSpace(screenname) ? username : "",
                            !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "");
                    if (logPaytype != null)
                    {
                        context.LogFiles.InsertOnSubmit(logPaytype);
                        context.SubmitChanges();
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

        /// <summary>
        /// Returns null when no row matches or its Code is not positive; more than one match makes
        /// SingleOrDefault throw.
        /// </summary>
        public PayTypes GetPaymentTypeByName(string paymentName)
        {
            var paytypeitem = ClientContext.PayType.Where(PayTypesPredicate.NameIs(paymentName)).SingleOrDefault();
            if (paytypeitem != null && paytypeitem.Code > 0)
            {
                return paytypeitem;
            }

            return null;
        }

        /// <summary>
        /// Builds a fresh PayTypes from the input with Code 0, inserts it and logs an AddPayType
        /// entry. It then creates user-group allocations for the input's PaymentGroup and returns
        /// the new instance.
        /// </summary>
        public PayTypes AddPaymentType(PayTypes paymenttypeentry)
        {
            CpContext context = ClientContext;

            PayTypes paymentType = paymenttypeentry;
            // Copying into a new object keeps the caller's instance out of the context. BgColor
            // always starts empty whatever the input holds, and CreatedDate and ModifiedDateUTC
            // are set here.
            PayTypes paymenttype = new PayTypes()
            {
                Code = 0,
                BgColor = string.Empty,
                CreditNote = paymentType.CreditNote,
                BigSize = paymentType.BigSize,
                Dps = paymentType.Dps,
                CreditCardGroup = paymentType.CreditCardGroup,
                Eftpos = paymentType.Eftpos,
                IsEFTPPOSRestActive = paymentType.IsEFTPPOSRestActive,
                IsRefMandatory = paymentType.IsRefMandatory,
                OnAccount = paymentType.OnAccount,
                PinpadInternalPrinterEnable = paymentType.PinpadInternalPrinterEnable,
                SeqNo = paymentType.SeqNo,
                SurchargeActive = paymentType.SurchargeActive,
                SurchargeBarcode = paymentType.SurchargeBarcode,
                ZeroValue = paymentType.ZeroValue,
                PaymentGroup = paymentType.PaymentGroup,
                PaymentProviderId = paymentType.PaymentProviderId,
                PayType = paymentType.PayType,
                SurchargeRate = paymentType.SurchargeRate,
                SurchargeType = paymentType.SurchargeType,
                BaseRate = paymentType.BaseRate,
                PayProviderUri = string.IsNullOrWhiteSpace(paymentType.PayProviderUri) ? string.Empty : paymentType.PayProviderUri,
                Lastupdate = paymentType.Lastupdate ?? DateTime.Now,
                CreatedDate = DateTime.Now,
                ModifiedDateUTC = DateTime.UtcNow
            };

            try
            {
                context.PayType.InsertOnSubmit(paymenttype);
                // The insert is submitted before the log is built, so the log is built from the
                // row as it stands after saving.
                context.SubmitChanges();

                var logPaytype = paymenttype.LogEntryAction(LogAction.AddPayType,
                    !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                    paymenttype.PayTypeLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add,
                    !string.IsNullOrWhiteSpace(screenname) ? username : "",
                    !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "");
                if (logPaytype != null)
                {
                    context.LogFiles.InsertOnSubmit(logPaytype);
                    context.SubmitChanges();
                }

                /*********************************************
                 * Add PayType To User Group Data Settings
                 * Create Records with Correct PayTypes Allocations to UserGroups
                 * *******************************************/
                var paymentGroup = paymentType.PaymentGroup;
                // The group is passed whatever its value, including null or empty, and an
                // exception here surfaces through the catch after the pay type and log are already
                // saved.
                CreatePayTypeForUserGroupByPayTypeSelection(paymentGroup);

                /*********************************************
                 * Add PayType To User Group Data Settings
                 * Create Records with Correct PayTypes Allocations to UserGroups
                 * *******************************************/
                return paymenttype;
            }
            catch (Exception exp)
            {
                // Every failure reaches the caller as an ApplicationException built from the
                // original message only.
                throw new ApplicationException(exp.Message);
            }
        }
    }
}
