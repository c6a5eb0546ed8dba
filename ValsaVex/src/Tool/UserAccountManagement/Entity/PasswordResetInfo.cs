/*
 * Carries a reset key and a new password between the web app and UserAccountManager, which fills
 * in the user details and the error text.
 */
namespace ValsaVex.Tool.UserAccountManagement.Entity
{
    public class PasswordResetInfo
    {
        public string UserName { get; set; }
        public string LoginCode { get; set; }
        public string ValidationKey { get; set; }
        public string Password { get; set; }
        public string ErrorMsg { get; set; }
        public bool IsKeyValidAndPending { get; set; }

        public PasswordResetInfo()
        {
            LoginCode = string.Empty;
            ValidationKey = string.Empty;
            Password = string.Empty;
            ErrorMsg = string.Empty;
            IsKeyValidAndPending = false;
            UserName = string.Empty;
        }

        /// <summary>
        /// Only the three given fields are set, so UserName and ErrorMsg stay null and
        /// IsKeyValidAndPending stays false; the callers' IsNullOrEmpty check reads a null ErrorMsg
        /// as no error.
        /// </summary>
        public PasswordResetInfo(string logincode, string password, string requestkey)
        {
            LoginCode = logincode;
            Password = password;
            ValidationKey = requestkey;
        }
    }
}
