/*
 * Maps each row of the Carrier table to a Carriers object for LINQ to SQL, with one property per
 * column. Every column sets UpdateCheck.Never, so none of them takes part in the optimistic
 * concurrency check when a changed row is submitted.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "Carrier")]
    public class Carriers
    {
        /// <summary>
        /// No Name or DbType is given, so the column name comes from the property, and the database
        /// supplies the value on insert.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Code { get; set; }

        /// <summary>
        /// The Name property reads and writes the column called Carrier.
        /// </summary>
        [Column(Name = "Carrier", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Name { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool Discontinued { get; set; }

        [Column(DbType = "float NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public double RepCommPerc { get; set; }

        [Column(Name = "DEBTOR_IND", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool DebtorInd { get; set; }

        [Column(DbType = "datetime NULL", UpdateCheck = UpdateCheck.Never)]
        public Nullable<DateTime> CreatedDate { get; set; }

        [Column(DbType = "datetime NULL", UpdateCheck = UpdateCheck.Never)]
        public Nullable<DateTime> UpdatedDate { get; set; }

        [Column(DbType = "varchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string AccountRef { get; set; }

        [Column(Name = "carrierAccountName", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string CarrierAccountName { get; set; }

        [Column(DbType = "int NULL", UpdateCheck = UpdateCheck.Never)]
        public Nullable<int> PayTypeId { get; set; }
    }
}
