namespace ValsaVex.Tool.Import
{
    /// <summary>
    /// An import that ImportManager drives through its Imported and Validated events.
    /// </summary>
    public interface IImportHelper
    {
        void Import(object sender, ImportEventArgs e);

        bool Validate(object sender, ImportEventArgs e);
    }
}
