/*
 * Maps one row of tblElteraCarrierRevenueImport for LINQ to SQL: an uploaded data set's name,
 * upload time, user, uploaded and worksheet names and a display flag.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.CarrierRevenue.Data
{
    [Table(Name = "tblElteraCarrierRevenueImport")]
    public class tblElteraCarrierRevenueImport
    {
        /// <summary>
        /// ID is the identity key: the database assigns it on insert, and LINQ to SQL writes the
        /// generated value back into the property after SubmitChanges.
        /// </summary>
        [Column(DbType = "int not null", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID { get; set; }

        /// <summary>
        /// UpdateCheck.Never on this and the following columns keeps them out of optimistic
        /// concurrency checks, so updates match rows by key alone.
        /// </summary>
        [Column(DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string UploadedDSName { get; set; }

        [Column(DbType = "datetime not null", UpdateCheck = UpdateCheck.Never)]
        public DateTime UploadedDateTime { get; set; }

        [Column(DbType = "varchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string UserName { get; set; }

        [Column(DbType = "varchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string UploadedSheetName { get; set; }

        [Column(DbType = "varchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string WorkSheetName { get; set; }

        [Column(DbType = "bit not null", UpdateCheck = UpdateCheck.Never)]
        public bool DisplayFlag { get; set; }
    }

    
    
}
