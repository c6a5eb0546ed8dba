/*
 * Maps the WParts table: a part or repair line item, with barcode and amount, that belongs to one
 * repair.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Repairs.Data
{
    [Table(Name="WParts")]
    public class WParts
    {
        [Column(Name = "ID", DbType = "int not null", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int ID { get; set; }

        /// <summary>
        /// Holds the WReturns ID. SaveRepair fills it with the new repair's generated ID before
        /// inserting the parts.
        /// </summary>
        [Column(Name = "RepairID", DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int RepairID { get; set; }

        /// <summary>
        /// Barcode is the only column here without UpdateCheck.Never, so LINQ to SQL compares its
        /// original value when it updates a row.
        /// </summary>
        [Column(Name = "Barcode", DbType = "nvarchar(30) null")]
        public string Barcode { get; set; }

        [Column(Name = "PartReplaced", DbType = "nvarchar(255) null" ,UpdateCheck = UpdateCheck.Never)]
        public string PartReplaced { get; set; }

        [Column(Name = "PartAmount", DbType = "money not null", UpdateCheck = UpdateCheck.Never)]
        public decimal? PartAmount { get; set; }

        [Column(Name = "IsRepairItem", DbType = "bit not null", UpdateCheck = UpdateCheck.Never)]
        public bool? IsRepairItem { get; set; }
    }
}
