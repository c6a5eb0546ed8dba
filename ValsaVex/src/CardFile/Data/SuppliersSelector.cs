using System;
using System.Linq.Expressions;

namespace ValsaVex.CardFile.Data
{
    public class SuppliersSelector
    {
        public static Expression<Func<Suppliers, string>> GetName()
        {
            return d => d.Name;
        }

        public static Expression<Func<Suppliers, Supplier>> GetSupplier()
        {
            // Code becomes a string for Id, and null columns pass through as null. Discontinued,
            // settlement and date fields are not copied; the master billing name is.
            return d => new Supplier
            {
                Id = d.Code.ToString(),
                Name = d.Name,
                ContactName = d.ConName,
                Address = d.Address,
                Suburb = d.Suburb,
                PostalCode = d.Post,
                EmailAddress = d.Email,
                PhoneNo = d.Phone,
                FaxNo = d.Fax,
                Type = d.SupplierType,
                AccountName = d.SuppAcc,
                MasterSupplierName = d.MasterBilling
            };
        }
    }
}
