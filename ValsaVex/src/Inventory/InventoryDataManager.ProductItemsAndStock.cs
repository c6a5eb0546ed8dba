/*
 * Reads and writes product item, catalogue-allocation and stock rows for the inventory data
 * manager through the shared ClientContext. The product item and allocation lookups run inside the
 * scope from CreateNoLockTransaction, completed in a finally block. Most stock reads first send a
 * READ UNCOMMITTED isolation command on the same context. Stock rows are inserted, deleted one by
 * one, or marked as reserved by stamping reservation fields and a status ID. Catalogue views group
 * a branch's stock rows and count free and reserved units per barcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Maintenance.Data;
using System.Transactions;
using ValsaVex.Inventory.Data;
using ValsaVex.CardFile.Data;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Tool;
using PageHelper = ValsaVex.Tool.PageHelper;

namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {
        #region  ProductItemData

        /// <summary>
        /// Returns the product item matching the code predicate, or null when none matches;
        /// SingleOrDefault throws if more than one row matches, and Complete still runs in the
        /// finally block.
        /// </summary>
        public ProductItem IsProductItemCodeExists(int Code)
        {
            var context = this.ClientContext;
            using (var txn = CreateNoLockTransaction())
            {
                try
                {

                    ProductItem productitem = context.ProductItem.Where(ProductItemPredicate.isCodeExists(Code)).SingleOrDefault();

                    if (productitem != null)
                    {
                        return productitem;
                    }
                    else
                    {
                        return null;
                    }
                }
                finally
                { txn.Complete(); }
            }
        }

        /// <summary>
        /// Same lookup pattern as the code check but by barcode: the matching item, null on no
        /// match, an exception on more than one match.
        /// </summary>
        public ProductItem IsProductItemBarcodeExists(string barcode)
        {
            var context = this.ClientContext;
            using (var txn = CreateNoLockTransaction())
            {
                try
                {

                    ProductItem productitem = context.ProductItem.Where(ProductItemPredicate.IsBarcodeExists(barcode)).SingleOrDefault();

                    if (productitem != null)
                    {
                        return productitem;
                    }
                    else
                    {
                        return null;
                    }
                }
                finally
                { txn.Complete(); }
            }
        }

        /// <summary>
        /// Same lookup pattern by item name: the matching item or null, throwing if the name
        /// matches several rows.
        /// </summary>
        public ProductItem IsProductItemNameExists(string productitemname)
        {
            var context = this.ClientContext;
            using (var txn = CreateNoLockTransaction())
            {
                try
                {

                    ProductItem productitem = context.ProductItem.Where(ProductItemPredicate.IsItemNameExists(productitemname)).SingleOrDefault();

                    if (productitem != null)
                    {
                        return productitem;
                    }
                    else
                    {
                        return null;
                    }
                }
                finally
                { txn.Complete(); }
            }
        }


        /// <summary>
        /// Trims the catalogue barcode and returns every allocation row matching it. An empty
        /// result, and any exception thrown by the query, both end in the final null rather than an
        /// empty list.
        /// </summary>
        public IList<ProductItemsIncludes> GetProductStandardItemAllocationByCatalogueBarcode(string cataloguebarcode)
        {
            string searchbarcode = cataloguebarcode.Trim();
            var context = this.ClientContext;
            using (var txn = CreateNoLockTransaction())
            {
                try
                {
                    List<ProductItemsIncludes> ProductItemsIncludes = context.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.IsCatalogueBarcodeExists(searchbarcode)).ToList();
                    if (ProductItemsIncludes != null && ProductItemsIncludes.Count > 0)
                    {
                        return ProductItemsIncludes;
                    }

                }
                catch (Exception)
                { }
                finally
                {
                    txn.Complete();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true as soon as at least one allocation row matches the code-list predicate, so
        /// one matching code out of many is enough. No match and any exception both give false.
        /// </summary>
        public bool IsStandardProductItemCodesValid(List<int> codelist)
        {
            var context = this.ClientContext;
            using (var txn = CreateNoLockTransaction())
            {
                try
                {
                    int ItemsIncludescodecount = context.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.IsCodeListExists(codelist)).Count();

                    if (ItemsIncludescodecount > 0)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception)
                { }
                finally
                {
                    txn.Complete();
                }
            }
            return false;
        }

        /// <summary>
        /// Both barcodes are trimmed before the combined catalogue-and-item predicate runs. A found
        /// row is returned only when its Code is above zero; otherwise null. There is no catch
        /// here, so a query error or a duplicate match propagates after Complete runs.
        /// </summary>
        public ProductItemsIncludes IsProductStandeardItemIncluded(string catalogueBarcode, string reqItemBarcode)
        {
            string searchcatalogue = catalogueBarcode.Trim();
            string searchrequiredbarcode = reqItemBarcode.Trim();
            var context = this.ClientContext;
            using (var txn = CreateNoLockTransaction())
            {
                try
                {
                    ProductItemsIncludes StandardItemIncludes = context.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.IsCatalogueBarcodeAndItemBarcodeExists(searchcatalogue, searchrequiredbarcode)).SingleOrDefault();

                    if (StandardItemIncludes != null && StandardItemIncludes.Code > 0)
                    {
                        return StandardItemIncludes;
                    }
                    return null;

                }
                finally
                {
                    txn.Complete();
                }
            }

        }

        #endregion
        #region Stock

        /// <summary>
        /// Exact, case-as-stored match on AccBarcode with no trimming; the isolation command runs
        /// on the same context before the query.
        /// </summary>
        public IList<Stocks> SearchByBarcode(string productbarcode)
        {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            return context.Stocks.Where(slbbarcode => slbbarcode.AccBarcode.Equals(productbarcode)).ToList();
           
        }

        /// <summary>
        /// Counts stock rows whose AccBarcode equals the argument exactly; no trimming is applied.
        /// </summary>
        public int StockCountByBarCode(string barcode)
        {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            return context.Stocks.Where(stref => stref.AccBarcode.Equals(barcode)).Count();
        }

        /// <summary>
        /// Queues all given rows for insert and writes them in one SubmitChanges call, then hands
        /// back the same list instance.
        /// </summary>
        public IList<Stocks> StockSave(List<Stocks> listofstocklist)  
        {
            var context = ClientContext;
            context.GetTable(typeof(Stocks)).InsertAllOnSubmit(listofstocklist);
            context.SubmitChanges();
            return listofstocklist;
        }

        /// <summary>
        /// For each requested row, finds one stored row with the same trimmed barcode, supplier and
        /// SalesRep, taking the lowest StockId (then earliest PurDate). Two identical requests pick
        /// the same stored row twice. Each delete is submitted on its own, and a failing delete is
        /// skipped silently, so the returned list holds every row that was selected, whether or not
        /// its delete succeeded.
        /// </summary>
        public IList<Stocks> RemoveStockList(List<Stocks> listofstock) 
        {
            var context = ClientContext;
            List<Stocks> listofstockstobedeleted = new List<Stocks>();
            foreach (Stocks stitem in listofstock)
            {
                List<Stocks> stockstobedeleted = context.Stocks.
                        Where(a => a.AccBarcode.Equals(stitem.AccBarcode.Trim()) && a.SupplierId.Equals(stitem.SupplierId) && a.SalesRep.Equals(stitem.SalesRep)).OrderBy(a => a.StockId).ThenBy(a => a.PurDate).Take(1).ToList();
                if (stockstobedeleted.Count > 0)
                {
                    listofstockstobedeleted.AddRange(stockstobedeleted);
                }
            }

            foreach (Stocks roww in listofstockstobedeleted)
            {
                try
                {
                    context.Stocks.DeleteOnSubmit(roww);
                    context.SubmitChanges();
                }
                catch
                { }

            }

             return listofstockstobedeleted.ToList(); 
        }

        /// <summary>
        /// Returns only names of SalesRepLists rows whose Discontinued flag is true.
        /// </summary>
        public List<string> BranchNamelist()
        {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            return context.SalesRepLists.Where(r=>r.Discontinued== true).Select(r => r.Name).ToList();
        }


        /// <summary>
        /// True when any stock row carries exactly this reservation number.
        /// </summary>
        public bool IsReservationNumberExists(string reservationnumber)
        {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            if (context.Stocks.Where(o => o.ReservationNumber == reservationnumber).Count() > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only the StockId values of the proposed rows are used; the rows are reloaded from the
        /// context, so IDs that no longer exist are left out of the result. Every loaded row gets
        /// the reservation number, notes, sales rep name and the status from StockReservationFlag,
        /// and all changes are submitted once inside the TransactionScope, which commits only when
        /// Complete is reached.
        /// </summary>
        public List<Stocks> ReserveStockbyProposedList(List<Stocks> stocklisttoreserve, string reservationnumber, string internalnotes , string notes , string salesrep )
        {
            List<Stocks> _stocksavailableforreservation = new List<Stocks>();
            IEnumerable<int> stockidlist = stocklisttoreserve.Select(o => o.StockId).AsEnumerable();
            using (TransactionScope t = new TransactionScope())
            {
                var context = ClientContext;
                _stocksavailableforreservation = context.Stocks.Where(l => stockidlist.Contains(l.StockId)).ToList();  
                foreach (Stocks sk in _stocksavailableforreservation)
                {
                    sk.ReservationNumber = reservationnumber; 
                    sk.ReservationInternalnote = internalnotes;
                    sk.Reservationnote = notes;
                    sk.Reservationsalerepname = salesrep;
                    // StockReservationFlag runs a separate status query for every row in this
                    // loop.
                    sk.StockStatusID = StockReservationFlag();
                }
                context.SubmitChanges();
                t.Complete();
            }


            return _stocksavailableforreservation;
        }


        /// <summary>
        /// Looks up the stock status whose Status text contains "Online" and returns its ID, or 0
        /// when none matches; SingleOrDefault throws if several statuses contain that text.
        /// </summary>
        public int StockReservationFlag()
        {
            int _reservedflag = 0;
            StockStatus _onlineflag = ClientContext.StockStatus.Where(o => o.Status.Contains("Online")).SingleOrDefault();
            if (_onlineflag != null)
            {
                return _onlineflag.ID;
            }
            return _reservedflag;
        }

         

        /// <summary>
        /// Picks free units at a branch: trimmed barcode, null StockStatusID and null
        /// ReservationNumber. After AsEnumerable the Take and OrderBy run in memory, so the first
        /// qtyrequired rows in returned order are kept and only those are sorted by StockId; fewer
        /// rows come back when stock is short.
        /// </summary>
        public List<Stocks> getProductInfromationCountByBarcode(string barcode ,int qtyrequired , string branchname)
        {
        
            return ClientContext.Stocks.Where(i => i.AccBarcode == barcode.Trim()).Where(i => i.StockStatusID == null).Where(i => i.ReservationNumber == null).Where(i=>i.SalesRep==branchname).AsEnumerable().Take( qtyrequired).OrderBy(o=>o.StockId).ToList();
        }

        /// <summary>
        /// Selects up to qtyrequired rows of one reservation at a branch for the trimmed barcode,
        /// with the same in-memory Take-then-sort order as the free-unit lookup.
        /// </summary>
        public List<Stocks> canceleReservationByBarcode(string reservationnumber,string barcode, int qtyrequired,string branchname)
        {

            return ClientContext.Stocks.Where(i => i.AccBarcode == barcode.Trim()).Where(i => i.ReservationNumber == reservationnumber)
                .Where(i => i.SalesRep == branchname).AsEnumerable().Take(qtyrequired).OrderBy(o => o.StockId).ToList();

        }
        
        
        /// <summary>
        /// Parses PCode of the branch with that name. When no branch matches, SingleOrDefault
        /// yields the short default 0, which converts to a 0-valued short? rather than null; a
        /// PCode that is not a number makes short.Parse throw.
        /// </summary>
        public short? BranchCodeByBranchName(string branchname)
        {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");

            return context.SalesRepLists.Where(a => a.Name.Equals(branchname)).Select(a => short.Parse(a.PCode)).SingleOrDefault();
        }

        /// <summary>
        /// True when any product type row has exactly this barcode.
        /// </summary>
        public bool IsBarCodeValid(string barcode) {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            return context.AccTypeLists.Any(a => a.AccBarcode == barcode); 
        }
        
        /// <summary>
        /// True when a supplier with exactly this name exists.
        /// </summary>
        public bool IsSupplierValid(string supplier) {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            return context.Suppliers.Any(a => a.Name == supplier); 
        }
        
        /// <summary>
        /// True when any product type row has exactly this Type value.
        /// </summary>
        public bool IsTypeValid(string typename) {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            return context.AccTypeLists.Any(a => a.Type == typename); 
        }
        
        /// <summary>
        /// True when any product type row has exactly this supplier product code.
        /// </summary>
        public bool IsProductCodeValid(string prodcode) {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            return context.AccTypeLists.Any(a => a.SupProdCode == prodcode); 
        }

        /// <summary>
        /// Returns every supplier name with no filter or ordering, so duplicates in the table
        /// appear as they are.
        /// </summary>
        public List<string> SupplierList()
        {
            var context = ClientContext;
            return context.Suppliers.Select(f => f.Name).ToList();
        }

        /// <summary>
        /// Returns every supplier product code from the product type rows, including repeats.
        /// </summary>
        public List<string> ProductCodeList()
        {
            var context = ClientContext;
            return context.AccTypeLists.Select(f => f.SupProdCode).ToList();
        }


        /// <summary>
        /// Returns the Gst of the product type with this barcode, 0 when none matches, and throws
        /// if several rows share the barcode.
        /// </summary>
        public decimal ProductGSTByBarcode(string barcode)
        {
            var context = ClientContext;
            return context.AccTypeLists.Where(l => l.AccBarcode.Equals(barcode)).Select(l => l.Gst).SingleOrDefault();

        }
        #endregion

        # region  Stock Grid Search
        /// <summary>
        /// Loads every stock row ordered by StockId, then pages in memory with a zero-based page
        /// index: page 2 with pageSize 10 skips 20 rows and returns rows 21 to 30, along with the
        /// total row count.
        /// </summary>
        public PageHelper.PageResult<Stocks> StockListByPageNumbers(int page = 0, int pageSize = 10)
        {
            List<Stocks> _stocks = ClientContext.Stocks.OrderBy(i=>i.StockId).ToList();
            int _totalItemsize = _stocks.Count();

            int totalPages = (int)Math.Ceiling((double)_totalItemsize / (double)pageSize);
            return new PageHelper.PageResult<Stocks>(_stocks.Skip(pageSize * page).Take(pageSize).ToList(), page, pageSize, _totalItemsize);
        }


        /// <summary>
        /// Gathers a branch's stock rows whose barcode contains the search text, comparing trimmed
        /// SalesRep with the trimmed branch name, and groups them by the listed product and price
        /// fields.
        /// </summary>
        public List<CatalogueStockList> getCatalogueStockCountByBarcode(string barcode, string branchname)
        {
            var context = ClientContext;
            context.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");

            List<Stocks> listofallstocks = context.Stocks.Where(i => i.AccBarcode != null || i.AccBarcode != string.Empty).Where(i => i.SalesRep.Trim() == branchname.Trim()).Where(i => i.AccBarcode.Contains(barcode)).ToList();

            // The two counts are taken over all of the branch's rows with the group's barcode, not
            // just the group's own rows. For example, barcode X with three rows at one price (one
            // reserved) and two at another price gives two groups, each showing TotalStockCount 4
            // and ReservedQuantity 1. A reservation number that is null or empty counts as free;
            // any other value counts as reserved.
            return listofallstocks.GroupBy(i => new { i.AccType, i.AccBarcode, i.GST, i.PriceCost, i.PriceRrp, i.SupplierId, i.SupProdCode, i.SalesRep })
                    .Select(stokcountgroup => new CatalogueStockList()
                    {
                        ProductName = stokcountgroup.Key.AccType,
                        Barcode = stokcountgroup.Key.AccBarcode,
                        Location = stokcountgroup.Key.SalesRep,
                        ProductCode = stokcountgroup.Key.SupProdCode,
                        SupplierName = stokcountgroup.Key.SupplierId,
                        Gst = stokcountgroup.Key.GST,
                        SalePrice = stokcountgroup.Key.PriceRrp,
                        PurchasePrice = stokcountgroup.Key.PriceCost,
                        TotalStockCount = (listofallstocks.Where(i => i.AccBarcode == stokcountgroup.Key.AccBarcode)).Where(i => i.ReservationNumber == null || i.ReservationNumber == string.Empty).Where(i => i.SalesRep.Trim() == branchname.Trim()).Count(),
                        ReservedQuantity = (listofallstocks.Where(i => i.AccBarcode == stokcountgroup.Key.AccBarcode)).Where(i => i.SalesRep.Trim() == branchname.Trim()).Where(i => i.ReservationNumber != null && i.ReservationNumber != string.Empty).Count(),
                    }).OrderBy(m=>m.ProductName).ToList();
                       
        }


            #endregion
    }
}
