/*
 * Model for the client-creation success template. SuccessEmailTemplate.GetEmail fills it from
 * DBConfigureDetails and adds a ClientType label chosen from the registration type. It also
 * renames a few fields, for example WebServer becomes AppServer and DBDataSource becomes DBServer.
 * Most strings are null-coalesced to empty, but XMLElement and UserCredentials are passed through
 * unchanged.
 */
using System.Collections.Generic;

namespace ValsaVex.Tool.ConfigureNewClients.Data
{
    public class InternalClientCreationEmailInfo_Success
    {
        public string ClientType { get; set; }
        public string LoginCode { get; set; }
        public string LoginPassword { get; set; }
        public string CompanyName { get; set; }
        public string IndustryCode { get; set; }
        public string ContactName { get; set; }
        public string ContactNo { get; set; }
        public string Country { get; set; }
        public string Address { get; set; }
        public string EmailId { get; set; }
        public string AppServer { get; set; }
        public string DBServer { get; set; }
        public string ReportServer { get; set; }
        public string NetworkPath { get; set; }
        public string TempAddUpgPct { get; set; }
        public string TempAddNewPct { get; set; }
        public string TempAddInternetPct { get; set; }
        public string TempAddFixedPct { get; set; }
        public string DBSource { get; set; }
        public string XMLElement { get; set; }
        public Dictionary<string,string> UserCredentials { get; set; }
    }
}
