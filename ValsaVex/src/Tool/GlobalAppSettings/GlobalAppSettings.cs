/*
 * Exposes application settings as static read-only properties, each reading one key from
 * ConfigurationManager.AppSettings on every access, with nothing cached. When a key is missing or
 * blank, the property returns a built-in fallback instead, so callers never receive null. Some
 * fallbacks are empty strings, some are fixed host, mail or link values, and one is a default date
 * parsed into a DateTime. Renaming a key string here changes which configuration entry is read,
 * while callers keep using the property name.
 */
using System;
using System.Configuration;

namespace ValsaVex.Tool.GlobalAppSettings
{
    public static class GlobalAppSettings
    {
        /// <summary>
        /// Parsed with Convert.ToDateTime when the setting is absent; the year-month-day layout is
        /// read the same way whatever the current culture's date order.
        /// </summary>
        public const string defaultExtractedCutOffDate = "2015-11-05";

        public static DateTime ExtractedCutoffDate
        {
            get
            {
                string extractedCutoffDatevalue = "ExtractedCutoffDate";
                string extractedDateValue = ConfigurationManager.AppSettings[extractedCutoffDatevalue];
                DateTime extractedDate;
                // Only a missing or empty value falls back. A value of spaces or an unparseable
                // date goes to Convert.ToDateTime, which throws FormatException on every read. The
                // result has DateTimeKind Unspecified.
                if (string.IsNullOrEmpty(extractedDateValue))
                    extractedDate = Convert.ToDateTime(defaultExtractedCutOffDate);
                else
                    extractedDate = Convert.ToDateTime(extractedDateValue);
                return extractedDate;
            }
       }
        public static string PlantemplateRestriction
        {
            get
            {
                string plantemplateRestriction = "Valsavex.Plantemplate.Restriction";
                string plantemplateSettings = ConfigurationManager.AppSettings[plantemplateRestriction];

                // Whitespace-only values count as unset, so callers get an empty string rather
                // than null or spaces, and a simple emptiness check tells whether a restriction is
                // configured.
                if (string.IsNullOrWhiteSpace(plantemplateSettings))
                {
                    return "";
                }
                return plantemplateSettings;
            }
        }

        public static string IOSApplicationresetpasswordSubjectLine
        {
            get
            {
                string iosApplicationresetpasswordsubjectline = "ios.application.resetpasswordsubjectline";
                string iosApplicationresetpasswordsubjectlineSettings = ConfigurationManager.AppSettings[iosApplicationresetpasswordsubjectline];

                if (string.IsNullOrWhiteSpace(iosApplicationresetpasswordsubjectlineSettings))
                {
                    return "reset your password !....";
                }
                return iosApplicationresetpasswordsubjectlineSettings;
            }
        }

        public static string IOSApplicationhelpPasswordResetLink
        {
            get
            {
                string iosApplicationhelpresetpasswordsubjectline = "ios.application.resetpasswordlink";
                string iosApplicationhelpresetpasswordsubjectlineSettings = ConfigurationManager.AppSettings[iosApplicationhelpresetpasswordsubjectline];

                if (string.IsNullOrWhiteSpace(iosApplicationhelpresetpasswordsubjectlineSettings))
                {
                    // The fallback is a composite format string with one {0} placeholder, so
                    // string.Format on it needs one argument; a configured value replaces it
                    // wholesale.
                    return "http://appforms.example/ios/IOSUserPasswordreset?webformkeyrequest={0}";
                }
                return iosApplicationhelpresetpasswordsubjectlineSettings;
            }
        }

        public static string IOSApplicationsupportEmailCaptionName
        {
            get
            {
                string iosApplicationhelpsupportcaptionname = "ios.application.supportlabelcaptionemail";
                string iosApplicationhelpsupportcaptionnameSettings = ConfigurationManager.AppSettings[iosApplicationhelpsupportcaptionname];

                if (string.IsNullOrWhiteSpace(iosApplicationhelpsupportcaptionnameSettings))
                {
                    return "support";
                }
                return iosApplicationhelpsupportcaptionnameSettings;
            }
        }


        public static string IOSApplicationNoResponseEmail
        {
            get
            {
                string iosApplicationnoresponseemail = "ios.application.noresponseemail";
                string iosApplicationnoresponseemailSettings = ConfigurationManager.AppSettings[iosApplicationnoresponseemail];

                if (string.IsNullOrWhiteSpace(iosApplicationnoresponseemailSettings))
                {
                    // Fallback no-reply sender used when the key is unset.
                    return "no-reply@mail.example";
                }
                return iosApplicationnoresponseemailSettings;
            }
        }

