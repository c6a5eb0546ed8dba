/*
 * Reads advertisements from the data context inherited from DataManager and records hits on them.
 * The listing methods return rows newest first, optionally limited to a category code and to ads
 * created since a whole-day cutoff. IncrementAdHitCounter looks up the ad, finds the caller's
 * company from its IP through SecurityDataManager, and inserts an AdvertHitLog row that is
 * submitted at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Internal.Sales.Data;
using ValsaVex.Internal.Security;
using ValsaVex.Security;

namespace ValsaVex.Internal.Sales
{
    internal class SalesDataManager : DataManager
    {
        public Advertisement Get(string id)
        {
            // Guid.Parse throws FormatException for a malformed id, and Single throws when no
            // advertisement has that id, so a missing ad ends in an exception rather than null.
            return Context.Advertisements.Where(a => a.Id == Guid.Parse(id)).Single();
        }

        public List<Advertisement> GetAllAds()
        {
            return (from ads in Context.Advertisements
                    orderby ads.CreateDate descending
                    select ads).ToList();
        }

        public List<Advertisement> GetAllAds(TimeSpan span)
        {
            // The cutoff is rounded down to local midnight. At 15:30 with a span of two days,
            // start is midnight of the day two days back, so ads from that whole day are included.
            var now = DateTime.Now.Subtract(span);
            var start = new DateTime(now.Year, now.Month, now.Day);

            return (from ads in Context.Advertisements
                    where ads.CreateDate >= start
                    orderby ads.CreateDate descending
                    select ads).ToList();
        }

        public List<Advertisement> GetAllAdsByCategory(string code)
        {
            if (String.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException("code");
            }

            // The query compares codes exactly. SalesManager passes upper-case codes from ToCode,
            // so rows must match that case unless the database comparison ignores case.
            return (from ads in Context.Advertisements
                    where ads.CategoryCode == code
                    orderby ads.CreateDate descending
                    select ads).ToList();
        }

        public List<Advertisement> GetAllAdsByCategory(string code, TimeSpan span)
        {
            if (String.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException("code");
            }
            
            var now = DateTime.Now.Subtract(span);
            var start = new DateTime(now.Year, now.Month, now.Day);

            return (from ads in Context.Advertisements
                    where ads.CreateDate >= start && 
                        ads.CategoryCode == code
                    orderby ads.CreateDate descending
                    select ads).ToList();
        }

        public string IncrementAdHitCounter(string id, string ip)
        {
            var ad = Get(id);
            if (ad == null)
            {
                throw new ApplicationException(String.Format("The ad with the specified id {0} does not exist", id));
            }

            var securityManager = new SecurityDataManager();
            var companyCode = securityManager.GetCompanyCodeByIp(ip);
            // An empty company code is stored as NULL rather than an empty string. The
            // Advertisement row's HitCounter is not changed here; each hit adds a new log row
            // instead.
            var log = new AdvertHitLog
            {
                AdvertisementId = ad.Id,
                IpAddress = ip,
                CompanyCode = (String.IsNullOrEmpty(companyCode) ? null : companyCode),
            };

            try
            {
                Context.AdvertHitLogs.InsertOnSubmit(log);
                Context.SubmitChanges();
                // The URL is returned only after the insert has been submitted, so a failed log
                // write gives an exception instead of the URL.
                return ad.Url;
            }
            catch (Exception x)
            {
                var message = "failed to log into 'AdvertHitLog";
                throw new ApplicationException(message, x);
            }
            
        }
        

    }
}
