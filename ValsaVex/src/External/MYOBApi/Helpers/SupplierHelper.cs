using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
using MYOB.AccountRight.SDK.Services.Contact;
using System;
using System.Linq;

namespace ValsaVex.External.MYOBApi.Helpers
{
    /// <summary>
    /// Contains static functions for retrieving Suppliers (or Contacts) for MYOB file
    /// </summary>
    public static class SupplierHelper
    {     

        /// <summary>
        /// Gets supplier from contact based on company name
        /// </summary>
        /// <param name="companyName"></param>
        /// <returns></returns>
        public static Supplier GetSupplierByCompanyName(string companyName)
        {
            // ServiceHelper must have a file and credentials loaded before any lookup here.
            var supplierService = new SupplierService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            // Only active, non-individual suppliers match. A supplier entered as an individual is
            // found only by GetSupplierByFullName.
            string filter = string.Format("$filter = IsActive eq true and CompanyName eq '{0}' and IsIndividual eq false", ServiceHelper.EscapeFilterValue(companyName));
            return supplierService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();
        }

        /// <summary>
        /// Gets supplier from contac based on Firstname and LastName
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <returns></returns>
        public static Supplier GetSupplierByFullName(string firstName, string lastName)
        {
            var supplierService = new SupplierService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            // Only active individual suppliers match, on both names together. The first of any
            // duplicates is returned.
            string filter = string.Format("$filter = IsActive eq true and FirstName eq '{0}' and LastName eq '{1}' and IsIndividual eq true", ServiceHelper.EscapeFilterValue(firstName), ServiceHelper.EscapeFilterValue(lastName));
            return supplierService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();
        }

        /// <summary>
        /// Gets supplier from contact based on Display ID
        /// </summary>
        /// <param name="displayID"></param>
        /// <returns></returns>
        public static Supplier GetSupplierByDisplayID(string displayID)
        {
            var supplierService = new SupplierService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            // Inactive suppliers are excluded, so this returns null for them even when the
            // DisplayID exists.
            string filter = string.Format("$filter = IsActive eq true and DisplayID eq '{0}'", ServiceHelper.EscapeFilterValue(displayID));
            // InsertSupplier and UpdateSupplier return their result through this lookup. They
            // therefore return null when the saved supplier is inactive, and the first match when
            // DisplayIDs repeat.
            return supplierService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();
        }

        /// <summary>
        /// Inserts or saves new supplier on the MYOB file
        /// </summary>
        /// <param name="newSupplier"></param>
        /// <returns></returns>
        public static Supplier InsertSupplier(Supplier newSupplier)
        {
            //Initialize client
            var supplierService = new SupplierService(ServiceHelper.APIConfiguration, 
                                    oauthKeyService: ServiceHelper.KeyService);          
            //Save data
            supplierService.Insert(company: ServiceHelper.CurrentCompanyFile,
                                          entity: newSupplier, 
                                          credentials: ServiceHelper.CurrentCompanyFileCredentials,
                                          errorLevel: MYOB.AccountRight.SDK.Services.ErrorLevel.WarningsAsErrors);

            //Return updated Object
            return GetSupplierByDisplayID(newSupplier.DisplayID) ;
        }

        /// <summary>
        /// Saves/Update supplier details on the MYOB file
        /// </summary>
        /// <param name="updSupplier"></param>
        /// <returns></returns>
        public static Supplier UpdateSupplier(Supplier updSupplier)
        {
            //Initialize client
            var supplierService = new SupplierService(ServiceHelper.APIConfiguration,
                                    oauthKeyService: ServiceHelper.KeyService);
          
            //Save data
            supplierService.Update(company: ServiceHelper.CurrentCompanyFile,
                                          entity: updSupplier,
                                          credentials: ServiceHelper.CurrentCompanyFileCredentials,
                                          errorLevel: MYOB.AccountRight.SDK.Services.ErrorLevel.WarningsAsErrors);

            //Return updated Object
            return GetSupplierByDisplayID(updSupplier.DisplayID);
        }


    }
}
