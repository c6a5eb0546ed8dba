/*
 * Looks up catalogue rows in AccTypeLists by id, barcode, supplier product code, category or
 * caller-supplied expressions, and reads flags from the joined RefProductGroups row to decide
 * gift-card and EPAY status. Every method gets a context from ClientContext, builds one query, and
 * materializes it with ToList, Single, FirstOrDefault or SingleOrDefault before returning. Methods
 * that wrap the context in a using block dispose it after that materialization. The other methods
 * leave it open. Several filters come from static expression helpers on AccTypeList, so they run
 * as SQL rather than in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Inventory.Data;
using LinqKit;
using System.Web.Security;
using System.Linq.Expressions;
using System.Web;
using System.Data;
using System.Data.Linq.SqlClient;

using System.Security.Cryptography;

namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {

        #region "Get TisGiftCard"
        public bool isGiftCard(string barcode)
        {
            using (var ctx = ClientContext)
            {
                var gift = from acc in ctx.AccTypeLists
                           join refProd in ctx.RefProductGroups on acc.ProdGroupId equals refProd.ProdGroup
                           where (acc.AccBarcode == barcode)
                           select refProd.GiftCardEnabled;
                // Comparing with true turns an unmatched barcode, where FirstOrDefault yields the
                // default, into false. It also reads only the first matching row's flag.
                return (gift.FirstOrDefault() == true);

            }

        }
        #endregion

        #region "Get data for Reward Manager"
        public AccTypeList getAccTypeListByCode(String code)
        {
            // int.Parse throws on a non-numeric code, and Single throws when no row or more than
            // one row has that id.
            return ClientContext.AccTypeLists.Where(y => y.Id == int.Parse(code)).Single();
        }
        #endregion

        #region AccType
        public List<AccTypeList> GetAccTypeLists(List<int> ids)
        {
            List<AccTypeList> list = new List<AccTypeList>();
            // A null or empty id list returns an empty list without running a query.
            if (ids == null || ids.Count == 0)
            {
                return list;
            }

            return ClientContext.AccTypeLists.Where(d => ids.Contains(d.Id)).ToList();

        }

        /// <summary>
        /// Returns the distinct list of barcodes
        /// </summary>
        /// <returns></returns>
        public List<string> GetAccTypeListBarcodeList()
        {
            List<string> barcodes = ClientContext.AccTypeLists.Select(i => i.AccBarcode).Distinct().ToList();
            // When the table has no barcodes this returns null rather than an empty list, so
            // callers must check for null.
            if (barcodes != null && barcodes.Count > 0)
            {
                return barcodes;
            }
            return null;
        }

        public IList<AccTypeList> GetCatalogueListByBarcode(List<string> listofbarcodes)
        {
            return ClientContext.AccTypeLists.Where(i => listofbarcodes.Contains(i.AccBarcode)).ToList();
        }

        public AccTypeList GetCatalogueItemByBarcode(string barcode)
        {
            // SqlMethods.Like treats the barcode as a LIKE pattern, so % or _ in it act as
            // wildcards. SingleOrDefault throws if the pattern matches more than one row.
            AccTypeList item = ClientContext.AccTypeLists.Where(i => SqlMethods.Like(i.AccBarcode, barcode)).SingleOrDefault();
            if (item == null)
            {
                return null;
            }
            else
            {
                return item;
            }

        }


        public IList<AccTypeList> GetAccTypeListsByPredicates(params Expression<Func<AccTypeList, Boolean>>[] predicates)
        {
            // The context is held in a local so that the same instance that ran the query is the
            // one passed to SetClientContext with the results.
            ValsaVex.Db.CpContext context = ClientContext;
            return context.AccTypeLists.Where(predicates).ToList().SetClientContext(context);
        }


        public IList<AccTypeList> GetAccTypeListsByCat4(string value)
        {
            return ClientContext.AccTypeLists.Where(AccTypeList.Cat4Is(value)).ToList<AccTypeList>();
        }

        public AccTypeList GetCatalogueItemBySupplierProductCode(string supplierProductCode) // Method that will extract the AccList item based on a supplier product code (If the dataset supports product codes)
        {
            // The code is lowercased before matching, and a null code throws here. If several rows
            // share the code, only the first is returned.
            return ClientContext.AccTypeLists.Where(AccTypeList.SupplierProductCodeIs(supplierProductCode.ToLower())).FirstOrDefault();
        }

        // Method that will extract the AccList items based on a list of supplier product code (If the dataset supports product codes)
        public IList<AccTypeList> GetAccTypeListsBySupProdCodes(IList<string> codes)
        {
            return ClientContext.AccTypeLists.Where(AccTypeList.SupProdCodesAre(codes)).ToList<AccTypeList>();
        }

        // Method that will extract the AccList with cat3
        public IList<AccTypeList> GetAccTypeListsWithCat3()
        {
            return ClientContext.AccTypeLists.Where(AccTypeList.IsCat3Set()).ToList<AccTypeList>();
        }

        // Method that will extract the AccList with cat4
        public IList<AccTypeList> GetAccTypeListsWithCat4()
        {
            return ClientContext.AccTypeLists.Where(AccTypeList.IsCat4Set()).ToList<AccTypeList>();
        }

        #endregion
        #region EPAY
        /// <summary>
        /// Get Integrated Catalogues
        /// </summary>
        /// <returns></returns>
        public List<AccTypeList> GetAllEpayIntegratedAccTypeList()
        {
            using (var ctx = ClientContext)
            {
                // ToList runs inside the using block, so the rows are loaded before the context is
                // disposed.
                return (from p in ctx.AccTypeLists
                        join g in ctx.RefProductGroups on p.ProdGroupId equals g.ProdGroup
                        where g.EpayEnabled == true
                        select p).ToList();
            }
        }

        /// <summary>
        /// Checks for any Epay Integrated Catalogue exists
        /// </summary>
        /// <returns></returns>
        public AccTypeList GetAnyEpayIntegratedAccTypeList()
        {
            using (var ctx = ClientContext)
            {
                // Returns null when no product group has EPAY enabled.
                return (from p in ctx.AccTypeLists
                        join g in ctx.RefProductGroups on p.ProdGroupId equals g.ProdGroup
                        where g.EpayEnabled == true
                        select p).FirstOrDefault();
            }
        }

        public IList<TEntity> GetFromAccTypeLists<TEntity>(Expression<Func<AccTypeList, TEntity>> selector)
        {
            // Distinct applies to the projected values. For example, projecting a category that
            // three rows share returns that value once.
            return ClientContext.AccTypeLists.Select(selector).Distinct().ToList();
        }

        public IList<TEntity> GetFromAccTypeListsByPredicates<TEntity>(Expression<Func<AccTypeList, TEntity>> selector, params Expression<Func<AccTypeList, bool>>[] predicates)
        {
            return ClientContext.AccTypeLists.Where(predicates).Select(selector).Distinct().ToList();
        }

        public IDictionary<string, string> GetNamesFromAccTypeListBySupplierProductCodes(IList<string> productCodes)
        {
            // ToDictionary throws if two matching rows share a SupProdCode. Each entry maps the
            // product code to the row's Type.
            return ClientContext.AccTypeLists.Where(AccTypeList.SupProdCodesAre(productCodes)).ToDictionary(d => d.SupProdCode, d => d.Type);
        }
        #endregion
        /// <summary>
        /// To Check whether the catalog is EPAY Integrated Catalogue or not
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public bool IsEpayIntegrated(string code)
        {
            using (var ctx = ClientContext)
            {
                // A barcode counts as integrated only when its group has EPAY enabled and its Cat0
                // and Gst also equal the group's. SingleOrDefault throws if more than one such row
                // matches, and no match gives false.
                return (from a in ctx.AccTypeLists
                        join g in ctx.RefProductGroups on a.ProdGroupId equals g.ProdGroup
                        where a.AccBarcode == code && g.EpayEnabled == true && a.Cat0 == g.Cat0
                                && a.Gst == g.GST
                        select a.AccBarcode).SingleOrDefault() == null ? false : true;
            }
        }
    }
}
