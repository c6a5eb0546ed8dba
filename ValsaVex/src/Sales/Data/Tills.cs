/*
 * Maps tblTills, the till lookup that SalePay reaches through TillId, with a database-generated
 * short id and a required name.
 */
namespace ValsaVex.Sales.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [Table(Name = "tblTills")]
    public class Tills
    {
        [Column(Name = "id", DbType = "smallint NOT NULL",
            IsPrimaryKey = true, IsDbGenerated = true,
            UpdateCheck = UpdateCheck.WhenChanged)]
        public short Id { get; set; }

        [Column(Name = "name", DbType = "nvarchar(50) NOT NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public string Name { get; set; }
    }
}
