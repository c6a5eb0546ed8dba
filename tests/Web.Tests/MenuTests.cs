/*
 * Seeds the central company row and a client database with two main menus and four sub menus. It
 * then asks ValsaVexManager for the sub menus of one main menu, inside a hosted request whose
 * session matches a signed-in user's. The rows are chosen so one call can test several things:
 * filtering by main menu and by industry, ordering by SubOrderIndex, the choice of displayed text,
 * rewriting links to app-relative paths, popup detection and placeholder substitution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using ValsaVex;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using Xunit;

namespace Web.Tests
{
    /// <summary>A main menu's sub menus as a signed-in page gets them (session of the login, site's global resources).</summary>
    public class MenuTests
    {
        public MenuTests()
        {
            Site.Init();
        }

        /// <summary>
        /// This connection name of the default client database is also the company's login code,
        /// both in the central WebUsers table and in the session.
        /// </summary>
        private const string Company = DbFactory.DefaultClientDbConnectionName;

        private static SubMenuItems Sub(int id, int main, string header, string alt, string link, int order, string industry)
        {
            return new SubMenuItems() { SubMenuId = id, MainMenuId = main, SubMenuHeader = header, SubMenuAlt = alt, SubMenuLink = link, SubOrderIndex = order, IndustryCode = industry };
        }

        [Fact]
        public void Sub_menus_of_a_main_menu_come_with_their_texts_and_session_links()
        {
            string id = RegistrationTests.Unique("m");
            // The id is a random multiple of 10, so one run uses ids main to main+3 and runs with
            // different multiples never overlap. For example, 50 uses 50 to 53 and 60 uses 60 to
            // 63.
            int main = new Random().Next(1000, 100000000) * 10;
            string industry;
            using (var central = ValsaVex.Tests.Database.Central())
            {
                // Reuses the company row if an earlier test created it, and inserts it otherwise.
                var company = central.WebUsers.SingleOrDefault(x => x.LoginCode == Company);
                if (company == null)
                {
                    company = new WebUsers() { CompanyName = "Client Co", LoginCode = Company, Password = "x", IndustryCode = "PSO", Country = "Australia", UsingSQLServer = true, UpdateSql = true, ApiBaseUri = "" };
                    central.WebUsers.InsertOnSubmit(company);
                }
                // The report address is set on every run because it replaces the <REPADD>
                // placeholder in the popup link checked below.
                company.RepAdd = "http://reports.example/";
                central.SubmitChanges();
                // The sub menus are tagged with the company's industry code so the industry filter
                // keeps them.
                industry = company.IndustryCode;
            }
            using (var client = ValsaVex.Tests.Database.Client())
            {
                client.Usrs.InsertOnSubmit(new Usr() { UId = id, FNa = "Fn", Sur = "Sur", Psw = "x", UTy = "Administrator", UserActive = true, CreatedDate = DateTime.Now, ModifiedDateUTC = DateTimeOffset.UtcNow });
                client.MainMenuItems.InsertOnSubmit(new MainMenuItems() { MainMenuId = main, MainMenuHeader = "Timesheet", MainMenuLink = "", ScreenForm = "", IsActive = true, MainOrderIndex = 1 });
                client.MainMenuItems.InsertOnSubmit(new MainMenuItems() { MainMenuId = main + 1, MainMenuHeader = "Reports", MainMenuLink = "", ScreenForm = "", IsActive = true, MainOrderIndex = 2 });
                // Only the first two of these rows should come back: main+2 has a different
                // industry code and main+3 belongs to the other main menu. Their order indexes, 2
                // and 1, are the reverse of their ids.
                client.SubMenuItems.InsertOnSubmit(Sub(main, main, "Timesheet", "Time sheets", "popup:../Report.aspx?c=<PSCODE>&u=<PSUSER>&g=<GUID>&r=<REPADD>", 2, industry));
                client.SubMenuItems.InsertOnSubmit(Sub(main + 1, main, "NoSuchKey", "Enter times", "../Time/Enter.aspx", 1, industry));
                client.SubMenuItems.InsertOnSubmit(Sub(main + 2, main, "Timesheet", "Other industry", "../Other.aspx", 3, industry + "X"));
                client.SubMenuItems.InsertOnSubmit(Sub(main + 3, main + 1, "Timesheet", "Other main menu", "../Reports.aspx", 1, industry));
                client.SubmitChanges();
            }

            string guid = Guid.NewGuid().ToString();
            List<Menu> menus = Site.Hosted(() =>
            {
                // the session a login leaves (PSCode, PSUser, UniqueUser), from which a page makes its user
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s" + id,
                    new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, false, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                // A page builds its user from these three session keys. Their values later fill
                // the <PSCODE>, <PSUSER> and <GUID> placeholders.
                HttpSessionState session = HttpContext.Current.Session;
                session["PSCode"] = Company;
                session["PSUser"] = id;
                session["UniqueUser"] = guid;
                return new ValsaVexManager(User.Create(session)).GetSubMenusByMainMenuId(main);
            });

            // The result is ordered by SubOrderIndex, not by id: main+1 (order 1) comes before
            // main (order 2).
            Assert.Equal(new[] { main + 1, main }, menus.Select(m => m.Id));
            Assert.All(menus, m => Assert.Equal(main, m.ParentId));
            // The header NoSuchKey yields the alt text, while the header Timesheet below is shown
            // as it stands.
            Assert.Equal("Enter times", menus[0].Text);
            // The relative ../ prefix becomes the app-relative ~/.
            Assert.Equal("~/Time/Enter.aspx", menus[0].Link);
            Assert.False(menus[0].IsPopup);
            Assert.Equal("Timesheet", menus[1].Text);
            // The popup: prefix is removed and sets IsPopup. Each placeholder is replaced from the
            // session or from the company row's report address.
            Assert.Equal("~/Report.aspx?c=" + Company + "&u=" + id + "&g=" + guid + "&r=http://reports.example/", menus[1].Link);
            Assert.True(menus[1].IsPopup);
        }
    }
}
