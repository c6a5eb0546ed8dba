using System; using System.Configuration; using System.Linq; using Xunit;
namespace Web.Tests { public class Diag { [Fact] public void A() {
  Func<string> st = () => " [n=" + ConfigurationManager.ConnectionStrings.Count + " ex=" + ConfigurationManager.AppSettings["ExchangeServer"] + "]";
  var f = typeof(ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
  string s = "f=" + (f != null) + " start" + st();
  var orig = f.GetValue(null); s += " orig=" + orig.GetType().Name;
  s += " enc=" + System.Web.HttpUtility.HtmlEncode("<") + " now=" + f.GetValue(null).GetType().Name + st();
  f.SetValue(null, orig); s += " restored" + st();
  s += " enc2=" + System.Web.HttpUtility.UrlEncode("< >") + st();
  throw new Exception(s); } } }
