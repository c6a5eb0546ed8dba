/*
 * Maps a UsrCookies row, mostly nullable columns holding IP address, branch, user and license
 * group values, and lets the object save itself through the ClientContext inherited from
 * DataManager. The database generates both the integer Id and UsrCookieGuid, and LINQ to SQL reads
 * both back after an insert.
 */
#region Using Directives

using System;
using System.Data.Linq.Mapping;

#endregion

namespace ValsaVex.Security.Data
{ 
    [Table]
    public class UsrCookies : DataManager
    {
        /// <summary>
        /// Id is filled in by the database on insert, and Save treats 0 or any negative value as
        /// not yet saved.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, IsPrimaryKey = true, IsDbGenerated = true, Name = "ID")]
        public int Id { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(5) NULL")]
        public string IndustryCode { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL", Name = "IPAddress")]
        public string IpAddress { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(10) NULL", Name = "PSBranchID")]
        public string PsBranchId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(20) NULL", Name = "PSDtFmt")]
        public string PsDtFmt { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string PsBranchName { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL", Name = "PSCode")]
        public string PsCode { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL", Name = "PSGroup")]
        public string PsGroup { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "smalldatetime NULL", Name = "PSLogTime")]
        public DateTime? PsLogTime { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(1) NULL", Name = "PSSalesTaxInd")]
        public string PsSaleTaxInd { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(10) NULL", Name = "PSTmDif")]
        public string PsTmDif { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL", Name = "PSUser")]
        public string PsUser { get; set; }

        /// <summary>
        /// UsrCookieGuid is IsDbGenerated, so it is left out of the INSERT and the database has to
        /// supply the value for this NOT NULL column. Until submission the property holds
        /// Guid.Empty.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "uniqueidentifier NOT NULL", IsDbGenerated = true, Name = "UsrCookieGUID")]
        public Guid UsrCookieGuid { get; set; }

        /// <summary>
        /// Because this is nullable, null stays separate from false, and an unset value is stored
        /// as NULL.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NULL", Name = "IsByPassLogedIn")]
        public bool? IsBypassLoggedIn { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(MAX) NULL")]
        public string SystemUser { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(max) null", Name = "LicenseGroupName")]
        public string LicenseGroupName { get; set; }

        /// <summary>
        /// Usr.Save checks Id == 0, but this method checks Id &lt;= 0, so a negative Id also counts
        /// as new. For example, Id -1 leads to InsertOnSubmit, while Id 5 goes straight to
        /// SubmitChanges.
        /// </summary>
        public void Save()
        {
            if (Id <= 0)
                ClientContext.UsrCookies.InsertOnSubmit(this);
            ClientContext.SubmitChanges();
        }
    }
}
