/*
 * Serves the registration form for the timesheet app registration type, with the same flow as the
 * sales app controller. A GET shows the form. A POST validates the email, fills in RegType and
 * AppURL, and calls CompanyRegistrationManager.RegisterNewClient. An empty result is treated as
 * success and shows a confirmation for the contact email. A non-empty result is shown as the error
 * message with the submitted model.
 */
using System.Web;
using System.Web.Mvc;
using ValsaVex.Tool.CompanyRegistration.Entity;
using ValsaVex.Tool.ConfigureNewClients.Data;
using TimesheetAppForm.Models;
using TimesheetAppForm.Models.CompanyRegistration;
using TimesheetAppForm.Models.CompanyRegistration.Model;

namespace TimesheetAppForm.Controllers
{
    public class TimesheetAppRegistrationController : Controller
    {
        /// <summary>
        /// Passed as text into the model and as the enum into the manager, so both always agree.
        /// </summary>
        const RegistrationType RegType = RegistrationType.TimesheetApp;


        // GET: /TimesheetAppRegistration/Register
        public ActionResult Register(bool IsApp = false)
        {
            ViewBag.IsApp = IsApp;
            ViewBag.Title = "IOS TimeSheet App";

            return View();
        }

        // POST: /TimesheetAppRegistration/Register
        [HttpPost]
        [ValidateAntiForgeryToken]
        [reCAPTCHA.MVC.CaptchaValidator(PrivateKey = "YOUR_RECAPTCHA_PRIVATE_KEY"
                             , ErrorMessage = "Invalid input captcha."
                             , RequiredMessage = "The captcha field is required.")]
        public ActionResult Register(RegistrationExternalModel Entityregistration, bool IsApp = false)
        {
            ViewBag.IsApp = IsApp;
            ViewBag.Title = "IOS TimeSheet App";
            // Runs before the IsValid check so that a bad email alone stops registration.
            if (!HelperClass.IsValidEmail(Entityregistration.ContactEmail))
            {
                ModelState.AddModelError("ContactEmail", "Please provide a valid Email id.");
            }
            if (ModelState.IsValid)
            {
                Entityregistration.RegType = RegType.ToString();
                Entityregistration.AppURL = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                CompanyRegistrationManager obj = new CompanyRegistrationManager(RegType);
                string strError = obj.RegisterNewClient(Entityregistration, IsApp);
                // Any non-empty text from the manager counts as failure.
                if (strError.Length > 0)
                {
                    ViewBag.ErrorMessage = strError;
                    return View(Entityregistration);
                }
                else
                {
                    ViewBag.ClearFields = true;
                    ViewBag.Message = CompanyRegCommon.GetSuccessMsg(Entityregistration.ContactEmail);
                    // Returns no model, so the fields render empty after a successful
                    // registration.
                    return View();
                }
            }

            return View(Entityregistration);
        }
    }
}