        public static string SmtpEmailServerAddress
        {
            get
            {
                string emailServerAddress = "ExchangeServer";
                string emailServerAddressSettings = ConfigurationManager.AppSettings[emailServerAddress];

                if (string.IsNullOrWhiteSpace(emailServerAddressSettings))
                {
                    // Fallback host used whenever the key is unset; EmailHelper.SmtpServerAddress
                    // returns this property.
                    return "203.0.113.10";
                }
                return emailServerAddressSettings;
            }
        }

        public static string GlobalSenderEmailAddress
        {
            get
            {
                string globalSenderEmailAddress = "GlobalSenderEmail";
                string globalSenderEmailAddressSettings = ConfigurationManager.AppSettings[globalSenderEmailAddress];

                if (string.IsNullOrWhiteSpace(globalSenderEmailAddressSettings))
                {
                    // Default sender when GlobalSenderEmail is unset; EmailHelper.GlobalSender
                    // returns it unchanged.
                    return "dev@mail.example";
                }
                return globalSenderEmailAddressSettings;
            }
        }

        public static string CarrierRevenueRestriction
        {
            get
            {
                string carrierrevenuerestriction = "Valsavex.CarrierRevenue.RestrictionMapping";
                string carrierrevenuerestrictionSettings = ConfigurationManager.AppSettings[carrierrevenuerestriction];

                if (string.IsNullOrWhiteSpace(carrierrevenuerestrictionSettings))
                {
                    // Same blank-to-empty rule as PlantemplateRestriction; the mapping text is
                    // returned raw, and any parsing of it is left to the caller.
                    return "";
                }
                return carrierrevenuerestrictionSettings;
            }
        }

        public static string TimeSheetImageService
        {
            get
            {
                string timesheetimageservice = "ValsaVex.TimeSheetImageService.Url";
                string timesheetimageserviceSettings = ConfigurationManager.AppSettings[timesheetimageservice];

                if (string.IsNullOrWhiteSpace(timesheetimageserviceSettings))
                {
                    // An unset service URL comes back as an empty string, so an emptiness check
                    // tells whether one is configured.
                    return "";
                }
                return timesheetimageserviceSettings;
            }
        }

        public static string ClientCreationMachineUserName
        {
            get
            {
                string clientcreationmachineusername = "ValsaVex.ClientCreation.UserName";
                string clientcreationmachineusernameSettings = ConfigurationManager.AppSettings[clientcreationmachineusername];

                if (string.IsNullOrWhiteSpace(clientcreationmachineusernameSettings))
                {
                    // User name and password are read as plain application settings and both fall
                    // back to empty strings, so an unset pair is two empty values, never null.
                    return "";
                }
                return clientcreationmachineusernameSettings;
            }
        }

        public static string ClientCreationMachineUserPassword
        {
            get
            {
                string clientcreationmachineuserpass = "ValsaVex.ClientCreation.UserPassword";
                string clientcreationmachineuserpassSettings = ConfigurationManager.AppSettings[clientcreationmachineuserpass];

                if (string.IsNullOrWhiteSpace(clientcreationmachineuserpassSettings))
                {
                    return "";
                }
                return clientcreationmachineuserpassSettings;
            }
        }

        public static string ClientCreationMachineDomainName
        {
            get
            {
                string clientcreationmachinedomainname = "ValsaVex.ClientCreation.DomainName";
                string clientcreationmachinedomainNameSettings = ConfigurationManager.AppSettings[clientcreationmachinedomainname];

                if (string.IsNullOrWhiteSpace(clientcreationmachinedomainNameSettings))
                {
                    // Falls back to a single dot, unlike the user name and password, which fall
                    // back to empty.
                    return ".";
                }
                return clientcreationmachinedomainNameSettings;
            }
        }

        public static string ClientCreationApplicationPath
        {
            get
            {
                // The local variable name is reused from the domain property, but the key read
                // here is the application path key; the fallback is also a single dot.
                string clientcreationmachinedomainname = "ValsaVex.ClientCreation.ApplicationPath";
                string clientcreationapplicationPathSettings = ConfigurationManager.AppSettings[clientcreationmachinedomainname];

                if (string.IsNullOrWhiteSpace(clientcreationapplicationPathSettings))
                {
                    return ".";
                }
                return clientcreationapplicationPathSettings;
            }
        }
    }
}
