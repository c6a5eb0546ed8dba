/*
 * Maps RptGenSavedSql_Dtl rows, each pairing an id with SQL text. ReportDataManager filters on Id
 * and reads RptGenWebSavedSql to get a report's saved queries.
 */
using System.Data.Linq.Mapping;
namespace ValsaVex.Reports.Data
{
    [Table(Name="RptGenSavedSql_Dtl")]
	public class ReportGeneratorDetails
	{
		private int id;
		private string rptgenwebsavedsql;
		[Column(Name="id")]
        public int Id
		{
			get{return this.id;}
			set{this.id = value;}
		}
		[Column(Name="RptGenWebSavedSql")]
		public string RptGenWebSavedSql
		{
			get{return this.rptgenwebsavedsql;}
			set{this.rptgenwebsavedsql = value;}
		}
	}
}
