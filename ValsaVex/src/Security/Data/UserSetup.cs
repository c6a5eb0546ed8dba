/*
 * Maps a row of UserSetup holding a company's registration details. It also holds the requested
 * plan, special request, licence count and payroll integration type. Non-key columns use
 * UpdateCheck.Never, so updates compare only the id key.
 */
namespace ValsaVex.Security.Data
{
    using System;
    using System.Data.Linq.Mapping;

    [Table(Name = "UserSetup")]
    public class UserSetup
    {
        /// <summary>
        /// An identity key, assigned by the database on insert and read back after submit.
        /// </summary>
        [Column(Name = "id", DbType = "int IDENTITY(1,1) NOT NULL", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Name = "LoginCode", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }

        [Column(Name = "CoName", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string CoName { get; set; }

        [Column(Name = "ContactName", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ContactName { get; set; }

        [Column(Name = "Address", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Address { get; set; }

        [Column(Name = "City", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string City { get; set; }

        [Column(Name = "PostalCode", DbType = "nvarchar(15) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string PostalCode { get; set; }

        [Column(Name = "PhoneNumber", DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string PhoneNumber { get; set; }

        [Column(Name = "FaxNumber", DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string FaxNumber { get; set; }

        [Column(Name = "ACN", DbType = "nvarchar(40) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ACN { get; set; }

        [Column(Name = "TAXNo", DbType = "nvarchar(40) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string TAXNo { get; set; }

        [Column(Name = "Email", DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Email { get; set; }

        [Column(Name = "WebAdrs", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string WebAdrs { get; set; }

        [Column(Name = "Country", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Country { get; set; }

        /// <summary>
        /// The property name differs from the column name timestamp. It is nullable, so rows
        /// without a stamp read as null.
        /// </summary>
        [Column(Name = "timestamp", DbType = "smalldatetime NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? CreatedTimeStamp { get; set; }

        [Column(Name = "PlanType", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string PlanType { get; set; }

        [Column(Name = "SpecialRequest", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string SpecialRequest { get; set; }

        /// <summary>
        /// Mapped from column RequestNolicense under a different C# name. Queries refer to
        /// InitialNolicense.
        /// </summary>
        [Column(Name = "RequestNolicense", DbType = "int not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public int? InitialNolicense { get; set; }

        /// <summary>
        /// Mapped from column PayrollIntegrationType under a different C# name.
        /// </summary>
        [Column(Name = "PayrollIntegrationType", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string PayrollType { get; set; }
    }
}
