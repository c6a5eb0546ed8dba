/*
 * Reads a report's saved SQL and runs SQL text against the client database, both through a
 * CpContext made by DbFactory.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Reports.Data;
namespace ValsaVex.Reports
{
    internal class ReportDataManager : DataManager
    {
        //saved sql queries of the report
        public List<string> ContainSQLQueryByReportID(int reportid)
        {
            using (var dataContext = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                // ToList runs the query while the context is still open, because a deferred query
                // would fail once the using block disposes the context. When no row matches, the
                // list comes back empty.
                return dataContext.ReportGeneratorDetails
                    .Where(detail => detail.Id == reportid)
                    .Select(detail => detail.RptGenWebSavedSql)
                    .ToList();
            }
        }

        //runs the report query and returns its result
        public DataSet ExecuteReportQuery(string reportsql)
        {
            DataSet result = new DataSet();
            using (var dataContext = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                using (SqlConnection connection = new SqlConnection(dataContext.Connection.ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand(reportsql, connection))
                    {
                        // Fill opens and closes the connection itself. Each result set the SQL
                        // returns becomes one table in the DataSet, which stays usable after the
                        // connection is disposed.
                        new SqlDataAdapter(command).Fill(result);
                    }
                }
                return result;
            }
        }
    }
}
