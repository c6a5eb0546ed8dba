/*
 * Maps the CarrierNetwork table to a LINQ to SQL entity that pairs a carrier name with a network
 * type. Both are stored as plain text, and the database generates ID on insert.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "CarrierNetwork")]
    public class CarrierNetwork
    {

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "int NOT NULL",
                   Name = "ID")]
        public int ID { get; set; }

        /// <summary>
        /// UpdateCheck.Never leaves this column out of the optimistic-concurrency WHERE clause when
        /// a row is updated.
        /// </summary>
        [Column(Name = "Carrier", DbType = "nvarchar(50) NOT NULL",
UpdateCheck = UpdateCheck.Never)]
        public string Carrier { get; set; }

        [Column(Name = "NetworkType", DbType = "nvarchar(20) NOT NULL",
UpdateCheck = UpdateCheck.Never)]
        public string NetworkType { get; set; }
    }
}
