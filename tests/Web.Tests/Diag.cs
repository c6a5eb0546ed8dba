using System; using System.Configuration; using System.Linq; using Xunit;
namespace Web.Tests { public class Diag { [Fact] public void A() {
  Func<string> st = () => " [n=" + ConfigurationManager.ConnectionStrings.Count + " ex=" + ConfigurationManager.AppSettings["ExchangeServer"] + "]";
  string s = "start" + st();
  s += " enc=" + System.Web.HttpUtility.HtmlEncode("<") + st();
  s += " appvp=" + System.Web.HttpRuntime.AppDomainAppVirtualPath + " apppath=" + System.Web.HttpRuntime.AppDomainAppPath + " base=" + AppDomain.CurrentDomain.BaseDirectory;
  throw new Exception(s); } } }
