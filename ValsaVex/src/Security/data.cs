/*
 * Defines a user group record and the User type, which carries one person's identity, group,
 * branch and company together with the checks run at login. User instances come from the static
 * Authenticate overloads, from session values in Create, or from CreateSystemUser. Most instance
 * methods then hand this user to a manager object as the acting user. Several read-only flags are
 * copied on each read from the attached Company or Branch, so they follow whatever is attached at
 * that moment. Verify runs the company, account and IP checks in order and records the first
 * failure for LoginError.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.Linq;
using System.Runtime.Serialization;
using ValsaVex.Db;
using ValsaVex.Sales;
using Data = ValsaVex.Security.Data;

namespace ValsaVex.Security
{
    /// <summary>
    /// Plain group record returned by GetAllUserGroups, with no behaviour of its own.
    /// </summary>
    public class UserGroup
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Represents a user
    /// </summary>
    [Serializable]
    public class User
    {
        /// <summary>
        /// Holds the result of the last Verify step that assigned it, exposed through LoginError.
        /// It is None until Verify runs.
        /// </summary>
        [DataMember]
        private UserStatus status = UserStatus.None;

        private Guid guid = new Guid();

        private int idval = 0;

        private bool isabletologoutusers = false;

        private bool iscoldfusionenabled = false;

        private bool isdpsenabled = false;

        private bool isloggedin = false;

        private DateTime? lastlogin = null;

        private int latepaymenttolerance = 0;

        private string firstname = string.Empty;

        private string lastnameval = string.Empty;

        private string groupnameval = string.Empty;

        private string usernameval = string.Empty;

        private string passwordval = string.Empty;

        private string licensetype = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="User"/> class.
        /// </summary>
        public User()
        {
        }

        /// <summary>
        /// Gets or sets the branch.
        /// </summary>
        /// <value>The branch.</value>
        [DataMember]
        public Branch Branch { get; set; }

        /// <summary>
        /// Gets or sets the company.
        /// </summary>
        /// <value>The company.</value>
        [DataMember]
        public Company Company { get; set; }

        /// <summary>
        /// Gets or sets the firstname.
        /// </summary>
        /// <value>The firstname.</value>
        [DataMember(Name = "Firstname")]
        public string Firstname
        {
            get
            {
                return firstname;
            }

            set
            {
                firstname = value;
            }
        }

        /// <summary>
        /// Gets or sets the lastname.
        /// </summary>
        /// <value>The lastname.</value>
        [DataMember(Name = "Lastname")]
        public string Lastname
        {
            get
            {
                return lastnameval;
            }

            set
            {
                lastnameval = value;
            }
        }

        /// <summary>
        /// Gets the fullname.
        /// </summary>
        /// <value>The fullname.</value>
        public string Fullname
        {
            // Joins the two names with one space, so a missing last name leaves a trailing space,
            // as in "Ann ". A null part formats as empty.
            get
            {
                return string.Format("{0} {1}", Firstname, Lastname);
            }
        }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>The name of the group.</value>
        [DataMember(Name = "GroupName")]
        public string GroupName
        {
            get
            {
                return groupnameval;
            }

            set
            {
                groupnameval = value;
            }
        }

        /// <summary>
        /// Gets or sets the unique id.
        /// </summary>
        /// <value>The unique id.</value>
        [DataMember(Name = "Guid")]
        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        [DataMember(Name = "Id")]
        public int Id
        {
            get
            {
                return idval;
            }

            set
            {
                idval = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can logout other users.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can logout other users; otherwise, <c>false</c>.
        /// </value>
        [DataMember(Name = "IsAbleToLogoutUsers")]
        public bool IsAbleToLogoutUsers
        {
            get
            {
                return isabletologoutusers;
            }

            set
            {
                isabletologoutusers = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is cold fusion enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is cold fusion enabled; otherwise, <c>false</c>.
        /// </value>
        [DataMember(Name = "isColdFusionEnabled")]
        public bool isColdFusionEnabled
        {
            // Copies the company flag into the backing field on every read while Company is set.
            // With no Company it returns the last copied value, or false if none was ever copied.
            get
            {
                if (this.Company != null)
                {
                    iscoldfusionenabled = this.Company.IsColdFusionEnabled;
                }

                return iscoldfusionenabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is DPS enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is DPS enabled; otherwise, <c>false</c>.
        /// </value>
        [DataMember(Name = "IsDpsEnabled")]
        public bool IsDpsEnabled
        {
            // Works like isColdFusionEnabled but reads from Branch, so after Login assigns a
            // branch the value follows that branch.
            get
            {
                if (this.Branch != null)
                {
                    isdpsenabled = this.Branch.IsDpsEnabled;
                }

                return isdpsenabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="User"/> is logged in.
        /// </summary>
        /// <value><c>true</c> if logged in; otherwise, <c>false</c>.</value>
        [DataMember(Name = "IsLoggedIn")]
        public bool IsLoggedIn
        {
            // Derived solely from LastLogin having a value. The backing field is refreshed on each
            // read and never read elsewhere here.
            get
            {
                isloggedin = LastLogin != null;
                return isloggedin;
            }
        }

        /// <summary>
        /// Gets or sets the last login.
        /// </summary>
        /// <value>The last login.</value>
        [DataMember(Name = "LastLogin")]
        public DateTime? LastLogin
        {
            get
            {
                return lastlogin;
            }

            set
            {
                lastlogin = value;
            }
        }

        /// <summary>
        /// Gets the late payment tolerance.
        /// </summary>
        /// <value>The late payment tolerance.</value>
        [DataMember(Name = "LatePaymentTolerance")]
        public int LatePaymentTolerance
        {
            // Returns the fixed value 45 on every read, whatever company or branch is attached.
            // The backing field is overwritten each time.
            get
            {
                latepaymenttolerance = 45;
                return latepaymenttolerance;
            }
        }

        /// <summary>
        /// Gets the login error if there's any.
        /// </summary>
        public UserStatus LoginError
        {
            // Reflects only what Verify last stored. It reads SystemDenied, IpRestriction or the
            // account check's result after a failure.
            get
            {
                return status;
            }
        }

        /// <summary>
        /// Gets or sets the minutes difference from the app server.
        /// </summary>
        /// <value>The minutes difference in time.</value>
        public int TimeDifferenceInMinutes { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        [DataMember(Name = "Username")]
        public string Username
        {
            get
            {
                return usernameval;
            }

            set
            {
                usernameval = value;
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        [DataMember(Name = "Password")]
        public string Password
        {
            get
            {
                return passwordval;
            }

            set
            {
                passwordval = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the license.
        /// </summary>
        /// <value>The type of the license.</value>
        [DataMember(Name = "LicenseType")]
        public string LicenseType
        {
            get
            {
                return licensetype;
            }

            set
            {
                licensetype = value;
            }
        }

        /// <summary>
        /// Authenticates the specified token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public static User Authenticate(string token)
        {
            // Each Authenticate overload creates a fresh Authentication and returns its result
            // unchanged, so null handling and failures are those of Authentication.
            Authentication authentication = new Authentication();
            return authentication.Authenticate(token);
        }

        /// <summary>
        /// Authenticates the specified username.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="companyCode">The company code.</param>
        /// <param name="companyPassword">The company password.</param>
        /// <returns></returns>
        public static User Authenticate(string username, string password, string companyCode, string companyPassword)
        {
            Authentication authentication = new Authentication();
            return authentication.Authenticate(username, password, companyCode, companyPassword);
        }

        /// <summary>
        /// Authenticates the specified webtoken.
        /// </summary>
        /// <param name="webtoken">The webtoken.</param>
        /// <param name="username">The username.</param>
        /// <param name="branchname">The name of the branch.</param>
        /// <returns></returns>
        public static User Authenticate(string webtoken, string username, string branchname)
        {
            Authentication authentication = new Authentication();
            return authentication.Authenticate(webtoken, username, branchname);
        }

        /// <summary>
        /// Authenticates the barcode.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="password">The password.</param>
        /// <returns>
        /// If authentication is successful, returns an instance of User, else returns null.
        /// </returns>
        public static User AuthenticateBarcode(string code, string password)
        {
            Authentication authentication = new Authentication();
            return authentication.AuthenticateBarcode(code, password);
        }

        /// <summary>
        /// Creates the specified session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns></returns>
        public static User Create(System.Web.SessionState.HttpSessionState session)
        {
            // Rebuilds a user from four session keys. Returns null when no username is stored,
            // without reading the repository or the other keys' targets.
            session.ThrowIfNull<ArgumentNullException>("session");

            // Each value is cast to string, so a session entry of another type throws
            // InvalidCastException here.
            var username = (string)session["PSUser"];
            var companyCode = (string)session["PSCode"];
            var branchCode = (string)session["BranchCode"];
            var uniqueUser = (string)session["UniqueUser"];

            if (string.IsNullOrEmpty(username))
            {
                return null;
            }

            var repository = new UserList();
            var user = repository.GetByUsername(username);
            // Guid.Parse throws FormatException when the stored unique-user text is not a valid
            // GUID. A missing or empty value leaves the guid as the repository supplied it.
            if (!string.IsNullOrEmpty(uniqueUser))
            {
                user.Guid = Guid.Parse(uniqueUser);
            }

            ValsaVexManager valsaVex = new ValsaVexManager();
            // Company and Branch are loaded only when their codes are present. Either may stay
            // null, and the flags that read them then fall back to their backing fields.
            if (!string.IsNullOrEmpty(companyCode))
            {
                user.Company = valsaVex.GetCompany(companyCode);
            }

            if (!string.IsNullOrEmpty(branchCode))
            {
                user.Branch = valsaVex.GetBranch(branchCode);
            }

            return user;
        }

        /// <summary>
        /// Creates a user with the specified system username.
        /// </summary>
        /// <returns></returns>
        public static User CreateSystemUser()
        {
            // Only Username is set and Company and Branch stay null. Members that dereference
            // Company, such as Verify, GetPaymentAmount and GetCurrentInvoicePaymentAmount, need a
            // Company attached before use.
            return new User { Username = "system" };
        }

        /// <summary>
        /// Adds the user group.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <returns></returns>
        public bool AddUserGroup(string name)
        {
            // Empty names raise ArgumentNullException just as null does.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            UserManager userManager = new UserManager();
            // Success means CreateUserGroup returned a non-null result. This user is passed as the
            // acting user.
            if (userManager.CreateUserGroup(name, this) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance contains refund.
        /// </summary>
        /// <param name="invoiceNo">The invoice no.</param>
        /// <returns>
        ///   <c>true</c> if the specified invoice no has refund; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsRefund(int invoiceNo)
        {
            SalesManager salesManager = new SalesManager();
            return salesManager.ContainsRefund(invoiceNo);
        }

        /// <summary>
        /// Copies the user group.
        /// </summary>
        /// <param name="from">From user group.</param>
        /// <param name="to">To user group.</param>
        /// <returns></returns>
        public bool CopyUserGroup(string from, string to)
        {
            // From is checked before to, so when both are empty the exception names from.
            if (string.IsNullOrEmpty(from))
            {
                throw new ArgumentNullException("from");
            }

            if (string.IsNullOrEmpty(to))
            {
                throw new ArgumentNullException("to");
            }

            UserManager userManager = new UserManager();
            return userManager.CopyUserGroup(from, to, this);
        }

        /// <summary>
        /// Deletes the user group.
        /// </summary>
        /// <param name="name">The name of the user group.</param>
        /// <returns></returns>
        public bool DeleteUserGroup(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            UserManager userManager = new UserManager();
            return userManager.DeleteUserGroup(name, this);
        }

        /// <summary>
        /// Logins the specified branch name.
        /// </summary>
        /// <param name="branchName">Name of the branch.</param>
        /// <param name="ip">The ip of the client.</param>
        /// <returns></returns>
        public string Login(string branchName, string ip)
        {
            // Both arguments are required, and empty strings throw ArgumentNullException like
            // nulls.
            if (string.IsNullOrEmpty(branchName))
            {
                throw new ArgumentNullException("branchName");
            }

            if (string.IsNullOrEmpty(ip))
            {
                throw new ArgumentNullException("ip");
            }

            ValsaVexManager valsaVexManager = new ValsaVexManager();
            // Branch is assigned before the null check, so a failed lookup both throws
            // ArgumentException and leaves this user with no branch.
            this.Branch = valsaVexManager.GetBranchByName(branchName);

            if (this.Branch == null)
            {
                throw new ArgumentException("invalid branch name");
            }

            // The returned text is the GUID from GenerateAuthId in its default hyphenated form of
            // 32 hex digits grouped 8-4-4-4-12.
            Guid authId = valsaVexManager.GenerateAuthId(this, ip);
            return authId.ToString();
        }

        /// <summary>
        /// Unlike the two-argument overload, this one checks no argument for emptiness. An unknown
        /// branch still throws ArgumentException after Branch is cleared. The auth id comes from
        /// the device details and licence group type instead of an IP.
        /// </summary>
        public string Login(string logincode, string branchname, string devicedetails, string licensegrouptype)
        {
            ValsaVexManager valsaVexManager = new ValsaVexManager();
            this.Branch = valsaVexManager.GetBranchByName(branchname);

            if (this.Branch == null)
            {
                throw new ArgumentException("invalid branch name");
            }

            Guid authId = valsaVexManager.GenerateAuthId(this, devicedetails, licensegrouptype);

            return authId.ToString();
        }

        /// <summary>
        /// Logouts this instance.
        /// </summary>
        public void Logout()
        {
            // Passes this user's own Id as the target and this instance as the acting user.
            // Logout(int) makes the same call for another user's id.
            UserManager userManager = new UserManager();
            userManager.Logout(this.Id, this);
        }

        /// <summary>
        /// Logouts the specified userid.
        /// </summary>
        /// <param name="userid">The userid.</param>
        public void Logout(int userid)
        {
            UserManager userManager = new UserManager();
            userManager.Logout(userid, this);
        }

        /// <summary>
        /// Gets the denominations.
        /// </summary>
        /// <returns></returns>
        public List<double> GetDenominations()
        {
            Sales.SalesManager salesManager = new SalesManager();
            return salesManager.GetDenominations();
        }

        /// <summary>
        /// Gets all branches.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetAllBranches()
        {
            // Keys are branch names, and values add the code in brackets, so name Main with code
            // 01 gives "Main (01)". A null or empty list yields an empty dictionary. Two branches
            // with the same name make Add throw ArgumentException.
            var result = new Dictionary<string, string>();

            var repository = new BranchList();
            var branches = repository.GetAll();
            if (branches == null || branches.Count == 0)
            {
                return result;
            }

            foreach (Branch branch in branches)
            {
                result.Add(branch.Name, string.Format("{0} ({1})", branch.Name, branch.Code));
            }

            return result;
        }

        /// <summary>
        /// Gets all the manufacturer names.
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllManufacturerNames()
        {
            Inventory.ProductManager productManager = new Inventory.ProductManager();
            return productManager.GetAllManufacturerNames();
        }

        /// <summary>
        /// Gets all online users.
        /// </summary>
        /// <returns></returns>
        public List<User> GetAllOnlineUsers()
        {
            UserManager userManager = new UserManager();
            return userManager.GetAllOnlineUsers();
        }

        /// <summary>
        /// Gets the user groups.
        /// </summary>
        /// <returns></returns>
        public List<UserGroup> GetAllUserGroups()
        {
            UserManager userManager = new UserManager();
            return userManager.GetAllUserGroups();
        }

        /// <summary>
        /// Gets all sales rep names
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllSalesRepNames()
        {
            SalesManager salesManager = new SalesManager();
            return salesManager.GetAllSalesRepNames();
        }

        public Dictionary<int, string> GetAllSaleStatus()
        {
            SalesManager salesManager = new SalesManager();
            return salesManager.GetAllSaleStatus();
        }

        /// <summary>
        /// Gets the assigned branches.
        /// </summary>
        /// <returns></returns>
        public List<Branch> GetAssignedBranches()
        {
            // Passes this user to the manager, whereas GetAllBranches lists every branch from
            // BranchList.
            var manager = new ValsaVexManager();
            return manager.GetAllBranches(this);
        }

        /// <summary>
        /// Gets the current invoice payment amount.
        /// </summary>
        /// <returns></returns>
        public decimal GetCurrentInvoicePaymentAmount()
        {
            // Reads straight from the attached Company, so Company must be set first. The value
            // returned is OutstandingAmount, not PaymentAmount.
            return this.Company.OutstandingAmount;
        }

        /// <summary>
        /// Gets the age of the invoice.
        /// </summary>
        /// <returns></returns>
        public int GetNoOfDaysOutstandingPayment()
        {
            // The day count comes from AccountManager and is based on the attached Company.
            Internal.AccountManager accountManager = new Internal.AccountManager();
            return accountManager.GetDaysOfOutstandingPayment(this.Company);
        }

        /// <summary>
        /// Gets the payment amount.
        /// </summary>
        /// <returns></returns>
        public decimal GetPaymentAmount()
        {
            return this.Company.PaymentAmount;
        }

        /// <summary>
        /// Validates the ip.
        /// </summary>
        /// <param name="ip">The ip.</param>
        /// <returns></returns>
        public bool ValidateIp(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                throw new ArgumentNullException("ip");
            }

            // The IP is checked against the allow list only when the user's group is network
            // restricted. An unrestricted group accepts any non-empty IP.
            var networkManager = new NetworkManager();
            if (networkManager.IsNetworkRestricted(this.GroupName))
            {
                if (!networkManager.IsIpAllowed(ip))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates the password.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public bool ValidatePassword(string password)
        {
            // Empty or null input fails at once, without a database call.
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            using (DataManager.CreateNoLockTransaction())
            {
                // Looks the user up by Username in a new client data context inside a no-lock
                // transaction. An unknown username returns false.
                DbRepository<Data.Usr> repository = new DbRepository<Data.Usr>(DbFactory.Instance.CreateClientDataContext());
                var user = repository.SelectSingle(Data.UsrPredicate.UsernameIs(this.Username));
                if (user == null) return false;
                // String equality here is ordinal, so the match is exact and case-sensitive.
                return user.Psw == password;
            }
        }

        /// <summary>
        /// Verifies the specified user's validity.
        /// </summary>
        /// <param name="ip">The ip address.</param>
        /// <returns>
        /// Returns an enumeration of verification with 0 as valid.
        /// </returns>
        public UserStatus Verify(string ip)
        {
            // Checks run in a fixed order and stop at the first failure: the company login flag,
            // then AccountManager.Verify, then ValidateIp. For example, a company with login
            // disallowed returns SystemDenied without calling the account check. Company must be
            // set, and an empty ip makes ValidateIp throw ArgumentNullException.
            if (!this.Company.IsLoginAllowed)
            {
                this.status = UserStatus.SystemDenied; 
                return this.status;
            }

            //verfiy user
            Internal.AccountManager accountManager = new Internal.AccountManager();
            // Any result other than None from the account check is stored and returned unchanged.
            status = accountManager.Verify(this);

            if (status != UserStatus.None)
            {
                return this.status;
            }

            if (!ValidateIp(ip))
            {
                this.status = UserStatus.IpRestriction; 
                return this.status;
            }

            // Verified is returned but not stored, so after success status and LoginError stay at
            // None from the account check.
            return UserStatus.Verified;
        }
    }
}
