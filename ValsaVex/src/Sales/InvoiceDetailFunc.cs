namespace ValsaVex.Sales
{
    using System;

    using CardFile;

    using ValsaVex.Maintenance;

    using Inventory;
    using Phone = ValsaVex.Inventory.Phone;
    using ValsaVex.Maintenance.Data;

    /// <summary>
    /// Helpers that tell line kinds apart by the type of InvoiceDetail.Item. Most of them throw
    /// ArgumentNullException when the detail or its Item is null.
    /// </summary>
    public class InvoiceDetailFunc
    {
        /// <summary>
        /// Gets the filter
        /// </summary>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by extract status.
        /// </returns>
        public static Func<InvoiceDetail, bool> RevenueExtractStatusIs(ExtractStatus status)
        {
            return d => RevenueExtractStatusIs(d, status);
        }

        /// <summary>
        /// Gets the filter
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <param name="status">
        /// The status.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by extract status.
        /// </returns>
        public static bool RevenueExtractStatusIs(InvoiceDetail detail, ExtractStatus status)
        {
            // All matches every line, including product lines and lines with no Item. Any other
            // status matches phone-plan lines only, compared against PhonePlanSale.ExtractStatus,
            // not SaleExtractStatus.
            if (status == ExtractStatus.All)
            {
                return true;
            }
            if (!IsPhonePlanSale(detail))
            {
                return false;
            }

            return GetPhonePlanSale(detail).ExtractStatus == status;
        }

        public static decimal GetPhonePlanSaleBonus(InvoiceDetail detail)
        {
            // Unlike the other helpers, this tolerates a null Item and returns zero.
            if (!(detail.Item is PhonePlanSale))
            {
                return decimal.Zero;
            }

            var sale = (PhonePlanSale)detail.Item;
            if (sale.PhonePlan == null || sale.PhonePlan.Renumeration == null)
            {
                return decimal.Zero;
            }
            PhonePlanRenumeration r = sale.PhonePlan.Renumeration;
            // Both bonuses are added: Bonus1 of 20 and Bonus2 of 5 give 25.
            return r.Bonus1 + r.Bonus2;
        }

        /// <summary>
        /// Gets the product from the detail.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The product of the detail.
        /// </returns>
        public static Product GetProduct(InvoiceDetail detail)
        {
            detail.ThrowIfNull<ArgumentNullException>("detail");
            detail.Item.ThrowIfNull<ArgumentNullException>("detail.Item");

            // Phone-plan lines have no product of their own here. The phone, if any, is reached
            // through GetPhoneFromPhonePlanSale.
            if (IsPhonePlanSale(detail))
            {
                return null;
            }

            return ((ProductStock)detail.Item).Product;
        }

        /// <summary>
        /// Gets the product code from the detail.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The product code of the detail.
        /// </returns>
        public static string GetProductCode(InvoiceDetail detail)
        {
            // On a phone-plan line GetProduct returns null, so this throws NullReferenceException.
            // The same holds for GetProductName.
            return GetProduct(detail).Code;
        }

        /// <summary>
        /// Gets the product name from the detail.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The product name of the detail.
        /// </returns>
        public static string GetProductName(InvoiceDetail detail)
        {
            return GetProduct(detail).Name;
        }

        /// <summary>
        /// Gets the phone plan sale from the detail if the detail is a phone plan sale.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The phone plan sale of the detail.
        /// Null if the detail is not a phone plan sale.
        /// </returns>
        public static PhonePlanSale GetPhonePlanSale(InvoiceDetail detail)
        {
            if (!IsPhonePlanSale(detail))
            {
                return null;
            }

            return (PhonePlanSale)detail.Item;
        }

        /// <summary>
        /// Gets the Phone Carrier from the detail.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The Phone Carrier of the detail if the detail is a phone plan sale.
        /// Null if the detail is not a phone plan sale or if the phone plan contains no phone carrier.
        /// </returns>
        public static PhoneCarrier GetPhoneCarrier(InvoiceDetail detail)
        {
            PhonePlanSale sale = GetPhonePlanSale(detail);
            if (sale == null)
            {
                return null;
            }

            PhonePlan plan = sale.PhonePlan;

            if (plan == null)
            {
                return null;
            }

            return plan.Carrier;
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <param name="id">
        /// The Id.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by Id.
        /// </returns>
        public static Func<InvoiceDetail, bool> IdIs(int id)
        {
            return d => d.Id == id;
        }

        /// <summary>
        /// Indicates whether the Invoice Detail is product sale.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// A value indicating whether the detail is for a product sale.
        /// </returns>
        public static bool IsProductSale(InvoiceDetail detail)
        {
            // A product sale is anything that is neither a phone nor a phone plan. A stock line
            // with no Product counts as a product sale.
            return !IsPhoneSale(detail) && !IsPhonePlanSale(detail);
        }

        /// <summary>
        /// Indicates whether the Invoice Detail is phone sale.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// A value indicating whether the detail is for a phone sale.
        /// </returns>
        public static bool IsPhoneSale(InvoiceDetail detail)
        {
            // The plan check comes first because the cast below holds only for ProductStock items.
            // Any other non-plan item type throws InvalidCastException, and a null Product gives
            // false.
            if(IsPhonePlanSale(detail))
            {
                return false;
            }
            return ((ProductStock)detail.Item).Product is Phone;
        }

        /// <summary>
        /// Indicates whether the Invoice Detail is phone plan sale.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// A value indicating whether the detail is for a phone plan sale.
        /// </returns>
        public static bool IsPhonePlanSale(InvoiceDetail detail)
        {
            detail.ThrowIfNull<ArgumentNullException>("detail");
            detail.Item.ThrowIfNull<ArgumentNullException>("detail.Item");

            return detail.Item is PhonePlanSale;
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <param name="toggle">
        /// The Toggle. True to filter zero value Detail; False to filter non-zero Detail.
        /// </param>
        /// <returns>
        /// LINQ methods to filter data by zero sale unit price.
        /// </returns>
        public static Func<InvoiceDetail, bool> IsZero(bool toggle = true)
        {
            if (toggle)
            {
                // True only when both prices are zero. The other branch is its exact negation, so
                // the two filters never overlap.
                return d => d.PurchasePrice == decimal.Zero && d.UnitPrice == decimal.Zero;
            }

            return d => d.PurchasePrice != decimal.Zero || d.UnitPrice != decimal.Zero;
        }

        /// <summary>
        /// Gets the Phone from phone sale detail
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The Phone of the detail if the detail is a phone sale.
        /// Null if the detail is not a phone sale.
        /// </returns>
        public static Phone GetPhoneFromPhoneSale(InvoiceDetail detail)
        {
            if (!IsPhoneSale(detail))
            {
                return null;
            }

            // The cast holds because IsPhoneSale has just confirmed that the product is a Phone.
            return (Phone)((ProductStock)detail.Item).Product;
        }

        /// <summary>
        /// Gets the Phone from phone plan sale.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The Phone of the sale if the detail is a phone plan sale.
        /// Null if the detail is not a phone plan sale.
        /// </returns>
        public static Phone GetPhoneFromPhonePlanSale(InvoiceDetail detail)
        {
            PhonePlanSale sale = GetPhonePlanSale(detail);

            if (sale == null)
            {
                return null;
            }

            ProductStock stock = sale.Item;

            if (stock == null)
            {
                return null;
            }

            // A stock with no Product gives null, but a product that is not a Phone throws
            // InvalidCastException.
            return (Phone)stock.Product;
        }

        /// <summary>
        /// Gets the extract status of the product stock of the detail.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The extract status of the product stock of the detail.
        /// </returns>
        public static ExtractStatus GetProductExtractStatus(InvoiceDetail detail)
        {
            // For plan lines GetProductStock returns null, so this throws NullReferenceException.
            return GetProductStock(detail).ExtractStatus;
        }

        /// <summary>
        /// Gets the product stock from the detail.
        /// </summary>
        /// <param name="detail">
        /// The Detail.
        /// </param>
        /// <returns>
        /// The product stock of the detail.
        /// </returns>
        public static ProductStock GetProductStock(InvoiceDetail detail)
        {
            detail.ThrowIfNull<ArgumentNullException>("detail");
            detail.Item.ThrowIfNull<ArgumentNullException>("detail.Item");

            if (IsPhonePlanSale(detail))
            {
                // For plan lines this returns null, not the stock held inside the PhonePlanSale.
                return null;
            }

            return (ProductStock)detail.Item;
        }
    }
}
