/*
 * Runs the email-verification and activation flow for a newly registered company. It reads and
 * updates PendingUserValidation, UsrMain, UserSalesReplist and WebUsers rows through the inherited
 * Context. GetValidationKey and FetchEmailDetails supply the key and values for the verification
 * email. When the key comes back, InitiateAccountActivateProcess checks it and prefills a
 * ClientRegVerificationInfo. ValidateAndActivateClientDB then repeats those checks and, inside one
 * TransactionScope, creates the WebUsers row, marks the pending row activated and configures the
 * new client. Login codes are compared case-insensitively throughout, and failures are reported
 * mainly as message strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Security;
using ValsaVex.Tool.CompanyRegistration.Data;
using ValsaVex.Security.Data;
using ValsaVex.Tool.ConfigureNewClients;
using ValsaVex.Tool.GlobalAppSettings;
using System.Transactions;
using ValsaVex.Tool.CompanyRegistration.Entity;
using ValsaVex.Publicmodels.PublicModelInformation;

namespace ValsaVex.Tool.CompanyRegistration
{
    public class CompanyRegistrationService : DataManager
    {
        private SecurityDataManager securityManager;

        public CompanyRegistrationService()
        {
            securityManager = new SecurityDataManager();
        }

        #region Account activation stuffs

        /// <summary>
        /// Returns the ValidationValue GUID, as a string, from the PendingUserValidation row for
        /// this login code with the latest DateCreated, so the newest of several rows wins. Returns
        /// an empty string when no row matches or the query throws.
        /// </summary>
        public string GetValidationKey(string LoginCode)
        {
            string resultKey = "";
            try
            {
                PendingUserValidation item = Context.PendingUserValidation
                    .Where(x => x.LoginCode.ToLower() == LoginCode.ToLower())
                    .OrderByDescending(x => x.DateCreated)
                    .FirstOrDefault();
                if (item != null)
                {
                    resultKey = item.ValidationValue.ToString();
                }
            }
            catch (Exception)
            {
            }
            return resultKey;
        }

        /// <summary>
        /// Returns an empty string when a resend is allowed; otherwise it returns the message of
        /// the first check that fails. The checks, in order: an unactivated pending row must exist
        /// for the code, a UserSetup row must exist for it, and that row's email must equal
        /// EmailId, ignoring case and surrounding spaces.
        /// </summary>
        public string CanResendVerificationEmail(string LoginCode, string EmailId)
        {
            string errStr = "";
            if (!AnyRequestPendingForEmailVerification(LoginCode))
            {
                errStr = "No Account verification pending against provided company short name.";
            }
            else
            {
                // Only the UserSetup row with the latest CreatedTimeStamp is compared against the
                // supplied email.
                var checkUSC = Context.UserSetup
                    .Where(x => x.LoginCode.ToLower() == LoginCode.ToLower())
                    .OrderByDescending(x => x.CreatedTimeStamp)
                    .FirstOrDefault();
                if (checkUSC == null)
                {
                    errStr = "Invalid company short name.";
                }
                else if (checkUSC.Email.Trim().ToLower() != EmailId.Trim().ToLower())
                {
                    errStr = "Invalid Email id provided.";
                }
            }

            return errStr;
        }
        /// <summary>
        /// Collects the name/value pairs for the verification email. When a row is missing, the
        /// list holds one "error" entry, checked in the order pending row, sales rep, main user.
        /// Otherwise it holds nine entries in the fixed order below.
        /// </summary>
        public List<KeyValuePair<string, string>> FetchEmailDetails(string LoginCode, string EmailId)
        {
            // The code is lowered and trimmed once here, and each query lowers and trims the
            // stored value, so an input of "ABC " matches a stored "abc".
            LoginCode = LoginCode.ToLower().Trim();
            List<KeyValuePair<string, string>> resultList = new List<KeyValuePair<string, string>>();
            var item = Context.PendingUserValidation
                .Where(x => x.LoginCode.ToLower().Trim() == LoginCode)
                .OrderByDescending(x => x.Id)
                .FirstOrDefault();
            // Only sales-rep rows flagged Discontinued are considered, and the one with the
            // highest Code is used.
            var srItem = Context.UserSalesReplist
                .Where(x => x.Discontinued && x.LoginCode.ToLower().Trim() == LoginCode)
                .OrderByDescending(x => x.Code)
                .FirstOrDefault();
            var mainUser = Context.UsrMain
                .Where(x => x.LoginCode.ToLower().Trim() == LoginCode)
                .OrderByDescending(x => x.ID)
                .FirstOrDefault();

            if (item == null)
            {
                resultList.Add(new KeyValuePair<string, string>("error", "Unable to fetch Pending verification list."));
            }
            else if (srItem == null)
            {
                resultList.Add(new KeyValuePair<string, string>("error", "Unable to fetch SalesRep details for specified short name."));
            }
            else if (mainUser == null)
            {
                resultList.Add(new KeyValuePair<string, string>("error", "Unable to fetch User details for specified short name."));
            }
            else
            {
                resultList.Add(new KeyValuePair<string, string>("CompanyName", item.CompanyName));
                resultList.Add(new KeyValuePair<string, string>("ShortCompanyName", item.LoginCode));
                resultList.Add(new KeyValuePair<string, string>("FirstName", mainUser.FNa));
                resultList.Add(new KeyValuePair<string, string>("LastName", mainUser.Sur));
                resultList.Add(new KeyValuePair<string, string>("ContactEmail", srItem.Email));
                resultList.Add(new KeyValuePair<string, string>("Password", item.Password));
                // BranchName takes the same pending-row CompanyName value as the CompanyName
                // entry.
                resultList.Add(new KeyValuePair<string, string>("BranchName", item.CompanyName));
                resultList.Add(new KeyValuePair<string, string>("ValidationKey", item.ValidationValue.ToString()));
                resultList.Add(new KeyValuePair<string, string>("RegType", item.RegType));
            }

            return resultList;
        }
        /// <summary>
        /// True when at least one PendingUserValidation row for the code, ignoring case, still has
        /// IsActivated false; activated rows never count.
        /// </summary>
        public bool AnyRequestPendingForEmailVerification(string LoginCode)
        {
            bool result = Context.PendingUserValidation.Where(x => x.LoginCode.ToLower() == LoginCode.ToLower() && x.IsActivated == false).FirstOrDefault() != null;
            return result;
        }

        /// <summary>
        /// Returns an empty string on success, or an error message. The pending row is found by
        /// ValidationKey alone, so its LoginCode must then equal info.LoginCode, and no WebUsers
        /// row may exist for it. These checks stop a key from activating a different company or
        /// activating the same one twice.
        /// </summary>
        public string ValidateAndActivateClientDB(ClientRegVerificationInfo info, string clientIP)
        {
            string errStr = "";
            try
            {
                var pendingItem = Context.PendingUserValidation
                    .Where(x => x.ValidationValue.ToString().ToLower() == info.ValidationKey.ToLower())
                    .FirstOrDefault();
                // The main user must match both the login code and MainUserId, with the highest ID
                // taken; during activation its password is replaced with info.Password.
                var mainUserItem = Context.UsrMain
                    .Where(x => x.LoginCode.ToLower() == info.LoginCode.ToLower() && x.UId.ToLower() == info.MainUserId.ToLower())
                    .OrderByDescending(x => x.ID)
                    .FirstOrDefault();

                if (pendingItem == null)
                {
                    errStr = "Invalid account verification request. Can't continue.";
                    return "Invalid account verification request. Can't continue.";
                }
                if (pendingItem.IsActivated)
                {
                    errStr = "Account already verified & activated.";
                    return "Account already verified & activated.";
                }
                if (info.LoginCode.ToLower() != pendingItem.LoginCode.ToLower())
                {
                    return "Invalid account verification request. Can't continue.";
                }

                // Any WebUsers row with this login code counts as an active login, whatever the
                // pending row's flag says.
                bool accountLoginAlreadyActive = Context.WebUsers.Where(x => x.LoginCode.ToLower() == pendingItem.LoginCode.ToLower()).Count() > 0;
                if (accountLoginAlreadyActive)
                {
                    return "Account seems to be already activated.";
                }

                //create database for this user.
                using (TransactionScope tranScope = new TransactionScope())
                {
                    //Create users at web level db
                    WebUsers wuItem = new WebUsers()
                    {
                        UploadQuota = 10,
                        CompanyName = pendingItem.CompanyName.Trim(),
                        LoginCode = pendingItem.LoginCode.Trim(),
                        Password = pendingItem.Password,
                        IndustryCode = "PSO",
                        NoLicences = pendingItem.NoLicences,
                        AdditionalLicense = 1,
                        Country = "Australia",
                        RepAdd = "http://reports.pos-vendor.example",
                        UsingSQLServer = true,
                        UpdateSql = true,
                        PaymentOption = 0,
                        TC = 0,
                        StoreLic = 1,
                        ConsLic = 0,
                        IsTimesheetOnly = pendingItem.RegType.ToLower() == RegistrationType.Timesheet.ToString().ToLower() ? true : false,
                        ApiBaseUri = "",
                    };

                    //declare variables so it could be value store in database.
                    pendingItem.IsActivated = true;
                    // These stamps, the WebUsers insert and the password change are submitted
                    // inside the scope opened above, so they roll back unless Complete is reached.
                    pendingItem.DateValidated = DateTime.Now;
                    pendingItem.ValidatedIP = clientIP;
                    mainUserItem.Psw = info.Password;

                    Context.WebUsers.InsertOnSubmit(wuItem);
                    pendingItem.Save();
                    mainUserItem.Save();

                    Context.SubmitChanges();

                    // Client setup receives the registration type, the trimmed login code and the
                    // machine settings from GlobalAppSettings; any non-blank message it returns
                    // counts as failure.
                    string msg = new MakeClientTask(pendingItem.RegType, pendingItem.LoginCode.Trim(), GlobalAppSettings.GlobalAppSettings.ClientCreationApplicationPath
                                                    , GlobalAppSettings.GlobalAppSettings.ClientCreationMachineDomainName
                                                    , GlobalAppSettings.GlobalAppSettings.ClientCreationMachineUserName
                                                    , GlobalAppSettings.GlobalAppSettings.ClientCreationMachineUserPassword
                                                    , "ConfigureClientTasks").ConfigureNewClient();
                    // Throwing here skips Complete, so disposing the scope rolls back the database
                    // writes, and the catch below turns the exception into the generic message.
                    if (msg.Trim().Length > 0)
                    {
                        throw new Exception(msg);
                    }
                    else
                    {
                        tranScope.Complete();
                    }
                }
            }
            catch (Exception)
            {
                // Every exception, including a client-setup failure, maps to this one message, so
                // the underlying detail never reaches the caller.
                errStr = "Server exception, Unable to activate your account.";
            }
            return errStr;
        }

        /// <summary>
        /// Prepares the activation form for a validation key. It runs the same key,
        /// already-activated and existing-login checks as ValidateAndActivateClientDB; if they
        /// pass, it returns the login code plus the id and names of the newest main user, or empty
        /// strings when there is none. Failures come back with only ErrorMsg set.
        /// </summary>
        public ClientRegVerificationInfo InitiateAccountActivateProcess(string ValidationKey)
        {
            try
            {
                var pendingItem = Context.PendingUserValidation
                    .Where(x => x.ValidationValue.ToString().ToLower() == ValidationKey.ToLower())
                    .FirstOrDefault();

                if (pendingItem == null)
                {
                    return new ClientRegVerificationInfo { ErrorMsg = "Invalid account verification request. Can't continue." };
                }

                if (pendingItem.IsActivated)
                {
                    return new ClientRegVerificationInfo { ErrorMsg = "Account already verified & activated." };
                }

                bool accountLoginAlreadyActive = Context.WebUsers.Where(x => x.LoginCode.ToLower() == pendingItem.LoginCode.ToLower()).Count() > 0;
                if (accountLoginAlreadyActive)
                {
                    return new ClientRegVerificationInfo { ErrorMsg = "Account seems to be already activated." };
                }

                //initiate verification process.
                var mainUserItem = Context.UsrMain
                    .Where(x => x.LoginCode.ToLower() == pendingItem.LoginCode.ToLower())
                    .OrderByDescending(x => x.ID)
                    .FirstOrDefault();

                return new ClientRegVerificationInfo
                {
                    LoginCode = pendingItem.LoginCode,
                    MainUserId = mainUserItem == null ? "" : mainUserItem.UId,
                    FirstName = mainUserItem == null ? "" : mainUserItem.FNa,
                    LastName = mainUserItem == null ? "" : mainUserItem.Sur,
                };
            }
            catch (Exception)
            {
                return new ClientRegVerificationInfo { ErrorMsg = "Server exception, Unable to activate your account." };
            }
        }

        #endregion

        /// <summary>
        /// Returns null when no WebUsers row has this login code, ignoring case.
        /// </summary>
        public RegistrationExternal GetWebUsersDetails(string loginCode)
        {
            var regInternal = Context.WebUsers.Where(x => x.LoginCode.ToLower() == loginCode.ToLower()).FirstOrDefault();
            if (regInternal == null)
            {
                return null;
            }
            RegistrationExternal regExternal = new RegistrationExternal
            {
            };
            return regExternal;
        }
    }
}
