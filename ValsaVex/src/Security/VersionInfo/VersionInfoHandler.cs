/*
 * Answers version queries against the VersionInfo table. One method lists distinct application
 * names, the other classifies a requested app version as valid and active. Whenever the request is
 * not both valid and active, it also reports the current active release's version and download
 * link. Both methods catch every exception and return a result object carrying ErrMsg instead of
 * throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValsaVex.Security.VersionInfo.Data;
namespace ValsaVex.Security.VersionInfo
{
    class VersionInfoHandler : DataManager
    {
        private SecurityDataManager securityManager;
        private string logScreen = "VersionInfo";

        public VersionInfoHandler()
        {
            securityManager = new SecurityDataManager();
        }

        public AppNamesInfo GetAppNames()
        {
            try
            {
                AppNamesInfo info = new AppNamesInfo();
                // Names are lower-cased before Distinct, so "App" and "app" collapse into one
                // entry.
                info.AppnNames = Context.VersionInfo.Select(x => x.AppName.ToLower()).Distinct().ToList();
                return info;
            }
            catch (Exception)
            {
                // On failure the caller gets an empty name list plus the message, never an
                // exception.
                return new AppNamesInfo { ErrMsg = "Exception when trying to fetch Application Names." };
            }
        }

        public ValidateVersionInfo ValidateApplicationVersion(string appName, string version)
        {

            // The request values are copied into the result first, so they are present even when
            // an exception occurs later.
            ValidateVersionInfo vinfo = new ValidateVersionInfo { AppName = appName, Version = version };
            try
            {
                // Name and version compare case-insensitively, and rows released after today are
                // excluded, so a future release counts as unknown.
                List<ValsaVex.Security.VersionInfo.Data.VersionInfo> vinfos = Context.VersionInfo.Where(x => x.AppName.ToLower() == appName.ToLower() && x.ReleaseDate <= DateTime.Today && x.AppVersion.ToLower() == version.ToLower()).ToList();
                // No row matches, so the request is neither active nor valid. The current release
                // is still looked up so the caller can be sent to it.
                if (vinfos.Count == 0)//version does not exists i.e. can not validate
                {
                    vinfo.IsActive = false;
                    vinfo.IsValid = false;
                    // A null ValidTill is replaced by today plus 7 days, so open-ended releases
                    // always pass the expiry test. With no ordering, any matching active row may
                    // be returned.
                    ValsaVex.Security.VersionInfo.Data.VersionInfo v = Context.VersionInfo.FirstOrDefault(x => x.IsActive && x.AppName.ToLower() == appName.ToLower() && x.ReleaseDate <= DateTime.Today && (x.ValidTill ?? DateTime.Today.AddDays(7)) >= DateTime.Today);
                    if (v != null)
                    {
                        vinfo.DownloadLink = v.DownloadLink;
                        vinfo.CurrentVersion = v.AppVersion;
                    }
                }
                else
                {
                    // A null ValidTill counts as not expired. The active test and the expiry test
                    // are counted separately over all matching rows. For example, with row A
                    // active but expired yesterday and row B inactive with no ValidTill, both
                    // counts are 1, so the result is valid and active.
                    if (vinfos.Count > 0 && vinfos.Count(x => x.IsActive) > 0 && vinfos.Count(x => (x.ValidTill ?? DateTime.Today) >= DateTime.Today) > 0)
                    {
                        vinfo.IsActive = true;
                        vinfo.IsValid = true;
                    }
                    else if (vinfos.Count > 0 && vinfos.Count(x => x.IsActive) > 0 && vinfos.Count(x => (x.ValidTill ?? DateTime.Today) >= DateTime.Today) == 0)
                    {
                        vinfo.IsActive = true;
                        vinfo.IsValid = false;
                    }
                    else if (vinfos.Count > 0 && vinfos.Count(x => !x.IsActive) == vinfos.Count)
                    {
                        vinfo.IsActive = false;
                        vinfo.IsValid = false;
                    }
                    else
                    {
                        vinfo.IsActive = true;
                        vinfo.IsValid = false;
                    }
                }
                // Any result short of valid and active gets the current release details. In the
                // no-match case this repeats the lookup already done above.
                if (!vinfo.IsValid || !vinfo.IsActive)
                {
                    ValsaVex.Security.VersionInfo.Data.VersionInfo v = Context.VersionInfo.FirstOrDefault(x => x.IsActive && x.AppName.ToLower() == appName.ToLower() && x.ReleaseDate <= DateTime.Today && (x.ValidTill ?? DateTime.Today.AddDays(7)) >= DateTime.Today);
                    if (v != null)
                    {
                        vinfo.DownloadLink = v.DownloadLink;
                        vinfo.CurrentVersion = v.AppVersion;
                    }
                }

                return vinfo;

            }
            catch (Exception ex)
            {
                // The exception text is appended to the fixed message. The flags keep whatever was
                // set before the failure, which is false if the failure happened before
                // classification.
                vinfo.ErrMsg = "Exception when trying to validate version information. " + ex.Message;
                return vinfo;
            }
        }
    }
}
