/*
 * Adds one invoice line to an existing sales invoice, and deletes invoice headers.
 * AddSaleInvoiceLineItem runs inside a single TransactionScope. It resolves the booking resource,
 * then inserts or updates the customer, then refreshes the invoice header and inserts the line,
 * and for a combo product it also inserts a combo header and its items. Every step writes its own
 * log row through the same ClientContext. Any caught failure returns 0 without completing the
 * scope, so every earlier SubmitChanges in the call is rolled back.
 * DeleteInvoiceHeaderByInvoiceNumber and the two internal helpers build and store the log rows and
 * the delete summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Sales.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Sales.Entity;
using SaleControl = ValsaVex.Sales.Data.SaleControl;
using ValsaVex.Booking.Data;
using ValsaVex.CardFile.Data;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Returns the database Code of the new sale detail row, or 0 when any caught step fails.
        /// It also returns 0 when the stored header's Code is not above zero, because no line is
        /// inserted then. Invalid input and a missing header are thrown as
        /// InvalidOperationException instead.
        /// </summary>
        public int AddSaleInvoiceLineItem(SalesControlEntity salescontrolentry)
        {
            // Only entries carrying more than one detail are rejected here. Later, the single line
            // is read as SaleDetails[0].
            if (salescontrolentry.SaleDetails.Count > 1)
            {
                throw new InvalidOperationException("Invalid sales entry submited for adding.");
            }
            else
            {
                var context = ClientContext;
                SalesControlEntity itemEntity = salescontrolentry;
                int invoicenumber = itemEntity.Invoice;
                int entrycodenumber = 0;
                string branchcode = itemEntity.BranchCode;
                string saleslocation = itemEntity.SaleLocation;
                DateTime? saledateandtime = itemEntity.SaleDate;
                string salesrep = itemEntity.SalesRep;
                string invoicenote = itemEntity.NotesInv;
                decimal totalsale = itemEntity.TotalSalePrice;
                decimal totalpayment = itemEntity.TotalPaymentAmount;
                decimal totaldiscount = itemEntity.TotalDiscount;
                int invoicestatus = itemEntity.InvStatus;
                string salesrefenrence = itemEntity.InternalRef;
                decimal? totaltaxamount = itemEntity.TotalTaxAmount;

                int computeddeliverystatus = itemEntity.InvoiceDeliveryStatus;
                DateTime? datelastupdated = itemEntity.InvoiceDeliveryDate;
                bool isdatelastupdatehaveValue = datelastupdated.HasValue;

                // The resource name stays empty and the category code stays 0 unless a booking
                // lookup below finds a match. In that case the header is saved with
                // ResourceCategory "0" and an empty ResourceType.
                SalesResourceEntity resourceinformation = itemEntity.SalesResourceInformation;
                string salesresourcename = string.Empty;
                int resourcecatcode = 0;
                // When no customer is supplied, customercode stays 0 and is written to the
                // header's CustomerId as 0.
                bool customerentryexists = itemEntity.Customer != null;
                int customercode = 0;

                // LINQ to SQL SubmitChanges calls made inside this scope join its ambient
                // transaction. Nothing is committed until ts.Complete near the end of the method.
                // Every early return and every throw leaves the scope uncompleted, which rolls
                // back all the work.
                using (var ts = new System.Transactions.TransactionScope())
                {
                    // The header is looked up by the invoice number as text, before the customer
                    // work begins. SingleOrDefault throws if more than one header matches that
                    // invoice. A missing header is only rejected after the customer step, and the
                    // throw there undoes that customer work.
                    SaleControl salecontrolentry = context.SaleControls
                                   .Where(SaleControlPredicate.InvoiceNumberIs(invoicenumber.ToString()))
                                   .SingleOrDefault();
                    // A resource is resolved only for a positive header code. A resource row
                    // matching both that header ID and the given name supplies the name and the
                    // category ID.
                    if (resourceinformation != null && resourceinformation.ResourceHeaderCode > 0)
                    {
                        var resourceheaderinformation = context.BookingResource
                            .Where(BookingPredicate.HeaderId(resourceinformation.ResourceHeaderCode))
                            .Where(BookingPredicate.IsCatNameExists(resourceinformation.ResourceName))
                            .SingleOrDefault();
                        if (resourceheaderinformation != null)
                        {
                            salesresourcename = resourceheaderinformation.ResourceName;
                            resourcecatcode = resourceheaderinformation.ResourceCatID;
                        }

                        // Fallback when no resource row matches the name. If the booking header
                        // itself exists, the name is cleared and the category code becomes that
                        // header's ResoruceHeaderID. If neither lookup matches, the defaults of
                        // empty and 0 remain.
                        if (resourceheaderinformation == null)
                        {
                            var bkheaderresource = context.BookingHeader
                                .Where(BookingPredicate.IsHeaderExistById(resourceinformation.ResourceHeaderCode))
                                .SingleOrDefault();
                            if (bkheaderresource != null)
                            {
                                salesresourcename = string.Empty;
                                resourcecatcode = bkheaderresource.ResoruceHeaderID;
                            }
                        }
                    }

                    if (customerentryexists)
                    {
                        var customerInformation = itemEntity.Customer;
                        // customerexist is true when the incoming Code is 0, and that case inserts
                        // a new customer. A non-zero Code goes to the update branch below.
                        bool customerexist = customerInformation.Code == 0;
                        if (customerexist)
                        {

                            // Blank optional text fields are stored as empty strings rather than
                            // null. TradingAs is trimmed, Add1 and Add2 are always emptied, and
                            // the account is created active and not on account.
                            var customerobj = new CardFile.Data.Customers()
                            {
                                Name = customerInformation.FirstName,
                                Surname = customerInformation.LastName,
                                Add = customerInformation.Add,
                                Add1 = string.Empty,
                                Add2 = string.Empty,
                                PCode = string.IsNullOrWhiteSpace(customerInformation.PCode) ? string.Empty : customerInformation.PCode,
                                Sub = string.IsNullOrWhiteSpace(customerInformation.Suburb) ? string.Empty : customerInformation.Suburb,
                                State = string.IsNullOrWhiteSpace(customerInformation.State) ? string.Empty : customerInformation.State,
                                Country = string.IsNullOrWhiteSpace(customerInformation.Country) ? string.Empty : customerInformation.Country,
                                CoEmail = customerInformation.CoEmail,
                                CoName = customerInformation.CoName,
                                Notes = string.IsNullOrWhiteSpace(customerInformation.Notes) ? string.Empty : customerInformation.Notes,
                                CustMob = string.IsNullOrWhiteSpace(customerInformation.CustMob) ? string.Empty : customerInformation.CustMob,
                                TradingAs = string.IsNullOrWhiteSpace(customerInformation.TradingAs) ? string.Empty : customerInformation.TradingAs.Trim(),
                                DateCreatedSecondary = DateTime.Now,
                                OnAccount = false,
                                Inactive = false,
                                DateCreated = DateTime.Now,
                                ModifiedDate = DateTime.Now
                            };
                            try
                            {

                                // The customer is submitted before customercode is read, so Code
                                // holds the value produced by the insert. The header later stores
                                // that value as CustomerId.
                                context.Customers.InsertOnSubmit(customerobj);
                                context.SubmitChanges();
                                customercode = customerobj.Code;
                                // Begin Add Log Reason for add customer
                                var customeraddedlogentry = customerobj.LogEntryAction(LogAction.AddCustomer, GlobalEnumerationSettings.ScreenType.Sales, customerobj.CustomerLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "Api", "", "");
                                if (customeraddedlogentry != null)
                                {
                                    context.LogFiles.InsertOnSubmit(customeraddedlogentry);
                                    context.SubmitChanges();
                                }
                                // End Add Log Reason fot add new customer
                            }
                            catch (Exception)
                            {
                                // Disposing the scope without Complete rolls back everything
                                // submitted so far in this call, and the method reports failure as
                                // 0.
                                ts.Dispose();
                                return 0;
                            }
                        }

                        if (!customerexist)
                        {
                            // The update branch needs the customer to exist already. An unknown
                            // Code abandons the whole call with 0 instead of creating a customer.
                            var customerforupdate = context.Customers
                                .Where(CustomersPredicate.IdIs(customerInformation.Code))
                                .SingleOrDefault();
                            if (customerforupdate == null)
                            {
                                ts.Dispose();
                                return 0;
                            }
                            customercode = customerInformation.Code;
                            customerforupdate.Name = customerInformation.FirstName;
                            customerforupdate.Surname = customerInformation.LastName;
                            customerforupdate.Add = customerInformation.Add;
                            customerforupdate.Add1 = string.Empty;
                            customerforupdate.Add2 = string.Empty;
                            customerforupdate.PCode = string.IsNullOrWhiteSpace(customerInformation.PCode) ? string.Empty : customerInformation.PCode;
                            customerforupdate.Sub = string.IsNullOrWhiteSpace(customerInformation.Suburb) ? string.Empty : customerInformation.Suburb;
                            customerforupdate.State = string.IsNullOrWhiteSpace(customerInformation.State) ? string.Empty : customerInformation.State;
                            customerforupdate.Country = string.IsNullOrWhiteSpace(customerInformation.Country) ? string.Empty : customerInformation.Country;
                            customerforupdate.CoEmail = customerInformation.CoEmail;
                            customerforupdate.CoName = customerInformation.CoName;
                            customerforupdate.Notes = string.IsNullOrWhiteSpace(customerInformation.Notes) ? string.Empty : customerInformation.Notes;
                            customerforupdate.CustMob = string.IsNullOrWhiteSpace(customerInformation.CustMob) ? string.Empty : customerInformation.CustMob;
                            customerforupdate.TradingAs = string.IsNullOrWhiteSpace(customerInformation.TradingAs) ? string.Empty : customerInformation.TradingAs.Trim();
                            // DateCreatedSecondary is set to the existing creation date. Only when
                            // that date is null does it take the current time, and DateCreated is
                            // filled the same way. ModifiedDate always becomes now.
                            customerforupdate.DateCreatedSecondary = customerforupdate.DateCreated ?? DateTime.Now;
                            customerforupdate.OnAccount = false;
                            customerforupdate.Inactive = false;
                            customerforupdate.DateCreated = customerforupdate.DateCreated ?? DateTime.Now;
                            customerforupdate.ModifiedDate = DateTime.Now;
                            try
                            {
                                context.SubmitChanges();
                                customercode = customerforupdate.Code;
                            }
                            catch (Exception)
                            {
                                ts.Dispose();
                                return 0;
                            }
                        }
                        
                    }

                    // Throwing here, inside the using block, disposes the scope uncompleted. Any
                    // customer inserted or updated above is rolled back with it.
                    if (salecontrolentry == null)
                    {
                        throw new InvalidOperationException("Sales header canot be null");
                    }
                    else
                    {
                        // This depends on which last updated resides in db for specific entry and to de update
                        if (salecontrolentry.LastUpdated < salescontrolentry.LastUpdated)
                        {
                            // The stored LastUpdated becomes the server's current time, not the
                            // incoming timestamp.
                            salecontrolentry.LastUpdated = DateTime.Now;
                            salecontrolentry.ResourceCategory = resourcecatcode.ToString();
                            salecontrolentry.ResourceType = salesresourcename;
                            salecontrolentry.CreatedBy = !string.IsNullOrWhiteSpace(username) ? username : "Api";
                            salecontrolentry.SaleDate = salescontrolentry.SaleDate;
                            // Int16.Parse throws for a non-numeric branch code or one outside the
                            // range -32768 to 32767, such as "40000". This happens outside any try
                            // block, so the exception leaves the method and the scope rolls back.
                            salecontrolentry.BranchCode = Int16.Parse(salescontrolentry.BranchCode);
                            salecontrolentry.CustomerId = customercode;
                            salecontrolentry.Invoice = salescontrolentry.Invoice;
                            salecontrolentry.InvoiceDeliveryDate = salescontrolentry.InvoiceDeliveryDate;
                            salecontrolentry.InvoiceDeliveryStatus = salescontrolentry.InvoiceDeliveryStatus;
                            salecontrolentry.InvStatus = salescontrolentry.InvStatus;
                            salecontrolentry.IsSaleExtracted = salescontrolentry.IsSaleExtracted;
                            salecontrolentry.NotesInv = salescontrolentry.NotesInv;
                            salecontrolentry.OrderNo = salescontrolentry.OrderNo;
                            salecontrolentry.PromoType = salescontrolentry.PromoType;
                            salecontrolentry.SaleInd = salescontrolentry.SaleInd;
                            salecontrolentry.SaleLocation = salescontrolentry.SaleLocation;
                            salecontrolentry.SalesRep = salescontrolentry.SalesRep;
                            salecontrolentry.TotalDiscountAmount = salescontrolentry.TotalDiscount;
                            salecontrolentry.TotalPaymentAmount = salescontrolentry.TotalPaymentAmount;
                            salecontrolentry.TotalSalePrice = salescontrolentry.TotalSalePrice;
                            // A null incoming tax total is saved as 0.
                            salecontrolentry.TotalTaxAmount = salescontrolentry.TotalTaxAmount ?? 0;
                            salecontrolentry.RecMasterCode = salescontrolentry.RecMasterCode;
                            salecontrolentry.Tillid = salescontrolentry.Tillid;
                        }
                        try
                        {
                            // The header is submitted and an edit log row is written even when the
                            // timestamp check skipped the field copy. A failure in either returns
                            // 0.
                            context.SubmitChanges();
                            // Begin Log Reason for invoice modify
                            var modifiedsaleentry = salecontrolentry.LogEntryAction(LogAction.SalesInvoiceEdit, GlobalEnumerationSettings.ScreenType.Sales, salecontrolentry.SaleControlHeaderLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Edit, !string.IsNullOrWhiteSpace(username) ? username : "Api", "", "");
                            if (modifiedsaleentry != null)
                            {
                                context.LogFiles.InsertOnSubmit(modifiedsaleentry);
                                context.SubmitChanges();
                            }
                            // End Log Reason for invoice modify
                        }
                        catch (Exception)
                        {
                            ts.Dispose();
                            return 0;
                        }
                        // The line is inserted only when the header has a positive Code. Otherwise
                        // entrycodenumber stays 0, and the transaction still completes with the
                        // header and customer changes.
                        if (salecontrolentry != null && salecontrolentry.Code > 0)
                        {
                            //Single Line for each entry. 
                            SaleDetailsEntity saledetail = salescontrolentry.SaleDetails[0];
                            // The line takes its Invoice from the stored header. Null Discount,
                            // MeasuredQty and SystemStatus become 0, and a null PurchaseDate
                            // becomes now. LastUpdated stays null when the incoming value is null.
                            // Its BranchCode is parsed to Int16 outside a try block, like the
                            // header's.
                            var saledetailentry = new SaleDetails()
                            {
                                Invoice = salecontrolentry.Invoice,
                                AccBarcode = saledetail.Barcode,
                                AccDesc = saledetail.ProductDescription,
                                AccSale = saledetail.IsProductSale,
                                Notes = saledetail.ItemNote,
                                ToRepDate = DateTime.Now,
                                Supplier = saledetail.SupplierName,
                                SalePrice = saledetail.SalePrice,
                                PurchDate = saledetail.PurchaseDate ?? DateTime.Now,
                                PurchPrice = saledetail.PurchasePrice,
                                BranchCode = Int16.Parse(saledetail.BranchCode),
                                SuppProdCode = saledetail.ProductCode,
                                Gst = saledetail.Gst,
                                SalesTax = saledetail.SalesTax,
                                IsDocketPrinted = saledetail.IsDocketPrinted,
                                Discount = saledetail.Discount ?? 0,
                                MeasuredQty = saledetail.MeasuredQty ?? 0,
                                SystemStatus = saledetail.SystemStatus ?? 0,
                                StatusId = saledetail.ItemStatus == 0 ? 0 : saledetail.ItemStatus,
                                LastUpdated = saledetail.LastUpdated == null ? (DateTime?)null : saledetail.LastUpdated.Value,
                                RecMasterCode = saledetail.RecMasterCode,
                                Tillid = saledetail.Tillid
                            };
                            try
                            {
                                context.SaleDetails.InsertOnSubmit(saledetailentry);
                                context.SubmitChanges();
                                // This Code, read after the insert is submitted, is the value the
                                // method returns on success.
                                entrycodenumber = saledetailentry.Code;
                                // Log reason
                                var loggeditemadded = saledetailentry.LogEntryAction(LogAction.SalesInvoiceLineAdded, GlobalEnumerationSettings.ScreenType.Sales, saledetailentry.SaleDetailLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "Api", "", "");
                                if (loggeditemadded != null)
                                {
                                    context.LogFiles.InsertOnSubmit(loggeditemadded);
                                    context.SubmitChanges();
                                }
                                // End Log reason
                            }
                            catch (Exception)
                            {
                                ts.Dispose();
                                return 0;
                            }

                            // Check if sales entry for combo contain combo informations.
                            if (saledetail.SalesComboInformation != null && saledetail.SalesComboInformation.ComboItemList.Count > 0)
                            {
                                SalesComboInformation comboInformation = saledetail.SalesComboInformation;
                                // The combo header is linked to the new sale line through its Code
                                // and to the invoice through the invoice number as text. It is
                                // submitted first, so its own Code exists before the items need
                                // it.
                                var combobarentry = new SalesComboHeader()
                                {
                                    SaleDetailCode = saledetailentry.Code,
                                    InvoiceNumber = invoicenumber.ToString(),
                                    ItemParentBarCode = comboInformation.ParentBarCode,
                                    RetailPrice = comboInformation.RetailPrice,
                                    ItemBarcode = comboInformation.ItemBarCode,
                                    SegmentCode = comboInformation.SegmentCode,
                                    TaxAmount = comboInformation.TaxAmount
                                };
                                try
                                {

                                    context.SalesComboHeader.InsertOnSubmit(combobarentry);
                                    context.SubmitChanges();
                                    // Log reason
                                    var comboHeaderaddedlog = combobarentry.LogEntryAction(LogAction.SalesComboHeaderAdd, GlobalEnumerationSettings.ScreenType.Sales, combobarentry.SalesComboHeaderLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(username) ? username : "Api", "", "");
                                    if (comboHeaderaddedlog != null)
                                    {
                                        context.LogFiles.InsertOnSubmit(comboHeaderaddedlog);
                                        context.SubmitChanges();
                                    }
                                    // End Log reason
                                }
                                catch (Exception)
                                {
                                    ts.Dispose();
                                    return 0;
                                }

                                // Begin Combo Items Line
                                List<SaleComboItem> lstSalesComboItems = new List<SaleComboItem>();
                                foreach (var comboitem in comboInformation.ComboItemList)
                                {
                                    string sectioncategoryname = comboitem.CategoryName;
                                    string comboshortname = comboitem.ComboShortName;
                                    int shortsegmentcode = comboitem.SegmentationCode;

                                    lstSalesComboItems.Add(new SaleComboItem()
                                    {
                                        ComboHeaderCode = 0,
                                        InvoiceNumber = invoicenumber.ToString(),
                                        SegmentCode = shortsegmentcode,
                                        CategoryName = sectioncategoryname,
                                        ComboShortName = comboshortname
                                    });
                                }

                                // Each item is pointed at the combo header submitted above. For
                                // example, if the header was saved with Code 57, all items get
                                // ComboHeaderCode 57.
                                foreach (SaleComboItem combolineitem in lstSalesComboItems)
                                {
                                    combolineitem.ComboHeaderCode = combobarentry.Code;
                                }

                                try
                                {
                                    // All combo items are inserted in one SubmitChanges. Their log
                                    // rows are then built from the same list and stored only when
                                    // that conversion produces at least one entry.
                                    context.SaleComboItem.InsertAllOnSubmit(lstSalesComboItems);
                                    context.SubmitChanges();
                                    // Log reason
                                    var logentries = lstSalesComboItems.SaleComboItemLogDetails(LogAction.SalesComboItemsAdd, "Add", !string.IsNullOrWhiteSpace(username) ? username : "Api", "", "");
                                    if (logentries != null && logentries.Count > 0)
                                    {
                                        var logentrylist = logentries.LogFileListByUserActivityList();
                                        if (logentrylist != null && logentrylist.Count > 0)
                                        {
                                            context.LogFiles.InsertAllOnSubmit(logentrylist);
                                            context.SubmitChanges();
                                        }

                                    }
                                    // End Log reason
                                }
                                catch (Exception)
                                {
                                    ts.Dispose();
                                    return 0;
                                }
                            }
                        }
                    }

                    try
                    {
                        // Completing the scope marks all work in this call for commit when the
                        // using block disposes it. If Complete throws, the catch returns 0 and the
                        // work is rolled back.
                        ts.Complete();
                        return entrycodenumber;
                    }
                    catch (Exception)
                    {
                        ts.Dispose();
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the header for the given invoice number and returns true, or returns false when
        /// no header matches. Only the SaleControl row is deleted by this code. No transaction
        /// scope is opened here, so each of the three SubmitChanges calls stands on its own unless
        /// the caller provides one.
        /// </summary>
        public bool DeleteInvoiceHeaderByInvoiceNumber(int invoicenumber)
        {
            var context = ClientContext;
            // SingleOrDefault throws if more than one header carries this invoice number.
            SaleControl itemtodelete = context.SaleControls.Where(SaleControlPredicate.InvoiceNumberIs(invoicenumber.ToString())).SingleOrDefault();
            if (itemtodelete != null)
            {
                // The delete is submitted before the log is built. The log details are still read
                // from the in-memory header object.
                context.SaleControls.DeleteOnSubmit(itemtodelete);
                context.SubmitChanges();
                // Log Reason
                var saleEntryDeleted = itemtodelete.LogEntryAction(LogAction.SaleInvoiceDelete, !string.IsNullOrWhiteSpace(screenname) ? screenname : "", itemtodelete.SaleControlHeaderLogDetails(), GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(username) ? username : "Api", !string.IsNullOrWhiteSpace(branchcode)  ? branchcode : "", "");
                if (saleEntryDeleted != null)
                {
                    context.LogFiles.InsertOnSubmit(saleEntryDeleted);
                    context.SubmitChanges();
                }
                // End Log Reason

                // Begin Deleted Log Summary Entry

                var logSummaryEntry = DeleteSummarySingleEntry(itemtodelete.Code, GlobalEnumerationSettings.DeleteTableLogAction.Sales);
                if (logSummaryEntry != null)
                {
                    context.DeleteLogEntryDataSummary.InsertOnSubmit(logSummaryEntry);
                    context.SubmitChanges();
                }

                // End Deleted Log Summary Entry

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Maps each user activity to a LogFile one-for-one, copying action, branch, details,
        /// reason, screen and user. An empty input list gives an empty result. A null list makes
        /// the LINQ query throw ArgumentNullException.
        /// </summary>
        internal List<LogFile> LogFileListByUserActivityList(List<UserLogActivity> listofuseractivities)
        {
            List<LogFile> listofsalecombosite = new List<LogFile>();
            listofsalecombosite.AddRange(from u in listofuseractivities
                                         select new LogFile()
                                         {
                                             // Each row is stamped with the local time at the
                                             // moment of mapping, not a time carried by the
                                             // activity.
                                             Action = u.Action,
                                             Branch = u.BranchCode,
                                             Details = u.Details,
                                             EntryDate = DateTime.Now,
                                             Reason = u.Reason,
                                             Screen = u.ScreenName,
                                             User = u.UserName

                                         });

            return listofsalecombosite;
        }

        /// <summary>
        /// Builds an unsaved delete summary for one removed record, leaving the insert and
        /// SubmitChanges to the caller. Code 0 leaves the key to the insert. The entry stores both
        /// local and UTC timestamps, and the table name comes from the action value's
        /// LogEntryTableName.
        /// </summary>
        internal DeleteLogEntryDataSummary DeleteSummarySingleEntry(int parentrecordnumber, GlobalEnumerationSettings.DeleteTableLogAction deletedactionobject)
        {
            var deletedItem = new DeleteLogEntryDataSummary()
            {
                Code = 0,
                ActionDate = DateTime.Now,
                ActionDateUTC = new DateTimeOffset(DateTime.UtcNow),
                RecordNumber = parentrecordnumber,
                DeletedObjectName = deletedactionobject.LogEntryTableName()
            };
            return deletedItem;
        }
    }
}
