/*
 * Carries the web change-password page between requests. The key, login code and user name come
 * from ValidatePasswordResetRequest. The password pair is checked by model validation on post, and
 * ErrorMsg and the flags drive what the page shows.
 */
using System.ComponentModel.DataAnnotations;

namespace TimesheetAppForm.Models.UserManagement.Model
{
    /// <summary>The change-password page: Key is the request's ValidationKey; LoginCode goes back and forth with the form.</summary>
    public class PasswordResetDetails
    {
        /// <summary>
        /// Kept as text; UpdatePasswordResetDetails parses it as a Guid and does nothing when it
        /// isn't one.
        /// </summary>
        public string Key { get; set; }
        public string LoginCode { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// Required and at most 100 characters.
        /// </summary>
        [Required(ErrorMessage = "Please provide a new password.")]
        [StringLength(100, ErrorMessage = "Password can't exceed 100 characters.")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// A mismatch with Password, including an empty confirmation, makes the model state
        /// invalid.
        /// </summary>
        [DataType(DataType.Password)]
        [System.ComponentModel.DataAnnotations.Compare("Password", ErrorMessage = "The passwords do not match.")]
        public string ConfirmPassword { get; set; }

        public string ErrorMsg { get; set; }
        public bool PasswordResetSuccessful { get; set; }
        public bool DontShowLogin { get; set; }
    }
}
