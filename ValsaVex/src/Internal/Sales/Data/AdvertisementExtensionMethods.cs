/*
 * Turns Advertisement rows into Entity.Advertisement objects and picks the entity subclass from
 * the row's category code.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Runtime.CompilerServices;
using ValsaVex.Internal.Sales.Entity;

namespace ValsaVex.Internal.Sales.Data
{
    public static class AdvertisementExtensionMethods
    {
        public static List<Entity.Advertisement> ToAdvertisements(this List<Advertisement> data)
        {
            var result = new List<Entity.Advertisement>();

            // Null or empty input gives a new empty list, never null, so callers can use the
            // result directly.
            if (data == null || data.Count == 0) return result;

            foreach (var da in data)
            {
                Entity.Advertisement e;
                // A null or unknown category code throws, which stops the whole conversion rather
                // than skipping that row.
                var category = da.CategoryCode.ToAdvertCategory();
                
                // Only banners keep the row's ImageUrl; every other category becomes a plain
                // Advertisement, and its image URL is dropped.
                switch (category)
                {
                    case Entity.AdvertCategory.Banner: 
                        e = new Entity.BannerAdvert();
                        ((Entity.BannerAdvert)e).ImageUrl = da.ImageUrl;
                        break;
                    default: 
                        e = new Entity.Advertisement();
                        break;
                }

                e.Id = da.Id;
                e.Title = da.Title;
                e.Url = da.Url;
                e.Category = category;
                
                result.Add(e);
            }

            return result;
        }
    }
}
