/*
 * Maps the NetworkType table to an entity with a database-generated ID and a text Type of at most
 * ten characters.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "NetworkType")]
    public class NetworkType
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "int NOT NULL",
               Name = "ID")]
        public int ID { get; set; }

        [Column(Name = "Type", DbType = "nvarchar(10) NOT NULL",
UpdateCheck = UpdateCheck.Never)]
        public String Type { get; set; }
    }
}
