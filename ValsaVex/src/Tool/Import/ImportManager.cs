/*
 * Holds the inputs of an import and hands them to subscribers through two events: Import raises
 * Imported, and Validate raises Validated. Each call builds a fresh ImportEventArgs from the
 * current property values, so handlers see any changes made after construction. Handlers run
 * synchronously on the caller's thread, and their exceptions propagate out of Import or Validate.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Tool.Import
{
   public class ImportManager
    {
        #region Events
       public event EventHandler<ImportEventArgs> Imported;       
       public event ValidatedEventHandler<ImportEventArgs> Validated;
        #endregion

        #region Import Arguments Properties
        public string LoginCode { get; set; }
        public string FilePath { get; set; }
        public List<ColumnMapping> ColumnMappingList { get; set; }
        public string ExcutedUserID { get; set; }
        public DateTime EndDate { get; set; }
        #endregion

        #region Public Methods
            #region Constructor

            public ImportManager(string loginCode, string filePath, List<ColumnMapping> columnMappingList, string excutedUserID, DateTime EndDate)
            {
                this.LoginCode = loginCode;
                this.FilePath = filePath;
                this.ColumnMappingList = columnMappingList;
                this.ExcutedUserID = excutedUserID;
                this.EndDate = EndDate;
            }

            #endregion

            public void Import()
            {
                ImportEventArgs importEventArgs = new ImportEventArgs(LoginCode, FilePath, ColumnMappingList, ExcutedUserID, EndDate);
                this.OnImport(importEventArgs);
            }
            protected virtual void OnImport(ImportEventArgs e)
            {
                // With no subscribers the call does nothing, so an import with no handler attached
                // does no work and reports nothing.
                if (Imported != null)
                {
                    Imported(this, e);
                }
            }
            public bool Validate()
            {
                ImportEventArgs importEventArgs = new ImportEventArgs(LoginCode, FilePath, ColumnMappingList, ExcutedUserID, EndDate);
                this.OnValidate(importEventArgs);
                // Returns true whatever the handlers do; a failed validation can surface only as
                // an exception from a handler or through state that handlers change.
                return true;

            }

            protected virtual void OnValidate(ImportEventArgs e)
            {
                if (Validated != null)
                {
                    Validated(this, e);
                }

            }
        #endregion
    }
}
