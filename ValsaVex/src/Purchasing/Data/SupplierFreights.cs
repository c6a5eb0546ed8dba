/*
 * Maps supplier freight charges, keyed by a generated id, to the SupplierFreights table and
 * supplies a query predicate for finding them by supplier invoice number. As on order lines, every
 * column skips concurrency checks on update.
 */
namespace ValsaVex.Purchasing.Data {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Linq.Expressions;
    using ValsaVex.Db;

    [global::System.Data.Linq.Mapping.TableAttribute(Name="SupplierFreights")]
    public class SupplierFreights
    {
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="INT NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
        public Int32 ID
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="varchar(200) NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public string SupplierInvoiceNumber
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="money NULL", UpdateCheck=UpdateCheck.Never)]
        public double FreightCost
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="decimal NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal TaxPercentage
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds predicates kept apart from the entity. The data manager can pass them straight into
    /// LINQ queries.
    /// </summary>
    public class SupplierFreightsPredicate
    {
        /// <summary>
        /// The invoice number is captured when this method is called. The comparison is translated
        /// into SQL, so it follows the database's string comparison rules.
        /// </summary>
        public static global::System.Linq.Expressions.Expression<Func<SupplierFreights, bool>> SupplierInvoiceNumberIs(string suppInvNo)
        {
            return d => d.SupplierInvoiceNumber == suppInvNo;
        } 
    }
}
