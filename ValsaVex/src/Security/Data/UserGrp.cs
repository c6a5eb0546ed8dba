/*
 * Maps a group row in UserGrp: an identity Code, a description, a set of bit flags named after
 * areas such as Sales, Stock or Backup, a visibility flag and two audit dates.
 * IsRestrictedUserGroup builds a filter for LINQ to SQL queries, and UserGrpExtensionMethods turns
 * a loaded row into a UserGroup.
 */
using System;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.ComponentModel;

namespace ValsaVex.Security.Data
{ 
    [Table(Name="UserGrp")]
    public class UserGrp
    {
        /// <summary>
        /// Code is the identity key, so it is left out of the INSERT and refreshed from the
        /// database after SubmitChanges; a new group reads 0 until it is submitted.
        /// </summary>
        [Column(Name="Code", DbType="int IDENTITY(1,1) NOT NULL", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck = UpdateCheck.Never)]
        public int Code { get; set; }

        [Column(Name="GroupDescription", DbType="nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string GroupDescription { get; set; }

        /// <summary>
        /// Each flag is a non-nullable bool on a bit column, so a new group starts with every flag
        /// false unless it is set before the insert.
        /// </summary>
        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Sales { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool SalesSearch { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool SalesNoStock { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool SalesDateChange { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Returns { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Inquiry { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Stock { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool StockPrice { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool StockEdit { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool StockDelete { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Maintenance { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Reports { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Reconcile { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Backup { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool Orders { get; set; }

        [Column(DbType="bit", UpdateCheck = UpdateCheck.Never)]
        public bool IsGroupVisible { get; set; }

        /// <summary>
        /// Not marked IsDbGenerated, so LINQ to SQL sends the property value on insert and the
        /// getdate() default never applies; an unset value is the time the object was made.
        /// </summary>
        [Column(Name="createddate", DbType="datetime  not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; } = DateTime.Now;

        /// <summary>
        /// LastUpdated is nullable and nothing in this class sets it, so null means no value has
        /// been stored.
        /// </summary>
        [Column(Name="lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public DateTime? LastUpdated { get; set; }

        /// <summary>
        /// Compares IsGroupVisible directly with the argument. IsRestrictedUserGroup(true) selects
        /// groups whose IsGroupVisible is true, and false selects the rest. The result is an
        /// expression tree meant for a LINQ to SQL Where.
        /// </summary>
        public static Expression<Func<UserGrp, bool>> IsRestrictedUserGroup(bool isRestricted)
        {
            return d => d.IsGroupVisible == isRestricted;
        }
    }
}
