/*
 * Groups login and CPUserId credentials, client, company and registration keys, the system login
 * name and machine IP, requested license types, the application version and a flag to deactivate a
 * previous registration.
 */
namespace ValsaVex.Connex.Data
{
    public class ConnexMachineCredentials
    {
        public string LoginCode { get; set; }

        public string LoginPassword { get; set; }

        public string ClientKey { get; set; }

        public string CPUserId { get; set; }

        public string CPUserPassword { get; set; }

        public string SystemLoginName { get; set; }

        public string MachineIP { get; set; }

        public string CompanyKey { get; set; }

        public string RegistrationKey { get; set; }

        public bool DeactivatePrevRegistration { get; set; }

        public string[] LicenseType { get; set; }

        public string ApplicationVersion { get; set; }
    }
}
