using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ValsaVex.Db;

namespace ValsaVex.DbSetup
{
    /// <summary>
    /// Creates one database of the program (central PSUsers, a client database or a blank template):
    /// the tables from CpContext's own mappings, then the shipped .sql files (views, procedures, seed rows).
    /// usage: DbSetup.exe "connection string with Initial Catalog" [file.sql ...]
    /// A database that exists already is left as it is.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DbSetup.exe \"connection string\" [file.sql ...]");
                return 2;
            }
            Create(args[0], args.Skip(1).ToArray());
            return 0;
        }

        public static void Create(string connectionString, params string[] sqlFiles)
        {
            using (var context = new CpContext(connectionString))
            {
                if (context.DatabaseExists())
                {
                    return;
                }
                context.CreateDatabase();
                CreateTablesReadThroughGetTable(context);
            }
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                foreach (var file in sqlFiles)
                {
                    foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        if (batch.Trim().Length == 0) continue;
                        using (var command = new SqlCommand(batch, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CreateDatabase makes the tables of CpContext's Table fields only; the entities read through
        /// GetTable (ITable properties and calls) get theirs from the same mapping here. Where two
        /// entities map one table (the central and the client Usr), the table gets the columns of both.
        /// </summary>
        private static void CreateTablesReadThroughGetTable(CpContext context)
        {
            var columns = context.Mapping.GetTables().GroupBy(t => Key(t.TableName))
                .ToDictionary(g => g.Key, g => new HashSet<string>(g.SelectMany(t => t.RowType.PersistentDataMembers).Select(m => m.MappedName.ToLowerInvariant())));
            var sqlBuilder = typeof(DataContext).Assembly.GetType("System.Data.Linq.SqlClient.SqlBuilder");
            var createTable = sqlBuilder.GetMethod("GetCreateTableCommand", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            var entityTypes = typeof(CpContext).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttributes(typeof(TableAttribute), false).Length > 0);
            foreach (var type in entityTypes)
            {
                MetaTable table = context.Mapping.GetTable(type);
                HashSet<string> existing;
                if (!columns.TryGetValue(Key(table.TableName), out existing))
                {
                    columns[Key(table.TableName)] = new HashSet<string>(table.RowType.PersistentDataMembers.Select(m => m.MappedName.ToLowerInvariant()));
                    context.ExecuteCommand(((string)createTable.Invoke(null, new object[] { table })).Replace("{", "{{").Replace("}", "}}"));
                    continue;
                }
                foreach (var member in table.RowType.PersistentDataMembers.Where(m => m.DbType != null && existing.Add(m.MappedName.ToLowerInvariant())))
                {
                    var dbType = Regex.Replace(member.DbType, @"\s+(NOT\s+NULL|IDENTITY(\s*\([^)]*\))?|PRIMARY\s+KEY)", "", RegexOptions.IgnoreCase);
                    context.ExecuteCommand(string.Format("ALTER TABLE {0} ADD [{1}] {2}", table.TableName, member.MappedName, dbType).Replace("{", "{{").Replace("}", "}}"));
                }
            }
        }

        private static string Key(string tableName)
        {
            var name = tableName.Replace("[", "").Replace("]", "").ToLowerInvariant();
            return name.StartsWith("dbo.") ? name.Substring(4) : name;
        }
    }
}
