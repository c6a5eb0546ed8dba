// Stand-in for the MYOB AccountRight API SDK: configuration, credentials, errors and the local
// store that replaces the AccountRight web service. Written from the ValsaVex library's calls.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MYOB.AccountRight.SDK.Contracts;
using Newtonsoft.Json;

namespace MYOB.AccountRight.SDK
{
    public interface IApiConfiguration
    {
        string ClientId { get; }
        string ClientSecret { get; }
        string RedirectUrl { get; }
        string ApiBaseUrl { get; }
    }

    public class ApiConfiguration : IApiConfiguration
    {
        public ApiConfiguration(string clientId, string clientSecret, string redirectUrl)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            RedirectUrl = redirectUrl;
            ApiBaseUrl = "https://api.myob.com/accountright";
        }

        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        public string RedirectUrl { get; private set; }
        public string ApiBaseUrl { get; private set; }
    }

    /// <summary>Holds the OAuth keys of the signed-in MYOB account.</summary>
    public class SimpleOAuthKeyService
    {
    }

    public class CompanyFileCredentials
    {
        public CompanyFileCredentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; private set; }
        public string Password { get; private set; }
    }

    /// <summary>Raised when the service refuses a request (validation, not found, conflict, login).</summary>
    public class ApiOperationException : Exception
    {
        public ApiOperationException(string message) : base(message) { }
    }

    /// <summary>
    /// The local replacement of the AccountRight service. Folder: app setting "MYOB.LocalStore"
    /// (default: %TEMP%/myob-localstore). companyfiles.json lists the company files with their
    /// login; each company file keeps one JSON file per entity type in a folder named by its Id.
    /// </summary>
    public static class LocalStore
    {
        internal static readonly object Sync = new object();

        public static string Root
        {
            get
            {
                var root = ConfigurationManager.AppSettings["MYOB.LocalStore"];
                if (string.IsNullOrWhiteSpace(root))
                    root = Path.Combine(Path.GetTempPath(), "myob-localstore");
                return root;
            }
        }

        internal class CompanyFileEntry
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
        }

        /// <summary>Creates a company file (what signing up for one at MYOB would do) and returns it.</summary>
        public static CompanyFile AddCompanyFile(string name, string username, string password)
        {
            lock (Sync)
            {
                var files = ReadFile<CompanyFileEntry>(Path.Combine(Root, "companyfiles.json"));
                var entry = new CompanyFileEntry { Id = Guid.NewGuid(), Name = name, Username = username, Password = password };
                files.Add(entry);
                WriteFile(Path.Combine(Root, "companyfiles.json"), files);
                return ToCompanyFile(entry);
            }
        }

        internal static List<CompanyFile> CompanyFiles()
        {
            lock (Sync)
            {
                return ReadFile<CompanyFileEntry>(Path.Combine(Root, "companyfiles.json")).Select(ToCompanyFile).ToList();
            }
        }

        static CompanyFile ToCompanyFile(CompanyFileEntry e)
        {
            return new CompanyFile { Id = e.Id, Name = e.Name, Uri = new Uri("https://api.myob.com/accountright/" + e.Id) };
        }

        /// <summary>Checks the company file exists and the login matches, as the service does on every call.</summary>
        internal static void Authenticate(CompanyFile cf, CompanyFileCredentials credentials)
        {
            if (cf == null) throw new ArgumentNullException("cf");
            CompanyFileEntry entry;
            lock (Sync)
            {
                entry = ReadFile<CompanyFileEntry>(Path.Combine(Root, "companyfiles.json")).FirstOrDefault(e => e.Id == cf.Id);
            }
            if (entry == null)
                throw new ApiOperationException(string.Format("(404) Not Found: company file {0} does not exist", cf.Id));
            if (credentials == null || !string.Equals(entry.Username ?? "", credentials.Username ?? "", StringComparison.OrdinalIgnoreCase)
                || (entry.Password ?? "") != (credentials.Password ?? ""))
                throw new ApiOperationException("(401) Unauthorized: the company file user name or password is incorrect");
        }

        internal static List<T> Load<T>(Guid companyFileId)
        {
            lock (Sync)
            {
                return ReadFile<T>(EntityPath(companyFileId, typeof(T)));
            }
        }

        internal static void Save<T>(Guid companyFileId, List<T> items)
        {
            lock (Sync)
            {
                WriteFile(EntityPath(companyFileId, typeof(T)), items);
            }
        }

        static string EntityPath(Guid companyFileId, Type type)
        {
            return Path.Combine(Root, companyFileId.ToString(), type.Name + ".json");
        }

        static List<T> ReadFile<T>(string path)
        {
            if (!File.Exists(path)) return new List<T>();
            return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) ?? new List<T>();
        }

        static void WriteFile<T>(string path, List<T> items)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(items, Formatting.Indented));
            if (File.Exists(path)) File.Delete(path);
            File.Move(tmp, path);
        }

        internal static T Clone<T>(T item)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(item));
        }
    }
}
