using System.ComponentModel.DataAnnotations;

namespace TimesheetAppForm.Models.CompanyRegistration.Model
{
    /// <summary>The resend form: the company short name and the e-mail it was registered with.</summary>
    public class ResendVerificationEmail
    {
        [Required(ErrorMessage = "Please provide the company short name.")]
        [StringLength(50, ErrorMessage = "Company short name can't exceed 50 characters.")]
        public string ShortCompanyName { get; set; }

        [Required(ErrorMessage = "Please provide your Email id.")]
        [StringLength(100, ErrorMessage = "Email id can't exceed 100 characters.")]
        public string ContactEmail { get; set; }

        /// <summary>The site's root URL, set by the controller; the link in the e-mail starts with it.</summary>
        public string AppUrl { get; set; }
    }
}
