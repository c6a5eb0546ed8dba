using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using ValsaVex.Tests;

namespace Web.Tests
{
    /// <summary>
    /// A controller as the site runs it for one request: the request's URL (for the links it mails),
    /// the route values and a UrlHelper. Filters (anti-forgery, captcha) are not run.
    /// </summary>
    public static class Site
    {
        public const string Root = "http://127.0.0.1:8080/";

        public static T Prepare<T>(T controller, string action) where T : Controller
        {
            string name = typeof(T).Name.Substring(0, typeof(T).Name.Length - "Controller".Length);
            var context = new FakeContext(new Uri(Root + name + "/" + action));
            var routeData = new RouteData();
            routeData.Values["controller"] = name;
            routeData.Values["action"] = action;
            controller.ControllerContext = new ControllerContext(context, routeData, controller);
            controller.Url = new SiteUrlHelper(new RequestContext(context, routeData));
            return controller;
        }

        /// <summary>
        /// Runs library code that maps "~/" paths (HostingEnvironment.MapPath) as inside the site. Mono's MapPath
        /// maps through HttpContext.Current's request, and that through the AppDomain data by which an ASP.NET host
        /// names its application (".appVPath", ".appPath"; HttpRuntime reads them on every use). For the call they
        /// name the site folder at "/" and HttpContext.Current is a request of it; afterwards the tests are outside
        /// a host again. HttpContext.GetGlobalResourceObject reads the site's App_GlobalResources assembly, which
        /// the host keeps in HttpContext.AppGlobalResourcesAssembly once it has built it.
        /// </summary>
        public static T Hosted<T>(Func<T> call)
        {
            AppDomain domain = AppDomain.CurrentDomain;
            domain.SetData(".appVPath", "/");
            domain.SetData(".appPath", Path.Combine(ValsaVex.Tests.Database.RepoRoot, "TimesheetAppForm", "src", "TimesheetAppForm") + Path.DirectorySeparatorChar);
            FieldInfo globalResources = typeof(HttpContext).GetField("AppGlobalResourcesAssembly", BindingFlags.NonPublic | BindingFlags.Static);
            globalResources.SetValue(null, Assembly.Load("App_GlobalResources"));
            try
            {
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", TextWriter.Null));
                return call();
            }
            finally
            {
                HttpContext.Current = null;
                globalResources.SetValue(null, null);
                domain.SetData(".appVPath", null);
                domain.SetData(".appPath", null);
            }
        }

        private static bool configKept;

        /// <summary>The databases and the mail catcher of the run; test classes call this in their constructor.</summary>
        public static void Init()
        {
            KeepAppConfig();
            Mail.EnsureStarted();
            ValsaVex.Tests.Database.EnsureCreated();
        }

        /// <summary>
        /// Outside a host, the first use of System.Web (HttpUtility, which the mails use) makes Mono route
        /// ConfigurationManager to its web config system, which knows nothing of the test assembly's
        /// config (connection strings, appSettings, mailSettings). A host has its Web.config there; here
        /// the test assembly's config system is put back once System.Web is initialised.
        /// </summary>
        private static void KeepAppConfig()
        {
            if (configKept) return;
            var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object appConfig = field.GetValue(null);
            HttpUtility.HtmlEncode("");
            field.SetValue(null, appConfig);
            configKept = true;
        }

        /// <summary>
        /// Application-relative paths of a site at "/". MVC's own Content goes through System.Web's URL
        /// rewriting check, which outside a host makes Mono read later config sections from the machine's
        /// web config (the test assembly's connection strings are then gone).
        /// </summary>
        private class SiteUrlHelper : UrlHelper
        {
            public SiteUrlHelper(RequestContext requestContext) : base(requestContext) { }
            public override string Content(string contentPath)
            {
                return contentPath.StartsWith("~") ? "/" + contentPath.TrimStart('~', '/') : contentPath;
            }
        }

        private class FakeContext : HttpContextBase
        {
            private readonly FakeRequest request;
            private readonly FakeResponse response = new FakeResponse();
            private readonly Hashtable items = new Hashtable();

            public FakeContext(Uri url) { request = new FakeRequest(url); }
            public override HttpRequestBase Request { get { return request; } }
            public override HttpResponseBase Response { get { return response; } }
            public override IDictionary Items { get { return items; } }
            public override object GetService(Type serviceType) { return null; }
        }

        private class FakeRequest : HttpRequestBase
        {
            private readonly Uri url;
            private readonly NameValueCollection empty = new NameValueCollection();
            private readonly HttpCookieCollection cookies = new HttpCookieCollection();

            public FakeRequest(Uri url) { this.url = url; }
            public override Uri Url { get { return url; } }
            public override string ApplicationPath { get { return "/"; } }
            public override string AppRelativeCurrentExecutionFilePath { get { return "~" + url.AbsolutePath; } }
            public override string Path { get { return url.AbsolutePath; } }
            public override string RawUrl { get { return url.PathAndQuery; } }
            public override string PathInfo { get { return ""; } }
            public override string HttpMethod { get { return "POST"; } }
            public override string UserHostAddress { get { return "127.0.0.1"; } }
            public override NameValueCollection Form { get { return empty; } }
            public override NameValueCollection QueryString { get { return empty; } }
            public override NameValueCollection ServerVariables { get { return empty; } }
            public override NameValueCollection Headers { get { return empty; } }
            public override HttpCookieCollection Cookies { get { return cookies; } }
        }

        private class FakeResponse : HttpResponseBase
        {
            private readonly HttpCookieCollection cookies = new HttpCookieCollection();
            public override string ApplyAppPathModifier(string virtualPath) { return virtualPath; }
            public override HttpCookieCollection Cookies { get { return cookies; } }
        }
    }
}
