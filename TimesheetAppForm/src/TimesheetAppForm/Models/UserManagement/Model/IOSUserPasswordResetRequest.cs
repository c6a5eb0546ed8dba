/*
 * Carries the app user's reset page: login code, user name and token key, filled by
 * IOSValidatePasswordResetRequest from PasswordResetDetails, plus the error text, success flag and
 * password pair.
 */
using System.ComponentModel.DataAnnotations;

namespace TimesheetAppForm.Models.UserManagement.Model
{
    /// <summary>The app user's reset page, opened from the link the app's API mails (requestToken).</summary>
    public class IOSUserPasswordResetRequest
    {
        public string LoginCode { get; set; }
        public string UserName { get; set; }
        public string RequestTokenKey { get; set; }

        /// <summary>
        /// Required and at most 100 characters, checked by MVC model validation on post.
        /// </summary>
        [Required(ErrorMessage = "Please provide a new password.")]
        [StringLength(100, ErrorMessage = "Password can't exceed 100 characters.")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        /// <summary>
        /// Must equal Password exactly; an empty confirmation against a typed password fails.
        /// </summary>
        [DataType(DataType.Password)]
        [System.ComponentModel.DataAnnotations.Compare("Password", ErrorMessage = "The passwords do not match.")]
        public string ConfirmPassword { get; set; }

        public string ErrorMsg { get; set; }
        public bool PasswordResetSuccessful { get; set; }
    }
}
