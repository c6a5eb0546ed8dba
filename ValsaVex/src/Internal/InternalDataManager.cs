/*
 * Data access over the web-user, financial-key and online-payment tables, built on DataManager's
 * Context. Each update loads one web-user row by login code, changes fields and calls
 * SubmitChanges on the same context instance, so the change is tracked and saved. Reads filter
 * either by a given login code or, in GetFromClientWebUsers, by the client connection name used as
 * a login code.
 */
namespace ValsaVex.Internal
{
    using ValsaVex.Db;
    using ValsaVex.Internal.Accounts.Data;
    using ValsaVex.Internal.Online;
    using ValsaVex.Security;
    using ValsaVex.Security.Data;
    using ValsaVex.Ui;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Linq.Expressions;
    
    internal class InternalDataManager : DataManager
    {
        /// <summary>
        /// Non-blank codes are trimmed and lower-cased before matching; null or whitespace input
        /// reaches the predicate unchanged.
        /// </summary>
        public int CountWebUsersByLogincode(string logincode)
        {
            if (!string.IsNullOrWhiteSpace(logincode))
            {
                logincode = logincode.Trim().ToLower();
            }

            return Context.WebUsers.Where(WebUsersPredicate.LoginCodeIs(logincode)).Count();
        }

        public FinancialRefKeys GetFinancialRefKey()
        {
            return Context.FinancialRefKeys.SingleOrDefault();
        }

        /// <summary>
        /// Projects a value from the row whose login code is the current client connection name. It
        /// yields default(TEntity) when no row matches and throws if several do.
        /// </summary>
        public TEntity GetFromClientWebUsers<TEntity>(Expression<Func<WebUsers, TEntity>> selectPredicate)
        {
            string connectionName = DbFactory.Instance.ClientConnectionName;
            return Context.WebUsers
                .Where(WebUsersPredicate.LoginCodeIs(connectionName))
                .Select(selectPredicate)
                .SingleOrDefault(); 
        }

        /// <summary>
        /// Writes the count into LC, saves immediately and returns the tracked row.
        /// </summary>
        public WebUsers UpdateLicense(string loginCode, int licenseNumber)
        {
            var ctx = Context;
            var data = ctx.WebUsers.Where(d => d.LoginCode == loginCode).SingleOrDefault();
            data.LC = licenseNumber;
            ctx.SubmitChanges();
            return data;            
        }

        public WebUsers UpAditionalLicense(string logincode, int additionallicensenumber)
        {
            var ctx = Context;
            var data = ctx.WebUsers.Where(i => i.LoginCode == logincode).SingleOrDefault();
            data.AdditionalLicenseUsed = additionallicensenumber;
            ctx.SubmitChanges();
            return data; 
        }

        /// <summary>
        /// Null input is ignored. After the insert, the entry is returned only if SubmitChanges
        /// left it with a positive Id; otherwise the method returns null.
        /// </summary>
        public OnlinePayment AddOnlinePayment(OnlinePayment onlinepaymententry)
        {
            var ctx = Context;
            if (onlinepaymententry != null)
            {
                ctx.OnlinePayment.InsertOnSubmit(onlinepaymententry);
                ctx.SubmitChanges();
                if (onlinepaymententry.Id > 0)
                {
                    return onlinepaymententry;
                }

            }
            return null;
        }

        /// <summary>
        /// Newest payment first.
        /// </summary>
        public IList<OnlinePayment> getOnlinePaymentList(string logincode)
        {
            return Context.OnlinePayment.Where(i => i.LoginCode == logincode).OrderByDescending(i => i.PaymentDate).ToList();
        }

        /// <summary>
        /// Advances the due date by one month. On a trial account's first payment it is set from
        /// DateJoined, so joining on 31 Jan gives 28 or 29 Feb because AddMonths clamps. Otherwise
        /// it moves forward from the existing due date (15 Mar becomes 15 Apr), not from today. A
        /// non-trial row with no due date is saved unchanged.
        /// </summary>
        public WebUsers UpdateNextPaymentDueDate(string logincode)
        {
            var ctx = Context;
            var webuser = ctx.WebUsers.SingleOrDefault(wu => wu.LoginCode == logincode);

            // It means, this is the first payment.
            if (webuser.IsTrial)
            {
                webuser.IsTrial = false;
                webuser.NextPayDate = webuser.DateJoined.AddMonths(1);
            }
            else if (webuser.NextPayDate.HasValue)
            {
                webuser.IsTrial = false;
                DateTime upgradedNextPayDate = webuser.NextPayDate.Value.AddMonths(1);
                webuser.NextPayDate = upgradedNextPayDate;
            }

            ctx.SubmitChanges();
            return webuser;
        }
    }
}
