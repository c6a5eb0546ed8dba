/*
 * Maps rows of tblAccessLicenseType, each tying a login code to a license group name and a
 * description; AccessLicenseTypeDataManager filters these rows by LoginCode.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Licensetype.Data
{
    [Table(Name = "tblAccessLicenseType")]
    public class AccessLicenseType
    {
        /// <summary>
        /// The database generates this primary key, so its value is read back after an insert
        /// rather than supplied.
        /// </summary>
        [Column(Name = "id", DbType = "int not null", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int ID { get; set; }
        [Column(Name = "LoginCode", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }
        [Column(Name = "LicenseGroupName", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string LicenseGroupName { get; set; }
        [Column(Name = "LicenseDescription", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string LicenseDescription { get; set; }
    }
}
