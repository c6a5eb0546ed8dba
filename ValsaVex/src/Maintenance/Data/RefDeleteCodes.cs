/*
 * Maps the RefDeleteCodes table, rows of a named code and a type, and offers a filter expression
 * for picking the codes of one type in a LINQ to SQL query.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;
using System.Linq.Expressions;
using ValsaVex.Sales.Data;

namespace ValsaVex.Maintenance.Data
{
    [Table]
    public class RefDeleteCodes
    {
        private int code;
        private string type;
        private string deleteCodeName;

        /// <summary>
        /// No DbType is given, so LINQ to SQL infers the column type from int. The database
        /// generates the key on insert.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Code
        {
            get
            {
                return this.code;
            }
            set
            {

                this.code = value;

            }
        }

        [Column(DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string DeleteCodeName
        {
            get
            {
                return this.deleteCodeName;
            }
            set
            {
                this.deleteCodeName = value;
            }
        }
        
        [Column(DbType = "nvarchar(20) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        /// <summary>
        /// Returns an expression rather than a delegate so LINQ to SQL can turn it into a SQL WHERE
        /// clause. The captured type is sent as a query parameter each time the query runs.
        /// </summary>
        public static Expression<Func<RefDeleteCodes, bool>> TypeIs(string type)
        {
            return d => d.Type==type;
        }
    }
}
