using System;
using System.Configuration;
using System.IO;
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
            get { return Path.Combine(RepoRoot, "002_ValsaVex", "src", "Db", "Schema"); }
        }

        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "002_ValsaVex")))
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
                foreach (var name in new[] { DbFactory.DefaultDbConnectionName, DbFactory.DefaultClientDbConnectionName })
                {
                    var sql = Directory.Exists(SchemaDir) ? Directory.GetFiles(SchemaDir, "*.sql") : new string[0];
                    Array.Sort(sql, StringComparer.Ordinal);
                    ValsaVex.DbSetup.Program.Create(ConfigurationManager.ConnectionStrings[name].ConnectionString, sql);
                }
                ready = true;
            }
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
