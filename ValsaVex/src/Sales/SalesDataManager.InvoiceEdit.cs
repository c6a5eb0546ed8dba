/*
 * Applies edits carried by a SalesControlEntity to an invoice that already exists, inside one
 * TransactionScope, so that customer, invoice header, sale line, combo and log writes are
 * committed or rolled back together. Both methods resolve a customer by refreshing a known one or
 * inserting a new one. They also take a resource type and category from booking resource or header
 * rows, then find the SaleControls row by invoice number and overwrite it when a timestamp check
 * allows. EditOnlySalesSingleLineItem then updates the first sale detail and rebuilds its combo
 * header and items, while EditOnlySalesHeaderInformation writes activity log rows after each
 * customer or header save. Each returns the invoice number as text on success, or an empty string
 * on a handled failure after disposing the scope without Complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using ValsaVex.Sales.Entity;
using ValsaVex.Sales.Data;
using ValsaVex.CardFile.Entity;
using System.Transactions;
using ValsaVex.Sales;
using ValsaVex.Db;
using QRCoder;
using System.Drawing.Imaging;
using ValsaVex.Tool;
using ValsaVex.Tool.Helper;
using GlobalEnumeration = ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.CardFile.Data;
using ValsaVex.CardFile;
using ValsaVex.LogActivities;
using ValsaVex.Security;
using System.Data.SqlClient;
using LinqKit;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Edits the invoice header and its first sale line, plus that line's combo, from the
        /// incoming entity, and returns the invoice number as text or an empty string. Header and
        /// line fields are written only when the incoming LastUpdated is later than the stored one.
        /// A stale edit is skipped without error and the method still returns the invoice number.
        /// </summary>
        public string EditOnlySalesSingleLineItem(SalesControlEntity salesentrydetails)
        {
            // Every query and SubmitChanges below goes through this one context, and each save
            // enlists in the transaction scope created further down.
            var client = ClientContext;
            var invoiceheader = salesentrydetails.Invoice;
            var resourceinformation = salesentrydetails.SalesResourceInformation;
            var resourcetype = string.Empty;
            var resourcecategory = 0;
            // Stays 0 when no customer is supplied, and that 0 is later written to the invoice's
            // CustomerId.
            var customercode = 0;

            var customerentry = (salesentrydetails.Customer != null);
            Customers customerdatavalue;

            // Created with the default constructor, so every later SubmitChanges joins one ambient
            // transaction; unless Complete runs before disposal, all of them roll back, including
            // a customer already inserted.
            var transactionscope = new TransactionScope();
            try
            {
                #region Extract-Customer

                if (customerentry)
                {
                    var c = salesentrydetails.Customer;
                    // A positive Code means an existing customer is refreshed; zero or a negative
                    // value means a new customer row is inserted.
                    if (c.Code > 0)
                    {
                        var sq = client.Customers.Where(CustomersPredicate.IdIs(c.Code)).SingleOrDefault();
                        // The code is taken from the request before the row is checked, and it
                        // goes onto the invoice even when the stored customer is not older and is
                        // left unchanged.
                        customercode = c.Code;
                        if (sq == null)
                        {
                            // Disposing without Complete rolls back everything submitted so far in
                            // this call.
                            transactionscope.Dispose();
                            return string.Empty;
                        }
                        // Overwrites only when the incoming DateModified is later than the stored
                        // ModifiedDate; ModifiedDate is nullable, so a stored null makes the
                        // lifted comparison false and the row is left as it is.
                        if (sq.ModifiedDate < c.DateModified)
                        {
                            sq.Name = c.FirstName;
                            sq.Surname = c.LastName;
                            sq.Add = c.Add;
                            sq.Add1 = c.Add1;
                            sq.Add2 = c.Add2;
                            sq.PCode = c.PCode;
                            sq.Sub = c.Suburb;
                            sq.State = c.State;
                            sq.Country = c.Country;
                            sq.CoEmail = c.CoEmail;
                            sq.CoName = c.CoName;
                            sq.Notes = c.Notes;
                            sq.CustMob = c.CustMob;
                            sq.TradingAs = c.TradingAs;
                            // Each refresh sets the customer active and off account, whatever the
                            // stored values were.
                            sq.OnAccount = false;
                            sq.Inactive = false;
                            sq.ModifiedDate = DateTime.Now;
                            try
                            {
                                client.SubmitChanges();
                            }
                            catch (Exception)
                            {
                                transactionscope.Dispose();
                                return string.Empty;
                            }
                        }
                    }
                    else
                    {
                        // The new row takes the same fields, with both creation dates at local now
                        // and ModifiedDate null, so the DateModified check above never refreshes
                        // it on a later call.
                        customerdatavalue = new Customers //New
                               {
                                   Name = c.FirstName,
                                   Surname = c.LastName,
                                   Add = c.Add,
                                   Add1 = c.Add1,
                                   Add2 = c.Add2,
                                   PCode = c.PCode,
                                   Sub = c.Suburb,
                                   State = c.State,
                                   Country = c.Country,
                                   CoEmail = c.CoEmail,
                                   CoName = c.CoName,
                                   Notes = c.Notes,
                                   CustMob = c.CustMob,
                                   TradingAs = c.TradingAs,
                                   DateCreatedSecondary = DateTime.Now,
                                   OnAccount = false,
                                   Inactive = false,
                                   DateCreated = DateTime.Now,
                                   ModifiedDate = null
                               };

                        try
                        {
                            client.Customers.InsertOnSubmit(customerdatavalue);
                            client.SubmitChanges();
                            // Code is read only after SubmitChanges has run the insert, so the
                            // invoice links to the customer row just saved.
                            customercode = customerdatavalue.Code;
                        }
                        catch (Exception)
                        {
                            transactionscope.Dispose();
                            return string.Empty;
                        }
                    }
                }

                #endregion

                #region Extract-Resource

                // Without a positive ResourceHeaderCode the lookup is skipped, leaving the type
                // empty and the category 0, which is written to the invoice as "0".
                if (resourceinformation != null && resourceinformation.ResourceHeaderCode > 0)
                {
                    // First looks for a booking resource under the header whose category name
                    // matches ResourceName; SingleOrDefault throws if more than one row matches,
                    // and since the outer try has only a finally, that exception leaves the method
                    // and the work rolls back.
                    var rh = client.BookingResource.Where(Booking.Data.BookingPredicate.HeaderId(resourceinformation.ResourceHeaderCode))
                          .Where(Booking.Data.BookingPredicate.IsCatNameExists(resourceinformation.ResourceName)).SingleOrDefault();
                    if (rh != null)
                    {
                        resourcetype = rh.ResourceName;
                        resourcecategory = rh.ResourceCatID;
                    }
                    // This is the fallback when no named resource matched: the header row alone
                    // supplies the category and the type stays empty. For example, header 12 with
                    // no matching resource name gives type "" and that header's ResoruceHeaderID
                    // as the category.
                    if (rh == null)
                    {
                        var r = client.BookingHeader.Where(Booking.Data.BookingPredicate.IsHeaderExistById(resourceinformation.ResourceHeaderCode))
                     .SingleOrDefault();
                        if (r != null)
                        {
                            resourcetype = string.Empty;
                            resourcecategory = r.ResoruceHeaderID;
                        }
                    }
                }

                #endregion

                #region Edit

                // The invoice is matched on the text form of Invoice; if it is missing, the whole
                // edit aborts and any customer change made above is rolled back.
                var invc = client.SaleControls.Where(SaleControlPredicate.InvoiceNumberIs(invoiceheader.ToString())).SingleOrDefault();
                if (invc == null)
                {
                    transactionscope.Dispose();
                    return string.Empty;
                }
                // The header is overwritten only when the incoming LastUpdated is later than the
                // stored one; otherwise it is left alone, but the sale line below is still
                // processed.
                if (invc.LastUpdated < salesentrydetails.LastUpdated)
                {
                    //edit
                    invc.LastUpdated = DateTime.Now;
                    invc.ResourceCategory = resourcecategory.ToString();
                    invc.ResourceType = resourcetype;
                    invc.RecMasterCode = salesentrydetails.RecMasterCode;
                    invc.Tillid = salesentrydetails.Tillid;
                    // CreatedBy is overwritten with this fixed value on every applied header edit.
                    invc.CreatedBy = "ApiUser";
                    invc.SaleDate = salesentrydetails.SaleDate;
                    // short.Parse throws on a non-numeric code or one outside the short range,
                    // such as "40000", and the exception ends the method with a rollback.
                    invc.BranchCode = short.Parse(salesentrydetails.BranchCode);
                    // This is written even when no customer was supplied, in which case the
                    // invoice's customer becomes 0.
                    invc.CustomerId = customercode;
                    invc.Invoice = salesentrydetails.Invoice;
                    invc.InvoiceDeliveryDate = salesentrydetails.InvoiceDeliveryDate;
                    invc.InvoiceDeliveryStatus = salesentrydetails.InvoiceDeliveryStatus;
                    invc.InvStatus = salesentrydetails.InvStatus;
                    invc.IsSaleExtracted = salesentrydetails.IsSaleExtracted;
                    invc.NotesInv = salesentrydetails.NotesInv;
                    invc.OrderNo = salesentrydetails.OrderNo;
                    invc.PromoType = salesentrydetails.PromoType;
                    invc.SaleInd = salesentrydetails.SaleInd;
                    invc.SaleLocation = salesentrydetails.SaleLocation;
                    invc.SalesRep = salesentrydetails.SalesRep;
                    invc.TotalDiscountAmount = salesentrydetails.TotalDiscount;
                    invc.TotalPaymentAmount = salesentrydetails.TotalPaymentAmount;
                    invc.TotalSalePrice = salesentrydetails.TotalSalePrice;
                    // A missing tax total is stored as 0.00.
                    invc.TotalTaxAmount = salesentrydetails.TotalTaxAmount != null ? salesentrydetails.TotalTaxAmount.Value : 0.00m;
                    try
                    {
                        client.SubmitChanges();
                    }
                    catch (Exception)
                    {
                        transactionscope.Dispose();
                        return string.Empty;
                    }
                }

                // Only the first sale detail is handled; indexing an empty collection throws and
                // ends the method with everything rolled back.
                var salelineitementry = salesentrydetails.SaleDetails[0]; //from the list of sale details
                // The stored line is found by ItemCode; if none exists, or it is not older than
                // the incoming line, the line and combo steps are skipped and the method still
                // commits and returns the invoice number.
                var salelineitemvalue = client.SaleDetails.Where(SaleDetailsPredicate.IsCode(salelineitementry.ItemCode)).SingleOrDefault();
                // The stored LastUpdated is nullable, so a stored null fails this lifted
                // comparison and such a line is never updated here.
                if (salelineitemvalue != null && (salelineitemvalue.LastUpdated < salelineitementry.LastUpdated))
                {
                    salelineitemvalue.RecMasterCode = salelineitementry.RecMasterCode;
                    salelineitemvalue.Tillid = salelineitementry.Tillid;
                    // int.Parse throws for a non-numeric invoice number, which ends the method
                    // with a rollback.
                    salelineitemvalue.Invoice = int.Parse(salelineitementry.InvoiceNumber);
                    salelineitemvalue.AccBarcode = salelineitementry.Barcode;
                    salelineitemvalue.AccDesc = salelineitementry.ProductDescription;
                    salelineitemvalue.AccSale = salelineitementry.IsProductSale;
                    salelineitemvalue.Notes = salelineitementry.ItemNote;
                    // A missing rep date is replaced by the current local time rather than left
                    // empty; PurchDate below follows the same rule.
                    salelineitemvalue.ToRepDate = salelineitementry.ToSalesRep != null ? salelineitementry.ToSalesRep.Value : DateTime.Now;
                    salelineitemvalue.Supplier = salelineitementry.SupplierName;
                    salelineitemvalue.SalePrice = salelineitementry.SalePrice;
                    salelineitemvalue.BranchCode = short.Parse(salelineitementry.BranchCode);
                    salelineitemvalue.SuppProdCode = salelineitementry.ProductCode;
                    salelineitemvalue.Gst = salelineitementry.Gst;
                    salelineitemvalue.PurchDate = salelineitementry.PurchaseDate != null ? salelineitementry.PurchaseDate.Value : DateTime.Now;
                    salelineitemvalue.PurchPrice = salelineitementry.PurchasePrice;
                    // Tax is rounded to two places with halves moving away from zero, so 1.245
                    // becomes 1.25 and -1.245 becomes -1.25.
                    salelineitemvalue.SalesTax = decimal.Round(salelineitementry.SalesTax, 2, MidpointRounding.AwayFromZero);
                    salelineitemvalue.IsDocketPrinted = salelineitementry.IsDocketPrinted;
                    salelineitemvalue.Discount = salelineitementry.Discount != null ? salelineitementry.Discount.Value : 0m;
                    salelineitemvalue.MeasuredQty = salelineitementry.MeasuredQty != null ? salelineitementry.MeasuredQty.Value : 0;
                    salelineitemvalue.SystemStatus = salelineitementry.SystemStatus != null ? salelineitementry.SystemStatus.Value : Convert.ToInt32(0);
                    salelineitemvalue.StatusId = salelineitementry.ItemStatus;
                    salelineitemvalue.LastUpdated = salelineitementry.LastUpdated != null ? salelineitementry.LastUpdated.Value : (DateTime?)null;
                    // This save has no catch of its own, so a failure propagates out and the
                    // finally block's disposal rolls the transaction back.
                    client.SubmitChanges();

                    #region Combo
                    //Check if combo items were supplied
                    var ifcomboupdated = salelineitementry.SalesComboInformation != null && (salelineitementry.SalesComboInformation.ComboItemList != null && salelineitementry.SalesComboInformation.ComboItemList.Count > 0);

                    //Get the Combohead by InvoiceNumber
                    var getcombobyinvoicenumber = client.SalesComboHeader.Where(o => o.InvoiceNumber == salelineitementry.InvoiceNumber).Where(o => o.SaleDetailCode == salelineitementry.ItemCode).SingleOrDefault();

                    //Get the ComboList
                    if (getcombobyinvoicenumber != null && getcombobyinvoicenumber.Code > 0)
                    {
                        // Any combo already stored for this line is removed whether or not new
                        // combo data was supplied, so an edit without combo items leaves the line
                        // with no combo.
                        var comboheaderid = getcombobyinvoicenumber.Code;
                        // Items are matched on both the header code and the line's invoice number
                        // text.
                        var getcomboitembycombocode = client.SaleComboItem.Where(k => k.ComboHeaderCode == comboheaderid).Where(k => k.InvoiceNumber == salelineitementry.InvoiceNumber).ToList();
                        if (getcomboitembycombocode != null && getcomboitembycombocode.Count > 0)
                        {
                            // Items are deleted and saved before their header, so no item is left
                            // pointing at a header code that has gone.
                            client.SaleComboItem.DeleteAllOnSubmit(getcomboitembycombocode);
                            client.SubmitChanges();
                        }
                        if (comboheaderid > 0)
                        {
                            client.SalesComboHeader.DeleteOnSubmit(getcombobyinvoicenumber);
                            client.SubmitChanges();
                        }
                    }

                    //Insert the new combo header and its items
                    if (ifcomboupdated)
                    {
                        #region Combo

                        // The rebuild runs only when combo information with at least one item was
                        // supplied.
                        var getcomboinformation = salelineitementry.SalesComboInformation;

                        // New combo rows take their invoice number from the header entity, while
                        // the lookup above matched on the line's InvoiceNumber text.
                        var getivoicenumber = invoiceheader;
                        var itemcode = salelineitementry.ItemCode;
                        var itemparentbarcode = getcomboinformation.ParentBarCode;
                        var retailprice = getcomboinformation.RetailPrice;
                        var segmentcode = getcomboinformation.SegmentCode;
                        var taxamount = getcomboinformation.TaxAmount;
                        var comboitembarcode = getcomboinformation.ItemBarCode;

                        #region Combo Head
                        // The header is inserted and saved on its own first, so that its Code can
                        // be read for the items below.
                        var salesheadercombo = new SalesComboHeader
                        {
                            SaleDetailCode = itemcode,
                            InvoiceNumber = getivoicenumber.ToString(),
                            ItemParentBarCode = itemparentbarcode,
                            RetailPrice = retailprice,
                            ItemBarcode = comboitembarcode,
                            SegmentCode = segmentcode,
                            TaxAmount = taxamount,
                        };

                        try
                        {
                            client.SalesComboHeader.InsertOnSubmit(salesheadercombo);
                            client.SubmitChanges();

                        }
                        catch (Exception)
                        {
                            transactionscope.Dispose();
                            return string.Empty;
                        }

                        #endregion



                        #region Combo Item
                        // Items start with ComboHeaderCode 0 and are linked to the saved header in
                        // the next loop.
                        var comboitemlist = new List<SaleComboItem>();
                        foreach (var item in getcomboinformation.ComboItemList)
                        {
                            var categoryName = item.CategoryName;
                            var comboName = item.ComboShortName;
                            var comboSegmentationCode = item.SegmentationCode;


                            comboitemlist.Add(new SaleComboItem
                            {
                                ComboHeaderCode = 0,
                                InvoiceNumber = getivoicenumber.ToString(),
                                SegmentCode = comboSegmentationCode,
                                CategoryName = categoryName,
                                ComboShortName = comboName
                            });

                        }
                        foreach (var item in comboitemlist)
                        {
                            // This reads the header's Code after its insert has been submitted.
                            item.ComboHeaderCode = salesheadercombo.Code;
                        }

                        try
                        {
                            // All items are saved in one SubmitChanges; a failure here also rolls
                            // back the header insert and the deletions made above.
                            client.SaleComboItem.InsertAllOnSubmit(comboitemlist);
                            client.SubmitChanges();
                        }
                        catch (Exception)
                        {
                            transactionscope.Dispose();
                            return string.Empty;
                        }
                        #endregion
                        #endregion
                    }
                    #endregion

                }

                #endregion

                try
                {
                    // Complete marks the work to be committed, and the commit itself happens when
                    // the finally block disposes the scope.
                    transactionscope.Complete();
                    return invoiceheader.ToString();
                }
                catch (Exception)
                {
                    transactionscope.Dispose();
                    return string.Empty;
                }
            }
            finally
            {
                // This runs on every exit path, including early returns that already disposed the
                // scope and exceptions that no inner catch handles; without a prior Complete, this
                // disposal rolls back.
                if (transactionscope != null) ((IDisposable)transactionscope).Dispose();
            }

        }

        /// <summary>
        /// Edits only the invoice header and the customer, writes a log row after each customer or
        /// header save, and returns the invoice number as text or an empty string on a handled
        /// failure. Unlike the line-item edit, its freshness checks compare stored UTC modification
        /// times with a moment captured at the start of the call, not with timestamps sent by the
        /// caller.
        /// </summary>
        public string EditOnlySalesHeaderInformation(SalesControlEntity salesheaderdetails)
        {
            var client = ClientContext;
            //Variable Declaration for the Sales Header and the Extracted Data
            var salesheaderentrydetails = salesheaderdetails;
            var invoiceheader = salesheaderentrydetails.Invoice;
            var customercode = 0;

            // Captured once, so the customer check and the header check compare against the same
            // moment.
            DateTimeOffset datefrom = DateTimeDayOfMonthHelper.ObtainCurrentUTC();

            var customerentry = (salesheaderdetails.Customer != null);
            Customers customerdatavalue;

            var resourceinformation = salesheaderdetails.SalesResourceInformation;
            var resourcetype = string.Empty;
            var resourcecategory = 0;

            // Same ambient transaction as in the line-item edit, so log rows, customer changes and
            // header changes commit together or not at all.
            var transactionscope = new TransactionScope();
            try
            {
                #region Extract-Resource

                // The resource is resolved before the customer here, by the same rule: a named
                // resource under the header, otherwise the header's own ID as category with an
                // empty type, otherwise an empty type and 0.
                if (resourceinformation != null && resourceinformation.ResourceHeaderCode > 0)
                {
                    var rh = client.BookingResource.Where(Booking.Data.BookingPredicate.HeaderId(resourceinformation.ResourceHeaderCode))
                          .Where(Booking.Data.BookingPredicate.IsCatNameExists(resourceinformation.ResourceName)).SingleOrDefault();
                    if (rh != null)
                    {
                        resourcetype = rh.ResourceName;
                        resourcecategory = rh.ResourceCatID;
                    }
                    if (rh == null)
                    {
                        var r = client.BookingHeader.Where(Booking.Data.BookingPredicate.IsHeaderExistById(resourceinformation.ResourceHeaderCode))
                     .SingleOrDefault();
                        if (r != null)
                        {
                            resourcetype = string.Empty;
                            resourcecategory = r.ResoruceHeaderID;
                        }
                    }
                }

                #endregion

                #region Extract-Customer

                if (customerentry)
                {
                    var c = salesheaderdetails.Customer;
                    // A positive Code refreshes an existing customer; otherwise a new customer is
                    // inserted and logged.
                    if (c.Code > 0)
                    {
                        var sq = client.Customers.Where(CustomersPredicate.IdIs(c.Code)).SingleOrDefault();
                        customercode = c.Code;
                        if (sq == null)
                        {
                            transactionscope.Dispose();
                            return string.Empty;
                        }
                        // The refresh runs only when the stored ModifiedDateUTC, passed through
                        // DateTimeOffsetHelper, comes out strictly earlier than the start moment
                        // passed the same way.
                        if (DateTimeDayOfMonthHelper.DateTimeOffsetHelper(sq.ModifiedDateUTC) < DateTimeDayOfMonthHelper.DateTimeOffsetHelper(datefrom))
                        {
                            sq.Name = c.FirstName;
                            sq.Surname = c.LastName;
                            sq.Add = c.Add;
                            sq.Add1 = c.Add1;
                            sq.Add2 = c.Add2;
                            sq.PCode = c.PCode;
                            sq.Sub = c.Suburb;
                            sq.State = c.State;
                            sq.Country = c.Country;
                            sq.CoEmail = c.CoEmail;
                            sq.CoName = c.CoName;
                            sq.Notes = c.Notes;
                            sq.CustMob = c.CustMob;
                            sq.TradingAs = c.TradingAs;
                            sq.OnAccount = false;
                            sq.Inactive = false;
                            sq.ModifiedDate = DateTime.Now;
                            // Both local and UTC modification times are stamped, and the UTC one
                            // is what this method's check reads on the next call.
                            sq.ModifiedDateUTC = DateTime.UtcNow;

                            try
                            {
                                client.SubmitChanges();


                                #region Log-for-Edit
                                // The log entry is built from the customer after its save; the
                                // user name, branch code and super user id each fall back to an
                                // empty string when blank.
                                var logfiles = LogActivityExtension.LogEntryAction
                                    (LogAction.UpdateCustomer, GlobalEnumeration.GlobalEnumerationSettings.ScreenType.Sales,
                                    LogActivityExtension.CustomerLogDetails(sq),
                                    GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Edit,
                                    !string.IsNullOrWhiteSpace(username) ? username : string.Empty,
                                    !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty,
                                    !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                                // A null log entry is not inserted, but the following
                                // SubmitChanges still runs.
                                if (logfiles != null)
                                    client.LogFiles.InsertOnSubmit(logfiles);

                                // Because the log is saved inside the same transaction, a later
                                // failure rolls back this log row together with the customer
                                // change.
                                client.SubmitChanges();
                                #endregion

                            }
                            catch (Exception)
                            {
                                transactionscope.Dispose();
                                return string.Empty;
                            }
                        }
                    }
                    else
                    {
                        // A new customer gets ModifiedDateUTC at creation, so the UTC check above
                        // has a value to compare on a later call.
                        customerdatavalue = new Customers //New
                               {
                                   Name = c.FirstName,
                                   Surname = c.LastName,
                                   Add = c.Add,
                                   Add1 = c.Add1,
                                   Add2 = c.Add2,
                                   PCode = c.PCode,
                                   Sub = c.Suburb,
                                   State = c.State,
                                   Country = c.Country,
                                   CoEmail = c.CoEmail,
                                   CoName = c.CoName,
                                   Notes = c.Notes,
                                   CustMob = c.CustMob,
                                   TradingAs = c.TradingAs,
                                   DateCreatedSecondary = DateTime.Now,
                                   OnAccount = false,
                                   Inactive = false,
                                   DateCreated = DateTime.Now,
                                   ModifiedDate = null,
                                   ModifiedDateUTC = DateTime.UtcNow
                               };

                        try
                        {
                            client.Customers.InsertOnSubmit(customerdatavalue);
                            client.SubmitChanges();
                            // Code is read after the insert has been submitted, and the log entry
                            // below is built from the same object.
                            customercode = customerdatavalue.Code;


                            #region Log-for-Insert
                            var logfiles = LogActivityExtension.LogEntryAction
                                    (LogAction.AddCustomer, GlobalEnumeration.GlobalEnumerationSettings.ScreenType.Sales,
                                    LogActivityExtension.CustomerLogDetails(customerdatavalue),
                                    GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Add,
                                    !string.IsNullOrWhiteSpace(username) ? username : string.Empty,
                                    !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty,
                                    !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                            if (logfiles != null)
                                client.LogFiles.InsertOnSubmit(logfiles);

                            client.SubmitChanges();
                            #endregion



                        }
                        catch (Exception)
                        {
                            transactionscope.Dispose();
                            return string.Empty;
                        }
                    }
                }

                #endregion

                #region Editing
                // A missing invoice aborts the edit and rolls back any customer insert or update,
                // along with its log row.
                var invc = client.SaleControls.Where(SaleControlPredicate.InvoiceNumberIs(invoiceheader.ToString())).SingleOrDefault();
                if (invc == null)
                {
                    transactionscope.Dispose();
                    return string.Empty;
                }
                // Uses <= rather than <, so a header whose stored UTC time equals the start moment
                // is still edited.
                if (DateTimeDayOfMonthHelper.DateTimeOffsetHelper(invc.ModifiedDateUTC) <= DateTimeDayOfMonthHelper.DateTimeOffsetHelper(datefrom))
                {
                    //edit
                    invc.LastUpdated = DateTime.Now;
                    invc.ModifiedDateUTC = DateTime.UtcNow;
                    invc.ResourceCategory = resourcecategory.ToString();
                    invc.ResourceType = resourcetype;
                    // Records the current user name when one is set, and a fixed fallback
                    // otherwise.
                    invc.CreatedBy = !string.IsNullOrWhiteSpace(username) ? username : "Api";
                    invc.SaleDate = salesheaderentrydetails.SaleDate;
                    // A non-numeric branch code, or one outside the short range, throws here and
                    // rolls everything back.
                    invc.BranchCode = short.Parse(salesheaderentrydetails.BranchCode);
                    invc.CustomerId = customercode;
                    invc.Invoice = salesheaderentrydetails.Invoice;
                    invc.InvoiceDeliveryDate = salesheaderentrydetails.InvoiceDeliveryDate;
                    invc.InvoiceDeliveryStatus = salesheaderentrydetails.InvoiceDeliveryStatus;
                    invc.InvStatus = salesheaderentrydetails.InvStatus;
                    invc.IsSaleExtracted = salesheaderentrydetails.IsSaleExtracted;
                    invc.NotesInv = salesheaderentrydetails.NotesInv;
                    invc.OrderNo = salesheaderentrydetails.OrderNo;
                    invc.PromoType = salesheaderentrydetails.PromoType;
                    // InternalRef is copied by this method only, not by the line-item edit.
                    invc.InternalRef = salesheaderentrydetails.InternalRef;
                    invc.SaleInd = salesheaderentrydetails.SaleInd;
                    invc.SaleLocation = salesheaderentrydetails.SaleLocation;
                    invc.SalesRep = salesheaderentrydetails.SalesRep;
                    invc.TotalDiscountAmount = salesheaderentrydetails.TotalDiscount;
                    invc.TotalPaymentAmount = salesheaderentrydetails.TotalPaymentAmount;
                    invc.TotalSalePrice = salesheaderentrydetails.TotalSalePrice;
                    invc.TotalTaxAmount = salesheaderentrydetails.TotalTaxAmount != null ? salesheaderentrydetails.TotalTaxAmount.Value : 0.00m;
                    invc.RecMasterCode = salesheaderentrydetails.RecMasterCode;
                    invc.Tillid = salesheaderentrydetails.Tillid;

                    try
                    {
                        client.SubmitChanges();

                        #region Log-Header-Edit
                        // Built from the header after its save; unlike the customer logs, this
                        // entry is inserted without a null check.
                        var logfile = LogActivityExtension.LogEntryAction
                            (LogAction.SalesInvoiceEdit, GlobalEnumeration.GlobalEnumerationSettings.ScreenType.Sales,
                            LogActivityExtension.SaleControlHeaderLogDetails(invc),
                            GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Edit,
                            !string.IsNullOrWhiteSpace(username) ? username : string.Empty,
                            !string.IsNullOrWhiteSpace(branchcode) ? branchcode : string.Empty,
                            !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                        client.LogFiles.InsertOnSubmit(logfile);
                        client.SubmitChanges();
                        #endregion

                    }
                    catch (Exception)
                    {
                        transactionscope.Dispose();
                        return string.Empty;
                    }
                }

                #endregion

                try
                {
                    // Flushes anything still pending on the shared context before Complete, so
                    // those changes join the same commit.
                    client.SubmitChanges();
                    transactionscope.Complete();
                    return invoiceheader.ToString();

                }
                catch (Exception)
                {
                    transactionscope.Dispose();
                    return string.Empty;
                }

            }
            finally
            {
                // Runs on every exit path and is what commits after Complete or rolls back without
                // it, including after exceptions that no inner catch handles.
                if (transactionscope != null) ((IDisposable)transactionscope).Dispose();
            }

        }

    }


}
