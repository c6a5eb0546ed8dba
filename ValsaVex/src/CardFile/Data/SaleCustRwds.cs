/*
 * Maps the SaleCustRwd table, where each row is one reward value for a customer (CustId matching
 * Customers.Code) and a product group; Save queues an insert for a new row and then submits the
 * pending changes of the context.
 */
using System;
using System.Data.Linq.Mapping;
using ValsaVex.Db;

namespace ValsaVex.CardFile.Data
{
    [Table(Name = "SaleCustRwd")]
    public class SaleCustRwds : DataManager
    {
        [Column(Name = "ID", DbType = "int NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public Int32 Id { get; set; }

        [Column(Name = "CustID", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public Int32 CustId { get; set; }

        [Column(Name = "CustRwdID", DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public String CustRwdId { get; set; }

        [Column(Name = "Prod_Group", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public String ProdGroup { get; set; }

        [Column(DbType = "decimal(18,2) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public Decimal RwdValue { get; set; }

        /// <summary>
        /// Three-character type code; CustomersSelector reads "qty" and "pts" case-insensitively
        /// and ignores any other value.
        /// </summary>
        [Column(DbType = "char(3) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public String RwdType { get; set; }

        public void Save()
        {
            var context = this.ClientContext;
            // A row whose database-generated Id is above zero is not inserted again, so
            // SubmitChanges then writes only changes the context already tracks.
            if (this.Id <= 0)
            {
                context.SaleCustRwds.InsertOnSubmit(this);
            }

            context.SubmitChanges();
        }
    }
}
