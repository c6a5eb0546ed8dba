/*
 * Maps a row of tblEftposBranchMapping, which ties a branch code and till to a payment type and an
 * assigned host name. Save writes the row through the Context inherited from DataManager, and the
 * predicate class supplies a branch-code filter as an expression tree.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using ValsaVex.Db;

namespace ValsaVex.PaymentMaintenance.Data
{
    [Table(Name = "tblEftposBranchMapping")]
    [DataContract]
    public class EftposBranchMapping : DataManager
    {
        /// <summary>
        /// Every column uses UpdateCheck.Never, so LINQ to SQL leaves them out of optimistic
        /// concurrency checks on update.
        /// </summary>
        [Column(DbType = "int", IsPrimaryKey = true, UpdateCheck = UpdateCheck.Never, Name = "ID", IsDbGenerated = true)]
        [DataMember]
        public int Id { get; set; }

        [Column(DbType = "nvarchar(24)", UpdateCheck = UpdateCheck.Never, Name = "BranchCode")]
        [DataMember]
        public string BranchCode { get; set; }

        [Column(DbType = "smallint", UpdateCheck = UpdateCheck.Never, Name = "TillId")]
        [DataMember]
        public short TillId { get; set; }

        [Column(DbType = "int", UpdateCheck = UpdateCheck.Never, Name = "PaymentTypeId")]
        [DataMember]     
        public int PaymentTypeId { get; set; }

        [Column(DbType = "varchar(500)", UpdateCheck = UpdateCheck.Never, Name = "AssignedHostName")]
        [DataMember]    
        public string AssignedHostName { get; set; }
        
        public void Save()
        {
            // The database generates Id, so a value of zero or less marks a row never stored; any
            // other value queues no insert and only submits the changes Context already tracks.
            if (Id <= 0)
            {
                
                Context.tblEftposBranchMapping.InsertOnSubmit(this);
            }
            Context.SubmitChanges();
        }

    }

    public static class tblEftposBranchMappingPredicate 
    {
        internal static Expression<Func<EftposBranchMapping, bool>> IsBranchExists(string branchCode)
        {
            return i => i.BranchCode == branchCode;
        }
    }
}
