/*
 * Builds a per-branch phone stock summary from the Stocks table of the client context. It first
 * collects every distinct trimmed sales-rep name as a branch. It then groups phone rows that have
 * an IMEI and a phone type into line items with summed prices and earliest dates. Each branch gets
 * one entry, with its line items split by phone type. A branch without phones still appears, with
 * an empty detail list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValsaVex.Db;

using System.Security.Cryptography;
using ValsaVex.Publicmodels.PublicModelInformation;

using ValsaVex.Inventory.Data;


namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {
        public IList<PhoneMainSummaryInformation> getPhoneSummaryInfrmation()
        {
            var db = this.ClientContext;

            // Grouping on the trimmed name merges reps that differ only by surrounding spaces into
            // one branch. The branch list comes from all stock rows, not only phones.
            var salelocationlistnames = (from n in db.Stocks
                                         group n by new { SalesRep = n.SalesRep.Trim() } into salelocationgroup
                                         select new { SalesBranchName = salelocationgroup.Key.SalesRep.Trim() }).ToList();

            // This query is not run here; it runs when the grouping below calls ToList.
            var phonelist = db.Stocks.Where(h => h.Imei != string.Empty && h.PhType != string.Empty);

            // Rows fall into one group only when all ten key fields match, so Qty counts identical
            // rows. The key uses the untrimmed SalesRep, but BranchName is trimmed, so "A " and
            // "A" become separate items that both land under branch "A".
            var grourofPhonelist = (from h in phonelist
                                    group h by new { h.SalesRep, h.PhType, h.Imei, h.SupProdCode, h.PriceCost, h.PriceRrp, h.ToRepDate, h.GST, h.PurDate, h.Color } into groupofphonelist
                                    select new
                                    {
                                        BranchName = groupofphonelist.Key.SalesRep.Trim(),
                                        ProductType = groupofphonelist.Key.PhType,
                                        Imei = groupofphonelist.Key.Imei,
                                        ProductSupplierCode = groupofphonelist.Key.SupProdCode,
                                        Color = groupofphonelist.Key.Color,
                                        Qty = groupofphonelist.Count(),
                                        PurchasePriceExGST = groupofphonelist.Sum(p => (p.PriceCost * 100) / (100 + p.GST)),
                                        SalesPriceExGst = groupofphonelist.Sum(p => (p.PriceRrp * 100) / (100 + p.GST)),
                                        PurchasePrice = groupofphonelist.Sum(p => p.PriceCost),
                                        SalePrice = groupofphonelist.Sum(p => p.PriceRrp),
                                        EntryDate = groupofphonelist.Min(p => p.ToRepDate),
                                        PurchaseDate = groupofphonelist.Min(p => p.PurDate)
                                    }).ToList();

            // Computed once so that branches are not filtered at all when no phone rows exist.
            bool phoneSummaryListingisExist = grourofPhonelist.Count() > 0;
            List<PhoneMainSummaryInformation> phoneMainSummaryDetails = new List<PhoneMainSummaryInformation>();
            foreach (var salelocationlistname in salelocationlistnames)
            {
                string _currentBranchName = salelocationlistname.SalesBranchName.ToString();
                PhoneMainSummaryInformation phoneMainSummaryDetailsInfo = new PhoneMainSummaryInformation()
                {
                    BranchName = _currentBranchName,
                    PhonesummaryDetails = new List<PhoneSummmaryInformation>()

                };
                if (phoneSummaryListingisExist)
                {
                    // Matches trimmed against trimmed names, the same form used for the branch
                    // list.
                    var currentBranchPhoneList = grourofPhonelist.Where(o => o.BranchName == _currentBranchName).ToList();
                    if (currentBranchPhoneList != null)
                    {
                        if (currentBranchPhoneList.Count() > 0)
                        {
                            // Types are grouped by their untrimmed value. Two types that differ
                            // only in spacing therefore give two sub-entries with the same trimmed
                            // PhoneType.
                            var groupDetailsNames = from n in currentBranchPhoneList
                                                    group n by n.ProductType into groupDetailsGroup
                                                    select new { gplistname = groupDetailsGroup.Key };

                            foreach (var gplist in groupDetailsNames)
                            {
                                string gplistname = gplist.gplistname.Trim();
                                // Filters on the untrimmed key, not the trimmed gplistname, so
                                // each sub-entry gets exactly the items from its own group.
                                var allow = currentBranchPhoneList.Where(i => i.ProductType == gplist.gplistname).ToList();
                                // Counts grouped line items, not units. Two items with Qty 2 and
                                // Qty 1 give Qty 2 here, while the unit totals stay in each item's
                                // ProductQty.
                                var phonelistCount = allow.Count();
                                PhoneSummmaryInformation subInfo = new PhoneSummmaryInformation()
                                {
                                    BranchName = _currentBranchName,
                                    PhoneType = gplistname,
                                    Qty = phonelistCount,
                                    ProductList = new List<SubProductList>()
                                };
                                foreach (var subProductDetailList in allow)
                                {
                                    SubProductList productDetailsList = new SubProductList()
                                    {
                                        BranchName = subProductDetailList.BranchName,
                                        ProductType = subProductDetailList.ProductType,
                                        IMEI = subProductDetailList.Imei,
                                        ProductCode = subProductDetailList.ProductSupplierCode,
                                        Color = subProductDetailList.Color,
                                        PurchasePriceExGST = subProductDetailList.PurchasePriceExGST,
                                        SalesPriceExGst = subProductDetailList.SalesPriceExGst,
                                        SalePrice = subProductDetailList.SalePrice,
                                        PurchasePrice = subProductDetailList.PurchasePrice,
                                        ProductQty = subProductDetailList.Qty,
                                        EntryDate = subProductDetailList.EntryDate,
                                        PurchaseDate = subProductDetailList.PurchaseDate,
                                    };
                                    // Each item's prices are totals for its Qty identical rows,
                                    // not per-unit prices.
                                    subInfo.ProductList.Add(productDetailsList);
                                }
                                phoneMainSummaryDetailsInfo.PhonesummaryDetails.Add(subInfo);
                            }
                        }
                    }
                }
                // Added even when no phone matched, which keeps one entry per branch found.
                phoneMainSummaryDetails.Add(phoneMainSummaryDetailsInfo);
            }
            // The list is empty only when Stocks has no rows, since every branch is added above.
            // In that case the caller gets null, not an empty list.
            if (phoneMainSummaryDetails.Count() > 0)
            {
                return phoneMainSummaryDetails;
            }
            else
            {
                return null;
            }
        }
    }
}
