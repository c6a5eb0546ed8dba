using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ValsaVex.Security.Data
{
    /// <summary>
    /// Turns WebUsers rows into Company objects. A single row goes through the compiled
    /// WebUsersSelector.GetCompany expression, and a list goes through the inline projection below.
    /// A null input returns null in both cases.
    /// </summary>
    public static class WebUsersExtensionMethods
    {
        /// <summary>
        /// Convert the data to a Company entity object
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static Company ToCompany(this WebUsers data)
        {
            if (data == null)
            {
                return null;
            }

            // The selector expression is compiled again on every call.
            return WebUsersSelector.GetCompany().Compile().Invoke(data);
        }

        /// <summary>
        /// Converts the data to a list of companies
        /// </summary>
        /// <param name="userdatalist"></param>
        /// <returns></returns>
        public static List<Company> ToCompanyList(this List<WebUsers> userdatalist)
        {
            if (userdatalist == null)
            {
                return null;
            }
            // This mapping is separate from WebUsersSelector.GetCompany, so a change in one is not
            // picked up by the other. IsLoginAllowed inverts DenyLogin, and CurrentBalance and
            // OutstandingAmount both take PaymentCi. An empty input list gives an empty list.
            var list = userdatalist.Select(d => new Company()
            {
                Id = d.Id,
                Code = d.LoginCode,
                Name = d.CompanyName,
                IndustryCode = d.IndustryCode,
                IsColdFusionEnabled = d.EnableCf,
                IsLoginAllowed = !d.DenyLogin,
                WebUrl = d.ServAdd,
                NoOfLicenses = d.NoLicences,
                NoOfLicensesUsed = d.LC,
                Password = d.Password,
                PaymentDate = d.PaymentDate,
                PaymentAmount = d.PaymentAmt,
                CurrentBalance = d.PaymentCi,
                OutstandingAmount = d.PaymentCi,
                SalesTaxFlag = d.SalesTaxInd,
                WebUserGuid = d.WebUserGuid,
                WebRptEnabled = d.WebfeedEnabled,
                Apimaxrequest = d.ApiMaxRequest,
                Apimaxrequestperday = d.ApiMaxReqPerDayAllowed,
                Apiaccesscount = d.ApiAccessCount,
                UpdPlanTemplate = d.UpdPlanTemplate,
                AdditionalLicense = d.AdditionalLicense,
                AdditionalLicenseUsed = d.AdditionalLicenseUsed,
                PrintLicenses = d.PrintLicenses,
                IsTimesheetOnly = d.IsTimesheetOnly,
                IsTrial = d.IsTrial,
                DateJoined = d.DateJoined,
                NextPayDate = d.NextPayDate
            }).ToList();


            // ToList never returns null, so this always returns the list.
            return (list != null) ? list : null;
        }
    }
}
