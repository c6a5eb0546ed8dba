using System;
using ValsaVex.Tool.CompanyRegistration.Entity;
using ValsaVex.Tool.ConfigureNewClients;

namespace ValsaVex.ConfigureClient
{
    /// <summary>
    /// Started by the scheduled task MakeClientTask registers on account activation, with the task's
    /// arguments: login code, task name, registration type. Provisions the client (ConfigureClient
    /// reports success or failure by e-mail itself); exits 1 when it failed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ConfigureClient.exe <loginCode> <taskName> <registrationType>");
                return 2;
            }
            var regType = (RegistrationType)Enum.Parse(typeof(RegistrationType), args[2], true);
            DBConfigureDetails result = new ConfigureNewClientDataManager().ConfigureClient(args[0], regType);
            if (result.errMsg.Length > 0)
            {
                Console.Error.WriteLine(result.errMsg);
                return 1;
            }
            return 0;
        }
    }
}
