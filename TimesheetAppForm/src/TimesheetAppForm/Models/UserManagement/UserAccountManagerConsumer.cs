/*
 * Connects the password-reset pages to the library's UserAccountManager. A forgot-password request
 * is first accepted by the library and then mailed as a link carrying its validation key. Opening
 * the link validates the key and any login code into a page model, and the posted form stores the
 * new password. Finally the request is closed by its key, which must parse as a Guid. Errors
 * travel in ErrorMsg instead of exceptions.
 */
using System;
using System.Web;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Tool.UserAccountManagement;
using ValsaVex.Tool.UserAccountManagement.Entity;
using TimesheetAppForm.Models.UserManagement.Model;

namespace TimesheetAppForm.Models.UserManagement
{
    /// <summary>
    /// The web app's entry to password resets: hands on to the library's UserAccountManager,
    /// turns its results into the page models and sends the forgot-password e-mail.
    /// </summary>
    public class UserAccountManagerConsumer
    {
        private readonly UserAccountManager manager;

        public UserAccountManagerConsumer()
        {
            manager = new UserAccountManager();
        }

        /// <summary>
        /// Hands the client address to the library manager; the parameterless form gives it none.
        /// </summary>
        public UserAccountManagerConsumer(string clientIP)
        {
            manager = new UserAccountManager(clientIP);
        }

        /// <summary>Records (or reuses) the user's pending request and mails changePasswordUrl?Key=...&amp;IsApp=...</summary>
        public ForgotPasswordInfo AcceptForgotPasswordRequest(ForgotPasswordInfo info, bool isApp, string changePasswordUrl)
        {
            // The library's result replaces the caller's object; on any error no e-mail is sent
            // and that result is returned as is.
            info = manager.AcceptForgotPasswordRequest(info);
            if (!string.IsNullOrEmpty(info.ErrorMsg))
            {
                return info;
            }

            info.AppURL = changePasswordUrl;
            // changePasswordUrl must have no query string of its own, since "?" is appended: "X"
            // becomes "X?Key=...&IsApp=True".
            string link = string.Format("{0}?Key={1}&IsApp={2}", changePasswordUrl, HttpUtility.UrlEncode(info.ValidationKey), isApp);
            string body = string.Format(
                "<p>Hi {0},</p><p>You've requested to reset the password of user '{1}' of company '{2}'.</p>"
                + "<p>Please open the link below to choose a new password:</p><p><a href=\"{3}\">{3}</a></p>"
                + "<p>If you did not ask for this, you can ignore this e-mail.</p><p>Thanks</p>",
                HttpUtility.HtmlEncode(info.FirstName), HttpUtility.HtmlEncode(info.UserId), HttpUtility.HtmlEncode(info.LoginCode),
                HttpUtility.HtmlEncode(link));
            // IsSuccess is set only after SendEmail returns; a send failure leaves an ErrorMsg
            // instead.
            try
            {
                HelperClass.SendEmail(info.EmailId, "Password reset request", body);
                info.IsSuccess = true;
            }
            catch (Exception)
            {
                info.ErrorMsg = "Unable to send the password reset e-mail. Please try again later.";
            }
            return info;
        }

        /// <summary>
        /// Checks the request key; when the caller names a login code it must be the request's.
        /// </summary>
        public PasswordResetDetails ValidatePasswordResetRequest(PasswordResetInfo info)
        {
            // Read before the library call so the check below uses the value the caller sent.
            string loginCode = info.LoginCode;
            PasswordResetInfo result = manager.ValidatePasswordResetRequest(info);
            PasswordResetDetails details = new PasswordResetDetails()
            {
                Key = result.ValidationKey,
                LoginCode = result.LoginCode,
                UserName = result.UserName,
                ErrorMsg = result.ErrorMsg
            };
            // Runs only when the library found no error and the caller gave a login code. Both
            // sides are trimmed and compared ignoring case, so " abc" matches "ABC", while "abc"
            // against "xyz" is rejected.
            if (string.IsNullOrEmpty(details.ErrorMsg) && !string.IsNullOrEmpty(loginCode)
                && !string.Equals(loginCode.Trim(), (result.LoginCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
            {
                details.ErrorMsg = "Invalid Login code/Request. Can't continue.";
            }
            return details;
        }

        public IOSUserPasswordResetRequest IOSValidatePasswordResetRequest(PasswordResetInfo info)
        {
            // Applies the same checks as the web page; only the field names differ, with Key
            // becoming RequestTokenKey.
            PasswordResetDetails details = ValidatePasswordResetRequest(info);
            return new IOSUserPasswordResetRequest()
            {
                LoginCode = details.LoginCode,
                UserName = details.UserName,
                RequestTokenKey = details.Key,
                ErrorMsg = details.ErrorMsg
            };
        }

        /// <summary>Stores the new password in the company's database and closes the request.</summary>
        public PasswordResetDetails ValidateAndResetPassword(PasswordResetDetails details)
        {
            // A missing login code goes to the library as an empty string.
            PasswordResetInfo info = new PasswordResetInfo()
            {
                ValidationKey = details.Key,
                LoginCode = details.LoginCode ?? "",
                Password = details.Password
            };
            info = manager.ValidateAndResetPassword(info);
            // Only the error text is copied back; PasswordResetSuccessful is left for the caller
            // to set.
            details.ErrorMsg = info.ErrorMsg;
            return details;
        }

        /// <summary>Closes the request so that its link can't be used again.</summary>
        public bool UpdatePasswordResetDetails(PasswordResetDetails details)
        {
            Guid key;
            // A key that isn't a Guid, such as an empty or cut-off one, returns false without
            // reaching the library.
            if (!Guid.TryParse(details.Key, out key))
            {
                return false;
            }
            return manager.UpdatePasswordRequestTokenDetails(new PasswordResetRequestData() { ValidationKey = key, LoginCode = details.LoginCode });
        }
    }
}
