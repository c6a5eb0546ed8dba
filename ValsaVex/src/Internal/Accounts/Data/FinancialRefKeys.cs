/*
 * Maps one LINQ to SQL row, keyed by the IDNumber column, that holds a customer key and its secret
 * as nullable strings. UpdateCheck.Never leaves these columns out of optimistic concurrency checks
 * on update.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Internal.Accounts.Data
{
    [Table]
    public class FinancialRefKeys
    {
        [Column(Name = "IDNumber", DbType = "int NOT NULL", IsPrimaryKey = true, UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public int IdNumber { get; set; }
        [Column(DbType = "nvarchar(255) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string CustomerKey { get; set; }
        [Column(DbType = "nvarchar(255) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string CustomerSecret { get; set; }
    }
}
