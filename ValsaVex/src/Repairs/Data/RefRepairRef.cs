/*
 * Maps the RefRepairRef lookup table, and RepairDataManager.RepairReferenceList returns all of its
 * rows.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Repairs.Data
{
    [Table(Name = "RefRepairRef")]
    public class RefRepairRef
    {
        [Column(Name = "ReferenceId", DbType = "INT IDENTITY(1,1) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int ReferenceId { get; set; }

        /// <summary>
        /// The column types limit ReferenceType and ReferenceName to 20 characters each.
        /// </summary>
        [Column(Name = "ReferenceType", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ReferenceType { get; set; }

        [Column(Name = "ReferenceName", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ReferenceName { get; set; }
    }
}
