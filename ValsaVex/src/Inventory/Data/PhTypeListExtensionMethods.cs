/*
 * Maps phone-type rows to products and fills in the accounting reference on phones taken from
 * invoice lines. LoadPhones gathers phones from phone-sale and phone-plan lines and loads every
 * matching PhTypeList row in one query by distinct trimmed names. It then copies each match's
 * AccountRef onto the phone's category, changing the phone objects returned by InvoiceDetailFunc
 * in place.
 */
namespace ValsaVex.Inventory.Data
{
    using ValsaVex.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class PhTypeListExtensionMethods
    {
        /// <summary>
        /// A null list yields an empty one; AsQueryable lets the GetProduct expression run over an
        /// in-memory list.
        /// </summary>
        public static List<Product> ToProducts(this List<PhTypeList> data)
        {
            if (data == null) return new List<Product>();
            return data.AsQueryable().Select(PhTypeList.GetProduct()).ToList();

        }

        /// <summary>
        /// Null details throw, and an empty list returns before any database work.
        /// </summary>
        public static void LoadPhones(IList<ValsaVex.Sales.InvoiceDetail> details)
        {
            details.ThrowIfNull<ArgumentNullException>("details");

            if (details.IsNullOrEmpty()) return;

            var mergePhones = new List<Phone>();
            var phSales = new List<Phone>();
            var phPlanSales = new List<Phone>();
            var phSaleDetails = details.Where(ValsaVex.Sales.InvoiceDetailFunc.IsPhoneSale)
                .ToList();
            if (phSaleDetails != null && phSaleDetails.Count > 0)
            {
                phSales = phSaleDetails.Select(d => ValsaVex.Sales.InvoiceDetailFunc.GetPhoneFromPhoneSale(d))
                    .ToList();

                if (phSales != null && phSales.Count > 0)
                {
                    mergePhones.AddRange(phSales);
                }
            }

            var phPlanDetails = details.Where(ValsaVex.Sales.InvoiceDetailFunc.IsPhonePlanSale)
                .ToList();

            if (phPlanDetails != null && phPlanDetails.Count > 0)
            {
                phPlanSales = phPlanDetails.Select(d => ValsaVex.Sales.InvoiceDetailFunc.GetPhoneFromPhonePlanSale(d))
                    .ToList();

                if (phPlanSales != null && phPlanSales.Count > 0)
                {
                    mergePhones.AddRange(phPlanSales);
                }
            }

            // when there are no phones - skip
            if (mergePhones.Count == 0) return;
            // Names are trimmed and deduplicated so the lookup query lists each name once.
            var uniquePhoneNames = mergePhones.Select(p => p.Name.Trim()).Distinct().ToList();
            var context = ValsaVex.Db.DbFactory.Instance.CreateClientDataContext();
            var dbrep = new ValsaVex.Db.DbRepository<PhTypeList>(context);
            var phtypeLists = dbrep.SelectAll(PhTypeList.NamesAre(uniquePhoneNames))
                .ToList();

            // Both sides go through TrimAndLower and the first match wins. The reference is set
            // only when the phone has a category and the row's AccountRef is non-empty.
            foreach (var phone in phSales)
            {
                var phtypeList = phtypeLists
                    .Where(p => p.Type.TrimAndLower() == phone.Name.TrimAndLower())
                    .FirstOrDefault();
                if (phtypeList != null && phone.Category != null && !phtypeList.AccountRef.IsNullOrEmpty())
                    phone.Category.AccountReference = phtypeList.AccountRef; 
            }

            // Plan-sale phones follow the same matching rules as plain phone sales.
            foreach (var phone in phPlanSales)
            {
                var phtypeList = phtypeLists
                    .Where(p => p.Type.TrimAndLower() == phone.Name.TrimAndLower())
                    .FirstOrDefault();
                if (phtypeList != null && phone.Category != null && !phtypeList.AccountRef.IsNullOrEmpty())
                    phone.Category.AccountReference = phtypeList.AccountRef;
            }
        }
    }
}
