/*
 * Builds a stock summary for one branch over an inclusive entry-date range. The database query
 * keeps Stocks rows that have a non-empty IMEI and phone type and whose sales rep equals the
 * trimmed branch name. It groups rows that agree on every listed field and projects a count, price
 * sums and earliest dates for each group. Those groups are then nested in memory by phone type
 * under a single branch summary, which is returned in a one-element list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using Datatable = System.Data.DataTable;
using ValsaVex.Publicmodels.PublicModelInformation;


namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {
        #region get List

        /// <summary>
        /// Both date strings go through DateTime.Parse, so a null or unreadable value throws before
        /// any query runs.
        /// </summary>
        public IList<PhoneMainSummaryInformation> getPhoneSummaryByBranchEntryDateRange(string branchname,
            string entrydatestart, string entrydateend)
        {

            // The Stocks set read below comes from this context.
            CpContext context = this.ClientContext;
            DateTime? _startdate = DateTime.Parse(entrydatestart);
            // The end bound is inclusive. A date with no time parses as midnight, so the whole of
            // that day is included.
            DateTime? _enddate = DateTime.Parse(entrydateend);
            // When the end has no time part, this holds the start of the next day, so later
            // entries on the end day still pass the "less than next day" test. For example, an end
            // of midnight on day D gives D+1, so an entry at 14:00 on D is kept. When the end
            // carries a time, this is null and only the "at or before end" test admits rows.
            DateTime? _enddateexclusive = _enddate.Value.TimeOfDay == TimeSpan.Zero ? _enddate.Value.AddDays(1) : (DateTime?)null;
            string _currentBranchName = branchname; 
            var testgroup =
                context.Stocks.GroupBy(k => k.SalesRep, k => k.PhType).ToList();

            // returns all the phones of a branch entered within the date range

            var getgrouplist =
             context.Stocks.Where(
                    h =>
                        h.Imei != string.Empty && h.PhType != string.Empty
                           && h.SalesRep == branchname.Trim()
                            && (h.ToRepDate >= _startdate && (h.ToRepDate <= _enddate || h.ToRepDate < _enddateexclusive)))
                        .GroupBy(h => new
                         {
                             BranchName = h.SalesRep,
                             ProductType = h.PhType,
                             IMEI = h.Imei,
                             ProductSupplierCode = h.SupProdCode,
                             PurchasePrice = h.PriceCost,
                             SalePrice = h.PriceRrp,
                             EntryDate = h.ToRepDate,
                             GST = h.GST,
                             PurchaseDate = h.PurDate
                         })
                        .Select(groupofphonelist => new
                        {
                            branch = groupofphonelist.Key.BranchName.Trim(),
                            gptype = groupofphonelist.Key.ProductType,
                            gpimei = groupofphonelist.Key.IMEI,
                            gpsuppliercode = groupofphonelist.Key.ProductSupplierCode,
                            gpQty = groupofphonelist.Count(),
                            gppurchasepriceexgst = groupofphonelist.Sum(p => (p.PriceCost)*100/ (100 + p.GST)),
                             gppurchaseprice = groupofphonelist.Sum(p => p.PriceCost),
                            gpsaleprice=groupofphonelist.Sum(p => p.PriceRrp),
                            gpsalepriceexgst =groupofphonelist.Sum(p => (p.PriceRrp) * 100 / (100 + p.GST)),
                            gpentrydata = groupofphonelist.Min(p => p.ToRepDate),
                            gppurchasedate = groupofphonelist.Min(p => p.PurDate),
                        })
                        .ToList();

            // This flag only gates the in-memory nesting. An empty result still reaches the
            // summary added below.
            bool checkgroup = getgrouplist.Count() > 0 ? true : false;
            IList<PhoneMainSummaryInformation> resultList = new List<PhoneMainSummaryInformation>(); 
            // The summary is created before any rows are checked, so an empty range still yields a
            // branch entry with an empty details list.
            PhoneMainSummaryInformation phonesummaryinformation = new PhoneMainSummaryInformation()
                {
                    BranchName = _currentBranchName,
                    PhonesummaryDetails = new List<PhoneSummmaryInformation>()
                };

            if (checkgroup)
            {
                // Branch values were trimmed in the projection. They are compared here with the
                // trimmed name as passed.
                var selectphonelist =
                    getgrouplist.Where(o => o.branch == _currentBranchName.Trim())
                        .ToList();
                if (selectphonelist != null && selectphonelist.Count() > 0)
                {
                    // Each distinct phone type becomes one PhoneSummmaryInformation holding all
                    // grouped lines of that type.
                    var groupphonetype = selectphonelist.Select(o => o.gptype).Distinct();
                    int groupphone = groupphonetype.Count();
                    foreach (var gplistname in groupphonetype)
                    {
                        // Only the display name is trimmed. The filter below matches on the raw
                        // value, so types that differ only in surrounding spaces produce separate
                        // entries with the same PhoneType.
                        string gpName = gplistname.Trim();
                        var currentgptypelist = selectphonelist.Where(i => i.gptype == gplistname).ToList();
                        //count qty 
                        int totalCurrentQty = currentgptypelist.Count();
                        // Qty counts grouped lines for this type, not units. For example, a type
                        // with two lines whose group counts are 3 and 1 gets Qty 2, while each
                        // line keeps 3 or 1 in ProductQty.
                        PhoneSummmaryInformation summaryinformation = new PhoneSummmaryInformation()
                            {
                                BranchName = _currentBranchName,
                                PhoneType = gpName,
                                Qty = totalCurrentQty,
                                ProductList = new List<SubProductList>()
                            };

                        foreach (var currentgp in currentgptypelist)
                        {
                            // The ex-GST figures were summed per group as price * 100 / (100 +
                            // GST). For example, a price of 110 with GST 10 gives 11000 / 110 =
                            // 100.
                            SubProductList subProductList = new SubProductList()
                                {
                                    BranchName = currentgp.branch,
                                    ProductType = currentgp.gptype,
                                    IMEI = currentgp.gpimei,
                                    ProductCode = currentgp.gpsuppliercode,
                                    PurchasePriceExGST = currentgp.gppurchasepriceexgst,
                                    SalesPriceExGst = currentgp.gpsalepriceexgst,
                                    SalePrice = currentgp.gpsaleprice,
                                    PurchasePrice = currentgp.gppurchaseprice,
                                    ProductQty = currentgp.gpQty,
                                   EntryDate = currentgp.gpentrydata,
                                   PurchaseDate = currentgp.gppurchasedate
                                };
                            // Lines are added in the order they appear in the grouped list for
                            // this type.
                            summaryinformation.ProductList.Add(subProductList);
                        }
                        // Adding the type summary here, after its lines are filled, keeps every
                        // detail entry complete.
                        phonesummaryinformation.PhonesummaryDetails.Add(summaryinformation);

                    }
                }

            }

            // This add is unconditional, so the returned list always holds exactly one branch
            // summary.
            resultList.Add(phonesummaryinformation);

            if (resultList.Count() >0)
                return resultList;
            return null;
        }
        #endregion
    }
}
