/*
 * Holds one docket printer category setting: its name, the configuration it belongs to by
 * ConfigurationID, creation and optional last-update times, and its list of sub-category settings.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Maintenance.Entity
{
    public class DocketPrinterCategoryConfiguration 
    {
        public int ID { get; set; }
        public string ConfigurationID { get; set; }
        public string CategoryName { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? LastUpdated { get; set; }

        public List<DocketPrinterSubCategoryConfiguration> DocketPrinterSubCategories { get; set; }
    }
}
