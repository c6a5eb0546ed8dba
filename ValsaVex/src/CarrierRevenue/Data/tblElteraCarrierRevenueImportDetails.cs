/*
 * Maps one row of tblElteraCarrierRevenueImportDetails for LINQ to SQL. Each row is a revenue line
 * with a service identifier, customer, provision date, commission type and amount, device IMEI,
 * product, order number and resolved and ignore markers, tied by HeaderID to an import header.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.CarrierRevenue.Data
{
    [Table(Name = "tblElteraCarrierRevenueImportDetails")]
    public class tblElteraCarrierRevenueImportDetails
    {
        /// <summary>
        /// ID has no IsPrimaryKey flag, so this mapping declares no key; LINQ to SQL can update or
        /// delete only entities that have one.
        /// </summary>
        [Column(DbType = "INT NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int ID { get; set; }

        /// <summary>
        /// HeaderID is a plain int with no association attribute, so queries must join it to the
        /// header table by hand.
        /// </summary>
        [Column(DbType = "INT NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int HeaderID { get; set; }

        [Column(DbType = "nvarchar(max) not null ", UpdateCheck = UpdateCheck.Never)]
        public string UploadedDSName { get; set; }

        [Column(DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ExecutedUserName { get; set; }

        [Column(DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ServiceIdentifier { get; set; }

        [Column(DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string CustomerName { get; set; }

        /// <summary>
        /// smalldatetime keeps minutes only and has a narrower range than DateTime, so seconds are
        /// rounded away and values outside that range fail on submit.
        /// </summary>
        [Column(DbType = "smalldatetime not null", UpdateCheck = UpdateCheck.Never)]
        public DateTime ProvisonDate { get; set; }

        [Column(DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string CommissionType { get; set; }

        [Column(DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string IMEI { get; set; }

        /// <summary>
        /// money maps to decimal with four decimal places.
        /// </summary>
        [Column(DbType = "money not null", UpdateCheck = UpdateCheck.Never)]
        public decimal CommissionPayable { get; set; }

        [Column(DbType = "datetime not null", UpdateCheck = UpdateCheck.Never)]
        public DateTime UploadedDateTime { get; set; }

        [Column(DbType = "varchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string ProductDesc { get; set; }

        [Column(DbType = "varchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string OrderNumber { get; set; }

        [Column(DbType = "bit not null", UpdateCheck = UpdateCheck.Never)]
        public bool IsRecordResolved { get; set; }

        /// <summary>
        /// IsRecordIgnore is stored as an int rather than a bit, so it can hold values other than 0
        /// and 1.
        /// </summary>
        [Column(DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int IsRecordIgnore { get; set; }

     
    }

   
}
