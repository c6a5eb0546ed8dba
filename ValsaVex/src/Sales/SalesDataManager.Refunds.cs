/*
 * Builds a refund invoice from a SalesControlEntity and stores it as one unit: a SaleControl
 * header, one SaleDetails row per entry, and for each line optional sub-lines and a combo header
 * with its items. Both methods first resolve the booking resource and the customer, then form the
 * invoice number from the branch code and NewInvoiceNumberByBranchCode. They insert the header and
 * then walk the lines in order, linking each line that names an original sale line back to it. All
 * writes run inside one TransactionScope that is completed only after the last line, so a caught
 * failure returns null and leaves nothing stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ValsaVex.Sales.Entity;
using SaleControl = ValsaVex.Sales.Data.SaleControl;
using ValsaVex.Sales.Data;
using ValsaVex.Db;
using ValsaVex.CardFile.Data;
using System.Transactions;
using ValsaVex.CardFile.Entity;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.LogActivities;
using ValsaVex.Tool.GlobalEnumeration;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq.Expressions;
using Ionic.Zip;
using System.Data;
using ValsaVex.Booking.Data;
using ValsaVex.Booking;
using ValsaVex.Publicmodels.PublicModelInformation;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager 
    {
        /// <summary>
        /// Create refund invoice with its item list, sub lines and combo items.
        /// </summary>
        /// <returns>New Refund Invoice Number or null</returns>
        public string CreateRefundInvoiceWithItemListV2(SalesControlEntity refundinvoicedetails)
        {
            // On success the method returns this text, not the int parsed from it, so the caller
            // gets the same digits that were formed from the branch code and the increment.
            string vCompleteInvoiceNumber = string.Empty;
            // The header, lines, sub-lines and combo rows are inserted through this captured
            // context, while the log rows below go through this.ClientContext.
            CpContext _dbCpContext = this.ClientContext;
            // The branch code arrives as text and is used three ways: parsed to int for the number
            // lookup, parsed to short for BranchCode, and concatenated into the invoice number. It
            // must therefore be numeric and fit in a short; "40000", for example, makes
            // short.Parse throw OverflowException.
            string branchcode = refundinvoicedetails.BranchCode;
            string locationname = refundinvoicedetails.SaleLocation;
            DateTime? saledate = refundinvoicedetails.SaleDate;
            string representative = refundinvoicedetails.SalesRep;
            string notes = refundinvoicedetails.NotesInv;
            int customerid = 0;
            // The header totals are copied exactly as the caller sent them and are never
            // recomputed from the lines, so they only agree with the line prices if the caller
            // made them agree.
            decimal totalsaleprice = refundinvoicedetails.TotalSalePrice;
            decimal totalpaymentamount = refundinvoicedetails.TotalPaymentAmount;
            decimal discountamount = refundinvoicedetails.TotalDiscount;
            // A missing tax total is stored as 0.
            decimal taxamount = refundinvoicedetails.TotalTaxAmount ?? 0;
            string internalref = refundinvoicedetails.InternalRef;
            // CreatedBy is trimmed here and SaleLocation when the header is built, both outside
            // any try block. Both must be non-null, or a NullReferenceException leaves the method.
            string createdby = refundinvoicedetails.CreatedBy.Trim();
            Int16 invoicestatus = refundinvoicedetails.InvStatus;
            int REcCode = refundinvoicedetails.RecMasterCode;
            int Tillid = refundinvoicedetails.Tillid;
            int InvoiceDeliveryStatus = refundinvoicedetails.InvoiceDeliveryStatus;
            DateTime? InvoiceDeliveryDate = (refundinvoicedetails.InvoiceDeliveryDate ?? null);
            // When the resource information is null or its ResourceHeaderCode is 0 or less, no
            // lookup runs, ResourceType stays empty and ResourceCategory is saved as "0".
            SalesResourceEntity salesResourceInfo = refundinvoicedetails.SalesResourceInformation;
            string resourceType = string.Empty;
            int catid = 0;
            // Every SubmitChanges below enlists in this scope, so nothing is stored until Complete
            // runs at the end. Each catch disposes the scope without Complete and returns null.
            // That rolls back together the header, the lines, the refund marks on the original
            // lines and the log rows.
            using (TransactionScope dbTransaction = new TransactionScope())
            {
                // Both lookups in this block are reads inside the scope, so they happen before
                // anything is inserted and cannot leave partial rows behind if they throw.
                if (salesResourceInfo != null && salesResourceInfo.ResourceHeaderCode > 0)
                {
                    // SingleOrDefault throws when more than one row matches the header code and
                    // name. This lookup is outside any try block, so that exception leaves the
                    // method. When a resource matches, its name and category ID are stored on the
                    // header.
                    TblResource bookingResource = _dbCpContext.BookingResource.Where(BookingPredicate.HeaderId(salesResourceInfo.ResourceHeaderCode))
                                                                            .Where(BookingPredicate.IsCatNameExists(salesResourceInfo.ResourceName)).SingleOrDefault();
                    // A matching resource takes priority, and the header lookup below runs only
                    // when this one finds nothing.
                    if (bookingResource != null)
                    {
                        resourceType = bookingResource.ResourceName;
                        catid = bookingResource.ResourceCatID;
                    }

                    // When no resource matches, ResourceType stays empty and the header's ID is
                    // stored as ResourceCategory. If neither is found, ResourceCategory is saved
                    // as "0".
                    if (bookingResource == null)
                    {
                        // This is also a SingleOrDefault outside any try block, so duplicate
                        // header IDs raise an exception out of the method instead of returning
                        // null.
                        TblResourceHeader bookingResourceHeader = _dbCpContext.BookingHeader.Where(BookingPredicate.IsHeaderExistById(salesResourceInfo.ResourceHeaderCode)).SingleOrDefault();
                        if (bookingResourceHeader != null)
                        {
                            resourceType = string.Empty;
                            catid = bookingResourceHeader.ResoruceHeaderID;
                        }
                    }

                }
                // CustomerId stays 0 when no customer is given or the code matches no row.
                if (refundinvoicedetails.Customer != null)
                {
                    // The lookup goes by the customer's Code, and SingleOrDefault throws on
                    // duplicate codes. Because it is outside any try block, that exception leaves
                    // the method.
                    Customers cust = _dbCpContext.Customers.Where(CustomersPredicate.IdIs(refundinvoicedetails.Customer.Code)).SingleOrDefault();
                    if (cust != null)
                    {
                        customerid = cust.Code;
                    }
                }
                // If branchcode is not numeric, int.Parse throws FormatException here, before any
                // row has been inserted.
                int vInvoiceNumberIncrement = NewInvoiceNumberByBranchCode(int.Parse(branchcode));
                // The invoice number is the branch code text followed by the branch's next
                // increment, so branch "12" with increment 345 gives "12345". It is parsed as int
                // for every row, so the combined digits must stay within 2147483647, or int.Parse
                // throws OverflowException. This runs outside any try block, so parse errors leave
                // the method as exceptions instead of returning null.
                vCompleteInvoiceNumber = string.Format("{0}{1}", branchcode, vInvoiceNumberIncrement);
                // Example: branch "12" with SaleLocation " Main " produces BranchCode 12, Invoice
                // 12345 and SaleLocation "Main". The header must exist before the lines, which are
                // stamped with the same invoice number.
                SaleControl vSalesControl = new SaleControl
                {
                    RecMasterCode = REcCode,
                    Tillid = Tillid,
                    SaleLocation = locationname.Trim(),
                    BranchCode = short.Parse(branchcode),
                    Invoice = int.Parse(vCompleteInvoiceNumber),
                    SaleDate = saledate,
                    SalesRep = representative,
                    NotesInv = notes,
                    CustomerId = customerid,
                    TotalSalePrice = totalsaleprice,
                    TotalPaymentAmount = totalpaymentamount,
                    TotalDiscountAmount = discountamount,
                    TotalTaxAmount = (taxamount),
                    InternalRef = internalref,
                    CreatedBy = createdby,
                    LastUpdated = DateTime.Now,
                    ModifiedDateUTC = DateTime.UtcNow,
                    ResourceType = resourceType,
                    ResourceCategory = catid.ToString(),
                    InvStatus = invoicestatus,
                    InvoiceDeliveryStatus = InvoiceDeliveryStatus,
                    InvoiceDeliveryDate = InvoiceDeliveryDate,
                };

                try
                {
                    // Inserting and submitting the header first means any failure in the lines
                    // below has a header to roll back, which the scope does when it is disposed
                    // without Complete.
                    _dbCpContext.SaleControls.InsertOnSubmit(vSalesControl);
                    _dbCpContext.SubmitChanges();
                    


                    // Save Log Activity
                    LogFile vLogFile1 = LogActivityExtension.LogEntryAction(LogAction.SaleInvoiceAdd, !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                            LogActivityExtension.SaleControlHeaderLogDetails(vSalesControl),
                                GlobalEnumerationSettings.GlobalReasonType.Add,
                                    !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                        !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : "", "");

                    // The log row is written in the same transaction, so a failure saving it also
                    // undoes the invoice header. screenname, username and this.branchcode fall
                    // back to "", "Api" and "".
                    if (vLogFile1 != null)
                    {
                        // The log row is queued and submitted on its own, after the header has
                        // already been sent, so a failure here reaches the catch below and undoes
                        // both.
                        this.ClientContext.LogFiles.InsertOnSubmit(vLogFile1);
                        this.ClientContext.SubmitChanges();
                    }

                }
                catch (Exception)
                {
                    // Disposing here without Complete rolls back the scope. The using block
                    // disposes it again on return.
                    if (dbTransaction != null)
                    {
                        dbTransaction.Dispose();
                    }
                    // A null return means the whole invoice was abandoned, and the invoice number
                    // formed above is not returned to the caller.
                    return null;
                }

                // With an empty SaleDetails list, only the header and its log row are committed.
                foreach (SaleDetailsEntity sd in refundinvoicedetails.SaleDetails)
                {
                    // A null SaleDetails list makes the foreach throw NullReferenceException
                    // outside any try block, so callers must send at least an empty list.
                    SaleDetailsEntity item = sd;

                    // SaleDetailCode stays 0 until the line is inserted. The sub-lines below copy
                    // it, so they must be built after the insert has assigned the real Code.
                    int SaleDetailCode = 0;
                    // RefundDetailCode is the Code of the original sale line being refunded. Null
                    // means the line is not tied to an earlier sale.
                    int? parentInvoiceDetailCode = item.RefundDetailCode ?? null;

                    // A null or empty SalesSubLineList sets the flag to false, and the sub-line
                    // block below is then skipped for this line.
                    bool blncontainssubline = (item.SalesSubLineList != null && item.SalesSubLineList.Count > 0);
                    List<SalesSublineEntity> salessubline = blncontainssubline ? item.SalesSubLineList : null;


                    // Every nullable input gets a default here: Discount, MeasuredQty and
                    // SystemStatus fall back to 0, and PurchDate falls back to the current time.
                    // The new line's RfndInvoice starts as null. item.BranchCode is parsed with
                    // short.Parse outside any try block, so text that is not a short throws out of
                    // the method.
                    SaleDetails vSalesDetails = new SaleDetails
                    {
                        RecMasterCode = item.RecMasterCode,
                        Tillid = item.Tillid,
                        Invoice = int.Parse(vCompleteInvoiceNumber),
                        AccBarcode = item.Barcode,
                        AccDesc = item.ProductDescription,
                        AccSale = item.IsProductSale,
                        Notes = item.ItemNote,
                        ToRepDate = DateTime.Now,
                        Supplier = item.SupplierName,
                        SalePrice = item.SalePrice,
                        BranchCode = short.Parse(item.BranchCode),
                        SuppProdCode = item.ProductCode,
                        Gst = item.Gst,
                        PurchDate = item.PurchaseDate ?? DateTime.Now,
                        PurchPrice = item.PurchasePrice,
                        SalesTax = item.SalesTax,
                        IsDocketPrinted = item.IsDocketPrinted,
                        Discount = item.Discount  ?? 0 ,
                        MeasuredQty = item.MeasuredQty ?? 0,
                        SystemStatus = item.SystemStatus ?? 0,
                        StatusId = item.ItemStatus,
                        LastUpdated = item.LastUpdated ?? null,
                        ModifiedDateUTC = DateTime.UtcNow,
                        RfndCode = item.RefundDetailCode ?? null,
                        RfndInvoice = null , 
                        SalesubDetails = new EntitySet<SalesSubDetails>()
                    };

                    // OrigBranchCode is copied only when the original line exists with a positive
                    // Code; otherwise it is left unset.
                    if (parentInvoiceDetailCode != null && parentInvoiceDetailCode > 0)
                    {
                        // This read runs before the insert and outside the try below, so duplicate
                        // codes make SingleOrDefault throw out of the method rather than return
                        // null.
                        SaleDetails parentdetail = this.ClientContext.SaleDetails.Where(SaleDetailsPredicate.IsCode(parentInvoiceDetailCode.Value)).SingleOrDefault();
                        if (parentdetail != null && parentdetail.Code > 0)
                        {
                            // Example: an original line from branch 7 that is refunded at branch
                            // 12 gives the new refund line OrigBranchCode 7, while its BranchCode
                            // comes from the item.
                            vSalesDetails.OrigBranchCode = parentdetail.BranchCode;
                        }
                    }
                    SaleDetails vSalesDetailsInformation = vSalesDetails;

                    // The outer try catches failures that fall between the inner handlers, such as
                    // building the sub-line list. Each of the inner catches already returns null
                    // on its own.
                    try
                    {
                        try
                        {
                            _dbCpContext.SaleDetails.InsertOnSubmit(vSalesDetailsInformation);
                            // This submit assigns vSalesDetailsInformation.Code. Everything below
                            // that references the line depends on it having run first.
                            _dbCpContext.SubmitChanges();

                            // The new line's Code is read only after SubmitChanges has inserted
                            // it. The sub-lines and the combo header reference this value, so this
                            // read must stay after the insert.
                            SaleDetailCode = vSalesDetailsInformation.Code;
                            // Unlike the check above, any non-null code is looked up here,
                            // including 0. If no row matches, no original line is updated.
                            if (parentInvoiceDetailCode != null)
                            {
                                // The original line is read a second time inside the try, so here
                                // a duplicate code is caught and the method returns null.
                                SaleDetails parentdetail = _dbCpContext.SaleDetails.Where(l => l.Code == parentInvoiceDetailCode.Value).SingleOrDefault();
                                if (parentdetail != null)
                                {
                                    // This links the original sale line back to this refund. Its
                                    // RfndInvoice and RfndCode point to the new invoice and line,
                                    // while the new line's RfndCode points to the original. The
                                    // update is inside the transaction, so a later failure undoes
                                    // it too.
                                    parentdetail.RfndInvoice = int.Parse(vCompleteInvoiceNumber);
                                    // Refunding the same original line again overwrites
                                    // RfndInvoice and RfndCode with the newer refund's values, so
                                    // only the most recent refund stays linked from the original.
                                    parentdetail.RfndCode = vSalesDetailsInformation.Code;
                                    parentdetail.LastUpdated = DateTime.Now;
                                    parentdetail.ModifiedDateUTC = DateTime.UtcNow;
                                    // The original line's OrigBranchCode is set to its own
                                    // BranchCode, so the original line and its refund line carry
                                    // the same OrigBranchCode.
                                    parentdetail.OrigBranchCode = parentdetail.BranchCode;
                                    _dbCpContext.SubmitChanges();
                                }
                            }

                            // The line is logged after the back-link is saved, so the log details
                            // hold the new line's assigned Code.
                            LogFile vLogFile2 = LogActivityExtension.LogEntryAction(LogAction.SalesInvoiceLineAdded, !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                               LogActivityExtension.SaleDetailLogDetails(vSalesDetailsInformation),
                                   GlobalEnumerationSettings.GlobalReasonType.Add,
                                       !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                           !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : "", "");

                            if (vLogFile2 != null)
                            {
                                this.ClientContext.LogFiles.InsertOnSubmit(vLogFile2);
                                // This submit runs inside the inner try, so a failure to save the
                                // log row undoes the line and the back-link as well.
                                this.ClientContext.SubmitChanges();
                                
                            }

                        }
                        catch (Exception)
                        {
                            if (dbTransaction != null)
                            {
                                // dbTransaction is never null inside the using block, so this
                                // branch always runs and the method returns null.
                                dbTransaction.Dispose();
                                return null;
                            }

                        }

                        // Sub-lines are written only when the entity carried a non-empty list.
                        // They carry the invoice number and the Code of the line just saved.
                        if (blncontainssubline)
                        {
                            List<SalesSubDetails> subdetails = new List<SalesSubDetails>();
                            // The projection is evaluated by AddRange inside the outer try. Any
                            // positive sub-line price is negated so refund sub-lines are stored as
                            // zero or negative amounts: 15.00 becomes -15.00, while -15.00 and 0
                            // stay unchanged.
                            subdetails.AddRange(
                                  from sub in salessubline
                                  select new SalesSubDetails
                                  {
                                      // Every sub-line shares the invoice number and the
                                      // SaleDetailCode of the line saved above. The int.Parse here
                                      // cannot fail, because the header already parsed the same
                                      // text.
                                      Code = 0,
                                      InvoiceNumber = int.Parse(vCompleteInvoiceNumber),
                                      SaleDetailCode = SaleDetailCode,
                                      ItemStatus = sub.ItemStatus,
                                      ItemType = sub.ItemType,
                                      ProductBarcode = sub.ProductBarcode,
                                      ProductGroupName = sub.ProductGroupName,
                                      ProductGST = sub.ProductGST,
                                      ProductItemName = sub.ProductItemName,
                                      SalePrice = (sub.SalePrice > 0 ? (sub.SalePrice * -1) : sub.SalePrice),
                                      CreatedBy = sub.CreatedBy,
                                      CreatedDate = DateTime.Now,
                                      LastUpdated = DateTime.Now,
                                      ModifiedDateUTC = DateTime.UtcNow
                                  });

                            // The projection yields one entry per source sub-line, and the list
                            // was non-empty to reach this point, so this check always passes when
                            // the block runs.
                            if (subdetails != null && subdetails.Count > 0)
                            {
                                try
                                {
                                    _dbCpContext.SalesSubDetails.InsertAllOnSubmit(subdetails);
                                    // All sub-lines for the line are sent in one submit, so either
                                    // all of them are saved or the catch below abandons the whole
                                    // invoice.
                                    _dbCpContext.SubmitChanges();

                                    // Add Log Activity
                                    List<UserLogActivity> logEntry = LogActivityExtension.SalesSubLineLogDetails(subdetails,
                                                                                LogAction.SalesSubLineAdd,
                                                                                GlobalEnumerationSettings.GlobalReasonType.Add.ToString(),
                                                                                 !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                                                               !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : "",
                                                                               !string.IsNullOrWhiteSpace(screenname) ? screenname : "", "");

                                    if (logEntry != null && logEntry.Count > 0)
                                    {
                                        // The per-sub-line activity entries are turned into
                                        // LogFile rows and inserted together in a single submit.
                                        List<LogFile> logFileList = LogActivityExtension.LogFileListByUserActivityList(logEntry);
                                        try
                                        {
                                            this.ClientContext.LogFiles.InsertAllOnSubmit(logFileList);
                                            this.ClientContext.SubmitChanges();
                                        }
                                        catch (Exception)
                                        {
                                            if (dbTransaction != null)
                                            {
                                                dbTransaction.Dispose();
                                                // Returning here also abandons the sub-lines, the
                                                // line and the header already submitted in this
                                                // scope.
                                                return null;
                                            }

                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    if (dbTransaction != null)
                                    {
                                        dbTransaction.Dispose();
                                        // This catch covers a failed sub-line insert or a failure
                                        // while building the log entries.
                                        return null;
                                    }

                                }
                            }

                        }
                    }
                    catch (Exception)
                    {
                        if (dbTransaction != null)
                        {
                            dbTransaction.Dispose();
                        }
                        // This return is reached when an exception escapes the inner blocks, for
                        // example while the sub-line list is being built.
                        return null;
                    }
                    #region combo

                    // Combo rows are written only when the combo information has at least one
                    // item. An empty list writes no combo header.
                    if (item.SalesComboInformation != null && item.SalesComboInformation.ComboItemList.Count > 0)
                    {

                        // ComboItemList was dereferenced in the condition above, so it must be
                        // non-null whenever SalesComboInformation is set, or a
                        // NullReferenceException leaves the method outside any try block.
                        SalesComboInformation thiscombo = item.SalesComboInformation;

                        // The combo header is tied to the line through the Code that the earlier
                        // submit assigned.
                        int salesdetailscode = vSalesDetailsInformation.Code;

                        int invoicenumber = int.Parse(vCompleteInvoiceNumber);

                        string parentbarcode = thiscombo.ParentBarCode;
                        decimal retailprice = thiscombo.RetailPrice;
                        int segcode = thiscombo.SegmentCode;
                        decimal taxamt = thiscombo.TaxAmount;
                        string itembarcode = thiscombo.ItemBarCode;
                        // The header stores the invoice number as text made from the parsed int,
                        // while the combo items below store vCompleteInvoiceNumber directly.
                        SalesComboHeader salescomboheader = new SalesComboHeader()
                        {
                            SaleDetailCode = salesdetailscode,
                            InvoiceNumber = invoicenumber.ToString(),
                            ItemParentBarCode = parentbarcode,
                            RetailPrice = retailprice,
                            ItemBarcode = itembarcode,
                            SegmentCode = segcode,
                            TaxAmount = taxamt
                        };

                        try
                        {
                            _dbCpContext.SalesComboHeader.InsertOnSubmit(salescomboheader);
                            // The header is saved before its items are linked, so that its Code is
                            // available. The items are built with ComboHeaderCode 0 and receive
                            // this Code in the loop below, before they are inserted.
                            _dbCpContext.SubmitChanges();
                        }
                        catch (Exception)
                        {
                            
                            if (dbTransaction != null)
                            {
                                dbTransaction.Dispose();
                                
                            }
                            return null;

                        }

                        List<SaleComboItem> salescomboitems = new List<SaleComboItem>();

                        // One SaleComboItem is created per entry in ComboItemList, copying only
                        // its category name, short name and segmentation code.
                        foreach (SalesComboItems comboitem in thiscombo.ComboItemList)
                        {
                            string catname = comboitem.CategoryName;
                            string comboshortname = comboitem.ComboShortName;
                            int segcod = comboitem.SegmentationCode;
                            salescomboitems.Add(new SaleComboItem()
                            {
                                ComboHeaderCode = 0,
                                InvoiceNumber = vCompleteInvoiceNumber,
                                SegmentCode = segcod,
                                CategoryName = catname,
                                ComboShortName = comboshortname
                            });
                        }

                        foreach (SaleComboItem comboitemlist in salescomboitems)
                        {
                            // Every item receives the same header Code, which is available only
                            // because the header was submitted first.
                            comboitemlist.ComboHeaderCode = salescomboheader.Code;
                        }

                        try
                        {
                            _dbCpContext.SaleComboItem.InsertAllOnSubmit(salescomboitems);
                            // The items are inserted in one submit, and a failure returns null and
                            // rolls back the combo header along with the rest of the invoice.
                            _dbCpContext.SubmitChanges();
                        }
                        catch (Exception)
                        {
                            if (dbTransaction != null)
                            {
                                dbTransaction.Dispose();
                            }
                            return null;
                        }

                    }
                    #endregion 
                }

                try
                {
                    // Complete marks the scope for commit. The writes are committed when the using
                    // block disposes the scope after this return.
                    dbTransaction.Complete();
                    // A caller that receives a non-null string can use it as the new refund
                    // invoice number, for example "12345".
                    return vCompleteInvoiceNumber;
                }
                catch (Exception)
                {
                    if (dbTransaction != null)
                    {
                        dbTransaction.Dispose();
                    }
                    // Complete itself rarely throws, but if it does the scope is disposed
                    // uncommitted and nothing from this call is stored.
                    return null;
                }
            }
        }

        /// <summary>
        /// Unlike the V2 method, CreatedBy is not read from the entity here, so it may be null.
        /// SaleLocation must still be non-null because it is trimmed when the header is built.
        /// </summary>
        public string CreateRefundInvoiceWithItemList(SalesControlEntity refundinvoicedetails)
        {
            // This method follows the same steps as CreateRefundInvoiceWithItemListV2. It writes
            // no sub-lines, activity log rows, UTC timestamps or OrigBranchCode. CreatedBy is
            // always "Api", and Gst is taken from SalesTax.
            string vCompleteInvoiceNumber = string.Empty;
            CpContext _dbCpContext = this.ClientContext;
            string branchcode = refundinvoicedetails.BranchCode;
            string locationname = refundinvoicedetails.SaleLocation;
            DateTime? saledate = refundinvoicedetails.SaleDate;
            string representative = refundinvoicedetails.SalesRep;
            string notes = refundinvoicedetails.NotesInv;
            int customerid = 0;
            decimal totalsaleprice = refundinvoicedetails.TotalSalePrice;
            decimal totalpaymentamount = refundinvoicedetails.TotalPaymentAmount;
            decimal discountamount = refundinvoicedetails.TotalDiscount;
            // A null tax total is stored as 0 on the header.
            decimal taxamount = refundinvoicedetails.TotalTaxAmount ?? 0;
            string internalref = refundinvoicedetails.InternalRef;
            Int16 invoicestatus = refundinvoicedetails.InvStatus;
            int REcCode = refundinvoicedetails.RecMasterCode;
            int Tillid = refundinvoicedetails.Tillid;
            int InvoiceDeliveryStatus = refundinvoicedetails.InvoiceDeliveryStatus;
            DateTime? InvoiceDeliveryDate = (refundinvoicedetails.InvoiceDeliveryDate ?? null);
            // The resource is resolved exactly as in the V2 method: a matching resource gives its
            // name and category ID, otherwise the header ID, otherwise "0".
            SalesResourceEntity salesResourceInfor = refundinvoicedetails.SalesResourceInformation;
            string resourceType = string.Empty;
            int catid = 0;
            // Every early return below disposes this scope without Complete. That rolls back the
            // header, the lines, the combo rows and the refund marks on the original lines.
            using (TransactionScope dbTransaction = new TransactionScope())
            {
                if (salesResourceInfor != null && salesResourceInfor.ResourceHeaderCode > 0)
                {
                    // SingleOrDefault throws here on duplicate matches, outside any try block, so
                    // the exception leaves the method.
                    TblResource bookingResource = _dbCpContext.BookingResource.Where(BookingPredicate.HeaderId(salesResourceInfor.ResourceHeaderCode))
                                                                            .Where(BookingPredicate.IsCatNameExists(salesResourceInfor.ResourceName)).SingleOrDefault();
                    if (bookingResource != null)
                    {
                        resourceType = bookingResource.ResourceName;
                        catid = bookingResource.ResourceCatID;
                    }

                    if (bookingResource == null)
                    {
                        TblResourceHeader bookingResourceHeader = _dbCpContext.BookingHeader.Where(BookingPredicate.IsHeaderExistById(salesResourceInfor.ResourceHeaderCode)).SingleOrDefault();
                        if (bookingResourceHeader != null)
                        {
                            resourceType = string.Empty;
                            catid = bookingResourceHeader.ResoruceHeaderID;
                        }
                    }

                }
                // CustomerId remains 0 when no customer is supplied or its Code has no row.
                if (refundinvoicedetails.Customer != null)
                {
                    Customers cust = _dbCpContext.Customers.Where(CustomersPredicate.IdIs(refundinvoicedetails.Customer.Code)).SingleOrDefault();
                    if (cust != null)
                    {
                        customerid = cust.Code;
                    }
                }
                // A non-numeric branch code throws FormatException here, before any insert.
                int vInvoiceNumberIncrement = NewInvoiceNumberByBranchCode(int.Parse(branchcode));
                // Same format as in the other method, so "12" with 345 gives "12345". The result
                // must fit in an int, and parse errors leave the method as exceptions.
                vCompleteInvoiceNumber = string.Format("{0}{1}", branchcode, vInvoiceNumberIncrement);
                // The header carries no ModifiedDateUTC, so that column keeps whatever value the
                // data layer gives a new row.
                SaleControl vSalesControl = new SaleControl
                {
                    RecMasterCode = REcCode,
                    Tillid = Tillid,
                    SaleLocation = locationname.Trim(),
                    BranchCode = short.Parse(branchcode),
                    Invoice = int.Parse(vCompleteInvoiceNumber),
                    SaleDate = saledate,
                    SalesRep = representative,
                    NotesInv = notes,
                    CustomerId = customerid,
                    TotalSalePrice = totalsaleprice,
                    TotalPaymentAmount = totalpaymentamount,
                    TotalDiscountAmount = discountamount,
                    TotalTaxAmount = (taxamount),
                    InternalRef = internalref,
                    CreatedBy = "Api",
                    LastUpdated = DateTime.Now,
                    ResourceType = resourceType,
                    ResourceCategory = catid.ToString(),
                    InvStatus = invoicestatus,
                    InvoiceDeliveryStatus = InvoiceDeliveryStatus,
                    InvoiceDeliveryDate = InvoiceDeliveryDate,
                };

                try
                {
                    _dbCpContext.SaleControls.InsertOnSubmit(vSalesControl);
                    _dbCpContext.SubmitChanges();

                }
                catch (Exception)
                {
                    // Dispose is called without a null check, which is equivalent because the
                    // using variable is always set at this point.
                    dbTransaction.Dispose();
                    return null;

                }

                // The same rules as in the V2 method apply: a null SaleDetails list throws, and an
                // empty one stores only the header.
                foreach (SaleDetailsEntity sd in refundinvoicedetails.SaleDetails)
                {
                    SaleDetailsEntity item = sd;

                    // A null RefundDetailCode means the line refunds no earlier sale line, and no
                    // original line is updated.
                    int? parentInvoiceDetailCode = item.RefundDetailCode ?? null;

                    // Gst is copied from SalesTax, so a line with SalesTax 1.50 is stored with
                    // both Gst and SalesTax at 1.50. item.BranchCode must parse as a short, and
                    // that parse is outside any try block.
                    SaleDetails vSalesDetails = new SaleDetails
                    {
                        RecMasterCode = item.RecMasterCode,
                        Tillid = item.Tillid,
                        Invoice = int.Parse(vCompleteInvoiceNumber),
                        AccBarcode = item.Barcode,
                        AccDesc = item.ProductDescription,
                        AccSale = item.IsProductSale,
                        Notes = item.ItemNote,
                        ToRepDate = DateTime.Now,
                        Supplier = item.SupplierName,
                        SalePrice = item.SalePrice,
                        BranchCode = short.Parse(item.BranchCode),
                        SuppProdCode = item.ProductCode,
                        Gst = item.SalesTax,
                        PurchDate = item.PurchaseDate ?? DateTime.Now,
                        PurchPrice = item.PurchasePrice,
                        SalesTax = item.SalesTax,
                        IsDocketPrinted = item.IsDocketPrinted,
                        Discount = item.Discount ?? 0,
                        MeasuredQty = item.MeasuredQty ?? 0,
                        SystemStatus = item.SystemStatus ?? 0,
                        StatusId = item.ItemStatus,
                        LastUpdated = item.LastUpdated ?? null,
                        RfndCode = item.RefundDetailCode ?? null,
                        RfndInvoice = null
                    };
                    SaleDetails vSalesDetailsInformation = vSalesDetails;

                    try
                    {
                        _dbCpContext.SaleDetails.InsertOnSubmit(vSalesDetailsInformation);
                        // The line's Code is assigned by this submit, and both the back-link and
                        // the combo header below read it.
                        _dbCpContext.SubmitChanges();
                        // The original line receives the new invoice number and line Code, and its
                        // LastUpdated is refreshed. Nothing else on it changes.
                        if (parentInvoiceDetailCode != null)
                        {
                            // Any non-null code is looked up here, including 0. Duplicate codes
                            // make SingleOrDefault throw, which the catch below turns into a null
                            // return.
                            SaleDetails parentdetail = _dbCpContext.SaleDetails.Where(l => l.Code == parentInvoiceDetailCode.Value).SingleOrDefault();
                            if (parentdetail != null)
                            {
                                parentdetail.RfndInvoice = int.Parse(vCompleteInvoiceNumber);
                                parentdetail.RfndCode = vSalesDetailsInformation.Code;
                                parentdetail.LastUpdated = DateTime.Now;
                                // This update joins the same scope, so a later failure in the
                                // combo rows undoes the back-link too.
                                _dbCpContext.SubmitChanges();
                            }
                        }

                    }
                    catch (Exception)
                    {

                        dbTransaction.Dispose();
                        // Any failure while inserting the line or updating the original line
                        // abandons the whole invoice.
                        return null;
                    }


                    #region combo
                    // Combo rows are written only for lines whose combo information has items, and
                    // ComboItemList must be non-null when combo information is present.
                    if (item.SalesComboInformation != null && item.SalesComboInformation.ComboItemList.Count > 0)
                    {

                        SalesComboInformation thiscombo = item.SalesComboInformation;

                        int salesdetailscode = vSalesDetailsInformation.Code;

                        int invoicenumber = int.Parse(vCompleteInvoiceNumber);

                        string parentbarcode = thiscombo.ParentBarCode;
                        decimal retailprice = thiscombo.RetailPrice;
                        int segcode = thiscombo.SegmentCode;
                        decimal taxamt = thiscombo.TaxAmount;
                        string itembarcode = thiscombo.ItemBarCode;
                        // The combo header links to the line through the Code the line insert just
                        // produced.
                        SalesComboHeader salescomboheader = new SalesComboHeader()
                        {
                            SaleDetailCode = salesdetailscode,
                            InvoiceNumber = invoicenumber.ToString(),
                            ItemParentBarCode = parentbarcode,
                            RetailPrice = retailprice,
                            ItemBarcode = itembarcode,
                            SegmentCode = segcode,
                            TaxAmount = taxamt
                        };

                        try
                        {
                            _dbCpContext.SalesComboHeader.InsertOnSubmit(salescomboheader);
                            // The header is submitted on its own so that its Code exists before
                            // the items are stamped with it.
                            _dbCpContext.SubmitChanges();
                        }
                        catch (Exception)
                        {

                            dbTransaction.Dispose();
                            return null;

                        }

                        List<SaleComboItem> salescomboitems = new List<SaleComboItem>();

                        // One SaleComboItem is built per entry in ComboItemList, each starting
                        // with ComboHeaderCode 0.
                        foreach (SalesComboItems comboitem in thiscombo.ComboItemList)
                        {
                            string catname = comboitem.CategoryName;
                            string comboshortname = comboitem.ComboShortName;
                            int segcod = comboitem.SegmentationCode;
                            salescomboitems.Add(new SaleComboItem()
                            {
                                ComboHeaderCode = 0,
                                InvoiceNumber = vCompleteInvoiceNumber,
                                SegmentCode = segcod,
                                CategoryName = catname,
                                ComboShortName = comboshortname
                            });
                        }

                        foreach (SaleComboItem comboitemlist in salescomboitems)
                        {
                            // Each item is given the header's Code before the items are inserted.
                            comboitemlist.ComboHeaderCode = salescomboheader.Code;
                        }

                        try
                        {
                            _dbCpContext.SaleComboItem.InsertAllOnSubmit(salescomboitems);
                            // All combo items for the line are inserted in one submit.
                            _dbCpContext.SubmitChanges();
                        }
                        catch (Exception)
                        {
                            dbTransaction.Dispose();
                            return null;
                        }

                    }

                    #endregion 



                }

                try
                {
                    // This is the only place the writes are kept. Commit happens when the using
                    // block disposes the scope after this return.
                    dbTransaction.Complete();
                    return vCompleteInvoiceNumber;
                }
                catch (Exception)
                {
                    dbTransaction.Dispose();
                    // If Complete throws, the scope is disposed uncommitted, the caller gets null
                    // and no rows from this call remain.
                    return null;
                }
            }
        }
    }
}
