/*
 * Maps tblXeroTokens rows. Each row holds OAuth consumer, access token and session data with their
 * expiry times, keyed by an identity ID and tagged by UserId. DbTokenStore copies these fields
 * into a library Token when a group's tokens are looked up. Save inserts a new row when ID is 0
 * and otherwise submits tracked changes; Delete removes the row through the shared ClientContext.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.External.XeroNew.Data
{
    [Table(Name = "tblXeroTokens")]
    public class XeroTokens : DataManager
    {
        [Column(Name = "ID", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int ID { get; set; }
        [Column(Name = "UserId", DbType = "varchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string UserId { get; set; }
        [Column(Name = "OrganisationId", DbType = "varchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string OrganisationId { get; set; }
        [Column(Name = "Organisation", DbType = "varchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string Organisation { get; set; }
        [Column(Name = "ConsumerKey", DbType = "text", UpdateCheck = UpdateCheck.Never)]
        public string ConsumerKey { get; set; }
        [Column(Name = "ConsumerSecret", DbType = "text", UpdateCheck = UpdateCheck.Never)]
        public string ConsumerSecret { get; set; }
        [Column(Name = "TokenKey", DbType = "text", UpdateCheck = UpdateCheck.Never)]
        public string TokenKey { get; set; }
        [Column(Name = "TokenSecret", DbType = "text", UpdateCheck = UpdateCheck.Never)]
        public string TokenSecret { get; set; }
        [Column(Name = "Session", DbType = "text", UpdateCheck = UpdateCheck.Never)]
        public string Session { get; set; }
        [Column(Name = "ExpiresAt", DbType = "datetime NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? ExpiresAt { get; set; }
        [Column(Name = "SessionExpiresAt", DbType = "datetime NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? SessionExpiresAt { get; set; }

        /// <summary>
        /// True when the second ':'-separated part of UserId is exactly "T", matching the ":T"
        /// suffix XeroApiHelper adds for timesheet connections. For example, "Payroll:T" gives
        /// true, while "Payroll" and "Payroll:t" give false. UserId must not be null.
        /// </summary>
        public bool IsTimesheetConnection
        {
            get
            {
                bool isTimeSheet = false;
                var splitValues = UserId.ToString().Split(':');
                if (splitValues != null && splitValues.Length > 1 && splitValues[1] != null && splitValues[1] == "T")
                {
                    isTimeSheet = true;
                }
                return isTimeSheet;
            }
        }
        public void Save()
        {
            var context = ClientContext;
            // An ID of 0 marks an unsaved row. A loaded row is updated from the context's change
            // tracking instead.
            if (ID == 0)
            {
                context.XeroTokens.InsertOnSubmit(this);
            }
            context.SubmitChanges();
        }

        public void Delete()
        {
            var context = ClientContext;
            context.XeroTokens.DeleteOnSubmit(this);
            context.SubmitChanges();
        }
    }
}
