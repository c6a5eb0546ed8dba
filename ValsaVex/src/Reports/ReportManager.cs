/*
 * Public entry point for reports. It forwards each call unchanged to one internal
 * ReportDataManager that it creates, so callers outside the assembly never touch that class, and
 * results and exceptions pass straight through.
 */
using ValsaVex.Reports.Data;
using System.Collections.Generic;
namespace ValsaVex.Reports
{
    public  class ReportManager
    {
        
        private ReportDataManager datamanager;
        public ReportManager()
        {
            datamanager = new ReportDataManager();
        }
        //gets the saved sql query of the report from the database
        public List<string> GetReportSavedSql(int reportid)
        {
            return datamanager.ContainSQLQueryByReportID(reportid);
        }
        //executes the saved query of the report
        public System.Data.DataSet ExecuteSavedSql(string reportsql)
        {
            return datamanager.ExecuteReportQuery(reportsql);
        }
    }
}
