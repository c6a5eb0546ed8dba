/*
 * Business-level operations built on a ValsaVexDataManager and a SecurityDataManager. Init creates
 * both on construction and points them at one client context, and ShareClientContext can later
 * swap that context on both. File uploads and deletions run the database change and its audit log
 * entry inside one TransactionScope. Other methods look up branches, companies, quotas, menus and
 * website links, and check flags for the current user's company login code. WebUsers and
 * ValsavexWebSiteAdd data is read through the data manager's Context, while client data goes
 * through ClientContext.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Transactions;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Sales.Data;


namespace ValsaVex
{
    public class ValsaVexManager : BusinessManager
    {
        /// <summary>
        /// Created in Init; its ClientContext is also handed to securityDataManager so both work on
        /// one context.
        /// </summary>
        private ValsaVexDataManager dataManager;

        private ValsaVex.Security.SecurityDataManager securityDataManager;

        public ValsaVexManager()
        {
            this.Init();
        }

        public ValsaVexManager(ValsaVex.Security.User user)
            : base(user)
        {
            this.Init();
        }

        public ValsaVexManager(ValsaVex.Security.User user, string screenName)
            : base(user, screenName)
        {
            this.Init();
        }

        /// <summary>
        /// Both managers must receive the same context so that work done through either is
        /// submitted by one DataContext.
        /// </summary>
        public override void ShareClientContext(CpContext clientContext)
        { 
            this.dataManager.ClientContext = clientContext;
            this.securityDataManager.ClientContext = clientContext;
        }        

        /// <summary>
        /// Validates type, reference and path (name and description may be null), defaults who to
        /// CurrentUser, then inserts an UploadList row and writes an Upload audit entry. Both
        /// writes are committed together or not at all.
        /// </summary>
        public void AddUploadFile(string type, string reference, string name, string description, int size, string path, ValsaVex.Security.User who = null)
        {
            #region Validation
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(type, "type is null or empty");
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(reference, "reference is null or empty");
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(path, "path is null or empty");
            who = who == null ? this.CurrentUser : who;
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(who, "who");
            #endregion

            // The default scope joins any ambient transaction. If anything throws before Complete,
            // disposing the scope rolls back both the insert and the audit log.
            using (var ts = new TransactionScope())
            {
                #region Add to DB
                UploadList item = new UploadList()
                {
                    ResourceType = type,
                    ResourceReference = reference,
                    SubmittedName = name,
                    Description = description,
                    FileSize = Convert.ToDecimal(size),
                    FilePath = path,
                    FileSubmitDate = DateTime.Now.AddMinutes(who.TimeDifferenceInMinutes)
                };

                CpContext context = this.dataManager.ClientContext;

                context.UploadLists.InsertOnSubmit(item);
                context.SubmitChanges();

                string description2 = string.Format("type:{0},ref:{1},name:{2},desc:{3},size:{4}",
                    type, reference, name, description, Convert.ToString(size));
                // The auditor is pointed at the same context, so its log write goes through the
                // same connection and transaction as the insert.
                Auditor.ClientContext = context;
                Auditor.Log(LogAction.Upload, this.ScreenName, description2, string.Empty, who);

                ts.Complete();
                #endregion
            }
        }

        /// <summary>
        /// Deletes every UploadList row stored under path, logs each deletion, and clears any
        /// branch or company logo reference to the deleted rows. If the lookup returns an empty
        /// list, nothing is deleted or logged and the scope still completes.
        /// </summary>
        public void DeleteUploadFile(string path, ValsaVex.Security.User who = null)
        {
            #region Validation
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(path, "path is null or empty");
            who = who == null ? this.CurrentUser : who;
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(who, "who");
            #endregion

            // The rows are loaded before the scope opens; only the null result is rejected here.
            List<ValsaVex.Data.UploadList> items = this.dataManager.GetUploadListsByFilePath(path);
            ExtensionMethods.ThrowIfNull<ArgumentException>(items, "invalid file path");
            using (var ts = new TransactionScope())
            {
                #region Delete
                CpContext context = this.dataManager.ClientContext;
                // The deletes are submitted before the loop, so each audit entry below describes a
                // row that has already been removed.
                context.UploadLists.DeleteAllOnSubmit<UploadList>(items);
                context.SubmitChanges();

                //Audit Logging
                for (int i = 0; i < items.Count; i++)
                {
                    UploadList ul = items[i];
					
                    Auditor.ClientContext = context;
                    string description = string.Format("uid:{0},filepath:{1},name:{2},size:{3},desc:{4}",
                        Convert.ToString(ul.Uid), ul.FilePath, ul.SubmittedName, Convert.ToString(ul.FileSize), ul.Description);
                    Auditor.Log(LogAction.DeleteFile, this.ScreenName, description, string.Empty, who);

                    // Each call looks up references to this Uid and, when one exists, submits its
                    // own update on the same client context, still inside this scope.
                    this.RemoveBranchLogo(ul.Uid);
                    this.RemoveCompanyLogo(ul.Uid);
                }
				
                ts.Complete();
                #endregion
            }		
        }
		
        /// <summary>
        /// Validates both arguments, obtains the auth GUID from the auditor, then writes a "LOGIN
        /// USER" audit entry. If the log call throws, the GUID is not returned.
        /// </summary>
        public System.Guid GenerateAuthId(ValsaVex.Security.User who, string ip)
        {
            if (who == null) { throw new System.ArgumentNullException("who"); }
            if (string.IsNullOrEmpty(ip)) { throw new System.ArgumentNullException("ip"); }
            System.Guid result = Auditor.GetAuthId(who, ip);

            string actionText = "LOGIN USER";
            string screenText = "LOGINASPX";
            string descText = string.Format("User {0} logged in from IP: {1}", who.Username, ip);
            string refText = string.Format("Login Attempted {0}", who.Username);
            Auditor.Log(actionText, screenText, descText, refText, who);

            return result;
        }

        /// <summary>
        /// Unlike the IP overload, this one does not validate its arguments. The device details
        /// fill the "IP" slot of the audit description.
        /// </summary>
        public System.Guid GenerateAuthId(ValsaVex.Security.User who, string devicedetails, string licensegroupname)
        {
            System.Guid result = Auditor.GetAuthId(who, devicedetails, licensegroupname);

            string actionText = "IOS USER";
            string screenText = "IOS BRANCH";
            string descText = string.Format("User {0} logged in from IP: {1}", who.Username, devicedetails);
            string refText = string.Format("Login Attempted {0}", who.Username);
            Auditor.Log(actionText, screenText, descText, refText, who);

            return result;
        }
		
        /// <summary>
        /// Branches are matched by the user's Fullname, not by username. A null or empty lookup
        /// returns an empty list, never null.
        /// </summary>
        public List<Branch> GetAllBranches(ValsaVex.Security.User user)
        {
            if (user == null) { throw new System.ArgumentNullException("user"); }
            List<SalesRepList> list = this.dataManager.GetAllBranchesByFullname(user.Fullname);

            List<Branch> list2 = new List<Branch>();
            if (list == null || list.Count == 0) { return list2; }

            foreach (SalesRepList item in list)
            {
                list2.Add(item.ToBranch());
            }
            return list2;
        }

        public Branch GetBranch(string code)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(code, "code is null or empty");
            // The selector projects each matching SalesRepList row straight to a Branch inside the
            // query.
            return this.dataManager.GetFromSalesRepListByCode<Branch>(SalesRepListsSelector.GetBranch(), code);
        }

        public string GetBranchName(string code)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(code, "code is null or empty");
            return this.dataManager.GetFromSalesRepListByCode<string>(SalesRepListsSelector.GetBranchName(), code);
        }

        public Branch GetBranchByName(string name)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(name, "name is null or empty");
            SalesRepList item = this.dataManager.GetBranchByName(name);
            if (item == null) { return null; }
            return item.ToBranch();
        }

        public Company GetCompany(string code)
        {
            // Only null is rejected here, so an empty code still reaches the lookup.
            ExtensionMethods.ThrowIfNull<ArgumentNullException>(code, "code");
            ValsaVex.Security.Data.WebUsers item = this.dataManager.GetCompany(code);
            return item.ToCompany();
        }

        public Setup CompanySetup()
        {
            return this.dataManager.GetSetupCompany();
        }
		
        public int GetCompanyUsedQuota(string code)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(code, "code is null or empty");
            // Caps the result at int.MaxValue; for example, 3,000,000,000 becomes 2,147,483,647.
            // Smaller and negative values pass through unchanged.
            return (int)Math.Min(this.dataManager.GetCompanyUsedQuota(code), int.MaxValue);
        }

        public int GetCompanyDiskQuota(string code)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(code, "code is null or empty"); 
            // The quota is converted from megabytes to bytes, with the cast to long made before
            // multiplying so the product cannot overflow int. Anything from 2048 MB up is capped
            // at 2,147,483,647, and 1024 MB gives 1,073,741,824.
            long quota = (long)this.dataManager.GetCompanyDiskQuota(code) * 1024 * 1024;
            return (int)Math.Min(quota, int.MaxValue);
        }		
		
        /// <summary>
        /// Requires a valid mainMenuId and a current user whose company has both a login code and
        /// an industry code. It reads the report URL and the sub-menu rows under separate no-lock
        /// scopes, then builds menus with that URL.
        /// </summary>
        public List<Menu> GetSubMenusByMainMenuId(int mainMenuId)
        {
            ExtensionMethods.ThrowIfEmpty<ArgumentException>(mainMenuId, "invalid mainMenuId");
            ExtensionMethods.ThrowIfNull<InvalidOperationException>(this.CurrentUser, "user detail is not available");
            ExtensionMethods.ThrowIfNull<InvalidOperationException>(this.CurrentUser.Company, "user's company detail is not available");
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(this.CurrentUser.Company.Code, "user's company login code is not available");
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(this.CurrentUser.Company.IndustryCode, "user's company industry code is not available");

            string code = this.CurrentUser.Company.Code;
            string industryCode = this.CurrentUser.Company.IndustryCode;

            // This runs its own WebUsers query before either scope below is opened.
            bool isTimesheetFIOnly = this.IsTimesheetFIOnly();

            var reportUrl = string.Empty;
            // The scope is only used to read under ReadUncommitted; it is never completed because
            // nothing is written.
            using (DataManager.CreateNoLockTransaction())
            {
                reportUrl = this.securityDataManager.GetReportUrl(code);
            }

            using (DataManager.CreateNoLockTransaction())
            {
                List<SubMenuItems> items;
                // The three-argument overload is used only when the flag is true, so it always
                // receives true.
                if (isTimesheetFIOnly)
                {
                    items = this.dataManager.GetSubMenuItemsFor(mainMenuId, industryCode, isTimesheetFIOnly);
                }
                else
                {
                    items = this.dataManager.GetSubMenuItemsFor(mainMenuId, industryCode);
                }

                // ToMenus runs before the scope is disposed, so any query it triggers still reads
                // under ReadUncommitted.
                return items.ToMenus(reportUrl);
            }
        }

        /// <summary>
        /// Returns the eight fixed keys mapped to the stored values for the given language, or an
        /// empty dictionary when there is no row for that language.
        /// </summary>
        public Dictionary<string, string> GetWebsiteLinks(string language = "en")
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            ValsavexWebSiteAdd item = this.dataManager.GetValsavexWebSiteAdd(language);
            if (item == null) { return dict; }

            dict.Add("Home", item.Home);
            dict.Add("ContactUs", item.ContactUs);
            dict.Add("VideoTraining", item.VideoTraining);
            dict.Add("PcSetup", item.PcSetup);
            dict.Add("AppForms", item.AppForms);
            dict.Add("UpgradeNotice", item.UpgradeNotice);
            dict.Add("TermsAndCond", item.TermsAndCond);
            dict.Add("CompAd", item.CompAd);
            return dict;
        }

        public bool IsValidBranchCode(string code)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(code, "code is null or empty");
            // Returns true when the count returned for this code is greater than zero.
            return this.dataManager.CountDiscontinuedSalesRepListByPCode(code) > 0;
        }

        public bool IsXeroActivated()
        {
            ExtensionMethods.ThrowIfNull<InvalidOperationException>(this.CurrentUser, "current user is not set");
            ExtensionMethods.ThrowIfNull<InvalidOperationException>(this.CurrentUser.Company, "current user company is not set");
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(this.CurrentUser.Company.Code, "current user company logincode is not set");
            var code = this.CurrentUser.Company.Code;
            CpContext context = this.dataManager.Context;
            // Runs through Context, the WebUsers side, not the client context. No matching row
            // yields false, and more than one match makes SingleOrDefault throw
            // InvalidOperationException.
            bool x = context.WebUsers.Where(WebUsersPredicate.LoginCodeIs(code)).Select(WebUsersSelector.GetEnableXero()).SingleOrDefault();
            return x;
        }

        /// <summary>
        /// Clears the branch logo reference pointing at upload id. The lookup's result is stored in
        /// count and used as the SalesRepList Code; a value of 0 or less means no branch uses this
        /// upload.
        /// </summary>
        public void RemoveBranchLogo(int id)
        {
            ExtensionMethods.ThrowIfEmpty<ArgumentException>(id, "id is invalid");
            int count = this.dataManager.GetSalesRepListCodeByBranchLogoUploadListId(id);
            if (count <= 0) { return; }

            SalesRepList oldItem = new SalesRepList() { Code = count, BranchLogoUploadListId = null };
            SalesRepList item = new SalesRepList() { Code = count, BranchLogoUploadListId = id };

            CpContext context = this.dataManager.ClientContext;
            // Attach takes the current state first and the original second. SubmitChanges
            // therefore writes BranchLogoUploadListId as null where it was id, without loading the
            // row first.
            context.SalesRepLists.Attach(oldItem, item);
            context.SubmitChanges();
        }
        /// <summary>
        /// Same pattern as RemoveBranchLogo for the Setup row found by CoName; a null or empty
        /// CoName means no company logo uses this upload.
        /// </summary>
        public void RemoveCompanyLogo(int id)
        {
            ExtensionMethods.ThrowIfEmpty<ArgumentException>(id, "id is invalid");
            string coName = this.dataManager.GetSetupCoNameByCoLogoUploadListId(id);
            if (string.IsNullOrEmpty(coName)) { return; }

            Setup oldItem = new Setup() { CoName = coName, CoLogoUploadListId = null };
            Setup item = new Setup() { CoName = coName, CoLogoUploadListId = id };

            CpContext context = this.dataManager.ClientContext;
            // As above, the first object is the new state (logo reference null) and the second is
            // the original (logo reference id).
            context.Setups.Attach(oldItem, item);
            context.SubmitChanges();
        }

        /// <summary>
        /// Checks only the first Setup row. It returns true when any of its twelve owner, admin,
        /// accounts or IT name, email and telephone fields is null or whitespace, and false when
        /// there is no Setup row or all twelve are filled.
        /// </summary>
        public bool CheckContactInformation()
        {
            bool isnull = false;
            Setup item = this.dataManager.ClientContext.Setups.Take(1).FirstOrDefault<Setup>();
            if (item != null)
            {
                if (
                    (string.IsNullOrWhiteSpace(item.CompanyOwnerUserName)) ||
                    (string.IsNullOrWhiteSpace(item.CompanyOwnerEmail)) ||
                    (string.IsNullOrWhiteSpace(item.CompanyOwnerTel)) ||
                    (string.IsNullOrWhiteSpace(item.PaimaryAdminUserName)) ||
                    (string.IsNullOrWhiteSpace(item.PaimaryAdminEmail)) ||
                    (string.IsNullOrWhiteSpace(item.PaimaryAdminTel)) ||
                    (string.IsNullOrWhiteSpace(item.AccountsUserName)) ||
                    (string.IsNullOrWhiteSpace(item.AccountsEmail)) ||
                    (string.IsNullOrWhiteSpace(item.AccountsTel)) ||
                    (string.IsNullOrWhiteSpace(item.ITUserName)) ||
                    (string.IsNullOrWhiteSpace(item.ITEmail)) ||
                    (string.IsNullOrWhiteSpace(item.ITTel))
                   )
                {
                    isnull = true;
                }
            }

            return isnull;
        }

        /// <summary>
        /// Returns true only when the current company's WebUsers row matches the
        /// IsTimesheetOnly(true) filter and also has IsTimesheetOnly set to true. No match gives
        /// false, and more than one match makes SingleOrDefault throw.
        /// </summary>
        public bool IsTimesheetFIOnly()
        {
            bool isTimesheetFiOnly = false;

            ExtensionMethods.ThrowIfNull<InvalidOperationException>(this.CurrentUser, "current user is not set");
            ExtensionMethods.ThrowIfNull<InvalidOperationException>(this.CurrentUser.Company, "current user company is not set");
            ExtensionMethods.ThrowIfNullOrEmpty<InvalidOperationException>(this.CurrentUser.Company.Code, "current user company logincode is not set");
            var code = this.CurrentUser.Company.Code;
            ValsaVex.Security.Data.WebUsers user = this.dataManager.Context.WebUsers
                .Where(ValsaVex.Security.Data.WebUsersPredicate.LoginCodeIs(code))
                .Where(ValsaVex.Security.Data.WebUsersPredicate.IsTimesheetOnly(true))
                .SingleOrDefault();

            if (user != null)
            {
                // A null IsTimesheetOnly value counts as false.
                if (user.IsTimesheetOnly.HasValue)
                {
                    if (user.IsTimesheetOnly.Value)
                    {
                        isTimesheetFiOnly = true;
                    }
                }
            }
            return isTimesheetFiOnly;
        }

        /// <summary>
        /// Runs from every constructor. dataManager must exist before the last line, whose read of
        /// ClientContext creates the client context that both managers then share.
        /// </summary>
        private void Init()
        {
            this.dataManager = new ValsaVexDataManager();
            this.securityDataManager = new ValsaVex.Security.SecurityDataManager();
            this.securityDataManager.ClientContext = this.dataManager.ClientContext;
        }
    }
}
