/*
 * Maps one purchase order row to a LINQ to SQL entity, supplies expression-tree filters and a key
 * selector for querying orders, and persists the instance through the context inherited from
 * DataManager. The static methods only build expressions, so they can be passed to IQueryable
 * calls and run as SQL. Save decides between insert and update by checking the key and whether a
 * row with that key exists, then submits at once.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ValsaVex.Db;
using System.Linq.Expressions;
using ValsaVex.Purchasing;

using System.Data.Linq.Mapping;

namespace ValsaVex.Purchasing.Data
{
    /// <summary>
    /// With no Name given, the mapping uses the class name, so the table must be called Orders.
    /// </summary>
    [Table]
    public class Orders : DataManager
    {
        /// <summary>
        /// Every column has UpdateCheck.Never, which Attach(this, true) in Save needs: an entity
        /// with no version member can only be attached as modified when no member takes part in
        /// optimistic concurrency checks.
        /// </summary>
        [Column(IsPrimaryKey = true, UpdateCheck = UpdateCheck.Never, Name = "OrderID")]
        public int OrderId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL")]
        public int? OrderRef { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, Name = "EmployeeID", DbType = "nvarchar(50) NULL")]
        public string EmployeeId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string ShipVia { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "smalldatetime NULL")]
        public DateTime? OrderDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "smalldatetime NULL")]
        public DateTime? RequiredDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "money NOT NULL")]
        public decimal Freight { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "ntext NULL")]
        public string Memo { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, Name = "SupplierID", DbType = "nvarchar(50) NULL")]
        public string SupplierId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(100) NULL")]
        public string DlvrAdd1 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string DlvrAdd2 { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string DlvrBranch { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int CustId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool Approved { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(20) NULL")]
        public string Status { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool SentToSupplier { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(20) NOT NULL")]
        public string SupplierOrderNumber { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(512) NULL")]
        public string BackorderNotes { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, Name = "SupplierPONumber", DbType = "nvarchar(20) NOT NULL")]
        public string SupplierPoNumber { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool IsDispatchValid { get; set; }

        public static Expression<Func<Orders, int>> GetOrderId()
        {
            return d => d.OrderId;
        }

        public static Expression<Func<Orders, bool>> IdIs(int id)
        {
            return d => d.OrderId == id;
        }

        /// <summary>
        /// The int key is turned into text before the prefix test, so "12" matches orders 12, 120
        /// and 1234, but never order 312.
        /// </summary>
        public static Expression<Func<Orders, bool>> OrderIdStartsWith(string text)
        {
            return d => d.OrderId.ToString().StartsWith(text);
        }

        public static Expression<Func<Orders, bool>> SupplierOrderNumberIs(string value)
        {
            return d => d.SupplierOrderNumber == value;
        }

        public static Expression<Func<Orders, bool>> SupplierPoNumberIs(string value)
        {
            return a => a.SupplierPoNumber == value;
        }

        /// <summary>
        /// Gets its context from the inherited ClientContext and commits before returning, so each
        /// call makes its own round trips to the database.
        /// </summary>
        public void Save()
        {
            var db = this.ClientContext;
            // A zero key marks an order that was never saved, so it is queued for insert without a
            // lookup.
            if (this.OrderId == 0)
            {
                db.Orders.InsertOnSubmit(this);
            }
            else if (db.Orders.Any(d => d.OrderId == this.OrderId))
            {
                // Attaching as modified writes every mapped column, not only changed ones, so
                // properties left unset on this instance overwrite the stored values.
                db.Orders.Attach(this, true);
            }
            else
            {
                // A nonzero key with no matching row is inserted with that key as given.
                db.Orders.InsertOnSubmit(this);
            }
            db.SubmitChanges();
        }
    }
}
