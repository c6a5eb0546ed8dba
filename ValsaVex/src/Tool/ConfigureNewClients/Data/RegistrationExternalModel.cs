/*
 * Registration data used in two roles. Its validation attributes check form input through the
 * DataAnnotations framework. RegistrationEmailManager also builds an instance directly from stored
 * user records as the model for activation templates. On that path it fills the required values
 * itself, for example NumberOfLocation with 1, which is inside the allowed range.
 */
using System.ComponentModel.DataAnnotations;

namespace ValsaVex.Tool.ConfigureNewClients.Data
{
    /// <summary>
    /// A company's registration: the web app's sign-up forms post it (the limits are those of the
    /// UserSetup / PendingUserValidation columns it is stored in) and the activation e-mails read it.
    /// </summary>
    public class RegistrationExternalModel
    {
        [Required(ErrorMessage = "Please provide the company name.")]
        [StringLength(50, ErrorMessage = "Company name can't exceed 50 characters.")]
        public string CompanyName { get; set; }
        /// <summary>
        /// RegistrationEmailManager fills this with the login code rather than a separately chosen
        /// short name.
        /// </summary>
        [Required(ErrorMessage = "Please provide a company short name.")]
        [StringLength(50, ErrorMessage = "Company short name can't exceed 50 characters.")]
        public string ShortCompanyName { get; set; }
        [Required(ErrorMessage = "Please provide your first name.")]
        [StringLength(50, ErrorMessage = "First name can't exceed 50 characters.")]
        public string FirstName { get; set; }
        [Required(ErrorMessage = "Please provide your last name.")]
        [StringLength(50, ErrorMessage = "Last name can't exceed 50 characters.")]
        public string LastName { get; set; }
        [Required(ErrorMessage = "Please provide your Email id.")]
        [StringLength(100, ErrorMessage = "Email id can't exceed 100 characters.")]
        public string ContactEmail { get; set; }
        [Required(ErrorMessage = "Please provide a phone number.")]
        [StringLength(20, ErrorMessage = "Phone number can't exceed 20 characters.")]
        public string PhoneNo { get; set; }
        /// <summary>
        /// Country and Address are optional, because StringLength on its own accepts null or empty
        /// values.
        /// </summary>
        [StringLength(50, ErrorMessage = "Country can't exceed 50 characters.")]
        public string Country { get; set; }
        [StringLength(50, ErrorMessage = "Address can't exceed 50 characters.")]
        public string Address { get; set; }
        /// <summary>
        /// PlanTypeSelected, PayrollType and the other unannotated properties accept any value,
        /// including null.
        /// </summary>
        public string PlanTypeSelected { get; set; }
        public string PayrollType { get; set; }
        [Required(ErrorMessage = "Please provide a password.")]
        [StringLength(100, ErrorMessage = "Password can't exceed 100 characters.")]
        public string Password { get; set; }
        /// <summary>
        /// A missing form value leaves the int at 0, which is outside the 1 to 1000 range and fails
        /// with this message.
        /// </summary>
        [Range(1, 1000, ErrorMessage = "Number of locations must be between 1 and 1000.")]
        public int NumberOfLocation { get; set; }
        public string SpecialNotes { get; set; }
        /// <summary>
        /// No attribute, so false passes validation; the activation path sets it to true.
        /// </summary>
        public bool PrivacyAccepted { get; set; }
        public string BranchName { get; set; }
        /// <summary>
        /// On the activation path this holds the token just requested for the login, trimmed.
        /// </summary>
        public string AccessToken { get; set; }
        public string ValidationKey { get; set; }
        public string AppURL { get; set; }
        /// <summary>
        /// Kept as a string here, unlike the RegistrationType enum on DBConfigureDetails.
        /// </summary>
        public string RegType { get; set; }

    }
}
