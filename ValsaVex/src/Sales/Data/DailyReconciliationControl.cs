/*
 * Maps the MBReconcileControl table to a LINQ to SQL entity and supplies expression predicates for
 * querying it. Each predicate returns an Expression rather than a compiled delegate, so a LINQ to
 * SQL query can translate the test into SQL and run it in the database. Every mapped column except
 * Createddate sets UpdateCheck.Never. On an update, only Createddate's original value joins the
 * key in the concurrency check, so edits to any other column never cause a change conflict.
 */
using System;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.Sales.Data
{
    /// <summary>
    /// Control information for reconciliation, primary
    /// </summary>
    [Table(Name = "MBReconcileControl")]
    public class DailyReconciliationControl
    {
        /// <summary>
        /// Code is an identity column marked IsDbGenerated, so LINQ to SQL leaves it out of the
        /// INSERT and reads the new value back after SubmitChanges. A value set before insert is
        /// not sent.
        /// </summary>
        [Column(Name = "Code", DbType = "int IDENTITY(1,1) NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never, IsPrimaryKey = true,IsDbGenerated = true)]
        public int Code { get; set; }

        [Column(Name = "Branch", DbType = "nvarchar(50) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string BranchName { get; set; }

        [Column(Name = "RecDate", DbType = "datetime NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public DateTime? ReconciliationDate { get; set; }

        [Column(Name = "Employees", DbType = "nvarchar(1000) NULL",UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string EmployeeName { get; set; }

        [Column(Name = "ShiftTimes", DbType = "nvarchar(50) NULL",UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string ShiftTimes { get; set; }

        [Column(Name = "Shift", DbType = "smallint NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public short? Shift { get; set; }

        [Column(Name = "Till", DbType = "smallint NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public short? TillNumber { get; set; }

        [Column(Name = "Slip", DbType = "nvarchar (50) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string Slip { get; set; }

        /// <summary>
        /// EPay is a non-nullable double, so an insert always sends the property value. If the
        /// property is unset, the CLR default of 0 is written, which matches the column default.
        /// </summary>
        [Column(Name = "ePay", DbType = "float NOT NULL DEFAULT (0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public double EPay { get; set; }

        [Column(Name = "Bag", DbType = "nvarchar(3) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string Bag { get; set; }

        [Column(Name = "Notes", DbType = "nvarchar(1000) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string Note { get; set; }

        [Column(Name = "Signed", DbType = "nvarchar(20) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string Signature { get; set; }

        [Column(Name = "Banked", DbType = "nvarchar(20) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string Banked { get; set; }

        [Column(Name = "How", DbType = "nvarchar(20) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string HowNote { get; set; }

        [Column(Name = "ShiftStatus", DbType = "bit NOT NULL DEFAULT (0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public Boolean ShiftStatus { get; set; }

        [Column(Name = "CreatedBy", DbType = "nvarchar(8) NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Createddate has no UpdateCheck setting, so the default Always applies and its original
        /// value is compared on update. It is not marked IsDbGenerated, so the property value is
        /// inserted. It must therefore be set before insert, because an unset DateTime is earlier
        /// than the SQL datetime range.
        /// </summary>
        [Column(Name = "Createddate", DbType = "datetime NOT NULL default(getdate())")]
        public DateTime Createddate { get; set; }

        [Column(Name = "LastUpdated", DbType = "datetime NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public DateTime? LastUpdated { get; set; }

        [Column(Name = "dailyreconciliationcompleted",DbType = "int default(0) not null",UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public int DailyreconciliationCompleted { get; set; }

        [Column(Name = "endnotes", DbType = "nvarchar(max) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string EndNotes { get; set; }

        [Column(Name = "endtimestamp",DbType = "datetime  null",UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public DateTime? EndTimestamp { get; set; }
    }

    /// <summary>
    /// Predicate helper information for daily reconciliation control
    /// </summary>
    internal class DailyReconciliationControlPredicate
    {
        /// <summary>
        /// Compares only the date part of the stored value, and the argument is used as given. If
        /// the argument carries a time of day, a row on that same day compares its midnight against
        /// the later time and is excluded. Rows with no ReconciliationDate never match.
        /// </summary>
        public static Expression<Func<DailyReconciliationControl, bool>> isReconciliationDateExists(DateTime reconciliationdate)
        {
            return (u => u.ReconciliationDate.HasValue && u.ReconciliationDate.Value.Date >= reconciliationdate);
        }

        /// <summary>
        /// TillNumber is a nullable short compared with an int, so a row with a null till never
        /// matches any number.
        /// </summary>
        public static Expression<Func<DailyReconciliationControl, bool>> isTillNumberExists(int tillnumber)
        {
            return (i => i.TillNumber == tillnumber);
        }

        /// <summary>
        /// The comparison runs in SQL, so case sensitivity follows the column's collation rather
        /// than .NET string equality.
        /// </summary>
        public static Expression<Func<DailyReconciliationControl, bool>> isBranchNameExists(String branchname)
        {
            return (l => l.BranchName == branchname);
        }

        /// <summary>
        /// Code is the primary key, so this filter selects at most one row.
        /// </summary>
        public static Expression<Func<DailyReconciliationControl, bool>> isMasterCoderExists(int code)
        {
            return (i => (i.Code == code));
        }
    }
}
