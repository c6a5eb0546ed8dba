/*
 * Writes error records into the ErrorLog table through the LINQ to SQL context inherited from
 * DataManager. In one path, the four-argument constructor fills the properties and the
 * parameterless AddError turns them into a row stamped with the current local time and fixed
 * markers. In the other, the ten-argument AddError takes every column directly and returns the
 * saved row. Each call inserts one row and submits it at once.
 */
using System;
using ValsaVex.Db;
namespace ValsaVex.LogError
{
    /// <summary>
    /// Error log data manager
    /// </summary>
    public class ErrorLogDataManager : DataManager
    {
        /// <summary>
        ///  User Account
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// User Company Account
        /// </summary>
        public string DatabaseName { get; set; }
        /// <summary>
        /// Error Message
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Method Name
        /// </summary>
        public string MethodName { get; set; }

        private ValsaVexManager ValsavexDatamanager { get; set; }

        /// <summary>
        /// ErrorLogDataManager Constructor
        /// </summary>
        public ErrorLogDataManager(string username, string databasename, string errordetails,string methodname)
        {
            this.UserName = username;
            this.DatabaseName = databasename;
            this.ErrorMessage = errordetails;
            this.MethodName = methodname;
        }

        /// <summary>
        /// ErrorLogDataManager
        /// </summary>
        public ErrorLogDataManager()
        {
            // Only the parameterless constructor points the DbFactory instance at the PSUsers
            // connection; the four-argument constructor leaves the default connection name as it
            // was.
            DbFactory.Instance.DefaultConnectionName = "PSUsers";
        }

        public void AddError()
            {
                // Builds the row from the constructor-set properties: DatabaseName goes to
                // CompanyName, MethodName to Template, RandomNumber gets the fixed tag "iOS-Api",
                // and the browser, address, referer and query columns get empty strings.
                Data.ErrorLog errorlog = new Data.ErrorLog
                {
                    ID = 0,
                    RepoprtDate = DateTime.Now,
                    CompanyName = this.DatabaseName,
                    UserName = this.UserName,
                    DiagnosticInfo = this.ErrorMessage,
                    Template = this.MethodName,
                    RandomNumber = "iOS-Api",
                    BrowserDetails = "",
                    RemoteAddress = "",
                    HttpReferer = "",
                    QueryStringDetails = "",
                    Resolved = false
                };
                CpContext context = this.Context;
                context.ErrorLog.InsertOnSubmit(errorlog);
                // SubmitChanges runs the INSERT immediately; a database failure surfaces here as
                // an exception, since nothing is caught.
                context.SubmitChanges();
            }
        /// <summary>
        /// Add Exception to Error Log 
        /// </summary>
        public Data.ErrorLog AddError(string compname,
            string username,
            string diagnostic,
            string browser,
            string remoteadd,
            string httpref,
            string template,
            string querystring,
            bool resolve,
            string randomtext)
        {
            // ID 0 is only a placeholder; the database assigns the key during SubmitChanges.
            Data.ErrorLog errorlog = new Data.ErrorLog
                                     {
                                         ID = 0,
                                         RepoprtDate = DateTime.Now,
                                         CompanyName = compname,
                                         UserName = username,
                                         DiagnosticInfo = diagnostic,
                                         BrowserDetails = browser,
                                         RemoteAddress = remoteadd,
                                         HttpReferer = httpref,
                                         Template = template,
                                         QueryStringDetails = querystring,
                                         Resolved = false,
                                         RandomNumber =randomtext
                                     };


            CpContext context = this.Context;
            context.ErrorLog.InsertOnSubmit(errorlog);
            context.SubmitChanges();

            // The returned object carries the generated ID, because LINQ to SQL writes it back
            // into IsDbGenerated members after the insert.
            return errorlog;
        }
    }
}
