/*
 * Starts the client configuration console program for one login code through the Windows Task
 * Scheduler on this machine. ConfigureNewClient checks the program path and credentials, fills an
 * XML task definition through CreateTaskFile and writes it to a temporary file. It then connects
 * to the scheduler with the given account and registers the definition as ConfigureClient_
 * followed by the code, in a task folder it creates on first use. Finally it runs the task at once
 * and deletes the temporary file. The task has no triggers, so it only runs when started this way
 * or by hand. Errors come back as text, and an empty string means the task was registered.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using Microsoft.Win32.TaskScheduler;


namespace ValsaVex.Tool.ConfigureNewClients
{
    public class MakeClientTask
    {
        public string ClientCode { get; set; }
        public string ClientAppPath { get; set; }
        public string ClientDomain { get; set; }
        public string ClientUserName { get; set; }
        public string ClientPassword { get; set; }
        public string ClientTaskName { get; set; }
        public string RegType { get; set; }

        /// <summary>
        /// Only registrationType and clientcode are required; the other values take defaults here
        /// and are checked by ConfigureNewClient, not by the constructor.
        /// </summary>
        public MakeClientTask(string registrationType, string clientcode, string clientapppath = @"c:\\temp\\callme.bat", string clientdomain = ".", string clientusername = "administrator", string clientpassword = "<password>", string clienttaskname = "ConfigureClientTasks")
        {
            this.ClientCode = clientcode;
            this.ClientAppPath = clientapppath;
            this.ClientDomain = clientdomain;
            this.ClientUserName = clientusername;
            this.ClientPassword = clientpassword;
            this.ClientTaskName = clienttaskname;
            this.RegType = registrationType;
        }

        public string ConfigureNewClient()
        {

            string error = "";

            // The hh pattern is the 12-hour clock, so morning and afternoon runs at the same clock
            // reading produce the same name; the delete below clears any leftover file of that
            // name.
            string sTaskFileName = "TaskTemplate_" + string.Format("{0:ddMMMyyyyhhmmss}", DateTime.Now) + ".xml";           

            string machine = System.Environment.MachineName;
            // One task per client: clientcode ABC gives ConfigureClient_ABC, and a repeat for ABC
            // updates that task instead of adding a new one.
            string taskname = string.Format("ConfigureClient_{0}", ClientCode);

            try
            {
                string configureclientapp = this.ClientAppPath;

                string domain = this.ClientDomain;
                string username = this.ClientUserName;
                string password = this.ClientPassword;
                string taskFolder = this.ClientTaskName;

                // These checks return at the first failure, before anything is written or
                // registered; a null value would throw on Trim and be reported through the catch.
                if (configureclientapp.Trim().Length == 0)
                {
                    return "Configure new Client Console application path not set currently. Can't setup the client.";
                }

                if (!File.Exists(configureclientapp))
                {
                    return "Unable to run the Configure new Client Console application since the path was not accessible for file '" + configureclientapp + "'.";
                }

                if (username.Trim().Length == 0)
                {
                    return "Unable to run the Configure new Client Console application since Login Name is not configured for task creation.";
                }

                if (password.Trim().Length == 0)
                {
                    return "Unable to run the Configure new Client Console application since Login crendetials are not configured for task creation.";
                }

                string sPath = Path.Combine(Path.GetTempPath(), sTaskFileName);

                if (File.Exists(sPath)) { File.Delete(sPath); }

                // The XML is built from placeholders, not read from sPath; it is written to sPath
                // next so NewTaskFromFile can load it.
                string confign = CreateTaskFile(sPath, machine, username, ClientCode, taskname, configureclientapp, RegType);

                // append false truncates any file that already has this name.
                using (StreamWriter sr = new StreamWriter(sPath, false))
                {
                    sr.Write(confign);
                    sr.Flush();
                    sr.Close();
                }

                // Connects with the same account the task will run under; domain is used only for
                // this connection, not for the registration below.
                using (TaskService ts = new TaskService(machine, username, domain, password))
                {
                    // The folder named by ClientTaskName sits directly under the scheduler root
                    // and groups all client tasks.
                    TaskFolder mainclientfunctionsFld = ts.GetFolder("\\");

                    if (!mainclientfunctionsFld.SubFolders.Exists(taskFolder))
                    {
                        mainclientfunctionsFld = mainclientfunctionsFld.CreateFolder(taskFolder);
                    }
                    else
                    {
                        mainclientfunctionsFld = mainclientfunctionsFld.SubFolders[taskFolder];
                    }

                    // The run level of the loaded definition is raised to Highest, whatever the
                    // XML says.
                    TaskDefinition td = ts.NewTaskFromFile(sPath);
                    td.Principal.RunLevel = TaskRunLevel.Highest;

                    // CreateOrUpdate replaces an existing task of the same name; the password
                    // logon stores the account credentials with the task so it can run without an
                    // interactive session.
                    mainclientfunctionsFld.RegisterTaskDefinition(taskname, td, TaskCreation.CreateOrUpdate, username, password, TaskLogonType.Password);


                    // The search includes subfolders, because the task sits in the client folder
                    // rather than the root; a null result skips the run and still returns an empty
                    // error.
                    Microsoft.Win32.TaskScheduler.Task t = ts.FindTask(taskname, true);
                    if (t != null)
                    {
                        // Run starts the task and returns without waiting for the console program
                        // to finish.
                        t.Run();
                    }
                }

                //Delete the temp file:
                if (File.Exists(sPath))
                {
                    // A failure to remove the temporary file is ignored, so it cannot turn a
                    // started task into a reported error.
                    try
                    {
                        File.Delete(sPath);
                    }
                    catch (Exception ex)
                    {
                        //do nothing.
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers scheduler connection, registration and file errors; only ex.Message is
                // kept.
                error = string.Format("Following exception occurred while trying to configure New Client with LoginCode as '{0}: {1}", ClientCode, ex.Message);
            }

            return error;
        }

        /// <summary>
        /// Returns the task XML with its placeholders filled by plain string replacement, inserting
        /// each value exactly as given.
        /// </summary>
        private string CreateTaskFile(string filePath, string machineName, string userName, string loginCode, string taskName, string configureNewClientAppPath, string regType)
        {
            string MACHINE_NAME_key = "@@machineName@@";
            string USER_NAME_key = "@@userName@@";
            string LOGIN_CODE_key = "@@loginCode@@";
            string TASK_NAME_key = "@@taskName@@";
            string CONFIGURE_CLIENT_APP_PATH_key = "@@configureClientAppPath@@";
            string REG_TYPE_key = "@@regType@@";
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-16\"?>");
            sb.AppendLine("<Task version=\"1.2\" xmlns=\"http://schemas.microsoft.com/windows/2004/02/mit/task\">");
            sb.AppendLine("  <RegistrationInfo>");
            sb.AppendLine("    <Date>2016-04-18T16:25:59.7452721</Date>");
            sb.AppendLine("    <Author>@@machineName@@\\@@userName@@</Author>");
            sb.AppendLine("    <Description>Configure New Client Scheduled Task @@loginCode@@.</Description>");
            sb.AppendLine("    <URI>\\ConfigureClient@@loginCode@@</URI>");
            sb.AppendLine("  </RegistrationInfo>");
            // With no triggers, the task never starts on a schedule.
            sb.AppendLine("  <Triggers />");
            sb.AppendLine("  <Principals>");
            sb.AppendLine("    <Principal id=\"Author\">");
            sb.AppendLine("      <LogonType>Password</LogonType>");
            sb.AppendLine("      <RunLevel>HighestAvailable</RunLevel>");
            sb.AppendLine("    </Principal>");
            sb.AppendLine("  </Principals>");
            sb.AppendLine("  <Settings>");
            // Parallel lets several runs of this task overlap.
            sb.AppendLine("    <MultipleInstancesPolicy>Parallel</MultipleInstancesPolicy>");
            // These settings block a start, or stop a running task, while the machine is on
            // battery power.
            sb.AppendLine("    <DisallowStartIfOnBatteries>true</DisallowStartIfOnBatteries>");
            sb.AppendLine("    <StopIfGoingOnBatteries>true</StopIfGoingOnBatteries>");
            sb.AppendLine("    <AllowHardTerminate>true</AllowHardTerminate>");
            sb.AppendLine("    <StartWhenAvailable>false</StartWhenAvailable>");
            sb.AppendLine("    <RunOnlyIfNetworkAvailable>false</RunOnlyIfNetworkAvailable>");
            sb.AppendLine("    <IdleSettings>");
            sb.AppendLine("      <StopOnIdleEnd>true</StopOnIdleEnd>");
            sb.AppendLine("      <RestartOnIdle>false</RestartOnIdle>");
            sb.AppendLine("    </IdleSettings>");
            sb.AppendLine("    <AllowStartOnDemand>true</AllowStartOnDemand>");
            sb.AppendLine("    <Enabled>true</Enabled>");
            sb.AppendLine("    <Hidden>false</Hidden>");
            sb.AppendLine("    <RunOnlyIfIdle>false</RunOnlyIfIdle>");
            sb.AppendLine("    <WakeToRun>false</WakeToRun>");

            sb.AppendLine("    <ExecutionTimeLimit>PT72H</ExecutionTimeLimit>");//72 hours Limit

            // 7 is the scheduler's default task priority.
            sb.AppendLine("    <Priority>7</Priority>");
            sb.AppendLine("  </Settings>");
            sb.AppendLine("  <Actions Context=\"Author\">");
            sb.AppendLine("    <Exec>");
            sb.AppendLine("      <Command>@@configureClientAppPath@@</Command>");
            // The console program receives login code, task name and registration type as three
            // space-separated arguments, for example ABC ConfigureClient_ABC Timesheet; a value
            // containing a space would split into extra arguments.
            sb.AppendLine("      <Arguments>@@loginCode@@ @@taskName@@ @@regType@@</Arguments>");
            sb.AppendLine("    </Exec>");
            sb.AppendLine("  </Actions>");
            sb.AppendLine("</Task>");

            // Each placeholder is replaced wherever it occurs, so the login code lands in
            // Description, URI and Arguments alike.
            return sb.ToString().Replace(MACHINE_NAME_key, machineName).Replace(USER_NAME_key, userName)
                                 .Replace(LOGIN_CODE_key, loginCode)
                                 .Replace(TASK_NAME_key, taskName)
                                 .Replace(CONFIGURE_CLIENT_APP_PATH_key, configureNewClientAppPath)
                                .Replace(REG_TYPE_key,regType);
        }
    }
}
