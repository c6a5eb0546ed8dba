/*
 * Supplies projection and filter expressions over WebUsers for LINQ to SQL queries. Each method
 * returns an Expression rather than a delegate, so a query such as
 * Select(WebUsersSelector.GetCompany()) is translated into SQL that reads only the columns it
 * uses, and the same selector can be reused in many queries.
 */
using System;
using System.Data.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Security.Data
{
    public class WebUsersSelector
    {
        public static Expression<Func<WebUsers, Company>> GetCompany()
        {
            // Columns do not map one to one onto properties. IsLoginAllowed is the negation of
            // DenyLogin, NoOfLicensesUsed comes from LC and WebUrl from ServAdd. Columns such as
            // Country and EnableXero are left out here and served by the methods below.
            return d => new Company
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
                };
        }

        public static Expression<Func<WebUsers, string>> GetCountryName()
        {
            return d => d.Country;
        }

        public static Expression<Func<WebUsers, bool>> GetEnableXero()
        {
            return d => d.EnableXero;
        }

        public static Expression<Func<WebUsers, string>> GetPlanTemplateName()
        {
            return d => d.UpdPlanTemplate;
        }

        /// <summary>
        /// IsOnTrial returns the IsTrial column itself, so it works both as a Where filter and as a
        /// Select projection of a bool.
        /// </summary>
        public static Expression<Func<WebUsers, bool>> IsOnTrial()
        {
            return d => d.IsTrial;
        }
    }
}
