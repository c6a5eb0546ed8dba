/*
 * Extends ReportFields with the per-column import details: its position in the file header, a
 * value slot, the .NET type checked by conversion and a required flag, defaulting to not required,
 * not a key and index 0.
 */
using System;
using ValsaVex.Tool;
using ValsaVex.Reports.Data;

namespace ValsaVex.Tool.Import
{
    public class ColumnMapping : ReportFields
    {

        public int ColumnIndex { set; get; }     

        public string ColumnOnImportFileValue { set; get; }

        public Type ColumnType { set; get; }

        public bool ColumnRequired { set; get; }

        public ColumnMapping()
        {
            ColumnRequired = false;
            IsPrimaryKey = false;
            ColumnIndex = 0;
        }

    }
}
