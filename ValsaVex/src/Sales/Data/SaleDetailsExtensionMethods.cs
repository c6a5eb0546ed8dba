/*
 * Converts one SaleDetails into an InvoiceDetail through the SaleDetailsSelector projection,
 * returning null for null input.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.Sales.Data
{
    public static class SaleDetailsExtensionMethods
    {
        public static InvoiceDetail ToInvoiceDetail(this SaleDetails data)
        {
            if (data == null)
            {
                return null;
            }

            // A one-element list lets Select reuse the projection, and SingleOrDefault returns its
            // only result.
            return new List<SaleDetails>() { data }.Select(SaleDetailsSelector.CreateInvoiceDetail).SingleOrDefault();
        }
    }
}
