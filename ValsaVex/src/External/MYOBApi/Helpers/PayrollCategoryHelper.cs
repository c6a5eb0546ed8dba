/*
 * Fetches the company file's wage payroll categories whose WageType is Hourly and returns the
 * whole result list. The query uses the configuration, key service, file and credentials held on
 * ServiceHelper, so those must be loaded first.
 */
using MYOB.AccountRight.SDK.Contracts.Version2.PayrollCategory;
using MYOB.AccountRight.SDK.Services.PayrollCategory;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.External.MYOBApi.Helpers
{
    public static class PayrollCategoryHelper
    {
        public static List<PayrollCategoryWage> GetAllPayrollCategories()
        {
            List<PayrollCategoryWage> payroll = new List<PayrollCategoryWage>();

            var payrollService = new PayrollCategoryWageService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            string filter = "$filter = WageType eq 'Hourly'";
            payroll = payrollService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList();

            return payroll;
        }
    }
}
