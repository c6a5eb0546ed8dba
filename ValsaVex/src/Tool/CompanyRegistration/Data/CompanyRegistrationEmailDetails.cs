/*
 * Exposes the CC address for validation emails, read from the app settings key below, or an empty
 * string when that key is absent.
 */
using System.Configuration;

namespace ValsaVex.Tool.CompanyRegistration.Data
{
    public class CompanyRegistrationEmailDetails
    {
        //webConfig keys
        private const string Validation_MailCC = "UserReg.Email.Validation.CC";

        public static string ValidationEmailCC
        {
            get
            {
                return ConfigurationManager.AppSettings[Validation_MailCC] ?? "";
            }
        }


    }
}
