/*
 * Defines the LINQ to SQL entity for tblXeroAccountMapping. Each row pairs a ValsaVex account with
 * a Xero account name and code, and adds asset and cost account name/code pairs, a group name, a
 * payment-group flag and an optional branch. XeroAccountMappingsPredicate filters these rows by
 * branch, account, group and payment-group flag.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.External.Xero.Data
{
    /// <summary>
    /// Maps a ValsaVex account to Xero account names and codes for one group and branch. Columns
    /// without a Name map to a column named after the property.
    /// </summary>
    [Table(Name = "tblXeroAccountMapping")]
    public class XeroAccountMappings
    {
        /// <summary>
        /// The database assigns this identity key on insert. Because this column and every other
        /// one use UpdateCheck.Never, all of them are left out of LINQ to SQL's optimistic
        /// concurrency check, so updates do not compare original values.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Code { get; set; }
        [Column(DbType = "nvarchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ValsaVexAccount { get; set; }
        [Column(DbType = "nvarchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string XeroAccountName { get; set; }
        [Column(DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string XeroAccountCode { get; set; }
        [Column(Name = "groupName", DbType = "nvarchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string GroupName { get; set; }
        [Column(Name = "assetAccountName", DbType = "nvarchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string AssetAccountName { get; set; }
        [Column(Name = "assetAccountCode", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string AssetAccountCode { get; set; }
        [Column(Name = "costAccountName", DbType = "nvarchar(250) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string CostAccountName { get; set; }
        [Column(Name = "costAccountCode", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string CostAccountCode { get; set; }
        [Column(Name = "isPaymentGroup", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool IsPaymentGroup { get; set; }
        /// <summary>
        /// This is the only nullable column; every other string column is NOT NULL.
        /// </summary>
        [Column(Name = "branchName", DbType = "nvarchar(250) NULL", UpdateCheck = UpdateCheck.Never)]
        public string BranchName { get; set; }
    }
}
