/*
 * Handles the account-activation and registration-helper requests of a company sign-up flow. A
 * verification link opens ValidateEmailId by GET, which loads the pending account for the link
 * key; the form then posts back with a password, and the same key is used to activate the account.
 * The other actions serve a resend-verification form and small JSON lookups used by client-side
 * validation and autocomplete. Each action builds its own CompanyRegistrationManager, so no state
 * is kept between requests beyond the constant registration type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

using System.Web.Mvc;
using System.Web.Helpers;
using System.Web.Security;
using System.Net.Mail;
using TimesheetAppForm.Models;
using TimesheetAppForm.Models.CompanyRegistration;
using reCAPTCHA.MVC;
using System.Dynamic;
using ValsaVex.Tool.CompanyRegistration.Entity;
using TimesheetAppForm.Models.CompanyRegistration.Model;

namespace TimesheetAppForm.Controllers
{
    public class CompanyValidationController : Controller
    {
        /// <summary>
        /// Every manager created in this controller is built with this type, so all lookups and
        /// activations run in the TimeTracker registration context.
        /// </summary>
        private const RegistrationType RegType = RegistrationType.TimeTracker;
       
        [HttpGet]
        public ActionResult ValidateEmailId(string key, bool IsApp = false)
        {
            ViewBag.Title = "Email Verification";
            ViewBag.IsApp = IsApp;
            CompanyRegistrationManager CompanyRegManager = new CompanyRegistrationManager(RegType);
            // The key from the verification link selects the pending account; any problem with it
            // comes back in ErrorMsg rather than as an exception, and the view shows it.
            ClientRegVerificationInfo Output = CompanyRegManager.InitiateAccountActivateProcess(key);
            ClientVerificationDetails details = new ClientVerificationDetails() 
            { 
                ErrorMsg = Output.ErrorMsg,
                LoginCode = Output.LoginCode,
                MainUserId = Output.MainUserId,
                MainUserName = (Output.FirstName.Trim() + " " + Output.LastName.Trim()).Trim()
            };
            return View(details);
        }

        [HttpPost]
        [CaptchaValidator(
            ErrorMessage = "Invalid input captcha.", RequiredMessage = "The captcha field is required.",
            PrivateKey = "YOUR_RECAPTCHA_PRIVATE_KEY"
        )]
        [ValidateAntiForgeryToken]
        public ActionResult ValidateEmailId(ClientVerificationDetails details, string key, bool IsApp = false)
        {
            ViewBag.Title = "Email Verification";
            ViewBag.IsApp = IsApp;
            // Starts as false so the view shows the form again unless activation below succeeds.
            details.ProcessCompleted = false;

            // Invalid model state includes a failed captcha or anti-forgery check as well as bad
            // form fields; in that case nothing is sent to the manager and the form is
            // redisplayed.
            if (ModelState.IsValid)
            {
                
                ClientRegVerificationInfo Input = new ClientRegVerificationInfo()
                {
                    LoginCode = details.LoginCode,
                    MainUserId = details.MainUserId,
                    ValidationKey = key,
                    Password = details.Password
                };
                CompanyRegistrationManager CompanyRegManager = new CompanyRegistrationManager(RegType);

                // A non-empty string means activation failed and holds the message to show; an
                // empty or null result means success.
                string error = CompanyRegManager.ValidateAndActivateClientDB(Input);
                if (!string.IsNullOrEmpty(error))
                {
                    details.ErrorMsg = error;
                    return View(details);
                }
                details.ProcessCompleted = true;
            }
            return View(details);
        }

        [HttpPost]
        public JsonResult CompanyShortNameExist(string ShortCompanyName)
        {
            CompanyRegistrationManager CompanyManager = new CompanyRegistrationManager(RegType);

            string strResult = CompanyManager.CompanyShortNameExist(ShortCompanyName);

            // The two return shapes follow jQuery remote validation: a string is shown as the
            // error message, and true marks the name as acceptable.
            if (strResult.Length > 0)
                return Json(strResult);

            return Json(true);
        }


        [HttpPost]
        public JsonResult IsValidEmail(string email)
        {
            try
            {
                // The MailAddress constructor throws on null, empty or malformed input, which the
                // catch turns into false.
                var addr = new System.Net.Mail.MailAddress(email);
                return Json(addr.Address == email);
            }
            catch
            {
                return Json(false);
            }
        }

        [HttpGet]
        public ActionResult ResendActivationEmail(bool IsApp=false)
        {
            ViewBag.IsApp = IsApp;
            ViewBag.Title = "Resend Verification Email";
            return View();
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [CaptchaValidator(
            ErrorMessage = "Invalid input captcha.", RequiredMessage = "The captcha field is required.",
            PrivateKey = "YOUR_RECAPTCHA_PRIVATE_KEY"
        )]
        public ActionResult ResendActivationEmail(ResendVerificationEmail emailDetails, bool IsApp = false)
        {
            ViewBag.IsApp = IsApp;
            ViewBag.Title = "Resend Verification Email";
            if (ModelState.IsValid)
            {
                string msg = "";
                string warning = "";
                emailDetails.AppUrl = string.Format("{0}://{1}{2}",Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));

                CompanyRegistrationManager CompanyManager = new CompanyRegistrationManager(RegType);

                var lstOutput = CompanyManager.ResendVerificationEmail(emailDetails, IsApp);
                if (lstOutput == null)
                {
                    msg = "Unknown issue on server. Unable to fetch transaction details.";
                }
                else
                {
                    // Entries are matched by key without regard to case, and ?? turns a null Value
                    // into an empty string so the Length checks below are safe to call.
                    msg = lstOutput.Where(x => x.Key.ToLower() == "error").FirstOrDefault().Value ?? "";
                    warning = lstOutput.Where(x => x.Key.ToLower() == "warning").FirstOrDefault().Value ?? "";
                }
                // The warning is set before the error check, so it is shown whether or not the
                // resend succeeded.
                if (warning.Length > 0)
                {
                    ViewBag.WarningMessage = warning;
                }
                if (msg.Length > 0)
                {
                    ViewBag.ErrorMessage = msg;
                    return View(emailDetails);
                }
                else
                {
                    // On success the view gets no model and ClearFields, so the form comes back
                    // empty with only the confirmation message.
                    ViewBag.ClearFields = true;
                    ViewBag.Message = CompanyRegCommon.GetSuccessMsg_EmailResend(emailDetails.ContactEmail);
                    return View();
                }
                
            }
            else
            {
                return View(emailDetails);
            }
        }

        [HttpPost]
        public JsonResult GetCountry(string Prefix)
        {
            List<string> lstCountries = new List<string>() { "Chad", "Cuba", "Fiji", "Iran", "Iraq", "Laos", "Mali", "Oman", "Peru", "Togo", "Benin", "Chile", "China", "Congo", "Egypt", "Gabon", "Ghana", "Haiti", "India", "Italy", "Japan", "Kenya", "Libya", "Malta", "Nepal", "Niger", "Qatar", "Samoa", "Spain", "Sudan", "Syria", "Yemen", "Angola", "Belize", "Bhutan", "Brazil", "Canada", "Cyprus", "France", "Gambia", "Greece", "Guinea", "Guyana", "Jordan", "Kosovo", "Kuwait", "Latvia", "Malawi", "Mexico", "Monaco", "Norway", "Panama", "Poland", "Rwanda", "Serbia", "Sweden", "Turkey", "Uganda", "Zambia", "Albania", "Algeria", "Andorra", "Armenia", "Austria", "Bahamas", "Bahrain", "Belarus", "Belgium", "Bermuda", "Bolivia", "Burundi", "Comoros", "Croatia", "Denmark", "Ecuador", "Eritrea", "Estonia", "Finland", "Georgia", "Germany", "Grenada", "Hungary", "Iceland", "Jamaica", "Lebanon", "Lesotho", "Liberia", "Mayotte", "Morocco", "Namibia", "Nigeria", "Reunion", "Romania", "Senegal", "Somalia", "Tunisia", "Ukraine", "Uruguay", "Vietnam", "Anguilla", "Barbados", "Botswana", "Bulgaria", "Cambodia", "Cameroon", "Colombia", "Djibouti", "Dominica", "Ethiopia", "Honduras", "Malaysia", "Maldives", "Mongolia", "Pakistan", "Paraguay", "Portugal", "Slovenia", "Suriname", "Tanzania", "Thailand", "Zimbabwe", "Argentina", "Australia", "Guatemala", "Indonesia", "Lithuania", "Mauritius", "Nicaragua", "Singapore", "Sri Lanka", "Swaziland", "Venezuela", "Azerbaijan", "Bangladesh", "Cape Verde", "Costa Rica", "Guadeloupe", "Kazakhstan", "Luxembourg", "Madagascar", "Martinique", "Mauritania", "Montenegro", "Montserrat", "Mozambique", "Seychelles", "Tajikistan", "Uzbekistan", "Afghanistan", "El Salvador", "New Zealand", "Philippines", "Puerto Rico", "Saint Lucia", "South Sudan", "Switzerland", "Netherlands", "Timor Leste", "Burkina Faso", "Saudi Arabia", "Sierra Leone", "South Africa", "Turkmenistan", "French Guiana", "Great Britain", "Guinea-Bissau", "Liechtenstein", "Myanmar/Burma", "Cayman Islands", "Czech Republic", "Pacific Islands", "Solomon Islands", "Papua New Guinea", "Antigua & Barbuda", "Brunei Darussalam", "Equatorial Guinea", "Trinidad & Tobago", "Dominican Republic", "Russian Federation", "Virgin Islands (UK)", "Virgin Islands (US)", "Bosnia & Herzegovina", "Moldova, Republic of", "United Arab Emirates", "Saint Kitts and Nevis", "Sao Tome and Principe", "Macedonia, Republic of", "Turks & Caicos Islands", "Central African Republic", "China - Hong Kong / Macau", "Slovak Republic (Slovakia)", "Ivory Coast (Cote d'Ivoire)", "Kyrgyz Republic (Kyrgyzstan)", "United States of America (USA)", "Korea, Republic of (South Korea)", "Saint Vincent and the Grenadines", "Congo, Democratic Republic of (DRC)", "Israel and the Occupied Territories", "Korea, Democratic Republic of (North Korea)" };
            // Matches the text anywhere in the name, ignoring case, so "land" finds Finland and
            // Poland, not only names starting with it; an empty Prefix matches every country.
            var countries = lstCountries.Where(country => country.IndexOf(Prefix, StringComparison.InvariantCultureIgnoreCase) != -1);
            // Each name is wrapped in an object with a country property, the shape the client
            // reads, and the results are sorted alphabetically.
            var res = countries.Select(country => new { country = country }).OrderBy(x => x.country).ToList(); ;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

    }
}
