/*
 * Declares LINQ to SQL mappings for the TimeSheet, TimeSheetCat and TimeSheetEmpPayRate tables,
 * plus unmapped shapes used for summaries and the dashboard. TimeSheetCat derives from DataManager
 * and saves or deletes itself through the ClientContext it inherits. TimeSheet and
 * TimeSheetEmpPayRate have no methods of their own. Columns marked UpdateCheck.WhenChanged join
 * the optimistic concurrency check only when changed, while the others keep the default and are
 * compared on every update.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq.SqlClient;
using System.Data.SqlClient;
using ValsaVex.Timesheet.Entity;
using LinqKit;
using System.Data.Linq;
using System.Data;
using ValsaVex.Db;

namespace ValsaVex.Timesheet.Data
{
    /// <summary>
    /// Unmapped result row for the dashboard. TimeSheetManager returns a list of these through both
    /// of its dashboard methods, which make the same data-manager call.
    /// </summary>
    public class SummaryDashBoard
    {
        public string BranchName { get; set; }
        public int EmployeeCount { get; set; }
        public int InCount { get; set; }

        public int OutCount { get; set; }
    }
    [Table(Name = "TimeSheet")]
    public class TimeSheet
    {

        /// <summary>
        /// ID is generated by the database and read back after insert, so a row that has not been
        /// saved has ID 0.
        /// </summary>
        [Column(Name = "ID", DbType = "int not null", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID { get; set; }
        /// <summary>
        /// smalldatetime keeps only minutes and covers 1900 to 2079, so seconds on TSDate,
        /// StartTime, EndTime and VerifiedDate are rounded to the nearest minute when stored.
        /// </summary>
        [Column(Name = "TSDate", DbType = "smalldatetime null")]
        public DateTime? TSDate { get; set; }
        [Column(Name = "StartTime", DbType = "smalldatetime null", UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime? StartTime { get; set; }
        [Column(Name = "EndTime", DbType = "smalldatetime null", UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime? EndTime { get; set; }
        [Column(Name = "Lunch", DbType = "smallint NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public short Lunch { get; set; }

        /// <summary>
        /// Verified and VerifiedDate use the default UpdateCheck, so their stored values are
        /// compared on every update of the row, not only when they change.
        /// </summary>
        [Column(Name = "Verified", DbType = "bit not NULL")]
        public bool Verified { get; set; }

        [Column(Name = "VerifiedDate", DbType = "smalldatetime null")]
        public DateTime? VerifiedDate { get; set; }

        [Column(Name = "VerifiedBy", DbType = "nvarchar(30) NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string VerifiedBy { get; set; }


        [Column(Name = "Branch", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public string Branch { get; set; }
        [Column(Name = "Employee", DbType = "nvarchar(30) NULL")]
        public string Employee { get; set; }
        [Column(Name = "TSCat", DbType = "nvarchar(30) NULL")]
        public string TSCat { get; set; }
        [Column(Name = "TSCatID", DbType = "int NULL", UpdateCheck = UpdateCheck.WhenChanged)]
        public int? TSCatID { get; set; }
        [Column(Name = "EmpID", DbType = "int null", UpdateCheck = UpdateCheck.WhenChanged)]
        public int? EmpID { get; set; }
        /// <summary>
        /// PayRate and TotAmt are money columns held as nullable decimal, so a row can be saved
        /// with no amount.
        /// </summary>
        [Column(Name = "PayRate", DbType = "money null", UpdateCheck = UpdateCheck.WhenChanged)]
        public decimal? PayRate { get; set; }
        [Column(Name = "TotAmt", DbType = "money null", UpdateCheck = UpdateCheck.WhenChanged)]
        public decimal? TotAmt { get; set; }
        [Column(Name = "isExtracted", DbType = "bit not null")]
        public bool? isExtracted { get; set; }
        [Column(Name = "CurrentScanFlag", DbType = "bit not NULL")]
        public bool CurrentScanFlag { get; set; }
        [Column(Name = "Notes", DbType = "nvarchar(max)")]
        public string Notes { get; set; }
        //geo locations
        [Column(Name = "InGeoAddress", DbType = "nvarchar(max)")]
        public string  InGeoAddress { set; get; }
        [Column(Name = "OutGeoAddress", DbType = "nvarchar(max)")]
        public string OutGeoAddress { set; get; }
        /// <summary>
        /// The four coordinates start at 0 in a new object and are written as 0 unless set, so 0
        /// stands for a position that was never assigned.
        /// </summary>
        [Column(Name = "InLatitude", DbType = "float not null default(0)")]
        public float InLatitude
        {
            get;
            set;
        }
        [Column(Name = "InLongitude", DbType = "float not null default(0)")]
        public float InLongitude
        {
            get;
            set;
        }
        [Column(Name = "OutLatitude", DbType = "float not null default(0)")]
        public float OutLatitude
        {
            get;
            set;
        }
        [Column(Name = "OutLongitude", DbType = "float not null default(0)")]
        public float OutLongitude
        {
            get;
            set;
        }
        // ExtraFields for time recording application
        [Column(Name = "InImageLocation", DbType = "nvarchar(max) null default('')")]
        public string InImageLocation
        {
            get;
            set;
        }
        /// <summary>
        /// New objects hold null for both image locations. LINQ to SQL writes every mapped member
        /// on insert, so null is stored and the empty-string column default is not applied.
        /// </summary>
        [Column(Name = "OutImageLocation", DbType = "nvarchar(max) null default('')")]
        public string OutImageLocation
        {
            get;
            set;
        }
        // Timesheet: Insert reference type to timesheet
        [Column(Name = "ReferenceType", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.WhenChanged)]
        public string ReferenceType { get; set; }

    }
    [Table(Name = "TimeSheetCat")]
    public class TimeSheetCat : DataManager
    {
        [Column(Name = "ID", DbType = "int NOT NULL", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID { get; set; }
        [Column(Name = "TSCat", DbType = "nvarchar(30) NULL")]
        public string TSCat { get; set; }
        [Column(Name = "DefaultCategory", DbType = "varchar(max) NOT NULL")]
        public string DefaultCategory { get; set; }


        /// <summary>
        /// Save relies on the generated ID, where 0 means the row was never inserted. Such a row is
        /// queued for insert, and SubmitChanges fills in its ID. Any other ID leads straight to a
        /// submit, which writes this object's edits only if that context is tracking it.
        /// </summary>
        public void Save()
        {
            var dataContext = this.ClientContext;
            if (this.ID == 0)
                dataContext.TimeSheetCategory.InsertOnSubmit(this);
            dataContext.SubmitChanges();
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            var dataContext = this.ClientContext;
            // DeleteOnSubmit only queues the delete and needs the instance attached to this
            // context. The row is removed when SubmitChanges runs.
            dataContext.TimeSheetCategory.DeleteOnSubmit(this);
            dataContext.SubmitChanges();
        }
    }

    /// <summary>
    /// Pay-rate row keyed by a generated ID, with employee and category stored as names.
    /// DateModified is not null and must hold a date that smalldatetime accepts, or the insert
    /// fails.
    /// </summary>
    [Table(Name = "TimeSheetEmpPayRate")]
    public class TimeSheetEmpPayRate
    {

        [Column(Name = "ID", DbType = "int not null", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID { get; set; }
        [Column(Name = "EmployeeName", DbType = "varchar(100) null", UpdateCheck = UpdateCheck.WhenChanged)]
        public string EmployeeName { get; set; }
        [Column(Name = "TimeSheetCat", DbType = "varchar(50) null", UpdateCheck = UpdateCheck.WhenChanged)]
        public string TimeSheetCat { get; set; }
        [Column(Name = "PayRate", DbType = "money not null", UpdateCheck = UpdateCheck.WhenChanged)]
        public decimal PayRate { get; set; }
        [Column(Name = "DateModified", DbType = "smalldatetime not null", UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime DateModified { get; set; }
        [Column(Name = "Defaulthours", DbType = "bit not null default(0)", UpdateCheck = UpdateCheck.WhenChanged)]
        public Boolean Defaulthours { get; set; }
        [Column(Name = "MemberOfCatName", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.WhenChanged)]
        public string MemberOfCatName { get; set; }
    }


    /// <summary>
    /// Has no mapping attributes, so no data context loads or saves it directly.
    /// </summary>
    public class TimeSheetSummary
    {

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string  Branch { get; set; }
        public string EmployeeName { get; set; }

        public double? TotalTimeWorked{ get; set; }

        public string InImageName { get; set; }
        public string OutImageName { get; set; }

        public string InGeoAddress { get; set; }
        public string OutGeoAddress { get; set; }

        public bool? IsMultiRecords{ get; set; }    //to know whether the current employee has active scanin and scanout

        public string CurrentStatus { get; set; }
    }

    /// <summary>
    /// Internal per-employee row whose start and end flags are strings. It is visible only inside
    /// this assembly.
    /// </summary>
    internal class TimeSheetSummaryCounter
    {
        public string BranchName { get; set; }
        public string EmployeeName { get; set; }
        public string StartFlag { get; set; }
        public string EndFlag { get; set; }

    }
}
