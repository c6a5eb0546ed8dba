using System; using System.Configuration; using System.Linq; using Xunit;
namespace Web.Tests { public class Diag { [Fact] public void A() {
  Func<string> st = () => " [n=" + ConfigurationManager.ConnectionStrings.Count + " ps=" + (ConfigurationManager.ConnectionStrings["PSUsers"] != null) + " def=" + ValsaVex.Db.DbFactory.Instance.DefaultConnectionName + " cfg=" + System.IO.Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile) + "]";
  string s = "start";
  Mail.EnsureStarted(); s += " mail" + st();
  ValsaVex.Tests.Database.EnsureCreated(); s += " db" + st();
  var c = new TimesheetAppForm.Controllers.CompanyValidationController(); s += " ctor" + st();
  Site.Prepare(c, "X"); s += " prep" + st();
  try { c.CompanyShortNameExist("abc"); s += " ok"; } catch (Exception e) { s += " EX " + e.GetType().Name; } s += st();
  throw new Exception(s); } } }
