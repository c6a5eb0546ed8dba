/*
 * Maps the CustomerStatus table for LINQ to SQL and supplies a predicate that filters its rows by
 * customer. RepairDataManager uses that predicate to fetch one status per customer, and it keys
 * its save on customer plus sales rep.
 */
using System;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
namespace ValsaVex.Repairs.Data
{
    public class RepairCustomerStatusPredicate
    {
        public static Expression<Func<CustomerStatus, bool>> IdIs(int customerid)
        {

                // The predicate is returned as an expression tree rather than a delegate, so LINQ
                // to SQL can translate the comparison into the SQL WHERE clause.
                return (t) => t.CustomerID == customerid ;
        }
    }

    [Table(Name = "CustomerStatus")]
    public class CustomerStatus
    {
        /// <summary>
        /// The database assigns ID on insert, and LINQ to SQL reads it back after SubmitChanges.
        /// </summary>
        [Column(Name = "ID", DbType = "INT NOT NULL", IsPrimaryKey = true, IsDbGenerated = true , UpdateCheck = UpdateCheck.Never )]
        public int ID { get; set; }

        [Column(Name = "DateCreated", DbType = "smalldatetime NULL",  CanBeNull = true )]
        public DateTime? CreatedDate { get; set; }

        [Column(Name = "CustId", DbType = "INT NOT NULL")]
        public int CustomerID { get; set; }

        [Column(Name = "Detail", DbType = "nvarchar(30) NULL", CanBeNull = true)]
        public string Details { get; set; }

        [Column(Name = "SalesRep", DbType = "nvarchar(50) NULL", CanBeNull = true)]
        public string SalesrepName { get; set; }

        [Column(Name = "Type", DbType = "nvarchar(20) NULL", CanBeNull = true)]
        public string CustomerStatusType { get; set; }

    }
}
