/*
 * Renders the two internal notification e-mails sent after a client setup attempt.
 * ExceptionEmailTemplate and SuccessEmailTemplate each copy fields from a DBConfigureDetails into
 * their own model type. Each then renders a Razor template from the EmailTemplates folder and
 * writes the HTML back into that same instance's emailText. Neither method throws: a rendering
 * failure leaves emailText as it was, writes errMsg and still returns the instance. Callers
 * therefore need to look at errMsg as well as emailText.
 */
using System;
using System.IO;
using ValsaVex.Tool.ConfigureNewClients.Data;
using RazorEngine.Templating;
using ValsaVex.Tool.CompanyRegistration.Entity;

namespace ValsaVex.Tool.ConfigureNewClients
{
    public class ExceptionEmailTemplate
    {
        private static readonly string TemplateFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates");
        private static readonly string emailTemplatePath_ClientSetup_Failed = Path.Combine(TemplateFolderPath, "InternalClientCreationEmailException.cshtml");

        /// <summary>
        /// Mutates and returns the instance it was given, so the return value and the argument are
        /// the same object.
        /// </summary>
        public static DBConfigureDetails GetEmail(DBConfigureDetails oConfig)
        {
            try
            {
                // Every value is null-coalesced, so the template receives empty strings instead of
                // nulls.
                InternalClientCreationEmailInfo_Exception exModel = new InternalClientCreationEmailInfo_Exception()
                {
                    ErrorMsg = oConfig.errMsg??"",
                    LoginCode = oConfig.LoginCode??"",
                    CompanyPassword = oConfig.LoginPassword??"",
                    DBDatasource = oConfig.DBDataSource??"",
                    ServerTempFolder = oConfig.ServerTempFolder??"",
                    ServerTempFullPath = oConfig.ServerTempFullPath??"",
                    ServerDBFolder = oConfig.ServerDBFolder??"",
                    WebServer = oConfig.WebServer??"",
                    ReportingServer = oConfig.ReportingServer??"",
                    ReportingClientDir = oConfig.ReportingClientDir??"",
                    IndustryCode = oConfig.IndustryCode??"",
                    DBName = oConfig.DBName??"",
                    NetworkDirectory = oConfig.NetworkDirectory??"",
                    TempAddUpgPct = oConfig.TempAddUpgPct??"",
                    TempAddNewPct = oConfig.TempAddNewPct??"",
                    AddInternetPct = oConfig.AddInternetPct??"",
                    TempAddFixedPct = oConfig.TempAddFixedPct??"",
                    DataSourceConfig = oConfig.DataSourceConfig??"",
                    XMLElementConfig = (oConfig.XMLElementConfig??"").Replace("<", "&lt, ").Replace(">", "&gt, "),
                    BlankDBLocation = oConfig.BlankDB_SourceLocation??""
                };

                TemplateService service = new TemplateService();

                // The template is read from disk on each call; a missing file throws here and ends
                // up in errMsg.
                oConfig.emailText = service.Parse(File.ReadAllText(emailTemplatePath_ClientSetup_Failed), exModel, null, null);

            }
            catch (Exception ex)
            {
                // Replaces the setup error text that this e-mail was rendering, so that text is no
                // longer on the object afterwards.
                oConfig.errMsg = String.Format("Error Occured While Generating Exception Email Details: {0}", ex.Message);
            }

            return oConfig;
        }
    }

    public class SuccessEmailTemplate
    {
        private static readonly string TemplateFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmailTemplates");
        private static readonly string emailTemplatePath_ClientSetup_Success = Path.Combine(TemplateFolderPath, "InternalClientCreationEmailSuccess.cshtml");

        /// <summary>
        /// Same contract as ExceptionEmailTemplate.GetEmail: emailText on success, errMsg on
        /// failure, and the same instance returned.
        /// </summary>
        public static DBConfigureDetails GetEmail(DBConfigureDetails oConfig)
        {
            try
            {
                string clientType = "";

                // Any RegType other than Timesheet or POS, including one never assigned, gets the
                // web app label.
                if (oConfig.RegType== RegistrationType.Timesheet)
                {
                    clientType = "ValsaVex TimeSheet";
                }
                else if(oConfig.RegType== RegistrationType.POS)
                {
                    clientType = "ValsaVex App";
                }
                else
                {
                    clientType = "ValsaVex Web App";
                }

                // XMLElement and UserCredentials are not coalesced, so a null set by the caller
                // reaches the template; the DBConfigureDetails constructor gives both non-null
                // starting values.
                InternalClientCreationEmailInfo_Success exModel = new InternalClientCreationEmailInfo_Success()
                {
                    ClientType= clientType,
                    LoginCode = oConfig.LoginCode??"",
                    LoginPassword = oConfig.LoginPassword??"",
                    CompanyName = oConfig.CompanyName??"",
                    IndustryCode = oConfig.IndustryCode??"",
                    ContactName = oConfig.ContactName??"",
                    ContactNo = oConfig.ContactNo??"",
                    Country = oConfig.Country??"",
                    Address = oConfig.Address??"",
                    EmailId = oConfig.EmailId??"",
                    AppServer = oConfig.WebServer??"",
                    DBServer = oConfig.DBDataSource??"",
                    ReportServer = oConfig.ReportingServer??"",
                    NetworkPath = oConfig.NetworkDirectory??"",
                    TempAddUpgPct = oConfig.TempAddUpgPct??"",
                    TempAddNewPct = oConfig.TempAddNewPct??"",
                    TempAddInternetPct = oConfig.AddInternetPct??"",
                    TempAddFixedPct = oConfig.TempAddFixedPct??"",
                    DBSource = oConfig.DataSourceConfig??"",
                    XMLElement = oConfig.XMLElementConfig,
                    UserCredentials=oConfig.UserCredentials
                };

                TemplateService service = new TemplateService();

                oConfig.emailText = service.Parse(File.ReadAllText(emailTemplatePath_ClientSetup_Success), exModel, null, null);

            }
            catch (Exception ex)
            {
                // errMsg is replaced, not appended to.
                oConfig.errMsg = String.Format("Error Occured While Generating Email Details: {0}", ex.Message);
            }

            return oConfig;
        }
    }
}
