/*
 * Maps rows of the AccCat4 table to objects through LINQ to SQL attributes, and offers a reusable
 * filter expression for rows that carry a description.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "AccCat4")]
    public class AccCat4s
    {
        [Column(Name = "ID", DbType = "int NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        [Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int SizeOrderNo { get; set; }

        [Column(DbType = "nvarchar(5) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Description { get; set; }

        /// <summary>
        /// Builds a predicate that keeps only rows whose Description is non-null and not blank
        /// after trimming, so "  " is left out while "S" passes.
        /// </summary>
        public static Expression<Func<AccCat4s, bool>> IsSet(bool toggle = true)
        {
            return (d => d.Description != null && d.Description.Trim() != "");
        }
    }
}
