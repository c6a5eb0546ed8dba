/*
 * Names the six advert categories: a banner, a shop for sale, and supplier or member product
 * listings.
 */
namespace ValsaVex.Internal.Sales.Entity
{
    public enum AdvertCategory
    {
        Banner,
        ShopForSale,
        SupplierClearanceProduct,
        SupplierNewProduct,
        MemberClearanceProduct,
        MemberSeekingProduct
    }
}
