/*
 * Starts a plan-template import by attaching PlanTemplateImportHelper's Import handler to a new
 * ImportManager and raising the event at once. The method returns only after the handler finishes.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Tool.Import
{
   public class ImportPool
    {
        #region Import Functions

        public static void PlanTemplateImport(string loginCode, string filePath, List<ColumnMapping> columnMappingList, string excutedUserID, DateTime endDate)
        {
            IImportHelper importHelper = new ValsaVex.PlanTemplateImport.PlanTemplateImportHelper();
            ImportManager importManager = new ImportManager(loginCode, filePath, columnMappingList, excutedUserID, endDate);
            importManager.Imported += importHelper.Import;          
            importManager.Import();

        }
        #endregion
    }
}
