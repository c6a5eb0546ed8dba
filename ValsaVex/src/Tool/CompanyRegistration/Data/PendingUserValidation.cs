/*
 * Maps one pending registration row for LINQ to SQL and serialises it as a data contract.
 * ValidationValue is the GUID key mailed to the user. IsActivated, DateValidated and ValidatedIP
 * are set when the account is activated. Every column uses UpdateCheck.Never, so updates carry no
 * optimistic concurrency check and the last write wins.
 */
using System;
using System.Runtime.Serialization;
using System.Data.Linq.Mapping;

namespace ValsaVex.Tool.CompanyRegistration.Data
{
    //	Responsible ENTITY: 	PendingUserValidation
    [Table]
    [DataContract()]
    public class PendingUserValidation : DataManager
    {
        // Primary Key 
        [DataMember()]
        [Column(Name = "ID", IsPrimaryKey = true, IsDbGenerated = true, DbType = "int NOT NULL IDENTITY", UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        // data members
        [DataMember()]
        [Column(Name = "CompanyName", DbType = "nvarchar(100)", UpdateCheck = UpdateCheck.Never)]
        public string CompanyName { get; set; }

        /// <summary>
        /// The registration service matches this case-insensitively, so stored case does not affect
        /// lookups.
        /// </summary>
        [DataMember()]
        [Column(Name = "LoginCode", DbType = "nvarchar(100)", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }

        [DataMember()]
        [Column(Name = "Password", DbType = "nvarchar(100)", UpdateCheck = UpdateCheck.Never)]
        public string Password { get; set; }

        [DataMember()]
        [Column(Name = "ValidationValue", DbType = "uniqueidentifier", UpdateCheck = UpdateCheck.Never)]
        public Guid ValidationValue { get; set; }

        [DataMember()]
        [Column(Name = "NoLicences", DbType = "int", UpdateCheck = UpdateCheck.Never)]
        public int NoLicences { get; set; }

        [DataMember()]
        [Column(Name = "IsActivated", DbType = "bit", UpdateCheck = UpdateCheck.Never)]
        public bool IsActivated { get; set; }

        [DataMember()]
        [Column(Name = "DateCreated", DbType = "smalldatetime", UpdateCheck = UpdateCheck.Never)]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Nullable so that a row can be stored before it has been validated.
        /// </summary>
        [DataMember()]
        [Column(Name = "DateValidated", DbType = "smalldatetime", UpdateCheck = UpdateCheck.Never)]
        public DateTime? DateValidated { get; set; }

        [DataMember()]
        [Column(Name = "ValidatedIP", DbType = "varchar(500)", UpdateCheck = UpdateCheck.Never)]
        public string ValidatedIP { get; set; }

        [DataMember()]
        [Column(Name = "RegType", DbType = "varchar(50)", UpdateCheck = UpdateCheck.Never)]
        public string RegType { get; set; }

        ///Save
        public void Save()
        {
            // An Id of zero or less means the row was never inserted, because the database assigns
            // Id on insert. SubmitChanges then writes this row together with every other tracked
            // change on the same Context.
            if (!(this.Id > 0))
            {
                this.Context.PendingUserValidation.InsertOnSubmit(this);
            }
            this.Context.SubmitChanges();
        }
    }
}
