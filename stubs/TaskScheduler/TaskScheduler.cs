// Stand-in for the TaskScheduler package (namespace Microsoft.Win32.TaskScheduler): the Windows Task
// Scheduler service can't be had here. Only what the ValsaVex library calls (MakeClientTask). The
// scheduler is this process: registered tasks live in memory under their folder, the task XML is read
// for its Exec actions, and Task.Run() starts each Exec command with its arguments as a local process
// without waiting (a .exe runs under mono), as the service would start it. The account and password
// given at registration are not used: the process runs as the current user.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskRunLevel { LUA, Highest }

    public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount, InteractiveTokenOrPassword }

    public enum TaskCreation { Create = 2, Update = 4, CreateOrUpdate = 6, Disable = 8, DontAddPrincipalAce = 0x10, IgnoreRegistrationTriggers = 0x20 }

    public class TaskService : IDisposable
    {
        // folder path -> task name -> registered task; shared by every TaskService of the process, as
        // the service is shared by its clients
        internal static readonly Dictionary<string, Dictionary<string, Task>> Registry = new Dictionary<string, Dictionary<string, Task>>(StringComparer.OrdinalIgnoreCase) { { "\\", new Dictionary<string, Task>(StringComparer.OrdinalIgnoreCase) } };

        public TaskService() { }

        /// <summary>
        /// All arguments are dropped in this stub, so it always works on this process's in-memory
        /// registry. The real package connects to the Task Scheduler service on the named server
        /// with the given credentials.
        /// </summary>
        public TaskService(string targetServer, string userName = null, string accountDomain = null, string password = null, bool forceV1 = false) { }

        public TaskFolder RootFolder { get { return new TaskFolder(this, "\\"); } }

        public TaskFolder GetFolder(string folderName)
        {
            string path = TaskFolder.Normalize(folderName);
            lock (Registry)
            {
                if (!Registry.ContainsKey(path)) throw new DirectoryNotFoundException("The task folder '" + folderName + "' does not exist.");
            }
            return new TaskFolder(this, path);
        }

        public TaskDefinition NewTask() { return new TaskDefinition(); }

        /// <summary>Reads a task's XML as the service does; its encoding declaration is not checked.</summary>
        public TaskDefinition NewTaskFromFile(string xmlFile)
        {
            var td = new TaskDefinition();
            td.XmlText = File.ReadAllText(xmlFile);
            return td;
        }

        public Task FindTask(string name, bool searchAllFolders = true)
        {
            lock (Registry)
            {
                foreach (var folder in Registry.OrderBy(f => f.Key.Length))
                {
                    if (!searchAllFolders && folder.Key != "\\") continue;
                    Task task;
                    if (folder.Value.TryGetValue(name, out task)) return task;
                }
            }
            return null;
        }

        public void Dispose() { }
    }

    public class TaskFolder
    {
        private readonly TaskService service;

        internal TaskFolder(TaskService service, string path)
        {
            this.service = service;
            Path = path;
        }

        public string Path { get; private set; }

        public string Name { get { return Path == "\\" ? "\\" : Path.Substring(Path.LastIndexOf('\\') + 1); } }

        public TaskFolderCollection SubFolders
        {
            get
            {
                lock (TaskService.Registry)
                {
                    string prefix = Path == "\\" ? "\\" : Path + "\\";
                    return new TaskFolderCollection(TaskService.Registry.Keys
                        .Where(k => k.Length > prefix.Length && k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && k.IndexOf('\\', prefix.Length) < 0)
                        .Select(k => new TaskFolder(service, k)).ToList());
                }
            }
        }

        public TaskFolder CreateFolder(string subFolderName)
        {
            string path = Normalize(Path == "\\" ? "\\" + subFolderName : Path + "\\" + subFolderName);
            lock (TaskService.Registry)
            {
                if (TaskService.Registry.ContainsKey(path)) throw new IOException("The task folder '" + path + "' already exists.");
                TaskService.Registry[path] = new Dictionary<string, Task>(StringComparer.OrdinalIgnoreCase);
            }
            return new TaskFolder(service, path);
        }

        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password = null, TaskLogonType logonType = TaskLogonType.S4U, string sddl = null)
        {
            var task = new Task(path, this.Path, definition);
            lock (TaskService.Registry)
            {
                var tasks = TaskService.Registry[this.Path];
                bool exists = tasks.ContainsKey(path);
                if (exists && (createType & TaskCreation.Update) == 0) throw new IOException("The task '" + path + "' already exists.");
                if (!exists && (createType & TaskCreation.Create) == 0) throw new FileNotFoundException("The task '" + path + "' does not exist.");
                tasks[path] = task;
            }
            return task;
        }

        internal static string Normalize(string folder)
        {
            string path = (folder ?? "").Replace('/', '\\').TrimEnd('\\');
            return path.Length == 0 ? "\\" : (path.StartsWith("\\") ? path : "\\" + path);
        }
    }

    public class TaskFolderCollection : IEnumerable<TaskFolder>
    {
        private readonly List<TaskFolder> folders;

        internal TaskFolderCollection(List<TaskFolder> folders) { this.folders = folders; }

        public int Count { get { return folders.Count; } }

        public TaskFolder this[string name]
        {
            get
            {
                var folder = folders.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(f.Path, name, StringComparison.OrdinalIgnoreCase));
                if (folder == null) throw new ArgumentException("No task folder named '" + name + "'.");
                return folder;
            }
        }

        public bool Exists(string folderName)
        {
            return folders.Any(f => string.Equals(f.Name, folderName, StringComparison.OrdinalIgnoreCase) || string.Equals(f.Path, folderName, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<TaskFolder> GetEnumerator() { return folders.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TaskDefinition
    {
        private static readonly XNamespace ns = "http://schemas.microsoft.com/windows/2004/02/mit/task";

        public TaskDefinition()
        {
            Principal = new TaskPrincipal();
            Actions = new List<Action>();
        }

        public TaskPrincipal Principal { get; private set; }

        public List<Action> Actions { get; private set; }

        /// <summary>The task's XML; setting it loads the principal's run level and the Exec actions.</summary>
        public string XmlText
        {
            get { return xmlText; }
            set
            {
                // Only the Exec actions and the RunLevel are read here. The real package loads the
                // whole definition, including triggers, settings and other action types, which
                // this stub drops.
                XDocument doc = XDocument.Parse(value);
                Actions.Clear();
                foreach (XElement exec in doc.Descendants(ns + "Actions").Elements(ns + "Exec"))
                {
                    Actions.Add(new ExecAction((string)exec.Element(ns + "Command"), (string)exec.Element(ns + "Arguments"), (string)exec.Element(ns + "WorkingDirectory")));
                }
                string runLevel = (string)doc.Descendants(ns + "RunLevel").FirstOrDefault();
                Principal.RunLevel = runLevel == "HighestAvailable" ? TaskRunLevel.Highest : TaskRunLevel.LUA;
                xmlText = value;
            }
        }
        private string xmlText;
    }

    public class TaskPrincipal
    {
        public TaskRunLevel RunLevel { get; set; }
    }

    public abstract class Action
    {
    }

    public class ExecAction : Action
    {
        public ExecAction() { }

        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    public class Task
    {
        internal Task(string name, string folder, TaskDefinition definition)
        {
            Name = name;
            Folder = folder;
            Definition = definition;
        }

        public string Name { get; private set; }

        public string Folder { get; private set; }

        public string Path { get { return Folder == "\\" ? "\\" + Name : Folder + "\\" + Name; } }

        public TaskDefinition Definition { get; private set; }

        /// <summary>
        /// Starts every Exec action as a local process and returns without waiting for it; a .exe is
        /// started by mono.
        /// </summary>
        public RunningTask Run(params string[] parameters)
        {
            // The parameters are ignored in this stub. The real Run passes them to the task, where
            // they fill the $(Arg0) to $(Arg32) placeholders of its actions.
            var running = new RunningTask(this);
            foreach (ExecAction exec in Definition.Actions.OfType<ExecAction>())
            {
                string arguments = exec.Arguments ?? "";
                var start = new ProcessStartInfo { UseShellExecute = false };
                if (exec.Path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) && System.IO.Path.DirectorySeparatorChar == '/')
                {
                    start.FileName = "mono";
                    start.Arguments = "\"" + exec.Path + "\" " + arguments;
                }
                else
                {
                    start.FileName = exec.Path;
                    start.Arguments = arguments;
                }
                start.WorkingDirectory = string.IsNullOrEmpty(exec.WorkingDirectory) ? System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(exec.Path)) : exec.WorkingDirectory;
                running.Processes.Add(Process.Start(start));
            }
            return running;
        }
    }

    public class RunningTask
    {
        internal RunningTask(Task task)
        {
            Task = task;
            Processes = new List<Process>();
        }

        public Task Task { get; private set; }

        /// <summary>The processes the run started (not a member of the real package).</summary>
        public List<Process> Processes { get; private set; }

        /// <summary>
        /// Here this is the id of the first action's process, or 0 when no Exec action started. In
        /// the real package it is the id of the engine process that hosts the running task.
        /// </summary>
        public uint EnginePID { get { return Processes.Count == 0 ? 0u : (uint)Processes[0].Id; } }
    }
}
