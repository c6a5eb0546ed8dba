/*
 * Maps the RefDisclaimer table, which holds ordered lines of disclaimer text tagged with a type
 * and an optional branch. The static methods return expressions for LINQ to SQL queries: filters
 * by branch, by type or for rows with no branch, and a projection to the text. Callers combine
 * them in Where and Select.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
	/// <summary>
	/// The table is named RefDisclaimer, while the class name is plural.
	/// </summary>
	[Table(Name="RefDisclaimer")]

    public class RefDisclaimers
    {
        private int iD;
        private short orderNo;
        private string description;
        private string discType;
        private string branchName;

        /// <summary>
        /// Mapped to ID, which the database generates; the DbType is inferred.
        /// </summary>
        [Column(Name="ID", IsPrimaryKey=true, IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
        public int Id
        {
            get
            {
                return this.iD;
            }
            set
            {

                    this.iD = value;

            }
        }

        /// <summary>
        /// smallint NOT NULL; OrderNo holds each line's position, and this class does not sort by
        /// it itself.
        /// </summary>
        [Column(DbType="smallint NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public short OrderNo
        {
            get
            {
                return this.orderNo;
            }
            set
            {

                    this.orderNo = value;

            }
        }

        [Column(DbType="nvarchar(150) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {

                    this.description = value;

            }
        }

        [Column(DbType="nvarchar(50) NULL", UpdateCheck=UpdateCheck.Never)]
        public string DiscType
        {
            get
            {
                return this.discType;
            }
            set
            {
                this.discType = value;
            }
        }

        [Column(DbType="nvarchar(50) NULL", UpdateCheck=UpdateCheck.Never)]
        public string BranchName
        {
            get
            {
                return this.branchName;
            }
            set
            {

                    this.branchName = value;

            }
        }

        /// <summary>
        /// The argument is trimmed when this method is called, before any query runs, so a null
        /// branchName throws NullReferenceException here. Only the argument is trimmed, not the
        /// stored column.
        /// </summary>
        public static Expression<Func<RefDisclaimers, bool>> BranchNameIs(string branchName)
        {
            branchName = branchName.Trim();
            return d => d.BranchName.Equals(branchName);
        }

        /// <summary>
        /// A projection for Select that yields only each row's Description text.
        /// </summary>
        public static Expression<Func<RefDisclaimers, string>> GetLine()
        {
            return d => d.Description;
        }

        /// <summary>
        /// Matches rows with no branch: a null BranchName or one that is empty after trimming, such
        /// as "   ". It is translated to SQL, so it can be combined with the other filters.
        /// </summary>
        public static Expression<Func<RefDisclaimers, bool>> IsCompany()
        {
            return d => d.BranchName == null || d.BranchName.Trim()== "";
        }

        /// <summary>
        /// As in BranchNameIs, the argument is trimmed at call time, and a null type throws before
        /// a query is built.
        /// </summary>
        public static Expression<Func<RefDisclaimers, bool>> TypeIs(string type)
        {
            type = type.Trim();
            return d => d.DiscType.Equals(type);
        }
    }
}
