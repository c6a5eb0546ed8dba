/*
 * Maps UserAccess rows, each tying a GroupName to an AccessPage and an AccessFunc number, and
 * builds filters for querying them by page or by group.
 */
using System;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.Security.Data
{ 
    [Table]
    public class UserAccess
    {
         [Column(DbType="int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int AccessFunc { get; set; }
        
        [Column(DbType="nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string AccessPage { get; set; }

        [Column(DbType="nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string GroupName { get; set; }

        [Column(Name="ID", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        /// <summary>
        /// Returns an expression tree rather than a delegate, so it can go into Where on a LINQ to
        /// SQL table and become a SQL comparison, with name sent as a parameter.
        /// </summary>
        public static Expression<Func<UserAccess, bool>> AccessPageIs(string name)
        {
            return d => d.AccessPage.Equals(name);
        }

        public static Expression<Func<UserAccess, bool>> GroupNameIs(string name)
        {
            return d => d.GroupName.Equals(name);
        }
    }
}
