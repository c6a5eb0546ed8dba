/*
 * Builds a per-branch stock summary from the Stocks table. One query lists the distinct trimmed
 * SalesRep values as branches. Another groups barcoded stock rows into product lines with a row
 * count, prices summed with and without GST, and dates. The loop then gives each branch its
 * matching lines, in the order the branch query returned them. The result is a list of
 * ProductSummaryInformation holding SubProductList rows, or null when nothing was built.
 */
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Inventory.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using ValsaVex.Publicmodels;
using ValsaVex.Db;

namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {
        public IList<ProductSummaryInformation> getProductSummaryInformation()
        {
            // All queries below read this one context and run on the database until their ToList.
            CpContext context = ClientContext;
            var searchsalesrepname = context.Stocks.GroupBy(a => a.SalesRep, a => a.AccType).ToList();
                                               
            // One entry per distinct SalesRep, trimmed, drives the outer loop.
            var salesrepName = (from l in context.Stocks
                                  group l by new { SalesRep = l.SalesRep.Trim() } into groupsalesrepname
                                  select new
                                  {
                                      // Trimming merges values that differ only in surrounding
                                      // spaces into one branch.
                                      SaleBranchName = groupsalesrepname.Key.SalesRep.Trim()

                                  }).ToList();

            // Rows without a barcode are left out. Rows that differ in any key field, including
            // price, GST or a date, become separate lines, so one barcode can appear several times
            // for a branch.
            var grouplist = (from i in context.Stocks
                             where i.AccBarcode != string.Empty && i.AccBarcode != null
                             group i by new { i.SalesRep, i.AccType, i.AccBarcode, i.SupProdCode, i.PriceCost, i.PriceRrp, i.ToRepDate,i.GST, i.PurDate } into groupproductlist
                             select new
                             {
                                 // The grouping key keeps SalesRep untrimmed, so rows that differ
                                 // only in spaces stay separate lines, yet they share this trimmed
                                 // BranchName and land under one branch.
                                 BranchName =  groupproductlist.Key.SalesRep.Trim(),
                                 ProductType = groupproductlist.Key.AccType,
                                 ProductBarCode = groupproductlist.Key.AccBarcode,
                                 ProductSupplierCode = groupproductlist.Key.SupProdCode,
                                 Qty = groupproductlist.Count(),
                                 PurchasePriceExGST = groupproductlist.Sum(p => (p.PriceCost * 100) / (100 + p.GST)),
                                 SalesPriceExGst = groupproductlist.Sum(p => (p.PriceRrp * 100) / (100 + p.GST)),
                                 PurchasePrice = groupproductlist.Sum(p => p.PriceCost),
                                 SalePrice = groupproductlist.Sum(p => p.PriceRrp),
                                 EntryDate = groupproductlist.Min(p => p.ToRepDate),
                                 PurchaseDate = groupproductlist.Min(p => p.PurDate)
                             }).ToList();

            // When no barcoded rows exist at all, no branch summary is built, and the method
            // returns null.
            var branchcount = grouplist.Count() > 0 ? true : false;

            List<ProductSummaryInformation> productsummarylist = new List<ProductSummaryInformation>();

            foreach (var item in salesrepName)
            {
                string currentbranchname = item.SaleBranchName.ToString();

                Console.WriteLine(item);

                if (branchcount == true)
                {
                    // Matched in memory with an exact, case-sensitive comparison of the trimmed
                    // names.
                    var productlistbybranch =
                            grouplist.Where(m => m.BranchName == currentbranchname).ToList();
                    // A branch with no barcoded rows still gets an entry with an empty
                    // ProductList.
                    ProductSummaryInformation objproductsummary = new ProductSummaryInformation()
                    {
                        BranchName = currentbranchname,
                        ProductList = new List<SubProductList>()
                    };
                    if (productlistbybranch != null && productlistbybranch.Count() > 0)
                    {
                        foreach (var detail in productlistbybranch)
                        {
                            Console.WriteLine(detail);
                            SubProductList objproductlist = new SubProductList()
                            {
                                BranchName = detail.BranchName,
                                BarCode = detail.ProductBarCode,
                                ProductType = detail.ProductType,
                                ProductCode = detail.ProductSupplierCode,
                                PurchasePriceExGST = detail.PurchasePriceExGST,
                                SalesPriceExGst = detail.SalesPriceExGst,
                                SalePrice = detail.SalePrice,
                                PurchasePrice = detail.PurchasePrice,
                                ProductQty = detail.Qty,
                                EntryDate = detail.EntryDate,
                                PurchaseDate = detail.PurchaseDate,
                            };
                            objproductsummary.ProductList.Add(objproductlist);
                        }
                    }
                    productsummarylist.Add(objproductsummary);
                }
            }

            // Callers get null rather than an empty list when nothing was built.
            return productsummarylist.Count() > 0 ? productsummarylist : null;
        }
    }
}
