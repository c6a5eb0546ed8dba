/*
 * Records a whole sales invoice in one database transaction and returns its invoice number. It
 * resolves a resource label and category and reuses or inserts the customer. It then builds the
 * invoice number from the manager's branchcode and the value returned by
 * NewInvoiceNumberByBranchCode, and inserts the sale header, each sale line, and any sub-lines and
 * combo header and items. Each insert is submitted on its own, so generated keys (customer, line
 * and combo header codes) can feed the rows that follow, and an activity log row is written after
 * each insert. The manager's username, branchcode, superuserid and screenname values attribute
 * every log entry.
 */
using ValsaVex.Booking;
using ValsaVex.Booking.Data;
using ValsaVex.CardFile.Data;
using ValsaVex.CardFile.Entity;
using ValsaVex.LogActivities;
using ValsaVex.Sales.Data;
using ValsaVex.Sales.Entity;
using SaleControl = ValsaVex.Sales.Data.SaleControl;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool.GlobalEnumeration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager 
    {
        /// <summary>
        /// Returns the invoice number on success. It returns null when a customer, header, line or
        /// combo insert fails, and an empty string when Complete throws. Exceptions outside the try
        /// blocks leave the method uncaught, and the transaction is not committed.
        /// </summary>
        public string CreateSalesDetailsWithListV2(SalesControlEntity saleinformation)
        {
            // Stays empty until the number is built; on success this is the returned value.
            string InvoiceNumber = string.Empty;
            // Every SubmitChanges below runs inside this ambient transaction. Leaving the block
            // without calling Complete, by return or by exception, rolls back the customer,
            // invoice and log rows together.
            using (TransactionScope ts = new TransactionScope())
            {
                // BranchCode, SaleLocation and InternalRef must be non-null; a null throws here
                // before anything is written.
                string branchCode = saleinformation.BranchCode.Trim();
                string saleLocation = saleinformation.SaleLocation.Trim();
                DateTime? saleDate = saleinformation.SaleDate;
                string salesRep = saleinformation.SalesRep;
                string notesInv = saleinformation.NotesInv;
                // Zero means no customer; it stays zero when saleinformation.Customer is null, and
                // the header is then saved with CustomerId 0.
                int customerId = 0;
                decimal totalSalePrice = saleinformation.TotalSalePrice;
                decimal totalPaymentAmount = saleinformation.TotalPaymentAmount;
                decimal totalDiscount = saleinformation.TotalDiscount;
                short invStatus = saleinformation.InvStatus;
                string internalRef =  saleinformation.InternalRef.Trim();
                decimal? totalTaxAmount = saleinformation.TotalTaxAmount;
                int recMasterCode = saleinformation.RecMasterCode;
                int tillid = saleinformation.Tillid;
               
                int invoiceDeliveryStatus = saleinformation.InvoiceDeliveryStatus;
                DateTime? invoiceDeliveryDate = saleinformation.InvoiceDeliveryDate==null?null: saleinformation.InvoiceDeliveryDate;

                #region Resource section
                // The resource lookup only sets two header values: ResourceType gets a resource
                // name and ResourceCategory gets a category or header id as text.
                var resoruceInfo = saleinformation.SalesResourceInformation;

                var ResoureNameSale = string.Empty;
                int resourceHeadID = 0;
                // Skipped when there is no resource information or the header code is zero or
                // negative, leaving an empty name and a category of "0".
                if (resoruceInfo != null && resoruceInfo.ResourceHeaderCode > 0)
                {
                    // Matches on both header id and resource name. SingleOrDefault gives null for
                    // no match and throws if more than one resource matches, and no try surrounds
                    // this lookup.
                    TblResource resourceData = this.ClientContext.BookingResource.Where(BookingPredicate.HeaderId(resoruceInfo.ResourceHeaderCode)).Where(BookingPredicate.IsCatNameExists(resoruceInfo.ResourceName)).SingleOrDefault();

                    if(resourceData != null)
                    {
                        ResoureNameSale = resourceData.ResourceName;
                        resourceHeadID = resourceData.ResourceCatID;
                    }
                    else
                    {
                        // Fallback when the named resource isn't under that header: the header's
                        // own id becomes the category and the name stays empty. If the header
                        // doesn't exist either, the values stay empty and 0.
                        TblResourceHeader resourceHeaderData = this.ClientContext.BookingHeader.Where(BookingPredicate.IsHeaderExistById(resoruceInfo.ResourceHeaderCode)).SingleOrDefault();

                        if (resourceHeaderData != null)
                        {
                            ResoureNameSale = string.Empty;
                            resourceHeadID = resourceHeaderData.ResoruceHeaderID;
                        }
                    }
                }

                #endregion

               
                if (saleinformation.Customer != null)
                {
                   // An existing row with the supplied Code is reused without being updated; a new
                   // customer is built from the supplied details only when no row matches.
                   Customers customerItem = this.ClientContext.Customers.Where(CustomersPredicate.IdIs(saleinformation.Customer.Code)).SingleOrDefault();
                    if (customerItem != null)
                    {
                        customerId = customerItem.Code;
                        
                    }
                    else
                    {
                        #region Customer section

                        CustomerEntity Accountcustomerinformation = saleinformation.Customer;
                        // Blank optional text fields are stored as empty strings rather than null,
                        // Add1 and Add2 are always empty, and a new customer starts active and not
                        // on account.
                        Customers CustomerObject = new Customers
                        {
                            Name = Accountcustomerinformation.FirstName,
                            Surname = Accountcustomerinformation.LastName,
                            Add = Accountcustomerinformation.Add,
                            Add1 = string.Empty,
                            Add2 = string.Empty,
                            PCode = string.IsNullOrWhiteSpace(Accountcustomerinformation.PCode) ? string.Empty : Accountcustomerinformation.PCode,
                            Sub = string.IsNullOrWhiteSpace(Accountcustomerinformation.Suburb) ? string.Empty : Accountcustomerinformation.Suburb,
                            State = string.IsNullOrWhiteSpace(Accountcustomerinformation.State) ? string.Empty : Accountcustomerinformation.State,
                            Country = string.IsNullOrWhiteSpace(Accountcustomerinformation.Country) ? string.Empty : Accountcustomerinformation.Country,
                            CoEmail = Accountcustomerinformation.CoEmail,
                            CoName = Accountcustomerinformation.CoName,
                            Notes = string.IsNullOrWhiteSpace(Accountcustomerinformation.Notes) ? string.Empty : Accountcustomerinformation.Notes,
                            CustMob = string.IsNullOrWhiteSpace(Accountcustomerinformation.CustMob) ? string.Empty : Accountcustomerinformation.CustMob,
                            TradingAs = string.IsNullOrWhiteSpace(Accountcustomerinformation.TradingAs) ? string.Empty : Accountcustomerinformation.TradingAs.Trim(),
                            DateCreatedSecondary = DateTime.Now,
                            OnAccount = false,
                            Inactive = false,
                            DateCreated = DateTime.Now,
                            ModifiedDate = DateTime.Now,
                            ModifiedDateUTC = DateTime.UtcNow
                        };

                        try
                        {
                            this.ClientContext.Customers.InsertOnSubmit(CustomerObject);
                            // Submitting now fills in the generated Code on CustomerObject, which
                            // becomes the invoice's CustomerId below.
                            this.ClientContext.SubmitChanges();

                            // A blank username is logged as "Api", and a blank branch or super
                            // user id as an empty string; the log row is inserted only when the
                            // helper returns one. The same pattern repeats for the other log rows.
                            LogFile CustomerLogFileinformation = LogActivityExtension.LogEntryAction(LogAction.AddCustomer, GlobalEnumerationSettings.ScreenType.Sales, LogActivityExtension.CustomerLogDetails(CustomerObject), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username: "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode: "", !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                            if (CustomerLogFileinformation != null)
                            {
                                this.ClientContext.LogFiles.InsertOnSubmit(CustomerLogFileinformation);
                                this.ClientContext.SubmitChanges();
                            }
                            customerId = CustomerObject.Code;
                        }
                        catch (Exception)
                        {
                            // Disposing without Complete rolls back, and null tells the caller no
                            // invoice was created; no later step runs.
                            if (ts != null)
                            {
                                ts.Dispose();
                            }

                            return null;
                        }
                        #endregion
                    }
                }
                // The prefix is the manager's branchcode, not the request's BranchCode. For
                // example, branchcode "12" and a returned number 3456 give "123456". The string is
                // parsed to int for the header and lines, so a combined value above 2147483647
                // throws OverflowException outside any try.
                InvoiceNumber = string.Format("{0}{1}", branchcode, NewInvoiceNumberByBranchCode(int.Parse(branchcode)));

                #region SaleControl section

                // Totals are stored as the caller supplied them, not recomputed from the lines,
                // and a null tax total is stored as 0. BranchCode here comes from the request's
                // trimmed BranchCode and must parse as a short.
                SaleControl SalesControlobject = new SaleControl
                {
                    CustomerId = customerId,
                    Invoice = int.Parse(InvoiceNumber),
                    SaleDate = saleDate,
                    SalesRep = salesRep,
                    SaleLocation = saleLocation.Trim(),
                    BranchCode = short.Parse(branchCode),
                    NotesInv = notesInv,
                    InternalRef = internalRef,
                    ResourceType =  ResoureNameSale,
                    ResourceCategory =resourceHeadID.ToString(),
                    InvoiceDeliveryStatus = invoiceDeliveryStatus,
                    InvoiceDeliveryDate = invoiceDeliveryDate,
                    RecMasterCode = recMasterCode,
                    Tillid = tillid,
                    TotalSalePrice = totalSalePrice,
                    TotalPaymentAmount = totalPaymentAmount,
                    TotalDiscountAmount = totalDiscount,
                    TotalTaxAmount = totalTaxAmount.HasValue ? totalTaxAmount.Value : 0,
                    InvStatus = invStatus,
                    CreatedBy  = !string.IsNullOrWhiteSpace(username) ? username: "Api",
                    LastUpdated = DateTime.Now,
                    ModifiedDateUTC = DateTime.UtcNow
                };

                try
                {
                    this.ClientContext.SaleControls.InsertOnSubmit(SalesControlobject);
                    this.ClientContext.SubmitChanges();

                    // This log call falls back to "Api" for a blank branchcode, where the other
                    // log calls use an empty string.
                    LogFile SaleControlLogFileinformation = LogActivityExtension.LogEntryAction(LogAction.SaleInvoiceAdd, GlobalEnumerationSettings.ScreenType.Sales, LogActivityExtension.SaleControlHeaderLogDetails(SalesControlobject), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "Api", !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                    if (SaleControlLogFileinformation != null)
                    {
                        this.ClientContext.LogFiles.InsertOnSubmit(SaleControlLogFileinformation);
                        this.ClientContext.SubmitChanges();
                    }
                }
                catch (Exception)
                {
                    // The scope is never null here, so a failed header insert always rolls back
                    // and returns null.
                    if (ts != null)
                    {
                        ts.Dispose();
                        return null;
                    }
                }
                #endregion

                #region Sale details section

                // Each line is inserted and submitted separately so its generated Code can key its
                // sub-lines and combo header. A null SaleDetails list throws here outside any try;
                // an empty list gives an invoice with only a header.
                foreach (SaleDetailsEntity saleItemdetails in saleinformation.SaleDetails)
                {
                    var saleDetailItem = saleItemdetails;
                    // A line has sub-lines only when the list is non-null and non-empty.
                    bool issubLine = saleDetailItem.SalesSubLineList!= null && saleDetailItem.SalesSubLineList.Count > 0;
                    int SaledetailsCode = 0;

                    // Missing values get defaults: purchase date becomes now, while discount,
                    // measured quantity and system status become 0; refund references stay null.
                    // Every line shares the parsed invoice number, but BranchCode comes from each
                    // line's own BranchCode.
                    SaleDetails saleDetails = new SaleDetails
                    {
                        RecMasterCode = saleDetailItem.RecMasterCode,
                        Tillid = saleDetailItem.Tillid,
                        Invoice = int.Parse(InvoiceNumber),
                        AccBarcode = saleDetailItem.Barcode,
                        AccDesc = saleDetailItem.ProductDescription,
                        AccSale = saleDetailItem.IsProductSale,
                        Notes = saleDetailItem.ItemNote,
                        ToRepDate = DateTime.Now,
                        PurchDate = saleDetailItem.PurchaseDate != null ? saleDetailItem.PurchaseDate.Value : DateTime.Now,
                        Supplier = saleDetailItem.SupplierName,
                        SalePrice = saleDetailItem.SalePrice,
                        PurchPrice = saleDetailItem.PurchasePrice,
                        BranchCode = short.Parse(saleDetailItem.BranchCode),
                        SuppProdCode = saleDetailItem.ProductCode,
                        SalesTax = saleDetailItem.SalesTax,
                        Discount = saleDetailItem.Discount != null ? saleDetailItem.Discount.Value : 0,
                        Gst = saleDetailItem.Gst,
                        IsDocketPrinted = saleDetailItem.IsDocketPrinted,
                        MeasuredQty = saleDetailItem.MeasuredQty != null ? saleDetailItem.MeasuredQty : 0,
                        SystemStatus = saleDetailItem.SystemStatus != null? saleDetailItem.SystemStatus : 0,
                        StatusId = saleDetailItem.ItemStatus == 0 ? 0 : saleDetailItem.ItemStatus,
                        LastUpdated = saleDetailItem.LastUpdated != null ? (DateTime?)saleDetailItem.LastUpdated.Value : null,
                        RfndCode = saleDetailItem.RefundDetailCode != null ? (int?)saleDetailItem.RefundDetailCode.Value:null,
                        RfndInvoice = saleDetailItem.RefundInvoiceNumber != null? (int?)saleDetailItem.RefundInvoiceNumber.Value:null,
                        ModifiedDateUTC = DateTime.UtcNow,
                        SalesubDetails = new System.Data.Linq.EntitySet<SalesSubDetails>()
                    };

                    try
                    {
                        this.ClientContext.SaleDetails.InsertOnSubmit(saleDetails);
                        this.ClientContext.SubmitChanges();

                        // Read after SubmitChanges, once the database has filled in the generated
                        // key.
                        SaledetailsCode = saleDetails.Code;

                        LogFile SaleDetailLogFileinformation = LogActivityExtension.LogEntryAction(LogAction.SalesInvoiceLineAdded, GlobalEnumerationSettings.ScreenType.Sales, LogActivityExtension.SaleDetailLogDetails(saleDetails), GlobalEnumerationSettings.GlobalReasonType.Add,  !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                        if (SaleDetailLogFileinformation != null)
                        {
                            this.ClientContext.LogFiles.InsertOnSubmit(SaleDetailLogFileinformation);
                            this.ClientContext.SubmitChanges();
                        }

                    }
                    catch (Exception)
                    {
                        // Same rollback-and-null exit as the header, so the remaining lines are
                        // not attempted.
                        if (ts != null)
                        {
                            ts.Dispose();
                            return null;
                        }
                    }

                    #region Sales Subline section

                    if (issubLine)
                    {
                        List<SalesSubDetails> itemSubdetails = new List<SalesSubDetails>();

                        // AddRange runs the Select at once, so SaledetailsCode already holds this
                        // line's key. Each sub-line keeps the Code the caller supplied. A null
                        // ProductItemName throws on Trim outside any try. The username fallback
                        // here uses IsNullOrEmpty, so a whitespace-only username is kept as given.
                        itemSubdetails.AddRange(saleDetailItem.SalesSubLineList.Select(subitem => new SalesSubDetails
                        {
                            Code = subitem.Code,
                            InvoiceNumber = int.Parse(InvoiceNumber),
                            SaleDetailCode = SaledetailsCode,
                            ProductItemName = subitem.ProductItemName.Trim(),
                            ProductBarcode = subitem.ProductBarcode,
                            ProductGroupName = subitem.ProductGroupName,
                            ItemType = subitem.ItemType,
                            ItemStatus = subitem.ItemStatus,
                            SalePrice = subitem.SalePrice,
                            ProductGST = subitem.ProductGST,
                            CreatedBy = !string.IsNullOrEmpty(username) ? username:"Api",
                            CreatedDate = DateTime.Now,
                            LastUpdated = DateTime.Now,
                            ModifiedDateUTC = DateTime.UtcNow
                        }));

                        if (itemSubdetails != null && itemSubdetails.Count > 0)
                        {
                            // All sub-lines go in one submit, with no try around it, so a failure
                            // here propagates out of the method.
                            this.ClientContext.SalesSubDetails.InsertAllOnSubmit(itemSubdetails);
                            this.ClientContext.SubmitChanges();

                            //sales Sub Line log activites information
                            List<Publicmodels.PublicModelInformation.UserLogActivity> logitemsfinalResult = LogActivityExtension.SalesSubLineLogDetails(itemSubdetails, LogAction.SalesSubLineAdd, GlobalEnumerationSettings.GlobalReasonType.Add.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "", !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                            // The helper builds activity entries for the sub-lines, and they are
                            // converted to log rows and saved together only when some came back.
                            if (logitemsfinalResult != null && logitemsfinalResult.Count > 0)
                            {
                                List<LogFile> logitemsresults = LogActivityExtension.LogFileListByUserActivityList(logitemsfinalResult);
                                this.ClientContext.LogFiles.InsertAllOnSubmit(logitemsresults);
                                this.ClientContext.SubmitChanges();
                            }

                        }
                    }

                    #endregion

                    #region Sale combo section

                    // A combo is written only when the line has combo information with at least
                    // one item. ComboItemList must be non-null whenever SalesComboInformation is
                    // set, because Count is read directly.
                    if (saleDetailItem.SalesComboInformation != null && saleDetailItem.SalesComboInformation.ComboItemList.Count > 0)
                    {
                        // ParentBarCode is trimmed and must be non-null; the other header values
                        // are copied as supplied.
                        var combodata = saleDetailItem.SalesComboInformation;
                        //Create SalesComboHeader Entry
                        string itemParentBarCode = combodata.ParentBarCode.Trim();
                        decimal retailPrice = combodata.RetailPrice;
                        int segmentCodeho = combodata.SegmentCode;
                        decimal itaxamount = combodata.TaxAmount;
                        string combitembarcode = combodata.ItemBarCode;
                        // The combo header links to its line through SaledetailsCode and stores
                        // the invoice number as text, unlike the integer Invoice on the header and
                        // line rows.
                        SalesComboHeader Salescomboheaderobject = new SalesComboHeader
                        {
                            SaleDetailCode = SaledetailsCode,
                            InvoiceNumber = InvoiceNumber,
                            ItemParentBarCode = itemParentBarCode,
                            SegmentCode = segmentCodeho,
                            TaxAmount = itaxamount,
                            ItemBarcode = combitembarcode,
                            RetailPrice = retailPrice
                        };

                        try
                        {
                            this.ClientContext.SalesComboHeader.InsertOnSubmit(Salescomboheaderobject);
                            // Submitted alone so Salescomboheaderobject.Code is generated before
                            // the items that reference it are built.
                            this.ClientContext.SubmitChanges();

                            LogFile SalesComboHeaderLogFileinformation = LogActivityExtension.LogEntryAction(LogAction.SalesComboHeaderAdd, GlobalEnumerationSettings.ScreenType.Sales, LogActivityExtension.SalesComboHeaderLogDetails(Salescomboheaderobject), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                            if (SalesComboHeaderLogFileinformation != null)
                            {
                                this.ClientContext.LogFiles.InsertOnSubmit(SalesComboHeaderLogFileinformation);
                                this.ClientContext.SubmitChanges();
                            }
                        }
                        catch (Exception)
                        {
                            if (ts != null)
                            {
                                ts.Dispose();
                                return null;
                            }
                        }
                        //Sales ComboItems Informtion

                        List<SaleComboItem> salesComboItemList = new List<SaleComboItem>();

                        // AddRange enumerates the Select right after the header submit, so each
                        // item captures the header's generated Code; all items share the invoice
                        // number as text.
                        salesComboItemList.AddRange(combodata.ComboItemList.Select(comboItem => new SaleComboItem
                        {
                            ComboHeaderCode = Salescomboheaderobject.Code,
                            InvoiceNumber = InvoiceNumber,
                            SegmentCode = comboItem.SegmentationCode,
                            CategoryName = comboItem.CategoryName,
                            ComboShortName = comboItem.ComboShortName

                        }));



                        try
                        {
                            //Save sales combo list
                            this.ClientContext.SaleComboItem.InsertAllOnSubmit(salesComboItemList);
                            // Items and their log rows are saved in separate submits, and a
                            // failure in either rolls back and returns null.
                            this.ClientContext.SubmitChanges();

                            //sales combo line log activites information
                            List<Publicmodels.PublicModelInformation.UserLogActivity> logfinalResult = LogActivityExtension.SaleComboItemLogDetails(salesComboItemList, LogAction.SalesComboItemsAdd, GlobalEnumerationSettings.GlobalReasonType.Add.ToString(), !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "");
                            // This path converts activities with the class's own
                            // LogFileListByUserActivityList and passes no super user id, unlike
                            // the sub-line logs.
                            if (logfinalResult != null && logfinalResult.Count > 0)
                            {
                                List<LogFile> logresults = new List<LogFile>();
                                logresults.AddRange(LogFileListByUserActivityList(logfinalResult));
                                if (logresults != null && logresults.Count > 0)
                                {
                                    this.ClientContext.LogFiles.InsertAllOnSubmit(logresults);
                                    this.ClientContext.SubmitChanges();
                                }
                            }

                        }
                        catch (Exception)
                        {
                            // Unlike the other handlers, this one disposes without a null check
                            // before returning null.
                            ts.Dispose();
                            return null;
                        }
                    }

                    #endregion
                }

                #endregion


                try
                {
                    //Complete the transcation
                    ts.Complete();
                    // Returning inside the using disposes the completed scope, which commits all
                    // the writes above.
                    return InvoiceNumber;
                }
                catch (Exception)
                {
                    // If Complete throws, the method returns an empty string rather than null, so
                    // callers can tell a commit failure from a failed insert.
                    if (ts != null)
                    {
                        ts.Dispose();
                        return string.Empty;
                    }
                }
            }
            return string.Empty;
        }
    }
}
