/*
 * Integration tests drive the library's login, permission, licence, logging, upload, report, mail
 * and web helper classes through the same entry classes the application uses, and check the rows
 * they write in the central and client databases. The constructor runs before every test. It makes
 * sure both databases exist, points DbFactory's client connection at the "client" name and adds
 * the matching company to the central WebUsers table only when it is missing. Small helpers insert
 * users, branches and companies through their own short-lived contexts and read rows back the same
 * way, so assertions see only what was committed. Random tags cut from Guids keep rows of separate
 * tests and runs apart.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using ValsaVex.ApiMonitor;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Flow;
using ValsaVex.Internal;
using ValsaVex.LogActivities;
using ValsaVex.LogError;
using ValsaVex.Net;
using ValsaVex.Reports;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Storage;
using ValsaVex.Tool.GlobalAppSettings;
using ValsaVex.Tool.Helper;
using ValsaVex.Tool.UserAccountManagement;
using ValsaVex.Tool.UserAccountManagement.Entity;
using ValsaVex.Web;
using Xunit;
using GlobalAppSettings = ValsaVex.Tool.GlobalAppSettings.GlobalAppSettings;
using ReasonType = ValsaVex.Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType;
using ScreenType = ValsaVex.Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType;
using UserDetails = ValsaVex.Publicmodels.PublicModelInformation.UserDetails;

namespace ValsaVex.Tests
{
    /// <summary>
    /// The library's foundation classes (login, permissions, licences, API tokens, logs, uploads, reports, mail, web helpers) through its entry classes
    /// against the SQL Server stand-in. The company whose client database the run's "client"
    /// connection string names logs in under the login code "client": the library switches to a
    /// company's database by using its login code as the connection-string name.
    /// </summary>
    public class FoundationTests
    {
        /// <summary>
        /// The client connection-string name, which also serves as the shared company's login code.
        /// </summary>
        private const string Client = DbFactory.DefaultClientDbConnectionName;
        /// <summary>
        /// Makes the check for the shared company and its insert one step when several instances of
        /// this class are built at once.
        /// </summary>
        private static readonly object gate = new object();

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test; the databases
        /// are still created only once per run.
        /// </summary>
        public FoundationTests()
        {
            Database.EnsureCreated();
            // DbFactory's client contexts from here on open the database named by this connection
            // string.
            DbFactory.Instance.ClientConnectionName = Client;
            lock (gate)
            {
                using (var central = Database.Central())
                {
                    // The company row is inserted only when missing, so repeated runs against the
                    // same central database reuse it with 0 licences and 0 in use.
                    if (!central.WebUsers.Any(w => w.LoginCode == Client))
                    {
                        central.WebUsers.InsertOnSubmit(NewCompany(Client, 0, 0));
                        central.SubmitChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Lower-case hex cut from a new Guid, with length up to 32; Stage.Unique does the same but
        /// upper-cases.
        /// </summary>
        private static string Tag(int length) { return Guid.NewGuid().ToString("N").Substring(0, length); }

        /// <summary>
        /// The company password is "co-" + code, which tests read back through CentralCompany.
        /// </summary>
        private static WebUsers NewCompany(string code, int licences, int used)
        {
            return new WebUsers
            {
                LoginCode = code, CompanyName = "Co " + code, Password = "co-" + code, IndustryCode = "PSO",
                Country = "Australia", NoLicences = licences, LC = used, UpdPlanTemplate = "", ApiBaseUri = "",
                UsingSQLServer = true, UpdateSql = false
            };
        }

        /// <summary>
        /// Reads the company row as stored now; Single throws when no company has the code.
        /// </summary>
        private static WebUsers CentralCompany(string code)
        {
            using (var central = Database.Central())
            {
                return central.WebUsers.Single(w => w.LoginCode == code);
            }
        }

        /// <summary>
        /// The password goes into Psw as plain text, and tests then log in with the same text.
        /// </summary>
        private static Usr NewUser(string group)
        {
            string tag = Tag(7);
            var usr = new Usr
            {
                UId = "u" + tag, Psw = "p" + tag, FNa = "F" + tag, Sur = "S" + tag, UTy = group, UserActive = true,
                CreatedDate = DateTime.Now, ModifiedDateUTC = DateTimeOffset.UtcNow
            };
            using (var client = Database.Client())
            {
                client.Usrs.InsertOnSubmit(usr);
                client.SubmitChanges();
            }
            return usr;
        }

        private static Usr FindUser(string uid)
        {
            using (var client = Database.Client())
            {
                // Returns null when no user has the id, which the logout and delete tests check.
                return client.Usrs.SingleOrDefault(u => u.UId == uid);
            }
        }

        private static SalesRepList NewBranch()
        {
            string tag = Tag(6);
            var branch = new SalesRepList
            {
                PCode = tag, Name = "Branch " + tag, Discontinued = true, DtFmt = "dd/mm/yyyy", TmDif = 0,
                CreateDate = DateTime.Now, ModifiedDate = DateTime.Now, ModifiedDateUTC = DateTimeOffset.UtcNow
            };
            using (var client = Database.Client())
            {
                client.SalesRepLists.InsertOnSubmit(branch);
                client.SubmitChanges();
            }
            return branch;
        }

        /// <summary>
        /// SingleOrDefault throws when more than one entry contains the text, so callers search for
        /// a tag unique to their test.
        /// </summary>
        private static LogFile ClientLog(string details)
        {
            using (var client = Database.Client())
            {
                return client.LogFiles.SingleOrDefault(l => l.Details.Contains(details));
            }
        }

        /// <summary>
        /// A request for page.aspx with no session; the response writes into a StringWriter.
        /// </summary>
        private static HttpContext FakeHttpContext()
        {
            return new HttpContext(new HttpRequest("page.aspx", "http://localhost/pos/page.aspx", ""), new HttpResponse(new StringWriter()));
        }

        // Company + user login, token (cookie) issued, token authenticates, logout ends it;
        // WebUsers.LC counts the company's tokens (licence counting).
        [Fact]
        public void Login_issues_a_token_that_authenticates_and_logout_ends_it()
        {
            var usr = NewUser("Sales");
            var branch = NewBranch();
            // The arguments are user id, user password, company login code and the company's
            // password read from the central row.
            User user = new Authentication().Authenticate(usr.UId, usr.Psw, Client, CentralCompany(Client).Password);
            Assert.Equal(usr.UId, user.Username);
            Assert.Equal(Client, user.Company.Code);
            // The branch is set before Verify and before the token is issued, and the token keeps
            // its code, as the BranchCode check below shows.
            user.Branch = new ValsaVexManager().GetBranch(branch.PCode);
            Assert.Equal(UserStatus.Verified, user.Verify("10.9.8.7"));

            // GetAuthId issues the token as a Guid for the user and the client address, and sets
            // the user's LogTime.
            Guid token = new Auditor(user).GetAuthId(user, "10.9.8.7");
            var authToken = new AuthToken(token.ToString());
            Assert.True(authToken.IsValid());
            Assert.Equal(branch.PCode, authToken.BranchCode);
            Assert.NotNull(FindUser(usr.UId).LogTime);
            int usedAtLogin = new AccountManager().GetNoOfLicensesUsed(Client);
            // The licence count right after login must equal the number of tokens the company
            // holds.
            Assert.Equal(new AuthTokenList(Client).CountCompanyTokens(), usedAtLogin);

            // The token alone is enough to rebuild the user, the branch included.
            User again = new Authentication().Authenticate(token.ToString());
            Assert.Equal(usr.UId, again.Username);
            Assert.Equal(branch.PCode, again.Branch.Code);

            new UserLoginList(Client).Logout(authToken);
            Assert.False(new AuthToken(token.ToString()).IsValid());
            Assert.Null(FindUser(usr.UId).LogTime);
            // Logout removes the token, clears LogTime and lowers the licence count by exactly
            // one.
            Assert.Equal(usedAtLogin - 1, new AccountManager().GetNoOfLicensesUsed(Client));
        }

        // Wrong company password, wrong user password and unknown tokens get no user.
        [Fact]
        public void Wrong_passwords_and_unknown_tokens_are_refused()
        {
            var usr = NewUser("Sales");
            var auth = new Authentication();
            // Any wrong part of the login gives null rather than an exception; so does an unknown
            // token.
            Assert.Null(auth.Authenticate(usr.UId, usr.Psw, Client, "wrong"));
            Assert.Null(auth.Authenticate(usr.UId, "wrong", Client, CentralCompany(Client).Password));
            Assert.Null(auth.Authenticate(Guid.NewGuid().ToString()));
            Assert.False(new AuthToken(Guid.NewGuid().ToString()).IsValid());
        }

        // A group restricted to network ranges logs in only from inside them; a company denied
        // login is refused before anything else.
        [Fact]
        public void Ip_restricted_group_and_denied_company_are_refused()
        {
            string group = "G" + Tag(8);
            using (var client = Database.Client())
            {
                // An access row with AccessPage "NewtorkAddRestrict" marks the group as limited to
                // the allowed network ranges.
                client.UserAccess.InsertOnSubmit(new UserAccess { GroupName = group, AccessPage = "NewtorkAddRestrict", AccessFunc = 0 });
                client.SubmitChanges();
                // ExecuteCommand turns {0} and {1} into SQL parameters; the inserted range is the
                // one the next checks fall inside or outside.
                client.ExecuteCommand("INSERT INTO AllowedNetworkAddresses (IPstartRange, IPEndRange) VALUES ({0}, {1})", "10.1.0.0", "10.1.255.255");
            }
            var user = new User { Username = "x", GroupName = group, Company = new Authentication().getCompanyDetailsByLoginCode(Client) };
            // An address outside the inserted range gives IpRestriction; one inside it is
            // Verified.
            Assert.Equal(UserStatus.IpRestriction, user.Verify("10.2.0.1"));
            Assert.Equal(UserStatus.Verified, user.Verify("10.1.2.3"));
            user.Company.IsLoginAllowed = false;
            // With IsLoginAllowed cleared the answer is SystemDenied even from an allowed address.
            Assert.Equal(UserStatus.SystemDenied, user.Verify("10.1.2.3"));
        }

        // A group's screen permissions decide, are copied to another group, and a group
        // with members can't be deleted.
        [Fact]
        public void Group_permissions_are_checked_copied_and_the_group_deleted()
        {
            string from = "P" + Tag(8), to = "Q" + Tag(8);
            var who = new User { Username = "admin", Company = new Company { Code = Client } };
            var users = new UserManager();
            Assert.Equal(from, users.CreateUserGroup(from, who).Name);
            // Creating a group whose name already exists returns null.
            Assert.Null(users.CreateUserGroup(from, who));
            users.CreateUserGroup(to, who);
            using (var client = Database.Client())
            {
                // This one access row must grant AllowUserToCreateBackorders but neither of the
                // other two permissions checked below.
                client.UserAccess.InsertOnSubmit(new UserAccess { GroupName = from, AccessPage = "PSSale_Product_Entry.cfm", AccessFunc = 18 });
                client.SubmitChanges();
            }

            var permissions = new PermissionManager();
            var member = new User { Username = "m", GroupName = from, Company = new Company { Code = Client } };
            Assert.True(permissions.UserHasPermission(member, UserPermission.AllowUserToCreateBackorders));
            Assert.False(permissions.UserHasPermission(member, UserPermission.DenyDiscountBelowMinimumRrp));
            Assert.False(permissions.UserHasPermission(member, UserPermission.EnforceContractEndDateOnPhoneSale));
            // The second group has no access rows yet, so it lacks the permission.
            Assert.False(permissions.GroupHasPermission(Client, to, UserPermission.AllowUserToCreateBackorders));

            // Copying gives the target group the source group's access rows; a new
            // PermissionManager sees the permission.
            Assert.True(users.CopyUserGroup(from, to, who));
            Assert.True(new PermissionManager().GroupHasPermission(Client, to, UserPermission.AllowUserToCreateBackorders));

            NewUser(to);
            // A user in the group makes DeleteUserGroup throw CpException. The source group has no
            // members and is deleted along with its access rows.
            Assert.Throws<CpException>(() => users.DeleteUserGroup(to, who));
            Assert.True(users.DeleteUserGroup(from, who));
            Assert.DoesNotContain(users.GetAllUserGroups(), g => g.Name == from);
            Assert.Empty(new SecurityDataManager().GetAllUserAccess(from));
        }

        // A new user gets a password stored as a salted hash of its lower-cased text, checked
        // at login; the user is then deleted.
        [Fact]
        public void Created_user_gets_a_hashed_password_and_is_deleted()
        {
            string tag = Tag(7), uid = "n" + tag;
            var data = new SecurityDataManager();
            // The user is created with one password and then given another; only the second is
            // used below.
            var created = data.CreateUser(new UserDetails { FirstName = "Fn" + tag, SurName = "Sn", UserName = uid, UserPassword = "1234", UserType = "Sales" });
            Assert.True(created.ID > 0);
            Assert.NotNull(data.UpdateUserPasswordDetails(new UserDetails { UserName = uid, UserPassword = "Secret9" }));
            // The stored value is not the lower-cased text itself.
            Assert.NotEqual("secret9", FindUser(uid).Psw);

            var auth = new Authentication();
            // The upper-case form of the password is accepted and a different one is refused.
            Assert.Equal(uid, auth.AuthenticateUserv3(uid, "SECRET9").Username);
            Assert.Null(auth.AuthenticateUserv3(uid, "Secret8"));

            // DeleteUserByUserName returns true and the row is gone afterwards.
            Assert.True(data.DeleteUserByUserName(uid));
            Assert.Null(FindUser(uid));
        }

        // The licence check stays in force: a company whose licences are all in use is refused
        // (a user already logged in keeps the session), and so is one behind on payment.
        [Fact]
        public void Company_out_of_licences_or_behind_on_payment_is_refused()
        {
            string code = "L" + Tag(9);
            using (var central = Database.Central())
            {
                // Two licences, both in use.
                central.WebUsers.InsertOnSubmit(NewCompany(code, 2, 2));
                central.SubmitChanges();
            }
            var accounts = new AccountManager();
            Assert.Equal(2, accounts.GetNoOfLicensesUsed(code));
            var company = new Authentication().getCompanyDetailsByLoginCode(code);
            // With both licences taken, a user with no LastLogin is refused with LicensesRunOut;
            // one with LastLogin set passes with None.
            Assert.Equal(UserStatus.LicensesRunOut, accounts.Verify(new User { Company = company }));
            Assert.Equal(UserStatus.None, accounts.Verify(new User { Company = company, LastLogin = DateTime.Now }));
            // Verify reads the licence and payment fields from the Company object passed in, so
            // changing them in memory changes the result without saving.
            company.NoOfLicenses = 3;
            Assert.Equal(UserStatus.None, accounts.Verify(new User { Company = company }));
            // Three licences leave one free, and the test also expects 0 licences to pass.
            company.NoOfLicenses = 0;
            Assert.Equal(UserStatus.None, accounts.Verify(new User { Company = company }));

            // A payment date of yesterday gives OutstandingPayment; today passes.
            company.PaymentDate = DateTime.Today.AddDays(-1);
            Assert.Equal(UserStatus.OutstandingPayment, accounts.Verify(new User { Company = company }));
            company.PaymentDate = DateTime.Today;
            Assert.Equal(UserStatus.None, accounts.Verify(new User { Company = company }));
        }

        // The first payment ends the trial and sets the next due date a month after joining;
        // each later payment moves it on a month.
        [Fact]
        public void Payments_end_the_trial_and_move_the_due_date_on()
        {
            string code = "T" + Tag(9);
            var trial = NewCompany(code, 1, 0);
            trial.IsTrial = true;
            using (var central = Database.Central())
            {
                central.WebUsers.InsertOnSubmit(trial);
                central.SubmitChanges();
            }
            var accounts = new AccountManager();
            // The first call clears IsTrial and sets NextPayDate to DateJoined plus one month.
            var first = accounts.UpdateNextPaymentDueDateAndTrialFlag(new Company { Code = code });
            Assert.False(first.IsTrial);
            Assert.Equal(first.DateJoined.AddMonths(1), first.NextPayDate);
            var second = accounts.UpdateNextPaymentDueDateAndTrialFlag(new Company { Code = code });
            // The expected date adds one month twice instead of two months at once, which differs
            // at month ends: a join on the 31st gives the 28th or 29th after one step, and the
            // next step keeps that day.
            Assert.Equal(first.DateJoined.AddMonths(1).AddMonths(1), CentralCompany(code).NextPayDate);
        }

        // Online access tokens, the web-API request log, usage counting and the global settings
        // split into public and private ones.
        [Fact]
        public void Api_token_request_log_usage_count_and_global_settings()
        {
            var auth = new Authentication();
            string key = Guid.NewGuid().ToString("N");
            // The stored token gets a database id above 0 and is found again by its key.
            Assert.True(auth.CreateOnlineAccessToken(new TokenAccessStore { LoginCode = Client, CompanyUser = "api", AccessToken = key, CreatedDate = DateTime.Now }).Id > 0);
            Assert.Equal("api", auth.GetOnlineTokenByKey(key).CompanyUser);
            Assert.Null(auth.GetOnlineTokenByKey("no-such-key"));
            // The request log entry gets an id above 0.
            Assert.True(auth.AddApiActivity(new WebApiRequestResponseLog { Application = "tests", RequestUri = "/api/" + key, ResponseStatusCode = 200 }).ApiLogEntryId > 0);

            var company = CentralCompany(Client);
            var usage = new WebApiUsageManager();
            // The stored row holds the company code and 1024 as AccessDataBytes.
            usage.AddToUsageMonitor(company, "q=" + key, 5, 1024);
            // The API access count is checked against the company row read before the call, which
            // must be exactly one lower.
            usage.RecordApiAcessCount(company);
            using (var central = Database.Central())
            {
                var logged = central.ApiUsageLog.Single(u => u.RequestQuery == "q=" + key);
                Assert.Equal(Client, logged.CompanyCode);
                Assert.Equal(1024, logged.AccessDataBytes);
            }
            Assert.Equal(company.ApiAccessCount + 1, CentralCompany(Client).ApiAccessCount);

            using (var central = Database.Central())
            {
                // PublicUse 1 marks a public setting and 0 a private one.
                central.ExecuteCommand("INSERT INTO tblApplicationGlobalSettings (Name, Description, Link, PublicUse) VALUES ({0}, '', '', 1)", "pub" + key);
                central.ExecuteCommand("INSERT INTO tblApplicationGlobalSettings (Name, Description, Link, PublicUse) VALUES ({0}, '', '', 0)", "own" + key);
            }
            // true returns only public settings and false only private ones; each list must lack
            // the other's row.
            var shown = auth.GlobalSettingsForApplication(true).Select(s => s.Name).ToList();
            var kept = auth.GlobalSettingsForApplication(false).Select(s => s.Name).ToList();
            Assert.Contains("pub" + key, shown);
            Assert.DoesNotContain("own" + key, shown);
            Assert.Contains("own" + key, kept);
            Assert.DoesNotContain("pub" + key, kept);

            // A payment provider without a surcharge rate is read.
            using (var central = Database.Central())
            {
                // SurchargeRate is left out of the insert, so the provider reads back with
                // SurchargeRate and IsCompany null.
                central.ExecuteCommand("INSERT INTO tblOnlinePaymentProviders (SystemType, Name, Key1, AccessUrl) VALUES ({0}, 'Pay', 'k1', '')", "pp" + key);
            }
            var provider = auth.OnlinePaymentProviderByName("pp" + key);
            Assert.Equal("Pay", provider.Name);
            Assert.Null(provider.SurchargeRate);
            Assert.Null(provider.IsCompany);
            // The SMTP server setting points at this machine's loopback address, which the mail
            // test relies on.
            Assert.Equal("127.0.0.1", GlobalAppSettings.SmtpEmailServerAddress);
        }

        // Activity log entries (data manager, auditor, log entry builder) and the error log.
        [Fact]
        public void Activity_audit_and_error_log_entries()
        {
            string tag = Tag(12);
            // The details are passed with spaces around them and stored trimmed. Action and screen
            // are stored as words with spaces ("Change Password", "User Maintenance").
            new LogDataManager().LogEntry(LogAction.ChangePassword, ScreenType.UserMaintenance, "  " + tag + "a ", "why", "bob");
            var entry = ClientLog(tag + "a");
            Assert.Equal("Change Password", entry.Action);
            Assert.Equal("User Maintenance", entry.Screen);
            Assert.Equal(tag + "a", entry.Details);
            Assert.Equal("bob", entry.User);

            var who = new User { Username = "Alice", Branch = new Branch { Code = "B9" }, TimeDifferenceInMinutes = 120 };
            // Through Auditor, action and screen are stored upper-case, the user name lower-case
            // and the branch code as given.
            new Auditor(who).Log(LogAction.DeleteFile, "Uploads", tag + "b", "r");
            var audit = ClientLog(tag + "b");
            Assert.Equal("DELETE FILE", audit.Action);
            Assert.Equal("UPLOADS", audit.Screen);
            Assert.Equal("alice", audit.User);
            Assert.Equal("B9", audit.Branch);
            // TimeDifferenceInMinutes of 120 moves the entry date two hours ahead of local time;
            // the range allows five minutes either way.
            Assert.InRange(audit.EntryDate, DateTime.Now.AddMinutes(115), DateTime.Now.AddMinutes(125));

            // The superuser name is put in front of the trimmed details ("Superuser: super1 d")
            // and the action spelled in words.
            var built = LogAction.DeleteUserGroup.LogEntryAction(ScreenType.UserMaintenance, " d ", ReasonType.Delete, "bob", "", "super1");
            Assert.Equal("Superuser: super1 d", built.Details);
            Assert.Equal("Delete User Group", built.Action);

            // The last argument is stored as RandomNumber, which finds the row again; a new entry
            // is unresolved.
            Assert.True(new ErrorManager().AddToErrorLog("co", "bob", "boom", "b", "r", "h", "t", "q", true, tag));
            using (var central = Database.Central())
            {
                var error = central.ErrorLog.Single(e => e.RandomNumber == tag);
                Assert.Equal("boom", error.DiagnosticInfo);
                Assert.False(error.Resolved);
            }
        }

        // An upload is listed with its audit, counted in the used quota, linked for download
        // and thumbnails, and deleted again (also unlinking a branch logo that used it).
        [Fact]
        public void Upload_is_listed_linked_counted_and_deleted()
        {
            // The stored path uses a backslash, and the thumbnail link below shows it with forward
            // slashes under /_Uploads/<company>/.
            string tag = Tag(8), path = "logos\\" + tag + ".png";
            var who = new User { Username = "uploader", Company = new Company { Code = Client } };
            var manager = new ValsaVexManager(who, "Uploads");
            int quota = manager.GetCompanyUsedQuota(Client);
            // The 2048 passed as size is added to the company's used quota and removed again on
            // delete.
            manager.AddUploadFile("logo", "B1", tag + ".png", "logo", 2048, path);
            Assert.Equal(quota + 2048, manager.GetCompanyUsedQuota(Client));
            Assert.Equal("UPLOAD", ClientLog("name:" + tag + ".png").Action);

            // WebAppStorage is built while a request context is current; finally clears it so
            // later tests on this thread don't see it.
            HttpContext.Current = FakeHttpContext();
            WebAppStorage storage;
            try
            {
                storage = new WebAppStorage(path);
                Assert.True(storage.FileId > 0);
                // The download link ends with the upload page and the row's FileId; the thumbnail
                // link carries fixed width 360 and height 210.
                Assert.EndsWith("/PSUploadGet.aspx?uid=" + storage.FileId, storage.DownloadLink);
                Assert.Contains("/_Uploads/" + Client + "/logos/" + tag + ".png&width=360&height=210", storage.ThumbnailLink);
            }
            finally
            {
                HttpContext.Current = null;
            }

            var branch = NewBranch();
            using (var client = Database.Client())
            {
                // The branch logo is pointed at the upload, so deleting the file must also clear
                // this reference.
                client.SalesRepLists.Single(b => b.Code == branch.Code).BranchLogoUploadListId = storage.FileId;
                client.SubmitChanges();
            }
            manager.DeleteUploadFile(path);
            Assert.Equal(quota, manager.GetCompanyUsedQuota(Client));
            // GetIdByPath returns 0 once no upload has the path.
            Assert.Equal(0, new UploadFileList().GetIdByPath(path));
            Assert.Equal("DELETE FILE", ClientLog("filepath:" + path).Action);
            using (var client = Database.Client())
            {
                Assert.Null(client.SalesRepLists.Single(b => b.Code == branch.Code).BranchLogoUploadListId);
            }
        }

        // Flow.js chunks are written to files, found in name order, streamed out, and cleared
        // into the AUDIT folder.
        [Fact]
        public void Flow_chunks_are_written_found_streamed_and_cleared()
        {
            // The directory name ends with a separator because the helpers and the expected paths
            // join it to file names by plain concatenation.
            string dir = Path.Combine(Path.GetTempPath(), "flow-" + Tag(8)) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir + "AUDIT");
            try
            {
                // chunk.2, 700 bytes, is written before chunk.1, so the listing below shows name
                // order and not write order.
                FlowFileManager.StreamToFile(new MemoryStream(Encoding.ASCII.GetBytes(new string('b', 700))), dir + "chunk.2");
                FlowFileManager.StreamToFile(new MemoryStream(Encoding.ASCII.GetBytes("first")), dir + "chunk.1");
                Assert.Equal(new[] { dir + "chunk.1", dir + "chunk.2" }, FlowFileManager.FindFiles(dir, "chunk.*"));

                string name;
                var output = new StringWriter();
                // GetFileStream opens the first matching file in name order and reports its path
                // through name.
                using (var stream = FlowFileManager.GetFileStream(dir, "chunk.*", out name))
                {
                    var response = new HttpResponse(output);
                    FlowFileManager.StreamToResponse(stream, response);
                }
                Assert.Equal(dir + "chunk.1", name);
                // Streaming chunk.1 out leaves chunk.2 at its 700 bytes.
                Assert.Equal(700, new FileInfo(dir + "chunk.2").Length);

                // ClearFile moves the file into the AUDIT folder. A null pattern then lists only
                // the files left in the directory itself, not the AUDIT folder.
                FlowFileManager.ClearFile(dir, "chunk.1");
                Assert.True(File.Exists(Path.Combine(dir, "AUDIT", "chunk.1")));
                Assert.Equal(new[] { dir + "chunk.2" }, FlowFileManager.FindFiles(dir, null));
                // An empty target path gives a plain Exception; Assert.Throws wants that exact
                // type.
                Assert.Throws<Exception>(() => FlowFileManager.StreamToFile(new MemoryStream(), ""));
            }
            finally
            {
                // Removes the temporary directory with everything in it.
                Directory.Delete(dir, true);
            }
        }

        // A saved report query is fetched by report id and run against the client database.
        [Fact]
        public void Saved_report_sql_is_fetched_and_run()
        {
            string tag = Tag(12);
            // Ids from 100000 to int.MaxValue - 1, so id + 1 never overflows.
            int id = new Random().Next(100000, int.MaxValue);
            // The tag holds only hex digits, so it can be put into the SQL text directly.
            string sql = "SELECT Action, Details FROM LogFile WHERE Details = '" + tag + "'";
            using (var client = Database.Client())
            {
                client.ExecuteCommand("INSERT INTO RptGenSavedSql_Dtl (id, RptGenWebSavedSql) VALUES ({0}, {1})", id, sql);
            }
            new LogDataManager().LogEntry(LogAction.ChangePassword, ScreenType.UserMaintenance, tag, "", "bob");

            var reports = new ReportManager();
            Assert.Equal(new[] { sql }, reports.GetReportSavedSql(id));
            // The neighbouring id must have no saved query. Only when id + 1 equals int.MaxValue
            // (id 2147483646) is id 1 checked instead.
            Assert.Empty(reports.GetReportSavedSql(id + 1 == int.MaxValue ? 1 : id + 1));
            // ExecuteSavedSql returns a DataSet; the tag is unique, so the one log entry written
            // above is the only row.
            var table = reports.ExecuteSavedSql(reports.GetReportSavedSql(id).Single()).Tables[0];
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("Change Password", table.Rows[0]["Action"]);
        }

        // E-mails go to the SMTP server that the ExchangeServer setting names (here the SMTP
        // stand-in on this machine), with recipients and CC.
        [Fact]
        public void Email_is_delivered_to_the_exchange_server()
        {
            // Makes sure the SMTP server the tests read mail from is running before anything is
            // sent.
            Mail.EnsureStarted();
            string tag = Tag(10);
            var mail = new Email(GlobalAppSettings.SmtpEmailServerAddress, "sender@localhost", "Sender") { Subject = "s" + tag, Body = "body " + tag };
            mail.Send("to@localhost", "cc@localhost");
            var tyro = new EmailHelper(GlobalAppSettings.SmtpEmailServerAddress) { Subject = "tyro " + tag, Body = "tyro" };
            tyro.SendTyroActivities("ops@localhost");

            // Mail.To returns the texts received for a mailbox; each is picked by the tag in its
            // body, so mail from earlier runs is ignored.
            string sent = Mail.To("to@localhost").Single(t => t.Contains("body " + tag));
            // The envelope header lists the to and cc recipients together. The From header may
            // quote the display name.
            Assert.StartsWith("X-Envelope-To: to@localhost, cc@localhost", sent);
            Assert.Matches("From: \"?Sender\"? <sender@localhost>", sent);
            string activities = Mail.To("ops@localhost").Single(t => t.Contains("tyro " + tag));
            Assert.StartsWith("X-Envelope-To: ops@localhost", activities);
            // SendTyroActivities sends from the global sender address setting, not from an address
            // the caller gives.
            Assert.Contains("From: " + GlobalAppSettings.GlobalSenderEmailAddress, activities);
            // An empty server and an empty recipient are both refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => new Email("", "sender@localhost"));
            Assert.Throws<ArgumentException>(() => mail.Send(""));
        }

        // UrlBuilder edits the page and the query string of a URL.
        [Fact]
        public void Url_builder_changes_page_and_query()
        {
            var url = new UrlBuilder("http://localhost:8080/shop/Topic.aspx?Mode=x&id=1");
            Assert.Equal("Topic.aspx", url.PageName);
            // Query keys are looked up case-insensitively: "Mode" in the URL is found as "mode".
            Assert.Equal("x", url.QueryString["mode"]);
            url.PageName = "Item.aspx";
            url.QueryString["id"] = "2";
            string text = url.ToString();
            Assert.StartsWith("http://localhost:8080/shop/Item.aspx?", text);
            // The parameters are sorted before comparing because their order in the output is not
            // fixed; the key comes out as "mode".
            Assert.Equal(new[] { "id=2", "mode=x" }, text.Substring(text.IndexOf('?') + 1).Split('&').OrderBy(p => p));
            url.QueryString.Clear();
            // With no parameters left the "?" is dropped as well.
            Assert.Equal("http://localhost:8080/shop/Item.aspx", url.ToString());
        }

        // CacheManager keeps session values under key + arguments (in any order).
        [Fact]
        public void Cache_manager_keeps_session_values_per_key_and_arguments()
        {
            var context = FakeHttpContext();
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s1", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var cache = CacheManager.Instance;
            // The value is stored under the key and the arguments after it, here 3 and "a".
            cache.Insert(context.Session, "topic", "value", 3, "a");
            // The same arguments in another order find the value; a different argument does not.
            Assert.Equal("value", cache.Get(context.Session, "topic", "a", 3));
            Assert.Null(cache.Get(context.Session, "topic", 4, "a"));
            cache.Remove(context.Session, "topic", 3, "a");
            Assert.Null(cache.Get(context.Session, "topic", 3, "a"));
            // A null session throws ArgumentNullException rather than returning null.
            Assert.Throws<ArgumentNullException>(() => cache.Get((HttpSessionState)null, "topic"));
        }

        /// <summary>
        /// Element names follow class and property names: the request body must contain
        /// &lt;Text&gt;hello&lt;/Text&gt;.
        /// </summary>
        public class Ping
        {
            public string Text { get; set; }
        }

        /// <summary>
        /// The answer's &lt;Pong&gt;&lt;Echo&gt; element fills Echo.
        /// </summary>
        public class Pong
        {
            public string Echo { get; set; }
        }

        // A request object is posted as XML and the XML answer read back, against a local
        // HTTP listener.
        [Fact]
        public void Request_is_posted_as_xml_and_the_xml_answer_read()
        {
            // Binding to port 0 lets the system pick a free port, which is read and released for
            // the HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            // HttpListener prefixes must end with "/".
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            string received = null, method = null;
            // The server thread answers exactly one request. If the listener is closed before any
            // request comes, GetContext throws and the thread just ends.
            var server = new Thread(() =>
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                method = context.Request.HttpMethod;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    received = reader.ReadToEnd();
                }
                byte[] answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><Pong><Echo>got it</Echo></Pong>");
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }) { IsBackground = true };
            server.Start();
            try
            {
                var request = WebRequestHelper.Create(string.Format("http://127.0.0.1:{0}/api", port));
                request.Method = "POST";
                request.ContentType = "text/xml";
                request.SendAsXml(new Ping { Text = "hello" });
                Pong pong = request.GetResponse<Pong>();
                // Joining before reading method and received makes sure the thread has written
                // them; the 10-second limit keeps a stuck server from hanging the test.
                Assert.True(server.Join(10000));
                Assert.Equal("POST", method);
                Assert.Contains("<Text>hello</Text>", received);
                Assert.Equal("got it", pong.Echo);
            }
            finally
            {
                // Closing the listener also ends a thread still waiting in GetContext.
                listener.Close();
            }
        }

        // TextResource: the forgot-password request reads its refusals from apilibcommon.resx.
        [Fact]
        public void TextResource_texts_reach_the_forgot_password_refusals()
        {
            var accounts = new UserAccountManager();
            // A null request gives the invalid reset code text; a request with only a login code
            // gives the missing e-mail text.
            Assert.Equal("Password reset can't continue. Password reset code is not valid.", accounts.AcceptForgotPasswordRequest(null).ErrorMsg);
            Assert.Equal("Email Id is not provided", accounts.AcceptForgotPasswordRequest(new ForgotPasswordInfo { LoginCode = Client }).ErrorMsg);
        }
    }
}
