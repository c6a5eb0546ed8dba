namespace ValsaVex.Tool.GlobalEnumeration
{
    /// <summary>
    /// Table ids of the ReportFields rows (ReportFields.TableID) that describe an importable table.
    /// </summary>
    public enum TableNames
    {
        AccTypeList = 1
    }
}
