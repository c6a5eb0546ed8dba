/*
 * Maps the SaleStatus lookup table through LINQ to SQL: an id, a description and an integer
 * Deleted flag. Each setter assigns only when the value differs and raises no change notification.
 */
namespace ValsaVex.Sales.Data
{
    using System.Data.Linq.Mapping;
    using ValsaVex.Db;
    using Db;


    [Table]
    public class SaleStatus
    {
        int id;
        [Column(Name = "ID")]
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                }
            }
        }

        string statusDescrip;

        [Column()]
        public string StatusDescrip
        {
            get
            {
                return this.statusDescrip;
            }
            set
            {
                if (this.statusDescrip != value)
                {
                    this.statusDescrip = value;
                }
            }
        }

        /// <summary>
        /// An integer column, not a bool, so any nonzero value is stored as it is.
        /// </summary>
        int deleted;
        [Column()]
        public int Deleted
        {
            get
            {
                return this.deleted;
            }
            set
            {
                if (this.deleted != value)
                {
                    this.deleted = value;
                }
            }
        }
    }
}
