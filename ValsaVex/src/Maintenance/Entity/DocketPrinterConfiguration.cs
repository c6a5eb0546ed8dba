/*
 * Holds one docket printer's settings: its name and identification, the branch by code and name, a
 * cash drawer flag, and creation and optional last-update times.
 */
using System;

namespace ValsaVex.Maintenance.Entity
{
    public class DocketPrinterConfiguration
    {
        public int ID { get; set; }
        public string PrinterName { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string PrinterIdentification { get; set; }
        public bool IsCashDrawerOpen { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? LastUpdated { get; set; }
    }
}
