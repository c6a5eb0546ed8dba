/*
 * Carries one import run's inputs to the handlers that ImportManager raises. The constructor
 * stores each argument as given, without checks, and the mapping list is shared, not copied.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Tool.Import
{
   public class ImportEventArgs : EventArgs
    {
        #region Import Argument properties


        public string LoginCode { get; set; }
        public string FilePath { get; set; }
        public List<ColumnMapping> ColumnMappingList { get; set; }
        public string excutedUserID { get; set; }
        public DateTime EndDate { get; set; }
        #endregion

        public ImportEventArgs(string loginCode, string filePath, List<ColumnMapping> columnMappingList, string excutedUserID, DateTime endDate)
        {
            this.LoginCode = loginCode;
            this.FilePath = filePath;
            this.ColumnMappingList = columnMappingList;
            this.excutedUserID = excutedUserID;
            this.EndDate = endDate;
            
        }
    }
}
