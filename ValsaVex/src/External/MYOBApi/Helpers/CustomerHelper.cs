/*
 * Finds, inserts and updates active MYOB customers in the current company file. Each lookup builds
 * an OData filter with single quotes doubled and returns the first match or null. Insert and
 * update write through the SDK with warnings treated as errors, then reread the customer by
 * DisplayID. They therefore return the stored record, not the object passed in.
 */
using System.Linq;


using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
using MYOB.AccountRight.SDK.Services;
using MYOB.AccountRight.SDK.Services.Contact;


namespace ValsaVex.External.MYOBApi.Helpers
{
    public static class CustomerHelper
    {

        public static Customer GetCustomerByCompanyName(string companyName)
        {
            Customer retVal = null;

            var custService = new CustomerService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
            // IsIndividual eq false limits this to company cards; a null name is searched as an
            // empty string.
            var custMatchFilter = string.Format("$filter = IsActive eq true and CompanyName eq '{0}' and IsIndividual eq false", (companyName ?? string.Empty).Replace("'", "''"));

            retVal = custService.GetRange(ServiceHelper.CurrentCompanyFile, custMatchFilter, ServiceHelper.CurrentCompanyFileCredentials).Items.ToList().FirstOrDefault();

            return retVal;
        }

        public static Customer GetCustomerByFullName(string firstName, string lastName)
        {
            Customer retVal = null;

            var custService = new CustomerService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
            // Both names must match exactly on an individual card; with several matches only the
            // first one returned is used.
            var custMatchFilter =  string.Format("$filter = IsActive eq true and FirstName eq '{0}' and LastName eq '{1}' and IsIndividual eq true", (firstName ?? string.Empty).Replace("'", "''"), (lastName ?? string.Empty).Replace("'", "''"));

            retVal = custService.GetRange(ServiceHelper.CurrentCompanyFile, custMatchFilter, ServiceHelper.CurrentCompanyFileCredentials).Items.ToList().FirstOrDefault();

            return retVal;
        }

        public static Customer GetCustomerByDisplayID(string displayID)
        {
            Customer retVal = null;

            var custService = new CustomerService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
            var custMatchFilter = string.Format("$filter = IsActive eq true and DisplayID eq '{0}'", (displayID ?? string.Empty).Replace("'", "''"));

            retVal = custService.GetRange(ServiceHelper.CurrentCompanyFile, custMatchFilter, ServiceHelper.CurrentCompanyFileCredentials).Items.ToList().FirstOrDefault();
            
            return retVal;
        }

        public static Customer InsertCustomer(Customer newCustomer)
        {
            // DisplayID must be non-null, or ToString throws. All spaces are removed and the
            // result cut to 15 characters: 'ACME WIDGETS SYDNEY' becomes 'ACMEWIDGETSSYDNEY' (17
            // characters) and then 'ACMEWIDGETSSYDN'.
            string docIDString = newCustomer.DisplayID.ToString();
            docIDString = docIDString.Replace(" ", "").Trim();

            //Limit is 15 characters
            if(docIDString.Length > 15)
            {
                docIDString = docIDString.Substring(0,15);
            }

            // The caller's object is changed in place, and the reread below depends on it holding
            // the shortened id.
            newCustomer.DisplayID = docIDString;

            var custService = new CustomerService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);

            custService.Insert(ServiceHelper.CurrentCompanyFile, newCustomer, ServiceHelper.CurrentCompanyFileCredentials, MYOB.AccountRight.SDK.Services.ErrorLevel.WarningsAsErrors);


            // The reread filters on IsActive, so a customer inserted as inactive comes back as
            // null.
            return GetCustomerByDisplayID(newCustomer.DisplayID);
        }

        public static Customer UpdateCustomer(Customer updCustomer)
        {
            var custService = new CustomerService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
            custService.Update(ServiceHelper.CurrentCompanyFile, updCustomer, ServiceHelper.CurrentCompanyFileCredentials, MYOB.AccountRight.SDK.Services.ErrorLevel.WarningsAsErrors);

            // Looked up by the DisplayID in the update, so a changed DisplayID is found under its
            // new value.
            return GetCustomerByDisplayID(updCustomer.DisplayID);
        }

    }
}
