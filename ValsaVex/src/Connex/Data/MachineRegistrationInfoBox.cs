/*
 * The result of a machine registration request: an already-registered flag, error text, login,
 * client and registration keys, host name, IP and license details.
 */
using System.Collections.Generic;

namespace ValsaVex.Connex.Data
{
    public class MachineRegistrationInfoBox
    {
        public bool AlreadyRegisterd;
        public string ErrMsg = "";
        public string LoginCode = "";
        public string ClientKey = "";
        public string RegistrationKey = "";
        public string HostName = "";
      
        public string RegisteredMachineIP = "";
        public List<string> LicenseDetails = new List<string>();
    }
}
