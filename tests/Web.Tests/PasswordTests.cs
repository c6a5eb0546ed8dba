/*
 * Exercises the site's password reset flows for a company whose login code is the default client
 * connection name, so its data lives in the test client database. NewUser creates that company's
 * central WebUsers row on first use, then adds a new user with password old and a sales rep
 * holding the user's e-mail. Each test drives UserManagementController through Site.Prepare, using
 * a new controller for every request, takes the reset link out of the captured mail and then
 * checks the stored password. The tests cover the mailed web reset, key validation, refusals for a
 * wrong login code or an expired request, and the app user's reset with its captcha.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using TimesheetAppForm.Controllers;
using TimesheetAppForm.Models.UserManagement.Model;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Security.Data;
using ValsaVex.Tests;
using ValsaVex.Tool.UserAccountManagement;
using ValsaVex.Tool.UserAccountManagement.Entity;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// Forgot password, change password and the app user's reset. The company is "client":
    /// its database is reached through the connection string of that name, as activation writes it.
    /// </summary>
    public class PasswordTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so the site is initialised before each one.
        /// </summary>
        public PasswordTests()
        {
            Site.Init();
        }

        private const string Company = DbFactory.DefaultClientDbConnectionName;

        /// <summary>An active company "client" and a new user of it; returns the user id and e-mail.</summary>
        private static string NewUser(out string email)
        {
            // Makes sure the test databases exist before either one is written to.
            ValsaVex.Tests.Database.EnsureCreated();
            using (var central = ValsaVex.Tests.Database.Central())
            {
                // The company row is created only the first time, because every test shares the
                // login code Company.
                if (!central.WebUsers.Any(x => x.LoginCode == Company))
                {
                    central.WebUsers.InsertOnSubmit(new WebUsers()
                    {
                        CompanyName = "Client Co", LoginCode = Company, Password = "x", IndustryCode = "PSO", Country = "Australia",
                        NoLicences = 1, UsingSQLServer = true, UpdateSql = true, ApiBaseUri = ""
                    });
                    central.SubmitChanges();
                }
            }
            // The first 8 characters of a unique code serve both as the user id and as the local
            // part of the e-mail.
            string id = RegistrationTests.Unique("u").Substring(0, 8);
            email = id + "@client.example";
            using (var client = ValsaVex.Tests.Database.Client())
            {
                // Password old is what the refusal tests compare against to show that nothing
                // changed.
                client.Usrs.InsertOnSubmit(new Usr()
                {
                    UId = id, FNa = "Fn" + id, Sur = "Sur", Psw = "old", UTy = "Administrator", UserActive = true,
                    CreatedDate = DateTime.Now, ModifiedDateUTC = DateTimeOffset.UtcNow
                });
                // The e-mail is stored on this sales rep, named from the user's first name and
                // surname, and not on the user row.
                client.SalesRepLists.InsertOnSubmit(new SalesRepList()
                {
                    Name = "Fn" + id + " Sur", Email = email, Discontinued = false, TillPrefix = "",
                    CreateDate = DateTime.Now, ModifiedDate = DateTime.Now, ModifiedDateUTC = DateTimeOffset.UtcNow
                });
                client.SubmitChanges();
            }
            return id;
        }

        private static string Password(string userId)
        {
            using (var client = ValsaVex.Tests.Database.Client())
            {
                // Reads the stored password directly from the client database, bypassing the site.
                return client.Usrs.Single(x => x.UId == userId).Psw;
            }
        }

        /// <summary>The reset mail for the user; returns the key of its link.</summary>
        private static string ForgotPassword(string email)
        {
            var controller = Site.Prepare(new UserManagementController(), "ForgotPassword");
            // Requests a reset for login code Company and the given e-mail; the false argument is
            // passed to the controller unchanged.
            var info = (ForgotPasswordInfo)((ViewResult)controller.ForgotPassword(new ForgotPasswordInfo() { LoginCode = Company, EmailId = email }, false)).Model;
            Assert.Equal("", info.ErrorMsg);
            Assert.True(info.IsSuccess);
            // Finds the link in the last mail to the address: site root, ChangePassword, a
            // 36-character GUID key and IsApp=False, with the ampersand HTML-encoded as in the
            // mail body; Escape keeps the root's dots and question mark literal.
            var link = Regex.Match(Mail.To(email).Last(), Regex.Escape(Site.Root + "UserManagement/ChangePassword?Key=") + "([0-9a-f-]{36})&amp;IsApp=False");
            Assert.True(link.Success);
            // The key in the mail must equal the key the controller returned in its model.
            Assert.Equal(info.ValidationKey, link.Groups[1].Value);
            return link.Groups[1].Value;
        }

        [Fact]
        public void ForgotPassword_MailsTheResetLink_AndRefusesAnUnknownEmail()
        {
            string email;
            NewUser(out email);
            ForgotPassword(email);

            var controller = Site.Prepare(new UserManagementController(), "ForgotPassword");
            // An address that no sales rep has is refused with an error message, not an exception.
            var info = (ForgotPasswordInfo)((ViewResult)controller.ForgotPassword(new ForgotPasswordInfo() { LoginCode = Company, EmailId = "nobody@client.example" }, false)).Model;
            Assert.Equal("Invalid Email Id, Can't continue.", info.ErrorMsg);
            Assert.False(info.IsSuccess);
        }

        [Fact]
        public void ChangePassword_FromTheMailedLink_StoresTheNewPassword_Once()
        {
            string email;
            string userId = NewUser(out email);
            string key = ForgotPassword(email);

            var controller = Site.Prepare(new UserManagementController(), "ChangePassword");
            // Opening the link shows the user id and company of the request without changing
            // anything.
            var shown = (PasswordResetDetails)((ViewResult)controller.ChangePassword(key, false)).Model;
            Assert.True(string.IsNullOrEmpty(shown.ErrorMsg), shown.ErrorMsg);
            Assert.Equal(userId, shown.UserName);
            Assert.Equal(Company, shown.LoginCode);

            controller = Site.Prepare(new UserManagementController(), "ChangePassword");
            // The post sends the key and login code back; the password changes only when both
            // match the pending request.
            var posted = new PasswordResetDetails() { Key = key, LoginCode = shown.LoginCode, Password = "new-pass1", ConfirmPassword = "new-pass1" };
            var done = (PasswordResetDetails)((ViewResult)controller.ChangePassword(posted, false)).Model;
            Assert.True(done.PasswordResetSuccessful, done.ErrorMsg);
            // This flow stores the password exactly as typed, unlike the app reset below, which
            // stores a hash.
            Assert.Equal("new-pass1", Password(userId));

            controller = Site.Prepare(new UserManagementController(), "ChangePassword");
            var again = (PasswordResetDetails)((ViewResult)controller.ChangePassword(key, false)).Model;
            // A used key is no longer pending, so the same link is refused the second time.
            Assert.Equal("No pending request found, Can't continue.", again.ErrorMsg);
        }

        [Fact]
        public void ChangePassword_RefusesAnEmptyOrMalformedKey()
        {
            var controller = Site.Prepare(new UserManagementController(), "ChangePassword");
            // An empty key and a key that is not a GUID each get their own message.
            Assert.Equal("Invalid Password reset request, Can't continue.", ((PasswordResetDetails)((ViewResult)controller.ChangePassword("", false)).Model).ErrorMsg);
            Assert.Equal("Invalid Password request key, Can't continue.", ((PasswordResetDetails)((ViewResult)controller.ChangePassword("not-a-key", false)).Model).ErrorMsg);
        }

        [Fact]
        public void Rule_AResetRequest_ForAnotherLoginCode_OrExpired_ChangesNothing()
        {
            string email;
            string userId = NewUser(out email);
            string key = ForgotPassword(email);

            var controller = Site.Prepare(new UserManagementController(), "ChangePassword");
            // The right key with a different login code is refused, and the password stays old.
            var posted = new PasswordResetDetails() { Key = key, LoginCode = "othercompany", Password = "x1", ConfirmPassword = "x1" };
            var result = (PasswordResetDetails)((ViewResult)controller.ChangePassword(posted, false)).Model;
            Assert.Equal("Invalid Login code/Request. Can't continue.", result.ErrorMsg);
            Assert.False(result.PasswordResetSuccessful);
            Assert.Equal("old", Password(userId));

            using (var central = ValsaVex.Tests.Database.Central())
            {
                // Marks the request expired directly in the central table, turning the key text
                // back into a Guid for the parameter.
                central.ExecuteCommand("UPDATE tblPasswordResetRequest SET HasExpired = 1 WHERE ValidationKey = {0}", new Guid(key));
            }
            // Checked through UserAccountManager instead of the controller, so the expiry message
            // comes from the validation step itself.
            var expired = new UserAccountManager().ValidatePasswordResetRequest(new PasswordResetInfo() { ValidationKey = key });
            Assert.Equal("Password reset request has got expired, Can't continue.", expired.ErrorMsg);
            Assert.False(expired.IsKeyValidAndPending);
        }

        [Fact]
        public void AppUsersResetMail_LinksToTheForm_ThatStoresTheNewPassword_Once()
        {
            string email;
            string userId = NewUser(out email);
            int record;
            using (var client = ValsaVex.Tests.Database.Client())
            {
                // The user's record number, which the app reset call takes instead of the user id.
                record = client.Usrs.Single(x => x.UId == userId).Id;
            }
            // the site's images/ go into the mail (HostingEnvironment.MapPath)
            Assert.Equal(ValsaVex.Tool.GlobalEnumeration.IOSUserPasswordOperation.OperationSuccessfull,
                Site.Hosted(() => new ValsaVex.Security.SecurityDataManager().RequestUserPasswordResetEmailbyUserrecordnumber(record, email)));
            // The mail is quoted-printable: soft line breaks (= at a line end) are removed first,
            // then each =XX hex pair becomes its character, so =3D gives =, and the href can be
            // matched whole.
            string mail = Regex.Replace(Regex.Replace(Mail.To(email).Last(), "=\r?\n", ""), "=([0-9A-F]{2})", // quoted-printable
                m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            // Captures the 36-character GUID requestToken of the UserRequestForPasswordChange
            // link, whatever host comes before it.
            var link = Regex.Match(mail, "href=\"[^\"]*/UserManagement/UserRequestForPasswordChange\\?requestToken=([0-9a-f-]{36})\"");
            Assert.True(link.Success);
            string token = link.Groups[1].Value;

            var controller = Site.Prepare(new UserManagementController(), "UserRequestForPasswordChange");
            // Opening with the token and true shows the form for the user and company the token
            // was issued for.
            var form = (IOSUserPasswordResetRequest)((ViewResult)controller.UserRequestForPasswordChange(token, true)).Model;
            Assert.True(string.IsNullOrEmpty(form.ErrorMsg), form.ErrorMsg);
            Assert.Equal(userId, form.UserName);
            Assert.Equal(Company, form.LoginCode);

            // a wrong captcha leaves the password as it was
            controller = Site.Prepare(new UserManagementController(), "UserRequestForPasswordChange");
            // Adding an error under the ReCaptcha key makes ModelState invalid, so this post must
            // not reset the password.
            controller.ModelState.AddModelError("ReCaptcha", "Incorrect captcha answer.");
            // Both fields get the same password, so the captcha is the only thing wrong.
            form.Password = form.ConfirmPassword = "App-pass2";
            Assert.False(((IOSUserPasswordResetRequest)((ViewResult)controller.UserRequestForPasswordChange(form)).Model).PasswordResetSuccessful);
            Assert.Equal("old", Password(userId));

            // the request's key sets no other user's password
            string otherEmail;
            string otherId = NewUser(out otherEmail);
            controller = Site.Prepare(new UserManagementController(), "UserRequestForPasswordChange");
            // Swaps in another user's id with this token; the reset must fail and leave that
            // user's password old.
            form.UserName = otherId;
            Assert.False(((IOSUserPasswordResetRequest)((ViewResult)controller.UserRequestForPasswordChange(form)).Model).PasswordResetSuccessful);
            Assert.Equal("old", Password(otherId));
            // Puts the right user back before the successful post.
            form.UserName = userId;

            // A new controller starts with a clean ModelState, so the captcha error no longer
            // applies.
            controller = Site.Prepare(new UserManagementController(), "UserRequestForPasswordChange");
            var done = (IOSUserPasswordResetRequest)((ViewResult)controller.UserRequestForPasswordChange(form)).Model;
            Assert.True(done.PasswordResetSuccessful, done.ErrorMsg);
            // The app reset stores a SHA-512 hash, and the test expects it to check against
            // app-pass2, the typed App-pass2 in lower case.
            Assert.True(ValsaVex.Tool.Helper.HashValueHelper.CheckHashValueText("app-pass2", ValsaVex.Tool.GlobalEnumeration.HashAlgorithm.SHA512, Password(userId)));

            controller = Site.Prepare(new UserManagementController(), "UserRequestForPasswordChange");
            var again = (IOSUserPasswordResetRequest)((ViewResult)controller.UserRequestForPasswordChange(token, true)).Model;
            // The used token is no longer pending, so opening it again is refused.
            Assert.Equal("No pending request found, Can't continue.", again.ErrorMsg);
        }
    }
}
