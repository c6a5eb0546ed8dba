/*
 * Maps the PlanList table to PlanLists objects for LINQ to SQL and provides projection expressions
 * that read single plan attributes. Where a column is nullable but the projection returns a
 * non-null type, null becomes 0, so queries that use these selectors never see a null term or air
 * time value.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "PlanList")]
    public class PlanLists
    {
        [Column(DbType = "int NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Code { get; set; }

        /// <summary>
        /// Plan is stored in the column named PLAN.
        /// </summary>
        [Column(Name = "PLAN", DbType = "nvarchar(87) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Plan { get; set; }

        [Column(DbType = "real NULL", UpdateCheck = UpdateCheck.Never)]
        public Nullable<float> AirTimeMin { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Carrier { get; set; }

        [Column(DbType = "nvarchar(10) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PlanCat { get; set; }

        [Column(DbType = "nvarchar(55) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PlanType { get; set; }

        [Column(DbType = "smallint NULL", UpdateCheck = UpdateCheck.Never)]
        public Nullable<short> Term { get; set; }

        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string NetworkType { get; set; }

        [Column(Name = "Contract", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool Contract { get; set; }

        [Column(Name = "AirTimePct", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal AirTimePct { get; set; }

        [Column(Name = "Discontinued", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool Discontinued { get; set; }

        [Column(Name = "ProfitMargin", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal ProfitMargin { get; set; }

        [Column(Name = "DateCreated", DbType = "datetime NULL", UpdateCheck = UpdateCheck.Never)]
        public Nullable<DateTime> DateCreated { get; set; }

        [Column(Name = "DateModified", DbType = "datetime NULL", UpdateCheck = UpdateCheck.Never)]
        public Nullable<DateTime> DateModified { get; set; }

        /// <summary>
        /// UserDefined is nullable in the table, so the raw value lives in this mapped private
        /// field and the public UserDefined property reports null as false; setting it always
        /// writes true or false, never null.
        /// </summary>
        [Column(Name = "UserDefined", DbType = "bit NULL", UpdateCheck = UpdateCheck.Never)]
        private Nullable<bool> _userDefined;

        public bool UserDefined
        {
            get { return _userDefined ?? false; }
            set { _userDefined = value; }
        }

        [Column(Name = "CreatedBy", DbType = "nvarchar(8) NULL", UpdateCheck = UpdateCheck.Never)]
        public string CreatedBy { get; set; }

        [Column(Name = "UpdatedBy", DbType = "nvarchar(8) NULL", UpdateCheck = UpdateCheck.Never)]
        public string UpdatedBy { get; set; }

        #region Public Static Methods

        public static Expression<Func<PlanLists, string>> GetCategory()
        {
            return (d => d.PlanCat);
        }

        public static Expression<Func<PlanLists, short>> GetContractPeriod()
        {
            // Term is a nullable smallint; a missing term yields 0, and the (short) cast keeps
            // both branches the same type, so a term of 24 gives 24 and null gives 0.
            return (d => d.Term != null ? d.Term.Value : (short)0);
        }

        public static Expression<Func<PlanLists, string>> GetNetworkType()
        {
            return (d => d.NetworkType);
        }

        /// <summary>
        /// Returns the PlanType column, not the runtime type of the object.
        /// </summary>
        public static Expression<Func<PlanLists, string>> GetType()
        {
            return (d => d.PlanType);
        }

        public static Expression<Func<PlanLists, float>> GetValue()
        {
            // A null AirTimeMin and a stored 0 both give 0, so the two cannot be told apart
            // through this selector.
            return (d => d.AirTimeMin != null ? d.AirTimeMin.Value : 0);
        }

        #endregion
    }
}
