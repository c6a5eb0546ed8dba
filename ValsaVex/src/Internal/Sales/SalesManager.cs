/*
 * Gives callers advertisement queries and hit logging in terms of entity objects. It turns
 * categories into codes with ToCode before calling SalesDataManager and converts the returned rows
 * with ToAdvertisements. Each instance creates its own SalesDataManager and keeps it for its
 * lifetime.
 */
using System;
using System.Collections.Generic;
using ValsaVex.Internal.Sales.Data;
using ValsaVex.Internal.Sales.Entity;
using ValsaVex.Web;

namespace ValsaVex.Internal.Sales
{
    public class SalesManager : IHitCustodian
    {
        private SalesDataManager dataManager;

        public SalesManager()
        {
            dataManager = new SalesDataManager();
        }

        public List<Entity.Advertisement> GetAllAdvertisements()
        {
            return dataManager.GetAllAds().ToAdvertisements();
        }

        public List<Entity.Advertisement> GetAllAdvertisements(TimeSpan span)
        {
            return dataManager.GetAllAds(span).ToAdvertisements();
        }

        public List<Entity.Advertisement> GetAllAdsByCategory(AdvertCategory category)
        {
            return dataManager.GetAllAdsByCategory(category.ToCode()).ToAdvertisements();
        }

        public List<Entity.Advertisement> GetAllAdsByCategory(AdvertCategory category, TimeSpan span)
        {
            return dataManager.GetAllAdsByCategory(category.ToCode(), span).ToAdvertisements();
        }

        /// <summary>
        /// A null or empty id or ip is rejected before any database work. The returned value is the
        /// advertisement's URL, given once the hit has been logged.
        /// </summary>
        public string IncrementHitCounter(string id, string ip)
        {
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }
            if (String.IsNullOrEmpty(ip))
            {
                throw new ArgumentNullException("ip");
            }

            return dataManager.IncrementAdHitCounter(id, ip);
        }

    }
}
