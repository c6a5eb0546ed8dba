/*
 * Maps the RefRepairStatus lookup table of repair statuses. Each status has optional SMS and email
 * message text, a display order and flags, and RepairDataManager.DefaultRepairStatus reads this
 * table to pick the starting status name.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Repairs.Data
{
    [Table(Name = "RefRepairStatus")]
    public class RefRepairStatus
    {
        /// <summary>
        /// Identity primary key, generated by the database on insert.
        /// </summary>
        [Column(Name = "id", DbType = "int not null", IsDbGenerated = true, IsPrimaryKey = true)]
        public int ID { get; set; }

        [Column(Name = "Status", DbType = "nvarchar(50) null", UpdateCheck = UpdateCheck.Never)]
        public string Status { get; set; }

        [Column(Name = "SendSMS", DbType = "bit null", UpdateCheck = UpdateCheck.Never)]
        public bool SendSMS { get; set; }

        [Column(Name = "SMSMesg", DbType = "nvarchar(4000) null", UpdateCheck = UpdateCheck.Never)]
        public string SMSMesg { get; set; }

        [Column(Name = "SendEmail", DbType = "bit null", UpdateCheck = UpdateCheck.Never)]
        public bool SendEmail { get; set; }

        [Column(Name = "EmailMesg", DbType = "nvarchar(4000) null", UpdateCheck = UpdateCheck.Never)]
        public string EmailMesg { get; set; }

        /// <summary>
        /// DefaultRepairStatus also treats a row with DisplayOrder 1 as the default, alongside any
        /// row whose DefaultStatus is true.
        /// </summary>
        [Column(Name = "DisplayOrder", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)] 
        public int DisplayOrder { get; set; }

        [Column(Name = "DefaultStatus", DbType = "bit null", UpdateCheck = UpdateCheck.Never)]
        public bool DefaultStatus { get; set; }

        [Column(Name = "IsRepairComplete", DbType = "bit not null", UpdateCheck = UpdateCheck.Never)]
        public bool? IsRepairComplete { get; set; }

        [Column(Name = "IsQuoteFirst", DbType = "bit not null", UpdateCheck = UpdateCheck.Never)]
        public bool? IsQuoteFirst { get; set; }

        
    }
}
