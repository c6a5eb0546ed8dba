/*
 * Maps PaytypeUserGrp, which links a user group to a pay type by name; GetAllPayTypeByGroupName
 * keeps only rows with Visible set, a column the table defaults to 1.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.PaymentMaintenance.Data
{
    [Table(Name = "PaytypeUserGrp")]
    public class PaytypeUsergrp
    {   
        [Column(Name = "ID", IsDbGenerated = true, IsPrimaryKey = true)]
        public int ID { get; set; }

        [Column(Name = "UsrGrp",DbType = "nvarchar(200) NULL" )]
        public string UsrGrp { get; set; }

        [Column(Name = "PayType", DbType = "nvarchar(200) NULL")]
        public string PayType { get; set; }
        [Column(Name = "visible", DbType = "bit NOT NULL DEFAULT (1)")]
        public bool Visible { get; set; } 


    }
}
