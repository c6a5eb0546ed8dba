using System.Linq;
using ValsaVex.ApiMonitor.Data;
using ValsaVex.Security.Data;
using System.Data.Linq;
namespace ValsaVex.ApiMonitor
{
    public class WebApiUsageDataManager : DataManager
    {
        /// <summary>
        /// Inserts one log row and submits at once. The 0 ID is replaced by the database key after
        /// SubmitChanges.
        /// </summary>
        public WebApiUsage AddUsage(string companycode, string companyname, string requestquery, int recordcount, long accdlength)
        {
            var datum = new WebApiUsage()
            { ID = 0, CompanyCode = companycode, CompanyName = companyname, RequestQuery = requestquery, RecordCount = recordcount, AccessDataBytes = accdlength };
            var usagecontext = Context;
            usagecontext.ApiUsageLog.InsertOnSubmit(datum);
            usagecontext.SubmitChanges();
            return datum;
        }
        public void UpdateApiAccessCount(string loginCode, int accesscount)
        {
            var _cxt = Context;
            // Expects exactly one user per login code: two matches throw here, and none leaves
            // null so the next line throws.
            var usercompany = _cxt.WebUsers.Where(d => d.LoginCode == loginCode).SingleOrDefault();
            // Adds one to the stored count in the database, for example 41 to 42, so concurrent
            // requests and a stale caller count lose no increment.
            _cxt.ExecuteCommand("UPDATE WebUsers SET ApiAccessCount = ApiAccessCount + 1 WHERE ID = {0}", usercompany.Id);
        }
    }
}
