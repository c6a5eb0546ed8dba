/*
 * LINQ to SQL mappings for three lookup tables of plan terms, types and values. Each has a
 * database-generated int ID as primary key and one value column.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "PlanTerm")]
    public class PlanTerm
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, Name= "ID", DbType="int NOT NULL")]
        public int ID { get; set; }

        /// <summary>
        /// UpdateCheck.Never keeps the value column out of the optimistic concurrency check, so
        /// updates and deletes match rows on the key alone.
        /// </summary>
        [Column( Name = "Term", DbType = "smallint NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public sbyte Term { get; set; }
    }

    [Table(Name = "PlanType")]
    public class PlanTypes
    {
        [Column(DbType = "int NOT NULL", IsDbGenerated = true, IsPrimaryKey = true,
               Name = "ID")]
        public int ID { get; set; }

        [Column(Name = "PlanType", DbType = "nvarchar(55) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PlanType { get; set; }
    }

    [Table(Name = "PlanValue")]
    public class PlanValues
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "int NOT NULL",
               Name = "ID")]
        public int ID { get; set; }

        /// <summary>
        /// A NULL in the real column reads as a null float?.
        /// </summary>
        [Column(Name = "PlanValue", DbType = "real NULL", UpdateCheck = UpdateCheck.Never)]
        public float? PlanValue { get; set; }
    }
}
