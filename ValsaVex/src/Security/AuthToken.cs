/*
 * Loads the stored cookie record behind a token string and exposes its company, user, branch, IP
 * address, time offset and log time as properties. IsValid reports whether both a company code and
 * a user id were found. The constructor reads the record under a no-lock transaction and can stamp
 * a new log time. Save writes user, group and log time back to the record keyed by Value.
 */
using System;
using ValsaVex.Db;
using ValsaVex.Tool.Helper;
using ValsaVex.Security.Data;

namespace ValsaVex.Security
{
    /// <summary>
    /// A helper class for authentication tokens
    /// </summary>
    public class AuthToken 
        : BusinessManager
    {
        /// <summary>
        /// Created per instance and used by both the constructor and Save.
        /// </summary>
        private SecurityDataManager dataManager = new SecurityDataManager();
        /// <summary>
        /// Default constructor
        /// </summary>
        public AuthToken(string token, bool updateLogTime = false)
        {
            // A null or empty token throws; a non-GUID token does not.
            token.ThrowIfNullOrEmpty<ArgumentException>("token is null or empty");
            Guid guid = Guid.Empty;
            // An Invalid GUID is Valid too. An exception will occur when
            // DataManager tries to convert a string to the correct GUID
            if (Guid.TryParse(token, out guid) == false)
            {
                // For a token that is not a GUID, every property keeps its default, Value
                // included, so IsValid returns false and Save throws.
                return;
            }
            

            Value = token;
            UsrCookies data = null;

            // The cookie is read and copied into properties inside the no-lock scope; the optional
            // log-time update below runs after it.
            using (DataManager.CreateNoLockTransaction())
            {
                data = dataManager.GetUsrCookie(token);
                Load(data);
            }

           

            // IsValid is true only after Load found a record, so data is never null when it is
            // saved here. Both operands of & are always evaluated.
            if (this.IsValid() & updateLogTime)
            {
                LogTime = DateTime.Now;
                data.PsLogTime = LogTime;
                data.Save();
            }
        }
        
        /// <summary>
        /// Populates instance values
        /// </summary>
        /// <param name="data"></param>
        private void Load(UsrCookies data)
        {
            // A missing record leaves every property at its default.
            if (data == null) { return; }

            CompanyCode = data.PsCode;
            UserId = data.PsUser;
            UserGroupName = data.PsGroup;
            BranchCode = data.PsBranchId;
            BranchName = data.PsBranchName;
            DateFormat = data.PsDtFmt;
            IndustryCode = data.IndustryCode;
            // A null bypass flag counts as false.
            IsBypass = data.IsBypassLoggedIn == null ? false : (bool)data.IsBypassLoggedIn;
            ValsaVexUserId = data.SystemUser;
            LicenseGroupname = data.LicenseGroupName == null ? string.Empty : data.LicenseGroupName;

            // A non-empty system user id forces IsBypass to true even when the stored flag is
            // false.
            if (!string.IsNullOrEmpty(ValsaVexUserId)) { IsBypass = true; }

            System.Net.IPAddress addr = null;
            // IpAddress stays null when the stored text is not a valid address.
            if (System.Net.IPAddress.TryParse(data.IpAddress, out addr))
                IpAddress = addr;

            int timeDiff = 0;
            // Reads back the minute offset GetAuthId stored as text; for example, "-60" gives -60,
            // while unparsable text leaves 0.
            if (int.TryParse(data.PsTmDif, out timeDiff))
                TimeDiffInMins = timeDiff;

            // A null stored time leaves LogTime at DateTime.MinValue.
            if (data.PsLogTime != null)
                LogTime = (DateTime)data.PsLogTime;
        }



        #region pulic properties
        public string CompanyCode { get; set; }
        public string UserId { get; set; }
        public string UserGroupName { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string DateFormat { get; set; }
        public string IndustryCode { get; set; }
        public System.Net.IPAddress IpAddress { get; set; }
        public bool IsBypass { get; set; }
        public string ValsaVexUserId { get; set; }
        public DateTime LogTime { get; set; }
        public int TimeDiffInMins { get; set; }
        public string Value { get; set; }
        public string LicenseGroupname { get; set; }
        #endregion

        /// <summary>
        /// Returns whether the authentication token is valid or not
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Whitespace-only values count as missing.
            return !String.IsNullOrWhiteSpace(CompanyCode) && !String.IsNullOrWhiteSpace(UserId);
        }
        

        /// <summary>
        /// Tries to save authentication token data to system, otherwise
        /// throws an exception
        /// </summary>
        public void Save()
        {
            // Value is set only when the constructor received a GUID token.
            if (string.IsNullOrWhiteSpace(Value))
            {
                throw new InvalidOperationException("value is empty");
            }

            // Only user, group and log time are copied back; changes to any other property of this
            // instance are not written.
            UsrCookies cookies = dataManager.GetUsrCookie(this.Value);
            cookies.PsUser = UserId;
            cookies.PsGroup = UserGroupName;
            cookies.PsLogTime = LogTime;
            cookies.Save();
        }


    }
}
