/*
 * Holds the application names found, or an error message when the lookup failed.
 */
using System.Collections.Generic;
namespace ValsaVex.Security.VersionInfo.Data
{
    class AppNamesInfo
    {
        public List<string> AppnNames = new List<string>();
        public string ErrMsg = "";
    }
}
