/*
 * Maps a row of tblPasswordResetRequest for LINQ to SQL and supplies predicates that find rows by
 * validation key. A request is created pending with a new key and is later marked not pending with
 * an action time, while its expired flag comes from the database rather than from the object.
 */
using System;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;
using ValsaVex.Db;
using System.Data.SqlClient;
using System.Data;
using ValsaVex.Tool.UserAccountManagement.Data;
using System.Linq.Expressions;

namespace ValsaVex.Tool.UserAccountManagement.Data
{
    [Table(Name="tblPasswordResetRequest")]
    [DataContract]
    public class PasswordResetRequest : DataManager
    {
        [DataMember]
        [Column(Name = "ID", DbType = "int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }
        
        [DataMember]
        [Column(Name = "LoginCode", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }
        
        [DataMember]
        [Column(Name = "UId", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string UId { get; set; }

        [DataMember]
        [Column(Name = "Email", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string Email { get; set; }

        [DataMember]
        [Column(Name = "ValidationKey", DbType = "uniqueidentifier NOT NULL DEFAULT (newid())", UpdateCheck = UpdateCheck.Never)]
        public Guid ValidationKey { get; set; }

        [DataMember]
        [Column(Name = "RequestDt", DbType = "smalldatetime NULL DEFAULT (getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime RequestDt { get; set; }

        [DataMember]
        [Column(Name = "UserActionDt", DbType = "smalldatetime", UpdateCheck = UpdateCheck.Never)]
        public DateTime? UserActionDt { get; set; }


        [DataMember]
        [Column(Name = "IsPending", DbType = "bit", UpdateCheck = UpdateCheck.Never)]
        public bool IsPending { get; set; }

        /// <summary>
        /// IsDbGenerated keeps this column out of inserts and reads the stored value back, so a new
        /// row starts at the default 0 whatever the object held.
        /// </summary>
        [DataMember]
        [Column(Name = "HasExpired", DbType = "bit NOT NULL DEFAULT (0)", IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public bool HasExpired { get; set; }


        /// <summary>
        /// An Id of zero or less means the row was never inserted, so it is queued for insert
        /// first; a row that was already loaded only needs SubmitChanges to write its changed
        /// columns.
        /// </summary>
        public void Save()
        {
            // Insert / Update code
            if (this.Id <= 0)
            {
                Context.PasswordResetRequests.InsertOnSubmit(this);
            }
            Context.SubmitChanges();
        }

    }

    public class PasswordResetRequestsPredicate
    {
        public static Expression<Func<PasswordResetRequest, bool>> isRequestTokenValid(string tokenvalue)
        {
            // Compares the text form of the key with the token case-insensitively, so a GUID
            // written in upper or lower case matches either way.
            return (l => l.ValidationKey.ToString().ToLower() == tokenvalue.ToLower());
        }
        public static Expression<Func<PasswordResetRequest, bool>> isRquestExpired(string tokenvalue)
        {
            // Matches only rows already flagged as expired, and compares the key text exactly,
            // without folding case.
            return (k => k.HasExpired == true && k.ValidationKey.ToString() == tokenvalue.ToString());
        }
    }

}
