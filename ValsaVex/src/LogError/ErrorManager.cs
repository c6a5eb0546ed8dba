using ValsaVex.Db;

namespace ValsaVex.LogError
{
    using System.Transactions;

    /// <summary>
    /// error log manager
    /// </summary>
    public class ErrorManager
    {
        private ErrorLogDataManager errordatamanager;

        /// <summary>
        /// initialize new instance of ErrorManager class
        /// </summary>
        public ErrorManager()
        {
            // Uses the parameterless constructor, which points the default connection at "PSUsers"
            // before any insert.
            this.errordatamanager = new ErrorLogDataManager();
        }

        /// <summary>
        /// assemble error to error log and insert to database
        /// </summary>
        /// <returns>true : succeed, false : failure</returns>
        public bool AddToErrorLog(string compname,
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
            // The insert joins an ambient transaction that commits only if Complete runs. If
            // AddError throws, disposing the scope rolls the transaction back and the exception
            // propagates.
            using (TransactionScope ts = new TransactionScope())
            {
                this.errordatamanager.AddError(compname, username, diagnostic, browser, remoteadd, httpref, template, querystring, resolve, randomtext);
                ts.Complete();

                return true;
            }
        }        
    }
}
