/*
 * Answers account and licensing questions for a company and its users, and passes the resulting
 * counts and payment records to InternalDataManager for storage. Each AccountManager creates one
 * InternalDataManager and uses it for most calls, while license usage comes from a separate
 * SecurityDataManager. Verify runs two checks in a fixed order: first license exhaustion, then
 * outstanding payment. As a cookie observer, the Notify overloads recount logins through
 * UserManager and write the number onto the web-user row whose login code equals the cookie's
 * PsCode.
 */
namespace ValsaVex.Internal
{
    using ValsaVex.Db;
    using ValsaVex.Internal.Online;
    using ValsaVex.Security;
    using ValsaVex.Security.Data;
    using System;
    using System.Collections.Generic;

    public class AccountManager : ValsaVex.Security.IUsrCookiesObserver
    {
        public const int LatePaymentTolerance = 45; // Transactions 45 days beyond due date

        private InternalDataManager dataManager;

        public AccountManager()
        {
            dataManager = new InternalDataManager();
        }

        /// <summary>
        /// Stores the total login count from UserManager as the license figure on the row matching
        /// PsCode.
        /// </summary>
        public void Notify(UsrCookies data)
        {
            var usermgr = new UserManager();
            int totalLogin = usermgr.CountTotalLogin();
            dataManager.UpdateLicense(data.PsCode, totalLogin);
        }

        /// <summary>
        /// Stores the group's additional-license count from UserManager, not the login total, into
        /// AdditionalLicenseUsed.
        /// </summary>
        public void Notify(UsrCookies data, string groupname)
        {
            var usermgr = new UserManager();
            int totalLogin = usermgr.CountTotalLogin();
            var totalAditionalLogin = usermgr.CountTotalAditionalLicenseCount(groupname);
            dataManager.UpAditionalLicense(data.PsCode, totalAditionalLogin);
        }

        /// <summary>
        /// The company code is looked up as a web-user login code.
        /// </summary>
        public WebUsers UpdateNextPaymentDueDateAndTrialFlag(Company companydata)
        {
            return this.dataManager.UpdateNextPaymentDueDate(companydata.Code);
        }

        public string GetCountryName()
        {
            using (DataManager.CreateNoLockTransaction())
            {
                return this.dataManager.GetFromClientWebUsers(WebUsersSelector.GetCountryName());
            }
        }

        /// <summary>
        /// Counts whole days from PaymentDate to local midnight today through TimeSpan.Days, which
        /// truncates toward zero. A date 3 days 12 hours earlier gives 3, tomorrow gives -1, and a
        /// missing date gives 0.
        /// </summary>
        public int GetDaysOfOutstandingPayment(ValsaVex.Security.Company company)
        {
            if (company == null) throw new ArgumentNullException("company");
            if (!company.PaymentDate.HasValue) return 0;

            var dtoday = DateTime.Today;
            var diff = dtoday - company.PaymentDate.Value;

            return diff.Days;
        }

        public int GetNoOfLicensesUsed(string companyCode)
        {
            if (string.IsNullOrEmpty(companyCode)) throw new ArgumentNullException("companyCode");

            var secDataManager = new SecurityDataManager();
            return secDataManager.GetNoOfLicensesUsed(companyCode);
        }

        public string GetCurrentPlanTemplateName()
        {
            return dataManager.GetFromClientWebUsers(WebUsersSelector.GetPlanTemplateName());
        }

        /// <summary>
        /// Returns an empty string when no key row exists; SingleOrDefault throws if the table
        /// holds more than one row.
        /// </summary>
        public string GetXeroCustomerKey()
        {
            var finRefKeys = dataManager.GetFinancialRefKey();
            if (finRefKeys == null) return string.Empty;
            return finRefKeys.CustomerKey;
        }

        /// <summary>
        /// A payment counts as outstanding only from one whole day past its date, so today, a later
        /// date or no date returns false.
        /// </summary>
        public bool IsPaymentOutstanding(ValsaVex.Security.Company company)
        {
            if (company == null) throw new ArgumentNullException("company");
            
            if (GetDaysOfOutstandingPayment(company) > 0) return true;
            return false;
        }

        public bool IsValidLogincode(string logincode)
        {
            logincode.ThrowIfNullOrEmpty<ArgumentException>("logincode is null or empty");
            return dataManager.CountWebUsersByLogincode(logincode) > 0;
        }

        public void ShareClientContext(CpContext clientContext)
        {
            dataManager.ClientContext = clientContext;
        }

        /// <summary>
        /// The license check applies only to users who are not logged in, and it runs first. A
        /// logged-out user at the limit therefore gets LicensesRunOut even when payment is also
        /// overdue.
        /// </summary>
        public UserStatus Verify(User user)
        {
            if (user == null) throw new ArgumentNullException("user");

            // VERIFICATION: member has already run out of licenses
            if (IsRunOutOfLicenses(user.Company) && !user.IsLoggedIn)
            {
                return UserStatus.LicensesRunOut;
            }            

            // VERIFICATION: is there outstanding payment?
            if (IsPaymentOutstanding(user.Company))
            {
                return UserStatus.OutstandingPayment;
            }

            return UserStatus.None;
        }

        /// <summary>
        /// Zero licenses means no limit. Otherwise the company is out when remaining licenses are
        /// zero or fewer: 5 licenses with 5 used gives 0 and returns true, while 4 used gives 1 and
        /// returns false.
        /// </summary>
        protected bool IsRunOutOfLicenses(Company company)
        {
            if (company == null) throw new ArgumentNullException("company");
            if (company.NoOfLicenses == 0) return false;

            int noOfLicensesUsed = GetNoOfLicensesUsed(company.Code);

            if (company.NoOfLicenses - noOfLicensesUsed > 0) return false;

            return true;
        }

        public OnlinePayment AddOnlinePaymentEntry(OnlinePayment onlinepaymententry)
        {
            return dataManager.AddOnlinePayment(onlinepaymententry);
        }

        public IList<OnlinePayment> OnlinePaymentsByLoginCode(string logincode)
        {
            return dataManager.getOnlinePaymentList(logincode);
        }


    }
}
