/*
 * Tests company sign-up through the timesheet and sales-app registration controllers. They also
 * cover the checks CompanyValidationController answers while the form is filled in, and the resend
 * of the verification mail. The static helpers Unique, NewCompany and SignUp are shared with the
 * activation, menu and password tests to create companies under fresh login codes. Each test
 * checks three things: the controller's view data or JSON data, the rows written to the central
 * database, and the mails captured for the address.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using TimesheetAppForm.Controllers;
using TimesheetAppForm.Models.CompanyRegistration;
using TimesheetAppForm.Models.CompanyRegistration.Model;
using ValsaVex.Tests;
using ValsaVex.Tool.CompanyRegistration.Entity;
using ValsaVex.Tool.ConfigureNewClients.Data;
using Xunit;


namespace Web.Tests
{
    /// <summary>Company sign-up, the checks while typing and the resend of the verification mail.</summary>
    public class RegistrationTests
    {
        public RegistrationTests()
        {
            Site.Init();
        }

        /// <summary>
        /// Returns the prefix plus the first eight hex digits of a new GUID: for example, ts gives
        /// a 10-character code. Each call is very unlikely to repeat a code that any earlier run
        /// stored.
        /// </summary>
        internal static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// A complete, valid sign-up form. The company name is derived from the short name, which
        /// becomes the login code. Other tests rely on these values, such as the first and last
        /// name and the password secret1.
        /// </summary>
        internal static RegistrationExternalModel NewCompany(string shortName, string email)
        {
            return new RegistrationExternalModel()
            {
                CompanyName = "Company " + shortName,
                ShortCompanyName = shortName,
                FirstName = "Ann",
                LastName = "Lee",
                ContactEmail = email,
                PhoneNo = "0390001234",
                Country = "Australia",
                Address = "1 Main St",
                Password = "secret1",
                NumberOfLocation = 1,
                PlanTypeSelected = "Trial",
                PrivacyAccepted = true
            };
        }

        /// <summary>
        /// Registers through the timesheet controller and fails the calling test if the controller
        /// set an error message.
        /// </summary>
        internal static void SignUp(string shortName, string email)
        {
            var controller = Site.Prepare(new TimesheetAppRegistrationController(), "Register");
            controller.Register(NewCompany(shortName, email), false);
            Assert.Null(controller.ViewData["ErrorMessage"]);
        }

        [Fact]
        public void TimesheetSignUp_StoresThePendingRegistration_AndMailsTheVerificationLink()
        {
            string code = Unique("ts"), email = code + "@example.com";
            var controller = Site.Prepare(new TimesheetAppRegistrationController(), "Register");

            var view = (ViewResult)controller.Register(NewCompany(code, email), false);

            Assert.Null(controller.ViewData["ErrorMessage"]);
            // Success gives a message built from the e-mail and a view with no model.
            Assert.Equal(CompanyRegCommon.GetSuccessMsg(email), controller.ViewData["Message"]);
            Assert.Null(view.Model);
            using (var db = Database.Central())
            {
                var pending = db.PendingUserValidation.Single(x => x.LoginCode == code);
                Assert.False(pending.IsActivated);
                Assert.Equal(RegistrationType.Timesheet.ToString(), pending.RegType);
                Assert.Equal("0390001234", db.UserSetup.Single(x => x.LoginCode == code).PhoneNumber);
                Assert.Equal("Ann", db.UsrMain.Single(x => x.LoginCode == code).FNa);
                string mail = Mail.To(email).Single();
                // The verification link carries the stored validation GUID and IsApp=False, with
                // the ampersand encoded as &amp; in the mail body.
                Assert.Contains(Site.Root + "CompanyValidation/ValidateEmailId?key=" + pending.ValidationValue + "&amp;IsApp=False", mail);
                // The first line of the captured mail must contain the registrations sender
                // address.
                Assert.Contains("registrations@localhost", mail.Split('\n')[0]);
            }
        }

        [Fact]
        public void SignUp_WithABadEmailOrATakenShortName_KeepsTheInputAndStoresNothing()
        {
            string code = Unique("ts");
            var controller = Site.Prepare(new TimesheetAppRegistrationController(), "Register");
            // The doubled @ fails validation. The same model instance is returned for redisplay,
            // with one ContactEmail error.
            var model = NewCompany(code, "ann@@example.com");
            var view = (ViewResult)controller.Register(model, false);
            Assert.Same(model, view.Model);
            Assert.Equal("Please provide a valid Email id.", controller.ModelState["ContactEmail"].Errors.Single().ErrorMessage);

            SignUp(code, code + "@example.com");
            controller = Site.Prepare(new TimesheetAppRegistrationController(), "Register");
            // The same short name with a different e-mail is refused as already registered, and
            // still only one pending row exists.
            model = NewCompany(code, code + "-2@example.com");
            view = (ViewResult)controller.Register(model, false);
            Assert.Same(model, view.Model);
            Assert.Contains("already registered", (string)controller.ViewData["ErrorMessage"]);
            using (var db = Database.Central())
            {
                Assert.Equal(1, db.PendingUserValidation.Count(x => x.LoginCode == code));
            }
        }

        [Fact]
        public void SalesAppSignUp_StoresASalesAppRegistration_AndMailsTheAppLink()
        {
            string code = Unique("sa"), email = code + "@example.com";
            var controller = Site.Prepare(new SalesAppRegistrationController(), "Register");

            // A sales-app registration is stored with RegType iOSSalesApp, and its link ends in
            // IsApp=True.
            controller.Register(NewCompany(code, email), true);

            Assert.Equal(CompanyRegCommon.GetSuccessMsg(email), controller.ViewData["Message"]);
            using (var db = Database.Central())
            {
                var pending = db.PendingUserValidation.Single(x => x.LoginCode == code);
                Assert.Equal(RegistrationType.iOSSalesApp.ToString(), pending.RegType);
                Assert.Contains("ValidateEmailId?key=" + pending.ValidationValue + "&amp;IsApp=True", Mail.To(email).Single());
            }
        }

        [Fact]
        public void CompanyShortNameExist_AnswersTrueForAFreeName_AndTheMessageForATakenOne()
        {
            string code = Unique("sn");
            var controller = Site.Prepare(new CompanyValidationController(), "CompanyShortNameExist");
            // A free name answers true, while a taken one answers a message string. The
            // upper-cased code also counts as taken, so the check ignores case.
            Assert.Equal(true, controller.CompanyShortNameExist(code).Data);

            SignUp(code, code + "@example.com");
            Assert.Contains("already registered", (string)controller.CompanyShortNameExist(code.ToUpper()).Data);
        }

        [Fact]
        public void IsValidEmail_AnswersWhetherTheAddressIsWellFormed()
        {
            var controller = Site.Prepare(new CompanyValidationController(), "IsValidEmail");
            Assert.Equal(true, controller.IsValidEmail("ann.lee@example.com").Data);
            Assert.Equal(false, controller.IsValidEmail("ann.lee@@example").Data);
            // Empty input is answered false.
            Assert.Equal(false, controller.IsValidEmail("").Data);
        }

        [Fact]
        public void GetCountry_SuggestsTheCountriesContainingTheTyped_Text_InOrder()
        {
            var controller = Site.Prepare(new CompanyValidationController(), "GetCountry");
            string json = new JavaScriptSerializer().Serialize(controller.GetCountry("ind").Data);
            // The lower-case text ind matches India and Indonesia, so matching ignores case. The
            // result is serialized as objects with a country property, in that order.
            Assert.Equal("[{\"country\":\"India\"},{\"country\":\"Indonesia\"}]", json);
        }

        [Fact]
        public void ResendActivationEmail_MailsThePendingCompanyAgain_AndRefusesAWrongEmail()
        {
            string code = Unique("rs"), email = code + "@example.com";
            SignUp(code, email);

            var controller = Site.Prepare(new CompanyValidationController(), "ResendActivationEmail");
            controller.ResendActivationEmail(new ResendVerificationEmail() { ShortCompanyName = code, ContactEmail = email }, false);
            Assert.Null(controller.ViewData["ErrorMessage"]);
            Assert.Equal(CompanyRegCommon.GetSuccessMsg_EmailResend(email), controller.ViewData["Message"]);
            string[] mails = Mail.To(email);
            // Sign-up and resend give two mails, and the second carries the pending row's current
            // key.
            Assert.Equal(2, mails.Length);
            using (var db = Database.Central())
            {
                var key = db.PendingUserValidation.Single(x => x.LoginCode == code).ValidationValue.ToString();
                Assert.Contains("ValidateEmailId?key=" + key, mails[1]);
            }

            controller = Site.Prepare(new CompanyValidationController(), "ResendActivationEmail");
            var wrong = new ResendVerificationEmail() { ShortCompanyName = code, ContactEmail = "someone@example.com" };
            var view = (ViewResult)controller.ResendActivationEmail(wrong, false);
            // An e-mail that differs from the registration's is refused. The input model is
            // returned unchanged and no third mail is sent.
            Assert.Equal("Invalid Email id provided.", controller.ViewData["ErrorMessage"]);
            Assert.Same(wrong, view.Model);
            Assert.Equal(2, Mail.To(email).Length);
        }
    }
}
