/*
 * Builds an Invoice from one SaleControl record. It copies the number, date, totals and extract
 * status, and keeps the source record in the invoice's Data collection. A Branch and a Customer
 * are attached only when the record holds usable values for them, otherwise they stay null.
 */
namespace ValsaVex.Sales.Data
{
    using System;
    using ValsaVex.CardFile;

    public class SaleControlSelector
    {
        public static Invoice CreateInvoice(SaleControl data)
        {
            return new Invoice
            {
                Number = Convert.ToString(data.Invoice),
                DatedOn = data.SaleDate.Value,
                Branch = CreateBranch(data),
                Contact = CreateCustomer(data),
                Total = data.TotalSalePrice,
                TotalPayment = data.TotalPaymentAmount,
                ExtractStatus = (ExtractStatus)data.IsSaleExtracted.Value,
                Data = { data }
            };
        }

        static ValsaVex.CardFile.Customer CreateCustomer(SaleControl data)
        {
            int id = data.CustomerId;

            // A customer id of zero means there is no customer, so Contact stays null instead of
            // holding a Customer with Id "0".
            if (id == 0)
            {
                return null;
            }

            return new ValsaVex.CardFile.Customer
            {
                Id = Convert.ToString(id)
            };
        }

        static Branch CreateBranch(SaleControl data)
        {
            short code = data.BranchCode;
            string name = data.SaleLocation;

            // The branch is dropped only when both checks fail. A code of 0 with a name set still
            // builds a Branch with Code "0".
            if (code <= 0 && string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            return new Branch
            {
                Code = Convert.ToString(code),
                Name = name,
            };
        }
    }
}
