/*
 * Carries the account-activation form between page and controller: who is activating, an error
 * text, a completion flag and the new password pair. MVC model validation checks the pair on post.
 */
using System.ComponentModel.DataAnnotations;

namespace TimesheetAppForm.Models.CompanyRegistration.Model
{
    /// <summary>The e-mail verification page: who is activating and the password the main user chooses.</summary>
    public class ClientVerificationDetails
    {
        public string ErrorMsg { get; set; }
        public string LoginCode { get; set; }
        public string MainUserId { get; set; }
        public string MainUserName { get; set; }

        /// <summary>
        /// Required, at most 100 characters; a missing or longer value makes the model state
        /// invalid.
        /// </summary>
        [Required(ErrorMessage = "Please provide a password.")]
        [StringLength(100, ErrorMessage = "Password can't exceed 100 characters.")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// Has no Required of its own, but an empty value against a non-empty Password fails the
        /// Compare check.
        /// </summary>
        [DataType(DataType.Password)]
        [System.ComponentModel.DataAnnotations.Compare("Password", ErrorMessage = "The passwords do not match.")]
        public string ConfirmPassword { get; set; }

        public bool ProcessCompleted { get; set; }
    }
}
