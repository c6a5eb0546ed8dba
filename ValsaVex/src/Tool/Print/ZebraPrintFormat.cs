namespace ValsaVex.Tool.Print
{
    /// <summary>
    /// Label layouts that ZebraPrinter can generate.
    /// </summary>
    public enum ZebraPrintFormat
    {
        Size70x23mm,
        Size45x15mm,
        CricketBat
    }
}
