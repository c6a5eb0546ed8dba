/*
 * Writes sales invoices to the database inside transaction scopes. Each creating method asks
 * NewInvoiceNumberByBranchCode for the next running number, joins it to the branch code's digits
 * to form the invoice number, and stamps that number on the sale header and on every line before
 * submitting. CreateSalesDetailsWithList builds the header, lines, combo rows, a new customer when
 * needed and activity-log rows from a transfer object. CreateSalesInvoice and CreateSalesInvoices
 * insert a ready SaleControl with its SaleDetails, and the latter also deletes matching stock
 * rows. Two read helpers return stock rows for a barcode at a branch and check whether an invoice
 * has lines to extract.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using ValsaVex.Booking;
using ValsaVex.Booking.Data;
using ValsaVex.CardFile.Data;
using ValsaVex.CardFile.Entity;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance;
using ValsaVex.Publicmodels;
using ValsaVex.Sales.Data;
using ValsaVex.Sales.Entity;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool.GlobalEnumeration;
using System.Data.Linq.SqlClient;
using System.Data.SqlClient;
using ValsaVex.Publicmodels.PublicModelInformation;
using SaleControl = ValsaVex.Sales.Data.SaleControl;

#endregion

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {



        /// <summary>
        /// Builds and saves a whole invoice from a transfer object and returns the invoice number
        /// as a string, or null when any guarded insert fails. Order matters: the resource and
        /// customer are resolved first, then the header is inserted, then each line and its combo
        /// rows, because each later row needs keys or numbers from the earlier ones.
        /// </summary>
        public string CreateSalesDetailsWithList(SalesControlEntity salesinformation)
        {
            // Stays empty until the invoice number is built, and is only handed back after the
            // scope has been completed.
            string invoice = string.Empty;
            // The one context used for every lookup and insert below, so all SubmitChanges calls
            // in this method run while the scope opened at 63 is ambient.
            var context = ClientContext;

            var BranchCode = salesinformation.BranchCode;
            var SaleLocation = salesinformation.SaleLocation;
            var SaleDate = salesinformation.SaleDate;
            var SalesRep = salesinformation.SalesRep;
            var NotesInv = salesinformation.NotesInv;
            // Stays 0 when the transfer object carries no customer, and that 0 is what the header
            // stores.
            var CustomerId = 0;
            var TotalSalePrice = salesinformation.TotalSalePrice;
            var TotalPaymentAmount = salesinformation.TotalPaymentAmount;
            var TotalDiscount = salesinformation.TotalDiscount;
            var InvStatus = salesinformation.InvStatus;
            var InternalRef = salesinformation.InternalRef;
            var TotalTaxAmount = salesinformation.TotalTaxAmount;
            int RecMasterCode = salesinformation.RecMasterCode;
            int Tillid = salesinformation.Tillid;
            int InvoiceDeliveryStatus = salesinformation.InvoiceDeliveryStatus;
            // Carries the nullable delivery date across as is, so a missing date stays null on the
            // header.
            DateTime? InvoiceDeliveryDate = salesinformation.InvoiceDeliveryDate == null ? (DateTime?)null : salesinformation.InvoiceDeliveryDate.Value;
            SalesResourceEntity salesResource = salesinformation.SalesResourceInformation;
            // These defaults, an empty type and category 0, are what the header gets when no
            // resource is given or neither lookup finds a row; the category is later stored as the
            // string "0".
            string sResourceType = string.Empty;
            int sResourceCategory = 0;

            // Nothing written below is committed unless ts.Complete runs at the end; every failure
            // branch disposes the scope without completing it, which rolls back the customer,
            // header, lines and log rows written so far.
            using (var ts = new TransactionScope())
            {
                // The resource is only looked up when a header code above zero is supplied.
                if (salesResource != null && salesResource.ResourceHeaderCode > 0)
                {

                    // Matches on both header id and resource name; if more than one row matches,
                    // SingleOrDefault throws, and because this lookup is outside any try block
                    // that exception leaves the method rather than producing null.
                    TblResource resourceInfo = context.BookingResource.Where(BookingPredicate.HeaderId(salesResource.ResourceHeaderCode))
                      .Where(BookingPredicate.IsCatNameExists(salesResource.ResourceName))
                      .SingleOrDefault();

                    if (resourceInfo != null)
                    {
                        sResourceType = resourceInfo.ResourceName;
                        sResourceCategory = resourceInfo.ResourceCatID;
                    }

                    // Fallback when no named resource matches: the header alone decides the
                    // category.
                    if (resourceInfo == null)
                    {

                        TblResourceHeader headerInfo =
                           context.BookingHeader.Where(BookingPredicate.IsHeaderExistById(salesResource.ResourceHeaderCode))
                              .SingleOrDefault();

                        if (headerInfo != null)
                        {
                            sResourceType = string.Empty;
                            // The header's own id becomes the category and the type stays empty,
                            // so a header with id 7 and no matching resource gives ResourceType ""
                            // and ResourceCategory "7".
                            sResourceCategory = headerInfo.ResoruceHeaderID;


                        }
                    }
                }
                // A customer is only resolved when one is supplied; a supplied customer whose Code
                // is not found is created as a new account.
                if (salesinformation.Customer != null)
                {
                    Customers customerinformation =
                          context.Customers
                              .Where(CustomersPredicate.IdIs(salesinformation.Customer.Code))
                              .SingleOrDefault();

                    if (customerinformation != null)
                    {
                        CustomerId = customerinformation.Code;
                    }
                    else
                    {
                        CustomerEntity p = salesinformation.Customer;

                        // Optional text fields that are null or whitespace are stored as empty
                        // strings, TradingAs is also trimmed, and Add, CoEmail and CoName are
                        // copied exactly as given.
                        Customers newcustomeraccount = new Customers
                        {

                            Name = p.FirstName,
                            Surname = p.LastName,
                            Add = p.Add,
                            Add1 = string.Empty,
                            Add2 = string.Empty,
                            PCode = (string.IsNullOrWhiteSpace(p.PCode) ? string.Empty : p.PCode),
                            Sub = (string.IsNullOrWhiteSpace(p.Suburb) ? string.Empty : p.Suburb),
                            State = (string.IsNullOrWhiteSpace(p.State) ? string.Empty : p.State),
                            Country = (string.IsNullOrWhiteSpace(p.Country) ? string.Empty : p.Country),
                            CoEmail = p.CoEmail,
                            CoName = p.CoName,
                            Notes = (string.IsNullOrWhiteSpace(p.Notes) ? string.Empty : p.Notes),
                            CustMob = (string.IsNullOrWhiteSpace(p.CustMob) ? string.Empty : p.CustMob),
                            TradingAs = (string.IsNullOrWhiteSpace(p.TradingAs) ? string.Empty : p.TradingAs.Trim())
                             ,
                            DateCreatedSecondary = DateTime.Now,
                            OnAccount = false,
                            Inactive = false,
                            DateCreated = DateTime.Now,
                            ModifiedDate = DateTime.Now,

                        };

                        try
                        {
                            // The customer row is submitted on its own before the invoice exists,
                            // so CustomerId can be read from the Code the submit writes back to
                            // the entity.
                            context.Customers.InsertOnSubmit(newcustomeraccount);
                            context.SubmitChanges();
                            CustomerId = newcustomeraccount.Code;

                            // The log row records the new customer's details and falls back to the
                            // user name "Api" and an empty branch when those are blank.
                            LogFile logFile1 = LogAction.AddCustomer
                                   .LogEntryAction(GlobalEnumerationSettings.ScreenType.Sales,
                                       newcustomeraccount.CustomerLogDetails(),
                                       GlobalEnumerationSettings.GlobalReasonType.Add,
                                       String.IsNullOrWhiteSpace(username) ? "Api" : username,
                                       String.IsNullOrWhiteSpace(branchcode) ? "" : branchcode,
                                       string.Empty);


                            // A log row is only saved when LogEntryAction returns one; a null
                            // entry is skipped without failing the sale.
                            if (logFile1 != null)
                            {
                                context.LogFiles.InsertOnSubmit(logFile1);
                                context.SubmitChanges();
                            }

                        }
                        catch (Exception)
                        {
                            // Disposing the scope here, before returning, rolls back the partly
                            // written work; the caller only sees null.
                            ts.Dispose();
                            return null;
                        }

                    }
                }

                // BranchCode must be a numeric string: int.Parse throws on anything else, and this
                // call sits outside any try block.
                int invoicenumber = NewInvoiceNumberByBranchCode(int.Parse(BranchCode));
                // The invoice is the branch code text followed by the running number, so branch
                // "101" with next number 43 gives "10143"; the parsed value 10143 is what every
                // row below stores.
                invoice = string.Format("{0}{1}", BranchCode, invoicenumber);

                // SaleLocation must not be null since it is trimmed here; a missing tax total is
                // stored as zero and the creator falls back to "Api".
                SaleControl print1 = new SaleControl
                {
                    RecMasterCode = RecMasterCode,
                    Tillid = Tillid,
                    SaleLocation = SaleLocation.Trim(),
                    BranchCode = Int16.Parse(BranchCode),
                    Invoice = Int32.Parse(invoice),
                    SaleDate = SaleDate,

                    SalesRep = SalesRep,

                    NotesInv = NotesInv,
                    CustomerId = CustomerId,

                    TotalSalePrice = TotalSalePrice,

                    TotalPaymentAmount = TotalPaymentAmount,
                    TotalDiscountAmount = TotalDiscount,
                    TotalTaxAmount = TotalTaxAmount == null ? decimal.Zero : TotalTaxAmount.Value,

                    InternalRef = InternalRef,
                    CreatedBy = !String.IsNullOrWhiteSpace(username) ? username : "Api",

                    LastUpdated = DateTime.Now,
                    ResourceType = sResourceType,
                    ResourceCategory = sResourceCategory.ToString(),

                    InvStatus = InvStatus,
                    InvoiceDeliveryStatus = InvoiceDeliveryStatus,

                    InvoiceDeliveryDate = InvoiceDeliveryDate,

                };

                // The header is submitted before any line so that a failure here stops the whole
                // invoice before lines are written.
                try
                {
                    context.SaleControls.InsertOnSubmit(print1);
                    context.SubmitChanges();

                    // The log details are read from print1 after the submit, so they reflect what
                    // was saved.
                    LogFile logFile = LogAction.SaleInvoiceAdd
                                    .LogEntryAction(GlobalEnumerationSettings.ScreenType.Sales,
                                        print1.SaleControlHeaderLogDetails(),
                                        GlobalEnumerationSettings.GlobalReasonType.Add,
                                        String.IsNullOrWhiteSpace(username) ? "Api" : username,
                                        String.IsNullOrWhiteSpace(branchcode) ? "" : branchcode,
                                        string.Empty);


                    if (logFile != null)
                    {
                        context.LogFiles.InsertOnSubmit(logFile);
                        context.SubmitChanges();
                    }
                }
                catch (Exception)
                {
                    ts.Dispose();
                    return null;
                }




                // Each line is submitted on its own rather than in one batch, because its combo
                // header needs pr1.Code from that submit.
                foreach (var pr in salesinformation.SaleDetails)
                {

                    // Every line gets the same parsed invoice number as the header, but its
                    // BranchCode comes from the line itself and must parse as a short.
                    SaleDetails pr1 = new SaleDetails
                    {
                        RecMasterCode = pr.RecMasterCode,
                        Tillid = pr.Tillid,
                        Invoice = Int32.Parse(invoice),
                        AccBarcode = pr.Barcode,
                        AccDesc = pr.ProductDescription,
                        AccSale = pr.IsProductSale,
                        Notes = pr.ItemNote,
                        ToRepDate = DateTime.Now,
                        Supplier = pr.SupplierName,
                        SalePrice = pr.SalePrice,
                        PurchDate = pr.PurchaseDate == null ? DateTime.Now : pr.PurchaseDate.Value,
                        PurchPrice = pr.PurchasePrice,
                        BranchCode = short.Parse(pr.BranchCode),
                        SalesTax = pr.SalesTax,
                        SuppProdCode = pr.ProductCode,
                        Gst = pr.Gst,
                        IsDocketPrinted = pr.IsDocketPrinted,

                        Discount = pr.Discount == null ? decimal.Zero : pr.Discount.Value,
                        MeasuredQty = pr.MeasuredQty == null ? decimal.Zero : pr.MeasuredQty.Value,
                        SystemStatus = pr.SystemStatus == null ? 0 : pr.SystemStatus.Value,
                        StatusId = pr.ItemStatus == 0 ? 0 : pr.ItemStatus,
                        LastUpdated = pr.LastUpdated == null ? (DateTime?)null : pr.LastUpdated.Value,
                        RfndCode = pr.RefundDetailCode == null ? (int?)null : pr.RefundDetailCode.Value,
                        RfndInvoice = pr.RefundInvoiceNumber == null ? (int?)null : pr.RefundInvoiceNumber.Value,

                    };
                    // A failed line or its log entry rolls back the header and all earlier lines
                    // as well.
                    try
                    {
                        context.SaleDetails.InsertOnSubmit(pr1);
                        context.SubmitChanges();

                        LogFile logFile = LogAction.SalesInvoiceLineAdded
                                .LogEntryAction(GlobalEnumerationSettings.ScreenType.Sales,
                                        pr1.SaleDetailLogDetails(),
                                        GlobalEnumerationSettings.GlobalReasonType.Add,
                                        String.IsNullOrWhiteSpace(username) ? "Api" : username,
                                        String.IsNullOrWhiteSpace(branchcode) ? "" : branchcode,
                                        string.Empty);


                        if (logFile != null)
                        {
                            context.LogFiles.InsertOnSubmit(logFile);
                            context.SubmitChanges();
                        }
                    }
                    catch (Exception)
                    {
                        ts.Dispose();
                        return null;
                    }

                    // Combo rows are only written when combo information exists and lists at least
                    // one item.
                    if (pr.SalesComboInformation != null && pr.SalesComboInformation.ComboItemList.Count > 0)
                    {
                        SalesComboInformation comboinformation = pr.SalesComboInformation;

                        // The combo header points at its sale line through pr1.Code and keeps the
                        // invoice as the text of the parsed number, the same digits stored on the
                        // header's Invoice.
                        SalesComboHeader comboheader = new SalesComboHeader
                        {
                            SaleDetailCode = pr1.Code,
                            InvoiceNumber = int.Parse(invoice).ToString(),
                            ItemParentBarCode = comboinformation.ParentBarCode,
                            RetailPrice = comboinformation.RetailPrice,
                            ItemBarcode = comboinformation.ItemBarCode,
                            SegmentCode = comboinformation.SegmentCode,
                            TaxAmount = comboinformation.TaxAmount
                        };
                        try
                        {
                            context.SalesComboHeader.InsertOnSubmit(comboheader);
                            context.SubmitChanges();

                            LogFile logFile = LogAction.SalesComboHeaderAdd
                                  .LogEntryAction(GlobalEnumerationSettings.ScreenType.Sales,
                                        comboheader.SalesComboHeaderLogDetails(),
                                        GlobalEnumerationSettings.GlobalReasonType.Add,
                                        String.IsNullOrWhiteSpace(username) ? "Api" : username,
                                        String.IsNullOrWhiteSpace(branchcode) ? "" : branchcode,
                                        string.Empty);


                            if (logFile != null)
                            {
                                context.LogFiles.InsertOnSubmit(logFile);
                                context.SubmitChanges();
                            }

                        }
                        catch (Exception)
                        {
                            ts.Dispose();
                            return null;
                        }

                        // Collected first and submitted in one batch at 360, so a failure there
                        // saves none of this line's combo items.
                        List<SaleComboItem> comboitems = new List<SaleComboItem>();

                        foreach (var allcombinations in comboinformation.ComboItemList)
                        {
                            string itemcategory = allcombinations.CategoryName;
                            string itemcomboshortname = allcombinations.ComboShortName;
                            int segmentid = allcombinations.SegmentationCode;



                            // ComboHeaderCode starts as 0 and is filled in by the loop below;
                            // InvoiceNumber keeps the raw invoice string.
                            comboitems.Add(new SaleComboItem
                            {
                                ComboHeaderCode = 0,
                                InvoiceNumber = invoice,
                                SegmentCode = segmentid,
                                CategoryName = itemcategory,
                                ComboShortName = itemcomboshortname

                            });


                        }
                        // comboheader.Code is the value written back by the submit at 307, which
                        // links every item to the header just saved.
                        foreach (var comb in comboitems)
                        {
                            comb.ComboHeaderCode = comboheader.Code;
                        }

                        try
                        {
                            context.SaleComboItem.InsertAllOnSubmit(comboitems);
                            context.SubmitChanges();

                            // The combo items are turned into activity records, with blank user,
                            // branch and screen names replaced by "Api", "" and "", and then
                            // converted to LogFile rows by LogFileListByUserActivityList.
                            var logFile = comboitems
                       .SaleComboItemLogDetails(LogAction.SalesComboItemsAdd,
                               GlobalEnumerationSettings.GlobalReasonType.Add.ToString(), !String.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "");

                            if (logFile != null && logFile.Count > 0)
                            {
                                var logfileModel = new List<LogFile>();
                                logfileModel.AddRange(LogFileListByUserActivityList(logFile));

                                if (logfileModel != null && logfileModel.Count > 0)
                                {
                                    context.LogFiles.InsertAllOnSubmit(logfileModel);
                                    context.SubmitChanges();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            ts.Dispose();
                            return null;
                        }
                    }


                }

                // Reached only when every insert succeeded; completing the scope lets the work
                // commit when the using block disposes it, and the caller gets the invoice string
                // such as "10143".
                try
                {
                    ts.Complete();
                    return invoice;
                }
                catch (Exception)
                {
                    ts.Dispose();
                    return null;
                }


            }
        }





        /// <summary>
        /// Numbers and saves a ready SaleControl together with its SaleDetails in one submit, then
        /// returns a SalesInformation holding a single header line with its line details copied
        /// out, or null if the submit or anything after it fails.
        /// </summary>
        public SalesInformation CreateSalesInvoice(SaleControl SaleinformationList)
        {
            List<SalesheaderLine> salesHeaderLines = new List<SalesheaderLine>();

            MaintenanceDataManager manager = new MaintenanceDataManager();
            // The branch is looked up before the scope opens; if none is found, reading its Name
            // at 420 throws and that exception is not caught here.
            SalesRepList branchdetails = manager.GetBranchByBranchcode(SaleinformationList.BranchCode.ToString());

            using (var context = ClientContext)
            {
                using (var ts = new TransactionScope())
                {
                    // The next running number for this branch, joined to the branch code at 422 in
                    // the same way as in CreateSalesDetailsWithList.
                    int invoicenumber = NewInvoiceNumberByBranchCode(SaleinformationList.BranchCode);
                    string branchname = branchdetails.Name.Trim();

                    string invoice = string.Format("{0}{1}", SaleinformationList.BranchCode, invoicenumber);
                    SaleinformationList.Invoice = int.Parse(invoice);
                    // The header is forced to InvStatus 2 and IsSaleExtracted -1 whatever the
                    // caller set, and LastUpdated is set to now.
                    SaleinformationList.InvStatus = 2;
                    SaleinformationList.IsSaleExtracted = -1;
                    SaleinformationList.LastUpdated = DateTime.Now;


                    // Every detail row must carry the header's invoice number before they are
                    // queued.
                    foreach (var saleinformationitem in SaleinformationList.SaleDetails)
                    {
                        saleinformationitem.Invoice = int.Parse(invoice);
                    }

                    // Header and details are only queued here; the single SubmitChanges at 440
                    // writes them together.
                    context.SaleControls.InsertOnSubmit(SaleinformationList);
                    context.SaleDetails.InsertAllOnSubmit(SaleinformationList.SaleDetails);


                    try
                    {
                        context.SubmitChanges();

                        // Code is read after the submit, so the returned header line carries the
                        // key the submit wrote back.
                        SalesheaderLine headerdetails = new SalesheaderLine
                        {
                            Code = SaleinformationList.Code,
                            Invoice = SaleinformationList.Invoice,
                            BranchCode = SaleinformationList.BranchCode,

                            SaleLocation = SaleinformationList.SaleLocation,
                            SalesRep = SaleinformationList.SalesRep,

                            TotalPaymentAmount = SaleinformationList.TotalPaymentAmount,
                            TotalSalePrice = SaleinformationList.TotalSalePrice,
                            CustomerId = SaleinformationList.CustomerId,
                            InternalRef = SaleinformationList.InternalRef,

                            InvStatus = SaleinformationList.InvStatus,

                            IsSaleExtracted = SaleinformationList.IsSaleExtracted,
                            LastUpdated = SaleinformationList.LastUpdated,
                            NotesInv = SaleinformationList.NotesInv,

                            OrderNo = SaleinformationList.OrderNo,

                            PromoType = SaleinformationList.PromoType,

                            SaleDate = SaleinformationList.SaleDate,

                            SaleInd = SaleinformationList.SaleInd,

                            CreatedBy = SaleinformationList.CreatedBy,


                        };

                        // Only a subset of each detail's fields is copied into the returned line
                        // details.
                        List<InvoiceLineDetails> lineiteams = new List<InvoiceLineDetails>();

                        foreach (var item in SaleinformationList.SaleDetails)
                        {
                            lineiteams.Add(new InvoiceLineDetails
                            {
                                Invoice = item.Invoice,
                                Code = item.Code,
                                Color = item.Color,
                                AccBarcode = item.AccBarcode,
                                AccDesc = item.AccDesc,
                                AccountRef = item.AccountRef,
                                AccProdSuit = item.AccProdSuit,
                                AccSale = item.AccSale,
                                AccSerial = item.AccSerial,
                                PurchDate = item.PurchDate,
                                PurchPrice = item.PurchPrice,

                                Discount = item.Discount,
                                Gst = item.Gst,
                                GstFreeAmt = item.GstFreeAmt,
                                ToRepDate = item.ToRepDate,
                                ActiveDate = item.ActiveDate
                            });
                        }
                        headerdetails.InvoiceLineDetails.AddRange(lineiteams);

                        salesHeaderLines.Add(headerdetails);




                        // The result always holds exactly one header line on success.
                        SalesInformation sales = new SalesInformation();
                        sales.SalesHeaderLines = salesHeaderLines;
                        // The scope is completed only after the result is built, so a failure
                        // while copying also leaves the work uncommitted.
                        ts.Complete();
                        return sales;
                    }
                    catch (Exception e)
                    {
                        // On failure the scope is disposed by its using block without being
                        // completed, so nothing is saved and the caller gets null.
                        var m = e.Message;
                        return null;
                    }
                }
            }

        }

        /// <summary>
        /// Numbers and saves a ready SaleControl with its details and, in the same submit, deletes
        /// one stock row per sold unit at the store, returning the same object with its new invoice
        /// number.
        /// </summary>
        public SaleControl CreateSalesInvoices(SaleControl saleinvoicecollection)
        {
            using (var context = ClientContext)
            {
                using (var ts = new TransactionScope())
                {

                    // Unlike CreateSalesDetailsWithList, the branch code here is already a short,
                    // so no parsing can fail.
                    short BranchCode = saleinvoicecollection.BranchCode;
                    int invoicenumber = NewInvoiceNumberByBranchCode(BranchCode);
                    string invoice = string.Format("{0}{1}", BranchCode, invoicenumber);

                    // The store is the SalesRepLists row whose PCode equals the branch code and
                    // whose Discontinued flag is true; if none matches, reading its Name at 539
                    // throws, and if several match SingleOrDefault throws.
                    var StoreInfromation = context.SalesRepLists
                        .Where(i => i.Discontinued == true && i.PCode == BranchCode.ToString())
                        .SingleOrDefault();

                    saleinvoicecollection.Invoice = int.Parse(invoice);
                    // The creator is fixed to "ApiAccess" on the header and on every line, and the
                    // sale location is replaced by the store's name.
                    saleinvoicecollection.CreatedBy = "ApiAccess";
                    saleinvoicecollection.SaleLocation = StoreInfromation.Name;
                    saleinvoicecollection.InvStatus = 2;
                    saleinvoicecollection.IsSaleExtracted = -1;
                    saleinvoicecollection.LastUpdated = DateTime.Now;


                    foreach (var saleinformationitem in saleinvoicecollection.SaleDetails)
                    {
                        saleinformationitem.Invoice = int.Parse(invoice);
                        saleinformationitem.CreatedBy = "ApiAccess";
                    }

                    // Counts sold units per barcode: lines with barcodes A, A and B give {A: 2, B:
                    // 1}; a null AccBarcode would throw at ToString.
                    var groupbybarcodes = saleinvoicecollection.SaleDetails.GroupBy(u => new { u.AccBarcode })
                               .Select(k => new { Barcode = k.Key.AccBarcode.ToString(), Count = k.Count() })
                                .ToDictionary(u => u.Barcode, u => u.Count);

                    // False only when there are no detail lines, in which case no stock is
                    // touched.
                    bool IsGroupByExist = groupbybarcodes.Count() > 0;

                    var stocklist = new List<Stocks>();

                    if (IsGroupByExist)
                    {
                        foreach (var item in groupbybarcodes)
                        {
                            // For each barcode, takes at most as many stock rows at this store as
                            // units sold, lowest StockId first; if fewer rows exist, only those
                            // are removed and the sale still goes ahead.
                            var listofitem = context.Stocks.Where(g => g.AccBarcode == item.Key && g.SalesRep == StoreInfromation.Name)
                                      .OrderBy(g => g.StockId)
                                     .Take(item.Value).ToList();

                            if (listofitem.Count() > 0)
                            {
                                stocklist.AddRange(listofitem);
                            }
                        }
                    }

                    try
                    {
                        context.SaleControls.InsertOnSubmit(saleinvoicecollection);
                        context.SaleDetails.InsertAllOnSubmit(saleinvoicecollection.SaleDetails);

                        // Deletions are queued alongside the inserts, so the single SubmitChanges
                        // at 585 either writes the sale and removes the stock together or does
                        // neither.
                        foreach (var stock in stocklist)
                        {
                            context.Stocks.DeleteOnSubmit(stock);
                        }


                        context.SubmitChanges();
                        ts.Complete();
                        return saleinvoicecollection;
                    }
                    catch (Exception)
                    {
                        // Any failure during submit or completion surfaces as
                        // InvalidOperationException; the scope is disposed without completing, so
                        // no row is written or deleted.
                        throw new InvalidOperationException("Transaction Error.....");
                    }

                }
            }
        }




        /// <summary>
        /// Returns the next running number for a branch, not the full invoice; callers prepend the
        /// branch code. A branch with no invoices yet starts at 1, so branch 101's first invoice
        /// becomes 1011.
        /// </summary>
        public int NewInvoiceNumberByBranchCode(int branchcode)
        {
            // Invoices are compared as numbers, which works because a longer running number makes
            // a larger invoice: for branch 101, 10110 sorts above 1019, so 10 is stripped and 11
            // follows.
            var model = ClientContext.SaleControls.Where(u => u.BranchCode == branchcode).OrderByDescending(u => u.Invoice).FirstOrDefault();

            if (model != null)
            {
                int invoicenumber = model.Invoice;

                // The digits of the branch code are taken as the branch prefix, and only the rest is
                // the running number. For branch 101 with a highest invoice of 10142, "42" is left
                // and 43 is returned. For an invoice made of the branch code alone the rest is empty,
                // and Int32.Parse throws.
                string modelinvoice = invoicenumber.ToString().Remove(0, branchcode.ToString().Length);

                invoicenumber = Int32.Parse(modelinvoice) + 1;

                return invoicenumber;
            }
            else
            {
                return 1;
            }
        }


        /// <summary>
        /// Returns up to qty stock rows with the given barcode held under the branch's name; the
        /// branch row is found by its code and must exist, or reading its Name throws.
        /// </summary>
        public IList<Stocks> getProductInformationCountByBranchCode(string barcode, short branchcode, int qty)
        {
            var context = ClientContext;

            SalesRepList BranchInformation =
                   context.SalesRepLists.Where(SalesRepListsPredicate.BranchCodeIs(branchcode.ToString())).SingleOrDefault();

            // AsEnumerable moves the rest of the work into memory: all matching rows are fetched,
            // the first qty in the order returned are kept, and only those are then sorted by
            // StockId; a qty of zero or less gives an empty list.
            return context.Stocks.Where(y => y.AccBarcode == barcode.Trim() && y.SalesRep == BranchInformation.Name.Trim()).AsEnumerable().Take(qty).OrderBy(y => y.StockId).ToList();
        }

        /// <summary>
        /// Answers whether the invoice has any detail rows matching
        /// SaleDetailsPredicate.HasItemsToExtract.
        /// </summary>
        public bool InvoiceHasItemsToExtract(string invoiceNumber)
        {
            bool hasitemstoextract = false;
            int number;
            // A null or non-numeric invoice number gives false without querying the database.
            if (int.TryParse(invoiceNumber, out number))
            {
                // Any stops at the first matching row, so only existence is checked, not a count.
                hasitemstoextract = ClientContext.SaleDetails.Where(SaleDetailsPredicate.HasItemsToExtract(number)).Any();
            }

            return hasitemstoextract;
        }


    }
}
