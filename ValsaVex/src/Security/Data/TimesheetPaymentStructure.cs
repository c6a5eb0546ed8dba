/*
 * Maps a row of tblTimesheetPaymentStructure that describes a payment plan. The employee and
 * location counts are stored as nvarchar(max) text rather than numbers.
 */
namespace ValsaVex.Security.Data
{
    using System.Data.Linq.Mapping;

    [Table(Name = "tblTimesheetPaymentStructure")]
    public class TimesheetPaymentStructure
    {
        /// <summary>
        /// An identity column: its value is assigned on insert and read back after SubmitChanges.
        /// </summary>
        [Column(Name = "Id", DbType = "int not null identity(1,1)", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Name = "PlanDescription", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string PlanDescription { get; set; }
        
        [Column(Name = "NumberofEmployees", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string NumberofEmployees { get; set; }

        [Column(Name = "NumberOfLocation", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string NumberOfLocation { get; set; }
    }
}
