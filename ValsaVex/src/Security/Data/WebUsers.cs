/*
 * Maps an account row in WebUsers: login and company details, payment amounts and dates, license
 * counts, API request limits and feature flags. The class holds data only, and WebUsersSelector
 * turns it into a Company or a single value inside LINQ to SQL queries. The database assigns Id,
 * WebUserGuid and DateJoined, and every column is marked UpdateCheck.Never.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.Security.Data
{
    /// <summary>
    /// Table with no Name maps the class to a table called WebUsers. Serializable brings every
    /// auto-property's backing field into binary serialization.
    /// </summary>
    [Table]
    [Serializable]
    public class WebUsers
    {
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string CompanyName { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string Country { get; set; }

        /// <summary>
        /// DenyLogin is stored as a refusal flag, and GetCompany inverts it into IsLoginAllowed, so
        /// true here means login is not allowed.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool DenyLogin { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL", Name="EnableCF")]
        public bool EnableCf { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool EnableXero { get; set; }

        /// <summary>
        /// Id is generated by the database and read back after insert, so a new object holds 0
        /// until SubmitChanges runs.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, IsPrimaryKey = true, IsDbGenerated = true, Name = "ID")]
        public int Id { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(3) NOT NULL")]
        public string IndustryCode { get; set; }

        /// <summary>
        /// GetCompany copies LC into Company.NoOfLicensesUsed and NoLicences into NoOfLicenses.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int LC { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string LoginCode { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string Password { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "money NOT NULL")]
        public decimal PaymentAmt { get; set; }

        /// <summary>
        /// GetCompany copies PaymentCi into both CurrentBalance and OutstandingAmount, so those two
        /// Company values always come out equal.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "money NOT NULL", Name = "PaymentCI")]
        public decimal PaymentCi { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "smalldatetime NULL")]
        public DateTime? PaymentDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int NoLicences { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string RepAdd { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool SalesTaxInd { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string ServAdd { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string UpdPlanTemplate { get; set; }

        /// <summary>
        /// bigint maps to long, so quotas above int.MaxValue (2,147,483,647) fit.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bigint NOT NULL")]
        public long UploadQuota { get; set; }

        /// <summary>
        /// IsDbGenerated leaves WebUserGuid out of the INSERT, so the database has to produce the
        /// value for this NOT NULL column. The object sees that value only after SubmitChanges
        /// refreshes it.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "uniqueidentifier NOT NULL", IsDbGenerated = true, Name = "WebUserGUID")]
        public Guid WebUserGuid { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL", Name = "ApiMaxRequest")]
        public int ApiMaxRequest { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL", Name = "ApiMaxReqPerDayAllowed")]
        public int ApiMaxReqPerDayAllowed { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL", Name = "ApiAccessCount")]
        public int ApiAccessCount { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool WebfeedEnabled { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL")]
        public int AdditionalLicense { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL")]
        public int AdditionalLicenseUsed { get; set; }

        /// <summary>
        /// nchar(50) has a fixed length, so SQL Server pads shorter values with trailing spaces and
        /// values read back include that padding.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nchar(50) NULL")]
        public string DBId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL")]
        public int PrintLicenses { get; set; }

        /// <summary>
        /// This column is not IsDbGenerated, so an insert sends the property value and default(0)
        /// applies only to rows written by other means. A null value is stored as NULL, and
        /// GetCompany passes it to Company.IsTimesheetOnly unchanged.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NULL default(0)", Name = "IsTimesheetOnly")]
        public bool? IsTimesheetOnly { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool? UsingSQLServer { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool? UpdateSql { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int PaymentOption { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public int TC { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int StoreLic { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int ConsLic { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "BIT NOT NULL DEFAULT(0)", Name = "RebatesApplicable")]
        public bool RebatesApplicable { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit not null default(0)", Name = "IsTrial")]
        public bool IsTrial { get; set; }

        /// <summary>
        /// Unlike CreatedDate in Usr and UserGrp, DateJoined is IsDbGenerated. The insert therefore
        /// omits it, the GETDATE() default fills it, and the stored time is copied back after
        /// SubmitChanges; any value set beforehand is not sent.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "datetime not null default(GETDATE())", Name = "DateJoined", IsDbGenerated = true)]
        public DateTime DateJoined { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "datetime null ", Name = "NextPayDate")]
        public DateTime? NextPayDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "NVARCHAR(200) NOT NULL DEFAULT('')", Name = "ApiBaseUri")]
        public string ApiBaseUri { get; set; }
    }
}
