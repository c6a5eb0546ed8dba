/*
 * Model handed to the client-creation failure template. ExceptionEmailTemplate.GetEmail copies the
 * error text and setup settings from DBConfigureDetails into it, turning nulls into empty strings,
 * and renders the Razor template with it. It holds only strings, so on that path the template
 * receives no null values.
 */
namespace ValsaVex.Tool.ConfigureNewClients.Data
{
    public class InternalClientCreationEmailInfo_Exception
    {
        public string ErrorMsg { get; set; }
        public string LoginCode{ get; set; }
        public string CompanyPassword { get; set; }
        public string DBDatasource { get; set; }
        public string ServerTempFolder { get; set; }
        public string ServerTempFullPath { get; set; }
        public string ServerDBFolder { get; set; }
        public string WebServer { get; set; }
        public string ReportingServer { get; set; }
        public string ReportingClientDir { get; set; }
        public string IndustryCode { get; set; }
        public string DBName { get; set; }
        public string NetworkDirectory { get; set; }
        public string TempAddUpgPct { get; set; }
        public string TempAddNewPct { get; set; }
        public string AddInternetPct { get; set; }
        public string TempAddFixedPct { get; set; }
        public string DataSourceConfig { get; set; }
        public string XMLElementConfig { get; set; }
        public string BlankDBLocation { get; set; }
    }
}
