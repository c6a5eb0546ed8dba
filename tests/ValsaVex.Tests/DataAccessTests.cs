/*
 * Checks the data layer through the library's own classes against a real SQL Server database.
 * Contexts come from the DbFactory singleton, and the tests cover the generic DbRepository, the
 * DeleteByPrimaryKey table extension, the no-lock transaction scope, and the way DataManager picks
 * a connection for each table. ErrorLog rows are tagged with a random 12-character RandomNumber,
 * so FindError only ever sees the current test's rows.
 */
using System;
using System.Configuration;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.LogError;
using ValsaVex.LogError.Data;
using ValsaVex.Security.Data;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// DbFactory, DbRepository, ContextExtension, DataManager's no-lock
    /// TransactionScope, through the library's own classes against the SQL Server stand-in.
    /// </summary>
    public class DataAccessTests
    {
        public DataAccessTests()
        {
            Database.EnsureCreated();
        }

        /// <summary>
        /// Takes 12 hex digits of a new GUID, used as the search key stored in RandomNumber.
        /// </summary>
        private static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 12); }

        /// <summary>
        /// Opens its own context on every call, so the result is what the database holds rather
        /// than what a test's context has tracked. It returns null when no row matches.
        /// </summary>
        private static ErrorLog FindError(string tag)
        {
            using (var context = DbFactory.Instance.CreateDataContext<CpContext>())
            {
                return new DbRepository<ErrorLog>(context).SelectSingle(e => e.RandomNumber == tag);
            }
        }

        // Insert with IDENTITY, query, update with optimistic concurrency, delete by key.
        [Fact]
        public void Repository_round_trip_with_identity_concurrency_check_and_delete()
        {
            string tag = Tag();
            // A second context on the same database acts as a competing writer for the concurrency
            // check.
            using (var context = DbFactory.Instance.CreateDataContext<CpContext>())
            using (var other = DbFactory.Instance.CreateDataContext<CpContext>())
            {
                var repository = new DbRepository<ErrorLog>(context);
                var row = new ErrorLog { RepoprtDate = DateTime.Now, CompanyName = "co", UserName = "u", DiagnosticInfo = "first", RandomNumber = tag };
                // Insert fills ID from the IDENTITY column, and consecutive inserts here get
                // consecutive ids, e.g. 41 then 42.
                repository.Insert(row);
                Assert.True(row.ID > 0);
                var second = new ErrorLog { RepoprtDate = DateTime.Now, CompanyName = "co", DiagnosticInfo = "second", RandomNumber = tag + "b" };
                repository.Insert(second);
                Assert.Equal(row.ID + 1, second.ID);

                // This row is read through the other context before the update, so it still holds
                // "first" as its original value.
                var stale = new DbRepository<ErrorLog>(other).SelectSingle(e => e.ID == row.ID);
                Assert.Equal("first", stale.DiagnosticInfo);

                row.DiagnosticInfo = "changed";
                repository.Update(row);
                Assert.Equal("changed", FindError(tag).DiagnosticInfo);

                // the other context still holds "first": its update must be refused
                stale.DiagnosticInfo = "lost update";
                // The stale update is checked against "first" but finds "changed", so LINQ to SQL
                // throws ChangeConflictException and the stored value stays "changed".
                Assert.Throws<ChangeConflictException>(() => new DbRepository<ErrorLog>(other).Update(stale));
                Assert.Equal("changed", FindError(tag).DiagnosticInfo);

                // DeleteByPrimaryKey and DeleteAll both return the number of rows affected, 1 each
                // here, after which Count finds none.
                Assert.Equal(1, context.GetTable(typeof(ErrorLog)).DeleteByPrimaryKey(row.ID));
                Assert.Null(FindError(tag));
                Assert.Equal(1, repository.DeleteAll(e => e.RandomNumber == tag + "b"));
                Assert.Equal(0, repository.Count(e => e.RandomNumber == tag + "b"));
            }
        }

        // A no-lock scope that completes commits; one that doesn't rolls back.
        [Fact]
        public void NoLockTransaction_commits_when_completed_and_rolls_back_otherwise()
        {
            string committed = Tag(), rolledBack = Tag();
            // AddError runs inside the ambient scope, and Complete marks it to commit when the
            // scope is disposed.
            using (var scope = DataManager.CreateNoLockTransaction())
            {
                new ErrorLogDataManager().AddError("co", "u", "kept", "", "", "", "t", "", false, committed);
                scope.Complete();
            }
            // This scope is disposed without Complete, so its insert is rolled back and never
            // reaches the table.
            using (DataManager.CreateNoLockTransaction())
            {
                new ErrorLogDataManager().AddError("co", "u", "dropped", "", "", "", "t", "", false, rolledBack);
            }
            Assert.Equal("kept", FindError(committed).DiagnosticInfo);
            Assert.Null(FindError(rolledBack));
        }

        // A catalog that doesn't exist is reported as missing, not created on the fly.
        [Fact]
        public void Missing_catalog_is_reported_as_missing()
        {
            // Reuses the configured client connection string, changing only the catalog to a
            // random name that matches no database.
            var builder = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[DbFactory.DefaultClientDbConnectionName].ConnectionString);
            builder.InitialCatalog = "NoSuchCompany" + Tag();
            using (var context = new CpContext(builder.ConnectionString))
            {
                // DatabaseExists returns false, and a query fails with SqlException number 4060
                // rather than creating the database.
                Assert.False(context.DatabaseExists());
                var error = Assert.Throws<SqlException>(() => context.Usrs.Count());
                Assert.Equal(4060, error.Number);
            }
        }

        // DataManager reads WebUsers from the central database and the rest from the client one.
        [Fact]
        public void DataManager_routes_WebUsers_to_the_central_database()
        {
            // GetTable chooses the connection by entity type. Reading each table's connection
            // string shows WebUsers on catalog PSUsers and Usr on ClientDb.
            var manager = new ValsaVex.Security.SecurityDataManager();
            Assert.Equal("PSUsers", new SqlConnectionStringBuilder(manager.GetTable(typeof(WebUsers)).Context.Connection.ConnectionString).InitialCatalog);
            Assert.Equal("ClientDb", new SqlConnectionStringBuilder(manager.GetTable(typeof(Usr)).Context.Connection.ConnectionString).InitialCatalog);
        }
    }
}
