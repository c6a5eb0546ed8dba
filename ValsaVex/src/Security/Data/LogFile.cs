/*
 * Defines one audit log row for LINQ to SQL, where each property wraps a private field and maps to
 * the column of the same name in the LogFile table. The database assigns the ID, and every other
 * column is marked UpdateCheck.Never, so an update or delete matches the row by its key alone.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.Security.Data
{ 
    [Table]
    public class LogFile
    {
        private int id;
        private DateTime entryDate;
        private string user;
        private string action;
        private string screen;
        private string details;
        private string branch;
        private string reason;

        /// <summary>
        /// ID is IsDbGenerated, so LINQ to SQL leaves it out of the INSERT and copies the value the
        /// database assigns back into Id after SubmitChanges; a new entry holds 0 until then.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, IsPrimaryKey = true, IsDbGenerated=true, Name="ID")]
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {

                this.id = value;
            }
        }
        /// <summary>
        /// EntryDate has no default in this class, so an entry inserted without setting it carries
        /// DateTime.MinValue.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public DateTime EntryDate
        {
            get
            {
                return this.entryDate;
            }
            set
            {
                this.entryDate = value;
            }
        }
        /// <summary>
        /// The string columns give no DbType, so their lengths and nullability come from the table
        /// itself, not from this mapping.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string User
        {
            get
            {
                return this.user;
            }
            set
            {
                this.user = value;
            }
        }
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Action
        {
            get
            {
                return this.action;
            }
            set
            {
                this.action = value;
            }
        }
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Screen
        {
            get
            {
                return this.screen;
            }
            set
            {
                this.screen = value;
            }
        }
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Details 
        {
            get
            {
                return this.details;
            }
            set
            {
                this.details = value;
            }
        }
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Branch
        {
            get
            {
                return this.branch;
            }
            set
            {
                this.branch = value;
            }
        }
        [Column(UpdateCheck = UpdateCheck.Never)]
        public string Reason
        {
            get
            {
                return this.reason;
            }
            set
            {
                this.reason = value;
            }
        }
    }
}
