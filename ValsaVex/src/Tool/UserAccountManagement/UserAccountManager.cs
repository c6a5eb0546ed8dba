/*
 * Runs the forgot-password flow over two data contexts: Context is queried for web users and reset
 * requests, and ClientContext for a company's SalesRepLists and Usrs. AcceptForgotPasswordRequest
 * resolves an email to one user and issues or reuses a pending key. ValidatePasswordResetRequest
 * checks that key, and ValidateAndResetPassword checks it again, writes the new password and marks
 * the request done. UpdateDBNames sets the shared DbFactory connection names from the login code
 * and is called before each ClientContext query. Failures come back as ErrorMsg text rather than
 * as exceptions, and unexpected exceptions are logged.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using ValsaVex.Db;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Tool.UserAccountManagement.Entity;
using ValsaVex.TextResource;
using ValsaVex.Tool.UserAccountManagement.Data;
using ValsaVex.Security;
using System.Configuration;

namespace ValsaVex.Tool.UserAccountManagement
{
    public class UserAccountManager:DataManager
    {
        /// <summary>
        /// Set only by the one-argument constructor; LogErrorInfo sends an empty string in its
        /// place when it is null.
        /// </summary>
        private string clientIpAddress { get; set; }
        #region Private variables
        SecurityDataManager securityManager = null;
        #endregion

        public UserAccountManager(string ClientIP)
        {
            this.clientIpAddress = ClientIP;
            securityManager = new SecurityDataManager();
        }

        public UserAccountManager()
        {
            securityManager = new SecurityDataManager();
        }

        
        /// <summary>
        /// To Update the Request Token Details
        /// </summary>
        public bool UpdatePasswordRequestTokenDetails(PasswordResetRequestData passwordrequestdetails)
        {
            var db = this.Context;
            var RequestToken = passwordrequestdetails.ValidationKey.ToString().Trim();
            // SingleOrDefault throws if two rows share the key and returns null when none matches,
            // which leads to a false result.
            var requestvalidationdetails = db.PasswordResetRequests
                                             .Where(PasswordResetRequestsPredicate.isRequestTokenValid(RequestToken))
                                             .SingleOrDefault();
            if (requestvalidationdetails != null && requestvalidationdetails.Id > 0)
            {
                // The row is marked done whatever its current pending or expired state; only the
                // key has to match.
                requestvalidationdetails.IsPending = false;
                requestvalidationdetails.UserActionDt = DateTime.Now;
                db.SubmitChanges();
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Looks up a request by key, ignoring case, and copies it into a PasswordResetRequestData,
        /// mapping UId to UserName; null comes back when no row matches, not the empty object built
        /// below.
        /// </summary>
        public PasswordResetRequestData ObtainPasswordRequestToken(string TokenValue)
        {
            var db = this.Context;
            var RequestValue = TokenValue;
            var securitydatamanager = new SecurityDataManager();
            var requestvalidationdetails = db.PasswordResetRequests
                                             .Where(PasswordResetRequestsPredicate.isRequestTokenValid(RequestValue))
                                             .SingleOrDefault();

            PasswordResetRequestData passreqdetails = new PasswordResetRequestData();
            if (requestvalidationdetails != null && requestvalidationdetails.Id > 0)
            {
                passreqdetails.Id = requestvalidationdetails.Id;
                passreqdetails.LoginCode = requestvalidationdetails.LoginCode;
                passreqdetails.UserName = requestvalidationdetails.UId;
                passreqdetails.ValidationKey = requestvalidationdetails.ValidationKey;
                passreqdetails.Email= requestvalidationdetails.Email;
                passreqdetails.HasExpired = requestvalidationdetails.HasExpired;
                passreqdetails.IsPending = requestvalidationdetails.IsPending;
                passreqdetails.RequestDt = requestvalidationdetails.RequestDt;
                var LoginCode = passreqdetails.LoginCode.Trim();
                securitydatamanager.getCompanyName(LoginCode);

                return passreqdetails;
            }
            return null;
        }

        /// <summary>
        /// For IOSApp Request to Reset Password
        /// </summary>
        public string IOSAppUserPasswordRequest(ValsaVex.Publicmodels.PublicModelInformation.UserDetails userdetails, string logincode)
        {
            // Each field is trimmed outside the try block, so only failures of the insert itself
            // turn into an empty result.
            var db = this.Context;
            var loginCode = logincode.Trim();
            var UId = userdetails.UserName.Trim();
            var firstname = userdetails.FirstName.Trim();
            var surname = userdetails.SurName.Trim();
            var email = userdetails.Email.Trim();

            try
            {
                // A new pending request is always created here, even when the user already has one
                // open, and the caller receives the text of the new key.
                var passwordresetrequest = new PasswordResetRequest
                {
                    Email = email.Trim(),
                    UId = UId.Trim(),
                    LoginCode = loginCode,
                    IsPending = true,
                    RequestDt = DateTime.Now,
                    UserActionDt = null,
                    ValidationKey = Guid.NewGuid()
                };
                db.PasswordResetRequests.InsertOnSubmit(passwordresetrequest);
                db.SubmitChanges();
                var validationkey = passwordresetrequest.ValidationKey;
                return validationkey.ToString();
            }
            catch (Exception)
            {
                // An empty string tells the caller that no request was stored.
                return string.Empty;
            }

        }

        /// <summary>
        /// Accept ForAppPasswordResetRequest
        /// </summary>
        public ForgotPasswordInfo AcceptForgotPasswordRequest(ForgotPasswordInfo passwordInfo)
        {
            // A null argument is replaced by a fresh object carrying the cannot-continue message,
            // so the caller always gets an object back.
            if (passwordInfo == null)
            {
                passwordInfo = new ForgotPasswordInfo();
                passwordInfo.ErrorMsg = apilibcommon.iospassowrdresetcantcontunue;
            }
            else
            {
                // The login code is checked before the email, so only the first missing value is
                // reported.
                if (string.IsNullOrEmpty(passwordInfo.LoginCode)) passwordInfo.ErrorMsg = apilibcommon.iospasswordlogincodeinvalid;
                else if (string.IsNullOrEmpty(passwordInfo.EmailId)) passwordInfo.ErrorMsg = apilibcommon.iospasswordemailidnotprovided;
            }

            if (!string.IsNullOrEmpty(passwordInfo.ErrorMsg)) return passwordInfo;

            // The login code must belong to some web user, matched without regard to case.
            if (!Context.WebUsers.Any(x => x.LoginCode.ToLower() == passwordInfo.LoginCode.ToLower()))
            {
                passwordInfo.ErrorMsg = "Invalid Company Login Code, Can't continue.";
                return passwordInfo;
            }

            // The login code is also looked up as a connection string name, and the request stops
            // if no entry of that name is configured.
            if (ConfigurationManager.ConnectionStrings[passwordInfo.LoginCode] == null)
            {
                passwordInfo.ErrorMsg = "Server exception while trying to access information for provided Login Code, Can't continue.";
                return passwordInfo;
            }
            // Sets the shared connection names before ClientContext is queried below.
            UpdateDBNames(passwordInfo.LoginCode);
            // Only reps that are not discontinued count, and the email is compared without regard
            // to case.
            var srlList = ClientContext.SalesRepLists.Where(x => (x.Email.ToLower() == passwordInfo.EmailId.ToLower() && x.Discontinued == false))
                                       .Select(x => new ResetPsw_SalesRep_Temp { Name = x.Name, Email = x.Email }).ToList();

            if (srlList == null || srlList.Count() == 0)
            {
                passwordInfo.ErrorMsg = "Invalid Email Id, Can't continue."; return passwordInfo;
            }
            else if (srlList.Count() > 1)
            {
                // multiple rep names i.e. multiple users mapped to same email id. 
                if (srlList.Select(x => x.Name).Distinct().ToList().Count > 1)
                {
                    // Several rows pass if they carry the same name: two rows both named 'X Y' go
                    // on, while 'X Y' and 'Z W' stop here.
                    passwordInfo.ErrorMsg = "Email Id mapped to multiple users, Can't continue.";
                    return passwordInfo;
                }
            }

            // After the checks above the list holds at least one row, and all its rows share one
            // name, so the first row stands for all of them.
            var srl = srlList.First();
            if (srl == null)
            {
                passwordInfo.ErrorMsg = "Invalid Email Id, Can't continue."; return passwordInfo;
            }

            // The user is found by joining FNa and Sur with one space and comparing the result to
            // the rep name without regard to case: FNa 'X' and Sur 'Y' give 'x y', which matches a
            // rep named 'X Y'.
            var usr = ClientContext.Usrs
                                .Where(x => (x.FNa + " " + x.Sur).ToLower() == srl.Name.ToLower())
                                .Select(x => new ResetPsw_Usr_Temp { FNa = x.FNa, UId = x.UId })
                                .FirstOrDefault();
            if (usr == null)
            {
                passwordInfo.ErrorMsg = "Unable to get User details. Can't continue.";
                return passwordInfo;
            }

            // first fetch pending request if exists 
            var passwordResetReq = Context.PasswordResetRequests
                                          .Where(x => x.LoginCode.ToLower() == passwordInfo.LoginCode.ToLower() &&
                                                 x.UId.ToLower() == usr.UId.ToLower() && x.HasExpired == false &&
                                                 x.IsPending == true).FirstOrDefault();

            // If user does not have any pending request then create request entry - active. 
            if (passwordResetReq == null)
            {
                // The stored Email is the address exactly as the caller sent it, and the key is
                // generated here rather than left to the column default.
                passwordResetReq = new PasswordResetRequest()
                {
                    IsPending = true,
                    LoginCode = passwordInfo.LoginCode,
                    RequestDt = DateTime.Now,
                    UId = usr.UId,
                    Email = passwordInfo.EmailId,
                    UserActionDt = null,
                    ValidationKey = Guid.NewGuid()
                };

                Context.PasswordResetRequests.InsertOnSubmit(passwordResetReq);
                Context.SubmitChanges();
            }

            // The returned key belongs to the pending, unexpired request that was found or
            // created, so a repeat call made before the key is used returns the same key.
            passwordInfo.FirstName = usr.FNa;
            passwordInfo.UserId = usr.UId;
            passwordInfo.ValidationKey = passwordResetReq.ValidationKey.ToString();
            return passwordInfo;
        }


        /// <summary>
        /// Validate Request Key For Reset Password Script via WebApp
        /// </summary>
        public PasswordResetInfo ValidatePasswordResetRequest(PasswordResetInfo info)
        {
            try
            {
                // Looks up by key only, ignoring the login code; the checks below run in order, so
                // a request that is both done and expired is reported as not pending.
                var keyFinder = Context.PasswordResetRequests.Where(x => x.ValidationKey.ToString().ToLower() == info.ValidationKey.ToLower())
                                         .FirstOrDefault();
                if (keyFinder == null)
                {
                    info.ErrorMsg = "Unable to find Password reset request details, Can't continue.";
                }
                else if (keyFinder.IsPending == false)
                {
                    info.ErrorMsg = "No pending request found, Can't continue.";
                }
                else if (keyFinder.HasExpired == true)
                {
                    info.ErrorMsg = "Password reset request has got expired, Can't continue.";
                }

                if (!string.IsNullOrEmpty(info.ErrorMsg)) return info;

                // On success the login code and key are replaced by the stored values, which
                // ValidateAndResetPassword later needs to match.
                info.UserName = keyFinder.UId;
                info.LoginCode = keyFinder.LoginCode;
                info.ValidationKey = keyFinder.ValidationKey.ToString();
                info.IsKeyValidAndPending = true;
            }
            catch (Exception ex)
            {
                // Any failure ends here, for example a null ValidationKey making ToLower throw;
                // the flag is cleared and the error is logged under whatever login code info held
                // at that point.
                info.IsKeyValidAndPending = false;
                info.ErrorMsg = "Server exception while validating your Password request. Can't continue.";
                LogErrorInfo(info.LoginCode, "System", $"Exception while Validating Password Request - {ex.Message}");
            }
            return info;
        }

        /// <summary>
        /// Validate request key and updated user password via WebApp
        /// </summary>
        public PasswordResetInfo ValidateAndResetPassword(PasswordResetInfo info)
        {
            try
            {
                // Unlike ValidatePasswordResetRequest, the key must also belong to the given login
                // code, which is trimmed and compared without regard to case.
                var keyFinder = Context.PasswordResetRequests.Where(x => x.ValidationKey.ToString().ToLower() == info.ValidationKey.ToLower() &&
                                                     x.LoginCode.ToLower() == info.LoginCode.Trim().ToLower()).FirstOrDefault();
                if (keyFinder == null || keyFinder.IsPending == false || keyFinder.HasExpired == true)
                {
                    // Missing, done and expired requests all get the same message.
                    info.ErrorMsg = "Invalid Login code/Request. Can't continue.";
                    return info;
                }

                UpdateDBNames(info.LoginCode);
                // Distinct is applied before counting, so duplicate rows with one rep name count
                // once; the email used is the one stored with the request, not one sent by the
                // caller.
                var srlUsrList = ClientContext.SalesRepLists
                                     .Where(x => (x.Email.ToLower() == keyFinder.Email.ToLower() && x.Discontinued == false))
                                    .Select(x => x.Name).Distinct().ToList();
                if (srlUsrList == null || srlUsrList.Count == 0)
                {
                    info.ErrorMsg = $"Email Id '{keyFinder.Email}' not found to be mapped to any user, Can't continue.";
                    return info;
                }
                else if (srlUsrList.Count() > 1)
                {
                    info.ErrorMsg = $"Email Id mapped to multiple users, Can't continue.";
                    return info;
                }

                var srlUsr = srlUsrList[0];
                // Uses the same FNa, space, Sur match as AcceptForgotPasswordRequest.
                var usr = ClientContext.Usrs.Where(x => (x.FNa + " " + x.Sur).ToLower() == srlUsr.ToLower()).FirstOrDefault();
                if (usr == null)
                {
                    info.ErrorMsg = "User details not found. Can't continue.";
                    return info;
                }

                // The web user row for the login code decides how the password is stored.
                var c = Context.WebUsers
                               .Where(x => x.LoginCode.ToLower() == info.LoginCode.ToLower()).FirstOrDefault();
                if (c == null)
                {
                    info.ErrorMsg = "Login Code not found. Can't continue.";
                    return info;
                }

                // With no ApiBaseUri the password is stored as given; otherwise it is lower-cased
                // with invariant rules and stored as SHA512 hash text, so 'Abc' and 'abc' give the
                // same stored value.
                if (String.IsNullOrEmpty(c.ApiBaseUri))
                {
                    usr.Psw = info.Password;
                }
                else
                {

                    usr.Psw = ValsaVex.Tool.Helper.HashValueHelper.ObtainHashValueText(info.Password.ToLowerInvariant(),
                                                                                        GlobalEnumeration.HashAlgorithm.SHA512);
                }
               

                // Marking the request done here makes the same key fail both validation methods
                // afterwards.
                keyFinder.IsPending = false;
                keyFinder.UserActionDt = DateTime.Now;

                // Update Usr & PasswordResetRequest
                usr.Save();
                keyFinder.Save();

                // One more time re-save without any change to avoid concurrency issue
                ClientContext.SubmitChanges();
                Context.SubmitChanges();
            }
            catch (Exception ex)
            {
                // IsKeyValidAndPending keeps whatever the caller passed, so only ErrorMsg tells
                // the caller that the reset failed.
                info.ErrorMsg = "Server exception while updating your Password information. Can't continue.";
                LogErrorInfo(info.LoginCode, "System", $"Exception while Validating & Resetting Password Request - {ex.Message}");
            }
            return info;
        }

        /// <summary>
        /// Always resets the default connection name to PSUsers; the client connection name changes
        /// only when a non-blank name is given, and otherwise the previous one on the shared
        /// instance stays.
        /// </summary>
        private void UpdateDBNames(string ClientDBName = "")
        {
            DbFactory.Instance.DefaultConnectionName = "PSUsers";
            if (ClientDBName.Trim().Length > 0) DbFactory.Instance.ClientConnectionName = ClientDBName;
        }

        /// <summary>
        /// Swallows any logging failure, so a broken log never replaces the error message already
        /// set for the caller.
        /// </summary>
        private void LogErrorInfo(string company, string userName, string diagnostic)
        {
            try
            {
                var er = new ValsaVex.LogError.ErrorManager();
                er.AddToErrorLog(company, userName, diagnostic, "", this.clientIpAddress ?? "", "", "", "", false, "");
            }
            catch (Exception)
            {
                // ignore
            }
        }
    }
}
