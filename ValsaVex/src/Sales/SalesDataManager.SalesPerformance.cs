/*
 * Builds a sales performance report for a date range. Sale view rows whose sale date falls in the
 * range are loaded from the client context, then grouped by the one dimension named in the search
 * criteria's ReportArea. Each group becomes one SalesPerformanceData row holding a sale count and
 * summed prices, carrier revenue, purchase cost, rep commission and gross profit. An empty outcome
 * is returned as null rather than as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ValsaVex.Db;
using ValsaVex.Sales.Data;
using ValsaVex.Tool;
using ValsaVex.Tool.Helper;
using GlobalEnumeration = ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Publicmodels.PublicModelInformation;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Returns one summary row per distinct value of the chosen dimension, or null when no
        /// group was formed.
        /// </summary>
        public List<SalesPerformanceData> GetSalesPerformanceBySearchCriteria(
            SalesPerformaceSearchCriteria searchCriteria)
        {
            var cpContext = ClientContext;
            var startdate = DateTimeDayOfMonthHelper.AddTimeStartOfDate(searchCriteria.StartDate);
            // The end date is moved one day forward and one tick back, so the range stops one tick
            // before the next day's start value and the whole end day is included.
            var enddate = DateTimeDayOfMonthHelper.AddTimeStartOfDate(searchCriteria.EndDate).AddDays(1).AddTicks(-1);
            IEnumerable<SaleView> query = null;
            // The date filter is applied by the predicate before AsEnumerable. The grouping and
            // sums that follow run in memory over the loaded rows.
            query = cpContext.SaleView.Where(SaleViewPredicate.Saledatebetween(startdate, enddate)).
                AsEnumerable();

            var result = default(List<SalesPerformanceData>);

            switch (searchCriteria.ReportArea)
            {
                // Branch groups by SaleLocation. A null SalePrice_withAddDed or
                // TotalCarrierRevenueWithTax counts as zero. SaleRevenue adds the two sums, so a
                // group with sale prices of 100 and carrier revenue of 20 reports 120.
                case GlobalEnumeration.SalesPerformanceArea.Branch:
                    result =
                        query.GroupBy(i => new {i.SaleLocation})
                            .Select(group => new SalesPerformanceData
                            {
                                Quantity = group.Count(),
                                Category = group.Key.SaleLocation,
                                SalesPrice = group.Sum(o => o.SalePrice_withAddDed ?? 0),
                                AdditionDeductionAmount = group.Sum(k => k.TotalCarrierRevenueWithTax ?? 0),
                                PurchasePrice = group.Sum(b => b.PurchPrice),
                                RepCommisionAmount = group.Sum(m => m.totRepsCom),
                                GrossProfit = group.Sum(b => b.GrossProfit),
                                SaleRevenue = group.Sum(o => o.SalePrice_withAddDed ?? 0) +
                                              group.Sum(k => k.TotalCarrierRevenueWithTax ?? 0)
                            }).
                            AsEnumerable().ToList();
                    break;
                // SalesRep uses the same sums as Branch, keyed by SalesRep instead of location.
                case GlobalEnumeration.SalesPerformanceArea.SalesRep:
                    result =
                        query.GroupBy(i => new {i.SalesRep})
                            .Select(group => new SalesPerformanceData
                            {
                                Quantity = group.Count(),
                                Category = group.Key.SalesRep,
                                SalesPrice = group.Sum(o => o.SalePrice_withAddDed ?? 0),
                                AdditionDeductionAmount = group.Sum(k => k.TotalCarrierRevenueWithTax ?? 0),
                                PurchasePrice = group.Sum(b => b.PurchPrice),
                                RepCommisionAmount = group.Sum(m => m.totRepsCom),
                                GrossProfit = group.Sum(b => b.GrossProfit),
                                SaleRevenue = group.Sum(o => o.SalePrice_withAddDed ?? 0) +
                                              group.Sum(k => k.TotalCarrierRevenueWithTax ?? 0)
                            }).
                            AsEnumerable().ToList();
                    break;
                // Product groups by AccDesc. Carrier revenue is left out here:
                // AdditionDeductionAmount is fixed at 0 and SaleRevenue is the sale price sum
                // alone.
                case GlobalEnumeration.SalesPerformanceArea.Product:
                    result =
                        query.GroupBy(i => new {i.AccDesc})
                            .Select(group => new SalesPerformanceData
                            {
                                Quantity = group.Count(),
                                Category = group.Key.AccDesc,
                                SalesPrice = group.Sum(n => n.SalePrice_withAddDed ?? 0),
                                AdditionDeductionAmount = 0,
                                PurchasePrice = group.Sum(k => k.PurchPrice),
                                RepCommisionAmount = group.Sum(o => o.totRepsCom),
                                GrossProfit = group.Sum(k => k.GrossProfit),
                                SaleRevenue = group.Sum(o => o.SalePrice_withAddDed ?? 0)
                            }).
                            AsEnumerable().ToList();
                    break;
                case GlobalEnumeration.SalesPerformanceArea.Phone:
                    // Phone counts only rows whose AccSale is false, then groups by PHONETYPE with
                    // the same sums as Branch.
                    query = query.Where(o => o.AccSale == false);
                    result =
                        query.GroupBy(i => new {i.PHONETYPE})
                            .Select(group => new SalesPerformanceData
                            {
                                Quantity = group.Count(),
                                Category = group.Key.PHONETYPE,
                                SalesPrice = group.Sum(n => n.SalePrice_withAddDed ?? 0),
                                AdditionDeductionAmount = group.Sum(n => n.TotalCarrierRevenueWithTax ?? 0),
                                PurchasePrice = group.Sum(k => k.PurchPrice),
                                RepCommisionAmount = group.Sum(o => o.totRepsCom),
                                GrossProfit = group.Sum(k => k.GrossProfit),
                                SaleRevenue = group.Sum(o => o.SalePrice_withAddDed ?? 0) +
                                              group.Sum(k => k.TotalCarrierRevenueWithTax ?? 0)
                            }).
                            AsEnumerable().ToList();
                    break;
                case GlobalEnumeration.SalesPerformanceArea.Plan:

                    // Plan also keeps only rows whose AccSale is false. The key pairs
                    // RevCarTaxAmnt with PLANTYPE, so one PLANTYPE can yield several rows with
                    // equal Category, one per distinct RevCarTaxAmnt. Sales price here sums
                    // SalePrice rather than SalePrice_withAddDed.
                    query = query.Where(o => o.AccSale == false);
                    result =
                        query.GroupBy(i => new {i.RevCarTaxAmnt, i.PLANTYPE})
                            .Select(group => new SalesPerformanceData
                            {
                                Quantity = group.Count(),
                                Category = group.Key.PLANTYPE,
                                SalesPrice = group.Sum(n => n.SalePrice),
                                AdditionDeductionAmount = group.Sum(n => n.TotalCarrierRevenueWithTax ?? 0),
                                PurchasePrice = group.Sum(k => k.PurchPrice),
                                RepCommisionAmount = group.Sum(o => o.totRepsCom),
                                GrossProfit = group.Sum(k => k.GrossProfit),
                                SaleRevenue = group.Sum(o => o.SalePrice) +
                                              group.Sum(k => k.TotalCarrierRevenueWithTax ?? 0)
                            }).
                            AsEnumerable().ToList();
                    break;
            }
            // Callers must handle null, since an empty grouping is not returned as an empty list.
            return result.Count > 0 ? result : null;
        }
    }
}
