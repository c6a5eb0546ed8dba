/*
 * Maps one row of the ErrorLog table for LINQ to SQL. The Table attribute binds the class, and
 * each Column attribute binds a property to a column whose name can differ from the property:
 * Company to CompanyName, Browser to BrowserDetails, QueryString to QueryStringDetails and
 * ReportDate to RepoprtDate. The data managers build an instance, fill it and hand it to
 * InsertOnSubmit; the class itself runs no logic.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.LogError.Data
{
    [Table(Name = "ErrorLog")]
    public class ErrorLog
    {
        #region *** 成員  ***
        /// <summary>
        /// Backing fields for the mapped properties, which read and write them with no checks, so
        /// null strings pass through to the columns as given.
        /// </summary>
        private int id;
        private System.DateTime reportdate;
        private string companyname;
        private string username;
        private string diagnosticinfo;
        private string browser;
        private string remoteaddress;
        private string httpreferer;
        private string template;
        private string querystring;
        private bool resolved;
        private string randomnumber;

        #endregion

        #region *** Fields ***

        /// <summary>
        /// ID is the primary key and is filled by the database, so LINQ to SQL leaves it out of the
        /// INSERT and writes the generated value back after SubmitChanges; UpdateCheck.Never keeps
        /// it out of the concurrency check on updates.
        /// </summary>
        [Column(Name = "ID", IsDbGenerated = true, UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL", IsPrimaryKey = true)]
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        [Column(Name = "ReportDate")]
        public System.DateTime RepoprtDate
        {
            get { return this.reportdate; }
            set { this.reportdate = value; }
        }

        [Column(Name = "Company")]
        public string CompanyName
        {
            get { return this.companyname; }
            set { this.companyname = value; }
        }

        [Column(Name = "UserName")]
        public string UserName
        {
            get { return this.username; }
            set { this.username = value; }
        }

        [Column(Name = "DiagnosticInfo")]
        public string DiagnosticInfo
        {
            get { return this.diagnosticinfo; }
            set { this.diagnosticinfo = value; }
        }

        [Column(Name = "Browser")]
        public string BrowserDetails
        {
            get { return this.browser; }
            set { this.browser = value; }
        }

        [Column(Name = "RemoteAddress")]
        public string RemoteAddress
        {
            get { return this.remoteaddress; }
            set { this.remoteaddress = value; }
        }

        [Column(Name = "HTTPReferer")]
        public string HttpReferer
        {
            get { return this.httpreferer; }
            set { this.httpreferer = value; }
        }

        [Column(Name = "Template")]
        public string Template
        {
            get { return this.template; }
            set { this.template = value; }
        }

        [Column(Name = "QueryString")]
        public string QueryStringDetails
        {
            get { return this.querystring; }
            set { this.querystring = value; }
        }

        /// <summary>
        /// Stored in the Resolved column; both insert paths in ErrorLogDataManager set it to false.
        /// </summary>
        [Column(Name = "Resolved")]
        public bool Resolved
        {
            get { return this.resolved; }
            set { this.resolved = value; }
        }

        [Column(Name = "RandomNumber")]
        public string RandomNumber
        {
            get { return this.randomnumber; }
            set { this.randomnumber = value; }
        }
        #endregion

    }
}
