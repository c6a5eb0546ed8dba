/*
 * Resolves users and companies from credentials, tokens, barcodes or login codes, mostly by
 * delegating lookups to a SecurityDataManager. Most sign-in paths first find the company record,
 * then set the shared DbFactory client connection name to that company's login code, then look up
 * the user and setup info. They attach the company and, when a setup company name exists, replace
 * its name with it. Token paths read the UsrCookies records that Auditor.GetAuthId inserts and
 * fall back to company web tokens. Other members are thin pass-throughs for super users, settings,
 * online tokens and payment providers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Tool.Helper;
using ValsaVex.Db;
using ValsaVex.Data;
using ValsaVex.Sales;
using ValsaVex.Security.Data;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Publicmodels.PublicModelInformation;

namespace ValsaVex.Security
{
    /// <summary>
    /// Authenticates users
    /// </summary>
    public class Authentication
        : BusinessManager
    {
        /// <summary>
        /// Created by every constructor through InitManagers, so it is never null after
        /// construction.
        /// </summary>
        private SecurityDataManager dataManager;
        /// <summary>
        /// Stays null until Authenticate(token) creates it; ShareClientContext updates it only once
        /// it exists.
        /// </summary>
        private ValsaVexDataManager cpDataManager;
       
        #region CONSTRUCTORS
        /// <summary>
        /// The user and screen overloads also pass those values to BusinessManager before the
        /// managers are built.
        /// </summary>
        public Authentication()
        {
            InitManagers();
        }
        public Authentication(User user)
            : base(user)
        {
            InitManagers(user);
        }
        public Authentication(User user, string screenName)
            : base(user, screenName)
        {
            InitManagers(user, screenName);
        }

        /// <summary>
        /// Initializes datamangers.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="screenName"></param>
        private void InitManagers(User user = null, string screenName = null)
        {
            var userName = string.Empty;
            if (user != null)
            {
                userName = user.Username;
            }
            // A new data manager is built the same way whichever constructor ran.
            dataManager = new SecurityDataManager();
        }

        #endregion
        /// <summary>
        /// Shares an existing database connection.
        /// </summary>
        /// <param name="clientContext"></param>
        public override void ShareClientContext(CpContext clientContext)
        {

            base.ShareClientContext(clientContext);

            // Keeps the data manager on the same client context as the base class, so later
            // lookups share one database connection.
            dataManager.ClientContext = clientContext;

            if (cpDataManager != null)
            {
                cpDataManager.ClientContext = clientContext;
            }
        }
        /// <summary>
        /// Handles all web logins
        /// </summary>
        /// <param name="_logincode"></param>
        /// <returns></returns>
        public Company getCompanyDetailsByLoginCode(string _logincode)
        {
            // Returns null when no company matches the login code; otherwise converts the record
            // with ToCompany.
            var coDetails = FindCompnayName(_logincode);
            if (coDetails != null)
            {
                var company = coDetails.ToCompany();
                return company;
            }
            return null;
        }
        /// <summary>
        /// Add API Log Entry 
        /// </summary>
        /// <param name="logentry"></param>
        /// <returns></returns>
        public WebApiRequestResponseLog AddApiActivity(WebApiRequestResponseLog logentry)
        {
            // Returns whatever the data manager returns for the stored entry.
            return dataManager.AddWebApiLogEntry(logentry);
        }


        public List<ScreenSecurity> PermissionListByUserGroup(string usergroup)
        {
            // Changes the default connection name on the shared DbFactory instance, which stays
            // set for every later caller, and then reads the main screen security list.
            DbFactory.Instance.DefaultConnectionName = "PSUsers";
            return  dataManager.GetMainScreenSecurityInformationCollection();
        }
/// <summary>
/// Authenticate User using token
/// </summary>
/// <param name="token"></param>
/// <returns></returns>
        public User Authenticate(string token)
        {
            token.ThrowIfNullOrEmpty<ArgumentException>("token is null or empty");
 
            // Reads the record keyed by the token; a token created by Auditor.GetAuthId carries
            // company and user codes.
            UsrCookies usrcookie = dataManager.GetUsrCookie(token);
            
            //cooke is found .. but is not attached to any user
            if (usrcookie == null || string.IsNullOrEmpty(usrcookie.PsCode) || string.IsNullOrEmpty(usrcookie.PsUser))
            {
                //trying to login as a company
                var companydetails = AuthenticateCompany(token);
                // The token is retried as a company web token. A match yields a User that has only
                // Company set, with no name, branch or id.
                if (companydetails == null)
                    return null;
                var companydata = companydetails.ToCompany();
                return new User { Company = companydata };
            }
            // The company is found by the code stored on the cookie, not by anything the caller
            // supplies.
            WebUsers webuser = dataManager.GetWebUser(usrcookie.PsCode);
            if (webuser == null)
            {
                return null;
            }
            
            // Must run before GetUser below so the user lookup happens with this company's
            // connection name in place.
            DbFactory.Instance.ClientConnectionName = webuser.LoginCode;
            Usr usr = dataManager.GetUser(usrcookie.PsUser);
            if (usr == null)
            {
                return null;
            }
            User user = usr.ToUser();
            user.Company = webuser.ToCompany();

            // The branch lookup reuses the security data manager's client context, and the
            // instance is kept in the field so later ShareClientContext calls update it.
            cpDataManager = new ValsaVexDataManager();
            cpDataManager.ClientContext = dataManager.ClientContext;

            // The branch comes from the cookie's branch id, so it reflects the branch chosen when
            // the token was issued.
            user.Branch = cpDataManager.GetBranch(usrcookie.PsBranchId);

            return user;
        }

        /// <summary>
        /// Authenticate user using token.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public WebUsers AuthenticateCompany(string token)
        {
            // Any exception from the lookup is turned into a null return, so callers cannot tell a
            // failure from an unknown token.
            using (DataManager.CreateNoLockTransaction())
            {
                try
                {
                 var webuser = dataManager.GetCompanyByWebGuid(token);
                    if (webuser == null)
                    {
                        return null;
                    }
                    // The connection name is switched only for a matching company.
                    DbFactory.Instance.ClientConnectionName = webuser.LoginCode;
                    return webuser;
                }
                catch (Exception ex)
                {
                    
                    return null;
                }
            }
           
        }


        public Company AuthenticateCompanyToken(string token)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                try
                {
                    // Same lookup and connection switch as AuthenticateCompany(token), but returns
                    // the converted Company instead of the raw record.
                    var webuser = dataManager.GetCompanyByWebGuid(token);
                    if (webuser == null)
                    {
                        return null;
                    }
                    DbFactory.Instance.ClientConnectionName = webuser.LoginCode;
                    return   webuser.ToCompany();
                }
                catch (Exception ex)
                {

                    return null;
                }
            }
            
        }

        public void SetAdditionalLicenseByLoginCode(string logincode, string licensegrouptype)
        {
            // Nothing is returned; only the data manager call's own effects matter.
            dataManager.GetListOfCookiesByLoginCodeAndLicenseGroupType(logincode, licensegrouptype);
        }

       public WebUsers FindCompnayName(string logincode)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                // The lookup runs inside a no-lock transaction; the null check passes the record
                // through unchanged either way.
                var webuser = dataManager.getCompanyName(logincode);
                if (webuser == null)
                {
                    return null;
                }
                return webuser;
            }
            
        }


        //method for creating pending email validation users

        /// <summary>
        /// Creates an external user, where it needs user email validation.
        /// </summary>
        /// <param name="externalentity"></param>
        /// <returns></returns>
        public bool CreateExternalRegWithEmailVerificationPending(RegistrationExternal externalentity)
        {
            return dataManager.CreateExternalRegWithEmailVerificationPending(externalentity);
        }

        /// <summary>
        /// Create an online token access for authenticated users.
        /// </summary>
        /// <param name="onlineaccesstoken"></param>
        /// <returns></returns>
        public TokenAccessStore CreateOnlineAccessToken(TokenAccessStore onlineaccesstoken)
        {
            return dataManager.CreateOnlineToken(onlineaccesstoken);
        }

        /// <summary>
        /// Gets the online token specified by the token key.
        /// </summary>
        /// <param name="tokenkey"></param>
        /// <returns></returns>
        public TokenAccessStore GetOnlineTokenByKey(string tokenkey)
        {
            return dataManager.GetOnlineTokenByTokenKey(tokenkey);
        }

        #region  AUTHENTICATE COMPANIES
        /// <summary>
        /// Authenticates a company using the specified logincode and company password
        /// </summary>
        /// <param name="companyLoginCode"></param>
        /// <param name="companyPassword"></param>
        /// <returns></returns>
        public WebUsers AuthenticateCompany(string companyLoginCode, string companyPassword)
        {

            // Checks the code and password together, and leaves the client connection name
            // unchanged.
            var coDetails = dataManager.GetCompany(companyLoginCode, companyPassword);
            if (coDetails != null)
                return coDetails;

            return null;
        }

        /// <summary>
        /// Authenticate company by LoginCode
        /// </summary>
        /// <param name="companyLoginCode"></param>
        /// <returns></returns>
        public WebUsers AuthenticateCompanyByLoginCode(string companyLoginCode)
        {

            // Matches by login code alone, with no password and no connection change.
            var coDetails = dataManager.getCompanyName(companyLoginCode);
            if (coDetails != null)
                return coDetails;

            return null;
        }
        #endregion
     

        public ApplicationSuperUser AuthenticateSuperUser(string superuserusername, string superuserpassword)
        {
            superuserusername.ThrowIfNullOrEmpty<ArgumentException>("superuser user name is null or empty");
            superuserpassword.ThrowIfNullOrEmpty<ArgumentException>("superuser password is null or empty");
         // Both arguments must be non-empty before the lookup; a lookup miss returns null.
         ApplicationSuperUser superUser = dataManager.GetSuperUserDetails(superuserusername, superuserpassword);

         if (superUser != null)
         {
             return superUser;
         }
         return null;
        }

        public ApplicationSuperUser ValidateSuperUserByID(string superuserid)
        {


            superuserid.ThrowIfNullOrEmpty<ArgumentException>("superuser id invalid");
            ApplicationSuperUser superUser = dataManager.GetSuperUserDetailsBysuperuserid(superuserid);

            if (superUser != null)
            {
                // Returns a fresh object with six fields copied, so edits by the caller do not
                // touch the object from the data manager; every other field keeps its default.
                return new  ApplicationSuperUser(){
                Code  = superUser.Code,
                UserName = superUser.UserName,
                Password = superUser.Password,
                IsUserActive = superUser.IsUserActive,
                UserType = superUser.UserType,
                UserID = superUser.UserID
                };
            }
            return null;
        }

        #region  ADDITIONAL USER FUNCTION (get user branch allocation, get company  )

        public UserDetails GetCompanyUserBranchAllocation(string username)
        {
           // Returns the lookup result directly, null when the user is unknown.
           var userdata = dataManager.GetCompanyUserBranchAllocation(username);
           if (userdata != null)
           {
               return userdata;
           }
           return null;
        }



        //Get Company List

        public List<Company> GetCompanyDetailList()
        {
            // A null list from the data manager gives null rather than an empty list.
            var companylist = dataManager.GetCompanyList();
            if (companylist != null)
            {
                return companylist.ToCompanyList();
            }
            return null;
        }

        //get user list

        public List<User> GetCompanyUserDetails()
        {
            var userlist = dataManager.GetAllUserList();
            if (userlist != null)
            {
                // The as cast gives null unless the data manager returns a List<Usr> exactly. Each
                // record's fields are copied into a new User one to one.
                return (userlist as List<Data.Usr>).ConvertAll<User>(u => new User{Id = u.Id, Firstname = u.FNa, Lastname = u.Sur, Username = u.UId, GroupName = u.UTy, Password = u.Psw, LastLogin = u.LogTime});
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Authenticates a user using username and password
        /// </summary>
        /// <param name="username"></param>
        /// <param name="plantextpassword"></param>
        /// <param name="companylogincode"></param>
        /// <returns></returns>
        public User Authenticatev3(string username, string plantextpassword, string companylogincode)
        {
            // All three inputs must be non-empty before any lookup is made.
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");
            plantextpassword.ThrowIfNullOrEmpty<ArgumentException>("password is null or empty");

            companylogincode.ThrowIfNullOrEmpty<ArgumentException>("company logincod is null or empty");

            //getcompany details from company logincode
            WebUsers companyDetails = dataManager.getCompanyName(companylogincode);
            // Company lookup is by login code only; the login code is trimmed before it becomes
            // the connection name.
            if (companyDetails == null) { return null; }
            //connecting to selected company
            DbFactory.Instance.ClientConnectionName = companyDetails.LoginCode.Trim();

            //authenticate user

            User authUser = AuthenticateUserv3(username, plantextpassword);
            // Both the user check and the setup-info read run after the connection switch, so they
            // use the selected company's connection.
            if (authUser == null) { return null; }
            
            authUser.Company = companyDetails.ToCompany();

            // A non-blank setup name replaces the company name from the web record; an empty
            // result keeps the original name.
            string info = CompanySetUpInfromation();

            if (!string.IsNullOrWhiteSpace(info))
            {
                authUser.Company.Name = info;
            }
            
            return authUser;
        }
      
        /// <summary>
        /// Authenticates a user using username and password
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public User Authenticate(string username, string password, string companyCode, string companyPassword)
        {
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");
            password.ThrowIfNullOrEmpty<ArgumentException>("password is null or empty");
            companyCode.ThrowIfNullOrEmpty<ArgumentException>("companyCode is null or empty");
            companyPassword.ThrowIfNullOrEmpty<ArgumentException>("companyPassword is null or empty");

            // Unlike Authenticatev3, the company must match both code and password, and its login
            // code is used untrimmed.
            WebUsers companyDetails = dataManager.GetCompany(companyCode, companyPassword);
            if (companyDetails == null) { return null; }
            //changing connection to specified company
            DbFactory.Instance.ClientConnectionName = companyDetails.LoginCode;

            //authenticate user
            User authUser = AuthenticateUser(username, password);
            // The user is checked through AuthenticateUser with its default case handling.
            if (authUser == null) { return null; }
            authUser.Company = companyDetails.ToCompany();


            string info = CompanySetUpInfromation();

            if (!string.IsNullOrWhiteSpace(info))
            {
                authUser.Company.Name = info;
            }
            return authUser;
        }

        internal string CompanySetUpInfromation()
        {
            string coname = string.Empty;
            // Returns an empty string when no setup record exists, which tells the callers to keep
            // the existing company name.
            var companysetupdetails = dataManager.GetCompleteSetupInfo();
            if (companysetupdetails != null)
            {
              coname = companysetupdetails.CoName.ToString();
            }
            return coname;
        }
        
        /// <summary>
        /// Authenticates a user using a company web token and username
        /// </summary>
        /// <param name="webtoken"></param>
        /// <param name="username"></param>
        /// <param name="branchname"></param>
        /// <returns></returns>
        public User Authenticate(string webtoken, string username, string branchname)
        {
            //authenticate company
            WebUsers companyDetails = dataManager.GetCompanyByWebGuid(webtoken);
            // The company is found by web token; no user password is checked below, since
            // AuthenticateUser(username) matches by name alone.
            if (companyDetails == null) { return null; }

            //changing connection to specified company
           DbFactory.Instance.ClientConnectionName = companyDetails.LoginCode;
 
            //authenticate user
            User authUser = AuthenticateUser(username);
            // Null when the username is not found for the selected company.
            if (authUser == null) { return null; }
            authUser.Company = companyDetails.ToCompany();

            string info = CompanySetUpInfromation();

            if (!string.IsNullOrWhiteSpace(info))
            {
                authUser.Company.Name = info;
            }

            return authUser;
        }
    ///Method to get admistrator details


        public ValsaVex.Security.Data.Usr getAdministratorInformation(string email)
        {
            // Looks the administrator up by email and returns the data manager's result.
            return dataManager.GetAdministratorInformation(email);
        }
        /// <summary>
        /// Authenticates the specified user <br/>
        /// Authenticate(string username, string password, string companyCode, string companyPassword)<br/>
        /// must have been called prior to calling this method.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public User AuthenticateUser(string username, bool ignoreCase = true)
        {
            // Finds the user by name only. Nothing here reads the ignoreCase argument or checks a
            // password.
            Usr usr = dataManager.GetUser(username);
            if (usr == null) { return null; }

            return usr.ToUser();
        }


        /// <summary>
        /// Authenticates the specified user <br/>
        /// Authenticate(string username, string password, string companyCode, string companyPassword)<br/>
        /// must have been called prior to calling this method.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public User AuthenticateUserv3(string username, string password)
        {
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");

            password.ThrowIfNullOrEmpty<ArgumentException>("password is null or empty");

            // Looks the user up by name alone; the password is checked here rather than in the
            // lookup.
            Usr usr = dataManager.GetUserByUserName(username);

            if (usr != null) {
                var savedpassword = usr.Psw;
                // The supplied password is lowercased with invariant rules and then checked
                // against the stored value with SHA512 through HashValueHelper. A failed check
                // returns null.
                if (!HashValueHelper.CheckHashValueText(password.ToLowerInvariant(), HashAlgorithm.SHA512, savedpassword))
                {
                    return null;
                }
                else
                {
                    //continue user authentication
                    return usr.ToUser();
                }
            }

            return null;
        }
        /// <summary>
        /// Authenticates the specified user <br/>
        /// Authenticate(string username, string password, string companyCode, string companyPassword)<br/>
        /// must have been called prior to calling this method.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public User AuthenticateUserv2(string username, string password, bool ignoreCase = true)
        {
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");
            password.ThrowIfNullOrEmpty<ArgumentException>("password is null or empty");

            // The data manager matches name and password; this method adds only the optional exact
            // check below.
            Usr usr = dataManager.GetUser(username, password);
            if (usr == null) { return null; }
            // With ignoreCase false, the password must also equal the stored one exactly; for
            // example, "Secret" against a stored "secret" returns null.
            if (!ignoreCase && password != usr.Psw) { return null; }

            return usr.ToUser();
        }

        /// <summary>
        /// Authenticates the specified user <br/>
        /// Authenticate(string username, string password, string companyCode, string companyPassword)<br/>
        /// must have been called prior to calling this method.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public User AuthenticateUser(string username, string password, bool ignoreCase = true)
        {
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");
            password.ThrowIfNullOrEmpty<ArgumentException>("password is null or empty");
            
            // Same logic as AuthenticateUserv2: a combined lookup, then an exact comparison when
            // ignoreCase is false.
            Usr usr = dataManager.GetUser(username, password);
            if (usr == null) { return null; }
            if (!ignoreCase && password != usr.Psw) { return null; }

            return usr.ToUser();
        }

        /// <summary>
        /// Returns whether a user cookie exists for the specified token.
        /// </summary>
        /// <param name="usertokenvalue"></param>
        /// <returns></returns>
        public  bool AuthenticateUserByTokenKey(string usertokenvalue)
        {
            // True for any stored cookie, even one lacking company or user codes, unlike
            // AuthToken.IsValid.
            var usertoken = dataManager.GetUsrCookie(usertokenvalue);

            if (usertoken != null)
            {
                return true;
            }
            return false;
        }

        public User AuthenticateBarcode(string code, string password)
        {
            code.ThrowIfNullOrEmpty<ArgumentException>("code is null or empty");
            password.ThrowIfNullOrEmpty<ArgumentException>("password is null or empty");

            // An empty result means the code could not be read.
            Dictionary<string, string> data = code.DecipherBarcode();
            if (data.Count == 0) { return null; }

            // Dictionary indexing throws KeyNotFoundException if either key is missing, and
            // Convert.ToInt32 below throws for non-numeric values.
            string companyCode = data["CompanyId"];
            string username = data["UserId"];

            // The company is found by numeric id, then its login code becomes the client
            // connection name before the user lookup.
            WebUsers companyDetails = dataManager.GetCompany(Convert.ToInt32(companyCode));
            if (companyDetails == null) { return null; }
            
            DbFactory.Instance.ClientConnectionName = companyDetails.LoginCode;

            //authenticate user
            Usr usr = dataManager.GetUser(Convert.ToInt32(username), password);
            // The user is matched by numeric id and password under the selected company.
            if (usr == null) { return null; }

            User user = usr.ToUser();
            user.Company = companyDetails.ToCompany();
            return user;
        }

        /// <summary>
        /// Change User Password and to return a boolean if successful or not
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public bool ChangePassword(string username, string password, string newPassword)
        {
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");
            password.ThrowIfNullOrEmpty<ArgumentException>("password is null or empty");
            newPassword.ThrowIfNullOrEmpty<ArgumentException>("newPassword is null or empty");

            // The lookup, save and audit log run in one scope. If any step throws, Complete is
            // skipped and the scope rolls back.
            using (var ts = new System.Transactions.TransactionScope())
            {
                //authenticate user
                Usr usr = dataManager.GetUser(username, password);
                // Wrong credentials throw ArgumentException rather than returning false.
                usr.ThrowIfNull<ArgumentException>("specified username and password do not match");
                // The new password is stored exactly as given.
                usr.Psw = newPassword;
                usr.Save();
                // The audit entry is written inside the same transaction as the password change.
                Log(LogAction.ChangePassword, "***", "");
                ts.Complete();
                // Returns whether the saved record has a positive id.
                return (usr.Id > 0);
            }
        }


        /// <summary>
        /// Get the Global and Default Settings
        /// </summary>
        /// <returns></returns>
        public IList<GloabalApplicationSettings> GlobalSettingsForApplication(bool isPublic = true)
        {
            // Runs the read under a no-lock transaction; isPublic is passed through, and a null
            // result is returned as null.
            using (var ts = DataManager.CreateNoLockTransaction())
            {
               IList<GloabalApplicationSettings> settings = dataManager.GetGlobalSettingsForApplication(isPublic);
                if (settings == null) { return null; }
                return settings;
            }
        }


        /// <summary>
        /// Get the Timesheet
        /// </summary>
        /// <returns></returns>
        public IList<TimesheetPaymentStructure> TimehseetPaymentStructureList()
        {
            // Same pattern as GlobalSettingsForApplication: a no-lock read that returns the data
            // manager's list or null.
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                IList<TimesheetPaymentStructure> settings = dataManager.GetTimesheetPriceListForApplication();
                if (settings == null) { return null; }
                return settings;
            }
        }

         public void SaveAccessToken()
        {
        }

         public OnlinePaymentProviders OnlinePaymentProviderByName(string paymentprovidername)
         {
             // Finds the provider by name under a no-lock transaction; an unknown name returns
             // null.
             using (var ts = DataManager.CreateNoLockTransaction())
             {
                 OnlinePaymentProviders paymentprovider = dataManager.GetOnlineTimesheetPaymentProviderByName(paymentprovidername);
                 if (paymentprovider != null)
                 {
                     return paymentprovider;
                 }

                 return null;
             }
         }
    }
}
