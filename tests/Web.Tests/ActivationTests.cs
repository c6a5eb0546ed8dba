/*
 * Drives the company sign-up verification page from end to end. Each test signs up a company
 * through RegistrationTests, reads its validation key back from the central database, then opens
 * and posts the verification page through a new CompanyValidationController. A successful
 * activation provisions a client database from a blank template and writes the company's
 * connection string into the site's configuration file, so the constructor prepares provisioning
 * once per process before any test runs. Success is judged by the report mail of the provisioning
 * run, the reloaded configuration and the rows of the new client database. The failure tests check
 * that no activation happens and no row changes.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using System.Xml.Linq;
using TimesheetAppForm.Controllers;
using TimesheetAppForm.Models.CompanyRegistration.Model;
using ValsaVex.Db;
using ValsaVex.Security.Data;
using ValsaVex.Tool.CompanyRegistration.Entity;
using ValsaVex.Tool.ConfigureNewClients;
using ValsaVex.Tests;
using Xunit;

namespace Web.Tests
{
    /// <summary>
    /// The verification link and the account activation, which provisions the client database
    /// (the task stand-in starts ConfigureClient.exe beside this assembly, with this assembly's settings).
    /// </summary>
    public class ActivationTests
    {
        /// <summary>
        /// Exact error texts the controller puts in ErrorMsg; the asserts compare them whole, so
        /// any change of wording in the controller fails these tests.
        /// </summary>
        private const string Invalid = "Invalid account verification request. Can't continue.";
        private const string AlreadyActivated = "Account already verified & activated.";
        /// <summary>
        /// Static, so the flag is shared by every test instance created in the same process, and
        /// preparation is done only once.
        /// </summary>
        private static bool provisioningReady;

        /// <summary>
        /// xUnit creates a new instance for every test, so this runs before each test, while the
        /// static flag limits the preparation to the first one.
        /// </summary>
        public ActivationTests()
        {
            Site.Init();
            PrepareProvisioning();
        }

        /// <summary>
        /// Once a run, what start.sh's prepare-run.sh does for the site: the blank template database behind
        /// Blank_DB_TIMESHEET, the Timesheet database server row pointing at this run's stand-in and a folder
        /// here, the backup folder of the settings, and the settings themselves beside ConfigureClient.exe.
        /// </summary>
        private static void PrepareProvisioning()
        {
            if (provisioningReady) return;
            string here = AppDomain.CurrentDomain.BaseDirectory;
            // Copies this test host's config file, overwriting any earlier copy, to the file name
            // .NET reads for ConfigureClient.exe, so the launched program sees the same connection
            // strings and app settings.
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, Path.Combine(here, "ConfigureClient.exe.config"), true);
            // BLANK_DB_CREATE_BAK_LOCATION is combined with the base directory, so a relative
            // setting lands here; CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(Path.Combine(here, ConfigurationManager.AppSettings["BLANK_DB_CREATE_BAK_LOCATION"]));

            var central = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["PSUsers"].ConnectionString);
            // Uses the server and credentials of the central PSUsers connection with only the
            // catalog changed, so the template sits on the same server.
            string blank = new SqlConnectionStringBuilder(central.ConnectionString) { InitialCatalog = "ValsaVexBlank" }.ConnectionString;
            // Builds the template from the schema scripts but skips files whose names start with
            // seed-, so it has structure without seed rows; ordinal sorting runs the scripts in a
            // fixed order by name, with 010 before 020 whatever the culture.
            ValsaVex.DbSetup.Program.Create(blank, Directory.GetFiles(Database.SchemaDir, "*.sql")
                .Where(f => !Path.GetFileName(f).StartsWith("seed-")).OrderBy(f => f, StringComparer.Ordinal).ToArray());
            string connectionStrings = Path.Combine(here, "connectionStrings.config");
            XDocument doc = XDocument.Load(connectionStrings);
            // The entry is added and the file saved only if the name is missing, so repeated runs
            // over the same output folder don't add a duplicate Blank_DB_TIMESHEET.
            if (!doc.Root.Elements("add").Any(e => (string)e.Attribute("name") == "Blank_DB_TIMESHEET"))
            {
                doc.Root.Add(new XElement("add", new XAttribute("name", "Blank_DB_TIMESHEET"), new XAttribute("connectionString", blank), new XAttribute("providerName", "System.Data.SqlClient")));
                doc.Save(connectionStrings);
            }
            using (var db = Database.Central())
            {
                // Points the database-server rows for industry code tim at the central server and
                // at a temp folder under the base directory, so activation provisions clients on
                // the server this run uses.
                db.ExecuteCommand("UPDATE dbo.ServerDetails SET SqlDataSource = {0}, ServerTempFolder = {1} WHERE IsDBServer = 1 AND IndustryCode = 'tim'",
                    central.DataSource, Path.Combine(here, "activation", "sqltemp"));
            }
            // Set only after every step has succeeded, so if preparation throws, the next test's
            // constructor tries again.
            provisioningReady = true;
        }

        /// <summary>
        /// The key comes from the pending-validation row of the login code; Single throws if the
        /// code has no row or more than one.
        /// </summary>
        private static string KeyOf(string code)
        {
            using (var db = Database.Central())
            {
                return db.PendingUserValidation.Single(x => x.LoginCode == code).ValidationValue.ToString();
            }
        }

        /// <summary>
        /// GET side of ValidateEmailId, returning the details the link shows for a key; the false
        /// argument is passed to the controller unchanged.
        /// </summary>
        private static ClientVerificationDetails Open(string key)
        {
            var controller = Site.Prepare(new CompanyValidationController(), "ValidateEmailId");
            return (ClientVerificationDetails)((ViewResult)controller.ValidateEmailId(key, false)).Model;
        }

        /// <summary>
        /// POST side: only the login code, user id and user name from the shown page are posted
        /// back, plus the password twice, so a test can pair one registration's details with
        /// another registration's key.
        /// </summary>
        private static ClientVerificationDetails Activate(ClientVerificationDetails shown, string key, string password)
        {
            var controller = Site.Prepare(new CompanyValidationController(), "ValidateEmailId");
            var posted = new ClientVerificationDetails() { LoginCode = shown.LoginCode, MainUserId = shown.MainUserId, MainUserName = shown.MainUserName, Password = password, ConfirmPassword = password };
            return (ClientVerificationDetails)((ViewResult)controller.ValidateEmailId(posted, key, false)).Model;
        }

        /// <summary>ConfigureClient's report to the client-creation list, its last step (null after a minute).</summary>
        private static string WaitForProvisioningReport(string code)
        {
            // Polls the captured mail every 250 ms until 60 seconds of UTC time have passed,
            // because the provisioning run finishes after the POST has returned.
            for (DateTime end = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < end; Thread.Sleep(250))
            {
                // Matching on the subject with the login code ignores reports for other tests'
                // companies in the same mailbox.
                string report = Mail.To("client-creation@localhost").FirstOrDefault(m => m.Contains("Subject: New Client - " + code));
                if (report != null) return report;
            }
            return null;
        }

        [Fact]
        public void TheVerificationLinkShowsTheAccount_AndSettingThePasswordProvisionsTheClient()
        {
            // Unique gives a new login code per run, so rows left by earlier runs don't collide,
            // and the e-mail address is built from it.
            string code = RegistrationTests.Unique("ac"), email = code + "@example.com";
            RegistrationTests.SignUp(code, email);
            string key = KeyOf(code);

            ClientVerificationDetails shown = Open(key);
            // An empty string, not null, marks a key that matched a pending registration.
            Assert.Equal("", shown.ErrorMsg);
            Assert.Equal(code, shown.LoginCode);
            // Must match the main user's name that RegistrationTests.SignUp registers.
            Assert.Equal("Ann Lee", shown.MainUserName);

            ClientVerificationDetails done = Activate(shown, key, "newpass1");
            // ProcessCompleted only means the site accepted the activation; the client database is
            // made later, so the test waits for the report before looking at it.
            Assert.True(done.ProcessCompleted, done.ErrorMsg);
            string report = WaitForProvisioningReport(code);
            Assert.NotNull(report);
            Assert.DoesNotContain("Configuration Failed", report);

            // the configuration as read again when the site reloads it (push-config.sh, BATCH_FILEPATH)
            var map = new ExeConfigurationFileMap() { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            // Reopens the config file from disk instead of reading ConfigurationManager's cached
            // sections, because provisioning writes the new connection string, named by login
            // code, into that file.
            ConnectionStringSettings companyDb = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings[code];
            Assert.NotNull(companyDb);
            // The catalog is named from the login code: for code ac1 it would be 'valsavex - ac1'.
            Assert.Contains("Initial Catalog='valsavex - " + code + "'", companyDb.ConnectionString);
            using (var client = new CpContext(companyDb.ConnectionString))
            {
                // Single asserts that the new database holds exactly one user, the main user, and
                // that its password is stored exactly as it was typed.
                var user = client.Usrs.Single();
                Assert.Equal(shown.MainUserId, user.UId);
                Assert.Equal("newpass1", user.Psw);
                // Provisioning adds two sales reps: a discontinued one named after the company and
                // an active one for the main user.
                Assert.Equal("Company " + code, client.SalesRepLists.Single(x => x.Discontinued).Name);
                Assert.Equal("Ann Lee", client.SalesRepLists.Single(x => !x.Discontinued).Name);
                Assert.Equal("Company " + code, client.Setups.Single().CoName);
            }
            Assert.Contains("Subject: Welcome to", Mail.To(email).Last());

            // After activation, both GET and POST with the same key are refused, so a reused link
            // cannot set the password again.
            Assert.Equal(AlreadyActivated, Open(key).ErrorMsg);
            Assert.Equal(AlreadyActivated, Activate(shown, key, "other1").ErrorMsg);
        }

        [Fact]
        public void ValidateEmailId_WithAKeyOfNoRegistration_SaysTheRequestIsInvalid_AndActivatesNothing()
        {
            string code = RegistrationTests.Unique("bk");
            RegistrationTests.SignUp(code, code + "@example.com");
            // A fresh random GUID, in the same form as real keys, that no registration holds.
            string badKey = Guid.NewGuid().ToString();

            ClientVerificationDetails shown = Open(badKey);
            Assert.Equal(Invalid, shown.ErrorMsg);
            // The invalid page leaves LoginCode as an empty string rather than null.
            Assert.Equal("", shown.LoginCode);
            // Posts a real registration's login code and user id with the bad key, so the refusal
            // must come from the key and not from unknown details.
            ClientVerificationDetails posted = Activate(new ClientVerificationDetails() { LoginCode = code, MainUserId = Open(KeyOf(code)).MainUserId }, badKey, "newpass1");
            Assert.Equal(Invalid, posted.ErrorMsg);
            Assert.False(posted.ProcessCompleted);
            using (var db = Database.Central())
            {
                Assert.False(db.PendingUserValidation.Single(x => x.LoginCode == code).IsActivated);
            }
        }

        [Fact]
        public void ValidateEmailId_WithTheKeyOfAnotherRegistration_SaysTheRequestIsInvalid_AndChangesNeither()
        {
            string code = RegistrationTests.Unique("ka"), other = RegistrationTests.Unique("kb");
            RegistrationTests.SignUp(code, code + "@example.com");
            RegistrationTests.SignUp(other, other + "@example.com");

            // Shows the details of registration other but posts them with code's key, so the
            // controller must catch the mismatch between key and login code.
            ClientVerificationDetails posted = Activate(Open(KeyOf(other)), KeyOf(code), "newpass1");
            Assert.Equal(Invalid, posted.ErrorMsg);
            Assert.False(posted.ProcessCompleted);
            using (var db = Database.Central())
            {
                Assert.False(db.PendingUserValidation.Single(x => x.LoginCode == code).IsActivated);
                // The other registration's password must still be the value it was signed up with,
                // proving the post updated neither account.
                Assert.Equal("secret1", db.UsrMain.Single(x => x.LoginCode == other).Psw);
            }
        }

        [Fact]
        public void Provisioning_PicksTheDatabaseServerWithTheFewestClients()
        {
            // Three unique names: the company to provision, a busy company that occupies a server,
            // and the data source of a new empty server.
            string code = RegistrationTests.Unique("lb"), busy = RegistrationTests.Unique("lc"), idle = RegistrationTests.Unique("idle");
            using (var db = Database.Central())
            {
                // The first enabled ios database server by Id; the busy company is placed on it
                // below.
                string seeded = db.ServerDetails.Where(x => x.IsDBServer && x.isEnabled && x.IndustryCode == "ios").OrderBy(x => x.Id).First().SqlDataSource;
                // Adds a second enabled ios database server that no company uses, with the idle
                // name as its data source.
                db.ExecuteCommand("INSERT INTO dbo.ServerDetails (ServerIP, IsDBServer, SqlInstanceName, SqlDataSource, SqlRptServAdd, SqlRptClientDir, IndustryCode, ServerTempFolder, ServerDBFolder, ServerFileIP, isEnabled, ApiBaseUri) VALUES ('127.0.0.1', 1, '', {0}, '', '', 'ios', '', '', '127.0.0.1', 1, '')", idle);
                db.WebUsers.InsertOnSubmit(new WebUsers { LoginCode = busy, IndustryCode = "ios", DBId = seeded, ServAdd = "x", ApiBaseUri = "", UsingSQLServer = true, UpdateSql = true, WebUserGuid = Guid.NewGuid() });
                // The company being provisioned has no DBId yet, so the server choice is left to
                // ConfigureClient.
                db.WebUsers.InsertOnSubmit(new WebUsers { LoginCode = code, IndustryCode = "ios", ApiBaseUri = "", UsingSQLServer = true, UpdateSql = true, WebUserGuid = Guid.NewGuid() });
                db.SubmitChanges();
            }
            try
            {
                // Calls the provisioning manager in-process instead of going through activation;
                // the idle server has no clients and the seeded one has busy, so the idle server
                // must be chosen.
                var config = new ConfigureNewClientDataManager().ConfigureClient(code, RegistrationType.iOSSalesApp);
                Assert.Equal(idle, config.DBDataSource);
            }
            finally
            {
                // Removes the extra server and both companies even if the assert fails, so later
                // ios provisioning in other tests does not pick the extra server.
                using (var db = Database.Central())
                {
                    db.ExecuteCommand("DELETE FROM dbo.ServerDetails WHERE SqlDataSource = {0}", idle);
                    db.ExecuteCommand("DELETE FROM dbo.WebUsers WHERE LoginCode IN ({0}, {1})", code, busy);
                }
            }
        }

        [Fact]
        public void Activation_WhenTheProvisioningProgramIsMissing_IsRolledBack()
        {
            string code = RegistrationTests.Unique("rb");
            RegistrationTests.SignUp(code, code + "@example.com");
            string key = KeyOf(code);
            ClientVerificationDetails shown = Open(key);

            // The path of ConfigureClient.exe from the app settings; renaming the file makes the
            // activation's launch of the program fail.
            string program = ConfigurationManager.AppSettings["ValsaVex.ClientCreation.ApplicationPath"];
            File.Move(program, program + ".away");
            ClientVerificationDetails posted;
            try
            {
                posted = Activate(shown, key, "newpass1");
            }
            finally
            {
                // Restored in finally, so later tests can still provision even if Activate throws.
                File.Move(program + ".away", program);
            }

            // The user sees only this generic message, not the launch error itself.
            Assert.Equal("Server exception, Unable to activate your account.", posted.ErrorMsg);
            Assert.False(posted.ProcessCompleted);
            using (var db = Database.Central())
            {
                // Rollback check: the WebUsers row that activation adds is absent and the pending
                // validation is still not activated.
                Assert.False(db.WebUsers.Any(x => x.LoginCode == code));
                Assert.False(db.PendingUserValidation.Single(x => x.LoginCode == code).IsActivated);
            }
        }
    }
}
