/*
 * Maps rows of tblOnlineAccessTokenKeys, each pairing a login code and company user with an access
 * token and its creation time.
 */
namespace ValsaVex.Security.Data
{
    using System;
    using System.Data.Linq.Mapping;

    [Table(Name = "tblOnlineAccessTokenKeys")]
    public class TokenAccessStore
    {
        [Column(Name = "Id", IsPrimaryKey = true, IsDbGenerated = true, DbType = "int identity(1,1) not null primary key")]
        public int Id { get; set; }

        [Column(Name = "LoginCode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }
        
        [Column(Name = "CompanyUser", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string CompanyUser { get; set; }

        [Column(Name = "AccessToken", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string AccessToken { get; set; }

        /// <summary>
        /// Database-generated with a getdate() default, so inserts omit it, the server stamps the
        /// time, and LINQ to SQL reads it back after submit. Any value assigned in code before an
        /// insert is discarded.
        /// </summary>
        [Column(Name = "CreatedDate", DbType = "datetime not null default(getdate())", IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }
    }
}
