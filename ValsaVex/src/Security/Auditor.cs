/*
 * Creates login cookie records and writes audit-trail rows, all through one SecurityDataManager.
 * GetAuthId logs the user in and, inside one transaction, replaces that company and user's stored
 * UsrCookies rows with a new one. It then hands the new cookie to every registered
 * IUsrCookiesObserver. DeleteCookie removes the rows and notifies the same observers. The Log
 * overloads build LogFile rows from a User, a username or enum values, while AddActionList inserts
 * a batch. The observer list and the user passed to the constructor are shared by every call on
 * one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ValsaVex.Db;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security.Data;
using ValsaVex.Tool.Helper;
using ValsaVex.Tool.GlobalEnumeration;

namespace ValsaVex.Security
{
    /// <summary>
    ///  Keeps track of system activities.
    /// </summary>
    public class Auditor
    {
        /// <summary>
        /// Created in the parameterless constructor and used for every cookie and log write, so
        /// Context and ClientContext changes affect all later calls.
        /// </summary>
        private SecurityDataManager dataManager;
        /// <summary>
        /// Every cookie created or deleted by this instance is pushed to each entry, in list order.
        /// </summary>
        List<IUsrCookiesObserver> observers;
        /// <summary>
        /// Fallback identity for Log when no User is passed; null when the parameterless
        /// constructor is used.
        /// </summary>
        User user;

        #region public properties
        /// <summary>
        /// Pass-through to the data manager, so setting it here changes the context used by every
        /// later insert and delete.
        /// </summary>
        public CpContext Context 
        { 
            get { return dataManager.Context; }
            set { dataManager.Context = value; }
        }

        public CpContext ClientContext
        {
            get { return dataManager.ClientContext; }
            set { dataManager.ClientContext = value; }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Returns an instance of Auditor
        /// </summary>
        public Auditor()
        {   
            // The data manager must exist before any property or method is used, because the
            // context properties read it directly.
            dataManager = new SecurityDataManager();
            // Starts with an AccountManager, so that observer is notified of every cookie change
            // unless RemoveObserver takes it out.
            this.observers = new List<IUsrCookiesObserver> { new Internal.AccountManager() };
        }

        /// <summary>
        /// Returns an instance of Auditor
        /// </summary>
        /// <param name="user"></param>
        public Auditor(User user) 
            : this()
        {
            // The chained parameterless constructor has already built the data manager and
            // observer list before the user is stored.
            this.user = user;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Adds an instance of IUsrCookiesObserver to the list of observers
        /// </summary>
        /// <param name="observer"></param>
        public void AddObserver(IUsrCookiesObserver observer)
        {
            // Duplicates are allowed, and an observer added twice is notified twice per cookie.
            this.observers.Add(observer);
        }

        /// <summary>
        /// Gets an auth string for the specified user
        /// together with an ip address, the auth string
        /// can be used in subsequent requests without 
        /// logging in again.
        /// </summary>
        /// <param name="who"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        public Guid GetAuthId(User who, string ip)
        {
            // Both arguments are checked before Login so that no login state is changed for bad
            // input.
            if (who == null) { throw new ArgumentNullException("who"); }
            if (string.IsNullOrEmpty(ip)) { throw new ArgumentNullException("ip"); }

            try
            {
                // A failed login throws inside the try, so the catch below still calls Logout and
                // wraps the error.
                if (!dataManager.Login(who.Username))
                {
                   throw new CpException("User login failed");
                }

                UsrCookies cookie = null;
                Guid ret;
                // The delete and the insert commit together. If Insert throws, Complete is never
                // reached, the scope rolls back and the old cookie rows remain.
                using (var ts = new TransactionScope())
                {
                    // Removes every earlier cookie for this company and username, so each user
                    // keeps at most the one row inserted below.
                    dataManager.DeleteCookies(who.Company.Code, who.Username);

                    cookie = new UsrCookies();
                    cookie.PsUser = who.Username;
                    cookie.PsGroup = who.GroupName;
                    cookie.PsCode = who.Company.Code;
                    cookie.PsBranchId = who.Branch.Code;
                    cookie.PsBranchName = who.Branch.Name;
                    cookie.IndustryCode = who.Company.IndustryCode;
                    cookie.PsDtFmt = who.Branch.DateFormat;
                    // Stored as text; AuthToken.Load parses it back with int.TryParse into
                    // TimeDiffInMins.
                    cookie.PsTmDif = who.Branch.TimeDifference.ToString();
                    // Shifts the server clock by the branch offset in minutes; for example,
                    // TimeDifference 120 stamps a log time two hours ahead of DateTime.Now.
                    cookie.PsLogTime = DateTime.Now.Add(new TimeSpan(0, who.Branch.TimeDifference, 0));
                    cookie.PsSaleTaxInd = who.Company.SalesTaxFlag ? "1" : "0";
                    cookie.IpAddress = ip;
                    cookie.IsBypassLoggedIn = false;
                    // The GUID returned by the insert is the value callers later pass as the token
                    // to AuthToken or Authentication.Authenticate.
                    ret = dataManager.Insert(cookie).UsrCookieGuid;
                    ts.Complete();
                }

                if (cookie != null)
                {
                    // Observers run only after the transaction has committed, so they never see a
                    // cookie that was rolled back. An observer that throws lands in the catch
                    // below.
                    foreach (var observer in observers)
                        observer.Notify(cookie);
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Any failure, from login, database or observer, undoes the login before the
                // wrapped CpException propagates.
                dataManager.Logout(who.Username);
                throw new CpException("failed to create auth cookie", ex);
            }
        }

        /// <summary>
        /// Gets an auth string for the specified user
        /// together with an ip address, the auth string
        /// can be used in subsequent requests without 
        /// logging in again.
        /// </summary>
        /// <param name="who"></param>
        /// <param name="ip"></param>
        /// <returns></returns>
        public Guid GetAuthId(User who, string ip, string licensegroup)
        {
            // Same flow as the two-argument overload, with the license group name also stored on
            // the cookie and passed to observers.
            if (who == null) { throw new ArgumentNullException("who"); }
            if (string.IsNullOrEmpty(ip)) { throw new ArgumentNullException("ip"); }

            try
            {
                if (!dataManager.Login(who.Username))
                {
                    throw new CpException("User login failed");
                }

                UsrCookies cookie = null;
                Guid ret;
                using (var ts = new TransactionScope())
                {
                    dataManager.DeleteCookies(who.Company.Code, who.Username);

                    cookie = new UsrCookies();
                    cookie.PsUser = who.Username;
                    cookie.PsGroup = who.GroupName;
                    cookie.PsCode = who.Company.Code;
                    cookie.PsBranchId = who.Branch.Code;
                    cookie.PsBranchName = who.Branch.Name;
                    cookie.IndustryCode = who.Company.IndustryCode;
                    cookie.PsDtFmt = who.Branch.DateFormat;
                    cookie.PsTmDif = who.Branch.TimeDifference.ToString();
                    cookie.PsLogTime = DateTime.Now.Add(new TimeSpan(0, who.Branch.TimeDifference, 0));
                    cookie.PsSaleTaxInd = who.Company.SalesTaxFlag ? "1" : "0";
                    cookie.IpAddress = ip;
                    cookie.IsBypassLoggedIn = false;
                    cookie.LicenseGroupName = licensegroup;
                    ret = dataManager.Insert(cookie).UsrCookieGuid;
                    ts.Complete();
                }

                if (cookie != null)
                {
                    foreach (var observer in observers)
                    {
                        observer.Notify(cookie);
                        // Each observer gets the plain notification first, then a second call
                        // carrying the license group when the name is not blank; a null or
                        // whitespace group produces only the first call.
                        if (!string.IsNullOrWhiteSpace(licensegroup))
                        {
                            observer.Notify(cookie, licensegroup);
                        }
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                dataManager.Logout(who.Username);
                throw new CpException("failed to create auth cookie", ex);
            }
        }

        /// <summary>
        /// Deletes authentication cookie
        /// </summary>
        /// <param name="username"></param>
        public void DeleteCookie(string username, User who)
        {
            // No transaction or Logout here: rows are deleted directly and observers are told
            // afterwards.
            if (string.IsNullOrEmpty(username)) { throw new ArgumentNullException("username"); }
            if (who == null) { throw new ArgumentNullException("who"); }

            // Rows are matched by the company code of who and the username argument.
            dataManager.DeleteCookies(who.Company.Code, username);
            // Observers receive a cookie carrying only the company code and who.Username; every
            // other field is left at its default.
            var cookie = new UsrCookies();
            cookie.PsCode = who.Company.Code;
            cookie.PsUser = who.Username;
            foreach (var observer in observers)
                observer.Notify(cookie);
        }

        /// <summary>
        /// Keeps an audit trail of user actions.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="screen"></param>
        /// <param name="details"></param>
        /// <param name="reason"></param>
        /// <param name="who"></param>
        public void Log(string action, string screen, string details, string reason, User who = null)
        {
            // An explicit user wins over the one given to the constructor. When both are null,
            // nothing is written and no error is raised.
            who = who == null ? this.user : who;

            if (who != null)
            {
                var log = new LogFile();
                // action and screen are uppercased, so a null value for either throws here.
                log.Action = action.ToUpper();
                log.Screen = screen.ToUpper();
                log.Details = details;
                log.Reason = reason;
                // The entry time uses the user's own minute offset from server time, the same kind
                // of shift GetAuthId applies to cookie log times.
                log.EntryDate = DateTime.Now.AddMinutes(who.TimeDifferenceInMinutes);

                if (!string.IsNullOrEmpty(who.Username))
                {
                    // Usernames are stored lowercased so log rows for the same user match
                    // regardless of input case.
                    log.User = who.Username.ToLower();
                }
                else
                {
                    log.User = string.Empty;
                }

                // The branch code is stored only when the user has a branch; otherwise an empty
                // string keeps the column non-null.
                log.Branch = string.Empty;
                if (who.Branch != null)
                {
                    log.Branch = who.Branch.Code;
                }

                dataManager.Insert(log);
            }
        }

        /// <summary>
        /// Keeps audit trail of web api user actions.
        /// </summary>
        /// <param name="actionname"></param>
        /// <param name="screenname"></param>
        /// <param name="detailinformation"></param>
        /// <param name="reason"></param>
        /// <param name="username"></param>
        public void LogApiUser(string actionname, string screenname, string detailinformation, string reason, string username)
        {
            // A null, empty or whitespace username leaves User as an empty string.
            var userValueSpecified = (!String.IsNullOrWhiteSpace(username)) ? true : false;
                   
           var action = actionname;

           var screen = screenname;
           

            var userdata = new LogFile();
            userdata.Action = action;
            userdata.Screen = screen;
            // Trim runs outside the try block, so a null detailinformation throws to the caller.
            userdata.Details = detailinformation.Trim();
            userdata.Reason = reason;
            // Unlike Log, action and screen are stored unchanged, not uppercased, and the time is
            // plain server time with no user offset.
            userdata.EntryDate = DateTime.Now;
            userdata.User = string.Empty;
            userdata.Branch = string.Empty;
            if (userValueSpecified)
            {
                userdata.User = username;
                userdata.Branch = string.Empty;
            }
            // Only the insert is guarded: a failure writing the row stays inside this method and
            // the caller receives no exception.
            try
            {
                dataManager.Insert(userdata);
            }
            catch (Exception ex)
            {
                new FormatException(" Insert dataManager.Insert(userdata); =>" + ex.Message);
            }
        }

        /// <summary>
        /// Keeps an audit trail of user actions.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="screen"></param>
        /// <param name="details"></param>
        /// <param name="branchcode"></param>
        /// <param name="branchname"></param>
        /// <param name="reason"></param>
        /// <param name="username"></param>
        public void Log(string action, string screen, string details,string branchcode, string branchname, string reason, string username)
        {

            // The username is resolved to a stored user record; the log row keeps that record's
            // UId, not the raw username passed in.
            var usrData = dataManager.GetUser(username);
           

            var log = new LogFile();
            log.Action = action.ToUpper();
            log.Screen = screen.ToUpper();
            log.Details = details;
            log.Reason = reason;
            log.EntryDate = DateTime.Now;

            log.User = string.Empty;
           
            // The branch code is stored exactly as passed, including null.
            log.Branch = branchcode;

            if (usrData != null)
            {
                log.User = usrData.UId.ToString();
            }
            else
            {
                log.User = string.Empty;
            }
            
            // No guard here, so an insert failure propagates to the caller.
            dataManager.Insert(log);
        }

       

        public void Log(LogAction action, string screen, string details, string reason, User who = null)
        {
            // Turns the enum member name into text with SeparateCamelCase before delegating, so
            // the stored action is that text uppercased by the string overload.
            string enumaction = Enum.GetName(typeof(LogAction), action);
            enumaction = enumaction.SeparateCamelCase();
            Log(enumaction, screen, details, reason, who);
        }

        public void Log(LogAction action, GlobalEnumerationSettings.ScreenType screenname, string details, string reason, string username)
        {
            try
            {

              // Both enum names are converted inside the try, so a conversion failure is handled
              // by the same catch as a failed LogApiUser call.
              var  action1 = Enum.GetName(typeof(LogAction), action).SeparateCamelCase();
                var screen = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screenname).SeparateCamelCase();
                LogApiUser(action1, screen, details, reason, username);
            }
            catch (Exception ex)
            {
                
                new FormatException("outer LogApiUser =>" + "Log(LogAction action, ScreenType screenname, string details, string reason, string username)" + " =>" + ex.Message);
            }
        }

        /// <summary>
        /// Removes an instance of IUsrCookiesObserver from the list of observers
        /// </summary>
        /// <param name="observer"></param>
        public void RemoveObserver(IUsrCookiesObserver observer)
        {
            // List.Remove drops only the first matching entry, so an observer added twice stays
            // registered once.
            this.observers.Remove(observer);
        }
        #endregion




        /// <summary>
        /// Inserts many activities in one AddListOfLogs call. Every row gets the same server time,
        /// and mapping or insert failures never leave this method.
        /// </summary>
        public void AddActionList(List<UserLogActivity> listofuseractivities)
        {

            List<LogFile> listofactionlogs = new List<LogFile>();
            try
            {
                // Copies each activity field by field; action and screen keep their given case,
                // unlike Log.
                listofactionlogs.AddRange(

                    listofuseractivities.Select(ilog=> new LogFile { User = ilog.UserName, Branch =  ilog.BranchCode, Details=ilog.Details, EntryDate =DateTime.Now, Reason =  ilog.Reason,  Screen =   ilog.ScreenName, Action =  ilog.Action}).ToList()
                );


                // An empty input list makes no database call.
                if (listofactionlogs.Count > 0)
                {
                    try
                    {


                        dataManager.AddListOfLogs(listofactionlogs);
                    }
                    catch (Exception ex)
                    {
                        new FormatException(" dataManager.AddListOfLogs(listofactionlogs);=>" + ex.Message);
                    }
                }
            }

            catch (Exception ex)
            {
                new FormatException("AddActionList(List<PublicModelInformation.UserLogActivity> listofuseractivities)=>"+ex.Message);
            }
        }
    }
}
