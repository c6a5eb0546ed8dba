/*
 * Maps one row of tblWebApiUsage for LINQ to SQL. Each lower-case public field holds the value,
 * and the matching property carries the Column attribute that links it to a table column.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.ApiMonitor.Data
{
    [Table(Name = "tblWebApiUsage")]
    public class WebApiUsage
    {
        public int id;
        public string companycode;
        public string companyname;
        public string requestquery;
        public int dsrecordcount;
        public long accessdatabytes;

        /// <summary>
        /// UpdateCheck.Never keeps this column out of the optimistic concurrency comparison that
        /// LINQ to SQL builds for updates and deletes.
        /// </summary>
        [Column(Name = "AccessDataBytes", UpdateCheck = UpdateCheck.Never)]
        public long AccessDataBytes
        {
            get { return accessdatabytes; }
            set { accessdatabytes = value; }
        }

        [Column(Name = "RequestRecordCount", UpdateCheck = UpdateCheck.Never)]
        public int RecordCount
        {
            get { return dsrecordcount; }
            set { dsrecordcount = value; }
        }

        [Column(Name = "RequestQuery", UpdateCheck = UpdateCheck.Never)]
        public string RequestQuery
        {
            get { return requestquery; }
            set { requestquery = value; }
        }

        /// <summary>
        /// The database assigns ID on insert, so a value set beforehand, such as 0, is replaced by
        /// the generated key once SubmitChanges runs.
        /// </summary>
        [Column(Name = "ID", IsPrimaryKey = true, IsDbGenerated = true, DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// This column and CompanyName keep the default update check, so they do take part in
        /// concurrency comparisons.
        /// </summary>
        [Column(Name = "CompanyLogincode")]
        public string CompanyCode
        {
            get { return companycode; }
            set { companycode = value; }
        }

        [Column(Name = "CompanyName")]
        public string CompanyName
        {
            get { return companyname; }
            set { companyname = value; }
        }
    }
}
