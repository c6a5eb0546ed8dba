/*
 * Maps the LoanItemHistory table. Each row records one loan of an item against a return, with the
 * loan and return dates, a damage flag and notes.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.Repairs.Data
{
    [Table(Name = "LoanItemHistory")]
    public class LoanItemHistory
    {
        [Column(Name = "LoanItemHistoryID", DbType = "int not null", IsDbGenerated = true)]
        public int LoanItemHistoryID { get; set; }

        /// <summary>
        /// UpdateCheck.Never keeps this column out of the optimistic concurrency WHERE clause that
        /// LINQ to SQL builds for updates and deletes. The same setting applies to the other
        /// columns marked this way.
        /// </summary>
        [Column(Name = "LoanItemID" , DbType = "int not null" , UpdateCheck = UpdateCheck.Never)]
        public int LoanItemID { get; set; }

        [Column(Name = "WReturnID", DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int WReturnID { get; set; }

        [Column(Name = "DateLoaned", DbType = "datetime not null", UpdateCheck = UpdateCheck.Never)]
        public DateTime DateLoaned { get; set; }

        /// <summary>
        /// The column is nullable, so a row can exist before any return date is recorded.
        /// </summary>
        [Column(Name = "DateReturned", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public DateTime? DateReturned { get; set; }


        [Column(Name = "ItemDamagedOnReturn", DbType = "bit not null", UpdateCheck = UpdateCheck.Never)]
        public bool? ItemDamagedOnReturn { get; set; }

        [Column(Name = "LoanItemHistoryNotes", DbType = "nvarchar(255) null", UpdateCheck = UpdateCheck.Never)]
        public string LoanItemHistoryNotes { get; set; }
        
        
    }
}
