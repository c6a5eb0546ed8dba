/*
 * LINQ to SQL row describing one released version of an application, and able to save itself. The
 * bare Table attribute maps the class to a table of the same name. Context comes from DataManager
 * and is used both to queue inserts and to submit changes.
 */
using System;
using System.Data.Linq;
using System.Data;
using System.Data.Linq.Mapping;
namespace ValsaVex.Security.VersionInfo.Data
{
    [Table]
    [System.Runtime.Serialization.DataContract]
    public class VersionInfo : DataManager
    {
        [Column(Name = "ID", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        [Column(DbType = "varchar(100) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string AppName { get; set; }

        [Column(DbType = "varchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string AppVersion { get; set; }

        [Column(DbType = "varchar(2000) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string DownloadLink { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool IsActive { get; set; }

        [Column(DbType = "smalldatetime NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime ReleaseDate { get; set; }

        [Column(DbType = "smalldatetime NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? ValidTill { get; set; }

        
        /// <summary>
        /// An Id of 0 or less marks a row not yet stored, so it is queued for insert. Stored rows
        /// rely on change tracking. SubmitChanges sends every pending change on this Context, not
        /// only this row, and after an insert the generated Id is read back.
        /// </summary>
        public void Save()
        {
            if (Id <= 0){
                Context.VersionInfo.InsertOnSubmit(this);
            }
            Context.SubmitChanges();
        }
    }
}
