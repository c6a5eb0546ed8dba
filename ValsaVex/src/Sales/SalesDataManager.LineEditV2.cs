/*
 * Saves an edit of one sale line together with its sale header, customer, resource category, combo
 * and sub-lines inside a single TransactionScope, so every SubmitChanges in the call either
 * commits together or is rolled back. The one method runs top-down: it updates or creates the
 * customer, resolves the resource category, updates the sale control row for the invoice, then
 * updates the first sale detail line, rebuilds its combo and adds, updates and deletes its
 * sub-lines. Customer, sale control and line writes are each guarded by comparing the stored
 * ModifiedDateUTC with the moment the call started, so rows stamped later than that are left
 * unchanged. Any handled failure disposes the scope without completing it and returns an empty
 * string, and success returns the invoice number as text.
 */
using ValsaVex.Booking;
using ValsaVex.Booking.Data;
using ValsaVex.CardFile.Data;
using ValsaVex.CardFile.Entity;
using ValsaVex.Db;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Sales.Data;
using ValsaVex.Sales.Entity;
using SaleControl = ValsaVex.Sales.Data.SaleControl;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Security.Entity;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;
using LinqKit;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Returns the invoice number as a string when the whole edit commits, or string.Empty when
        /// the customer or sale control row is missing or a guarded SubmitChanges throws; an empty
        /// result means nothing written in this call was kept. Only
        /// salesentrydetails.SaleDetails[0] is processed, so the list must hold at least one entry,
        /// and BranchCode on both the header and that line must parse as a short. An exception
        /// outside the try blocks, such as from those parse calls, leaves the method through the
        /// using block, which disposes the scope and discards the work.
        /// </summary>
        public string EditOnlySalesSingleLineItemV2(SalesControlEntity salesentrydetails)
        {
            // All queries and writes below share this one context, so tracked changes from every
            // stage go out through its SubmitChanges calls.
            CpContext db_Context = ClientContext;
            

            int InvoiceNumber = salesentrydetails.Invoice;

            SalesResourceEntity ResourceTable = salesentrydetails.SalesResourceInformation;

            string ResCategoryName = string.Empty;

            int ResCategoryId = 0;

            SaleControl result_outobj;

            SaleDetails result_outobjdetails;

            int CustomerCode = 0;

            // With no customer on the request the customer stage is skipped and CustomerCode stays
            // 0.
            bool IsValidCustomer = salesentrydetails.Customer != null;

            Customers Customerrow;

            // Captured once before any write and used as the cut-off for the concurrency checks
            // below: a stored row is overwritten only if its ModifiedDateUTC is earlier than this
            // value. Both sides go through DateTimeOffsetHelper so they are compared in the same
            // form.
            DateTimeOffset ModifiedDateUTC = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(DateTimeDayOfMonthHelper.ObtainCurrentUTC());

            // Every SubmitChanges below runs inside this ambient transaction; each early return
            // disposes it without Complete, which rolls back all changes already submitted,
            // including a newly inserted customer.
            using (TransactionScope scope = new TransactionScope())
            {
                if (IsValidCustomer)
                {
                    CustomerEntity CustomerInformation = salesentrydetails.Customer;

                    // A positive Code means an existing customer to update; zero or less means a
                    // new customer to insert.
                    if (CustomerInformation.Code > 0)
                    {
                        Customers customer_data_old = db_Context.Customers.Where(CustomersPredicate.IdIs(CustomerInformation.Code)).SingleOrDefault();

                        // An unknown customer code aborts the whole edit rather than creating a
                        // replacement record.
                        if (customer_data_old == null)
                        {
                            scope.Dispose();

                            return string.Empty;
                        }

                        CustomerCode = CustomerInformation.Code;

                        // Example: a stored stamp of 10:00:05 with a call start of 10:00:03 leaves
                        // the customer untouched, yet CustomerCode is already set, so the sale
                        // still links to that customer.
                        if (DateTimeDayOfMonthHelper.DateTimeOffsetHelper(customer_data_old.ModifiedDateUTC) < DateTimeDayOfMonthHelper.DateTimeOffsetHelper(ModifiedDateUTC))
                        {

                            customer_data_old.Name = CustomerInformation.FirstName;
                            customer_data_old.Surname = CustomerInformation.LastName;
                            customer_data_old.Add = CustomerInformation.Add;
                            customer_data_old.Add1 = CustomerInformation.Add1;
                            customer_data_old.Add2 = CustomerInformation.Add2;
                            customer_data_old.PCode = CustomerInformation.PCode;
                            customer_data_old.Sub = CustomerInformation.Suburb;
                            customer_data_old.State = CustomerInformation.State;
                            customer_data_old.Country = CustomerInformation.Country;
                            customer_data_old.CoEmail = CustomerInformation.CoEmail;
                            customer_data_old.CoName = CustomerInformation.CoName;
                            customer_data_old.Notes = CustomerInformation.Notes;
                            customer_data_old.CustMob = CustomerInformation.CustMob;
                            customer_data_old.TradingAs = CustomerInformation.TradingAs;
                            // Saving through this path always clears the account and inactive
                            // flags, whatever they held before.
                            customer_data_old.OnAccount = false;
                            customer_data_old.Inactive = false;

                            customer_data_old.ModifiedDate = DateTime.Now;

                            customer_data_old.ModifiedDateUTC = (DateTimeOffset)DateTime.UtcNow;

                            try
                            {
                                db_Context.SubmitChanges();
                            }
                            catch (Exception inner_ex)
                            {
                                // This is the first write of the call, so disposing here only
                                // discards the failed customer update.
                                scope.Dispose();

                                return string.Empty;

                            }
                        }


                    }
                    else
                    {
                        // New customers get ModifiedDate null but a UTC stamp, so a later edit
                        // through the check above compares against the creation time.
                        Customers customer_data_new = new Customers()
                        {
                            Name = CustomerInformation.FirstName,
                            Surname = CustomerInformation.LastName,
                            Add = CustomerInformation.Add,
                            Add1 = CustomerInformation.Add1,
                            Add2 = CustomerInformation.Add2,
                            PCode = CustomerInformation.PCode,
                            Sub = CustomerInformation.Suburb,
                            State = CustomerInformation.State,
                            Country = CustomerInformation.Country,
                            CoEmail = CustomerInformation.CoEmail,
                            CoName = CustomerInformation.CoName,
                            Notes = CustomerInformation.Notes,
                            CustMob = CustomerInformation.CustMob,
                            TradingAs = CustomerInformation.TradingAs,
                            DateCreatedSecondary = DateTime.Now,
                            OnAccount = false,
                            Inactive = false,
                            DateCreated = DateTime.Now,
                            ModifiedDate = null,
                            ModifiedDateUTC = (DateTimeOffset)DateTime.UtcNow,

                        };

                        Customerrow = customer_data_new;

                        try
                        {
                            db_Context.Customers.InsertOnSubmit(Customerrow);

                            db_Context.SubmitChanges();

                            // Code is read after SubmitChanges, relying on the insert having
                            // filled in the key assigned by the database; the sale control row
                            // later stores this value as CustomerId.
                            CustomerCode = Customerrow.Code;

                        }
                        catch (Exception inner_ex)
                        {
                            scope.Dispose();

                            return string.Empty;

                        }

                    }



                }

                // Resolves the category pair stored on the sale control: a resource matching both
                // the header code and the resource name supplies its own name and category id;
                // otherwise the header alone supplies its id with an empty name. Example: header 7
                // with no resource of that name yields ResourceCategory "7" and an empty
                // ResourceType. With no resource information, or a header code of 0 or less, the
                // pair stays empty and 0, so ResourceCategory becomes "0".
                if (ResourceTable != null)
                {
                    if (ResourceTable.ResourceHeaderCode > 0)
                    {
                        // SingleOrDefault throws if more than one resource matches the header and
                        // name; that exception is not caught here and leaves through the using
                        // block, rolling the transaction back.
                        TblResource DbBookingResource = db_Context.BookingResource.Where(BookingPredicate.HeaderId(ResourceTable.ResourceHeaderCode)).Where(BookingPredicate.IsCatNameExists(ResourceTable.ResourceName)).SingleOrDefault();

                        if (DbBookingResource != null)
                        {
                            ResCategoryName = DbBookingResource.ResourceName;

                            ResCategoryId = DbBookingResource.ResourceCatID;
                        }

                        if (DbBookingResource == null)
                        {
                            // Fallback when no resource matches by name: the header itself
                            // supplies the category id.
                            TblResourceHeader ResourceHeader = db_Context.BookingHeader.Where(BookingPredicate.IsHeaderExistById(ResourceTable.ResourceHeaderCode)).SingleOrDefault();

                            if (ResourceHeader != null)
                            {
                                ResCategoryName = string.Empty;

                                ResCategoryId = ResourceHeader.ResoruceHeaderID;
                            }
                        }
                    }

                }


                // The sale control row is looked up by the invoice number in text form; a missing
                // row aborts the edit and undoes any customer insert or update made above.
                result_outobj = db_Context.SaleControls.Where(SaleControlPredicate.InvoiceNumberIs(InvoiceNumber.ToString())).SingleOrDefault();

                if (result_outobj == null)
                {
                    scope.Dispose();

                    return string.Empty;
                }

                // This check uses <=, so a row stamped exactly at the call-start time is still
                // overwritten, unlike the strict < used for the customer and the sale line. When
                // the stored row is newer the header fields are skipped, but the line edit below
                // still runs.
                if (DateTimeDayOfMonthHelper.DateTimeOffsetHelper(result_outobj.ModifiedDateUTC) <= DateTimeDayOfMonthHelper.DateTimeOffsetHelper(ModifiedDateUTC))
                {
                    result_outobj.LastUpdated = DateTime.Now;

                    result_outobj.ModifiedDateUTC = (DateTimeOffset)DateTime.UtcNow;

                    result_outobj.ResourceCategory = ResCategoryId.ToString();

                    result_outobj.ResourceType = ResCategoryName;

                    result_outobj.RecMasterCode = salesentrydetails.RecMasterCode;

                    result_outobj.Tillid = salesentrydetails.Tillid;

                    // CreatedBy is replaced on every edit with the current user name, or "Api"
                    // when none is set.
                    result_outobj.CreatedBy = !string.IsNullOrWhiteSpace(username) ? username : "Api";

                    result_outobj.SaleDate = salesentrydetails.SaleDate;

                    // short.Parse throws on a non-numeric or out-of-range branch code; for example
                    // "40000" overflows short.
                    result_outobj.BranchCode = short.Parse(salesentrydetails.BranchCode);

                    // Zero when the request carried no customer.
                    result_outobj.CustomerId = CustomerCode;

                    result_outobj.Invoice = salesentrydetails.Invoice;

                    result_outobj.InvoiceDeliveryDate = salesentrydetails.InvoiceDeliveryDate;

                    result_outobj.InvoiceDeliveryStatus = salesentrydetails.InvoiceDeliveryStatus;

                    result_outobj.InvStatus = salesentrydetails.InvStatus;

                    result_outobj.IsSaleExtracted = salesentrydetails.IsSaleExtracted;

                    result_outobj.NotesInv = salesentrydetails.NotesInv;

                    result_outobj.OrderNo = salesentrydetails.OrderNo;

                    result_outobj.PromoType = salesentrydetails.PromoType;

                    result_outobj.SaleInd = salesentrydetails.SaleInd;

                    result_outobj.SaleLocation = salesentrydetails.SaleLocation;

                    result_outobj.SalesRep = salesentrydetails.SalesRep;

                    result_outobj.TotalDiscountAmount = salesentrydetails.TotalDiscount;

                    result_outobj.TotalPaymentAmount = salesentrydetails.TotalPaymentAmount;

                    result_outobj.TotalSalePrice = salesentrydetails.TotalSalePrice;

                    // A missing tax total is stored as 0.00 rather than null.
                    result_outobj.TotalTaxAmount = salesentrydetails.TotalTaxAmount.HasValue ? salesentrydetails.TotalTaxAmount.Value : 0.00M;

                   try
                    {
                        db_Context.SubmitChanges();

                    }
                    catch (Exception ex)
                    {
                        // A failure here also rolls back the customer changes saved earlier in the
                        // same scope.
                        scope.Dispose();

                        return string.Empty;    
                    }
                   
                }

                // Only the first detail line is edited; any further entries in SaleDetails are
                // ignored by this method.
                SaleDetailsEntity CurrentSalesEntry = salesentrydetails.SaleDetails[0];

                // The line is found by its ItemCode alone; if no row exists, the whole line
                // section, including combo and sub-lines, is skipped and the method still commits
                // the header changes and returns the invoice number.
                result_outobjdetails = db_Context.SaleDetails.Where(SaleDetailsPredicate.IsCode(CurrentSalesEntry.ItemCode)).SingleOrDefault();

                if (result_outobjdetails != null)
                {
                    int SalesDetailEntryCode = CurrentSalesEntry.ItemCode;

                    // The same call-start cut-off decides both whether the line fields are
                    // rewritten and whether the combo is rebuilt; sub-line handling further down
                    // does not depend on it.
                    bool IsValidToSubmit = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(result_outobjdetails.ModifiedDateUTC) < DateTimeDayOfMonthHelper.DateTimeOffsetHelper(ModifiedDateUTC);

                    if (IsValidToSubmit)
                    {
                        result_outobjdetails.RecMasterCode = CurrentSalesEntry.RecMasterCode;

                        result_outobjdetails.Tillid = CurrentSalesEntry.Tillid;

                        // InvoiceNumber on the line entity is text and must parse as an int, or
                        // int.Parse throws.
                        result_outobjdetails.Invoice = int.Parse(CurrentSalesEntry.InvoiceNumber);

                        result_outobjdetails.AccBarcode = CurrentSalesEntry.Barcode;

                        result_outobjdetails.AccDesc = CurrentSalesEntry.ProductDescription;

                        result_outobjdetails.AccSale = CurrentSalesEntry.IsProductSale;

                        result_outobjdetails.Notes = CurrentSalesEntry.ItemNote;

                        // Missing dates fall back to the server's local time at the moment of the
                        // edit.
                        result_outobjdetails.ToRepDate = CurrentSalesEntry.ToSalesRep.HasValue ? CurrentSalesEntry.ToSalesRep.Value : DateTime.Now;

                        result_outobjdetails.Supplier = CurrentSalesEntry.SupplierName;

                        result_outobjdetails.SalePrice = CurrentSalesEntry.SalePrice;

                        result_outobjdetails.BranchCode = short.Parse(CurrentSalesEntry.BranchCode);

                        result_outobjdetails.SuppProdCode = CurrentSalesEntry.ProductCode;

                        result_outobjdetails.Gst = CurrentSalesEntry.Gst;

                        result_outobjdetails.PurchDate = CurrentSalesEntry.PurchaseDate.HasValue ? CurrentSalesEntry.PurchaseDate.Value : DateTime.Now;

                        result_outobjdetails.PurchPrice = CurrentSalesEntry.PurchasePrice;

                        // Tax is rounded to two decimals with halves away from zero: 1.005 becomes
                        // 1.01 and -1.005 becomes -1.01.
                        result_outobjdetails.SalesTax = decimal.Round(CurrentSalesEntry.SalesTax, 2, MidpointRounding.AwayFromZero);

                        result_outobjdetails.IsDocketPrinted = CurrentSalesEntry.IsDocketPrinted;

                        // Missing discount, measured quantity and system status are stored as zero
                        // rather than null.
                        result_outobjdetails.Discount = CurrentSalesEntry.Discount.HasValue ? CurrentSalesEntry.Discount.Value : 0.00M;

                        result_outobjdetails.MeasuredQty = CurrentSalesEntry.MeasuredQty.HasValue ? CurrentSalesEntry.MeasuredQty.Value : 0.00M;

                        result_outobjdetails.SystemStatus = CurrentSalesEntry.SystemStatus.HasValue ? CurrentSalesEntry.SystemStatus.Value : 0;

                        result_outobjdetails.StatusId = CurrentSalesEntry.ItemStatus;

                        result_outobjdetails.LastUpdated = CurrentSalesEntry.LastUpdated.HasValue ? (DateTime?)CurrentSalesEntry.LastUpdated.Value : null;

                        result_outobjdetails.LastUpdated = DateTime.UtcNow;

                    }

                    // Runs whether or not the line fields were changed; when nothing is pending
                    // this submit has nothing to write.
                    db_Context.SubmitChanges();

                    /* Combo Entry*/
                    if (IsValidToSubmit)
                    {
                        // A combo counts as supplied only when the information is present and
                        // lists at least one item.
                        bool IsValidCombo = CurrentSalesEntry.SalesComboInformation != null && CurrentSalesEntry.SalesComboInformation.ComboItemList.Count > 0;

                        // The stored combo header is matched on the line's own invoice text and
                        // item code; SingleOrDefault throws if two headers match.
                        SalesComboHeader CheckComboHeader = db_Context.SalesComboHeader.Where(o => o.InvoiceNumber == CurrentSalesEntry.InvoiceNumber).Where(o => o.SaleDetailCode == CurrentSalesEntry.ItemCode).SingleOrDefault();


                        // Replacement is delete-then-insert: the stored header and its items go
                        // first, so a line that no longer carries a combo ends up with none.
                        // Example: a stored combo with three items and no incoming combo leaves
                        // zero headers and zero items after this section.
                        if (CheckComboHeader != null && CheckComboHeader.Code > 0)
                        {
                            int comboHeaderId = CheckComboHeader.Code;
                            /* remove all children */
                            List<SaleComboItem> ExisitingComboItemsHeaders = db_Context.SaleComboItem.Where(k => k.ComboHeaderCode == comboHeaderId).Where(k => k.InvoiceNumber == CurrentSalesEntry.InvoiceNumber).ToList();

                            if (ExisitingComboItemsHeaders != null && ExisitingComboItemsHeaders.Count > 0)
                            {
                                // Items are removed and submitted before the header that they
                                // reference through ComboHeaderCode.
                                db_Context.SaleComboItem.DeleteAllOnSubmit(ExisitingComboItemsHeaders);

                                db_Context.SubmitChanges();
                            }

                            /* remove the parent*/
                            if (comboHeaderId > 0)
                            {
                                db_Context.SalesComboHeader.DeleteOnSubmit(CheckComboHeader);

                                db_Context.SubmitChanges();
                            }
                        }

                        /* Added if current pos has updated the combo information */
                        if (IsValidCombo)
                        {
                            SalesComboInformation ComboProductInformation = CurrentSalesEntry.SalesComboInformation;


                            string ParentBarCode = ComboProductInformation.ParentBarCode;
                            decimal RetailPrice = ComboProductInformation.RetailPrice;
                            int SegmantCode = ComboProductInformation.SegmentCode;
                            decimal TaxAmount = ComboProductInformation.TaxAmount;
                            string ItemBarCode = ComboProductInformation.ItemBarCode;

                            // The new header takes the control's invoice number as text, the same
                            // form the lookup above matches on.
                            SalesComboHeader ComboHeader = new SalesComboHeader()
                            {
                                SaleDetailCode = CurrentSalesEntry.ItemCode,
                                InvoiceNumber = InvoiceNumber.ToString(),
                                ItemParentBarCode = ParentBarCode,
                                RetailPrice = RetailPrice,
                                ItemBarcode = ItemBarCode,
                                SegmentCode = SegmantCode,
                                TaxAmount = TaxAmount
                            };

                            try
                            {
                                db_Context.SalesComboHeader.InsertOnSubmit(ComboHeader);

                                // The header is submitted on its own first so that its Code is
                                // available when the items are linked below.
                                db_Context.SubmitChanges();

                            }

                            catch (Exception inner_ex)
                            {
                                // Disposing without Complete rolls back every earlier write in
                                // this call, including the combo deletions just made.
                                if (scope != null)
                                {
                                    scope.Dispose();

                                    return string.Empty;
                                }
                            }

                            // Items are built with ComboHeaderCode 0 and then pointed at the new
                            // header in the next loop.
                            List<SaleComboItem> ComboLineItems = new List<SaleComboItem>();

                            foreach (var ActualItems in ComboProductInformation.ComboItemList)
                            {
                                string CategoryName = ActualItems.CategoryName;
                                string ComboShortName = ActualItems.ComboShortName;
                                int InnerSegmentCode = ActualItems.SegmentationCode;


                                ComboLineItems.Add(new SaleComboItem()
                                {
                                    ComboHeaderCode = 0,
                                    InvoiceNumber = InvoiceNumber.ToString(),
                                    SegmentCode = InnerSegmentCode,
                                    CategoryName = CategoryName,
                                    ComboShortName = ComboShortName
                                });

                            }


                            foreach (var LineItem in ComboLineItems)
                            {
                                // ComboHeader.Code is read after the header's SubmitChanges,
                                // relying on it holding the key assigned on insert.
                                LineItem.ComboHeaderCode = ComboHeader.Code;
                            }

                            try
                            {

                                db_Context.SaleComboItem.InsertAllOnSubmit(ComboLineItems);

                                db_Context.SubmitChanges();
                            }

                            catch (Exception inner_ex)
                            {
                                if (scope != null)
                                {
                                    scope.Dispose();

                                    return string.Empty;
                                }
                            }
                        }
                    }
                    /* child sales line entry */
                    if (CurrentSalesEntry.SalesSubLineList != null && CurrentSalesEntry.SalesSubLineList.Count > 0)
                    {

                        // Sub-lines are processed in three passes over the incoming list: update
                        // stored rows whose Code matches an entry, insert entries with Code 0,
                        // then delete stored rows whose entry carries the Delete status. The
                        // passes run in that order, so an entry marked Delete with a positive Code
                        // may first be updated and then removed.
                        var SalesSubLine = CurrentSalesEntry.SalesSubLineList;

                        // Only rows belonging to this invoice and this detail line are loaded, so
                        // incoming codes from other lines never match in the update pass.
                        List<SalesSubDetails> OldSalesSubLineList = db_Context.SalesSubDetails.Where(SalesSubDetailsPredicate.IsInvoiceandDetailCodeExists(InvoiceNumber, SalesDetailEntryCode)).ToList();

                        /* update section */
                        if (OldSalesSubLineList != null && OldSalesSubLineList.Count > 0)
                        {
                            try
                            {
                                List<LogFile> BulkLogFilelist = new List<LogFile>();

                                foreach (var currentdbItem in OldSalesSubLineList)
                                {
                                    // SingleOrDefault throws when the incoming list repeats a
                                    // code; the outer catch then disposes the scope and returns
                                    // empty.
                                    SalesSublineEntity SelectedItemForUpdate = SalesSubLine.Where(i => i.Code == currentdbItem.Code).SingleOrDefault();

                                    if (SelectedItemForUpdate != null && SelectedItemForUpdate.Code > 0)
                                    {
                                        // Here the comparison is against the client's LastUpdated,
                                        // not the call-start cut-off: a stored row is replaced
                                        // only when the incoming copy is newer. Example: stored
                                        // 09:00 and incoming 09:05 updates; incoming 09:00 or
                                        // earlier is skipped and not logged.
                                        if (currentdbItem.LastUpdated < SelectedItemForUpdate.LastUpdated)
                                        {
                                            currentdbItem.ProductBarcode = SelectedItemForUpdate.ProductBarcode;
                                            currentdbItem.ProductGroupName = SelectedItemForUpdate.ProductGroupName;
                                            currentdbItem.ProductItemName = SelectedItemForUpdate.ProductItemName;
                                            currentdbItem.ProductGST = SelectedItemForUpdate.ProductGST;
                                            currentdbItem.ItemType = SelectedItemForUpdate.ItemType;
                                            currentdbItem.ItemStatus = SelectedItemForUpdate.ItemStatus;
                                            currentdbItem.SalePrice = SelectedItemForUpdate.SalePrice;
                                            currentdbItem.SaleDetailCode = SelectedItemForUpdate.SaleDetailCode;
                                            currentdbItem.LastUpdated = DateTime.Now;
                                            currentdbItem.ModifiedDateUTC = (DateTimeOffset)DateTime.UtcNow;

                                            try
                                            {
                                                // Each row is submitted separately and its log entry
                                                // is queued only after that submit succeeds, so the
                                                // batch below records just the rows actually
                                                // written.
                                                db_Context.SubmitChanges();

                                                BulkLogFilelist.Add(LogActivityExtension.LogEntryAction(LogAction.SalesSubLineUpdate, GlobalEnumerationSettings.ScreenType.Sales, currentdbItem.SalesSubLineLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Edit, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", ""));
                                            }
                                            catch (Exception inner_ex)
                                            {
                                                if (scope != null)
                                                {

                                                    scope.Dispose();

                                                    return string.Empty;
                                                }
                                            }
                                        }

                                    }

                                }

                                // The queued log rows are inserted together in one submit after
                                // the loop, inside the same transaction as the updates.
                                if (BulkLogFilelist != null && BulkLogFilelist.Count > 0)
                                {
                                    try
                                    {
                                        db_Context.LogFiles.InsertAllOnSubmit(BulkLogFilelist);

                                        db_Context.SubmitChanges();
                                    }
                                    catch (Exception inner_ex)
                                    {
                                        if (scope != null)
                                        {

                                            scope.Dispose();

                                            return string.Empty;
                                        }
                                    }

                                }
                            }
                            catch (Exception inner_ex)
                            {
                                if (scope != null)
                                {
                                    scope.Dispose();

                                    return string.Empty;
                                }
                            }
                        }
                        /* end of update */

                        /* add section */
                        var NewEntryAdd = SalesSubLine.Where(i => i.Code == 0).ToList();

                        // New sub-lines are the entries with Code 0; each is attached to this
                        // invoice and detail line, keeps the client's CreatedBy, and is stamped
                        // with the server's current time.
                        if (NewEntryAdd != null && NewEntryAdd.Count > 0)
                        {
                            List<SalesSubDetails> SelectedItemSalesLineitems = new List<SalesSubDetails>();

                            try
                            {
                                SelectedItemSalesLineitems.AddRange(NewEntryAdd.Select(itnew => new SalesSubDetails()
                                {
                                    Code = 0,
                                    InvoiceNumber = InvoiceNumber,
                                    ItemStatus = itnew.ItemStatus,
                                    ItemType = itnew.ItemType,

                                    ProductBarcode = itnew.ProductBarcode,
                                    ProductGroupName = itnew.ProductGroupName,
                                    ProductGST = itnew.ProductGST,

                                    ProductItemName = itnew.ProductItemName,
                                    SaleDetailCode = SalesDetailEntryCode,
                                    SalePrice = itnew.SalePrice,
                                    CreatedBy = itnew.CreatedBy,
                                    CreatedDate = DateTime.Now,

                                    LastUpdated = DateTime.Now,
                                    ModifiedDateUTC = (DateTimeOffset)DateTime.UtcNow,
                                })

                                );

                                if (SelectedItemSalesLineitems != null && SelectedItemSalesLineitems.Count > 0)
                                {

                                    db_Context.SalesSubDetails.InsertAllOnSubmit(SelectedItemSalesLineitems);

                                    // The inserted rows are submitted before the activity log is
                                    // built from them.
                                    db_Context.SubmitChanges();

                                    /*Log Entry*/

                                    List<UserLogActivity> UserLogActivityInformationnew = SelectedItemSalesLineitems.SalesSubLineLogDetails(LogAction.SalesSubLineAdd, GlobalEnumerationSettings.GlobalReasonType.Add.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "", "");

                                    // Activity entries are built from the inserted rows and
                                    // converted into log file rows, which are written only when
                                    // the conversion yields any.
                                    if (UserLogActivityInformationnew != null && UserLogActivityInformationnew.Count > 0)
                                    {
                                        List<LogFile> reasonlogfileentryinner = UserLogActivityInformationnew.LogFileListByUserActivityList();

                                        try
                                        {
                                            if (reasonlogfileentryinner != null && reasonlogfileentryinner.Count > 0)
                                            {
                                                db_Context.LogFiles.InsertAllOnSubmit(reasonlogfileentryinner);

                                                db_Context.SubmitChanges();
                                            }
                                        }
                                        catch (Exception inner_ex)
                                        {
                                            if (scope != null)
                                            {

                                                scope.Dispose();

                                                return string.Empty;
                                            }
                                        }
                                    }
                                }

                            }
                            catch (Exception inner_ex)
                            {
                                if (scope != null)
                                {
                                    scope.Dispose();

                                    return string.Empty;
                                }
                            }
                        }

                        /* end of add section */

                        /* Item Deletion section */
                        var DeleteItemsList = SalesSubLine.Where(u => u.ItemStatus == Enum.GetName(typeof(SalesSubLineStatus), SalesSubLineStatus.Delete)).ToList();

                        // Deletion is driven by status text: an entry qualifies when its
                        // ItemStatus equals the name of SalesSubLineStatus.Delete, compared by
                        // case-sensitive string equality.
                        if (DeleteItemsList != null && DeleteItemsList.Count > 0)
                        {
                            List<int> deletedIdList = DeleteItemsList.Select(i => i.Code).ToList();

                            // The codes are checked again against stored rows of this invoice and
                            // line, so only rows of this line can be deleted; codes with no stored
                            // row are ignored.
                            List<SalesSubDetails> OldSalesSubLineListselected = db_Context.SalesSubDetails.Where(SalesSubDetailsPredicate.IsInvoiceandDetailCodeExists(InvoiceNumber, SalesDetailEntryCode)).Where(i => deletedIdList.Contains(i.Code)).ToList();

                            /* delete entry */
                            if (OldSalesSubLineListselected != null && OldSalesSubLineListselected.Count > 0)
                            {
                                try
                                {

                                    db_Context.SalesSubDetails.DeleteAllOnSubmit(OldSalesSubLineListselected);

                                    // Rows are deleted first; the activity log and the deleted-row
                                    // summary are then built from the same in-memory objects,
                                    // which still hold the removed values.
                                    db_Context.SubmitChanges();

                                    /*Log Entryaction*/
                                    List<UserLogActivity> UserLogActivityInformationold = OldSalesSubLineListselected.SalesSubLineLogDetails(LogAction.SalesSubLineDelete, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "", "");

                                    if (UserLogActivityInformationold != null && UserLogActivityInformationold.Count > 0)
                                    {
                                        List<LogFile> reasonlogfileentryinner = UserLogActivityInformationold.LogFileListByUserActivityList();

                                        try
                                        {
                                            if (reasonlogfileentryinner != null && reasonlogfileentryinner.Count > 0)
                                            {
                                                db_Context.LogFiles.InsertAllOnSubmit(reasonlogfileentryinner);

                                                db_Context.SubmitChanges();
                                            }
                                        }

                                        catch (Exception inner_ex)
                                        {
                                            if (scope != null)
                                            {

                                                scope.Dispose();

                                                return string.Empty;
                                            }
                                        }
                                    }

                                    /*end of Log Entry action*/
                                    /* Delete Log entry */
                                    IList<DeleteLogEntryDataSummary> SalesLineDeleteLog = OldSalesSubLineListselected.LogDeletedSummary(GlobalEnumerationSettings.DeleteTableLogAction.SalesSubLineItem);

                                    // A summary of the deleted rows goes to
                                    // DeleteLogEntryDataSummary in addition to the activity log,
                                    // all inside the transaction.
                                    if (SalesLineDeleteLog != null && SalesLineDeleteLog.Count > 0)
                                    {
                                        try
                                        {
                                            db_Context.DeleteLogEntryDataSummary.InsertAllOnSubmit(SalesLineDeleteLog);

                                            db_Context.SubmitChanges();
                                        }

                                        catch (Exception inner_ex)
                                        {
                                            if (scope != null)
                                            {
                                                scope.Dispose();

                                                return string.Empty;
                                            }
                                        }

                                    }

                                    /* end of delete entry */
                                }
                                catch (Exception inner_ex)
                                {
                                    if (scope != null)
                                    {
                                        scope.Dispose();

                                        return string.Empty;
                                    }
                                }

                            }
                        }

                        /* end of item deletion section */

                    }
                    /* end of child line item section */
                }

                try
                {

                    // Complete only marks the transaction for commit; the commit itself happens
                    // when the using block disposes the scope.
                    scope.Complete();

                    // Success returns the invoice number from the request, even when the sale line
                    // was not found or every timestamp check skipped its write.
                    return InvoiceNumber.ToString();
                }
                catch
                {
                    if (scope != null)
                    {
                        scope.Dispose();
                    }

                    // Reached only if Complete throws; the caller then gets the same empty string
                    // as for any other failure.
                    return string.Empty;

                }
            }
        }


    }

}
