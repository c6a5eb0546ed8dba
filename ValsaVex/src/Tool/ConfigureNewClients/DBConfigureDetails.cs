/*
 * Carries one new client's setup settings from configuration to the e-mail builders.
 * SuccessEmailTemplate and ExceptionEmailTemplate read its server, database and percentage fields
 * from the same instance. They write the rendered HTML back into emailText, or a failure message
 * into errMsg. The constructor takes only the login code and sets almost every other string to an
 * empty string, so readers can format fields without null checks unless a caller later assigns
 * null.
 */
using System.Collections.Generic;
using ValsaVex.Tool.CompanyRegistration.Entity;

namespace ValsaVex.Tool.ConfigureNewClients
{
    public class DBConfigureDetails
    {
        public string CompanyName{get;set;}
        public string LoginCode{get;set;}
        public string DBServerIP{get;set;}
        public string DBServerInstanceName{get;set;}
        public string DBDataSource{get;set;}
        public string ServerTempFolder{get;set;}
        public string ServerTempFullPath{get;set;}
        public string ServerDBFolder{get;set;}
        public string WebServer{get;set;}
        public string ReportingServer{get;set;}
        public string ReportingClientDir{get;set;}
        public string IndustryCode{get;set;}
        public string DBName{get;set;}
        public string NetworkDirectory{get;set;}
        /// <summary>
        /// Holds the failure text shown by the exception e-mail; ExceptionEmailTemplate replaces it
        /// with its own message if rendering itself fails.
        /// </summary>
        public string errMsg{get;set;}
        public string LoginPassword{get;set;}
        /// <summary>
        /// Handed unchanged to the success e-mail model; the constructor makes it an empty
        /// dictionary, so it starts non-null.
        /// </summary>
        public Dictionary<string, string> UserCredentials { get; set; }
        public string TempAddUpgPct{get;set;}
        public string TempAddNewPct{get;set;}
        public string AddInternetPct{get;set;}
        public string TempAddFixedPct{get;set;}
        public string DataSourceConfig{get;set;}
        public string XMLElementConfig{get;set;}
        public string BlankDB_SourceLocation{get;set;}
        /// <summary>
        /// Output slot where the template builders store the rendered HTML body.
        /// </summary>
        public string emailText{get;set;}
        /// <summary>
        /// DBServerFileIP, IsTimesheetOnly and RegType are not set by the constructor, so they
        /// start as null, false and the enum's default value; a RegType that is neither Timesheet
        /// nor POS gets the web app label in the success e-mail.
        /// </summary>
        public string DBServerFileIP{get;set;}
        public bool IsTimesheetOnly{get;set;}
        public RegistrationType RegType { get; set; }
        public string ApiBaseUri { get; set; }
        public string ContactName { get; set; }
        public string ContactNo { get; set; }
        public string Country { get; set; }
        public string Address { get; set; }
        public string EmailId { get; set; }

        /// <summary>
        /// login is stored as given, without trimming; every other string property except
        /// DBServerFileIP is set to an empty string.
        /// </summary>
        public DBConfigureDetails(string login)
        {
            LoginCode = login;

            UserCredentials = new Dictionary<string, string>();

            ContactName = "";
            ContactNo = "";
            Country = "";
            Address = "";
            EmailId = "";
            CompanyName="";
            DBServerIP="";
            DBServerInstanceName="";
            DBDataSource="";
            ServerTempFolder="";
            ServerTempFullPath="";
            ServerDBFolder="";
            WebServer="";
            ReportingServer="";
            ReportingClientDir="";
            IndustryCode="";
            DBName="";
            NetworkDirectory="";
            errMsg="";
            LoginPassword="";
            TempAddUpgPct="";
            TempAddNewPct="";
            AddInternetPct="";
            TempAddFixedPct="";
            DataSourceConfig="";
            XMLElementConfig="";
            BlankDB_SourceLocation="";
            emailText="";
            ApiBaseUri = "";
        }

    }
}
