/*
 * Maps rows of tblAccessLicenseMenuAvailability for LINQ to SQL queries; each row links a license
 * group name to one menu item name.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Licensetype.Data
{
    [Table(Name = "tblAccessLicenseMenuAvailability")]
    public class AccessLicenseMenu
    {
        /// <summary>
        /// Every column here has UpdateCheck.Never, so none of them is compared for conflict
        /// detection when rows are updated.
        /// </summary>
        [Column(Name = "id", DbType = "int not null", IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int ID { get; set; }
        [Column(Name = "LicenseGroupName", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string LicenseGroupName { get; set; }
        [Column(Name = "LicenseMenuItem", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string LicenseMenuItem { get; set; }
        [Column(Name = "LicenseSubMenuParentItemID", DbType = "INT NOT NULL DEFAULT(0)", UpdateCheck = UpdateCheck.Never)]
        public int LicenseSubMenuParentItemID { get; set; }
    }
}
