/*
 * Maps the tblBookingSettings table for LINQ to SQL, where each row holds a database-generated ID
 * and an optional ResourceHeaderName text.
 */
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tblBookingSettings")]
    public class BookingSettings
    {
        [Column(Name = "Id", DbType = "int IDENTITY(1,1) NOT null PRIMARY KEY", UpdateCheck = UpdateCheck.Never, IsDbGenerated = true, IsPrimaryKey = true)]
        public int ID { get; set; }

        /// <summary>
        /// The column is a nullable nvarchar(max), so the header name may be absent.
        /// </summary>
        [Column(Name = "ResourceHeaderName", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ResourceHeaderName { get; set; }
    }
}
