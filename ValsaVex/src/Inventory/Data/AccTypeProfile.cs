/*
 * Maps the AccTypeProfile table for LINQ to SQL, holding per-branch stock limits for a product
 * type identified by its AccType text. Id is generated by the database, and no column takes part
 * in update conflict checks.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Inventory.Data
{
    [Table]
    public class AccTypeProfile
    {
        [Column(Name = "ID", UpdateCheck = UpdateCheck.Never, IsDbGenerated = true, IsPrimaryKey = true)]
        public int Id { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(250) NOT NULL")]
        public string AccType { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(12) NOT NULL")]
        public string BranchProfileID { get; set; }
        /// <summary>
        /// MinStock and MaxStock are plain integers, and nothing here requires MinStock to be at
        /// most MaxStock.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int MinStock { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int MaxStock { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool Discontinued { get; set; }
    }
}
