/*
 * Holds one sub-category setting, tied by CategoryID and ConfigurationID strings, with a name and
 * creation and optional last-update times.
 */
using System;

namespace ValsaVex.Maintenance.Entity
{
    public class DocketPrinterSubCategoryConfiguration
    {
        public int ID{ get; set; }
        public string CategoryID { get; set; }
        public string ConfigurationID { get; set; }
        public string SubCategoryName { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? LastUpdated { get; set; }
    }
}
