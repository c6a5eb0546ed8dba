/*
 * Looks up a single tax code by its Code in the current MYOB company file, using ServiceHelper's
 * loaded configuration, file and credentials.
 */
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
using MYOB.AccountRight.SDK.Services.GeneralLedger;
using System.Linq;

namespace ValsaVex.External.MYOBApi.Helpers
{
    /// <summary>
    /// Contains static functions for retrieving Tax Codes for MYOB file
    /// </summary>
    public static class TaxCodeHelper
    {     
        public static TaxCode GetTaxCodeByCode(string taxCode)
        {
            TaxCode newTaxCode = new TaxCode();

            var taxCodeService = new TaxCodeService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            string filter = string.Format("$filter = Code eq '{0}'", ServiceHelper.EscapeFilterValue(taxCode));
            // FirstOrDefault yields null when no tax code matches, so callers must check the
            // result before using it.
            newTaxCode = taxCodeService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();
            
            return newTaxCode;
        }
    }
}
