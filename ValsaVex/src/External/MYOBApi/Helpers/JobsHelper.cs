using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
using MYOB.AccountRight.SDK.Services.Contact;
using MYOB.AccountRight.SDK.Services.GeneralLedger;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.External.MYOBApi.Helpers
{
    /// <summary>
    /// Contains static functions for retrieving Projects (or Jobs) from MYOB Company File
    /// </summary>
    public static class JobsHelper
    {

        /// <summary>
        /// Gets all detailed, cannot have header (father child) and must be active jobs
        /// </summary>
        /// <returns></returns>
        public static List<Job> GetAllDetailedJobs()
        {
            List<Job> locations = new List<Job>();

            var unclassifiedIncomeService = new JobService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            // Header jobs and inactive jobs are excluded.
            string filter = "$filter = IsHeader eq false and IsActive eq true";
            locations = unclassifiedIncomeService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList();

             //Construct the Description to be bind on the drop down list
            locations.ForEach(j => j.Description = j.Number + " " + j.Name);

            //add first item with 0 value
            locations.Insert(0, new Job { Description = "--- Select a Location (MYOB Job) ----", IsActive = false, Number = null});

            // The list always has at least one entry: the placeholder at index 0 with a null
            // Number, which callers must treat as no job chosen. Description is Number, a space,
            // then Name, e.g. 100 and Shop give "100 Shop".
            return locations;
        }

        /// <summary>
        /// Same as the overload above, but runs against the given file and credentials instead of
        /// the current static ones. API configuration and key service still come from
        /// ServiceHelper.
        /// </summary>
        public static List<Job> GetAllDetailedJobs(CompanyFile companyFile, CompanyFileCredentials compCredentials)
        {
            List<Job> locations = new List<Job>();

            var jobService = new JobService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            string filter = "$filter = IsHeader eq false and IsActive eq true";
            locations = jobService.GetRange(companyFile, filter, compCredentials, orderBy: null).Items.ToList();

            //Construct the Description to be bind on the drop down list
            locations.ForEach(j => j.Description = j.Number + " " + j.Name);

            //add first item with 0 value
            locations.Insert(0, new Job { Description = "--- Select a Location (MYOB Job) ----", IsActive = false, Number = null});

            return locations;
        }
    }
}
