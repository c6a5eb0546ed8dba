/*
 * Read-only queries over the client data context for catalogue items, phone types, repair plan
 * templates and stock rows. Each method builds a LINQ query on ClientContext, adds its filters and
 * materialises the result into a list or dictionary. The search methods lowercase their input and
 * can hand the query to a Pagination for slicing before it runs. The stock readers either attach
 * the context to each returned row or first switch the session to read-uncommitted before
 * querying.
 */
using System;
using System.Collections.Generic;
using ValsaVex.Db;
using System.Linq.Expressions;
using ValsaVex.Inventory.Data;
using System.Data.Linq;
using System.Linq;
using ValsaVex.Maintenance.Data;
using LinqKit;
using ValsaVex.Data;
using ValsaVex.Maintenance;
using ValsaVex.Tool.PageHelper;

namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager 
    {
        /// <summary>
        /// Every space-separated word must appear in either Description or Type, ignoring case, and
        /// discontinued items are excluded. For example, "red case" keeps an item only if both
        /// "red" and "case" occur somewhere in those two fields. Results are ordered by Type.
        /// </summary>
        public List<AccTypeList> SearchAccTypeLists(string text, Pagination paging = null)
        {
            // An empty string is rejected here as well as null.
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException("text");
            text = text.ToLower();
            // Starting from True lets each And narrow the filter, so the loop below can add one
            // clause per word.
            Expression<Func<AccTypeList, bool>> predicate = PredicateBuilder.True<AccTypeList>();
            predicate = predicate.And(d => d.Discontinued == false);
            var words = text.Split(' ');
            foreach (var word in words)
                predicate = predicate.And(d => 
                    d.Description.ToLower().Contains(word)
                     || d.Type.ToLower().Contains(word));
            var query = ClientContext.AccTypeLists.Where<AccTypeList>(predicate).OrderBy<AccTypeList, string>(d => d.Type).Select(d => d);
            if (paging != null)
            {
                // Slicing happens before ToList, so the page is taken from the ordered query.
                query = paging.Slice(query);
            }
            return query.ToList();
        }
        public List<AccTypeList> SearchAccTypeListsByCode(string code, Pagination paging = null)
        {
            if (string.IsNullOrEmpty(code))
                throw new ArgumentNullException("code");
            code = code.ToLower();
            using (CpContext db = this.ClientContext)
            {
                // A case-insensitive substring match, so a partial barcode matches every item
                // whose AccBarcode contains it.
                var query = db.AccTypeLists.OrderBy(d => d.Type).Where(d => d.AccBarcode.ToLower().Contains(code));

                if (paging != null)
                {
                    query = paging.Slice(query);
                }
                return query.ToList();
            }
        }

        public List<AccTypeList> WebSaleProductsList()
        {
            var conn = ClientContext.AccTypeLists.Where(a => a.DisplayOnWeb == true).ToList();
            return conn.ToList();
        }

        /// <summary>
        /// QTY is the total item count whatever the paging, so callers can work out how many pages
        /// there are.
        /// </summary>
        public PageResult<AccTypeList> ProductCatalogue(int page = 0, int pageSize = 10, bool IsPagingEnabled = false)
        {
            // The whole catalogue is loaded and counted in memory before any page is cut from it.
            List<AccTypeList> conn = ClientContext.AccTypeLists.OrderBy(i => i.Id).ToList();

            int QTY = conn.Count();

            List<AccTypeList> datalist = null;

            if (IsPagingEnabled)
            {
                // Skips pageSize * page rows, so page is zero-based; with page 2 and pageSize 10,
                // rows 20 to 29 by Id are returned.
                datalist = conn.Skip(pageSize * page).Take(pageSize).OrderBy(o => o.Id).ToList();
            }
            else
            {
                datalist = conn.ToList();
            }

            return new PageResult<AccTypeList>(datalist, page, pageSize, QTY);
        }

        public List<AccTypeList> NoneStockProductListByGroupname(string groupname)
        {
            // Only items with ByPassStk set are returned, matched on an exact, trimmed group id.
            var conn = ClientContext.AccTypeLists.Where(p => p.ProdGroupId == groupname.Trim()).Where(p => p.ByPassStk == true);
            return conn.ToList();
        }

        public List<RefProductGroup> ProductGroupList()
        {
            var conn = ClientContext.RefProductGroups;
            return conn.ToList();
        }

        public List<AccTypeList> NoneStockProductListByGroupNameBarcode(string groupname, string barcode)
        {
            var conn = ClientContext.AccTypeLists.Where(p => p.ProdGroupId == groupname.Trim())
                      .Where(p => p.AccBarcode == barcode.Trim()).Where(p => p.ByPassStk == true);
            return conn.ToList();
        }
        
        public List<AccTypeList> GetCatalogueListByDatemodified(DateTime? modifieddatetime)
        {
            // AsEnumerable moves the date filter into memory, so every catalogue row is read from
            // the database first.
            IEnumerable<AccTypeList> conn = ClientContext.AccTypeLists.AsEnumerable();
            // A null date applies no filter and returns the full catalogue.
            if (modifieddatetime != null)
            {
                conn = conn.Where(u => u.LastModified >= modifieddatetime);
            }
            return conn.ToList();
        }
        
        /// <summary>
        /// True only when each distinct barcode in the input has a matching catalogue item with
        /// ByPassStk set. The check compares counts: for barcodes [A, A, B], two distinct codes
        /// need exactly two matching rows. An empty input returns false.
        /// </summary>
        public bool ExtraServiceFromCatalogueList(List<NoneStockServiceList> nonestockservielist)
        {
            List<string> ItemBarCodeList = nonestockservielist.Select(u => u.BarCode).Distinct().ToList();
            if (ItemBarCodeList.Count > 0)
            {
                List<AccTypeList> ListItemsFoundInCatalog = ClientContext.AccTypeLists.Where(i => ItemBarCodeList.Contains(i.AccBarcode))
                    .Where(i => i.ByPassStk == true)
                    .ToList();
                if (ListItemsFoundInCatalog.Count == ItemBarCodeList.Count)
                {
                    return true;
                }
            }
            return false;
        }

        public List<PhTypeList> GetPhTypeLists(List<int> codes)
        {
            List<PhTypeList> datalist = new List<PhTypeList>();

            if (codes == null || codes.Count == 0)
            {
                return datalist;
            }

            // Contains on the code list becomes an IN filter in the query sent to the database.
            return ClientContext.PhTypeLists.Where(d => codes.Contains(d.Code)).ToList();
        }

        public IDictionary<string, PhTypeList> GetPhTypeListsBySupplierProductCodes(IEnumerable<string> codes)
        {
            if (codes == null || codes.Count() == 0)
            {
                return new Dictionary<string, PhTypeList>();
            }

            CpContext db = ClientContext;
            // Supplier product codes are joined to phone types through PhType equal to Type.
            // ToDictionary throws if the join yields the same SupProdCode twice.
            var list = db.RefSuppProdCodes.Where(d => codes.Contains(d.SupProdCode))
                .Join(db.PhTypeLists, d => d.PhType, e => e.Type, (d, e) => new { d = d, e = e });

            return list.ToDictionary(d => d.d.SupProdCode, d => d.e);
        }

        public List<string> GetAllManufacturerNames()
        {
            using (var db = this.ClientContext)
            {
                // Distinct runs after OrderBy, so the database decides the final order of the
                // names.
                return db.PhTypeLists.OrderBy(m => m.Manufacturer).Select(m => m.Manufacturer).Distinct().ToList<string>();
            }
        }   
        
        public List<string> getPhoneNameForRepairs()
        {
            CpContext db = ClientContext;
            List<string> repairphoneList = new List<string>();
            // Repair data is kept as plan templates whose Carrier is "repair". This method lists
            // the distinct phone types that have one.
            var conn = db.PlanTemplates.Where(m => m.Carrier == "repair");

            foreach (var col in conn.Select(m => new { m.PhType }).Distinct().OrderBy(u => u.PhType).ToList())
            {
                repairphoneList.Add(col.PhType);
            }

            return repairphoneList;
        }

        public List<string> getPlanNamesForPhoneType(string phonetype)
        {
            CpContext db = ClientContext;
            List<string> repairphoneList = new List<string>();
            // Same source as the method above, narrowed to one phone type, and returning its
            // distinct plan types in sorted order.
            var conn = db.PlanTemplates.Where(k => k.Carrier == "repair" && k.PhType == phonetype);

            foreach (var col in conn.Select(k => new { k.PlanType }).Distinct().OrderBy(i => i.PlanType).ToList())
            {
                repairphoneList.Add(col.PlanType);
            }

            return repairphoneList;
        }
              
        public List<string> GetProductNamesInStock(List<string> productNames)
        {
            productNames.ThrowIfNull<ArgumentNullException>("productNames");
            // An empty input is returned as it is, without querying the database.
            if (productNames.Count == 0) return productNames;

            // Returns each given name that has at least one stock row, with duplicates removed.
            var query = ClientContext.Stocks.Where(d => productNames.Contains(d.AccType)).Select(d => d.AccType).Distinct();
            return query.ToList();
        }

        /// <summary>
        /// Each predicate adds another Where clause, so all of them must hold. With no predicates,
        /// every stock row is returned.
        /// </summary>
        public IList<Stocks> GetStocks(params Expression<Func<Stocks, bool>>[] predicates)
        {
            var db = ClientContext;
            IQueryable<Stocks> query = db.Stocks.AsQueryable<Stocks>();

            for (int i = 0, c = predicates.Length; i < c; i++)
            {
                query = query.Where<Stocks>(predicates[i]);
            }
            var data = query.ToList<Stocks>();

            int count = data.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // Each row gets the same context that loaded it, so later work on a row uses
                    // that context.
                    data[i].ClientContext = db;
                }
            }

            return data;
        }
        
        /// <summary>
        /// T is used only for its type name, compared case-insensitively with each product's
        /// EntityName. Products with a null EntityName are skipped.
        /// </summary>
        private List<int> ExtractIds<T>(List<Product> products)
        {
            List<int> list = new List<int>();

            if (products == null || products.Count == 0)
            {
                return list;
            }

            string entityName = typeof(T).Name.ToLower();

            return products.Where<Product>(p =>
            {
                return p.EntityName != null && p.EntityName.ToLower() == entityName;
            }).Select(p => p.Id).ToList<int>();
        }

        public IList<Stocks> StockListByBarCode(string barcode)
        {
            var db = ClientContext;
            // Read-uncommitted lets the select below run without waiting on row locks, but it may
            // see changes that have not been committed. The setting stays on the connection's
            // session after this query.
            db.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            var stlist = db.Stocks.Where(stref => stref.AccBarcode.Equals(barcode));
            return stlist.ToList();
        }

        public IList<Stocks> StockListBySupplierName(string suppliername)
        {
            var db = ClientContext;
            db.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            // Filters on SupplierId, matched exactly against the supplier name passed in.
            var stlist = db.Stocks.Where(stref => stref.SupplierId.Equals(suppliername));
            return stlist.ToList();
        }

        public IList<Stocks> StockByBranchLocation(string branchlocation)
        {
            var db = ClientContext;
            db.ExecuteCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            // The branch location is matched exactly against the SalesRep column.
            var stlist = db.Stocks.Where(stref => stref.SalesRep.Equals(branchlocation));
            return stlist.ToList();
        }
    }
}
