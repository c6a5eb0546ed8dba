/*
 * Keeps the product catalogue and its per-branch stock profiles in step, clears stock
 * reservations, turns a reservation's stock into a sales invoice, and reads product combo
 * groupings, all through LINQ to SQL on ClientContext. Each catalogue write adds or updates
 * AccTypeList rows, then walks the branch profiles and either resets the matching AccTypeProfile
 * for the product type to MinStock 1 and MaxStock 5 or queues a new one with those limits. Writes
 * run inside a TransactionScope: changes are queued, SubmitChanges sends them, and scope.Complete
 * commits; leaving the scope without Complete rolls everything back.
 */
#region Using Directives

using System;
using System.Transactions;
using System.Linq;
using System.Collections.Generic;
using ValsaVex.Inventory.Data;
using ValsaVex.Data;
using ValsaVex.Tool.Helper;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Sales.Entity;
using ValsaVex.Db;
using ValsaVex.Security.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels;
using ValsaVex.LogActivities;
using System.Collections;
using ValsaVex.Sales.Data;
#endregion
namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {
        #region Product Catagory


        /// <summary>
        /// Inserts one AccTypeList row per input and gives each branch a stock profile for each
        /// input's Type, all in one transaction with a single SubmitChanges at the end. With 3
        /// branches and 2 entries the branch loop runs 6 times, each time either resetting an
        /// existing profile or queueing a new one. Returns true on commit. A failure in
        /// SubmitChanges rolls back and returns false, so no entry of the batch is kept. Exceptions
        /// raised while building rows, such as trimming a null AccBarcode, are not caught and leave
        /// the method with nothing committed.
        /// </summary>
        public bool CatalogueListAddNewEntries(List<AccTypeList> cataloguenewentries)
        {
            using (var scope=new TransactionScope())
            {
                // Every new row and new profile is queued on this one context, so the single
                // SubmitChanges below sends them together.
                var context = ClientContext;
                // Branches are read once, before the loop, so every entry is paired with the same
                // branch list.
                var listOfBranches = GetCatalogueBranchTypeProfile();
                foreach(var items in cataloguenewentries)
                {
                    var cataloguetype = items.Type;
                    // New rows always start with Discontinued false and both LastModified and
                    // DateCreated set to the local server time, whatever the input holds.
                    var newentity = new AccTypeList()
                    {
                        // Key to have unique field in this table. we don't have Row-Unique Identifyer
                        AccBarcode = items.AccBarcode.Trim(),
                        Type = items.Type,
                        Description = items.Description,
                         
                        Cat0 = items.Cat0,            // Catelog Family
                        ProdGroupId = items.ProdGroupId, // Catelog Group
                        SupName = items.SupName,        // Supplier Name
                        SupProdCode = items.SupProdCode,        // Supplier Product Code
                        AccPurchPrice = items.AccPurchPrice,  // Account Purchase Price
                        AccSalePrice = items.AccSalePrice,    // Account Sales Price

                        IsSpeedButton = items.IsSpeedButton,
                        Gst = items.Gst,                    // GST
                        ByPassStk = items.ByPassStk,
                     
                        Cat2 = items.Cat2,
                        Cat3 = items.Cat3,
                        Cat4 = items.Cat4,
                        Height = items.Height,
                        Width = items.Width,
                        AccountRef = items.AccountRef,
                        MinRrp =  items.MinRrp,
                        GstFreeAmt = items.GstFreeAmt,        
                        Length = items.Length,       
                        VIProduct = items.VIProduct,     
                        IsCreditNote = items.IsCreditNote,   
                        Manufacturer = items.Manufacturer,    

                        DisplayOnWeb = items.DisplayOnWeb,    
                        WebDescription = items.WebDescription,     
                        WebAddress = items.WebAddress,       
                        IsAddToFranchises = items.IsAddToFranchises,
                        Colour = items.Colour,                
                        Discontinued = false,
                        LastModified = DateTime.Now,
                        DateCreated = DateTime.Now
                    };
                    // Only queued here; nothing reaches the database until SubmitChanges at the
                    // end.
                    context.AccTypeLists.InsertOnSubmit(newentity);
                    // With no branch profiles at all, the products are added without any stock
                    // profiles.
                    if (listOfBranches.Any())
                    {
                        foreach(var brancheId in listOfBranches)
                        {
                            var branchcode = brancheId.BranchProfileID;
                            // BranchProfileID is turned into text because profiles store the
                            // branch id as a string; the lookup throws if more than one profile
                            // matches the branch and type.
                            var cataloguebybranchid = GetCatalogueProfileByBranchCodeandTypeName(branchcode.ToString(), cataloguetype);
                            if (cataloguebybranchid != null)
                            {
                                // An existing profile has its limits reset to 1 and 5, overwriting
                                // whatever limits it held before.
                                cataloguebybranchid.MinStock = 1;
                                cataloguebybranchid.MaxStock = 5;
                            }
                            else
                            {
                                var newProfile = new AccTypeProfile()
                                {
                                    BranchProfileID = branchcode.ToString(),
                                    AccType = cataloguetype.Trim(),
                                    MinStock = 1,
                                    MaxStock = 5,
                                    Discontinued = false
                                };
                                // Queued on the same context as the product rows, so it is saved
                                // or rolled back with them.
                                context.AccTypeProfiles.InsertOnSubmit(newProfile);
                            }
                            
                        }
                    }
                }
                try
                {
                    context.SubmitChanges();
                    scope.Complete();
                    return true;
                }
                catch(Exception)
                {
                    // Rolls back the ambient transaction this scope opened, discarding every row
                    // queued for earlier entries too; the scope's Dispose then has nothing to
                    // commit.
                    System.Transactions.Transaction.Current.Rollback();
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the first catalogue row that AccTypeListPredicate.isCodeExist accepts for code,
        /// or null when none does; unlike the single update path, several matches do not throw
        /// here.
        /// </summary>
        public AccTypeList GetProductCatalogueByCode(int code)
        {
            return ClientContext.AccTypeLists.Where(AccTypeListPredicate.isCodeExist(code)).FirstOrDefault();
        }

        /// <summary>
        /// Updates one catalogue row found by its Id, ensures branch profiles for its Type and
        /// writes an audit log row, all in one transaction. Returns true only after a commit.
        /// Returns false without writing when no row has that Id or when the current UTC time is
        /// not later than the stored ModifiedDateUTC. A failure in the final save or in logging is
        /// rethrown as ApplicationException carrying only the original message, so callers get an
        /// exception rather than false.
        /// </summary>
        public  bool CatalogueListForUpdateSingle(AccTypeList catalogueEntry)
        {
            CpContext context = ClientContext;
            using (var scope=new TransactionScope())
            {
                var updatedone = catalogueEntry;
                // SingleOrDefault throws when the predicate matches more than one row, so Id must
                // identify a single entry.
                var oldEntry = context.AccTypeLists.Where(AccTypeListPredicate.isCodeExist(updatedone.Id)).SingleOrDefault();
                if(oldEntry!=null)
                {
                    
                    // Both times pass through DateTimeDayOfMonthHelper so they are compared in the
                    // same form; the update runs only when the present UTC time is strictly later
                    // than the stored stamp, otherwise control falls through to return false.
                    var deeper = DateTimeDayOfMonthHelper.ObtainCurrentUTC();
                    var deeper2 = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(oldEntry.ModifiedDateUTC);
                    if (deeper>deeper2 )

                    {
                        // Type is trimmed once and reused for the stored value and every profile
                        // lookup below, so the row and its profiles use the same text.
                        var cataloguetype = updatedone.Type.Trim();
                        oldEntry.Type = cataloguetype;
                        oldEntry.LastModified = DateTime.Now;
                        // This refreshed ModifiedDateUTC is the value the time check above reads
                        // on the next call for this row.
                        oldEntry.ModifiedDateUTC = DateTime.UtcNow;
                        oldEntry.SupProdCode = updatedone.SupProdCode;
                        oldEntry.Description = updatedone.Description;
                        oldEntry.Cat0 =  updatedone.Cat0;// Catelog Family
                        oldEntry.SupName = updatedone.SupName;        // Supplier Name
                        oldEntry.ProdGroupId = updatedone.ProdGroupId.Trim();  // Catelog Group
                        oldEntry.Gst = updatedone.Gst; // Product Gst Status
                        oldEntry.AccPurchPrice = updatedone.AccPurchPrice;  // Account Purchase Price
                        oldEntry.AccSalePrice = updatedone.AccSalePrice;    // Account Sales Price
                        oldEntry.AccPurchPrice = updatedone.AccPurchPrice; // Duplicate Entry
                        oldEntry.DisplayOnWeb = updatedone.DisplayOnWeb;
                        oldEntry.Cat2 = updatedone.Cat2;// Catelog Family2
                        oldEntry.Cat3 = updatedone.Cat3;// Catelog Family3
                        oldEntry.Cat4 = updatedone.Cat4;// Catelog Family4
                    
                        // Website
                        oldEntry.WebAddress = updatedone.WebAddress;
                        oldEntry.WebDescription = updatedone.WebDescription;

                        oldEntry.AccountRef = updatedone.AccountRef;    // Account Origin Account
                        oldEntry.Colour = updatedone.Colour;            // Product Colour
                        oldEntry.ComPerc = updatedone.ComPerc;    // Commission Percentage
                        oldEntry.Manufacturer = updatedone.Manufacturer;    // Manufacturer
                        oldEntry.GstFreeAmt = updatedone.GstFreeAmt;    // GST EX Amt
                        oldEntry.Location1 = updatedone.Location1;    // Location1 warehouse
                        oldEntry.Location2 = updatedone.Location2;    // Location2 warehouse
                        oldEntry.MinRrp = updatedone.MinRrp;    // MinRRP 
                        oldEntry.IsCreditNote = updatedone.IsCreditNote;    // Credit note
                        oldEntry.IsSpeedButton = updatedone.IsSpeedButton;
                        oldEntry.ImageAvailable = updatedone.ImageAvailable; // Image file Exist
                        oldEntry.ExtraGroupName = updatedone.ExtraGroupName; // Stocktake Groupname in Android
                        oldEntry.IsStandeardItemsAvailable = updatedone.IsStandeardItemsAvailable; // Standard address standment available
                        // Saves the product fields on their own inside the scope; they are still
                        // undone if the scope later ends without Complete.
                        context.SubmitChanges();

                        var getlistOfbranches = GetCatalogueBranchTypeProfile();
                        if (getlistOfbranches.Any())
                        {
                            foreach (var branch in getlistOfbranches)
                            {

                                var brancheId = branch.BranchProfileID;
                                var branchtype = branch.BranchProfileType;
                                // Branches whose id text or BranchProfileType is blank are skipped
                                // and get no profile for this type.
                                if (!(string.IsNullOrWhiteSpace(brancheId.ToString())) && (!string.IsNullOrWhiteSpace(branchtype)))
                                {
                                    // Same exact-match lookup as in the add path; more than one
                                    // matching profile makes it throw before the try block.
                                    var profileByBranch = GetCatalogueProfileByBranchCodeandTypeName(brancheId.ToString(), cataloguetype);
                                    if (profileByBranch != null)
                                    {
                                        profileByBranch.MinStock =  1;
                                        profileByBranch.MaxStock = 5;
                                    }
                                    else
                                    {
                                        var newProfile = new AccTypeProfile();
                                        newProfile.BranchProfileID = brancheId.ToString();
                                        newProfile.AccType = cataloguetype;
                                        newProfile.Discontinued = false;
                                        newProfile.MaxStock = 5;
                                        newProfile.MinStock = 1;
                                        context.AccTypeProfiles.InsertOnSubmit(newProfile);
                                    }
                                }
                            }
                        }
                       

                        try
                        {
                            context.SubmitChanges();

                            // The log row describes the updated entry, recorded as AddProduct with
                            // reason type Update; blank screenname, username and branchcode, read
                            // from this manager's own members, are written as an empty string, api
                            // and an empty string.
                            var log = LogActivityExtension.LogEntryAction(ValsaVex.Security.LogAction.AddProduct, string.IsNullOrWhiteSpace(screenname) ? "" : screenname, LogActivityExtension.ProductLogDetails(oldEntry), GlobalEnumerationSettings.GlobalReasonType.Update, string.IsNullOrWhiteSpace(username) ? "api" : username, string.IsNullOrWhiteSpace(branchcode) ? "" : branchcode, "");
                            // A null log is skipped and the method still commits the product and
                            // profile changes.
                            if (log != null)
                            {
                                context.LogFiles.InsertOnSubmit(log);
                                context.SubmitChanges();
                            }
                            scope.Complete();
                            return true;
                      
                        }
                        catch (Exception ex)
                        {
                            // Disposing the scope without Complete aborts the transaction, undoing
                            // both saves and any log row; the new exception carries only the
                            // message, with no inner exception or original stack trace.
                            scope.Dispose();
                            throw new ApplicationException(ex.Message);
                        }
                        
                    }
                    
                    
                }
            }
            // Reached when no row matched or the time check failed; the scope ends without
            // Complete, though nothing had been saved.
            return false;
        }
        /// <summary>
        /// Updates existing catalogue rows matched by barcode, each only when the incoming
        /// LastModified is later than the stored one, and ensures branch profiles for each updated
        /// Type; all changes go out in one SubmitChanges inside one transaction. Inputs with no
        /// matching row or an older stamp are skipped without notice. Returns true on commit and
        /// false when saving fails, in which case nothing from the batch is kept. Unlike the single
        /// update, it writes no log and leaves ModifiedDateUTC, Gst, ExtraGroupName and
        /// IsStandeardItemsAvailable untouched.
        /// </summary>
        public bool CatalogueListForUpdate(List<AccTypeList> cataloguelist)
        {
            using(var scope=new TransactionScope())
            {
                var tblAccTypeList = ClientContext;
                foreach(var entry in cataloguelist)
                {
                    var updatedone = entry;
                    // The stored row is found by the incoming AccBarcode as given, without
                    // trimming.
                    var oldEntry = GetAccTypeListByCode(updatedone.AccBarcode);
                    if(oldEntry!=null)
                    {
                        // Example: an incoming stamp of 10:05 against a stored 10:00 updates the
                        // row; an equal or earlier stamp leaves it as it is.
                        if (updatedone.LastModified > oldEntry.LastModified)
                        {
                            var cataloguetype = updatedone.Type.Trim();
                            oldEntry.Type = cataloguetype;
                            // The stored stamp becomes the server's local now, not the incoming
                            // value, so a later batch must carry a stamp newer than this write
                            // time to pass the check.
                            oldEntry.LastModified = DateTime.Now;
                            oldEntry.SupProdCode = updatedone.SupProdCode;
                            oldEntry.Description = updatedone.Description;
                            oldEntry.Cat0 = entry.Cat0;// Catelog Family
                            oldEntry.SupName = entry.SupName;        // Supplier Name
                            oldEntry.ProdGroupId = entry.ProdGroupId.Trim();  // Catelog Group
                            oldEntry.AccPurchPrice = entry.AccPurchPrice;  // Account Purchase Price
                            oldEntry.AccSalePrice = entry.AccSalePrice;    // Account Sales Price
                            oldEntry.AccPurchPrice = updatedone.AccPurchPrice; // Duplicate Entry
                            oldEntry.DisplayOnWeb = entry.DisplayOnWeb;

                            oldEntry.Cat2 = entry.Cat2;// Catelog Family2
                            oldEntry.Cat3 = entry.Cat3;// Catelog Family3
                            oldEntry.Cat4 = entry.Cat4;// Catelog Family4
                            oldEntry.WebAddress = entry.WebAddress;// Web Supplier Data
                            oldEntry.WebDescription = entry.WebDescription; // Web Supplier Data
                            oldEntry.AccountRef = entry.AccountRef;    // Account Origin Account
                            oldEntry.Colour = entry.Colour;            // Product Colour
                            oldEntry.ComPerc = entry.ComPerc;    // Commission Percentage
                            oldEntry.Manufacturer = entry.Manufacturer;    // Manufacturer
                            oldEntry.GstFreeAmt = entry.GstFreeAmt;    // GST EX Amt
                            oldEntry.Location1 = entry.Location1;    // Location1 warehouse
                            oldEntry.Location2 = entry.Location2;    // Location2 warehouse
                            oldEntry.MinRrp = entry.MinRrp;    // MinRRP 
                            oldEntry.IsCreditNote = entry.IsCreditNote;    // Credit note
                            oldEntry.IsSpeedButton = entry.IsSpeedButton;
                            oldEntry.ImageAvailable = entry.ImageAvailable; // Image file Exist
                            // Branches are read again for each updated entry rather than once per
                            // batch.
                            var listOfbranches = GetCatalogueBranchTypeProfile();
                            if (listOfbranches.Any())
                            {
                                foreach (var branch in listOfbranches)
                                {

                                    var brancheId = branch.BranchProfileID;
                                    var branchtype = branch.BranchProfileType;
                                    // Same blank id and blank type filter as the single update, so
                                    // skipped branches get no profile.
                                    if (!(string.IsNullOrWhiteSpace(brancheId.ToString())) && (!string.IsNullOrWhiteSpace(branchtype)))
                                    {
                                        var profileByBranch = GetCatalogueProfileByBranchCodeandTypeName(brancheId.ToString(), cataloguetype);
                                        if (profileByBranch != null)
                                        {
                                            profileByBranch.MinStock = 1;
                                            profileByBranch.MaxStock = 5;
                                        }
                                        else
                                        {
                                            var newProfile = new AccTypeProfile()
                                            {
                                                BranchProfileID = brancheId.ToString(),
                                                AccType = cataloguetype,
                                                Discontinued = false,
                                                MaxStock = 5,
                                                MinStock = 1
                                            };
                                            // Queued on the batch context so profiles commit or
                                            // roll back together with the product changes.
                                            tblAccTypeList.AccTypeProfiles.InsertOnSubmit(newProfile);
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                try
                {
                    tblAccTypeList.SubmitChanges();
                    scope.Complete();
                }
                catch(Exception)
                {
                    // Discards every queued change from the whole batch, not just the entry that
                    // failed.
                    System.Transactions.Transaction.Current.Rollback();
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Returns every branch profile row with no filter; the catalogue writers use it to decide
        /// which branches get stock profiles.
        /// </summary>
        public List<BranchProfiles> GetCatalogueBranchTypeProfile()
        {
            var branchlist = ClientContext.BranchProfiles;
            return branchlist.ToList();
        }

        /// <summary>
        /// Finds the one profile for an exact branch id and type pair, comparing the values as
        /// passed without trimming. Returns null when none exists, and SingleOrDefault throws
        /// InvalidOperationException when more than one does.
        /// </summary>
        public AccTypeProfile GetCatalogueProfileByBranchCodeandTypeName(string branchProfilId, string catalogueTypeName)
        {
            var brancwithcatalog = ClientContext.AccTypeProfiles.SingleOrDefault(i => i.BranchProfileID == branchProfilId && i.AccType == catalogueTypeName);
            if (brancwithcatalog == null)
                return null;
            else
                return brancwithcatalog;
        }
        #endregion

        #region Product Stock
        /// <summary>
        /// Clears the reservation on each stock row whose StockId appears in stocklist and returns
        /// those rows as loaded from the database. Only StockId is read from the inputs; ids with
        /// no stock row are dropped, so the result can be shorter than the input, and an empty
        /// input gives an empty list.
        /// </summary>
        public List<Stocks> DeallocateStockbyProposedList(List<Stocks> stocklist,string reservationnumber)
        {
            var newstocklist = new List<Stocks>();
            // The projection is lazy; the Contains below is sent to the database as an IN list of
            // these ids.
            var stockidlist =( from o in stocklist 
                              select o.StockId).AsEnumerable();
            using (var transaction = new TransactionScope())
            {
                var context = ClientContext;

                newstocklist = context.Stocks.Where(l => stockidlist.Contains(l.StockId)).ToList();
                foreach(var items in newstocklist)
                {
                    // Number and status become null while the three note fields become empty
                    // strings, so lookups by reservation number no longer return these rows.
                    items.ReservationNumber=null;
				    items.StockStatusID=null;
				    items.ReservationInternalnote="";
				    items.Reservationnote="";
				    items.Reservationsalerepname="";
                }
                
                // Saves and commits before returning; a failure in SubmitChanges propagates out
                // and the scope rolls back.
                context.SubmitChanges();
                transaction.Complete();
            }
                
           // Returns the loaded and cleared entities, not the caller's own objects.
           return newstocklist;
        }
        /// <summary>
        /// Matches stock rows whose ReservationNumber equals the trimmed argument; stored values
        /// are compared as they are, and a null argument throws NullReferenceException from Trim.
        /// </summary>
        public List<Stocks> getStockAllocationByReservationNumber(string ReservationNumber)
        {
            return ClientContext.Stocks.Where(i => i.ReservationNumber == ReservationNumber.Trim()).ToList();
        }
        #endregion

        #region Product Sales
        //
        // This Method Create The New Sales Record in Sales this sold one single entry online.

        public IList<ValsaVex.Sales.Entity.SaleControl> CreateSalesInvoiceCollection(SalesRepList branchinfromation, ValsaVex.CardFile.Data.Customers customerinformation, string salesrepname,string reservationnumber,List<NoneStockServiceList> extraservicelist)
        {
            // Builds an invoice from the stock held under reservationnumber plus any non-stock
            // service lines, then saves it, deletes that stock and writes log rows in one
            // transaction. Returns a one-item list with the saved header, or null when anything
            // inside the transaction fails, with nothing saved. Failures before the transaction,
            // such as a non-numeric PCode or a null reservation note, throw instead. This first
            // read of reserved stock, outside the transaction, only supplies the detail lines.
            var resercollections = getStockAllocationByReservationNumber(reservationnumber);

            // Building A Sales Information
            var invoicenumber = getInvoiceNumberForBranch(int.Parse(branchinfromation.PCode));
            // This status's Id is stamped on every detail line, stock and non-stock alike.
            var onlineOrderStatus = getOnlineSalesStaus();
           
            // Running total of stock prices; it is copied into TotalSalePrice before service lines
            // are added onto it.
            var totalSaleprice = (decimal)0.0;
            // InvStatus 2, IsSaleExtracted -1 and CreatedBy Api are fixed for every invoice made
            // here; SaleDate is the UTC date while LastUpdated is local time.
            var salecontroller = new ValsaVex.Sales.Data.SaleControl()
            {
                BranchCode = Int16.Parse(branchinfromation.PCode),
                CustomerId = customerinformation.Code,
                Invoice = invoicenumber,
                SaleLocation = branchinfromation.Name,
                SalesRep = salesrepname,
                TotalSalePrice = (decimal)0.0,              // To be caclulated
                SaleDate = DateTime.UtcNow.Date,
                InvStatus = 2,
                IsSaleExtracted = -1,// Mark as N to not Extracted for Z-Reading
                CreatedBy = "Api",
                LastUpdated = DateTime.Now,
                NotesInv = reservationnumber    // Use The NotesInv to write Web ResevationNumber inside records.
            };

            var i = 0;
            // Each reserved stock row becomes one detail line priced at its PriceRrp with
            // PriceCost as purchase price; two rows at 100 and 50 give a stock total of 150.
            foreach (var items in resercollections)
            {

                if (i == 0)
                {
                    salecontroller.InternalRef =items.ReservationInternalnote.ToString();
                }
                totalSaleprice = totalSaleprice + items.PriceRrp;
                // Reservationnote is trimmed here, so a null note throws before the transaction
                // starts and nothing is saved.
                salecontroller.SaleDetails.Add(
                    new ValsaVex.Sales.Data.SaleDetails
                    {
                        BranchCode = Int16.Parse(branchinfromation.PCode),
                        Invoice = invoicenumber,
                        AccBarcode = items.AccBarcode,
                        AccSale = true,
                        SalePrice = items.PriceRrp,
                        PurchPrice = items.PriceCost,
                        SuppProdCode = items.SupProdCode,
                        Supplier = items.SupplierId,
                        Gst = items.GST,
                        OrigBranchCode = items.OrigBranchCode,
                        AccDesc = items.AccType,
                        PurchDate = items.PurDate,
                        ToRepDate = DateTime.UtcNow.Date,
                        Notes = (items.Reservationnote).Trim(),
                        StatusId = onlineOrderStatus.Id,
                        SalesubDetails = new System.Data.Linq.EntitySet<ValsaVex.Sales.Data.SalesSubDetails>()
                    }
                    );
            }
            // Sales Record Creation Completes here
            salecontroller.TotalSalePrice = totalSaleprice;
            // Holds the public SaleControl entity type, distinct from the data-layer SaleControl
            // being saved.
            var result = new List<ValsaVex.Sales.Entity.SaleControl>();
            using (var scope = new TransactionScope())
            {
                // This context is disposed when the block ends; it holds the queued invoice,
                // deletions and logs for the single SubmitChanges below.
                using (var ctx = ClientContext)
                {
                    try
                    {
                        // Stock is read again inside the transaction and it is this list that gets
                        // deleted, while the detail lines came from the earlier read.
                        var stocklist = ctx.Stocks.Where(u => u.ReservationNumber == reservationnumber.Trim()).ToList();
                        // All log rows are gathered here and inserted in one batch together with
                        // the invoice.
                        var loglists = new List<LogFile>();
                        // One DELETE log row per stock row being removed.
                        foreach(var items in stocklist)
                        {
                            loglists.Add(new LogFile
                            {
                                Screen = "APISTOCK",
                                EntryDate = DateTime.Now,
                                User = "Api",
                                Action = "DELETE",
                                Branch = salecontroller.BranchCode.ToString(),
                                Details = string.Format("Barcode :{0} Stockid:{1} Productname:{2} SupplierInv:{3} Suppliername:{4} Productcode:{5}", items.AccBarcode, items.StockId, items.AccType, items.SupplierInvoiceNumber, items.SupplierId, items.SupProdCode),
                                Reason = "Api Sale Invoice Creation.."
                            });
                        }
                        if (salecontroller != null)
                        {
                            // Itemqty counts the detail lines present now, before service lines
                            // are added, so it reports stock lines only.
                            loglists.Add(new LogFile
                            {
                                Screen = "APISTOCK",
                                EntryDate = DateTime.Now,
                                User = "Api",
                                Action = "SALE",
                                Branch = salecontroller.BranchCode.ToString(),
                                Details = string.Format("Invoice :{0} InternalRef:{1} Storename:{2} Salesrep:{3} Totalsaleprice:{4} Itemqty:{5}", salecontroller.Invoice, salecontroller.InternalRef, salecontroller.SaleLocation, salecontroller.SalesRep, salecontroller.TotalSalePrice, salecontroller.SaleDetails.Count),
                                Reason = "Api Sale Invoice Creation.."
                            });
                            // One SALE log row per stock detail line.
                            foreach(var items in salecontroller.SaleDetails)
                            {
                                loglists.Add(
                                    new LogFile
                                    {
                                        Screen = "APISTOCK",
                                        EntryDate = DateTime.Now,
                                        User = "Api",
                                        Action = "SALE",
                                        Branch = salecontroller.BranchCode.ToString(),
                                        Details = string.Format("Invoice :{0} Barcode:{1} Description:{2} saleprice:{3}", salecontroller.Invoice, items.AccBarcode, items.AccDesc, items.SalePrice),
                                        Reason = "Api Sale Invoice Creation.."
                                    }
                                 );
                            }
                            // Each service entry needs a product whose barcode equals the trimmed
                            // BarCode and whose ByPassStk is true. With no such product item is
                            // null and the first unit throws, sending control to the catch; more
                            // than one match throws from SingleOrDefault; a Qty of zero adds
                            // nothing.
                            foreach (var entry in extraservicelist)
                            {
                                var quantity = entry.Qty;
                                var BarCode = entry.BarCode.Trim();
                                var item = ctx.AccTypeLists.Where(u => u.AccBarcode == BarCode).Where(u => u.ByPassStk == true).SingleOrDefault();
                                // One detail line and one log row are added per unit: Qty 3 gives
                                // three detail lines and three log rows, and three prices in the
                                // total.
                                for (int x = 0; x < quantity; x++)
                                {
                                    // Adds onto a total that already holds the stock sum: stock
                                    // 150 plus a service priced 20 with Qty 2 gives 190.
                                    salecontroller.TotalSalePrice += item.AccSalePrice;
                                    // Service lines carry a zero purchase price, this branch as
                                    // origin, today's UTC date as purchase date, the invoice
                                    // InternalRef as notes and NotStockInd true.
                                    salecontroller.SaleDetails.Add(
                                        new ValsaVex.Sales.Data.SaleDetails
                                        {
                                            BranchCode = Int16.Parse(branchinfromation.PCode),
                                            Invoice = invoicenumber,
                                            AccBarcode = item.AccBarcode,
                                            AccSale = true,
                                            SalePrice = item.AccSalePrice,
                                            PurchPrice = decimal.Zero,
                                            SuppProdCode = item.SupProdCode,
                                            Supplier = item.SupName,
                                            Gst = item.Gst,
                                            OrigBranchCode = salecontroller.BranchCode,
                                            AccDesc = item.Type,
                                            PurchDate = DateTime.UtcNow.Date,
                                            ToRepDate = DateTime.UtcNow.Date,
                                            Notes = salecontroller.InternalRef,
                                            StatusId = onlineOrderStatus.Id,
                                            NotStockInd=true,
                                            SalesubDetails = new System.Data.Linq.EntitySet<ValsaVex.Sales.Data.SalesSubDetails>()
                                        }
                                    );
                                    // Logged under its own screen name so service lines can be
                                    // told apart from stock lines in the log.
                                    loglists.Add(new LogFile
                                    {
                                        Screen = "APINONESTOCK",
                                        EntryDate = DateTime.Now,
                                        User = "Api",
                                        Action = "SALE",
                                        Branch = salecontroller.BranchCode.ToString(),
                                        Details = string.Format("None Stock Entry  Invoice :{0} Barcode:{1} Description:{2} saleprice:{3}", salecontroller.Invoice, item.AccBarcode, item.Description, item.AccSalePrice),
                                        Reason = "Api Sale Invoice Creation.."
                                    });
                                }
                            }
                        }
                        // Detail lines are saved along with the header through its SaleDetails
                        // collection.
                        ctx.SaleControls.InsertOnSubmit(salecontroller);
                        // Only rows from the read inside the transaction are deleted.
                        if(stocklist.Count()>0)
                            ctx.Stocks.DeleteAllOnSubmit(stocklist);
                        if(loglists.Count()>0)
                            ctx.LogFiles.InsertAllOnSubmit(loglists);
                        // One SubmitChanges writes the invoice, its details, the stock deletions
                        // and the logs together.
                        ctx.SubmitChanges();

                        // Header values are read after SubmitChanges and copied into a new public
                        // entity, so the caller receives no data-layer object.
                        result.Add(new ValsaVex.Sales.Entity.SaleControl
                        {
                            BranchCode = salecontroller.BranchCode,
                            Code = salecontroller.Code,
                            CustomerId = salecontroller.CustomerId,
                            Invoice = salecontroller.Invoice,
                            TotalSalePrice = salecontroller.TotalSalePrice,
                            SaleDate = salecontroller.SaleDate,
                            SaleLocation = salecontroller.SaleLocation,
                            SalesRep = salecontroller.SalesRep,
                            InternalRef = salecontroller.InternalRef,
                            NotesInv = salecontroller.NotesInv,
                            LastUpdated = salecontroller.LastUpdated,
                            InvStatus = salecontroller.InvStatus
                        }
                             );
                        scope.Complete();
                        return result;
                    }
                    catch(Exception)
                    {
                        // Rolls back the ambient transaction, discarding the invoice, deletions
                        // and logs; null tells the caller nothing was saved, and the exception
                        // itself is not passed on.
                        System.Transactions.Transaction.Current.Rollback();
                        return null;
                    }
                }
            }
        }
        #endregion
        #region Product Combo List Information
        
        /// <summary>
        /// True when at least one combo allocation matches the barcode and passes the
        /// IsSegmentCodeNotZero filter; both filters run in the query before the rows are counted.
        /// </summary>
        public bool ValidateProductComboExistsWithBarcode(string barcode)
        {
            var getlist = ClientContext.ProductComboAllocation.Where(ProductComboAllocationPredicate.IsbarcodeExists(barcode)).Where(ProductComboAllocationPredicate.IsSegmentCodeNotZero()).ToList();
            return getlist != null && getlist.Count > 0;
 
        }
        /// <summary>
        /// Builds one header per ProductPropertyCombo row whose parent barcode equals
        /// productbarcode, each listing as attached items the allocation rows that share both its
        /// combo and parent barcodes. Returns null, not an empty list, when no combo row matches,
        /// so callers must check for null.
        /// </summary>
        public List<ValsaVex.Publicmodels.PublicModelInformation.ProductComboInformationHeader> ProductComboListByProductBarcode(string productbarcode)
        {
            var context = ClientContext;
            var comboitemlist = new List<ValsaVex.Publicmodels.PublicModelInformation.ProductComboInformationHeader>();
            var getparent = context.ProductPropertyCombo.Where(o => o.ProductParentBarcode == productbarcode).ToList();
            if (getparent != null)
            {
                foreach (var parentitems in getparent)
                {
                    // Mothercarrier
                    var  mothercarrier = parentitems;
                    var  currentparentbarcode = mothercarrier.ProductParentBarcode;
                    var  currentitembarcode =mothercarrier.ComboProductBarcode;
                    var  itemprice = mothercarrier.RetailPrice;
                    var  comboCategory =mothercarrier.ProductComboCategoryList;
                    var  item = new ValsaVex.Publicmodels.PublicModelInformation.ProductComboInformationHeader
                    {
                        ParentBarCode = currentparentbarcode,
                        ProductComboBarcode = currentitembarcode,
                        ComboRetailPrice = itemprice,
                        CategoryList = comboCategory,
                        ComboItemList = new List<ValsaVex.Publicmodels.PublicModelInformation.ProductComboItemsAttached>()
                    };
                    // Allocations are matched on the pair of combo and parent barcode, so the same
                    // combo barcode under another parent is not attached; with no match the header
                    // keeps an empty item list.
                    var  euipipments = context.ProductComboAllocation.Where(k => k.ComboProductBarCode == currentitembarcode).Where(k => k.ParentBarCode == currentparentbarcode).ToList();
                    if (euipipments != null && euipipments.Count() > 0)
                    {
                        foreach (var subitems in euipipments)
                        {
                            item.ComboItemList.Add(new ValsaVex.Publicmodels.PublicModelInformation.ProductComboItemsAttached
                            {
                                ComboBarcode = subitems.ComboProductBarCode,
                                CategoryName = subitems.ComboCategoryName,
                                ComboItemText = subitems.ComboShortName
                            });
                        }
                    }
                    // A header is added even when no items were attached to it.
                    comboitemlist.Add(item);
                }
                
            }
            if (comboitemlist != null && comboitemlist.Count > 0)
                return comboitemlist;
            return null;
        }
        #endregion
    }
}
