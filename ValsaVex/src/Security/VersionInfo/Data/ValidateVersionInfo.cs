/*
 * Result of a version check: validity and active flags, the requested app and version, and the
 * current release details.
 */
using System;
namespace ValsaVex.Security.VersionInfo.Data
{
    public class ValidateVersionInfo
    {
        public bool IsValid;
        public bool IsActive;
        public string ErrMsg = "";
        public string AppName = "";
        public string Version = "";
        public string DownloadLink = "";
        public string CurrentVersion = "";
    }
}
