/*
 * Reads active general-ledger accounts from the current MYOB company file, using the
 * configuration, key service, file and credentials held by ServiceHelper. GetAllAccounts gives
 * each account a 'DisplayID Name' description for display.
 */
using System.Collections.Generic;
using System.Linq;

using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2;
using MYOB.AccountRight.SDK.Contracts.Version2.GeneralLedger;
using MYOB.AccountRight.SDK.Services.GeneralLedger;


namespace ValsaVex.External.MYOBApi.Helpers
{
    public static class AccountsHelper
    {
        public static List<Account> GetAllAccounts()
        {
            List<Account> Accounts = new List<Account>();
            var accountService = new AccountService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
            var accountMatchFilter = "$filter = IsActive eq true & $orderby=DisplayID";
            Accounts = accountService.GetRange(ServiceHelper.CurrentCompanyFile, accountMatchFilter, ServiceHelper.CurrentCompanyFileCredentials).Items.ToList();
            // Description is overwritten locally only; an account with DisplayID 1-1100 and Name
            // Cash becomes '1-1100 Cash'.
            Accounts.ForEach(a => { a.Description = string.Format("{0} {1}", a.DisplayID, a.Name); });
            return Accounts;
        }

        public static Account GetAccountByDisplayID(string displayID)
        { 
            Account Acct = new Account();
            var accountService = new AccountService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
            // Single quotes are doubled so a value like 12'3 stays one OData string literal, and
            // null is searched as an empty string. Returns the first match or null.
            var accountMatchFilter = string.Format("$filter = IsActive eq true and DisplayID eq '{0}'", (displayID ?? string.Empty).Replace("'", "''"));

            return accountService.GetRange(ServiceHelper.CurrentCompanyFile, accountMatchFilter, ServiceHelper.CurrentCompanyFileCredentials).Items.ToList().FirstOrDefault();
        }
    }
}
