/*
 * Saves branch records and several maintenance tables through the shared ClientContext. It adds or
 * updates a branch, reads and edits timesheet references, looks up product groups, removes product
 * variant combos, and adds or removes product item group allocations and a catalogue item's extra
 * group name. Every write queues changes with InsertOnSubmit or DeleteOnSubmit and saves them with
 * SubmitChanges on a CpContext, and several writes also add LogFile rows built from the class's
 * ScreenName, UserName or username and BranchCode members. The four item group and catalogue
 * methods wrap their change and its log rows in a TransactionScope, while the branch and combo
 * removal methods commit each SubmitChanges on its own. Many write methods catch exceptions and
 * return null, false or an entity with ID 0 instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Data;
using ValsaVex.Db;
using System.Transactions;
using ValsaVex.Inventory;
using ValsaVex.Sales;
using ValsaVex.LogActivities;
using System.Data.SqlClient;
using System.Data;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;
using ValsaVex.Tool.Helper;
using ValsaVex.Tool.GlobalEnumeration;
namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        /// <summary>
        /// Inserts or updates a branch record and returns the stored entity, or null when saving
        /// failed or the stored Code is not positive. A positive Code in the input selects the
        /// existing-row path, and zero or a negative Code always inserts a new row and then
        /// attaches users to it.
        /// </summary>
        public SalesRepList AddBranchInformation(SalesRepList branchinformation)
        {
            // Stays null until one of the paths assigns it; the update path reuses the loaded row,
            // so the final Code check reads the stored entity.
            SalesRepList addbranchinformation = null;
            CpContext context = ClientContext;
            var identifier = branchinformation.Code;
            // Code > 0 means the caller names an existing branch; e.g. an input with Code 0 skips
            // the lookup and is inserted by the else branch further down.
            bool flag = identifier > 0;
            // Taken once, before any query; the update path compares it with the row's stored
            // modification time.
            DateTimeOffset date = DateTimeDayOfMonthHelper.ObtainCurrentUTC();
            try
            {
                if (flag)
                {
                    // SingleOrDefault returns null when no row has this Code, which sends control
                    // to the insert below; more than one match throws, and the outer handler then
                    // makes the method return null.
                    var results = (from p in context.SalesRepLists where p.Code == branchinformation.Code select p).SingleOrDefault();
                    if (results != null)
                    {
                        addbranchinformation = results;
                        // Incoming values are copied only when this start-of-call time is later
                        // than the row's stored ModifiedDateUTC after conversion by
                        // DateTimeOffsetHelper. When the comparison fails, the field copy is
                        // skipped, but the modification stamps below are still refreshed and
                        // saved.
                        if(date > DateTimeDayOfMonthHelper.DateTimeOffsetHelper(results.ModifiedDateUTC) )
                        {
                            results.Name = branchinformation.Name;
                            results.Address = branchinformation.Address;
                            results.Discontinued = branchinformation.Discontinued;
                            results.CreateDate = branchinformation.CreateDate;
                            results.Email = branchinformation.Email;
                            results.Fax = branchinformation.Fax;
                            results.Suburb = branchinformation.Suburb;
                            results.SaleScrDispSalesRepInd = branchinformation.SaleScrDispSalesRepInd;
                            results.DisplayOnInvoice1 = branchinformation.DisplayOnInvoice1;
                            results.DisplayOnInvoice2 = branchinformation.DisplayOnInvoice2;
                            results.DisplayOnInvoice3 = branchinformation.DisplayOnInvoice3;
                            results.Latitude = branchinformation.Latitude;
                            results.Longitude = branchinformation.Longitude;
                            results.SaleScrDispSalesRepInd =  branchinformation.SaleScrDispSalesRepInd;
                            results.SalesTax = branchinformation.SalesTax;
                            results.TouchScreenModeInd = branchinformation.TouchScreenModeInd;
                            results.DpsEnabled = branchinformation.DpsEnabled;
                            results.SalesTax = branchinformation.SalesTax;
                            // A null BranchProfileId is stored as 0, so this method never writes
                            // null to that column.
                            results.BranchProfileId = branchinformation.BranchProfileId.HasValue ? branchinformation.BranchProfileId : 0;
                            results.DealerCode = branchinformation.DealerCode;
                            results.SkinTextColour = branchinformation.SkinTextColour;
                            results.SkinBGColour = branchinformation.SkinBGColour;
                            results.EpayPassword = branchinformation.EpayPassword;
                            results.EpayUsername = branchinformation.EpayUsername;
                            results.EpayTerminalId = branchinformation.EpayTerminalId;
                            results.Contact = branchinformation.Contact;
                            results.DtFmt = branchinformation.DtFmt;
                            results.IsSpeedButtonImageEnabled = branchinformation.IsSpeedButtonImageEnabled;
                            results.XeroGroupName = branchinformation.XeroGroupName;
                            results.TmDif = branchinformation.TmDif;
                            results.XeroEmployeeID = branchinformation.XeroEmployeeID;
                            results.SmsUser = branchinformation.SmsUser;
                            results.SmsPassword = branchinformation.SmsPassword;
                            results.PrintType = branchinformation.PrintType;
                            results.Mobile = branchinformation.Mobile;
                            results.HPhone = branchinformation.HPhone;
                            results.Discontinued = branchinformation.Discontinued;
                            results.TillCount = branchinformation.TillCount;
                            results.TillPrefix = branchinformation.TillPrefix;
                        }

                        // Runs whether or not fields were copied, so each successful call moves
                        // this row's modification time forward.
                        results.ModifiedDate = DateTime.Now;
                        results.ModifiedDateUTC = (DateTimeOffset)DateTime.UtcNow;
                        context.SubmitChanges();
                    }
                    else
                    {
                        // Reached when a positive Code was given but no row has it. The new row
                        // does not take the requested Code, and unlike the zero-Code path it sets
                        // no TillCount, TillPrefix or SalesTax and does not call
                        // AddUsersToTheBranchAdded. Blank text becomes "" and other text is
                        // trimmed, e.g. "  Main St  " becomes "Main St"; a blank DtFmt becomes
                        // "dd/mm/yyyy".
                        addbranchinformation = new SalesRepList
                        {
                            Name = string.IsNullOrWhiteSpace(branchinformation.Name) ? "" : branchinformation.Name.Trim(),
                            PCode = string.IsNullOrWhiteSpace(branchinformation.PCode)?"": branchinformation.PCode.Trim(),
                            Address = string.IsNullOrWhiteSpace(branchinformation.Address)?"":branchinformation.Address.Trim(),
                            Contact = string.IsNullOrWhiteSpace(branchinformation.Contact)?"":branchinformation.Contact.Trim(),
                            DealerCode = string.IsNullOrWhiteSpace(branchinformation.DealerCode)?"":branchinformation.DealerCode.Trim(),
                            Discontinued = branchinformation.Discontinued,
                            DtFmt = string.IsNullOrWhiteSpace(branchinformation.DtFmt)? "dd/mm/yyyy" : branchinformation.DtFmt.Trim(),
                            Email = string.IsNullOrWhiteSpace(branchinformation.Email)?"" : branchinformation.Email.Trim(),
                            HPhone = string.IsNullOrWhiteSpace(branchinformation.HPhone)?"":branchinformation.HPhone.Trim(),
                            Fax = string.IsNullOrWhiteSpace(branchinformation.Fax)?"":branchinformation.Fax,
                            Mobile = string.IsNullOrWhiteSpace(branchinformation.Mobile)?"":branchinformation.Mobile.Trim(),
                            Suburb = string.IsNullOrWhiteSpace(branchinformation.Suburb)? "" : branchinformation.Suburb.Trim(),
                            BranchProfileId = branchinformation.BranchProfileId.HasValue ? branchinformation.BranchProfileId : 0,
                            BranchProfile = branchinformation.BranchProfile,
                            DisplayOnInvoice1 = branchinformation.DisplayOnInvoice1,
                            DisplayOnInvoice2 = branchinformation.DisplayOnInvoice2,
                            DisplayOnInvoice3 = branchinformation.DisplayOnInvoice3,
                            TmDif = branchinformation.TmDif,
                            SkinTextColour = branchinformation.SkinTextColour,
                            SkinBGColour = branchinformation.SkinBGColour,
                            EpayPassword = branchinformation.EpayPassword,
                            EpayUsername = branchinformation.EpayUsername,
                            EpayTerminalId = branchinformation.EpayTerminalId,
                            IsSpeedButtonImageEnabled = branchinformation.IsSpeedButtonImageEnabled,
                            XeroGroupName = branchinformation.XeroGroupName,
                            XeroEmployeeID = branchinformation.XeroEmployeeID,
                            SmsUser = branchinformation.SmsUser,
                            SmsPassword = branchinformation.SmsPassword,
                            PrintType = branchinformation.PrintType,
                            Latitude = branchinformation.Latitude,
                            Longitude = branchinformation.Longitude,
                            SaleScrDispSalesRepInd = branchinformation.SaleScrDispSalesRepInd,
                            CreateDate = DateTime.Now,
                            ModifiedDate = DateTime.Now,
                            ModifiedDateUTC = DateTimeOffset.UtcNow
                        };
                        // The insert is only queued here; SubmitChanges writes it, and the final
                        // return then checks the entity's Code.
                        context.SalesRepLists.InsertOnSubmit(addbranchinformation);
                        context.SubmitChanges();
                    }
                }
                else
                {

                    // Uses the same defaults as the insert above: null or whitespace-only text
                    // becomes an empty string, other text is trimmed, and DtFmt falls back to
                    // "dd/mm/yyyy". This path also carries TillCount, SalesTax and TillPrefix,
                    // with a blank TillPrefix stored as string.Empty.
                    addbranchinformation = new SalesRepList{
                                    Name = string.IsNullOrWhiteSpace(branchinformation.Name)? "": branchinformation.Name.Trim(),
                                    PCode = string.IsNullOrWhiteSpace(branchinformation.PCode)? "": branchinformation.PCode.Trim(),
                                    Address = string.IsNullOrWhiteSpace(branchinformation.Address)? "" : branchinformation.Address.Trim(),
                                    Contact = string.IsNullOrWhiteSpace(branchinformation.Contact)? "" : branchinformation.Contact.Trim(),
                                    DealerCode = string.IsNullOrWhiteSpace(branchinformation.DealerCode)? "" : branchinformation.DealerCode.Trim(),
                                    Discontinued = branchinformation.Discontinued,
                                    DtFmt = string.IsNullOrWhiteSpace(branchinformation.DtFmt)? "dd/mm/yyyy" : branchinformation.DtFmt.Trim(),
                                    Email = string.IsNullOrWhiteSpace(branchinformation.Email)? "" : branchinformation.Email.Trim(),
                                    HPhone = string.IsNullOrWhiteSpace(branchinformation.HPhone)? "" : branchinformation.HPhone.Trim(),
                                    Fax = string.IsNullOrWhiteSpace(branchinformation.Fax)? "" : branchinformation.Fax,
                                    Mobile = string.IsNullOrWhiteSpace(branchinformation.Mobile)? "" : branchinformation.Mobile.Trim(),
                                    Suburb = string.IsNullOrWhiteSpace(branchinformation.Suburb)? "" : branchinformation.Suburb.Trim(),
                                    BranchProfileId = branchinformation.BranchProfileId.HasValue ? branchinformation.BranchProfileId : 0 ,
                                    BranchProfile = branchinformation.BranchProfile,
                                    DisplayOnInvoice1 = branchinformation.DisplayOnInvoice1,
                                    DisplayOnInvoice2 = branchinformation.DisplayOnInvoice2,
                                    DisplayOnInvoice3 = branchinformation.DisplayOnInvoice3,
                                    TmDif = branchinformation.TmDif,
                                    SkinTextColour = branchinformation.SkinTextColour,
                                    SkinBGColour = branchinformation.SkinBGColour,
                                    EpayPassword = branchinformation.EpayPassword,
                                    EpayUsername = branchinformation.EpayUsername,
                                    EpayTerminalId = branchinformation.EpayTerminalId,
                                    IsSpeedButtonImageEnabled = branchinformation.IsSpeedButtonImageEnabled,
                                    XeroGroupName = branchinformation.XeroGroupName,
                                    XeroEmployeeID = branchinformation.XeroEmployeeID,
                                    SmsUser = branchinformation.SmsUser,
                                    SmsPassword = branchinformation.SmsPassword,
                                    PrintType = branchinformation.PrintType,
                                    Latitude = branchinformation.Latitude,
                                    Longitude = branchinformation.Longitude,
                                    SaleScrDispSalesRepInd = branchinformation.SaleScrDispSalesRepInd,
                                    TillCount = branchinformation.TillCount,
                                    TillPrefix = string.IsNullOrWhiteSpace(branchinformation.TillPrefix)? string.Empty : branchinformation.TillPrefix,
                                    ModifiedDate = DateTime.Now,
                                    CreateDate = DateTime.Now,
                                    SalesTax = branchinformation.SalesTax,
                                    ModifiedDateUTC = DateTimeOffset.UtcNow
                            };
                    context.SalesRepLists.InsertOnSubmit(addbranchinformation);
                    // The branch is committed here, before users are attached, so a failure while
                    // attaching users cannot undo the branch.
                    context.SubmitChanges();

                    // Any exception from attaching users is swallowed, so the saved branch is
                    // still returned even when no users were added to it.
                    try
                    {
                        AddUsersToTheBranchAdded(addbranchinformation);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup or from a SubmitChanges call ends here, and the
                // caller receives null instead of the exception.
                return null;
            }
            // A positive Code means the row is stored; e.g. an inserted row whose Code is still 0
            // after the save yields null.
            return addbranchinformation.Code > 0 ? addbranchinformation : null;
        }
        /// <summary>
        /// Returns every timesheet reference, active or not, as a materialised list.
        /// </summary>
        public IList<TimeSheetReferences> GetListOfTimesheetreference()
        {
            return ClientContext.TimeSheetReferences.ToList();
        }
        public IList<TimeSheetReferences> GetActivereferenceList()
        {
            // Keeps only rows whose Active flag equals true.
            return ClientContext.TimeSheetReferences.Where(u => u.Active == true).ToList();
        }
        public TimeSheetReferences getTimesheetReferenceById(int timesheetreferenceid)
        {
            // Returns null when no reference has this ID; SingleOrDefault throws when more than
            // one does.
            return ClientContext.TimeSheetReferences.Where(i => i.ID == timesheetreferenceid).SingleOrDefault();
        }
        public RefProductGroup GetProductGroupByRecordId(int recordid)
        {
            // Matches on GroupId, returning null when no row matches and throwing when several
            // rows share the id.
            return ClientContext.RefProductGroups.SingleOrDefault(o => o.GroupId == recordid);
        }
        public RefProductGroup GetProductGroupByGroupName(string productgroupname, int productgroupid, string mastercategoryname)
        {
            // Both text comparisons lower-case both sides, so "Drinks" matches "DRINKS", while the
            // group id must match exactly. The first row of the result list is returned, or null
            // when nothing matched.
            var productgroup = ClientContext.RefProductGroups.Where(t => t.ProdGroup.ToLower() == productgroupname.ToLower() && t.GroupId == productgroupid).Where(i => i.Cat0.ToLower() == mastercategoryname.ToLower()).ToList();

            if (productgroup != null && productgroup.Count > 0)
                return productgroup[0];
            return null;
        }
        public RefProductGroup GetProductGroupByGroupName(string productgroupname, int productgroupid)
        {
            // Same case-insensitive lookup as the overload above, without the master category
            // filter.
            var productgroup = ClientContext.RefProductGroups.Where(t => t.ProdGroup.ToLower() == productgroupname.ToLower() && t.GroupId == productgroupid).ToList();
            if (productgroup != null && productgroup.Count > 0)
                return productgroup[0];
            return null;
        }

        /// <summary>
        /// Returns how many product groups pass both predicates built from the category and group
        /// arguments; 0 means no match, so a positive count signals the group is present.
        /// </summary>
        public int IsProductGroupAvailable(string productgroup, string catetoryzero)
        {
            return ClientContext.RefProductGroups.Where(RefProductGroupPredicate.IsCatZeroExists(catetoryzero)).Where(RefProductGroupPredicate.IsGroupExists(productgroup)).Count();
        }
        /// <summary>
        /// Inserts the entry only when its ID is 0, i.e. when it is new. On success the same
        /// instance is returned after SubmitChanges; when the ID was already set or the insert
        /// threw, a fresh entity with ID 0 comes back, so callers test ID == 0 for failure.
        /// </summary>
        public TimeSheetReferences AddTimesheetreferenceentry(TimeSheetReferences entrytoadd)
        {
            CpContext context = ClientContext;
            if (entrytoadd.ID == 0)
            {
                try
                {
                    context.TimeSheetReferences.InsertOnSubmit(entrytoadd);
                    context.SubmitChanges();
                    return entrytoadd;
                }
                catch
                { }
            }

            // Shared failure result for both a nonzero incoming ID and a failed insert.
            return new TimeSheetReferences
            {
                ID = 0
            };
        }

        /// <summary>
        /// Loads the stored reference by ID and overwrites only Name, Description and Active from
        /// the argument; other columns keep their stored values. Single throws when no row or
        /// several rows have the ID, and nothing here catches that or a failed save.
        /// </summary>
        public TimeSheetReferences UpdateTimesheetReferenceEntry(TimeSheetReferences entrytoupdate)
        {
            CpContext context = ClientContext;
            TimeSheetReferences updatetimesheet = context.TimeSheetReferences.Where(i => i.ID == entrytoupdate.ID).Single();
            // Both branches return the loaded entity; the save happens only when its ID is
            // positive.
            if (updatetimesheet.ID > 0 && updatetimesheet.ID > 0)
            {
                updatetimesheet.Name = entrytoupdate.Name;
                updatetimesheet.Description = entrytoupdate.Description;
                updatetimesheet.Active = entrytoupdate.Active;
                context.SubmitChanges();
                return updatetimesheet;
            }
            return updatetimesheet;
        }

        /// <summary>
        /// Single throws when no reference has this ID. The deleted entity is returned so the
        /// caller can still read its values after the row is gone.
        /// </summary>
        public TimeSheetReferences DeleteTimesheetReferenceById(int idvalue)
        {
            CpContext context = ClientContext;
            TimeSheetReferences timesheetreferencelst = context.TimeSheetReferences.Where(k => k.ID == idvalue).Single();
            // An ID of 0 or below skips the delete, but the loaded entity is still returned.
            if (timesheetreferencelst.ID > 0)
            {
                context.TimeSheetReferences.DeleteOnSubmit(timesheetreferencelst);
                context.SubmitChanges();
            }
            return timesheetreferencelst;
        }

        /// <summary>
        /// True when at least one combo row passes both the combo id predicate and the barcode
        /// predicate, false otherwise.
        /// </summary>
        public bool ProductVariantComboBarcodeValidation(int comboid, string barcode)
        {
            List<ProductPropertyCombo> result = ClientContext.ProductPropertyCombo.Where(ProductPropertyComboPredicate.isPropertyCodeExists(comboid)).Where(ProductPropertyComboPredicate.IsComboBarCodeExists(barcode)).ToList();
            if (result != null && result.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes matching combo property rows first and then matching combo allocation rows,
        /// writing a delete summary and per-row LogFile entries after each stage. No transaction
        /// spans the steps, so each SubmitChanges commits on its own: if the allocation stage
        /// fails, false is returned while the property rows stay deleted. True is returned even
        /// when neither stage found a row.
        /// </summary>
        public bool ProductVariantComboRemoveByComboIdAndComboBarCode(int comboid, string comboproductbarcode)
        {
            CpContext context = ClientContext;
            // Replaces the shared logdatamanager field with a fresh LogDataManager on every call.
            logdatamanager = new LogDataManager();
            try
            {
                List<ProductPropertyCombo> prdct = context.ProductPropertyCombo.Where(ProductPropertyComboPredicate.isPropertyCodeExists(comboid)).Where(ProductPropertyComboPredicate.IsComboBarCodeExists(comboproductbarcode)).ToList();
                if (prdct != null && prdct.Count > 0)
                {
                    // The delete is saved before any logging, so the summary and log rows describe
                    // rows already removed.
                    context.ProductPropertyCombo.DeleteAllOnSubmit(prdct);
                    context.SubmitChanges();
                    logdatamanager.LogDeleteSummary(prdct, GlobalEnumerationSettings.DeleteTableLogAction.ProductPropertyCombo);

                    // The user name falls back to "Api" when the username member is blank, and log
                    // rows are queued only when the helper returns a list.
                    List<LogFile> loglist = LogActivityExtension.LogFileListByUserActivityList(LogActivityExtension.ProductPropertyComboLogDetails(prdct, LogAction.DeleteProperyComboAllocation, "Delete", !string.IsNullOrWhiteSpace(username) ? username : "Api", "", ""));
                    if (loglist != null)
                    {
                        context.LogFiles.InsertAllOnSubmit(loglist);
                        context.SubmitChanges();
                    }
                }
                // Selected by the same combo id and barcode through the allocation predicates,
                // whether or not the first stage found anything.
                List<ProductComboAllocation> prdctcombolst = context.ProductComboAllocation.Where(ProductComboAllocationPredicate.isComboParentCode(comboid)).Where(ProductComboAllocationPredicate.isComboProductBarCodeExists(comboproductbarcode)).ToList();
                if (prdctcombolst != null && prdctcombolst.Count > 0)
                {
                    context.ProductComboAllocation.DeleteAllOnSubmit(prdctcombolst);
                    context.SubmitChanges();
                    logdatamanager.LogDeleteSummary(prdctcombolst, GlobalEnumerationSettings.DeleteTableLogAction.ProductComboAllocation);
                    List<LogFile> loglist = LogActivityExtension.LogFileListByUserActivityList(LogActivityExtension.ProductComboLogDetails(prdctcombolst, LogAction.DeleteProductCombo, "Delete", !string.IsNullOrWhiteSpace(username) ? username : "Api", "", ""));
                    if (loglist != null)
                    {
                        context.LogFiles.InsertAllOnSubmit(loglist);
                        context.SubmitChanges();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from a query, a save or a log helper becomes false; stages already
                // committed are not undone.
                return false;
            }
        }
        /// <summary>
        /// Inserts the allocation and its log entry inside one transaction scope. Returns the
        /// entity when its Code is positive after the save, otherwise null. Null also comes back
        /// when an exception aborts the scope, and then neither row is kept.
        /// </summary>
        public ProductItemGroupInclude AddProductItemGroupItems(ProductItemGroupInclude productitemgroupitem)
        {
            CpContext context = ClientContext;
            ProductItemGroupInclude addincludeentry = productitemgroupitem;

            // SubmitChanges enlists in this ambient scope. The insert and its log row therefore
            // commit together only if the scope is completed. The scope is completed in the try
            // just before the return, and the using block then disposes it.
            using (TransactionScope trans = new TransactionScope())
            {
                try
                {

                    context.ProductItemGroupInclude.InsertOnSubmit(addincludeentry);
                    context.SubmitChanges();
                    // Blank ScreenName, UserName and BranchCode are passed as empty strings, so
                    // the log entry always gets non-null context text.
                    LogFile logentry = LogActivityExtension.LogEntryAction(LogAction.AddproductItemGroupItemsAllocation, !string.IsNullOrWhiteSpace(ScreenName) ? ScreenName : "", LogActivityExtension.ProductItemGroupallocationLogdetails(addincludeentry), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(UserName) ? UserName : "", !string.IsNullOrWhiteSpace(BranchCode) ? BranchCode : "", "");
                    if (logentry != null)
                    {
                        context.LogFiles.InsertOnSubmit(logentry);
                        context.SubmitChanges();
                    }
                    trans.Complete();
                    // The scope is already completed before this check, so a Code of 0 yields null
                    // while the insert and log still commit when the using block ends.
                    return addincludeentry.Code > 0 ? addincludeentry : null;
                }
                catch (Exception ex)
                {
                    // Disposing without Complete rolls back every write made in the scope; control
                    // then falls through to the null return.
                    trans.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes the allocation that has the argument's Code and records an action log and a
        /// delete summary in the same transaction. Returns true only when the row existed and every
        /// write succeeded; a missing row or any exception returns false and commits nothing.
        /// </summary>
        public bool RemoveProductItemGroupItems(ProductItemGroupInclude productitemgroupincludeentry)
        {
            CpContext context = ClientContext;
            ProductItemGroupInclude deleteinclude = productitemgroupincludeentry;
            using (TransactionScope trans = new TransactionScope())
            {
                try
                {
                    // Only the argument's Code is used; its other values are ignored and the
                    // stored row is loaded afresh.
                    var deleteproductitemgroupinclude = context.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.IsCodeExists(deleteinclude.Code)).SingleOrDefault();

                    if (deleteproductitemgroupinclude != null && deleteproductitemgroupinclude.Code > 0)
                    {
                        context.ProductItemGroupInclude.DeleteOnSubmit(deleteproductitemgroupinclude);
                        context.SubmitChanges();
                        LogFile logentry = LogActivityExtension.LogEntryAction(LogAction.DeleteproductItemGroupItemsAllocation, !string.IsNullOrWhiteSpace(ScreenName) ? ScreenName : "", LogActivityExtension.ProductItemGroupallocationLogdetails(deleteproductitemgroupinclude), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(UserName) ? UserName : "", !string.IsNullOrWhiteSpace(BranchCode) ? BranchCode : "", "");
                        if (logentry != null)
                        {
                            context.LogFiles.InsertOnSubmit(logentry);
                            context.SubmitChanges();
                        }
                        // The summary row is saved only when the helper gives a positive
                        // RecordNumber; otherwise the delete and action log still commit without
                        // it.
                        DeleteLogEntryDataSummary tablesummarylog = LogActivityExtension.LogDeleteSummary(deleteproductitemgroupinclude.Code, GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroupItemAllocation);
                        if (tablesummarylog != null && tablesummarylog.RecordNumber > 0)
                        {
                            context.DeleteLogEntryDataSummary.InsertOnSubmit(tablesummarylog);
                            context.SubmitChanges();
                        }

                        trans.Complete();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // Rolls back the delete and any log rows queued before the failure.
                    trans.Dispose();
                }
            }
            return false;
        }
        /// <summary>
        /// Stamps ModifiedDateUTC with the current UTC time, then inserts the entity inside a
        /// transaction scope. Unlike AddProductItemGroupItems, it writes no log entry and returns
        /// the entity without checking its Code; null comes back only when the insert throws.
        /// </summary>
        public ProductItemGroupInclude AddProductItemGroupAllocationEntry(ProductItemGroupInclude productItemgroupitementry)
        {
            CpContext context = ClientContext;
            ProductItemGroupInclude addproductincludeitemgroup = productItemgroupitementry;
            using (TransactionScope trans = new TransactionScope())
            {
                try
                {
                    addproductincludeitemgroup.ModifiedDateUTC = (DateTimeOffset)DateTime.UtcNow;
                    context.ProductItemGroupInclude.InsertOnSubmit(addproductincludeitemgroup);
                    context.SubmitChanges();
                    trans.Complete();
                    return addproductincludeitemgroup;
                }
                catch (Exception ex)
                {
                    trans.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Sets or clears the extra group name of the catalogue item with the given barcode and
        /// writes an edit log entry, both in one transaction. Both arguments are trimmed before the
        /// scope opens, so a null argument throws to the caller instead of producing null.
        /// </summary>
        public AccTypeList UpdateProductCatalogueWithExtraGroupNameByBarcode(string groupName, string cataloguebarcode)
        {
            string groupname = groupName.Trim();
            string cataloguebcode = cataloguebarcode.Trim();
            CpContext context = ClientContext;
            using (TransactionScope trans = new TransactionScope())
            {
                try
                {
                    // SingleOrDefault gives null when no item has the barcode, and throws, ending
                    // in a null return, when several do.
                    AccTypeList updtgroup = context.AccTypeLists.Where(AccTypeListPredicate.IsBarcodeExist(cataloguebcode)).SingleOrDefault();
                    if (updtgroup != null && updtgroup.Id > 0)
                    {
                        // An empty trimmed name clears the column: "   " becomes "" and is stored
                        // as null, while "  Summer  " is stored as "Summer".
                        updtgroup.ExtraGroupName = string.IsNullOrEmpty(groupname) ? null : groupname;
                        updtgroup.LastModified = DateTime.Now;
                        updtgroup.ModifiedDateUTC = (DateTimeOffset)DateTime.UtcNow;
                        context.SubmitChanges();

                    }
                    // Runs even when no item matched; updtgroup is then null when passed to the
                    // log helper, and null is also what the method returns.
                    LogFile logentry = LogActivityExtension.LogEntryAction(LogAction.EditProduct, !string.IsNullOrWhiteSpace(ScreenName) ? ScreenName : "", LogActivityExtension.ProductCatalogueLogDetails(updtgroup), GlobalEnumerationSettings.GlobalReasonType.Edit, !string.IsNullOrWhiteSpace(UserName) ? UserName : "", !string.IsNullOrWhiteSpace(BranchCode) ? BranchCode : "", "");
                    if (logentry != null)
                    {
                        context.LogFiles.InsertOnSubmit(logentry);
                        context.SubmitChanges();
                    }
                    trans.Complete();
                    return updtgroup;
                }
                catch (Exception ex)
                {
                    trans.Dispose();
                }

            }
            // Reached only after an exception, once the edit and its log entry have been rolled
            // back.
            return null;
        }

    }
}
