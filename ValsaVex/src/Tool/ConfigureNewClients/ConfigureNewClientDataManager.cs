/*
 * Provisions a new client end to end. ConfigureClient first checks that a WebUsers login code
 * exists and has no server or database assigned. It then runs a fixed chain of steps: pick a
 * database and web server, back up a blank template database, restore it under the client's name,
 * copy user-side rows into it, register a connection string, launch a batch file, unpack a web
 * folder and send activation mail. Every step reads and writes the shared oConfig object and
 * reports failure by putting text in oConfig.errMsg rather than throwing, so ConfigureClient
 * checks that field after each call and stops at the first non-empty value. A summary mail built
 * by a success or exception template goes to the client creation list, and later steps rely on
 * values earlier ones stored, such as DBName, DBDataSource, ServerTempFullPath and WebServer, so
 * the call order cannot be changed freely.
 */
using ValsaVex.Db;
using ValsaVex.Net;
using ValsaVex.Security.Data;
using ValsaVex.Tool.ConfigureNewClients.Data;
using ValsaVex.Tool.ConfigureNewClients.Email;
using ValsaVex.Tool.CompanyRegistration.Entity;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace ValsaVex.Tool.ConfigureNewClients
{
    /// <summary>
    /// Queries WebUsers and ServerDetails through Context and runs raw SQL through SqlClient
    /// connections whose strings come from the configuration file and app settings; one instance
    /// holds a single configuration run at a time in oConfig.
    /// </summary>
    public class ConfigureNewClientDataManager : DataManager
    {
        /// <summary>
        /// GetUpdateQueriesForClient puts this value into the Usr read query for any user whose
        /// stored password is blank after trimming; being public, it is visible outside this class
        /// as well.
        /// </summary>
        public const string DefaultUserPassword = "Password1";
        private const string masterDBName = "MASTER";
        /// <summary>
        /// Names of connection strings for the blank template databases, one per industry code or
        /// registration type; CopyAndMoveBlankDB picks one, and an industry code it does not list
        /// falls back to the PSO entry.
        /// </summary>
        private const string BLANK_DB_CODE_NET = "Blank_DB_NET";
        private const string BLANK_DB_CODE_PSO = "Blank_DB_PSO";
        private const string BLANK_DB_CODE_HOS = "Blank_DB_HOS";
        private const string Blank_DB_TIMESHEET = "Blank_DB_TIMESHEET";
        private const string Blank_DB_IOS_SALES_APP = "Blank_DB_IOS_SALESAPP";
        /// <summary>
        /// App setting keys, read through ReadConfig, which turns a missing setting into an empty
        /// string instead of null.
        /// </summary>
        private const string NETWORK_DIRECTORY = "NETWORK_DIRECTORY";
        private const string BLANK_DB_CREATE_BAK_LOCATION = "BLANK_DB_CREATE_BAK_LOCATION";
        private const string REMOTE_USER = "REMOTE_USER";
        private const string REMOTE_PWD = "REMOTE_PWD";
        private const string CLIENT_CREATION_EMAIL_LIST = "CLIENT_CREATION_EMAIL_LIST";
        /// <summary>
        /// Connection string name for the users database; GetUpdateQueriesForClient reads WebUsers,
        /// Usr, UserSetup and UserSALESREPlist from it, and UpdateDBAfterRestoration writes the
        /// client's Webusers row back through it.
        /// </summary>
        public const string PSUSER = "PSUsers";
        public const string SMTP_SERVER = "SMTP_SERVER";
        public const string CONFIG_FILEPATH = "CONFIG_FILEPATH";
        public const string BATCH_FILEPATH = "BATCH_FILEPATH";
        /// <summary>
        /// Industry codes compared lower-cased with ServerDetails.IndustryCode when choosing
        /// servers; TIMESHEET is also written into oConfig.IndustryCode for timesheet-only clients
        /// so the DB name switch handles them.
        /// </summary>
        public const string TIMESHEET = "tim";
        
        public const string IOSSALESAPP = "ios";

        /// <summary>
        /// State of the run in progress: ConfigureClient replaces it at the start, each step fills
        /// in or reads its properties, and errMsg carries the first failure. Calls on one instance
        /// from two threads would overwrite each other's state.
        /// </summary>
        DBConfigureDetails oConfig = null;

        /// <summary>
        /// default constructor method
        /// </summary>
        public ConfigureNewClientDataManager()
        {
            // Sets the factory's default connection name to the users database entry before any
            // query this instance makes.
            DbFactory.Instance.DefaultConnectionName = PSUSER;
        }

        /// <summary>
        /// this will return list of webusers that are not configured at all
        /// </summary>
        /// <returns></returns>
        public List<WebUsers> GetUnconfiguredClients()
        {
            // Both ServAdd and DBId must be null in the database; a row holding empty strings in
            // those columns is not returned by this query.
            return Context.WebUsers.Where(x => x.ServAdd == null && x.DBId == null).ToList();
        }

        /// <summary>
        /// main configuration of a client for a provided loginCode
        /// </summary>
        public DBConfigureDetails ConfigureClient(string loginCode, RegistrationType RegType)
        {
            // initializing an object that will hold config details for a client
            oConfig = new DBConfigureDetails(loginCode);
            // Stored before any step runs, since server choice, blank template choice, the shape
            // of the SalesRepList inserts and the activation mail all branch on it.
            oConfig.RegType = RegType;

            try
            {
                // checking blank loginCode exists, and it's in-configured, for configuration process
                oConfig.errMsg = IsUnconfiguredClient(loginCode);
                // IsUnconfiguredClient returns the text of true when the client may be configured
                // and the text of false when it already has a server or database; any other text
                // is an error message and is mailed as it stands.
                if (oConfig.errMsg != true.ToString() && oConfig.errMsg != false.ToString())
                {
                    // sending failure notification
                    SendEmailNotification();
                    return oConfig;
                }
                else if (oConfig.errMsg == false.ToString())
                {
                    oConfig.errMsg = string.Format("{0}, is already configured, can't continue.", loginCode);
                    SendEmailNotification();
                    return oConfig;
                }

                // Cleared so the Length checks below see only what the following steps write; the
                // leftover text of true must not reach them.
                oConfig.errMsg = "";

                // getting a hold of a fresh login code that will be configured
                CaptureConfigDetails(loginCode);
                // Each step returns normally and signals failure only through errMsg, so this
                // check, notify and return pattern follows every call; returning here skips the
                // check after the try, so each step failure is mailed once.
                if (oConfig.errMsg.Length > 0)
                {
                    SendEmailNotification();
                    return oConfig;
                }

                // checking if DB Name to be configured, does not already exists
                CheckIfDBIsNonExisting();
                if (oConfig.errMsg.Length > 0)
                {
                    SendEmailNotification();
                    return oConfig;
                }


                // configuring DB server with a new DB name and required tables etc
                CopyAndMoveBlankDB();
                if (oConfig.errMsg.Length > 0)
                {
                    SendEmailNotification();
                    return oConfig;
                }

                // Restores the backup that CopyAndMoveBlankDB placed in the DB server's temp
                // folder; it needs ServerTempFullPath, DBName and ServerDBFolder, which the
                // earlier steps set.
                CreateAndRestoreDB();
                if (oConfig.errMsg.Length > 0)
                {
                    SendEmailNotification();
                    return oConfig;
                }

                // updating client DB & Users DB
                UpdateDBAfterRestoration();
                if (oConfig.errMsg.Length > 0)
                {
                    SendEmailNotification();
                    return oConfig;
                }

                // updating config with new client details and run client configuration batchfile
                UpdateConfigAndExecuteBatchFile();
                if (oConfig.errMsg.Length > 0)
                {
                    SendEmailNotification();
                    return oConfig;
                }

                // configuring the client's web drive, if a network directory is set
                ConfigureClientWebDrive();
                if (oConfig.errMsg.Length > 0)
                {
                    SendEmailNotification();
                    return oConfig;
                }

                // WebApp registrations send no activation mail, so errMsg stays empty and the
                // check below passes straight through to the success notification.
                if (RegType == RegistrationType.Timesheet)
                {
                    SendActivationEmailToClient_Timesheet();
                }
                else if (RegType == RegistrationType.iOSSalesApp)
                {
                    SendActivationEmailToClient_IOSSalesApp();
                }
                if (oConfig.errMsg.Length > 0)
                {
                    SendEmailNotification();
                    return oConfig;
                }

                // informing the client creation list of the new database, with details 
                SendEmailNotification();

            }
            catch (Exception ex)
            {
                // An exception thrown by any step or by the code between them lands here; its
                // message becomes errMsg and is mailed by the check below.
                oConfig.errMsg = ex.Message;
            }

            // Also reached after the success mail: if sending it failed, SendEmailNotification put
            // that failure in errMsg, so a second mail, built from the exception template, is
            // attempted.
            if (oConfig.errMsg.Length > 0)
                SendEmailNotification();

            // Callers read errMsg on the returned object; an empty value means every step ran and
            // the success mail was sent.
            return oConfig;
        }

        /// <summary>
        /// send an email to client notifying of client activation.
        /// </summary>
        private void SendActivationEmailToClient_IOSSalesApp()
        {
            // Replaces errMsg with the mail manager's result, so an empty return lets
            // ConfigureClient go on to the success mail and any other text is reported as a
            // failure.
            RegistrationEmailManager o = new RegistrationEmailManager(oConfig.LoginCode);
            oConfig.errMsg = o.SendEmailForIOSSalesAppActivation();
        }

        private void SendActivationEmailToClient_Timesheet()
        {
            // Same as the iOS sales app case, using the timesheet activation mail; the returned
            // text decides success the same way.
            ValsaVex.Tool.ConfigureNewClients.Email.RegistrationEmailManager o = new ValsaVex.Tool.ConfigureNewClients.Email.RegistrationEmailManager(oConfig.LoginCode);
            oConfig.errMsg = o.SendEmailForTimesheetActivation();
        }
        
        /// <summary>
        /// configuring web-drive for client
        /// </summary>
        private void ConfigureClientWebDrive()
        {
            // Does nothing when the NETWORK_DIRECTORY setting is empty; otherwise blank.zip in
            // that directory is unpacked into the same directory and its top folder is renamed to
            // the login code.
            string baseZipFile = "blank.zip";
            string blankFileName = "";
            try
            {
                if (oConfig.NetworkDirectory.Trim().Length > 0)
                {
                    string webClientDirectory = Path.Combine(oConfig.NetworkDirectory, baseZipFile);
                    using (ZipFile zip = ZipFile.Read(webClientDirectory))
                    {
                        foreach (ZipEntry e in zip)
                        {
                            if (blankFileName.Trim().Length == 0)
                            {
                                // The top-level folder name is taken from the first entry only, as
                                // the part before the first '/', the separator zip entry names
                                // use; a first entry with no '/' makes Substring throw, which ends
                                // in the catch below.
                                blankFileName = e.FileName.Substring(0, e.FileName.IndexOf("/"));
                            }
                            e.Extract(oConfig.NetworkDirectory);
                        }

                        // now rename back the blank directory to the client's login code
                        string sourceDirectory = Path.Combine(oConfig.NetworkDirectory, blankFileName);
                        // Keeps the directory part with its trailing separator and swaps the last
                        // name for the login code: with network directory N:\web and a first entry
                        // under blank/, N:\web\blank becomes N:\web\ABC123 for login code ABC123.
                        sourceDirectory = sourceDirectory.Substring(0, sourceDirectory.LastIndexOf(Path.DirectorySeparatorChar) + 1) + oConfig.LoginCode;
                        // If a folder with the client's name already exists, the extracted blank
                        // folder is left in place under its own name and no error is raised.
                        if (!Directory.Exists(sourceDirectory))
                        {
                            Directory.Move(Path.Combine(oConfig.NetworkDirectory, blankFileName), sourceDirectory);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oConfig.errMsg = string.Format("Error Occurred while Configuring Web Drive For Client: {0}", ex.Message);
            }
        }

        /// <summary>
        /// sending an email to client creation email list with details of processed action
        /// </summary>
        private void SendEmailNotification()
        {
            string emailText = "";
            string emailSubject = "";
            string mailRecipients = "";
            try
            {
                mailRecipients = ReadConfig(CLIENT_CREATION_EMAIL_LIST);
                // The success template is used only when errMsg is empty; either template returns
                // the oConfig that is kept from here on and that supplies emailText, so it has to
                // hand back the run details as well.
                if (oConfig.errMsg.Trim().Length == 0)
                {
                    emailSubject = string.Format("New Client - {0}", oConfig.LoginCode);
                    oConfig = SuccessEmailTemplate.GetEmail(oConfig);
                }
                else
                {
                    emailSubject = string.Format("New Client - {0}, Configuration Failed (ERROR OCCURRED)", oConfig.LoginCode);
                    oConfig = ExceptionEmailTemplate.GetEmail(oConfig);
                }
                emailText = oConfig.emailText;

                // With no recipients configured, the mail goes to a fixed fallback address instead
                // of being skipped.
                if (mailRecipients.Length == 0)
                {
                    mailRecipients = "dev@provisioning.example";
                }
                // The sender is fixed; the host comes from the ExchangeServer app setting, read
                // directly rather than through ReadConfig, so a missing key passes null to the
                // constructor.
                using (ValsaVex.Net.Email emailSend = new ValsaVex.Net.Email(ConfigurationManager.AppSettings["ExchangeServer"], "no-reply@provisioning.example", (string)null))
                {
                    emailSend.Priority = System.Net.Mail.MailPriority.High;
                    emailSend.IsBodyHtml = true;
                    emailSend.Subject = emailSubject;
                    emailSend.Body = emailText;
                    //"test001@host" is just a unique ID for img tag.
                    string FilePath = Path.Combine(new FileInfo(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath).DirectoryName, "Images", "valsavex_logo.png");
                    // Without the logo file the mail is still sent, and the @@IMAGE@@ placeholder
                    // stays in the body unreplaced.
                    if (File.Exists(FilePath))
                    {
                        string myUniqueID = "test001@host";
                        System.Net.Mail.Attachment inline = new System.Net.Mail.Attachment(FilePath);
                        inline.ContentDisposition.Inline = true;
                        inline.ContentDisposition.DispositionType = "inline";
                        inline.ContentId = myUniqueID;
                        inline.ContentType.MediaType = "image/png";
                        inline.ContentType.Name = Path.GetFileName(FilePath);
                        emailSend.Attachments.Add(inline);
                        // The placeholder becomes a cid: reference to the inline attachment's
                        // ContentId, which is how an HTML body shows an embedded image.
                        emailSend.Body = emailSend.Body.Replace("@@IMAGE@@", "cid:" + myUniqueID);
                    }

                    emailSend.Send(mailRecipients, null);
                }


            }
            catch (Exception ex)
            {
                // A send failure does not throw out of this method; it is recorded in errMsg,
                // replacing an empty value or appended after the step error, so the caller sees
                // both.
                if (oConfig.errMsg.Trim().Length == 0)
                {
                    oConfig.errMsg = "Following exception Occurred while sending an Email. " + ex.Message;
                }
                else
                {
                    oConfig.errMsg += Environment.NewLine + "Another exception followed while trying to send an email. " + ex.Message;
                }
            }
        }
        
        /// <summary>
        /// this will update the config file and run client configuration
        /// </summary>
        private void UpdateConfigAndExecuteBatchFile()
        {
            // Set only after the config file is saved, so the catch can tell a failed file update
            // from a failed batch start.
            bool configUpdated = false;
            string batchFilePath = ReadConfig(BATCH_FILEPATH);
            string configFilePath = ReadConfig(CONFIG_FILEPATH);
            string webUserSqlUserName = ReadConfig(REMOTE_USER);
            string webUserSqlPassword = ReadConfig(REMOTE_PWD);

            // Connection string for the new client database using the remote SQL login from app
            // settings; the same text goes into the run details, the XML snippet for the mail and
            // the config file entry.
            string sqlConnectionString = string.Format(
                "Data Source={0};Initial Catalog='{1}';User Id={2};Password={3};",
                oConfig.DBDataSource,
                oConfig.DBName,
                webUserSqlUserName,
                webUserSqlPassword
            );

            try
            {
                // these 2 properties will be used in email for web-user, in last step
                oConfig.DataSourceConfig = sqlConnectionString;
                // Text form of the element added to the config file below, kept on the run details
                // for the mail.
                oConfig.XMLElementConfig = string.Format(
                    "<add name=\"{0}\" connectionString=\"{1}\" providerName=\"System.Data.SqlClient\" />",
                    oConfig.LoginCode,
                    sqlConnectionString
                );

                // checking if both the files exists
                if (!File.Exists(batchFilePath))
                {
                    throw new Exception(
                        string.Format(
                            "Batch file not found at '{0}'. Can't continue the process anymore. Please have the configuration file updated for client '{1}' & push it onto all the servers manually.",
                            batchFilePath,
                            oConfig.LoginCode
                        )
                    );
                }
                if (!File.Exists(configFilePath))
                {
                    throw new Exception(
                        string.Format(
                            "Configuration file not found at '{0}'. Can't continue the process anymore. Please have the configuration file updated for client '{1}' & push it onto all the servers manually.",
                            configFilePath,
                            oConfig.LoginCode
                        )
                    );
                }

                // making a backup of the configuration file
                string tmpFolder = new FileInfo(configFilePath).DirectoryName;
                tmpFolder = Path.Combine(tmpFolder, "backup");
                if (!Directory.Exists(configFilePath))
                {
                    Directory.CreateDirectory(tmpFolder);
                }

                // Appends the config file's own name, starting from its last separator, to the
                // backup folder path.
                tmpFolder += configFilePath.Substring(configFilePath.LastIndexOf(Path.DirectorySeparatorChar));
                // Inserts a timestamp wrapped in underscores and a new GUID before the extension,
                // so web.config becomes backup\web_<timestamp>_<guid>.config; the GUID keeps two
                // runs in the same second from producing the same name.
                tmpFolder = tmpFolder.Substring(0, tmpFolder.LastIndexOf(".")) + string.Format("{0:_dd MMM yyyy hhmmss_}", DateTime.Now) + Guid.NewGuid().ToString() + tmpFolder.Substring(tmpFolder.LastIndexOf("."));
                // The copy is made before the XML is loaded, so a failure in the edit below still
                // leaves the earlier file in the backup folder.
                File.Copy(configFilePath, tmpFolder);

                // reading and updating the xml config file
                XmlDocument xmlConfig = new XmlDocument();
                // The new add element is appended as the last direct child of the root element,
                // with SetAttribute escaping the connection string for XML; nothing checks for an
                // existing entry of the same name.
                xmlConfig.Load(configFilePath);
                XmlElement xmlElement = xmlConfig.CreateElement("add");
                xmlElement.SetAttribute("name", oConfig.LoginCode);
                xmlElement.SetAttribute("connectionString", sqlConnectionString);
                xmlElement.SetAttribute("providerName", "System.Data.SqlClient");
                xmlConfig.DocumentElement.AppendChild(xmlElement);
                xmlConfig.Save(configFilePath);


                configUpdated = true;
                // running this batch file
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo = new System.Diagnostics.ProcessStartInfo(batchFilePath);
                p.EnableRaisingEvents = true;
                // Start returns once the process is launched; the batch file's exit code and
                // output are not read, so failures inside it after launch do not reach errMsg.
                p.Start();
            }
            catch (Exception ex)
            {
                if (configUpdated)
                {
                    oConfig.errMsg = string.Format("Exception while executing batch file for Client with loginCode '{0}'. {1}", oConfig.LoginCode, ex.Message);
                }
                else
                {
                    oConfig.errMsg = string.Format("Exception while updating Config file for Client with loginCode '{0}'. {1}", oConfig.LoginCode, ex.Message);
                }
            }
        }
        
        /// <summary>
        /// this method updates client DB and users DB information.
        /// </summary>
        private void UpdateDBAfterRestoration()
        {
            // Both sets of commands are built first, with no connection attached; a failure
            // building the client commands returns before any database is touched.
            SqlCommand updateQueryForUser = GetUpdateQueryForUser();
            List<SqlCommand> updateQriesForClient = new List<SqlCommand>();
            string errorQriesForClient = GetUpdateQueriesForClient(ref updateQriesForClient);
            if (errorQriesForClient.Trim().Length > 0)
            {
                oConfig.errMsg = errorQriesForClient;
                return;
            }

            // The users database uses the PSUsers connection string; the new client database is
            // reached with the remote SQL login on the chosen data source.
            string webUsersConnectionString = ConfigurationManager.ConnectionStrings[PSUSER].ConnectionString;
            string clientsConnectionString = string.Format(
                "Data Source={0};Initial Catalog='{1}';User Id={2};Password={3}",
                oConfig.DBDataSource,
                oConfig.DBName,
                ReadConfig(REMOTE_USER),
                ReadConfig(REMOTE_PWD)
            );
            SqlTransaction clientsSqlTransaction = null;
            SqlTransaction webUserSqlTransaction = null;
            using (SqlConnection webUsersSQLConn = new SqlConnection())
            using (SqlConnection clientsSQLConn = new SqlConnection())
            {
                webUsersSQLConn.ConnectionString = webUsersConnectionString;
                clientsSQLConn.ConnectionString = clientsConnectionString;
                // The opens sit outside the try, so a connection failure throws out of this method
                // and is caught by ConfigureClient's catch, not reported with the message below.
                webUsersSQLConn.Open();
                clientsSQLConn.Open();
                try
                {
                    // clientsSqlTransaction is begun on the users connection and
                    // webUserSqlTransaction on the client connection; each command below uses the
                    // one begun on its own connection, which SqlClient requires.
                    clientsSqlTransaction = webUsersSQLConn.BeginTransaction();
                    webUserSqlTransaction = clientsSQLConn.BeginTransaction();

                    // updating client via connection passed
                    foreach (SqlCommand command in updateQriesForClient)
                    {
                        command.Connection = clientsSQLConn;
                        command.Transaction = webUserSqlTransaction;
                        command.ExecuteNonQuery();
                    }

                    // updating web user via connection passed
                    using (SqlCommand command = updateQueryForUser)
                    {
                        command.Connection = webUsersSQLConn;
                        command.Transaction = clientsSqlTransaction;
                        command.ExecuteNonQuery();
                    }

                    // The client database commits first and the users database second; these are
                    // two separate commits, so the Webusers row is marked configured only after
                    // the client data is committed.
                    webUserSqlTransaction.Commit();
                    clientsSqlTransaction.Commit();
                }
                catch (Exception ex)
                {
                    if (webUserSqlTransaction != null)
                    {
                        webUserSqlTransaction.Rollback();
                    }
                    if (clientsSqlTransaction != null)
                    {
                        clientsSqlTransaction.Rollback();
                    }
                    oConfig.errMsg = string.Format("Exception occurred while doing a Client DB/Users DB update. {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// gets most insert/update queries required to set up a client
        /// </summary>
        /// <returns></returns>
        private string GetUpdateQueriesForClient(ref List<SqlCommand> updateQriesForClient)
        {
            // Reads the client's rows from the users database into a DataSet and turns them into
            // TRUNCATE and INSERT commands for the new client database, handed back through the
            // ref list. The return value is an error message, empty on success, and on any error
            // the list is replaced with an empty one.
            string errMsgRetVal = "";
            updateQriesForClient = new List<SqlCommand>();
            try
            {
                DataSet dataset = new DataSet();
                string smtpServer = ReadConfig(SMTP_SERVER);
                string connectionString = ConfigurationManager.ConnectionStrings[PSUSER].ConnectionString;
                List<KeyValuePair<string, string>> tableDetails = new List<KeyValuePair<string, string>>();
                // The SalesRepList read turns nulls into empty strings or zero so the inserts get
                // values; a discontinued rep with no time zone gets the fixed eastern Australian
                // zone id instead of an empty one.
                tableDetails.Add(new KeyValuePair<string, string>("salesreplist",
                                                    string.Format(
                                                        @"SELECT ISNULL( name, '') AS 'name', ISNULL( [Address], '') AS 'Address', ISNULL( Suburb, '') AS 'Suburb', ISNULL( Pcode, '') AS 'Pcode', ISNULL( Hphone, '') AS 'Hphone', ISNULL( Mobile, '') AS 'Mobile', ISNULL( Discontinued, '') AS 'Discontinued', ISNULL( SMSUser, '') AS 'SMSUser', ISNULL( SMSPassword, '') AS 'SMSPassword', ISNULL( PrimarySMS, '') AS 'PrimarySMS', ISNULL( Email, '') AS 'Email', ISNULL( Fax, '') AS 'Fax', ISNULL( DateCreated, '') AS 'DateCreated', ISNULL( DtFmt, '') AS 'DtFmt', ISNULL( TmDif, '') AS 'TmDif', ISNULL([SalesTax],0) AS 'SalesTax', ISNULL( Contact, '') AS 'Contact', CASE WHEN Discontinued = 1 THEN  ISNULL(TimeZoneId,'{0}') ELSE ISNULL(TimeZoneId,'') END AS TimeZoneId FROM UserSALESREPlist WHERE LoginCode = @loginCode",
                                                        "AUS Eastern Standard Time"
                                                    )));
                // One Usr row per UId, the one with the lowest Id, and a password that is blank
                // after trimming is replaced by DefaultUserPassword.
                tableDetails.Add(new KeyValuePair<string, string>("usr",
                                                    string.Format(
                                                        @"SELECT  ISNULL(FNa,'') AS 'FNa', ISNULL(Sur,'') AS 'Sur', ISNULL([UId],'') AS 'UId', ISNULL(UTy,'') AS 'UTy', CASE WHEN LEN(LTRIM(RTRIM(Psw))) = 0 THEN '{0}' ELSE Psw END AS 'Psw', UseSMS FROM Usr where logincode = @loginCode AND Id IN (SELECT MIN(ID) FROM Usr where logincode = @loginCode GROUP BY uid)",
                                                        DefaultUserPassword
                                                    )));
                tableDetails.Add(new KeyValuePair<string, string>("setup",
                                                    @"SELECT ISNULL(coname, '') AS 'coname',ISNULL(ContactName, '') AS 'ContactName',ISNULL([Address], '') AS 'Address',ISNULL(city, '') AS 'city',ISNULL(PostalCode, '') AS 'PostalCode',ISNULL(PhoneNumber, '') AS 'PhoneNumber',ISNULL(FaxNumber, '') AS 'FaxNumber',ISNULL(ACN, '') AS 'ACN',ISNULL(TAXNo, '') AS 'TAXNo',ISNULL(Email, '') AS 'Email',ISNULL(WebAdrs, '') AS 'WebAdrs',ISNULL(Country, '') AS 'Country' FROM UserSetup WHERE LoginCode = @loginCode"));
                // The webUsers read is not copied into the client database; its first row only
                // fills run details for the mail.
                tableDetails.Add(new KeyValuePair<string, string>("webUsers",
                                                    "Select Password, TempAddUpgPct, TempAddNewPct, TempAddInternetPct, TempAddFixedPct From webusers where LoginCode = @loginCode"));

                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    using (SqlDataAdapter adapter = new SqlDataAdapter())
                    {
                        // The four reads run one after another on the same connection and adapter,
                        // each filling a DataTable named by its key, with the login code, or empty
                        // if null, as the only parameter.
                        foreach (KeyValuePair<string, string> kvp in tableDetails)
                        {
                            adapter.SelectCommand = new SqlCommand(kvp.Value, conn);
                            adapter.SelectCommand.Parameters.AddWithValue("@loginCode", oConfig.LoginCode ?? "");
                            adapter.Fill(dataset, kvp.Key);
                        }
                    }
                    conn.Close();
                }

                if (dataset == null || dataset.Tables.Count != 4)
                {
                    updateQriesForClient = new List<SqlCommand>();

                    // this is an exception as transaction can't be handled cross database in MSSQL, so it might update some tables (which it does at times) and not others, and that leaves database in an un-stable condition
                    errMsgRetVal = string.Format(
                                                "Exception: Failed while trying to configure Client DB, as not appropriate data was found in User tables for Login code '{0}' which we tried to configure on database source '{1}'.",
                                                oConfig.LoginCode,
                                                oConfig.DBDataSource
                                            );
                    return errMsgRetVal;
                }

                // The template's own rows in these three tables are removed before the copies are
                // inserted, which is why these commands come first in the list.
                updateQriesForClient.Add(new SqlCommand(@"TRUNCATE TABLE SALESREPlist"));
                updateQriesForClient.Add(new SqlCommand(@"TRUNCATE TABLE usr"));
                updateQriesForClient.Add(new SqlCommand(@"TRUNCATE TABLE Setup"));
                // Only the first three tables become inserts, in the order they were read:
                // salesreplist, usr, setup; the webUsers table at index three is skipped here.
                for (int i = 0; i < 3; i++)
                {
                    foreach (DataRow row in dataset.Tables[i].Rows)
                    {
                        StringBuilder bf = new StringBuilder();
                        List<SqlParameter> parametersToPass = new List<SqlParameter>();
                        if (dataset.Tables[i].TableName == "salesreplist")
                        {
                            // Timesheet and iOS sales app databases also get DefaultBranchCode,
                            // and the iOS one TillPrefix and TillCount for discontinued reps;
                            // WebApp databases use the shorter column list below. The column list
                            // and the VALUES list are built in step and must stay in the same
                            // order.
                            if (oConfig.RegType == RegistrationType.Timesheet || oConfig.RegType == RegistrationType.iOSSalesApp)
                            {
                                bf.AppendLine(" INSERT INTO [dbo].[SALESREPlist](");
                                bf.AppendLine("[NAME],");
                                bf.AppendLine("[Address],");
                                bf.AppendLine("[Suburb],");
                                bf.AppendLine("[PCode],");
                                bf.AppendLine("[HPhone],");
                                bf.AppendLine("[Mobile],");
                                bf.AppendLine("[Discontinued],");
                                bf.AppendLine("[SMSUser] ,");
                                bf.AppendLine("[SMSPassword],");
                                bf.AppendLine("[PrimarySMS],");
                                bf.AppendLine("[Email],");
                                bf.AppendLine("[Fax],");
                                bf.AppendLine("[DateCreated],");
                                bf.AppendLine("[DtFmt],");
                                bf.AppendLine("[TmDif],");
                                bf.AppendLine("SalesTax,");
                                bf.AppendLine("[Contact],");
                                bf.AppendLine("[DefaultBranchCode],");
                                bf.AppendLine("[TimeZoneId]");

                                if (this.oConfig.RegType == RegistrationType.iOSSalesApp)
                                {
                                    if (((bool)row["Discontinued"]))
                                    {
                                        bf.AppendLine(",[TillPrefix], [TillCount]");
                                    }
                                }
                                bf.AppendLine(")");
                                bf.AppendLine(" VALUES (");
                                bf.AppendLine("@name, ");
                                bf.AppendLine("@address, ");
                                bf.AppendLine("@suburb, ");
                                bf.AppendLine("@pcode, ");
                                bf.AppendLine("@hphone, ");
                                bf.AppendLine("@mobile, ");
                                // Discontinued and PrimarySMS go into the SQL text as literal 1 or
                                // 0 through ConvertBoolForSQL rather than as parameters.
                                bf.AppendLine(this.ConvertBoolForSQL((bool)row["Discontinued"]) + ", ");
                                bf.AppendLine("@smsUser, ");
                                bf.AppendLine("@smsPassword, ");
                                bf.AppendLine(this.ConvertBoolForSQL((bool)row["PrimarySMS"]) + ", ");
                                bf.AppendLine("@email, ");
                                bf.AppendLine("@fax, ");
                                // DateCreated is written as a quoted literal with day, short month
                                // name, year and 24-hour time, not as a parameter.
                                bf.AppendLine("'" + String.Format("{0:dd MMM yyyy HH:mm:ss}", row["DateCreated"]) + "', ");
                                bf.AppendLine("@dtFmt, ");
                                bf.AppendLine("@tmDif, ");
                                bf.AppendLine("@salesTax, ");
                                bf.AppendLine("@contact,");
                                parametersToPass.Add(new SqlParameter { ParameterName = "@name", Value = row["name"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@address", Value = row["Address"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@suburb", Value = row["Suburb"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@pcode", Value = row["Pcode"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@hphone", Value = row["Hphone"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@mobile", Value = row["Mobile"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@smsUser", Value = row["SMSUser"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@smsPassword", Value = row["SMSPassword"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@email", Value = row["Email"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@fax", Value = row["Fax"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@dtFmt", Value = row["DtFmt"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@tmDif", Value = row["TmDif"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@salesTax", Value = row["SalesTax"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@contact", Value = row["Contact"].ToString() });
                                // DefaultBranchCode follows @contact in the value list: '1' for an
                                // active rep and '0' for a discontinued one.
                                if (((bool)row["Discontinued"]) == false)
                                {
                                    bf.AppendLine("'1',");
                                }
                                else
                                {
                                    bf.AppendLine("'0',");
                                }
                                bf.AppendLine("@timeZoneId");
                                parametersToPass.Add(new SqlParameter { ParameterName = "@timeZoneId", Value = row["TimezoneId"].ToString() });

                                // Worked case for an iOS sales app rep with Discontinued true: the
                                // columns end
                                // [DefaultBranchCode],[TimeZoneId],[TillPrefix],[TillCount] and
                                // the values end '0', @timeZoneId, 'Till', 1.
                                if (this.oConfig.RegType == RegistrationType.iOSSalesApp)
                                {
                                    if (((bool)row["Discontinued"]))
                                    {
                                        bf.AppendLine(",'Till' ,1 ");
                                    }
                                }
                                bf.AppendLine(")");
                            }
                            else
                            {
                                // Same fields without DefaultBranchCode; the parameters match the
                                // ones added in the branch above.
                                bf.AppendLine(" INSERT INTO [dbo].[SALESREPlist]([NAME],[Address],[Suburb],[PCode],[HPhone],[Mobile],[Discontinued],[SMSUser] ,[SMSPassword],[PrimarySMS],[Email],[Fax],[DateCreated],[DtFmt],[TmDif],SalesTax,[Contact], [TimeZoneId]) ");
                                bf.AppendLine(" VALUES (");
                                bf.AppendLine("@name, ");
                                bf.AppendLine("@address, ");
                                bf.AppendLine("@suburb, ");
                                bf.AppendLine("@pcode, ");
                                bf.AppendLine("@hphone, ");
                                bf.AppendLine("@mobile, ");
                                bf.AppendLine(this.ConvertBoolForSQL((bool)row["Discontinued"]) + ", ");
                                bf.AppendLine("@smsUser, ");
                                bf.AppendLine("@smsPassword, ");
                                bf.AppendLine(this.ConvertBoolForSQL((bool)row["PrimarySMS"]) + ", ");
                                bf.AppendLine("@email, ");
                                bf.AppendLine("@fax, ");
                                bf.AppendLine("'" + String.Format("{0:dd MMM yyyy HH:mm:ss}", row["DateCreated"]) + "', ");
                                bf.AppendLine("@dtFmt, ");
                                bf.AppendLine("@tmDif, ");
                                bf.AppendLine("@salesTax, ");
                                bf.AppendLine("@contact, ");
                                bf.AppendLine("@timeZoneId ");
                                bf.AppendLine(")");
                                parametersToPass.Add(new SqlParameter { ParameterName = "@name", Value = row["name"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@address", Value = row["Address"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@suburb", Value = row["Suburb"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@pcode", Value = row["Pcode"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@hphone", Value = row["Hphone"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@mobile", Value = row["Mobile"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@smsUser", Value = row["SMSUser"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@smsPassword", Value = row["SMSPassword"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@email", Value = row["Email"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@fax", Value = row["Fax"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@dtFmt", Value = row["DtFmt"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@tmDif", Value = row["TmDif"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@salesTax", Value = row["SalesTax"] });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@contact", Value = row["Contact"].ToString() });
                                parametersToPass.Add(new SqlParameter { ParameterName = "@timeZoneId", Value = row["TimeZoneId"].ToString() });
                            }
                        }
                        else if (dataset.Tables[i].TableName == "setup")
                        {
                            // SmtpServer is not copied from the users database but taken from the
                            // SMTP_SERVER app setting, read once before the loop.
                            bf.AppendLine(" INSERT INTO [dbo].[Setup] ([CoName], [ContactName],[Address],[City],[PostalCode],[PhoneNumber],[FaxNumber],[ACN],[TAXNo],[Email],[WebAdrs],[Country],[SmtpServer]) ");
                            bf.AppendLine(" VALUES ( ");
                            bf.AppendLine("@coname, ");
                            bf.AppendLine("@contactName, ");
                            bf.AppendLine("@address, ");
                            bf.AppendLine("@city, ");
                            bf.AppendLine("@postalCode, ");
                            bf.AppendLine("@phoneNumber, ");
                            bf.AppendLine("@faxNumber, ");
                            bf.AppendLine("@acn, ");
                            bf.AppendLine("@taxNo, ");
                            bf.AppendLine("@email, ");
                            bf.AppendLine("@webAdrs, ");
                            bf.AppendLine("@country, ");
                            bf.AppendLine("@smtpServer ");

                            bf.AppendLine(")");
                            parametersToPass.Add(new SqlParameter { ParameterName = "@coname", Value = row["coname"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@contactName", Value = row["ContactName"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@address", Value = row["Address"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@city", Value = row["city"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@postalCode", Value = row["PostalCode"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@phoneNumber", Value = row["PhoneNumber"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@faxNumber", Value = row["FaxNumber"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@acn", Value = row["ACN"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@taxNo", Value = row["TAXNo"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@email", Value = row["Email"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@webAdrs", Value = row["WebAdrs"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@country", Value = row["Country"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@smtpServer", Value = smtpServer });
                        }
                        else if (dataset.Tables[i].TableName == "usr")
                        {
                            // Runs for every usr row, scanning the whole table each time;
                            // UserCredentials gets passwords as read from the users database,
                            // before the hashing below alters any row, and the Contains check
                            // skips a UId already present.
                            foreach (DataRow r in dataset.Tables["usr"].Rows)
                            {
                                if (!(oConfig.UserCredentials.Keys.Contains(r["Uid"])))
                                {
                                    oConfig.UserCredentials.Add(r["Uid"].ToString(), r["Psw"].ToString());
                                }
                            }
                            // storing a SHA512 hash of the password instead of the password itself
                            if (oConfig.RegType == RegistrationType.iOSSalesApp)
                            {
                                // The password is lower-cased before hashing, and the DataRow
                                // itself is changed, so the @Psw parameter below carries the hash.
                                row["Psw"] = HashValueHelper.ObtainHashValueText(row["Psw"].ToString().ToLowerInvariant(), HashAlgorithm.SHA512, null);
                            }
                            
                            bf.AppendLine(" INSERT INTO [dbo].[Usr]([FNa],[Sur],[UId],[UTy],[Psw],[UseSMS])  ");
                            bf.AppendLine(" VALUES ( ");
                            bf.AppendLine("@FNa, ");
                            bf.AppendLine("@Sur, ");
                            bf.AppendLine("@UId, ");
                            bf.AppendLine("@UTy, ");
                            bf.AppendLine("@Psw, ");
                            bf.AppendLine("@UseSMS");
                            bf.AppendLine(")");

                            parametersToPass.Add(new SqlParameter { ParameterName = "@FNa", Value = row["FNa"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@Sur", Value = row["Sur"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@UId", Value = row["UId"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@UTy", Value = row["UTy"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@Psw", Value = row["Psw"] });
                            parametersToPass.Add(new SqlParameter { ParameterName = "@UseSMS", Value = row["UseSMS"] });
                        }
                        // Commands are created with no connection or transaction;
                        // UpdateDBAfterRestoration attaches both before running them.
                        SqlCommand command = new SqlCommand(bf.ToString());
                        if ((parametersToPass != null) && (parametersToPass.Count > 0))
                        {
                            foreach (SqlParameter parameter in parametersToPass)
                            {
                                command.Parameters.Add(parameter);
                            }
                        }
                        updateQriesForClient.Add(command);
                    }
                }
                // Copies the first webUsers and setup rows into the run details used by the mail
                // templates; an empty table makes Rows[0] throw, which the catch below turns into
                // an error with an empty command list.
                if ((dataset != null) && (dataset.Tables.Count > 0))
                {
                    if (dataset.Tables.Contains("webUsers"))
                    {
                        DataRow dr = dataset.Tables["webUsers"].Rows[0];
                        oConfig.TempAddUpgPct = dr["TempAddUpgPct"].ToString();
                        oConfig.TempAddNewPct = dr["TempAddNewPct"].ToString();
                        oConfig.AddInternetPct = dr["TempAddInternetPct"].ToString();
                        oConfig.TempAddFixedPct = dr["TempAddFixedPct"].ToString();
                        oConfig.LoginPassword = dr["Password"].ToString();
                    }
                    if (dataset.Tables.Contains("setup"))
                    {
                        DataRow dr = dataset.Tables["setup"].Rows[0];
                        oConfig.CompanyName = dr["CoName"].ToString();
                        oConfig.Address = dr["Address"].ToString();
                        oConfig.Country = dr["Country"].ToString();
                        oConfig.ContactNo = dr["PhoneNumber"].ToString();
                        oConfig.ContactName = dr["ContactName"].ToString();
                        oConfig.EmailId = dr["Email"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                updateQriesForClient = new List<SqlCommand>();
                errMsgRetVal = string.Format(
                                    "Exception: Error when updating Database details for Login Code '{0}', on DB datasource '{1}'. {2} ",
                                    oConfig.LoginCode, oConfig.DBDataSource, ex.Message
                                );
            }
            return errMsgRetVal;
        }

        /// <summary>
        /// gets an update command for a client config
        /// </summary>
        private SqlCommand GetUpdateQueryForUser()
        {
            // Builds the single UPDATE that marks the client as configured in Webusers; once it
            // runs, ServAdd and DBId hold values and the client no longer counts as unconfigured.
            // The notes column gets the web server's version text, or empty if it could not be
            // read.
            string notes = GetWebVersion(oConfig.WebServer);
            string updateQuery = "";
            SqlCommand command = new SqlCommand();

            updateQuery += " UPDATE dbo.Webusers  ";
            updateQuery += " SET ServAdd=@servAdd,  ";
            updateQuery += " [dbid]=@dbId,  ";
            updateQuery += " RemoteIP=@remoteIP,  ";
            updateQuery += " RemoteUser=@remoteUser,  ";
            updateQuery += " RemotePassword=@remotePassword, ";
            updateQuery += " SqlRptServAdd=@sqlRptServAdd,  ";
            updateQuery += " notes=@notes,  ";
            updateQuery += " SqlRptClientDir=@sqlRptClientDir,  ";
            updateQuery += " processstocksshot = 1, ";
            updateQuery += " NetworkDirectory=@networkDirectory  ";
            command.Parameters.AddWithValue("@servAdd", oConfig.WebServer ?? "");
            command.Parameters.AddWithValue("@dbId", oConfig.DBDataSource ?? "");
            // dbid and RemoteIP both receive the chosen DB data source.
            command.Parameters.AddWithValue("@remoteIP", oConfig.DBDataSource ?? "");
            command.Parameters.AddWithValue("@remoteUser", ReadConfig(REMOTE_USER));
            command.Parameters.AddWithValue("@remotePassword", ReadConfig(REMOTE_PWD));
            command.Parameters.AddWithValue("@sqlRptServAdd", oConfig.ReportingServer ?? "");
            command.Parameters.AddWithValue("@notes", notes ?? "");
            command.Parameters.AddWithValue("@sqlRptClientDir", oConfig.ReportingClientDir ?? "");
            command.Parameters.AddWithValue("@networkDirectory", oConfig.NetworkDirectory ?? "");

            // Optional SET items are appended before the WHERE clause, which has to stay last;
            // ApiBaseUri is written only when the chosen web server has one, otherwise the column
            // keeps its value.
            if (oConfig.ApiBaseUri.Trim().Length > 0)
            {
                updateQuery += ",ApiBaseUri = @apiBaseUri  ";
                command.Parameters.AddWithValue("@apiBaseUri", oConfig.ApiBaseUri);
            }
            // if it's a timesheet only client
            if (oConfig.IsTimesheetOnly)
            {
                // Timesheet-only clients get fixed licence values written into the SQL as numbers:
                // Additionallicense 1 and NoLicences 2.
                updateQuery += string.Format(",Additionallicense={0}", 1);
                updateQuery += string.Format(",NoLicences={0}", 2);
            }

            updateQuery += " WHERE LoginCode=@loginCode ";
            command.Parameters.AddWithValue("@loginCode", oConfig.LoginCode ?? "");

            command.CommandText = updateQuery;
            return command;
        }

        /// <summary>
        /// gets one string containing web versions of a server as specified in it's web config
        /// </summary>
        /// <param name="webAddress"></param>
        /// <returns></returns>
        private string GetWebVersion(string webAddress)
        {
            // Fetches version.txt at the given root: a server value srv or srv/ both become
            // srv/version.txt. Any failure, including a null or unreachable address, leaves the
            // result empty rather than throwing.
            string versionResult = "";
            try
            {
                if (webAddress.Trim().Length > 0)
                {
                    if (!webAddress.EndsWith("/"))
                    {
                        webAddress += "/";
                    }
                    webAddress += "version.txt";
                    WebClient wc = new WebClient();
                    versionResult = new StreamReader(wc.OpenRead(webAddress)).ReadToEnd();
                }
            }
            catch (Exception) { }
            return versionResult;
        }

        /// <summary>
        /// creates and restores a new database
        /// </summary>
        private void CreateAndRestoreDB()
        {
            try
            {
                // Creates an empty database on the chosen instance, restores the blank backup over
                // it, then removes the backup file.
                string dbName = oConfig.DBName;
                string serverDBFolder = oConfig.ServerDBFolder;
                // Worked case: folder E:\data becomes E:\data\, so with DBName valsavex - ABC123
                // the files are E:\data\valsavex - ABC123.mdf and E:\data\valsavex -
                // ABC123_log.ldf.
                if (!serverDBFolder.Trim().EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    serverDBFolder += Path.DirectorySeparatorChar;
                }
                string copiedLocation = oConfig.ServerTempFullPath;
                // ServerTempFullPath is the share path this machine used, but RESTORE runs on the
                // SQL server and needs its local path: \\host\D$\tmp\x.bak is cut from the
                // character before '$' to D$\tmp\x.bak and becomes D:\tmp\x.bak. A path without
                // '$' is used unchanged.
                if (copiedLocation.Contains("$"))
                {
                    copiedLocation = copiedLocation.Substring(copiedLocation.IndexOf("$") - 1);
                    copiedLocation = copiedLocation.Replace("$", ":");
                }

                // The name goes into bracketed identifiers with ']' doubled and into quoted
                // literals with the quote doubled, since CREATE and RESTORE are built as text here
                // without parameters.
                string dbNameIdentifier = dbName.Replace("]", "]]");
                string dbNameLiteral = dbName.Replace("'", "''");
                string serverDBFolderLiteral = serverDBFolder.Replace("'", "''");

                using (SqlConnection conn = new SqlConnection(
                    string.Format(
                        "Data Source={0};Initial Catalog='{1}';User Id={2};Password={3}",
                        oConfig.DBDataSource,
                        masterDBName,
                        ReadConfig(REMOTE_USER),
                        ReadConfig(REMOTE_PWD)
                    )))
                using (SqlCommand command = new SqlCommand())
                {
                    // Connected to master; the database is created first, with its data and log
                    // files named after DBName in the server folder.
                    command.CommandText = string.Format(@"CREATE DATABASE [{0}] ON ( NAME = '{1}_DB',  FILENAME = '{2}{1}.mdf') LOG ON ( NAME = '{1}_Log', FILENAME = '{2}{1}_log.ldf')", dbNameIdentifier, dbNameLiteral, serverDBFolderLiteral);
                    command.Connection = conn;
                    conn.Open();
                    command.ExecuteScalar();
                    // RESTORE WITH REPLACE overwrites that new database, and MOVE maps the
                    // backup's logical files BLANK_DB_Data and BLANK_DB_Log onto the same mdf and
                    // ldf paths, so the template backup must use those logical names.
                    command.CommandText = string.Format(@"RESTORE DATABASE [{0}] FROM DISK = '{1}'  WITH MOVE 'BLANK_DB_Data' TO '{2}{3}.mdf', MOVE 'BLANK_DB_Log' TO '{2}{3}_log.ldf' ,REPLACE", dbNameIdentifier, copiedLocation.Replace("'", "''"), serverDBFolderLiteral, dbNameLiteral);
                    command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                oConfig.errMsg = string.Format("Exception when creating/restoring new database named '{0}', at local path '{1}', onto the SQL db Instance '{2}'. {3}",
                                        oConfig.DBName,
                                        oConfig.ServerDBFolder,
                                        oConfig.DBDataSource,
                                        ex.Message);
            }

            // even if it fails, regardless it should delete the source file.
            try
            {
                // Runs whether or not the restore worked; a failure to delete is ignored and does
                // not touch errMsg.
                if (File.Exists(oConfig.ServerTempFullPath))
                {
                    File.Delete(oConfig.ServerTempFullPath);
                }
            }
            // ignoring exception for this
            catch (Exception)
            { }
        }

        /// <summary>
        /// capture the new config for a client with provided loginCode
        /// </summary>
        /// <param name="LoginCode"></param>
        private void CaptureConfigDetails(string LoginCode)
        {
            try
            {
                // Takes the first WebUsers row for the login code; a missing row throws, and the
                // catch turns that into errMsg.
                var web = Context.WebUsers.Where(x => x.LoginCode == LoginCode);
                var webList = web.Select(x => new { x.IndustryCode, IsTimesheetOnly = x.IsTimesheetOnly ?? false }).FirstOrDefault();

                if (webList == null)
                {
                    throw new Exception("Invalid login code, can't continue.");
                }

                oConfig.IndustryCode = webList.IndustryCode;
                oConfig.IsTimesheetOnly = webList.IsTimesheetOnly;
                // Timesheet-only clients are forced to the "tim" industry code, which the DB name
                // switch below maps to the valsavex prefix.
                if (webList.IsTimesheetOnly)
                {
                    oConfig.IndustryCode = TIMESHEET;
                }
                DBServerDetails dbDetails = null;
                // The DB server is an enabled ServerDetails row marked IsDBServer with the
                // registration's industry code, or for WebApp any code other than the timesheet
                // and iOS ones. The group join counts WebUsers whose DBId matches its
                // SqlDataSource after trimming, and the server with the fewest clients wins, ties
                // going to the lower Id.
                if (oConfig.RegType == RegistrationType.Timesheet)
                {
                    dbDetails = (
                                    from serv in Context.ServerDetails
                                    join usr in Context.WebUsers on new { dbId = serv.SqlDataSource.ToString().Trim() } equals new { dbId = usr.DBId.ToString().Trim() } into tmpSet
                                    where serv.IsDBServer && serv.isEnabled && serv.IndustryCode.ToLower() == TIMESHEET.ToLower()
                                    select new DBServerDetails
                                    {
                                        Id = serv.Id,
                                        SqlDataSource = serv.SqlDataSource,
                                        ServerIp = serv.ServerIP,
                                        SqlInstanceName = serv.SqlInstanceName,
                                        SqlRptServAdd = serv.SqlRptServAdd,
                                        SqlRptClientDir = serv.SqlRptClientDir,
                                        ServerTempFolder = serv.ServerTempFolder,
                                        ServerDbFolder = serv.ServerDBFolder,
                                        DbServerIp = serv.ServerFileIP,
                                        MyCount = tmpSet.Count()
                                    }
                                  ).OrderBy(sd => sd.MyCount).ThenBy(sd => sd.Id).ToList().FirstOrDefault();
                }
                else if (oConfig.RegType == RegistrationType.iOSSalesApp)
                {
                    dbDetails = (
                                    from serv in Context.ServerDetails
                                    join usr in Context.WebUsers on new { dbId = serv.SqlDataSource.ToString().Trim() } equals new { dbId = usr.DBId.ToString().Trim() } into tmpSet
                                    where serv.IsDBServer && serv.isEnabled && serv.IndustryCode.ToLower() == IOSSALESAPP.ToLower()
                                    select new DBServerDetails
                                    {
                                        Id = serv.Id,
                                        SqlDataSource = serv.SqlDataSource,
                                        ServerIp = serv.ServerIP,
                                        SqlInstanceName = serv.SqlInstanceName,
                                        SqlRptServAdd = serv.SqlRptServAdd,
                                        SqlRptClientDir = serv.SqlRptClientDir,
                                        ServerTempFolder = serv.ServerTempFolder,
                                        ServerDbFolder = serv.ServerDBFolder,
                                        DbServerIp = serv.ServerFileIP,
                                        MyCount = tmpSet.Count()
                                    }
                                              ).OrderBy(sd => sd.MyCount).ThenBy(sd => sd.Id).ToList().FirstOrDefault();
                }
                else if (oConfig.RegType == RegistrationType.WebApp)
                {
                    dbDetails = (
                                    from serv in Context.ServerDetails
                                    join usr in Context.WebUsers on new { dbId = serv.SqlDataSource.ToString().Trim() } equals new { dbId = usr.DBId.ToString().Trim() } into tmpSet
                                    where serv.IsDBServer && serv.isEnabled && serv.IndustryCode.ToLower() != TIMESHEET.ToLower() && serv.IndustryCode.ToLower() != IOSSALESAPP.ToLower()
                                    select new DBServerDetails
                                    {
                                        Id = serv.Id,
                                        SqlDataSource = serv.SqlDataSource,
                                        ServerIp = serv.ServerIP,
                                        SqlInstanceName = serv.SqlInstanceName,
                                        SqlRptServAdd = serv.SqlRptServAdd,
                                        SqlRptClientDir = serv.SqlRptClientDir,
                                        ServerTempFolder = serv.ServerTempFolder,
                                        ServerDbFolder = serv.ServerDBFolder,
                                        DbServerIp = serv.ServerFileIP,
                                        MyCount = tmpSet.Count()
                                    }
                                              ).OrderBy(sd => sd.MyCount).ThenBy(sd => sd.Id).ToList().FirstOrDefault();
                }

                // A RegType outside the three handled values leaves dbDetails null and ends here
                // as well.
                if (dbDetails == null)
                {
                    oConfig.errMsg = string.Format("No DB Server config found, against Industry Code: {0} for client: {1}, which is marked as a '{2}' only client.", oConfig.IndustryCode, oConfig.LoginCode, oConfig.RegType.ToString());
                    return;
                }

                oConfig.DBServerIP = dbDetails.ServerIp;
                oConfig.DBServerFileIP = dbDetails.DbServerIp;
                oConfig.DBServerInstanceName = dbDetails.SqlInstanceName;
                oConfig.ReportingClientDir = dbDetails.SqlRptClientDir;
                oConfig.ReportingServer = dbDetails.SqlRptServAdd;

                oConfig.DBDataSource = dbDetails.SqlDataSource;
                oConfig.ServerTempFolder = dbDetails.ServerTempFolder;
                oConfig.ServerDBFolder = dbDetails.ServerDbFolder;

                // getting a valid web server (for IIS)
                KeyValuePair<string, string> webDetails = new KeyValuePair<string, string>("", "");
                // The web server is chosen the same way among enabled rows with IsDBServer false,
                // counting WebUsers of the same industry code whose ServAdd matches its ServerIP;
                // ties are not broken by Id here. For WebApp the client's own industry code is
                // matched, and the winner's ServerIP and ApiBaseUri are then read by its Id.
                if (oConfig.RegType == RegistrationType.Timesheet)
                {
                    var serverItem = (
                                        from serv in Context.ServerDetails
                                        join usr in Context.WebUsers on new { IndustryCode = serv.IndustryCode, servAdd = serv.ServerIP.ToString().Trim() } equals new { IndustryCode = usr.IndustryCode, servAdd = usr.ServAdd.ToString().Trim() } into tmpSet
                                        where serv.IsDBServer == false && serv.IndustryCode.ToLower() == TIMESHEET.ToLower() && serv.isEnabled
                                        select new
                                        {
                                            ServerId = serv.Id,
                                            myCount = tmpSet.Count()
                                        }
                                ).OrderBy(sd => sd.myCount).ToList().FirstOrDefault();
                    if (serverItem != null)
                    {
                        webDetails = Context.ServerDetails.Where(x => x.Id == serverItem.ServerId).Select(x => new KeyValuePair<string, string>(x.ServerIP, x.ApiBaseUri)).FirstOrDefault();
                    }
                }
                else if (oConfig.RegType == RegistrationType.iOSSalesApp)
                {
                    var serverItem = (
                                        from serv in Context.ServerDetails
                                        join usr in Context.WebUsers on new { IndustryCode = serv.IndustryCode, servAdd = serv.ServerIP.ToString().Trim() } equals new { IndustryCode = usr.IndustryCode, servAdd = usr.ServAdd.ToString().Trim() } into tmpSet
                                        where serv.IsDBServer == false && serv.IndustryCode.ToLower() == IOSSALESAPP.ToLower() && serv.isEnabled
                                        select new
                                        {
                                            ServerId = serv.Id,
                                            myCount = tmpSet.Count()
                                        }
                                ).OrderBy(sd => sd.myCount).ToList().FirstOrDefault();
                    if (serverItem != null)
                    {
                        webDetails = Context.ServerDetails.Where(x => x.Id == serverItem.ServerId).Select(x => new KeyValuePair<string, string>(x.ServerIP, x.ApiBaseUri)).FirstOrDefault();
                    }
                }
                else if (oConfig.RegType == RegistrationType.WebApp)
                {
                    var serverItem = (
                                        from serv in Context.ServerDetails
                                        join usr in Context.WebUsers on new { IndustryCode = serv.IndustryCode, servAdd = serv.ServerIP.ToString().Trim() } equals new { IndustryCode = usr.IndustryCode, servAdd = usr.ServAdd.ToString().Trim() } into tmpSet
                                        where serv.IsDBServer == false && serv.IndustryCode.ToLower() == oConfig.IndustryCode.ToLower() && serv.isEnabled
                                        select new
                                        {
                                            ServerId = serv.Id,
                                            myCount = tmpSet.Count()
                                        }
                                ).OrderBy(sd => sd.myCount).ToList().FirstOrDefault();
                    if (serverItem != null)
                    {
                        webDetails = Context.ServerDetails.Where(x => x.Id == serverItem.ServerId).Select(x => new KeyValuePair<string, string>(x.ServerIP, x.ApiBaseUri)).FirstOrDefault();
                    }
                }
                // The starting pair of empty strings still being here means no web server was
                // found.
                if (webDetails.Key.Trim().Length == 0)
                {
                    oConfig.errMsg = string.Format("No Web Server config found, against Industry Code: {0} for client: {1}, which is marked as a '{2}' only client.", oConfig.IndustryCode, oConfig.LoginCode, oConfig.RegType.ToString());
                    return;
                }
                // NetworkDirectory later decides whether ConfigureClientWebDrive does anything,
                // and it is written to Webusers.
                oConfig.NetworkDirectory = ReadConfig(NETWORK_DIRECTORY);

                oConfig.WebServer = webDetails.Key;
                // A null ApiBaseUri is stored as empty so GetUpdateQueryForUser can trim it.
                oConfig.ApiBaseUri = webDetails.Value ?? "";

                // The industry code is compared lower-cased, e.g. pso or tim with ABC123 gives
                // "valsavex - ABC123", and net or hos gives "dealernet - ABC123". Any other code
                // stops with an error.
                switch (oConfig.IndustryCode.ToLower())
                {
                    case "pso":
                        oConfig.DBName = "valsavex - " + oConfig.LoginCode;
                        break;
                    case "net":
                    case "hos":
                        oConfig.DBName = "dealernet - " + oConfig.LoginCode;
                        break;
                    case TIMESHEET:
                        oConfig.DBName = "valsavex - " + oConfig.LoginCode;
                        break;
                    default:
                        // DBName is not set in this case; ConfigureClient stops on the message
                        // before any step uses it.
                        oConfig.errMsg = string.Format("Unconfigured Industry Code '{0}', Can't configure the database name.", oConfig.IndustryCode);
                        break;
                }
            }
            catch (Exception ex)
            {
                oConfig.errMsg = ex.Message;
            }
        }

        /// <summary>
        /// checks if the database going to be created doesn't exists already on database server
        /// </summary>
        /// <returns></returns>
        private void CheckIfDBIsNonExisting()
        {
            // Connects to master on the chosen instance and counts databases whose name equals
            // DBName; zero lets the run continue, while one or more sets errMsg so the later
            // RESTORE WITH REPLACE cannot overwrite an existing database.
            int countOfDbWithTheSameName = 0;
            try
            {
                using (SqlConnection conn = new SqlConnection(string.Format("Data Source={0};Initial Catalog='{1}';User Id={2};Password={3}", oConfig.DBDataSource, masterDBName, ReadConfig(REMOTE_USER), ReadConfig(REMOTE_PWD))))
                using (SqlCommand command = new SqlCommand())
                {
                    command.CommandText = @"SELECT COUNT(*) FROM [sys].[databases] WHERE Name = @name";
                    command.Parameters.AddWithValue("@name", oConfig.DBName ?? "");
                    command.Connection = conn;
                    conn.Open();
                    countOfDbWithTheSameName = (int)command.ExecuteScalar();
                    if (conn != null && conn.State != System.Data.ConnectionState.Closed)
                    {
                        conn.Close();
                    }
                }
                if (countOfDbWithTheSameName > 0)
                {
                    oConfig.errMsg = string.Format("DB '{0}', already exists on DB instance {1}. Can't continue", oConfig.DBName, oConfig.DBDataSource);
                    return;
                }

            }
            catch (Exception ex)
            {
                oConfig.errMsg = string.Format("Exception while chcking if DB Name '{0}', already exists on DB instance {1}. {2}", oConfig.DBName, oConfig.DBDataSource, ex.Message);
            }
        }

        /// <summary>
        /// backing up and copying blank database to a network location (file share) from which we will restore it (DB server can see the drive), and delete the source we pull from (to keep free tmp drive space)
        /// </summary>
        private void CopyAndMoveBlankDB()
        {
            try
            {
                // Has the source SQL server back up the blank template to a folder this machine
                // reaches through a share, then moves the file into the DB server's temp folder,
                // where CreateAndRestoreDB picks it up.
                string connectionName = "";
                string sourceConnectionString = "";

                // Timesheet and iOS sales app runs use their own template; other runs pick by
                // industry code compared upper-cased, with any unlisted code using the PSO
                // template.
                if (oConfig.RegType == RegistrationType.Timesheet)
                {
                    sourceConnectionString = ConfigurationManager.ConnectionStrings[Blank_DB_TIMESHEET].ConnectionString;
                }
                else if (oConfig.RegType == RegistrationType.iOSSalesApp)
                {
                    sourceConnectionString = ConfigurationManager.ConnectionStrings[Blank_DB_IOS_SALES_APP].ConnectionString;
                }
                else
                {
                    // getting a valid blank database web.config key to copy from
                    if (oConfig.IndustryCode.ToUpper() == "PSO")
                    {
                        connectionName = BLANK_DB_CODE_PSO;
                        sourceConnectionString = ConfigurationManager.ConnectionStrings[BLANK_DB_CODE_PSO].ConnectionString;
                    }
                    else if (oConfig.IndustryCode.ToUpper() == "HOS")
                    {
                        connectionName = BLANK_DB_CODE_HOS;
                        sourceConnectionString = ConfigurationManager.ConnectionStrings[BLANK_DB_CODE_HOS].ConnectionString;
                    }
                    else if (oConfig.IndustryCode.ToUpper() == "NET")
                    {
                        connectionName = BLANK_DB_CODE_NET;
                        sourceConnectionString = ConfigurationManager.ConnectionStrings[BLANK_DB_CODE_NET].ConnectionString;
                    }
                    else
                    {
                        connectionName = BLANK_DB_CODE_PSO;
                        sourceConnectionString = ConfigurationManager.ConnectionStrings[BLANK_DB_CODE_PSO].ConnectionString;
                    }
                }


                // Catches an entry whose value is blank; the message names the entry that was
                // looked up.
                if ((sourceConnectionString == null) || (sourceConnectionString.Trim().Length == 0))
                {
                    if (oConfig.RegType == RegistrationType.Timesheet)
                    {
                        oConfig.errMsg = string.Format("Connection details for Database : {0} not found. Can't continue.", Blank_DB_TIMESHEET);
                    }
                    else if (oConfig.RegType == RegistrationType.iOSSalesApp)
                    {
                        oConfig.errMsg = string.Format("Connection details for Database : {0} not found. Can't continue.", Blank_DB_IOS_SALES_APP);
                    }
                    else
                    {
                        oConfig.errMsg = string.Format("Connection details for Database : {0} not found. Can't continue.", connectionName);
                    }

                    return;
                }

                // creating a folder for configured client company/database
                oConfig.BlankDB_SourceLocation = ReadConfig(BLANK_DB_CREATE_BAK_LOCATION);
                if (oConfig.BlankDB_SourceLocation.Trim().Length == 0)
                {
                    oConfig.errMsg = "Temp Location Path where blank DB needs to be backed up is missing. Can't continue.";
                    return;
                }
                // A relative setting is resolved against this process's current directory, and a
                // trailing separator is added so a file name can be appended.
                oConfig.BlankDB_SourceLocation = Path.GetFullPath(oConfig.BlankDB_SourceLocation);
                if (!oConfig.BlankDB_SourceLocation.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    oConfig.BlankDB_SourceLocation += Path.DirectorySeparatorChar;
                }

                // this will be the data source we are backing up the db on
                string jobName = new SqlConnectionStringBuilder(sourceConnectionString).DataSource.ToString();
                if (jobName.Contains(@"\"))
                {
                    jobName = jobName.Substring(0, jobName.IndexOf(@"\"));
                }

                // copying a blank database onto the SQL server, changing windows abs path into network path
                string sqlFileSource = NetworkPath(jobName, oConfig.BlankDB_SourceLocation);
                if (!Directory.Exists(sqlFileSource))
                {
                    oConfig.errMsg = string.Format("Blank DB Temp Folder Doesn't Exist. Can't continue. I was unable to map path of '{0}', onto the network path of '{1}'.", oConfig.BlankDB_SourceLocation, sqlFileSource);
                    return;
                }
                // The backup file name gets a millisecond timestamp and a new GUID, so runs
                // writing to the same folder at once do not clash.
                oConfig.BlankDB_SourceLocation += string.Format("BlankDB_{0}_{1}.bak", String.Format("{0:ddMMMyyyyHHmmss.fff}", DateTime.Now), Guid.NewGuid());
                string NetworkSource = NetworkPath(jobName, oConfig.BlankDB_SourceLocation);
                using (SqlConnection conn = new SqlConnection(sourceConnectionString))
                {
                    string dbName = conn.Database;

                    using (SqlCommand command = new SqlCommand())
                    {
                        // BACKUP is run by the SQL server itself, so the disk path is the server's
                        // local one; the database name comes from the connection string's Initial
                        // Catalog, and the connection switches to master before the backup.
                        command.CommandText = string.Format(@"Backup database [{0}] to disk='{1}'", dbName.Replace("]", "]]"), oConfig.BlankDB_SourceLocation.Replace("'", "''"));
                        conn.Open();
                        conn.ChangeDatabase(masterDBName);
                        command.Connection = conn;
                        command.ExecuteNonQuery();
                    }
                }

                // The DB server's temp folder, stored as its local path, is turned into a share
                // path through DBServerFileIP and created if missing; ServerTempFolder keeps that
                // share form afterwards.
                oConfig.ServerTempFolder = NetworkPath(oConfig.DBServerFileIP, oConfig.ServerTempFolder);
                if (!Directory.Exists(oConfig.ServerTempFolder))
                {
                    Directory.CreateDirectory(oConfig.ServerTempFolder);
                }
                oConfig.ServerTempFullPath = Path.Combine(oConfig.ServerTempFolder, Path.GetFileName(oConfig.BlankDB_SourceLocation));

                // moving the backup file onto the DB server's temp folder
                File.Move(NetworkSource, oConfig.ServerTempFullPath);


            }
            catch (Exception ex)
            {
                oConfig.errMsg = string.Format("Error Occured While Backing & Copying Blank DB: {0}", ex.Message);
            }

            // even if it fails, regardless it should delete the source file.
            try
            {
                // Removes the backup if it is still at BlankDB_SourceLocation, the server-local
                // form of its path; after a successful move it is normally gone, and errors here
                // are ignored.
                if (oConfig.BlankDB_SourceLocation.Trim().Length > 0 && File.Exists(oConfig.BlankDB_SourceLocation))
                {
                    File.Delete(oConfig.BlankDB_SourceLocation);
                }
            }
            // ignoring exception for this
            catch (Exception)
            { }
        }

        /// <summary>
        /// The path by which this machine reaches a local path of the given server: its admin share
        /// (\\server\D$\folder) on Windows; elsewhere the servers' disks are this machine's, so the path itself.
        /// </summary>
        private static string NetworkPath(string server, string localPath)
        {
            // Worked case on Windows: server HOST and D:\tmp\ give \\HOST\D$\tmp\; every ':' in
            // the path is replaced, not only the drive one.
            if (Path.DirectorySeparatorChar != '\\')
            {
                return localPath;
            }
            return string.Format(@"\\{0}\{1}", server, localPath.Replace(":", "$"));
        }

        /// <summary>
        /// checking if provided login Code, is valid and unconfigured one
        /// </summary>
        /// <returns></returns>
        private string IsUnconfiguredClient(string LoginCode)
        {
            // Returns the text of true or false rather than a bool so the same string can carry an
            // error; ConfigureClient compares against true.ToString() and false.ToString(), so
            // those have to stay matched.
            var web = Context.WebUsers.Where(x => x.LoginCode == LoginCode);
            var webList = web.Select(x => new { x.ServAdd, x.DBId }).FirstOrDefault();

            if (webList == null)
            {
                return "Invalid Login Code, can't continue.";
            }
            // A value in either ServAdd or DBId counts as configured; only both empty counts as
            // unconfigured.
            if (webList.ServAdd.IsNullOrEmpty() && webList.DBId.IsNullOrEmpty())
                return true.ToString();
            else
                return false.ToString();
        }

        /// <summary>
        /// auxilliary method for query which converts bool to 0 or 1
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ConvertBoolForSQL(bool val)
        {
            // Used for bit columns written as literals into the SalesRepList inserts.
            if (val)
            {
                return "1";
            }
            return "0";
        }

        /// <summary>
        /// get app setting value from web config
        /// </summary>
        /// <param name="configKey"></param>
        /// <returns></returns>
        private string ReadConfig(string configKey)
        {
            string configVal = "";
            // Never returns null: a blank key or a missing setting gives an empty string, which
            // lets callers use Trim and Length directly.
            if (configKey.Trim().Length > 0)
            {
                configVal = ConfigurationManager.AppSettings[configKey];
            }
            if (configVal == null)
            {
                configVal = "";
            }
            return configVal;
        }
    }
}
