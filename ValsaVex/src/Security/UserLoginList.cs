/*
 * Manages the logged-in sessions of one company code. It can switch a session to another account,
 * log users out by token, by name or by list, and build lists of current sessions. Session and
 * user rows come through SecurityDataManager, and tokens through AuthTokenList. InitManagers wires
 * both to one shared client context. After tokens are removed or reassigned, the company's
 * license-in-use counts are recounted from the remaining tokens and saved only when they differ.
 * Clearing or setting a user's LogTime and writing audit entries happen inside a TransactionScope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web;
using ValsaVex.Security.Data;

namespace ValsaVex.Security
{
    /// <summary>
    /// A user login list that is associated with a specified Company (code).
    /// </summary>
    /// <see cref="User"/>
    public class UserLoginList : BusinessManager
    {
        /// <summary>
        /// Both managers are created in InitManagers. They must exist before ShareClientContext
        /// runs, because the override writes to both.
        /// </summary>
        private SecurityDataManager dataManager;
        private AuthTokenList authTokenList;

        /// <summary>
        /// Uses the factory's client connection name as the company code.
        /// </summary>
        public UserLoginList() : this(Db.DbFactory.Instance.ClientConnectionName)
        {
        }

        public UserLoginList(string companyCode)
        {
            CompanyCode = companyCode;
            InitManagers();
        }

        /// <summary>
        /// ChangeUser reads CurrentUser.Branch and ScreenName, which this constructor hands to the
        /// base.
        /// </summary>
        public UserLoginList(User user, string screenName) : base(user, screenName)
        {
            CompanyCode = user.Company.Code;
            InitManagers();
        }

        /// <summary>
        /// The managers are built first. The data manager's own context is then pushed to the base
        /// and the token list, so all three work on one context.
        /// </summary>
        private void InitManagers()
        {
            dataManager = new SecurityDataManager();
            authTokenList = new AuthTokenList(CompanyCode);
            ShareClientContext(dataManager.ClientContext);
        }

        public string CompanyCode { get; set; }

        /// <summary>
        /// Extends the base behaviour by also pointing the data manager and the token list at the
        /// given context.
        /// </summary>
        public override void ShareClientContext(Db.CpContext clientContext)
        {
            base.ShareClientContext(clientContext);
            dataManager.ClientContext = clientContext;
            authTokenList.ShareClientContext(clientContext);
        }

        /// <summary>
        /// Counts this company's session rows that match all three predicates: the bypass flag
        /// equal to byPassToken, this company code, and additional license. The read runs inside
        /// the scope from DataManager.CreateNoLockTransaction.
        /// </summary>
        public int CountAdditionalCompanyTokens(bool byPassToken = false)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.CountUsrCookiesByPredicates(UsrCookiesPredicate.IsFromBypass(byPassToken),
                                                               UsrCookiesPredicate.CompanyCodeIs(CompanyCode),
                                                               UsrCookiesPredicate.IsAdditionalLicense());
            }
        }

        /// <summary>
        /// Moves an existing valid token to another account after checking that account's
        /// credentials. It updates the token, the license counts, both users' LogTime and the audit
        /// trail.
        /// </summary>
        public void ChangeUser(string token, string username, string password)
        {
            token.ThrowIfNullOrEmpty<ArgumentException>("token is null or empty");
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");
            password.ThrowIfEmpty<ArgumentException>("password is null or empty");

            var authToken = new AuthToken(token);
            if (!authToken.IsValid())
            {
                throw new ArgumentException(string.Format("token '{0}' is no longer valid", token));
            }
            var oldUsername = authToken.UserId;
            // The comparison ignores case, so switching to the name already on the token returns
            // without any change or audit entry.
            if (oldUsername.ToLower() == username.ToLower())
            {
                // The user is already logged into the system. There is no need to log them out and in again.
                return;
            }

            // No matching row, or a null result, ends with CpException before anything is
            // modified.
            var usrList = dataManager.GetUsrsByPredicates(UsrPredicate.UsernameIs(username),
                                                          UsrPredicate.PasswordIs(password));
            if (usrList == null || usrList.Count <= 0)
            {
                throw new CpException("user and password do not match");
            }

            // Single throws if more than one row matches the username and password.
            var newUser = usrList.Single();

            // Requires the stored Psw to equal the given password exactly, using ordinal,
            // case-sensitive string comparison.
            if (newUser.Psw != password)
            {
                throw new CpException("user and password do not match");
            }

            // From here on the stored UId is used, so audit text and CurrentUser carry the stored
            // spelling rather than the typed one.
            username = newUser.UId;
            var fullName = string.Format("{0} {1}", newUser.FNa, newUser.Sur);
            fullName = fullName.Trim();
            var groupName = newUser.UTy;

            // Local time shifted by the branch's TimeDifference in minutes. For example, 10:00
            // with a difference of 60 gives 11:00. The same value is written to the token and to
            // the new user's LogTime.
            var now = DateTime.Now.AddMinutes(CurrentUser.Branch.TimeDifference);

            // Removes tokens the new username already holds with the same bypass flag before this
            // token is reassigned to that name.
            authTokenList.RemoveUserTokens(username, authToken.IsBypass);

            authToken.UserId = newUser.UId;
            authToken.UserGroupName = newUser.UTy;
            authToken.LogTime = now;
            authToken.Save();

            // Bypass tokens never take part in license counting, so only a non-bypass switch
            // recounts.
            if (!authToken.IsBypass)
            {
                var totalLicenseUsed = authTokenList.CountCompanyTokens();
                var additionalLicenseUsed = authTokenList.CountAdditionalCompanyTokens();
                UpdateCompanyNoOfLicensesInUse(totalLicenseUsed, additionalLicenseUsed);
            }

            // The token save and the license update above happen outside this scope. Only the
            // LogTime changes and the audit entries roll back if an exception prevents Complete.
            using (var transactionScope = new TransactionScope())
            {
                // Single throws if the previous username has no row or has several.
                var oldUsr = dataManager.GetUsrsByPredicates(UsrPredicate.UsernameIs(oldUsername)).Single();
                oldUsr.LogTime = null;
                oldUsr.Save();

                newUser.LogTime = now;
                newUser.Save();

                #region Audit

                var auditText = string.Format("UserId:{0};Name:{1};GroupName:{2}", username, fullName, groupName);
                Auditor.Log(LogAction.ChangeUser, this.ScreenName, auditText, string.Empty);

                // The IP stays empty without an HttpContext or request. In that case the audit
                // text reads "User {name} logged in" with no " from {ip}" suffix.
                var clientIP = string.Empty;
                HttpContext current = HttpContext.Current;
                if (current != null && current.Request != null) 
                {
                    clientIP = current.Request.ServerVariables["REMOTE_HOST"];
                }
                // Moves the current user object to the new username, so later work under this
                // instance acts as that user.
                CurrentUser.Username = username;
                var cookieChangeText= string.Format("User {0} logged in",username);
                if (string.IsNullOrEmpty(clientIP) == false)
                {
                    cookieChangeText = string.Format("{0} from {1}", cookieChangeText, clientIP);
                }

                Auditor.Log(LogAction.LoginUser, this.ScreenName, cookieChangeText, string.Empty);


                #endregion


                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Logs out a single session. An invalid token is ignored silently. A bypass token is only
        /// removed: there is no recount, no LogTime change and no audit entry.
        /// </summary>
        public void Logout(AuthToken token)
        {
            ((object)token).ThrowIfNull<ArgumentNullException>("token");

            if (!token.IsValid()) return;

            authTokenList.RemoveToken(token.Value);
            if (token.IsBypass) return;


            var totalLicenseUsed = authTokenList.CountCompanyTokens();
            var additionalLicenseUsed = authTokenList.CountAdditionalCompanyTokens();
            UpdateCompanyNoOfLicensesInUse(totalLicenseUsed,additionalLicenseUsed);

            using (var transactionScope = new TransactionScope())
            {
                var userId = token.UserId;
                // SingleOrDefault tolerates a missing user, which skips the LogTime reset. The
                // Logout entry is still written, and more than one match throws.
                var userByName = dataManager.GetUsrsByPredicates(UsrPredicate.UsernameIs(userId)).SingleOrDefault();

                if (userByName != null)
                {
                    userByName.LogTime = null;
                    dataManager.ClientContext.SubmitChanges();
                }

                Log(LogAction.Logout, userId,"");

                transactionScope.Complete();
            }
        }


        /// <summary>
        /// Removes all tokens for the given names, recounts licenses, clears LogTime on every
        /// matching user with one SubmitChanges, and writes one audit entry such as
        /// "Usernames:ann,bob". An empty list returns before anything changes.
        /// </summary>
        public void Logout(IList<string> usernames)
        {
            ((object)usernames).ThrowIfNull<ArgumentNullException>("usernames");
            if (usernames.Count <= 0) return;
            authTokenList.RemoveUserTokens(usernames);

            var totalLicenseUsed = authTokenList.CountCompanyTokens();
            var additionalLicenseUsed = authTokenList.CountAdditionalCompanyTokens();

            UpdateCompanyNoOfLicensesInUse(totalLicenseUsed, additionalLicenseUsed);

            using (var transactionScope = new TransactionScope())
            {
                var users = dataManager.GetUsrsByPredicates(UsrPredicate.UsernamesAre(usernames));
                if (users != null && users.Count > 0)
                {
                    for (int i = 0, l = users.Count; i < l; i++)
                    {
                        users[i].LogTime = null;
                    }
                    dataManager.ClientContext.SubmitChanges();
                }

                var username = string.Format("Usernames:{0}", string.Join(",", usernames));
                Log(LogAction.LogoutUser, username,"");
                transactionScope.Complete();
            }
        }


        /// <summary>
        /// Same flow as the list overload for a single name, where a null or empty name does
        /// nothing. After the transaction, a non-blank licensegroupname also lowers the company's
        /// additional license usage by one.
        /// </summary>
        public void Logout(string username,string licensegroupname="")
        {
            if (string.IsNullOrEmpty(username)) return;
            authTokenList.RemoveUserTokens(username);

            var totalLicenseUsed = authTokenList.CountCompanyTokens();
            var additionalLicenseUsed = authTokenList.CountAdditionalCompanyTokens();

            UpdateCompanyNoOfLicensesInUse(totalLicenseUsed, additionalLicenseUsed);

            using (var transactionScope = new TransactionScope())
            {
                var users = dataManager.GetUsrsByPredicates(UsrPredicate.UsernameIs(username));
                if (users != null && users.Count > 0)
                {
                    for (int i = 0, l = users.Count; i < l; i++)
                    {
                        users[i].LogTime = null;
                    }
                    dataManager.ClientContext.SubmitChanges();
                }

                var usernamesLog = string.Format("Usernames:{0}", string.Join(",", username));
                Log(LogAction.LogoutUser,usernamesLog,"");
                transactionScope.Complete();
            }

            if (!string.IsNullOrWhiteSpace(licensegroupname))
            {
                UpdateLicenseGroupUsageAtLogoutByGroupName(licensegroupname);
            }
        }
        /// <summary>
        /// Reads AdditionalLicenseUsed from the current company and writes that value minus one to
        /// the WebUsers row whose LoginCode equals the company code. For example, 3 becomes 2. At 0
        /// nothing is written, so the stored value never goes below zero. Single throws unless
        /// exactly one row matches.
        /// </summary>
        private void UpdateLicenseGroupUsageAtLogoutByGroupName(string licensegroupname)
        {

            var company = Company.Current();
            var context = dataManager.Context;
            var additionalLicenseUsed = company.AdditionalLicenseUsed;
            if (additionalLicenseUsed > 0)
            {
                var licenseGroup = context.WebUsers.Where(t => t.LoginCode == company.Code)
                                                            .Single();
                licenseGroup.AdditionalLicenseUsed = additionalLicenseUsed - 1;
                dataManager.Context.SubmitChanges();
            }

        }

        /// <summary>
        /// Counts non-bypass sessions per branch and license type. A session with an empty
        /// LicenseGroupName is "FULL" and any other is "ADD". For example, a branch with two
        /// sessions without a group and one with a group gives two rows: FULL 2 and ADD 1. Sorting
        /// by branch name before grouping orders the groups by branch name, since GroupBy keeps the
        /// order of each key's first appearance. BranchName takes the maximum name in the group.
        /// </summary>
        public List<BranchUsage> GetBranchTotal()
        {
            var lastUsers = dataManager.GetUsrCookiesByPredicates(UsrCookiesPredicate.IsFromBypass(false),
                                                                  UsrCookiesPredicate.CompanyCodeIs(CompanyCode))
                .OrderBy(r => r.PsBranchName)
                .GroupBy(r => new { BranchCode = r.PsBranchId, LicenseType = string.IsNullOrEmpty(r.LicenseGroupName) ? "FULL" : "ADD" })
                .Select(gr => new BranchUsage
                {
                    BranchCode = gr.Key.BranchCode,
                    BranchName = gr.Max(x => x.PsBranchName),
                    LicenseType = gr.Key.LicenseType,
                    NoCurrentUsers = gr.Count()
                })
                .ToList();
            return lastUsers;
        }

        /// <summary>
        /// Builds the current-session list by combining session rows with user rows. Sessions with
        /// no matching user become placeholders with Id 0, which are then purged along with their
        /// tokens.
        /// </summary>
        public IList<User> ToList()
        {
            IList<UsrCookies> usrCookies;
            using (DataManager.CreateNoLockTransaction())
            {
                usrCookies =
                    dataManager.GetUsrCookiesByPredicates(UsrCookiesPredicate.IsFromBypass(false),
                                                          UsrCookiesPredicate.CompanyCodeIs(CompanyCode));

                // Returning inside the using block still disposes the scope, so no user lookup is
                // made when there are no sessions.
                if (usrCookies == null || usrCookies.Count == 0)
                {
                    return new List<User>();
                }
            }

            // Distinct here is case-sensitive, while the join below matches names ignoring case.
            var usernames = usrCookies.AsEnumerable().Select(d => d.PsUser).Distinct().ToList();
            IList<Usr> usrs;

            using (DataManager.CreateNoLockTransaction())
                usrs = dataManager.GetUsrsByPredicates(UsrPredicate.UsernamesAre(usernames));

            // This is a left join on lower-cased names. An unmatched session yields a User with Id
            // 0 and the session's Guid, which RemoveUnrecognisedUsers relies on. Sorting by
            // LastLogin descending before GroupBy keeps that order inside each group, so
            // FirstOrDefault takes Guid, LastLogin and LicenseType from the first element of the
            // sorted group.
            var lastUsers = (from cke in usrCookies.AsEnumerable()
                             join usr in usrs.AsEnumerable() on cke.PsUser.ToLower() equals usr.UId.ToLower() into tt
                             from d in tt.Select(d => new User
                             {
                                 Id = d.Id,
                                 Guid = cke.UsrCookieGuid,
                                 Username = d.UId,
                                 Firstname = d.FNa,
                                 Lastname = d.Sur,
                                 GroupName = d.UTy,
                                 LastLogin = d.LogTime,
                                 Branch = new Branch { Name = cke.PsBranchName},
                                 LicenseType = string.IsNullOrEmpty(cke.LicenseGroupName) ? "Full" : "Additional"
                             }).DefaultIfEmpty(new User
                             {
                                 Id = 0,
                                 Guid = cke.UsrCookieGuid,
                                 Username = cke.PsUser,
                                 Firstname = string.Empty,
                                 Lastname = string.Empty,
                                 GroupName = string.Empty,
                                 Branch = new Branch(),
                                 LastLogin = null,
                                 LicenseType = string.IsNullOrEmpty(cke.LicenseGroupName) ? "Full" : "Additional"
                             })
                             select d)
                             .OrderByDescending(d => d.LastLogin)
                             .GroupBy(d => new
                             {
                                 d.Id,
                                 d.Username,
                                 d.Firstname,
                                 d.Lastname,
                                 d.GroupName,
                                 d.Branch,

                             })
                             .Select(d => new User
                             {
                                 Id = d.Key.Id,
                                 Guid = d.Select(e => e.Guid).FirstOrDefault(),
                                 Username = d.Key.Username,
                                 Firstname = d.Key.Firstname,
                                 Lastname = d.Key.Lastname,
                                 GroupName = d.Key.GroupName,
                                 Branch = d.Key.Branch,
                                 LastLogin = d.Select(e => e.LastLogin).FirstOrDefault(),
                                 LicenseType = d.Select(e => e.LicenseType).FirstOrDefault()
                             }).ToList();

            lastUsers = RemoveUnrecognisedUsers(lastUsers);


            return lastUsers;
        }

        /// <summary>
        /// Placeholders with Id 0 and a Guid stand for sessions without a user row. Their tokens
        /// are removed by Guid. If no token was removed, the list comes back unchanged and license
        /// counts are untouched. Otherwise the placeholders are dropped, and users.Count becomes
        /// the total in use. For example, 5 entries with 2 placeholders purged save a total of 3.
        /// </summary>
        private List<User> RemoveUnrecognisedUsers(List<User> users)
        {
            if (users == null || users.Count == 0)
            {
                return users;
            }
            var unrecognised = users.Where(d => d.Id == 0 && d.Guid != null).ToList();
            if (unrecognised.Count <= 0)
            {
                return users;
            }
            var userGuid = unrecognised.Select(d => d.Guid).ToList();

            var removedTokenCount = authTokenList.RemoveTokens(userGuid);
            if (removedTokenCount == 0)
            {
                return users;
            }
            var unrecognisedCount = unrecognised.Count;
            for (var i = 0; i < unrecognisedCount; i++)
            {
                var item = unrecognised[i];
                users.Remove(item);
            }

                var additionalLicenseUsed = authTokenList.CountAdditionalCompanyTokens();
                UpdateCompanyNoOfLicensesInUse(users.Count, additionalLicenseUsed);

            return users;
        }

        /// <summary>
        /// Saves only when either count differs from the stored value. Stored 4 and 1 with new
        /// values 4 and 1 writes nothing, while 4 and 1 against new values 3 and 1 updates both
        /// fields and saves.
        /// </summary>
        private void UpdateCompanyNoOfLicensesInUse(int totalLicenseUsed, int additionalLicenseUsed)
        {
            var currentCompany = Company.Current();
            var shouldUpdateTotal = currentCompany.NoOfLicensesUsed != totalLicenseUsed;
            var shouldUpdateAdditional = currentCompany.AdditionalLicenseUsed != additionalLicenseUsed;
            if (shouldUpdateTotal || shouldUpdateAdditional)
            {
                currentCompany.NoOfLicensesUsed = totalLicenseUsed;
                currentCompany.AdditionalLicenseUsed = additionalLicenseUsed;
                currentCompany.Save();
            }
        }
    }
}
