/*
 * Maps one purchase order line to a database row through LINQ to SQL attributes and lets the line
 * write itself through the client context it inherits from DataManager. Save inserts the line when
 * it has no database id yet, and otherwise submits whatever changes that context is tracking. IdIs
 * supplies a lookup predicate by id. Every column opts out of optimistic concurrency checks, so
 * updates never compare the stored values first.
 */
namespace ValsaVex.Purchasing.Data {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Linq.Expressions;
    using ValsaVex.Db;

    /// <summary>
    /// The table name is not given, so LINQ to SQL maps this class to a table with the class's own
    /// name.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute()]
    public class OrderDetails : DataManager
    {

        /// <summary>
        /// The database assigns this key on insert, so it stays 0 until the first Save, and Save
        /// uses that 0 to tell a new line from a stored one.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name="ID", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
        public int Id
        {
            get;
            set;
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name="OrderID", DbType="int NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public int OrderId
        {
            get;
            set;
        }
        
        /// <summary>
        /// On lines built by PurchasingManager, this holds the Type value of the matched accessory
        /// or phone type, not a numeric id.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(250) NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public string ProductId
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(30) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Barcode
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal UnitPrice
        {
            get;
            set;
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="decimal(19,2) NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal? UnitSalePrice
        {
            get;
            set;
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="smallint NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public int Quantity
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="real NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public float Discount
        {
            get;
            set;
        }
        
        /// <summary>
        /// PurchasingManager writes ProductType.Phone or ProductType.Accessory here, cast to short,
        /// and reads it back to label its log messages.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="tinyint NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public short ProductType
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal Tax
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(30) NULL", UpdateCheck=UpdateCheck.Never)]
        public string SuppProdCode
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="smallint NULL", UpdateCheck=UpdateCheck.Never)]
        public int? TotQtyReceived
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Color
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(50) NULL", UpdateCheck=UpdateCheck.Never)]
        public string DlvrBranch
        {
            get;
            set;
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(250) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Notes
        {
            get;
            set;
        }


        /// <summary>
        /// Returns an expression tree rather than a delegate, so a LINQ to SQL query can translate
        /// the comparison into SQL; the id is captured when this method is called.
        /// </summary>
        public static Expression<Func<OrderDetails, bool>> IdIs(int id)
        {
            return d => d.Id == id;
        }

        /// <summary>
        /// Requires ClientContext to be set first, because every call goes through it; the callers
        /// in PurchasingManager set it before each call.
        /// </summary>
        public void Save()
        {
            var db = this.ClientContext;

            // A nonzero Id means the row already exists, so it is not queued for insert; its edits
            // are written only if this same context is tracking the object.
            if (this.Id == 0)
            {
                db.OrderDetails.InsertOnSubmit(this);
            }

            // Writes every pending change in the context, not just this line.
            db.SubmitChanges();
        }
    }
}
