/*
 * Provides LINQ expression trees that project SalesRepList rows into Branch, UserDetails or single
 * string values. Because they are expressions rather than delegates, they can be passed to Select
 * on a LINQ to SQL query so that only the mapped columns are read, and ToBranch reuses GetBranch
 * in memory.
 */
using System;
using System.Linq.Expressions;
using ValsaVex.Publicmodels.PublicModelInformation;

namespace ValsaVex.Data
{
    public class SalesRepListsSelector
    {
        public static Expression<Func<SalesRepList, Branch>> GetBranch()
        {
            return d => new Branch
            {
                Id = d.Code,
                Code = d.PCode,
                Name = d.Name,
                DealerCode = d.DealerCode,
                Address = d.Address,
                Suburb = d.Suburb,
                Email = d.Email,
                Phone = d.HPhone,
                Mobile = d.Mobile,
                DateFormat = d.DtFmt,
                TimeDifference = d.TmDif,
                IsTouchScreenMode = d.TouchScreenModeInd,
                IsSaleWithExtendedOption = d.SaleScrExtendInd,
                IsSpeedButtonImageEnabled = d.IsSpeedButtonImageEnabled,
                TillCount = d.TillCount,
                TillPrefix = d.TillPrefix
            };
        }

        /// <summary>
        /// Same projection as GetBranch, except that Email, Phone and Mobile are not filled on the
        /// result.
        /// </summary>
        public static Expression<Func<SalesRepList, Branch>> GetAllSalesRepallocation()
        {
            return d => new Branch
            {
                Id = d.Code,
                Code = d.PCode,
                Name = d.Name,
                DealerCode = d.DealerCode,
                Address = d.Address,
                Suburb = d.Suburb,
                DateFormat = d.DtFmt,
                TimeDifference = d.TmDif,
                IsTouchScreenMode = d.TouchScreenModeInd,
                IsSaleWithExtendedOption = d.SaleScrExtendInd,
                IsSpeedButtonImageEnabled = d.IsSpeedButtonImageEnabled,
                TillCount = d.TillCount,
                TillPrefix = d.TillPrefix
            };
        }

        public static Expression<Func<SalesRepList, UserDetails>> GetUserDetails()
        {
            // Name goes into FirstName and HPhone into Phone; no other UserDetails member is set
            // here.
            return u => new UserDetails
            {
                Address = u.Address,
                Email = u.Email,
                FirstName = u.Name,
                Mobile = u.Mobile,
                Phone = u.HPhone,
                Suburb = u.Suburb
            };
        }

        /// <summary>
        /// GetBranchName returns the NAME column and GetBranchCode the PCode column, the same
        /// values GetBranch puts in Name and Code.
        /// </summary>
        public static Expression<Func<SalesRepList, string>> GetBranchName()
        {
            return d => d.Name;
        }

        public static Expression<Func<SalesRepList, string>> GetBranchCode()
        {
            return d => d.PCode;
        }
    }
}
