/*
 * Adds one sale line to an existing invoice inside a single TransactionScope, after optionally
 * inserting or updating the invoice's customer and refreshing the invoice header. The steps run in
 * a fixed order: resolve the service resource, save the customer, save the header, insert the
 * line, then its sublines, then any combo header and combo items, writing activity log rows after
 * each save. Later rows depend on keys generated by earlier saves. The customer code feeds the
 * header, the line code feeds the sublines and the combo header, and the combo header code feeds
 * the combo items. Any caught failure disposes the scope without completing it, so every write
 * rolls back and 0 is returned; otherwise the new line's code is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Linq;
using System.Transactions;
using ValsaVex.Db;
using System.Data.Linq;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.CardFile.Entity;
using ValsaVex.Sales.Data;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.LogActivities;
using ValsaVex.Tool.GlobalEnumeration;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Returns the generated code of the inserted sale line, or 0 when a caught save fails. The
        /// more-than-one-line check, a missing header and an unparsable branch code surface as
        /// exceptions instead. Only SaleDetails[0] is read, so the entity must carry exactly one
        /// detail line, and the invoice header must already exist.
        /// </summary>
        public int AddSaleInvoiceLineItemV2(Entity.SalesControlEntity salescontrolentry)
        {
            // More than one detail line is rejected up front, before any query runs or the
            // transaction starts.
            if (salescontrolentry.SaleDetails.Count > 1)
            {
                throw new InvalidOperationException("Invalid sales entry submited for creation!.");
            }

            var context = ClientContext;

            var saleentry = salescontrolentry;
            var InvoiceNumber = saleentry.Invoice;
            // Stays 0 until the line row is submitted; it then holds the line's generated Code and
            // becomes the method's return value.
            int SaleLineCode = 0; 
            var SaleLocation =  saleentry.SaleLocation;
            DateTime? saledate = saleentry.SaleDate;
            var SalesRep = saleentry.SalesRep;
            string Notes = saleentry.NotesInv;
            decimal TotalSalePrice = saleentry.TotalSalePrice;
            decimal TotalPaymentAmount = saleentry.TotalPaymentAmount;
            decimal TotalDiscount = saleentry.TotalDiscount;
            var Status = saleentry.InvStatus;
            string InternalReference = saleentry.InternalRef;
            decimal? TotalTaxAmount = saleentry.TotalTaxAmount;
            var InvoiceDeliveryStatus = saleentry.InvoiceDeliveryStatus;
            DateTime? DeliveryDate = saleentry.InvoiceDeliveryDate;
            Entity.SalesResourceEntity _serviceResourceInfo = saleentry.SalesResourceInformation;
            // The resource type name and category are written to the header. If no resource
            // information resolves, they stay empty and 0, and the header then gets
            // ResourceCategory "0".
            string servicetypename = string.Empty;
            int servicecategoryid = 0;

            // Without a customer, CustomerIdLine stays 0, so a header update sets CustomerId to 0.
            bool HasCustomerLink = saleentry.Customer != null;


            int CustomerIdLine = 0;
            // Every SubmitChanges below runs in this scope. Leaving it without Complete, by an
            // early return or a thrown exception, rolls all of them back.
            using (var tscope = new TransactionScope())
            {
                // SingleOrDefault gives null when no header has this invoice number and throws if
                // several do. The null case is checked only after the customer work, and the throw
                // there still rolls that work back.
                SaleControl saleheader = context.SaleControls
                   .Where(SaleControlPredicate.InvoiceNumberIs(InvoiceNumber.ToString()))
                   .SingleOrDefault();

                // The resource lookup happens only when resource information is given with a
                // positive header code.
                if (_serviceResourceInfo != null && _serviceResourceInfo.ResourceHeaderCode > 0)
                {
                    // First tries a resource under that header whose name matches the requested
                    // one.
                    Booking.TblResource _serviceResource = context.BookingResource
                        .Where(Booking.Data.BookingPredicate.HeaderId(_serviceResourceInfo.ResourceHeaderCode))
                        .Where(Booking.Data.BookingPredicate.IsCatNameExists(_serviceResourceInfo.ResourceName)).SingleOrDefault();
                    if (_serviceResource != null)
                    {
                        servicetypename = _serviceResource.ResourceName;
                        servicecategoryid = _serviceResource.ResourceCatID;
                    }
                    //if for priority purposes.if partial resource information found just like change resource
                    //in booking we assign only a headerid
                    if (_serviceResource == null)
                    {
                        var header = context.BookingHeader.Where(Booking.Data.BookingPredicate.IsHeaderExistById(_serviceResourceInfo.ResourceHeaderCode)).SingleOrDefault();
                        if (header != null)
                        {
                            servicetypename = string.Empty;
                            // In the fallback, the header's own id stands in as the category, with
                            // an empty type name. For example, header code 7 with an unmatched
                            // resource name gives ResourceType "" and a ResourceCategory equal to
                            // header 7's ResoruceHeaderID.
                            servicecategoryid = header.ResoruceHeaderID;
                        }
                    }
                }
                if (HasCustomerLink)
                {
                    CardFile.Entity.CustomerEntity _entity = saleentry.Customer;
                    // A customer code of 0 marks a customer to be created; any other code names an
                    // existing row to overwrite.
                    Boolean IsNewCustomer = _entity.Code == 0;
                    CardFile.Data.Customers customerentry = null;
                    if (IsNewCustomer)
                    {
                        //new
                        customerentry = new CardFile.Data.Customers
                        {
                            Name = _entity.FirstName,
                            Surname = _entity.LastName,
                            Add = _entity.Add,                            
                            Add1 = String.Empty,
                            Add2 = String.Empty,
                            PCode = String.IsNullOrWhiteSpace(_entity.PCode) ? String.Empty : _entity.PCode,
                            Sub = String.IsNullOrWhiteSpace(_entity.Suburb) ? string.Empty : _entity.Suburb,
                            State = String.IsNullOrWhiteSpace(_entity.State) ? string.Empty : _entity.State,
                            Country = String.IsNullOrWhiteSpace(_entity.Country) ? string.Empty : _entity.Country,

                            CoEmail = _entity.CoEmail
                            , CoName = _entity.CoName
                            , Notes = String.IsNullOrWhiteSpace(_entity.Notes) ? string.Empty : _entity.Notes
                            , CustMob = String.IsNullOrWhiteSpace(_entity.CustMob) ? string.Empty : _entity.CustMob
                            , TradingAs = String.IsNullOrWhiteSpace(_entity.TradingAs) ? string.Empty : _entity.TradingAs.Trim()
                            , DateCreatedSecondary = DateTime.Now
                            , OnAccount = false,
                            Inactive = false
                            ,DateCreated = DateTime.Now,
                            ModifiedDate = DateTime.Now
                        };
                        //here save
                        try
                        {
                            // The insert is submitted on its own so LINQ to SQL fills in the
                            // generated Code, which then links the invoice header to this
                            // customer.
                            context.Customers.InsertOnSubmit(customerentry);
                            context.SubmitChanges();
                            CustomerIdLine = customerentry.Code;

                            //log activity
                            LogFile loguserActivity__saleman = LogActivityExtension.LogEntryAction(LogAction.AddCustomer, GlobalEnumerationSettings.ScreenType.Sales, customerentry.CustomerLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "");
                            // The log row is saved only when the helper returns one; a blank
                            // username is logged as "Api".
                            if (loguserActivity__saleman != null)
                            {
                                context.LogFiles.InsertOnSubmit(loguserActivity__saleman);
                                context.SubmitChanges();
                            }

                        }
                        catch (Exception)
                        {
                            // Disposing without Complete aborts the transaction before the failure
                            // value is returned.
                            tscope.Dispose();
                            return 0;
                        }
                    }
                    if (!IsNewCustomer)
                    {
                        //edit
                        customerentry = context.Customers.Where(CardFile.Data.CustomersPredicate.IdIs(_entity.Code)).SingleOrDefault();
                        // An unknown customer code ends the whole operation with 0 rather than
                        // creating a new customer.
                        if (customerentry == null)
                        {
                            tscope.Dispose();
                            return 0;
                        }
                        CustomerIdLine = _entity.Code;

                        //update
                        customerentry.Name = _entity.FirstName;
                        customerentry.Surname = _entity.LastName;
                        customerentry.Add = _entity.Add;
                        customerentry.Add1 = string.Empty;
                        customerentry.Add2 = string.Empty;
                        customerentry.PCode = String.IsNullOrWhiteSpace(_entity.PCode) ? string.Empty : _entity.PCode;
                        customerentry.Sub = String.IsNullOrWhiteSpace(_entity.Suburb) ? string.Empty : _entity.Suburb;
                        customerentry.State = String.IsNullOrWhiteSpace(_entity.State) ? string.Empty : _entity.State;
                        customerentry.Country = String.IsNullOrWhiteSpace(_entity.Country) ? string.Empty : _entity.Country;

                        customerentry.CoEmail = _entity.CoEmail;
                        customerentry.CoName = _entity.CoName;
                        customerentry.Notes = String.IsNullOrWhiteSpace(_entity.Notes) ? string.Empty : _entity.Notes;
                        customerentry.CustMob = String.IsNullOrWhiteSpace(_entity.CustMob) ? string.Empty : _entity.CustMob;
                        customerentry.TradingAs = String.IsNullOrWhiteSpace(_entity.TradingAs) ? string.Empty : _entity.TradingAs.Trim();

                        // DateCreatedSecondary takes the stored creation date, falling back to now
                        // only when none exists. DateCreated itself keeps any value it already
                        // has.
                        customerentry.DateCreatedSecondary = customerentry.DateCreated ?? DateTime.Now;
                        // Saving a customer through a sale always clears the on-account flag and
                        // marks the customer active.
                        customerentry.OnAccount = false;
                        customerentry.Inactive = false;
                        customerentry.DateCreated = customerentry.DateCreated ?? DateTime.Now;
                        customerentry.ModifiedDate = DateTime.Now;

                        //here update
                        try
                        {
                            // The loaded row is tracked by the context, so SubmitChanges writes
                            // the property changes made above.
                            context.SubmitChanges();
                            CustomerIdLine = customerentry.Code;
                        }
                        catch (Exception)
                        {
                            tscope.Dispose();
                            return 0;
                        }
                    }
                }
                // A missing invoice header is an error. It is thrown inside the scope, so the
                // customer insert or update above is rolled back too.
                if (saleheader == null)
                {
                    throw new InvalidOperationException("Sales header canot be null");
                }

                //client timezone
                DateTimeOffset _requestClientUTc = Tool.Helper.DateTimeDayOfMonthHelper.ObtainCurrentUTC();
                // Header fields are overwritten only when the stored ModifiedDateUTC is not later
                // than the current UTC time, with both values passed through DateTimeOffsetHelper.
                // Otherwise the header keeps its stored values.
                bool IsSalesUpdateAllowed = Tool.Helper.DateTimeDayOfMonthHelper.DateTimeOffsetHelper(saleheader.ModifiedDateUTC) <= Tool.Helper.DateTimeDayOfMonthHelper.DateTimeOffsetHelper(_requestClientUTc);
                
                if (IsSalesUpdateAllowed)
                {
                    saleheader.LastUpdated = DateTime.Now;
                    // Stamps a fresh UTC modification time, which the check above compares against
                    // on later calls.
                    saleheader.ModifiedDateUTC = DateTime.UtcNow;
                    saleheader.ResourceCategory = servicecategoryid.ToString();
                    saleheader.ResourceType = servicetypename;
                    saleheader.CreatedBy = !string.IsNullOrWhiteSpace(username) ? username : "Api";
                    saleheader.SaleDate = saleentry.SaleDate;
                    // short.Parse throws for a non-numeric or out-of-range branch code. That
                    // exception escapes the method and rolls back the scope.
                    saleheader.BranchCode = short.Parse(saleentry.BranchCode);
                    saleheader.CustomerId = CustomerIdLine;
                    saleheader.Invoice = saleentry.Invoice;
                    saleheader.InvoiceDeliveryDate = saleentry.InvoiceDeliveryDate;
                    saleheader.InvoiceDeliveryStatus = saleentry.InvoiceDeliveryStatus;
                    saleheader.InvStatus = saleentry.InvStatus; 
                    saleheader.IsSaleExtracted = saleentry.IsSaleExtracted;
                    saleheader.NotesInv = saleentry.NotesInv;
                    saleheader.OrderNo = saleentry.OrderNo;
                    saleheader.PromoType = saleentry.PromoType;
                    saleheader.SaleInd = saleentry.SaleInd;
                    saleheader.SaleLocation = saleentry.SaleLocation;
                    saleheader.SalesRep = saleentry.SalesRep;
                    saleheader.TotalDiscountAmount = saleentry.TotalDiscount;
                    saleheader.TotalPaymentAmount = saleentry.TotalPaymentAmount;
                    saleheader.TotalSalePrice = saleentry.TotalSalePrice;
                    // A null tax total is stored as 0.
                    saleheader.TotalTaxAmount = saleentry.TotalTaxAmount ?? 0;
                    saleheader.RecMasterCode = saleentry.RecMasterCode;
                    saleheader.Tillid = saleentry.Tillid;
                }

                try
                {
                    // Submit and the edit log entry run even when the header fields were not
                    // updated.
                    context.SubmitChanges();
                    //log activity
                    LogFile loguserActivity__salehead = LogActivityExtension.LogEntryAction(LogAction.SalesInvoiceEdit, GlobalEnumerationSettings.ScreenType.Sales, saleheader.SaleControlHeaderLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Edit, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "");
                    if (loguserActivity__salehead != null)
                    {
                        context.LogFiles.InsertOnSubmit(loguserActivity__salehead);
                        context.SubmitChanges();
                    }
                }
                catch (Exception)
                {
                    tscope.Dispose();
                    return 0;
                }

                //this should new line
                if (saleheader != null && saleheader.Code > 0)
                {
                    // Reached only for a header with a positive Code. Only the first detail line
                    // is read.
                    Entity.SaleDetailsEntity _saleLine = saleentry.SaleDetails[0];
                    // Sublines are written only when the list is non-null and non-empty.
                    bool syncsalesublines = _saleLine.SalesSubLineList != null && _saleLine.SalesSubLineList.Count > 0;
                    // Nullable inputs get defaults here: a missing purchase date becomes now, and
                    // a missing discount, measured quantity or system status becomes 0. The line's
                    // branch code is parsed with short.Parse outside any try, so a bad value
                    // throws and rolls back the scope.
                    var salesLine = new Data.SaleDetails
                    {
                        Invoice = saleheader.Invoice,
                        AccBarcode = _saleLine.Barcode,
                        AccDesc = _saleLine.ProductDescription,
                        AccSale = _saleLine.IsProductSale,
                        Notes = _saleLine.ItemNote,
                        ToRepDate = DateTime.Now,
                        PurchDate = _saleLine.PurchaseDate ?? DateTime.Now,
                        PurchPrice = _saleLine.PurchasePrice,
                        SalesTax = _saleLine.SalesTax,
                        SalePrice = _saleLine.SalePrice,
                        IsDocketPrinted = _saleLine.IsDocketPrinted,
                        Discount = _saleLine.Discount ?? 0,
                        MeasuredQty = _saleLine.MeasuredQty ?? 0,
                        SystemStatus = _saleLine.SystemStatus ?? 0,
                        StatusId = _saleLine.ItemStatus,
                        BranchCode = short.Parse(_saleLine.BranchCode),
                        Supplier = _saleLine.SupplierName,
                        SuppProdCode = _saleLine.ProductCode,
                        Gst = _saleLine.Gst,
                        LastUpdated = _saleLine.LastUpdated,
                        RecMasterCode = _saleLine.RecMasterCode,
                        Tillid = _saleLine.Tillid,
                        ModifiedDateUTC = DateTime.UtcNow,
                        SalesubDetails = new EntitySet<Data.SalesSubDetails>()//no default
                    };

                    Data.SaleDetails saledetailparent = salesLine;
                    try
                    {
                        // The line is submitted before the sublines and combo rows so that it gets
                        // the generated Code they must reference.
                        context.SaleDetails.InsertOnSubmit(saledetailparent);
                        context.SubmitChanges();

                        //---get the line code of this entry
                        SaleLineCode = saledetailparent.Code;

                        //log activity
                        LogFile loguserActivity__saleLineadd = LogActivityExtension.LogEntryAction(LogAction.SalesInvoiceLineAdded, GlobalEnumerationSettings.ScreenType.Sales, saledetailparent.SaleDetailLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "");
                        if (loguserActivity__saleLineadd != null)
                        {
                            context.LogFiles.InsertOnSubmit(loguserActivity__saleLineadd);
                            context.SubmitChanges();
                        }


                       
                        //Add also the sub line
                        if(syncsalesublines)
                        {
                            // Each subline links to the new line through SaleDetailCode and the
                            // invoice number, rather than through the line's empty SalesubDetails
                            // set.
                            List<Data.SalesSubDetails> sublines = new List<Data.SalesSubDetails>();
                            sublines.AddRange(_saleLine.SalesSubLineList.Select(sitem=> new Data.SalesSubDetails
                                { 
                                    Code = 0,
                                    InvoiceNumber = InvoiceNumber,
                                    SaleDetailCode = SaleLineCode,
                                    ItemStatus = sitem.ItemStatus,
                                    ItemType = sitem.ItemType,
                                    ProductBarcode = sitem.ProductBarcode,
                                    ProductGroupName = sitem.ProductGroupName,
                                    ProductGST = sitem.ProductGST,
                                    ProductItemName = sitem.ProductItemName,
                                    SalePrice = sitem.SalePrice,
                                    CreatedBy = string.IsNullOrWhiteSpace(username) ? "Api" : username,
                                    CreatedDate = DateTime.Now,
                                    LastUpdated = DateTime.Now,
                                    ModifiedDateUTC = DateTime.UtcNow
                                }));
                            if (sublines !=null && sublines.Count>0)
                            {
                                //add sublines twin
                                try
                                {
                                    // All sublines are inserted in one SubmitChanges. Their
                                    // activity entries are then built and converted into log rows.
                                    context.SalesSubDetails.InsertAllOnSubmit(sublines);
                                    context.SubmitChanges();

                                    //log activity
                                   List<UserLogActivity> useractivitylog_salesub_list = 
                                       LogActivityExtension.SalesSubLineLogDetails(sublines,LogAction.SalesSubLineAdd, GlobalEnumerationSettings.GlobalReasonType.Add.ToString(),
                                       !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "");


                                       if (sublines != null && sublines.Count > 0)
                                       {
                                           //here add activity log
                                           List<LogFile> loglist = LogActivityExtension.LogFileListByUserActivityList(useractivitylog_salesub_list);
                                           // Log rows are saved only when the conversion yields
                                           // any.
                                           if (loglist !=null && loglist.Count >0)
                                           {
                                               try
                                               {
                                                   context.LogFiles.InsertAllOnSubmit(loglist);
                                                   context.SubmitChanges();
                                               }
                                               catch (Exception)
                                               {

                                                   if (tscope != null)
                                                   {
                                                       // A failed subline log save also aborts the line,
                                                       // the header and the customer changes.
                                                       tscope.Dispose();
                                                       return 0;
                                                   }
                                               }
                                           }
                                       }


                                }
                                catch (Exception)
                                {

                                    if (tscope != null)
                                    {
                                        tscope.Dispose();
                                        return 0;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure while saving the line, its log entry or its sublines aborts
                        // everything with 0.
                        tscope.Dispose();
                        return 0;
                    }

                    //sales combo info
                    if (_saleLine.SalesComboInformation != null && _saleLine.SalesComboInformation.ComboItemList.Count > 0)
                    {

                        // Combo rows are written only when combo information is present with at
                        // least one item.
                        Entity.SalesComboInformation comboinfoentry = _saleLine.SalesComboInformation;

                        // The combo header points at the new line through SaleDetailCode. It must
                        // be submitted before the items so that its generated Code exists.
                        var salecombo_header = new Data.SalesComboHeader
                        {
                            SaleDetailCode = SaleLineCode,
                            InvoiceNumber = InvoiceNumber.ToString(),
                            ItemParentBarCode = comboinfoentry.ParentBarCode,
                            RetailPrice = comboinfoentry.RetailPrice,
                            ItemBarcode = comboinfoentry.ItemBarCode,
                            SegmentCode = comboinfoentry.SegmentCode,
                            TaxAmount = comboinfoentry.TaxAmount
                        };

                        Data.SalesComboHeader salehcombo_item = salecombo_header;
                        try
                        {
                            context.SalesComboHeader.InsertOnSubmit(salehcombo_item);
                            context.SubmitChanges();

                            //log activity
                            LogFile loguserActivity__salescomboheaderadd = LogActivityExtension.LogEntryAction(LogAction.SalesComboHeaderAdd, GlobalEnumerationSettings.ScreenType.Sales, salehcombo_item.SalesComboHeaderLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "Api");
                            // This log entry is saved only when the helper returns one.
                            if (loguserActivity__salescomboheaderadd != null)
                            {
                                context.LogFiles.InsertOnSubmit(loguserActivity__salescomboheaderadd);
                                context.SubmitChanges();
                            }
                        }
                        catch (Exception)
                        {
                            if (tscope != null)
                            {
                                tscope.Dispose();
                            }
                            return 0;
                        }

                        //sales combo item
                        List<Data.SaleComboItem> salescomboitems = new List<Data.SaleComboItem>();

                        // Items are first built with ComboHeaderCode 0 and get the real header
                        // code in the loop that follows.
                        foreach (Entity.SalesComboItems item in comboinfoentry.ComboItemList)
                        {
                            string categoryname = item.CategoryName;
                            string shortname = item.ComboShortName;
                            int segmentcode = item.SegmentationCode;
                            salescomboitems.Add(new Data.SaleComboItem
                            {
                                ComboHeaderCode = 0,
                                InvoiceNumber = InvoiceNumber.ToString(),
                                SegmentCode = segmentcode,
                                CategoryName = categoryname,
                                ComboShortName = shortname
                            });
                        }

                        foreach (Data.SaleComboItem item in salescomboitems)
                        {
                            // salecombo_header and salehcombo_item are the same object, so this is
                            // the Code generated by the combo header insert above.
                            item.ComboHeaderCode = salecombo_header.Code;
                        }

                        try
                        {
                            // All combo items are inserted in one SubmitChanges, followed by their
                            // log rows.
                            context.SaleComboItem.InsertAllOnSubmit(salescomboitems);
                            context.SubmitChanges();

                            //log activity
                            List<UserLogActivity> useractivitylog_salecombio_list = LogActivityExtension.SaleComboItemLogDetails(salescomboitems, LogAction.SalesComboItemsAdd, "Add", !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "");
                            if (useractivitylog_salecombio_list != null && useractivitylog_salecombio_list.Count > 0)
                            {
                                //here add activity log
                                List<LogFile> loglist = LogActivityExtension.LogFileListByUserActivityList(useractivitylog_salecombio_list);
                                if (loglist != null && loglist.Count > 0)
                                {
                                    context.LogFiles.InsertAllOnSubmit(loglist);
                                    context.SubmitChanges();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            if (tscope != null)
                            {
                                tscope.Dispose();
                            }
                            // A failure in the combo item or log saves aborts the line, sublines,
                            // combo header and header changes together.
                            return 0;
                        }
                    }
                }

                try
                {
                    // Complete lets the using block commit on dispose. If the header had no
                    // positive Code, no line is added, SaleLineCode is still 0, and the customer
                    // and header changes commit anyway.
                    tscope.Complete();
                    return SaleLineCode;
                }
                catch (Exception)
                {
                    // A failure while completing is also reported as 0.
                    tscope.Dispose();
                    return 0;
                }
            }
        }
    }
}
