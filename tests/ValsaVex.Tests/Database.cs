using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using ValsaVex.Db;

namespace ValsaVex.Tests
{
    /// <summary>
    /// The central (PSUsers) and client databases of the run, made once in the SQL Server stand-in
    /// that test.sh starts (connectionStrings.config), from CpContext's mappings and the shipped .sql files.
    /// </summary>
    public static class Database
    {
        private static readonly object gate = new object();
        private static bool ready;

        public static string SchemaDir
        {
            get { return Path.Combine(RepoRoot, "ValsaVex", "src", "Db", "Schema"); }
        }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "ValsaVex")))
                {
                    dir = dir.Parent;
                }
                return dir.FullName;
            }
        }

        public static void EnsureCreated()
        {
            lock (gate)
            {
                if (ready) return;
                KeepAppConfig();
                foreach (var name in new[] { DbFactory.DefaultDbConnectionName, DbFactory.DefaultClientDbConnectionName })
                {
                    var sql = Directory.Exists(SchemaDir) ? Directory.GetFiles(SchemaDir, "*.sql") : new string[0];
                    Array.Sort(sql, StringComparer.Ordinal);
                    ValsaVex.DbSetup.Program.Create(ConfigurationManager.ConnectionStrings[name].ConnectionString, sql);
                }
                ready = true;
            }
        }

        private static bool configKept;

        /// <summary>
        /// Under Mono, the first HttpUtility.UrlEncode of a character that needs encoding (the
        /// Xero callback URL, a gift card request...) switches ConfigurationManager to the web
        /// configuration system, which reads the test host's config instead of this assembly's:
        /// connection strings and app settings vanish for the rest of the run. Make that switch
        /// once here and put the client configuration system back (no-op elsewhere).
        /// </summary>
        private static void KeepAppConfig()
        {
            if (configKept) return;
            HttpUtility.UrlEncode(":");
            var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
            if (field != null && client != null && field.GetValue(null).GetType() != client)
                field.SetValue(null, Activator.CreateInstance(client, true));
            configKept = true;
        }

        public static CpContext Client()
        {
            EnsureCreated();
            return DbFactory.Instance.CreateClientDataContext<CpContext>();
        }

        public static CpContext Central()
        {
            EnsureCreated();
            return DbFactory.Instance.CreateDataContext<CpContext>();
        }
    }
}
