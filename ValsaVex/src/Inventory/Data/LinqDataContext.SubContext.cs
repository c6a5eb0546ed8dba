/*
 * LINQ to SQL mappings for three tables: Manufacturer, PHTypeDetails and StockStatus. Each class's
 * properties carry column attributes naming the column and its SQL type. Column and
 * ColumnAttribute are the same attribute, written with and without the suffix. UpdateCheck.Never
 * keeps a column's original value out of the WHERE clause that LINQ to SQL builds for optimistic
 * concurrency on update and delete.
 */
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Linq.Expressions;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Inventory.Data
{
    [TableAttribute(Name = "Manufacturer")]
    public class Manufacturer
    {
        /// <summary>
        /// Identity key: the database generates it on insert, so a new Manufacturer's ID is only
        /// known after the insert is submitted.
        /// </summary>
        [ColumnAttribute(Name = "ID", DbType = "int IDENTITY(1,1)", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public int ID
        {
            get;
            set;
        }

        [ColumnAttribute(Name = "MName", DbType = "nvarchar(50) NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string MName
        {
            get;
            set;
        }
    }

    [TableAttribute(Name = "PHTypeDetails")]
    public class PHTypeDetails
    {
        /// <summary>
        /// No DbType is given here, so LINQ to SQL infers the SQL type from the int property.
        /// </summary>
        [ColumnAttribute(Name = "PHTypeDetailsID", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int PHTypeDetailsID
        {
            get;
            set;
        }

        [ColumnAttribute(Name = "BranchID", DbType = "nvarchar(12) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string BranchID
        {
            get;
            set;
        }

        [ColumnAttribute(Name = "PHType", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string PHType
        {
            get;
            set;
        }

        [ColumnAttribute(Name = "MinStock", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int MinStock
        {
            get;
            set;
        }

        [ColumnAttribute(Name = "MaxStock", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int MaxStock
        {
            get;
            set;
        }

        [ColumnAttribute(Name = "Discontinued", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool Discontinued
        {
            get;
            set;
        }

        /// <summary>
        /// Color is the one column of this table declared NULL, so a row may hold no colour.
        /// </summary>
        [ColumnAttribute(Name = "Color", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Color
        {
            get;
            set;
        }

    }

    [TableAttribute(Name = "StockStatus")]
    public class StockStatus
    {
        /// <summary>
        /// Unlike every other column in these classes, this key sets no UpdateCheck, so it keeps
        /// the attribute's default.
        /// </summary>
        [ColumnAttribute(Name = "ID", DbType = "int IDENTITY(1,1) NOT NULL", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID
        {
            get;
            set;
        }

        [ColumnAttribute(Name = "Status", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Status
        {
            get;
            set;
        }

        [Column(Name = "ShortStatus", DbType = "nvarchar(10) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ShortStatus
        {
            get;
            set;
        }

        /// <summary>
        /// These bit NOT NULL flags map to plain bool, so each row yields true or false.
        /// </summary>
        [Column(Name = "isSellable", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool isSellable
        {
            get;
            set;
        }

        [Column(Name = "isAdminStatus", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool isAdminStatus
        {
            get;
            set;
        }

        [ColumnAttribute(Name = "isIncludedInOrderCounts", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool isIncludedInOrderCounts
        {
            get;
            set;
        }
    }
}
