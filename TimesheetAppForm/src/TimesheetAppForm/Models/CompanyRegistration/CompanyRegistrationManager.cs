/*
 * Drives company self-registration for the web app. A new registration needs a free short name; it
 * is then stored as pending through SecurityDataManager, and a link carrying its validation key is
 * mailed. Later, the key from that link becomes verification info and the client database is
 * activated with the caller's IP. A resend reads the pending record's details back from
 * CompanyRegistrationService and mails the same kind of link. Failures come back as user-facing
 * text; an empty string, or an empty list for resend, means success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ValsaVex;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security;
using ValsaVex.Tool.CompanyRegistration;
using ValsaVex.Tool.CompanyRegistration.Data;
using ValsaVex.Tool.CompanyRegistration.Entity;
using ValsaVex.Tool.ConfigureNewClients.Data;
using TimesheetAppForm.Models.CompanyRegistration.Model;

namespace TimesheetAppForm.Models.CompanyRegistration
{
    /// <summary>
    /// The web app's entry to company self-registration: hands on to the library's
    /// SecurityDataManager and CompanyRegistrationService and sends the verification e-mail.
    /// </summary>
    public class CompanyRegistrationManager : DataManager
    {
        /// <summary>
        /// Fallback registration type, used as text only when the submitted model carries none.
        /// </summary>
        private readonly RegistrationType regType;
        /// <summary>
        /// One service instance per manager, shared by key lookup, activation and resend.
        /// </summary>
        private readonly CompanyRegistrationService service = new CompanyRegistrationService();

        public CompanyRegistrationManager(RegistrationType regType)
        {
            this.regType = regType;
        }

        public RegistrationType RegType
        {
            get { return regType; }
        }

        /// <summary>Stores the pending registration and its users, then mails the verification link. "" means done.</summary>
        public string RegisterNewClient(RegistrationExternalModel model, bool isApp)
        {
            // Runs first so nothing is stored for a taken or blank name; it also guarantees
            // ShortCompanyName is neither null nor blank before the Trim below.
            string error = CompanyShortNameExist(model.ShortCompanyName);
            if (error.Length > 0)
            {
                return error;
            }

            // Optional text fields that arrive as null are stored as empty strings. BranchName
            // falls back to the company name, so a null branch for "X Ltd" stores "X Ltd". RegType
            // falls back to this manager's type.
            RegistrationExternal external = new RegistrationExternal()
            {
                CompanyName = model.CompanyName,
                ShortCompanyName = model.ShortCompanyName.Trim(),
                FirstName = model.FirstName,
                LastName = model.LastName,
                PhoneNo = model.PhoneNo,
                Country = model.Country,
                Address = model.Address,
                ContactEmail = model.ContactEmail,
                PlanTypeSelected = model.PlanTypeSelected ?? "",
                PayrollType = model.PayrollType ?? "",
                Password = model.Password,
                NumberOfLocation = model.NumberOfLocation,
                SpecialNotes = model.SpecialNotes ?? "",
                PrivacyAccepted = model.PrivacyAccepted,
                BranchName = model.BranchName ?? model.CompanyName,
                RegType = model.RegType ?? regType.ToString()
            };
            if (!new SecurityDataManager().CreateExternalRegWithEmailVerificationPending(external))
            {
                return "Unable to register your company. Please try again later.";
            }

            // The key is read back by the trimmed short name only after the store succeeds, and is
            // written into the model so the caller sees it.
            model.ValidationKey = service.GetValidationKey(external.ShortCompanyName);
            // A failed send does not undo the stored registration; the returned text points the
            // user to the resend path instead.
            try
            {
                SendVerificationEmail(model.ContactEmail, model.FirstName, model.CompanyName, external.ShortCompanyName,
                    model.ValidationKey, model.AppURL, isApp);
            }
            catch (Exception)
            {
                return "Your registration is saved but the verification e-mail could not be sent. "
                    + "Please use 'Resend verification e-mail' to receive it.";
            }
            return "";
        }

        /// <summary>"" when the short name is free, else the message to show.</summary>
        public string CompanyShortNameExist(string shortName)
        {
            if (string.IsNullOrWhiteSpace(shortName))
            {
                return "Please provide a company short name.";
            }
            // Both sides are lowercased, so " Abc " and "ABC" both compare as "abc".
            string name = shortName.Trim().ToLower();
            // Active logins are checked before pending ones so the message says which kind of
            // record holds the name.
            if (Context.WebUsers.Any(x => x.LoginCode.ToLower() == name))
            {
                return "This company short name is already in use. Please choose another one.";
            }
            if (Context.PendingUserValidation.Any(x => x.LoginCode.ToLower() == name))
            {
                return "This company short name is already registered and awaits e-mail verification. Please choose another one.";
            }
            return "";
        }

        public ClientRegVerificationInfo InitiateAccountActivateProcess(string key)
        {
            // A null key goes to the service as an empty string.
            return service.InitiateAccountActivateProcess(key ?? "");
        }

        /// <summary>"" (or null) when the account was activated, else the message to show.</summary>
        public string ValidateAndActivateClientDB(ClientRegVerificationInfo info)
        {
            // The address from HelperClass.GetClientIP is passed along with the activation.
            return service.ValidateAndActivateClientDB(info, HelperClass.GetClientIP());
        }

        /// <summary>
        /// Mails the verification link of a pending registration again. The list holds an "error"
        /// entry when nothing was sent.
        /// </summary>
        public List<KeyValuePair<string, string>> ResendVerificationEmail(ResendVerificationEmail details, bool isApp)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            // Trimmed as at registration, so the lookup matches the stored short name.
            string shortName = details.ShortCompanyName.Trim();
            // An empty string allows the resend; any other text is returned as the single "error"
            // entry, and nothing is read or sent.
            string error = service.CanResendVerificationEmail(shortName, details.ContactEmail);
            if (error.Length > 0)
            {
                result.Add(new KeyValuePair<string, string>("error", error));
                return result;
            }

            List<KeyValuePair<string, string>> emailDetails = service.FetchEmailDetails(shortName, details.ContactEmail);
            // A details list with its own "error" entry is handed back unchanged.
            if (emailDetails.Any(x => x.Key == "error"))
            {
                return emailDetails;
            }
            // First throws when a key is missing; every call sits inside the try below, so that
            // case ends in the same send-failure message.
            Func<string, string> value = key => emailDetails.First(x => x.Key == key).Value;
            try
            {
                SendVerificationEmail(value("ContactEmail"), value("FirstName"), value("CompanyName"), value("ShortCompanyName"),
                    value("ValidationKey"), details.AppUrl, isApp);
            }
            catch (Exception)
            {
                result.Add(new KeyValuePair<string, string>("error", "Unable to send the verification e-mail. Please try again later."));
            }
            // Empty when the e-mail went out.
            return result;
        }

        private static void SendVerificationEmail(string email, string firstName, string companyName, string shortName,
            string validationKey, string appUrl, bool isApp)
        {
            // appUrl is joined directly, so it needs a trailing slash: "X/" gives
            // "X/CompanyValidation/ValidateEmailId?key=...&IsApp=False". The key is URL-encoded,
            // and the bool prints as True or False.
            string link = string.Format("{0}CompanyValidation/ValidateEmailId?key={1}&IsApp={2}",
                appUrl, HttpUtility.UrlEncode(validationKey), isApp);
            // Every inserted value is HTML-encoded, including the link, which serves as both the
            // href and the visible text.
            string body = string.Format(
                "<p>Hi {0},</p><p>Thank you for registering {1} (company short name: {2}).</p>"
                + "<p>Please open the link below to verify your e-mail address and activate your account:</p>"
                + "<p><a href=\"{3}\">{3}</a></p><p>Thanks</p>",
                HttpUtility.HtmlEncode(firstName), HttpUtility.HtmlEncode(companyName), HttpUtility.HtmlEncode(shortName),
                HttpUtility.HtmlEncode(link));
            // Send errors are not caught here; both callers catch them and turn them into
            // messages.
            HelperClass.SendEmail(email, "Please verify your e-mail address", body, CompanyRegistrationEmailDetails.ValidationEmailCC);
        }
    }
}
