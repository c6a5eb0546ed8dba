/*
 * Defines the advertisement entities that SalesManager returns and the mapping between
 * AdvertCategory and the short codes stored in data rows. ToAdvertCategory reads a code from a
 * row, ToCode produces the code used to filter queries, and BannerAdvert adds the image URL that
 * only banner rows keep.
 */
using System;

namespace ValsaVex.Internal.Sales.Entity
{
    public static class AdvertCategoryExtensions 
    {
        public static AdvertCategory ToAdvertCategory(this string code)
        {
            // The code is lower-cased first, so "BNR" and "bnr" both give Banner; a null code
            // throws from ToLower before the switch.
            switch (code.ToLower())
            {
                case "bnr": return AdvertCategory.Banner;
                case "sfs": return AdvertCategory.ShopForSale;
                case "scp": return AdvertCategory.SupplierClearanceProduct;
                case "snp": return AdvertCategory.SupplierNewProduct;
                case "mcp": return AdvertCategory.MemberClearanceProduct;
                case "msp": return AdvertCategory.MemberSeekingProduct;
                default: throw new CpException("Unknown category code");
            }
        }

        /// <summary>
        /// Returns the code in upper case, for example MemberSeekingProduct gives "MSP". A value
        /// with no case gives an empty string, which ToAdvertCategory would reject.
        /// </summary>
        public static string ToCode(this AdvertCategory category)
        {
            var result = String.Empty;

            switch (category)
            {
                case AdvertCategory.Banner: result = "bnr"; break;
                case AdvertCategory.ShopForSale: result = "sfs"; break;
                case AdvertCategory.SupplierClearanceProduct: result = "scp"; break;
                case AdvertCategory.SupplierNewProduct: result = "snp"; break;
                case AdvertCategory.MemberClearanceProduct: result = "mcp"; break;
                case AdvertCategory.MemberSeekingProduct: result = "msp"; break;
                default: break;
            }
            
            return result.ToUpper();
        }
    }

    public class BannerAdvert : Advertisement
    {
        protected string imageUrl;

        /// <summary>
        /// The category is set here, so a new banner reports Banner before any caller sets it.
        /// </summary>
        public BannerAdvert()
            : base()
        {
            Category = AdvertCategory.Banner;
        }

        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }
        
    }

    public class Advertisement : IUnique<Guid>
    {
        protected Guid id;
        protected string title;
        protected string url;
        protected AdvertCategory category;

        public AdvertCategory Category
        {
            get { return category; }
            set { category = value; }
        }

        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        
    }
}
