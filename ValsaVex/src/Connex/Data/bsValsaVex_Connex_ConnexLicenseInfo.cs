/*
 * A login's license purchase: counts of print and EFTPOS licenses bought, company key, error text
 * and a list of ConnexLicense entries that starts null.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Connex.Data
{
    public class ConnexLicenseInfo
    {
        public int PrintLicensesBought;
        public int EftposLicensesBought;
        public string ErrMsg = "";
        public string LoginCode = "";
        public string CompanyKey = "";
        public List<ConnexLicense> ConnexLicenses; 
    }

    /// <summary>
    /// One licensed machine: its client key, user, system login, IP, host, registration date and
    /// key, and who activated it.
    /// </summary>
    public class ConnexLicense
    {
        public int Id;
        public string ClientKey = "";
        public string UserId = "";
        public string SystemLoginId = "";
        public string MachineIP = "";
        public string AssignedHostName = "";
        public DateTime MachineRegisterationDate;
        public string LicenseActivatedBy = "";
        /// <summary>
        /// Both activation flags default to true, so a new ConnexLicense counts as activated for
        /// print and EFTPOS unless set otherwise.
        /// </summary>
        public bool EftposActivated=true;
        public bool PrintActivated=true;
        public string RegistrationKey = "";
    }
}
