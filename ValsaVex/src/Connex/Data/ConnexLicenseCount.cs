/*
 * Maps a row of per-login print and EFTPOS license counts for LINQ to SQL and is also a
 * DataContract for serialization. It derives from DataManager, whose Context the Save method uses
 * to queue and submit the row.
 */
using System;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;

namespace ValsaVex.Connex.Data
{
    [Table]
    [DataContract]
    public class ConnexLicenseCount : DataManager
    {
        [DataMember]
        [Column(Name = "ID", IsPrimaryKey = true, IsDbGenerated = true, DbType = "int", UpdateCheck = UpdateCheck.Never)]
        public Int32 Id { get; set; }

        [DataMember]
        [Column(Name = "LoginCode", DbType = "nvarchar(100)", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }

        [DataMember]
        [Column(Name = "PrintLicCount", DbType = "int", UpdateCheck = UpdateCheck.Never)]
        public int PrintLicCount { get; set; }

        [DataMember]
        [Column(Name = "EftposLicCount", DbType = "int", UpdateCheck = UpdateCheck.Never)]
        public int EftposLicCount { get; set; }

        [DataMember]
        [Column(Name = "LastUpdateDate", DbType = "smalldatetime", UpdateCheck = UpdateCheck.Never)]
        public DateTime LastUpdateDate { get; set; }

        [DataMember]
        [Column(Name = "LastUpdatedBy", DbType = "varchar(50)", UpdateCheck = UpdateCheck.Never)]
        public string LastUpdatedBy { get; set; }

        /// <summary>
        /// An Id of zero or less means the identity column has not filled it yet, so the row is
        /// queued for insert. Other rows must already be tracked by Context for their edits to be
        /// written, and SubmitChanges flushes every pending change on that context, not only this
        /// row.
        /// </summary>
        public void Save()
        {
            if (Id <= 0)
                Context.ConnexLicenseCount.InsertOnSubmit(this);

            Context.SubmitChanges();
        }
    }
}
