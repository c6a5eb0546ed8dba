/*
 * Sends the activation welcome e-mail for a newly set-up mobile client. Each public send method
 * looks the login up in three user tables and requests a fresh access token. It renders a Razor
 * template from the application's EmailTemplates folder with the result and sends the HTML mail to
 * the stored contact address with a fixed CC list. Both methods report errors as returned text
 * instead of throwing, and an empty string means the mail was sent. The constructor changes the
 * default connection name on the shared DbFactory instance, so that setting stays in place for the
 * rest of the process.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.IO;
using ValsaVex.Net;
using ValsaVex.Security;
using ValsaVex.Tool.ConfigureNewClients.Data;
using ValsaVex.Tool.CompanyRegistration.Data;
using ValsaVex.Tool.GlobalAppSettings;
using RazorEngine.Templating;
using ValsaVex.Security.Data;
using ValsaVex.Db;

namespace ValsaVex.Tool.ConfigureNewClients.Email
{
    public class RegistrationEmailManager : DataManager
    {
        /// <summary>
        /// Templates are read from disk on every send, relative to the application base directory.
        /// </summary>
        private static readonly string TemplateFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates");
        private static readonly string emailTemplatePath_IOS_Timesheet = Path.Combine(TemplateFolderPath, "TimeSheetAppClientActivationEmail.cshtml");
        private static readonly string emailTemplatePath_IOS_SalesApp = Path.Combine(TemplateFolderPath, "IOSSalesAppClientActivationEmail.cshtml");
        public string LoginCode { get; set; }

        /// <summary>
        /// Requests the access token for each activation; one instance is kept per manager.
        /// </summary>
        Authentication inqueryObject = new Authentication();

        public RegistrationEmailManager(string loginCode)
        {
            this.LoginCode = loginCode;
            // Process-wide setting on the singleton, made here so it is in place before either
            // send method runs.
            DbFactory.Instance.DefaultConnectionName = "PSUsers";
        }

        public string SendEmailForTimesheetActivation()
        {
            string error = "";

            try
            {
                string _subject = "Welcome to ValsaVex IOS Timesheet App";

                RegistrationExternalModel _emailTemplateData = GetEmailModelAfterActivation(LoginCode);
                // Null means at least one of the three user records is missing; nothing is sent
                // and no exception is raised.
                if (_emailTemplateData == null)
                {
                    return string.Format("No Email Modal Data Found For Timesheet App Client '{0}'.", LoginCode);
                }

                TemplateService service = new TemplateService();

                // The two null arguments pass no view bag and no cache name to the parse.
                string emailBody = service.Parse(File.ReadAllText(emailTemplatePath_IOS_Timesheet), _emailTemplateData, null, null);

                ValsaVex.Net.Email email = new ValsaVex.Net.Email(GlobalAppSettings.GlobalAppSettings.SmtpEmailServerAddress, "no-reply@mailer.example", "Accounts");

                email.Subject = _subject;
                email.IsBodyHtml = true;
                email.Body = emailBody.ToString();
                email.Priority = MailPriority.High;

                // The recipient is the UserSetup e-mail; any SMTP failure is caught below and
                // becomes the returned message.
                email.Send(_emailTemplateData.ContactEmail,CompanyRegistrationEmailDetails.ValidationEmailCC);
            }
            catch (Exception ex)
            {
                // Only ex.Message is kept; inner exceptions and the stack trace are dropped.
                error = string.Format("Exception when sending Activation Email To Timesheet App Client '{0}'. {1}", LoginCode, ex.Message);
            }

            return error;
        }

        /// <summary>
        /// Same flow as the timesheet method, differing only in subject and template file; each
        /// call also requests another access token.
        /// </summary>
        public string SendEmailForIOSSalesAppActivation()
        {
            string error = "";

            try
            {
                string _subject = "Welcome to ValsaVex IOS Sales App";

                RegistrationExternalModel _emailTemplateData = GetEmailModelAfterActivation(LoginCode);
                if (_emailTemplateData == null)
                {
                    return string.Format("No Email Modal Data Found For Timesheet App Client '{0}'.", LoginCode);
                }

                TemplateService service = new TemplateService();

                string emailBody = service.Parse(File.ReadAllText(emailTemplatePath_IOS_SalesApp), _emailTemplateData, null, null);

                ValsaVex.Net.Email email = new ValsaVex.Net.Email(GlobalAppSettings.GlobalAppSettings.SmtpEmailServerAddress, "no-reply@mailer.example", "Accounts");

                email.Subject = _subject;
                email.IsBodyHtml = true;
                email.Body = emailBody.ToString();
                email.Priority = MailPriority.High;

                email.Send(_emailTemplateData.ContactEmail,CompanyRegistrationEmailDetails.ValidationEmailCC);

            }
            catch (Exception ex)
            {
                error = string.Format("Exception when sending Activation Email To Timesheet App Client '{0}'. {1}", this.LoginCode, ex.Message);
            }

            return error;
        }

        #region Private Methods
        /// <summary>
        /// Builds the activation model and, as a side effect, asks Authentication for a new access
        /// token with a fresh GUID on every call.
        /// </summary>
        private RegistrationExternalModel GetEmailModelAfterActivation(string loginCode)
        {
            // Both sides are lowered, so a code passed as abc matches a row stored as ABC; if
            // several rows match, the first one returned is used.
            WebUsers webUserData = Context.WebUsers.Where(x => x.LoginCode.ToLower() == loginCode.ToLower()).FirstOrDefault();
            UserSetup userSetupData = Context.UserSetup.Where(x => x.LoginCode.ToLower() == loginCode.ToLower()).FirstOrDefault();
            UsrMain userMainData = Context.UsrMain.Where(x => x.LoginCode.ToLower() == loginCode.ToLower()).FirstOrDefault();
            // All three records are required, and the token is only requested once all three
            // exist.
            if (webUserData == null || userSetupData == null || userMainData == null)
            {
                return null;
            }

            //Generating Access Token, Updation of Token Access Store Table

            Guid g = Guid.NewGuid();

            // The token is filed under the LoginCode property, trimmed, not under the loginCode
            // parameter; the send methods pass that same property, so the two agree. The model
            // reads the token back from the returned object, so a null return would throw into the
            // caller's catch.
            TokenAccessStore _objToken = inqueryObject.CreateOnlineAccessToken(new TokenAccessStore
            {
                LoginCode = LoginCode.Trim(),
                CompanyUser = "demo",
                AccessToken = g.ToString(),
                CreatedDate = DateTime.Now
            });

            // UsrMain supplies the names and password, UserSetup supplies the e-mail and branch,
            // WebUsers supplies the company name and AppURL, and the login code fills
            // ShortCompanyName.
            return new RegistrationExternalModel()
            {
                CompanyName = webUserData.CompanyName,
                ShortCompanyName = webUserData.LoginCode,
                FirstName = userMainData.FNa,
                LastName = userMainData.Sur,
                ContactEmail = userSetupData.Email,
                NumberOfLocation = 1,
                Password = userMainData.Psw,
                PrivacyAccepted = true,
                BranchName = userSetupData.CoName,
                PayrollType = string.Empty,
                SpecialNotes = string.Empty,
                AppURL= webUserData.ApiBaseUri,
                AccessToken = _objToken.AccessToken.Trim()
            };
        }


        #endregion Private Methods
    }
}
