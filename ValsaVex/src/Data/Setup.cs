/*
 * Maps rows of the Setup table to Setup objects with LINQ to SQL. Each row holds the company
 * address and phone details, an optional logo upload id, and the name, email and telephone for the
 * owner, primary admin, accounts and IT contacts. All columns use UpdateCheck.Never, so updates
 * are not guarded by comparing old values.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Linq.Mapping;

namespace ValsaVex.Data
{
    [Table]
    public class Setup
    {
        /// <summary>
        /// The CologoUploadListID column is nullable, so the property is int? and holds null when
        /// no id is stored.
        /// </summary>
        [Column(Name = "CologoUploadListID", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public int? CoLogoUploadListId { get; set; }

        /// <summary>
        /// The company name string is the primary key that LINQ to SQL uses to identify the row on
        /// update and delete; with no DbType, the column type is inferred from string.
        /// </summary>
        [Column(IsPrimaryKey = true, UpdateCheck = UpdateCheck.Never)]
        public string CoName { get; set; }

        [Column(DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Address { get; set; }

        [Column(DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string City { get; set; }

        [Column(DbType = "nvarchar(15) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string PostalCode { get; set; }

        [Column(DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Country { get; set; }

        [Column(DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string PhoneNumber { get; set; }

        [Column(DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string FaxNumber { get; set; }

        /// <summary>
        /// These contact columns have no DbType, and CanBeNull = true states that each may be null.
        /// </summary>
        [Column(Name = "CompanyOwnerUserName", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string CompanyOwnerUserName { get; set; }

        [Column(Name = "CompanyOwnerEmail", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string CompanyOwnerEmail { get; set; }

        [Column(Name = "CompanyOwnerTel", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string CompanyOwnerTel { get; set; }

        /// <summary>
        /// The three PaimaryAdmin properties keep that spelling while Name maps them to the
        /// PrimaryAdmin columns, so code queries use the property names.
        /// </summary>
        [Column(Name = "PrimaryAdminUserName", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string PaimaryAdminUserName { get; set; }

        [Column(Name = "PrimaryAdminEmail", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string PaimaryAdminEmail { get; set; }

        [Column(Name = "PrimaryAdminTel", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string PaimaryAdminTel { get; set; }

        [Column(Name = "AccountsUserName", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string AccountsUserName { get; set; }

        [Column(Name = "AccountsEmail", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string AccountsEmail { get; set; }

        [Column(Name = "AccountsTel", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string AccountsTel { get; set; }

        [Column(Name = "ITUserName", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string ITUserName { get; set; }

        [Column(Name = "ITEmail", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string ITEmail { get; set; }

        [Column(Name = "ITTel", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string ITTel { get; set; }


        [Column(Name = "Email", DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Email { get; set; }
    }
}
