/*
 * Carries data between the two activation steps. An empty ErrorMsg means success; the other fields
 * hold the login code, the main user's id and names, and the key and password sent back with the
 * form.
 */
namespace ValsaVex.Tool.CompanyRegistration.Entity
{
    public class ClientRegVerificationInfo
    {
        
        public string ErrorMsg { get; set; }
        public string ValidationKey { get; set; } 
        public string LoginCode { get; set; }
        public string MainUserId { get; set; }        
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Every string starts empty rather than null, so callers can compare or lower these values
        /// before they are assigned.
        /// </summary>
        public ClientRegVerificationInfo()
        {
            ErrorMsg = string.Empty;
            ValidationKey = string.Empty;
            LoginCode = string.Empty;
            MainUserId = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Password = string.Empty;
        }
    }
}
