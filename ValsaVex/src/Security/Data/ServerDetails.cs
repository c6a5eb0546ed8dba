/*
 * Maps one server's settings row for LINQ to SQL, deriving from DataManager. With no Name on the
 * Table attribute the table is ServerDetails, and columns without a Name take the property name.
 * Every non-key column uses UpdateCheck.Never, so an update is keyed on Id alone and the last
 * write wins.
 */
namespace ValsaVex.Security.Data {
    using System;
    using System.Data;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Runtime.CompilerServices;
    #region PosDb
    #region ServerDetails (Table)
    [Serializable()]
    [Table]
    public class ServerDetails : DataManager {
        [Column(Name = "ID", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        [Column(DbType = "varchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ServerIP { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool IsDBServer { get; set; }

        [Column(DbType = "varchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SqlInstanceName { get; set; }

        /// <summary>
        /// Marked database-generated, so LINQ to SQL leaves this value out of inserts and reads it
        /// back after SubmitChanges. Any value set before an insert is not sent.
        /// </summary>
        [Column(DbType = "varchar(150) NULL", IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public string SqlDataSource { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SqlRptServAdd { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SqlRptClientDir { get; set; }

        [Column(DbType = "nvarchar(3) NULL", UpdateCheck = UpdateCheck.Never)]
        public string IndustryCode { get; set; }

        [Column(DbType = "varchar(500) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ServerTempFolder { get; set; }

        [Column(DbType = "varchar(500)  NULL", UpdateCheck = UpdateCheck.Never)]
        public string ServerDBFolder { get; set; }

        [Column(DbType = "varchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ServerFileIP { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool isEnabled { get; set; }

        /// <summary>
        /// The DbType text, including its default, only matters when the schema is created from
        /// these mappings through DataContext.CreateDatabase.
        /// </summary>
        [Column(Name = "ApiBaseUri", DbType = "NVARCHAR(200) NOT NULL DEFAULT('')", UpdateCheck = UpdateCheck.Never)]
        public string ApiBaseUri { get; set; }
    }
    #endregion
    #endregion
}
