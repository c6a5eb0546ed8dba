/*
 * A client's registration status: deactivation, license and IP-change flags, an error message,
 * version details and lists of warnings and configured licenses, all starting non-null.
 */
using System.Collections.Generic;
using ValsaVex.Security.VersionInfo.Data;

namespace ValsaVex.Connex.Data
{
    public class ClientRegStatusInfo
    {
        public bool IsDeactivated;
        public string ErrMsg = "";
        public bool LicenseInfoExist;
        public bool IPChanged;
        public ValidateVersionInfo VersionDetails = new ValidateVersionInfo();
        public List<string> WarningMsgs=new List<string>(); 

        public List<string> ConfiguredLicenses = new List<string>(); 
    }


}
