/*
 * Serves the registration form for the sales app registration type. The GET action shows an empty
 * form. The POST action checks the email, stamps the model with its registration type and the
 * site's base URL, and hands it to CompanyRegistrationManager. An empty string back from
 * RegisterNewClient means success, so a success message is shown and the form is cleared. Any
 * other string is shown as the error, and the entered values are kept.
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
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class SalesAppRegistrationController : Controller
    {
        /// <summary>
        /// This one value supplies both the type name stored on the model and the manager's
        /// constructor argument.
        /// </summary>
        const RegistrationType RegType = RegistrationType.BoticaSalesApp;


        // GET: /SalesAppRegistration/Register
        [HttpGet]
        public ActionResult Register(bool IsApp = false)
        {
            ViewBag.IsApp = IsApp;
            ViewBag.Title = "IOS Sales App";
            return View();
        }

        // POST: /SalesAppRegistration/Register
        [HttpPost]
        [ValidateAntiForgeryToken]
        [reCAPTCHA.MVC.CaptchaValidator(PrivateKey = "YOUR_RECAPTCHA_PRIVATE_KEY"
                             , ErrorMessage = "Invalid input captcha."
                             , RequiredMessage = "The captcha field is required.")]
        public ActionResult Register(RegistrationExternalModel EntityRegistration, bool IsApp = false)
        {
            ViewBag.IsApp = IsApp;
            ViewBag.Title = "IOS Sales App";
            // The email error goes into ModelState, so it blocks registration through the same
            // IsValid test as attribute validation and the captcha check.
            if (!HelperClass.IsValidEmail(EntityRegistration.ContactEmail))
            {
                ModelState.AddModelError("ContactEmail", "Please provide a valid Email id.");
            }
            if (ModelState.IsValid)
            {
                EntityRegistration.RegType = RegType.ToString();
                EntityRegistration.AppURL = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                CompanyRegistrationManager obj = new CompanyRegistrationManager(RegType);
                string strError = obj.RegisterNewClient(EntityRegistration, IsApp);
                // A non-empty string is the failure text, and the model is rendered again so the
                // user keeps their input.
                if (strError.Length > 0)
                {
                    ViewBag.ErrorMessage = strError;
                    return View(EntityRegistration);
                }
                else
                {
                    // ClearFields together with View() without a model lets the view show a blank
                    // form after success.
                    ViewBag.ClearFields = true;
                    ViewBag.Message = CompanyRegCommon.GetSuccessMsg(EntityRegistration.ContactEmail);
                    return View();
                }
            }

            // Reached only when validation failed; the entered values and ModelState errors go
            // back to the view.
            return View(EntityRegistration);
        }
    }
}
