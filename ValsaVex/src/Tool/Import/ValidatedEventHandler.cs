namespace ValsaVex.Tool.Import
{
    /// <summary>
    /// Raised by ImportManager after an import file has been validated.
    /// </summary>
    public delegate void ValidatedEventHandler<TEventArgs>(object sender, TEventArgs e);
}
