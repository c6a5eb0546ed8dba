/*
 * Records web API usage per company through one WebApiUsageDataManager made in the constructor.
 * Callers pass either a WebUsers record or plain strings, and there is a separate call that counts
 * accesses.
 */
using System.Transactions;
using ValsaVex.ApiMonitor.Data;
using ValsaVex.Security.Data;

namespace ValsaVex.ApiMonitor
{
    public class WebApiUsageManager
    {
        private WebApiUsageDataManager webapidatamanager;

        public WebApiUsageManager()
        {
            webapidatamanager = new WebApiUsageDataManager();
        }

        public void AddToUsageMonitor(WebUsers compdetails, string requestquery, int recordcount, long accdatalength)
        {
            // The insert runs in an ambient TransactionScope, and Complete marks the scope to
            // commit. Leaving the block before Complete, for example on an exception, means the
            // scope does not commit.
            using (var txn = new TransactionScope())
            {
                webapidatamanager.AddUsage(compdetails.LoginCode, compdetails.CompanyName, requestquery, recordcount, accdatalength);
                txn.Complete();
            }
        }

        public void RecordApiAcessCount(WebUsers companydetails)
        {
            // Adds one to the stored count; the count held by the caller's WebUsers object is not used.
            webapidatamanager.UpdateApiAccessCount(companydetails.LoginCode, companydetails.ApiAccessCount);
        }

        /// <summary>
        /// This overload inserts without opening a TransactionScope of its own.
        /// </summary>
        public void AddToUsageMonitor(string logincode, string companyname, string requestquery, int recordcount, long accessedlength)
        {
            webapidatamanager.AddUsage(logincode, companyname, requestquery, recordcount, accessedlength);
        }
    }
}
