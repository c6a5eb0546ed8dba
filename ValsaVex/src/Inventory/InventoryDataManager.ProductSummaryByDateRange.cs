/*
 * Builds one branch's stock summary over a range of entry dates. Stock rows for one sales rep that
 * carry a barcode are filtered by date, then grouped in the data source into identical product
 * lines with a count and price totals. Each group is copied into a SubProductList inside a single
 * ProductSummaryInformation. When no row matches, the method returns null rather than an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using ValsaVex.Publicmodels;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Inventory.Data;

namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {

        public IList<ProductSummaryInformation> getProductSummaryByBranchEntryDate(string branchname, string entrydatestart, string entrydateend)
        {
             // DateTime.Parse reads both bounds with the current culture and throws
             // FormatException for text it cannot read.
             var _startdate = DateTime.Parse(entrydatestart);
             var _enddate = DateTime.Parse(entrydateend);
             // A midnight end value gets an exclusive bound at the next midnight. An end with a
             // time of day leaves this null, so the comparison against it never matches and only
             // the inclusive end applies.
             DateTime? _enddateexclusive = _enddate.TimeOfDay == TimeSpan.Zero ? _enddate.AddDays(1) : (DateTime?)null;
             var branch = branchname;
             // Both date bounds are inclusive, and a date-only end value covers that whole day. Only the
             // parameter is trimmed, not the stored SalesRep.
             var productSummaryfilter = ClientContext.Stocks.Where(i => i.SalesRep == branchname.Trim() && i.AccBarcode != string.Empty && i.AccBarcode != null &&  (i.ToRepDate >= _startdate && (i.ToRepDate <= _enddate || i.ToRepDate < _enddateexclusive)));

             var query2 = from i in productSummaryfilter
                        group i by new
                        {
                            // Prices, GST and both dates are all part of the key. Each group
                            // therefore holds rows that differ only in fields outside it, so Qty
                            // counts those duplicates and both Min values equal the key dates.
                            BranchName = i.SalesRep,
                            ProductType = i.AccType,
                            ProductBarcode = i.AccBarcode,
                            ProductCode = i.SupProdCode,
                            PurchasePriceExGst = i.PriceCost,
                            SalesPriceExGst = i.PriceRrp,
                            ToDate = i.ToRepDate,
                            GST= i.GST,
                            PurchaseDate = i.PurDate
                        } into groupproductlist
                        select new
                        {
                            // The ex-GST figures take GST out of each row before summing. For
                            // example, cost 110 at GST 10 gives 110*100/110 = 100, so a group of
                            // two such rows reports 200. All four price fields are group totals,
                            // not unit prices.
                            BranchName = groupproductlist.Key.BranchName,
                            ProductType = groupproductlist.Key.ProductType,
                            ProductBarCode = groupproductlist.Key.ProductBarcode,
                            ProductSupplierCode = groupproductlist.Key.ProductCode,
                            Qty = groupproductlist.Count(),
                            PurchasePriceExGST = groupproductlist.Sum(p => (p.PriceCost * 100) / (100 + p.GST)),
                            SalesPriceExGst = groupproductlist.Sum(p => (p.PriceRrp * 100) / (100 + p.GST)),
                            PurchasePrice = groupproductlist.Sum(p => p.PriceCost),
                            SalePrice = groupproductlist.Sum(p => p.PriceRrp),
                            EntryDate = groupproductlist.Min(p => p.ToRepDate),
                            PurchaseDate = groupproductlist.Min(p => p.PurDate)
                        };

             // ToList runs the grouped query at the data source, and the loop below works on the
             // rows it returns.
             var aggregated = query2.ToList();

             List<ProductSummaryInformation> productlistsummary = new List<ProductSummaryInformation>();

             if (aggregated.Count() > 0)
             {
                 ProductSummaryInformation Singleproductlistbranch = new ProductSummaryInformation();
                 // The summary's name is the untrimmed parameter, while each line carries the
                 // stored SalesRep.
                 Singleproductlistbranch.BranchName = branch;
                 Singleproductlistbranch.ProductList = new List<SubProductList>();

                 foreach (var item in aggregated)
                 {
                     Console.WriteLine(item);

                     SubProductList subproductlist = new SubProductList();

                     subproductlist.BranchName = item.BranchName;
                     subproductlist.BarCode = item.ProductBarCode;
                     subproductlist.ProductType = item.ProductType;
                     subproductlist.ProductCode = item.ProductSupplierCode;
                     subproductlist.PurchasePriceExGST = item.PurchasePriceExGST;
                     subproductlist.SalesPriceExGst = item.SalesPriceExGst;
                     subproductlist.SalePrice = item.SalePrice;
                     subproductlist.PurchasePrice = item.PurchasePrice;
                     subproductlist.ProductQty = item.Qty;
                     subproductlist.EntryDate = item.EntryDate;
                     subproductlist.PurchaseDate = item.PurchaseDate;
                     Singleproductlistbranch.ProductList.Add(subproductlist);
                 }

                 productlistsummary.Add(Singleproductlistbranch);
             }

             // Callers get null, never an empty list, when nothing matched.
             if (productlistsummary.Count() > 0)
             {
                 return productlistsummary;
             }
             return null;
        }
    }
}
