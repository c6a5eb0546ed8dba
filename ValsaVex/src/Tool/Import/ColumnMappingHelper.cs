using System.Data;
using ValsaVex.Reports.Data;

namespace ValsaVex.Tool.Import
{
    /// <summary>
    /// One file column of a Vodafone import: its header text (FriendlyName), the entity property
    /// it fills (FieldName), its database type and length, and its position in the file once the
    /// header row has been read.
    /// </summary>
    public class ColumnMappingHelper : ReportFields
    {
        public DbType DbType { get; set; }

        public int ColunmnIndex { get; set; }
    }
}
